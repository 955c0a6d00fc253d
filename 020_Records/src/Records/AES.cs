/*
 * Defines two cipher types: one keyed at construction from a built-in passphrase, and a CBC
 * algorithm that hands each key and IV to CipherTransform, with a flag choosing encryption or
 * decryption. Both fill new IVs, and the algorithm new keys, with random bytes from
 * CryptoFactory.RndVector.
 */
using System.Security.Cryptography;
using Records;

namespace Records
{
    /// <summary>
    /// Cipher keyed from a built-in passphrase.
    /// For internal use only.
    /// </summary>
    internal sealed class PassphraseCipher: KeyedCipherBase
    {
        // Constructors -----------------------------------------------------

        public PassphraseCipher()
        {
			// Encoding.Unicode gives UTF-16 little-endian bytes, two per character.
			byte [] bytes = System.Text.Encoding.Unicode.GetBytes(CngNative.DefaultPassphrase);
			CngNative.Initialize(cipherHandle, CngNative.DefaultMode, bytes);
        }

        public override void GenerateIV()
        {
            // The IV here is a fixed 12 random bytes, not derived from a block size.
            SetIV(CryptoFactory.RndVector(12));
        }
    }

    internal sealed class CbcCipherAlgorithm: CipherAlgorithmBase
    {
        public CbcCipherAlgorithm()
        {
            // Allowed key sizes are 128, 192 and 256 bits, stepping by 64.
            LegalKeySizesValue = (new KeySizes[]
                                  {
                                      new KeySizes(128, 256, 64)
                                  });
            LegalBlockSizesValue = (new KeySizes[]
                                    {
                                        new KeySizes(128, 128, 0)
                                    });

            BlockSizeValue = 128;
            FeedbackSizeValue = 128;
            KeySizeValue = 256;
            ModeValue = CipherMode.CBC;
            PaddingValue = PaddingMode.None;
        }

        public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
        {
            return new CipherTransform(rgbKey, rgbIV, false, ModeValue, PaddingValue, FeedbackSize);
        }

        public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
        {
            return new CipherTransform(rgbKey, rgbIV, true, ModeValue, PaddingValue, FeedbackSize);
        }
        
        public override void GenerateIV()
        {
            // 128-bit block / 8 gives a 16-byte IV.
            SetIV(CryptoFactory.RndVector(BlockSizeValue / 8));
        }

        public override void GenerateKey()
        {
            // With the default 256-bit size this yields 32 random bytes.
            SetKey(CryptoFactory.RndVector(KeySizeValue / 8));
        }
    }
}
