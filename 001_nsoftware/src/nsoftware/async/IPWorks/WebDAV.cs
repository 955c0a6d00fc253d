#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Threading.Tasks;
using TlsHandshake;
using WebDavResource = TlsHandshake.AsyncWebDavEngine;
using HTTPCookieList = nsoftware.IPWorks.HTTPCookieList;
using XMLNamespaceList = nsoftware.IPWorks.XMLNamespaceList;
using DAVPropertyList = nsoftware.IPWorks.DAVPropertyList;
using DAVResourceList = nsoftware.IPWorks.DAVResourceList;
using Proxy = nsoftware.IPWorks.Proxy;
using ProxySettings = CertificateTools.ProxyConfiguration;
using Common;

namespace nsoftware.@async.IPWorks {
  /// <summary>
  /// Async wrapper around obj. Properties forward to obj and rethrow MailException as
  /// IPWorksException tagged "WebDAV". Operations wait on objLock before using obj, and events
  /// reach handlers through the Fire methods below.
  /// </summary>
  [DefaultEvent("OnTransfer")]
  [LicenseProvider(typeof(WebDAVExtraValues))]
  public class WebDAV : System.ComponentModel.Component, IWebDavEvents, ISslEvents {

    #region Registration and Initialization
    private static readonly object licenseManagerLock = new object();
    private static object httpCtx = null;
    private static object GetHttpContext() {
      try {
        return httpCtx != null ? httpCtx : GetHttpContextBase();
      } catch {
        return null;
      }
    }
    private static object GetHttpContextBase() { return null; }
 private WebDavResource obj;  EventCallRunner syncObj;
    private bool disposed;
    private string rtk;
    private bool rtk_pass;
    private License lob;
    private System.Threading.SynchronizationContext invoker;
    /// <summary>
    /// Created with the instance and handed to syncObj in the constructor. The same lock guards the
    /// operations and counts active event handlers.
    /// </summary>
    private readonly AsyncReentrantLock objLock = new AsyncReentrantLock();
    /// <summary>
    /// Walks the InnerException chain and rethrows the first TaskCanceledException it finds, so a
    /// cancelled call surfaces as cancellation and not as IPWorksException. When none is found it
    /// returns normally and the caller wraps the error. Only TaskCanceledException matches; any
    /// other OperationCanceledException in the chain stays wrapped.
    /// </summary>
    void CheckCancelException(Exception e) {
      while (e != null) {
        if (e is System.Threading.Tasks.TaskCanceledException) {
          // throw e rethrows the inner exception object itself, so its stack trace restarts here.
          throw e;
        }
        e = e.InnerException;
      }
    }
 
    public WebDAV() : this(null, null) {}
    public WebDAV(string rtk) : this(null, rtk) { }
    public WebDAV(IContainer container) : this(container, null) { }

    /// <summary>
    /// The component is added to the container first, so the container disposes it even if a later
    /// step throws. Defaults are written before the license check, so the check runs on a fully
    /// set-up instance.
    /// </summary>
    public WebDAV(IContainer container, string rtk) {
      if (container != null) {
        container.Add(this);
      }
 
      // A MailException while building obj or writing the defaults is swallowed, so the
      // constructor still completes. obj may then be null or only partly configured. Methods that
      // find obj null throw ObjectDisposedException.
      try {
	      // syncObj and obj refer to each other. syncObj is built first on objLock, obj receives
	      // it, and only after that can syncObj.Context point back at obj.
	      syncObj = new EventCallRunner(objLock);	
	      obj = new WebDavResource(this, syncObj);
	      syncObj.Context = obj;
	      // The build string is also hard-coded in About and in Config("BuildInfo"). Changing one
	      // copy does not update the others.
	      obj.SetProductName("IPWorks");
        obj.SetBuildNumber("9785");
      
      // Each default here should equal the DefaultValue attribute on the matching property, for
      // example Timeout 60 and LockType "write". The designer leaves out a property whose value
      // equals its DefaultValue. A mismatch would make a reloaded form keep the value set here
      // instead of the one shown in the grid.
      obj.SetContentEncoding("");
      obj.SetAuthorization("");
      obj.SetAuthScheme(0);
      obj.SetDepth(0);
      obj.SetRedirectMode(0);
      obj.SetRequestBody("");
      obj.SetLockOwner("");
      obj.SetLockScope("");
      obj.SetLockTimeout(0);
      obj.SetLockToken("");
      obj.SetLockType("write");
      obj.SetPassword("");
      obj.SetSslProvider(0);
      obj.SetTimeout(60);
      obj.SetUsername("");
} catch (MailException) {}
      // License checks run in a fixed order. A pre-licensed install wins, then a key passed to the
      // constructor, then LicenseManager validation.
      if (LicenseChecker.IsLicensed()) {
        rtk_pass = true;
      } else if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
      } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
          lock (typeof(LicenseManager)) {
            LicenseContext oldContext = LicenseManager.CurrentContext;
            try {
              LicenseManager.CurrentContext = new RuntimeLicenseContext();
              LicenseManager.LockContext(licenseManagerLock);
              LicenseManager.Validate(typeof(WebDAV), this);
            } catch (System.Exception) {
              // absorb possible exception in LicenseManager so that the component constructor does not fail.
            } finally {
              LicenseManager.UnlockContext(licenseManagerLock);
              LicenseManager.CurrentContext = oldContext;
            }
          }
      } else {
        // The license object is kept so that MyDispose can release it.
        this.lob = LicenseManager.Validate(typeof(WebDAV), this);
      }
    }

    [ParenthesizePropertyName(true)]
    [Editor("nsoftware.async.IPWorks.AboutWebDAVTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("IPWorks 2026 - www.nsoftware.com")]
    public string About {
      get { return "IPWorks 2026 [Build 9785]"; }
      // The setter discards the value. Designer code and the property grid can assign About
      // without error, and the getter always returns the same text.
      set { }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DefaultValue("")]
    [Category("WebDAV")]
    public string RuntimeLicense {
      get {
        // A non-empty key, whether from the constructor or the setter, is returned as it is and
        // never derived again.
        if (rtk != null && rtk.Length > 0) return rtk;
        // Otherwise a key is derived and cached in rtk. Failures are ignored, and the getter
        // returns "" rather than null or an exception.
        try {
          int openmode = 0;
          rtk = LicenseHelper.GetRuntimeKey(61, typeof(WebDAV), ref openmode);
        } catch (System.Exception) { }
        return rtk == null ? "" : rtk;
      }
      // null and "" leave the key unchanged. "-" is stored and then cleared to null, so the next
      // get derives a key again. Setting a key does not reset rtk_pass, so after a check has
      // passed, a newly set key is not checked.
      set {
        if (value != null && value.Length > 0)
          rtk = value;
        if (value == "-")
          rtk = null;
      }
    }

    /// <summary>
    /// Checks the key at most once per instance. rtk_pass is set only after CheckRuntimeKey
    /// returns, so a check that throws leaves it false, and the next call checks again.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass) {
        LicenseHelper.CheckRuntimeKey(61, typeof(WebDAV), rtk);
        rtk_pass = true;
      }
    }

    /// <summary>
    /// lob is nulled after disposal, so a second Dispose does not release it twice. obj is disposed
    /// but stays assigned, so calls after Dispose are stopped by the disposed flag, not by the null
    /// check on obj.
    /// </summary>
    void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
    }

    /// <summary>
    /// base.Dispose runs in finally, so the component leaves its container even if releasing the
    /// license or obj throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
  	    if(!disposed) {
	        disposed = true;
  	      }
        } 
      finally { base.Dispose(disposing); }
    }
    #endregion

    #region Events

    /// <summary>
    /// Handlers return a Task and are awaited one at a time, in subscription order. A slow handler
    /// delays both the handlers after it and whatever raised the event.
    /// </summary>
    public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);

    /// <summary>
    /// <br>Fired immediately after a connection completes (or fails).</br>
    /// <pre>public event OnConnected(object sender, WebDAVConnectedEventArgs e);</pre>
    /// <p>This event is fired immediately after a connection completes or attempt fails. When a connection attempt fails, the <i>StatusCode</i> parameter contains the specific error code that is returned by the system.</p>
    /// </summary>
    [Description("Fired immediately after a connection completes (or fails).")]
    public event WebDAV.AsyncEventHandler<WebDAVConnectedEventArgs> OnConnected;
    /// <summary>
    /// Fires the OnConnected event.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireConnected(int statusCode, string description, System.Threading.CancellationToken cancellationToken) {
      // When no handler is attached, no args object is built and nothing else happens.
      if (OnConnected != null) {
        // The args carry the caller's token. Handlers can watch it, and it is checked again before
        // each handler starts.
        WebDAVConnectedEventArgs e = new WebDAVConnectedEventArgs(cancellationToken);
        // Charset is copied onto every args object, so text members decode with the charset in
        // force when the event fired.
        e.Charset = obj.GetCharset();
        e._StatusCode = statusCode;
        e._Description = description;

        // The active count tells objLock that handlers are running. It is decremented in finally,
        // so a throwing handler cannot leave it raised.
        objLock.IncrementActive();
        try {
          // GetInvocationList takes a snapshot. Handlers added or removed during the loop take
          // effect from the next event.
          foreach (var handler in OnConnected.GetInvocationList()) {
            // A cancelled token stops the loop before the next handler. The catch then treats it
            // like any handler failure.
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => ((WebDAV.AsyncEventHandler<WebDAVConnectedEventArgs>)handler)(this, e));
          }
        }
        catch (Exception exc) {
          // Any failure, cancellation included, ends the loop, and the remaining handlers are
          // skipped. The exception is wrapped with code -1, shown to OnError, and then handed to
          // obj through SetEventError instead of being thrown from here.
          MailException ex = new MailException(exc, -1, "An unhandled error occurred in the Connected event handler: " + exc.Message);
          // OnError handlers see the failure before it is stored on obj.
          await ReportEventError(ex, cancellationToken);
          obj.SetEventError(ex);
        } finally {
          objLock.DecrementActive();
        }
      }
    }
    
    /// <summary>
    /// <br>Fired to indicate changes in the connection state.</br>
    /// <pre>public event OnConnectionStatus(object sender, WebDAVConnectionStatusEventArgs e);</pre>
    /// <p>This event is fired after the connection has completed, and whenever the connection status changes.</p>
    /// </summary>
    [Description("Fired to indicate changes in the connection state.")]
    public event WebDAV.AsyncEventHandler<WebDAVConnectionStatusEventArgs> OnConnectionStatus;
    /// <summary>
    /// Fires the OnConnectionStatus event.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireConnectionStatus(string connectionEvent, int statusCode, string description, System.Threading.CancellationToken cancellationToken) {
      // Same dispatch rules as FireConnected: handlers are awaited in order, the token is checked
      // before each one, and failures go to OnError and SetEventError instead of being thrown.
      if (OnConnectionStatus != null) {
        WebDAVConnectionStatusEventArgs e = new WebDAVConnectionStatusEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._ConnectionEvent = connectionEvent;
        e._StatusCode = statusCode;
        e._Description = description;

        objLock.IncrementActive();
        try {
          foreach (var handler in OnConnectionStatus.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => ((WebDAV.AsyncEventHandler<WebDAVConnectionStatusEventArgs>)handler)(this, e));
          }
        }
        catch (Exception exc) {
          MailException ex = new MailException(exc, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + exc.Message);
          await ReportEventError(ex, cancellationToken);
          obj.SetEventError(ex);
        } finally {
          objLock.DecrementActive();
        }
      }
    }
    
    /// <summary>
    /// <br>This event fires for each entry returned in a directory listing.</br>
    /// <pre>public event OnDirList(object sender, WebDAVDirListEventArgs e);</pre>
    /// <p>This event fires in response to the <see cref="WebDAV.ListDirectory(string)">ListDirectory</see> method.</p>
    /// </summary>
    [Description("This event fires for each entry returned in a directory listing.")]
    public event WebDAV.AsyncEventHandler<WebDAVDirListEventArgs> OnDirList;
    /// <summary>
    /// Fires the OnDirList event.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireDirList(string resourceURI, string displayName, string contentLanguage, long contentLength, string contentType, string lastModified, System.Threading.CancellationToken cancellationToken) {
      // Each handler is awaited before this returns. A slow handler holds up delivery of every
      // entry that follows.
      if (OnDirList != null) {
        WebDAVDirListEventArgs e = new WebDAVDirListEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._ResourceURI = resourceURI;
        e._DisplayName = displayName;
        e._ContentLanguage = contentLanguage;
        // contentLength is a long, so a size above int.MaxValue (2,147,483,647 bytes) reaches
        // handlers unchanged.
        e._ContentLength = contentLength;
        e._ContentType = contentType;
        e._LastModified = lastModified;

        objLock.IncrementActive();
        try {
          foreach (var handler in OnDirList.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => ((WebDAV.AsyncEventHandler<WebDAVDirListEventArgs>)handler)(this, e));
          }
        }
        catch (Exception exc) {
          MailException ex = new MailException(exc, -1, "An unhandled error occurred in the DirList event handler: " + exc.Message);
          await ReportEventError(ex, cancellationToken);
          obj.SetEventError(ex);
        } finally {
          objLock.DecrementActive();
        }
      }
    }
    
    /// <summary>
    /// <br>Fired when a connection is closed.</br>
    /// <pre>public event OnDisconnected(object sender, WebDAVDisconnectedEventArgs e);</pre>
    /// <p>This event fires when a connection is closed. If the connection is being closed due to an error, <i>StatusCode</i> and <i>Description</i> will contain information about the error.</p>
    /// </summary>
    [Description("Fired when a connection is closed.")]
    public event WebDAV.AsyncEventHandler<WebDAVDisconnectedEventArgs> OnDisconnected;
    /// <summary>
    /// Fires the OnDisconnected event.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireDisconnected(int statusCode, string description, System.Threading.CancellationToken cancellationToken) {
      if (OnDisconnected != null) {
        WebDAVDisconnectedEventArgs e = new WebDAVDisconnectedEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._StatusCode = statusCode;
        e._Description = description;

        objLock.IncrementActive();
        try {
          foreach (var handler in OnDisconnected.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => ((WebDAV.AsyncEventHandler<WebDAVDisconnectedEventArgs>)handler)(this, e));
          }
        }
        catch (Exception exc) {
          MailException ex = new MailException(exc, -1, "An unhandled error occurred in the Disconnected event handler: " + exc.Message);
          await ReportEventError(ex, cancellationToken);
          obj.SetEventError(ex);
        } finally {
          objLock.DecrementActive();
        }
      }
    }
    
    /// <summary>
    /// <br>This event is fired when a document finishes transferring.</br>
    /// <pre>public event OnEndTransfer(object sender, WebDAVEndTransferEventArgs e);</pre>
    /// <p>The event is fired when a document is completely transferred/delivered.</p>
    /// </summary>
    [Description("This event is fired when a document finishes transferring.")]
    public event WebDAV.AsyncEventHandler<WebDAVEndTransferEventArgs> OnEndTransfer;
    /// <summary>
    /// Fires the OnEndTransfer event.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireEndTransfer(int direction, System.Threading.CancellationToken cancellationToken) {
      // direction is passed on as the raw int received, with no mapping here.
      if (OnEndTransfer != null) {
        WebDAVEndTransferEventArgs e = new WebDAVEndTransferEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._Direction = direction;

        objLock.IncrementActive();
        try {
          foreach (var handler in OnEndTransfer.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => ((WebDAV.AsyncEventHandler<WebDAVEndTransferEventArgs>)handler)(this, e));
          }
        }
        catch (Exception exc) {
          MailException ex = new MailException(exc, -1, "An unhandled error occurred in the EndTransfer event handler: " + exc.Message);
          await ReportEventError(ex, cancellationToken);
          obj.SetEventError(ex);
        } finally {
          objLock.DecrementActive();
        }
      }
    }
    
    /// <summary>
    /// <br>Fired when information is available about errors during data delivery.</br>
    /// <pre>public event OnError(object sender, WebDAVErrorEventArgs e);</pre>
    /// <p>The event is fired when an exception occurs while processing requests.</p>
    /// </summary>
    [Description("Fired when information is available about errors during data delivery.")]
    public event WebDAV.AsyncEventHandler<WebDAVErrorEventArgs> OnError;
    /// <summary>
    /// Fires the OnError event.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireError(int errorCode, string description, System.Threading.CancellationToken cancellationToken) {
      // A failing OnError handler is not passed to ReportEventError, because that would call the
      // OnError handlers again for their own failure. The failure is only stored with
      // SetEventError.
      if (OnError != null) {
        WebDAVErrorEventArgs e = new WebDAVErrorEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._ErrorCode = errorCode;
        e._Description = description;

        objLock.IncrementActive();
        try {
          foreach (var handler in OnError.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => ((WebDAV.AsyncEventHandler<WebDAVErrorEventArgs>)handler)(this, e));
          }

        }
        catch (Exception exc) {
          MailException ex = new MailException(exc, -1, "An unhandled error occurred in the Error event handler: " + exc.Message);
          obj.SetEventError(ex);
        } finally {
          objLock.DecrementActive();
        }
      }
    }
    
    /// <summary>
    /// <br>Fired every time a header line comes in.</br>
    /// <pre>public event OnHeader(object sender, WebDAVHeaderEventArgs e);</pre>
    /// <p>The class fires the Header event when a header is received from the server.</p>
    /// </summary>
    [Description("Fired every time a header line comes in.")]
    public event WebDAV.AsyncEventHandler<WebDAVHeaderEventArgs> OnHeader;
    /// <summary>
    /// Fires the OnHeader event.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireHeader(string field, string value, System.Threading.CancellationToken cancellationToken) {
      if (OnHeader != null) {
        WebDAVHeaderEventArgs e = new WebDAVHeaderEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._Field = field;
        e._Value = value;

        objLock.IncrementActive();
        try {
          foreach (var handler in OnHeader.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => ((WebDAV.AsyncEventHandler<WebDAVHeaderEventArgs>)handler)(this, e));
          }
        }
        catch (Exception exc) {
          MailException ex = new MailException(exc, -1, "An unhandled error occurred in the Header event handler: " + exc.Message);
          await ReportEventError(ex, cancellationToken);
          obj.SetEventError(ex);
        } finally {
          objLock.DecrementActive();
        }
      }
    }
    
    /// <summary>
    /// <br>Fired once for each log message.</br>
    /// <pre>public event OnLog(object sender, WebDAVLogEventArgs e);</pre>
    /// <p>This event fires once for each log message generated by the component.</p>
    /// </summary>
    [Description("Fired once for each log message.")]
    public event WebDAV.AsyncEventHandler<WebDAVLogEventArgs> OnLog;
    /// <summary>
    /// Fires the OnLog event.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireLog(int logLevel, string message, string logType, System.Threading.CancellationToken cancellationToken) {
      if (OnLog != null) {
        WebDAVLogEventArgs e = new WebDAVLogEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._LogLevel = logLevel;
        e._Message = message;
        e._LogType = logType;

        objLock.IncrementActive();
        try {
          foreach (var handler in OnLog.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => ((WebDAV.AsyncEventHandler<WebDAVLogEventArgs>)handler)(this, e));
          }
        }
        catch (Exception exc) {
          MailException ex = new MailException(exc, -1, "An unhandled error occurred in the Log event handler: " + exc.Message);
          await ReportEventError(ex, cancellationToken);
          obj.SetEventError(ex);
        } finally {
          objLock.DecrementActive();
        }
      }
    }
    
    /// <summary>
    /// <br>Fired when a redirection is received from the server.</br>
    /// <pre>public event OnRedirect(object sender, WebDAVRedirectEventArgs e);</pre>
    /// <p>This event is fired when a redirection is received from the server. The <i>Location</i> parameter indicates the new location of the resource. The <i>Accept</i> parameter determines whether or not the class should follow the redirection.</p>
    /// <p>To automatically accept or deny ALL redirections, rather than through the <b>OnRedirect</b> event, use the <see cref="WebDAV.FollowRedirects">FollowRedirects</see> property.</p>
    /// </summary>
    [Description("Fired when a redirection is received from the server.")]
    public event WebDAV.AsyncEventHandler<WebDAVRedirectEventArgs> OnRedirect;
    /// <summary>
    /// Fires the OnRedirect event.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireRedirect(string location, bool[] accept, System.Threading.CancellationToken cancellationToken) {
      // accept is a one-element in/out slot. accept[0] seeds e.Accept, and after the handlers it
      // receives the final value. It must be non-null with at least one element, or the read below
      // throws before any handler runs. With no OnRedirect handler, the array is never touched and
      // the caller keeps its own value.
      if (OnRedirect != null) {
        WebDAVRedirectEventArgs e = new WebDAVRedirectEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._Location = location;
        // All handlers share one args object, so each one sees the Accept value left by the one
        // before it.
        e._Accept = accept[0];

        objLock.IncrementActive();
        try {
          foreach (var handler in OnRedirect.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => ((WebDAV.AsyncEventHandler<WebDAVRedirectEventArgs>)handler)(this, e));
          }
        }
        catch (Exception exc) {
          MailException ex = new MailException(exc, -1, "An unhandled error occurred in the Redirect event handler: " + exc.Message);
          await ReportEventError(ex, cancellationToken);
          obj.SetEventError(ex);
        } finally {
          objLock.DecrementActive();
        }
        // The write-back comes after the finally. When a handler throws, the value set by the
        // handlers that ran before it still counts, and the skipped handlers change nothing.
        accept[0] = e._Accept;
      }
    }
    
    /// <summary>
    /// <br>This event fires for each entry returned through a property search.</br>
    /// <pre>public event OnResourceProperties(object sender, WebDAVResourcePropertiesEventArgs e);</pre>
    /// <p>This event fires for each resource returned in response to the <see cref="WebDAV.FindProperties(string)">FindProperties</see> and <see cref="WebDAV.FindPropertyNames(string)">FindPropertyNames</see> methods.</p>
    /// <p>The <i>ResourceURI</i> parameter provides the URI of the resource. The <i>ResourceProperties</i> parameter contains the DAV properties of the resource.</p>
    /// </summary>
    [Description("This event fires for each entry returned through a property search.")]
    public event WebDAV.AsyncEventHandler<WebDAVResourcePropertiesEventArgs> OnResourceProperties;
    /// <summary>
    /// Fires the OnResourceProperties event.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireResourceProperties(string resourceURI, string resourceProperties, System.Threading.CancellationToken cancellationToken) {
      // resourceProperties reaches handlers as the single string received. No parsing happens at
      // this level.
      if (OnResourceProperties != null) {
        WebDAVResourcePropertiesEventArgs e = new WebDAVResourcePropertiesEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._ResourceURI = resourceURI;
        e._ResourceProperties = resourceProperties;

        objLock.IncrementActive();
        try {
          foreach (var handler in OnResourceProperties.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => ((WebDAV.AsyncEventHandler<WebDAVResourcePropertiesEventArgs>)handler)(this, e));
          }
        }
        catch (Exception exc) {
          MailException ex = new MailException(exc, -1, "An unhandled error occurred in the ResourceProperties event handler: " + exc.Message);
          await ReportEventError(ex, cancellationToken);
          obj.SetEventError(ex);
        } finally {
          objLock.DecrementActive();
        }
      }
    }
    
    /// <summary>
    /// <br>Fired for every cookie set by the server.</br>
    /// <pre>public event OnSetCookie(object sender, WebDAVSetCookieEventArgs e);</pre>
    /// <p>This event fires when the server sets a cookie.</p>
    /// </summary>
    [Description("Fired for every cookie set by the server.")]
    public event WebDAV.AsyncEventHandler<WebDAVSetCookieEventArgs> OnSetCookie;
    /// <summary>
    /// Fires the OnSetCookie event.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireSetCookie(string name, string value, string expires, string domain, string path, bool secure, System.Threading.CancellationToken cancellationToken) {
      if (OnSetCookie != null) {
        WebDAVSetCookieEventArgs e = new WebDAVSetCookieEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._Name = name;
        e._Value = value;
        e._Expires = expires;
        e._Domain = domain;
        e._Path = path;
        e._Secure = secure;

        objLock.IncrementActive();
        try {
          foreach (var handler in OnSetCookie.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => ((WebDAV.AsyncEventHandler<WebDAVSetCookieEventArgs>)handler)(this, e));
          }
        }
        catch (Exception exc) {
          MailException ex = new MailException(exc, -1, "An unhandled error occurred in the SetCookie event handler: " + exc.Message);
          await ReportEventError(ex, cancellationToken);
          obj.SetEventError(ex);
        } finally {
          objLock.DecrementActive();
        }
      }
    }
    
    /// <summary>
    /// <br>Fired after the server presents its certificate to the client.</br>
    /// <pre>public event OnSSLServerAuthentication(object sender, WebDAVSSLServerAuthenticationEventArgs e);</pre>
    /// <p>This event is fired after the server presents its certificate to the client for inspection. The <i>CertEncoded</i> parameter holds the entire certificate, while the <i>CertIssuer</i> and <i>CertSubject</i> parameters hold the certificate issuer and subject, respectively.</p>
    /// <p>The <i>Status</i> parameter holds the verification status of the certificate, and the <i>Accept</i> parameter determines whether the certificate is accepted.</p>
    /// </summary>
    [Description("Fired after the server presents its certificate to the client.")]
    public event WebDAV.AsyncEventHandler<WebDAVSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;
    /// <summary>
    /// Fires the OnSSLServerAuthentication event.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, System.Threading.CancellationToken cancellationToken) {
      // Same in/out slot as FireRedirect. accept[0] holds the verdict before the handlers, and
      // afterwards it holds whatever value the last handler to run left in Accept. With no handler
      // attached, accept[0] is left exactly as the caller set it.
      if (OnSSLServerAuthentication != null) {
        WebDAVSSLServerAuthenticationEventArgs e = new WebDAVSSLServerAuthenticationEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._CertEncodedB = certEncoded;
        e._CertSubject = certSubject;
        e._CertIssuer = certIssuer;
        e._Status = status;
        e._Accept = accept[0];

        objLock.IncrementActive();
        try {
          foreach (var handler in OnSSLServerAuthentication.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => ((WebDAV.AsyncEventHandler<WebDAVSSLServerAuthenticationEventArgs>)handler)(this, e));
          }
        }
        catch (Exception exc) {
          MailException ex = new MailException(exc, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + exc.Message);
          await ReportEventError(ex, cancellationToken);
          obj.SetEventError(ex);
        } finally {
          objLock.DecrementActive();
        }
        // A handler that throws does not reset the verdict. Whatever it set before throwing is
        // written back.
        accept[0] = e._Accept;
      }
    }
    
    /// <summary>
    /// <br>Fired when secure connection progress messages are available.</br>
    /// <pre>public event OnSSLStatus(object sender, WebDAVSSLStatusEventArgs e);</pre>
    /// <p>This event carries the textual component of the secure connection negotiation handshake. The event is purely informational, and does not need to be handled for a connection to succeed.</p>
    /// </summary>
    [Description("Fired when secure connection progress messages are available.")]
    public event WebDAV.AsyncEventHandler<WebDAVSSLStatusEventArgs> OnSSLStatus;
    /// <summary>
    /// Fires the OnSSLStatus event.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireSSLStatus(string message, System.Threading.CancellationToken cancellationToken) {
      // Informational only. Nothing the handlers set flows back to the caller.
      if (OnSSLStatus != null) {
        WebDAVSSLStatusEventArgs e = new WebDAVSSLStatusEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._Message = message;

        objLock.IncrementActive();
        try {
          foreach (var handler in OnSSLStatus.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => ((WebDAV.AsyncEventHandler<WebDAVSSLStatusEventArgs>)handler)(this, e));
          }
        }
        catch (Exception exc) {
          MailException ex = new MailException(exc, -1, "An unhandled error occurred in the SSLStatus event handler: " + exc.Message);
          await ReportEventError(ex, cancellationToken);
          obj.SetEventError(ex);
        } finally {
          objLock.DecrementActive();
        }
      }
    }
    
    /// <summary>
    /// <br>This event is fired when a document starts transferring (after the headers).</br>
    /// <pre>public event OnStartTransfer(object sender, WebDAVStartTransferEventArgs e);</pre>
    /// <p>This event is fired when the document starts transferring.</p>
    /// </summary>
    [Description("This event is fired when a document starts transferring (after the headers).")]
    public event WebDAV.AsyncEventHandler<WebDAVStartTransferEventArgs> OnStartTransfer;
    /// <summary>
    /// Fires the OnStartTransfer event.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireStartTransfer(int direction, System.Threading.CancellationToken cancellationToken) {
      if (OnStartTransfer != null) {
        WebDAVStartTransferEventArgs e = new WebDAVStartTransferEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._Direction = direction;

        objLock.IncrementActive();
        try {
          foreach (var handler in OnStartTransfer.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => ((WebDAV.AsyncEventHandler<WebDAVStartTransferEventArgs>)handler)(this, e));
          }
        }
        catch (Exception exc) {
          MailException ex = new MailException(exc, -1, "An unhandled error occurred in the StartTransfer event handler: " + exc.Message);
          await ReportEventError(ex, cancellationToken);
          obj.SetEventError(ex);
        } finally {
          objLock.DecrementActive();
        }
      }
    }
    
    /// <summary>
    /// <br>Fired when the HTTP status line is received from the server.</br>
    /// <pre>public event OnStatus(object sender, WebDAVStatusEventArgs e);</pre>
    /// <p>This event is fired when the component receives the first line of the response from the server. This line consists of a <i>StatusCode</i> and a textual description (both of which are documented in the HTTP specification).</p>
    /// </summary>
    [Description("Fired when the HTTP status line is received from the server.")]
    public event WebDAV.AsyncEventHandler<WebDAVStatusEventArgs> OnStatus;
    /// <summary>
    /// Fires the OnStatus event.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireStatus(string HTTPVersion, int statusCode, string description, System.Threading.CancellationToken cancellationToken) {
      if (OnStatus != null) {
        WebDAVStatusEventArgs e = new WebDAVStatusEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._HTTPVersion = HTTPVersion;
        e._StatusCode = statusCode;
        e._Description = description;

        objLock.IncrementActive();
        try {
          foreach (var handler in OnStatus.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => ((WebDAV.AsyncEventHandler<WebDAVStatusEventArgs>)handler)(this, e));
          }
        }
        catch (Exception exc) {
          MailException ex = new MailException(exc, -1, "An unhandled error occurred in the Status event handler: " + exc.Message);
          await ReportEventError(ex, cancellationToken);
          obj.SetEventError(ex);
        } finally {
          objLock.DecrementActive();
        }
      }
    }
    
    /// <summary>
    /// <br>Fired while a document transfers (delivers document).</br>
    /// <pre>public event OnTransfer(object sender, WebDAVTransferEventArgs e);</pre>
    /// <p>This event carries the document as it is transferred.</p>
    /// </summary>
    [Description("Fired while a document transfers (delivers document).")]
    public event WebDAV.AsyncEventHandler<WebDAVTransferEventArgs> OnTransfer;
    /// <summary>
    /// Fires the OnTransfer event.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, System.Threading.CancellationToken cancellationToken) {
      // bytesTransferred is a long, so counts past int.MaxValue are kept, while percentDone stays
      // an int. text carries the data as bytes, and text members of the args decode it with
      // Charset.
      if (OnTransfer != null) {
        WebDAVTransferEventArgs e = new WebDAVTransferEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._Direction = direction;
        e._BytesTransferred = bytesTransferred;
        e._PercentDone = percentDone;
        e._TextB = text;

        objLock.IncrementActive();
        try {
          foreach (var handler in OnTransfer.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => ((WebDAV.AsyncEventHandler<WebDAVTransferEventArgs>)handler)(this, e));
          }
        }
        catch (Exception exc) {
          MailException ex = new MailException(exc, -1, "An unhandled error occurred in the Transfer event handler: " + exc.Message);
          await ReportEventError(ex, cancellationToken);
          obj.SetEventError(ex);
        } finally {
          objLock.DecrementActive();
        }
      }
    }
    #endregion

    #region Error Handling
    /// <summary>
    /// Shows a handler failure to the OnError handlers. It does not check the token between
    /// handlers and drops anything they throw. A failing OnError handler therefore cannot replace
    /// the original failure or keep SetEventError from running.
    /// </summary>
    private async Task ReportEventError(MailException e, System.Threading.CancellationToken cancellationToken) {
      if(OnError != null) {
        var args = new WebDAVErrorEventArgs(cancellationToken);
        args._ErrorCode = e.GetErrorCode();
        args._Description = e.GetErrorMessage();
        try {
          foreach (var handler in OnError.GetInvocationList()) {
            await InvokeHandler(() => ((WebDAV.AsyncEventHandler<WebDAVErrorEventArgs>)handler)(this, args));
          }
        }
        catch (Exception) {}
      }
    }
    #endregion

    #region Properties

    /// <summary>
    /// If set to a valid Control, all event calls are synchronized through it. If InvokeThrough is not set, the events may fire on a background thread.
    /// </summary>
    [DefaultValue(null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [Browsable(true)]
    public System.Threading.SynchronizationContext InvokeThrough {
      get { return invoker; }
      // InvokeHandler reads this once for each handler call, so a change takes effect from the
      // next handler, even in the middle of an event.
      set { invoker = value; }
    }

    /// <summary>
    /// Runs one handler, on the InvokeThrough context when one is set. The field is read once into
    /// a local, so changing InvokeThrough while an event is firing cannot split one handler call
    /// across two contexts.
    /// </summary>
    private async Task InvokeHandler(Func<Task> invoke) {
      var invoker = this.invoker;
      // When the caller is already on the target context, the handler runs inline. Posting would
      // only queue it behind the work the context is doing now.
      if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
        // The source holds the handler's Task, not its result. RunContinuationsAsynchronously
        // keeps the code after the await from running inline inside the Post callback on the
        // context's thread.
        var posted = new System.Threading.Tasks.TaskCompletionSource<Task>(System.Threading.Tasks.TaskCreationOptions.RunContinuationsAsynchronously);
        // invoke() is called inside the posted callback, so the synchronous part of the handler,
        // up to its first await, already runs on the target context.
        invoker.Post(state => {
          try {
            posted.TrySetResult(invoke());
          } catch (Exception e) {
            posted.TrySetException(e);
          }
        }, null);
        // The first await yields the handler's own Task once the context has started it. The
        // second await waits for that Task to finish and rethrows its exception. A single await
        // would return as soon as the handler had been started, and the Fire method would move on
        // while the handler was still running.
        await await posted.Task;
        return;
      }
      // With no context set, the handler runs on whatever thread raised the event.
      await invoke();
    }

    /// <summary>
    /// Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot {
      get {
        return obj.GetSyncRoot();
      }
      set {
        obj.SetSyncRoot(value);
      }
    }

    /// <summary>
    /// This property includes a list of acceptable MIME types for the request.
    /// </summary>
    [Browsable(true)]
    [Category("WebDAV")]
    [Description("This property includes a list of acceptable MIME types for the request.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string Accept {
      get {
        try {
          return obj.GetContentEncoding();
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      set {
        try {
          obj.SetContentEncoding(value);
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
    }
    
    /// <summary>
    /// This property includes the Authorization string to be sent to the server.
    /// </summary>
    [Browsable(true)]
    [Category("WebDAV")]
    [Description("This property includes the Authorization string to be sent to the server.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string Authorization {
      get {
        try {
          return obj.GetAuthorizationHeader();
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      set {
        try {
          obj.SetAuthorization(value);
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
    }
    
    /// <summary>
    /// This property specifies the authentication scheme to use when server authentication is required.
    /// </summary>
    [Browsable(true)]
    [Category("WebDAV")]
    [Description("This property specifies the authentication scheme to use when server authentication is required.")]
    [DefaultValue(WebDAVAuthSchemes.authBasic)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public WebDAVAuthSchemes AuthScheme {
      get {
        try {
          // The int from obj is cast without a range check. A value outside the enum's names comes
          // back as an unnamed enum value, not as an error.
          return (WebDAVAuthSchemes)obj.GetAuthScheme();
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      set {
        try {
          // Any int is forwarded, including values that are not defined in the enum. This layer
          // does no range check.
          obj.SetAuthScheme((int)value);
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
    }
    
    /// <summary>
    /// Whether the component is connected.
    /// </summary>
    [Browsable(false)]
    [Category("WebDAV")]
    [Description("Whether the component is connected.")]
    [DefaultValue(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public bool Connected {
      get {
        try {
          return obj.IsHttp2Available();
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      
    }
    
    /// <summary>
    /// A collection of cookies.
    /// </summary>
    [Browsable(false)]
    [Category("WebDAV")]
    [Description("A collection of cookies.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public HTTPCookieList Cookies {
      get {
        try {
          return (new HTTPCookieList(obj.GetCookies(), false));
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      
    }
    
    /// <summary>
    /// This property specifies the depth associated with the current operation.
    /// </summary>
    [Browsable(true)]
    [Category("WebDAV")]
    [Description("This property specifies the depth associated with the current operation.")]
    [DefaultValue(WebDAVDepths.dpUnspecified)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public WebDAVDepths Depth {
      get {
        try {
          return (WebDAVDepths)obj.GetDepth();
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      set {
        try {
          obj.SetDepth((int)value);
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
    }

    /// <summary>
    /// A set of properties related to firewall access.
    /// </summary>
    [Browsable(true)]
    [Category("WebDAV")]
    [Description("A set of properties related to firewall access.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public Firewall Firewall {
      get {
        try {
          FirewallSettings val = obj.GetFirewall();
          // A new wrapper is built on every read. The result is null when obj holds no settings.
          return (val == null) ? null : new Firewall(val);
        } catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      set {
        try {
          // null is forwarded as null. Otherwise the unwrapped settings object is passed to obj.
          obj.SetFirewall(value == null ? null : value.Unwrap());
        } catch (MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
    }

    /// <summary>
    /// The designer finds this method by its name through reflection. Renaming it or the property
    /// quietly changes what is written to designer code. Firewall is written only when obj has
    /// settings.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeFirewall() { return Firewall != null; }

    /// <summary>
    /// Determines what happens when the server issues a redirect.
    /// </summary>
    [Browsable(true)]
    [Category("WebDAV")]
    [Description("Determines what happens when the server issues a redirect.")]
    [DefaultValue(WebDAVFollowRedirects.frNever)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public WebDAVFollowRedirects FollowRedirects {
      get {
        try {
          return (WebDAVFollowRedirects)obj.GetRedirectMode();
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      set {
        try {
          obj.SetRedirectMode((int)value);
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
    }
    
    /// <summary>
    /// The current status of the component.
    /// </summary>
    [Browsable(true)]
    [Category("WebDAV")]
    [Description("The current status of the component.")]
    [DefaultValue(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public bool Idle {
      get {
        try {
          return obj.IsAuthNone();
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      
    }
    
    /// <summary>
    /// This property includes the path to a local file used for DAV operations.
    /// </summary>
    [Browsable(true)]
    [Category("WebDAV")]
    [Description("This property includes the path to a local file used for DAV operations.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string LocalFile {
      get {
        try {
          return obj.GetRequestBody2();
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      set {
        try {
          obj.SetRequestBody(value);
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
    }
    
    /// <summary>
    /// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
    /// </summary>
    [Browsable(true)]
    [Category("WebDAV")]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string LocalHost {
      get {
        try {
          return obj.GetLocalHost();
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      set {
        try {
          obj.SetLocalHost(value);
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
    }
    
    /// <summary>
    /// This property specifies the principle that owns the current resource lock.
    /// </summary>
    [Browsable(true)]
    [Category("WebDAV")]
    [Description("This property specifies the principle that owns the current resource lock.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string LockOwner {
      get {
        try {
          return obj.GetLockOwner();
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      set {
        try {
          obj.SetLockOwner(value);
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
    }
    
    /// <summary>
    /// This property specifies the scope of the current resource lock.
    /// </summary>
    [Browsable(true)]
    [Category("WebDAV")]
    [Description("This property specifies the scope of the current resource lock.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string LockScope {
      get {
        try {
          return obj.GetLockScope();
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      set {
        try {
          obj.SetLockScope(value);
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
    }
    
    /// <summary>
    /// This property includes the time to live for the current resource lock.
    /// </summary>
    [Browsable(true)]
    [Category("WebDAV")]
    [Description("This property includes the time to live for the current resource lock.")]
    [DefaultValue(0)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int LockTimeout {
      get {
        try {
          return obj.GetLockTimeout();
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      set {
        try {
          obj.SetLockTimeout(value);
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
    }
    
    /// <summary>
    /// The lock string to be used when submitting operations on a locked resource.
    /// </summary>
    [Browsable(true)]
    [Category("WebDAV")]
    [Description("The lock string to be used when submitting operations on a locked resource.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string LockToken {
      get {
        try {
          return obj.GetLockToken();
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      set {
        try {
          obj.SetLockToken(value);
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
    }
    
    /// <summary>
    /// This property specifies the type of the current resource lock.
    /// </summary>
    [Browsable(true)]
    [Category("WebDAV")]
    [Description("This property specifies the type of the current resource lock.")]
    [DefaultValue("write")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string LockType {
      get {
        try {
          return obj.GetLockType();
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      set {
        try {
          obj.SetLockType(value);
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
    }
    
    /// <summary>
    /// This property includes the collection of namespaces in the current stack.
    /// </summary>
    [Browsable(false)]
    [Category("WebDAV")]
    [Description("This property includes the collection of namespaces in the current stack.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public XMLNamespaceList Namespaces {
      get {
        try {
          return (new XMLNamespaceList(obj.GetXmlNamespaces(), false));
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      
    }
    
    /// <summary>
    /// Other headers as determined by the user (optional).
    /// </summary>
    [Browsable(false)]
    [Category("WebDAV")]
    [Description("Other headers as determined by the user (optional).")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string OtherHeaders {
      get {
        try {
          return obj.GetCookieValue();
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      set {
        try {
          obj.SetCookieValue(value);
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
    }
    
    /// <summary>
    /// This property includes a collection of headers returned from the last request.
    /// </summary>
    [Browsable(false)]
    [Category("WebDAV")]
    [Description("This property includes a collection of headers returned from the last request.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public HeaderList ParsedHeaders {
      get {
        try {
          return (new HeaderList(obj.GetHeaders(), true));
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      
    }
    
    /// <summary>
    /// This property includes a password if authentication is to be used.
    /// </summary>
    [Browsable(true)]
    [Category("WebDAV")]
    [Description("This property includes a password if authentication is to be used.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string Password {
      get {
        try {
          return obj.GetPassword();
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      set {
        try {
          obj.SetPassword(value);
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
    }
    
    /// <summary>
    /// This property includes a collection of WebDAV properties.
    /// </summary>
    [Browsable(true)]
    [Category("WebDAV")]
    [Description("This property includes a collection of WebDAV properties.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public DAVPropertyList Properties {
      get {
        try {
          return (new DAVPropertyList(obj.GetPropertyList(), false));
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      
    }

    /// <summary>
    /// A set of properties related to proxy access.
    /// </summary>
    [Browsable(true)]
    [Category("WebDAV")]
    [Description("A set of properties related to proxy access.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public Proxy Proxy {
      get {
        try {
          ProxySettings val = obj.GetProxyState();
          return (val == null) ? null : new Proxy(val);
        } catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      set {
        try {
          obj.SetProxyState(value == null ? null : value.Unwrap());
        } catch (MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
    }

    /// <summary>
    /// Same name-based lookup as ShouldSerializeFirewall. The proxy is written only when obj has
    /// settings.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeProxy() { return Proxy != null; }

    /// <summary>
    /// This property includes the referer URL/document (optional).
    /// </summary>
    [Browsable(false)]
    [Category("WebDAV")]
    [Description("This property includes the referer URL/document (optional).")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string Referer {
      get {
        try {
          return obj.GetReferrer();
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      set {
        try {
          obj.SetReferrer(value);
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
    }
    
    /// <summary>
    /// Specifies the data to be uploaded to the WebDAV server.
    /// </summary>
    [Browsable(false)]
    [Category("WebDAV")]
    [Description("Specifies the data to be uploaded to the WebDAV server.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public byte[] ResourceDataB {
      get {
        try {
          // The array is returned as obj supplies it. No copy is made at this level, unlike the
          // setter.
          return obj.GetContent();
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      set {
        try {
          // The array is cloned, so changing the caller's array afterwards does not alter the data
          // to upload. null is passed through as null.
          obj.SetContent(value == null ? (byte[])null : ((byte[])value.Clone()));
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
    }

    /// <summary>
    /// Specifies the data to be uploaded to the WebDAV server.
    /// </summary>
    [Browsable(false)]
    [Category("WebDAV")]
    [Description("Specifies the data to be uploaded to the WebDAV server.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    public string ResourceData {
      get {
        try {
          // Decoded with the charset in force at read time. Changing the charset between a set and
          // a get can return different text than was stored.
          return TextCodec.DecodeText(obj.GetContent(), obj.GetCharset());
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      set {
        try {
          // Encoded with the current charset. Characters the charset cannot represent are handled
          // by TextCodec, not here.
          obj.SetContent(TextCodec.EncodeText(value, obj.GetCharset()));
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
    }
    public void SetResourceData(byte[] value, int offset, int length) {
      try {
        obj.SetContent(StringUtil.Slice(value, offset, length));
      }
      catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
    }

    /// <summary>
    /// This property includes a collection of resources resulting from the last directory listing.
    /// </summary>
    [Browsable(true)]
    [Category("WebDAV")]
    [Description("This property includes a collection of resources resulting from the last directory listing.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public DAVResourceList Resources {
      get {
        try {
          return (new DAVResourceList(obj.GetResourceList(), true));
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      
    }

    /// <summary>
    /// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
    /// </summary>
    [Browsable(true)]
    [Category("WebDAV")]
    [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public Certificate SSLAcceptServerCert {
      get {
        try {
          Certificate2 val = obj.GetSslAcceptServerCert();
          return (val == null) ? null : new Certificate(val);
        } catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      set {
        try {
          obj.SetSslAcceptServerCert(value == null ? null : value.Unwrap());
        } catch (MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
    }

    /// <summary>
    /// The accepted certificate is written to designer code only when one is set.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }

    /// <summary>
    /// The certificate to be used during Secure Sockets Layer (SSL) negotiation.
    /// </summary>
    [Browsable(true)]
    [Category("WebDAV")]
    [Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public Certificate SSLCert {
      get {
        try {
          Certificate2 val = obj.GetSslCert();
          return (val == null) ? null : new Certificate(val);
        } catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      set {
        try {
          obj.SetSslCert(value == null ? null : value.Unwrap());
        } catch (MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
    }

    /// <summary>
    /// The client certificate is written to designer code only when one is set.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLCert() { return SSLCert != null; }

    /// <summary>
    /// The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.
    /// </summary>
    [Browsable(true)]
    [Category("WebDAV")]
    [Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")]
    [DefaultValue(WebDAVSSLProviders.sslpAutomatic)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public WebDAVSSLProviders SSLProvider {
      get {
        try {
          return (WebDAVSSLProviders)obj.GetSslProvider();
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      set {
        try {
          obj.SetSslProvider((int)value);
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
    }
    
    /// <summary>
    /// The server certificate for the last established connection.
    /// </summary>
    [Browsable(true)]
    [Category("WebDAV")]
    [Description("The server certificate for the last established connection.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    public Certificate SSLServerCert {
      get {
        try {
          Certificate2 val = obj.GetSslServerCert();
          return (val == null) ? null : new Certificate(val);
        } catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
    }

    /// <summary>
    /// Always false. The server certificate comes from the last connection and must never be
    /// written into designer code.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLServerCert() { return false; }

    /// <summary>
    /// This property is the first line of the last server response.
    /// </summary>
    [Browsable(false)]
    [Category("WebDAV")]
    [Description("This property is the first line of the last server response.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public string StatusLine {
      get {
        try {
          return obj.GetStatusLine();
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
    }
    
    /// <summary>
    /// The timeout for the component.
    /// </summary>
    [Browsable(true)]
    [Category("WebDAV")]
    [Description("The timeout for the component.")]
    [DefaultValue(60)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int Timeout {
      get {
        try {
          return obj.GetTimeout();
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      set {
        try {
          obj.SetTimeout(value);
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
    }
    
    /// <summary>
    /// This property includes the contents of the last response from the server.
    /// </summary>
    [Browsable(false)]
    [Category("WebDAV")]
    [Description("This property includes the contents of the last response from the server.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public byte[] TransferredDataB {
      get {
        try {
          return obj.GetRequestBody();
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      
    }

    /// <summary>
    /// This property includes the contents of the last response from the server.
    /// </summary>
    [Browsable(false)]
    [Category("WebDAV")]
    [Description("This property includes the contents of the last response from the server.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string TransferredData {
      get {
        try {
          // Decoded with the current charset on every read. No decoded string is cached.
          return TextCodec.DecodeText(obj.GetRequestBody(), obj.GetCharset());
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      
    }
    
    /// <summary>
    /// The full set of headers as received from the server.
    /// </summary>
    [Browsable(false)]
    [Category("WebDAV")]
    [Description("The full set of headers as received from the server.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public string TransferredHeaders {
      get {
        try {
          return obj.GetRawData();
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
    }
    
    /// <summary>
    /// This property includes a user name if authentication is to be used.
    /// </summary>
    [Browsable(true)]
    [Category("WebDAV")]
    [Description("This property includes a user name if authentication is to be used.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string User {
      get {
        try {
          return obj.GetUsername();
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
      set {
        try {
          obj.SetUsername(value);
        }
        catch(MailException e) { throw new IPWorksException(e, "WebDAV"); }
      }
    }

    #endregion    

    #region Methods

    /// <summary>
    /// <p>This method adds a cookie to the cookie store. Call this method once for each cookie to add.</p>
    /// </summary>
    public Task AddCookie(string cookieName, string cookieValue) { return AddCookie(cookieName, cookieValue, System.Threading.CancellationToken.None); }
    /// <summary>
    /// Every public operation has this shape. It rejects calls after Dispose, waits on objLock,
    /// installs the caller's token on obj, runs one async call on obj, and maps MailException to
    /// IPWorksException. The other methods follow the same rules unless a comment says otherwise.
    /// </summary>
    public async Task AddCookie(string cookieName, string cookieValue, System.Threading.CancellationToken cancellationToken) {
      // disposed is checked before the lock is awaited. A call that was already waiting when
      // Dispose ran is not rejected here and goes on with the instance it captured.
      if (disposed) throw new System.ObjectDisposedException("WebDAV");
  // obj is read once, and the rest of the call, including the finally, uses this instance. A null
  // obj means construction failed, and the call is refused the same way as after Dispose.
  var localObj = obj;
      if (localObj == null) throw new System.ObjectDisposedException("WebDAV");
  // The runtime key is checked before waiting for the lock, so an unlicensed call fails at once
  // instead of queuing behind other calls.
  RTKCheck();
  // entered is false when the call goes ahead without holding the lock. The operation still runs,
  // but no key is acquired, no token is installed, and false is passed on to ReleaseCurrentKey.
  bool entered = await objLock.WaitForLockAsync(cancellationToken);
  if (entered) objLock.AcquireKey();
  // Only MailException is translated. A TaskCanceledException anywhere in its chain is rethrown as
  // is, and exceptions of other types pass through unwrapped. In the finally, the token is reset
  // to None before the key is released, so a later call never inherits this call's token. The
  // reset is skipped once the component is disposed.
  try {
  // Only the caller that holds the lock installs its token. A call that did not take the lock
  // therefore cannot replace the token of the operation that does.
  if (entered) localObj.SetCancellationToken(cancellationToken);await localObj.SetCookieAsync(cookieName, cookieValue);
  } 
  catch(MailException e) { CheckCancelException(e); throw new IPWorksException(e, "WebDAV"); }
  finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered); }
}
    
    /// <summary>
    /// <p>This method adds a namespace to the namespace table. Call this method once for each namespace to add.</p>
    /// </summary>
    public Task AddNamespace(string prefix, string namespaceURI) { return AddNamespace(prefix, namespaceURI, System.Threading.CancellationToken.None); }
    public async Task AddNamespace(string prefix, string namespaceURI, System.Threading.CancellationToken cancellationToken) {
      if (disposed) throw new System.ObjectDisposedException("WebDAV");
  var localObj = obj;
      if (localObj == null) throw new System.ObjectDisposedException("WebDAV");
  RTKCheck();
  bool entered = await objLock.WaitForLockAsync(cancellationToken);
  if (entered) objLock.AcquireKey();
  try {
  if (entered) localObj.SetCancellationToken(cancellationToken);await localObj.AddNamespaceAsync(prefix, namespaceURI);
  } 
  catch(MailException e) { CheckCancelException(e); throw new IPWorksException(e, "WebDAV"); }
  finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
}
    
    /// <summary>
    /// <p>Checks the existence of the indicated resource.</p>
    /// </summary>
    public Task<bool> CheckFileExists(string resourceURI) { return CheckFileExists(resourceURI, System.Threading.CancellationToken.None); }
    /// <summary>
    /// The result is returned from inside the try, so the finally still resets the token before the
    /// caller sees the value.
    /// </summary>
    public async Task<bool> CheckFileExists(string resourceURI, System.Threading.CancellationToken cancellationToken) {
      if (disposed) throw new System.ObjectDisposedException("WebDAV");
  var localObj = obj;
      if (localObj == null) throw new System.ObjectDisposedException("WebDAV");
  RTKCheck();
  bool entered = await objLock.WaitForLockAsync(cancellationToken);
  if (entered) objLock.AcquireKey();
  try {
  if (entered) localObj.SetCancellationToken(cancellationToken);return await localObj.ExistsAsync(resourceURI);
  } 
  catch(MailException e) { CheckCancelException(e); throw new IPWorksException(e, "WebDAV"); }
  finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
}
    
    public Task<string> Config(string configurationString) { return Config(configurationString, System.Threading.CancellationToken.None); }
    /// <summary>
    /// Config keeps the shared lock pattern, but a few keys are answered before any of it.
    /// </summary>
    public async Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken) {
      if (disposed) throw new System.ObjectDisposedException("WebDAV");
  var localObj = obj;
      if (localObj == null) throw new System.ObjectDisposedException("WebDAV");
      // These four keys are answered here, before RTKCheck and without the lock. They work even
      // when the runtime key would fail, and while another operation holds the lock. The match is
      // exact and case-sensitive, so "nodeid" goes on to ConfigAsync.
      if (configurationString == "NodeID")
        return NodeIdProvider.GetNodeId();
      if (configurationString == "BuildInfo")
        return "26.0.9785";
      if (configurationString == "MajorVersion")
        return "26";
      // Uses the current rtk field, which is null when no key was passed and none has been read
      // through RuntimeLicense.
      if (configurationString == "LicenseInfo")
        return LicenseHelper.GetLicenseInfo(61, typeof(WebDAV), rtk, "");
      // This test trims and ignores case, and it needs an '=' after the start. "
      // usefipscompliantapi = true" matches, and "UseFIPSCompliantAPI" alone does not. The value
      // after '=' is not read here, and the same string still goes on to ConfigAsync below.
      if (configurationString != null &&
          configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) &&
          configurationString.IndexOf('=') > 0)
        LicenseHelper.EnableFips(rtk);
  RTKCheck();
  bool entered = await objLock.WaitForLockAsync(cancellationToken);
  if (entered) objLock.AcquireKey();
  try {
  // A null configurationString passes every test above and is forwarded to ConfigAsync.
  if (entered) localObj.SetCancellationToken(cancellationToken);return await localObj.ConfigAsync(configurationString);
  } 
  catch(MailException e) { CheckCancelException(e); throw new IPWorksException(e, "WebDAV"); }
  finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
}
    
    /// <summary>
    /// <p>This method copies the resource at <b>SourceResourceURI</b> to <b>DestinationResourceURI</b>.</p>
    /// </summary>
    public Task CopyResource(string sourceResourceURI, string destinationResourceURI) { return CopyResource(sourceResourceURI, destinationResourceURI, System.Threading.CancellationToken.None); }
    public async Task CopyResource(string sourceResourceURI, string destinationResourceURI, System.Threading.CancellationToken cancellationToken) {
      if (disposed) throw new System.ObjectDisposedException("WebDAV");
  var localObj = obj;
      if (localObj == null) throw new System.ObjectDisposedException("WebDAV");
  RTKCheck();
  bool entered = await objLock.WaitForLockAsync(cancellationToken);
  if (entered) objLock.AcquireKey();
  try {
  if (entered) localObj.SetCancellationToken(cancellationToken);await localObj.CopyAsync(sourceResourceURI, destinationResourceURI);
  } 
  catch(MailException e) { CheckCancelException(e); throw new IPWorksException(e, "WebDAV"); }
  finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
}
    
    /// <summary>
    /// <p>This method deletes the specified resource from the server.</p>
    /// </summary>
    public Task DeleteResource(string resourceURI) { return DeleteResource(resourceURI, System.Threading.CancellationToken.None); }
    public async Task DeleteResource(string resourceURI, System.Threading.CancellationToken cancellationToken) {
      if (disposed) throw new System.ObjectDisposedException("WebDAV");
  var localObj = obj;
      if (localObj == null) throw new System.ObjectDisposedException("WebDAV");
  RTKCheck();
  bool entered = await objLock.WaitForLockAsync(cancellationToken);
  if (entered) objLock.AcquireKey();
  try {
  if (entered) localObj.SetCancellationToken(cancellationToken);await localObj.DeleteAsync2(resourceURI);
  } 
  catch(MailException e) { CheckCancelException(e); throw new IPWorksException(e, "WebDAV"); }
  finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
}
    
    public Task DoEvents() { return DoEvents(System.Threading.CancellationToken.None); }
    public async Task DoEvents(System.Threading.CancellationToken cancellationToken) {
      if (disposed) throw new System.ObjectDisposedException("WebDAV");
  var localObj = obj;
      if (localObj == null) throw new System.ObjectDisposedException("WebDAV");
  RTKCheck();
  bool entered = await objLock.WaitForLockAsync(cancellationToken);
  if (entered) objLock.AcquireKey();
  try {
  if (entered) localObj.SetCancellationToken(cancellationToken);await localObj.DoEventsAsync();
  } 
  catch(MailException e) { CheckCancelException(e); throw new IPWorksException(e, "WebDAV"); }
  finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
}
    
    /// <summary>
    /// <p>This method retrieves property information for the resource indicated by <b>ResourceURI</b>.</p>
    /// </summary>
    public Task FindProperties(string resourceURI) { return FindProperties(resourceURI, System.Threading.CancellationToken.None); }
    public async Task FindProperties(string resourceURI, System.Threading.CancellationToken cancellationToken) {
      if (disposed) throw new System.ObjectDisposedException("WebDAV");
  var localObj = obj;
      if (localObj == null) throw new System.ObjectDisposedException("WebDAV");
  RTKCheck();
  bool entered = await objLock.WaitForLockAsync(cancellationToken);
  if (entered) objLock.AcquireKey();
  try {
  if (entered) localObj.SetCancellationToken(cancellationToken);await localObj.FindPropertiesAsync(resourceURI);
  } 
  catch(MailException e) { CheckCancelException(e); throw new IPWorksException(e, "WebDAV"); }
  finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
}
    
    /// <summary>
    /// <p>This method retrieves the set of property names for the resource indicated by <b>ResourceURI</b>.</p>
    /// </summary>
    public Task FindPropertyNames(string resourceURI) { return FindPropertyNames(resourceURI, System.Threading.CancellationToken.None); }
    public async Task FindPropertyNames(string resourceURI, System.Threading.CancellationToken cancellationToken) {
      if (disposed) throw new System.ObjectDisposedException("WebDAV");
  var localObj = obj;
      if (localObj == null) throw new System.ObjectDisposedException("WebDAV");
  RTKCheck();
  bool entered = await objLock.WaitForLockAsync(cancellationToken);
  if (entered) objLock.AcquireKey();
  try {
  if (entered) localObj.SetCancellationToken(cancellationToken);await localObj.GetPropertyNamesAsync(resourceURI);
  } 
  catch(MailException e) { CheckCancelException(e); throw new IPWorksException(e, "WebDAV"); }
  finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
}
    
    /// <summary>
    /// <p>This method retrieves the value of the property indicated by <b>PropertyName</b>.</p>
    /// </summary>
    public Task<string> GetProperty(string propertyName) { return GetProperty(propertyName, System.Threading.CancellationToken.None); }
    public async Task<string> GetProperty(string propertyName, System.Threading.CancellationToken cancellationToken) {
      if (disposed) throw new System.ObjectDisposedException("WebDAV");
  var localObj = obj;
      if (localObj == null) throw new System.ObjectDisposedException("WebDAV");
  RTKCheck();
  bool entered = await objLock.WaitForLockAsync(cancellationToken);
  if (entered) objLock.AcquireKey();
  try {
  if (entered) localObj.SetCancellationToken(cancellationToken);return await localObj.GetPropertyValueAsync(propertyName);
  } 
  catch(MailException e) { CheckCancelException(e); throw new IPWorksException(e, "WebDAV"); }
  finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
}
    
    /// <summary>
    /// <p>This method retrieves the resource identified by <b>ResourceURI</b>. The contents are stored in either the file specified by <see cref="WebDAV.LocalFile">LocalFile</see>, or delivered through the <see cref="WebDAV.OnTransfer">OnTransfer</see> event.</p>
    /// </summary>
    public Task GetResource(string resourceURI) { return GetResource(resourceURI, System.Threading.CancellationToken.None); }
    public async Task GetResource(string resourceURI, System.Threading.CancellationToken cancellationToken) {
      if (disposed) throw new System.ObjectDisposedException("WebDAV");
  var localObj = obj;
      if (localObj == null) throw new System.ObjectDisposedException("WebDAV");
  RTKCheck();
  bool entered = await objLock.WaitForLockAsync(cancellationToken);
  if (entered) objLock.AcquireKey();
  try {
  if (entered) localObj.SetCancellationToken(cancellationToken);await localObj.GetAsync(resourceURI);
  } 
  catch(MailException e) { CheckCancelException(e); throw new IPWorksException(e, "WebDAV"); }
  finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
}
    
    public Task Interrupt() { return Interrupt(System.Threading.CancellationToken.None); }
    public async Task Interrupt(System.Threading.CancellationToken cancellationToken) {
      if (disposed) throw new System.ObjectDisposedException("WebDAV");
  var localObj = obj;
      if (localObj == null) throw new System.ObjectDisposedException("WebDAV");
  RTKCheck();
  bool entered = await objLock.WaitForLockAsync(cancellationToken);
  if (entered) objLock.AcquireKey();
  try {
  if (entered) localObj.SetCancellationToken(cancellationToken);await localObj.CloseAsync2();
  } 
  catch(MailException e) { CheckCancelException(e); throw new IPWorksException(e, "WebDAV"); }
  finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
}
    
    /// <summary>
    /// <p>This method retrieves the contents of the collection identified by <b>ResourceURI</b>.</p>
    /// </summary>
    public Task ListDirectory(string resourceURI) { return ListDirectory(resourceURI, System.Threading.CancellationToken.None); }
    public async Task ListDirectory(string resourceURI, System.Threading.CancellationToken cancellationToken) {
      if (disposed) throw new System.ObjectDisposedException("WebDAV");
  var localObj = obj;
      if (localObj == null) throw new System.ObjectDisposedException("WebDAV");
  RTKCheck();
  bool entered = await objLock.WaitForLockAsync(cancellationToken);
  if (entered) objLock.AcquireKey();
  try {
  if (entered) localObj.SetCancellationToken(cancellationToken);await localObj.LoadResourcesAsync(resourceURI);
  } 
  catch(MailException e) { CheckCancelException(e); throw new IPWorksException(e, "WebDAV"); }
  finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
}
    
    /// <summary>
    /// <p>This method locks the indicated resource.</p>
    /// </summary>
    public Task LockResource(string resourceURI) { return LockResource(resourceURI, System.Threading.CancellationToken.None); }
    public async Task LockResource(string resourceURI, System.Threading.CancellationToken cancellationToken) {
      if (disposed) throw new System.ObjectDisposedException("WebDAV");
  var localObj = obj;
      if (localObj == null) throw new System.ObjectDisposedException("WebDAV");
  RTKCheck();
  bool entered = await objLock.WaitForLockAsync(cancellationToken);
  if (entered) objLock.AcquireKey();
  try {
  if (entered) localObj.SetCancellationToken(cancellationToken);await localObj.LockAsync(resourceURI);
  } 
  catch(MailException e) { CheckCancelException(e); throw new IPWorksException(e, "WebDAV"); }
  finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
}
    
    /// <summary>
    /// <p>This method creates a new collection (directory) identified by <b>ResourceURI</b>.</p>
    /// </summary>
    public Task MakeDirectory(string resourceURI) { return MakeDirectory(resourceURI, System.Threading.CancellationToken.None); }
    public async Task MakeDirectory(string resourceURI, System.Threading.CancellationToken cancellationToken) {
      if (disposed) throw new System.ObjectDisposedException("WebDAV");
  var localObj = obj;
      if (localObj == null) throw new System.ObjectDisposedException("WebDAV");
  RTKCheck();
  bool entered = await objLock.WaitForLockAsync(cancellationToken);
  if (entered) objLock.AcquireKey();
  try {
  if (entered) localObj.SetCancellationToken(cancellationToken);await localObj.MakeCollectionAsync(resourceURI);
  } 
  catch(MailException e) { CheckCancelException(e); throw new IPWorksException(e, "WebDAV"); }
  finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
}
    
    /// <summary>
    /// <p>This method moves a resource from <b>SourceResourceURI</b> to <b>DestinationResourceURI</b>.</p>
    /// </summary>
    public Task MoveResource(string sourceResourceURI, string destinationResourceURI) { return MoveResource(sourceResourceURI, destinationResourceURI, System.Threading.CancellationToken.None); }
    public async Task MoveResource(string sourceResourceURI, string destinationResourceURI, System.Threading.CancellationToken cancellationToken) {
      if (disposed) throw new System.ObjectDisposedException("WebDAV");
  var localObj = obj;
      if (localObj == null) throw new System.ObjectDisposedException("WebDAV");
  RTKCheck();
  bool entered = await objLock.WaitForLockAsync(cancellationToken);
  if (entered) objLock.AcquireKey();
  try {
  if (entered) localObj.SetCancellationToken(cancellationToken);await localObj.MoveAsync(sourceResourceURI, destinationResourceURI);
  } 
  catch(MailException e) { CheckCancelException(e); throw new IPWorksException(e, "WebDAV"); }
  finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
}
    
    /// <summary>
    /// <p>This method changes or removes properties of the resource indicated by <b>ResourceURI</b>. The collection of properties to change or delete are indicated by the <see cref="WebDAV.Properties">Properties</see> property.</p>
    /// </summary>
    public Task PatchProperties(string resourceURI) { return PatchProperties(resourceURI, System.Threading.CancellationToken.None); }
    public async Task PatchProperties(string resourceURI, System.Threading.CancellationToken cancellationToken) {
      if (disposed) throw new System.ObjectDisposedException("WebDAV");
  var localObj = obj;
      if (localObj == null) throw new System.ObjectDisposedException("WebDAV");
  RTKCheck();
  bool entered = await objLock.WaitForLockAsync(cancellationToken);
  if (entered) objLock.AcquireKey();
  try {
  if (entered) localObj.SetCancellationToken(cancellationToken);await localObj.PatchPropertiesAsync(resourceURI);
  } 
  catch(MailException e) { CheckCancelException(e); throw new IPWorksException(e, "WebDAV"); }
  finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
}
    
    /// <summary>
    /// <p>This method submits an HTTP POST request to the specified URL. The contents of the document are specified in the <see cref="WebDAV.ResourceData">ResourceData</see> property.</p>
    /// </summary>
    public Task PostToResource(string resourceURI) { return PostToResource(resourceURI, System.Threading.CancellationToken.None); }
    public async Task PostToResource(string resourceURI, System.Threading.CancellationToken cancellationToken) {
      if (disposed) throw new System.ObjectDisposedException("WebDAV");
  var localObj = obj;
      if (localObj == null) throw new System.ObjectDisposedException("WebDAV");
  RTKCheck();
  bool entered = await objLock.WaitForLockAsync(cancellationToken);
  if (entered) objLock.AcquireKey();
  try {
  if (entered) localObj.SetCancellationToken(cancellationToken);await localObj.PostAsync2(resourceURI);
  } 
  catch(MailException e) { CheckCancelException(e); throw new IPWorksException(e, "WebDAV"); }
  finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
}
    
    /// <summary>
    /// <p>This method uploads a resource to the server.</p>
    /// </summary>
    public Task PutResource(string resourceURI) { return PutResource(resourceURI, System.Threading.CancellationToken.None); }
    public async Task PutResource(string resourceURI, System.Threading.CancellationToken cancellationToken) {
      if (disposed) throw new System.ObjectDisposedException("WebDAV");
  var localObj = obj;
      if (localObj == null) throw new System.ObjectDisposedException("WebDAV");
  RTKCheck();
  bool entered = await objLock.WaitForLockAsync(cancellationToken);
  if (entered) objLock.AcquireKey();
  try {
  if (entered) localObj.SetCancellationToken(cancellationToken);await localObj.PutAsync2(resourceURI);
  } 
  catch(MailException e) { CheckCancelException(e); throw new IPWorksException(e, "WebDAV"); }
  finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
}
    
    /// <summary>
    /// <p>Resets the component to its original state.</p>
    /// </summary>
    public Task Reset() { return Reset(System.Threading.CancellationToken.None); }
    public async Task Reset(System.Threading.CancellationToken cancellationToken) {
      if (disposed) throw new System.ObjectDisposedException("WebDAV");
  var localObj = obj;
      if (localObj == null) throw new System.ObjectDisposedException("WebDAV");
  RTKCheck();
  bool entered = await objLock.WaitForLockAsync(cancellationToken);
  if (entered) objLock.AcquireKey();
  try {
  if (entered) localObj.SetCancellationToken(cancellationToken);await localObj.InterruptAsync();
  } 
  catch(MailException e) { CheckCancelException(e); throw new IPWorksException(e, "WebDAV"); }
  finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
}
    
    /// <summary>
    /// <p>This method submits an HTTP request using the provided method type. The RequestBody is optional and left as an empty string for methods that do not require a body.</p>
    /// </summary>
    public Task SendCustomRequest(string httpMethod, string url, string requestBody) { return SendCustomRequest(httpMethod, url, requestBody, System.Threading.CancellationToken.None); }
    public async Task SendCustomRequest(string httpMethod, string url, string requestBody, System.Threading.CancellationToken cancellationToken) {
      if (disposed) throw new System.ObjectDisposedException("WebDAV");
  var localObj = obj;
      if (localObj == null) throw new System.ObjectDisposedException("WebDAV");
  RTKCheck();
  bool entered = await objLock.WaitForLockAsync(cancellationToken);
  if (entered) objLock.AcquireKey();
  try {
  if (entered) localObj.SetCancellationToken(cancellationToken);await localObj.ExecuteAsync2(httpMethod, url, requestBody);
  } 
  catch(MailException e) { CheckCancelException(e); throw new IPWorksException(e, "WebDAV"); }
  finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
}
    
    /// <summary>
    /// <p>This method specifies a stream created by the application to be used for downloaded data. The component will write data to this stream instead of the local file specified by <see cref="WebDAV.LocalFile">LocalFile</see>.</p>
    /// </summary>
    public Task SetDownloadStream(System.IO.Stream downloadStream) { return SetDownloadStream(downloadStream, System.Threading.CancellationToken.None); }
    public async Task SetDownloadStream(System.IO.Stream downloadStream, System.Threading.CancellationToken cancellationToken) {
      if (disposed) throw new System.ObjectDisposedException("WebDAV");
  var localObj = obj;
      if (localObj == null) throw new System.ObjectDisposedException("WebDAV");
  RTKCheck();
  bool entered = await objLock.WaitForLockAsync(cancellationToken);
  if (entered) objLock.AcquireKey();
  try {
  if (entered) localObj.SetCancellationToken(cancellationToken);await localObj.OnLogAsync(StreamAdapter.Wrap(downloadStream));
  } 
  catch(MailException e) { CheckCancelException(e); throw new IPWorksException(e, "WebDAV"); }
  finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
}
    
    /// <summary>
    /// <p>This method sets the specified property of the indicated resource.</p>
    /// </summary>
    public Task SetProperty(string propertyName, string propertyValue) { return SetProperty(propertyName, propertyValue, System.Threading.CancellationToken.None); }
    public async Task SetProperty(string propertyName, string propertyValue, System.Threading.CancellationToken cancellationToken) {
      if (disposed) throw new System.ObjectDisposedException("WebDAV");
  var localObj = obj;
      if (localObj == null) throw new System.ObjectDisposedException("WebDAV");
  RTKCheck();
  bool entered = await objLock.WaitForLockAsync(cancellationToken);
  if (entered) objLock.AcquireKey();
  try {
  if (entered) localObj.SetCancellationToken(cancellationToken);await localObj.SetPropertyAsync(propertyName, propertyValue);
  } 
  catch(MailException e) { CheckCancelException(e); throw new IPWorksException(e, "WebDAV"); }
  finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
}
    
    /// <summary>
    /// <p>This method specifies a stream created by the application to be used for uploaded data.  The component will read data from this stream instead of the local file specified by <see cref="WebDAV.LocalFile">LocalFile</see>.</p>
    /// </summary>
    public Task SetUploadStream(System.IO.Stream uploadStream) { return SetUploadStream(uploadStream, System.Threading.CancellationToken.None); }
    public async Task SetUploadStream(System.IO.Stream uploadStream, System.Threading.CancellationToken cancellationToken) {
      if (disposed) throw new System.ObjectDisposedException("WebDAV");
  var localObj = obj;
      if (localObj == null) throw new System.ObjectDisposedException("WebDAV");
  RTKCheck();
  bool entered = await objLock.WaitForLockAsync(cancellationToken);
  if (entered) objLock.AcquireKey();
  try {
  if (entered) localObj.SetCancellationToken(cancellationToken);await localObj.HandleRedirectAsync(StreamAdapter.Wrap(uploadStream));
  } 
  catch(MailException e) { CheckCancelException(e); throw new IPWorksException(e, "WebDAV"); }
  finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
}
    
    /// <summary>
    /// <p>This method unlocks the indicated resource.</p>
    /// </summary>
    public Task UnLockResource(string resourceURI) { return UnLockResource(resourceURI, System.Threading.CancellationToken.None); }
    public async Task UnLockResource(string resourceURI, System.Threading.CancellationToken cancellationToken) {
      if (disposed) throw new System.ObjectDisposedException("WebDAV");
  var localObj = obj;
      if (localObj == null) throw new System.ObjectDisposedException("WebDAV");
  RTKCheck();
  bool entered = await objLock.WaitForLockAsync(cancellationToken);
  if (entered) objLock.AcquireKey();
  try {
  if (entered) localObj.SetCancellationToken(cancellationToken);await localObj.UnlockAsync(resourceURI);
  } 
  catch(MailException e) { CheckCancelException(e); throw new IPWorksException(e, "WebDAV"); }
  finally { if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None); objLock.ReleaseCurrentKey(entered);}
}
    #endregion
  }
}
