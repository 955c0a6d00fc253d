/*
 * Builds a keyed hash from a case-insensitive name, streams data through it and keeps the final
 * digest. HMACSHA1 always uses the managed class. SHA-256, SHA-384 and SHA-512 resolve only when
 * FIPS mode is on, the OS major version is above 5 and the platform is not WinCE.
 */
using System;
using System.Security.Cryptography;

namespace CertificateTools {
	internal class CngHmac : IMessageDigest {
		private KeyedHashAlgorithm _algorithm = null;

		public void Update(string algorithm, byte[] key) {
			_algorithm = null;

			string name = algorithm.ToLower();
			if (name.Equals("hmacsha1"))
				_algorithm = new HMACSHA1();

			// We need to use the CNG versions as they are FIPS compliant
			if (ByteConstants.IsFipsEnabled() && Environment.OSVersion.Version.Major > 5 && Environment.OSVersion.Platform != PlatformID.WinCE) {
				if (name.Equals("hmacsha256"))
					_algorithm = new NativeHmacSha256();
				if (name.Equals("hmacsha384"))
					_algorithm = new NativeHmacSha384();
				if (name.Equals("hmacsha512"))
					_algorithm = new NativeHmacSha512();
			}

			// Unmatched names throw, as do SHA-2 names when the FIPS conditions above fail.
			if (_algorithm == null)
				throw new CryptographicException("Could not create keyed hash algorithm: \"" + algorithm + "\" not supported.");
			_algorithm.Key = key;
			_algorithm.Initialize();
		}

		public void UpdateRange(byte[] data, int offset, int count, bool final) {
			if (final) {
				_algorithm.TransformFinalBlock(data, offset, count);
				_digest = _algorithm.Hash;
			} else {
				// No output buffer is given, so data only updates the hash state.
				_algorithm.TransformBlock(data, offset, count, null, 0);
			}
		}

		/// <summary>
		/// Resets the algorithm state so the same key can hash new data; the stored digest is kept.
		/// </summary>
		public void CompleteDigest() {
			_algorithm.Initialize();
		}

		public byte[] GetDigest() {
			return _digest;
		}

		private byte[] _digest = new byte[0];
	}
}
