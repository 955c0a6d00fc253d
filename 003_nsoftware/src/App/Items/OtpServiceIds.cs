/*
 * OTP service identifiers: a base of 0x1200, with the user, user manager, client and server at
 * 0x1201 to 0x1204.
 */
namespace App.Items
{
	/// <summary> Service names</summary>
	public class OtpServiceIds
	{
		public const int SB_SA_ID_OTP_BASE = 0x1200;
		public const int SB_SA_ID_OTP_USER = 0x1201;
		public const int SB_SA_ID_OTP_USER_MANAGER = 0x1202;
		public const int SB_SA_ID_OTP_CLIENT = 0x1203;
		public const int SB_SA_ID_OTP_SERVER = 0x1204;
	}
}
