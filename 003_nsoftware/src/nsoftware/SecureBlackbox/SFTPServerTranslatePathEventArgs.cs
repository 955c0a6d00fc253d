using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Maps a client path to a server path. The client Path is get-only. The handler sets
	/// AbsolutePath to the translated path and uses Action to choose what the server does with it.
	/// </summary>
	public class SFTPServerTranslatePathEventArgs : System.EventArgs {
		// The ID of the connection.
		internal long _ConnectionID;

		// The path provided by the client.
		internal string _Path;

		// The absolute server-side path translated from the client path.
		internal string _AbsolutePath;

		// Action to take in the current event.
		internal int _Action;

		/// <summary>Returns the ID of the connection.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>Returns the path provided by the client.</summary>
		public string Path { get { return _Path; } }
		/// <summary>Returns the absolute server-side path translated from the client path.</summary>
		public string AbsolutePath { get { return _AbsolutePath; } set { _AbsolutePath = value; } }
		/// <summary>Returns action to take in the current event.</summary>
		public int Action { get { return _Action; } set { _Action = value; } }

		/// <summary>
		/// Not set or read in this class. Its value is whatever the creator of the object assigned.
		/// </summary>
		internal string Charset;
	}
}
