/*
 * Derives a key with PBKDF2 through a BCrypt algorithm handle, after turning an exact,
 * case-sensitive HMAC name into the matching SHA algorithm id.
 */
namespace CertificateTools {
	internal class Pbkdf2Fips {
		private static BCryptProviders _providers = new BCryptProviders();

		public static byte[] DeriveKeyPbkdf2Fips(int iterations, string algorithm, byte[] password, byte[] salt, int length) {
			// Only SHA hash algorithms are supported in FIPS compliant mode
			string algorithmId;
			if ("HMACSHA1" == algorithm)
				algorithmId = BCryptNative.Sha1Algorithm;
			else if ("HMACSHA384" == algorithm)
				algorithmId = BCryptNative.Sha384Algorithm;
			else if ("HMACSHA256" == algorithm)
				algorithmId = BCryptNative.Sha256Algorithm;
			else if ("HMACSHA512" == algorithm)
				algorithmId = BCryptNative.Sha512Algorithm;
			else
				throw new System.Security.Cryptography.CryptographicException("Unsupported PBKDF2 hash algorithm in FIPS compliant mode: " + algorithm);

			// The output length is exactly the requested byte count.
			byte[] key = new byte[length];
			int status = BCryptNative.DeriveKeyPbkdf2(_providers.GetAlgorithmHandle(algorithmId), password, password.Length, salt, salt.Length, iterations, key, length, 0);
			// Any nonzero status throws with code 1005 and the status in the message.
			if (status != 0) {
				throw new NativeException(1005, "Derive Key Error: " + status.ToString());
			}
			return key;
		}
	}
}
