/*
 * Wraps an inner engine object, obj, as a Windows Forms component for a client-side secured
 * connection with certificate validation, data transfer and handshake callbacks. The constructor
 * creates the engine with a shared lock object and then settles licensing by one of four paths.
 * Properties forward to engine getters and setters: engine lists and settings are wrapped in
 * public classes, and engine exceptions of type zi are converted to public exception types. Public
 * methods first run a one-time key check guarded by rtk_pass and then forward to the engine. The
 * Fire methods build event arguments, raise the matching event either directly or marshalled
 * through InvokeThrough, and copy changed values back into one-element arrays.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using sbx220w;

namespace nsoftware.SecureBlackbox {
/// <summary>
/// DefaultEvent picks OnTLSShutdown as the event the designer wires on double-click.
/// LicenseProvider names the provider that LicenseManager.Validate consults for this type.
/// </summary>
[DefaultEvent("OnTLSShutdown")]
[LicenseProvider(typeof(DtlsclientExtraValues))]
public class Dtlsclient : System.ComponentModel.Component, IDisposable,vT,za{
    /// <summary>
    /// Every property, method and Fire method reaches the connection logic through this engine. It
    /// is created in the constructor and disposed in MyDispose.
    /// </summary>
    private vJ obj;
    /// <summary>
    /// Shared with the engine at construction. Each Fire method locks it while waiting for a
    /// handler marshalled to the InvokeThrough control.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Runtime key, taken from the constructor argument or from the RuntimeLicense setter, or
    /// loaded lazily by the RuntimeLicense getter.
    /// </summary>
    private String rtk;
    /// <summary>
    /// No code in this private field's class assigns it, so GetHttpContext falls through to
    /// GetHttpContextBase.
    /// </summary>
    private static object httpCtx = null;
    /// <summary>
    /// The same object must be passed to LicenseManager.LockContext and UnlockContext. While
    /// locked, other code cannot replace LicenseManager.CurrentContext, which keeps the temporary
    /// context in place during validation.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// Holds the License that LicenseManager.Validate returns on the constructor's last branch.
    /// MyDispose releases it.
    /// </summary>
    private License lob;


    /// <summary>
    /// Always returns null.
    /// </summary>
    static object GetHttpContextBase()
    {
        return null;
    }

    /// <summary>
    /// Returns httpCtx when it is non-null, otherwise GetHttpContextBase's result, and null if
    /// either throws. Because both sources yield null, the constructor's context-swap branch is not
    /// reached through this class's own state.
    /// </summary>
    static object GetHttpContext()
    {
        try
        {
            return httpCtx ?? GetHttpContextBase();
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// All four constructors chain to the two-argument form, passing null for whichever of
    /// container or key is absent.
    /// </summary>
    public Dtlsclient() : this(null, null) {}

    public Dtlsclient(String rtk) : this(null, rtk) {}

    public Dtlsclient(IContainer container) : this(container, null) {}

    /// <summary>
    /// Order matters: the component joins the container, c.L() runs, the lock and engine are
    /// created, and only then is licensing resolved.
    /// </summary>
    public Dtlsclient(IContainer container, String rtk)
    {
        // Adding the component to the container lets the container dispose it, which reaches
        // Dispose(bool) and MyDispose.
        if (container != null)
              container.Add(this);

        c.L();

        try {
            // The lock is created first because the engine constructor receives it.
            syncObj = new object();
            // The engine gets this component and the lock. The cast to zp followed by d(false) is
            // the same call the FIPSMode setter makes, so FIPSMode starts as false. A zi thrown
            // here is caught and ignored.
            obj = new vJ(this, syncObj);
            ((zp)obj).d(false);
        }
        catch (zi e) {
        }

        // Four paths, checked in order: Qyy.H() true sets rtk_pass; an explicit key is stored and
        // passed to f.L and c.A; a non-null HTTP context at runtime validates under a temporary
        // license context; otherwise standard validation. Only the first two paths set rtk_pass,
        // so after the other two the first public method call runs the deferred f.L call.
        if (Qyy.H())
        rtk_pass=true;
        else
        if (rtk != null)
        {
            this.rtk = rtk;
            f.L(860, typeof(Dtlsclient), rtk);
            rtk_pass = true;
            c.A(rtk);
        }
        else
        if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
        {
            // Locking on the LicenseManager type makes this swap exclusive among callers that take
            // the same lock. The previous context is saved so it can be restored in the finally
            // block.
            lock (typeof(LicenseManager))
            {
                LicenseContext b = System.ComponentModel.LicenseManager.CurrentContext;
                try
                {
                    LicenseManager.CurrentContext = new O();
                    LicenseManager.LockContext(licenseManagerLock);
                    // Any exception from validation is caught and ignored, so construction
                    // continues on this path even when validation fails. The finally block unlocks
                    // and restores the saved context in that order, because CurrentContext cannot
                    // be set while the context is locked.
                    LicenseManager.Validate(typeof(Dtlsclient), this);
                }
                catch(Exception e) {}
                finally
                {
                    LicenseManager.UnlockContext(licenseManagerLock);
                    LicenseManager.CurrentContext = b;
                }
            }
        }
        else
        {
            // LicenseManager.Validate throws LicenseException when no valid license is granted, so
            // construction fails on this path.
            lob = LicenseManager.Validate(typeof(Dtlsclient), this);
        }
    }

    /// <summary>
    /// Becomes true once a key path has run. Every public method checks it; while it is false, the
    /// method calls f.L with the current rtk and sets it, so this happens only once per instance.
    /// </summary>
    private bool rtk_pass = false;

#region Properties
    
    
    [ Category("DTLSClient") ]
    [ DefaultValue("") ]
    [ Browsable(false) ]
    [ DesignerSerializationVisibility(DesignerSerializationVisibility.Content) ]
    [ Description("Runtime license key (derived automatically from the development license).") ]
    
    public String RuntimeLicense {
        get { 
            // A non-empty cached key is returned without consulting f.S.
            if (rtk != null && rtk.Length > 0)
            return rtk;
            // An exception from f.S is ignored and leaves rtk unchanged. The value written to
            // count is not used.
            try { int count = 0; rtk = f.S(860, typeof(Dtlsclient), ref count); }
            catch (Exception e) { }
            if (!string.IsNullOrEmpty(rtk))
              c.A(rtk);
            // A missing key is returned as an empty string, never null.
            return rtk == null ? "" : rtk; 
        }
        set {
            // "-" clears the key and passes an empty string to c.A. Null or empty values are
            // ignored and the current key is kept.
            if (value == "-") {
                rtk = null;
                c.A("");
            }
            else if (value != null && value.Length > 0) {
                rtk = (string)value;
                c.A(rtk);
            }
        }
    }

    [DefaultValue("SecureBlackbox 2022 - www.nsoftware.com")]
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    [Editor(typeof(AboutDtlsclientTypeEditor), typeof(UITypeEditor))]
    
    public string About
    {
      // Returns a fixed string. The empty setter lets the designer assign the property without
      // changing anything.
      get
      {
        return "SecureBlackbox 2022 [Build 8874]";
      }
      set{}
    }

    
    
#endregion

    /// <summary>
    /// lob is set to null after disposal, so a repeated call skips it. obj is disposed whenever it
    /// is non-null.
    /// </summary>
    private void MyDispose() {
        if (lob != null) {
            lob.Dispose();
            lob = null;
        }
        if (obj != null) obj.Dispose();
    }

    /// <summary>
    /// The finally block makes sure base.Dispose runs even if MyDispose throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
        try
        {
            MyDispose();
        }
        finally { base.Dispose(disposing); }
    }

    #region Events
    /// <summary>
    /// Each event is paired with a delegate type whose argument class carries the values passed to
    /// the matching Fire method.
    /// </summary>
    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;
    public delegate void OnSupercoreInterceptHandler(object sender, DtlsclientSupercoreInterceptEventArgs e);

    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;
    public delegate void OnErrorHandler(object sender, DtlsclientErrorEventArgs e);

    [Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
    public event OnExternalSignHandler OnExternalSign;
    public delegate void OnExternalSignHandler(object sender, DtlsclientExternalSignEventArgs e);

    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;
    public delegate void OnNotificationHandler(object sender, DtlsclientNotificationEventArgs e);

    [Description("Fires when a remote TLS party requests a client certificate.")]
    public event OnTLSCertNeededHandler OnTLSCertNeeded;
    public delegate void OnTLSCertNeededHandler(object sender, DtlsclientTLSCertNeededEventArgs e);

    [Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
    public event OnTLSCertValidateHandler OnTLSCertValidate;
    public delegate void OnTLSCertValidateHandler(object sender, DtlsclientTLSCertValidateEventArgs e);

    [Description("Fires when a TLS handshake with Host successfully completes.")]
    public event OnTLSEstablishedHandler OnTLSEstablished;
    public delegate void OnTLSEstablishedHandler(object sender, DtlsclientTLSEstablishedEventArgs e);

    [Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
    public event OnTLSHandshakeHandler OnTLSHandshake;
    public delegate void OnTLSHandshakeHandler(object sender, DtlsclientTLSHandshakeEventArgs e);

    [Description("Notifies the application about the PSK key exchange.")]
    public event OnTLSPSKHandler OnTLSPSK;
    public delegate void OnTLSPSKHandler(object sender, DtlsclientTLSPSKEventArgs e);

    [Description("Reports the graceful closure of a TLS connection.")]
    public event OnTLSShutdownHandler OnTLSShutdown;
    public delegate void OnTLSShutdownHandler(object sender, DtlsclientTLSShutdownEventArgs e);



    /// <summary>
    /// Backing field for InvokeThrough. Null means handlers run on the thread that calls the Fire
    /// method.
    /// </summary>
    Control invoker;

    /// <summary>
    /// When set and InvokeRequired is true, meaning the calling thread differs from the control's
    /// thread, every Fire method marshals its handler to the control's thread with BeginInvoke and
    /// waits for it.
    /// </summary>
    [DefaultValue(null), Description("If set to a valid Control, all event calls are synchronized through it."), Browsable(true)]
    public Control InvokeThrough {
        get { return invoker; }
        set { invoker = value; }
    }


    /// <summary>
    /// Reads and writes go to the engine through the zp cast, using O() and a(value).
    /// </summary>
    [Browsable(false), Description("Gets or sets an object that can be used to synchronize access to this component."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot {
        get
        {
        return ((zp)obj).O();
        }
        set
        {
        ((zp)obj).a(value);
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
        if (OnSupercoreIntercept != null) {
           DtlsclientSupercoreInterceptEventArgs e = new DtlsclientSupercoreInterceptEventArgs();
           // Every Fire method sets Charset from obj.IP() before raising its event.
           e.Charset = obj.IP();
           e._opId = opId;
           e._id = id;
           e._obj = sbbObj;

          try {
            // Marshalled path: BeginInvoke queues the handler on the control's thread. The loop
            // calls zz.H(syncObj, 10) until the call completes, and EndInvoke rethrows any
            // exception the handler threw so the catch below sees it. The syncObj lock is held for
            // the whole wait.
            if (invoker != null && invoker.InvokeRequired) {
                lock(syncObj) {
                     System.IAsyncResult result = invoker.BeginInvoke(OnSupercoreIntercept, new Object[] {this, e});
                     //we hard-spin, waiting for a return value from the function
                     while (!result.IsCompleted)
                        zz.H(syncObj, 10);
                     invoker.EndInvoke(result);
                }
            }
            else 
                OnSupercoreIntercept(this, e);
          }
          catch (Exception ex) {
              // The handler exception is wrapped with code -1 and a message naming the event.
              // OnError is raised directly on the current thread rather than through the invoker,
              // then the wrapped exception goes to obj.f. If the OnError handler itself throws,
              // that exception leaves this method and obj.f is not reached.
              zi exc = new zi(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
              if (OnError != null) {
                 DtlsclientErrorEventArgs er = new DtlsclientErrorEventArgs();
                 er._ErrorCode = exc.p();
                 er._Description = exc.W();
                 OnError(this, er);
              }
              obj.f(exc);
          }
        }

    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode,string description) {
        if (OnError != null) {
           DtlsclientErrorEventArgs e = new DtlsclientErrorEventArgs();
           e.Charset = obj.IP();
           e._ErrorCode = errorCode;
           e._Description = description;

          try {
            if (invoker != null && invoker.InvokeRequired) {
                lock(syncObj) {
                     System.IAsyncResult result = invoker.BeginInvoke(OnError, new Object[] {this, e});
                     //we hard-spin, waiting for a return value from the function
                     while (!result.IsCompleted)
                        zz.H(syncObj, 10);
                     invoker.EndInvoke(result);
                }
            }
            else 
                OnError(this, e);
          }
          catch (Exception ex) {
              zi exc = new zi(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
              obj.f(exc);
          }
        }

    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalSign(string operationId,string hashAlgorithm,string pars,string data,string[] signedData) {
        if (OnExternalSign != null) {
           DtlsclientExternalSignEventArgs e = new DtlsclientExternalSignEventArgs();
           e.Charset = obj.IP();
           e._OperationId = operationId;
           e._HashAlgorithm = hashAlgorithm;
           e._Pars = pars;
           e._Data = data;
           e._SignedData = signedData[0];

          try {
            if (invoker != null && invoker.InvokeRequired) {
                lock(syncObj) {
                     System.IAsyncResult result = invoker.BeginInvoke(OnExternalSign, new Object[] {this, e});
                     //we hard-spin, waiting for a return value from the function
                     while (!result.IsCompleted)
                        zz.H(syncObj, 10);
                     invoker.EndInvoke(result);
                }
            }
            else 
                OnExternalSign(this, e);
          }
          catch (Exception ex) {
              zi exc = new zi(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
              if (OnError != null) {
                 DtlsclientErrorEventArgs er = new DtlsclientErrorEventArgs();
                 er._ErrorCode = exc.p();
                 er._Description = exc.W();
                 OnError(this, er);
              }
              obj.f(exc);
          }
          // The copy-back sits after the try/catch, so it runs even when the handler threw.
          // Whatever e._SignedData holds at that point is returned to the caller.
          signedData[0] = e._SignedData;
        }

    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID,string eventParam) {
        if (OnNotification != null) {
           DtlsclientNotificationEventArgs e = new DtlsclientNotificationEventArgs();
           e.Charset = obj.IP();
           e._EventID = eventID;
           e._EventParam = eventParam;

          try {
            if (invoker != null && invoker.InvokeRequired) {
                lock(syncObj) {
                     System.IAsyncResult result = invoker.BeginInvoke(OnNotification, new Object[] {this, e});
                     //we hard-spin, waiting for a return value from the function
                     while (!result.IsCompleted)
                        zz.H(syncObj, 10);
                     invoker.EndInvoke(result);
                }
            }
            else 
                OnNotification(this, e);
          }
          catch (Exception ex) {
              zi exc = new zi(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
              if (OnError != null) {
                 DtlsclientErrorEventArgs er = new DtlsclientErrorEventArgs();
                 er._ErrorCode = exc.p();
                 er._Description = exc.W();
                 OnError(this, er);
              }
              obj.f(exc);
          }
        }

    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertNeeded(string host,string CANames) {
        if (OnTLSCertNeeded != null) {
           DtlsclientTLSCertNeededEventArgs e = new DtlsclientTLSCertNeededEventArgs();
           e.Charset = obj.IP();
           e._Host = host;
           e._CANames = CANames;

          try {
            if (invoker != null && invoker.InvokeRequired) {
                lock(syncObj) {
                     System.IAsyncResult result = invoker.BeginInvoke(OnTLSCertNeeded, new Object[] {this, e});
                     //we hard-spin, waiting for a return value from the function
                     while (!result.IsCompleted)
                        zz.H(syncObj, 10);
                     invoker.EndInvoke(result);
                }
            }
            else 
                OnTLSCertNeeded(this, e);
          }
          catch (Exception ex) {
              zi exc = new zi(ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ex.Message);
              if (OnError != null) {
                 DtlsclientErrorEventArgs er = new DtlsclientErrorEventArgs();
                 er._ErrorCode = exc.p();
                 er._Description = exc.W();
                 OnError(this, er);
              }
              obj.f(exc);
          }
        }

    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertValidate(string serverHost,string serverIP,bool[] accept) {
        if (OnTLSCertValidate != null) {
           DtlsclientTLSCertValidateEventArgs e = new DtlsclientTLSCertValidateEventArgs();
           e.Charset = obj.IP();
           e._ServerHost = serverHost;
           e._ServerIP = serverIP;
           e._Accept = accept[0];

          try {
            if (invoker != null && invoker.InvokeRequired) {
                    lock(syncObj) {
                         System.IAsyncResult result = invoker.BeginInvoke(OnTLSCertValidate, new Object[] {this, e});
                         //we hard-spin, waiting for a return value from the function
                         while (!result.IsCompleted)
                            zz.H(syncObj, 10);
                         invoker.EndInvoke(result);
                    }
            }
            else {
                    OnTLSCertValidate(this, e);
            }
          }
          catch (Exception ex) {
              zi exc = new zi(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
              if (OnError != null) {
                 DtlsclientErrorEventArgs er = new DtlsclientErrorEventArgs();
                 er._ErrorCode = exc.p();
                 er._Description = exc.W();
                 OnError(this, er);
              }
              obj.f(exc);
          }
          // Copied back after the try/catch, so a value set before a handler exception still takes
          // effect.
          accept[0] = e._Accept;
        }

    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSEstablished(string host,string version,string ciphersuite,byte[] connectionId,bool[] abort) {
        if (OnTLSEstablished != null) {
           DtlsclientTLSEstablishedEventArgs e = new DtlsclientTLSEstablishedEventArgs();
           e.Charset = obj.IP();
           e._Host = host;
           e._Version = version;
           e._Ciphersuite = ciphersuite;
           e._ConnectionId = connectionId;
           e._Abort = abort[0];

          try {
            if (invoker != null && invoker.InvokeRequired) {
                    lock(syncObj) {
                         System.IAsyncResult result = invoker.BeginInvoke(OnTLSEstablished, new Object[] {this, e});
                         //we hard-spin, waiting for a return value from the function
                         while (!result.IsCompleted)
                            zz.H(syncObj, 10);
                         invoker.EndInvoke(result);
                    }
            }
            else {
                    OnTLSEstablished(this, e);
            }
          }
          catch (Exception ex) {
              zi exc = new zi(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
              if (OnError != null) {
                 DtlsclientErrorEventArgs er = new DtlsclientErrorEventArgs();
                 er._ErrorCode = exc.p();
                 er._Description = exc.W();
                 OnError(this, er);
              }
              obj.f(exc);
          }
          // Runs after the catch, so an abort request set before a handler failure is still
          // returned.
          abort[0] = e._Abort;
        }

    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSHandshake(string host,bool[] abort) {
        if (OnTLSHandshake != null) {
           DtlsclientTLSHandshakeEventArgs e = new DtlsclientTLSHandshakeEventArgs();
           e.Charset = obj.IP();
           e._Host = host;
           e._Abort = abort[0];

          try {
            if (invoker != null && invoker.InvokeRequired) {
                    lock(syncObj) {
                         System.IAsyncResult result = invoker.BeginInvoke(OnTLSHandshake, new Object[] {this, e});
                         //we hard-spin, waiting for a return value from the function
                         while (!result.IsCompleted)
                            zz.H(syncObj, 10);
                         invoker.EndInvoke(result);
                    }
            }
            else {
                    OnTLSHandshake(this, e);
            }
          }
          catch (Exception ex) {
              zi exc = new zi(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
              if (OnError != null) {
                 DtlsclientErrorEventArgs er = new DtlsclientErrorEventArgs();
                 er._ErrorCode = exc.p();
                 er._Description = exc.W();
                 OnError(this, er);
              }
              obj.f(exc);
          }
          abort[0] = e._Abort;
        }

    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSPSK(string host,string hint) {
        if (OnTLSPSK != null) {
           DtlsclientTLSPSKEventArgs e = new DtlsclientTLSPSKEventArgs();
           e.Charset = obj.IP();
           e._Host = host;
           e._Hint = hint;

          try {
            if (invoker != null && invoker.InvokeRequired) {
                lock(syncObj) {
                     System.IAsyncResult result = invoker.BeginInvoke(OnTLSPSK, new Object[] {this, e});
                     //we hard-spin, waiting for a return value from the function
                     while (!result.IsCompleted)
                        zz.H(syncObj, 10);
                     invoker.EndInvoke(result);
                }
            }
            else 
                OnTLSPSK(this, e);
          }
          catch (Exception ex) {
              zi exc = new zi(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
              if (OnError != null) {
                 DtlsclientErrorEventArgs er = new DtlsclientErrorEventArgs();
                 er._ErrorCode = exc.p();
                 er._Description = exc.W();
                 OnError(this, er);
              }
              obj.f(exc);
          }
        }

    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSShutdown(string host) {
        if (OnTLSShutdown != null) {
           DtlsclientTLSShutdownEventArgs e = new DtlsclientTLSShutdownEventArgs();
           e.Charset = obj.IP();
           e._Host = host;

          try {
            if (invoker != null && invoker.InvokeRequired) {
                lock(syncObj) {
                     System.IAsyncResult result = invoker.BeginInvoke(OnTLSShutdown, new Object[] {this, e});
                     //we hard-spin, waiting for a return value from the function
                     while (!result.IsCompleted)
                        zz.H(syncObj, 10);
                     invoker.EndInvoke(result);
                }
            }
            else 
                OnTLSShutdown(this, e);
          }
          catch (Exception ex) {
              zi exc = new zi(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
              if (OnError != null) {
                 DtlsclientErrorEventArgs er = new DtlsclientErrorEventArgs();
                 er._ErrorCode = exc.p();
                 er._Description = exc.W();
                 OnError(this, er);
              }
              obj.f(exc);
          }
        }

    }
    #endregion

    /// <summary>
    /// List properties wrap the engine list in CertificateList with false and 0, and unwrap with
    /// GetUnderlyingObject on set. Null passes through in both directions. A zi becomes
    /// SecureBlackboxException, whereas the non-list members throw
    /// SecureBlackboxDtlsclientException.
    /// </summary>
    [Category("DTLSClient")]
    [Description("The certificates that must be rejected as trust anchors.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList BlockedCertificates
    {
        get {
            try
            {
              // The cast to QOT matters: obj.J() without it is the bool used by Connected, so the
              // cast selects a different J.
              sbx220w.QnT a = ((QOT)this.obj).J();
              return a != null ? new CertificateList(a, false, 0) : null;
            }
            catch (zi e)
            {
                throw new SecureBlackboxException(e);
            }
        }
        set {
            try
            {
                this.obj.QG(value != null ? (sbx220w.QnT)((object)value.GetUnderlyingObject()) : null);
            }
            catch (zi e)
            {
                throw new SecureBlackboxException(e);
            }
        }
    }

    /// <summary>
    /// Getter reads obj.p() and setter writes obj.Qf. Each get builds a new CertificateList around
    /// the engine list.
    /// </summary>
    [Category("DTLSClient")]
    [Description("The TLS client certificate chain.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList ClientChain
    {
        get {
            try
            {
              sbx220w.QnT a = this.obj.p();
              return a != null ? new CertificateList(a, false, 0) : null;
            }
            catch (zi e)
            {
                throw new SecureBlackboxException(e);
            }
        }
        set {
            try
            {
                this.obj.Qf(value != null ? (sbx220w.QnT)((object)value.GetUnderlyingObject()) : null);
            }
            catch (zi e)
            {
                throw new SecureBlackboxException(e);
            }
        }
    }

    [Category("DTLSClient")]
    [Description("Returns the details of the underlying network connection.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public ConnectionInfo ConnectionInfo
    {
        // Read-only. Each get builds a new ConnectionInfo around the engine object, or returns
        // null when the engine returns null.
        get
        {
        try
        {
        sbx220w.QQr a = this.obj.Qy();
        return a != null ? new ConnectionInfo(a) : null;
        }
        catch (zi e)
        {
        throw new SecureBlackboxDtlsclientException(e);
        }
        }
    }

    /// <summary>
    /// The Windows Forms designer calls ShouldSerialize methods to decide whether to write a
    /// property into generated code. Returning false means this property is never written.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeConnectionInfo()
    {
        return false;
    }

    [Category("DTLSClient")]
    [Description("Provides access to external signing and DC parameters.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    public ExternalCrypto ExternalCrypto
    {
        // Read-only wrapper around obj.QQ(). Any changes go through the returned ExternalCrypto
        // object rather than through a setter here.
        get
        {
        try
        {
        sbx220w.QOQ a = this.obj.QQ();
        return a != null ? new ExternalCrypto(a) : null;
        }
        catch (zi e)
        {
        throw new SecureBlackboxDtlsclientException(e);
        }
        }
    }

    /// <summary>
    /// Always false, so the designer never serializes ExternalCrypto.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeExternalCrypto()
    {
        return false;
    }

    [Category("DTLSClient")]
    [Description("Additional certificates for chain validation.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList KnownCertificates
    {
        // Getter reads obj.K() and setter writes obj.QO, using the same wrap, unwrap and null
        // rules as BlockedCertificates.
        get {
            try
            {
              sbx220w.QnT a = this.obj.K();
              return a != null ? new CertificateList(a, false, 0) : null;
            }
            catch (zi e)
            {
                throw new SecureBlackboxException(e);
            }
        }
        set {
            try
            {
                this.obj.QO(value != null ? (sbx220w.QnT)((object)value.GetUnderlyingObject()) : null);
            }
            catch (zi e)
            {
                throw new SecureBlackboxException(e);
            }
        }
    }

    [Category("DTLSClient")]
    [Description("Additional CRLs for chain validation.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CRLList KnownCRLs
    {
        // The list is wrapped in CRLList rather than CertificateList, and the setter casts its
        // underlying object to Qnv.
        get {
            try
            {
              sbx220w.Qnv a = this.obj.a();
              return a != null ? new CRLList(a, false, 0) : null;
            }
            catch (zi e)
            {
                throw new SecureBlackboxException(e);
            }
        }
        set {
            try
            {
                this.obj.Qw(value != null ? (sbx220w.Qnv)((object)value.GetUnderlyingObject()) : null);
            }
            catch (zi e)
            {
                throw new SecureBlackboxException(e);
            }
        }
    }

    [Category("DTLSClient")]
    [Description("Additional OCSP responses for chain validation.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public OCSPResponseList KnownOCSPs
    {
        // The list is wrapped in OCSPResponseList and is set through obj.Qr as QnH.
        get {
            try
            {
              sbx220w.QnH a = this.obj.H();
              return a != null ? new OCSPResponseList(a, false, 0) : null;
            }
            catch (zi e)
            {
                throw new SecureBlackboxException(e);
            }
        }
        set {
            try
            {
                this.obj.Qr(value != null ? (sbx220w.QnH)((object)value.GetUnderlyingObject()) : null);
            }
            catch (zi e)
            {
                throw new SecureBlackboxException(e);
            }
        }
    }

    [Category("DTLSClient")]
    [Description("The TLS server's certificate chain.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public CertificateList ServerChain
    {
        // Read-only. It is built with true as the second CertificateList argument, unlike the
        // settable lists, which pass false.
        get {
            try
            {
              sbx220w.QnT a = this.obj.E();
              return a != null ? new CertificateList(a, true, 0) : null;
            }
            catch (zi e)
            {
                throw new SecureBlackboxException(e);
            }
        }
    }

    [Category("DTLSClient")]
    [Description("Manages network connection settings.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    public SocketSettings SocketSettings
    {
        get
        {
        try
        {
        // As in BlockedCertificates, the QOT cast selects an i() that differs from obj.i(), which
        // StartTLS calls.
        sbx220w.Db a = ((QOT)this.obj).i();
        return a != null ? new SocketSettings(a) : null;
        }
        catch (zi e)
        {
        throw new SecureBlackboxDtlsclientException(e);
        }
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSocketSettings()
    {
        return false;
    }

    [Category("DTLSClient")]
    [Description("Manages TLS layer settings.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    public TLSSettings TLSSettings
    {
        get
        {
        try
        {
        // Read-only wrapper around obj.x(). Settings are changed through the returned TLSSettings
        // object.
        sbx220w.zQ a = this.obj.x();
        return a != null ? new TLSSettings(a) : null;
        }
        catch (zi e)
        {
        throw new SecureBlackboxDtlsclientException(e);
        }
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeTLSSettings()
    {
        return false;
    }

    [Category("DTLSClient")]
    [Description("A list of trusted certificates for chain validation.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList TrustedCertificates
    {
        // Getter reads obj.U() and setter writes obj.Qn, following the same null rules as the
        // other list properties.
        get {
            try
            {
              sbx220w.QnT a = this.obj.U();
              return a != null ? new CertificateList(a, false, 0) : null;
            }
            catch (zi e)
            {
                throw new SecureBlackboxException(e);
            }
        }
        set {
            try
            {
                this.obj.Qn(value != null ? (sbx220w.QnT)((object)value.GetUnderlyingObject()) : null);
            }
            catch (zi e)
            {
                throw new SecureBlackboxException(e);
            }
        }
    }

    [Category("DTLSClient")]
    [Description("Indicates whether the connection is active.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [DefaultValue(false)]
    public bool Connected
    {
        get
        {
        try
        {
        // Reports the engine's bool J(), not the QOT-cast J that BlockedCertificates uses.
        return obj.J();
        }
        catch (zi e)
        {
        throw new SecureBlackboxDtlsclientException(e);
        }
        }
    }

    [Category("DTLSClient")]
    [DefaultValue(DtlsclientErrorOrigins.eoLocal)]
    [Description("Indicates the endpoint where the error originates from.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public DtlsclientErrorOrigins ErrorOrigin
    {
        get
        {
        try
        {
        // The engine int is cast to the enum and back without a range check. An int with no
        // matching member still yields an enum value.
        return (DtlsclientErrorOrigins) obj.Y();
        }
        catch (zi e)
        {
        throw new SecureBlackboxDtlsclientException(e);
        }
        }
        set {
        try
        {
        obj.PP((int)value);
        }
        catch (zi e)
        {
        throw new SecureBlackboxDtlsclientException(e);
        }
        }
    }

    [Category("DTLSClient")]
    [Description("The severity of the error that happened.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(DtlsclientErrorSeverities.esWarning)]
    public DtlsclientErrorSeverities ErrorSeverity
    {
        get
        {
        try
        {
        // Same unchecked int-to-enum conversion as ErrorOrigin, through obj.n() and obj.PV.
        return (DtlsclientErrorSeverities) obj.n();
        }
        catch (zi e)
        {
        throw new SecureBlackboxDtlsclientException(e);
        }
        }
        set {
        try
        {
        obj.PV((int)value);
        }
        catch (zi e)
        {
        throw new SecureBlackboxDtlsclientException(e);
        }
        }
    }

    [Category("DTLSClient")]
    [Description("Reserved.")]
    [Browsable(true)]
    [DefaultValue(false)]
    public bool FIPSMode
    {
        get
        {
        try
        {
        // Uses the same zp d() and d(bool) pair the constructor uses to start this value at false.
        return ((zp)obj).d();
        }
        catch (zi e)
        {
        throw new SecureBlackboxDtlsclientException(e);
        }
        }
        set {
        try
        {
        ((zp)obj).d(value);
        }
        catch (zi e)
        {
        throw new SecureBlackboxDtlsclientException(e);
        }
        }
    }

    [Category("DTLSClient")]
    [Description("A memory buffer where the incoming data is collected.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [ReadOnly(true)]
    public byte[] OutputBytes
    {
        get
        {
        try
        {
        // Returns whatever array obj.S() gives. A zi becomes SecureBlackboxDtlsclientException.
        return this.obj.S();
        }
        catch (zi e)
        {
        throw new SecureBlackboxDtlsclientException(e);
        }
        }
    }

    [Category("DTLSClient")]
    [Description("A string where the incoming data is collected.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [DefaultValue("")]
    [ReadOnly(true)]
    public string OutputString
    {
        get
        {
        try
        {
        // String counterpart of OutputBytes, read through obj.d().
        return obj.d();
        }
        catch (zi e)
        {
        throw new SecureBlackboxDtlsclientException(e);
        }
        }
    }

    /// <summary>
    /// Exactly "NodeID" (case-sensitive) is answered by r.A() outside the try, so its exceptions
    /// are not converted. Every other string goes to the engine through zp.S.
    /// </summary>
    public string Config(string configurationString) {
        if (!rtk_pass)
        {
          // Deferred key call for instances licensed by a path that did not set rtk_pass. Each
          // public method below repeats this guard.
          f.L(860, typeof(Dtlsclient), rtk);    
          rtk_pass = true;
        }
        if (configurationString == "NodeID")
        return r.A();
        else
        try {
            return ((zp)obj).S(configurationString);
        }
        catch (zi e) {
            throw new SecureBlackboxDtlsclientException(e);
        }
    }

    /// <summary>
    /// Forwards address and port to the two-argument obj.U. Only zi is converted; other exceptions
    /// propagate unchanged.
    /// </summary>
    public void Connect(string address,int port) {
        if (!rtk_pass)
        {
          f.L(860, typeof(Dtlsclient), rtk);    
          rtk_pass = true;
        }
        try {
            obj.U(address, port);
        }
        catch (zi e) {
            throw new SecureBlackboxDtlsclientException(e);
        }
    }

    /// <summary>
    /// Forwards to the parameterless obj.f. This is a different overload from the obj.f(zi) that
    /// the Fire methods use to report handler failures.
    /// </summary>
    public void Disconnect() {
        if (!rtk_pass)
        {
          f.L(860, typeof(Dtlsclient), rtk);    
          rtk_pass = true;
        }
        try {
            obj.f();
        }
        catch (zi e) {
            throw new SecureBlackboxDtlsclientException(e);
        }
    }

    /// <summary>
    /// Returns the engine's string result for the action unchanged.
    /// </summary>
    public string DoAction(string actionID,string actionParams) {
        if (!rtk_pass)
        {
          f.L(860, typeof(Dtlsclient), rtk);    
          rtk_pass = true;
        }
        try {
            return obj.kA(actionID, actionParams);
        }
        catch (zi e) {
            throw new SecureBlackboxDtlsclientException(e);
        }
    }

    /// <summary>
    /// Forwards label, context and length. This method returns nothing to the caller.
    /// </summary>
    public void ExportKeyMaterial(string lbl,byte[] context,int len) {
        if (!rtk_pass)
        {
          f.L(860, typeof(Dtlsclient), rtk);    
          rtk_pass = true;
        }
        try {
            obj.G(lbl, context, len);
        }
        catch (zi e) {
            throw new SecureBlackboxDtlsclientException(e);
        }
    }

    /// <summary>
    /// Passes the buffer to obj.d(byte[]).
    /// </summary>
    public void ProcessPlainData(byte[] buffer) {
        if (!rtk_pass)
        {
          f.L(860, typeof(Dtlsclient), rtk);    
          rtk_pass = true;
        }
        try {
            obj.d(buffer);
        }
        catch (zi e) {
            throw new SecureBlackboxDtlsclientException(e);
        }
    }

    /// <summary>
    /// Forwards size to obj.i(int), a separate overload from the parameterless obj.i() that
    /// StartTLS calls.
    /// </summary>
    public void ReceiveAllData(int size) {
        if (!rtk_pass)
        {
          f.L(860, typeof(Dtlsclient), rtk);    
          rtk_pass = true;
        }
        try {
            obj.i(size);
        }
        catch (zi e) {
            throw new SecureBlackboxDtlsclientException(e);
        }
    }

    /// <summary>
    /// Forwards size to obj.l.
    /// </summary>
    public void ReceiveData(int size) {
        if (!rtk_pass)
        {
          f.L(860, typeof(Dtlsclient), rtk);    
          rtk_pass = true;
        }
        try {
            obj.l(size);
        }
        catch (zi e) {
            throw new SecureBlackboxDtlsclientException(e);
        }
    }

    /// <summary>
    /// Forwards size and the receiveAll flag to the two-argument obj.K.
    /// </summary>
    public void ReceivePlainData(int size,bool receiveAll) {
        if (!rtk_pass)
        {
          f.L(860, typeof(Dtlsclient), rtk);    
          rtk_pass = true;
        }
        try {
            obj.K(size, receiveAll);
        }
        catch (zi e) {
            throw new SecureBlackboxDtlsclientException(e);
        }
    }

    /// <summary>
    /// Sends the buffer through obj.J(byte[]), not the bool J() that Connected reads.
    /// </summary>
    public void SendData(byte[] buffer) {
        if (!rtk_pass)
        {
          f.L(860, typeof(Dtlsclient), rtk);    
          rtk_pass = true;
        }
        try {
            obj.J(buffer);
        }
        catch (zi e) {
            throw new SecureBlackboxDtlsclientException(e);
        }
    }

    /// <summary>
    /// Returns the engine's bool result from obj.M unchanged.
    /// </summary>
    public bool SendKeepAlive() {
        if (!rtk_pass)
        {
          f.L(860, typeof(Dtlsclient), rtk);    
          rtk_pass = true;
        }
        try {
            return obj.M();
        }
        catch (zi e) {
            throw new SecureBlackboxDtlsclientException(e);
        }
    }

    /// <summary>
    /// Uses obj.K(byte[]), an overload distinct from the K(int, bool) used by ReceivePlainData.
    /// </summary>
    public void SendPlainData(byte[] buffer) {
        if (!rtk_pass)
        {
          f.L(860, typeof(Dtlsclient), rtk);    
          rtk_pass = true;
        }
        try {
            obj.K(buffer);
        }
        catch (zi e) {
            throw new SecureBlackboxDtlsclientException(e);
        }
    }

    /// <summary>
    /// Uses the one-argument obj.U(string), not the U(string, int) that Connect calls.
    /// </summary>
    public void SendText(string text) {
        if (!rtk_pass)
        {
          f.L(860, typeof(Dtlsclient), rtk);    
          rtk_pass = true;
        }
        try {
            obj.U(text);
        }
        catch (zi e) {
            throw new SecureBlackboxDtlsclientException(e);
        }
    }

    /// <summary>
    /// Calls the parameterless obj.i(). A zi becomes SecureBlackboxDtlsclientException.
    /// </summary>
    public void StartTLS() {
        if (!rtk_pass)
        {
          f.L(860, typeof(Dtlsclient), rtk);    
          rtk_pass = true;
        }
        try {
            obj.i();
        }
        catch (zi e) {
            throw new SecureBlackboxDtlsclientException(e);
        }
    }

    /// <summary>
    /// Forwards quiet to obj.PA. As in every method here, only zi is converted.
    /// </summary>
    public void StopTLS(bool quiet) {
        if (!rtk_pass)
        {
          f.L(860, typeof(Dtlsclient), rtk);    
          rtk_pass = true;
        }
        try {
            obj.PA(quiet);
        }
        catch (zi e) {
            throw new SecureBlackboxDtlsclientException(e);
        }
    }
}
}
