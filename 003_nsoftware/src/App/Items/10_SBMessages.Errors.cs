/*
 * Registers the three mail error messages with SBErrors for codes 0x1500001 to 0x1500003, one
 * message for each code.
 */
using SBErrors;

namespace App.Items
{
	internal class MailErrorRegistry
	{
		/// <summary>List of error messages</summary>
		public static readonly string[] MailErrorMessages = new string[] { "Failed to assemble the mail message", "Failed to parse the mail message", "No decryption certificate found" };

		public static void RegisterMailErrors()
		{
			SBErrors.__Global.RegisterErrors(MailErrorMessages, 0x1500001, 0x1500003);
		}
	}
}
