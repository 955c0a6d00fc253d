/*
 * Names the SNMP version choices, with the default at zero.
 */
namespace nsoftware.IPWorks {

	public enum SnmpSNMPVersions {
		snmpverDefault = 0,
		snmpverV1 = 1,
		snmpverV2c = 2
	}

}
