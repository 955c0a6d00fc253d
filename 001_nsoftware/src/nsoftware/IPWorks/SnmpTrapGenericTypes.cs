/*
 * Names the generic trap types as members numbered 0 to 6.
 */
namespace nsoftware.IPWorks {

	public enum SnmpTrapGenericTypes {
		tgtColdStart = 0,
		tgtWarmStart = 1,
		tgtLinkDown = 2,
		tgtLinkUp = 3,
		tgtAuthenticationFailure = 4,
		tgtEGPNeighborLoss = 5,
		/// <summary>
		/// Enterprise-specific is the highest value, at 6.
		/// </summary>
		tgtEnterpriseSpecific = 6
	}

}
