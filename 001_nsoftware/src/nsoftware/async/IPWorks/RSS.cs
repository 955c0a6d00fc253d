/*
 * Exposes an RSS and OPML feed engine as a ComponentModel component whose operations all return
 * Tasks. The constructor builds the engine and an EventCallRunner that share one
 * AsyncReentrantLock, gives the engine its starting values, then runs a license check. Each public
 * method repeats the runtime-key check and takes that lock. It installs the caller's cancellation
 * token on the engine, awaits one engine call, and converts engine MailExceptions into
 * IPWorksException. Properties forward directly to engine getters and setters with the same
 * conversion. The Fire methods raise the events by running async handlers one after another,
 * optionally on InvokeThrough.
 */
using System;
using Common;
using TlsHandshake;
using RssFeed = TlsHandshake.AsyncRssEngine;
using RssChannel = CertificateTools.RssChannel;
using RSSChannel = nsoftware.IPWorks.RSSChannel;
using RSSItemList = nsoftware.IPWorks.RSSItemList;
using XMLNamespaceList = nsoftware.IPWorks.XMLNamespaceList;
using HTTPCookieList = nsoftware.IPWorks.HTTPCookieList;
using Proxy = nsoftware.IPWorks.Proxy;
using ProxySettings = CertificateTools.ProxyConfiguration;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Security.Permissions;
namespace nsoftware.@async.IPWorks{
/// <summary>
/// Designer-facing component whose default event is OnTransfer. LicenseProvider names the provider
/// that LicenseManager.Validate consults in the constructor. The class implements IOpmlEvents and
/// ISslEvents, and the engine receives this instance when it is constructed.
/// </summary>
[DefaultEvent("OnTransfer")]
[LicenseProvider(typeof(RSSExtraValues))]
public class RSS : Component, IOpmlEvents, ISslEvents
{
  /// <summary>
  /// Static key passed to LicenseManager.LockContext and UnlockContext. The context stays locked
  /// until UnlockContext is called with this same object, so every construction must use one shared
  /// instance.
  /// </summary>
  private static readonly object licenseManagerLock = new object();
  /// <summary>
  /// Static slot read by GetHttpContext. While it is null, the lookup falls through to
  /// GetHttpContextBase.
  /// </summary>
  private static object httpCtx = null;

  #region Custom Code

  /// <summary>
  /// Returns the cached context or the result of the base lookup, and turns any exception into
  /// null. A null result sends the constructor to the plain LicenseManager.Validate branch instead
  /// of the temporary runtime-context branch.
  /// </summary>
  private static object GetHttpContext() {
    try {
      return httpCtx ?? GetHttpContextBase();
    } catch {
      return null;
    }
  }

  /// <summary>
  /// Fallback lookup for GetHttpContext; as written it yields null, so the result then depends only
  /// on httpCtx.
  /// </summary>
  private static object GetHttpContextBase() {
    return null;
  }

  #endregion

  // ***********************
  // Utility functions
  // ***********************

  private void CheckCancelException(Exception e) {
    // Walks the InnerException chain and rethrows the first TaskCanceledException it finds. A
    // cancelled operation therefore reaches the caller as a cancellation and is not wrapped in
    // IPWorksException by the catch blocks that call this first. If no cancellation is in the
    // chain, the method returns and the caller wraps as usual. Example: MailException, then
    // IOException, then TaskCanceledException stops at the third link and throws that exception.
    while (e != null) {
      if (e is System.Threading.Tasks.TaskCanceledException) {
        throw e;
      }
      e = e.InnerException;
    }
  }

  // ***********************
  // Component initialization
  // ***********************
  private RssFeed obj;
  /// <summary>
  /// Runner built on objLock and handed to the engine. Its Context is set to the engine once both
  /// objects exist.
  /// </summary>
  private EventCallRunner syncObj;
  /// <summary>
  /// Set by Dispose. Every async method checks it first and throws ObjectDisposedException, and the
  /// finally blocks stop resetting the engine token once it is true.
  /// </summary>
  private bool disposed;

  /// <summary>
  /// The parameterless, key-only and container-only overloads all call the two-argument
  /// constructor, passing null for whatever they lack.
  /// </summary>
  public RSS() : this(null, null) { }

  public RSS(string rtk) : this(null, rtk) { }

  public RSS(IContainer container) : this(container, null) { }

  /// <summary>
  /// Lock shared by the public methods (WaitForLockAsync, AcquireKey, ReleaseCurrentKey) and the
  /// Fire methods (IncrementActive, DecrementActive). Its field initializer runs before the
  /// constructor body, so the lock already exists when syncObj is built from it.
  /// </summary>
  private readonly AsyncReentrantLock objLock = new AsyncReentrantLock();
  /// <summary>
  /// Order matters here. The runner must exist before the engine, which takes it as an argument,
  /// and only then can the runner's Context point back at the engine. The setter calls give the
  /// engine explicit starting values, and several match the DefaultValue attributes below, such as
  /// Timeout 60 and TransferredDataLimit 0.
  /// </summary>
  public RSS(IContainer container, string rtk)
  {
    // Adding the component to a container lets that container dispose it together with its other
    // components.
    if (container != null)
      container.Add(this);
    // A MailException during setup is swallowed, so construction finishes with whatever settings
    // were applied before the failure. Other exception types propagate out of the constructor.
    try
    {
      syncObj = new EventCallRunner(objLock);
      obj = new RssFeed(this, syncObj);
      syncObj.Context = obj;
      obj.SetProductName("IPWorks");
      obj.SetBuildNumber("9785");
      obj.SetContentEncoding("");
      obj.SetAuthorization("");
      obj.SetAuthScheme(0);
      obj.SetRedirectMode(0);
      obj.SetLocalFile("");
      obj.SetPassword("");
      obj.SetRssVersion(3);
      obj.SetSslProvider(0);
      obj.SetTimeout(60);
      obj.SetRangeOffset(0);
      obj.SetUsername("");
    }
    catch (MailException _e)
    {
    }
    // When LicenseChecker reports a license, the runtime-key latch is set and the constructor
    // returns at once. Neither RTKCheck nor LicenseManager.Validate runs, and lob stays null.
    if (LicenseChecker.IsLicensed()) {
      rtk_pass = true;
      return;
    }
    // An explicit key is stored and checked immediately, so any exception from that check comes
    // out of the constructor.
    if (rtk != null) {
      this.rtk = rtk;
      RTKCheck();
    }
    else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode != System.ComponentModel.LicenseUsageMode.Designtime) {
      // Runtime path outside the designer, taken when a context is available. LicenseManager's
      // context is swapped for a RuntimeLicenseContext under a lock on the LicenseManager type,
      // validated, and restored in finally. Validation failures are discarded, and the returned
      // license is not kept, so lob stays null on this path.
      lock(typeof(System.ComponentModel.LicenseManager)) {
        // Saved so the finally block can restore exactly the context that was current before the
        // swap.
        System.ComponentModel.LicenseContext _ = System.ComponentModel.LicenseManager.CurrentContext;
        try {
          System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
          // Locking the context with licenseManagerLock stops other code from replacing
          // CurrentContext while Validate runs. UnlockContext in finally must use the same key.
          System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
          System.ComponentModel.LicenseManager.Validate(typeof(RSS), this);
        } catch {
        } finally {
          // The unlock has to come before the restore, because setting CurrentContext while the
          // context is locked throws InvalidOperationException.
          System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
          System.ComponentModel.LicenseManager.CurrentContext = _;
        }
      }
    }
    else {
      // Default path, design time included. LicenseManager.Validate throws LicenseException when
      // no valid license is found, which aborts construction. A granted license is kept in lob
      // until MyDispose releases it.
      lob = System.ComponentModel.LicenseManager.Validate(typeof(RSS), this);
    }
  }

  // ***********************
  // Properties
  // ***********************

  [DefaultValue("IPWorks 2026 - www.vendor.example")]
  [ParenthesizePropertyName(true)]
  [Editor("nsoftware.async.IPWorks.AboutRSSTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  [Description("Information about the component. Click to visit the product web page.")]
  public string About
  { get { return "IPWorks 2026 [Build 9785]"; } set { } }
  /// <summary>
  /// Runtime key for this instance. Reading returns the stored key when it is non-empty. Otherwise
  /// it asks LicenseHelper to derive a key, caches it, and maps a failure or null to an empty
  /// string, so the getter never returns null. The property is hidden from the property grid but
  /// serialized as content.
  /// </summary>
  [DefaultValue("")]
  [Description("Runtime license key (derived automatically from the development license).")]
  [Category("RSS")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(false)]
  public string RuntimeLicense {
    get {
      if (rtk != null && rtk.Length>0) return rtk;
      try {
        int res = 0;
        rtk = LicenseHelper.GetRuntimeLicense(59, typeof(RSS), ref res);
      } catch {}
      return (rtk == null) ? "" : rtk;
    }
    set {
      // A null or empty value leaves the stored key unchanged. The special value "-" is first
      // stored and then cleared to null, so the next read asks LicenseHelper again. Example:
      // setting "" after a key has been set keeps that key.
      if (value != null && value.Length > 0) this.rtk = value;
      if (value == "-") rtk = null;
    }
  }
  /// <summary>
  /// Runs the runtime-key check at most once per instance. rtk_pass latches true once a check
  /// returns. If the check throws, the flag stays false, so the next public method call tries again
  /// before it waits on objLock.
  /// </summary>
  private void RTKCheck() {
    if (!rtk_pass) {
      LicenseHelper.CheckRuntimeLicense(59, typeof(RSS), rtk);
      rtk_pass = true;
    }
  }
  /// <summary>
  /// Key supplied by the caller or derived in the RuntimeLicense getter; null means no key yet.
  /// </summary>
  private string rtk;
  /// <summary>
  /// Latch that is true once the key check has passed or LicenseChecker has already reported a
  /// license.
  /// </summary>
  private bool rtk_pass;

  // ***********************
  //  Garbage Collection
  // ***********************

  private void MyDispose() {
    // Releases the LicenseManager license, if one was granted, and nulls the field so a second
    // Dispose skips it. The engine is then disposed.
    if (lob != null) {
      lob.Dispose();
      lob = null;
    }

    if (obj != null) obj.Dispose();
  }

  /// <summary>
  /// Releases resources, then marks the component disposed. base.Dispose sits in finally, so
  /// Component still removes itself from its container and raises Disposed even if MyDispose
  /// throws.
  /// </summary>
  protected override void Dispose(bool disposing)
  {
    try {
      this.MyDispose();

      if (!this.disposed) {
        this.disposed = true;
      }
    }
    finally {
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// License returned by LicenseManager.Validate on the default constructor path; it stays null on
  /// the other paths.
  /// </summary>
  private System.ComponentModel.License lob;

  // ***********************
  // Internal Event Invokers
  // ***********************
  public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);

  // ***********************
  // Events
  // ***********************

  [Description("Fired immediately after a connection completes (or fails).")]
  public event AsyncEventHandler<RSSConnectedEventArgs> OnConnected;
  /// <summary>
  /// Raises OnConnected. With no subscribers it returns at once without building arguments.
  /// Otherwise the arguments carry the engine's current Charset, objLock's active count is raised
  /// for the whole dispatch, and handlers from the invocation list run one at a time, each awaited
  /// before the next. The token is checked before each handler, so cancellation skips the rest. The
  /// first exception, cancellation included, ends the loop. It is wrapped in a MailException with
  /// code -1, reported to OnError, and passed to the engine with SetEventError.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Advanced)]
  public async Task FireConnected(int statusCode, string description, System.Threading.CancellationToken cancellationToken) {
    if (OnConnected != null)
    {
      var e = new RSSConnectedEventArgs(cancellationToken);
      e.Charset = obj.GetCharset();
      e._StatusCode = statusCode;
      e._Description = description;
      // Raised before the try and lowered in finally, so the count stays balanced whether handlers
      // finish, throw or are cancelled.
      objLock.IncrementActive();
      try
      {
        foreach (AsyncEventHandler<RSSConnectedEventArgs> handler in OnConnected.GetInvocationList())
        {
          e.CancellationToken.ThrowIfCancellationRequested();
          // Goes through InvokeHandler so the handler can be moved to InvokeThrough. The lambda
          // captures the foreach variable, which is a fresh variable on each iteration, so each
          // call sees its own handler.
          await InvokeHandler(() => handler(this, e));
        }

      }
      catch (Exception _ex)
      {
        MailException _e = new MailException(_ex, -1, "An unhandled error occurred in the Connected event handler: " + _ex.Message);
        // OnError subscribers are told first, and only then does the engine receive the error
        // through SetEventError. ReportEventError swallows its own failures, so the SetEventError
        // call always runs.
        await ReportEventError(_e, cancellationToken);
        obj.SetEventError(_e);
      }
      finally
      {
        objLock.DecrementActive();
      }
    }
  }

  [Description("Fired to indicate changes in the connection state.")]
  public event AsyncEventHandler<RSSConnectionStatusEventArgs> OnConnectionStatus;
  /// <summary>
  /// Same dispatch as FireConnected. connectionEvent, statusCode and description are copied into
  /// the arguments unchanged.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Advanced)]
  public async Task FireConnectionStatus(string connectionEvent, int statusCode, string description, System.Threading.CancellationToken cancellationToken) {
    if (OnConnectionStatus != null)
    {
      var e = new RSSConnectionStatusEventArgs(cancellationToken);
      e.Charset = obj.GetCharset();
      e._ConnectionEvent = connectionEvent;
      e._StatusCode = statusCode;
      e._Description = description;
      objLock.IncrementActive();
      try
      {
        foreach (AsyncEventHandler<RSSConnectionStatusEventArgs> handler in OnConnectionStatus.GetInvocationList())
        {
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, e));
        }

      }
      catch (Exception _ex)
      {
        MailException _e = new MailException(_ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + _ex.Message);
        await ReportEventError(_e, cancellationToken);
        obj.SetEventError(_e);
      }
      finally
      {
        objLock.DecrementActive();
      }
    }
  }

  [Description("Fired when a connection is closed.")]
  public event AsyncEventHandler<RSSDisconnectedEventArgs> OnDisconnected;
  /// <summary>
  /// Same dispatch as FireConnected, with the closing status code and description copied into the
  /// arguments.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
  public async Task FireDisconnected(int statusCode, string description, System.Threading.CancellationToken cancellationToken) {
    if (OnDisconnected != null)
    {
      var e = new RSSDisconnectedEventArgs(cancellationToken);
      e.Charset = obj.GetCharset();
      e._StatusCode = statusCode;
      e._Description = description;
      objLock.IncrementActive();
      try
      {
        foreach (AsyncEventHandler<RSSDisconnectedEventArgs> handler in OnDisconnected.GetInvocationList())
        {
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, e));
        }

      }
      catch (Exception _ex)
      {
        MailException _e = new MailException(_ex, -1, "An unhandled error occurred in the Disconnected event handler: " + _ex.Message);
        await ReportEventError(_e, cancellationToken);
        obj.SetEventError(_e);
      }
      finally
      {
        objLock.DecrementActive();
      }
    }
  }

  [Description("This event is fired when a document finishes transferring.")]
  public event AsyncEventHandler<RSSEndTransferEventArgs> OnEndTransfer;
  /// <summary>
  /// Same dispatch pattern, carrying only the transfer direction besides Charset.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
  public async Task FireEndTransfer(int direction, System.Threading.CancellationToken cancellationToken) {
    if (OnEndTransfer != null)
    {
      var e = new RSSEndTransferEventArgs(cancellationToken);
      e.Charset = obj.GetCharset();
      e._Direction = direction;
      objLock.IncrementActive();
      try
      {
        foreach (AsyncEventHandler<RSSEndTransferEventArgs> handler in OnEndTransfer.GetInvocationList())
        {
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, e));
        }

      }
      catch (Exception _ex)
      {
        MailException _e = new MailException(_ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + _ex.Message);
        await ReportEventError(_e, cancellationToken);
        obj.SetEventError(_e);
      }
      finally
      {
        objLock.DecrementActive();
      }
    }
  }

  [Description("Fired when information is available about errors during data delivery.")]
  public event AsyncEventHandler<RSSErrorEventArgs> OnError;
  /// <summary>
  /// Dispatches OnError like the other events, with one difference: a failing handler is not sent
  /// through ReportEventError, which would raise OnError again from inside OnError. The failure
  /// reaches the engine only through SetEventError.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
  public async Task FireError(int errorCode, string description, System.Threading.CancellationToken cancellationToken) {
    if (OnError != null)
    {
      var e = new RSSErrorEventArgs(cancellationToken);
      e.Charset = obj.GetCharset();
      e._ErrorCode = errorCode;
      e._Description = description;
      objLock.IncrementActive();
      try
      {
        foreach (AsyncEventHandler<RSSErrorEventArgs> handler in OnError.GetInvocationList())
        {
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, e));
        }

      }
      catch (Exception _ex)
      {
        MailException _e = new MailException(_ex, -1, "An unhandled error occurred in the Error event handler: " + _ex.Message);
        obj.SetEventError(_e);
      }
      finally
      {
        objLock.DecrementActive();
      }
    }
  }

  [Description("Fired every time a header line comes in.")]
  public event AsyncEventHandler<RSSHeaderEventArgs> OnHeader;
  /// <summary>
  /// Same dispatch pattern. Each call carries one header field and its value.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
  public async Task FireHeader(string field, string value, System.Threading.CancellationToken cancellationToken) {
    if (OnHeader != null)
    {
      var e = new RSSHeaderEventArgs(cancellationToken);
      e.Charset = obj.GetCharset();
      e._Field = field;
      e._Value = value;
      objLock.IncrementActive();
      try
      {
        foreach (AsyncEventHandler<RSSHeaderEventArgs> handler in OnHeader.GetInvocationList())
        {
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, e));
        }

      }
      catch (Exception _ex)
      {
        MailException _e = new MailException(_ex, -1, "An unhandled error occurred in the Header event handler: " + _ex.Message);
        await ReportEventError(_e, cancellationToken);
        obj.SetEventError(_e);
      }
      finally
      {
        objLock.DecrementActive();
      }
    }
  }

  [Description("Fired once for each log message.")]
  public event AsyncEventHandler<RSSLogEventArgs> OnLog;
  /// <summary>
  /// Same dispatch pattern. The log level, message and log type are passed through without
  /// filtering, so any level filtering belongs to the handlers.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
  public async Task FireLog(int logLevel, string message, string logType, System.Threading.CancellationToken cancellationToken) {
    if (OnLog != null)
    {
      var e = new RSSLogEventArgs(cancellationToken);
      e.Charset = obj.GetCharset();
      e._LogLevel = logLevel;
      e._Message = message;
      e._LogType = logType;
      objLock.IncrementActive();
      try
      {
        foreach (AsyncEventHandler<RSSLogEventArgs> handler in OnLog.GetInvocationList())
        {
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, e));
        }

      }
      catch (Exception _ex)
      {
        MailException _e = new MailException(_ex, -1, "An unhandled error occurred in the Log event handler: " + _ex.Message);
        await ReportEventError(_e, cancellationToken);
        obj.SetEventError(_e);
      }
      finally
      {
        objLock.DecrementActive();
      }
    }
  }

  [Description("This event is fired for each value in the header section of the current OPML document.")]
  public event AsyncEventHandler<RSSOPMLHeaderEventArgs> OnOPMLHeader;
  /// <summary>
  /// Same dispatch pattern for one field and value pair from an OPML header.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
  public async Task FireOPMLHeader(string field, string value, System.Threading.CancellationToken cancellationToken) {
    if (OnOPMLHeader != null)
    {
      var e = new RSSOPMLHeaderEventArgs(cancellationToken);
      e.Charset = obj.GetCharset();
      e._Field = field;
      e._Value = value;
      objLock.IncrementActive();
      try
      {
        foreach (AsyncEventHandler<RSSOPMLHeaderEventArgs> handler in OnOPMLHeader.GetInvocationList())
        {
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, e));
        }

      }
      catch (Exception _ex)
      {
        MailException _e = new MailException(_ex, -1, "An unhandled error occurred in the OPMLHeader event handler: " + _ex.Message);
        await ReportEventError(_e, cancellationToken);
        obj.SetEventError(_e);
      }
      finally
      {
        objLock.DecrementActive();
      }
    }
  }

  [Description("This event is fired for each outline in the current OPML document.")]
  public event AsyncEventHandler<RSSOPMLOutlineEventArgs> OnOPMLOutline;
  /// <summary>
  /// Same dispatch pattern. The ten outline values, from level through otherAttrs, are copied into
  /// the arguments exactly as received, and level is not range-checked here.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
  public async Task FireOPMLOutline(int level, string text, string typeName, string title, string URL, string XMLURL, string HTMLURL, string created, string description, string otherAttrs, System.Threading.CancellationToken cancellationToken) {
    if (OnOPMLOutline != null)
    {
      var e = new RSSOPMLOutlineEventArgs(cancellationToken);
      e.Charset = obj.GetCharset();
      e._Level = level;
      e._Text = text;
      e._TypeName = typeName;
      e._Title = title;
      e._URL = URL;
      e._XMLURL = XMLURL;
      e._HTMLURL = HTMLURL;
      e._Created = created;
      e._Description = description;
      e._OtherAttrs = otherAttrs;
      objLock.IncrementActive();
      try
      {
        foreach (AsyncEventHandler<RSSOPMLOutlineEventArgs> handler in OnOPMLOutline.GetInvocationList())
        {
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, e));
        }

      }
      catch (Exception _ex)
      {
        MailException _e = new MailException(_ex, -1, "An unhandled error occurred in the OPMLOutline event handler: " + _ex.Message);
        await ReportEventError(_e, cancellationToken);
        obj.SetEventError(_e);
      }
      finally
      {
        objLock.DecrementActive();
      }
    }
  }

  [Description("Fired when a redirection is received from the server.")]
  public event AsyncEventHandler<RSSRedirectEventArgs> OnRedirect;
  /// <summary>
  /// accept is a one-element array used as an in/out slot. accept[0] seeds the arguments, any
  /// handler may change the accept value, and the final value is written back after dispatch.
  /// Example: accept[0] starts false, the first handler sets true and the second leaves it alone,
  /// so accept[0] ends true. With subscribers present, an empty array throws
  /// IndexOutOfRangeException before any handler runs.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
  public async Task FireRedirect(string location,  bool[] accept, System.Threading.CancellationToken cancellationToken) {
    if (OnRedirect != null)
    {
      var e = new RSSRedirectEventArgs(cancellationToken);
      e.Charset = obj.GetCharset();
      e._Location = location;
      e._Accept = accept[0];
      objLock.IncrementActive();
      try
      {
        foreach (AsyncEventHandler<RSSRedirectEventArgs> handler in OnRedirect.GetInvocationList())
        {
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, e));
        }

      }
      catch (Exception _ex)
      {
        MailException _e = new MailException(_ex, -1, "An unhandled error occurred in the Redirect event handler: " + _ex.Message);
        await ReportEventError(_e, cancellationToken);
        obj.SetEventError(_e);
      }
      finally
      {
        objLock.DecrementActive();
      }
      // Placed after finally rather than inside try, so the write-back also happens when a handler
      // threw; it uses whatever the arguments held at that moment. Without subscribers the outer
      // check skips it, and accept[0] keeps the caller's value.
      accept[0] = e._Accept;
    }
  }

  [Description("Fired for every cookie set by the server.")]
  public event AsyncEventHandler<RSSSetCookieEventArgs> OnSetCookie;
  /// <summary>
  /// Same dispatch pattern. The name, value, expiry, domain, path and secure flag of one cookie are
  /// copied into the arguments.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
  public async Task FireSetCookie(string name, string value, string expires, string domain, string path, bool secure, System.Threading.CancellationToken cancellationToken) {
    if (OnSetCookie != null)
    {
      var e = new RSSSetCookieEventArgs(cancellationToken);
      e.Charset = obj.GetCharset();
      e._Name = name;
      e._Value = value;
      e._Expires = expires;
      e._Domain = domain;
      e._Path = path;
      e._Secure = secure;
      objLock.IncrementActive();
      try
      {
        foreach (AsyncEventHandler<RSSSetCookieEventArgs> handler in OnSetCookie.GetInvocationList())
        {
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, e));
        }

      }
      catch (Exception _ex)
      {
        MailException _e = new MailException(_ex, -1, "An unhandled error occurred in the SetCookie event handler: " + _ex.Message);
        await ReportEventError(_e, cancellationToken);
        obj.SetEventError(_e);
      }
      finally
      {
        objLock.DecrementActive();
      }
    }
  }

  [Description("Fired after the server presents its certificate to the client.")]
  public event AsyncEventHandler<RSSSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;
  /// <summary>
  /// Same in/out pattern as FireRedirect. accept[0] seeds the arguments and receives the final
  /// accept value, even after a handler failure. The encoded certificate, subject, issuer and
  /// status are copied in alongside it.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
  public async Task FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status,  bool[] accept, System.Threading.CancellationToken cancellationToken) {
    if (OnSSLServerAuthentication != null)
    {
      var e = new RSSSSLServerAuthenticationEventArgs(cancellationToken);
      e.Charset = obj.GetCharset();
      e._CertEncodedB = certEncoded;
      e._CertSubject = certSubject;
      e._CertIssuer = certIssuer;
      e._Status = status;
      e._Accept = accept[0];
      objLock.IncrementActive();
      try
      {
        foreach (AsyncEventHandler<RSSSSLServerAuthenticationEventArgs> handler in OnSSLServerAuthentication.GetInvocationList())
        {
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, e));
        }

      }
      catch (Exception _ex)
      {
        MailException _e = new MailException(_ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + _ex.Message);
        await ReportEventError(_e, cancellationToken);
        obj.SetEventError(_e);
      }
      finally
      {
        objLock.DecrementActive();
      }
      // Writes back the decision reached by the handlers, or the seed value if none changed it.
      accept[0] = e._Accept;
    }
  }

  [Description("Fired when secure connection progress messages are available.")]
  public event AsyncEventHandler<RSSSSLStatusEventArgs> OnSSLStatus;
  /// <summary>
  /// Same dispatch pattern for one progress message of the secure connection.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
  public async Task FireSSLStatus(string message, System.Threading.CancellationToken cancellationToken) {
    if (OnSSLStatus != null)
    {
      var e = new RSSSSLStatusEventArgs(cancellationToken);
      e.Charset = obj.GetCharset();
      e._Message = message;
      objLock.IncrementActive();
      try
      {
        foreach (AsyncEventHandler<RSSSSLStatusEventArgs> handler in OnSSLStatus.GetInvocationList())
        {
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, e));
        }

      }
      catch (Exception _ex)
      {
        MailException _e = new MailException(_ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + _ex.Message);
        await ReportEventError(_e, cancellationToken);
        obj.SetEventError(_e);
      }
      finally
      {
        objLock.DecrementActive();
      }
    }
  }

  [Description("This event is fired when a document starts transferring (after the headers).")]
  public event AsyncEventHandler<RSSStartTransferEventArgs> OnStartTransfer;
  /// <summary>
  /// Same dispatch pattern as FireEndTransfer, carrying only the direction.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
  public async Task FireStartTransfer(int direction, System.Threading.CancellationToken cancellationToken) {
    if (OnStartTransfer != null)
    {
      var e = new RSSStartTransferEventArgs(cancellationToken);
      e.Charset = obj.GetCharset();
      e._Direction = direction;
      objLock.IncrementActive();
      try
      {
        foreach (AsyncEventHandler<RSSStartTransferEventArgs> handler in OnStartTransfer.GetInvocationList())
        {
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, e));
        }

      }
      catch (Exception _ex)
      {
        MailException _e = new MailException(_ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + _ex.Message);
        await ReportEventError(_e, cancellationToken);
        obj.SetEventError(_e);
      }
      finally
      {
        objLock.DecrementActive();
      }
    }
  }

  [Description("Fired when the HTTP status line is received from the server.")]
  public event AsyncEventHandler<RSSStatusEventArgs> OnStatus;
  /// <summary>
  /// Same dispatch pattern. The HTTP version, status code and description from the status line are
  /// copied in.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
  public async Task FireStatus(string HTTPVersion, int statusCode, string description, System.Threading.CancellationToken cancellationToken) {
    if (OnStatus != null)
    {
      var e = new RSSStatusEventArgs(cancellationToken);
      e.Charset = obj.GetCharset();
      e._HTTPVersion = HTTPVersion;
      e._StatusCode = statusCode;
      e._Description = description;
      objLock.IncrementActive();
      try
      {
        foreach (AsyncEventHandler<RSSStatusEventArgs> handler in OnStatus.GetInvocationList())
        {
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, e));
        }

      }
      catch (Exception _ex)
      {
        MailException _e = new MailException(_ex, -1, "An unhandled error occurred in the Status event handler: " + _ex.Message);
        await ReportEventError(_e, cancellationToken);
        obj.SetEventError(_e);
      }
      finally
      {
        objLock.DecrementActive();
      }
    }
  }

  [Description("Fired while a document transfers (delivers document).")]
  public event AsyncEventHandler<RSSTransferEventArgs> OnTransfer;
  /// <summary>
  /// Same dispatch pattern, building fresh arguments on every call. Each set carries the running
  /// byte count, the percentage and the current data chunk as a byte array, so per-call work in
  /// handlers directly slows the transfer.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
  public async Task FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, System.Threading.CancellationToken cancellationToken) {
    if (OnTransfer != null)
    {
      var e = new RSSTransferEventArgs(cancellationToken);
      e.Charset = obj.GetCharset();
      e._Direction = direction;
      e._BytesTransferred = bytesTransferred;
      e._PercentDone = percentDone;
      e._TextB = text;
      objLock.IncrementActive();
      try
      {
        foreach (AsyncEventHandler<RSSTransferEventArgs> handler in OnTransfer.GetInvocationList())
        {
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, e));
        }

      }
      catch (Exception _ex)
      {
        MailException _e = new MailException(_ex, -1, "An unhandled error occurred in the Transfer event handler: " + _ex.Message);
        await ReportEventError(_e, cancellationToken);
        obj.SetEventError(_e);
      }
      finally
      {
        objLock.DecrementActive();
      }
    }
  }

  /// <summary>
  /// Forwards a handler failure to OnError using the MailException's code and message. It builds
  /// its own arguments without a Charset and skips the per-handler cancellation check. Any
  /// exception from an OnError handler is swallowed, which also stops the remaining OnError
  /// handlers, so the caller always goes on to SetEventError.
  /// </summary>
  private async Task ReportEventError(MailException ce, System.Threading.CancellationToken cancellationToken) {
    if (OnError != null) {
      var args = new RSSErrorEventArgs(cancellationToken);
      args._ErrorCode = ce.GetErrorCode();
      args._Description = ce.GetErrorMessage();
      try {
        foreach (AsyncEventHandler<RSSErrorEventArgs> handler in OnError.GetInvocationList()) {
          await InvokeHandler(() => handler(this, args));
        }
      } catch (Exception) {}
    }
  }
  /// <summary>
  /// Optional SynchronizationContext for handler calls. When it is null, handlers run on whatever
  /// context raised the event.
  /// </summary>
  private System.Threading.SynchronizationContext invoker;

  /// <summary>
  /// InvokeHandler reads this on every handler call, so a change takes effect from the next
  /// handler, even within one dispatch.
  /// </summary>
  [DefaultValue(null)]
  [Description("If set to a valid Control, all event calls are synchronized through it.")]
  [Browsable(true)]
  public System.Threading.SynchronizationContext InvokeThrough{ get { return invoker; } set { invoker = value; } }

  /// <summary>
  /// Runs one handler directly or on InvokeThrough. It marshals only when a context is set and is
  /// not already current, so it never posts to itself. The posted callback stores the handler's
  /// Task in a TaskCompletionSource, or the exception if the handler throws before returning a
  /// Task. await await first waits for the post to run, then for the handler's own Task, so both
  /// kinds of failure reach the Fire method's catch.
  /// </summary>
  private async Task InvokeHandler(Func<Task> invoke) {
    var context = invoker;
    if (context != null && context != System.Threading.SynchronizationContext.Current) {
      // RunContinuationsAsynchronously stops the awaiting Fire method from resuming inline on the
      // target context's thread when TrySetResult runs there.
      var posted = new System.Threading.Tasks.TaskCompletionSource<Task>(System.Threading.Tasks.TaskCreationOptions.RunContinuationsAsynchronously);
      context.Post(state => {
        try {
          posted.TrySetResult(invoke());
        } catch (Exception e) {
          posted.TrySetException(e);
        }
      }, null);
      await await posted.Task;
    } else {
      // Same context or none, so the handler is awaited in place. A synchronous throw and a
      // faulted Task both surface here.
      await invoke();
    }
  }

  // ***********************
  // Activation
  // ***********************


  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public Object SyncRoot {
    // Both accessors go straight to the engine, without the IPWorksException conversion the other
    // properties use.
    get {return obj.GetSyncRoot();}
    set {obj.SetSyncRoot(value);}
  }


  // ***********************
  // Properties (Public)
  // ***********************


  [DefaultValue("")]
  [Description("This property includes a list of acceptable MIME types for the request.")]
  [Category("RSS")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(true)]
  public string Accept {
    // Like the properties below, each accessor calls one engine member and rethrows an engine
    // MailException as IPWorksException tagged "RSS", passing the original to its constructor.
    // Here both directions use the engine's content-encoding accessors. The constructor starts
    // that value as an empty string, matching DefaultValue("").
    get {
      try {
        return obj.GetContentEncoding();
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
    set {
      try {
        obj.SetContentEncoding(value);
      }
      catch(MailException _ex) {
        throw new IPWorksException(_ex, "RSS");
      }
    }
  }
  [DefaultValue("")]
  [Description("This property includes the Authorization string to be sent to the server.")]
  [Category("RSS")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(true)]
  public string Authorization {
    // Reads through GetAuthorizationHeader and writes through SetAuthorization. The constructor
    // sets an empty starting value.
    get {
      try {
        return obj.GetAuthorizationHeader();
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
    set {
      try {
        obj.SetAuthorization(value);
      }
      catch(MailException _ex) {
        throw new IPWorksException(_ex, "RSS");
      }
    }
  }
  [DefaultValue(RSSAuthSchemes.authBasic)]
  [Description("This property specifies the authentication scheme to use when server authentication is required.")]
  [Category("RSS")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(true)]
  public RSSAuthSchemes AuthScheme {
    // Casts between the enum and the engine's integer without a range check, so an integer the
    // enum does not define still comes back as an enum value.
    get {
      try {
        return (RSSAuthSchemes)(obj.GetAuthScheme());
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
    set {
      try {
        obj.SetAuthScheme((int)value);
      }
      catch(MailException _ex) {
        throw new IPWorksException(_ex, "RSS");
      }
    }
  }
  [Description("This property includes the channel data for the feed.")]
  [Category("RSS")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  public RSSChannel Channel {
    // Each read wraps the engine's current RssChannel in a new RSSChannel, or returns null when
    // the engine has none. A write passes the unwrapped engine object, or null.
    get {
      try {
        RssChannel val = obj.GetChannel();
        return val != null ? new RSSChannel(val) : null;
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
    set {
      try {
        obj.SetChannel(value == null ? null : value.Unwrap());
      }
      catch(MailException _ex) {
        throw new IPWorksException(_ex, "RSS");
      }
    }
  }
  /// <summary>
  /// Designer hook found through the ShouldSerialize naming rule. The channel is written to
  /// designer code only while the getter returns non-null. Because it reads the property, it can
  /// throw the same IPWorksException.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
  private bool ShouldSerializeChannel() { return Channel != null; }
  [DefaultValue(false)]
  [Description("Whether the component is connected.")]
  [Category("RSS")]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  public bool Connected {
    // Read-only and hidden from serialization. It reports the engine's IsHttp2Available result.
    get {
      try {
        return obj.IsHttp2Available();
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
  }
  [Description("A collection of cookies.")]
  [Category("RSS")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(false)]
  public HTTPCookieList Cookies {
    // Builds a new HTTPCookieList over the engine's cookies on every read, so two reads give
    // different wrapper objects. There is no setter; changes go through the wrapper or AddCookie.
    get {
      try {
        return new HTTPCookieList(obj.GetCookies(), false);
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
  }
  [Description("A set of properties related to firewall access.")]
  [Category("RSS")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  public Firewall Firewall {
    // Same wrap-or-null pattern as Channel, around the engine's FirewallSettings.
    get {
      try {
        FirewallSettings val = obj.GetFirewall();
        return val != null ? new Firewall(val) : null;
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
    set {
      try {
        obj.SetFirewall(value == null ? null : value.Unwrap());
      }
      catch(MailException _ex) {
        throw new IPWorksException(_ex, "RSS");
      }
    }
  }
  /// <summary>
  /// Firewall settings are serialized by the designer only while the getter returns non-null.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
  private bool ShouldSerializeFirewall() { return Firewall != null; }
  [DefaultValue(RSSFollowRedirects.frNever)]
  [Description("Determines what happens when the server issues a redirect.")]
  [Category("RSS")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(true)]
  public RSSFollowRedirects FollowRedirects {
    // Enum cast over the engine's redirect mode. The constructor sets the mode to 0 at startup.
    get {
      try {
        return (RSSFollowRedirects)(obj.GetRedirectMode());
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
    set {
      try {
        obj.SetRedirectMode((int)value);
      }
      catch(MailException _ex) {
        throw new IPWorksException(_ex, "RSS");
      }
    }
  }
  [DefaultValue(true)]
  [Description("The current status of the component.")]
  [Category("RSS")]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(true)]
  public bool Idle {
    // Read-only. It reports the engine's IsAuthNone result.
    get {
      try {
        return obj.IsAuthNone();
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
  }
  [DefaultValue("")]
  [Description("This property includes a date determining the maximum age of the desired document.")]
  [Category("RSS")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  public string IfModifiedSince {
    // Stored through the engine's AcceptLanguage accessors. It is hidden from the property grid
    // and never written by the designer, so it must be set in code.
    get {
      try {
        return obj.GetAcceptLanguage();
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
    set {
      try {
        obj.SetAcceptLanguage(value);
      }
      catch(MailException _ex) {
        throw new IPWorksException(_ex, "RSS");
      }
    }
  }
  [Description("This property includes a collection of items in the current RSS feed.")]
  [Category("RSS")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  public RSSItemList Items {
    // Builds a new RSSItemList over the engine's items on every read, passing false as the
    // wrapper's second argument, like Cookies and Namespaces.
    get {
      try {
        return new RSSItemList(obj.GetItems(), false);
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
  }
  [DefaultValue("")]
  [Description("This property includes the path to a local file for downloading. If the file exists, it is overwritten.")]
  [Category("RSS")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(true)]
  public string LocalFile {
    // Plain pass-through to the engine; the constructor starts it as an empty string.
    get {
      try {
        return obj.GetLocalFile();
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
    set {
      try {
        obj.SetLocalFile(value);
      }
      catch(MailException _ex) {
        throw new IPWorksException(_ex, "RSS");
      }
    }
  }
  [DefaultValue("")]
  [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
  [Category("RSS")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(true)]
  public string LocalHost {
    // Marked Hidden for serialization, so the designer never writes it into generated code even
    // though it appears in the grid.
    get {
      try {
        return obj.GetLocalHost();
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
    set {
      try {
        obj.SetLocalHost(value);
      }
      catch(MailException _ex) {
        throw new IPWorksException(_ex, "RSS");
      }
    }
  }
  [Description("This property includes a collection of namespaces in the current namespace stack.")]
  [Category("RSS")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(false)]
  public XMLNamespaceList Namespaces {
    // New XMLNamespaceList over the engine's namespace collection on every read. Entries are added
    // through AddNamespace.
    get {
      try {
        return new XMLNamespaceList(obj.GetNamespaces(), false);
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
  }
  [DefaultValue("")]
  [Description("Other headers as determined by the user (optional).")]
  [Category("RSS")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  public string OtherHeaders {
    // Stored through the engine's cookie-value accessors. Hidden and not browsable, so it is set
    // only in code.
    get {
      try {
        return obj.GetCookieValue();
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
    set {
      try {
        obj.SetCookieValue(value);
      }
      catch(MailException _ex) {
        throw new IPWorksException(_ex, "RSS");
      }
    }
  }
  [Description("This property includes a collection of headers returned from the last request.")]
  [Category("RSS")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(false)]
  public HeaderList ParsedHeaders {
    // Builds a new HeaderList on each read, passing true as the second argument, unlike the other
    // list wrappers here, which pass false.
    get {
      try {
        return new HeaderList(obj.GetHeaders(), true);
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
  }
  [DefaultValue("")]
  [Description("This property includes a password if authentication is to be used.")]
  [Category("RSS")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(true)]
  public string Password {
    // Pass-through to the engine; the constructor starts it empty.
    get {
      try {
        return obj.GetPassword();
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
    set {
      try {
        obj.SetPassword(value);
      }
      catch(MailException _ex) {
        throw new IPWorksException(_ex, "RSS");
      }
    }
  }
  [Description("A set of properties related to proxy access.")]
  [Category("RSS")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  public Proxy Proxy {
    // Same wrap-or-null pattern, around the engine's ProxySettings.
    get {
      try {
        ProxySettings val = obj.GetProxyState();
        return val != null ? new Proxy(val) : null;
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
    set {
      try {
        obj.SetProxyState(value == null ? null : value.Unwrap());
      }
      catch(MailException _ex) {
        throw new IPWorksException(_ex, "RSS");
      }
    }
  }
  /// <summary>
  /// Proxy settings are serialized by the designer only while the getter returns non-null.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
  private bool ShouldSerializeProxy() { return Proxy != null; }
  [DefaultValue("")]
  [Description("This property includes the referer URL/document (optional).")]
  [Category("RSS")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  public string Referer {
    // Pass-through to the engine's referrer accessors; hidden from the grid and from
    // serialization.
    get {
      try {
        return obj.GetReferrer();
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
    set {
      try {
        obj.SetReferrer(value);
      }
      catch(MailException _ex) {
        throw new IPWorksException(_ex, "RSS");
      }
    }
  }
  [DefaultValue("")]
  [Description("This property includes the complete text of the RSS XML file.")]
  [Category("RSS")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  public string RSSData {
    // Reading returns the engine's content text, and writing hands the string to SetContent.
    get {
      try {
        return obj.GetContentText();
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
    set {
      try {
        obj.SetContent(value);
      }
      catch(MailException _ex) {
        throw new IPWorksException(_ex, "RSS");
      }
    }
  }
  [DefaultValue(RSSRSSVersions.rssVersion200)]
  [Description("This property includes the RSS protocol version of the current RSS feed.")]
  [Category("RSS")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(true)]
  public RSSRSSVersions RSSVersion {
    // Enum cast over the engine's integer version, with no range check in either direction.
    get {
      try {
        return (RSSRSSVersions)(obj.GetRssVersion());
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
    set {
      try {
        obj.SetRssVersion((int)value);
      }
      catch(MailException _ex) {
        throw new IPWorksException(_ex, "RSS");
      }
    }
  }
  [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
  [Category("RSS")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public Certificate SSLAcceptServerCert {
    // Wraps the engine's Certificate2 in a new Certificate, or returns null. The setter unwraps
    // the value, or passes null.
    get {
      try {
        Certificate2 val = obj.GetSslAcceptServerCert();
        return val != null ? new Certificate(val) : null;
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
    set {
      try {
        obj.SetSslAcceptServerCert(value == null ? null : value.Unwrap());
      }
      catch(MailException _ex) {
        throw new IPWorksException(_ex, "RSS");
      }
    }
  }
  /// <summary>
  /// Serialized only while a certificate is set.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
  private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }
  [Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
  [Category("RSS")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public Certificate SSLCert {
    // Same wrap-or-null pattern as SSLAcceptServerCert, for the certificate used during
    // negotiation.
    get {
      try {
        Certificate2 val = obj.GetSslCert();
        return val != null ? new Certificate(val) : null;
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
    set {
      try {
        obj.SetSslCert(value == null ? null : value.Unwrap());
      }
      catch(MailException _ex) {
        throw new IPWorksException(_ex, "RSS");
      }
    }
  }
  [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
  private bool ShouldSerializeSSLCert() { return SSLCert != null; }
  [DefaultValue(RSSSSLProviders.sslpAutomatic)]
  [Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")]
  [Category("RSS")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(true)]
  public RSSSSLProviders SSLProvider {
    // Enum cast over the engine's provider number. The constructor sets it to 0 at startup.
    get {
      try {
        return (RSSSSLProviders)(obj.GetSslProvider());
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
    set {
      try {
        obj.SetSslProvider((int)value);
      }
      catch(MailException _ex) {
        throw new IPWorksException(_ex, "RSS");
      }
    }
  }
  [Description("The server certificate for the last established connection.")]
  [Category("RSS")]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  public Certificate SSLServerCert {
    // Read-only wrap-or-null over the engine's server certificate.
    get {
      try {
        Certificate2 val = obj.GetSslServerCert();
        return val != null ? new Certificate(val) : null;
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
  }
  /// <summary>
  /// Always false, so the designer never writes this read-only certificate.
  /// </summary>
  [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
  private bool ShouldSerializeSSLServerCert() { return false; /*readonly*/ }
  [DefaultValue(60)]
  [Description("The timeout for the component.")]
  [Category("RSS")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(true)]
  public int Timeout {
    // Passed to the engine without validation here. The constructor's SetTimeout(60) matches
    // DefaultValue(60), so a new component shows the default in the designer and the value is left
    // out of generated code.
    get {
      try {
        return obj.GetTimeout();
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
    set {
      try {
        obj.SetTimeout(value);
      }
      catch(MailException _ex) {
        throw new IPWorksException(_ex, "RSS");
      }
    }
  }
  [Description("This property includes the contents of the last response from the server.")]
  [Category("RSS")]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  public byte[] TransferredDataB {
    // Raw bytes from the engine's GetRequestBody, returned exactly as the engine hands them over.
    get {
      try {
        return obj.GetRequestBody();
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
  }
  [DefaultValue("")]
  [Description("This property includes the contents of the last response from the server.")]
  [Category("RSS")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  public string TransferredData {
    // Decodes the same bytes as TransferredDataB using the charset the engine reports at the time
    // of the read, so the string depends on that charset and not on when the data arrived.
    get {
      try {
        return TextCodec.DecodeText(obj.GetRequestBody(), obj.GetCharset());
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
  }
  [DefaultValue(0L)]
  [Description("This property includes the maximum number of bytes of data to be transferred.")]
  [Category("RSS")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(true)]
  public long TransferredDataLimit {
    get {
      try {
        // Backed by the engine's range offset. The constructor sets 0, matching DefaultValue(0L).
        return obj.GetRangeOffset();
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
    set {
      try {
        obj.SetRangeOffset(value);
      }
      catch(MailException _ex) {
        throw new IPWorksException(_ex, "RSS");
      }
    }
  }
  [DefaultValue("")]
  [Description("The full set of headers as received from the server.")]
  [Category("RSS")]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  public string TransferredHeaders {
    get {
      try {
        // Read-only text from the engine's GetRawData.
        return obj.GetRawData();
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
  }
  [DefaultValue("")]
  [Description("This property includes a user name if authentication is to be used.")]
  [Category("RSS")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(true)]
  public string User {
    get {
      try {
        // Pass-through to the engine's username; the constructor starts it empty.
        return obj.GetUsername();
      } catch(MailException ex) {
        throw new IPWorksException(ex, "RSS");
      }
    }
    set {
      try {
        obj.SetUsername(value);
      }
      catch(MailException _ex) {
        throw new IPWorksException(_ex, "RSS");
      }
    }
  }


  // ***********************
  // Methods
  // ***********************
  public Task AddCookie(string cookieName, string cookieValue) {
    // The overload without a token passes CancellationToken.None and returns the inner Task
    // directly. Each method below pairs its overloads the same way.
    return AddCookie(cookieName, cookieValue, System.Threading.CancellationToken.None);
  }

  /// <summary>
  /// Call pattern shared by every public method. It rejects use after Dispose, copies obj once so
  /// the call uses one engine reference, and runs the runtime-key check before waiting on the lock.
  /// Only when the lock was entered is the caller's token installed on the engine and reset to None
  /// afterwards. Engine MailExceptions become IPWorksException unless they contain a
  /// TaskCanceledException. This method forwards to SetCookieAsync.
  /// </summary>
  public async Task AddCookie(string cookieName, string cookieValue, System.Threading.CancellationToken cancellationToken) {
    if (disposed)
      throw new ObjectDisposedException("RSS");
    RssFeed localObj = obj;
    if (localObj == null)
      throw new ObjectDisposedException("RSS");
    RTKCheck();
    var entered = await objLock.WaitForLockAsync(cancellationToken);
    // The key is taken only when entered is true, and ReleaseCurrentKey in finally receives the
    // same flag, so acquire and release stay paired.
    if (entered) objLock.AcquireKey();
    try {
      // When entered is false the engine call still runs, but this method neither installs its
      // token nor clears one. The engine keeps whatever token it already holds.
      if (entered) localObj.SetCancellationToken(cancellationToken);
      await localObj.SetCookieAsync(cookieName, cookieValue);
    }
    catch(MailException _ex) {
      // Must run before wrapping. Otherwise a cancellation would reach the caller as
      // IPWorksException instead of TaskCanceledException.
      CheckCancelException(_ex);
      throw new IPWorksException(_ex, "RSS");
    }
    finally {
      // Skipped after Dispose so the disposed engine is not touched. The lock is released in
      // either case.
      if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
      objLock.ReleaseCurrentKey(entered);
    }
  }

  public Task AddItem(string title, string description, string link) {
    return AddItem(title, description, link, System.Threading.CancellationToken.None);
  }

  /// <summary>
  /// Appends an item through the engine's AddItemAsync under the shared pattern. Title, description
  /// and link are passed through unchanged.
  /// </summary>
  public async Task AddItem(string title, string description, string link, System.Threading.CancellationToken cancellationToken) {
    if (disposed)
      throw new ObjectDisposedException("RSS");
    RssFeed localObj = obj;
    if (localObj == null)
      throw new ObjectDisposedException("RSS");
    RTKCheck();
    var entered = await objLock.WaitForLockAsync(cancellationToken);
    if (entered) objLock.AcquireKey();
    try {
      if (entered) localObj.SetCancellationToken(cancellationToken);
      await localObj.AddItemAsync(title, description, link);
    }
    catch(MailException _ex) {
      CheckCancelException(_ex);
      throw new IPWorksException(_ex, "RSS");
    }
    finally {
      if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
      objLock.ReleaseCurrentKey(entered);
    }
  }

  public Task AddNamespace(string prefix, string namespaceURI) {
    return AddNamespace(prefix, namespaceURI, System.Threading.CancellationToken.None);
  }

  /// <summary>
  /// Forwards the prefix and URI to the engine's AddPropertyAsync under the shared pattern.
  /// </summary>
  public async Task AddNamespace(string prefix, string namespaceURI, System.Threading.CancellationToken cancellationToken) {
    if (disposed)
      throw new ObjectDisposedException("RSS");
    RssFeed localObj = obj;
    if (localObj == null)
      throw new ObjectDisposedException("RSS");
    RTKCheck();
    var entered = await objLock.WaitForLockAsync(cancellationToken);
    if (entered) objLock.AcquireKey();
    try {
      if (entered) localObj.SetCancellationToken(cancellationToken);
      await localObj.AddPropertyAsync(prefix, namespaceURI);
    }
    catch(MailException _ex) {
      CheckCancelException(_ex);
      throw new IPWorksException(_ex, "RSS");
    }
    finally {
      if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
      objLock.ReleaseCurrentKey(entered);
    }
  }

  /// <summary>
  /// Token-free overload. It returns the token overload's Task&lt;string&gt; directly.
  /// </summary>
  public Task<string> Config(string configurationString) {
    return Config(configurationString, System.Threading.CancellationToken.None);
  }

  /// <summary>
  /// Answers four exact, case-sensitive keys locally: NodeID, BuildInfo, MajorVersion and
  /// LicenseInfo. This happens after the disposed check but before the key check and the lock, so
  /// these keys still work when RTKCheck would throw. Any other string, null included, goes to the
  /// engine's ConfigAsync, and that result is returned.
  /// </summary>
  public async Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken) {
    if (disposed)
      throw new ObjectDisposedException("RSS");
    RssFeed localObj = obj;
    if (localObj == null)
      throw new ObjectDisposedException("RSS");
    if (configurationString == "NodeID") return NodeIdProvider.GetNodeId();
    if (configurationString == "BuildInfo") return "26.0.9785";
    if (configurationString == "MajorVersion") return "26";
    if (configurationString == "LicenseInfo") return LicenseHelper.GetLicenseInfo(59, typeof(RSS), rtk, "");
    // If the trimmed string starts with UseFIPSCompliantAPI in any letter case and the untrimmed
    // string has '=' after index 0, LicenseHelper.EnableFips is called with the stored key before
    // the setting goes on to the engine. Example: " usefipscompliantapi=true" matches, with '=' at
    // index 20. "UseFIPSCompliantAPI" alone has no '=', so EnableFips is not called.
    if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) LicenseHelper.EnableFips(rtk);
    RTKCheck();
    var entered = await objLock.WaitForLockAsync(cancellationToken);
    if (entered) objLock.AcquireKey();
    try {
      if (entered) localObj.SetCancellationToken(cancellationToken);
      return await localObj.ConfigAsync(configurationString);
    }
    catch(MailException _ex) {
      CheckCancelException(_ex);
      throw new IPWorksException(_ex, "RSS");
    }
    finally {
      if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
      objLock.ReleaseCurrentKey(entered);
    }
  }

  public Task DoEvents() {
    return DoEvents(System.Threading.CancellationToken.None);
  }

  /// <summary>
  /// Forwards to the engine's DoEventsAsync under the shared pattern.
  /// </summary>
  public async Task DoEvents(System.Threading.CancellationToken cancellationToken) {
    if (disposed)
      throw new ObjectDisposedException("RSS");
    RssFeed localObj = obj;
    if (localObj == null)
      throw new ObjectDisposedException("RSS");
    RTKCheck();
    var entered = await objLock.WaitForLockAsync(cancellationToken);
    if (entered) objLock.AcquireKey();
    try {
      if (entered) localObj.SetCancellationToken(cancellationToken);
      await localObj.DoEventsAsync();
    }
    catch(MailException _ex) {
      CheckCancelException(_ex);
      throw new IPWorksException(_ex, "RSS");
    }
    finally {
      if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
      objLock.ReleaseCurrentKey(entered);
    }
  }

  public Task GetFeed(string URL) {
    return GetFeed(URL, System.Threading.CancellationToken.None);
  }

  /// <summary>
  /// Loads the feed through the engine's LoadFeedAsync for the given URL under the shared pattern.
  /// </summary>
  public async Task GetFeed(string URL, System.Threading.CancellationToken cancellationToken) {
    if (disposed)
      throw new ObjectDisposedException("RSS");
    RssFeed localObj = obj;
    if (localObj == null)
      throw new ObjectDisposedException("RSS");
    RTKCheck();
    var entered = await objLock.WaitForLockAsync(cancellationToken);
    if (entered) objLock.AcquireKey();
    try {
      if (entered) localObj.SetCancellationToken(cancellationToken);
      await localObj.LoadFeedAsync(URL);
    }
    catch(MailException _ex) {
      CheckCancelException(_ex);
      throw new IPWorksException(_ex, "RSS");
    }
    finally {
      if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
      objLock.ReleaseCurrentKey(entered);
    }
  }

  public Task<string> GetProperty(string propertyName) {
    return GetProperty(propertyName, System.Threading.CancellationToken.None);
  }

  /// <summary>
  /// Returns the string produced by the engine's GetPropertyAsync under the shared pattern.
  /// </summary>
  public async Task<string> GetProperty(string propertyName, System.Threading.CancellationToken cancellationToken) {
    if (disposed)
      throw new ObjectDisposedException("RSS");
    RssFeed localObj = obj;
    if (localObj == null)
      throw new ObjectDisposedException("RSS");
    RTKCheck();
    var entered = await objLock.WaitForLockAsync(cancellationToken);
    if (entered) objLock.AcquireKey();
    try {
      if (entered) localObj.SetCancellationToken(cancellationToken);
      return await localObj.GetPropertyAsync(propertyName);
    }
    catch(MailException _ex) {
      CheckCancelException(_ex);
      throw new IPWorksException(_ex, "RSS");
    }
    finally {
      if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
      objLock.ReleaseCurrentKey(entered);
    }
  }

  public Task GetURL(string URL) {
    return GetURL(URL, System.Threading.CancellationToken.None);
  }

  /// <summary>
  /// Forwards the URL to the engine's LoadFileBytesAsync under the shared pattern.
  /// </summary>
  public async Task GetURL(string URL, System.Threading.CancellationToken cancellationToken) {
    if (disposed)
      throw new ObjectDisposedException("RSS");
    RssFeed localObj = obj;
    if (localObj == null)
      throw new ObjectDisposedException("RSS");
    RTKCheck();
    var entered = await objLock.WaitForLockAsync(cancellationToken);
    if (entered) objLock.AcquireKey();
    try {
      if (entered) localObj.SetCancellationToken(cancellationToken);
      await localObj.LoadFileBytesAsync(URL);
    }
    catch(MailException _ex) {
      CheckCancelException(_ex);
      throw new IPWorksException(_ex, "RSS");
    }
    finally {
      if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
      objLock.ReleaseCurrentKey(entered);
    }
  }

  public Task Interrupt() {
    return Interrupt(System.Threading.CancellationToken.None);
  }

  /// <summary>
  /// Forwards to the engine's CloseAsync2 and takes objLock in the same way as every other method.
  /// </summary>
  public async Task Interrupt(System.Threading.CancellationToken cancellationToken) {
    if (disposed)
      throw new ObjectDisposedException("RSS");
    RssFeed localObj = obj;
    if (localObj == null)
      throw new ObjectDisposedException("RSS");
    RTKCheck();
    var entered = await objLock.WaitForLockAsync(cancellationToken);
    if (entered) objLock.AcquireKey();
    try {
      if (entered) localObj.SetCancellationToken(cancellationToken);
      await localObj.CloseAsync2();
    }
    catch(MailException _ex) {
      CheckCancelException(_ex);
      throw new IPWorksException(_ex, "RSS");
    }
    finally {
      if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
      objLock.ReleaseCurrentKey(entered);
    }
  }

  public Task<string> OPMLAttr(string attrName) {
    return OPMLAttr(attrName, System.Threading.CancellationToken.None);
  }

  /// <summary>
  /// Returns the string produced by the engine's ConvertTextAsync for the attribute name.
  /// </summary>
  public async Task<string> OPMLAttr(string attrName, System.Threading.CancellationToken cancellationToken) {
    if (disposed)
      throw new ObjectDisposedException("RSS");
    RssFeed localObj = obj;
    if (localObj == null)
      throw new ObjectDisposedException("RSS");
    RTKCheck();
    var entered = await objLock.WaitForLockAsync(cancellationToken);
    if (entered) objLock.AcquireKey();
    try {
      if (entered) localObj.SetCancellationToken(cancellationToken);
      return await localObj.ConvertTextAsync(attrName);
    }
    catch(MailException _ex) {
      CheckCancelException(_ex);
      throw new IPWorksException(_ex, "RSS");
    }
    finally {
      if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
      objLock.ReleaseCurrentKey(entered);
    }
  }

  public Task Put(string URL) {
    return Put(URL, System.Threading.CancellationToken.None);
  }

  /// <summary>
  /// Forwards the URL to the engine's DeleteAsync under the shared pattern.
  /// </summary>
  public async Task Put(string URL, System.Threading.CancellationToken cancellationToken) {
    if (disposed)
      throw new ObjectDisposedException("RSS");
    RssFeed localObj = obj;
    if (localObj == null)
      throw new ObjectDisposedException("RSS");
    RTKCheck();
    var entered = await objLock.WaitForLockAsync(cancellationToken);
    if (entered) objLock.AcquireKey();
    try {
      if (entered) localObj.SetCancellationToken(cancellationToken);
      await localObj.DeleteAsync(URL);
    }
    catch(MailException _ex) {
      CheckCancelException(_ex);
      throw new IPWorksException(_ex, "RSS");
    }
    finally {
      if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
      objLock.ReleaseCurrentKey(entered);
    }
  }

  public Task ReadFile(string fileName) {
    return ReadFile(fileName, System.Threading.CancellationToken.None);
  }

  /// <summary>
  /// Forwards the file name to the engine's LoadFileAsync under the shared pattern.
  /// </summary>
  public async Task ReadFile(string fileName, System.Threading.CancellationToken cancellationToken) {
    if (disposed)
      throw new ObjectDisposedException("RSS");
    RssFeed localObj = obj;
    if (localObj == null)
      throw new ObjectDisposedException("RSS");
    RTKCheck();
    var entered = await objLock.WaitForLockAsync(cancellationToken);
    if (entered) objLock.AcquireKey();
    try {
      if (entered) localObj.SetCancellationToken(cancellationToken);
      await localObj.LoadFileAsync(fileName);
    }
    catch(MailException _ex) {
      CheckCancelException(_ex);
      throw new IPWorksException(_ex, "RSS");
    }
    finally {
      if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
      objLock.ReleaseCurrentKey(entered);
    }
  }

  public Task ReadOPML(string OPMLFile) {
    return ReadOPML(OPMLFile, System.Threading.CancellationToken.None);
  }

  /// <summary>
  /// Forwards the OPML file name to the engine's ImportTranscodedAsync under the shared pattern.
  /// </summary>
  public async Task ReadOPML(string OPMLFile, System.Threading.CancellationToken cancellationToken) {
    if (disposed)
      throw new ObjectDisposedException("RSS");
    RssFeed localObj = obj;
    if (localObj == null)
      throw new ObjectDisposedException("RSS");
    RTKCheck();
    var entered = await objLock.WaitForLockAsync(cancellationToken);
    if (entered) objLock.AcquireKey();
    try {
      if (entered) localObj.SetCancellationToken(cancellationToken);
      await localObj.ImportTranscodedAsync(OPMLFile);
    }
    catch(MailException _ex) {
      CheckCancelException(_ex);
      throw new IPWorksException(_ex, "RSS");
    }
    finally {
      if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
      objLock.ReleaseCurrentKey(entered);
    }
  }

  public Task Reset() {
    return Reset(System.Threading.CancellationToken.None);
  }

  /// <summary>
  /// Forwards to the engine's InterruptAsync under the shared pattern.
  /// </summary>
  public async Task Reset(System.Threading.CancellationToken cancellationToken) {
    if (disposed)
      throw new ObjectDisposedException("RSS");
    RssFeed localObj = obj;
    if (localObj == null)
      throw new ObjectDisposedException("RSS");
    RTKCheck();
    var entered = await objLock.WaitForLockAsync(cancellationToken);
    if (entered) objLock.AcquireKey();
    try {
      if (entered) localObj.SetCancellationToken(cancellationToken);
      await localObj.InterruptAsync();
    }
    catch(MailException _ex) {
      CheckCancelException(_ex);
      throw new IPWorksException(_ex, "RSS");
    }
    finally {
      if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
      objLock.ReleaseCurrentKey(entered);
    }
  }

  public Task SetProperty(string propertyName, string propertyValue) {
    return SetProperty(propertyName, propertyValue, System.Threading.CancellationToken.None);
  }

  /// <summary>
  /// Forwards the name and value to the engine's SetPropertyAsync under the shared pattern.
  /// </summary>
  public async Task SetProperty(string propertyName, string propertyValue, System.Threading.CancellationToken cancellationToken) {
    if (disposed)
      throw new ObjectDisposedException("RSS");
    RssFeed localObj = obj;
    if (localObj == null)
      throw new ObjectDisposedException("RSS");
    RTKCheck();
    var entered = await objLock.WaitForLockAsync(cancellationToken);
    if (entered) objLock.AcquireKey();
    try {
      if (entered) localObj.SetCancellationToken(cancellationToken);
      await localObj.SetPropertyAsync(propertyName, propertyValue);
    }
    catch(MailException _ex) {
      CheckCancelException(_ex);
      throw new IPWorksException(_ex, "RSS");
    }
    finally {
      if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
      objLock.ReleaseCurrentKey(entered);
    }
  }

  public Task WriteFile(string fileName) {
    return WriteFile(fileName, System.Threading.CancellationToken.None);
  }

  /// <summary>
  /// Forwards the file name to the engine's SaveFileAsync under the shared pattern.
  /// </summary>
  public async Task WriteFile(string fileName, System.Threading.CancellationToken cancellationToken) {
    if (disposed)
      throw new ObjectDisposedException("RSS");
    RssFeed localObj = obj;
    if (localObj == null)
      throw new ObjectDisposedException("RSS");
    RTKCheck();
    var entered = await objLock.WaitForLockAsync(cancellationToken);
    if (entered) objLock.AcquireKey();
    try {
      if (entered) localObj.SetCancellationToken(cancellationToken);
      await localObj.SaveFileAsync(fileName);
    }
    catch(MailException _ex) {
      CheckCancelException(_ex);
      throw new IPWorksException(_ex, "RSS");
    }
    finally {
      if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
      objLock.ReleaseCurrentKey(entered);
    }
  }
}
}
