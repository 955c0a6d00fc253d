using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Raised when a secure channel is shut down.
	/// </summary>
	public class SAMLIdPServerTLSShutdownEventArgs : EventArgs {
		internal string Charset;

		internal long _ConnectionID;
		public long ConnectionID {
			get { return _ConnectionID; }
		}
	}
}
