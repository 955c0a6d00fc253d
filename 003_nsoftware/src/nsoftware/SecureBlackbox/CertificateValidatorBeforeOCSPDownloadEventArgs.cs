/*
 * Event data holding certificate, issuer certificate and location strings. Consumers can only read
 * them, because the backing fields are internal to this assembly.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class CertificateValidatorBeforeOCSPDownloadEventArgs : System.EventArgs {
    internal string Charset;
    internal string _Cert;
    internal string _CACert;
    internal string _Location;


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
/// Payload.
/// </summary>

		public string
		Location {
			get {
				return this._Location;
			}
		}
				
	}
}
