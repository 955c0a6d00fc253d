using System;
using System.ComponentModel;
using System.Security.Cryptography;
using Xunit;

namespace Tests003
{
    /// <summary>The SymmetricCrypto component's engine (Core.CryptoEngine, the object SymmetricCrypto creates in its constructor).</summary>
    public class SymmetricCryptoComponentTests
    {
        internal static byte[] Rnd(int n)
        {
            var b = new byte[n];
            using (var r = RandomNumberGenerator.Create()) r.GetBytes(b);
            return b;
        }

        internal static Core.CryptoEngine Engine(byte[] key, byte[] iv)
        {
            var km = new SBSymmetricCrypto.TElSymmetricKeyMaterial(null);
            km.Key = key;
            km.IV = iv;
            var holder = new Core.CryptoKey2();
            holder.AssignKey(km);
            var engine = new Core.CryptoEngine(null, new object());
            engine.SetAlgorithmName("AES256");
            engine.SetSymmetricMode(2); // scmCBC
            engine.SetKeyHolder(holder);
            return engine;
        }

        [Fact]
        public void EngineAesCbcRoundTripMatchesSystemAes()
        {
            byte[] key = Rnd(32), iv = Rnd(16), data = Rnd(77);
            var engine = Engine(key, iv);
            byte[] enc = engine.Encrypt(data);
            using (var aes = Aes.Create())
            {
                aes.Key = key; aes.IV = iv; aes.Mode = CipherMode.CBC; aes.Padding = PaddingMode.PKCS7;
                Assert.Equal(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length), enc);
            }
            Assert.Equal(data, engine.Decrypt(enc));
        }

        [Fact]
        public void EngineRefusesUnknownCipherAndComponentRefusesWithoutKey()
        {
            var engine = Engine(Rnd(32), Rnd(16));
            engine.SetAlgorithmName("NOCIPHER");
            Assert.Equal(1048578, Assert.Throws<Core.SecureBlackboxErrorBase>(() => engine.Encrypt(new byte[16])).GetErrorCode());

            using (var c = new nsoftware.SecureBlackbox.SymmetricCrypto())
                Assert.Throws<LicenseException>(() => c.Encrypt(new byte[16]));
        }
    }
}
