using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Data passed after a certificate has been checked against its issuer. Handlers cannot change
	/// the result.
	/// </summary>
	public class CertificateValidatorAfterCertificateValidationEventArgs : System.EventArgs {
    internal string Charset;
    internal string _Cert;
    internal string _CACert;
    internal int _Validity;
    internal int _ValidationDetails;


	/// <summary>
/// Certificate.
/// </summary>

		public string
		Cert {
			get {
				return this._Cert;
			}
		}
				
	/// <summary>
/// Issuer certificate.
/// </summary>

		public string
		CACert {
			get {
				return this._CACert;
			}
		}
				
	/// <summary>
/// Certificate validaty status.
/// </summary>

		public int
		Validity {
			get {
				return this._Validity;
			}
		}
				
	/// <summary>
/// Detailed certificate validity status.
/// </summary>

		public int
		ValidationDetails {
			get {
				return this._ValidationDetails;
			}
		}
				
	}
}
