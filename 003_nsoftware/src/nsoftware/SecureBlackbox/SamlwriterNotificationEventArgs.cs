/*
 * Event data that carries an event identifier and its parameter text, set internally and read-only
 * to handlers.
 */
using System;

namespace nsoftware.SecureBlackbox {

	public class SamlwriterNotificationEventArgs : EventArgs {
		internal String Charset = null;
		internal String _EventID = null;
		public String EventID { get { return _EventID; } }
		internal String _EventParam = null;
		public String EventParam { get { return _EventParam; } }
	}
}
