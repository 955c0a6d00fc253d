using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace CertificateTools
{
    /// <summary>
    /// Triple DES in managed code, for the cases the platform class does not take (CFB with a
    /// 64-bit feedback, zero padding) and for the CNG provider: ECB, CBC, CFB (8 or 64-bit
    /// feedback) and OFB, with the framework's padding modes.
    /// </summary>
    internal class TripleDesManaged : BlockCipher
    {
        /// <summary>Two- or three-key (128 or 192-bit) keys, 64-bit blocks; CBC with PKCS #7 by default.</summary>
        public TripleDesManaged()
        {
            LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 192, 64) };
            LegalBlockSizesValue = new KeySizes[] { new KeySizes(64, 64, 0) };
            KeySizeValue = 192;
            BlockSizeValue = 64;
            FeedbackSizeValue = 64;
            ModeValue = CipherMode.CBC;
            PaddingValue = PaddingMode.PKCS7;
        }

        public override ICryptoTransform CreateEncryptorCore(byte[] rgbKey, byte[] rgbIV)
        {
            return new Transform(rgbKey, rgbIV, true, ModeValue, PaddingValue, FeedbackSizeValue);
        }

        public override ICryptoTransform CreateDecryptorCore(byte[] rgbKey, byte[] rgbIV)
        {
            return new Transform(rgbKey, rgbIV, false, ModeValue, PaddingValue, FeedbackSizeValue);
        }

        /// <summary>
        /// Whole blocks pass through TransformBlock; the final call pads (encrypting) or strips the
        /// padding (decrypting). When decrypting with padding the last block is held back until
        /// the final call, so its padding can be checked.
        /// </summary>
        private class Transform : ICryptoTransform
        {
            private readonly IBlockCipher cipher;
            private readonly bool encrypting;
            private readonly PaddingMode padding;
            private readonly int blockSize;
            private byte[] held = new byte[0];

            public Transform(byte[] key, byte[] iv, bool encrypt, CipherMode mode, PaddingMode padding, int feedbackSize)
            {
                encrypting = encrypt;
                this.padding = padding;
                IBlockCipher engine = new DesEdeEngine();
                switch (mode)
                {
                    case CipherMode.ECB: cipher = engine; break;
                    case CipherMode.CBC: cipher = new CbcBlockCipher(engine); break;
                    case CipherMode.CFB: cipher = new CfbBlockCipher(engine, feedbackSize); break;
                    case CipherMode.OFB: cipher = new OfbBlockCipher(engine, feedbackSize); break;
                    default: throw new CryptographicException("Cipher mode " + mode + " is not supported.");
                }
                ICipherParameters parameters = new DesEdeParameters(key);
                if (mode != CipherMode.ECB) parameters = new ParametersWithIV(parameters, iv);
                cipher.Init(encrypt, parameters);
                blockSize = cipher.GetBlockSize();
            }

            public bool CanReuseTransform { get { return false; } }
            public bool CanTransformMultipleBlocks { get { return true; } }
            public int InputBlockSize { get { return blockSize; } }
            public int OutputBlockSize { get { return blockSize; } }

            public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
            {
                byte[] data = Join(held, inputBuffer, inputOffset, inputCount);
                int keep = (!encrypting && padding != PaddingMode.None && padding != PaddingMode.Zeros) ? blockSize : 0;
                int whole = (data.Length - keep) / blockSize * blockSize;
                if (whole < 0) whole = 0;
                for (int i = 0; i < whole; i += blockSize)
                {
                    cipher.ProcessBlock(data, i, outputBuffer, outputOffset + i);
                }
                held = new byte[data.Length - whole];
                Array.Copy(data, whole, held, 0, held.Length);
                return whole;
            }

            public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
            {
                byte[] data = Join(held, inputBuffer, inputOffset, inputCount);
                held = new byte[0];
                if (encrypting) data = Pad(data);
                else if (data.Length % blockSize != 0) throw new CryptographicException("Length of the data to decrypt is invalid.");
                byte[] output = new byte[data.Length];
                for (int i = 0; i < data.Length; i += blockSize)
                {
                    cipher.ProcessBlock(data, i, output, i);
                }
                return encrypting ? output : Unpad(output);
            }

            private byte[] Pad(byte[] data)
            {
                int rest = data.Length % blockSize;
                if (padding == PaddingMode.None || (padding == PaddingMode.Zeros && rest == 0))
                {
                    if (rest != 0) throw new CryptographicException("Length of the data to encrypt is invalid.");
                    return data;
                }
                int count = blockSize - rest;
                byte[] padded = new byte[data.Length + count];
                Array.Copy(data, padded, data.Length);
                if (padding == PaddingMode.PKCS7)
                {
                    for (int i = data.Length; i < padded.Length; i++) padded[i] = (byte)count;
                }
                else if (padding == PaddingMode.ANSIX923 || padding == PaddingMode.ISO10126)
                {
                    if (padding == PaddingMode.ISO10126) Array.Copy(CryptoRandom.GetBytes(count - 1), 0, padded, data.Length, count - 1);
                    padded[padded.Length - 1] = (byte)count;
                }
                return padded;
            }

            private byte[] Unpad(byte[] data)
            {
                if (padding == PaddingMode.None || padding == PaddingMode.Zeros || data.Length == 0) return data;
                int count = data[data.Length - 1];
                bool valid = count > 0 && count <= blockSize && count <= data.Length;
                for (int i = data.Length - count; valid && padding != PaddingMode.ISO10126 && i < data.Length - 1; i++)
                {
                    valid = data[i] == (padding == PaddingMode.PKCS7 ? count : 0);
                }
                if (!valid) throw new CryptographicException("Padding is invalid and cannot be removed.");
                byte[] result = new byte[data.Length - count];
                Array.Copy(data, result, result.Length);
                return result;
            }

            private static byte[] Join(byte[] first, byte[] second, int offset, int count)
            {
                byte[] r = new byte[first.Length + count];
                Array.Copy(first, r, first.Length);
                Array.Copy(second, offset, r, first.Length, count);
                return r;
            }

            public void Dispose()
            {
                held = new byte[0];
            }
        }
    }
}
