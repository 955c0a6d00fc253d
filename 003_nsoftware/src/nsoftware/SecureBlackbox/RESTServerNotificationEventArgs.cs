/*
 * Holds an EventID and EventParam string pair, both read-only to code outside the assembly.
 */
using System;
using Core;
namespace nsoftware.SecureBlackbox
{
    public class RESTServerNotificationEventArgs : EventArgs
    {
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;
		public string EventID { get { return _EventID; } }
		public string EventParam { get { return _EventParam; } }
    }
}
