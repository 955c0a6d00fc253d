using System;

namespace nsoftware.SecureBlackbox {
	public class SAMLIdPServerResourceRequestEventArgs : EventArgs {
		internal string Charset;

		internal long _ConnectionID;
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _SessionID;
		public string SessionID {
			get { return _SessionID; }
		}

		internal string _URL;
		public string URL {
			get { return _URL; }
		}

		internal string _HttpMethod;
		public string HttpMethod {
			get { return _HttpMethod; }
		}

		/// <summary>
		/// The three flags start false and are separate fields, so setting one never changes
		/// another.
		/// </summary>
		internal bool _ResProtected;
		public bool ResProtected {
			get { return _ResProtected; }
			set { _ResProtected = value; }
		}

		internal bool _ResSpecial;
		public bool ResSpecial {
			get { return _ResSpecial; }
			set { _ResSpecial = value; }
		}

		internal bool _AllowWriting;
		public bool AllowWriting {
			get { return _AllowWriting; }
			set { _AllowWriting = value; }
		}

		/// <summary>
		/// Action has no range check, so any int the handler writes is kept.
		/// </summary>
		internal int _Action;
		public int Action {
			get { return _Action; }
			set { _Action = value; }
		}
	}
}
