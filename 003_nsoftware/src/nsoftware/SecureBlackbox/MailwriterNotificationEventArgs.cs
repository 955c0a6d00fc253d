using System;

using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// [DO NOT USE DIRECTLY. This class is intended to be used only as an "argument" for the event it's named for.] Provides information for the Notification event.
	/// </summary>
	public class MailwriterNotificationEventArgs: System.EventArgs {

		/// <summary>
		/// Internal and not exposed to handlers, unlike the read-only EventID and EventParam.
		/// </summary>
		internal string Charset = null;
		/// <summary>
		/// EventID and EventParam stay null unless set internally before raising.
		/// </summary>
		internal string _EventID = null;
		public string EventID  { 
			get {
				return _EventID;
			}
		}
		internal string _EventParam = null;
		public string EventParam  { 
			get {
				return _EventParam;
			}
		}

		public MailwriterNotificationEventArgs() {
		}
	}
}
