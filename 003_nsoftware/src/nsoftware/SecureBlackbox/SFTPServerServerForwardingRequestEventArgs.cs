using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Asks whether to accept a forwarding request. Unlike the other forwarding events, LocalPort
	/// is writable here, so a handler can change the port before the listener is created. Action
	/// sets how the request is handled.
	/// </summary>
	public class SFTPServerServerForwardingRequestEventArgs : System.EventArgs {
		// ID of the connection the connection originated from.
		internal long _ConnectionID;

		// The local host the forwarding listener is to listen on.
		internal string _LocalHost;

		// The local port to create the forwarding listener on.
		internal int _LocalPort;

		// How the component should handle this forwarding request.
		internal int _Action;

		/// <summary>Returns iD of the connection the connection originated from.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>Returns the local host the forwarding listener is to listen on.</summary>
		public string LocalHost { get { return _LocalHost; } }
		/// <summary>Indicates the local port to create the forwarding listener on.</summary>
		public int LocalPort { get { return _LocalPort; } set { _LocalPort = value; } }
		/// <summary>Specifies how the component should handle this forwarding request.</summary>
		public int Action { get { return _Action; } set { _Action = value; } }

		/// <summary>
		/// Not set or read in this class. Its value is whatever the creator of the object assigned.
		/// </summary>
		internal string Charset;
	}
}
