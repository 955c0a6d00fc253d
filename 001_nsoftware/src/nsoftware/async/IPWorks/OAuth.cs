/*
 * Wraps an asynchronous OAuth engine (the OAuthClient alias) as a designer-friendly Component with
 * properties, async events and Task-returning methods. The constructor builds an EventCallRunner
 * around the shared AsyncReentrantLock, creates the engine with that runner, seeds the engine's
 * defaults and then runs one of three license paths. Properties forward directly to engine getters
 * and setters and convert MailException into IPWorksException. Each public method checks disposal
 * and the runtime key, awaits the lock, installs the caller's cancellation token on the engine,
 * awaits one engine call, and then clears the token and releases the lock. The engine calls back
 * into the Fire methods. These await every subscriber in turn, optionally through InvokeThrough,
 * and copy handler changes back through single-element arrays.
 */
#region Using directives

using System;
using System.Net;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;


using nsoftware.async.IPWorks;

using TlsHandshake;
using OAuthClient = TlsHandshake.AsyncOAuthEngine;
using OAuthExtraValues = nsoftware.IPWorks.OAuthExtraValues;
using OAuthParamList = nsoftware.IPWorks.OAuthParamList;
using Proxy = nsoftware.IPWorks.Proxy;
using HTTPCookieList = nsoftware.IPWorks.HTTPCookieList;
using ProxySettings = CertificateTools.ProxyConfiguration;
using Common;

#endregion

namespace nsoftware.async.IPWorks {
  /// <summary>
  /// Using this component, your product can render itself as an OAuth Client capable of being authorized to access OAuth-protected resources via tokens issued by an OAuth Authorization Server as a delegate.
  /// </summary>
  [DefaultEvent("OnTransfer")]
  [LicenseProvider(typeof(OAuthExtraValues))]
  public class OAuth : Component, IHttpEvents, ISslEvents {

    #region AsyncEventHandler

    /// <summary>
    /// Handlers return a Task so each Fire method can await one subscriber before starting the
    /// next, instead of firing them all at once.
    /// </summary>
    public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);

    #endregion
    /// <summary>
    /// Returns the cached httpCtx when it is set, and otherwise asks GetHttpContextBase. Any
    /// exception along the way yields null, so the constructor's license branch never fails here.
    /// With httpCtx null and the base returning null, the result is null and the constructor takes
    /// its plain LicenseManager.Validate path.
    /// </summary>
    private static object GetHttpContext() {
      try { return httpCtx == null ? GetHttpContextBase() : httpCtx; } catch { return null; }
    }
    /// <summary>
    /// Always returns null. GetHttpContext's result therefore depends only on httpCtx.
    /// </summary>
    private static object GetHttpContextBase() { return null; }
    /// <summary>
    /// Static, so any value it holds is shared by every OAuth instance in the process.
    /// </summary>
    private static object httpCtx = null;

    /// <summary>
    /// Walks the InnerException chain and rethrows the first TaskCanceledException it finds. A
    /// cancelled call then surfaces as cancellation instead of being wrapped in IPWorksException by
    /// the caller. If no link in the chain is a cancellation, it returns normally and the caller
    /// wraps the original error.
    /// </summary>
    void CheckCancelException(Exception e) { while (e != null) { if (e is TaskCanceledException) throw e; e = e.InnerException; } }

    /// <summary>
    /// One lock per instance, shared by the public methods (WaitForLockAsync, AcquireKey,
    /// ReleaseCurrentKey) and the Fire methods (IncrementActive, DecrementActive). The
    /// EventCallRunner also holds it, so engine callbacks and wrapper calls coordinate on the same
    /// object.
    /// </summary>
    private readonly AsyncReentrantLock objLock = new AsyncReentrantLock();
    // Private vars
    private OAuthClient obj = null;
    /// <summary>
    /// Created in the constructor from objLock and then pointed back at the engine through Context.
    /// The runner and the engine refer to each other.
    /// </summary>
    private EventCallRunner syncObj = null;
    /// <summary>
    /// Set by Dispose. Every public method tests it first, and the finally blocks test it again
    /// before touching the engine's cancellation token.
    /// </summary>
    private bool disposed = false;
    /// <summary>
    /// Runtime license key. It stays null until a constructor argument, the RuntimeLicense setter
    /// or the getter's LicenseHelper lookup fills it, and the value "-" resets it to null.
    /// </summary>
    private string rtk;
    /// <summary>
    /// Once true, RTKCheck skips LicenseHelper. It is set either when LicenseChecker.IsLicensed
    /// succeeds in the constructor or after the first CheckRuntimeLicense call returns.
    /// </summary>
    private bool rtk_pass;
    /// <summary>
    /// Static key passed to LicenseManager.LockContext and UnlockContext. The same object must be
    /// used for both calls, so it lives for the whole process.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// License returned by LicenseManager.Validate on the non-web path. It stays null on the other
    /// paths, and MyDispose disposes and clears it.
    /// </summary>
    private System.ComponentModel.License lob = null;

    // Constructors

    public OAuth()
      : this(null, null) {
    }

    /// <summary>
    /// Together with the parameterless and container-only overloads, this passes null for the
    /// missing arguments to the two-argument constructor, where all setup happens.
    /// </summary>
    public OAuth(string rtk)
      : this(null, rtk) {
    }

    public OAuth(IContainer container)
      : this(container, null) {
    }

    /// <summary>
    /// Registering with a non-null container first means disposing the container will also dispose
    /// this component.
    /// </summary>
    public OAuth(IContainer container, string rtk) {
      if (container != null) container.Add(this);
      try {
        // The order matters. The runner needs objLock, the engine needs the runner, and the
        // runner's Context can only point at the engine once the engine exists.
        syncObj = new EventCallRunner(objLock);
        obj = new OAuthClient(this, syncObj);
        syncObj.Context = obj;
        // The product name and build number are set before any other engine state.
        obj.SetProductName("IPWorks");
        obj.SetBuildNumber("9785");
        // These seeded values match the DefaultValue attributes of the properties that read them
        // back. The designer skips serializing a property whose value equals its default, so the
        // two must stay in step.
        obj.SetAuthorizationCode("");
        obj.SetScope("");
        obj.SetClientId("");
        obj.SetGrantType(0 /*ocpApplication*/);
        obj.SetClientSecret("");
        obj.SetRedirectMode(0 /*frNever*/);
        obj.SetAuthState(0 /*ogtAuthorizationCode*/);
        obj.SetServerAuthUrl("");
        obj.SetServerTokenUrl("");
        obj.SetAuthorizationUri("");
        obj.SetTokenUri("");
        obj.SetSslProvider(0 /*sslpAutomatic*/);
        // A timeout of 60 matches the Timeout property's DefaultValue(60).
        obj.SetTimeout(60);
        obj.SetResponseType(false);
        obj.SetFlowState(0);
        obj.SetFlowActive(false);
      } catch (MailException) {
      }

      // License paths are tried in order: the global LicenseChecker first, then an explicit
      // runtime key, then System.ComponentModel.LicenseManager. The first path that applies
      // returns, so later paths never run.
      if (LicenseChecker.IsLicensed()) {
        rtk_pass = true;
        return;
      }
    
      // With a key supplied, it is stored and checked at once. rtk_pass only becomes true after
      // CheckRuntimeLicense returns, and lob stays null on this path.
      if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
        return;
      }

      // Taken only when GetHttpContext returns non-null at runtime. Validation runs under a
      // temporary RuntimeLicenseContext, and any exception from Validate is swallowed, so
      // construction continues and lob is left null.
      if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // CurrentContext is process-global, so the swap, validate and restore steps are serialized
        // across threads by locking on the LicenseManager type.
        lock (typeof(System.ComponentModel.LicenseManager)) {
          LicenseContext oldLicenseContext = System.ComponentModel.LicenseManager.CurrentContext;
          try {
            System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.Validate(typeof(OAuth), this);
          } catch (Exception) {
          } finally {
            // Unlocking must come before restoring the old context, because LicenseManager refuses
            // to change CurrentContext while the context is locked. The finally block ensures both
            // steps run even when Validate throws.
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = oldLicenseContext;
          }
        }
      }
      else {
        // The normal path. LicenseManager.Validate throws LicenseException when it cannot grant a
        // license, and that exception leaves the constructor. On success the returned license is
        // kept in lob until MyDispose.
        lob = System.ComponentModel.LicenseManager.Validate(typeof(OAuth), this);
      }
    }

    [Editor("nsoftware.async.IPWorks.AboutOAuthTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [DefaultValue("IPWorks 2026 - www.vendor.example")]
    [ParenthesizePropertyName(true)]
    [Description("Information about the component. Click to visit the product web page.")]
    public string About {
      // The getter returns a fixed string and the setter ignores its value. Anything the designer
      // assigns is discarded.
      get { return "IPWorks 2026 [Build 9785]"; }
      set { }
    }

    ///<summary> 
    ///Runtime license key (derived automatically from the development license).
    ///</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [DefaultValue("")]
    [Category("OAuth")]
    [Description("Runtime license key (derived automatically from the development license).")]
    public string RuntimeLicense {
      // The key is derived lazily, only when rtk is null or empty. Any exception from
      // LicenseHelper is swallowed, and the getter returns "" rather than null. For example, if
      // rtk is null and the lookup throws, the result is "".
      get {
        if (rtk == null || rtk.Length == 0)
          try {
            int state = 0;
            // 75 is the same product code that RTKCheck and Config pass to LicenseHelper, so all
            // three stay consistent. state is a throwaway ref argument.
            rtk = LicenseHelper.GetRuntimeLicense(75, typeof(OAuth), ref state);
          } catch (Exception) { }
        return rtk ?? "";
      }
      // Null or empty values leave the current key alone, and "-" clears it. For example, "-" is
      // first stored by the length check and then replaced with null by the second test. Setting
      // "" changes nothing.
      set {
        if (value != null && value.Length > 0)
          rtk = value;
        if (value == "-")
          rtk = null;
      }
    }
    
    /// <summary>
    /// Called by every public method before it waits for the lock. A license failure therefore
    /// throws without holding the lock, and after one success the check is never repeated.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass) {
        LicenseHelper.CheckRuntimeLicense(75, typeof(OAuth), rtk);
        rtk_pass = true;
      }
    }
    /// <summary>
    /// lob is disposed once and cleared. obj is disposed but keeps its reference, so the disposed
    /// flag, not the null checks in the public methods, is what blocks calls after disposal.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      // Each call to Dispose disposes the engine again, because the field is never cleared.
      if (obj != null) obj.Dispose();
    }

    /// <summary>
    /// The finally block ensures base.Dispose runs even when MyDispose throws. In that case
    /// disposed stays false, because the flag is only set after MyDispose returns.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
        if (!disposed) disposed = true;
      } finally {
        base.Dispose(disposing);
      }
    }
    /// <summary>
    /// Fired immediately after a connection completes (or fails).
    /// </summary>
    [Description("Fired immediately after a connection completes (or fails).")]
    public event AsyncEventHandler<OAuthConnectedEventArgs> OnConnected;
    /// <summary>
    /// Called by the engine. It builds the args from the callback values, marks a handler as active
    /// on objLock, and awaits each subscriber in invocation-list order. Any handler failure is
    /// converted to a MailException with code -1, reported to OnError and stored on the engine with
    /// SetHandlerError. Subscribers after the one that failed are skipped.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireConnected(int statusCode, string description, CancellationToken cancellationToken) {
      // Returning before building args means the engine pays nothing when no one subscribes.
      if (OnConnected == null) return;
      // The args carry the token of the operation in progress, so handlers can observe the same
      // cancellation as the engine call.
      OAuthConnectedEventArgs e = new OAuthConnectedEventArgs(cancellationToken);
      // Charset is copied from the engine so the args can convert between text and bytes
      // consistently with the connection.
      e.Charset = obj.GetCharset(); e._StatusCode = statusCode; e._Description = description;

      // Balanced by DecrementActive in the finally block, so the count returns to its previous
      // value even when a handler throws or cancellation is requested.
      objLock.IncrementActive();
      try {
        // The invocation list is copied once. Handlers added or removed while the loop is running
        // take effect only on the next firing.
        Delegate[] clientsList = OnConnected.GetInvocationList();
        for (int _h = 0; _h < clientsList.Length; _h++) {
          AsyncEventHandler<OAuthConnectedEventArgs> clientHandler = (AsyncEventHandler<OAuthConnectedEventArgs>)clientsList[_h];
          // The token is checked before each subscriber. A cancellation throws
          // OperationCanceledException, which the catch below treats like any other handler
          // failure.
          e.CancellationToken.ThrowIfCancellationRequested();
          // InvokeHandler posts the call to InvokeThrough's context when one is set and differs
          // from the current one. Otherwise it runs the handler inline.
          await InvokeHandler(() => clientHandler(this, e));
        }
      } catch (Exception ex) {
        // -1 is the error code for every handler failure, and the message names the event so
        // OnError subscribers can tell which handler failed.
        MailException exc = new MailException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
        await ReportEventError(exc, cancellationToken);
        // The handler error is recorded on the engine, which decides what to do with it once the
        // callback returns.
        obj.SetHandlerError(exc);
      } finally {
        objLock.DecrementActive();
      }
    }
    /// <summary>
    /// Fired to indicate changes in the connection state.
    /// </summary>
    [Description("Fired to indicate changes in the connection state.")]
    public event AsyncEventHandler<OAuthConnectionStatusEventArgs> OnConnectionStatus;
    /// <summary>
    /// Same pattern as FireConnected. connectionEvent, statusCode and description flow one way,
    /// from the engine to the handlers, and nothing is copied back.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken) {
      if (OnConnectionStatus == null) return;
      OAuthConnectionStatusEventArgs e = new OAuthConnectionStatusEventArgs(cancellationToken);
      // All three values come from the engine's callback, and Charset is set first so the args are
      // complete before any handler sees them.
      e.Charset = obj.GetCharset(); e._ConnectionEvent = connectionEvent; e._StatusCode = statusCode; e._Description = description;

      // The active marker is raised only after the args exist, so an exception while building them
      // leaves the counter untouched.
      objLock.IncrementActive();
      try {
        Delegate[] clientsList = OnConnectionStatus.GetInvocationList();
        for (int _h = 0; _h < clientsList.Length; _h++) {
          AsyncEventHandler<OAuthConnectionStatusEventArgs> clientHandler = (AsyncEventHandler<OAuthConnectionStatusEventArgs>)clientsList[_h];
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => clientHandler(this, e));
        }
      } catch (Exception ex) {
        // The message prefix names ConnectionStatus so the report can be told apart from other
        // events' failures.
        MailException exc = new MailException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
        await ReportEventError(exc, cancellationToken);
        obj.SetHandlerError(exc);
      } finally {
        objLock.DecrementActive();
      }
    }
    /// <summary>
    /// Fired when a connection is closed.
    /// </summary>
    [Description("Fired when a connection is closed.")]
    public event AsyncEventHandler<OAuthDisconnectedEventArgs> OnDisconnected;
    /// <summary>
    /// Same pattern as FireConnected. Disconnect details reach handlers as read-only values.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireDisconnected(int statusCode, string description, CancellationToken cancellationToken) {
      if (OnDisconnected == null) return;
      OAuthDisconnectedEventArgs e = new OAuthDisconnectedEventArgs(cancellationToken);
      e.Charset = obj.GetCharset(); e._StatusCode = statusCode; e._Description = description;

      // The increment is paired with the decrement in finally, even if ReportEventError or
      // SetHandlerError throws.
      objLock.IncrementActive();
      try {
        Delegate[] clientsList = OnDisconnected.GetInvocationList();
        for (int _h = 0; _h < clientsList.Length; _h++) {
          AsyncEventHandler<OAuthDisconnectedEventArgs> clientHandler = (AsyncEventHandler<OAuthDisconnectedEventArgs>)clientsList[_h];
          e.CancellationToken.ThrowIfCancellationRequested();
          // Awaiting each handler before the next keeps disconnect handlers strictly ordered.
          await InvokeHandler(() => clientHandler(this, e));
        }
      } catch (Exception ex) {
        MailException exc = new MailException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
        await ReportEventError(exc, cancellationToken);
        obj.SetHandlerError(exc);
      } finally {
        objLock.DecrementActive();
      }
    }
    /// <summary>
    /// Fired when a document finishes transferring.
    /// </summary>
    [Description("Fired when a document finishes transferring.")]
    public event AsyncEventHandler<OAuthEndTransferEventArgs> OnEndTransfer;
    /// <summary>
    /// Same pattern as FireConnected. direction is the only payload.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireEndTransfer(int direction, CancellationToken cancellationToken) {
      if (OnEndTransfer == null) return;
      OAuthEndTransferEventArgs e = new OAuthEndTransferEventArgs(cancellationToken);
      // direction is passed through unchanged, without validation, and this method gives it no
      // meaning of its own.
      e.Charset = obj.GetCharset(); e._Direction = direction;

      objLock.IncrementActive();
      try {
        Delegate[] clientsList = OnEndTransfer.GetInvocationList();
        for (int _h = 0; _h < clientsList.Length; _h++) {
          AsyncEventHandler<OAuthEndTransferEventArgs> clientHandler = (AsyncEventHandler<OAuthEndTransferEventArgs>)clientsList[_h];
          // A cancelled operation stops further EndTransfer handlers before they start.
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => clientHandler(this, e));
        }
      } catch (Exception ex) {
        MailException exc = new MailException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
        await ReportEventError(exc, cancellationToken);
        obj.SetHandlerError(exc);
      } finally {
        objLock.DecrementActive();
      }
    }
    /// <summary> 
    /// Fired when information is available about errors during data delivery.
    /// </summary>
    [Description("Fired when information is available about errors during data delivery.")]
    public event AsyncEventHandler<OAuthErrorEventArgs> OnError;
    /// <summary>
    /// Unlike the other Fire methods, the catch here does not call ReportEventError. A failing
    /// Error handler is only recorded with SetHandlerError and is never fed back into OnError,
    /// which would otherwise repeat the failure.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireError(int errorCode, string description, CancellationToken cancellationToken) {
      if (OnError == null) return;
      OAuthErrorEventArgs e = new OAuthErrorEventArgs(cancellationToken);
      // errorCode and description are copied from the engine's callback arguments as they arrive.
      e.Charset = obj.GetCharset(); e._ErrorCode = errorCode; e._Description = description;

      objLock.IncrementActive();
      try {
        Delegate[] clientsList = OnError.GetInvocationList();
        for (int _h = 0; _h < clientsList.Length; _h++) {
          AsyncEventHandler<OAuthErrorEventArgs> clientHandler = (AsyncEventHandler<OAuthErrorEventArgs>)clientsList[_h];
          // The same cancellation check as the other events, so pending Error handlers are skipped
          // once the token fires.
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => clientHandler(this, e));
        }
      } catch (Exception ex) {
        // The failure is still wrapped with code -1 before being stored on the engine.
        MailException exc = new MailException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        obj.SetHandlerError(exc);
      } finally {
        objLock.DecrementActive();
      }
    }
    /// <summary>
    /// Fired every time a header line comes in.
    /// </summary>
    [Description("Fired every time a header line comes in.")]
    public event AsyncEventHandler<OAuthHeaderEventArgs> OnHeader;
    /// <summary>
    /// Same pattern as FireConnected. It fires once per header field and value pair from the
    /// engine, and handlers cannot change the pair.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireHeader(string field, string value, CancellationToken cancellationToken) {
      if (OnHeader == null) return;
      OAuthHeaderEventArgs e = new OAuthHeaderEventArgs(cancellationToken);
      // field and value are read-only for handlers; nothing is copied back.
      e.Charset = obj.GetCharset(); e._Field = field; e._Value = value;

      objLock.IncrementActive();
      try {
        Delegate[] clientsList = OnHeader.GetInvocationList();
        for (int _h = 0; _h < clientsList.Length; _h++) {
          AsyncEventHandler<OAuthHeaderEventArgs> clientHandler = (AsyncEventHandler<OAuthHeaderEventArgs>)clientsList[_h];
          e.CancellationToken.ThrowIfCancellationRequested();
          // Each header's handlers finish before this method returns, so the engine receives the
          // next header only after they are done.
          await InvokeHandler(() => clientHandler(this, e));
        }
      } catch (Exception ex) {
        MailException exc = new MailException(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
        await ReportEventError(exc, cancellationToken);
        obj.SetHandlerError(exc);
      } finally {
        objLock.DecrementActive();
      }
    }
    /// <summary>
    /// Fires before launching a browser with the authorization URL.
    /// </summary>
    [Description("Fires before launching a browser with the authorization URL.")]
    public event AsyncEventHandler<OAuthLaunchBrowserEventArgs> OnLaunchBrowser;
    /// <summary>
    /// URL and command arrive as single-element arrays that act as by-reference arguments. Handlers
    /// see element 0 through the args, and their edits are copied back into the arrays after the
    /// loop for the engine to use.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireLaunchBrowser(string[] URL, string[] command, CancellationToken cancellationToken) {
      if (OnLaunchBrowser == null) return;
      OAuthLaunchBrowserEventArgs e = new OAuthLaunchBrowserEventArgs(cancellationToken);
      // Only element 0 is read. Passing an empty array throws IndexOutOfRangeException here,
      // before any handler runs.
      e.Charset = obj.GetCharset(); e._URL = URL[0]; e._Command = command[0];

      objLock.IncrementActive();
      try {
        Delegate[] clientsList = OnLaunchBrowser.GetInvocationList();
        for (int _h = 0; _h < clientsList.Length; _h++) {
          AsyncEventHandler<OAuthLaunchBrowserEventArgs> clientHandler = (AsyncEventHandler<OAuthLaunchBrowserEventArgs>)clientsList[_h];
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => clientHandler(this, e));
        }
      } catch (Exception ex) {
        // Edits made by handlers that finished before the failure are still in the args and still
        // reach the write-back below.
        MailException exc = new MailException(ex, -1, "An unhandled error occurred in the LaunchBrowser event handler: " + ex.Message);
        await ReportEventError(exc, cancellationToken);
        obj.SetHandlerError(exc);
      } finally {
        objLock.DecrementActive();
      }
      // This runs after the catch, so a failing or cancelled handler still lets earlier edits
      // through. If no one subscribes, the early return skips it and the arrays keep their
      // original values.
      URL[0] = e._URL; command[0] = e._Command;
    }
    /// <summary>
    /// Fired once for each log message.
    /// </summary>
    [Description("Fired once for each log message.")]
    public event AsyncEventHandler<OAuthLogEventArgs> OnLog;
    /// <summary>
    /// Same pattern as FireConnected. logLevel, message and logType are passed through without
    /// filtering, so any level filtering must happen in the engine or in the handler.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken) {
      if (OnLog == null) return;
      OAuthLogEventArgs e = new OAuthLogEventArgs(cancellationToken);
      // All three log values are copied before the active marker is raised.
      e.Charset = obj.GetCharset(); e._LogLevel = logLevel; e._Message = message; e._LogType = logType;

      objLock.IncrementActive();
      try {
        Delegate[] clientsList = OnLog.GetInvocationList();
        for (int _h = 0; _h < clientsList.Length; _h++) {
          AsyncEventHandler<OAuthLogEventArgs> clientHandler = (AsyncEventHandler<OAuthLogEventArgs>)clientsList[_h];
          e.CancellationToken.ThrowIfCancellationRequested();
          // Awaiting each log handler slows the engine's progress by the time each handler takes.
          await InvokeHandler(() => clientHandler(this, e));
        }
      } catch (Exception ex) {
        MailException exc = new MailException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
        await ReportEventError(exc, cancellationToken);
        obj.SetHandlerError(exc);
      } finally {
        objLock.DecrementActive();
      }
    }
    /// <summary>
    /// Fired when a redirection is received from the server.
    /// </summary>
    [Description("Fired when a redirection is received from the server.")]
    public event AsyncEventHandler<OAuthRedirectEventArgs> OnRedirect;
    /// <summary>
    /// accept[0] carries the engine's initial decision to handlers, and the final value in the args
    /// is written back after the loop. Handlers can therefore overturn the default, and later
    /// handlers see earlier handlers' changes.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireRedirect(string location, bool[] accept, CancellationToken cancellationToken) {
      if (OnRedirect == null) return;
      OAuthRedirectEventArgs e = new OAuthRedirectEventArgs(cancellationToken);
      // The initial accept value is read from element 0, so the array must contain at least one
      // element.
      e.Charset = obj.GetCharset(); e._Location = location; e._Accept = accept[0];

      objLock.IncrementActive();
      try {
        Delegate[] clientsList = OnRedirect.GetInvocationList();
        for (int _h = 0; _h < clientsList.Length; _h++) {
          AsyncEventHandler<OAuthRedirectEventArgs> clientHandler = (AsyncEventHandler<OAuthRedirectEventArgs>)clientsList[_h];
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => clientHandler(this, e));
        }
      } catch (Exception ex) {
        MailException exc = new MailException(ex, -1, "An unhandled error occurred in the Redirect event handler: " + ex.Message);
        await ReportEventError(exc, cancellationToken);
        obj.SetHandlerError(exc);
      } finally {
        objLock.DecrementActive();
      }
      // Written back even after a handler failure, because the catch has already handled it. If
      // there are no subscribers, the early return leaves accept untouched.
      accept[0] = e._Accept;
    }
    /// <summary>
    /// Fired when the user is redirected to the embedded web server.
    /// </summary>
    [Description("Fired when the user is redirected to the embedded web server.")]
    public event AsyncEventHandler<OAuthReturnURLEventArgs> OnReturnURL;
    /// <summary>
    /// URLPath and queryString are inputs only. responseHeaders and responseBody are single-element
    /// arrays, and handlers can replace them to shape the reply; the values are copied back after
    /// the loop.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireReturnURL(string URLPath, string queryString, string[] responseHeaders, string[] responseBody, CancellationToken cancellationToken) {
      if (OnReturnURL == null) return;
      OAuthReturnURLEventArgs e = new OAuthReturnURLEventArgs(cancellationToken);
      // Element 0 of each array seeds the args, so handlers start from the engine's proposed
      // headers and body.
      e.Charset = obj.GetCharset(); e._URLPath = URLPath; e._QueryString = queryString; e._ResponseHeaders = responseHeaders[0]; e._ResponseBody = responseBody[0];

      objLock.IncrementActive();
      try {
        Delegate[] clientsList = OnReturnURL.GetInvocationList();
        for (int _h = 0; _h < clientsList.Length; _h++) {
          AsyncEventHandler<OAuthReturnURLEventArgs> clientHandler = (AsyncEventHandler<OAuthReturnURLEventArgs>)clientsList[_h];
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => clientHandler(this, e));
        }
      } catch (Exception ex) {
        MailException exc = new MailException(ex, -1, "An unhandled error occurred in the ReturnURL event handler: " + ex.Message);
        await ReportEventError(exc, cancellationToken);
        obj.SetHandlerError(exc);
      } finally {
        objLock.DecrementActive();
      }
      // Both arrays are updated together, after all handlers have run or the loop has stopped on a
      // failure.
      responseHeaders[0] = e._ResponseHeaders; responseBody[0] = e._ResponseBody;
    }
    /// <summary>
    /// Fired for every cookie set by the server.
    /// </summary>
    [Description("Fired for every cookie set by the server.")]
    public event AsyncEventHandler<OAuthSetCookieEventArgs> OnSetCookie;
    /// <summary>
    /// Same pattern as FireConnected. It fires once per cookie, and none of the cookie fields are
    /// copied back.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireSetCookie(string name, string value, string expires, string domain, string path, bool secure, CancellationToken cancellationToken) {
      if (OnSetCookie == null) return;
      OAuthSetCookieEventArgs e = new OAuthSetCookieEventArgs(cancellationToken);
      // All cookie attributes, including the secure flag, are copied from the engine's callback
      // arguments.
      e.Charset = obj.GetCharset(); e._Name = name; e._Value = value; e._Expires = expires; e._Domain = domain; e._Path = path; e._Secure = secure;

      objLock.IncrementActive();
      try {
        Delegate[] clientsList = OnSetCookie.GetInvocationList();
        for (int _h = 0; _h < clientsList.Length; _h++) {
          AsyncEventHandler<OAuthSetCookieEventArgs> clientHandler = (AsyncEventHandler<OAuthSetCookieEventArgs>)clientsList[_h];
          e.CancellationToken.ThrowIfCancellationRequested();
          // SetCookie handlers run one at a time in subscription order.
          await InvokeHandler(() => clientHandler(this, e));
        }
      } catch (Exception ex) {
        MailException exc = new MailException(ex, -1, "An unhandled error occurred in the SetCookie event handler: " + ex.Message);
        await ReportEventError(exc, cancellationToken);
        obj.SetHandlerError(exc);
      } finally {
        objLock.DecrementActive();
      }
    }
    /// <summary> 
    /// Fired after the server presents its certificate to the client.
    /// </summary>
    [Description("Fired after the server presents its certificate to the client.")]
    public event AsyncEventHandler<OAuthSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;
    /// <summary>
    /// certEncoded is exposed as raw bytes. accept[0] seeds the args' Accept flag, and whatever
    /// value is left after the handlers is written back for the engine's certificate decision.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, CancellationToken cancellationToken) {
      if (OnSSLServerAuthentication == null) return;
      OAuthSSLServerAuthenticationEventArgs e = new OAuthSSLServerAuthenticationEventArgs(cancellationToken);
      // The initial accept value comes from the engine, so with no handler changing it the
      // engine's own verdict stands.
      e.Charset = obj.GetCharset(); e._CertEncodedB = certEncoded; e._CertSubject = certSubject; e._CertIssuer = certIssuer; e._Status = status; e._Accept = accept[0];

      objLock.IncrementActive();
      try {
        Delegate[] clientsList = OnSSLServerAuthentication.GetInvocationList();
        for (int _h = 0; _h < clientsList.Length; _h++) {
          AsyncEventHandler<OAuthSSLServerAuthenticationEventArgs> clientHandler = (AsyncEventHandler<OAuthSSLServerAuthenticationEventArgs>)clientsList[_h];
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => clientHandler(this, e));
        }
      } catch (Exception ex) {
        MailException exc = new MailException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
        await ReportEventError(exc, cancellationToken);
        // If the handler failed, the engine is told through SetHandlerError. The accept value is
        // still written back below.
        obj.SetHandlerError(exc);
      } finally {
        objLock.DecrementActive();
      }
      // Written back even when a handler threw. If there are no subscribers, the early return
      // leaves accept as the engine set it.
      accept[0] = e._Accept;
    }
    /// <summary>
    /// Fired when secure connection progress messages are available.
    /// </summary>
    [Description("Fired when secure connection progress messages are available.")]
    public event AsyncEventHandler<OAuthSSLStatusEventArgs> OnSSLStatus;
    /// <summary>
    /// Same pattern as FireConnected, carrying a single message string from the engine to handlers.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireSSLStatus(string message, CancellationToken cancellationToken) {
      if (OnSSLStatus == null) return;
      OAuthSSLStatusEventArgs e = new OAuthSSLStatusEventArgs(cancellationToken);
      // Only message and Charset are populated.
      e.Charset = obj.GetCharset(); e._Message = message;

      objLock.IncrementActive();
      try {
        Delegate[] clientsList = OnSSLStatus.GetInvocationList();
        for (int _h = 0; _h < clientsList.Length; _h++) {
          AsyncEventHandler<OAuthSSLStatusEventArgs> clientHandler = (AsyncEventHandler<OAuthSSLStatusEventArgs>)clientsList[_h];
          e.CancellationToken.ThrowIfCancellationRequested();
          // Handlers may post to InvokeThrough's context, so status messages can be shown on a UI
          // thread.
          await InvokeHandler(() => clientHandler(this, e));
        }
      } catch (Exception ex) {
        MailException exc = new MailException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
        await ReportEventError(exc, cancellationToken);
        obj.SetHandlerError(exc);
      } finally {
        objLock.DecrementActive();
      }
    }
    /// <summary>
    /// Fired when a document starts transferring (after the headers).
    /// </summary>
    [Description("Fired when a document starts transferring (after the headers).")]
    public event AsyncEventHandler<OAuthStartTransferEventArgs> OnStartTransfer;
    /// <summary>
    /// Same pattern as FireEndTransfer. Handlers receive only direction.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireStartTransfer(int direction, CancellationToken cancellationToken) {
      if (OnStartTransfer == null) return;
      OAuthStartTransferEventArgs e = new OAuthStartTransferEventArgs(cancellationToken);
      // The args are built exactly as in FireEndTransfer, so handlers can pair start and end
      // notifications by direction.
      e.Charset = obj.GetCharset(); e._Direction = direction;

      objLock.IncrementActive();
      try {
        Delegate[] clientsList = OnStartTransfer.GetInvocationList();
        for (int _h = 0; _h < clientsList.Length; _h++) {
          AsyncEventHandler<OAuthStartTransferEventArgs> clientHandler = (AsyncEventHandler<OAuthStartTransferEventArgs>)clientsList[_h];
          e.CancellationToken.ThrowIfCancellationRequested();
          // A handler that takes a long time delays the transfer's start, because the engine
          // awaits this method.
          await InvokeHandler(() => clientHandler(this, e));
        }
      } catch (Exception ex) {
        MailException exc = new MailException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
        await ReportEventError(exc, cancellationToken);
        obj.SetHandlerError(exc);
      } finally {
        objLock.DecrementActive();
      }
    }
    /// <summary>
    /// Fired when the HTTP status line is received from the server.
    /// </summary>
    [Description("Fired when the HTTP status line is received from the server.")]
    public event AsyncEventHandler<OAuthStatusEventArgs> OnStatus;
    /// <summary>
    /// Same pattern as FireConnected. HTTPVersion, statusCode and description come from the
    /// engine's callback and are read-only for handlers.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireStatus(string HTTPVersion, int statusCode, string description, CancellationToken cancellationToken) {
      if (OnStatus == null) return;
      OAuthStatusEventArgs e = new OAuthStatusEventArgs(cancellationToken);
      // HTTPVersion is kept as a string, with no parsing or validation.
      e.Charset = obj.GetCharset(); e._HTTPVersion = HTTPVersion; e._StatusCode = statusCode; e._Description = description;

      objLock.IncrementActive();
      try {
        Delegate[] clientsList = OnStatus.GetInvocationList();
        for (int _h = 0; _h < clientsList.Length; _h++) {
          AsyncEventHandler<OAuthStatusEventArgs> clientHandler = (AsyncEventHandler<OAuthStatusEventArgs>)clientsList[_h];
          e.CancellationToken.ThrowIfCancellationRequested();
          // Status handlers finish before this method returns to the engine.
          await InvokeHandler(() => clientHandler(this, e));
        }
      } catch (Exception ex) {
        MailException exc = new MailException(ex, -1, "An unhandled error occurred in the Status event handler: " + ex.Message);
        await ReportEventError(exc, cancellationToken);
        obj.SetHandlerError(exc);
      } finally {
        objLock.DecrementActive();
      }
    }
    /// <summary>
    /// Fired while a document transfers (delivers document).
    /// </summary>
    [Description("Fired while a document transfers (delivers document).")]
    public event AsyncEventHandler<OAuthTransferEventArgs> OnTransfer;
    /// <summary>
    /// Same pattern as FireConnected. text is passed as a raw byte array through _TextB, and
    /// bytesTransferred is a long, so counts above the int range are kept. Nothing is copied back.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, CancellationToken cancellationToken) {
      if (OnTransfer == null) return;
      OAuthTransferEventArgs e = new OAuthTransferEventArgs(cancellationToken);
      // percentDone is passed through as computed by the engine and is not validated here.
      e.Charset = obj.GetCharset(); e._Direction = direction; e._BytesTransferred = bytesTransferred; e._PercentDone = percentDone; e._TextB = text;

      objLock.IncrementActive();
      try {
        Delegate[] clientsList = OnTransfer.GetInvocationList();
        for (int _h = 0; _h < clientsList.Length; _h++) {
          AsyncEventHandler<OAuthTransferEventArgs> clientHandler = (AsyncEventHandler<OAuthTransferEventArgs>)clientsList[_h];
          e.CancellationToken.ThrowIfCancellationRequested();
          // Transfer handlers are awaited per chunk, so slow handlers slow the transfer.
          await InvokeHandler(() => clientHandler(this, e));
        }
      } catch (Exception ex) {
        MailException exc = new MailException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
        await ReportEventError(exc, cancellationToken);
        obj.SetHandlerError(exc);
      } finally {
        objLock.DecrementActive();
      }
    }

    /// <summary>
    /// Raises OnError for a handler failure from another event. It does not raise the active marker
    /// or check cancellation, and Charset is not set on these args. Any exception from an Error
    /// handler is swallowed, so a second failure cannot hide the original one, which the caller
    /// still records with SetHandlerError.
    /// </summary>
    private async Task ReportEventError(MailException ce, CancellationToken cancellationToken) {
      if (OnError == null) return;
      OAuthErrorEventArgs args = new OAuthErrorEventArgs(cancellationToken);
      // The code and message come from the wrapping MailException, so OnError sees -1 and the
      // event-specific message.
      args._ErrorCode = ce.GetErrorCode(); args._Description = ce.GetErrorMessage();
      try {
        Delegate[] clientsList = OnError.GetInvocationList();
        for (int _h = 0; _h < clientsList.Length; _h++) {
          AsyncEventHandler<OAuthErrorEventArgs> clientHandler = (AsyncEventHandler<OAuthErrorEventArgs>)clientsList[_h];
          await InvokeHandler(() => clientHandler(this, args));
        }
      } catch (Exception) { }
    }
    /// <summary>
    /// Read once per handler call in InvokeHandler. Changing it affects handlers from their next
    /// invocation onward.
    /// </summary>
    private SynchronizationContext invoker = null;
    [DefaultValue((string)null)]
    [Browsable(true)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public SynchronizationContext InvokeThrough {
      get { return invoker; } 
      set {
        invoker = value;
      }
    }
    /// <summary>
    /// When a different context is set, the handler is posted there. The TaskCompletionSource
    /// receives the handler's own Task, or the exception it threw synchronously. The outer await
    /// waits for the post to run, and the inner await waits for the handler to finish.
    /// RunContinuationsAsynchronously keeps the awaiting continuation from running inline inside
    /// the posted callback on the target context's thread.
    /// </summary>
    private async Task InvokeHandler(Func<Task> invoke) {
      SynchronizationContext s = invoker;
      // When the target is already the current context, posting is skipped and the handler runs
      // inline.
      if (s != null && s != SynchronizationContext.Current) {
        var posted = new TaskCompletionSource<Task>(TaskCreationOptions.RunContinuationsAsynchronously);
        s.Post(state => {
          // TrySetResult stores the handler's Task, not its result, so a handler that faults later
          // surfaces at the inner await.
          try { posted.TrySetResult(invoke()); }
          catch (Exception e) { posted.TrySetException(e); }
        }, null);
        await (await posted.Task);
        return;
      }
      await invoke();
    }

    /// <summary> 
    /// Gets or sets an object that can be used to synchronize access to this component. 
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      // Both directions delegate to the engine, which owns the synchronization object.
      get { return obj.GetSyncRoot(); }
      set { obj.SetSyncRoot(value); }
    }
    /// <summary>
    /// The access token returned by the authorization server.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    [Category("OAuth")]
    [Description("The access token returned by the authorization server.")]
    public string AccessToken {
      // Reads and writes through the engine's GetAuthorizationCode and SetAuthorizationCode. The
      // constructor seeds it with "", matching DefaultValue(""). Like every property here, a
      // MailException from the engine is rethrown as IPWorksException tagged "OAuth".
      get {
        try {
          return obj.GetAuthorizationCode();
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
      // The value is passed to the engine unchanged, so null handling is left to the engine.
      set {
        try {
          obj.SetAuthorizationCode(value);
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// The lifetime of the access token.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [DefaultValue(0)]
    [Category("OAuth")]
    [Description("The lifetime of the access token.")]
    public int AccessTokenExp {
      // Read-only, with no setter. The value comes from GetPollIntervalMs and is returned without
      // conversion.
      get {
        try {
          return obj.GetPollIntervalMs();
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// The authorization code that is exchanged for an access token.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [Category("OAuth")]
    [Description("The authorization code that is exchanged for an access token.")]
    public string AuthorizationCode {
      // Backed by GetUserName and SetUserName. The constructor does not seed it, so its starting
      // value is whatever the engine starts with.
      get {
        try {
          return obj.GetUserName();
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
      set {
        try {
          obj.SetUserName(value);
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// The scope request or response parameter used during authorization.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    [Category("OAuth")]
    [Description("The scope request or response parameter used during authorization.")]
    public string AuthorizationScope {
      // Backed by GetScope and SetScope, seeded with "" in the constructor.
      get {
        try {
          return obj.GetScope();
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
      set {
        try {
          obj.SetScope(value);
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// The Id of the client assigned when registering the application.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    [Category("OAuth")]
    [Description("The Id of the client assigned when registering the application.")]
    public string ClientId {
      // Backed by GetClientId and SetClientId, seeded with "".
      get {
        try {
          return obj.GetClientId();
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
      set {
        try {
          obj.SetClientId(value);
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// The type of client that is requesting authorization.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(OAuthClientProfiles.ocpApplication)]
    [Category("OAuth")]
    [Description("The type of client that is requesting authorization.")]
    public OAuthClientProfiles ClientProfile {
      // The engine stores an int. The cast to and from OAuthClientProfiles does no range check, so
      // an undefined number becomes an enum value with no name instead of an error.
      get {
        try {
          return (OAuthClientProfiles)obj.GetGrantType();
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
      set {
        try {
          obj.SetGrantType((int)value);
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// The secret value for the client assigned when registering the application.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    [Category("OAuth")]
    [Description("The secret value for the client assigned when registering the application.")]
    public string ClientSecret {
      // Backed by GetClientSecret and SetClientSecret, seeded with "". The getter returns the
      // stored value as it is.
      get {
        try {
          return obj.GetClientSecret();
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
      set {
        try {
          obj.SetClientSecret(value);
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// Whether the component is connected.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [DefaultValue(false)]
    [Category("OAuth")]
    [Description("Whether the component is connected.")]
    public bool Connected {
      // Read-only. It reports the engine's IsHttp2Available result.
      get {
        try {
          return obj.IsHttp2Available();
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// A collection of cookies.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("OAuth")]
    [Description("A collection of cookies.")]
    public HTTPCookieList Cookies {
      // Each get returns a new HTTPCookieList wrapped around the engine's collection. Two reads
      // give different wrapper objects over the same engine state.
      get {
        try {
          return new HTTPCookieList(obj.GetCookies(), false);
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// A set of properties related to firewall access.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("OAuth")]
    [Description("A set of properties related to firewall access.")]
    public Firewall Firewall {
      // A null engine value maps to a null Firewall and back. A non-null value is wrapped on get
      // and unwrapped with Unwrap on set.
      get {
        try {
          FirewallSettings val = obj.GetFirewall();
          return (val == null) ? null : new Firewall(val);
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
      set {
        try {
          obj.SetFirewall((value == null) ? (FirewallSettings)null : value.Unwrap());
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// Designer hook. ShouldSerializeFirewall tells the code generator to write Firewall only when
    /// it is non-null, and each check builds a new wrapper through the getter.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeFirewall() { return this.Firewall != null; }
    /// <summary>
    /// Determines what happens when the server issues a redirect.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(OAuthFollowRedirects.frNever)]
    [Category("OAuth")]
    [Description("Determines what happens when the server issues a redirect.")]
    public OAuthFollowRedirects FollowRedirects {
      // Stored as an int in the engine's redirect mode. The constructor seeds 0, which matches
      // DefaultValue(frNever).
      get {
        try {
          return (OAuthFollowRedirects)obj.GetRedirectMode();
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
      set {
        try {
          obj.SetRedirectMode((int)value);
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// The OAuth grant type used to acquire an OAuth access token.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(OAuthGrantTypes.ogtAuthorizationCode)]
    [Category("OAuth")]
    [Description("The OAuth grant type used to acquire an OAuth access token.")]
    public OAuthGrantTypes GrantType {
      // The getter reads GetAuthState2 and the setter writes SetAuthState. The constructor seeds
      // the setter side with 0, which matches DefaultValue(ogtAuthorizationCode).
      get {
        try {
          return (OAuthGrantTypes)obj.GetAuthState2();
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
      set {
        try {
          obj.SetAuthState((int)value);
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// The current status of the component.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [DefaultValue(true)]
    [Category("OAuth")]
    [Description("The current status of the component.")]
    public bool Idle {
      // Read-only. It reports the engine's IsAuthNone result, and DefaultValue(true) is what the
      // designer treats as the unchanged state.
      get {
        try {
          return obj.IsAuthNone();
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [Category("OAuth")]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    public string LocalHost {
      // Forwards to the engine's local host without validation.
      get {
        try {
          return obj.GetLocalHost();
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
      set {
        try {
          obj.SetLocalHost(value);
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// Other headers as determined by the user (optional).
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [Category("OAuth")]
    [Description("Other headers as determined by the user (optional).")]
    public string OtherHeaders {
      // Backed by the engine's GetCookieValue and SetCookieValue.
      get {
        try {
          return obj.GetCookieValue();
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
      set {
        try {
          obj.SetCookieValue(value);
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// The parameters to be included in the request to the authorization server or received in the response.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("OAuth")]
    [Description("The parameters to be included in the request to the authorization server or received in the response.")]
    public OAuthParamList Params {
      // Each get returns a new OAuthParamList over the engine's extra-parameter collection.
      // AddParam and GetParam reach the same state through the engine.
      get {
        try {
          return new OAuthParamList(obj.GetExtraParameters(), false);
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// A set of properties related to proxy access.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("OAuth")]
    [Description("A set of properties related to proxy access.")]
    public Proxy Proxy {
      get {
        try {
          // Null maps to null in both directions, like Firewall, using ProxySettings as the engine
          // type.
          ProxySettings val = obj.GetProxyState();
          return (val == null) ? null : new Proxy(val);
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
      set {
        try {
          obj.SetProxyState((value == null) ? (ProxySettings)null : value.Unwrap());
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// The Proxy value is serialized only when non-null, and each check builds a new wrapper.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeProxy() { return this.Proxy != null; }
    /// <summary>
    /// The refresh token received from or sent to the authorization server.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    [Category("OAuth")]
    [Description("The refresh token received from or sent to the authorization server.")]
    public string RefreshToken {
      // Backed by GetServerAuthUrl and SetServerAuthUrl, seeded with "" in the constructor.
      get {
        try {
          return obj.GetServerAuthUrl();
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
      set {
        try {
          obj.SetServerAuthUrl(value);
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// The URL where the user (browser) returns after authenticating.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    [Category("OAuth")]
    [Description("The URL where the user (browser) returns after authenticating.")]
    public string ReturnURL {
      // Backed by GetServerTokenUrl and SetServerTokenUrl, seeded with "".
      get {
        try {
          return obj.GetServerTokenUrl();
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
      set {
        try {
          obj.SetServerTokenUrl(value);
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// The URL of the authorization server.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    [Category("OAuth")]
    [Description("The URL of the authorization server.")]
    public string ServerAuthURL {
      // Backed by GetAuthorizationUri and SetAuthorizationUri, seeded with "".
      get {
        try {
          return obj.GetAuthorizationUri();
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
      set {
        try {
          obj.SetAuthorizationUri(value);
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// The URL used to obtain the access token.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    [Category("OAuth")]
    [Description("The URL used to obtain the access token.")]
    public string ServerTokenURL {
      // Backed by GetTokenUri and SetTokenUri, seeded with "".
      get {
        try {
          return obj.GetTokenUri();
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
      set {
        try {
          obj.SetTokenUri(value);
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [Category("OAuth")]
    [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
    public Certificate SSLAcceptServerCert {
      get {
        try {
          // The engine holds a Certificate2. Get wraps it in a new Certificate, set stores the
          // unwrapped value, and null passes through in both directions.
          Certificate2 val = obj.GetAcceptedServerCert();
          return (val == null) ? null : new Certificate(val);
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
      set {
        try {
          obj.SetAcceptedServerCert((value == null) ? (Certificate2)null : value.Unwrap());
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// The accepted server certificate is serialized only when one is set.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }
    /// <summary>
    /// The certificate to be used during Secure Sockets Layer (SSL) negotiation.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [Category("OAuth")]
    [Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
    public Certificate SSLCert {
      get {
        try {
          // Same wrapping as SSLAcceptServerCert, over the engine's client certificate.
          Certificate2 val = obj.GetSslCert();
          return (val == null) ? null : new Certificate(val);
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
      set {
        try {
          obj.SetSslCert((value == null) ? (Certificate2)null : value.Unwrap());
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// The client certificate is serialized only when non-null.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLCert() { return SSLCert != null; }
    /// <summary>
    /// The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(OAuthSSLProviders.sslpAutomatic)]
    [Category("OAuth")]
    [Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")]
    public OAuthSSLProviders SSLProvider {
      get {
        try {
          // The int round-trips through OAuthSSLProviders without a range check. The constructor
          // seeds 0, which matches DefaultValue(sslpAutomatic).
          return (OAuthSSLProviders)obj.GetSslProvider();
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
      set {
        try {
          obj.SetSslProvider((int)value);
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// The server certificate for the last established connection.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    [Category("OAuth")]
    [Description("The server certificate for the last established connection.")]
    public Certificate SSLServerCert {
      get {
        try {
          // Read-only and wrapped fresh on each get. It is null until the engine has a server
          // certificate.
          Certificate2 val = obj.GetServerCert();
          return (val == null) ? null : new Certificate(val);
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// Always false, so the designer never writes this read-only, connection-specific value.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLServerCert() { return false; }
    /// <summary>
    /// The timeout for the component.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(60)]
    [Category("OAuth")]
    [Description("The timeout for the component.")]
    public int Timeout {
      get {
        try {
          // Passed straight to the engine, with no range check here; the constructor seeds 60.
          return obj.GetTimeout();
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
      set {
        try {
          obj.SetTimeout(value);
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// The contents of the last response from the server.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Category("OAuth")]
    [Description("The contents of the last response from the server.")]
    public byte[] TransferredDataB {
      get {
        try {
          // Returns the engine's GetRequestBody bytes directly, without copying or decoding.
          return obj.GetRequestBody();
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// The contents of the last response from the server.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [Category("OAuth")]
    [Description("The contents of the last response from the server.")]
    public string TransferredData {
      get {
        try {
          // Decodes the same bytes as TransferredDataB using the engine's current charset.
          // Changing the charset changes the string for the same bytes.
          return TextCodec.DecodeText(obj.GetRequestBody(), obj.GetCharset());
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// The full set of headers as received from the server.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [DefaultValue("")]
    [Category("OAuth")]
    [Description("The full set of headers as received from the server.")]
    public string TransferredHeaders {
      get {
        try {
          // Read-only. It returns the engine's GetRawData string as is.
          return obj.GetRawData();
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// Whether Proof Key for Code Exchange (PKCE) should be used.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(false)]
    [Category("OAuth")]
    [Description("Whether Proof Key for Code Exchange (PKCE) should be used.")]
    public bool UsePKCE {
      get {
        try {
          // Backed by the engine's response-type flag, which the constructor seeds with false,
          // matching DefaultValue(false).
          return obj.IsResponseTypeSet();
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
      set {
        try {
          obj.SetResponseType(value);
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// The local port on which the embedded web server listens.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(0)]
    [Category("OAuth")]
    [Description("The local port on which the embedded web server listens.")]
    public int WebServerPort {
      get {
        try {
          // Backed by GetFlowState and SetFlowState. The constructor seeds 0, matching
          // DefaultValue(0).
          return obj.GetFlowState();
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
      set {
        try {
          obj.SetFlowState(value);
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// The certificate with the private key to use when a Secure Sockets Layer (SSL) is enabled.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [Category("OAuth")]
    [Description("The certificate with the private key to use when a Secure Sockets Layer (SSL) is enabled.")]
    public Certificate WebServerSSLCert {
      get {
        try {
          // Backed by the engine's service-account-key slot, with the same null-preserving wrap
          // and unwrap as the other certificate properties.
          Certificate2 val = obj.GetServiceAccountKey();
          return (val == null) ? null : new Certificate(val);
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
      set {
        try {
          obj.SetServiceAccountKey((value == null) ? (Certificate2)null : value.Unwrap());
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }
    /// <summary>
    /// The web server certificate is serialized only when set.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeWebServerSSLCert() { return WebServerSSLCert != null; }
    /// <summary>
    /// Whether the web server requires Secure Sockets Layer (SSL) connections.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(false)]
    [Category("OAuth")]
    [Description("Whether the web server requires Secure Sockets Layer (SSL) connections.")]
    public bool WebServerSSLEnabled {
      get {
        try {
          // Backed by IsFlowActive and SetFlowActive, seeded with false in the constructor.
          return obj.IsFlowActive();
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
      set {
        try {
          obj.SetFlowActive(value);
        } catch (MailException e) {
          throw new IPWorksException(e, "OAuth");
        }
      }
    }

    /// <summary>
    /// Adds a cookie to the Cookies collection.
    /// </summary>
    public Task AddCookie(string cookieName, string cookieValue) {
      // Passes CancellationToken.None, so this overload cannot be cancelled.
      return AddCookie(cookieName, cookieValue, CancellationToken.None);
    }
    
    /// <summary>
    /// Adds a cookie to the Cookies collection.
    /// </summary>
    /// <remarks>
    /// Adds a cookie to the Cookies collection.
    /// </remarks>
    /// <param name="cookieName"> The name of the cookie.</param>
    /// <param name="cookieValue"> The value of the cookie.</param>
        public async Task AddCookie(string cookieName, string cookieValue, CancellationToken cancellationToken) {
      // Each public method follows the same sequence. It rejects calls after disposal, takes a
      // local copy of the engine, runs RTKCheck before waiting for the lock, and awaits the lock
      // with the caller's token. It then installs that token on the engine, awaits the engine
      // call, and in finally clears the token and releases the lock.
      if (disposed) throw new ObjectDisposedException("OAuth");
      // The local copy keeps one engine reference for the whole call, even if the field is
      // replaced concurrently.
      OAuthClient localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("OAuth");
      // A license failure throws here, before the lock is requested, so nothing has to be
      // released.
      RTKCheck();
            
      // WaitForLockAsync can return false. The engine call below still runs, but without acquiring
      // the key or installing the token, and the finally block releases nothing.
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        // The engine observes this token during the call, which is how the caller's cancellation
        // reaches the network work.
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.SetCookieAsync(cookieName, cookieValue);
      }
      catch (MailException e) {
        // A cancellation hidden anywhere in the MailException's inner chain is rethrown as is. Any
        // other engine failure becomes IPWorksException.
        CheckCancelException(e); throw new IPWorksException(e, "OAuth");
      }
      finally {
        // The token is reset only if this call installed it and the engine has not been disposed
        // meanwhile. ReleaseCurrentKey receives entered so it releases only what was acquired.
        if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    /// Adds a parameter to the Params collection.
    /// </summary>
    public Task AddParam(string paramName, string paramValue) {
      // Passes CancellationToken.None to the cancellable overload.
      return AddParam(paramName, paramValue, CancellationToken.None);
    }
    
    /// <summary>
    /// Adds a parameter to the Params collection.
    /// </summary>
    /// <param name="paramName"> The name of the parameter.</param>
    /// <param name="paramValue"> The value of the parameter.</param>
        public async Task AddParam(string paramName, string paramValue, CancellationToken cancellationToken) {
      // Same disposal, license and lock sequence as AddCookie.
      if (disposed) throw new ObjectDisposedException("OAuth");
      OAuthClient localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("OAuth");
      RTKCheck();
            
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        // The name and value go to the engine's parameter store, which is the same collection the
        // Params property wraps.
        await localObj.SetParameterAsync(paramName, paramValue);
      }
      catch (MailException e) {
        CheckCancelException(e); throw new IPWorksException(e, "OAuth");
      }
      finally {
        if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    /// This method sets or retrieves a configuration setting for the component.
    /// </summary>
    /// <param name="configurationString"> A string containing the configuration setting.</param>
    public Task<string> Config(string configurationString) {
      // default for CancellationToken is CancellationToken.None, so this matches the other
      // non-cancellable overloads.
      return Config(configurationString, default);
    }
    
    /// <summary>
    /// A few keys are answered locally, before RTKCheck and without the lock, so they work even
    /// when the runtime license check would fail. The exact match is ordinal, so "buildinfo" goes
    /// to the engine instead. Any other string is forwarded to ConfigAsync under the usual lock
    /// sequence.
    /// </summary>
    public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
      if (disposed) throw new ObjectDisposedException("OAuth");
      OAuthClient localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("OAuth");
      // NodeIdProvider supplies the value, and the engine is not consulted.
      if (configurationString == "NodeID") return (NodeIdProvider.GetNodeId());
      if (configurationString == "BuildInfo") return "26.0.9785";
      if (configurationString == "MajorVersion") return "26";
      // License details come from LicenseHelper using the current rtk, which may still be null
      // here.
      if (configurationString=="LicenseInfo") return (LicenseHelper.GetLicenseInfo(75, typeof(OAuth), rtk, ""));
      // The FIPS license is checked only when setting the option. The string must trimmed-start
      // with UseFIPSCompliantAPI (case-insensitive) and contain '=' after position 0. For example,
      // " usefipscompliantapi=true" triggers the check, while the bare query "UseFIPSCompliantAPI"
      // does not.
      if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) == true && configurationString.IndexOf('=') > 0)
      LicenseHelper.CheckFipsLicense(rtk);
      RTKCheck();
            
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        // The engine's answer is returned as the Task's result.
        return await localObj.ConfigAsync(configurationString);
      }
      catch (MailException e) {
        CheckCancelException(e); throw new IPWorksException(e, "OAuth");
      }
      finally {
        if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    /// This method allows the processing of any pending events.
    /// </summary>
    public Task DoEvents() {
      // Passes CancellationToken.None to the cancellable overload.
      return DoEvents(CancellationToken.None);
    }
    
    /// <summary>
    /// This method allows the processing of any pending events.
    /// </summary>
        public async Task DoEvents(CancellationToken cancellationToken) {
      // Same disposal, license and lock sequence as AddCookie.
      if (disposed) throw new ObjectDisposedException("OAuth");
      OAuthClient localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("OAuth");
      RTKCheck();
            
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        // Pending engine work runs while this caller holds the lock, so event callbacks raised by
        // it run inside this call.
        await localObj.DoEventsAsync();
      }
      catch (MailException e) {
        CheckCancelException(e); throw new IPWorksException(e, "OAuth");
      }
      finally {
        if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    /// Gets the authorization from the server.
    /// </summary>
    public Task<string> GetAuthorization() {
      // Passes CancellationToken.None, so this overload cannot be cancelled.
      return GetAuthorization(CancellationToken.None);
    }
    
    /// <summary>
    /// Gets the authorization from the server.
    /// </summary>
    public async Task<string> GetAuthorization(CancellationToken cancellationToken) {
      // Same sequence as AddCookie. The lock is held for the whole token exchange, so other public
      // calls wait until it finishes.
      if (disposed) throw new ObjectDisposedException("OAuth");
      OAuthClient localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("OAuth");
      RTKCheck();
            
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        // The string produced by the engine's GetTokenAsync is the method's result.
        return await localObj.GetTokenAsync();
      }
      catch (MailException e) {
        CheckCancelException(e); throw new IPWorksException(e, "OAuth");
      }
      finally {
        if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    /// Returns the authorization URL.
    /// </summary>
    public Task<string> GetAuthorizationURL() {
      // Passes CancellationToken.None to the cancellable overload.
      return GetAuthorizationURL(CancellationToken.None);
    }
    
    /// <summary>
    /// Returns the authorization URL.
    /// </summary>
    /// <remarks>
    /// This method returns the authorization url. This method is useful when displaying the authorization url to the user is desired instead of automatically launching the browser.
    /// </remarks>
    
    public async Task<string> GetAuthorizationURL(CancellationToken cancellationToken) {
      // Same disposal, license and lock sequence as AddCookie.
      if (disposed) throw new ObjectDisposedException("OAuth");
      OAuthClient localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("OAuth");
      RTKCheck();
            
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        // The URL is the string returned by the engine's GetSecretAsync.
        return await localObj.GetSecretAsync();
      }
      catch (MailException e) {
        CheckCancelException(e); throw new IPWorksException(e, "OAuth");
      }
      finally {
        if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    /// Gets a parameter from the Params collection.
    /// </summary>
    public Task<string> GetParam(string paramName) {
      // Passes CancellationToken.None to the cancellable overload.
      return GetParam(paramName, CancellationToken.None);
    }
    
    /// <summary>
    /// Gets a parameter from the Params collection.
    /// </summary>
    /// <returns> The value of the parameter.</returns>
    /// <param name="paramName"> Name of the parameter to retrieve.</param>
    public async Task<string> GetParam(string paramName, CancellationToken cancellationToken) {
      // Same sequence as AddCookie. It reads from the same parameter store that AddParam writes
      // and Params wraps.
      if (disposed) throw new ObjectDisposedException("OAuth");
      OAuthClient localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("OAuth");
      RTKCheck();
            
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        // Whatever the engine returns for the name, including for a name never added, is passed
        // through as the result.
        return await localObj.GetParameterAsync(paramName);
      }
      catch (MailException e) {
        CheckCancelException(e); throw new IPWorksException(e, "OAuth");
      }
      finally {
        if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    /// Interrupt the current method.
    /// </summary>
    public Task Interrupt() {
      // Passes CancellationToken.None to the cancellable overload.
      return Interrupt(CancellationToken.None);
    }
    
    /// <summary>
    /// Interrupt the current method.
    /// </summary>
        public async Task Interrupt(CancellationToken cancellationToken) {
      // Goes through the same lock as every other method. If WaitForLockAsync returns false, it
      // proceeds without the key, as in AddCookie.
      if (disposed) throw new ObjectDisposedException("OAuth");
      OAuthClient localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("OAuth");
      RTKCheck();
            
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        // Interrupt is carried out by the engine's CloseAsync2.
        await localObj.CloseAsync2();
      }
      catch (MailException e) {
        CheckCancelException(e); throw new IPWorksException(e, "OAuth");
      }
      finally {
        if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    /// Resets the component to its initial state.
    /// </summary>
    public Task Reset() {
      // Passes CancellationToken.None to the cancellable overload.
      return Reset(CancellationToken.None);
    }
    
    /// <summary>
    /// Resets the component to its initial state.
    /// </summary>
        public async Task Reset(CancellationToken cancellationToken) {
      // Same disposal, license and lock sequence as AddCookie.
      if (disposed) throw new ObjectDisposedException("OAuth");
      OAuthClient localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("OAuth");
      RTKCheck();
            
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        // Reset is carried out by the engine's InterruptAsync.
        await localObj.InterruptAsync();
      }
      catch (MailException e) {
        CheckCancelException(e); throw new IPWorksException(e, "OAuth");
      }
      finally {
        if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    /// Starts the web server.
    /// </summary>
    public Task StartWebServer() {
      // Passes CancellationToken.None to the cancellable overload.
      return StartWebServer(CancellationToken.None);
    }
    
    /// <summary>
    /// Starts the web server.
    /// </summary>
        public async Task StartWebServer(CancellationToken cancellationToken) {
      // Same sequence as AddCookie. Port, SSL flag and certificate come from the properties set
      // before this call.
      if (disposed) throw new ObjectDisposedException("OAuth");
      OAuthClient localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("OAuth");
      RTKCheck();
            
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        // Starting the listener is delegated to the engine's BeginLoginAsync.
        await localObj.BeginLoginAsync();
      }
      catch (MailException e) {
        CheckCancelException(e); throw new IPWorksException(e, "OAuth");
      }
      finally {
        if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    /// Stops the web server.
    /// </summary>
    public Task StopWebServer() {
      // Passes CancellationToken.None to the cancellable overload.
      return StopWebServer(CancellationToken.None);
    }
    
    /// <summary>
    /// Stops the web server.
    /// </summary>
        public async Task StopWebServer(CancellationToken cancellationToken) {
      // Same disposal, license and lock sequence as AddCookie.
      if (disposed) throw new ObjectDisposedException("OAuth");
      OAuthClient localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("OAuth");
      RTKCheck();
            
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        // Stopping the listener is delegated to the engine's CompleteLoginAsync.
        await localObj.CompleteLoginAsync();
      }
      catch (MailException e) {
        CheckCancelException(e); throw new IPWorksException(e, "OAuth");
      }
      finally {
        if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

  }
}
