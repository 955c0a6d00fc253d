/*
 * Wraps an HTTP upload engine object as a designer-ready Component, with every property and method
 * forwarding to that engine and rethrowing engine errors as the component's own exception type.
 * Data flows the other way through the public Fire methods: each builds an event-args object and
 * raises the matching event, either inline or, when InvokeThrough holds another
 * SynchronizationContext, by posting the handler there and blocking until it finishes. Handler
 * exceptions are wrapped, reported through OnError and stored back on the engine. The constructor
 * seeds engine defaults and then runs license validation. Public methods run a once-per-instance
 * runtime key check before touching the engine, and Dispose releases the license object and the
 * engine.
 */
namespace nsoftware.GardeLia {
  using System;
  using System.ComponentModel;
  using System.Runtime.CompilerServices;
  using FtpClient;
  using System.Threading;
  using System.IO;
  using System.Security.Cryptography.X509Certificates;
  using System.Security;
  using System.Linq;

  // LicenseProvider ties the LicenseManager.Validate calls in the constructor to the provider type
  // named here. DefaultEvent makes OnUploadProgress the event a designer opens when the component
  // is double-clicked.
  [LicenseProvider(typeof(WebuploadExtraValues))]
  [DefaultEvent("OnUploadProgress")]
  #pragma warning disable 1591

  public class Webupload : Component, IPWorksComponent, IComponentControl {

    //runtime license
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// Returns the cached static context if set, otherwise the result of the base lookup. Any
    /// exception thrown during the lookup yields null, which sends the constructor to its plain
    /// Validate branch.
    /// </summary>
    static object GetHttpContext()
    {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }
    /// <summary>
    /// Static cache read by GetHttpContext. While it is null, the base lookup runs on every
    /// construction.
    /// </summary>
    private static object httpCtx = null;
    static object GetHttpContextBase()
    {
      return null;
    }
    /// <summary>
    /// Engine instance that holds all request and response state. It is created once in the
    /// constructor and used by every property, method and Fire method; the Fire methods also hand
    /// handler errors back to it.
    /// </summary>
    private HttpPostClient obj;
    /// <summary>
    /// Lock object handed to the engine at construction and also locked by InvokeEvent for the
    /// whole time it waits on a posted handler.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Runtime key. It is set by the key-taking constructor, the RuntimeLicense setter or that
    /// property's getter, and is passed to the license helper by RTKCheck and Config.
    /// </summary>
    private string rtk;
    /// <summary>
    /// License returned by LicenseManager.Validate in the constructor's default branch. It stays
    /// null on the other branches and is disposed and cleared in MyDispose.
    /// </summary>
    private System.ComponentModel.License lob = null;

    #region Properties
    [Browsable(false)]
    [Category("WebUpload")]
    [DefaultValue("")]
    [Description("This property is the first line of the last server response.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    
    public string StatusLine {
      get {
        try {
          // Engine errors never reach callers as EngineException2. Every member wraps them in
          // GardeLiaWebuploadException.
          return obj.im();
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }
    #endregion

    #region Constructors
    /// <summary>
    /// Used by designers and plain code. It chains with a null container and a null key, so
    /// licensing goes through LicenseManager rather than a stored key.
    /// </summary>
    public Webupload() : this((IContainer)null) {}
    /// <summary>
    /// Passing a key skips LicenseManager entirely. The key is stored and checked once by RTKCheck
    /// at the end of construction.
    /// </summary>
    public Webupload(string rtk) : this((IContainer)null, rtk) {}

    public Webupload(IContainer container) : this(container, null) {}
    /// <summary>
    /// Becomes true only after the first RTKCheck returns. If the helper throws, it stays false, so
    /// the next public call repeats the check.
    /// </summary>
    private bool rtk_pass;
    /// <summary>
    /// The component is added to the container before anything else. A container that later
    /// disposes its components will therefore reach this one even if license validation below
    /// throws.
    /// </summary>
    public Webupload(IContainer container, string rtk) {

      if (container != null) container.Add(this);
      // Seeds the engine's defaults. Several of these are the same calls that the Accept,
      // Authorization, AuthScheme, FollowRedirects, SSLProvider, Timeout, TransferredDataLimit,
      // URL, Password and User setters make, so the values match those properties' DefaultValue
      // attributes (empty strings, 0, 60 and 0L).
      try {
        syncObj = new Object();
        obj = new HttpPostClient(this, syncObj);
        obj.EU("GardeLia");
        obj.vv("8648");
        obj.Sp("");
        obj.So("");
        obj.SJ(0);
        obj.SW(0);
        obj.pH("");
        obj.mt("");
        obj.XV(0);
        obj.nU(60);
        obj.SetTransferredDataLimit(0L);
        obj.SetRequestUrl("");
        obj.mH("");
      }
      catch (EngineException2) {}
      // An explicit key takes priority over both LicenseManager paths below.
      if (rtk != null)
      {
        this.rtk = rtk;
        RTKCheck();
      }
      else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
      {
        // Locking on the LicenseManager type serializes this swap of the process-wide
        // CurrentContext with any other code that locks the same type.
        lock (typeof(System.ComponentModel.LicenseManager)) {
          System.ComponentModel.LicenseContext prev = System.ComponentModel.LicenseManager.CurrentContext;
          try {
            // CurrentContext has to be assigned before LockContext, because LicenseManager refuses
            // to change the context while it is locked.
            System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.Validate(typeof(Webupload), this);
          }
          catch (System.Exception) {
            
          }
          finally {
            // Unlocking comes before restoring prev for the same reason as above: setting
            // CurrentContext on a locked manager throws. The finally block puts the previous
            // context back even when Validate fails.
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = prev;
          }
        }
      }
      else
      {
        // Default branch. LicenseManager.Validate throws a LicenseException when no valid license
        // is found, which makes construction fail. The returned license is kept so MyDispose can
        // release it.
        lob = System.ComponentModel.LicenseManager.Validate(typeof(Webupload), this);
      }
    }

    [ParenthesizePropertyName(true)]
    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("GardeLia 2022 - www.componentvendor.example")]
    [Editor("nsoftware.GardeLia.AboutWebuploadTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public string About {
      // Assignments are ignored. The setter exists so the designer's About editor can show the
      // property, and the getter always reports the fixed string.
      get { return "GardeLia 2022 [Build 8648]"; }
      set { }
    }

    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("WebUpload")]
    [Browsable(false)]
    [DefaultValue("")]
    public string RuntimeLicense {
      get {
        // A non-empty cached key wins. Otherwise the helper is asked on every get and its result
        // is cached. An exception leaves rtk unchanged, and a null result makes the getter return
        // an empty string rather than null.
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          int c = 0;
          rtk = LicenseHelper2.d(51, typeof(Webupload), ref c);
        }
        catch (System.Exception) {
        }
        return rtk ?? "";
      }
      // Null and empty values are ignored, so they cannot clear the key. "-" is the only way to
      // clear it: being non-empty, it is stored first and then replaced by null. Example: after
      // setting "-", rtk is null, so the next get asks the helper again.
      set {
        if (value != null && value.Length > 0) {
          rtk = value;
        }
        if (value == "-") rtk = null;
      }
    }

    /// <summary>
    /// Runs the helper check against the current rtk at most once per instance. Because rtk_pass is
    /// set only after the call returns, a check that throws is repeated by the next public method
    /// call.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass) {
        LicenseHelper2.F(51, typeof(Webupload), rtk);
        rtk_pass = true;
      }
    }

    /// <summary>
    /// MyDispose runs inside try so that base.Dispose, which removes the component from its site
    /// and container, still runs if releasing the license or the engine throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
      } finally {
        base.Dispose(disposing);
      }
    }
    /// <summary>
    /// lob is cleared after disposal, so a second Dispose call does not dispose the license again.
    /// </summary>
    private void MyDispose() {
                  
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null)
        obj.Dispose();
    }
    #endregion

    #region Events
    /// <summary>
    /// Each event below has its own delegate type taking the sender and a matching args class, and
    /// is raised only by the matching Fire method in the next region.
    /// </summary>
    public delegate void OnConnectedHandler(object sender, WebuploadConnectedEventArgs e);
    [Description("This event is fired immediately after a connection completes (or fails).")]
    
    public event OnConnectedHandler OnConnected;

    public delegate void OnConnectionStatusHandler(object sender, WebuploadConnectionStatusEventArgs e);
    [Description("This event is fired to indicate changes in the connection state.")]
    
    public event OnConnectionStatusHandler OnConnectionStatus;

    public delegate void OnDisconnectedHandler(object sender, WebuploadDisconnectedEventArgs e);
    [Description("This event is fired when a connection is closed.")]
    
    public event OnDisconnectedHandler OnDisconnected;

    public delegate void OnEndTransferHandler(object sender, WebuploadEndTransferEventArgs e);
    [Description("Fired when a document finishes transferring.")]
    
    public event OnEndTransferHandler OnEndTransfer;

    public delegate void OnErrorHandler(object sender, WebuploadErrorEventArgs e);
    [Description("Information about errors during data delivery.")]
    
    public event OnErrorHandler OnError;

    public delegate void OnHeaderHandler(object sender, WebuploadHeaderEventArgs e);
    [Description("This event is fired every time a header line comes in.")]
    
    public event OnHeaderHandler OnHeader;

    public delegate void OnLogHandler(object sender, WebuploadLogEventArgs e);
    [Description("This event fires once for each log message.")]
    
    public event OnLogHandler OnLog;

    public delegate void OnRedirectHandler(object sender, WebuploadRedirectEventArgs e);
    [Description("This event is fired when a redirection is received from the server.")]
    
    public event OnRedirectHandler OnRedirect;

    public delegate void OnSetCookieHandler(object sender, WebuploadSetCookieEventArgs e);
    [Description("This event is fired for every cookie set by the server.")]
    
    public event OnSetCookieHandler OnSetCookie;

    public delegate void OnSSLServerAuthenticationHandler(object sender, WebuploadSSLServerAuthenticationEventArgs e);
    [Description("Fired after the server presents its certificate to the client.")]
    
    public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

    public delegate void OnSSLStatusHandler(object sender, WebuploadSSLStatusEventArgs e);
    [Description("Shows the progress of the secure connection.")]
    
    public event OnSSLStatusHandler OnSSLStatus;

    public delegate void OnStartTransferHandler(object sender, WebuploadStartTransferEventArgs e);
    [Description("Fired when a document starts transferring (after the headers).")]
    
    public event OnStartTransferHandler OnStartTransfer;

    public delegate void OnStatusHandler(object sender, WebuploadStatusEventArgs e);
    [Description("This event is fired when the HTTP status line is received from the server.")]
    
    public event OnStatusHandler OnStatus;

    public delegate void OnTransferHandler(object sender, WebuploadTransferEventArgs e);
    [Description("This event is fired while a document transfers (delivers document).")]
    
    public event OnTransferHandler OnTransfer;

    public delegate void OnUploadProgressHandler(object sender, WebuploadUploadProgressEventArgs e);
    [Description("Fired while the component is uploading files to the URL .")]
    
    public event OnUploadProgressHandler OnUploadProgress;
    #endregion

    #region Event trigger methods
    /// <summary>
    /// This is the pattern shared by the Fire methods. Nothing is built when no handler is
    /// attached, and Charset is filled from the engine before the handler runs. A handler exception
    /// is wrapped with code -1 and a message naming the event, reported to OnError, then stored on
    /// the engine rather than rethrown to the engine's caller.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnected(int statusCode, string description) {
      if (OnConnected != null) {
        WebuploadConnectedEventArgs e = new WebuploadConnectedEventArgs();
        e.Charset = obj.pH();
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          // The handler is posted through InvokeEvent only when InvokeThrough is set and is not
          // the current thread's context. Posting from the context's own thread and then waiting
          // would block the very thread that has to run the posted handler, so in that case the
          // handler is called inline.
          if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnConnected, e);
          } else OnConnected(this, e);
        }
        catch(Exception ex) {
          // Every handler failure in this class uses code -1. The original exception is kept as
          // the inner cause, and its message is appended to the text.
          EngineException2 ee = new EngineException2(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
          ReportEventError(ee);
          // Stored after OnError has been told. Since the exception is swallowed here, this is the
          // only way the failure reaches the engine after the Fire call returns.
          obj.StoreEventError(ee);
        }
      }
    }

    /// <summary>
    /// Same pattern, with the connection event text, status code and description copied into the
    /// args.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
      if (OnConnectionStatus != null) {
        WebuploadConnectionStatusEventArgs e = new WebuploadConnectionStatusEventArgs();
        e.Charset = obj.pH();
        e._ConnectionEvent = connectionEvent;
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnConnectionStatus, e);
          } else OnConnectionStatus(this, e);
        }
        catch(Exception ex) {
          EngineException2 ee = new EngineException2(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
          ReportEventError(ee);
          obj.StoreEventError(ee);
        }
      }
    }

    /// <summary>
    /// Same pattern, carrying the status code and description given for the closed connection.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnected(int statusCode, string description) {
      if (OnDisconnected != null) {
        WebuploadDisconnectedEventArgs e = new WebuploadDisconnectedEventArgs();
        e.Charset = obj.pH();
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnDisconnected, e);
          } else OnDisconnected(this, e);
        }
        catch(Exception ex) {
          EngineException2 ee = new EngineException2(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
          ReportEventError(ee);
          obj.StoreEventError(ee);
        }
      }
    }

    /// <summary>
    /// Same pattern. The direction value is passed through unchanged, as FireStartTransfer and
    /// FireTransfer also do.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransfer(int direction) {
      if (OnEndTransfer != null) {
        WebuploadEndTransferEventArgs e = new WebuploadEndTransferEventArgs();
        e.Charset = obj.pH();
        e._Direction = direction;
        try {
          if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnEndTransfer, e);
          } else OnEndTransfer(this, e);
        }
        catch(Exception ex) {
          EngineException2 ee = new EngineException2(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
          ReportEventError(ee);
          obj.StoreEventError(ee);
        }
      }
    }

    /// <summary>
    /// Unlike the other Fire methods, a failure here is only stored on the engine. Calling
    /// ReportEventError would invoke the same OnError handler that just threw.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        WebuploadErrorEventArgs e = new WebuploadErrorEventArgs();
        e.Charset = obj.pH();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnError, e);
          } else OnError(this, e);
        }
        catch(Exception ex) {
          EngineException2 ee = new EngineException2(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.StoreEventError(ee);
        }
      }
    }

    /// <summary>
    /// Raised once per header field and value pair, so the handler runs once for each received
    /// header line.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireHeader(string field, string value) {
      if (OnHeader != null) {
        WebuploadHeaderEventArgs e = new WebuploadHeaderEventArgs();
        e.Charset = obj.pH();
        e._Field = field;
        e._Value = value;
        try {
          if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnHeader, e);
          } else OnHeader(this, e);
        }
        catch(Exception ex) {
          EngineException2 ee = new EngineException2(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
          ReportEventError(ee);
          obj.StoreEventError(ee);
        }
      }
    }

    /// <summary>
    /// Same pattern, carrying the level, message text and log type unchanged.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireLog(int logLevel, string message, string logType) {
      if (OnLog != null) {
        WebuploadLogEventArgs e = new WebuploadLogEventArgs();
        e.Charset = obj.pH();
        e._LogLevel = logLevel;
        e._Message = message;
        e._LogType = logType;
        try {
          if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnLog, e);
          } else OnLog(this, e);
        }
        catch(Exception ex) {
          EngineException2 ee = new EngineException2(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
          ReportEventError(ee);
          obj.StoreEventError(ee);
        }
      }
    }

    /// <summary>
    /// accept is a one-element array used as an in/out flag. The handler sees the engine's current
    /// choice in e.Accept, and the final value is written back to accept[0]. With no handler
    /// attached, the array is left untouched.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRedirect(string location, bool[] accept) {
      if (OnRedirect != null) {
        WebuploadRedirectEventArgs e = new WebuploadRedirectEventArgs();
        e.Charset = obj.pH();
        e._Location = location;
        // Read outside the try block, so an empty array throws IndexOutOfRangeException straight
        // to the caller instead of being wrapped.
        e._Accept = accept[0];
        try {
          if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnRedirect, e);
          } else OnRedirect(this, e);
        }
        catch(Exception ex) {
          EngineException2 ee = new EngineException2(ex, -1, "An unhandled error occurred in the Redirect event handler: " + ex.Message);
          ReportEventError(ee);
          obj.StoreEventError(ee);
        }
        // Copied back even when the handler threw, so a change made before the throw still takes
        // effect.
        accept[0] = e._Accept;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
      if (OnSetCookie != null) {
        WebuploadSetCookieEventArgs e = new WebuploadSetCookieEventArgs();
        e.Charset = obj.pH();
        e._Name = name;
        e._Value = value;
        e._Expires = expires;
        e._Domain = domain;
        e._Path = path;
        e._Secure = secure;
        try {
          if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnSetCookie, e);
          } else OnSetCookie(this, e);
        }
        catch(Exception ex) {
          EngineException2 ee = new EngineException2(ex, -1, "An unhandled error occurred in the SetCookie event handler: " + ex.Message);
          ReportEventError(ee);
          obj.StoreEventError(ee);
        }
      }
    }

    /// <summary>
    /// Uses the same in/out accept array as FireRedirect. The handler gets the encoded certificate,
    /// its subject and issuer, and the status text to decide on.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      if (OnSSLServerAuthentication != null) {
        WebuploadSSLServerAuthenticationEventArgs e = new WebuploadSSLServerAuthenticationEventArgs();
        e.Charset = obj.pH();
        e._CertEncodedB = certEncoded;
        e._CertSubject = certSubject;
        e._CertIssuer = certIssuer;
        e._Status = status;
        e._Accept = accept[0];
        try {
          if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnSSLServerAuthentication, e);
          } else OnSSLServerAuthentication(this, e);
        }
        catch(Exception ex) {
          EngineException2 ee = new EngineException2(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
          ReportEventError(ee);
          obj.StoreEventError(ee);
        }
        // Written back after the handler, so the handler's choice replaces whatever value the
        // engine passed in. As with redirects, this also happens if the handler threw.
        accept[0] = e._Accept;
      }
    }

    /// <summary>
    /// Same pattern, carrying one progress message per call.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLStatus(string message) {
      if (OnSSLStatus != null) {
        WebuploadSSLStatusEventArgs e = new WebuploadSSLStatusEventArgs();
        e.Charset = obj.pH();
        e._Message = message;
        try {
          if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnSSLStatus, e);
          } else OnSSLStatus(this, e);
        }
        catch(Exception ex) {
          EngineException2 ee = new EngineException2(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
          ReportEventError(ee);
          obj.StoreEventError(ee);
        }
      }
    }

    /// <summary>
    /// Same pattern. It fires after the headers, per the description, and carries the direction
    /// only.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransfer(int direction) {
      if (OnStartTransfer != null) {
        WebuploadStartTransferEventArgs e = new WebuploadStartTransferEventArgs();
        e.Charset = obj.pH();
        e._Direction = direction;
        try {
          if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnStartTransfer, e);
          } else OnStartTransfer(this, e);
        }
        catch(Exception ex) {
          EngineException2 ee = new EngineException2(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
          ReportEventError(ee);
          obj.StoreEventError(ee);
        }
      }
    }

    /// <summary>
    /// Same pattern, carrying the HTTP version, numeric status code and reason text from the status
    /// line.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStatus(string HTTPVersion, int statusCode, string description) {
      if (OnStatus != null) {
        WebuploadStatusEventArgs e = new WebuploadStatusEventArgs();
        e.Charset = obj.pH();
        e._HTTPVersion = HTTPVersion;
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnStatus, e);
          } else OnStatus(this, e);
        }
        catch(Exception ex) {
          EngineException2 ee = new EngineException2(ex, -1, "An unhandled error occurred in the Status event handler: " + ex.Message);
          ReportEventError(ee);
          obj.StoreEventError(ee);
        }
      }
    }

    /// <summary>
    /// Same pattern. The byte count, percentage and received bytes go into the args as given,
    /// alongside Charset for any string view of the bytes.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
      if (OnTransfer != null) {
        WebuploadTransferEventArgs e = new WebuploadTransferEventArgs();
        e.Charset = obj.pH();
        e._Direction = direction;
        e._BytesTransferred = bytesTransferred;
        e._PercentDone = percentDone;
        e._TextB = text;
        try {
          if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnTransfer, e);
          } else OnTransfer(this, e);
        }
        catch(Exception ex) {
          EngineException2 ee = new EngineException2(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
          ReportEventError(ee);
          obj.StoreEventError(ee);
        }
      }
    }

    /// <summary>
    /// Same pattern, carrying only the upload percentage.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireUploadProgress(int percentDone) {
      if (OnUploadProgress != null) {
        WebuploadUploadProgressEventArgs e = new WebuploadUploadProgressEventArgs();
        e.Charset = obj.pH();
        e._PercentDone = percentDone;
        try {
          if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnUploadProgress, e);
          } else OnUploadProgress(this, e);
        }
        catch(Exception ex) {
          EngineException2 ee = new EngineException2(ex, -1, "An unhandled error occurred in the UploadProgress event handler: " + ex.Message);
          ReportEventError(ee);
          obj.StoreEventError(ee);
        }
      }
    }

    #endregion
    
    #region Event support methods
    /// <summary>
    /// Raises OnError synchronously on the current thread, without InvokeThrough marshalling and
    /// without a catch. If the error handler itself throws, that exception escapes the Fire
    /// method's catch block and StoreEventError is skipped.
    /// </summary>
    private void ReportEventError(EngineException2 ce) {
      if (OnError != null) {
        WebuploadErrorEventArgs errorEvent = new WebuploadErrorEventArgs();
        errorEvent._ErrorCode = ce.S();
        errorEvent._Description = ce.e();
        OnError(this, errorEvent);
      }
    }
    #endregion

    #region SynchronizationContext Support
    /// <summary>
    /// Null by default, which makes every Fire method run handlers on the thread that raised them.
    /// </summary>
    private SynchronizationContext invoker;
    [Browsable(true)]
    [DefaultValue(null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public SynchronizationContext InvokeThrough {
      get { return invoker; }
      set { invoker = value; }
    }

    /// <summary>
    /// Posts the handler to invoker and blocks the raising thread until the handler finishes.
    /// syncObj is held throughout, so a second marshalled event from this component on another
    /// thread waits for the first to complete.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
      lock(syncObj) {
        bool finished = false;
        System.Exception handlerError = null;
        // DynamicInvoke wraps a handler exception in TargetInvocationException. Taking
        // InnerException unwraps it, so the Fire method reports the handler's own message.
        invoker.Post(delegate(object obj) {
          try {
            onEventDelegate.DynamicInvoke(this, onEventArgs);
          }
          catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
          finally {
            // Set in finally so the wait loop ends even when the handler throws. Such an exception
            // is kept and rethrown below, so the Fire method catches it.
            finished = true;
          }
        }, null);

        // Loops, calling the waiter helper with syncObj and 10, until the posted callback's
        // finally block sets finished.
        while (!finished) {
          ThreadWaiter2.by(syncObj, 10);
        }
        // Rethrown on the raising thread, so the Fire method's catch wraps it exactly as it would
        // a handler exception thrown inline.
        if (handlerError != null) throw handlerError;
      }
    }
    #endregion


    #region Public Properties
    /// <summary>
    /// Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot {
      // Unlike the other properties, engine errors here are not wrapped. The getter goes through
      // the engine's ISyncRootProvider view.
      get {
        return ((ISyncRootProvider)obj).u();
      }
      set {
        obj.mU(value);
      }
    }

    /// <summary>
    /// Plain pass-through: reads and writes go straight to the engine, and engine errors are
    /// wrapped. The constructor seeds this with an empty string, which matches DefaultValue.
    /// </summary>
    [Category("WebUpload")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("This property includes a list of acceptable MIME types for the request.")]
    [DefaultValue("")]
    
    public string Accept {
      get {
        try {
          return obj.GetAccept();
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
      set {
        try {
          obj.Sp(value);
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }

    /// <summary>
    /// Same pass-through as Accept, also seeded with an empty string in the constructor.
    /// </summary>
    [Category("WebUpload")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("This property includes the Authorization string to be sent to the server.")]
    [DefaultValue("")]
    
    public string Authorization {
      get {
        try {
          return obj.iF();
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
      set {
        try {
          obj.So(value);
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }

    /// <summary>
    /// The enum is cast to and from the engine's int without range checks, so whatever int the
    /// engine returns comes back as an enum value. The constructor seeds 0.
    /// </summary>
    [Category("WebUpload")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("The authentication scheme to use when server authentication is required.")]
    [DefaultValue(WebuploadAuthSchemes.authBasic)]
    
    public WebuploadAuthSchemes AuthScheme {
      get {
        try {
          return (WebuploadAuthSchemes)obj.iy();
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
      set {
        try {
          obj.SJ((int)value);
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }

    /// <summary>
    /// Both directions go to the engine, so assigning this property asks the engine to change the
    /// connection state rather than just recording a flag.
    /// </summary>
    [Category("WebUpload")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This shows whether the component is connected.")]
    [DefaultValue(false)]
    
    public bool Connected {
      get {
        try {
          return obj.nm();
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
      set {
        try {
          obj.pn(value);
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }

    [Category("WebUpload")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This property includes the content type for posts and puts.")]
    [DefaultValue("")]
    
    public string ContentType {
      get {
        try {
          return obj.te();
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
      set {
        try {
          obj.lZ(value);
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }

    /// <summary>
    /// Each get wraps the engine's cookie list in a new object, so two reads return different
    /// wrapper instances over the same engine data.
    /// </summary>
    [Category("WebUpload")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("This property includes a collection of cookies.")]
    
    public HTTPCookieList Cookies {
      get {
        try {
          return new HTTPCookieList(obj.iv(), false);
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }

    /// <summary>
    /// Wraps the engine's file variable list, which AddFileVar appends to. A new wrapper is built
    /// on every read.
    /// </summary>
    [Category("WebUpload")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("File variables for the current request.")]
    
    public FileVarList FileVars {
      get {
        try {
          return new FileVarList(obj.GetFileVars(), false);
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }
    [Category("WebUpload")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("A set of properties related to firewall access.")]
    
    public Firewall Firewall {
      // Null engine settings come back as null rather than an empty wrapper. Assigning null passes
      // null to the engine instead of calling Unwrap.
      get {
        try {
          FirewallSettings val = obj.qr();
          return val != null ? new Firewall(val) : null;
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
      set {
        try {
          obj.bV(value != null ? value.Unwrap() : null);
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }
    
    
    /// <summary>
    /// The designer writes Firewall only while the getter returns non-null. Each check reads
    /// through the engine.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeFirewall() { return this.Firewall != null; }

    /// <summary>
    /// Same unchecked enum cast as AuthScheme. The constructor seeds 0, matching frNever as the
    /// DefaultValue.
    /// </summary>
    [Category("WebUpload")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("This property determines what happens when the server issues a redirect.")]
    [DefaultValue(WebuploadFollowRedirects.frNever)]
    
    public WebuploadFollowRedirects FollowRedirects {
      get {
        try {
          return (WebuploadFollowRedirects)obj.iD();
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
      set {
        try {
          obj.SW((int)value);
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }

    /// <summary>
    /// Wraps the engine's form variable list, which AddFormVar appends to. A new wrapper is built
    /// on every read.
    /// </summary>
    [Category("WebUpload")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Form variables for the current request.")]
    
    public FormVarList FormVars {
      get {
        try {
          return new FormVarList(obj.GetFormVars(), false);
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }

    [Category("WebUpload")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This property includes the email address of the HTTP agent (optional).")]
    [DefaultValue("")]
    
    public string From {
      get {
        try {
          return obj.GetFrom();
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
      set {
        try {
          obj.SetFrom(value);
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }

    /// <summary>
    /// Read-only view of the engine's idle state. DefaultValue true is what the designer shows for
    /// a new component.
    /// </summary>
    [Category("WebUpload")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The current status of the component.")]
    
    
    [DefaultValue(true)]
    [ReadOnly(true)]
    public bool Idle {
      get {
        try {
          return obj.IsIdle();
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }

    [Category("WebUpload")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("This property includes the path to a local file for downloading. If the file exists, it is overwritten.")]
    [DefaultValue("")]
    
    public string LocalFile {
      get {
        try {
          return obj.pD();
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
      set {
        try {
          obj.pH(value);
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }

    /// <summary>
    /// Pass-through to the engine. It is hidden from designer serialization, so it is set only from
    /// code.
    /// </summary>
    [Category("WebUpload")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [DefaultValue("")]
    
    public string LocalHost {
      get {
        try {
          return obj.pa();
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
      set {
        try {
          obj.mf(value);
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }

    /// <summary>
    /// Pass-through. The whole string goes to the engine as one value.
    /// </summary>
    [Category("WebUpload")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This property includes other headers as determined by the user (optional).")]
    [DefaultValue("")]
    
    public string OtherHeaders {
      get {
        try {
          return obj.nW();
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
      set {
        try {
          obj.ms(value);
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }

    /// <summary>
    /// A new wrapper over the engine's parsed header list is built on each read, like Cookies,
    /// although the second argument here is true.
    /// </summary>
    [Category("WebUpload")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("This property includes a collection of headers returned from the last request.")]
    
    public HeaderList ParsedHeaders {
      get {
        try {
          return new HeaderList(obj.iG(), true);
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }

    /// <summary>
    /// Same pass-through as User. The constructor seeds both with empty strings.
    /// </summary>
    [Category("WebUpload")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("This property includes a password if authentication is to be used.")]
    [DefaultValue("")]
    
    public string Password {
      get {
        try {
          return obj.nv();
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
      set {
        try {
          obj.mt(value);
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }

    /// <summary>
    /// Null passes through in both directions, the same way as Firewall.
    /// </summary>
    [Category("WebUpload")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("This property includes a set of properties related to proxy access.")]
    
    public Proxy Proxy {
      get {
        try {
          AuthenticationInfo val = obj.tB();
          return val != null ? new Proxy(val) : null;
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
      set {
        try {
          obj.lR(value != null ? value.Unwrap() : null);
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }
    
    /// <summary>
    /// The designer writes Proxy only while the engine returns non-null settings.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeProxy() { return this.Proxy != null;}

    [Category("WebUpload")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This property includes the referer URL/document (optional).")]
    [DefaultValue("")]
    
    public string Referer {
      get {
        try {
          return obj.GetReferer();
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
      set {
        try {
          obj.SetReferer(value);
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }

    /// <summary>
    /// Null clears the engine's certificate, and a non-null value is unwrapped to the engine
    /// handle. Each get builds a new Certificate wrapper.
    /// </summary>
    [Category("WebUpload")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
    [Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    
    public Certificate SSLAcceptServerCert {
      get {
        try {
          CertificateHandle val = obj.qc();
          return val != null ? new Certificate(val) : null;
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
      set {
        try {
          obj.Xr(value != null ? value.Unwrap() : null);
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }

    /// <summary>
    /// Same null handling and per-read wrapping as SSLAcceptServerCert, but for the certificate
    /// this side presents.
    /// </summary>
    [Category("WebUpload")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("The certificate to be used during SSL negotiation.")]
    [Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    
    public Certificate SSLCert {
      get {
        try {
          CertificateHandle val = obj.qN();
          return val != null ? new Certificate(val) : null;
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
      set {
        try {
          obj.XS(value != null ? value.Unwrap() : null);
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLCert() { return SSLCert != null; }

    /// <summary>
    /// Unchecked enum cast. The constructor seeds 0, which the DefaultValue names as sslpAutomatic.
    /// </summary>
    [Category("WebUpload")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("This specifies the SSL/TLS implementation to use.")]
    [DefaultValue(WebuploadSSLProviders.sslpAutomatic)]
    
    public WebuploadSSLProviders SSLProvider {
      get {
        try {
          return (WebuploadSSLProviders)obj.qV();
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
      set {
        try {
          obj.XV((int)value);
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }

    /// <summary>
    /// Read-only. It reflects the last connection, so a value is only available after a secure
    /// connection has been made.
    /// </summary>
    [Category("WebUpload")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("The server certificate for the last established connection.")]
    
    [ReadOnly(true)]
    
    public Certificate SSLServerCert {
      get {
        try {
          CertificateHandle val = obj.qP();
          return val != null ? new Certificate(val) : null;
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }

    /// <summary>
    /// Always false, so the designer never persists a certificate that depends on a past
    /// connection.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLServerCert() { return false; }

    /// <summary>
    /// Read through the engine's ITimeoutControl view and written directly. The constructor seeds
    /// 60, matching DefaultValue.
    /// </summary>
    [Category("WebUpload")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("A timeout for the component.")]
    [DefaultValue(60)]
    
    public int Timeout {
      get {
        try {
          return ((ITimeoutControl)obj).V();
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
      set {
        try {
          obj.nU(value);
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }

    /// <summary>
    /// Built from the same bytes TransferredDataB returns. Those bytes are passed, together with
    /// the engine value that the Fire methods copy into Charset, to the string converter helper.
    /// </summary>
    [Category("WebUpload")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This property includes the contents of the last response from the server.")]
    [DefaultValue("")]
    
    public string TransferredData {
      get {
        try {
          return FtpClient.StringConverter.F(obj.iW(), obj.pH());
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }
    /// <summary>
    /// Returns whatever array the engine hands back, with no string conversion.
    /// </summary>
    [Category("WebUpload")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This property includes the contents of the last response from the server.")]
    
    [ReadOnly(true)]
    public byte[] TransferredDataB {
      get {
        try {
          return obj.iW();
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }

    /// <summary>
    /// The constructor seeds 0L, which matches DefaultValue.
    /// </summary>
    [Category("WebUpload")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("This property specifies the the maximum amount of data to be transferred.")]
    [DefaultValue(0L)]
    
    public long TransferredDataLimit {
      get {
        try {
          return obj.GetTransferredDataLimit();
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
      set {
        try {
          obj.SetTransferredDataLimit(value);
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }

    /// <summary>
    /// Read-only. It returns the engine's full header text, whereas ParsedHeaders returns the
    /// per-field list.
    /// </summary>
    [Category("WebUpload")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This property includes the full set of headers as received from the server.")]
    [DefaultValue("")]
    
    [ReadOnly(true)]
    public string TransferredHeaders {
      get {
        try {
          return obj.iX();
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }

    /// <summary>
    /// The constructor seeds an empty string. Upload takes no URL argument, while UploadTo passes
    /// its own URL straight to the engine.
    /// </summary>
    [Category("WebUpload")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("The URL to post information to.")]
    [DefaultValue("")]
    
    public string URL {
      get {
        try {
          return obj.GetRequestUrl();
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
      set {
        try {
          obj.SetRequestUrl(value);
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }

    [Category("WebUpload")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("This property includes a user name if authentication is to be used.")]
    [DefaultValue("")]
    
    public string User {
      get {
        try {
          return obj.nk();
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
      set {
        try {
          obj.mH(value);
        }
        catch(EngineException2 e) {
          throw new GardeLiaWebuploadException(e);
        }
      }
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// RTKCheck runs before the try block, so a license failure reaches the caller as the helper's
    /// own exception, not as the wrapper exception.
    /// </summary>
    public void AddCookie(string cookieName, string cookieValue) {
      RTKCheck();
      try {
        // Engine errors are rethrown as GardeLiaWebuploadException, like every other wrapper in
        // this class.
        obj.Jf(cookieName, cookieValue);
      }
      catch(EngineException2 e) {
        throw new GardeLiaWebuploadException(e);
      }
    }

    /// <summary>
    /// Appends a field name and local file name pair to the engine's request. The FileVars list
    /// shows what has been added so far.
    /// </summary>
    public void AddFileVar(string fileVar, string fileName) {
      RTKCheck();
      try {
        obj.AddFileVar(fileVar, fileName);
      }
      catch(EngineException2 e) {
        throw new GardeLiaWebuploadException(e);
      }
    }

    /// <summary>
    /// Appends a name and value pair to the engine's form variables, the same list that FormVars
    /// wraps.
    /// </summary>
    public void AddFormVar(string varName, string varValue) {
      RTKCheck();
      try {
        obj.AddFormVar(varName, varValue);
      }
      catch(EngineException2 e) {
        throw new GardeLiaWebuploadException(e);
      }
    }

    ///<summary>
    ///This method is installation-specific and generally assists in troubleshooting.
    ///</summary>

    public string Config(string configurationString) {
      // These four keys are matched exactly and case-sensitively, and they return before RTKCheck
      // runs. For example, "nodeid" in lower case does not match and falls through to the engine.
      if (configurationString == "NodeID")
        return NodeIdentity.q();
      else if (configurationString == "BuildInfo")
        return "22.0.8648";
      else if (configurationString == "MajorVersion")
        return "22";
      else if (configurationString == "LicenseInfo")
        return LicenseHelper2.xE(51, typeof(Webupload), rtk, "");
      
      // A UseFIPSCompliantAPI assignment, matched case-insensitively after leading spaces, first
      // calls the helper with rtk. The '=' test uses the untrimmed string. Example: "
      // usefipscompliantapi=true" qualifies, with '=' at index 20, while "UseFIPSCompliantAPI"
      // without '=' goes straight to the engine.
      if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
        LicenseHelper2.V(rtk);
      
      // A null string passes both checks above and reaches the engine here.
      RTKCheck();
      try {
        return obj.DoConfig(configurationString);
      }
      catch(EngineException2 e) {
        throw new GardeLiaWebuploadException(e);
      }
    }

		///<summary>
		///Processes events from the internal message queue.
		///</summary>
    
    public void DoEvents() {
      // Runs through the engine's ITimeoutControl view, the same interface that supplies Timeout's
      // getter.
      RTKCheck();
      try {
        ((ITimeoutControl)obj).qT();
      }
      catch(EngineException2 e) {
        throw new GardeLiaWebuploadException(e);
      }
    }

		///<summary>
		///Interrupts the current action.
		///</summary>
    
    public void Interrupt() {
      // Forwards to the engine's Clear call after the key check. Engine errors are wrapped as in
      // every other method.
      RTKCheck();
      try {
        obj.Clear();
      }
      catch(EngineException2 e) {
        throw new GardeLiaWebuploadException(e);
      }
    }

		///<summary>
		///Resets all headers, cookies, and other settings to their default values. URL is not reset.
		///</summary>
    
    public void Reset() {
      // Forwards to the engine's Abort call. Per the summary, URL survives the reset.
      RTKCheck();
      try {
        obj.Abort();
      }
      catch(EngineException2 e) {
        throw new GardeLiaWebuploadException(e);
      }
    }

		///<summary>
		///Initiates the upload.
		///</summary>
    
    public void Upload() {
      // Takes no URL and sends with whatever request state the engine holds: form and file
      // variables, headers, cookies and settings.
      RTKCheck();
      try {
        obj.Send();
      }
      catch(EngineException2 e) {
        throw new GardeLiaWebuploadException(e);
      }
    }

		///<summary>
		///Initiates the upload.
		///</summary>
    
    public void UploadTo(string URL) {
      // The parameter named URL hides the URL property inside this method. Its value goes straight
      // to the engine's Post without going through the URL setter.
      RTKCheck();
      try {
        obj.Post(URL);
      }
      catch(EngineException2 e) {
        throw new GardeLiaWebuploadException(e);
      }
    }

    #endregion
    
}
#pragma warning restore 1591
}
