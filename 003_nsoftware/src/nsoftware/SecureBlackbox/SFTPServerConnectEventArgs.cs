using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Reports a new client connection. All values are get-only, and the remote port is kept as an
	/// int.
	/// </summary>
	public class SFTPServerConnectEventArgs : System.EventArgs {
		// The ID of the new connection.
		internal long _ConnectionID;

		// The address of the remote client as it appears to the Server component.
		internal string _RemoteAddress;

		// The port used by the remote client to initiate the connection.
		internal int _RemotePort;

		/// <summary>Returns the ID of the new connection.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>Returns the address of the remote client as it appears to the Server component.</summary>
		public string RemoteAddress { get { return _RemoteAddress; } }
		/// <summary>Returns the port used by the remote client to initiate the connection.</summary>
		public int RemotePort { get { return _RemotePort; } }

		/// <summary>
		/// Not set or read in this class. Its value is whatever the creator of the object assigned.
		/// </summary>
		internal string Charset;
	}
}
