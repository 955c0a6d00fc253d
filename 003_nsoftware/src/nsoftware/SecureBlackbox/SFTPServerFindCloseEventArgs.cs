using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Reports the end of a directory search. OperationStatus is the only writable value, and
	/// Handle is the one given out in FindFirst.
	/// </summary>
	public class SFTPServerFindCloseEventArgs : System.EventArgs {
		// The ID of the connection.
		internal long _ConnectionID;

		// The file search handle.
		internal string _Handle;

		// Operation status.
		internal int _OperationStatus;

		/// <summary>Returns the ID of the connection.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>Returns the file search handle.</summary>
		public string Handle { get { return _Handle; } }
		/// <summary>Returns operation status.</summary>
		public int OperationStatus { get { return _OperationStatus; } set { _OperationStatus = value; } }

		/// <summary>
		/// Not set or read in this class. Its value is whatever the creator of the object assigned.
		/// </summary>
		internal string Charset;
	}
}
