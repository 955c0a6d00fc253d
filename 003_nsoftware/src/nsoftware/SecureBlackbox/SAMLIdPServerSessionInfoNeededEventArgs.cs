using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Raised when the server needs a session for a connection; the handler supplies it by setting
	/// SessionID.
	/// </summary>
	public class SAMLIdPServerSessionInfoNeededEventArgs : EventArgs {
		internal string Charset;

		internal long _ConnectionID;
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _SessionID;
		public string SessionID {
			get { return _SessionID; }
			set { _SessionID = value; }
		}
	}
}
