/*
 * Event data for a chain element download: the kind, the two RDN strings and the location are
 * read-only, while Action is the one value a handler can write back, which the raising code can
 * then read from _Action.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	public class XAdESVerifierChainElementDownloadEventArgs : System.EventArgs {
		internal string Charset;
		internal int _Kind;
		internal string _CertRDN;
		internal string _CACertRDN;
		internal string _Location;
		internal int _Action;

		public int Kind {
			get { return _Kind; }
		}

		public string CertRDN {
			get { return _CertRDN; }
		}

		public string CACertRDN {
			get { return _CACertRDN; }
		}

		public string Location {
			get { return _Location; }
		}

		public int Action {
			set { _Action = value; }
			get { return _Action; }
		}

		public XAdESVerifierChainElementDownloadEventArgs() : base() {
		}
	}
}
