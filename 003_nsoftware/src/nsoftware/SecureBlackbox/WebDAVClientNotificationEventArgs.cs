/*
 * Delivers an EventID and EventParam pair to notification handlers; both are assigned internally
 * and are read-only outside.
 */
using System;
namespace nsoftware.SecureBlackbox
{
	public class WebDAVClientNotificationEventArgs : EventArgs
	{
        internal string Charset;

        internal string _EventID;
        internal string _EventParam;

        public string EventID { get { return _EventID; } }
        public string EventParam { get { return _EventParam; } }
	}
}
