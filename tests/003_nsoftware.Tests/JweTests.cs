using System.Text;
using Xunit;

namespace Tests003
{
    /// <summary>JWE (TElJWEncryption) through the SymmetricCrypto component's engine (Core.CryptoEngine): encodings 3 (compact) and 4 (JSON).</summary>
    public class JweTests
    {
        internal static Core.CryptoEngine Jwe(byte[] key, string keyAlg, int encoding, bool decrypt)
        {
            var engine = SymmetricCryptoComponentTests.Engine(key, new byte[16]);
            engine.SetAlgorithmName("AES128");
            engine.SetConfig("KeyAlgorithm", keyAlg);
            engine.SetConfig("Compress", "true");
            if (decrypt) engine.SetInputEncoding(encoding); else engine.SetOutputEncoding(encoding);
            return engine;
        }

        [Fact]
        public void EngineJweRoundTripsCompactA128KWAndJsonDir()
        {
            byte[] data = Encoding.UTF8.GetBytes("JWE payload, JWE payload, JWE payload");
            byte[] kek = SymmetricCryptoComponentTests.Rnd(16), cek = SymmetricCryptoComponentTests.Rnd(32);
            string compact = Encoding.UTF8.GetString(Jwe(kek, "A128KW", 3, false).Encrypt(data));
            Assert.Equal(5, compact.Split('.').Length);
            Assert.Equal(data, Jwe(kek, "A128KW", 3, true).Decrypt(Encoding.UTF8.GetBytes(compact)));
            byte[] json = Jwe(cek, "dir", 4, false).Encrypt(data);
            Assert.Contains("\"ciphertext\"", Encoding.UTF8.GetString(json));
            Assert.Equal(data, Jwe(cek, "dir", 4, true).Decrypt(json));
        }

        [Fact]
        public void EngineJweRefusesTamperedTag()
        {
            byte[] kek = SymmetricCryptoComponentTests.Rnd(16);
            string compact = Encoding.UTF8.GetString(Jwe(kek, "A128KW", 3, false).Encrypt(new byte[20]));
            string tampered = compact.Substring(0, compact.Length - 2) + (compact[compact.Length - 2] == 'A' ? "BA" : "AA");
            var ex = Assert.Throws<Core.SecureBlackboxErrorBase>(() => Jwe(kek, "A128KW", 3, true).Decrypt(Encoding.UTF8.GetBytes(tampered)));
            Assert.Equal(42991619, ex.GetErrorCode());
        }
    }
}
