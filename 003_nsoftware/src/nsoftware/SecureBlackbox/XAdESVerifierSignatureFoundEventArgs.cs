/*
 * Event data for a found signature: the index, label, issuer RDN, serial number, subject key ID
 * and certificate-found flag are read-only, while ValidateSignature and ValidateChain are the two
 * flags a handler can set for the raising code to read back from the internal fields.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	public class XAdESVerifierSignatureFoundEventArgs : System.EventArgs {
		internal string Charset;
		internal int _Index;
		internal string _EntityLabel;
		internal string _IssuerRDN;
		internal byte[] _SerialNumber;
		internal byte[] _SubjectKeyID;
		internal bool _CertFound;
		internal bool _ValidateSignature;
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
		/// SerialNumber and SubjectKeyID return the stored arrays themselves, so a handler that
		/// edits their contents edits this event's data.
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
		/// Both validate flags read false unless internal code fills them before the event is
		/// raised.
		/// </summary>
		public bool ValidateSignature {
			set { _ValidateSignature = value; }
			get { return _ValidateSignature; }
		}

		public bool ValidateChain {
			set { _ValidateChain = value; }
			get { return _ValidateChain; }
		}

		public XAdESVerifierSignatureFoundEventArgs() : base() {
		}
	}
}
