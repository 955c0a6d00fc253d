using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Reports that a server forwarding channel closed. Everything is get-only. LocalHost and
	/// LocalPort name the listener, and SrcHost and SrcPort name the peer that came through it.
	/// </summary>
	public class SFTPServerCloseServerForwardingEventArgs : System.EventArgs {
		// ID of the connection the connection originated from.
		internal long _ConnectionID;

		// The local host the forwarding listener listens on.
		internal string _LocalHost;

		// The local port the forwarding listener listens on.
		internal int _LocalPort;

		// The source (client) host.
		internal string _SrcHost;

		// The source (client) port.
		internal int _SrcPort;

		/// <summary>Returns iD of the connection the connection originated from.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>Returns the local host the forwarding listener listens on.</summary>
		public string LocalHost { get { return _LocalHost; } }
		/// <summary>Returns the local port the forwarding listener listens on.</summary>
		public int LocalPort { get { return _LocalPort; } }
		/// <summary>Returns the source (client) host.</summary>
		public string SrcHost { get { return _SrcHost; } }
		/// <summary>Returns the source (client) port.</summary>
		public int SrcPort { get { return _SrcPort; } }

		/// <summary>
		/// Not set or read in this class. Its value is whatever the creator of the object assigned.
		/// </summary>
		internal string Charset;
	}
}
