using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Data raised when a TLS client certificate is needed. CANames may be empty.
	/// </summary>
	public class CertificateValidatorTLSCertNeededEventArgs : System.EventArgs {
    internal string Charset;
    internal string _Host;
    internal string _CANames;


	/// <summary>
/// Server host name.
/// </summary>

		public string
		Host {
			get {
				return this._Host;
			}
		}
				
	/// <summary>
/// Distinguished names of CA certs client trusts; optional.
/// </summary>

		public string
		CANames {
			get {
				return this._CANames;
			}
		}
				
	}
}
