/*
 * Event data holding a certificate string and a location string, exposed through read-only getters
 * over internal fields set within this assembly.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class CertificateValidatorCACertificateDownloadedEventArgs : System.EventArgs {
    internal string Charset;
    internal string _Cert;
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
