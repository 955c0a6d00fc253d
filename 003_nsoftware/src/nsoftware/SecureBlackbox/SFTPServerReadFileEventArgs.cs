using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Asks the handler for file data. Offset is a long so it can hold positions past 2 GB, and
	/// Size is an int. OperationStatus is the only writable value.
	/// </summary>
	public class SFTPServerReadFileEventArgs : System.EventArgs {
		// The connection ID.
		internal long _ConnectionID;

		// SFTP file handle.
		internal string _Handle;

		// File offset.
		internal long _Offset;

		// Size of the data requested.
		internal int _Size;

		// Operation status.
		internal int _OperationStatus;

		/// <summary>Returns the connection ID.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>Returns SFTP file handle.</summary>
		public string Handle { get { return _Handle; } }
		/// <summary>Returns file offset.</summary>
		public long Offset { get { return _Offset; } }
		/// <summary>Returns size of the data requested.</summary>
		public int Size { get { return _Size; } }
		/// <summary>Returns operation status.</summary>
		public int OperationStatus { get { return _OperationStatus; } set { _OperationStatus = value; } }

		/// <summary>
		/// Not set or read in this class. Its value is whatever the creator of the object assigned.
		/// </summary>
		internal string Charset;
	}
}
