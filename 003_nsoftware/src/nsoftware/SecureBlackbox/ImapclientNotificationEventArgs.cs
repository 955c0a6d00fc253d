/*
 * Event data carrying an event identifier and a parameter string; both are read-only to handlers
 * and null unless set within the assembly.
 */
namespace nsoftware.SecureBlackbox
{
	using System;

	public class ImapclientNotificationEventArgs : System.EventArgs
	{
		internal string Charset = null;
				internal string _EventID = null;
				internal string _EventParam = null;

		public String EventID       { get { return _EventID; } }
		public String EventParam       { get { return _EventParam; } }


	}
}
