using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Asks the handler to change attributes. It carries both Path and Handle, so the object can be
	/// named either way. The result is reported through OperationStatus.
	/// </summary>
	public class SFTPServerSetAttributesEventArgs : System.EventArgs {
		// The ID of the connection.
		internal long _ConnectionID;

		// Path to the file system object.
		internal string _Path;

		// SFTP handle.
		internal string _Handle;

		// Operation status.
		internal int _OperationStatus;

		/// <summary>Returns the ID of the connection.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>Returns path to the file system object.</summary>
		public string Path { get { return _Path; } }
		/// <summary>Returns SFTP handle.</summary>
		public string Handle { get { return _Handle; } }
		/// <summary>Returns operation status.</summary>
		public int OperationStatus { get { return _OperationStatus; } set { _OperationStatus = value; } }

		/// <summary>
		/// Not set or read in this class. Its value is whatever the creator of the object assigned.
		/// </summary>
		internal string Charset;
	}
}
