/*
 * Defines the single OTP error code, so the first and last bounds coincide.
 */
namespace Core
{
	public class OtpErrorCodes
	{
		public const int SB_ERROR_OTP_USER_NOT_FOUND = 25165825;

		public const int SB_ERROR_OTP_FIRST = 25165825;

		public const int SB_ERROR_OTP_LAST = 25165825;
	}
}
