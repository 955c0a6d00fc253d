namespace nsoftware.SecureBlackbox {
  using System;

  using nsoftware.SecureBlackbox;

	/// <summary>
	/// All values are read-only, so a handler can inspect the negotiated handshake but not change
	/// it.
	/// </summary>
	public class WebSocketClientConnectEventArgs : EventArgs {

		/// <summary>
		/// Internal and not exposed; handlers cannot see which charset was used.
		/// </summary>
		internal string Charset;
		internal string _Key;
		internal string _SubProtocol;
		internal string _Extensions;

		/// <summary>Key used in the handshake.</summary>
		public string Key {
			get { return _Key; }
		}

		/// <summary>WebSocket subprotocol.</summary>
		public string SubProtocol {
			get { return _SubProtocol; }
		}

		/// <summary>WebSocket extensions used in the connection.</summary>
		public string Extensions {
			get { return _Extensions; }
		}

		/// <summary>Creates a new WebSocketClientConnectEventArgs</summary>
		public WebSocketClientConnectEventArgs() {

		}
	}
}
