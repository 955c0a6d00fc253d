using System;
namespace nsoftware.SecureBlackbox {
	/// <summary>
	///   Provides data for the Notification event.
	/// </summary>
	public class ArchivereaderNotificationEventArgs : EventArgs {
	
		internal string Charset = null;
		/// <summary>
		/// Both values are strings and default to null until the component fills them in.
		/// </summary>
		internal string _EventID = null;
		public string EventID { get { return _EventID; } }
		internal string _EventParam = null;
		public string EventParam { get { return _EventParam; } }
	
	}
	
}
