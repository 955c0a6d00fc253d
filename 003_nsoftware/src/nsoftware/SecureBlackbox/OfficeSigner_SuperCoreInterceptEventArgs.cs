namespace nsoftware.SecureBlackbox {
	using System;
    using System.Runtime.InteropServices;


	/// <summary>The SuperCoreIntercept event is fired when a SuperCore method has been called.</summary>
	public class OfficeSignerSupercoreInterceptEventArgs : EventArgs {
		/// <summary>
		/// Every field is internal so the library fills the event data before raising the event,
		/// while handlers see only the public properties.
		/// </summary>
		internal string _charset;
		/// <summary>
		/// Exposed read-only through OpId; handlers cannot change which operation is reported.
		/// </summary>
		internal int _opId;
		internal string _id;
		/// <summary>
		/// Typed as object, so handlers must check the runtime type before casting.
		/// </summary>
		internal object _obj;

		///<summary> Gets the SuperCore OperationID <i>(read-only)</i>.</summary>
		public int OpId { 
			get { return _opId; }
		}
		///<summary> Gets the Identifier <i>(read-only)</i>.</summary>
		public string Id { 
			get { return _id; }
		}
		///<summary> Gets the Object <i>(read-only)</i>.</summary>
		public object Obj { 
			get { return _obj; }
		}
		///<summary> Gets or sets the character set with which strings are encoded when they are passed to the control, and vice versa.</summary>
		public string Charset {
			get { return _charset; }
			set { _charset = value; }
		}


		///<summary>Creates a new OfficeSignerSuperCoreInterceptEventArgs instance.</summary>
		public OfficeSignerSupercoreInterceptEventArgs() { 
		}
	}

	/// <summary>
	///   Information about a chain element that should be downloaded.
	/// </summary>
	/// <remarks>
	///   This event is fired for each individual chain element that needs to be downloaded to complete certification path validation.
	///   The Kind parameter hints which kind of element is being downloaded. The CertRDN and CACertRDN parameters hint for which 
	///   entities the certificate is being downloaded.
	/// </remarks>
	public class OfficeSignerChainElementDownloadEventArgs : EventArgs {
		/// <summary>
		/// Internal with no public property, so handlers cannot read or change the character set
		/// for this event.
		/// </summary>
		internal string Charset;
		internal int _Kind;
		internal string _CertRDN;
		internal string _CACertRDN;
		internal string _Location;
		/// <summary>
		/// Integer codes: 0 proceeds with the built-in download, 1 skips it, 2 uses an externally
		/// supplied body, 3 defers to a handler in another control. The default is 0 unless the
		/// library sets it before raising the event.
		/// </summary>
		internal int _Action;

		///<summary> Specifies the type of the element that needs to be downloaded <i>(read-only)</i>.</summary>
		/// <remarks>
		///    This parameter specifies the kind of certificate that needs to be downloaded.
		///   		
		///    <ul style="list-style: none">
		///    <li> 0 (ckOther) - Certificate of unknown kind. Could be a download trigger.
		///    <li> 1 (ckCertificate) - A certificate.
		///    </ul></remarks>
		public int Kind { 
			get { return _Kind; }
		}
		///<summary> Specifies the distinguished name of the certificate that the element is being downloaded for <i>(read-only)</i>.</summary>
		/// <remarks>
		///    Use this parameter to see the exact certificate that the requested element is downloaded for.
		///   </remarks>
		public string CertRDN { 
			get { return _CertRDN; }
		}
		///<summary> Specifies the distinguished name of the issuer of the certificate that the element is being downloaded for <i>(read-only)</i>.</summary>
		/// <remarks>
		///    Use this parameter to learn the certificate's issuer entity details.
		///   </remarks>
		public string CACertRDN { 
			get { return _CACertRDN; }
		}
		///<summary> Specifies the URI of the element that needs to be downloaded <i>(read-only)</i>.</summary>
		/// <remarks>
		///    The URI of the element that needs to be downloaded. If the URI hasn't been specified by the certificate, and no 
		///    user-defined omission resolver is available, then this parameter will be empty.
		///   </remarks>
		public string Location { 
			// May be empty when the certificate gives no URI and no omission resolver supplies
			// one, so handlers must allow for an empty string.
			get { return _Location; }
		}
		///<summary> Use this parameter to specify the action that should be performed by the class <i>(read-write)</i>.</summary>
		/// <remarks>
		///    Use this parameter to specify whether to proceed with downloading the element, or whether to cancel the operation. 
		///    Note that cancelling a certificate download operation may result in certification path validation failure.
		///    		
		///    <ul style="list-style: none">
		///    <li> 0 (aeProceed) - Proceed with the download, use built-in download facility.
		///    <li> 1 (aeSkip) - Skip the download and return.
		///    <li> 2 (aeDownload) - Proceed with external download provided in the Body and URI parameters.
		///    <li> 3 (aeUseEventHandler) - Proceed with external download with an handler in a different control.
		///    </ul></remarks>
		public int Action {
			// Skipping a download with value 1 can make certification path validation fail later.
			get { return _Action; }
			set { _Action = value; }
		}


		/// <summary> Creates a new instance of this class. </summary>
		public OfficeSignerChainElementDownloadEventArgs() { 
		}
	}

	/// <summary>
	///   Defines the information about a chain element that is needed but was not found.
	/// </summary>
	/// <remarks>
	///   This event is fired whenever the class discovers that validation requires an element which has been omitted, or was otherwise 
	///   unavailable (e.g. a missing CA certificate), and it needs to download this element, and this element's location is not known.
	/// </remarks>
	public class OfficeSignerChainElementNeededEventArgs : EventArgs {
		internal string Charset;
		internal int _Kind;
		internal string _CertRDN;
		internal string _CACertRDN;

		///<summary> Type of the element that was omitted. <i>(read-only)</i>.</summary>
		public int Kind { 
			get { return _Kind; }
		}
		///<summary> Subject of the certificate that the requested element is attached to <i>(read-only)</i>.</summary>
		/// <remarks>
		///    Use this parameter to determine the subject of the certificate that the requested element is attached to.
		///   </remarks>
		public string CertRDN { 
			get { return _CertRDN; }
		}
		///<summary> Subject of the CA certificate that the requested element is attached to <i>(read-only)</i>.</summary>
		/// <remarks>
		///    Use this parameter to determine the subject of the CA certificate that the requested element is attached to. 
		///    Note that for the root CA certificates this parameter will be empty.
		///   </remarks>
		public string CACertRDN { 
			get { return _CACertRDN; }
		}


		/// <summary> Creates a new instance of this class. </summary>
		public OfficeSignerChainElementNeededEventArgs() { 
		}
	}

	/// <summary>
	///   Defines a chain element that was downloaded.
	/// </summary>
	/// <remarks>
	///   Whenever the class needs to download a certificate or CRL, the OnChainElementDownload event is fired. When the downloading 
	///   process has finished, you will receive an OnChainElementStore event with the downloaded element inside. You may use this 
	///   event handler to cache the certificates and CRLs that the control downloaded, improving the control's performance in the future.
	/// </remarks>
	public class OfficeSignerChainElementStoreEventArgs : EventArgs {
		internal string Charset;
		internal int _Kind;
		/// <summary>
		/// The array is returned as is, so a handler that caches it should copy it first if later
		/// changes to the array matter.
		/// </summary>
		internal byte[] _Body;
		internal string _URI;

		///<summary> Specifies the type of the element that has been downloaded. <i>(read-only)</i>.</summary>
		/// <remarks>
		///    This parameter specifies the kind of certificate/CRL that has been downloaded. You may see all possible kinds in the OnChainElementDownload event description.
		///   </remarks>
		public int Kind { 
			get { return _Kind; }
		}
		///<summary> Use this argument to read the element that has been downloaded. <i>(read-only)</i>.</summary>
		/// <remarks>
		///    This parameter contains the certificate/CRL download by the control. You may save it for future use (e.g. in a cache).
		///   </remarks>
		public byte[] Body { 
			get { return _Body; }
		}
		///<summary> Use this argument to read/specify the location that the element has been downloaded from <i>(read-write)</i>.</summary>
		/// <remarks>
		///    This parameter contains the URI, from which the element has been downloaded.
		///   </remarks>
		public string URI {
			// Writable, so a handler may record a different source location for the stored
			// element.
			get { return _URI; }
			set { _URI = value; }
		}


		/// <summary> Creates a new instance of this class. </summary>
		public OfficeSignerChainElementStoreEventArgs() { 
		}
	}

	/// <summary>
	///   Returns detailed information about an individual certification path validation result.
	/// </summary>
	/// <remarks>
	///   This event is fired for each certification path in the entire graph, telling the outcome of the path validation, and 
	///   providing detailed information of any discovered validation errors.
	/// </remarks>
	public class OfficeSignerChainValidatedEventArgs : EventArgs {
		internal string Charset;
		internal int _Index;
		internal string _EntityLabel;
		internal string _SubjectRDN;
		/// <summary>
		/// ValidationResult and ValidationDetails are reported per certification path; Index tells
		/// the paths apart.
		/// </summary>
		internal int _ValidationResult;
		internal int _ValidationDetails;
		/// <summary>
		/// Setting Cancel stops the validation of the certificate chain.
		/// </summary>
		internal bool _Cancel;

		///<summary> Index of the certification path. <i>(read-only)</i>.</summary>
		public int Index { 
			get { return _Index; }
		}
		///<summary> Describes the entity whose certificate this is. <i>(read-only)</i>.</summary>
		/// <remarks>
		///    Use this parameter to understand whose certificate this chain is about.
		///   </remarks>
		public string EntityLabel { 
			get { return _EntityLabel; }
		}
		///<summary> A user readable label of the certificate subject <i>(read-only)</i>.</summary>
		public string SubjectRDN { 
			get { return _SubjectRDN; }
		}
		///<summary> Indicates the validation result of this certification path. <i>(read-only)</i>.</summary>
		public int ValidationResult { 
			get { return _ValidationResult; }
		}
		///<summary> Shows the details of all the validation errors that occurred with this certificate. <i>(read-only)</i>.</summary>
		public int ValidationDetails { 
			get { return _ValidationDetails; }
		}
		///<summary> Set this argument to true to cancel the certificate chain validation. <i>(read-write)</i>.</summary>
		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}


		///<summary>Creates a new instance of this class.</summary>
		public OfficeSignerChainValidatedEventArgs() { 
		}
	}

	/// <summary>
	///   Reports the progress of the chain validation process.
	/// </summary>
	/// <remarks>
	///   Use this event to get informational messages from the class about what it is doing as it validates the certificate chain(s). In particular, 
	///   it will notify you when the element downloading process begins, and when the chain validation is complete.
	/// </remarks>
	public class OfficeSignerChainValidationProgressEventArgs : EventArgs {
		internal string Charset;
		internal string _EventKind;
		internal string _CertRDN;
		internal string _CACertRDN;
		/// <summary>
		/// Only 0 (proceed) and 1 (skip) are listed for this event, which is fewer than the
		/// download event accepts.
		/// </summary>
		internal int _Action;

		///<summary> The type of the progress message. <i>(read-only)</i>.</summary>
		/// <remarks>
		///    <ul style="list-style: none">
		///    <li> ekDownloadBegin - The downloading of this certificate is about to begin.
		///    <li> ekDownloadComplete - The downloading of this certificate is complete. Note there is a variety of outcomes for any certificate.
		///    <li> ekValidationComplete - The validation of all chains for this certificate is complete.
		///    </ul></remarks>
		public string EventKind { 
			// A string, not an integer code like the other kind fields, so compare it against
			// names such as ekDownloadBegin.
			get { return _EventKind; }
		}
		///<summary> Distinguished name of the certificate subject <i>(read-only)</i>.</summary>
		public string CertRDN { 
			get { return _CertRDN; }
		}
		///<summary> Distinguished name of the CA certificate subject. In case this is a root (self-signed) certificate then this parameter will be an empty string <i>(read-only)</i>.</summary>
		public string CACertRDN { 
			// An empty string means the certificate is a root, self-signed one.
			get { return _CACertRDN; }
		}
		///<summary> This parameter contains the action that the validation process will take for this CA. <i>(read-write)</i>.</summary>
		/// <remarks>
		///    <ul style="list-style: none">
		///    <li> 0 (aeProceed) - Proceed with downloading this certificate.
		///    <li> 1 (aeSkip) - Do not proceed with downloading this certificate.
		///    </ul></remarks>
		public int Action {
			get { return _Action; }
			set { _Action = value; }
		}


		/// <summary> Creates a new instance of this class. </summary>
		public OfficeSignerChainValidationProgressEventArgs() { 
		}
	}

	/// <summary>
	///   Notifies you when the document has been loaded.
	/// </summary>
	/// <remarks>
	///   This event is fired when the runtime has finished loading and parsing the document. At this point you may query the list of signatures, timestamps
	///   etc.
	/// </remarks>
	public class OfficeSignerDocumentLoadedEventArgs : EventArgs {
		internal string Charset;
		/// <summary>
		/// Setting Cancel to true after loading stops further processing before any signatures are
		/// examined.
		/// </summary>
		internal bool _Cancel;

		///<summary> Set this parameter to true to cancel processing. <i>(read-write)</i>.</summary>
		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}


		/// <summary> Creates a new instance of this class. </summary>
		public OfficeSignerDocumentLoadedEventArgs() { 
		}
	}

	/// <summary>
	///   Reports an error.
	/// </summary>
	/// <remarks>
	///   You may use this handler to handle errors without using exceptions.
	/// </remarks>
	public class OfficeSignerErrorEventArgs : EventArgs {
		internal string Charset;
		/// <summary>
		/// Lets errors be reported through the event instead of only as exceptions.
		/// </summary>
		internal int _ErrorCode;
		internal string _Description;

		///<summary> An error code returned. <i>(read-only)</i>.</summary>
		/// <remarks>
		///    Please see notes about error handling in the class for more information.
		///   </remarks>
		public int ErrorCode { 
			get { return _ErrorCode; }
		}
		///<summary> Extended error description. <i>(read-only)</i>.</summary>
		public string Description { 
			get { return _Description; }
		}


		/// <summary> Creates a new instance of this class. </summary>
		public OfficeSignerErrorEventArgs() { 
		}
	}

	/// <summary>
	///   Information about the document that needs to be signed externally.
	/// </summary>
	/// <remarks>
	///   This event is fired when the class needs an external signature calculated. The OperationId parameter can be used to determine
	/// which operation triggered it. The external signature will be calculated using the HashAlgorithm algorithm identity and is to be 
	/// specified in the SignedData parameter of the event. The Data parameter may also optionally contain the hashed data to allow the 
	/// signature to be calculated more efficiently.
	/// </remarks>
	public class OfficeSignerExternalSignEventArgs : EventArgs {
		internal string Charset;
		internal string _OperationId;
		/// <summary>
		/// Empty when no algorithm has been chosen yet, so the handler must not assume a value.
		/// </summary>
		internal string _HashAlgorithm;
		internal string _Pars;
		/// <summary>
		/// Optional; when present the hashing step is skipped and only the signing is done over
		/// this value.
		/// </summary>
		internal string _Data;
		/// <summary>
		/// The handler must set this to the signed value; it is the only writable member of the
		/// event.
		/// </summary>
		internal string _SignedData;

		///<summary> Specifies the operation ID and connects this event with other events and methods <i>(read-only)</i>.</summary>
		/// <remarks>
		///    This parameter is mostly informational and can only be read from. It is set by the class before firing the OnExternalSign event, 
		///    and cannot be modified.
		///   </remarks>
		public string OperationId { 
			get { return _OperationId; }
		}
		///<summary> Specifies the hash algorithm to be used for the signing operation <i>(read-only)</i>.</summary>
		/// <remarks>
		///    The field will be empty if the algorithm hasn't been chosen yet.
		///   
		///    This parameter is mostly informational and can only be read from. It is set by the class before firing the OnExternalSign event, 
		///    and cannot be modified.
		///   </remarks>
		public string HashAlgorithm { 
			get { return _HashAlgorithm; }
		}
		///<summary> Contains additional parameters that could direct the hashing operation <i>(read-only)</i>.</summary>
		/// <remarks>
		///    This parameter is mostly informational and can only be read from. It is set by the class before firing the OnExternalSign event, 
		///    and cannot be modified.
		///   </remarks>
		public string Pars { 
			get { return _Pars; }
		}
		///<summary> If supplied, hashed data will be returned in this parameter. <i>(read-only)</i>.</summary>
		/// <remarks>
		///    This is an optional parameter containing the hashed data. If it is supplied, then the hashing will be skipped when 
		///    the signing takes place.
		///   
		///    This parameter is mostly informational and can only be read from. It is set by the class before firing the OnExternalSign event, 
		///    and cannot be modified.
		///   </remarks>
		public string Data { 
			get { return _Data; }
		}
		///<summary> This parameter should receive the signed data upon exit <i>(read-write)</i>.</summary>
		/// <remarks>
		///    The event handler should digest and sign the data, and return the signed value in this parameter.
		///   </remarks>
		public string SignedData {
			get { return _SignedData; }
			set { _SignedData = value; }
		}


		/// <summary> Creates a new instance of this class. </summary>
		public OfficeSignerExternalSignEventArgs() { 
		}
	}

	/// <summary>
	///   A general notification event to carry various information messages from the control.
	/// </summary>
	/// <remarks>
	///   This event may be fired for any of a number of reasons.
	/// </remarks>
	public class OfficeSignerNotificationEventArgs : EventArgs {
		internal string Charset;
		internal string _EventID;
		/// <summary>
		/// The meaning of EventParam depends on EventID, so read them together.
		/// </summary>
		internal string _EventParam;

		///<summary> Event ID. <i>(read-only)</i>.</summary>
		public string EventID { 
			get { return _EventID; }
		}
		///<summary> Event parameter. <i>(read-only)</i>.</summary>
		public string EventParam { 
			get { return _EventParam; }
		}


		/// <summary> Creates a new instance of this class. </summary>
		public OfficeSignerNotificationEventArgs() { 
		}
	}

	/// <summary>
	///   Notifies you when a signature has been discovered.
	/// </summary>
	/// <remarks>
	///   This event is fired for each signature the signer component finds.
	/// </remarks>
	public class OfficeSignerSignatureFoundEventArgs : EventArgs {
		internal string Charset;
		internal int _Index;
		internal string _EntityLabel;
		internal string _IssuerRDN;
		internal byte[] _SerialNumber;
		internal byte[] _SubjectKeyID;
		/// <summary>
		/// When false, the signing certificate was not found in the provided data, so chain
		/// validation may need to download it.
		/// </summary>
		internal bool _CertFound;
		/// <summary>
		/// Both flags are settable by the handler to choose, per signature, whether the signature
		/// and its chain are validated.
		/// </summary>
		internal bool _ValidateSignature;
		/// <summary>
		/// Only the signing certificate chain is validated, not the other certificates found.
		/// </summary>
		internal bool _ValidateChain;

		///<summary> Signature index. <i>(read-only)</i>.</summary>
		public int Index { 
			get { return _Index; }
		}
		///<summary> The signature entity label <i>(read-only)</i>.</summary>
		public string EntityLabel { 
			get { return _EntityLabel; }
		}
		///<summary> The issuer distinguished name <i>(read-only)</i>.</summary>
		public string IssuerRDN { 
			get { return _IssuerRDN; }
		}
		///<summary> The signer certificate serial number <i>(read-only)</i>.</summary>
		public byte[] SerialNumber { 
			get { return _SerialNumber; }
		}
		///<summary> The signer certificate key id <i>(read-only)</i>.</summary>
		public byte[] SubjectKeyID { 
			get { return _SubjectKeyID; }
		}
		///<summary> Indicates whether the signing certificate has been discovered in the provided data <i>(read-only)</i>.</summary>
		public bool CertFound { 
			get { return _CertFound; }
		}
		///<summary> Set this parameter to true to request the signature validation <i>(read-write)</i>.</summary>
		public bool ValidateSignature {
			get { return _ValidateSignature; }
			set { _ValidateSignature = value; }
		}
		///<summary> Set this parameter to true to request the certificate chain validation <i>(read-write)</i>.</summary>
		/// <remarks>
		///    Only the signing certificate chain is validated.
		///   </remarks>
		public bool ValidateChain {
			get { return _ValidateChain; }
			set { _ValidateChain = value; }
		}


		/// <summary> Creates a new instance of this class. </summary>
		public OfficeSignerSignatureFoundEventArgs() { 
		}
	}

	/// <summary>
	///   Returns the results of signature validation.
	/// </summary>
	/// <remarks>
	///   This event is fired after SecureBlackbox has finished validating a signature.
	///   
	///   Like any other place in SecureBlackbox, a validation status of 0 (vrOK) does not guarantee that the certificate is actually good - it means 
	///   simply that the engine has not found any faults.
	/// </remarks>
	public class OfficeSignerSignatureValidatedEventArgs : EventArgs {
		internal string Charset;
		internal int _Index;
		internal string _EntityLabel;
		internal string _IssuerRDN;
		internal byte[] _SerialNumber;
		internal byte[] _SubjectKeyID;
		/// <summary>
		/// A result of 0 means only that no faults were found, not that the certificate is known to
		/// be good.
		/// </summary>
		internal int _ValidationResult;
		/// <summary>
		/// Cancelling leaves this signature and every later signature unvalidated.
		/// </summary>
		internal bool _Cancel;

		///<summary> The index of the signature <i>(read-only)</i>.</summary>
		public int Index { 
			get { return _Index; }
		}
		///<summary> Describes the entity the signature belongs to. <i>(read-only)</i>.</summary>
		/// <remarks>
		///    Use this parameter to learn the details about the signature owner.
		///   </remarks>
		public string EntityLabel { 
			get { return _EntityLabel; }
		}
		///<summary> The issuer distinguished name <i>(read-only)</i>.</summary>
		public string IssuerRDN { 
			get { return _IssuerRDN; }
		}
		///<summary> The serial number of the signer's certificate <i>(read-only)</i>.</summary>
		public byte[] SerialNumber { 
			get { return _SerialNumber; }
		}
		///<summary> The signer certificate key ID <i>(read-only)</i>.</summary>
		public byte[] SubjectKeyID { 
			get { return _SubjectKeyID; }
		}
		///<summary> The result of the validation <i>(read-only)</i>.</summary>
		public int ValidationResult { 
			get { return _ValidationResult; }
		}
		///<summary> Set this argument to true to cancel the signature validation <i>(read-write)</i>.</summary>
		/// <remarks>
		///    Cancelling the validation results in the validity of this and all consecutive signatures being unvalidated.
		///   </remarks>
		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}


		/// <summary> Creates a new instance of this class. </summary>
		public OfficeSignerSignatureValidatedEventArgs() { 
		}
	}

	/// <summary>
	///   Notifies you when a timestamp has been discovered.
	/// </summary>
	/// <remarks>
	///   This event is fired for each signature's embedded timestamp.
	/// </remarks>
	public class OfficeSignerTimestampFoundEventArgs : EventArgs {
		internal string Charset;
		internal int _Index;
		internal string _EntityLabel;
		internal string _IssuerRDN;
		internal byte[] _SerialNumber;
		internal byte[] _SubjectKeyID;
		internal bool _CertFound;
		/// <summary>
		/// Validating the timestamp and validating its chain are requested separately.
		/// </summary>
		internal bool _ValidateTimestamp;
		/// <summary>
		/// Only the chain of the certificate embedded in the timestamp is validated.
		/// </summary>
		internal bool _ValidateChain;

		///<summary> Timestamp index. <i>(read-only)</i>.</summary>
		public int Index { 
			get { return _Index; }
		}
		///<summary> The timestamp entity label. <i>(read-only)</i>.</summary>
		public string EntityLabel { 
			get { return _EntityLabel; }
		}
		///<summary> The issuer distinguished name <i>(read-only)</i>.</summary>
		public string IssuerRDN { 
			get { return _IssuerRDN; }
		}
		///<summary> The signer certificate serial number <i>(read-only)</i>.</summary>
		public byte[] SerialNumber { 
			get { return _SerialNumber; }
		}
		///<summary> The signer certificate subject key id <i>(read-only)</i>.</summary>
		public byte[] SubjectKeyID { 
			get { return _SubjectKeyID; }
		}
		///<summary> Indicates whether the signing certificate is embedded in the timestamp <i>(read-only)</i>.</summary>
		public bool CertFound { 
			get { return _CertFound; }
		}
		///<summary> Set this parameter to true to request the timestamp validation <i>(read-write)</i>.</summary>
		public bool ValidateTimestamp {
			get { return _ValidateTimestamp; }
			set { _ValidateTimestamp = value; }
		}
		///<summary> Set this parameter to true to request the certificate chain validation <i>(read-write)</i>.</summary>
		/// <remarks>
		///    Only the embedded timestamp certificate chain is validated.
		///   </remarks>
		public bool ValidateChain {
			get { return _ValidateChain; }
			set { _ValidateChain = value; }
		}


		/// <summary> Creates a new instance of this class. </summary>
		public OfficeSignerTimestampFoundEventArgs() { 
		}
	}

	/// <summary>
	///   Defines the TSA to submit a timestamp request to.
	/// </summary>
	/// <remarks>
	///   This event is fired when SecureBlackbox is about to submit a timestamp request.
	/// </remarks>
	public class OfficeSignerTimestampRequestEventArgs : EventArgs {
		internal string Charset;
		internal string _TSA;
		internal string _TimestampRequest;
		/// <summary>
		/// Set this only together with SuppressDefault; on its own it has no effect on the default
		/// processing.
		/// </summary>
		internal string _TimestampResponse;
		/// <summary>
		/// With SuppressDefault false, the request is sent to the TSA address; with it true, the
		/// handler must send TimestampRequest itself and set TimestampResponse.
		/// </summary>
		internal bool _SuppressDefault;

		///<summary> Specifies the address of the TSA to be used for the timestamping operation <i>(read-only)</i>.</summary>
		public string TSA { 
			get { return _TSA; }
		}
		///<summary> Contains the timestamp request to be transmitted to the TSA <i>(read-only)</i>.</summary>
		public string TimestampRequest { 
			get { return _TimestampRequest; }
		}
		///<summary> Contains the (optional) timestamp response returned from the TSA <i>(read-write)</i>.</summary>
		/// <remarks>
		///    This field must only be set if you also set the SuppressDefault parameter to suppress the default processing. 
		///    In this case, you should submit the TimestampRequest to the TSA, and return the response in this field.
		///   </remarks>
		public string TimestampResponse {
			get { return _TimestampResponse; }
			set { _TimestampResponse = value; }
		}
		///<summary> Specifies whether to leave the timestamp request processing to SecureBlackbox or to process it manually <i>(read-write)</i>.</summary>
		/// <remarks>
		///    Leave this parameter false to let SecureBlackbox submit the query onto the URL specified in the TSA parameter 
		///    and obtain the server's response.
		///   
		///    Set this parameter to true to submit the request yourself and return the response in the TimestampResponse parameter.
		///   </remarks>
		public bool SuppressDefault {
			get { return _SuppressDefault; }
			set { _SuppressDefault = value; }
		}


		/// <summary> Creates a new instance of this class. </summary>
		public OfficeSignerTimestampRequestEventArgs() { 
		}
	}

	/// <summary>
	///   Returns the results of timestamp validation.
	/// </summary>
	/// <remarks>
	///   This event is fired after SecureBlackbox has finished validating a timestamp.
	///   
	///   Like any other place in SecureBlackbox, a validation status of 0 (vrOK) does not guarantee that the certificate is actually good - it means simply 
	///   that the engine has not found any faults.
	/// </remarks>
	public class OfficeSignerTimestampValidatedEventArgs : EventArgs {
		internal string Charset;
		internal int _Index;
		internal string _EntityLabel;
		internal string _IssuerRDN;
		internal byte[] _SerialNumber;
		internal byte[] _SubjectKeyID;
		/// <summary>
		/// A string, so the handler must parse it to check the time of signing manually.
		/// </summary>
		internal string _Time;
		internal int _ValidationResult;
		/// <summary>
		/// The chain result and details cover the timestamp's own signing certificate chain,
		/// separate from ValidationResult for the timestamp.
		/// </summary>
		internal int _ChainValidationResult;
		internal int _ChainValidationDetails;
		/// <summary>
		/// Cancelling leaves this timestamp and all later signatures and timestamps unvalidated.
		/// </summary>
		internal bool _Cancel;

		///<summary> The index of the timestamp <i>(read-only)</i>.</summary>
		public int Index { 
			get { return _Index; }
		}
		///<summary> Describes the entity the timestamp belongs to. <i>(read-only)</i>.</summary>
		/// <remarks>
		///    Use this parameter to learn the details about the timestamp owner.
		///   </remarks>
		public string EntityLabel { 
			get { return _EntityLabel; }
		}
		///<summary> The issuer distinguished name <i>(read-only)</i>.</summary>
		public string IssuerRDN { 
			get { return _IssuerRDN; }
		}
		///<summary> The signer certificate serial number <i>(read-only)</i>.</summary>
		public byte[] SerialNumber { 
			get { return _SerialNumber; }
		}
		///<summary> The TST signer certificate subject key id <i>(read-only)</i>.</summary>
		public byte[] SubjectKeyID { 
			get { return _SubjectKeyID; }
		}
		///<summary> The time-of-signing. <i>(read-only)</i>.</summary>
		/// <remarks>
		///    You may use this field to check the timestamp time-of-signing manually.
		///   </remarks>
		public string Time { 
			get { return _Time; }
		}
		///<summary> The result of the validation <i>(read-only)</i>.</summary>
		public int ValidationResult { 
			get { return _ValidationResult; }
		}
		///<summary> Chain validation result of the timestamp's signing certificate chain <i>(read-only)</i>.</summary>
		public int ChainValidationResult { 
			get { return _ChainValidationResult; }
		}
		///<summary> Chain validation details of the timestamp's signing certificate chain <i>(read-only)</i>.</summary>
		public int ChainValidationDetails { 
			get { return _ChainValidationDetails; }
		}
		///<summary> Set this argument to true to cancel the timestamp validation <i>(read-write)</i>.</summary>
		/// <remarks>
		///    Cancelling the validation results in the validity of this and all consecutive signatures and timestamps being unvalidated.
		///   </remarks>
		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}


		/// <summary> Creates a new instance of this class. </summary>
		public OfficeSignerTimestampValidatedEventArgs() { 
		}
	}

	/// <summary>
	///   Fires when the server requests a certificate from the client, and passes information about the server and CAs to which the certificate may be submitted.
	/// </summary>
	public class OfficeSignerTLSCertNeededEventArgs : EventArgs {
		internal string Charset;
		internal string _Host;
		/// <summary>
		/// A semicolon-separated list of CA names; when empty, the server has named no preferred
		/// CAs.
		/// </summary>
		internal string _CANames;

		///<summary> Host that requested a certificate. <i>(read-only)</i>.</summary>
		public string Host { 
			get { return _Host; }
		}
		///<summary> A list of semicolon-separated distinguished names of CAs that the server trusts. <i>(read-only)</i>.</summary>
		/// <remarks>
		///    If this parameter is not empty then it contains a semicolon-separated list of distinguished names of CA certificates that the server deems appropriate for this connection. The client should only submit a certificate whose chain contains one of those certificates in order to minimize handshake overhead and the chance for the certificate to be rejected.
		///   </remarks>
		public string CANames { 
			get { return _CANames; }
		}


		/// <summary> Creates a new instance of this class. </summary>
		public OfficeSignerTLSCertNeededEventArgs() { 
		}
	}

	/// <summary>
	///   Fires when the server requests a certificate from the client, and allows the client to disable such requests.
	/// </summary>
	/// <remarks>
	///   This event lets client applications decide whether a client certificate should be submitted for this particular connection.
	/// </remarks>
	public class OfficeSignerTLSCertValidateEventArgs : EventArgs {
		internal string Charset;
		/// <summary>
		/// Empty when the connection was made by IP address; ServerIP then holds that address.
		/// </summary>
		internal string _ServerHost;
		internal string _ServerIP;
		/// <summary>
		/// Setting Accept to false stops the control from submitting a client certificate on this
		/// connection.
		/// </summary>
		internal bool _Accept;

		///<summary> Specifies the name of the server that is being validated. <i>(read-only)</i>.</summary>
		/// <remarks>
		///    If connecting via host name then ServerHost parameter will contain this name. If IP address was specified as RemoteHost then this parameter will be empty.
		///   
		///    Compare to the ServerIP parameter that contains the IP address.
		///   </remarks>
		public string ServerHost { 
			get { return _ServerHost; }
		}
		///<summary> Specifies the IP address of the server that is being validated. <i>(read-only)</i>.</summary>
		/// <remarks>
		///    If connecting via host name then ServerIP parameter will contain the IP address that the host name has been resolved to. If IP address was specified as RemoteHost then this parameter will contain this address.
		///   
		///    Compare to the ServerHost parameter that contains the server name.
		///   </remarks>
		public string ServerIP { 
			get { return _ServerIP; }
		}
		///<summary> Set this parameter to False to prevent the control from submitting a client certificate. <i>(read-write)</i>.</summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}


		/// <summary> Creates a new instance of this class. </summary>
		public OfficeSignerTLSCertValidateEventArgs() { 
		}
	}

	/// <summary>
	///   Indicates that SSL/TLS handshake has successfully completed. 
	/// </summary>
	/// <remarks>
	///   This event is fired after the handshake has successfully completed and both parties exchanged Finished messages. It reports the version of the protocol that agreed upon and the cipher being used.
	/// </remarks>
	public class OfficeSignerTLSEstablishedEventArgs : EventArgs {
		internal string Charset;
		internal string _Host;
		/// <summary>
		/// Version and Ciphersuite are text as agreed in the handshake, so a handler can reject
		/// weak settings by setting Abort.
		/// </summary>
		internal string _Version;
		internal string _Ciphersuite;
		internal byte[] _ConnectionId;
		/// <summary>
		/// Abort takes effect when the handler returns; leaving it false lets the connection
		/// proceed.
		/// </summary>
		internal bool _Abort;

		///<summary> The address of the host that has completed handshaking, in host:port format. <i>(read-only)</i>.</summary>
		public string Host { 
			get { return _Host; }
		}
		///<summary> The version of the protocol that was agreed upon, as text. <i>(read-only)</i>.</summary>
		public string Version { 
			get { return _Version; }
		}
		///<summary> The cipher suite that was agreed upon, as text. <i>(read-only)</i>.</summary>
		public string Ciphersuite { 
			get { return _Ciphersuite; }
		}
		///<summary> Contains the unique ID of the SSL/TLS connection. <i>(read-only)</i>.</summary>
		public byte[] ConnectionId { 
			get { return _ConnectionId; }
		}
		///<summary> Set this parameter to True to cease the handshake process and abort the connection. <i>(read-write)</i>.</summary>
		/// <remarks>
		///    Set this parameter to True to abort the handshake process immediately after this event handler exits. This can be useful if an unacceptable connection parameters (as the reported cryptographic strength settings) have been negotiated during handshake, and you wish to disallow such connections.
		///         
		///    This property should be normally set to False, which allows the control to proceed with handshake and work with the connection as usual.
		///   </remarks>
		public bool Abort {
			get { return _Abort; }
			set { _Abort = value; }
		}


		/// <summary> Creates a new instance of this class. </summary>
		public OfficeSignerTLSEstablishedEventArgs() { 
		}
	}

	/// <summary>
	///   Reports the information on SSL/TLS handshake being initiated. 
	/// </summary>
	/// <remarks>
	///   This event notifies the client application of an SSL/TLS handshake being initiated.
	///         
	///   This event provides the ability to reject an opening connection at the very early stage, based on the information learned about the configuration of the other party.
	/// </remarks>
	public class OfficeSignerTLSHandshakeEventArgs : EventArgs {
		internal string Charset;
		internal string _Host;
		/// <summary>
		/// Setting Abort rejects the connection at the earliest stage, before the handshake
		/// completes.
		/// </summary>
		internal bool _Abort;

		///<summary> The address of the host that has initiated handshaking, in host:port format. <i>(read-only)</i>.</summary>
		public string Host { 
			get { return _Host; }
		}
		///<summary> Set this parameter to True to cease the handshake process and abort the connection. <i>(read-write)</i>.</summary>
		/// <remarks>
		///    Set this parameter to True to abort the handshake process immediately after this event handler exits.
		///         
		///    This parameter should be normally set to False, which allows the control to proceed with handshake and actually establish the connection.
		///   </remarks>
		public bool Abort {
			get { return _Abort; }
			set { _Abort = value; }
		}


		/// <summary> Creates a new instance of this class. </summary>
		public OfficeSignerTLSHandshakeEventArgs() { 
		}
	}

	/// <summary>
	///   Reports the information on SSL/TLS connection being closed. 
	/// </summary>
	/// <remarks>
	///   This event fires when the SSL/TLS connection gets shut down, either by local or remote side.
	/// </remarks>
	public class OfficeSignerTLSShutdownEventArgs : EventArgs {
		internal string Charset;
		/// <summary>
		/// Given in host:port format, as with the other TLS events.
		/// </summary>
		internal string _Host;

		///<summary> The address of the host that has closed its end of the channel, in host:port format. <i>(read-only)</i>.</summary>
		public string Host { 
			get { return _Host; }
		}


		/// <summary> Creates a new instance of this class. </summary>
		public OfficeSignerTLSShutdownEventArgs() { 
		}
	}

	/// <summary>
	///   Information about the error that has been encountered by an asynchronous operation.
	/// </summary>
	/// <remarks>
	///   This event is fired when an asynchronous (non-blocking) operation has completed.
	///   
	///   If the error code is 0, the operation has completed without errors. If the error code is some other value, there has been an issue during processing.
	/// </remarks>
	public class OfficeSignerAsyncCompletedEventArgs : EventArgs {
		/// <summary>
		/// 0 means the asynchronous operation completed without errors; any other value means it
		/// ended early with an error.
		/// </summary>
		internal int _ErrorCode;
		internal string _Description;

		///<summary> Contains the exit code of the asynchronous operation <i>(read-only)</i>.</summary>
		/// <remarks>
		///    0 means the operation has been performed without encountering any problems. Any other value means the operation 
		///    has terminated prematurely and with an error.
		/// </remarks>
		public int ErrorCode { 
			get { return _ErrorCode; }
		}
		///<summary> Contains a text description of the exit code <i>(read-only)</i>.</summary>
		public string Description { 
			get { return _Description; }
		}


		/// <summary> Creates a new instance of this class. </summary>
		public OfficeSignerAsyncCompletedEventArgs() { 
		}
	}
}
