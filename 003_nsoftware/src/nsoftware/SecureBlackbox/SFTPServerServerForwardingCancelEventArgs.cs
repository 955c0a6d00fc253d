using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Reports that a forwarding listener was cancelled. The host and port name the old listener,
	/// and nothing can be set.
	/// </summary>
	public class SFTPServerServerForwardingCancelEventArgs : System.EventArgs {
		// ID of the connection the connection originated from.
		internal long _ConnectionID;

		// The local host the forwarding listener used to listen on.
		internal string _LocalHost;

		// The local port the forwarding listener used to listen on.
		internal int _LocalPort;

		/// <summary>Returns iD of the connection the connection originated from.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>Returns the local host the forwarding listener used to listen on.</summary>
		public string LocalHost { get { return _LocalHost; } }
		/// <summary>Returns the local port the forwarding listener used to listen on.</summary>
		public int LocalPort { get { return _LocalPort; } }

		/// <summary>
		/// Not set or read in this class. Its value is whatever the creator of the object assigned.
		/// </summary>
		internal string Charset;
	}
}
