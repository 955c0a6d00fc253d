/*
 * Wraps a CertificateTools.FormRequest so that form variables, cookies, credentials, proxy,
 * firewall and TLS settings set through properties are sent as one HTTP request by Submit or
 * SubmitTo. The response is then read back through TransferredData, TransferredHeaders, StatusLine
 * and ParsedHeaders. WebForm implements the request and SSL listener interfaces and passes itself
 * to the FormRequest constructor. Its public Fire methods copy their arguments into event-args
 * objects, raise the matching event, and hand any handler exception back to the request object as
 * a pending error. Licensing runs in the constructor and again through RTKCheck before each public
 * method. Dispose releases the license and the request object once.
 */
using nsoftware.BribeNex;
using System;
using System.ComponentModel;
using System.Text;
using System.Threading;

using nsoftware.IPWorks;
using Asn1Support;
using CertificateTools;

namespace nsoftware.IPWorks {
  /// <summary>The WebForm component is an easy-to-use HTTP client component for submitting HTML forms.</summary>
  [DefaultEvent("OnTransfer")]
  [LicenseProviderAttribute(typeof(WebFormExtraValues))]
  public class WebForm : Component, CertificateTools.IHttpRequestEventListener, CertificateTools.ISslEventListener {
    /// <summary>
    /// Token passed to both LicenseManager.LockContext and UnlockContext. Unlocking needs the same
    /// object that locked, so one static instance is shared by every WebForm.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// Static context object read first by GetHttpContext. While it is null, the lookup falls back
    /// to GetHttpContextBase.
    /// </summary>
    private static object httpCtx = null;
    /// <summary>
    /// The request object that every property, method and Charset lookup goes through. It is
    /// created in the constructor and disposed in MyDispose.
    /// </summary>
    private CertificateTools.FormRequest obj;
    /// <summary>
    /// Lock object handed to the FormRequest constructor. InvokeEvent also locks and waits on it
    /// while a posted handler runs.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// License returned by the plain LicenseManager.Validate path. It stays null when a runtime key
    /// was passed or when the context-swap branch ran, and MyDispose releases it once.
    /// </summary>
    private License lob;
    /// <summary>
    /// Returns httpCtx when set, otherwise GetHttpContextBase's result. Any exception is turned
    /// into null, so callers need only a null check. The constructor uses a non-null result to
    /// choose the locked runtime-license branch.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return WebForm.httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }
    /// <summary>
    /// Returns null, so while httpCtx is unset GetHttpContext is null and the constructor takes the
    /// plain LicenseManager.Validate path.
    /// </summary>
    private static object GetHttpContextBase() {
      return null;
    }

    #region Constructors (WebForm)
    /// <summary>
    /// Chains to the full constructor with no container and no runtime key, so licensing goes
    /// through LicenseManager.
    /// </summary>
    public WebForm()
      : this(null, null)
	{
	}

    /// <summary>
    /// Chains to the full constructor with a runtime key and no container. A non-null key bypasses
    /// LicenseManager and is validated immediately by RTKCheck.
    /// </summary>
    public WebForm(string rtk)
      : this(null, rtk)
    {
    }

    /// <summary>
    /// Chains with the container only, so the component is sited and licensed through
    /// LicenseManager.
    /// </summary>
    public WebForm(IContainer container)
      : this(container, null)
    {
    }

    /// <summary>
    /// Runs in a fixed order: join the container, build and configure the request object, then
    /// license. If licensing throws, construction fails with the component already added to the
    /// container and the request object already created.
    /// </summary>
    public WebForm(IContainer container, string rtk)
    {
      // Once added, disposing the container also disposes this component through Dispose(bool).
      if(container != null) container.Add(this);
      try {
        // Created before the request object because the FormRequest constructor takes it.
        syncObj = new object();
        obj = new CertificateTools.FormRequest(this, syncObj);
        obj.SetProductName("IPWorks");
        obj.SetBuildNumber("9785");
      
        // Starting values are written explicitly: empty strings for the text settings, 0 for the
        // enum-backed settings and the data limit, and 60 for Timeout. These match the
        // DefaultValue attributes on the string properties, Timeout and TransferredDataLimit.
        obj.SetAccept("");
        obj.SetAuthorization("");
        obj.SetAuthScheme(0);
        obj.SetEncodingType(0);
        obj.SetFollowRedirects(0);
        obj.SetLocalFile("");
        obj.SetPassword("");
        obj.SetSslProvider(0);
        obj.SetTimeout(60);
        obj.SetTransferredDataLimit(0);
        obj.SetUrl("");
        obj.SetUsername("");
          } catch(CertificateTools.NativeException) {  }
      // A supplied key takes precedence: it is stored and checked at once, and LicenseManager is
      // not consulted at all.
      if (rtk != null) {
        this.rtk = rtk;
        // Validates now and sets rtk_pass, so the RTKCheck calls made later by public methods skip
        // the check.
        RTKCheck();
      }
      else {
        // The context-swap branch runs only when an HTTP context object is found and
        // LicenseManager is in runtime mode. Otherwise the ordinary Validate call below runs.
        if ((WebForm.GetHttpContext() != null) && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
          // Locking on typeof(LicenseManager) serializes this swap of the process-wide
          // CurrentContext between WebForm instances constructed on different threads.
          lock (typeof(LicenseManager)) {
            // Saved so the finally block can restore the caller's context whatever Validate does.
            LicenseContext savedLicenseContext = LicenseManager.CurrentContext;
            try {
              // The context is replaced before LockContext, because once locked it can't be
              // assigned until unlocked.
              LicenseManager.CurrentContext = new CertificateTools.RuntimeLicenseContext();
              LicenseManager.LockContext(licenseManagerLock);
              // The returned License is not kept and any exception is swallowed. On this branch
              // construction succeeds even when validation fails, and lob stays null.
              LicenseManager.Validate(typeof(IPWorks.WebForm), this);
            }
            catch (System.Exception ) {
            }
            finally {
              // Unlocking must come before restoring CurrentContext, since assigning
              // CurrentContext while it is locked throws InvalidOperationException.
              LicenseManager.UnlockContext(licenseManagerLock);
              LicenseManager.CurrentContext = savedLicenseContext;
            }
          }
        }
        else {
          // LicenseManager.Validate throws LicenseException when no license is granted, and that
          // makes the constructor fail. On success the License is kept so MyDispose can release
          // it.
          lob = LicenseManager.Validate(typeof(IPWorks.WebForm), this);
        }
      }
    }
    #endregion

    #region Public Properties (WebForm)
    [ParenthesizePropertyName(true)]
    [Editor("nsoftware.IPWorks.AboutWebFormTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("IPWorks 2026 - www.nsoftware.example")]
    public string About { 

      // Always the same fixed text; nothing in the component changes it.
      get { return "IPWorks 2026 [Build 9785]"; }

      // Assignments are accepted and discarded, so setting About has no effect.
      set { return; }
    }

    [DefaultValue("")]
    [Category("WebForm")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
        // Returns the stored key when it is non-empty. Otherwise it asks LicenseHelper to derive
        // one and caches the result in rtk, so later reads reuse it without another call.
        get {
            if (rtk != null && rtk.Length > 0)
              return rtk;
            try {
              // Passed by reference as LicenseHelper requires; its value afterwards is not used.
              int initState = 0;
              rtk = CertificateTools.LicenseHelper.GetRuntimeLicense(49, typeof(IPWorks.WebForm), ref initState);
            }
            catch (System.Exception ) {
            }
            // If derivation failed or returned null, callers get an empty string rather than null.
            return rtk ?? "";
        }
        // Null and empty values are ignored, leaving any stored key in place, and "-" clears the
        // key. For "-", the first check stores "-" and the second replaces it with null, so the
        // next getter read derives a key again. Setting a key here does not reset rtk_pass, so
        // once RTKCheck has passed, a newly set key is not checked.
        set {
          if (value != null && value.Length > 0)
            rtk = value;
          if (value == "-")
          {
            rtk = null;
          }
        }
    }
    /// <summary>
    /// Validates rtk at most once per instance. rtk_pass is set only after ValidateRuntimeLicense
    /// returns, so if it throws, the flag stays false and the next public call checks again.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass) {
        CertificateTools.LicenseHelper.ValidateRuntimeLicense(49, typeof(IPWorks.WebForm), rtk);
        rtk_pass = true;
      }
    }
    
    /// <summary>
    /// Runtime key from the constructor, the RuntimeLicense setter, or derivation in the
    /// RuntimeLicense getter; null when there is none.
    /// </summary>
    string rtk;
    /// <summary>
    /// True once RTKCheck has passed; nothing resets it.
    /// </summary>
    bool rtk_pass;
    #endregion

    #region Lifecycle (WebForm)
    /// <summary>
    /// Guards MyDispose so repeated Dispose calls release the license and request object only once.
    /// </summary>
    private bool disposed = false;
    /// <summary>
    /// MyDispose runs in a try with base.Dispose in the finally. The base cleanup, which removes
    /// the component from its container and raises Disposed, therefore happens even if releasing
    /// the request object throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
      } finally {
        base.Dispose(disposing);
      }
    }

    /// <summary>
    /// The flag is set before anything is released, so a second call returns at once even if the
    /// first stopped part way through.
    /// </summary>
    private void MyDispose() {
      if (disposed) {
        return;
      }
      disposed = true;

      // lob is cleared after disposal, while obj is disposed but keeps its reference.
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }

      if (obj != null) {
        obj.Dispose();
      }
    }

    #endregion    

    #region Events (WebForm)
    /// <summary>Fired immediately after a connection completes (or fails).</summary>
    [Description("Fired immediately after a connection completes (or fails).")]
    public event OnConnectedHandler OnConnected;
    public delegate void OnConnectedHandler(object sender, WebFormConnectedEventArgs e);
    /// <summary>
    /// Does nothing unless a handler is attached. The args are built from the parameters plus the
    /// request object's current charset. If invoker is set and differs from the current
    /// SynchronizationContext, the call is marshalled through InvokeEvent; otherwise the handler
    /// runs on the calling thread. InvokeThrough always throws and invoker has no other assignment,
    /// so the direct call is the one taken. A handler exception is wrapped as a NativeException
    /// with code -1, reported through OnError, and handed to SetPendingError.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
      public void FireConnected(int statusCode, string description) {
      if (OnConnected != null) {
          WebFormConnectedEventArgs e = new WebFormConnectedEventArgs();
          // The charset is fetched on every raise, so the args carry the request object's setting
          // at that moment.
          e.Charset = obj.GetCharset();
        e._StatusCode = statusCode;
        e._Description = description;
        
        try {
        if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnConnected, e);
        } else {
          OnConnected(this, e);
        }
        } catch(System.Exception __cbe_ex) {
          // The wrapper gets code -1 and a message naming the event followed by the handler's own
          // message.
          CertificateTools.NativeException __ex = new CertificateTools.NativeException(__cbe_ex, -1, "An unhandled error occurred in the Connected event handler: " + __cbe_ex.Message);
          // Reported before SetPendingError. If the OnError handler itself throws here, the
          // exception leaves this catch and SetPendingError is skipped.
          ReportEventError(__ex);
          obj.SetPendingError(__ex);
        }
        }
    }
    
    /// <summary>Fired to indicate changes in the connection state.</summary>
    [Description("Fired to indicate changes in the connection state.")]
    public event OnConnectionStatusHandler OnConnectionStatus;
    public delegate void OnConnectionStatusHandler(object sender, WebFormConnectionStatusEventArgs e);
    /// <summary>
    /// Same pattern as FireConnected. The args also carry the connection event name alongside the
    /// status code and description.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
      public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
      if (OnConnectionStatus != null) {
          WebFormConnectionStatusEventArgs e = new WebFormConnectionStatusEventArgs();
          e.Charset = obj.GetCharset();
        e._ConnectionEvent = connectionEvent;
        e._StatusCode = statusCode;
        e._Description = description;
        
        try {
        if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnConnectionStatus, e);
        } else {
          OnConnectionStatus(this, e);
        }
        } catch(System.Exception __cbe_ex) {
          CertificateTools.NativeException __ex = new CertificateTools.NativeException(__cbe_ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + __cbe_ex.Message);
          ReportEventError(__ex);
          obj.SetPendingError(__ex);
        }
        }
    }
    
    /// <summary>Fired when a connection is closed.</summary>
    [Description("Fired when a connection is closed.")]
    public event OnDisconnectedHandler OnDisconnected;
    public delegate void OnDisconnectedHandler(object sender, WebFormDisconnectedEventArgs e);
    /// <summary>
    /// Same pattern as FireConnected, carrying the status code and description of the closed
    /// connection.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
      public void FireDisconnected(int statusCode, string description) {
      if (OnDisconnected != null) {
          WebFormDisconnectedEventArgs e = new WebFormDisconnectedEventArgs();
          e.Charset = obj.GetCharset();
        e._StatusCode = statusCode;
        e._Description = description;
        
        try {
        if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnDisconnected, e);
        } else {
          OnDisconnected(this, e);
        }
        } catch(System.Exception __cbe_ex) {
          CertificateTools.NativeException __ex = new CertificateTools.NativeException(__cbe_ex, -1, "An unhandled error occurred in the Disconnected event handler: " + __cbe_ex.Message);
          ReportEventError(__ex);
          obj.SetPendingError(__ex);
        }
        }
    }
    
    /// <summary>This event is fired when a document finishes transferring.</summary>
    [Description("This event is fired when a document finishes transferring.")]
    public event OnEndTransferHandler OnEndTransfer;
    public delegate void OnEndTransferHandler(object sender, WebFormEndTransferEventArgs e);
    /// <summary>
    /// Same pattern as FireConnected. The int direction is copied to the args as given, without
    /// interpretation here.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
      public void FireEndTransfer(int direction) {
      if (OnEndTransfer != null) {
          WebFormEndTransferEventArgs e = new WebFormEndTransferEventArgs();
          e.Charset = obj.GetCharset();
        e._Direction = direction;
        
        try {
        if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnEndTransfer, e);
        } else {
          OnEndTransfer(this, e);
        }
        } catch(System.Exception __cbe_ex) {
          CertificateTools.NativeException __ex = new CertificateTools.NativeException(__cbe_ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + __cbe_ex.Message);
          ReportEventError(__ex);
          obj.SetPendingError(__ex);
        }
        }
    }
    
    /// <summary>Fired when information is available about errors during data delivery.</summary>
    [Description("Fired when information is available about errors during data delivery.")]
    public event OnErrorHandler OnError;
    public delegate void OnErrorHandler(object sender, WebFormErrorEventArgs e);
    /// <summary>
    /// Same pattern, except a handler exception is not passed to ReportEventError, which would call
    /// the same OnError handler again outside any catch. The failure only becomes a pending error
    /// on the request object.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
      public void FireError(int errorCode, string description) {
      if (OnError != null) {
          WebFormErrorEventArgs e = new WebFormErrorEventArgs();
          e.Charset = obj.GetCharset();
        e._ErrorCode = errorCode;
        e._Description = description;
        
        try {
        if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnError, e);
        } else {
          OnError(this, e);
        }
        } catch(System.Exception __cbe_ex) {
          CertificateTools.NativeException __ex = new CertificateTools.NativeException(__cbe_ex, -1, "An unhandled error occurred in the Error event handler: " + __cbe_ex.Message);
          obj.SetPendingError(__ex);
        }
        }
    }
    
    /// <summary>Fired every time a header line comes in.</summary>
    [Description("Fired every time a header line comes in.")]
    public event OnHeaderHandler OnHeader;
    public delegate void OnHeaderHandler(object sender, WebFormHeaderEventArgs e);
    /// <summary>
    /// Same pattern as FireConnected, raised with one header field name and its value.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
      public void FireHeader(string field, string value) {
      if (OnHeader != null) {
          WebFormHeaderEventArgs e = new WebFormHeaderEventArgs();
          e.Charset = obj.GetCharset();
        e._Field = field;
        e._Value = value;
        
        try {
        if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnHeader, e);
        } else {
          OnHeader(this, e);
        }
        } catch(System.Exception __cbe_ex) {
          CertificateTools.NativeException __ex = new CertificateTools.NativeException(__cbe_ex, -1, "An unhandled error occurred in the Header event handler: " + __cbe_ex.Message);
          ReportEventError(__ex);
          obj.SetPendingError(__ex);
        }
        }
    }
    
    /// <summary>Fired once for each log message.</summary>
    [Description("Fired once for each log message.")]
    public event OnLogHandler OnLog;
    public delegate void OnLogHandler(object sender, WebFormLogEventArgs e);
    /// <summary>
    /// Same pattern as FireConnected. The level, message and log type are passed through unchanged.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
      public void FireLog(int logLevel, string message, string logType) {
      if (OnLog != null) {
          WebFormLogEventArgs e = new WebFormLogEventArgs();
          e.Charset = obj.GetCharset();
        e._LogLevel = logLevel;
        e._Message = message;
        e._LogType = logType;
        
        try {
        if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnLog, e);
        } else {
          OnLog(this, e);
        }
        } catch(System.Exception __cbe_ex) {
          CertificateTools.NativeException __ex = new CertificateTools.NativeException(__cbe_ex, -1, "An unhandled error occurred in the Log event handler: " + __cbe_ex.Message);
          ReportEventError(__ex);
          obj.SetPendingError(__ex);
        }
        }
    }
    
    /// <summary>Fired when a redirection is received from the server.</summary>
    [Description("Fired when a redirection is received from the server.")]
    public event OnRedirectHandler OnRedirect;
    public delegate void OnRedirectHandler(object sender, WebFormRedirectEventArgs e);
    /// <summary>
    /// accept is a one-element array used as an in-out flag: accept[0] seeds e.Accept, and the
    /// handler's final choice is written back. For example, if accept[0] is false and the handler
    /// sets e.Accept to true, accept[0] ends up true. With no handler attached, accept is left
    /// untouched.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
      public void FireRedirect(string location, bool[] accept) {
      if (OnRedirect != null) {
          WebFormRedirectEventArgs e = new WebFormRedirectEventArgs();
          e.Charset = obj.GetCharset();
        e._Location = location;
        e._Accept = accept[0];
        
        try {
        if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnRedirect, e);
        } else {
          OnRedirect(this, e);
        }
        } catch(System.Exception __cbe_ex) {
          CertificateTools.NativeException __ex = new CertificateTools.NativeException(__cbe_ex, -1, "An unhandled error occurred in the Redirect event handler: " + __cbe_ex.Message);
          ReportEventError(__ex);
          obj.SetPendingError(__ex);
        }
        // Written back after the try/catch, so a value the handler set before throwing still
        // reaches the caller.
        accept[0] = e._Accept;
        }
    }
    
    /// <summary>Fired for every cookie set by the server.</summary>
    [Description("Fired for every cookie set by the server.")]
    public event OnSetCookieHandler OnSetCookie;
    public delegate void OnSetCookieHandler(object sender, WebFormSetCookieEventArgs e);
    /// <summary>
    /// Same pattern as FireConnected. The six cookie attributes are copied as given, with the
    /// expiry kept as a string.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
      public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
      if (OnSetCookie != null) {
          WebFormSetCookieEventArgs e = new WebFormSetCookieEventArgs();
          e.Charset = obj.GetCharset();
        e._Name = name;
        e._Value = value;
        e._Expires = expires;
        e._Domain = domain;
        e._Path = path;
        e._Secure = secure;
        
        try {
        if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnSetCookie, e);
        } else {
          OnSetCookie(this, e);
        }
        } catch(System.Exception __cbe_ex) {
          CertificateTools.NativeException __ex = new CertificateTools.NativeException(__cbe_ex, -1, "An unhandled error occurred in the SetCookie event handler: " + __cbe_ex.Message);
          ReportEventError(__ex);
          obj.SetPendingError(__ex);
        }
        }
    }
    
    /// <summary>Fired after the server presents its certificate to the client.</summary>
    [Description("Fired after the server presents its certificate to the client.")]
    public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
    public delegate void OnSSLServerAuthenticationHandler(object sender, WebFormSSLServerAuthenticationEventArgs e);
    /// <summary>
    /// Same in-out handling of accept as FireRedirect: accept[0] seeds e.Accept, and after the
    /// handler runs, or throws, e.Accept is copied back. The certificate bytes are stored as the
    /// same array reference, not a copy.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
      public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      if (OnSSLServerAuthentication != null) {
          WebFormSSLServerAuthenticationEventArgs e = new WebFormSSLServerAuthenticationEventArgs();
          e.Charset = obj.GetCharset();
        e._CertEncodedB = certEncoded;
        e._CertSubject = certSubject;
        e._CertIssuer = certIssuer;
        e._Status = status;
        e._Accept = accept[0];
        
        try {
        if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnSSLServerAuthentication, e);
        } else {
          OnSSLServerAuthentication(this, e);
        }
        } catch(System.Exception __cbe_ex) {
          CertificateTools.NativeException __ex = new CertificateTools.NativeException(__cbe_ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + __cbe_ex.Message);
          ReportEventError(__ex);
          obj.SetPendingError(__ex);
        }
        // Copied back outside the catch, so the handler's last Accept value applies even after an
        // exception.
        accept[0] = e._Accept;
        }
    }
    
    /// <summary>Fired when secure connection progress messages are available.</summary>
    [Description("Fired when secure connection progress messages are available.")]
    public event OnSSLStatusHandler OnSSLStatus;
    public delegate void OnSSLStatusHandler(object sender, WebFormSSLStatusEventArgs e);
    /// <summary>
    /// Same pattern as FireConnected, raised with a single progress message.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
      public void FireSSLStatus(string message) {
      if (OnSSLStatus != null) {
          WebFormSSLStatusEventArgs e = new WebFormSSLStatusEventArgs();
          e.Charset = obj.GetCharset();
        e._Message = message;
        
        try {
        if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnSSLStatus, e);
        } else {
          OnSSLStatus(this, e);
        }
        } catch(System.Exception __cbe_ex) {
          CertificateTools.NativeException __ex = new CertificateTools.NativeException(__cbe_ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + __cbe_ex.Message);
          ReportEventError(__ex);
          obj.SetPendingError(__ex);
        }
        }
    }
    
    /// <summary>This event is fired when a document starts transferring (after the headers).</summary>
    [Description("This event is fired when a document starts transferring (after the headers).")]
    public event OnStartTransferHandler OnStartTransfer;
    public delegate void OnStartTransferHandler(object sender, WebFormStartTransferEventArgs e);
    /// <summary>
    /// Same pattern as FireConnected. Direction is copied unchanged, matching FireEndTransfer.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
      public void FireStartTransfer(int direction) {
      if (OnStartTransfer != null) {
          WebFormStartTransferEventArgs e = new WebFormStartTransferEventArgs();
          e.Charset = obj.GetCharset();
        e._Direction = direction;
        
        try {
        if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnStartTransfer, e);
        } else {
          OnStartTransfer(this, e);
        }
        } catch(System.Exception __cbe_ex) {
          CertificateTools.NativeException __ex = new CertificateTools.NativeException(__cbe_ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + __cbe_ex.Message);
          ReportEventError(__ex);
          obj.SetPendingError(__ex);
        }
        }
    }
    
    /// <summary>Fired when the HTTP status line is received from the server.</summary>
    [Description("Fired when the HTTP status line is received from the server.")]
    public event OnStatusHandler OnStatus;
    public delegate void OnStatusHandler(object sender, WebFormStatusEventArgs e);
    /// <summary>
    /// Same pattern as FireConnected, carrying the HTTP version, status code and description from
    /// the status line.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
      public void FireStatus(string HTTPVersion, int statusCode, string description) {
      if (OnStatus != null) {
          WebFormStatusEventArgs e = new WebFormStatusEventArgs();
          e.Charset = obj.GetCharset();
        e._HTTPVersion = HTTPVersion;
        e._StatusCode = statusCode;
        e._Description = description;
        
        try {
        if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnStatus, e);
        } else {
          OnStatus(this, e);
        }
        } catch(System.Exception __cbe_ex) {
          CertificateTools.NativeException __ex = new CertificateTools.NativeException(__cbe_ex, -1, "An unhandled error occurred in the Status event handler: " + __cbe_ex.Message);
          ReportEventError(__ex);
          obj.SetPendingError(__ex);
        }
        }
    }
    
    /// <summary>Fired while a document transfers (delivers document).</summary>
    [Description("Fired while a document transfers (delivers document).")]
    public event OnTransferHandler OnTransfer;
    public delegate void OnTransferHandler(object sender, WebFormTransferEventArgs e);
    /// <summary>
    /// Same pattern as FireConnected. The data chunk is kept as raw bytes, and the args decode it
    /// through their Text property with the charset captured here.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
      public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
      if (OnTransfer != null) {
          WebFormTransferEventArgs e = new WebFormTransferEventArgs();
          e.Charset = obj.GetCharset();
        e._Direction = direction;
        e._BytesTransferred = bytesTransferred;
        e._PercentDone = percentDone;
        e._TextB = text;
        
        try {
        if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnTransfer, e);
        } else {
          OnTransfer(this, e);
        }
        } catch(System.Exception __cbe_ex) {
          CertificateTools.NativeException __ex = new CertificateTools.NativeException(__cbe_ex, -1, "An unhandled error occurred in the Transfer event handler: " + __cbe_ex.Message);
          ReportEventError(__ex);
          obj.SetPendingError(__ex);
        }
        }
    }
    

    /// <summary>
    /// Raises OnError directly with the wrapped error's code and description. It goes neither
    /// through invoker nor inside a try, so an exception from the OnError handler propagates to
    /// whoever called the Fire method. The args' Charset is not set here.
    /// </summary>
    private void ReportEventError(CertificateTools.NativeException ce) {
      if (OnError != null) {
        var args = new WebFormErrorEventArgs();
        args._ErrorCode = ce.GetCode();
        args._Description = ce.GetDescription();
        OnError(this, args);
      }
    }

    /// <summary>
    /// Both accessors throw, so invoker can't be set through this property.
    /// </summary>
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [DefaultValue(null)]
    [Browsable(true)]
    public SynchronizationContext InvokeThrough {

      get {
        throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "WebForm");
      }

      set {
        throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "WebForm");
      }

    }
    #pragma warning disable 1591
    /// <summary>
    /// Target context for marshalled handler calls. It stays null, so each Fire method invokes its
    /// handler directly.
    /// </summary>
    private SynchronizationContext invoker;
    #pragma warning restore 1591

    /// <summary>
    /// Posts the handler to invoker and blocks the calling thread under syncObj, waiting in 10 ms
    /// steps until the handler completes. A handler exception is kept and rethrown here, so the
    /// Fire method's catch sees it.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
      bool finished;
      System.Exception handlerError = null;
      lock (syncObj) {
        finished = false;
        // Post returns at once; the callback runs later on the invoker's thread. It reports
        // completion through the captured finished and handlerError locals.
        invoker.Post((obj) => {
          try {
            // DynamicInvoke wraps a handler exception in TargetInvocationException, so taking
            // InnerException keeps the handler's own exception.
            onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
          } catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
            // Set in finally so the wait loop below ends whether the handler returns or throws.
            finished = true;
          }
        }, null);
        // The loop's only exit is finished becoming true; each pass waits up to 10 ms on syncObj.
        while (!finished) {
          CertificateTools.ThreadWaiter.Wait(syncObj, 10);
        }
        // Rethrown to the Fire method, whose catch wraps and reports it like a direct handler
        // failure.
        if (handlerError != null) throw handlerError;
      }
    }

    /// <summary>
    /// Reads and writes pass straight to the request object. Unlike the properties below, a
    /// NativeException here is not converted.
    /// </summary>
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot {
      get { 
        return obj.GetSyncRoot();
      }
      set { 
        obj.SetSyncRoot(value);
      }
    }

    #endregion

    #region Public Properties (WebFormIL)
    /// <summary>This property includes a list of acceptable MIME types for the request.</summary>
    [Category("WebForm")]
    [Description("This property includes a list of acceptable MIME types for the request.")]
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string Accept {
      // Forwards to the request object. A NativeException is rethrown as an IPWorksException
      // tagged "WebForm", the conversion every property wrapper below repeats.
      get {
        try {
          return obj.GetAccept();
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
      set {
        try {
          obj.SetAccept(value);
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    /// <summary>This property includes the Authorization string to be sent to the server.</summary>
    [Category("WebForm")]
    [Description("This property includes the Authorization string to be sent to the server.")]
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string Authorization {
      // Forwarded unchanged to the request object, with the same exception conversion.
      get {
        try {
          return obj.GetAuthorization();
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
      set {
        try {
          obj.SetAuthorization(value);
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    /// <summary>This property specifies the authentication scheme to use when server authentication is required.</summary>
    [Category("WebForm")]
    [Description("This property specifies the authentication scheme to use when server authentication is required.")]
    [DefaultValue(WebFormAuthSchemes.authBasic)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public WebFormAuthSchemes AuthScheme {
      get {
        try {
          // The request object stores the scheme as an int, and the cast doesn't check range. An
          // int with no named member comes back as that raw enum value.
          return (WebFormAuthSchemes)obj.GetAuthScheme();
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
      set {
        try {
          // Sends the enum's underlying number; the constructor starts it at 0.
          obj.SetAuthScheme((int) value);
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    #pragma warning disable 1591

    /// <summary>Whether the component is connected.</summary>
    [Category("WebForm")]
    [Description("Whether the component is connected.")]
    [DefaultValue(false)]
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Connected {
      get {
        try {
          // Read-only and hidden from the designer; it reports the request object's open state at
          // the moment of reading.
          return obj.IsOpen();
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    #pragma warning restore 1591

    /// <summary>This property includes the content type for posts and puts.</summary>
    [Category("WebForm")]
    [Description("This property includes the content type for posts and puts.")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string ContentType {
      get {
        try {
          // Forwarded unchanged to the request object.
          return obj.GetContentType();
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
      set {
        try {
          obj.SetContentType(value);
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    #pragma warning disable 1591

    /// <summary>A collection of cookies.</summary>
    [Category("WebForm")]
    [Description("A collection of cookies.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    public HTTPCookieList Cookies {
      get {
        try {
          // Each read builds a new HTTPCookieList around the result of GetCookies, so two reads
          // give two wrapper objects. There is no setter; AddCookie is this class's way to add
          // one.
          return new HTTPCookieList(obj.GetCookies(), false);
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    #pragma warning restore 1591

    /// <summary>This property determines the encoding type for the form data.</summary>
    [Category("WebForm")]
    [Description("This property determines the encoding type for the form data.")]
    [DefaultValue(WebFormEncodings.encURLEncoding)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public WebFormEncodings Encoding {
      get {
        try {
          // Cast from the stored int without a range check, as with AuthScheme.
          return (WebFormEncodings)obj.GetEncodingType();
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
      set {
        try {
          obj.SetEncodingType((int) value);
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    #pragma warning disable 1591

    /// <summary>A set of properties related to firewall access.</summary>
    [Category("WebForm")]
    [Description("A set of properties related to firewall access.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    public Firewall Firewall {
      get {
        try {
          // Null maps to null in both directions. Otherwise the getter wraps the settings in a new
          // Firewall on each read, and the setter passes value.Unwrap() to the request object.
          CertificateTools.FirewallSettings __ret = obj.GetFirewall();
          return (__ret != null) ? new Firewall(__ret) : null;
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
      set {
        try {
          obj.SetFirewall(value != null ? value.Unwrap() : null);
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    #pragma warning restore 1591

    #region ShouldSerialize

    /// <summary>
    /// Follows the ShouldSerialize convention the designer looks for, writing Firewall only when
    /// the getter returns non-null. Each check builds a fresh wrapper through that getter.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    private bool ShouldSerializeFirewall() {
      return this.Firewall != null;
    }

    #endregion


    /// <summary>Determines what happens when the server issues a redirect.</summary>
    [Category("WebForm")]
    [Description("Determines what happens when the server issues a redirect.")]
    [DefaultValue(WebFormFollowRedirects.frNever)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public WebFormFollowRedirects FollowRedirects {
      get {
        try {
          // Cast from the stored int without a range check; the constructor starts it at 0.
          return (WebFormFollowRedirects)obj.GetFollowRedirects();
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
      set {
        try {
          obj.SetFollowRedirects((int) value);
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    #pragma warning disable 1591

    /// <summary>This property includes the form variables for the current request.</summary>
    [Category("WebForm")]
    [Description("This property includes the form variables for the current request.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    public FormVarList FormVars {
      get {
        try {
          // Each read builds a new FormVarList over the request object's form variables;
          // AddFormVar adds entries.
          return new FormVarList(obj.GetFormVariables(), false);
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    #pragma warning restore 1591

    /// <summary>This property includes the email address of the HTTP agent (optional).</summary>
    [Category("WebForm")]
    [Description("This property includes the email address of the HTTP agent (optional).")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string From {
      get {
        try {
          // Forwarded unchanged to the request object.
          return obj.GetFrom();
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
      set {
        try {
          obj.SetFrom(value);
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    /// <summary>The current status of the component.</summary>
    [Category("WebForm")]
    [Description("The current status of the component.")]
    [DefaultValue(true)]
    [ReadOnly(true)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Idle {
      get {
        try {
          // Read-only; it reports the request object's idle state at the moment of reading.
          return obj.IsIdle();
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    /// <summary>This property includes the path to a local file for downloading. If the file exists, it is overwritten.</summary>
    [Category("WebForm")]
    [Description("This property includes the path to a local file for downloading. If the file exists, it is overwritten.")]
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string LocalFile {
      get {
        try {
          // Forwarded unchanged; the constructor starts it as an empty string.
          return obj.GetLocalFile();
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
      set {
        try {
          obj.SetLocalFile(value);
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    /// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
    [Category("WebForm")]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string LocalHost {
      get {
        try {
          // Forwarded unchanged to the request object.
          return obj.GetLocalHost();
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
      set {
        try {
          obj.SetLocalHost(value);
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    /// <summary>Other headers as determined by the user (optional).</summary>
    [Category("WebForm")]
    [Description("Other headers as determined by the user (optional).")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string OtherHeaders {
      get {
        try {
          // Forwarded unchanged to the request object.
          return obj.GetOtherHeaders();
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
      set {
        try {
          obj.SetOtherHeaders(value);
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    /// <summary>This property includes a collection of headers returned from the last request.</summary>
    [Category("WebForm")]
    [Description("This property includes a collection of headers returned from the last request.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    public HeaderList ParsedHeaders {
      get {
        try {
          // Built from the request object's GetRequestHeaders result, as a new HeaderList on each
          // read.
          return new HeaderList(obj.GetRequestHeaders(), true);
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    /// <summary>This property includes a password if authentication is to be used.</summary>
    [Category("WebForm")]
    [Description("This property includes a password if authentication is to be used.")]
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string Password {
      get {
        try {
          // Forwarded unchanged; the constructor starts it as an empty string.
          return obj.GetPassword();
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
      set {
        try {
          obj.SetPassword(value);
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    #pragma warning disable 1591

    /// <summary>A set of properties related to proxy access.</summary>
    [Category("WebForm")]
    [Description("A set of properties related to proxy access.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    public Proxy Proxy {
      get {
        try {
          // Null maps to null in both directions. Otherwise the getter wraps the configuration in
          // a new Proxy, and the setter passes value.Unwrap() down.
          CertificateTools.ProxyConfiguration __ret = obj.GetProxySettings();
          return (__ret != null) ? new Proxy(__ret) : null;
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
      set {
        try {
          obj.SetProxySettings(value != null ? value.Unwrap() : null);
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    #pragma warning restore 1591

    #region ShouldSerialize

    /// <summary>
    /// Proxy is written by the designer only when the getter returns non-null.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    private bool ShouldSerializeProxy() {
      return this.Proxy != null;
    }

    #endregion


    /// <summary>This property includes the referer URL/document (optional).</summary>
    [Category("WebForm")]
    [Description("This property includes the referer URL/document (optional).")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string Referer {
      get {
        try {
          // Forwarded unchanged to the request object.
          return obj.GetReferer();
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
      set {
        try {
          obj.SetReferer(value);
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    /// <summary>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>
    [Category("WebForm")]
    [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public Certificate SSLAcceptServerCert {
      get {
        try {
          // Null maps to null both ways. Non-null certificates are wrapped on read and unwrapped
          // on write.
          CertificateTools.Certificate2 __ret = obj.GetAcceptServerCert();
          return (__ret != null) ? new Certificate(__ret) : null;
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
      set {
        try {
          obj.SetAcceptServerCert(value != null ? value.Unwrap() : null);
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    #pragma warning restore 1591

    #region ShouldSerialize

    /// <summary>
    /// Written by the designer only when a certificate is set.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    private bool ShouldSerializeSSLAcceptServerCert() {
      return this.SSLAcceptServerCert != null;
    }

    #endregion


    #pragma warning disable 1591

    /// <summary>The certificate to be used during Secure Sockets Layer (SSL) negotiation.</summary>
    [Category("WebForm")]
    [Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public Certificate SSLCert {
      get {
        try {
          // Same null mapping and wrapping as SSLAcceptServerCert, for the client's own
          // certificate.
          CertificateTools.Certificate2 __ret = obj.GetSslCert();
          return (__ret != null) ? new Certificate(__ret) : null;
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
      set {
        try {
          obj.SetSslCert(value != null ? value.Unwrap() : null);
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    #pragma warning restore 1591

    #region ShouldSerialize

    /// <summary>
    /// Written by the designer only when a certificate is set.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    private bool ShouldSerializeSSLCert() {
      return this.SSLCert != null;
    }

    #endregion


    /// <summary>The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.</summary>
    [Category("WebForm")]
    [Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")]
    [DefaultValue(WebFormSSLProviders.sslpAutomatic)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public WebFormSSLProviders SSLProvider {
      get {
        try {
          // Cast from the stored int without a range check; the constructor starts it at 0.
          return (WebFormSSLProviders)obj.GetSslProvider();
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
      set {
        try {
          obj.SetSslProvider((int) value);
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    #pragma warning disable 1591

    /// <summary>The server certificate for the last established connection.</summary>
    [Category("WebForm")]
    [Description("The server certificate for the last established connection.")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    public Certificate SSLServerCert {
      get {
        try {
          // Read-only; it wraps whatever certificate the request object reports, or returns null.
          CertificateTools.Certificate2 __ret = obj.GetServerCert();
          return (__ret != null) ? new Certificate(__ret) : null;
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    #pragma warning restore 1591

    #region ShouldSerialize

    /// <summary>
    /// Always false, so the read-only server certificate is never written into designer code,
    /// whatever the getter returns.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    private bool ShouldSerializeSSLServerCert() {
      return false;
    }

    #endregion


    /// <summary>This property is the first line of the last server response.</summary>
    [Category("WebForm")]
    [Description("This property is the first line of the last server response.")]
    [DefaultValue("")]
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string StatusLine {
      get {
        try {
          // Read-only; forwarded from the request object.
          return obj.GetStatusLine();
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    /// <summary>The timeout for the component.</summary>
    [Category("WebForm")]
    [Description("The timeout for the component.")]
    [DefaultValue(60)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int Timeout {
      get {
        try {
          // The constructor sets 60, matching DefaultValue(60); the value is forwarded unchanged.
          return obj.GetTimeout();
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
      set {
        try {
          obj.SetTimeout(value);
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    #pragma warning disable 1591

    /// <summary>This property includes the contents of the last response from the server.</summary>
    [Category("WebForm")]
    [Description("This property includes the contents of the last response from the server.")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public byte[] TransferredDataB {
      get {
        try {
          // Returns the request object's response body bytes on each read; TransferredData decodes
          // the same bytes.
          return obj.GetResponseBody();
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }
    [Category("WebForm")]
    [Description("This property includes the contents of the last response from the server.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public string TransferredData {
      get {
        try {
          // Decodes the response bytes with the charset the request object reports at the moment
          // of reading.
          return Asn1Support.EncodingHelper.ToText(obj.GetResponseBody(), obj.GetCharset());
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    #pragma warning restore 1591

    /// <summary>This property specifies the maximum amount of data to be transferred.</summary>
    [Category("WebForm")]
    [Description("This property specifies the maximum amount of data to be transferred.")]
    [DefaultValue(0L)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public long TransferredDataLimit {
      get {
        try {
          // Forwarded unchanged; the constructor starts it at 0, matching DefaultValue(0L).
          return obj.GetTransferredDataLimit();
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
      set {
        try {
          obj.SetTransferredDataLimit(value);
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    #pragma warning disable 1591

    /// <summary>The full set of headers as received from the server.</summary>
    [Category("WebForm")]
    [Description("The full set of headers as received from the server.")]
    [DefaultValue("")]
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string TransferredHeaders {
      get {
        try {
          // Read-only; forwarded from the request object.
          return obj.GetTransferredHeaders();
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    #pragma warning restore 1591

    /// <summary>This property specifies the URL to post information to.</summary>
    [Category("WebForm")]
    [Description("This property specifies the URL to post information to.")]
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string URL {
      get {
        try {
          // Used by Submit. SubmitTo passes its own URL straight to SendToUrl instead of going
          // through this property.
          return obj.GetUrl();
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
      set {
        try {
          obj.SetUrl(value);
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    /// <summary>This property includes a user name if authentication is to be used.</summary>
    [Category("WebForm")]
    [Description("This property includes a user name if authentication is to be used.")]
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string User {
      get {
        try {
          // Forwarded to the request object's username setting.
          return obj.GetUsername();
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
      set {
        try {
          obj.SetUsername(value);
        }
        catch(CertificateTools.NativeException __ex) {
          throw new IPWorksException(__ex, "WebForm");
        }
      }
    }

    #endregion

    #region Public Methods (WebForm)

    /// <summary>Adds a cookie to the Cookies collection.</summary>
    public void AddCookie(string cookieName, string cookieValue) {
        // RTKCheck runs before the try, so a license failure reaches the caller as whatever
        // ValidateRuntimeLicense throws, not as IPWorksException. The same order holds in each
        // public method below.
        RTKCheck();
      try {
        obj.AddCookie(cookieName, cookieValue);
      }
      catch(CertificateTools.NativeException __ex) {
        throw new IPWorksException(__ex, "WebForm");
      }
    }

    /// <summary>Adds a form variable to the FormVars collection.</summary>
    public void AddFormVar(string varName, string varValue) {
        RTKCheck();
      try {
        obj.AddFormVariable(varName, varValue);
      }
      catch(CertificateTools.NativeException __ex) {
        throw new IPWorksException(__ex, "WebForm");
      }
    }

    /// <summary>Sets or retrieves a configuration setting.</summary>
    public string Config(string configurationString) {
      // Four fixed keys are answered here and return before RTKCheck, so they work without a
      // validated runtime key. The match is exact and case-sensitive, and a null argument matches
      // no case.
      switch (configurationString) {
        case "NodeID":
          // NodeID comes from NodeIdProvider; BuildInfo and MajorVersion are fixed strings.
          return CertificateTools.NodeIdProvider.GetNodeId();
        case "BuildInfo":
          return "26.0.9785";
        case "MajorVersion":
          return "26";
        case "LicenseInfo":
          // Built from the current rtk, which may still be null.
          return CertificateTools.LicenseHelper.GetLicenseInfo(49, typeof(IPWorks.WebForm), rtk, "");
      }
      // The prefix is matched case-sensitively with the invariant culture. The rest of the string
      // goes to LicenseHelper, and the call returns an empty string without RTKCheck or
      // forwarding.
      const string editionPrefix = "SetEditionAndPlat=";
      if (configurationString != null && configurationString.StartsWith(editionPrefix, StringComparison.InvariantCulture)) {
        CertificateTools.LicenseHelper.SetEditionAndPlatform(configurationString.Substring(editionPrefix.Length));
        return "";
      }
      // A FIPS setting is recognised after trimming, case-insensitively, and only when '=' appears
      // after position 0. For example, " usefipscompliantapi=true" qualifies, while a bare
      // "UseFIPSCompliantAPI" query does not.
      bool fipsSetting = configurationString != null
        && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase)
        && configurationString.IndexOf('=') > 0;
      if (fipsSetting) {
        // Enabled with the current rtk before forwarding; the setting string itself still goes to
        // the request object below.
        CertificateTools.LicenseHelper.EnableFips(rtk);
      }
        // Every other string, including a FIPS setting, is forwarded after RTKCheck, and the
        // request object's answer is returned.
        RTKCheck();
      try {
        return obj.Config(configurationString);
      }
      catch(CertificateTools.NativeException __ex) {
        throw new IPWorksException(__ex, "WebForm");
      }
    }

    /// <summary>Processes control messages from the component.</summary>
    public void DoEvents() {
        RTKCheck();
      try {
        // Forwarded to the request object after the license check.
        obj.DoEvents();
      }
      catch(CertificateTools.NativeException __ex) {
        throw new IPWorksException(__ex, "WebForm");
      }
    }

    /// <summary>Interrupts the current method.</summary>
    public void Interrupt() {
        RTKCheck();
      try {
        // Forwarded to the request object's CancelRequest.
        obj.CancelRequest();
      }
      catch(CertificateTools.NativeException __ex) {
        throw new IPWorksException(__ex, "WebForm");
      }
    }

    /// <summary>Resets the current state of the component.</summary>
    public void Reset() {
        RTKCheck();
      try {
        // Forwarded to the request object's Reset after the license check.
        obj.Reset();
      }
      catch(CertificateTools.NativeException __ex) {
        throw new IPWorksException(__ex, "WebForm");
      }
    }

    /// <summary>Submit the form to the URL specified in the URL property.</summary>
    public void Submit() {
        RTKCheck();
      try {
        // Sends using the URL, form variables, cookies and settings already held by the request
        // object.
        obj.Send();
      }
      catch(CertificateTools.NativeException __ex) {
        throw new IPWorksException(__ex, "WebForm");
      }
    }

    /// <summary>Submit the form to a specific URL and wait for a response.</summary>
    public void SubmitTo(string URL) {
        RTKCheck();
      try {
        // Passes the given URL straight to SendToUrl instead of using the URL property.
        obj.SendToUrl(URL);
      }
      catch(CertificateTools.NativeException __ex) {
        throw new IPWorksException(__ex, "WebForm");
      }
    }

    #endregion

  }
}
