using nsoftware.IPWorks;
using System;
using System.IO;
using System.ComponentModel;
using System.Threading;

using nsoftware.BribeNex;
using Asn1Support;
using CertificateTools;

namespace nsoftware.BribeNex {
/// <summary>
/// The license provider named here is the one LicenseManager.Validate uses for this type.
/// </summary>
[System.ComponentModel.DefaultEvent("OnUploadProgress")]
[System.ComponentModel.LicenseProvider(typeof(WebUploadExtraValues))]
public class WebUpload : System.ComponentModel.Component, IUploadEventListener, ISslEventListener{


  // The object which manages callbacks and keeps the object alive
  private FileUploadRequest obj;
  // The object which is used to synchronize access to the class library
  private object syncObj;


  /// <summary>
  /// This is static, so every WebUpload shares one LicenseManager lock key.
  /// </summary>
  private static readonly object licenseManagerLock = new object();

  private static object httpCtx = null;

  /// <summary>
  /// Returns httpCtx when it is set, and otherwise GetHttpContextBase(). Any exception yields null,
  /// which sends the constructor to the plain Validate path.
  /// </summary>
  private static object GetHttpContext() {
    try {
      return httpCtx ?? GetHttpContextBase();
    } catch {
    } return null;
  }

  private static object GetHttpContextBase() {
    return null;
  }

  // The constructor
  public WebUpload() : this((System.ComponentModel.IContainer) null) {
  }


  public WebUpload(string rtk) : this((System.ComponentModel.IContainer) null, rtk) {
  }

  // The constructor
  public WebUpload(System.ComponentModel.IContainer container) : this(container, null) {
  }


  // The constructor
  public WebUpload(System.ComponentModel.IContainer container, string rtk) {
    // The component joins the container before setup and licensing. If a later license check
    // throws, the container already holds it.
    if (container != null) {
      container.Add(this);
    }
    // Native setup errors are swallowed. The component is still constructed and licensed, and any
    // setting that failed keeps whatever the native object holds.
    try {
      syncObj = new object();
      obj = new FileUploadRequest(this, syncObj);
      obj.SetProductName("BribeNex");
      // The build number here must match the About getter and the "BuildInfo" answer in Config.
      obj.SetBuildNumber("9785");
      obj.SetAccept("");
      obj.SetAuthorization("");
      obj.SetAuthScheme(0);
      obj.SetFollowRedirects(0);
      obj.SetLocalFile("");
      obj.SetPassword("");
      obj.SetSslProvider(0);
      // These initial values are meant to match the DefaultValue attributes on the properties. The
      // designer omits a property from generated code when its value equals that attribute.
      obj.SetTimeout(60);
      obj.SetTransferredDataLimit(0);
      obj.SetUrl("");
      obj.SetUsername("");
    }
    catch (NativeException e) {}
    // A supplied runtime key takes priority over LicenseManager. The constructor returns here, so
    // lob stays null and only RTKCheck has validated the component.
    if (rtk != null) {
      this.rtk = rtk;
      RTKCheck();
      return;
    } else if (GetHttpContext() != null) {
      // This path is taken only at run time. In design mode it falls through to the plain Validate
      // call below.
      if (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        lock (typeof(LicenseManager)) {
          // This block changes the process-wide LicenseManager context. It locks on
          // typeof(LicenseManager) so that other code taking the same lock cannot swap the context
          // while validation runs against RuntimeLicenseContext.
          LicenseContext savedLicenseContext = LicenseManager.CurrentContext;
          try {
            // The runtime context is installed first and locked second. LockContext freezes
            // whichever context is current, and the temporary one is what must stay in place
            // during Validate.
            LicenseManager.CurrentContext = new RuntimeLicenseContext();
            // The key is the static licenseManagerLock, so every instance locks and unlocks with
            // the same object. The unlock in the finally block must pass this exact object to
            // succeed.
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(WebUpload), this);
            return;
          } catch (System.Exception e) {
            // A validation failure on this path ends construction without a license object. Like
            // the success path, it leaves lob null and never reaches the Validate call at the end
            // of the constructor.
            return;
          } finally {
            // Unlock must come before the saved context is restored. LicenseManager refuses to
            // change CurrentContext while the context is locked, so swapping these two lines would
            // throw from the finally block and leave RuntimeLicenseContext installed.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = savedLicenseContext;
          }
        }
      }
    }
    // This is reached when no runtime key was given and the context branch did not return, which
    // includes design time. Validate throws if no license is granted. A granted license is held in
    // lob until MyDispose.
    lob = LicenseManager.Validate(typeof(WebUpload), this);
  }


  [ParenthesizePropertyName(true)]
  [DescriptionAttribute("Information about the component. Click to visit the product web page.")]
  [DefaultValue("BribeNex 2026 - www.componentvendor.example")]
  [EditorAttribute("nsoftware.BribeNex.AboutWebUploadTypeEditor, nsoftware.BribeNex.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public String About
  {
    // This is a fixed string, and the setter ignores input. Designer-serialized assignments to
    // About therefore succeed without effect. Build 9785 must match the constructor and Config.
    get { return "BribeNex 2026 [Build 9785]"; }
    set { }
  }

  private string rtk;
  private bool rtk_pass = false;

  [DefaultValue("")]
  [CategoryAttribute("WebUpload")]
  [DescriptionAttribute("Runtime license key (derived automatically from the development license).")]
  [BrowsableAttribute(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]

  public String RuntimeLicense
  {
    // A non-empty key is returned as is. Otherwise a key is derived from the development license
    // and cached in rtk. Any failure is swallowed, so the getter returns "" rather than null or an
    // exception.
    get { if (((object) (rtk)) != null && rtk.Length > 0) return rtk; try { int _ret = 0; rtk = LicenseHelper.GetRuntimeKey(51, typeof(WebUpload), ref _ret); } catch (Exception ee) { } return ((object) (rtk)) != null ? rtk : ""; }
    // Null and empty values leave the current key unchanged. "-" is the only value that clears it.
    // rtk_pass is not reset here, so once RTKCheck has passed, a key set later is not checked
    // again.
    set { if (((object) (value)) != null && value.Length > 0) rtk = value; if (value == "-") rtk = null; }
  }

  private void RTKCheck()
  {
    // rtk_pass is set only after CheckRuntimeKey returns without throwing. A failing key is
    // therefore checked again on every later call, and a passing key is checked once per instance.
    if (!rtk_pass){
      // The same product code 51 is passed to every LicenseHelper call in this class. The values
      // must change together.
      LicenseHelper.CheckRuntimeKey(51, typeof(WebUpload), rtk);
      rtk_pass = true;
    }
  }

  private System.ComponentModel.License lob;

 /// <summary>
   /// Disposes all resources held by the component.
   /// </summary>
  private void MyDispose() {
    // lob is null after construction with a runtime key or through the runtime-context branch,
    // because both return before lob is assigned. The guard is needed for those cases. Nulling lob
    // makes a second Dispose skip it.
    if (lob != null) {
      lob.Dispose();
      lob = null;
    }
    // obj is null if FileUploadRequest's constructor threw NativeException, since the constructor
    // swallows that exception.
    if (obj != null) obj.Dispose();
  }

  protected override void Dispose(bool disposing) {
    try {
      MyDispose();
    }
    finally {
      // base.Dispose sits in finally so the component is still removed from its container, and
      // Disposed still fires, if native cleanup throws.
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// Fired immediately after a connection completes (or fails).
  ///
  /// </summary>
  /// <remarks>
  /// This event is fired when a connection completes. Note that when using an asynchronous protocol this event will be
  /// fired at the completion of the TCP connection. This event will be followed by another call when any protocol specific
  /// negotiation has completed.
  ///
  /// The StatusCode and Description parameters are possibly error values which indicate why the connection failed. If the
  /// attempted connection was successful StatusCode will be 0 and Description a zero length string.
  /// </remarks>
  [DescriptionAttribute("Fired immediately after a connection completes (or fails).")]
  public event OnConnectedHandler OnConnected;
  public delegate void OnConnectedHandler(object sender, WebUploadConnectedEventArgs e);

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireConnected(int statusCode, string description) {
    // The handler list is checked first, so no event args are built when nobody listens. Every
    // Fire method follows this pattern.
    if (OnConnected != null) {
      WebUploadConnectedEventArgs e = new WebUploadConnectedEventArgs();
      // The charset is read at fire time, so the args decode text with the setting current when
      // the event is raised.
      e.Charset = obj.GetCharset();
      e._StatusCode = statusCode;
      e._Description = description;
        
      try {
        // The invoker is compared with the current SynchronizationContext, so a call already on
        // the target context runs the handler directly instead of posting to itself.
        if ((invoker != null)  && (invoker != SynchronizationContext.Current)) 
            InvokeEvent(OnConnected, e);
        else
          OnConnected(this, e);
      }
      catch (System.Exception ex) {
        // Handler exceptions never propagate to the caller. They are wrapped with error code -1
        // and a message naming the event, passed to OnError, then recorded on the native object.
        NativeException ce_ace = new NativeException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
        ReportEventError(ce_ace);
        obj.SetEventError(ce_ace);
      }
    }
  }

  /// <summary>
  /// Fired to indicate changes in the connection state.
  ///
  /// </summary>
  /// <remarks>
  /// The ConnectionStatus event is fired when the status of the connection to the server changes. Possible values
  /// for StatusCode and their meanings are shown below.
  /// <UL><LI>1 - Resolving Host</LI><LI>2 - Host Resolved</LI><LI>3 - Connecting to Host</LI><LI>4 - Connected to
  /// Host</LI><LI>5 - Negotiating SSL/TLS</LI><LI>6 - SSL/TLS Negotiation Completed</LI><LI>7 - Connection Established
  /// or Authentication Cancelled</LI><LI>8 - Disconnecting from Host</LI></UL>
  /// </remarks>
  [DescriptionAttribute("Fired to indicate changes in the connection state.")]
  public event OnConnectionStatusHandler OnConnectionStatus;
  public delegate void OnConnectionStatusHandler(object sender, WebUploadConnectionStatusEventArgs e);

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
    if (OnConnectionStatus != null) {
      WebUploadConnectionStatusEventArgs e = new WebUploadConnectionStatusEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionEvent = connectionEvent;
      e._StatusCode = statusCode;
      e._Description = description;
        
      try {
        if ((invoker != null)  && (invoker != SynchronizationContext.Current)) 
            InvokeEvent(OnConnectionStatus, e);
        else
          OnConnectionStatus(this, e);
      }
      catch (System.Exception ex) {
        NativeException ce_fca = new NativeException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
        ReportEventError(ce_fca);
        obj.SetEventError(ce_fca);
      }
    }
  }

  /// <summary>
  /// Fired when a connection is closed.
  ///
  /// </summary>
  /// <remarks>
  /// The Disconnected event is fired when a connection is closed.
  ///
  /// The StatusCode and Description parameters inform about why the connection was closed. Normal values are StatusCode
  /// 0 and Description "Connection Closed". Other values may be passed by lower-level components if different disconnect
  /// behavior was encountered.
  /// </remarks>
  [DescriptionAttribute("Fired when a connection is closed.")]
  public event OnDisconnectedHandler OnDisconnected;
  public delegate void OnDisconnectedHandler(object sender, WebUploadDisconnectedEventArgs e);

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireDisconnected(int statusCode, string description) {
    if (OnDisconnected != null) {
      WebUploadDisconnectedEventArgs e = new WebUploadDisconnectedEventArgs();
      e.Charset = obj.GetCharset();
      e._StatusCode = statusCode;
      e._Description = description;
        
      try {
        if ((invoker != null)  && (invoker != SynchronizationContext.Current)) 
            InvokeEvent(OnDisconnected, e);
        else
          OnDisconnected(this, e);
      }
      catch (System.Exception ex) {
        NativeException ce_bda = new NativeException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
        ReportEventError(ce_bda);
        obj.SetEventError(ce_bda);
      }
    }
  }

  /// <summary>
  /// This event is fired when a document finishes transferring.
  ///
  /// </summary>
  /// <remarks>
  /// When a document finishes transferring, this event is fired with a status code of 0.
  /// </remarks>
  [DescriptionAttribute("This event is fired when a document finishes transferring.")]
  public event OnEndTransferHandler OnEndTransfer;
  public delegate void OnEndTransferHandler(object sender, WebUploadEndTransferEventArgs e);

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireEndTransfer(int direction) {
    if (OnEndTransfer != null) {
      WebUploadEndTransferEventArgs e = new WebUploadEndTransferEventArgs();
      e.Charset = obj.GetCharset();
      e._Direction = direction;
        
      try {
        if ((invoker != null)  && (invoker != SynchronizationContext.Current)) 
            InvokeEvent(OnEndTransfer, e);
        else
          OnEndTransfer(this, e);
      }
      catch (System.Exception ex) {
        NativeException ce_dca = new NativeException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
        ReportEventError(ce_dca);
        obj.SetEventError(ce_dca);
      }
    }
  }

  /// <summary>
  /// Fired when information is available about errors during data delivery.
  ///
  /// </summary>
  /// <remarks>
  /// The component fires the Error event when an exception condition occurs.
  /// </remarks>
  [DescriptionAttribute("Fired when information is available about errors during data delivery.")]
  public event OnErrorHandler OnError;
  public delegate void OnErrorHandler(object sender, WebUploadErrorEventArgs e);

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    if (OnError != null) {
      WebUploadErrorEventArgs e = new WebUploadErrorEventArgs();
      e.Charset = obj.GetCharset();
      e._ErrorCode = errorCode;
      e._Description = description;
        
      try {
        if ((invoker != null)  && (invoker != SynchronizationContext.Current)) 
            InvokeEvent(OnError, e);
        else
          OnError(this, e);
      }
      catch (System.Exception ex) {
        NativeException ce_efca = new NativeException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        // Unlike the other Fire methods, this one does not call ReportEventError. Doing so would
        // run the same OnError handler that just threw. The error is only recorded with
        // SetEventError.
        obj.SetEventError(ce_efca);
      }
    }
  }

  /// <summary>
  /// Fired every time a header line comes in.
  ///
  /// </summary>
  /// <remarks>
  /// This event is fired when a header comes in. It's passed the Header name as the Field parameter and its
  /// value as the Value parameter. It is possible to get multiple headers of the same name, in which case the values will
  /// be separated by a comma and a space in the Value parameter.
  /// </remarks>
  [DescriptionAttribute("Fired every time a header line comes in.")]
  public event OnHeaderHandler OnHeader;
  public delegate void OnHeaderHandler(object sender, WebUploadHeaderEventArgs e);

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireHeader(string field, string value) {
    if (OnHeader != null) {
      WebUploadHeaderEventArgs e = new WebUploadHeaderEventArgs();
      e.Charset = obj.GetCharset();
      e._Field = field;
      e._Value = value;
        
      try {
        if ((invoker != null)  && (invoker != SynchronizationContext.Current)) 
            InvokeEvent(OnHeader, e);
        else
          OnHeader(this, e);
      }
      catch (System.Exception ex) {
        NativeException ce_cf = new NativeException(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
        ReportEventError(ce_cf);
        obj.SetEventError(ce_cf);
      }
    }
  }

  /// <summary>
  /// Fired once for each log message.
  ///
  /// </summary>
  /// <remarks>
  /// The event is fired to give information about what is currently going on in the component.
  /// LogLevel indicates the importance of the message with 0 being the most important and 3 the least important.
  /// The Message contains the actual logged message, and the LogType indicates the type of the message.
  ///
  /// The LogType parameter specifies the source of the message. Currently possible values are:
  /// <UL>
  /// <LI>DGRAM - for logs of datagrams sent/recieved.</LI>
  /// <LI>PACKET - for logs of packets sent/recieved.</LI>
  /// <LI>TRACE - for base protocol messages.</LI>
  /// </UL>
  ///
  /// </remarks>
  [DescriptionAttribute("Fired once for each log message.")]
  public event OnLogHandler OnLog;
  public delegate void OnLogHandler(object sender, WebUploadLogEventArgs e);

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireLog(int logLevel, string message, string logType) {
    if (OnLog != null) {
      WebUploadLogEventArgs e = new WebUploadLogEventArgs();
      e.Charset = obj.GetCharset();
      e._LogLevel = logLevel;
      e._Message = message;
      e._LogType = logType;
        
      try {
        if ((invoker != null)  && (invoker != SynchronizationContext.Current)) 
            InvokeEvent(OnLog, e);
        else
          OnLog(this, e);
      }
      catch (System.Exception ex) {
        NativeException ce_cbca = new NativeException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
        ReportEventError(ce_cbca);
        obj.SetEventError(ce_cbca);
      }
    }
  }

  /// <summary>
  /// Fired when a redirection is received from the server.
  ///
  /// </summary>
  /// <remarks>
  /// If the FollowRedirects property is set to frAskToUser, this event is fired when a redirection is received from the
  /// server. The new URL is given in the Location parameter. The event's Accept parameter must be defaulted to False and
  /// set to True to accept the redirection.
  /// </remarks>
  [DescriptionAttribute("Fired when a redirection is received from the server.")]
  public event OnRedirectHandler OnRedirect;
  public delegate void OnRedirectHandler(object sender, WebUploadRedirectEventArgs e);

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireRedirect(string location, bool[] accept) {
    if (OnRedirect != null) {
      WebUploadRedirectEventArgs e = new WebUploadRedirectEventArgs();
      e.Charset = obj.GetCharset();
      e._Location = location;
      // accept must hold at least one element. It acts as an in/out flag: the handler sees
      // accept[0] and its choice is written back. With no handler attached the array is left
      // untouched.
      e._Accept = accept[0];
        
      try {
        if ((invoker != null)  && (invoker != SynchronizationContext.Current)) 
            InvokeEvent(OnRedirect, e);
        else
          OnRedirect(this, e);
      }
      catch (System.Exception ex) {
        NativeException ce_ec = new NativeException(ex, -1, "An unhandled error occurred in the Redirect event handler: " + ex.Message);
        ReportEventError(ce_ec);
        obj.SetEventError(ce_ec);
      }
      // This is reached even when the handler threw, because the catch does not return. Whatever
      // the handler set before failing is passed back.
      accept[0] = e._Accept;
    }
  }

  /// <summary>
  /// Fired for every cookie set by the server.
  ///
  /// </summary>
  /// <remarks>
  /// This event is fired for every cookie set by the server.
  ///
  /// The Name and Value indicate the name and value of the cookie. The Expires and Domain indicate the extent to which
  /// the cookie is valid. The Path and Secure parameters describe how the cookie may be used.
  /// </remarks>
  [DescriptionAttribute("Fired for every cookie set by the server.")]
  public event OnSetCookieHandler OnSetCookie;
  public delegate void OnSetCookieHandler(object sender, WebUploadSetCookieEventArgs e);

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
    if (OnSetCookie != null) {
      WebUploadSetCookieEventArgs e = new WebUploadSetCookieEventArgs();
      e.Charset = obj.GetCharset();
      e._Name = name;
      e._Value = value;
      e._Expires = expires;
      e._Domain = domain;
      e._Path = path;
      e._Secure = secure;
        
      try {
        if ((invoker != null)  && (invoker != SynchronizationContext.Current)) 
            InvokeEvent(OnSetCookie, e);
        else
          OnSetCookie(this, e);
      }
      catch (System.Exception ex) {
        NativeException ce_db = new NativeException(ex, -1, "An unhandled error occurred in the SetCookie event handler: " + ex.Message);
        ReportEventError(ce_db);
        obj.SetEventError(ce_db);
      }
    }
  }

  /// <summary>
  /// Fired after the server presents its certificate to the client.
  ///
  /// </summary>
  /// <remarks>
  /// This event is fired after the server presents its certificate to the client. The CertEncoded parameter contains the
  /// entire encoded certificate. CertSubject contains the subject of the certificate. CertIssuer contains the certificate's
  /// issuer. The Status parameter contains a string describing the status of the certificate.
  ///
  /// The Accept parameter indicates whether the component should accept the certificate, and continue with the handshake.
  /// If this parameter is not assigned a value indicating that the certificate should be accepted, the component will
  /// choose whether to accept the certificate through SSLAcceptServerCert, a user-provided property.
  /// </remarks>
  [DescriptionAttribute("Fired after the server presents its certificate to the client.")]
  public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
  public delegate void OnSSLServerAuthenticationHandler(object sender, WebUploadSSLServerAuthenticationEventArgs e);

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
    if (OnSSLServerAuthentication != null) {
      WebUploadSSLServerAuthenticationEventArgs e = new WebUploadSSLServerAuthenticationEventArgs();
      e.Charset = obj.GetCharset();
      e._CertEncodedB = certEncoded;
      e._CertSubject = certSubject;
      e._CertIssuer = certIssuer;
      e._Status = status;
      // accept[0] is the incoming decision. It must exist, or an IndexOutOfRangeException occurs
      // before any handler runs.
      e._Accept = accept[0];
        
      try {
        if ((invoker != null)  && (invoker != SynchronizationContext.Current)) 
            InvokeEvent(OnSSLServerAuthentication, e);
        else
          OnSSLServerAuthentication(this, e);
      }
      catch (System.Exception ex) {
        NativeException ce_eb = new NativeException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
        ReportEventError(ce_eb);
        obj.SetEventError(ce_eb);
      }
      // The handler's decision is copied back even after a handler exception. If there is no
      // handler, accept is not written at all.
      accept[0] = e._Accept;
    }
  }

  /// <summary>
  /// Fired when secure connection progress messages are available.
  ///
  /// </summary>
  /// <remarks>
  /// This event is fired when progress messages are available for a secure connection (e.g.: protocol negotiation progress).
  /// The Message parameter contains a description of the secure connection's progress.
  /// </remarks>
  [DescriptionAttribute("Fired when secure connection progress messages are available.")]
  public event OnSSLStatusHandler OnSSLStatus;
  public delegate void OnSSLStatusHandler(object sender, WebUploadSSLStatusEventArgs e);

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireSSLStatus(string message) {
    if (OnSSLStatus != null) {
      WebUploadSSLStatusEventArgs e = new WebUploadSSLStatusEventArgs();
      e.Charset = obj.GetCharset();
      e._Message = message;
        
      try {
        if ((invoker != null)  && (invoker != SynchronizationContext.Current)) 
            InvokeEvent(OnSSLStatus, e);
        else
          OnSSLStatus(this, e);
      }
      catch (System.Exception ex) {
        NativeException ce_fa = new NativeException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
        ReportEventError(ce_fa);
        obj.SetEventError(ce_fa);
      }
    }
  }

  /// <summary>
  /// This event is fired when a document starts transferring (after the headers).
  ///
  /// </summary>
  /// <remarks>
  /// When a document starts transferring, this event is fired with a status code of 0. If you need to
  /// look at the response headers to decide whether to cancel the transfer, you can do so by checking the value of the
  /// TransferredHeaders property.
  /// </remarks>
  [DescriptionAttribute("This event is fired when a document starts transferring (after the headers).")]
  public event OnStartTransferHandler OnStartTransfer;
  public delegate void OnStartTransferHandler(object sender, WebUploadStartTransferEventArgs e);

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireStartTransfer(int direction) {
    if (OnStartTransfer != null) {
      WebUploadStartTransferEventArgs e = new WebUploadStartTransferEventArgs();
      e.Charset = obj.GetCharset();
      e._Direction = direction;
        
      try {
        if ((invoker != null)  && (invoker != SynchronizationContext.Current)) 
            InvokeEvent(OnStartTransfer, e);
        else
          OnStartTransfer(this, e);
      }
      catch (System.Exception ex) {
        NativeException ce_ce_ = new NativeException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
        ReportEventError(ce_ce_);
        obj.SetEventError(ce_ce_);
      }
    }
  }

  /// <summary>
  /// Fired when the HTTP status line is received from the server.
  ///
  /// </summary>
  /// <remarks>
  /// This event is fired when the HTTP status line is received from the server.
  /// </remarks>
  [DescriptionAttribute("Fired when the HTTP status line is received from the server.")]
  public event OnStatusHandler OnStatus;
  public delegate void OnStatusHandler(object sender, WebUploadStatusEventArgs e);

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireStatus(string HTTPVersion, int statusCode, string description) {
    if (OnStatus != null) {
      WebUploadStatusEventArgs e = new WebUploadStatusEventArgs();
      e.Charset = obj.GetCharset();
      e._HTTPVersion = HTTPVersion;
      e._StatusCode = statusCode;
      e._Description = description;
        
      try {
        if ((invoker != null)  && (invoker != SynchronizationContext.Current)) 
            InvokeEvent(OnStatus, e);
        else
          OnStatus(this, e);
      }
      catch (System.Exception ex) {
        NativeException ce_ch = new NativeException(ex, -1, "An unhandled error occurred in the Status event handler: " + ex.Message);
        ReportEventError(ce_ch);
        obj.SetEventError(ce_ch);
      }
    }
  }

  /// <summary>
  /// Fired while a document transfers (delivers document).
  ///
  /// </summary>
  /// <remarks>
  /// This event is fired as the data is being uploaded / downloaded. The Text parameter contains the downloaded portion.
  /// When the document is being uploaded, the Text is an empty String.
  /// </remarks>
  [DescriptionAttribute("Fired while a document transfers (delivers document).")]
  public event OnTransferHandler OnTransfer;
  public delegate void OnTransferHandler(object sender, WebUploadTransferEventArgs e);

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
    if (OnTransfer != null) {
      WebUploadTransferEventArgs e = new WebUploadTransferEventArgs();
      e.Charset = obj.GetCharset();
      e._Direction = direction;
      e._BytesTransferred = bytesTransferred;
      e._PercentDone = percentDone;
      // The handler receives the same array instance, not a copy. Changes a handler makes to it
      // are visible to the caller.
      e._TextB = text;
        
      try {
        if ((invoker != null)  && (invoker != SynchronizationContext.Current)) 
            InvokeEvent(OnTransfer, e);
        else
          OnTransfer(this, e);
      }
      catch (System.Exception ex) {
        NativeException ce_aca = new NativeException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
        ReportEventError(ce_aca);
        obj.SetEventError(ce_aca);
      }
    }
  }

  /// <summary>
  /// This event is fired while the component is uploading files to the URL . One may cancel the upload by calling the
  /// Interrupt method within this event or by setting Cancel equal to true.
  ///
  /// </summary>
  /// <remarks>
  /// This event is fired while the component is uploading files to the URL . One may cancel the upload by calling the
  /// Interrupt method within this event or by setting Cancel equal to true.
  /// </remarks>
  [DescriptionAttribute("This event is fired while the component is uploading files to the URL .")]
  public event OnUploadProgressHandler OnUploadProgress;
  public delegate void OnUploadProgressHandler(object sender, WebUploadUploadProgressEventArgs e);

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  public void FireUploadProgress (int percentDone) {
    if (OnUploadProgress != null) {
      WebUploadUploadProgressEventArgs e = new WebUploadUploadProgressEventArgs();
      e.Charset = obj.GetCharset();
      e._PercentDone = percentDone;
        
      try {
        if ((invoker != null)  && (invoker != SynchronizationContext.Current)) 
            InvokeEvent(OnUploadProgress, e);
        else
          OnUploadProgress(this, e);
      }
      catch (System.Exception ex) {
        NativeException ce_ea = new NativeException(ex, -1, "An unhandled error occurred in the UploadProgress event handler: " + ex.Message);
        ReportEventError(ce_ea);
        obj.SetEventError(ce_ea);
      }
    }
  }

  /// <summary>
  /// Runs the OnError handlers synchronously on the current thread, bypassing the invoker check.
  /// Every Fire method except FireError uses it to surface exceptions thrown by event handlers.
  /// </summary>
  void ReportEventError(NativeException ce) {
    if (OnError != null) {
      WebUploadErrorEventArgs e = new WebUploadErrorEventArgs();
      e._ErrorCode = ce.GetErrorCode();
      e._Description = ce.GetDescription();
      OnError(this, e);
    }
  }

  /// <summary>
  /// DefaultValue(null) lets the designer skip this property instead of calling the throwing
  /// getter.
  /// </summary>
  [BrowsableAttribute(true), DefaultValue(null), DescriptionAttribute("If set to a valid Control, all event calls are synchronized through it.")]
  public SynchronizationContext InvokeThrough {
    // Both accessors always throw on this target. Designer code and serializers must not read or
    // assign this property.
    get { throw new BribeNexException("InvokeThrough is not supported in net6.0", (System.Exception) null, "WebUpload"); }
    set { throw new BribeNexException("InvokeThrough is not supported in net6.0", (System.Exception) null, "WebUpload"); }
  }

  SynchronizationContext invoker = null;

  void InvokeEvent(Delegate onEventDelegate, Object onEventArgs) {

    bool finished;
    System.Exception handlerError = null;

    lock (syncObj) {
      finished = false;

      invoker.Post( delegate(object obj) {
        try
        {
          onEventDelegate.DynamicInvoke(this, onEventArgs);
        }
        catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
        finally {
          finished = true;
        }       
      },
      null);

      while (!finished) {
        ThreadWaiter.Wait(syncObj, 10);
      }
      if (handlerError != null) throw handlerError;
    }
  }

  /// <summary>
  /// Gets or sets an object that can be used to synchronize access to this component.
  /// </summary>
  [BrowsableAttribute(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DescriptionAttribute("Gets or sets an object that can be used to synchronize access to this component.")]
  public object SyncRoot {
    get {
      // Both accessors delegate to the native object. The value is not cached in this class.
      return obj.GetSyncRoot();
    }
    set
    {
      obj.SetSyncRoot(value);
    }
  }

  /// <summary>
  /// This property includes a list of acceptable MIME types for the request.
  ///
  /// </summary>
  /// <remarks>
  /// This property includes a list of acceptable MIME types for the request. Some servers will use this to
  /// determine the document to send back.
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("This property includes a list of acceptable MIME types for the request."), DefaultValue(""), BrowsableAttribute(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public String Accept {
    // Native errors from every property accessor are rethrown as BribeNexException with source
    // "WebUpload". Accessors, unlike methods, do not run RTKCheck.
    get { try { return obj.GetAccept(); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
    set { try { obj.SetAccept(value); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
  }

  /// <summary>
  /// This property includes the Authorization string to be sent to the server.
  ///
  /// </summary>
  /// <remarks>
  /// This property includes the Authorization string to be sent to the server. If
  /// this string is provided by the user when the BearerAccessToken auth scheme is selected, then
  /// the User and Password properties are ignored.
  ///
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("This property includes the Authorization string to be sent to the server."), DefaultValue(""), BrowsableAttribute(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public String Authorization {
    get { try { return obj.GetAuthorization(); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
    set { try { obj.SetAuthorization(value); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
  }

  /// <summary>
  /// This property specifies the authentication scheme to use when server authentication is required.
  ///
  /// </summary>
  /// <remarks>
  /// This property specifies the authentication scheme to use when server authentication is required.  Note that if the
  /// AuthScheme is authBasic, authApiKey, authDigest, authWindows or authNTLM, the Authorization header will be overwritten.
  ///
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("This property specifies the authentication scheme to use when server authentication is required."), DefaultValue(WebUploadAuthSchemes.authBasic), BrowsableAttribute(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public WebUploadAuthSchemes AuthScheme {
    // The enum is cast directly to and from int, so enum member values must equal the native
    // codes. An out-of-range native value still casts without error.
    get { try { return (WebUploadAuthSchemes) obj.GetAuthScheme(); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
    set { try { obj.SetAuthScheme((int) value); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
  }

  /// <summary>
  /// Whether the component is connected.
  ///
  /// </summary>
  /// <remarks>
  /// This property indicates whether the component is connected to a server. When true, the component is
  /// still connected, while a value of false indicates no open connections are present.
  ///
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("Whether the component is connected."), DefaultValue(false), ReadOnlyAttribute(true), BrowsableAttribute(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public Boolean Connected {
    // This reports obj.IsOpen() at the moment of the call. It can change between two reads while a
    // request runs.
    get { try { return obj.IsOpen(); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
  }

  /// <summary>
  /// This property includes the content type for posts and puts.
  ///
  /// </summary>
  /// <remarks>
  /// This property includes the content type for post and put requests. The server is informed of this
  /// value and may use it to determine how the data should be processed.
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("This property includes the content type for posts and puts."), DefaultValue(""), BrowsableAttribute(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public String ContentType {
    get { try { return obj.GetContentType(); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
    set { try { obj.SetContentType(value); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
  }

  /// <summary>
  /// A collection of cookies.
  ///
  /// </summary>
  /// <remarks>
  /// This property is the collection of cookies to be sent to the server.  Cookies are sent on all HTTP requests, including proxy requests.
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("A collection of cookies."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), BrowsableAttribute(false)]
  public HTTPCookieList Cookies {
    // Each get builds a new wrapper, so two reads are different objects even when they expose the
    // same cookies.
    get { try { return new HTTPCookieList(obj.GetCookies(), false); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
  }

  /// <summary>
  /// This property includes file variables for the current request.
  ///
  /// </summary>
  /// <remarks>
  /// This property is a list of file variables for the current request.  The data assigned to this property
  /// will be sent in place of any data assigned to the TransferredData property.
  /// The FileVars collection may be populated using the AddFileVar method.
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("This property includes file variables for the current request."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), BrowsableAttribute(false)]
  public FileVarList FileVars {
    // Each get returns a new wrapper around the native file variable list.
    get { try { return new FileVarList(obj.GetFileVariables(), false); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
  }

  /// <summary>
  /// A set of properties related to firewall access.
  ///
  /// </summary>
  /// <remarks>
  /// The following properties are available to configure a firewall.
  /// <ul>
  /// <li>Firewall.FirewallType - type of firewall to connect through, if any.</li>
  /// <li>Firewall.Host - name/address of firewall to connect through (no default).</li>
  /// <li>Firewall.Port - number of firewall on remote host (default 80 for http).</li>
  /// <li>Firewall.User - user ID to use when authenticating to firewall.</li>
  /// <li>Firewall.Password - password to use when authenticating to firewall.</li>
  ///
  /// </ul>
  /// If FirewallType is set to fwCustom , then Firewall.Host and Firewall.Port are ignored.
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("A set of properties related to firewall access."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), BrowsableAttribute(true)]
  public Firewall Firewall {
    get {
      try {
        // A null native value maps to null, and assigning null passes null through, so null is the
        // unset state.
        FirewallSettings e = obj.GetFirewall(); return (e == null) ? null : new Firewall(e);
      } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); }
    }
    set {
      try {
        obj.SetFirewall((value == null) ? null : value.Unwrap());
      } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); }
    }
  }

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeFirewall() {
    // The designer writes Firewall only when it is non-null. This calls the getter, which can
    // throw BribeNexException.
    return Firewall == null ? false : true;
  }

  /// <summary>
  /// Determines what happens when the server issues a redirect.
  ///
  /// </summary>
  /// <remarks>
  /// This property determines what happens when the server issues a redirect. If you set it to frAskToUser, the
  /// component will fire the Redirect event, and the Accept response parameter will determine whether the component should
  /// follow the new location. If you set it to frAlways, the component will automatically follow the new location.
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("Determines what happens when the server issues a redirect."), DefaultValue(WebUploadFollowRedirects.frNever), BrowsableAttribute(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public WebUploadFollowRedirects FollowRedirects {
    get { try { return (WebUploadFollowRedirects) obj.GetFollowRedirects(); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
    set { try { obj.SetFollowRedirects((int) value); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
  }

  /// <summary>
  /// This property includes the form variables for the current request.
  ///
  /// </summary>
  /// <remarks>
  /// This property is a list of form variables for the current request.  The data assigned to this property
  /// will be sent in place of any data assigned to the TransferredData property.
  /// The FormVars collection may be populated using the AddFormVar method.
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("This property includes the form variables for the current request."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), BrowsableAttribute(false)]
  public FormVarList FormVars {
    // Each get returns a new wrapper around the native form field list.
    get { try { return new FormVarList(obj.GetFormFields(), false); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
  }

  /// <summary>
  /// This property includes the email address of the HTTP agent (optional).
  ///
  /// </summary>
  /// <remarks>
  /// This optional property is the email address of the HTTP agent.
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("This property includes the email address of the HTTP agent (optional)."), DefaultValue(""), BrowsableAttribute(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public String From {
    get { try { return obj.GetFrom(); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
    set { try { obj.SetFrom(value); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
  }

  /// <summary>
  /// The current status of the component.
  ///
  /// </summary>
  /// <remarks>
  /// This property shows the current status of the component.
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("The current status of the component."), DefaultValue(true), ReadOnlyAttribute(true), BrowsableAttribute(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public Boolean Idle {
    get { try { return obj.IsIdle(); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
  }

  /// <summary>
  /// This property includes the path to a local file for downloading. If the file exists, it is overwritten.
  ///
  /// </summary>
  /// <remarks>
  /// If this property is set , all data transferred is also written to the file. The path is a fully qualified path;
  /// that is, it includes the drive and folder in the form c:\foldername\resource.txt.
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("This property includes the path to a local file for downloading. If the file exists, it is overwritten."), DefaultValue(""), BrowsableAttribute(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public String LocalFile {
    get { try { return obj.GetLocalFile(); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
    set { try { obj.SetLocalFile(value); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
  }

  /// <summary>
  /// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
  ///
  /// </summary>
  /// <remarks>
  /// This property can be used to control which interface the component will send data
  /// through. It can contain either an IPv4 or IPv6 address.
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("The name of the local host or user-assigned IP interface through which connections are initiated or accepted."), DefaultValue(""), BrowsableAttribute(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public String LocalHost {
    get { try { return obj.GetLocalHost(); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
    set { try { obj.SetLocalHost(value); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
  }

  /// <summary>
  /// Other headers as determined by the user (optional).
  ///
  /// </summary>
  /// <remarks>
  /// This optional property is a list of CRLF separated header lines ("Header: Value"). These are added to all requests.
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("Other headers as determined by the user (optional)."), DefaultValue(""), BrowsableAttribute(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public String OtherHeaders {
    get { try { return obj.GetOtherHeaders(); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
    set { try { obj.SetOtherHeaders(value); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
  }

  /// <summary>
  /// This property includes a collection of headers returned from the last request.
  ///
  /// </summary>
  /// <remarks>
  /// This property holds a collection of headers returned from the last request. See the Header type for more information
  /// about the properties that may be accessed.
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("This property includes a collection of headers returned from the last request."), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), BrowsableAttribute(false)]
  public HeaderList ParsedHeaders {
    // Each get returns a new wrapper around the native header list. The second argument differs
    // from the one used for Cookies, FileVars and FormVars.
    get { try { return new HeaderList(obj.GetRequestHeaders(), true); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
  }

  /// <summary>
  /// This property includes a password if authentication is to be used.
  ///
  /// </summary>
  /// <remarks>
  /// This property contains a valid password that must be provided to an HTTP Server for authentication.
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("This property includes a password if authentication is to be used."), DefaultValue(""), BrowsableAttribute(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public String Password {
    get { try { return obj.GetPassword(); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
    set { try { obj.SetPassword(value); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
  }

  /// <summary>
  /// A set of properties related to proxy access.
  ///
  /// </summary>
  /// <remarks>
  /// The following properties are available to configure a proxy.
  /// <ul>
  /// <li>Proxy.ProxyType - type of proxy to connect through, if any.</li>
  /// <li>Proxy.ProxyServer - name/address of proxy to connect through (no default).</li>
  /// <li>Proxy.ProxyPort - number of proxy on remote host (default 80 for http).</li>
  /// <li>Proxy.ProxyAuthentication - proxy authentication scheme to use if any (default no authentication).</li>
  /// <li>Proxy.User - user ID to use when authenticating to proxy (if any).</li>
  /// <li>Proxy.Password - password to use when authenticating to proxy (if any).</li>
  ///
  /// </ul>
  /// If ProxyType is set to ptCustom, then Proxy.ProxyServer and Proxy.ProxyPort are ignored.
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("A set of properties related to proxy access."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), BrowsableAttribute(true)]
  public Proxy Proxy {
    get {
      try {
        ProxyConfiguration e = obj.GetProxySettings(); return (e == null) ? null : new Proxy(e);
      } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); }
    }
    set {
      try {
        obj.SetProxySettings((value == null) ? null : value.Unwrap());
      } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); }
    }
  }

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeProxy() {
    // The designer writes Proxy only when the getter returns non-null.
    return Proxy == null ? false : true;
  }

  /// <summary>
  /// This property includes the referer URL/document (optional).
  ///
  /// </summary>
  /// <remarks>
  /// This property is the URL/document that links to the current request.
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("This property includes the referer URL/document (optional)."), DefaultValue(""), BrowsableAttribute(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public String Referer {
    get { try { return obj.GetReferer(); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
    set { try { obj.SetReferer(value); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
  }

  /// <summary>
  /// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
  ///
  /// </summary>
  /// <remarks>
  /// Setting the SSLAcceptServerCert property instructs the component to accept the server certificate that matches
  /// the supplied certificate, allowing the connection to continue. If the server certificate does not match the
  /// supplied certificate, a fatal alert is sent to the server and an AuthenticationFailedException is raised.
  /// To unconditionally accept the server certificate, use a Certificate object which was created with the following call:
  /// Certificate serverCertificate = new Certificate(Certificate.cstAll, "*", "", "");
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), BrowsableAttribute(true), EditorAttribute("nsoftware.BribeNex.CertificateUITypeEditor, nsoftware.BribeNex.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public Certificate SSLAcceptServerCert {
    get {
      try {
        // The certificate wrapper is rebuilt on every get, and a null native value returns null.
        Certificate2 e = obj.GetAcceptServerCert(); return (e == null) ? null : new Certificate(e);
      } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); }
    }
    set {
      try {
        obj.SetAcceptServerCert((value == null) ? null : value.Unwrap());
      } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); }
    }
  }

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLAcceptServerCert() {
    // The designer writes SSLAcceptServerCert only when one is set.
    return SSLAcceptServerCert == null ? false : true;
  }

  /// <summary>
  /// The certificate to be used during Secure Sockets Layer (SSL) negotiation.
  ///
  /// </summary>
  /// <remarks>
  /// This property includes the certificate used when negotiating a Secure Sockets Layer (SSL) connection. Requests
  /// requiring a client certificate may be made during high security connections, and during the negotiation process the
  /// component will automatically provide this certificate. If this certificate is not assigned any information, a default
  /// blank certificate is supplied automatically.
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("The certificate to be used during Secure Sockets Layer (SSL) negotiation."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), BrowsableAttribute(true), EditorAttribute("nsoftware.BribeNex.CertificateUITypeEditor, nsoftware.BribeNex.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public Certificate SSLCert {
    get {
      try {
        Certificate2 e = obj.GetSslCert(); return (e == null) ? null : new Certificate(e);
      } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); }
    }
    set {
      try {
        obj.SetSslCert((value == null) ? null : value.Unwrap());
      } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); }
    }
  }

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLCert() {
    // The designer writes SSLCert only when one is set.
    return SSLCert == null ? false : true;
  }

  /// <summary>
  /// The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.
  ///
  /// </summary>
  /// <remarks>
  /// This property specifies whether the component will use its own internal SSL/TLS implementation (sslpAppInternal),
  /// or the system implementation (sslpSystem) where available (Windows only). On all other platforms the system implementation
  /// is unavailable and the component will always use its own.
  ///
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use."), DefaultValue(WebUploadSSLProviders.sslpAutomatic), BrowsableAttribute(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public WebUploadSSLProviders SSLProvider {
    get { try { return (WebUploadSSLProviders) obj.GetSslProvider(); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
    set { try { obj.SetSslProvider((int) value); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
  }

  /// <summary>
  /// The server certificate for the last established connection.
  ///
  /// </summary>
  /// <remarks>
  /// This read-only property includes the server certificate received in the most recent connection.
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("The server certificate for the last established connection."), ReadOnlyAttribute(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), BrowsableAttribute(true)]
  public Certificate SSLServerCert {
    get {
      try {
        Certificate2 e = obj.GetServerCert(); return (e == null) ? null : new Certificate(e);
      } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); }
    }
  }

  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLServerCert() {
    // This is read-only and reflects the last connection, so it is never written by the designer.
    return false;
  }

  /// <summary>
  /// This property is the first line of the last server response.
  ///
  /// </summary>
  /// <remarks>
  /// This property is the first line of the last server response. It describes the status of the request plainly. The Status
  /// Code from the first line is available in the StatusCode property.
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("This property is the first line of the last server response."), DefaultValue(""), ReadOnlyAttribute(true), BrowsableAttribute(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public String StatusLine {
    get { try { return obj.GetStatusLine(); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
  }

  /// <summary>
  /// The timeout for the component.
  ///
  /// </summary>
  /// <remarks>
  /// This property sets the amount of time in seconds that the component will wait before giving up.
  /// Setting it to 0 will cause the component to block until a condition becomes true.
  /// Setting it to -1 will cause the component to not block at all.
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("The timeout for the component."), DefaultValue(60), BrowsableAttribute(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public Int32 Timeout {
    get { try { return obj.GetTimeout(); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
    // The value is passed through unchecked. 0 and -1 have the meanings described above, and any
    // other value is seconds.
    set { try { obj.SetTimeout(value); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
  }

  /// <summary>
  /// This property includes the contents of the last response from the server.
  ///
  /// </summary>
  /// <remarks>
  /// This property contains the contents of the last response from the server.
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("This property includes the contents of the last response from the server."), ReadOnlyAttribute(true), BrowsableAttribute(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public Byte[] TransferredDataB {
    // These are the raw response bytes, with no charset decoding.
    get { try { return obj.GetResponseBody(); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
  }

  /// <summary>
  /// This property includes the contents of the last response from the server.
  ///
  /// </summary>
  /// <remarks>
  /// This property contains the contents of the last response from the server.
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("This property includes the contents of the last response from the server."), DefaultValue(""), BrowsableAttribute(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public String TransferredData {
    // The body is decoded with the charset current at read time. Changing the charset after a
    // transfer changes the text returned here, while TransferredDataB stays the same bytes.
    get { try { return EncodingHelper.ToText(obj.GetResponseBody(),obj.GetCharset()); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
  }

  /// <summary>
  /// This property specifies the maximum amount of data to be transferred.
  ///
  /// </summary>
  /// <remarks>
  /// This property sets a limit on the amount of data to be transferred in any one get request. If a URL document is larger
  /// than this limit, the transfer terminates as soon as this limit is reached.
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("This property specifies the maximum amount of data to be transferred."), DefaultValue(0L), BrowsableAttribute(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public Int64 TransferredDataLimit {
    get { try { return obj.GetTransferredDataLimit(); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
    // The constructor sets 0, matching DefaultValue(0L).
    set { try { obj.SetTransferredDataLimit(value); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
  }

  /// <summary>
  /// The full set of headers as received from the server.
  ///
  /// </summary>
  /// <remarks>
  /// This property contains the full set of headers as received from the server.
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("The full set of headers as received from the server."), DefaultValue(""), ReadOnlyAttribute(true), BrowsableAttribute(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public String TransferredHeaders {
    get { try { return obj.GetTransferredHeaders(); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
  }

  /// <summary>
  /// This property specifies the URL to post information to.
  ///
  /// </summary>
  /// <remarks>
  /// This property is a string containing the URL document to be uploaded to the server. The URL should have the following
  /// format:
  /// <p align="center">[HTTP|HTTPS]://[user:password@]host[:port]/[path]</p>
  /// This is a standard HTTP URL.
  ///
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("This property specifies the URL to post information to."), DefaultValue(""), BrowsableAttribute(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public String URL {
    get { try { return obj.GetUrl(); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
    set { try { obj.SetUrl(value); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
  }

  /// <summary>
  /// This property includes a user name if authentication is to be used.
  ///
  /// </summary>
  /// <remarks>
  /// This property specifies a valid user name that can be authenticated by an HTTP Server.
  /// </remarks>
  [CategoryAttribute("WebUpload"), DescriptionAttribute("This property includes a user name if authentication is to be used."), DefaultValue(""), BrowsableAttribute(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public String User {
    get { try { return obj.GetUsername(); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
    set { try { obj.SetUsername(value); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); } }
  }

  /// <summary>
  /// Adds a cookie to the cookie list.
  ///
  /// </summary>
  /// <remarks>
  /// Shortcut for Cookies.Add
  /// </remarks>
  public void AddCookie(string cookieName, string cookieValue) {
    // Every public method runs RTKCheck before touching the native object, so an invalid runtime
    // key fails here before any request state changes.
    RTKCheck();
    try { obj.AddCookie(cookieName, cookieValue); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); }
  }

  /// <summary>
  /// Adds a file variable to the file variable list.
  ///
  /// </summary>
  /// <remarks>
  /// Shortcut for FileVars.Add
  /// </remarks>
  public void AddFileVar(string fileVar, string fileName) {
    RTKCheck();
    try { obj.AddFileVariable(fileVar, fileName); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); }
  }

  /// <summary>
  /// Adds a form variable to the variable list.
  ///
  /// </summary>
  /// <remarks>
  /// Shortcut for FormVars.Add
  /// </remarks>
  public void AddFormVar(string varName, string varValue) {
    RTKCheck();
    try { obj.AddFormField(varName, varValue); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); }
  }

  /// <summary>
  /// Set or retrieve a configuration setting.
  ///
  /// </summary>
  /// <remarks>
  /// Config is a generalized method provided to set and retrieve configuration file settings.
  /// The configuration strings in BribeNex have reasonable defaults so it is not necessary to set them unless you want to
  /// change the behavior of the component. The syntax for getting the configuration information is:
  /// Component.Config("SETTING_NAME") where SETTING_NAME should be replaced with the name of the configuration setting
  /// you wish to read. The syntax for setting configuration information is:
  /// Component.Config("SETTING_NAME=VALUE") where SETTING_NAME is replaced with the name of the configuration setting
  /// you wish to set and VALUE is replaced with the value you'd like the setting to be set to.
  /// </remarks>
  public string Config(string configurationString) {
    // The special keys are compared exactly and case-sensitively, before RTKCheck. They answer
    // without a runtime license check, while "nodeid" falls through to obj.Config.
    if (configurationString == "NodeID") {
      return NodeIdProvider.GetNodeId();
    }
    if (configurationString == "BuildInfo") {
      return "26.0.9785";
    }
    if (configurationString == "MajorVersion") {
      return "26";
    }
    if (configurationString == "LicenseInfo") {
      return LicenseHelper.GetLicenseInfo(51, typeof(WebUpload), rtk, "");
    }
    // Handled here and returned without RTKCheck or obj.Config. For example,
    // "SetEditionAndPlat=abc" passes "abc", the text after the 18-character prefix.
    if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
      LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
      return "";
    }
    // Matches after trimming and without regard to case, but only when an '=' appears after the
    // first character. " usefipscompliantapi=true" enables FIPS, while a bare
    // "UseFIPSCompliantAPI" read does not. The string still goes on to obj.Config.
    if ((configurationString != null) && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && (configurationString.IndexOf('=') > 0))
    {
      LicenseHelper.EnableFips(rtk);
    }
    // Every other setting requires the license check before it reaches the native object.
    RTKCheck();
    try { return obj.Config(configurationString); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); }
  }

  /// <summary>
  /// Processes events from the internal message queue.
  ///
  /// </summary>
  /// <remarks>
  /// DoEvents will process events from the event queue until no
  /// more messages are left. DoEvents is normally used when the application is in a loop
  /// and is not otherwise processing events.
  /// </remarks>
  public void DoEvents() {
    RTKCheck();
    // This must be called from the thread running the application's loop for queued events to be
    // delivered there.
    try { obj.DoEvents(); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); }
  }

  /// <summary>
  /// Interrupt an upload.
  ///
  /// </summary>
  /// <remarks>
  /// This method stops the current upload, and leaves the component able to start a new one.
  /// </remarks>
  public void Interrupt() {
    RTKCheck();
    // This cancels through the native object, and like every other call it passes the license
    // check first.
    try { obj.CancelRequest(); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); }
  }

  /// <summary>
  /// Resets the state of the component.
  ///
  /// </summary>
  /// <remarks>
  /// Reset will cause the component to silently reset any current action that is in progress, close any connections, and
  /// reset all properties to their default values.
  /// </remarks>
  public void Reset() {
    RTKCheck();
    try { obj.Reset(); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); }
  }

  /// <summary>
  /// Makes a request to the server.
  ///
  /// </summary>
  /// <remarks>
  /// Upload makes a request to the server with the specified URL. The POST method is used to transmit the data. This is typically
  /// used to upload files, but may be used for many different reasons.
  ///
  /// File uploads may be set using the FileVars or the FormVars properties.
  ///
  /// </remarks>
  public void Upload() {
    RTKCheck();
    // This sends to whatever the URL property holds at call time.
    try { obj.SendRequest(); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); }
  }

  /// <summary>
  /// Makes a request to the server.
  ///
  /// </summary>
  /// <remarks>
  /// UploadTo makes a request to the server with the specified URL. The POST method is used to transmit the data. This is typically
  /// used to upload files, but may be used for many different reasons.
  ///
  /// File uploads may be set using the FileVars or the FormVars properties.
  ///
  /// </remarks>
  public void UploadTo(string URL) {
    RTKCheck();
    // The URL argument goes straight to SendRequestToUrl. Unlike Upload, which sends to the URL
    // property, the target is chosen per call.
    try { obj.SendRequestToUrl(URL); } catch (NativeException e) { throw new BribeNexException(e, "WebUpload"); }
  }

}
}
