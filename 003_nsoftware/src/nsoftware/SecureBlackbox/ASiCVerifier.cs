using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Drawing.Design;

using Core;

namespace nsoftware.SecureBlackbox {
	[Serializable()]
	public class SecureBlackboxASiCVerifierException : SecureBlackboxException {
		public SecureBlackboxASiCVerifierException() {
		}

		public SecureBlackboxASiCVerifierException(string msg) : base(msg) {
		}

		public SecureBlackboxASiCVerifierException(string msg, Exception e) : base(msg, e) {
		}

		internal SecureBlackboxASiCVerifierException(SecureBlackboxErrorBase e) : base(e) {
		}

		internal SecureBlackboxASiCVerifierException(Core.SecureBlackboxException2 e) : base(e) {
		}
	}
#if ASICVERIFIER_EVENTARGS_REPEAT // repeats of the event args ASiCVerifier.Component.cs declares with the component

	/// <summary>
	///   The event args class for ASiCVerifier's SupercoreIntercept event.
	/// </summary>
	public class ASiCVerifierSupercoreInterceptEventArgs : EventArgs {
		/// <summary>
		/// Charset is the only settable member here, so a handler can change only that value; the
		/// other fields are read-only to handlers.
		/// </summary>
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;

		public int OpId {
			get { return _opId; }
		}

		public string Id {
			get { return _id; }
		}

		public object Obj {
			get { return _obj; }
		}

		public string Charset {
			get { return _charset; }
			set { _charset = value; }
		}
	}

	/// <summary>
	///   The event args class for ASiCVerifier's ChainElementDownload event.
	/// </summary>
	public class ASiCVerifierChainElementDownloadEventArgs : EventArgs {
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

		/// <summary>
		/// Writable so a handler can tell the verifier what to do with this download.
		/// </summary>
		public int Action {
			get { return _Action; }
			set { _Action = value; }
		}
	}

	/// <summary>
	///   The event args class for ASiCVerifier's ChainElementNeeded event.
	/// </summary>
	public class ASiCVerifierChainElementNeededEventArgs : EventArgs {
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
	}

	/// <summary>
	///   The event args class for ASiCVerifier's ChainElementStore event.
	/// </summary>
	public class ASiCVerifierChainElementStoreEventArgs : EventArgs {
		internal string Charset;
		internal int _Kind;
		internal byte[] _Body;
		internal string _URI;

		public int Kind {
			get { return _Kind; }
		}

		public byte[] Body {
			get { return _Body; }
		}

		/// <summary>
		/// Writable so a handler can report where it stored the element.
		/// </summary>
		public string URI {
			get { return _URI; }
			set { _URI = value; }
		}
	}

	/// <summary>
	///   The event args class for ASiCVerifier's ChainValidated event.
	/// </summary>
	public class ASiCVerifierChainValidatedEventArgs : EventArgs {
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
		/// Setting this to true from a handler is how validation is stopped.
		/// </summary>
		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}
	}

	/// <summary>
	///   The event args class for ASiCVerifier's ChainValidationProgress event.
	/// </summary>
	public class ASiCVerifierChainValidationProgressEventArgs : EventArgs {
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
			get { return _Action; }
			set { _Action = value; }
		}
	}

	/// <summary>
	///   The event args class for ASiCVerifier's ContainerLoaded event.
	/// </summary>
	public class ASiCVerifierContainerLoadedEventArgs : EventArgs {
		internal string Charset;
		internal bool _Cancel;

		/// <summary>
		/// A handler can cancel processing once the container has loaded.
		/// </summary>
		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}
	}

	/// <summary>
	///   The event args class for ASiCVerifier's Error event.
	/// </summary>
	public class ASiCVerifierErrorEventArgs : EventArgs {
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode {
			get { return _ErrorCode; }
		}

		public string Description {
			get { return _Description; }
		}
	}

	/// <summary>
	///   The event args class for ASiCVerifier's FileExtractionStart event.
	/// </summary>
	public class ASiCVerifierFileExtractionStartEventArgs : EventArgs {
		internal string Charset;
		internal string _FileName;
		internal long _FileSize;
		internal string _ModDate;
		internal bool _Extract;
		internal string _DestFile;

		public string FileName {
			get { return _FileName; }
		}

		public long FileSize {
			get { return _FileSize; }
		}

		public string ModDate {
			get { return _ModDate; }
		}

		/// <summary>
		/// Extract and DestFile are the handler's outputs: whether to extract this file and where
		/// to write it.
		/// </summary>
		public bool Extract {
			get { return _Extract; }
			set { _Extract = value; }
		}

		public string DestFile {
			get { return _DestFile; }
			set { _DestFile = value; }
		}
	}

	/// <summary>
	///   The event args class for ASiCVerifier's Notification event.
	/// </summary>
	public class ASiCVerifierNotificationEventArgs : EventArgs {
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;

		public string EventID {
			get { return _EventID; }
		}

		public string EventParam {
			get { return _EventParam; }
		}
	}

	/// <summary>
	///   The event args class for ASiCVerifier's SignatureFound event.
	/// </summary>
	public class ASiCVerifierSignatureFoundEventArgs : EventArgs {
		internal string Charset;
		internal int _Index;
		internal string _EntityLabel;
		internal string _IssuerRDN;
		/// <summary>
		/// These arrays are handed out as they are held, not copied, so a handler that changes them
		/// changes the event's data.
		/// </summary>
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
		/// A handler can choose to skip signature or chain validation for this signature.
		/// </summary>
		public bool ValidateSignature {
			get { return _ValidateSignature; }
			set { _ValidateSignature = value; }
		}

		public bool ValidateChain {
			get { return _ValidateChain; }
			set { _ValidateChain = value; }
		}
	}

	/// <summary>
	///   The event args class for ASiCVerifier's SignatureValidated event.
	/// </summary>
	public class ASiCVerifierSignatureValidatedEventArgs : EventArgs {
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
			get { return _Cancel; }
			set { _Cancel = value; }
		}
	}

	/// <summary>
	///   The event args class for ASiCVerifier's TimestampFound event.
	/// </summary>
	public class ASiCVerifierTimestampFoundEventArgs : EventArgs {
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
		/// Same choice as for signatures: a handler can skip timestamp or chain validation.
		/// </summary>
		public bool ValidateTimestamp {
			get { return _ValidateTimestamp; }
			set { _ValidateTimestamp = value; }
		}

		public bool ValidateChain {
			get { return _ValidateChain; }
			set { _ValidateChain = value; }
		}
	}

	/// <summary>
	///   The event args class for ASiCVerifier's TimestampValidated event.
	/// </summary>
	public class ASiCVerifierTimestampValidatedEventArgs : EventArgs {
		internal string Charset;
		internal int _Index;
		internal string _EntityLabel;
		internal string _IssuerRDN;
		internal byte[] _SerialNumber;
		internal byte[] _SubjectKeyID;
		internal string _Time;
		internal int _ValidationResult;
		internal int _ChainValidationResult;
		internal int _ChainValidationDetails;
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

		public byte[] SerialNumber {
			get { return _SerialNumber; }
		}

		public byte[] SubjectKeyID {
			get { return _SubjectKeyID; }
		}

		/// <summary>
		/// The time is passed as a string; this class does not parse it.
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

		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}
	}

	/// <summary>
	///   The event args class for ASiCVerifier's TLSCertNeeded event.
	/// </summary>
	public class ASiCVerifierTLSCertNeededEventArgs : EventArgs {
		internal string Charset;
		internal string _Host;
		internal string _CANames;

		public string Host {
			get { return _Host; }
		}

		public string CANames {
			get { return _CANames; }
		}
	}
#endif
	[ComVisible(false)]
	public class AboutASiCSignerTypeEditor : TypeEditorBase {
		public AboutASiCSignerTypeEditor()
			: base() {
		}
	}
}
