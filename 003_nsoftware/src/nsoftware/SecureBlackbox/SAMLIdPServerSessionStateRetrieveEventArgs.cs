using System;

namespace nsoftware.SecureBlackbox {
	public class SAMLIdPServerSessionStateRetrieveEventArgs : EventArgs {
		internal string Charset;

		internal long _ConnectionID;
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _SessionID;
		public string SessionID {
			get { return _SessionID; }
		}

		/// <summary>
		/// SessionState stays null until written, so a handler that finds nothing leaves it null.
		/// </summary>
		internal string _SessionState;
		public string SessionState {
			get { return _SessionState; }
			set { _SessionState = value; }
		}
	}
}
