namespace nsoftware.SecureBlackbox
{
	using System;

	/// <summary>
    ///   This event is fired when low-level debug info is available.
    ///   </summary>
	public class XmlverifierSupercoreInterceptEventArgs : EventArgs {
		/// <summary>
		/// OpId, Id and Obj have only getters, so a handler cannot change what is reported; only
		/// code in this assembly fills them.
		/// </summary>
		internal int _opId;
		/// <summary>
		///   A constant for the type of operation being logged.
		///   </summary>
		public int OpId {
			get { return _opId; }
		}
        /// <summary>
        /// Unlike the other event argument types, Charset here is a public read-write property, so
        /// a handler can set it; every other type keeps Charset as an internal field.
        /// </summary>
        internal string _charset = null;
		internal string _id = null;
		/// <summary>
		///   Additional notes about debug info. The contents of this parameter depend on the value of OpId.
		///   </summary>
		public string Id {
			get { return _id; }
		}
		/// <summary>
		/// Obj is typed as object, so a handler must check its runtime type before using it; it
		/// stays null unless the component assigns it.
		/// </summary>
		internal object _obj = null;
		/// <summary>
		///   Data being submitted or received.
		///   </summary>
		public object Obj {
			get { return _obj; }
		}
		public string Charset {
			get { return _charset; }
			set { _charset = value; }
		}
	}

	/// <summary>
    ///   We fire this event when loading in progress to give the opportunity to cancel loading in case if document is too large, 
    ///   have unusual structure and we don't want to process it at all.
    ///   Please note that the events might appear in unpredictable order.
    ///   </summary>
	public class XmlverifierDocumentLoadedEventArgs : EventArgs {
		/// <summary>
		/// Charset is internal here, so handlers cannot read or set it.
		/// </summary>
		internal string Charset = null;
        /// <summary>
        /// Cancel starts false, so loading goes on unless a handler sets it to true.
        /// </summary>
        internal bool _Cancel = false;
		/// <summary>
		///   A boolean value indicating whether the processing should be stopped or not.
		///   </summary>
		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}
	}

	/// <summary>
    ///    Information about errors during processing.
    ///   </summary>
	public class XmlverifierErrorEventArgs : EventArgs {
		internal string Charset = null;
		/// <summary>
		/// ErrorCode defaults to 0 and Description to null, so a handler should not treat either
		/// default as a reported error.
		/// </summary>
		internal int _ErrorCode = 0;
		/// <summary>
		///   The error code.
		///   </summary>
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		internal string _Description = null;
		/// <summary>
		///   An error description.
		///   </summary>
		public string Description {
			get { return _Description; }
		}
	}

	/// <summary>
    ///   Notifications about possible event during processing.
    ///   </summary>
	public class XmlverifierNotificationEventArgs : EventArgs {
		internal string Charset = null;
		internal string _EventID = null;
		/// <summary>
		///   Id of notification event.
		///   </summary>
		public string EventID {
			get { return _EventID; }
		}
		internal string _EventParam = null;
		/// <summary>
		///   Parameters of event.
		///   </summary>
		public string EventParam {
			get { return _EventParam; }
		}
	}

	/// <summary>
    ///   When events happens
    ///   </summary>
	public class XmlverifierReferenceValidatedEventArgs : EventArgs {
		internal string Charset = null;
		internal int _ReferenceIndex = 0;
		/// <summary>
		///   A foundreference number (0-based).
		///   </summary>
		public int ReferenceIndex {
			get { return _ReferenceIndex; }
		}
		internal string _ID = null;
		/// <summary>
		///   The Id or reference.
		///   </summary>
		public string ID {
			get { return _ID; }
		}
		internal string _URI = null;
		/// <summary>
		///   URI.
		///   </summary>
		public string URI {
			get { return _URI; }
		}
		internal string _RefType = null;
		/// <summary>
		///   Reference type.
		///   </summary>
		public string RefType {
			get { return _RefType; }
		}
		/// <summary>
		/// DigestValid starts false, so a reference counts as invalid unless the component sets it.
		/// </summary>
		internal bool _DigestValid = false;
		/// <summary>
		///   Indicates whether the reference value is valid.
		///   </summary>
		public bool DigestValid {
			get { return _DigestValid; }
		}
	}

	/// <summary>
    ///   When event happends when verifyed must resolve a reference. The fired can take this opportunity to resolve the reference and provide data to be used for verification.
    ///   </summary>
	public class XmlverifierResolveReferenceEventArgs : EventArgs {
		internal string Charset = null;
		internal int _ReferenceIndex = 0;
		/// <summary>
		///   A foundreference number (0-based).
		///   </summary>
		public int ReferenceIndex {
			get { return _ReferenceIndex; }
		}
		internal string _URI = null;
		/// <summary>
		///   URI.
		///   </summary>
		public string URI {
			get { return _URI; }
		}
	}

	/// <summary>
    ///   When signature is found.
    ///   </summary>
	public class XmlverifierSignatureFoundEventArgs : EventArgs {
		internal string Charset = null;
		internal int _Index = 0;
		/// <summary>
		///   A foundsignature number (0-based).
		///   </summary>
		public int Index {
			get { return _Index; }
		}
		internal string _IssuerRDN = null;
		/// <summary>
		///   The issuer's RDN of the matching certificate.
		///   </summary>
		public string IssuerRDN {
			get { return _IssuerRDN; }
		}
		/// <summary>
		/// The byte arrays are handed out as they are stored, with no copy, so a handler that
		/// changes their contents changes the data held by this object.
		/// </summary>
		internal byte[] _SerialNumber = null;
		/// <summary>
		///   The serial number of the matching certificate.
		///   </summary>
		public byte[] SerialNumber {
			get { return _SerialNumber; }
		}
		internal byte[] _SubjectKeyID = null;
		/// <summary>
		///   The subjectKeyID  of the matching certificate.
		///   </summary>
		public byte[] SubjectKeyID {
			get { return _SubjectKeyID; }
		}
		/// <summary>
		/// CertFound is read-only; a handler can only read whether a certificate matched, not
		/// change it.
		/// </summary>
		internal bool _CertFound = false;
		/// <summary>
		///   Indicates whether suitable certificate was found or not.
		///   </summary>
		public bool CertFound {
			get { return _CertFound; }
		}
		/// <summary>
		/// Both flags start false, so a handler that reads them before the component sets them sees
		/// false.
		/// </summary>
		internal bool _ValidateSignature = false;
		/// <summary>
		///   Set this parameter to false to ignore the failure of signature validation with the current certificate.
		///   </summary>
		public bool ValidateSignature {
			get { return _ValidateSignature; }
			set { _ValidateSignature = value; }
		}
		internal bool _ValidateChain = false;
		/// <summary>
		///   Set this parameter to false to ignore the failure of chain validation for the current certificate.
		///   </summary>
		public bool ValidateChain {
			get { return _ValidateChain; }
			set { _ValidateChain = value; }
		}
	}

	/// <summary>
    ///   When signature is found.
    ///   </summary>
	public class XmlverifierSignatureValidatedEventArgs : EventArgs {
		internal string Charset = null;
		/// <summary>
		/// SigIndex is 0-based, like Index in the signature found arguments.
		/// </summary>
		internal int _SigIndex = 0;
		/// <summary>
		///   A foundsignature number (0-based).
		///   </summary>
		public int SigIndex {
			get { return _SigIndex; }
		}
		internal string _IssuerRDN = null;
		/// <summary>
		///   The issuer's RDN of the matching certificate.
		///   </summary>
		public string IssuerRDN {
			get { return _IssuerRDN; }
		}
		internal byte[] _SerialNumber = null;
		/// <summary>
		///   The serial number of the matching certificate.
		///   </summary>
		public byte[] SerialNumber {
			get { return _SerialNumber; }
		}
		internal byte[] _SubjectKeyID = null;
		/// <summary>
		///   The subjectKeyID  of the matching certificate.
		///   </summary>
		public byte[] SubjectKeyID {
			get { return _SubjectKeyID; }
		}
		/// <summary>
		/// ValidationResult is a raw int that defaults to 0, so a handler cannot tell from the
		/// value alone whether the component set it.
		/// </summary>
		internal int _ValidationResult = 0;
		/// <summary>
		///   The result of the validation.
		///   </summary>
		public int ValidationResult {
			get { return _ValidationResult; }
		}
	}
}
