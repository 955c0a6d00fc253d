/*
 * Handlers read which target needs a password, which is read-only, and can set Cancel, the only
 * writable member.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class ArchiveWriterDecryptionPasswordNeededEventArgs : EventArgs {
		internal string Charset;
		internal string _PasswordTarget;
		internal bool _Cancel;

		public string PasswordTarget {
			get { return	_PasswordTarget; }
		}

		public bool Cancel {
			get { return	_Cancel; }
			set { _Cancel = value; }
		}

	}
}
