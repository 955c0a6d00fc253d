using System;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.IO;
using System.ComponentModel;
using sbx220w;

namespace nsoftware.SecureBlackbox {
#pragma warning disable 1591
    
  [Serializable]
  public class SecureBlackboxXadessignerException : SecureBlackboxException {
    public SecureBlackboxXadessignerException() : base() {}
    public SecureBlackboxXadessignerException(string msg) : base(msg) {}
    public SecureBlackboxXadessignerException(string msg, Exception e) : base(msg, e) {}
    /// <summary>
    /// The serialization constructor must exist for the [Serializable] exception to deserialize
    /// across domains.
    /// </summary>
    protected SecureBlackboxXadessignerException(SerializationInfo info, StreamingContext context) : base(info, context){}

    /// <summary>
    /// The override keeps the base SecurityCritical attribute, as the .NET 4 security model
    /// requires. It adds no fields, so only base state is serialized.
    /// </summary>
    [System.Security.SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    /// <summary>
    /// Wraps the internal zi error type so callers see only the public exception hierarchy.
    /// </summary>
    internal SecureBlackboxXadessignerException(zi e) : base(e) {
    }
  }

  #region EventArg classes

  /// <summary>
  /// OpId, Id and Obj are read-only to handlers. Only Charset can be changed by the handler.
  /// </summary>
  public class XadessignerSupercoreInterceptEventArgs : EventArgs {
	internal int _opId = 0;
	public int OpId { get { return _opId; } }

	internal String _charset = null;
	internal String _id = null;
	public String Id { get { return _id; } }

	internal Object _obj = null;
	public Object Obj { get { return _obj; } }

	public String Charset {
		get { return _charset; }
		set { _charset = value; }
	}
};

/// <summary>
/// This event is fired upon CRL or OCSP response download.
/// </summary>
public class XadessignerChainElementDownloadEventArgs : EventArgs {
  internal String Charset = null;
  internal int _Kind = 0;
  internal String _CertRDN = null;
  internal String _CACertRDN = null;
  internal String _Location = null;
  /// <summary>
  /// The handler's output: the caller reads Action back after the event returns. It stays 0 unless
  /// a handler sets it.
  /// </summary>
  internal int _Action = 0;

  /// <summary>
  /// Determines what element is downloaded.
  /// </summary>
  public int Kind { get { return _Kind; } }

  /// <summary>
  /// The subject certificate RDN string (DN string).
  /// </summary>
  public String CertRDN { get { return _CertRDN; } }

  /// <summary>
  /// The CA certificate RDN string (DN string).
  /// </summary>
  public String CACertRDN { get { return _CACertRDN; } }

  /// <summary>
  /// The URL for downloading.
  /// </summary>
  public String Location { get { return _Location; } }

  /// <summary>
  /// Indicates the action to perform on blocking download.
  /// </summary>
  public int Action { get { return _Action; } set  { _Action = value; } }
};

/// <summary>
/// This event is fired when an element required for chain validation is needed.
/// </summary>
public class XadessignerChainElementNeededEventArgs : EventArgs {
  internal String Charset = null;
  internal int _Kind = 0;
  internal String _CertRDN = null;
  internal String _CACertRDN = null;

  /// <summary>
  /// Determines what element is needed.
  /// </summary>
  public int Kind { get { return _Kind; } }

  /// <summary>
  /// The subject certificate RDN string (DN string).
  /// </summary>
  public String CertRDN { get { return _CertRDN; } }

  /// <summary>
  /// The CA certificate RDN string (DN string).
  /// </summary>
  public String CACertRDN { get { return _CACertRDN; } }
};

/// <summary>
/// This event is fired when a downloaded chain element is to be stored in cache.
/// </summary>
public class XadessignerChainElementStoreEventArgs : EventArgs {
  internal String Charset = null;
  internal int _Kind = 0;
  internal byte[] _Body = null;
  /// <summary>
  /// URI is writable, so a handler may replace the key under which Body is cached. Body is exposed
  /// as the same array, not a copy.
  /// </summary>
  internal String _URI = null;

  /// <summary>
  /// Determines what element has been downloaded.
  /// </summary>
  public int Kind { get { return _Kind; } }

  /// <summary>
  /// Contains the body of the download response.
  /// </summary>
  public byte[] Body { get { return _Body; } }

  /// <summary>
  /// Contains the download URI.
  /// </summary>
  public String URI { get { return _URI; } set  { _URI = value; } }
};

/// <summary>
/// This event is fired for every certificate encountered during the chain validation process.
/// </summary>
public class XadessignerChainValidatedEventArgs : EventArgs {
  internal String Charset = null;
  internal int _Index = 0;
  internal String _SubjectRDN = null;
  internal int _ValidationResult = 0;
  internal int _ValidationDetails = 0;

  /// <summary>
  /// Identifies the certificate within the chain being validated. Successive events for one chain
  /// differ only in this index and the results.
  /// </summary>
  public int Index { get { return _Index; } }

  /// <summary>
  /// RDN of the subject certificate.
  /// </summary>
  public String SubjectRDN { get { return _SubjectRDN; } }

  /// <summary>
  /// ValidationResult and ValidationDetails are raw integer codes. They are passed through without
  /// mapping to an enum.
  /// </summary>
  public int ValidationResult { get { return _ValidationResult; } }

  public int ValidationDetails { get { return _ValidationDetails; } }
};

public class XadessignerChainValidationProgressEventArgs : EventArgs {
  internal String Charset = null;
  internal String _EventKind = null;
  internal String _CertRDN = null;
  internal String _CACertRDN = null;
  internal int _Action = 0;

  public String EventKind { get { return _EventKind; } }

  public String CertRDN { get { return _CertRDN; } }

  public String CACertRDN { get { return _CACertRDN; } }

  /// <summary>
  /// Writable so the handler can choose how validation continues at this step. It starts at 0.
  /// </summary>
  public int Action { get { return _Action; } set  { _Action = value; } }
};

public class XadessignerDocumentLoadedEventArgs : EventArgs {
  internal String Charset = null;
  internal bool _Cancel = false;

  /// <summary>
  /// Set Cancel to true to stop processing of the loaded document. The default false lets it
  /// continue.
  /// </summary>
  public bool Cancel { get { return _Cancel; } set  { _Cancel = value; } }
};

/// <summary>
/// This event is fired when an error occurred while processing a signature object.
/// </summary>
public class XadessignerErrorEventArgs : EventArgs {
  internal String Charset = null;
  internal int _ErrorCode = 0;
  internal String _Description = null;

  /// <summary>
  /// ErrorCode and Description come from the same failure and should be read together.
  /// </summary>
  public int ErrorCode { get { return _ErrorCode; } }

  public String Description { get { return _Description; } }
};

/// <summary>
/// This event is fired when a signature needs to be signed using an external signature generating device (token, HSM etc.).
/// </summary>
public class XadessignerExternalSignEventArgs : EventArgs {
  internal String Charset = null;
  internal String _OperationId = null;
  internal String _HashAlgorithm = null;
  internal String _Pars = null;
  internal String _Data = null;
  internal String _SignedData = null;

  public String OperationId { get { return _OperationId; } }

  public String HashAlgorithm { get { return _HashAlgorithm; } }

  /// <summary>
  /// Pars and HashAlgorithm describe how Data is to be signed. They are strings and are passed on
  /// unchanged.
  /// </summary>
  public String Pars { get { return _Pars; } }

  public String Data { get { return _Data; } }

  /// <summary>
  /// The handler must fill SignedData with the device's signature over Data. It stays null if no
  /// handler sets it.
  /// </summary>
  public String SignedData { get { return _SignedData; } set  { _SignedData = value; } }
};

public class XadessignerFormatElementEventArgs : EventArgs {
  internal String Charset = null;
  internal String _StartTagWhitespace = null;
  internal String _EndTagWhitespace = null;
  internal int _Level = 0;
  internal String _Path = null;
  internal bool _HasChildElements = false;

  /// <summary>
  /// Both whitespace strings are writable so the handler can override the indentation written
  /// around this element. Level and Path only locate the element.
  /// </summary>
  public String StartTagWhitespace { get { return _StartTagWhitespace; } set  { _StartTagWhitespace = value; } }

  public String EndTagWhitespace { get { return _EndTagWhitespace; } set  { _EndTagWhitespace = value; } }

  public int Level { get { return _Level; } }

  public String Path { get { return _Path; } }

  /// <summary>
  /// Lets the handler tell leaf elements from container elements when it picks EndTagWhitespace.
  /// </summary>
  public bool HasChildElements { get { return _HasChildElements; } }
};

public class XadessignerFormatTextEventArgs : EventArgs {
  internal String Charset = null;
  internal String _Text = null;
  internal int _TextType = 0;
  internal int _Level = 0;
  internal String _Path = null;

  /// <summary>
  /// Writable, so whatever the handler leaves in Text is what gets written out. TextType, Level and
  /// Path are context only.
  /// </summary>
  public String Text { get { return _Text; } set  { _Text = value; } }

  public int TextType { get { return _TextType; } }

  public int Level { get { return _Level; } }

  public String Path { get { return _Path; } }
};

/// <summary>
/// This event is fired when a notification is being processed.
/// </summary>
public class XadessignerNotificationEventArgs : EventArgs {
  internal String Charset = null;
  internal String _EventID = null;
  internal String _EventParam = null;

  /// <summary>
  /// EventParam's meaning depends on EventID. Both are plain strings.
  /// </summary>
  public String EventID { get { return _EventID; } }

  public String EventParam { get { return _EventParam; } }
};

/// <summary>
/// This event is fired when a signature reference is being processed.
/// </summary>
public class XadessignerReferenceValidatedEventArgs : EventArgs {
  internal String Charset = null;
  internal int _ReferenceIndex = 0;
  internal String _ID = null;
  internal String _URI = null;
  internal String _RefType = null;
  internal bool _DigestValid = false;

  public int ReferenceIndex { get { return _ReferenceIndex; } }

  public String ID { get { return _ID; } }

  public String URI { get { return _URI; } }

  public String RefType { get { return _RefType; } }

  /// <summary>
  /// DigestValid defaults to false, so a reference is valid only when this is set explicitly.
  /// </summary>
  public bool DigestValid { get { return _DigestValid; } }
};

/// <summary>
/// This event is fired when cryptographic content (data) for a Reference element needs to be read back (after signing or verification process).
/// </summary>
public class XadessignerResolveReferenceEventArgs : EventArgs {
  internal String Charset = null;
  internal int _ReferenceIndex = 0;
  internal String _URI = null;

  /// <summary>
  /// ReferenceIndex and URI identify which Reference's content must be supplied.
  /// </summary>
  public int ReferenceIndex { get { return _ReferenceIndex; } }

  public String URI { get { return _URI; } }
};

/// <summary>
/// This event is fired when then signature processing component has found an embedded into the document signature.
/// </summary>
public class XadessignerSignatureFoundEventArgs : EventArgs {
  internal String Charset = null;
  internal int _Index = 0;
  internal String _IssuerRDN = null;
  internal byte[] _SerialNumber = null;
  internal byte[] _SubjectKeyID = null;
  internal bool _CertFound = false;
  internal bool _ValidateSignature = false;
  internal bool _ValidateChain = false;

  /// <summary>
  /// Index of the signature.
  /// </summary>
  public int Index { get { return _Index; } }

  /// <summary>
  /// Full RDN of the signing certificate's issuer (CA name).
  /// </summary>
  public String IssuerRDN { get { return _IssuerRDN; } }

  /// <summary>
  /// The signing certificate's serial number (usually a big integer number).
  /// </summary>
  public byte[] SerialNumber { get { return _SerialNumber; } }

  /// <summary>
  /// Signing certificate's SubjectKeyID field (20-bytes SHA-1 hash).
  /// </summary>
  public byte[] SubjectKeyID { get { return _SubjectKeyID; } }

  /// <summary>
  /// If True, the certificate has been preloaded and validated.
  /// </summary>
  public bool CertFound { get { return _CertFound; } }

  /// <summary>
  /// The handler sets these two flags to choose which checks run for this signature. Both start
  /// false.
  /// </summary>
  public bool ValidateSignature { get { return _ValidateSignature; } set  { _ValidateSignature = value; } }

  public bool ValidateChain { get { return _ValidateChain; } set  { _ValidateChain = value; } }
};

public class XadessignerSignatureValidatedEventArgs : EventArgs {
  internal String Charset = null;
  internal int _Index = 0;
  internal String _IssuerRDN = null;
  internal byte[] _SerialNumber = null;
  internal byte[] _SubjectKeyID = null;
  internal int _ValidationResult = 0;

  /// <summary>
  /// Index, IssuerRDN, SerialNumber and SubjectKeyID match the values of the earlier SignatureFound
  /// event, so the two can be correlated.
  /// </summary>
  public int Index { get { return _Index; } }

  public String IssuerRDN { get { return _IssuerRDN; } }

  public byte[] SerialNumber { get { return _SerialNumber; } }

  public byte[] SubjectKeyID { get { return _SubjectKeyID; } }

  /// <summary>
  /// Raw integer result code for the signature just validated.
  /// </summary>
  public int ValidationResult { get { return _ValidationResult; } }
};

/// <summary>
/// This event is fired for every timestamp found in the timestamped XML document.
/// </summary>
public class XadessignerTimestampFoundEventArgs : EventArgs {
  internal String Charset = null;
  internal int _Index = 0;
  internal String _IssuerRDN = null;
  internal byte[] _SerialNumber = null;
  internal byte[] _SubjectKeyID = null;
  internal bool _CertFound = false;
  internal bool _ValidateTimestamp = false;
  internal bool _ValidateChain = false;

  /// <summary>
  /// Index of the timestamp.
  /// </summary>
  public int Index { get { return _Index; } }

  /// <summary>
  /// Full RDN of the timestamping certificate's issuer (CA name).
  /// </summary>
  public String IssuerRDN { get { return _IssuerRDN; } }

  /// <summary>
  /// The timestamping certificate's serial number (usually a big integer number).
  /// </summary>
  public byte[] SerialNumber { get { return _SerialNumber; } }

  /// <summary>
  /// Timestamping certificate's SubjectKeyID field (20-bytes SHA-1 hash).
  /// </summary>
  public byte[] SubjectKeyID { get { return _SubjectKeyID; } }

  /// <summary>
  /// If True, the certificate has been preloaded and validated.
  /// </summary>
  public bool CertFound { get { return _CertFound; } }

  /// <summary>
  /// The handler sets these flags to choose which checks run for this timestamp. Both start false.
  /// </summary>
  public bool ValidateTimestamp { get { return _ValidateTimestamp; } set  { _ValidateTimestamp = value; } }

  public bool ValidateChain { get { return _ValidateChain; } set  { _ValidateChain = value; } }
};

/// <summary>
/// This event is fired when issuing a timestamp request on signing.
/// </summary>
public class XadessignerTimestampRequestEventArgs : EventArgs {
  internal String Charset = null;
  internal String _TSA = null;
  internal String _TimestampRequest = null;
  internal String _TimestampResponse = null;
  internal bool _SuppressDefault = false;

  public String TSA { get { return _TSA; } }

  public String TimestampRequest { get { return _TimestampRequest; } }

  /// <summary>
  /// A handler that performs the request itself fills TimestampResponse and sets SuppressDefault.
  /// </summary>
  public String TimestampResponse { get { return _TimestampResponse; } set  { _TimestampResponse = value; } }

  /// <summary>
  /// When true, the built-in request to the TSA is skipped, so TimestampResponse must already hold
  /// the reply.
  /// </summary>
  public bool SuppressDefault { get { return _SuppressDefault; } set  { _SuppressDefault = value; } }
};

/// <summary>
/// This event is fired for every timestamp validated in the timestamped document. You can use it to access the timestamp validation results.
/// </summary>
public class XadessignerTimestampValidatedEventArgs : EventArgs {
  internal String Charset = null;
  internal int _Index = 0;
  internal String _IssuerRDN = null;
  internal byte[] _SerialNumber = null;
  internal byte[] _SubjectKeyID = null;
  internal String _Time = null;
  internal int _ValidationResult = 0;
  internal int _ChainValidationResult = 0;
  internal int _ChainValidationDetails = 0;

  /// <summary>
  /// Index of the timestamp.
  /// </summary>
  public int Index { get { return _Index; } }

  /// <summary>
  /// Full RDN of the timestamping certificate's issuer (CA name).
  /// </summary>
  public String IssuerRDN { get { return _IssuerRDN; } }

  /// <summary>
  /// The timestamping certificate's serial number (usually a big integer number).
  /// </summary>
  public byte[] SerialNumber { get { return _SerialNumber; } }

  /// <summary>
  /// Timestamping certificate's SubjectKeyID field (20-bytes SHA-1 hash).
  /// </summary>
  public byte[] SubjectKeyID { get { return _SubjectKeyID; } }

  /// <summary>
  /// Time is carried as a string, not a DateTime, so the handler must parse it.
  /// </summary>
  public String Time { get { return _Time; } }

  /// <summary>
  /// Result of timestamp validation (cryptographic part).
  /// </summary>
  public int ValidationResult { get { return _ValidationResult; } }

  /// <summary>
  /// Timestamping certificate's chain validation result.
  /// </summary>
  public int ChainValidationResult { get { return _ChainValidationResult; } }

  /// <summary>
  /// Timestamping certificate's chain's validation diagnostics.
  /// </summary>
  public int ChainValidationDetails { get { return _ChainValidationDetails; } }
};

/// <summary>
/// This event is fired upon a TLS handshake with a TLS server issuing a certificate request to the client, and the client has no certificate specified, or is unable to select a suitable certificate.
/// </summary>
public class XadessignerTLSCertNeededEventArgs : EventArgs {
  internal String Charset = null;
  internal String _Host = null;
  internal String _CANames = null;

  public String Host { get { return _Host; } }

  /// <summary>
  /// CANames lists the acceptable issuers as a single string taken from the server's certificate
  /// request.
  /// </summary>
  public String CANames { get { return _CANames; } }
};

/// <summary>
/// This event is fired when a TLS client has received a server certificate which requires extended validation.
/// </summary>
public class XadessignerTLSCertValidateEventArgs : EventArgs {
  internal String Charset = null;
  internal String _ServerHost = null;
  internal String _ServerIP = null;
  internal bool _Accept = false;

  public String ServerHost { get { return _ServerHost; } }

  public String ServerIP { get { return _ServerIP; } }

  /// <summary>
  /// Accept defaults to false, so the certificate is rejected unless the handler sets it.
  /// </summary>
  public bool Accept { get { return _Accept; } set  { _Accept = value; } }
};

/// <summary>
/// This event is fired immediately after a secure connection has been established.
/// </summary>
public class XadessignerTLSEstablishedEventArgs : EventArgs {
  internal String Charset = null;
  internal String _Host = null;
  internal String _Version = null;
  internal String _Ciphersuite = null;
  internal byte[] _ConnectionId = null;
  internal bool _Abort = false;

  public String Host { get { return _Host; } }

  public String Version { get { return _Version; } }

  public String Ciphersuite { get { return _Ciphersuite; } }

  /// <summary>
  /// ConnectionId is the array held by this object, not a copy.
  /// </summary>
  public byte[] ConnectionId { get { return _ConnectionId; } }

  /// <summary>
  /// Setting Abort to true closes the connection even though the handshake has already succeeded.
  /// </summary>
  public bool Abort { get { return _Abort; } set  { _Abort = value; } }
};

/// <summary>
/// This event is fired when a handshake with the TLS peer has completed or failed.
/// </summary>
public class XadessignerTLSHandshakeEventArgs : EventArgs {
  internal String Charset = null;
  internal String _Host = null;
  internal bool _Abort = false;

  public String Host { get { return _Host; } }

  /// <summary>
  /// Setting Abort to true lets the handler drop the connection when the handshake completes.
  /// </summary>
  public bool Abort { get { return _Abort; } set  { _Abort = value; } }
};

/// <summary>
/// This event is fired when the peer closes the TLS connection.
/// </summary>
public class XadessignerTLSShutdownEventArgs : EventArgs {
  internal String Charset = null;
  internal String _Host = null;

  public String Host { get { return _Host; } }
};
  #endregion
#pragma warning restore 1591
}
