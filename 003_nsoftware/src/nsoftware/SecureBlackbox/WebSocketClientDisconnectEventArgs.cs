/*
 * Event data with no public members; it only carries an internal Charset string.
 */
namespace nsoftware.SecureBlackbox {
  using System;

  using nsoftware.SecureBlackbox;

	public class WebSocketClientDisconnectEventArgs : EventArgs {

		internal string Charset;

		/// <summary>Creates a new WebSocketClientDisconnectEventArgs</summary>
		public WebSocketClientDisconnectEventArgs() {

		}
	}
}
