namespace nsoftware.SecureBlackbox {
  using System;

  using nsoftware.SecureBlackbox;

	/// <summary>
	/// Accept is the only writable value, so it is the handler's decision on the server
	/// certificate.
	/// </summary>
	public class WebSocketClientTLSCertValidateEventArgs : EventArgs {

		internal string Charset;
		internal string _ServerHost;
		internal string _ServerIP;
		internal bool _Accept;

		/// <summary>Server host name.</summary>
		public string ServerHost {
			get { return _ServerHost; }
		}

		/// <summary>IP address of the server.</summary>
		public string ServerIP {
			get { return _ServerIP; }
		}

		/// <summary>Set this to True to accept the certificate and False to drop connection.</summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}

		/// <summary>Creates a new WebSocketClientTLSCertValidateEventArgs</summary>
		public WebSocketClientTLSCertValidateEventArgs() {

		}
	}
}
