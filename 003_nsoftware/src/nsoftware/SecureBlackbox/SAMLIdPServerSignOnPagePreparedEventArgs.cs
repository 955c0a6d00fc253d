using System;

namespace nsoftware.SecureBlackbox {
	public class SAMLIdPServerSignOnPagePreparedEventArgs : EventArgs {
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

		internal string _Request;
		public string Request {
			get { return _Request; }
		}

		internal string _PageData;
		public string PageData {
			get { return _PageData; }
			set { _PageData = value; }
		}

		/// <summary>
		/// Redirect is separate from PageData, so setting it leaves any rewritten page text in
		/// place.
		/// </summary>
		internal bool _Redirect;
		public bool Redirect {
			get { return _Redirect; }
			set { _Redirect = value; }
		}
	}
}
