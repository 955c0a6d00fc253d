using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// No constructor is declared, so every field holds null or zero until assembly code assigns
	/// it.
	/// </summary>
	public class SAMLIdPServerLogoutRequestPreparedEventArgs : EventArgs {
		internal string Charset;

		internal long _ConnectionID;
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _SessionID;
		public string SessionID {
			get { return _SessionID; }
		}

		internal string _RequestID;
		public string RequestID {
			get { return _RequestID; }
		}

		internal string _SP;
		public string SP {
			get { return _SP; }
		}

		internal string _NameID;
		public string NameID {
			get { return _NameID; }
		}

		internal string _NameIDFormat;
		public string NameIDFormat {
			get { return _NameIDFormat; }
		}

		internal string _SessionIndex;
		public string SessionIndex {
			get { return _SessionIndex; }
		}

		internal string _RelayState;
		public string RelayState {
			get { return _RelayState; }
			// A handler's assignment replaces _RelayState directly; a null is stored as null with
			// no check.
			set { _RelayState = value; }
		}
	}
}
