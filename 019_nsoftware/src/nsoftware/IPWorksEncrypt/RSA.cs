using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Threading;
using XmlEncryption;
using nsoftware.@async.IPWorksEncrypt;

namespace nsoftware.IPWorksEncrypt {
  /// <summary>
  ///   The RSA component supports signing, decryption, encryption, and verification.
  /// </summary>
  /// <remarks>
  ///   <para>
  ///   The RSA component provides a number of methods for performing encryption, decryption, signing, and verification using the RSA algorithm.<BR>
  ///<BR>
  ///To encrypt, the recipient's public key or certificate is required.<BR>
  ///<BR>
  ///To verify a digital signature, the public key or certificate of the signer of the document needs to be provided.<BR>
  ///<BR>
  ///</para>
  /// </remarks>
  [LicenseProviderAttribute(typeof(RSAExtraValues))]
  [DefaultEvent("OnProgress")]
  public class RSA : System.ComponentModel.Component, IHashEvents {
    /// <summary>
    /// Any exception while looking up the context counts as no context. With both httpCtx and
    /// GetHttpContextBase giving null, this returns null, and the constructor takes the plain
    /// Validate branch.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      }
      catch {
        return null;
      }
    }

    private static object GetHttpContextBase() {
      return null;
    }
    private static readonly object licenseManagerLock = new object();

    private static object httpCtx = null;

    private RsaProcessor obj;
    private object syncObj;

    /// <summary>Creates an instance of RSA.</summary>
    public RSA() : this((System.ComponentModel.IContainer) null, (string) null) {
    }

    /// <summary>Creates an instance of RSA with the given runtime license.</summary>
    /// <param name="rtk">A runtime license key for the current session/application.</param>
    public RSA(string rtk) : this((System.ComponentModel.IContainer) null, rtk) {
    }

    /// <summary>Creates an instance of RSA with the given container.</summary>
    /// <param name="container">The container of the RSA instance.</param>
    public RSA(System.ComponentModel.IContainer container) : this(container, (string) null) {
    }

    private bool rtk_pass = false;
    /// <summary>Creates an instance of RSA with the given container and runtime license.</summary>
    /// <param name="container">The container of the RSA instance.</param>
    /// <param name="rtk">A runtime license key for the current session/application.</param>
    public RSA(System.ComponentModel.IContainer container, string rtk) {
      if (container != null) container.Add(this);
      // These calls set the engine defaults before any license check. An EngineException here is
      // swallowed so the constructor does not throw, and the property accessors report the problem
      // later instead.
      try {
        syncObj = new object();
        obj = new RsaProcessor(this, syncObj);
        ((CharsetProvider)obj).SetProductName("IPWorksEncrypt");
        obj.SetBuildNumber("9149");
        obj.SetHashAlgorithm(2);
        obj.SetHashSignature(new byte[0]);
        obj.SetHashValue(new byte[0]);
        obj.InputFileName("");
        obj.SetInputData(new byte[0]);
        obj.OutputFileName("");
        obj.OverwriteOutput(false);
        obj.EncodeOutput(false);
        obj.SetUseOaep(false);
        obj.SetUsePss(false);
      } catch (EngineException) {}

      // An explicit key is checked at once. RTKCheck throws if the key is rejected, which makes
      // the constructor throw.
      if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
      }
      else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        // LicenseManager.CurrentContext is process-wide, so it is swapped under a lock on the
        // LicenseManager type and restored in finally. Other callers then never see the temporary
        // hosted context. A validation failure is swallowed, so construction goes on and lob stays
        // null on this path.
        lock (typeof(LicenseManager)) {
          var currentContext = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new RuntimeLicenseContext();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(RSA), this);
          } catch (Exception) {
          } finally {
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = currentContext;
          }
        }
      }
      else lob = System.ComponentModel.LicenseManager.Validate(typeof(RSA), this);
    }

    /// <summary>Information about the component.</summary>
    [Editor(typeof(AboutRsaTypeEditor), typeof(UITypeEditor))]
    [DefaultValue("IPWorks Encrypt 2024 - www.nsoftware.example")]
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    public string About { get { return "IPWorks Encrypt 2024 [Build 9149]"; } set {} }

    /// <summary>Runtime license key (derived automatically from the development license).</summary>
    /// <remarks>
    /// The runtime license key to use in deployment. This key is derived automatically from the development license
    /// and is not entered directly.
    /// </remarks>
    [Browsable (false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("RSA")]
    [DefaultValue("")]
    [Description("Runtime license key (derived automatically from the development license).")]
    public string RuntimeLicense {
      get {
        // A derived key is cached in rtk, so later reads skip GetRuntimeKey. The getter returns ""
        // rather than null when no key can be obtained.
        if (rtk != null && rtk.Length > 0) return rtk;
        else {
          try {
            int __ri = 0;
            rtk = LicenseHelper.GetRuntimeKey(17, typeof(RSA), ref __ri);
          } catch (Exception) {}

          return rtk ?? "";
        }
      }
      set {
        // Null and "" leave the current key unchanged. "-" is first stored and then cleared to
        // null, so the next read derives a key again.
        if (value != null && value.Length > 0) {
          rtk = value;
        }
        if (value == "-") rtk = null;
      }
    }

    private System.ComponentModel.License lob;
    /// <summary>
    /// lob is nulled so a second call does not dispose it twice. obj is not nulled and is disposed
    /// on every call.
    /// </summary>
    private void MyDispose() {
      if (lob != null) { lob.Dispose(); lob = null; }
      if (obj != null) obj.Dispose();
    }

    private string rtk;

    #region Runtime License Checking
    /// <summary>
    /// The check runs at most once per instance. rtk_pass is set only after CheckRuntimeKey
    /// returns, so a key that throws is checked again on the next call. Whatever rtk holds,
    /// including null, is passed.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass) {
        LicenseHelper.CheckRuntimeKey(17, typeof(RSA), rtk);
        rtk_pass = true;
      }
    }
    #endregion

    protected override void Dispose(bool disposing) {
      try {
        // The engine and license are released first. base.Dispose still runs in finally if that
        // throws.
        MyDispose();
      } finally {
        base.Dispose(disposing);
      }
    }

    //event declarations
    /// <summary>Fired when information is available about errors during data delivery.</summary>
    /// <remarks>
    ///The Error event is fired when an error occurs while data is processed.
    ///</remarks>
    [Description("Fired when information is available about errors during data delivery.")]
    public event OnErrorHandler OnError;
    public delegate void OnErrorHandler(object sender, RSAErrorEventArgs e);

    /// <summary>
    /// Fires the OnError event externally.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        RSAErrorEventArgs args = new RSAErrorEventArgs();
        // Charset is copied from the engine so handlers decode strings the same way as the string
        // properties.
        args.Charset = ((CharsetProvider)obj).GetCharset();
        args._ErrorCode = errorCode;
        args._Description = description;
        try {
          // Events are marshalled only when a context is set and the current thread is not already
          // running in it. Calling directly in the second case avoids posting to, and then waiting
          // on, the thread's own context. The single & evaluates both operands, which is harmless
          // here.
          if ((invoker != null) & (invoker != SynchronizationContext.Current)) {
            InvokeEvent(OnError, args); 
          } else OnError(this, args);
        } catch (Exception ex) {
          // A handler exception becomes an EngineException with code -1 and is reported to the
          // engine. It is not sent back through OnError.
          EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.SetHandlerError(ce);
        }
      }
    }

    /// <summary>Fired as progress is made.</summary>
    /// <remarks>
    /// The BytesProcessed parameter indicates the total number of bytes
    /// read or written so far. The PercentProcessed parameter indicates how much of the
    /// data has been read or written so far as a percentage.
    /// </remarks>
    [Description("Fired as progress is made.")]
    public event OnProgressHandler OnProgress;
    public delegate void OnProgressHandler(object sender, RSAProgressEventArgs e);

    /// <summary>
    /// Fires the OnProgress event externally.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireProgress(long bytesProcessed, int percentProcessed) {
      if (OnProgress != null) {
        RSAProgressEventArgs args = new RSAProgressEventArgs();
        args.Charset = ((CharsetProvider)obj).GetCharset();
        args._BytesProcessed = bytesProcessed;
        args._PercentProcessed = percentProcessed;
        try {
          if ((invoker != null) & (invoker != SynchronizationContext.Current)) {
            InvokeEvent(OnProgress, args); 
          } else OnProgress(this, args);
        } catch (Exception ex) {
          // Unlike FireError, a failing Progress handler is also reported through OnError before
          // going to the engine.
          EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
          ReportEventError(ce);
          obj.SetHandlerError(ce);
        }
      }
    }

    /// <summary>
    /// OnError is invoked directly on the current thread, not through InvokeThrough, and Charset is
    /// left unset on these args.
    /// </summary>
    private void ReportEventError(EngineException ce) {
      if (OnError != null) {
        RSAErrorEventArgs errorArgs = new RSAErrorEventArgs();
        errorArgs._ErrorCode = ce.GetCode();
        errorArgs._Description = ce.GetDescription();
        OnError(this, errorArgs);
      }
    }

    private SynchronizationContext invoker;
    [DefaultValue(null), Browsable(true), Description("If set to a valid Control, all event calls are synchronized through it.")]
    public SynchronizationContext InvokeThrough { get { return invoker; } set { invoker = value; } }

    /// <summary>
    /// Blocks while holding syncObj, the same object given to the engine at construction.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs)
    {
      lock (syncObj) {
        System.Boolean finished = false;
        Exception handlerError = null;

        invoker.Post(delegate(object obj) {
          try {
            onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
          } catch (Exception ex) {
            handlerError = ex.InnerException ?? ex;
          } finally {
            // finished is set in finally, so the wait ends even when the handler throws. That
            // exception is kept and rethrown on this thread, where the caller's catch block sees it.
            finished = true;
          }
        }, null);

        while (!finished) {
          // The calling thread holds syncObj and polls in 10 ms steps until the posted delegate
          // sets finished, so an event raised through InvokeThrough is still delivered
          // synchronously and the engine does not go on until the handler has returned. If the
          // context never runs the posted delegate, this loop does not return.
          XmlEncryption.ThreadWaiter.Wait(syncObj, 10);
        }
        if (handlerError != null) throw handlerError;
      }
  
    }

    //runtime properties

    /// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot { get { return ((CharsetProvider)obj).GetSyncRoot(); } set { obj.SetSyncRoot(value); } }

    /// <summary>The certificate used for signing and decryption.</summary>
    /// <remarks>
    /// The certificate to use when signing or decrypting.
    /// The certificate must contain a private key.
    /// </remarks>
    [Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
    [Description("The certificate used for signing and decryption.")]
    [Browsable(true)]
    [Category("RSA")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public Certificate Certificate { get { try { CertificateHandle retval = obj.PrivateKeyCertificate(); return retval != null ? new Certificate(retval) : null; } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } set { try { obj.PrivateKeyCertificate(value != null ? value.Unwrap() : null); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } }
    /// <summary>
    /// The designer serializes the certificate only when one is set. Each check builds a new
    /// wrapper through the getter.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeCertificate() { return Certificate != null; }

    /// <summary>The hash algorithm used for signing and signature verification.</summary>
    /// <remarks>
    ///Specifies the hash algorithm used to generate a message digest before signing.
    ///</remarks>
    [Description("The hash algorithm used for signing and signature verification.")]
    [Category("RSA")]
    [DefaultValue(RSAHashAlgorithms.rhaSHA256)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    public RSAHashAlgorithms HashAlgorithm { get { try { return (RSAHashAlgorithms)obj.GetHashAlgorithm(); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } set { try { obj.SetHashAlgorithm((int) value); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } }

    /// <summary>The hash signature.</summary>
    /// <remarks>
    /// The hash signature that was created by Sign. If
    /// specified before a call to VerifySignature, it is the signature that is verified.
    /// </remarks>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("RSA")]
    [Description("The hash signature.")]
    public byte[] HashSignatureB { get { try { return obj.GetHashSignature(); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } set { try { obj.SetHashSignature((value == null) ? null : (byte[]) value.Clone()); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } }

    /// <summary>The hash signature.</summary>
    /// <remarks>
    /// The hash signature that was created by Sign. If
    /// specified before a call to VerifySignature, it is the signature that is verified.
    /// </remarks>
    [DefaultValue("")]
    [Browsable(true)]
    [Description("The hash signature.")]
    [Category("RSA")]
    public string HashSignature { get { try { return StringCodec.Decode(obj.GetHashSignature(), ((CharsetProvider)obj).GetCharset()); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } set { try { obj.SetHashSignature(StringCodec.Encode(value, ((CharsetProvider)obj).GetCharset())); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } }
    /// <summary>
    /// Only value[offset .. offset+length) is stored.
    /// </summary>
    public void SetHashSignature(byte[] value, int offset, int length) {
      try { obj.SetHashSignature(ByteArrayHelper.Slice(value, offset, length)); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); }
    }

    /// <summary>The hash value of the data.</summary>
    /// <remarks>
    ///Represents the hash of the input data.
    ///</remarks>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("RSA")]
    [Description("The hash value of the data.")]
    public byte[] HashValueB { get { try { return obj.GetHashValue(); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } set { try { obj.SetHashValue((value == null) ? null : (byte[]) value.Clone()); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } }

    /// <summary>The hash value of the data.</summary>
    /// <remarks>
    ///Represents the hash of the input data.
    ///</remarks>
    [DefaultValue("")]
    [Browsable(true)]
    [Description("The hash value of the data.")]
    [Category("RSA")]
    public string HashValue { get { try { return StringCodec.Decode(obj.GetHashValue(), ((CharsetProvider)obj).GetCharset()); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } set { try { obj.SetHashValue(StringCodec.Encode(value, ((CharsetProvider)obj).GetCharset())); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } }
    /// <summary>
    /// Only value[offset .. offset+length) is stored as the hash.
    /// </summary>
    public void SetHashValue(byte[] value, int offset, int length) {
      try { obj.SetHashValue(ByteArrayHelper.Slice(value, offset, length)); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); }
    }

    /// <summary>The file to process.</summary>
    /// <remarks>
    /// The file to process. Both absolute and relative paths are supported.
    /// Either InputMessage or InputFile can be specified before an operation.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    [Category("RSA")]
    [Description("The file to process.")]
    public string InputFile { get { try { return obj.InputFileName(); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } set { try { obj.InputFileName(value); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } }

    /// <summary>The message to process.</summary>
    /// <remarks>
    ///The message or data that needs to be encrypted, decrypted, signed, or verified.
    ///Either InputMessage or InputFile can be specified before an operation.
    ///</remarks>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("RSA")]
    [Description("The message to process.")]
    public byte[] InputMessageB { get { try { return obj.GetInputData(); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } set { try { obj.SetInputData((value == null) ? null : (byte[]) value.Clone()); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } }

    /// <summary>The message to process.</summary>
    /// <remarks>
    ///The message or data that needs to be encrypted, decrypted, signed, or verified.
    ///Either InputMessage or InputFile can be specified before an operation.
    ///</remarks>
    [DefaultValue("")]
    [Browsable(true)]
    [Description("The message to process.")]
    [Category("RSA")]
    public string InputMessage { get { try { return StringCodec.Decode(obj.GetInputData(), ((CharsetProvider)obj).GetCharset()); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } set { try { obj.SetInputData(StringCodec.Encode(value, ((CharsetProvider)obj).GetCharset())); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } }
    /// <summary>
    /// Only value[offset .. offset+length) becomes the input, e.g. offset 2 and length 3 take bytes
    /// 2, 3 and 4.
    /// </summary>
    public void SetInputMessage(byte[] value, int offset, int length) {
      try { obj.SetInputData(ByteArrayHelper.Slice(value, offset, length)); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); }
    }

    /// <summary>The RSA key.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [Category("RSA")]
    [Description("The RSA key.")]
    public RSAKey Key { get { try { RsaKeyParams retval = obj.KeyParams(); return retval != null ? new RSAKey(retval) : null; } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } set { try { obj.KeyParams(value != null ? value.Unwrap() : null); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeKey() { return Key != null; }

    /// <summary>The output file when encrypting or decrypting.</summary>
    /// <remarks>
    /// If specified, the output data will be sent to the specified file.
    /// Both absolute and relative paths are supported.
    /// If the property is empty, output is sent to the OutputMessage or OutputMessageB properties.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    [Category("RSA")]
    [Description("The output file when encrypting or decrypting.")]
    public string OutputFile { get { try { return obj.OutputFileName(); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } set { try { obj.OutputFileName(value); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } }

    /// <summary>The output message after processing.</summary>
    /// <remarks>
    ///If OutputFile is empty, this read-only property contains the data that
    ///was generated by the last operation.
    ///</remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [ReadOnly(true)]
    [Category("RSA")]
    [Description("The output message after processing.")]
    public byte[] OutputMessageB { get { try { return obj.OutputData(); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } }

    /// <summary>The output message after processing.</summary>
    /// <remarks>
    ///If OutputFile is empty, this read-only property contains the data that
    ///was generated by the last operation.
    ///</remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [DefaultValue("")]
    [Description("The output message after processing.")]
    [Category("RSA")]
    public string OutputMessage { get { try { return StringCodec.Decode(obj.OutputData(), ((CharsetProvider)obj).GetCharset()); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } }

    /// <summary>Indicates whether or not the component should overwrite files.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(false)]
    [Category("RSA")]
    [Description("Indicates whether or not the component should overwrite files.")]
    public bool Overwrite { get { try { return obj.OverwriteOutput(); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } set { try { obj.OverwriteOutput(value); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } }

    /// <summary>The certificate used for encryption.</summary>
    /// <remarks>
    /// This property is used to specify an X.509 certificate containing a RSA public
    /// key that will be used in encryption.
    /// </remarks>
    [Browsable(true)]
    [Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("RSA")]
    [Description("The certificate used for encryption.")]
    public Certificate RecipientCert { get { try { CertificateHandle retval = obj.RecipientCertificate(); return retval != null ? new Certificate(retval) : null; } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } set { try { obj.RecipientCertificate(value != null ? value.Unwrap() : null); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeRecipientCert() { return RecipientCert != null; }

    /// <summary>The recipient's public key used when encrypting.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [Category("RSA")]
    [Description("The recipient's public key used when encrypting.")]
    public RSAKey RecipientKey { get { try { RsaKeyParams retval = obj.RecipientKeyParams(); return retval != null ? new RSAKey(retval) : null; } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } set { try { obj.RecipientKeyParams(value != null ? value.Unwrap() : null); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeRecipientKey() { return RecipientKey != null; }

    /// <summary>The certificate used for signature verification.</summary>
    /// <remarks>
    /// This property is used to specify a X.509 certificate containing
    /// a RSA public key that will be used in signature verification.
    /// </remarks>
    [Browsable(true)]
    [Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("RSA")]
    [Description("The certificate used for signature verification.")]
    public Certificate SignerCert { get { try { CertificateHandle retval = obj.SignerCertificate(); return retval != null ? new Certificate(retval) : null; } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } set { try { obj.SignerCertificate(value != null ? value.Unwrap() : null); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSignerCert() { return SignerCert != null; }

    /// <summary>The public key used to verify the signature.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [Category("RSA")]
    [Description("The public key used to verify the signature.")]
    public RSAKey SignerKey { get { try { RsaKeyParams retval = obj.SignerKeyParams(); return retval != null ? new RSAKey(retval) : null; } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } set { try { obj.SignerKeyParams(value != null ? value.Unwrap() : null); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSignerKey() { return SignerKey != null; }

    /// <summary>Whether input or output is hex encoded.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(false)]
    [Category("RSA")]
    [Description("Whether input or output is hex encoded.")]
    public bool UseHex { get { try { return obj.EncodeOutput(); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } set { try { obj.EncodeOutput(value); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } }

    /// <summary>Whether to use Optimal Asymmetric Encryption Padding (OAEP).</summary>
    /// <remarks>
    /// Whether or not to use Optimal Asymmetric Encryption Padding (OAEP).
    /// OAEP is an alternative padding scheme for RSA encryption.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(false)]
    [Category("RSA")]
    [Description("Whether to use Optimal Asymmetric Encryption Padding (OAEP).")]
    public bool UseOAEP { get { try { return obj.GetUseOaep(); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } set { try { obj.SetUseOaep(value); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } }

    /// <summary>Whether to use RSA-PSS during signing and verification.</summary>
    /// <remarks>
    /// Whether or not to use Probabilistic Signature Scheme (PSS) during signing and verifying.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(false)]
    [Category("RSA")]
    [Description("Whether to use RSA-PSS during signing and verification.")]
    public bool UsePSS { get { try { return obj.GetUsePss(); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } set { try { obj.SetUsePss(value); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); } } }


    /// <summary>
    ///   Sets or retrieves a configuration setting.
    /// </summary>
    public string Config(string configurationString) {
      // These keys are answered before RTKCheck, so they work without a valid runtime key. A null
      // string passes the == tests and then throws at StartsWith.
      if (configurationString == "NodeID") return NodeIdProvider.GetNodeId();
      else if (configurationString == "BuildInfo") return "24.0.9149";
      else if (configurationString == "MajorVersion") return "24";
      else if (configurationString == "LicenseInfo") return LicenseHelper.GetLicenseInfo(17, typeof(RSA), rtk, "");
      else if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
        // Returns "" and does not forward the setting to the engine.
        LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
        return "";
      }

      // The FIPS license is checked only when a value is being set, meaning '=' appears after the
      // first character. A plain query of UseFIPSCompliantAPI skips it.
      if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
        LicenseHelper.CheckFipsLicense(rtk);
      }
      // Every other setting goes through the runtime key check before reaching the engine.
      RTKCheck();
      try { return obj.Config(configurationString); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); }
    }


    /// <summary>
    ///   Generates an RSA keypair.
    /// </summary>
    /// <remarks>
    ///   Generates an RSA keypair, which is immediately usable for encryption, decryption, signing, and verification.
    /// </remarks>
    public void CreateKey() {
      RTKCheck();
      try { obj.GenerateKey(); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); }
    }

    /// <summary>
    ///   Decrypts input and saves the result to OutputMessageB or OutputFile.
    /// </summary>
    /// <remarks>
    ///   Causes the component to decrypt the input in InputMessageB or InputFile, and store the result in OutputMessageB or OutputFile.
    /// </remarks>
    public void Decrypt() {
      RTKCheck();
      try { obj.Decrypt(); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); }
    }

    /// <summary>
    ///   Encrypts input and saves the result to OutputMessageB or OutputFile.
    /// </summary>
    /// <remarks>
    ///   Causes the component to encrypt the input in InputMessageB or InputFile, and store the result in OutputMessageB or OutputFile.
    /// </remarks>
    public void Encrypt() {
      RTKCheck();
      try { obj.Encrypt(); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); }
    }

    /// <summary>
    ///   Resets the state of the RSA.
    /// </summary>
    /// <remarks>
    ///   Resets any internal state, allowing the component to be reused for a new operation.
    /// </remarks>
    public void Reset() {
      RTKCheck();
      try { obj.Reset(); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); }
    }

    /// <summary>
    ///   Uses the provided stream as an input source.
    /// </summary>
    /// <remarks>
    ///   Uses the provided Stream as an input source.  InputFile and InputMessageB will be ignored.
    /// </remarks>
    public void SetInputStream(System.IO.Stream inputStream) {
      RTKCheck();
      // The stream is handed to the engine as a StreamAdapter.
      try { obj.SetInputStream(inputStream == null ? null : new StreamAdapter(inputStream)); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); }
    }

    /// <summary>
    ///   Sets the stream to be used in encryption and decryption.
    /// </summary>
    /// <remarks>
    ///   Sets the Stream object to be used when encrypting or decrypting the given data.
    ///   OutputFile will be ignored if this method is called.
    /// </remarks>
    public void SetOutputStream(System.IO.Stream outputStream) {
      RTKCheck();
      try { obj.SetOutputStream(outputStream == null ? null : new StreamAdapter(outputStream)); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); }
    }

    /// <summary>
    ///   Signs the input.
    /// </summary>
    /// <remarks>
    ///   Causes the component to sign the provided data in InputMessage or InputFile.
    /// </remarks>
    public void Sign() {
      RTKCheck();
      try { obj.ComputeSignature(); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); }
    }

    /// <summary>
    ///   Verifies the signature of input.
    /// </summary>
    /// <remarks>
    ///   Causes the component to verify the signature of the data in InputMessageB or InputFile using the value in HashSignatureB.
    /// </remarks>
    public bool VerifySignature() {
      RTKCheck();
      try { return obj.VerifySignature(); } catch(EngineException ex) { throw new IPWorksEncryptException(ex, "RSA"); }
    }
  }

  /// <summary>
  /// At runtime, a saved key from the context is used and pushed into the instance. Otherwise a
  /// derived key is saved into the context, which applies at design time or when no key is saved.
  /// </summary>
  internal sealed class RSAExtraValues : LicenseProvider {
    public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      XmlEncryption.EmbeddedLicense ipworksencrypt_license = null;

      // A null context yields no license.
      if (context == null) return null;
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string rtk = null;
        try {
          rtk = context.GetSavedLicenseKey(type, null);
        } catch (System.Exception) {}

        if (rtk != null) {
          // A terminating zero byte is appended, and the bytes use the system default encoding.
          ipworksencrypt_license = new XmlEncryption.EmbeddedLicense((System.Text.Encoding.Default.GetBytes(rtk + "\0")));
          ((RSA)instance).RuntimeLicense = rtk;
        }

        if (ipworksencrypt_license != null) return ipworksencrypt_license;
      }

      if (ipworksencrypt_license == null) {
        string key = null;
        int __ri = 0;
        try {
          key = LicenseHelper.GetRuntimeKey(17, type, ref __ri);
        } catch (System.Exception) {}

        if (key != null) context.SetSavedLicenseKey(type, key);
      }

      // When context is not null, this always returns a license object, even when no key was
      // found.
      return new XmlEncryption.EmbeddedLicense(null);
    }
  }

#if SALSA20_EVENTARGS_COPY // copies of the Salsa20 EventArgs built from Salsa20.cs
  /// <summary>Provides data for the OnError event of the Salsa20 class.</summary>
  public class Salsa20ErrorEventArgs : System.EventArgs {
    /// <summary>A code indicating a reason for the error.</summary>
    public int ErrorCode {
      get { return _ErrorCode; }
    }

    /// <summary>A description of the error.</summary>
    public string Description {
      get { return _Description; }
    }

    /// <summary>
    /// Set by the raiser. It stays null unless assigned.
    /// </summary>
    internal string Charset = null;

    internal int _ErrorCode = 0;
    internal string _Description = null;
  }

  /// <summary>Provides data for the OnProgress event of the Salsa20 class.</summary>
  public class Salsa20ProgressEventArgs : System.EventArgs {
    /// <summary>Tells how much data has been written or read so far.</summary>
    public long BytesProcessed {
      get { return _BytesProcessed; }
    }

    /// <summary>
    ///Tells what percentage of the data (currently being written or read) has been written or read so far.
    ///</summary>
    public int PercentProcessed {
      get { return _PercentProcessed; }
    }

    internal string Charset = null;

    internal long _BytesProcessed = 0;
    internal int _PercentProcessed = 0;
  }
#endif
}
