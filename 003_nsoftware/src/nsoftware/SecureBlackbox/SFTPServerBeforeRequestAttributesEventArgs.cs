using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Carries a path check before attributes are read. Action is the only value a handler can
	/// change here, and it starts as whatever the server put in _Action.
	/// </summary>
	public class SFTPServerBeforeRequestAttributesEventArgs : System.EventArgs {
		// The ID of the new connection.
		internal long _ConnectionID;

		// The path to the file system object.
		internal string _Path;

		// Action to take in the current event.
		internal int _Action;

		/// <summary>Returns the connection id of the event.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>Returns the path to the file system object.</summary>
		public string Path { get { return _Path; } }
		/// <summary>Set this to Block to abort the current operation, or to Ignore to skip the check and allow the action to proceed.</summary>
		public int Action { get { return _Action; } set { _Action = value; } }

		/// <summary>
		/// Not set or read in this class. Its value is whatever the creator of the object assigned.
		/// </summary>
		internal string Charset;
	}
}
