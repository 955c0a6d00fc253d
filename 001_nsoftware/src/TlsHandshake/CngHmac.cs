using System;
using System.Runtime.ConstrainedExecution;
using System.Security.Cryptography;

using TlsHandshake;

namespace TlsHandshake
{
	internal class CngHmac : IStreamAdapter
	{
		private KeyedHashAlgorithm _hmac;

		/// <summary>
		/// Any earlier algorithm is dropped first, so a failed call leaves _hmac null and throws.
		/// </summary>
		public void WriteEntry(string algorithm, byte[] key)
		{
			_hmac = null;
			string name = algorithm.ToLower();
			// The name is lowercased first, so "HMACSHA1" also matches.
			if (name.Equals("hmacsha1"))
			{
				_hmac = new HMACSHA1();
			}
			// The SHA-2 CNG variants are offered only when LicenseChecker._Q0H is true and the OS
			// major version is above 5 and not WinCE; otherwise only HMAC-SHA1 works.
			if (LicenseChecker._Q0H())
			{
				if ((Environment.OSVersion.Version.Major > 5) && (Environment.OSVersion.Platform != PlatformID.WinCE))
				{
					if (name.Equals("hmacsha256"))
					{
						_hmac = new CngHmacSha256();
					}
					if (name.Equals("hmacsha384"))
					{
						_hmac = new CngHmacSha384();
					}
					if (name.Equals("hmacsha512"))
					{
						_hmac = new CngHmacSha512();
					}
				}
			}
			if (_hmac == null)
			{
				throw new CryptographicException("Could not create keyed hash algorithm: \"" + algorithm + "\" not supported.");
			}
			_hmac.Key = key;
			_hmac.Initialize();
		}

		/// <summary>
		/// The digest is stored only when a final block is written; ReadBuffer returns an empty
		/// array until then.
		/// </summary>
		public void WriteBlock(byte[] buffer, int offset, int count, bool isFinal)
		{
			if (isFinal)
			{
				_hmac.TransformFinalBlock(buffer, offset, count);
				_hash = _hmac.Hash;
			}
			else
			{
				_hmac.TransformBlock(buffer, offset, count, null, 0);
			}
		}

		/// <summary>
		/// Re-initializes the same keyed instance so it can hash a new message with the same key.
		/// </summary>
		public void Finish()
		{
			_hmac.Initialize();
		}

		public byte[] ReadBuffer()
		{
			return _hash;
		}

		private byte[] _hash = new byte[0];
	}
}
