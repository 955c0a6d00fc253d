using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Reports a command closing. Both properties are get-only, so a handler can read the command
	/// but not change it.
	/// </summary>
	public class SFTPServerCloseCommandEventArgs : System.EventArgs {
		// The ID of the connection.
		internal long _ConnectionID;

		// Command to execute.
		internal string _Command;

		/// <summary>Returns the ID of the connection.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>Returns command to execute.</summary>
		public string Command { get { return _Command; } }

		/// <summary>
		/// Not set or read in this class. Its value is whatever the creator of the object assigned.
		/// </summary>
		internal string Charset;
	}
}
