using System;

namespace nsoftware.SecureBlackbox{ 
	/// <summary>
	/// Signals a completed handshake for the connection with this id.
	/// </summary>
	public class OCSPServerTLSEstablishedEventArgs : EventArgs {
		internal String Charset;
		internal long _ConnectionID;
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

	}
}
