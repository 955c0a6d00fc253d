/*
 * Defines the argument objects for the SOAP component's events, with each class named for one
 * event. Each class keeps its data in internal fields, which code in this assembly fills, and
 * shows them to handlers through get-only properties. Two classes, for redirects and for server
 * certificate checks, also have a writable Accept flag, so a handler can pass a decision back
 * through the same object. Every class has a Charset field, which is used here only to turn
 * certificate bytes into text.
 */
using System;
using System.IO;
using Asn1Support;

namespace nsoftware.IPWorks {
	public class SOAPConnectedEventArgs : EventArgs { // service connected
		/// <summary>
		/// Being internal, only this assembly can set or read it, and handlers never see it.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// Backing fields like this one are internal, while the matching property has only a
		/// getter, so a handler can read the status but cannot change it.
		/// </summary>
		internal int _StatusCode;
		public int StatusCode { get { return _StatusCode; } }
		internal string _Description;
		public string Description { get { return _Description; } }
		/// <summary>
		/// Leaves every field at its default (null, 0 or false) until code in the assembly assigns
		/// them.
		/// </summary>
		public SOAPConnectedEventArgs() { }
	}
	public class SOAPConnectionStatusEventArgs : EventArgs { // connection status
		internal string Charset;
		internal string _ConnectionEvent;
		public string ConnectionEvent { get { return _ConnectionEvent; } }
		internal int _StatusCode;
		public int StatusCode { get { return _StatusCode; } }
		internal string _Description;
		public string Description { get { return _Description; } }
		public SOAPConnectionStatusEventArgs() { }
	}
	public class SOAPDisconnectedEventArgs : EventArgs { // service disconnected
		internal string Charset;
		internal int _StatusCode;
		public int StatusCode { get { return _StatusCode; } }
		internal string _Description;
		public string Description { get { return _Description; } }
		public SOAPDisconnectedEventArgs() { }
	}
	public class SOAPEndTransferEventArgs : EventArgs { // transfer ended
		internal string Charset;
		internal int _Direction;
		public int Direction { get { return _Direction; } }
		public SOAPEndTransferEventArgs() { }
	}
	public class SOAPErrorEventArgs : EventArgs { // information about errors during data delivery
		internal string Charset;
		internal int _ErrorCode;
		public int ErrorCode { get { return _ErrorCode; } }
		internal string _Description;
		public string Description { get { return _Description; } }
		public SOAPErrorEventArgs() { }
	}
	public class SOAPHeaderEventArgs : EventArgs { // response header has been received
		internal string Charset;
		internal string _Field;
		public string Field { get { return _Field; } }
		internal string _Value;
		public string Value { get { return _Value; } }
		public SOAPHeaderEventArgs() { }
	}
	public class SOAPLogEventArgs : EventArgs { // this event shows how SOAP communicates with SOAP Services.
		internal string Charset;
		internal int _LogLevel;
		public int LogLevel { get { return _LogLevel; } }
		internal string _Message;
		public string Message { get { return _Message; } }
		internal string _LogType;
		public string LogType { get { return _LogType; } }
		public SOAPLogEventArgs() { }
	}
	public class SOAPRedirectEventArgs : EventArgs { // a redirection has been received
		internal string Charset;
		internal string _Location;
		public string Location { get { return _Location; } }
		internal bool _Accept;
		/// <summary>
		/// Settable so a handler can return its decision on the redirect; the field reads false
		/// unless it is assigned before or during the event.
		/// </summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
		public SOAPRedirectEventArgs() { }
	}
	public class SOAPSetCookieEventArgs : EventArgs { // a cookie is sent by the server.
		internal string Charset;
		internal string _Name;
		public string Name { get { return _Name; } }
		internal string _Value;
		public string Value { get { return _Value; } }
		internal string _Expires;
		public string Expires { get { return _Expires; } }
		internal string _Domain;
		public string Domain { get { return _Domain; } }
		internal string _Path;
		public string Path { get { return _Path; } }
		internal bool _Secure;
		public bool Secure { get { return _Secure; } }
		public SOAPSetCookieEventArgs() { }
	}
	public class SOAPSSLServerAuthenticationEventArgs : EventArgs { // fires when the component receives the authentication request messages from the SSL/TLS server
		internal string Charset;
		internal byte[] _CertEncodedB;
		/// <summary>
		/// Returns the stored array itself rather than a copy, so any change to its elements is
		/// seen by every holder of that array.
		/// </summary>
		public byte[] CertEncodedB { get { return _CertEncodedB; } }
		/// <summary>
		/// Computed on every read from CertEncodedB using this object's Charset; no text form is
		/// stored.
		/// </summary>
		public string CertEncoded { get { return EncodingHelper.ToText(CertEncodedB, Charset); } }
		internal string _CertSubject;
		public string CertSubject { get { return _CertSubject; } }
		internal string _CertIssuer;
		public string CertIssuer { get { return _CertIssuer; } }
		internal string _Status;
		public string Status { get { return _Status; } }
		internal bool _Accept;
		/// <summary>
		/// Settable so the handler can report whether the server certificate is accepted; it reads
		/// false until it is assigned.
		/// </summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
		public SOAPSSLServerAuthenticationEventArgs() { }
	}
	public class SOAPSSLStatusEventArgs : EventArgs { // shows the progress of the secure connection.
		internal string Charset;
		internal string _Message;
		public string Message { get { return _Message; } }
		public SOAPSSLStatusEventArgs() { }
	}
	public class SOAPStartTransferEventArgs : EventArgs { // transfer started
		internal string Charset;
		internal int _Direction;
		public int Direction { get { return _Direction; } }
		public SOAPStartTransferEventArgs() { }
	}
	public class SOAPStatusEventArgs : EventArgs { // response status line has been received
		internal string Charset;
		internal string _HTTPVersion;
		public string HTTPVersion { get { return _HTTPVersion; } }
		internal int _StatusCode;
		public int StatusCode { get { return _StatusCode; } }
		internal string _Description;
		public string Description { get { return _Description; } }
		public SOAPStatusEventArgs() { }
	}
	public class SOAPTransferEventArgs : EventArgs { // transfer progress
		internal string Charset;
		internal int _Direction;
		public int Direction { get { return _Direction; } }
		internal long _BytesTransferred;
		/// <summary>
		/// Held as a long so byte counts past the int limit of about 2.1 billion still fit, while
		/// PercentDone stays an int.
		/// </summary>
		public long BytesTransferred { get { return _BytesTransferred; } }
		internal int _PercentDone;
		public int PercentDone { get { return _PercentDone; } }
		public SOAPTransferEventArgs() { }
	}
}
