/*
 * Base class for authenticated ciphers that holds the associated data, authentication tag, tag
 * length and IV for a subclass, and maps algorithm names to the ids 0 and 1. Every CreateEncryptor
 * and CreateDecryptor overload ends in the abstract CreateEncryptorCore or CreateDecryptorCore and
 * passes the stored associated data; decryptors also get the stored tag. These values are read
 * when a transform is created, so they have to be set before then.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;

namespace AeadCipher
{
	internal abstract class AeadAlgorithm : SymmetricAlgorithmBase
	{
		public const int ProviderCode = 2001;

		public const int AesGcmId = 0;

		public const int ChaChaId = 1;

		public const int UnknownId = 2;

		public const string AesGcmName = "AES-GCM";

		public const string ChaCha20Poly1305Name = "CHACHA20-POLY1305";

		public const string InvalidName = "Invalid";

		/// <summary>
		/// SetAuthTag stores the caller's array without copying it, and every decryptor created
		/// afterwards receives it.
		/// </summary>
		protected byte[] AuthTag = new byte[0];

		private byte[] associatedData = new byte[0];

		/// <summary>
		/// Tag length in bits. Zero means none was set, and SetTagLength accepts zero without
		/// validation.
		/// </summary>
		private int tagLength;

		/// <summary>
		/// IsValidTagSize checks tag lengths against these ranges, so this must be assigned before
		/// a nonzero tag length is set or the loop dereferences null.
		/// </summary>
		protected KeySizes[] LegalKeySizes;

		public virtual void SetAssociatedData(byte[] data)
		{
			// Clones the array, so later changes by the caller do not alter the data given to
			// transforms.
			this.associatedData = (byte[])data.Clone();
		}

		public virtual byte[] GetAssociatedData()
		{
			return this.associatedData;
		}

		public virtual void SetAuthTag(byte[] tag)
		{
			this.AuthTag = tag;
		}

		public virtual byte[] GetAuthTag()
		{
			return this.AuthTag;
		}

		public virtual int GetTagLength()
		{
			return this.tagLength;
		}

		public virtual void SetTagLength(int length)
		{
			// Example: with one range 96..128 step 8, a length of 104 passes and 100 throws.
			if (length != 0 && !this.IsValidTagSize(length))
			{
				throw new CryptographicException("Tag length is not valid.");
			}
			this.tagLength = length;
		}

		public override void SetIv(byte[] iv)
		{
			base.IVValue = (byte[])iv.Clone();
		}

		public virtual bool TrySetNonce(byte[] nonce)
		{
			// The length is checked in bits, so a 12-byte nonce is tested as 96. The base check
			// accepts any length.
			if (this.IsValidNonceLength(nonce.Length * 8))
			{
				base.IVValue = (byte[])nonce.Clone();
				return true;
			}
			return false;
		}

		public override ICryptoTransform CreateEncryptor()
		{
			// Only this overload creates a key when none is set. CreateDecryptor passes a null key
			// on.
			if (base.KeyValue == null)
			{
				base.GenerateKey();
			}
			return this.BuildEncryptor(base.KeyValue, base.IVValue, this.associatedData);
		}

		public override ICryptoTransform CreateDecryptor()
		{
			return this.BuildDecryptor(base.KeyValue, base.IVValue, this.associatedData);
		}

		public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
		{
			return this.CreateEncryptorCore(key, iv, this.associatedData);
		}

		public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
		{
			return this.CreateDecryptorCore(key, iv, this.associatedData, this.AuthTag);
		}

		public IDecryptor BuildEncryptor(byte[] key, byte[] iv, byte[] data)
		{
			return this.CreateEncryptorCore(key, iv, data);
		}

		public IDecryptor BuildDecryptor(byte[] key, byte[] iv, byte[] data)
		{
			return this.CreateDecryptorCore(key, iv, data, this.AuthTag);
		}

		private bool IsValidTagSize(int size)
		{
			for (int i = 0; i < this.LegalKeySizes.Length; i++)
			{
				KeySizes keySizes = this.LegalKeySizes[i];
				// Steps each range by SkipSize; a range with SkipSize zero holds only MinSize.
				for (int j = keySizes.MinSize; j <= keySizes.MaxSize; j += keySizes.SkipSize)
				{
					if (j == size)
					{
						return true;
					}
					if (keySizes.SkipSize == 0)
					{
						break;
					}
				}
			}
			return false;
		}

		protected virtual bool IsValidNonceLength(int bits)
		{
			return true;
		}

		public static int ParseAlgorithm(string name)
		{
			// Matching ignores case: "aes-gcm" becomes "AES-GCM" and returns 0, the value of
			// AesGcmId.
			name = name.ToUpper(CultureInfo.InvariantCulture);
			if (AeadAlgorithm.AesGcmName.Equals(name))
			{
				return 0;
			}
			if (AeadAlgorithm.ChaCha20Poly1305Name.Equals(name))
			{
				return 1;
			}
			throw new CryptographicException("Cryptographic algorithm " + name + " is not supported.");
		}

		public static string GetAlgorithmName(int id)
		{
			// Any id other than 0 or 1, including UnknownId, yields InvalidName.
			if (id == 0)
			{
				return AeadAlgorithm.AesGcmName;
			}
			if (id == 1)
			{
				return AeadAlgorithm.ChaCha20Poly1305Name;
			}
			return AeadAlgorithm.InvalidName;
		}

		public abstract IDecryptor CreateEncryptorCore(byte[] key, byte[] iv, byte[] data);

		public abstract IDecryptor CreateDecryptorCore(byte[] key, byte[] iv, byte[] data, byte[] tag);
	}
}
