using System.Net.Sockets;
using System.Threading;
using nsoftware.async.IPWorks;

namespace nsoftware.async.IPWorks {	
	/// <summary>The event args class for the TFTPServer ConnectionRequest event.</summary>
	public class TFTPServerConnectionRequestEventArgs : AsyncEventArgs {
		/// <summary>
		/// Fields are internal so code in this assembly can fill them, while handlers only see the
		/// read-only properties below.
		/// </summary>
		internal string _RemoteHost;
		internal int _RemotePort;
		internal string _FileName;
		internal string _TransferMode;
		internal int _Operation;
		internal bool _Accept;
		internal string Charset;
		///<summary>The address of the client requesting a connection.</summary>		
		public string RemoteHost {
			get { return _RemoteHost; }
		}
		///<summary>The port the client is sending messages to.</summary>		
		public int RemotePort {
			get { return _RemotePort; }
		}
		///<summary>The file the client is requesting.</summary>		
		public string FileName {
			get { return _FileName; }
		}
		///<summary>The transfer mode specified by the client.</summary>		
		public string TransferMode {
			get { return _TransferMode; }
		}
		///<summary>The operation to be performed on the specified file.</summary>		
		public int Operation {
			get { return _Operation; }
		}
		///<summary>Set this parameter to accept the connection.</summary>		
		public bool Accept {
			get { return _Accept; }
			// This is the only settable member in these classes, so it is how a handler answers a
			// connection request. The field holds false unless something assigns it before the
			// event is raised.
			set { _Accept = value; }
		}
		/// <summary>
		/// The token is passed unchanged to AsyncEventArgs. Each event args class here follows this
		/// same pattern.
		/// </summary>
		public TFTPServerConnectionRequestEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
	}

	/// <summary>The event args class for the TFTPServer Connected event.</summary>
	public class TFTPServerConnectedEventArgs : AsyncEventArgs {
		internal string _ConnectionId;
		internal int _StatusCode;
		internal string _Description;
		internal string Charset;
		///<summary>The identifier of the connection.</summary>		
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		///<summary>The status code for a connected event.</summary>		
		public int StatusCode {
			get { return _StatusCode; }
		}
		///<summary>The text description of the status code specified with the StatusCode parameter.</summary>		
		public string Description {
			// Pairs with StatusCode, so both should come from the same event.
			get { return _Description; }
		}
		public TFTPServerConnectedEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
	}

	/// <summary>The event args class for the TFTPServer Disconnected event.</summary>
	public class TFTPServerDisconnectedEventArgs : AsyncEventArgs {
		internal string _ConnectionId;
		internal int _StatusCode;
		internal string _Description;
		internal string Charset;
		///<summary>The identifier of the connection.</summary>		
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		///<summary>The status code for a disconnected event.</summary>		
		public int StatusCode {
			get { return _StatusCode; }
		}
		///<summary>The text description of the status code specified with the StatusCode parameter.</summary>		
		public string Description {
			get { return _Description; }
		}
		public TFTPServerDisconnectedEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
	}

	/// <summary>The event args class for the TFTPServer EndTransfer event.</summary>
	public class TFTPServerEndTransferEventArgs : AsyncEventArgs {
		internal string _ConnectionId;
		internal int _Direction;
		internal string Charset;
		///<summary>The identifier of the connection.</summary>		
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		///<summary>The direction of the transfer.</summary>		
		public int Direction {
			get { return _Direction; }
		}
		public TFTPServerEndTransferEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
	}

	/// <summary>The event args class for the TFTPServer Error event.</summary>
	public class TFTPServerErrorEventArgs : AsyncEventArgs {
		internal int _ErrorCode;
		internal string _Description;
		internal string Charset;
		///<summary>The TFTP error code.</summary>		
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		///<summary>The text sent in the error message along with the code.</summary>		
		public string Description {
			get { return _Description; }
		}
		public TFTPServerErrorEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
	}

	/// <summary>The event args class for the TFTPServer Log event.</summary>
	public class TFTPServerLogEventArgs : AsyncEventArgs {
		internal string _ConnectionId;
		internal int _LogLevel;
		internal string _Message;
		internal string _LogType;
		internal string Charset;
		///<summary>The identifier of the connection.</summary>		
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		///<summary>The log level of the entry.</summary>		
		public int LogLevel {
			get { return _LogLevel; }
		}
		///<summary>A log message.</summary>		
		public string Message {
			get { return _Message; }
		}
		///<summary>Indicates the type of entry.</summary>		
		public string LogType {
			get { return _LogType; }
		}
		public TFTPServerLogEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
	}

	/// <summary>The event args class for the TFTPServer StartTransfer event.</summary>
	public class TFTPServerStartTransferEventArgs : AsyncEventArgs {
		internal string _ConnectionId;
		internal int _Direction;
		internal string Charset;
		///<summary>The identifier of the connection.</summary>		
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		///<summary>The direction of the requested transfer.</summary>		
		public int Direction {
			get { return _Direction; }
		}
		public TFTPServerStartTransferEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
	}

	/// <summary>The event args class for the TFTPServer Transfer event.</summary>
	public class TFTPServerTransferEventArgs : AsyncEventArgs {
		internal string _ConnectionId;
		internal int _Direction;
		/// <summary>
		/// Kept as a long so large files keep counting. An int would overflow after 2,147,483,647
		/// bytes, which is just under 2 GB.
		/// </summary>
		internal long _BytesTransferred;
		internal int _PercentDone;
		internal byte[] _TextB;
		/// <summary>
		/// Set inside this assembly only. Text reads it as the character set for decoding TextB.
		/// </summary>
		internal string Charset;
		///<summary>The identifier of the connection.</summary>		
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		///<summary>The direction of the transfer.</summary>		
		public int Direction {
			get { return _Direction; }
		}
		///<summary>The total number of bytes that have been transferred so far in this transfer.</summary>		
		public long BytesTransferred {
			get { return _BytesTransferred; }
		}
		///<summary>Indicates what percentage of the transfer has completed.</summary>		
		public int PercentDone {
			get { return _PercentDone; }
		}
		///<summary>A piece of the file being uploaded or downloaded.</summary>		
		public byte[] TextB {
			// Returns the stored array itself rather than a copy. Changes a handler makes to its
			// bytes are visible to every later reader of this instance, including Text.
			get { return _TextB; }
		}
		///<summary>A piece of the file being uploaded or downloaded, decoded as text.</summary>		
		public string Text {
			// Decodes TextB with the Charset field on every read, so each access builds a new
			// string. Reading TextB directly avoids that cost.
			get { return Common.TextCodec.DecodeText(TextB, Charset); }
		}
		public TFTPServerTransferEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
	}
}
