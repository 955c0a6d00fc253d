/*
 * These are the event argument types for the pipe client's exec error, ready-to-send, stderr and
 * stdout notifications. Their fields are internal, so only this assembly fills them, while
 * handlers read them through public getters.
 */
using System;
using System.ComponentModel;

namespace nsoftware.@async.RalsaZa {
	using EventArgs = System.EventArgs;

	#region ExecErrorEventArgs

	public class PipeExecErrorEventArgs : EventArgs {

		internal String Charset;
		internal int _ErrorCode;
		public int ErrorCode { get { return _ErrorCode; } }
		internal string _Description;
		public string Description { get { return _Description; } }
		
		public PipeExecErrorEventArgs() {}

	}
	#endregion

	#region ExecReadyToSendEventArgs

	public class PipeExecReadyToSendEventArgs : EventArgs {
		internal String Charset;
		public PipeExecReadyToSendEventArgs() {}
	}
	#endregion

	#region ExecStderrEventArgs

	public class PipeExecStderrEventArgs : EventArgs {

		internal String Charset;
		
		internal byte[] _TextB;
		public byte[] TextB {
			get { return _TextB; }
		}

		public string Text {
		  // The text is decoded anew on each read from the raw TextB bytes, using the Charset set
		  // on this instance.
		  get { return Configuration.EncodingHelper.BytesToString(TextB, Charset); }
		}
		
		internal bool _EOL;
		public bool EOL {
			get { return _EOL; }
		}
	
		public PipeExecStderrEventArgs() {}

	}
	#endregion

	#region ExecStdoutEventArgs

	public class PipeExecStdoutEventArgs : EventArgs {

		internal String Charset;
		
		internal byte[] _TextB;
		public byte[] TextB {
			get { return _TextB; }
		}

		public string Text {
			// This uses the same decoding as the stderr Text: the raw TextB bytes are decoded
			// through Charset on every access.
			get { return Configuration.EncodingHelper.BytesToString(TextB, Charset); }
		}
		
		internal bool _EOL;
		public bool EOL {
			get { return _EOL; }
		}
	
		public PipeExecStdoutEventArgs() {}

	}
	#endregion
}
