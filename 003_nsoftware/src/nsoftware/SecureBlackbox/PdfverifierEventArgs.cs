/*
 * Declares a license provider, an exception type and the argument classes for the verifier's
 * events. The provider first tries to read a license key saved in the license context at run time.
 * If it finds one, it hands the key to the component and wraps it in a K. Otherwise it gets a key
 * from f.S and asks the context to save it. Each event-argument class keeps its data in internal
 * fields that only code in the same assembly can fill, and shows them to handlers through getters.
 * The few properties with setters are the values a handler can write back for the raising code to
 * read.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using System.Security;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
using System.ComponentModel;
using System.ComponentModel.Design;
using sbx220w;



namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// Supplies licenses through the .NET component licensing system. At run time, when a saved key
  /// is found, the instance passed in must be a Pdfsigner, because the code casts it without
  /// checking.
  /// </summary>
  internal sealed class PdfsignerExtraValues : LicenseProvider {

    /// <summary>
    /// Returns null when there is no context. Returns a K built from the saved key when one is
    /// found at run time. Otherwise it tries to obtain and store a key, then returns a K built from
    /// null. A missing key raises no exception from here.
    /// </summary>
    public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
      int stringResult = 0;
      K lic = null;
      if (context != null) {
        // Only at run time is a previously saved key read back; in design mode control goes
        // straight to the second block.
        if (context.UsageMode == LicenseUsageMode.Runtime) {
          string res = null;
          try {
            // A SecurityException while reading the key is swallowed and leaves res null, which is
            // handled the same as having no saved key.
            res = context.GetSavedLicenseKey(type, null);
          } catch (System.Security.SecurityException){
          }
          if (res != null) {
            // The key is encoded with the default encoding after a trailing NUL character is
            // appended, so key "abc" becomes the four bytes a, b, c, 0.
            lic = new K(System.Text.Encoding.Default.GetBytes(res + "\0"));
            Pdfsigner component = (Pdfsigner)instance;
            // The raw key string is also given to the component; a null instance, or one of
            // another type, fails at this line.
            component.RuntimeLicense = res;
          }
          if (lic != null) {
            return lic;
          }
        }
        // Reached at design time, and at run time when no saved key was found; lic is always null
        // here, because a found key has already been returned.
        if (lic == null) {
          string res = null;
          try {
            // Any exception from this call is swallowed, so a failure here just leaves res null
            // and nothing is saved.
            res = (string)f.S(791, type, ref stringResult);
          } catch (System.Exception){
          }
          if (res != null) {
            // Only a non-null key is handed to the context, stored under the same type that the
            // run-time branch uses to look it up.
            context.SetSavedLicenseKey(type, res);
          }
        }
        
        // Returned whether or not a key was obtained or saved in the block above.
        return new K(null);
      }
      // With no context there is nothing to read or save, so null is returned.
      return null;
    }
  }

  /// <summary>
  /// Serializable, with the protected serialization constructor, so the exception can be rebuilt
  /// from SerializationInfo under the ISerializable pattern.
  /// </summary>
  [Serializable()]
  public class SecureBlackboxPdfverifierException : SecureBlackboxException {

    public SecureBlackboxPdfverifierException() { }
    public SecureBlackboxPdfverifierException(string msg) : base(msg) { }
    public SecureBlackboxPdfverifierException(string msg, Exception e) : base(msg, e) { }

    /// <summary>
    /// Restores what GetObjectData wrote; this type adds no fields, so the base type does all the
    /// work.
    /// </summary>
    protected SecureBlackboxPdfverifierException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    [System.Security.SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    internal SecureBlackboxPdfverifierException(zi e) : base(e) { }
  }

  /// <summary>
  /// Unlike the other argument classes, Charset here is public and settable, while OpId, Id and Obj
  /// have no setters, so the charset is the only thing a handler can change.
  /// </summary>
  public class PdfverifierSupercoreInterceptEventArgs : EventArgs {
    internal int _opId;
    public int OpId {
      get {return _opId;}
    }
    internal string _charset = null;
    internal string _id= null;
    public String Id {
      get {return _id;}
    }
    internal object _obj = null;
    public object Obj {
      get {return _obj;}
    }
    public string Charset {
      get{ return _charset;}
      set{ this._charset = value;}
    }

    public PdfverifierSupercoreInterceptEventArgs() { }
  }

  /// <summary>
  /// Kind, CertRDN, CACertRDN and Location are read-only to handlers; Action, which starts at 0, is
  /// the one value a handler can set.
  /// </summary>
  public class PdfverifierChainElementDownloadEventArgs : EventArgs {
    internal string Charset = null;
    internal int _Kind = 0;
    public int Kind {
      get {return _Kind;}
    }
    internal string _CertRDN  = null;
    public string CertRDN {
      get {return _CertRDN;}
    }
    internal string _CACertRDN  = null;
    public string CACertRDN {
      get {return _CACertRDN;}
    }
    internal string _Location  = null;
    public string Location {
      get {return _Location;}
    }
    internal int _Action = 0;
    public int Action {
      get {return _Action;}
      set {_Action = value;}
    }

    public PdfverifierChainElementDownloadEventArgs() { }
  }

  /// <summary>
  /// Carries only read-only data; unlike the download arguments it has no Location and no Action,
  /// so a handler cannot send a choice back through it.
  /// </summary>
  public class PdfverifierChainElementNeededEventArgs : EventArgs {
    internal string Charset = null;
    internal int _Kind = 0;
    public int Kind {
      get {return _Kind;}
    }
    internal string _CertRDN  = null;
    public string CertRDN {
      get {return _CertRDN;}
    }
    internal string _CACertRDN  = null;
    public string CACertRDN {
      get {return _CACertRDN;}
    }

    public PdfverifierChainElementNeededEventArgs() { }
  }

  /// <summary>
  /// All four values are read-only and stay at 0 or null until filled.
  /// </summary>
  public class PdfverifierChainValidatedEventArgs : EventArgs {
    internal string Charset = null;
    internal int _Index = 0;
    public int Index {
      get {return _Index;}
    }
    internal string _SubjectRDN  = null;
    public string SubjectRDN {
      get {return _SubjectRDN;}
    }
    internal int _ValidationResult = 0;
    public int ValidationResult {
      get {return _ValidationResult;}
    }
    internal int _ValidationDetails = 0;
    public int ValidationDetails {
      get {return _ValidationDetails;}
    }

    public PdfverifierChainValidatedEventArgs() { }
  }

  /// <summary>
  /// EventKind is a string rather than the int Kind used by the download and needed events; Action
  /// is the writable member.
  /// </summary>
  public class PdfverifierChainValidationProgressEventArgs : EventArgs {
    internal string Charset = null;
    internal string _EventKind = null;
    public String EventKind {
      get {return _EventKind;}
    }
    internal string _CertRDN  = null;
    public string CertRDN {
      get {return _CertRDN;}
    }
    internal string _CACertRDN  = null;
    public string CACertRDN {
      get {return _CACertRDN;}
    }
    internal int _Action = 0;
    public int Action {
      get {return _Action;}
      set {_Action = value;}
    }

    public PdfverifierChainValidationProgressEventArgs() { }
  }

  /// <summary>
  /// Cancel starts false and is the only member a handler can change.
  /// </summary>
  public class PdfverifierDocumentLoadedEventArgs : EventArgs {
    internal string Charset = null;
    internal bool _Cancel = false;
    public bool Cancel {
      get {return _Cancel;}
      set {_Cancel = value;}
    }

    public PdfverifierDocumentLoadedEventArgs() { }
  }

  /// <summary>
  /// CertUsed, IssuerRDN, SerialNumber, SubjectKeyID and NeedCredential are read-only; SkipThis,
  /// false by default, is the one writable flag.
  /// </summary>
  public class PdfverifierEncryptedEventArgs : EventArgs {
    internal string Charset = null;
    internal bool _CertUsed = false;
    public bool CertUsed {
      get {return _CertUsed;}
    }
    internal string _IssuerRDN  = null;
    public string IssuerRDN {
      get {return _IssuerRDN;}
    }
    /// <summary>
    /// The getter returns this array itself, so element changes a handler makes show up in the
    /// stored field.
    /// </summary>
    internal byte[] _SerialNumber = null;
    public byte[] SerialNumber {
      get {return _SerialNumber;}
    }
    internal byte[] _SubjectKeyID = null;
    public byte[] SubjectKeyID {
      get {return _SubjectKeyID;}
    }
    internal bool _NeedCredential = false;
    public bool NeedCredential {
      get {return _NeedCredential;}
    }
    internal bool _SkipThis = false;
    public bool SkipThis {
      get {return _SkipThis;}
      set {_SkipThis = value;}
    }

    public PdfverifierEncryptedEventArgs() { }
  }

  /// <summary>
  /// Pairs a numeric ErrorCode with its Description; both are read-only and start at 0 and null.
  /// </summary>
  public class PdfverifierErrorEventArgs : EventArgs {
    internal string Charset = null;
    internal int _ErrorCode = 0;
    public int ErrorCode {
      get {return _ErrorCode;}
    }
    internal string _Description  = null;
    public string Description {
      get {return _Description;}
    }

    public PdfverifierErrorEventArgs() { }
  }

  /// <summary>
  /// EventID and EventParam are plain strings, null until filled.
  /// </summary>
  public class PdfverifierNotificationEventArgs : EventArgs {
    internal string Charset = null;
    internal string _EventID = null;
    public String EventID {
      get {return _EventID;}
    }
    internal string _EventParam = null;
    public String EventParam {
      get {return _EventParam;}
    }

    public PdfverifierNotificationEventArgs() { }
  }

  /// <summary>
  /// ValidateSignature and ValidateChain both start false; they are the members a handler can set.
  /// </summary>
  public class PdfverifierSignatureFoundEventArgs : EventArgs {
    internal string Charset = null;
    internal int _Index = 0;
    public int Index {
      get {return _Index;}
    }
    internal string _IssuerRDN  = null;
    public string IssuerRDN {
      get {return _IssuerRDN;}
    }
    internal byte[] _SerialNumber = null;
    public byte[] SerialNumber {
      get {return _SerialNumber;}
    }
    internal byte[] _SubjectKeyID = null;
    public byte[] SubjectKeyID {
      get {return _SubjectKeyID;}
    }
    internal bool _CertFound = false;
    public bool CertFound {
      get {return _CertFound;}
    }
    internal bool _ValidateSignature = false;
    public bool ValidateSignature {
      get {return _ValidateSignature;}
      set {_ValidateSignature = value;}
    }
    internal bool _ValidateChain = false;
    public bool ValidateChain {
      get {return _ValidateChain;}
      set {_ValidateChain = value;}
    }

    public PdfverifierSignatureFoundEventArgs() { }
  }

  /// <summary>
  /// Has the same identifying fields as SignatureFound plus ValidationResult, and nothing in it is
  /// writable.
  /// </summary>
  public class PdfverifierSignatureValidatedEventArgs : EventArgs {
    internal string Charset = null;
    internal int _Index = 0;
    public int Index {
      get {return _Index;}
    }
    internal string _IssuerRDN  = null;
    public string IssuerRDN {
      get {return _IssuerRDN;}
    }
    internal byte[] _SerialNumber = null;
    public byte[] SerialNumber {
      get {return _SerialNumber;}
    }
    internal byte[] _SubjectKeyID = null;
    public byte[] SubjectKeyID {
      get {return _SubjectKeyID;}
    }
    internal int _ValidationResult = 0;
    public int ValidationResult {
      get {return _ValidationResult;}
    }

    public PdfverifierSignatureValidatedEventArgs() { }
  }

  /// <summary>
  /// Mirrors SignatureFound, but with ValidateTimestamp in place of ValidateSignature; both
  /// writable flags start false.
  /// </summary>
  public class PdfverifierTimestampFoundEventArgs : EventArgs {
    internal string Charset = null;
    internal int _Index = 0;
    public int Index {
      get {return _Index;}
    }
    internal string _IssuerRDN  = null;
    public string IssuerRDN {
      get {return _IssuerRDN;}
    }
    internal byte[] _SerialNumber = null;
    public byte[] SerialNumber {
      get {return _SerialNumber;}
    }
    internal byte[] _SubjectKeyID = null;
    public byte[] SubjectKeyID {
      get {return _SubjectKeyID;}
    }
    internal bool _CertFound = false;
    public bool CertFound {
      get {return _CertFound;}
    }
    internal bool _ValidateTimestamp = false;
    public bool ValidateTimestamp {
      get {return _ValidateTimestamp;}
      set {_ValidateTimestamp = value;}
    }
    internal bool _ValidateChain = false;
    public bool ValidateChain {
      get {return _ValidateChain;}
      set {_ValidateChain = value;}
    }

    public PdfverifierTimestampFoundEventArgs() { }
  }

  /// <summary>
  /// Time is kept as a string, not a DateTime; the three result values are ints that start at 0.
  /// </summary>
  public class PdfverifierTimestampValidatedEventArgs : EventArgs {
    internal string Charset = null;
    internal int _Index = 0;
    public int Index {
      get {return _Index;}
    }
    internal string _IssuerRDN  = null;
    public string IssuerRDN {
      get {return _IssuerRDN;}
    }
    internal byte[] _SerialNumber = null;
    public byte[] SerialNumber {
      get {return _SerialNumber;}
    }
    internal byte[] _SubjectKeyID = null;
    public byte[] SubjectKeyID {
      get {return _SubjectKeyID;}
    }
    internal string _Time  = null;
    public string Time {
      get {return _Time;}
    }
    internal int _ValidationResult = 0;
    public int ValidationResult {
      get {return _ValidationResult;}
    }
    internal int _ChainValidationResult = 0;
    public int ChainValidationResult {
      get {return _ChainValidationResult;}
    }
    internal int _ChainValidationDetails = 0;
    public int ChainValidationDetails {
      get {return _ChainValidationDetails;}
    }

    public PdfverifierTimestampValidatedEventArgs() { }
  }

  /// <summary>
  /// Host and CANames are read-only; CANames is a single string, not a collection.
  /// </summary>
  public class PdfverifierTLSCertNeededEventArgs : EventArgs {
    internal string Charset = null;
    internal string _Host  = null;
    public string Host {
      get {return _Host;}
    }
    internal string _CANames  = null;
    public string CANames {
      get {return _CANames;}
    }

    public PdfverifierTLSCertNeededEventArgs() { }
  }

  /// <summary>
  /// Accept starts false, so it stays false unless a handler sets it.
  /// </summary>
  public class PdfverifierTLSCertValidateEventArgs : EventArgs {
    internal string Charset = null;
    internal string _ServerHost  = null;
    public string ServerHost {
      get {return _ServerHost;}
    }
    internal string _ServerIP  = null;
    public string ServerIP {
      get {return _ServerIP;}
    }
    internal bool _Accept = false;
    public bool Accept {
      get {return _Accept;}
      set {_Accept = value;}
    }

    public PdfverifierTLSCertValidateEventArgs() { }
  }

  /// <summary>
  /// Abort starts false and is writable; the other members describe the connection and are
  /// read-only.
  /// </summary>
  public class PdfverifierTLSEstablishedEventArgs : EventArgs {
    internal string Charset = null;
    internal string _Host  = null;
    public string Host {
      get {return _Host;}
    }
    internal string _Version  = null;
    public string Version {
      get {return _Version;}
    }
    internal string _Ciphersuite  = null;
    public string Ciphersuite {
      get {return _Ciphersuite;}
    }
    internal byte[] _ConnectionId = null;
    public byte[] ConnectionId {
      get {return _ConnectionId;}
    }
    internal bool _Abort = false;
    public bool Abort {
      get {return _Abort;}
      set {_Abort = value;}
    }

    public PdfverifierTLSEstablishedEventArgs() { }
  }

  /// <summary>
  /// Holds only the host and a writable Abort flag that starts false.
  /// </summary>
  public class PdfverifierTLSHandshakeEventArgs : EventArgs {
    internal string Charset = null;
    internal string _Host  = null;
    public string Host {
      get {return _Host;}
    }
    internal bool _Abort = false;
    public bool Abort {
      get {return _Abort;}
      set {_Abort = value;}
    }

    public PdfverifierTLSHandshakeEventArgs() { }
  }

  /// <summary>
  /// Holds only a read-only host, with no flag for a handler to set.
  /// </summary>
  public class PdfverifierTLSShutdownEventArgs : EventArgs {
    internal string Charset = null;
    internal string _Host  = null;
    public string Host {
      get {return _Host;}
    }

    public PdfverifierTLSShutdownEventArgs() { }
  }

}
