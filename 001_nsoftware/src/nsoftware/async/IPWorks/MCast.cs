/*
 * Exposes a multicast UDP channel as a designer component with awaitable methods, forwarding
 * properties and async events. The constructor builds the channel and an event runner that share
 * one reentrant async lock, sets initial property values on the channel, and then validates a
 * license by one of three routes. Every public async operation checks disposal and the runtime
 * key, waits on that lock, hands the caller's cancellation token to the channel, awaits one
 * channel operation, and clears the token again in a finally block. Channel exceptions are
 * rewrapped as the component's exception type, except that a task cancellation anywhere in the
 * inner-exception chain is rethrown as is. The channel raises events through the Fire methods,
 * which await each subscriber in turn, can marshal the calls through a SynchronizationContext, and
 * send handler failures to the Error subscribers and then back to the channel.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime;
using nsoftware.IPWorks;
using TlsHandshake;
namespace nsoftware.async.IPWorks {
  /// <summary>
  ///   The MCast component sends and receives multicast data.
  /// </summary>
  [DefaultEvent("OnReadyToSend"),
  LicenseProvider(typeof(MCastExtraValues))]
  public class MCast : System.ComponentModel.Component, TlsHandshake.IUdpEvents {
    #region Private

   /// <summary>
   /// Static key for LicenseManager.LockContext and UnlockContext, shared by all instances. While
   /// the constructor validates, only code that holds this object can unlock the swapped license
   /// context.
   /// </summary>
   private static readonly Object licenseManagerLock = new Object();
   /// <summary>
   /// GetHttpContext returns this value whenever it is non-null, which decides whether the
   /// constructor takes the runtime license-context branch.
   /// </summary>
   private static Object httpCtx = null;

    /// <summary>
    /// Falls back to GetHttpContextBase when httpCtx is null and turns any exception into null, so
    /// callers only ever test the result against null.
    /// </summary>
    private static Object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      }
      catch {
        return null;
      }
    }
    /// <summary>
    /// Returns null, so GetHttpContext gives null unless httpCtx holds a value.
    /// </summary>
    private static Object GetHttpContextBase() { return null; }

    private bool disposed;
    /// <summary>
    /// Runtime license key. It is set by the constructor argument or the RuntimeLicense setter, or
    /// cached by the RuntimeLicense getter.
    /// </summary>
    private string rtk;
    /// <summary>
    /// Becomes true once RTKCheck has validated the key or the constructor saw that license checks
    /// are bypassed. After that, RTKCheck does nothing.
    /// </summary>
    private bool rtk_pass;
    /// <summary>
    /// License returned by LicenseManager.Validate in the constructor's final branch. MyDispose
    /// disposes it.
    /// </summary>
    private System.ComponentModel.License lob;

    /// <summary>
    /// Walks e, e.InnerException, and so on. The first TaskCanceledException found is rethrown as
    /// that inner object, so an awaiting caller sees a plain cancellation. If the chain holds none,
    /// it returns and the caller wraps the original exception. Example: a channel exception whose
    /// InnerException is a TaskCanceledException makes this throw the TaskCanceledException.
    /// </summary>
    private void CheckCancelException(Exception e) {
      while (e != null) {
        if (e is System.Threading.Tasks.TaskCanceledException)
          throw e;
        e = e.InnerException;
      }
    }
    #endregion

    #region Public

    //Constructors
    public MCast() : this((IContainer) null, null) {

    }

    /// <summary>
    /// Same as the designer constructor, but the runtime key is validated at construction instead
    /// of through LicenseManager.
    /// </summary>
    public MCast(string rtk) : this((IContainer) null, rtk) {

    }

    /// <summary>
    /// Lets a designer container own the component, with no runtime key.
    /// </summary>
    public MCast(IContainer container) : this(container, null) {

    }

    /// <summary>
    /// Channel that does all socket work. Every property and operation forwards to it. MyDispose
    /// disposes it but never sets it to null.
    /// </summary>
    private TlsHandshake.MulticastChannel obj;
    /// <summary>
    /// Runs event callbacks for the channel, built on objLock so event dispatch and public
    /// operations use the same lock.
    /// </summary>
    private TlsHandshake.EventCallRunner syncObj;
    /// <summary>
    /// Reentrant async lock. Public operations wait on it, and the Fire methods count active
    /// handlers on it with IncrementActive and DecrementActive.
    /// </summary>
    private readonly TlsHandshake.AsyncReentrantLock objLock = new TlsHandshake.AsyncReentrantLock();
    /// <summary>
    /// When a container is given, the container's disposal also disposes this component.
    /// </summary>
    public MCast(IContainer container, string rtk) {
      if (container != null) {
        container.Add((System.ComponentModel.Component)this);
      }
      // The runner must exist before the channel, which takes it as an argument. The runner's
      // Context can only be set after the channel exists, so these three steps must stay in this
      // order.
      try {
        syncObj = new TlsHandshake.EventCallRunner(objLock);
        obj = new TlsHandshake.MulticastChannel(this, syncObj);
        syncObj.Context = obj;

        // Initialize properties
        obj.SetProductName("IPWorks");
        // Initial values for the channel. A TTL of 7 and ports of 0 match the DefaultValue
        // attributes on TimeToLive, LocalPort and RemotePort.
        obj.SetBuildNumber("9785");
        obj.SetLocalPort(0);
        obj.SetMembership("");
        obj.SetRemoteHost("");
        obj.SetRemotePort(0);
        // A channel exception during setup is swallowed here, so construction continues to license
        // checking even if a value was not applied.
        obj.SetTimeToLive(7);
      }
      catch (TlsHandshake.MailException) {
      }

      // With the bypass active, rtk_pass is set and the method returns early, so no key is stored,
      // lob stays null and every later RTKCheck does nothing.
      if (TlsHandshake.LicenseChecker.IsLicenseBypassed()) { rtk_pass = true; return; }

      // An explicit key is checked right away. rtk_pass becomes true only if ValidateRuntimeKey
      // returns normally.
      if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
      }
      else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // Locking on typeof(LicenseManager) stops other threads that lock on the same type from
        // swapping CurrentContext while this runs.
        lock (typeof (LicenseManager)) {
          // The previous context is saved so the finally block can put it back.
          LicenseContext oldContext = LicenseManager.CurrentContext;

          try {
            // Installs the runtime license context and locks it with licenseManagerLock so no
            // other code can replace it while Validate runs.
            LicenseManager.CurrentContext = new TlsHandshake.RuntimeLicenseContext();
            LicenseManager.LockContext(licenseManagerLock);
            // In this branch the result is discarded and any failure is swallowed, so a missing
            // license does not stop construction.
            LicenseManager.Validate(typeof (nsoftware.async.IPWorks.MCast), this);
          }
          catch (Exception) {
          }
          finally {
            // Unlock must come before the restore, because LicenseManager refuses to change
            // CurrentContext while it is locked.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = oldContext;
          }
        }
      }
      else {
        // LicenseManager.Validate throws a LicenseException when no license can be granted, which
        // fails construction here. The granted license is kept for disposal.
        lob = LicenseManager.Validate(typeof (nsoftware.async.IPWorks.MCast), this);
      }
    }

    #region Properties

    //Properties
    [DefaultValue("IPWorks 2026 - www.nsoftware.example"),
    Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    [Editor("nsoftware.async.IPWorks.AboutMCastTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public string About {
      // Always returns the same fixed text.
      get {
        return "IPWorks 2026 [Build 9785]";
      }
      // Assigned values are discarded, so setting About has no effect.
      set {
      }
    }

    [Category("MCast"),
    Description("Runtime license key (derived automatically from the development license)."),
    DefaultValue(""),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
    Browsable(false)]
    public string RuntimeLicense{
      // A stored non-empty key is returned unchanged. Otherwise LicenseHelper is asked to derive
      // one, and the result is cached in rtk.
      get {

        if (rtk != null && rtk.Length > 0)
          return rtk;

        try {
          // Passed by reference as GetRuntimeKey requires. Its value afterwards is not read.
          int init = 0;
          // Any exception leaves rtk as it was, and the getter then returns its value or an empty
          // string.
          rtk = (string)TlsHandshake.LicenseHelper.GetRuntimeKey(26, typeof(MCast), ref init);
        }
        catch (Exception) {
        }
        // Never returns null. A missing key reads as an empty string.
        return (rtk == null ? "" : rtk);
      }
      // Null or empty values are ignored and keep the current key. The value "-" clears it: the
      // first test stores "-" because its length is 1, then the second test sets rtk to null, so
      // the next get derives a key again.
      set {
        if (value != null && value.Length > 0)
          rtk = value;
        if (value == "-")
          rtk = null;
      }
    }

    /// <summary>
    /// Validates the stored key at most once per instance. Every public operation calls it before
    /// waiting on the lock, so a key failure never leaves the lock held.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass) {
        // rtk_pass is set only after this returns, so a throwing validation is tried again on the
        // next operation.
        TlsHandshake.LicenseHelper.ValidateRuntimeKey(26, typeof(MCast), rtk);
        rtk_pass = true;
      }
    }

    /// <summary>
    /// Disposes the license, then the channel. Because lob is set to null, a second dispose does
    /// not dispose it again. obj keeps its reference, so the public methods rely on the disposed
    /// flag rather than on obj being null.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }

      if (obj != null)
        obj.Dispose();
    }

    /// <summary>
    /// The finally block makes sure base.Dispose runs even if MyDispose throws. In that case
    /// disposed stays false.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();

        if (!disposed)
          disposed = true;
      } finally {
        base.Dispose(disposing);
      }
    }
    #endregion
    #region Events

    /// <summary>
    /// Handlers return a Task, so each Fire method can await every subscriber in order instead of
    /// firing and forgetting.
    /// </summary>
    public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);

    #region OnDataIn

    /// <summary>
    ///   This event is fired when data are received.
    /// </summary>
    [Description("This event is fired when data are received.")]
    public event AsyncEventHandler<MCastDataInEventArgs> OnDataIn;
    /// <summary>
    /// Builds the DataIn arguments from the datagram and its source endpoint, then awaits each
    /// subscriber in turn. The cancellation token is checked before each handler, so cancelling
    /// stops later handlers. If a handler throws, the remaining handlers are skipped. The error,
    /// including a cancellation, is wrapped with code -1 and reported first to the Error
    /// subscribers and then to the channel.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireDataIn(byte[] datagram, string sourceAddress, int sourcePort, CancellationToken cancellationToken) {
      if (OnDataIn != null) {
        MCastDataInEventArgs e = new MCastDataInEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._DatagramB = datagram;
        e._SourceAddress = sourceAddress;
        e._SourcePort = sourcePort;
        // The active count is raised before any handler runs, and the finally block lowers it
        // whatever the outcome.
        this.objLock.IncrementActive();
        try {
          // GetInvocationList takes a snapshot, so subscribing or unsubscribing during dispatch
          // does not change this loop.
          foreach (AsyncEventHandler<MCastDataInEventArgs> handler in ((AsyncEventHandler<MCastDataInEventArgs>) OnDataIn).GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            // Goes through InvokeHandler so the handler runs on InvokeThrough when that is set.
            await InvokeHandler(() => handler(this, e));
          }
        }
        catch (Exception ex) {
          TlsHandshake.MailException errex = new TlsHandshake.MailException(ex, -1, "An unhandled error occurred in the DataIn event handler: " + ex.Message);
          // Error subscribers hear about the failure before the channel's unhandled-error path
          // does.
          await ReportEventError(errex, cancellationToken);
          obj.ReportUnhandledError(errex);
        }
        finally {
          objLock.DecrementActive();
        }
      }
    }
    #endregion

    #region OnError

    /// <summary>
    ///   Fired when information is available about errors during data delivery.
    /// </summary>
    /// <remarks>
    ///   The ErrorCode parameter gives an indication of the error that occurred, while the Description parameter gives a textual description.
    /// </remarks>
    [Description("Fired when information is available about errors during data delivery.")]
    public event AsyncEventHandler<MCastErrorEventArgs> OnError;
    /// <summary>
    /// Same dispatch as FireDataIn, but a failing Error handler is reported only to the channel.
    /// Calling ReportEventError here would send the failure back into the Error handlers.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireError(int errorCode, string description, CancellationToken cancellationToken) {
      if (OnError != null) {
        MCastErrorEventArgs e = new MCastErrorEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._ErrorCode = errorCode;
        e._Description = description;
        this.objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<MCastErrorEventArgs> handler in ((AsyncEventHandler<MCastErrorEventArgs>) OnError).GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => handler(this, e));
          }
        }
        catch (Exception ex) {
          TlsHandshake.MailException errex = new TlsHandshake.MailException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.ReportUnhandledError(errex);
        }
        finally {
          objLock.DecrementActive();
        }
      }
    }
    #endregion

    #region OnReadyToSend

    /// <summary>
    ///   This event is fired when the component is ready to send data.
    /// </summary>
    [Description("This event is fired when the component is ready to send data.")]
    public event AsyncEventHandler<MCastReadyToSendEventArgs> OnReadyToSend;
    /// <summary>
    /// The ReadyToSend arguments carry only the charset and the token. Failures follow the same
    /// two-step reporting as DataIn.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireReadyToSend(CancellationToken cancellationToken) {
      if (OnReadyToSend != null) {
        MCastReadyToSendEventArgs e = new MCastReadyToSendEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        this.objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<MCastReadyToSendEventArgs> handler in ((AsyncEventHandler<MCastReadyToSendEventArgs>) OnReadyToSend).GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => handler(this, e));
          }
        }
        catch (Exception ex) {
          TlsHandshake.MailException errex = new TlsHandshake.MailException(ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex.Message);
          await ReportEventError(errex, cancellationToken);
          obj.ReportUnhandledError(errex);
        }
        finally {
          objLock.DecrementActive();
        }
      }
    }

    /// <summary>
    /// Turns an event-handler failure into Error arguments with the exception's code and message.
    /// Unlike FireError, it does not set Charset, does not check cancellation before each handler,
    /// and does not change the active count. Any exception from an Error handler is swallowed, so
    /// reporting cannot throw into the Fire method, but it also skips the remaining Error handlers.
    /// </summary>
    private async Task ReportEventError(TlsHandshake.MailException ce, CancellationToken cancellationToken) {
      if (OnError != null) {
        MCastErrorEventArgs args = new MCastErrorEventArgs(cancellationToken);
        args._ErrorCode = ce.GetErrorCode();
        args._Description = ce.GetErrorMessage();
        try {
          foreach (AsyncEventHandler<MCastErrorEventArgs> handler in ((AsyncEventHandler<MCastErrorEventArgs>) OnError).GetInvocationList()) {
            await InvokeHandler(() => handler(this, args));
          }
        }
        catch (Exception) {
        }
      }
    }
    #endregion

    #endregion

    #region Asynchrony

    /// <summary>
    /// Context used to marshal handler calls. When it is null, handlers run on whatever thread
    /// raised the event.
    /// </summary>
    private SynchronizationContext invoker;

    /// <summary>
    /// If set, all event calls are synchronized through this context.
    /// </summary>
    [Description(
      "If set to a valid Control, all event calls are synchronized through it.")]
    [DefaultValue(null)]
    [Browsable(true)]
    public SynchronizationContext InvokeThrough {
      get { return invoker; }
      set { invoker = value; }
    }

    /// <summary>
    /// Runs the handler directly when no context is set or the caller is already on it. Otherwise
    /// it posts the call to the context and waits.
    /// </summary>
    private async Task InvokeHandler(Func<Task> invoke) {
      SynchronizationContext context = invoker;
      if (context != null && context != SynchronizationContext.Current) {
        // The result is the handler's own Task. RunContinuationsAsynchronously keeps the awaiting
        // code from continuing inline inside the posted callback on the context's thread.
        TaskCompletionSource<Task> callback = new TaskCompletionSource<Task>(
          TaskCreationOptions.RunContinuationsAsynchronously);
        context.Post(state => {
          try {
            // A synchronous throw from the handler is captured into the completion source instead
            // of escaping into the context's message loop.
            callback.TrySetResult(invoke());
          }
          catch (Exception ex) {
            callback.TrySetException(ex);
          }
        }, null);
        // The first await waits until the posted callback has started the handler and returns its
        // Task. The second await waits for that handler Task to finish and raises its exception,
        // if any.
        await await callback.Task;
      }
      else await invoke();
    }
    #endregion

    #region Config



    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Object SyncRoot {
      // Both accessors forward straight to the channel, without the lock or exception translation
      // used by the other properties.
      get { return obj.GetSyncRoot(); }
      set { obj.SetSyncRoot(value); }
    }


    //PropertiesAsync
    /// <summary>
    ///   This property indicates whether data reception is currently enabled.
    /// </summary>
    [Category("MCast"),
    Description("This property indicates whether data reception is currently enabled."),
    DefaultValue(true),
    ReadOnly(true),
    Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool AcceptData {
      // Each property below forwards one call to the channel and rethrows a channel exception as
      // the component's exception type tagged "MCast". None of them take objLock.
      get {
        try {
          return obj.IsReceiving();
        } catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e, "MCast");
          }
      }
    }

    /// <summary>
    ///   This property indicates whether the component is active.
    /// </summary>
    [Category("MCast"),
    Description("This property indicates whether the component is active."),
    DefaultValue(false),
    ReadOnly(true),
    Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Active {
      get {
        try {
          // Reports the channel's active state, which Activate and Deactivate change.
          return obj.IsActive();
        } catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e, "MCast");
          }
      }
    }

    /// <summary>
    ///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
    /// </summary>
    [Category("MCast"),
    Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted."),
    DefaultValue(""),
    Browsable(true),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string LocalHost {
      // Reads and writes the channel's local host.
      get {
        try {
          return obj.GetLocalHost();
        } catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e, "MCast");
          }
      }
      set {
        try {
          obj.SetLocalHost(value);
        } catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e, "MCast");
          }
      }
    }

    /// <summary>
    ///   This property includes the User Datagram Protocol (UDP) port in the local host where MCast binds.
    /// </summary>
    [Category("MCast"),
    Description("This property includes the User Datagram Protocol (UDP) port in the local host where MCast binds."),
    DefaultValue(0),
    Browsable(true),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int LocalPort {
      // Port 0 is the value the constructor applies.
      get {
        try {
          return obj.GetLocalPort();
        } catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e, "MCast");
          }
      }
      set {
        try {
          obj.SetLocalPort(value);
        } catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e, "MCast");
          }
      }
    }

    /// <summary>
    ///   This property enables or disables loopback of data sent to the multicast group.
    /// </summary>
    [Category("MCast"),
    Description("This property enables or disables loopback of data sent to the multicast group."),
    DefaultValue(true),
    Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Loopback {
      // Forwards the loopback flag to the channel unchanged.
      get {
        try {
          return obj.GetLoopback();
        } catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e, "MCast");
          }
      }
      set {
        try {
          obj.SetLoopback(value);
        } catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e, "MCast");
          }
      }
    }

    /// <summary>
    ///   This property includes the multicast group to join or leave.
    /// </summary>
    [Category("MCast"),
    Description("This property includes the multicast group to join or leave."),
    DefaultValue(""),
    Browsable(true),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string MulticastGroup {
      // Maps to the channel's membership value, which the constructor initializes to an empty
      // string.
      get {
        try {
          return obj.GetMembership();
        } catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e, "MCast");
          }
      }
      set {
        try {
          obj.SetMembership(value);
        } catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e, "MCast");
          }
      }
    }

    /// <summary>
    ///   This property includes the interface with which to receive multicast packets. If empty, the default is used.
    /// </summary>
    [Category("MCast"),
    Description("This property includes the interface with which to receive multicast packets. If empty, the default is used."),
    DefaultValue(""),
    Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string ReceiveInterface {
      // Stored in the channel as its second local host, separate from LocalHost.
      get {
        try {
          return obj.GetLocalHost2();
        } catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e, "MCast");
          }
      }
      set {
        try {
          obj.SetLocalHost2(value);
        } catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e, "MCast");
          }
      }
    }

    /// <summary>
    ///   This property includes the address of the remote host (multicast group).
    /// </summary>
    [Category("MCast"),
    Description("This property includes the address of the remote host (multicast group)."),
    DefaultValue(""),
    Browsable(true),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string RemoteHost {
      // The getter reads the channel's remote host name, while the setter goes through
      // SetRemoteHost. ResolveRemoteHost applies the host again.
      get {
        try {
          return obj.GetRemoteHostName();
        } catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e, "MCast");
          }
      }
      set {
        try {
          obj.SetRemoteHost(value);
        } catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e, "MCast");
          }
      }
    }

    /// <summary>
    ///   This property includes the User Datagram Protocol (UDP) port on the remote host.
    /// </summary>
    [Category("MCast"),
    Description("This property includes the User Datagram Protocol (UDP) port on the remote host."),
    DefaultValue(0),
    Browsable(true),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int RemotePort {
      // The constructor initializes this to 0.
      get {
        try {
          return obj.GetRemotePort();
        } catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e, "MCast");
          }
      }
      set {
        try {
          obj.SetRemotePort(value);
        } catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e, "MCast");
          }
      }
    }

    /// <summary>
    ///   This property includes the interface from which multicast packets are sent. If empty, the default is used.
    /// </summary>
    [Category("MCast"),
    Description("This property includes the interface from which multicast packets are sent. If empty, the default is used."),
    DefaultValue(""),
    Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string SendInterface {
      // Forwards to the channel's send interface.
      get {
        try {
          return obj.GetSendInterface();
        } catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e, "MCast");
          }
      }
      set {
        try {
          obj.SetSendInterface(value);
        } catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e, "MCast");
          }
      }
    }

    /// <summary>
    ///   This property includes the maximum number of subnets that a multicast datagram can traverse.
    /// </summary>
    [Category("MCast"),
    Description("This property includes the maximum number of subnets that a multicast datagram can traverse."),
    DefaultValue(7),
    Browsable(true),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int TimeToLive {
      // The constructor applies 7, which matches the DefaultValue attribute.
      get {
        try {
          return obj.GetTimeToLive();
        } catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e, "MCast");
          }
      }
      set {
        try {
          obj.SetTimeToLive(value);
        } catch(TlsHandshake.MailException e) {
            throw new IPWorksException(e, "MCast");
          }
      }
    }

    /// <summary>
    ///   This method activates the component on the configured port to receive and process datagrams.
    /// </summary>
    public Task Activate() { return Activate(CancellationToken.None); }
    /// <summary>
    /// Template that every later operation follows. It checks disposal, takes one snapshot of obj
    /// so the whole call uses the same channel, and validates the key before waiting on the lock.
    /// It acquires the key and installs the token only when WaitForLockAsync reports entry. The
    /// finally block clears the token unless the component was disposed meanwhile, and always calls
    /// ReleaseCurrentKey with the entry flag.
    /// </summary>
    public async Task Activate(CancellationToken cancellationToken) {
      if(disposed)
        throw new ObjectDisposedException("MCast");

      TlsHandshake.MulticastChannel localObj = obj;
      if(localObj == null)
        throw new ObjectDisposedException("MCast");

      RTKCheck();

      // The token passed here also lets the wait itself be cancelled.
      bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        this.objLock.AcquireKey();
      try {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        await localObj.ActivateAsync();
      } catch (TlsHandshake.MailException ex) {
        // A cancellation buried in the channel exception is rethrown unwrapped. Any other failure
        // becomes the component's exception type.
        CheckCancelException(ex);
        throw new IPWorksException(ex, "MCast");
      } finally {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        // Called even when entered is false. The flag tells the lock whether there is a key to
        // release.
        this.objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    ///   Specifies a provider-specific configuration setting.
    /// </summary>
    /// <remarks>
    ///   This method sets or retrieves a configuration setting.
    /// </remarks>
    public Task<string> Config(string configurationString) { return Config(configurationString, CancellationToken.None); }
    /// <summary>
    /// Some exact, case-sensitive keys are answered locally before the key check and the lock:
    /// NodeID, BuildInfo, MajorVersion and LicenseInfo. Every other string, including null, goes to
    /// the channel under the lock.
    /// </summary>
    public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
      if(disposed)
        throw new ObjectDisposedException("MCast");

      TlsHandshake.MulticastChannel localObj = obj;
      if(localObj == null)
        throw new ObjectDisposedException("MCast");

      if (configurationString == "NodeID") return TlsHandshake.NodeIdProvider.GetNodeId();
      if (configurationString == "BuildInfo") return "26.0.9785";
      if (configurationString == "MajorVersion") return "26";
      if (configurationString == "LicenseInfo") return TlsHandshake.LicenseHelper.GetLicenseInfo(26, typeof(MCast), rtk, "");
      if (configurationString != null) {
        // The key is matched case-insensitively after trimming, but IndexOf runs on the untrimmed
        // string. Example: "usefipscompliantapi=true" switches on FIPS mode and is then still
        // passed to the channel. "UseFIPSCompliantAPI" with no '=' is only forwarded, as a read.
        if (configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase)) {
          if (configurationString.IndexOf('=') > 0) {
            TlsHandshake.LicenseHelper.EnableFipsMode(rtk);
          }
        }
      }

      RTKCheck();

      bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        this.objLock.AcquireKey();
      try {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        // Returns the channel's answer for the setting, as a read or write result.
        return await localObj.ConfigAsync(configurationString);
      } catch (TlsHandshake.MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "MCast");
      } finally {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        this.objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    ///   This method leaves the current multicast group.
    /// </summary>
    public Task Deactivate() { return Deactivate(CancellationToken.None); }
    /// <summary>
    /// Same locking and token handling as Activate, around the channel's DeactivateAsync.
    /// </summary>
    public async Task Deactivate(CancellationToken cancellationToken) {
      if(disposed)
        throw new ObjectDisposedException("MCast");

      TlsHandshake.MulticastChannel localObj = obj;
      if(localObj == null)
        throw new ObjectDisposedException("MCast");

      RTKCheck();

      bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        this.objLock.AcquireKey();
      try {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        await localObj.DeactivateAsync();
      } catch (TlsHandshake.MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "MCast");
      } finally {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        this.objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    ///   This method processes events.
    /// </summary>
    public Task DoEvents() { return DoEvents(CancellationToken.None); }
    /// <summary>
    /// Runs the channel's DoEventsAsync under the lock. Events raised during it reach the Fire
    /// methods, whose handlers run through the same reentrant lock.
    /// </summary>
    public async Task DoEvents(CancellationToken cancellationToken) {
      if(disposed)
        throw new ObjectDisposedException("MCast");

      TlsHandshake.MulticastChannel localObj = obj;
      if(localObj == null)
        throw new ObjectDisposedException("MCast");

      RTKCheck();

      bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        this.objLock.AcquireKey();
      try {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        await localObj.DoEventsAsync();
      } catch (TlsHandshake.MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "MCast");
      } finally {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        this.objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    ///   This method temporarily stops the component from receiving new data.
    /// </summary>
    public Task PauseData() { return PauseData(CancellationToken.None); }
    /// <summary>
    /// Calls the channel's StopReceivingAsync. AcceptData reflects the resulting receive state.
    /// </summary>
    public async Task PauseData(CancellationToken cancellationToken) {
      if(disposed)
        throw new ObjectDisposedException("MCast");

      TlsHandshake.MulticastChannel localObj = obj;
      if(localObj == null)
        throw new ObjectDisposedException("MCast");

      RTKCheck();

      bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        this.objLock.AcquireKey();
      try {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        await localObj.StopReceivingAsync();
      } catch (TlsHandshake.MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "MCast");
      } finally {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        this.objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    ///   This method resumes receiving and processing incoming data.
    /// </summary>
    public Task ProcessData() { return ProcessData(CancellationToken.None); }
    /// <summary>
    /// Calls StartReceivingAsync, the counterpart of PauseData.
    /// </summary>
    public async Task ProcessData(CancellationToken cancellationToken) {
      if(disposed)
        throw new ObjectDisposedException("MCast");

      TlsHandshake.MulticastChannel localObj = obj;
      if(localObj == null)
        throw new ObjectDisposedException("MCast");

      RTKCheck();

      bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        this.objLock.AcquireKey();
      try {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        await localObj.StartReceivingAsync();
      } catch (TlsHandshake.MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "MCast");
      } finally {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        this.objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    ///   This method resets the component to its initial state.
    /// </summary>
    public Task Reset() { return Reset(CancellationToken.None); }
    /// <summary>
    /// Calls the channel's PrepareAsync under the lock.
    /// </summary>
    public async Task Reset(CancellationToken cancellationToken) {
      if(disposed)
        throw new ObjectDisposedException("MCast");

      TlsHandshake.MulticastChannel localObj = obj;
      if(localObj == null)
        throw new ObjectDisposedException("MCast");

      RTKCheck();

      bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        this.objLock.AcquireKey();
      try {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        await localObj.PrepareAsync();
      } catch (TlsHandshake.MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "MCast");
      } finally {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        this.objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    ///   Resolves the hostname in the RemoteHost property to an IP address.
    /// </summary>
    public Task ResolveRemoteHost() { return ResolveRemoteHost(CancellationToken.None); }
    /// <summary>
    /// Calls ReapplyRemoteHostAsync, which applies the current RemoteHost value again.
    /// </summary>
    public async Task ResolveRemoteHost(CancellationToken cancellationToken) {
      if(disposed)
        throw new ObjectDisposedException("MCast");

      TlsHandshake.MulticastChannel localObj = obj;
      if(localObj == null)
        throw new ObjectDisposedException("MCast");

      RTKCheck();

      bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        this.objLock.AcquireKey();
      try {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        await localObj.ReapplyRemoteHostAsync();
      } catch (TlsHandshake.MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "MCast");
      } finally {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        this.objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    ///   This method sends the specified data.
    /// </summary>
    public Task Send(byte[] text) { return Send(text, CancellationToken.None); }
    /// <summary>
    /// Passes the bytes unchanged to the channel's SendAsync.
    /// </summary>
    public async Task Send(byte[] text, CancellationToken cancellationToken) {
      if(disposed)
        throw new ObjectDisposedException("MCast");

      TlsHandshake.MulticastChannel localObj = obj;
      if(localObj == null)
        throw new ObjectDisposedException("MCast");

      RTKCheck();

      bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        this.objLock.AcquireKey();
      try {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        await localObj.SendAsync(text);
      } catch (TlsHandshake.MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "MCast");
      } finally {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        this.objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    ///   This method sends binary data to the remote host.
    /// </summary>
    public Task SendBytes(byte[] data) { return SendBytes(data, CancellationToken.None); }
    /// <summary>
    /// Uses SendAllAsync for the whole array. The three-argument overload sends only part of it.
    /// </summary>
    public async Task SendBytes(byte[] data, CancellationToken cancellationToken) {
      if(disposed)
        throw new ObjectDisposedException("MCast");

      TlsHandshake.MulticastChannel localObj = obj;
      if(localObj == null)
        throw new ObjectDisposedException("MCast");

      RTKCheck();

      bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        this.objLock.AcquireKey();
      try {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        await localObj.SendAllAsync(data);
      } catch (TlsHandshake.MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "MCast");
      } finally {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        this.objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    ///   This method sends a range of binary data to the remote host.
    /// </summary>
    public Task SendBytes(byte[] data, int offset, int lenData) { return SendBytes(data, offset, lenData, CancellationToken.None); }
    /// <summary>
    /// offset and lenData go to SendRangeAsync unchanged. This method does no range checks.
    /// </summary>
    public async Task SendBytes(byte[] data, int offset, int lenData, CancellationToken cancellationToken) {
      if(disposed)
        throw new ObjectDisposedException("MCast");

      TlsHandshake.MulticastChannel localObj = obj;
      if(localObj == null)
        throw new ObjectDisposedException("MCast");

      RTKCheck();

      bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        this.objLock.AcquireKey();
      try {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        await localObj.SendRangeAsync(data, offset, lenData);
      } catch (TlsHandshake.MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "MCast");
      } finally {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        this.objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
    ///   This method sends text to the remote host.
    /// </summary>
    public Task SendText(string text) { return SendText(text, CancellationToken.None); }
    /// <summary>
    /// Text is passed as a string. The channel does any conversion to bytes.
    /// </summary>
    public async Task SendText(string text, CancellationToken cancellationToken) {
      if(disposed)
        throw new ObjectDisposedException("MCast");

      TlsHandshake.MulticastChannel localObj = obj;
      if(localObj == null)
        throw new ObjectDisposedException("MCast");

      RTKCheck();

      bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        this.objLock.AcquireKey();
      try {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        await localObj.SendTextAsync(text);
      } catch (TlsHandshake.MailException ex) {
        CheckCancelException(ex);
        throw new IPWorksException(ex, "MCast");
      } finally {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        this.objLock.ReleaseCurrentKey(entered);
      }
    }

    #endregion


  #endregion

  }
}
