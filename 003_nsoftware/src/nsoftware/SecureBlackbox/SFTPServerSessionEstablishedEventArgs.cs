using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Reports that a session was established. It carries only the connection ID and nothing a
	/// handler can set.
	/// </summary>
	public class SFTPServerSessionEstablishedEventArgs : System.EventArgs {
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
