/*
 * Supplies a SymmetricAlgorithm with 128-bit blocks, 128-, 192- or 256-bit keys, CBC mode by
 * default and no padding. Each Create call copies the current mode and padding plus a cloned IV
 * into a fresh ipz71by state. It then passes the key and that state to ipz71s.a, and wraps the
 * state in ipz71j to encrypt or ipz71b6 to decrypt.
 */
using System.Security.Cryptography;

namespace nsoftware.core
{
	internal class ipz71am : SymmetricAlgorithm
	{
		public ipz71am() : base()
		{
			LegalKeySizesValue  = new KeySizes[] {new KeySizes(128, 256, 64)};
			LegalBlockSizesValue = new KeySizes[] {new KeySizes(128, 128, 0)};
			BlockSizeValue = 128;
			FeedbackSizeValue = 128;
			KeySizeValue = 256;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;
		}

		public override void GenerateKey()
		{
			byte[] bytes = new byte[KeySize / 8];
			RandomNumberGenerator.Create().GetBytes(bytes);
			Key = bytes;
		}

		public override void GenerateIV()
		{
			// The IV length follows FeedbackSize, which gives 16 bytes with the default of 128.
			byte[] bytes = new byte[FeedbackSize / 8];
			RandomNumberGenerator.Create().GetBytes(bytes);
			IV = bytes;
		}

		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
		{
			ipz71by algo = new ipz71by();
			algo.mode = ModeValue;
			algo.padding = PaddingValue;
			// Cloning keeps later changes to the caller's array from reaching the transform.
			algo.iv = (byte[])rgbIV.Clone();
			ipz71s.a(rgbKey, algo);
			return new ipz71b6(algo);
		}

		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
		{
			ipz71by algo = new ipz71by();
			algo.mode = ModeValue;
			algo.padding = PaddingValue;
			algo.iv = (byte[])rgbIV.Clone();
			ipz71s.a(rgbKey, algo);
			return new ipz71j(algo);
		}
	}
}
