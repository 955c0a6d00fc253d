/*
 * Event-argument classes that carry values to handlers of an OAuth client's events, one class per
 * event. Each value sits in an internal field, so only code inside the same assembly can fill it,
 * and a public property exposes it. Most properties are read-only. Those with setters (SignedData,
 * Handled, Accept, Abort, Stop and the first class's Charset) are the only public way for a
 * handler to write a value back into the object.
 */
using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Obj is typed as object, so a handler must cast it before use. Unlike the other classes, this
	/// one exposes Charset as a public read/write property backed by _charset.
	/// </summary>
	public class OAuthClientSupercoreInterceptEventArgs : EventArgs {
	    internal string _charset;

		internal Int32 _opId;
		public Int32 OpId { get { return _opId; } }

		internal String _id;
		public String Id { get { return _id; } }

		internal object 
 _obj;
		public object 
 Obj { get { return _obj; } }
		public string Charset { get { return _charset; } set { _charset = value; } }
	}

	public class OAuthClientErrorEventArgs : EventArgs {
	    /// <summary>
	    /// Here Charset is a bare internal field with no property, so handlers cannot see or change
	    /// it.
	    /// </summary>
	    internal string Charset;
		internal Int32 _ErrorCode;
		public Int32 ErrorCode { get { return _ErrorCode; } }

		internal String _Description;
		public String Description { get { return _Description; } }
	}

	public class OAuthClientExternalSignEventArgs : EventArgs {
	    internal string Charset;
		internal String _OperationId;
		public String OperationId { get { return _OperationId; } }

		internal String _HashAlgorithm;
		public String HashAlgorithm { get { return _HashAlgorithm; } }

		internal String _Pars;
		public String Pars { get { return _Pars; } }

		internal String _Data;
		public String Data { get { return _Data; } }

		/// <summary>
		/// The four preceding strings are read-only inputs to the handler, and SignedData is the
		/// one value the handler can set on this object.
		/// </summary>
		internal String _SignedData;
		public String SignedData { get { return _SignedData; } set { _SignedData = value; } }
	}

	public class OAuthClientLaunchBrowserEventArgs : EventArgs {
	    internal string Charset;
		internal String _URL;
		public String URL { get { return _URL; } }

		/// <summary>
		/// A bool field that nothing sets starts as false, so Handled reads false unless code
		/// assigns it.
		/// </summary>
		internal bool _Handled;
		public bool Handled { get { return _Handled; } set { _Handled = value; } }
	}

	public class OAuthClientNotificationEventArgs : EventArgs {
	    internal string Charset;
		internal String _EventID;
		public String EventID { get { return _EventID; } }

		internal String _EventParam;
		public String EventParam { get { return _EventParam; } }
	}

	public class OAuthClientTLSCertNeededEventArgs : EventArgs {
	    internal string Charset;
		internal String _Host;
		public String Host { get { return _Host; } }

		internal String _CANames;
		public String CANames { get { return _CANames; } }
	}

	public class OAuthClientTLSCertValidateEventArgs : EventArgs {
	    internal string Charset;
		internal String _ServerHost;
		public String ServerHost { get { return _ServerHost; } }

		internal String _ServerIP;
		public String ServerIP { get { return _ServerIP; } }

		/// <summary>
		/// Accept likewise starts false unless assigned internally or by the handler.
		/// </summary>
		internal bool _Accept;
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
	}

	public class OAuthClientTLSEstablishedEventArgs : EventArgs {
	    internal string Charset;
		internal String _Host;
		public String Host { get { return _Host; } }

		internal String _Version;
		public String Version { get { return _Version; } }

		internal String _Ciphersuite;
		public String Ciphersuite { get { return _Ciphersuite; } }

		/// <summary>
		/// The getter hands out the stored array itself rather than a copy, so changing its
		/// elements changes the bytes this object holds.
		/// </summary>
		internal byte[] _ConnectionId;
		public byte[] ConnectionId { get { return _ConnectionId; } }

		internal bool _Abort;
		public bool Abort { get { return _Abort; } set { _Abort = value; } }
	}

	public class OAuthClientTLSHandshakeEventArgs : EventArgs {
	    internal string Charset;
		internal String _Host;
		public String Host { get { return _Host; } }

		internal bool _Abort;
		public bool Abort { get { return _Abort; } set { _Abort = value; } }
	}

	public class OAuthClientTLSPSKEventArgs : EventArgs {
	    internal string Charset;
		internal String _Host;
		public String Host { get { return _Host; } }

		internal String _Hint;
		public String Hint { get { return _Hint; } }
	}

	public class OAuthClientTLSShutdownEventArgs : EventArgs {
	    internal string Charset;
		internal String _Host;
		public String Host { get { return _Host; } }
	}

	public class OAuthClientWaitEventArgs : EventArgs {
	    internal string Charset;
		internal Int32 _TimeLeft;
		public Int32 TimeLeft { get { return _TimeLeft; } }

		/// <summary>
		/// Stop is the handler's only writable value here, next to the read-only TimeLeft.
		/// </summary>
		internal bool _Stop;
		public bool Stop { get { return _Stop; } set { _Stop = value; } }
	}

	/// <summary>
	/// This class declares no Charset field, unlike every other class here.
	/// </summary>
	public class OAuthClientAsyncCompletedEventArgs : EventArgs {
		internal Int32 _ErrorCode;
		public Int32 ErrorCode { get { return _ErrorCode; } }

		internal String _Description;
		public String Description { get { return _Description; } }
	}

}
