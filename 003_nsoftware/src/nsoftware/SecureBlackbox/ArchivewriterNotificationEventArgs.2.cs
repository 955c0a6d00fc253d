/*
 * Read-only event data that pairs an event identifier string with its parameter string. Both stay
 * null until set through the internal fields.
 */
using System;

namespace nsoftware.SecureBlackbox {
#pragma warning disable 1591
	public class ArchivewriterNotificationEventArgs : EventArgs {
		internal string Charset = null;
		internal string _EventID = null;
		internal string _EventParam = null;
	    public string EventID { get { return _EventID; }  }
	    public string EventParam { get { return _EventParam; }  }
	}
#pragma warning restore 1591
}
