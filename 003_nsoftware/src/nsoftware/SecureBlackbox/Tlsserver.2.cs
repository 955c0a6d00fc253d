/*
 * Wraps a QOp instance, held in obj, as a designer-friendly component: most properties and methods
 * forward to obj and rethrow any caught zi as a SecureBlackbox exception type. The constructor
 * must run first. It creates syncObj and obj, pushes default settings into obj, and settles the
 * licensing state (rtk_pass, lob) that the public methods check and Dispose releases. The public
 * Fire methods run the other way. Each copies raw values into a fresh event-args object and runs
 * the subscribed handler, either directly or marshalled through InvokeThrough. Handler failures go
 * to OnError and obj.f, and values a handler may change are copied back through single-element
 * arrays.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Threading;
using nsoftware.sbx220w;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// LicenseProvider names TlsserverExtraValues as the provider that LicenseManager.Validate
  /// consults for this type in the constructor's license branches.
  /// </summary>
  [DefaultEvent("OnTLSShutdown")]
  [LicenseProvider(typeof(TlsserverExtraValues))]
  public class Tlsserver : System.ComponentModel.Component, System.IDisposable, QOH, za {
    /// <summary>
    /// Backing QOp for nearly every property and method. It is built in the constructor with this
    /// instance and syncObj, and disposed in MyDispose.
    /// </summary>
    private QOp obj;
    /// <summary>
    /// Lock object shared with obj at construction. The Fire methods hold it while they wait for a
    /// handler marshalled through InvokeThrough.
    /// </summary>
    private object syncObj;

    //runtime license key
    private string rtk;
    /// <summary>
    /// While false, each public method calls f.L(851, typeof(Tlsserver), rtk) before doing its
    /// work. It becomes true in the constructor when Qyy.H() holds or a key is passed, or after the
    /// first such f.L call returns normally.
    /// </summary>
    private bool rtk_pass = false;

    /// <summary>
    /// License returned by LicenseManager.Validate in the constructor's final branch. It stays null
    /// in the other branches and is disposed and cleared by MyDispose.
    /// </summary>
    private  System.ComponentModel.License lob;
    /// <summary>
    /// Key for LockContext and UnlockContext. LicenseManager only unlocks with the same object that
    /// locked, so both calls must use this field.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    private static object httpCtx = null;

    private static object GetHttpContextBase() {
      return null;
    }

    /// <summary>
    /// Prefers httpCtx and otherwise falls back to GetHttpContextBase(). Any exception from either
    /// becomes null, which makes the constructor skip its HTTP-context branch rather than fail.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx != null ? httpCtx : GetHttpContextBase();
      } catch {
        return null;
      }
    }

    /// <summary>
    /// Each convenience overload chains to the two-argument constructor, passing null for the
    /// missing container or key.
    /// </summary>
    public Tlsserver() : this(null, null) {}

    public Tlsserver(string rtk) : this(null, rtk) {}

    public Tlsserver(System.ComponentModel.IContainer container) : this(container, null) {}

    public Tlsserver(System.ComponentModel.IContainer container, string rtk) : base() {
      // A null container is allowed and only skips registration.
      if (container != null) container.Add(this);

      c.L();
  
      // A zi thrown while creating obj or applying the defaults is caught and ignored, so the
      // license handling below still runs.
      try {
        // syncObj must exist before QOp is constructed, because obj receives it as its lock.
        syncObj = new object();
        obj = new QOp(this, syncObj);

        // These calls target the same members the property setters use: x is ClientAuth, d is
        // FIPSMode, H is HandshakeTimeout, n is Host, f is Port, K is PortRangeFrom, J is
        // PortRangeTo, a is SessionTimeout and O is WebsiteName. The values match each property's
        // DefaultValue attribute, for example a 20000 ms handshake, port 80 and a 360000 ms
        // session.
        obj.x(0);
        obj.d(false);
        obj.H(20000);
        obj.n("");
        obj.f(80);
        obj.K(0);
        obj.J(0);
        obj.a(360000);
        obj.O("SecureBlackbox");
      } catch (zi) {
      }

      // Exactly one branch runs, tried in order. Qyy.H() passes at once. Otherwise an explicit key
      // is stored and handed to f.L and c.A. Otherwise a non-null GetHttpContext at runtime
      // validates under a swapped context. Failing all of those, LicenseManager.Validate runs
      // directly.
      if (Qyy.H()) {
        rtk_pass = true;
      } else if (rtk != (string)null) {
        this.rtk = rtk;
        // f.L runs before rtk_pass is set, so an exception from it leaves the flag false and
        // propagates out of the constructor.
        f.L(851, typeof(Tlsserver), rtk);
        rtk_pass = true;
        c.A(rtk);
      } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // Monitor.Enter sets this to true only when it actually takes the lock, so the finally
        // block exits only a monitor this thread entered.
        bool firstChance = false;
        LicenseContext currentContext = null;

        // Locking typeof(LicenseManager) serializes this context swap with any other code that
        // locks the same Type object.
        Monitor.Enter(typeof(LicenseManager), ref firstChance);
        try {
          // The current context is saved so the finally block can restore it for other callers.
          currentContext = LicenseManager.CurrentContext;
          // The replacement context is installed before LockContext, because CurrentContext cannot
          // be assigned while a context lock is held.
          LicenseManager.CurrentContext = new O();
          LicenseManager.LockContext(licenseManagerLock);
          // The returned License is discarded here, so lob stays null. Any exception from the swap
          // or from Validate is swallowed.
          LicenseManager.Validate(typeof(Tlsserver), this);
        } catch (Exception) {
        } finally {
          // Unlocking must come before restoring CurrentContext. Assigning CurrentContext while
          // the lock with licenseManagerLock is still held throws InvalidOperationException.
          LicenseManager.UnlockContext(licenseManagerLock);
          LicenseManager.CurrentContext = currentContext;
          if (firstChance) Monitor.Exit(typeof(LicenseManager));
        }
      } else {
        // Validate throws a LicenseException when no valid license is found. It is not caught, so
        // construction fails at this point.
        lob = LicenseManager.Validate(typeof(Tlsserver), this);
      }
    }

    /// <summary>
    /// Disposes lob and nulls it so a repeated call skips it, then disposes obj.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }

      if (obj != null) obj.Dispose();
    }

    [Category("TLSServer")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      get { 
        // A non-empty cached key is returned as-is, without calling f.S again.
        if ((rtk != null) && (rtk.Length > 0)) return rtk;

        // Otherwise f.S fills rtk and the oem out-value is discarded. An exception leaves rtk as
        // it was (null or empty), and the getter still returns normally.
        try {
          int oem = 0;
          rtk = f.S(851, typeof(Tlsserver), ref oem);
        } catch (Exception) {}

        // Only a non-empty derived key is passed on to c.A.
        if (!String.IsNullOrEmpty(rtk)) {
          c.A(rtk);
        }

        // Null maps to an empty string, so this getter never returns null.
        return rtk ?? "";
      }
      set { 
        // The literal "-" clears the cache and calls c.A with an empty string, so the next read
        // derives the key again through f.S. Null or empty values are ignored and the current key
        // stays in place. No branch changes rtk_pass.
        if (value == "-") {
          rtk = null;
          c.A("");
        } else if ((value != null) && (value.Length > 0)) {
          rtk = value;
          c.A(rtk);
        }
      }
    }

    /// <summary>
    /// MyDispose runs whatever the disposing flag is. The finally block still calls base.Dispose if
    /// it throws, so Component can detach from its container and raise Disposed.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
      } finally {
        base.Dispose(disposing);
      }
    }

    [DefaultValue("SecureBlackbox 2022 - www.nsoftware.com")]
    [Description("Information about the component. Click to visit the product web page.")]
    [Editor(typeof(AboutTlsserverTypeEditor), typeof(UITypeEditor))]
    [ParenthesizePropertyName(true)]
    public string About {
      // Returns fixed text. The empty setter lets designers assign the property with no effect.
      get { return "SecureBlackbox 2022 [Build 8874]"; }
      set {}
    }

    /// <summary>
    /// Each event below has its own delegate type, with this component as sender and a matching
    /// event-args class; the Fire method of the same name builds the args and raises it.
    /// </summary>
    public delegate void OnSupercoreInterceptHandler(System.Object sender, TlsserverSupercoreInterceptEventArgs e);

    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;

    public delegate void OnAcceptHandler(System.Object sender, TlsserverAcceptEventArgs e);

    [Description("Reports an incoming connection.")]
    public event OnAcceptHandler OnAccept;

    public delegate void OnConnectHandler(System.Object sender, TlsserverConnectEventArgs e);

    [Description("Reports an accepted connection.")]
    public event OnConnectHandler OnConnect;

    public delegate void OnDataHandler(System.Object sender, TlsserverDataEventArgs e);

    [Description("Supplies a data chunk received from a client.")]
    public event OnDataHandler OnData;

    public delegate void OnDisconnectHandler(System.Object sender, TlsserverDisconnectEventArgs e);

    [Description("Fires to report a disconnected client.")]
    public event OnDisconnectHandler OnDisconnect;

    public delegate void OnErrorHandler(System.Object sender, TlsserverErrorEventArgs e);

    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;

    public delegate void OnExternalSignHandler(System.Object sender, TlsserverExternalSignEventArgs e);

    [Description("Handles remote or external signing initiated by the server protocol.")]
    public event OnExternalSignHandler OnExternalSign;

    public delegate void OnNotificationHandler(System.Object sender, TlsserverNotificationEventArgs e);

    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;

    public delegate void OnTLSCertValidateHandler(System.Object sender, TlsserverTLSCertValidateEventArgs e);

    [Description("Fires when a client certificate needs to be validated.")]
    public event OnTLSCertValidateHandler OnTLSCertValidate;

    public delegate void OnTLSEstablishedHandler(System.Object sender, TlsserverTLSEstablishedEventArgs e);

    [Description("Reports the setup of a TLS session.")]
    public event OnTLSEstablishedHandler OnTLSEstablished;

    public delegate void OnTLSHandshakeHandler(System.Object sender, TlsserverTLSHandshakeEventArgs e);

    [Description("Fires when a newly established client connection initiates a TLS handshake.")]
    public event OnTLSHandshakeHandler OnTLSHandshake;

    public delegate void OnTLSPSKHandler(System.Object sender, TlsserverTLSPSKEventArgs e);

    [Description("Requests a pre-shared key for TLS-PSK.")]
    public event OnTLSPSKHandler OnTLSPSK;

    public delegate void OnTLSShutdownHandler(System.Object sender, TlsserverTLSShutdownEventArgs e);

    [Description("Reports closure of a TLS session.")]
    public event OnTLSShutdownHandler OnTLSShutdown;

    /// <summary>
    /// When set, the Fire methods run handlers on this control's thread whenever InvokeRequired is
    /// true. When null, handlers run on whichever thread called the Fire method.
    /// </summary>
    private System.Windows.Forms.Control invoker;

    [Browsable(true)]
    [DefaultValue(null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public System.Windows.Forms.Control InvokeThrough {
      get { return invoker; }
      set { invoker = value; }
    }

    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot {
      // The getter reads through obj cast to zp. The setter calls obj.a(object), a different
      // overload from the obj.a(int) that SessionTimeout uses.
      get { return ((zp)obj).O(); }
      set { obj.a(value); }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
      if (OnSupercoreIntercept != null) {
        TlsserverSupercoreInterceptEventArgs e = new TlsserverSupercoreInterceptEventArgs();
  
        e.Charset = obj.IP();
          e._opId = opId;
          e._id = id;
          e._obj = sbbObj;

        try {
          // Off the control's thread, the handler is started with BeginInvoke while this thread
          // holds syncObj and polls IsCompleted, calling zz.H(syncObj, 10) between checks.
          // EndInvoke then rethrows any exception the handler raised, so the catch below handles
          // marshalled failures too.
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) { 
              IAsyncResult ar = invoker.BeginInvoke(OnSupercoreIntercept, this, e);
              while (!ar.IsCompleted) zz.H(syncObj, 10);
              invoker.EndInvoke(ar);
            }
          }
          else {
            // Same-thread path. Handler exceptions reach the catch directly.
            OnSupercoreIntercept(this, e);
          }
        } catch(Exception ex) {
            // A handler failure is wrapped in a zi with code -1 and a message naming the event.
            // For example, a handler throwing "boom" yields "An unhandled error occurred in the
            // SupercoreIntercept event handler: boom".
            zi eex = new zi(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message );
            // OnError is raised directly with the zi's p() and W() values rather than through
            // FireError. So this call is not marshalled through InvokeThrough and leaves
            // ConnectionID unset.
            if (OnError != null) {
                TlsserverErrorEventArgs errEx = new TlsserverErrorEventArgs();
                errEx._ErrorCode = eex.p();
                errEx._Description = eex.W();
                OnError(this, errEx);
            }
            // obj.f(zi) is a separate overload from the obj.f(int) that the Port setter and the
            // constructor use.
            obj.f(eex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAccept(string remoteAddress, int remotePort, bool[] accept) {
      if (OnAccept != null) {
        TlsserverAcceptEventArgs e = new TlsserverAcceptEventArgs();
  
        e.Charset = obj.IP();
          e._RemoteAddress = remoteAddress;
          e._RemotePort = remotePort;
          e._Accept = accept[0];

        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) { 
              IAsyncResult ar = invoker.BeginInvoke(OnAccept, this, e);
              while (!ar.IsCompleted) zz.H(syncObj, 10);
              invoker.EndInvoke(ar);
            }
          }
          else {
            OnAccept(this, e);
          }
        } catch(Exception ex) {
            zi eex = new zi(ex, -1, "An unhandled error occurred in the Accept event handler: " + ex.Message );
            if (OnError != null) {
                TlsserverErrorEventArgs errEx = new TlsserverErrorEventArgs();
                errEx._ErrorCode = eex.p();
                errEx._Description = eex.W();
                OnError(this, errEx);
            }
            obj.f(eex);
        }

        // The write-back follows the try/catch, so a value the handler set before throwing is
        // still copied out whenever obj.f returns normally.
        accept[0] = e._Accept;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnect(long connectionID, string remoteAddress, int remotePort) {
      if (OnConnect != null) {
        TlsserverConnectEventArgs e = new TlsserverConnectEventArgs();
  
        e.Charset = obj.IP();
          e._ConnectionID = connectionID;
          e._RemoteAddress = remoteAddress;
          e._RemotePort = remotePort;

        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) { 
              IAsyncResult ar = invoker.BeginInvoke(OnConnect, this, e);
              while (!ar.IsCompleted) zz.H(syncObj, 10);
              invoker.EndInvoke(ar);
            }
          }
          else {
            OnConnect(this, e);
          }
        } catch(Exception ex) {
            zi eex = new zi(ex, -1, "An unhandled error occurred in the Connect event handler: " + ex.Message );
            if (OnError != null) {
                TlsserverErrorEventArgs errEx = new TlsserverErrorEventArgs();
                errEx._ErrorCode = eex.p();
                errEx._Description = eex.W();
                OnError(this, errEx);
            }
            obj.f(eex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireData(long connectionID, byte[] buffer) {
      if (OnData != null) {
        TlsserverDataEventArgs e = new TlsserverDataEventArgs();
  
        e.Charset = obj.IP();
          e._ConnectionID = connectionID;
          e._Buffer = buffer;

        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) { 
              IAsyncResult ar = invoker.BeginInvoke(OnData, this, e);
              while (!ar.IsCompleted) zz.H(syncObj, 10);
              invoker.EndInvoke(ar);
            }
          }
          else {
            OnData(this, e);
          }
        } catch(Exception ex) {
            zi eex = new zi(ex, -1, "An unhandled error occurred in the Data event handler: " + ex.Message );
            if (OnError != null) {
                TlsserverErrorEventArgs errEx = new TlsserverErrorEventArgs();
                errEx._ErrorCode = eex.p();
                errEx._Description = eex.W();
                OnError(this, errEx);
            }
            obj.f(eex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnect(long connectionID) {
      if (OnDisconnect != null) {
        TlsserverDisconnectEventArgs e = new TlsserverDisconnectEventArgs();
  
        e.Charset = obj.IP();
          e._ConnectionID = connectionID;

        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) { 
              IAsyncResult ar = invoker.BeginInvoke(OnDisconnect, this, e);
              while (!ar.IsCompleted) zz.H(syncObj, 10);
              invoker.EndInvoke(ar);
            }
          }
          else {
            OnDisconnect(this, e);
          }
        } catch(Exception ex) {
            zi eex = new zi(ex, -1, "An unhandled error occurred in the Disconnect event handler: " + ex.Message );
            if (OnError != null) {
                TlsserverErrorEventArgs errEx = new TlsserverErrorEventArgs();
                errEx._ErrorCode = eex.p();
                errEx._Description = eex.W();
                OnError(this, errEx);
            }
            obj.f(eex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(long connectionID, int errorCode, string description) {
      if (OnError != null) {
        TlsserverErrorEventArgs e = new TlsserverErrorEventArgs();
  
        e.Charset = obj.IP();
          e._ConnectionID = connectionID;
          e._ErrorCode = errorCode;
          e._Description = description;

        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) { 
              IAsyncResult ar = invoker.BeginInvoke(OnError, this, e);
              while (!ar.IsCompleted) zz.H(syncObj, 10);
              invoker.EndInvoke(ar);
            }
          }
          else {
            OnError(this, e);
          }
        } catch(Exception ex) {
            zi eex = new zi(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message );
                obj.f(eex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
      if (OnExternalSign != null) {
        TlsserverExternalSignEventArgs e = new TlsserverExternalSignEventArgs();
  
        e.Charset = obj.IP();
          e._ConnectionID = connectionID;
          e._OperationId = operationId;
          e._HashAlgorithm = hashAlgorithm;
          e._Pars = pars;
          e._Data = data;
          e._SignedData = signedData[0];

        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) { 
              IAsyncResult ar = invoker.BeginInvoke(OnExternalSign, this, e);
              while (!ar.IsCompleted) zz.H(syncObj, 10);
              invoker.EndInvoke(ar);
            }
          }
          else {
            OnExternalSign(this, e);
          }
        } catch(Exception ex) {
            zi eex = new zi(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message );
            if (OnError != null) {
                TlsserverErrorEventArgs errEx = new TlsserverErrorEventArgs();
                errEx._ErrorCode = eex.p();
                errEx._Description = eex.W();
                OnError(this, errEx);
            }
            obj.f(eex);
        }

        signedData[0] = e._SignedData;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
      if (OnNotification != null) {
        TlsserverNotificationEventArgs e = new TlsserverNotificationEventArgs();
  
        e.Charset = obj.IP();
          e._EventID = eventID;
          e._EventParam = eventParam;

        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) { 
              IAsyncResult ar = invoker.BeginInvoke(OnNotification, this, e);
              while (!ar.IsCompleted) zz.H(syncObj, 10);
              invoker.EndInvoke(ar);
            }
          }
          else {
            OnNotification(this, e);
          }
        } catch(Exception ex) {
            zi eex = new zi(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message );
            if (OnError != null) {
                TlsserverErrorEventArgs errEx = new TlsserverErrorEventArgs();
                errEx._ErrorCode = eex.p();
                errEx._Description = eex.W();
                OnError(this, errEx);
            }
            obj.f(eex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertValidate(long connectionID, bool[] accept) {
      if (OnTLSCertValidate != null) {
        TlsserverTLSCertValidateEventArgs e = new TlsserverTLSCertValidateEventArgs();
  
        e.Charset = obj.IP();
          e._ConnectionID = connectionID;
          e._Accept = accept[0];

        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) { 
              IAsyncResult ar = invoker.BeginInvoke(OnTLSCertValidate, this, e);
              while (!ar.IsCompleted) zz.H(syncObj, 10);
              invoker.EndInvoke(ar);
            }
          }
          else {
            OnTLSCertValidate(this, e);
          }
        } catch(Exception ex) {
            zi eex = new zi(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message );
            if (OnError != null) {
                TlsserverErrorEventArgs errEx = new TlsserverErrorEventArgs();
                errEx._ErrorCode = eex.p();
                errEx._Description = eex.W();
                OnError(this, errEx);
            }
            obj.f(eex);
        }

        accept[0] = e._Accept;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSEstablished(long connectionID) {
      if (OnTLSEstablished != null) {
        TlsserverTLSEstablishedEventArgs e = new TlsserverTLSEstablishedEventArgs();
  
        e.Charset = obj.IP();
          e._ConnectionID = connectionID;

        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) { 
              IAsyncResult ar = invoker.BeginInvoke(OnTLSEstablished, this, e);
              while (!ar.IsCompleted) zz.H(syncObj, 10);
              invoker.EndInvoke(ar);
            }
          }
          else {
            OnTLSEstablished(this, e);
          }
        } catch(Exception ex) {
            zi eex = new zi(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message );
            if (OnError != null) {
                TlsserverErrorEventArgs errEx = new TlsserverErrorEventArgs();
                errEx._ErrorCode = eex.p();
                errEx._Description = eex.W();
                OnError(this, errEx);
            }
            obj.f(eex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSHandshake(long connectionID, string serverName, bool[] abort) {
      if (OnTLSHandshake != null) {
        TlsserverTLSHandshakeEventArgs e = new TlsserverTLSHandshakeEventArgs();
  
        e.Charset = obj.IP();
          e._ConnectionID = connectionID;
          e._ServerName = serverName;
          e._Abort = abort[0];

        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) { 
              IAsyncResult ar = invoker.BeginInvoke(OnTLSHandshake, this, e);
              while (!ar.IsCompleted) zz.H(syncObj, 10);
              invoker.EndInvoke(ar);
            }
          }
          else {
            OnTLSHandshake(this, e);
          }
        } catch(Exception ex) {
            zi eex = new zi(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message );
            if (OnError != null) {
                TlsserverErrorEventArgs errEx = new TlsserverErrorEventArgs();
                errEx._ErrorCode = eex.p();
                errEx._Description = eex.W();
                OnError(this, errEx);
            }
            obj.f(eex);
        }

        abort[0] = e._Abort;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite) {
      if (OnTLSPSK != null) {
        TlsserverTLSPSKEventArgs e = new TlsserverTLSPSKEventArgs();
  
        e.Charset = obj.IP();
          e._ConnectionID = connectionID;
          e._Identity = identity;
          e._PSK = PSK[0];
          e._Ciphersuite = ciphersuite[0];

        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) { 
              IAsyncResult ar = invoker.BeginInvoke(OnTLSPSK, this, e);
              while (!ar.IsCompleted) zz.H(syncObj, 10);
              invoker.EndInvoke(ar);
            }
          }
          else {
            OnTLSPSK(this, e);
          }
        } catch(Exception ex) {
            zi eex = new zi(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message );
            if (OnError != null) {
                TlsserverErrorEventArgs errEx = new TlsserverErrorEventArgs();
                errEx._ErrorCode = eex.p();
                errEx._Description = eex.W();
                OnError(this, errEx);
            }
            obj.f(eex);
        }

        PSK[0] = e._PSK;
          ciphersuite[0] = e._Ciphersuite;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSShutdown(long connectionID) {
      if (OnTLSShutdown != null) {
        TlsserverTLSShutdownEventArgs e = new TlsserverTLSShutdownEventArgs();
  
        e.Charset = obj.IP();
          e._ConnectionID = connectionID;

        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) { 
              IAsyncResult ar = invoker.BeginInvoke(OnTLSShutdown, this, e);
              while (!ar.IsCompleted) zz.H(syncObj, 10);
              invoker.EndInvoke(ar);
            }
          }
          else {
            OnTLSShutdown(this, e);
          }
        } catch(Exception ex) {
            zi eex = new zi(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message );
            if (OnError != null) {
                TlsserverErrorEventArgs errEx = new TlsserverErrorEventArgs();
                errEx._ErrorCode = eex.p();
                errEx._Description = eex.W();
                OnError(this, errEx);
            }
            obj.f(eex);
        }
      }
    }

    [Browsable(true)]
    [Category("TLSServer")]
    [Description("Provides access to external signing and DC parameters.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    public ExternalCrypto ExternalCrypto {
      // Builds a new ExternalCrypto wrapper on every read around what obj.QO() returns. A null
      // result stays null.
      get {
        try {
          QOQ retval = obj.QO();
          return retval != null ? new ExternalCrypto(retval) : null;
        } catch (zi e) {
          throw new SecureBlackboxTlsserverException(e);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeExternalCrypto() {
      return false;
    }

    [Browsable(false)]
    [Category("TLSServer")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Populates the pinned client details.")]
    [ReadOnly(true)]
    public TLSClientEntry PinnedClient {
      // Builds a new TLSClientEntry wrapper around obj.QQ() on each read. A null result stays
      // null.
      get {
        try {
          QOv retval = obj.QQ();
          return retval != null ? new TLSClientEntry(retval) : null;
        } catch (zi e) {
          throw new SecureBlackboxTlsserverException(e);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializePinnedClient() {
      return false;
    }

    [Browsable(false)]
    [Category("TLSServer")]
    [Description("Contains the certificate chain of the pinned client.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public CertificateList PinnedClientChain {
      // Unlike most properties, a zi here becomes SecureBlackboxException rather than
      // SecureBlackboxTlsserverException. The wrapper differs from ServerCertificates only in the
      // second constructor argument (true here).
      get {
        try {
          QnT retval = obj.Qn();
          return retval != null ? new CertificateList(retval, true, 0) : null;
        } catch (zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [Browsable(false)]
    [Category("TLSServer")]
    [Description("The server's TLS certificates.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList ServerCertificates {
      get {
        try {
          QnT retval = obj.J();
          return retval != null ? new CertificateList(retval, false, 0) : null;
        } catch (zi e) {
          throw new SecureBlackboxException(e);
        }
      }
      // Unwraps the CertificateList to its underlying QnT before handing it to obj.U. A null value
      // is passed through as null.
      set {
        try {
          obj.U(value != null ? (QnT) value.GetUnderlyingObject() : null);
        } catch (zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [Browsable(true)]
    [Category("TLSServer")]
    [Description("Manages network connection settings.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    public SocketSettings SocketSettings {
      // Builds a new SocketSettings wrapper around obj.i() on each read. A null result stays null.
      get {
        try {
          Db retval = obj.i();
          return retval != null ? new SocketSettings(retval) : null;
        } catch (zi e) {
          throw new SecureBlackboxTlsserverException(e);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSocketSettings() {
      return false;
    }

    [Browsable(true)]
    [Category("TLSServer")]
    [Description("Manages TLS layer settings.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    public TLSSettings TLSSettings {
      // Builds a new TLSSettings wrapper around obj.b() on each read. A null result stays null.
      get {
        try {
          zQ retval = obj.b();
          return retval != null ? new TLSSettings(retval) : null;
        } catch (zi e) {
          throw new SecureBlackboxTlsserverException(e);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeTLSSettings() {
      return false;
    }

    [Browsable(false)]
    [Category("TLSServer")]
    [DefaultValue(false)]
    [Description("Indicates whether the server is active and is listening to new connections.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public bool Active {
      // Read-only: there is no setter, and the value comes from obj.n().
      get {
        try {
          return obj.n();
        } catch (zi e) {
          throw new SecureBlackboxTlsserverException(e);
        }
      }
    }

    [Browsable(false)]
    [Category("TLSServer")]
    [DefaultValue(0)]
    [Description("Indicates the bound listening port.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public int BoundPort {
      // Read-only: there is no setter, and the value comes from obj.K().
      get {
        try {
          return obj.K();
        } catch (zi e) {
          throw new SecureBlackboxTlsserverException(e);
        }
      }
    }

    [Browsable(true)]
    [Category("TLSServer")]
    [DefaultValue(TlsserverClientAuths.ccatNoAuth)]
    [Description("Enables or disables certificate-based client authentication.")]
    public TlsserverClientAuths ClientAuth {
      // The getter and setter use unrelated member names (Qr and x(int)). Accessor pairs cannot be
      // matched by name anywhere in this class. The enum cast passes through any int, including
      // ones with no named member.
      get {
        try {
          return (TlsserverClientAuths) obj.Qr();
        } catch (zi e) {
          throw new SecureBlackboxTlsserverException(e);
        }
      }
      set {
        try {
          obj.x((int) value);
        } catch (zi e) {
          throw new SecureBlackboxTlsserverException(e);
        }
      }
    }

    [Browsable(false)]
    [Category("TLSServer")]
    [DefaultValue(TlsserverErrorOrigins.eoLocal)]
    [Description("Indicates the endpoint where the error originates from.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public TlsserverErrorOrigins ErrorOrigin {
      // The getter x() shares its name with ClientAuth's setter x(int), while this setter is
      // p(int). p() with no argument reads SessionTimeout.
      get {
        try {
          return (TlsserverErrorOrigins) obj.x();
        } catch (zi e) {
          throw new SecureBlackboxTlsserverException(e);
        }
      }
      set {
        try {
          obj.p((int) value);
        } catch (zi e) {
          throw new SecureBlackboxTlsserverException(e);
        }
      }
    }

    [Browsable(false)]
    [Category("TLSServer")]
    [DefaultValue(TlsserverErrorSeverities.esWarning)]
    [Description("The severity of the error that happened.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public TlsserverErrorSeverities ErrorSeverity {
      get {
        try {
          return (TlsserverErrorSeverities) obj.Qy();
        } catch (zi e) {
          throw new SecureBlackboxTlsserverException(e);
        }
      }
      set {
        try {
          obj.E((int) value);
        } catch (zi e) {
          throw new SecureBlackboxTlsserverException(e);
        }
      }
    }

    [Browsable(true)]
    [Category("TLSServer")]
    [DefaultValue(false)]
    [Description("Reserved.")]
    public bool FIPSMode {
      // The FIPSMode accessors share the name d: d() reads the flag and d(bool) writes it.
      get {
        try {
          return obj.d();
        } catch (zi e) {
          throw new SecureBlackboxTlsserverException(e);
        }
      }
      set {
        try {
          obj.d(value);
        } catch (zi e) {
          throw new SecureBlackboxTlsserverException(e);
        }
      }
    }

    [Browsable(true)]
    [Category("TLSServer")]
    [DefaultValue(20000)]
    [Description("Specifies the handshake timeout in milliseconds.")]
    public int HandshakeTimeout {
      // The getter is E() and the setter H(int), while H() with no argument reads PortRangeTo.
      // E(int) is ErrorSeverity's setter.
      get {
        try {
          return obj.E();
        } catch (zi e) {
          throw new SecureBlackboxTlsserverException(e);
        }
      }
      set {
        try {
          obj.H(value);
        } catch (zi e) {
          throw new SecureBlackboxTlsserverException(e);
        }
      }
    }

    [Browsable(true)]
    [Category("TLSServer")]
    [DefaultValue("")]
    [Description("The host to bind the listening port to.")]
    public string Host {
      // The getter is O() and the setter n(string); n() with no argument reads Active, and
      // O(string) writes WebsiteName.
      get {
        try {
          return obj.O();
        } catch (zi e) {
          throw new SecureBlackboxTlsserverException(e);
        }
      }
      set {
        try {
          obj.n(value);
        } catch (zi e) {
          throw new SecureBlackboxTlsserverException(e);
        }
      }
    }

    [Browsable(true)]
    [Category("TLSServer")]
    [DefaultValue(80)]
    [Description("Specifies the port number to listen for connections on.")]
    public int Port {
      // The getter is U() and the setter f(int). f() reads WebsiteName, and U(QnT) sets
      // ServerCertificates.
      get {
        try {
          return obj.U();
        } catch (zi e) {
          throw new SecureBlackboxTlsserverException(e);
        }
      }
      set {
        try {
          obj.f(value);
        } catch (zi e) {
          throw new SecureBlackboxTlsserverException(e);
        }
      }
    }

    [Browsable(true)]
    [Category("TLSServer")]
    [DefaultValue(0)]
    [Description("Specifies the lower limit of the listening port range for incoming connections.")]
    public int PortRangeFrom {
      // The getter is a() and the setter K(int), while K() reads BoundPort.
      get {
        try {
          return obj.a();
        } catch (zi e) {
          throw new SecureBlackboxTlsserverException(e);
        }
      }
      set {
        try {
          obj.K(value);
        } catch (zi e) {
          throw new SecureBlackboxTlsserverException(e);
        }
      }
    }

    [Browsable(true)]
    [Category("TLSServer")]
    [DefaultValue(0)]
    [Description("Specifies the upper limit of the listening port range for incoming connections.")]
    public int PortRangeTo {
      // The getter is H() and the setter J(int), while H(int) sets HandshakeTimeout and J() reads
      // ServerCertificates.
      get {
        try {
          return obj.H();
        } catch (zi e) {
          throw new SecureBlackboxTlsserverException(e);
        }
      }
      set {
        try {
          obj.J(value);
        } catch (zi e) {
          throw new SecureBlackboxTlsserverException(e);
        }
      }
    }

    [Browsable(true)]
    [Category("TLSServer")]
    [DefaultValue(360000)]
    [Description("Specifies the default session timeout value in milliseconds.")]
    public int SessionTimeout {
      // The getter is p() and the setter a(int). The default 360000 is 360 seconds.
      get {
        try {
          return obj.p();
        } catch (zi e) {
          throw new SecureBlackboxTlsserverException(e);
        }
      }
      set {
        try {
          obj.a(value);
        } catch (zi e) {
          throw new SecureBlackboxTlsserverException(e);
        }
      }
    }

    [Browsable(true)]
    [Category("TLSServer")]
    [DefaultValue("SecureBlackbox")]
    [Description("Specifies the web site name to use in the certificate.")]
    public string WebsiteName {
      // The getter is f() and the setter O(string). The constructor writes "SecureBlackbox"
      // through the same setter.
      get {
        try {
          return obj.f();
        } catch (zi e) {
          throw new SecureBlackboxTlsserverException(e);
        }
      }
      set {
        try {
          obj.O(value);
        } catch (zi e) {
          throw new SecureBlackboxTlsserverException(e);
        }
      }
    }

    public void BroadcastData(long connectionID, byte[] data) {
      // Each public method repeats this gate. The f.L call sits outside the try, so any exception
      // from it propagates unwrapped and the flag stays false, which makes the gate run again on
      // the next call. rtk is null when no key was supplied.
      if (!rtk_pass) {
        f.L(851, typeof(Tlsserver), rtk);
        rtk_pass = true;
      }
      
      try {
        // Hands connectionID and data to obj.x(long, byte[]). Any zi becomes
        // SecureBlackboxTlsserverException.
        obj.x(connectionID, data);
      } catch (zi e) {
        throw new SecureBlackboxTlsserverException(e);
      }
    }

    public void BroadcastText(long connectionId, string text) {
      if (!rtk_pass) {
        f.L(851, typeof(Tlsserver), rtk);
        rtk_pass = true;
      }
      
      try {
        // Text counterpart of BroadcastData; it calls obj.b(long, string).
        obj.b(connectionId, text);
      } catch (zi e) {
        throw new SecureBlackboxTlsserverException(e);
      }
    }

    public string Config(string configurationString) {
      if (!rtk_pass) {
        f.L(851, typeof(Tlsserver), rtk);
        rtk_pass = true;
      }
      
      // The exact, case-sensitive key "NodeID" is answered by r.A() without touching obj. Its
      // result is returned outside the try, so nothing wraps exceptions from it.
      if (configurationString == "NodeID") {
        return r.A();
      }

      try {
        // Every other key goes to obj cast to zp, and the string it returns is passed back as the
        // result.
        return ((zp)obj).S(configurationString);
      } catch (zi e) {
        throw new SecureBlackboxTlsserverException(e);
      }
    }

    public string DoAction(string actionID, string actionParams) {
      if (!rtk_pass) {
        f.L(851, typeof(Tlsserver), rtk);
        rtk_pass = true;
      }
      
      try {
        // Both strings go to obj.kA and its result is returned. Any zi is rethrown as
        // SecureBlackboxTlsserverException.
        return obj.kA(actionID, actionParams);
      } catch (zi e) {
        throw new SecureBlackboxTlsserverException(e);
      }
    }

    public void DropClient(long connectionId, bool forced) {
      if (!rtk_pass) {
        f.L(851, typeof(Tlsserver), rtk);
        rtk_pass = true;
      }
      
      try {
        // The forced flag is passed through to obj.H(long, bool) unchanged.
        obj.H(connectionId, forced);
      } catch (zi e) {
        throw new SecureBlackboxTlsserverException(e);
      }
    }

    public void ExportKeyMaterial(long connectionID, string lbl, byte[] context, int len) {
      if (!rtk_pass) {
        f.L(851, typeof(Tlsserver), rtk);
        rtk_pass = true;
      }
      
      try {
        // Returns nothing; lbl, context and len are only forwarded to obj.U.
        obj.U(connectionID, lbl, context, len);
      } catch (zi e) {
        throw new SecureBlackboxTlsserverException(e);
      }
    }

    public string ListClients() {
      if (!rtk_pass) {
        f.L(851, typeof(Tlsserver), rtk);
        rtk_pass = true;
      }
      
      try {
        // Returns the string produced by obj.QU() as-is.
        return obj.QU();
      } catch (zi e) {
        throw new SecureBlackboxTlsserverException(e);
      }
    }

    public void PinClient(long connectionId) {
      if (!rtk_pass) {
        f.L(851, typeof(Tlsserver), rtk);
        rtk_pass = true;
      }
      
      try {
        // Forwards the ID to obj.QQ(long); the PinnedClient property's getter uses the
        // parameterless QQ().
        obj.QQ(connectionId);
      } catch (zi e) {
        throw new SecureBlackboxTlsserverException(e);
      }
    }

    public void SendData(long connectionID, byte[] buffer) {
      if (!rtk_pass) {
        f.L(851, typeof(Tlsserver), rtk);
        rtk_pass = true;
      }
      
      try {
        // buffer is forwarded as the same array reference to obj.kq.
        obj.kq(connectionID, buffer);
      } catch (zi e) {
        throw new SecureBlackboxTlsserverException(e);
      }
    }

    public bool SendKeepAlive(long connectionId) {
      if (!rtk_pass) {
        f.L(851, typeof(Tlsserver), rtk);
        rtk_pass = true;
      }
      
      try {
        // Returns obj.Lj's bool result directly.
        return obj.Lj(connectionId);
      } catch (zi e) {
        throw new SecureBlackboxTlsserverException(e);
      }
    }

    public void SendText(long connectionId, string text) {
      if (!rtk_pass) {
        f.L(851, typeof(Tlsserver), rtk);
        rtk_pass = true;
      }
      
      try {
        // Text counterpart of SendData; it calls obj.kc(long, string).
        obj.kc(connectionId, text);
      } catch (zi e) {
        throw new SecureBlackboxTlsserverException(e);
      }
    }

    public void Start() {
      if (!rtk_pass) {
        f.L(851, typeof(Tlsserver), rtk);
        rtk_pass = true;
      }
      
      try {
        // Start passes the gate, then calls obj.Iw(). Any zi surfaces as
        // SecureBlackboxTlsserverException.
        obj.Iw();
      } catch (zi e) {
        throw new SecureBlackboxTlsserverException(e);
      }
    }

    public void Stop() {
      if (!rtk_pass) {
        f.L(851, typeof(Tlsserver), rtk);
        rtk_pass = true;
      }
      
      try {
        // Stop passes the same gate, then calls obj.Ie(). Dispose does not call this method.
        obj.Ie();
      } catch (zi e) {
        throw new SecureBlackboxTlsserverException(e);
      }
    }


  }
}
