/*
 * Notification event data. The string EventID names the event and EventParam carries its argument,
 * and both are read-only.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class SFTPClientNotificationEventArgs : System.EventArgs {
		internal String Charset;

      internal String _EventID;
public String EventID { get { return _EventID; } }
      internal String _EventParam;
public String EventParam { get { return _EventParam; } }
public SFTPClientNotificationEventArgs() {}
	}
}
