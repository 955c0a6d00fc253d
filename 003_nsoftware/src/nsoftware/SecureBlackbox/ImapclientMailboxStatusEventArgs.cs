/*
 * Event data describing one mailbox by name, with its message counters, next UID and UIDValidity
 * exposed as read-only values.
 */
namespace nsoftware.SecureBlackbox
{
	using System;

	public class ImapclientMailboxStatusEventArgs : System.EventArgs
	{
		internal string Charset = null;
				internal string _Name = null;
				/// <summary>
				/// Every counter here is an int starting at 0, so a field never set reads the same
				/// as a real zero.
				/// </summary>
				internal int _TotalMessages = 0;
				internal int _RecentMessages = 0;
				internal int _UnseenMessages = 0;
				internal int _NextUID = 0;
				internal int _UIDValidity = 0;

		public String Name       { get { return _Name; } }
		public int TotalMessages       { get { return _TotalMessages; } }
		public int RecentMessages       { get { return _RecentMessages; } }
		public int UnseenMessages       { get { return _UnseenMessages; } }
		public int NextUID       { get { return _NextUID; } }
		public int UIDValidity       { get { return _UIDValidity; } }


	}
}
