/*
 * Carries an event ID and parameter to OnNotification handlers; both are read-only, and Charset is
 * filled from the inner object.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class CryptokeystorageNotificationEventArgs : EventArgs {
		private string _Charset;
		public string Charset {
			get { return _Charset; }
			set { _Charset = value; }
		}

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
