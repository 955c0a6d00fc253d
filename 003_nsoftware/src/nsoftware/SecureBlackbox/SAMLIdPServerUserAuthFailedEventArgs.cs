using System;

namespace nsoftware.SecureBlackbox {
	public class SAMLIdPServerUserAuthFailedEventArgs : EventArgs {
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

		internal string _Auth;
		public string Auth {
			get { return _Auth; }
		}

		internal string _Username;
		public string Username {
			get { return _Username; }
		}

		internal bool _CanRetry;
		public bool CanRetry {
			get { return _CanRetry; }
		}

		/// <summary>
		/// The setter stores TryAgain without consulting CanRetry; the two are separate fields.
		/// </summary>
		internal bool _TryAgain;
		public bool TryAgain {
			get { return _TryAgain; }
			set { _TryAgain = value; }
		}
	}
}
