using System;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  ///   The exception that is thrown when a MailReader error occurs.
  /// </summary>
  [Serializable]
  public class SecureBlackboxMailReaderException : SecureBlackboxException {
    public SecureBlackboxMailReaderException() : base() {}
    public SecureBlackboxMailReaderException(string msg) : base(msg) {}
    public SecureBlackboxMailReaderException(string msg, Exception e) : base(msg, e){}
    /// <summary>
    /// Internal so that only the library can wrap its own error objects; callers use the
    /// message-based constructors.
    /// </summary>
    internal SecureBlackboxMailReaderException(Core.SecureBlackboxErrorBase e) : base(e){ }
  }

  /// <summary>
  /// The SupercoreIntercept event is fired for every Supercore packet that passes through the component.
  /// </summary>
  public class MailReaderSupercoreInterceptEventArgs : EventArgs {
    /// <summary>
    /// Stays null unless the component fills it; setting Charset is the only way a handler can
    /// change what these args carry.
    /// </summary>
    internal string _charset;
    internal int _opId;
    internal string _id;
    internal object _obj;

    /// <summary>
    /// An opaque reference to the current packet.
    /// </summary>
    public int OpId { get { return _opId; } }
    /// <summary>
    /// Unique identifier of the packet being inspected.
    /// </summary>
    public string Id { get { return _id; } }
    /// <summary>
    /// An object representing the packet being inspected.
    /// </summary>
    public object Obj { get { return _obj; }}
    /// <summary>
    /// Character set of the packet being inspected.
    /// </summary>
    public string Charset { get { return _charset; } set { _charset = value; } }

    /// <summary>
    /// Fields are internal and assigned after construction, so a new instance has null strings, a
    /// null object and OpId zero until the component fills them.
    /// </summary>
    public MailReaderSupercoreInterceptEventArgs() {}
  }

  /// <summary>
  /// The ChainValidated event is fired every time certificate chain validation is performed.
  /// </summary>
  public class MailReaderChainValidatedEventArgs : EventArgs {
    /// <summary>
    /// Unlike the other fields, Charset has no public accessor, so handlers cannot read or change
    /// it.
    /// </summary>
    internal string Charset;
    internal string _SubjectRDN;
    /// <summary>
    /// Both values are plain integers with no range check here; zero is also what an unfilled
    /// instance reports.
    /// </summary>
    internal int _ValidationResult;
    internal int _ValidationDetails;

    /// <summary>
    /// Distinguished name of the certificate which is being validated.
    /// </summary>
    public string SubjectRDN { get { return _SubjectRDN; } }
    /// <summary>
    /// Returns the chain validation result.
    /// </summary>
    public int ValidationResult { get { return _ValidationResult; } }
    /// <summary>
    /// Details of the validation failure should such occur.
    /// </summary>
    public int ValidationDetails { get { return _ValidationDetails; } }

    public MailReaderChainValidatedEventArgs() {}
  }
  
  /// <summary>
  /// The DecryptionInfoNeeded event is fired whenever the component needs to obtain decryption information for the encrypted packet being parsed.
  /// </summary>
  public class MailReaderDecryptionInfoNeededEventArgs : EventArgs {
    internal string Charset;
    internal string _IssuerRDN;
    /// <summary>
    /// The arrays are handed out as they are, so a handler that writes into them changes the
    /// contents that this instance holds.
    /// </summary>
    internal byte[] _SerialNumber;
    internal byte[] _SubjectKeyID;

    /// <summary>
    /// No setters: a handler can only read which key is wanted here, not supply it through these
    /// arguments.
    /// </summary>
    public string IssuerRDN { get { return _IssuerRDN; } }
    public byte[] SerialNumber { get { return _SerialNumber; } }
    public byte[] SubjectKeyID { get { return _SubjectKeyID; } }

    public MailReaderDecryptionInfoNeededEventArgs() {}
  }
  
  /// <summary>
  /// The Error event provides information about an error that occurred.
  /// </summary>
  public class MailReaderErrorEventArgs : EventArgs {
    internal string Charset;
    internal int _ErrorCode;
    internal string _Description;

    /// <summary>
    /// The code of the error that occurred.
    /// </summary>
    public int ErrorCode { get { return _ErrorCode; } }
    /// <summary>
    /// A description of the error that occurred.
    /// </summary>
    public string Description { get { return _Description; } }

    public MailReaderErrorEventArgs() {}
  }
  
  /// <summary>
  /// The ExternalDecrypt event is fired whenever the component needs to decrypt a data with externally stored private key.
  /// </summary>
  public class MailReaderExternalDecryptEventArgs : EventArgs {
    internal string Charset;
    internal string _OperationId;
    internal string _Algorithm;
    /// <summary>
    /// Every input here is a string, including the encrypted bytes, so any binary content is
    /// carried in text form.
    /// </summary>
    internal string _Pars;
    internal string _EncryptedData;
    internal string _Data;

    public string OperationId { get { return _OperationId; } }  
    public string Algorithm { get { return _Algorithm; } }  
    public string Pars { get { return _Pars; } }  
    public string EncryptedData { get { return _EncryptedData; } }  
    /// <summary>
    /// Data is the only settable member and is the handler's way to return the decrypted result; it
    /// stays null if no handler assigns it.
    /// </summary>
    public string Data { get { return _Data; } set { _Data = value; } }  

    public MailReaderExternalDecryptEventArgs() {}
  }

  /// <summary>
  /// Used to notify the user about certain events during parsing.
  /// </summary>
  public class MailReaderNotificationEventArgs : EventArgs {
    internal string Charset;
    internal string _EventID;
    internal string _EventParam;

    /// <summary>
    /// Unique identifier of the notification event.
    /// </summary>
    public string EventID { get { return _EventID; } }
    /// <summary>
    /// Descriptive string that accompanies the notification event
    /// </summary>
    public string EventParam { get { return _EventParam; } }

    public MailReaderNotificationEventArgs() {}
  }

  /// <summary>
  /// The SignatureFound event is fired every time a new signature is encountered during message parsing operation.
  /// </summary>
  public class MailReaderSignatureFoundEventArgs : EventArgs {
    internal string Charset;
    internal string _IssuerRDN;
    internal byte[] _SerialNumber;
    internal byte[] _SubjectKeyID;
    /// <summary>
    /// CertFound is read-only, while the two validation switches below are the values a handler can
    /// change before processing goes on.
    /// </summary>
    internal bool _CertFound;
    /// <summary>
    /// Both switches start false in a new instance; what the component sets them to comes only from
    /// code that fills these fields.
    /// </summary>
    internal bool _ValidateSignature;
    internal bool _ValidateChain;

    /// <summary>
    /// Distinguished name of the signing certificate issuer.
    /// </summary>
    public string IssuerRDN { get { return _IssuerRDN; } }
    /// <summary>
    /// Serial number of the signing certificate.
    /// </summary>
    public byte[] SerialNumber { get { return _SerialNumber; } }
    /// <summary>
    /// Subject key identifier of the signing certificate.
    /// </summary>
    public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
    /// <summary>
    /// If true, the component has found the certificate which was used to generate the signature.
    /// </summary>
    public bool CertFound { get { return _CertFound; } }
    /// <summary>
    /// Controls whether signature validation should be performed.
    /// </summary>
    public bool ValidateSignature { get { return _ValidateSignature; } set { _ValidateSignature = value; } }
    /// <summary>
    /// Controls whether signing certificate chain validation should be performed.
    /// </summary>
    public bool ValidateChain { get { return _ValidateChain; } set { _ValidateChain = value; } }

    public MailReaderSignatureFoundEventArgs() {}
  }

  /// <summary>
  /// The SignatureValidated is fired whenever component has validated a signature in a S/MIME message.
  /// </summary>
  public class MailReaderSignatureValidatedEventArgs : EventArgs {
    internal string Charset;
    internal string _IssuerRDN;
    internal byte[] _SerialNumber;
    internal byte[] _SubjectKeyID;
    /// <summary>
    /// As with chain validation, the result is a raw integer with no enumeration applied in this
    /// type.
    /// </summary>
    internal int _ValidationResult;

    public string IssuerRDN { get { return _IssuerRDN; } }
    public byte[] SerialNumber { get { return _SerialNumber; } }
    public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
    public int ValidationResult { get { return _ValidationResult; } }

    public MailReaderSignatureValidatedEventArgs() {}
  }
  
  /// <summary>
  /// The AsyncCompleted event is fired when an asynchronous method finishes execution.
  /// </summary>
  public class MailReaderAsyncCompletedEventArgs : EventArgs {
    /// <summary>
    /// No Charset field here, unlike the other event argument types in this file.
    /// </summary>
    internal int _ErrorCode;
    internal string _Description;

    public int ErrorCode { get { return _ErrorCode; } }
    public string Description { get { return _Description; } }
    
    /// <summary>
    /// ErrorCode is zero and Description is null until the component fills them after the
    /// background operation ends.
    /// </summary>
    public MailReaderAsyncCompletedEventArgs() {}
  }
}
