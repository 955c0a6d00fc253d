/*
 * Turns a hash algorithm name into its numeric code. SHA1 is also the starting value, and
 * unsupported names raise error 0x100001.
 */
using SBStrUtils;

namespace App.Items
{
	public class HashAlgorithms
	{
		public static int GetHashAlgorithmCode(string algorithm)
		{
			int code = 29441;
			if (SBStrUtils.__Global.StringEquals(algorithm, "SHA1", true))
			{
				code = 29441;
			}
			else if (SBStrUtils.__Global.StringEquals(algorithm, "SHA256", true))
			{
				code = 29443;
			}
			else if (SBStrUtils.__Global.StringEquals(algorithm, "SHA512", true))
			{
				code = 29445;
			}
			else
			{
				// If RaiseError returns instead of throwing, the SHA1 code set at the start is
				// returned.
				ApiHelper.RaiseError(0x100001, "Unsupported hash algorithm");
			}
			return code;
		}
	}
}
