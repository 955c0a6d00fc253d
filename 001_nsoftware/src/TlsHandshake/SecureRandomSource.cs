/*
 * Supplies random bytes from one of three shared generators, each created lazily: a Hash_DRBG
 * generator when the RNG mode setting is 2, a platform generator in FIPS mode, and another
 * platform generator otherwise. Each shared instance is set up on first use under a lock with a
 * second null check, so concurrent first callers create it only once. Requests that cover part of
 * a buffer are filled through a temporary array of the clamped length.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.IO;

namespace TlsHandshake
{
	internal class SecureRandomSource 
	{
		/// <summary>
		/// This clears only the default instance, and the next FillRandom call on the default path
		/// creates a fresh platform generator.
		/// </summary>
		public static void ResetSharedGenerator() 
		{
			defaultInstance.generator = null;
		}

		protected bool IsUninitialized()
		{
			return generator == null;
		}

		public void FillNonZero(byte[] buffer, int offset, int count)
		{
			if(buffer == null || count == 0)
				return;

			// A request for the whole buffer is filled directly, with no copy.
			if(offset == 0 && count == buffer.Length) 
			{
				generator.GetNonZeroBytes(buffer);
				return;
			}

			// The count is clamped to the room after offset: a 10-byte buffer with offset 4 and
			// count 8 fills 6 bytes, at indexes 4 to 9.
			count = System.Math.Min(count, buffer.Length - offset);
			var by = new byte[count];
			generator.GetNonZeroBytes(by);
			Array.Copy(by,0,buffer,offset,count);
		}

		private void Fill(byte[] buffer, int offset, int count)
		{
			if(buffer == null || count == 0)
				return;

			if(offset == 0 && count == buffer.Length) 
			{
				generator.GetBytes(buffer);
				return;
			}

			count = System.Math.Min(count, buffer.Length - offset);
			var by = new byte[count];
			generator.GetBytes(by);
			Array.Copy(by,0,buffer,offset,count);
		}

		public void SelectAlgorithm(string algorithm)
		{
			// The match ignores case under the invariant culture, and any other name selects the
			// platform generator.
			if(algorithm.ToLower(CultureInfo.InvariantCulture).Equals("hash_drbg"))
			{
				if (LicenseChecker.IsFipsMode)
					throw new MailException("Hash_DRBG is not supported in FIPS mode.");

				try
				{
					generator = new HashDrbgGenerator();
				} 
				catch(CryptographicException)
				{
				}
			}
			else
			{
				generator = RandomNumberGenerator.Create();
			}
		}

		private RandomNumberGenerator generator;
		public const string RngAlgorithmName = "rng";
		public const string HashDrbgAlgorithmName = "hash_drbg";

		public static byte[] GenerateRandomBytes(int length)
		{
			byte[] o = new byte[length];
			FillRandom(o,0,length);
			return o;
		}

		public static void FillRandom (byte[] buffer, int offset, int count)
		{
			// Mode 2 is checked first, and in FIPS mode its check throws rather than falling back
			// to the FIPS generator.
			if(LicenseChecker.RngMode == 2)
			{
				if (LicenseChecker.IsFipsMode)
					throw new MailException("Hash_DRBG is not supported in FIPS mode.");

				if(hashDrbgInstance.IsUninitialized())
				{
					// The outer test skips the lock once a generator exists, and the inner test
					// stops a thread that waited on the lock from replacing the generator.
					lock(hashDrbgInstance)
					{
						if(hashDrbgInstance.IsUninitialized())
							hashDrbgInstance.SelectAlgorithm(HashDrbgAlgorithmName);
					}
				}
				hashDrbgInstance.Fill(buffer,offset,count);
			}
			else if (LicenseChecker.IsFipsMode)
			{
				if(fipsInstance.IsUninitialized())
				{
					lock(fipsInstance)
					{
						if(fipsInstance.IsUninitialized())
							fipsInstance.SelectAlgorithm(RngAlgorithmName);
					}
				}
				fipsInstance.Fill(buffer,offset,count);
			}
			else
			{
				if(defaultInstance.IsUninitialized())
				{
					lock(defaultInstance)
					{
						if(defaultInstance.IsUninitialized())
							defaultInstance.SelectAlgorithm(RngAlgorithmName);
					}
				}
				defaultInstance.Fill(buffer,offset,count);
			}
		}

		private static readonly SecureRandomSource defaultInstance = new SecureRandomSource();
		private static readonly SecureRandomSource fipsInstance = new SecureRandomSource();
		private static readonly SecureRandomSource hashDrbgInstance = new SecureRandomSource();
	}
}
