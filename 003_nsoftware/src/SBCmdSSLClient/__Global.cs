/*
 * The invalid-reply code adds the facility base, the error flag and one: 0x28801.
 */
namespace SBCmdSSLClient
{
	public static class __Global
	{
		public const int ERROR_FACILITY_CMDSSL = 0x28000, ERROR_CMDSSL_ERROR_FLAG = 0x800;
		public const int SB_CMDSSL_ERROR_INVALID_REPLY = ERROR_FACILITY_CMDSSL + ERROR_CMDSSL_ERROR_FLAG + 1; /*invalid reply from server*/
	}
}
