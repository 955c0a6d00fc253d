/*
 * Defines the argument objects for the WebSocket server's events. Library code fills each one
 * through internal fields, and public getters expose those values to handlers. Some classes also
 * have settable properties such as Accept, Allow, SignedData, Handled, Abort, PSK and Ciphersuite.
 * These are the slots where a handler writes its decision or result for the raising code to read
 * back after the handler returns. Most classes carry a ConnectionID that tells which client
 * connection the event belongs to; the accept, notification and intercept arguments do not. Every
 * class except the intercept one has an internal Charset field with no public accessor.
 */
using System;
using System.ComponentModel;
using Core;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Carries only the remote endpoint and no ConnectionID. _Accept is false unless the raising
	/// code sets it before the handler runs.
	/// </summary>
	public class WebSocketServerAcceptEventArgs : EventArgs {
		#region Private Properties
		internal string Charset;
		internal string _RemoteAddress;
		internal int _RemotePort;
		internal bool _Accept;
		#endregion

		#region Public Properties
		public string RemoteAddress { get{ return _RemoteAddress; }}
		public int RemotePort { get{ return _RemotePort; }}
		public bool Accept {
			get {
				return _Accept;
			}
			set {
				_Accept = value;
			}
		}

		#endregion
	}

	/// <summary>
	/// The handler sees the method, URI and credentials of the attempt and sets Allow to grant or
	/// refuse it.
	/// </summary>
	public class WebSocketServerAuthAttemptEventArgs : EventArgs {
		#region Private Properties
		internal string Charset;
		internal long _ConnectionID;
		internal string _HTTPMethod;
		internal string _URI;
		internal string _AuthMethod;
		internal string _Username;
		internal string _Password;
		internal bool _Allow;
		#endregion

		#region Public Properties
		public long ConnectionID { get{ return _ConnectionID; }}
		public string HTTPMethod { get{ return _HTTPMethod; }}
		public string URI { get{ return _URI; }}
		public string AuthMethod { get{ return _AuthMethod; }}
		public string Username { get{ return _Username; }}
		public string Password { get{ return _Password; }}
		public bool Allow {
			get {
				return _Allow;
			}
			set {
				_Allow = value;
			}
		}

		#endregion
	}

	/// <summary>
	/// Buffer and Last match the buffer and last pair that the client side forwards through
	/// FireBinaryData.
	/// </summary>
	public class WebSocketServerBinaryDataEventArgs : EventArgs {
		#region Private Properties
		internal string Charset;
		internal long _ConnectionID;
		internal byte[] _Buffer;
		internal bool _Last;
		#endregion

		#region Public Properties
		public long ConnectionID { get{ return _ConnectionID; }}
		public byte[] Buffer { get{ return _Buffer; }}
		public bool Last { get{ return _Last; }}
		#endregion
	}

	public class WebSocketServerConnectEventArgs : EventArgs {
		#region Private Properties
		internal string Charset;
		internal long _ConnectionID;
		internal string _RemoteAddress;
		internal int _RemotePort;
		#endregion

		#region Public Properties
		public long ConnectionID { get{ return _ConnectionID; }}
		public string RemoteAddress { get{ return _RemoteAddress; }}
		public int RemotePort { get{ return _RemotePort; }}
		#endregion
	}

	/// <summary>
	/// Unlike the binary data arguments, this carries only a buffer, with no Last flag.
	/// </summary>
	public class WebSocketServerDataEventArgs : EventArgs {
		#region Private Properties
		internal string Charset;
		internal long _ConnectionID;
		internal byte[] _Buffer;
		#endregion

		#region Public Properties
		public long ConnectionID { get{ return _ConnectionID; }}
		public byte[] Buffer { get{ return _Buffer; }}
		#endregion
	}

	public class WebSocketServerDisconnectEventArgs : EventArgs {
		#region Private Properties
		internal string Charset;
		internal long _ConnectionID;
		#endregion

		#region Public Properties
		public long ConnectionID { get{ return _ConnectionID; }}
		#endregion
	}

	/// <summary>
	/// Fatal and Remote are reported values only; a handler cannot change how the error is treated
	/// through these arguments.
	/// </summary>
	public class WebSocketServerErrorEventArgs : EventArgs {
		#region Private Properties
		internal string Charset;
		internal long _ConnectionID;
		internal int _ErrorCode;
		internal bool _Fatal;
		internal bool _Remote;
		internal string _Description;
		#endregion

		#region Public Properties
		public long ConnectionID { get{ return _ConnectionID; }}
		public int ErrorCode { get{ return _ErrorCode; }}
		public bool Fatal { get{ return _Fatal; }}
		public bool Remote { get{ return _Remote; }}
		public string Description { get{ return _Description; }}
		#endregion
	}

	/// <summary>
	/// SignedData is the one writable value: the handler puts the signing result there after
	/// working on Data with HashAlgorithm and Pars.
	/// </summary>
	public class WebSocketServerExternalSignEventArgs : EventArgs {
		#region Private Properties
		internal string Charset;
		internal long _ConnectionID;
		internal string _OperationId;
		internal string _HashAlgorithm;
		internal string _Pars;
		internal string _Data;
		internal string _SignedData;
		#endregion

		#region Public Properties
		public long ConnectionID { get{ return _ConnectionID; }}
		public string OperationId { get{ return _OperationId; }}
		public string HashAlgorithm { get{ return _HashAlgorithm; }}
		public string Pars { get{ return _Pars; }}
		public string Data { get{ return _Data; }}
		public string SignedData {
			get {
				return _SignedData;
			}
			set {
				_SignedData = value;
			}
		}

		#endregion
	}

	/// <summary>
	/// Setting Handled is how a handler signals that it has dealt with the request for this URI.
	/// </summary>
	public class WebSocketServerGetRequestEventArgs : EventArgs {
		#region Private Properties
		internal string Charset;
		internal long _ConnectionID;
		internal string _URI;
		internal bool _Handled;
		#endregion

		#region Public Properties
		public long ConnectionID { get{ return _ConnectionID; }}
		public string URI { get{ return _URI; }}
		public bool Handled {
			get {
				return _Handled;
			}
			set {
				_Handled = value;
			}
		}

		#endregion
	}

	public class WebSocketServerKeepAliveResponseEventArgs : EventArgs {
		#region Private Properties
		internal string Charset;
		internal long _ConnectionID;
		#endregion

		#region Public Properties
		public long ConnectionID { get{ return _ConnectionID; }}
		#endregion
	}

	public class WebSocketServerNotificationEventArgs : EventArgs {
		#region Private Properties
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;
		#endregion

		#region Public Properties
		public string EventID { get{ return _EventID; }}
		public string EventParam { get{ return _EventParam; }}
		#endregion
	}

	/// <summary>
	/// The intercept counterpart to the RaiseIntercept calls in the client: OpId, Id and Obj are
	/// fixed, and only Charset can be changed.
	/// </summary>
	public class WebSocketServerSupercoreInterceptEventArgs : EventArgs {
		#region Private Properties
		internal int _opId;
		internal string _charset;
		internal string _id;
		internal object _obj;
		#endregion

		#region Public Properties
		public int OpId { get{ return _opId; }}
		public string Charset {
			get {
				return _charset;
			}
			set {
				_charset = value;
			}
		}

		public string Id { get{ return _id; }}
		public object Obj { get{ return _obj; }}
		#endregion
	}

	public class WebSocketServerTextDataEventArgs : EventArgs {
		#region Private Properties
		internal string Charset;
		internal long _ConnectionID;
		internal string _Text;
		internal bool _Last;
		#endregion

		#region Public Properties
		public long ConnectionID { get{ return _ConnectionID; }}
		public string Text { get{ return _Text; }}
		public bool Last { get{ return _Last; }}
		#endregion
	}

	/// <summary>
	/// Accept is the handler's verdict on the TLS certificate for this connection.
	/// </summary>
	public class WebSocketServerTLSCertValidateEventArgs : EventArgs {
		#region Private Properties
		internal string Charset;
		internal long _ConnectionID;
		internal bool _Accept;
		#endregion

		#region Public Properties
		public long ConnectionID { get{ return _ConnectionID; }}
		public bool Accept {
			get {
				return _Accept;
			}
			set {
				_Accept = value;
			}
		}

		#endregion
	}

	public class WebSocketServerTLSEstablishedEventArgs : EventArgs {
		#region Private Properties
		internal string Charset;
		internal long _ConnectionID;
		#endregion

		#region Public Properties
		public long ConnectionID { get{ return _ConnectionID; }}
		#endregion
	}

	/// <summary>
	/// ServerName is read-only, and setting Abort is the handler's way to stop the handshake.
	/// </summary>
	public class WebSocketServerTLSHandshakeEventArgs : EventArgs {
		#region Private Properties
		internal string Charset;
		internal long _ConnectionID;
		internal string _ServerName;
		internal bool _Abort;
		#endregion

		#region Public Properties
		public long ConnectionID { get{ return _ConnectionID; }}
		public string ServerName { get{ return _ServerName; }}
		public bool Abort {
			get {
				return _Abort;
			}
			set {
				_Abort = value;
			}
		}

		#endregion
	}

	/// <summary>
	/// The handler looks at Identity and answers by setting PSK and, if needed, Ciphersuite.
	/// </summary>
	public class WebSocketServerTLSPSKEventArgs : EventArgs {
		#region Private Properties
		internal string Charset;
		internal long _ConnectionID;
		internal string _Identity;
		internal string _PSK;
		internal string _Ciphersuite;
		#endregion

		#region Public Properties
		public long ConnectionID { get{ return _ConnectionID; }}
		public string Identity { get{ return _Identity; }}
		public string PSK {
			get {
				return _PSK;
			}
			set {
				_PSK = value;
			}
		}

		public string Ciphersuite {
			get {
				return _Ciphersuite;
			}
			set {
				_Ciphersuite = value;
			}
		}

		#endregion
	}

	public class WebSocketServerTLSShutdownEventArgs : EventArgs {
		#region Private Properties
		internal string Charset;
		internal long _ConnectionID;
		#endregion

		#region Public Properties
		public long ConnectionID { get{ return _ConnectionID; }}
		#endregion
	}

	/// <summary>
	/// Reports the negotiated SubProtocol and Extensions as plain strings, along with the query
	/// string and key of the upgrade request.
	/// </summary>
	public class WebSocketServerWebSocketConnectEventArgs : EventArgs {
		#region Private Properties
		internal string Charset;
		internal long _ConnectionID;
		internal string _QueryString;
		internal string _Key;
		internal string _SubProtocol;
		internal string _Extensions;
		#endregion

		#region Public Properties
		public long ConnectionID { get{ return _ConnectionID; }}
		public string QueryString { get{ return _QueryString; }}
		public string Key { get{ return _Key; }}
		public string SubProtocol { get{ return _SubProtocol; }}
		public string Extensions { get{ return _Extensions; }}
		#endregion
	}

	public class WebSocketServerWebSocketDisconnectEventArgs : EventArgs {
		#region Private Properties
		internal string Charset;
		internal long _ConnectionID;
		#endregion

		#region Public Properties
		public long ConnectionID { get{ return _ConnectionID; }}
		#endregion
	}
}
