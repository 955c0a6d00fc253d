using System;

namespace nsoftware.SecureBlackbox{ 
	/// <summary>
	/// Only the connection id is passed, so per-connection state must be found by that id.
	/// </summary>
	public class OCSPServerDisconnectEventArgs : EventArgs {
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
