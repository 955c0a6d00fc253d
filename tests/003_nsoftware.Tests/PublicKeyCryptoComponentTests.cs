using System.ComponentModel;
using System.Security.Cryptography;
using Org.BouncyCastle.Security;
using Xunit;

namespace Tests003
{
    /// <summary>The PublicKeyCrypto component's engine (Core.PublicKeyCryptoFunction, the object PublicKeyCrypto creates in its constructor).</summary>
    public class PublicKeyCryptoComponentTests
    {
        private static int VerifyThroughEngine(byte[] spki, byte[] data, byte[] sig, string scheme = null)
        {
            var km = new SBPublicKeyCrypto.TElRSAKeyMaterial();
            km.LoadPublic(spki, 0, spki.Length);
            var key = new Core.CryptoKey2();
            key.AssignKey(km);
            var engine = new Core.PublicKeyCryptoFunction(null, new object());
            engine.SetKey(key);
            engine.SetHashAlgorithm("SHA256");
            if (scheme != null) engine.SetScheme(scheme);
            engine.VerifyDetached(data, sig);
            return engine.GetValidationResult();
        }

        [Fact]
        public void EngineVerifiesRsaSha256Signature()
        {
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                byte[] spki = Org.BouncyCastle.X509.SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(
                    DotNetUtilities.GetRsaPublicKey(rsa.ExportParameters(false))).GetEncoded();
                byte[] data = System.Text.Encoding.ASCII.GetBytes("data signed by the test");
                byte[] sig = rsa.SignData(data, CryptoConfig.MapNameToOID("SHA256"));
                Assert.Equal(0, VerifyThroughEngine(spki, data, sig)); // svtValid
                sig[10] ^= 1;
                Assert.Equal(2, VerifyThroughEngine(spki, data, sig)); // svtCorrupted
            }
        }

        [Fact]
        public void EngineRefusesPssAndComponentRefusesWithoutKey()
        {
            using (var rsa = new RSACryptoServiceProvider(1024))
            {
                byte[] spki = Org.BouncyCastle.X509.SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(
                    DotNetUtilities.GetRsaPublicKey(rsa.ExportParameters(false))).GetEncoded();
                Assert.Contains("scheme", Assert.ThrowsAny<SBPublicKeyCrypto.EElPublicKeyCryptoError>(() => VerifyThroughEngine(spki, new byte[] { 1 }, new byte[128], "PSS")).Message);
            }
            using (var c = new nsoftware.SecureBlackbox.PublicKeyCrypto())
                Assert.Throws<LicenseException>(() => c.VerifyDetached(new byte[] { 1 }, new byte[] { 2 }));
        }
    }
}
