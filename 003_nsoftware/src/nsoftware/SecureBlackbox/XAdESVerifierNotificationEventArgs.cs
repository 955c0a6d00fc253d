/*
 * Read-only event data pairing an event ID string with a parameter string; neither property can be
 * set from outside the assembly.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	public class XAdESVerifierNotificationEventArgs : System.EventArgs {
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;

		public string EventID {
			get { return _EventID; }
		}

		public string EventParam {
			get { return _EventParam; }
		}

		public XAdESVerifierNotificationEventArgs() : base() {
		}
	}
}
