/*
 * Lists the SNMP message actions as members numbered 0 to 7.
 */
namespace nsoftware.IPWorks {

	public enum SnmpActions {
		/// <summary>
		/// Zero is reset, not an idle member, so a default-initialized field of this type reads as
		/// snmpReset.
		/// </summary>
		snmpReset = 0,
		snmpSendGetRequest = 1,
		snmpSendGetNextRequest = 2,
		snmpSendSetRequest = 3,
		snmpSendGetResponse = 4,
		snmpSendTrap = 5,
		snmpSendGetBulkRequest = 6,
		snmpSendInformRequest = 7
	}

}
