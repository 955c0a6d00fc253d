/*
 * Wraps an XmlEncryptor engine as a designer-friendly component that encrypts XML documents or
 * external data. Each property forwards to a getter or setter on the shared obj field and turns
 * SecureBlackboxErrorBase failures into SecureBlackboxXMLEncryptorException. The engine is created
 * with this instance, and the public Fire methods raise the component's events. They build
 * event-args objects, call the user's handlers and route handler exceptions to OnError and
 * obj.SetError. Public methods first pass a runtime-license check, which the constructor or the
 * first method call performs once and records in rtk_pass. Encrypt runs synchronously, while
 * EncryptAsync runs the same engine call on a task and reports through EncryptCompleted.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Core;
namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// The IFormatEvents2 and ISupercoreEvents members are the public Fire methods below. Every
  /// setting lives in obj rather than in fields here, so properties and methods all read and write
  /// the same engine state.
  /// </summary>
  public class XMLEncryptor : IDisposable, IFormatEvents2, ISupercoreEvents {
    // types
    public delegate void OnEncryptCompletedHandler (object sender, XMLEncryptorAsyncCompletedEventArgs e);
    /// <summary>
    /// Each handler type takes the component as sender and its own event-args class, which the
    /// matching Fire method fills before invoking it.
    /// </summary>
    public delegate void OnErrorHandler (object sender, XMLEncryptorErrorEventArgs e);
    public delegate void OnFormatElementHandler (object sender, XMLEncryptorFormatElementEventArgs e);
    public delegate void OnFormatTextHandler (object sender, XMLEncryptorFormatTextEventArgs e);
    public delegate void OnNotificationHandler (object sender, XMLEncryptorNotificationEventArgs e);
    public delegate void OnSupercoreInterceptHandler (object sender, XMLEncryptorSupercoreInterceptEventArgs e);

    // events
    [Description("Allows to work with underlying SBB component.")]
    public event XMLEncryptor.OnSupercoreInterceptHandler OnSupercoreIntercept;
    /// <summary>
    /// Besides errors reported by the engine through FireError, this event also receives the
    /// exceptions thrown by the other event handlers, wrapped with error code -1.
    /// </summary>
    [Description("Information about errors during signing.")]
    public event XMLEncryptor.OnErrorHandler OnError;
    [Description("Reports the XML element that is currently being processed.")]
    public event XMLEncryptor.OnFormatElementHandler OnFormatElement;
    [Description("Reports XML text that is currently being processed.")]
    public event XMLEncryptor.OnFormatTextHandler OnFormatText;
    [Description("This event notifies the application about an underlying control flow event.")]
    public event XMLEncryptor.OnNotificationHandler OnNotification;

    /// <summary>
    /// Raised only by EncryptAsync, on the task's thread. Whether a handler is attached also
    /// decides if a failed asynchronous encryption faults the returned task.
    /// </summary>
    public event XMLEncryptor.OnEncryptCompletedHandler EncryptCompleted;


    /// <summary>
    /// Invokes OnSupercoreIntercept with the operation id, identifier and engine object. When
    /// nobody is subscribed, the null check skips building the args entirely.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
      if (OnSupercoreIntercept != null) {
        XMLEncryptorSupercoreInterceptEventArgs e = new XMLEncryptorSupercoreInterceptEventArgs();
        // Charset is filled from obj.GetName(), as in every Fire method. The error args built
        // inside the catch blocks are the exception and do not set it.
        e.Charset = obj.GetName();
        e._opId = opId;
        e._id = id;
        e._obj = (object)sbbObj;
        try {
          OnSupercoreIntercept((object)this, (XMLEncryptorSupercoreInterceptEventArgs)e);
        }catch(Exception ex) {
          // A handler exception never escapes to the engine directly. It is wrapped with code -1
          // and a message naming the event, so the source of the failure stays visible.
          SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
          // The wrapped failure goes to OnError first, if attached, and is then stored on the
          // engine with SetError, so the engine learns of it even when no error handler exists.
          if (OnError != null) {
            XMLEncryptorErrorEventArgs err = new XMLEncryptorErrorEventArgs();
            err._ErrorCode = _ex.GetErrorCode();
            err._Description = _ex.GetDescription();
            OnError((object)this, err);
          }
          obj.SetError(_ex);
        }
      }
    }

    /// <summary>
    /// Passes an engine error code and description to OnError.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        XMLEncryptorErrorEventArgs e = new XMLEncryptorErrorEventArgs();
        e.Charset = obj.GetName();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          OnError((object)this, (XMLEncryptorErrorEventArgs)e);
        }catch(Exception ex) {
          // A failure in the Error handler itself is only stored with SetError and not raised
          // again through OnError, which would call the same failing handler a second time.
          SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.SetError(_ex);
        }
      }
    }

    /// <summary>
    /// The whitespace arrays act as by-reference parameters. Index 0 carries the current value in,
    /// and the handler's possibly edited value is written back to index 0 afterwards.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireFormatElement(string[] startTagWhitespace, string[] endTagWhitespace, int level, string path, bool hasChildElements) {
      if (OnFormatElement != null) {
        XMLEncryptorFormatElementEventArgs e = new XMLEncryptorFormatElementEventArgs();
        e.Charset = obj.GetName();
        // Both arrays must hold at least one element, otherwise reading index 0 throws
        // IndexOutOfRangeException before any handler runs.
        e._StartTagWhitespace = startTagWhitespace[0];
        e._EndTagWhitespace = endTagWhitespace[0];
        e._Level = level;
        e._Path = path;
        e._HasChildElements = hasChildElements;
        try {
          OnFormatElement((object)this, (XMLEncryptorFormatElementEventArgs)e);
        }catch(Exception ex) {
          SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the FormatElement event handler: " + ex.Message);
          if (OnError != null) {
            XMLEncryptorErrorEventArgs err = new XMLEncryptorErrorEventArgs();
            err._ErrorCode = _ex.GetErrorCode();
            err._Description = _ex.GetDescription();
            OnError((object)this, err);
          }
          obj.SetError(_ex);
        }
        // The write-back sits outside the try, so it also happens when the handler threw. The
        // arrays then receive whatever the handler had set before failing, or the unchanged input.
        startTagWhitespace[0] = e._StartTagWhitespace;
        endTagWhitespace[0] = e._EndTagWhitespace;
      }
    }

    /// <summary>
    /// Lets the handler inspect and rewrite a piece of XML text. text[0] is both input and output,
    /// in the same way as the whitespace arrays of FireFormatElement.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireFormatText(string[] text, int textType, int level, string path) {
      if (OnFormatText != null) {
        XMLEncryptorFormatTextEventArgs e = new XMLEncryptorFormatTextEventArgs();
        e.Charset = obj.GetName();
        e._Text = text[0];
        e._TextType = textType;
        e._Level = level;
        e._Path = path;
        try {
          OnFormatText((object)this, (XMLEncryptorFormatTextEventArgs)e);
        }catch(Exception ex) {
          SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the FormatText event handler: " + ex.Message);
          if (OnError != null) {
            XMLEncryptorErrorEventArgs err = new XMLEncryptorErrorEventArgs();
            err._ErrorCode = _ex.GetErrorCode();
            err._Description = _ex.GetDescription();
            OnError((object)this, err);
          }
          obj.SetError(_ex);
        }
        // Copied back whether or not the handler succeeded. If the handler left e._Text untouched,
        // text[0] keeps its original value.
        text[0] = e._Text;
      }
    }

    /// <summary>
    /// Forwards an event id and its parameter string to OnNotification, with the same wrapping of
    /// handler exceptions as the other Fire methods.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
      if (OnNotification != null) {
        XMLEncryptorNotificationEventArgs e = new XMLEncryptorNotificationEventArgs();
        e.Charset = obj.GetName();
        e._EventID = eventID;
        e._EventParam = eventParam;
        try {
          OnNotification((object)this, (XMLEncryptorNotificationEventArgs)e);
        }catch(Exception ex) {
          SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
          if (OnError != null) {
            XMLEncryptorErrorEventArgs err = new XMLEncryptorErrorEventArgs();
            err._ErrorCode = _ex.GetErrorCode();
            err._Description = _ex.GetDescription();
            OnError((object)this, err);
          }
          obj.SetError(_ex);
        }
      }
    }



    // design-time properties

    #region KeyEncryptionCertificate Property (XMLEncryptor Component)

    [Category("XMLEncryptor")]
    [Description("The certificate used to encrypt a session key.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public Certificate KeyEncryptionCertificate {
      // Every read builds a new Certificate around the engine's CertificateEntry, so two reads
      // return different wrapper objects. Null means no certificate is set.
      get {
        try {
          CertificateEntry val = obj.GetEncryptionCertificate();
          return val != null ? new Certificate(val) : null;
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
      set {
        try {
          // Hands the engine the unwrapped CertificateEntry. Assigning null passes null through,
          // which clears the setting.
          obj.SetEncryptionCertificate((value != null ? value.Unwrap() : null));
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
    }

    /// <summary>
    /// Follows the designer's ShouldSerialize naming convention: the property is serialized only
    /// while a certificate is set. Calling it invokes the getter and so creates a wrapper.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeKeyEncryptionCertificate() {
      return KeyEncryptionCertificate != null;
    }
    #endregion

    #region Encoding Property (XMLEncryptor Component)

    /// <summary>
    /// The default here is an empty string, and the constructor applies the same value to the
    /// engine.
    /// </summary>
    [DefaultValue("")]
    [Description("Specifies XML encoding.")]
    [Category("XMLEncryptor")]
    [Browsable(true)]
    public string Encoding {
      get {
        try {
          return obj.GetPassword();
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
      set {
        try {
          obj.SetPassword(value);
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
    }
    #endregion

    #region EncryptedDataType Property (XMLEncryptor Component)

    [Category("XMLEncryptor")]
    [Browsable(true)]
    [DefaultValue(XMLEncryptorEncryptedDataTypes.cxedtElement)]
    [Description("Specifies the type of the data being encrypted.")]
    public XMLEncryptorEncryptedDataTypes EncryptedDataType {
      get {
        try {
          // The engine's integer is cast straight to the enum. C# does not check the cast, so an
          // integer with no named member comes back as an unnamed enum value instead of failing.
          return (XMLEncryptorEncryptedDataTypes)(obj.GetEncryptedDataType());
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
      set {
        try {
          // The enum is sent as its underlying integer. The constructor's SetEncryptedDataType(0)
          // therefore selects whichever member has value 0.
          obj.SetEncryptedDataType((int)value);
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
    }
    #endregion

    #region EncryptionKey Property (XMLEncryptor Component)

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("XMLEncryptor")]
    [Description("The symmetric (session) key used to encrypt the data.")]
    public byte[] EncryptionKey {
      get {
        try {
          // Returns the array the engine gives back, with no copy made at this layer.
          return obj.GetSymmetricKey();
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
      set {
        try {
          // The caller's array is cloned before it is handed over, so later edits to that array do
          // not change the key the engine received.
          obj.SetSymmetricKey((value != null ? (byte[])value.Clone() : null));
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
    }
    #endregion

    #region EncryptionMethod Property (XMLEncryptor Component)

    /// <summary>
    /// The constructor sets "AES256" on the engine, matching this DefaultValue, so an untouched
    /// component reports the designer default.
    /// </summary>
    [Description("The encryption method used to encrypt the document.")]
    [Browsable(true)]
    [Category("XMLEncryptor")]
    [DefaultValue("AES256")]
    public string EncryptionMethod {
      get {
        try {
          return obj.GetAlgorithmName();
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
      set {
        try {
          obj.SetAlgorithmName(value);
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
    }
    #endregion

    #region EncryptKey Property (XMLEncryptor Component)

    [Description("Specifies if the encryption key is encrypted.")]
    [Browsable(true)]
    [Category("XMLEncryptor")]
    [DefaultValue(false)]
    public bool EncryptKey {
      get {
        try {
          return obj.GetEncryptKey();
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
      set {
        try {
          obj.SetEncryptKey(value);
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
    }
    #endregion

    #region ExternalData Property (XMLEncryptor Component)

    [Category("XMLEncryptor")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("The data that should be encrypted.")]
    public byte[] ExternalData {
      get {
        try {
          // Returns the engine's plain data array as it is.
          return obj.GetPlainData();
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
      set {
        try {
          // Cloned like the other byte-array setters, so the caller may reuse its buffer after
          // assigning.
          obj.SetPlainData((value != null ? (byte[])value.Clone() : null));
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
    }
    #endregion

    #region FIPSMode Property (XMLEncryptor Component)

    [Browsable(true)]
    [Category("XMLEncryptor")]
    [DefaultValue(false)]
    [Description("Reserved.")]
    public bool FIPSMode {
      get {
        try {
          return obj.GetDirty();
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
      set {
        try {
          obj.SetDirty(value);
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
    }
    #endregion

    #region InputBytes Property (XMLEncryptor Component)

    [Description("Use this property to pass the input to component in byte array form.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("XMLEncryptor")]
    public byte[] InputBytes {
      get {
        try {
          // Returns the engine's input array without copying it here.
          return obj.GetInputData();
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
      set {
        try {
          // Cloned before passing on, so changing the source array afterwards does not alter the
          // pending input.
          obj.SetInputData((value != null ? (byte[])value.Clone() : null));
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
    }
    #endregion

    #region InputFile Property (XMLEncryptor Component)

    [DefaultValue("")]
    [Browsable(true)]
    [Category("XMLEncryptor")]
    [Description("The XML document to be encrypted.")]
    public string InputFile {
      // Empty by default. The constructor sets "" on the engine explicitly.
      get {
        try {
          return obj.GetInputFileName();
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
      set {
        try {
          obj.SetInputFileName(value);
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
    }
    #endregion

    #region InputStream Property (XMLEncryptor Component)

    [Browsable(false)]
    [Description("Stream containing the XML document.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("XMLEncryptor")]
    [DefaultValue(null)]
    public Stream InputStream {
      get {
        try {
          return obj.GetInputStream();
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
      set {
        try {
          // The caller's stream object itself is passed on, not a copy of its contents.
          obj.SetInputStream(value);
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
    }
    #endregion

    #region KeyEncryptionKey Property (XMLEncryptor Component)

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The symmetric key used to encrypt a session key.")]
    [Browsable(false)]
    [Category("XMLEncryptor")]
    public byte[] KeyEncryptionKey {
      get {
        try {
          return obj.GetKeyEncryptionKey();
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
      set {
        try {
          // Cloned on assignment, like EncryptionKey. Null is passed through unchanged.
          obj.SetKeyEncryptionKey(value != null ? (byte[])value.Clone() : null);
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
    }
    #endregion

    #region KeyEncryptionType Property (XMLEncryptor Component)

    [Browsable(true)]
    [DefaultValue(XMLEncryptorKeyEncryptionTypes.cxetKeyTransport)]
    [Category("XMLEncryptor")]
    [Description("Specifies how the session key is encrypted.")]
    public XMLEncryptorKeyEncryptionTypes KeyEncryptionType {
      get {
        try {
          // Unchecked cast from the engine's integer, as with EncryptedDataType.
          return (XMLEncryptorKeyEncryptionTypes)(obj.GetKeyEncryptionType());
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
      set {
        try {
          // Sent as the enum's integer value. The constructor initializes it with 0.
          obj.SetKeyEncryptionType((int)value);
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
    }
    #endregion

    #region KeyTransportMethod Property (XMLEncryptor Component)

    [Description("Specifies how the session key is encrypted.")]
    [DefaultValue(XMLEncryptorKeyTransportMethods.cxktRSA15)]
    [Browsable(true)]
    [Category("XMLEncryptor")]
    public XMLEncryptorKeyTransportMethods KeyTransportMethod {
      get {
        try {
          // Unchecked cast of the engine's integer to the transport-method enum.
          return (XMLEncryptorKeyTransportMethods)(obj.GetKeyTransportMethod());
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
      set {
        try {
          obj.SetKeyTransportMethod((int)value);
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
    }
    #endregion

    #region KeyWrapMethod Property (XMLEncryptor Component)

    [Category("XMLEncryptor")]
    [Description("The key wrap method used to encrypt the session key.")]
    [Browsable(true)]
    [DefaultValue("Camellia256")]
    public string KeyWrapMethod {
      // The constructor sets "Camellia256", matching the DefaultValue attribute.
      get {
        try {
          return obj.GetKeyWrapMethodName();
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
      set {
        try {
          obj.SetKeyWrapMethodName(value);
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
    }
    #endregion

    #region OutputBytes Property (XMLEncryptor Component)

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("XMLEncryptor")]
    [Browsable(false)]
    [Description("Use this property to read the output the component object has produced.")]
    [ReadOnly(true)]
    public byte[] OutputBytes {
      // Read-only, since there is no setter. It returns the engine's output array, with no copy
      // made here.
      get {
        try {
          return obj.GetOutputData();
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
    }
    #endregion

    #region OutputFile Property (XMLEncryptor Component)

    [Browsable(true)]
    [DefaultValue("")]
    [Category("XMLEncryptor")]
    [Description("Defines where to save the encrypted XML document.")]
    public string OutputFile {
      get {
        try {
          // Empty by default. The constructor sets "" on the engine.
          return obj.GetOutputFileName();
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
      set {
        try {
          obj.SetOutputFileName(value);
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
    }
    #endregion

    #region OutputStream Property (XMLEncryptor Component)

    [Browsable(false)]
    [Category("XMLEncryptor")]
    [Description("A stream where the encrypted XML document can be written to.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(null)]
    public Stream OutputStream {
      get {
        try {
          return obj.GetOutputStream();
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
      set {
        try {
          // Like InputStream, the stream reference itself is handed to the engine.
          obj.SetOutputStream(value);
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
    }
    #endregion

    #region UseGCM Property (XMLEncryptor Component)

    [Browsable(true)]
    [DefaultValue(false)]
    [Category("XMLEncryptor")]
    [Description("Specifies if GCM mode is enabled.")]
    public bool UseGCM {
      get {
        try {
          // The constructor sets false, matching the DefaultValue.
          return obj.GetUseGcm();
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
      set {
        try {
          obj.SetUseGcm(value);
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
    }
    #endregion

    #region XMLNode Property (XMLEncryptor Component)

    [Category("XMLEncryptor")]
    [Browsable(true)]
    [DefaultValue("")]
    [Description("Defines the XML element to encrypt.")]
    public string XMLNode {
      get {
        try {
          // Empty by default. The constructor sets "" on the engine.
          return obj.GetTargetElement();
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
      set {
        try {
          obj.SetTargetElement(value);
        }catch(SecureBlackboxErrorBase _ex) {
          throw(new SecureBlackboxXMLEncryptorException(_ex));
        }
      }
    }
    #endregion





    // constructors and destructors
    private static object GetHttpContextBase() {
      // Always returns null.
      return null;
    }

    private static object GetHttpContext() {
      // Returns the static httpCtx when it is non-null and otherwise the base result. Any
      // exception yields null.
      try {
        return (httpCtx ?? GetHttpContextBase());
      }catch {
        return null;
      }
    }
    /// <summary>
    /// Each shorter constructor forwards to the (container, rtk) constructor, passing null for the
    /// missing arguments.
    /// </summary>
    public XMLEncryptor() : this (null, null) { /* no code needed here */ }

    public XMLEncryptor(string rtk) : this (null, rtk) { /* no code needed here */ }

    public XMLEncryptor(IContainer container) : this (container, null) { /* no code needed here */ }

    /// <summary>
    /// Holds the name of the running asynchronous method, and is empty when none is running.
    /// EncryptAsync uses it to refuse overlapping calls.
    /// </summary>
    private string asyncMethodName = "";
    public XMLEncryptor(IContainer container, string rtk) {
      // When a container is supplied, the component registers with it through a ContainerHandle
      // wrapper.
      if (container != null) {
        container.Add(new ContainerHandle(this));
      }
  // Called before the engine is created, so it runs even if engine construction later fails.
  Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
      // Any SecureBlackboxErrorBase raised while creating or configuring the engine is discarded,
      // so the constructor always goes on to the license step.
      try {
        syncObj = new object();
        // syncObj is created first because the engine receives it together with this instance.
        obj = new XmlEncryptor(this, syncObj);
        // Pushes the starting value of every configurable setting. The string and bool values
        // match the DefaultValue attributes on the properties.
        obj.SetPassword("");
        obj.SetEncryptedDataType(0);
        obj.SetAlgorithmName("AES256");
        obj.SetEncryptKey(false);
        obj.SetDirty(false);
        obj.SetInputFileName("");
        obj.SetKeyEncryptionType(0);
        obj.SetKeyTransportMethod(0);
        obj.SetKeyWrapMethodName("Camellia256");
        obj.SetOutputFileName("");
        obj.SetUseGcm(false);
        obj.SetTargetElement("");
      }catch(SecureBlackboxErrorBase) {
      }
      // When the feature check passes, the license counts as satisfied and no key is needed.
      if (FeatureFlags.IsSupported()) {
        rtk_pass = true;
      }else {
        // Otherwise a key supplied to the constructor is stored, validated immediately and
        // forwarded to the endpoint. With no key, rtk_pass stays false and validation waits for
        // the first method call.
        if (rtk != null) {
          this.rtk = rtk;
          RuntimeKeyStore.ValidateRuntimeKey(785, typeof(XMLEncryptor), rtk);
          rtk_pass = true;
  Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        }
      }
    }

    /// <summary>
    /// Disposes the license object and clears its field. The engine is disposed, but obj keeps its
    /// reference.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) {
        obj.Dispose();
      }
    }

    #region Runtime License

    private static readonly object licenseManagerLock = new object();
    private string rtk;
    /// <summary>
    /// Set once validation has run, so later method calls skip ValidateRuntimeKey.
    /// </summary>
    private bool rtk_pass;
    [Category("XMLEncryptor")]
    [DefaultValue("")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    public string RuntimeLicense {
      get {
        // A key that is already set, from the constructor, the setter or an earlier get, is
        // returned without asking the key store.
        if (!String.IsNullOrEmpty(rtk)) {
          return rtk;
        }
        try {
          int __code = 0;
          // Any exception from the lookup is swallowed, and the __code out value is not used
          // afterwards.
          rtk = RuntimeKeyStore.GetRuntimeKey(785, typeof(XMLEncryptor), ref __code);
        }catch (Exception) {
        }
        if (!String.IsNullOrEmpty(rtk)) {
          Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        }
        // A failed lookup leaves rtk null, and the getter then returns "" rather than null.
        if (rtk != null) {
          return rtk;
        }
        return "";
      }
      set {
        // "-" clears the stored key and sends an empty key to the endpoint.
        if (value == "-") {
          rtk = null;
          Neo.NeoOuterLayerEndpoint.SetRtk("");
        }else if (value != null && value.Length > 0) {
          // Null and empty values leave the previous key in place. rtk_pass is not changed here,
          // so a new key is not revalidated once validation has passed.
          rtk = value;
          Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        }
      }
    }
    #endregion Runtime License

    /// <summary>
    /// Only explicit disposal releases resources. Dispose(false) does nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      if (disposing)
        MyDispose();
    }

    /// <summary>
    /// Standard dispose pattern: release resources, then tell the GC to skip finalization for this
    /// instance.
    /// </summary>
    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    private License lob = null;
    private static object httpCtx = null;


    // component properties

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [Browsable(false)]
    public object SyncRoot {
      // Forwards straight to the engine's context, with no license check and no exception
      // wrapping.
      get { return obj.GetContext(); }
      set { obj.SetContext(value); }
    }

    /// <summary>
    /// Created in the constructor and shared by every property and method.
    /// </summary>
    internal XmlEncryptor obj = null;
    private object syncObj;

    // methods
    public void AddKnownNamespace(string prefix, string URI) {
      // Same lazy license check as every public method: it validates with the stored rtk, which
      // may be null, then marks the check as done.
      if(!rtk_pass) {
        RuntimeKeyStore.ValidateRuntimeKey(785, typeof(XMLEncryptor), rtk);
        rtk_pass = true;
      }
      try {
        obj.AddKnownNamespace(prefix, URI);
      }catch(SecureBlackboxErrorBase _ex) {
        throw(new SecureBlackboxXMLEncryptorException(_ex));
      }
    }

    public string Config(string configurationString) {
      if(!rtk_pass) {
        RuntimeKeyStore.ValidateRuntimeKey(785, typeof(XMLEncryptor), rtk);
        rtk_pass = true;
      }
      // "NodeID" is answered locally from NodeInfo and never reaches the engine. Every other
      // string goes to HandleConfig.
      if(configurationString == "NodeID") {
        return NodeInfo.NodeIdentity.GetNodeId();
      }
      try {
        return obj.HandleConfig(configurationString);
      }catch(SecureBlackboxErrorBase _ex) {
        throw(new SecureBlackboxXMLEncryptorException(_ex));
      }
    }

    /// <summary>
    /// Passes the action id and parameters to the engine and returns its result string.
    /// </summary>
    public string DoAction(string actionID, string actionParams) {
      if(!rtk_pass) {
        RuntimeKeyStore.ValidateRuntimeKey(785, typeof(XMLEncryptor), rtk);
        rtk_pass = true;
      }
      try {
        return obj.DoAction(actionID, actionParams);
      }catch(SecureBlackboxErrorBase _ex) {
        throw(new SecureBlackboxXMLEncryptorException(_ex));
      }
    }

    /// <summary>
    /// Runs the engine's encryption on the calling thread using the settings already assigned
    /// through the properties.
    /// </summary>
    public void Encrypt() {
      if(!rtk_pass) {
        RuntimeKeyStore.ValidateRuntimeKey(785, typeof(XMLEncryptor), rtk);
        rtk_pass = true;
      }
      try {
        obj.Encrypt();
      }catch(SecureBlackboxErrorBase _ex) {
        throw(new SecureBlackboxXMLEncryptorException(_ex));
      }
    }

    /// <summary>
    /// Returns a task that runs obj.Encrypt on a worker thread.
    /// </summary>
    public Task EncryptAsync() {
      if(!rtk_pass) {
        RuntimeKeyStore.ValidateRuntimeKey(785, typeof(XMLEncryptor), rtk);
        rtk_pass = true;
      }
      // Only one asynchronous call may run at a time. A second call before the first finishes
      // throws InvalidOperationException and starts no task.
      if(!String.IsNullOrEmpty(asyncMethodName )) {
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed." );
      }
      asyncMethodName = "EncryptAsync";
      return Task.Factory.StartNew(()=>{
        SecureBlackboxErrorBase _ex = null;        try {
          obj.Encrypt();
        } catch(SecureBlackboxErrorBase x) {
          _ex = x;
          // The error is rethrown, faulting the task, only when no EncryptCompleted handler is
          // attached. With a handler, the task completes normally and the error travels in the
          // event args.
          if (EncryptCompleted == null) throw(new SecureBlackboxXMLEncryptorException(x));
        } finally {
          // The running marker is cleared before the completion event, so a handler may start
          // another EncryptAsync.
          asyncMethodName = "";
          if(EncryptCompleted != null) {
            XMLEncryptorAsyncCompletedEventArgs e = new XMLEncryptorAsyncCompletedEventArgs();
            // On success, the error code and description in the args keep their default values.
            if(_ex != null) {
              e._ErrorCode = _ex.GetErrorCode();
              e._Description = _ex.GetDescription();
            }
            // Raised on the task's thread rather than the caller's, whether the encryption
            // succeeded or failed.
            EncryptCompleted(this, e);
          }
        }
      });
    }

    /// <summary>
    /// Forwards to the engine's Reset after the license check, wrapping engine errors like the
    /// other methods.
    /// </summary>
    public void Reset() {
      if(!rtk_pass) {
        RuntimeKeyStore.ValidateRuntimeKey(785, typeof(XMLEncryptor), rtk);
        rtk_pass = true;
      }
      try {
        obj.Reset();
      }catch(SecureBlackboxErrorBase _ex) {
        throw(new SecureBlackboxXMLEncryptorException(_ex));
      }
    }

  }

}
