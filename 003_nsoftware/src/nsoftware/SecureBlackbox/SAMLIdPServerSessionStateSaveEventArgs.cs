using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Raised to persist session state; the handler stores it.
	/// </summary>
	public class SAMLIdPServerSessionStateSaveEventArgs : EventArgs {
		internal string Charset;

		internal long _ConnectionID;
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _SessionID;
		public string SessionID {
			get { return _SessionID; }
		}

		internal string _SessionState;
		public string SessionState {
			get { return _SessionState; }
		}
	}
}
