namespace nsoftware.IPWorks {
using System;
using System.ComponentModel;
using System.Reflection.Emit;
using System.Threading;
using nsoftware.async.IPWorks;
using nsoftware.IPWorks;

/// <summary>
/// Filled only by RCP's Fire methods. Charset comes from the client and is not exposed.
/// </summary>
public class RCPConnectedEventArgs : EventArgs {
  internal string Charset;


  internal int _StatusCode;

  public int StatusCode {
    get { return _StatusCode; }
  }

  internal string _Description;

  public string Description {
    get { return _Description; }
  }

}

public class RCPConnectionStatusEventArgs : EventArgs {
  internal string Charset;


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

}

public class RCPDisconnectedEventArgs : EventArgs {
  internal string Charset;


  internal int _StatusCode;

  public int StatusCode {
    get { return _StatusCode; }
  }

  internal string _Description;

  public string Description {
    get { return _Description; }
  }

}

public class RCPErrorEventArgs : EventArgs {
  internal string Charset;


  internal int _ErrorCode;

  public int ErrorCode {
    get { return _ErrorCode; }
  }

  internal string _Description;

  public string Description {
    get { return _Description; }
  }

}

public class RCPProgressEventArgs : EventArgs {
  internal string Charset;


  internal int _PercentDone;

  public int PercentDone {
    get { return _PercentDone; }
  }

}

/// <summary>
///   The RCP component is used with REXEC or RSHELL.
/// </summary>
[DefaultEvent("OnProgress")]
[LicenseProvider(typeof(RCPExtraValues))]
public class RCP : Component, CertificateTools.IProgressListener {
private CertificateTools.RcpClient obj;
private Object syncObj;
private string rtk; // runtime key specific to each component
/// <summary>
/// Set only after VerifyRuntimeKey returns, so a check that throws is repeated on the next call.
/// </summary>
private bool rtk_pass;
private static readonly Object licenseManagerLock = new Object();
private static Object httpCtx = null;

/// <summary>
/// Any failure while looking up the context counts as no context.
/// </summary>
private static Object GetHttpContext() {
  try {
    return httpCtx ?? GetHttpContextBase();
  }
  catch {
    return null;
  }
}

private static Object GetHttpContextBase() {
  return null;
}

/// <summary>Creates an instance of the component.</summary>
public RCP() : this(null, null) {
}
/// <summary>Creates an instance of the component with a runtime key.</summary>
public RCP(string rtk) : this(null, rtk) {
}
/// <summary>Creates an instance of the component in a specific container.</summary>
public RCP(IContainer container) : this(container, null) {
}
/// <summary>Creates an instance of the component in a specific container and with a runtime key.</summary>
public RCP(IContainer container, string rtk) {
  if (container != null)
    container.Add(this);
  // These initial values match the DefaultValue attributes below: file mode 0600, rexec protocol
  // and timeout 60. A NativeException here is swallowed, so construction still goes on to the
  // license check.
  try {
    syncObj = new Object();
    obj = new CertificateTools.RcpClient(this, syncObj);
    obj.SetProductName("IPWorks");
    obj.SetBuildNumber("9785");
    obj.SetFileMode("0600");
    obj.SetLocalFile("");
    obj.SetLastResponse("");
    obj.SetProtocolMode((int)RCPProtocols.protRexec);
    obj.SetRemoteFile("");
    obj.SetRemoteHost("");
    obj.SetTimeout(60);
    obj.SetLocalPath("");
  }
  catch (CertificateTools.NativeException) {
  }
  // Licensing takes one of three paths. An explicit runtime key is verified at once and skips
  // LicenseManager. With an HTTP context at runtime, validation runs under a temporary context. In
  // every other case the validated license is kept in lob for disposal.
  if (rtk != null) {
    this.rtk = rtk;
    RTKCheck();
  }
  else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
    // Locking on the LicenseManager type serializes this swap with other code that locks it. The
    // previous context is restored in finally even if Validate throws, and validation failures on
    // this path are discarded.
    lock (typeof(LicenseManager)) {
      LicenseContext ctx = LicenseManager.CurrentContext;
      try {
        LicenseManager.CurrentContext = new CertificateTools.RuntimeLicenseContext();
        LicenseManager.LockContext(licenseManagerLock);
        LicenseManager.Validate(typeof(RCP), this);
      }
      catch (Exception) {
      }
      finally {
        LicenseManager.UnlockContext(licenseManagerLock);
        LicenseManager.CurrentContext = ctx;
      }
    }
  }
  else lob = LicenseManager.Validate(typeof(RCP), this);
}

/// <summary>This info box displays version information.</summary>
[ParenthesizePropertyName(true)]
[Editor("nsoftware.IPWorks.AboutRCPTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
[Description("Information about the component. Click to visit the product web page.")]
[DefaultValue("IPWorks 2026 - www.componentvendor.example")]
public string About {
  get { return "IPWorks 2026 [Build 9785]"; }
  // Assigned values are ignored, so designer-serialized text has no effect.
  set {}
}

/// <summary>The runtime license, derived from the development license. </summary>
[DefaultValue("")]
[Category("RCP")]
[Description("Runtime license key (derived automatically from the development license).")]
[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
public string RuntimeLicense {
  get {
    // A cached non-empty key is returned as is; otherwise one is derived and cached. Derivation
    // errors are swallowed and give an empty string, never null.
    if (rtk != null && rtk.Length > 0) return rtk;
    try {
      int x = 0;
      rtk = CertificateTools.LicenseHelper.GetRuntimeKey(45, typeof(RCP), ref x);
    } catch (Exception) { }
    return (rtk != null ? rtk : "");
  }
  set {
    // Null and empty values are ignored. "-" clears the key, so the next get derives it again.
    if (value != null && value.Length > 0) rtk = value;
    if (value == "-") rtk = null;
  }
}

private void RTKCheck() {
  if (!rtk_pass) {
    CertificateTools.LicenseHelper.VerifyRuntimeKey(45, typeof(RCP), rtk);
    rtk_pass = true;
  }
}
// cleanup class resources
private License lob;
/// <summary>
/// lob is set to null so a second dispose skips it. obj is not cleared, so its Dispose can run
/// again.
/// </summary>
private void MyDispose() {
  if (lob != null) {
    lob.Dispose();
    lob = null;
  }
  if (obj != null) obj.Dispose();
}

protected override void Dispose(bool disposing) {
  // base.Dispose runs even if releasing the client throws.
  try {
    MyDispose();
  }
  finally {
    base.Dispose(disposing);
  }
}

// events

/// <summary>
/// The type of the OnConnected event handler.
/// </summary>
public delegate void OnConnectedHandler(object sender, RCPConnectedEventArgs e);

/// <summary>
///   Fired immediately after a connection completes (or fails).
/// </summary>
[Description("Fired immediately after a connection completes (or fails).")]
public event OnConnectedHandler OnConnected;
[EditorBrowsable(EditorBrowsableState.Never)]
public void FireConnected(int statusCode, string description) {
  // A handler exception is wrapped with code -1, reported through OnError and stored as the
  // client's pending error. It does not propagate out of this method.
  if (OnConnected != null) {
    RCPConnectedEventArgs e = new RCPConnectedEventArgs();
    e.Charset = obj.GetCharset();
    e._StatusCode = statusCode;
    e._Description = description;
    try {
      if (invoker != null && !invoker.Equals(SynchronizationContext.Current))
        InvokeEvent(OnConnected, e);
      else
        OnConnected(this, e);
    }
    catch (Exception ec) {
      CertificateTools.NativeException ee = new CertificateTools.NativeException(ec, -1, "An unhandled error occurred in the Connected event handler: " + ec.Message); 
      ReportEventError(ee);
      obj.SetPendingError(ee);
    }
  }
}

/// <summary>
/// The type of the OnConnectionStatus event handler.
/// </summary>
public delegate void OnConnectionStatusHandler(object sender, RCPConnectionStatusEventArgs e);

/// <summary>
///   Fired to indicate changes in the connection state.
/// </summary>
[Description("Fired to indicate changes in the connection state.")]
public event OnConnectionStatusHandler OnConnectionStatus;
[EditorBrowsable(EditorBrowsableState.Never)]
public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
  // Same dispatch and error handling as FireConnected.
  if (OnConnectionStatus != null) {
    RCPConnectionStatusEventArgs e = new RCPConnectionStatusEventArgs();
    e.Charset = obj.GetCharset();
    e._ConnectionEvent = connectionEvent;
    e._StatusCode = statusCode;
    e._Description = description;
    try {
      if (invoker != null && !invoker.Equals(SynchronizationContext.Current))
        InvokeEvent(OnConnectionStatus, e);
      else
        OnConnectionStatus(this, e);
    }
    catch (Exception ec) {
      CertificateTools.NativeException ee = new CertificateTools.NativeException(ec, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ec.Message); 
      ReportEventError(ee);
      obj.SetPendingError(ee);
    }
  }
}

/// <summary>
/// The type of the OnDisconnected event handler.
/// </summary>
public delegate void OnDisconnectedHandler(object sender, RCPDisconnectedEventArgs e);

/// <summary>
///   Fired when a connection is closed.
/// </summary>
[Description("Fired when a connection is closed.")]
public event OnDisconnectedHandler OnDisconnected;
[EditorBrowsable(EditorBrowsableState.Never)]
public void FireDisconnected(int statusCode, string description) {
  if (OnDisconnected != null) {
    RCPDisconnectedEventArgs e = new RCPDisconnectedEventArgs();
    e.Charset = obj.GetCharset();
    e._StatusCode = statusCode;
    e._Description = description;
    try {
      if (invoker != null && !invoker.Equals(SynchronizationContext.Current))
        InvokeEvent(OnDisconnected, e);
      else
        OnDisconnected(this, e);
    }
    catch (Exception ec) {
      CertificateTools.NativeException ee = new CertificateTools.NativeException(ec, -1, "An unhandled error occurred in the Disconnected event handler: " + ec.Message); 
      ReportEventError(ee);
      obj.SetPendingError(ee);
    }
  }
}

/// <summary>
/// The type of the OnError event handler.
/// </summary>
public delegate void OnErrorHandler(object sender, RCPErrorEventArgs e);

/// <summary>
///   Fired when information is available about errors during data delivery.
/// </summary>
[Description("Fired when information is available about errors during data delivery.")]
public event OnErrorHandler OnError;
[EditorBrowsable(EditorBrowsableState.Never)]
public void FireError(int errorCode, string description) {
  if (OnError != null) {
    RCPErrorEventArgs e = new RCPErrorEventArgs();
    e.Charset = obj.GetCharset();
    e._ErrorCode = errorCode;
    e._Description = description;
    try {
      if (invoker != null && !invoker.Equals(SynchronizationContext.Current))
        InvokeEvent(OnError, e);
      else
        OnError(this, e);
    }
    catch (Exception ec) {
      // Unlike the other Fire methods, ReportEventError is not called here, since it would raise
      // OnError again from inside its own failure.
      CertificateTools.NativeException ee = new CertificateTools.NativeException(ec, -1, "An unhandled error occurred in the Error event handler: " + ec.Message); 
      obj.SetPendingError(ee);
    }
  }
}

/// <summary>
/// The type of the OnProgress event handler.
/// </summary>
public delegate void OnProgressHandler(object sender, RCPProgressEventArgs e);

/// <summary>
///   This event is fired whenever data are being transferred between the localhost and <i>RemoteHost</i> .
/// </summary>
[Description("This event is fired whenever data are being transferred between the localhost and RemoteHost .")]
public event OnProgressHandler OnProgress;
[EditorBrowsable(EditorBrowsableState.Never)]
public void FireProgress(int percentDone) {
  if (OnProgress != null) {
    RCPProgressEventArgs e = new RCPProgressEventArgs();
    e.Charset = obj.GetCharset();
    e._PercentDone = percentDone;
    try {
      if (invoker != null && !invoker.Equals(SynchronizationContext.Current))
        InvokeEvent(OnProgress, e);
      else
        OnProgress(this, e);
    }
    catch (Exception ec) {
      CertificateTools.NativeException ee = new CertificateTools.NativeException(ec, -1, "An unhandled error occurred in the Progress event handler: " + ec.Message); 
      ReportEventError(ee);
      obj.SetPendingError(ee);
    }
  }
}

/// <summary>
/// Raises OnError directly on the current thread, bypassing the invoker, and leaves Charset unset.
/// </summary>
private void ReportEventError(CertificateTools.NativeException ce) {
  if (OnError != null) {
    RCPErrorEventArgs e = new RCPErrorEventArgs();
    e._ErrorCode = ce.GetErrorCode();
    e._Description = ce.GetErrorMessage();
    OnError(this, e);
  }
}

SynchronizationContext invoker = null;

/// <summary>
///   If set to a valid Control, all event calls are synchronized through it.
/// </summary>
[Description("If set to a valid Control, all event calls are synchronized through it.")]
[DefaultValue(null)]
[Browsable(true)]
public SynchronizationContext InvokeThrough { 
  // Both accessors throw under net6.0, so invoker keeps its null initial value and handlers run on
  // the thread that fires them.
  get {
    throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "RCP");
  }
  set {
    throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "RCP");
  }
}

/// <summary>
/// Posts the handler to the invoker and blocks, holding syncObj, until it has run, polling in 10 ms
/// steps. finished is set in finally, so a throwing handler still ends the wait. That exception is
/// kept and rethrown here.
/// </summary>
private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
  bool finished;
  System.Exception handlerError = null;
  lock (syncObj) {
    finished = false;
    invoker.Post(delegate (Object obj) {
      try {
        onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs } );
      }
      catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
      finally {
        finished = true;
      }
    }, null);
    while (!finished)
      CertificateTools.ThreadWaiter.Wait(syncObj, 10);
    if (handlerError != null) throw handlerError;
  }
}

/// <summary>
///   Gets or sets an object that can be used to synchronize access to this component.
/// </summary>
[Description("Gets or sets an object that can be used to synchronize access to this component.")]
[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public object SyncRoot {
  get { return obj.GetSyncRoot(); }
  set { obj.SetSyncRoot(value); }
}

/// <summary>
///   This property includes the file mode for the RemoteFile .
/// </summary>
[Category("RCP")]
[Description("This property includes the file mode for the RemoteFile .")]
[DefaultValue("0600")]
[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
public string FileMode {
  // Here and in every property below, a client NativeException surfaces as an IPWorksException
  // tagged "RCP".
  get {
    try {
      return obj.GetFileMode();
    }
    catch (CertificateTools.NativeException ex) {
      throw new IPWorksException(ex, "RCP");
    }
  }
  set {
    try {
      obj.SetFileMode(value);
    }
    catch (CertificateTools.NativeException ex) {
      throw new IPWorksException(ex, "RCP");
    }
  }
}

/// <summary>
///   A set of properties related to firewall access.
/// </summary>
[Category("RCP")]
[Description("A set of properties related to firewall access.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
[Browsable(true)]
public Firewall Firewall {
  get {
    try {
      // A new wrapper is built on every get. Null is returned when the client has no firewall.
      var __val = obj.GetFirewall();
      if (__val != null)
        return new Firewall(__val);
      return null;
      
    }
    catch (CertificateTools.NativeException ex) {
      throw new IPWorksException(ex, "RCP");
    }
  }
  set {
    try {
      obj.SetFirewall(value != null ? value.Unwrap() : null);
    }
    catch (CertificateTools.NativeException ex) {
      throw new IPWorksException(ex, "RCP");
    }
}
}

[EditorBrowsable(EditorBrowsableState.Never)]
private bool ShouldSerializeFirewall() {
  return Firewall != null;
}



/// <summary>
///   The current status of the component.
/// </summary>
[Category("RCP")]
[Description("The current status of the component.")]
[DefaultValue(true)]
[ReadOnly(true)]
[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public bool Idle {
  get {
    try {
      return obj.IsIdle2();
    }
    catch (CertificateTools.NativeException ex) {
      throw new IPWorksException(ex, "RCP");
    }
  }
}

/// <summary>
///   This property includes the file on the local host.
/// </summary>
[Category("RCP")]
[Description("This property includes the file on the local host.")]
[DefaultValue("")]
[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
public string LocalFile {
  get {
    try {
      return obj.GetLocalFile();
    }
    catch (CertificateTools.NativeException ex) {
      throw new IPWorksException(ex, "RCP");
    }
  }
  set {
    try {
      obj.SetLocalFile(value);
    }
    catch (CertificateTools.NativeException ex) {
      throw new IPWorksException(ex, "RCP");
    }
  }
}

/// <summary>
///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
/// </summary>
[Category("RCP")]
[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
[DefaultValue("")]
[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public string LocalHost {
  get {
    try {
      return obj.GetLocalHost();
    }
    catch (CertificateTools.NativeException ex) {
      throw new IPWorksException(ex, "RCP");
    }
  }
  set {
    try {
      obj.SetLocalHost(value);
    }
    catch (CertificateTools.NativeException ex) {
      throw new IPWorksException(ex, "RCP");
    }
  }
}

/// <summary>
///   This property includes the Transmission Control Protocol (TCP) port in the local host where the component binds.
/// </summary>
[Category("RCP")]
[Description("This property includes the Transmission Control Protocol (TCP) port in the local host where the component binds.")]
[DefaultValue(0)]
[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public int LocalPort {
  get {
    try {
      return obj.GetLocalPort();
    }
    catch (CertificateTools.NativeException ex) {
      throw new IPWorksException(ex, "RCP");
    }
  }
  set {
    try {
      obj.SetLocalPort(value);
    }
    catch (CertificateTools.NativeException ex) {
      throw new IPWorksException(ex, "RCP");
    }
  }
}

/// <summary>
///   This property includes the password associated with User .
/// </summary>
[Category("RCP")]
[Description("This property includes the password associated with User .")]
[DefaultValue("")]
[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
public string Password {
  get {
    try {
      // Password is held in the client's LastResponse slot, which the constructor sets to empty.
      return obj.GetLastResponse();
    }
    catch (CertificateTools.NativeException ex) {
      throw new IPWorksException(ex, "RCP");
    }
  }
  set {
    try {
      obj.SetLastResponse(value);
    }
    catch (CertificateTools.NativeException ex) {
      throw new IPWorksException(ex, "RCP");
    }
  }
}

/// <summary>
///   This property sets the protocol to use for the transfer.
/// </summary>
[Category("RCP")]
[Description("This property sets the protocol to use for the transfer.")]
[DefaultValue(RCPProtocols.protRexec)]
[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
public RCPProtocols Protocol {
  get {
    try {
      // The int from the client is cast without validation, so a value outside RCPProtocols passes
      // through unchanged.
      return (RCPProtocols) obj.GetProtocolMode();
    }
    catch (CertificateTools.NativeException ex) {
      throw new IPWorksException(ex, "RCP");
    }
  }
  set {
    try {
      obj.SetProtocolMode((int) value);
    }
    catch (CertificateTools.NativeException ex) {
      throw new IPWorksException(ex, "RCP");
    }
  }
}

/// <summary>
///   This property includes the file on the remote host.
/// </summary>
[Category("RCP")]
[Description("This property includes the file on the remote host.")]
[DefaultValue("")]
[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
public string RemoteFile {
  get {
    try {
      return obj.GetRemoteFile();
    }
    catch (CertificateTools.NativeException ex) {
      throw new IPWorksException(ex, "RCP");
    }
  }
  set {
    try {
      obj.SetRemoteFile(value);
    }
    catch (CertificateTools.NativeException ex) {
      throw new IPWorksException(ex, "RCP");
    }
  }
}

/// <summary>
///   This property includes the remote host to which to connect.
/// </summary>
[Category("RCP")]
[Description("This property includes the remote host to which to connect.")]
[DefaultValue("")]
[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
public string RemoteHost {
  get {
    try {
      return obj.GetRemoteHost();
    }
    catch (CertificateTools.NativeException ex) {
      throw new IPWorksException(ex, "RCP");
    }
  }
  set {
    try {
      obj.SetRemoteHost(value);
    }
    catch (CertificateTools.NativeException ex) {
      throw new IPWorksException(ex, "RCP");
    }
  }
}

/// <summary>
///   This property includes the port for the service (REXEC or RSHELL).
/// </summary>
[Category("RCP")]
[Description("This property includes the port for the service (REXEC or RSHELL).")]
[DefaultValue(0)]
[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public int RemotePort {
  get {
    try {
      return obj.GetRemotePort();
    }
    catch (CertificateTools.NativeException ex) {
      throw new IPWorksException(ex, "RCP");
    }
  }
  set {
    try {
      obj.SetRemotePort(value);
    }
    catch (CertificateTools.NativeException ex) {
      throw new IPWorksException(ex, "RCP");
    }
  }
}

/// <summary>
///   The timeout for the component.
/// </summary>
[Category("RCP")]
[Description("The timeout for the component.")]
[DefaultValue(60)]
[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
public int Timeout {
  get {
    try {
      return obj.GetTimeout();
    }
    catch (CertificateTools.NativeException ex) {
      throw new IPWorksException(ex, "RCP");
    }
  }
  set {
    try {
      obj.SetTimeout(value);
    }
    catch (CertificateTools.NativeException ex) {
      throw new IPWorksException(ex, "RCP");
    }
  }
}

/// <summary>
///   This property includes identification of the remote user for a transfer.
/// </summary>
[Category("RCP")]
[Description("This property includes identification of the remote user for a transfer.")]
[DefaultValue("")]
[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
public string User {
  get {
    try {
      // User is held in the client's LocalPath slot, which the constructor sets to empty.
      return obj.GetLocalPath();
    }
    catch (CertificateTools.NativeException ex) {
      throw new IPWorksException(ex, "RCP");
    }
  }
  set {
    try {
      obj.SetLocalPath(value);
    }
    catch (CertificateTools.NativeException ex) {
      throw new IPWorksException(ex, "RCP");
    }
  }
}

/// <summary>Gets the value of the specified configuration setting.</summary>
public string Config(string configurationString) {
  // These keys are answered before RTKCheck, so they work without a verified runtime key. For
  // example, BuildInfo yields "26.0.9785".
  if (configurationString == "NodeID")
    return CertificateTools.NodeIdProvider.GetNodeId();
  if (configurationString == "BuildInfo")
    return "26.0." + "9785";
  if (configurationString == "MajorVersion")
    return "26";
  if (configurationString == "LicenseInfo") {
    return CertificateTools.LicenseHelper.GetLicenseInfo(45, typeof(RCP), rtk, "");
  }
  if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
    CertificateTools.LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
    return "";
  }
  // Matched after trimming and ignoring case, and only with an '=' after the first character. The
  // string is still passed on to the client below.
  if (configurationString != null &&
      configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) &&
      configurationString.IndexOf('=') > 0) {
    CertificateTools.LicenseHelper.EnableFipsMode(rtk);
  }

  RTKCheck();
  try {
    return obj.Config(configurationString);
  }
  catch (CertificateTools.NativeException ex) {
    throw new IPWorksException(ex, "RCP");
  }
}

/// <summary>Processes events from the internal message queue.</summary>
public void DoEvents() {
  // Each public method verifies the runtime key before it touches the client.
  RTKCheck();
  try {
    obj.DoEvents();
  }
  catch (CertificateTools.NativeException ex) {
    throw new IPWorksException(ex, "RCP");
  }
}

/// <summary>Retrieves a remote file to LocalFile .</summary>
public void GetFile() {
  RTKCheck();
  try {
    obj.ReceiveFile();
  }
  catch (CertificateTools.NativeException ex) {
    throw new IPWorksException(ex, "RCP");
  }
}

/// <summary>Interrupt the current method.</summary>
public void Interrupt() {
  RTKCheck();
  try {
    obj.Interrupt();
  }
  catch (CertificateTools.NativeException ex) {
    throw new IPWorksException(ex, "RCP");
  }
}

/// <summary>Sends LocalFile to RemoteFile .</summary>
public void PutFile() {
  RTKCheck();
  try {
    obj.SendFile();
  }
  catch (CertificateTools.NativeException ex) {
    throw new IPWorksException(ex, "RCP");
  }
}

/// <summary>Reset all fields.</summary>
public void Reset() {
  RTKCheck();
  try {
    obj.ResetState();
  }
  catch (CertificateTools.NativeException ex) {
    throw new IPWorksException(ex, "RCP");
  }
}
}
}
