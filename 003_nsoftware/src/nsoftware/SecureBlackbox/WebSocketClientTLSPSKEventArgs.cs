namespace nsoftware.SecureBlackbox {
  using System;

  using nsoftware.SecureBlackbox;

	/// <summary>
	/// Gives Host and the server's Hint so the handler can choose a pre-shared key.
	/// </summary>
	public class WebSocketClientTLSPSKEventArgs : EventArgs {

		internal string Charset;
		internal string _Host;
		internal string _Hint;

		/// <summary>The server hostname or IP address.</summary>
		public string Host {
			get { return _Host; }
		}

		/// <summary>A hint provided by the server.</summary>
		public string Hint {
			get { return _Hint; }
		}

		/// <summary>Creates a new WebSocketClientTLSPSKEventArgs</summary>
		public WebSocketClientTLSPSKEventArgs() {

		}
	}
}
