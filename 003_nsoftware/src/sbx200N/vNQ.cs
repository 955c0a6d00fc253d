/*
 * Maps a hash name (SHA1, SHA256 or SHA512, in any letter case) to the matching HMAC algorithm
 * constant that the OTP client and server objects use. Any other name is reported through Di.w,
 * and if that call returns, the SHA1 default is returned.
 */
using SBUtils;

namespace sbx200N
{
	public class vNQ
	{
		private const int HashHmacSha1 = 29441;
		private const int HashHmacSha256 = 29443;
		private const int HashHmacSha512 = 29445;

		public static int b(string name)
		{
			int result = HashHmacSha1;
			if (SBStrUtils.__Global.StringEquals(name, "SHA1", true))
			{
				result = HashHmacSha1;
			}
			else
			{
				if (SBStrUtils.__Global.StringEquals(name, "SHA256", true))
				{
					result = HashHmacSha256;
				}
				else
				{
					if (SBStrUtils.__Global.StringEquals(name, "SHA512", true))
					{
						result = HashHmacSha512;
					}
					else
					{
						Di.w(1048577, "Unsupported hash algorithm");
					}
				}
			}
			return result;
		}
	}
}
