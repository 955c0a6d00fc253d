using System;
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// A notification that a custom interception is needed for certain control operations (e.g. request a new certificate from a remote keystore).
	/// </summary>
	/// <remarks>This event is called to inform the application that a control operation needs to be intercepted. This event allows for developers to invoke custom screens and procedures obtaining and populating the necessary objects from external sources and environments, which may not be directly accessible by the custom service.</remarks>
	public class XAdESSignerSupercoreInterceptEventArgs : EventArgs {
		/// <summary>
		/// These fields are internal so that the component can fill them in, while the host gets
		/// read-only access through the properties.
		/// </summary>
		internal int _opId;
		/// <summary>
		/// Code of the operation.
		/// </summary>
		public int OpId { get { return _opId; } }
		internal string _id;
		/// <summary>
		/// Identifier for the action required (e.g. &quot;get-signing-key&quot;, &quot;get-key-by-id&quot;, or &quot;request-user-data&quot;).
		/// </summary>
		public string Id { get { return _id; } }
		internal object _obj;
		/// <summary>
		/// Action-specific object; this varies with the value of the &lt;i&gt;Id&lt;/i&gt; property. It could be, for example, a &lt;i&gt;CElSSLClient&lt;/i&gt; instance in case of a connection to an external SmartCard.
		/// </summary>
		public object Obj { get { return _obj; } }
		/// <summary>
		/// Charset is the only member here with a public setter. The other values are read-only for
		/// the handler.
		/// </summary>
		internal string _charset;
		/// <summary>
		/// Dummy string property, used for working with non-unicode charsets in Unicode clients.
		/// </summary>
		/// <remarks>As the client application is running within a Unicode environment, all string parameters are specified as wide strings (Unicode/UTF-16). This parameter specifies the character set used for string parameters, and can be used to workaround environments that use different conventions.</remarks>
		public string Charset { get { return _charset; } set { _charset = value; } }
	}
	/// <summary>
	/// A notification about an event from the built-in chain validation engine that is being used internally.
	/// </summary>
	/// <remarks>This event is fired when the XAdESSigner component is downloading the certificate chain from an online source. See CertStorages property for a complete description of the possible values for the Location parameter. Within this event, the end-user can choose whether to accept or reject the request by setting CERT_DOWNLOAD_ACTION_ACCEPT or CERT_DOWNLOAD_ACTION_REJECT to the Action parameter respectively, or to store the unprocessed SignedData given by the online repository by specifying CERT_DOWNLOAD_ACTION_STORE_RAW value.</remarks>
	public class XAdESSignerChainElementDownloadEventArgs : EventArgs {
		/// <summary>
		/// In the classes that follow, Charset is an internal field with no public accessor, so the
		/// host cannot read or set it.
		/// </summary>
		internal string Charset;
		internal string _CertRDN;
		internal string _CACertRDN;
		internal int _Kind;
		/// <summary>
		/// Kind of operation requested (e.g. cert-by-uri or crl-by-dp).
		/// </summary>
		public int Kind { get { return _Kind; } }
		/// <summary>
		/// Information about subject of the certificate being built, if the certificate is required.
		/// </summary>
		public string CertRDN {
			get {return _CertRDN;}
		}
		/// <summary>
		/// Information about the issuer (CA) of the certificate being built, if the certificate is required.
		/// </summary>
		public string CACertRDN {
			get {return _CACertRDN;}
		}
		/// <summary>
		/// Location is filled in by the component and is read-only for the handler.
		/// </summary>
		internal string _Location;
		public string Location { get { return _Location; } }
		/// <summary>
		/// A handler's choice is returned through this settable value. An unrecognised value is
		/// treated as a rejection.
		/// </summary>
		internal int _Action;
		/// <summary>
		/// The value that was returned from CertDownloadAttempt.
		/// </summary>
		/// <remarks>The component may proceed in various ways depending on this value, according to the following rules:  
		/// 1) If this parameter is equal to CERT_DOWNLOAD_ACTION_ACCEPT, the component will proceed with actual HTTP/LDAP download request, and will fire appropriate events on completion.  
		/// 2) If this parameter is equal to CERT_DOWNLOAD_ACTION_STORE_RAW, the component will proceed with the HTTP/LDAP request, and will then fire a CertStore event, or CRLStore event in case of a CRL download. The unprocessed content will be returned with the event.  
		/// 3) In all other cases (the parameter is equal to CERT_DOWNLOAD_ACTION_REJECT or an unrecognized value), the component won&apos;t download the requested object, and will proceed with next available source (if any). This could lead to SCD_UNKNOWN_CERTIFICATE fault.</remarks>
		public int Action {
			get {return _Action;}
			set {_Action = value;}
		}
	}
	/// <summary>
	/// A notification about a certificate from the chain that could not be found offline.
	/// </summary>
	/// <remarks>This event is fired when the XAdESSigner component cannot find an element of the certificate chain offline.</remarks>
	public class XAdESSignerChainElementNeededEventArgs : EventArgs {
		internal string Charset;
		internal string _CertRDN;
		internal string _CACertRDN;
		internal int _Kind;
		/// <summary>
		/// Kind of the needed object (e.g. &quot;cert-by-uri&quot; or &quot;crl-by-dp&quot;.).
		/// </summary>
		public int Kind { get { return _Kind; } }
		/// <summary>
		/// Information about subject of the certificate being built, if the certificate is required.
		/// </summary>
		public string CertRDN {
			get {return _CertRDN;}
		}
		/// <summary>
		/// Information about the issuer (CA) of the certificate being built, if the certificate is required.
		/// </summary>
		public string CACertRDN {
			get {return _CACertRDN;}
		}
	}
	/// <summary>
	/// A notification that a downloaded certificate or CRL requires to be stored.
	/// </summary>
	/// <remarks>This event is fired when the XAdESSigner component has successfully downloaded the certificate or CRL from an online source, which is indicated by the Location. If the client application is not using an internal storage (see SmartCard for a description of how internal storages work), it is required to store the certificate with the attached &lt;i&gt;URI&lt;/i&gt; (otherwise if the certificate is needed again, the component would have to download it again). On the other hand, if the client application is using the internal storage, the component will store the certificate automatically if the process succeeds, and will fire this event only for informational purposes.</remarks>
	public class XAdESSignerChainElementStoreEventArgs : EventArgs {
		internal string Charset;
		internal int _Kind;
		/// <summary>
		/// Kind of the needed object (e.g. &quot;cert-by-uri&quot; or &quot;crl-by-dp&quot;.).
		/// </summary>
		public int Kind { get { return _Kind; } }
		internal byte[] _Body;
		/// <summary>
		/// Downloaded cert or CRL.
		/// </summary>
		public byte[] Body {
			get { return _Body; }
		}
		/// <summary>
		/// URI has a setter so that the handler can supply or replace the key under which the body
		/// is stored.
		/// </summary>
		internal string _URI;
		public string URI {
			get {
				return _URI;
			}
			set {
				_URI = value;
				
			}
		}
	}
	/// <summary>
	/// A notification that a certificate has been validated the last by the component.
	/// </summary>
	/// <remarks>This event can be called after any of the validation methods, regardless of whether the signature successfully passed all verifications. The Index parameter designates the index of the certificate within the chain; validation order begins from the leaf certificate and continues towards the root CA. The SubjectRDN parameter is assigned the RDN of the certificate&apos;s signer (i.e. the subject as per RFC4514) in string form.</remarks>
	public class XAdESSignerChainValidatedEventArgs : EventArgs {
		internal string Charset;
		internal int _Index;
		/// <summary>
		/// The zero-based index of the certificate that is being validated.
		/// </summary>
		public int Index { get { return _Index; } }
		internal string _EntityLabel;
		/// <summary>
		/// A human-readable identifier of the certificate subject.
		/// </summary>
		public string EntityLabel { get { return _EntityLabel; } }
		internal string _SubjectRDN;
		/// <summary>
		/// Subject name (RDN) of the certificate.
		/// </summary>
		public string SubjectRDN { get { return _SubjectRDN; } }
		internal int _ValidationResult;
		/// <summary>
		/// Certificate validity flags (e.g. whether it is expired or revoked).
		/// </summary>
		public int ValidationResult { get { return _ValidationResult; } }
		internal int _ValidationDetails;
		/// <summary>
		/// More detailed certificate validity flags, future extensions to ValidationResult.
		/// </summary>
		public int ValidationDetails { get { return _ValidationDetails; } }
		/// <summary>
		/// This value can be written back, but the documentation says it is currently ignored.
		/// </summary>
		internal bool _Cancel;
		/// <summary>
		/// This parameter is not in use in the current version of the component.
		/// </summary>
		public bool Cancel {
			get {return _Cancel;}
			set {_Cancel = value;}
		}
	}
	/// <summary>
	/// A notification about the actions undertaken by the component in the process of building a certificate chain.
	/// </summary>
	/// <remarks>This event is fired from within the &lt;A href=&quot;Overview.html#Signability&quot;&gt;chain checking stage&lt;/A&gt; of the &lt;A href=&quot;Overview.html#Architecture&quot;&gt;signature validation workflow&lt;/A&gt;. The certificate chain building process is normally fast and unintrusive,however due to the abundance of the possible checks and rules the actual process could take some time (due to slow connection to online repositories and OCSP responders) and may be difficult to debug if the validation process is unsuccessful. To monitor the progress of the component, you can track the ChainValidationProgress notifications. They will also contain detailed information about each step of executed and processed during the chain building stage. See CertStorages property for a complete description of the possible values for the Action parameter.</remarks>
	public class XAdESSignerChainValidationProgressEventArgs : EventArgs {
		internal string Charset;
		internal string _EventKind;
		/// <summary>
		/// Type of the event that occurred (e.g. &quot;cert-by-uri&quot; or &quot;crl-by-dp&quot;.).
		/// </summary>
		public string EventKind { get { return _EventKind; } }
		internal string _CertRDN;
		/// <summary>
		/// Subject of the certificate being checked.
		/// </summary>
		public string CertRDN { get { return _CertRDN; } }
		internal string _CACertRDN;
		/// <summary>
		/// Issuer of the certificate being checked.
		/// </summary>
		public string CACertRDN { get { return _CACertRDN; } }
		/// <summary>
		/// The handler's decision is returned through the writable Action.
		/// </summary>
		internal int _Action;
		/// <summary>
		/// The value that was returned from ChainValidationAttempt.
		/// </summary>
		public int Action {
			get {return _Action;}
			set {_Action = value;}
		}
	}
	/// <summary>
	/// A notification that a new document is being loaded by the service.
	/// </summary>
	/// <remarks>This event is called when a new document is being loaded. The application can cancel the operation by setting the Cancel parameter to &lt;i&gt;TRUE&lt;/i&gt;.</remarks>
	public class XAdESSignerDocumentLoadedEventArgs : EventArgs {
		internal string Charset;
		/// <summary>
		/// The handler sets this to true to abort loading the document.
		/// </summary>
		internal bool _Cancel;
		/// <summary>
		/// A flag indicating whether the processing for this document shoule be aborted.
		/// </summary>
		public bool Cancel {
			get {return _Cancel;}
			set {_Cancel = value;}
		}
	}
	/// <summary>
	/// Information about errors during signature or timestamp validation.
	/// </summary>
	/// <remarks>The component uses this event for diagnostic purposes. Please be aware that some critical errors might not be bound to any specific signature/timestamp; in this case the Index parameter will be equal to -1. Note also that even if the return values of ValidateSignature or ValidateTimestamp suggests that the operation went fine, there could still be errors in the ErrorStatus parameter - this effect is explained in the &lt;A href=&quot;Overview.html#Details&quot;&gt;validation details&lt;/A&gt; section. Generally, a warning message is less critical than an error.</remarks>
	public class XAdESSignerErrorEventArgs : EventArgs {
		internal string Charset;
		internal int _ErrorCode;
		/// <summary>
		/// Error code.
		/// </summary>
		public int ErrorCode { get { return _ErrorCode; } }
		internal string _Description;
		/// <summary>
		/// Human-readable description of the error.
		/// </summary>
		public string Description { get { return _Description; } }
	}
	/// <summary>
	/// Requests an external service or application to produce a signature.
	/// </summary>
	/// <remarks>This event is fired from within the ExtSignatureCount property set method, or an individual &lt;i&gt;ExtSignature&lt;/i&gt; property set method.
	/// These methods are called during the service operation (almost any method, not limited to signature-related methods), when the service wants to assemble a signed blob from detached signature value(s).
	/// In this event handler, the application should take the parameters from the event arguments, pass them to an external component, application or remote service, and acquire a PKCS#7 SignedData object from
	/// it. Then, the PKCS#7 blob should be passed to the service in the SignedData argument. The component wil then extract the raw signature value from the given blob and incorporate it into the signed document as necessary.
	/// This approach allows integration of the service with various HSMs, remote Signing Services and other systems while keeping the hash-signing logic inside the external system. It also adds certain modularity
	/// to the signing application, because the latter does not have to know about the exact type and configuration of the HSM (i.e. PIN to use). The only thing it needs to know is the agreed protocol
	/// for talking to the external application.</remarks>
	public class XAdESSignerExternalSignEventArgs : EventArgs {
		internal string Charset;
		internal string _OperationId;
		/// <summary>
		/// External operation ID.
		/// </summary>
		public string OperationId { get { return _OperationId; } }
		internal string _HashAlgorithm;
		/// <summary>
		/// The hash algorithm to use during data hashing.
		/// </summary>
		public string HashAlgorithm { get { return _HashAlgorithm; } }
		internal string _Pars;
		/// <summary>
		/// Custom processing parameters that need to go forth and back.
		/// </summary>
		public string Pars { get { return _Pars; } }
		internal string _Data;
		/// <summary>
		/// The document or hash value to sign.
		/// </summary>
		public string Data { get { return _Data; } }
		/// <summary>
		/// The handler must assign the PKCS#7 blob here. The other members of this class are inputs
		/// only.
		/// </summary>
		internal string _SignedData;
		/// <summary>
		/// PKCS#7 blob holding the external signature value.
		/// </summary>
		public string SignedData {
			get {return _SignedData;}
			set {_SignedData = value;}
		}
	}
	/// <summary>
	/// Provides access to the elements of a signed document as it is being processed by the service.
	/// </summary>
	/// <remarks>
	/// This event allows the application to take control over the formatting of individual document elements during
	/// the signing procedure. The application can insert custom whitespace into the markup tag (e.g. to enable pretty-printing of the document).
	/// </remarks>
	public class XAdESSignerFormatElementEventArgs : EventArgs {
		internal string Charset;
		/// <summary>
		/// The whitespace values can be written. The component reads them back after the handler
		/// returns.
		/// </summary>
		internal string _StartTagWhitespace;
		/// <summary>
		/// The whitespace added to the document before the start tag, if any.
		/// </summary>
		public string StartTagWhitespace {
			get {
				return _StartTagWhitespace;
			}
			set {
				_StartTagWhitespace = value;
				
			}
		}
		internal string _EndTagWhitespace;
		/// <summary>
		/// The whitespace added to the document before the close tag, if any.
		/// </summary>
		public string EndTagWhitespace {
			get {
				return _EndTagWhitespace;
			}
			set {
				_EndTagWhitespace = value;
				
			}
		}
		internal int _Level;
		/// <summary>
		/// The depth of the element within the hierarchy of nested XML elements. Document root element has a depth of 0.
		/// </summary>
		public int Level { get { return _Level; } }
		internal string _Path;
		/// <summary>
		/// A string value containing an XPath-like expression holding the path to the currently processed element. Array counting starts from zero basis. For example, the root element of a typical XMLDSig signed document has a path of /Signature with depth of 0.
		/// </summary>
		public string Path { get { return _Path; } }
		internal bool _HasChildElements;
		/// <summary>
		/// Set by the component to indicate whether the element being processed is a leaf element.
		/// </summary>
		/// <remarks>This parameter is not used in the current version of the component.</remarks>
		public bool HasChildElements { get { return _HasChildElements; } }
	}
	/// <summary>
	/// Provides access to the text fragments during the formatting and signing process.
	/// </summary>
	public class XAdESSignerFormatTextEventArgs : EventArgs {
		internal string Charset;
		/// <summary>
		/// The component reads the handler's edited Text back into the output document.
		/// </summary>
		internal string _Text;
		/// <summary>
		/// The text contained in the document in form of a UTF-16/Unicode string.
		/// </summary>
		/// <remarks>If you modify the Text parameter within this event handler, the modified value will appear in the output document.</remarks>
		public string Text {
			get {
				return _Text;
			}
			set {
				_Text = value;
				
			}
		}
		internal int _TextType;
		/// <summary>
		/// A value denoting type of the text being shown.
		/// </summary>
		public int TextType { get { return _TextType; } }
		internal int _Level;
		/// <summary>
		/// The depth of the element within the hierarchy of nested XML elements.
		/// </summary>
		public int Level { get { return _Level; } }
		internal string _Path;
		/// <summary>
		/// A string value containing an XPath-like expression holding the path to the element containing the text node being processed.
		/// </summary>
		public string Path { get { return _Path; } }
	}
	/// <summary>
	/// Notifications that do not fit into the rigid event hierarchy of the component.
	/// </summary>
	/// <remarks>This event is reserved for interception purposes and may be amended with new event IDs later.
	/// EventID is an identifier of the notification; EventParam contains additional data for the notification, as required by certain values of EventID.</remarks>
	public class XAdESSignerNotificationEventArgs : EventArgs {
		internal string Charset;
		internal string _EventID;
		/// <summary>
		/// Notification type identifier.
		/// </summary>
		public string EventID { get { return _EventID; } }
		internal string _EventParam;
		/// <summary>
		/// Additional data related to the notification.
		/// </summary>
		public string EventParam { get { return _EventParam; } }
	}
	/// <summary>
	/// A notification that a XMLDSig reference has been validated the last by the component.
	/// </summary>
	/// <remarks>This event can be called after any of the validation methods, regardless of whether the reference successfully passed all verifications. The ReferenceIndex parameter designates the index of the XMLDSig reference within the XAdES/XMLDSig signature, that triggered the event; reference order depends on the order of &lt;Reference&gt; XML elements within &lt;SignedInfo&gt; XML element of the signature.</remarks>
	public class XAdESSignerReferenceValidatedEventArgs : EventArgs {
		internal string Charset;
		internal int _ReferenceIndex;
		/// <summary>
		/// The zero-based index of the reference that is being validated.
		/// </summary>
		public int ReferenceIndex { get { return _ReferenceIndex; } }
		internal string _ID;
		/// <summary>
		/// ID of the reference, or an empty string if no ID is set for this reference.
		/// </summary>
		public string ID { get { return _ID; } }
		internal string _URI;
		/// <summary>
		/// URI of the reference.
		/// </summary>
		public string URI { get { return _URI; } }
		internal string _RefType;
		/// <summary>
		/// Type of the reference, or an empty string if no &lt;i&gt;RefType&lt;/i&gt; is defined. You may have it fully qualified, depending on the type of signature being validated.
		/// </summary>
		public string RefType { get { return _RefType; } }
		internal bool _DigestValid;
		/// <summary>
		/// Whether the reference&apos;s digest is correct.
		/// </summary>
		public bool DigestValid { get { return _DigestValid; } }
	}
	/// <summary>
	/// A notification that the component is resolving the reference data.
	/// </summary>
	/// <remarks>This event is fired during ValidateSignature and ValidateTimestamp calls. The ReferenceIndex parameter refers to the reference being resolved, and URI refers to its URI as set in the XAdESSigner document.</remarks>
	public class XAdESSignerResolveReferenceEventArgs : EventArgs {
		internal string Charset;
		internal int _ReferenceIndex;
		/// <summary>
		/// The zero-based index of the reference that is being validated.
		/// </summary>
		public int ReferenceIndex { get { return _ReferenceIndex; } }
		internal string _URI;
		/// <summary>
		/// URI of the reference string as set in the XAdES/XMLDSig or XAdESSigner time stamp document.
		/// </summary>
		public string URI { get { return _URI; } }
	}
	/// <summary>
	/// A notification that an XAdES/XMLDSig signature has been found in the document.
	/// </summary>
	/// <remarks>This event is fired by ValidateSignature when an XAdES/XMLDSig signature has been found in the document. Within this event, the end-user can specify whether the discovered signature and ensued certificate chain should be validated according to options defined by the end-user by setting the ValidateSignature and ValidateChain respectively. Please note that this event is not fired for unsigned timestamps that can be held in the XAdES/XMLDSig signature, as such per XAdES standard, timestamps should be signed, and the processor component doesn&apos;t fire this event for an unsigned timestamp.</remarks>
	public class XAdESSignerSignatureFoundEventArgs : EventArgs {
		internal string Charset;
		internal int _Index;
		/// <summary>
		/// Index of the signature within the document.
		/// </summary>
		public int Index { get { return _Index; } }
		internal string _EntityLabel;
		/// <summary>
		/// A human-readable identifier of the certificate subject.
		/// </summary>
		public string EntityLabel { get { return _EntityLabel; } }
		internal string _IssuerRDN;
		/// <summary>
		/// Issuer name (RDN) of the certificate.
		/// </summary>
		public string IssuerRDN { get { return _IssuerRDN; } }
		internal byte[] _SerialNumber;
		/// <summary>
		/// Serial number of the certificate.
		/// </summary>
		public byte[] SerialNumber { get { return _SerialNumber; } }
		internal byte[] _SubjectKeyID;
		/// <summary>
		/// Subject key identifier of the certificate (a hash of the certificate&apos;s public key (key modulus).)
		/// </summary>
		public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
		internal bool _CertFound;
		/// <summary>
		/// Indicates whether the component was able to locate a matching certificate using provided data.
		/// </summary>
		public bool CertFound { get { return _CertFound; } }
		/// <summary>
		/// The handler sets this to decide whether the signature that was found is verified.
		/// </summary>
		internal bool _ValidateSignature;
		public bool ValidateSignature {
			get {return _ValidateSignature;}
			set {_ValidateSignature = value;}
		}
		internal bool _ValidateChain;
		/// <summary>
		/// Set this variable to true to let the component carry out chain validation of the certificate that was used by the signer to create this signature.
		/// </summary>
		/// <remarks>
		/// To set verification options passed to &lt;A href=&quot;#ValidateChain&quot;&gt;ValidateChain&lt;/A&gt;, please specify the options in ChainValidationOptions configuration
		/// setting.
		/// </remarks>
		public bool ValidateChain {
			get {return _ValidateChain;}
			set {_ValidateChain = value;}
		}
	}
	/// <summary>
	/// A notification that an XAdES signature has been validated the last by the component.
	/// </summary>
	/// <remarks>This event can be called after any of the validation methods, regardless of whether the signature successfully passed all verifications. The component guarantees that this event will be called for every XAdES signature that was found, even if an error occurred during the alforementioned validation methods.</remarks>
	public class XAdESSignerSignatureValidatedEventArgs : EventArgs {
		internal string Charset;
		internal int _Index;
		/// <summary>
		/// Index of the signature within the document.
		/// </summary>
		public int Index { get { return _Index; } }
		internal string _EntityLabel;
		/// <summary>
		/// A human-readable identifier of the certificate subject.
		/// </summary>
		public string EntityLabel { get { return _EntityLabel; } }
		internal string _IssuerRDN;
		/// <summary>
		/// Issuer name (RDN) of the certificate.
		/// </summary>
		public string IssuerRDN { get { return _IssuerRDN; } }
		internal byte[] _SerialNumber;
		/// <summary>
		/// Serial number of the certificate.
		/// </summary>
		public byte[] SerialNumber { get { return _SerialNumber; } }
		internal byte[] _SubjectKeyID;
		/// <summary>
		/// Subject key identifier of the certificate (a hash of the certificate&apos;s public key (key modulus).)
		/// </summary>
		public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
		internal int _ValidationResult;
		/// <summary>
		/// Flags that describe results of ValidateSignature.
		/// </summary>
		public int ValidationResult { get { return _ValidationResult; } }
		/// <summary>
		/// Writable, though the shown code does not show how it is used.
		/// </summary>
		internal bool _Cancel;
		public bool Cancel {
			get {return _Cancel;}
			set {_Cancel = value;}
		}
	}
	/// <summary>
	/// A notification that a time stamp has been found.
	/// </summary>
	/// <remarks>This event is fired by ValidateSignature when a time stamp has been found in the document. Within this event, the end-user can specify whether the discovered time stamp and ensued certificate chain should be validated according to options defined by the end-user by setting the ValidateTimestamp and ValidateChain respectively.</remarks>
	public class XAdESSignerTimestampFoundEventArgs : EventArgs {
		internal string Charset;
		internal int _Index;
		/// <summary>
		/// Index of the signature within the document.
		/// </summary>
		public int Index { get { return _Index; } }
		internal string _EntityLabel;
		/// <summary>
		/// A human-readable identifier of the certificate subject.
		/// </summary>
		public string EntityLabel { get { return _EntityLabel; } }
		internal string _IssuerRDN;
		/// <summary>
		/// Issuer name (RDN) of the certificate.
		/// </summary>
		public string IssuerRDN { get { return _IssuerRDN; } }
		internal byte[] _SerialNumber;
		/// <summary>
		/// Serial number of the certificate.
		/// </summary>
		public byte[] SerialNumber { get { return _SerialNumber; } }
		internal byte[] _SubjectKeyID;
		/// <summary>
		/// Subject key identifier of the certificate (a hash of the certificate&apos;s public key (key modulus).)
		/// </summary>
		public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
		internal bool _CertFound;
		/// <summary>
		/// Indicates whether the component was able to locate a matching certificate using provided data.
		/// </summary>
		public bool CertFound { get { return _CertFound; } }
		/// <summary>
		/// The handler sets this to decide whether the timestamp that was found is verified.
		/// </summary>
		internal bool _ValidateTimestamp;
		public bool ValidateTimestamp {
			get {return _ValidateTimestamp;}
			set {_ValidateTimestamp = value;}
		}
		internal bool _ValidateChain;
		/// <summary>
		/// Set this variable to true to let the component carry out chain validation of the certificate that was used by the time stamp issuer to create this time stamp.
		/// </summary>
		/// <remarks>
		/// To set verification options passed to &lt;A href=&quot;#ValidateChain&quot;&gt;ValidateChain&lt;/A&gt;, please specify the options in ChainValidationOptions configuration
		/// setting.
		/// </remarks>
		public bool ValidateChain {
			get {return _ValidateChain;}
			set {_ValidateChain = value;}
		}
	}
	/// <summary>
	/// A notification that the component is requesting to attach a time stamp object from a TSA server to the current XAdES/XMLDSig signature.
	/// </summary>
	/// <remarks>This event is called to inform the application that the TSA client is trying to send a new timestamp request, specified by the TimestampRequest parameter. The request has been already encoded into the DER format; the message format is described in RFC3161.
	/// Within this event, the end-user can choose whether to send this request by using the builtin HTTP client, by passing the value false to the SuppressDefault parameter, or to use a custom channel (i.e. a custom HTTP client) to transport this message to the TSA server.
	/// After the transportation task is completed, the end-user can assign the DER-encoded timestamp response to the TimestampResponse parameter.</remarks>
	public class XAdESSignerTimestampRequestEventArgs : EventArgs {
		internal string Charset;
		internal string _TSA;
		/// <summary>
		/// URI of TSA to which this request will be sent.
		/// </summary>
		public string TSA { get { return _TSA; } }
		internal string _TimestampRequest;
		/// <summary>
		/// DER-encoded TSA request.
		/// </summary>
		public string TimestampRequest { get { return _TimestampRequest; } }
		/// <summary>
		/// When the handler transports the request itself, it assigns the DER-encoded reply here.
		/// </summary>
		internal string _TimestampResponse;
		/// <summary>
		/// DER-encoded TSA response.
		/// </summary>
		public string TimestampResponse {
			get {return _TimestampResponse;}
			set {_TimestampResponse = value;}
		}
		/// <summary>
		/// Set this to true to skip the built-in HTTP transport, in which case TimestampResponse
		/// should be filled in by the handler.
		/// </summary>
		internal bool _SuppressDefault;
		public bool SuppressDefault {
			get {return _SuppressDefault;}
			set {_SuppressDefault = value;}
		}
	}
	/// <summary>
	/// A notification that a time stamp has been validated the last by the component.
	/// </summary>
	/// <remarks>This event can be called after any of the validation methods, regardless of whether the time stamp successfully passed all verifications. The component guarantees that this event will be called for every time stamp that was found, even if an error occurred during ValidateSignature or ValidateTimestamp.</remarks>
	public class XAdESSignerTimestampValidatedEventArgs : EventArgs {
		internal string Charset;
		internal int _Index;
		/// <summary>
		/// Index of the signature within the document.
		/// </summary>
		public int Index { get { return _Index; } }
		internal string _EntityLabel;
		/// <summary>
		/// A human-readable identifier of the certificate subject.
		/// </summary>
		public string EntityLabel { get { return _EntityLabel; } }
		internal string _IssuerRDN;
		/// <summary>
		/// Issuer name (RDN) of the certificate.
		/// </summary>
		public string IssuerRDN { get { return _IssuerRDN; } }
		internal byte[] _SerialNumber;
		/// <summary>
		/// Serial number of the certificate.
		/// </summary>
		public byte[] SerialNumber { get { return _SerialNumber; } }
		internal byte[] _SubjectKeyID;
		/// <summary>
		/// Subject key identifier of the certificate (a hash of the certificate&apos;s public key (key modulus).)
		/// </summary>
		public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
		internal string _Time;
		/// <summary>
		/// Time of this time stamp.
		/// </summary>
		public string Time { get { return _Time; } }
		internal int _ValidationResult;
		/// <summary>
		/// Flags that describe results of the validation of the timestamp signature.
		/// </summary>
		public int ValidationResult { get { return _ValidationResult; } }
		internal int _ChainValidationResult;
		/// <summary>
		/// Flags that describe results of the validation of chain of certificates.
		/// </summary>
		public int ChainValidationResult { get { return _ChainValidationResult; } }
		internal int _ChainValidationDetails;
		/// <summary>
		/// Extended validation status for the certificate chain validation.
		/// </summary>
		public int ChainValidationDetails { get { return _ChainValidationDetails; } }
		/// <summary>
		/// Writable, though the shown code does not show how it is used.
		/// </summary>
		internal bool _Cancel;
		public bool Cancel {
			get {return _Cancel;}
			set {_Cancel = value;}
		}
	}
	/// <summary>
	/// A notification about TLS Client Certificate choosing.
	/// </summary>
	/// <remarks>This event is used to obtain a client certificate during the SSL/TLS handshake.</remarks>
	public class XAdESSignerTLSCertNeededEventArgs : EventArgs {
		internal string Charset;
		internal string _Host;
		/// <summary>
		/// The host name.
		/// </summary>
		/// <remarks>The host name.</remarks>
		public string Host { get { return _Host; } }
		internal string _CANames;
		/// <summary>
		/// Distinguished names of CAs acceptable to the server.
		/// </summary>
		/// <remarks>Distinguished names of CAs acceptable to the server.</remarks>
		public string CANames { get { return _CANames; } }
	}
	/// <summary>
	/// A notification about TLS Server Certificate validation.
	/// </summary>
	public class XAdESSignerTLSCertValidateEventArgs : EventArgs {
		internal string Charset;
		internal string _ServerHost;
		/// <summary>
		/// Logical host name of TLS server.
		/// </summary>
		/// <remarks>Logical host name of TLS server.</remarks>
		public string ServerHost { get { return _ServerHost; } }
		internal string _ServerIP;
		/// <summary>
		/// IP address of TLS server.
		/// </summary>
		/// <remarks>IP address of TLS server.</remarks>
		public string ServerIP { get { return _ServerIP; } }
		/// <summary>
		/// The handler's value decides whether the TLS connection may continue.
		/// </summary>
		internal bool _Accept;
		/// <summary>
		/// Whether the certificate is acceptable.
		/// </summary>
		/// <remarks>Set this property to FALSE to reject the certificate or TRUE to allow the connection to continue.</remarks>
		public bool Accept {
			get {return _Accept;}
			set {_Accept = value;}
		}
	}
	/// <summary>
	/// A notification about successful TLS handshake.
	/// </summary>
	public class XAdESSignerTLSEstablishedEventArgs : EventArgs {
		internal string Charset;
		internal string _Host;
		/// <summary>
		/// The name of the corresponding host (with port number as specified in the URL) that must be connected to.
		/// </summary>
		public string Host { get { return _Host; } }
		internal string _Version;
		/// <summary>
		/// Version of the TLS protocol that was established.
		/// </summary>
		public string Version { get { return _Version; } }
		internal string _Ciphersuite;
		/// <summary>
		/// Ciphersuite that was established.
		/// </summary>
		public string Ciphersuite { get { return _Ciphersuite; } }
		/// <summary>
		/// The connection id is a byte array, not the long id that the WebSocket server uses.
		/// </summary>
		internal byte[] _ConnectionId;
		/// <summary>
		/// ID of the newly established connection.
		/// </summary>
		public byte[] ConnectionId { get { return _ConnectionId; } }
		/// <summary>
		/// The handler sets this to true to drop the connection after the handshake.
		/// </summary>
		internal bool _Abort;
		/// <summary>
		/// Input/output flag indicating whether the connection should be aborted.
		/// </summary>
		public bool Abort {
			get {return _Abort;}
			set {_Abort = value;}
		}
	}
	/// <summary>
	/// A notification of TLS handshake procedure.
	/// </summary>
	/// <remarks>This event is fired every time when the component negotiates a new SSL/TLS connection.
	/// If the Abort parameter is set to &lt;i&gt;TRUE&lt;/i&gt;, the SSL/TLS handshake procedure is interrupted and the whole connection attempt fails.</remarks>
	public class XAdESSignerTLSHandshakeEventArgs : EventArgs {
		internal string Charset;
		internal string _Host;
		/// <summary>
		/// The name of the corresponding host (with port number as specified in the URL) that must be connected to.
		/// </summary>
		public string Host { get { return _Host; } }
		/// <summary>
		/// The handler sets this to true to interrupt the handshake in progress.
		/// </summary>
		internal bool _Abort;
		/// <summary>
		/// Input/output variable for suspending SSL/TLS handshake.
		/// </summary>
		/// <remarks>If this variable is set to true, the SSL/TLS connection handshake will be interrupted.</remarks>
		public bool Abort {
			get {return _Abort;}
			set {_Abort = value;}
		}
	}
	/// <summary>
	/// A notification informing the client that the remote party has terminated the TLS connection.
	/// </summary>
	/// <remarks>This event is fired every time when the SSL/TLS termination sequense has been received from the remote party.</remarks>
	public class XAdESSignerTLSShutdownEventArgs : EventArgs {
		internal string Charset;
		internal string _Host;
		/// <summary>
		/// The name of the corresponding host (with port number as specified in the URL) that must be connected to.
		/// </summary>
		public string Host { get { return _Host; } }
	}
	/// <summary>
	/// Provides data for the component's Completed event.
	/// </summary>
	/// <remarks>
	/// <p>The XAdESSigner component notifies you through this event when an asynchronous operation has completed.
	/// The ErrorCode parameter indicates whether any error occurred during the operation, which corresponds to similar error notations in other events.</p>
	/// </remarks>
	public class XAdESSignerAsyncCompletedEventArgs : EventArgs {
		/// <summary>
		/// A value of 0 means success, and Description is only meaningful when the value is not 0.
		/// </summary>
		internal int _ErrorCode;
		/// <summary>
		/// An error code, or 0 if execution succeeded.
		/// </summary>
		/// <remarks>Check this parameter to ensure that there is no error to handle before proceeding in your handler.</remarks>
		public int ErrorCode { get { return _ErrorCode; } }
		internal string _Description;
		/// <summary>
		/// Error description.
		/// </summary>
		/// <remarks>If the operation does not complete successfully, this parameter contains an description of the error.</remarks>
		public string Description { get { return _Description; } }
	}

	/// <summary>
	/// Custom Dialog to edit in the Properties window.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutWebSocketServerTypeEditor : Core.TypeEditorBase {
		/// <summary>
		/// Default constructor.
		/// </summary>
		public AboutWebSocketServerTypeEditor() {}	
	}
}
