using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Raised when an opened resource is released; Handle matches the one set during open.
	/// </summary>
	public class SAMLIdPServerResourceCloseEventArgs : EventArgs {
		internal string Charset;

		internal long _ConnectionID;
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _SessionID;
		public string SessionID {
			get { return _SessionID; }
		}

		internal string _Handle;
		public string Handle {
			get { return _Handle; }
		}
	}
}
