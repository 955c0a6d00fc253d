using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Core;

// Moved out of QualifiedInfo.cs: the CRLManager component's exception and event args.
namespace nsoftware.SecureBlackbox {
	[Serializable()]
	public class SecureBlackboxCRLManagerException : SecureBlackboxException {

		public SecureBlackboxCRLManagerException() : base() {
		}

		public SecureBlackboxCRLManagerException(string msg) : base(msg) {
		}

		public SecureBlackboxCRLManagerException(string msg, Exception e) : base(msg, e) {
		}

		/// <summary>
		/// Internal so that only the library converts its own error type into this exception.
		/// </summary>
		internal SecureBlackboxCRLManagerException(SecureBlackboxErrorBase e): base(e) {
		}

	}

	public class CRLManagerSupercoreInterceptEventArgs : EventArgs {
		public int OpId { get { return this._opId; } }
		internal int _opId;
		public string Id { get { return this._id; } }
		internal string _id;
		public object Obj { get { return this._obj; } }
		internal object _obj;
		/// <summary>
		/// The only settable member besides the read-only data, so a handler can change the charset
		/// for this call.
		/// </summary>
		public string Charset { get { return this._charset; } set { this._charset = value; } }
		internal string _charset;
	}

	public class CRLManagerErrorEventArgs : EventArgs {
		internal string Charset;
		public int ErrorCode { get { return this._ErrorCode; } }
		internal int _ErrorCode;
		public string Description { get { return this._Description; } }
		internal string _Description;
	}

	public class CRLManagerExternalSignEventArgs : EventArgs {
		internal string Charset;
		public string OperationId { get { return this._OperationId; } }
		internal string _OperationId;
		public string HashAlgorithm { get { return this._HashAlgorithm; } }
		internal string _HashAlgorithm;
		public string Pars { get { return this._Pars; } }
		internal string _Pars;
		public string Data { get { return this._Data; } }
		internal string _Data;
		/// <summary>
		/// Settable so that the handler can hand the signature back to the caller.
		/// </summary>
		public string SignedData { get { return this._SignedData; } set { this._SignedData = value; } }
		internal string _SignedData;
	}

	public class CRLManagerNotificationEventArgs : EventArgs {
		internal string Charset;
		public string EventID { get { return this._EventID; } }
		internal string _EventID;
		public string EventParam { get { return this._EventParam; } }
		internal string _EventParam;
	}

	public class CRLManagerTLSCertNeededEventArgs : EventArgs {
		internal string Charset;
		public string Host { get { return this._Host; } }
		internal string _Host;
		public string CANames { get { return this._CANames; } }
		internal string _CANames;
	}

	public class CRLManagerTLSCertValidateEventArgs : EventArgs {
		internal string Charset;
		public string ServerHost { get { return this._ServerHost; } }
		internal string _ServerHost;
		public string ServerIP { get { return this._ServerIP; } }
		internal string _ServerIP;
		/// <summary>
		/// Settable so that the handler can decide whether the server certificate is accepted.
		/// </summary>
		public bool Accept {  get { return this._Accept; } set { this._Accept = value; } }
		internal bool _Accept;
	}

	public class CRLManagerTLSEstablishedEventArgs : EventArgs {
		internal string Charset;
		public string Host { get { return this._Host; } }
		internal string _Host;
		public string Version { get { return this._Version; } }
		internal string _Version;
		public string Ciphersuite { get { return this._Ciphersuite; } }
		internal string _Ciphersuite;
		public byte[] ConnectionId { get { return this._ConnectionId; } }
		internal byte[] _ConnectionId;
		/// <summary>
		/// Settable so that the handler can request that the connection be aborted.
		/// </summary>
		public bool Abort { get { return this._Abort; } set { this._Abort = value; } }
		internal bool _Abort;
	}

	public class CRLManagerTLSHandshakeEventArgs : EventArgs {
		internal string Charset;
		public string Host { get { return this._Host; } }
		internal string _Host;
		/// <summary>
		/// Settable so that the handler can abort during the handshake.
		/// </summary>
		public bool Abort { get { return this._Abort; } set { this._Abort = value; } }
		internal bool _Abort;
	}

	public class CRLManagerTLSPSKEventArgs : EventArgs {
		internal string Charset;
		public string Host { get { return this._Host; } }
		internal string _Host;
		public string Hint { get { return this._Hint; } }
		internal string _Hint;
	}

	public class CRLManagerTLSShutdownEventArgs : EventArgs {
		internal string Charset;
		public string Host { get { return this._Host; } }
		internal string _Host;
	}

	public class CRLManagerAsyncCompletedEventArgs : EventArgs {
		public int ErrorCode { get { return this._ErrorCode; } }
		internal int _ErrorCode;
		public string Description { get { return this._Description; } }
		internal string _Description;
	}

}
