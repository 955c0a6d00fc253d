/*
 * PDF error codes: twelve consecutive values from 0x1900001 to 0x190000C. FIRST and LAST mark the
 * ends of that range, so a new code must extend LAST to keep the bounds covering every code.
 */
namespace App.Items
{
	/// <summary> Error codes</summary>
	public class PdfErrors
	{
		public const int SB_ERROR_PDF_INPUTFILE_NOT_EXISTS = 0x1900001;
		public const int SB_ERROR_PDF_ENCRYPTED = 0x1900002;
		public const int SB_ERROR_PDF_NOT_ENCRYPTED = 0x1900003;
		public const int SB_ERROR_PDF_UNKNOWN_ENCRYPTION_TYPE = 0x1900004;
		public const int SB_ERROR_PDF_INVALID_PASSWORD = 0x1900005;
		public const int SB_ERROR_PDF_DECRYPTION_FAILED = 0x1900006;
		public const int SB_ERROR_PDF_SIGNED = 0x1900007;
		public const int SB_ERROR_PDF_NOT_SIGNED = 0x1900008;
		public const int SB_ERROR_PDF_INAPPROPRIATE_SIGNATURE = 0x1900009;
		public const int SB_ERROR_PDF_NOT_SUPPORTED = 0x190000A;
		public const int SB_ERROR_PDF_NO_TIMESTAMP_SERVER = 0x190000B;
		public const int SB_ERROR_PDF_READONLY = 0x190000C;
		/// <summary>
		/// FIRST and LAST equal the first and last codes above.
		/// </summary>
		public const int SB_ERROR_PDF_FIRST = 0x1900001;
		public const int SB_ERROR_PDF_LAST = 0x190000C;
	}
}
