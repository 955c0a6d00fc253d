using System;
using norviNor;

namespace nsoftware.IPWorks {
	///<summary>Fired to indicate changes in the connection state.</summary>
	public class SnppConnectionStatusEventArgs : EventArgs {
		internal string _ConnectionEvent;
		internal int _StatusCode;
		internal string _Description;
		/// <summary>
		/// Copied from the component when the event is raised; this type does not read it.
		/// </summary>
		internal string Charset;

		///<summary>Connection event type.</summary>
		public string ConnectionEvent { 
			get {return _ConnectionEvent;}
		}

		///<summary>Status code.</summary>
		public int StatusCode { 
			get {return _StatusCode;}
		}

		///<summary>Status description.</summary>
		public string Description { 
			get {return _Description;}
		}
	}

	///<summary>Information about errors during data delivery.</summary>
	public class SnppErrorEventArgs : EventArgs {
		internal int _ErrorCode;
		internal string _Description;
		internal string Charset;

		///<summary>Error code.</summary>
		public int ErrorCode { 
			get { return _ErrorCode; } 
		}

		///<summary>Error description.</summary>
		public string Description { 
			get { return _Description; } 
		}
	}

	///<summary>This event traces the commands sent to the server, and the respective replies.</summary>
	public class SnppPITrailEventArgs : EventArgs {
		internal int _Direction;
		internal string _Message;
		internal string Charset;

		///<summary>Specifies whether the command was sent ("0") or received ("1").</summary>
		///<remarks><para>Specifies whether the command was sent (<b>pddOutgoing</b>) or received (<b>pddIncoming</b>).</para></remarks>
		public int Direction { 
			get { return _Direction; } 
		}

		///<summary>This is the text of a sent command or a received reply.</summary>
		///<remarks><para>A trace of the commands is the text of the command or reply, the same exact text that is sent to the server or received from the server.</para></remarks>
		public string Message { 
			get { return _Message; } 
		}
	}

	///<summary>Fired after the server presents its certificate to the client.</summary>
	public class SnppSSLServerAuthenticationEventArgs : EventArgs {
		internal byte[] _CertEncodedB;
		internal string _CertSubject;
		internal string _CertIssuer;
		internal string _Status;
		/// <summary>
		/// Starts as the value from the raiser's array and is the only field a handler can change.
		/// </summary>
		internal bool _Accept;
		internal string Charset;

		///<summary>The certificate in DER format to be accepted or rejected.</summary>
		public string CertEncoded { 
			// A null encoding yields an empty string. Otherwise the raw bytes are turned into a
			// string using the Charset copied in by FireSSLServerAuthentication.
			get { return (_CertEncodedB == null) ? "" : Core.encodingGetKString(_CertEncodedB, Charset); }
		}

		///<summary>The subject of the certificate.</summary>
		public string CertSubject { 
			get { return _CertSubject; } 
		}

		///<summary>The issuer of the certificate.</summary>
		public string CertIssuer { 
			get { return _CertIssuer; } 
		}

		///<summary>Status message from the certificate verifier.</summary>
		public string Status { 
			get { return _Status; } 
		}

		///<summary>Whether to accept the certificate.</summary>
		///<remarks><para>This parameter tells the class whether to accept the certificate sent by the server.  A certificate may not be accepted if it is not self-signed or the Certificate Authority is not trusted, for example.</para></remarks>
		public bool Accept { 
			// FireSSLServerAuthentication reads this value back into its array after the handler
			// returns.
			get { return _Accept; } 
			set { _Accept = value; }
		}
	}

	///<summary>Shows the progress of the secure connection.</summary>
	public class SnppSSLStatusEventArgs : EventArgs {
		internal string _Message;
		internal string Charset;

		///<summary>The actual message.</summary>
		///<remarks><para>Includes the message sent by the Security Officer.</para></remarks>
		public string Message { 
			get { return _Message; } 
		}
	}

}
