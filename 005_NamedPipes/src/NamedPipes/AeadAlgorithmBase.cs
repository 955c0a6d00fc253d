/*
 * Supplies shared state and factory plumbing for authenticated ciphers: it keeps the additional
 * data, the tag and the tag length that subclasses feed into the transforms they build. Every
 * Create method ends in one of the two abstract Instance factories. Each passes the stored
 * additional data, and decryption also passes the stored tag, so SetAdditionalData and SetTag must
 * run before the transform is created. Tag lengths are checked against ValidTagSizes, which
 * subclasses fill. Algorithm names map to the ids 0 and 1 and back.
 */
using System;
using System.Security.Cryptography;
using System.Globalization;

namespace NamedPipes
{

    internal abstract class AeadAlgorithmBase : SymmetricAlgorithmBase
    {
        public const int ErrorCodeBase = 2001;
        public const int AesGcmAlgorithmId = 0;
        public const int ChaCha20Poly1305AlgorithmId = 1;
        public const int InvalidAlgorithmId = 2;
        public const string AesGcmName = "AES-GCM";
        public const string ChaCha20Poly1305Name = "CHACHA20-POLY1305";
        public const string InvalidName = "Invalid";

        /// <summary>
        /// Set by reference in SetTag and handed to every decryptor built afterward.
        /// </summary>
        protected byte[] Tag = new byte[0];
        private byte[] _additionalData = new byte[0];

        /// <summary>
        /// Held in bits; zero means no length chosen, since SetTagLength skips validation for zero.
        /// </summary>
        private int _tagLength;
        protected KeySizes[] ValidTagSizes;

        public abstract ICipherTransform CreateEncryptorInstance(byte[] key, byte[] iv, byte[] additionalData);
        public abstract ICipherTransform CreateDecryptorInstance(byte[] key, byte[] iv, byte[] additionalData, byte[] tag);

        public virtual void SetAdditionalData(byte[] data)
        {
            // Cloned so later changes to the caller's array do not reach transforms built from
            // this object.
            _additionalData = (byte[])data.Clone();
        }

        public virtual byte[] GetAdditionalData()
        {
            return _additionalData;
        }
        public virtual void SetTag(byte[] tag)
        {
            // Keeps the caller's array itself, unlike SetAdditionalData, so later changes to it
            // show up in decryptors created afterward.
            Tag = tag;
        }

        public virtual byte[] GetTag()
        {
            return Tag;
        }

        public virtual int GetTagLength()
        {
            return _tagLength;
        }
        public virtual void SetTagLength(int bits)
        {
            // Example: with ValidTagSizes holding 96 to 128 bits in steps of 32, 128 passes and
            // 112 throws.
            if (bits != 0 && !IsValidTagLength(bits)) {
                throw new CryptographicException("Tag length is not valid.");
            }
            _tagLength = bits;
        }
        public override void SetIv(byte[] iv)
        {
            IVValue = (byte[])iv.Clone();
        }

        public virtual bool TrySetIv(byte[] iv)
        {
            // Bytes are converted to bits, so 12 bytes are checked as 96; the base IsValidIvLength
            // accepts every length, so without an override this always stores the IV.
            if (IsValidIvLength(iv.Length * 8)) {
                IVValue = (byte[])iv.Clone();
                return true;
            }
            return false;
        }
        public override ICryptoTransform CreateEncryptor()
        {
            // Only encryption generates a missing key; CreateDecryptor passes KeyValue as it is.
            if (KeyValue == null) {
                GenerateKey();
            }
            return CreateEncryptorCore(KeyValue, IVValue, _additionalData);
        }
        public override ICryptoTransform CreateDecryptor()
        {
            return CreateDecryptorCore(KeyValue, IVValue, _additionalData);
        }
        public override ICryptoTransform CreateEncryptorWithKey(byte[] key, byte[] iv)
        {
            return CreateEncryptorInstance(key, iv, _additionalData);
        }
        public override ICryptoTransform CreateDecryptorWithKey(byte[] key, byte[] iv)
        {
            return CreateDecryptorInstance(key, iv, _additionalData, Tag);
        }
        public ICipherTransform CreateEncryptorCore(byte[] key, byte[] iv, byte[] additionalData)
        {
            return CreateEncryptorInstance(key, iv, additionalData);
        }
        public ICipherTransform CreateDecryptorCore(byte[] key, byte[] iv, byte[] additionalData)
        {
            return CreateDecryptorInstance(key, iv, additionalData, Tag);
        }

        private bool IsValidTagLength(int bits)
        {
            for (int i = 0; i < ValidTagSizes.Length; i++) {
                KeySizes sizes = ValidTagSizes[i];
                // Steps each KeySizes range by SkipSize; a range with SkipSize zero holds only MinSize.
                for (int j = sizes.MinSize; j <= sizes.MaxSize; j += sizes.SkipSize) {
                    if (j == bits) {
                        return true;
                    }
                    if (sizes.SkipSize == 0) {
                        break;
                    }
                }
            }
            return false;
        }

        protected virtual bool IsValidIvLength(int bits)
        {
            return true;
        }
        public static int ParseAlgorithm(string name)
        {
            // Invariant upper-casing makes the match case-insensitive, so "aes-gcm" yields 0; the
            // returned literals equal AesGcmAlgorithmId and ChaCha20Poly1305AlgorithmId.
            name = name.ToUpper(CultureInfo.InvariantCulture);
            if (AesGcmName.Equals(name)) {
                return 0;
            }
            if (ChaCha20Poly1305Name.Equals(name)) {
                return 1;
            }
            throw new CryptographicException(string.Concat("Cryptographic algorithm ", name, " is not supported."));
        }
        public static string GetAlgorithmName(int id)
        {
            // Any id other than 0 or 1, including InvalidAlgorithmId, maps to InvalidName instead
            // of throwing.
            if (id == 0) {
                return AesGcmName;
            }
            if (id == 1) {
                return ChaCha20Poly1305Name;
            }
            return InvalidName;
        }
    }
}
