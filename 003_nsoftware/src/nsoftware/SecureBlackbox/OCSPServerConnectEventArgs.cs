using System;

namespace nsoftware.SecureBlackbox{ 
	/// <summary>
	/// Raised for a new connection; ConnectionID here is the key that later events on the same
	/// connection carry.
	/// </summary>
	public class OCSPServerConnectEventArgs : EventArgs {
		internal String Charset;
		internal long _ConnectionID;
    internal String _RemoteAddress;
		internal int _RemotePort;
		/// <summary>
		///   An id uniquely identifying the connection.
		/// </summary>
		public long ConnectionID
		{
			get
			{
				return _ConnectionID;
			}
		}

		/// <summary>
		///   The IP address of the initiator of this connection.
		/// </summary>
		public string RemoteAddress
		{
			get
			{
				return _RemoteAddress;
			}
		}

		/// <summary>
		///   The port number of the initiator of this connection.
		/// </summary>
		public int RemotePort
		{
			get
			{
				return _RemotePort;
			}
		}

	}
}
