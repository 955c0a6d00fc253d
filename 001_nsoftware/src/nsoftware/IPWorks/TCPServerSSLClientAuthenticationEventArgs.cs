/*
 * Event data for a client certificate presented to the server. It holds the raw encoded
 * certificate, its subject, issuer and a status string.
 */
using System;
using Asn1Support;


namespace nsoftware.IPWorks {

public class TCPServerSSLClientAuthenticationEventArgs : EventArgs {

	public TCPServerSSLClientAuthenticationEventArgs() {}

	internal String Charset;

	internal String _ConnectionId;
	public String ConnectionId {
		get {
			return _ConnectionId;
		}
	}

	internal byte[] _CertEncodedB;
	public byte[] CertEncodedB {
		get {
			return _CertEncodedB;
		}
	}

	/// <summary>
	/// Decoded from CertEncodedB with Charset on each read.
	/// </summary>
	public String CertEncoded {
		get {
			return EncodingHelper.ToText(CertEncodedB, Charset);
		}
	}

	internal String _CertSubject;
	public String CertSubject {
		get {
			return _CertSubject;
		}
	}

	internal String _CertIssuer;
	public String CertIssuer {
		get {
			return _CertIssuer;
		}
	}

	internal String _Status;
	public String Status {
		get {
			return _Status;
		}
	}

	/// <summary>
	/// Accept is the only writable member, letting the handler return its decision on the
	/// certificate.
	/// </summary>
	internal bool _Accept;
	public bool Accept {
		get {
			return _Accept;
		}
		set {
			_Accept = value;
		}
	}
}

}
