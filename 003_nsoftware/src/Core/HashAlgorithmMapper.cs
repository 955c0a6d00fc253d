/*
 * Maps SHA1, SHA256 or SHA512 to its numeric hash identifier; any other name raises error
 * 0x00100001.
 */
namespace Core
{
	public class HashAlgorithmMapper
	{
		public static int GetHashAlgorithmId(string algorithmName)
		{
			// Preset to the SHA1 value; for example, SHA256 overwrites it with 29443.
			int result = 29441;

			if (SBStrUtils.__Global.StringEquals(algorithmName, "SHA1", true))
				result = 29441;
			else
				if (SBStrUtils.__Global.StringEquals(algorithmName, "SHA256", true))
					result = 29443;
				else
					if (SBStrUtils.__Global.StringEquals(algorithmName, "SHA512", true))
						result = 29445;
					else
						ValueUtilities.ThrowWithCode(0x00100001, "Unsupported hash algorithm");

			return result;
		}
	}
}
