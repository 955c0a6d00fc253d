/*
 * Event argument classes for the SAML reader's events. Their values sit in internal fields written
 * from inside the assembly, while handlers see read-only properties plus a few settable ones they
 * can change in response.
 */
using System;

namespace nsoftware.SecureBlackbox {
 public class SAMLReaderSupercoreInterceptEventArgs : System.EventArgs {

  /// <summary>
  /// Charset is the only writable member here; OpId, Id and Obj are read-only to handlers.
  /// </summary>
  internal String _charset;  internal int _opId;  internal String _id;  internal Object _obj; 
// OpId Property

  public int OpId {
   get {
    return _opId;
   }
  }


// Id Property

  public String Id {
   get {
    return _id;
   }
  }


// Obj Property

  public Object Obj {
   get {
    return _obj;
   }
  }



// Charset Property

  public String Charset {
   get {
    return this._charset;
   }
   set {
    this._charset = value;
   }
  }


// Default constructor

  public SAMLReaderSupercoreInterceptEventArgs () {
  }


} // class SAMLReaderSupercoreInterceptEventArgs




 public class SAMLReaderEncryptedEventArgs : System.EventArgs {

  /// <summary>
  /// SkipThis is the one property a handler can set; the certificate identifiers and NeedCredential
  /// are read-only.
  /// </summary>
  internal String Charset;  internal String _IssuerRDN;  internal byte[] _SerialNumber;  internal byte[] _SubjectKeyID;  internal bool _NeedCredential;  internal bool _SkipThis; 
// IssuerRDN Property

  public String IssuerRDN {
   get {
    return _IssuerRDN;
   }
  }


// SerialNumber Property

  public byte[] SerialNumber {
   get {
    // Returns the stored array itself, not a copy, so a handler that edits its bytes changes the
    // event's data; the other byte[] properties in this file behave the same way.
    return _SerialNumber;
   }
  }


// SubjectKeyID Property

  public byte[] SubjectKeyID {
   get {
    return _SubjectKeyID;
   }
  }


// NeedCredential Property

  public bool NeedCredential {
   get {
    return _NeedCredential;
   }
  }



// SkipThis Property

  public bool SkipThis {
   get {
    return this._SkipThis;
   }
   set {
    this._SkipThis = value;
   }
  }


// Default constructor

  public SAMLReaderEncryptedEventArgs () {
  }


} // class SAMLReaderEncryptedEventArgs




 public class SAMLReaderErrorEventArgs : System.EventArgs {

  /// <summary>
  /// All public members are read-only; the event carries an error code and a description and takes
  /// no response from the handler.
  /// </summary>
  internal String Charset;  internal int _ErrorCode;  internal String _Description; 
// ErrorCode Property

  public int ErrorCode {
   get {
    return _ErrorCode;
   }
  }


// Description Property

  public String Description {
   get {
    return _Description;
   }
  }


// Default constructor

  public SAMLReaderErrorEventArgs () {
  }


} // class SAMLReaderErrorEventArgs




 public class SAMLReaderNotificationEventArgs : System.EventArgs {

  internal String Charset;  internal String _EventID;  internal String _EventParam; 
// EventID Property

  public String EventID {
   get {
    return _EventID;
   }
  }


// EventParam Property

  public String EventParam {
   get {
    return _EventParam;
   }
  }


// Default constructor

  public SAMLReaderNotificationEventArgs () {
  }


} // class SAMLReaderNotificationEventArgs




 public class SAMLReaderSignatureFoundEventArgs : System.EventArgs {

  /// <summary>
  /// Validate is the only writable property; Scope, CertFound and the certificate identifiers come
  /// in through internal fields.
  /// </summary>
  internal String Charset;  internal int _Scope;  internal String _IssuerRDN;  internal byte[] _SerialNumber;  internal byte[] _SubjectKeyID;  internal bool _CertFound;  internal bool _Validate; 
// Scope Property

  public int Scope {
   get {
    return _Scope;
   }
  }


// IssuerRDN Property

  public String IssuerRDN {
   get {
    return _IssuerRDN;
   }
  }


// SerialNumber Property

  public byte[] SerialNumber {
   get {
    return _SerialNumber;
   }
  }


// SubjectKeyID Property

  public byte[] SubjectKeyID {
   get {
    return _SubjectKeyID;
   }
  }


// CertFound Property

  public bool CertFound {
   get {
    return _CertFound;
   }
  }



// Validate Property

  public bool Validate {
   get {
    return this._Validate;
   }
   set {
    this._Validate = value;
   }
  }


// Default constructor

  public SAMLReaderSignatureFoundEventArgs () {
  }


} // class SAMLReaderSignatureFoundEventArgs




 public class SAMLReaderSignatureValidatedEventArgs : System.EventArgs {

  /// <summary>
  /// Carries the same identifiers as the signature-found event, with a writable ValidationResult in
  /// place of Validate.
  /// </summary>
  internal String Charset;  internal int _Scope;  internal String _IssuerRDN;  internal byte[] _SerialNumber;  internal byte[] _SubjectKeyID;  internal int _ValidationResult; 
// Scope Property

  public int Scope {
   get {
    return _Scope;
   }
  }


// IssuerRDN Property

  public String IssuerRDN {
   get {
    return _IssuerRDN;
   }
  }


// SerialNumber Property

  public byte[] SerialNumber {
   get {
    return _SerialNumber;
   }
  }


// SubjectKeyID Property

  public byte[] SubjectKeyID {
   get {
    return _SubjectKeyID;
   }
  }



// ValidationResult Property

  public int ValidationResult {
   // The setter lets a handler replace the result it was given; no range check is applied to the
   // new value.
   get {
    return this._ValidationResult;
   }
   set {
    this._ValidationResult = value;
   }
  }


// Default constructor

  public SAMLReaderSignatureValidatedEventArgs () {
  }


} // class SAMLReaderSignatureValidatedEventArgs

} // namespace nsoftware.SecureBlackbox
