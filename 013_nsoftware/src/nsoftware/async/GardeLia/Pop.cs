using System;
using System.Net.Sockets;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Threading;
using System.IO;
using FtpClient;
#pragma warning disable 1591

namespace nsoftware.@async.GardeLia{

/// <summary>
///   The Pop component is used to examine messages on a POP3 mail server.
/// </summary>
/// <remarks>
///   <para><b>Note:</b> this class uses the <c>async/await</c> pattern.</para><para><b>Connecting</b></para><para>To connect to a POP3 mail server, set the <see cref="MailServer">MailServer</see> property to the hostname of the server, the <see cref="User">User</see> property to your POP3 mail account username, and the <see cref="Password">Password</see> property to your POP3 mail account password. Next, call <see cref="Connect()">Connect</see>. <see cref="SSLStartMode">SSLStartMode</see> determines how the SSL/TLS negotiation is started.</para><para><b>Authentication</b></para><para><see cref="AuthMechanism">AuthMechanism</see> allows for the specification of the authentication mechanism to use after connecting. The default "amUserPassword" uses standard POP3 authentication.</para><para><b>Mailbox Contents</b></para><para>The number of messages currently in the mailbox is stored in the <see cref="MessageCount">MessageCount</see> property. These messages are indexed from 1 to MessageCount; use the <see cref="MessageNumber">MessageNumber</see> property to specify which message your commands apply to.</para><para>To get a list of the messages in the mailbox, use <see cref="ListMessageSizes()">ListMessageSizes</see> or <see cref="ListMessageUIDs()">ListMessageUIDs</see>. Both fire the <see cref="OnMessageList">OnMessageList</see> event for each message retrieved.</para><para><b>Downloading Messages</b></para><para>To download a message, select it by setting <see cref="MessageNumber">MessageNumber</see> and call <see cref="Retrieve()">Retrieve</see>. If <see cref="LocalFile">LocalFile</see> is set to a filename, the message is saved to that file. To retrieve only the headers of the current message use <see cref="RetrieveHeaders()">RetrieveHeaders</see>. The headers are available through the <see cref="MessageHeaders">MessageHeaders</see> property.</para><para><b>Deleting Messages</b></para><para>To delete a message, select it by setting <see cref="MessageNumber">MessageNumber</see> and call <see cref="Delete()">Delete</see>. Call <see cref="Reset()">Reset</see> to unmark messages for deletion.</para><para><b>Misc</b></para><para><see cref="LocalizeDate(string)">LocalizeDate</see> can be used to convert a date to local time.</para><para><see cref="SendCommand(string)">SendCommand</see> issues commands directly to the server. <see cref="SetMessageStream(System.IO.Stream)">SetMessageStream</see> attaches a .NET Stream that receives the response data of such commands.</para>
/// </remarks>
[DefaultEvent("OnTransfer")]
[LicenseProvider(typeof(PopExtraValues))]
public class Pop : System.ComponentModel.Component, 
IPopEvents, ISslEvents

{
  /// <summary>
  /// An exception while reading httpCtx is treated as having no context, and the method returns
  /// null.
  /// </summary>
  static object GetHttpContext()
  {
    try
    {
      if(httpCtx != null) return httpCtx;
    }
    catch
    {
      return null;
    }
    return GetHttpContextBase();
  }

  static object GetHttpContextBase()
  {
    return null;
  }

  /// <summary>
  /// Walks the InnerException chain so that a cancellation buried inside an engine error is
  /// rethrown as-is. Callers then see a TaskCanceledException instead of a wrapped component
  /// exception. Any other error returns normally and is wrapped by the caller.
  /// </summary>
  void CheckCancelException(Exception e)
  {
    while (e != null)
    {
      if (e is System.Threading.Tasks.TaskCanceledException)
        throw e;

      e = e.InnerException;
    }
  }

  #region Properties

  private Pop3Session obj;
  private object syncObj;
  private string rtk;
  private System.Threading.SynchronizationContext invoker;

  public Pop() : this(null, null) {}

  public Pop(string rtk) : this(null, rtk) {}

  public Pop(System.ComponentModel.IContainer container) : this(container, null) {}

  /// <summary>
  /// All other constructors funnel here. The container is added before the engine is created, so
  /// the component is registered even if setup throws later.
  /// </summary>
  public Pop(System.ComponentModel.IContainer container, string rtk) {
    if (container != null) container.Add(this);

    try {
      syncObj = new object();
      // syncObj is shared with the engine and is also the lock used by InvokeEvent.
      obj = new Pop3Session(this, syncObj);

      obj.n("GardeLia");
      ((ILicenseGate)obj).T("8648");
      // These calls seed the engine with the same values that the properties declare as their
      // DefaultValue attributes: UserPassword auth, port left to the engine, MessageNumber 1,
      // MaxLines 0, Timeout 60. When a default changes, both places must be kept in step.
      this.obj.bZ(0);
      this.obj.SetIncludeHeaders(false);
      this.obj.Jy("");
      this.obj.SetHostName("");
      this.obj.SetMaxLines(0);
      this.obj.SetCurrentMessageNumber(1);
      this.obj.SetPassword("");
      this.obj.js(0);
      this.obj.sh(0);
      this.obj.U(60);
      this.obj.SetUserName("");
    }
    catch (EngineException) {
    }

    // License validation takes the first applicable path. It passes directly if the gate already
    // succeeded, otherwise it checks an explicit runtime key. Failing both, it uses a temporary
    // runtime license context when a web context exists. Otherwise it falls back to standard
    // LicenseManager validation.
    if (ILicenseGate.T())
      rtk_pass = true;
    else if (rtk != null)
    {
      this.rtk = rtk;
      this.RTKCheck();
    }
    else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
    {
      // LicenseManager.CurrentContext is process-wide. The lock on the type object, together with
      // LockContext, keeps other threads from swapping it while it is replaced here.
      lock (typeof(LicenseManager))
      {
        LicenseContext savedContext = LicenseManager.CurrentContext;
        try
        {
          LicenseManager.CurrentContext = new RuntimeLicenseContext2();
          LicenseManager.LockContext(licenseManagerLock);
          LicenseManager.Validate(typeof(Pop), this);
        }
        catch (Exception) {}
        finally
        {
          LicenseManager.UnlockContext(licenseManagerLock);
          LicenseManager.CurrentContext = savedContext;
        }
      }
    }
    else
      lob = LicenseManager.Validate(typeof(Pop), this);
  }

  static readonly object licenseManagerLock = new object();
  private static object httpCtx = null;

  [ParenthesizePropertyName (true)]
  [DefaultValue ("GardeLia 2022 - www.vendor.example")]
  [Description ("Information about the component. Click to visit the product web page.")]
  [Editor ("nsoftware.async.GardeLia.AboutPopTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public string About {
    get { return "GardeLia 2022 [Build 8648]"; }
    set { }
  }

  [Browsable (false)]
  [DefaultValue ("")]
  [Category ("POP")]
  [DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
  [Description ("Runtime license key (derived automatically from the development license).")]
  public string RuntimeLicense {
    // The key is derived once on first read and then cached in rtk. A derivation failure yields an
    // empty string rather than an exception.
    get { if (rtk != null && rtk.Length > 0) return rtk; try { int c = 0; rtk = LicenseHelper.t(24, typeof(Pop), ref c);} catch(Exception){} return rtk ?? ""; }
    // Null or empty values are ignored, so the key cannot be cleared with "". Setting "-" clears
    // it back to null.
    set { if (value != null && value.Length > 0) rtk = value; if (value == "-") rtk = null; }
  }

  private System.ComponentModel.License lob;

  private bool rtk_pass = false;
  /// <summary>
  /// The check runs until it succeeds once, after which it becomes a no-op. If LicenseHelper.j
  /// throws, rtk_pass stays false and the next call checks again.
  /// </summary>
  private void RTKCheck()
  {
    if (!rtk_pass)
    {
      LicenseHelper.j(24, typeof(Pop), rtk);
      rtk_pass = true;
    }
  }

  private void MyDispose()
  {
    // Clears lob after disposing it so that a second Dispose does not dispose the license twice.
    if (lob != null) {
      lob.Dispose();
      lob = null;
    }
    if (obj != null) obj.Dispose();
  }

  private bool disposed = false;

  /// <summary>
  /// MyDispose runs on every call, but the semaphores are disposed only once, guarded by the
  /// disposed flag. base.Dispose always runs, through the finally block, even if the engine dispose
  /// throws.
  /// </summary>
  protected override void Dispose(bool disposing) {
    try {
      MyDispose();
      // After this point the methods skip WaitAsync and Release, because a disposed SemaphoreSlim
      // would throw ObjectDisposedException. Calls made after disposal therefore run without
      // mutual exclusion.
      if (!disposed) {
        disposed = true;

        ConfigGuard.Dispose();
        ConnectGuard.Dispose();
        DeleteGuard.Dispose();
        DisconnectGuard.Dispose();
        DoEventsGuard.Dispose();
        InterruptGuard.Dispose();
        ListMessageSizesGuard.Dispose();
        ListMessageUIDsGuard.Dispose();
        LocalizeDateGuard.Dispose();
        QueryMessageSizeGuard.Dispose();
        QueryMessageUIDGuard.Dispose();
        QueryTotalSizeGuard.Dispose();
        ResetGuard.Dispose();
        RetrieveGuard.Dispose();
        RetrieveHeadersGuard.Dispose();
        SendCommandGuard.Dispose();
        SetMessageStreamGuard.Dispose();
        
      }
    }
    finally {
      base.Dispose(disposing);
    }
  }

  #endregion

  #region Events

  /// <summary>Fires when the connection to the server changes.</summary>
  [Description ("This event is fired to indicate changes in the connection state.")]
  public event EventHandler<PopConnectionStatusEventArgs> OnConnectionStatus;

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
    if (OnConnectionStatus != null) {
      PopConnectionStatusEventArgs e = new PopConnectionStatusEventArgs();
      e.Charset = obj.p();
      e._ConnectionEvent = connectionEvent;
      e._StatusCode = statusCode;
      e._Description = description;
      try {
        // Handlers are marshalled only when a context is set and differs from the current one.
        // When the event is already on that context, a direct call avoids the Post-and-wait round
        // trip in InvokeEvent, which would otherwise deadlock on its own thread.
        if (invoker != null && (invoker != System.Threading.SynchronizationContext.Current)) {
          InvokeEvent(OnConnectionStatus, e);
        }
        else {
          OnConnectionStatus(this, e);
        }
      }
      catch (Exception ex) {
        // Handler exceptions are not allowed to escape into the engine. They are wrapped with code
        // -1, reported through OnError, and then passed to the engine through obj.s.
        EngineException ex2 = new EngineException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
        
        ReportEventError(ex2);
        obj.s(ex2);
      }
    }
  }

  /// <summary>Fires when the message completes transferring.</summary>
  [Description ("This event is fired when the message completes transferring.")]
  public event EventHandler<PopEndTransferEventArgs> OnEndTransfer;

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireEndTransfer(int direction) {
    if (OnEndTransfer != null) {
      PopEndTransferEventArgs e = new PopEndTransferEventArgs();
      e.Charset = obj.p();
      e._Direction = direction;
      try {
        if (invoker != null && (invoker != System.Threading.SynchronizationContext.Current)) {
          InvokeEvent(OnEndTransfer, e);
        }
        else {
          OnEndTransfer(this, e);
        }
      }
      catch (Exception ex) {
        EngineException ex2 = new EngineException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
        
        ReportEventError(ex2);
        obj.s(ex2);
      }
    }
  }

  /// <summary>Fires with information about errors during data delivery.</summary>
  [Description ("Information about errors during data delivery.")]
  public event EventHandler<PopErrorEventArgs> OnError;

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    if (OnError != null) {
      PopErrorEventArgs e = new PopErrorEventArgs();
      e.Charset = obj.p();
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        if (invoker != null && (invoker != System.Threading.SynchronizationContext.Current)) {
          InvokeEvent(OnError, e);
        }
        else {
          OnError(this, e);
        }
      }
      catch (Exception ex) {
        // Unlike the other Fire methods, this one does not call ReportEventError. A failing
        // OnError handler would otherwise re-enter OnError.
        EngineException ex2 = new EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        obj.s(ex2);
      }
    }
  }

  /// <summary>Fires when headers are read.</summary>
  [Description ("This event is fired for every message header being retrieved.")]
  public event EventHandler<PopHeaderEventArgs> OnHeader;

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireHeader(string field, string value) {
    if (OnHeader != null) {
      PopHeaderEventArgs e = new PopHeaderEventArgs();
      e.Charset = obj.p();
      e._Field = field;
      e._Value = value;
      try {
        if (invoker != null && (invoker != System.Threading.SynchronizationContext.Current)) {
          InvokeEvent(OnHeader, e);
        }
        else {
          OnHeader(this, e);
        }
      }
      catch (Exception ex) {
        EngineException ex2 = new EngineException(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
        ReportEventError(ex2);
        obj.s(ex2);
      }
    }
  }

  /// <summary>Fires when a message is part of a list of messages.</summary>
  [Description ("This event is fired for every message listed by ListMessageSizes and/or ListMessageUIDs .")]
  public event EventHandler<PopMessageListEventArgs> OnMessageList;

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireMessageList(int messageNumber, string messageUID, int messageSize) {
    if (OnMessageList != null) {
      PopMessageListEventArgs e = new PopMessageListEventArgs();
      e.Charset = obj.p();
      e._MessageNumber = messageNumber;
      e._MessageUID = messageUID;
      e._MessageSize = messageSize;
      try {
        if (invoker != null && (invoker != System.Threading.SynchronizationContext.Current)) {
          InvokeEvent(OnMessageList, e);
        }
        else {
          OnMessageList(this, e);
        }
      }
      catch (Exception ex) {
        EngineException ex2 = new EngineException(ex, -1, "An unhandled error occurred in the MessageList event handler: " + ex.Message);
        ReportEventError(ex2);
        obj.s(ex2);
      }
    }
  }

  /// <summary>Shows the commands and server responses that are sent and received in the control channel.</summary>
  [Description ("Traces the commands sent to the mail server, and the respective replies.")]
  public event EventHandler<PopPITrailEventArgs> OnPITrail;

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FirePITrail(int direction, string message) {
    if (OnPITrail != null) {
      PopPITrailEventArgs e = new PopPITrailEventArgs();
      e.Charset = obj.p();
      e._Direction = direction;
      e._Message = message;
      try {
        if (invoker != null && (invoker != System.Threading.SynchronizationContext.Current)) {
          InvokeEvent(OnPITrail, e);
        }
        else {
          OnPITrail(this, e);
        }
      }
      catch (Exception ex) {
        EngineException ex2 = new EngineException(ex, -1, "An unhandled error occurred in the PITrail event handler: " + ex.Message);
        ReportEventError(ex2);
        obj.s(ex2);
      }
    }
  }

  /// <summary>Fires after the server presents its certificate to the client.</summary>
  [Description ("Fired after the server presents its certificate to the client.")]
  public event EventHandler<PopSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
    if (OnSSLServerAuthentication != null) {
      PopSSLServerAuthenticationEventArgs e = new PopSSLServerAuthenticationEventArgs();
      e.Charset = obj.p();
      e._CertEncodedB = certEncoded;
      e._CertSubject = certSubject;
      e._CertIssuer = certIssuer;
      e._Status = status;
      // Only element 0 is used. Callers must pass an array with at least one element.
      e._Accept = accept[0];
      try {
        if (invoker != null && (invoker != System.Threading.SynchronizationContext.Current)) {
          InvokeEvent(OnSSLServerAuthentication, e);
        }
        else {
          OnSSLServerAuthentication(this, e);
        }
      }
      catch (Exception ex) {
        EngineException ex2 = new EngineException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
        ReportEventError(ex2);
        obj.s(ex2);
      }
      // The engine reads the handler's decision back through the single-element array. It is
      // copied back even when the handler threw, so any Accept value set before the exception
      // still takes effect.
      accept[0] = e._Accept;
    }
  }

  /// <summary>Shows the progress of the SSL handshake.</summary>
  [Description ("Shows the progress of the secure connection.")]
  public event EventHandler<PopSSLStatusEventArgs> OnSSLStatus;

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSSLStatus(string message) {
    if (OnSSLStatus != null) {
      PopSSLStatusEventArgs e = new PopSSLStatusEventArgs();
      e.Charset = obj.p();
      e._Message = message;
      try {
        if (invoker != null && (invoker != System.Threading.SynchronizationContext.Current)) {
          InvokeEvent(OnSSLStatus, e);
        }
        else {
          OnSSLStatus(this, e);
        }
      }
      catch (Exception ex) {
        EngineException ex2 = new EngineException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
        ReportEventError(ex2);
        obj.s(ex2);
      }
    }
  }

  /// <summary>Fires when the message starts transferring.</summary>
  [Description ("This event is fired when the message starts transferring.")]
  public event EventHandler<PopStartTransferEventArgs> OnStartTransfer;

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireStartTransfer(int direction) {
    if (OnStartTransfer != null) {
      PopStartTransferEventArgs e = new PopStartTransferEventArgs();
      e.Charset = obj.p();
      e._Direction = direction;
      try {
        if (invoker != null && (invoker != System.Threading.SynchronizationContext.Current)) {
          InvokeEvent(OnStartTransfer, e);
        }
        else {
          OnStartTransfer(this, e);
        }
      }
      catch (Exception ex) {
        EngineException ex2 = new EngineException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
        ReportEventError(ex2);
        obj.s(ex2);
      }
    }
  }

  /// <summary>Fires when the message is received from the mail server.</summary>
  [Description ("This event is fired when the message is transferred from MailServer .")]
  public event EventHandler<PopTransferEventArgs> OnTransfer;

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool EOL) {
    if (OnTransfer != null) {
      PopTransferEventArgs e = new PopTransferEventArgs();
      e.Charset = obj.p();
      e._Direction = direction;
      e._BytesTransferred = bytesTransferred;
      e._PercentDone = percentDone;
      e._TextB = text;
      e._EOL = EOL;
      try {
        if (invoker != null && (invoker != System.Threading.SynchronizationContext.Current)) {
          InvokeEvent(OnTransfer, e);
        }
        else {
          OnTransfer(this, e);
        }
      }
      catch (Exception ex) {
        EngineException ex2 = new EngineException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
        ReportEventError(ex2);
        obj.s(ex2);
      }
    }
  }

  /// <summary>
  /// Raises OnError directly on the current thread, without going through InvokeThrough. An
  /// exception thrown by that handler propagates out of the Fire method's catch block.
  /// </summary>
  private void ReportEventError(EngineException ce) {
    if (!(OnError is null))
    {
      PopErrorEventArgs args = new PopErrorEventArgs();
      args._ErrorCode = ce.P();
      args._Description = ce.X();
      OnError(this, args);
    }
  }

  [Browsable(true)]
  [DefaultValue(null)]
  [Description("If set to a valid Control, all event calls are synchronized through it.")]
  public System.Threading.SynchronizationContext InvokeThrough {
    get { return invoker; }
    set { invoker = value; }
  }

  /// <summary>
  /// Runs a handler on the InvokeThrough context and blocks the calling thread until it has
  /// finished. The flag is set in a finally block so the wait also ends when the handler throws.
  /// Holding syncObj keeps a second event from being posted while one is still running. The wait
  /// goes through ThreadWaiter.a in 10 ms steps rather than spinning without a pause.
  /// </summary>
  private void InvokeEvent(Delegate onEventDelegate, object onEventArgs)
  {
    lock (syncObj)
    {
      var finished = false;
      // DynamicInvoke wraps any exception from the handler, and it surfaces on the posting
      // context, not here. Because of that, the catch blocks in the Fire methods only see
      // exceptions from handlers that were called directly.
      InvokeThrough.Post((_ => { try { onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs }); } finally { finished = true; } }), null);
      // If the posted callback never runs, for example because the target context's thread is
      // itself blocked waiting on this component, this loop never exits.
      while (!finished)
        ThreadWaiter.a(syncObj, 10);
    }
  }

  #endregion

  #region Public Instance Methods

  /// <summary>
  ///   Provides configuration information about the component when a plain configuration
  /// is passed in ConfigurationString.
  /// </summary>
  /// <param name = "configurationString">A string indicating the configuration
  /// information.</param>
  public Task<string> Config(string configurationString) {
    return Config(configurationString, CancellationToken.None);
  }

  /// <summary>
  /// Each public method has its own single-slot semaphore. Concurrent calls to the same method are
  /// serialized, but different methods are not serialized against each other.
  /// </summary>
  private readonly SemaphoreSlim ConfigGuard = new SemaphoreSlim(1,1);

  /// <summary>
  ///   Provides configuration information about the component when a plain configuration
  /// is passed in ConfigurationString.
  /// </summary>
  /// <param name = "configurationString">A string indicating the configuration
  /// information.</param>
  /// <param name = "cancellationToken">A token that can be used to cancel the invocation of this method.</param>
  public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
    // These keys are answered locally, without the semaphore or the engine. They therefore work
    // even after disposal.
    if (configurationString == "NodeID") return NodeIdentity2.g();
    if (configurationString == "BuildInfo") return "22.0.8648";
    if (configurationString == "MajorVersion") return "22";
    if (configurationString == "LicenseInfo") return LicenseHelper.j(24, typeof(Pop), rtk, "");
    
    // The check is case-insensitive and tolerates leading whitespace. It triggers only when an '='
    // follows the name at an index greater than 0, so a bare query does not trigger it.
    if (configurationString?.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) == true &&
      configurationString.IndexOf('=') > 0)
      LicenseHelper.t(rtk);

    RTKCheck();
    // Waiting is skipped once the component is disposed, and the matching Release in the finally
    // block is skipped under the same condition. The two must stay paired, or the count drifts.
    if (!disposed) await ConfigGuard.WaitAsync(cancellationToken);
    try {
      // The token is handed to the engine for the duration of this call and is always reset to
      // None in the finally block. That way a later call does not observe a token that has been
      // cancelled.
      obj.c(cancellationToken);
      string retval = await obj.GetOptionAsync(configurationString);
      return retval;
    }
    catch (EngineException ex) {
      CheckCancelException(ex);
      // Engine errors reach callers only as GardeLiaPopException. Cancellation is the one
      // exception, and it was already rethrown above.
      throw new GardeLiaPopException(ex);
    } finally {
      obj.c(CancellationToken.None);
      if (!disposed) ConfigGuard.Release();
    }
  }

  private readonly SemaphoreSlim ConnectGuard = new SemaphoreSlim(1,1);

  /// <summary>
  ///   Connects to a POP3 mail server.
  /// </summary>
  /// <remarks>
  ///   This method connects to the POP3 mail server specified by <see cref="MailServer" /> and <see cref="MailPort" />.
  /// </remarks>
  public Task Connect() {
    return Connect(CancellationToken.None);
  }
  /// <summary>
  ///   Connects to a POP3 mail server.
  /// </summary>
  /// <remarks>
  ///   This method connects to the POP3 mail server specified by <see cref="MailServer" /> and <see cref="MailPort" />.
  /// </remarks>
  /// <param name = "cancellationToken">A token that can be used to cancel the invocation of this method.</param>
  public async Task Connect(CancellationToken cancellationToken) {
    RTKCheck();
    if (!disposed) await ConnectGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      await obj.StartSessionAsync();
    }
    catch (EngineException ex) {
      CheckCancelException(ex);
      throw new GardeLiaPopException(ex);
    } finally {
      obj.c(CancellationToken.None);
      if (!disposed) ConnectGuard.Release();
    }
  }

  private readonly SemaphoreSlim DeleteGuard = new SemaphoreSlim(1,1);

  /// <summary>
  ///   Deletes the current message.
  /// </summary>
  /// <remarks>
  ///   This method will delete the current message specified by <see cref="MessageNumber" />.
  /// </remarks>
  public Task Delete() {
    return Delete(CancellationToken.None);
  }
  /// <summary>
  ///   Deletes the current message.
  /// </summary>
  /// <remarks>
  ///   This method will delete the current message specified by <see cref="MessageNumber" />.
  /// </remarks>
  /// <param name = "cancellationToken">A token that can be used to cancel the invocation of this method.</param>
  public async Task Delete(CancellationToken cancellationToken) {
    RTKCheck();
    if (!disposed) await DeleteGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      await obj.ResetSessionAsync();
    }
    catch (EngineException ex) {
      CheckCancelException(ex);
      throw new GardeLiaPopException(ex);
    } finally {
      obj.c(CancellationToken.None);
      if (!disposed) DeleteGuard.Release();
    }
  }

  private readonly SemaphoreSlim DisconnectGuard = new SemaphoreSlim(1,1);

  /// <summary>
  ///   Disconnects from the POP3 mail server.
  /// </summary>
  public Task Disconnect() {
    return Disconnect(CancellationToken.None);
  }
  /// <summary>
  ///   Disconnects from the POP3 mail server.
  /// </summary>
  /// <param name = "cancellationToken">A token that can be used to cancel the invocation of this method.</param>
  public async Task Disconnect(CancellationToken cancellationToken) {
    RTKCheck();
    if (!disposed) await DisconnectGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      await obj.AuthenticateAsync();
    }
    catch (EngineException ex) {
      CheckCancelException(ex);
      throw new GardeLiaPopException(ex);
    } finally {
      obj.c(CancellationToken.None);
      if (!disposed) DisconnectGuard.Release();
    }
  }

  private readonly SemaphoreSlim DoEventsGuard = new SemaphoreSlim(1,1);

  /// <summary>
  ///   Processes events from the internal message queue.
  /// </summary>
  public Task DoEvents() {
    return DoEvents(CancellationToken.None);
  }
  /// <summary>
  ///   Processes events from the internal message queue.
  /// </summary>
  /// <param name = "cancellationToken">A token that can be used to cancel the invocation of this method.</param>
  public async Task DoEvents(CancellationToken cancellationToken) {
    RTKCheck();
    if (!disposed) await DoEventsGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      await obj.t();
    }
    catch (EngineException ex) {
      CheckCancelException(ex);
      throw new GardeLiaPopException(ex);
    } finally {
      obj.c(CancellationToken.None);
      if (!disposed) DoEventsGuard.Release();
    }
  }

  private readonly SemaphoreSlim InterruptGuard = new SemaphoreSlim(1,1);

  /// <summary>
  ///   Interrupt the current method.
  /// </summary>
  public Task Interrupt() {
    return Interrupt(CancellationToken.None);
  }
  /// <summary>
  ///   Interrupt the current method.
  /// </summary>
  /// <param name = "cancellationToken">A token that can be used to cancel the invocation of this method.</param>
  public async Task Interrupt(CancellationToken cancellationToken) {
    RTKCheck();
    if (!disposed) await InterruptGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      await obj.DisconnectAsync();
    }
    catch (EngineException ex) {
      CheckCancelException(ex);
      throw new GardeLiaPopException(ex);
    } finally {
      obj.c(CancellationToken.None);
      if (!disposed) InterruptGuard.Release();
    }
  }

  private readonly SemaphoreSlim ListMessageSizesGuard = new SemaphoreSlim(1,1);

  /// <summary>
  ///   List the sizes for all messages on the server by firing the <see cref="OnMessageList">OnMessageList</see> event for each message.
  /// </summary>
  public Task ListMessageSizes() {
    return ListMessageSizes(CancellationToken.None);
  }
  /// <summary>
  ///   List the sizes for all messages on the server by firing the <see cref="OnMessageList">OnMessageList</see> event for each message.
  /// </summary>
  /// <param name = "cancellationToken">A token that can be used to cancel the invocation of this method.</param>
  public async Task ListMessageSizes(CancellationToken cancellationToken) {
    RTKCheck();
    if (!disposed) await ListMessageSizesGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      await obj.DeleteMessageAsync();
    }
    catch (EngineException ex) {
      CheckCancelException(ex);
      throw new GardeLiaPopException(ex);
    } finally {
      obj.c(CancellationToken.None);
      if (!disposed) ListMessageSizesGuard.Release();
    }
  }

  private readonly SemaphoreSlim ListMessageUIDsGuard = new SemaphoreSlim(1,1);

  /// <summary>
  ///   List the UIDs for all messages on the server by firing the <see cref="OnMessageList">OnMessageList</see> event for each message.
  /// </summary>
  public Task ListMessageUIDs() {
    return ListMessageUIDs(CancellationToken.None);
  }
  /// <summary>
  ///   List the UIDs for all messages on the server by firing the <see cref="OnMessageList">OnMessageList</see> event for each message.
  /// </summary>
  /// <param name = "cancellationToken">A token that can be used to cancel the invocation of this method.</param>
  public async Task ListMessageUIDs(CancellationToken cancellationToken) {
    RTKCheck();
    if (!disposed) await ListMessageUIDsGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      await obj.NoopAsync();
    }
    catch (EngineException ex) {
      CheckCancelException(ex);
      throw new GardeLiaPopException(ex);
    } finally {
      obj.c(CancellationToken.None);
      if (!disposed) ListMessageUIDsGuard.Release();
    }
  }

  private readonly SemaphoreSlim LocalizeDateGuard = new SemaphoreSlim(1,1);

  /// <summary>
  ///   Converts a date to a date value and returns a string representation.
  /// </summary>
  public Task<string> LocalizeDate(string dateTime) {
    return LocalizeDate(dateTime, CancellationToken.None);
  }

  /// <summary>
  ///   Converts a date to a date value and returns a string representation.
  /// </summary>
  /// <param name = "cancellationToken">A token that can be used to cancel the invocation of this method.</param>
  public async Task<string> LocalizeDate(string dateTime, CancellationToken cancellationToken) {
    RTKCheck();
    if (!disposed) await LocalizeDateGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      string retval = await obj.EncodeAsync(dateTime);
      return retval;
    }
    catch (EngineException ex) {
      CheckCancelException(ex);
      throw new GardeLiaPopException(ex);
    } finally {
      obj.c(CancellationToken.None);
      if (!disposed) LocalizeDateGuard.Release();
    }
  }

  private readonly SemaphoreSlim QueryMessageSizeGuard = new SemaphoreSlim(1,1);

  /// <summary>
  ///   Requests the size of the current message in octets.
  /// </summary>
  public Task<long> QueryMessageSize() {
    return QueryMessageSize(CancellationToken.None);
  }

  /// <summary>
  ///   Requests the size of the current message in octets.
  /// </summary>
  /// <param name = "cancellationToken">A token that can be used to cancel the invocation of this method.</param>
  public async Task<long> QueryMessageSize(CancellationToken cancellationToken) {
    RTKCheck();
    if (!disposed) await QueryMessageSizeGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      long retval = await obj.GetMessageSizeAsync();
      return retval;
    }
    catch (EngineException ex) {
      CheckCancelException(ex);
      throw new GardeLiaPopException(ex);
    } finally {
      obj.c(CancellationToken.None);
      if (!disposed) QueryMessageSizeGuard.Release();
    }
  }

  private readonly SemaphoreSlim QueryMessageUIDGuard = new SemaphoreSlim(1,1);

  /// <summary>
  ///   Requests the UID for the current message.
  /// </summary>
  public Task<string> QueryMessageUID() {
    return QueryMessageUID(CancellationToken.None);
  }
  /// <summary>
  ///   Requests the UID for the current message.
  /// </summary>
  /// <param name = "cancellationToken">A token that can be used to cancel the invocation of this method.</param>
  public async Task<string> QueryMessageUID(CancellationToken cancellationToken) {
    RTKCheck();
    if (!disposed) await QueryMessageUIDGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      string retval = await obj.ReadUniqueIdAsync();
      return retval;
    }
    catch (EngineException ex) {
      CheckCancelException(ex);
      throw new GardeLiaPopException(ex);
    } finally {
      obj.c(CancellationToken.None);
      if (!disposed) QueryMessageUIDGuard.Release();
    }
  }

  private readonly SemaphoreSlim QueryTotalSizeGuard = new SemaphoreSlim(1,1);

  /// <summary>
  ///   Request the total size in octets of all the messages on the server.
  /// </summary>
  public Task<long> QueryTotalSize() {
    return QueryTotalSize(CancellationToken.None);
  }
  /// <summary>
  ///   Request the total size in octets of all the messages on the server.
  /// </summary>
  /// <param name = "cancellationToken">A token that can be used to cancel the invocation of this method.</param>
  public async Task<long> QueryTotalSize(CancellationToken cancellationToken) {
    RTKCheck();
    if (!disposed) await QueryTotalSizeGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      long retval = await obj.GetMailboxSizeTotalAsync();
      return retval;
    }
    catch (EngineException ex) {
      CheckCancelException(ex);
      throw new GardeLiaPopException(ex);
    } finally {
      obj.c(CancellationToken.None);
      if (!disposed) QueryTotalSizeGuard.Release();
    }
  }

  private readonly SemaphoreSlim ResetGuard = new SemaphoreSlim(1,1);

  /// <summary>
  ///   Resets the mailbox.
  /// </summary>
  public Task Reset() {
    return Reset(CancellationToken.None);
  }
  /// <summary>
  ///   Resets the mailbox.
  /// </summary>
  /// <param name = "cancellationToken">A token that can be used to cancel the invocation of this method.</param>
  public async Task Reset(CancellationToken cancellationToken) {
    RTKCheck();
    if (!disposed) await ResetGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      await obj.SendQuitAsync();
    }
    catch (EngineException ex) {
      CheckCancelException(ex);
      throw new GardeLiaPopException(ex);
    } finally {
      obj.c(CancellationToken.None);
      if (!disposed) ResetGuard.Release();
    }
  }

  private readonly SemaphoreSlim RetrieveGuard = new SemaphoreSlim(1,1);

  /// <summary>
  ///   Retrieves the current message.
  /// </summary>
  /// <remarks>
  ///   This method retrieves the current message and stores it.  If <see cref="LocalFile" /> is set to an empty string then the message is stored in <see cref="MessageText" />.  Otherwise the message is stored in the file specified by <see cref="LocalFile" />.
  /// </remarks>
  public Task Retrieve() {
    return Retrieve(CancellationToken.None);
  }
  /// <summary>
  ///   Retrieves the current message.
  /// </summary>
  /// <remarks>
  ///   This method retrieves the current message and stores it.  If <see cref="LocalFile" /> is set to an empty string then the message is stored in <see cref="MessageText" />.  Otherwise the message is stored in the file specified by <see cref="LocalFile" />.
  /// </remarks>
  /// <param name = "cancellationToken">A token that can be used to cancel the invocation of this method.</param>
  public async Task Retrieve(CancellationToken cancellationToken) {
    RTKCheck();
    if (!disposed) await RetrieveGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      await obj.LoadMessageStatsAsync();
    }
    catch (EngineException ex) {
      CheckCancelException(ex);
      throw new GardeLiaPopException(ex);
    } finally {
      obj.c(CancellationToken.None);
      if (!disposed) RetrieveGuard.Release();
    }
  }

  private readonly SemaphoreSlim RetrieveHeadersGuard = new SemaphoreSlim(1,1);

  /// <summary>
  ///   Retrieves the headers for the current message.
  /// </summary>
  public Task RetrieveHeaders() {
    return RetrieveHeaders(CancellationToken.None);
  }
  /// <summary>
  ///   Retrieves the headers for the current message.
  /// </summary>
  /// <param name = "cancellationToken">A token that can be used to cancel the invocation of this method.</param>
  public async Task RetrieveHeaders(CancellationToken cancellationToken) {
    RTKCheck();
    if (!disposed) await RetrieveHeadersGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      await obj.RetrieveWithLimitAsync();
    }
    catch (EngineException ex) {
      CheckCancelException(ex);
      throw new GardeLiaPopException(ex);
    } finally {
      obj.c(CancellationToken.None);
      if (!disposed) RetrieveHeadersGuard.Release();
    }
  }

  private readonly SemaphoreSlim SendCommandGuard = new SemaphoreSlim(1,1);

  /// <summary>
  ///   Sends a command to the mail server.
  /// </summary>
  /// <param name = "command">Command and parameters to send to the POP mail server.</param>
  public Task SendCommand(string command) {
    return SendCommand(command, CancellationToken.None);
  }
  /// <summary>
  ///   Sends a command to the mail server.
  /// </summary>
  /// <param name = "command">Command and parameters to send to the POP mail server.</param>
  /// <param name = "cancellationToken">A token that can be used to cancel the invocation of this method.</param>
  public async Task SendCommand(string command, CancellationToken cancellationToken) {
    RTKCheck();
    if (!disposed) await SendCommandGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      await obj.SendRawAsync(command);
    }
    catch (EngineException ex) {
      CheckCancelException(ex);
      throw new GardeLiaPopException(ex);
    } finally {
      obj.c(CancellationToken.None);
      if (!disposed) SendCommandGuard.Release();
    }
  }

  private readonly SemaphoreSlim SetMessageStreamGuard = new SemaphoreSlim(1,1);

  /// <summary>
  ///   Sets a .NET Stream to store response (message) data for subsequently sent commands.
  /// </summary>
  /// <param name = "messageStream">Several supported streams include FileStream, MemoryStream, and so forth.</param>
  public Task SetMessageStream(System.IO.Stream messageStream) {
    return SetMessageStream(messageStream, CancellationToken.None);
  }
  /// <summary>
  ///   Sets a .NET Stream to store response (message) data for subsequently sent commands.
  /// </summary>
  /// <param name = "messageStream">Several supported streams include FileStream, MemoryStream, and so forth.</param>
  /// <param name = "cancellationToken">A token that can be used to cancel the invocation of this method.</param>
  public async Task SetMessageStream(System.IO.Stream messageStream, CancellationToken cancellationToken) {
    RTKCheck();
    if (!disposed) await SetMessageStreamGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      await obj.ProcessLineAsync((StreamAdapter)messageStream);
    }
    catch (EngineException ex) {
      CheckCancelException(ex);
      throw new GardeLiaPopException(ex);
    } finally {
      obj.c(CancellationToken.None);
      if (!disposed) SetMessageStreamGuard.Release();
    }
  }

  #endregion

  #region Public Instance Properties

  /// <summary>
  ///   This property includes the authentication mechanism to be used when connecting to the mail server.
  /// </summary>
  [DefaultValue(PopAuthMechanisms.amUserPassword)]
  [Category("POP")]
  [Description("This property includes the authentication mechanism to be used when connecting to the mail server.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public PopAuthMechanisms AuthMechanism
  {
    get {
      try {
        // The cast assumes the engine's integer values line up with the enum members. An
        // out-of-range value is returned as an undefined enum value without any error.
        return (PopAuthMechanisms) obj.i();
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }

    set {
      try {
        // The enum's numeric value is passed to the engine, so reordering PopAuthMechanisms
        // members changes what is sent.
        obj.bZ((int) value);
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  ///   This shows whether the component is connected.
  /// </summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(false)]
  [Category("POP")]
  [Description("This shows whether the component is connected.")]
  public bool Connected
  {
    get {
      try {
        return this.obj.ax();
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  ///   A set of properties related to firewall access.
  /// </summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("POP")]
  [Description("A set of properties related to firewall access.")]
  public Firewall Firewall
  {
    get {
      try {
        FirewallSettings2 retval = obj.mA();
        // A new wrapper is created on every read. Changes made to the returned object reach the
        // engine only if that object shares its state, so assigning the property back is the way
        // to apply changes.
        return (retval == null) ? null : new Firewall(retval);
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }

    set {
      try {
        obj.jK((value == null) ? null : value.Unwrap());
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  /// Used by the designer serializer, which discovers it by name. It must stay named
  /// ShouldSerialize plus the property name.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeFirewall()
  {
    return (this.Firewall != null);
  }

  /// <summary>
  ///   The current status of the component.
  /// </summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(true)]
  [Category("POP")]
  [Description("The current status of the component.")]
  [ReadOnly(true)]
  public bool Idle
  {
    get {
      try {
        return this.obj.IsIdle();
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  ///   This property instructs the component to include the headers in the <see cref="MessageText">MessageText</see> and <see cref="LocalFile">LocalFile</see>.
  /// </summary>
  [Category("POP")]
  [Description("This property instructs the component to include the headers in the MessageText and LocalFile.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(false)]
  public bool IncludeHeaders
  {
    get {
      try {
        return this.obj.GetIncludeHeaders();
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }

    set {
      try {
        this.obj.SetIncludeHeaders(value);
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  ///   The last reply from the server.
  /// </summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue("")]
  [Category("POP")]
  [Description("The last reply from the server.")]
  [ReadOnly(true)]
  public string LastReply
  {
    get {
      try {
        return ((FileAttachable)obj).F();
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  ///   This property includes the path to a local file to download the message body. If the file exists, it is overwritten (optional).
  /// </summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue("")]
  [Category("POP")]
  [Description("This property includes the path to a local file to download the message body. If the file exists, it is overwritten (optional).")]
  public string LocalFile
  {
    get {
      try {
        return this.obj.bI();
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }

    set {
      try {
        this.obj.Jy(value);
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  ///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
  /// </summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue("")]
  [Category("POP")]
  [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
  public string LocalHost
  {
    get {
      try {
        return this.obj.xZ();
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }

    set {
      try {
        this.obj.xm(value);
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  ///   This property includes the server port for POP (default 110).
  /// </summary>
  [DefaultValue(110)]
  [Category("POP")]
  [Description("This property includes the server port for POP (default 110).")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public int MailPort
  {
    get {
      try {
        return this.obj.GetServerPort();
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }

    set {
      try {
        this.obj.SetServerPort(value);
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  ///   This property includes the name or address of a mail server (internet post office server).
  /// </summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue("")]
  [Category("POP")]
  [Description("This property includes the name or address of a mail server (internet post office server).")]
  public string MailServer
  {
    get {
      try {
        return this.obj.GetServerName();
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }

    set {
      try {
        this.obj.SetHostName(value);
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  ///   This property includes the maximum number of message lines other than headers to retrieve.
  /// </summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(0)]
  [Category("POP")]
  [Description("This property includes the maximum number of message lines other than headers to retrieve.")]
  public int MaxLines
  {
    get {
      try {
        return this.obj.GetMaxLines();
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }

    set {
      try {
        this.obj.SetMaxLines(value);
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  ///   This property provides the raw message content as a byte array.
  /// </summary>
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  [Description("This property provides the raw message content.")]
  [Category("POP")]
  public byte[] MessageB
  {
    get {
      try {
        return this.obj.GetBodyBytes();
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  ///   This property provides the raw message content as a string.
  /// </summary>
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  [Description("This property provides the raw message content.")]
  [Category("POP")]
  public string Message
  {
    get {
      try {
        // Decodes the same bytes that MessageB returns, using the engine's current charset.
        // Changing that charset changes this string for the same message.
        return TextCodec.i(this.obj.GetBodyBytes(), obj.p());
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  ///   This property includes the value of the CC header of the last retrieved message.
  /// </summary>
  [Category("POP")]
  [Description("This property includes the value of the CC header of the last retrieved message.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue("")]
  [ReadOnly(true)]
  public string MessageCc
  {
    get {
      try {
        return this.obj.GetCc();
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  ///   This property includes the number of messages in the mailbox.
  /// </summary>
  [Category("POP")]
  [Description("This property includes the number of messages in the mailbox.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(0)]
  [ReadOnly(true)]
  public int MessageCount
  {
    get {
      try {
        return this.obj.GetMessageCount();
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  ///   This property includes the value of the date header of the last retrieved message.
  /// </summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("POP")]
  [Description("This property includes the value of the date header of the last retrieved message.")]
  [DefaultValue("")]
  [ReadOnly(true)]
  public string MessageDate
  {
    get {
      try {
        return this.obj.GetDate();
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  ///   This property includes the value of the from header of the last retrieved message.
  /// </summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("POP")]
  [Description("This property includes the value of the from header of the last retrieved message.")]
  [DefaultValue("")]
  [ReadOnly(true)]
  public string MessageFrom
  {
    get {
      try {
        return this.obj.GetFrom();
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  ///   This property includes a collection of the message headers as retrieved from the server.
  /// </summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("POP")]
  [Description("This property includes a collection of the message headers as retrieved from the server.")]
  public HeaderList MessageHeaders
  {
    get {
      try {
        // A new collection wrapper is built on each read, so reading twice gives two distinct
        // objects over the engine's list.
        return new HeaderList(this.obj.GetHeaderList(), true);
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  ///   This property includes a string representation of the full headers of the message as retrieved from the server.
  /// </summary>
  [Category("POP")]
  [Description("This property includes a string representation of the full headers of the message as retrieved from the server.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue("")]
  [ReadOnly(true)]
  public string MessageHeadersString
  {
    get {
      try {
        return this.obj.GetHeaderText();
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  ///   This property includes the current (selected) message.
  /// </summary>
  /// <remarks>
  ///   This property selects the message that subsequent method calls will reference.
  /// </remarks>
  [Category("POP")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(true)]
  [DefaultValue(1)]
  [Description("This property includes the current (selected) message.")]
  public int MessageNumber
  {
    get {
      try {
        return this.obj.GetCurrentMessageNumber();
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }

    set {
      try {
        this.obj.SetCurrentMessageNumber(value);
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  ///   This property includes a collection of recipients for the current message.
  /// </summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("POP")]
  [Description("This property includes a collection of recipients for the current message.")]
  public MessageRecipientList MessageRecipients
  {
    get {
      try {
        // As with MessageHeaders, each read builds a new wrapper around the engine's recipient
        // list.
        return new MessageRecipientList(this.obj.GetRecipients(), true);
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  ///   This property includes the value of the Reply-To header of the last retrieved message.
  /// </summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("POP")]
  [Description("This property includes the value of the Reply-To header of the last retrieved message.")]
  [DefaultValue("")]
  [ReadOnly(true)]
  public string MessageReplyTo
  {
    get {
      try {
        return this.obj.GetReplyTo();
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  ///   This property includes the value of the Subject header of the last retrieved message.
  /// </summary>
  [Category("POP")]
  [Description("This property includes the value of the Subject header of the last retrieved message.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue("")]
  [ReadOnly(true)]
  public string MessageSubject
  {
    get {
      try {
        return this.obj.GetSubject();
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  ///   This property includes the full text of the message as retrieved from the server.
  /// </summary>
  [Category("POP")]
  [Description("This property includes the full text of the message as retrieved from the server.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue("")]
  [ReadOnly(true)]
  public string MessageText
  {
    get {
      try {
        return this.obj.GetBodyText();
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  ///   This property includes the value of the To header of the last retrieved message.
  /// </summary>
  [Category("POP")]
  [Description("This property includes the value of the To header of the last retrieved message.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue("")]
  [ReadOnly(true)]
  public string MessageTo
  {
    get {
      try {
        return this.obj.GetTo();
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  ///   This property includes the password for the mailbox user.
  /// </summary>
  [Category("POP")]
  [Description("This property includes the password for the mailbox user.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue("")]
  public string Password
  {
    get {
      try {
        return this.obj.GetPassword();
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }

    set {
      try {
        this.obj.SetPassword(value);
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  ///   Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
  /// </summary>
  [Category("POP")]
  [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public Certificate SSLAcceptServerCert
  {
    get {
      try {
        CertificateHandle2 retval = obj.xj();
        return (retval == null) ? null : new Certificate(retval);
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
    set {
      try {
        obj.jx((value == null) ? null : value.Unwrap());
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  /// Only written by the designer when a certificate is set. Reading the getter here may call into
  /// the engine at design time.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLAcceptServerCert() {
    return (SSLAcceptServerCert != null);
  }

  /// <summary>
  ///   The certificate to be used during SSL negotiation.
  /// </summary>
  [Category("POP")]
  [Description("The certificate to be used during SSL negotiation.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public Certificate SSLCert
  {
    get {
      try {
        CertificateHandle2 retval = obj.xg();
        return (retval == null) ? null : new Certificate(retval);
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }

    set {
      try {
        obj.jj((value == null) ? null : value.Unwrap());
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLCert() {
    return (SSLCert != null);
  }

  /// <summary>
  ///   This specifies the SSL/TLS implementation to use.
  /// </summary>
  [Category("POP")]
  [Description("This specifies the SSL/TLS implementation to use.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(PopSSLProviders.sslpAutomatic)]
  public PopSSLProviders SSLProvider {
    get {
      try {
        return (PopSSLProviders)this.obj.xo();
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
    set {
      try {
        // The enum is sent as its integer value, so the member order of PopSSLProviders must match
        // what the engine expects.
        obj.js((int) value);
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  ///   The server certificate for the last established connection.
  /// </summary>
  [Category("POP")]
  [Description("The server certificate for the last established connection.")]
  [Browsable(true)]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public Certificate SSLServerCert
  {
    get {
      try {
        CertificateHandle2 retval = obj.mD();
        return (retval == null) ? null : new Certificate(retval);
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  /// The server certificate is runtime-only, so the designer never writes it into generated code.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLServerCert() {
    return false;
  }

  /// <summary>
  ///   Determines how the component starts the SSL negotiation.
  /// </summary>
  [Category("POP")]
  [Description("Determines how the component starts the SSL negotiation.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(PopSSLStartModes.sslAutomatic)]
  public PopSSLStartModes SSLStartMode {
    get {
      try {
        return (PopSSLStartModes)this.obj.DT();
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }

    set {
      try {
        // The same numeric coupling applies to PopSSLStartModes.
        this.obj.sh((int) value);
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  ///   A timeout for the component.
  /// </summary>
  /// <remarks>
  ///   A timeout for the component. The component will time out if an operation exceeds the Timeout period.
  /// </remarks>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("POP")]
  [Description("A timeout for the component.")]
  [DefaultValue(60)]
  public int Timeout
  {
    get {
      try {
        return ((ITimeoutProvider)this.obj).o();
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
    set {
      try {
        this.obj.U(value);
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  /// <summary>
  ///   This property includes the user identifier for the mailbox.
  /// </summary>
  [Category("POP")]
  [Description("This property includes the user identifier for the mailbox.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue("")]
  public string User
  {
    get {
      try {
        return this.obj.GetUserName();
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }

    set {
      try {
        this.obj.SetUserName(value);
      }
      catch (EngineException ex) {
        throw new GardeLiaPopException(ex);
      }
    }
  }

  [Description ("Gets or sets an object that can be used to synchronize access to this component.")]
  [Browsable (false)]
  [DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
  public object SyncRoot {
    // Gets and sets go straight to the engine. This object is separate from the syncObj used
    // internally for event marshalling.
    get {
      return obj.X();
    }
    set {
      obj.m(value);
    }
  }

  #endregion
}

}
#pragma warning restore 1591
