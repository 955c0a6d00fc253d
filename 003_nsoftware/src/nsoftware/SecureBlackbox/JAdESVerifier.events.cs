/*
 * Declares the event argument classes for the JAdES verifier's events. Each class keeps its data
 * in internal fields, which only code in this assembly can fill, and exposes most of them as
 * read-only properties. A few properties also have setters, and they are the only way an event
 * handler can pass a value back: Charset on the intercept event, plus Action, URI, Cancel,
 * FieldValues, Base64 and Valid on the others.
 */
using System;

using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {

	/// <summary>
	/// Charset is a public read-write property only in this class. The other argument classes keep
	/// Charset as an internal field with no public access.
	/// </summary>
	public class JAdESVerifierSupercoreInterceptEventArgs : EventArgs {
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;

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

	/// <summary>
	/// Kind, the two RDNs and Location are read-only. Action is the handler's writable reply.
	/// </summary>
	public class JAdESVerifierChainElementDownloadEventArgs : EventArgs {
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

		public int Action {
			get { return this._Action; }
			set { this._Action = value; }
		}
	}

	/// <summary>
	/// Carries only read-only data, so a handler cannot return anything through this object.
	/// </summary>
	public class JAdESVerifierChainElementNeededEventArgs : EventArgs {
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

	/// <summary>
	/// Body returns the stored array itself, not a copy, so a handler that changes its contents
	/// changes the array held here. URI is the writable reply.
	/// </summary>
	public class JAdESVerifierChainElementStoreEventArgs : EventArgs {
		internal string Charset;
		internal int _Kind;
		internal byte[] _Body;
		internal string _URI;

		public int Kind {
			get { return this._Kind; }
		}

		public byte[] Body {
			get { return this._Body; }
		}

		public string URI {
			get { return this._URI; }
			set { this._URI = value; }
		}
	}

	/// <summary>
	/// Cancel is the only writable member. Index, label, RDN and both validation codes are
	/// read-only.
	/// </summary>
	public class JAdESVerifierChainValidatedEventArgs : EventArgs {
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

		public bool Cancel {
			get { return this._Cancel; }
			set { this._Cancel = value; }
		}
	}

	/// <summary>
	/// EventKind is a string here, unlike the integer Kind of the download events. Action is
	/// writable as in the download event.
	/// </summary>
	public class JAdESVerifierChainValidationProgressEventArgs : EventArgs {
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
			set { this._Action = value; }
		}
	}

	public class JAdESVerifierErrorEventArgs : EventArgs {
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

	/// <summary>
	/// FieldName is read-only. FieldValues is the handler's writable reply.
	/// </summary>
	public class JAdESVerifierHTTPHeaderFieldNeededEventArgs : EventArgs {
		internal string Charset;
		internal string _FieldName;
		internal string _FieldValues;

		public string FieldName {
			get { return this._FieldName; }
		}

		public string FieldValues {
			get { return this._FieldValues; }
			set { this._FieldValues = value; }
		}
	}

	public class JAdESVerifierLoadedEventArgs : EventArgs {
		internal string Charset;
		internal bool _Cancel;

		public bool Cancel {
			get { return this._Cancel; }
			set { this._Cancel = value; }
		}
	}

	public class JAdESVerifierNotificationEventArgs : EventArgs {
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

	/// <summary>
	/// Base64 is writable here, but read-only in the ObjectValidate arguments below, where Valid is
	/// the writable reply instead.
	/// </summary>
	public class JAdESVerifierObjectNeededEventArgs : EventArgs {
		internal string Charset;
		internal string _URI;
		internal string _ContentType;
		internal bool _Base64;

		public string URI {
			get { return this._URI; }
		}

		public string ContentType {
			get { return this._ContentType; }
		}

		public bool Base64 {
			get { return this._Base64; }
			set { this._Base64 = value; }
		}
	}

	public class JAdESVerifierObjectValidateEventArgs : EventArgs {
		internal string Charset;
		internal string _URI;
		internal string _ContentType;
		internal string _HashAlgorithm;
		internal byte[] _Hash;
		internal bool _Base64;
		internal bool _Valid;

		public string URI {
			get { return this._URI; }
		}

		public string ContentType {
			get { return this._ContentType; }
		}

		public string HashAlgorithm {
			get { return this._HashAlgorithm; }
		}

		public byte[] Hash {
			get { return this._Hash; }
		}

		public bool Base64 {
			get { return this._Base64; }
		}

		public bool Valid {
			get { return this._Valid; }
			set { this._Valid = value; }
		}
	}

}
