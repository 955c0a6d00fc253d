using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Data raised before a certificate is processed. Handlers can only read the current status.
	/// </summary>
	public class CertificateValidatorBeforeCertificateProcessingEventArgs : System.EventArgs {
    internal string Charset;
    internal string _Cert;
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
