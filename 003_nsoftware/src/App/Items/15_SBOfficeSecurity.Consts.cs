/*
 * Office error codes: ten consecutive values from 0x1700001 to 0x170000A. SB_ERROR_OFFICE_FIRST
 * and SB_ERROR_OFFICE_LAST bound the range that OfficeErrorRegistry registers, written there in
 * decimal as 24117249 to 24117258.
 */
namespace App.Items
{
	/// <summary> Error codes</summary>
	public class OfficeErrors
	{
		public const int SB_ERROR_OFFICE_INPUTFILE_NOT_EXISTS = 0x1700001;
		public const int SB_ERROR_OFFICE_UNSUPPORTED_DOCUMENT_FORMAT = 0x1700002;
		public const int SB_ERROR_OFFICE_DOCUMENT_NOT_SIGNABLE = 0x1700003;
		public const int SB_ERROR_OFFICE_DOCUMENT_NOT_SIGNED = 0x1700004;
		public const int SB_ERROR_OFFICE_DOCUMENT_ENCRYPTED = 0x1700005;
		public const int SB_ERROR_OFFICE_DOCUMENT_NOT_ENCRYPTABLE = 0x1700006;
		public const int SB_ERROR_OFFICE_DOCUMENT_NOT_ENCRYPTED = 0x1700007;
		public const int SB_ERROR_OFFICE_DOCUMENT_UNKNOWN_ENCRYPTION = 0x1700008;
		public const int SB_ERROR_OFFICE_INVALID_PASSWORD = 0x1700009;
		public const int SB_ERROR_OFFICE_SIGNATURE_NOT_FOUND = 0x170000A;
		/// <summary>
		/// FIRST and LAST repeat the lowest and highest codes above, so any new code must move LAST
		/// as well.
		/// </summary>
		public const int SB_ERROR_OFFICE_FIRST = 0x1700001;
		public const int SB_ERROR_OFFICE_LAST = 0x170000A;
	}
}
