using System;
using System.Threading;


namespace nsoftware.@async.IPWorks {
/// <summary>
/// Event data for checking the server certificate. Accept is the only writable value. It starts
/// false, so a handler must set it to accept the certificate.
/// </summary>
public class RSSSSLServerAuthenticationEventArgs : AsyncEventArgs {
/// <summary>Certificate returned by the server.</summary>
internal byte[] _CertEncodedB;

	internal String Charset;

	internal String _CertSubject;
	internal String _CertIssuer;
	internal String _Status;
	internal bool _Accept;

	public RSSSSLServerAuthenticationEventArgs(CancellationToken cancellationToken) : base(cancellationToken)  {
	   // Certificate bytes start null until the library fills them in.
	   this._CertEncodedB = null;
	this._Accept = false;
	}

	/// <summary>
	/// The contents of the certificate.
	/// </summary>
	public byte[] CertEncodedB {
		get { return _CertEncodedB;}
	}
	/// <summary>
	/// The contents of the certificate.
	/// 
	/// </summary>
	public String CertEncoded {
		// Decoded from CertEncodedB with Charset on every read, so Charset must be set before the
		// string is read.
		get { return Common.TextCodec.DecodeText(CertEncodedB, Charset); }
	}

	/// <summary>
	/// The subject of the certificate used for client authentication.
	/// 
	/// </summary>
	public String CertSubject {
		get { return _CertSubject;}
	}

	/// <summary>
	/// The issuer of the certificate.
	/// 
	/// </summary>
	public String CertIssuer {
		get { return _CertIssuer;}
	}

	/// <summary>
	/// The status of the certificate.
	/// 
	/// </summary>
	public String Status {
		get { return _Status;}
	}

	/// <summary>
	/// Set this parameter to true to indicate that the certificate should be accepted in the case of a
	/// self-signed certificate. The parameter will be reset to false for the next
	/// call.
	/// 
	/// </summary>
	public bool Accept {
		get { return _Accept;}
		set {_Accept = value;}
	}

}
}
