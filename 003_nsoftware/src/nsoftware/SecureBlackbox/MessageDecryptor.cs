/*
 * Wraps a Core.SecureMessageDecryptor so that each public property and operation is forwarded to
 * it, with Core.SecureBlackboxErrorBase turned into SecureBlackboxMessageDecryptorException, or
 * into SecureBlackboxException for the certificate and attribute lists. The Core object calls back
 * through the Fire* methods. These raise the public events, and an exception thrown by a handler
 * is passed to OnError and recorded with obj.SetError instead of being rethrown. The runtime key
 * is checked in the constructor when one is given. Otherwise it is checked lazily by the first
 * operation, using the rtk_pass flag. The two async methods share asyncMethodName, so only one of
 * them can run at a time, and each reports through its Completed event.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace nsoftware.SecureBlackbox {

  /// <summary>
  /// <para>MessageDecryptor implements an OpenPGP/PKCS#7 message decryptor client.</para>
  /// </summary>
  public class MessageDecryptor : System.IDisposable , Core.IDecryptionEvents, Core.ISupercoreEvents {

    /// <summary>
    /// Returns null in every case, so GetHttpContext falls back to null whenever httpCtx is unset.
    /// </summary>
    private static object GetHttpContextBase()       { return null; }
    private static readonly object licenseManagerLock = new object();
    private static object httpCtx = null;

    /// <summary>
    /// Returns httpCtx when it is non-null and otherwise whatever GetHttpContextBase yields. Any
    /// exception on the way is swallowed and null is returned.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx != null ? httpCtx : GetHttpContextBase();
      }
      catch {
        return null;
      }
    }
    // Supercore reference.
    private Core.SecureMessageDecryptor obj;
    /// <summary>
    /// A fresh lock object per instance, created in the constructor and handed to the Core object.
    /// It is separate from SyncRoot, which goes through obj's context instead.
    /// </summary>
    private object syncObj;

    /// <summary>
    /// Stays null until a key arrives through the constructor or the RuntimeLicense setter; the
    /// RuntimeLicense getter may also fill it from RuntimeKeyStore. Every lazy validation call
    /// passes the value it holds at that moment.
    /// </summary>
    private string rtk;

    /// <summary>
    /// Once true, no operation validates the key again. It becomes true when FeatureFlags reports
    /// support, after a constructor-time validation, or after the first lazy validation in a public
    /// operation.
    /// </summary>
    private bool rtk_pass = false;

    /// <summary>
    /// Initializes a new instance of MessageDecryptor.
    /// </summary>
    public MessageDecryptor() : this(container: null, rtk: null) {      
    }

    /// <summary>
    /// Initializes a new instance of MessageDecryptor.
    /// </summary>
    public MessageDecryptor(string rtk) : this(container: null, rtk: rtk) {
    }

    /// <summary>
    /// Initializes a new instance of MessageDecryptor.
    /// </summary>
    /// <param name="container">The IContainer to add this component to.</param>
    public MessageDecryptor(System.ComponentModel.IContainer container) : this(container: container, rtk: null) {
    }

    /// <summary>
    /// Empty while no async operation runs, and otherwise the name of the running one. It is set on
    /// the caller's thread before the task starts and cleared in the task's finally block.
    /// </summary>
    private string asyncMethodName = "";

    /// <summary>
    /// Initializes a new instance of MessageDecryptor.
    /// </summary>
    /// <param name="container">The IContainer to add this component to.</param>
    /// <param name="rtk">The runtime license key.</param>
    public MessageDecryptor(System.ComponentModel.IContainer container, string rtk) {
      if (container != null) {
        // Registering a ContainerHandle rather than this lets a designer container track the
        // component.
        container.Add(new ContainerHandle(this));
      }

      // The endpoint is connected before the Core object is created, so that the Core constructor
      // below runs against an established connection.
      Neo.NeoOuterLayerEndpoint.ConnectToSupercore();

      // Core errors raised while creating or configuring obj are swallowed, so construction
      // continues to the license step. If the Core constructor itself threw, obj stays null.
      try {

        syncObj = new object();
        obj = new Core.SecureMessageDecryptor(this, syncObj);

        // SetDirty is the backing store of FIPSMode, so this gives the property its declared
        // default of false.
        obj.SetDirty(false);

        // Both paths start as empty strings, which matches the DefaultValue("") declared on
        // InputFile and OutputFile.
        obj.SetInputFilePath("");

        obj.SetOutputFilePath("");
      }
      catch (Core.SecureBlackboxErrorBase) {
      }

      // There are three outcomes. If FeatureFlags reports support, no key is needed and rtk stays
      // null. If a key was given, it is validated now and forwarded to the endpoint. If neither
      // holds, rtk_pass stays false and validation waits for the first operation.
      if (Core.FeatureFlags.IsSupported()) {
        rtk_pass = true;
      } else if (rtk != null) {
        this.rtk = rtk;
        // Validation runs before rtk_pass is set. If it throws, the exception leaves the
        // constructor with rtk_pass still false, and nothing is forwarded to the endpoint.
        Core.RuntimeKeyStore.ValidateRuntimeKey(280, typeof(MessageDecryptor), rtk);
        rtk_pass = true;
        Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
      }
    }

    /// <summary>
    /// An optional License object; MyDispose disposes it and clears the field.
    /// </summary>
    private System.ComponentModel.License lob;

    /// <summary>
    /// Called only on the managed dispose path. It releases the license first and then the Core
    /// object.
    /// </summary>
    private void MyDispose() {
      if (lob != null) { lob.Dispose(); lob = null; }

      // Release supercore reference.
      if (obj != null) {
        obj.Dispose();
      }
    }

    /// <summary>
    /// Runtime license key (derived automatically from the development license).
    /// </summary>
    [DefaultValue("")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Category("MessageDecryptor")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    public string RuntimeLicense {

      // Returns the cached key when it is non-empty. Otherwise it asks RuntimeKeyStore, ignoring
      // any exception, forwards a non-empty result to the endpoint and caches it. A missing key
      // comes back as "", never null.
      get {

        if (rtk != null && rtk.Length > 0) return rtk;

        try {
          int usageCounter = 0;
          // usageCounter is passed by reference, but its value is not read afterwards.
          rtk = Core.RuntimeKeyStore.GetRuntimeKey(280, typeof(MessageDecryptor), ref usageCounter);
        }
        catch (System.Exception) {
        }

        if (!String.IsNullOrEmpty(rtk)) {
          Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        }

        if (rtk != null) {
          return rtk;
        }

        return "";
      }

      // The value "-" clears the key and sends "" to the endpoint. A null or empty value is
      // ignored and keeps the previous key; for example, assigning "" after "abc" leaves "abc" in
      // place. Any other value replaces the key and is forwarded.
      set {

        if (value=="-") {
          rtk = null;
          Neo.NeoOuterLayerEndpoint.SetRtk("");
        }  else if (value != null && value.Length > 0) {
          rtk = value;
          Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        }
      }
    }

    // <summary>
    // Releases managed resources
    // </summary>
    protected virtual void Dispose(bool disposing) {

      // Dispose(false) does nothing, so the Core object is released only through an explicit
      // Dispose.
      if (disposing) { MyDispose(); }
    }

    /// <summary>
    /// Releases resources before the process terminates.
    /// </summary>
    public void Dispose() {

      Dispose(true);
      // This is the standard dispose pattern: after the managed cleanup, finalization of this
      // instance is suppressed.
      System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Allows to work with underlying SBB component.
    /// </summary>
    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;

    /// <summary>
    /// Information about errors during PKCS#7 message decryption.
    /// </summary>
    [Description("Information about errors during PKCS#7 message decryption.")]
    public event OnErrorHandler OnError;

    /// <summary>
    /// Handles remote or external decryption.
    /// </summary>
    [Description("Handles remote or external decryption.")]
    public event OnExternalDecryptHandler OnExternalDecrypt;

    /// <summary>
    /// This event notifies the application about an underlying control flow event.
    /// </summary>
    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;

    /// <summary>
    /// Fires to report a message addressee parameters.
    /// </summary>
    [Description("Fires to report a message addressee parameters.")]
    public event OnRecipientFoundHandler OnRecipientFound;

    /// <summary>
    /// Raised from the finally block of CheckEncryptionTypeAsync, on the task's thread rather than
    /// the caller's.
    /// </summary>
    public event OnCheckEncryptionTypeCompletedHandler CheckEncryptionTypeCompleted;

    /// <summary>
    /// Raised from the finally block of DecryptAsync, on the task's thread; a failure arrives only
    /// as the error code and description in the args.
    /// </summary>
    public event OnDecryptCompletedHandler DecryptCompleted;

    /// <summary>
    /// Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [Browsable(false)]
    public object SyncRoot {

      get {

        // Reads and writes the Core object's context, not the private syncObj field.
        return obj.GetContext();
      }

      set {

        obj.SetContext(value);
      }
    }

    /// <summary>
    /// For use by bbObject internally.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept (int opId, string id, object sbbObj) {

      // Without a subscriber nothing happens. A handler exception is wrapped with error code -1,
      // passed straight to OnError (not through FireError) and recorded with obj.SetError; it
      // never propagates back to the Core caller.
      if (OnSupercoreIntercept != null) {

        MessageDecryptorSupercoreInterceptEventArgs e = new MessageDecryptorSupercoreInterceptEventArgs();

        // Each event-args object receives obj's name as its Charset.
        e.Charset = obj.GetName();
        e._opId = opId;
        e._id = id;
        e._obj = sbbObj;

        try {
          OnSupercoreIntercept(this, e);
        } catch (System.Exception ex) {
          // The OnError args built here carry only the code and the description; their Charset is
          // left unset, unlike in FireError.
          Core.SecureBlackboxErrorBase be = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
          if (OnError != null) {
            MessageDecryptorErrorEventArgs e2 = new MessageDecryptorErrorEventArgs();
            e2._ErrorCode = be.GetErrorCode();
            e2._Description = be.GetDescription();
            OnError(this, e2);
          }
          obj.SetError(be);
        }
      }
    }

    /// <summary>
    /// For use by bbObject internally.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError (int errorCode, string description) {

      // An exception from the OnError handler itself is only recorded with SetError, never sent
      // back to OnError, so a failing error handler cannot recurse.
      if (OnError != null) {

        MessageDecryptorErrorEventArgs e = new MessageDecryptorErrorEventArgs();

        e.Charset = obj.GetName();
        e._ErrorCode = errorCode;
        e._Description = description;

        try {
          OnError(this, e);
        } catch (System.Exception ex) {
          Core.SecureBlackboxErrorBase be = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.SetError(be);
        }
      }
    }

    /// <summary>
    /// For use by bbObject internally.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalDecrypt (string operationId, string algorithm, string pars, string encryptedData, string[] data) {

      // data is a one-element in/out buffer: data[0] seeds the handler's Data, and whatever the
      // handler leaves there is copied back. With no subscriber, data[0] is left untouched.
      if (OnExternalDecrypt != null) {

        MessageDecryptorExternalDecryptEventArgs e = new MessageDecryptorExternalDecryptEventArgs();

        e.Charset = obj.GetName();
        e._OperationId = operationId;
        e._Algorithm = algorithm;
        e._Pars = pars;
        e._EncryptedData = encryptedData;
        // Requires data to be non-null and at least one element long.
        e._Data = data[0];

        try {
          OnExternalDecrypt(this, e);
        } catch (System.Exception ex) {
          Core.SecureBlackboxErrorBase be = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ExternalDecrypt event handler: " + ex.Message);
          if (OnError != null) {
            MessageDecryptorErrorEventArgs e2 = new MessageDecryptorErrorEventArgs();
            e2._ErrorCode = be.GetErrorCode();
            e2._Description = be.GetDescription();
            OnError(this, e2);
          }
          obj.SetError(be);
        }

        // This runs after the try/catch, so the handler's Data is written back even when the
        // handler threw.
        data[0] = e._Data;
      }
    }

    /// <summary>
    /// For use by bbObject internally.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification (string eventID, string eventParam) {

      // Follows the same wrapping and error routing as the other Fire* methods, with the event ID
      // and parameter passed through unchanged.
      if (OnNotification != null) {

        MessageDecryptorNotificationEventArgs e = new MessageDecryptorNotificationEventArgs();

        e.Charset = obj.GetName();
        e._EventID = eventID;
        e._EventParam = eventParam;

        try {
          OnNotification(this, e);
        } catch (System.Exception ex) {
          Core.SecureBlackboxErrorBase be = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
          if (OnError != null) {
            MessageDecryptorErrorEventArgs e2 = new MessageDecryptorErrorEventArgs();
            e2._ErrorCode = be.GetErrorCode();
            e2._Description = be.GetDescription();
            OnError(this, e2);
          }
          obj.SetError(be);
        }
      }
    }

    /// <summary>
    /// For use by bbObject internally.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRecipientFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound) {

      // Reports one recipient. certFound tells the handler whether a matching certificate was
      // located.
      if (OnRecipientFound != null) {

        MessageDecryptorRecipientFoundEventArgs e = new MessageDecryptorRecipientFoundEventArgs();

        e.Charset = obj.GetName();
        e._IssuerRDN = issuerRDN;
        // The byte arrays are stored by reference, so the handler sees the very arrays the Core
        // object passed in.
        e._SerialNumber = serialNumber;
        e._SubjectKeyID = subjectKeyID;
        e._CertFound = certFound;

        try {
          OnRecipientFound(this, e);
        } catch (System.Exception ex) {
          Core.SecureBlackboxErrorBase be = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the RecipientFound event handler: " + ex.Message);
          if (OnError != null) {
            MessageDecryptorErrorEventArgs e2 = new MessageDecryptorErrorEventArgs();
            e2._ErrorCode = be.GetErrorCode();
            e2._Description = be.GetDescription();
            OnError(this, e2);
          }
          obj.SetError(be);
        }
      }
    }

    /// <summary>
    /// A collection of certificates that can be used for message decryption.
    /// </summary>
    [Category("MessageDecryptor")]
    [Description("A collection of certificates that can be used for message decryption.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    public CertificateList Certificates {
      // Each read builds a new CertificateList wrapper around obj's list, or returns null. Errors
      // surface as SecureBlackboxException, not the MessageDecryptor-specific type.
      get {
        try {
          Core.CertificateList2 value = obj.GetCertificates();
          return value == null ? null : new CertificateList(value, false, 0);
        } catch (Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          // Hands obj the wrapper's underlying Core list; assigning null passes null through.
          obj.SetCertificates(value == null ? null : (Core.CertificateList2)value.GetUnderlyingObject());
        } catch (Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// Provides access to external signing and DC parameters.
    /// </summary>
    [Category("MessageDecryptor")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Provides access to external signing and DC parameters.")]
    [ReadOnly(true)]
    public ExternalCrypto ExternalCrypto {
      // Wraps the Core processing context in a new ExternalCrypto on each read. It is read-only,
      // and ShouldSerializeExternalCrypto keeps it out of designer serialization.
      get {
        try {
          Core.ExternalCryptoSettings value = obj.GetProcessingContext();
          return value == null ? null : new ExternalCrypto(value);
        } catch (Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxMessageDecryptorException(e);
        }
      }
    }
    /// <summary>
    /// Internal use only. Hide ExternalCrypto float properties from VS editor.
    /// </summary>
    /// <returns></returns>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeExternalCrypto() { return false; }
    /// <summary>
    /// Custom signature attributes that are covered by the electronic signature.
    /// </summary>
    [Category("MessageDecryptor")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("Custom signature attributes that are covered by the electronic signature.")]
    public SignatureAttributeList SignedAttributes {
      // Built from GetAuthenticatedAttributes, and a new SignatureAttributeList wrapper is
      // returned on each read.
      get {
        try {
          Core.RawAttributeList value = obj.GetAuthenticatedAttributes();
          return value == null ? null : new SignatureAttributeList(value, true, 0);
        } catch (Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// Custom unsigned attributes included in the electronic signature.
    /// </summary>
    [Category("MessageDecryptor")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("Custom unsigned attributes included in the electronic signature.")]
    public SignatureAttributeList UnsignedAttributes {
      get {
        try {
          // Built from GetUbribemexatedAttributes, wrapped the same way as SignedAttributes.
          Core.RawAttributeList value = obj.GetUbribemexatedAttributes();
          return value == null ? null : new SignatureAttributeList(value, true, 0);
        } catch (Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxException(e);
        }
      }
    }
    /// <summary>
    /// The index of certificate that was used to decrypt the message.
    /// </summary>
    [Category("MessageDecryptor")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The index of certificate that was used to decrypt the message.")]
    [DefaultValue(-1)]
    [ReadOnly(true)]
    public int CertificateIndex {
      get {
        try {
          // Comes directly from GetUsedCertificate; the declared default is -1.
          return obj.GetUsedCertificate();
        } catch (Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxMessageDecryptorException(e);
        }
      }
    }
    /// <summary>
    /// The symmetric cipher that was used to encrypt the data.
    /// </summary>
    [Category("MessageDecryptor")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The symmetric cipher that was used to encrypt the data.")]
    [DefaultValue("")]
    [ReadOnly(true)]
    public string EncryptionAlgorithm {
      get {
        try {
          return obj.GetAlgorithm();
        } catch (Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxMessageDecryptorException(e);
        }
      }
    }
    /// <summary>
    /// Specifies the kind of encrypted message to create.
    /// </summary>
    [Category("MessageDecryptor")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Specifies the kind of encrypted message to create.")]
    [DefaultValue(MessageDecryptorEncryptionTypes.metUnknown)]
    [ReadOnly(true)]
    public MessageDecryptorEncryptionTypes EncryptionType {
      get {
        try {
          // The integer from obj is cast to the enum without a range check, so a value with no
          // named member comes back as an unnamed enum value.
          return (MessageDecryptorEncryptionTypes) obj.GetDecryptionMode();
        } catch (Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxMessageDecryptorException(e);
        }
      }
    }
    /// <summary>
    /// Reserved.
    /// </summary>
    [Category("MessageDecryptor")]
    [Browsable(true)]
    [Description("Reserved.")]
    [DefaultValue(false)]
    public bool FIPSMode {
      get {
        try {
          // FIPSMode reads and writes the Core object's dirty flag; the constructor sets it to
          // false.
          return obj.GetDirty();
        } catch (Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxMessageDecryptorException(e);
        }
      }
      set {
        try {
          obj.SetDirty(value);
        } catch (Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxMessageDecryptorException(e);
        }
      }
    }
    /// <summary>
    /// Use this property to pass the input to component in byte array form.
    /// </summary>
    [Category("MessageDecryptor")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Use this property to pass the input to component in byte array form.")]
    public byte[] InputBytes {
      get {
        try {
          return obj.GetInputBytes();
        } catch (Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxMessageDecryptorException(e);
        }
      }
      set {
        try {
          // The array is cloned before it is stored, so later changes to the caller's array do not
          // reach obj. The getter returns obj's array as it is.
          obj.SetInputBytes(value == null ? null : (byte[])value.Clone());
        } catch (Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxMessageDecryptorException(e);
        }
      }
    }
    /// <summary>
    /// Path to the file containing the encrypted message.
    /// </summary>
    [Category("MessageDecryptor")]
    [Browsable(true)]
    [Description("Path to the file containing the encrypted message.")]
    [DefaultValue("")]
    public string InputFile {
      get {
        try {
          return obj.GetInputFilePath();
        } catch (Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxMessageDecryptorException(e);
        }
      }
      set {
        try {
          // The path is passed to obj unchanged; the constructor set it to "".
          obj.SetInputFilePath(value);
        } catch (Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxMessageDecryptorException(e);
        }
      }
    }
    /// <summary>
    /// The stream containing the encrypted message.
    /// </summary>
    [Category("MessageDecryptor")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The stream containing the encrypted message.")]
    [DefaultValue(null)]
    public System.IO.Stream InputStream {
      get {
        try {
          return obj.GetInputStreamSource();
        } catch (Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxMessageDecryptorException(e);
        }
      }
      set {
        try {
          // The stream reference is handed to obj as it is, and null is passed through.
          obj.SetInputStreamSource(value);
        } catch (Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxMessageDecryptorException(e);
        }
      }
    }
    /// <summary>
    /// The symmetric key to use for decryption.
    /// </summary>
    [Category("MessageDecryptor")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The symmetric key to use for decryption.")]
    public byte[] Key {
      get {
        try {
          return obj.GetSessionKey();
        } catch (Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxMessageDecryptorException(e);
        }
      }
      set {
        try {
          // The key is cloned on set, as InputBytes is; the getter returns obj's array directly.
          obj.SetSessionKey(value == null ? null : (byte[])value.Clone());
        } catch (Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxMessageDecryptorException(e);
        }
      }
    }
    /// <summary>
    /// Use this property to read the output the component object has produced.
    /// </summary>
    [Category("MessageDecryptor")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Use this property to read the output the component object has produced.")]
    [ReadOnly(true)]
    public byte[] OutputBytes {
      get {
        try {
          // Read-only: returns whatever output array obj holds.
          return obj.GetOutputBytes();
        } catch (Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxMessageDecryptorException(e);
        }
      }
    }
    /// <summary>
    /// Path to the file to save the decrypted data to.
    /// </summary>
    [Category("MessageDecryptor")]
    [Browsable(true)]
    [Description("Path to the file to save the decrypted data to.")]
    [DefaultValue("")]
    public string OutputFile {
      get {
        try {
          return obj.GetOutputFilePath();
        } catch (Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxMessageDecryptorException(e);
        }
      }
      set {
        try {
          // The path is passed to obj unchanged; the constructor set it to "".
          obj.SetOutputFilePath(value);
        } catch (Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxMessageDecryptorException(e);
        }
      }
    }
    /// <summary>
    /// The stream to save the decrypted data to.
    /// </summary>
    [Category("MessageDecryptor")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The stream to save the decrypted data to.")]
    [DefaultValue(null)]
    public System.IO.Stream OutputStream {
      get {
        try {
          return obj.GetOutputStreamSource();
        } catch (Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxMessageDecryptorException(e);
        }
      }
      set {
        try {
          // The stream reference is handed to obj as it is.
          obj.SetOutputStreamSource(value);
        } catch (Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxMessageDecryptorException(e);
        }
      }
    }

    /// <summary>
    /// Checks the type of the PKCS#7/OpenPGP message.
    /// </summary>
    /// <returns>An integer that represents the encryption type.</returns>
    public int CheckEncryptionType() {

      // Lazy license check, repeated in every operation: the first call validates rtk, and later
      // calls skip it once rtk_pass is true.
      if (!rtk_pass) {
        Core.RuntimeKeyStore.ValidateRuntimeKey(280, typeof(MessageDecryptor), rtk);
        rtk_pass = true;
      }

      try {
        // Returns obj's detected content type as a plain int.
        return obj.DetectInputContentType();
      }
      catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxMessageDecryptorException(e);
      }
    }

    /// <summary>
    /// The license check and the busy check run on the caller's thread before any task starts. A
    /// call made while either async method is running throws InvalidOperationException naming that
    /// method; for example, during DecryptAsync it reports 'DecryptAsync'.
    /// </summary>
    public Task<int> CheckEncryptionTypeAsync() {

      if (!rtk_pass) {
        Core.RuntimeKeyStore.ValidateRuntimeKey(280, typeof(MessageDecryptor), rtk);
        rtk_pass = true;
      }

      if (!string.IsNullOrEmpty(asyncMethodName)) {
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }

      asyncMethodName = "CheckEncryptionTypeAsync";

      return Task.Factory.StartNew(() => { 
        
        Core.SecureBlackboxErrorBase beOnAsyncError = null;
        int intResult = 0;

        try {
          // On success the value is returned. The finally block still runs and raises
          // CheckEncryptionTypeCompleted with no error code set.
          intResult = obj.DetectInputContentType();
          return intResult;
        }
        catch (Core.SecureBlackboxErrorBase e) {
          beOnAsyncError = e;
          if (null == CheckEncryptionTypeCompleted) {
            // Without a Completed subscriber, the error faults the returned task instead of being
            // reported through the event.
            throw new SecureBlackboxMessageDecryptorException(e);
          }
        }
        finally {

          // The busy marker is cleared before the event is raised, so a Completed handler may
          // start another async call.
          asyncMethodName = "";
          if (null != CheckEncryptionTypeCompleted) {

            var args = new MessageDecryptorAsyncCompletedEventArgs();
            if (beOnAsyncError != null) {
              args._ErrorCode = beOnAsyncError.GetErrorCode();
              args._Description = beOnAsyncError.GetDescription();
            }

            CheckEncryptionTypeCompleted(this, args);
          }
        }

        // Reached only after a caught SecureBlackboxErrorBase with CheckEncryptionTypeCompleted
        // attached, so a failed check then yields 0 from the task instead of faulting it.
        return intResult;

      } );
    }

    /// <summary>
    /// Gets/sets component configuration settings.
    /// </summary>
    public string Config(string configurationString) {

      if (!rtk_pass) {
        Core.RuntimeKeyStore.ValidateRuntimeKey(280, typeof(MessageDecryptor), rtk);
        rtk_pass = true;
      }

      // An exact match on "NodeID" is answered locally and never reaches obj; every other string
      // is handled by obj.HandleConfig.
      if (configurationString == "NodeID") return NodeInfo.NodeIdentity.GetNodeId();

      try {
        return obj.HandleConfig(configurationString);
      }
      catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxMessageDecryptorException(e);
      }
    }

    /// <summary>
    /// Decrypts a previously encrypted message.
    /// </summary>
    public void Decrypt() {

      if (!rtk_pass) {
        Core.RuntimeKeyStore.ValidateRuntimeKey(280, typeof(MessageDecryptor), rtk);
        rtk_pass = true;
      }

      try {
        // Performs the decryption on the caller's thread; obj draws on the input, output and key
        // settings configured before the call.
        obj.Decrypt();
      }
      catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxMessageDecryptorException(e);
      }
    }

    /// <summary>
    /// Shares asyncMethodName with CheckEncryptionTypeAsync. With DecryptCompleted attached, a Core
    /// error completes the task normally and is reported only through the event args.
    /// </summary>
    public Task DecryptAsync() {
      if (!rtk_pass) {
        Core.RuntimeKeyStore.ValidateRuntimeKey(280, typeof(MessageDecryptor), rtk);
        rtk_pass = true;
      }

      if (!string.IsNullOrEmpty(asyncMethodName)) {
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }

      asyncMethodName = "DecryptAsync";

      return Task.Factory.StartNew(() => {

        Core.SecureBlackboxErrorBase beOnAsyncError = null;

        try {
          obj.Decrypt();
          return;
        }
        catch (Core.SecureBlackboxErrorBase e) {
          beOnAsyncError = e;
          if (null == DecryptCompleted) {
            throw new SecureBlackboxMessageDecryptorException(e);
          }
        }
        finally {

          // Cleared before DecryptCompleted is raised, so the handler can start the next async
          // operation.
          asyncMethodName = "";
          if (null != DecryptCompleted) {

            var args = new MessageDecryptorAsyncCompletedEventArgs();
            if (beOnAsyncError != null) {
              args._ErrorCode = beOnAsyncError.GetErrorCode();
              args._Description = beOnAsyncError.GetDescription();
            }

            DecryptCompleted(this, args);
          }
        }
      });
    }

    /// <summary>
    /// Performs an action as specified by actionID.
    /// </summary>
    public string DoAction(string actionID, string actionParams) {

      if (!rtk_pass) {
        Core.RuntimeKeyStore.ValidateRuntimeKey(280, typeof(MessageDecryptor), rtk);
        rtk_pass = true;
      }

      try {
        // Passes actionID and actionParams unchanged to obj and returns its string result.
        return obj.DoAction(actionID, actionParams);
      }
      catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxMessageDecryptorException(e);
      }
    }

    /// <summary>
    /// Resets the component to its state after object creation.
    /// </summary>
    public void Reset() {

      if (!rtk_pass) {
        Core.RuntimeKeyStore.ValidateRuntimeKey(280, typeof(MessageDecryptor), rtk);
        rtk_pass = true;
      }

      try {
        // Resets the Core object only; rtk, rtk_pass and asyncMethodName are not affected.
        obj.Reset();
      }
      catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxMessageDecryptorException(e);
      }
    }

    /// <summary>
    /// CheckEncryptionTypeCompleted and DecryptCompleted share one args type; an error code and
    /// description are filled in only when the operation failed.
    /// </summary>
    public delegate void OnCheckEncryptionTypeCompletedHandler(System.Object sender, MessageDecryptorAsyncCompletedEventArgs e);

    public delegate void OnDecryptCompletedHandler(System.Object sender, MessageDecryptorAsyncCompletedEventArgs e);

    public delegate void OnErrorHandler(System.Object sender, MessageDecryptorErrorEventArgs e);

    /// <summary>
    /// Performs remote or external decryption.
    /// </summary>
    public delegate void OnExternalDecryptHandler(System.Object sender, MessageDecryptorExternalDecryptEventArgs e);

    /// <summary>
    /// Notifies the component user about an event.
    /// </summary>
    public delegate void OnNotificationHandler(System.Object sender, MessageDecryptorNotificationEventArgs e);

    /// <summary>
    /// Fires to report a message addressee parameters.
    /// </summary>
    public delegate void OnRecipientFoundHandler(System.Object sender, MessageDecryptorRecipientFoundEventArgs e);

    /// <summary>
    /// Allows to work with underlying SBB component.
    /// </summary>
    public delegate void OnSupercoreInterceptHandler(System.Object sender, MessageDecryptorSupercoreInterceptEventArgs e);
  }
}
