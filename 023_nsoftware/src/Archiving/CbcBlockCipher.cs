/*
 * Provides a symmetric cipher set to 128-bit keys, 64-bit blocks, CBC mode and no padding. Key and
 * IV generation draw random bytes sized from the current settings, and each Create call hands
 * those settings to a new transform object.
 */
using System.Security.Cryptography;

namespace Archiving
{
    internal class CbcBlockCipher : SymmetricAlgorithmBase
    {
        private int blockSize = 0;
        private int variant = 0;

        public CbcBlockCipher()
        {
            LegalKeySizesValue = new KeySizes[]
            {
                new KeySizes(128, 128, 0)
            };
            LegalBlockSizesValue = new KeySizes[]
            {
                new KeySizes(64, 64, 0)
            };
            blockSize = 64;
            BlockSizeValue = 64;
            FeedbackSizeValue = 64;
            KeySizeValue = 128;
            ModeValue = CipherMode.CBC;
            PaddingValue = PaddingMode.None;
        }

        public override void GenerateKey()
        {
            // KeySizeValue of 128 bits divided by 8 gives a 16-byte key.
            this.SetKeyValue(RandomSource.NextBytes(KeySizeValue / 8));
        }

        public override void GenerateIV()
        {
            // A 64-bit block gives an 8-byte IV, exactly one block long.
            this.SetIVValue(RandomSource.NextBytes(BlockSizeValue / 8));
        }

        public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
        {
            // Mode and padding are read from the instance values when this is called, so changes
            // made before the call reach the new transform.
            return new CbcDecryptor(rgbKey, rgbIV, ModeValue, PaddingValue, blockSize, variant, FeedbackSizeValue);
        }

        public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
        {
            return new CbcEncryptor(rgbKey, rgbIV, ModeValue, PaddingValue, blockSize, variant, FeedbackSizeValue);
        }
    }
}
