/*
 * Builds an encrypt or decrypt transform from a cipher name, key, IV, mode, padding and a
 * comma-separated options string. It first picks an implementation. With FIPS enabled, certain
 * mode and padding combinations go to CngAesCbc or FipsTripleDesAlgorithm, AES-GCM goes to
 * CngAesGcm, and everything else goes to the framework factories. It then applies the options, the
 * key and IV, the mode and the padding, in that order, and creates the transform. XTS tweak and
 * data-unit settings from the options are passed on only when the resulting transform is a
 * CngSymmetricTransform.
 */
using System;
using System.Security.Cryptography;

namespace TlsHandshake {
    /*
     * Symmetric algorithm adapter implementation.
     * */
    internal class SymmetricCipherProvider : SymmetricAlgorithmTransform {
        /// <summary>
        /// The values 6 and 7 lie beyond CipherMode's named members and are used here for GCM and
        /// XTS.
        /// </summary>
        private const CipherMode CipherModeGcm = (CipherMode)6;
        private const CipherMode CipherModeXts = (CipherMode)7;

        /*
         * Creates the SymmetricAlgorithm with the given parameters.
         * @param name the cipher we want to use.
         * @param key the secret key to be used to encrypt this data
         * @param iv the IV we want to encrypt with.
         * @param decrypt true if we are to decrypt.
         * @param mode the cipher mode.
         * @param padding the padding scheme to use when encrypting.
         * @param options optional other parameters.
         * */
        public override void InitializeCipher(string name, byte[] key, byte[] iv, bool decrypt, CipherMode mode, PaddingMode padding, string options) {
            // The field is cleared first, so an unrecognized name falls through to the null check
            // below and throws.
            symmetricAlgorithm = null;
            string id = name.ToLower();

            if (id.Equals("aes")) {
                if (LicenseChecker.IsFipsEnabled()) {
                    // With FIPS on, these cases go to CngAesCbc: CFB unless the options contain
                    // FeedbackSize=8, CFB8 with no padding, XTS, GCM and zero padding. Other
                    // combinations use Aes.Create(). options must be non-null here.
                    if ((CipherMode.CFB == mode && !options.Contains("FeedbackSize=8")) || (CipherMode.CFB == mode && options.Contains("FeedbackSize=8") && PaddingMode.None == padding) || CipherModeXts == mode || CipherModeGcm == mode || PaddingMode.Zeros == padding) {
                        if (CipherModeXts == mode && !CngCipherEngine.XtsSupported) {
                            throw new CryptographicException("AES-XTS is not supported in this version of Windows when operating in FIPS mode.");
                        }
                        symmetricAlgorithm = new CngAesCbc();
                    } else {
                        symmetricAlgorithm = Aes.Create();
                    }
                } else {
                    symmetricAlgorithm = Aes.Create();
                }
            }
            else if (id.Equals("3des") || id.Equals("tripledes")) {
                if (LicenseChecker.IsFipsEnabled()) {
                    // && binds tighter than ||, so zero padding alone selects
                    // FipsTripleDesAlgorithm in any mode.
                    if ((CipherMode.CFB == mode && !options.Contains("FeedbackSize=8")) || (CipherMode.CFB == mode && options.Contains("FeedbackSize=8") && PaddingMode.None == padding || PaddingMode.Zeros == padding)) {
                        symmetricAlgorithm = new FipsTripleDesAlgorithm();
                    } else {
                        symmetricAlgorithm = TripleDES.Create();
                    }
                } else {
                    symmetricAlgorithm = TripleDES.Create();
                }
            }
            else if (id.Equals("aes-gcm")) {
                // aes-gcm is available only with FIPS enabled; otherwise the algorithm stays null
                // and the call throws.
                if (LicenseChecker.IsFipsEnabled()) {
                    symmetricAlgorithm = new CngAesGcm();
                }
            }

            if (symmetricAlgorithm == null) {
                throw new CryptographicException("Could not create symmetric algorithm: \"" + name + "\" not supported.");
            }

            long initialTweak = 0;
            int dataUnitLength = 0;
            // Options are name=value pairs separated by commas, such as
            // "BlockSize=128,FeedbackSize=8", and names match case-insensitively. Entries that do
            // not split into exactly two parts, and unknown names, are ignored.
            if (options.Length > 0) {
                string[] pairs = StringUtil.Split(options, ",");
                for (int i = 0; i < pairs.Length; i++) {
                    string[] parts = StringUtil.Split(pairs[i], "=");
                    if (parts.Length == 2) {
                        TextBuffer optionName = new TextBuffer();
                        TextBuffer optionValue = new TextBuffer();

                        optionName.Set(parts[0]);
                        optionValue.Set(parts[1]);

                        if (optionName.EqualsIgnoreCase("AESXTSInitialTweak")) {
                            initialTweak = optionValue.ToLong();
                        } else if (optionName.EqualsIgnoreCase("AESXTSDataUnitLength")) {
                            dataUnitLength = optionValue.ToInt();
                        } else if (optionName.EqualsIgnoreCase("BlockSize")) {
                            // Block and feedback sizes are set before the key and IV, so the IV is
                            // assigned against the final block size.
                            symmetricAlgorithm.BlockSize = optionValue.ToInt();
                        } else if (optionName.EqualsIgnoreCase("FeedbackSize")) {
                            symmetricAlgorithm.FeedbackSize = optionValue.ToInt();
                        }
                    }
                }
            }

            // BlockCipherBase types take the key and IV through ApplyKey and SetIvValue; other
            // algorithms take them through the standard properties. An empty IV leaves the
            // algorithm's existing IV in place.
            if (symmetricAlgorithm is BlockCipherBase) {
                ((BlockCipherBase)symmetricAlgorithm).ApplyKey(key);
                if (iv.Length > 0) {
                    ((BlockCipherBase)symmetricAlgorithm).SetIvValue(iv);
                }
            } else {
                symmetricAlgorithm.Key = key;
                if (iv.Length > 0) {
                    symmetricAlgorithm.IV = iv;
                }
            }
            // A mode or padding of 0 keeps the algorithm's default, since neither enum gives 0 to
            // a named member.
            if (mode > 0) {
                symmetricAlgorithm.Mode = mode;
            }
            if (padding > 0) {
                symmetricAlgorithm.Padding = padding;
            }

            isDecrypting = decrypt;

            // The transform is created from the key, IV, mode and padding set above, so all of
            // them must be in place before this point.
            if (decrypt) {
                transform = symmetricAlgorithm.CreateDecryptor();
            } else {
                transform = symmetricAlgorithm.CreateEncryptor();
            }

            if (transform is CngSymmetricTransform) {
                // The tweak and data-unit length are applied only when positive, so 0 or a missing
                // option leaves the transform's own settings.
                if (initialTweak > 0) {
                    ((CngSymmetricTransform)transform).SetInitialTweak(initialTweak);
                }
                if (dataUnitLength > 0) {
                    ((CngSymmetricTransform)transform).SetDataUnitLength(dataUnitLength);
                }
            }
        }
    }
}
