/*
 * Read-only event data giving a recipient's public key hash as a byte array and whether a matching
 * certificate was found.
 */
using System;

namespace nsoftware.SecureBlackbox {
#pragma warning disable 1591
	public class ArchivewriterRecipientFoundEventArgs : EventArgs {
		internal string Charset = null;
		internal byte[] _PublicKeyHash = null;
		internal bool _CertFound = false;
	    public byte[] PublicKeyHash { get { return _PublicKeyHash; }  }
	    public bool CertFound { get { return _CertFound; }  }
	}
#pragma warning restore 1591
}
