using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Asks for the next search result. Handle is get-only, so a handler cannot move to a different
	/// search, and it reports through OperationStatus.
	/// </summary>
	public class SFTPServerFindNextEventArgs : System.EventArgs {
		// The ID of the connection.
		internal long _ConnectionID;

		// Handle to find in progress.
		internal string _Handle;

		// Operation status.
		internal int _OperationStatus;

		/// <summary>Returns the ID of the connection.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>Returns handle to find in progress.</summary>
		public string Handle { get { return _Handle; } }
		/// <summary>Returns operation status.</summary>
		public int OperationStatus { get { return _OperationStatus; } set { _OperationStatus = value; } }

		/// <summary>
		/// Not set or read in this class. Its value is whatever the creator of the object assigned.
		/// </summary>
		internal string Charset;
	}
}
