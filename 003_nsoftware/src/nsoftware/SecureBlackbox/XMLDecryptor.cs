/*
 * Exposes XML decryption as a designer-friendly component by forwarding most of its properties and
 * methods to an inner XmlDecryptor built in the constructor, and rethrowing that object's
 * SecureBlackboxException2 failures as SecureBlackboxXMLDecryptorException, or as
 * SecureBlackboxException for the two KeyInfo lists. The inner object is handed this instance, and
 * the public Fire* methods turn values into event-argument objects, run the application's handlers
 * and pass results back through one-element arrays. Exceptions thrown by a handler are caught,
 * reported through OnError where attached and stored on the inner object with SetError. Each
 * public method first runs a lazy runtime-license check unless it has already passed. DecryptAsync
 * allows one outstanding asynchronous call at a time.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using System.ComponentModel;

using Core;

namespace nsoftware.SecureBlackbox
{
  /// <summary>
  /// The constructor passes this instance to the inner XmlDecryptor together with syncObj, so the
  /// inner object is bound to this component for its whole lifetime; the two event interfaces are
  /// implemented by the public Fire* methods further down.
  /// </summary>
  public class XMLDecryptor: IDecryptionInfoEvents, ISupercoreEvents, System.IDisposable {
    private static readonly Object licenseManagerLock = new Object();

    /// <summary>
    /// Inner decryptor that holds the state behind nearly every property; it is created once in the
    /// constructor and released in MyDispose.
    /// </summary>
    private XmlDecryptor obj;
    private Object syncObj;
    /// <summary>
    /// Runtime key from the constructor or the RuntimeLicense setter; the lazy license check passes
    /// whatever value this holds at the time of the call.
    /// </summary>
    private String rtk;
    /// <summary>
    /// Starts false unless the constructor settles the license. While it is false, every public
    /// method calls CheckLicense before working. A CheckLicense that throws skips the assignment
    /// that follows it, so the flag stays false and the next call checks again.
    /// </summary>
    private Boolean rtk_pass;
    private License lob;

    /// <summary>
    /// Each overload chains to the two-argument constructor and passes null for whichever of
    /// container and runtime key it does not take; a null key defers the license check to the first
    /// method call.
    /// </summary>
    public XMLDecryptor() : this(null, null) { }

    public XMLDecryptor(String rtk) : this(null, rtk) { }

    public XMLDecryptor(IContainer container) : this(container, null) { }

    /// <summary>
    /// Name of the asynchronous call in progress, or empty when none. DecryptAsync sets it before
    /// starting its task and clears it in that task's finally block.
    /// </summary>
    private string asyncMethodName = "";
    
    /// <summary>
    /// With a null container the designer registration is skipped. The supercore connection is made
    /// before the inner object exists, and the inner object then gets its starting property values.
    /// </summary>
    public XMLDecryptor(IContainer container, String rtk) {
      //This call is required for designer support.
      if (container != null) {
        container.Add(new ContainerHandle(this));
      }

      Neo.NeoOuterLayerEndpoint.ConnectToSupercore();

      try {
        this.syncObj = new Object();

        this.obj = new XmlDecryptor(this, this.syncObj);
        // SetPassword backs the Encoding property, SetDirty backs FIPSMode and SetNodeSelector
        // backs XMLElement. Each starting value here (empty string or false) equals the
        // DefaultValue attribute of the matching property, so the designer treats a fresh
        // component as unchanged.
        this.obj.SetPassword("");
        this.obj.SetDirty(false);
        this.obj.SetInputFileName("");
        this.obj.SetOutputFileName("");
        this.obj.SetNodeSelector("");
      } catch (SecureBlackboxException2 ex) {
      }

      // When LicenseChecker reports support, the method returns before looking at the key: rtk
      // stays null, nothing is sent to Neo, and rtk_pass is true, so no later method checks the
      // license.
      if (LicenseChecker.IsSupported()) {
        this.rtk_pass = true;
        return;
      }

      // With an explicit key, CheckLicense runs immediately, and if it throws, construction fails.
      // On success the key is cached and forwarded to Neo. With no key, rtk_pass stays false and
      // the first public method call does the check with whatever rtk holds then, for example a
      // key set through RuntimeLicense in between.
      if (rtk != null) {
        this.rtk = rtk;
        RuntimeLicenseStore.CheckLicense(786, typeof(XMLDecryptor), rtk);
        this.rtk_pass = true;
        Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        return;
      }
    }

    //this method takes care of all that needs to be cleaned up.
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }

      if (this.obj != null)
        this.obj.Dispose();
    }

    [Browsable(false)]
    [DefaultValue("")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Category("XMLDecryptor")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public String RuntimeLicense {
      // A non-empty cached key is returned at once. Otherwise the key is requested from
      // RuntimeLicenseStore, and any exception there is swallowed, leaving rtk as it was. A
      // non-empty result is cached and forwarded to Neo. doVersion is only a required ref argument
      // and its result is discarded. The caller gets an empty string instead of null when no key
      // is found.
      get {
        if ((rtk != null) && (rtk.Length > 0)) return rtk;
        try {
          int doVersion = 0;
          rtk = RuntimeLicenseStore.GetRuntimeKey(786, typeof(XMLDecryptor), ref doVersion);
        } catch (System.Exception) {}
        if (!string.IsNullOrEmpty(rtk)) {
          Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        }
        return rtk != null ? rtk : "";
      }

      set {
        // The value "-" clears the key both here and in Neo, and null or empty is ignored and
        // keeps the current key. Any other string replaces it: setting "abc" stores "abc" and
        // forwards it, while setting "" afterwards leaves "abc" in place.
        if (value == "-") {
          this.rtk = null;
          Neo.NeoOuterLayerEndpoint.SetRtk("");
        }
        else if ((value != null) && (value.Length > 0)) {
          this.rtk = value;
          Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        }
      }
    }

    /// <summary>
    /// Releases resources only when called with true, which the public Dispose does. A derived
    /// class can override this to add its own cleanup and should call the base version.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      if (disposing) {
        MyDispose();
      }
    }

    /// <summary>
    /// This method is part of the IDisposable interface, and is called form your code to free resources associated with the component. It internally calls the Dispose(bool) method above.
    /// </summary>
    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    //#### OnSupercoreIntercept 
    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;
    public delegate void OnSupercoreInterceptHandler(object sender, XMLDecryptorSupercoreInterceptEventArgs e);

    //#### OnDecryptionInfoNeeded 
    /// <summary>
    /// This event is fired when the component needs additional information to carry on decryption.
    /// </summary>  
    [Description("Requests decryption information from the application.")]
    public event OnDecryptionInfoNeededHandler OnDecryptionInfoNeeded;
    public delegate void OnDecryptionInfoNeededHandler(object sender, XMLDecryptorDecryptionInfoNeededEventArgs e);

    //#### OnError 
    /// <summary>
    /// Fired when information about errors during signing becomes available.
    /// </summary>
    [Description("Information about errors during signing.")]
    public event OnErrorHandler OnError;
    public delegate void OnErrorHandler(object sender, XMLDecryptorErrorEventArgs e);

    //#### OnExternalDecrypt 
    /// <summary>
    /// This event is used to query decryption by a remote or external service.
    /// </summary>
    [Description("Handles remote or external decryption.")]
    public event OnExternalDecryptHandler OnExternalDecrypt;
    public delegate void OnExternalDecryptHandler(object sender, XMLDecryptorExternalDecryptEventArgs e);

    //#### OnNotification 
    /// <summary>
    /// Notifies the application about an underlying control flow event.
    /// </summary>
    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;
    public delegate void OnNotificationHandler(object sender, XMLDecryptorNotificationEventArgs e);

    //#### OnSaveExternalData 
    /// <summary>
    /// This event is fired when the component finished decrypting external data and now needs to save the decrypted data.
    /// </summary>  
    [Description("Request to save decrypted external data.")]
    public event OnSaveExternalDataHandler OnSaveExternalData;
    public delegate void OnSaveExternalDataHandler(object sender, XMLDecryptorSaveExternalDataEventArgs e);

    /// <summary>
    /// Raised only from the task started by DecryptAsync, after asyncMethodName has been cleared.
    /// Its error fields are filled only when the decryption threw SecureBlackboxException2.
    /// </summary>
    public event OnDecryptCompletedHandler DecryptCompleted;
    public delegate void OnDecryptCompletedHandler(object sender, XMLDecryptorAsyncCompletedEventArgs e);
    
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      // Both accessors go straight to the inner object's context value. The syncObj given to the
      // inner object at construction is a separate field of this class.
      get { return this.obj.GetContext(); }
      set { this.obj.SetContext(value); }
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
      // Does nothing when no handler is attached. Otherwise the arguments carry the operation id,
      // id and raw object exactly as received, and Charset is taken from the inner object's
      // GetName, as in every Fire method here.
      if(OnSupercoreIntercept != null) {
        XMLDecryptorSupercoreInterceptEventArgs e = new XMLDecryptorSupercoreInterceptEventArgs();
        e.Charset = this.obj.GetName();
        e._opId = opId;
        e._id = id;
        e._obj = sbbObj;
        
        try {
          this.OnSupercoreIntercept(this, e);
        } catch (Exception ex) {
          // A handler exception is wrapped with error code -1 and its message appended. It is
          // reported through OnError if attached and then stored on the inner object with SetError
          // instead of propagating. The other Fire methods repeat this pattern.
          SecureBlackboxException2 exception = new SecureBlackboxException2(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
          if (this.OnError != null) {
            XMLDecryptorErrorEventArgs errArg = new XMLDecryptorErrorEventArgs();
            errArg._ErrorCode = exception.GetErrorCode();
            errArg._Description = exception.GetDescription();
            this.OnError(this, errArg);
          }
          this.obj.SetError(exception);
        }
      }
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDecryptionInfoNeeded(Boolean[] cancelDecryption) {
      if(OnDecryptionInfoNeeded != null) {
        XMLDecryptorDecryptionInfoNeededEventArgs e = new XMLDecryptorDecryptionInfoNeededEventArgs();
        
        e.Charset = this.obj.GetName();
        // cancelDecryption is a one-element array used as an in/out flag. Its first element seeds
        // CancelDecryption for the handler.
        e._CancelDecryption = cancelDecryption[0];
        try {
          this.OnDecryptionInfoNeeded(this, e);
        } catch (Exception ex) {
          SecureBlackboxException2 exception = new SecureBlackboxException2(ex, -1, "An unhandled error occurred in the DecryptionInfoNeeded event handler: " + ex.Message);
          if (this.OnError != null) {
            XMLDecryptorErrorEventArgs errArg = new XMLDecryptorErrorEventArgs();
            errArg._ErrorCode = exception.GetErrorCode();
            errArg._Description = exception.GetDescription();
            this.OnError(this, errArg);
          }
          this.obj.SetError(exception);
        }
        // The handler's final value is copied back even after the handler threw, keeping whatever
        // it had set before failing. For example, an entry of false that the handler sets to true
        // comes back as true. With no handler attached, the array is left untouched.
        cancelDecryption[0] = e._CancelDecryption;
      }
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if(OnError != null) {
        XMLDecryptorErrorEventArgs e = new XMLDecryptorErrorEventArgs();
        
        // On a handler failure this method does not raise OnError again, because the failing
        // handler is OnError itself. The wrapped exception goes only to SetError.
        e.Charset = this.obj.GetName();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          this.OnError(this, e);
        } catch (Exception ex) {
          SecureBlackboxException2 exception = new SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          this.obj.SetError(exception);
        }
      }
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalDecrypt(string operationId, string algorithm, string pars, string encryptedData, string[] data) {
      if(OnExternalDecrypt != null) {
        XMLDecryptorExternalDecryptEventArgs e = new XMLDecryptorExternalDecryptEventArgs();
        
        // data is a one-element in/out slot. Its current value is offered to the handler as Data,
        // while operationId, algorithm, pars and encryptedData are passed in only.
        e.Charset = this.obj.GetName();
        e._OperationId = operationId;
        e._Algorithm = algorithm;
        e._Pars = pars;
        e._EncryptedData = encryptedData;
        e._Data = data[0];
        try {
          this.OnExternalDecrypt(this, e);
        } catch (Exception ex) {
          SecureBlackboxException2 exception = new SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ExternalDecrypt event handler: " + ex.Message);
          if (this.OnError != null) {
            XMLDecryptorErrorEventArgs errArg = new XMLDecryptorErrorEventArgs();
            errArg._ErrorCode = exception.GetErrorCode();
            errArg._Description = exception.GetDescription();
            this.OnError(this, errArg);
          }
          this.obj.SetError(exception);
        }
        // Whatever the handler left in Data is written back for the caller, including after a
        // handler exception. With no handler, data[0] keeps its incoming value.
        data[0] = e._Data;
      }
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
      if(OnNotification != null) {
        XMLDecryptorNotificationEventArgs e = new XMLDecryptorNotificationEventArgs();
        
        // Passes the event id and parameter through unchanged; nothing flows back to the caller
        // except a possible error stored with SetError.
        e.Charset = this.obj.GetName();
        e._EventID = eventID;
        e._EventParam = eventParam;
        try {
          this.OnNotification(this, e);
        } catch (Exception ex) {
          SecureBlackboxException2 exception = new SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
          if (this.OnError != null) {
            XMLDecryptorErrorEventArgs errArg = new XMLDecryptorErrorEventArgs();
            errArg._ErrorCode = exception.GetErrorCode();
            errArg._Description = exception.GetDescription();
            this.OnError(this, errArg);
          }
          this.obj.SetError(exception);
        }
      }
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSaveExternalData(byte[] externalData) {
      if(OnSaveExternalData != null) {
        XMLDecryptorSaveExternalDataEventArgs e = new XMLDecryptorSaveExternalDataEventArgs();
        
        e.Charset = this.obj.GetName();
        // The arguments hold the same array reference the caller passed, not a copy made here.
        e._ExternalData = externalData;
        try {
          this.OnSaveExternalData(this, e);
        } catch (Exception ex) {
          SecureBlackboxException2 exception = new SecureBlackboxException2(ex, -1, "An unhandled error occurred in the SaveExternalData event handler: " + ex.Message);
          if (this.OnError != null) {
            XMLDecryptorErrorEventArgs errArg = new XMLDecryptorErrorEventArgs();
            errArg._ErrorCode = exception.GetErrorCode();
            errArg._Description = exception.GetDescription();
            this.OnError(this, errArg);
          }
          this.obj.SetError(exception);
        }
      }
    }

    [Browsable(true)]
    [Category("XMLDecryptor")]
    [Description("Provides access to external signing and DC parameters.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    public ExternalCrypto ExternalCrypto {get { 
      // Each read builds a new ExternalCrypto around the inner settings object, or returns null
      // when the inner object has none.
      ExternalCryptoSettings retVal;
      try {
        retVal = this.obj.GetState();
        return retVal != null ? new ExternalCrypto(retVal) : null;
      } catch (SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLDecryptorException(e);
      }
    }}

    [EditorBrowsable(EditorBrowsableState.Never)]
    private Boolean ShouldSerializeExternalCrypto() {
      // Always false, so designer serialization never writes this property, even though its
      // visibility is set to Content.
      return false;
    }

    [Browsable(false)]
    [Category("XMLDecryptor")]
    [Description("The certificate used to decrypt a session key.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Certificate KeyDecryptionCertificate { 
      get { 
        CertificateEntry retVal;
        try {
          // Each read wraps the inner CertificateEntry in a new Certificate object. Assigning null
          // passes null through to the inner object, and a non-null value is handed over through
          // Unwrap.
          retVal = this.obj.GetCertificate();
          return retVal != null ? new Certificate(retVal) : null;
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      } 
      set { 
        try {
          this.obj.SetCertificate(value != null ? value.Unwrap() : null); 
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      } 
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private Boolean ShouldSerializeKeyDecryptionCertificate() {
      // Serialized only when a certificate is present. This reads through the getter, so an inner
      // failure surfaces here as SecureBlackboxXMLDecryptorException.
      return KeyDecryptionCertificate != null;
    }

    [Browsable(false)]
    [Category("XMLDecryptor")]
    [Description("A collection of KeyInfo items found in the KeyInfo element.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public XMLKeyInfoItemList KeyInfo { get { 
      XmlKeyInfoList retVal;
      try {
        // A new list wrapper is built on every read. Failures surface as the general
        // SecureBlackboxException rather than the XMLDecryptor-specific type, and the same holds
        // for KeyInfoCertificates below.
        retVal = this.obj.GetKeyInfoItems();
        return retVal != null ? new XMLKeyInfoItemList(retVal, true, 0) : null;
      } catch (SecureBlackboxException2 e) {
        throw new SecureBlackboxException(e);
      }
    }}

    [Browsable(false)]
    [Category("XMLDecryptor")]
    [Description("A collection of certificates found in the KeyInfo element.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public CertificateList KeyInfoCertificates { get { 
      CertificateList2 retVal;
      try {
        // As with KeyInfo, each read returns a fresh CertificateList around the inner collection,
        // or null when there is none.
        retVal = this.obj.GetCertificates();
        return retVal != null ? new CertificateList(retVal, true, 0) : null;
      } catch (SecureBlackboxException2 e) {
        throw new SecureBlackboxException(e);
      }
    }}

    [Browsable(false)]
    [Category("XMLDecryptor")]
    [Description("The symmetric (session) key used to encrypt the data.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Byte[] DecryptionKey {
      get {
        try {
          // The getter returns the inner object's array as it is given.
          return this.obj.GetKeyData();
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
      set {
        try {
          // The setter clones the array, so changes the caller makes to its own array afterwards
          // do not reach the stored key. Null is passed through as null. ExternalData, InputBytes
          // and KeyDecryptionKey follow the same rule.
          this.obj.SetKeyData(value != null ? (Byte[]) value.Clone() : null);
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
    }

    [Browsable(true)]
    [DefaultValue("")]
    [Description("Specifies XML encoding.")]
    [Category("XMLDecryptor")]
    public String Encoding {
      get {
        try {
          // Backed by the inner object's GetPassword and SetPassword, which the constructor
          // initialises to the empty string.
          return this.obj.GetPassword();
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
      set {
        try {
          this.obj.SetPassword(value);
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
    }

    [Browsable(false)]
    [Description("Defines the type of data being encrypted.")]
    [DefaultValue(XMLDecryptorEncryptedDataTypes.cxedtElement)]
    [Category("XMLDecryptor")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public XMLDecryptorEncryptedDataTypes EncryptedDataType {
      get {
        try {
          // The inner integer is cast straight to the enum with no range check, so an unrecognised
          // value comes back as an undefined enum member instead of an error. KeyEncryptionType
          // and KeyTransportMethod behave the same way.
          return (XMLDecryptorEncryptedDataTypes) this.obj.GetEncryptedDataType();
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
    }

    [Browsable(false)]
    [DefaultValue("AES256")]
    [Description("The encryption method used to encrypt the document.")]
    [Category("XMLDecryptor")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public String EncryptionMethod {
      get {
        try {
          return this.obj.GetAlgorithmName();
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
    }

    [Browsable(false)]
    [DefaultValue(true)]
    [Description("Specifies if the encryption key is encrypted.")]
    [Category("XMLDecryptor")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Boolean EncryptKey {
      get {
        try {
          return this.obj.GetEncryptKey();
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
    }

    [Browsable(false)]
    [Category("XMLDecryptor")]
    [Description("The data that should be encrypted.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Byte[] ExternalData {
      get {
        try {
          // Backed by the inner object's GetSessionKey and SetSessionKey.
          return this.obj.GetSessionKey();
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
      set {
        try {
          // The setter clones the array before storing it, as DecryptionKey does.
          this.obj.SetSessionKey(value != null ? (Byte[]) value.Clone() : null);
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
    }

    [Browsable(true)]
    [DefaultValue(false)]
    [Description("Reserved.")]
    [Category("XMLDecryptor")]
    public Boolean FIPSMode {
      get {
        try {
          // Backed by the inner object's GetDirty and SetDirty, which the constructor sets to
          // false to match the DefaultValue.
          return this.obj.GetDirty();
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
      set {
        try {
          this.obj.SetDirty(value);
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
    }

    [Browsable(false)]
    [Description("Use this property to pass the input to component in byte array form.")]
    [Category("XMLDecryptor")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Byte[] InputBytes {
      get {
        try {
          return this.obj.GetInputBytes();
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
      set {
        try {
          // The setter clones the array before storing it, as DecryptionKey does.
          this.obj.SetInputBytes(value != null ? (Byte[]) value.Clone() : null);
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
    }

    [Browsable(true)]
    [DefaultValue("")]
    [Description("The XML file to be decrypted.")]
    [Category("XMLDecryptor")]
    public String InputFile {
      get {
        try {
          // Backed by the inner input file name, which the constructor initialises to the empty
          // string.
          return this.obj.GetInputFileName();
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
      set {
        try {
          this.obj.SetInputFileName(value);
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
    }

    [Browsable(false)]
    [DefaultValue(null)]
    [Description("Stream containing the XML document.")]
    [Category("XMLDecryptor")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Stream InputStream {
      get {
        try {
          return this.obj.GetInputStream();
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
      set {
        try {
          // The stream is handed to the inner object as is, without being copied or wrapped.
          this.obj.SetInputStream(value);
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
    }

    [Browsable(false)]
    [Category("XMLDecryptor")]
    [Description("The symmetric key used to decrypt a session key.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Byte[] KeyDecryptionKey {
      get {
        try {
          return this.obj.GetKeyEncryptionKey();
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
      set {
        try {
          // The setter clones the array before storing it, as DecryptionKey does.
          this.obj.SetKeyEncryptionKey(value != null ? (Byte[]) value.Clone() : null);
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
    }

    [Browsable(false)]
    [DefaultValue(XMLDecryptorKeyEncryptionTypes.cxetKeyTransport)]
    [Description("Defines how the session key is encrypted.")]
    [Category("XMLDecryptor")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public XMLDecryptorKeyEncryptionTypes KeyEncryptionType {
      get {
        try {
          return (XMLDecryptorKeyEncryptionTypes) this.obj.GetKeyEncryptionType();
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
    }

    [Browsable(false)]
    [DefaultValue(XMLDecryptorKeyTransportMethods.cxktRSA15)]
    [Description("Defines how the session key is encrypted.")]
    [Category("XMLDecryptor")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public XMLDecryptorKeyTransportMethods KeyTransportMethod {
      get {
        try {
          return (XMLDecryptorKeyTransportMethods) this.obj.GetKeyTransportMethod();
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
    }

    [Browsable(false)]
    [DefaultValue("Camellia256")]
    [Description("The key wrap method used to encrypt the session key.")]
    [Category("XMLDecryptor")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public String KeyWrapMethod {
      get {
        try {
          // Read-only; it returns the inner object's key wrap method name.
          return this.obj.GetKeyWrapMethodName();
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
    }

    [Browsable(false)]
    [Category("XMLDecryptor")]
    [Description("Use this property to read the output the component object has produced.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public Byte[] OutputBytes { get { 
      try {
        // Read-only; it returns the inner object's output array as given.
        return this.obj.GetOutputBytes();
      } catch (SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLDecryptorException(e);
      }
    }}

    [Browsable(true)]
    [DefaultValue("")]
    [Description("Defines where to save the decrypted XML document.")]
    [Category("XMLDecryptor")]
    public String OutputFile {
      get {
        try {
          return this.obj.GetOutputFileName();
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
      set {
        try {
          // Backed by the inner output file name, which the constructor initialises to the empty
          // string.
          this.obj.SetOutputFileName(value);
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
    }

    [Browsable(false)]
    [DefaultValue(null)]
    [Description("The stream where to write the decrypted XML document to.")]
    [Category("XMLDecryptor")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Stream OutputStream {
      get {
        try {
          return this.obj.GetOutputStream();
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
      set {
        try {
          // The stream is handed to the inner object as is, without being copied or wrapped.
          this.obj.SetOutputStream(value);
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
    }

    [Browsable(false)]
    [DefaultValue(true)]
    [Description("Indicates if GCM mode was enabled.")]
    [Category("XMLDecryptor")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Boolean UseGCM {
      get {
        try {
          // Read-only; it reports the inner object's GetIsGcm flag.
          return this.obj.GetIsGcm();
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
    }

    [Browsable(true)]
    [DefaultValue("")]
    [Description("Defines the XML element to decrypt.")]
    [Category("XMLDecryptor")]
    public String XMLElement {
      get {
        try {
          // Backed by the inner node selector, which the constructor initialises to the empty
          // string.
          return this.obj.GetNodeSelector();
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
      set {
        try {
          this.obj.SetNodeSelector(value);
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
    }

    public void AddKnownNamespace(String prefix, String URI) {
      // This is the lazy license check shared by every public method. CheckLicense runs with the
      // current rtk only while rtk_pass is false, and one success lets every later call skip it.
      if (!rtk_pass) {
        RuntimeLicenseStore.CheckLicense(786, typeof(XMLDecryptor), rtk);
        this.rtk_pass = true;
      }
      try {
        this.obj.AddKnownNamespace(prefix, URI);
      } catch (SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLDecryptorException(e);
      }
    }

    public String Config(String configurationString) {
      if (!rtk_pass) {
        RuntimeLicenseStore.CheckLicense(786, typeof(XMLDecryptor), rtk);
        this.rtk_pass = true;
      }
      // The string "NodeID" is matched with ordinal, case-sensitive equality and answered from
      // NodeIdentityProvider without reaching the inner object. Any other string, including
      // "nodeid", goes to HandleConfig.
      if (configurationString == "NodeID") {
        return NodeInfo.NodeIdentityProvider.GetNodeID();
      } else {
        try {
          return this.obj.HandleConfig(configurationString);
        } catch (SecureBlackboxException2 e) {
          throw new SecureBlackboxXMLDecryptorException(e);
        }
      }
    }

    /// <summary>
    /// Decrypts the data.
    /// </summary>
    public void Decrypt() {
      if (!rtk_pass) {
        RuntimeLicenseStore.CheckLicense(786, typeof(XMLDecryptor), rtk);
        this.rtk_pass = true;
      }
      try {
        // Runs on the calling thread. A SecureBlackboxException2 from the inner object is rethrown
        // as SecureBlackboxXMLDecryptorException.
        this.obj.Decrypt();
      } catch (SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLDecryptorException(e);
      }
    }

    public Task DecryptAsync() 
    {
      if (!rtk_pass) {
        RuntimeLicenseStore.CheckLicense(786, typeof(XMLDecryptor), rtk);
        this.rtk_pass = true;
      }
      // A non-empty asyncMethodName means an earlier asynchronous call has not finished, so this
      // call fails at once with InvalidOperationException naming it. The name is set before the
      // task is started.
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }    
      asyncMethodName = "DecryptAsync";
      return Task.Factory.StartNew(() => {
        SecureBlackboxException2 exception = null;
        try {
          this.obj.Decrypt();
          return;
        } catch (SecureBlackboxException2 e) {
          exception = e;
          if (DecryptCompleted == null) throw new SecureBlackboxXMLDecryptorException(e);
          return;
        } finally {
          // The name is cleared before DecryptCompleted runs, so that handler may start another
          // DecryptAsync. On success the event arguments carry no error code or description.
          asyncMethodName = "";
          if (this.DecryptCompleted != null) {
            XMLDecryptorAsyncCompletedEventArgs e = new XMLDecryptorAsyncCompletedEventArgs();
            if (exception != null) {
              e._ErrorCode = exception.GetErrorCode();
              e._Description = exception.GetDescription();
            }
            this.DecryptCompleted(this, e);
          }
        }
      });
    }

    /// <summary>
    /// Executes an advanced method with the given configuration specifics.
    /// </summary>
    /// <param name="actionID">Method ID.</param>
    /// <param name="actionParams">Action parameters.</param>
    public String DoAction(String actionID, String actionParams) {
      if (!rtk_pass) {
        RuntimeLicenseStore.CheckLicense(786, typeof(XMLDecryptor), rtk);
        this.rtk_pass = true;
      }
      try {
        // Forwards both strings unchanged and returns the inner object's result.
        return this.obj.DoAction(actionID, actionParams);
      } catch (SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLDecryptorException(e);
      }
    }

    /// <summary>
    /// Resets the component state.
    /// </summary>
    public void Reset() {
      if (!rtk_pass) {
        RuntimeLicenseStore.CheckLicense(786, typeof(XMLDecryptor), rtk);
        this.rtk_pass = true;
      }
      try {
        // Forwards to the inner object's Reset after the license check.
        this.obj.Reset();
      } catch (SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLDecryptorException(e);
      }
    }
    /// <summary>
    /// Static slot that GetHttpContext prefers. While it is null, the value comes from
    /// GetHttpContextBase, which returns null.
    /// </summary>
    private static object httpCtx = null;
    private static object GetHttpContext() {
      try {
        // Any exception from either source yields null instead of propagating to the caller.
        return httpCtx != null ? httpCtx : GetHttpContextBase();
      } catch (Exception) {
        return null;
      }
    }

    private static object GetHttpContextBase() {
      return null;
    }
  }

}
