/*
 * Event data pairing a certificate string with its issuer certificate string, both read-only to
 * consumers and set through internal fields within this assembly.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class CertificateValidatorBeforeCertificateValidationEventArgs : System.EventArgs {
    internal string Charset;
    internal string _Cert;
    internal string _CACert;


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
				
	}
}
