namespace nsoftware.IPWorksEncrypt {
using System;

	/// <summary>Error event data of AESFile (written from the component, which fills the fields).</summary>
	public class AESFileErrorEventArgs : EventArgs {
		/// <summary>A code indicating the error.</summary>
		public int ErrorCode { get { return _ErrorCode; } }
		/// <summary>Text description of the error.</summary>
		public string Description { get { return _Description; } }

		internal string Charset = null;
		internal int _ErrorCode = 0;
		internal string _Description = null;
	}

	/// <summary>Log event data of AESFile.</summary>
	public class AESFileLogEventArgs : EventArgs {
		/// <summary>The log level of the current message.</summary>
		public int LogLevel { get { return _LogLevel; } }
		/// <summary>The log message.</summary>
		public string Message { get { return _Message; } }
		/// <summary>The type of log entry.</summary>
		public string LogType { get { return _LogType; } }

		internal string Charset = null;
		internal int _LogLevel = 0;
		internal string _Message = null;
		internal string _LogType = null;
	}

	/// <summary>Progress event data of AESFile; Data holds the processed bytes only when WriteToProgressEvent is set.</summary>
	public class AESFileProgressEventArgs : EventArgs {
		/// <summary>The data processed, as text in the component's code page.</summary>
		public string Data { get { return XmlEncryption.StringCodec.Decode(DataB, Charset); } }
		/// <summary>The data processed.</summary>
		public byte[] DataB { get { return _DataB; } }
		/// <summary>The output file name.</summary>
		public string Filename { get { return _Filename; } }
		/// <summary>The number of bytes processed.</summary>
		public long BytesProcessed { get { return _BytesProcessed; } }
		/// <summary>The percentage of the input processed (-1 when the length is unknown).</summary>
		public int PercentProcessed { get { return _PercentProcessed; } }

		internal string Charset = null;
		internal byte[] _DataB = null;
		internal string _Filename = null;
		internal long _BytesProcessed = 0;
		internal int _PercentProcessed = 0;
	}
}
