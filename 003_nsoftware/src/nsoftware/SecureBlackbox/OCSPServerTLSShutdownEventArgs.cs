using System;

namespace nsoftware.SecureBlackbox{ 
	/// <summary>
	/// Only the id is given; the shutdown cannot be influenced through these args.
	/// </summary>
	public class OCSPServerTLSShutdownEventArgs : EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		/// <summary>
		///   An id uniquely identifying the connection that has been shut down.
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
