using System.Security.Cryptography;
using Org.BouncyCastle.Security;
using SBPublicKeyCrypto;
using Xunit;

namespace Tests003
{
    /// <summary>TElRSAPublicKeyCrypto over a TElRSAKeyMaterial loaded from a SubjectPublicKeyInfo, as the X.509 code checks a signature.</summary>
    public class RsaPublicKeyCryptoTests
    {
        static TSBPublicKeyVerificationResult Verify(byte[] spki, byte[] data, byte[] sig)
        {
            var km = new TElRSAKeyMaterial();
            km.LoadPublic(spki, 0, spki.Length);
            var crypto = new TElRSAPublicKeyCrypto();
            crypto.KeyMaterial = km;
            crypto.HashAlgorithm = 28932; // SHA-256
            return crypto.VerifyDetached(data, 0, data.Length, sig, 0, sig.Length);
        }

        [Fact]
        public void Sha256Pkcs1SignatureVerifies()
        {
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                var pub = DotNetUtilities.GetRsaPublicKey(rsa.ExportParameters(false));
                byte[] spki = Org.BouncyCastle.X509.SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(pub).GetEncoded();
                byte[] data = System.Text.Encoding.ASCII.GetBytes("tbsCertificate bytes");
                byte[] sig = rsa.SignData(data, CryptoConfig.MapNameToOID("SHA256"));
                Assert.Equal(TSBPublicKeyVerificationResult.pkvrSuccess, Verify(spki, data, sig));
                sig[sig.Length - 1] ^= 1;
                Assert.Equal(TSBPublicKeyVerificationResult.pkvrInvalidSignature, Verify(spki, data, sig));
            }
        }
    }
}
