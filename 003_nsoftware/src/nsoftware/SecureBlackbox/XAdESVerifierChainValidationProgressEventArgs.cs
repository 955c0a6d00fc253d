/*
 * Event data with a string event kind and two RDN strings, plus a writable integer Action that a
 * handler may set; Action reads 0 unless internal code assigns _Action first.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	public class XAdESVerifierChainValidationProgressEventArgs : System.EventArgs {
		internal string Charset;
		internal string _EventKind;
		internal string _CertRDN;
		internal string _CACertRDN;
		internal int _Action;

		public string EventKind {
			get { return _EventKind; }
		}

		public string CertRDN {
			get { return _CertRDN; }
		}

		public string CACertRDN {
			get { return _CACertRDN; }
		}

		public int Action {
			set { _Action = value; }
			get { return _Action; }
		}

		public XAdESVerifierChainValidationProgressEventArgs() : base() {
		}
	}
}
