/*
 * PDF service identifiers: a base of 0x800, with services numbered 0x801 through 0x806.
 */
namespace App.Items
{
	/// <summary> Service names</summary>
	public class PdfServiceIds
	{
		public const int SB_SA_ID_PDF_BASE = 0x800;
		public const int SB_SA_ID_PDF_SIGNATURE = 0x801;
		public const int SB_SA_ID_PDF_SIGNER = 0x802;
		public const int SB_SA_ID_PDF_VERIFIER = 0x803;
		public const int SB_SA_ID_PDF_PERMISSIONS = 0x804;
		public const int SB_SA_ID_PDF_ENCRYPTOR = 0x805;
		public const int SB_SA_ID_PDF_DECRYPTOR = 0x806;
	}
}
