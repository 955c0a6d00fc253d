using System;

namespace nsoftware.SecureBlackbox {
	public class SAMLIdPServerSignOnResponseReceivedEventArgs : EventArgs {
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

		/// <summary>
		/// Because ResponseData is writable, any later reader of _ResponseData sees whatever text
		/// the handler left.
		/// </summary>
		internal string _ResponseData;
		public string ResponseData {
			get { return _ResponseData; }
			set { _ResponseData = value; }
		}

		internal int _Action;
		public int Action {
			get { return _Action; }
			set { _Action = value; }
		}
	}
}
