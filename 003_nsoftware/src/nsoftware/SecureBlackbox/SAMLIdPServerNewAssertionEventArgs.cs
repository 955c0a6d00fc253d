using System;

namespace nsoftware.SecureBlackbox {
	public class SAMLIdPServerNewAssertionEventArgs : EventArgs {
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
		/// Reason is a plain int whose values this class does not define; the handler can only read
		/// it.
		/// </summary>
		internal int _Reason;
		public int Reason {
			get { return _Reason; }
		}

		internal string _AuthInstant;
		public string AuthInstant {
			get { return _AuthInstant; }
			set { _AuthInstant = value; }
		}

		internal string _AuthContext;
		public string AuthContext {
			get { return _AuthContext; }
			set { _AuthContext = value; }
		}

		internal string _NameID;
		public string NameID {
			get { return _NameID; }
			set { _NameID = value; }
		}

		internal string _NameIDFormat;
		public string NameIDFormat {
			get { return _NameIDFormat; }
			set { _NameIDFormat = value; }
		}

		internal string _SessionIndex;
		public string SessionIndex {
			get { return _SessionIndex; }
			set { _SessionIndex = value; }
		}

		internal string _Attributes;
		public string Attributes {
			get { return _Attributes; }
			set { _Attributes = value; }
		}

		/// <summary>
		/// ValidFrom and ValidTo are strings, not DateTime, so assignment does no parsing or
		/// ordering check; a ValidTo earlier than ValidFrom is stored unchanged.
		/// </summary>
		internal string _ValidFrom;
		public string ValidFrom {
			get { return _ValidFrom; }
			set { _ValidFrom = value; }
		}

		internal string _ValidTo;
		public string ValidTo {
			get { return _ValidTo; }
			set { _ValidTo = value; }
		}

		internal bool _Sign;
		public bool Sign {
			get { return _Sign; }
			set { _Sign = value; }
		}

		internal bool _Encrypt;
		public bool Encrypt {
			get { return _Encrypt; }
			set { _Encrypt = value; }
		}
	}
}
