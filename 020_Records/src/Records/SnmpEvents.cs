namespace Records {

// Written from their callers (absent from the repo): what the engines hand to the components. The managers (SNMPMgr,
// SNMPTCPMgr) take the SNMP events through ISnmpActivatable and the TCP connection events through IAgentControl; the
// TCP trap manager takes them through ISnmpEvents and IPropertyHost. The engines raise no connection status, so
// IConnectionEvents and ISnmpConfigurable carry no member.
internal interface ISnmpActivatable {
	void FireBadPacket(byte[] packet, string sourceAddress, int sourcePort, int errorCode, string errorDescription, bool[] report);
	void FireDiscoveryRequest(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string sourceAddress, int sourcePort, bool[] respond);
	void FireDiscoveryResponse(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string sourceAddress, int sourcePort);
	void FireError(int errorCode, string description);
	void FireHashPassword(string password, int authAlgorithm, string[] hash);
	void FireInformRequest(int requestId, int SNMPVersion, string community, string user, int securityLevel, string sourceAddress, int sourcePort, int[] errorIndex, int[] errorStatus, string errorDescription, bool[] respond);
	void FirePacketTrace(byte[] packet, int direction, string packetAddress, int packetPort);
	void FireReport(int requestId, int SNMPVersion, string community, string user, int securityLevel, string sourceAddress, int sourcePort, int errorIndex, int errorStatus, string errorDescription);
	void FireResponse(int requestId, int SNMPVersion, string community, string user, int securityLevel, string sourceAddress, int sourcePort, int errorIndex, int errorStatus, string errorDescription);
	void FireTrap(int requestId, int SNMPVersion, string community, string user, int securityLevel, string trapOID, long timeStamp, string sourceAddress, int sourcePort);
}

internal interface IAgentControl {
	void FireConnected(string remoteAddress, int remotePort, int statusCode, string description);
	void FireDisconnected(string remoteAddress, int remotePort, int statusCode, string description);
}

internal interface ISnmpEvents {
	void FireBadPacket(byte[] packet, string sourceAddress, int sourcePort, int errorCode, string errorDescription, bool[] report);
	void FireCacheEntry(byte[] engineId, int engineBoots, int engineTime, string user, string authenticationProtocol, string authenticationPassword, string encryptionAlgorithm, string encryptionPassword);
	void FireCheckEngine(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string remoteAddress, int remotePort, bool isNew, bool[] accept);
	void FireDiscoveryRequest(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string sourceAddress, int sourcePort, bool[] respond);
	void FireError(int errorCode, string description);
	void FireGetUserPassword(int passwordType, string user, byte[] engineId, string[] password, int[] algorithm);
	void FireGetUserSecurityLevel(string user, byte[] engineId, int[] securityLevel);
	void FireHashPassword(string password, int authAlgorithm, string[] hash);
	void FireInformRequest(int requestId, int SNMPVersion, string community, string user, int securityLevel, string sourceAddress, int sourcePort, int[] errorIndex, int[] errorStatus, string errorDescription, bool[] respond);
	void FirePacketTrace(byte[] packet, int direction, string packetAddress, int packetPort);
	void FireTrap(int requestId, int SNMPVersion, string community, string user, int securityLevel, string trapOID, long timeStamp, string agentAddress, string sourceAddress, int sourcePort);
}

internal interface IPropertyHost {
	void FireConnected(string remoteAddress, int remotePort, int statusCode, string description);
	void FireDisconnected(string remoteAddress, int remotePort, int statusCode, string description);
}

internal interface IConnectionEvents {
}

internal interface ISnmpConfigurable {
}
}
