using System;

namespace nsoftware.SecureBlackbox {
	public class SAMLIdPServerTLSPSKEventArgs : EventArgs {
		internal string Charset;

		internal long _ConnectionID;
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _Identity;
		public string Identity {
			get { return _Identity; }
		}

		/// <summary>
		/// PSK and Ciphersuite are separate writable fields; each stays null if the handler leaves
		/// it unset.
		/// </summary>
		internal string _PSK;
		public string PSK {
			get { return _PSK; }
			set { _PSK = value; }
		}

		internal string _Ciphersuite;
		public string Ciphersuite {
			get { return _Ciphersuite; }
			set { _Ciphersuite = value; }
		}
	}
}
