using System;

namespace nsoftware.SecureBlackbox {
	public class SAMLIdPServerUserAuthStartEventArgs : EventArgs {
		internal string Charset;

		internal long _ConnectionID;
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _SessionID;
		public string SessionID {
			get { return _SessionID; }
		}

		internal string _SP;
		public string SP {
			get { return _SP; }
		}

		internal string _SupportedAuths;
		public string SupportedAuths {
			get { return _SupportedAuths; }
		}

		/// <summary>
		/// SelectedAuth is stored as written; nothing here checks it against SupportedAuths.
		/// </summary>
		internal string _SelectedAuth;
		public string SelectedAuth {
			get { return _SelectedAuth; }
			set { _SelectedAuth = value; }
		}

		internal int _Action;
		public int Action {
			get { return _Action; }
			set { _Action = value; }
		}
	}
}
