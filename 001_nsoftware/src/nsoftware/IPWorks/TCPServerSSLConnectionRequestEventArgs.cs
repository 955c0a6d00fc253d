/*
 * Event data for a new TLS connection request. It exposes read-only lists of the client's
 * supported cipher suites and signature algorithms. It also holds writable certificate store type,
 * store, password and subject, which a handler can set for this connection.
 */
using System;


namespace nsoftware.IPWorks {

public class TCPServerSSLConnectionRequestEventArgs : EventArgs {

	public TCPServerSSLConnectionRequestEventArgs() {}

	internal String Charset;

	internal String _ConnectionId;
	public String ConnectionId {
		get {
			return _ConnectionId;
		}
	}

	internal String _SupportedCipherSuites;
	public String SupportedCipherSuites {
		get {
			return _SupportedCipherSuites;
		}
	}

	internal String _SupportedSignatureAlgs;
	public String SupportedSignatureAlgs {
		get {
			return _SupportedSignatureAlgs;
		}
	}

	/// <summary>
	/// The setter stores any int unchecked; no range is enforced here.
	/// </summary>
	internal int _CertStoreType;
	public int CertStoreType {
		get {
			return _CertStoreType;
		}
		set {
			_CertStoreType = value;
		}
	}

	internal String _CertStore;
	public String CertStore {
		get {
			return _CertStore;
		}
		set {
			_CertStore = value;
		}
	}

	internal String _CertPassword;
	public String CertPassword {
		get {
			return _CertPassword;
		}
		set {
			_CertPassword = value;
		}
	}

	internal String _CertSubject;
	public String CertSubject {
		get {
			return _CertSubject;
		}
		set {
			_CertSubject = value;
		}
	}
}

}
