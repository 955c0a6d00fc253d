using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Raised once a secure channel is set up.
	/// </summary>
	public class SAMLIdPServerTLSEstablishedEventArgs : EventArgs {
		internal string Charset;

		internal long _ConnectionID;
		public long ConnectionID {
			get { return _ConnectionID; }
		}
	}
}
