/*
 * Read-only event data describing one reference by index, ID, URI and type, together with whether
 * its digest checked out.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	public class XAdESVerifierReferenceValidatedEventArgs : System.EventArgs {
		internal string Charset;
		internal int _ReferenceIndex;
		internal string _ID;
		internal string _URI;
		internal string _RefType;
		internal bool _DigestValid;

		public int ReferenceIndex {
			get { return _ReferenceIndex; }
		}

		public string ID {
			get { return _ID; }
		}

		public string URI {
			get { return _URI; }
		}

		public string RefType {
			get { return _RefType; }
		}

		/// <summary>
		/// DigestValid reads false unless internal code sets _DigestValid, so an instance that was
		/// never filled reports the digest as not valid.
		/// </summary>
		public bool DigestValid {
			get { return _DigestValid; }
		}

		public XAdESVerifierReferenceValidatedEventArgs() : base() {
		}
	}
}
