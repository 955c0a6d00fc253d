/*
 * Runs an SNMP session on top of the SslServer socket, or on a TcpTransport when TCP is enabled.
 * Outgoing requests, traps and responses are built in the SendPacket processor and sent by
 * ExecuteAction. Each incoming packet goes through HandlePacket, VerifySecurity, CheckTimeliness
 * and DispatchMessage and ends in one of the virtual On... hooks. A fixed table of 100
 * CryptoProvider slots holds the known engines and users; it is read while verifying and grown
 * when a packet is accepted. ExecuteAction and the receive path share the ffg lock, PendingAction,
 * AwaitingResponse and the pending error, so a requesting call can block until the receive path or
 * a socket error clears AwaitingResponse. ProcessSetting handles named settings and passes unknown
 * names to the TCP transport or the base class.
 */
namespace Records {
using System;

internal class SnmpSession : SslServer {

	/// <summary>
	/// Builds and encodes every outgoing message. Its securityModel also holds the current user
	/// name, passwords and protocols, which the credential getters and setters below read and
	/// write.
	/// </summary>
	protected internal SnmpMessageProcessor SendPacket;
	/// <summary>
	/// Reused for every incoming packet: HandlePacket resets and refills it each time. The incoming
	/// error getters and the SourceAddress and SourcePort settings read whatever it last held.
	/// </summary>
	protected internal SnmpMessageProcessor ReceivedPacket;
	/// <summary>
	/// Action code of the ExecuteAction call in progress, 0 when idle. A second non-zero action
	/// while one runs is refused with 307. VerifySecurity and DispatchMessage read it to tell
	/// discovery (8 and 9) apart from other traffic.
	/// </summary>
	protected internal int PendingAction;
	/// <summary>
	/// 0 allows every action and PDU, 1 allows sending requests and waiting for replies, and 2
	/// allows sending responses and traps. See CheckActionPermission and CheckPduPermission.
	/// </summary>
	protected internal int Role;
	/// <summary>
	/// Offset kept so that TimeBase plus IdGenerator.X()/10 gives the uptime; see SetSysUpTime.
	/// </summary>
	protected internal long TimeBase;
	/// <summary>
	/// When false, SetEnabledState sets the local port of a role-1 session to 0 as it is switched
	/// on.
	/// </summary>
	protected internal bool ForceLocalPort;
	protected internal bool IgnorePortMismatch;
	protected internal bool CheckMessageOrigin;
	protected internal bool AllowEmptyLocalEngineId;
	protected internal bool AllowCounterOverflow;
	protected internal bool InterruptOnSocketError;
	/// <summary>
	/// Remote port that SendTrap switches to before sending, 162 by default.
	/// </summary>
	protected internal int TrapPort;
	/// <summary>
	/// When this is 0 or above and differs from the bound local port, TransmitBytes sends the next
	/// packet through a one-off socket on this port and then sets it back to -1.
	/// </summary>
	protected internal int LocalSendPort;
	/// <summary>
	/// UnsupportedSecLevelCount, UnknownUserCount and WrongDigestCount are raised in
	/// VerifySecurity. Each is placed in the single binding that SetSingleVarBind builds just
	/// before the matching exception is thrown.
	/// </summary>
	protected internal int UnsupportedSecLevelCount;
	protected internal int ErrorIndex;
	protected internal int UnknownUserCount;
	protected internal int DecryptErrorCount;
	protected internal int WrongDigestCount;
	protected internal int ConfigFlags;
	/// <summary>
	/// Bindings of the current exchange. Callers fill them before sending, HandlePacket replaces
	/// them from the received packet when IgnoreDuplicateResponse is on, and action 0 clears them.
	/// </summary>
	private ConnectionList varBinds;

	/// <summary>
	/// True while a role-1 request with a positive timeout waits for its reply. HandlePacket,
	/// OnSessionError and the finally block of ExecuteAction clear it.
	/// </summary>
	internal bool AwaitingResponse;
	internal bool PasswordsStored;

	private bool processOffline;
	private bool getEmptyUserSecurityLevel;
	private bool checkDiscoverResponseMessageType;
	private bool checkSnmpVersion;
	private bool ignoreDiscoveryRequestType;

	/// <summary>
	/// MessageId and RequestId are compared with each reply while AwaitingResponse is set:
	/// RequestId for versions below 3, MessageId for version 3.
	/// </summary>
	public Int64 MessageId;
	public Int64 RequestId;
	/// <summary>
	/// Highest RequestId accepted under IgnoreDuplicateResponse. The start value of -1 lets the
	/// first reply with any non-negative id through.
	/// </summary>
	public Int64 LastRequestId;

	internal byte[] LocalEngineId = ComponentSettings.f;

	/// <summary>
	/// Engine learned from replies. SetRemoteHost and SetPort reset it, together with
	/// RemoteEngineTime, whenever the target changes. Actions 1-3 and 6-9 are stamped with it.
	/// </summary>
	internal byte[] RemoteEngineId;
	/// <summary>
	/// Engine time learned from the remote side; 0 means nothing has been learned yet.
	/// ExecuteAction tests for that, so CheckTimeliness and DispatchMessage lift a learned 0 to 1.
	/// </summary>
	internal Int64 RemoteEngineTime;
	/// <summary>
	/// Tolerance used by CheckTimeliness, 150 by default. A message's clock offset must lie within
	/// this distance of the expected time.
	/// </summary>
	internal int TimeWindow;
	internal bool AllowSingleStepDiscovery;

	/// <summary>
	/// ResponseEngineBoots and ResponseEngineTime start at -1 and change only through
	/// ProcessSetting; this class only stores and returns them.
	/// </summary>
	internal int ResponseEngineBoots;

	internal int ResponseEngineTime;
	/// <summary>
	/// 100 fixed slots, each holding one engine ID and at most one user. A slot whose EngineId is
	/// empty counts as free, and several users of one engine take several slots.
	/// </summary>
	internal CryptoProviderBase[] EngineEntries;
	/// <summary>
	/// Last slot evicted by NextEngineSlot when no slot is free.
	/// </summary>
	internal int EngineCursor;
	internal bool IgnoreDuplicateResponse = false;
	internal bool DecryptLogPackets = false;
	private int maxPacketSize = 65536;
	/// <summary>
	/// Bit 0 is read by IsCompatibilityFlagSet; bit 1 chooses the argument HandlePacket passes to
	/// DecodeResponse.
	/// </summary>
	private int compatibilityMode = 0;


	/// <summary>
	/// Security level of the last version-3 packet. It is -1 for an unknown user other than
	/// "initial" when the role is not 1; otherwise it is 0, 1 or 2 by the packet's flags. Read
	/// through the PacketSecurityLevel setting.
	/// </summary>
	private int packetSecurityLevel;

	/// <summary>
	/// AuthenticationKey and EncryptionKey are set only through ProcessSetting and reset by action
	/// 0. When VerifySecurity decides whether a level can be served, either key stands in for the
	/// matching password.
	/// </summary>
	public byte[] AuthenticationKey;

	public byte[] EncryptionKey;

/// <summary>
/// Started by CheckConnections, under the lock, when it is not already running.
/// </summary>
protected internal ReceiveWorker Receiver = null;
/// <summary>
/// While tcpEnabled is true, tcpTransport is non-null and takes over activity, sending, SSL and
/// certificates from the base class.
/// </summary>
private TcpTransport tcpTransport = null;private bool tcpEnabled = false;private object owner;

	/// <summary>
	/// Order matters here. Both processors must exist before ExecuteAction(0), which resets them,
	/// clears the keys and sets a timeout of 60. The 100 slots must be filled before any packet can
	/// be handled. SetPort(161) also forgets the remote engine when the port differs.
	/// </summary>
	public SnmpSession(object owner, object syncRoot):base(owner, syncRoot) {

		this.owner = owner;
		EngineEntries = new CryptoProviderBase[100];
		varBinds = new ConnectionList();

		PendingAction = 0;

		getEmptyUserSecurityLevel = false;
		processOffline = false;
		AwaitingResponse = false;

		PasswordsStored = true;

		MessageId = 0;

		RequestId = 0;

		LastRequestId = -1;

		Role = 0;

		// Each processor gets this session through SetTransport.
		SendPacket = new SnmpMessageProcessor();
		
		if (SendPacket != null) {
			SendPacket.SetTransport(this);
		}

		ReceivedPacket = new SnmpMessageProcessor();
		
		if (ReceivedPacket != null) {
			ReceivedPacket.SetTransport(this);
		}

		RemoteEngineTime = 0;

		TimeWindow = 150;

		AllowSingleStepDiscovery = false;

		this.SetSysUpTime(0);

		TrapPort = 162;

		this.LocalSendPort = -1;

		ForceLocalPort = true;

		IgnorePortMismatch = false;

		CheckMessageOrigin = true;

		AllowCounterOverflow = false;

		InterruptOnSocketError = true;

		this.EngineCursor = 0;
		
		ResponseEngineBoots = -1;
		
		ResponseEngineTime = -1;

		this.SetPacketVersion(1);
		
		ExecuteAction(0);

		SetPort(161);

		// Every slot gets a provider, because the table searches below read
		// EngineEntries[i].EngineId of each slot directly.
		for (int index=0; index<100; index++) {
			EngineEntries[index] = new CryptoProvider();
			EngineEntries[index].Session = this;
		}

		UnsupportedSecLevelCount = 0;

		this.ErrorIndex = 0;

		this.UnknownUserCount = 0;
		
		DecryptErrorCount = 0;
		
		WrongDigestCount = 0;
		
		ConfigFlags = 0;

		packetSecurityLevel = 0;

		Receiver = new ReceiveWorker(this, syncRoot);

		((ISnmpTimeoutSource) this).SetBackgroundEvents(true);

		checkDiscoverResponseMessageType = false;

		checkSnmpVersion = true;

		ignoreDiscoveryRequestType = false;

		compatibilityMode = 0;
	}

	/// <summary>
	/// Maps error-status codes 0 through 18 to their names. Any other value, negatives included,
	/// gives "&lt;unknown error&gt;".
	/// </summary>
	private string ErrorStatusName(int status) {
		switch(status) {
			case 0:
				return "noError";
			case 1:
				return "tooBig";
			case 2:
				return "noSuchName";
			case 3:
				return "badValue";
			case 4:
				return "readOnly";
			case 5:
				return "genError";
			case 6:
				return "noAccess";
			case 7:
				return "wrongType";
			case 8:
				return "wrongLength";
			case 9:
				return "wrongEncoding";
			case 10:
				return "wrongValue";
			case 11:
				return "noCreation";
			case 12:
				return "inconsistentValue";
			case 13:
				return "resourceUnavailable";
			case 14:
				return "commitFailed";
			case 15:
				return "undoFailed";
			case 16:
				return "authorizationError";
			case 17:
				return "notWritable";
			case 18:
				return "inconsistentName";
			default:
				return "<unknown error>";
		}
	}
	public bool IsCounterOverflowAllowed() {
		return AllowCounterOverflow;
	}

	public int GetConfigFlags() {
		return ConfigFlags;
	}

	public void SetConfigFlags(int flags) {
		
			ConfigFlags = flags;
		
	}

	/// <summary>
	/// Activity follows the TCP transport when TCP is enabled, otherwise the base socket.
	/// </summary>
	public override bool IsActive() {
		return IsSessionActive();
	}

	/// <summary>
	/// A role-1 session being switched on with ForceLocalPort false has its local port set to 0
	/// first. In every case the state is then passed on to SetSessionActive.
	/// </summary>
	public override void SetEnabledState(bool enabled) {
		if (enabled && !(IsActive()) && Role == 1 && !(ForceLocalPort)) {
			SetLocalPort(0);
		}
		SetSessionActive(enabled);

	}

	public ConnectionList GetVarBinds() {
		return varBinds;
	}

	/// <summary>
	/// Only a real change of host discards the learned engine ID and time, so setting the same host
	/// again keeps them.
	/// </summary>
	public override void SetRemoteHost(string host) {
		string previous = GetRemoteHost();
		base.SetRemoteHost(host);
		if (!(previous.Equals(GetRemoteHost()))) {

			RemoteEngineId = ComponentSettings.f;
			
			RemoteEngineTime = 0;
		}
	}

	/// <summary>
	/// The same port returns early and keeps the learned engine. Any other port forgets the engine
	/// before the base port changes.
	/// </summary>
	public void SetPort(int port) {
		if (port == GetRemotePort()) {
			return;
		}

		RemoteEngineId = ComponentSettings.f;
		
		RemoteEngineTime = 0;
		
		SetRemotePort(port);

	}

	/// <summary>
	/// Stores an offset so that the uptime read later equals value plus the X()/10 units that have
	/// passed. Example: SetSysUpTime(500) when X()/10 is 1000 gives TimeBase -500; when X()/10
	/// reaches 1200, GetRequireClientCert returns 700.
	/// </summary>
	public void SetSysUpTime(Int64 value) {
		TimeBase = value - IdGenerator.X()/10;
	}

	/// <summary>
	/// Current uptime, TimeBase plus IdGenerator.X()/10. SendTrap uses it for the version-1
	/// timestamp and for the uptime binding.
	/// </summary>
	public Int64 GetRequireClientCert() {
		return TimeBase + IdGenerator.X()/10;
	}

	public byte[] GetLocalEngineId() {
		return LocalEngineId;
	}

	/// <summary>
	/// LocalEngineId stamps responses, traps and replies (actions 4, 5, 10 and 11). CheckTimeliness
	/// expects it in incoming requests.
	/// </summary>
	public void SetLocalEngineId(byte[] engineId) {
		LocalEngineId = ByteArrayHelper.A(engineId);
	}

	public byte[] GetRemoteEngineId() {
		return RemoteEngineId;
	}

	public void SetRemoteEngineId(byte[] engineId) {
			RemoteEngineId = ByteArrayHelper.A(engineId);
	}

	public int GetResponseEngineBoots() {
		return ResponseEngineBoots;
	}

	public int GetResponseEngineTime() {
		return ResponseEngineTime;
	}

	/// <summary>
	/// Each known name either sets its value, when the setting is not a query, or returns it as
	/// text. Sets and write-only names fall through to return an empty string. Unmatched names go
	/// to the TCP transport when TCP is enabled, otherwise to the base class, so with TCP on the
	/// base class never sees them.
	/// </summary>
	protected internal override string ProcessSetting(SettingRequest setting) {
		if (setting.IsNamed("TimeWindow")) {
			if (!setting.IsQuery()) {
				TimeWindow = setting.GetIntValue();
			}
			else {
				return TimeWindow.ToString();
			}
		}
		else if (setting.IsNamed("TrapPort")) {
			if (!setting.IsQuery()) {
				TrapPort = setting.GetIntValue();
			}
			else {
				return TrapPort.ToString();
			}
		}
		else if (setting.IsNamed("TrapAgentAddress")) {
			if (!setting.IsQuery()) {
				SetTrapAgentAddress(setting.GetTrimmedValue());
			}
			else {
				// A null value from a getter is returned as empty text.
				return GetTrapAgentAddress() ?? "";
			}
		}
		else if (setting.IsNamed("TrapCommunity")) {
			if (!setting.IsQuery()) {
				SetTrapCommunity(setting.GetTrimmedValue());
			}
			else {
				return GetTrapCommunity() ?? "";
			}
		}
		else if (setting.IsNamed("TrapEnterprise")) {
			if (!setting.IsQuery()) {
				SetTrapEnterprise(setting.GetTrimmedValue());
			}
			else {
				return GetTrapEnterprise() ?? "";
			}
		}
		else if (setting.IsNamed("ForceLocalPort")) {
			if (!setting.IsQuery()) {
				ForceLocalPort = setting.GetBoolValue();
			}
			else {
				return ForceLocalPort.ToString();
			}
		}
		else if (setting.IsNamed("IgnorePortMismatch")) {
			if (!setting.IsQuery()) {
				IgnorePortMismatch = setting.GetBoolValue();
			}
			else {
				return IgnorePortMismatch.ToString();
			}
		}
		else if (setting.IsNamed("CheckMessageOrigin")) {
			if (!setting.IsQuery()) {
				CheckMessageOrigin = setting.GetBoolValue();
			}
			else {
				return CheckMessageOrigin.ToString();
			}
		}
		else if (setting.IsNamed("AllowCounterOverflow")) {
			if (!setting.IsQuery()) {
				AllowCounterOverflow = setting.GetBoolValue();
			}
			else {
				return AllowCounterOverflow.ToString();
			}
		}
		else if (setting.IsNamed("ContextName")) {
			if (!setting.IsQuery()) {
				this.SetContextName(ByteArrayHelper.wu(setting.GetTrimmedValue()));
			}
			else {
				return ByteArrayHelper.wE(GetContextName());
			}
		}
		else if (setting.IsNamed("ContextEngineId")) {
			if (!setting.IsQuery()) {
				SetContextEngineId(ByteArrayHelper.wu(setting.GetTrimmedValue()));
			}
			else {
				return ByteArrayHelper.wE(GetContextEngineId());
			}
		}
		else if (setting.IsNamed("IncomingContextName")) {
			if (!setting.IsQuery()) {
				ReceivedPacket.ContextName = ByteArrayHelper.wu(setting.GetTrimmedValue());
			}
			else {
				return ByteArrayHelper.wE(ReceivedPacket.ContextName);
			}
		}
		else if (setting.IsNamed("IncomingContextEngineId")) {
			if (!setting.IsQuery()) {
				ReceivedPacket.ContextEngineId = ByteArrayHelper.wu(setting.GetTrimmedValue());
			}
			else {
				return ByteArrayHelper.wE(ReceivedPacket.ContextEngineId);
			}
		}
		else if (setting.IsNamed("TrapTimeStamp64")) {
			// Read-only: the uptime carried by the last received packet. A set of this name is
			// ignored.
			if (setting.IsQuery()) {
				return GetTrapTimeStamp().ToString();
			}
		}
		else if (setting.IsNamed("SysUpTime64")) {
			if (!setting.IsQuery()) {
				this.SetSysUpTime(setting.GetLongValue());
			}
			else {
				return GetRequireClientCert().ToString();
			}
		}
		else if (setting.IsNamed("AllowEmptyLocalEngineId")) {
			if (!setting.IsQuery()) {
				AllowEmptyLocalEngineId = setting.GetBoolValue();
			}
			else {
				return AllowEmptyLocalEngineId.ToString();
			}
		}
		else if (setting.IsNamed("ProcessOffline")) {
			if (!setting.IsQuery()) {
				processOffline = setting.GetBoolValue();
			}
			else {
				return processOffline.ToString();
			}
		}
		else if (setting.IsNamed("GetEmptyUserSecurityLevel")) {
			if (!setting.IsQuery()) {
				getEmptyUserSecurityLevel = setting.GetBoolValue();
			}
			else {
				return getEmptyUserSecurityLevel.ToString();
			}
		}
		else if (setting.IsNamed("ProcessPacket")) {
			// The value has the form address,port,data. The data may hold several encoded messages
			// back to back. BerBuffer measures the length of the first element, that slice goes to
			// HandlePacket as if it came from the given address and port, and the loop repeats on
			// the rest until nothing is left. The whole loop holds ffg.
			if (!setting.IsQuery()) {
				Tokenizer tokens = new Tokenizer(setting.GetValue(), ",");

				string sourceAddress = tokens.Next();
				int sourcePort = int.Parse(tokens.Next());
				byte[] packets = ByteArrayHelper.Decode(8, ByteArrayHelper.wl(tokens.Next()));
				lock (ffg) {
					while (packets.Length!=0) {
						BerBuffer reader = new BerBuffer(packets);
						reader.MeasureElements(1);
						byte[] packet = new ByteHelper(packets, 0, reader.GetTotalLength()).ToArray();
						packets = new ByteHelper(packets, packet.Length, packets.Length - packet.Length).ToArray();
						HandlePacket(packet, sourceAddress, sourcePort);
					}
				}
			}
		}
		else if (setting.IsNamed("PacketSecurityLevel")) {
			// Read-only; returns the level VerifySecurity computed for the last version-3 packet.
			if (setting.IsQuery()) {
				return packetSecurityLevel.ToString();
			}
		}
		else if (setting.IsNamed("ResponseEngineBoots")) {
			if (!setting.IsQuery()) {
				ResponseEngineBoots = setting.GetIntValue();
			}
			else {
				return ResponseEngineBoots.ToString();
			}
		}
		else if (setting.IsNamed("ResponseEngineTime")) {
			if (!setting.IsQuery()) {
				ResponseEngineTime = setting.GetIntValue();
			}
			else {
				return ResponseEngineTime.ToString();
			}
		}
		else if (setting.IsNamed("AuthenticationKey")) {
			// AuthenticationKey and EncryptionKey have no query branch, so a query returns an
			// empty string.
			if (!setting.IsQuery()) {
				AuthenticationKey = ByteArrayHelper.Decode(8, ByteArrayHelper.wl(setting.GetTrimmedValue()));
			}
		}
		else if (setting.IsNamed("EncryptionKey")) {
			if (!setting.IsQuery()) {
				EncryptionKey = ByteArrayHelper.Decode(8, ByteArrayHelper.wl(setting.GetTrimmedValue()));
			}
		}
		else if (setting.IsNamed("StorePasswords")) {
			// Turning storage off also overwrites the passwords stored in the table; see
			// SetStorePasswords.
			if (setting.IsQuery()) {
				return ArePasswordsStored().ToString();
			}
			else {
				this.SetStorePasswords(setting.GetBoolValue());
			}
		}
		else if (setting.IsNamed("CheckDiscoverResponseMessageType")) {
			if (!setting.IsQuery()) {
				checkDiscoverResponseMessageType = setting.GetBoolValue();
			}
			else {
				return checkDiscoverResponseMessageType.ToString();
			}
		}
		else if (setting.IsNamed("CheckSNMPVersion")) {
			if (!setting.IsQuery()) {
				checkSnmpVersion = setting.GetBoolValue();
			}
			else {
				return checkSnmpVersion.ToString();
			}
		}
		else if (setting.IsNamed("IgnoreDiscoveryRequestType")) {
			if (!setting.IsQuery()) {
				ignoreDiscoveryRequestType = setting.GetBoolValue();
			}
			else {
				return ignoreDiscoveryRequestType.ToString();
			}
		}
		else if (setting.IsNamed("SourceAddress") && setting.IsQuery()) {
			return ReceivedPacket.Label;
		}
		else if (setting.IsNamed("SourcePort") && setting.IsQuery()) {
			return ReceivedPacket.Tag.ToString();
		}
		else if (setting.IsNamed("MsgMaxSize")) {
			if (!setting.IsQuery()) {
				SetMsgMaxSize(setting.GetIntValue());
			}
			else {
				return GetMsgMaxSize().ToString();
			}
		}
		else if (setting.IsNamed("ShowCacheForUser") && !setting.IsQuery()) {
			// Reports, through OnEngineUserNotify, every slot whose user name equals the value.
			ReportEngineUsers(setting.GetTrimmedValue());
		}
		else if (setting.IsNamed("LocalSendPort")) {
			if (!setting.IsQuery()) {
				this.LocalSendPort = setting.GetIntValue();
			}
			else {
				return this.LocalSendPort.ToString();
			}
		}
		else if (setting.IsNamed("CompatibilityMode")) {
			if (setting.IsQuery()) {
				return compatibilityMode.ToString();
			}
			else {
				compatibilityMode = setting.GetIntValue();
			}
		}
		else if (setting.IsNamed("EnableTCP")) {
			// Changing this throws 307 while the session is active; see SetTcpEnabled.
			if (setting.IsQuery()) {
				return IsTcpEnabled().ToString();
			}
			else {
				this.SetTcpEnabled(setting.GetBoolValue());
			}
		}
		else if (setting.IsNamed("AllowSingleStepDiscovery")) {
			if (setting.IsQuery()) {
				return AllowSingleStepDiscovery.ToString();
			}
			else {
				AllowSingleStepDiscovery = setting.GetBoolValue();
			}
		}
		else if (setting.IsNamed("DataToSend") && !setting.IsQuery()) {
			// Sends the bytes from the text through TransmitBytes with no SNMP encoding.
			TransmitBytes(ByteArrayHelper.FromHex(setting.GetTrimmedValue()));
		}
		else if (setting.IsNamed("IgnoreDuplicateResponse")) {
			if (setting.IsQuery()) return IgnoreDuplicateResponse.ToString();
			else IgnoreDuplicateResponse = setting.GetBoolValue();
		}
		else if (setting.IsNamed("DecryptLogPackets")) {
			if (setting.IsQuery()) return DecryptLogPackets.ToString();
			else DecryptLogPackets = setting.GetBoolValue();
		}
		else if (setting.IsNamed("DerivedKeyCacheSize")) {
			// The derived key cache is static on CryptoProviderBase, so its size is shared by
			// every session.
			if (setting.IsQuery()) return CryptoProviderBase.KeyCache.GetSize().ToString();
			else CryptoProviderBase.KeyCache.SetSize(setting.GetIntValue());
		}
		else if (setting.IsNamed("DerivedKeyCacheStatus") && setting.IsQuery()) {
			return CryptoProviderBase.KeyCache.GetStatus();
		}
		else if (setting.IsNamed("InterruptOnSocketError")) {
			if (!setting.IsQuery()) {
				InterruptOnSocketError = setting.GetBoolValue();
			}
			else {
				return InterruptOnSocketError.ToString();
			}
		}
		else {
			return tcpEnabled ? tcpTransport.ProcessSetting(setting) : base.ProcessSetting(setting);
		}

		return "";
	}

	/// <summary>
	/// Cancel and Reset both run action 0, which the busy check in ExecuteAction never refuses.
	/// </summary>
	public override void Cancel() {
		ExecuteAction(0);
	}

	/// <summary>
	/// The public send methods only pick the action code: 1 get, 2 get-next, 3 set, 7 get-bulk.
	/// </summary>
	public void SendGetNextRequest() {
		ExecuteAction(2);
	}

	public void SendGetRequest() {
		ExecuteAction(1);
	}

	public void SendGetBulkRequest() {
		ExecuteAction(7);
	}

	public void SendSetRequest() {
		ExecuteAction(3);
	}

	/// <summary>
	/// Runs as one unit under ffg. It checks the protocol numbers (auth 0-4, priv 0-5) and that a
	/// local engine ID exists unless AllowEmptyLocalEngineId is set. It then loads version 3 and
	/// the credentials into SendPacket and updates the table before sending.
	/// </summary>
	public void SendSecureTrap(string host, string trapOid, string user, int authProtocol, string authPassword, int privProtocol, string privPassword) {
		lock (ffg) {
			if (authProtocol<0||authProtocol>4) {
				throw new EngineException(331, "Unknown authentication protocol.");
			}

			if (privProtocol<0||privProtocol>5) {
				throw new EngineException(332, "Unknown encryption algorithm.");
			}

			if (LocalEngineId.Length == 0 && !(AllowEmptyLocalEngineId)) {
				throw new EngineException(324, "LocalEngineId must be set before sending a secure trap.");
			}

			SetSnmpVersionCode(3);
			SetSecurityName(user);
			SetAuthProtocol(authProtocol);
			SetAuthPassword(authPassword);
			SetPrivProtocol(privProtocol);
			SetPrivPassword(privPassword);
			
			// An existing entry for this user on the local engine gets the new credentials. A new
			// engine and user are added only when LocalEngineId is non-empty and no slot holds it
			// yet; otherwise the trap uses the SendPacket credentials alone.
			int index = FindUserIndex(LocalEngineId, ByteArrayHelper.wu(user));
			if (index > - 1) {
				EngineEntries[index].SetCredentials(LocalEngineId, authProtocol, ByteArrayHelper.wu(authPassword), privProtocol, ByteArrayHelper.wu(privPassword));
			}
			else {
				if (LocalEngineId.Length != 0 && FindEngineIndex(LocalEngineId) < 0) {
					AddEngine(LocalEngineId,  -1,  -1);
					
					this.AddUser(user, LocalEngineId, authProtocol, authPassword, privProtocol, privPassword);
				}
			}

			// After a successful send the name and passwords are cleared; the protocols and the
			// version stay as set.
			SendTrap(host, trapOid);
			SetSecurityName("");
			SetAuthPassword("");
			SetPrivPassword("");
		}
	}

	public string GetOidValue(string oid) {
		return FindOidValue(oid, false);
	}

	/// <summary>
	/// Searches the current bindings in order, and the first whose OID equals the text wins. A
	/// missing OID gives an empty string when allowMissing is set, otherwise error 322.
	/// </summary>
	public string FindOidValue(string oid, bool allowMissing) {
		for (int index=0; index<GetVarBinds().Count; index++) {
			string current = ((VarBind) GetVarBinds()[index]).GetOid();
			if (oid.Equals(current)) {
				return ByteArrayHelper.wE(((VarBind) GetVarBinds()[index]).GetValue());
			}
		}

		if (allowMissing) {
			return "";
		}

		throw new EngineException(322, "OID does not exist.");
	}

	/// <summary>
	/// Points the session at host and port, which forgets the learned engine if either changed.
	/// Then sets the version through SetPacketVersion and the community, and sends action 4
	/// carrying the given error status and index.
	/// </summary>
	public void SendResponse(string host, int port, int version, string community, int errorStatus, int errorIndex) {
		SetRemoteHost(host);
		SetPort(port);
		this.SetPacketVersion(version);
		SetTrapCommunity(community);
		SendPacket.ErrorStatus = errorStatus;
		SendPacket.ErrorIndex = errorIndex;
		ExecuteAction(4);
	}

	/// <summary>
	/// The finally block clears the credentials and sets both protocols to 0 even when sending
	/// fails, so later sends do not reuse this user's passwords.
	/// </summary>
	public void SendSecureResponse(string host, int port, int version, int messageId, int errorStatus, int errorIndex, string user, int authProtocol, string authPassword, int privProtocol, string privPassword) {
		lock (ffg) {
			SetSnmpVersionCode(3);
			SetSecurityName(user);
			SetAuthPassword(authPassword);
			SetAuthProtocol(authProtocol);
			SetPrivPassword(privPassword);
			SetPrivProtocol(privProtocol);
			SendPacket.MessageId = messageId;
			try {
				SendResponse(host, port, version, "", errorStatus, errorIndex);
			} finally {
				SetSecurityName("");
				SetAuthPassword("");
				SetAuthProtocol(0);
				SetPrivPassword("");
				SetPrivProtocol(0);
			}
		}
	}

	public void Reset() {
		Cancel();
	}

	/// <summary>
	/// Returns the first non-empty slot whose engine ID equals the argument, or -1. That slot may
	/// belong to any user of the engine.
	/// </summary>
	internal int FindEngineIndex(byte[] engineId) {
		int index = 0;
		while (index<100) {
			if (EngineEntries[index].EngineId.Length == 0) {
				// empty slot
			}else if (ByteArrayHelper.AreEqual(EngineEntries[index].EngineId, engineId)) {
				return index;
			}

			index++;
		}

		return  - 1;
	}

	/// <summary>
	/// Both engine ID and user name must match. Empty slots are skipped, so an empty engine ID is
	/// never found.
	/// </summary>
	internal int FindUserIndex(byte[] engineId, byte[] user) {
		int index = 0;
		while (index<100) {
			if (EngineEntries[index].EngineId.Length == 0) {
				// empty slot
			}else if (ByteArrayHelper.AreEqual(EngineEntries[index].EngineId, engineId)) {
				if (ByteArrayHelper.AreEqual(EngineEntries[index].UserName, user)) {
					return index;
				}
			}

			index++;
		}

		return  - 1;
	}

	/// <summary>
	/// Free slots are used first. With all 100 full, the cursor is moved forward before eviction
	/// and that slot is cleared, so from cursor 0 the evictions go 1, 2, ... 99, 0.
	/// </summary>
	internal int NextEngineSlot() {
		for (int index=0; index<100; index++) {
			if (EngineEntries[index].EngineId.Length == 0) {
				return index;
			}
		}

		this.EngineCursor=(this.EngineCursor+1)%100;
		EngineEntries[this.EngineCursor].Clear();
		return this.EngineCursor;
	}

	/// <summary>
	/// Every slot is compared, empty ones included, and any match throws 324. Otherwise the engine
	/// goes into the next slot, with no user.
	/// </summary>
	public void AddEngine(byte[] engineId, int engineBoots, int engineTime) {
		for (int index = 0; index < 100; index++)
		{
			if (ByteArrayHelper.AreEqual(EngineEntries[index].EngineId, engineId)) {
				throw new EngineException(324, "Engine already exists.");
			}
		}

		int slot = NextEngineSlot();
		EngineEntries[slot].SetEngine(engineId, engineBoots, engineTime);
	}


	/// <summary>
	/// Protocol ranges are the same as in SendSecureTrap. A duplicate user gives 326 and an unknown
	/// engine gives 324.
	/// </summary>
	public void AddUser(string user, byte[] engineId, int authProtocol, string authPassword, int privProtocol, string privPassword) {
		if (authProtocol<0||authProtocol>4) {
			throw new EngineException(331, "Unknown authentication protocol.");
		}

		if (privProtocol<0||privProtocol>5) {
			throw new EngineException(332, "Unknown encryption algorithm.");
		}

		if (!(-1 == FindUserIndex(engineId, ByteArrayHelper.wu(user)))) {
			throw new EngineException(326, "User already exists.");
		}



		int engineIndex = FindEngineIndex(engineId);
		if (engineIndex == -1) {
			throw new EngineException(324, "Engine does not exist.");
		}
		// The slot FindEngineIndex returned takes the user if it has none. Otherwise a new slot is
		// claimed and the engine's clock offset is copied into it, so time checks for this user
		// use the same clock.
		if (EngineEntries[engineIndex].UserName.Length == 0) {
			EngineEntries[engineIndex].UserName = ByteArrayHelper.A(ByteArrayHelper.wu(user));
			EngineEntries[engineIndex].SetCredentials(engineId, authProtocol, ByteArrayHelper.wu(authPassword), privProtocol, ByteArrayHelper.wu(privPassword));
		}else {
			
			long engineTime = EngineEntries[engineIndex].EngineClockOffset;
			int slot = NextEngineSlot();
			EngineEntries[slot].EngineClockOffset = engineTime;

			EngineEntries[slot].UserName = ByteArrayHelper.A(ByteArrayHelper.wu(user));
			EngineEntries[slot].SetCredentials(engineId, authProtocol, ByteArrayHelper.wu(authPassword), privProtocol, ByteArrayHelper.wu(privPassword));
		}
	}

	/// <summary>
	/// Clears every slot holding that engine, whatever user it has.
	/// </summary>
	public void ResetEngineUsers(byte[] engineId) {
		for (int index=0; index<100; index++) {
			if (ByteArrayHelper.AreEqual(EngineEntries[index].EngineId, engineId)) {
				EngineEntries[index].Clear();
			}
		}
	}

	public void ResetUserState(string user, byte[] engineId) {
		for (int index=0; index<100; index++) {
			if (ByteArrayHelper.AreEqual(EngineEntries[index].EngineId, engineId) && ByteArrayHelper.AreEqual(EngineEntries[index].UserName, ByteArrayHelper.wu(user))) {
				EngineEntries[index].Clear();
			}
		}
	}

	public void NotifyAllUsers() {
		ReportEngineUsers(null);
	}

	public void ResetAllEntries() {
		for (int index=0; index<100; index++) {
			EngineEntries[index].Clear();
		}
	}

	/// <summary>
	/// Rebuilds the hashes in every slot, empty ones included, and returns 0 in every case.
	/// </summary>
	public int RefreshAllEntries() {
		for (int index=0; index<100; index++) {
			EngineEntries[index].MakePasswordHashes(true);
		}

		return 0;
	}

	public void SetTrapCommunity(string community) {
		SendPacket.Community = ByteArrayHelper.wu(community);
	}

	public string GetTrapCommunity() {
		return ByteArrayHelper.wE(SendPacket.Community);
	}

	/// <summary>
	/// The buffer only grows: a smaller size changes the message limit but leaves the buffer as it
	/// is.
	/// </summary>
	public void SetMsgMaxSize(int size) {
		SendPacket.MaxMessageSize = size;
		if (size > base.GetBufferSize())
			this.SetBufferSize(size);
	}

	public int GetMsgMaxSize() {
		return SendPacket.MaxMessageSize;
	}

	public string GetSecurityName() {
		return ByteArrayHelper.wE(SendPacket.securityModel.UserName);
	}

	public void SetSecurityName(string user) {
		SendPacket.securityModel.UserName = ByteArrayHelper.wu(user);
	}

	public string GetAuthPassword() {
		return ByteArrayHelper.wE(SendPacket.securityModel.AuthPassword);
	}

	public virtual void SetAuthPassword(string password) {
		SendPacket.securityModel.AuthPassword = ByteArrayHelper.wu(password);
	}

	public string GetPrivPassword() {
		return ByteArrayHelper.wE(SendPacket.securityModel.PrivPassword);
	}

	public virtual void SetPrivPassword(string password) {
		SendPacket.securityModel.PrivPassword = ByteArrayHelper.wu(password);
	}

	/// <summary>
	/// A configured protocol of 0 is reported as 1.
	/// </summary>
	public int GetAuthProtocol() {
		if (SendPacket.securityModel.ConfiguredAuthProtocol == 0) {
			return 1;
		}

		return SendPacket.securityModel.ConfiguredAuthProtocol;
	}

	public virtual void SetAuthProtocol(int protocol) {
		SendPacket.securityModel.ConfiguredAuthProtocol = protocol;
	}

	public int GetPrivProtocol() {
		return SendPacket.securityModel.PrivProtocol;
	}

	public virtual void SetPrivProtocol(int protocol) {
		SendPacket.securityModel.PrivProtocol = protocol;
	}

	internal byte[] GetContextName() {
		return SendPacket.ContextName;
	}

	internal void SetContextName(byte[] name) {
		SendPacket.ContextName = name;
	}

	internal byte[] GetContextEngineId() {
		return SendPacket.ContextEngineId;
	}

	internal void SetContextEngineId(byte[] engineId) {
		SendPacket.ContextEngineId = engineId;
	}

	/// <summary>
	/// Maps user-facing versions to wire values: 1 to 0, 2 to 1, 3 to 3. Anything else becomes 0,
	/// so an unknown version is sent as version 1. GetSnmpVersion and MapVersion reverse this and
	/// give 0 for an unknown wire value.
	/// </summary>
	public void SetSnmpVersionCode(int version) {
		switch(version) {
			case 1:
				SendPacket.MessageVersion = 0;
				break;
			case 2:
				SendPacket.MessageVersion = 1;
				break;
			case 3:
				SendPacket.MessageVersion = 3;
				break;
			default:
				SendPacket.MessageVersion = 0;
				break;
		}
	}

	public int GetSnmpVersion() {
		switch(SendPacket.MessageVersion) {
			case 0:
				return 1;
			case 1:
				return 2;
			case 3:
				return 3;
			default:
				return 0;
		}
	}

	public int GetIncomingErrorIndex() {
		return ReceivedPacket.ErrorIndex;
	}

	public int GetIncomingErrorStatus() {
		return ReceivedPacket.ErrorStatus;
	}

	public string GetIncomingErrorName() {
		return ErrorStatusName(ReceivedPacket.ErrorStatus);
	}

	/// <summary>
	/// SetPacketVersion and GetPacketMaxSize both go through SendPacket's request-ID accessors.
	/// </summary>
	public void SetPacketVersion(int version) {
		SendPacket.SetRequestId(version);
	}

	public int GetPacketMaxSize() {
		return SendPacket.GetRequestId();
	}

	public void SetTrapAgentAddress(string address) {
		string trimmed = ByteArrayHelper.Trim(address);
		if (trimmed.Length == 0) {
			SendPacket.TrapAgentAddress = trimmed;
		}
		else {
			try {
				System.Net.IPAddress parsed = System.Net.IPAddress.Parse(trimmed);
				if (parsed.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) {
					SendPacket.TrapAgentAddress = parsed.ToString();
					return;
				}
			}
			catch (System.Exception) {
			}

			throw new EngineException(303, "Value must be an IPv4 address.");
		}
	}

	public string GetTrapAgentAddress() {
		return SendPacket.TrapAgentAddress;
	}

	public bool IsCompatibilityFlagSet() {
		return(compatibilityMode&1) == 1;
	}

	internal void SetTrapEnterprise(string enterprise) {
		SendPacket.TrapEnterprise = enterprise;
	}

	internal string GetTrapEnterprise() {
		return SendPacket.TrapEnterprise;
	}

	internal void SetTimeStamp(Int64 timeStamp) {
		SendPacket.TrapTimestamp = timeStamp;
	}

	internal Int64 GetTrapTimeStamp() {
		return ReceivedPacket.GetSysUpTime();
	}

	internal int GetMaxPacketSize() {
		return maxPacketSize;
	}

    internal bool ArePasswordsStored()
    {
        return PasswordsStored;
    }

    /// <summary>
    /// Nothing happens when the value does not change. Turning storage off replaces each non-empty
    /// stored password in the table with a new one-byte array. The entries then still have a
    /// non-empty password but no longer hold the original bytes.
    /// </summary>
    internal void SetStorePasswords(bool store)
    {
        if (PasswordsStored == store)
            return;

        PasswordsStored = store;

        if (!PasswordsStored)
        {
            for (int index = 0; index < 100; index++)
            {
                if (EngineEntries[index].AuthPassword.Length != 0)
                    EngineEntries[index].AuthPassword = new byte[1];
                if (EngineEntries[index].PrivPassword.Length != 0)
                    EngineEntries[index].PrivPassword = new byte[1];
            }
        }
    }

    /// <summary>
    /// Replaces all bindings with one that holds the value under the given OID. VerifySecurity
    /// calls it just before throwing, so the binding carries the counter that was raised.
    /// </summary>
    internal void SetSingleVarBind(string oid, int value)
    {
        GetVarBinds().Clear();
        VarBind binding = new VarBind();
        binding.SetObjectType(65);
        binding.SetOid(oid);
        binding.SetValue(ByteArrayHelper.wl(value.ToString()));
        GetVarBinds().Add(binding);
    }

	/// <summary>
	/// Forces version 3. Sends action 9 when an authentication password is set, otherwise action 8.
	/// For action 9, ExecuteAction runs discovery first when no remote engine is known.
	/// </summary>
	public void SendSecureRequest() {
		SetSnmpVersionCode(3);
		ExecuteAction(((SendPacket.securityModel.AuthPassword.Length != 0)) ? 9 :8);
	}

	/// <summary>
	/// Sets NonRepeaters and MaxRepetitions on SendPacket and sends action 6.
	/// </summary>
	public void SendInformRequest(int nonRepeaters, int maxRepetitions) {
		SendPacket.NonRepeaters = nonRepeaters;
		SendPacket.MaxRepetitions = maxRepetitions;
		ExecuteAction(6);
	}

	public void SendTrap(string host, string trapOid) {
		// clearAfter records whether the caller supplied no bindings, so that only the bindings
		// this method adds are removed after sending.
		bool clearAfter = GetVarBinds().Count == 0;

		if (trapOid.Length == 0) {
			throw new EngineException(322, "Invalid Trap OID.");
		}

		// These names, in any letter case, map to the standard generic trap OIDs.
		if (ByteArrayHelper.EqualsIgnoreCase(trapOid, "coldstart")) {
			trapOid = "1.3.6.1.6.3.1.1.5.1";
		}else if (ByteArrayHelper.EqualsIgnoreCase(trapOid, "warmstart")) {
			trapOid = "1.3.6.1.6.3.1.1.5.2";
		}else if (ByteArrayHelper.EqualsIgnoreCase(trapOid, "linkdown")) {
			trapOid = "1.3.6.1.6.3.1.1.5.3";
		}else if (ByteArrayHelper.EqualsIgnoreCase(trapOid, "linkup")) {
			trapOid = "1.3.6.1.6.3.1.1.5.4";
		}else if (ByteArrayHelper.EqualsIgnoreCase(trapOid, "authenticationfailure")) {
			trapOid = "1.3.6.1.6.3.1.1.5.5";
		}else if (ByteArrayHelper.EqualsIgnoreCase(trapOid, "egpneighborloss")) {
			trapOid = "1.3.6.1.6.3.1.1.5.6";
		}else if (ByteArrayHelper.EqualsIgnoreCase(trapOid, "enterprisespecific")) {
			trapOid = "1.3.6.1.6.3.1.1.5.7";
		}

		// Version-1 traps carry generic and specific numbers instead of an OID. Under the standard
		// prefix, the arc after it minus one is the generic type: "1.3.6.1.6.3.1.1.5.3" starts at
		// 18, yields "3", and gives generic 2 with specific 0. Other OIDs are read as
		// generic.specific: "6.42" gives 6 and 42, "4" gives 4 and 0, and non-numeric text makes
		// int.Parse throw.
		if (GetSnmpVersion() == 1) {
			if (trapOid.StartsWith("1.3.6.1.6.3.1.1.5",System.StringComparison.Ordinal )) {
				SetTrapEnterprise("1.3.6.1.6.3.1.1.5");
				int start = "1.3.6.1.6.3.1.1.5".Length + 1;
				int end = trapOid.IndexOf('.',start );
				string generic = (end == -1) ? ByteArrayHelper.SubstringFrom(trapOid, start) : ByteArrayHelper.SubstringBetween(trapOid, start, end);
				SendPacket.TrapGenericType = int.Parse(generic)-1;
				SendPacket.TrapSpecificType = 0;
			}else {
				int dot = trapOid.IndexOf(".",System.StringComparison.Ordinal);
				SendPacket.TrapGenericType = int.Parse((dot >= 0) ? ByteArrayHelper.SubstringBetween(trapOid, 0, dot) : trapOid);
				SendPacket.TrapSpecificType = (dot >= 0) ? int.Parse(ByteArrayHelper.SubstringFrom(trapOid, (dot+1))) : 0;
			}

			this.SetTimeStamp(GetRequireClientCert());
		}else {
			// Version 2 and 3 traps with no caller bindings get the uptime binding and then the
			// trap-OID binding.
			if (GetVarBinds().Count == 0) {
				VarBind upTime = new VarBind();
				upTime.SetObjectType(67);
				upTime.SetOid("1.3.6.1.2.1.1.3.0");
				upTime.SetValue(ByteArrayHelper.wu(GetRequireClientCert().ToString()));
				GetVarBinds().Add(upTime);

				VarBind trap = new VarBind();
				trap.SetObjectType(6);
				trap.SetOid("1.3.6.1.6.3.1.1.4.1.0");
				trap.SetValue(ByteArrayHelper.wu(trapOid));
				GetVarBinds().Add(trap);
			}
		}
		
		// The base setter is used so sending a trap does not reset the stored remote engine the
		// way SetRemoteHost does.
		base.SetRemoteHost(host);

		// The remote port is switched to TrapPort and stays that way after the send.
		SetRemotePort(TrapPort);

		ExecuteAction(5);

		if (clearAfter) {
			GetVarBinds().Clear();
		}
	}

	/// <summary>
	/// Runs one action under ffg. It refuses if busy, runs discovery before an authenticated
	/// request, checks the role, marks the action pending, activates, encodes with the right engine
	/// ID, traces and sends. For role 1 with a positive timeout it then waits until
	/// AwaitingResponse is cleared. The finally block resets the pending state and deadline, then
	/// calls ThrowPendingError for any error the receive path stored.
	/// </summary>
	internal void ExecuteAction(int action) {
		lock (ffg) {
			// The nested action 8 from the discovery branch below also passes this check, because
			// PendingAction is still 0 at that point.
			if (PendingAction != 0 && action != 0) {
				throw new EngineException(307, "Busy performing current action.");
			}

			// An authenticated request (9) to an unknown engine needs a positive timeout, because
			// discovery must wait for a reply. RemoteEngineTime is zeroed and action 8 runs
			// recursively; the monitor on ffg is re-entrant. If discovery left a non-zero time the
			// method returns here; otherwise action 9 continues with the engine ID that discovery
			// stored.
			if (action == 9 && SendPacket.securityModel.AuthPassword.Length != 0 && RemoteEngineId.Length == 0) {
				if (((ISnmpTimeoutSource) this).GetTimeout() == 0) {
					throw new EngineException(312, "Timeout must be positive for the requested operation.");
				}else {
					RemoteEngineTime = 0;
					ExecuteAction(8);
					if (RemoteEngineTime != 0) {
						return;
					}

				}
			}

			// The role check comes before PendingAction is set and outside the try, so a refused
			// action leaves the session idle.
			this.CheckActionPermission(action);
			try {
				PendingAction = action;

				if (action != 0) {
					if (!(IsActive())) {
						
						this.SetEnabledState(true);
					}
				}

				byte[] packet = ComponentSettings.f;

				switch(action) {
					// This branch returns from inside the try, so the finally block still clears
					// the pending state.
					case 0:
						if (IsActive()) {
							this.SetEnabledState(false);
						}

						GetVarBinds().Clear();
						AwaitingResponse = false;

						SendPacket.Reset(true);
						ReceivedPacket.Reset(true);

						AuthenticationKey = ComponentSettings.f;
						EncryptionKey = ComponentSettings.f;


						SetTimeout(60);

						return;
					case 1:
					case 2:
					case 3:
					case 6:
					case 7:
					case 8:
					case 9:
						// Requests are stamped with the remote engine ID. Responses, traps and
						// replies 10 and 11 are stamped with the local one.
						SendPacket.securityModel.SetEngineId(RemoteEngineId);
						packet = SendPacket.EncodeMessage(action);
						break;
					case 4:
					case 5:
					case 10:
					case 11:
						SendPacket.securityModel.SetEngineId(LocalEngineId);
						packet = SendPacket.EncodeMessage(action);
						break;
					default:
						PendingAction = 0;
						throw new EngineException(702, "Invalid Action code");
				}

				// With DecryptLogPackets on, the trace gets SendPacket.FormatMessage() instead of
				// the encoded bytes.
				byte[] traced = (DecryptLogPackets) ? SendPacket.FormatMessage() : packet;
				OnPacketTrace(traced, 2, GetRemoteHost(), GetRemotePort());
				// The flag is set before sending. A reply handled while TransmitBytes is still
				// running then already finds AwaitingResponse true and clears it.
				if (((ISnmpTimeoutSource) this).GetTimeout() > 0 && Role == 1) {
					AwaitingResponse = true;
					StartDeadline();
				}

				// With ProcessOffline the packet is encoded and traced but not sent. A role-1 wait
				// then lasts until something else clears AwaitingResponse.
				if (!(processOffline)) {
					TransmitBytes(packet);
				}

				if (((ISnmpTimeoutSource) this).GetTimeout() > 0 && Role == 1) {
					while (AwaitingResponse) {
						this.WaitStep();
					}
				}
			}finally {
				if (((ISnmpTimeoutSource) this).GetTimeout() > 0 && Role == 1) {
					AwaitingResponse = false;
				}

				PendingAction = 0;

				ClearDeadline();
			((ComponentSettings) this).ThrowPendingError();
			}
		}
	}

	/// <summary>
	/// Role 0 allows everything, and action 0 is allowed in every role. Role 1 may run 1, 2, 3 and
	/// 6 to 11; role 2 only 4, 5, 10 and 11. Anything else throws 319.
	/// </summary>
	private void CheckActionPermission(int action) {
		if (Role == 0)
			return;

		if (action == 0)
			return;

		if (Role == 1 && (action == 1 || action == 2 || action == 3 || (action >= 6 && action <= 11))) {
			return;
		}

		if (Role == 2 && (action == 4 || action == 5 || action == 10 || action == 11)) {
			return;
		}

		throw new EngineException(319, "Operation not permitted in current role.");
	}

	/// <summary>
	/// The same rule for received PDU types, named by the hooks DispatchMessage calls for them.
	/// Role 1 accepts 160 get, 162 response, 164 and 167 traps, 166 inform and 168 report. Role 2
	/// accepts 160 get, 161 get-next, 163 set, 165 get-bulk and 168 report.
	/// </summary>
	internal void CheckPduPermission(int pduType) {
		if (Role == 0)
			return;

		if (Role == 1 && (pduType == 160 || pduType == 162 || pduType == 164 || pduType == 166 || pduType == 167 || pduType == 168)) {
			return;
		}

		if (Role == 2 && (pduType == 160 || pduType == 161 || pduType == 163 || pduType == 165 || pduType == 168)) {
			return;
		}

		throw new EngineException(319, "Operation not permitted in current role.");
	}

	/// <summary>
	/// A null user reports every non-empty slot; otherwise only slots whose user name text equals
	/// user. Engine time is the slot's clock offset plus ByteArrayHelper.GetLocalEngineClock().
	/// </summary>
	private void ReportEngineUsers(string user) {
		int index = 0;
		while (index < 100)
		{
			if (EngineEntries[index].EngineId.Length != 0) {
				if (user == null || user.Equals(ByteArrayHelper.wE(EngineEntries[index].UserName))) {

					Int64 time = (EngineEntries[index].EngineClockOffset+ByteArrayHelper.GetLocalEngineClock());
					// Boots are the high 32 bits, as the message header takes them, and the time the low
					// bits. Example: 2^32 + 5 gives high 1 and low 5.
					int high = (int) (time >> 32);
					int low = (int) (time & 2147483647);

					OnEngineUserNotify(EngineEntries[index].EngineId, high, low, ByteArrayHelper.wE(EngineEntries[index].UserName), CryptoProviderBase.AuthProtocolName(EngineEntries[index].ConfiguredAuthProtocol), ByteArrayHelper.wE(EngineEntries[index].AuthPassword), CryptoProviderBase.PrivProtocolName(EngineEntries[index].PrivProtocol), ByteArrayHelper.wE(EngineEntries[index].PrivPassword));
				}
			}

			index += 1;
		}
	}

	/// <summary>
	/// Returns true when a version-3 message must be handled as a failure: ResultCode 4 for a wrong
	/// or missing engine ID, 2 for a clock outside TimeWindow. Returns false for other versions and
	/// for good messages.
	/// </summary>
	private bool CheckTimeliness(SnmpMessageProcessor message) {
		if (message.MessageVersion != 3) {
			return false;
		}

		Int64 localTime = 0;
		byte[] expectedEngineId=null;
		// Responses, traps and reports must come from RemoteEngineId and are timed against
		// RemoteEngineTime. Get, get-next, set, get-bulk and inform must name LocalEngineId and
		// are timed against 0. Any other PDU type leaves expectedEngineId null and fails with 4.
		switch(message.PduType) {
			case 162:
			case 164:
			case 167:
			case 168:
				expectedEngineId = ByteArrayHelper.A(RemoteEngineId);
				localTime = RemoteEngineTime;
				break;
			case 160:
			case 161:
			case 163:
			case 165:
			case 166:
				expectedEngineId = ByteArrayHelper.A(LocalEngineId);
				localTime = 0;
				break;
		}

		if (!(message.securityModel.EngineId.Length != 0 && expectedEngineId != null && expectedEngineId.Length != 0)||!ByteArrayHelper.AreEqual(message.securityModel.EngineId, expectedEngineId)) {
			message.ResultCode = 4;
			return true;
		}

		// Only authenticated messages are time-checked. The offset must be non-zero and within
		// TimeWindow on either side of localTime: with a window of 150 and localTime 1000, offsets
		// 850 to 1150 pass, while 849, 1151 and 0 fail.
		if ((message.MessageFlags & 1) != 0) {
			if (!(message.securityModel.EngineClockOffset != 0 && message.securityModel.EngineClockOffset + TimeWindow >= localTime) || (localTime + TimeWindow) < message.securityModel.EngineClockOffset) {
				message.ResultCode = 2;
				return true;
			}

			if (ByteArrayHelper.AreEqual(message.securityModel.EngineId, expectedEngineId)) {
				RemoteEngineTime = message.securityModel.EngineClockOffset;
				if (RemoteEngineTime == 0)
					RemoteEngineTime += 1;
			}
		}

		return false;
	}

	/// <summary>
	/// Sets DecryptionState to the level the packet is handled at: -1 unknown user, 0 none, 1
	/// authenticated, 2 encrypted. It fills the message's securityModel from the matching slot and
	/// lets OnSecurityLevelCheck and OnUserCredentialLookup adjust the level and credentials. Then
	/// it checks the signature. Each failure throws; HandlePacket catches it and sends the packet
	/// to DispatchMessage as a pending error.
	/// </summary>
	private void VerifySecurity(SnmpMessageProcessor message, byte[] data, string address, int port) {
		message.DecryptionState = 0;

		if (message.MessageVersion < 3) {
			return;
		}

		// Flag bit 1 claims a signature and bit 2 claims encryption. A claim without its
		// parameters, or encryption without authentication, throws at once.
		bool authenticated = ((message.MessageFlags & 1) == 0) ? false : true;
		bool encrypted = ((message.MessageFlags & 2) == 0) ? false : true;
		if (authenticated && message.AuthenticationParameters.Length == 0) {
			throw new EngineException(310, "User authentication failed (incoming packet claims to be signed but it is missing the signature).");
		}

		if (encrypted && message.PrivacyParameters.Length == 0) {
			throw new EngineException(323, "User authentication failed (incoming packet claims to be encrypted but it is missing the privacy parameter).");
		}

		if (encrypted && !(authenticated)) {
			throw new EngineException(320, "Bad packet. Encryption can only be used on authenticated packets.");
		}

		// VarBindIndex gets the slot of this user on this engine. VarBindLimit gets the engine's
		// slot, which for a known user is that same slot.
		message.VarBindIndex = FindUserIndex(message.securityModel.EngineId, message.securityModel.UserName);
		message.VarBindLimit = message.VarBindIndex;
		if (message.VarBindIndex > - 1) {
			// The packet's clock offset is saved before CopyFrom and put back after it, so the
			// packet's own timing, not the stored one, reaches CheckTimeliness.
			Int64 engineTime = message.securityModel.EngineClockOffset;
			message.securityModel.CopyFrom(EngineEntries[message.VarBindIndex]);
			message.securityModel.EngineClockOffset = engineTime;
			// A known user's level comes from the slot: a stored auth password gives 1 and a priv
			// password gives 2. An unencrypted reply during action 9 stays at 1.
			if (EngineEntries[message.VarBindIndex].AuthPassword.Length != 0) {
				message.DecryptionState +=1;
				if (EngineEntries[message.VarBindIndex].PrivPassword.Length != 0) {
					if (!(encrypted) && PendingAction == 9) {
						// discovery without encryption keeps the level
					}else {
						message.DecryptionState +=1;
					}
				}
			}
		}else {
			// An unknown user that is neither empty nor "initial" gets -1 unless the role is 1.
			// Otherwise the level follows the packet's flags.
			if (message.securityModel.UserName.Length != 0 && !(ByteArrayHelper.wB(message.securityModel.UserName).Equals("initial")) && !(Role == 1)) {
				message.DecryptionState =  -1;
			}else if (authenticated) {
				message.DecryptionState +=1;

				if (encrypted) {
					message.DecryptionState +=1;
				}
			}

			message.VarBindLimit = FindEngineIndex(message.securityModel.EngineId);

		}

		if (message.securityModel.UserName.Length != 0 && !(ByteArrayHelper.wB(message.securityModel.UserName).Equals("initial")) && !(Role == 1)) {
			packetSecurityLevel =  -1;
		} else {

			packetSecurityLevel = 0;
			if (authenticated) {
				packetSecurityLevel += 1;

				if (encrypted) {
					packetSecurityLevel += 1;
				}
			}
		}

		// One-element arrays let the hooks change the level, password and protocol in place.
		int[] securityLevel = new int[]{message.DecryptionState};
		string user = ByteArrayHelper.wE(message.securityModel.UserName);
		// An empty user name goes to the hook only when GetEmptyUserSecurityLevel is set.
		if (user.Length > 0 || getEmptyUserSecurityLevel) {
			OnSecurityLevelCheck(user, message.securityModel.EngineId, securityLevel);
			message.DecryptionState = securityLevel[0];
		}

		if (message.DecryptionState >= 1) {
			string[] password = new string[]{ByteArrayHelper.wE(message.securityModel.AuthPassword)};
			int[] protocol = new int[]{message.securityModel.ConfiguredAuthProtocol};
			this.OnUserCredentialLookup(1, ByteArrayHelper.wE(message.securityModel.UserName), message.securityModel.EngineId, password, protocol);
			// Auth protocols outside 0-4 from the hook are ignored. A changed password is also
			// written back to the user's slot when the user is known.
			if (protocol[0] >= 0 && protocol[0] <= 4) {
				message.securityModel.ConfiguredAuthProtocol = protocol[0];
			}

			if (!(ByteArrayHelper.wE(message.securityModel.AuthPassword).Equals(password[0]))) {
				message.securityModel.SetAuthPassword(ByteArrayHelper.wu(password[0]));
				if (message.VarBindIndex > - 1) {
					EngineEntries[message.VarBindIndex].CopyFrom(message.securityModel);
				}
			}

			if (message.DecryptionState >= 2) {
				password = new string[]{ByteArrayHelper.wE(message.securityModel.PrivPassword)};
				protocol = new int[]{message.securityModel.PrivProtocol};
				this.OnUserCredentialLookup(2, ByteArrayHelper.wE(message.securityModel.UserName), message.securityModel.EngineId, password, protocol);
				// Only privacy protocols 1 to 5 are taken from the hook; 0 keeps the current one.
				if (protocol[0] == 1 || protocol[0] == 2 || protocol[0] == 3 || protocol[0] == 4 || protocol[0] == 5) {
					message.securityModel.PrivProtocol = protocol[0];
				}

				if (!(ByteArrayHelper.wE(message.securityModel.PrivPassword).Equals(password[0]))) {
					message.securityModel.SetPrivPassword(ByteArrayHelper.wu(password[0]));
					if (message.VarBindIndex > - 1) {
						EngineEntries[message.VarBindIndex].CopyFrom(message.securityModel);
					}
				}
			}
		}

		switch(message.DecryptionState) {
			case 2:
			case 1:
				// Level 2 needs an encrypted packet plus a priv password or EncryptionKey. Level 1
				// or 2 needs a signed packet plus an auth password or AuthenticationKey. A failure
				// raises UnsupportedSecLevelCount and leaves it as the single binding before
				// throwing.
				if (message.DecryptionState == 2 && ((message.securityModel.PrivPassword.Length == 0 && EncryptionKey.Length == 0) || !(encrypted))) {
					UnsupportedSecLevelCount +=1;
					this.SetSingleVarBind("1.3.6.1.6.3.15.1.1.1.0", UnsupportedSecLevelCount);
					throw new EngineException(327, "Security level is set to 2 but no encryption password was provided.");
				}

				if ((message.securityModel.AuthPassword.Length == 0 && AuthenticationKey.Length == 0) || !(authenticated)) {
					UnsupportedSecLevelCount +=1;
					this.SetSingleVarBind("1.3.6.1.6.3.15.1.1.1.0", UnsupportedSecLevelCount);
					throw new EngineException(309, "User authentication failed (incoming packet claims to be signed but local user credentials do not provide an authentication password).");
				}

				if (!(authenticated) && message.securityModel.AuthPassword.Length != 0 && PendingAction != 8) {
					throw new EngineException(321, "An authenticated message was expected, but the received message is not signed.");
				}

				// The signature is checked over the raw received bytes. A mismatch sets the level
				// to 0 and counts the wrong digest.
				if (!(message.securityModel.VerifyAuthParams(data, message.AuthenticationParameters))) {
					message.DecryptionState = 0;
					WrongDigestCount +=1;
					this.SetSingleVarBind("1.3.6.1.6.3.15.1.1.5.0", WrongDigestCount);
					throw new EngineException(308, "User authentication failed (signature of incoming packet could not be verified with the local user credentials).");
				}

				// The verified protocol is stored both on the message and on its security model.
				message.DefaultSecurityLevel = message.securityModel.GetVerifiedProtocol();

				message.securityModel.VerifiedProtocol = message.securityModel.GetVerifiedProtocol();
				break;
			case 0:
				break;
			// -1 counts an unknown user. Any value above 2 is rejected as well.
			case  -1:
				this.UnknownUserCount +=1;
				this.SetSingleVarBind("1.3.6.1.6.3.15.1.1.3.0", this.UnknownUserCount);
				throw new EngineException(308, "Unknown user and engine. Packet discarded");
			default:
				throw new EngineException(308, "Unknown security level. Packet discarded");
		}
	}

	/// <summary>
	/// A socket error during a wait ends the wait only when InterruptOnSocketError is set. The
	/// error is then stored, so the waiting ExecuteAction raises it from its finally block.
	/// </summary>
	public override void OnSessionError(int code, string description) {

		base.OnSessionError(code, description);
		if (this.AwaitingResponse && InterruptOnSocketError) {
			this.AwaitingResponse = false;
			this.SetPendingError(new EngineException(code, description));
		}
	}
/// <summary>
/// Runs on the receive path. Errors are stored, not thrown, so they reach the waiting caller or the
/// next DispatchMessage.
/// </summary>
protected internal override void OnData(string connectionId, string address, int port, byte[] data) {
		try {
			HandlePacket(data, address, port);
		}catch (System.Exception ex) {
			this.SetPendingError(ex);
		}
	}

	/// <summary>
	/// The receive pipeline: trace, reset and parse into ReceivedPacket, verify security and
	/// decode. For version 3 it learns or updates the remote engine and user and applies the time
	/// check. While a reply is awaited it drops replies with the wrong sender, version, IDs, user
	/// or engine. It then checks the role, dispatches, and finally releases the waiting caller.
	/// </summary>
	private void HandlePacket(byte[] data, string address, int port) {
		bool[] accept = new bool[1];
		
		// Raw bytes are traced here; with DecryptLogPackets on, the decoded text is traced after
		// parsing instead.
		if (!(DecryptLogPackets)) OnPacketTrace(data, 1, address, port);

		
		ReceivedPacket.ReuseVarBinds = IgnoreDuplicateResponse;
		ReceivedPacket.Reset(true);
		ReceivedPacket.Label = address;
		ReceivedPacket.Tag = port;

		try {
			ReceivedPacket.ParseMessage(data);

			this.VerifySecurity(ReceivedPacket, data, address, port);
			lock (ffg) {
				ReceivedPacket.DecodeResponse((compatibilityMode&2) == 2);
			}
		}catch (System.Exception ex) {
			// A parse or security failure is stored and the packet still goes to DispatchMessage.
			// That reports it through OnMessageValidation and may send an action-11 reply instead
			// of delivering it.
			this.SetPendingError(ex);
			ReceivedPacket = DispatchMessage(ReceivedPacket, data, address, port);
			return;
		}

		if (DecryptLogPackets) OnPacketTrace(ReceivedPacket.FormatMessage(), 1, address, port);

		// Duplicate filter: a reply whose RequestId is at or below LastRequestId is dropped. With
		// LastRequestId 7, a reply with 7 is ignored; a reply with 8 while RequestId is 8 is kept,
		// its bindings are copied in, and LastRequestId becomes 8. A newer reply with any other id
		// is kept but does not move LastRequestId.
		if (IgnoreDuplicateResponse) {
			if (ReceivedPacket.RequestId <= LastRequestId) {
				OnErrorReport(320, "Ignore the invalid response. RequestID: " + ReceivedPacket.RequestId.ToString());
				return;
			}
			GetVarBinds().Clear();
			GetVarBinds().AddRange(ReceivedPacket.CachedVarBinds);
			if (ReceivedPacket.RequestId == this.RequestId) {
				LastRequestId = ReceivedPacket.RequestId;
			}
		}

		// A known engine starts as accepted, and a verified level above 0 also accepts and sets
		// RemoteEngineId. A failed time check rejects. OnPacketAccept then has the final say.
		if (ReceivedPacket.MessageVersion == 3) {
			accept[0] = ReceivedPacket.VarBindLimit != -1;

			// For a known engine, the stored engine ID and clock become the remote ones before the
			// time check, so CheckTimeliness compares against them.
			if (!(ReceivedPacket.VarBindLimit < 0)) {
				RemoteEngineId = ByteArrayHelper.A(EngineEntries[ReceivedPacket.VarBindLimit].EngineId);
				RemoteEngineTime = EngineEntries[ReceivedPacket.VarBindLimit].EngineClockOffset;
			}

			if (ReceivedPacket.DecryptionState > 0) {
				RemoteEngineId = ByteArrayHelper.A(ReceivedPacket.securityModel.EngineId);
				accept[0] = true;
			}

			if (CheckTimeliness(ReceivedPacket)) {
				accept[0] = false;
			}

			this.OnPacketAccept(ReceivedPacket.securityModel.EngineId, (int) ReceivedPacket.securityModel.GetEngineBoots(), (int) ReceivedPacket.securityModel.GetEngineTime(), ByteArrayHelper.wE(ReceivedPacket.securityModel.UserName), ReceivedPacket.DecryptionState, address, port, ReceivedPacket.VarBindLimit == -1, accept);
			
			// Acceptance clears ResultCode so DispatchMessage delivers the packet normally. It
			// also updates the engine's clock or adds the engine, and stores a verified user not
			// yet in the table.
			if (accept[0]) {
				ReceivedPacket.ResultCode = 0;
				if (!(ReceivedPacket.VarBindLimit < 0)) {

					EngineEntries[ReceivedPacket.VarBindLimit].EngineClockOffset = ReceivedPacket.securityModel.EngineClockOffset;
				}else {
					AddEngine(ReceivedPacket.securityModel.EngineId, (int) ReceivedPacket.securityModel.GetEngineBoots(), (int) ReceivedPacket.securityModel.GetEngineTime());
				}

				if (ReceivedPacket.DecryptionState > 0) {
					if (ReceivedPacket.VarBindIndex == -1) {

						this.AddUser(ByteArrayHelper.wE(ReceivedPacket.securityModel.UserName), ReceivedPacket.securityModel.EngineId, ReceivedPacket.securityModel.ConfiguredAuthProtocol, ByteArrayHelper.wE(ReceivedPacket.securityModel.AuthPassword), ReceivedPacket.securityModel.PrivProtocol, ByteArrayHelper.wE(ReceivedPacket.securityModel.PrivPassword));
					}
				}
			}
		}

		// Origin checks apply only while waiting for a reply and skip traps. && binds tighter than
		// ||, so a port mismatch rejects even when CheckMessageOrigin is off, unless
		// IgnorePortMismatch is set.
		if (AwaitingResponse && ReceivedPacket.PduType != 164 && ReceivedPacket.PduType != 167) {
			if ((CheckMessageOrigin && !this.AddressesMatch(address, GetRemoteAddress())) || port != GetRemotePort() && !(IgnorePortMismatch)) {
				RejectPacket(data, address, port, 318, "Message origin unknown.");
				return;
			}

			if (checkSnmpVersion && SendPacket.MessageVersion != ReceivedPacket.MessageVersion) {
				RejectPacket(data, address, port, 318, "SNMP Version mismatch.");
				return;
			}

			// Versions below 3 match on RequestId. Version 3 matches on MessageId, then on user
			// and engine ID when both sides have one.
			if (SendPacket.MessageVersion < 3) {
				if (this.RequestId != ReceivedPacket.RequestId) {
					RejectPacket(data, address, port, 318, "SNMP RequestId mismatch.");
					return;
				}
			}else {
				if (this.MessageId != ReceivedPacket.MessageId) {
					RejectPacket(data, address, port, 318, "SNMP V3 MessageId mismatch.");
					return;
				}
				if (SendPacket.securityModel.UserName.Length != 0 && ReceivedPacket.securityModel.UserName.Length != 0) {
					if (!ByteArrayHelper.AreEqual(SendPacket.securityModel.UserName, ReceivedPacket.securityModel.UserName)) {
						RejectPacket(data, address, port, 318, "SNMP V3 User mismatch.");
						return;
					}
				}
				if (SendPacket.securityModel.EngineId.Length != 0 && ReceivedPacket.securityModel.EngineId.Length != 0) {
					if (!ByteArrayHelper.AreEqual(SendPacket.securityModel.EngineId, ReceivedPacket.securityModel.EngineId)) {
						RejectPacket(data, address, port, 318, "SNMP V3 EngineId mismatch.");
						return;
					}
				}
			}
		}

		// A role violation is stored, not thrown, so the packet is reported instead of delivered.
		try {
			CheckPduPermission(ReceivedPacket.PduType);
		}catch (System.Exception ex) {
			this.SetPendingError(ex);
		}

		ReceivedPacket = DispatchMessage(ReceivedPacket, data, address, port);
		// AwaitingResponse is cleared only after dispatch, so the released caller sees the
		// bindings and state the hooks left.
		if (AwaitingResponse && ReceivedPacket.PduType != 164 && ReceivedPacket.PduType != 167) {
			AwaitingResponse = false;
			ThreadWaiter.C(ffg);
		}
	}
	/// <summary>
	/// Asks OnMessageValidation whether to answer a rejected packet. If so, an action-11 reply
	/// built from ReceivedPacket goes to the sender, and a failed send is only reported through
	/// OnErrorReport. The session's remote host and port stay pointed at the sender.
	/// </summary>
	private void RejectPacket(byte[] data, string address, int port, int errorCode, string description) {
		bool[] respond = new bool[1];
		OnMessageValidation(data, address, port, errorCode, description, respond);
		if (respond[0] == true) {
			lock (ffg) {
				byte[] reply = ReceivedPacket.EncodeMessage(11);

				base.SetRemoteHost(address);
				SetRemotePort(port);

				byte[] traced = (DecryptLogPackets) ? ReceivedPacket.FormatMessage() : reply;
				OnPacketTrace(traced, 2, address, port);
				try
				{

					TransmitBytes(reply);
				}
				catch (EngineException ex)
				{
					OnErrorReport(ex.M(), "Error sending response packet.");
				}
			}
		}
	}

	/// <summary>
	/// Handles a parsed packet by its ResultCode: 10 malformed, 4 unknown engine, 2 outside the
	/// time window, each of which may be answered. Otherwise it delivers the PDU to its hook unless
	/// an error is pending. Finally it sends a response (4), an error reply (11) or nothing, and
	/// returns the same message object.
	/// </summary>
	private SnmpMessageProcessor DispatchMessage(SnmpMessageProcessor message, byte[] data, string address, int port) {
		int responseType = 0;
		int[] errorIndex;
		int[] errorStatus;

		bool[] sendReply;

		// For a malformed packet, only a get request can be answered, with the reportable flag
		// (bit 4) as the default answer. Any other type is dropped.
		if (message.ResultCode == 10) {
			if (message.PduType == 160) {
				bool[] respond = new bool[]{ (message.MessageFlags & 4) != 0 };
				OnMessageValidation(data, address, port, 10, "Malformed message.", respond);
				if (respond[0] == true) responseType = 11;
			}else {
				OnErrorReport(320, "Malformed packet. Ignored.");
				return message;
			}

			if (responseType != 0) {
				lock (ffg) {
					byte[] reply = message.EncodeMessage(responseType);
					base.SetRemoteHost(address);
					SetRemotePort(port);
					byte[] traced = (DecryptLogPackets) ? message.FormatMessage() : reply;
					OnPacketTrace(traced, 2, address, port);
					TransmitBytes(reply);
				}
			}

			return message;
		}

		if (message.ResultCode == 4) {
			// For an unknown engine, a get request is a discovery probe that may get an action-10
			// report. So are get-next and get-bulk when IgnoreDiscoveryRequestType is set.
			if (message.PduType == 160 || ignoreDiscoveryRequestType && (message.PduType == 161 || message.PduType == 165)) {
				bool[] respond = new bool[]{ (message.MessageFlags & 4) != 0 };
				OnUnknownEngineId(message.securityModel.EngineId, (int) message.securityModel.GetEngineBoots(), (int) message.securityModel.GetEngineTime(), ByteArrayHelper.wE(message.securityModel.UserName), message.DecryptionState, address, port, respond);
				if (respond[0] == true) {
					responseType = 10;
					this.SetSingleVarBind("1.3.6.1.6.3.15.1.1.4.0", 0);
				}

				if (responseType != 0) {
					lock (ffg) {
						byte[] reply = message.EncodeMessage(responseType);
						base.SetRemoteHost(address);
						SetRemotePort(port);
						byte[] traced = (DecryptLogPackets) ? message.FormatMessage() : reply;
						OnPacketTrace(traced, 2, address, port);
						TransmitBytes(reply);
					}
				}

				return message;
			}

			// A report during discovery (action 8) stores the reporting engine ID. With
			// AllowSingleStepDiscovery on and boots above 0, its time is kept too, which lets
			// ExecuteAction return after discovery. The report then goes on to normal delivery.
			if (message.PduType == 168) {
				bool[] discovering = new bool[]{ PendingAction == 8 };
				this.OnReportEngineId(message.securityModel.EngineId, (int) message.securityModel.GetEngineBoots(), (int) message.securityModel.GetEngineTime(), ByteArrayHelper.wE(message.securityModel.UserName), message.DecryptionState, address, port);
				if (discovering[0]) {
					RemoteEngineId = ByteArrayHelper.A(message.securityModel.EngineId);
					if (AllowSingleStepDiscovery && message.securityModel.EngineBoots > 0) {
						RemoteEngineTime = message.securityModel.EngineClockOffset;
						if (RemoteEngineTime == 0)
							RemoteEngineTime += 1;
					}
				}
			}else {
				OnErrorReport(320, "Invalid or unknown EngineId in packet. Packet ignored.");
				return message;
			}
		}

		// Outside the time window, get, get-next and set requests may get an action-10 report. A
		// report supplies the remote engine time for the authenticated retry. So does a plain
		// response during action 9, unless CheckDiscoverResponseMessageType is set.
		if (message.ResultCode == 2) {
			bool secureDiscoveryResponse = PendingAction == 9 && message.PduType == 162;
			// !(p != 160 && p != 161) is true for 160 or 161, so together with 163 this branch
			// covers exactly three types.
			if (!(message.PduType != 160 && message.PduType != 161) || message.PduType == 163) {
				bool[] respond = new bool[]{ (message.MessageFlags & 4) != 0 };
				this.OnNotInTimeWindow(message.securityModel.EngineId, (int) message.securityModel.GetEngineBoots(), (int) message.securityModel.GetEngineTime(), ByteArrayHelper.wE(message.securityModel.UserName), message.DecryptionState, address, port, respond);
				if (respond[0] == true) {
					responseType = 10;
					this.SetSingleVarBind("1.3.6.1.6.3.15.1.1.2.0", 0);
				}

				if (responseType != 0) {
					lock (ffg) {
						byte[] reply = message.EncodeMessage(responseType);
						base.SetRemoteHost(address);
						SetRemotePort(port);
						byte[] traced = (DecryptLogPackets) ? message.FormatMessage() : reply;
						OnPacketTrace(traced, 2, address, port);
						TransmitBytes(reply);
					}
				}

				return message;
			}

			if (message.PduType == 168 || !checkDiscoverResponseMessageType & secureDiscoveryResponse) {
				bool[] discovering = new bool[]{ PendingAction == 9 };
				this.OnDiscoveryReportReceived(message.securityModel.EngineId, (int) message.securityModel.GetEngineBoots(), (int) message.securityModel.GetEngineTime(), ByteArrayHelper.wE(message.securityModel.UserName), message.DecryptionState, address, port);
				if (discovering[0]) {
					RemoteEngineTime = message.securityModel.EngineClockOffset;
					if (RemoteEngineTime == 0)
						RemoteEngineTime += 1;
				}
			}else {
				OnErrorReport(320, "Invalid packet timing parameters. Packet ignored.");
				return message;
			}
		}

		// One-element arrays let the request hooks set the error index, the error status and
		// whether to reply.
		errorIndex = new int[]{message.ErrorIndex};
		errorStatus = new int[]{message.ErrorStatus};
		
		sendReply = new bool[1];

		// a message that failed validation or the role check is reported below instead of being delivered
		bool deliver = ((ComponentSettings) this).GetPendingError() == null;

		switch(deliver ? message.PduType : 0) {
			case 160:
				OnGetRequestReceived(message.RequestId, message.MessageId, MapVersion(message.MessageVersion), ByteArrayHelper.wE(message.Community), ByteArrayHelper.wE(message.securityModel.UserName), message.DecryptionState, address, port, errorIndex, errorStatus, ErrorStatusName(errorStatus[0]), sendReply);
				break;
			case 161:
				this.OnGetNextRequestReceived(message.RequestId, message.MessageId, MapVersion(message.MessageVersion), ByteArrayHelper.wE(message.Community), ByteArrayHelper.wE(message.securityModel.UserName), message.DecryptionState, address, port, errorIndex, errorStatus, ErrorStatusName(errorStatus[0]), sendReply);
				break;
			case 162:
				OnResponseReceived(message.RequestId, MapVersion(message.MessageVersion), ByteArrayHelper.wE(message.Community), ByteArrayHelper.wE(message.securityModel.UserName), message.DecryptionState, address, port, errorIndex[0], errorStatus[0], ErrorStatusName(errorStatus[0]));
				break;
			case 166:
				this.OnInformRequestReceived(message.RequestId, MapVersion(message.MessageVersion), ByteArrayHelper.wE(message.Community), ByteArrayHelper.wE(message.securityModel.UserName), message.DecryptionState, address, port, errorIndex, errorStatus, ErrorStatusName(errorStatus[0]), sendReply);
				break;
			case 163:
				OnSetRequestReceived(message.RequestId, message.MessageId, MapVersion(message.MessageVersion), ByteArrayHelper.wE(message.Community), ByteArrayHelper.wE(message.securityModel.UserName), message.DecryptionState, address, port, errorIndex, errorStatus, ErrorStatusName(errorStatus[0]), sendReply);
				break;
			case 165:
				OnGetBulkRequestReceived(message.RequestId, message.MessageId, MapVersion(message.MessageVersion), ByteArrayHelper.wE(message.Community), ByteArrayHelper.wE(message.securityModel.UserName), message.DecryptionState, address, port, message.NonRepeaters, message.MaxRepetitions, errorIndex, errorStatus, ErrorStatusName(errorStatus[0]), sendReply);
				break;
			case 168:
				
				OnReportReceived(message.RequestId, MapVersion(message.MessageVersion), ByteArrayHelper.wE(message.Community), ByteArrayHelper.wE(message.securityModel.UserName), message.DecryptionState, address, port, errorIndex[0], errorStatus[0], ErrorStatusName(errorStatus[0]));

				// The first binding of the session list names the failure in a report: a
				// bad-digest or decryption OID becomes an exception. During action 9, an
				// unsupported-level, unknown-user or unknown-engine OID does as well. The
				// exception leaves DispatchMessage, and OnData stores it when the packet came
				// through there.
				if (GetVarBinds().Count > 0) {
					if (((VarBind) GetVarBinds()[0]).GetOid().Equals("1.3.6.1.6.3.15.1.1.5.0")) {

						throw new EngineException(328, "Bad digest (invalid password).");
					}

					if (((VarBind) GetVarBinds()[0]).GetOid().Equals("1.3.6.1.6.3.15.1.1.6.0")) {

						throw new EngineException(313, "Decryption error.");
					}
				}

				if (PendingAction == 9 && GetVarBinds().Count > 0) {
					if (((VarBind) GetVarBinds()[0]).GetOid().Equals("1.3.6.1.6.3.15.1.1.1.0")) {
						throw new EngineException(328, "Discovery failed: unsupported security level.");
					}else if (((VarBind) GetVarBinds()[0]).GetOid().Equals("1.3.6.1.6.3.15.1.1.3.0")) {
						throw new EngineException(328, "Discovery failed: unknown user.");
					}else if (((VarBind) GetVarBinds()[0]).GetOid().Equals("1.3.6.1.6.3.15.1.1.4.0")) {
						throw new EngineException(328, "Discovery failed: unknown Engine Id.");
					}
				}
				break;
			case 164:
			case 167:
				this.OnTrapV2Received(message.GetRequestId(), MapVersion(message.MessageVersion), ByteArrayHelper.wE(message.Community), ByteArrayHelper.wE(message.securityModel.UserName), message.DecryptionState, message.GetTrapOid(), message.GetSysUpTime(), message.GetTrapAgentAddress(), address, port);
				message.ErrorStatus = 0;
				break;
		}

		// Changes the hooks made to error index and status are copied back before any reply is
		// encoded.
		message.ErrorStatus = errorStatus[0];
		message.ErrorIndex = errorIndex[0];

		// A pending error is consumed here: its code and text go to OnMessageValidation, which
		// decides on an action-11 reply. Without a pending error, a hook that set respond gets an
		// action-4 response.
		if (((ComponentSettings) this).GetPendingError() != null) {
			int errorCode = ((ComponentSettings) this).GetPendingError().M();

			string errorDescription = ((ComponentSettings) this).GetPendingError().s();

			this.SetPendingError(null);
			

			OnMessageValidation(data, address, port, errorCode, errorDescription, sendReply);
			if (sendReply[0] == true) {
				responseType = 11;
			}
		}else if (sendReply[0] == true) {
			responseType = 4;
		}

		// Replies go to the packet's sender, and the session stays pointed there afterwards.
		if (responseType != 0) {
			lock (ffg) {
				byte[] reply = message.EncodeMessage(responseType);
				base.SetRemoteHost(address);
				SetRemotePort(port);

				byte[] traced = (DecryptLogPackets) ? message.FormatMessage() : reply;
				OnPacketTrace(traced, 2, address, port);
				TransmitBytes(reply);
			}
		}

		return message;
	}

	private int MapVersion(int messageVersion) {
		switch(messageVersion) {
			case 0:
				return 1;
			case 1:
				return 2;
			case 3:
				return 3;
			default:
				return 0;
		}
	}

	/// <summary>
	/// Equal text matches at once. Otherwise a %scope suffix is cut from either side, except when %
	/// is the first character, and the results are compared. Last, both are normalized and
	/// compared.
	/// </summary>
	private bool AddressesMatch(string first, string second) {
		if (first.Equals(second))
			return true;
		
		int firstScope = first.IndexOf("%",System.StringComparison.Ordinal);
		int secondScope = second.IndexOf("%",System.StringComparison.Ordinal);
		if (firstScope > 0)
			first = ByteArrayHelper.SubstringBetween(first, 0, firstScope);
		if (secondScope > 0)
			second = ByteArrayHelper.SubstringBetween(second, 0, secondScope);
		if ((firstScope > 0 || secondScope > 0) && first.Equals(second))
			return true;
	
		OidBuilder firstNormalized= new OidBuilder(), secondNormalized= new OidBuilder();
		NormalizeAddress(first, firstNormalized);
		NormalizeAddress(second, secondNormalized);
		return firstNormalized.GetText().Equals(secondNormalized.GetText());
		
	}

	private void NormalizeAddress(string address, OidBuilder output) {
		OidBuilder pending = new OidBuilder();
		int state = 0;
		int index = 0;
		while (index < address.Length) {
			char ch=address[index];
			switch(state) {
				case 0:
					if (ch == ' ' || ch == '\t') {
						break;
					}

					state = 1;
					// Stepping index back by one makes the next pass read the same character in
					// the new state.
					index -= 1;
					break;
				case 1:
					if (ch == '0') {
						break;
					}

					if (ch == '.') {
						output.Append("0.");
						state = 0;
						break;
					}

					state = 2;
					index -= 1;
					break;
				case 2:
					output.Append(ch);
					if (ch == '.')
						state = 0;
					if (ch == ' ' || ch == '\t') {
						state = 3;
						pending.SetLength(0);
						index -= 1;
					}
					break;
				case 3:
					if (ch == ' ' || ch == '\t') {
						pending.Append(ch);
						break;
					}

					if (ch == '.') {
						output.Append(ch);
						state = 0;
						break;
					}

					output.Append(pending.GetText());
					output.Append(ch);
					state = 2;
					break;
			}

			index += 1;
		}
	}

	/// <summary>
	/// Loops until ffc is set or Receiver is running, calling ThreadWaiter.B with ffg and 20 on
	/// each pass.
	/// </summary>
	internal void WaitForReceive() {
		ThreadWaiter.C(ffg);
		while (ffc == null && !(Receiver.IsRunning())) {
			ThreadWaiter.B(ffg, 20);
		}
	}

	/// <summary>
	/// The connection work runs first. The finally block then starts Receiver under the lock, even
	/// if that work threw, when ThreadWaiter.B() equals fgf and Receiver is not running.
	/// </summary>
	internal override void CheckConnections(int action) {
		
		try {
			this.ProcessRequestAction(action);
		}finally {
			if (ThreadWaiter.B() == fgf && !(Receiver.IsRunning())) {
				lock (ffg) {
					Receiver.Start();
				}
			}
		}
	}

	public bool IsTcpEnabled() {
		return tcpEnabled;
	}

	/// <summary>
	/// Refused with 307 while active. Enabling creates a new TcpTransport on the same owner and
	/// lock, moves the base SSL flag to it and turns SSL off on the base. Disabling drops the
	/// transport without moving its SSL flag back.
	/// </summary>
	public void SetTcpEnabled(bool enabled) {
		if (IsActive())
		    throw new EngineException(307, "You cannot change the enable TCP when control is Active.");
		tcpEnabled = enabled;
		if (tcpEnabled)
		{
			tcpTransport = new TcpTransport(owner, ffg, this);
			tcpTransport.SetSslEnabled(base.IsSslEnabled());
			base.SetSslEnabled(false);
		}
		else
		{
			tcpTransport = null;
		}
	}

	/// <summary>
	/// Active state, and the SSL and certificate accessors below, go to the TCP transport when it
	/// is enabled, otherwise to the base class.
	/// </summary>
	public bool IsSessionActive() {
		if (tcpEnabled)
		    return tcpTransport.IsActive();
		return base.IsActive();
	}

	public void SetSessionActive(bool active) {
		if (tcpEnabled)
		{
            tcpTransport.SetActive(active);
		}
		else
		{
			base.SetEnabledState(active);
		}
	}

	public void SendToLocalPort(byte[] data) {
		if (tcpEnabled)
			throw new EngineException(702, "Config LocalSendPort is not supported for TCP");
		SslServerBase udpDataSocket = new SnmpSession(null, ffg);
		if ("localhost".Equals(GetRemoteHost().ToLower(System.Globalization.CultureInfo.InvariantCulture)) || "127.0.0.1".Equals(GetRemoteAddress()))
			udpDataSocket.SetLocalHost("127.0.0.1");
		else
			udpDataSocket.SetLocalHost(GetLocalHost());
        udpDataSocket.SetLocalPort(this.LocalSendPort);
		udpDataSocket.SetRemoteHost(GetRemoteHost());
		udpDataSocket.SetRemotePort(GetRemotePort());
		udpDataSocket.SetEnabledState(true);
		try
		{
			udpDataSocket.SendToPrimary(data);
		}
		finally
		{
			udpDataSocket.SetEnabledState(false);
			this.LocalSendPort = -1;
		}
	}

	/// <summary>
	/// Chooses the route: the one-off local port first, then TCP, then the primary socket.
	/// </summary>
	public void TransmitBytes(byte[] data) {
		if (this.LocalSendPort >= 0 && this.LocalSendPort != GetLocalPort())
		{
			SendToLocalPort(data);
		}
		else if (tcpEnabled)
		{
			tcpTransport.Send(data);
		} else
		{
			
			SendToPrimary(data);
		}
	}

	/// <summary>
	/// With TCP on, the base connection work runs before the transport's.
	/// </summary>
	public void ProcessRequestAction(int action) {
		if (tcpEnabled)
		{
			base.CheckConnections(action);
			tcpTransport.CheckConnections(action);
		} else base.CheckConnections(action);
	}

	public override bool IsSslEnabled() {
		return tcpEnabled ? tcpTransport.IsSslEnabled() : base.IsSslEnabled();
	}

	public override void SetSslEnabled(bool enabled) {
		if (tcpEnabled)
			tcpTransport.SetSslEnabled(enabled);
		else
			base.SetSslEnabled(enabled);
	}

	public override Certificate2 GetClientCertificate() {
		return tcpEnabled ? tcpTransport.GetClientCertificate() : base.GetClientCertificate();
	}

	public override void SetClientCertificate(Certificate2 certificate) {
		if (tcpEnabled)
			tcpTransport.SetClientCertificate(certificate);
		else
			base.SetClientCertificate(certificate);
	}

	public override bool GetAllowResume() {
		return tcpEnabled ? tcpTransport.GetAllowResume() : base.GetAllowResume();
	}

	public override void SetAllowResume(bool allow) {
		if (tcpEnabled)
			tcpTransport.SetAllowResume(allow);
		else
			base.SetAllowResume(allow);
	}

	public override Certificate2 GetServerCertificate() {
		return tcpEnabled ? tcpTransport.GetServerCertificate() : base.GetServerCertificate();
	}

	public override void SetServerCertificate(Certificate2 certificate) {
		if (tcpEnabled)
			tcpTransport.SetServerCertificate(certificate);
		else
			base.SetServerCertificate(certificate);
	}

	public override Certificate2 GetActiveCertificate() {
		return tcpEnabled ? tcpTransport.GetActiveCertificate() : base.GetActiveCertificate();
	}

	/// <summary>
	/// Empty virtual hooks for subclasses to override. Each array parameter holds one element that
	/// the hook may change, and the caller reads element 0 after the call; for example, respond[0]
	/// decides whether a reply is sent.
	/// </summary>
	public virtual void OnUnknownEngineId(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string address, int port, bool[] respond) {}


	public virtual void OnNotInTimeWindow(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string address, int port, bool[] respond) {}


	public virtual void OnMessageValidation(byte[] packet, string address, int port, int errorCode, string errorDescription, bool[] respond) {}


	public virtual void OnEngineUserNotify(byte[] engineId, int engineBoots, int engineTime, string user, string authProtocol, string authPassword, string privProtocol, string privPassword) {}


	public virtual void OnPacketAccept(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string address, int port, bool isNew, bool[] accept) {}


	public override void OnErrorReport(int code, string description) {}


	public virtual void OnGetBulkRequestReceived(int requestId, int messageId, int version, string community, string user, int securityLevel, string address, int port, int nonRepeaters, int maxRepetitions, int[] errorIndex, int[] errorStatus, string errorDescription, bool[] respond) {}


	public virtual void OnGetNextRequestReceived(int requestId, int messageId, int version, string community, string user, int securityLevel, string address, int port, int[] errorIndex, int[] errorStatus, string errorDescription, bool[] respond) {}


	public virtual void OnGetRequestReceived(int requestId, int messageId, int version, string community, string user, int securityLevel, string address, int port, int[] errorIndex, int[] errorStatus, string errorDescription, bool[] respond) {}


	public virtual void OnSecurityLevelCheck(string user, byte[] engineId, int[] securityLevel) {}


	/// <summary>
	/// The default lookup answers only for the user named in SendPacket. Kind 1 fills the auth
	/// password and, when the given protocol is 0, the configured auth protocol (0 reported as 1).
	/// Kind 2 fills the priv password and protocol. Other users keep what VerifySecurity passed in.
	/// </summary>
	public virtual void OnUserCredentialLookup(int kind, string user, byte[] engineId, string[] password, int[] protocol) {
		if (!(user.Equals(GetSecurityName()))) {
			return;
		}

		switch(kind) {
			case 1:
				password[0] = GetAuthPassword();
				if (protocol[0] == 0) {
					protocol[0] = GetAuthProtocol();
				}

				break;
			case 2:
				password[0] = GetPrivPassword();
				protocol[0] = GetPrivProtocol();
				break;
		}
	}


	public virtual void OnEngineLookup(string key, int kind, string[] result) {}


	public virtual void OnInformRequestReceived(int requestId, int version, string community, string user, int securityLevel, string address, int port, int[] errorIndex, int[] errorStatus, string errorDescription, bool[] respond) {}


	/// <summary>
	/// direction is 1 for incoming and 2 for outgoing packets in this class.
	/// </summary>
	public virtual void OnPacketTrace(byte[] packet, int direction, string address, int port) {}


	public virtual void OnReportReceived(int requestId, int version, string community, string user, int securityLevel, string address, int port, int errorIndex, int errorStatus, string errorDescription) {}


	public virtual void OnReportEngineId(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string address, int port) {}


	public virtual void OnDiscoveryReportReceived(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string address, int port) {}


	public virtual void OnResponseReceived(int requestId, int version, string community, string user, int securityLevel, string address, int port, int errorIndex, int errorStatus, string errorDescription) {}


	public virtual void OnSetRequestReceived(int requestId, int messageId, int version, string community, string user, int securityLevel, string address, int port, int[] errorIndex, int[] errorStatus, string errorDescription, bool[] respond) {}


	public virtual void OnTrapV2Received(int requestId, int version, string community, string user, int securityLevel, string trapOid, Int64 timeStamp, string agentAddress, string address, int port) {}
public static byte[] DefaultCommunity = ByteArrayHelper.wu("public");}}
