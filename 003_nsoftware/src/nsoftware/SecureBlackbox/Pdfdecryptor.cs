/*
 * Exposes PDF decryption as a designer-friendly component that forwards each property and method
 * to one inner object (obj) and rethrows that object's sbx220w.zi errors as
 * SecureBlackboxPdfdecryptorException. The inner object receives this component and syncObj at
 * construction, and calls back through the public Fire* methods; each of these raises the matching
 * event, optionally marshalled onto the InvokeThrough control's thread. A license check runs once
 * in the constructor, and EnsureRuntimeLicense repeats it at most once before Config, Decrypt or
 * DoAction if the constructor did not already pass it. Properties such as InputFile, Password and
 * OutputFile are expected to be set before Decrypt is called.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using sbx220w;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
  [DefaultEvent("OnNotification")]
  [LicenseProvider(typeof(PdfdecryptorExtraValues))]
  public class Pdfdecryptor : Component, IDisposable, sbx220w.QKE, sbx220w.za {
    /// <summary>
    /// Key passed to LicenseManager.LockContext and UnlockContext, so only this class can unlock
    /// the context it swaps in during construction.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// GetHttpContext returns this when it is set and otherwise falls back to GetHttpContextBase.
    /// </summary>
    private static object httpCtx = null;

    /// <summary>
    /// Inner object that holds all state behind the public properties and receives every operation
    /// call.
    /// </summary>
    private sbx220w.QKb obj;
    /// <summary>
    /// Shared with obj at construction and held by Dispatch while it waits for a marshalled handler
    /// to finish.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Runtime license key, null until given to the constructor, assigned through RuntimeLicense,
    /// or derived in the RuntimeLicense getter.
    /// </summary>
    private string rtk;
    private License license;
    private Control invoker;
    /// <summary>
    /// Once true, EnsureRuntimeLicense skips its check, so the check runs at most once per instance
    /// after construction.
    /// </summary>
    private bool rtk_pass = false;

    public delegate void OnDocumentLoadedHandler(object sender, PdfdecryptorDocumentLoadedEventArgs e);
    public delegate void OnEncryptedHandler(object sender, PdfdecryptorEncryptedEventArgs e);
    public delegate void OnErrorHandler(object sender, PdfdecryptorErrorEventArgs e);
    public delegate void OnExternalDecryptHandler(object sender, PdfdecryptorExternalDecryptEventArgs e);
    public delegate void OnNotificationHandler(object sender, PdfdecryptorNotificationEventArgs e);
    public delegate void OnSupercoreInterceptHandler(object sender, PdfdecryptorSupercoreInterceptEventArgs e);

    /// <summary>
    /// Always returns null, so GetHttpContext yields null whenever httpCtx is unset.
    /// </summary>
    private static object GetHttpContextBase() {
      return null;
    }

    /// <summary>
    /// Any exception is swallowed and reported as null, which steers the constructor away from the
    /// context-swapping license branch.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }

    /// <summary>
    /// Chains to the two-argument constructor with no container and no key.
    /// </summary>
    public Pdfdecryptor() : this((IContainer)null, (string)null) {
    }

    /// <summary>
    /// Chains with a caller-supplied runtime key and no container.
    /// </summary>
    public Pdfdecryptor(string rtk) : this((IContainer)null, rtk) {
    }

    /// <summary>
    /// Chains with a container so the designer can own and dispose the component.
    /// </summary>
    public Pdfdecryptor(IContainer container) : this(container, (string)null) {
    }

    /// <summary>
    /// Registers with the container first, then builds and resets the inner object, then picks the
    /// first matching of four license branches.
    /// </summary>
    public Pdfdecryptor(IContainer container, string rtk) {
      if (container != null) {
        container.Add(this);
      }
      sbx220w.c.L();
      try {
        syncObj = new object();
        obj = new sbx220w.QKb(this, syncObj);
        // These calls match the FIPSMode, InputFile, OutputFile and Password setters, so they
        // start as false and empty strings; an inner error here is ignored so the license check
        // still runs.
        obj.d(false);
        obj.Y("");
        obj.W("");
        obj.Q("");
      } catch (sbx220w.zi) {
      }

      // Branch order matters: the Qyy.H() check wins over an explicit key, which wins over the
      // web-context path, with plain validation as the fallback.
      if (sbx220w.Qyy.H()) {
        rtk_pass = true;
      } else if (rtk != null) {
        // Storing the key lets the RuntimeLicense getter return it later without deriving a new
        // one.
        this.rtk = rtk;
        sbx220w.f.L(794, typeof(Pdfdecryptor), rtk);
        rtk_pass = true;
        sbx220w.c.A(rtk);
      } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // LicenseManager.CurrentContext is process-wide, so the swap is done under a lock on the
        // LicenseManager type and undone in finally for other components.
        lock (typeof(LicenseManager)) {
          LicenseContext savedContext = LicenseManager.CurrentContext;
          try {
            try {
              LicenseManager.CurrentContext = new sbx220w.O();
              LicenseManager.LockContext(licenseManagerLock);
              // Failures in this branch are swallowed, leaving license null and rtk_pass false, so
              // EnsureRuntimeLicense will check again later.
              LicenseManager.Validate(typeof(Pdfdecryptor), this);
            } catch (Exception) {
            }
          } finally {
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = savedContext;
          }
        }
      } else {
        // Here a failed validation throws out of the constructor; the returned License is kept so
        // MyDispose can release it.
        license = LicenseManager.Validate(typeof(Pdfdecryptor), this);
      }
    }

    /// <summary>
    /// Releases the license first and clears it, so a repeated call skips that step; then disposes
    /// the inner object.
    /// </summary>
    private void MyDispose() {
      if (license != null) {
        license.Dispose();
        license = null;
      }
      if (obj != null) {
        obj.Dispose();
      }
    }

    /// <summary>
    /// The finally block makes sure base disposal still runs if releasing the license or inner
    /// object throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
      } finally {
        base.Dispose(disposing);
      }
    }

    /// <summary>
    /// Runs the check with whatever rtk holds, possibly null, and then marks it passed so later
    /// operations skip it.
    /// </summary>
    private void EnsureRuntimeLicense() {
      if (!rtk_pass) {
        sbx220w.f.L(794, typeof(Pdfdecryptor), rtk);
        rtk_pass = true;
      }
    }

    [Category("PDFDecryptor")]
    [DefaultValue("")]
    [Browsable(false)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      // Returns a cached non-empty key directly; otherwise tries to derive one, ignoring the
      // status value and any exception, and never returns null.
      get {
        if (rtk != null && rtk.Length > 0) {
          return rtk;
        }
        try {
          int status = 0;
          rtk = sbx220w.f.S(794, typeof(Pdfdecryptor), ref status);
        } catch (Exception) {
        }
        // Only a non-empty derived key is passed on to c.A; an empty result leaves that state
        // untouched.
        if (!string.IsNullOrEmpty(rtk)) {
          sbx220w.c.A(rtk);
        }
        return rtk == null ? "" : rtk;
      }
      // The value "-" clears the key and passes an empty string on; null or empty values are
      // ignored and keep the current key.
      set {
        if (value == "-") {
          rtk = null;
          sbx220w.c.A("");
        } else if (value != null && value.Length > 0) {
          rtk = value;
          sbx220w.c.A(rtk);
        }
      }
    }

    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("SecureBlackbox 2022 - www.components-vendor.example")]
    [Editor(typeof(AboutPdfdecryptorTypeEditor), typeof(UITypeEditor))]
    [ParenthesizePropertyName(true)]
    public string About {
      get {
        // Fixed text; the empty setter lets the designer show the property without being able to
        // change it.
        return "SecureBlackbox 2022 [Build 8874]";
      }
      set {
      }
    }

    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;

    [Description("This event is fired when the document has been loaded into memory.")]
    public event OnDocumentLoadedHandler OnDocumentLoaded;

    [Description("Notifies the application that the document is encrypted and provides recipient certificate details if asymmetric encryption was used to encrypt the document.")]
    public event OnEncryptedHandler OnEncrypted;

    [Description("Information about errors during signing/validation.")]
    public event OnErrorHandler OnError;

    [Description("Handles remote or external decryption.")]
    public event OnExternalDecryptHandler OnExternalDecrypt;

    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;

    [DefaultValue((string)null)]
    [Browsable(true)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public Control InvokeThrough {
      get {
        return invoker;
      }
      // Stored only; Dispatch reads it on every event to decide whether to marshal.
      set {
        invoker = value;
      }
    }

    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public object SyncRoot {
      // The value is held by the inner object, so setting it does not replace the syncObj field
      // that Dispatch locks.
      get {
        return ((sbx220w.zp)obj).O();
      }
      set {
        obj.a(value);
      }
    }

    /// <summary>
    /// When InvokeThrough is set and the caller is on another thread, the handler runs via
    /// BeginInvoke with arguments this and args while this thread loops under syncObj until it
    /// completes; EndInvoke then rethrows any handler exception to the calling Fire* method.
    /// Otherwise the handler runs directly on the current thread.
    /// </summary>
    private void Dispatch(Delegate handler, object args, Action invokeDirectly) {
      if (invoker != null && invoker.InvokeRequired) {
        lock (syncObj) {
          IAsyncResult result = invoker.BeginInvoke(handler, new object[] { this, args });
          while (!result.IsCompleted) {
            sbx220w.zz.H(syncObj, 10);
          }
          invoker.EndInvoke(result);
        }
      } else {
        invokeDirectly();
      }
    }

    /// <summary>
    /// Wraps the handler exception with code -1 and a fixed prefix; for example, eventName
    /// "Notification" with message "boom" gives "An unhandled error occurred in the Notification
    /// event handler: boom". OnError is raised directly rather than through Dispatch, and the
    /// wrapped error always goes to the inner object.
    /// </summary>
    private void ReportHandlerError(Exception ex, string eventName, bool notifyErrorHandler) {
      sbx220w.zi error = new sbx220w.zi(ex, -1, "An unhandled error occurred in the " + eventName + " event handler: " + ex.Message);
      OnErrorHandler errorHandler = OnError;
      if (notifyErrorHandler && errorHandler != null) {
        PdfdecryptorErrorEventArgs errorArgs = new PdfdecryptorErrorEventArgs();
        errorArgs._ErrorCode = error.p();
        errorArgs._Description = error.W();
        errorHandler(this, errorArgs);
      }
      ((sbx220w.zp)obj).f(error);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
      // Copying the event to a local keeps the null check and the call consistent if a subscriber
      // detaches meanwhile.
      OnSupercoreInterceptHandler handler = OnSupercoreIntercept;
      if (handler == null) {
        return;
      }
      PdfdecryptorSupercoreInterceptEventArgs args = new PdfdecryptorSupercoreInterceptEventArgs();
      // Every Fire* method sets Charset on its args from the same inner-object call before
      // dispatching.
      args.Charset = obj.IP();
      args._opId = opId;
      args._id = id;
      args._obj = sbbObj;
      try {
        Dispatch(handler, args, () => handler(this, args));
      } catch (Exception ex) {
        ReportHandlerError(ex, "SupercoreIntercept", true);
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDocumentLoaded(bool[] cancel) {
      OnDocumentLoadedHandler handler = OnDocumentLoaded;
      if (handler == null) {
        return;
      }
      PdfdecryptorDocumentLoadedEventArgs args = new PdfdecryptorDocumentLoadedEventArgs();
      args.Charset = obj.IP();
      args._Cancel = cancel[0];
      try {
        Dispatch(handler, args, () => handler(this, args));
      } catch (Exception ex) {
        ReportHandlerError(ex, "DocumentLoaded", true);
      }
      // Copied back even when the handler threw, so any change made before the exception still
      // takes effect.
      cancel[0] = args._Cancel;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEncrypted(bool certUsed, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool needCredential, bool[] skipThis) {
      OnEncryptedHandler handler = OnEncrypted;
      if (handler == null) {
        return;
      }
      PdfdecryptorEncryptedEventArgs args = new PdfdecryptorEncryptedEventArgs();
      args.Charset = obj.IP();
      args._CertUsed = certUsed;
      args._IssuerRDN = issuerRDN;
      args._SerialNumber = serialNumber;
      args._SubjectKeyID = subjectKeyID;
      args._NeedCredential = needCredential;
      args._SkipThis = skipThis[0];
      try {
        Dispatch(handler, args, () => handler(this, args));
      } catch (Exception ex) {
        ReportHandlerError(ex, "Encrypted", true);
      }
      // Whatever the handler left in SkipThis, or the original value if it made no change, is
      // returned to the caller.
      skipThis[0] = args._SkipThis;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      OnErrorHandler handler = OnError;
      if (handler == null) {
        return;
      }
      PdfdecryptorErrorEventArgs args = new PdfdecryptorErrorEventArgs();
      args.Charset = obj.IP();
      args._ErrorCode = errorCode;
      args._Description = description;
      try {
        Dispatch(handler, args, () => handler(this, args));
      } catch (Exception ex) {
        ReportHandlerError(ex, "Error", false);
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalDecrypt(string operationId, string algorithm, string pars, string encryptedData, string[] data) {
      OnExternalDecryptHandler handler = OnExternalDecrypt;
      if (handler == null) {
        return;
      }
      PdfdecryptorExternalDecryptEventArgs args = new PdfdecryptorExternalDecryptEventArgs();
      args.Charset = obj.IP();
      args._OperationId = operationId;
      args._Algorithm = algorithm;
      args._Pars = pars;
      args._EncryptedData = encryptedData;
      args._Data = data[0];
      try {
        Dispatch(handler, args, () => handler(this, args));
      } catch (Exception ex) {
        ReportHandlerError(ex, "ExternalDecrypt", true);
      }
      // The inner object reads the handler's output from data[0] once this method returns.
      data[0] = args._Data;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
      OnNotificationHandler handler = OnNotification;
      if (handler == null) {
        return;
      }
      PdfdecryptorNotificationEventArgs args = new PdfdecryptorNotificationEventArgs();
      args.Charset = obj.IP();
      args._EventID = eventID;
      args._EventParam = eventParam;
      try {
        Dispatch(handler, args, () => handler(this, args));
      } catch (Exception ex) {
        ReportHandlerError(ex, "Notification", true);
      }
    }

    [Browsable(false)]
    [Category("PDFDecryptor")]
    [Description("A decryption certificate.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Certificate DecryptionCertificate {
      // Each read builds a new Certificate wrapper around the inner certificate, and a null inner
      // value stays null.
      get {
        try {
          sbx220w.Qnc certificate = obj.W();
          return certificate != null ? new Certificate(certificate) : null;
        } catch (sbx220w.zi ex) {
          throw new SecureBlackboxPdfdecryptorException(ex);
        }
      }
      set {
        try {
          // Unwrap hands the inner certificate object to the inner component; null clears the
          // setting.
          obj.f(value != null ? value.Unwrap() : null);
        } catch (sbx220w.zi ex) {
          throw new SecureBlackboxPdfdecryptorException(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeDecryptionCertificate() {
      return DecryptionCertificate != null;
    }

    [Browsable(false)]
    [Description("Contains information of the document properties.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("PDFDecryptor")]
    [ReadOnly(true)]
    public PDFDocumentInfo DocumentInfo {
      // Each read wraps the inner document info in a new PDFDocumentInfo object.
      get {
        try {
          sbx220w.QKG info = obj.iV();
          return info != null ? new PDFDocumentInfo(info) : null;
        } catch (sbx220w.zi ex) {
          throw new SecureBlackboxPdfdecryptorException(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeDocumentInfo() {
      return false;
    }

    [Description("Provides access to external signing and DC parameters.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("PDFDecryptor")]
    [ReadOnly(true)]
    public ExternalCrypto ExternalCrypto {
      // Marked for content serialization, but ShouldSerializeExternalCrypto returning false keeps
      // the designer from emitting it.
      get {
        try {
          sbx220w.QOQ crypto = obj.H();
          return crypto != null ? new ExternalCrypto(crypto) : null;
        } catch (sbx220w.zi ex) {
          throw new SecureBlackboxPdfdecryptorException(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeExternalCrypto() {
      return false;
    }

    [Browsable(true)]
    [Category("PDFDecryptor")]
    [Description("Reserved.")]
    [DefaultValue(false)]
    public bool FIPSMode {
      get {
        try {
          return obj.d();
        } catch (sbx220w.zi ex) {
          throw new SecureBlackboxPdfdecryptorException(ex);
        }
      }
      set {
        try {
          obj.d(value);
        } catch (sbx220w.zi ex) {
          throw new SecureBlackboxPdfdecryptorException(ex);
        }
      }
    }

    [Category("PDFDecryptor")]
    [Description("Use this property to pass the input to component in the byte array form.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public byte[] InputBytes {
      get {
        try {
          // Returns what the inner object returns; the clone in the setter only protects the inner
          // copy from later caller changes.
          return ((sbx220w.QKO)obj).E();
        } catch (sbx220w.zi ex) {
          throw new SecureBlackboxPdfdecryptorException(ex);
        }
      }
      set {
        try {
          // Cloning on assignment means changes to the caller's array after assignment do not
          // reach the inner object.
          obj.f(value != null ? (byte[])value.Clone() : null);
        } catch (sbx220w.zi ex) {
          throw new SecureBlackboxPdfdecryptorException(ex);
        }
      }
    }

    [Browsable(true)]
    [DefaultValue("")]
    [Description("The PDF file to be decrypted.")]
    [Category("PDFDecryptor")]
    public string InputFile {
      get {
        try {
          // InputFile, InputStream and InputBytes are separate inner settings, each with its own
          // getter and setter.
          return obj.a();
        } catch (sbx220w.zi ex) {
          throw new SecureBlackboxPdfdecryptorException(ex);
        }
      }
      set {
        try {
          obj.Y(value);
        } catch (sbx220w.zi ex) {
          throw new SecureBlackboxPdfdecryptorException(ex);
        }
      }
    }

    [DefaultValue((object)null)]
    [Browsable(false)]
    [Description("A stream containing the PDF document.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("PDFDecryptor")]
    public System.IO.Stream InputStream {
      get {
        try {
          return obj.x();
        } catch (sbx220w.zi ex) {
          throw new SecureBlackboxPdfdecryptorException(ex);
        }
      }
      set {
        try {
          // The stream object is passed as is, not copied.
          obj.p(value);
        } catch (sbx220w.zi ex) {
          throw new SecureBlackboxPdfdecryptorException(ex);
        }
      }
    }

    [Category("PDFDecryptor")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Use this property to read the output the component object has produced.")]
    [Browsable(false)]
    [ReadOnly(true)]
    public byte[] OutputBytes {
      get {
        try {
          // Read-only; there is no setter, so output bytes can only come from the inner object.
          return obj.iP();
        } catch (sbx220w.zi ex) {
          throw new SecureBlackboxPdfdecryptorException(ex);
        }
      }
    }

    [DefaultValue("")]
    [Description("The file to save the decrypted document to.")]
    [Category("PDFDecryptor")]
    [Browsable(true)]
    public string OutputFile {
      get {
        try {
          return obj.@if();
        } catch (sbx220w.zi ex) {
          throw new SecureBlackboxPdfdecryptorException(ex);
        }
      }
      set {
        try {
          // Set to an empty string by the constructor, so the designer default of "" matches a new
          // instance.
          obj.W(value);
        } catch (sbx220w.zi ex) {
          throw new SecureBlackboxPdfdecryptorException(ex);
        }
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue((object)null)]
    [Description("The stream to write the decrypted document to.")]
    [Category("PDFDecryptor")]
    [Browsable(false)]
    public System.IO.Stream OutputStream {
      get {
        try {
          return obj.ii();
        } catch (sbx220w.zi ex) {
          throw new SecureBlackboxPdfdecryptorException(ex);
        }
      }
      set {
        try {
          // The stream is handed over as is, without being copied.
          obj.d(value);
        } catch (sbx220w.zi ex) {
          throw new SecureBlackboxPdfdecryptorException(ex);
        }
      }
    }

    [Description("The decryption password.")]
    [DefaultValue("")]
    [Category("PDFDecryptor")]
    [Browsable(true)]
    public string Password {
      get {
        try {
          return obj.l();
        } catch (sbx220w.zi ex) {
          throw new SecureBlackboxPdfdecryptorException(ex);
        }
      }
      set {
        try {
          // Starts as an empty string because the constructor calls this same setter method with
          // "".
          obj.Q(value);
        } catch (sbx220w.zi ex) {
          throw new SecureBlackboxPdfdecryptorException(ex);
        }
      }
    }

    /// <summary>
    /// Runs the license check first; "NodeID" is answered by r.A() without the inner object, and
    /// every other string is forwarded to it.
    /// </summary>
    public string Config(string configurationString) {
      EnsureRuntimeLicense();
      if (configurationString == "NodeID") {
        return sbx220w.r.A();
      }
      try {
        return ((sbx220w.zp)obj).S(configurationString);
      } catch (sbx220w.zi ex) {
        throw new SecureBlackboxPdfdecryptorException(ex);
      }
    }

    /// <summary>
    /// Runs the license check once, then hands the whole operation to the inner object, rethrowing
    /// its errors as the component exception type.
    /// </summary>
    public void Decrypt() {
      EnsureRuntimeLicense();
      try {
        obj.K();
      } catch (sbx220w.zi ex) {
        throw new SecureBlackboxPdfdecryptorException(ex);
      }
    }

    /// <summary>
    /// Forwards the action ID and parameters unchanged and returns the inner object's string
    /// result.
    /// </summary>
    public string DoAction(string actionID, string actionParams) {
      EnsureRuntimeLicense();
      try {
        return obj.kA(actionID, actionParams);
      } catch (sbx220w.zi ex) {
        throw new SecureBlackboxPdfdecryptorException(ex);
      }
    }
  }
}

#region UITypeEditor

/// <summary>
/// Named by the Editor attribute on About; it overrides nothing, so the base UITypeEditor behaviour
/// applies.
/// </summary>
public class AboutPdfdecryptorTypeEditor : System.Drawing.Design.UITypeEditor
{
 public AboutPdfdecryptorTypeEditor()
 {
 }
}

#endregion
