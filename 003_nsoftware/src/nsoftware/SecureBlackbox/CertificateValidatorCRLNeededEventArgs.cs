/*
 * Event data pairing a certificate string with a CA certificate string, both read-only to
 * consumers and assigned through internal fields.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class CertificateValidatorCRLNeededEventArgs : System.EventArgs {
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
/// CA certificate.
/// </summary>

		public string
		CACert {
			get {
				return this._CACert;
			}
		}
				
	}
}
