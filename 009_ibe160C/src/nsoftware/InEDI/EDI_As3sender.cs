namespace nsoftware.InEDI {
	using System;
	using System.ComponentModel;
	
	
	/// <summary>The As3senderConnectionStatusEventArgs type is a subtype of <code>System.EventArgs</code>. The object of this type is used by the As3sender class's ConnectionStatus event.</summary>
		public class As3senderConnectionStatusEventArgs : System.EventArgs
	{
		
				/// <summary>
				/// Every event type here keeps an internal Charset and internal backing fields, so
				/// only code in this assembly fills them before the event is raised. Handlers see
				/// read-only values.
				/// </summary>
				internal string Charset = null;
		
		internal string _ConnectionEvent =  null;
		
		/// <summary>The current connection event.</summary>
		public string ConnectionEvent { get { return _ConnectionEvent;} }

		/// <summary>
		/// StatusCode stays 0 until it is set for the event.
		/// </summary>
		internal int _StatusCode = 0;
		
		/// <summary>The current protocol response code.</summary>
		public int StatusCode { get { return _StatusCode;} }

		internal string _Description =  null;
		
		/// <summary>The response text corresponding to StatusCode.</summary>
		public string Description { get { return _Description;} }

		}
		
	/// <summary>The As3senderDirListEventArgs type is a subtype of <code>System.EventArgs</code>. The object of this type is used by the As3sender class's DirList event.</summary>
		public class As3senderDirListEventArgs : System.EventArgs
	{
		
				internal string Charset = null;
		
		/// <summary>
		/// DirEntry keeps the unparsed listing line, so it is still available when the parsed
		/// fields are empty.
		/// </summary>
		internal string _DirEntry =  null;
		
		/// <summary>Returns the raw text entry for this file.</summary>
		public string DirEntry { get { return _DirEntry;} }

		internal string _FileName =  null;
		
		/// <summary>Returns the file name.</summary>
		public string FileName { get { return _FileName;} }

		/// <summary>
		/// Check IsDir before treating FileSize or FileName as a regular file.
		/// </summary>
		internal bool _IsDir = false;
		
		/// <summary>Returns the indication of whether or not the file is a directory.</summary>
		public bool IsDir { get { return _IsDir;} }

		/// <summary>
		/// The size is a long so that files larger than 2 GB do not overflow.
		/// </summary>
		internal long _FileSize = 0;
		
		/// <summary>Returns the file size.</summary>
		public long FileSize { get { return _FileSize;} }

		internal string _FileTime =  null;
		
		/// <summary>Returns the file time.</summary>
		public string FileTime { get { return _FileTime;} }

		}
		
	/// <summary>The As3senderEndTransferEventArgs type is a subtype of <code>System.EventArgs</code>. The object of this type is used by the As3sender class's EndTransfer event.</summary>
		public class As3senderEndTransferEventArgs : System.EventArgs
	{
		
				internal string Charset = null;
		
		/// <summary>
		/// Direction is an integer code. The same field appears in the StartTransfer, Transfer and
		/// EndTransfer events, so a handler can pair them by direction.
		/// </summary>
		internal int _Direction = 0;
		
		/// <summary>Indicates the direction of the data.</summary>
		public int Direction { get { return _Direction;} }

		}
		
	/// <summary>The As3senderErrorEventArgs type is a subtype of <code>System.EventArgs</code>. The object of this type is used by the As3sender class's Error event.</summary>
		public class As3senderErrorEventArgs : System.EventArgs
	{
		
				internal string Charset = null;
		
		/// <summary>
		/// ErrorCode defaults to 0, and Description defaults to null until it is filled.
		/// </summary>
		internal int _ErrorCode = 0;
		
		/// <summary>The error code received.</summary>
		public int ErrorCode { get { return _ErrorCode;} }

		internal string _Description =  null;
		
		/// <summary>The textual description corresponding to the error.</summary>
		public string Description { get { return _Description;} }

		}
		
	/// <summary>The As3senderLogEventArgs type is a subtype of <code>System.EventArgs</code>. The object of this type is used by the As3sender class's Log event.</summary>
		public class As3senderLogEventArgs : System.EventArgs
	{
		
				internal string Charset = null;
		
		internal string _LogType =  null;
		
		/// <summary>The type of the log message.</summary>
		public string LogType { get { return _LogType;} }

		/// <summary>
		/// The byte form holds the raw log data. The string form is derived from it and never
		/// stored.
		/// </summary>
		internal byte[] _LogMessageB =  null;
		
		/// <summary>The log message.</summary>
		public byte[] LogMessageB { get { return _LogMessageB;} }
		/// <summary>The log message.</summary>
		public string LogMessage { get { return ibe160C.Kb.U(LogMessageB, Charset); } }

		}
		
	/// <summary>The As3senderPITrailEventArgs type is a subtype of <code>System.EventArgs</code>. The object of this type is used by the As3sender class's PITrail event.</summary>
		public class As3senderPITrailEventArgs : System.EventArgs
	{
		
				internal string Charset = null;
		
		internal int _Direction = 0;
		
		/// <summary>Indicates the direction of the message.</summary>
		public int Direction { get { return _Direction;} }

		internal string _Message =  null;
		
		/// <summary>The PI trail message.</summary>
		public string Message { get { return _Message;} }

		}
		
	/// <summary>The As3senderSSLServerAuthenticationEventArgs type is a subtype of <code>System.EventArgs</code>. The object of this type is used by the As3sender class's SSLServerAuthentication event.</summary>
		public class As3senderSSLServerAuthenticationEventArgs : System.EventArgs
	{
		
				/// <summary>
				/// Charset starts null and is the encoding name passed to Kb.U by the
				/// string accessors of this type.
				/// </summary>
				internal string Charset = null;
		
		internal byte[] _CertEncodedB =  null;
		
		/// <summary>The server certificate in PEM (base64) format.</summary>
		public byte[] CertEncodedB { get { return _CertEncodedB;} }
		/// <summary>The server certificate in PEM (base64) format.</summary>
		public string CertEncoded { get { return ibe160C.Kb.U(CertEncodedB, Charset); } }

		internal string _CertSubject =  null;
		
		/// <summary>The subject of the certificate to be validated.</summary>
		public string CertSubject { get { return _CertSubject;} }

		internal string _CertIssuer =  null;
		
		/// <summary>The issuer of the certificate to be validated.</summary>
		public string CertIssuer { get { return _CertIssuer;} }

		/// <summary>
		/// Status carries the platform validation result as text. It does not decide acceptance,
		/// which is left to Accept.
		/// </summary>
		internal string _Status =  null;
		
		/// <summary>Status information from the platform's certificate validation API.</summary>
		public string Status { get { return _Status;} }

		/// <summary>
		/// Accept is the only settable member across these event types. It starts false, so the
		/// connection is declined unless a handler sets it to true.
		/// </summary>
		internal bool _Accept = false;
		
		/// <summary>Whether or not to accept the connection.</summary>
		public bool Accept { get { return _Accept;} set { _Accept = value;} }

		}
		
	/// <summary>The As3senderSSLStatusEventArgs type is a subtype of <code>System.EventArgs</code>. The object of this type is used by the As3sender class's SSLStatus event.</summary>
		public class As3senderSSLStatusEventArgs : System.EventArgs
	{
		
				internal string Charset = null;
		
		internal string _Message =  null;
		
		/// <summary>A message from the SSL/TLS service.</summary>
		public string Message { get { return _Message;} }

		}
		
	/// <summary>The As3senderStartTransferEventArgs type is a subtype of <code>System.EventArgs</code>. The object of this type is used by the As3sender class's StartTransfer event.</summary>
		public class As3senderStartTransferEventArgs : System.EventArgs
	{
		
				internal string Charset = null;
		
		internal int _Direction = 0;
		
		/// <summary>Indicates the direction of the data.</summary>
		public int Direction { get { return _Direction;} }

		}
		
	/// <summary>The As3senderTransferEventArgs type is a subtype of <code>System.EventArgs</code>. The object of this type is used by the As3sender class's Transfer event.</summary>
		public class As3senderTransferEventArgs : System.EventArgs
	{
		
				internal string Charset = null;
		
		internal int _Direction = 0;
		
		/// <summary>Indicates the direction of the data.</summary>
		public int Direction { get { return _Direction;} }

		/// <summary>
		/// The byte count accumulates over the transfer. It is not the size of the latest chunk,
		/// which TextB carries.
		/// </summary>
		internal long _BytesTransferred = 0;
		
		/// <summary>Returns the accumulated number of bytes transferred.</summary>
		public long BytesTransferred { get { return _BytesTransferred;} }

		/// <summary>
		/// PercentDone is meaningful only when the file size is known. Otherwise it keeps its
		/// default of 0.
		/// </summary>
		internal int _PercentDone = 0;
		
		/// <summary>Returns the percent of the file transfered if the file size is known.</summary>
		public int PercentDone { get { return _PercentDone;} }

		internal byte[] _TextB =  null;
		
		/// <summary>The last bytes received.</summary>
		public byte[] TextB { get { return _TextB;} }
		/// <summary>The last bytes received.</summary>
		public string Text { get { return ibe160C.Kb.U(TextB, Charset); } }

		}
		
	} //end namespace
