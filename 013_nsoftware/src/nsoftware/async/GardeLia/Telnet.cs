using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using FtpClient;





namespace nsoftware.@async.GardeLia {
  /// <summary>
  ///   The Telnet component is used to connect to any Telnet server.
  /// </summary>
  /// <remarks>
  ///   <para><b>Telnet Task-based Async Model</b></para>
  ///   <para>The Telnet component and its methods can only be used within async tasks. Applications using the async model should enclose all calls of the component within an async task. Every Telnet component must have its Config, Connect, ConnectTo, Disconnect, DoEvents, PauseData, ProcessData, Reset, Send, SendBytes, SendCommand, SendDontOption, SendDoOption, SendDoSubOption, SendText, SendUrgentBytes, SendUrgentText, SendWillOption, or SendWontOption method called in a new async task - none of these methods may be called within the same async task. Additionally, these methods can not be called in the DataIn, SSLServerAuthentication, or SSLStatus events for either the Telnet component or the client object being used - doing so will cause a deadlock. Instead, it is recommended that these operations be performed in a separate async task. To facilitate this, the component can be passed to the async task that needs it in a parameter.</para>
  ///   
  ///   <para><b>Making a Telnet Connection</b></para>
  ///   <para>After you have set the RemoteHost and RemotePort you can connect to a Telnet Server using Connect.</para>
  ///   
  ///   <para>ConnectTo takes a host name as an argument. According to the Transparent property you will receive all transmissions from the remote host in the DataIn event or the Do, Dont, SubOption, Command, Will, and Wont events.</para>
  ///   
  ///   <para><b>Sending Data</b></para>
  ///   <para>Before you can send data with SendText or SendBytes you must connect to a remote host.</para>
  ///   
  ///   <para>SendText and SendBytes send data to the connected host. SendCommand allows you to send a NVT command to the remote host. SendWillOption sends a WILL command to the server. SendDoOption sends a DO command to the server. SendWontOption sends a WONT command to the server. SendDontOption sends a DONT command to the server.</para>
  ///   
  ///   <para><b>Receiving Data</b></para>
  ///   <para>Before you can receive any data you must connect to a remote host.</para>
  ///   
  ///   <para>If you are not using Transparent Telnet, after connecting all data you receive will be in the form of the Do, Dont, SubOption, Command, Will and Wont events.</para>
  ///   
  ///   <para>If Transparent is true, you will receive all data in the DataIn event and can pass it to ProcessData, which fires the Do, Dont, SubOption, Command, Will and Wont events. In addition, you will be able to send data to the server using SendUrgentText or SendUrgentBytes, and check the BytesSent property to confirm the amount of data sent.</para>
  ///   
  ///   <para><b>About Telnet</b></para>
  ///   <para>Telnet is an application protocol that enables a personal computer to connect to a host computer. When a Telnet connection is made to a host computer, a simple protocol is used for telnet clients and servers which transfers ASCII or binary data and allows a client and server to negotiate option over and above the data that is being transferred. Various options are defined in several RFCs. The Telnet protocol is defined in RFC 854.</para>
  /// </remarks>
  [DefaultEvent("OnWont")]
  [LicenseProvider(typeof(TelnetExtraValues))]
  public class Telnet : Component, ITelnetEvents, ISslEvents {
    
    
    /// <summary>
    /// Session doing all protocol and socket work. This class wraps it with licensing, per-method
    /// serialization and event marshalling.
    /// </summary>
    private TelnetSession obj;
    private Object syncObj = new Object();
    private String rtk;
    private bool disposed = false;

    /// <summary>
    /// One single-count semaphore per async method. Each allows at most one call of that method in
    /// flight. All are disposed together in Dispose.
    /// </summary>
    private SemaphoreSlim ConfigGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim ConnectGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim ConnectToGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim DisconnectGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim DoEventsGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim PauseDataGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim ProcessDataGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim ResetGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim SendGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim SendBytesGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim SendCommandGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim SendDontOptionGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim SendDoOptionGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim SendDoSubOptionGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim SendTextGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim SendUrgentBytesGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim SendUrgentTextGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim SendWillOptionGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim SendWontOptionGuard = new SemaphoreSlim(1,1);
    /// <summary>
    /// Private key used to lock the LicenseManager context during the runtime-validation branch of
    /// the constructor.
    /// </summary>
    private static readonly object licenseManagerLock = new object();

    
    private License lob;
    private bool rtk_pass = false;
    private static object httpCtx = null;
    /// <summary>
    /// Any failure while resolving the context yields null, which sends the constructor down the
    /// plain LicenseManager.Validate path.
    /// </summary>
    private static object GetHttpContext() {
      try { return httpCtx ?? GetHttpContextBase(); } catch { return null; }
    }
    /// <summary>
    /// Always returns null here, so GetHttpContext is non-null only when httpCtx has been assigned.
    /// </summary>
    private static object GetHttpContextBase() {
      return null;
    }

    /// <summary>
    /// Walks the InnerException chain and rethrows the first TaskCanceledException it finds.
    /// Callers therefore see a cancellation as itself, not wrapped in the component's exception
    /// type. When none is found it returns normally and the caller does its own wrapping.
    /// </summary>
    private void CheckCancelException(Exception e){
      while (e != null){
        if (e is TaskCanceledException){
          // Rethrows the inner exception object itself, not the outer EngineException. This is
          // what lets callers catch TaskCanceledException (or OperationCanceledException)
          // directly.
          throw e;
        }
        e = e.InnerException;
      }
    }

    /// <summary>Creates an instance of the component.</summary>
    public Telnet() : this(null, null) {
    }

    /// <summary>Creates an instance of the component with a runtime license key.</summary>
    public Telnet(String rtk) : this(null, rtk) {
    }

    public Telnet(IContainer container) : this(container, null) {
    }

    public Telnet(IContainer container, String rtk) {
      // Registration with the container happens first, so the container disposes this component
      // even if a later step fails.
      if (container != null) container.Add(this);
      
      // Engine errors while setting defaults are swallowed, so construction continues to the
      // licence check. A property whose setter failed keeps the session's own default.
      try {
        // Replaces the field initializer's object before the session is created, so the session
        // and InvokeEvent share this instance.
        syncObj = new Object();
        // The session gets this component as its event sink and shares syncObj. That same object
        // is the lock InvokeEvent waits on.
        obj = new TelnetSession(this, syncObj);
        obj.SetProductName("GardeLia");
        ((ILicenseGate)obj).SetBuildNumber("8648");
        obj.SetKeepAlive(false);
        obj.SetLinger(true);
        obj.SetLocalPort(0);
        obj.SetRemoteHost("");
        obj.SetSSLProvider(0);
        obj.SetSSLStartMode(0);
        obj.SetTimeout(0);
        // The session's paused flag backs the Transparent property, so this starts the component
        // with Transparent set to false.
        obj.SetPaused(false); 
      } catch (EngineException) {}

        // License resolution order: a runtime licence already valid for the process wins, then an
        // explicit key, then the standard LicenseManager path. Only the explicit-key branch can
        // throw from RTKCheck at this point.
        if (ILicenseGate.IsRuntimeValid()) {
          rtk_pass = true;
        } else if (rtk != null) {
          this.rtk = rtk;
          RTKCheck();
        } else {
          // When a host context object is present at runtime, validation runs under a temporary
          // RuntimeLicenseContext2. Any failure in this branch is swallowed, and lob stays null.
          if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
            // Locking on the LicenseManager type serializes the swap of the process-wide
            // CurrentContext. This keeps two components constructed at the same time from seeing
            // each other's context.
            lock (typeof(LicenseManager)) {
              LicenseContext oldLicenseContext = LicenseManager.CurrentContext;
              try {
                LicenseManager.CurrentContext = new RuntimeLicenseContext2();
                // CurrentContext can only be changed while the context is unlocked. Locking it
                // with a private key during Validate stops other code from replacing it mid-check,
                // and finally restores the previous context.
                LicenseManager.LockContext(licenseManagerLock);
                LicenseManager.Validate(typeof(Telnet), this);
              } catch (Exception) {
              } finally {
                // Must unlock before restoring oldLicenseContext, because assigning CurrentContext
                // while locked throws.
                LicenseManager.UnlockContext(licenseManagerLock);
                LicenseManager.CurrentContext = oldLicenseContext;
              }
            }
          } else {
            // Outside that branch, a validation failure propagates and the constructor fails. The
            // returned License is kept so Dispose can release it.
            lob = LicenseManager.Validate(typeof(Telnet), this);
          }
        }
    }

    ///<summary>Information about the component. Click to visit the product web page.</summary>
    [Editor("nsoftware.async.GardeLia.AboutTelnetTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"), ParenthesizePropertyName(true)]
    [DefaultValue("GardeLia 2022 - www.componentvendor.example"), Description("Information about the component. Click to visit the product web page.")]
    public string About {
      // Returns a fixed string. The setter exists only so designers treat the property as
      // editable, and it discards any value.
      get { return "GardeLia 2022 [Build 8648]"; }
      set {}
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("Telnet")]
    [DefaultValue("")]
    [Description("Runtime license key (derived automatically from the development license).")]
    public string RuntimeLicense {
      // Returns a key that has been set if there is one. Otherwise it derives one once from the
      // development licence and caches it in rtk. A failed derivation returns an empty string and
      // leaves rtk null, so the next read tries again.
      get {
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          int licStatus = 0;
          rtk = LicenseHelper.GetRuntimeKey(19, typeof(Telnet), ref licStatus);
        } catch (Exception) { }
        return rtk ?? "";
      }
      // Null or empty values are ignored, so an existing key cannot be cleared with "". The single
      // value "-" is the only way to reset rtk to null.
      set {
        if (value != null && value.Length > 0) rtk = value;
        if (value == "-") rtk = null;
      }
    }

    /// <summary>
    /// Validates the stored key only until one check passes. After that, rtk_pass short-circuits
    /// every later call, including after RuntimeLicense changes. A failed validation throws and
    /// leaves rtk_pass false, so every public method keeps rejecting.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass) {
        LicenseHelper.ValidateRuntimeKey(19, typeof(Telnet), rtk);
        rtk_pass = true;
      }
    }

    /// <summary>
    /// Releases the licence and the session. lob is nulled so a repeated Dispose does not dispose
    /// it twice. The session is not nulled, so it may receive Dispose more than once.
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
    /// The session is disposed before the guards, and base.Dispose runs even if that throws. Once
    /// disposed is set, every public method skips its guard, so calls after disposal are not
    /// serialized.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
        if (!disposed) {
          // Set before the guards are disposed, so concurrent methods start skipping
          // WaitAsync/Release instead of touching disposed semaphores. A method already inside its
          // guard may still call Release after this point.
          disposed = true;
          ConfigGuard.Dispose();
          ConnectGuard.Dispose();
          ConnectToGuard.Dispose();
          DisconnectGuard.Dispose();
          DoEventsGuard.Dispose();
          PauseDataGuard.Dispose();
          ProcessDataGuard.Dispose();
          ResetGuard.Dispose();
          SendGuard.Dispose();
          SendBytesGuard.Dispose();
          SendCommandGuard.Dispose();
          SendDontOptionGuard.Dispose();
          SendDoOptionGuard.Dispose();
          SendDoSubOptionGuard.Dispose();
          SendTextGuard.Dispose();
          SendUrgentBytesGuard.Dispose();
          SendUrgentTextGuard.Dispose();
          SendWillOptionGuard.Dispose();
          SendWontOptionGuard.Dispose();
        }
      }
      finally {
        base.Dispose(disposing);
      }
    }

    #region Events

    /// <summary>Fired when a Telnet command comes from the Telnet server.</summary>
    [Description("Fired when a Telnet command comes from the Telnet server.")]
    public event EventHandler<TelnetCommandEventArgs> OnCommand;
    /// <include file='source.xml' path='docs/doc[@name="TelnetCommandEventArgs"]/*' />
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCommand(int commandCode) {
      // Reading the event field twice is not atomic. A handler removed on another thread between
      // the check and the call can leave a null delegate, which throws into the catch below.
      if (OnCommand != null) {
        TelnetCommandEventArgs e = new TelnetCommandEventArgs();
        // Each args object takes the session's current charset. This is presumably how the args
        // convert their byte fields into strings.
        e.Charset = obj.GetCharset();

        e._CommandCode = (int)commandCode;

        try {
          // Handlers are marshalled only when a context is set and the current thread is not
          // already on it. Posting to the context from its own thread and then waiting would
          // deadlock, so in that case the handler is called directly.
          if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
            InvokeEvent(OnCommand, e);
          } else {
            OnCommand(this, e);
          }
        } catch (Exception err) {
          // Handler exceptions never reach the session's caller directly. They are wrapped with
          // code -1, reported through OnError, then passed to the session as an external
          // exception.
          EngineException ex = new EngineException(err, -1,
            "An unhandled error occurred in the Command event handler: " + err.Message);
          ReportEventError(ex);
          obj.FireExternalException(ex);
        }
      }
    }
    /// <summary>This event is fired immediately after a connection completes (or fails).</summary>
    [Description("This event is fired immediately after a connection completes (or fails).")]
    public event EventHandler<TelnetConnectedEventArgs> OnConnected;
    /// <include file='source.xml' path='docs/doc[@name="TelnetConnectedEventArgs"]/*' />
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnected(int statusCode, String description) {
      if (OnConnected != null) {
        TelnetConnectedEventArgs e = new TelnetConnectedEventArgs();
        e.Charset = obj.GetCharset();

        e._StatusCode = (int)statusCode;
        e._Description = (String)description;

        try {
          if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
            InvokeEvent(OnConnected, e);
          } else {
            OnConnected(this, e);
          }
        } catch (Exception err) {
          EngineException ex = new EngineException(err, -1,
            "An unhandled error occurred in the Connected event handler: " + err.Message);
          ReportEventError(ex);
          obj.FireExternalException(ex);
        }
      }
    }
    /// <summary>This event is fired to indicate changes in the connection state.</summary>
    [Description("This event is fired to indicate changes in the connection state.")]
    public event EventHandler<TelnetConnectionStatusEventArgs> OnConnectionStatus;
    /// <include file='source.xml' path='docs/doc[@name="TelnetConnectionStatusEventArgs"]/*' />
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnectionStatus(String connectionEvent, int statusCode, String description) {
      if (OnConnectionStatus != null) {
        TelnetConnectionStatusEventArgs e = new TelnetConnectionStatusEventArgs();
        e.Charset = obj.GetCharset();

        e._ConnectionEvent = (String)connectionEvent;
        e._StatusCode = (int)statusCode;
        e._Description = (String)description;

        try {
          if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
            InvokeEvent(OnConnectionStatus, e);
          } else {
            OnConnectionStatus(this, e);
          }
        } catch (Exception err) {
          EngineException ex = new EngineException(err, -1,
            "An unhandled error occurred in the ConnectionStatus event handler: " + err.Message);
          ReportEventError(ex);
          obj.FireExternalException(ex);
        }
      }
    }
    /// <summary>Fired when data is received from the remote host.</summary>
    [Description("Fired when data is received from the remote host.")]
    public event EventHandler<TelnetDataInEventArgs> OnDataIn;
    /// <include file='source.xml' path='docs/doc[@name="TelnetDataInEventArgs"]/*' />
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDataIn(byte[] text) {
      if (OnDataIn != null) {
        TelnetDataInEventArgs e = new TelnetDataInEventArgs();
        e.Charset = obj.GetCharset();

        // The array is handed to the handler by reference. Changes made by the handler are visible
        // to the session if it reuses the buffer.
        e._TextB = (byte[])text;

        try {
          if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
            InvokeEvent(OnDataIn, e);
          } else {
            OnDataIn(this, e);
          }
        } catch (Exception err) {
          EngineException ex = new EngineException(err, -1,
            "An unhandled error occurred in the DataIn event handler: " + err.Message);
          ReportEventError(ex);
          obj.FireExternalException(ex);
        }
      }
    }
    /// <summary>This event is fired when a connection is closed.</summary>
    [Description("This event is fired when a connection is closed.")]
    public event EventHandler<TelnetDisconnectedEventArgs> OnDisconnected;
    /// <include file='source.xml' path='docs/doc[@name="TelnetDisconnectedEventArgs"]/*' />
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnected(int statusCode, String description) {
      if (OnDisconnected != null) {
        TelnetDisconnectedEventArgs e = new TelnetDisconnectedEventArgs();
        e.Charset = obj.GetCharset();

        e._StatusCode = (int)statusCode;
        e._Description = (String)description;

        try {
          if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
            InvokeEvent(OnDisconnected, e);
          } else {
            OnDisconnected(this, e);
          }
        } catch (Exception err) {
          EngineException ex = new EngineException(err, -1,
            "An unhandled error occurred in the Disconnected event handler: " + err.Message);
          ReportEventError(ex);
          obj.FireExternalException(ex);
        }
      }
    }
    /// <summary>Fired when a Telnet DO OPTION command comes from the Telnet server.</summary>
    [Description("Fired when a Telnet DO OPTION command comes from the Telnet server.")]
    public event EventHandler<TelnetDoEventArgs> OnDo;
    /// <include file='source.xml' path='docs/doc[@name="TelnetDoEventArgs"]/*' />
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDo(int optionCode) {
      if (OnDo != null) {
        TelnetDoEventArgs e = new TelnetDoEventArgs();
        e.Charset = obj.GetCharset();

        e._OptionCode = (int)optionCode;

        try {
          if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
            InvokeEvent(OnDo, e);
          } else {
            OnDo(this, e);
          }
        } catch (Exception err) {
          EngineException ex = new EngineException(err, -1,
            "An unhandled error occurred in the Do event handler: " + err.Message);
          ReportEventError(ex);
          obj.FireExternalException(ex);
        }
      }
    }
    /// <summary>Fired when a Telnet DONT OPTION command comes from the Telnet server.</summary>
    [Description("Fired when a Telnet DONT OPTION command comes from the Telnet server.")]
    public event EventHandler<TelnetDontEventArgs> OnDont;
    /// <include file='source.xml' path='docs/doc[@name="TelnetDontEventArgs"]/*' />
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDont(int optionCode) {
      if (OnDont != null) {
        TelnetDontEventArgs e = new TelnetDontEventArgs();
        e.Charset = obj.GetCharset();

        e._OptionCode = (int)optionCode;

        try {
          if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
            InvokeEvent(OnDont, e);
          } else {
            OnDont(this, e);
          }
        } catch (Exception err) {
          EngineException ex = new EngineException(err, -1,
            "An unhandled error occurred in the Dont event handler: " + err.Message);
          ReportEventError(ex);
          obj.FireExternalException(ex);
        }
      }
    }
    /// <summary>Information about errors during data delivery.</summary>
    [Description("Information about errors during data delivery.")]
    public event EventHandler<TelnetErrorEventArgs> OnError;
    /// <include file='source.xml' path='docs/doc[@name="TelnetErrorEventArgs"]/*' />
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, String description) {
      if (OnError != null) {
        TelnetErrorEventArgs e = new TelnetErrorEventArgs();
        e.Charset = obj.GetCharset();

        e._ErrorCode = (int)errorCode;
        e._Description = (String)description;

        try {
          if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
            InvokeEvent(OnError, e);
          } else {
            OnError(this, e);
          }
        } catch (Exception err) {
          // Unlike the other Fire methods, this one does not call ReportEventError. Doing so would
          // send the failure back into the same OnError handler that just threw.
          EngineException ex = new EngineException(err, -1,
            "An unhandled error occurred in the Error event handler: " + err.Message);
          obj.FireExternalException(ex);
        }
      }
    }
    /// <summary>Fired when the component is ready to send data.</summary>
    [Description("Fired when the component is ready to send data.")]
    public event EventHandler<TelnetReadyToSendEventArgs> OnReadyToSend;
    /// <include file='source.xml' path='docs/doc[@name="TelnetReadyToSendEventArgs"]/*' />
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireReadyToSend() {
      if (OnReadyToSend != null) {
        TelnetReadyToSendEventArgs e = new TelnetReadyToSendEventArgs();
        e.Charset = obj.GetCharset();

        try {
          if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
            InvokeEvent(OnReadyToSend, e);
          } else {
            OnReadyToSend(this, e);
          }
        } catch (Exception err) {
          EngineException ex = new EngineException(err, -1,
            "An unhandled error occurred in the ReadyToSend event handler: " + err.Message);
          ReportEventError(ex);
          obj.FireExternalException(ex);
        }
      }
    }
    /// <summary>Fired after the server presents its certificate to the client.</summary>
    [Description("Fired after the server presents its certificate to the client.")]
    public event EventHandler<TelnetSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;
    /// <include file='source.xml' path='docs/doc[@name="TelnetSSLServerAuthenticationEventArgs"]/*' />
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLServerAuthentication(byte[] certEncoded, String certSubject, String certIssuer, String status, bool[] accept) {
      if (OnSSLServerAuthentication != null) {
        TelnetSSLServerAuthenticationEventArgs e = new TelnetSSLServerAuthenticationEventArgs();
        e.Charset = obj.GetCharset();

        e._CertEncodedB = (byte[])certEncoded;
        e._CertSubject = (String)certSubject;
        e._CertIssuer = (String)certIssuer;
        e._Status = (String)status;
        // Only element 0 is read, so the caller must pass an array with at least one element. An
        // empty array throws here, before any handler runs.
        e._Accept = accept[0];

        try {
          if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
            InvokeEvent(OnSSLServerAuthentication, e);
          } else {
            OnSSLServerAuthentication(this, e);
          }
        } catch (Exception err) {
          EngineException ex = new EngineException(err, -1,
            "An unhandled error occurred in the SSLServerAuthentication event handler: " + err.Message);
          ReportEventError(ex);
          obj.FireExternalException(ex);
        }
        // Copies the handler's decision back into the caller's one-element array, which is how the
        // accept flag leaves this method. It also runs after a handler exception, so in that case
        // the flag keeps the value it had before the throw.
        accept[0] = e._Accept;
      }
    }
    /// <summary>Shows the progress of the secure connection.</summary>
    [Description("Shows the progress of the secure connection.")]
    public event EventHandler<TelnetSSLStatusEventArgs> OnSSLStatus;
    /// <include file='source.xml' path='docs/doc[@name="TelnetSSLStatusEventArgs"]/*' />
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLStatus(String message) {
      if (OnSSLStatus != null) {
        TelnetSSLStatusEventArgs e = new TelnetSSLStatusEventArgs();
        e.Charset = obj.GetCharset();

        e._Message = (String)message;

        try {
          if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
            InvokeEvent(OnSSLStatus, e);
          } else {
            OnSSLStatus(this, e);
          }
        } catch (Exception err) {
          EngineException ex = new EngineException(err, -1,
            "An unhandled error occurred in the SSLStatus event handler: " + err.Message);
          ReportEventError(ex);
          obj.FireExternalException(ex);
        }
      }
    }
    /// <summary>Fired when a Telnet SubOption command comes from the Telnet server.</summary>
    [Description("Fired when a Telnet SubOption command comes from the Telnet server.")]
    public event EventHandler<TelnetSubOptionEventArgs> OnSubOption;
    /// <include file='source.xml' path='docs/doc[@name="TelnetSubOptionEventArgs"]/*' />
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSubOption(byte[] subOption) {
      if (OnSubOption != null) {
        TelnetSubOptionEventArgs e = new TelnetSubOptionEventArgs();
        e.Charset = obj.GetCharset();

        e._SubOptionB = (byte[])subOption;

        try {
          if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
            InvokeEvent(OnSubOption, e);
          } else {
            OnSubOption(this, e);
          }
        } catch (Exception err) {
          EngineException ex = new EngineException(err, -1,
            "An unhandled error occurred in the SubOption event handler: " + err.Message);
          ReportEventError(ex);
          obj.FireExternalException(ex);
        }
      }
    }
    /// <summary>Fired when a Telnet WILL OPTION command comes from the Telnet server.</summary>
    [Description("Fired when a Telnet WILL OPTION command comes from the Telnet server.")]
    public event EventHandler<TelnetWillEventArgs> OnWill;
    /// <include file='source.xml' path='docs/doc[@name="TelnetWillEventArgs"]/*' />
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireWill(int optionCode) {
      if (OnWill != null) {
        TelnetWillEventArgs e = new TelnetWillEventArgs();
        e.Charset = obj.GetCharset();

        e._OptionCode = (int)optionCode;

        try {
          if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
            InvokeEvent(OnWill, e);
          } else {
            OnWill(this, e);
          }
        } catch (Exception err) {
          EngineException ex = new EngineException(err, -1,
            "An unhandled error occurred in the Will event handler: " + err.Message);
          ReportEventError(ex);
          obj.FireExternalException(ex);
        }
      }
    }
    /// <summary>Fired when a Telnet WONT OPTION command comes from the Telnet server.</summary>
    [Description("Fired when a Telnet WONT OPTION command comes from the Telnet server.")]
    public event EventHandler<TelnetWontEventArgs> OnWont;
    /// <include file='source.xml' path='docs/doc[@name="TelnetWontEventArgs"]/*' />
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireWont(int optionCode) {
      if (OnWont != null) {
        TelnetWontEventArgs e = new TelnetWontEventArgs();
        e.Charset = obj.GetCharset();

        e._OptionCode = (int)optionCode;

        try {
          if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
            InvokeEvent(OnWont, e);
          } else {
            OnWont(this, e);
          }
        } catch (Exception err) {
          EngineException ex = new EngineException(err, -1,
            "An unhandled error occurred in the Wont event handler: " + err.Message);
          ReportEventError(ex);
          obj.FireExternalException(ex);
        }
      }
    }
    #endregion

    #region Event Helpers

    /// <summary>
    /// Raises OnError directly on the current thread, without going through InvokeThrough, for an
    /// exception thrown by another event's handler. An exception thrown by the OnError handler
    /// itself propagates out of the Fire method's catch block.
    /// </summary>
    private void ReportEventError(EngineException ce) {
      if (OnError != null) {
        TelnetErrorEventArgs e = new TelnetErrorEventArgs();
        e._ErrorCode = ce.GetCode();
        e._Description = ce.GetMessage();
        OnError(this, e);
      }
    }

    /// <summary>
    /// Null by default. In that case every event handler runs on whichever thread raises it.
    /// </summary>
    SynchronizationContext invoker;
    /// <summary>
    /// If set to a valid Control, all event calls are synchronized through it.
    /// </summary>
    [DefaultValue(null), Description("If set to a valid Control, all event calls are synchronized through it."), Browsable(true)]
    public SynchronizationContext InvokeThrough {
      get {
        return invoker;
      }
      set {
        invoker = value;
      }
    }

    /// <summary>
    /// Runs a handler on the InvokeThrough context and blocks the raising thread until it finishes,
    /// so the handler's changes to the event args are visible when this returns. Post only queues
    /// the delegate, which is why a separate completion flag is needed.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, Object onEventArgs) {
      // Holding syncObj means only one marshalled event can be waiting at a time. A second event
      // raised on another thread blocks until the first handler has run.
      lock(syncObj) {
      bool finished = false;

      System.Exception handlerError = null;
      invoker.Post(delegate(object obj) {
        try {
          onEventDelegate.DynamicInvoke(new Object[]{this, onEventArgs});
          
        } catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
          // Set in finally so the waiting loop also ends when the handler throws. That exception
          // is kept and rethrown to the caller of InvokeEvent.
          finished = true;
        }
      }, null);
      
      // Polls every 10 ms under syncObj until the posted handler sets the flag. If the context can
      // only run work on a thread that is itself waiting for this component, the handler never
      // runs and this loop never exits.
      while (!finished) { 
        ThreadWaiter.Wait(syncObj, 10); 
      }
      if (handlerError != null) throw handlerError;

      }
    }

    #endregion


    
    /// <summary>
    /// Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      set {
        // Replaces the object the session synchronizes on. syncObj, which InvokeEvent locks, stays
        // the same.
        obj.SetSyncObject(value);
      }
      get {
        return obj.GetSyncObject();
      }
    }


    #region Properties

    /// <summary>This property enables or disables data reception (the DataIn event).</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(true)]
    [Category("Telnet")]
    [Description("This property enables or disables data reception (the DataIn event).")]
    public bool AcceptData {
      get {
        try {
          return obj.GetAcceptData();
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
    }

    /// <summary>The number of bytes actually sent after an assignment to DataToSend .</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(0)]
    [ReadOnly(true)]
    [Category("Telnet")]
    [Description("The number of bytes actually sent after an assignment to DataToSend .")]
    public int BytesSent {
      get {
        try {
          return obj.GetBytesSent();
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
    }

    /// <summary>Triggers a connection or disconnection.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(false)]
    [Category("Telnet")]
    [Description("Triggers a connection or disconnection.")]
    public bool Connected {
      get {
        try {
          return obj.GetConnected();
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
    }

    /// <summary>A set of properties related to firewall access.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("Telnet")]
    [Description("A set of properties related to firewall access.")]
    public Firewall Firewall {
      get {
        try {
          // A null handle maps to a null Firewall. Each read wraps a new object, so two reads
          // never return the same reference.
          FirewallSettings2 retObj = obj.GetFirewall();
          return retObj != null ? new Firewall(retObj) : null;
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
      set {
        try {
          // Null clears the session setting. Otherwise the wrapper's handle is passed in, so later
          // changes to that wrapper may or may not affect the session.
          obj.SetFirewall(value != null ? value.Unwrap() : null);
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
    }

    /// <summary>
    /// Design-time serializer hook, found by name. It persists Firewall only when the session
    /// returns one.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeFirewall() {
      return this.Firewall != null;
    }
    /// <summary>When True, KEEPALIVE packets are enabled (for long connections).</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(false)]
    [Category("Telnet")]
    [Description("When True, KEEPALIVE packets are enabled (for long connections).")]
    public bool KeepAlive {
      get {
        try {
          return obj.GetKeepAlive();
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
      set {
        try {
          obj.SetKeepAlive(value);
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
    }

    /// <summary>When set to True, this property ensures that connections are terminated gracefully.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(true)]
    [Category("Telnet")]
    [Description("When set to True, this property ensures that connections are terminated gracefully.")]
    public bool Linger {
      get {
        try {
          return obj.GetLinger();
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
      set {
        try {
          obj.SetLinger(value);
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
    }

    /// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [Category("Telnet")]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    public string LocalHost {
      get {
        try {
          return obj.GetLocalHost();
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
      set {
        try {
          obj.SetLocalHost(value);
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
    }

    /// <summary>The TCP port in the local host where TCPClient binds.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(0)]
    [Category("Telnet")]
    [Description("The TCP port in the local host where TCPClient binds.")]
    public int LocalPort {
      get {
        try {
          return obj.GetLocalPort();
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
      set {
        try {
          obj.SetLocalPort(value);
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
    }

    /// <summary>This property includes the address of the remote host. Domain names are resolved to IP addresses.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    [Category("Telnet")]
    [Description("This property includes the address of the remote host. Domain names are resolved to IP addresses.")]
    public string RemoteHost {
      get {
        try {
          return obj.GetRemoteHost();
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
      set {
        try {
          obj.SetRemoteHost(value);
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
    }

    /// <summary>The secure Telnet port in the remote host (default is 23).</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(23)]
    [Category("Telnet")]
    [Description("The secure Telnet port in the remote host (default is 23).")]
    public int RemotePort {
      get {
        try {
          return obj.GetRemotePort();
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
      set {
        try {
          obj.SetRemotePort(value);
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
    }

    /// <summary>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [Category("Telnet")]
    [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
    public Certificate SSLAcceptServerCert {
      get {
        try {
          // Returns a new wrapper on each read, or null when no certificate is set.
          CertificateHandle2 retObj = obj.GetSSLAcceptServerCert();
          return retObj != null ? new Certificate(retObj) : null;
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
      set {
        try {
          obj.SetSSLAcceptServerCert(value != null ? value.Unwrap() : null);
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLAcceptServerCert() {
      return SSLAcceptServerCert != null;
    }
    /// <summary>The certificate to be used during SSL negotiation.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [Category("Telnet")]
    [Description("The certificate to be used during SSL negotiation.")]
    public Certificate SSLCert {
      get {
        try {
          CertificateHandle2 retObj = obj.GetSSLCert();
          return retObj != null ? new Certificate(retObj) : null;
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
      set {
        try {
          obj.SetSSLCert(value != null ? value.Unwrap() : null);
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLCert() {
      return SSLCert != null;
    }
    /// <summary>This specifies the SSL/TLS implementation to use.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(TelnetSSLProviders.sslpAutomatic)]
    [Category("Telnet")]
    [Description("This specifies the SSL/TLS implementation to use.")]
    public TelnetSSLProviders SSLProvider {
      get {
        try {
          // Casts the stored integer to the enum without range checking. An unknown value comes
          // back as an undefined enum member.
          return (TelnetSSLProviders) (obj.GetSSLProvider());
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
      set {
        try {
          // The enum's underlying integer is what the session stores. The constructor's default of
          // 0 corresponds to this property's DefaultValue.
          obj.SetSSLProvider((int) value);
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
    }

    /// <summary>The server certificate for the last established connection.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    [Category("Telnet")]
    [Description("The server certificate for the last established connection.")]
    public Certificate SSLServerCert {
      get {
        try {
          CertificateHandle2 retObj = obj.GetSSLServerCert();
          return retObj != null ? new Certificate(retObj) : null;
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
    }

    /// <summary>
    /// The server certificate is read-only and depends on the connection, so it is never written by
    /// the designer.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLServerCert() {
      return false;
    }

    /// <summary>Determines how the component starts the SSL negotiation.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(TelnetSSLStartModes.sslAutomatic)]
    [Category("Telnet")]
    [Description("Determines how the component starts the SSL negotiation.")]
    public TelnetSSLStartModes SSLStartMode {
      get {
        try {
          return (TelnetSSLStartModes) (obj.GetSSLStartMode());
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
      set {
        try {
          // Same integer mapping as SSLProvider. The constructor default of 0 is the sslAutomatic
          // mode named in DefaultValue.
          obj.SetSSLStartMode((int) value);
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
    }

    /// <summary>A timeout for the component.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(0)]
    [Category("Telnet")]
    [Description("A timeout for the component.")]
    public int Timeout {
      get {
        try {
          // The timeout is read through the ITimeoutProvider interface but written through the
          // session's own setter. Both are expected to refer to the same value.
          return ((ITimeoutProvider)obj).GetTimeout();
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
      set {
        try {
          obj.SetTimeout(value);
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
    }

    /// <summary>When True, Telnet command processing is disabled.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(false)]
    [Category("Telnet")]
    [Description("When True, Telnet command processing is disabled.")]
    public bool Transparent {
      get {
        try {
          // Transparent is stored as the session's paused flag. Reading or writing it queries or
          // sets that flag.
          return obj.IsPaused();
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
      set {
        try {
          obj.SetPaused(value);
        } catch (EngineException e) {
          throw new GardeLiaTelnetException(e);
        }
      }
    }

    #endregion

    #region Public Methods


    /// <summary>
    ///   Sets or retrieves a configuration setting.
    /// </summary>
    public Task<string> Config(string configurationString) { return Config(configurationString, CancellationToken.None); }
    #region
    /// <summary>
    /// Returns the value for a configuration query, or applies a setting, depending on the string
    /// the session receives.
    /// </summary>
    public async Task<string> Config(string configurationString, CancellationToken cancellationToken)
    {
      string retVal;
      // These four keys are answered locally and never reach the session. For that reason they
      // bypass RTKCheck, the guard and the cancellation token. A null string falls through to the
      // session call.
      if (configurationString == "NodeID")
      {
        retVal = NodeIdentity2.GetNodeId();
      }
      else if (configurationString == "BuildInfo")
      {
        retVal = "22.0.8648";
      }
      else if (configurationString == "MajorVersion")
      {
        retVal = "22";
      }
      else if (configurationString == "LicenseInfo")
      {
        // Uses the runtime key as it is now. This may be null if neither the constructor nor
        // RuntimeLicense set it.
        retVal = LicenseHelper.GetLicenseInfo(19, typeof(Telnet), rtk, "");
      }
      else
      {
        // A setting that starts with UseFIPSCompliantAPI and contains an '=' after its first
        // character is treated as an assignment. The FIPS switch is applied before the runtime key
        // check and before the setting is passed to the session. A bare query without '=' skips
        // this step.
        if (configurationString != null && configurationString.TrimStart(new char[] { }).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
        {
          LicenseHelper.EnableFips(rtk);
        }
        RTKCheck();
        bool acquired = false;
        try
        {
          // Each public async method has its own one-slot semaphore, so overlapping calls to the
          // same method run one at a time while different methods may overlap. After Dispose the
          // guard is skipped, because waiting on a disposed SemaphoreSlim throws
          // ObjectDisposedException.
          if (!disposed)
          {
            await ConfigGuard.WaitAsync(cancellationToken);
            acquired = true;
          }
          // The token is stored on the shared session rather than passed per call. It is cleared
          // in finally so a later call does not inherit a token that is already cancelled.
          obj.SetCancellationToken(cancellationToken);
          retVal = await obj.Config(configurationString);
        }
        catch (EngineException e)
        {
          CheckCancelException(e);
          throw new GardeLiaTelnetException(e);
        }
        finally
        {
          // Runs even when WaitAsync was cancelled. Release is called only if the semaphore was
          // acquired.
          obj.SetCancellationToken(CancellationToken.None);
          // The disposed check must match the one before WaitAsync, because releasing a disposed
          // SemaphoreSlim throws.
          if (!disposed && acquired) ConfigGuard.Release();
        }
      }
      return retVal;
    }
    #endregion

    /// <summary>
    ///   Connects to the remote host.
    /// </summary>
    /// <remarks>
    ///   Connects to the remote host. This method, which uses the RemoteHost and RemotePort properties, should be called when a connection is desired.
    /// 
    ///  If RemoteHost is an IPv6 address, the machine must be IPv6-enabled.
    /// 
    ///  To use a proxy server or SOCKS firewall to connect, specify the Firewall properties before calling Connect . When using a proxy or firewall, TCPClient will connect to the proxy or firewall, instead of the server, and will send a CONNECT request with the host and port of the server. Once the request is acknowledged, TCPClient will continue with normal communication to deliver data to the server.
    /// 
    ///  Calling Connect when already connected will result in an error. Use the Disconnect method to terminate an existing connection.
    /// </remarks>
    public Task Connect() { return Connect(CancellationToken.None); }
    #region
    /// <summary>
    /// Connects using the RemoteHost and RemotePort already set.
    /// </summary>
    public async Task Connect(CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        if (!disposed)
        {
          await ConnectGuard.WaitAsync(cancellationToken);
          acquired = true;
        }
        obj.SetCancellationToken(cancellationToken);
        // A failure other than cancellation surfaces as the component's exception type. A
        // cancellation is rethrown unwrapped by CheckCancelException.
        await obj.NegotiateAsync();
      }
      catch (EngineException e)
      {
        CheckCancelException(e);
        throw new GardeLiaTelnetException(e);
      }
      finally
      {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed && acquired) ConnectGuard.Release();
      }
    }
    #endregion

    /// <summary>
    ///   Connects given a host as a parameter.
    /// </summary>
    /// <remarks>
    ///   Connects to the remote host. This method, which takes the remote host name as an argument, should be called when a connection is desired.
    /// 
    ///  If the host is an IPv6 address, the machine must be IPv6-enabled.
    /// 
    ///  To use a proxy server or SOCKS firewall to connect, specify the Firewall properties before calling ConnectTo . When using a proxy or firewall, TCPClient will connect to the proxy or firewall, instead of the server, and will send a CONNECT request with the host and port of the server. Once the request is acknowledged, TCPClient will continue with normal communication to deliver data to the server.
    /// 
    ///  Calling ConnectTo when already connected will result in an error. Use the Disconnect method to terminate an existing connection.
    /// </remarks>
    /// <param name="host">The server hostname or IP to connect to.</param>
    public Task ConnectTo(string host) { return ConnectTo(host, CancellationToken.None); }
    #region
    /// <summary>
    /// Serialized only against other ConnectTo calls, not against Connect. The two use separate
    /// guards, so they can overlap.
    /// </summary>
    public async Task ConnectTo(string host, CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        if (!disposed)
        {
          await ConnectToGuard.WaitAsync(cancellationToken);
          acquired = true;
        }
        obj.SetCancellationToken(cancellationToken);
        await obj.SendStringAsync(host);
      }
      catch (EngineException e)
      {
        CheckCancelException(e);
        throw new GardeLiaTelnetException(e);
      }
      finally
      {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed && acquired) ConnectToGuard.Release();
      }
    }
    #endregion

    /// <summary>
    ///   Disconnects from the remote host.
    /// </summary>
    /// <remarks>
    ///   Disconnects from the remote host.
    /// </remarks>
    public Task Disconnect() { return Disconnect(CancellationToken.None); }
    #region
    /// <summary>
    /// Its own guard means Disconnect can run while a Send or Connect is still in progress.
    /// </summary>
    public async Task Disconnect(CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        if (!disposed)
        {
          await DisconnectGuard.WaitAsync(cancellationToken);
          acquired = true;
        }
        obj.SetCancellationToken(cancellationToken);
        await obj.Disconnect();
      }
      catch (EngineException e)
      {
        CheckCancelException(e);
        throw new GardeLiaTelnetException(e);
      }
      finally
      {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed && acquired) DisconnectGuard.Release();
      }
    }
    #endregion

    /// <summary>
    ///   Processes events from the internal event queue.
    /// </summary>
    /// <remarks>
    ///   This method may be called manually to allow for the delivery of queued events.
    /// </remarks>
    public Task DoEvents() { return DoEvents(CancellationToken.None); }
    #region
    /// <summary>
    /// Delivers any events the session has queued, on the calling task.
    /// </summary>
    public async Task DoEvents(CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        if (!disposed)
        {
          await DoEventsGuard.WaitAsync(cancellationToken);
          acquired = true;
        }
        obj.SetCancellationToken(cancellationToken);
        await obj.DoEvents();
      }
      catch (EngineException e)
      {
        CheckCancelException(e);
        throw new GardeLiaTelnetException(e);
      }
      finally
      {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed && acquired) DoEventsGuard.Release();
      }
    }
    #endregion

    /// <summary>
    ///   Pauses data delivery.
    /// </summary>
    /// <remarks>
    ///   This method pauses the delivery of data through the DataIn event, so that the data flow can be temporarily halted without any loss of data.
    /// </remarks>
    public Task PauseData() { return PauseData(CancellationToken.None); }
    #region
    /// <summary>
    /// Data delivery stops without loss until delivery is resumed.
    /// </summary>
    public async Task PauseData(CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        if (!disposed)
        {
          await PauseDataGuard.WaitAsync(cancellationToken);
          acquired = true;
        }
        obj.SetCancellationToken(cancellationToken);
        await obj.PauseData();
      }
      catch (EngineException e)
      {
        CheckCancelException(e);
        throw new GardeLiaTelnetException(e);
      }
      finally
      {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed && acquired) PauseDataGuard.Release();
      }
    }
    #endregion

    /// <summary>
    ///   Processes data from the Telnet stream, such as options and commands.
    /// </summary>
    /// <remarks>
    ///   This method processes data received from the Telnet stream, such as options and commands.
    /// 
    ///  The data will be broken down into the separate pieces and will trigger either Do, Dont, SubOption, Command, Will, or Wont events, or may be ignored, according to the various Telnet protocols.
    /// </remarks>
    public Task ProcessData() { return ProcessData(CancellationToken.None); }
    #region
    /// <summary>
    /// Parses received Telnet data into the option and command events. Those handlers run while
    /// ProcessDataGuard is held, so a handler calling ProcessData again waits forever.
    /// </summary>
    public async Task ProcessData(CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        if (!disposed)
        {
          await ProcessDataGuard.WaitAsync(cancellationToken);
          acquired = true;
        }
        obj.SetCancellationToken(cancellationToken);
        await obj.ProcessData();
      }
      catch (EngineException e)
      {
        CheckCancelException(e);
        throw new GardeLiaTelnetException(e);
      }
      finally
      {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed && acquired) ProcessDataGuard.Release();
      }
    }
    #endregion

    /// <summary>
    ///   Resets the Telnet connection to its initial state.
    /// </summary>
    /// <remarks>
    ///   Reset is used to reset the Telnet connection to its initial state. The method should be called anytime a reset is desired. All option negotiations will be cleared, and all options will revert to their initial state.
    /// </remarks>
    public Task Reset() { return Reset(CancellationToken.None); }
    #region
    /// <summary>
    /// Clears option negotiation state through the session's initialization. The socket connection
    /// is not touched here.
    /// </summary>
    public async Task Reset(CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        if (!disposed)
        {
          await ResetGuard.WaitAsync(cancellationToken);
          acquired = true;
        }
        obj.SetCancellationToken(cancellationToken);
        await obj.InitializeAsync();
      }
      catch (EngineException e)
      {
        CheckCancelException(e);
        throw new GardeLiaTelnetException(e);
      }
      finally
      {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed && acquired) ResetGuard.Release();
      }
    }
    #endregion

    /// <summary>
    ///   Sends a block of bytes to the remote host.
    /// </summary>
    /// <remarks>
    ///   This method sends data through the socket.
    /// 
    ///  If a connection has not been established before calling Send , or no connection request is pending, then an error will be reported.
    /// </remarks>
    public Task Send(byte[] text) { return Send(text, CancellationToken.None); }
    #region
    /// <summary>
    /// Send, SendBytes and SendText each have their own guard. Sends through different methods are
    /// not ordered against one another.
    /// </summary>
    public async Task Send(byte[] text, CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        if (!disposed)
        {
          await SendGuard.WaitAsync(cancellationToken);
          acquired = true;
        }
        obj.SetCancellationToken(cancellationToken);
        await obj.Send(text);
      }
      catch (EngineException e)
      {
        CheckCancelException(e);
        throw new GardeLiaTelnetException(e);
      }
      finally
      {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed && acquired) SendGuard.Release();
      }
    }
    #endregion

    /// <summary>
    ///   Sends data to the remote host.
    /// </summary>
    /// <remarks>
    ///  This method sends data through the socket.
    /// 
    ///  If a connection has not been established before calling SendBytes , or no connection request is pending an error will be reported.
    /// </remarks>
    public Task SendBytes(byte[] data) { return SendBytes(data, CancellationToken.None); }
    #region
    public async Task SendBytes(byte[] data, CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        if (!disposed)
        {
          await SendBytesGuard.WaitAsync(cancellationToken);
          acquired = true;
        }
        obj.SetCancellationToken(cancellationToken);
        await obj.SendBytes(data);
      }
      catch (EngineException e)
      {
        CheckCancelException(e);
        throw new GardeLiaTelnetException(e);
      }
      finally
      {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed && acquired) SendBytesGuard.Release();
      }
    }
    #endregion

    /// <summary>
    ///   Sends a subarray of bytes to the remote host.
    /// </summary>
    /// <remarks>
    ///   This method sends the specified subarray of bytes as data through the socket.
    /// 
    ///  If a connection has not been established before calling SendBytes , or no connection request is pending then an error will be reported.
    /// </remarks>
    #region
    public async Task SendBytes(byte[] data, int offset, int lenData)
    {
      // The subarray overload shares SendBytesGuard with the whole-array SendBytes, so calls to
      // the two overloads are serialized against each other.
      RTKCheck();
      try
      {
        if (!disposed)
          await SendBytesGuard.WaitAsync();
        // This overload takes no token and does not set one on the session. A token stored by
        // another call that is still running may therefore apply here. The offset/length pair
        // selects the part of the array to send.
        await obj.SendBytes(data, offset, lenData);
      }
      catch (EngineException e)
      {
        CheckCancelException(e);
        throw new GardeLiaTelnetException(e);
      }
      finally
      {
        if (!disposed) SendBytesGuard.Release();
      }
    }
    #endregion

    /// <summary>
    ///   Sends a Telnet command to the remote host.
    /// </summary>
    /// <remarks>
    ///   The code passed to this method is a valid Telnet command. Telnet commands are 1 byte in length, and have no associated parameters. For commands that have parameters see SendDoSubOption .
    /// </remarks>
    public Task SendCommand(int command) { return SendCommand(command, CancellationToken.None); }
    #region
    /// <summary>
    /// The command is passed as an int. Range checking, if any, is left to the session.
    /// </summary>
    public async Task SendCommand(int command, CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        if (!disposed)
        {
          await SendCommandGuard.WaitAsync(cancellationToken);
          acquired = true;
        }
        obj.SetCancellationToken(cancellationToken);
        await obj.SendPlainCommandAsync(command);
      }
      catch (EngineException e)
      {
        CheckCancelException(e);
        throw new GardeLiaTelnetException(e);
      }
      finally
      {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed && acquired) SendCommandGuard.Release();
      }
    }
    #endregion

    /// <summary>
    ///   Sends a DONT OPTION command for the specified option to the server.
    /// </summary>
    /// <remarks>
    ///   DONT [OPTION] is sent by the client if it does not want the server to perform [OPTION].
    /// </remarks>
    public Task SendDontOption(int dontOption) { return SendDontOption(dontOption, CancellationToken.None); }
    #region
    public async Task SendDontOption(int dontOption, CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        if (!disposed)
        {
          await SendDontOptionGuard.WaitAsync(cancellationToken);
          acquired = true;
        }
        obj.SetCancellationToken(cancellationToken);
        await obj.SendDontAsync(dontOption);
      }
      catch (EngineException e)
      {
        CheckCancelException(e);
        throw new GardeLiaTelnetException(e);
      }
      finally
      {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed && acquired) SendDontOptionGuard.Release();
      }
    }
    #endregion

    /// <summary>
    ///   Sends a DO OPTION command for the specified option to the server.
    /// </summary>
    /// <remarks>
    ///   DO [OPTION] is sent by the client if it wants the server to perform [OPTION]. If a client sends DO [OPTION], then the server may send WONT [OPTION], and the option is considered "unavailable."
    /// </remarks>
    public Task SendDoOption(int doOption) { return SendDoOption(doOption, CancellationToken.None); }
    #region
    public async Task SendDoOption(int doOption, CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        if (!disposed)
        {
          await SendDoOptionGuard.WaitAsync(cancellationToken);
          acquired = true;
        }
        obj.SetCancellationToken(cancellationToken);
        await obj.SendDoAsync(doOption);
      }
      catch (EngineException e)
      {
        CheckCancelException(e);
        throw new GardeLiaTelnetException(e);
      }
      finally
      {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed && acquired) SendDoOptionGuard.Release();
      }
    }
    #endregion

    /// <summary>
    ///   Sends a DO OPTION SUBOPTION command to the server.
    /// </summary>
    /// <remarks>
    ///   DO SUBOPTION is sent by the client if it wants the server to perform the option specified in the SUBOPTION byte array. This is simply a method of combining the DO option and SubOption functions for greater efficiency.
    /// </remarks>
    public Task SendDoSubOption(byte[] doSubOption) { return SendDoSubOption(doSubOption, CancellationToken.None); }
    #region
    /// <summary>
    /// The byte array is escaped as a whole before sending. Callers pass the raw sub-option bytes.
    /// </summary>
    public async Task SendDoSubOption(byte[] doSubOption, CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        if (!disposed)
        {
          await SendDoSubOptionGuard.WaitAsync(cancellationToken);
          acquired = true;
        }
        obj.SetCancellationToken(cancellationToken);
        await obj.WriteEscapedAllAsync(doSubOption);
      }
      catch (EngineException e)
      {
        CheckCancelException(e);
        throw new GardeLiaTelnetException(e);
      }
      finally
      {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed && acquired) SendDoSubOptionGuard.Release();
      }
    }
    #endregion

    /// <summary>
    ///   Sends a string data to the remote host.
    /// </summary>
    /// <remarks>
    ///   This method sends text data through the socket.
    /// 
    ///  If a connection has not been established before calling SendText , or no connection request is pending then an error will be reported.
    /// </remarks>
    public Task SendText(string text) { return SendText(text, CancellationToken.None); }
    #region
    public async Task SendText(string text, CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        if (!disposed)
        {
          await SendTextGuard.WaitAsync(cancellationToken);
          acquired = true;
        }
        obj.SetCancellationToken(cancellationToken);
        await obj.SendText(text);
      }
      catch (EngineException e)
      {
        CheckCancelException(e);
        throw new GardeLiaTelnetException(e);
      }
      finally
      {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed && acquired) SendTextGuard.Release();
      }
    }
    #endregion

    /// <summary>
    ///   Sends URGENT data to the connected host.
    /// </summary>
    /// <remarks>
    ///   This method sends the bytes as out of bound data, not subject to the normal flow of data in the network or to Telnet processing.
    /// 
    ///  If a connection has not been established before calling SendUrgentBytes , or no connection request is pending then an error will be reported.
    /// </remarks>
    public Task SendUrgentBytes(byte[] urgentBytes) { return SendUrgentBytes(urgentBytes, CancellationToken.None); }
    #region
    /// <summary>
    /// Sends the given bytes as urgent data. This whole-array overload also applies the
    /// cancellation token.
    /// </summary>
    public async Task SendUrgentBytes(byte[] urgentBytes, CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        if (!disposed)
        {
          await SendUrgentBytesGuard.WaitAsync(cancellationToken);
          acquired = true;
        }
        obj.SetCancellationToken(cancellationToken);
        await obj.WriteBufferAsync(urgentBytes);
      }
      catch (EngineException e)
      {
        CheckCancelException(e);
        throw new GardeLiaTelnetException(e);
      }
      finally
      {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed && acquired) SendUrgentBytesGuard.Release();
      }
    }
    #endregion

    /// <summary>
    ///   Sends URGENT data to the remote host.
    /// </summary>
    /// <remarks>
    ///   This method sends the specified subarray of bytes as out of bound data, not subject to the normal flow of data in the network or to Telnet processing.
    /// </remarks>
    #region
    public async Task SendUrgentBytes(byte[] urgentBytes, int offset, int lenUrgentBytes)
    {
      RTKCheck();
      try
      {
        if (!disposed)
          await SendUrgentBytesGuard.WaitAsync();
        // Like the other offset overload, this has no cancellation token and leaves the session's
        // stored token unchanged. It shares SendUrgentBytesGuard with the whole-array overload, so
        // the two never run at the same time.
        await obj.WriteSegmentAsync(urgentBytes, offset, lenUrgentBytes);
      }
      catch (EngineException e)
      {
        CheckCancelException(e);
        throw new GardeLiaTelnetException(e);
      }
      finally
      {
        if (!disposed) SendUrgentBytesGuard.Release();
      }
    }
    #endregion

    /// <summary>
    ///   Sends URGENT text to the connected host.
    /// </summary>
    /// <remarks>
    ///   This method sends the text as out of bound data, not subject to the normal flow of data in the network or to Telnet processing.
    /// 
    ///  If a connection has not been established before calling SendUrgentText , or no connection request is pending then an error will be reported.
    /// </remarks>
    public Task SendUrgentText(string urgentText) { return SendUrgentText(urgentText, CancellationToken.None); }
    #region
    public async Task SendUrgentText(string urgentText, CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        if (!disposed)
        {
          await SendUrgentTextGuard.WaitAsync(cancellationToken);
          acquired = true;
        }
        obj.SetCancellationToken(cancellationToken);
        await obj.SendTextAsync(urgentText);
      }
      catch (EngineException e)
      {
        CheckCancelException(e);
        throw new GardeLiaTelnetException(e);
      }
      finally
      {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed && acquired) SendUrgentTextGuard.Release();
      }
    }
    #endregion

    /// <summary>
    ///   Sends a WILL OPTION command for the specified option to the server.
    /// </summary>
    /// <remarks>
    ///   Sends a WILL OPTION command for the specified option to the server. WILL [OPTION] is sent by the client if it is willing to negotiate performance of [OPTION]. The option is not enabled until the server sends a DO [OPTION].
    /// </remarks>
    public Task SendWillOption(int willOption) { return SendWillOption(willOption, CancellationToken.None); }
    #region
    /// <summary>
    /// The option is enabled only after the server answers with DO, which arrives through the OnDo
    /// event.
    /// </summary>
    public async Task SendWillOption(int willOption, CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        if (!disposed)
        {
          await SendWillOptionGuard.WaitAsync(cancellationToken);
          acquired = true;
        }
        obj.SetCancellationToken(cancellationToken);
        await obj.SendWillAsync(willOption);
      }
      catch (EngineException e)
      {
        CheckCancelException(e);
        throw new GardeLiaTelnetException(e);
      }
      finally
      {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed && acquired) SendWillOptionGuard.Release();
      }
    }
    #endregion

    /// <summary>
    ///   Sends a WONT OPTION command for the specified option to the server.
    /// </summary>
    /// <remarks>
    ///   Sends a WONT OPTION command for the specified option to the server. WONT [OPTION] is sent by the client if it refuses to negotiate performance of [OPTION]. If the client is unwilling to allow the performance of a given option, then it sends a 'WONT [OPTION]' command. In this case, the server will send a DONT [OPTION] command, and the option is considered disabled.
    /// </remarks>
    public Task SendWontOption(int wontOption) { return SendWontOption(wontOption, CancellationToken.None); }
    #region
    public async Task SendWontOption(int wontOption, CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        if (!disposed)
        {
          await SendWontOptionGuard.WaitAsync(cancellationToken);
          acquired = true;
        }
        obj.SetCancellationToken(cancellationToken);
        await obj.SendWontAsync(wontOption);
      }
      catch (EngineException e)
      {
        CheckCancelException(e);
        throw new GardeLiaTelnetException(e);
      }
      finally
      {
        obj.SetCancellationToken(CancellationToken.None);
        if (!disposed && acquired) SendWontOptionGuard.Release();
      }
    }
    #endregion

    #endregion

  }
  }
