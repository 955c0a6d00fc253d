/*
 * Event-argument types for OCSP manager events: errors, external signing, notifications, TLS
 * handshake stages, and asynchronous completion. The backing fields are internal, so only code in
 * this assembly fills them. Handlers read most values through getters. SignedData, Accept and
 * Abort also have setters, so a handler can write a result back for the raiser to read.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	public class OCSPManagerErrorEventArgs : EventArgs {
		/// <summary>
		/// An internal Charset string is declared on every argument class here except the
		/// async-completed one, and no public member exposes it.
		/// </summary>
		internal string Charset;
		internal int _ErrorCode; public int ErrorCode { 
			get {
				return _ErrorCode;
			}
		}
		internal string _Description; public string Description { 
			get {
				return _Description;
			}
		}

		public OCSPManagerErrorEventArgs() {
		}
	}

	/// <summary>
	/// Carries a signing request to the handler. SignedData is the only writable member, and the
	/// handler sets it to return the signature.
	/// </summary>
	public class OCSPManagerExternalSignEventArgs : EventArgs {
		internal string Charset;
		internal string _OperationId; public string OperationId { 
			get {
				return _OperationId;
			}
		}
		internal string _HashAlgorithm; public string HashAlgorithm { 
			get {
				 return _HashAlgorithm;
			}
		}
		internal string _Pars; public string Pars { 
			get {
				 return _Pars;
			}
		}
		internal string _Data; public string Data { 
			get {
				 return _Data;
			}
		}
		internal string _SignedData; public string SignedData { 
			get {
				 return _SignedData;
			}
			set {
				_SignedData = value;
			}
		}

		public OCSPManagerExternalSignEventArgs() {
		}
	}

	/// <summary>
	/// A generic notification, made of an event identifier and a free-form parameter string.
	/// </summary>
	public class OCSPManagerNotificationEventArgs : EventArgs {
		internal string Charset;
		internal string _EventID; public string EventID { 
			get {
				 return _EventID;
			}
		}
		internal string _EventParam; public string EventParam { 
			get {
				 return _EventParam;
			}
		}

		public OCSPManagerNotificationEventArgs() {
		}
	}

	/// <summary>
	/// Raised when the server asks for a client certificate. CANames carries the names the server
	/// sent.
	/// </summary>
	public class OCSPManagerTLSCertNeededEventArgs : EventArgs {
		internal string Charset;
		internal string _Host; public string Host { 
			get {
				 return _Host;
			}
		}
		internal string _CANames; public string CANames { 
			get {
				 return _CANames;
			}
		}

		public OCSPManagerTLSCertNeededEventArgs() {
		}
	}

	/// <summary>
	/// Certificate-check event. The handler sets Accept to give its decision back.
	/// </summary>
	public class OCSPManagerTLSCertValidateEventArgs : EventArgs {
		internal string Charset;
		internal string _ServerHost; public string ServerHost { 
			get {
				 return _ServerHost;
			}
		}
		internal string _ServerIP; public string ServerIP { 
			get {
				 return _ServerIP;
			}
		}
		internal bool _Accept; public bool Accept { 
			get {
				 return _Accept;
			}
			set {
				_Accept = value;
			}
		}

		public OCSPManagerTLSCertValidateEventArgs() {
		}
	}

	/// <summary>
	/// Raised when a TLS session is up, with its version, ciphersuite and connection id. Setting
	/// Abort asks for the session to be dropped.
	/// </summary>
	public class OCSPManagerTLSEstablishedEventArgs : EventArgs {
		internal string Charset;
		internal string _Host; public string Host { 
			get {
				 return _Host;
			}
		}
		internal string _Version; public string Version { 
			get {
				 return _Version;
			}
		}
		internal string _Ciphersuite; public string Ciphersuite { 
			get {
				 return _Ciphersuite;
			}
		}
		/// <summary>
		/// The getter returns the stored array itself, not a copy.
		/// </summary>
		internal byte[] _ConnectionId; public byte[] ConnectionId { 
			get {
				 return _ConnectionId;
			}
		}
		internal bool _Abort; public bool Abort { 
			get {
				 return _Abort;
			}
			set {
				_Abort = value;
			}
		}

		public OCSPManagerTLSEstablishedEventArgs() {
		}
	}

	/// <summary>
	/// Raised at the start of a handshake. Setting Abort asks for it to be stopped.
	/// </summary>
	public class OCSPManagerTLSHandshakeEventArgs : EventArgs {
		internal string Charset;
		internal string _Host; public string Host { 
			get {
				 return _Host;
			}
		}
		internal bool _Abort; public bool Abort { 
			get {
				 return _Abort;
			}
			set {
				_Abort = value;
			}
		}

		public OCSPManagerTLSHandshakeEventArgs() {
		}
	}

	/// <summary>
	/// Pre-shared-key identity request for a host, with the hint supplied with it.
	/// </summary>
	public class OCSPManagerTLSPSKEventArgs : EventArgs {
		internal string Charset;
		internal string _Host; public string Host { 
			get {
				 return _Host;
			}
		}
		internal string _Hint; public string Hint { 
			get {
				 return _Hint;
			}
		}

		public OCSPManagerTLSPSKEventArgs() {
		}
	}

	public class OCSPManagerTLSShutdownEventArgs : EventArgs {
		internal string Charset;
		internal string _Host; public string Host { 
			get {
				 return _Host;
			}
		}

		public OCSPManagerTLSShutdownEventArgs() {
		}
	}

	/// <summary>
	/// Result of an asynchronous operation. Unlike the other classes here, it has no Charset field.
	/// </summary>
	public class OCSPManagerAsyncCompletedEventArgs : EventArgs {
		internal int _ErrorCode; public int ErrorCode { 
			get {
				return _ErrorCode;
			}
		}
		internal string _Description; public string Description { 
			get {
				return _Description;
			}
		}

		public OCSPManagerAsyncCompletedEventArgs() {
		}
	}
}
