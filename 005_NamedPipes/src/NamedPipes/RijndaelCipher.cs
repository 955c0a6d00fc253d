/*
 * Rijndael settings for the shared symmetric base: keys of 128 to 256 bits in 8-bit steps, a fixed
 * 128-bit block, a 256-bit default key, CBC mode and no padding. Each transform is built from the
 * current mode, padding and feedback size.
 */
using System.Security.Cryptography;

namespace NamedPipes {
	internal class RijndaelCipher : SymmetricAlgorithmBase {

		public RijndaelCipher() : base() {
			LegalKeySizesValue = new KeySizes[1];
			LegalKeySizesValue[0] = new KeySizes(128, 256, 8);	// minKeySize, maxKeySize, skipSize

			LegalBlockSizesValue = new KeySizes[1];
			LegalBlockSizesValue[0] = new KeySizes(128, 128, 0);	// minKeySize, maxKeySize, skipSize

			BlockSizeValue = 128;
			FeedbackSizeValue = 128;
			KeySizeValue = 256;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;
		}
		
		#region HLF specific implementation
		public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv) {
			return new RijndaelDecryptor (key, iv, ModeValue,
				PaddingValue, FeedbackSizeValue);
		}

		public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv) {
			return new RijndaelEncryptor (key, iv, ModeValue,
				PaddingValue, FeedbackSizeValue);
		}

		public override void GenerateKey() {
			// KeySizeValue is in bits, so the default gives a 32-byte random key; GenerateIV draws
			// 16 bytes.
			SetKey(HashFactory.GetRandomBytes(KeySizeValue / 8));
		}

		public override void GenerateIV() {
			SetIV(HashFactory.GetRandomBytes(BlockSizeValue / 8));
		}

		public override void SetKey(byte[] rgbKey) {
			base.SetKey(rgbKey);
		}
		#endregion
	}
}
