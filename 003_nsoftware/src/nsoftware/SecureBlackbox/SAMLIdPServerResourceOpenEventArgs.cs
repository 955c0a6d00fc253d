using System;

namespace nsoftware.SecureBlackbox {
	public class SAMLIdPServerResourceOpenEventArgs : EventArgs {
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

		internal int _OperationStatus;
		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}

		/// <summary>
		/// The handler chooses this Handle string; the read, write and close arguments expose a
		/// Handle of the same type, read-only.
		/// </summary>
		internal string _Handle;
		public string Handle {
			get { return _Handle; }
			set { _Handle = value; }
		}
	}
}
