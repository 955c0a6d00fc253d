/*
 * Declares the argument objects handed to PDFSigner event handlers, each a plain EventArgs
 * subclass with no constructor or logic. Data sits in internal fields that only code in the same
 * assembly can assign, and public properties expose it. Get-only properties are read-only to a
 * handler, while the properties with setters are the only values a handler can write back into the
 * same object. Fields never assigned keep the C# defaults: null for strings and arrays, 0 for ints
 * and false for bools. Every class except PDFSignerAsyncCompletedEventArgs also holds an internal
 * Charset string.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {

	/// <summary>
	/// Action is the only writable member; Kind, CertRDN, CACertRDN and Location are read-only to a
	/// handler.
	/// </summary>
	public class PDFSignerChainElementDownloadEventArgs : EventArgs {

		internal int _Action;

		public int Action {
			get { return this._Action; }
			set { this._Action = value; }			
		}
		/// <summary>
		/// Charset has no property in any class, so handlers can neither read nor set it; only code
		/// inside this assembly can.
		/// </summary>
		internal string Charset;
		internal int _Kind;
        public int Kind {
		  get { return this._Kind; }

		}

		internal string _CertRDN;
        public string CertRDN {
		  get { return this._CertRDN; }

		}

		internal string _CACertRDN;
        public string CACertRDN {
		  get { return this._CACertRDN; }

		}

		internal string _Location;
        public string Location {
		  get { return this._Location; }

		}

	}

	/// <summary>
	/// Carries the same Kind, CertRDN and CACertRDN as the download arguments but has no Action or
	/// Location, so nothing here is writable by a handler.
	/// </summary>
	public class PDFSignerChainElementNeededEventArgs : EventArgs {
		internal string Charset;
		internal int _Kind;
        public int Kind {
		  get { return this._Kind; }

		}

		internal string _CertRDN;
        public string CertRDN {
		  get { return this._CertRDN; }

		}

		internal string _CACertRDN;
        public string CACertRDN {
		  get { return this._CACertRDN; }

		}

	}

	/// <summary>
	/// Cancel is the one settable member and starts as false unless internal code assigns it; the
	/// index, label, subject and the two integer results are read-only.
	/// </summary>
	public class PDFSignerChainValidatedEventArgs : EventArgs {

		internal bool _Cancel;

		public bool Cancel {
			get { return this._Cancel; }
			set { this._Cancel = value; }			
		}
		internal string Charset;
		internal int _Index;
        public int Index {
		  get { return this._Index; }

		}

		internal string _EntityLabel;
        public string EntityLabel {
		  get { return this._EntityLabel; }

		}

		internal string _SubjectRDN;
        public string SubjectRDN {
		  get { return this._SubjectRDN; }

		}

		internal int _ValidationResult;
        public int ValidationResult {
		  get { return this._ValidationResult; }

		}

		internal int _ValidationDetails;
        public int ValidationDetails {
		  get { return this._ValidationDetails; }

		}

	}

	/// <summary>
	/// EventKind here is a string, whereas the similarly named Kind in the download and needed
	/// arguments is an int.
	/// </summary>
	public class PDFSignerChainValidationProgressEventArgs : EventArgs {

		internal int _Action;

		/// <summary>
		/// Specifies the required component action.
		/// </summary>
		public int Action {
			get { return this._Action; }
			set { this._Action = value; }			
		}
		internal string Charset;
		internal string _EventKind;
        public string EventKind {
		  get { return this._EventKind; }

		}

		internal string _CertRDN;
        public string CertRDN {
		  get { return this._CertRDN; }

		}

		internal string _CACertRDN;
        public string CACertRDN {
		  get { return this._CACertRDN; }

		}

	}

	/// <summary>
	/// Holds nothing but a writable Cancel flag, which starts as false unless internal code assigns
	/// it.
	/// </summary>
	public class PDFSignerDocumentLoadedEventArgs : EventArgs {

		internal bool _Cancel;

		public bool Cancel {
			get { return this._Cancel; }
			set { this._Cancel = value; }			
		}
		internal string Charset;
	}

	/// <summary>
	/// SkipThis is the only member a handler can set; the certificate identifiers and the two flags
	/// are read-only.
	/// </summary>
	public class PDFSignerEncryptedEventArgs : EventArgs {
		internal string Charset;
		internal bool _CertUsed;
        public bool CertUsed {
		  get { return this._CertUsed; }

		}

		internal string _IssuerRDN;
        public string IssuerRDN {
		  get { return this._IssuerRDN; }

		}

		/// <summary>
		/// The getter returns the stored array itself, not a copy, so a handler that changes its
		/// bytes changes what this object holds.
		/// </summary>
		internal byte[] _SerialNumber;
        public byte[] SerialNumber {
		  get { return this._SerialNumber; }

		}

		internal byte[] _SubjectKeyID;
        public byte[] SubjectKeyID {
		  get { return this._SubjectKeyID; }

		}

		internal bool _NeedCredential;
        public bool NeedCredential {
		  get { return this._NeedCredential; }

		}

		internal bool _SkipThis;

		public bool SkipThis {
			get { return this._SkipThis; }
			set { this._SkipThis = value; }			
		}
	}

	/// <summary>
	/// Both members are read-only; the integer code and its text are set only from inside the
	/// assembly.
	/// </summary>
	public class PDFSignerErrorEventArgs : EventArgs {
		internal string Charset;
		internal int _ErrorCode;
        public int ErrorCode {
		  get { return this._ErrorCode; }

		}

		internal string _Description;
        public string Description {
		  get { return this._Description; }

		}

	}

	/// <summary>
	/// OperationId, Algorithm, Pars and EncryptedData are inputs a handler can only read; Data is
	/// the writable slot and stays null until assigned.
	/// </summary>
	public class PDFSignerExternalDecryptEventArgs : EventArgs {
		internal string Charset;
		internal string _OperationId;
        public string OperationId {
		  get { return this._OperationId; }

		}

		internal string _Algorithm;
        public string Algorithm {
		  get { return this._Algorithm; }

		}

		internal string _Pars;
        public string Pars {
		  get { return this._Pars; }

		}

		internal string _EncryptedData;
        public string EncryptedData {
		  get { return this._EncryptedData; }

		}

		internal string _Data;

		public string Data {
			get { return this._Data; }
			set { this._Data = value; }			
		}
	}

	/// <summary>
	/// Unlike the decrypt arguments, Data is read-only here and SignedData is the writable member,
	/// so a handler must put its output in SignedData rather than in Data.
	/// </summary>
	public class PDFSignerExternalSignEventArgs : EventArgs {
		internal string Charset;
		internal string _OperationId;
        public string OperationId {
		  get { return this._OperationId; }

		}

		internal string _HashAlgorithm;
        public string HashAlgorithm {
		  get { return this._HashAlgorithm; }

		}

		internal string _Pars;
        public string Pars {
		  get { return this._Pars; }

		}

		/// <summary>
		/// Read-only input; a handler cannot replace it through this property.
		/// </summary>
		internal string _Data;
        public string Data {
		  get { return this._Data; }

		}

		/// <summary>
		/// Remains null unless a handler or internal code sets it.
		/// </summary>
		internal string _SignedData;

		public string SignedData {
			get { return this._SignedData; }
			set { this._SignedData = value; }			
		}
	}

	/// <summary>
	/// Both members are strings and read-only; their format is not defined by this class.
	/// </summary>
	public class PDFSignerNotificationEventArgs : EventArgs {
		internal string Charset;
		internal string _EventID;
        public string EventID {
		  get { return this._EventID; }

		}

		internal string _EventParam;
        public string EventParam {
		  get { return this._EventParam; }

		}

	}

	/// <summary>
	/// Holds no data to read, only the two writable flags AddAnother and ResetAnother, each false
	/// until set.
	/// </summary>
	public class PDFSignerPreRenderWidgetEventArgs : EventArgs {
		internal string Charset;
		internal bool _AddAnother;
		
        public bool AddAnother {
		  get { return this._AddAnother; }
		  set { this._AddAnother = value; }

		}

		internal bool _ResetAnother;
		
        public bool ResetAnother {
		  get { return this._ResetAnother; }
		  set { this._ResetAnother = value; }

		}
	}

	/// <summary>
	/// ValidateSignature and ValidateChain are writable flags and start false unless internal code
	/// assigns them; the identifier members and CertFound are read-only.
	/// </summary>
	public class PDFSignerSignatureFoundEventArgs : EventArgs {
		internal string Charset;
		internal int _Index;
        public int Index {
		  get { return this._Index; }

		}

		internal string _EntityLabel;
        public string EntityLabel {
		  get { return this._EntityLabel; }

		}

		internal string _IssuerRDN;
        public string IssuerRDN {
		  get { return this._IssuerRDN; }

		}

		/// <summary>
		/// Returned by reference like the other byte-array getters in this file, so changes to its
		/// contents are shared.
		/// </summary>
		internal byte[] _SerialNumber;
        public byte[] SerialNumber {
		  get { return this._SerialNumber; }

		}

		internal byte[] _SubjectKeyID;
        public byte[] SubjectKeyID {
		  get { return this._SubjectKeyID; }

		}

		internal bool _CertFound;
        public bool CertFound {
		  get { return this._CertFound; }

		}

		internal bool _ValidateSignature;

		public bool ValidateSignature {
			get { return this._ValidateSignature; }
			set { this._ValidateSignature = value; }			
		}

		internal bool _ValidateChain;

		public bool ValidateChain {
			get { return this._ValidateChain; }
			set { this._ValidateChain = value; }			
		}
	}

	/// <summary>
	/// Shares Index, EntityLabel and the certificate identifiers with the signature-found
	/// arguments, replaces CertFound with a read-only ValidationResult, and adds a writable Cancel.
	/// </summary>
	public class PDFSignerSignatureValidatedEventArgs : EventArgs {
		internal string Charset;
		internal int _Index;
        public int Index {
		  get { return this._Index; }

		}

		internal string _EntityLabel;
        public string EntityLabel {
		  get { return this._EntityLabel; }

		}

		internal string _IssuerRDN;
        public string IssuerRDN {
		  get { return this._IssuerRDN; }

		}

		internal byte[] _SerialNumber;
        public byte[] SerialNumber {
		  get { return this._SerialNumber; }

		}

		internal byte[] _SubjectKeyID;
        public byte[] SubjectKeyID {
		  get { return this._SubjectKeyID; }

		}

		internal int _ValidationResult;
        public int ValidationResult {
		  get { return this._ValidationResult; }

		}

		internal bool _Cancel;

		public bool Cancel {
			get { return this._Cancel; }
			set { this._Cancel = value; }			
		}
	}

	/// <summary>
	/// Has the same layout as the signature-found arguments, with ValidateTimestamp taking the
	/// place of ValidateSignature; both Validate flags are writable.
	/// </summary>
	public class PDFSignerTimestampFoundEventArgs : EventArgs {
		internal string Charset;
		internal int _Index;
        public int Index {
		  get { return this._Index; }

		}

		internal string _EntityLabel;
        public string EntityLabel {
		  get { return this._EntityLabel; }

		}

		internal string _IssuerRDN;
        public string IssuerRDN {
		  get { return this._IssuerRDN; }

		}

		internal byte[] _SerialNumber;
        public byte[] SerialNumber {
		  get { return this._SerialNumber; }

		}

		internal byte[] _SubjectKeyID;
        public byte[] SubjectKeyID {
		  get { return this._SubjectKeyID; }

		}

		internal bool _CertFound;
        public bool CertFound {
		  get { return this._CertFound; }

		}

		internal bool _ValidateTimestamp;

		public bool ValidateTimestamp {
			get { return this._ValidateTimestamp; }
			set { this._ValidateTimestamp = value; }			
		}

		internal bool _ValidateChain;

		public bool ValidateChain {
			get { return this._ValidateChain; }
			set { this._ValidateChain = value; }			
		}
	}

	/// <summary>
	/// TSA and TimestampRequest are read-only; TimestampResponse and SuppressDefault are the two
	/// members a handler can set, null and false by default.
	/// </summary>
	public class PDFSignerTimestampRequestEventArgs : EventArgs {
		internal string Charset;
		internal string _TSA;
        public string TSA {
		  get { return this._TSA; }

		}

		internal string _TimestampRequest;
        public string TimestampRequest {
		  get { return this._TimestampRequest; }

		}

		internal string _TimestampResponse;

		public string TimestampResponse {
			get { return this._TimestampResponse; }
			set { this._TimestampResponse = value; }			
		}

		internal bool _SuppressDefault;

		public bool SuppressDefault {
			get { return this._SuppressDefault; }
			set { this._SuppressDefault = value; }			
		}
	}

	/// <summary>
	/// Time is exposed as a string, not a DateTime, so any parsing is left to the handler; Cancel
	/// is the only writable member.
	/// </summary>
	public class PDFSignerTimestampValidatedEventArgs : EventArgs {
		internal string Charset;
		internal int _Index;
        public int Index {
		  get { return this._Index; }

		}

		internal string _EntityLabel;
        public string EntityLabel {
		  get { return this._EntityLabel; }

		}

		internal string _IssuerRDN;
        public string IssuerRDN {
		  get { return this._IssuerRDN; }

		}

		internal byte[] _SerialNumber;
        public byte[] SerialNumber {
		  get { return this._SerialNumber; }

		}

		internal byte[] _SubjectKeyID;
        public byte[] SubjectKeyID {
		  get { return this._SubjectKeyID; }

		}

		internal string _Time;
        public string Time {
		  get { return this._Time; }

		}

		internal int _ValidationResult;
        public int ValidationResult {
		  get { return this._ValidationResult; }

		}

		/// <summary>
		/// Chain results are kept apart from ValidationResult, so a timestamp can report one
		/// outcome for itself and another for its certificate chain.
		/// </summary>
		internal int _ChainValidationResult;
        public int ChainValidationResult {
		  get { return this._ChainValidationResult; }

		}

		internal int _ChainValidationDetails;
        public int ChainValidationDetails {
		  get { return this._ChainValidationDetails; }

		}

		internal bool _Cancel;

		public bool Cancel {
			get { return this._Cancel; }
			set { this._Cancel = value; }			
		}
	}

	/// <summary>
	/// Host and CANames are both read-only; CANames is one string, not a collection.
	/// </summary>
	public class PDFSignerTLSCertNeededEventArgs : EventArgs {
		internal string Charset;
		internal string _Host;
        public string Host {
		  get { return this._Host; }

		}

		internal string _CANames;
        public string CANames {
		  get { return this._CANames; }

		}

	}

	/// <summary>
	/// Accept is the only writable member and starts as false unless internal code assigns it.
	/// </summary>
	public class PDFSignerTLSCertValidateEventArgs : EventArgs {
		internal string Charset;
		internal string _ServerHost;
        public string ServerHost {
		  get { return this._ServerHost; }

		}

		internal string _ServerIP;
        public string ServerIP {
		  get { return this._ServerIP; }

		}

		internal bool _Accept;

		public bool Accept {
			get { return this._Accept; }
			set { this._Accept = value; }			
		}
	}

	/// <summary>
	/// Abort is writable; Host, Version, Ciphersuite and ConnectionId are read-only, though
	/// ConnectionId's array is shared by reference.
	/// </summary>
	public class PDFSignerTLSEstablishedEventArgs : EventArgs {
		internal string Charset;
		internal string _Host;
        public string Host {
		  get { return this._Host; }

		}

		internal string _Version;
        public string Version {
		  get { return this._Version; }

		}

		internal string _Ciphersuite;
        public string Ciphersuite {
		  get { return this._Ciphersuite; }

		}

		internal byte[] _ConnectionId;
        public byte[] ConnectionId {
		  get { return this._ConnectionId; }

		}

		internal bool _Abort;

		public bool Abort {
			get { return this._Abort; }
			set { this._Abort = value; }			
		}
	}

	/// <summary>
	/// Host is read-only and Abort is the one writable flag, false by default.
	/// </summary>
	public class PDFSignerTLSHandshakeEventArgs : EventArgs {
		internal string Charset;
		internal string _Host;
        public string Host {
		  get { return this._Host; }

		}

		internal bool _Abort;

		public bool Abort {
			get { return this._Abort; }
			set { this._Abort = value; }			
		}
	}

	/// <summary>
	/// Carries only a read-only Host, with nothing a handler can set.
	/// </summary>
	public class PDFSignerTLSShutdownEventArgs : EventArgs {
		internal string Charset;
		internal string _Host;
        public string Host {
		  get { return this._Host; }

		}

	}

    /// <summary>
    /// Has the same ErrorCode and Description as the error arguments but, unlike every other class
    /// here, no Charset field.
    /// </summary>
    public class PDFSignerAsyncCompletedEventArgs : EventArgs
    {
        internal int _ErrorCode;
        public int ErrorCode {
		  get { return this._ErrorCode; }

		}

		internal string _Description;
        public string Description {
		  get { return this._Description; }

		}

	}
}
