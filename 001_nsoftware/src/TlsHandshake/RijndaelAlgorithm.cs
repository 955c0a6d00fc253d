/*
 * Configures Rijndael with 128-, 192- or 256-bit keys and blocks, defaulting to a 256-bit key, a
 * 128-bit block, CBC and no padding, and passes the current block size in bytes to each transform
 * it creates.
 */
using System.Security.Cryptography;

namespace TlsHandshake
{
	internal class RijndaelAlgorithm : BlockCipherBase
	{
		public RijndaelAlgorithm()
			: base()
		{
			LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
			LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
			BlockSizeValue = 128;
			FeedbackSizeValue = 128;
			KeySizeValue = 256;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;
		}

		public override void GenerateKey()
		{
			// The default 256-bit key gives 32 random bytes.
			SetKeyValue(SecureRandomSource.GenerateRandomBytes(KeySizeValue / 8));
		}

		public override void GenerateIV()
		{
			SetIVValue(SecureRandomSource.GenerateRandomBytes(BlockSizeValue / 8));
		}

		public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
		{
			// BlockSizeValue is in bits, so 128 becomes 16 bytes and 192 becomes 24.
			return new RijndaelEncryptor(key, iv, ModeValue, PaddingValue, BlockSizeValue/8, FeedbackSizeValue);
		}

		public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
		{
			return new RijndaelDecryptor(key, iv, ModeValue, PaddingValue, BlockSizeValue/8, FeedbackSizeValue);
		}
	}
}
