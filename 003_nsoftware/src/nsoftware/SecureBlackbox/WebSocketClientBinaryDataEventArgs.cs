namespace nsoftware.SecureBlackbox {
  using System;

  using nsoftware.SecureBlackbox;

	public class WebSocketClientBinaryDataEventArgs : EventArgs {

		/// <summary>
		/// Charset has no public accessor, so only code inside the library can read or set it.
		/// </summary>
		internal string Charset;
		internal byte[] _Buffer;
		internal bool _Last;

		/// <summary>Received data.</summary>
		public byte[] Buffer {
			get { return _Buffer; }
		}

		/// <summary>Last portion of the message?</summary>
		public bool Last {
			get { return _Last; }
		}

		/// <summary>Creates a new WebSocketClientBinaryDataEventArgs</summary>
		public WebSocketClientBinaryDataEventArgs() {

		}
	}
}
