/*
 * Event data carrying an integer error code and a text description, both read-only to consumers
 * and assigned through internal fields within this assembly.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class CertificateValidatorErrorEventArgs : System.EventArgs {
    internal string Charset;
    internal int _ErrorCode;
    internal string _Description;


	/// <summary>
/// Error code.
/// </summary>

		public int
		ErrorCode {
			get {
				return this._ErrorCode;
			}
		}
				
	/// <summary>
/// Error description.
/// </summary>

		public string
		Description {
			get {
				return this._Description;
			}
		}
				
	}
}
