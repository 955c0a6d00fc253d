using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Asks the handler to rename a file. OldPath and NewPath are both get-only, and the handler
	/// reports the result through OperationStatus.
	/// </summary>
	public class SFTPServerRenameFileEventArgs : System.EventArgs {
		// The ID of the connection.
		internal long _ConnectionID;

		// Old file name.
		internal string _OldPath;

		// New file name.
		internal string _NewPath;

		// Operation status.
		internal int _OperationStatus;

		/// <summary>Returns the ID of the connection.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>Returns old file name.</summary>
		public string OldPath { get { return _OldPath; } }
		/// <summary>Returns new file name.</summary>
		public string NewPath { get { return _NewPath; } }
		/// <summary>Returns operation status.</summary>
		public int OperationStatus { get { return _OperationStatus; } set { _OperationStatus = value; } }

		/// <summary>
		/// Not set or read in this class. Its value is whatever the creator of the object assigned.
		/// </summary>
		internal string Charset;
	}
}
