/*
 * Defines the event-argument types a message verifier raises: one each for errors, notifications,
 * a found recipient, a found or validated signature, and a found or validated timestamp. Every
 * public property reads an internal underscore-prefixed field, so only code in the same assembly
 * can fill in the values, and subscribers see them as read-only. The found-signature and
 * found-timestamp arguments add writable flags whose setters store into internal fields, so a
 * handler's choice can be read back by assembly code.
 */
using System;

namespace nsoftware.SecureBlackbox{
  /// <summary>
  /// A new instance reports ErrorCode 0 and a null Description until assembly code assigns the
  /// backing fields.
  /// </summary>
  public class MessageverifierErrorEventArgs : EventArgs{
    public int ErrorCode { get { return _ErrorCode; }}
    public string Description { get { return _Description; }}

    internal string Charset = null;
    internal int _ErrorCode =0;
    internal string _Description =null;

    public MessageverifierErrorEventArgs() : base() { }
  }

  public class MessageverifierNotificationEventArgs : EventArgs{
    /// <summary>
    /// Both values are plain strings and are null on a new instance.
    /// </summary>
    public string EventID { get { return _EventID; }}
    public string EventParam { get { return _EventParam; }}

    internal string Charset = null;
    internal string _EventID =null;
    internal string _EventParam =null;

    public MessageverifierNotificationEventArgs() : base() { }
  }

  public class MessageverifierRecipientFoundEventArgs : EventArgs{
    public string IssuerRDN { get { return _IssuerRDN; }}
    /// <summary>
    /// Returns the stored array reference itself, not a copy, so a handler that changes its bytes
    /// changes the value these arguments hold.
    /// </summary>
    public byte[] SerialNumber { get { return _SerialNumber; }}
    public byte[] SubjectKeyID { get { return _SubjectKeyID; }}
    public bool CertFound { get { return _CertFound; }}

    internal string Charset = null;
    internal string _IssuerRDN =null;
    internal byte[] _SerialNumber =null;
    internal byte[] _SubjectKeyID =null;
    internal bool _CertFound =false;

    public MessageverifierRecipientFoundEventArgs() : base() { }
  }

  public class MessageverifierSignatureFoundEventArgs : EventArgs{
    public string IssuerRDN { get { return _IssuerRDN; }}
    public byte[] SerialNumber { get { return _SerialNumber; }}
    public byte[] SubjectKeyID { get { return _SubjectKeyID; }}
    public bool CertFound { get { return _CertFound; }}
    /// <summary>
    /// Both flags start false, so a handler opts in by setting them; the setter only stores the
    /// value and does not check it against CertFound.
    /// </summary>
    public bool ValidateSignature {get { return _ValidateSignature; }
      set { _ValidateSignature = value; }}
    public bool ValidateChain {get { return _ValidateChain; }
      set { _ValidateChain = value; }}

    internal string Charset = null;
    internal string _IssuerRDN =null;
    internal byte[] _SerialNumber =null;
    internal byte[] _SubjectKeyID =null;
    internal bool _CertFound =false;
    internal bool _ValidateSignature =false;
    internal bool _ValidateChain =false;

    public MessageverifierSignatureFoundEventArgs() : base() { }
  }

  public class MessageverifierSignatureValidatedEventArgs : EventArgs{
    public string IssuerRDN { get { return _IssuerRDN; }}
    public byte[] SerialNumber { get { return _SerialNumber; }}
    public byte[] SubjectKeyID { get { return _SubjectKeyID; }}
    public int ValidationResult { get { return _ValidationResult; }}

    internal string Charset = null;
    internal string _IssuerRDN =null;
    internal byte[] _SerialNumber =null;
    internal byte[] _SubjectKeyID =null;
    internal int _ValidationResult =0;

    public MessageverifierSignatureValidatedEventArgs() : base() { }
  }

  public class MessageverifierTimestampFoundEventArgs : EventArgs{
    public string IssuerRDN { get { return _IssuerRDN; }}
    public byte[] SerialNumber { get { return _SerialNumber; }}
    public byte[] SubjectKeyID { get { return _SubjectKeyID; }}
    public bool CertFound { get { return _CertFound; }}
    /// <summary>
    /// Like the signature flags, these start false and the setters store whatever the handler
    /// assigns, with no other effect.
    /// </summary>
    public bool ValidateTimestamp {get { return _ValidateTimestamp; }
      set { _ValidateTimestamp = value; }}
    public bool ValidateChain {get { return _ValidateChain; }
      set { _ValidateChain = value; }}

    internal string Charset = null;
    internal string _IssuerRDN =null;
    internal byte[] _SerialNumber =null;
    internal byte[] _SubjectKeyID =null;
    internal bool _CertFound =false;
    internal bool _ValidateTimestamp =false;
    internal bool _ValidateChain =false;

    public MessageverifierTimestampFoundEventArgs() : base() { }
  }

  public class MessageverifierTimestampValidatedEventArgs : EventArgs{
    public string IssuerRDN { get { return _IssuerRDN; }}
    public byte[] SerialNumber { get { return _SerialNumber; }}
    public byte[] SubjectKeyID { get { return _SubjectKeyID; }}
    /// <summary>
    /// Time is kept as a string, not a parsed date, so its format is whatever the assembly code
    /// assigns.
    /// </summary>
    public string Time { get { return _Time; }}
    public int ValidationResult { get { return _ValidationResult; }}
    /// <summary>
    /// The three results are separate integers, each 0 until set, so the timestamp's own validation
    /// and its chain validation can be reported independently.
    /// </summary>
    public int ChainValidationResult { get { return _ChainValidationResult; }}
    public int ChainValidationDetails { get { return _ChainValidationDetails; }}

    internal string Charset = null;
    internal string _IssuerRDN =null;
    internal byte[] _SerialNumber =null;
    internal byte[] _SubjectKeyID =null;
    internal string _Time =null;
    internal int _ValidationResult =0;
    internal int _ChainValidationResult =0;
    internal int _ChainValidationDetails =0;

    public MessageverifierTimestampValidatedEventArgs() : base() { }
  }
}
