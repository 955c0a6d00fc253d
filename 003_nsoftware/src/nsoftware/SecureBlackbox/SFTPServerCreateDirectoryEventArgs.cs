using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Asks the handler to create a directory. The handler reports the result by setting
	/// OperationStatus, and the path cannot be changed.
	/// </summary>
	public class SFTPServerCreateDirectoryEventArgs : System.EventArgs {
		// The ID of the connection.
		internal long _ConnectionID;

		// Directory name.
		internal string _Path;

		// Operation status.
		internal int _OperationStatus;

		/// <summary>Returns the ID of the connection.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>Returns directory name.</summary>
		public string Path { get { return _Path; } }
		/// <summary>Returns operation status.</summary>
		public int OperationStatus { get { return _OperationStatus; } set { _OperationStatus = value; } }

		/// <summary>
		/// Not set or read in this class. Its value is whatever the creator of the object assigned.
		/// </summary>
		internal string Charset;
	}
}
