using System;
using System.Linq;
using System.Text;
using SBPublicKeyCrypto;
using Xunit;

namespace Tests003
{
    /// <summary>Key import of CryptoKeyStorage's engine (Core.Pkcs11KeyStorage) through the CryptoKeyManager engine's import members.</summary>
    public class CryptoKeyImportTests
    {
        [Fact]
        public void EngineImportsPkcs8RsaPemAndRefusesGarbage()
        {
            var km = new TElRSAKeyMaterial();
            km.Generate(1024);
            byte[] rsa = km.SaveSecret();
            int n = rsa.Length;
            byte[] p8 = new byte[] { 0x30, 0x82, (byte)((n + 22) >> 8), (byte)(n + 22), 2, 1, 0, 0x30, 0x0D, 6, 9, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 1, 1, 1, 5, 0,
                4, 0x82, (byte)(n >> 8), (byte)n }.Concat(rsa).ToArray();
            string pem = "-----BEGIN PRIVATE KEY-----\n" + Convert.ToBase64String(p8, Base64FormattingOptions.InsertLineBreaks) + "\n-----END PRIVATE KEY-----\n";

            var storage = new Core.Pkcs11KeyStorage(null, new object());
            storage.CreateNew("memory", "");
            Assert.Throws<Core.SecureBlackboxErrorBase>(() => storage.Import(Encoding.ASCII.GetBytes("not a key"), 0, "", "", "", 0, ""));
            Assert.Empty(storage.GetKeys());

            storage.Import(Encoding.ASCII.GetBytes(pem), 0, "", "", "", 0, "");
            Assert.Single(storage.GetKeys());
            var loaded = (TElRSAKeyMaterial)storage.GetKeys()[0].NativeKey;
            Assert.True(loaded.SecretKey);
            Assert.Equal(km.SavePublic(), loaded.SavePublic());
            storage.Close(false);
        }
    }
}
