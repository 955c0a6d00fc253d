/*
 * Event-argument classes raised by the DTLS server component: intercept, accept, data, errors,
 * external signing, notifications, and TLS handshake stages. Each public property reads an
 * internal field, and only code in the same assembly can set those fields. The only values a
 * handler can change are Charset on the intercept event, Accept, SignedData, Abort, PSK and
 * Ciphersuite. Every class except the intercept one also has an internal Charset field with no
 * public accessor.
 */
using System;

namespace nsoftware.SecureBlackbox {

	/// <summary>
	/// This class differs from the rest: it uses camelCase fields, has a public Charset with a
	/// setter, and types Obj as a plain object.
	/// </summary>
	public class DtlsserverSupercoreInterceptEventArgs : System.EventArgs {
	
		public int OpId {
			get { return _opId; }
		}
		internal int    _opId = 0;

		public string Id {
			get { return _id; }
		}
		internal string _id = null;

		public object Obj {
			get { return _obj; }
		}
		internal object _obj = null;

		public string Charset {
			get { return _charset; }
			set { _charset = value; }
		}
		internal string _charset = null;

	}

	public class DtlsserverAcceptEventArgs : System.EventArgs {
	
		public string RemoteAddress {
			get { return _RemoteAddress; }
		}
		internal string _RemoteAddress = null;

		public int RemotePort {
			get { return _RemotePort; }
		}
		internal int    _RemotePort = 0;

		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
		/// <summary>
		/// Accept starts false, so a handler that never sets it leaves the connection refused.
		/// </summary>
		internal bool   _Accept = false;

		internal String Charset = null;
	}

	/// <summary>
	/// This class has the same shape as DtlsserverPlainDataEventArgs: a connection ID plus a byte
	/// buffer.
	/// </summary>
	public class DtlsserverDataEventArgs : System.EventArgs {
	
		public long ConnectionID {
			get { return _ConnectionID; }
		}
		internal long _ConnectionID = 0;

		public byte[] Buffer {
			get { return _Buffer; }
		}
		/// <summary>
		/// The getter returns the array itself, so a handler that changes its elements changes the
		/// same array the component holds.
		/// </summary>
		internal byte[] _Buffer = null;

		internal String Charset = null;
	}

	public class DtlsserverErrorEventArgs : System.EventArgs {
	
		public long ConnectionID {
			get { return _ConnectionID; }
		}
		internal long _ConnectionID = 0;

		public int ErrorCode {
			get { return _ErrorCode; }
		}
		internal int    _ErrorCode = 0;

		public string Description {
			get { return _Description; }
		}
		internal string _Description = null;

		internal String Charset = null;
	}

	/// <summary>
	/// OperationId, HashAlgorithm, Pars and Data are input only; SignedData is the one value a
	/// handler writes back.
	/// </summary>
	public class DtlsserverExternalSignEventArgs : System.EventArgs {
	
		public long ConnectionID {
			get { return _ConnectionID; }
		}
		internal long _ConnectionID = 0;

		public string OperationId {
			get { return _OperationId; }
		}
		internal string _OperationId = null;

		public string HashAlgorithm {
			get { return _HashAlgorithm; }
		}
		internal string _HashAlgorithm = null;

		public string Pars {
			get { return _Pars; }
		}
		internal string _Pars = null;

		public string Data {
			get { return _Data; }
		}
		internal string _Data = null;

		public string SignedData {
			get { return _SignedData; }
			set { _SignedData = value; }
		}
		/// <summary>
		/// SignedData stays null unless a handler assigns it.
		/// </summary>
		internal string _SignedData = null;

		internal String Charset = null;
	}

	public class DtlsserverNotificationEventArgs : System.EventArgs {
	
		public string EventID {
			get { return _EventID; }
		}
		internal string _EventID = null;

		public string EventParam {
			get { return _EventParam; }
		}
		internal string _EventParam = null;

		internal String Charset = null;
	}

	public class DtlsserverPlainDataEventArgs : System.EventArgs {
	
		public long ConnectionID {
			get { return _ConnectionID; }
		}
		internal long _ConnectionID = 0;

		public byte[] Buffer {
			get { return _Buffer; }
		}
		internal byte[] _Buffer = null;

		internal String Charset = null;
	}

	public class DtlsserverTLSCertValidateEventArgs : System.EventArgs {
	
		public long ConnectionID {
			get { return _ConnectionID; }
		}
		internal long _ConnectionID = 0;

		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
		/// <summary>
		/// As with DtlsserverAcceptEventArgs, a handler that does not set Accept leaves it false.
		/// </summary>
		internal bool   _Accept = false;

		internal String Charset = null;
	}

	public class DtlsserverTLSEstablishedEventArgs : System.EventArgs {
	
		public long ConnectionID {
			get { return _ConnectionID; }
		}
		internal long _ConnectionID = 0;

		internal String Charset = null;
	}

	public class DtlsserverTLSHandshakeEventArgs : System.EventArgs {
	
		public long ConnectionID {
			get { return _ConnectionID; }
		}
		internal long _ConnectionID = 0;

		public string ServerName {
			get { return _ServerName; }
		}
		internal string _ServerName = null;

		public bool Abort {
			get { return _Abort; }
			set { _Abort = value; }
		}
		/// <summary>
		/// Abort defaults to false, so the handshake is not flagged for abort unless a handler sets
		/// it.
		/// </summary>
		internal bool   _Abort = false;

		internal String Charset = null;
	}

	public class DtlsserverTLSPSKEventArgs : System.EventArgs {
	
		public long ConnectionID {
			get { return _ConnectionID; }
		}
		internal long _ConnectionID = 0;

		public string Identity {
			get { return _Identity; }
		}
		internal string _Identity = null;

		public string PSK {
			get { return _PSK; }
			set { _PSK = value; }
		}
		/// <summary>
		/// PSK and Ciphersuite are both null until a handler sets them for the reported Identity.
		/// </summary>
		internal string _PSK = null;

		public string Ciphersuite {
			get { return _Ciphersuite; }
			set { _Ciphersuite = value; }
		}
		internal string _Ciphersuite = null;

		internal String Charset = null;
	}

	public class DtlsserverTLSShutdownEventArgs : System.EventArgs {
	
		public long ConnectionID {
			get { return _ConnectionID; }
		}
		internal long _ConnectionID = 0;

		/// <summary>
		/// As in the other classes here, Charset is internal and has no public accessor.
		/// </summary>
		internal String Charset = null;
	}

}
