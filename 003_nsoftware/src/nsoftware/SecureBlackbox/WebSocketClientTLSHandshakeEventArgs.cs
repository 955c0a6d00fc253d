namespace nsoftware.SecureBlackbox {
  using System;

  using nsoftware.SecureBlackbox;

	/// <summary>
	/// Raised while the TLS handshake is in progress; setting Abort stops the connection.
	/// </summary>
	public class WebSocketClientTLSHandshakeEventArgs : EventArgs {

		internal string Charset;
		internal string _Host;
		internal bool _Abort;

		/// <summary>The name of the secure server.</summary>
		public string Host {
			get { return _Host; }
		}

		/// <summary>Set this to True to close the secure connection.</summary>
		public bool Abort {
			get { return _Abort; }
			set { _Abort = value; }
		}

		/// <summary>Creates a new WebSocketClientTLSHandshakeEventArgs</summary>
		public WebSocketClientTLSHandshakeEventArgs() {

		}
	}
}
