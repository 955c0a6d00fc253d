/*
 * Builds a symmetric cipher transform from a cipher name and a provider option string, on Windows
 * only. SetCipherParams picks the algorithm, applies comma-separated key=value options, sets key,
 * IV, mode and padding, and then creates an encryptor or decryptor. For the XTS mode value on a
 * CngCryptoTransform, it also passes the tweak, data unit length and implementation choice
 * collected from the options. The static ApplyPadding and RemovePadding fill and strip padding
 * bytes for the common padding modes.
 */
using System;
using System.Security.Cryptography;

namespace CertificateTools
{
    class CngSymmetricProvider : SymmetricTransformBase
    {
        /// <summary>
        /// Compared with the mode argument after the transform is made, to decide whether the XTS
        /// settings apply.
        /// </summary>
        private const CipherMode AesXtsMode = (CipherMode)7;

        public override void SetCipherParams(string cipherName, byte[] key, byte[] iv, bool decrypting, CipherMode mode, PaddingMode padding, string provider)
        {
            if (!ByteConstants.IsWindows()) throw new CryptographicException("CNG implementation is only applicable on Windows.");

            this.Algorithm = null;
            // Names match case-insensitively: aes, aes-gcm, 3des or tripledes; anything else
            // throws.
            string lowerName = cipherName.ToLower();

            if (lowerName.Equals("aes"))
            {
                this.Algorithm = new CngAesAlgorithm();
            }
            else if (lowerName.Equals("aes-gcm"))
            {
                this.Algorithm = new CngAesGcmAlgorithm();
            }
            else if (lowerName.Equals("3des") || lowerName.Equals("tripledes"))
            {
                this.Algorithm = new TripleDesManaged();
            }
            else
            {
                throw new CryptographicException("Could not create symmetric algorithm: \"" + cipherName + "\" not supported.");
            }

            long aesXtsInitialTweak = 0;
            int aesXtsDataUnitLength = 0;
            bool aesXtsWinImpl = false;
            // provider must not be null; an empty string skips option parsing and the defaults
            // above stay.
            if (provider.Length > 0)
            {
                string[] configOptions = StringUtil.Split(provider, ",");
                foreach (string conf in configOptions)
                {
                    string[] confParts = StringUtil.Split(conf, "=");
                    // Entries without exactly one = are skipped, as are unknown keys, e.g.
                    // AESXTSDataUnitLength=512,UseCNGXTS=1 sets a data unit length of 512 and
                    // turns the Windows implementation on.
                    if (confParts.Length == 2)
                    {
                        TextBuffer optionKey = new TextBuffer();
                        TextBuffer optionValue = new TextBuffer();
                        optionKey.Set(confParts[0]);
                        optionValue.Set(confParts[1]);

                        if (optionKey.EqualsIgnoreCase("AESXTSInitialTweak"))
                        {
                            aesXtsInitialTweak = optionValue.ToInt64();
                        }
                        else if (optionKey.EqualsIgnoreCase("AESXTSDataUnitLength"))
                        {
                            aesXtsDataUnitLength = optionValue.ToInt32();
                        }
                        else if (optionKey.EqualsIgnoreCase("UseCNGXTS") || optionKey.EqualsIgnoreCase("AESXTSWinImpl"))
                        {
                            aesXtsWinImpl = optionValue.ToInt32() != 0;
                        }
                        else if (optionKey.EqualsIgnoreCase("BlockSize"))
                        {
                            // BlockSize and FeedbackSize are applied to the algorithm at once,
                            // before the key and IV are set below.
                            Algorithm.BlockSize = optionValue.ToInt32();
                        }
                        else if (optionKey.EqualsIgnoreCase("FeedbackSize"))
                        {
                            Algorithm.FeedbackSize = optionValue.ToInt32();
                        }
                    }
                }
            }

            ((BlockCipher)(object)Algorithm).SetKey(key);
            // An empty IV leaves the algorithm's own IV in place.
            if (iv.Length != 0)
            {
                ((BlockCipher)(object)Algorithm).SetIv(iv);
            }
            // Zero keeps the algorithm's default mode, such as CBC for CngAesAlgorithm; the same
            // holds for padding below, where PaddingMode.None is 1 and so does replace the
            // default.
            if (mode > 0)
            {
                Algorithm.Mode = mode;
            }
            if (padding > 0)
            {
                Algorithm.Padding = padding;
            }

            this.Decrypting = decrypting;
            if (decrypting)
            {
                this.Transform = Algorithm.CreateDecryptor();
            }
            else
            {
                this.Transform = Algorithm.CreateEncryptor();
            }

            // The implementation choice is always passed for XTS, but tweak and data unit length
            // only when positive, so a value of 0 leaves the engine's own setting.
            if (this.Transform is CngCryptoTransform && mode == AesXtsMode)
            {
                CngCryptoTransform cipherTransform = (CngCryptoTransform)this.Transform;
                cipherTransform.SetWinImplementation(aesXtsWinImpl);
                if (aesXtsInitialTweak > 0)
                {
                    cipherTransform.SetInitialTweak(aesXtsInitialTweak);
                }
                if (aesXtsDataUnitLength > 0)
                {
                    cipherTransform.SetDataUnitLength(aesXtsDataUnitLength);
                }
            }
        }

        public static void ApplyPadding(byte[] buffer, int offset, int count, PaddingMode padding)
        {
            // count is the number of pad bytes to write from offset; zero or less writes nothing.
            if (count <= 0) return;

            switch (padding)
            {
                case PaddingMode.ISO10126:
                {
                    // ISO10126 writes count - 1 random bytes and then the count, e.g. 5 gives four
                    // random bytes then 05.
                    CryptoRandom.Fill(buffer, offset, count - 1);
                    buffer[offset + count - 1] = (byte)(count & 0xff);
                    break;
                }
                case PaddingMode.ANSIX923:
                {
                    for (int i = 0; i < (count - 1); i++)
                        buffer[offset + i] = 0;

                    // ANSIX923 writes zeros and then the count, e.g. 3 gives 00 00 03.
                    buffer[offset + count - 1] = (byte)(count & 0xff);
                    break;
                }
                case PaddingMode.Zeros:
                {
                    for (int i = 0; i < count; i++)
                        buffer[offset + i] = 0;
                    break;
                }
                case PaddingMode.PKCS7:
                {
                    // PKCS7 repeats the count in every pad byte, e.g. 3 gives 03 03 03; the mask
                    // keeps only the low byte, so 256 would write 00.
                    for (int i = 0; i < count; i++)
                        buffer[offset + i] = (byte)(count & 0xff);
                    break;
                }
                case PaddingMode.None:
                default:
                {
                    break;
                }
            }
        }

        public static byte[] RemovePadding(byte[] data, int offset, int count, PaddingMode padding)
        {
            int padValue = 0;
            // An empty range skips the checks and returns an empty array.
            if (count > 0)
            {
                switch (padding)
                {
                    case PaddingMode.ISO10126:
                    {
                        // ISO10126, ANSIX923 and PKCS7 take the pad length from the last byte
                        // alone; the other pad bytes are not checked.
                        padValue = data[offset + count - 1];
                        break;
                    }
                    case PaddingMode.ANSIX923:
                    {
                        padValue = data[offset + count - 1];
                        break;
                    }
                    case PaddingMode.Zeros:
                    {
                        // Zeros padding counts trailing zero bytes until the first nonzero one,
                        // e.g. 41 00 00 gives 2. Data that is all zeros gives count, so the result
                        // is empty.
                        for (; count > padValue; padValue++)
                        {
                            if (data[offset + count - padValue - 1] != 0)
                            {
                                break;
                            }
                        }
                        break;
                    }
                    case PaddingMode.PKCS7:
                    {
                        padValue = data[offset + count - 1];
                        break;
                    }
                    case PaddingMode.None:
                    default:
                    {
                        break;
                    }
                }
                // A pad length past the data, e.g. a last byte of 32 in 16 bytes, raises
                // NativeException 1002.
                if (padValue > count)
                {
                    throw new NativeException(1002, "Invalid padding. This may be an indication that the key is incorrect.");
                }
            }

            // The result is the first count - padValue bytes from offset, e.g. 13 of 16 when the
            // last byte is 03.
            byte[] resized = new byte[count - padValue];
            Array.Copy(data, offset, resized, 0, resized.Length);

            return resized;
        }
    }
}
