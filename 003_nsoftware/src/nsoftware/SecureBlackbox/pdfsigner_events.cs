namespace nsoftware.SecureBlackbox {
  using System;
  using System.ComponentModel;

/// <summary>
///   The arguments passed into the PdfsignerSupercoreIntercept event of the Pdfsigner class.
/// </summary>
public class PdfsignerSupercoreInterceptEventArgs : EventArgs {  
  /// <summary>
  /// Set only by code inside this assembly; handlers can read the operation ID but never change it.
  /// </summary>
  internal int _opId;
  ///<summary>Operation ID. Can be used to access the operation data through the standard SBUtils methods.</summary>
  public int OpId { get { return _opId; } }
  /// <summary>
  /// Of all the members in this class, only Charset can be written by a handler. It starts out
  /// null, so the handler reads null unless the caller has put a value here.
  /// </summary>
  internal string _charset = null;
  
  internal string _id = null;
  ///<summary>Operation identifier. Equals to any of the OP_XXX constants, for example IdOperation.OP_SIGN_CMS.</summary>  
  public string Id { get { return _id; } }
  
  /// <summary>
  /// Typed as object, so a handler has to cast it to the type that the operation named in Id
  /// supplies.
  /// </summary>
  internal object _obj = null;
  ///<summary>Opration-specific data</summary>
  public object Obj { get { return _obj; } }
  
  ///<summary>Character set to use for all string parameters (such as RDNs)</summary>
  public string Charset { get { return _charset; } set { _charset = value; } }
}

/// <summary>
///   The details of a certificate chain download during a validation progress.
/// </summary>
public class PdfsignerChainElementDownloadEventArgs : EventArgs {  
  /// <summary>
  /// Unlike the supercore intercept arguments, here the charset is an internal field with no public
  /// accessor, so handlers cannot read or change it.
  /// </summary>
  internal string Charset = null;
  
  internal int _Kind = 0;
  ///<summary>Kind of the event, one of the CAE_XXX constants</summary>
  public int Kind { get { return _Kind; } }  
  internal string _CertRDN = null;
  ///<summary>RDN of the certificate for which a chain element is requested</summary>
  public string CertRDN { get { return _CertRDN; } }
  internal string _CACertRDN = null;
  ///<summary>RDN of the CA certificate for which a chain element is requested, if any</summary>
  public string CACertRDN { get { return _CACertRDN; } }
  internal string _Location = null;
  ///<summary>URI of the certificate location</summary>
  public string Location { get { return _Location; } }
  /// <summary>
  /// This is the reply from the handler. It starts at 0, which by the member's own description
  /// means the download is aborted unless the handler sets it to 1.
  /// </summary>
  internal int _Action = 0;
  ///<summary>1 to download the file, 0 to abort it</summary>
  public int Action { get { return _Action; } set { _Action = value; } }
}

/// <summary>
///   The details of the certificate chain element required during a validation progress.
/// </summary>
public class PdfsignerChainElementNeededEventArgs : EventArgs {  
  internal string Charset = null;
  
  /// <summary>
  /// Only read access is given, and it carries no reply field. This event informs the handler and
  /// takes no answer through these arguments.
  /// </summary>
  internal int _Kind = 0;
  ///<summary>Kind of the event, one of the CAE_XXX constants</summary>
  public int Kind { get { return _Kind; } }  
  internal string _CertRDN = null;
  ///<summary>RDN of the certificate for which a chain element is requested</summary>
  public string CertRDN { get { return _CertRDN; } }
  internal string _CACertRDN = null;
  ///<summary>RDN of the CA certificate for which a chain element is requested, if any</summary>
  public string CACertRDN { get { return _CACertRDN; } }
}

/// <summary>
///   Fires when a certificate chain gets fully validated
/// </summary>
public class PdfsignerChainValidatedEventArgs : EventArgs {  
  internal string Charset = null;
  
  /// <summary>
  /// Index, SubjectRDN and the two validation values can only be set within the assembly, so every
  /// member here is read-only for the handler.
  /// </summary>
  internal int _Index = 0;
  ///<summary>Index of the certificate whose chain has been validated</summary>
  public int Index { get { return _Index; } }  
  internal string _SubjectRDN = null;
  ///<summary>Subject RDN of the certificate whose chain has been validated</summary>
  public string SubjectRDN { get { return _SubjectRDN; } }
  internal int _ValidationResult = 0;
  ///<summary>Validation result for the certificate</summary>
  public int ValidationResult { get { return _ValidationResult; } }
  internal int _ValidationDetails = 0;
  ///<summary>Validation details for the certificate</summary>
  public int ValidationDetails { get { return _ValidationDetails; } }
}

/// <summary>
///   Fires when a new certificate validation event has arrived
/// </summary>
public class PdfsignerChainValidationProgressEventArgs : EventArgs {  

  internal string Charset = null;

  
  /// <summary>
  /// Unlike the Kind members of the other chain events, this one is a string rather than an int, so
  /// CAE_XXX values come through in text form and cannot be compared directly with integer
  /// constants.
  /// </summary>
  internal string _EventKind = null;
  ///<summary>Kind of the event, one of the CAE_XXX constants</summary>
  public string EventKind { get { return _EventKind; } }
  
  internal string _CertRDN = null;
  ///<summary>RDN of the certificate for which the event is issued</summary>
  public string CertRDN { get { return _CertRDN; } }
  
  internal string _CACertRDN = null;
  ///<summary>RDN of the issuer of the certificate, if applicable.</summary>
  public string CACertRDN { get { return _CACertRDN; } }
  
  /// <summary>
  /// Starts at 0. Any value a handler does not set stays 0 and is read back as the chosen action.
  /// </summary>
  internal int _Action = 0;
  ///<summary>Prefferred action</summary>
  public int Action { get { return _Action; } set { _Action = value; } }
}

/// <summary>
///   The details of a successfully loaded document.
/// </summary>
public class PdfsignerDocumentLoadedEventArgs : EventArgs {  
  internal string Charset = null;
  
  /// <summary>
  /// The default is false, so loading goes on unless a handler opts in to stopping it.
  /// </summary>
  internal bool _Cancel = false;
  ///<summary>Set this parameter to true to stop loading the (subsequent) documents</summary>
  public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }
}

/// <summary>
///   Fires when a recepient's credential was successfully obtained. Use this event to obtain user password or a certificate.
/// </summary>
public class PdfsignerEncryptedEventArgs : EventArgs {  
  internal string Charset = null;
  
  /// <summary>
  /// If this is false, the RDN, serial number and key ID fields below may be left null, because
  /// they describe a certificate.
  /// </summary>
  internal bool _CertUsed = false;
  ///<summary>True if a certificate was used to find credentials, false otherwise.</summary>
  public bool CertUsed { get { return _CertUsed; } }  
  internal string _IssuerRDN = null;
  ///<summary>Issuer's RDN. Only set when a certificate is used to find credentials.</summary>
  public string IssuerRDN { get { return _IssuerRDN; } }
  /// <summary>
  /// Holds the certificate's serial number as raw bytes. It may be null when no certificate was
  /// used.
  /// </summary>
  internal byte[] _SerialNumber = null;
  public byte[] SerialNumber { get { return _SerialNumber; } }  
  internal byte[] _SubjectKeyID = null;
  ///<summary>Certificate's Subject Key Identifier. May not always be available.</summary>
  public byte[] SubjectKeyID { get { return _SubjectKeyID; } }  
  /// <summary>
  /// Reports only; it is read-only to the handler. The handler answers through SkipThis.
  /// </summary>
  internal bool _NeedCredential = false;
  ///<summary>True if the handler has not found credentials on its own and would require user credentials.</summary>
  public bool NeedCredential { get { return _NeedCredential; } }
  /// <summary>
  /// Starts out false, so each recipient is processed unless a handler opts out.
  /// </summary>
  internal bool _SkipThis = false;
  ///<summary>Set this parameter to True to indicate that this recepient should not be decrypted.</summary>
  public bool SkipThis { get { return _SkipThis; } set { _SkipThis = value; } }
}

/// <summary>
///   Notifies the application with the error details when an exception occurs during the Pdfsigner module processing.
/// </summary>
public class PdfsignerErrorEventArgs : EventArgs {  
  internal string Charset = null;
  
  internal int _ErrorCode = 0;
  ///<summary>Code of the error that occured</summary>
  public int ErrorCode { get { return _ErrorCode; } }
  internal string _Description = null;
  ///<summary>Error message</summary>
  public string Description { get { return _Description; } }
}

/// <summary>
///   Fires when a cryptographic operation is about to take place.
/// </summary>
public class PdfsignerExternalDecryptEventArgs : EventArgs {  
  internal string Charset = null;
  
  /// <summary>
  /// Several events can share one OperationId. Use it to match related callbacks instead of relying
  /// on the order of events.
  /// </summary>
  internal string _OperationId = null;
  ///<summary>Unique operation ID. Use to group events related to one operation.</summary>
  public string OperationId { get { return _OperationId; } }  
  internal string _Algorithm = null;
  ///<summary>An encryption algorithm to apply.</summary>
  public string Algorithm { get { return _Algorithm; } }  
  internal string _Pars = null;
  ///<summary>The encryption algorithm's parameters</summary>
  public string Pars { get { return _Pars; } }  
  /// <summary>
  /// This is a Base64 string, not bytes. Decode it before decrypting, and Base64-encode the result
  /// before storing it in Data.
  /// </summary>
  internal string _EncryptedData = null;
  ///<summary>Encrypted data to be decrypted. Encoded with Base64.</summary>
  public string EncryptedData { get { return _EncryptedData; } }  
  /// <summary>
  /// Starts out null. If a handler never sets it, the null is what gets returned from the event.
  /// </summary>
  internal string _Data = null;
  ///<summary>Decrypted data. The client should put decrypted data here. Should be encoded with Base64.</summary>
  public string Data { get { return _Data; } set { _Data = value; } }
}

/// <summary>
///   Fires when a cryptographic operation is about to take place.
/// </summary>
public class PdfsignerExternalSignEventArgs : EventArgs {  
  internal string Charset = null;
  
  internal string _OperationId = null;
  ///<summary>Unique operation ID. Use to group events related to one operation.</summary>
  public string OperationId { get { return _OperationId; } }  
  internal string _HashAlgorithm = null;
  ///<summary>An hashing algorithm to be applied to the data.</summary>
  public string HashAlgorithm { get { return _HashAlgorithm; } }  
  internal string _Pars = null;
  ///<summary>The hashing algorithm's parameters</summary>
  public string Pars { get { return _Pars; } }  
  /// <summary>
  /// This is the input, given to the handler in Base64. The handler's result belongs in SignedData,
  /// never here.
  /// </summary>
  internal string _Data = null;
  ///<summary>Data to be signed. Encoded with Base64.</summary>
  public string Data { get { return _Data; } }  
  /// <summary>
  /// Starts out null and should be Base64 if it is set. A handler that leaves it unset hands null
  /// back to the caller.
  /// </summary>
  internal string _SignedData = null;
  ///<summary>Resulting hash value. the client should put resulting hash value here. Should be encoded with Base64.</summary>
  public string SignedData { get { return _SignedData; } set { _SignedData = value; } }
}

/// <summary>
///   Provides application event notifications.
/// </summary>
public class PdfsignerNotificationEventArgs : EventArgs {  
  internal string Charset = null;
  
  /// <summary>
  /// Both values are opaque strings that are set only inside the assembly, and nothing here
  /// interprets them.
  /// </summary>
  internal string _EventID = null;
  ///<summary>Event type</summary>
  public string EventID { get { return _EventID; } }
  internal string _EventParam = null;
  ///<summary>Event parameters</summary>
  public string EventParam { get { return _EventParam; } }
}

/// <summary>
///   Fires when a widget is about to be rendered, allowing to add more widgets or to skip this one.
/// </summary>
public class PdfsignerPreRenderWidgetEventArgs : EventArgs {  
  internal string Charset = null;
  
  /// <summary>
  /// Starts out false, so only one instance is rendered unless a handler asks for another pass.
  /// </summary>
  internal bool _AddAnother = false;
  ///<summary>Allows to put more than one data instance for a widget. Set this to True to make another iteration.</summary>
  public bool AddAnother { get { return _AddAnother; } set { _AddAnother = value; } }  
  /// <summary>
  /// The member description ties this to AddAnother, so it only matters on passes where AddAnother
  /// is set.
  /// </summary>
  internal bool _ResetAnother = false;
  ///<summary>Reset positioning parameters for the next instance in AddAnother is Y. Use this to place widgets relatively to each other.</summary>
  public bool ResetAnother { get { return _ResetAnother; } set { _ResetAnother = value; } }
}

/// <summary>
///   Fires when a signature is found and get identified.
/// </summary>
public class PdfsignerSignatureFoundEventArgs : EventArgs {  
  internal string Charset = null;
  
  /// <summary>
  /// SignatureFound, SignatureValidated and TimestampValidated all expose Index. It comes from
  /// within the assembly and is read-only to handlers.
  /// </summary>
  internal int _Index = 0;
  ///<summary>Index of the signature that was just reported.</summary>
  public int Index { get { return _Index; } }  
  internal string _IssuerRDN = null;
  ///<summary>Issuer RDN of the certificate extracted from the signature.</summary>
  public string IssuerRDN { get { return _IssuerRDN; } }
  internal byte[] _SerialNumber = null;
  ///<summary>Serial number of the certificate extracted from the signature.</summary>
  public byte[] SerialNumber { get { return _SerialNumber; } }
  internal byte[] _SubjectKeyID = null;
  ///<summary>Subject key identifier (SKID) of the certificate extracted from the signature.</summary>
  public byte[] SubjectKeyID { get { return _SubjectKeyID; } }  
  /// <summary>
  /// Read-only result of matching against the Certificates property. When it is false, the
  /// identification fields above may not tell which certificate was used.
  /// </summary>
  internal bool _CertFound = false;
  ///<summary>Whether the certificate has been successfully determined and matched to one of the certificates kept in the Certificates property</summary>
  public bool CertFound { get { return _CertFound; } }  
  /// <summary>
  /// ValidateSignature and ValidateChain both start out false, so nothing is validated unless the
  /// handler sets them.
  /// </summary>
  internal bool _ValidateSignature = false;
  ///<summary>Indicates whether the signature associated with this certificate has to be validated. Set this parameter to True to validate it.</summary>
  public bool ValidateSignature { get { return _ValidateSignature; } set { _ValidateSignature = value; } }  
  internal bool _ValidateChain = false;
  ///<summary>Indicates whether the certification chain of this certificate has to be validated. Set this parameter to True to validate it.</summary>
  public bool ValidateChain { get { return _ValidateChain; } set { _ValidateChain = value; } }
}

/// <summary>
///   Fires when signature validation completes for a loaded signature.
/// </summary>
public class PdfsignerSignatureValidatedEventArgs : EventArgs {  
  internal string Charset = null;
  
  internal int _Index = 0;
  ///<summary>Index of the certificate for which the signature was validated.</summary>
  public int Index { get { return _Index; } }  
  internal string _IssuerRDN = null;
  ///<summary>Issuer RDN of the certificate whose signature was validated.</summary>
  public string IssuerRDN { get { return _IssuerRDN; } }
  internal byte[] _SerialNumber = null;
  ///<summary>Serial number of the certificate whose signature was validated.</summary>
  public byte[] SerialNumber { get { return _SerialNumber; } }
  internal byte[] _SubjectKeyID = null;
  ///<summary>Subject key identifier (SKID) of the certificate extracted from the signature.</summary>
  public byte[] SubjectKeyID { get { return _SubjectKeyID; } }  
  /// <summary>
  /// An integer code whose meaning is not defined in these arguments.
  /// </summary>
  internal int _ValidationResult = 0;
  ///<summary>Signature validation result.</summary>
  public int ValidationResult { get { return _ValidationResult; } }
}

/// <summary>
///   Fires when a timestamp is found and get identified.
/// </summary>
public class PdfsignerTimestampFoundEventArgs : EventArgs {  
  internal string Charset = null;
  
  /// <summary>
  /// This is the index of the timestamp being reported, even though the member description calls it
  /// a signature.
  /// </summary>
  internal int _Index = 0;
  ///<summary>Index of the signature that was just reported.</summary>
  public int Index { get { return _Index; } }  
  internal string _IssuerRDN = null;
  ///<summary>Issuer RDN of the certificate extracted from the timestamp.</summary>
  public string IssuerRDN { get { return _IssuerRDN; } }
  internal byte[] _SerialNumber = null;
  ///<summary>Serial number of the certificate extracted from the timestamp.</summary>
  public byte[] SerialNumber { get { return _SerialNumber; } }
  internal byte[] _SubjectKeyID = null;
  ///<summary>Subject key identifier (SKID) of the certificate extracted from the timestamp.</summary>
  public byte[] SubjectKeyID { get { return _SubjectKeyID; } }  
  internal bool _CertFound = false;
  ///<summary>Whether the certificate has been successfully determined and matched to one of the certificates kept in the Certificates property</summary>
  public bool CertFound { get { return _CertFound; } }  
  /// <summary>
  /// ValidateTimestamp and ValidateChain both start out false, so the handler has to opt in to each
  /// check.
  /// </summary>
  internal bool _ValidateTimestamp = false;
  ///<summary>Indicates whether the content of this timestamp has to be validated against the timestamp structure. Set this parameter to True to validate it.</summary>
  public bool ValidateTimestamp { get { return _ValidateTimestamp; } set { _ValidateTimestamp = value; } }  
  internal bool _ValidateChain = false;
  ///<summary>Indicates whether the certification chain of this certificate has to be validated. Set this parameter to True to validate it.</summary>
  public bool ValidateChain { get { return _ValidateChain; } set { _ValidateChain = value; } }
}

/// <summary>
///   Allows the application to customize the timestamp request paramters before the request is sent out to the TSA.
/// </summary>
public class PdfsignerTimestampRequestEventArgs : EventArgs {  
  internal string Charset = null;
  
  /// <summary>
  /// TSA and TimestampRequest are read-only. The handler answers through TimestampResponse and
  /// SuppressDefault.
  /// </summary>
  internal string _TSA = null;
  ///<summary>URL of the timestamping authority that is to be used to obtain a timestamping response.</summary>
  public string TSA { get { return _TSA; } }  
  internal string _TimestampRequest = null;
  ///<summary>Encoded timestamp request that is to be sent to the authority.</summary>
  public string TimestampRequest { get { return _TimestampRequest; } }  
  /// <summary>
  /// Starts out null. It only matters for the next steps when the handler fills it in.
  /// </summary>
  internal string _TimestampResponse = null;
  ///<summary>Encoded timestamp response that is to be used in the next steps of signing.</summary>
  public string TimestampResponse { get { return _TimestampResponse; } set { _TimestampResponse = value; } }  
  /// <summary>
  /// Starts out false, so the request goes out to the TSA unless a handler sets this. The member
  /// description says to set it once the event has been handled.
  /// </summary>
  internal bool _SuppressDefault = false;
  ///<summary>Set this parameter to True if the event has been processed and the library should not attempt to send the request to the authority.</summary>
  public bool SuppressDefault { get { return _SuppressDefault; } set { _SuppressDefault = value; } }
}

/// <summary>
///   Fires when signature timestamp validation completes.
/// </summary>
public class PdfsignerTimestampValidatedEventArgs : EventArgs {  
  internal string Charset = null;
  
  internal int _Index = 0;
  ///<summary>Index of the certificate whose information has been validated.</summary>
  public int Index { get { return _Index; } }  
  internal string _IssuerRDN = null;
  ///<summary>Issuer RDN of the certificate who whose information has been validated.</summary>
  public string IssuerRDN { get { return _IssuerRDN; } }
  internal byte[] _SerialNumber = null;
  ///<summary>Serial number of the certificate whose information has been validated.</summary>
  public byte[] SerialNumber { get { return _SerialNumber; } }
  internal byte[] _SubjectKeyID = null;
  ///<summary>Subject key identifier (SKID) of the certificate whose information has been validated.</summary>
  public byte[] SubjectKeyID { get { return _SubjectKeyID; } }  
  /// <summary>
  /// Given as a string and not as a DateTime, and it is null when no timestamp validation ran.
  /// </summary>
  internal string _Time = null;
  ///<summary>Timestamped time, if timestamp validation was performed</summary>
  public string Time { get { return _Time; } }  
  internal int _ValidationResult = 0;
  ///<summary>Timestamp validation result.</summary>
  public int ValidationResult { get { return _ValidationResult; } }  
  /// <summary>
  /// This is kept separate from ValidationResult, so the timestamp and its certificate chain can
  /// have different outcomes.
  /// </summary>
  internal int _ChainValidationResult = 0;
  ///<summary>Certificate chain validation result.</summary>
  public int ChainValidationResult { get { return _ChainValidationResult; } }  
  internal int _ChainValidationDetails = 0;
  ///<summary>Certificate chain validation details.</summary>
  public int ChainValidationDetails { get { return _ChainValidationDetails; } }
}

/// <summary>
///   Fires when an TLS client requires a client certificate to complete handshake with the server.
/// </summary>
public class PdfsignerTLSCertNeededEventArgs : EventArgs {  
  internal string Charset = null;
  
  /// <summary>
  /// Only set from inside the assembly. This event carries no settable field, so the handler has no
  /// reply field here.
  /// </summary>
  internal string _Host = null;
  ///<summary>Client's host name</summary>
  public string Host { get { return _Host; } }
  /// <summary>
  /// The list arrives as one string, and the format of that string is not defined in this class.
  /// </summary>
  internal string _CANames = null;
  ///<summary>List of the server's acceptable certification authority names.</summary>
  public string CANames { get { return _CANames; } }
}

/// <summary>
///   Fires when an TLS server requires a certificate to authenticate a particular TLS client.
/// </summary>
public class PdfsignerTLSCertValidateEventArgs : EventArgs {  
  internal string Charset = null;
  
  internal string _ServerHost = null;
  ///<summary>Server host</summary>
  public string ServerHost { get { return _ServerHost; } }
  internal string _ServerIP = null;
  ///<summary>Sever's IP</summary>
  public string ServerIP { get { return _ServerIP; } }  
  /// <summary>
  /// Starts out false, so the certificate is rejected unless a handler sets this to true.
  /// </summary>
  internal bool _Accept = false;
  ///<summary>Whether the certificate should be accepted</summary>
  public bool Accept { get { return _Accept; } set { _Accept = value; } }
}

/// <summary>
///   Shows the details of the secure connection that has just been established.
/// </summary>
public class PdfsignerTLSEstablishedEventArgs : EventArgs {  
  internal string Charset = null;
  
  internal string _Host = null;
  ///<summary>Name of the peer host.</summary>
  public string Host { get { return _Host; } }
  internal string _Version = null;
  ///<summary>Version of the TLS protocol.</summary>
  public string Version { get { return _Version; } }
  internal string _Ciphersuite = null;
  ///<summary>Name of the ciphersuite used in this connection.</summary>
  public string Ciphersuite { get { return _Ciphersuite; } }
  /// <summary>
  /// An opaque byte array. Compare it by content, not by reference.
  /// </summary>
  internal byte[] _ConnectionId = null;
  ///<summary>Unique connection ID.</summary>
  public byte[] ConnectionId { get { return _ConnectionId; } }
  /// <summary>
  /// Starts out false, and setting it to true asks for the connection to be aborted.
  /// </summary>
  internal bool _Abort = false;
  ///<summary>Whether the connection should be aborted.</summary>
  public bool Abort { get { return _Abort; } set { _Abort = value; } }
}

/// <summary>
///   Provides feedback when a new portion of handshake data is sent or received.
/// </summary>
public class PdfsignerTLSHandshakeEventArgs : EventArgs {  
  internal string Charset = null;
  
  internal string _Host = null;
  ///<summary>Peer host.</summary>
  public string Host { get { return _Host; } }
  /// <summary>
  /// Starts out false, so the handshake goes on unless a handler sets this.
  /// </summary>
  internal bool _Abort = false;
  ///<summary>Whether the handshake should be aborted.</summary>
  public bool Abort { get { return _Abort; } set { _Abort = value; } }
}

/// <summary>
///   Fires after a secure client disconnects an established connection.
/// </summary>
public class PdfsignerTLSShutdownEventArgs : EventArgs {  
  internal string Charset = null;
  
  /// <summary>
  /// A notification only, with no settable fields.
  /// </summary>
  internal string _Host = null;
  ///<summary>Peer host.</summary>
  public string Host { get { return _Host; } }
}

}
