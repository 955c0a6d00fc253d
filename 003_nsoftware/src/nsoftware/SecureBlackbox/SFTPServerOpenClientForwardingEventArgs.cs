using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Reports a new client forwarding channel. Every property is get-only, and the fields match
	/// the close event so the two can be paired.
	/// </summary>
	public class SFTPServerOpenClientForwardingEventArgs : System.EventArgs {
		// The ID of the connection the traffic will be forwarded to.
		internal long _ConnectionID;

		// The destination host.
		internal string _DestHost;

		// The destination port.
		internal int _DestPort;

		// The source (client) host.
		internal string _SrcHost;

		// The source (client) port.
		internal int _SrcPort;

		/// <summary>Returns the ID of the connection the traffic will be forwarded to.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>Returns the destination host.</summary>
		public string DestHost { get { return _DestHost; } }
		/// <summary>Returns the destination port.</summary>
		public int DestPort { get { return _DestPort; } }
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
