/*
 * Office service identifiers: a base of 0x1100, with each service numbered base plus 1 through
 * base plus 7.
 */
namespace App.Items
{
	/// <summary> Service names</summary>
	public class OfficeServiceIds
	{
		public const int SB_SA_ID_OFFICE_BASE = 0x1100;
		public const int SB_SA_ID_OFFICE_SIGNATURE = 0x1101;
		public const int SB_SA_ID_OFFICE_SIGNEDPART = 0x1102;
		public const int SB_SA_ID_OFFICE_SIGNER = 0x1103;
		public const int SB_SA_ID_OFFICE_VERIFIER = 0x1104;
		public const int SB_SA_ID_OFFICE_ENCRYPTOR = 0x1105;
		public const int SB_SA_ID_OFFICE_DECRYPTOR = 0x1106;
		public const int SB_SA_ID_OFFICE_QUICK_SIGNER = 0x1107;
	}
}
