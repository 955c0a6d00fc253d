/*
 * Wraps a SamlMessageLoader so that reading a SAML message works as a component with events and
 * typed properties. Open, OpenBytes, OpenFile and OpenStream hand the input to the loader. After
 * that, each object-valued property builds a fresh public wrapper around the loader's current
 * object, or returns null when the loader holds none. Every public method first passes a one-time
 * runtime-license gate kept in rtk_pass, which the constructor may already have opened. The
 * constructor hands this instance to the loader. The Fire methods turn callback arguments into
 * event-args objects, copy handler edits back through one-element arrays, and route handler
 * exceptions to OnError and to the loader's error slot. Loader errors reach callers as
 * SecureBlackboxSAMLReaderException, or as SecureBlackboxException for the list-valued properties.
 */
using System;
using System.ComponentModel;
using Core;
using System.IO;
using Neo;

namespace nsoftware.SecureBlackbox {

public class SAMLReader: IDisposable, ISupercoreEvents, IEncryptedSignatureEvents {
  /// <summary>
  /// The loader behind almost every member: properties read from it on each access and methods
  /// forward to it, so its state is the reader's state.
  /// </summary>
  private SamlMessageLoader _wrapped;
  /// <summary>
  /// Created once in the constructor and given to the loader together with this instance. SyncRoot
  /// does not return this field directly; it goes through the loader's context instead.
  /// </summary>
  private object syncObj;
  /// <summary>
  /// Runtime license key. It stays null until it is passed to the constructor, resolved by the
  /// RuntimeLicense getter or assigned through its setter, and it is what each license check
  /// receives.
  /// </summary>
  private string rtk;
  /// <summary>
  /// Becomes true once a license check succeeds or the constructor sees FeatureFlags.IsSupported().
  /// While it is false, every public method call runs the check again before doing any work.
  /// </summary>
  private bool rtk_pass;
  /// <summary>
  /// Released and set back to null in MyDispose when it is not null.
  /// </summary>
  private License lob;

  /// <summary>Allows to work with underlying SBB component.</summary>
  public delegate void OnSupercoreInterceptHandler(object sender, SAMLReaderSupercoreInterceptEventArgs e);
  /// <summary>
  /// Each event is raised only from its matching Fire method below, and each Fire method builds no
  /// event-args object at all when nobody is subscribed.
  /// </summary>
  [Description("Allows to work with underlying SBB component.")]
  public event OnSupercoreInterceptHandler OnSupercoreIntercept;
  /// <summary>Notifies the application that the assertion is encrypted and provides recipient certificate details.</summary>
  public delegate void OnEncryptedHandler(object sender, SAMLReaderEncryptedEventArgs e);
  [Description("Notifies the application that the assertion is encrypted and provides recipient certificate details.")]
  public event OnEncryptedHandler OnEncrypted;
  /// <summary>Fires to report an error condition.</summary>
  public delegate void OnErrorHandler(object sender, SAMLReaderErrorEventArgs e);
  [Description("Fires to report an error condition.")]
  public event OnErrorHandler OnError;
  /// <summary>This event notifies the application about an underlying control flow event.</summary>
  public delegate void OnNotificationHandler(object sender, SAMLReaderNotificationEventArgs e);
  [Description("This event notifies the application about an underlying control flow event.")]
  public event OnNotificationHandler OnNotification;
  /// <summary>Signifies the start of signature validation.</summary>
  public delegate void OnSignatureFoundHandler(object sender, SAMLReaderSignatureFoundEventArgs e);
  [Description("Signifies the start of signature validation.")]
  public event OnSignatureFoundHandler OnSignatureFound;
  /// <summary>Reports the signature validation result.</summary>
  public delegate void OnSignatureValidatedHandler(object sender, SAMLReaderSignatureValidatedEventArgs e);
  [Description("Reports the signature validation result.")]
  public event OnSignatureValidatedHandler OnSignatureValidated;

  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  public object SyncRoot {
    // Returns the loader's context object, not the syncObj field, so a value set earlier through
    // the setter is what a later read returns.
    get {
      return _wrapped.GetContext();
    }
    set {
      // Replaces the loader's context object. The value goes straight to the loader without a null
      // check.
      _wrapped.SetContext(value);
    }
  }

  ///<exclude/>
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
    // With no subscriber the call returns at once, and nothing reaches OnError or the loader.
    if (OnSupercoreIntercept != null) {
      SAMLReaderSupercoreInterceptEventArgs e = new SAMLReaderSupercoreInterceptEventArgs();
      // Charset on every event-args object in this class is filled from the loader's GetName at
      // the moment the event fires.
      e.Charset = _wrapped.GetName();
      e._opId = opId;
      e._id = id;
      e._obj = sbbObj;
      // A throwing handler does not unwind into the caller. The exception is caught here and
      // turned into an error record instead.
      try {
        OnSupercoreIntercept(this, e);
      }
      catch (Exception oEx) {
        // Error code -1 marks a failure inside an application handler, and the message names the
        // event. For example, a handler throwing with message "x" gives "An unhandled error
        // occurred in the SupercoreIntercept event handler: x".
        SecureBlackboxErrorBase oErr = new SecureBlackboxErrorBase(oEx, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + oEx.Message);
        // OnError is raised directly here rather than through FireError, so its args carry no
        // Charset, and an exception thrown by the OnError handler itself is not caught in this
        // method.
        if (OnError != null) {
          SAMLReaderErrorEventArgs errEventArguments = new SAMLReaderErrorEventArgs();
          errEventArguments._ErrorCode = oErr.GetErrorCode();
          errEventArguments._Description = oErr.GetDescription();
          OnError(this, errEventArguments);
        }
        // The error is stored in the loader through SetError whether or not OnError has a
        // subscriber.
        _wrapped.SetError(oErr);
      }
    }
  }

  ///<exclude/>
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireEncrypted(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool needCredential, bool[] skipThis) {
    // skipThis works as an in/out slot: only element 0 is read into the args and written back
    // afterwards. The caller must therefore pass an array with at least one element.
    if (OnEncrypted != null) {
      SAMLReaderEncryptedEventArgs e = new SAMLReaderEncryptedEventArgs();
      e.Charset = _wrapped.GetName();
      e._IssuerRDN = issuerRDN;
      e._SerialNumber = serialNumber;
      e._SubjectKeyID = subjectKeyID;
      e._NeedCredential = needCredential;
      e._SkipThis = skipThis[0];
      try {
        // The handler reads the recipient's issuer, serial number and subject key ID from the args
        // and may change SkipThis.
        OnEncrypted(this, e);
      }
      catch (Exception oEx) {
        SecureBlackboxErrorBase oErr = new SecureBlackboxErrorBase(oEx, -1, "An unhandled error occurred in the Encrypted event handler: " + oEx.Message);
        if (OnError != null) {
          SAMLReaderErrorEventArgs errEventArguments = new SAMLReaderErrorEventArgs();
          errEventArguments._ErrorCode = oErr.GetErrorCode();
          errEventArguments._Description = oErr.GetDescription();
          OnError(this, errEventArguments);
        }
        _wrapped.SetError(oErr);
      }

      // The write-back comes after the try/catch, so a SkipThis value the handler set before
      // throwing still reaches the caller. With no subscriber the slot keeps its incoming value.
      skipThis[0] = e._SkipThis;
    }
  }

  ///<exclude/>
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    // Unlike the other Fire methods, an exception from the OnError handler is not reported through
    // OnError again, which would re-enter the same handler. The failure goes only to the loader.
    if (OnError != null) {
      SAMLReaderErrorEventArgs e = new SAMLReaderErrorEventArgs();
      e.Charset = _wrapped.GetName();
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        OnError(this, e);
      }
      catch (Exception oEx) {
        // The message is built the same way as in the other Fire methods, with error code -1 and
        // the event name Error.
        SecureBlackboxErrorBase oErr = new SecureBlackboxErrorBase(oEx, -1, "An unhandled error occurred in the Error event handler: " + oEx.Message);
        _wrapped.SetError(oErr);
      }
    }
  }

  ///<exclude/>
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireNotification(string eventID, string eventParam) {
    // eventID and eventParam are passed through unchanged. This method does not interpret them.
    if (OnNotification != null) {
      SAMLReaderNotificationEventArgs e = new SAMLReaderNotificationEventArgs();
      e.Charset = _wrapped.GetName();
      e._EventID = eventID;
      e._EventParam = eventParam;
      try {
        OnNotification(this, e);
      }
      catch (Exception oEx) {
        SecureBlackboxErrorBase oErr = new SecureBlackboxErrorBase(oEx, -1, "An unhandled error occurred in the Notification event handler: " + oEx.Message);
        if (OnError != null) {
          SAMLReaderErrorEventArgs errEventArguments = new SAMLReaderErrorEventArgs();
          errEventArguments._ErrorCode = oErr.GetErrorCode();
          errEventArguments._Description = oErr.GetDescription();
          OnError(this, errEventArguments);
        }
        _wrapped.SetError(oErr);
      }
    }
  }

  ///<exclude/>
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireSignatureFound(int scope, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validate) {
    // validate works like skipThis in FireEncrypted: validate[0] seeds e._Validate, and afterwards
    // it receives the handler's choice.
    if (OnSignatureFound != null) {
      SAMLReaderSignatureFoundEventArgs e = new SAMLReaderSignatureFoundEventArgs();
      e.Charset = _wrapped.GetName();
      e._Scope = scope;
      e._IssuerRDN = issuerRDN;
      e._SerialNumber = serialNumber;
      e._SubjectKeyID = subjectKeyID;
      e._CertFound = certFound;
      // certFound and scope are input only. Validate is the one field of these args that is copied
      // back to the caller.
      e._Validate = validate[0];
      try {
        OnSignatureFound(this, e);
      }
      catch (Exception oEx) {
        SecureBlackboxErrorBase oErr = new SecureBlackboxErrorBase(oEx, -1, "An unhandled error occurred in the SignatureFound event handler: " + oEx.Message);
        if (OnError != null) {
          SAMLReaderErrorEventArgs errEventArguments = new SAMLReaderErrorEventArgs();
          errEventArguments._ErrorCode = oErr.GetErrorCode();
          errEventArguments._Description = oErr.GetDescription();
          OnError(this, errEventArguments);
        }
        _wrapped.SetError(oErr);
      }

      // Copied back even when the handler threw after changing Validate. With no subscriber,
      // validate[0] is left as the caller set it.
      validate[0] = e._Validate;
    }
  }

  ///<exclude/>
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireSignatureValidated(int scope, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int[] validationResult) {
    // validationResult[0] carries the integer result in and out, so a handler can replace the
    // result that the caller then sees.
    if (OnSignatureValidated != null) {
      SAMLReaderSignatureValidatedEventArgs e = new SAMLReaderSignatureValidatedEventArgs();
      e.Charset = _wrapped.GetName();
      e._Scope = scope;
      e._IssuerRDN = issuerRDN;
      e._SerialNumber = serialNumber;
      e._SubjectKeyID = subjectKeyID;
      e._ValidationResult = validationResult[0];
      try {
        OnSignatureValidated(this, e);
      }
      catch (Exception oEx) {
        SecureBlackboxErrorBase oErr = new SecureBlackboxErrorBase(oEx, -1, "An unhandled error occurred in the SignatureValidated event handler: " + oEx.Message);
        if (OnError != null) {
          SAMLReaderErrorEventArgs errEventArguments = new SAMLReaderErrorEventArgs();
          errEventArguments._ErrorCode = oErr.GetErrorCode();
          errEventArguments._Description = oErr.GetDescription();
          OnError(this, errEventArguments);
        }
        _wrapped.SetError(oErr);
      }

      // Written after the catch block. If the handler threw, the caller gets whatever value
      // e._ValidationResult held at that moment.
      validationResult[0] = e._ValidationResult;
    }
  }

  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SAMLReader")]
  [ReadOnly(true)]
  [Description("Provides access to SAML artifact object.")]
  public SAMLArtifact Artifact {
    // Every object-valued getter below follows this pattern: ask the loader for its current
    // object, return null if there is none, otherwise wrap it in a new public object. Two reads
    // therefore give two distinct wrappers.
    get {
      try {
        ArtifactState _SAMLArtifactObj;
        _SAMLArtifactObj = _wrapped.GetArtifactMessage();
        // A null from the loader is passed on as null, not turned into an empty wrapper.
        if (_SAMLArtifactObj == null) return null; return new SAMLArtifact(_SAMLArtifactObj);
      }
      catch (SecureBlackboxErrorBase _e) {
        // Library errors are rethrown as the reader-specific exception type, which carries the
        // original error.
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
  }

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeArtifact() {
    // The designer looks up ShouldSerializeX by name. Returning false keeps this read-only
    // snapshot out of generated code.
    return false;
  }


  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("SAMLReader")]
  [Description("Contains a list of attributes included in the processed element.")]
  public SAMLAttributeList Attributes {
    // Collection-valued properties rethrow loader errors as SecureBlackboxException, not as
    // SecureBlackboxSAMLReaderException like the single-object properties do.
    get {
      try {
        SamlAttributeCollection _SAMLAttributeListObj;
        _SAMLAttributeListObj = _wrapped.GetAttributes();
        // The list wrapper gets the flag true and index 0, while Certificates passes false.
        if (_SAMLAttributeListObj == null) return null; return new SAMLAttributeList(_SAMLAttributeListObj, true, 0);
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxException(_e);
      }
    }
  }


  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SAMLReader")]
  [ReadOnly(true)]
  [Description("Use this property to access the AuthnQuery element of the SAML message.")]
  public SAMLAuthnQuery AuthnQuery {
    get {
      try {
        AuthnQueryState _SAMLAuthnQueryObj;
        // Reads whatever AuthnQuery object the loader holds after the last load. Null means the
        // loader has none.
        _SAMLAuthnQueryObj = _wrapped.GetAuthnQuery();
        if (_SAMLAuthnQueryObj == null) return null; return new SAMLAuthnQuery(_SAMLAuthnQueryObj);
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
  }

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeAuthnQuery() {
    return false;
  }


  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SAMLReader")]
  [ReadOnly(true)]
  [Description("Use this property to access the AuthnRequest element of the SAML message.")]
  public SAMLAuthnRequest AuthnRequest {
    get {
      try {
        AuthnRequestState _SAMLAuthnRequestObj;
        // Same pattern as the AuthnQuery property, using the loader's GetAuthnRequest.
        _SAMLAuthnRequestObj = _wrapped.GetAuthnRequest();
        if (_SAMLAuthnRequestObj == null) return null; return new SAMLAuthnRequest(_SAMLAuthnRequestObj);
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
  }

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeAuthnRequest() {
    return false;
  }


  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SAMLReader")]
  [ReadOnly(true)]
  [Description("Check this property to access the AuthzDecisionQuery element of the SAML message.")]
  public SAMLAuthzDecisionQuery AuthzDecisionQuery {
    get {
      try {
        AuthzDecisionQueryState _SAMLAuthzDecisionQueryObj;
        _SAMLAuthzDecisionQueryObj = _wrapped.GetAuthzDecisionQuery();
        if (_SAMLAuthzDecisionQueryObj == null) return null; return new SAMLAuthzDecisionQuery(_SAMLAuthzDecisionQueryObj);
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
  }

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeAuthzDecisionQuery() {
    return false;
  }


  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SAMLReader")]
  [ReadOnly(true)]
  [Description("Provides the details of the SAML binding.")]
  public SAMLBinding Binding {
    get {
      try {
        BindingState _SAMLBindingObj;
        // The loader's binding settings are exposed read-only. Whether binding processing runs at
        // all is switched by UseBinding.
        _SAMLBindingObj = _wrapped.GetBindingSettings();
        if (_SAMLBindingObj == null) return null; return new SAMLBinding(_SAMLBindingObj);
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
  }

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeBinding() {
    return false;
  }


  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SAMLReader")]
  [Description("Sets the key for validating the signature over the redirect binding.")]
  public CryptoKey BindingKey {
    get {
      try {
        CryptoKey2 _CryptoKeyObj;
        // Reads the loader's key material. A new CryptoKey wrapper is built on each read.
        _CryptoKeyObj = _wrapped.GetKeyMaterial();
        if (_CryptoKeyObj == null) return null; return new CryptoKey(_CryptoKeyObj);
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
    set {
      try {
        // Setting null clears the loader's key material. Otherwise the object returned by the
        // wrapper's Unwrap is handed over.
        _wrapped.SetKeyMaterial((value == null) ? null : value.Unwrap());
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
  }

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeBindingKey() {
    // Unlike the read-only snapshots, this key is serialized by the designer only when one is set.
    // The check calls the getter and so the loader.
    return this.BindingKey != null;
  }


  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("SAMLReader")]
  [Description("The known sender certificates to be used for SAML message validation.")]
  public CertificateList Certificates {
    get {
      try {
        CertificateList2 _CertificateListObj;
        _CertificateListObj = _wrapped.GetKnownCertificates();
        // Wraps the loader's known-certificate list with flag false, unlike the collection
        // snapshots, which pass true.
        if (_CertificateListObj == null) return null; return new CertificateList(_CertificateListObj, false, 0);
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxException(_e);
      }
    }
    set {
      try {
        // The list goes to the loader as the CertificateList2 behind GetUnderlyingObject, by a
        // cast. Null clears the known certificates.
        _wrapped.SetKnownCertificates((value == null) ? (null) : (CertificateList2)value.GetUnderlyingObject ());
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxException(_e);
      }
    }
  }

  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("SAMLReader")]
  [Description("Contains a list of conditions included in the currently processed object, such as a pinned assertion.")]
  public SAMLConditionList Conditions {
    get {
      try {
        ConditionCollection _SAMLConditionListObj;
        _SAMLConditionListObj = _wrapped.GetConditions();
        // Built from the loader's GetConditions on each read, or null when the loader has no
        // conditions.
        if (_SAMLConditionListObj == null) return null; return new SAMLConditionList(_SAMLConditionListObj, true, 0);
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxException(_e);
      }
    }
  }


  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SAMLReader")]
  [Description("Specifies a decryption certificate.")]
  public Certificate DecryptionCertificate {
    get {
      try {
        CertificateEntry _CertificateObj;
        // Reads the certificate the loader holds for decryption through GetEncryptionCert.
        _CertificateObj = _wrapped.GetEncryptionCert();
        if (_CertificateObj == null) return null; return new Certificate(_CertificateObj);
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
    set {
      try {
        // Null clears the decryption certificate. Otherwise the Unwrap result of the wrapper is
        // stored in the loader.
        _wrapped.SetEncryptionCert((value == null) ? null : value.Unwrap());
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
  }

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeDecryptionCertificate() {
    // Serialized by the designer only when a certificate is set.
    return this.DecryptionCertificate != null;
  }


  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SAMLReader")]
  [ReadOnly(true)]
  [Description("Use this property to access the LogoutRequest element of the SAML message.")]
  public SAMLLogoutRequest LogoutRequest {
    get {
      try {
        LogoutRequestCore _SAMLLogoutRequestObj;
        // Same wrapper-or-null pattern, using the loader's GetLogoutRequest.
        _SAMLLogoutRequestObj = _wrapped.GetLogoutRequest();
        if (_SAMLLogoutRequestObj == null) return null; return new SAMLLogoutRequest(_SAMLLogoutRequestObj);
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
  }

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeLogoutRequest() {
    return false;
  }


  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SAMLReader")]
  [ReadOnly(true)]
  [Description("Use this property to access the ManageNameIDRequest element of the SAML message.")]
  public SAMLManageNameIDRequest ManageNameIDRequest {
    get {
      try {
        NameIdRequestCore _SAMLManageNameIDRequestObj;
        // Same wrapper-or-null pattern, using the loader's GetManageNameIdRequest.
        _SAMLManageNameIDRequestObj = _wrapped.GetManageNameIdRequest();
        if (_SAMLManageNameIDRequestObj == null) return null; return new SAMLManageNameIDRequest(_SAMLManageNameIDRequestObj);
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
  }

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeManageNameIDRequest() {
    return false;
  }


  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SAMLReader")]
  [ReadOnly(true)]
  [Description("Provides access to the Message element of the message.")]
  public SAMLMessage Message {
    get {
      try {
        MessageCore _SAMLMessageObj;
        // The message-level object comes from the loader's GetHeader.
        _SAMLMessageObj = _wrapped.GetHeader();
        if (_SAMLMessageObj == null) return null; return new SAMLMessage(_SAMLMessageObj);
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
  }

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeMessage() {
    return false;
  }


  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SAMLReader")]
  [ReadOnly(true)]
  [Description("Use this property to access the NameIDMappingRequest element of the SAML message.")]
  public SAMLNameIDMappingRequest NameIDMappingRequest {
    get {
      try {
        NameIdMappingRequestCore _SAMLNameIDMappingRequestObj;
        // Same wrapper-or-null pattern, using the loader's GetNameIdMapping.
        _SAMLNameIDMappingRequestObj = _wrapped.GetNameIdMapping();
        if (_SAMLNameIDMappingRequestObj == null) return null; return new SAMLNameIDMappingRequest(_SAMLNameIDMappingRequestObj);
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
  }

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeNameIDMappingRequest() {
    return false;
  }


  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SAMLReader")]
  [ReadOnly(true)]
  [Description("Contains information about the pinned assertion.")]
  public SAMLAssertion PinnedAssertion {
    get {
      try {
        AssertionCore _SAMLAssertionObj;
        // Reads the loader's current assertion. PinAssertion is the method that passes an
        // assertion index to the loader.
        _SAMLAssertionObj = _wrapped.GetAssertion();
        if (_SAMLAssertionObj == null) return null; return new SAMLAssertion(_SAMLAssertionObj);
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
  }

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializePinnedAssertion() {
    return false;
  }


  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("SAMLReader")]
  [ReadOnly(true)]
  [Description("The proxy server settings.")]
  public ProxySettings Proxy {
    get {
      try {
        ProxyOptions _ProxySettingsObj;
        // There is no setter. The returned object is built around the loader's GetExtraSettings
        // result on each read.
        _ProxySettingsObj = _wrapped.GetExtraSettings();
        if (_ProxySettingsObj == null) return null; return new ProxySettings(_ProxySettingsObj);
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
  }

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeProxy() {
    return false;
  }


  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SAMLReader")]
  [ReadOnly(true)]
  [Description("Use this property to access the details of the SAML response element.")]
  public SAMLResponse Response {
    get {
      try {
        ResponseCore _SAMLResponseObj;
        // The response object comes from the loader's GetStatusResponse.
        _SAMLResponseObj = _wrapped.GetStatusResponse();
        if (_SAMLResponseObj == null) return null; return new SAMLResponse(_SAMLResponseObj);
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
  }

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeResponse() {
    return false;
  }


  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("SAMLReader")]
  [Description("Provides access to the AuthnRequest scoping IDP list.")]
  public SAMLIDPEntryList ScopingIDPs {
    get {
      try {
        IdpEntryCollection _SAMLIDPEntryListObj;
        _SAMLIDPEntryListObj = _wrapped.GetIdpList();
        // Wrapped with flag true and index 0, like the other collection snapshots.
        if (_SAMLIDPEntryListObj == null) return null; return new SAMLIDPEntryList(_SAMLIDPEntryListObj, true, 0);
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxException(_e);
      }
    }
  }


  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SAMLReader")]
  [ReadOnly(true)]
  [Description("Provides access to the SAML security properties.")]
  public SAMLSecuritySettings Security {
    get {
      try {
        SettingsData _SAMLSecuritySettingsObj;
        // The security settings object comes from the loader's GetHolder.
        _SAMLSecuritySettingsObj = _wrapped.GetHolder();
        if (_SAMLSecuritySettingsObj == null) return null; return new SAMLSecuritySettings(_SAMLSecuritySettingsObj);
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
  }

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeSecurity() {
    return false;
  }


  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SAMLReader")]
  [ReadOnly(true)]
  [Description("The certificate of the signature creator.")]
  public Certificate SigningCertificate {
    get {
      try {
        CertificateEntry _CertificateObj;
        // Read-only: this is built from the loader's GetSigningCert, has no setter and is never
        // serialized by the designer.
        _CertificateObj = _wrapped.GetSigningCert();
        if (_CertificateObj == null) return null; return new Certificate(_CertificateObj);
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
  }

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeSigningCertificate() {
    return false;
  }


  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("SAMLReader")]
  [ReadOnly(true)]
  [Description("Manages network connection settings.")]
  public SocketSettings SocketSettings {
    get {
      try {
        SocketSettingsStore _SocketSettingsObj;
        // There is no setter. Each read wraps the loader's GetProtocolSettings result anew.
        _SocketSettingsObj = _wrapped.GetProtocolSettings();
        if (_SocketSettingsObj == null) return null; return new SocketSettings(_SocketSettingsObj);
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
  }

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeSocketSettings() {
    return false;
  }


  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("SAMLReader")]
  [Description("Provides the details of statements included with the assertion.")]
  public SAMLAssertionStatementList Statements {
    get {
      try {
        AssertionStatementCollection _SAMLAssertionStatementListObj;
        _SAMLAssertionStatementListObj = _wrapped.GetStatements();
        // Built from the loader's statement collection on each read.
        if (_SAMLAssertionStatementListObj == null) return null; return new SAMLAssertionStatementList(_SAMLAssertionStatementListObj, true, 0);
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxException(_e);
      }
    }
  }


  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("SAMLReader")]
  [Description("Returns a list of subject confirmations from the pinned assertion or SubjectQuery element.")]
  public SAMLSubjectConfirmationList SubjectConfirmations {
    get {
      try {
        SubjectConfirmationCollection _SAMLSubjectConfirmationListObj;
        _SAMLSubjectConfirmationListObj = _wrapped.GetSubjectConfirmations();
        // Built from the loader's subject-confirmation collection on each read.
        if (_SAMLSubjectConfirmationListObj == null) return null; return new SAMLSubjectConfirmationList(_SAMLSubjectConfirmationListObj, true, 0);
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxException(_e);
      }
    }
  }

  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("SAMLReader")]
  [ReadOnly(true)]
  [Description("Manages TLS layer settings.")]
  public TLSSettings TLSSettings {
    get {
      try {
        TlsSettingsData _TLSSettingsObj;
        // There is no setter. Each read wraps the loader's GetProfileSettings result anew.
        _TLSSettingsObj = _wrapped.GetProfileSettings();
        if (_TLSSettingsObj == null) return null; return new TLSSettings(_TLSSettingsObj);
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
  }

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeTLSSettings() {
    return false;
  }


  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SAMLReader")]
  [ReadOnly(true)]
  [Description("Returns the content of the ArtifactResolve query.")]
  [DefaultValue("")]
  public string ArtifactResolveQuery {
    get {
      try {
        // Passes the loader's string through unchanged, with no null-to-empty mapping at this
        // level.
        return _wrapped.GetArtifact();
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
  }


  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SAMLReader")]
  [ReadOnly(true)]
  [DefaultValue(0)]
  [Description("Returns the number of assertions in the SAML message.")]
  public int AssertionCount {
    get {
      try {
        // Read live from the loader on every access, so the value changes after each Open call or
        // Reset.
        return _wrapped.GetAssertionCount();
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
  }


  [Browsable(true)]
  [Category("SAMLReader")]
  [DefaultValue(false)]
  [Description("Reserved.")]
  public bool FIPSMode {
    get {
      try {
        // Backed by the loader's GetDirty/SetDirty flag. The constructor sets it to false, which
        // matches DefaultValue(false).
        return _wrapped.GetDirty();
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
    set {
      try {
        _wrapped.SetDirty(value);
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
  }


  [Browsable(true)]
  [Category("SAMLReader")]
  [DefaultValue("")]
  [Description("Specifies a pre-defined profile to apply when creating the signature.")]
  public string Profile {
    get {
      try {
        // Backed by the loader's GetValue/SetValue string. The constructor sets it to an empty
        // string, which matches DefaultValue("").
        return _wrapped.GetValue();
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
    set {
      try {
        _wrapped.SetValue(value);
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
  }


  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SAMLReader")]
  [ReadOnly(true)]
  [DefaultValue("")]
  [Description("Contains the References entry of the SAML AssertionIDRequest message.")]
  public string References {
    get {
      try {
        // Returns the loader's assertion-reference string as it is.
        return _wrapped.GetAssertionReferences();
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
  }


  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SAMLReader")]
  [DefaultValue(false)]
  [Description("Enables or disables automated binding processing.")]
  public bool UseBinding {
    get {
      try {
        // Forwards to the loader's binding-detection switch. The constructor never sets it, so its
        // starting value comes from the loader.
        return _wrapped.GetBindingDetectionEnabled();
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
    set {
      try {
        _wrapped.SetBindingDetectionEnabled(value);
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
  }


  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SAMLReader")]
  [DefaultValue(true)]
  [Description("Enables or disables automated signature validation.")]
  public bool ValidateSignatures {
    get {
      try {
        // Forwards to the loader's signature-validation switch. The constructor does not set it.
        return _wrapped.GetSignatureValidationEnabled();
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
    set {
      try {
        _wrapped.SetSignatureValidationEnabled(value);
      }
      catch (SecureBlackboxErrorBase _e) {
        throw new SecureBlackboxSAMLReaderException(_e);
      }
    }
  }



  /// <summary>
  /// Compares the references in two identifiers.
  /// </summary>
  /// <param name="ID1">First assertion ID.</param>
  /// <param name="ID2">Second assertion ID.</param>
  public bool CompareIDs(string ID1, string ID2) {
    // License gate shared by every public method. The first call checks rtk and then sets
    // rtk_pass, and later calls skip the check. If CheckLicense throws, rtk_pass stays false and
    // the check runs again on the next call.
    if (!rtk_pass) {
      RuntimeKeyStore.CheckLicense(787, typeof(SAMLReader), rtk);
      rtk_pass = true;
    }
    try {
      // The comparison itself is done entirely by the loader's SameIdentifier.
      return _wrapped.SameIdentifier(ID1, ID2);
    }
    catch (SecureBlackboxErrorBase _e) {
      throw new SecureBlackboxSAMLReaderException(_e);
    }
  }

  /// <summary>
  /// Sets a configuration string.
  /// </summary>
  public string Config(string configurationString) {
    if (!rtk_pass) {
      RuntimeKeyStore.CheckLicense(787, typeof(SAMLReader), rtk);
      rtk_pass = true;
    }
    // Only the exact, case-sensitive string NodeID is answered here, from NodeInfo.NodeIdentity,
    // and it never reaches the loader. Any other string, null included, goes to HandleConfig.
    if (configurationString == "NodeID")
      return NodeInfo.NodeIdentity.GetNodeId();

    try {
      return _wrapped.HandleConfig(configurationString);
    }
    catch (SecureBlackboxErrorBase _e) {
      throw new SecureBlackboxSAMLReaderException(_e);
    }
  }

  /// <summary>
  /// Performs any action supported by the component besides those explicitly addressed by the other methods and properties.
  /// </summary>
  public string DoAction(string actionID, string actionParams) {
    if (!rtk_pass) {
      RuntimeKeyStore.CheckLicense(787, typeof(SAMLReader), rtk);
      rtk_pass = true;
    }
    try {
      // actionID and actionParams pass through unchanged, and the loader's result string is
      // returned as it is.
      return _wrapped.DoAction(actionID, actionParams);
    }
    catch (SecureBlackboxErrorBase _e) {
      throw new SecureBlackboxSAMLReaderException(_e);
    }
  }

  /// <summary>
  /// Returns a specific property of the provided assertion ID.
  /// </summary>
  public string GetIDProp(string ID, string propName) {
    if (!rtk_pass) {
      RuntimeKeyStore.CheckLicense(787, typeof(SAMLReader), rtk);
      rtk_pass = true;
    }
    try {
      // Delegates to the loader's CombineIds, passing the ID first and the property name second.
      return _wrapped.CombineIds(ID, propName);
    }
    catch (SecureBlackboxErrorBase _e) {
      throw new SecureBlackboxSAMLReaderException(_e);
    }
  }

  /// <summary>
  /// Opens the SAMLReader from a string.
  /// </summary>
  public void Open(string input) {
    if (!rtk_pass) {
      RuntimeKeyStore.CheckLicense(787, typeof(SAMLReader), rtk);
      rtk_pass = true;
    }
    try {
      // The properties read the loader on each access, so after this call they show whatever state
      // the load left in the loader.
      _wrapped.LoadFromString(input);
    }
    catch (SecureBlackboxErrorBase _e) {
      throw new SecureBlackboxSAMLReaderException(_e);
    }
  }

  /// <summary>
  /// Opens the SAMLReader from a byte array.
  /// </summary>
  public void OpenBytes(byte[] inputBytes) {
    if (!rtk_pass) {
      RuntimeKeyStore.CheckLicense(787, typeof(SAMLReader), rtk);
      rtk_pass = true;
    }
    try {
      // The byte array goes to the loader without any check for null or emptiness at this level.
      _wrapped.LoadFromBytes(inputBytes);
    }
    catch (SecureBlackboxErrorBase _e) {
      throw new SecureBlackboxSAMLReaderException(_e);
    }
  }

  /// <summary>
  /// Opens SAMLReader from a file.
  /// </summary>
  public void OpenFile(string inputFile) {
    if (!rtk_pass) {
      RuntimeKeyStore.CheckLicense(787, typeof(SAMLReader), rtk);
      rtk_pass = true;
    }
    try {
      // The path is handed to the loader. Opening and reading the file happen there.
      _wrapped.LoadFromFile(inputFile);
    }
    catch (SecureBlackboxErrorBase _e) {
      throw new SecureBlackboxSAMLReaderException(_e);
    }
  }

  /// <summary>
  /// Reads the SAML message from a stream.
  /// </summary>
  public void OpenStream(Stream inStrm) {
    if (!rtk_pass) {
      RuntimeKeyStore.CheckLicense(787, typeof(SAMLReader), rtk);
      rtk_pass = true;
    }
    try {
      // The stream is handed to the loader as it is. This method neither rewinds nor closes it.
      _wrapped.LoadFromStream(inStrm);
    }
    catch (SecureBlackboxErrorBase _e) {
      throw new SecureBlackboxSAMLReaderException(_e);
    }
  }

  /// <summary>
  /// Pins the specified assertion and prepares it for future processing.
  /// </summary>
  public void PinAssertion(int assertionIndex) {
    if (!rtk_pass) {
      RuntimeKeyStore.CheckLicense(787, typeof(SAMLReader), rtk);
      rtk_pass = true;
    }
    try {
      // The index is passed on unchecked. Any range check happens in the loader, whose errors come
      // back as SecureBlackboxSAMLReaderException.
      _wrapped.PinAssertion(assertionIndex);
    }
    catch (SecureBlackboxErrorBase _e) {
      throw new SecureBlackboxSAMLReaderException(_e);
    }
  }

  /// <summary>
  /// Resets the collections and structures of the object.
  /// </summary>
  public void Reset() {
    if (!rtk_pass) {
      RuntimeKeyStore.CheckLicense(787, typeof(SAMLReader), rtk);
      rtk_pass = true;
    }
    try {
      // Clears the loader's state. The license gate in rtk_pass is not reset.
      _wrapped.Reset();
    }
    catch (SecureBlackboxErrorBase _e) {
      throw new SecureBlackboxSAMLReaderException(_e);
    }
  }

  private static readonly object licenseManagerLock = new object();

  private static object httpCtx = null;
  private static object GetHttpContextBase() { 
    return null;
  }
  private static object GetHttpContext() {
    try {
      return httpCtx ?? GetHttpContextBase();
    }
    catch { }
    return null;
  }


  /// <summary>
  /// All constructors lead to the (container, rtk) overload, where null means no container and no
  /// key.
  /// </summary>
  public SAMLReader(): this(null, null) {
  }

  public SAMLReader(string rtk): this(null, rtk) {
  }

  public SAMLReader(IContainer container): this(container, null) {
  }

  public SAMLReader(IContainer container, string rtk) {
    if (container != null) {
      // Only when a container is given is a ContainerHandle for this instance added to it.
      container.Add(new ContainerHandle(this));
    }
    NeoOuterLayerEndpoint.ConnectToSupercore();
    // A SecureBlackboxErrorBase thrown while the loader is created or configured is swallowed, so
    // construction goes on to the license step.
    try
    {
      syncObj = new object();
      // The loader receives this instance and syncObj at creation.
      _wrapped = new SamlMessageLoader(this, syncObj);
      // Starts FIPSMode at false and Profile at an empty string, matching their DefaultValue
      // attributes.
      _wrapped.SetDirty(false);
      _wrapped.SetValue("");
    }
    catch (SecureBlackboxErrorBase)
    {
    }

    // When FeatureFlags.IsSupported() is true, the license check is skipped for good. Otherwise a
    // supplied key is checked at once and also passed to the endpoint. With neither, rtk_pass
    // stays false and the first public method call runs the check with rtk null.
    if (FeatureFlags.IsSupported())
    {
      rtk_pass = true;
      return;
    }
    else if (rtk != null)
    {
      this.rtk = rtk;
      // The check runs before rtk_pass is set, so an exception here leaves the gate closed and
      // propagates out of the constructor.
      RuntimeKeyStore.CheckLicense(787, typeof(SAMLReader), rtk);
      rtk_pass = true;
      NeoOuterLayerEndpoint.SetRtk(rtk);
      return;
    }
  }

  /// <summary>
  /// Releases lob when it is set, then disposes the loader.
  /// </summary>
  private void MyDispose() {
    
    if (lob != null) {
      lob.Dispose();
      lob = null;
    }
    if (_wrapped != null) {
      _wrapped.Dispose();
    }
  }


  [DefaultValue("")]
  [Description("Runtime license key (derived automatically from the development license).")]
  [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
  [Category("SAMLReader")]
  [Browsable(false)]
  public string RuntimeLicense {
    get {
      if (rtk != null && rtk.Length > 0) return rtk; // no need to resolve RTKs twice
      // Any exception while resolving the key is swallowed, which leaves rtk as it was before this
      // call.
      try
      {
        // thisISNOTdsgm only serves as the ref argument of GetRuntimeKey. Its value afterwards is
        // not used.
        int thisISNOTdsgm = 0;
        rtk = RuntimeKeyStore.GetRuntimeKey(787, typeof(SAMLReader), ref thisISNOTdsgm);
      } catch (Exception) { }
      // Only a non-empty key is pushed to the endpoint.
      if (!String.IsNullOrEmpty(rtk))
        NeoOuterLayerEndpoint.SetRtk(rtk);
      // The getter never returns null: an unresolved key reads as an empty string.
      if (rtk != null)
        return rtk;
      return "";
    }
    set {
      // "-" is a sentinel that clears the key. Null or empty values are ignored and keep the
      // current key. For example, after setting "-", rtk is null, so the next read of this
      // property calls GetRuntimeKey again.
      if (value == "-")
      {
        rtk = null;
        NeoOuterLayerEndpoint.SetRtk(""); // don't set to null here to avoid front-end changing
      }
      else if (value != null && value.Length > 0)
      {
        // A real key is stored and forwarded to the endpoint at once. It is not validated here;
        // that happens at the next license check that reads rtk.
        rtk = value;
        NeoOuterLayerEndpoint.SetRtk(rtk);
      }
    }
  }

  protected virtual void Dispose(bool disposing){
    // Cleanup runs only when disposing is true. The class declares no finalizer, so the false
    // branch does nothing here.
    if (disposing) MyDispose();
  }

  public void Dispose() {
    Dispose(true);
    // SuppressFinalize follows the standard dispose pattern, so the runtime does not queue this
    // object for finalization after an explicit Dispose.
    GC.SuppressFinalize(this);
  }

}  //end class

}
