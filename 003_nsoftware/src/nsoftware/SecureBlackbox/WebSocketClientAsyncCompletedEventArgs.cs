/*
 * Event data holding an error code and message; callers can only read both, and assembly code
 * fills them through the internal fields.
 */
namespace nsoftware.SecureBlackbox {
  using System;

  using nsoftware.SecureBlackbox;

	public class WebSocketClientAsyncCompletedEventArgs : EventArgs {

		/// <summary>
		/// Defaults to 0 when never assigned.
		/// </summary>
		internal int _ErrorCode;
		internal string _Description;

		/// <summary>Error code.</summary>
		public int ErrorCode {
			get { return _ErrorCode; }
		}

		/// <summary>Error message.</summary>
		public string Description {
			get { return _Description; }
		}

		/// <summary>Creates a new WebSocketClientAsyncCompletedEventArgs</summary>
		public WebSocketClientAsyncCompletedEventArgs() {

		}
	}
}
