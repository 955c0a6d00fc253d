using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Reports a shell closing. It carries only the connection ID, and a handler has nothing to
	/// set.
	/// </summary>
	public class SFTPServerCloseShellEventArgs : System.EventArgs {
		// The ID of the connection.
		internal long _ConnectionID;

		/// <summary>Returns the ID of the connection.</summary>
		public long ConnectionID { get { return _ConnectionID; } }

		/// <summary>
		/// Not set or read in this class.
		/// </summary>
		internal string Charset;
	}
}
