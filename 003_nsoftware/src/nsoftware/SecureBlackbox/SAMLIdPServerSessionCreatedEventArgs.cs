using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Raised when the server creates a session.
	/// </summary>
	public class SAMLIdPServerSessionCreatedEventArgs : EventArgs {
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
