/*
 * Read-only event data holding a kind number and two RDN strings; a handler can change nothing, as
 * none of the public properties has a setter.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	public class XAdESVerifierChainElementNeededEventArgs : System.EventArgs {
		internal string Charset;
		internal int _Kind;
		internal string _CertRDN;
		internal string _CACertRDN;

		public int Kind {
			get { return _Kind; }
		}

		public string CertRDN {
			get { return _CertRDN; }
		}

		public string CACertRDN {
			get { return _CACertRDN; }
		}

		public XAdESVerifierChainElementNeededEventArgs() : base() {
		}
	}
}
