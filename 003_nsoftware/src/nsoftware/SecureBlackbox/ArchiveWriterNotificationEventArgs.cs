/*
 * A read-only pair of strings, an event identifier and its parameter, filled through internal
 * fields for notification handlers.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class ArchiveWriterNotificationEventArgs : EventArgs {
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;

		public string EventID {
			get { return	_EventID; }
		}

		public string EventParam {
			get { return	_EventParam; }
		}

	}
}
