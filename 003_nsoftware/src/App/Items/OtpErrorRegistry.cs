/*
 * Registers the single OTP error message for code 0x1800001, which is both the first and last
 * code.
 */
using SBErrors;

namespace App.Items
{
	internal class OtpErrorRegistry
	{
		/// <summary>List of error messages</summary>
		public static readonly string[] OtpErrorMessages = new string[] { "User not found" };

		public static void RegisterOtpErrors()
		{
			SBErrors.__Global.RegisterErrors(OtpErrorMessages, 0x1800001, 0x1800001);
		}
	}
}
