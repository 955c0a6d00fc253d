using System;

namespace nsoftware.SecureBlackbox {
	public class SAMLIdPServerUserAuthCompletedEventArgs : EventArgs {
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

		/// <summary>
		/// AssertionTTL is an int with no range check, so zero or negative values are stored as
		/// given; this class does not state its unit.
		/// </summary>
		internal int _AssertionTTL;
		public int AssertionTTL {
			get { return _AssertionTTL; }
			set { _AssertionTTL = value; }
		}
	}
}
