/*
 * Event data reporting an indexed entity's label, subject RDN and two integer validation codes;
 * all are read-only except Cancel, which a handler sets to signal back to the raising code through
 * _Cancel.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	public class XAdESVerifierChainValidatedEventArgs : System.EventArgs {
		internal string Charset;
		internal int _Index;
		internal string _EntityLabel;
		internal string _SubjectRDN;
		internal int _ValidationResult;
		internal int _ValidationDetails;
		internal bool _Cancel;

		public int Index {
			get { return _Index; }
		}

		public string EntityLabel {
			get { return _EntityLabel; }
		}

		public string SubjectRDN {
			get { return _SubjectRDN; }
		}

		public int ValidationResult {
			get { return _ValidationResult; }
		}

		public int ValidationDetails {
			get { return _ValidationDetails; }
		}

		/// <summary>
		/// Cancel reads false unless internal code or a handler sets it, because bool fields start
		/// false.
		/// </summary>
		public bool Cancel {
			set { _Cancel = value; }
			get { return _Cancel; }
		}

		public XAdESVerifierChainValidatedEventArgs() : base() {
		}
	}
}
