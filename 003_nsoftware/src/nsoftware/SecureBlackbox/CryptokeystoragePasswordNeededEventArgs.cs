/*
 * Password and Cancel are writable so a handler can supply a password or cancel the operation.
 * FirePasswordNeeded copies both back to its caller's arrays afterwards.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class CryptokeystoragePasswordNeededEventArgs : EventArgs {
		private string _Charset;
		public string Charset {
			get { return _Charset; }
			set { _Charset = value; }
		}

		internal string _NeededFor;
		public string NeededFor {
			get { return _NeededFor; }
		}

		internal string _Password;
		public string Password {
			get { return _Password; }
			set { _Password = value; }
		}

		internal bool _Cancel;
		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}

	}
}
