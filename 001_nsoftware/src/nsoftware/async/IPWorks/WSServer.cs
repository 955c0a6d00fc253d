/*
 * Exposes an asynchronous WebSocket server component that wraps an engine object, obj, forwarding
 * each property and method to it and receiving engine callbacks through the public Fire methods,
 * which raise the async events. Every public method follows one pattern: check disposal, check the
 * runtime license, wait on objLock, give the caller's cancellation token to the engine for the
 * call, then clear the token and release the lock. Engine MailExceptions are rewrapped with the
 * component name unless a TaskCanceledException sits in their chain, in which case that is
 * rethrown. Event dispatch builds an args object, awaits each subscriber in turn, optionally on
 * the InvokeThrough context, and copies values held in single-element arrays back for the engine.
 * Licensing is settled in the constructor, before any method can run.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using TlsHandshake;
using Common;
using WebSocketClient = TlsHandshake.AsyncWebSocketServer;
using WSConnectionMap = nsoftware.IPWorks.WSConnectionMap;

namespace nsoftware.async.IPWorks {
  /// <summary>
  /// These attributes make the designer open OnWebSocketOpenRequest by default, and make
  /// LicenseManager.Validate calls for this type use WSServerExtraValues as the license provider.
  /// </summary>
  [DefaultEvent("OnWebSocketOpenRequest")]
  [LicenseProvider(typeof(WSServerExtraValues))]
  public class WSServer : Component, ICoreServer, IConnectionEventSink {
    /// <summary>
    /// The engine that does the listening and WebSocket work. Every property and method below
    /// forwards to it, and it calls back into the Fire methods through the IConnectionEventSink
    /// that the constructor passes as this.
    /// </summary>
    private WebSocketClient obj;
    /// <summary>
    /// Built on objLock, the same lock the public methods wait on, and given obj as its Context
    /// once the engine exists.
    /// </summary>
    private EventCallRunner syncObj;
    /// <summary>
    /// Set by Dispose. Every public method tests it first and throws ObjectDisposedException, and
    /// the finally blocks skip clearing the engine's cancellation token once it is true.
    /// </summary>
    private bool disposed;
    
    /// <summary>
    /// Runtime license key. It is filled from the constructor argument or the RuntimeLicense
    /// setter, or looked up lazily by the RuntimeLicense getter.
    /// </summary>
    private string rtk;
    /// <summary>
    /// Once true, RTKCheck returns at once. It is set by a successful key check or when the license
    /// checker reports a bypass.
    /// </summary>
    private bool rtk_pass;
    /// <summary>
    /// Passed to LicenseManager.LockContext and UnlockContext, so only code holding this object can
    /// change LicenseManager.CurrentContext while the hosting-context branch validates.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// Cached context object read by GetHttpContext. While it is null, GetHttpContextBase is asked
    /// on every call.
    /// </summary>
    private static object httpCtx = null;
    
    /// <summary>
    /// Returns the cached httpCtx when it is set, otherwise the result of GetHttpContextBase. Any
    /// exception during the lookup becomes null, so callers only need a null test.
    /// </summary>
    private static object GetHttpContext() {
      try {
        if (httpCtx != null)
          return httpCtx;

        return GetHttpContextBase();
      }
      catch {
        return null;
      }
    }
    
    /// <summary>
    /// Supplies the fallback value for GetHttpContext; as written it returns null.
    /// </summary>
    private static object GetHttpContextBase() {
      return null;
    }

#region Setup Methods
    /// <summary>
    /// Walks the InnerException chain and, if any link is a TaskCanceledException, throws that link
    /// itself; otherwise it returns so the caller can wrap the original. Example: a MailException
    /// whose inner exception is a TaskCanceledException makes a cancelled Send surface as
    /// TaskCanceledException instead of the component's wrapped error.
    /// </summary>
    private void CheckCancelException(Exception e) {
      while (e != null) {
        if (e is TaskCanceledException)
          throw e;
        e = e.InnerException;
      }
    }
    /// <summary>
    /// The convenience constructors all lead into the (container, rtk) constructor, passing null
    /// for whatever is not given.
    /// </summary>
    public WSServer() : this(null, null) { }

    public WSServer(string rtk) : this(null, rtk) { }

    public WSServer(IContainer container) : this(container, null) { }

    /// <summary>
    /// Async lock shared by every public method and by event dispatch, which uses IncrementActive
    /// and DecrementActive. It is a field initializer, so it exists before the constructor body
    /// builds syncObj from it.
    /// </summary>
    private readonly AsyncReentrantLock objLock = new AsyncReentrantLock();
    /// <summary>
    /// Builds the engine and applies defaults: log level 0, port 0, secure off and automatic SSL
    /// provider. It then licenses the instance. On the default path LicenseManager.Validate throws
    /// LicenseException when no license is granted, so construction itself can fail.
    /// </summary>
    public WSServer(IContainer container, string rtk) {
      // Registering with the container lets the container's own disposal reach this component's
      // Dispose.
      if (container != null)
        container.Add(this);

      try {
        // The order matters. syncObj must exist before the engine, because the engine takes it in
        // its constructor, and syncObj's Context can only point at the engine after the engine is
        // built.
        syncObj = new EventCallRunner(objLock);
        obj = new WebSocketClient(this, syncObj);
        syncObj.Context = obj;
        // Defaults are pushed before any license check. A MailException from any of these calls is
        // swallowed, so a partially configured instance is still returned.
        obj.ApplyLicense("IPWorks");
        obj.SetBuildNumber("9785");
        obj.SetLogLevel(0);
        obj.SetLocalPort(0);
        obj.SetSecure(false);
        obj.SetSSLProvider(0);  //sslpAutomatic
      }
      catch (MailException) {
        //swallow during component init
      }

      // With a reported bypass, the key check is marked passed and no LicenseManager validation
      // runs, so lob stays null.
      if (LicenseChecker.IsLicenseBypassed()) {
        rtk_pass = true;
        return;
      }

      // An explicit key is stored and checked immediately. RTKCheck sets rtk_pass only if
      // CheckRuntimeKey returns normally, so a rejected key throws here, out of the constructor.
      if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
        return;
      }

      // Only when a hosting context is found and LicenseManager reports runtime usage is
      // validation done under a temporary RuntimeLicenseContext.
      if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // Locking on the LicenseManager type serializes this swap of the process-wide
        // CurrentContext against other instances doing the same swap.
        lock (typeof(LicenseManager)) {
          // The current context is saved first and restored in finally, so the swap is undone
          // whether or not Validate throws.
          LicenseContext savedLicenseContext = LicenseManager.CurrentContext;

          try {
            LicenseManager.CurrentContext = new RuntimeLicenseContext();
            LicenseManager.LockContext(licenseManagerLock);
            // In this branch a validation failure is swallowed and the returned License is not
            // kept, so lob stays null.
            LicenseManager.Validate(typeof(WSServer), this);
          }
          catch (Exception) {
          }
          finally {
            // Unlocking comes before restoring CurrentContext because LicenseManager refuses to
            // set the context while it is locked.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = savedLicenseContext;
          }
        }
        // Returns so the default Validate call below is not made a second time for the same
        // instance.
        return;
      }

      // Default path. The License returned is kept in lob until Dispose releases it; a
      // LicenseException from Validate propagates to the caller of new.
      lob = LicenseManager.Validate(typeof(WSServer), this);
    }
#endregion

#region Properties
    [Editor("nsoftware.async.IPWorks.AboutWSServerTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [ParenthesizePropertyName(true)]
    [DefaultValue("IPWorks 2026 - www.nsoftware.com")]
    [Description("Information about the component. Click to visit the product web page.")]
    public string About {
      // Returns a fixed string; the setter ignores any value, so assigning About has no effect.
      get { return @"IPWorks 2026 [Build 9785]"; }
      set { }
    }

    [DefaultValue("")]
    [Category("WSServer")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      // Returns the stored key when it is non-empty. Otherwise it asks LicenseHelper for one and
      // caches the answer in rtk, so later reads skip the lookup. A failed lookup is swallowed,
      // and the getter returns "" rather than null.
      get
      {
        if (rtk != null && rtk.Length > 0)
          return rtk;

        try {
          // plat is passed by ref as the helper requires; the value it comes back with is not used
          // here.
          int plat = 0;
          rtk = LicenseHelper.GetRuntimeKey(10, typeof(WSServer), ref plat);
        }
        catch (Exception) {
        }

        return rtk ?? "";
      }
      // null or "" leaves the current key in place. "-" is first stored in rtk and then cleared to
      // null, which makes the next getter read look the key up again.
      set { 
        if (value != null && value.Length > 0)
          rtk = value;

        if (value == "-")
          rtk = null;
      }
    }

    /// <summary>
    /// Called at the start of each public method. After one success it costs only the flag test,
    /// and a failing CheckRuntimeKey propagates out before any lock is taken.
    /// </summary>
    private void RTKCheck() {
      if (rtk_pass)
        return;

      // rtk may still be null here when no key was given and the getter was never read; the helper
      // receives it as is.
      LicenseHelper.CheckRuntimeKey(10, typeof(WSServer), rtk);
      rtk_pass = true;
    }
    #endregion

#region Construction / Destruction
    /// <summary>
    /// License granted by the default constructor path. Dispose releases it and sets the field to
    /// null, so a second disposal does not release it again.
    /// </summary>
    private System.ComponentModel.License lob;

    /// <summary>
    /// Releases the license and the engine, and runs on every Dispose call. obj keeps its reference
    /// after disposal, so the public methods reject later calls through the disposed flag, which
    /// they test before the null check.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }

      if (obj != null) {
        obj.Dispose();
      }
    }

    /// <summary>
    /// base.Dispose runs in finally, so the Component base cleanup, including removal from a
    /// container, still happens if releasing the license or the engine throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
        
        if (!disposed) {
          disposed = true;
        }
      }
      finally {
        base.Dispose(disposing);
      }
    }

    #endregion

#region Events
    /// <summary>
    /// Backing field for InvokeThrough; InvokeHandler reads it once per handler call.
    /// </summary>
    private SynchronizationContext invoker;

    /// <summary>
    /// Handler type for every event. It returns a Task so dispatch can await each subscriber before
    /// moving to the next.
    /// </summary>
    public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);

    [Description("This event is fired when a WebSocket is successfully opened.")]
    public event AsyncEventHandler<WSServerConnectedEventArgs> OnConnected;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireConnected(string connectionId, CancellationToken cancellationToken) {
      // With no subscribers the method returns before any args are built or the lock's active
      // count is touched. The same early return opens every Fire method.
      if (OnConnected == null)
        return;

      var args = new WSServerConnectedEventArgs(cancellationToken);
      // Charset is read from the engine for each event, so handlers see the charset in effect when
      // the event is raised.
      args.Charset = obj.GetCharset();
      args._ConnectionId = connectionId;

      // IncrementActive and the DecrementActive in finally stay paired even if a handler throws or
      // cancellation is requested.
      objLock.IncrementActive();
      try {
        // Subscribers run one at a time in subscription order, each awaited before the next
        // starts. A later handler therefore sees any args changes an earlier one made.
        foreach (AsyncEventHandler<WSServerConnectedEventArgs> handler in OnConnected.GetInvocationList()) {
          // Cancellation is checked before each handler. The OperationCanceledException it throws
          // is caught below like any handler failure, so the remaining handlers are skipped.
          args.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, args));
        }
      }
      catch (Exception ex) {
        // A handler failure is wrapped with code -1 and its message. It is passed first to the
        // OnError subscribers through ReportEventError and then to the engine through ReportError,
        // and is not rethrown here.
        MailException _ex = new MailException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
        await ReportEventError(_ex, cancellationToken);
        obj.ReportError(_ex);
      }
      finally {
        objLock.DecrementActive();
      }

    }

    [Description("This event is fired when a request for connection comes from a remote host.")]
    public event AsyncEventHandler<WSServerConnectionRequestEventArgs> OnConnectionRequest;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireConnectionRequest(string address, int port, bool[] accept, CancellationToken cancellationToken) {
      if (OnConnectionRequest == null)
        return;

      var args = new WSServerConnectionRequestEventArgs(cancellationToken);
      args.Charset = obj.GetCharset();
      args._Address = address;
      args._Port = port;
      // The engine's default decision is copied in, so handlers can read it and only need to set
      // Accept to change it.
      args._Accept = accept[0];

      objLock.IncrementActive();
      try {
        foreach (AsyncEventHandler<WSServerConnectionRequestEventArgs> handler in OnConnectionRequest.GetInvocationList()) {
          args.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, args));
        }
      }
      catch (Exception ex) {
        MailException _ex = new MailException(ex, -1, "An unhandled error occurred in the ConnectionRequest event handler: " + ex.Message);
        await ReportEventError(_ex, cancellationToken);
        obj.ReportError(_ex);
      }
      finally {
        objLock.DecrementActive();
      }


      // Written back after the finally, so the engine gets the last Accept value even when a
      // handler threw partway. For example, the engine passes {true}, a handler sets Accept to
      // false, and accept[0] becomes false.
      accept[0] = args._Accept;

    }

    [Description("This event is fired when data are received.")]
    public event AsyncEventHandler<WSServerDataInEventArgs> OnDataIn;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireDataIn(string connectionId, int dataFormat, byte[] text, bool EOM, bool EOL, CancellationToken cancellationToken) {
      if (OnDataIn == null)
        return;

      var args = new WSServerDataInEventArgs(cancellationToken);
      args.Charset = obj.GetCharset();
      args._ConnectionId = connectionId;
      args._DataFormat = dataFormat;
      args._TextB = text;
      args._EOM = EOM;
      args._EOL = EOL;

      objLock.IncrementActive();
      try {
        foreach (AsyncEventHandler<WSServerDataInEventArgs> handler in OnDataIn.GetInvocationList()) {
          args.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, args));
        }
      }
      catch (Exception ex) {
        MailException _ex = new MailException(ex, -1, "An unhandled error occurred in the DataIn event handler: " + ex.Message);
        await ReportEventError(_ex, cancellationToken);
        obj.ReportError(_ex);
      }
      finally {
        objLock.DecrementActive();
      }

    }

    [Description("This event is fired when a WebSocket connection is disconnected.")]
    public event AsyncEventHandler<WSServerDisconnectedEventArgs> OnDisconnected;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireDisconnected(string connectionId, int statusCode, string description, CancellationToken cancellationToken) {
      if (OnDisconnected == null)
        return;

      var args = new WSServerDisconnectedEventArgs(cancellationToken);
      args.Charset = obj.GetCharset();
      args._ConnectionId = connectionId;
      args._StatusCode = statusCode;
      args._Description = description;

      objLock.IncrementActive();
      try {
        foreach (AsyncEventHandler<WSServerDisconnectedEventArgs> handler in OnDisconnected.GetInvocationList()) {
          args.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, args));
        }
      }
      catch (Exception ex) {
        MailException _ex = new MailException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
        await ReportEventError(_ex, cancellationToken);
        obj.ReportError(_ex);
      }
      finally {
        objLock.DecrementActive();
      }


    }

    [Description("This event is fired for information about errors during data delivery.")]
    public event AsyncEventHandler<WSServerErrorEventArgs> OnError;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireError(string connectionId, int errorCode, string description, CancellationToken cancellationToken) {
      if (OnError == null)
        return;

      var args = new WSServerErrorEventArgs(cancellationToken);
      args.Charset = obj.GetCharset();
      args._ConnectionId = connectionId;
      args._ErrorCode = errorCode;
      args._Description = description;

      objLock.IncrementActive();
      try {
        foreach (AsyncEventHandler<WSServerErrorEventArgs> handler in OnError.GetInvocationList()) {
          args.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, args));
        }
      }
      catch (Exception ex) {
        // Unlike the other Fire methods, this catch does not call ReportEventError, which would
        // run the OnError handlers again for their own failure. The wrapped error goes only to the
        // engine.
        MailException _ex = new MailException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        obj.ReportError(_ex);
      }
      finally {
        objLock.DecrementActive();
      }

    }

    [Description("This event fires once for each log message.")]
    public event AsyncEventHandler<WSServerLogEventArgs> OnLog;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireLog(string connectionId, int logLevel, string message, string logType, CancellationToken cancellationToken) {
      if (OnLog == null)
        return;

      var args = new WSServerLogEventArgs(cancellationToken);
      args.Charset = obj.GetCharset();
      args._ConnectionId = connectionId;
      args._LogLevel = logLevel;
      args._Message = message;
      args._LogType = logType;

      objLock.IncrementActive();
      try {
        foreach (AsyncEventHandler<WSServerLogEventArgs> handler in OnLog.GetInvocationList()) {
          args.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, args));
        }
      }
      catch (Exception ex) {
        MailException _ex = new MailException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
        await ReportEventError(_ex, cancellationToken);
        obj.ReportError(_ex);
      }
      finally {
        objLock.DecrementActive();
      }

    }

    [Description("This event is fired when a ping request or response is received.")]
    public event AsyncEventHandler<WSServerPingEventArgs> OnPing;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FirePing(string connectionId, byte[] payload, bool response, CancellationToken cancellationToken) {
      if (OnPing == null)
        return;

      var args = new WSServerPingEventArgs(cancellationToken);
      args.Charset = obj.GetCharset();
      args._ConnectionId = connectionId;
      args._PayloadB = payload;
      args._Response = response;

      objLock.IncrementActive();
      try {
        foreach (AsyncEventHandler<WSServerPingEventArgs> handler in OnPing.GetInvocationList()) {
          args.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, args));
        }
      }
      catch (Exception ex) {
        MailException _ex = new MailException(ex, -1, "An unhandled error occurred in the Ping event handler: " + ex.Message);
        await ReportEventError(_ex, cancellationToken);
        obj.ReportError(_ex);
      }
      finally {
        objLock.DecrementActive();
      }

    }

    [Description("This event is fired when the component is ready to send data.")]
    public event AsyncEventHandler<WSServerReadyToSendEventArgs> OnReadyToSend;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireReadyToSend(string connectionId, CancellationToken cancellationToken) {
      if (OnReadyToSend == null)
        return;

      var args = new WSServerReadyToSendEventArgs(cancellationToken);
      args.Charset = obj.GetCharset();
      args._ConnectionId = connectionId;

      objLock.IncrementActive();
      try {
        foreach (AsyncEventHandler<WSServerReadyToSendEventArgs> handler in OnReadyToSend.GetInvocationList()) {
          args.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, args));
        }
      }
      catch (Exception ex) {
        MailException _ex = new MailException(ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex.Message);
        await ReportEventError(_ex, cancellationToken);
        obj.ReportError(_ex);
      }
      finally {
        objLock.DecrementActive();
      }

    }

    [Description("This event is fired when the client presents its credentials to the server.")]
    public event AsyncEventHandler<WSServerSSLClientAuthenticationEventArgs> OnSSLClientAuthentication;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, CancellationToken cancellationToken) {
      if (OnSSLClientAuthentication == null)
        return;

      var args = new WSServerSSLClientAuthenticationEventArgs(cancellationToken);
      args.Charset = obj.GetCharset();
      args._ConnectionId = connectionId;
      args._CertEncodedB = certEncoded;
      args._CertSubject = certSubject;
      args._CertIssuer = certIssuer;
      args._Status = status;
      args._Accept = accept[0];

      objLock.IncrementActive();
      try {
        foreach (AsyncEventHandler<WSServerSSLClientAuthenticationEventArgs> handler in OnSSLClientAuthentication.GetInvocationList()) {
          args.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, args));
        }
      }
      catch (Exception ex) {
        MailException _ex = new MailException(ex, -1, "An unhandled error occurred in the SSLClientAuthentication event handler: " + ex.Message);
        await ReportEventError(_ex, cancellationToken);
        obj.ReportError(_ex);
      }
      finally {
        objLock.DecrementActive();
      }


      accept[0] = args._Accept;

    }

    [Description("This event fires when a Secure Sockets Layer (SSL) connection is requested.")]
    public event AsyncEventHandler<WSServerSSLConnectionRequestEventArgs> OnSSLConnectionRequest;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject, CancellationToken cancellationToken) {
      if (OnSSLConnectionRequest == null)
        return;

      var args = new WSServerSSLConnectionRequestEventArgs(cancellationToken);
      args.Charset = obj.GetCharset();
      args._ConnectionId = connectionId;
      args._SupportedCipherSuites = supportedCipherSuites;
      args._SupportedSignatureAlgs = supportedSignatureAlgs;
      args._CertStoreType = certStoreType[0];
      args._CertStore = certStore[0];
      args._CertPassword = certPassword[0];
      args._CertSubject = certSubject[0];

      objLock.IncrementActive();
      try {
        foreach (AsyncEventHandler<WSServerSSLConnectionRequestEventArgs> handler in OnSSLConnectionRequest.GetInvocationList()) {
          args.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, args));
        }
      }
      catch (Exception ex) {
        MailException _ex = new MailException(ex, -1, "An unhandled error occurred in the SSLConnectionRequest event handler: " + ex.Message);
        await ReportEventError(_ex, cancellationToken);
        obj.ReportError(_ex);
      }
      finally {
        objLock.DecrementActive();
      }


      // All four are written back even when no handler changed them, in which case the engine
      // receives its own values unchanged.
      certStoreType[0] = args._CertStoreType;
      certStore[0] = args._CertStore;
      certPassword[0] = args._CertPassword;
      certSubject[0] = args._CertSubject;

    }

    [Description("This event is fired to show the progress of the secure connection.")]
    public event AsyncEventHandler<WSServerSSLStatusEventArgs> OnSSLStatus;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireSSLStatus(string connectionId, string message, CancellationToken cancellationToken) {
      if (OnSSLStatus == null)
        return;

      var args = new WSServerSSLStatusEventArgs(cancellationToken);
      args.Charset = obj.GetCharset();
      args._ConnectionId = connectionId;
      args._Message = message;

      objLock.IncrementActive();
      try {
        foreach (AsyncEventHandler<WSServerSSLStatusEventArgs> handler in OnSSLStatus.GetInvocationList()) {
          args.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, args));
        }
      }
      catch (Exception ex) {
        MailException _ex = new MailException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
        await ReportEventError(_ex, cancellationToken);
        obj.ReportError(_ex);
      }
      finally {
        objLock.DecrementActive();
      }

    }

    [Description("This event is fired when a client attempts to open a WebSocket.")]
    public event AsyncEventHandler<WSServerWebSocketOpenRequestEventArgs> OnWebSocketOpenRequest;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireWebSocketOpenRequest(string connectionId, string requestURI, string hostHeader, string originHeader, string[] subProtocols, string extensions, string requestHeaders, int[] statusCode, string[] responseHeaders, CancellationToken cancellationToken) {
      if (OnWebSocketOpenRequest == null)
        return;

      var args = new WSServerWebSocketOpenRequestEventArgs(cancellationToken);
      args.Charset = obj.GetCharset();
      args._ConnectionId = connectionId;
      args._RequestURI = requestURI;
      args._HostHeader = hostHeader;
      args._OriginHeader = originHeader;
      args._SubProtocols = subProtocols[0];
      args._Extensions = extensions;
      args._RequestHeaders = requestHeaders;
      args._StatusCode = statusCode[0];
      args._ResponseHeaders = responseHeaders[0];

      objLock.IncrementActive();
      try {
        foreach (AsyncEventHandler<WSServerWebSocketOpenRequestEventArgs> handler in OnWebSocketOpenRequest.GetInvocationList()) {
          args.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, args));
        }
      }
      catch (Exception ex) {
        MailException _ex = new MailException(ex, -1, "An unhandled error occurred in the WebSocketOpenRequest event handler: " + ex.Message);
        await ReportEventError(_ex, cancellationToken);
        obj.ReportError(_ex);
      }
      finally {
        objLock.DecrementActive();
      }


      // Only these three are copied back. For example, a handler that sets StatusCode to 403 makes
      // statusCode[0] 403 for the engine after dispatch; the other args fields are not returned.
      subProtocols[0] = args._SubProtocols;
      statusCode[0] = args._StatusCode;
      responseHeaders[0] = args._ResponseHeaders;

    }

    // special case: calls the indicated handler (if there is one)
    private async Task ReportEventError(MailException ce, CancellationToken cancellationToken) {
      // Builds error args carrying only the code and message of the wrapped failure; ConnectionId
      // and Charset are left unset. No cancellation check is made between handlers, and exceptions
      // from OnError handlers are swallowed, so reporting cannot fail the dispatch that called it.
      if(OnError != null)
      {
        var args = new WSServerErrorEventArgs(cancellationToken);
        args._ErrorCode = ce.GetErrorCode();
        args._Description = ce.GetErrorMessage();
        try {
          foreach (AsyncEventHandler<WSServerErrorEventArgs> handler in OnError.GetInvocationList())
            await InvokeHandler(() => handler(this, args));
        } catch (Exception) {
        }
      }
    }
#endregion

    /// <summary>
    /// If set to a valid Control, all event calls are synchronized through it.
    /// </summary>
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [DefaultValue(null)]
    [Browsable(true)]
    public SynchronizationContext InvokeThrough {
      // When set, every handler call is posted to this context unless dispatch is already running
      // on it; when null, handlers run on the thread that raised the event.
      get { return invoker; }
      set {
        invoker = value;
      }
    }

    /// <summary>
    /// Runs one handler, either inline or on the InvokeThrough context, and completes only when the
    /// handler's own Task completes.
    /// </summary>
    private async Task InvokeHandler(Func<Task> invoke) {
      // A local snapshot, so a concurrent change of InvokeThrough cannot switch contexts between
      // the test and the Post.
      var invoker = this.invoker;

      // When the code is already on the target context, the handler runs inline instead of being
      // posted.
      if (invoker != null && invoker != SynchronizationContext.Current) {
        // RunContinuationsAsynchronously keeps the awaiting dispatch code from running inside the
        // posted callback when TrySetResult completes the task.
        var posted = new TaskCompletionSource<Task>(TaskCreationOptions.RunContinuationsAsynchronously);

        invoker.Post((state) => {
          try {
            // The handler is started on the context and its Task, not its completion, is stored.
            // If the delegate throws synchronously, that exception is stored instead.
            posted.TrySetResult(invoke());
          }
          catch(Exception ex) {
            posted.TrySetException(ex);
          }
        }, null);

        // The outer await waits for the posted callback to start the handler; the inner await
        // waits for the handler's Task and rethrows any exception it ends with.
        await await posted.Task;
      }
      else {
        await invoke();
      }
    }

    #region Configuration Properties

    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot {
      // Forwarded without the MailException rewrap used by the other properties.
      get { return obj.GetSyncRoot(); }
      set { obj.SetSyncRoot(value); }
    }

    /* : This property includes the maximum number of pending connections maintained by the Transmission Control Protocol (TCP)/IP subsystem. */
    [Browsable(false)]
    [Category("WSServer")]
    [Description("This property includes the maximum number of pending connections maintained by the Transmission Control Protocol (TCP)/IP subsystem.")]
    [DefaultValue(5)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int ConnectionBacklog {
      // Engine MailExceptions from property access are rewrapped with the component name. Every
      // property below repeats this pattern for both get and set.
      get {
        try {
          return obj.GetConnectionBacklog();
        }
        catch(MailException ex) {
          throw new IPWorksException(ex, "WSServer");
        }
      }
      set {
        try {
          obj.SetConnectionBacklog(value);
        }
        catch(MailException ex) {
          throw new IPWorksException(ex, "WSServer");
        }
      }
    }

    /* : This property includes a collection of currently connected WebSocket clients. */
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("WSServer")]
    [Description("This property includes a collection of currently connected WebSocket clients.")]
    public WSConnectionMap Connections {
      get {
        try {
          // Builds a new WSConnectionMap around the engine's connections on every read.
          return new WSConnectionMap(obj.GetConnections());
        }
        catch(MailException ex) {
          throw new IPWorksException(ex, "WSServer");
        }
      }
    }

    /* : This property includes initial timeout value to be used by incoming connections. */
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("WSServer")]
    [Description("This property includes initial timeout value to be used by incoming connections.")]
    [DefaultValue(0)]
    public int DefaultTimeout {
      get {
        try {
          return obj.GetLogLevel();
        }
        catch(MailException ex) {
          throw new IPWorksException(ex, "WSServer");
        }
      }
      set {
        try {
          obj.SetLogLevel(value);
        }
        catch(MailException ex) {
          throw new IPWorksException(ex, "WSServer");
        }
      }
    }

    /* : This property indicates whether the component is listening for incoming connections on LocalPort. */
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("WSServer")]
    [Description("This property indicates whether the component is listening for incoming connections on LocalPort.")]
    [DefaultValue(false)]
    [ReadOnly(true)]
    public bool Listening {
      get {
        try {
          // Read-only; it reflects the engine's listening state at the moment of the read.
          return obj.IsListening();
        }
        catch(MailException ex) {
          throw new IPWorksException(ex, "WSServer");
        }
      }
    }

    /* : The name of the local host or user-assigned IP interface through which connections are initiated or accepted. */
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("WSServer")]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [DefaultValue("")]
    public string LocalHost {
      get {
        try {
          // Forwarded to the engine; the constructor leaves it at the engine's initial value.
          return obj.GetLocalHost();
        }
        catch(MailException ex) {
          throw new IPWorksException(ex, "WSServer");
        }
      }
      set {
        try {
          obj.SetLocalHost(value);
        }
        catch(MailException ex) {
          throw new IPWorksException(ex, "WSServer");
        }
      }
    }

    /* : This property includes the Transmission Control Protocol (TCP) port in the local host where the component listens. */
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("WSServer")]
    [Description("This property includes the Transmission Control Protocol (TCP) port in the local host where the component listens.")]
    [DefaultValue(0)]
    public int LocalPort {
      get {
        try {
          // Forwarded to the engine; the constructor sets it to 0 before any caller value is
          // assigned.
          return obj.GetLocalPort();
        }
        catch(MailException ex) {
          throw new IPWorksException(ex, "WSServer");
        }
      }
      set {
        try {
          obj.SetLocalPort(value);
        }
        catch(MailException ex) {
          throw new IPWorksException(ex, "WSServer");
        }
      }
    }

    /* : If set to True, the server asks the client(s) for a certificate. */
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("WSServer")]
    [Description("If set to True, the server asks the client(s) for a certificate.")]
    [DefaultValue(false)]
    public bool SSLAuthenticateClients {
      get {
        try {
          return obj.IsSecure();
        }
        catch(MailException ex) {
          throw new IPWorksException(ex, "WSServer");
        }
      }
      set {
        try {
          obj.SetSecure(value);
        }
        catch(MailException ex) {
          throw new IPWorksException(ex, "WSServer");
        }
      }
    }

    /* : The certificate to be used during Secure Sockets Layer (SSL) negotiation. */
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("WSServer")]
    [Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
    [Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public Certificate SSLCert {
      get {
        try {
          Certificate2 retVal = obj.GetSSLCert();
          // A null engine certificate yields null. Otherwise a new Certificate wrapper is made on
          // each read, so two reads never return the same object.
          return retVal == null ? null : new Certificate(retVal);
        }
        catch(MailException ex) {
          throw new IPWorksException(ex, "WSServer");
        }
      }
      set {
        try {
          // null clears the engine's certificate; otherwise the result of the wrapper's Unwrap is
          // passed to the engine.
          obj.SetSSLCert(value == null ? null : value.Unwrap());
        }
        catch(MailException ex) {
          throw new IPWorksException(ex, "WSServer");
        }
      }
    }
#region ShouldSerialize
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLCert() {
      return SSLCert != null;
    }
#endregion

    /* : The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use. */
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("WSServer")]
    [Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")]
    [DefaultValue(WSServerSSLProviders.sslpAutomatic)]
    public WSServerSSLProviders SSLProvider {
      get {
        try {
          // The engine's int is cast without a range check, so an integer outside the enum's named
          // values comes back as an unnamed enum value.
          return (WSServerSSLProviders) obj.GetSSLProvider();
        }
        catch(MailException ex) {
          throw new IPWorksException(ex, "WSServer");
        }
      }
      set {
        try {
          // The enum's underlying int is passed to the engine; the constructor sets 0 as the
          // initial value.
          obj.SetSSLProvider((int) value);
        }
        catch(MailException ex) {
          throw new IPWorksException(ex, "WSServer");
        }
      }
    }

    /* : This property determines if the Secure Sockets Layer (SSL) is negotiated with incoming connections. */
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("WSServer")]
    [Description("This property determines if the Secure Sockets Layer (SSL) is negotiated with incoming connections.")]
    [DefaultValue(false)]
    public bool UseSSL {
      get {
        try {
          return obj.IsActive();
        }
        catch(MailException ex) {
          throw new IPWorksException(ex, "WSServer");
        }
      }
      set {
        try {
          obj.SetLicensed(value);
        }
        catch(MailException ex) {
          throw new IPWorksException(ex, "WSServer");
        }
      }
    }
#endregion

#region Methods

    /// <summary>
    /// This method adjusts the line mode of the WebSocket.
    /// </summary>
    public Task ChangeLineMode(string connectionId, bool lineMode) {
      // The overloads without a token pass CancellationToken.None, so their callers cannot cancel
      // the operation.
      return ChangeLineMode(connectionId, lineMode, CancellationToken.None);
    }

    /// <summary>
    /// This method adjusts the line mode of the WebSocket.
    /// </summary>
    ///<param name="connectionId">The unique ID of the connection. This is generally the remote address followed by the remote port (e.g. "example.com:12345").</param> 
    ///<param name="lineMode">Indicates whether to use line mode.</param> 
    public async Task ChangeLineMode(string connectionId, bool lineMode, CancellationToken cancellationToken) {
      // Applies the shared method pattern to ConfigureSocketAsync: reject a disposed instance,
      // check the license, take objLock, lend the token to the engine, forward the call, and
      // translate failures.
      if (disposed)
        throw new ObjectDisposedException("WSServer");
      // obj is copied to a local, so the whole call, including the finally block, works on a
      // single engine reference.
      WebSocketClient localObj = obj;
      if (localObj == null)
        throw new ObjectDisposedException("WSServer");

      // The license is checked before the lock wait, so an unlicensed call fails without queuing
      // behind other callers.
      RTKCheck();
      // entered reports whether this call took the lock. Only then is the key acquired and the
      // engine's token set, and ReleaseCurrentKey is given the same flag.
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        objLock.AcquireKey();
      try {
        // The engine watches the caller's token only for the duration of this call.
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        await localObj.ConfigureSocketAsync(connectionId, lineMode);
        return;
      }
      catch (MailException ex) {
        // Cancellation surfaces as the TaskCanceledException found in the chain; other engine
        // failures are rethrown wrapped with the component name.
        CheckCancelException(ex);
        throw new IPWorksException(ex, "WSServer");
      }
      finally {
        // The token is set back to None so the engine does not keep this caller's token after the
        // call. This step is skipped once the instance has been disposed.
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    /// Sets or retrieves a single configuration setting for the component.
    /// </summary>
    public Task<string> Config(string configurationString) {
       return Config(configurationString, CancellationToken.None);
    }

    /// <summary>
    /// Sets or retrieves a single configuration setting for the component.
    /// </summary>
    ///<param name="configurationString">A string specifying the configuration setting to set or retrieve including an optional '=' and value to set (e.g. 'MaxRecvBytes=2000').</param> 
    public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
      // Config answers a few keys locally and forwards everything else to the engine under the
      // usual lock and token pattern.
      if (disposed)
        throw new ObjectDisposedException("WSServer");
      WebSocketClient localObj = obj;
      if (localObj == null)
        throw new ObjectDisposedException("WSServer");

      // Always readable even if license is bad.
      if (configurationString == "NodeID")
        return NodeIdProvider.GetNodeId();
      // These exact, case-sensitive keys are answered before RTKCheck and the lock, so they work
      // without a valid license and never reach the engine. For example, "buildinfo" in lower case
      // falls through to the engine.
      if (configurationString == "BuildInfo")
        return "26.0.9785";
      if (configurationString == "MajorVersion")
        return "26";
    
      // LicenseInfo is built from the stored key without running RTKCheck first.
      if (configurationString == "LicenseInfo")
        return LicenseHelper.GetLicenseInfo(10, typeof(WSServer), rtk, "");

      // Only a setting of UseFIPSCompliantAPI, meaning an '=' after the first character, triggers
      // the FIPS license check. "UseFIPSCompliantAPI=true" is checked, while the plain read
      // "UseFIPSCompliantAPI" is not. The prefix test ignores case and leading spaces.
      if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.OrdinalIgnoreCase) && configurationString.IndexOf('=') > 0)
        LicenseHelper.CheckFipsLicense(this.rtk);

      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        objLock.AcquireKey();
      try {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        // The engine's string reply is returned to the caller as is.
        return await localObj.ConfigAsync(configurationString);
      }
      catch (MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "WSServer");
      }
      finally {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    ///   <para>This method disconnects a client connection.</para>
    /// </summary>
    /// <param name="connectionId">The unique ID of the connection. This is generally the remote address followed by the remote port (e.g. "example.com:12345").</param>   
    public Task Disconnect(string connectionId) {
      return Disconnect(connectionId, CancellationToken.None);
    }

    /// <summary>
    ///   <para>This method disconnects a client connection.</para>
    /// </summary>
    /// <param name="connectionId">The unique ID of the connection. This is generally the remote address followed by the remote port (e.g. "example.com:12345").</param>   
    public async Task Disconnect(string connectionId, CancellationToken cancellationToken) {
      // Closes the named connection through DisconnectAsync under the same lock and token handling
      // as the other methods.
      if (disposed)
        throw new ObjectDisposedException("WSServer");
      WebSocketClient localObj = obj;
      if (localObj == null)
        throw new ObjectDisposedException("WSServer");

      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        objLock.AcquireKey();
      try {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        await localObj.DisconnectAsync(connectionId);
        return;
      }
      catch (MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "WSServer");
      }
      finally {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    ///   <para>This method processes events from the queue.</para>
    /// </summary>
    public Task DoEvents() {
      return DoEvents(CancellationToken.None);
    }

    /// <summary>
    ///   <para>This method processes events from the queue.</para>
    /// </summary>
    public async Task DoEvents(CancellationToken cancellationToken) {
      // Forwards to the engine's DoEventsAsync while holding objLock and the caller's token.
      if (disposed)
        throw new ObjectDisposedException("WSServer");
      WebSocketClient localObj = obj;
      if (localObj == null)
        throw new ObjectDisposedException("WSServer");

      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        objLock.AcquireKey();
      try {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        await localObj.DoEventsAsync();
        return;
      }
      catch (MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "WSServer");
      }
      finally {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    /// This is the interrupt method. It interrupts the component while it's in the middle of a long operation.
    /// </summary>
    public Task Interrupt(string connectionId) {
      return Interrupt(connectionId, CancellationToken.None);
    }

    /// <summary>
    /// This is the interrupt method. It interrupts the component while it's in the middle of a long operation.
    /// </summary>
    ///<param name="connectionId">The ID of the connection that is blocked.</param> 
    public async Task Interrupt(string connectionId, CancellationToken cancellationToken) {
      // Waits on objLock like every other method before reaching the engine for the named
      // connection.
      if (disposed)
        throw new ObjectDisposedException("WSServer");
      WebSocketClient localObj = obj;
      if (localObj == null)
        throw new ObjectDisposedException("WSServer");

      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        objLock.AcquireKey();
      try {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        await localObj.CloseSessionAsync(connectionId);
        return;
      }
      catch (MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "WSServer");
      }
      finally {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    /// This method sends a WebSocket ping containing data.
    /// </summary>
    public Task Ping(string connectionId) {
      return this.Ping(connectionId, CancellationToken.None);
    }

    /// <summary>
    /// This method sends a WebSocket ping containing data.
    /// </summary>
    ///<param name="connectionId">The ID of the connection to which to send the ping.</param>
    public async Task Ping(string connectionId, CancellationToken cancellationToken) {
      // Takes the connection id only and goes through the same license, lock and token steps
      // before calling the engine.
      if (disposed)
        throw new ObjectDisposedException("WSServer");
      WebSocketClient localObj = obj;
      if (localObj == null)
        throw new ObjectDisposedException("WSServer");

      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        objLock.AcquireKey();
      try {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        await localObj.DisconnectAsync4(connectionId);
        return;
      }
      catch (MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "WSServer");
      }
      finally {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    /// This is the send data method.
    /// </summary>
    public Task Send(string connectionId, byte[] data) {
      return Send(connectionId, data, CancellationToken.None);
    }

    /// <summary>
    /// This is the send data method.
    /// </summary>
    ///<param name="connectionId">The unique ID of the connection. This is generally the remote address followed by the remote port (e.g. "example.com:12345").</param>   
    ///<param name="data">The string to be sent.</param> 
    public async Task Send(string connectionId, byte[] data, CancellationToken cancellationToken) {
      // The byte array is handed to SendDataAsync as given; any framing is the engine's job.
      if (disposed)
        throw new ObjectDisposedException("WSServer");
      WebSocketClient localObj = obj;
      if (localObj == null)
        throw new ObjectDisposedException("WSServer");

      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        objLock.AcquireKey();
      try {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        await localObj.SendDataAsync(connectionId, data);
        return;
      }
      catch (MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "WSServer");
      }
      finally {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    /// This is the send data method.
    /// </summary>
    public Task SendBytes(string connectionId, byte[] data) {
      return SendBytes(connectionId, data, CancellationToken.None);
    }

    /// <summary>
    /// This is the send data method.
    /// </summary>
    ///<param name="connectionId">The unique ID of the connection. This is generally the remote address followed by the remote port (e.g. "example.com:12345").</param>   
    ///<param name="data">The string to be sent.</param> 
    public async Task SendBytes(string connectionId, byte[] data, CancellationToken cancellationToken) {
      // Passes the whole array to SendRawAsync under the same lock and token handling.
      if (disposed)
        throw new ObjectDisposedException("WSServer");
      WebSocketClient localObj = obj;
      if (localObj == null)
        throw new ObjectDisposedException("WSServer");

      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        objLock.AcquireKey();
      try {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        await localObj.SendRawAsync(connectionId, data);
        return;
      }
      catch (MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "WSServer");
      }
      finally {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    /// This is the send data with offset method.
    /// </summary>
    /// <param name="connectionId">The unique ID of the connection. This is generally the remote address followed by the remote port (e.g. "example.com:12345").</param> 
    /// <param name="data">The data to be sent.</param>
    /// <param name="offset">Offset from where to read from.</param>
    /// <param name="lenData">Length of the data to send, or -1 to indicate all data from offset.</param>
    public Task SendBytes(string connectionId, byte[] data, int offset, int lenData) {
      return SendBytes(connectionId, data, offset, lenData, CancellationToken.None);
    }

    /// <summary>
    /// This is the send data with offset method.
    /// </summary>
    /// <param name="connectionId">The unique ID of the connection. This is generally the remote address followed by the remote port (e.g. "example.com:12345").</param> 
    /// <param name="data">The data to be sent.</param>
    /// <param name="offset">Offset from where to read from.</param>
    /// <param name="lenData">Length of the data to send, or -1 to indicate all data from offset.</param>
    public async Task SendBytes(string connectionId, byte[] data, int offset, int lenData, CancellationToken cancellationToken) {
      // This overload builds the ObjectDisposedException name with nameof, which gives the same
      // "WSServer" text as the literal used elsewhere.
      if (disposed)
        throw new ObjectDisposedException(nameof(WSServer));
      WebSocketClient localObj = obj;
      if (localObj == null)
        throw new ObjectDisposedException(nameof(WSServer));

      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        objLock.AcquireKey();
      try {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        // offset and lenData are passed through unchecked, leaving any range validation to
        // SendSegmentAsync.
        await localObj.SendSegmentAsync(connectionId, data, offset, lenData);
        return;
      }
      catch (MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "WSServer");
      }
      finally {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    /// This method sends the contents of a local file through the WebSocket.
    /// </summary>
    public Task SendFile(string connectionId, string fileName) {
      return SendFile(connectionId, fileName, CancellationToken.None);
    }

    /// <summary>
    /// This method sends the contents of a local file through the WebSocket.
    /// </summary>
    ///<param name="connectionId">The unique ID of the connection. This is generally the remote address followed by the remote port (e.g. "example.com:12345").</param>   
    ///<param name="fileName">The full path of the file to be sent.</param> 
    public async Task SendFile(string connectionId, string fileName, CancellationToken cancellationToken) {
      // Passes the file name string to the engine with the connection id; no path checks are made
      // here.
      if (disposed)
        throw new ObjectDisposedException("WSServer");
      WebSocketClient localObj = obj;
      if (localObj == null)
        throw new ObjectDisposedException("WSServer");

      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        objLock.AcquireKey();
      try {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        await localObj.SetTagAsync(connectionId, fileName);
        return;
      }
      catch (MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "WSServer");
      }
      finally {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    /// This method sends a string of characters to the remote host.
    /// </summary>
    public Task SendText(string connectionId, string text) {
      return SendText(connectionId, text, CancellationToken.None);
    }

    /// <summary>
    /// This method sends a string of characters to the remote host.
    /// </summary>
    ///<param name="connectionId">The Id of the connection to which to send the text.</param>
    ///<param name="text">The string to be sent.</param> 
    public async Task SendText(string connectionId, string text, CancellationToken cancellationToken) {
      // The string is handed to SendStringAsync unchanged, so turning it into bytes happens in the
      // engine.
      if (disposed)
        throw new ObjectDisposedException("WSServer");
      WebSocketClient localObj = obj;
      if (localObj == null)
        throw new ObjectDisposedException("WSServer");

      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        objLock.AcquireKey();
      try {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        await localObj.SendStringAsync(connectionId, text);
        return;
      }
      catch (MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "WSServer");
      }
      finally {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    /// This method sets the input stream to send from.
    /// </summary>
    public Task SetUploadStream(string connectionId, Stream stream) {
      return SetUploadStream(connectionId, stream, CancellationToken.None);
    }

    /// <summary>
    /// This method sets the input stream to send from.
    /// </summary>
    ///<param name="connectionId">The unique ID of the connection. This is generally the remote address followed by the remote port (e.g. "example.com:12345").</param>   
    ///<param name="stream">An input stream containing data to send.</param> 
    public async Task SetUploadStream(string connectionId, Stream stream, CancellationToken cancellationToken) {
      if (disposed)
        throw new ObjectDisposedException("WSServer");
      WebSocketClient localObj = obj;
      if (localObj == null)
        throw new ObjectDisposedException("WSServer");

      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        objLock.AcquireKey();
      try {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        // The caller's Stream is wrapped with StreamAdapter.Wrap before it reaches the engine for
        // the named connection.
        await localObj.ConfigureConnectionAsync(connectionId, StreamAdapter.Wrap(stream));
        return;
      }
      catch (MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "WSServer");
      }
      finally {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    /// This method shuts down the server on the given LocalPort.
    /// </summary>
    public Task Shutdown() {
      return Shutdown(CancellationToken.None);
    }

    /// <summary>
    /// This method shuts down the server on the given LocalPort.
    /// </summary>
    public async Task Shutdown(CancellationToken cancellationToken) {
      // Forwards to the engine's StopAsync with the caller's token lent for the call.
      if (disposed)
        throw new ObjectDisposedException("WSServer");
      WebSocketClient localObj = obj;
      if (localObj == null)
        throw new ObjectDisposedException("WSServer");

      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        objLock.AcquireKey();
      try {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        await localObj.StopAsync();
        return;
      }
      catch (MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "WSServer");
      }
      finally {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    /// This method puts the WebSocket server into listening mode.
    /// </summary>
    public Task StartListening() {
      return StartListening(CancellationToken.None);
    }

    /// <summary>
    /// This method puts the WebSocket server into listening mode.
    /// </summary>
    public async Task StartListening(CancellationToken cancellationToken) {
      // Forwards to StartAsync. Settings such as LocalHost, LocalPort and SSLCert reach the engine
      // through their setters, not through this call.
      if (disposed)
        throw new ObjectDisposedException("WSServer");
      WebSocketClient localObj = obj;
      if (localObj == null)
        throw new ObjectDisposedException("WSServer");

      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        objLock.AcquireKey();
      try {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        await localObj.StartAsync();
        return;
      }
      catch (MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "WSServer");
      }
      finally {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    /// This method stops the WebSocket server from listening for incoming connections.
    /// </summary>
    public Task StopListening() {
      return StopListening(CancellationToken.None);
    }

    /// <summary>
    /// This method stops the WebSocket server from listening for incoming connections.
    /// </summary>
    public async Task StopListening(CancellationToken cancellationToken) {
      // Forwards to StopListeningAsync under the same lock, token and exception handling as every
      // other method.
      if (disposed)
        throw new ObjectDisposedException("WSServer");
      WebSocketClient localObj = obj;
      if (localObj == null)
        throw new ObjectDisposedException("WSServer");

      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        objLock.AcquireKey();
      try {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        await localObj.StopListeningAsync();
        return;
      }
      catch (MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "WSServer");
      }
      finally {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }
#endregion
  }

}
