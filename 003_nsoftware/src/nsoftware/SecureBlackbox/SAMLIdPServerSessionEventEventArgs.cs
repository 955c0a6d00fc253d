using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Raised for a session-level event; EventText describes it.
	/// </summary>
	public class SAMLIdPServerSessionEventEventArgs : EventArgs {
		internal string Charset;

		internal long _ConnectionID;
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _SessionID;
		public string SessionID {
			get { return _SessionID; }
		}

		internal string _EventText;
		public string EventText {
			get { return _EventText; }
		}
	}
}
