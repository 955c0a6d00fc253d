namespace Records {
using System;

// Written from its callers (SNMPMgr, and SNMPTCPMgr through SnmpV2Session; absent from the repo): the manager engine.
// It is the SnmpSession in the manager role, so a request waits for its response up to the timeout; it adds the walk
// (Walk, WalkLimit, StoreWalkObjects), the remote engine boots and time and hands the session's
// events to the component (ISnmpActivatable).
internal class SnmpCore : SnmpSession {
	private bool storeWalkObjects = true;
	private int walkLimit;

	public SnmpCore(object owner, object syncRoot) : base(owner, syncRoot) {
		Role = 1;
	}

	public void UseTcp(bool enabled) { SetTcpEnabled(enabled); }
	public bool GetStoreWalkObjects() { return storeWalkObjects; }
	public void SetStoreWalkObjects(bool store) { storeWalkObjects = store; }
	public int GetWalkLimit() { return walkLimit; }
	public void SetWalkLimit(int limit) { walkLimit = limit; }

	// RemoteEngineTime holds boots (high 32 bits) and time as the distance to the local clock, 0 when unknown.
	public int GetRemoteEngineBoots() { return RemoteEngineTime == 0 ? 0 : (int) ((RemoteEngineTime + ByteArrayHelper.GetLocalEngineClock()) >> 32); }
	public int GetRemoteEngineTime() { return RemoteEngineTime == 0 ? 0 : (int) ((RemoteEngineTime + ByteArrayHelper.GetLocalEngineClock()) & 0xFFFFFFFFL); }
	public void SetRemoteEngineBoots(int boots) { SetRemoteEngineClock(boots, GetRemoteEngineTime()); }
	public void SetRemoteEngineTime(int time) { SetRemoteEngineClock(GetRemoteEngineBoots(), time); }

	private void SetRemoteEngineClock(int boots, int time) {
		long value = ((long) boots << 32) | (uint) time;
		RemoteEngineTime = value == 0 ? 0 : value - ByteArrayHelper.GetLocalEngineClock();
	}

	// Walk: GETNEXT from tableOid until an object outside the table, an error or the end of the view comes back, or
	// WalkLimit objects were found. With StoreWalkObjects the objects found are left in the object list.
	public void Walk(string tableOid) {
		if (((ISnmpTimeoutSource) this).GetTimeout() <= 0) throw new EngineException(312, "Timeout must be positive for the requested operation.");
		ConnectionList found = new ConnectionList();
		string oid = tableOid;
		while (walkLimit == 0 || found.Count < walkLimit) {
			GetVarBinds().Clear();
			VarBind next = new VarBind();
			next.SetOid(oid);
			GetVarBinds().Add(next);
			SendGetNextRequest();
			if (GetIncomingErrorStatus() != 0 || GetVarBinds().Count == 0) break;
			VarBind vb = (VarBind) GetVarBinds()[0];
			if (vb.GetObjectType() >= 0x80 || !vb.GetOid().StartsWith(tableOid + ".", StringComparison.Ordinal)) break;
			found.Add(vb);
			oid = vb.GetOid();
		}
		GetVarBinds().Clear();
		if (storeWalkObjects) GetVarBinds().AddRange(found);
	}

	private ISnmpActivatable Events { get { return component as ISnmpActivatable; } }

	public override void OnErrorReport(int code, string description) {
		if (Events != null) Events.FireError(code, description);
	}

	public override void OnMessageValidation(byte[] packet, string address, int port, int errorCode, string errorDescription, bool[] respond) {
		if (Events != null) Events.FireBadPacket(packet, address, port, errorCode, errorDescription, respond);
	}

	public override void OnUnknownEngineId(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string address, int port, bool[] respond) {
		if (Events != null) Events.FireDiscoveryRequest(engineId, engineBoots, engineTime, user, securityLevel, address, port, respond);
	}

	public override void OnNotInTimeWindow(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string address, int port, bool[] respond) {
		if (Events != null) Events.FireDiscoveryRequest(engineId, engineBoots, engineTime, user, securityLevel, address, port, respond);
	}

	public override void OnReportEngineId(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string address, int port) {
		if (Events != null) Events.FireDiscoveryResponse(engineId, engineBoots, engineTime, user, securityLevel, address, port);
	}

	public override void OnDiscoveryReportReceived(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string address, int port) {
		if (Events != null) Events.FireDiscoveryResponse(engineId, engineBoots, engineTime, user, securityLevel, address, port);
	}

	public override void OnEngineLookup(string key, int kind, string[] result) {
		if (Events != null) Events.FireHashPassword(key, kind, result);
	}

	public override void OnInformRequestReceived(int requestId, int version, string community, string user, int securityLevel, string address, int port, int[] errorIndex, int[] errorStatus, string errorDescription, bool[] respond) {
		if (Events != null) Events.FireInformRequest(requestId, version, community, user, securityLevel, address, port, errorIndex, errorStatus, errorDescription, respond);
	}

	public override void OnPacketTrace(byte[] packet, int direction, string address, int port) {
		if (Events != null) Events.FirePacketTrace(packet, direction, address, port);
	}

	public override void OnReportReceived(int requestId, int version, string community, string user, int securityLevel, string address, int port, int errorIndex, int errorStatus, string errorDescription) {
		if (Events != null) Events.FireReport(requestId, version, community, user, securityLevel, address, port, errorIndex, errorStatus, errorDescription);
	}

	public override void OnResponseReceived(int requestId, int version, string community, string user, int securityLevel, string address, int port, int errorIndex, int errorStatus, string errorDescription) {
		if (Events != null) Events.FireResponse(requestId, version, community, user, securityLevel, address, port, errorIndex, errorStatus, errorDescription);
	}

	public override void OnTrapV2Received(int requestId, int version, string community, string user, int securityLevel, string trapOid, long timeStamp, string agentAddress, string address, int port) {
		if (Events != null) Events.FireTrap(requestId, version, community, user, securityLevel, trapOid, timeStamp, address, port);
	}
}

// Written from its callers (SNMPTCPTrapMgr through SnmpV3Session; absent from the repo): the trap manager engine. It is
// the SnmpSession listening on its local port for traps and informs (and answering informs when the component says
// so), with the component's names for the session's members, and it hands the session's events to the component
// (ISnmpEvents).
internal class SnmpResponseBase : SnmpSession {
	public SnmpResponseBase(object owner, object syncRoot) : base(owner, syncRoot) {}

	public void UseTcp(bool enabled) { SetTcpEnabled(enabled); }
	public bool GetActive() { return IsActive(); }
	public void SetActive(bool active) { SetEnabledState(active); }
	public byte[] GetLocalEngineIdB() { return GetLocalEngineId(); }
	public void SetLocalEngineIdB(byte[] engineId) { SetLocalEngineId(engineId); }
	public ConnectionList GetObjects() { return GetVarBinds(); }
	public int GetRequestId() { return GetPacketMaxSize(); }
	public void SetRequestId(int requestId) { SetPacketVersion(requestId); }
	public bool GetSSLAuthenticateClients() { return GetAllowResume(); }
	public void SetSSLAuthenticateClients(bool value) { SetAllowResume(value); }
	public Certificate2 GetSSLCert() { return GetServerCertificate(); }
	public void SetSSLCert(Certificate2 certificate) { SetServerCertificate(certificate); }
	public bool Jw() { return IsSslEnabled(); }
	public void aG(bool enabled) { SetSslEnabled(enabled); }
	public void DoAddEngine(byte[] engineId, int engineBoots, int engineTime) { AddEngine(engineId, engineBoots, engineTime); }
	public void RemoveEngine(byte[] engineId) { ResetEngineUsers(engineId); }
	public void DoAddUser(string user, byte[] engineId, int authProtocol, string authPassword, int privProtocol, string privPassword) { AddUser(user, engineId, authProtocol, authPassword, privProtocol, privPassword); }
	public void RemoveUser(string user, byte[] engineId) { ResetUserState(user, engineId); }
	public void ClearCache() { ResetAllEntries(); }
	public void HashPasswords() { RefreshAllEntries(); }
	public void DoReset() { Reset(); }
	public void ShowCache() { NotifyAllUsers(); }
	public string Value(string oid) { return GetOidValue(oid); }

	private ISnmpEvents Events { get { return component as ISnmpEvents; } }

	public override void OnErrorReport(int code, string description) {
		if (Events != null) Events.FireError(code, description);
	}

	public override void OnMessageValidation(byte[] packet, string address, int port, int errorCode, string errorDescription, bool[] respond) {
		if (Events != null) Events.FireBadPacket(packet, address, port, errorCode, errorDescription, respond);
	}

	public override void OnEngineUserNotify(byte[] engineId, int engineBoots, int engineTime, string user, string authProtocol, string authPassword, string privProtocol, string privPassword) {
		if (Events != null) Events.FireCacheEntry(engineId, engineBoots, engineTime, user, authProtocol, authPassword, privProtocol, privPassword);
	}

	public override void OnPacketAccept(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string address, int port, bool isNew, bool[] accept) {
		if (Events != null) Events.FireCheckEngine(engineId, engineBoots, engineTime, user, securityLevel, address, port, isNew, accept);
	}

	public override void OnUnknownEngineId(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string address, int port, bool[] respond) {
		if (Events != null) Events.FireDiscoveryRequest(engineId, engineBoots, engineTime, user, securityLevel, address, port, respond);
	}

	public override void OnNotInTimeWindow(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string address, int port, bool[] respond) {
		if (Events != null) Events.FireDiscoveryRequest(engineId, engineBoots, engineTime, user, securityLevel, address, port, respond);
	}

	public override void OnUserCredentialLookup(int kind, string user, byte[] engineId, string[] password, int[] protocol) {
		if (Events != null) Events.FireGetUserPassword(kind, user, engineId, password, protocol);
	}

	public override void OnSecurityLevelCheck(string user, byte[] engineId, int[] securityLevel) {
		if (Events != null) Events.FireGetUserSecurityLevel(user, engineId, securityLevel);
	}

	public override void OnEngineLookup(string key, int kind, string[] result) {
		if (Events != null) Events.FireHashPassword(key, kind, result);
	}

	public override void OnInformRequestReceived(int requestId, int version, string community, string user, int securityLevel, string address, int port, int[] errorIndex, int[] errorStatus, string errorDescription, bool[] respond) {
		if (Events != null) Events.FireInformRequest(requestId, version, community, user, securityLevel, address, port, errorIndex, errorStatus, errorDescription, respond);
	}

	public override void OnPacketTrace(byte[] packet, int direction, string address, int port) {
		if (Events != null) Events.FirePacketTrace(packet, direction, address, port);
	}

	public override void OnTrapV2Received(int requestId, int version, string community, string user, int securityLevel, string trapOid, long timeStamp, string agentAddress, string address, int port) {
		if (Events != null) Events.FireTrap(requestId, version, community, user, securityLevel, trapOid, timeStamp, agentAddress, address, port);
	}
}

// Written from its caller (SnmpV1Session in SnmpMessageProcessor.cs; absent from the repo): the session in the agent
// role. No component in the build creates it.
internal class AgentEngine : SnmpSession {
	public AgentEngine(object owner, object syncRoot) : base(owner, syncRoot) {
		Role = 2;
	}

	public void UseTcp(bool enabled) { SetTcpEnabled(enabled); }
}
}
