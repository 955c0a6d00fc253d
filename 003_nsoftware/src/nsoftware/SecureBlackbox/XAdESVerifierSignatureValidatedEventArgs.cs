/*
 * Event data reporting a validated signature's index, label, issuer RDN, serial number, subject
 * key ID and integer result, all read-only; Cancel is the single value a handler can write back.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	public class XAdESVerifierSignatureValidatedEventArgs : System.EventArgs {
		internal string Charset;
		internal int _Index;
		internal string _EntityLabel;
		internal string _IssuerRDN;
		internal byte[] _SerialNumber;
		internal byte[] _SubjectKeyID;
		internal int _ValidationResult;
		internal bool _Cancel;

		public int Index {
			get { return _Index; }
		}

		public string EntityLabel {
			get { return _EntityLabel; }
		}

		public string IssuerRDN {
			get { return _IssuerRDN; }
		}

		/// <summary>
		/// The byte-array getters hand out the stored arrays directly, so changes a handler makes
		/// to their contents show in this event's data.
		/// </summary>
		public byte[] SerialNumber {
			get { return _SerialNumber; }
		}

		public byte[] SubjectKeyID {
			get { return _SubjectKeyID; }
		}

		public int ValidationResult {
			get { return _ValidationResult; }
		}

		public bool Cancel {
			set { _Cancel = value; }
			get { return _Cancel; }
		}

		public XAdESVerifierSignatureValidatedEventArgs() : base() {
		}
	}
}
