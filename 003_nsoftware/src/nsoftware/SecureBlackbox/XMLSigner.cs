/*
 * Wraps a core XML signing component in a .NET class that designers and applications can use
 * directly. Most properties forward to a getter or setter on the core object and turn core
 * exceptions into .NET exceptions. The signing and XML methods first pass a runtime license check
 * once, then delegate. The core calls back through the Fire methods, which raise the public events
 * and copy handler-changed values back into single-element arrays the core passed in. The Async
 * methods share one name field, so only one of them can run at a time, and the finished task
 * clears it.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;

namespace nsoftware.SecureBlackbox {
/// <summary>
/// Implements the core's event interfaces so the core component, built with this instance as its
/// sink, can call the Fire methods below.
/// </summary>
public class XMLSigner : IDisposable, Core.IXmlReferenceEvents, Core.ISupercoreEvents {
  /// <summary>
  /// The core component every property and operation delegates to. It is created in the constructor
  /// with this instance and syncObj.
  /// </summary>
  private Core.XmlSignerComponent obj;
  /// <summary>
  /// Lock object handed to the core at construction; SyncRoot reads and writes the core's context
  /// instead of this field.
  /// </summary>
  private object syncObj;
  /// <summary>
  /// Runtime license key from the constructor or the RuntimeLicense property; null means none has
  /// been supplied or derived yet.
  /// </summary>
  private string rtk;
  /// <summary>
  /// Once true, operations skip CheckLicense. It becomes true in the constructor when checking is
  /// supported or a key passes, or after the first operation's check returns without throwing.
  /// </summary>
  private bool rtk_pass;
  /// <summary>
  /// Released and cleared by MyDispose when non-null.
  /// </summary>
  private License lob;

  /// <summary>
  /// The shorter constructors chain into the two-argument form with null for whatever was not
  /// supplied.
  /// </summary>
  public XMLSigner() : this((IContainer)null, (string)null) {}
  public XMLSigner(string rtk) : this((IContainer)null, rtk) {}
  public XMLSigner(IContainer container) : this(container, (string)null) {}
  public XMLSigner(IContainer container, string rtk) {
    if (container != null) {
      // Adds a ContainerHandle wrapping this instance to the supplied container; with a null
      // container nothing is registered.
      container.Add(new ContainerHandle(this));
    }
    // Runs before the core component exists and before any licensing decision, so it happens even
    // when the license check later throws.
    Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
    try {
      syncObj = new object();
      obj = new Core.XmlSignerComponent(this, syncObj);
      // The string and bool defaults set here match the DefaultValue attributes of the properties
      // that read them back: DataFile, DataURI, Encoding, InputFile, OutputFile and XMLElement
      // start empty, FIPSMode false and HashAlgorithm "SHA256". The numeric codes are what
      // CanonicalizationMethod, DataType and SignatureType later cast to their enums.
      obj.SetCanonicalizationMethod(1);
      obj.SetDataFileName("");
      obj.SetDataTypeCode(0);
      obj.SetDetachedResourceUri("");
      obj.SetElementPrefix("");
      obj.SetDirty(false);
      obj.SetHashAlgorithm(("SHA256"));
      obj.SetServerAddress("");
      obj.SetProxyHost("");
      obj.SetSignatureType(4);
      obj.SetInputFileName("");
    }
    catch (Core.SecureBlackboxException2) {}
    // When the license checker reports support, no key is needed, and every operation skips its
    // own check from then on.
    if (Core.LicenseChecker.IsSupported()) {
      rtk_pass = true;
      return;
    }
    // With a key, CheckLicense runs now, and a throw ends construction. With no key, rtk_pass
    // stays false, and the first operation runs the check with a null key.
    if (rtk != null) {
      this.rtk = rtk;
      Core.RuntimeLicenseStore.CheckLicense(781, typeof(XMLSigner), rtk);
      rtk_pass = true;
      Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
      return;
    }
  }

  static readonly object licenseManagerLock = new object();
  static object httpCtx = null;
  static object GetHttpContextBase() { return null; }
  static object GetHttpContext() {
    try {
      
      return httpCtx ?? GetHttpContextBase();
    }
    catch { return null; }
  }

  /// <summary>
  /// lob is nulled after disposal so a second call skips it; the core object is disposed but the
  /// field keeps its reference.
  /// </summary>
  void MyDispose() {
    if (lob != null) {
      lob.Dispose();
      lob = null;
    }
    if (obj != null) {
      obj.Dispose();
    }
  }

  [Category("XMLSigner")]
  [Description("Runtime license key (derived automatically from the development license).")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [DefaultValue("")]
  [Browsable(false)]
  public string RuntimeLicense {
    // A cached non-empty key is returned at once; otherwise the store is asked to derive one for
    // this component type.
    get {
      if (rtk != null && rtk.Length > 0) {
        return rtk;
      }
      try {
      int ret_code = 0;
      // Failures while deriving the key are swallowed and ret_code is not inspected, so the getter
      // returns "" instead of throwing when no key can be found.
      rtk = Core.RuntimeLicenseStore.GetRuntimeKey(781, typeof(XMLSigner), ref ret_code);
      }
      catch (Exception) {}
      // A derived key is pushed to the endpoint and stays cached in rtk, so later reads take the
      // early return.
      if (!string.IsNullOrEmpty(rtk)) {
        Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
      }
      if (rtk != null) {
        return rtk;
      }
      return "";
    }
    // Setting a key does not touch rtk_pass, so it only affects license checks that have not
    // passed yet.
    set {
      // "-" is a reset marker: it drops the cached key and clears the endpoint's key. Null or
      // empty values are ignored and leave the current key in place.
      if (value == "-") {
        rtk = null;
        Neo.NeoOuterLayerEndpoint.SetRtk("");
        return;
      }
      if (value != null && value.Length > 0) {
        rtk = value;
        Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
      }
    }
  }

  /// <summary>
  /// Releases resources only on the disposing path; when called with false it does nothing.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    if (disposing) {
      MyDispose();
    }
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Name of the Async method whose task is still running, or empty when none is. Each Async method
  /// refuses to start while it is non-empty, and its task's finally block resets it.
  /// </summary>
  private string asyncMethodName = "";

  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  public object SyncRoot {
    // Reads and writes the core's context directly, with no translation of core exceptions, unlike
    // the other properties.
    get {
      return obj.GetContext();
    }
    set {
      obj.SetContext(value);
    }
  }

  [Description("Allows to work with underlying SBB component.")]
  public event OnSupercoreInterceptHandler OnSupercoreIntercept;
  public delegate void OnSupercoreInterceptHandler(object sender, XMLSignerSupercoreInterceptEventArgs e);
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSupercoreIntercept(int opId, string id, object sbbObj)
  {
    // With no subscriber the core's arguments are dropped, and nothing is reported back.
    if (OnSupercoreIntercept != null) {
      XMLSignerSupercoreInterceptEventArgs e = new XMLSignerSupercoreInterceptEventArgs();
      // Each event-args object built in the Fire methods takes its Charset from the core's
      // GetName.
      e.Charset = obj.GetName();
      e._opId = opId;
      e._id = id;
      e._obj = sbbObj;
      try {
        OnSupercoreIntercept(this, e);
      } catch (Exception ex) {
        Core.SecureBlackboxException2 co = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
        if (OnError != null) {
          XMLSignerErrorEventArgs ce = new XMLSignerErrorEventArgs();
          ce._ErrorCode = co.GetErrorCode();
          ce._Description = co.GetDescription();
          OnError(this, ce);
        }
        // The error is stored on the core even when an OnError handler already saw it.
        obj.SetError(co);
      }
    }
  }

  [Description("Reports the details of signing errors.")]
  public event OnErrorHandler OnError;
  public delegate void OnErrorHandler(object sender, XMLSignerErrorEventArgs e);
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description)
  {
    // Raised by the core to report errors. Nothing is copied back afterward, so handlers can only
    // observe the error.
    if (OnError != null) {
      XMLSignerErrorEventArgs e = new XMLSignerErrorEventArgs();
      e.Charset = obj.GetName();
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        OnError(this, e);
      } catch (Exception ex) {
        Core.SecureBlackboxException2 errCo  = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        obj.SetError(errCo);
      }
    }
  }

  [Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
  public event OnExternalSignHandler OnExternalSign;
  public delegate void OnExternalSignHandler(object sender, XMLSignerExternalSignEventArgs e);
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
  {
    // signedData is an in/out slot: its first element seeds e.SignedData, and whatever the handler
    // leaves there is written back. Example: a handler that sets SignedData to "XYZ" leaves
    // signedData[0] equal to "XYZ" for the core. The array must hold at least one element.
    if (OnExternalSign != null) {
      XMLSignerExternalSignEventArgs e = new XMLSignerExternalSignEventArgs();
      e.Charset = obj.GetName();
      e._OperationId = operationId;
      e._HashAlgorithm = hashAlgorithm;
      e._Pars = pars;
      e._Data = data;
      e._SignedData = signedData[0];
      try {
        OnExternalSign(this, e);
      } catch (Exception ex) {
        Core.SecureBlackboxException2 co  = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
        if (OnError != null) {
          XMLSignerErrorEventArgs ce = new XMLSignerErrorEventArgs();
          ce._ErrorCode = co.GetErrorCode();
          ce._Description = co.GetDescription();
          OnError(this, ce);
        }
        obj.SetError(co);
      }
      // The copy-back runs even after a handler exception, so a partial value set before the throw
      // still reaches the core. With no subscriber the slot is left as the core passed it.
      signedData[0] = e._SignedData;
    }
  }

  [Description("Reports the XML element that is currently being processed.")]
  public event OnFormatElementHandler OnFormatElement;
  public delegate void OnFormatElementHandler(object sender, XMLSignerFormatElementEventArgs e);
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireFormatElement(string[] startTagWhitespace, string[] endTagWhitespace, int level, string path, bool hasChildElements)
  {
    // Both whitespace arrays are in/out slots read from and written back to their first element;
    // level, path and hasChildElements are informational only.
    if (OnFormatElement != null) {
      XMLSignerFormatElementEventArgs e = new XMLSignerFormatElementEventArgs();
      e.Charset = obj.GetName();
      e._StartTagWhitespace = startTagWhitespace[0];
      e._EndTagWhitespace = endTagWhitespace[0];
      e._Level = level;
      e._Path = path;
      e._HasChildElements = hasChildElements;
      try {
        OnFormatElement(this, e);
      } catch (Exception ex) {
        Core.SecureBlackboxException2 co  = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the FormatElement event handler: " + ex.Message);
        if (OnError != null) {
          XMLSignerErrorEventArgs ce = new XMLSignerErrorEventArgs();
          ce._ErrorCode = co.GetErrorCode();
          ce._Description = co.GetDescription();
          OnError(this, ce);
        }
        obj.SetError(co);
      }
      // Runs after the handler, and after error reporting if it threw, so handler edits to tag
      // whitespace always reach the core when a subscriber exists.
      startTagWhitespace[0] = e._StartTagWhitespace;
      endTagWhitespace[0] = e._EndTagWhitespace;
    }
  }

  [Description("Reports XML text that is currently being processed.")]
  public event OnFormatTextHandler OnFormatText;
  public delegate void OnFormatTextHandler(object sender, XMLSignerFormatTextEventArgs e);
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireFormatText(string[] text, int textType, int level, string path)
  {
    // The text slot is in/out: a handler can replace the text the core is about to emit; textType,
    // level and path are read-only here.
    if (OnFormatText != null) {
      XMLSignerFormatTextEventArgs e = new XMLSignerFormatTextEventArgs();
      e.Charset = obj.GetName();
      e._Text = text[0];
      e._TextType = textType;
      e._Level = level;
      e._Path = path;
      try {
        OnFormatText(this, e);
      } catch (Exception ex) {
        Core.SecureBlackboxException2 co  = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the FormatText event handler: " + ex.Message);
        if (OnError != null) {
          XMLSignerErrorEventArgs ce = new XMLSignerErrorEventArgs();
          ce._ErrorCode = co.GetErrorCode();
          ce._Description = co.GetDescription();
          OnError(this, ce);
        }
        obj.SetError(co);
      }
      // Written back whether or not the handler changed it, so an unchanged handler returns the
      // original text.
      text[0] = e._Text;
    }
  }

  [Description("This event notifies the application about an underlying control flow event.")]
  public event OnNotificationHandler OnNotification;
  public delegate void OnNotificationHandler(object sender, XMLSignerNotificationEventArgs e);
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireNotification(string eventID, string eventParam)
  {
    // Purely informational: no event-args value is copied back to the core.
    if (OnNotification != null) {
      XMLSignerNotificationEventArgs e = new XMLSignerNotificationEventArgs();
      e.Charset = obj.GetName();
      e._EventID = eventID;
      e._EventParam = eventParam;
      try {
        OnNotification(this, e);
      } catch (Exception ex) {
        Core.SecureBlackboxException2 co  = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
        if (OnError != null) {
          XMLSignerErrorEventArgs ce = new XMLSignerErrorEventArgs();
          ce._ErrorCode = co.GetErrorCode();
          ce._Description = co.GetDescription();
          OnError(this, ce);
        }
        obj.SetError(co);
      }
    }
  }

  [Description("Asks the application to resolve a reference.")]
  public event OnResolveReferenceHandler OnResolveReference;
  public delegate void OnResolveReferenceHandler(object sender, XMLSignerResolveReferenceEventArgs e);
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireResolveReference(int referenceIndex, string URI)
  {
    // Only the reference index and URI go into the event args, and nothing is copied back from
    // them here.
    if (OnResolveReference != null) {
      XMLSignerResolveReferenceEventArgs e = new XMLSignerResolveReferenceEventArgs();
      e.Charset = obj.GetName();
      e._ReferenceIndex = referenceIndex;
      e._URI = URI;
      try {
        OnResolveReference(this, e);
      } catch (Exception ex) {
        Core.SecureBlackboxException2 co  = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ResolveReference event handler: " + ex.Message);
        if (OnError != null) {
          XMLSignerErrorEventArgs ce = new XMLSignerErrorEventArgs();
          ce._ErrorCode = co.GetErrorCode();
          ce._Description = co.GetDescription();
          OnError(this, ce);
        }
        obj.SetError(co);
      }
    }
  }

  /// <summary>
  /// The Completed events are raised from the finally block of the matching Async method on the
  /// task's thread; on success ErrorCode and Description stay unset.
  /// </summary>
  public event OnGetInnerXMLCompletedHandler GetInnerXMLCompleted;
  public delegate void OnGetInnerXMLCompletedHandler(object sender, XMLSignerAsyncCompletedEventArgs e);

  public event OnGetOuterXMLCompletedHandler GetOuterXMLCompleted;
  public delegate void OnGetOuterXMLCompletedHandler(object sender, XMLSignerAsyncCompletedEventArgs e);

  public event OnGetTextContentCompletedHandler GetTextContentCompleted;
  public delegate void OnGetTextContentCompletedHandler(object sender, XMLSignerAsyncCompletedEventArgs e);

  public event OnSetInnerXMLCompletedHandler SetInnerXMLCompleted;
  public delegate void OnSetInnerXMLCompletedHandler(object sender, XMLSignerAsyncCompletedEventArgs e);

  public event OnSetTextContentCompletedHandler SetTextContentCompleted;
  public delegate void OnSetTextContentCompletedHandler(object sender, XMLSignerAsyncCompletedEventArgs e);

  public event OnSignCompletedHandler SignCompleted;
  public delegate void OnSignCompletedHandler(object sender, XMLSignerAsyncCompletedEventArgs e);

  public event OnSignExternalCompletedHandler SignExternalCompleted;
  public delegate void OnSignExternalCompletedHandler(object sender, XMLSignerAsyncCompletedEventArgs e);



  [Category("XMLSigner")]
  [Description("Provides access to external signing and DC parameters.")]
  [Browsable(true)]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public ExternalCrypto ExternalCrypto {
    get {
      try {
        // A new ExternalCrypto wrapper is built on each read around the core object; a null core
        // value gives null.
        Core.ExternalCryptoSettings val = obj.GetAsyncDocument();
        return val == null ? null : new ExternalCrypto(val);
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
  }

  /// <summary>
  /// Returning false keeps the designer from ever serializing ExternalCrypto, even though it is
  /// visible and marked for content serialization.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  bool ShouldSerializeExternalCrypto() { return false; }



  [Category("XMLSigner")]
  [Description("A list of references to the data to be signed.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public XMLReferenceList References {
    get {
      try {
        // Each read builds a new XMLReferenceList over the core collection. Core errors surface
        // here as SecureBlackboxException rather than the XMLSigner-specific type most other
        // members throw.
        Core.ReferenceCollection val = obj.GetReferences();
        return val == null ? null : new XMLReferenceList(val, false, 0);
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxException(e);
      }
    }
  }



  [Category("XMLSigner")]
  [Description("The certificate to be used for signing.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public Certificate SigningCertificate {
    get {
      try {
        // The getter wraps the core entry in a new Certificate each time; the setter stores the
        // unwrapped entry, and null clears the signing certificate.
        Core.CertificateEntry val = obj.GetSigningCertificate();
        return val == null ? null : new Certificate(val);
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
    set {
      try {
        obj.SetSigningCertificate(value == null ? null : value.Unwrap());
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
  }

  /// <summary>
  /// Serialized only while a certificate is set; evaluating this calls the getter and therefore the
  /// core.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  bool ShouldSerializeSigningCertificate() { return SigningCertificate != null; }



  [Category("XMLSigner")]
  [Description("The signing certificate chain.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public CertificateList SigningChain {
    get {
      try {
        // Like References, wraps core failures in SecureBlackboxException instead of the
        // XMLSigner-specific type.
        Core.CertificateList2 val = obj.GetSigningChain();
        return val == null ? null : new CertificateList(val, false, 0);
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        // The list's underlying object is cast to the core list type, so a list backed by any
        // other object type fails with an InvalidCastException that is not wrapped.
        obj.SetSigningChain(value == null ? null : (Core.CertificateList2)value.GetUnderlyingObject());
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxException(e);
      }
    }
  }



  [Category("XMLSigner")]
  [Description("Specifies XML canonicalization method to use.")]
  [DefaultValue(XMLSignerCanonicalizationMethods.cxcmCanon)]
  [Browsable(true)]
  public XMLSignerCanonicalizationMethods CanonicalizationMethod {
    get {
      try {
        // The core's integer is cast straight to the enum with no range check, so a code outside
        // the enum's members comes back as an undefined enum value.
        return (XMLSignerCanonicalizationMethods)(obj.GetCanonicalizationMethod());
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
    set {
      try {
        obj.SetCanonicalizationMethod((int)value);
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
  }



  [Category("XMLSigner")]
  [Description("Use this property to pass the external data to component in the byte array form.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public byte[] DataBytes {
    get {
      try {
        return obj.GetDataBytes();
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
    set {
      try {
        // The setter clones the array so later edits to the caller's buffer do not reach the core;
        // null is passed through unchanged. The getter returns what the core returns, with no copy
        // made here.
        obj.SetDataBytes(value == null ? null : (byte[])value.Clone());
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
  }



  [Category("XMLSigner")]
  [Description("A file containing the external data covered by a detached signature.")]
  [Browsable(true)]
  [DefaultValue("")]
  public string DataFile {
    get {
      try {
        // Backed by the core's data file name, which the constructor set to "".
        return obj.GetDataFileName();
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
    set {
      try {
        obj.SetDataFileName(value);
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
  }



  [Category("XMLSigner")]
  [Description("Standalone data covered by the signature.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(null)]
  public Stream DataStream {
    get {
      try {
        // The stream is handed to and from the core as given, with no copy or disposal here.
        return obj.GetDataStream();
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
    set {
      try {
        obj.SetDataStream(value);
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
  }



  [Category("XMLSigner")]
  [Description("Specifies the external data type.")]
  [Browsable(true)]
  [DefaultValue(XMLSignerDataTypes.cxdtXML)]
  public XMLSignerDataTypes DataType {
    get {
      try {
        // Same unchecked integer-to-enum cast as CanonicalizationMethod.
        return (XMLSignerDataTypes)(obj.GetDataTypeCode());
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
    set {
      try {
        obj.SetDataTypeCode((int)value);
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
  }



  [Category("XMLSigner")]
  [Description("Specifies a detached data resource URI.")]
  [Browsable(true)]
  [DefaultValue("")]
  public string DataURI {
    get {
      try {
        // Backed by the core's detached resource URI value.
        return obj.GetDetachedResourceUri();
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
    set {
      try {
        obj.SetDetachedResourceUri(value);
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
  }



  [Category("XMLSigner")]
  [Description("Specifies XML encoding.")]
  [Browsable(true)]
  [DefaultValue("")]
  public string Encoding {
    get {
      try {
        // Encoding is stored through the core's GetElementPrefix and SetElementPrefix accessors.
        return obj.GetElementPrefix();
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
    set {
      try {
        obj.SetElementPrefix(value);
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
  }



  [Category("XMLSigner")]
  [Description("Reserved.")]
  [Browsable(true)]
  [DefaultValue(false)]
  public bool FIPSMode {
    get {
      try {
        // FIPSMode is stored through the core's GetDirty and SetDirty accessors.
        return obj.GetDirty();
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
    set {
      try {
        obj.SetDirty(value);
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
  }



  [Category("XMLSigner")]
  [Description("Specifies the hash algorithm to be used.")]
  [Browsable(true)]
  [DefaultValue("SHA256")]
  public string HashAlgorithm {
    get {
      try {
        // The name is passed to the core unvalidated here, so an unsupported algorithm only fails
        // when the core rejects it.
        return obj.GetHashAlgorithm();
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
    set {
      try {
        obj.SetHashAlgorithm(value);
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
  }



  [Category("XMLSigner")]
  [Description("Use this property to pass the input to component in byte array form.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public byte[] InputBytes {
    get {
      try {
        // InputBytes is stored through the core's raw-certificate accessors; the setter clones the
        // array as DataBytes does.
        return obj.GetRawCertificate();
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
    set {
      try {
        obj.SetRawCertificate(value == null ? null : (byte[])value.Clone());
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
  }



  [Category("XMLSigner")]
  [Description("Specifies the XML document to be signed.")]
  [Browsable(true)]
  [DefaultValue("")]
  public string InputFile {
    get {
      try {
        // InputFile is stored through the core's GetServerAddress and SetServerAddress accessors.
        return obj.GetServerAddress();
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
    set {
      try {
        obj.SetServerAddress(value);
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
  }



  [Category("XMLSigner")]
  [Description("A stream containing the document to be signed.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(null)]
  public Stream InputStream {
    get {
      try {
        // InputStream is stored through the core's certificate-stream accessors.
        return obj.GetCertificateStream();
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
    set {
      try {
        obj.SetCertificateStream(value);
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
  }



  [Category("XMLSigner")]
  [Description("Use this property to read the output the component object has produced.")]
  [Browsable(false)]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public byte[] OutputBytes {
    // Read-only view of the core's GetSigningData result.
    get {
      try {
        return obj.GetSigningData();
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
  }



  [Category("XMLSigner")]
  [Description("A file where the signed document is to be saved.")]
  [Browsable(true)]
  [DefaultValue("")]
  public string OutputFile {
    get {
      try {
        // OutputFile is stored through the core's GetProxyHost and SetProxyHost accessors.
        return obj.GetProxyHost();
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
    set {
      try {
        obj.SetProxyHost(value);
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
  }



  [Category("XMLSigner")]
  [Description("The stream where the signed document is saved.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(null)]
  public Stream OutputStream {
    get {
      try {
        // OutputStream is stored through the core's GetInputStream and SetInputStream accessors.
        return obj.GetInputStream();
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
    set {
      try {
        obj.SetInputStream(value);
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
  }



  [Category("XMLSigner")]
  [Description("The signature type to employ when signing the document.")]
  [Browsable(true)]
  [DefaultValue(XMLSignerSignatureTypes.cxstEnveloped)]
  public XMLSignerSignatureTypes SignatureType {
    get {
      try {
        // Same unchecked integer-to-enum cast as the other enum properties.
        return (XMLSignerSignatureTypes)(obj.GetSignatureType());
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
    set {
      try {
        obj.SetSignatureType((int)value);
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
  }



  [Category("XMLSigner")]
  [Description("Specifies the XML element where to save the signature data.")]
  [Browsable(true)]
  [DefaultValue("")]
  public string XMLElement {
    get {
      try {
        // XMLElement is stored through the core's GetInputFileName and SetInputFileName accessors.
        return obj.GetInputFileName();
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
    set {
      try {
        obj.SetInputFileName(value);
      }
      catch (Core.SecureBlackboxException2 e) {
        throw new SecureBlackboxXMLSignerException(e);
      }
    }
  }



  public int AddDataReference(string dataURI, byte[] data) {
    // Every operation starts with this check. Until rtk_pass is true, CheckLicense runs with the
    // stored key. If it throws, rtk_pass stays false and the exception reaches the caller
    // unwrapped, so the check repeats on the next call.
    if (!rtk_pass) {
      Core.RuntimeLicenseStore.CheckLicense(781, typeof(XMLSigner), rtk);
      rtk_pass = true;
    }
    
    try {
      // Returns the core's integer result unchanged.
      return obj.AddDataReference(dataURI, data);
    }
    catch (Core.SecureBlackboxException2 e) {
      throw new SecureBlackboxXMLSignerException(e);
    }
  }

  public void AddKnownNamespace(string prefix, string URI) {
    if (!rtk_pass) {
      Core.RuntimeLicenseStore.CheckLicense(781, typeof(XMLSigner), rtk);
      rtk_pass = true;
    }
    
    try {
      // Passes the prefix and URI pair to the core as given; any duplicate or conflict handling is
      // the core's.
      obj.AddKnownNamespace(prefix, URI);
    }
    catch (Core.SecureBlackboxException2 e) {
      throw new SecureBlackboxXMLSignerException(e);
    }
  }

  public int AddReference(string targetXmlElement, string customId, bool autoGenerateId) {
    if (!rtk_pass) {
      Core.RuntimeLicenseStore.CheckLicense(781, typeof(XMLSigner), rtk);
      rtk_pass = true;
    }
    
    try {
      // Returns the core's integer result unchanged; autoGenerateId and customId are passed
      // straight through.
      return obj.AddReference(targetXmlElement, customId, autoGenerateId);
    }
    catch (Core.SecureBlackboxException2 e) {
      throw new SecureBlackboxXMLSignerException(e);
    }
  }

  public string Config(string configurationString) {
    if (!rtk_pass) {
      Core.RuntimeLicenseStore.CheckLicense(781, typeof(XMLSigner), rtk);
      rtk_pass = true;
    }
    
    // Exactly "NodeID", compared case-sensitively, is answered locally from the node identity
    // provider and never reaches the core. Example: Config("NodeID") returns the node id, while
    // Config("nodeid") goes to HandleConfig.
    if (configurationString == "NodeID") {
    return NodeInfo.NodeIdentityProvider.GetNodeId();
    }
    try {
      return obj.HandleConfig(configurationString);
    }
    catch (Core.SecureBlackboxException2 e) {
      throw new SecureBlackboxXMLSignerException(e);
    }
  }

  public string DoAction(string actionID, string actionParams) {
    if (!rtk_pass) {
      Core.RuntimeLicenseStore.CheckLicense(781, typeof(XMLSigner), rtk);
      rtk_pass = true;
    }
    
    try {
      // Action identifiers and parameters go to the core uninterpreted.
      return obj.DoAction(actionID, actionParams);
    }
    catch (Core.SecureBlackboxException2 e) {
      throw new SecureBlackboxXMLSignerException(e);
    }
  }

  public string ExtractAsyncData(string asyncReply) {
    if (!rtk_pass) {
      Core.RuntimeLicenseStore.CheckLicense(781, typeof(XMLSigner), rtk);
      rtk_pass = true;
    }
    
    try {
      // Takes a reply string of the same kind SignAsyncEnd accepts and returns whatever the core
      // extracts from it.
      return obj.ExtractAsyncData(asyncReply);
    }
    catch (Core.SecureBlackboxException2 e) {
      throw new SecureBlackboxXMLSignerException(e);
    }
  }

  public string GetInnerXML(string XPath) {
    if (!rtk_pass) {
      Core.RuntimeLicenseStore.CheckLicense(781, typeof(XMLSigner), rtk);
      rtk_pass = true;
    }
    
    try {
      // Synchronous form: core failures become SecureBlackboxXMLSignerException in the caller's
      // thread.
      return obj.GetInnerXML(XPath);
    }
    catch (Core.SecureBlackboxException2 e) {
      throw new SecureBlackboxXMLSignerException(e);
    }
  }

  public Task<string> GetInnerXMLAsync(string XPath) {
    // The license check runs before the busy guard, so a failing license throws synchronously and
    // leaves asyncMethodName untouched.
    if (!rtk_pass) {
      Core.RuntimeLicenseStore.CheckLicense(781, typeof(XMLSigner), rtk);
      rtk_pass = true;
    }
    
    // The guard is shared by all seven Async methods. Example: calling SignAsync while
    // GetInnerXMLAsync is still running throws "The previous call to 'GetInnerXMLAsync' has not
    // yet completed."
    if (!String.IsNullOrEmpty(asyncMethodName)) {
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "GetInnerXMLAsync";
    // Core failures fault the Task only when no GetInnerXMLCompleted handler is attached. With one
    // they are caught, reported through GetInnerXMLCompleted, and the Task result is null. Other
    // exceptions escape into the Task, and the finally block still clears the name.
    return Task.Factory.StartNew(() => {
      Core.SecureBlackboxException2 ex = null;
      string result = null;
      try {
        result = obj.GetInnerXML(XPath);
      }
      catch (Core.SecureBlackboxException2 e) {
        ex = e;
        // Rethrowing from the catch still runs the finally block, which clears the busy name; with
        // no handler attached it raises no event.
        if (GetInnerXMLCompleted == null) throw new SecureBlackboxXMLSignerException(e);
      }
      finally {
        // The name is cleared before the Completed handler runs, so that handler may start another
        // Async call without tripping the guard.
        asyncMethodName = "";
        if (GetInnerXMLCompleted != null) {
          XMLSignerAsyncCompletedEventArgs e = new XMLSignerAsyncCompletedEventArgs();
          if (ex != null) {
            e._ErrorCode = ex.GetErrorCode();
            e._Description = ex.GetDescription();
          }
          // The handler runs on the task's thread; an exception it throws faults the returned
          // Task.
          GetInnerXMLCompleted(this, e);
        }
      }
      return result;
    });

  }

  public string GetOuterXML(string XPath) {
    if (!rtk_pass) {
      Core.RuntimeLicenseStore.CheckLicense(781, typeof(XMLSigner), rtk);
      rtk_pass = true;
    }
    
    try {
      // Synchronous form of GetOuterXMLAsync with the same exception wrapping.
      return obj.GetOuterXML(XPath);
    }
    catch (Core.SecureBlackboxException2 e) {
      throw new SecureBlackboxXMLSignerException(e);
    }
  }

  public Task<string> GetOuterXMLAsync(string XPath) {
    // Same ordering as GetInnerXMLAsync: license check, then busy guard, then marking the name
    // before the task starts.
    if (!rtk_pass) {
      Core.RuntimeLicenseStore.CheckLicense(781, typeof(XMLSigner), rtk);
      rtk_pass = true;
    }
    
    if (!String.IsNullOrEmpty(asyncMethodName)) {
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "GetOuterXMLAsync";
    // Same pattern as GetInnerXMLAsync: one call at a time, and on a core failure a null result
    // with details only in GetOuterXMLCompleted, or a faulted Task when no handler is attached.
    return Task.Factory.StartNew(() => {
      Core.SecureBlackboxException2 ex = null;
      string result = null;
      try {
        result = obj.GetOuterXML(XPath);
      }
      catch (Core.SecureBlackboxException2 e) {
        ex = e;
        if (GetOuterXMLCompleted == null) throw new SecureBlackboxXMLSignerException(e);
      }
      finally {
        // Cleared before GetOuterXMLCompleted runs, for the same reason as in GetInnerXMLAsync.
        asyncMethodName = "";
        if (GetOuterXMLCompleted != null) {
          XMLSignerAsyncCompletedEventArgs e = new XMLSignerAsyncCompletedEventArgs();
          if (ex != null) {
            e._ErrorCode = ex.GetErrorCode();
            e._Description = ex.GetDescription();
          }
          GetOuterXMLCompleted(this, e);
        }
      }
      return result;
    });

  }

  public string GetTextContent(string XPath) {
    if (!rtk_pass) {
      Core.RuntimeLicenseStore.CheckLicense(781, typeof(XMLSigner), rtk);
      rtk_pass = true;
    }
    
    try {
      // Synchronous form of GetTextContentAsync.
      return obj.GetTextContent(XPath);
    }
    catch (Core.SecureBlackboxException2 e) {
      throw new SecureBlackboxXMLSignerException(e);
    }
  }

  public Task<string> GetTextContentAsync(string XPath) {
    if (!rtk_pass) {
      Core.RuntimeLicenseStore.CheckLicense(781, typeof(XMLSigner), rtk);
      rtk_pass = true;
    }
    
    // Shares the single busy slot with every other Async method.
    if (!String.IsNullOrEmpty(asyncMethodName)) {
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "GetTextContentAsync";
    // Same pattern: a core failure reaches the caller through GetTextContentCompleted, and the
    // Task returns null; without a handler the Task faults.
    return Task.Factory.StartNew(() => {
      Core.SecureBlackboxException2 ex = null;
      string result = null;
      try {
        result = obj.GetTextContent(XPath);
      }
      catch (Core.SecureBlackboxException2 e) {
        ex = e;
        if (GetTextContentCompleted == null) throw new SecureBlackboxXMLSignerException(e);
      }
      finally {
        // Cleared before the Completed handler, so the handler can chain another call.
        asyncMethodName = "";
        if (GetTextContentCompleted != null) {
          XMLSignerAsyncCompletedEventArgs e = new XMLSignerAsyncCompletedEventArgs();
          if (ex != null) {
            e._ErrorCode = ex.GetErrorCode();
            e._Description = ex.GetDescription();
          }
          GetTextContentCompleted(this, e);
        }
      }
      return result;
    });

  }

  public void Reset() {
    if (!rtk_pass) {
      Core.RuntimeLicenseStore.CheckLicense(781, typeof(XMLSigner), rtk);
      rtk_pass = true;
    }
    
    try {
      // Delegates to the core's Reset; this wrapper keeps no state of its own to clear.
      obj.Reset();
    }
    catch (Core.SecureBlackboxException2 e) {
      throw new SecureBlackboxXMLSignerException(e);
    }
  }

  public void SetInnerXML(string XPath, string value) {
    if (!rtk_pass) {
      Core.RuntimeLicenseStore.CheckLicense(781, typeof(XMLSigner), rtk);
      rtk_pass = true;
    }
    
    try {
      // Synchronous form: the change is applied before the call returns, or a wrapped exception is
      // thrown.
      obj.SetInnerXML(XPath, value);
    }
    catch (Core.SecureBlackboxException2 e) {
      throw new SecureBlackboxXMLSignerException(e);
    }
  }

  public Task SetInnerXMLAsync(string XPath, string value) {
    if (!rtk_pass) {
      Core.RuntimeLicenseStore.CheckLicense(781, typeof(XMLSigner), rtk);
      rtk_pass = true;
    }
    
    // Refuses to start while any other Async method is running.
    if (!String.IsNullOrEmpty(asyncMethodName)) {
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "SetInnerXMLAsync";
    // Failures show up in SetInnerXMLCompleted, and the returned Task then completes normally even
    // when the core rejected the change. Without a handler the Task faults.
    return Task.Factory.StartNew(() => {
      Core.SecureBlackboxException2 ex = null;
      try {
        obj.SetInnerXML(XPath, value);
      }
      catch (Core.SecureBlackboxException2 e) {
        ex = e;
        if (SetInnerXMLCompleted == null) throw new SecureBlackboxXMLSignerException(e);
      }
      finally {
        // Reset even when the core call failed and the exception is rethrown, so the component is
        // not left marked busy.
        asyncMethodName = "";
        if (SetInnerXMLCompleted != null) {
          XMLSignerAsyncCompletedEventArgs e = new XMLSignerAsyncCompletedEventArgs();
          if (ex != null) {
            e._ErrorCode = ex.GetErrorCode();
            e._Description = ex.GetDescription();
          }
          SetInnerXMLCompleted(this, e);
        }
      }
    });

  }

  public void SetTextContent(string XPath, string value) {
    if (!rtk_pass) {
      Core.RuntimeLicenseStore.CheckLicense(781, typeof(XMLSigner), rtk);
      rtk_pass = true;
    }
    
    try {
      // Synchronous form of SetTextContentAsync.
      obj.SetTextContent(XPath, value);
    }
    catch (Core.SecureBlackboxException2 e) {
      throw new SecureBlackboxXMLSignerException(e);
    }
  }

  public Task SetTextContentAsync(string XPath, string value) {
    if (!rtk_pass) {
      Core.RuntimeLicenseStore.CheckLicense(781, typeof(XMLSigner), rtk);
      rtk_pass = true;
    }
    
    // Shares the busy guard with the other Async methods.
    if (!String.IsNullOrEmpty(asyncMethodName)) {
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "SetTextContentAsync";
    // As with SetInnerXMLAsync, check SetTextContentCompleted for errors; the Task itself
    // completes without fault unless no handler is attached.
    return Task.Factory.StartNew(() => {
      Core.SecureBlackboxException2 ex = null;
      try {
        obj.SetTextContent(XPath, value);
      }
      catch (Core.SecureBlackboxException2 e) {
        ex = e;
        if (SetTextContentCompleted == null) throw new SecureBlackboxXMLSignerException(e);
      }
      finally {
        // Cleared before the Completed handler runs.
        asyncMethodName = "";
        if (SetTextContentCompleted != null) {
          XMLSignerAsyncCompletedEventArgs e = new XMLSignerAsyncCompletedEventArgs();
          if (ex != null) {
            e._ErrorCode = ex.GetErrorCode();
            e._Description = ex.GetDescription();
          }
          SetTextContentCompleted(this, e);
        }
      }
    });

  }

  public void Sign() {
    if (!rtk_pass) {
      Core.RuntimeLicenseStore.CheckLicense(781, typeof(XMLSigner), rtk);
      rtk_pass = true;
    }
    
    try {
      // Core failures, including errors stored on the core from failing event handlers, come back
      // as SecureBlackboxXMLSignerException.
      obj.Sign();
    }
    catch (Core.SecureBlackboxException2 e) {
      throw new SecureBlackboxXMLSignerException(e);
    }
  }

  public Task SignAsync() {
    if (!rtk_pass) {
      Core.RuntimeLicenseStore.CheckLicense(781, typeof(XMLSigner), rtk);
      rtk_pass = true;
    }
    
    // Only one Async operation at a time, so a second SignAsync before the first finishes throws
    // InvalidOperationException.
    if (!String.IsNullOrEmpty(asyncMethodName)) {
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "SignAsync";
    // With a SignCompleted subscriber, the Task completes normally even when signing fails and
    // the subscriber learns the outcome. Without one, a core failure faults the Task.
    return Task.Factory.StartNew(() => {
      Core.SecureBlackboxException2 ex = null;
      try {
        obj.Sign();
      }
      catch (Core.SecureBlackboxException2 e) {
        ex = e;
        if (SignCompleted == null) throw new SecureBlackboxXMLSignerException(e);
      }
      finally {
        // Cleared before SignCompleted runs, so a handler can start the next signing call.
        asyncMethodName = "";
        if (SignCompleted != null) {
          XMLSignerAsyncCompletedEventArgs e = new XMLSignerAsyncCompletedEventArgs();
          if (ex != null) {
            e._ErrorCode = ex.GetErrorCode();
            e._Description = ex.GetDescription();
          }
          SignCompleted(this, e);
        }
      }
    });

  }

  public string SignAsyncBegin() {
    if (!rtk_pass) {
      Core.RuntimeLicenseStore.CheckLicense(781, typeof(XMLSigner), rtk);
      rtk_pass = true;
    }
    
    try {
      // Returns the core's string result; SignAsyncEnd later takes a reply string to finish the
      // operation.
      return obj.SignAsyncBegin();
    }
    catch (Core.SecureBlackboxException2 e) {
      throw new SecureBlackboxXMLSignerException(e);
    }
  }

  public void SignAsyncEnd(string asyncReply) {
    if (!rtk_pass) {
      Core.RuntimeLicenseStore.CheckLicense(781, typeof(XMLSigner), rtk);
      rtk_pass = true;
    }
    
    try {
      // The reply is passed to the core as given; validating it is the core's job.
      obj.SignAsyncEnd(asyncReply);
    }
    catch (Core.SecureBlackboxException2 e) {
      throw new SecureBlackboxXMLSignerException(e);
    }
  }

  public void SignExternal() {
    if (!rtk_pass) {
      Core.RuntimeLicenseStore.CheckLicense(781, typeof(XMLSigner), rtk);
      rtk_pass = true;
    }
    
    try {
      // Handler failures inside FireExternalSign are stored on the core with SetError instead of
      // being thrown out of the Fire method.
      obj.SignExternal();
    }
    catch (Core.SecureBlackboxException2 e) {
      throw new SecureBlackboxXMLSignerException(e);
    }
  }

  public Task SignExternalAsync() {
    if (!rtk_pass) {
      Core.RuntimeLicenseStore.CheckLicense(781, typeof(XMLSigner), rtk);
      rtk_pass = true;
    }
    
    // Shares the busy guard with the other Async methods.
    if (!String.IsNullOrEmpty(asyncMethodName)) {
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "SignExternalAsync";
    // Same single-call guard as the other Async methods. Failures, including those stored from an
    // ExternalSign handler that threw, reach the caller through SignExternalCompleted, or fault
    // the Task when no handler is attached.
    return Task.Factory.StartNew(() => {
      Core.SecureBlackboxException2 ex = null;
      try {
        obj.SignExternal();
      }
      catch (Core.SecureBlackboxException2 e) {
        ex = e;
        if (SignExternalCompleted == null) throw new SecureBlackboxXMLSignerException(e);
      }
      finally {
        // Cleared before SignExternalCompleted runs, so the handler can start another call.
        asyncMethodName = "";
        if (SignExternalCompleted != null) {
          XMLSignerAsyncCompletedEventArgs e = new XMLSignerAsyncCompletedEventArgs();
          if (ex != null) {
            e._ErrorCode = ex.GetErrorCode();
            e._Description = ex.GetDescription();
          }
          SignExternalCompleted(this, e);
        }
      }
    });

  }

}
}
