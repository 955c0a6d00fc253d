/*
 * Describes RC4 through the framework's SymmetricAlgorithm API: key and block size limits, random
 * key and IV generation, and transforms that can only be created while RC4 is permitted.
 */
using System.Security.Cryptography;

namespace TlsHandshake
{
	internal class Rc4Algorithm : BlockCipherBase
	{
		public Rc4Algorithm()
			: base()
		{
			// Keys run up to 2048 bits in byte steps, and the floor is 112 bits unless short keys
			// are allowed, which lowers it to 8.
			LegalKeySizesValue = new KeySizes[] { new KeySizes(LicenseChecker.AllowShortKeys ? 8 : 112, 2048, 8) };
			LegalBlockSizesValue = new KeySizes[] { new KeySizes(8, 2048, 8) };
			this.BlockSizeValue = 64;
			this.FeedbackSizeValue = 64;
			this.KeySizeValue = 128;
			PaddingValue = PaddingMode.None;
		}

		public override void GenerateKey()
		{
			// The default 128-bit key gives 16 random bytes.
			SetKeyValue(SecureRandomSource.GenerateRandomBytes(KeySizeValue / 8));
		}

		public override void GenerateIV()
		{
			SetIVValue(SecureRandomSource.GenerateRandomBytes(BlockSizeValue / 8));
		}

		public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
		{
			// The check runs each time a transform is created, so transforms made earlier keep
			// working.
			if(!LicenseChecker.AllowRc4)
				throw new CryptographicException("RC4 is deprecated.");
			return new Rc4Decryptor(key, iv, ModeValue, PaddingValue);
		}

		public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
		{
			if(!LicenseChecker.AllowRc4)
				throw new CryptographicException("RC4 is deprecated.");
			return new Rc4Encryptor(key, iv, ModeValue, PaddingValue);
		}
	}
}
