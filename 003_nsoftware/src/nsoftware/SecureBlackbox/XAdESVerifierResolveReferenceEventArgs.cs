/*
 * Read-only event data naming a reference by its index and URI; a handler can read both but set
 * neither.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	public class XAdESVerifierResolveReferenceEventArgs : System.EventArgs {
		internal string Charset;
		internal int _ReferenceIndex;
		internal string _URI;

		public int ReferenceIndex {
			get { return _ReferenceIndex; }
		}

		public string URI {
			get { return _URI; }
		}

		public XAdESVerifierResolveReferenceEventArgs() : base() {
		}
	}
}
