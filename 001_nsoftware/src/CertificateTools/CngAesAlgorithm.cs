/*
 * Configures an AES block cipher with a 128-bit block, keys of 128, 192 or 256 bits, CBC mode and
 * no padding. Each encryptor or decryptor request becomes a CngCryptoTransform built from the key,
 * IV, mode, padding and feedback size, and random keys and IVs come from CryptoRandom.
 */
using System.Text;
using System.Security.Cryptography;

namespace CertificateTools
{
    class CngAesAlgorithm : BlockCipher
    {
        public CngAesAlgorithm()
        {
            this.LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
            this.LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
            this.BlockSizeValue = 128;
            this.FeedbackSizeValue = 128;

            this.KeySizeValue = 256;
            this.ModeValue = CipherMode.CBC;
            this.PaddingValue = PaddingMode.None;
        }

        public override ICryptoTransform CreateEncryptorCore(byte[] rgbKey, byte[] rgbIV)
        {
            return new CngCryptoTransform(rgbKey, rgbIV, true, ModeValue, PaddingValue, FeedbackSize);
        }

        public override ICryptoTransform CreateDecryptorCore(byte[] rgbKey, byte[] rgbIV)
        {
            return new CngCryptoTransform(rgbKey, rgbIV, false, ModeValue, PaddingValue, FeedbackSize);
        }

        public override void GenerateIv()
        {
            // Sizes are held in bits, so the 128-bit block gives a 16-byte IV and the default
            // 256-bit key gives 32 random bytes.
            SetIv(CryptoRandom.GetBytes(BlockSizeValue / 8));
        }

        public override void GenerateKey()
        {
            SetKey(CryptoRandom.GetBytes(KeySizeValue / 8));
        }
    }
}
