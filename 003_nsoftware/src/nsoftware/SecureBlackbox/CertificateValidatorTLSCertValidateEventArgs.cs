using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Data for TLS server certificate validation. Accept is the only writable field, and the
	/// raiser reads it back to decide whether to trust the server.
	/// </summary>
	public class CertificateValidatorTLSCertValidateEventArgs : System.EventArgs {
    internal string Charset;
    internal string _ServerHost;
    internal string _ServerIP;
    internal bool _Accept;


	/// <summary>
/// Server host name.
/// </summary>

		public string
		ServerHost {
			get {
				return this._ServerHost;
			}
		}
				
	/// <summary>
/// Server IP.
/// </summary>

		public string
		ServerIP {
			get {
				return this._ServerIP;
			}
		}
				
	/// <summary>
/// Should be set to true if server cert is trusted.
/// </summary>

		public  bool 
		Accept {
			get {
				return this._Accept;
			}
			set {
				this._Accept = value;
			}
		}
				
	}
}
