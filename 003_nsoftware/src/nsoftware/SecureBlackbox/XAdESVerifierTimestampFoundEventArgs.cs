/*
 * Event data for a found timestamp: the index, label, issuer RDN, serial number, subject key ID
 * and certificate-found flag are read-only, while ValidateTimestamp and ValidateChain are the two
 * values a handler can set for the raising code to read back.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	public class XAdESVerifierTimestampFoundEventArgs : System.EventArgs {
		internal string Charset;
		internal int _Index;
		internal string _EntityLabel;
		internal string _IssuerRDN;
		internal byte[] _SerialNumber;
		internal byte[] _SubjectKeyID;
		internal bool _CertFound;
		internal bool _ValidateTimestamp;
		internal bool _ValidateChain;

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
		/// Both byte-array getters return the stored arrays, so edits a handler makes to their
		/// contents change the event's own data.
		/// </summary>
		public byte[] SerialNumber {
			get { return _SerialNumber; }
		}

		public byte[] SubjectKeyID {
			get { return _SubjectKeyID; }
		}

		public bool CertFound {
			get { return _CertFound; }
		}

		/// <summary>
		/// These flags read false unless internal code fills them before the event is raised.
		/// </summary>
		public bool ValidateTimestamp {
			set { _ValidateTimestamp = value; }
			get { return _ValidateTimestamp; }
		}

		public bool ValidateChain {
			set { _ValidateChain = value; }
			get { return _ValidateChain; }
		}

		public XAdESVerifierTimestampFoundEventArgs() : base() {
		}
	}
}
