using System.Threading;
using nsoftware.@async.IPWorks;
using Common;

namespace nsoftware.@async.IPWorks {
///<summary>The event arguments for the LDAPSSLServerAuthentication event.</summary>
public class LDAPSSLServerAuthenticationEventArgs : AsyncEventArgs {
	/// <summary>Creates a new instance of this type.</summary>
	public LDAPSSLServerAuthenticationEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
	}
	/// <summary>
	/// Charset is used only to turn CertEncodedB into text for CertEncoded.
	/// </summary>
	internal string Charset;
	/// <summary>
	/// The certificate is stored as bytes, and CertEncoded is a text view decoded on every read.
	/// </summary>
	internal byte[] _CertEncodedB;
	internal string _CertSubject;
	internal string _CertIssuer;
	internal string _Status;
	/// <summary>
	/// Accept is the only value handlers write, and the component reads it after the handler
	/// returns.
	/// </summary>
	internal bool _Accept;
	/// <summary>The certificate presented by the server (PEM/Base64 encoded).</summary>
	public byte[] CertEncodedB {
		get {
			// Returns the stored array itself, so changing its bytes changes what CertEncoded
			// yields.
			return _CertEncodedB;
		}
	}
	/// <summary>The certificate presented by the server (PEM/Base64 encoded).</summary>
	public string CertEncoded {
		get {
			return TextCodec.DecodeText(CertEncodedB, Charset);
		}
	}
	/// <summary>The subject of the certificate presented by the server.
	///</summary>
	/// <remarks>
	/// The subject of the certificate.
	///<para><b>Note:</b> This typically consists of a comma-separated series of "tag=value" pairs as defined in the standard; so "CN=" is equivalent to "Cert-Subject".</para>
	///	///</remarks>
	public string CertSubject {
		get {
			return _CertSubject;
		}
	}
	/// <summary>The issuer of the certificate presented by the server.
	///</summary>
	/// <remarks>
	/// This parameter is information about the server (certificate) presenting the secure connection.
	///</remarks>
	public string CertIssuer {
		get {
			return _CertIssuer;
		}
	}
	/// <summary>The certificate's status.
	///</summary>
	/// <remarks>
	/// This string contains an explanatory message regarding the status of the certificate.
	///</remarks>
	public string Status {
		get {
			return _Status;
		}
	}
	/// <summary>Whether or not to accept the server certificate.
	///</summary>
	/// <remarks>
	/// This setting tells the component whether or not to accept the certificate presented by the server.
	///If set to true the connection to the server is continued, otherwise the connection process is aborted and the <see cref="ConnectionStatus"/> event is fired with a status code of -1 and a message relating to this rejection.
	///<para>The default value of this field is determined by whether a trust file has been specified, (i.e. : True if the component finds the certificate in the trust file, and false otherwise).
	///	///</para></remarks>
	public bool Accept {
		get {
			return _Accept;
		}
		// Only stores the choice, without any check of its own.
		set {
			this._Accept = value;
		}
	}
}
}
