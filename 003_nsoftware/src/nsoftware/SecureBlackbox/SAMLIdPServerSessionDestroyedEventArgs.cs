using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Raised when the server destroys a session.
	/// </summary>
	public class SAMLIdPServerSessionDestroyedEventArgs : EventArgs {
		internal string Charset;

		internal long _ConnectionID;
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _SessionID;
		public string SessionID {
			get { return _SessionID; }
		}
	}
}
