using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Reports a file handle closing. OperationStatus is the only writable value, so a handler
	/// reports the close result through it.
	/// </summary>
	public class SFTPServerCloseFileEventArgs : System.EventArgs {
		// The connection ID.
		internal long _ConnectionID;

		// SFTP file handle.
		internal string _Handle;

		// Operation status.
		internal int _OperationStatus;

		/// <summary>Returns the connection ID.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>Returns SFTP file handle.</summary>
		public string Handle { get { return _Handle; } }
		/// <summary>Returns operation status.</summary>
		public int OperationStatus { get { return _OperationStatus; } set { _OperationStatus = value; } }

		/// <summary>
		/// Not set or read in this class. Its value is whatever the creator of the object assigned.
		/// </summary>
		internal string Charset;
	}
}
