/*
 * Names the SNMP object types by explicit numeric codes.
 */
namespace nsoftware.IPWorks {

	public enum SnmpObjTypes {
		/// <summary>
		/// The values are not contiguous: 2 and 4–6, then 64–71. A cast from an int such as 3
		/// succeeds at run time but matches no named member.
		/// </summary>
		otInteger = 2,
		otOctetString = 4,
		otNull = 5,
		otObjectId = 6,
		otIPAddress = 64,
		otCounter32 = 65,
		otGauge32 = 66,
		otTimeTicks = 67,
		otOpaque = 68,
		otNSAP = 69,
		otCounter64 = 70,
		otUnsignedInteger32 = 71
	}

}
