/*
 * Event argument classes for a CAdES signer, one class per event. Each keeps its data in internal
 * fields that only code inside the assembly can write, and exposes them through public getters.
 * The properties with setters are the values a handler can change: Charset on SupercoreIntercept,
 * Action, Cancel, SignedData, ValidateSignature and ValidateChain.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Event data for the SupercoreIntercept Event.
	/// </summary>
	public class CAdESSignerSupercoreInterceptEventArgs: EventArgs {
		/// <summary>
		/// Only this class exposes its charset through a public property; in the other classes
		/// Charset is an internal field with no property.
		/// </summary>
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;

		/// <summary>
		/// Getter-only, so _opId, _id and _obj can be written only from inside the assembly.
		/// </summary>
		public int OpId {
			get { return this._opId; }
		}

		public string Id {
			get { return this._id; }
		}

		public object Obj {
			get { return this._obj; }
		}

		public string Charset {
			get { return this._charset; }
			set { this._charset = value; }
		}
	}
}

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Event data for the ChainElementDownload Event.
	/// </summary>
	public class CAdESSignerChainElementDownloadEventArgs: EventArgs {
		internal string Charset;
		internal int _Kind;
		internal string _CertRDN;
		internal string _CACertRDN;
		internal string _Location;
		internal int _Action;

		public int Kind {
			get { return this._Kind; }
		}

		public string CertRDN {
			get { return this._CertRDN; }
		}

		public string CACertRDN {
			get { return this._CACertRDN; }
		}

		public string Location {
			get { return this._Location; }
		}

		/// <summary>
		/// Action is the only writable property of this class; the kind, names and location are
		/// read-only.
		/// </summary>
		public int Action {
			get { return this._Action; }
			set { this._Action = value; }
		}
	}
}

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Event data for the ChainElementNeeded Event.
	/// </summary>
	public class CAdESSignerChainElementNeededEventArgs: EventArgs {
		/// <summary>
		/// Unlike the download event, this class has no Location or Action, so all of its public
		/// data is read-only.
		/// </summary>
		internal string Charset;
		internal int _Kind;
		internal string _CertRDN;
		internal string _CACertRDN;

		public int Kind {
			get { return this._Kind; }
		}

		public string CertRDN {
			get { return this._CertRDN; }
		}

		public string CACertRDN {
			get { return this._CACertRDN; }
		}
	}
}

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Event data for the ChainValidated Event.
	/// </summary>
	public class CAdESSignerChainValidatedEventArgs: EventArgs {
		internal string Charset;
		internal int _Index;
		internal string _EntityLabel;
		internal string _SubjectRDN;
		internal int _ValidationResult;
		internal int _ValidationDetails;
		internal bool _Cancel;

		public int Index {
			get { return this._Index; }
		}

		public string EntityLabel {
			get { return this._EntityLabel; }
		}

		public string SubjectRDN {
			get { return this._SubjectRDN; }
		}

		public int ValidationResult {
			get { return this._ValidationResult; }
		}

		public int ValidationDetails {
			get { return this._ValidationDetails; }
		}

		/// <summary>
		/// Cancel is the only value a handler can write here; the index, names and validation
		/// results are read-only.
		/// </summary>
		public bool Cancel {
			get { return this._Cancel; }
			set { this._Cancel = value; }
		}
	}
}

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Event data for the ChainValidationProgress Event.
	/// </summary>
	public class CAdESSignerChainValidationProgressEventArgs: EventArgs {
		internal string Charset;
		internal string _EventKind;
		internal string _CertRDN;
		internal string _CACertRDN;
		internal int _Action;

		public string EventKind {
			get { return this._EventKind; }
		}

		public string CertRDN {
			get { return this._CertRDN; }
		}

		public string CACertRDN {
			get { return this._CACertRDN; }
		}

		public int Action {
			get { return this._Action; }
			// As in the download event, Action is the only writable property here.
			set { this._Action = value; }
		}
	}
}

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Event data for the Error Event.
	/// </summary>
	public class CAdESSignerErrorEventArgs: EventArgs {
		/// <summary>
		/// Carries a read-only error code and description and nothing a handler can set.
		/// </summary>
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode {
			get { return this._ErrorCode; }
		}

		public string Description {
			get { return this._Description; }
		}
	}
}

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Event data for the ExternalSign Event.
	/// </summary>
	public class CAdESSignerExternalSignEventArgs: EventArgs {
		internal string Charset;
		internal string _OperationId;
		internal string _HashAlgorithm;
		internal string _Pars;
		internal string _Data;
		internal string _SignedData;

		public string OperationId {
			get { return this._OperationId; }
		}

		public string HashAlgorithm {
			get { return this._HashAlgorithm; }
		}

		public string Pars {
			get { return this._Pars; }
		}

		public string Data {
			get { return this._Data; }
		}

		public string SignedData {
			get { return this._SignedData; }
			// SignedData is the only settable property here; OperationId, HashAlgorithm, Pars and
			// Data are read-only.
			set { this._SignedData = value; }
		}
	}
}

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Event data for the Loaded Event.
	/// </summary>
	public class CAdESSignerLoadedEventArgs: EventArgs {
		internal string Charset;
		/// <summary>
		/// Besides the internal Charset, this class holds only the writable Cancel flag.
		/// </summary>
		internal bool _Cancel;

		public bool Cancel {
			get { return this._Cancel; }
			set { this._Cancel = value; }
		}
	}
}

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Event data for the Notification Event.
	/// </summary>
	public class CAdESSignerNotificationEventArgs: EventArgs {
		/// <summary>
		/// Both values are strings with getters only.
		/// </summary>
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;

		public string EventID {
			get { return this._EventID; }
		}

		public string EventParam {
			get { return this._EventParam; }
		}
	}
}

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Event data for the SignatureFound Event.
	/// </summary>
	public class CAdESSignerSignatureFoundEventArgs: EventArgs {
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
			get { return this._Index; }
		}

		public string EntityLabel {
			get { return this._EntityLabel; }
		}

		public string IssuerRDN {
			get { return this._IssuerRDN; }
		}

		/// <summary>
		/// Byte arrays are returned as stored, so a handler that writes into one changes the array
		/// this event object holds.
		/// </summary>
		public byte[] SerialNumber {
			get { return this._SerialNumber; }
		}

		public byte[] SubjectKeyID {
			get { return this._SubjectKeyID; }
		}

		public bool CertFound {
			get { return this._CertFound; }
		}

		/// <summary>
		/// CertFound is read-only, while ValidateSignature and ValidateChain can be changed by a
		/// handler.
		/// </summary>
		public bool ValidateSignature {
			get { return this._ValidateSignature; }
			set { this._ValidateSignature = value; }
		}

		public bool ValidateChain {
			get { return this._ValidateChain; }
			set { this._ValidateChain = value; }
		}
	}
}

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Event data for the SignatureValidated Event.
	/// </summary>
	public class CAdESSignerSignatureValidatedEventArgs: EventArgs {
		internal string Charset;
		internal int _Index;
		internal string _EntityLabel;
		internal string _IssuerRDN;
		internal byte[] _SerialNumber;
		internal byte[] _SubjectKeyID;
		internal int _ValidationResult;
		internal bool _Cancel;

		public int Index {
			get { return this._Index; }
		}

		public string EntityLabel {
			get { return this._EntityLabel; }
		}

		public string IssuerRDN {
			get { return this._IssuerRDN; }
		}

		public byte[] SerialNumber {
			get { return this._SerialNumber; }
		}

		public byte[] SubjectKeyID {
			get { return this._SubjectKeyID; }
		}

		public int ValidationResult {
			get { return this._ValidationResult; }
		}

		/// <summary>
		/// Cancel is the only writable member; the identifiers and ValidationResult are read-only.
		/// </summary>
		public bool Cancel {
			get { return this._Cancel; }
			set { this._Cancel = value; }
		}
	}
}
