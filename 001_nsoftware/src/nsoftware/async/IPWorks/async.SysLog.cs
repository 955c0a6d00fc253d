/*
 * Exposes a syslog client and server as a designer component with task-based methods and
 * asynchronous events, on top of an inner SyslogClient that does the network work. The constructor
 * wires the inner client to an EventCallRunner that shares the component's AsyncReentrantLock,
 * sets the port and host defaults, and then runs one of several license checks. Each public method
 * follows one pattern: reject disposed use, run the runtime-key check, wait for the lock, pass the
 * caller's cancellation token to the client, await a client call, and map client exceptions into
 * the component's exception type. The inner client reports activity through the Fire methods,
 * which build an event-args object, await each subscribed handler in turn, optionally on the
 * InvokeThrough context, and route handler failures to OnError and back into the client. The
 * event-args classes at the end are the data carriers those Fire methods fill.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using nsoftware.IPWorks;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {
  #region SysLog

  /// <summary>
  /// The component implements ISyslogEvents, so the inner client calls back into it through the
  /// public Fire methods; OnSSLStatus is marked as the default event that a designer opens for
  /// editing.
  /// </summary>
  [System.ComponentModel.DefaultEvent("OnSSLStatus")]
  [System.ComponentModel.LicenseProvider(typeof(SysLogExtraValues))]
  public class SysLog : System.ComponentModel.Component, ISyslogEvents {
    #region Fields

    /// <summary>
    /// The inner client that does all socket, TLS and packet work; every property and method here
    /// forwards to it, and it receives this component as its event sink.
    /// </summary>
    private SyslogClient obj;
    /// <summary>
    /// Runs the client's event callbacks under objLock; it is created before the client and only
    /// gets the client as its Context afterwards, because each needs the other.
    /// </summary>
    private EventCallRunner syncObj;
    /// <summary>
    /// Set by Dispose and checked by every public method, and by the finally blocks so a token is
    /// not reset on a client that is being torn down.
    /// </summary>
    private bool disposed;
    /// <summary>
    /// Runtime license key, taken from the constructor or the RuntimeLicense setter, or filled
    /// lazily by the RuntimeLicense getter.
    /// </summary>
    private string rtk;
    /// <summary>
    /// Becomes true once the runtime key has been checked, or at once when the process is already
    /// licensed, so RTKCheck runs its real check at most once per instance.
    /// </summary>
    private bool rtk_pass;
    /// <summary>
    /// License object returned by LicenseManager.Validate in the constructor's design-time path; it
    /// is released in MyDispose.
    /// </summary>
    private System.ComponentModel.License lob;
    /// <summary>
    /// Optional context that event handlers are posted to; when null, handlers run on whatever
    /// thread fires the event.
    /// </summary>
    private SynchronizationContext invoker;
    /// <summary>
    /// Shared lock that serializes public method calls and tracks active handler dispatches; the
    /// same instance is given to the EventCallRunner so callbacks and calls coordinate on it.
    /// </summary>
    private readonly AsyncReentrantLock objLock = new AsyncReentrantLock();
    /// <summary>
    /// Static token passed to LicenseManager.LockContext and UnlockContext so that only this class
    /// can change the license context while validation runs.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    private static object httpCtx = null;

    #endregion

    #region Private methods

    /// <summary>
    /// Returns the cached context object, or whatever GetHttpContextBase gives when the cache is
    /// null; any exception from the lookup is swallowed and turned into null, so the constructor's
    /// branch test never throws here.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch (Exception) {
        return null;
      }
    }

    /// <summary>
    /// Base lookup used by GetHttpContext; in this class it returns null.
    /// </summary>
    private static object GetHttpContextBase() {
      return null;
    }

    /// <summary>
    /// Rethrows the first TaskCanceledException found in the exception chain.
    /// </summary>
    private void CheckCancelException(Exception e) {
      // Walks the InnerException chain so a cancellation wrapped inside a client exception reaches
      // the caller as the TaskCanceledException itself, not as the component's wrapper; if none is
      // found the method returns and the caller wraps the exception.
      while (e != null) {
        if (e is TaskCanceledException) throw e;
        e = e.InnerException;
      }
    }
    #endregion

    #region Component Designer generated code

    ///<summary>
    /// Creates a new instance of the SysLog class.
    ///</summary>
    public SysLog() : this(null, null) {
    }

    ///<summary>
    ///Creates a new instance of SysLog using a license key.
    ///</summary>
    public SysLog(string rtk) : this(null, rtk) {
    }

    ///<summary>
    ///Creates a new instance of SysLog using a container.
    ///</summary>
    public SysLog(System.ComponentModel.IContainer container) : this(container, null) {
    }

    ///<summary>
    ///Creates a new instance of SysLog using a license key and a container.
    ///</summary>
    public SysLog(System.ComponentModel.IContainer container, string rtk)
    {
      // Registering with a container first means the container will dispose this component along
      // with its other members.
      container?.Add(this);

      try {
        // The runner and the client are built inside a try whose catch swallows MailException, so
        // a failure here leaves obj or syncObj possibly null while construction goes on to the
        // license check.
        syncObj = new EventCallRunner(objLock);

        // The client receives this component as its event sink and the runner as the way to invoke
        // callbacks.
        obj = new SyslogClient(this, syncObj);

        // Completes the two-way link: the runner can only learn its client after the client
        // exists.
        syncObj.Context = obj;

        obj.SetProductName("IPWorks");

        obj.SetBuildNumber("9785");

        // These defaults (local and remote port 514, broadcast remote host, client authentication
        // off) match the DefaultValue attributes on the properties, which designers use to decide
        // what to serialize.
        obj.SetLocalPort(514);

        obj.SetRemoteHost("255.255.255.255");

        obj.SetRemotePort(514);

        obj.SetAuthenticateClients(false);

      }
      catch (MailException) {
      }

      // License paths are tried in order: an already-licensed process, then an explicit runtime
      // key, then a runtime validation through LicenseManager when an HTTP context is present, and
      // finally a normal LicenseManager validation.
      if (LicenseChecker.IsAlreadyLicensed()) {
        rtk_pass = true;
      }
      else
      if (rtk != null){
        this.rtk = rtk;
        // An explicit key is checked at once, so an invalid key fails construction instead of the
        // first method call.
        RTKCheck();
      }
      else
      if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
      {
        // Locking on the LicenseManager type keeps other threads from seeing the temporary runtime
        // context set below.
        lock (typeof(LicenseManager))
        {
          LicenseContext currentContext = LicenseManager.CurrentContext;
          try
          {
            // Switches to a runtime license context and locks it so the Validate call below cannot
            // have its context swapped out while it runs.
            LicenseManager.CurrentContext = new RuntimeLicenseContext();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(SysLog), this);
            // Both this return and the catch leave the constructor without storing a license
            // object; a validation failure in this path is swallowed, and the finally still
            // restores the context.
            return;
          }
          catch
          {
            return;
          }
          finally
          {
            // Unlock happens before the saved context is put back, because setting CurrentContext
            // while it is locked would be refused.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = currentContext;
          }
        }
      }
      else
      {
        // In the remaining path LicenseManager.Validate throws when no valid license exists; on
        // success the returned license is kept so MyDispose can release it.
        lob = LicenseManager.Validate(typeof(SysLog), this);
      }

    }
    #endregion

    #region Destructor

    /// <summary>
    /// Releases the license once, nulling it so a repeated Dispose skips it, then disposes the
    /// inner client.
    /// </summary>
    private void MyDispose() {
      if(lob != null) {
        lob.Dispose();
        lob = null;
      }
      // obj is not set to null here, so a second Dispose calls the client's Dispose again.
      if(obj != null)
        obj.Dispose();
    }

    /// <summary>
    /// Destroys Syslog object and frees up the memory.
    /// </summary>
    /// <remarks>
    /// Note: Do not call this method directly. Instead, use Dispose.
    /// </remarks>
    protected override void Dispose(bool disposing) {
      // MyDispose runs on every call, whether disposing is true or false; the disposed flag is set
      // after it, and base.Dispose runs in the finally even if MyDispose throws.
      try {
        MyDispose();
        if(!disposed) {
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
    /// This event is fired immediately after a connection completes (or fails).
    /// </summary>
    [Description("This event is fired immediately after a connection completes (or fails).")]
    public event AsyncEventHandler<SysLogConnectedEventArgs> OnConnected;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireConnected(string remoteAddress, int remotePort, int statusCode, string description, CancellationToken cancellationToken) {
      // With no subscribers the method returns before building arguments or touching the lock.
      if (OnConnected == null) return;
      SysLogConnectedEventArgs e = new SysLogConnectedEventArgs(cancellationToken);

      // Each argument object carries the client's current charset so handlers can interpret the
      // string fields the same way the client decoded them.
      e.Charset = obj.GetCharset();

      e._RemoteAddress = remoteAddress;
      e._RemotePort = remotePort;
      e._StatusCode = statusCode;
      e._Description = description;

      // Marks a handler dispatch as active on objLock for its whole duration; the finally below
      // keeps increment and decrement paired even when a handler throws or cancellation interrupts
      // the loop.
      objLock.IncrementActive();
      try
      {

        // Handlers are taken from the invocation list and awaited one at a time, so the second
        // handler starts only after the first one's task completes, and all of them share one
        // argument object.
        foreach (AsyncEventHandler<SysLogConnectedEventArgs> handler in OnConnected.GetInvocationList())
        {
          // Cancellation is checked before each handler; once the token is cancelled the remaining
          // handlers are skipped and the resulting exception goes to the catch below.
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, e));
        }
      }
      catch(Exception ex) {
        // Any handler failure, cancellation included, is wrapped with error code -1 and the
        // handler's message appended, for example "...Connected event handler: boom".
        MailException exc = new MailException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
        // The error is offered to OnError subscribers first and then raised inside the client,
        // which decides how the failure continues from there.
        await ReportEventError(exc, cancellationToken);
        obj.RaiseError(exc);
      }
      finally
      {
        objLock.DecrementActive();
      }
    }

    /// <summary>
    /// This event is fired to indicate changes in a connection state.
    /// </summary>
    [Description("This event is fired to indicate changes in a connection state.")]
    public event AsyncEventHandler<SysLogConnectionStatusEventArgs> OnConnectionStatus;

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken) {
      // Uses the same sequential dispatch, cancellation check and error routing as the Connected
      // event, with the connection event name in place of the address and port.
      if (OnConnectionStatus == null) return;
      SysLogConnectionStatusEventArgs e = new SysLogConnectionStatusEventArgs(cancellationToken);

      e.Charset = obj.GetCharset();

      e._ConnectionEvent = connectionEvent;
      e._StatusCode = statusCode;
      e._Description = description;

      objLock.IncrementActive();
      try
      {

        foreach (AsyncEventHandler<SysLogConnectionStatusEventArgs> handler in OnConnectionStatus.GetInvocationList())
        {
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, e));
        }
      }
      catch(Exception ex) {
        MailException exc = new MailException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
        await ReportEventError(exc, cancellationToken);
        obj.RaiseError(exc);
      }
      finally
      {
        objLock.DecrementActive();
      }
    }

    /// <summary>
    /// This event is fired when a connection is closed.
    /// </summary>
    [Description("This event is fired when a connection is closed.")]
    public event AsyncEventHandler<SysLogDisconnectedEventArgs> OnDisconnected;

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireDisconnected(string remoteAddress, int remotePort, int statusCode, string description, CancellationToken cancellationToken) {
      // Same dispatch pattern as the other connection events; handlers see the remote endpoint
      // that was closed, with its status code and description.
      if (OnDisconnected == null) return;
      SysLogDisconnectedEventArgs e = new SysLogDisconnectedEventArgs(cancellationToken);

      e.Charset = obj.GetCharset();

      e._RemoteAddress = remoteAddress;
      e._RemotePort = remotePort;
      e._StatusCode = statusCode;
      e._Description = description;

      objLock.IncrementActive();
      try
      {

        foreach (AsyncEventHandler<SysLogDisconnectedEventArgs> handler in OnDisconnected.GetInvocationList())
        {
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, e));
        }
      }
      catch(Exception ex) {
        MailException exc = new MailException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
        await ReportEventError(exc, cancellationToken);
        obj.RaiseError(exc);
      }
      finally
      {
        objLock.DecrementActive();
      }
    }

    /// <summary>
    /// Fired when information is available about errors during data delivery.
    /// </summary>
    [Description("Fired when information is available about errors during data delivery.")]
    public event AsyncEventHandler<SysLogErrorEventArgs> OnError;

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireError(int errorCode, string description, CancellationToken cancellationToken) {
      // Error events are dispatched like the others, but their catch below sends failures straight
      // to the client.
      if (OnError == null) return;
      SysLogErrorEventArgs e = new SysLogErrorEventArgs(cancellationToken);

      e.Charset = obj.GetCharset();

      e._ErrorCode = errorCode;
      e._Description = description;

      objLock.IncrementActive();
      try
      {

        foreach (AsyncEventHandler<SysLogErrorEventArgs> handler in OnError.GetInvocationList())
        {
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, e));
        }
      }
      catch(Exception ex) {
        MailException exc = new MailException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        // This path skips ReportEventError, so an exception thrown by an Error handler is not fed
        // back into OnError again.
        obj.RaiseError(exc);
      }
      finally
      {
        objLock.DecrementActive();
      }
    }

    /// <summary>
    /// This event fires whenever a system log packet is received.
    /// </summary>
    [Description("This event fires whenever a system log packet is received.")]
    public event AsyncEventHandler<SysLogPacketInEventArgs> OnPacketIn;

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FirePacketIn(int facilityCode, string facility, int severityCode, string severity, string timestamp, string hostname, string message, bool conforms, byte[] packet, string sourceAddress, int sourcePort, CancellationToken cancellationToken) {
      // Carries one received log message split into facility, severity, timestamp, host name and
      // text, plus the raw bytes and the sender's endpoint.
      if (OnPacketIn == null) return;
      SysLogPacketInEventArgs e = new SysLogPacketInEventArgs(cancellationToken);

      e.Charset = obj.GetCharset();

      e._FacilityCode = facilityCode;
      e._Facility = facility;
      e._SeverityCode = severityCode;
      e._Severity = severity;
      e._Timestamp = timestamp;
      e._Hostname = hostname;
      e._Message = message;
      // Conforms is taken as passed in by the client, together with the already decoded fields.
      e._Conforms = conforms;
      // The caller's byte array is stored as a reference, so handlers read, and can change, the
      // same buffer the client passed in.
      e._PacketB = packet;
      e._SourceAddress = sourceAddress;
      e._SourcePort = sourcePort;

      objLock.IncrementActive();
      try
      {

        foreach (AsyncEventHandler<SysLogPacketInEventArgs> handler in OnPacketIn.GetInvocationList())
        {
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, e));
        }
      }
      catch(Exception ex) {
        MailException exc = new MailException(ex, -1, "An unhandled error occurred in the PacketIn event handler: " + ex.Message);
        await ReportEventError(exc, cancellationToken);
        obj.RaiseError(exc);
      }
      finally
      {
        objLock.DecrementActive();
      }
    }

    /// <summary>
    /// This is event fired when the client presents its credentials to the server.
    /// </summary>
    [Description("This is event fired when the client presents its credentials to the server.")]
    public event AsyncEventHandler<SysLogSSLClientAuthenticationEventArgs> OnSSLClientAuthentication;

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireSSLClientAuthentication(string remoteAddress, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, CancellationToken cancellationToken) {
      // Lets handlers decide whether to accept a connecting client's certificate.
      if (OnSSLClientAuthentication == null) return;
      SysLogSSLClientAuthenticationEventArgs e = new SysLogSSLClientAuthenticationEventArgs(cancellationToken);

      e.Charset = obj.GetCharset();

      e._RemoteAddress = remoteAddress;
      e._RemotePort = remotePort;
      e._CertEncodedB = certEncoded;
      e._CertSubject = certSubject;
      e._CertIssuer = certIssuer;
      e._Status = status;
      // Accept arrives in a one-element array so the decision can travel back to the caller; the
      // handler sees the client's initial value first.
      e._Accept = accept[0];

      objLock.IncrementActive();
      try
      {

        foreach (AsyncEventHandler<SysLogSSLClientAuthenticationEventArgs> handler in OnSSLClientAuthentication.GetInvocationList())
        {
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, e));
        }
      }
      catch(Exception ex) {
        MailException exc = new MailException(ex, -1, "An unhandled error occurred in the SSLClientAuthentication event handler: " + ex.Message);
        await ReportEventError(exc, cancellationToken);
        obj.RaiseError(exc);
      }
      finally
      {
        objLock.DecrementActive();
      }
      // After all handlers have run, or the error has been reported, the possibly changed Accept
      // value is written back into the shared array for the client to read; with no subscribers
      // the early return leaves it untouched.
      accept[0] = e._Accept;
    }

    /// <summary>
    /// This event fires when connecting to the server.
    /// </summary>
    [Description("This event fires when connecting to the server.")]
    public event AsyncEventHandler<SysLogSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireSSLServerAuthentication(string remoteAddress, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, CancellationToken cancellationToken) {
      // Same in-and-out Accept mechanism as client authentication, applied to the certificate
      // presented by the remote server.
      if (OnSSLServerAuthentication == null) return;
      SysLogSSLServerAuthenticationEventArgs e = new SysLogSSLServerAuthenticationEventArgs(cancellationToken);

      e.Charset = obj.GetCharset();

      e._RemoteAddress = remoteAddress;
      e._RemotePort = remotePort;
      e._CertEncodedB = certEncoded;
      e._CertSubject = certSubject;
      e._CertIssuer = certIssuer;
      e._Status = status;
      // The initial value comes from the client, so handlers that leave Accept alone keep the
      // client's own verdict.
      e._Accept = accept[0];

      objLock.IncrementActive();
      try
      {

        foreach (AsyncEventHandler<SysLogSSLServerAuthenticationEventArgs> handler in OnSSLServerAuthentication.GetInvocationList())
        {
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, e));
        }
      }
      catch(Exception ex) {
        MailException exc = new MailException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
        await ReportEventError(exc, cancellationToken);
        obj.RaiseError(exc);
      }
      finally
      {
        objLock.DecrementActive();
      }
      // Copied back after the finally so the client sees the last value any handler set.
      accept[0] = e._Accept;
    }

    /// <summary>
    /// This event shows the progress of the secure connection.
    /// </summary>
    [Description("This event shows the progress of the secure connection.")]
    public event AsyncEventHandler<SysLogSSLStatusEventArgs> OnSSLStatus;

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireSSLStatus(string remoteAddress, int remotePort, string message, CancellationToken cancellationToken) {
      // Forwards TLS progress messages for one remote endpoint, with the same dispatch and error
      // routing as the other events.
      if (OnSSLStatus == null) return;
      SysLogSSLStatusEventArgs e = new SysLogSSLStatusEventArgs(cancellationToken);

      e.Charset = obj.GetCharset();

      e._RemoteAddress = remoteAddress;
      e._RemotePort = remotePort;
      e._Message = message;

      objLock.IncrementActive();
      try
      {

        foreach (AsyncEventHandler<SysLogSSLStatusEventArgs> handler in OnSSLStatus.GetInvocationList())
        {
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => handler(this, e));
        }
      }
      catch(Exception ex) {
        MailException exc = new MailException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
        await ReportEventError(exc, cancellationToken);
        obj.RaiseError(exc);
      }
      finally
      {
        objLock.DecrementActive();
      }
    }

    /// <summary>
    /// Delivers an event-handler failure to OnError subscribers using the wrapped exception's code
    /// and message; exceptions thrown by those subscribers are swallowed so reporting cannot
    /// replace the original failure.
    /// </summary>
    private async Task ReportEventError(MailException ce, CancellationToken cancellationToken) {
      if (OnError != null)
      {
        // Unlike the Fire methods, Charset is not set on these arguments, and no cancellation
        // check runs between the handlers.
        var args = new SysLogErrorEventArgs(cancellationToken);
        args._ErrorCode = ce.GetErrorCode();
        args._Description = ce.GetErrorMessage();
        try
        {
          // Handlers are awaited in order through InvokeHandler, so they honor InvokeThrough like
          // normal events.
          foreach (AsyncEventHandler<SysLogErrorEventArgs> handler in OnError.GetInvocationList())
          {
            await InvokeHandler(() => handler(this, args));
          }
        }
        catch (Exception) { }
      }
    }

    /// <summary>
    /// If set to a valid Control, all event calls are synchronized through it.
    /// </summary>
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [DefaultValue(null)]
    [Browsable(true)]
    public SynchronizationContext InvokeThrough {
      get { return invoker; }
      // Read once per handler call in InvokeHandler, so changing it takes effect from the next
      // handler onward.
      set { invoker = value; }
    }

    /// <summary>
    /// Runs one handler and awaits its task, marshalling the start of the handler onto the
    /// InvokeThrough context when one is set and the current thread is not already on it.
    /// </summary>
    private async Task InvokeHandler(Func<Task> invoke) {
      SynchronizationContext context = invoker;
      // Comparing with SynchronizationContext.Current avoids a post, and a possible deadlock, when
      // the event is already being raised on the target context.
      if (context != null && context != SynchronizationContext.Current) {
        // Asynchronous continuations keep code that awaits this task from running inline on the
        // target context's thread inside the posted callback.
        var tcs = new TaskCompletionSource<Task>(TaskCreationOptions.RunContinuationsAsynchronously);
        context.Post(delegate {
          try {
            // The result is the handler's own Task; a synchronous throw while starting the handler
            // is captured as the exception instead.
            tcs.TrySetResult(invoke());
          }
          catch (Exception e) {
            tcs.TrySetException(e);
          }
        }, null);
        // The first await waits until the posted callback has started the handler, the second
        // waits for that handler's task to finish and rethrows its exception.
        await await tcs.Task;
      } else {
        // With no context, or when already on it, the handler is started and awaited directly on
        // the current thread.
        await invoke();
      }
    }

    /// <summary>
    /// Handler type for all events here: handlers return a Task, which lets the Fire methods await
    /// them one after another.
    /// </summary>
    public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);
    #endregion
    #region Properties

    /// <summary>
    /// Information about the component. Click to visit the product web page.
    /// </summary>
    [System.ComponentModel.ParenthesizePropertyName(true)]
    [Editor("nsoftware.async.IPWorks.AboutSysLogTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("IPWorks 2026 - www.component-vendor.example")]
    public string About {
      // Always reports the fixed product and build string; the setter ignores any value so a
      // designer can write the property back without error.
      get { return "IPWorks 2026 [Build 9785]"; }
      set { }
    }

    /// <summary>
    /// Runtime license key (derived automatically from the development license).
    /// </summary>
    [DefaultValue("")]
    [Category("SysLog")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      get {
        // A non-empty stored key is returned as is; only a null or empty key triggers a lookup.
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          int status = 0;
          // Asks the license helper for a runtime key for this type; failures are swallowed and
          // the status code is not inspected.
          rtk = LicenseHelper.GetRuntimeKey(62, typeof(SysLog), ref status);
        }
        catch (Exception) {
        }
        // Returns an empty string rather than null when no key could be obtained.
        return rtk ?? "";
      }
      set {
        // Null and empty values leave the current key unchanged; any other value replaces it.
        if (value != null && value.Length > 0) rtk = value;
        // "-" is first stored by the line above and then cleared here, so setting "-" resets the
        // key and makes the next get run the lookup again.
        if (value == "-") rtk = null;
      }
    }

    /// <summary>
    /// Checks the stored runtime key only until one check succeeds; if CheckRuntimeKey throws,
    /// rtk_pass stays false and the next public call tries again.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass) {
        LicenseHelper.CheckRuntimeKey(62, typeof(SysLog), rtk);
        rtk_pass = true;
      }
    }

    /// <summary>
    /// Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      // Synchronization object held by the inner client; setting it replaces the client's object.
      get { return obj.GetSyncRoot(); }
      set { obj.SetSyncRoot(value); }
    }

    /// <summary>
    /// This property indicates whether the component is active.
    /// </summary>
    [Browsable(false)]
    [Category("SysLog")]
    [DefaultValue(false)]
    [Description("This property indicates whether the component is active.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnlyAttribute(true)]
    public bool Active {
      get {
        try {
          // Read directly from the client without taking objLock; client failures are rewrapped
          // with the component name "SysLog", as in every property here.
          return obj.IsActive();
        }
        catch(MailException ex) {
          throw (new IPWorksException(ex, "SysLog"));
        }
      }
    }

    /// <summary>
    /// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
    /// </summary>
    [Browsable(true)]
    [Category("SysLog")]
    [DefaultValue("")]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string LocalHost {
      get {
        try {
          // Read from and written to the client directly without objLock, so a change made during
          // an active session goes straight to the client.
          return obj.GetLocalHost();
        }
        catch(MailException ex) {
          throw (new IPWorksException(ex, "SysLog"));
        }
      }
      set {
        try {
          obj.SetLocalHost(value);
        }
        catch(MailException ex) {
          throw (new IPWorksException(ex, "SysLog"));
        }
      }
    }

    /// <summary>
    /// This property indicates the port in the local host where Syslog binds.
    /// </summary>
    [Browsable(true)]
    [Category("SysLog")]
    [DefaultValue(514)]
    [Description("This property indicates the port in the local host where Syslog binds.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int LocalPort {
      get {
        try {
          // The default of 514 matches the value the constructor sets.
          return obj.GetLocalPort();
        }
        catch(MailException ex) {
          throw (new IPWorksException(ex, "SysLog"));
        }
      }
      set {
        try {
          obj.SetLocalPort(value);
        }
        catch(MailException ex) {
          throw (new IPWorksException(ex, "SysLog"));
        }
      }
    }

    /// <summary>
    /// This property sets a specific host for outgoing log packets.
    /// </summary>
    [Browsable(true)]
    [Category("SysLog")]
    [DefaultValue("255.255.255.255")]
    [Description("This property sets a specific host for outgoing log packets.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string RemoteHost {
      get {
        try {
          // The getter reads the client's host name value, while the setter passes the new host to
          // SetRemoteHost.
          return obj.GetRemoteHostName();
        }
        catch(MailException ex) {
          throw (new IPWorksException(ex, "SysLog"));
        }
      }
      set {
        try {
          obj.SetRemoteHost(value);
        }
        catch(MailException ex) {
          throw (new IPWorksException(ex, "SysLog"));
        }
      }
    }

    /// <summary>
    /// This property sets a specific port for outgoing log packets.
    /// </summary>
    [Browsable(true)]
    [Category("SysLog")]
    [DefaultValue(514)]
    [Description("This property sets a specific port for outgoing log packets.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int RemotePort {
      get {
        try {
          // The default of 514 matches the value the constructor sets.
          return obj.GetRemotePort();
        }
        catch(MailException ex) {
          throw (new IPWorksException(ex, "SysLog"));
        }
      }
      set {
        try {
          obj.SetRemotePort(value);
        }
        catch(MailException ex) {
          throw (new IPWorksException(ex, "SysLog"));
        }
      }
    }

    /// <summary>
    /// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
    /// </summary>
    [Browsable(true)]
    [Category("SysLog")]
    [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public Certificate SSLAcceptServerCert {
      get {
        try {
          // Returns a new Certificate wrapper around the client's certificate, or null when the
          // client has none.
          Certificate2 ret76 = obj.GetSslServerCert();
          return ret76 == null ? null : new Certificate(ret76);
        }
        catch(MailException ex) {
          throw (new IPWorksException(ex, "SysLog"));
        }
      }
      set {
        try {
          // Unwrap passes the inner certificate to the client; null is passed through to clear it.
          obj.SetSslAcceptServerCert(value == null ? null : value.Unwrap());
        }
        catch(MailException ex) {
          throw (new IPWorksException(ex, "SysLog"));
        }
      }
    }

    /// <summary>
    /// This method returns true if the SSLAcceptServerCert property should be persisted at design time.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLAcceptServerCert() {
      // Found by the designer through its naming convention even though private; the certificate
      // is written out only when one is present.
      return SSLAcceptServerCert != null;
    }


    /// <summary>
    /// If set to True, the server asks the client(s) for a certificate.
    /// </summary>
    [Browsable(true)]
    [Category("SysLog")]
    [DefaultValue(false)]
    [Description("If set to True, the server asks the client(s) for a certificate.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool SSLAuthenticateClients {
      get {
        try {
          // Maps to the client's client-authentication setting, which the constructor turns off.
          return obj.IsAuthenticatingClients();
        }
        catch(MailException ex) {
          throw (new IPWorksException(ex, "SysLog"));
        }
      }
      set {
        try {
          obj.SetAuthenticateClients(value);
        }
        catch(MailException ex) {
          throw (new IPWorksException(ex, "SysLog"));
        }
      }
    }

    /// <summary>
    /// The certificate to be used during Secure Sockets Layer (SSL) negotiation.
    /// </summary>
    [Browsable(true)]
    [Category("SysLog")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
    [Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public Certificate SSLCert {
      get {
        try {
          Certificate2 ret77 = obj.GetSslCert();
          // Returns a fresh wrapper around the client's certificate, or null when none is set.
          return ret77 == null ? null : new Certificate(ret77);
        }
        catch(MailException ex) {
          throw (new IPWorksException(ex, "SysLog"));
        }
      }
      set {
        try {
          obj.SetSslCert(value == null ? null : value.Unwrap());
        }
        catch(MailException ex) {
          throw (new IPWorksException(ex, "SysLog"));
        }
      }
    }

    /// <summary>
    /// This method returns true if the SSLCert property should be persisted at design time.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLCert() {
      // Serialized only when a certificate is set, so an empty value adds nothing to designer
      // output.
      return SSLCert != null;
    }


    /// <summary>
    /// This property indicates whether Secure Sockets Layer/Transport Layer Security (TLS/SSL) is enabled.
    /// </summary>
    [Browsable(false)]
    [Category("SysLog")]
    [DefaultValue(false)]
    [Description("This property indicates whether Secure Sockets Layer/Transport Layer Security (TLS/SSL) is enabled.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SSLEnabled {
      get {
        try {
          return obj.IsTcpConnected();
        }
        catch(MailException ex) {
          throw (new IPWorksException(ex, "SysLog"));
        }
      }
      set {
        try {
          // The setter forwards the flag to the client's SetSslEnabled.
          obj.SetSslEnabled(value);
        }
        catch(MailException ex) {
          throw (new IPWorksException(ex, "SysLog"));
        }
      }
    }

    /// <summary>
    /// The server certificate for the last established connection.
    /// </summary>
    [Browsable(true)]
    [Category("SysLog")]
    [Description("The server certificate for the last established connection.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    public Certificate SSLServerCert {
      get {
        try {
          // Read-only: returns a new wrapper around the certificate the client holds, or null.
          Certificate2 ret78 = obj.GetSslAcceptServerCert();
          return ret78 == null ? null : new Certificate(ret78);
        }
        catch(MailException ex) {
          throw (new IPWorksException(ex, "SysLog"));
        }
      }
    }

    /// <summary>
    /// This method returns true if the SSLServerCert property should be persisted at design time.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLServerCert() {
      // Always false, so this read-only runtime value is never written into designer-generated
      // code.
      return false;
    }


    /// <summary>
    /// This property specifies whether Transmission Control Protocol (TCP) is used.
    /// </summary>
    [Browsable(true)]
    [Category("SysLog")]
    [DefaultValue(false)]
    [Description("This property specifies whether Transmission Control Protocol (TCP) is used.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool UseTCP {
      get {
        try {
          // Selects the client's TCP mode; SSL settings go through the separate SSLEnabled
          // setting.
          return obj.IsTcpEnabled();
        }
        catch(MailException ex) {
          throw (new IPWorksException(ex, "SysLog"));
        }
      }
      set {
        try {
          obj.SetUseTcp(value);
        }
        catch(MailException ex) {
          throw (new IPWorksException(ex, "SysLog"));
        }
      }
    }

    #endregion
    #region Methods

    /// <summary>
    /// This method starts the server to listen or connect to remote hosts.
    /// </summary>
    public Task Activate() { return Activate(CancellationToken.None); }
    /// <summary>
    /// Template for every public method below: the disposed and null checks fail fast before any
    /// waiting, and the runtime-key check runs before the lock is requested.
    /// </summary>
    public async Task Activate(CancellationToken cancellationToken) {
      if (disposed) throw new ObjectDisposedException("SysLog");
      var localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("SysLog");
      RTKCheck();
      // The lock reports whether it was actually entered; the key is acquired, and the client's
      // token replaced, only in that case, so a reentrant call does not overwrite the outer call's
      // token.
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();

      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
      // Awaited inside the try so both client exceptions and cancellation go through the catch and
      // finally.
      await localObj.ActivateAsync();
        return;
      }
      catch(MailException ex) {
        // A cancellation anywhere in the exception chain is rethrown as is; otherwise the failure
        // is rewrapped with the component name.
        CheckCancelException(ex);
        throw (new IPWorksException(ex, "SysLog"));
      } finally {
        // The client's token is reset only by the call that set it and only while the component is
        // alive, so later calls do not inherit a cancelled token.
        if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        // Called on every path with the entered flag, so the lock can tell a real release from a
        // call that never acquired it.
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    /// Sets or retrieves a configuration setting.
    /// </summary>
    public Task<string> Config(string configurationString) { return Config(configurationString, CancellationToken.None); }
    /// <summary>
    /// A few keys are answered locally, before the runtime-key check and without the lock; the
    /// remaining strings go to the client.
    /// </summary>
    public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
      if (disposed) throw new ObjectDisposedException("SysLog");
      var localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("SysLog");
      // Exact, case-sensitive matches only: "nodeid" or "NodeID=1" fall through to the client.
      if (configurationString == "NodeID") return NodeIdProvider.GetNodeId();
      if (configurationString == "BuildInfo") return "26.0.9785";
      if (configurationString == "MajorVersion") return "26";
      if (configurationString == "LicenseInfo") return LicenseHelper.GetLicenseInfo(62, typeof(SysLog), rtk, "");
      // Only the assignment form triggers the FIPS license check: " usefipscompliantapi=true"
      // matches after trimming and case-insensitive comparison, while a plain
      // "UseFIPSCompliantAPI" query has no '=' and skips it.
      if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
        LicenseHelper.CheckFipsLicense(rtk);
      }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();

      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        // The client's reply is returned as the result string, for a query as well as for an
        // assignment.
        return await localObj.ConfigAsync(configurationString);
      }
      catch(MailException ex) {
        CheckCancelException(ex);
        throw (new IPWorksException(ex, "SysLog"));
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    /// This method stops the server from listening and closes any open local-mode connections.
    /// </summary>
    public Task Deactivate() { return Deactivate(CancellationToken.None); }
    /// <summary>
    /// Same lock and token pattern as Activate, awaiting the client's DeactivateAsync.
    /// </summary>
    public async Task Deactivate(CancellationToken cancellationToken) {
      if (disposed) throw new ObjectDisposedException("SysLog");
      var localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("SysLog");
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();

      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
      await localObj.DeactivateAsync();
        return;
      }
      catch(MailException ex) {
        CheckCancelException(ex);
        throw (new IPWorksException(ex, "SysLog"));
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    /// Processes events from the internal message queue.
    /// </summary>
    public Task DoEvents() { return DoEvents(CancellationToken.None); }
    /// <summary>
    /// Same lock and token pattern, awaiting the client's StopAsync while the lock is held.
    /// </summary>
    public async Task DoEvents(CancellationToken cancellationToken) {
      if (disposed) throw new ObjectDisposedException("SysLog");
      var localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("SysLog");
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();

      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
      await localObj.StopAsync();
        return;
      }
      catch(MailException ex) {
        CheckCancelException(ex);
        throw (new IPWorksException(ex, "SysLog"));
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    /// Resets the component to its initial state.
    /// </summary>
    public Task Reset() { return Reset(CancellationToken.None); }
    /// <summary>
    /// Same lock and token pattern, awaiting the client's PrepareAsync.
    /// </summary>
    public async Task Reset(CancellationToken cancellationToken) {
      if (disposed) throw new ObjectDisposedException("SysLog");
      var localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("SysLog");
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();

      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
      await localObj.PrepareAsync();
        return;
      }
      catch(MailException ex) {
        CheckCancelException(ex);
        throw (new IPWorksException(ex, "SysLog"));
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    /// This method resolves the RemoteHost address.
    /// </summary>
    public Task ResolveRemoteHost() { return ResolveRemoteHost(CancellationToken.None); }
    /// <summary>
    /// Same lock and token pattern, awaiting the client's ReapplyRemoteHostAsync so the configured
    /// RemoteHost is applied again.
    /// </summary>
    public async Task ResolveRemoteHost(CancellationToken cancellationToken) {
      if (disposed) throw new ObjectDisposedException("SysLog");
      var localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("SysLog");
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();

      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
      await localObj.ReapplyRemoteHostAsync();
        return;
      }
      catch(MailException ex) {
        CheckCancelException(ex);
        throw (new IPWorksException(ex, "SysLog"));
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    /// This method sends a custom message to the recipient.
    /// </summary>
    public Task SendPacket(int facility, int severity, string message) { return SendPacket(facility, severity, message, CancellationToken.None); }
    /// <summary>
    /// Passes facility, severity and message text to the client unchanged; any range checking
    /// happens inside the client, and failures come back as the wrapped exception.
    /// </summary>
    public async Task SendPacket(int facility, int severity, string message, CancellationToken cancellationToken) {
      if (disposed) throw new ObjectDisposedException("SysLog");
      var localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("SysLog");
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();

      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
      await localObj.SendMessageAsync(facility, severity, message);
        return;
      }
      catch(MailException ex) {
        CheckCancelException(ex);
        throw (new IPWorksException(ex, "SysLog"));
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    #endregion
  }

  #region SysLogConnectedEventArgs

  /// <summary>
  /// Data carrier for the Connected event; the internal fields are filled by the component before
  /// handlers run, and handlers can only read them.
  /// </summary>
  public class SysLogConnectedEventArgs : EventArgs {
    private string _Charset;
    public string Charset {
      get { return _Charset; }
      // Only the component sets the charset, using the client's current value when the event
      // fires.
      internal set { _Charset = value; }
    }

    internal string _RemoteAddress;
    public string RemoteAddress {
      get { return _RemoteAddress; }
    }

    internal int _RemotePort;
    public int RemotePort {
      get { return _RemotePort; }
    }

    internal int _StatusCode;
    public int StatusCode {
      get { return _StatusCode; }
    }

    internal string _Description;
    public string Description {
      get { return _Description; }
    }

    /// <summary>
    /// Token of the operation that raised the event, so handlers can stop long work when the caller
    /// cancels.
    /// </summary>
    public CancellationToken CancellationToken { get; private set; }

    public SysLogConnectedEventArgs(CancellationToken cancellationToken) {
      CancellationToken = cancellationToken;
    }
  }

  #endregion
  #region SysLogConnectionStatusEventArgs

  /// <summary>
  /// Read-only data for the ConnectionStatus event, filled by the component before dispatch.
  /// </summary>
  public class SysLogConnectionStatusEventArgs : EventArgs {
    private string _Charset;
    public string Charset {
      get { return _Charset; }
      internal set { _Charset = value; }
    }

    internal string _ConnectionEvent;
    public string ConnectionEvent {
      get { return _ConnectionEvent; }
    }

    internal int _StatusCode;
    public int StatusCode {
      get { return _StatusCode; }
    }

    internal string _Description;
    public string Description {
      get { return _Description; }
    }

    public CancellationToken CancellationToken { get; private set; }

    public SysLogConnectionStatusEventArgs(CancellationToken cancellationToken) {
      CancellationToken = cancellationToken;
    }
  }

  #endregion
  #region SysLogDisconnectedEventArgs

  /// <summary>
  /// Read-only data for the Disconnected event, shaped like the Connected arguments.
  /// </summary>
  public class SysLogDisconnectedEventArgs : EventArgs {
    private string _Charset;
    public string Charset {
      get { return _Charset; }
      internal set { _Charset = value; }
    }

    internal string _RemoteAddress;
    public string RemoteAddress {
      get { return _RemoteAddress; }
    }

    internal int _RemotePort;
    public int RemotePort {
      get { return _RemotePort; }
    }

    internal int _StatusCode;
    public int StatusCode {
      get { return _StatusCode; }
    }

    internal string _Description;
    public string Description {
      get { return _Description; }
    }

    public CancellationToken CancellationToken { get; private set; }

    public SysLogDisconnectedEventArgs(CancellationToken cancellationToken) {
      CancellationToken = cancellationToken;
    }
  }

  #endregion
  #region SysLogErrorEventArgs

  /// <summary>
  /// Used for OnError both by the client's own errors and by ReportEventError, which leaves Charset
  /// unset.
  /// </summary>
  public class SysLogErrorEventArgs : EventArgs {
    private string _Charset;
    public string Charset {
      get { return _Charset; }
      internal set { _Charset = value; }
    }

    internal int _ErrorCode;
    public int ErrorCode {
      get { return _ErrorCode; }
    }

    internal string _Description;
    public string Description {
      get { return _Description; }
    }

    public CancellationToken CancellationToken { get; private set; }

    public SysLogErrorEventArgs(CancellationToken cancellationToken) {
      CancellationToken = cancellationToken;
    }
  }

  #endregion
  #region SysLogPacketInEventArgs

  /// <summary>
  /// Read-only data for one received log packet, filled from the client's parsed values.
  /// </summary>
  public class SysLogPacketInEventArgs : EventArgs {
    private string _Charset;
    public string Charset {
      get { return _Charset; }
      internal set { _Charset = value; }
    }

    internal int _FacilityCode;
    public int FacilityCode {
      get { return _FacilityCode; }
    }

    internal string _Facility;
    public string Facility {
      get { return _Facility; }
    }

    internal int _SeverityCode;
    public int SeverityCode {
      get { return _SeverityCode; }
    }

    internal string _Severity;
    public string Severity {
      get { return _Severity; }
    }

    internal string _Timestamp;
    public string Timestamp {
      get { return _Timestamp; }
    }

    internal string _Hostname;
    public string Hostname {
      get { return _Hostname; }
    }

    internal string _Message;
    public string Message {
      get { return _Message; }
    }

    internal bool _Conforms;
    public bool Conforms {
      get { return _Conforms; }
    }

    internal byte[] _PacketB;
    /// <summary>
    /// Returns the stored array itself, not a copy.
    /// </summary>
    public byte[] Packet {
      get { return _PacketB; }
    }

    internal string _SourceAddress;
    public string SourceAddress {
      get { return _SourceAddress; }
    }

    internal int _SourcePort;
    public int SourcePort {
      get { return _SourcePort; }
    }

    public CancellationToken CancellationToken { get; private set; }

    public SysLogPacketInEventArgs(CancellationToken cancellationToken) {
      CancellationToken = cancellationToken;
    }
  }

  #endregion
  #region SysLogSSLClientAuthenticationEventArgs

  /// <summary>
  /// Event data for a connecting client's certificate; Accept is the only writable member.
  /// </summary>
  public class SysLogSSLClientAuthenticationEventArgs : EventArgs {
    private string _Charset;
    public string Charset {
      get { return _Charset; }
      internal set { _Charset = value; }
    }

    internal string _RemoteAddress;
    public string RemoteAddress {
      get { return _RemoteAddress; }
    }

    internal int _RemotePort;
    public int RemotePort {
      get { return _RemotePort; }
    }

    internal byte[] _CertEncodedB;
    public byte[] CertEncoded {
      get { return _CertEncodedB; }
    }

    internal string _CertSubject;
    public string CertSubject {
      get { return _CertSubject; }
    }

    internal string _CertIssuer;
    public string CertIssuer {
      get { return _CertIssuer; }
    }

    internal string _Status;
    public string Status {
      get { return _Status; }
    }

    internal bool _Accept;
    public bool Accept {
      get { return _Accept; }
      // Handlers set this to give their decision; the component copies the final value back to the
      // client after all handlers run.
      set { _Accept = value; }
    }

    public CancellationToken CancellationToken { get; private set; }

    public SysLogSSLClientAuthenticationEventArgs(CancellationToken cancellationToken) {
      CancellationToken = cancellationToken;
    }
  }

  #endregion
  #region SysLogSSLServerAuthenticationEventArgs

  /// <summary>
  /// Event data for the remote server's certificate, with the same writable Accept as the
  /// client-side version.
  /// </summary>
  public class SysLogSSLServerAuthenticationEventArgs : EventArgs {
    private string _Charset;
    public string Charset {
      get { return _Charset; }
      internal set { _Charset = value; }
    }

    internal string _RemoteAddress;
    public string RemoteAddress {
      get { return _RemoteAddress; }
    }

    internal int _RemotePort;
    public int RemotePort {
      get { return _RemotePort; }
    }

    internal byte[] _CertEncodedB;
    public byte[] CertEncoded {
      get { return _CertEncodedB; }
    }

    internal string _CertSubject;
    public string CertSubject {
      get { return _CertSubject; }
    }

    internal string _CertIssuer;
    public string CertIssuer {
      get { return _CertIssuer; }
    }

    internal string _Status;
    public string Status {
      get { return _Status; }
    }

    internal bool _Accept;
    public bool Accept {
      get { return _Accept; }
      // The last handler to write this wins, because all handlers share one argument object.
      set { _Accept = value; }
    }

    public CancellationToken CancellationToken { get; private set; }

    public SysLogSSLServerAuthenticationEventArgs(CancellationToken cancellationToken) {
      CancellationToken = cancellationToken;
    }
  }

  #endregion
  #region SysLogSSLStatusEventArgs

  /// <summary>
  /// Read-only data for a TLS status message on one remote endpoint.
  /// </summary>
  public class SysLogSSLStatusEventArgs : EventArgs {
    private string _Charset;
    public string Charset {
      get { return _Charset; }
      internal set { _Charset = value; }
    }

    internal string _RemoteAddress;
    public string RemoteAddress {
      get { return _RemoteAddress; }
    }

    internal int _RemotePort;
    public int RemotePort {
      get { return _RemotePort; }
    }

    internal string _Message;
    public string Message {
      get { return _Message; }
    }

    public CancellationToken CancellationToken { get; private set; }

    public SysLogSSLStatusEventArgs(CancellationToken cancellationToken) {
      CancellationToken = cancellationToken;
    }
  }

  #endregion
  #endregion
}
