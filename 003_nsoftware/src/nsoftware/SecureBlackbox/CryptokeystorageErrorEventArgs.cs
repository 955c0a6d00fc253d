/*
 * Carries an error code and description to OnError handlers; both are read-only to handlers, and
 * Charset comes from the inner object.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class CryptokeystorageErrorEventArgs : EventArgs {
		private string _Charset;
		public string Charset {
			get { return _Charset; }
			set { _Charset = value; }
		}

		internal int _ErrorCode;
		public int ErrorCode {
			get { return _ErrorCode; }
		}

		internal string _Description;
		public string Description {
			get { return _Description; }
		}

	}
}
