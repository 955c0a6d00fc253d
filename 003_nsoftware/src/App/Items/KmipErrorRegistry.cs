/*
 * Registers the four KMIP error messages with SBErrors for codes 0x1400001 to 0x1400004.
 */
using SBErrors;

namespace App.Items
{
	internal class KmipErrorRegistry
	{
		/// <summary>List of error messages</summary>
		public static readonly string[] KmipErrorMessages = new string[] { "KMIP request failed", "The input file does not exist", "Unsupported key algorithm", "Invalid key" };

		public static void RegisterKmipErrors()
		{
			SBErrors.__Global.RegisterErrors(KmipErrorMessages, 0x1400001, 0x1400004);
		}
	}
}
