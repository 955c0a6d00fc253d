/*
 * Integer identifiers for office-document agents, numbered consecutively from the base value 4352
 * up to 4359 for the quick signer.
 */
namespace Core
{
	public class OfficeAgentIds
	{
		public const int SB_SA_ID_OFFICE_BASE = 4352;
		public const int SB_SA_ID_OFFICE_SIGNATURE = 4353;
		public const int SB_SA_ID_OFFICE_SIGNEDPART = 4354;
		public const int SB_SA_ID_OFFICE_SIGNER = 4355;
		public const int SB_SA_ID_OFFICE_VERIFIER = 4356;
		public const int SB_SA_ID_OFFICE_ENCRYPTOR = 4357;
		public const int SB_SA_ID_OFFICE_DECRYPTOR = 4358;
		public const int SB_SA_ID_OFFICE_QUICK_SIGNER = 4359;
	}
}
