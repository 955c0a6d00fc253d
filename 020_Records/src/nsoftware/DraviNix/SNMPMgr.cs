namespace nsoftware.DraviNix {
using System;
using System.Text;
using System.ComponentModel;
using System.Security.Permissions;
using Records;

/// <summary>The SNMPMgr component processes SNMP messages and generates SNMP events.</summary>
///
///<remarks>
/// <para>The SNMPMgr is an SNMP manager that provides a high level interface to SNMP operations using SNMP protocol versions 1, 2, and 3. The component runs asynchronously and issues events to process the response to each SNMP packet that is sent. Both trap and inform operations are supported. The SNMPMgr supports the transmission of SNMP messages in a way that accommodates the simultaneous polling of several SNMP devices. An instance of the component is required for each SNMP device being polled.</para>
/// <para><b>Remote vs. Local Host</b></para>
/// <para>For outbound messages, the <see cref="RemoteHost" /> is the remote end of the connection. An agent must be listening on this address that is compatible with the configured protocol. For inbound messages, the <see cref="LocalHost" /> is the local address where messages will be received. The SNMP Manager will listen to this address for all Informs or Traps from remote hosts.</para>
/// <para><b>Query Everything Using a Walk</b></para>
/// <para>The SNMPMgr also provides the ability to perform a walk of a given OID. The walk progresses through each OID, and when an OID is returned that doesn't contain the initial OID (and is out of the table), the walk is complete. </para>
/// <para><b>Secure SNMP</b></para>
/// <para>The SNMPMgr supports Secure SNMP with protocol version SV3. Under SNMP v. 3, specific authentication and encryption methods can be used. SV3 authentication allows users to provide a specific methodology to authenticate a message. SNMPv3 encryption methods allow users to encrypt an SNMP message.</para>
/// <para><b>Object identifiers</b></para>
/// <para>The component allows OIDs to be specified using the standard numeric OID notation.</para>
/// <para><b>SNMPMgr Vs. SNMPAgent</b></para>
/// <para>The SNMPMgr differs from the <see cref="SNMPAgent">SNMPAgent</see> in that the SNMPMgr is used to initiate messages whereas the SNMPAgent listens for SNMP messages.</para>
/// <para><b>Using The Reset Method</b></para>
/// <para>Changes to properties may not take effect until <see cref="Reset">
/// Reset</see> is called. For example, changing <see cref="LocalHost">LocalHost</see> while already listening for packets will not have any effect until the <see cref="Reset">Reset</see> method is called.</para>
/// </remarks>

[System.ComponentModel.DefaultEvent("OnTrap")]
[LicenseProvider(typeof(SNMPMgrExtraValues))]
public class SNMPMgr : System.ComponentModel.Component, ISnmpActivatable, IAgentControl {

  static private readonly Object licenseManagerLock = new Object();
  private SnmpCore obj;
  private object syncObj;
  private string rtk;
  private System.ComponentModel.License lob;

  static object httpCtx;

  /// <summary>
  /// httpCtx is checked first. The fallback never throws out of here: any exception becomes a null
  /// result, which the constructor treats as having no context.
  /// </summary>
  private static object GetHttpContext() {
    try { return httpCtx ?? GetHttpContextBase(); } catch { return null; }
  }
  private static object GetHttpContextBase() {
    return null; 
  }

  public SNMPMgr() : this(null, null) {}

  public SNMPMgr(string rtk) : this(null, rtk) {}

  public SNMPMgr(System.ComponentModel.IContainer container) : this(container, null) {}

  bool rtk_pass = false;
  /// <summary>
  /// All public constructors funnel here. The container registration comes first, so the component
  /// belongs to a designer container even if the setup below fails.
  /// </summary>
  public SNMPMgr(System.ComponentModel.IContainer container, string rtk) {
    if (container != null) container.Add(this);

    try {
      // syncObj is shared with the engine and is also the lock taken by InvokeEvent. It must exist
      // before SnmpCore is built, because the core receives it.
      syncObj = new object();
      obj = new SnmpCore(this, syncObj);
      
      obj.F("DraviNix");
      obj.O("9149");
      
      // Engine defaults are set here. They match the DefaultValue attributes on the public
      // properties: an empty password, "public" community, port 161, SNMP v2c, StoreWalkObjects
      // true, Timeout 60 and WalkLimit 0. If a default changes here, the matching attribute must
      // change too, or the designer will serialize wrong values.
      obj.SetAuthPassword("");
      obj.SetTrapCommunity("public");
      obj.SetPrivPassword("");
      // The engine ids start as empty arrays rather than null, so their getters return a non-null
      // value before anything is assigned.
      obj.SetLocalEngineId(new byte[0]);
      obj.SetLocalPort(0);
      obj.SetRemoteEngineBoots(0);
      obj.SetRemoteEngineId(new byte[0]);
      obj.SetRemoteEngineTime(0);
      obj.SetRemoteHost("");
      obj.SetPort(161);
      // The literal 2 stands for the enum value named in the inline note. The core takes a plain
      // int, which is why the enum is not used directly.
      obj.SetSnmpVersionCode(2 /* SNMPMgrSNMPVersions.snmpverV2c */);
      obj.SetAllowResume(false);
      obj.SetStoreWalkObjects(true);
      obj.SetTimeout(60);
      ((SnmpSession) obj).SetSecurityName("");
      obj.SetWalkLimit(0);
    } catch (EngineException) { 
    }
    // An explicit runtime key takes priority over the other checks. It is validated right away,
    // and later calls skip the check through rtk_pass.
    if (rtk != null) {
      this.rtk = rtk;
      RTKCheck();
    } else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
      // Validation swaps the process-wide LicenseManager.CurrentContext. The lock on the
      // LicenseManager type keeps two constructors from swapping it at the same time.
      lock (typeof(System.ComponentModel.LicenseManager)) {
        System.ComponentModel.LicenseContext savedLicenseContext = System.ComponentModel.LicenseManager.CurrentContext;
        try {
          System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
          // LockContext holds the context for the duration of Validate. The finally block then
          // unlocks it and restores the saved context, even when Validate throws.
          System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
          System.ComponentModel.LicenseManager.Validate(typeof(SNMPMgr), this);
        } catch (Exception) {
        } finally {
          System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
          System.ComponentModel.LicenseManager.CurrentContext = savedLicenseContext;
        }
      }
    } else {
      // In the default path a failed validation throws out of the constructor. The returned
      // license is kept in lob and released in MyDispose.
      lob = System.ComponentModel.LicenseManager.Validate(typeof(SNMPMgr), this);
    }
  }


  [Description("Information about the component. Click to visit the product web page.")]
  [ParenthesizePropertyName(true)]
  [Editor(typeof(AboutSNMPMgrTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
  [DefaultValue("DraviNix 2024 - www.nsoftware.com")]
  public string About {
    get { return "DraviNix 2024 [Build 9149]"; }
	set {}
  }

  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("SNMPMgr")]
  [Description("Runtime license key (derived automatically from the development license).")]
  [DefaultValue("")]
  public string RuntimeLicense {
    // The getter returns a cached key if there is one. Otherwise it asks LicenseHelper for a key
    // and caches the answer in rtk. Any error is swallowed and yields an empty string, never null.
    get { 
      if  (rtk != null && rtk.Length > 0) return rtk;
      try {
        int type = 0;
        rtk = LicenseHelper.T(64, typeof(SNMPMgr), ref type); 
      } catch (Exception) {}
      return rtk ?? "";
    }
    // A null or empty value is ignored and leaves the current key in place. The single value "-"
    // is the only way to clear the key: it sets rtk to null, so the getter derives a key again.
    set {
      if (value != null && value.Length > 0) {
        rtk = value;
      }
      if (value == "-") rtk = null;
    }
  }

  /// <summary>
  /// The key check runs at most once per instance. rtk_pass is set only after K returns, so if K
  /// throws, the next call tries again.
  /// </summary>
  private void RTKCheck() {
    if (!rtk_pass) {
	  LicenseHelper.K(64, typeof(SNMPMgr), rtk);	  
      rtk_pass = true;
    }
  }

  /// <summary>
  /// The license is released before the engine. Both are safe to call twice, because lob is set to
  /// null and obj's Dispose is the last step.
  /// </summary>
  private void MyDispose() {
    if (lob != null) {
      lob.Dispose();
      lob = null;
    }
    if (obj != null) obj.Dispose();
  }




  /// <summary>
  /// The finally block makes sure base.Dispose runs even when releasing the license or the engine
  /// throws.
  /// </summary>
  protected override void Dispose(bool disposing) {
    try {
      MyDispose();
    } finally {
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// Each Fire method below follows one pattern. It copies the engine's values into a fresh args
  /// object, stamps the component charset, and runs the handler. If a handler throws, the error is
  /// reported and passed to obj.SetPendingError, so the exception never unwinds into the engine. Parameters
  /// passed as one-element arrays are out-values: the handler's choice is copied back into slot 0
  /// after the call, and the caller reads it from there.
  /// </summary>
  public delegate void OnBadPacketHandler(object sender, SNMPMgrBadPacketEventArgs e);
  public delegate void OnConnectedHandler(object sender, SNMPMgrConnectedEventArgs e);
  public delegate void OnDisconnectedHandler(object sender, SNMPMgrDisconnectedEventArgs e);
  public delegate void OnDiscoveryRequestHandler(object sender, SNMPMgrDiscoveryRequestEventArgs e);
  public delegate void OnDiscoveryResponseHandler(object sender, SNMPMgrDiscoveryResponseEventArgs e);
  public delegate void OnErrorHandler(object sender, SNMPMgrErrorEventArgs e);
  public delegate void OnHashPasswordHandler(object sender, SNMPMgrHashPasswordEventArgs e);
  public delegate void OnInformRequestHandler(object sender, SNMPMgrInformRequestEventArgs e);
  public delegate void OnPacketTraceHandler(object sender, SNMPMgrPacketTraceEventArgs e);
  public delegate void OnReadyToSendHandler(object sender, SNMPMgrReadyToSendEventArgs e);
  public delegate void OnReportHandler(object sender, SNMPMgrReportEventArgs e);
  public delegate void OnResponseHandler(object sender, SNMPMgrResponseEventArgs e);
  public delegate void OnSSLClientAuthenticationHandler(object sender, SNMPMgrSSLClientAuthenticationEventArgs e);
  public delegate void OnSSLServerAuthenticationHandler(object sender, SNMPMgrSSLServerAuthenticationEventArgs e);
  public delegate void OnSSLStatusHandler(object sender, SNMPMgrSSLStatusEventArgs e);
  public delegate void OnTrapHandler(object sender, SNMPMgrTrapEventArgs e);

  ///<summary> Fired for erroneous and/or malformed messages. </summary>
  [Description("Fired for erroneous and/or malformed messages.")]
  public event OnBadPacketHandler OnBadPacket;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireBadPacket(byte[] packet,string sourceAddress,int sourcePort,int errorCode,string errorDescription,bool[] report) {
    if (OnBadPacket != null) {
      // The charset is read from the engine's settings at the moment of firing. The default set in
      // the args class is always overwritten here.
      SNMPMgrBadPacketEventArgs e = new SNMPMgrBadPacketEventArgs();      e.Charset = ((ComponentSettings) obj).GetCharset();
	  e._PacketB = packet;
	e._SourceAddress = sourceAddress;
	e._SourcePort = sourcePort;
	e._ErrorCode = errorCode;
	e._ErrorDescription = errorDescription;
	// The handler sees the engine's current Report choice. Whatever it leaves in e.Report is
	// written back below, even if the handler threw.
	e._Report = report[0];

      try {
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
          InvokeEvent(OnBadPacket, e);
        } else OnBadPacket(this, e);
      } catch (Exception _ex) {
        EngineException ce = new EngineException(_ex, -1, "An unhandled error occurred in the BadPacket event handler: " + _ex.Message);
        ReportEventError(ce); obj.SetPendingError(ce);
      }
	  // The write-back happens after the try/catch, so a handler that throws still returns its
	  // last value of Report to the engine.
	  report[0] = e._Report;
    }
  }

  ///<summary> Fired immediately after a connection completes (or fails). </summary>
  [Description("Fired immediately after a connection completes (or fails).")]
  public event OnConnectedHandler OnConnected;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireConnected(string remoteAddress,int remotePort,int statusCode,string description) {
    if (OnConnected != null) {
      SNMPMgrConnectedEventArgs e = new SNMPMgrConnectedEventArgs();      e.Charset = ((ComponentSettings) obj).GetCharset();
	  e._RemoteAddress = remoteAddress;
	e._RemotePort = remotePort;
	e._StatusCode = statusCode;
	e._Description = description;

      try {
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
          InvokeEvent(OnConnected, e);
        } else OnConnected(this, e);
      } catch (Exception _ex) {
        EngineException ce = new EngineException(_ex, -1, "An unhandled error occurred in the Connected event handler: " + _ex.Message);
        ReportEventError(ce); obj.SetPendingError(ce);
      }
    
    }
  }

  ///<summary> Fired when a connection is closed. </summary>
  [Description("Fired when a connection is closed.")]
  public event OnDisconnectedHandler OnDisconnected;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireDisconnected(string remoteAddress,int remotePort,int statusCode,string description) {
    if (OnDisconnected != null) {
      SNMPMgrDisconnectedEventArgs e = new SNMPMgrDisconnectedEventArgs();      e.Charset = ((ComponentSettings) obj).GetCharset();
	  e._RemoteAddress = remoteAddress;
	e._RemotePort = remotePort;
	e._StatusCode = statusCode;
	e._Description = description;

      try {
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
          InvokeEvent(OnDisconnected, e);
        } else OnDisconnected(this, e);
      } catch (Exception _ex) {
        EngineException ce = new EngineException(_ex, -1, "An unhandled error occurred in the Disconnected event handler: " + _ex.Message);
        ReportEventError(ce); obj.SetPendingError(ce);
      }
    
    }
  }

  ///<summary> Fired when an SNMPv3 discovery packet is received. </summary>
  [Description("Fired when an SNMPv3 discovery packet is received.")]
  public event OnDiscoveryRequestHandler OnDiscoveryRequest;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireDiscoveryRequest(byte[] engineId,int engineBoots,int engineTime,string user,int securityLevel,string sourceAddress,int sourcePort,bool[] respond) {
    if (OnDiscoveryRequest != null) {
      SNMPMgrDiscoveryRequestEventArgs e = new SNMPMgrDiscoveryRequestEventArgs();      e.Charset = ((ComponentSettings) obj).GetCharset();
	  e._EngineIdB = engineId;
	e._EngineBoots = engineBoots;
	e._EngineTime = engineTime;
	e._User = user;
	e._SecurityLevel = securityLevel;
	e._SourceAddress = sourceAddress;
	e._SourcePort = sourcePort;
	// Respond starts with the engine's proposed value. The handler may change it to decide whether
	// a discovery reply is sent.
	e._Respond = respond[0];

      try {
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
          InvokeEvent(OnDiscoveryRequest, e);
        } else OnDiscoveryRequest(this, e);
      } catch (Exception _ex) {
        EngineException ce = new EngineException(_ex, -1, "An unhandled error occurred in the DiscoveryRequest event handler: " + _ex.Message);
        ReportEventError(ce); obj.SetPendingError(ce);
      }
	  respond[0] = e._Respond;
    }
  }

  ///<summary> Fired when an SNMPv3 discovery response is received. </summary>
  [Description("Fired when an SNMPv3 discovery response is received.")]
  public event OnDiscoveryResponseHandler OnDiscoveryResponse;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireDiscoveryResponse(byte[] engineId,int engineBoots,int engineTime,string user,int securityLevel,string sourceAddress,int sourcePort) {
    if (OnDiscoveryResponse != null) {
      SNMPMgrDiscoveryResponseEventArgs e = new SNMPMgrDiscoveryResponseEventArgs();      e.Charset = ((ComponentSettings) obj).GetCharset();
	  e._EngineIdB = engineId;
	e._EngineBoots = engineBoots;
	e._EngineTime = engineTime;
	e._User = user;
	e._SecurityLevel = securityLevel;
	e._SourceAddress = sourceAddress;
	e._SourcePort = sourcePort;

      try {
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
          InvokeEvent(OnDiscoveryResponse, e);
        } else OnDiscoveryResponse(this, e);
      } catch (Exception _ex) {
        EngineException ce = new EngineException(_ex, -1, "An unhandled error occurred in the DiscoveryResponse event handler: " + _ex.Message);
        ReportEventError(ce); obj.SetPendingError(ce);
      }
    
    }
  }

  ///<summary> Fired when information is available about errors during data delivery. </summary>
  [Description("Fired when information is available about errors during data delivery.")]
  public event OnErrorHandler OnError;
  /// <summary>
  /// FireError's own catch block passes the error only to obj.SetPendingError and skips ReportEventError. A
  /// throwing OnError handler therefore cannot re-enter itself without end.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode,string description) {
    if (OnError != null) {
      SNMPMgrErrorEventArgs e = new SNMPMgrErrorEventArgs();      e.Charset = ((ComponentSettings) obj).GetCharset();
	  e._ErrorCode = errorCode;
	e._Description = description;

      try {
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
          InvokeEvent(OnError, e);
        } else OnError(this, e);
      } catch (Exception _ex) {
        // ReportEventError is left out on purpose here, because it would call the same OnError
        // handler that just threw.
        EngineException ce = new EngineException(_ex, -1, "An unhandled error occurred in the Error event handler: " + _ex.Message);
		obj.SetPendingError(ce);
      }
    
    }
  }

  ///<summary> Fired before and after a password is hashed. </summary>
  [Description("Fired before and after a password is hashed.")]
  public event OnHashPasswordHandler OnHashPassword;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireHashPassword(string password,int authAlgorithm,string[] hash) {
    if (OnHashPassword != null) {
      SNMPMgrHashPasswordEventArgs e = new SNMPMgrHashPasswordEventArgs();      e.Charset = ((ComponentSettings) obj).GetCharset();
	  e._Password = password;
	e._AuthAlgorithm = authAlgorithm;
	// Hash is an in/out value. The handler may supply its own hash, which the engine then reads
	// back from hash[0].
	e._Hash = hash[0];

      try {
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
          InvokeEvent(OnHashPassword, e);
        } else OnHashPassword(this, e);
      } catch (Exception _ex) {
        EngineException ce = new EngineException(_ex, -1, "An unhandled error occurred in the HashPassword event handler: " + _ex.Message);
        ReportEventError(ce); obj.SetPendingError(ce);
      }
	  hash[0] = e._Hash;
    }
  }

  ///<summary> Fired when an InformRequest packet is received. </summary>
  [Description("Fired when an InformRequest packet is received.")]
  public event OnInformRequestHandler OnInformRequest;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireInformRequest(int requestId,int SNMPVersion,string community,string user,int securityLevel,string sourceAddress,int sourcePort,int[] errorIndex,int[] errorStatus,string errorDescription,bool[] respond) {
    if (OnInformRequest != null) {
      SNMPMgrInformRequestEventArgs e = new SNMPMgrInformRequestEventArgs();      e.Charset = ((ComponentSettings) obj).GetCharset();
	  e._RequestId = requestId;
	e._SNMPVersion = SNMPVersion;
	e._Community = community;
	e._User = user;
	e._SecurityLevel = securityLevel;
	e._SourceAddress = sourceAddress;
	e._SourcePort = sourcePort;
	// ErrorIndex, ErrorStatus and Respond are out-values for the reply to an inform. The
	// description is input only and is not read back.
	e._ErrorIndex = errorIndex[0];
	e._ErrorStatus = errorStatus[0];
	e._ErrorDescription = errorDescription;
	e._Respond = respond[0];

      try {
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
          InvokeEvent(OnInformRequest, e);
        } else OnInformRequest(this, e);
      } catch (Exception _ex) {
        EngineException ce = new EngineException(_ex, -1, "An unhandled error occurred in the InformRequest event handler: " + _ex.Message);
        ReportEventError(ce); obj.SetPendingError(ce);
      }
	  // These three values are copied back in the same order they were read. The engine uses them
	  // when it builds the response packet.
	  errorIndex[0] = e._ErrorIndex;
	  errorStatus[0] = e._ErrorStatus;
	  respond[0] = e._Respond;
    }
  }

  ///<summary> Fired for every packet sent or received. </summary>
  [Description("Fired for every packet sent or received.")]
  public event OnPacketTraceHandler OnPacketTrace;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FirePacketTrace(byte[] packet,int direction,string packetAddress,int packetPort) {
    if (OnPacketTrace != null) {
      SNMPMgrPacketTraceEventArgs e = new SNMPMgrPacketTraceEventArgs();      e.Charset = ((ComponentSettings) obj).GetCharset();
	  e._PacketB = packet;
	e._Direction = direction;
	e._PacketAddress = packetAddress;
	e._PacketPort = packetPort;

      try {
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
          InvokeEvent(OnPacketTrace, e);
        } else OnPacketTrace(this, e);
      } catch (Exception _ex) {
        EngineException ce = new EngineException(_ex, -1, "An unhandled error occurred in the PacketTrace event handler: " + _ex.Message);
        ReportEventError(ce); obj.SetPendingError(ce);
      }
    
    }
  }

  ///<summary> Fired when the component is ready to send data. </summary>
  [Description("Fired when the component is ready to send data.")]
  public event OnReadyToSendHandler OnReadyToSend;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireReadyToSend() {
    if (OnReadyToSend != null) {
      SNMPMgrReadyToSendEventArgs e = new SNMPMgrReadyToSendEventArgs();      e.Charset = ((ComponentSettings) obj).GetCharset();

      try {
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
          InvokeEvent(OnReadyToSend, e);
        } else OnReadyToSend(this, e);
      } catch (Exception _ex) {
        EngineException ce = new EngineException(_ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + _ex.Message);
        ReportEventError(ce); obj.SetPendingError(ce);
      }
    
    }
  }

  ///<summary> Fired when a Report packet is received. </summary>
  [Description("Fired when a Report packet is received.")]
  public event OnReportHandler OnReport;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireReport(int requestId,int SNMPVersion,string community,string user,int securityLevel,string sourceAddress,int sourcePort,int errorIndex,int errorStatus,string errorDescription) {
    if (OnReport != null) {
      SNMPMgrReportEventArgs e = new SNMPMgrReportEventArgs();      e.Charset = ((ComponentSettings) obj).GetCharset();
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
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
          InvokeEvent(OnReport, e);
        } else OnReport(this, e);
      } catch (Exception _ex) {
        EngineException ce = new EngineException(_ex, -1, "An unhandled error occurred in the Report event handler: " + _ex.Message);
        ReportEventError(ce); obj.SetPendingError(ce);
      }
    
    }
  }

  ///<summary> Fired when a GetResponse packet is received. </summary>
  [Description("Fired when a GetResponse packet is received.")]
  public event OnResponseHandler OnResponse;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireResponse(int requestId,int SNMPVersion,string community,string user,int securityLevel,string sourceAddress,int sourcePort,int errorIndex,int errorStatus,string errorDescription) {
    if (OnResponse != null) {
      SNMPMgrResponseEventArgs e = new SNMPMgrResponseEventArgs();      e.Charset = ((ComponentSettings) obj).GetCharset();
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
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
          InvokeEvent(OnResponse, e);
        } else OnResponse(this, e);
      } catch (Exception _ex) {
        EngineException ce = new EngineException(_ex, -1, "An unhandled error occurred in the Response event handler: " + _ex.Message);
        ReportEventError(ce); obj.SetPendingError(ce);
      }
    
    }
  }

  ///<summary> Fired when the client presents its credentials to the server.  </summary>
  [Description("Fired when the client presents its credentials to the server.")]
  public event OnSSLClientAuthenticationHandler OnSSLClientAuthentication;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSSLClientAuthentication(string remoteAddress,int remotePort,byte[] certEncoded,string certSubject,string certIssuer,string status,bool[] accept) {
    if (OnSSLClientAuthentication != null) {
      SNMPMgrSSLClientAuthenticationEventArgs e = new SNMPMgrSSLClientAuthenticationEventArgs();      e.Charset = ((ComponentSettings) obj).GetCharset();
	  e._RemoteAddress = remoteAddress;
	e._RemotePort = remotePort;
	e._CertEncodedB = certEncoded;
	e._CertSubject = certSubject;
	e._CertIssuer = certIssuer;
	e._Status = status;
	// Accept starts with the engine's own verdict on the certificate. The handler can override
	// that verdict either way, and the engine honours the value written back to accept[0].
	e._Accept = accept[0];

      try {
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
          InvokeEvent(OnSSLClientAuthentication, e);
        } else OnSSLClientAuthentication(this, e);
      } catch (Exception _ex) {
        EngineException ce = new EngineException(_ex, -1, "An unhandled error occurred in the SSLClientAuthentication event handler: " + _ex.Message);
        ReportEventError(ce); obj.SetPendingError(ce);
      }
	  accept[0] = e._Accept;
    }
  }

  ///<summary> Fires when connecting to the server. </summary>
  [Description("Fires when connecting to the server.")]
  public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSSLServerAuthentication(string remoteAddress,int remotePort,byte[] certEncoded,string certSubject,string certIssuer,string status,bool[] accept) {
    if (OnSSLServerAuthentication != null) {
      SNMPMgrSSLServerAuthenticationEventArgs e = new SNMPMgrSSLServerAuthenticationEventArgs();      e.Charset = ((ComponentSettings) obj).GetCharset();
	  e._RemoteAddress = remoteAddress;
	e._RemotePort = remotePort;
	e._CertEncodedB = certEncoded;
	e._CertSubject = certSubject;
	e._CertIssuer = certIssuer;
	e._Status = status;
	// Same in/out contract as for the client certificate: the handler's Accept value decides
	// whether the server certificate is taken.
	e._Accept = accept[0];

      try {
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
          InvokeEvent(OnSSLServerAuthentication, e);
        } else OnSSLServerAuthentication(this, e);
      } catch (Exception _ex) {
        EngineException ce = new EngineException(_ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + _ex.Message);
        ReportEventError(ce); obj.SetPendingError(ce);
      }
	  accept[0] = e._Accept;
    }
  }

  ///<summary> Shows the progress of the secure connection. </summary>
  [Description("Shows the progress of the secure connection.")]
  public event OnSSLStatusHandler OnSSLStatus;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSSLStatus(string remoteAddress,int remotePort,string message) {
    if (OnSSLStatus != null) {
      SNMPMgrSSLStatusEventArgs e = new SNMPMgrSSLStatusEventArgs();      e.Charset = ((ComponentSettings) obj).GetCharset();
	  e._RemoteAddress = remoteAddress;
	e._RemotePort = remotePort;
	e._Message = message;

      try {
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
          InvokeEvent(OnSSLStatus, e);
        } else OnSSLStatus(this, e);
      } catch (Exception _ex) {
        EngineException ce = new EngineException(_ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + _ex.Message);
        ReportEventError(ce); obj.SetPendingError(ce);
      }
    
    }
  }

  ///<summary> Fired when a SNMP trap packet is received. </summary>
  [Description("Fired when a SNMP trap packet is received.")]
  public event OnTrapHandler OnTrap;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTrap(int requestId,int SNMPVersion,string community,string user,int securityLevel,string trapOID,long timeStamp,string sourceAddress,int sourcePort) {
    if (OnTrap != null) {
      SNMPMgrTrapEventArgs e = new SNMPMgrTrapEventArgs();      e.Charset = ((ComponentSettings) obj).GetCharset();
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
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
          InvokeEvent(OnTrap, e);
        } else OnTrap(this, e);
      } catch (Exception _ex) {
        EngineException ce = new EngineException(_ex, -1, "An unhandled error occurred in the Trap event handler: " + _ex.Message);
        ReportEventError(ce); obj.SetPendingError(ce);
      }
    
    }
  }

/// <summary>
/// Delivers an error raised by another event's handler to OnError. OnError is invoked directly on
/// the current thread, not through InvokeThrough.
/// </summary>
private void ReportEventError(EngineException ce) {
  if (OnError != null) {
    SNMPMgrErrorEventArgs e = new SNMPMgrErrorEventArgs();
    e._ErrorCode = ce.M();
    e._Description = ce.s();
    OnError(this, e);
  }
}

  /// <summary>
  /// When this is null, every event runs on the engine's thread.
  /// </summary>
  private System.Threading.SynchronizationContext invoker = null;
  [Browsable(true)]
  [DefaultValue(null)]
  [Description("If set to a valid Control, all event calls are synchronized through it.")]
  public System.Threading.SynchronizationContext InvokeThrough {
    // Events are routed through this context only when it is set and is not already the current
    // context. A value set while events are being raised affects the next event, not the one in
    // progress.
    get { return invoker; }
    set { invoker = value; }
  }

  /// <summary>
  /// Marshals a handler onto the InvokeThrough context and blocks until it has run. The Fire
  /// methods only come here when invoker is set and differs from the current context. Posting to
  /// the context we are already on and then waiting would never let the callback run. The wait is
  /// needed because out-values such as Accept or Respond are read back from the args right after
  /// this returns.
  /// </summary>
  private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
    // The wait is done under syncObj. ThreadWaiter.B is given syncObj and a 10 ms period, so this
    // thread checks the flag at least every 10 ms rather than relying on a signal.
    lock (syncObj) {
      bool finished = false;
      Exception handlerError = null;
      // Post is asynchronous. Without the loop below, this method would return before the handler
      // ran, and the caller would read stale out-values.
      invoker.Post(new System.Threading.SendOrPostCallback(
        delegate(object obj) {
          // The handler runs on the context's thread. An exception it throws is kept and rethrown
          // below, so it reaches the calling Fire method's try block.
          try {
            onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs}); 
          } catch (Exception ex) {
            handlerError = ex.InnerException ?? ex;
          } finally {
            // The flag is set in finally so that the waiting loop ends even when the handler
            // throws. Otherwise the engine thread would spin forever.
            finished = true;
          }
        }), null);
      // This polls rather than using a dedicated event. Each pass waits at most about 10 ms, so
      // the handler's completion is noticed within roughly that time.
      while (!finished) {
        ThreadWaiter.B(syncObj, 10);
      }
      if (handlerError != null) throw handlerError;
    }
  }


  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  public object SyncRoot {
    // Reads and writes are handed straight to the engine's settings. This is a separate object
    // from the private syncObj used by InvokeEvent.
    get { return ((ComponentSettings) obj).GetSyncRoot(); }
    set { obj.SetSyncRoot(value); }
  }



  /// <summary>Enables or disables data reception.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(true)]
  [Category("SNMPMgr")]
  [Description("Enables or disables data reception.")]
  public bool AcceptData {
    // Every property below follows one pattern. It forwards to the engine and rewraps any
    // EngineException as DraviNixException tagged "SNMPMgr", so callers only ever see the
    // public exception type.
    get { try { return obj.GetAcceptData(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
    set { try { obj.SetAcceptData(value); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }



  /// <summary>Indicates whether the component is active.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(false)]
  [Category("SNMPMgr")]
  [Description("Indicates whether the component is active.")]
  public bool Active {
    get { try { return obj.IsActive(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
    // Setting true or false asks the engine to change its enabled state. The getter reports the
    // engine's actual state, which can differ from the last value set if activation failed.
    set { try { obj.SetEnabledState(value); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }



  /// <summary>The password used for SNMPv3 authentication.</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue("")]
  [Category("SNMPMgr")]
  [Description("The password used for SNMPv3 authentication.")]
  public string AuthenticationPassword {
    get { try { return obj.GetAuthPassword(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
    set { try { obj.SetAuthPassword(value); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }


  /// <summary>The authentication protocol used for SNMPv3 packets.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(SNMPMgrAuthenticationProtocols.authpHMACMD596)]
  [Category("SNMPMgr")]
  [Description("The authentication protocol used for SNMPv3 packets.")]
  public SNMPMgrAuthenticationProtocols AuthenticationProtocol {
    get { try { return (SNMPMgrAuthenticationProtocols) obj.GetAuthProtocol(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
    set { try { obj.SetAuthProtocol((int) value); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }



  /// <summary>The community string used to authenticate SNMP packets.</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue("public")]
  [Category("SNMPMgr")]
  [Description("The community string used to authenticate SNMP packets.")]
  public string Community {
    // Community is stored through the core's trap-community accessor. Its default "public" comes
    // from the constructor.
    get { try { return obj.GetTrapCommunity(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
    set { try { obj.SetTrapCommunity(value); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }


  /// <summary>The encryption algorithm used for SNMPv3 packets.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(SNMPMgrEncryptionAlgorithms.encraDES)]
  [Category("SNMPMgr")]
  [Description("The encryption algorithm used for SNMPv3 packets.")]
  public SNMPMgrEncryptionAlgorithms EncryptionAlgorithm {
    get { try { return (SNMPMgrEncryptionAlgorithms) obj.GetPrivProtocol(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
    set { try { obj.SetPrivProtocol((int) value); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }



  /// <summary>The password used for SNMPv3 privacy.</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue("")]
  [Category("SNMPMgr")]
  [Description("The password used for SNMPv3 privacy.")]
  public string EncryptionPassword {
    get { try { return obj.GetPrivPassword(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
    set { try { obj.SetPrivPassword(value); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }


  /// <summary>Description of the status code for the last SNMP packet received by the component.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [ReadOnly(true)]
  [DefaultValue("0")]
  [Category("SNMPMgr")]
  [Description("Description of the status code for the last SNMP packet received by the component.")]
  public string ErrorDescription {
    // The DefaultValue is "0" as a string, because this property is a string that describes the
    // status code.
    get { try { return obj.GetIncomingErrorName(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }



  /// <summary>Index of the first variable (object) that caused an error from the last SNMP response.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [ReadOnly(true)]
  [DefaultValue(0)]
  [Category("SNMPMgr")]
  [Description("Index of the first variable (object) that caused an error from the last SNMP response.")]
  public int ErrorIndex {
    get { try { return obj.GetIncomingErrorIndex(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }



  /// <summary>Status code for the last SNMP packet received by the component.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [ReadOnly(true)]
  [DefaultValue(0)]
  [Category("SNMPMgr")]
  [Description("Status code for the last SNMP packet received by the component.")]
  public int ErrorStatus {
    get { try { return obj.GetIncomingErrorStatus(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }



  /// <summary>The Engine Id of the SNMP Manager.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SNMPMgr")]
  [Description("The Engine Id of the SNMP Manager.")]
  public byte[] LocalEngineIdB {
    get { try { return obj.GetLocalEngineId(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
    // The array is cloned before it is stored. If the caller changes its array afterwards, the
    // engine's copy does not change. A null value is passed through as null.
    set { try { obj.SetLocalEngineId(value == null ? null : (byte[]) value.Clone()); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }

  /// <summary>The Engine Id of the SNMP Manager.</summary>
  [Browsable(true)]
  [DefaultValue("")]
  [Category("SNMPMgr")]
  [Description("The Engine Id of the SNMP Manager.")]
  public string LocalEngineId {
    // The string form is converted through EngineIdCodec using the current charset. A charset
    // change can therefore change how the same bytes appear as text.
    get { try { return EngineIdCodec.BytesToString(obj.GetLocalEngineId(), ((ComponentSettings) obj).GetCharset()); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
    set { try { obj.SetLocalEngineId(EngineIdCodec.StringToBytes(value, ((ComponentSettings) obj).GetCharset())); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }
  /// <summary>
  /// Only the slice from offset for length bytes is stored. ByteArrayHelper.V builds the array that
  /// is kept.
  /// </summary>
  public void SetLocalEngineId(byte[] value, int offset, int length) {
    try { obj.SetLocalEngineId(ByteArrayHelper.CopyRange(value, offset, length)); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); }
  }



  /// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue("")]
  [Category("SNMPMgr")]
  [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
  public string LocalHost {
    get { try { return obj.GetLocalHost(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
    set { try { obj.SetLocalHost(value); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }



  /// <summary>The port in the local host where the SNMP Manager is bound to.</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(0)]
  [Category("SNMPMgr")]
  [Description("The port in the local host where the SNMP Manager is bound to.")]
  public int LocalPort {
    get { try { return obj.GetLocalPort(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
    set { try { obj.SetLocalPort(value); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }



  /// <summary>The objects in the current request.</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("SNMPMgr")]
  [Description("The objects in the current request.")]
  public SNMPObjectList Objects {
    // A new SNMPObjectList wrapper is built around the engine's varbinds on every read. Do not
    // cache it across requests if a fresh view is needed.
    get { try { return new SNMPObjectList(obj.GetVarBinds(), false); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }



  /// <summary>The remote engine boots (SNMPv3).</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(0)]
  [Category("SNMPMgr")]
  [Description("The remote engine boots (SNMPv3).")]
  public int RemoteEngineBoots {
    get { try { return obj.GetRemoteEngineBoots(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
    set { try { obj.SetRemoteEngineBoots(value); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }



  /// <summary>The Engine Id of the remote agent.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("SNMPMgr")]
  [Description("The Engine Id of the remote agent.")]
  public byte[] RemoteEngineIdB {
    get { try { return obj.GetRemoteEngineId(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
    // Same cloning rule as LocalEngineIdB, so the stored id does not alias the caller's buffer.
    set { try { obj.SetRemoteEngineId(value == null ? null : (byte[]) value.Clone()); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }

  /// <summary>The Engine Id of the remote agent.</summary>
  [Browsable(true)]
  [DefaultValue("")]
  [Category("SNMPMgr")]
  [Description("The Engine Id of the remote agent.")]
  public string RemoteEngineId {
    get { try { return EngineIdCodec.BytesToString(obj.GetRemoteEngineId(), ((ComponentSettings) obj).GetCharset()); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
    set { try { obj.SetRemoteEngineId(EngineIdCodec.StringToBytes(value, ((ComponentSettings) obj).GetCharset())); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }
  /// <summary>
  /// Stores only the given slice of value as the remote engine id.
  /// </summary>
  public void SetRemoteEngineId(byte[] value, int offset, int length) {
    try { obj.SetRemoteEngineId(ByteArrayHelper.CopyRange(value, offset, length)); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); }
  }



  /// <summary>The remote engine time (SNMPv3).</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(0)]
  [Category("SNMPMgr")]
  [Description("The remote engine time (SNMPv3).")]
  public int RemoteEngineTime {
    get { try { return obj.GetRemoteEngineTime(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
    set { try { obj.SetRemoteEngineTime(value); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }



  /// <summary>The address of the remote host.  Domain names are resolved to IP addresses.</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue("")]
  [Category("SNMPMgr")]
  [Description("The address of the remote host.  Domain names are resolved to IP addresses.")]
  public string RemoteHost {
    get { try { return obj.GetRemoteHost(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
    set { try { obj.SetRemoteHost(value); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }


  /// <summary>The port where the remote SNMP agent is listening.</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(161)]
  [Category("SNMPMgr")]
  [Description("The port where the remote SNMP agent is listening.")]
  public int RemotePort {
    get { try { return obj.GetRemotePort(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
    set { try { obj.SetPort(value); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }



  /// <summary>The request-id to mark outgoing packets with.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(1)]
  [Category("SNMPMgr")]
  [Description("The request-id to mark outgoing packets with.")]
  public int RequestId {
    get { try { return obj.GetPacketMaxSize(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
    set { try { obj.SetPacketVersion(value); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }



  /// <summary>Version of SNMP used for outgoing requests.</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(SNMPMgrSNMPVersions.snmpverV2c)]
  [Category("SNMPMgr")]
  [Description("Version of SNMP used for outgoing requests.")]
  public SNMPMgrSNMPVersions SNMPVersion {
    get { try { return (SNMPMgrSNMPVersions) obj.GetSnmpVersion(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
    set { try { obj.SetSnmpVersionCode((int) value); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }



  /// <summary>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("SNMPMgr")]
  [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
  [Editor("nsoftware.DraviNix.CertificateUITypeEditor", typeof(System.Drawing.Design.UITypeEditor))]
  public Certificate SSLAcceptServerCert {
    // Each read wraps the engine certificate in a new Certificate object. A null engine
    // certificate gives null rather than an empty wrapper.
    get { try { Records.Certificate2 retVal = obj.GetClientCertificate(); return retVal == null ? null : new Certificate(retVal); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
    // Unwrap hands the engine the inner record. Null clears the setting.
    set { try { obj.SetClientCertificate(value == null ? null : value.Unwrap()); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }

  /// <summary>
  /// The designer writes this property only when a certificate is present, so empty forms carry no
  /// certificate entry.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLAcceptServerCert() {
	return SSLAcceptServerCert != null;
  }



  /// <summary>If set to True, the server asks the client(s) for a certificate.</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(false)]
  [Category("SNMPMgr")]
  [Description("If set to True, the server asks the client(s) for a certificate.")]
  public bool SSLAuthenticateClients {
    get { try { return obj.GetAllowResume(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
    set { try { obj.SetAllowResume(value); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }



  /// <summary>The certificate to be used during Secure Sockets Layer (SSL) negotiation.</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("SNMPMgr")]
  [Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
  [Editor("nsoftware.DraviNix.CertificateUITypeEditor", typeof(System.Drawing.Design.UITypeEditor))]
  public Certificate SSLCert {
    get { try { Records.Certificate2 retVal = obj.GetServerCertificate(); return retVal == null ? null : new Certificate(retVal); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
    set { try { obj.SetServerCertificate(value == null ? null : value.Unwrap()); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLCert() {
	return SSLCert != null;
  }



  /// <summary>Whether DTLS is enabled.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(false)]
  [Category("SNMPMgr")]
  [Description("Whether DTLS is enabled.")]
  public bool SSLEnabled {
    get { try { return obj.IsSslEnabled(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
    set { try { obj.SetSslEnabled(value); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }



  /// <summary>The server certificate for the last established connection.</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [ReadOnly(true)]
  [Category("SNMPMgr")]
  [Description("The server certificate for the last established connection.")]
  public Certificate SSLServerCert {
    get { try { Records.Certificate2 retVal = obj.GetActiveCertificate(); return retVal == null ? null : new Certificate(retVal); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }

  /// <summary>
  /// This property is read-only and only known at runtime, so it is never written by the designer.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLServerCert() {
	return false;
  }



  /// <summary>Tells the component whether or not to store returned objects.</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(true)]
  [Category("SNMPMgr")]
  [Description("Tells the component whether or not to store returned objects.")]
  public bool StoreWalkObjects {
    get { try { return obj.GetStoreWalkObjects(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
    set { try { obj.SetStoreWalkObjects(value); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }



  /// <summary>This property includes the timeout for the component.</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(60)]
  [Category("SNMPMgr")]
  [Description("This property includes the timeout for the component.")]
  public int Timeout {
    // The cast chooses the timeout accessor exposed by ISnmpTimeoutSource.
    get { try { return ((ISnmpTimeoutSource) obj).GetTimeout(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
    set { try { obj.SetTimeout(value); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }



  /// <summary>The user name used for SNMPv3 authentication.</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue("")]
  [Category("SNMPMgr")]
  [Description("The user name used for SNMPv3 authentication.")]
  public string User {
    get { try { return obj.GetSecurityName(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
    // The cast to SnmpSession chooses that type's SetSecurityName. The constructor uses the same
    // cast.
    set { try { ((SnmpSession) obj).SetSecurityName(value); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }


  /// <summary>The limit of oid's returned in a walk.</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(0)]
  [Category("SNMPMgr")]
  [Description("The limit of oid's returned in a walk.")]
  public int WalkLimit {
    get { try { return obj.GetWalkLimit(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
    set { try { obj.SetWalkLimit(value); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); } }
  }





  
  /// <summary>Initializes the component so that it can communicate with remote hosts.</summary>
  public void Activate() {
    // Every public method runs the key check before calling the engine. If the check throws, the
    // engine call does not happen.
    RTKCheck();
    // The cast selects the lifecycle interface's Activate.
    try {((AgentLifecycle) obj).Activate(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); }
  }


  /// <summary>Set or retrieve a configuration setting.</summary>
  public string Config(string configurationString) {
    // These fixed keys are answered without checking the runtime key or touching the engine, so
    // they work before any license check.
    if (configurationString == "NodeID") return NodeIdProvider.K();
	else if (configurationString == "BuildInfo") return "24.0.9149";
	else if (configurationString == "MajorVersion") return "24";
	else if (configurationString == "LicenseInfo") return LicenseHelper.A(64, typeof(SNMPMgr), rtk, "");
	else if (configurationString.StartsWith("SetEditionAndPlat=", System.StringComparison.InvariantCulture)) {
		LicenseHelper.X(configurationString.Substring("SetEditionAndPlat=".Length));
		return "";
    } else {
   	  // Only a setting of the form UseFIPSCompliantAPI=... (case-insensitive, leading spaces
   	  // allowed) triggers the extra LicenseHelper call. A bare query without '=' skips it. The
   	  // check needs '=' at position 1 or later.
   	  if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", System.StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
        LicenseHelper.r(rtk);
      }
      // All other settings go through the once-per-instance key check before the engine parses
      // them.
      RTKCheck();
      try { return obj.Config(configurationString); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); }
	}
  }


  /// <summary>Deactivates the component (i.e.: stop responding to SNMP queries and generating events).</summary>
  public void Deactivate() {
    RTKCheck();
    // The cast selects the lifecycle interface's Deactivate.
    try {((AgentLifecycle) obj).Deactivate(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); }
  }


  /// <summary>Sends an SNMPv3 discovery request.</summary>
  public void Discover() {
    RTKCheck();
    try { obj.SendSecureRequest(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); }
  }


  /// <summary>This method processes events from the internal message queue.</summary>
  public void DoEvents() {
    RTKCheck();
    // Events queued inside the engine are processed on the calling thread.
    try { obj.DoEvents(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); }
  }


  /// <summary>This method is used to automatically hash the password/encryption key.</summary>
  public void HashPasswords() {
    RTKCheck();
    try { obj.RefreshAllEntries(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); }
  }


  public void Interrupt() {
    RTKCheck();
    // Calls the engine's Reset member. The public Reset method below calls Cancel instead.
    try { obj.Reset(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); }
  }


  /// <summary>Resets the state of the component, closing any active connections.</summary>
  public void Reset() {
    RTKCheck();
    // Settings such as LocalHost that were changed while active take effect after this call.
    try { obj.Cancel(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); }
  }


  /// <summary>Sends an SNMP BulkGetRequest to retrieve a group of variables from the table (SNMPv2 only).</summary>
  public void SendGetBulkRequest(int nonRepeaters, int maxRepetitions) {
    RTKCheck();
    // nonRepeaters and maxRepetitions are passed on unchanged in this order. Their ranges are
    // checked by the engine, not here.
    try { obj.SendInformRequest(nonRepeaters, maxRepetitions); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); }
  }


  /// <summary>Sends an SNMP GetNextRequest to retrieve the OID following the OID specified in OID and Value.</summary>
  public void SendGetNextRequest() {
    RTKCheck();
    try { obj.SendGetNextRequest(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); }
  }


  /// <summary>Sends an SNMP GetRequest to retrieve the value of a simple variable.</summary>
  public void SendGetRequest() {
    RTKCheck();
    try { obj.SendGetRequest(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); }
  }


  /// <summary>Sends an SNMP InformRequest (SNMPv2, SNMPv3).</summary>
  public void SendInformRequest() {
    RTKCheck();
    try { obj.SendGetBulkRequest(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); }
  }


  /// <summary>Sends an SNMP SetRequest to set the value of a variable.</summary>
  public void SendSetRequest() {
    RTKCheck();
    try { obj.SendSetRequest(); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); }
  }


  /// <summary>Returns the value of the specified OID from the Objects collection.</summary>
  public string Value(string OID) {
    RTKCheck();
    // Looks up OID in the engine's current objects.
    try { return obj.GetOidValue(OID); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); }
  }


  /// <summary>Sends an SNMP GetNextRequest to retrieve all OIDs starting with the OID specified in TableOID.</summary>
  public void Walk(string tableOid) {
    RTKCheck();
    // tableOid is the prefix that bounds the walk. WalkLimit caps how many objects are returned,
    // and 0 is its default.
    try { obj.Walk(tableOid); } catch (EngineException _ex) { throw new DraviNixException(_ex, "SNMPMgr"); }
  }


}
}

#if DRAVINIX_EXCEPTION_SECOND_COPY // DraviNixException.cs holds the copy that is built
namespace nsoftware.DraviNix {
  using System;
  using System.Security.Permissions;
  using System.ComponentModel;
  using Records;

  /// <summary>The exception that is thrown when an DraviNix error occurs.</summary>
  [Serializable()]
  public class DraviNixException : Exception, System.Runtime.Serialization.ISerializable {

    /// <summary>Error code.</summary>
    public int Code { get { return code; } }
    private int code = 0;

    /// <summary>
    /// The message is the code, a space, then the text. For example, code 301 with "Timeout" gives
    /// "301 Timeout".
    /// </summary>
    internal DraviNixException(int code, string message) : base(code + " " + message) {
      this.code = code;
    }

    /// <summary>
    /// The message has the form "&lt;code&gt; &lt;text&gt; Component: SNMPMgr.". The code is copied
    /// as well, so callers can branch on Code without parsing the text.
    /// </summary>
    internal DraviNixException(EngineException _ex, string component) : base(_ex.M() + " " + _ex.s() + " Component: " + component + ".") {
      code = _ex.M();
      int lastServerErrorCode = _ex.GetLastServerErrorCode();
      // HelpLink is filled only when the engine recorded a nonzero server error code. For example,
      // code 5 with "denied" gives "[Server Error 5] denied".
      if (lastServerErrorCode != 0)
        HelpLink = "[Server Error " + lastServerErrorCode + "] " + _ex.GetLastServerErrorMessage();
    }

    public DraviNixException(string message) : base(message) {}
    public DraviNixException() : base() {}

    /// <summary>
    /// This constructor is required so the exception can be rebuilt after crossing a serialization
    /// boundary. Only base data is restored, so code is 0 after deserialization.
    /// </summary>
    protected DraviNixException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
    [SecurityPermission(SecurityAction.LinkDemand,Flags=SecurityPermissionFlag.SerializationFormatter)]
    void System.Runtime.Serialization.ISerializable.GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
      // Only base exception state is written. The code field is not serialized.
      base.GetObjectData(info, context);
    }

  }
}
#endif
namespace nsoftware.DraviNix {
using System;

/// <summary>The SNMPMgrBadPacketEventArgs type is used by the OnBadPacket event.</summary>
public class SNMPMgrBadPacketEventArgs : EventArgs {
  /// <summary>The erroneous packet.</summary>
  public byte[] Packet { 
    get { return _PacketB; } 
    set { _PacketB = value; }
  }
  internal byte[] _PacketB;

  /// <summary>The source address of the packet.</summary>
  public string SourceAddress { 
    get { return _SourceAddress; } 
    set { _SourceAddress = value; }
  }
  internal string _SourceAddress;

  /// <summary>The source port of the packet.</summary>
  public int SourcePort { 
    get { return _SourcePort; } 
    set { _SourcePort = value; }
  }
  internal int _SourcePort;

  /// <summary>The error code.</summary>
  public int ErrorCode { 
    get { return _ErrorCode; } 
    set { _ErrorCode = value; }
  }
  internal int _ErrorCode;

  /// <summary>The error description.</summary>
  public string ErrorDescription { 
    get { return _ErrorDescription; } 
    set { _ErrorDescription = value; }
  }
  internal string _ErrorDescription;

  /// <summary>If set to False, the component will not send a report.</summary>
  public bool Report { 
    get { return _Report; } 
    set { _Report = value; }
  }
  internal bool _Report;


  /// <summary>
  /// This is a placeholder default taken from the system encoding. The Fire methods always
  /// overwrite it with the engine's charset before a handler sees the args.
  /// </summary>
  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

/// <summary>The SNMPMgrConnectedEventArgs type is used by the OnConnected event.</summary>
public class SNMPMgrConnectedEventArgs : EventArgs {
  /// <summary>The Agent's address.</summary>
  public string RemoteAddress { 
    get { return _RemoteAddress; } 
    set { _RemoteAddress = value; }
  }
  internal string _RemoteAddress;

  /// <summary>The Agent's port.</summary>
  public int RemotePort { 
    get { return _RemotePort; } 
    set { _RemotePort = value; }
  }
  internal int _RemotePort;

  /// <summary>Status code. A value of 0 indicates success; otherwise it is a system error code. </summary>
  public int StatusCode { 
    get { return _StatusCode; } 
    set { _StatusCode = value; }
  }
  internal int _StatusCode;

  /// <summary>The description of the status code.</summary>
  public string Description { 
    get { return _Description; } 
    set { _Description = value; }
  }
  internal string _Description;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

/// <summary>The SNMPMgrDisconnectedEventArgs type is used by the OnDisconnected event.</summary>
public class SNMPMgrDisconnectedEventArgs : EventArgs {
  /// <summary>The Agent's address.</summary>
  public string RemoteAddress { 
    get { return _RemoteAddress; } 
    set { _RemoteAddress = value; }
  }
  internal string _RemoteAddress;

  /// <summary>The Agent's port.</summary>
  public int RemotePort { 
    get { return _RemotePort; } 
    set { _RemotePort = value; }
  }
  internal int _RemotePort;

  /// <summary>Status code. A value of 0 indicates success; otherwise it is a system error code. </summary>
  public int StatusCode { 
    get { return _StatusCode; } 
    set { _StatusCode = value; }
  }
  internal int _StatusCode;

  /// <summary>The description of the status code.</summary>
  public string Description { 
    get { return _Description; } 
    set { _Description = value; }
  }
  internal string _Description;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

/// <summary>The SNMPMgrDiscoveryRequestEventArgs type is used by the OnDiscoveryRequest event.</summary>
public class SNMPMgrDiscoveryRequestEventArgs : EventArgs {
  /// <summary>The Engine Id of the remote agent.</summary>
  public byte[] EngineId { 
    get { return _EngineIdB; } 
    set { _EngineIdB = value; }
  }
  internal byte[] _EngineIdB;

  /// <summary>The engine boots of the remote agent.</summary>
  public int EngineBoots { 
    get { return _EngineBoots; } 
    set { _EngineBoots = value; }
  }
  internal int _EngineBoots;

  /// <summary>The engine time of the remote agent.</summary>
  public int EngineTime { 
    get { return _EngineTime; } 
    set { _EngineTime = value; }
  }
  internal int _EngineTime;

  /// <summary>The SNMPv3 user.</summary>
  public string User { 
    get { return _User; } 
    set { _User = value; }
  }
  internal string _User;

  /// <summary>The securityLevel of the Discovery request.</summary>
  public int SecurityLevel { 
    get { return _SecurityLevel; } 
    set { _SecurityLevel = value; }
  }
  internal int _SecurityLevel;

  /// <summary>The source address of the packet.</summary>
  public string SourceAddress { 
    get { return _SourceAddress; } 
    set { _SourceAddress = value; }
  }
  internal string _SourceAddress;

  /// <summary>The source port of the packet.</summary>
  public int SourcePort { 
    get { return _SourcePort; } 
    set { _SourcePort = value; }
  }
  internal int _SourcePort;

  /// <summary>
  /// Copied back to the engine after the handler runs. It decides whether a reply to the discovery
  /// request is sent.
  /// </summary>
  public bool Respond { 
    get { return _Respond; } 
    set { _Respond = value; }
  }
  internal bool _Respond;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

/// <summary>The SNMPMgrDiscoveryResponseEventArgs type is used by the OnDiscoveryResponse event.</summary>
public class SNMPMgrDiscoveryResponseEventArgs : EventArgs {
  /// <summary>The Engine Id of the remote agent.</summary>
  public byte[] EngineId { 
    get { return _EngineIdB; } 
    set { _EngineIdB = value; }
  }
  internal byte[] _EngineIdB;

  /// <summary>The engine boots of the remote agent.</summary>
  public int EngineBoots { 
    get { return _EngineBoots; } 
    set { _EngineBoots = value; }
  }
  internal int _EngineBoots;

  /// <summary>The engine time of the remote agent.</summary>
  public int EngineTime { 
    get { return _EngineTime; } 
    set { _EngineTime = value; }
  }
  internal int _EngineTime;

  /// <summary>The SNMPv3 user.</summary>
  public string User { 
    get { return _User; } 
    set { _User = value; }
  }
  internal string _User;

  /// <summary>The security level of the Discovery response.</summary>
  public int SecurityLevel { 
    get { return _SecurityLevel; } 
    set { _SecurityLevel = value; }
  }
  internal int _SecurityLevel;

  /// <summary>The source address of the packet.</summary>
  public string SourceAddress { 
    get { return _SourceAddress; } 
    set { _SourceAddress = value; }
  }
  internal string _SourceAddress;

  /// <summary>The source port of the packet.</summary>
  public int SourcePort { 
    get { return _SourcePort; } 
    set { _SourcePort = value; }
  }
  internal int _SourcePort;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

/// <summary>The SNMPMgrErrorEventArgs type is used by the OnError event.</summary>
public class SNMPMgrErrorEventArgs : EventArgs {
  /// <summary>Code indicating the type of error.</summary>
  public int ErrorCode { 
    get { return _ErrorCode; } 
    set { _ErrorCode = value; }
  }
  internal int _ErrorCode;

  /// <summary>Text description of error asociated with event.</summary>
  public string Description { 
    get { return _Description; } 
    set { _Description = value; }
  }
  internal string _Description;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

/// <summary>The SNMPMgrHashPasswordEventArgs type is used by the OnHashPassword event.</summary>
public class SNMPMgrHashPasswordEventArgs : EventArgs {
  /// <summary>The password which is to be hashed.</summary>
  public string Password { 
    get { return _Password; } 
    set { _Password = value; }
  }
  internal string _Password;

  /// <summary>The authentication algorithm to use.</summary>
  public int AuthAlgorithm { 
    get { return _AuthAlgorithm; } 
    set { _AuthAlgorithm = value; }
  }
  internal int _AuthAlgorithm;

  /// <summary>
  /// Copied back to the engine after the handler runs. A value the handler sets here is the hash
  /// the engine uses.
  /// </summary>
  public string Hash { 
    get { return _Hash; } 
    set { _Hash = value; }
  }
  internal string _Hash;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

/// <summary>The SNMPMgrInformRequestEventArgs type is used by the OnInformRequest event.</summary>
public class SNMPMgrInformRequestEventArgs : EventArgs {
  /// <summary>The request id of the packet.</summary>
  public int RequestId { 
    get { return _RequestId; } 
    set { _RequestId = value; }
  }
  internal int _RequestId;

  /// <summary>The SNMP version of the packet.</summary>
  public int SNMPVersion { 
    get { return _SNMPVersion; } 
    set { _SNMPVersion = value; }
  }
  internal int _SNMPVersion;

  /// <summary>The community of the packet (SNMPv1 and SNMPv2).</summary>
  public string Community { 
    get { return _Community; } 
    set { _Community = value; }
  }
  internal string _Community;

  /// <summary>The user of the packet (SNMPv3).</summary>
  public string User { 
    get { return _User; } 
    set { _User = value; }
  }
  internal string _User;

  /// <summary>The security level of the packet (SNMPv3).</summary>
  public int SecurityLevel { 
    get { return _SecurityLevel; } 
    set { _SecurityLevel = value; }
  }
  internal int _SecurityLevel;

  /// <summary>The source address of the packet.</summary>
  public string SourceAddress { 
    get { return _SourceAddress; } 
    set { _SourceAddress = value; }
  }
  internal string _SourceAddress;

  /// <summary>The source port of the packet.</summary>
  public int SourcePort { 
    get { return _SourcePort; } 
    set { _SourcePort = value; }
  }
  internal int _SourcePort;

  /// <summary>The index of the error that occured (0 if no error).</summary>
  public int ErrorIndex { 
    get { return _ErrorIndex; } 
    set { _ErrorIndex = value; }
  }
  internal int _ErrorIndex;

  /// <summary>The status of the error that occured (0 if no error).</summary>
  public int ErrorStatus { 
    get { return _ErrorStatus; } 
    set { _ErrorStatus = value; }
  }
  internal int _ErrorStatus;

  /// <summary>A description of the error status.</summary>
  public string ErrorDescription { 
    get { return _ErrorDescription; } 
    set { _ErrorDescription = value; }
  }
  internal string _ErrorDescription;

  /// <summary>Whether or not to send a response packet.</summary>
  public bool Respond { 
    get { return _Respond; } 
    set { _Respond = value; }
  }
  internal bool _Respond;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

/// <summary>The SNMPMgrPacketTraceEventArgs type is used by the OnPacketTrace event.</summary>
public class SNMPMgrPacketTraceEventArgs : EventArgs {
  /// <summary>The packet data as bytes.</summary>
  public byte[] Packet { 
    get { return _PacketB; } 
    set { _PacketB = value; }
  }
  internal byte[] _PacketB;

  /// <summary>A value of 0 indicates an incoming message and a value of 1 indicates an outgoing message. </summary>
  public int Direction { 
    // 0 means incoming and 1 means outgoing. PacketAddress and PacketPort name the sender for
    // incoming packets and the receiver for outgoing ones.
    get { return _Direction; } 
    set { _Direction = value; }
  }
  internal int _Direction;

  /// <summary>The network address of the sender (inbound messages) or receiver (outbound messages). </summary>
  public string PacketAddress { 
    get { return _PacketAddress; } 
    set { _PacketAddress = value; }
  }
  internal string _PacketAddress;

  /// <summary>The port of the remote host the packet is being sent from (inbound messages) or to (outbound messages).</summary>
  public int PacketPort { 
    get { return _PacketPort; } 
    set { _PacketPort = value; }
  }
  internal int _PacketPort;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

/// <summary>The SNMPMgrReadyToSendEventArgs type is used by the OnReadyToSend event.</summary>
public class SNMPMgrReadyToSendEventArgs : EventArgs {

  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

/// <summary>The SNMPMgrReportEventArgs type is used by the OnReport event.</summary>
public class SNMPMgrReportEventArgs : EventArgs {
  /// <summary>The request id of the packet.</summary>
  public int RequestId { 
    get { return _RequestId; } 
    set { _RequestId = value; }
  }
  internal int _RequestId;

  /// <summary>The SNMP version of the packet.</summary>
  public int SNMPVersion { 
    get { return _SNMPVersion; } 
    set { _SNMPVersion = value; }
  }
  internal int _SNMPVersion;

  /// <summary>The community of the packet (SNMPv1 and SNMPv2).</summary>
  public string Community { 
    get { return _Community; } 
    set { _Community = value; }
  }
  internal string _Community;

  /// <summary>The user of the packet (SNMPv3).</summary>
  public string User { 
    get { return _User; } 
    set { _User = value; }
  }
  internal string _User;

  /// <summary>The security level of the packet (SNMPv3).</summary>
  public int SecurityLevel { 
    get { return _SecurityLevel; } 
    set { _SecurityLevel = value; }
  }
  internal int _SecurityLevel;

  /// <summary>The source address of the packet.</summary>
  public string SourceAddress { 
    get { return _SourceAddress; } 
    set { _SourceAddress = value; }
  }
  internal string _SourceAddress;

  /// <summary>The source port of the packet.</summary>
  public int SourcePort { 
    get { return _SourcePort; } 
    set { _SourcePort = value; }
  }
  internal int _SourcePort;

  /// <summary>The index of the error that occured (0 if no error).</summary>
  public int ErrorIndex { 
    get { return _ErrorIndex; } 
    set { _ErrorIndex = value; }
  }
  internal int _ErrorIndex;

  /// <summary>The status of the error that occured (0 if no error).</summary>
  public int ErrorStatus { 
    get { return _ErrorStatus; } 
    set { _ErrorStatus = value; }
  }
  internal int _ErrorStatus;

  /// <summary>A description of the error status.</summary>
  public string ErrorDescription { 
    get { return _ErrorDescription; } 
    set { _ErrorDescription = value; }
  }
  internal string _ErrorDescription;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

/// <summary>The SNMPMgrResponseEventArgs type is used by the OnResponse event.</summary>
public class SNMPMgrResponseEventArgs : EventArgs {
  /// <summary>The request id of the packet.</summary>
  public int RequestId { 
    get { return _RequestId; } 
    set { _RequestId = value; }
  }
  internal int _RequestId;

  /// <summary>The SNMP version of the packet.</summary>
  public int SNMPVersion { 
    get { return _SNMPVersion; } 
    set { _SNMPVersion = value; }
  }
  internal int _SNMPVersion;

  /// <summary>The community of the packet (SNMPv1 and SNMPv2).</summary>
  public string Community { 
    get { return _Community; } 
    set { _Community = value; }
  }
  internal string _Community;

  /// <summary>The user of the packet (SNMPv3).</summary>
  public string User { 
    get { return _User; } 
    set { _User = value; }
  }
  internal string _User;

  /// <summary>The security level of the packet (SNMPv3).</summary>
  public int SecurityLevel { 
    get { return _SecurityLevel; } 
    set { _SecurityLevel = value; }
  }
  internal int _SecurityLevel;

  /// <summary>The source address of the packet.</summary>
  public string SourceAddress { 
    get { return _SourceAddress; } 
    set { _SourceAddress = value; }
  }
  internal string _SourceAddress;

  /// <summary>The source port of the packet.</summary>
  public int SourcePort { 
    get { return _SourcePort; } 
    set { _SourcePort = value; }
  }
  internal int _SourcePort;

  /// <summary>The index of the error that occured (0 if no error).</summary>
  public int ErrorIndex { 
    get { return _ErrorIndex; } 
    set { _ErrorIndex = value; }
  }
  internal int _ErrorIndex;

  /// <summary>The status of the error that occured (0 if no error).</summary>
  public int ErrorStatus { 
    get { return _ErrorStatus; } 
    set { _ErrorStatus = value; }
  }
  internal int _ErrorStatus;

  /// <summary>A description of the error status.</summary>
  public string ErrorDescription { 
    get { return _ErrorDescription; } 
    set { _ErrorDescription = value; }
  }
  internal string _ErrorDescription;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

/// <summary>The SNMPMgrSSLClientAuthenticationEventArgs type is used by the OnSSLClientAuthentication event.</summary>
public class SNMPMgrSSLClientAuthenticationEventArgs : EventArgs {
  /// <summary>The Client's IP address.</summary>
  public string RemoteAddress { 
    get { return _RemoteAddress; } 
    set { _RemoteAddress = value; }
  }
  internal string _RemoteAddress;

  /// <summary>The Client's port.</summary>
  public int RemotePort { 
    get { return _RemotePort; } 
    set { _RemotePort = value; }
  }
  internal int _RemotePort;

  /// <summary>The received client certificate (DER-encoded).</summary>
  public byte[] CertEncoded { 
    get { return _CertEncodedB; } 
    set { _CertEncodedB = value; }
  }
  internal byte[] _CertEncodedB;

  /// <summary>The client certificate's subject.</summary>
  public string CertSubject { 
    get { return _CertSubject; } 
    set { _CertSubject = value; }
  }
  internal string _CertSubject;

  /// <summary>The client certificate issuer's Distinguished Name.</summary>
  public string CertIssuer { 
    get { return _CertIssuer; } 
    set { _CertIssuer = value; }
  }
  internal string _CertIssuer;

  /// <summary>A description of the status of the certificate.</summary>
  public string Status { 
    get { return _Status; } 
    set { _Status = value; }
  }
  internal string _Status;

  /// <summary>Determines whether the client certificate will be accepted.</summary>
  public bool Accept { 
    get { return _Accept; } 
    set { _Accept = value; }
  }
  internal bool _Accept;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

/// <summary>The SNMPMgrSSLServerAuthenticationEventArgs type is used by the OnSSLServerAuthentication event.</summary>
public class SNMPMgrSSLServerAuthenticationEventArgs : EventArgs {
  /// <summary>The Server's IP address.</summary>
  public string RemoteAddress { 
    get { return _RemoteAddress; } 
    set { _RemoteAddress = value; }
  }
  internal string _RemoteAddress;

  /// <summary>The Server's port.</summary>
  public int RemotePort { 
    get { return _RemotePort; } 
    set { _RemotePort = value; }
  }
  internal int _RemotePort;

  /// <summary>The received server certificate (DER encoded).</summary>
  public byte[] CertEncoded { 
    get { return _CertEncodedB; } 
    set { _CertEncodedB = value; }
  }
  internal byte[] _CertEncodedB;

  /// <summary>The server certificate's subject.</summary>
  public string CertSubject { 
    get { return _CertSubject; } 
    set { _CertSubject = value; }
  }
  internal string _CertSubject;

  /// <summary>The server certificate issuer's distinguished Name.</summary>
  public string CertIssuer { 
    get { return _CertIssuer; } 
    set { _CertIssuer = value; }
  }
  internal string _CertIssuer;

  /// <summary>A description of the status of the server certificate.</summary>
  public string Status { 
    get { return _Status; } 
    set { _Status = value; }
  }
  internal string _Status;

  /// <summary>Determines whether the server certificate will be accepted.</summary>
  public bool Accept { 
    get { return _Accept; } 
    set { _Accept = value; }
  }
  internal bool _Accept;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

/// <summary>The SNMPMgrSSLStatusEventArgs type is used by the OnSSLStatus event.</summary>
public class SNMPMgrSSLStatusEventArgs : EventArgs {
  /// <summary>The Agent's address.</summary>
  public string RemoteAddress { 
    get { return _RemoteAddress; } 
    set { _RemoteAddress = value; }
  }
  internal string _RemoteAddress;

  /// <summary>The Agent's port.</summary>
  public int RemotePort { 
    get { return _RemotePort; } 
    set { _RemotePort = value; }
  }
  internal int _RemotePort;

  /// <summary>The status message.</summary>
  public string Message { 
    get { return _Message; } 
    set { _Message = value; }
  }
  internal string _Message;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

/// <summary>The SNMPMgrTrapEventArgs type is used by the OnTrap event.</summary>
public class SNMPMgrTrapEventArgs : EventArgs {
  /// <summary>The request id of the packet.</summary>
  public int RequestId { 
    get { return _RequestId; } 
    set { _RequestId = value; }
  }
  internal int _RequestId;

  /// <summary>The SNMP version of the packet.</summary>
  public int SNMPVersion { 
    get { return _SNMPVersion; } 
    set { _SNMPVersion = value; }
  }
  internal int _SNMPVersion;

  /// <summary>The community of the packet (SNMPv1 and SNMPv2).</summary>
  public string Community { 
    get { return _Community; } 
    set { _Community = value; }
  }
  internal string _Community;

  /// <summary>The user of the packet (SNMPv3).</summary>
  public string User { 
    get { return _User; } 
    set { _User = value; }
  }
  internal string _User;

  /// <summary>The security level of the packet (SNMPv3).</summary>
  public int SecurityLevel { 
    get { return _SecurityLevel; } 
    set { _SecurityLevel = value; }
  }
  internal int _SecurityLevel;

  /// <summary>The trap OID of the packet (SNMPv2 and SNMPv3).</summary>
  public string TrapOID { 
    get { return _TrapOID; } 
    set { _TrapOID = value; }
  }
  internal string _TrapOID;

  /// <summary>The uptime of the device that generated the trap (SNMPv1 and SNMPv2).</summary>
  public long TimeStamp { 
    get { return _TimeStamp; } 
    set { _TimeStamp = value; }
  }
  internal long _TimeStamp;

  /// <summary>The source address of the packet.</summary>
  public string SourceAddress { 
    get { return _SourceAddress; } 
    set { _SourceAddress = value; }
  }
  internal string _SourceAddress;

  /// <summary>The source port of the packet.</summary>
  public int SourcePort { 
    get { return _SourcePort; } 
    set { _SourcePort = value; }
  }
  internal int _SourcePort;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

}
