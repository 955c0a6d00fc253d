/*
 * Event data with one read-only certificate string backed by an internal field.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class CertificateValidatorCACertificateNeededEventArgs : System.EventArgs {
    internal string Charset;
    internal string _Cert;


	/// <summary>
/// Certificate.
/// </summary>

		public string
		Cert {
			get {
				return this._Cert;
			}
		}
				
	}
}
