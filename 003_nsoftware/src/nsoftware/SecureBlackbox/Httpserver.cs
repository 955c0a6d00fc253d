/*
 * Exposes an internal engine object (obj) as a designer-friendly HTTP server component whose
 * properties and public methods forward to that engine, turning its sbx220w.zi exceptions into
 * public exception types. The constructor builds the engine, seeds it with the same defaults the
 * DefaultValue attributes declare, and then picks one of several license paths, which decide
 * whether rtk_pass starts true. The engine calls back into the public Fire* methods. Each one
 * packs its arguments into an event-args object and raises the matching event, either directly or
 * marshalled onto the InvokeThrough control's thread. Out-values travel through one-element
 * arrays. Handler exceptions are wrapped, reported through OnError (except in FireError itself)
 * and handed to the engine. Every public method runs a one-time license check keyed on rtk_pass
 * before forwarding.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
using sbx220w;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// DefaultEvent makes OnTraceRequest the event a designer wires up by default. LicenseProvider
  /// names the provider type that LicenseManager.Validate consults in the constructor.
  /// </summary>
  [DefaultEvent("OnTraceRequest")]
  [LicenseProvider(typeof(HttpserverExtraValues))]
  public class Httpserver : System.ComponentModel.Component, System.IDisposable, sbx220w.xJ, sbx220w.QOH, sbx220w.za {
  
    /// <summary>
    /// Static key for LicenseManager.LockContext and UnlockContext. The same object must be passed
    /// to both calls, and it is shared by every instance of this class.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// The engine that every property and public method forwards to. It is assigned in the
    /// constructor and disposed in MyDispose.
    /// </summary>
    private sbx220w.xv obj = null;
    /// <summary>
    /// Lock object handed to the engine at construction. Every Fire method also locks it while it
    /// waits for a handler marshalled through InvokeThrough.
    /// </summary>
    private object syncObj = null;
    /// <summary>
    /// Static cached host context. It is only read in this file, and while it is null
    /// GetHttpContext falls back to GetHttpContextBase.
    /// </summary>
    private static object httpCtx = null;

    /// <summary>
    /// Returns null. With httpCtx also null, GetHttpContext yields null, so the constructor skips
    /// its web-host license branch.
    /// </summary>
    private static object GetHttpContextBase() {
      return null;
    }

    /// <summary>
    /// Prefers the cached httpCtx. The catch turns any failure into null, which the constructor
    /// treats as "no web host context".
    /// </summary>
    private static object GetHttpContext() {
      try {
        return (httpCtx != null? httpCtx : GetHttpContextBase());
      } catch {
        return null;
      }
    }

    /// <summary>
    /// Chains to the full constructor with no container and no runtime key, which leads to the
    /// LicenseManager.Validate path unless sbx220w.Qyy.H() returns true.
    /// </summary>
    public Httpserver() : this(null, null) {}

    /// <summary>
    /// Chains with a runtime key and no container. A non-null key takes the explicit-key branch of
    /// the full constructor.
    /// </summary>
    public Httpserver(string rtk) : this(null, rtk) {}

    /// <summary>
    /// Chains with a container and no key, the form a designer-generated InitializeComponent uses.
    /// </summary>
    public Httpserver(System.ComponentModel.IContainer container) : this(container, null) {}

    /// <summary>
    /// Builds the engine, applies defaults, then resolves licensing in this order: sbx220w.Qyy.H(),
    /// then an explicit key, then a web-host context at runtime, then plain
    /// LicenseManager.Validate. The first three set rtk_pass or leave it to the lazy check; the
    /// last stores the License in lob for later disposal.
    /// </summary>
    public Httpserver(System.ComponentModel.IContainer container, string rtk) {
      // Adding to the container makes the container's Dispose call this component's Dispose(bool),
      // which releases lob and the engine.
      if (container != null) container.Add(this);

      sbx220w.c.L();

      try {
        syncObj = new object();
        // The engine receives this instance, which implements the sbx220w interfaces listed on the
        // class, as its callback target, along with syncObj.
        obj = new sbx220w.xv(this, syncObj);
        // These calls are the same engine setters the properties below use, so they establish the
        // DefaultValue attributes. For example, f(true) is AllowKeepAlive, l(false) AuthBasic,
        // W(false) AuthDigest, Y(20) AuthDigestExpire, t AuthRealm, x(0) ClientAuth and g(6)
        // CompressionLevel.
        obj.f(true);
        obj.l(false);
        obj.W(false);
        obj.Y(20);
        obj.t("SecureBlackbox");
        obj.x(0);
        obj.g(6);
        // H is overloaded. H(string) is the DocumentRoot setter and H(int), two lines down, is the
        // HandshakeTimeout setter, so the argument type alone picks which property is set.
        obj.H("");
        obj.d(false);
        // HandshakeTimeout defaults to 20000 milliseconds, which is 20 seconds.
        obj.H(20000);
        // n(string) sets Host. Together with the QOp-cast f(80) and K(0) that follow, it sets Port
        // to 80 and PortRangeFrom to 0.
        obj.n("");
        ((sbx220w.QOp) obj).f(80);
        ((sbx220w.QOp) obj).K(0);
        // J(0) sets PortRangeTo, a(360000) sets SessionTimeout to 360000 ms (six minutes), K and U
        // set UseChunkedTransfer and UseCompression, and O sets WebsiteName.
        obj.J(0);
        obj.a(360000);
        obj.K(false);
        obj.U(false);
        obj.O("SecureBlackbox");
      }
      catch (sbx220w.zi e) {}
      // When sbx220w.Qyy.H() returns true, rtk_pass is set immediately and none of the license
      // checks below run. The catch above swallows any sbx220w.zi raised while applying defaults,
      // so licensing is still attempted.
      if (sbx220w.Qyy.H()) rtk_pass = true; else
      if (rtk != null) { 
        // The explicit key is stored so that the RuntimeLicense getter returns it without deriving
        // one.
        this.rtk = rtk;

        // Checks the supplied key now, with the same 602 and type arguments the lazy check in
        // every public method uses. That is why rtk_pass can be set right after.
        sbx220w.f.L(602, typeof(Httpserver), rtk);
        rtk_pass = true;

        // Registers the key through sbx220w.c.A, the same call the RuntimeLicense getter and
        // setter make.
        sbx220w.c.A(rtk);
      }
      else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // If we are in an ASP context during the Global.asax compilation phase we are on the web server.  
        // We have to substitute the current license context, which is likely design time, with a runtime 
        //license context, then validate the control using the runtime license.
        lock (typeof(LicenseManager)) {
          // The outer lock on typeof(LicenseManager) serialises this swap across threads. The
          // saved context lets the finally block restore it whatever Validate does.
          LicenseContext oldContext = LicenseManager.CurrentContext;
          try {
            // The replacement context has to be installed before LockContext. Assigning
            // CurrentContext while it is locked throws InvalidOperationException.
            LicenseManager.CurrentContext = new sbx220w.O();
            // Locking keeps other code from changing CurrentContext during the validation below.
            LicenseManager.LockContext(licenseManagerLock);
            // The returned License is not kept in lob, and rtk_pass stays false, so the first
            // public method call on this instance still runs the lazy sbx220w.f.L check.
            LicenseManager.Validate(typeof(Httpserver), this);
          }
          catch (Exception ex) {
            // eat any Exception Thrown.  Don't care.
          }
          finally {
            // Unlocking has to come before restoring the old context, because assigning
            // CurrentContext while it is locked throws.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = oldContext;
          }
        } // end lock
      }
      else {
        // Validate throws LicenseException when no valid license is found, and that propagates out
        // of the constructor. On success the License is kept so MyDispose can release it, while
        // rtk_pass stays false for the lazy check.
        lob = LicenseManager.Validate(typeof(Httpserver), this);
      }      
    }
    
    /// <summary>
    /// Runtime key. It is null until passed to the constructor, assigned through RuntimeLicense, or
    /// derived by the RuntimeLicense getter.
    /// </summary>
    private string rtk = null;
    /// <summary>
    /// Becomes true once a license check has run for this instance. Public methods test it so the
    /// sbx220w.f.L check runs at most once after it succeeds.
    /// </summary>
    private bool rtk_pass = false;

    /// <summary>
    /// License returned by LicenseManager.Validate on the plain path. It stays null on the other
    /// paths.
    /// </summary>
    private System.ComponentModel.License lob = null;

    /// <summary>
    /// Releases the License first and clears lob, so a second Dispose does not dispose it again.
    /// The engine is disposed afterwards.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
 
      // The null check covers an instance whose engine was never assigned.
      if (obj != null)
        obj.Dispose();
    }

    /// <summary>
    /// Hidden from the property grid yet serialized as Content, so a designer still writes the key
    /// into generated code.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
    [DefaultValue("")]
    [Category("HTTPServer")]
    [Description("Runtime license key (derived automatically from the development license).")]
    public string RuntimeLicense {
      // Returns a cached non-empty key as is. Otherwise it tries to derive one with sbx220w.f.S
      // using the same 602 and type arguments, registers any non-empty result, and never returns
      // null: a null key comes back as "".
      get {
        if (rtk != null && rtk.Length > 0)
          return rtk;
        try {
          // opcode is only there to satisfy the ref parameter, and its value after the call is not
          // read.
          int opcode = 0;
          // If S throws, the empty catch leaves rtk as it was, so the getter falls through and
          // returns "" when rtk was null.
          rtk = sbx220w.f.S(602, typeof(Httpserver), ref opcode);
        } catch (Exception ex) { }
        // Only a non-empty derived key is registered, so a failed derivation does not pass null to
        // sbx220w.c.A.
        if (!String.IsNullOrEmpty(rtk))
          sbx220w.c.A(rtk);
        return rtk != null ? rtk : "";

      } // get
      // "-" clears the stored key and registers an empty string. Null or "" is ignored and leaves
      // the previous key in place. Any other value replaces rtk and is registered, so for example
      // setting "" after "abc" still leaves "abc".
      set {
        if (value == "-") {
          rtk = null;
          sbx220w.c.A("");
        } else if (value != null && value.Length > 0) {
          rtk = value;

          sbx220w.c.A(rtk);
        }
      } // set
    }

    /// <summary>
    /// The finally block makes base.Dispose run even if MyDispose throws, so the component is still
    /// removed from its site and container.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
      }
      finally {
        base.Dispose(disposing);
      }
    }


    #region Event declarations

    /// <summary>
    /// One delegate per event. Each event is raised only by the Fire method of the same name, which
    /// supplies the matching args type.
    /// </summary>
    public delegate void OnAcceptHandler(object sender, HttpserverAcceptEventArgs e);
    public delegate void OnAuthAttemptHandler(object sender, HttpserverAuthAttemptEventArgs e);
    public delegate void OnConnectHandler(object sender, HttpserverConnectEventArgs e);
    public delegate void OnCustomRequestHandler(object sender, HttpserverCustomRequestEventArgs e);
    public delegate void OnDataHandler(object sender, HttpserverDataEventArgs e);
    public delegate void OnDeleteRequestHandler(object sender, HttpserverDeleteRequestEventArgs e);
    public delegate void OnDisconnectHandler(object sender, HttpserverDisconnectEventArgs e);
    public delegate void OnErrorHandler(object sender, HttpserverErrorEventArgs e);
    public delegate void OnExternalSignHandler(object sender, HttpserverExternalSignEventArgs e);
    public delegate void OnFileErrorHandler(object sender, HttpserverFileErrorEventArgs e);
    public delegate void OnGetRequestHandler(object sender, HttpserverGetRequestEventArgs e);
    public delegate void OnHeadRequestHandler(object sender, HttpserverHeadRequestEventArgs e);
    public delegate void OnHeadersPreparedHandler(object sender, HttpserverHeadersPreparedEventArgs e);
    public delegate void OnNotificationHandler(object sender, HttpserverNotificationEventArgs e);
    public delegate void OnOptionsRequestHandler(object sender, HttpserverOptionsRequestEventArgs e);
    public delegate void OnPatchRequestHandler(object sender, HttpserverPatchRequestEventArgs e);
    public delegate void OnPostRequestHandler(object sender, HttpserverPostRequestEventArgs e);
    public delegate void OnPutRequestHandler(object sender, HttpserverPutRequestEventArgs e);
    public delegate void OnResourceAccessHandler(object sender, HttpserverResourceAccessEventArgs e);
    public delegate void OnSupercoreInterceptHandler(object sender, HttpserverSupercoreInterceptEventArgs e);
    public delegate void OnTLSCertValidateHandler(object sender, HttpserverTLSCertValidateEventArgs e);
    public delegate void OnTLSEstablishedHandler(object sender, HttpserverTLSEstablishedEventArgs e);
    public delegate void OnTLSHandshakeHandler(object sender, HttpserverTLSHandshakeEventArgs e);
    public delegate void OnTLSPSKHandler(object sender, HttpserverTLSPSKEventArgs e);
    public delegate void OnTLSShutdownHandler(object sender, HttpserverTLSShutdownEventArgs e);
    public delegate void OnTraceRequestHandler(object sender, HttpserverTraceRequestEventArgs e);

    #endregion

    #region Component Line

    /// <summary>
    /// The custom editor lets the designer show the About entry. The setter discards any value and
    /// the getter always returns a fixed string.
    /// </summary>
    [Editor(typeof(AboutHttpserverTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("SecureBlackbox 2022 - www.nsoftware.com")]
    [ParenthesizePropertyName(true)]
    [Description("Information about the component. Click to visit the product web page.")]
    public string About {
      get { return "SecureBlackbox 2022 [Build 8874]"; }
      set {}
    }

    #endregion

    #region Events

    /// <summary>
    /// Raised by FireSupercoreIntercept, whose args carry an operation id, an id string and an
    /// engine object unchanged.
    /// </summary>
    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;

    /// <summary>
    /// A handler can change Accept on the args, and FireAccept copies it back into the caller's
    /// accept array.
    /// </summary>
    [Description("Reports an incoming connection.")]
    public event OnAcceptHandler OnAccept;

    /// <summary>
    /// The handler sees the username and password as received. FireAuthAttempt copies the handler's
    /// Allow value back into the caller's allow array.
    /// </summary>
    [Description("Fires when a connected client makes an authentication attempt.")]
    public event OnAuthAttemptHandler OnAuthAttempt;

    [Description("Reports an accepted connection.")]
    public event OnConnectHandler OnConnect;

    /// <summary>
    /// FireCustomRequest copies the handler's Handled value back into the caller's array.
    /// </summary>
    [Description("Reports a request of a non-standard type (method).")]
    public event OnCustomRequestHandler OnCustomRequest;

    /// <summary>
    /// FireData passes the engine's buffer array reference, not a copy, so the handler sees that
    /// same array.
    /// </summary>
    [Description("Supplies a data chunk received within a POST or PUT upload.")]
    public event OnDataHandler OnData;

    [Description("Reports a DELETE request.")]
    public event OnDeleteRequestHandler OnDeleteRequest;

    [Description("Fires to report a disconnected client.")]
    public event OnDisconnectHandler OnDisconnect;

    /// <summary>
    /// Besides FireError, every other Fire method raises this event directly, on the engine's
    /// thread, to report an exception thrown by its own handler.
    /// </summary>
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;

    /// <summary>
    /// FireExternalSign copies the handler's SignedData back into the caller's signedData array.
    /// </summary>
    [Description("Handles remote or external signing initiated by the server protocol.")]
    public event OnExternalSignHandler OnExternalSign;

    [Description("Reports a file access error to the application.")]
    public event OnFileErrorHandler OnFileError;

    [Description("Reports a GET request.")]
    public event OnGetRequestHandler OnGetRequest;

    [Description("Fires when the response headers have been formed and are ready to be sent to the server.")]
    public event OnHeadersPreparedHandler OnHeadersPrepared;

    [Description("Reports a HEAD request.")]
    public event OnHeadRequestHandler OnHeadRequest;

    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;

    [Description("Reports an OPTIONS request.")]
    public event OnOptionsRequestHandler OnOptionsRequest;

    [Description("Reports a PATCH request.")]
    public event OnPatchRequestHandler OnPatchRequest;

    [Description("Reports a POST request.")]
    public event OnPostRequestHandler OnPostRequest;

    [Description("Reports a PUT request.")]
    public event OnPutRequestHandler OnPutRequest;

    /// <summary>
    /// FireResourceAccess copies back both Allow and RedirectURI.
    /// </summary>
    [Description("Reports an attempt to access a resource.")]
    public event OnResourceAccessHandler OnResourceAccess;

    /// <summary>
    /// FireTLSCertValidate copies the handler's Accept value back into the caller's array.
    /// </summary>
    [Description("Fires when a client certificate needs to be validated.")]
    public event OnTLSCertValidateHandler OnTLSCertValidate;

    [Description("Reports the setup of a TLS session.")]
    public event OnTLSEstablishedHandler OnTLSEstablished;

    /// <summary>
    /// FireTLSHandshake copies the handler's Abort value back into the caller's array.
    /// </summary>
    [Description("Fires when a newly established client connection initiates a TLS handshake.")]
    public event OnTLSHandshakeHandler OnTLSHandshake;

    /// <summary>
    /// FireTLSPSK copies back both the PSK and the ciphersuite the handler sets.
    /// </summary>
    [Description("Requests a pre-shared key for TLS-PSK.")]
    public event OnTLSPSKHandler OnTLSPSK;

    [Description("Reports closure of a TLS session.")]
    public event OnTLSShutdownHandler OnTLSShutdown;

    /// <summary>
    /// The designer's default event, as set by DefaultEvent on the class.
    /// </summary>
    [Description("Reports a TRACE request.")]
    public event OnTraceRequestHandler OnTraceRequest;

    #endregion

    /// <summary>
    /// When set, and the Fire method runs on a thread other than the control's, handlers are queued
    /// with BeginInvoke and the Fire method blocks until they finish. When null, handlers run on
    /// the calling thread.
    /// </summary>
    [Browsable(true)]
    [DefaultValue(null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public System.Windows.Forms.Control InvokeThrough
    {
      get {return invoker;}
      set {invoker = value;}
    }
    /// <summary>
    /// Backing field read by every Fire method on each call, so changing InvokeThrough takes effect
    /// for the next event.
    /// </summary>
    private System.Windows.Forms.Control invoker = null;

    /// <summary>
    /// Get and set reach the engine through different members, the getter through the sbx220w.zp
    /// cast. The Fire methods lock the private syncObj field, not whatever value this property
    /// returns.
    /// </summary>
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public object SyncRoot {
      get { return ((sbx220w.zp) obj).O(); }
      set { obj.a(value); }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
      if (OnSupercoreIntercept != null) {
        HttpserverSupercoreInterceptEventArgs e = new HttpserverSupercoreInterceptEventArgs();

        // Every Fire method sets Charset on its args from obj.IP() before the handler runs.
        e.Charset = obj.IP();
        e._opId = opId;
        e._id = id;
        e._obj = sbbObj;

          try {
            // InvokeRequired is true only when the current thread is not the control's.
            // BeginInvoke then queues the handler and the loop polls IsCompleted, calling
            // sbx220w.zz.H with syncObj and 10 between polls. EndInvoke rethrows any exception the
            // handler threw on the UI thread, so the catch below covers both paths.
            if (invoker != null && invoker.InvokeRequired) {
              lock (syncObj) {
                IAsyncResult ar = invoker.BeginInvoke(OnSupercoreIntercept, new object[] { this, e });
                while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
                invoker.EndInvoke(ar);
              }
            } else OnSupercoreIntercept(this, e);
        }
        catch (Exception e2) {
          // The wrapper uses code -1 and prefixes the handler's message. For example, a handler
          // throwing "boom" yields "An unhandled error occurred in the SupercoreIntercept event
          // handler: boom".
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + e2.Message);
        
          // OnError is invoked directly, without InvokeThrough marshalling and without its own
          // try. An exception thrown by an OnError handler leaves this method and skips obj.f(ex).
          if (OnError != null) {
            HttpserverErrorEventArgs ue = new HttpserverErrorEventArgs();

            // ErrorCode and Description come from the wrapper through ex.p() and ex.W(); only
            // these two are set on the args here.
            ue._ErrorCode = ex.p();
            ue._Description = ex.W();

          OnError(this, ue);
          }

          // Hands the wrapped exception to the engine after OnError. This is the f overload taking
          // sbx220w.zi, not the f(bool) used for AllowKeepAlive.
          obj.f(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAccept(string remoteAddress, int remotePort, bool[] accept) {
      if (OnAccept != null) {
        HttpserverAcceptEventArgs e = new HttpserverAcceptEventArgs();

        e.Charset = obj.IP();

        e._RemoteAddress = remoteAddress;
        e._RemotePort = remotePort;
        // Seeding the args from the array means a handler that does not touch Accept hands back
        // the engine's original value.
        e._Accept = accept[0];

        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            lock (syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnAccept, new object[] { this, e });
              while (!ar.IsCompleted) { sbx220w.zz.H(syncObj, 10); }
              invoker.EndInvoke(ar);
            }
          } else {
            OnAccept(this, e);
          }
        } catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the Accept event handler: " + e2.Message);
          
          if (OnError != null) {
            HttpserverErrorEventArgs ue = new HttpserverErrorEventArgs();

            ue._ErrorCode = ex.p();
            ue._Description = ex.W();

            OnError(this, ue);
          }
          obj.f(ex);
        }

        // The write-back comes after the catch, so a value set before a handler exception is still
        // returned, provided OnError itself did not throw.
        accept[0] = e._Accept;      
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAuthAttempt(long connectionID, string HTTPMethod, string URI, string authMethod, string username, string password, bool[] allow) {
      if (OnAuthAttempt != null) {
        HttpserverAuthAttemptEventArgs e = new HttpserverAuthAttemptEventArgs();

        e.Charset = obj.IP();

        e._ConnectionID = connectionID;
        e._HTTPMethod = HTTPMethod;
        e._URI = URI;
        e._AuthMethod = authMethod;
        e._Username = username;
        e._Password = password;
        // The engine's initial allow[0] becomes the default a handler sees and returns if it does
        // not change Allow.
        e._Allow = allow[0];

        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            lock (syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnAuthAttempt, new object[] { this, e });
              while (!ar.IsCompleted) { sbx220w.zz.H(syncObj, 10); }
              invoker.EndInvoke(ar);
            }
          } else {
            OnAuthAttempt(this, e);
          }
        } catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the AuthAttempt event handler: " + e2.Message);
          
          if (OnError != null) {
            HttpserverErrorEventArgs ue = new HttpserverErrorEventArgs();

            ue._ErrorCode = ex.p();
            ue._Description = ex.W();

            OnError(this, ue);
          }
          obj.f(ex);
        }

        // Copies the decision back to the engine's array after the handler and any error
        // reporting.
        allow[0] = e._Allow;      
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnect(long connectionID, string remoteAddress, int remotePort) {
      if (OnConnect != null) {
        HttpserverConnectEventArgs e = new HttpserverConnectEventArgs();

        e.Charset = obj.IP();

        e._ConnectionID = connectionID;
        e._RemoteAddress = remoteAddress;
        e._RemotePort = remotePort;

          try {
            if (invoker != null && invoker.InvokeRequired) {
              lock (syncObj) {
                IAsyncResult ar = invoker.BeginInvoke(OnConnect, new object[] { this, e });
                while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
                invoker.EndInvoke(ar);
              }
            } else OnConnect(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the Connect event handler: " + e2.Message);
        
          if (OnError != null) {
            HttpserverErrorEventArgs ue = new HttpserverErrorEventArgs();

            ue._ErrorCode = ex.p();
            ue._Description = ex.W();

          OnError(this, ue);
          }

          obj.f(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCustomRequest(long connectionID, string URI, string HTTPMethod, bool[] handled) {
      if (OnCustomRequest != null) {
        HttpserverCustomRequestEventArgs e = new HttpserverCustomRequestEventArgs();

        e.Charset = obj.IP();

        e._ConnectionID = connectionID;
        e._URI = URI;
        e._HTTPMethod = HTTPMethod;
        // Seeding from handled[0] keeps the engine's value when the handler leaves Handled alone.
        e._Handled = handled[0];

        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            lock (syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnCustomRequest, new object[] { this, e });
              while (!ar.IsCompleted) { sbx220w.zz.H(syncObj, 10); }
              invoker.EndInvoke(ar);
            }
          } else {
            OnCustomRequest(this, e);
          }
        } catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the CustomRequest event handler: " + e2.Message);
          
          if (OnError != null) {
            HttpserverErrorEventArgs ue = new HttpserverErrorEventArgs();

            ue._ErrorCode = ex.p();
            ue._Description = ex.W();

            OnError(this, ue);
          }
          obj.f(ex);
        }

        // Written back after the catch, so it runs after a handler exception too unless OnError
        // throws.
        handled[0] = e._Handled;      
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireData(long connectionID, byte[] buffer) {
      if (OnData != null) {
        HttpserverDataEventArgs e = new HttpserverDataEventArgs();

        e.Charset = obj.IP();

        e._ConnectionID = connectionID;
        e._Buffer = buffer;

          try {
            if (invoker != null && invoker.InvokeRequired) {
              lock (syncObj) {
                IAsyncResult ar = invoker.BeginInvoke(OnData, new object[] { this, e });
                while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
                invoker.EndInvoke(ar);
              }
            } else OnData(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the Data event handler: " + e2.Message);
        
          if (OnError != null) {
            HttpserverErrorEventArgs ue = new HttpserverErrorEventArgs();

            ue._ErrorCode = ex.p();
            ue._Description = ex.W();

          OnError(this, ue);
          }

          obj.f(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDeleteRequest(long connectionID, string URI, bool[] handled) {
      if (OnDeleteRequest != null) {
        HttpserverDeleteRequestEventArgs e = new HttpserverDeleteRequestEventArgs();

        e.Charset = obj.IP();

        e._ConnectionID = connectionID;
        e._URI = URI;
        e._Handled = handled[0];

        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            lock (syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnDeleteRequest, new object[] { this, e });
              while (!ar.IsCompleted) { sbx220w.zz.H(syncObj, 10); }
              invoker.EndInvoke(ar);
            }
          } else {
            OnDeleteRequest(this, e);
          }
        } catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the DeleteRequest event handler: " + e2.Message);
          
          if (OnError != null) {
            HttpserverErrorEventArgs ue = new HttpserverErrorEventArgs();

            ue._ErrorCode = ex.p();
            ue._Description = ex.W();

            OnError(this, ue);
          }
          obj.f(ex);
        }

        // Returns the handler's Handled value to the engine.
        handled[0] = e._Handled;      
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnect(long connectionID) {
      if (OnDisconnect != null) {
        HttpserverDisconnectEventArgs e = new HttpserverDisconnectEventArgs();

        e.Charset = obj.IP();

        e._ConnectionID = connectionID;

          try {
            if (invoker != null && invoker.InvokeRequired) {
              lock (syncObj) {
                IAsyncResult ar = invoker.BeginInvoke(OnDisconnect, new object[] { this, e });
                while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
                invoker.EndInvoke(ar);
              }
            } else OnDisconnect(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the Disconnect event handler: " + e2.Message);
        
          if (OnError != null) {
            HttpserverErrorEventArgs ue = new HttpserverErrorEventArgs();

            ue._ErrorCode = ex.p();
            ue._Description = ex.W();

          OnError(this, ue);
          }

          obj.f(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(long connectionID, int errorCode, string description) {
      if (OnError != null) {
        HttpserverErrorEventArgs e = new HttpserverErrorEventArgs();

        e.Charset = obj.IP();

        e._ConnectionID = connectionID;
        e._ErrorCode = errorCode;
        e._Description = description;

          try {
            if (invoker != null && invoker.InvokeRequired) {
              lock (syncObj) {
                IAsyncResult ar = invoker.BeginInvoke(OnError, new object[] { this, e });
                while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
                invoker.EndInvoke(ar);
              }
            } else OnError(this, e);
        }
        catch (Exception e2) {
          // The message prefix names the Error handler so this failure can be told apart from one
          // wrapped on behalf of another event.
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the Error event handler: " + e2.Message);
          obj.f(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
      if (OnExternalSign != null) {
        HttpserverExternalSignEventArgs e = new HttpserverExternalSignEventArgs();

        e.Charset = obj.IP();

        e._ConnectionID = connectionID;
        e._OperationId = operationId;
        e._HashAlgorithm = hashAlgorithm;
        e._Pars = pars;
        e._Data = data;
        // The initial value comes from the caller's array, so an unsubscribed-but-present handler
        // that does nothing still returns that value.
        e._SignedData = signedData[0];

          try {
            if (invoker != null && invoker.InvokeRequired) {
              lock (syncObj) {
                IAsyncResult ar = invoker.BeginInvoke(OnExternalSign, new object[] { this, e });
                while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
                invoker.EndInvoke(ar);
              }
            } else OnExternalSign(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the ExternalSign event handler: " + e2.Message);
        
          if (OnError != null) {
            HttpserverErrorEventArgs ue = new HttpserverErrorEventArgs();

            ue._ErrorCode = ex.p();
            ue._Description = ex.W();

          OnError(this, ue);
          }

          obj.f(ex);
        }

        // Written back after the catch, so a value assigned before a handler threw is still
        // delivered.
        signedData[0] = e._SignedData;

      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireFileError(long connectionID, string fileName, int errorCode) {
      if (OnFileError != null) {
        HttpserverFileErrorEventArgs e = new HttpserverFileErrorEventArgs();

        e.Charset = obj.IP();

        e._ConnectionID = connectionID;
        e._FileName = fileName;
        e._ErrorCode = errorCode;

          try {
            if (invoker != null && invoker.InvokeRequired) {
              lock (syncObj) {
                IAsyncResult ar = invoker.BeginInvoke(OnFileError, new object[] { this, e });
                while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
                invoker.EndInvoke(ar);
              }
            } else OnFileError(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the FileError event handler: " + e2.Message);
        
          if (OnError != null) {
            HttpserverErrorEventArgs ue = new HttpserverErrorEventArgs();

            ue._ErrorCode = ex.p();
            ue._Description = ex.W();

          OnError(this, ue);
          }

          obj.f(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireGetRequest(long connectionID, string URI, bool[] handled) {
      if (OnGetRequest != null) {
        HttpserverGetRequestEventArgs e = new HttpserverGetRequestEventArgs();

        e.Charset = obj.IP();

        e._ConnectionID = connectionID;
        e._URI = URI;
        e._Handled = handled[0];

        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            lock (syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnGetRequest, new object[] { this, e });
              while (!ar.IsCompleted) { sbx220w.zz.H(syncObj, 10); }
              invoker.EndInvoke(ar);
            }
          } else {
            OnGetRequest(this, e);
          }
        } catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the GetRequest event handler: " + e2.Message);
          
          if (OnError != null) {
            HttpserverErrorEventArgs ue = new HttpserverErrorEventArgs();

            ue._ErrorCode = ex.p();
            ue._Description = ex.W();

            OnError(this, ue);
          }
          obj.f(ex);
        }

        // Returns the handler's Handled value to the engine.
        handled[0] = e._Handled;      
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireHeadersPrepared(long connectionID) {
      if (OnHeadersPrepared != null) {
        HttpserverHeadersPreparedEventArgs e = new HttpserverHeadersPreparedEventArgs();

        e.Charset = obj.IP();

        e._ConnectionID = connectionID;

          try {
            if (invoker != null && invoker.InvokeRequired) {
              lock (syncObj) {
                IAsyncResult ar = invoker.BeginInvoke(OnHeadersPrepared, new object[] { this, e });
                while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
                invoker.EndInvoke(ar);
              }
            } else OnHeadersPrepared(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the HeadersPrepared event handler: " + e2.Message);
        
          if (OnError != null) {
            HttpserverErrorEventArgs ue = new HttpserverErrorEventArgs();

            ue._ErrorCode = ex.p();
            ue._Description = ex.W();

          OnError(this, ue);
          }

          obj.f(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireHeadRequest(long connectionID, string URI, bool[] handled) {
      if (OnHeadRequest != null) {
        HttpserverHeadRequestEventArgs e = new HttpserverHeadRequestEventArgs();

        e.Charset = obj.IP();

        e._ConnectionID = connectionID;
        e._URI = URI;
        e._Handled = handled[0];

        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            lock (syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnHeadRequest, new object[] { this, e });
              while (!ar.IsCompleted) { sbx220w.zz.H(syncObj, 10); }
              invoker.EndInvoke(ar);
            }
          } else {
            OnHeadRequest(this, e);
          }
        } catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the HeadRequest event handler: " + e2.Message);
          
          if (OnError != null) {
            HttpserverErrorEventArgs ue = new HttpserverErrorEventArgs();

            ue._ErrorCode = ex.p();
            ue._Description = ex.W();

            OnError(this, ue);
          }
          obj.f(ex);
        }

        // Returns the handler's Handled value.
        handled[0] = e._Handled;      
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
      if (OnNotification != null) {
        HttpserverNotificationEventArgs e = new HttpserverNotificationEventArgs();

        e.Charset = obj.IP();

        e._EventID = eventID;
        e._EventParam = eventParam;

          try {
            if (invoker != null && invoker.InvokeRequired) {
              lock (syncObj) {
                IAsyncResult ar = invoker.BeginInvoke(OnNotification, new object[] { this, e });
                while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
                invoker.EndInvoke(ar);
              }
            } else OnNotification(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the Notification event handler: " + e2.Message);
        
          if (OnError != null) {
            HttpserverErrorEventArgs ue = new HttpserverErrorEventArgs();

            ue._ErrorCode = ex.p();
            ue._Description = ex.W();

          OnError(this, ue);
          }

          obj.f(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireOptionsRequest(long connectionID, string URI, bool[] handled) {
      if (OnOptionsRequest != null) {
        HttpserverOptionsRequestEventArgs e = new HttpserverOptionsRequestEventArgs();

        e.Charset = obj.IP();

        e._ConnectionID = connectionID;
        e._URI = URI;
        e._Handled = handled[0];

        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            lock (syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnOptionsRequest, new object[] { this, e });
              while (!ar.IsCompleted) { sbx220w.zz.H(syncObj, 10); }
              invoker.EndInvoke(ar);
            }
          } else {
            OnOptionsRequest(this, e);
          }
        } catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the OptionsRequest event handler: " + e2.Message);
          
          if (OnError != null) {
            HttpserverErrorEventArgs ue = new HttpserverErrorEventArgs();

            ue._ErrorCode = ex.p();
            ue._Description = ex.W();

            OnError(this, ue);
          }
          obj.f(ex);
        }

        // Returns the handler's Handled value.
        handled[0] = e._Handled;      
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePatchRequest(long connectionID, string URI, bool[] handled) {
      if (OnPatchRequest != null) {
        HttpserverPatchRequestEventArgs e = new HttpserverPatchRequestEventArgs();

        e.Charset = obj.IP();

        e._ConnectionID = connectionID;
        e._URI = URI;
        e._Handled = handled[0];

        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            lock (syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnPatchRequest, new object[] { this, e });
              while (!ar.IsCompleted) { sbx220w.zz.H(syncObj, 10); }
              invoker.EndInvoke(ar);
            }
          } else {
            OnPatchRequest(this, e);
          }
        } catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the PatchRequest event handler: " + e2.Message);
          
          if (OnError != null) {
            HttpserverErrorEventArgs ue = new HttpserverErrorEventArgs();

            ue._ErrorCode = ex.p();
            ue._Description = ex.W();

            OnError(this, ue);
          }
          obj.f(ex);
        }

        // Returns the handler's Handled value.
        handled[0] = e._Handled;      
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePostRequest(long connectionID, string URI, bool[] handled) {
      if (OnPostRequest != null) {
        HttpserverPostRequestEventArgs e = new HttpserverPostRequestEventArgs();

        e.Charset = obj.IP();

        e._ConnectionID = connectionID;
        e._URI = URI;
        e._Handled = handled[0];

        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            lock (syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnPostRequest, new object[] { this, e });
              while (!ar.IsCompleted) { sbx220w.zz.H(syncObj, 10); }
              invoker.EndInvoke(ar);
            }
          } else {
            OnPostRequest(this, e);
          }
        } catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the PostRequest event handler: " + e2.Message);
          
          if (OnError != null) {
            HttpserverErrorEventArgs ue = new HttpserverErrorEventArgs();

            ue._ErrorCode = ex.p();
            ue._Description = ex.W();

            OnError(this, ue);
          }
          obj.f(ex);
        }

        // Returns the handler's Handled value.
        handled[0] = e._Handled;      
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePutRequest(long connectionID, string URI, bool[] handled) {
      if (OnPutRequest != null) {
        HttpserverPutRequestEventArgs e = new HttpserverPutRequestEventArgs();

        e.Charset = obj.IP();

        e._ConnectionID = connectionID;
        e._URI = URI;
        e._Handled = handled[0];

        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            lock (syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnPutRequest, new object[] { this, e });
              while (!ar.IsCompleted) { sbx220w.zz.H(syncObj, 10); }
              invoker.EndInvoke(ar);
            }
          } else {
            OnPutRequest(this, e);
          }
        } catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the PutRequest event handler: " + e2.Message);
          
          if (OnError != null) {
            HttpserverErrorEventArgs ue = new HttpserverErrorEventArgs();

            ue._ErrorCode = ex.p();
            ue._Description = ex.W();

            OnError(this, ue);
          }
          obj.f(ex);
        }

        // Returns the handler's Handled value.
        handled[0] = e._Handled;      
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireResourceAccess(long connectionID, string HTTPMethod, string URI, bool[] allow, string[] redirectURI) {
      if (OnResourceAccess != null) {
        HttpserverResourceAccessEventArgs e = new HttpserverResourceAccessEventArgs();

        e.Charset = obj.IP();

        e._ConnectionID = connectionID;
        e._HTTPMethod = HTTPMethod;
        e._URI = URI;
        e._Allow = allow[0];
        e._RedirectURI = redirectURI[0];

        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            lock (syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnResourceAccess, new object[] { this, e });
              while (!ar.IsCompleted) { sbx220w.zz.H(syncObj, 10); }
              invoker.EndInvoke(ar);
            }
          } else {
            OnResourceAccess(this, e);
          }
        } catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the ResourceAccess event handler: " + e2.Message);
          
          if (OnError != null) {
            HttpserverErrorEventArgs ue = new HttpserverErrorEventArgs();

            ue._ErrorCode = ex.p();
            ue._Description = ex.W();

            OnError(this, ue);
          }
          obj.f(ex);
        }

        // Both values are written back after the catch, so they run even when the handler threw,
        // unless OnError threw.
        allow[0] = e._Allow;
        redirectURI[0] = e._RedirectURI;      
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertValidate(long connectionID, bool[] accept) {
      if (OnTLSCertValidate != null) {
        HttpserverTLSCertValidateEventArgs e = new HttpserverTLSCertValidateEventArgs();

        e.Charset = obj.IP();

        e._ConnectionID = connectionID;
        e._Accept = accept[0];

        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            lock (syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnTLSCertValidate, new object[] { this, e });
              while (!ar.IsCompleted) { sbx220w.zz.H(syncObj, 10); }
              invoker.EndInvoke(ar);
            }
          } else {
            OnTLSCertValidate(this, e);
          }
        } catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + e2.Message);
          
          if (OnError != null) {
            HttpserverErrorEventArgs ue = new HttpserverErrorEventArgs();

            ue._ErrorCode = ex.p();
            ue._Description = ex.W();

            OnError(this, ue);
          }
          obj.f(ex);
        }

        // Returns the handler's Accept value.
        accept[0] = e._Accept;      
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSEstablished(long connectionID) {
      if (OnTLSEstablished != null) {
        HttpserverTLSEstablishedEventArgs e = new HttpserverTLSEstablishedEventArgs();

        e.Charset = obj.IP();

        e._ConnectionID = connectionID;

          try {
            if (invoker != null && invoker.InvokeRequired) {
              lock (syncObj) {
                IAsyncResult ar = invoker.BeginInvoke(OnTLSEstablished, new object[] { this, e });
                while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
                invoker.EndInvoke(ar);
              }
            } else OnTLSEstablished(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the TLSEstablished event handler: " + e2.Message);
        
          if (OnError != null) {
            HttpserverErrorEventArgs ue = new HttpserverErrorEventArgs();

            ue._ErrorCode = ex.p();
            ue._Description = ex.W();

          OnError(this, ue);
          }

          obj.f(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSHandshake(long connectionID, string serverName, bool[] abort) {
      if (OnTLSHandshake != null) {
        HttpserverTLSHandshakeEventArgs e = new HttpserverTLSHandshakeEventArgs();

        e.Charset = obj.IP();

        e._ConnectionID = connectionID;
        e._ServerName = serverName;
        e._Abort = abort[0];

        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            lock (syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnTLSHandshake, new object[] { this, e });
              while (!ar.IsCompleted) { sbx220w.zz.H(syncObj, 10); }
              invoker.EndInvoke(ar);
            }
          } else {
            OnTLSHandshake(this, e);
          }
        } catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the TLSHandshake event handler: " + e2.Message);
          
          if (OnError != null) {
            HttpserverErrorEventArgs ue = new HttpserverErrorEventArgs();

            ue._ErrorCode = ex.p();
            ue._Description = ex.W();

            OnError(this, ue);
          }
          obj.f(ex);
        }

        // Returns the handler's Abort value.
        abort[0] = e._Abort;      
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite) {
      if (OnTLSPSK != null) {
        HttpserverTLSPSKEventArgs e = new HttpserverTLSPSKEventArgs();

        e.Charset = obj.IP();

        e._ConnectionID = connectionID;
        e._Identity = identity;
        e._PSK = PSK[0];
        e._Ciphersuite = ciphersuite[0];

          try {
            if (invoker != null && invoker.InvokeRequired) {
              lock (syncObj) {
                IAsyncResult ar = invoker.BeginInvoke(OnTLSPSK, new object[] { this, e });
                while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
                invoker.EndInvoke(ar);
              }
            } else OnTLSPSK(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the TLSPSK event handler: " + e2.Message);
        
          if (OnError != null) {
            HttpserverErrorEventArgs ue = new HttpserverErrorEventArgs();

            ue._ErrorCode = ex.p();
            ue._Description = ex.W();

          OnError(this, ue);
          }

          obj.f(ex);
        }

        // Both out-values are written back after the catch, so they run after a handler exception
        // too.
        PSK[0] = e._PSK;
        ciphersuite[0] = e._Ciphersuite;

      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSShutdown(long connectionID) {
      if (OnTLSShutdown != null) {
        HttpserverTLSShutdownEventArgs e = new HttpserverTLSShutdownEventArgs();

        e.Charset = obj.IP();

        e._ConnectionID = connectionID;

          try {
            if (invoker != null && invoker.InvokeRequired) {
              lock (syncObj) {
                IAsyncResult ar = invoker.BeginInvoke(OnTLSShutdown, new object[] { this, e });
                while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
                invoker.EndInvoke(ar);
              }
            } else OnTLSShutdown(this, e);
        }
        catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the TLSShutdown event handler: " + e2.Message);
        
          if (OnError != null) {
            HttpserverErrorEventArgs ue = new HttpserverErrorEventArgs();

            ue._ErrorCode = ex.p();
            ue._Description = ex.W();

          OnError(this, ue);
          }

          obj.f(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTraceRequest(long connectionID, string URI, bool[] handled) {
      if (OnTraceRequest != null) {
        HttpserverTraceRequestEventArgs e = new HttpserverTraceRequestEventArgs();

        e.Charset = obj.IP();

        e._ConnectionID = connectionID;
        e._URI = URI;
        e._Handled = handled[0];

        try {
          if ((invoker != null) && (invoker.InvokeRequired)) {
            lock (syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnTraceRequest, new object[] { this, e });
              while (!ar.IsCompleted) { sbx220w.zz.H(syncObj, 10); }
              invoker.EndInvoke(ar);
            }
          } else {
            OnTraceRequest(this, e);
          }
        } catch (Exception e2) {
          sbx220w.zi ex = new sbx220w.zi(e2, -1, "An unhandled error occurred in the TraceRequest event handler: " + e2.Message);
          
          if (OnError != null) {
            HttpserverErrorEventArgs ue = new HttpserverErrorEventArgs();

            ue._ErrorCode = ex.p();
            ue._Description = ex.W();

            OnError(this, ue);
          }
          obj.f(ex);
        }

        // Returns the handler's Handled value.
        handled[0] = e._Handled;      
      }
    }

    #region Properties
    
    /// <summary>
    /// Read-only. Each get wraps the engine object in a new ExternalCrypto, so two reads return
    /// different wrapper instances over the same engine object.
    /// </summary>
    [Browsable(true)]
    [Category("HTTPServer")]
    [Description("Provides access to external signing and DC parameters.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    public ExternalCrypto ExternalCrypto
    {
      get
      {
        try
        {
          // A null engine value is returned as null rather than wrapped.
          sbx220w.QOQ retVal = obj.QO();
          return (retVal)==null ? null : new ExternalCrypto(retVal);
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
    }

    /// <summary>
    /// Found by name by the designer. Returning false keeps ExternalCrypto out of generated code
    /// despite its Content visibility.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeExternalCrypto() { return false; }

    [Browsable(false)]
    [Category("HTTPServer")]
    [Description("Populates the pinned client details.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public TLSClientEntry PinnedClient
    {
      get
      {
        try
        {
          // Each get builds a new TLSClientEntry over the engine value, or returns null when that
          // value is null.
          sbx220w.QOv retVal = obj.QQ();
          return (retVal)==null ? null : new TLSClientEntry(retVal);
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
    }

    /// <summary>
    /// Keeps PinnedClient out of designer-generated code.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializePinnedClient() { return false; }

    [Browsable(false)]
    [Category("HTTPServer")]
    [Description("Contains the certificate chain of the pinned client.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public CertificateList PinnedClientChain
    {
      get
      {
        try
        {
          sbx220w.QnT retVal = obj.Qn();
          // Differs from ServerCertificates only in the second CertificateList constructor
          // argument. It also throws the general SecureBlackboxException rather than the
          // Httpserver-specific one.
          return (retVal)==null ? null : new CertificateList(retVal, true, 0);
        }
        catch(sbx220w.zi ex) {throw new SecureBlackboxException(ex);}
      }
    }

    [Browsable(false)]
    [Category("HTTPServer")]
    [Description("The server's TLS certificates.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList ServerCertificates
    {
      get
      {
        try
        {
          sbx220w.QnT retVal = obj.J();
          // Each get wraps the engine list in a new CertificateList.
          return (retVal)==null ? null : new CertificateList(retVal, false, 0);
        }
        catch(sbx220w.zi ex) {throw new SecureBlackboxException(ex);}
      }
      set
      {
        try
        {
          // The setter hands the engine the underlying object of the given list. Null is passed
          // through as null.
          obj.U((value)==null ? null : (sbx220w.QnT) value.GetUnderlyingObject());
        }
        catch(sbx220w.zi ex) {throw new SecureBlackboxException(ex);}
      }
    }

    [Browsable(true)]
    [Category("HTTPServer")]
    [Description("Manages network connection settings.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    public SocketSettings SocketSettings
    {
      get
      {
        try
        {
          // Read-only. Each get returns a new SocketSettings wrapper, or null if the engine
          // returns null.
          sbx220w.Db retVal = obj.i();
          return (retVal)==null ? null : new SocketSettings(retVal);
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
    }

    /// <summary>
    /// Keeps SocketSettings out of designer-generated code.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSocketSettings() { return false; }

    [Browsable(true)]
    [Category("HTTPServer")]
    [Description("Manages TLS layer settings.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    public TLSSettings TLSSettings
    {
      get
      {
        try
        {
          // Reached through the sbx220w.QOp cast, which selects that interface's b() member rather
          // than one directly on obj.
          sbx220w.zQ retVal = ((sbx220w.QOp) obj).b();
          return (retVal)==null ? null : new TLSSettings(retVal);
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
    }

    /// <summary>
    /// Keeps TLSSettings out of designer-generated code.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeTLSSettings() { return false; }

    [Browsable(false)]
    [Category("HTTPServer")]
    [Description("Provides a list of registered users.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public UserAccountList Users
    {
      get
      {
        try
        {
          // Each get returns a new UserAccountList wrapper. The setter below replaces the engine's
          // list with the given list's underlying object, or null.
          sbx220w.QJs retVal = obj.S();
          return (retVal)==null ? null : new UserAccountList(retVal, false, 0);
        }
        catch(sbx220w.zi ex) {throw new SecureBlackboxException(ex);}
      }
      set
      {
        try
        {
          // A null value is passed to the engine as null.
          obj.b((value)==null ? null : (sbx220w.QJs) value.GetUnderlyingObject());
        }
        catch(sbx220w.zi ex) {throw new SecureBlackboxException(ex);}
      }
    }

    [Browsable(false)]
    [Category("HTTPServer")]
    [DefaultValue(false)]
    [Description("Indicates whether the server is active and is listening to new connections.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public bool Active
    {
      get
      {
        try
        {
          // The QOp cast matters here, since plain obj.n() is the AllowKeepAlive getter.
          return ((sbx220w.QOp) obj).n();
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
    }

    [Browsable(true)]
    [Category("HTTPServer")]
    [DefaultValue(true)]
    [Description("Enables or disables keep-alive mode.")]
    public bool AllowKeepAlive
    {
      get
      {
        try
        {
          // Same engine members as the constructor's f(true), so the default is true.
          return obj.n();
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
      set
      {
        try
        {
          obj.f(value);
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
    }
    
    [Browsable(true)]
    [Category("HTTPServer")]
    [DefaultValue(false)]
    [Description("Enables or disables basic authentication.")]
    public bool AuthBasic
    {
      get
      {
        try
        {
          // Getter R() and setter l(bool). The constructor sets it to false.
          return obj.R();
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
      set
      {
        try
        {
          obj.l(value);
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
    }
    
    [Browsable(true)]
    [Category("HTTPServer")]
    [DefaultValue(false)]
    [Description("Enables or disables digest authentication.")]
    public bool AuthDigest
    {
      get
      {
        try
        {
          // Getter b() and setter W(bool). The constructor sets it to false.
          return obj.b();
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
      set
      {
        try
        {
          obj.W(value);
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
    }
    
    [Browsable(true)]
    [Category("HTTPServer")]
    [DefaultValue(20)]
    [Description("Specifies digest expiration time for digest authentication.")]
    public int AuthDigestExpire
    {
      get
      {
        try
        {
          // Getter d() and setter Y(int). The constructor's Y(20) gives the default of 20.
          return obj.d();
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
      set
      {
        try
        {
          obj.Y(value);
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
    }
    
    [Browsable(true)]
    [Category("HTTPServer")]
    [DefaultValue("SecureBlackbox")]
    [Description("Specifies authentication realm for digest and NTLM authentication.")]
    public string AuthRealm
    {
      get
      {
        try
        {
          // Getter K() and setter t(string). The constructor sets "SecureBlackbox".
          return obj.K();
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
      set
      {
        try
        {
          obj.t(value);
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
    }

    [Browsable(false)]
    [Category("HTTPServer")]
    [DefaultValue(0)]
    [Description("Indicates the bound listening port.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public int BoundPort
    {
      get
      {
        try
        {
          // Read through the QOp cast. Distinct from Port, which is the configured value.
          return ((sbx220w.QOp) obj).K();
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
    }

    [Browsable(true)]
    [Category("HTTPServer")]
    [DefaultValue(HttpserverClientAuths.ccatNoAuth)]
    [Description("Enables or disables certificate-based client authentication.")]
    public HttpserverClientAuths ClientAuth
    {
      get
      {
        try
        {
          // The engine's int is cast to the enum without a range check, so an unlisted value comes
          // back as an undefined enum value.
          return (HttpserverClientAuths) obj.Qr();
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
      set
      {
        try
        {
          // Passed as int. The constructor's x(0) sets it to the value the DefaultValue attribute
          // names.
          obj.x((int) value);
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
    }
    
    [Browsable(true)]
    [Category("HTTPServer")]
    [DefaultValue(6)]
    [Description("The default compression level to use.")]
    public int CompressionLevel
    {
      get
      {
        try
        {
          // Getter Y() and setter g(int). The constructor's g(6) gives the default of 6.
          return obj.Y();
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
      set
      {
        try
        {
          obj.g(value);
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
    }
    
    [Browsable(true)]
    [Category("HTTPServer")]
    [DefaultValue("")]
    [Description("The document root of the server.")]
    public string DocumentRoot
    {
      get
      {
        try
        {
          // The H(string) setter overload. Changing the argument type would instead reach H(int),
          // the HandshakeTimeout setter.
          return obj.H();
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
      set
      {
        try
        {
          obj.H(value);
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
    }

    [Browsable(false)]
    [Category("HTTPServer")]
    [DefaultValue(HttpserverErrorOrigins.eoLocal)]
    [Description("Indicates the endpoint where the error originates from.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public HttpserverErrorOrigins ErrorOrigin
    {
      get
      {
        try
        {
          // The constructor does not set this property. The enum cast carries no range check.
          return (HttpserverErrorOrigins) obj.x();
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
      set
      {
        try
        {
          obj.p((int) value);
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
    }

    [Browsable(false)]
    [Category("HTTPServer")]
    [DefaultValue(HttpserverErrorSeverities.esWarning)]
    [Description("The severity of the error that happened.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public HttpserverErrorSeverities ErrorSeverity
    {
      get
      {
        try
        {
          // The constructor does not set this property. Like ErrorOrigin, it is cast without a
          // range check.
          return (HttpserverErrorSeverities) obj.Qy();
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
      set
      {
        try
        {
          obj.E((int) value);
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
    }
    
    [Browsable(true)]
    [Category("HTTPServer")]
    [DefaultValue(false)]
    [Description("Reserved.")]
    public bool FIPSMode
    {
      get
      {
        try
        {
          // The getter goes through the sbx220w.zp cast because plain obj.d() is the
          // AuthDigestExpire getter. The setter uses the d(bool) overload directly.
          return ((sbx220w.zp) obj).d();
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
      set
      {
        try
        {
          obj.d(value);
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
    }
    
    [Browsable(true)]
    [Category("HTTPServer")]
    [DefaultValue(20000)]
    [Description("Specifies the handshake timeout in milliseconds.")]
    public int HandshakeTimeout
    {
      get
      {
        try
        {
          // Milliseconds. The H(int) setter overload gives the constructor's default of 20000.
          return obj.E();
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
      set
      {
        try
        {
          obj.H(value);
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
    }
    
    [Browsable(true)]
    [Category("HTTPServer")]
    [DefaultValue("")]
    [Description("The host to bind the listening port to.")]
    public string Host
    {
      get
      {
        try
        {
          // Getter O() and setter n(string). The constructor sets "", which matches the
          // DefaultValue attribute.
          return obj.O();
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
      set
      {
        try
        {
          obj.n(value);
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
    }
    
    [Browsable(true)]
    [Category("HTTPServer")]
    [DefaultValue(80)]
    [Description("Specifies the port number to listen for connections on.")]
    public int Port
    {
      get
      {
        try
        {
          // The getter calls obj.U() directly while the setter goes through the QOp cast, as the
          // constructor's f(80) does.
          return obj.U();
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
      set
      {
        try
        {
          ((sbx220w.QOp) obj).f(value);
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
    }
    
    [Browsable(true)]
    [Category("HTTPServer")]
    [DefaultValue(0)]
    [Description("Specifies the lower limit of the listening port range for incoming connections.")]
    public int PortRangeFrom
    {
      get
      {
        try
        {
          // The getter reads obj.a() directly, and the setter uses the QOp-cast K(int), not
          // obj.K(bool), which is the UseChunkedTransfer setter.
          return obj.a();
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
      set
      {
        try
        {
          ((sbx220w.QOp) obj).K(value);
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
    }
    
    [Browsable(true)]
    [Category("HTTPServer")]
    [DefaultValue(0)]
    [Description("Specifies the upper limit of the listening port range for incoming connections.")]
    public int PortRangeTo
    {
      get
      {
        try
        {
          // The getter reads through the QOp cast, and the setter uses J(int) directly. Both
          // bounds default to 0.
          return ((sbx220w.QOp) obj).H();
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
      set
      {
        try
        {
          obj.J(value);
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
    }
    
    [Browsable(true)]
    [Category("HTTPServer")]
    [DefaultValue(360000)]
    [Description("Specifies the default session timeout value in milliseconds.")]
    public int SessionTimeout
    {
      get
      {
        try
        {
          // Milliseconds. The a(int) setter overload gives the constructor's 360000, which is six
          // minutes.
          return obj.p();
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
      set
      {
        try
        {
          obj.a(value);
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
    }
    
    [Browsable(true)]
    [Category("HTTPServer")]
    [DefaultValue(false)]
    [Description("Enables chunked transfer.")]
    public bool UseChunkedTransfer
    {
      get
      {
        try
        {
          // Getter t() and setter K(bool). The constructor sets it to false.
          return obj.t();
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
      set
      {
        try
        {
          obj.K(value);
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
    }
    
    [Browsable(true)]
    [Category("HTTPServer")]
    [DefaultValue(false)]
    [Description("Enables or disables server-side compression.")]
    public bool UseCompression
    {
      get
      {
        try
        {
          // Getter W() and setter U(bool). CompressionLevel holds the level used with it.
          return obj.W();
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
      set
      {
        try
        {
          obj.U(value);
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
    }
    
    [Browsable(true)]
    [Category("HTTPServer")]
    [DefaultValue("SecureBlackbox")]
    [Description("Specifies the web site name to use in the certificate.")]
    public string WebsiteName
    {
      get
      {
        try
        {
          // Getter f() and setter O(string). The constructor sets "SecureBlackbox".
          return obj.f();
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
      set
      {
        try
        {
          obj.O(value);
        }
        catch(sbx220w.zi ex) { throw new SecureBlackboxHttpserverException(ex);}
      }
    }

    #endregion
    
    #region Methods
    /// <summary>
    /// An exact, case-sensitive "NodeID" is answered by sbx220w.r.A() without consulting the
    /// engine. Any other string goes to the engine through the sbx220w.zp cast.
    /// </summary>
    public string Config(string configurationString) {
      // Lazy license check shared by every public method. It runs sbx220w.f.L with 602 and the
      // current rtk, which may be null, then sets rtk_pass. If L throws, the flag stays false and
      // the next public call repeats the check.
      if (!rtk_pass) { sbx220w.f.L(602, typeof(Httpserver), rtk); rtk_pass = true; }

      if (configurationString == "NodeID") return (sbx220w.r.A()); 
      
      try {
        return ((sbx220w.zp) obj).S(configurationString);
      }
      catch (sbx220w.zi ex) {throw new SecureBlackboxHttpserverException(ex);}
    }

    /// <summary>
    /// Passes both strings through and returns the engine's result string.
    /// </summary>
    public string DoAction(string actionID, string actionParams) {
      if (!rtk_pass) { sbx220w.f.L(602, typeof(Httpserver), rtk); rtk_pass = true; }
      try {
        return obj.kA(actionID, actionParams);
      }
      catch (sbx220w.zi ex) {throw new SecureBlackboxHttpserverException(ex);}
    }

    /// <summary>
    /// forced is passed to the engine unchanged.
    /// </summary>
    public void DropClient(long connectionId, bool forced) {
      if (!rtk_pass) { sbx220w.f.L(602, typeof(Httpserver), rtk); rtk_pass = true; }

      try {
        obj.H(connectionId, forced);
      }
      catch (sbx220w.zi ex) {throw new SecureBlackboxHttpserverException(ex);}
    }
    
    /// <summary>
    /// GetRequestBytes, GetRequestString and GetRequestStream take the same connection id and
    /// filter and differ only in how the result is delivered.
    /// </summary>
    public byte[] GetRequestBytes(long connectionId, string requestFilter) {
      if (!rtk_pass) { sbx220w.f.L(602, typeof(Httpserver), rtk); rtk_pass = true; }

      try {
        return obj.n(connectionId, requestFilter);
      }
      catch (sbx220w.zi ex) {throw new SecureBlackboxHttpserverException(ex);}
    }
    
    /// <summary>
    /// Returns the engine's value for the named header of the given connection's request.
    /// </summary>
    public string GetRequestHeader(long connectionId, string headerName) {
      if (!rtk_pass) { sbx220w.f.L(602, typeof(Httpserver), rtk); rtk_pass = true; }

      try {
        return obj.C(connectionId, headerName);
      }
      catch (sbx220w.zi ex) {throw new SecureBlackboxHttpserverException(ex);}
    }
    
    /// <summary>
    /// Writes into the caller's stream. The stream is owned and disposed by the caller.
    /// </summary>
    public void GetRequestStream(long connectionId, string requestFilter, Stream outputStream) {
      if (!rtk_pass) { sbx220w.f.L(602, typeof(Httpserver), rtk); rtk_pass = true; }

      try {
        obj.O(connectionId, requestFilter, outputStream);
      }
      catch (sbx220w.zi ex) {throw new SecureBlackboxHttpserverException(ex);}
    }
    
    public string GetRequestString(long connectionId, string requestFilter) {
      if (!rtk_pass) { sbx220w.f.L(602, typeof(Httpserver), rtk); rtk_pass = true; }

      try {
        return obj.J(connectionId, requestFilter);
      }
      catch (sbx220w.zi ex) {throw new SecureBlackboxHttpserverException(ex);}
    }
    
    /// <summary>
    /// Takes only a connection id and returns the engine's string.
    /// </summary>
    public string GetRequestUsername(long connectionId) {
      if (!rtk_pass) { sbx220w.f.L(602, typeof(Httpserver), rtk); rtk_pass = true; }

      try {
        return obj.S(connectionId);
      }
      catch (sbx220w.zi ex) {throw new SecureBlackboxHttpserverException(ex);}
    }
    
    /// <summary>
    /// Reads back a response header, the counterpart of SetResponseHeader.
    /// </summary>
    public string GetResponseHeader(long connectionId, string headerName) {
      if (!rtk_pass) { sbx220w.f.L(602, typeof(Httpserver), rtk); rtk_pass = true; }

      try {
        return obj.K(connectionId, headerName);
      }
      catch (sbx220w.zi ex) {throw new SecureBlackboxHttpserverException(ex);}
    }
    
    /// <summary>
    /// Returns the engine's string result, without parsing it here.
    /// </summary>
    public string ListClients() {
      if (!rtk_pass) { sbx220w.f.L(602, typeof(Httpserver), rtk); rtk_pass = true; }

      try {
        return obj.QU();
      }
      catch (sbx220w.zi ex) {throw new SecureBlackboxHttpserverException(ex);}
    }

    /// <summary>
    /// Takes only a connection id. Any result is left to the engine.
    /// </summary>
    public void PinClient(long connectionId) {
      if (!rtk_pass) { sbx220w.f.L(602, typeof(Httpserver), rtk); rtk_pass = true; }

      try {
        obj.QQ(connectionId);
      }
      catch (sbx220w.zi ex) {throw new SecureBlackboxHttpserverException(ex);}
    }
    
    /// <summary>
    /// Hands raw request bytes to the engine and returns its response bytes.
    /// </summary>
    public byte[] ProcessGenericRequest(long connectionId, byte[] requestBytes) {
      if (!rtk_pass) { sbx220w.f.L(602, typeof(Httpserver), rtk); rtk_pass = true; }

      try {
        return obj.U(connectionId, requestBytes);
      }
      catch (sbx220w.zi ex) {throw new SecureBlackboxHttpserverException(ex);}
    }
    
    /// <summary>
    /// Stream form of ProcessGenericRequest. Request headers go as a string, the body is read from
    /// requestData and the result goes to responseData.
    /// </summary>
    public void ProcessGenericRequestStream(long connectionId, string requestHeaders, Stream requestData, Stream responseData) {
      if (!rtk_pass) { sbx220w.f.L(602, typeof(Httpserver), rtk); rtk_pass = true; }

      try {
        obj.V(connectionId, requestHeaders, requestData, responseData);
      }
      catch (sbx220w.zi ex) {throw new SecureBlackboxHttpserverException(ex);}
    }
    
    /// <summary>
    /// SetResponseBytes, SetResponseFile, SetResponseStream and SetResponseString all take a
    /// content type and a response filter. They differ only in where the body comes from.
    /// </summary>
    public void SetResponseBytes(long connectionId, byte[] bytes, string contentType, string responseFilter) {
      if (!rtk_pass) { sbx220w.f.L(602, typeof(Httpserver), rtk); rtk_pass = true; }

      try {
        obj.K(connectionId, bytes, contentType, responseFilter);
      }
      catch (sbx220w.zi ex) {throw new SecureBlackboxHttpserverException(ex);}
    }
    
    /// <summary>
    /// The file name goes to the engine unchanged, without a path check here.
    /// </summary>
    public void SetResponseFile(long connectionId, string fileName, string contentType, string responseFilter) {
      if (!rtk_pass) { sbx220w.f.L(602, typeof(Httpserver), rtk); rtk_pass = true; }

      try {
        obj.c(connectionId, fileName, contentType, responseFilter);
      }
      catch (sbx220w.zi ex) {throw new SecureBlackboxHttpserverException(ex);}
    }
    
    /// <summary>
    /// Returns the engine's bool result unchanged.
    /// </summary>
    public bool SetResponseHeader(long connectionId, string headerName, string value) {
      if (!rtk_pass) { sbx220w.f.L(602, typeof(Httpserver), rtk); rtk_pass = true; }

      try {
        return obj.r(connectionId, headerName, value);
      }
      catch (sbx220w.zi ex) {throw new SecureBlackboxHttpserverException(ex);}
    }
    
    /// <summary>
    /// The status code is passed to the engine without range checking here.
    /// </summary>
    public void SetResponseStatus(long connectionId, int statusCode) {
      if (!rtk_pass) { sbx220w.f.L(602, typeof(Httpserver), rtk); rtk_pass = true; }

      try {
        obj.V(connectionId, statusCode);
      }
      catch (sbx220w.zi ex) {throw new SecureBlackboxHttpserverException(ex);}
    }
    
    /// <summary>
    /// closeStream is passed to the engine as given, so the engine decides whether dataStream is
    /// closed after use.
    /// </summary>
    public void SetResponseStream(long connectionId, Stream dataStream, bool closeStream, string contentType, string responseFilter) {
      if (!rtk_pass) { sbx220w.f.L(602, typeof(Httpserver), rtk); rtk_pass = true; }

      try {
        obj.S(connectionId, dataStream, closeStream, contentType, responseFilter);
      }
      catch (sbx220w.zi ex) {throw new SecureBlackboxHttpserverException(ex);}
    }
    
    /// <summary>
    /// The string body goes to the engine together with its content type and response filter.
    /// </summary>
    public void SetResponseString(long connectionId, string dataStr, string contentType, string responseFilter) {
      if (!rtk_pass) { sbx220w.f.L(602, typeof(Httpserver), rtk); rtk_pass = true; }

      try {
        obj.p(connectionId, dataStr, contentType, responseFilter);
      }
      catch (sbx220w.zi ex) {throw new SecureBlackboxHttpserverException(ex);}
    }
    
    /// <summary>
    /// Runs the lazy license check first, so a failing check throws from Start before the engine
    /// starts.
    /// </summary>
    public void Start() {
      if (!rtk_pass) { sbx220w.f.L(602, typeof(Httpserver), rtk); rtk_pass = true; }

      try {
        obj.Iw();
      }
      catch (sbx220w.zi ex) {throw new SecureBlackboxHttpserverException(ex);}
    }
    
    /// <summary>
    /// Stop also runs the lazy license check, so it can throw for the same reason Start can.
    /// </summary>
    public void Stop() {
      if (!rtk_pass) { sbx220w.f.L(602, typeof(Httpserver), rtk); rtk_pass = true; }

      try {
        obj.Ie();
      }
      catch (sbx220w.zi ex) {throw new SecureBlackboxHttpserverException(ex);}
    }

    #endregion
  }

}
