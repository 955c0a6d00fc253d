using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Raised at the start of a secure handshake; setting Abort stops it.
	/// </summary>
	public class SAMLIdPServerTLSHandshakeEventArgs : EventArgs {
		internal string Charset;

		internal long _ConnectionID;
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _ServerName;
		public string ServerName {
			get { return _ServerName; }
		}

		internal bool _Abort;
		public bool Abort {
			get { return _Abort; }
			set { _Abort = value; }
		}
	}
}
