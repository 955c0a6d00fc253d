/*
 * Sets up a CBC block cipher with 128-bit blocks and no padding, and hands encryption and
 * decryption to AesCbcTransform with the mode, padding and feedback size set here. Keys and IVs
 * come from RandomSource.
 */
using System.Security.Cryptography;

namespace Archiving {
    internal sealed class AesCbcCipher : SymmetricAlgorithmBase {

        public AesCbcCipher() {
            // Allowed key sizes run from 128 to 256 bits in steps of 64, so 128, 192 and 256 are
            // allowed.
            LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
            LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
            BlockSizeValue = 128;
            FeedbackSizeValue = 128;
            KeySizeValue = 256;
            ModeValue = CipherMode.CBC;
            PaddingValue = PaddingMode.None;
        }

        public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV) {
            return new AesCbcTransform(rgbKey, rgbIV, false, ModeValue, PaddingValue, FeedbackSize);
        }

        public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV) {
            return new AesCbcTransform(rgbKey, rgbIV, true, ModeValue, PaddingValue, FeedbackSize);
        }

        public override void GenerateIV() {
            // The block size is 128 bits, so 128 / 8 gives a 16-byte IV.
            SetIV(RandomSource.GetBytes(BlockSizeValue / 8));
        }

        public override void GenerateKey() {
            // The default 256-bit key gives 32 bytes; the length follows KeySizeValue if that
            // changes.
            SetKey(RandomSource.GetBytes(KeySizeValue / 8));
        }

    }
}
