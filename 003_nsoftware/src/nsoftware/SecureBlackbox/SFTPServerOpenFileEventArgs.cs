using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Asks the handler to open a file. Modes and Access are read-only ints. The handler sets
	/// OperationStatus and Handle, and later read, write and close events identify the file by that
	/// Handle.
	/// </summary>
	public class SFTPServerOpenFileEventArgs : System.EventArgs {
		// The ID of the connection.
		internal long _ConnectionID;

		// File name.
		internal string _Path;

		// Specifies the action to perform upon the file being opened.
		internal int _Modes;

		// Specifies the access mode.
		internal int _Access;

		// Operation status.
		internal int _OperationStatus;

		// The SFTP handle associated with the file.
		internal string _Handle;

		/// <summary>Returns the ID of the connection.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>Returns file name.</summary>
		public string Path { get { return _Path; } }
		/// <summary>Returns specifies the action to perform upon the file being opened.</summary>
		public int Modes { get { return _Modes; } }
		/// <summary>Returns specifies the access mode.</summary>
		public int Access { get { return _Access; } }
		/// <summary>Returns operation status.</summary>
		public int OperationStatus { get { return _OperationStatus; } set { _OperationStatus = value; } }
		/// <summary>Returns the SFTP handle associated with the file.</summary>
		public string Handle { get { return _Handle; } set { _Handle = value; } }

		/// <summary>
		/// Not set or read in this class. Its value is whatever the creator of the object assigned.
		/// </summary>
		internal string Charset;
	}
}
