using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Data for the TLS handshake. Setting Abort to true asks the raiser to stop the connection.
	/// </summary>
	public class CertificateValidatorTLSHandshakeEventArgs : System.EventArgs {
    internal string Charset;
    internal string _Host;
    internal bool _Abort;


	/// <summary>
/// Server host name.
/// </summary>

		public string
		Host {
			get {
				return this._Host;
			}
		}
				
	/// <summary>
/// Set this parameter to true to abort the connection.
/// </summary>

		public  bool 
		Abort {
			get {
				return this._Abort;
			}
			set {
				this._Abort = value;
			}
		}
				
	}
}
