/*
 * Supplies the licensing hook plus the exception and event-argument types for a CAdES verifier
 * component. A LicenseProvider subclass first looks for a saved runtime key in the LicenseContext.
 * If it finds one, it wraps the key in a sbx220w.K object and copies it onto the instance;
 * otherwise it fetches a key through sbx220w.f.S, saves it into the context and returns a K built
 * from null. The other classes only carry data: internal fields hold the values, public getters
 * expose them, and a few setters let handler code write a choice back.
 */
using System;
using System.CodeDom;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace nsoftware.SecureBlackbox {
  internal sealed class CadessignerExtraValues : LicenseProvider {
    /// <summary>
    /// The result depends on three things in turn: a null context returns null, a saved runtime key
    /// returns a K built from that key, and every other path falls through to a K built from null.
    /// </summary>
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      int status = 0;
      sbx220w.K license = null;
      // Without a context there is nowhere to read or save a key, so no license object is produced
      // at all.
      if (null == context) {
        return null;
      }
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string licenseKey = null;
        try {
          // A SecurityException is swallowed and leaves licenseKey null, so the code continues to
          // the key fetch below instead of failing.
          licenseKey = context.GetSavedLicenseKey(type, null);
        } catch (System.Security.SecurityException e) {
        }
        if (null != licenseKey) {
          // The key is passed as a NUL-terminated byte array in the system default encoding; for
          // example, "AB" becomes the three bytes 0x41 0x42 0x00 under an ASCII-compatible code
          // page.
          license = new sbx220w.K(System.Text.Encoding.Default.GetBytes(licenseKey + "\0"));
          // This step requires the instance to be a non-null Cadessigner: the cast throws for any
          // other type, and a null instance fails on the assignment.
          Cadessigner obj = (Cadessigner)instance;
                    obj.RuntimeLicense = licenseKey;
        }
        if (null != license) {
          return license;
        }
      }
      // This is true whenever control reaches it, because a non-null license has already been
      // returned above.
      if (null == license) {
        string savedLicenseKey = null;
        try {
          // Any exception from the fetch is swallowed and leaves savedLicenseKey null; status is
          // filled through ref but is not read again.
          savedLicenseKey = sbx220w.f.S(281, type, ref status);
        } catch (Exception e) {
        }
        if (null != savedLicenseKey) {
          // Only a non-null key is stored, so the next runtime lookup of GetSavedLicenseKey can
          // find it.
          context.SetSavedLicenseKey(type, savedLicenseKey);
        }
      }
      // This path returns a K built from null whether or not a key was fetched and saved.
      return new sbx220w.K(null);
    }
  }
  /// <summary>
  /// Serializable, with the protected constructor below, so the exception can cross serialization
  /// boundaries.
  /// </summary>
  [Serializable]
  public class SecureBlackboxCadesverifierException : SecureBlackboxException {
    
    public SecureBlackboxCadesverifierException() : base () 
                                       {}
    public SecureBlackboxCadesverifierException(string msg) : base(msg) 
                                      {}
    public SecureBlackboxCadesverifierException(string msg, Exception e) : base(msg, e) 
                           {}
    //For serialization support
    protected SecureBlackboxCadesverifierException(SerializationInfo info, StreamingContext context) : base(info, context)
    {}
    /// <summary>
    /// The override adds no fields of its own, so the serialized form is exactly that of the base
    /// exception.
    /// </summary>
    [System.Security.SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
    }

    /// <summary>
    /// Built from an sbx220w.zi value that goes straight to the base constructor.
    /// </summary>
    internal SecureBlackboxCadesverifierException(sbx220w.zi e) : base(e) {
    }
  }

  /// <summary>
  /// OpId, Id and Obj are read-only to handlers. Charset has a public setter here, while the other
  /// argument classes keep Charset as an internal field.
  /// </summary>
  public class CadesverifierSupercoreInterceptEventArgs : EventArgs {
    internal int _opId = 0;
    internal String _charset = null;
    public int OpId {
      get { return _opId; }
    }

    public String Id {
      get { return _id; }
    }

    public Object Obj {
      get { return _obj; }
    }

    public String Charset {
      get { return _charset; }
      set { _charset = value; }
    }
    /// <summary>
    /// These backing fields stay null until they are assigned internally.
    /// </summary>
    internal String _id = null;
    internal Object _obj = null;
  }

  /// <summary>
  /// Kind, the two RDNs and Location are read-only; Action is the only member a handler can write,
  /// and it starts at 0.
  /// </summary>
  public class CadesverifierChainElementDownloadEventArgs : EventArgs {
    public int Kind {
        get { return _Kind; }
    }
    public String CertRDN {
        get { return _CertRDN; }
    }
    public String CACertRDN {
        get { return _CACertRDN; }
    }

    public String Location {
        get { return _Location; }
    }

    public int Action {
            get { return _Action; }
      set { _Action = value; }
    }
    internal String Charset = null;
    internal int _Kind = 0;
    internal String _CertRDN = null;
    internal String _CACertRDN = null;
    internal String _Location = null;
    internal int _Action = 0;
  }

  /// <summary>
  /// Has no setters, so a handler can only read Kind and the two RDNs.
  /// </summary>
  public class CadesverifierChainElementNeededEventArgs : EventArgs {
    public int Kind {
        get { return _Kind; }
    }
    public String CertRDN {
        get { return _CertRDN; }
    }
    public String CACertRDN {
        get { return _CACertRDN; }
    }

    internal String Charset = null;
    internal int _Kind = 0;
    internal String _CertRDN = null;
    internal String _CACertRDN = null;
  }

  /// <summary>
  /// Every value is read-only, and the two integer results default to 0.
  /// </summary>
  public class CadesverifierChainValidatedEventArgs : EventArgs {
    public String SubjectRDN {
        get { return _SubjectRDN; }
    }
    public int ValidationResult {
        get { return _ValidationResult; }
    }
    public int ValidationDetails {
        get { return _ValidationDetails; }
    }
    internal String Charset = null;
    internal String _SubjectRDN = null;
    internal int _ValidationResult = 0;
    internal int _ValidationDetails = 0;
  }

  /// <summary>
  /// Unlike the download arguments, the kind is carried as a string here; Action is again the one
  /// writable member.
  /// </summary>
  public class CadesverifierChainValidationProgressEventArgs : EventArgs {
        /// <summary>
        /// Kind of validation event
        /// </summary>
    public String EventKind {
            get { return _EventKind; }
    }
        /// <summary>
        /// RDN of the certificate whose validity is being established
        /// </summary>
    public String CertRDN {
        get { return _CertRDN; }
    }
        /// <summary>
        /// RDN of the CA certificate which is being used to establish validity of the topmost certificate
        /// </summary>
    public String CACertRDN {
        get { return _CACertRDN; }
    }
        /// <summary>
        /// Validation action to be performed at this step
        /// </summary>

    public int Action {
            get { return _Action; }
      set { _Action = value; }
    }
    internal String Charset = null;
    internal String _EventKind = null;
    internal String _CertRDN = null;
    internal String _CACertRDN = null;
    internal int _Action = 0;
  }

  /// <summary>
  /// ErrorCode and Description are read-only, so a handler can observe the error but not change it.
  /// </summary>
  public class CadesverifierErrorEventArgs : EventArgs {
    public int ErrorCode {
        get { return _ErrorCode; }
    }
    public String Description {
        get { return _Description; }
    }
    internal String Charset = null;
    internal int _ErrorCode = 0;
    internal String _Description = null;
  }

  /// <summary>
  /// Fires when a protocol-specific event occurs.
  /// </summary>
  public class CadesverifierNotificationEventArgs : EventArgs {
    /// <summary>
    /// Both values are plain strings with no setter, and they default to null.
    /// </summary>
    public String EventID {
        get { return _EventID; }
    }
    public String EventParam {
        get { return _EventParam; }
    }
    internal String Charset = null;
    internal String _EventID = null;
    internal String _EventParam = null;
  }

  /// <summary>
  /// ValidateSignature and ValidateChain are the writable members and start as false. Last,
  /// CertFound and the identifiers (IssuerRDN, SerialNumber, SubjectKeyID) are read-only.
  /// </summary>
  public class CadesverifierSignatureFoundEventArgs : EventArgs {
    public int Scope {
        get { return _Scope; }
    }
    public String IssuerRDN {
        get { return _IssuerRDN; }
    }
    public byte[] SerialNumber {
        get { return _SerialNumber; }
    }
    public byte[] SubjectKeyID {
        get { return _SubjectKeyID; }
    }
    public bool CertFound {
        get { return _CertFound; }
    }
    public bool Last {
        get { return _Last; }
    }

    public bool ValidateSignature {
        get { return _ValidateSignature; }
      set { _ValidateSignature = value; }
    }
    public bool ValidateChain {
        get { return _ValidateChain; }
      set { _ValidateChain = value; }
    }
    internal String Charset = null;
    internal int _Scope = 0;
    internal String _IssuerRDN = null;
    internal byte[] _SerialNumber = null;
    internal byte[] _SubjectKeyID = null;
    internal bool _CertFound = false;
    internal bool _Last = false;
    internal bool _ValidateSignature = false;
    internal bool _ValidateChain = false;
  }

  /// <summary>
  /// Proceed is the only writable member and starts as false; the three result codes and Last are
  /// read-only.
  /// </summary>
  public class CadesverifierSignatureProcessedEventArgs : EventArgs {
    public int ValidationResult {
        get { return _ValidationResult; }
    }
    public int ChainValidationResult {
            get { return _ChainValidationResult; }
    }
    public int ChainValidationDetails {
            get { return _ChainValidationDetails; }
    }
    public bool Last {
            get { return _Last; }
    }
    public bool Proceed {
            get { return _Proceed; }
      set { _Proceed = value; }
    }
    internal String Charset = null;
    internal int _ValidationResult = 0;
    internal int _ChainValidationResult = 0;
    internal int _ChainValidationDetails = 0;
    internal bool _Last = false;
    internal bool _Proceed = false;
  }

  /// <summary>
  /// ValidationResult is read-only and Proceed is writable, with a default of false.
  /// </summary>
  public class CadesverifierSignatureValidatedEventArgs : EventArgs {
    public int ValidationResult {
        get { return _ValidationResult; }
    }
    public bool Proceed {
        get { return _Proceed; }
      set { _Proceed = value; }
    }
    internal String Charset = null;
    internal int _ValidationResult = 0;
    internal bool _Proceed = false;
  }

  /// <summary>
  /// Mirrors the signature-found arguments and adds TimestampType and Time, where Time is a string
  /// rather than a date type; ValidateTimestamp and ValidateChain start as false.
  /// </summary>
  public class CadesverifierTimestampFoundEventArgs : EventArgs {
    public int TimestampType {
        get { return _TimestampType; }
    }
    public String Time {
        get { return _Time; }
    }
    public String IssuerRDN {
        get { return _IssuerRDN; }
    }
    public byte[] SerialNumber {
        get { return _SerialNumber; }
    }
    public byte[] SubjectKeyID {
        get { return _SubjectKeyID; }
    }
    public bool CertFound {
        get { return _CertFound; }
    }
    public bool Last {
        get { return _Last; }
    }

    public bool ValidateTimestamp {
        get { return _ValidateTimestamp; }
      set { _ValidateTimestamp = value; }
    }
    public bool ValidateChain {
        get { return _ValidateChain; }
      set { _ValidateChain = value; }
    }
    internal String Charset = null;
    internal int _TimestampType = 0;
    internal String _Time = null;
    internal String _IssuerRDN = null;
    internal byte[] _SerialNumber = null;
    internal byte[] _SubjectKeyID = null;
    internal bool _CertFound = false;
    internal bool _Last = false;
    internal bool _ValidateTimestamp = false;
    internal bool _ValidateChain = false;
  }

  /// <summary>
  /// Has the same shape as the signature-processed arguments: three read-only results, Last, and a
  /// writable Proceed that defaults to false.
  /// </summary>
  public class CadesverifierTimestampProcessedEventArgs : EventArgs {
    public int ValidationResult {
        get { return _ValidationResult; }
    }
    public int ChainValidationResult {
            get { return _ChainValidationResult; }
    }
    public int ChainValidationDetails {
            get { return _ChainValidationDetails; }
    }
    public bool Last {
            get { return _Last; }
    }
    public bool Proceed {
            get { return _Proceed; }
      set { _Proceed = value; }
    }
    internal String Charset = null;
    internal int _ValidationResult = 0;
    internal int _ChainValidationResult = 0;
    internal int _ChainValidationDetails = 0;
    internal bool _Last = false;
    internal bool _Proceed = false;
  }

  /// <summary>
  /// ValidationResult is read-only and Proceed is writable, with a default of false.
  /// </summary>
  public class CadesverifierTimestampValidatedEventArgs : EventArgs {
    public int ValidationResult {
        get { return _ValidationResult; }
    }
    public bool Proceed {
        get { return _Proceed; }
      set { _Proceed = value; }
    }
    internal String Charset = null;
    internal int _ValidationResult = 0;
    internal bool _Proceed = false;
  }

  /// <summary>
  /// Host and CANames are read-only strings, and there is no setter.
  /// </summary>
  public class CadesverifierTLSCertNeededEventArgs : EventArgs {
    public String Host {
        get { return _Host; }
    }
    public String CANames {
        get { return _CANames; }
    }

    internal String Charset = null;
    internal String _Host = null;
    internal String _CANames = null;
  }

  /// <summary>
  /// Accept is the only writable member and defaults to false.
  /// </summary>
  public class CadesverifierTLSCertValidateEventArgs : EventArgs {
    public String ServerHost {
        get { return _ServerHost; }
    }
    public String ServerIP {
        get { return _ServerIP; }
    }
    public bool Accept {
        get { return _Accept; }
      set { _Accept = value; }
    }
    internal String Charset = null;
    internal String _ServerHost = null;
    internal String _ServerIP = null;
    internal bool _Accept = false;
  }

  /// <summary>
  /// Host, Version, Ciphersuite and ConnectionId are read-only; Abort is writable and starts as
  /// false.
  /// </summary>
  public class CadesverifierTLSEstablishedEventArgs : EventArgs {
    public String Host {
        get { return _Host; }
    }
    public String Version {
        get { return _Version; }
    }
    public String Ciphersuite {
        get { return _Ciphersuite; }
    }
    public byte[] ConnectionId {
        get { return _ConnectionId; }
    }
    public bool Abort {
        get { return _Abort; }
      set { _Abort = value; }
    }
    internal String Charset = null;
    internal String _Host = null;
    internal String _Version = null;
    internal String _Ciphersuite = null;
    internal byte[] _ConnectionId = null;
    internal bool _Abort = false;
  }

  /// <summary>
  /// Only Abort can be changed by a handler, and it defaults to false.
  /// </summary>
  public class CadesverifierTLSHandshakeEventArgs : EventArgs {
    public String Host {
        get { return _Host; }
    }
    public bool Abort {
        get { return _Abort; }
      set { _Abort = value; }
    }
    internal String Charset = null;
    internal String _Host = null;
    internal bool _Abort = false;
  }

  /// <summary>
  /// Carries a read-only Host alone.
  /// </summary>
  public class CadesverifierTLSShutdownEventArgs : EventArgs {
    public String Host {
        get { return _Host; }
    }

    internal String Charset = null;
    internal String _Host = null;
  }

}
