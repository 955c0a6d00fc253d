/*
 * Exposes a form-designer component whose properties, actions and events are thin wrappers around
 * one internal object, obj, built in the constructor together with the private lock syncObj.
 * Property getters and setters and the public actions forward straight to obj and turn its
 * sbx220w.zi exceptions into SecureBlackbox exception types. Each Fire method raises one event: it
 * packs its arguments into a new event-args object, runs the subscribed handler either on the
 * calling thread or marshalled through InvokeThrough while holding syncObj, and reports a handler
 * exception to OnError and then to obj. Construction also settles licensing, and each public
 * action re-checks the rtk_pass flag before calling into obj.
 */
#region Using directives
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Security.Permissions;
using System.Timers;
using System.Threading;
using System.Windows.Forms;

#endregion

namespace nsoftware.SecureBlackbox {
/// <summary>
/// LicenseManager.Validate reads the LicenseProvider attribute to choose the provider it asks for a
/// license. DefaultEvent names the event a designer wires up when the component is double-clicked.
/// </summary>
[LicenseProvider(typeof(CertificatevalidatorExtraValues))]
[DefaultEvent("OnTLSShutdown")]
public class Certificatevalidator : System.ComponentModel.Component,  IDisposable, sbx220w.bx, sbx220w.za {
  /// <summary>
  /// Backing object behind every property, action and Fire method. It stays null if its
  /// construction throws sbx220w.zi, because the constructor swallows that exception; MyDispose
  /// guards against that case.
  /// </summary>
  private sbx220w.bD obj;
  /// <summary>
  /// Private lock object handed to obj's constructor. Fire methods hold it while they wait for a
  /// handler marshalled through InvokeThrough.
  /// </summary>
  private readonly object syncObj;
  /// <summary>
  /// Static key for LicenseManager.LockContext and UnlockContext. The unlock must pass this same
  /// instance, so it is shared by all instances rather than created per call.
  /// </summary>
  private static readonly object licenseManagerLock = new object();
  /// <summary>
  /// Key string taken from the constructor argument, the RuntimeLicense setter, or the first
  /// RuntimeLicense read; null until one of those supplies it.
  /// </summary>
  private string rtk;
  /// <summary>
  /// Static slot checked before GetHttpContextBase; while it holds null the lookup falls through to
  /// that method.
  /// </summary>
  private static object httpCtx = null;
  /// <summary>
  /// License returned by LicenseManager.Validate in the constructor's last branch. It is disposed
  /// and cleared by MyDispose; it stays null in every other branch.
  /// </summary>
  System.ComponentModel.License lob;

  /// <summary>
  /// Fallback lookup for GetHttpContext; as written it always yields null.
  /// </summary>
  private static object GetHttpContextBase() {
    return null;
  }

  /// <summary>
  /// Returns httpCtx when set, otherwise GetHttpContextBase's result. Any exception from either
  /// becomes null, so the constructor's HTTP branch is simply skipped instead of failing.
  /// </summary>
  private static object GetHttpContext() {
   try {
    return httpCtx ?? GetHttpContextBase();
   } catch {
    return null;
   }
  }

  // Constructors
  public Certificatevalidator() : this(null, null) {}

  /// <summary>
  /// Creates the component outside any container, using the given key for the license check.
  /// </summary>
  public Certificatevalidator(string rtk) : this(null, rtk) {}

  /// <summary>
  /// Registers the component in a designer or other container without a key, so licensing falls to
  /// the later constructor branches.
  /// </summary>
  public Certificatevalidator(System.ComponentModel.IContainer container) : this(container, null) {}

  /// <summary>
  /// Becomes true once the sbx220w.f.L call has run for this instance. Each public action tests it
  /// so that call is made at most once from those methods.
  /// </summary>
  private bool rtk_pass = false;
  /// <summary>
  /// Order matters here: the container registration and obj setup come first, then one of four
  /// licensing branches runs, chosen in priority order. Only the last branch can throw out of the
  /// constructor.
  /// </summary>
  public Certificatevalidator(System.ComponentModel.IContainer container, string rtk) {
    // Once added, Container.Dispose will also dispose this component.
    if (container != null) { container.Add(this); }
    sbx220w.c.L();
    try {
      syncObj = new object();
      // obj receives both this component and syncObj, so it shares the lock the Fire methods use.
      obj = new sbx220w.bD(this, this.syncObj);
      // Each of the following calls uses the setter behind one public property and gives it that
      // property's DefaultValue: Lv is CacheValidationResults (false), d is FIPSMode (false), LT
      // is GracePeriod (0), LX is MaxValidationTime (0) and LN is OfflineMode (false).
      obj.Lv(false);
      obj.d(false);
      obj.LT(0);
      obj.LX(0);
      obj.LN(false);
      // LB is the RevocationCheck setter, here given the raw integer 1. Lh is UseDefaultTSLs
      // (false), LI is UseSystemCertificates (false) and LD is ValidationMoment (""), matching
      // their DefaultValue attributes.
      obj.LB(1);
      obj.Lh(false);
      obj.LI(false);
      obj.LD("");
    }
    catch (sbx220w.zi _e) {
    }
    // First match wins. sbx220w.Qyy.H() returning true skips all key handling. Otherwise a
    // non-null rtk argument is used. Otherwise the HTTP-runtime branch runs, and only if none of
    // these apply does the last branch run.
    if (sbx220w.Qyy.H()) {
      rtk_pass = true;
    }
    else if (rtk != null) {
      // With an explicit key, the key is stored and passed to sbx220w.f.L and sbx220w.c.A.
      // rtk_pass is set, so later actions skip their own sbx220w.f.L call.
      this.rtk = rtk;
      sbx220w.f.L(265, typeof(Certificatevalidator), rtk);
      rtk_pass = true;
      sbx220w.c.A(rtk);
    }
    else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
      // Work around HttpContext.GetGlobalResourceObject call when validating design-time license.
	  bool lockTaken = false;
      // Taking the monitor on typeof(LicenseManager) keeps two constructors from swapping the
      // global CurrentContext at once. The ref lockTaken form lets the outer finally release only
      // a lock that was actually acquired.
      try {
		System.Threading.Monitor.Enter(typeof(LicenseManager), ref lockTaken);
        // Saved so the process-wide license context can be put back however validation ends.
        LicenseContext oldContext = LicenseManager.CurrentContext;
        try {
          // The context is replaced before LockContext, because LicenseManager rejects assigning
          // CurrentContext while the context is locked.
          LicenseManager.CurrentContext = new sbx220w.O();
          LicenseManager.LockContext(licenseManagerLock);
          // Any failure here is swallowed and the returned license is discarded. In this branch
          // lob stays null and rtk_pass stays false.
          LicenseManager.Validate(typeof(Certificatevalidator), this);
        }
        catch (Exception) {
        }
        finally {
          // The context is unlocked before it is restored. If the restore came first, the locked
          // context would make the assignment throw and leave sbx220w.O installed globally.
          LicenseManager.UnlockContext(licenseManagerLock);
          LicenseManager.CurrentContext = oldContext;
        }
      }
      finally
      {
        // Releases the monitor only when Enter succeeded, so a failed Enter does not raise
        // SynchronizationLockException.
        if (lockTaken) Monitor.Exit(typeof(LicenseManager));
      }
    } else {
      // LicenseManager.Validate throws LicenseException when no valid license is granted, and that
      // exception leaves the constructor. On success the license is kept in lob until disposal.
      lob = LicenseManager.Validate(typeof(Certificatevalidator), this);
    }
  }

  /// <summary>
  /// Releases the license first and nulls it, so a second call does not dispose it again. obj is
  /// disposed only if its construction succeeded.
  /// </summary>
  private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
  }

  /// <summary>
  /// Key accessor. Reading it returns the cached key or fetches one through sbx220w.f.S. Writing it
  /// replaces or clears the key and pushes the new value to sbx220w.c.A.
  /// </summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [DefaultValue("")]
  [Description("Runtime license key (derived automatically from the development license).")]
  [Category("CertificateValidator")]
  public string RuntimeLicense {
    get {
      if (rtk != null && rtk.Length > 0) return rtk; // read once from license class upon construction 
      try {
        // The value written back into _dummy by sbx220w.f.S is not used.
        int _dummy = 0;
        // Any exception from the fetch is swallowed, leaving rtk null or empty, so the getter
        // falls through to return "".
        rtk = sbx220w.f.S(265, typeof(Certificatevalidator), ref _dummy);
      } catch (Exception) {
        }

      // The fetched key is forwarded only when it is non-empty; an empty result is not passed on.
      if (!String.IsNullOrEmpty(rtk)) {
        sbx220w.c.A(rtk);
      }

      // Null becomes "" so callers never see null. For example, a failed fetch with rtk still null
      // returns "".
      return rtk == null ? "" : rtk;
    }
    set {
      // "-" is the only way to clear a stored key: rtk becomes null and sbx220w.c.A gets an empty
      // string. After that, the next getter call tries the fetch again.
      if (value == "-") {
        rtk = null;
        sbx220w.c.A("");
      } else if (value != null && value.Length > 0) {
        rtk = value;
        sbx220w.c.A(rtk);
      }
    }
  }

  /// <summary>
  /// MyDispose runs inside try so base.Dispose still runs, through finally, even if releasing the
  /// license or obj throws.
  /// </summary>
  protected override void Dispose(bool disposing) {
    try {
        MyDispose();
    }
    finally {
        base.Dispose(disposing);
    }
  }

  // SBB class version
  [Description("Information about the component. Click to visit the product web page.")]
  [Editor(typeof(AboutCertificatevalidatorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
  [DefaultValue("SecureBlackbox 2022 - www.componentvendor.example")]
  [ParenthesizePropertyName(true)]
  public string About {
    // Constant descriptive text. The empty setter discards assignments so the property grid and
    // its About editor can treat the property as writable.
    get { return "SecureBlackbox 2022 [Build 8874]"; }
    set { }
  }

  /// <summary>
  /// Every event below is raised only by its matching Fire method, and only when it has at least
  /// one subscriber.
  /// </summary>
  [Description("Allows to work with underlying SBB component.")]
  public event OnSupercoreInterceptHandler OnSupercoreIntercept;

  [Description("Marks the end of a single certificate processing step.")]
  public event OnAfterCertificateProcessingHandler OnAfterCertificateProcessing;

  [Description("Marks the end of a single certificate validation step.")]
  public event OnAfterCertificateValidationHandler OnAfterCertificateValidation;

  [Description("Fires when a CA certificate is about to be downloaded.")]
  public event OnBeforeCACertificateDownloadHandler OnBeforeCACertificateDownload;

  [Description("Reports the start of certificate processing.")]
  public event OnBeforeCertificateProcessingHandler OnBeforeCertificateProcessing;

  [Description("Reports the start of certificate validation.")]
  public event OnBeforeCertificateValidationHandler OnBeforeCertificateValidation;

  [Description("Fires when a CRL is about to be downloaded.")]
  public event OnBeforeCRLDownloadHandler OnBeforeCRLDownload;

  [Description("Fires when a certificate's OCSP status is about to be requested.")]
  public event OnBeforeOCSPDownloadHandler OnBeforeOCSPDownload;

  [Description("Marks the success of a certificate download.")]
  public event OnCACertificateDownloadedHandler OnCACertificateDownloaded;

  [Description("Requests a missing certificate from the user.")]
  public event OnCACertificateNeededHandler OnCACertificateNeeded;

  [Description("Marks the success of a CRL download.")]
  public event OnCRLDownloadedHandler OnCRLDownloaded;

  [Description("Requests a missing CRL from the user.")]
  public event OnCRLNeededHandler OnCRLNeeded;

  /// <summary>
  /// Besides FireError, every other Fire method invokes OnError directly when its own handler
  /// throws.
  /// </summary>
  [Description("Information about errors during certificate validation.")]
  public event OnErrorHandler OnError;

  [Description("This event notifies the application about an underlying control flow event.")]
  public event OnNotificationHandler OnNotification;

  [Description("Marks the success of an OCSP request.")]
  public event OnOCSPDownloadedHandler OnOCSPDownloaded;

  [Description("Fires when a remote TLS party requests a client certificate.")]
  public event OnTLSCertNeededHandler OnTLSCertNeeded;

  [Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
  public event OnTLSCertValidateHandler OnTLSCertValidate;

  [Description("Fires when a TLS handshake with Host successfully completes.")]
  public event OnTLSEstablishedHandler OnTLSEstablished;

  [Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
  public event OnTLSHandshakeHandler OnTLSHandshake;

  [Description("Reports the graceful closure of a TLS connection.")]
  public event OnTLSShutdownHandler OnTLSShutdown;

  /// <summary>
  /// Null by default, meaning handlers run on whatever thread calls the Fire method.
  /// </summary>
  private Control invoker = null;

  /// <summary>
  /// When set and InvokeRequired is true, Fire methods post the handler to that control's thread
  /// and block until it finishes.
  /// </summary>
  [DefaultValue(null), Browsable(true), Description("If set to a valid Control, all event calls are synchronized through it.")]
  public Control InvokeThrough {
    get { return this.invoker; }
    set { invoker = value; }
  }

  // This property is for advanced developers only. It enables the component to be used within a threaded environment.
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  public object SyncRoot {
    // The getter reads through obj cast to sbx220w.zp and the setter goes to obj.a. Neither
    // replaces the private syncObj field that the Fire methods lock on.
    get { return ((sbx220w.zp) obj).O(); }
    set { obj.a(value); }
  }

  /// <summary>
  /// Pattern shared by all Fire methods: nothing is built unless someone subscribes. The args
  /// object gets obj's charset and the raw arguments, and the handler runs directly or through the
  /// invoker. Any handler exception is wrapped as sbx220w.zi with code -1, reported to OnError,
  /// then handed to obj.f rather than rethrown.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
    if (OnSupercoreIntercept != null) {
      CertificatevalidatorSupercoreInterceptEventArgs e = new CertificatevalidatorSupercoreInterceptEventArgs();
      // The charset is read from obj on every raise, so a change made between events is picked up.
      e.Charset = obj.IP();
      e._opId = opId;
      e._id = id;
      e._obj = sbbObj;
      try {
        // Control.InvokeRequired is false on the control's own thread, and also when no window
        // handle exists yet. In both cases the handler runs synchronously on the current thread.
        if (this.invoker != null && this.invoker.InvokeRequired) {
          // syncObj stays locked for the whole round trip, so no other Fire method can start a
          // marshalled call on this component until the handler returns.
          lock (syncObj) {
			IAsyncResult iar = this.invoker.BeginInvoke(this.OnSupercoreIntercept, new object[] {this, e});
            // Waits by polling IsCompleted, calling sbx220w.zz.H with syncObj and 10 between
            // checks instead of blocking in EndInvoke directly.
            while (!iar.IsCompleted) {
              sbx220w.zz.H(syncObj, 10);
			}
            // Control.EndInvoke rethrows an exception raised by the handler on the UI thread, so
            // it lands in the catch below just like a direct call would.
            this.invoker.EndInvoke(iar);
          }

        }
        else {
          OnSupercoreIntercept(this, e); // synchronous call
        }
      }
      catch (Exception _ex) {
        // The message prefix names the event so the source of the fault survives the wrapping; -1
        // is the error code every Fire method uses for handler faults.
        sbx220w.zi _ec = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + _ex.Message);
        // This OnError call is not routed through InvokeThrough; it runs on the thread that called
        // the Fire method.
        if (OnError != null) {
          CertificatevalidatorErrorEventArgs _e = new CertificatevalidatorErrorEventArgs();
          _e._ErrorCode = _ec.p();
          _e._Description = _ec.W();
          OnError(this, _e);
        }
        // obj.f receives the wrapped error after OnError has seen it, so the failure is passed on
        // rather than lost inside the catch.
        obj.f(_ec);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireAfterCertificateProcessing(string cert, int validity, int validationDetails) {
    if (OnAfterCertificateProcessing != null) {
      CertificatevalidatorAfterCertificateProcessingEventArgs e = new CertificatevalidatorAfterCertificateProcessingEventArgs();
      e.Charset = obj.IP();
      e._Cert = cert;
      e._Validity = validity;
      e._ValidationDetails = validationDetails;
      try {
        if (this.invoker != null && this.invoker.InvokeRequired) {
          lock (syncObj) {
			IAsyncResult iar = this.invoker.BeginInvoke(this.OnAfterCertificateProcessing, new object[] {this, e});
            while (!iar.IsCompleted) {
              sbx220w.zz.H(syncObj, 10);
			}
            this.invoker.EndInvoke(iar);
          }

        }
        else {
          OnAfterCertificateProcessing(this, e); // synchronous call
        }
      }
      catch (Exception _ex) {
        sbx220w.zi _ec = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the AfterCertificateProcessing event handler: " + _ex.Message);
        if (OnError != null) {
          CertificatevalidatorErrorEventArgs _e = new CertificatevalidatorErrorEventArgs();
          _e._ErrorCode = _ec.p();
          _e._Description = _ec.W();
          OnError(this, _e);
        }
        obj.f(_ec);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireAfterCertificateValidation(string cert, string CACert, int validity, int validationDetails) {
    if (OnAfterCertificateValidation != null) {
      CertificatevalidatorAfterCertificateValidationEventArgs e = new CertificatevalidatorAfterCertificateValidationEventArgs();
      e.Charset = obj.IP();
      e._Cert = cert;
      e._CACert = CACert;
      e._Validity = validity;
      e._ValidationDetails = validationDetails;
      try {
        if (this.invoker != null && this.invoker.InvokeRequired) {
          lock (syncObj) {
			IAsyncResult iar = this.invoker.BeginInvoke(this.OnAfterCertificateValidation, new object[] {this, e});
            while (!iar.IsCompleted) {
              sbx220w.zz.H(syncObj, 10);
			}
            this.invoker.EndInvoke(iar);
          }

        }
        else {
          OnAfterCertificateValidation(this, e); // synchronous call
        }
      }
      catch (Exception _ex) {
        sbx220w.zi _ec = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the AfterCertificateValidation event handler: " + _ex.Message);
        if (OnError != null) {
          CertificatevalidatorErrorEventArgs _e = new CertificatevalidatorErrorEventArgs();
          _e._ErrorCode = _ec.p();
          _e._Description = _ec.W();
          OnError(this, _e);
        }
        obj.f(_ec);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireBeforeCACertificateDownload(string cert, string location) {
    if (OnBeforeCACertificateDownload != null) {
      CertificatevalidatorBeforeCACertificateDownloadEventArgs e = new CertificatevalidatorBeforeCACertificateDownloadEventArgs();
      e.Charset = obj.IP();
      e._Cert = cert;
      e._Location = location;
      try {
        if (this.invoker != null && this.invoker.InvokeRequired) {
          lock (syncObj) {
			IAsyncResult iar = this.invoker.BeginInvoke(this.OnBeforeCACertificateDownload, new object[] {this, e});
            while (!iar.IsCompleted) {
              sbx220w.zz.H(syncObj, 10);
			}
            this.invoker.EndInvoke(iar);
          }

        }
        else {
          OnBeforeCACertificateDownload(this, e); // synchronous call
        }
      }
      catch (Exception _ex) {
        sbx220w.zi _ec = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the BeforeCACertificateDownload event handler: " + _ex.Message);
        if (OnError != null) {
          CertificatevalidatorErrorEventArgs _e = new CertificatevalidatorErrorEventArgs();
          _e._ErrorCode = _ec.p();
          _e._Description = _ec.W();
          OnError(this, _e);
        }
        obj.f(_ec);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireBeforeCertificateProcessing(string cert, int validity, int validationDetails) {
    if (OnBeforeCertificateProcessing != null) {
      CertificatevalidatorBeforeCertificateProcessingEventArgs e = new CertificatevalidatorBeforeCertificateProcessingEventArgs();
      e.Charset = obj.IP();
      e._Cert = cert;
      e._Validity = validity;
      e._ValidationDetails = validationDetails;
      try {
        if (this.invoker != null && this.invoker.InvokeRequired) {
          lock (syncObj) {
			IAsyncResult iar = this.invoker.BeginInvoke(this.OnBeforeCertificateProcessing, new object[] {this, e});
            while (!iar.IsCompleted) {
              sbx220w.zz.H(syncObj, 10);
			}
            this.invoker.EndInvoke(iar);
          }

        }
        else {
          OnBeforeCertificateProcessing(this, e); // synchronous call
        }
      }
      catch (Exception _ex) {
        sbx220w.zi _ec = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the BeforeCertificateProcessing event handler: " + _ex.Message);
        if (OnError != null) {
          CertificatevalidatorErrorEventArgs _e = new CertificatevalidatorErrorEventArgs();
          _e._ErrorCode = _ec.p();
          _e._Description = _ec.W();
          OnError(this, _e);
        }
        obj.f(_ec);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireBeforeCertificateValidation(string cert, string CACert) {
    if (OnBeforeCertificateValidation != null) {
      CertificatevalidatorBeforeCertificateValidationEventArgs e = new CertificatevalidatorBeforeCertificateValidationEventArgs();
      e.Charset = obj.IP();
      e._Cert = cert;
      e._CACert = CACert;
      try {
        if (this.invoker != null && this.invoker.InvokeRequired) {
          lock (syncObj) {
			IAsyncResult iar = this.invoker.BeginInvoke(this.OnBeforeCertificateValidation, new object[] {this, e});
            while (!iar.IsCompleted) {
              sbx220w.zz.H(syncObj, 10);
			}
            this.invoker.EndInvoke(iar);
          }

        }
        else {
          OnBeforeCertificateValidation(this, e); // synchronous call
        }
      }
      catch (Exception _ex) {
        sbx220w.zi _ec = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the BeforeCertificateValidation event handler: " + _ex.Message);
        if (OnError != null) {
          CertificatevalidatorErrorEventArgs _e = new CertificatevalidatorErrorEventArgs();
          _e._ErrorCode = _ec.p();
          _e._Description = _ec.W();
          OnError(this, _e);
        }
        obj.f(_ec);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireBeforeCRLDownload(string cert, string CACert, string location) {
    if (OnBeforeCRLDownload != null) {
      CertificatevalidatorBeforeCRLDownloadEventArgs e = new CertificatevalidatorBeforeCRLDownloadEventArgs();
      e.Charset = obj.IP();
      e._Cert = cert;
      e._CACert = CACert;
      e._Location = location;
      try {
        if (this.invoker != null && this.invoker.InvokeRequired) {
          lock (syncObj) {
			IAsyncResult iar = this.invoker.BeginInvoke(this.OnBeforeCRLDownload, new object[] {this, e});
            while (!iar.IsCompleted) {
              sbx220w.zz.H(syncObj, 10);
			}
            this.invoker.EndInvoke(iar);
          }

        }
        else {
          OnBeforeCRLDownload(this, e); // synchronous call
        }
      }
      catch (Exception _ex) {
        sbx220w.zi _ec = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the BeforeCRLDownload event handler: " + _ex.Message);
        if (OnError != null) {
          CertificatevalidatorErrorEventArgs _e = new CertificatevalidatorErrorEventArgs();
          _e._ErrorCode = _ec.p();
          _e._Description = _ec.W();
          OnError(this, _e);
        }
        obj.f(_ec);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireBeforeOCSPDownload(string cert, string CACert, string location) {
    if (OnBeforeOCSPDownload != null) {
      CertificatevalidatorBeforeOCSPDownloadEventArgs e = new CertificatevalidatorBeforeOCSPDownloadEventArgs();
      e.Charset = obj.IP();
      e._Cert = cert;
      e._CACert = CACert;
      e._Location = location;
      try {
        if (this.invoker != null && this.invoker.InvokeRequired) {
          lock (syncObj) {
			IAsyncResult iar = this.invoker.BeginInvoke(this.OnBeforeOCSPDownload, new object[] {this, e});
            while (!iar.IsCompleted) {
              sbx220w.zz.H(syncObj, 10);
			}
            this.invoker.EndInvoke(iar);
          }

        }
        else {
          OnBeforeOCSPDownload(this, e); // synchronous call
        }
      }
      catch (Exception _ex) {
        sbx220w.zi _ec = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the BeforeOCSPDownload event handler: " + _ex.Message);
        if (OnError != null) {
          CertificatevalidatorErrorEventArgs _e = new CertificatevalidatorErrorEventArgs();
          _e._ErrorCode = _ec.p();
          _e._Description = _ec.W();
          OnError(this, _e);
        }
        obj.f(_ec);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireCACertificateDownloaded(string cert, string location) {
    if (OnCACertificateDownloaded != null) {
      CertificatevalidatorCACertificateDownloadedEventArgs e = new CertificatevalidatorCACertificateDownloadedEventArgs();
      e.Charset = obj.IP();
      e._Cert = cert;
      e._Location = location;
      try {
        if (this.invoker != null && this.invoker.InvokeRequired) {
          lock (syncObj) {
			IAsyncResult iar = this.invoker.BeginInvoke(this.OnCACertificateDownloaded, new object[] {this, e});
            while (!iar.IsCompleted) {
              sbx220w.zz.H(syncObj, 10);
			}
            this.invoker.EndInvoke(iar);
          }

        }
        else {
          OnCACertificateDownloaded(this, e); // synchronous call
        }
      }
      catch (Exception _ex) {
        sbx220w.zi _ec = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the CACertificateDownloaded event handler: " + _ex.Message);
        if (OnError != null) {
          CertificatevalidatorErrorEventArgs _e = new CertificatevalidatorErrorEventArgs();
          _e._ErrorCode = _ec.p();
          _e._Description = _ec.W();
          OnError(this, _e);
        }
        obj.f(_ec);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireCACertificateNeeded(string cert) {
    if (OnCACertificateNeeded != null) {
      CertificatevalidatorCACertificateNeededEventArgs e = new CertificatevalidatorCACertificateNeededEventArgs();
      e.Charset = obj.IP();
      e._Cert = cert;
      try {
        if (this.invoker != null && this.invoker.InvokeRequired) {
          lock (syncObj) {
			IAsyncResult iar = this.invoker.BeginInvoke(this.OnCACertificateNeeded, new object[] {this, e});
            while (!iar.IsCompleted) {
              sbx220w.zz.H(syncObj, 10);
			}
            this.invoker.EndInvoke(iar);
          }

        }
        else {
          OnCACertificateNeeded(this, e); // synchronous call
        }
      }
      catch (Exception _ex) {
        sbx220w.zi _ec = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the CACertificateNeeded event handler: " + _ex.Message);
        if (OnError != null) {
          CertificatevalidatorErrorEventArgs _e = new CertificatevalidatorErrorEventArgs();
          _e._ErrorCode = _ec.p();
          _e._Description = _ec.W();
          OnError(this, _e);
        }
        obj.f(_ec);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireCRLDownloaded(string cert, string CACert, string location) {
    if (OnCRLDownloaded != null) {
      CertificatevalidatorCRLDownloadedEventArgs e = new CertificatevalidatorCRLDownloadedEventArgs();
      e.Charset = obj.IP();
      e._Cert = cert;
      e._CACert = CACert;
      e._Location = location;
      try {
        if (this.invoker != null && this.invoker.InvokeRequired) {
          lock (syncObj) {
			IAsyncResult iar = this.invoker.BeginInvoke(this.OnCRLDownloaded, new object[] {this, e});
            while (!iar.IsCompleted) {
              sbx220w.zz.H(syncObj, 10);
			}
            this.invoker.EndInvoke(iar);
          }

        }
        else {
          OnCRLDownloaded(this, e); // synchronous call
        }
      }
      catch (Exception _ex) {
        sbx220w.zi _ec = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the CRLDownloaded event handler: " + _ex.Message);
        if (OnError != null) {
          CertificatevalidatorErrorEventArgs _e = new CertificatevalidatorErrorEventArgs();
          _e._ErrorCode = _ec.p();
          _e._Description = _ec.W();
          OnError(this, _e);
        }
        obj.f(_ec);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireCRLNeeded(string cert, string CACert) {
    if (OnCRLNeeded != null) {
      CertificatevalidatorCRLNeededEventArgs e = new CertificatevalidatorCRLNeededEventArgs();
      e.Charset = obj.IP();
      e._Cert = cert;
      e._CACert = CACert;
      try {
        if (this.invoker != null && this.invoker.InvokeRequired) {
          lock (syncObj) {
			IAsyncResult iar = this.invoker.BeginInvoke(this.OnCRLNeeded, new object[] {this, e});
            while (!iar.IsCompleted) {
              sbx220w.zz.H(syncObj, 10);
			}
            this.invoker.EndInvoke(iar);
          }

        }
        else {
          OnCRLNeeded(this, e); // synchronous call
        }
      }
      catch (Exception _ex) {
        sbx220w.zi _ec = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the CRLNeeded event handler: " + _ex.Message);
        if (OnError != null) {
          CertificatevalidatorErrorEventArgs _e = new CertificatevalidatorErrorEventArgs();
          _e._ErrorCode = _ec.p();
          _e._Description = _ec.W();
          OnError(this, _e);
        }
        obj.f(_ec);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    if (OnError != null) {
      CertificatevalidatorErrorEventArgs e = new CertificatevalidatorErrorEventArgs();
      e.Charset = obj.IP();
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        if (this.invoker != null && this.invoker.InvokeRequired) {
          lock (syncObj) {
			IAsyncResult iar = this.invoker.BeginInvoke(this.OnError, new object[] {this, e});
            while (!iar.IsCompleted) {
              sbx220w.zz.H(syncObj, 10);
			}
            this.invoker.EndInvoke(iar);
          }

        }
        else {
          OnError(this, e); // synchronous call
        }
      }
      catch (Exception _ex) {
        sbx220w.zi _ec = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the Error event handler: " + _ex.Message);
        obj.f(_ec);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireNotification(string eventID, string eventParam) {
    if (OnNotification != null) {
      CertificatevalidatorNotificationEventArgs e = new CertificatevalidatorNotificationEventArgs();
      e.Charset = obj.IP();
      e._EventID = eventID;
      e._EventParam = eventParam;
      try {
        if (this.invoker != null && this.invoker.InvokeRequired) {
          lock (syncObj) {
			IAsyncResult iar = this.invoker.BeginInvoke(this.OnNotification, new object[] {this, e});
            while (!iar.IsCompleted) {
              sbx220w.zz.H(syncObj, 10);
			}
            this.invoker.EndInvoke(iar);
          }

        }
        else {
          OnNotification(this, e); // synchronous call
        }
      }
      catch (Exception _ex) {
        sbx220w.zi _ec = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the Notification event handler: " + _ex.Message);
        if (OnError != null) {
          CertificatevalidatorErrorEventArgs _e = new CertificatevalidatorErrorEventArgs();
          _e._ErrorCode = _ec.p();
          _e._Description = _ec.W();
          OnError(this, _e);
        }
        obj.f(_ec);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireOCSPDownloaded(string cert, string CACert, string location) {
    if (OnOCSPDownloaded != null) {
      CertificatevalidatorOCSPDownloadedEventArgs e = new CertificatevalidatorOCSPDownloadedEventArgs();
      e.Charset = obj.IP();
      e._Cert = cert;
      e._CACert = CACert;
      e._Location = location;
      try {
        if (this.invoker != null && this.invoker.InvokeRequired) {
          lock (syncObj) {
			IAsyncResult iar = this.invoker.BeginInvoke(this.OnOCSPDownloaded, new object[] {this, e});
            while (!iar.IsCompleted) {
              sbx220w.zz.H(syncObj, 10);
			}
            this.invoker.EndInvoke(iar);
          }

        }
        else {
          OnOCSPDownloaded(this, e); // synchronous call
        }
      }
      catch (Exception _ex) {
        sbx220w.zi _ec = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the OCSPDownloaded event handler: " + _ex.Message);
        if (OnError != null) {
          CertificatevalidatorErrorEventArgs _e = new CertificatevalidatorErrorEventArgs();
          _e._ErrorCode = _ec.p();
          _e._Description = _ec.W();
          OnError(this, _e);
        }
        obj.f(_ec);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSCertNeeded(string host, string CANames) {
    if (OnTLSCertNeeded != null) {
      CertificatevalidatorTLSCertNeededEventArgs e = new CertificatevalidatorTLSCertNeededEventArgs();
      e.Charset = obj.IP();
      e._Host = host;
      e._CANames = CANames;
      try {
        if (this.invoker != null && this.invoker.InvokeRequired) {
          lock (syncObj) {
			IAsyncResult iar = this.invoker.BeginInvoke(this.OnTLSCertNeeded, new object[] {this, e});
            while (!iar.IsCompleted) {
              sbx220w.zz.H(syncObj, 10);
			}
            this.invoker.EndInvoke(iar);
          }

        }
        else {
          OnTLSCertNeeded(this, e); // synchronous call
        }
      }
      catch (Exception _ex) {
        sbx220w.zi _ec = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + _ex.Message);
        if (OnError != null) {
          CertificatevalidatorErrorEventArgs _e = new CertificatevalidatorErrorEventArgs();
          _e._ErrorCode = _ec.p();
          _e._Description = _ec.W();
          OnError(this, _e);
        }
        obj.f(_ec);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
    if (OnTLSCertValidate != null) {
      CertificatevalidatorTLSCertValidateEventArgs e = new CertificatevalidatorTLSCertValidateEventArgs();
      e.Charset = obj.IP();
      e._ServerHost = serverHost;
      e._ServerIP = serverIP;
      e._Accept = accept[0];
      try {
        if (this.invoker != null && this.invoker.InvokeRequired) {
          lock (syncObj) {
			IAsyncResult iar = this.invoker.BeginInvoke(this.OnTLSCertValidate, new object[] {this, e});
            while (!iar.IsCompleted) {
              sbx220w.zz.H(syncObj, 10);
			}
            this.invoker.EndInvoke(iar);
          }

        }
        else {
          OnTLSCertValidate(this, e); // synchronous call
        }
      }
      catch (Exception _ex) {
        sbx220w.zi _ec = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + _ex.Message);
        if (OnError != null) {
          CertificatevalidatorErrorEventArgs _e = new CertificatevalidatorErrorEventArgs();
          _e._ErrorCode = _ec.p();
          _e._Description = _ec.W();
          OnError(this, _e);
        }
        obj.f(_ec);
      }
      // The write-back sits after the catch, so it happens even when the handler threw, carrying
      // any value it set before failing.
      accept[0] = e._Accept;
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
    if (OnTLSEstablished != null) {
      CertificatevalidatorTLSEstablishedEventArgs e = new CertificatevalidatorTLSEstablishedEventArgs();
      e.Charset = obj.IP();
      e._Host = host;
      e._Version = version;
      e._Ciphersuite = ciphersuite;
      e._ConnectionId = connectionId;
      e._Abort = abort[0];
      try {
        if (this.invoker != null && this.invoker.InvokeRequired) {
          lock (syncObj) {
			IAsyncResult iar = this.invoker.BeginInvoke(this.OnTLSEstablished, new object[] {this, e});
            while (!iar.IsCompleted) {
              sbx220w.zz.H(syncObj, 10);
			}
            this.invoker.EndInvoke(iar);
          }

        }
        else {
          OnTLSEstablished(this, e); // synchronous call
        }
      }
      catch (Exception _ex) {
        sbx220w.zi _ec = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + _ex.Message);
        if (OnError != null) {
          CertificatevalidatorErrorEventArgs _e = new CertificatevalidatorErrorEventArgs();
          _e._ErrorCode = _ec.p();
          _e._Description = _ec.W();
          OnError(this, _e);
        }
        obj.f(_ec);
      }
      // Copied back after the catch, so a handler that sets Abort and then throws still has its
      // abort request returned.
      abort[0] = e._Abort;
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSHandshake(string host, bool[] abort) {
    if (OnTLSHandshake != null) {
      CertificatevalidatorTLSHandshakeEventArgs e = new CertificatevalidatorTLSHandshakeEventArgs();
      e.Charset = obj.IP();
      e._Host = host;
      e._Abort = abort[0];
      try {
        if (this.invoker != null && this.invoker.InvokeRequired) {
          lock (syncObj) {
			IAsyncResult iar = this.invoker.BeginInvoke(this.OnTLSHandshake, new object[] {this, e});
            while (!iar.IsCompleted) {
              sbx220w.zz.H(syncObj, 10);
			}
            this.invoker.EndInvoke(iar);
          }

        }
        else {
          OnTLSHandshake(this, e); // synchronous call
        }
      }
      catch (Exception _ex) {
        sbx220w.zi _ec = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + _ex.Message);
        if (OnError != null) {
          CertificatevalidatorErrorEventArgs _e = new CertificatevalidatorErrorEventArgs();
          _e._ErrorCode = _ec.p();
          _e._Description = _ec.W();
          OnError(this, _e);
        }
        obj.f(_ec);
      }
      abort[0] = e._Abort;
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSShutdown(string host) {
    if (OnTLSShutdown != null) {
      CertificatevalidatorTLSShutdownEventArgs e = new CertificatevalidatorTLSShutdownEventArgs();
      e.Charset = obj.IP();
      e._Host = host;
      try {
        if (this.invoker != null && this.invoker.InvokeRequired) {
          lock (syncObj) {
			IAsyncResult iar = this.invoker.BeginInvoke(this.OnTLSShutdown, new object[] {this, e});
            while (!iar.IsCompleted) {
              sbx220w.zz.H(syncObj, 10);
			}
            this.invoker.EndInvoke(iar);
          }

        }
        else {
          OnTLSShutdown(this, e); // synchronous call
        }
      }
      catch (Exception _ex) {
        sbx220w.zi _ec = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + _ex.Message);
        if (OnError != null) {
          CertificatevalidatorErrorEventArgs _e = new CertificatevalidatorErrorEventArgs();
          _e._ErrorCode = _ec.p();
          _e._Description = _ec.W();
          OnError(this, _e);
        }
        obj.f(_ec);
      }
    }
  }

  /// <summary>
  /// List wrappers like this one are built fresh on every get, so two reads return different
  /// wrapper objects over the same obj list. The setter passes the underlying list of the given
  /// wrapper, or null.
  /// </summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("CertificateValidator")]
  [Description("The certificates that must be rejected as trust anchors.")]
  public CertificateList BlockedCertificates {
    get {
      try {
        sbx220w.QnT c = obj.i();
        // A null list from obj maps to null rather than an empty wrapper.
        return (c != null) ? new CertificateList(c, false, 0) : null;
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxException(_e);
      }
    }
    set {
      try {
        // Assigning null passes null to obj.LP; otherwise the wrapper's underlying object is
        // passed, not a copy made here.
        obj.LP((sbx220w.QnT) (value != null ? value.GetUnderlyingObject() : null));
      }
      catch (sbx220w.zi _ex) {
        throw new SecureBlackboxException(_ex);
      }
    }
  } // BlockedCertificates

  /// <summary>
  /// Wraps obj's certificate in a new Certificate on each read. Its faults surface as
  /// SecureBlackboxCertificatevalidatorException, whereas the list properties use
  /// SecureBlackboxException.
  /// </summary>
  [Category("CertificateValidator")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("The certificate to be validated.")]
  public Certificate Certificate {
    get {
      try {
        sbx220w.Qnc r = obj.p();
        return (r != null) ? new Certificate(r) : null;
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxCertificatevalidatorException(_e);
      }
    }
    set {
      try {
        // Unwrap hands obj the underlying certificate of the wrapper; null clears it.
        obj.Ls((sbx220w.Qnc) (value != null ? value.Unwrap() : null));
      }
      catch (sbx220w.zi _ex) {
        throw new SecureBlackboxCertificatevalidatorException(_ex);
      }
    }
  } // Certificate

  /// <summary>
  /// Designer convention: a ShouldSerialize method decides whether the property is written to
  /// generated code. Here that happens only while a certificate is assigned.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeCertificate() {
    return (this.Certificate != null);
  }

  /// <summary>
  /// Read-only view of a certificate kept by obj; it has no setter, so it is not assigned through
  /// this property.
  /// </summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("The CA of the currently processed certificate.")]
  [ReadOnly(true)]
  [Category("CertificateValidator")]
  public Certificate CurrentCACertificate {
    get {
      try {
        sbx220w.Qnc r = obj.Qf();
        return (r != null) ? new Certificate(r) : null;
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxCertificatevalidatorException(_e);
      }
    }
  } // CurrentCACertificate

  /// <summary>
  /// Always false, so the designer never persists this read-only value.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeCurrentCACertificate() {
    return false;
  }

  /// <summary>
  /// Read-only and rebuilt as a new wrapper on every read, like CurrentCACertificate.
  /// </summary>
  [Category("CertificateValidator")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("The certificate that is currently being processed.")]
  [ReadOnly(true)]
  public Certificate CurrentCertificate {
    get {
      try {
        sbx220w.Qnc r = obj.Qr();
        return (r != null) ? new Certificate(r) : null;
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxCertificatevalidatorException(_e);
      }
    }
  } // CurrentCertificate

  /// <summary>
  /// Never persisted by the designer.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeCurrentCertificate() {
    return false;
  }

  /// <summary>
  /// Read-write list fed to obj through Lw; read returns a new wrapper or null.
  /// </summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("CertificateValidator")]
  [Description("Additional certificates for chain validation.")]
  public CertificateList KnownCertificates {
    get {
      try {
        sbx220w.QnT c = obj.E();
        return (c != null) ? new CertificateList(c, false, 0) : null;
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxException(_e);
      }
    }
    set {
      try {
        obj.Lw((sbx220w.QnT) (value != null ? value.GetUnderlyingObject() : null));
      }
      catch (sbx220w.zi _ex) {
        throw new SecureBlackboxException(_ex);
      }
    }
  } // KnownCertificates

  /// <summary>
  /// Same wrapper pattern for CRLs: a read gives a new CRLList over obj.x(), and a write gives
  /// obj.LG the underlying list or null.
  /// </summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("CertificateValidator")]
  [Description("Additional CRLs for chain validation.")]
  public CRLList KnownCRLs {
    get {
      try {
        sbx220w.Qnv c = obj.x();
        return (c != null) ? new CRLList(c, false, 0) : null;
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxException(_e);
      }
    }
    set {
      try {
        obj.LG((sbx220w.Qnv) (value != null ? value.GetUnderlyingObject() : null));
      }
      catch (sbx220w.zi _ex) {
        throw new SecureBlackboxException(_ex);
      }
    }
  } // KnownCRLs

  /// <summary>
  /// Same wrapper pattern for OCSP responses, through obj.Qy and obj.LA.
  /// </summary>
  [Category("CertificateValidator")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(false)]
  [Description("Additional OCSP responses for chain validation.")]
  public OCSPResponseList KnownOCSPs {
    get {
      try {
        sbx220w.QnH c = obj.Qy();
        return (c != null) ? new OCSPResponseList(c, false, 0) : null;
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxException(_e);
      }
    }
    set {
      try {
        obj.LA((sbx220w.QnH) (value != null ? value.GetUnderlyingObject() : null));
      }
      catch (sbx220w.zi _ex) {
        throw new SecureBlackboxException(_ex);
      }
    }
  } // KnownOCSPs

  /// <summary>
  /// Read-only in the grid; settings are changed through the returned ProxySettings wrapper, which
  /// is rebuilt on each read.
  /// </summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description("The proxy server settings.")]
  [ReadOnly(true)]
  [Category("CertificateValidator")]
  public ProxySettings Proxy {
    get {
      try {
        sbx220w.Dv r = obj.QT();
        return (r != null) ? new ProxySettings(r) : null;
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxCertificatevalidatorException(_e);
      }
    }
  } // Proxy

  /// <summary>
  /// Excluded from designer serialization even though the property is browsable.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeProxy() {
    return false;
  }

  /// <summary>
  /// Read-only wrapper around obj.Qp(), or null when obj has none.
  /// </summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("CertificateValidator")]
  [Description("The qualified details for the validated certificate.")]
  [ReadOnly(true)]
  public QualifiedInfo QualifiedInfo {
    get {
      try {
        sbx220w.bL r = obj.Qp();
        return (r != null) ? new QualifiedInfo(r) : null;
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxCertificatevalidatorException(_e);
      }
    }
  } // QualifiedInfo

  /// <summary>
  /// Never serialized by the designer.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeQualifiedInfo() {
    return false;
  }

  /// <summary>
  /// Read-only accessor; each read wraps obj.QJ() in a new SocketSettings.
  /// </summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("CertificateValidator")]
  [Description("Manages network connection settings.")]
  [ReadOnly(true)]
  public SocketSettings SocketSettings {
    get {
      try {
        sbx220w.Db r = obj.QJ();
        return (r != null) ? new SocketSettings(r) : null;
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxCertificatevalidatorException(_e);
      }
    }
  } // SocketSettings

  /// <summary>
  /// Never serialized by the designer.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSocketSettings() {
    return false;
  }

  /// <summary>
  /// Read-write list; each read builds the wrapper with flag false, as the other settable lists do.
  /// </summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("CertificateValidator")]
  [Description("The TLS client certificate chain.")]
  public CertificateList TLSClientChain {
    get {
      try {
        sbx220w.QnT c = obj.Qa();
        return (c != null) ? new CertificateList(c, false, 0) : null;
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxException(_e);
      }
    }
    set {
      try {
        obj.Lu((sbx220w.QnT) (value != null ? value.GetUnderlyingObject() : null));
      }
      catch (sbx220w.zi _ex) {
        throw new SecureBlackboxException(_ex);
      }
    }
  } // TLSClientChain

  /// <summary>
  /// Only get is defined. Like the other lists without a setter (UsedCertificates, UsedCRLs,
  /// UsedOCSPs), its wrapper is built with true as the second argument, while settable lists pass
  /// false.
  /// </summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("CertificateValidator")]
  [Description("The TLS server's certificate chain.")]
  public CertificateList TLSServerChain {
    get {
      try {
        sbx220w.QnT c = obj.QH();
        return (c != null) ? new CertificateList(c, true, 0) : null;
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxException(_e);
      }
    }
  } // TLSServerChain

  /// <summary>
  /// Read-only in the grid; changes go through the returned TLSSettings wrapper.
  /// </summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("CertificateValidator")]
  [Description("Manages TLS layer settings.")]
  [ReadOnly(true)]
  public TLSSettings TLSSettings {
    get {
      try {
        sbx220w.zQ r = obj.Qv();
        return (r != null) ? new TLSSettings(r) : null;
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxCertificatevalidatorException(_e);
      }
    }
  } // TLSSettings

  /// <summary>
  /// Never serialized by the designer.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeTLSSettings() {
    return false;
  }

  /// <summary>
  /// Read-write list, same pattern as KnownCertificates but through obj.b and obj.Le.
  /// </summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("CertificateValidator")]
  [Description("A list of trusted certificates for chain validation.")]
  public CertificateList TrustedCertificates {
    get {
      try {
        sbx220w.QnT c = obj.b();
        return (c != null) ? new CertificateList(c, false, 0) : null;
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxException(_e);
      }
    }
    set {
      try {
        obj.Le((sbx220w.QnT) (value != null ? value.GetUnderlyingObject() : null));
      }
      catch (sbx220w.zi _ex) {
        throw new SecureBlackboxException(_ex);
      }
    }
  } // TrustedCertificates

  /// <summary>
  /// Read-only list with the true wrapper flag, filled from obj.QO().
  /// </summary>
  [Category("CertificateValidator")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(false)]
  [Description("Contains a list of certificates used during the chain validation routine.")]
  public CertificateList UsedCertificates {
    get {
      try {
        sbx220w.QnT c = obj.QO();
        return (c != null) ? new CertificateList(c, true, 0) : null;
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxException(_e);
      }
    }
  } // UsedCertificates

  /// <summary>
  /// Read-only list from obj.QG(), wrapped with the true flag.
  /// </summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("CertificateValidator")]
  [Description("Contains a list of CRLs used during the chain validation routine.")]
  public CRLList UsedCRLs {
    get {
      try {
        sbx220w.Qnv c = obj.QG();
        return (c != null) ? new CRLList(c, true, 0) : null;
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxException(_e);
      }
    }
  } // UsedCRLs

  /// <summary>
  /// Read-only list from obj.Qw(), wrapped with the true flag.
  /// </summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("CertificateValidator")]
  [Description("Contains a list of OCSP responses used during the chain validation routine.")]
  public OCSPResponseList UsedOCSPs {
    get {
      try {
        sbx220w.QnH c = obj.Qw();
        return (c != null) ? new OCSPResponseList(c, true, 0) : null;
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxException(_e);
      }
    }
  } // UsedOCSPs

  /// <summary>
  /// Uses obj.Lv, the same setter the constructor calls with false to match this DefaultValue.
  /// </summary>
  [Browsable(true)]
  [DefaultValue(false)]
  [Description("Enables or disables validation result caching.")]
  [Category("CertificateValidator")]
  public bool CacheValidationResults {
    get {
      try {
        return obj.J();
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxCertificatevalidatorException(_e);
      }
    }
    set {
      try {
        obj.Lv(value);
      }
      catch (sbx220w.zi _ex) {
        throw new SecureBlackboxCertificatevalidatorException(_ex);
      }
    }
  } // CacheValidationResults

  /// <summary>
  /// Raw integer from obj.QQ(), returned as is; no meaning is assigned to its bits in this class.
  /// </summary>
  [DefaultValue(0)]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("CertificateValidator")]
  [ReadOnly(true)]
  [Description("The details of a certificate chain validation outcome.")]
  public int ChainValidationDetails {
    get {
      try {
        return obj.QQ();
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxCertificatevalidatorException(_e);
      }
    }
  } // ChainValidationDetails

  /// <summary>
  /// The integer from obj.Qn() is cast straight to the enum. A value with no named member still
  /// casts without error and shows up as a bare number.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("CertificateValidator")]
  [Browsable(false)]
  [ReadOnly(true)]
  [Description("The general outcome of a certificate chain validation routine. Use ChainValidationDetails to get information about the reasons that contributed to the validation result.")]
  [DefaultValue(CertificatevalidatorChainValidationResults.cvtValid)]
  public CertificatevalidatorChainValidationResults ChainValidationResult {
    get {
      try {
        return (CertificatevalidatorChainValidationResults) obj.Qn();
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxCertificatevalidatorException(_e);
      }
    }
  } // ChainValidationResult

  /// <summary>
  /// obj.d is used both as the getter and, with an argument, as the setter; the constructor sets it
  /// to false.
  /// </summary>
  [DefaultValue(false)]
  [Browsable(true)]
  [Description("Reserved.")]
  [Category("CertificateValidator")]
  public bool FIPSMode {
    get {
      try {
        return obj.d();
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxCertificatevalidatorException(_e);
      }
    }
    set {
      try {
        obj.d(value);
      }
      catch (sbx220w.zi _ex) {
        throw new SecureBlackboxCertificatevalidatorException(_ex);
      }
    }
  } // FIPSMode

  /// <summary>
  /// Integer passed through unchanged in both directions; the constructor starts it at 0.
  /// </summary>
  [Category("CertificateValidator")]
  [Browsable(true)]
  [Description("Specifies a grace period to apply during certificate validation.")]
  [DefaultValue(0)]
  public int GracePeriod {
    get {
      try {
        return obj.a();
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxCertificatevalidatorException(_e);
      }
    }
    set {
      try {
        obj.LT(value);
      }
      catch (sbx220w.zi _ex) {
        throw new SecureBlackboxCertificatevalidatorException(_ex);
      }
    }
  } // GracePeriod

  /// <summary>
  /// Settable integer: writes go to obj.Lo, reads come from obj.QK().
  /// </summary>
  [Category("CertificateValidator")]
  [DefaultValue(0)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("Contains the validation details of the moment.")]
  [Browsable(false)]
  public int InterimValidationDetails {
    get {
      try {
        return obj.QK();
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxCertificatevalidatorException(_e);
      }
    }
    set {
      try {
        obj.Lo(value);
      }
      catch (sbx220w.zi _ex) {
        throw new SecureBlackboxCertificatevalidatorException(_ex);
      }
    }
  } // InterimValidationDetails

  /// <summary>
  /// Both directions cast between the enum and int. Any int-backed value, named or not, passes
  /// through unchecked.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(CertificatevalidatorInterimValidationResults.cvtValid)]
  [Browsable(false)]
  [Description("Contains the validation status of the moment.")]
  [Category("CertificateValidator")]
  public CertificatevalidatorInterimValidationResults InterimValidationResult {
    get {
      try {
        return (CertificatevalidatorInterimValidationResults) obj.QU();
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxCertificatevalidatorException(_e);
      }
    }
    set {
      try {
        obj.Lm((int) value);
      }
      catch (sbx220w.zi _ex) {
        throw new SecureBlackboxCertificatevalidatorException(_ex);
      }
    }
  } // InterimValidationResult

  /// <summary>
  /// Plain integer pass-through to obj.LX; the constructor starts it at 0.
  /// </summary>
  [DefaultValue(0)]
  [Browsable(true)]
  [Description("Specifies the maximum time the validation process may take.")]
  [Category("CertificateValidator")]
  public int MaxValidationTime {
    get {
      try {
        return obj.K();
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxCertificatevalidatorException(_e);
      }
    }
    set {
      try {
        obj.LX(value);
      }
      catch (sbx220w.zi _ex) {
        throw new SecureBlackboxCertificatevalidatorException(_ex);
      }
    }
  } // MaxValidationTime

  /// <summary>
  /// Boolean pass-through to obj.LN; the constructor starts it at false.
  /// </summary>
  [Category("CertificateValidator")]
  [Browsable(true)]
  [Description("Switches the component to the offline mode.")]
  [DefaultValue(false)]
  public bool OfflineMode {
    get {
      try {
        return obj.U();
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxCertificatevalidatorException(_e);
      }
    }
    set {
      try {
        obj.LN(value);
      }
      catch (sbx220w.zi _ex) {
        throw new SecureBlackboxCertificatevalidatorException(_ex);
      }
    }
  } // OfflineMode

  /// <summary>
  /// The setter sends the enum's integer value to obj.LB, and the getter casts obj.f()'s result
  /// back to the enum.
  /// </summary>
  [Browsable(true)]
  [DefaultValue(CertificatevalidatorRevocationChecks.crcAuto)]
  [Description("Specifies the kind(s) of revocation check to perform.")]
  [Category("CertificateValidator")]
  public CertificatevalidatorRevocationChecks RevocationCheck {
    get {
      try {
        return (CertificatevalidatorRevocationChecks) obj.f();
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxCertificatevalidatorException(_e);
      }
    }
    set {
      try {
        obj.LB((int) value);
      }
      catch (sbx220w.zi _ex) {
        throw new SecureBlackboxCertificatevalidatorException(_ex);
      }
    }
  } // RevocationCheck

  /// <summary>
  /// Boolean pass-through to obj.Lh, started at false by the constructor.
  /// </summary>
  [DefaultValue(false)]
  [Browsable(true)]
  [Description("Enables or disables the use of the default TSLs.")]
  [Category("CertificateValidator")]
  public bool UseDefaultTSLs {
    get {
      try {
        return obj.H();
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxCertificatevalidatorException(_e);
      }
    }
    set {
      try {
        obj.Lh(value);
      }
      catch (sbx220w.zi _ex) {
        throw new SecureBlackboxCertificatevalidatorException(_ex);
      }
    }
  } // UseDefaultTSLs

  /// <summary>
  /// Boolean pass-through to obj.LI, started at false by the constructor.
  /// </summary>
  [Browsable(true)]
  [DefaultValue(false)]
  [Description("Enables or disables the use of the system certificates.")]
  [Category("CertificateValidator")]
  public bool UseSystemCertificates {
    get {
      try {
        return obj.n();
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxCertificatevalidatorException(_e);
      }
    }
    set {
      try {
        obj.LI(value);
      }
      catch (sbx220w.zi _ex) {
        throw new SecureBlackboxCertificatevalidatorException(_ex);
      }
    }
  } // UseSystemCertificates

  /// <summary>
  /// Read-only string taken from obj.Qc() on every read.
  /// </summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("Contains the complete log of the certificate validation routine.")]
  [ReadOnly(true)]
  [Category("CertificateValidator")]
  [DefaultValue("")]
  public string ValidationLog {
    get {
      try {
        return obj.Qc();
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxCertificatevalidatorException(_e);
      }
    }
  } // ValidationLog

  /// <summary>
  /// String pass-through to obj.LD; the constructor starts it at "".
  /// </summary>
  [Category("CertificateValidator")]
  [Browsable(true)]
  [DefaultValue("")]
  [Description("The time point at which chain validity is to be established.")]
  public string ValidationMoment {
    get {
      try {
        return obj.O();
      }
      catch (sbx220w.zi _e) {
        throw new SecureBlackboxCertificatevalidatorException(_e);
      }
    }
    set {
      try {
        obj.LD(value);
      }
      catch (sbx220w.zi _ex) {
        throw new SecureBlackboxCertificatevalidatorException(_ex);
      }
    }
  } // ValidationMoment

  /// <summary>
  /// Runs the one-time sbx220w.f.L call if the constructor did not. The exact, case-sensitive
  /// string "NodeID" is answered by sbx220w.r.A() without touching obj; any other string goes to
  /// obj through sbx220w.zp.S.
  /// </summary>
  public string Config(string configurationString) {
    if (!rtk_pass) {
      sbx220w.f.L(265, typeof(Certificatevalidator), rtk);
      rtk_pass = true;
    }
    // Checked after the rtk_pass step, so the one-time call happens even for a NodeID query.
    if (configurationString == "NodeID")
      return sbx220w.r.A();
    try {
      return ((sbx220w.zp) obj).S(configurationString);
    }
    catch (sbx220w.zi _ex) {
      throw new SecureBlackboxCertificatevalidatorException(_ex);
    }
  }

  /// <summary>
  /// Passes both strings to obj.kA after the one-time sbx220w.f.L step and returns its string
  /// result.
  /// </summary>
  public string DoAction(string actionID, string actionParams) {
    if (!rtk_pass) {
      sbx220w.f.L(265, typeof(Certificatevalidator), rtk);
      rtk_pass = true;
    }
    try {
      return obj.kA(actionID, actionParams);
    }
    catch (sbx220w.zi _ex) {
      throw new SecureBlackboxCertificatevalidatorException(_ex);
    }
  }

  /// <summary>
  /// Returns nothing; any outcome has to be read afterwards from properties such as QualifiedInfo.
  /// </summary>
  public void GetQualifiedStatus() {
    if (!rtk_pass) {
      sbx220w.f.L(265, typeof(Certificatevalidator), rtk);
      rtk_pass = true;
    }
    try {
      obj.QL();
    }
    catch (sbx220w.zi _ex) {
      throw new SecureBlackboxCertificatevalidatorException(_ex);
    }
  }

  /// <summary>
  /// Returns obj's answer for the property name and language pair unchanged.
  /// </summary>
  public string GetTSLProperty(string propName, string language) {
    if (!rtk_pass) {
      sbx220w.f.L(265, typeof(Certificatevalidator), rtk);
      rtk_pass = true;
    }
    try {
      return obj.f(propName, language);
    }
    catch (sbx220w.zi _ex) {
      throw new SecureBlackboxCertificatevalidatorException(_ex);
    }
  }

  /// <summary>
  /// One-time sbx220w.f.L step, then obj.Qb(); zi failures become
  /// SecureBlackboxCertificatevalidatorException.
  /// </summary>
  public void RefreshCache() {
    if (!rtk_pass) {
      sbx220w.f.L(265, typeof(Certificatevalidator), rtk);
      rtk_pass = true;
    }
    try {
      obj.Qb();
    }
    catch (sbx220w.zi _ex) {
      throw new SecureBlackboxCertificatevalidatorException(_ex);
    }
  }

  /// <summary>
  /// Same guard and error wrapping as RefreshCache, calling obj.QE() instead.
  /// </summary>
  public void ResetCache() {
    if (!rtk_pass) {
      sbx220w.f.L(265, typeof(Certificatevalidator), rtk);
      rtk_pass = true;
    }
    try {
      obj.QE();
    }
    catch (sbx220w.zi _ex) {
      throw new SecureBlackboxCertificatevalidatorException(_ex);
    }
  }

  /// <summary>
  /// Same guard, then obj.Qm(). It can be called from any thread, since nothing here takes syncObj.
  /// </summary>
  public void Terminate() {
    if (!rtk_pass) {
      sbx220w.f.L(265, typeof(Certificatevalidator), rtk);
      rtk_pass = true;
    }
    try {
      obj.Qm();
    }
    catch (sbx220w.zi _ex) {
      throw new SecureBlackboxCertificatevalidatorException(_ex);
    }
  }

  /// <summary>
  /// Returns obj.Qs()'s integer as is. Details can then be read from ChainValidationResult,
  /// ChainValidationDetails and the Used lists.
  /// </summary>
  public int Validate() {
    if (!rtk_pass) {
      sbx220w.f.L(265, typeof(Certificatevalidator), rtk);
      rtk_pass = true;
    }
    try {
      return obj.Qs();
    }
    catch (sbx220w.zi _ex) {
      throw new SecureBlackboxCertificatevalidatorException(_ex);
    }
  }

  /// <summary>
  /// The email address is forwarded unchanged; the integer result comes straight from obj.Ly.
  /// </summary>
  public int ValidateForSMIME(string emailAddress) {
    if (!rtk_pass) {
      sbx220w.f.L(265, typeof(Certificatevalidator), rtk);
      rtk_pass = true;
    }
    try {
      return obj.Ly(emailAddress);
    }
    catch (sbx220w.zi _ex) {
      throw new SecureBlackboxCertificatevalidatorException(_ex);
    }
  }

  /// <summary>
  /// Both the URL and the IP address strings go to obj.O, whose integer result is returned.
  /// </summary>
  public int ValidateForSSL(string URL, string IPAddress) {
    if (!rtk_pass) {
      sbx220w.f.L(265, typeof(Certificatevalidator), rtk);
      rtk_pass = true;
    }
    try {
      return obj.O(URL, IPAddress);
    }
    catch (sbx220w.zi _ex) {
      throw new SecureBlackboxCertificatevalidatorException(_ex);
    }
  }



  /// <summary>
  /// Handler signatures for the events above. Each takes the component as sender and its own args
  /// type, which the matching Fire method fills in.
  /// </summary>
  public delegate void OnAfterCertificateProcessingHandler(object sender, CertificatevalidatorAfterCertificateProcessingEventArgs e);
  public delegate void OnAfterCertificateValidationHandler(object sender, CertificatevalidatorAfterCertificateValidationEventArgs e);
  public delegate void OnBeforeCACertificateDownloadHandler(object sender, CertificatevalidatorBeforeCACertificateDownloadEventArgs e);
  public delegate void OnBeforeCRLDownloadHandler(object sender, CertificatevalidatorBeforeCRLDownloadEventArgs e);
  public delegate void OnBeforeCertificateProcessingHandler(object sender, CertificatevalidatorBeforeCertificateProcessingEventArgs e);
  public delegate void OnBeforeCertificateValidationHandler(object sender, CertificatevalidatorBeforeCertificateValidationEventArgs e);
  public delegate void OnBeforeOCSPDownloadHandler(object sender, CertificatevalidatorBeforeOCSPDownloadEventArgs e);
  public delegate void OnCACertificateDownloadedHandler(object sender, CertificatevalidatorCACertificateDownloadedEventArgs e);
  public delegate void OnCACertificateNeededHandler(object sender, CertificatevalidatorCACertificateNeededEventArgs e);
  public delegate void OnCRLDownloadedHandler(object sender, CertificatevalidatorCRLDownloadedEventArgs e);
  public delegate void OnCRLNeededHandler(object sender, CertificatevalidatorCRLNeededEventArgs e);
  public delegate void OnErrorHandler(object sender, CertificatevalidatorErrorEventArgs e);
  public delegate void OnNotificationHandler(object sender, CertificatevalidatorNotificationEventArgs e);
  public delegate void OnOCSPDownloadedHandler(object sender, CertificatevalidatorOCSPDownloadedEventArgs e);
  public delegate void OnSupercoreInterceptHandler(object sender, CertificatevalidatorSupercoreInterceptEventArgs e);
  public delegate void OnTLSCertNeededHandler(object sender, CertificatevalidatorTLSCertNeededEventArgs e);
  public delegate void OnTLSCertValidateHandler(object sender, CertificatevalidatorTLSCertValidateEventArgs e);
  public delegate void OnTLSEstablishedHandler(object sender, CertificatevalidatorTLSEstablishedEventArgs e);
  public delegate void OnTLSHandshakeHandler(object sender, CertificatevalidatorTLSHandshakeEventArgs e);
  public delegate void OnTLSShutdownHandler(object sender, CertificatevalidatorTLSShutdownEventArgs e);

  
}


}
