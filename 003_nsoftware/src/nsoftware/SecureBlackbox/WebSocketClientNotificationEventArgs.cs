/*
 * Event data pairing a notification ID with its parameters, both strings that callers can only
 * read and that assembly code fills through the internal fields.
 */
namespace nsoftware.SecureBlackbox {
  using System;

  using nsoftware.SecureBlackbox;

	public class WebSocketClientNotificationEventArgs : EventArgs {

		internal string Charset;
		internal string _EventID;
		internal string _EventParam;

		/// <summary>Notification ID.</summary>
		public string EventID {
			get { return _EventID; }
		}

		/// <summary>Notification parameters.</summary>
		public string EventParam {
			get { return _EventParam; }
		}

		/// <summary>Creates a new WebSocketClientNotificationEventArgs</summary>
		public WebSocketClientNotificationEventArgs() {

		}
	}
}
