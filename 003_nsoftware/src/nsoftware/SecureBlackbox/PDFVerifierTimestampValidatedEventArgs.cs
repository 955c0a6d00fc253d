using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Event data reporting the outcome of a timestamp check. Everything except Cancel is read-only
	/// to the handler.
	/// </summary>
	public class PDFVerifierTimestampValidatedEventArgs : EventArgs {
		internal string Charset;
		/// <summary>
		/// The index of the certificate (in the Certificates collection) issuing the timestamp.
		/// </summary>
		internal int _Index;
		/// <summary>
		/// The entity label of the certificate authority that has issued the timestamp.
		/// </summary>
		internal string _EntityLabel;
		/// <summary>
		/// The Issuer RDN of the certificate authority that has issued the timestamp.
		/// </summary>
		internal string _IssuerRDN;
		/// <summary>
		/// The Serial Number of the certificate that issued the timestamp.
		/// </summary>
		internal byte[] _SerialNumber;
		/// <summary>
		/// The subject key identifier of the certificate.
		/// </summary>
		internal byte[] _SubjectKeyID;
		/// <summary>
		/// The string representation of the timestamp, in your local time.
		/// </summary>
		internal string _Time;
		/// <summary>
		/// The outcome of the timestamp's own validation, kept apart from the chain results below
		/// so each can be judged alone.
		/// </summary>
		internal int _ValidationResult;
		/// <summary>
		/// The outcome of the certificate chain validation.
		/// </summary>
		internal int _ChainValidationResult;
		/// <summary>
		/// Provides the details of the certificate chain validation.
		/// </summary>
		internal int _ChainValidationDetails;
		/// <summary>
		/// If this parameter is set to true the verification process should be cancelled.
		/// </summary>
		internal bool _Cancel;
		public PDFVerifierTimestampValidatedEventArgs() {}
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
	    /// <summary>
	    /// This is a preformatted string in local time, not a DateTime, so parsing it depends on
	    /// the local culture and time zone.
	    /// </summary>
	    public string Time {
	      get { return _Time; }
	    }
	    public int ValidationResult {
	      get { return _ValidationResult; }
	    }
	    public int ChainValidationResult {
	      get { return _ChainValidationResult; }
	    }
	    public int ChainValidationDetails {
	      get { return _ChainValidationDetails; }
	    }
		/// <summary>
		/// The only writable member here. Setting it to true asks the verifier to stop, and the
		/// verifier reads it once the handler returns.
		/// </summary>
		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}
	}
}
