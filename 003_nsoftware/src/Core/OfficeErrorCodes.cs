/*
 * Integer error codes for office-document operations, numbered consecutively from 24117249 through
 * 24117258.
 */
namespace Core
{
	public class OfficeErrorCodes
	{
		public const int SB_ERROR_OFFICE_INPUTFILE_NOT_EXISTS = 24117249;
		public const int SB_ERROR_OFFICE_UNSUPPORTED_DOCUMENT_FORMAT = 24117250;
		public const int SB_ERROR_OFFICE_DOCUMENT_NOT_SIGNABLE = 24117251;
		public const int SB_ERROR_OFFICE_DOCUMENT_NOT_SIGNED = 24117252;
		public const int SB_ERROR_OFFICE_DOCUMENT_ENCRYPTED = 24117253;
		public const int SB_ERROR_OFFICE_DOCUMENT_NOT_ENCRYPTABLE = 24117254;
		public const int SB_ERROR_OFFICE_DOCUMENT_NOT_ENCRYPTED = 24117255;
		public const int SB_ERROR_OFFICE_DOCUMENT_UNKNOWN_ENCRYPTION = 24117256;
		public const int SB_ERROR_OFFICE_INVALID_PASSWORD = 24117257;
		public const int SB_ERROR_OFFICE_SIGNATURE_NOT_FOUND = 24117258;
		/// <summary>
		/// FIRST and LAST mark the inclusive range of the codes above, so a code c belongs here
		/// when FIRST &lt;= c &lt;= LAST.
		/// </summary>
		public const int SB_ERROR_OFFICE_FIRST = 24117249;
		public const int SB_ERROR_OFFICE_LAST = 24117258;
	}
}
