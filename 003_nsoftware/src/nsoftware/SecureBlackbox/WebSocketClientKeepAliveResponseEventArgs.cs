/*
 * Event data exposing nothing publicly; its only field, an internal Charset string, defaults to
 * null.
 */
namespace nsoftware.SecureBlackbox {
  using System;

  using nsoftware.SecureBlackbox;

	public class WebSocketClientKeepAliveResponseEventArgs : EventArgs {

		internal string Charset;

		/// <summary>Creates a new WebSocketClientKeepAliveResponseEventArgs</summary>
		public WebSocketClientKeepAliveResponseEventArgs() {

		}
	}
}
