using System;

namespace nsoftware.SecureBlackbox {
	public class SAMLIdPServerLogoutRequestReceivedEventArgs : EventArgs {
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

		/// <summary>
		/// Both flags default to false, so a handler sees false here unless code in the assembly
		/// has set the field.
		/// </summary>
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

		internal int _Action;
		public int Action {
			get { return _Action; }
			// Action is a plain int with no range check, so any value a handler assigns is stored
			// as is.
			set { _Action = value; }
		}
	}
}
