/*
 * Exposes a KMIP server as a Windows Forms component that forwards to a wrapped object, `obj`. The
 * constructor creates that object with the shared `syncObj` lock, applies the starting settings,
 * then picks a license check based on context. Public properties and methods forward to `obj` and
 * turn its `zi` errors into component exceptions; before their first forward, the methods make one
 * key-check call unless one has already run. Each public `Fire*` method raises one event. It
 * copies its arguments into a new args object, runs the handler either directly or on the
 * `InvokeThrough` control's thread, and copies the fields a handler may edit back into the
 * one-element arrays it was given. If a handler throws, the exception is wrapped, reported through
 * `OnError` when a handler is attached, and then passed to `obj.f`.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Windows.Forms;
using sbx220w;
namespace nsoftware.SecureBlackbox
{
  /// <summary>
  /// Licensing goes through `LicenseManager` with the provider type named here, and `OnRequest` is
  /// the event the designer opens by default.
  /// </summary>
  [LicenseProvider(typeof(KmipserverExtraValues))]
  [System.ComponentModel.DefaultEvent("OnRequest")]
  public class Kmipserver : Component, global::System.IDisposable, sbx220w.QvU, sbx220w.za
  {
    /// <summary>
    /// This private token is passed to `LicenseManager.LockContext` and `UnlockContext`, so only
    /// this class can release the temporary license context its constructor installs.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    private static object httpCtx = null;
    private static object GetHttpContextBase()
    {
        return null;
    }
    /// <summary>
    /// Returns the cached context, or the base lookup when none is cached. Any exception becomes
    /// null, so checking for a web context never makes the constructor throw.
    /// </summary>
    private static object GetHttpContext()
    {
        try
        {
            return httpCtx ?? GetHttpContextBase();
        }
        catch (System.Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// The wrapped object that every property, method and error path forwards to. It is created in
    /// the constructor and disposed in `MyDispose`.
    /// </summary>
    private QvK obj;
    /// <summary>
    /// One lock object, given to the wrapped object at construction and locked by the `Fire*`
    /// methods while they wait for a marshalled handler, so both sides use the same monitor.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// The runtime key. It comes from the constructor, the `RuntimeLicense` setter or a lazy load
    /// in its getter, and stays null when none was found.
    /// </summary>
    private string rtk;
    /// <summary>
    /// True once a key check has run. The public methods test it and call `f.L` with the current
    /// key only while it is false, so that call happens at most once per instance unless something
    /// resets it.
    /// </summary>
    private bool rtk_pass;
        
    /// <summary>
    /// The `License` returned by the plain `LicenseManager.Validate` branch of the constructor,
    /// kept so `MyDispose` can release it. It stays null on the other branches.
    /// </summary>
    private License lob = null;

    /// <summary>
    /// Each shorter constructor chains to the two-argument one, passing null for the container or
    /// key it leaves out.
    /// </summary>
    public Kmipserver() : this(null, null)
    {
    }
    public Kmipserver(string rtk) : this(null, rtk)
    {
    }
    public Kmipserver(IContainer container) : this(container, null)
    {
    }
    public Kmipserver(IContainer container, string rtk) : base()
    {
      // A container-owned component is disposed along with its container. Without a container, the
      // caller must dispose it.
      if(container != null)
      {
        container.Add(this);
      }
      c.L();
      // Initial setup of the wrapped object. `zi` errors raised here are caught and ignored, so
      // construction always goes on to the license step, even if only some settings were applied.
      try
      {
      // The same lock object goes to the wrapped object and is kept in `syncObj`, so event
      // marshalling and the wrapped object synchronize on one monitor.
      syncObj = new object();
      obj = new QvK(this, syncObj);
      // The starting values go through the same members the property setters use: `l` for
      // `EncoderType`, `d(bool)` for `FIPSMode`, `b` for `Port` and `i` for `StorageFileName`.
      // FIPS off, port 5696 and an empty path match the `DefaultValue` attributes on those
      // properties.
      obj.l(0);
      obj.d(false);
      obj.b(5696);
      obj.i("");

      }
      catch (zi)
      {
      }
            // The license path is chosen in this order. If `Qyy.H()` returns true, no check runs.
            // Otherwise an explicit key wins, then a check under a temporary context when a web
            // context exists at runtime, and otherwise a plain `Validate`.
            if (Qyy.H())
            {
                rtk_pass = true;
            }
            else
            {
                // An explicit key is stored, passed to `f.L`, and marks `rtk_pass` true, so the
                // public methods don't repeat that call later.
                if (rtk != null)
                {
                    this.rtk = rtk;
                    f.L(212, typeof(Kmipserver), rtk);
                    rtk_pass = true;
                    c.A(rtk);
                }
                else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
                {
                    // `LicenseManager.CurrentContext` is process-wide, so locking on the
                    // `LicenseManager` type serializes this swap with other code that uses the
                    // same lock.
                    lock (typeof(LicenseManager))
                    {
                        LicenseContext oldContext = LicenseManager.CurrentContext;
                        // Any exception from validation in this branch is ignored, and `lob` stays
                        // null because the `Validate` result isn't stored here.
                        try
                        {
                            // A custom context is installed, then locked with `licenseManagerLock`
                            // so no other code can replace it while `Validate` runs.
                            LicenseManager.CurrentContext = new O();
                            LicenseManager.LockContext(licenseManagerLock);
                            LicenseManager.Validate(typeof(Kmipserver), this);
                        }
                        catch (System.Exception)
                        {
                        }
                        finally
                        {
                            // Unlocking has to come before restoring the old context, because
                            // setting `CurrentContext` while it is locked throws
                            // `InvalidOperationException`.
                            LicenseManager.UnlockContext(licenseManagerLock);
                            LicenseManager.CurrentContext = oldContext;
                        }
                    }
                }
                else
                {
                    // `Validate` throws `LicenseException` when no valid license is granted, which
                    // makes construction fail here. A granted license is kept for disposal.
                    lob = LicenseManager.Validate(typeof(Kmipserver), this);
                }
            }
    }
    /// <summary>
    /// Disposes `lob` and then the wrapped object. Setting `lob` to null makes a repeated call skip
    /// the license's second `Dispose`.
    /// </summary>
    private void MyDispose()
    {
      if(lob != null)
      {
        lob.Dispose();
        lob = null;
      }
      if(obj != null)
        obj.Dispose();
    }


    /// <summary>
    /// The getter returns the cached key or tries a one-time load through `f.S`. The setter treats
    /// "-" as a reset and any other non-empty value as a replacement; null and empty values change
    /// nothing.
    /// </summary>
    [Category("KMIPServer")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [DefaultValue("")]
    public string RuntimeLicense
    {
        get
        {
            // A non-empty cached key returns immediately, with no further lookup and no `c.A`
            // call.
            if(rtk != null && rtk.Length > 0)
                return rtk;
            // If the lookup throws, the assignment never happens and `rtk` keeps its previous
            // value, so the getter still returns normally.
            try
            {
                int f_sec = 0;
                rtk = f.S(212, typeof(Kmipserver), ref f_sec);           
            }
            catch (System.Exception)
            {                
            }
            if (!string.IsNullOrEmpty(rtk))
            {
                c.A(rtk);
            }
            // Null becomes an empty string, so callers never see null: when no key is found, the
            // getter returns "".
            return rtk == null ? "" : rtk;
        }

        set
        {
            // "-" drops the stored key and passes "" to `c.A`. For example, setting "-" then
            // reading makes the getter try `f.S` again, because `rtk` is null.
            if (value == "-")
            {
                rtk = null;
                c.A("");
            }
            else if(value != null && value.Length > 0)
            {
              rtk = value;
              c.A(rtk);
            }
        }
    }
    /// <summary>
    /// `MyDispose` runs inside `try`, so `base.Dispose` still runs even if releasing the license or
    /// the wrapped object throws.
    /// </summary>
    protected override void Dispose(bool disposing) 
    {
      try
      {
        MyDispose();
      }
      finally
      {
        base.Dispose(disposing);
      }
    }

    /// <summary>
    /// A fixed informational string for the property grid. The setter's empty body means
    /// assignments are accepted and ignored.
    /// </summary>
    [ParenthesizePropertyName(true)]
    [DefaultValue("SecureBlackbox 2022 - www.nsoftware.com")]
    [Description("Information about the component. Click to visit the product web page.")]
    [Editor(typeof(AboutKmipserverTypeEditor), typeof(UITypeEditor))]
    public string About
    {
      get
      {
        return "SecureBlackbox 2022 [Build 8874]";
      }
      set
      {
      }
    }


    /// <summary>
    /// Each event below is raised only by its matching `Fire*` method, and only when at least one
    /// handler is attached.
    /// </summary>
    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;

    [Description("Signifies completion of certificate generation.")]
    public event OnAfterGenerateCertHandler OnAfterGenerateCert;

    [Description("Signifies completion of key generation.")]
    public event OnAfterGenerateKeyHandler OnAfterGenerateKey;

    /// <summary>
    /// Handlers decide through the args' `_Allow` value. It starts from the caller's `allow[0]`,
    /// and whatever a handler leaves there is written back.
    /// </summary>
    [Description("Fires when a connected client makes an authentication attempt.")]
    public event OnAuthAttemptHandler OnAuthAttempt;

    [Description("Fires when a certificate generation request is received.")]
    public event OnBeforeGenerateCertHandler OnBeforeGenerateCert;

    /// <summary>
    /// Handlers can change the algorithm, key length and default curve in the args;
    /// `FireBeforeGenerateKey` copies all three back to the caller.
    /// </summary>
    [Description("Fires when a key generation request is received.")]
    public event OnBeforeGenerateKeyHandler OnBeforeGenerateKey;

    /// <summary>
    /// Handlers set the args' `_Remove` flag, which is copied back into the caller's `remove[0]`.
    /// </summary>
    [Description("Fires when an object destruction request is received.")]
    public event OnDestroyActionHandler OnDestroyAction;

    /// <summary>
    /// Also raised from the `catch` block of every other `Fire*` method, carrying the code and text
    /// of the wrapped handler exception.
    /// </summary>
    [Description("Information about any errors that occur during KMIP operations.")]
    public event OnErrorHandler OnError;

    /// <summary>
    /// Handlers place their result in the args' `_SignedData`, which is copied back into
    /// `signedData[0]`.
    /// </summary>
    [Description("Handles remote or external signing initiated by the server protocol.")]
    public event OnExternalSignHandler OnExternalSign;

    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;

    /// <summary>
    /// Handlers can set the args' `_Reject` flag, which is copied back into `reject[0]`.
    /// </summary>
    [Description("Fires when a request is received from the client.")]
    public event OnRequestHandler OnRequest;
    /// <summary>
    /// When this is set to a control whose `InvokeRequired` is true, the `Fire*` methods run
    /// handlers on that control's thread and wait for them. When it is null, or the call is already
    /// on that thread, handlers run directly on the calling thread.
    /// </summary>
    [DefaultValue(null), Browsable(true)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public global::System.Windows.Forms.Control InvokeThrough
    {
      get { return this.invoker; }
      set { this.invoker = value; }
    }
    private global::System.Windows.Forms.Control invoker;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot
    {
      // Both accessors pass straight through to the wrapped object and touch no field of this
      // class.
      get { return this.obj.O(); }
      set { this.obj.a(value); }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj)
    {
        if (OnSupercoreIntercept != null)
        {
            KmipserverSupercoreInterceptEventArgs e = new KmipserverSupercoreInterceptEventArgs();
            e.Charset = this.obj.IP();
            e._opId = (System.Int32)(opId);
            e._id = (System.String)(id);
            e._obj = sbbObj;
            object obj = null;
            try
            {
                // Handlers are marshalled only when a control is set and the current thread
                // doesn't own it. Otherwise they are invoked synchronously right here.
                if (invoker != null && invoker.InvokeRequired)
                {
                    // `syncObj` is held for the whole wait. `BeginInvoke` queues the handler on
                    // the control's thread, the loop checks `IsCompleted` and calls `zz.H(syncObj,
                    // 10)` between checks, and `EndInvoke` then completes the call.
                    lock (obj = syncObj)
                    {
                        global::System.IAsyncResult result = this.invoker.BeginInvoke(OnSupercoreIntercept, new object[] { this, e });
                        while (!result.IsCompleted) zz.H(syncObj, 10);
                        this.invoker.EndInvoke(result);
                    }
                }
                else
                    OnSupercoreIntercept(this, e);
            }
            catch(System.Exception ex)
            {
                // The handler's exception is wrapped with -1 and a message naming the event.
                // `OnError` receives the wrapped exception's `p()` and `W()` values, not the raw
                // exception.
                zi e_zi = new zi(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
                if (OnError != null)
                {
                  // `OnError` is raised directly on the current thread here, without
                  // `InvokeThrough`, and no `Charset` is set on these args.
                  KmipserverErrorEventArgs event_e = new KmipserverErrorEventArgs();
                  
                    event_e._ErrorCode = e_zi.p();
                    event_e._Description = e_zi.W();
                    OnError(this, event_e);
                }
                // The wrapped object receives the error after `OnError` runs, whether or not an
                // `OnError` handler is attached.
                this.obj.f(e_zi);
            }
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAfterGenerateCert(long connectionId, string uniqueIdentifier)
    {
        if (OnAfterGenerateCert != null)
        {
            KmipserverAfterGenerateCertEventArgs e = new KmipserverAfterGenerateCertEventArgs();
            e.Charset = this.obj.IP();
            e._ConnectionId = (System.Int64)(connectionId);
            e._UniqueIdentifier = (System.String)(uniqueIdentifier);
            object obj = null;
            try
            {
                if (invoker != null && invoker.InvokeRequired)
                {
                    lock (obj = syncObj)
                    {
                        global::System.IAsyncResult result = this.invoker.BeginInvoke(OnAfterGenerateCert, new object[] { this, e });
                        while (!result.IsCompleted) zz.H(syncObj, 10);
                        this.invoker.EndInvoke(result);
                    }
                }
                else
                    OnAfterGenerateCert(this, e);
            }
            catch(System.Exception ex)
            {
                zi e_zi = new zi(ex, -1, "An unhandled error occurred in the AfterGenerateCert event handler: " + ex.Message);
                if (OnError != null)
                {
                  KmipserverErrorEventArgs event_e = new KmipserverErrorEventArgs();
                  
                    event_e._ErrorCode = e_zi.p();
                    event_e._Description = e_zi.W();
                    OnError(this, event_e);
                }
                this.obj.f(e_zi);
            }
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAfterGenerateKey(long connectionId, string uniqueIdentifier)
    {
        if (OnAfterGenerateKey != null)
        {
            KmipserverAfterGenerateKeyEventArgs e = new KmipserverAfterGenerateKeyEventArgs();
            e.Charset = this.obj.IP();
            e._ConnectionId = (System.Int64)(connectionId);
            e._UniqueIdentifier = (System.String)(uniqueIdentifier);
            object obj = null;
            try
            {
                if (invoker != null && invoker.InvokeRequired)
                {
                    lock (obj = syncObj)
                    {
                        global::System.IAsyncResult result = this.invoker.BeginInvoke(OnAfterGenerateKey, new object[] { this, e });
                        while (!result.IsCompleted) zz.H(syncObj, 10);
                        this.invoker.EndInvoke(result);
                    }
                }
                else
                    OnAfterGenerateKey(this, e);
            }
            catch(System.Exception ex)
            {
                zi e_zi = new zi(ex, -1, "An unhandled error occurred in the AfterGenerateKey event handler: " + ex.Message);
                if (OnError != null)
                {
                  KmipserverErrorEventArgs event_e = new KmipserverErrorEventArgs();
                  
                    event_e._ErrorCode = e_zi.p();
                    event_e._Description = e_zi.W();
                    OnError(this, event_e);
                }
                this.obj.f(e_zi);
            }
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAuthAttempt(long connectionId, string username, string password, bool[] allow)
    {
        if (OnAuthAttempt != null)
        {
            KmipserverAuthAttemptEventArgs e = new KmipserverAuthAttemptEventArgs();
            e.Charset = this.obj.IP();
            e._ConnectionId = (System.Int64)(connectionId);
            e._Username = (System.String)(username);
            e._Password = (System.String)(password);
            e._Allow = (System.Boolean)(allow[0]);
            object obj = null;
            try
            {
                if (invoker != null && invoker.InvokeRequired)
                {
                    lock (obj = syncObj)
                    {
                        global::System.IAsyncResult result = this.invoker.BeginInvoke(OnAuthAttempt, new object[] { this, e });
                        while (!result.IsCompleted) zz.H(syncObj, 10);
                        this.invoker.EndInvoke(result);
                    }
                }
                else
                    OnAuthAttempt(this, e);
            }
            catch(System.Exception ex)
            {
                zi e_zi = new zi(ex, -1, "An unhandled error occurred in the AuthAttempt event handler: " + ex.Message);
                if (OnError != null)
                {
                  KmipserverErrorEventArgs event_e = new KmipserverErrorEventArgs();
                  
                    event_e._ErrorCode = e_zi.p();
                    event_e._Description = e_zi.W();
                    OnError(this, event_e);
                }
                this.obj.f(e_zi);
            }
            // The write-back happens even after a handler exception. For example, if `allow[0]`
            // was false and the handler set `Allow` to true before throwing, `allow[0]` becomes
            // true.
            allow[0] = e._Allow;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBeforeGenerateCert(long connectionId)
    {
        if (OnBeforeGenerateCert != null)
        {
            KmipserverBeforeGenerateCertEventArgs e = new KmipserverBeforeGenerateCertEventArgs();
            e.Charset = this.obj.IP();
            e._ConnectionId = (System.Int64)(connectionId);
            object obj = null;
            try
            {
                if (invoker != null && invoker.InvokeRequired)
                {
                    lock (obj = syncObj)
                    {
                        global::System.IAsyncResult result = this.invoker.BeginInvoke(OnBeforeGenerateCert, new object[] { this, e });
                        while (!result.IsCompleted) zz.H(syncObj, 10);
                        this.invoker.EndInvoke(result);
                    }
                }
                else
                    OnBeforeGenerateCert(this, e);
            }
            catch(System.Exception ex)
            {
                zi e_zi = new zi(ex, -1, "An unhandled error occurred in the BeforeGenerateCert event handler: " + ex.Message);
                if (OnError != null)
                {
                  KmipserverErrorEventArgs event_e = new KmipserverErrorEventArgs();
                  
                    event_e._ErrorCode = e_zi.p();
                    event_e._Description = e_zi.W();
                    OnError(this, event_e);
                }
                this.obj.f(e_zi);
            }
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBeforeGenerateKey(long connectionId, string[] keyAlgorithm, int[] keyLength, string[] defaultECCurve)
    {
        if (OnBeforeGenerateKey != null)
        {
            KmipserverBeforeGenerateKeyEventArgs e = new KmipserverBeforeGenerateKeyEventArgs();
            e.Charset = this.obj.IP();
            e._ConnectionId = (System.Int64)(connectionId);
            e._KeyAlgorithm = (System.String)(keyAlgorithm[0]);
            e._KeyLength = (System.Int32)(keyLength[0]);
            e._DefaultECCurve = (System.String)(defaultECCurve[0]);
            object obj = null;
            try
            {
                if (invoker != null && invoker.InvokeRequired)
                {
                    lock (obj = syncObj)
                    {
                        global::System.IAsyncResult result = this.invoker.BeginInvoke(OnBeforeGenerateKey, new object[] { this, e });
                        while (!result.IsCompleted) zz.H(syncObj, 10);
                        this.invoker.EndInvoke(result);
                    }
                }
                else
                    OnBeforeGenerateKey(this, e);
            }
            catch(System.Exception ex)
            {
                zi e_zi = new zi(ex, -1, "An unhandled error occurred in the BeforeGenerateKey event handler: " + ex.Message);
                if (OnError != null)
                {
                  KmipserverErrorEventArgs event_e = new KmipserverErrorEventArgs();
                  
                    event_e._ErrorCode = e_zi.p();
                    event_e._Description = e_zi.W();
                    OnError(this, event_e);
                }
                this.obj.f(e_zi);
            }
            // All three values are copied back after the `try` block, including after a handler
            // exception, so partial edits made before the throw reach the caller.
            keyAlgorithm[0] = e._KeyAlgorithm;
            keyLength[0] = e._KeyLength;
            defaultECCurve[0] = e._DefaultECCurve;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDestroyAction(long connectionId, string uniqueIdentifier, int objectType, int objectState, bool[] remove)
    {
        if (OnDestroyAction != null)
        {
            KmipserverDestroyActionEventArgs e = new KmipserverDestroyActionEventArgs();
            e.Charset = this.obj.IP();
            e._ConnectionId = (System.Int64)(connectionId);
            e._UniqueIdentifier = (System.String)(uniqueIdentifier);
            e._ObjectType = (System.Int32)(objectType);
            e._ObjectState = (System.Int32)(objectState);
            e._Remove = (System.Boolean)(remove[0]);
            object obj = null;
            try
            {
                if (invoker != null && invoker.InvokeRequired)
                {
                    lock (obj = syncObj)
                    {
                        global::System.IAsyncResult result = this.invoker.BeginInvoke(OnDestroyAction, new object[] { this, e });
                        while (!result.IsCompleted) zz.H(syncObj, 10);
                        this.invoker.EndInvoke(result);
                    }
                }    
                else
                    OnDestroyAction(this, e);
            }
            catch(System.Exception ex)
            {
                zi e_zi = new zi(ex, -1, "An unhandled error occurred in the DestroyAction event handler: " + ex.Message);
                if (OnError != null)
                {
                  KmipserverErrorEventArgs event_e = new KmipserverErrorEventArgs();
                  
                    event_e._ErrorCode = e_zi.p();
                    event_e._Description = e_zi.W();
                    OnError(this, event_e);
                }
                this.obj.f(e_zi);
            }
            remove[0] = e._Remove;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description)
    {
        if (OnError != null)
        {
            KmipserverErrorEventArgs e = new KmipserverErrorEventArgs();
            e.Charset = this.obj.IP();
            e._ErrorCode = (System.Int32)(errorCode);
            e._Description = (System.String)(description);
            object obj = null;
            try
            {
                if (invoker != null && invoker.InvokeRequired)
                {
                    lock (obj = syncObj)
                    {
                        global::System.IAsyncResult result = this.invoker.BeginInvoke(OnError, new object[] { this, e });
                        while (!result.IsCompleted) zz.H(syncObj, 10);
                        this.invoker.EndInvoke(result);
                    }
                }
                else
                    OnError(this, e);
            }
            catch(System.Exception ex)
            {
                zi e_zi = new zi(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                this.obj.f(e_zi);
            }
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
    {
        if (OnExternalSign != null)
        {
            KmipserverExternalSignEventArgs e = new KmipserverExternalSignEventArgs();
            e.Charset = this.obj.IP();
            e._ConnectionID = (System.Int64)(connectionID);
            e._OperationId = (System.String)(operationId);
            e._HashAlgorithm = (System.String)(hashAlgorithm);
            e._Pars = (System.String)(pars);
            e._Data = (System.String)(data);
            e._SignedData = (System.String)(signedData[0]);
            object obj = null;
            try
            {
                if (invoker != null && invoker.InvokeRequired)
                {
                    lock (obj = syncObj)
                    {
                        global::System.IAsyncResult result = this.invoker.BeginInvoke(OnExternalSign, new object[] { this, e });
                        while (!result.IsCompleted) zz.H(syncObj, 10);
                        this.invoker.EndInvoke(result);
                    }
                }
                else
                    OnExternalSign(this, e);
            }
            catch(System.Exception ex)
            {
                zi e_zi = new zi(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
                if (OnError != null)
                {
                  KmipserverErrorEventArgs event_e = new KmipserverErrorEventArgs();
                  
                    event_e._ErrorCode = e_zi.p();
                    event_e._Description = e_zi.W();
                    OnError(this, event_e);
                }
                this.obj.f(e_zi);
            }
            signedData[0] = e._SignedData;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam)
    {
        if (OnNotification != null)
        {
            KmipserverNotificationEventArgs e = new KmipserverNotificationEventArgs();
            e.Charset = this.obj.IP();
            e._EventID = (System.String)(eventID);
            e._EventParam = (System.String)(eventParam);
            object obj = null;
            try
            {
                if (invoker != null && invoker.InvokeRequired)
                {
                    lock (obj = syncObj)
                    {
                        global::System.IAsyncResult result = this.invoker.BeginInvoke(OnNotification, new object[] { this, e });
                        while (!result.IsCompleted) zz.H(syncObj, 10);
                        this.invoker.EndInvoke(result);
                    }
                }
                else
                    OnNotification(this, e);
            }
            catch(System.Exception ex)
            {
                zi e_zi = new zi(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
                if (OnError != null)
                {
                  KmipserverErrorEventArgs event_e = new KmipserverErrorEventArgs();
                  
                    event_e._ErrorCode = e_zi.p();
                    event_e._Description = e_zi.W();
                    OnError(this, event_e);
                }
                this.obj.f(e_zi);
            }
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRequest(long connectionId, string operation, string username, bool[] reject)
    {
        if (OnRequest != null)
        {
            KmipserverRequestEventArgs e = new KmipserverRequestEventArgs();
            e.Charset = this.obj.IP();
            e._ConnectionId = (System.Int64)(connectionId);
            e._Operation = (System.String)(operation);
            e._Username = (System.String)(username);
            e._Reject = (System.Boolean)(reject[0]);
            object obj = null;
            try
            {
                if (invoker != null && invoker.InvokeRequired)
                {
                    lock (obj = syncObj)
                    {
                        global::System.IAsyncResult result = this.invoker.BeginInvoke(OnRequest, new object[] { this, e });
                        while (!result.IsCompleted) zz.H(syncObj, 10);
                        this.invoker.EndInvoke(result);
                    }
                }
                else
                    OnRequest(this, e);
            }
            catch(System.Exception ex)
            {
                zi e_zi = new zi(ex, -1, "An unhandled error occurred in the Request event handler: " + ex.Message);
                if (OnError != null)
                {
                  KmipserverErrorEventArgs event_e = new KmipserverErrorEventArgs();
                  
                    event_e._ErrorCode = e_zi.p();
                    event_e._Description = e_zi.W();
                    OnError(this, event_e);
                }
                this.obj.f(e_zi);
            }
            reject[0] = e._Reject;
        }
    }

    [Category("KMIPServer")]
    [Description("The default CA certificate.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Certificate CACertificate
    {
        get
        {
            try
            {
                sbx220w.Qnc retobj = this.obj.Dw();
                return retobj != null ? new Certificate(retobj) : null;
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxKmipserverException((zi) __ex);
            }
        }
        set
        {
            try
            {
                this.obj.J(value != null ? (sbx220w.Qnc) value.Unwrap() : null);
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxKmipserverException((zi) __ex);
            }
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeCACertificate()
    {
        return this.CACertificate != null;
    }

    [Category("KMIPServer")]
    [Description("The received certificate request.")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public CertificateRequest CertificateRequest
    {
        get
        {
            try
            {
                sbx220w.ba retobj = this.obj.DG();
                return retobj != null ? new CertificateRequest(retobj) : null;
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxKmipserverException((sbx220w.zi) __ex);
            }
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeCertificateRequest()
    {
        return false;
    }

    [Category("KMIPServer")]
    [Description("A database of certificates managed by the server.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList CertStorage
    {
        get
        {
            try
            {
                sbx220w.QnT retobj = this.obj.De();
                return retobj != null ? new CertificateList(retobj, false, 0) : null;
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxException((sbx220w.zi) __ex);
            }
        }
        set
        {
            try
            {
                this.obj.K(value != null ? (sbx220w.QnT) value.GetUnderlyingObject() : null);
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxException((sbx220w.zi) __ex);
            }
        }
    }

    [Category("KMIPServer")]
    [Description("Provides access to external signing and DC parameters.")]
    [Browsable(true)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public ExternalCrypto ExternalCrypto
    {
        get
        {
            try
            {
                sbx220w.QOQ retobj = this.obj.Du();
                return retobj != null ? new ExternalCrypto(retobj) : null;
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxKmipserverException((zi) __ex);
            }
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeExternalCrypto()
    {
        return false;
    }

    [Category("KMIPServer")]
    [Description("Contains the certificate that has just been generated.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Certificate GeneratedCert
    {
        get
        {
            try
            {
                sbx220w.Qnc retobj = this.obj.DP();
                return retobj != null ? new Certificate(retobj) : null;
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxKmipserverException((sbx220w.zi) __ex);
            }
        }
        set
        {
            try
            {
                this.obj.d(value != null ? (sbx220w.Qnc) value.Unwrap() : null);
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxKmipserverException((sbx220w.zi) __ex);
            }
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeGeneratedCert()
    {
        return this.GeneratedCert != null;
    }

    [Category("KMIPServer")]
    [Description("Manages network connection settings.")]
    [Browsable(true)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public SocketSettings SocketSettings
    {
        get
        {
            try
            {
                sbx220w.Db retobj = this.obj.Dm();
                return retobj != null ? new SocketSettings(retobj) : null;
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxKmipserverException((zi) __ex);
            }
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSocketSettings()
    {
        return false;
    }

    [Category("KMIPServer")]
    [Description("Manages TLS layer settings.")]
    [Browsable(true)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public TLSSettings TLSSettings
    {
        get
        {
            try
            {
                sbx220w.zQ retobj = this.obj.Do();
                return retobj != null ? new TLSSettings(retobj) : null;
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxKmipserverException((sbx220w.zi) __ex);
            }
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeTLSSettings()
    {
        return false;
    }

    [Category("KMIPServer")]
    [Description("A database of registered users.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public UserAccountList Users
    {
        get
        {
            try
            {
                sbx220w.QJs retobj = this.obj.Ds();
                return retobj != null ? new UserAccountList(retobj, false, 0) : null;
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxException((sbx220w.zi) __ex);
            }
        }
        set
        {
            try
            {
                this.obj.U(value != null ? (sbx220w.QJs) value.GetUnderlyingObject() : null);
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxException((sbx220w.zi) __ex);
            }
        }
    }

    [Category("KMIPServer")]
    [Description("Indicates if the KMIP server is active and listening to incoming connections.")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DefaultValue(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Active
    {
      get
      {
        try
        {
          return this.obj.DA();
        }
        catch (sbx220w.zi __ex)
        {
          throw new SecureBlackboxKmipserverException((zi) __ex);
        }
      }
    }

    [Category("KMIPServer")]
    [Description("Specifies the KMIP encoder type.")]
    [Browsable(true)]
    [DefaultValue(KmipserverEncoderTypes.etTTLV)]
    public KmipserverEncoderTypes EncoderType
    {
      get
      {
        try
        {
          return (KmipserverEncoderTypes) this.obj.DT();
        }
        catch (sbx220w.zi __ex)
        {
          throw new SecureBlackboxKmipserverException((zi) __ex);
        }
      }
      set
      {
        try
        {
          this.obj.l((int) value);
        }
        catch (sbx220w.zi __ex)
        {
          throw new SecureBlackboxKmipserverException((zi) __ex);
        }
      }
    }

    [Category("KMIPServer")]
    [Description("Reserved.")]
    [Browsable(true)]
    [DefaultValue(false)]
    public bool FIPSMode
    {
      get
      {
        try
        {
          return this.obj.d();
        }
        catch (sbx220w.zi __ex)
        {
          throw new SecureBlackboxKmipserverException((zi) __ex);
        }
      }
      set
      {
        try
        {
          this.obj.d(value);
        }
        catch (sbx220w.zi __ex)
        {
          throw new SecureBlackboxKmipserverException((zi) __ex);
        }
      }
    }

    [Category("KMIPServer")]
    [Description("A port to listen for connections on.")]
    [Browsable(true)]
    [DefaultValue(5696)]
    public int Port
    {
      get
      {
        try
        {
          return this.obj.Dv();
        }
        catch (sbx220w.zi __ex)
        {
          throw new SecureBlackboxKmipserverException((zi) __ex);
        }
      }
      set
      {
        try
        {
          this.obj.b(value);
        }
        catch (sbx220w.zi __ex)
        {
          throw new SecureBlackboxKmipserverException((zi) __ex);
        }
      }
    }

    [Category("KMIPServer")]
    [Description("A path to the KMIP object database.")]
    [Browsable(true)]
    [DefaultValue("")]
    public string StorageFileName
    {
      get
      {
        try
        {
          return this.obj.Dh();
        }
        catch (sbx220w.zi __ex)
        {
          throw new SecureBlackboxKmipserverException((zi) __ex);
        }
      }
      set
      {
        try
        {
          this.obj.i(value);
        }
        catch (sbx220w.zi __ex)
        {
          throw new SecureBlackboxKmipserverException((zi) __ex);
        }
      }
    }


    /// <summary>
    /// "NodeID" is answered by `r.A()` without reaching the wrapped object. The match is exact and
    /// case-sensitive, so "nodeid" is forwarded to `S` instead.
    /// </summary>
    public string Config(string configurationString)
    {
      // While no key check has run, the first public call passes whatever `rtk` holds, possibly
      // null, to `f.L` and sets `rtk_pass`, so later calls skip this step.
      if(!rtk_pass)
      {
        f.L(212, typeof(Kmipserver), rtk);
        rtk_pass = true;
      }
      if (configurationString == "NodeID")
      {
        return r.A();
      }
      try
      {
        return ((zp) obj).S(configurationString);
      }
      catch (sbx220w.zi __ex)
      {
        throw new SecureBlackboxKmipserverException((zi) __ex);
      }
    }

    /// <summary>
    /// After the same one-time key check, passes the action id and parameters to `kA` and returns
    /// its string result.
    /// </summary>
    public string DoAction(string actionID, string actionParams)
    {
      if(!rtk_pass)
      {
        f.L(212, typeof(Kmipserver), rtk);
        rtk_pass = true;
      }
      try
      {
        return this.obj.kA(actionID, actionParams);
      }
      catch (sbx220w.zi __ex)
      {
        throw new SecureBlackboxKmipserverException((zi) __ex);
      }
    }

    /// <summary>
    /// The connection id is passed to `PA` as given, and `zi` errors become
    /// `SecureBlackboxKmipserverException`.
    /// </summary>
    public void GetClientCert(long connectionID)
    {
      if(!rtk_pass)
      {
        f.L(212, typeof(Kmipserver), rtk);
        rtk_pass = true;
      }
      try
      {
        this.obj.PA(connectionID);
      }
      catch (sbx220w.zi __ex)
      {
        throw new SecureBlackboxKmipserverException((zi) __ex);
      }
    }

    /// <summary>
    /// Same shape as `GetClientCert`, calling `PV` with the connection id.
    /// </summary>
    public void GetClientCertRequest(long connectionID)
    {
      if(!rtk_pass)
      {
        f.L(212, typeof(Kmipserver), rtk);
        rtk_pass = true;
      }
      try
      {
        this.obj.PV(connectionID);
      }
      catch (sbx220w.zi __ex)
      {
        throw new SecureBlackboxKmipserverException((zi) __ex);
      }
    }

    /// <summary>
    /// Same shape as `GetClientCert`, calling `PP` with the connection id.
    /// </summary>
    public void SetClientCert(long connectionID)
    {
      if(!rtk_pass)
      {
        f.L(212, typeof(Kmipserver), rtk);
        rtk_pass = true;
      }
      try
      {
        this.obj.PP(connectionID);
      }
      catch (sbx220w.zi __ex)
      {
        throw new SecureBlackboxKmipserverException((zi) __ex);
      }
    }

    /// <summary>
    /// Calls `Dy` after the one-time key check. Settings such as `Port` and `StorageFileName` are
    /// whatever was last set on the wrapped object.
    /// </summary>
    public void Start()
    {
      if(!rtk_pass)
      {
        f.L(212, typeof(Kmipserver), rtk);
        rtk_pass = true;
      }
      try
      {
        this.obj.Dy();
      }
      catch (sbx220w.zi __ex)
      {
        throw new SecureBlackboxKmipserverException((zi) __ex);
      }
    }

    /// <summary>
    /// Calls `Dr` after the same one-time key check. A `zi` error is rethrown as
    /// `SecureBlackboxKmipserverException`.
    /// </summary>
    public void Stop()
    {
      if(!rtk_pass)
      {
        f.L(212, typeof(Kmipserver), rtk);
        rtk_pass = true;
      }
      try
      {
        this.obj.Dr();
      }
      catch (sbx220w.zi __ex)
      {
        throw new SecureBlackboxKmipserverException((zi) __ex);
      }
    }

    #region OnAfterGenerateCert

    /// <summary>
    /// Handler signatures for the events above. `sender` is always this component, because every
    /// `Fire*` method passes `this`.
    /// </summary>
    public delegate void OnAfterGenerateCertHandler(object sender, KmipserverAfterGenerateCertEventArgs e);

    #endregion 

    #region OnAfterGenerateKey

    public delegate void OnAfterGenerateKeyHandler(object sender, KmipserverAfterGenerateKeyEventArgs e);

    #endregion 

    #region OnAuthAttempt

    public delegate void OnAuthAttemptHandler(object sender, KmipserverAuthAttemptEventArgs e);

    #endregion 

    #region OnBeforeGenerateCert

    public delegate void OnBeforeGenerateCertHandler(object sender, KmipserverBeforeGenerateCertEventArgs e);

    #endregion 

    #region OnBeforeGenerateKey

    public delegate void OnBeforeGenerateKeyHandler(object sender, KmipserverBeforeGenerateKeyEventArgs e);

    #endregion 

    #region OnDestroyAction

    public delegate void OnDestroyActionHandler(object sender, KmipserverDestroyActionEventArgs e);

    #endregion 

    #region OnError

    public delegate void OnErrorHandler(object sender, KmipserverErrorEventArgs e);

    #endregion 

    #region OnExternalSign

    public delegate void OnExternalSignHandler(object sender, KmipserverExternalSignEventArgs e);

    #endregion 

    #region OnNotification

    public delegate void OnNotificationHandler(object sender, KmipserverNotificationEventArgs e);

    #endregion 

    #region OnRequest

    public delegate void OnRequestHandler(object sender, KmipserverRequestEventArgs e);

    #endregion 

    #region OnSupercoreIntercept

    public delegate void OnSupercoreInterceptHandler(object sender, KmipserverSupercoreInterceptEventArgs e);

    #endregion 
  }
}
