/*
 * Runs a named-pipe server as a designer component on top of a PipeServer2 engine, which does the
 * actual pipe work. The constructor builds the engine with this object as its callback target and
 * a shared lock object, applies defaults, and then runs a license check by one of three routes.
 * The engine calls the Fire methods to raise the Connected, DataIn, Disconnected, Error and
 * ReadyToSend events; exceptions from handlers are caught, wrapped and reported back. Public
 * methods generally run RTKCheck first and then forward to the engine, translating
 * ServiceException into RalsaZaException. PipeServerExtraValues supplies the License object that
 * LicenseManager.Validate asks for.
 */
using System;
using System.ComponentModel;
using System.Threading;
using AeadCipher;
using Transport.Streams;

namespace nsoftware.RalsaZa {
#region PipeServer

/// <summary>
/// Component wrapper over PipeServer2. Every public member forwards to it, and wrapper members
/// rethrow ServiceException as RalsaZaException so callers see one exception type.
/// </summary>
[DefaultEvent("OnReadyToSend")]
[LicenseProvider(typeof(PipeServerExtraValues))]
public class PipeServer : Component, IConnectionNotifier {
  /// <summary>
  /// Key object for LicenseManager.LockContext and UnlockContext; the same instance must be passed
  /// to both so the context swap in the constructor can be undone.
  /// </summary>
  private static readonly object licenseManagerLock = new object();
  /// <summary>
  /// Static and read first by GetHttpContext; when null, GetHttpContextBase is consulted instead.
  /// </summary>
  private static object httpCtx = null;

  /// <summary>
  /// Engine that owns the pipes and connections; it is constructed with this instance so it can
  /// call the Fire methods back.
  /// </summary>
  private PipeServer2 obj;
  
  /// <summary>
  /// Lock object handed to the engine and also locked and waited on by InvokeEvent, so event
  /// marshalling and engine work use one monitor.
  /// </summary>
  private object syncObj;

  /// <summary>
  /// Runtime key; null means none was supplied, and the RuntimeLicense getter fills it lazily.
  /// </summary>
  private string rtk;
  /// <summary>
  /// Set only after CheckRuntimeKey returns, so the key is checked once per instance; if the check
  /// throws, the flag stays false and the next call checks again.
  /// </summary>
  private bool rtk_pass;

  /// <summary>
  /// When non-null and not the current thread's context, the Fire methods hand handlers to
  /// InvokeEvent; otherwise handlers run on the engine's calling thread.
  /// </summary>
  private SynchronizationContext invoker;
  
  /// <summary>
  /// Any exception from the lookup is swallowed and reported as null, which steers the constructor
  /// away from the context-swap path.
  /// </summary>
  private static object GetHttpContext() {
    try {
      return httpCtx ?? GetHttpContextBase();
    } catch {
      return null;
    }
  }
  
  private static object GetHttpContextBase() {
    return null;
  }
  
  #region Constructors
  /// <summary>
  /// Chains to the full constructor with no container and no runtime key, so licensing goes through
  /// LicenseManager.
  /// </summary>
  public PipeServer() : this((IContainer)null, (string)null) {
  }

  public PipeServer(string rtk) : this((IContainer)null, rtk) {
  }
  public PipeServer(IContainer container) : this(container, (string)null) {
  }

  /// <summary>
  /// The component joins the container first, then the engine is built and configured, and
  /// licensing runs last.
  /// </summary>
  public PipeServer(IContainer container, string rtk) {
    if (container != null) {
      container.Add(this);
    }
    // The defaults match the DefaultValue attributes on the matching properties, so a designer
    // does not serialize values that are left unchanged; a ServiceException from any step ends
    // setup at that point without failing construction.
    try {
      syncObj = new object();
      obj = new PipeServer2(this, syncObj);
      obj.SetProductName("RalsaZa");
      obj.SetBuildNumber("9716");
      obj.SetDefaultEOL(new byte[0]);
      obj.SetLineLength(2048);
      obj.SetDefaultSingleLineMode(false);
      obj.SetDefaultTimeout(0);
      obj.SetPipeName("");
    }
    catch (ServiceException) {
    }
    // An explicit key is stored and checked at once, and the return skips LicenseManager entirely,
    // so lob stays null on this route.
    if (rtk != null) {
      this.rtk = rtk;
      RTKCheck();
      return;
    }
    // Runtime path used only when an HTTP context object is found: a RuntimeLicenseContext is
    // swapped in under a lock on the LicenseManager type, Validate runs, and the finally block
    // unlocks and restores the previous context. The License returned is discarded and any
    // exception is swallowed, so lob stays null here as well.
    if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
      lock (typeof(System.ComponentModel.LicenseManager)) {
        var oldContext = System.ComponentModel.LicenseManager.CurrentContext;
        try {
          System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();          
          System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
          System.ComponentModel.LicenseManager.Validate(typeof(PipeServer), this);
          return;
        } catch (Exception) {
          return ;
        } finally {
          System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
          System.ComponentModel.LicenseManager.CurrentContext = oldContext;
        }
      }
    }

    // Default route: the License from Validate is kept in lob so MyDispose can release it; a
    // validation failure leaves the constructor as an exception.
    lob = System.ComponentModel.LicenseManager.Validate(typeof(PipeServer), this);
  }

  #pragma warning disable 0219
  [ParenthesizePropertyName(true)]
  [Editor("nsoftware.RalsaZa.AboutPipeServerTypeEditor, nsoftware.RalsaZa.Design, Version=24.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  [Description("Information about the component. Click to visit the product web page.")]
  [DefaultValue("RalsaZa 2024 - www.nsoftware.com")]
  public string About {
    // Returns a fixed text, and the setter ignores its value, so the property appears in a
    // designer without being changeable.
    get { return "RalsaZa 2024 [Build 9716]"; }
    set { ; }
  }
  #pragma warning restore 0219
  
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [DefaultValue("")]
  [Category("PipeServer")]
  [Description("Runtime license key (derived automatically from the development license).")]
  public string RuntimeLicense {
    get {
      // A stored non-empty key wins; otherwise LicenseHelper is asked once and its result cached
      // in rtk, with failures swallowed so the getter returns an empty string rather than null.
      if (rtk != null && rtk.Length > 0) return rtk;
      try {
        int flag = 0;
        rtk = LicenseHelper.GetRuntimeKey(12, typeof(PipeServer), ref flag);
      }
      catch (Exception) {
      }
      return rtk ?? "";
    }
    set {
      // Null or empty values leave rtk unchanged; "-" is the one value that clears it (it is first
      // stored, then set to null). Setting a key does not reset rtk_pass, so a new key is not
      // rechecked once a check has passed.
      if (value != null && value.Length > 0) rtk = value;
      if (value == "-") rtk = null;
    }
  }
  private void RTKCheck() {
    // Called at the start of Listening's setter and of most public methods; the first successful
    // check makes later calls return immediately.
    if (!rtk_pass) {
      LicenseHelper.CheckRuntimeKey(12, typeof(PipeServer), rtk);
      rtk_pass = true;
    }
  }
  #endregion Constructors

  #region Dispose
  private License lob;
  /// <summary>
  /// Releases the license first and then the engine; obj itself is left assigned.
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
  /// The finally block makes sure Component's own disposal still runs, removing the component from
  /// its container and raising Disposed, even if MyDispose throws.
  /// </summary>
  protected override void Dispose(bool disposing) {
    try {
      MyDispose();
    }   finally{
      base.Dispose(disposing);
    }
  }
  #endregion
  #region PipeServer Events

  public delegate void OnConnectedHandler(object sender, PipeServerConnectedEventArgs e);

  [Description("Fired immediately after a connection completes.")]
  public event OnConnectedHandler OnConnected;

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireConnected(string connectionId) {
    if (OnConnected != null) {
      PipeServerConnectedEventArgs e = new PipeServerConnectedEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionId = connectionId;
      try {
        // Marshalling happens only when an invoker is set and differs from the current context;
        // calling from the invoker's own context runs the handler inline and so avoids waiting on
        // itself.
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnConnected, e);
        } else {
          OnConnected(this, e);
        }
      }
      catch (Exception ex) {
        // A throwing handler does not propagate to the engine: it is wrapped with code -1, raised
        // to OnError through ReportEventError and passed to obj.ReportError.
        ServiceException ipwex = new ServiceException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
        ReportEventError(ipwex);
        obj.ReportError(ipwex);
      }
    }
  }
  
  public delegate void OnDataInHandler(object sender, PipeServerDataInEventArgs e);

  [Description("This event is fired when data come in.")]
  public event OnDataInHandler OnDataIn;

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireDataIn(string connectionId, byte[] text, bool EOL) {
    if (OnDataIn != null) {
      PipeServerDataInEventArgs e = new PipeServerDataInEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionId = connectionId;
      e._TextB = text;
      e._EOL = EOL;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnDataIn, e);
        } else {
          OnDataIn(this, e);
        }
      }
      catch (Exception ex) {
        ServiceException ipwex = new ServiceException(ex, -1, "An unhandled error occurred in the DataIn event handler: " + ex.Message);
        ReportEventError(ipwex);
        obj.ReportError(ipwex);
      }
    }
  }
  
  public delegate void OnDisconnectedHandler(object sender, PipeServerDisconnectedEventArgs e);

  [Description("Fires when a client disconnects.")]
  public event OnDisconnectedHandler OnDisconnected;

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireDisconnected(string connectionId) {
    if (OnDisconnected != null) {
      PipeServerDisconnectedEventArgs e = new PipeServerDisconnectedEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionId = connectionId;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnDisconnected, e);
        } else {
          OnDisconnected(this, e);
        }
      }
      catch (Exception ex) {
        ServiceException ipwex = new ServiceException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
        ReportEventError(ipwex);
        obj.ReportError(ipwex);
      }
    }
  }
  
  public delegate void OnErrorHandler(object sender, PipeServerErrorEventArgs e);

  [Description("This event fires information about errors during data delivery.")]
  public event OnErrorHandler OnError;

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(string connectionId, int errorCode, string description) {
    if (OnError != null) {
      PipeServerErrorEventArgs e = new PipeServerErrorEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionId = connectionId;
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnError, e);
        } else {
          OnError(this, e);
        }
      }
      catch (Exception ex) {
        ServiceException ipwex = new ServiceException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        obj.ReportError(ipwex);
      }
    }
  }
  
  public delegate void OnReadyToSendHandler(object sender, PipeServerReadyToSendEventArgs e);

  [Description("Fired when the component is ready to send data.")]
  public event OnReadyToSendHandler OnReadyToSend;

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireReadyToSend(string connectionId) {
    if (OnReadyToSend != null) {
      PipeServerReadyToSendEventArgs e = new PipeServerReadyToSendEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionId = connectionId;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnReadyToSend, e);
        } else {
          OnReadyToSend(this, e);
        }
      }
      catch (Exception ex) {
        ServiceException ipwex = new ServiceException(ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex.Message);
        ReportEventError(ipwex);
        obj.ReportError(ipwex);
      }
    }
  }
  
  /// <summary>
  /// Calls OnError directly on the current thread, bypassing the invoker, and leaves ConnectionId
  /// and Charset unset in the args it builds.
  /// </summary>
  private void ReportEventError(ServiceException ce) {
    if (OnError != null) {
      PipeServerErrorEventArgs eea = new PipeServerErrorEventArgs();
      eea._ErrorCode = ce.GetErrorCode();
      eea._Description = ce.BuildMessage();
      OnError(this, eea);
    }
  }

  #endregion PipeServer Events

  #region Shared Event Methods
  /// <summary>
  /// If set to a valid Control, all event calls are synchronized through it.
  /// </summary>
  [Browsable(true)]
  [Description("If set to a valid Control, all event calls are synchronized through it.")]
  [DefaultValue(null)]
  public SynchronizationContext InvokeThrough {
    // Both accessors throw, so the invoker field cannot be set through this property.
    get { throw new RalsaZaException("InvokeThrough is not supported in net6.0", null, "PipeServer"); }
    set { throw new RalsaZaException("InvokeThrough is not supported in net6.0", null, "PipeServer"); }
  }

  /// <summary>
  /// Makes a marshalled event synchronous: the handler is posted to the invoker, and the caller
  /// holds syncObj and polls in 10 ms steps until the posted callback finishes.
  /// </summary>
  private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
    lock (syncObj) {
      var finished = false;
      invoker.Post((obj) => {
        try {
          onEventDelegate.DynamicInvoke(this, onEventArgs);
        } finally {
          // Setting finished in a finally block ends the wait even when the handler throws.
          finished = true;
        }
      }, null);
      while (!finished) {
        PlatformHelper.WaitTimed(syncObj, 10);
      }
    }
  }
  #endregion

  /// <summary>
  ///  Gets or sets an object that can be used to synchronize access to this component.
  /// </summary>
  [Browsable(false)]
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public object SyncRoot {
    // Both accessors forward to the engine, which holds the sync root itself.
    get { return obj.GetSyncRoot(); }
    set { obj.SetSyncRoot(value); }
  }

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("PipeServer")]
  [Description("A collection of currently connected clients.")]
  [Browsable(true)]
  public PipeConnectionMap Connections {
    get {
      try {
        // Each read builds a new PipeConnectionMap around the engine's current connections, so two
        // reads return different map objects.
        return new PipeConnectionMap(obj.GetConnections());
      }
      catch (ServiceException e) {
        throw new RalsaZaException(e, "PipeServer");
      }
    }
  }

  /// <summary>
  /// This property includes a default end-of-line (EOL) value to be used by incoming connections.
  /// </summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("PipeServer")]
  [Description("This property includes a default end-of-line (EOL) value to be used by incoming connections.")]
  public byte[] DefaultEOLB {
    get {
      try {
        // Returns the engine's array without a copy, while the setter below copies the caller's
        // array.
        return obj.GetDefaultEOL();
      }
      catch (ServiceException e) {
        throw new RalsaZaException(e, "PipeServer");
      }
    }
    set {
      try {
        obj.SetDefaultEOL(value != null ? (byte[])value.Clone() : null);
      }
      catch (ServiceException e) {
        throw new RalsaZaException(e, "PipeServer");
      }
    }
  }

  [Category("PipeServer")]
  [Description("This property includes a default end-of-line (EOL) value to be used by incoming connections.")]
  [DefaultValue("")]
  [Browsable(true)]
  public string DefaultEOL {
    get {
      try {
        // Decoding uses the engine's charset at read time; DefaultEOL and DefaultEOLB are two
        // views of the same stored bytes.
        return TextCodec.Decode(obj.GetDefaultEOL(), obj.GetCharset());
      }
      catch (ServiceException e) {
        throw new RalsaZaException(e, "PipeServer");
      }
    }
    set {
      try {
        // Bytes are encoded with the charset in effect when the property is set.
        obj.SetDefaultEOL(TextCodec.Encode(value, obj.GetCharset()));
      }
      catch (ServiceException e) {
        throw new RalsaZaException(e, "PipeServer");
      }
    }
  }

  public void SetDefaultEOL(byte[] value, int offset, int length) {
    try {
      // Only the given range reaches the engine; for value {13, 10, 0}, offset 0 and length 2, the
      // default EOL becomes the first two bytes.
      obj.SetDefaultEOL(BufferHelper.Slice(value, offset, length));
    }
    catch (ServiceException e) {
      throw new RalsaZaException(e, "PipeServer");
    }
  }

  /// <summary>
  /// The property includes the default maximum line length value for inbound connections.
  /// </summary>
  [Category("PipeServer")]
  [Description("The property includes the default maximum line length value for inbound connections.")]
  [DefaultValue(2048)]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public int DefaultMaxLineLength {
    get {
      try {
        // Reads the same engine setting the constructor set to 2048 through SetLineLength.
        return obj.GetLineLength();
      }
      catch (ServiceException e) {
        throw new RalsaZaException(e, "PipeServer");
      }
    }
    set {
      try {
        obj.SetLineLength(value);
      }
      catch (ServiceException e) {
        throw new RalsaZaException(e, "PipeServer");
      }
    }
  }

  /// <summary>
  /// This property tells the component whether or not to treat new connections as line oriented.
  /// </summary>
  [Category("PipeServer")]
  [Description("This property tells the component whether or not to treat new connections as line oriented.")]
  [DefaultValue(false)]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public bool DefaultSingleLineMode {
    get {
      try {
        return obj.IsDefaultSingleLineMode();
      }
      catch (ServiceException e) {
        throw new RalsaZaException(e, "PipeServer");
      }
    }
    set {
      try {
        obj.SetDefaultSingleLineMode(value);
      }
      catch (ServiceException e) {
        throw new RalsaZaException(e, "PipeServer");
      }
    }
  }

  /// <summary>
  /// This property includes an initial timeout value to be used by incoming connections.
  /// </summary>
  [Category("PipeServer")]
  [Description("This property includes an initial timeout value to be used by incoming connections.")]
  [DefaultValue(0)]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public int DefaultTimeout {
    get {
      try {
        return obj.GetDefaultTimeout();
      }
      catch (ServiceException e) {
        throw new RalsaZaException(e, "PipeServer");
      }
    }
    set {
      try {
        obj.SetDefaultTimeout(value);
      }
      catch (ServiceException e) {
        throw new RalsaZaException(e, "PipeServer");
      }
    }
  }

  /// <summary>
  /// If True, the component accepts incoming connections.
  /// </summary>
  [Category("PipeServer")]
  [Description("If True, the component accepts incoming connections.")]
  [DefaultValue(false)]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public bool Listening {
    get {
      try {
        return obj.IsListening();
      }
      catch (ServiceException e) {
        throw new RalsaZaException(e, "PipeServer");
      }
    }
    set {
      // Only the setter checks the runtime key; reading the listening state does not.
      RTKCheck();
      try {
        obj.SetListening(value);
      }
      catch (ServiceException e) {
        throw new RalsaZaException(e, "PipeServer");
      }
    }
  }

  /// <summary>
  /// The name of the pipe.
  /// </summary>
  [Category("PipeServer")]
  [Description("The name of the pipe.")]
  [DefaultValue("")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public string PipeName {
    get {
      try {
        return obj.GetPipeName();
      }
      catch (ServiceException e) {
        throw new RalsaZaException(e, "PipeServer");
      }
    }
    set {
      try {
        obj.SetPipeName(value);
      }
      catch (ServiceException e) {
        throw new RalsaZaException(e, "PipeServer");
      }
    }
  }

  #region Methods

  /// <summary>
  /// The fixed keys are answered before RTKCheck, so they do not depend on the runtime key check; a
  /// null argument passes the equality tests and then throws NullReferenceException at StartsWith.
  /// </summary>
  public string Config(string configurationString) {
    if (configurationString == "NodeID") {
      return MachineIdentity.GetNodeId();
    }
    if (configurationString == "BuildInfo") {
      return "24.0.9716";
    }
    if (configurationString == "MajorVersion") {
      return "24";
    }
    if (configurationString == "LicenseInfo") {
      return LicenseHelper.GetLicenseInfo(12, typeof(PipeServer), rtk, "");
    }
    if (configurationString.StartsWith("SetEditionAndPlat=", System.StringComparison.InvariantCulture)) {
      // The text after the prefix goes to LicenseHelper, and an empty string is returned without
      // reaching the engine.
      LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
      return "";
    }
    // Matches after trimming and ignoring case, provided an '=' follows position 0; for example "
    // usefipscompliantapi=true" matches, while "UseFIPSCompliantAPI" alone does not. After
    // applying the setting, the string is still passed on to the engine.
    if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", System.StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
      LicenseHelper.ApplyFipsSetting(rtk);
    }
    RTKCheck();
    try {
      return obj.Config(configurationString);
    } catch (ServiceException e) {
      throw new RalsaZaException(e, "PipeServer");
    }
  }  
  /// <summary>
  /// Maps to the engine's ShutdownConnection for the given connection id.
  /// </summary>
  public void Disconnect(string connectionId) {
    RTKCheck();
    try {
      obj.ShutdownConnection(connectionId);
    } catch (ServiceException e) {
      throw new RalsaZaException(e, "PipeServer");
    }
  }

  public void DoEvents() {
    RTKCheck();
    try {
      // Forwards to the engine's WaitBriefly.
      obj.WaitBriefly();
    } catch (ServiceException e) {
      throw new RalsaZaException(e, "PipeServer");
    }
  }

  public void Interrupt(string connectionId) {
    RTKCheck();
    try {
      // Maps to InterruptConnection on the engine.
      obj.InterruptConnection(connectionId);
    } catch (ServiceException e) {
      throw new RalsaZaException(e, "PipeServer");
    }
  }

  public void Send(string connectionId, byte[] text) {
    RTKCheck();

    try {
      // Goes to SendBytesTo, while SendBytes goes to SendDataTo; this wrapper adds no difference
      // between the two.
      obj.SendBytesTo(connectionId, text);
    } catch (ServiceException e) {
      throw new RalsaZaException(e, "PipeServer");
    }
  }

  public void SendBytes(string connectionId, byte[] data) {
    RTKCheck();
    try {
      obj.SendDataTo(connectionId, data);
    } catch (ServiceException e) {
      throw new RalsaZaException(e, "PipeServer");
    }
  }
  public void SendBytes(string connectionId, byte[] data, int offset, int lenData) {
    RTKCheck();
    try {
      // The range is taken with BufferHelper.Slice before sending, so offset and lenData select
      // which part of data is sent.
      obj.SendDataTo(connectionId, BufferHelper.Slice(data, offset, lenData));
    } catch (ServiceException e) {
      throw new RalsaZaException(e, "PipeServer");
    }
  }

  public void SendFile(string connectionId, string fileName) {
  
    RTKCheck();

    try {
      // Only the file name is passed; opening and reading the file are left to the engine's
      // SendFileTo.
      obj.SendFileTo(connectionId, fileName);
    } catch (ServiceException e) {
      throw new RalsaZaException(e, "PipeServer");
    }
  }

  public void SendLine(string connectionId, string text) {
    RTKCheck();

    try {
      // The string goes to the engine's SendLineTo as given; no terminator is added in this class.
      obj.SendLineTo(connectionId, text);
    } catch (ServiceException e) {
      throw new RalsaZaException(e, "PipeServer");
    }
  }

  public void SendText(string connectionId, string text) {
    RTKCheck();

    try {
      obj.SendTextTo(connectionId, text);
    } catch (ServiceException e) {
      throw new RalsaZaException(e, "PipeServer");
    }
  }
  public void SetUploadStream(string connectionId, System.IO.Stream stream) {
    RTKCheck();

    try {
      // The caller's stream is wrapped with ChunkStream.FromStream and queued through
      // SendStreamTo, so the transfer reads from that stream after this call returns control to
      // the engine.
      obj.SendStreamTo(connectionId, ChunkStream.FromStream(stream));
    } catch (ServiceException e) {
      throw new RalsaZaException(e, "PipeServer");
    }
  }

  public void Shutdown() {
    RTKCheck();
    try {
      // Forwards to CloseAll on the engine.
      obj.CloseAll();
    } catch (ServiceException e) {
      throw new RalsaZaException(e, "PipeServer");
    }
  }

  public void StartListening() {
    RTKCheck();
    try {
      // Forwards to the engine's StartListening.
      obj.StartListening();
    } catch (ServiceException e) {
      throw new RalsaZaException(e, "PipeServer");
    }
  }

  public void StopListening() {
    RTKCheck();
    try {
      // Forwards to the engine's StopListening.
      obj.StopListening();
    } catch (ServiceException e) {
      throw new RalsaZaException(e, "PipeServer");
    }
  }

  #endregion  
}

 #region PipeServerExtraValues
/// <summary>
/// License provider named in PipeServer's LicenseProvider attribute; LicenseManager.Validate calls
/// GetLicense on it.
/// </summary>
internal class PipeServerExtraValues : LicenseProvider {
  public PipeServerExtraValues() { }
  public override License GetLicense(LicenseContext context, Type type, object instance,bool allowExceptions){
    ValidatedLicense lic = null;
    // A null context yields no license.
    if (context == null) return null;
    // At runtime, a key saved in the context produces a license built from the key's
    // system-default-encoding bytes followed by a NUL byte, and the key is also copied into the
    // instance's RuntimeLicense; the cast assumes the instance is a PipeServer.
    if (context.UsageMode == LicenseUsageMode.Runtime) {
      string key = null;
      try {
        key = context.GetSavedLicenseKey(type, null);
      } catch (Exception) {}
      if (key != null) {
        lic = new ValidatedLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
        ((PipeServer)instance).RuntimeLicense = key;
      }
      if (lic != null) return lic;
    }

    // Reached at design time or when no key was saved: a runtime key from LicenseHelper is
    // recorded with SetSavedLicenseKey so a later runtime context can return it from
    // GetSavedLicenseKey.
    if (lic == null) {
      string rtk = null;
      try {
        int flag = 0;
        rtk = LicenseHelper.GetRuntimeKey(12, type, ref flag);
      }
      catch (Exception) {
      }
      if (rtk != null) {
        context.SetSavedLicenseKey(type, rtk);
      }
    }
    // The design-time route and a runtime context without a saved key both end here with a
    // ValidatedLicense built from null.
    return new ValidatedLicense(null);
  }
} 
#endregion

#endregion PipeServer


}
