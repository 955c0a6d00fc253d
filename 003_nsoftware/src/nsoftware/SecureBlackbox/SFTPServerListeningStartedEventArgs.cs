using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Reports that listening has started. Host and Port are get-only and give the address in use.
	/// </summary>
	public class SFTPServerListeningStartedEventArgs : System.EventArgs {
		// The IP address the component is now listening on.
		internal string _Host;

		// The TCP port the component is now listening on.
		internal int _Port;

		/// <summary>Returns the IP address the component is now listening on.</summary>
		public string Host { get { return _Host; } }
		/// <summary>Returns the TCP port the component is now listening on.</summary>
		public int Port { get { return _Port; } }

		/// <summary>
		/// Not set or read in this class. Its value is whatever the creator of the object assigned.
		/// </summary>
		internal string Charset;
	}
}
