/*
 * Runs an SNMP protocol engine that builds, sends, receives and dispatches SNMP version 1, 2 and 3
 * messages over the base transport or, when TCP is enabled, the tcpConnection SecureConnection.
 * Outgoing work goes through RunActionAsync, which encodes OutgoingMessage for a numeric action
 * code, sends it and, in role 1 with h() above zero, waits until a reply clears InterruptPending.
 * Incoming data flows through ProcessMessageAsync: header parse, VerifySecurity against the
 * 100-slot EngineTable of engine and user credentials, timeliness and origin checks, then
 * DecodePacketAsync, which answers discovery and time-window cases and raises the virtual On...
 * hooks. PendingAction, IncomingMessage, the shared var-binding list and
 * PeerEngineId/PeerEngineTime tie these steps together, so only one non-zero action runs at a
 * time.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace Records {
  /// <summary>
  /// Builds on vj and is the session object handed to both of its messages through SetSession.
  /// </summary>
  internal class SnmpAgent : vj {
    /// <summary>
    /// Message encoded for every outgoing action; the credential, community and context accessors
    /// below read and write this object rather than fields of the agent.
    /// </summary>
    protected internal SnmpMessage OutgoingMessage;
    /// <summary>
    /// Replaced on each ProcessMessageAsync call by the result of DecodePacketAsync; the
    /// SourceAddress and SourcePort configuration reads come from its Tag and Reserved values.
    /// </summary>
    protected internal SnmpMessage IncomingMessage;
    /// <summary>
    /// Action code running in RunActionAsync, 0 when idle; a non-zero value blocks other non-zero
    /// actions and steers discovery handling in DecodePacketAsync (8 and 9) and VerifySecurity (9).
    /// </summary>
    protected internal int PendingAction;
    /// <summary>
    /// 0 allows every action and PDU type; 1 and 2 restrict them as listed in CheckActionAllowed
    /// and CheckPduAllowed, and role 1 also enables the wait-for-reply loop in RunActionAsync.
    /// </summary>
    protected internal int Role;
    /// <summary>
    /// Offset added to Clock.C() / 10 to produce the system up-time; see SetSysUpTime.
    /// </summary>
    protected internal long TimeBase;
    /// <summary>
    /// When false, activating the transport in role 1 first calls nv(0) in SetActiveAsync.
    /// </summary>
    protected internal bool ForceLocalPort;
    /// <summary>
    /// Used only while a reply is awaited: a source port different from WU() is rejected unless
    /// this is true.
    /// </summary>
    protected internal bool IgnorePortMismatch;
    /// <summary>
    /// When true, a reply awaited by RunActionAsync must come from a host that AddressesMatch
    /// equates with Wk().
    /// </summary>
    protected internal bool CheckMessageOrigin;
    /// <summary>
    /// Lets AddEngineUserAsync proceed with an empty LocalEngineId instead of throwing 324.
    /// </summary>
    protected internal bool AllowEmptyLocalEngineId;
    protected internal bool AllowCounterOverflow;
    /// <summary>
    /// When true, NotifyError abandons a pending wait for a reply by passing a TlsException to Y.
    /// </summary>
    protected internal bool InterruptOnSocketError;
    protected internal int TrapPort;
    protected internal int LocalSendPort;
    /// <summary>
    /// Counters raised by VerifySecurity; each increment is mirrored into the var-binding list by
    /// SetCounterBinding under the matching USM statistics OID.
    /// </summary>
    protected internal int UnsupportedSecurityLevelCount;
    protected internal int ReservedCounter;
    protected internal int UnknownUserCount;
    protected internal int DecryptionErrorCount;
    protected internal int WrongDigestCount;
    protected internal int ProcessingFlags;
    /// <summary>
    /// Variable bindings shared by outgoing and incoming handling; FindValue reads it,
    /// SetCounterBinding overwrites it and action 0 clears it.
    /// </summary>
    private CertificateCollection varBindings;
    /// <summary>
    /// Set while RunActionAsync waits for a reply; cleared by ProcessMessageAsync once a matching
    /// non-trap message is decoded, by NotifyError, or in RunActionAsync's finally block.
    /// </summary>
    internal bool InterruptPending;
    /// <summary>
    /// When switched off, SetStorePasswords masks the stored credential arrays in EngineTable.
    /// </summary>
    internal bool StorePasswords;
    /// <summary>
    /// When true, RunActionAsync encodes and traces the packet but does not send it.
    /// </summary>
    private bool processOffline;
    /// <summary>
    /// Lets OnGetUserSecurityLevel be consulted even when the incoming user name is empty.
    /// </summary>
    private bool getEmptyUserSecurityLevel;
    /// <summary>
    /// When false, a Response received during action 9 with report code 2 is treated like a Report
    /// for time synchronisation.
    /// </summary>
    private bool checkDiscoverResponseMessageType;
    /// <summary>
    /// When true, a reply awaited by RunActionAsync must carry the same version code as
    /// OutgoingMessage.
    /// </summary>
    private bool checkSnmpVersion;
    /// <summary>
    /// When true, unknown-engine GetNext and GetBulk requests are answered like GetRequest
    /// discovery probes.
    /// </summary>
    private bool ignoreDiscoveryRequestType;
    /// <summary>
    /// Compared with the incoming MessageId for version 3 replies awaited by RunActionAsync.
    /// </summary>
    public long RequestMessageId;
    /// <summary>
    /// Compared with the incoming RequestId for version 1 and 2 replies, and used to advance
    /// LastAcceptedRequestId.
    /// </summary>
    public long RequestId;
    /// <summary>
    /// Highest reply RequestId accepted while IgnoreDuplicateResponse is on; starting at -1 lets a
    /// first reply with id 0 through.
    /// </summary>
    public long LastAcceptedRequestId;
    internal bool IgnoreDuplicateResponse = false;
    /// <summary>
    /// Engine id placed into messages for actions 4, 5, 10 and 11, and the id incoming requests
    /// must carry in CheckTimeliness.
    /// </summary>
    internal byte[] LocalEngineId = EmptyArrays.a;
    /// <summary>
    /// Engine id learned from the peer; cleared when the address or local port changes so that
    /// discovery runs again.
    /// </summary>
    internal byte[] PeerEngineId;
    /// <summary>
    /// Non-zero means the peer's time is known; every handler that stores a received 0 bumps it to
    /// 1 so the value never reads as unknown.
    /// </summary>
    internal long PeerEngineTime;
    /// <summary>
    /// Allowed distance in CheckTimeliness between the engine time in an authenticated message and
    /// the tracked engine time.
    /// </summary>
    internal int TimeWindow;
    /// <summary>
    /// Lets the discovery report of action 8 also supply PeerEngineTime, so the action 9 that
    /// requested discovery need not be sent.
    /// </summary>
    internal bool AllowSingleStepDiscovery;
    /// <summary>
    /// When true, traces show DescribeMessage output instead of raw bytes, and incoming traces are
    /// issued only after a successful decode.
    /// </summary>
    internal bool DecryptLogPackets = false;
    /// <summary>
    /// Only set and read through configuration keys and getters here; -1 is the starting value.
    /// </summary>
    internal int ResponseEngineBoots;
    internal int ResponseEngineTime;
    /// <summary>
    /// Fixed table of 100 CipherProvider entries, one per engine id and user pair; a slot with an
    /// empty y array counts as free.
    /// </summary>
    internal CryptoBase[] EngineTable;
    /// <summary>
    /// Rotation cursor used by AllocateEngineIndex once every slot is occupied.
    /// </summary>
    internal int EngineIndex;
    private int receiveBufferSize = 65536;
    /// <summary>
    /// Bit 1 is reported by IsCompatibilityModeSet; bit 2 is passed to DecodeMessage as its flag.
    /// </summary>
    private int compatibilityMode = 0;
    /// <summary>
    /// Security level of the last incoming version 3 packet as derived from its flags: -1 unknown
    /// user, 0 none, 1 authenticated, 2 authenticated and encrypted.
    /// </summary>
    private int packetSecurityLevel;
    /// <summary>
    /// Accepted by VerifySecurity in place of a resolved authentication or privacy password; both
    /// keys are cleared by action 0.
    /// </summary>
    public byte[] AuthenticationKey;
    public byte[] EncryptionKey;
    protected internal TN Receiver = null;
    /// <summary>
    /// Exists only while TCP is enabled; the transport accessors forward to it instead of the base
    /// class.
    /// </summary>
    private SecureConnection tcpConnection = null;
    private bool tcpEnabled = false;
    private object owner = null;

    /// <summary>
    /// The two messages are created before SetVersion and the synchronous action 0 use them; action
    /// 0 passes its checks here because PendingAction and Role are already 0.
    /// </summary>
    public SnmpAgent(object owner, object lockObject) : base(owner, lockObject) {
      this.owner = owner;
      EngineTable = new CryptoBase[100];
      varBindings = new CertificateCollection();
      PendingAction = 0;
      InterruptPending = processOffline = getEmptyUserSecurityLevel = checkDiscoverResponseMessageType = false;
      StorePasswords = true;
      RequestMessageId = RequestId = 0;
      LastAcceptedRequestId = -1;
      Role = 0;
      OutgoingMessage = new SnmpMessage();
      if (OutgoingMessage != null) OutgoingMessage.SetSession(this);
      IncomingMessage = new SnmpMessage();
      if (IncomingMessage != null) IncomingMessage.SetSession(this);
      PeerEngineTime = 0;
      // Defaults: 150 for TimeWindow, 162 for TrapPort, 161 for the local port and version code 1
      // through SetVersion.
      TimeWindow = 150;
      this.AllowSingleStepDiscovery = false;
      this.SetSysUpTime(0);
      TrapPort = 162;
      LocalSendPort = -1;
      ForceLocalPort = true;
      IgnorePortMismatch = false;
      CheckMessageOrigin = true;
      AllowCounterOverflow = false;
      InterruptOnSocketError = true;
      EngineIndex = 0;
      ResponseEngineBoots = -1;
      ResponseEngineTime = -1;
      this.SetVersion(1);
      // Runs reset action 0 to completion during construction, leaving bindings, keys and both
      // messages cleared.
      AsyncHelper.W(this.RunActionAsync(0));
      // SetLocalPort clears peer engine data only when 161 differs from the current WU() value.
      SetLocalPort(161);
      // Every slot gets a CipherProvider pointing back at this agent, so table scans never meet a
      // null entry.
      for (int i = 0; i < 100; i++) {
        EngineTable[i] = new CipherProvider();
        EngineTable[i].dsf = this;
      }
      UnsupportedSecurityLevelCount = 0;
      ReservedCounter = 0;
      UnknownUserCount = 0;
      DecryptionErrorCount = 0;
      WrongDigestCount = 0;
      ProcessingFlags = 0;
      packetSecurityLevel = 0;
      // Receiver shares lockObject, the same lock passed to the base constructor.
      Receiver = new TN(this, lockObject);
      base.U(true);
      checkDiscoverResponseMessageType = false;
      checkSnmpVersion = true;
      ignoreDiscoveryRequestType = false;
      compatibilityMode = 0;
    }

    /// <summary>
    /// Maps the SNMP error-status codes 0 to 18 to their protocol names; any other value yields
    /// "&lt;unknown error&gt;". Used for the incoming error text and for the message passed to
    /// request handlers.
    /// </summary>
    private string GetErrorStatusText(int i) {
      switch (i) {
        case 0: return "noError";
        case 1: return "tooBig";
        case 2: return "noSuchName";
        case 3: return "badValue";
        case 4: return "readOnly";
        case 5: return "genError";
        case 6: return "noAccess";
        case 7: return "wrongType";
        case 8: return "wrongLength";
        case 9: return "wrongEncoding";
        case 10: return "wrongValue";
        case 11: return "noCreation";
        case 12: return "inconsistentValue";
        case 13: return "resourceUnavailable";
        case 14: return "commitFailed";
        case 15: return "undoFailed";
        case 16: return "authorizationError";
        case 17: return "notWritable";
        case 18: return "inconsistentName";
        default: return "<unknown error>";
      };
    }

    public static byte[] PublicCommunity = TextHelper.ToBytes("public");

    public bool IsCounterOverflowAllowed() {
      return AllowCounterOverflow;
    }

    public int GetProcessingFlags() {
      return ProcessingFlags;
    }

    public void SetProcessingFlags(int i) {
      ProcessingFlags = i;
    }

    /// <summary>
    /// Activity follows the TCP connection when TCP is enabled, otherwise the base transport.
    /// </summary>
    public override bool IsActive() {
      return IsTransportOpen();
    }

    /// <summary>
    /// Only a role 1 agent being switched on, not yet active and with ForceLocalPort off calls
    /// nv(0) before activation.
    /// </summary>
    public override async Task SetActiveAsync(bool active) {
      if (active && !IsActive() && Role == 1 && !this.ForceLocalPort) {
        nv(0);
      }
      await this.SetTransportActiveAsync(active);
    }

    public CertificateCollection GetVarBindings() {
      return varBindings;
    }

    /// <summary>
    /// Compares Ws() before and after the base call; when it changed, peer engine id and time are
    /// cleared so the next secure exchange rediscovers the new peer. SetBaseAddress skips this
    /// reset.
    /// </summary>
    public override void SetAddress(string newValue) {
      string oh = Ws();

      base.SetAddress(newValue);

      if (!oh.Equals(this.Ws())) {
        PeerEngineId = EmptyArrays.a;
        PeerEngineTime = 0;
      }
    }

    /// <summary>
    /// A call with the current port returns early and keeps peer engine data; any other port clears
    /// it before na(i).
    /// </summary>
    public void SetLocalPort(int i) {
      if (i == WU()) 
        return;
      PeerEngineId = EmptyArrays.a;
      PeerEngineTime = 0;
      na(i);
    }

    /// <summary>
    /// Stores an offset so GetSysUpTime returns the set value plus the later growth of Clock.C() /
    /// 10: setting 500 when Clock.C() / 10 is 1000 gives TimeBase -500, and a later reading of 1200
    /// yields 700.
    /// </summary>
    public void SetSysUpTime(long i) {
      TimeBase = i - Clock.C() / 10;
    }

    public long GetSysUpTime() {
      return TimeBase + Clock.C() / 10;
    }

    public byte[] GetLocalEngineId() {
      return LocalEngineId;
    }

    /// <summary>
    /// Keeps the array returned by TextHelper.Q for the given id; GetLocalEngineId hands back that
    /// kept array.
    /// </summary>
    public void SetLocalEngineId(byte[] engineId) {
      LocalEngineId = TextHelper.Q(engineId);
    }

    public byte[] GetPeerEngineId() {
      return PeerEngineId;
    }

    public void SetPeerEngineId(byte[] engineId) {
      PeerEngineId = TextHelper.Q(engineId);
    }

    public int GetResponseEngineBoots() {
      return ResponseEngineBoots;
    }

    public int GetResponseEngineTime() {
      return ResponseEngineTime;
    }

    /// <summary>
    /// Handles one named configuration entry: when cfg.K() is true the current value is returned as
    /// a string, otherwise the value from cfg is applied and "" is returned. Names not matched here
    /// go to the TCP connection when TCP is enabled, else to the base class.
    /// </summary>
    protected internal override async Task<string> ApplyConfigurationAsync(ReadRequest cfg) {
      if (cfg.l("TimeWindow")) {
        if (!cfg.K())
          TimeWindow = cfg.s();
        else
          return TimeWindow.ToString();
      } else if (cfg.l("TrapPort")) {
        if (!cfg.K())
          this.TrapPort = cfg.s();
        else
          return TrapPort.ToString();
      } else if (cfg.l("TrapAgentAddress")) {
        if (!cfg.K())
          SetTrapAddress(cfg.l());
        else
          return GetTrapAddress();
      } else if (cfg.l("TrapCommunity")) {
        if (!cfg.K())
          SetCommunity(cfg.l());
        else
          return GetCommunity();
      } else if (cfg.l("TrapEnterprise")) {
        if (!cfg.K())
          SetTrapEnterprise(cfg.l());
        else
          return GetTrapEnterprise();
      } else if (cfg.l("ForceLocalPort")) {
        if (!cfg.K())
          ForceLocalPort = cfg.T();
        else
          return ForceLocalPort.ToString();
      } else if (cfg.l("IgnorePortMismatch")) {
        if (!cfg.K())
          IgnorePortMismatch = cfg.T();
        else
          return IgnorePortMismatch.ToString();
      } else if (cfg.l("CheckMessageOrigin")) {
        if (!cfg.K())
          CheckMessageOrigin = cfg.T();
        else
          return CheckMessageOrigin.ToString();
      } else if (cfg.l("AllowCounterOverflow")) {
        if (!cfg.K())
          AllowCounterOverflow = cfg.T();
        else
          return AllowCounterOverflow.ToString();
      } else if (cfg.l("ContextName")) {
        if (!cfg.K())
          OutgoingMessage.ContextName = TextHelper.ToBytes(cfg.l());
        else
          return TextHelper.Uy(OutgoingMessage.ContextName);
      } else if (cfg.l("ContextEngineId")) {
        if (!cfg.K())
          OutgoingMessage.ContextEngineId = TextHelper.ToBytes(cfg.l());
        else
          return TextHelper.Uy(OutgoingMessage.ContextEngineId);
      } else if (cfg.l("IncomingContextName")) {
        if (!cfg.K())
          IncomingMessage.ContextName = TextHelper.ToBytes(cfg.l());
        else
          return TextHelper.Uy(IncomingMessage.ContextName);
      } else if (cfg.l("IncomingContextEngineId")) {
        if (!cfg.K())
          IncomingMessage.ContextEngineId = TextHelper.ToBytes(cfg.l());
        else
          return TextHelper.Uy(IncomingMessage.ContextEngineId);
      } else if (cfg.l("TrapTimeStamp64")) {
        // Read-only: a write falls through to return "" with no effect; the value is the uptime of
        // the last incoming message.
        if (cfg.K())
          return GetTrapTimeStamp().ToString();
      } else if (cfg.l("SysUpTime64")) {
        if (!cfg.K())
          SetSysUpTime(cfg.r());
        else
          return GetSysUpTime().ToString();
      } else if (cfg.l("AllowEmptyLocalEngineId")) {
        if (!cfg.K())
          AllowEmptyLocalEngineId = cfg.T();
        else
          return AllowEmptyLocalEngineId.ToString();
      } else if (cfg.l("ProcessOffline")) {
        if (!cfg.K())
          processOffline = cfg.T();
        else
          return processOffline.ToString();
      } else if (cfg.l("GetEmptyUserSecurityLevel")) {
        if (!cfg.K())
          getEmptyUserSecurityLevel = cfg.T();
        else
          return getEmptyUserSecurityLevel.ToString();
      } else if (cfg.l("ProcessPacket")) {
        // The value is split at commas into source host, port and packet data; the data may hold
        // several messages back to back, and each pass feeds the first rp.Sd() bytes to
        // ProcessMessageAsync and continues with the rest until none is left.
        if (!cfg.K()) {
          StringTokenizer raw = new StringTokenizer(cfg.X(), ",");
          String source = raw.B();
          int port = int.Parse(raw.B());
          byte[] data = TextHelper.T(8, TextHelper.UO(raw.B()));
          while (data.Length != 0) {
            ChunkBuffer rp = new ChunkBuffer(data);
            rp.sD(1);
            byte[] dataToProcess = new ConnectionSettings(data, 0, rp.Sd()).i();
            data = new ConnectionSettings(data, dataToProcess.Length, data.Length - dataToProcess.Length).i();
            await ProcessMessageAsync(dataToProcess, source, port);
          }
        }
      } else if (cfg.l("PacketSecurityLevel")) {
        if (cfg.K())
          return packetSecurityLevel.ToString();
      } else if (cfg.l("ResponseEngineBoots")) {
        if (!cfg.K())
          ResponseEngineBoots = cfg.s();
        else
          return ResponseEngineBoots.ToString();
      } else if (cfg.l("ResponseEngineTime")) {
        if (!cfg.K())
          ResponseEngineTime = cfg.s();
        else
          return ResponseEngineTime.ToString();
      } else if (cfg.l("AuthenticationKey")) {
        // Write-only: reading AuthenticationKey or EncryptionKey returns "" rather than the key.
        if (!cfg.K())
          AuthenticationKey = TextHelper.T(8, TextHelper.UO(cfg.l()));
      } else if (cfg.l("EncryptionKey")) {
        if (!cfg.K())
          EncryptionKey = TextHelper.T(8, TextHelper.UO(cfg.l()));
      } else if (cfg.l("StorePasswords")) {
        if (!cfg.K())
          SetStorePasswords(cfg.T()); else return IsStorePasswordsEnabled().ToString();
      } else if (cfg.l("CheckDiscoverResponseMessageType")) {
        if (!cfg.K())
          checkDiscoverResponseMessageType = cfg.T();
        else
          return checkDiscoverResponseMessageType.ToString();
      } else if (cfg.l("CheckSNMPVersion")) {
        if (!cfg.K())
          checkSnmpVersion = cfg.T();
        else
          return checkSnmpVersion.ToString();
      } else if (cfg.l("IgnoreDiscoveryRequestType")) {
        if (!cfg.K())
          ignoreDiscoveryRequestType = cfg.T();
        else
          return ignoreDiscoveryRequestType.ToString();
      } else if (cfg.l("SourceAddress") && cfg.K()) {
        return IncomingMessage.Tag;
      } else if (cfg.l("SourcePort") && cfg.K()) {
        return IncomingMessage.Reserved.ToString();
      } else if (cfg.l("MsgMaxSize")) {
        if (!cfg.K())
          SetMsgMaxSize(cfg.s());
        else
          return GetMsgMaxSize().ToString();
      } else if (cfg.l("ShowCacheForUser") && !cfg.K()) {
        ReportCachedUsers(cfg.l());
      } else if (cfg.l("LocalSendPort")) {
        if (!cfg.K())
          LocalSendPort = cfg.s();
        else
          return LocalSendPort.ToString();
      } else if (cfg.l("CompatibilityMode")) {
        // A read returns at once; a write replaces all bits, so 3 turns on both the
        // IsCompatibilityModeSet bit and the DecodeMessage flag.
        if (cfg.K())
          return compatibilityMode.ToString();
        compatibilityMode = cfg.s(); 
      } else if (cfg.l("EnableTCP")) {
        // SetTcpEnabled throws 307 while the agent is active, so this key can be written only
        // while inactive.
        if (cfg.K())
          return IsTcpEnabled().ToString();
        SetTcpEnabled(cfg.T());
      } else if (cfg.l("AllowSingleStepDiscovery")) {
        if (cfg.K())
          return AllowSingleStepDiscovery.ToString();
        AllowSingleStepDiscovery = cfg.T();
      } else if (cfg.l("DataToSend") && !cfg.K()) {
        // Sends the converted bytes straight through SendPacketAsync, outside RunActionAsync, so
        // no action code, trace or reply wait is involved.
        await SendPacketAsync(TextHelper.UH(cfg.l()));
      } else if (cfg.l("IgnoreDuplicateResponse")) {
        if (cfg.K())
          return IgnoreDuplicateResponse.ToString();
        IgnoreDuplicateResponse = cfg.T();
      } else if (cfg.l("DecryptLogPackets")) {
        if (cfg.K())
          return DecryptLogPackets.ToString();
        DecryptLogPackets = cfg.T();
      } else if (cfg.l("DerivedKeyCacheSize")) {
        // The derived key cache is reached through CryptoBase.dse on the type, so its size and
        // status are shared by every agent.
        if (cfg.K())
          return CryptoBase.dse.n().ToString();
        CryptoBase.dse.r(cfg.s());
      } else if (cfg.l("DerivedKeyCacheStatus") && cfg.K()) {
        return CryptoBase.dse.B();
      } else if (cfg.l("InterruptOnSocketError")) {
        if (!cfg.K())
          InterruptOnSocketError = cfg.T();
        else
          return InterruptOnSocketError.ToString();
      } else {
        if (tcpEnabled) {
          return await tcpConnection.ReadStringAsync(cfg);
        }
        return await ApplyBaseConfigurationAsync(cfg);
      }
      return "";
    }

    /// <summary>
    /// Starting is the reset action 0: transport off, bindings, messages and keys cleared.
    /// </summary>
    public override async Task StartAsync() {
      await RunActionAsync(0);
    }

    /// <summary>
    /// ReinitializeAsync, SendDiscoveryAsync, ReceiveResponseAsync, ProcessTrapAsync and
    /// SendTrapAsync only choose the action code (2, 1, 4, 7, 3) for RunActionAsync; codes 1, 2, 3
    /// and 7 carry PeerEngineId, code 4 carries LocalEngineId.
    /// </summary>
    public Task ReinitializeAsync() {
      return RunActionAsync(2);
    }

    public Task SendDiscoveryAsync() {
      return RunActionAsync(1);
    }

    public Task ReceiveResponseAsync() {
      return RunActionAsync(4);
    }

    public Task ProcessTrapAsync() {
      return RunActionAsync(7);
    }

    public Task SendTrapAsync() {
      return RunActionAsync(3);
    }

    /// <summary>
    /// Uses authentication protocol 0 and privacy protocol 0 with an empty privacy password.
    /// </summary>
    public async Task CreateUserAsync(string destination, string trapOid, string user, string authPassword) {
      await AddEngineUserAsync(destination, trapOid, user, 0, authPassword, 0, "");
    }

    /// <summary>
    /// Sends a version 3 notification as the given user: protocol ranges and LocalEngineId are
    /// checked first, the outgoing credentials are set, EngineTable is updated or seeded for
    /// LocalEngineId, then SendNotificationAsync runs.
    /// </summary>
    public async Task AddEngineUserAsync(string destination, string trapOid, string user, int authProtocol, string authPassword, int privProtocol, string privPassword) {
      if (authProtocol < 0 || authProtocol > 4)
        throw (new TlsException(331, "Unknown authentication protocol."));

      if (privProtocol < 0 || privProtocol > 5)
        throw (new TlsException(332, "Unknown encryption algorithm."));

      if (LocalEngineId.Length == 0 && !AllowEmptyLocalEngineId)
        throw (new TlsException(324, "LocalEngineId must be set before sending a secure trap."));

      // Security level 3 switches OutgoingMessage.Version to 3.
      SetSecurityLevel(3);
      
      this.SetUserName(user);
      SetAuthProtocol(authProtocol);
      SetAuthPassword(authPassword);
      SetPrivProtocol(privProtocol);
      SetPrivPassword(privPassword);
      
      // When the user already has a slot under LocalEngineId, its credentials are refreshed
      // through M; when the engine is absent, an engine slot and a user are created. With the
      // engine present but not the user, the table is left as it is.
      int engineIndex = FindEngineIndex(LocalEngineId, TextHelper.ToBytes(user));
      
      if (engineIndex > -1) {
        EngineTable[engineIndex].M(LocalEngineId, authProtocol, TextHelper.ToBytes(authPassword), privProtocol, TextHelper.ToBytes(privPassword));
      }
      else if (LocalEngineId.Length != 0 && FindEngineIndex(LocalEngineId) < 0) {
        await AddEngineAsync(LocalEngineId, -1, -1);
        await AddUserAsync(user, LocalEngineId, authProtocol, authPassword, privProtocol, privPassword);
      }
      await SendNotificationAsync(destination, trapOid);
      // Name and passwords are cleared after sending; the protocols stay as set.
      SetUserName("");
      SetAuthPassword("");
      SetPrivPassword("");
    }

    public async Task<string> FindValueAsync(string oid) {
      return await FindValueByOidAsync(oid, false);
    }

    /// <summary>
    /// Linear search of the current bindings by exact, case-sensitive comparison with M(); the
    /// first match wins. With optional set a miss yields "", otherwise TlsException 322.
    /// </summary>
    public async Task<string> FindValueByOidAsync(string oidOrSymbolicName, bool optional) {
      for (int i = 0; i < GetVarBindings().Count; i++) {
        string currOid = ((VariableBinding) GetVarBindings()[i]).M();
        if (oidOrSymbolicName.Equals(currOid))
          return TextHelper.Uy(((VariableBinding) GetVarBindings()[i]).l());
      }
      if (optional)
        return "";
      throw (new TlsException(322, "OID does not exist."));
    }

    /// <summary>
    /// Same search as FindValueByOidAsync without the Task wrapper.
    /// </summary>
    public string FindValue(string symbolicName, bool optional) {
      for (int i = 0; i < GetVarBindings().Count; i++) {
        string currOid = ((VariableBinding)GetVarBindings()[i]).M();
        if (symbolicName.Equals(currOid))
          return TextHelper.Uy(((VariableBinding)GetVarBindings()[i]).l());
      }
      if (optional)
        return "";
      throw (new TlsException(322, "OID does not exist."));
    }

    /// <summary>
    /// Applies target, port, version and community, copies errorStatus and errorIndex into
    /// OutgoingMessage, then runs action 4, which encodes with LocalEngineId.
    /// </summary>
    public async Task ConfigureRequestAsync(string host, int port, int version, string community, int errorStatus, int errorIndex) {
      SetAddress(host);
      SetLocalPort(port);
      SetVersion(version);
      SetCommunity(community);
      OutgoingMessage.ErrorStatus = errorStatus;
      OutgoingMessage.ErrorIndex = errorIndex;
      await RunActionAsync(4);
    }

    /// <summary>
    /// Sets version 3 credentials and the message id, then delegates with an empty community; the
    /// finally block clears user, passwords and protocols even when sending throws, so later
    /// actions do not reuse them.
    /// </summary>
    public async Task SendRequestAsync(string host, int port, int version, int messageId, int errorStatus, int errorIndex, string user, int authProtocol, string authPassword, int privProtocol, string privPassword) {
      SetSecurityLevel(3);
      SetUserName(user);
      SetAuthPassword(authPassword);
      SetAuthProtocol(authProtocol);
      SetPrivPassword(privPassword);
      SetPrivProtocol(privProtocol);
      OutgoingMessage.MessageId = messageId;
      try {
        await ConfigureRequestAsync(host, port, version, "", errorStatus, errorIndex);
      }
      finally {
        SetUserName("");
        SetAuthPassword("");
        SetAuthProtocol(0);
        SetPrivPassword("");
        SetPrivProtocol(0);
      }
    }

    public async Task RestartAsync() {
      await StartAsync();
    }

    /// <summary>
    /// Returns the first slot with a non-empty y for which TextHelper.n reports a match with
    /// engineId, or -1.
    /// </summary>
    internal int FindEngineIndex(byte[] engineId) {
      for (int i = 0; i < 100; ++i) {
        if (EngineTable[i].y.Length == 0)
          continue;
        if (TextHelper.n(EngineTable[i].y, engineId))
          return i;
      }
      return -1;
    }

    /// <summary>
    /// Like FindEngineIndex(engineId), but the slot's dro, which AddUserAsync fills with the user
    /// name bytes, must match too; an engine with several users occupies several slots.
    /// </summary>
    internal int FindEngineIndex(byte[] engineId, byte[] user) {
      for (int i = 0; i < 100; ++i) {
        if (EngineTable[i].y.Length == 0)
          continue;
        if (TextHelper.n(EngineTable[i].y, engineId)) {
          if (TextHelper.n(EngineTable[i].dro, user))
            return i;
        }
      }
      return -1;
    }

    /// <summary>
    /// Prefers the lowest free slot. With all 100 taken, the cursor advances modulo 100 and that
    /// slot is passed through s() and handed out: a cursor at 99 gives 0, then 1, and so on, so
    /// entries are reused in rotation regardless of use.
    /// </summary>
    internal int AllocateEngineIndex() {
      for (int i = 0; i < 100; ++i) {
        if (EngineTable[i].y.Length == 0)
          return i;
      }
      EngineIndex++;
      EngineIndex = EngineIndex % 100;
      EngineTable[EngineIndex].s();
      return EngineIndex;
    }


    /// <summary>
    /// Throws 324 when any slot's y matches engineId, then claims a slot through
    /// AllocateEngineIndex and sets it up with r(engineId, boots, time); callers pass -1 when boots
    /// and time are unknown.
    /// </summary>
    public async Task AddEngineAsync(byte[] engineId, int engineBoots, int engineTime) {
      for (int i = 0; i < 100; ++i) {
        if (TextHelper.n(EngineTable[i].y, engineId)) {
          throw (new TlsException(324, "Engine already exists."));
        }
      }

      int ix = AllocateEngineIndex();
      EngineTable[ix].r(engineId, engineBoots, engineTime);
    }

    /// <summary>
    /// Valid authentication protocols are 0 to 4 and privacy protocols 0 to 5; the same engine and
    /// user may not be added twice (326), and the engine must already exist (324).
    /// </summary>
    public async Task AddUserAsync(string username, byte[] engineId, int authProtocol, string authPassword, int privProtocol, string privPassword) {
      if (authProtocol < 0 || authProtocol > 4)
        throw (new TlsException(331, "Unknown authentication protocol."));

      if (privProtocol < 0 || privProtocol > 5)
        throw (new TlsException(332, "Unknown encryption algorithm."));

      if (-1 != FindEngineIndex(engineId, TextHelper.ToBytes(username))) {
        throw (new TlsException(326, "User already exists."));
      }

      int ix = FindEngineIndex(engineId);
      if (ix == -1) {
        throw new TlsException(324, "Engine does not exist.");
      }

      // The first user of an engine fills the engine's own slot; each further user gets a new slot
      // that copies drs from it, so ReportCachedUsers shows the same boots and time for both.
      if (EngineTable[ix].dro.Length == 0) {
        EngineTable[ix].dro = TextHelper.Q(TextHelper.ToBytes(username));
        EngineTable[ix].M(engineId, authProtocol, TextHelper.ToBytes(authPassword), privProtocol, TextHelper.ToBytes(privPassword));
      } else {
        long st = EngineTable[ix].drs;
        int jx = AllocateEngineIndex();
        EngineTable[jx].drs = st;
        EngineTable[jx].dro = TextHelper.Q(TextHelper.ToBytes(username));
        EngineTable[jx].M(engineId, authProtocol, TextHelper.ToBytes(authPassword), privProtocol, TextHelper.ToBytes(privPassword));
      }
    }

    /// <summary>
    /// Calls s() on every slot for the engine, covering all its users; ResetUserAsync limits this
    /// to slots whose dro equals the user name.
    /// </summary>
    public async Task ResetEngineAsync(byte[] engineId) {
      for (int i = 0; i < 100; ++i) {
        if (TextHelper.n(EngineTable[i].y, engineId)) {
          EngineTable[i].s();
        }
      }
    }

    public async Task ResetUserAsync(string username, byte[] engineId) {
      for (int i = 0; i < 100; ++i) {
        if (TextHelper.n(EngineTable[i].y, engineId) && TextHelper.n(EngineTable[i].dro, TextHelper.ToBytes(username))) {
          EngineTable[i].s();
        }
      }
    }

    public async Task ReportAllUsersAsync() {
      ReportCachedUsers(null);
    }

    /// <summary>
    /// ResetAllEnginesAsync and ResetAllEngines do the same work; the async form completes
    /// synchronously.
    /// </summary>
    public async Task ResetAllEnginesAsync() {
      for (int i = 0; i < 100; i++) {
        EngineTable[i].s();
      }
    }

    public void ResetAllEngines() {
      for (int i = 0; i < 100; i++) {
        EngineTable[i].s();
      }
    }

    /// <summary>
    /// Calls W(true) on every slot and always reports 0.
    /// </summary>
    public async Task<int> ActivateAllEnginesAsync() {
      for (int i = 0; i < 100; i++) {
        EngineTable[i].W(true);
      }
      return 0;
    }

    public void SetCommunity(string community) {
      OutgoingMessage.Community = TextHelper.ToBytes(community);
    }

    public string GetCommunity() {
      return TextHelper.Uy(OutgoingMessage.Community);
    }

    /// <summary>
    /// base.F(s) is called only when the new size exceeds Wy(); a smaller size changes just the
    /// message field.
    /// </summary>
    public void SetMsgMaxSize(int s) {
      OutgoingMessage.MaxMessageSize = s;
      
      if (s > Wy())
        base.F(s);
    }

    public int GetMsgMaxSize() {
      return OutgoingMessage.MaxMessageSize;
    }

    public string GetUserName() {
      return TextHelper.Uy(OutgoingMessage.Security.dro);
    }

    public void SetUserName(string username) {
      OutgoingMessage.Security.dro = TextHelper.ToBytes(username);
    }

    public string GetAuthPassword() {
      return TextHelper.Uy(OutgoingMessage.Security.o);
    }

    public virtual void SetAuthPassword(string password) {
      OutgoingMessage.Security.o = TextHelper.ToBytes(password);
    }

    public string GetPrivPassword() {
      return TextHelper.Uy(OutgoingMessage.Security.c);
    }

    public virtual void SetPrivPassword(string password) {
      OutgoingMessage.Security.c = TextHelper.ToBytes(password);
    }

    /// <summary>
    /// A stored protocol of 0 is reported as 1, so OnGetUserPassword fills in protocol 1 when none
    /// was chosen.
    /// </summary>
    public int GetAuthProtocol() {
      if (OutgoingMessage.Security.v == 0) {
        return 1;
      }

      return OutgoingMessage.Security.v;
    }

    public virtual void SetAuthProtocol(int protocol) {
      OutgoingMessage.Security.v = protocol;
    }

    public int GetPrivProtocol() {
      return OutgoingMessage.Security.drp;
    }

    public virtual void SetPrivProtocol(int protocol) {
      OutgoingMessage.Security.drp = protocol;
    }

    internal byte[] GetContextName() {
      return OutgoingMessage.ContextName;
    }

    internal void SetContextName(byte[] value) {
      OutgoingMessage.ContextName = value;
    }

    internal byte[] GetContextEngineId() {
      return OutgoingMessage.ContextEngineId;
    }

    internal void SetContextEngineId(byte[] value) {
      OutgoingMessage.ContextEngineId = value;
    }

    /// <summary>
    /// Maps levels to OutgoingMessage.Version: 1 gives 0, 2 gives 1, 3 gives 3 and any other value
    /// gives 0. GetSecurityLevel reverses this and reports 0 for an unlisted version.
    /// </summary>
    public void SetSecurityLevel(int value) {
      switch (value) {
        case 1: OutgoingMessage.Version = 0; break;
        case 2: OutgoingMessage.Version = 1; break;
        case 3: OutgoingMessage.Version = 3; break;
        default: OutgoingMessage.Version = 0; break;
      }
    }

    public int GetSecurityLevel() {
      switch (OutgoingMessage.Version) {
        case 0: return 1;
        case 1: return 2;
        case 3: return 3;
      }
      return 0;
    }

    public int GetIncomingIndex() {
      return IncomingMessage.ErrorIndex;
    }

    public int GetIncomingErrorStatus() {
      return IncomingMessage.ErrorStatus;
    }

    public string GetIncomingErrorText() {
      return GetErrorStatusText(IncomingMessage.ErrorStatus);
    }

    /// <summary>
    /// The version value is stored with OutgoingMessage.SetRequestId and read back with
    /// GetRequestId.
    /// </summary>
    public void SetVersion(int value) {
      OutgoingMessage.SetRequestId(value);
    }

    public int GetVersion() {
      return OutgoingMessage.GetRequestId();
    }

    /// <summary>
    /// An empty value after TextHelper.U clears the address; otherwise it must parse as IPv4 and is
    /// stored in IPAddress.ToString form. An IPv6 address parses but fails the family check, and a
    /// parse exception is swallowed, so both end in TlsException 303.
    /// </summary>
    public void SetTrapAddress(string destinationIp) {
      string temp = TextHelper.U(destinationIp);

      if (temp.Length == 0) {
        OutgoingMessage.TrapAgentAddress = temp;
        return;
      }

      try {
        IPAddress ip = IPAddress.Parse(temp);
        if (ip.AddressFamily == AddressFamily.InterNetwork) {
          OutgoingMessage.TrapAgentAddress = ip.ToString();
          return;
        }
      }
      catch (Exception) {
      }

      throw (new TlsException(303, "Value must be an IPv4 address."));
    }
    
    public string GetTrapAddress() {
      return OutgoingMessage.TrapAgentAddress;
    }

    public bool IsCompatibilityModeSet() {
      return (compatibilityMode & 1) == 1;
    }

    internal void SetTrapEnterprise(string value) {
      OutgoingMessage.TrapEnterprise = value;
    }

    internal string GetTrapEnterprise() {
      return OutgoingMessage.TrapEnterprise;
    }

    internal void SetTrapTimeStamp(long value) {
      OutgoingMessage.TrapTimestamp = value;
    }

    /// <summary>
    /// Reports the uptime of the last incoming message, whereas SetTrapTimeStamp writes to
    /// OutgoingMessage.
    /// </summary>
    internal long GetTrapTimeStamp() {
      return IncomingMessage.GetUptime();
    }

    internal int GetReceiveBufferSize() {
      return this.receiveBufferSize;
    }

    internal bool IsStorePasswordsEnabled() {
      return this.StorePasswords;
    }

    /// <summary>
    /// Switching storage off replaces each non-empty o and c array, which ReportCachedUsers reports
    /// as the passwords, with a one-byte array; the non-zero length keeps VerifySecurity counting
    /// those users as having credentials. Switching it back on restores nothing.
    /// </summary>
    internal void SetStorePasswords(bool value) {
      if (StorePasswords == value)
        return;

      this.StorePasswords = value;
      
      if (!this.StorePasswords) {
        for (int i = 0; i < 100; i++) {
          if (EngineTable[i].o.Length != 0)
            EngineTable[i].o = new byte[1];
          if (EngineTable[i].c.Length != 0)
            EngineTable[i].c = new byte[1];
        }
      }
    }
       
    /// <summary>
    /// Replaces every binding with one counter entry, so after a failed VerifySecurity the list
    /// holds only the counter that was raised.
    /// </summary>
    internal void SetCounterBinding(string oid, int counter) {
      this.GetVarBindings().Clear();
      VariableBinding vb = new VariableBinding();
      vb.W(65);
      vb.B(oid);
      vb.X(TextHelper.UO(counter.ToString() ?? ""));
      this.GetVarBindings().Add(vb);
    }

    /// <summary>
    /// With an authentication password set, action 9 is used, which first runs discovery while
    /// PeerEngineId is empty; otherwise action 8.
    /// </summary>
    public async Task SendAuthReportAsync() {
      SetSecurityLevel(3);
      await RunActionAsync(OutgoingMessage.Security.o.Length != 0 ? 9 : 8);
    }

    /// <summary>
    /// Stores the bulk parameters on OutgoingMessage, then runs action 6.
    /// </summary>
    public async Task SetRetryParamsAsync(int nonRepeaters, int maxRepetitions) {
      this.OutgoingMessage.NonRepeaters = nonRepeaters;
      this.OutgoingMessage.MaxRepetitions = maxRepetitions;
      await RunActionAsync(6);
    }

    /// <summary>
    /// Records whether the caller supplied bindings, so only bindings added here are cleared
    /// afterwards.
    /// </summary>
    public async Task SendNotificationAsync(string destination, string trapOid) {
      bool clearBindings = this.GetVarBindings().Count == 0;

      // Names matched by TextHelper.TF, such as coldstart, become the standard generic trap OIDs
      // ending in .1 to .7; other text is used as given.
      if (trapOid.Length == 0) {
        throw (new TlsException(322, "Invalid Trap OID."));
      } else if (TextHelper.TF(trapOid, ("coldstart"))) {
        trapOid = "1.3.6.1.6.3.1.1.5.1";
      } else if (TextHelper.TF(trapOid, ("warmstart"))) {
        trapOid = ("1.3.6.1.6.3.1.1.5.2");
      } else if (TextHelper.TF(trapOid, ("linkdown"))) {
        trapOid = ("1.3.6.1.6.3.1.1.5.3");
      } else if (TextHelper.TF(trapOid, ("linkup"))) {
        trapOid = ("1.3.6.1.6.3.1.1.5.4");
      } else if (TextHelper.TF(trapOid, ("authenticationfailure"))) {
        trapOid = ("1.3.6.1.6.3.1.1.5.5");
      } else if (TextHelper.TF(trapOid, ("egpneighborloss"))) {
        trapOid = ("1.3.6.1.6.3.1.1.5.6");
      } else if (TextHelper.TF(trapOid, ("enterprisespecific"))) {
        trapOid = ("1.3.6.1.6.3.1.1.5.7");
      }

      // Security level 1 means version code 0, which carries generic and specific trap types
      // instead of a trap OID binding.
      if (this.GetSecurityLevel() == 1) {
        // For a standard trap OID the enterprise becomes the prefix and the generic type is the
        // last component minus 1: for 1.3.6.1.6.3.1.1.5.3, startIndex is 18, no further dot is
        // found, and if Tp yields "3" the generic type is 2 with specific type 0.
        if (trapOid.StartsWith("1.3.6.1.6.3.1.1.5", StringComparison.Ordinal)) {
          this.SetTrapEnterprise("1.3.6.1.6.3.1.1.5");
          int startIndex = "1.3.6.1.6.3.1.1.5".Length + 1;
          int endIndex = trapOid.IndexOf('.', startIndex);
          string generic = endIndex == -1 ? TextHelper.Tp(trapOid, startIndex) : TextHelper.K(trapOid, startIndex, endIndex);
          this.OutgoingMessage.TrapGenericType = int.Parse(generic) - 1;
          this.OutgoingMessage.TrapSpecificType = 0;
        } else {
          // Other values are read as a generic type, optionally followed by a dot and a specific
          // type: for 6.42 the dot is at 1, and K(trapOid, 0, 1) and Tp(trapOid, 2) are parsed as
          // the two numbers; a non-numeric part makes int.Parse throw.
          int dot = trapOid.IndexOf(".", StringComparison.Ordinal);
          if (dot > -1) {
            this.OutgoingMessage.TrapGenericType = int.Parse(TextHelper.K(trapOid, 0, dot));
            this.OutgoingMessage.TrapSpecificType = int.Parse(TextHelper.Tp(trapOid, dot + 1));
          } else {
            this.OutgoingMessage.TrapGenericType = int.Parse(trapOid);
            this.OutgoingMessage.TrapSpecificType = 0;
          }      
        }
        this.SetTrapTimeStamp(GetSysUpTime());
      } else {
        // For later versions the sysUpTime.0 and snmpTrapOID.0 bindings are added only to an empty
        // list; caller-supplied bindings are sent without these two entries.
        if (this.GetVarBindings().Count == 0) {
          VariableBinding upTime = new VariableBinding();
          upTime.W(67);
          upTime.B("1.3.6.1.2.1.1.3.0");
          upTime.X(TextHelper.ToBytes(GetSysUpTime().ToString() ?? ""));
          this.GetVarBindings().Add(upTime);
          VariableBinding trapBinding = new VariableBinding();
          trapBinding.W(6);
          trapBinding.B("1.3.6.1.6.3.1.1.4.1.0");
          trapBinding.X(TextHelper.ToBytes(trapOid));
          this.GetVarBindings().Add(trapBinding);
        }
      }

      // SetBaseAddress avoids the SetAddress override so peer engine data survives retargeting to
      // the trap destination; TrapPort goes to na before action 5 encodes with LocalEngineId.
      this.SetBaseAddress(destination);
      na(this.TrapPort);
      await this.RunActionAsync(5);

      if (clearBindings)
        this.GetVarBindings().Clear();
    }

    /// <summary>
    /// Runs one outgoing action: rejects overlap, performs discovery when needed, checks the role,
    /// encodes OutgoingMessage for the code, traces, sends and, for role 1 with h() above 0, waits
    /// for the reply. PendingAction is reset in the finally block on every exit.
    /// </summary>
    internal async Task RunActionAsync(int action)
    {
      // Action 0 may interrupt a running action; any other code while one is pending throws 307.
      if (PendingAction != 0 && action != 0) {
        throw (new TlsException(307, "Busy performing current action."));
      }
      // Action 9 with an authentication password but no peer engine id needs discovery first: h()
      // must be non-zero, and the nested action 8 runs before PendingAction is set, so it passes
      // the busy check. When its report already delivered a non-zero PeerEngineTime, action 9 is
      // not sent.
      if (action == 9 && OutgoingMessage.Security.o.Length != 0 && PeerEngineId.Length == 0) {
        if (h() == 0) {
          throw (new TlsException(312, "Timeout must be positive for the requested operation."));
        }
        PeerEngineTime = 0;
        await RunActionAsync(8);
        if (PeerEngineTime != 0) {
          return;
        }
      }
      CheckActionAllowed(action);
      try {
        PendingAction = action;
        // Any action except reset activates the transport first when it is inactive.
        if (action != 0 && !IsActive())
          await SetActiveAsync(true);

        byte[] packet = EmptyArrays.a;

        switch (action) {
          // Reset returns straight after clearing; the finally block still resets PendingAction.
          case 0:
            if (IsActive()) {
              await this.SetActiveAsync(false);
            }
            GetVarBindings().Clear();
            InterruptPending = false;
            OutgoingMessage.Reset(true);
            IncomingMessage.Reset(true);
            AuthenticationKey = EmptyArrays.a;
            EncryptionKey = EmptyArrays.a;
            ob(60);
            return;
          case 1:
          case 2:
          case 3:
          case 6:
          case 7:
          case 8:
          case 9:
            // Request-side codes carry the peer's engine id; codes 4, 5, 10 and 11 below carry the
            // local one.
            OutgoingMessage.Security.n(PeerEngineId);
            packet = OutgoingMessage.EncodeRequest(action);
            break;
          case 4:
          case 5:
          case 10:
          case 11:
            OutgoingMessage.Security.n(LocalEngineId);
            packet = OutgoingMessage.EncodeRequest(action);
            break;
          // Unknown codes clear PendingAction and throw 702.
          default:
            PendingAction = 0;
            throw (new TlsException(702, "Invalid Action code"));
        }

        byte[] logged = DecryptLogPackets ? OutgoingMessage.DescribeMessage() : packet;

        // Direction 2 marks outgoing traffic; ProcessMessageAsync traces incoming data with 1.
        OnPacketTrace(logged, 2, Ws(), WU());
      
        // InterruptPending is raised before sending so that a reply processed during the send
        // still clears it and ends the wait below.
        if (h() > 0 && Role == 1) {
          InterruptPending = true; 
          yH(); 
        }
      
        if (!processOffline) {
          await this.SendPacketAsync(packet);
        }

        // Waits through i() until ProcessMessageAsync or NotifyError clears the flag.
        if (h() > 0 && Role == 1) {
          while (InterruptPending) {
            await i();
          }
        }
      }
      finally {
        // Clearing the flag here means a reply arriving after an exception is not treated as
        // awaited.
        if (h() > 0 && Role == 1) {
          InterruptPending = false;
        }
        PendingAction = 0;
        A();
        F();
      }
    }

    /// <summary>
    /// Role 0 and reset are always allowed; role 1 may run 1 to 3 and 6 to 11, role 2 only 4, 5, 10
    /// and 11; anything else throws 319.
    /// </summary>
    private void CheckActionAllowed(int action) {
      if (Role == 0 || action == 0)
        return;
      if (Role == 1 && ((action >= 1 && action <= 3) || (action >= 6 && action <= 11)))
        return;
      if (Role == 2 && (action == 4 || action == 5 || action == 10 || action == 11))
        return;
      throw (new TlsException(319, "Operation not permitted in current role."));
    }

    /// <summary>
    /// Checks incoming PDU tags: role 1 accepts GetRequest, Response, v1 Trap, Inform, v2 Trap and
    /// Report (160, 162, 164, 166, 167, 168); role 2 accepts GetRequest, GetNext, Set, GetBulk and
    /// Report (160, 161, 163, 165, 168).
    /// </summary>
    internal void CheckPduAllowed(int pduType) {
      if (Role == 0)
        return;
      if (Role == 1) {
        switch (pduType) {
          case 160:
          case 162:
          case 164:
          case 166:
          case 167:
          case 168:
            return;
        }
      }
      if (Role == 2) {
        switch (pduType) {
          case 160:
          case 161:
          case 163:
          case 165:
          case 168:
            return;
        }
      }
      throw (new TlsException(319, "Operation not permitted in current role."));
    }

    /// <summary>
    /// Raises OnCacheEntry for occupied slots, all of them when user is null. The slot's drs plus
    /// TextHelper.X() is split into boots from bit 31 up and time in the low 31 bits: a sum of 3 *
    /// 2^31 + 100 reports boots 3 and time 100.
    /// </summary>
    private void ReportCachedUsers(string user) {
      for (int i = 0; i < 100; i++) {
        if (EngineTable[i].y.Length == 0)
          continue;
        if (user != null && !user.Equals(TextHelper.Uy(EngineTable[i].dro)))
          continue;
        long engineClock = EngineTable[i].drs + TextHelper.X();
        int boots = (int)(engineClock >> 31);
        int time = (int)(engineClock & 2147483647L);
        OnCacheEntry(EngineTable[i].y, boots, time, TextHelper.Uy(EngineTable[i].dro), CryptoBase.h(EngineTable[i].v), TextHelper.Uy(EngineTable[i].o), CryptoBase.M(EngineTable[i].drp), TextHelper.Uy(EngineTable[i].c));
      }
    }

    /// <summary>
    /// Returns true and sets ReportCode when a version 3 message fails the engine or time check.
    /// Responses, traps and reports are checked against PeerEngineId and PeerEngineTime, requests
    /// and informs against LocalEngineId with time 0; any other PDU type leaves engineId null and
    /// yields code 4.
    /// </summary>
    private bool CheckTimeliness(SnmpMessage msg) {
      if (msg.Version != 3)
        return false;

      long engineTime = 0;
      byte[] engineId = null;
      switch (msg.PduType) {
        case 162:
        case 164:
        case 167:
        case 168:
          engineId = TextHelper.Q(PeerEngineId);
          engineTime = PeerEngineTime;
          break;
        case 160:
        case 161:
        case 163:
        case 165:
        case 166:
          engineId = TextHelper.Q(LocalEngineId);
          engineTime = 0;
          break;
      }

      // An empty or differing engine id in the message gives report code 4.
      if (!(msg.Security.y.Length != 0 && engineId != null && engineId.Length != 0) || !TextHelper.n(msg.Security.y, engineId)) {
        msg.ReportCode = 4;
        return true;
      }

      // Only authenticated messages are time checked: a zero engine time, or one more than
      // TimeWindow away from the tracked time, gives code 2. With window 150 and tracked time
      // 1000, 800 and 1200 fail while 1100 passes and becomes PeerEngineTime.
      if ((msg.MessageFlags & 1) != 0) {
        if (!(msg.Security.drs != 0 && msg.Security.drs + TimeWindow >= engineTime) || engineTime + TimeWindow < msg.Security.drs) {
          msg.ReportCode = 2;
          return true;
        }
        if (TextHelper.n(msg.Security.y, engineId)) {
          PeerEngineTime = msg.Security.drs;
          // Zero is bumped to 1 so the time still reads as known.
          if (PeerEngineTime == 0)
            PeerEngineTime++;
        }
      }
      return false;
    }

    /// <summary>
    /// For version 3 messages, derives the security level in msg.DecryptionState (-1 unknown user,
    /// 0 none, 1 auth, 2 auth and privacy), lets hooks adjust level and passwords, then verifies
    /// the signature. Failures raise the matching counter, store it as the only binding and throw;
    /// version 1 and 2 messages return with level 0.
    /// </summary>
    private void VerifySecurity(SnmpMessage msg, byte[] packet, string host, int port) {
      msg.DecryptionState = 0;
      if (msg.Version < 3)
        return;

      // Flag bit 1 marks authentication and bit 2 privacy; privacy without authentication is
      // rejected below.
      bool authenticated = (msg.MessageFlags & 1) != 0;
      bool encrypted = (msg.MessageFlags & 2) != 0;

      if (authenticated && msg.AuthenticationParameters.Length == 0) {
        throw (new TlsException(310, "User authentication failed (incoming packet claims to be signed but it is missing the signature)."));
      }
      if (encrypted && msg.PrivacyParameters.Length == 0) {
        throw (new TlsException(323, "User authentication failed (incoming packet claims to be encrypted but it is missing the privacy parameter)."));
      }
      if (encrypted && !authenticated) {
        throw (new TlsException(320, "Bad packet. Encryption can only be used on authenticated packets."));
      }

      // ExpectedResponse is the slot for this engine and user; ReceivedResponse starts equal and,
      // when the user is not found, falls back to any slot for the engine.
      msg.ExpectedResponse = FindEngineIndex(msg.Security.y, msg.Security.dro);
      msg.ReceivedResponse = msg.ExpectedResponse;

      // A named user other than "initial" that is not in the table counts as unknown, except in
      // role 1.
      bool unknownUser = msg.Security.dro.Length != 0 && !TextHelper.Ub(msg.Security.dro).Equals("initial") && Role != 1;

      // Known user: the slot is applied to msg.Security through V, with the packet's own drs saved
      // and restored around it. The level follows the stored credentials, with privacy left out
      // for an unencrypted packet during action 9.
      if (msg.ExpectedResponse > -1) {
        long engineTime = msg.Security.drs;
        msg.Security.V(EngineTable[msg.ExpectedResponse]);
        msg.Security.drs = engineTime;
        if (EngineTable[msg.ExpectedResponse].o.Length != 0) {
          msg.DecryptionState++;
          if (EngineTable[msg.ExpectedResponse].c.Length != 0) {
            if (encrypted || PendingAction != 9)
              msg.DecryptionState++;
          }
        }
      } else {
        // No slot for the user: the level comes from the packet flags, unless the user counts as
        // unknown, which gives -1.
        if (unknownUser) {
          msg.DecryptionState = -1;
        } else if (authenticated) {
          msg.DecryptionState++;
          if (encrypted)
            msg.DecryptionState++;
        }
        msg.ReceivedResponse = FindEngineIndex(msg.Security.y);
      }

      // packetSecurityLevel reflects only the flags and the unknown-user case, and is exposed
      // through the PacketSecurityLevel key.
      if (unknownUser) {
        packetSecurityLevel = -1;
      } else {
        packetSecurityLevel = 0;
        if (authenticated) {
          packetSecurityLevel++;
          if (encrypted)
            packetSecurityLevel++;
        }
      }

      // Single-element arrays let the virtual hooks return values; the hook may replace the level.
      int[] level = new int[] { msg.DecryptionState };
      string userName = TextHelper.Uy(msg.Security.dro);
      if (userName.Length > 0 || getEmptyUserSecurityLevel) {
        OnGetUserSecurityLevel(userName, msg.Security.y, level);
        msg.DecryptionState = level[0];
      }

      // From level 1 the hook may supply a different authentication password and protocol; a
      // changed password goes to msg.Security.d and, for a known user, back into its slot through
      // V. Protocol values outside 0 to 4 are ignored.
      if (msg.DecryptionState >= 1) {
        string[] password = new string[] { TextHelper.Uy(msg.Security.o) };
        int[] protocol = new int[] { msg.Security.v };
        OnGetUserPassword(1, TextHelper.Uy(msg.Security.dro), msg.Security.y, password, protocol);
        if (protocol[0] >= 0 && protocol[0] <= 4)
          msg.Security.v = protocol[0];
        if (!TextHelper.Uy(msg.Security.o).Equals(password[0])) {
          msg.Security.d(TextHelper.ToBytes(password[0]));
          if (msg.ExpectedResponse > -1)
            EngineTable[msg.ExpectedResponse].V(msg.Security);
        }

        // Level 2 does the same for the privacy password; here only protocols 1 to 5 are taken.
        if (msg.DecryptionState >= 2) {
          password = new string[] { TextHelper.Uy(msg.Security.c) };
          protocol = new int[] { msg.Security.drp };
          OnGetUserPassword(2, TextHelper.Uy(msg.Security.dro), msg.Security.y, password, protocol);
          if (protocol[0] >= 1 && protocol[0] <= 5)
            msg.Security.drp = protocol[0];
          if (!TextHelper.Uy(msg.Security.c).Equals(password[0])) {
            msg.Security.B(TextHelper.ToBytes(password[0]));
            if (msg.ExpectedResponse > -1)
              EngineTable[msg.ExpectedResponse].V(msg.Security);
          }
        }
      }

      // Level 2 needs a privacy password or EncryptionKey and an encrypted packet; level 0 returns
      // with no signature check; level -1 counts an unknown user.
      switch (msg.DecryptionState) {
        case 2:
          if (!(msg.Security.c.Length != 0 || EncryptionKey.Length != 0) || !encrypted) {
            UnsupportedSecurityLevelCount++;
            SetCounterBinding("1.3.6.1.6.3.15.1.1.1.0", UnsupportedSecurityLevelCount);
            throw (new TlsException(327, "Security level is set to 2 but no encryption password was provided."));
          }
          break;
        case 1:
          break;
        case 0:
          return;
        case -1:
          UnknownUserCount++;
          SetCounterBinding("1.3.6.1.6.3.15.1.1.3.0", UnknownUserCount);
          throw (new TlsException(308, "Unknown user and engine. Packet discarded"));
        default:
          throw (new TlsException(308, "Unknown security level. Packet discarded"));
      }

      // Levels 1 and 2 need an authentication password or AuthenticationKey and a signed packet.
      if (!(msg.Security.o.Length != 0 || AuthenticationKey.Length != 0) || !authenticated) {
        UnsupportedSecurityLevelCount++;
        SetCounterBinding("1.3.6.1.6.3.15.1.1.1.0", UnsupportedSecurityLevelCount);
        throw (new TlsException(309, "User authentication failed (incoming packet claims to be signed but local user credentials do not provide an authentication password)."));
      }

      // Signature check over the whole packet; on failure the level drops to 0 and the
      // wrong-digest counter is raised.
      if (!msg.Security.A(packet, msg.AuthenticationParameters)) {
        msg.DecryptionState = 0;
        WrongDigestCount++;
        SetCounterBinding("1.3.6.1.6.3.15.1.1.5.0", WrongDigestCount);
        throw (new TlsException(308, "User authentication failed (signature of incoming packet could not be verified with the local user credentials)."));
      }

      msg.AuthoritativeBoots = msg.Security.j();
      msg.Security.u = msg.Security.j();
    }

    /// <summary>
    /// After base handling, a pending reply wait is abandoned when InterruptOnSocketError is on,
    /// and the error reaches Y as a TlsException.
    /// </summary>
    public override void NotifyError(int code, string description) {
      base.NotifyError(code, description);
      if (InterruptPending && InterruptOnSocketError) {
        InterruptPending = false;
        Y(new TlsException(code, description));
      }
    }

    /// <summary>
    /// Exceptions from processing are not rethrown; they go to Y.
    /// </summary>
    protected internal override async Task ReceiveMessageAsync(string connectionId, string srcAddress, int srcPort, byte[] datagram) {
      try {
        await this.ProcessMessageAsync(datagram, srcAddress, srcPort);
      }
      catch (Exception ex) {
        this.Y(ex);
      }
    }

    /// <summary>
    /// Parses, verifies and decodes one incoming message into IncomingMessage, updates engine
    /// knowledge for version 3, validates it against an awaited reply when InterruptPending is set,
    /// checks the role, and hands it to DecodePacketAsync for replies and hooks.
    /// </summary>
    private async Task ProcessMessageAsync(byte[] data, string host, int port) {
      bool[] accept = new bool[1];
      Exception failure = null;

      // With DecryptLogPackets off the raw bytes are traced at once; otherwise the decoded form is
      // traced after a successful decode.
      if (!this.DecryptLogPackets) this.OnPacketTrace(data, 1, host, port);

      this.IncomingMessage.UseSeparateBindings = this.IgnoreDuplicateResponse;
      this.IncomingMessage.Reset(true);
      // Tag and Reserved keep the source host and port for the SourceAddress and SourcePort keys.
      this.IncomingMessage.Tag = host;
      this.IncomingMessage.Reserved = port;

      try {
        this.IncomingMessage.ParseHeader(data);
        VerifySecurity(this.IncomingMessage, data, host, port);
        // DecodeMessage runs under a lock on aer, the object BeginActionAsync also locks.
        lock (this.aer) {
          this.IncomingMessage.DecodeMessage((this.compatibilityMode & 2) == 2);
        }
      }
      catch (Exception ex) {
        failure = ex;
      }
      // On any parse or security failure the exception goes to Y and DecodePacketAsync still runs,
      // so its report-code branches can answer or drop the message; the reply and role checks
      // below are skipped.
      if (failure != null) {
        this.Y(failure);
        this.IncomingMessage = await DecodePacketAsync(this.IncomingMessage, data, host, port);
        return;
      }

      if (this.DecryptLogPackets) this.OnPacketTrace(this.IncomingMessage.DescribeMessage(), 1, host, port);

      // With IgnoreDuplicateResponse, messages whose RequestId is not above LastAcceptedRequestId
      // are dropped: with the mark at 5, id 5 is ignored, while id 6 matching RequestId 6 is
      // accepted and becomes the new mark. Accepted messages copy their LocalBindings into the
      // shared list.
      if (this.IgnoreDuplicateResponse) {
        if (this.IncomingMessage.RequestId <= this.LastAcceptedRequestId) {
          this.o(320, ("Ignore the invalid response. RequestID: " + this.IncomingMessage.RequestId));
          return;
        }

        this.GetVarBindings().Clear();
        this.GetVarBindings().AddRange(this.IncomingMessage.LocalBindings);
        if (this.IncomingMessage.RequestId == this.RequestId) {
          this.LastAcceptedRequestId = this.IncomingMessage.RequestId;
        }
      }

      // Version 3: the message is accepted by default when its engine is in the table or it passed
      // authentication, and rejected when CheckTimeliness sets a report code; OnIncomingEngine
      // gets the final say through accept[0].
      if (this.IncomingMessage.Version == 3) {
        accept[0] = this.IncomingMessage.ReceivedResponse != -1;
        if (this.IncomingMessage.ReceivedResponse >= 0) {
          this.PeerEngineId = TextHelper.Q(this.EngineTable[this.IncomingMessage.ReceivedResponse].y);
          this.PeerEngineTime = this.EngineTable[this.IncomingMessage.ReceivedResponse].drs;
        }

        if (this.IncomingMessage.DecryptionState > 0) {
          this.PeerEngineId = TextHelper.Q(this.IncomingMessage.Security.y);
          accept[0] = true;
        }

        if (this.CheckTimeliness(this.IncomingMessage)) {
          accept[0] = false;
        }

        this.OnIncomingEngine(this.IncomingMessage.Security.y, (int)this.IncomingMessage.Security.kM(), (int)this.IncomingMessage.Security.kk(), TextHelper.Uy(this.IncomingMessage.Security.dro), this.IncomingMessage.DecryptionState, host, port, this.IncomingMessage.ReceivedResponse == -1, accept);
        // On acceptance the report code is cleared, the engine's time is stored or a new engine
        // added, and an authenticated user not yet in the table is added with the credentials
        // resolved in VerifySecurity.
        if (accept[0]) {
          this.IncomingMessage.ReportCode = 0;

          if (this.IncomingMessage.ReceivedResponse >= 0) {
            this.EngineTable[this.IncomingMessage.ReceivedResponse].drs = this.IncomingMessage.Security.drs;
          } else {
            await this.AddEngineAsync(this.IncomingMessage.Security.y, (int)this.IncomingMessage.Security.kM(), (int)this.IncomingMessage.Security.kk());
          }

          if (this.IncomingMessage.DecryptionState > 0 && this.IncomingMessage.ExpectedResponse == -1) {
            await this.AddUserAsync(TextHelper.Uy(this.IncomingMessage.Security.dro), this.IncomingMessage.Security.y, this.IncomingMessage.Security.v, TextHelper.Uy(this.IncomingMessage.Security.o), this.IncomingMessage.Security.drp, TextHelper.Uy(this.IncomingMessage.Security.c));
          }
        }
      }

      // While a reply is awaited, each non-trap message must match the request in origin, version,
      // RequestId or MessageId, user and engine id; a mismatch goes to SendErrorResponseAsync with
      // 318 and leaves the wait pending.
      if (this.InterruptPending && this.IncomingMessage.PduType != 164 && this.IncomingMessage.PduType != 167) {
        // Origin compares the host with Wk() through AddressesMatch when CheckMessageOrigin is on,
        // and the port with WU() unless IgnorePortMismatch is on.
        if ((this.CheckMessageOrigin && !this.AddressesMatch(host, this.Wk())) || (port != this.WU() && !this.IgnorePortMismatch)) {
          await this.SendErrorResponseAsync(data, host, port, 318, "Message origin unknown.");
          return;
        }
        if (this.checkSnmpVersion && this.OutgoingMessage.Version != this.IncomingMessage.Version) {
          await this.SendErrorResponseAsync(data, host, port, 318, "SNMP Version mismatch.");
          return;
        }
        if (this.OutgoingMessage.Version < 3) {
          if (this.RequestId != this.IncomingMessage.RequestId) {
            await this.SendErrorResponseAsync(data, host, port, 318, "SNMP RequestId mismatch.");
            return;
          }
        } else {
          if (this.RequestMessageId != this.IncomingMessage.MessageId) {
            await this.SendErrorResponseAsync(data, host, port, 318, "SNMP V3 MessageId mismatch.");
            return;
          }
          // User and engine ids are compared only when both messages carry one.
          if (this.OutgoingMessage.Security.dro.Length != 0 && this.IncomingMessage.Security.dro.Length != 0) {
            if (!TextHelper.n(this.OutgoingMessage.Security.dro, this.IncomingMessage.Security.dro)) {
              await this.SendErrorResponseAsync(data, host, port, 318, "SNMP V3 User mismatch.");
              return;
            }
          }
          if (this.OutgoingMessage.Security.y.Length != 0 && this.IncomingMessage.Security.y.Length != 0) {
            if (!TextHelper.n(this.OutgoingMessage.Security.y, this.IncomingMessage.Security.y)) {
              await this.SendErrorResponseAsync(data, host, port, 318, "SNMP V3 EngineId mismatch.");
              return;
            }
          }
        }
      }

      // A PDU type not allowed in this role is reported with 319 and not decoded further.
      bool pduPermitted = true;
      try {
        this.CheckPduAllowed(this.IncomingMessage.PduType);
      } catch (TlsException) {
        pduPermitted = false;
      }
      if (!pduPermitted) {
        await this.SendErrorResponseAsync(data, host, port, 319, "Operation not permitted in current role.");
        return;
      }
      this.IncomingMessage = await DecodePacketAsync(this.IncomingMessage, data, host, port);
      // The awaited reply has been handled, so the wait loop in RunActionAsync is released.
      if (this.InterruptPending && this.IncomingMessage.PduType != 164 && this.IncomingMessage.PduType != 167) {
        this.InterruptPending = false;
        AddressResolver.s(this.aer);
      }
    }

    /// <summary>
    /// Asks OnBadPacket whether to reply; the default hook leaves respond false, so nothing is sent
    /// unless a subclass opts in. A reply is encoded from IncomingMessage with code 11 and sent
    /// back to the source; a TlsException while sending is reported through o.
    /// </summary>
    private async Task SendErrorResponseAsync(byte[] data, string host, int port, int errorCode, string errorMessage) {
      bool[] respond = new bool[1];
      this.OnBadPacket(data, host, port, errorCode, errorMessage, respond);
      if (!respond[0])
        return;

      byte[] vb = IncomingMessage.EncodeRequest(11);
      SetBaseAddress(host);
      na(port);
      byte[] fy = DecryptLogPackets ? IncomingMessage.DescribeMessage() : vb;
      OnPacketTrace(fy, 2, host, port);
      try {
        await this.SendPacketAsync(vb);
      }
      catch (TlsException xce) {
        this.o(xce.K(), "Error sending response packet.");
      }
    }

    /// <summary>
    /// Handles the report code set while receiving, then dispatches the PDU to its virtual hook and
    /// sends any reply the hooks ask for. Report-code cases mostly return early; a Report under
    /// codes 4 or 2, or a qualifying Response under code 2, continues to the dispatch.
    /// </summary>
    private async Task<SnmpMessage> DecodePacketAsync(SnmpMessage ms, byte[] data, string host, int port) {
      int r = 0;

      // Malformed message: only a GetRequest may get a code 11 reply, by default only when its
      // reportable flag (bit 4) is set; other malformed messages are dropped.
      if (ms.ReportCode == 10) {
        if (ms.PduType == 160) {
          bool[] respond = new bool[] { (ms.MessageFlags & 4) != 0 };
          this.OnBadPacket(data, host, port, 10, "Malformed message.", respond);
          if (respond[0])
            r = 11;
        } else {
          this.o(320, "Malformed packet. Ignored.");
          return ms;
        }
        if (r != 0) {
          byte[] vb = ms.EncodeRequest(r);
          this.SetBaseAddress(host);
          na(port);
          byte[] fy = DecryptLogPackets ? ms.DescribeMessage() : vb;
          OnPacketTrace(fy, 2, host, port);
          await this.SendPacketAsync(vb);
        }
        return ms;
      }

      // Unknown engine: a GetRequest, or GetNext and GetBulk when ignoreDiscoveryRequestType is
      // on, is a discovery probe; OnDiscoveryRequest decides, defaulting to the reportable flag,
      // and a reply is encoded with code 10 carrying the unknown-engine counter at 0.
      if (ms.ReportCode == 4) {
        if (ms.PduType == 160 || (this.ignoreDiscoveryRequestType && (ms.PduType == 161 || ms.PduType == 165))) {
          bool[] respond = new bool[] { (ms.MessageFlags & 4) != 0 };
          this.OnDiscoveryRequest(ms.Security.y, (int)ms.Security.kM(), (int)ms.Security.kk(), TextHelper.Uy(ms.Security.dro), ms.DecryptionState, host, port, respond);
          if (respond[0]) {
            r = 10;
            this.SetCounterBinding("1.3.6.1.6.3.15.1.1.4.0", 0);
          }

          if (r != 0) {
            byte[] vb = ms.EncodeRequest(r);
            this.SetBaseAddress(host);
            na(port);
            byte[] fy = DecryptLogPackets ? ms.DescribeMessage() : vb;
            OnPacketTrace(fy, 2, host, port);
            await this.SendPacketAsync(vb);
          }
          return ms;
        }

        // A Report answers discovery: during action 8 its engine id becomes PeerEngineId, and with
        // AllowSingleStepDiscovery and drr above 0 its time too, which lets RunActionAsync skip
        // the action 9 that follows.
        if (ms.PduType == 168) {
          this.OnEngineIdDiscovered(ms.Security.y, (int)ms.Security.kM(), (int)ms.Security.kk(), TextHelper.Uy(ms.Security.dro), ms.DecryptionState, host, port);
          if (this.PendingAction == 8) {
            PeerEngineId = TextHelper.Q(ms.Security.y);
            if (AllowSingleStepDiscovery && ms.Security.drr > 0) {
              PeerEngineTime = ms.Security.drs;
              if (PeerEngineTime == 0)
                PeerEngineTime++;
            }
          }
        } else {
          this.o(320, "Invalid or unknown EngineId in packet. Packet ignored.");
          return ms;
        }
      }

      // Not in time window: GetRequest, GetNext and SetRequest may get a code 10 reply with the
      // time-window counter at 0; a Report, or a Response during action 9 when
      // checkDiscoverResponseMessageType is off, sets PeerEngineTime while action 9 is pending.
      if (ms.ReportCode == 2) {
        bool discoveryResponse = this.PendingAction == 9 && ms.PduType == 162;
        if (ms.PduType == 160 || ms.PduType == 161 || ms.PduType == 163) {
          bool[] respond = new bool[] { (ms.MessageFlags & 4) != 0 };
          this.OnNotInTimeWindow(ms.Security.y, (int)ms.Security.kM(), (int)ms.Security.kk(), TextHelper.Uy(ms.Security.dro), ms.DecryptionState, host, port, respond);
          if (respond[0]) {
            r = 10;
            this.SetCounterBinding("1.3.6.1.6.3.15.1.1.2.0", 0);
          }

          if (r != 0) {
            byte[] vb = ms.EncodeRequest(r);
            this.SetBaseAddress(host);
            na(port);
            byte[] fy = DecryptLogPackets ? ms.DescribeMessage() : vb;
            OnPacketTrace(fy, 2, host, port);
            await this.SendPacketAsync(vb);
          }
          return ms;
        }

        if (ms.PduType == 168 || (!this.checkDiscoverResponseMessageType && discoveryResponse)) {
          this.OnTimeSynchronized(ms.Security.y, (int)ms.Security.kM(), (int)ms.Security.kk(), TextHelper.Uy(ms.Security.dro), ms.DecryptionState, host, port);
          if (this.PendingAction == 9) {
            PeerEngineTime = ms.Security.drs;
            if (PeerEngineTime == 0)
              PeerEngineTime++;
          }
        } else {
          this.o(320, "Invalid packet timing parameters. Packet ignored.");
          return ms;
        }
      }

      // Hooks receive error index, error status and result as single-element arrays and may change
      // them; the values are written back to the message after dispatch.
      int[] val = new int[] { ms.ErrorIndex };
      int[] err = new int[] { ms.ErrorStatus };

      bool[] result = new bool[1];

      switch (ms.PduType) {
        case 160: OnGetRequest(ms.RequestId, ms.MessageId, ToSnmpVersion(ms.Version), TextHelper.Uy(ms.Community), TextHelper.Uy(ms.Security.dro), ms.DecryptionState, host, port, val, err, GetErrorStatusText(err[0]), result); break;
        case 161: OnGetNextRequest(ms.RequestId, ms.MessageId, ToSnmpVersion(ms.Version), TextHelper.Uy(ms.Community), TextHelper.Uy(ms.Security.dro), ms.DecryptionState, host, port, val, err, GetErrorStatusText(err[0]), result); break;
        case 162: OnResponse(ms.RequestId, ToSnmpVersion(ms.Version), TextHelper.Uy(ms.Community), TextHelper.Uy(ms.Security.dro), ms.DecryptionState, host, port, val[0], err[0], GetErrorStatusText(err[0])); break;
        case 166: OnInformRequest(ms.RequestId, ToSnmpVersion(ms.Version), TextHelper.Uy(ms.Community), TextHelper.Uy(ms.Security.dro), ms.DecryptionState, host, port, val, err, GetErrorStatusText(err[0]), result); break;
        case 163: OnSetRequest(ms.RequestId, ms.MessageId, ToSnmpVersion(ms.Version), TextHelper.Uy(ms.Community), TextHelper.Uy(ms.Security.dro), ms.DecryptionState, host, port, val, err, GetErrorStatusText(err[0]), result); break;
        case 165: OnGetBulkRequest(ms.RequestId, ms.MessageId, ToSnmpVersion(ms.Version), TextHelper.Uy(ms.Community), TextHelper.Uy(ms.Security.dro), ms.DecryptionState, host, port, ms.NonRepeaters, ms.MaxRepetitions, val, err, GetErrorStatusText(err[0]), result);  break;    
        // After OnReport, a Report whose first binding is the wrong-digest or decryption-error
        // counter throws; during action 9 the unsupported-level, unknown-user and unknown-engine
        // counters also throw, ending discovery.
        case 168: {
            OnReport(ms.RequestId, ToSnmpVersion(ms.Version), TextHelper.Uy(ms.Community), TextHelper.Uy(ms.Security.dro), ms.DecryptionState, host, port, val[0], err[0], GetErrorStatusText(err[0]));

            if (GetVarBindings().Count > 0) {
              if (((VariableBinding) GetVarBindings()[0]).M().Equals("1.3.6.1.6.3.15.1.1.5.0")) {
                throw (new TlsException(328, "Bad digest (invalid password)."));
              } else if (((VariableBinding) GetVarBindings()[0]).M().Equals("1.3.6.1.6.3.15.1.1.6.0")) {
                throw (new TlsException(313, "Decryption error."));
              }
            }

            if (this.PendingAction == 9 && GetVarBindings().Count > 0) {
              if (((VariableBinding) GetVarBindings()[0]).M().Equals("1.3.6.1.6.3.15.1.1.1.0")) {
                throw (new TlsException(328, "Discovery failed: unsupported security level."));
              } else if (((VariableBinding) GetVarBindings()[0]).M().Equals("1.3.6.1.6.3.15.1.1.3.0")) {
                throw (new TlsException(328, "Discovery failed: unknown user."));
              } else if (((VariableBinding) GetVarBindings()[0]).M().Equals("1.3.6.1.6.3.15.1.1.4.0")) {
                throw (new TlsException(328, "Discovery failed: unknown Engine Id."));
              }
            }
          }
          break;
        // Both trap formats go to OnTrap, with trap OID, uptime and agent address read from the
        // message.
        case 164:
        case 167: OnTrap(ms.GetRequestId(), ToSnmpVersion(ms.Version), TextHelper.Uy(ms.Community), TextHelper.Uy(ms.Security.dro), ms.DecryptionState, ms.GetTrapOid(), ms.GetUptime(), ms.GetTrapAddress(), host, port);  break;    
      }

      ms.ErrorStatus = err[0];
      ms.ErrorIndex = val[0];

      // An error recorded earlier (p() not null) is cleared through Y(null) and offered to
      // OnBadPacket, which may ask for a code 11 reply; with no recorded error, a hook's result
      // flag asks for a code 4 reply.
      if (this.p() != null) {
        int errorCode = this.p().K();
        string errorText = this.p().T();
        this.Y(null);
        this.OnBadPacket(data, host, port, errorCode, errorText, result);
        if (result[0]) { r = 11; }
      } else if (result[0]) r = 4;
      
      // Replies go back to the source host and port through SetBaseAddress, so peer engine data is
      // kept.
      if (r != 0) {
        byte[] vb = ms.EncodeRequest(r);
        SetBaseAddress(host);
        na(port);
        byte[] fy = DecryptLogPackets ? ms.DescribeMessage() : vb;
        OnPacketTrace(fy, 2, host, port);
        await this.SendPacketAsync(vb);
      }

      return ms;
    }

    /// <summary>
    /// Turns version codes 0, 1 and 3 into SNMP versions 1, 2 and 3 for the hooks; any other code
    /// reports 0.
    /// </summary>
    private int ToSnmpVersion(int versionCode) {
      switch (versionCode) {
        case 0: return 1;
        case 1: return 2;
        case 3: return 3;
        default: return 0;
      }
    }
    
    /// <summary>
    /// Equal strings match at once; otherwise text from a '%' at position 1 or later is cut from
    /// each side and compared, and failing that both are compared after NormalizeAddress.
    /// </summary>
    private bool AddressesMatch(string s, string t) {
      if (s.Equals(t)) 
        return true;
      else {
        int rotp = s.IndexOf("%", StringComparison.Ordinal);
        int qotp = t.IndexOf("%", StringComparison.Ordinal);
        if (rotp > 0) s = TextHelper.K(s, 0, rotp);
        if (qotp > 0) t = TextHelper.K(t, 0, qotp);
        if ((rotp > 0 || qotp > 0) && s.Equals(t)) return true;
        else {
          TextBuffer wotp = new TextBuffer();
          TextBuffer exotp = new TextBuffer();
          NormalizeAddress(s, wotp);
          NormalizeAddress(t, exotp);
          return wotp.l().Equals(exotp.l());
        }
      }
    }

    private void NormalizeAddress(string tempInputString, TextBuffer tempOutString) {
      TextBuffer tempString = new TextBuffer();
      int state = 0;
      for (int i = 0; i < tempInputString.Length; ++i) {
        char ch = tempInputString[i];
        switch (state) {
          case 0:
            if (ch == ' ' || ch == '\t')
              continue;
            state = 1;
            --i;
            break;
          case 1:
            if (ch == '0')
              continue;
            if (ch == '.') {
              tempOutString.cS(("0."));
              state = 0;
              continue;
            }
            state = 2;
            --i;
            break;
          case 2:
            tempOutString.cS(ch);
            if (ch == '.')
              state = 0;
            if (ch == ' ' || ch == '\t') {
              state = 3;
              tempString.s(0);
              --i;
            }
            break;
          case 3:
            if (ch == ' ' || ch == '\t') {
              tempString.cS(ch);
              continue;
            }
            if (ch == '.') {
              tempOutString.cS(ch);
              state = 0;
              continue;
            }
            tempOutString.cS(tempString.l());
            tempOutString.cS(ch);
            state = 2;
            break;
        }
      }
    }

    /// <summary>
    /// After CompleteActionAsync, whether or not it threw, Receiver.X() is called under the aer
    /// lock when AddressResolver.X() is q and Receiver.s() is false.
    /// </summary>
    internal override async Task BeginActionAsync(int action)
    {
      try {
        await CompleteActionAsync(action);
      }
      finally {
        if (((object)AddressResolver.X() == (object)q) && !this.Receiver.s()) {
          lock (this.aer) {
            this.Receiver.X();
          }
        }
      }
    }

    public bool IsTcpEnabled() {
      return this.tcpEnabled;
    }

    /// <summary>
    /// Changing transport is refused while active. Enabling creates the SecureConnection, moves the
    /// base transport flag to it and clears the flag on the base.
    /// </summary>
    public void SetTcpEnabled(bool value) {
      if (IsActive())
        throw (new TlsException(307, "You cannot change the enable TCP when control is Active."));

      tcpEnabled = value;
      if (tcpEnabled) {
        this.tcpConnection = new SecureConnection(owner, this.aer, this);
        tcpConnection.SetActive(base.GetTransportFlag());
        base.SetTransportFlag(false);
      }
      else {
        this.tcpConnection = null;
      }
    }

    public bool IsTransportOpen() {
      return tcpEnabled ? tcpConnection.IsActive() : base.IsActive();
    }

    /// <summary>
    /// Activates or deactivates the TCP connection when enabled, otherwise the base transport.
    /// </summary>
    public async Task SetTransportActiveAsync(bool active)
    {
      if (this.tcpEnabled) {
        await this.tcpConnection.ActivateAsync(active);
      }
      else {
        await SetBaseActiveAsync(active);
      }
    }

    public async Task SendViaLocalPortAsync(byte[] packet) {
      if (tcpEnabled) 
        throw (new TlsException(702, "Config LocalSendPort is not supported for TCP"));

      SI sender = new SnmpAgent(null, this.aer);
      if ("localhost".Equals(Ws().ToLower(CultureInfo.InvariantCulture)) || "127.0.0.1".Equals(Wk()))
        sender.ns ("127.0.0.1");
      else
        sender.ns(Wf());
      sender.nv(LocalSendPort);
      sender.SetAddress(Ws());
      sender.na(WU());
      await sender.SetActiveAsync(true);
      Exception failure = null;
      try {
        await sender.oa(packet);
      }
      catch (Exception ex) {
        failure = ex;
      }
      await sender.SetActiveAsync(false);
      LocalSendPort = -1;
      if (failure != null) {
        ExceptionDispatchInfo.Capture(failure).Throw();
      }
    }

    /// <summary>
    /// A LocalSendPort of 0 or above that differs from WJ() routes the packet through
    /// SendViaLocalPortAsync; otherwise the TCP connections or the base oa send it.
    /// </summary>
    public async Task SendPacketAsync(byte[] datagram)
    {
      if (LocalSendPort >= 0 && LocalSendPort != WJ()) {
        await SendViaLocalPortAsync(datagram);
      }
      else if (tcpEnabled) {
        await this.tcpConnection.SendToConnectionsAsync(datagram);
      }
      else {
        await oa(datagram);
      }
    }

    /// <summary>
    /// With TCP enabled the base action runs first, then the connection's ResetAsync with the same
    /// code.
    /// </summary>
    public async Task CompleteActionAsync(int action) {
      if (tcpEnabled) {
        await BeginBaseActionAsync(action);
        await tcpConnection.ResetAsync(action);
      }
      else {
        await BeginBaseActionAsync(action);
      }
    }

    /// <summary>
    /// These wrappers reach the base implementations directly; SetBaseAddress in particular avoids
    /// the SetAddress override and its peer engine reset.
    /// </summary>
    private System.Threading.Tasks.Task<string> ApplyBaseConfigurationAsync(ReadRequest ab) => base.ApplyConfigurationAsync(ab);
    private void SetBaseAddress(string ab) => base.SetAddress(ab);
    private System.Threading.Tasks.Task SetBaseActiveAsync(bool ab) => base.SetActiveAsync(ab);
    private System.Threading.Tasks.Task BeginBaseActionAsync(int ab) => base.BeginActionAsync(ab);

    /// <summary>
    /// Each transport property below goes to tcpConnection while TCP is enabled and to the base
    /// class otherwise.
    /// </summary>
    public override bool GetTransportFlag() {
      return tcpEnabled ? tcpConnection.IsSecondaryActive() : base.GetTransportFlag();
    }

    public override void SetTransportFlag(bool value) {
      if (tcpEnabled)
        tcpConnection.SetActive(value);
      else
        base.SetTransportFlag(value);
    }

    public override CertificateData GetTransportInfo() {
      return tcpEnabled ? tcpConnection.GetSecondaryOptions() : base.GetTransportInfo();
    }

    public override void SetTransportInfo(CertificateData value) {
      if (tcpEnabled)
        tcpConnection.SetSecondaryOptions(value);
      else
        base.SetTransportInfo(value);
    }

    public override bool GetTransportBound() {
      return tcpEnabled ? tcpConnection.IsPrimaryEnabled() : base.GetTransportBound();
    }

    public override void SetTransportBound(bool value) {
      if (tcpEnabled)
        tcpConnection.SetPrimaryFlag(value);
      else
        base.SetTransportBound(value);
    }

    public override CertificateData GetTransportOption() {
      return tcpEnabled ? tcpConnection.GetPrimaryOptions() : base.GetTransportOption();
    }

    public override void SetTransportOption(CertificateData value) {
      if (tcpEnabled)
        tcpConnection.SetPrimaryOptions(value);
      else
        base.SetTransportOption(value);
    }

    public override CertificateData GetTransportEndpoint() {
      return tcpEnabled ? tcpConnection.GetPrimaryFallback() : base.GetTransportEndpoint();
    }

    /// <summary>
    /// Hooks are empty by default; those with bool[] parameters return a decision in element 0,
    /// which callers set before the call.
    /// </summary>
    public virtual void OnDiscoveryRequest(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string sourceHost, int sourcePort, bool[] respond) {}

    public virtual void OnNotInTimeWindow(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string sourceHost, int sourcePort, bool[] respond) {}

    public virtual void OnBadPacket(byte[] packet, string sourceHost, int sourcePort, int errorCode, string errorDescription, bool[] respond) {}

    public virtual void OnCacheEntry(byte[] engineId, int engineBoots, int engineTime, string user, string authProtocol, string authPassword, string privProtocol, string privPassword) {}

    /// <summary>
    /// accept arrives already set by the checks in ProcessMessageAsync; leaving it unchanged keeps
    /// that decision.
    /// </summary>
    public virtual void OnIncomingEngine(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string sourceHost, int sourcePort, bool isNew, bool[] accept) {}

    /// <summary>
    /// Notices passed to o, such as ignored packets and failed replies, are discarded unless a
    /// subclass overrides it.
    /// </summary>
    public override void o(int errorSeverity, string errorDescription) {}

    public virtual void OnGetBulkRequest(int requestId, int messageId, int version, string community, string user, int securityLevel, string sourceHost, int sourcePort, int nonRepeaters, int maxRepetitions, int[] errorIndex, int[] errorStatus, string errorMessage, bool[] result) {}

    public virtual void OnGetNextRequest(int requestId, int messageId, int version, string community, string user, int securityLevel, string sourceHost, int sourcePort, int[] errorIndex, int[] errorStatus, string errorMessage, bool[] result) {}

    public virtual void OnGetRequest(int requestId, int messageId, int version, string community, string user, int securityLevel, string sourceHost, int sourcePort, int[] errorIndex, int[] errorStatus, string errorMessage, bool[] result) {}

    /// <summary>
    /// Leaving the level unchanged keeps the value VerifySecurity derived.
    /// </summary>
    public virtual void OnGetUserSecurityLevel(string user, byte[] engineId, int[] securityLevel) {
    }

    /// <summary>
    /// Default credential source for VerifySecurity: only for the user set on OutgoingMessage, it
    /// supplies the authentication password and, when none was given, the protocol, or the privacy
    /// password and protocol; other users keep the values they came with.
    /// </summary>
    public virtual void OnGetUserPassword(int passwordType, string user, byte[] engineId, string[] password, int[] protocol) {
      if (!user.Equals(GetUserName()))
        return;
      switch (passwordType) {
        case 1:
          password[0] = this.GetAuthPassword();  if (protocol[0] == 0) { protocol[0] = GetAuthProtocol();} break;
        case 2:
          password[0] = this.GetPrivPassword();  protocol[0] = this.GetPrivProtocol(); break;
      }
    }

    public virtual void OnConnectionRequest(string remoteHost, int port, string[] data) {}

    public virtual void OnInformRequest(int requestId, int version, string community, string user, int securityLevel, string sourceHost, int sourcePort, int[] errorIndex, int[] errorStatus, string errorMessage, bool[] result) {}

    public virtual void OnPacketTrace(byte[] data, int direction, string host, int port) {}

    public virtual void OnReport(int requestId, int version, string community, string user, int securityLevel, string sourceHost, int sourcePort, int errorIndex, int errorStatus, string errorMessage) {}

    public virtual void OnEngineIdDiscovered(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string serverHost, int serverPort) {}

    public virtual void OnTimeSynchronized(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string serverHost, int serverPort) {}

    public virtual void OnResponse(int requestId, int version, string community, string user, int securityLevel, string sourceHost, int sourcePort, int errorIndex, int errorStatus, string errorMessage) {}

    public virtual void OnSetRequest(int requestId, int messageId, int version, string community, string user, int securityLevel, string sourceHost, int sourcePort, int[] errorIndex, int[] errorStatus, string errorMessage, bool[] result) {}

    public virtual void OnTrap(int requestId, int version, string community, string user, int securityLevel, string trapOid, long timeStamp, string agentAddress, string sourceHost, int sourcePort) {}
  }
}
