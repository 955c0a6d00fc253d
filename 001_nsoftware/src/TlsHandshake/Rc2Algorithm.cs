/*
 * Describes a cipher with a fixed 64-bit block that defaults to CBC and no padding, and generates
 * random keys and IVs sized from those settings.
 */
using System.Security.Cryptography;

namespace TlsHandshake
{
	internal class Rc2Algorithm : BlockCipherBase
	{
		public Rc2Algorithm()
			: base()
		{
			// Keys may be 112 to 128 bits in 8-bit steps, or from 8 bits when short keys are
			// allowed.
			LegalKeySizesValue = new KeySizes[] { new KeySizes(LicenseChecker.AllowShortKeys ? 8 : 112, 128, 8) };
			LegalBlockSizesValue = new KeySizes[] { new KeySizes(64, 64, 0) };
			this.BlockSizeValue = 64;
			this.FeedbackSizeValue = 64;
			this.KeySizeValue = 64;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;
		}
		public override void GenerateKey()
		{
			// KeySizeValue is in bits, so the default of 64 gives 8 random bytes.
			SetKeyValue(SecureRandomSource.GenerateRandomBytes(KeySizeValue / 8));
		}

		public override void GenerateIV()
		{
			// An IV is one block: 64 / 8 = 8 bytes.
			SetIVValue(SecureRandomSource.GenerateRandomBytes(BlockSizeValue / 8));
		}

		public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
		{
			return new DesDecryptor(key, iv, ModeValue, PaddingValue, FeedbackSizeValue);
		}

		public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
		{
			return new DesEncryptor(key, iv, ModeValue, PaddingValue, FeedbackSizeValue);
		}
	}
}
