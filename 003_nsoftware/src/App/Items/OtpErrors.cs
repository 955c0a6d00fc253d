/*
 * OTP error codes: only one code, so FIRST and LAST are equal.
 */
namespace App.Items
{
	/// <summary> Error codes</summary>
	public class OtpErrors
	{
		public const int SB_ERROR_OTP_USER_NOT_FOUND = 0x1800001;
		public const int SB_ERROR_OTP_FIRST = 0x1800001;
		public const int SB_ERROR_OTP_LAST = 0x1800001;
	}
}
