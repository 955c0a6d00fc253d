namespace nsoftware.async.IPWorks {
  using System;
  using System.ComponentModel;
  using System.Threading;
  using System.Threading.Tasks;

  using TlsHandshake;

  /// <summary>
  ///     The Ping component provides an easy way to send ICMP requests to a remote host.
  /// </summary>
  /// <remarks>
  ///     <para>
  ///     The Ping component provides a convenient C# interface to ICMP, the Internet Control Message Protocol.
  ///     </para>
  ///     <para>
  ///     Use the Ping component to determine whether a host is reachable and how long the reply takes.
  ///     </para>
  ///     <para>
  ///     When a Ping request is sent and a response is received, it will be returned through the Response event.
  ///     If an error occurs, it will be returned through the Error event.
  ///     </para>
  /// </remarks>
  [DefaultEvent("OnResponse")]
  [LicenseProvider(typeof(PingExtraValues))]
  public class Ping : System.ComponentModel.Component, IPingComponent {
    private ProbeClient obj;
    private static object GetHttpContext() {
      try {
        // Any exception while probing yields null, which leaves the constructor on the plain
        // Validate path.
        return httpCtx != null ? httpCtx : GetHttpContextBase();
      } catch {
        return null;
      }
    }

    private static object GetHttpContextBase() {
      return null;
    }

    private EventCallRunner syncObj;
    private bool disposed = false;
    private License lob;

    #region Runtime Key

    private String rtk = null;
    private bool rtk_pass = false;

    #endregion

    /// <summary>
    ///   Creates a new Ping object with a default container.
    /// </summary>
    public Ping() : this(null, null) {
    }

    /// <summary>
    ///   Creates a new Ping with a specified runtime license key.
    /// </summary>
    public Ping(string rtk) : this(null, rtk) {
    }

    /// <summary>
    ///   Creates a new Ping object with a given container.
    /// </summary>
    /// <param name='container'>A System.ComponentModel.IContainer that represents the container.</param>
    public Ping(System.ComponentModel.IContainer container) : this(container, null) {
    }

    private readonly AsyncReentrantLock objLock = new AsyncReentrantLock();

    /// <summary>
    ///   Creates a new Ping object with a given container and runtime license key.
    /// </summary>
    /// <param name='container'>A System.ComponentModel.IContainer that represents the container.</param>
    /// <param name='rtk'>The runtime license key to use to activate this component.</param>
    public Ping(System.ComponentModel.IContainer container, string rtk) {
      // Added before licensing, so the component stays registered with the container even if
      // validation below throws.
      if (container != null) {
        container.Add(this);
      }

      #region Component Initialization

      try {
        // The runner is built first because ProbeClient takes it in its constructor, and its
        // Context can only be set once the client exists.
        syncObj = new EventCallRunner(objLock);
        obj = new ProbeClient(this, syncObj);
        syncObj.Context = obj;

        // These defaults match the DefaultValue attributes: PacketSize 64, RemoteHost "", Timeout
        // 60. A MailException here is swallowed and construction continues.
        obj.SetProductName("IPWorks");
        obj.SetBuildNumber("9785");
        obj.SetPacketSize(64);
        obj.SetRemoteHost("");
        obj.SetTimeout8(60);
      } catch(MailException) {
      }

      #endregion

      #region Runtime License Checking

      if (LicenseChecker.IsLicenseCheckSkipped()) {
        // With rtk_pass true, every later RTKCheck is a no-op.
        rtk_pass = true;
        return;
      }

      if (rtk != null) {
        this.rtk = rtk;
        // rtk_pass is set only after CheckRuntimeKey returns, so a throwing check is retried on
        // each method call.
        RTKCheck();
      } else {
        if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
          // The lock serializes swapping the process-wide CurrentContext. LockContext and
          // UnlockContext must use the same licenseManagerLock instance, and the finally block
          // restores the previous context even on return.
          lock(typeof(LicenseManager)) {
            LicenseContext savedContext = LicenseManager.CurrentContext;
            try {
              LicenseManager.CurrentContext = new RuntimeLicenseContext();
              LicenseManager.LockContext(licenseManagerLock);
              // On this path any exception is eaten and lob stays null.
              LicenseManager.Validate(typeof(Ping), this);
              return;
            } catch(Exception) {
              // EAT the exception
              // Anything that implicates the actual validation should not fail here
              return;
            } finally {
              LicenseManager.UnlockContext(licenseManagerLock);
              LicenseManager.CurrentContext = savedContext;
            }
          }
        }
        // Kept so MyDispose can dispose it.
        lob = LicenseManager.Validate(typeof(Ping), this);
      }

      #endregion

    }

    /// <summary>
    /// Key object passed to LockContext and UnlockContext; both calls need this exact instance.
    /// </summary>
    private static readonly object licenseManagerLock = new Object();
    private static object httpCtx = null;

    #region Properties

    /// <summary>
    ///   Information about the component.
    /// </summary>
    [EditorAttribute("nsoftware.async.IPWorks.AboutPingTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [ParenthesizePropertyName(true)]
    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("IPWorks 2026 - www.nsoftware.com")]
    public string About {
      get { return "IPWorks 2026 [Build 9785]"; }
      // The setter ignores values so designer serialization of About succeeds.
      set { }
    }

    /// <summary>
    /// Runtime license key (derived automatically from the development license).
    /// </summary>
    [Browsable(false)]
    [Category("Ping")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DefaultValue("")]
    public string RuntimeLicense {
      get { 
        // The getter lazily derives the key once and caches it in rtk. It returns "", never null.
        if (rtk != null && rtk.Length > 0) {
          return rtk;
        } else {
          try {
            int retcode = 0;
            rtk = LicenseHelper.GetLicenseKey(44, typeof(Ping), ref retcode);
          }
          catch (Exception) {}
          return (rtk == null) ? "" : rtk;
        }
      }
      set {
        // Null or empty values are ignored. "-" clears the key: it is first stored and then
        // nulled, so the next get derives it again.
        if (value != null && value.Length > 0) {
          rtk = value;
        }
        if (value == "-") {
          rtk = null;
        }
      }
    }

    private void RTKCheck() {
      if (!rtk_pass) {
        LicenseHelper.CheckRuntimeKey(44, typeof(Ping), rtk);
        rtk_pass = true;
      }
    }

    private void MyDispose() {
        // lob is nulled so it is disposed at most once. obj.Dispose runs again on every Dispose
        // call.
        if (lob != null) {
          lob.Dispose();
          lob = null;
        }
        if (obj != null) {
          obj.Dispose();
        }
    }

    protected override void Dispose(bool disposing) {
      // base.Dispose runs even if MyDispose throws.
      try {
        MyDispose();
        if (!disposed) {
          disposed = true;
        }
      }
      finally { base.Dispose(disposing); }
    }

    /// <summary>Fires when information is available about errors during data delivery.</summary>
    [Description("Fired when information is available about errors during data delivery.")]
    public event AsyncEventHandler<PingErrorEventArgs> OnError;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireError(int errorCode, string description, CancellationToken cancellationToken) {
      if (OnError != null) {
        PingErrorEventArgs e = new PingErrorEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._ErrorCode = errorCode;
        e._Description = description;
        // The active count brackets handler execution; the finally block keeps it balanced even
        // when a handler throws.
        objLock.IncrementActive();
        try {
          // Handlers run one at a time in subscription order. The first throw skips the remaining
          // handlers, and cancellation is checked before each one.
          Delegate[] handlers = OnError.GetInvocationList();
          foreach (AsyncEventHandler<PingErrorEventArgs> handler in handlers) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() =>  handler(this, e));
          }
        }
        catch (Exception ex) {
          // Error handler failures are stored but not reported again, which would recurse into the
          // same handlers.
          MailException error = new MailException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.SetEventError(error);
        }
        finally { objLock.DecrementActive(); }
      }
    }

    /// <summary>This event is fired when a response packet is received.</summary>
    [Description("This event is fired when a response packet is received.")]
    public event AsyncEventHandler<PingResponseEventArgs> OnResponse;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireResponse(int requestId, string responseSource, string responseStatus, int responseTime, CancellationToken cancellationToken) {
      if (OnResponse != null) {
        PingResponseEventArgs e = new PingResponseEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._RequestId = requestId;
        e._ResponseSource = responseSource;
        e._ResponseStatus = responseStatus;
        e._ResponseTime = responseTime;
        objLock.IncrementActive();
        try {
          Delegate[] handlers = OnResponse.GetInvocationList();
          foreach (AsyncEventHandler<PingResponseEventArgs> handler in handlers) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() =>  handler(this, e));
          }
        }
        catch (Exception ex) {
          // The handler failure is reported to Error handlers first, then stored. A cancellation
          // from ThrowIfCancellationRequested is also caught here and turned into an event error
          // instead of propagating.
          MailException error = new MailException(ex, -1, "An unhandled error occurred in the Response event handler: " + ex.Message);
          await ReportEventError(error, cancellationToken);
          obj.SetEventError(error);
        }
        finally { objLock.DecrementActive(); }
      }
    }

    /// <summary>
    /// No Charset is set and objLock is not incremented, since this runs inside FireResponse's
    /// bracket. Exceptions from Error handlers are swallowed so they cannot replace the original
    /// error.
    /// </summary>
    async Task ReportEventError(MailException ez, CancellationToken cancellationToken) {
      if (OnError != null) {
        PingErrorEventArgs ee = new PingErrorEventArgs(cancellationToken);
        ee._ErrorCode = ez.GetErrorCode();
        ee._Description = ez.GetErrorMessage();
        try {
          Delegate[] handlers = OnError.GetInvocationList();
          foreach (AsyncEventHandler<PingErrorEventArgs> handler in handlers) {
            await InvokeHandler(() => handler(this, ee));
          }
        }
        catch (Exception) {
        }
      }
    }

    System.Threading.SynchronizationContext invoker = null;

    [Browsable(true)]
    [DefaultValue(null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public System.Threading.SynchronizationContext InvokeThrough {
      get { return invoker; }
      set { invoker = value; }
    }

    /// <summary>
    /// The invoker is snapshotted so a concurrent InvokeThrough change cannot switch contexts
    /// mid-call. When already on that context the handler runs inline, because posting to the
    /// context the caller is blocking could deadlock a single-threaded one.
    /// </summary>
    async Task InvokeHandler(Func<Task> invoke) {
      SynchronizationContext invoker = this.invoker;
      if (invoker != null && invoker != SynchronizationContext.Current) {
        // The source holds the handler's own Task. The outer await waits for the post to run, the
        // inner one for the handler to finish. RunContinuationsAsynchronously keeps our
        // continuation off the context's thread.
        var posted = new TaskCompletionSource<Task>(TaskCreationOptions.RunContinuationsAsynchronously);
        invoker.Post(state => {
          // A synchronous throw from invoke is captured here, so it surfaces through the awaited
          // task instead of escaping on the posted thread.
          try { posted.TrySetResult(invoke()); }
          catch (Exception ex) { posted.TrySetException(ex); }
        }, null);
        await await posted.Task;
      } else {
        await invoke();
      }
    }

    /// <summary>
    /// Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      get { return obj.GetSyncRoot(); }
      set { obj.SetSyncRoot(value); }
    }

    /// <summary>
    ///   This property indicates whether the component is active.
    /// </summary>
    /// <remarks>
    ///   The status of the Ping component may be checked at any time through the Active property.
    /// </remarks>
    [Browsable(false)]
    [Category("Ping")]
    [DefaultValue(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This property indicates whether the component is active.")]
    [ReadOnly(true)]
    public bool Active {
      get {
        try {
          // Every property turns a MailException from the client into an IPWorksException tagged
          // "Ping".
          return obj.IsActive();
        } catch(MailException ex) {
          throw new IPWorksException(ex, "Ping");
        }
      }
    }

    /// <summary>
    ///   The current status of the component.
    /// </summary>
    [Browsable(true)]
    [Category("Ping")]
    [DefaultValue(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The current status of the component.")]
    [ReadOnly(true)]
    public bool Idle {
      get {
        try {
          return obj.IsConnectionLost();
        } catch(MailException ex) {
          throw new IPWorksException(ex, "Ping");
        }
      }
    }

    /// <summary>
    ///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
    /// </summary>
    /// <remarks>
    ///   This property specifies the name of the local host or IP interface.
    ///   This is used as the source for any ping requests made through the component.
    /// </remarks>
    [Browsable(true)]
    [Category("Ping")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    public string LocalHost {
      get {
        try {
          return obj.GetLocalHost();
        } catch(MailException ex) {
          throw new IPWorksException(ex, "Ping");
        }
      }
      set {
        try {
          obj.SetLocalHost(value);
        } catch(MailException ex) {
          throw new IPWorksException(ex, "Ping");
        }
      }
    }

    /// <summary>
    ///   This property includes the size of the packet to send as the ping request.
    /// </summary>
    /// <remarks>
    ///   The default packet size is 64 bytes. Setting this property changes the size of the packet to be sent.
    /// </remarks>
    [Browsable(true)]
    [Category("Ping")]
    [DefaultValue(64)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("This property includes the size of the packet to send as the ping request.")]
    public int PacketSize {
      get {
        try {
          return obj.GetPacketSize();
        } catch(MailException ex) {
          throw new IPWorksException(ex, "Ping");
        }
      }
      set {
        try {
          obj.SetPacketSize(value);
        } catch(MailException ex) {
          throw new IPWorksException(ex, "Ping");
        }
      }
    }

    /// <summary>
    ///   This property includes the address of the RemoteHost. Domain names are resolved to IP addresses.
    /// </summary>
    [Browsable(true)]
    [Category("Ping")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("This property includes the address of the RemoteHost. Domain names are resolved to IP addresses.")]
    public string RemoteHost {
      get {
        try {
          return obj.GetRemoteHostName();
        } catch(MailException ex) {
          throw new IPWorksException(ex, "Ping");
        }
      }
      set {
        try {
          obj.SetRemoteHost(value);
        } catch(MailException ex) {
          throw new IPWorksException(ex, "Ping");
        }
      }
    }

    /// <summary>
    ///   This property includes a unique identifier for outgoing packets.
    /// </summary>
    [Browsable(false)]
    [Category("Ping")]
    [DefaultValue(0)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This property includes a unique identifier for outgoing packets.")]
    [ReadOnly(true)]
    public int RequestId {
      get {
        try {
          return obj.GetToken();
        } catch(MailException ex) {
          throw new IPWorksException(ex, "Ping");
        }
      }
    }

    /// <summary>
    ///   This property includes the source of the last PING response.
    /// </summary>
    [Browsable(true)]
    [Category("Ping")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This property includes the source of the last PING response.")]
    [ReadOnly(true)]
    public string ResponseSource {
      get {
        try {
          return obj.GetLastAddress();
        } catch(MailException ex) {
          throw new IPWorksException(ex, "Ping");
        }
      }
    }

    /// <summary>
    ///   This property includes the status of the last PING response.
    /// </summary>
    [Browsable(true)]
    [Category("Ping")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This property includes the status of the last PING response.")]
    [ReadOnly(true)]
    public string ResponseStatus {
      get {
        try {
          return obj.GetLastStatus();
        } catch(MailException ex) {
          throw new IPWorksException(ex, "Ping");
        }
      }
    }

    /// <summary>
    ///   This property includes the time elapsed between sending the original packet and the remote host reply.
    /// </summary>
    [Browsable(true)]
    [Category("Ping")]
    [DefaultValue(0)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This property includes the time elapsed between sending the original packet and the remote host reply.")]
    [ReadOnly(true)]
    public int ResponseTime {
      get {
        try {
          return obj.GetRoundTripTime();
        } catch(MailException ex) {
          throw new IPWorksException(ex, "Ping");
        }
      }
    }

    /// <summary>
    ///   This property includes the timeout for the component.
    /// </summary>
    [Browsable(true)]
    [Category("Ping")]
    [DefaultValue(60)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("This property includes the timeout for the component.")]
    public int Timeout {
      get {
        try {
          return obj.GetTimeout();
        } catch(MailException ex) {
          throw new IPWorksException(ex, "Ping");
        }
      }
      set {
        try {
          obj.SetTimeout8(value);
        } catch(MailException ex) {
          throw new IPWorksException(ex, "Ping");
        }
      }
    }

    /// <summary>
    ///   This property includes the time-to-live (TTL) value for the ICMP packets sent by the component.
    /// </summary>
    [Browsable(false)]
    [Category("Ping")]
    [DefaultValue(0)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This property includes the time-to-live (TTL) value for the ICMP packets sent by the component.")]
    public int TimeToLive {
      get {
        try {
          return obj.GetTimeToLive();
        } catch(MailException ex) {
          throw new IPWorksException(ex, "Ping");
        }
      }
      set {
        try {
          obj.SetTimeToLive(value);
        } catch(MailException ex) {
          throw new IPWorksException(ex, "Ping");
        }
      }
    }

    /// <summary>
    ///   This property includes the type of ICMP message sent as a ping request.
    /// </summary>
    [Browsable(false)]
    [Category("Ping")]
    [DefaultValue(8)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This property includes the type of ICMP message sent as a ping request.")]
    public int TypeOfService {
      get {
        try {
          return obj.GetTtl();
        } catch(MailException ex) {
          throw new IPWorksException(ex, "Ping");
        }
      }
      set {
        try {
          obj.SetTtl(value);
        } catch(MailException ex) {
          throw new IPWorksException(ex, "Ping");
        }
      }
    }

    #endregion

    /// <summary>
    /// Handlers return Task and are awaited in turn, so a slow handler delays the ones after it.
    /// </summary>
    public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);

    #region Methods

    /// <summary>
    ///   This method creates a socket for sending and receiving ICMP packets.
    /// </summary>
    /// <remarks>
    ///   This method prepares the component to send and receive ICMP packets.
    /// </remarks>
    public Task Activate() {
      return Activate(CancellationToken.None);
    }

    /// <summary>
    /// Pattern shared by all methods below. The disposed flag is checked first because obj is
    /// disposed but never nulled. obj is snapshotted so the rest of the call uses a single client.
    /// </summary>
    public async Task Activate(CancellationToken cancellationToken) {
      if (disposed) {
        throw new ObjectDisposedException("Ping");
      }
      ProbeClient localObj = obj;
      if (localObj == null) {
        throw new ObjectDisposedException("Ping");
      }
      // The license check runs before the lock is awaited, so a license failure never holds or
      // waits on the lock.
      RTKCheck();

      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      // When entered is false, AcquireKey is skipped and the client's cancellation token is left
      // untouched, so a token installed by the current holder stays in effect.
      if (entered) {
        objLock.AcquireKey();
      }

      try
      {
        if (entered) {
          localObj.SetCancellationToken(cancellationToken);
        }
        await localObj.ActivateAsync();
      } 
      catch(MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "Ping");
      }
      finally {
        // The token is reset only if this call set it, and is skipped after disposal.
        // ReleaseCurrentKey always runs and is told whether the key was taken.
        if (entered && !disposed) {
          localObj.SetCancellationToken(CancellationToken.None);
        }
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    ///   Sets or retrieves a configuration setting.
    /// </summary>
    /// <remarks>
    ///   This method may be used to set or retrieve the value of a given configuration setting.  Some of the frequently-used configuration
    ///   settings are available as properties and events in the Ping component; however, the configuration method allows additional settings to be
    ///   queried or set as required.
    /// </remarks>
    public Task<string> Config(string configurationString) {
      return Config(configurationString, CancellationToken.None);
    }

    public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
      if (disposed) {
        throw new ObjectDisposedException("Ping");
      }
      ProbeClient localObj = obj;
      if (localObj == null) {
        throw new ObjectDisposedException("Ping");
      }

      // These keys are answered locally, without the lock, the license check or the client.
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
        return LicenseHelper.GetLicenseInfo(44, typeof(Ping), rtk, "");
      }

      // Applied only for an assignment, e.g. "UseFIPSCompliantAPI=true". A bare
      // "UseFIPSCompliantAPI" query, or a string beginning with '=', does not trigger it. This
      // runs before RTKCheck.
      if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.OrdinalIgnoreCase) 
          && configurationString.IndexOf('=') > 0)
      {
        LicenseHelper.ApplyFipsSetting(rtk);
      }

      RTKCheck();

      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) {
        objLock.AcquireKey();
      }

      try
      {
        if (entered) {
          localObj.SetCancellationToken(cancellationToken);
        }
        // A null string reaches the client unchanged.
        return await localObj.ConfigAsync(configurationString);
      }
      catch(MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "Ping");
      }
      finally {
        if (entered && !disposed) {
          localObj.SetCancellationToken(CancellationToken.None);
        }
        objLock.ReleaseCurrentKey(entered);
      } 
    }

    /// <summary>
    ///   This method deactivates the component.
    /// </summary>
    /// <remarks>
    ///   This method may be used to deactivate the control and halt the receiving of any information.
    /// </remarks>
    public Task Deactivate() {
      return Deactivate(CancellationToken.None);
    }

    public async Task Deactivate(CancellationToken cancellationToken) {
      if (disposed) {
        throw new ObjectDisposedException("Ping");
      }
      ProbeClient localObj = obj;
      if (localObj == null) {
        throw new ObjectDisposedException("Ping");
      }
      RTKCheck();

      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) {
        objLock.AcquireKey();
      }

      try
      {
        if (entered) {
          localObj.SetCancellationToken(cancellationToken);
        }
        await localObj.DeactivateAsync();
      } 
      catch(MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "Ping");
      }
      finally {
        if (entered && !disposed) {
          localObj.SetCancellationToken(CancellationToken.None);
        }
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    ///   Processes events from the internal message queue.
    /// </summary>
    /// <remarks>
    ///   This method processes all messages submitted to the component. These messages are usually requests to
    ///   fire events to the client application.
    /// </remarks>
    public Task DoEvents() {
      return DoEvents(CancellationToken.None);
    }

    public async Task DoEvents(CancellationToken cancellationToken) {
      if (disposed) {
        throw new ObjectDisposedException("Ping");
      }
      ProbeClient localObj = obj;
      if (localObj == null) {
        throw new ObjectDisposedException("Ping");
      }
      RTKCheck();

      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) {
        objLock.AcquireKey();
      }

      try
      {
        if (entered) {
          localObj.SetCancellationToken(cancellationToken);
        }
        await localObj.StopAsync();
      } 
      catch(MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "Ping");
      }
      finally {
        if (entered && !disposed) {
          localObj.SetCancellationToken(CancellationToken.None);
        }
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    ///   This method stops the component from sending/receiving packets.
    /// </summary>
    /// <remarks>
    ///   This method may be used to stop the Ping component from waiting for a response from a remote host.
    /// </remarks>
    public Task Interrupt() {
      return Interrupt(CancellationToken.None);
    }

    public async Task Interrupt(CancellationToken cancellationToken) {
      if (disposed) {
        throw new ObjectDisposedException("Ping");
      }
      ProbeClient localObj = obj;
      if (localObj == null) {
        throw new ObjectDisposedException("Ping");
      }
      RTKCheck();

      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) {
        objLock.AcquireKey();
      }

      try
      {
        if (entered) {
          localObj.SetCancellationToken(cancellationToken);
        }
        await localObj.InterruptAsync();
      } 
      catch(MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "Ping");
      }
      finally {
        if (entered && !disposed) {
          localObj.SetCancellationToken(CancellationToken.None);
        }
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    ///   Sends a ping request to the given host.
    /// </summary>
    /// <remarks>
    ///   This method sends an ICMP request to the RemoteHost, a dotted numeric or domain name specified as a parameter to this method.
    ///   A response is received and is output through the Response event.
    /// </remarks>
    /// <param name="host">Either a dotted numeric IP address or host name.</param>
    public Task PingHost(string host) {
      return PingHost(host, CancellationToken.None);
    }

    public async Task PingHost(string host, CancellationToken cancellationToken) {
      if (disposed) {
        throw new ObjectDisposedException("Ping");
      }
      ProbeClient localObj = obj;
      if (localObj == null) {
        throw new ObjectDisposedException("Ping");
      }
      RTKCheck();

      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) {
        objLock.AcquireKey();
      }

      try
      {
        if (entered) {
          localObj.SetCancellationToken(cancellationToken);
        }
        // The host string is passed to the client as given; no null or empty check happens here.
        await localObj.RunProbeAsync(host);
      } 
      catch(MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "Ping");
      }
      finally {
        if (entered && !disposed) {
          localObj.SetCancellationToken(CancellationToken.None);
        }
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    ///   This method closes all connections and communications.
    /// </summary>
    /// <remarks>
    ///   This method may be used to reset the Ping components behavior or to free up network resources.
    /// </remarks>
    public Task Reset() {
      return Reset(CancellationToken.None);
    }

    public async Task Reset(CancellationToken cancellationToken) {
      if (disposed) {
        throw new ObjectDisposedException("Ping");
      }
      ProbeClient localObj = obj;
      if (localObj == null) {
        throw new ObjectDisposedException("Ping");
      }
      RTKCheck();

      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) {
        objLock.AcquireKey();
      }

      try
      {
        if (entered) {
          localObj.SetCancellationToken(cancellationToken);
        }
        await localObj.PrepareAsync();
      } 
      catch(MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "Ping");
      }
      finally {
        if (entered && !disposed) {
          localObj.SetCancellationToken(CancellationToken.None);
        }
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    ///   This method takes a dotted numeric address and returns the domain name.
    /// </summary>
    /// <remarks>
    ///   This method takes the host address specified in the RemoteHost property and issues a request for the remote hosts domain name.
    /// </remarks>
    public Task ResolveRemoteHost() {
      return ResolveRemoteHost(CancellationToken.None);
    }

    public async Task ResolveRemoteHost(CancellationToken cancellationToken) {
      if (disposed) {
        throw new ObjectDisposedException("Ping");
      }
      ProbeClient localObj = obj;
      if (localObj == null) {
        throw new ObjectDisposedException("Ping");
      }
      RTKCheck();

      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) {
        objLock.AcquireKey();
      }

      try
      {
        if (entered) {
          localObj.SetCancellationToken(cancellationToken);
        }
        await localObj.ReapplyRemoteHostAsync();
      } 
      catch(MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "Ping");
      }
      finally {
        if (entered && !disposed) {
          localObj.SetCancellationToken(CancellationToken.None);
        }
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    ///   This method sends a wake-on-lan magic packet.
    /// </summary>
    /// <remarks>
    ///   This method sends a magic wake-on-lan packet to the network targeting a device with the specified MACAddress. The RemoteHost parameter must specify
    ///   a valid broadcast IP address on the local subnet.
    /// </remarks>
    /// <param name="remoteHost">The broadcast IP address the magic packet should be sent to. This should be a valid broadcast address for the target's subnet.</param>
    /// <param name="MACAddress">This corresponds to the MAC address of the target of the magic packet, as a colon-delimited string.</param>
    public Task WakeOnLAN(string remoteHost, string MACAddress) {
      return WakeOnLAN(remoteHost, MACAddress, CancellationToken.None);
    }

    public async Task WakeOnLAN(string remoteHost, string MACAddress, CancellationToken cancellationToken) {
      if (disposed) {
        throw new ObjectDisposedException("Ping");
      }
      ProbeClient localObj = obj;
      if (localObj == null) {
        throw new ObjectDisposedException("Ping");
      }
      RTKCheck();

      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) {
        objLock.AcquireKey();
      }

      try
      {
        if (entered) {
          localObj.SetCancellationToken(cancellationToken);
        }
        // Both arguments go to the client unvalidated; the MAC is documented as a colon-delimited
        // string.
        await localObj.SendKeyAsync(remoteHost, MACAddress);
      } 
      catch(MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "Ping");
      }
      finally {
        if (entered && !disposed) {
          localObj.SetCancellationToken(CancellationToken.None);
        }
        objLock.ReleaseCurrentKey(entered);
      }
    }

    // helper methods

    // rethrow direct Cancel exceptions to enable cancellation logic
    void CheckCancelException(Exception e) {
      while (e != null) {
        if (e is System.Threading.Tasks.TaskCanceledException) {
          throw e;
        }
        e = e.InnerException;
      }
    }

    #endregion

  }

}
