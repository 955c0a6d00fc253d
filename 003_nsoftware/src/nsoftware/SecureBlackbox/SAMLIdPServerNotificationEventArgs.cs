using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// General notification, not tied to a connection or session, so it carries no ConnectionID.
	/// </summary>
	public class SAMLIdPServerNotificationEventArgs : EventArgs {
		internal string Charset;

		internal string _EventID;
		public string EventID {
			get { return _EventID; }
		}

		internal string _EventParam;
		public string EventParam {
			get { return _EventParam; }
		}
	}
}
