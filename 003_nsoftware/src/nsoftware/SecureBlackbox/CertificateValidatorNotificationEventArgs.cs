/*
 * Event data carrying an event identifier string and a parameter string, both read-only to
 * consumers and assigned through internal fields within this assembly.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class CertificateValidatorNotificationEventArgs : System.EventArgs {
    internal string Charset;
    internal string _EventID;
    internal string _EventParam;


	/// <summary>
/// Event identifier.
/// </summary>

		public string
		EventID {
			get {
				return this._EventID;
			}
		}
				
	/// <summary>
/// Event parameter.
/// </summary>

		public string
		EventParam {
			get {
				return this._EventParam;
			}
		}
				
	}
}
