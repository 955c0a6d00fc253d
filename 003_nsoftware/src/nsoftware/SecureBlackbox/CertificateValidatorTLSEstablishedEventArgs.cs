using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Data raised after a TLS session is established. Abort is the only writable field, and
	/// setting it asks the raiser to close the connection. ConnectionId may be null.
	/// </summary>
	public class CertificateValidatorTLSEstablishedEventArgs : System.EventArgs {
    internal string Charset;
    internal string _Host;
    internal string _Version;
    internal string _Ciphersuite;
    internal byte[] _ConnectionId;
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
/// TLS version string, i.e. 1.1, 1.2 or 1.3.
/// </summary>

		public string
		Version {
			get {
				return this._Version;
			}
		}
				
	/// <summary>
/// TLS ciphersuite, i.e. AES256-GCM-SHA384.
/// </summary>

		public string
		Ciphersuite {
			get {
				return this._Ciphersuite;
			}
		}
				
	/// <summary>
/// Server generated connection id; may be nil if server did not return any.
/// </summary>

		public byte[]
		ConnectionId {
			get {
				return this._ConnectionId;
			}
		}
				
	/// <summary>
/// Set this to true in order to abort the connection.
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
