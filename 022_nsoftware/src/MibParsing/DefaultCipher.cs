/*
 * Supplies the primitives CipherBase leaves abstract using .NET SymmetricAlgorithm objects: DES
 * and 3DES in CBC mode go through TransformWithSalt, which builds the IV from the key and a salt,
 * and AES in CFB mode with 128-bit feedback goes through TransformWithIv, which takes the IV as
 * given. Both helpers zero-fill input to whole blocks, run one TransformFinalBlock and wrap any
 * failure in SnmpException.
 */
using System;
using System.Security.Cryptography;
namespace MibParsing {
    internal sealed class DefaultCipher : CipherBase {
        internal DefaultCipher() : base() {
        }
        /// <summary>
        /// Keyed with GetDerivedKey at the current Algorithm, which ComputeKeyed has already moved
        /// off 0 before calling.
        /// </summary>
        internal override byte[] ComputeKeyedHash(byte[] data) {
            return CryptoUtil.H(HashProviders[Algorithm], this.GetDerivedKey(), data);
        }
        internal override byte[] EncryptDes(byte[] data, byte[] engBootTim, byte[] privkey) {
            System.Security.Cryptography.SymmetricAlgorithm sa = AlgorithmFactory.U("des");
            sa.Mode = System.Security.Cryptography.CipherMode.CBC;
            return TransformWithSalt(sa, data, engBootTim, privkey, true, 8, 8);
        }
        internal override byte[] DecryptDes(byte[] data, byte[] engBootTim, byte[] privkey) {
            System.Security.Cryptography.SymmetricAlgorithm sa = AlgorithmFactory.U("des");
            sa.Mode = System.Security.Cryptography.CipherMode.CBC;
            sa.Padding = System.Security.Cryptography.PaddingMode.None;
            return TransformWithSalt(sa, data, engBootTim, privkey, false, 8, 8);
        }
        internal override byte[] EncryptAes(byte[] data, byte[] engBootTim, byte[] privkey, int privPasswordLength) {
            System.Security.Cryptography.SymmetricAlgorithm sa = AlgorithmFactory.U("aes");
            sa.Mode = System.Security.Cryptography.CipherMode.CFB;
            sa.Padding = System.Security.Cryptography.PaddingMode.None;
            sa.FeedbackSize = 128;
            // privPasswordLength is in bits, so 128, 192 and 256 give 16, 24 and 32 key bytes; the
            // IV is always 16 bytes.
            return TransformWithIv(sa, data, engBootTim, privkey, true, privPasswordLength / 8, 16);
        }
        internal override byte[] DecryptAes(byte[] data, byte[] engBootTim, byte[] privkey, int privPasswordLength) {
            System.Security.Cryptography.SymmetricAlgorithm sa = AlgorithmFactory.U("aes");
            sa.Mode = System.Security.Cryptography.CipherMode.CFB;
            sa.Padding = System.Security.Cryptography.PaddingMode.None;
            sa.FeedbackSize = 128;
            return TransformWithIv(sa, data, engBootTim, privkey, false, privPasswordLength / 8, 16);
        }
        internal override byte[] EncryptTripleDes(byte[] data, byte[] engBootTim, byte[] privkey) {
            System.Security.Cryptography.SymmetricAlgorithm sa = AlgorithmFactory.U("3des");
            sa.Mode = System.Security.Cryptography.CipherMode.CBC;
            sa.Padding = System.Security.Cryptography.PaddingMode.None;
            return TransformWithSalt(sa, data, engBootTim, privkey, true, 24, 8);
        }
        internal override byte[] DecryptTripleDes(byte[] data, byte[] engBootTim, byte[] privkey) {
            System.Security.Cryptography.SymmetricAlgorithm sa = AlgorithmFactory.U("3des");
            sa.Mode = System.Security.Cryptography.CipherMode.CBC;
            sa.Padding = System.Security.Cryptography.PaddingMode.None;
            return TransformWithSalt(sa, data, engBootTim, privkey, false, 24, 8);
        }
        /// <summary>
        /// The key is the first keyLength bytes of crypt_key and the IV the next ivLength bytes
        /// XORed with salt, so crypt_key needs keyLength + ivLength bytes (16 for DES, 32 for 3DES)
        /// and salt at least ivLength; shorter arrays throw and come back as SnmpException.
        /// </summary>
        private byte[] TransformWithSalt(System.Security.Cryptography.SymmetricAlgorithm sa, byte[] data, byte[] salt, byte[] crypt_key, bool encryption, int keyLength, int ivLength) {
            try {
                // Padding is forced to None here, so EncryptDes, which does not set it, behaves
                // like the others; the zero fill below supplies whole blocks instead.
                sa.Padding = System.Security.Cryptography.PaddingMode.None;
                byte[] key = new byte[keyLength];
                System.Array.Copy(crypt_key, 0, key, 0, key.Length);
                //shared key
                byte[] iv = new byte[ivLength];
                for (int x = 0; x < iv.Length; x++) {
                    iv[x] = (byte) (crypt_key[keyLength + x] ^ salt[x]);
                }
                System.Security.Cryptography.ICryptoTransform ct = encryption ? sa.CreateEncryptor(key, iv) : sa.CreateDecryptor(key, iv);
                // Fills with zero bytes up to the next block: 13 bytes with an 8-byte block leaves
                // remainder 5, giving 13 + 8 - 5 = 16 bytes, and the result keeps that padded
                // length.
                int paddedSize = data.Length % ct.InputBlockSize;
                if (paddedSize > 0) {
                    byte[] dataPadded = EngineIdBuilder.J(data);
                    data = new byte[data.Length + ct.InputBlockSize - paddedSize];
                    System.Array.Copy(dataPadded, 0, data, 0, dataPadded.Length);
                }
                byte[] result = ct.TransformFinalBlock(data, 0, data.Length);
                return result;
            } catch (System.Exception e) {
                throw new SnmpException(e);
            }
        }
        private byte[] TransformWithIv(System.Security.Cryptography.SymmetricAlgorithm sa, byte[] data, byte[] iv, byte[] crypt_key, bool encryption, int keyLength, int ivLength) {
            try {
                sa.Padding = System.Security.Cryptography.PaddingMode.None;
                byte[] key = new byte[keyLength];
                System.Array.Copy(crypt_key, 0, key, 0, key.Length);
                //shared key		
                byte[] ivKey = new byte[ivLength];
                // The iv argument goes into a 16-byte buffer: a shorter one leaves the rest zero,
                // and a longer one makes Array.Copy throw.
                System.Array.Copy(iv, 0, ivKey, 0, iv.Length);
                System.Security.Cryptography.ICryptoTransform ct = encryption ? sa.CreateEncryptor(key, ivKey) : sa.CreateDecryptor(key, ivKey);
                int paddedSize = data.Length % ct.InputBlockSize;
                if (paddedSize > 0) {
                    byte[] dataPadded = EngineIdBuilder.J(data);
                    data = new byte[data.Length + ct.InputBlockSize - paddedSize];
                    System.Array.Copy(dataPadded, 0, data, 0, dataPadded.Length);
                }
                byte[] result = ct.TransformFinalBlock(data, 0, data.Length);
                return result;
            } catch (System.Exception e) {
                throw new SnmpException(e);
            }
        }
    }
}
