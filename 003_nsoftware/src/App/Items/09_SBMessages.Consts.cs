/*
 * Mail error codes 0x1500001 to 0x1500003. FIRST and LAST bound the range that MailErrorRegistry
 * registers messages for.
 */
namespace App.Items
{
	/// <summary> Error codes</summary>
	public class MailErrors
	{
		public const int SB_ERROR_MAIL_ASSEMBLY_FAILED = 0x1500001;
		public const int SB_ERROR_MAIL_PARSING_FAILED = 0x1500002;
		public const int SB_ERROR_MAIL_NO_DECRYPTION_CERTIFICATE = 0x1500003;
		public const int SB_ERROR_MAIL_FIRST = 0x1500001;
		public const int SB_ERROR_MAIL_LAST = 0x1500003;
	}
}
