using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Starts a directory search. The handler sets OperationStatus and Handle. Each FindFirst needs
	/// a distinct Handle, because later FindNext and FindClose events arrive with it.
	/// </summary>
	public class SFTPServerFindFirstEventArgs : System.EventArgs {
		// The ID of the connection.
		internal long _ConnectionID;

		// The search mask, e.g. *.*.
		internal string _Path;

		// Operation status.
		internal int _OperationStatus;

		// The file search handle; must be unique for every subsequent FindFirst event.
		internal string _Handle;

		/// <summary>Returns the ID of the connection.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>Returns the search mask, e.g. *.*.</summary>
		public string Path { get { return _Path; } }
		/// <summary>Returns operation status.</summary>
		public int OperationStatus { get { return _OperationStatus; } set { _OperationStatus = value; } }
		/// <summary>Returns the file search handle; must be unique for every subsequent FindFirst event.</summary>
		public string Handle { get { return _Handle; } set { _Handle = value; } }

		/// <summary>
		/// Not set or read in this class. Its value is whatever the creator of the object assigned.
		/// </summary>
		internal string Charset;
	}
}
