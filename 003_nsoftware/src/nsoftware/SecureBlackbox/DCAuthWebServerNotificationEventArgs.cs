/*
 * Delivers a notification as an event ID and a parameter string, neither tied to a connection and
 * both read-only.
 */
using System;

namespace nsoftware.SecureBlackbox{
	public class DCAuthWebServerNotificationEventArgs : EventArgs {
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;
		
		public string EventID {
			get { return _EventID; }
		}
		
		public string EventParam {
			get { return _EventParam; }
		}
		
		public DCAuthWebServerNotificationEventArgs() : base() { }
	}
}
