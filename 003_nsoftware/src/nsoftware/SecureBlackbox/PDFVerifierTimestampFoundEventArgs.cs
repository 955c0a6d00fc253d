using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Event data for a timestamp found during verification. Only the two validation switches are
	/// writable, so they are the sole way a handler can change what happens next.
	/// </summary>
	public class PDFVerifierTimestampFoundEventArgs : EventArgs {
		internal string Charset;
		/// <summary>
		/// The index of the certificate in the timestamp that was found to match the request.
		/// </summary>
		internal int _Index;
		/// <summary>
		/// A short text label that identifies the CA that has issued the timestamp.
		/// </summary>
		internal string _EntityLabel;
		/// <summary>
		/// The Relative Distinguished Name of the CA that has issued the timestamp.
		/// </summary>
		internal string _IssuerRDN;
		/// <summary>
		/// The serial number of the certificate that was found to match the request.
		/// </summary>
		internal byte[] _SerialNumber;
		/// <summary>
		/// The subject key identifier of the certificate that was requested.
		/// </summary>
		internal byte[] _SubjectKeyID;
		/// <summary>
		/// Read-only to handlers. The identifying fields above describe the matched certificate,
		/// and presumably carry little meaning when this is false.
		/// </summary>
		internal bool _CertFound;
		/// <summary>
		/// If set to true, SecureBlackbox will validate the timestamp. Otherwise the timestamp will not be checked at all.
		/// </summary>
		internal bool _ValidateTimestamp;
		/// <summary>
		/// If set to true - PDFVerifier will validate the chain that leads to the timestamp certificate.
		/// </summary>
		internal bool _ValidateChain;
		public PDFVerifierTimestampFoundEventArgs() {}
	    public int Index {
	      get { return _Index; }
	    }
	    public string EntityLabel {
	      get { return _EntityLabel; }
	    }
	    public string IssuerRDN {
	      get { return _IssuerRDN; }
	    }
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
		/// Writable so the handler can skip checking this timestamp entirely. The value set here is
		/// what the verifier reads back after the handler returns.
		/// </summary>
		public bool ValidateTimestamp {
			get { return _ValidateTimestamp; }
			set { _ValidateTimestamp = value; }
		}
		/// <summary>
		/// Separate from ValidateTimestamp, so the chain can be checked or skipped independently of
		/// the timestamp itself.
		/// </summary>
		public bool ValidateChain {
			get { return _ValidateChain; }
			set { _ValidateChain = value; }
		}
	}
}
