/*
 * Wraps an SNMP manager session (the `obj` field) in a .NET component that forms and designers can
 * host. The constructor applies default settings to the session and then validates licensing,
 * either with a supplied runtime key or through LicenseManager. Properties and public methods
 * forward to the session and rethrow `EngineException` as `DraviNixException`. Public methods also
 * run `RTKCheck` first. The Fire methods turn their parameters into event args and call the
 * handler either directly or through `InvokeEvent`. They report handler exceptions to `OnError`
 * and to the session, and copy values a handler changed back through one-element arrays. `obj`,
 * `syncObj` and `rtk` are the state these paths share.
 */
using System;
using System.ComponentModel;

using System.Threading;
using System.Windows.Forms;
using Records;
namespace nsoftware.DraviNix {
// <summary>
//   The SNMPTCPMgr component is a TCP/IP core SNMP manager.
// </summary>
[System.ComponentModel.DefaultEvent("OnTrap")]
 [System.ComponentModel.LicenseProviderAttribute(typeof(SNMPTCPMgrExtraValues))]
public class SNMPTCPMgr : System.ComponentModel.Component , ISnmpConfigurable, ISnmpActivatable, IAgentControl, IConnectionEvents {

  /// <summary>
  /// Each of the three shorter constructors forwards to the two-argument one, passing null for what
  /// it omits, so all setup happens in a single body.
  /// </summary>
  public SNMPTCPMgr() : this((System.ComponentModel.IContainer) null, (string) null) {}

  public SNMPTCPMgr(string rtk) : this((System.ComponentModel.IContainer) null, rtk) {}

  public SNMPTCPMgr(System.ComponentModel.IContainer container) : this(container, (string) null) {}
  /// <summary>
  /// Set by `RTKCheck` only after a key check returns normally, so the check runs at most once per
  /// instance once it has succeeded.
  /// </summary>
  private bool rtk_pass = false;

  public SNMPTCPMgr(System.ComponentModel.IContainer container, string rtk)
  {
    // Adding the component to a container lets that container dispose it later, which reaches
    // `MyDispose` through the `Dispose` override.
    if (container != null)
      container.Add(this);


    // An `EngineException` from any default setter below is swallowed, and every setter after the
    // failing one is skipped, so construction never fails here but later defaults may then be left
    // unapplied.
    try {
      // The session is given this component and `syncObj`, the same object `InvokeEvent` locks
      // while it waits for a posted handler to finish.
      obj = new SnmpV2Session(this, syncObj);
      obj.F("DraviNix");
      obj.O("9149");
      // Several of these defaults equal the `DefaultValue` attributes on the matching properties:
      // empty passwords, community "public", remote port 161, local port 0, timeout 60, walk limit
      // 0 and `StoreWalkObjects` true. Designer code that leaves out default values therefore
      // gives the same state as this block.
      obj.SetAuthPassword("");
      obj.SetTrapCommunity("public");
      obj.SetPrivPassword("");
      obj.SetLocalEngineId(new byte[0]);
      obj.SetLocalPort(0);
      obj.SetRemoteEngineBoots(0);
      obj.SetRemoteEngineId(new byte[0]);
      obj.SetRemoteEngineTime(0);
      obj.SetRemoteHost("");
      obj.SetPort(161);
      obj.SetSnmpVersionCode(2);
      obj.SetAllowResume(false);
      obj.SetStoreWalkObjects(true);
      obj.SetTimeout(60);
      ((SnmpSession) obj).SetSecurityName("");
      obj.SetWalkLimit(0);
    } catch (EngineException) {}
    // A key passed to the constructor is stored and checked at once; without one, licensing goes
    // through the .NET `LicenseManager`, which uses the `LicenseProvider` attribute on this class.
    if (rtk != null)
    {
      this.rtk = rtk;
      RTKCheck();
    }
    else
    if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) 
    {
      lock (typeof(LicenseManager))
      {
        LicenseContext ctx = LicenseManager.CurrentContext;

        try 
        {
          LicenseManager.CurrentContext = new RuntimeLicenseContext();
          LicenseManager.LockContext(licenseManagerLock);

          LicenseManager.Validate(typeof(SNMPTCPMgr), this);
        } 
        catch (Exception e) 
        {
        } 
        finally 
        {
          LicenseManager.UnlockContext(licenseManagerLock);
          LicenseManager.CurrentContext = ctx;
        } 
      } 
    } 
    else
    {
      // `LicenseManager.Validate` throws `LicenseException` when no valid license is granted, so
      // construction fails here; the returned `License` is kept in `lob` only so `MyDispose` can
      // release it.
      lob = LicenseManager.Validate(typeof(SNMPTCPMgr), this);
    }
  }

  [Browsable(true)]
  [DefaultValue("DraviNix 2024 - www.vendor.example")]
  [Description("Information about the component. Click to visit the product web page.")]
  [ParenthesizePropertyName(true)]
  [Editor(typeof(AboutSNMPTCPMgrTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
  public string About {
    // The getter always returns the same text and the setter ignores whatever value it is given.
    get { return "DraviNix 2024 [Build 9149]"; }
    set { }
  }

  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [DefaultValue("")]
  [Category("SNMPTCPMgr")]
  [Description("Runtime license key (derived automatically from the development license).")]
  public string RuntimeLicense {
    get {
      // A stored non-empty key is returned as is; only a null or empty key leads to the
      // `LicenseHelper` lookup below, and its result is cached in `rtk` for later reads.
      if (rtk != null && !rtk.Equals(""))
        return rtk;
      // Any exception from the lookup is swallowed, so reading this property does not throw; it
      // yields "" when no key could be obtained.
      try {
        int ignored = 0;
        (rtk) = (String) LicenseHelper.T(66, typeof(SNMPTCPMgr), ref ignored);
      } catch (Exception e) {}
      return (rtk == null)? "" : rtk; 
    }
    set
    {
      // Null and empty values leave the stored key unchanged. For "-", the first test stores "-"
      // and the second then replaces it with null, so the next read repeats the lookup.
      if (value != null && !value.Equals(""))
      {
        rtk = (String) value;
      }
      if (value == ("-")) rtk = null;
    }
  }

  private void RTKCheck()
  {
    // If `LicenseHelper.K` throws, `rtk_pass` stays false and the exception reaches the public
    // caller, so the next public call checks the key again.
    if (!rtk_pass)
    {
      LicenseHelper.K(66, typeof(SNMPTCPMgr), rtk);
      rtk_pass = true;
    }
  }

  /// <summary>
  /// Engine object holding the protocol state; every property and method forwards to it, and the
  /// Fire methods read its charset and hand it handler errors through `SetPendingError`.
  /// </summary>
  private SnmpV2Session obj;
  /// <summary>
  /// Shared lock: passed to the session in the constructor and held by `InvokeEvent` for the whole
  /// post-and-wait of a marshalled handler.
  /// </summary>
  private object syncObj = new object();
  /// <summary>
  /// Runtime key, null until supplied or looked up; the `RuntimeLicense` accessors fill and clear
  /// it, and `RTKCheck` and `Config` pass it to `LicenseHelper`.
  /// </summary>
  private string rtk;
  /// <summary>
  /// Held only so it can be disposed with the component; null when licensing did not go through the
  /// plain `Validate` branch.
  /// </summary>
  private License lob;
  /// <summary>
  /// Static so all instances lock and unlock the `LicenseManager` context with one key;
  /// `UnlockContext` must receive the same object that `LockContext` was given.
  /// </summary>
  private static readonly object licenseManagerLock = new object();
  private static object httpCtx = null;

  private static object GetHttpContext() 
  {
    try 
    {
      return httpCtx ?? GetHttpContextBase();
    } 
    catch 
    {
      return null;
    }
  }

  private static object GetHttpContextBase() 
  {
    return null;
  }

  private void MyDispose()
  {
    // The license is disposed and the field cleared, so a repeated `Dispose` call does not dispose
    // the same `License` twice.
    if (lob != null)
    {
      lob.Dispose();
      lob = null;
    }
    if (obj != null) obj.Dispose();
  }

  /// <summary>
  /// The `finally` makes `Component.Dispose` run even when releasing the license or session throws,
  /// so the component still leaves its container and raises `Disposed`.
  /// </summary>
  protected override void Dispose(bool disposing)
  {
    try 
    { 
      MyDispose();
    }
    finally 
    {
      base.Dispose(disposing);
    }
  }






  #region MethodInvokers
  // Delegates used to raise the component's events with their custom event arguments.
  public delegate void OnBadPacketHandler(object sender, SNMPTCPMgrBadPacketEventArgs e);
  public delegate void OnConnectedHandler(object sender, SNMPTCPMgrConnectedEventArgs e);
  public delegate void OnConnectionStatusHandler(object sender, SNMPTCPMgrConnectionStatusEventArgs e);
  public delegate void OnDisconnectedHandler(object sender, SNMPTCPMgrDisconnectedEventArgs e);
  public delegate void OnDiscoveryRequestHandler(object sender, SNMPTCPMgrDiscoveryRequestEventArgs e);
  public delegate void OnDiscoveryResponseHandler(object sender, SNMPTCPMgrDiscoveryResponseEventArgs e);
  public delegate void OnErrorHandler(object sender, SNMPTCPMgrErrorEventArgs e);
  public delegate void OnHashPasswordHandler(object sender, SNMPTCPMgrHashPasswordEventArgs e);
  public delegate void OnInformRequestHandler(object sender, SNMPTCPMgrInformRequestEventArgs e);
  public delegate void OnPacketTraceHandler(object sender, SNMPTCPMgrPacketTraceEventArgs e);
  public delegate void OnReadyToSendHandler(object sender, SNMPTCPMgrReadyToSendEventArgs e);
  public delegate void OnReportHandler(object sender, SNMPTCPMgrReportEventArgs e);
  public delegate void OnResponseHandler(object sender, SNMPTCPMgrResponseEventArgs e);
  public delegate void OnSSLClientAuthenticationHandler(object sender, SNMPTCPMgrSSLClientAuthenticationEventArgs e);
  public delegate void OnSSLServerAuthenticationHandler(object sender, SNMPTCPMgrSSLServerAuthenticationEventArgs e);
  public delegate void OnSSLStatusHandler(object sender, SNMPTCPMgrSSLStatusEventArgs e);
  public delegate void OnTrapHandler(object sender, SNMPTCPMgrTrapEventArgs e);
  

  #endregion


  #region Events


  // The events that the component raises to the container or main application.
  // Each Fire method fills the event arguments, raises the event and copies
  // back the values that a handler may change.
  [Description("Fired for erroneous and/or malformed messages.")]
  public event OnBadPacketHandler OnBadPacket;

  /// <summary>
  /// `report` is a one-element in/out flag: element 0 seeds `e._Report`, and the handler's final
  /// value is written back there, so the caller must pass an array with at least one element.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireBadPacket(byte[] packet, string sourceAddress, int sourcePort, int errorCode, string errorDescription, bool[] report)
  {
    // With no subscriber nothing is built and `report[0]` keeps the value the caller passed.
    if (OnBadPacket != null) 
    {
      SNMPTCPMgrBadPacketEventArgs e = new SNMPTCPMgrBadPacketEventArgs();
      // The args get the session's current charset, so the values they carry use the same charset
      // setting as the component at the moment the event fires.
      e.Charset = ((ComponentSettings) obj).GetCharset();
  e._PacketB = packet;
  e._SourceAddress = sourceAddress;
  e._SourcePort = sourcePort;
  e._ErrorCode = errorCode;
  e._ErrorDescription = errorDescription;
  e._Report = report[0];

      try {
        // With no `InvokeThrough` context, or when this thread already runs in it, the handler is
        // called directly. Otherwise `InvokeEvent` posts it and blocks until it ends, which keeps
        // a thread from posting to its own context and then waiting on itself.
        if (invoker != null && invoker != SynchronizationContext.Current)
        {
          InvokeEvent(OnBadPacket, e);
        }
        else OnBadPacket(this, e);
      }
      catch (Exception ex) 
      {
        // A handler exception, thrown directly or rethrown by `InvokeEvent`, does not leave this
        // method: it is wrapped with the handler's message, raised through `OnError` by
        // `ReportEventError`, and stored on the session as its pending error.
        EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the BadPacket event handler: " + ex.Message);
        ReportEventError(ce);
        this.obj.SetPendingError(ce);
      }

    // The copy-back follows the try, so it also runs after a handler throws. Example: `report =
    // {false}` and the handler sets `Report` to true and then throws; `report[0]` ends as true.
    report[0] = e._Report;

    }
  }

  [Description("Fired immediately after a connection completes (or fails).")]
  public event OnConnectedHandler OnConnected;

  /// <summary>
  /// Same dispatch and error path as `FireBadPacket`, but every value is input only, so nothing the
  /// handler does reaches the caller.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireConnected(string remoteAddress, int remotePort, int statusCode, string description)
  {
    if (OnConnected != null) 
    {
      SNMPTCPMgrConnectedEventArgs e = new SNMPTCPMgrConnectedEventArgs();
      e.Charset = ((ComponentSettings) obj).GetCharset();
  e._RemoteAddress = remoteAddress;
  e._RemotePort = remotePort;
  e._StatusCode = statusCode;
  e._Description = description;

      try {
        if (invoker != null && invoker != SynchronizationContext.Current)
        {
          InvokeEvent(OnConnected, e);
        }
        else OnConnected(this, e);
      }
      catch (Exception ex) 
      {
        EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
        ReportEventError(ce);
        this.obj.SetPendingError(ce);
      }


    }
  }

  [Description("This event is fired to indicate changes in the connection state.")]
  public event OnConnectionStatusHandler OnConnectionStatus;

  /// <summary>
  /// Only inputs: `connectionEvent`, `statusCode` and `description` go into the args and nothing is
  /// written back.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
  {
    if (OnConnectionStatus != null) 
    {
      SNMPTCPMgrConnectionStatusEventArgs e = new SNMPTCPMgrConnectionStatusEventArgs();
      e.Charset = ((ComponentSettings) obj).GetCharset();
  e._ConnectionEvent = connectionEvent;
  e._StatusCode = statusCode;
  e._Description = description;

      try {
        if (invoker != null && invoker != SynchronizationContext.Current)
        {
          InvokeEvent(OnConnectionStatus, e);
        }
        else OnConnectionStatus(this, e);
      }
      catch (Exception ex) 
      {
        EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
        ReportEventError(ce);
        this.obj.SetPendingError(ce);
      }


    }
  }

  [Description("Fired when a connection is closed.")]
  public event OnDisconnectedHandler OnDisconnected;

  /// <summary>
  /// Mirrors `FireConnected` with the same four inputs and no values returned to the caller.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireDisconnected(string remoteAddress, int remotePort, int statusCode, string description)
  {
    if (OnDisconnected != null) 
    {
      SNMPTCPMgrDisconnectedEventArgs e = new SNMPTCPMgrDisconnectedEventArgs();
      e.Charset = ((ComponentSettings) obj).GetCharset();
  e._RemoteAddress = remoteAddress;
  e._RemotePort = remotePort;
  e._StatusCode = statusCode;
  e._Description = description;

      try {
        if (invoker != null && invoker != SynchronizationContext.Current)
        {
          InvokeEvent(OnDisconnected, e);
        }
        else OnDisconnected(this, e);
      }
      catch (Exception ex) 
      {
        EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
        ReportEventError(ce);
        this.obj.SetPendingError(ce);
      }


    }
  }

  [Description("Fired when an SNMPv3 discovery packet is received.")]
  public event OnDiscoveryRequestHandler OnDiscoveryRequest;

  /// <summary>
  /// `respond` is a one-element in/out flag. Example: `respond = {true}`, the handler sets
  /// `Respond` to false, and after return `respond[0]` is false. Without a subscriber the array is
  /// left untouched.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireDiscoveryRequest(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string sourceAddress, int sourcePort, bool[] respond)
  {
    if (OnDiscoveryRequest != null) 
    {
      SNMPTCPMgrDiscoveryRequestEventArgs e = new SNMPTCPMgrDiscoveryRequestEventArgs();
      e.Charset = ((ComponentSettings) obj).GetCharset();
  e._EngineIdB = engineId;
  e._EngineBoots = engineBoots;
  e._EngineTime = engineTime;
  e._User = user;
  e._SecurityLevel = securityLevel;
  e._SourceAddress = sourceAddress;
  e._SourcePort = sourcePort;
  e._Respond = respond[0];

      try {
        if (invoker != null && invoker != SynchronizationContext.Current)
        {
          InvokeEvent(OnDiscoveryRequest, e);
        }
        else OnDiscoveryRequest(this, e);
      }
      catch (Exception ex) 
      {
        EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the DiscoveryRequest event handler: " + ex.Message);
        ReportEventError(ce);
        this.obj.SetPendingError(ce);
      }

    // Written back after the try, so a value set before a handler threw is kept.
    respond[0] = e._Respond;

    }
  }

  [Description("Fired when an SNMPv3 discovery response is received.")]
  public event OnDiscoveryResponseHandler OnDiscoveryResponse;

  /// <summary>
  /// Same inputs as `FireDiscoveryRequest` but without the `respond` flag, so the caller gets
  /// nothing back.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireDiscoveryResponse(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string sourceAddress, int sourcePort)
  {
    if (OnDiscoveryResponse != null) 
    {
      SNMPTCPMgrDiscoveryResponseEventArgs e = new SNMPTCPMgrDiscoveryResponseEventArgs();
      e.Charset = ((ComponentSettings) obj).GetCharset();
  e._EngineIdB = engineId;
  e._EngineBoots = engineBoots;
  e._EngineTime = engineTime;
  e._User = user;
  e._SecurityLevel = securityLevel;
  e._SourceAddress = sourceAddress;
  e._SourcePort = sourcePort;

      try {
        if (invoker != null && invoker != SynchronizationContext.Current)
        {
          InvokeEvent(OnDiscoveryResponse, e);
        }
        else OnDiscoveryResponse(this, e);
      }
      catch (Exception ex) 
      {
        EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the DiscoveryResponse event handler: " + ex.Message);
        ReportEventError(ce);
        this.obj.SetPendingError(ce);
      }


    }
  }

  [Description("Fired when information is available about errors during data delivery.")]
  public event OnErrorHandler OnError;

  /// <summary>
  /// A fault in the `OnError` handler itself takes a shorter path than in the other Fire methods;
  /// see the catch below.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description)
  {
    if (OnError != null) 
    {
      SNMPTCPMgrErrorEventArgs e = new SNMPTCPMgrErrorEventArgs();
      e.Charset = ((ComponentSettings) obj).GetCharset();
  e._ErrorCode = errorCode;
  e._Description = description;

      try {
        if (invoker != null && invoker != SynchronizationContext.Current)
        {
          InvokeEvent(OnError, e);
        }
        else OnError(this, e);
      }
      catch (Exception ex) 
      {
        // `ReportEventError` is not called here because it would raise `OnError` again from inside
        // the `OnError` handler that just threw; the error is stored only as the session's pending
        // error.
        EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        this.obj.SetPendingError(ce);
      }


    }
  }

  [Description("Fired before and after a password is hashed.")]
  public event OnHashPasswordHandler OnHashPassword;

  /// <summary>
  /// `hash` is in/out through element 0: it seeds `e._Hash`, and the handler may replace it.
  /// Example: `hash = {""}`, the handler sets `Hash` to "abc", and `hash[0]` becomes "abc".
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireHashPassword(string password, int authAlgorithm, string[] hash)
  {
    if (OnHashPassword != null) 
    {
      SNMPTCPMgrHashPasswordEventArgs e = new SNMPTCPMgrHashPasswordEventArgs();
      e.Charset = ((ComponentSettings) obj).GetCharset();
  e._Password = password;
  e._AuthAlgorithm = authAlgorithm;
  e._Hash = hash[0];

      try {
        if (invoker != null && invoker != SynchronizationContext.Current)
        {
          InvokeEvent(OnHashPassword, e);
        }
        else OnHashPassword(this, e);
      }
      catch (Exception ex) 
      {
        EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the HashPassword event handler: " + ex.Message);
        ReportEventError(ce);
        this.obj.SetPendingError(ce);
      }

    // Copied back even when the handler threw, so a partially set hash still reaches the caller.
    hash[0] = e._Hash;

    }
  }

  [Description("Fired when an InformRequest packet is received.")]
  public event OnInformRequestHandler OnInformRequest;

  /// <summary>
  /// `errorIndex`, `errorStatus` and `respond` are each read at element 0 and written back, so all
  /// three need at least one element. `errorDescription` is a plain string with no copy-back, so
  /// any change a handler makes to it stays in the args.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireInformRequest(int requestId, int SNMPVersion, string community, string user, int securityLevel, string sourceAddress, int sourcePort, int[] errorIndex, int[] errorStatus, string errorDescription, bool[] respond)
  {
    if (OnInformRequest != null) 
    {
      SNMPTCPMgrInformRequestEventArgs e = new SNMPTCPMgrInformRequestEventArgs();
      e.Charset = ((ComponentSettings) obj).GetCharset();
  e._RequestId = requestId;
  e._SNMPVersion = SNMPVersion;
  e._Community = community;
  e._User = user;
  e._SecurityLevel = securityLevel;
  e._SourceAddress = sourceAddress;
  e._SourcePort = sourcePort;
  e._ErrorIndex = errorIndex[0];
  e._ErrorStatus = errorStatus[0];
  e._ErrorDescription = errorDescription;
  e._Respond = respond[0];

      try {
        if (invoker != null && invoker != SynchronizationContext.Current)
        {
          InvokeEvent(OnInformRequest, e);
        }
        else OnInformRequest(this, e);
      }
      catch (Exception ex) 
      {
        EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the InformRequest event handler: " + ex.Message);
        ReportEventError(ce);
        this.obj.SetPendingError(ce);
      }

    // The three values are written back in this order after the handler returns or throws; with no
    // subscriber, none of the arrays is changed.
    errorIndex[0] = e._ErrorIndex;
    errorStatus[0] = e._ErrorStatus;
    respond[0] = e._Respond;

    }
  }

  [Description("Fired for every packet sent or received.")]
  public event OnPacketTraceHandler OnPacketTrace;

  /// <summary>
  /// Inputs only; `direction` is passed through as the integer received, without checking or
  /// mapping.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FirePacketTrace(byte[] packet, int direction, string packetAddress, int packetPort)
  {
    if (OnPacketTrace != null) 
    {
      SNMPTCPMgrPacketTraceEventArgs e = new SNMPTCPMgrPacketTraceEventArgs();
      e.Charset = ((ComponentSettings) obj).GetCharset();
  e._PacketB = packet;
  e._Direction = direction;
  e._PacketAddress = packetAddress;
  e._PacketPort = packetPort;

      try {
        if (invoker != null && invoker != SynchronizationContext.Current)
        {
          InvokeEvent(OnPacketTrace, e);
        }
        else OnPacketTrace(this, e);
      }
      catch (Exception ex) 
      {
        EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the PacketTrace event handler: " + ex.Message);
        ReportEventError(ce);
        this.obj.SetPendingError(ce);
      }


    }
  }

  [Description("Fired when the component is ready to send data.")]
  public event OnReadyToSendHandler OnReadyToSend;

  /// <summary>
  /// The args carry nothing but the charset; the event itself is the signal.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireReadyToSend()
  {
    if (OnReadyToSend != null) 
    {
      SNMPTCPMgrReadyToSendEventArgs e = new SNMPTCPMgrReadyToSendEventArgs();
      e.Charset = ((ComponentSettings) obj).GetCharset();

      try {
        if (invoker != null && invoker != SynchronizationContext.Current)
        {
          InvokeEvent(OnReadyToSend, e);
        }
        else OnReadyToSend(this, e);
      }
      catch (Exception ex) 
      {
        EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex.Message);
        ReportEventError(ce);
        this.obj.SetPendingError(ce);
      }


    }
  }

  [Description("Fired when a Report packet is received.")]
  public event OnReportHandler OnReport;

  /// <summary>
  /// Unlike `FireInformRequest`, `errorIndex` and `errorStatus` are plain ints here, so a handler
  /// cannot change them for the caller.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireReport(int requestId, int SNMPVersion, string community, string user, int securityLevel, string sourceAddress, int sourcePort, int errorIndex, int errorStatus, string errorDescription)
  {
    if (OnReport != null) 
    {
      SNMPTCPMgrReportEventArgs e = new SNMPTCPMgrReportEventArgs();
      e.Charset = ((ComponentSettings) obj).GetCharset();
  e._RequestId = requestId;
  e._SNMPVersion = SNMPVersion;
  e._Community = community;
  e._User = user;
  e._SecurityLevel = securityLevel;
  e._SourceAddress = sourceAddress;
  e._SourcePort = sourcePort;
  e._ErrorIndex = errorIndex;
  e._ErrorStatus = errorStatus;
  e._ErrorDescription = errorDescription;

      try {
        if (invoker != null && invoker != SynchronizationContext.Current)
        {
          InvokeEvent(OnReport, e);
        }
        else OnReport(this, e);
      }
      catch (Exception ex) 
      {
        EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the Report event handler: " + ex.Message);
        ReportEventError(ce);
        this.obj.SetPendingError(ce);
      }


    }
  }

  [Description("Fired when a GetResponse packet is received.")]
  public event OnResponseHandler OnResponse;

  /// <summary>
  /// Same parameters and behaviour as `FireReport`: all inputs, nothing written back.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireResponse(int requestId, int SNMPVersion, string community, string user, int securityLevel, string sourceAddress, int sourcePort, int errorIndex, int errorStatus, string errorDescription)
  {
    if (OnResponse != null) 
    {
      SNMPTCPMgrResponseEventArgs e = new SNMPTCPMgrResponseEventArgs();
      e.Charset = ((ComponentSettings) obj).GetCharset();
  e._RequestId = requestId;
  e._SNMPVersion = SNMPVersion;
  e._Community = community;
  e._User = user;
  e._SecurityLevel = securityLevel;
  e._SourceAddress = sourceAddress;
  e._SourcePort = sourcePort;
  e._ErrorIndex = errorIndex;
  e._ErrorStatus = errorStatus;
  e._ErrorDescription = errorDescription;

      try {
        if (invoker != null && invoker != SynchronizationContext.Current)
        {
          InvokeEvent(OnResponse, e);
        }
        else OnResponse(this, e);
      }
      catch (Exception ex) 
      {
        EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the Response event handler: " + ex.Message);
        ReportEventError(ce);
        this.obj.SetPendingError(ce);
      }


    }
  }

  [Description("Fired when the client presents its credentials to the server.")]
  public event OnSSLClientAuthenticationHandler OnSSLClientAuthentication;

  /// <summary>
  /// `accept` is in/out through element 0. Example: `accept = {false}`, the handler sets `Accept`
  /// to true, and `accept[0]` is true after return.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSSLClientAuthentication(string remoteAddress, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
  {
    if (OnSSLClientAuthentication != null) 
    {
      SNMPTCPMgrSSLClientAuthenticationEventArgs e = new SNMPTCPMgrSSLClientAuthenticationEventArgs();
      e.Charset = ((ComponentSettings) obj).GetCharset();
  e._RemoteAddress = remoteAddress;
  e._RemotePort = remotePort;
  e._CertEncodedB = certEncoded;
  e._CertSubject = certSubject;
  e._CertIssuer = certIssuer;
  e._Status = status;
  e._Accept = accept[0];

      try {
        if (invoker != null && invoker != SynchronizationContext.Current)
        {
          InvokeEvent(OnSSLClientAuthentication, e);
        }
        else OnSSLClientAuthentication(this, e);
      }
      catch (Exception ex) 
      {
        EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SSLClientAuthentication event handler: " + ex.Message);
        ReportEventError(ce);
        this.obj.SetPendingError(ce);
      }

    // Written back after the try, so a handler that threw after setting `Accept` still decides the
    // returned value.
    accept[0] = e._Accept;

    }
  }

  [Description("Fires when connecting to the server.")]
  public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

  /// <summary>
  /// Same in/out handling of `accept` as `FireSSLClientAuthentication`: one element is read before
  /// the handler and written back after it.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSSLServerAuthentication(string remoteAddress, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
  {
    if (OnSSLServerAuthentication != null) 
    {
      SNMPTCPMgrSSLServerAuthenticationEventArgs e = new SNMPTCPMgrSSLServerAuthenticationEventArgs();
      e.Charset = ((ComponentSettings) obj).GetCharset();
  e._RemoteAddress = remoteAddress;
  e._RemotePort = remotePort;
  e._CertEncodedB = certEncoded;
  e._CertSubject = certSubject;
  e._CertIssuer = certIssuer;
  e._Status = status;
  e._Accept = accept[0];

      try {
        if (invoker != null && invoker != SynchronizationContext.Current)
        {
          InvokeEvent(OnSSLServerAuthentication, e);
        }
        else OnSSLServerAuthentication(this, e);
      }
      catch (Exception ex) 
      {
        EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
        ReportEventError(ce);
        this.obj.SetPendingError(ce);
      }

    accept[0] = e._Accept;

    }
  }

  [Description("Shows the progress of the secure connection.")]
  public event OnSSLStatusHandler OnSSLStatus;

  /// <summary>
  /// Inputs only: the remote endpoint and the status message.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSSLStatus(string remoteAddress, int remotePort, string message)
  {
    if (OnSSLStatus != null) 
    {
      SNMPTCPMgrSSLStatusEventArgs e = new SNMPTCPMgrSSLStatusEventArgs();
      e.Charset = ((ComponentSettings) obj).GetCharset();
  e._RemoteAddress = remoteAddress;
  e._RemotePort = remotePort;
  e._Message = message;

      try {
        if (invoker != null && invoker != SynchronizationContext.Current)
        {
          InvokeEvent(OnSSLStatus, e);
        }
        else OnSSLStatus(this, e);
      }
      catch (Exception ex) 
      {
        EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
        ReportEventError(ce);
        this.obj.SetPendingError(ce);
      }


    }
  }

  [Description("Fired when a SNMP trap packet is received.")]
  public event OnTrapHandler OnTrap;

  /// <summary>
  /// `timeStamp` is a long, unlike the int fields of the other packet events; all parameters are
  /// inputs only.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTrap(int requestId, int SNMPVersion, string community, string user, int securityLevel, string trapOID, long timeStamp, string sourceAddress, int sourcePort)
  {
    if (OnTrap != null) 
    {
      SNMPTCPMgrTrapEventArgs e = new SNMPTCPMgrTrapEventArgs();
      e.Charset = ((ComponentSettings) obj).GetCharset();
  e._RequestId = requestId;
  e._SNMPVersion = SNMPVersion;
  e._Community = community;
  e._User = user;
  e._SecurityLevel = securityLevel;
  e._TrapOID = trapOID;
  e._TimeStamp = timeStamp;
  e._SourceAddress = sourceAddress;
  e._SourcePort = sourcePort;

      try {
        if (invoker != null && invoker != SynchronizationContext.Current)
        {
          InvokeEvent(OnTrap, e);
        }
        else OnTrap(this, e);
      }
      catch (Exception ex) 
      {
        EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the Trap event handler: " + ex.Message);
        ReportEventError(ce);
        this.obj.SetPendingError(ce);
      }


    }
  }

  #endregion

  #region Event Firings

  /// <summary>
  /// Raises `OnError` on the current thread, not through `InvokeThrough`, and outside any try, so
  /// an exception from the `OnError` handler here leaves the calling Fire method's catch block. No
  /// charset is set on these args.
  /// </summary>
  private void ReportEventError(EngineException ce)
  {
    if (OnError != null)
    {
      SNMPTCPMgrErrorEventArgs e = new SNMPTCPMgrErrorEventArgs();
      // The code and description are taken from the wrapped exception built by the caller.
      e._ErrorCode = ce.M();
      e._Description = ce.s();
      OnError(this, e);
    }
  }
  #endregion

  #region Properties

  /// <summary>
  /// Null by default, which makes every handler run on the thread that fires the event.
  /// </summary>
  private SynchronizationContext invoker = null;

  [Browsable(true)]
  [Description("If set to a valid Control, all event calls are synchronized through it.")]
  [DefaultValue(null)]
  public SynchronizationContext InvokeThrough { get { return invoker; } set { invoker = value; } }

  // Posts the event to the synchronization context and keeps pumping
  // the component's queue until the posted handler has finished.
  private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
    // The lock is held through the post and the wait, so two threads marshalling events through
    // one instance take turns.
    lock (syncObj) {
      bool finished = false;
      Exception handlerError = null;
      // `Post` returns at once; the delegate runs later on the context's thread and writes
      // `finished` and `handlerError`, which this thread reads after the wait.
      invoker.Post(delegate {
        try {
          onEventDelegate.DynamicInvoke(new object[]{this, onEventArgs});
        } catch (Exception ex) {
          handlerError = ex.InnerException ?? ex;
        } finally {
          finished = true;
        }
      }, null);
      // The flag is set in a finally block, so a handler that throws still ends the wait.
      // DynamicInvoke wraps that exception; it is kept and rethrown here, on the calling thread.
      while (!finished) {
        // Calls `ThreadWaiter.B` with `syncObj` and 10, then checks `finished` again, until the
        // posted delegate has run.
        ThreadWaiter.B(syncObj, 10);
      }
      // Rethrowing here hands the handler's exception to the calling Fire method's catch, so
      // marshalled and direct handlers are reported the same way.
      if (handlerError != null)
        throw handlerError;
    }
  }

  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  public object SyncRoot {
    // Both accessors go straight to the session; this component keeps no copy of the object.
    get { 
      return ((ComponentSettings) this.obj).GetSyncRoot();
    }
    set {  
      this.obj.SetSyncRoot(value);
    }
  }

  //<summary>
  //  Enables or disables data reception.
  //</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(true)]
  [Category("SNMPTCPMgr")]
  [Description("Enables or disables data reception.")]
  public bool AcceptData {
    // This accessor pattern repeats through the section: forward to the session and rethrow
    // `EngineException` as `DraviNixException` tagged "SNMPTCPMgr", so engine failures surface as
    // `DraviNixException`.
    get {
try {
      return obj.GetAcceptData();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
    set {
try {
      obj.SetAcceptData(value);
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  //<summary>
  //  Indicates whether the component is active.
  //</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(false)]
  [Category("SNMPTCPMgr")]
  [Description("Indicates whether the component is active.")]
  public bool Active {
    // Reading asks `IsActive` while writing calls `SetEnabledState`; these are two separate
    // session calls.
    get {
try {
      return obj.IsActive();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
    set {
try {
      obj.SetEnabledState(value);
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  //<summary>
  //  The password used for SNMPv3 authentication.
  //</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue("")]
  [Category("SNMPTCPMgr")]
  [Description("The password used for SNMPv3 authentication.")]
  public string AuthenticationPassword {
    // The password is passed as given to the session; no hashing happens in this accessor.
    get {
try {
      return obj.GetAuthPassword();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
    set {
try {
      obj.SetAuthPassword(value);
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  //<summary>
  //  The authentication protocol used for SNMPv3 packets.
  //</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(SNMPTCPMgrAuthenticationProtocols.authpHMACMD596)]
  [Category("SNMPTCPMgr")]
  [Description("The authentication protocol used for SNMPv3 packets.")]
  public SNMPTCPMgrAuthenticationProtocols AuthenticationProtocol {
    // The enum is cast to and from the session's int code, so the enum's numbers must equal the
    // session's codes; an int with no named member still comes back as an unnamed enum value.
    get {
try {
      return (SNMPTCPMgrAuthenticationProtocols) obj.GetAuthProtocol();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
    set {
try {
      obj.SetAuthProtocol((int) value);
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  //<summary>
  //  The community string used to authenticate SNMP packets.
  //</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue("public")]
  [Category("SNMPTCPMgr")]
  [Description("The community string used to authenticate SNMP packets.")]
  public string Community {
    get {
try {
      return obj.GetTrapCommunity();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
    set {
try {
      obj.SetTrapCommunity(value);
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  //<summary>
  //  The encryption algorithm used for SNMPv3 packets.
  //</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(SNMPTCPMgrEncryptionAlgorithms.encraDES)]
  [Category("SNMPTCPMgr")]
  [Description("The encryption algorithm used for SNMPv3 packets.")]
  public SNMPTCPMgrEncryptionAlgorithms EncryptionAlgorithm {
    // Same int and enum casting as `AuthenticationProtocol`, so the same numbering rule applies.
    get {
try {
      return (SNMPTCPMgrEncryptionAlgorithms) obj.GetPrivProtocol();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
    set {
try {
      obj.SetPrivProtocol((int) value);
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  //<summary>
  //  The password used for SNMPv3 privacy.
  //</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue("")]
  [Category("SNMPTCPMgr")]
  [Description("The password used for SNMPv3 privacy.")]
  public string EncryptionPassword {
    get {
try {
      return obj.GetPrivPassword();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
    set {
try {
      obj.SetPrivPassword(value);
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  //<summary>
  //  Description of the status code for the last SNMP packet received by the component.
  //</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [ReadOnly(true)]
  [DefaultValue("0")]
  [Category("SNMPTCPMgr")]
  [Description("Description of the status code for the last SNMP packet received by the component.")]
  public string ErrorDescription {
    // This and the next two properties have no setter; each returns the value the session
    // currently holds.
    get {
try {
      return obj.GetIncomingErrorName();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  //<summary>
  //  Index of the first variable (object) that caused an error from the last SNMP response.
  //</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [ReadOnly(true)]
  [DefaultValue(0)]
  [Category("SNMPTCPMgr")]
  [Description("Index of the first variable (object) that caused an error from the last SNMP response.")]
  public int ErrorIndex {
    get {
try {
      return obj.GetIncomingErrorIndex();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  //<summary>
  //  Status code for the last SNMP packet received by the component.
  //</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [ReadOnly(true)]
  [DefaultValue(0)]
  [Category("SNMPTCPMgr")]
  [Description("Status code for the last SNMP packet received by the component.")]
  public int ErrorStatus {
    get {
try {
      return obj.GetIncomingErrorStatus();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  //<summary>
  //  Returns the local engine id.
  //</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SNMPTCPMgr")]
  [Description("The Engine Id of the SNMP Manager.")]
  public byte[] LocalEngineIdB {
    get {
try {
      return obj.GetLocalEngineId();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
    set {
try {
      // The array is cloned before it is stored, so changing the caller's array later does not
      // alter the engine id; null is passed as null.
      obj.SetLocalEngineId(value != null ? (byte[])value.Clone() : null);
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }


  //<summary>
  //  Returns the local engine id.
  //</summary>
  [Browsable(true)]
  [DefaultValue("")]
  [Category("SNMPTCPMgr")]
  [Description("The Engine Id of the SNMP Manager.")]
  public string LocalEngineId {
    get {
try {
      // Converts with `EngineIdCodec` using the session charset at the time of the call, so
      // reading after a charset change can give another string for the same bytes.
      return EngineIdCodec.BytesToString(obj.GetLocalEngineId(), ((ComponentSettings) obj).GetCharset());
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
    set {
try {
      // The string and byte forms share one stored id: setting either one replaces what the other
      // returns.
      obj.SetLocalEngineId(EngineIdCodec.StringToBytes(value, ((ComponentSettings) obj).GetCharset()));
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  /// <summary>
  /// Passes `ByteArrayHelper.CopyRange(value, offset, length)` instead of `value` itself, so an id
  /// can be taken from part of a larger buffer; range handling is left to that helper.
  /// </summary>
  public void SetLocalEngineId(byte[] value, int offset, int length) {
try {
    obj.SetLocalEngineId(ByteArrayHelper.CopyRange(value, offset, length));
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
  }

  //<summary>
  //  The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
  //</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue("")]
  [Category("SNMPTCPMgr")]
  [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
  public string LocalHost {
    get {
try {
      return obj.GetLocalHost();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
    set {
try {
      // The host value goes to the session as given; no check happens in this accessor.
      obj.SetLocalHost(value);
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  //<summary>
  //  The port in the local host where the SNMP Manager is bound to.
  //</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(0)]
  [Category("SNMPTCPMgr")]
  [Description("The port in the local host where the SNMP Manager is bound to.")]
  public int LocalPort {
    get {
try {
      return obj.GetLocalPort();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
    set {
try {
      // Like every setter here, the port is not range-checked in this class; the session decides
      // what it accepts.
      obj.SetLocalPort(value);
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  //<summary>
  //  The objects in the current request.
  //</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("SNMPTCPMgr")]
  [Description("The objects in the current request.")]
  public SNMPObjectList Objects {
    get {
try {
      // Each read builds a new `SNMPObjectList` around the session's current var-binds, so two
      // reads return distinct list objects.
      return new SNMPObjectList(obj.GetVarBinds(), false);
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  //<summary>
  //  Returns the remote engine boots.
  //</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(0)]
  [Category("SNMPTCPMgr")]
  [Description("The remote engine boots (SNMPv3).")]
  public int RemoteEngineBoots {
    get {
try {
      return obj.GetRemoteEngineBoots();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
    set {
try {
      // Passed straight to the session; the `DefaultValue` of 0 matches the value applied in the
      // constructor.
      obj.SetRemoteEngineBoots(value);
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  //<summary>
  //  Returns the remote engine id.
  //</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SNMPTCPMgr")]
  [Description("The Engine Id of the remote agent.")]
  public byte[] RemoteEngineIdB {
    get {
try {
      return obj.GetRemoteEngineId();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
    set {
try {
      // Cloned on the way in, as for the local id, so the caller keeps ownership of its array.
      obj.SetRemoteEngineId(value != null ? (byte[])value.Clone() : null);
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }


  //<summary>
  //  Returns the remote engine id.
  //</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue("")]
  [Category("SNMPTCPMgr")]
  [Description("The Engine Id of the remote agent.")]
  public string RemoteEngineId {
    get {
try {
      return EngineIdCodec.BytesToString(obj.GetRemoteEngineId(), ((ComponentSettings) obj).GetCharset());
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
    set {
try {
      // Uses the same codec and charset rule as `LocalEngineId`, now for the remote id.
      obj.SetRemoteEngineId(EngineIdCodec.StringToBytes(value, ((ComponentSettings) obj).GetCharset()));
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  public void SetRemoteEngineId(byte[] value, int offset, int length) {
try {
    // Slice form of the remote id setter, taking the same path through `CopyRange` as
    // `SetLocalEngineId`.
    obj.SetRemoteEngineId(ByteArrayHelper.CopyRange(value, offset, length));
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
  }

  //<summary>
  //  Returns the remote engine time.
  //</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(0)]
  [Category("SNMPTCPMgr")]
  [Description("The remote engine time (SNMPv3).")]
  public int RemoteEngineTime {
    get {
try {
      return obj.GetRemoteEngineTime();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
    set {
try {
      // Forwarded without change; no relation to `RemoteEngineBoots` is enforced here.
      obj.SetRemoteEngineTime(value);
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  //<summary>
  //  The address of the remote host.  Domain names are resolved to IP addresses.
  //</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue("")]
  [Category("SNMPTCPMgr")]
  [Description("The address of the remote host.  Domain names are resolved to IP addresses.")]
  public string RemoteHost {
    get {
try {
      return obj.GetRemoteHost();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
    set {
try {
      obj.SetRemoteHost(value);
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  //<summary>
  //  The port where the remote SNMP agent is listening.
  //</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(161)]
  [Category("SNMPTCPMgr")]
  [Description("The port where the remote SNMP agent is listening.")]
  public int RemotePort {
    get {
try {
      return obj.GetRemotePort();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
    set {
try {
      obj.SetPort(value);
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  //<summary>
  //  The request-id to mark outgoing packets with.
  //</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(1)]
  [Category("SNMPTCPMgr")]
  [Description("The request-id to mark outgoing packets with.")]
  public int RequestId {
    get {
try {
      return obj.GetPacketMaxSize();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
    set {
try {
      obj.SetPacketVersion(value);
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  //<summary>
  //  Version of SNMP used for outgoing requests.
  //</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(SNMPTCPMgrSNMPVersions.snmpverV2c)]
  [Category("SNMPTCPMgr")]
  [Description("Version of SNMP used for outgoing requests.")]
  public SNMPTCPMgrSNMPVersions SNMPVersion {
    get {
try {
      // Same enum and int casting rule as the protocol properties; the setter goes through
      // `SetSnmpVersionCode`, also used by the constructor.
      return (SNMPTCPMgrSNMPVersions) obj.GetSnmpVersion();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
    set {
try {
      obj.SetSnmpVersionCode((int) value);
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  /// <summary>
  /// The designer calls `ShouldSerialize&lt;Name&gt;` methods by reflection, private ones included,
  /// to decide whether to write a property; here a certificate is written only when one is set.
  /// </summary>
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLAcceptServerCert() {
    return (SSLAcceptServerCert != null);
  }

  //<summary>
  //  Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
  //</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Editor("nsoftware.DraviNix.CertificateUITypeEditor", typeof(System.Drawing.Design.UITypeEditor))]
  [Category("SNMPTCPMgr")]
  [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
  public Certificate SSLAcceptServerCert {
    get {
      try {
        // Each read wraps the session's certificate in a new `Certificate`, or returns null when
        // none is set.
        Certificate2 val = obj.GetClientCertificate();
        return val != null ? new Certificate(val) : null;
      } catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
    set {
      try {
        // The wrapper is unwrapped before it is stored; null clears the certificate.
        obj.SetClientCertificate(value != null ? value.Unwrap() : null);
      } catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  //<summary>
  //  If set to True, the server asks the client(s) for a certificate.
  //</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(false)]
  [Category("SNMPTCPMgr")]
  [Description("If set to True, the server asks the client(s) for a certificate.")]
  public bool SSLAuthenticateClients {
    get {
      try {
        return obj.GetAllowResume();
      } catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
    set {
      try {
        obj.SetAllowResume(value);
      } catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLCert() {
    // As for the other certificate: serialized only when set, which means reading the property
    // during designer serialization.
    return (SSLCert != null);
  }

  //<summary>
  //  The certificate to be used during Secure Sockets Layer (SSL) negotiation.
  //</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Editor("nsoftware.DraviNix.CertificateUITypeEditor", typeof(System.Drawing.Design.UITypeEditor))]
  [Category("SNMPTCPMgr")]
  [Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
  public Certificate SSLCert {
    get {
      try {
        // Same wrapping rule: a new `Certificate` per read, null when the session has none.
        Certificate2 val = obj.GetServerCertificate();
        return val != null ? new Certificate(val) : null;
      } catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
    set {
      try {
        // Stores the unwrapped certificate; null passes through to clear it.
        obj.SetServerCertificate(value != null ? value.Unwrap() : null);
      } catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  //<summary>
  //  Whether TLS/SSL is enabled.
  //</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(false)]
  [Category("SNMPTCPMgr")]
  [Description("Whether TLS/SSL is enabled.")]
  public bool SSLEnabled {
    get {
      try {
        return obj.IsSslEnabled();
      } catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
    set {
      try {
        obj.SetSslEnabled(value);
      } catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLServerCert() {
    // Always false, so this read-only certificate is never written to designer code.
    return false;
  }

  //<summary>
  //  The server certificate for the last established connection.
  //</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [ReadOnly(true)]
  [Category("SNMPTCPMgr")]
  [Description("The server certificate for the last established connection.")]
  public Certificate SSLServerCert {
    get {
      try {
        // No setter; each read wraps the session's active certificate anew, or returns null.
        Certificate2 val = obj.GetActiveCertificate();
        return val != null ? new Certificate(val) : null;
      } catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  //<summary>
  //  Tells the component whether or not to store returned objects.
  //</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(true)]
  [Category("SNMPTCPMgr")]
  [Description("Tells the component whether or not to store returned objects.")]
  public bool StoreWalkObjects {
    get {
try {
      return obj.GetStoreWalkObjects();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
    set {
try {
      obj.SetStoreWalkObjects(value);
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  //<summary>
  //  This property includes the timeout for the component.
  //</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(60)]
  [Category("SNMPTCPMgr")]
  [Description("This property includes the timeout for the component.")]
  public int Timeout {
    get {
try {
      // The session is read through `ISnmpTimeoutSource` but written through its own `SetTimeout`.
      return ((ISnmpTimeoutSource) obj).GetTimeout();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
    set {
try {
      obj.SetTimeout(value);
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  //<summary>
  //  The user name used for SNMPv3 authentication.
  //</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue("")]
  [Category("SNMPTCPMgr")]
  [Description("The user name used for SNMPv3 authentication.")]
  public string User {
    get {
try {
      // The getter and setter both use the session's security name, the value the constructor sets
      // to "".
      return obj.GetSecurityName();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
    set {
try {
      ((SnmpSession) obj).SetSecurityName(value);
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  //<summary>
  //  The limit of oid's returned in a walk.
  //</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(0)]
  [Category("SNMPTCPMgr")]
  [Description("The limit of oid's returned in a walk.")]
  public int WalkLimit {
    get {
try {
      return obj.GetWalkLimit();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
    set {
try {
      // The limit is forwarded unchanged; the constructor starts it at 0.
      obj.SetWalkLimit(value);
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }
  #endregion

  #region Methods

  /// <summary>
  /// This method pattern repeats below: run `RTKCheck` first, then forward to the session and
  /// rethrow `EngineException` as `DraviNixException`; a failing key check stops the call before
  /// the session is touched.
  /// </summary>
  public void Activate() {
    RTKCheck();
try {
    ((AgentLifecycle) obj).Activate();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
  }

  //<summary>
  //  Passes the configuration string into SNMPTCPMgr.
  //</summary>
  public string Config(string configurationString) {
    // "NodeID", "BuildInfo", "MajorVersion" and "LicenseInfo" are answered in this class without a
    // key check. The comparisons are exact and case-sensitive, so "buildinfo" goes to the session
    // instead. A null argument fails with `NullReferenceException` at the `StartsWith` call.
    if (configurationString == ("NodeID")) return NodeIdProvider.K(); else if (configurationString == ("BuildInfo")) return "24.0.9149"; else if (configurationString == ("MajorVersion")) return "24"; else if (configurationString == ("LicenseInfo")) return ((String) LicenseHelper.A(66, typeof(SNMPTCPMgr), rtk, "")); else if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
      // The text after the prefix goes to `LicenseHelper.X`, and the result is always "". Example:
      // "SetEditionAndPlat=ABC" has an 18-character prefix, so `Substring(18)` passes "ABC".
      LicenseHelper.X(configurationString.Substring("SetEditionAndPlat=".Length));return "";
    } else {
      // Matches after trimming and ignoring case, and only when an '=' follows position 0.
      // Example: "  usefipscompliantapi=true" calls `LicenseHelper.r` with the current key before
      // the setting reaches the session.
      if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) { LicenseHelper.r(rtk); }
      // Only settings that reach the session go through the key check; the values answered above
      // skip it.
      RTKCheck();
try {
      // The session parses the setting and returns its reply string, which is passed back
      // unchanged.
      return obj.ProcessSetting(configurationString);
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
    }
  }

  public void Deactivate() {
    // Same guard and error wrapping as `Activate`, calling the session's `Deactivate` through the
    // same lifecycle cast.
    RTKCheck();
try {
    ((AgentLifecycle) obj).Deactivate();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
  }

  //<summary>
  //  Discovers the engine data of the target SNMP agent.
  //</summary>
  public void Discover() {
    RTKCheck();
try {
    obj.SendSecureRequest();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
  }

  //<summary>
  //  This method processes events in the queue.
  //</summary>
  public void DoEvents() {
    // Runs the session's queued event processing on the caller's thread, so Fire methods reached
    // from here run on that thread unless `InvokeThrough` is set.
    RTKCheck();
try {
    obj.DoEvents();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
  }

  //<summary>
  //  Encrypts the AuthenticationPassword and/or EncryptionPassword.
  //</summary>
  public void HashPasswords() {
    RTKCheck();
try {
    obj.RefreshAllEntries();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
  }

  //<summary>
  //  Interrupt the current method.
  //</summary>
  public void Interrupt() {
    RTKCheck();
try {
    obj.Reset();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
  }

  //<summary>
  //  Resets the state of the component.
  //</summary>
  public void Reset() {
    RTKCheck();
try {
    obj.Cancel();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
  }

  //<summary>
  //  Sends an SNMP GetBulk request to an SNMP agent.
  //</summary>
  public void SendGetBulkRequest(int nonRepeaters, int maxRepetitions) {
    RTKCheck();
try {
    obj.SendInformRequest(nonRepeaters, maxRepetitions);
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
  }

  //<summary>
  //  Sends an SNMP GetNext request to an SNMP agent.
  //</summary>
  public void SendGetNextRequest() {
    RTKCheck();
try {
    obj.SendGetNextRequest();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
  }

  //<summary>
  //  Sends an SNMP Get request to an SNMP agent.
  //</summary>
  public void SendGetRequest() {
    RTKCheck();
try {
    obj.SendGetRequest();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
  }

  //<summary>
  //  Sends an SNMP InformRequest request to an SNMP manager.
  //</summary>
  public void SendInformRequest() {
    RTKCheck();
try {
    obj.SendGetBulkRequest();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
  }

  //<summary>
  //  Sends an SNMP Set request to an SNMP agent.
  //</summary>
  public void SendSetRequest() {
    RTKCheck();
try {
    obj.SendSetRequest();
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
  }

  //<summary>
  //  Returns the value of OID.
  //</summary>
  public string Value(string OID) {
    RTKCheck();
try {
    // The OID string is passed to the session unchanged and its reply is returned as is.
    return obj.GetOidValue(OID);
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
  }

  //<summary>
  //  Retrieves the values of the specified table's columns.
  //</summary>
  public void Walk(string tableOid) {
    RTKCheck();
try {
    // The table OID is forwarded as given.
    obj.Walk(tableOid);
} catch (EngineException e) { throw new DraviNixException(e, "SNMPTCPMgr"); }
  }
  #endregion

}
}
