/*
 * Holds one keyed BLAKE2b or BLAKE2s hash chosen by name, feeds it data in pieces and keeps the
 * digest once the final piece is processed. InitializeHash must run first, because the other
 * methods use the hash object it creates.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;

namespace AeadCipher
{
	internal class Blake2HashWrapper
	{
		private HashAlgorithm hashAlgorithm;

		private byte[] hashValue = new byte[0];

		public void InitializeHash(string name, byte[] key, int outputSize)
		{
			string text = name.ToLower(CultureInfo.InvariantCulture);
			// The name comparison ignores case, and any name other than blake2b or blake2s throws.
			if (text.Equals("blake2b"))
			{
				this.hashAlgorithm = new Blake2BHash(key, outputSize);
			}
			else
			{
				if (!text.Equals("blake2s"))
				{
					throw new CryptographicException("Could not create hash algorithm: \"" + name + "\" not supported.");
				}
				this.hashAlgorithm = new Blake2sHasher(key, outputSize);
			}
			this.hashAlgorithm.Initialize();
		}

		public void UpdateHash(byte[] data, int offset, int count, bool final)
		{
			if (final)
			{
				this.hashAlgorithm.TransformFinalBlock(data, offset, count);
				this.hashValue = this.hashAlgorithm.Hash;
				return;
			}
			// A null output buffer tells HashAlgorithm not to copy the input anywhere.
			this.hashAlgorithm.TransformBlock(data, offset, count, null, 0);
		}

		public void ResetHash()
		{
			this.hashAlgorithm.Initialize();
			// After a reset, GetHashValue returns an empty array until the next final update.
			this.hashValue = new byte[0];
		}

		public byte[] GetHashValue()
		{
			return this.hashValue;
		}

		public IChainedWriter CreateHandle()
		{
			// The handle is built without any reference to this wrapper's hash.
			return new Blake2Handle();
		}
	}
}
