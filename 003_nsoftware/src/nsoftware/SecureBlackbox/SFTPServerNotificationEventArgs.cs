using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Carries a notification. Both the ID and its contents are strings, and neither can be set.
	/// </summary>
	public class SFTPServerNotificationEventArgs : System.EventArgs {
		// The notification ID.
		internal string _EventID;

		// Contents of the notification.
		internal string _EventParam;

		/// <summary>Returns the notification ID.</summary>
		public string EventID { get { return _EventID; } }
		/// <summary>Returns contents of the notification.</summary>
		public string EventParam { get { return _EventParam; } }

		/// <summary>
		/// Not set or read in this class.
		/// </summary>
		internal string Charset;
	}
}
