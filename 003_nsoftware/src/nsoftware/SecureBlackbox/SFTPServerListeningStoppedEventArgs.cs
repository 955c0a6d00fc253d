using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Reports that listening has stopped. Host and Port are get-only and give the address that was
	/// in use.
	/// </summary>
	public class SFTPServerListeningStoppedEventArgs : System.EventArgs {
		// The IP address the component used to be listening on.
		internal string _Host;

		// The TCP port the component used to be listening to.
		internal int _Port;

		/// <summary>Returns the IP address the component used to be listening on.</summary>
		public string Host { get { return _Host; } }
		/// <summary>Returns the TCP port the component used to be listening to.</summary>
		public int Port { get { return _Port; } }

		/// <summary>
		/// Not set or read in this class. Its value is whatever the creator of the object assigned.
		/// </summary>
		internal string Charset;
	}
}
