/*
 * Public enumerations for MIB node access levels, syntaxes and node kinds, SNMP value types,
 * protocol versions, and authentication and encryption choices. Members carry explicit integer
 * values, and code such as SNMPObject casts them to and from int. Changing a value therefore
 * changes what those casts produce.
 */
namespace nsoftware.IPWorksSSNMP {
	public enum MibbrowserNodeAccess
	{
		accUnknown = 0,
		accNoAccess = 1,
		accReadOnly = 2,
		accReadCreate = 3,
		accReadWrite = 4,
		accWriteOnly = 5,
		accForNotify = 6,
	}
	

	
	public enum MibbrowserNodeSyntaxes
	{
		stxBoolean = 1,
		stxInteger = 2,
		stxBitString = 3,
		stxOctetString = 4,
		stxNull = 5,
		stxObjectId = 6,
		stxEnumerated = 10,
		stxSequenceOf = 15,
		stxSequence = 16,
		stxSet = 17,
		stxChoice = 18,
		stxNetworkAddress = 21,
		stxIpAddress = 64,
		stxCounter = 65,
		stxGauge = 66,
		stxTimeTicks = 67,
		stxOpaque = 68,
		stxNSAP = 69,
		stxCounter64 = 70,
		stxUInteger = 71,
		stxUnknown = 59,
	}
	

	
	public enum MibbrowserNodeTypes
	{
		mcrObjectType = 0,
		mcrObjectIdentity = 1,
		mcrModuleIdentity = 2,
		mcrNotificationType = 3,
		mcrTrapType = 4,
		mcrObjectGroup = 5,
		mcrNotificationGroup = 6,
		mcrCompliance = 7,
		mcrCapabilities = 8,
	}
	

	
	/// <summary>
	/// These values match the ASN.1 BER tag bytes that SNMP uses: universal 0x02 to 0x06,
	/// application 0x40 to 0x47, and context-specific 0x80 to 0x82 for the exception values.
	/// </summary>
	public enum SNMPObjectTypes
	{
		otInteger = 0x02,
		otOctetString = 0x04,
		otNull = 0x05,
		otObjectId = 0x06,
		otIPAddress = 0x40,
		otCounter32 = 0x41,
		otGauge32 = 0x42,
		otTimeTicks = 0x43,
		otOpaque = 0x44,
		otNSAP = 0x45,
		otCounter64 = 0x46,
		otUnsignedInteger32 = 0x47,
		otNoSuchObject = 0x80,
		otNoSuchInstance = 0x81,
		otEndOfMibView = 0x82,
		// The names 026_SelveLixSensors uses for the same types.
		stTimetick = otTimeTicks,
		stObjectid = otObjectId,
		stAsciistring = otOctetString,
	}
	

	
	public enum SnmpagentSNMPVersions
	{
		snmpverV1 = 0x0001,
		snmpverV2c = 0x0002,
		snmpverV3 = 0x0003,
	}
	

	
	public enum SnmpmgrAuthenticationProtocols
	{
		authpHMACMD596 = 1,
		authpHMACSHA96 = 2,
		authpHMAC192SHA256 = 3,
	}
	

	
	public enum SnmpmgrEncryptionAlgorithms
	{
		encraDES = 1,
		encraAES = 2,
		encra3DES = 3,
		encraAES192 = 4,
		encraAES256 = 5,
	}
	

	
	public enum SnmpmgrSNMPVersions
	{
		snmpverV1 = 0x0001,
		snmpverV2c = 0x0002,
		snmpverV3 = 0x0003,
	}
}
