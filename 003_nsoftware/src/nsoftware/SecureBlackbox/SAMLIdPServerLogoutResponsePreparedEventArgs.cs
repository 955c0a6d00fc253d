using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Charset is internal with no public getter, so only code in the same assembly can read or set
	/// it.
	/// </summary>
	public class SAMLIdPServerLogoutResponsePreparedEventArgs : EventArgs {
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

		internal string _Body;
		public string Body {
			get { return _Body; }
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
	}
}
