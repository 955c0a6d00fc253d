/*
 * Event data carrying only a server host name, which consumers can read but not change.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class CertificateValidatorTLSShutdownEventArgs : System.EventArgs {
    internal string Charset;
    internal string _Host;


	/// <summary>
/// Server host name.
/// </summary>

		public string
		Host {
			get {
				return this._Host;
			}
		}
				
	}
}
