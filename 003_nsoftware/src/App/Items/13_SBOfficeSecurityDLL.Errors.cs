/*
 * Registers ten Office error messages with SBErrors. The range 24117249 to 24117258 is 0x1700001
 * to 0x170000A, the same codes OfficeErrors declares, so the array holds one entry per code.
 */
using SBErrors;

namespace App.Items
{
	internal class OfficeErrorRegistry
	{
		/// <summary>List of error messages</summary>
		public static readonly string[] OfficeErrorMessages = new string[] { "The input file does not exist", "Unsupported document format", "The document cannot be signed", "", "The document is already encrypted", "The document cannot be encrypted", "The document is not encrypted", "Unsupported encryption type", "Invalid password", "No signature found to complete the asynchronous signing" };

		public static void RegisterOfficeErrors()
		{
			SBErrors.__Global.RegisterErrors(OfficeErrorMessages, 24117249, 24117258);
		}
	}
}
