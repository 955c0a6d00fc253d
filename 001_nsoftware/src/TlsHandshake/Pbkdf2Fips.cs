/*
 * Derives a key with PBKDF2 through CNG, for use in FIPS-compliant mode. The HMAC name is matched
 * exactly, so "HMACSHA256" passes but "hmacsha256" throws. The matching CNG algorithm name is
 * turned into a handle through the shared SyncLock's _ivI. The native call fills a buffer of the
 * requested length, and a non-zero status throws MailException 1005.
 */
using TlsHandshake;

namespace TlsHandshake
{
	internal class Pbkdf2Fips
	{
		public static byte[] DeriveKey(int iterations, string hashName, byte[] password, byte[] salt, int length)
		{
			string algorithm;

			if ("HMACSHA1" == hashName)
			{
				algorithm = NCryptConstants._VLh;
			}
			else if ("HMACSHA384" == hashName)
			{
				algorithm = NCryptConstants._2fB;
			}
			else if ("HMACSHA256" == hashName)
			{
				algorithm = NCryptConstants._O0;
			}
			else if ("HMACSHA512" == hashName)
			{
				algorithm = NCryptConstants._VAi;
			}
			else
			{
				throw new System.Security.Cryptography.CryptographicException("Unsupported PBKDF2 hash algorithm in FIPS compliant mode: " + hashName);
			}
			// The output buffer has exactly the requested length, and the native call writes the
			// derived bytes into it.
			byte[] derivedKey = new byte[length];
			int status = NCryptConstants._SUH(Pbkdf2Fips._syncLock._ivI(algorithm), password, password.Length, salt, salt.Length, iterations, derivedKey, length, 0);
			if (status != 0)
			{
				throw new MailException(1005, "Derive Key Error: " + status.ToString());
			}
			return derivedKey;
		}

		private static SyncLock _syncLock = new SyncLock();
	}
}
