/*
 * Wraps an inner object of type bE as a designer-ready component for certificate, request and key
 * work, and forwards its certificate properties and its operations to that object. The constructor
 * adds the instance to an optional container and builds the inner object around a private lock. It
 * then settles licensing by one of four paths. Any method that finds rtk_pass still false runs a
 * one-time f.L call before it forwards. The public Fire methods build event-args, marshal to the
 * InvokeThrough control's thread when needed, and send handler failures to OnError and then to
 * obj.f. zi exceptions from the inner object are rethrown as the component's own exception type.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Runtime.ConstrainedExecution;
using System.Runtime.CompilerServices;
using System.Threading;
using sbx220w;

namespace nsoftware.SecureBlackbox {
  using System;

  using sbx220w;

  /// <summary>
  /// LicenseManager.Validate in the constructor uses the provider named here. OnPasswordNeeded is
  /// the event a designer opens by default.
  /// </summary>
  [LicenseProvider(typeof(nsoftware.SecureBlackbox.CertificatemanagerExtraValues))]
  [DefaultEvent("OnPasswordNeeded")]
	
  public class Certificatemanager : System.ComponentModel.Component, System.IDisposable, bm, za {
    /// <summary>
    /// Static key passed to LicenseManager.LockContext and UnlockContext. Only the holder of this
    /// same object can unlock the swapped context, and the key is shared by all instances.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// Inner object that receives the forwarded calls. It is created in the constructor and
    /// disposed in MyDispose.
    /// </summary>
    private bE obj;
    /// <summary>
    /// Lock handed to the inner object at construction. The Fire methods hold it while waiting for
    /// a marshalled handler to finish.
    /// </summary>
    private object syncObj;
    private static object httpCtx = null;
#region Properties
	
    private static object GetHttpContextBase() {
      return null;
    }
	
    /// <summary>
    /// Returns httpCtx when it is set, otherwise the base lookup. Any exception becomes null, so
    /// the constructor's context branch is skipped instead of failing.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch (Exception) {
        return null;
      }
    }
		
    // +++ events
	
    [Description("Allows to work with underlying SBB component.")] 
    public event OnSupercoreInterceptHandler OnSupercoreIntercept; 
	
    /// <summary>
    /// Raised by FireError, and also by every other Fire method when its handler throws. In that
    /// second use it is called directly on the current thread, not through InvokeThrough.
    /// </summary>
    [Description("Information about errors during certificate loading, saving or validation.")] 
    public event OnErrorHandler OnError; 
	
    /// <summary>
    /// The handler's answer travels back through the args' _SignedData field, which
    /// FireExternalSign copies into the caller's array.
    /// </summary>
    [Description("Handles remote or external signing initiated by the SignExternal method or other source.")] 
    public event OnExternalSignHandler OnExternalSign; 
	
    [Description("This event notifies the application about an underlying control flow event.")] 
    public event OnNotificationHandler OnNotification; 
	
    /// <summary>
    /// FirePasswordNeeded copies the args' _Password and _Cancel fields back into the caller's
    /// one-element arrays after the handler returns.
    /// </summary>
    [Description("This event is fired when a decryption password is needed.")] 
    public event OnPasswordNeededHandler OnPasswordNeeded; 
    // --- events
	
    // CertificateManager class constructor
    public Certificatemanager() : this((System.ComponentModel.IContainer)null, (string) null) {
    }
	
    // CertificateManager class constructor
    public Certificatemanager(string rtk) : this((System.ComponentModel.IContainer)null, rtk) {
    }
	
    // CertificateManager class constructor
    public Certificatemanager(System.ComponentModel.IContainer container) : this(container, (string) null) {
    }
	
    /// <summary>
    /// Set to true when licensing is settled, either by the first two constructor branches or by
    /// the first method call. Every public method checks it, and it is never reset to false.
    /// </summary>
    private bool rtk_pass = false;
	
    // CertificateManager class constructor
    public Certificatemanager(System.ComponentModel.IContainer container, string rtk) {
      if (container != null) {
        container.Add(this);
      }
      // Runs before the inner object exists, ahead of any licensing step.
      sbx220w.c.L();
      // A zi exception from these three steps is swallowed, and construction carries on to
      // licensing.
      try {
        // The lock must exist first because the inner object receives it. obj.d(false) is the same
        // setter FIPSMode uses, so each instance starts with FIPSMode false.
        syncObj = new object();
        obj = new sbx220w.bE(this, syncObj);
        obj.d(false);
      } catch (sbx220w.zi ) {
      }
      // The first matching branch wins: the Qyy.H() check, then an explicit key, then the
      // runtime-with-context path, then plain Validate. Only the first two set rtk_pass, so the
      // last two leave the f.L call to the first method invoked.
      if (sbx220w.Qyy.H()) {
        rtk_pass = true;
      } else if (rtk != null) {
        this.rtk = rtk;
        // The key goes to f.L with 260 and this type, which is the same call the methods make
        // while rtk_pass is false. It then goes to c.A, as the RuntimeLicense setter also does.
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
        sbx220w.c.A(rtk);
      } else if (((GetHttpContext() != null) && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime))) {
        // Locking on the LicenseManager type serialises the context swap across instances. The
        // saved context lets the finally block restore it even when Validate throws. Exceptions
        // here are discarded, and no license is kept in lob on this path.
        lock (typeof(System.ComponentModel.LicenseManager)) {
          LicenseContext oldContext = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new sbx220w.O();
            // While locked, other code cannot replace CurrentContext until UnlockContext is called
            // with the same key.
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(nsoftware.SecureBlackbox.Certificatemanager), this);
          } catch (System.Exception ) {
          } finally {
            // Unlocking must come before restoring the old context, because CurrentContext cannot
            // be assigned while the context is locked.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = oldContext;
          }
        }
      } else {
        // Validate throws LicenseException when no valid license is found, so construction fails
        // on this path. A returned license is kept for disposal.
        this.lob = LicenseManager.Validate(typeof(nsoftware.SecureBlackbox.Certificatemanager), this);
      }
    }
	
    /// <summary>
    /// License from the plain Validate path. MyDispose disposes it and sets the field to null.
    /// </summary>
    private System.ComponentModel.License lob;
    /// <summary>
    /// Disposes the stored license and clears the field, so a second call skips it, then disposes
    /// the inner object.
    /// </summary>
    private void MyDispose() {
      if (this.lob != null) {
        this.lob.Dispose();
        this.lob = null;
      }
      if (this.obj != null) this.obj.Dispose();
    }
		
    /// <summary>
    /// Key given to the constructor or the RuntimeLicense setter, or fetched by the getter. null
    /// means no key has been stored.
    /// </summary>
    private string rtk = null;
	
    [Category("CertificateManager")] 
    [Description("Runtime license key (derived automatically from the development license).")] 
    [Browsable(false)] 
    [DefaultValue("")] 
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)] 
    public string RuntimeLicense {
  // A stored non-empty key is returned at once. Otherwise the key is fetched from f.S with 260 and
  // this type, and any exception is dropped. A non-empty result is kept in rtk and passed to c.A.
  // For example, if f.S returns null, the getter yields "" and calls nothing more.
  get {
	  if (this.rtk != null && this.rtk.Length > 0) {
       return rtk;
        } else {
        try {
            int lret = 0;
            rtk = (string)sbx220w.f.S(260, typeof (Certificatemanager), ref lret);
        } catch (System.Exception ) {
        }
		if (!String.IsNullOrEmpty(rtk)) {
		  sbx220w.c.A(rtk);
		}
		return rtk == null ? "" : rtk;
	  }
    }
    set {
      // "-" clears the stored key and passes an empty string to c.A. null or "" are ignored,
      // leaving the current key in place. Any other value is stored and passed to c.A. rtk_pass is
      // left unchanged here.
      if (value == "-") {
        this.rtk = null;
        sbx220w.c.A("");
      } else {
		if (value != null && value.Length > 0) {
      	  this.rtk = value;
          sbx220w.c.A(rtk);
        }
      }
    }
    }
		
    /// <summary>
    /// MyDispose runs inside try so that base Component disposal, which also removes the component
    /// from its container, still happens if MyDispose throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
      } finally {
        base.Dispose(disposing);
      }
		
		
    }

    [Description("Information about the component. Click to visit the product web page.")] 
    [Editor(typeof(nsoftware.SecureBlackbox.AboutCertificatemanagerTypeEditor), typeof(UITypeEditor))] 
    [DefaultValue("SecureBlackbox 2022 - www.nsoftware.com")] 
    [ParenthesizePropertyName(true)] 
    public string About {
      get {
        // The setter discards every value, so this text never changes.
        return "SecureBlackbox 2022 [Build 8874]";
      }
      set {}
    }
	
    /// <summary>
    /// When this holds a control whose InvokeRequired is true, every Fire method marshals its
    /// handler to that control's thread. While it is null, handlers run on the thread that calls
    /// the Fire method.
    /// </summary>
    [Description("If set to a valid Control, all event calls are synchronized through it.")] 
    [Browsable(true)] 
    [DefaultValue(null)] 
    public System.Windows.Forms.Control InvokeThrough {
      get {
        return invoker;
      }
      set {
        invoker = value;
      } 
    }
		
    private System.Windows.Forms.Control invoker;
	
    [Description("Gets or sets an object that can be used to synchronize access to this component.")] 
    [Browsable(false)] 
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    public object SyncRoot {
      // Both directions go straight to the inner object. The Fire methods keep locking the private
      // syncObj whatever is set here.
      get {
        return obj.O();
      }
      set {
        obj.a(value);
      }
    }
	
#endregion
	
    /// <summary>
    /// Does nothing when no handler is attached. Otherwise it builds the args from the inner
    /// object's charset and the raw operation id, id and object.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
      object lockObj;
      if (OnSupercoreIntercept != null) {
        CertificatemanagerSupercoreInterceptEventArgs e = new CertificatemanagerSupercoreInterceptEventArgs();
        e.Charset = obj.IP();
	e._opId = opId;
	e._id = id;
	e._obj = sbbObj;
	try {
	  // For a control on another thread, the handler is queued with BeginInvoke while syncObj is
	  // held, and this thread calls zz.H(syncObj, 10) until IsCompleted. EndInvoke rethrows a
	  // handler exception here, so marshalled and direct calls fail the same way.
	  if ((invoker != null) && (invoker.InvokeRequired)) {
            lock (lockObj = syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnSupercoreIntercept, new object[] { this, e });
              while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(ar);
            }
	  } else {
	    OnSupercoreIntercept(this, e);
	  }
        } catch (Exception exc) {
          // A handler exception is wrapped in a zi with code -1 and a message naming the event.
          // Its code and text go to OnError on the current thread, and the wrapped error then goes
          // to obj.f. Nothing leaves this method unless OnError or obj.f throw.
          sbx220w.zi exc2 = new sbx220w.zi(exc, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + exc.Message);
		  if (OnError != null) {
		    CertificatemanagerErrorEventArgs e2 = new CertificatemanagerErrorEventArgs();
			e2._ErrorCode = exc2.p();
			e2._Description = exc2.W();
		    OnError(this, e2);
		  }
          obj.f(exc2);
        }
      }
    }
	
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      object lockObj;
      if (OnError != null) {
        CertificatemanagerErrorEventArgs e = new CertificatemanagerErrorEventArgs();
        e.Charset = obj.IP();
	e._ErrorCode = errorCode;
	e._Description = description;
	try {
	  if ((invoker != null) && (invoker.InvokeRequired)) {
            lock (lockObj = syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnError, new object[] { this, e });
              while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(ar);
            }
	  } else {
	    OnError(this, e);
	  }
        } catch (Exception exc) {
          // A failing Error handler is not reported back through OnError, which would call it
          // again. The wrapped exception goes only to obj.f.
          sbx220w.zi exc2 = new sbx220w.zi(exc, -1, "An unhandled error occurred in the Error event handler: " + exc.Message);
          obj.f(exc2);
        }
      }
    }
	
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
      object lockObj;
      if (OnExternalSign != null) {
        CertificatemanagerExternalSignEventArgs e = new CertificatemanagerExternalSignEventArgs();
        e.Charset = obj.IP();
	e._OperationId = operationId;
	e._HashAlgorithm = hashAlgorithm;
	e._Pars = pars;
	e._Data = data;
	e._SignedData = signedData[0];
	try {
	  if ((invoker != null) && (invoker.InvokeRequired)) {
            lock (lockObj = syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnExternalSign, new object[] { this, e });
              while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(ar);
            }
	  } else {
	    OnExternalSign(this, e);
	  }
        } catch (Exception exc) {
          sbx220w.zi exc2 = new sbx220w.zi(exc, -1, "An unhandled error occurred in the ExternalSign event handler: " + exc.Message);
		  if (OnError != null) {
		    CertificatemanagerErrorEventArgs e2 = new CertificatemanagerErrorEventArgs();
			e2._ErrorCode = exc2.p();
			e2._Description = exc2.W();
		    OnError(this, e2);
		  }
          obj.f(exc2);
        }
	// This copy sits outside the try, so it runs even after a handler failure was reported. The
	// caller gets whatever value the args held at that point.
	signedData[0] = e._SignedData;
      }
    }
	
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
      object lockObj;
      if (OnNotification != null) {
        CertificatemanagerNotificationEventArgs e = new CertificatemanagerNotificationEventArgs();
        e.Charset = obj.IP();
	e._EventID = eventID;
	e._EventParam = eventParam;
	try {
	  if ((invoker != null) && (invoker.InvokeRequired)) {
            lock (lockObj = syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnNotification, new object[] { this, e });
              while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(ar);
            }
	  } else {
	    OnNotification(this, e);
	  }
        } catch (Exception exc) {
          sbx220w.zi exc2 = new sbx220w.zi(exc, -1, "An unhandled error occurred in the Notification event handler: " + exc.Message);
		  if (OnError != null) {
		    CertificatemanagerErrorEventArgs e2 = new CertificatemanagerErrorEventArgs();
			e2._ErrorCode = exc2.p();
			e2._Description = exc2.W();
		    OnError(this, e2);
		  }
          obj.f(exc2);
        }
      }
    }
	
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePasswordNeeded(string[] password, bool[] cancel) {
      object lockObj = null;
      if (OnPasswordNeeded != null) {
        CertificatemanagerPasswordNeededEventArgs e = new CertificatemanagerPasswordNeededEventArgs();
        e.Charset = obj.IP();
	e._Password = password[0];
	e._Cancel = cancel[0];
	try {
	  if ((invoker != null) && (invoker.InvokeRequired)) {
	    // Monitor.Enter with a finally does the same locking as the lock statements elsewhere.
	    // lockObj records syncObj so that Exit releases the object that was entered.
	    lockObj = syncObj;
	    Monitor.Enter(syncObj);
            try {
              IAsyncResult ar = invoker.BeginInvoke(OnPasswordNeeded, new object[] { this, e });
              while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(ar);
            } finally {
              Monitor.Exit(lockObj);
            }
	  } else {
	    OnPasswordNeeded(this, e);
	  }
        } catch (Exception exc) {
          sbx220w.zi exc2 = new sbx220w.zi(exc, -1, "An unhandled error occurred in the PasswordNeeded event handler: " + exc.Message);
		  if (OnError != null) {
		    CertificatemanagerErrorEventArgs e2 = new CertificatemanagerErrorEventArgs();
			e2._ErrorCode = exc2.p();
			e2._Description = exc2.W();
		    OnError(this, e2);
		  }
          obj.f(exc2);
        }
	// Written back after the try, so a handler that throws after setting Password still hands that
	// password and the Cancel state to the caller.
	password[0] = e._Password;
	cancel[0] = e._Cancel;
      }
    }

#region Properties
		
    [Category("CertificateManager")] 
    [Description("A container for the CA certificate.")] 
    [Browsable(false)] 
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    public Certificate CACertificate {
      get {
        try {
          sbx220w.Qnc val = obj.J();
          return val == null ? null : new Certificate(val);
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxCertificatemanagerException(e);
        }
      }
      set {
        try {
          // The setter stores the wrapper's Unwrap result, not the wrapper itself.
          obj.b(value == null ? null : value.Unwrap());
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxCertificatemanagerException(e);
        }
      }
    }
	
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeCACertificate() {
      return (CACertificate != null);
    }
	
    [Category("CertificateManager")] 
    [Description("A container for the certificate object.")] 
    [Browsable(false)] 
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    public Certificate Certificate {
      get {
        try {
          sbx220w.Qnc val = obj.R();
          return val == null ? null : new Certificate(val);
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxCertificatemanagerException(e);
        }
      }
      set {
        try {
          obj.C(value == null ? null : value.Unwrap());
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxCertificatemanagerException(e);
        }
      }
    }
	
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeCertificate() {
      return (Certificate != null);
    }

    [Category("CertificateManager")] 
    [Description("A container for the certificate request object.")] 
    [Browsable(false)] 
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    public CertificateRequest CertificateRequest {
      get {
        try {
          sbx220w.ba val = obj.Y();
          return val == null ? null : new CertificateRequest(val);
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxCertificatemanagerException(e);
        }
      }
      set {
        try {
          obj.U(value == null ? null : value.Unwrap());
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxCertificatemanagerException(e);
        }
      }
    }
	
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeCertificateRequest() {
      return (CertificateRequest != null);
    }
		
    [Category("CertificateManager")] 
    [Description("Provides access to external signing and DC parameters.")] 
    [Browsable(true)] 
    [ReadOnly(true)] 
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)] 
    public ExternalCrypto ExternalCrypto {
      get {
        try {
          sbx220w.QOQ val = obj.K();
          return val == null ? null : new ExternalCrypto(val);
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxCertificatemanagerException(e);
        }
      }
    }
	
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeExternalCrypto() {
      // Always false, so a designer never writes this property out despite the Content setting.
      return false;
    }

    [Category("CertificateManager")] 
    [Description("Reserved.")] 
    [DefaultValue(false)] 
    [Browsable(true)] 
    public bool FIPSMode {
      get {
        try {
          return obj.d();
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxCertificatemanagerException(e);
        }
      }
      set {
        try {
          obj.d(value);
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxCertificatemanagerException(e);
        }
      }
    }
#endregion
	
#region Methods
	
    public string Config(string configurationString) {
      // Runs only while the constructor left licensing unsettled, passing the stored key, which
      // may be null. This step sits outside the try, so its exceptions reach the caller unwrapped,
      // and rtk_pass stays false and the call repeats next time. Every method below follows this
      // pattern.
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      // The exact string "NodeID" is answered by r.A() without involving the inner object. The
      // match is case-sensitive, so "nodeid" is forwarded instead.
      if (configurationString == "NodeID") {
        return sbx220w.r.A();
      } else {
        try {
          // The inner object is cast to zp for this one call, and every other configuration string
          // is forwarded unchanged.
          return (string)((sbx220w.zp)obj).S(configurationString);
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxCertificatemanagerException(e);
        }
      }
    }
    
    public string DoAction(string actionID, string actionParams) {
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      try {
        // Both strings are forwarded, and the result is cast to string.
        return (string)obj.kA(actionID, actionParams);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxCertificatemanagerException(e);
      }
    }

    public void Download(string URL) {
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      try {
        // Only zi failures are converted, so other exceptions from the inner object pass through
        // unchanged.
        obj.n(URL);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxCertificatemanagerException(e);
      }
    }

    public byte[] ExportCert(string password, int format, bool exportKey) {
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      try {
        // format is passed through as a plain int without checks here, and the key is included or
        // left out according to exportKey.
        return (byte[])obj.K(password, format, exportKey);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxCertificatemanagerException(e);
      }
    }

    public byte[] ExportCSR(int format) {
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      try {
        // The inner result is cast to a byte array and returned without copying.
        return (byte[])obj.p(format);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxCertificatemanagerException(e);
      }
    }

    public byte[] ExportKey(string password, int format) {
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      try {
        return (byte[])obj.Y(password, format);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxCertificatemanagerException(e);
      }
    }

    public void ExportKeyToFile(string keyFile, string password, int format) {
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      try {
        // The path, password and format are forwarded unchecked.
        obj.u(keyFile, password, format);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxCertificatemanagerException(e);
      }
    }

    public void ExportKeyToStream(System.IO.Stream keyStream, string password, int format) {
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      try {
        // The stream is passed as given; this wrapper neither rewinds nor closes it.
        obj.q(keyStream, password, format);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxCertificatemanagerException(e);
      }
    }

    public void ExportToFile(string certFile, string password, int format, bool exportKey) {
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      try {
        obj.A(certFile, password, format, exportKey);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxCertificatemanagerException(e);
      }
    }

    public void ExportToStream(System.IO.Stream certStream, string password, int format, bool exportKey) {
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      try {
        // The stream is handed over as is, together with the same password, format and exportKey
        // arguments as ExportToFile.
        obj.P(certStream, password, format, exportKey);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxCertificatemanagerException(e);
      }
    }

    public void Generate(int keyBits) {
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      try {
        // keyBits is not range-checked in this wrapper.
        obj.E(keyBits);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxCertificatemanagerException(e);
      }
    }

    public string GenerateAsyncBegin(int keyBits) {
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      try {
        // Returns the inner string unchanged. GenerateAsyncEnd forwards such a string in the same
        // way.
        return (string)obj.R(keyBits);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxCertificatemanagerException(e);
      }
    }

    public void GenerateAsyncEnd(string asyncReply) {
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      try {
        // asyncReply goes to obj.H unchanged.
        obj.H(asyncReply);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxCertificatemanagerException(e);
      }
    }

    public void GenerateCSR(int keyBits) {
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      try {
        obj.YO(keyBits);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxCertificatemanagerException(e);
      }
    }

    public void GenerateExternal(bool CSR, byte[] keyBytes, string keyPassword) {
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      try {
        // The CSR flag, key bytes and password all go to one inner call, with no null checks here.
        obj.S(CSR, keyBytes, keyPassword);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxCertificatemanagerException(e);
      }
    }

    public byte[] GetExtensionData(string OID) {
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      try {
        return (byte[])obj.Yd(OID);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxCertificatemanagerException(e);
      }
    }

    public int GetExtensionState(string OID) {
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      try {
        // The inner result is unboxed with an int cast.
        return (int)obj.YI(OID);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxCertificatemanagerException(e);
      }
    }

    public void GetSampleCert(string purpose, string subject) {
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      try {
        // Both strings are forwarded to the two-string overload of obj.E, not the keyBits overload
        // used by Generate.
        obj.E(purpose, subject);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxCertificatemanagerException(e);
      }
    }

    public void ImportCert(byte[] certBytes, string password) {
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      try {
        // The bytes and password are passed through. Any parsing failure surfaces as the component
        // exception.
        obj.K(certBytes, password);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxCertificatemanagerException(e);
      }
    }

    public void ImportFromFile(string path, string password) {
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      try {
        obj.S(path, password);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxCertificatemanagerException(e);
      }
    }

    public void ImportFromObject(object srcObj) {
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      try {
        // srcObj is forwarded without any type check here.
        obj.YY(srcObj);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxCertificatemanagerException(e);
      }
    }

    public void ImportFromStream(System.IO.Stream certStream, string password) {
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      try {
        // The stream is passed as given and is not closed by this wrapper.
        obj.g(certStream, password);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxCertificatemanagerException(e);
      }
    }

    public void ImportKey(byte[] key, string password) {
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      try {
        obj.H(key, password);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxCertificatemanagerException(e);
      }
    }

    public void ImportKeyFromFile(string path, string password) {
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      try {
        obj.l(path, password);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxCertificatemanagerException(e);
      }
    }

    public void ImportKeyFromStream(System.IO.Stream certStream, string password) {
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      try {
        // The parameter named certStream is forwarded to obj.p for key import.
        obj.p(certStream, password);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxCertificatemanagerException(e);
      }
    }

    public string ListExtensions() {
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      try {
        // The inner result is cast to string and returned.
        return (string)obj.l();
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxCertificatemanagerException(e);
      }
    }

    public void SetExtensionData(string OID, byte[] value) {
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      try {
        // The OID and bytes are forwarded unchanged.
        obj.O(OID, value);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxCertificatemanagerException(e);
      }
    }

    public void SetExtensionState(string OID, int state) {
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      try {
        // state is an int forwarded without range checks.
        obj.f(OID, state);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxCertificatemanagerException(e);
      }
    }

    public void Update() {
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      try {
        // Takes no arguments and only forwards to obj.H().
        obj.H();
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxCertificatemanagerException(e);
      }
    }

    public int Validate() {
      if (!rtk_pass) {
        sbx220w.f.L(260, typeof(nsoftware.SecureBlackbox.Certificatemanager), rtk);
        rtk_pass = true;
      }
      try {
        // The inner result is unboxed with an int cast.
        return (int)obj.g();
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxCertificatemanagerException(e);
      }
    }
#endregion
		
#region Eventhandlers

    /// <summary>
    /// Each handler type takes the component as sender, which the Fire methods pass as this, and an
    /// args type specific to one event.
    /// </summary>
    public delegate void OnSupercoreInterceptHandler(object sender, CertificatemanagerSupercoreInterceptEventArgs e);
		
    public delegate void OnErrorHandler(object sender, CertificatemanagerErrorEventArgs e);
		
    public delegate void OnExternalSignHandler(object sender, CertificatemanagerExternalSignEventArgs e);
		
    public delegate void OnNotificationHandler(object sender, CertificatemanagerNotificationEventArgs e);
		
    public delegate void OnPasswordNeededHandler(object sender, CertificatemanagerPasswordNeededEventArgs e);
	#endregion
  }
}
