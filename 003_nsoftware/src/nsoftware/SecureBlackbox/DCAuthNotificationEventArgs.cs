/*
 * Event data carrying an event id and an accompanying parameter string, both read-only outside the
 * assembly.
 */
using System;
namespace nsoftware.SecureBlackbox {
	public class DCAuthNotificationEventArgs : EventArgs 
	{
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;
		public string EventID
		{
			get { return _EventID; }
		}
		public string EventParam
		{
			get { return _EventParam; }
		}
	}
}
