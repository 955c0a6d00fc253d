/*
 * Read-only arguments giving a public key hash as a string and a CertFound flag.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class ArchiveWriterRecipientFoundEventArgs : EventArgs {
		internal string Charset;
		internal string _PublicKeyHash;
		internal bool _CertFound;

		public string PublicKeyHash {
			get { return	_PublicKeyHash; }
		}

		public bool CertFound {
			get { return	_CertFound; }
		}

	}
}
