/*
 * Event data that asks for a decryption password. The target is read-only, and a handler may set
 * Cancel, which starts out false.
 */
using System;

namespace nsoftware.SecureBlackbox {
#pragma warning disable 1591
	public class ArchivewriterDecryptionPasswordNeededEventArgs : EventArgs {
		internal string Charset = null;
		internal string _PasswordTarget = null;
		internal bool _Cancel = false;
	    public string PasswordTarget { get { return _PasswordTarget; }  }
	    public bool Cancel { get { return _Cancel; }  set { _Cancel = value; } }
	}
#pragma warning restore 1591
}
