using System;

namespace nsoftware.SecureBlackbox {
	public class SAMLIdPServerLogoutResponseReceivedEventArgs : EventArgs {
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

		internal bool _IsEncrypted;
		public bool IsEncrypted {
			get { return _IsEncrypted; }
		}

		internal bool _IsSigned;
		public bool IsSigned {
			get { return _IsSigned; }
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

		/// <summary>
		/// Read-only here: the handler can see the relay state carried by the response but cannot
		/// replace it.
		/// </summary>
		internal string _RelayState;
		public string RelayState {
			get { return _RelayState; }
		}

		/// <summary>
		/// Action reads 0 unless assembly code set _Action first; whatever the handler writes lands
		/// in the same field with no range check.
		/// </summary>
		internal int _Action;
		public int Action {
			get { return _Action; }
			set { _Action = value; }
		}
	}
}
