using System;
using System.Security.Cryptography;
using SBSymmetricCrypto;
using Xunit;

namespace Tests003
{
    /// <summary>TElSymmetricCrypto over the built-in provider's AES, checked against System.Security.Cryptography.</summary>
    public class SymmetricCryptoTests
    {
        private static byte[] Rnd(int n)
        {
            var b = new byte[n];
            using (var r = RandomNumberGenerator.Create()) r.GetBytes(b);
            return b;
        }

        [Fact]
        public void Aes256CbcMatchesSystemAes()
        {
            byte[] key = Rnd(32), iv = Rnd(16), data = Rnd(100);
            byte[] enc = TElSymmetricCrypto.Encrypt(28679, key, iv, TSBSymmetricCryptoMode.cmCBC, data);
            using (var aes = Aes.Create())
            {
                aes.Key = key; aes.IV = iv; aes.Mode = CipherMode.CBC; aes.Padding = PaddingMode.PKCS7;
                Assert.Equal(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length), enc);
            }

            // Decryption the way TElPKCS5PBE does it: factory, key material, two-pass Decrypt.
            var crypto = new TElSymmetricCryptoFactory().CreateInstance(28679, TSBSymmetricCryptoMode.cmDefault);
            var km = new TElSymmetricKeyMaterial(null) { Key = key, IV = iv };
            crypto.KeyMaterial = km;
            byte[] outBuf = null;
            int size = 0;
            crypto.Decrypt(enc, 0, enc.Length, ref outBuf, 0, ref size);
            outBuf = new byte[size];
            crypto.Decrypt(enc, 0, enc.Length, ref outBuf, 0, ref size);
            Assert.Equal(data, outBuf.AsSpan(0, size).ToArray());
        }

        [Fact]
        public void WrongKeyGivesPaddingErrorAndUnknownAlgorithmNoCrypto()
        {
            byte[] key = new byte[16], iv = new byte[16], data = new byte[40];
            for (int i = 0; i < 16; i++) { key[i] = (byte)i; iv[i] = (byte)(16 + i); }
            byte[] enc = TElSymmetricCrypto.Encrypt(28677, key, iv, TSBSymmetricCryptoMode.cmCBC, data);
            byte[] other = (byte[])key.Clone();
            other[0] ^= 1;
            // PKCS #5 padding of the last block is checked; with this other key it is wrong.
            Assert.Throws<EElSymmetricCryptoError>(() => TElSymmetricCrypto.Decrypt(28677, other, iv, TSBSymmetricCryptoMode.cmCBC, enc));
            Assert.Null(new TElSymmetricCryptoFactory().CreateInstance(12345, TSBSymmetricCryptoMode.cmDefault));
        }
    }
}
