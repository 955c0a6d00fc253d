using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Reports a write to a file. Offset is a long for large files. The class holds no data size or
	/// buffer, and OperationStatus is the only writable value.
	/// </summary>
	public class SFTPServerWriteFileEventArgs : System.EventArgs {
		// The connection ID.
		internal long _ConnectionID;

		// SFTP file handle.
		internal string _Handle;

		// File offset.
		internal long _Offset;

		// Operation status.
		internal int _OperationStatus;

		/// <summary>Returns the connection ID.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>Returns SFTP file handle.</summary>
		public string Handle { get { return _Handle; } }
		/// <summary>Returns file offset.</summary>
		public long Offset { get { return _Offset; } }
		/// <summary>Returns operation status.</summary>
		public int OperationStatus { get { return _OperationStatus; } set { _OperationStatus = value; } }

		/// <summary>
		/// Not set or read in this class. Its value is whatever the creator of the object assigned.
		/// </summary>
		internal string Charset;
	}
}
