// Authenticode OIDs (issue 21), named by SBAuthenticode and absent from the unit: the software publisher statement purposes.
namespace SBConstants
{
	public partial class __Global
	{
		public static readonly byte[] SB_OID_SPC_INDIVIDUAL_SP_KEY_PURPOSE = new byte[] { 0x2b, 0x06, 0x01, 0x04, 0x01, 0x82, 0x37, 0x02, 0x01, 0x15 }; // 1.3.6.1.4.1.311.2.1.21
		public static readonly byte[] SB_OID_SPC_COMMERCIAL_SP_KEY_PURPOSE = new byte[] { 0x2b, 0x06, 0x01, 0x04, 0x01, 0x82, 0x37, 0x02, 0x01, 0x16 }; // 1.3.6.1.4.1.311.2.1.22
	}
}
