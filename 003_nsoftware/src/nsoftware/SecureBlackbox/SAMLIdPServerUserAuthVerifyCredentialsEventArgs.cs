using System;

namespace nsoftware.SecureBlackbox {
	public class SAMLIdPServerUserAuthVerifyCredentialsEventArgs : EventArgs {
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

		internal string _ClaimedUsername;
		public string ClaimedUsername {
			get { return _ClaimedUsername; }
		}

		internal string _ClaimedPassword;
		public string ClaimedPassword {
			get { return _ClaimedPassword; }
		}

		internal string _ClaimedBody;
		public string ClaimedBody {
			get { return _ClaimedBody; }
		}

		/// <summary>
		/// Accept reads false unless code in the assembly or the handler sets it.
		/// </summary>
		internal bool _Accept;
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}

		/// <summary>
		/// Username is writable and separate from ClaimedUsername, so a handler can record a
		/// different name from the one claimed.
		/// </summary>
		internal string _Username;
		public string Username {
			get { return _Username; }
			set { _Username = value; }
		}
	}
}
