using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Raised for a connection that is about to close. It carries only the ID and has nothing a
	/// handler can set.
	/// </summary>
	public class SFTPServerDisconnectEventArgs : System.EventArgs {
		// The ID of the connection that's about to be closed.
		internal long _ConnectionID;

		/// <summary>Returns the ID of the connection that's about to be closed.</summary>
		public long ConnectionID { get { return _ConnectionID; } }

		/// <summary>
		/// Not set or read in this class.
		/// </summary>
		internal string Charset;
	}
}
