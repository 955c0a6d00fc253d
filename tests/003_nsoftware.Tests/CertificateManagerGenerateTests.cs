using System;
using Org.BouncyCastle.X509;
using Xunit;

namespace Tests003
{
    /// <summary>Certificate generation and signing through the CertificateManager engine (Core.CertificateManager2), checked with BouncyCastle.</summary>
    public class CertificateManagerGenerateTests
    {
        static X509Certificate Parse(byte[] der) { return new X509CertificateParser().ReadCertificate(der); }

        static Core.CertificateManager2 SelfSignedCa()
        {
            var ca = new Core.CertificateManager2(null, new object());
            ca.GenerateCertificate(1, "", "CN=Test CA, O=Example");   // CreateNew: a self-signed sample
            ca.GenerateAndSign(1024);                                  // Generate(keyBits): new key, self-signed again
            return ca;
        }

        [Fact]
        public void EngineGeneratesSelfSignedAndCaSignedCertificates()
        {
            var ca = SelfSignedCa();
            X509Certificate caCert = Parse(ca.ExportToBuffer(1, false, ""));
            caCert.Verify(caCert.GetPublicKey());
            Assert.Equal("CN=Test CA,O=Example", caCert.SubjectDN.ToString());
            Assert.Equal(1024, ((Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters)caCert.GetPublicKey()).Modulus.BitLength);

            var leaf = new Core.CertificateManager2(null, new object());
            leaf.GenerateCertificate(1, "tls", "CN=Leaf");              // TLS server sample: extended key usage serverAuth
            leaf.SetCaHolder(ca.GetPrimaryHolder());
            leaf.GenerateAndSign(1024);
            X509Certificate leafCert = Parse(leaf.ExportToBuffer(1, false, ""));
            leafCert.Verify(caCert.GetPublicKey());
            Assert.Equal(caCert.SubjectDN, leafCert.IssuerDN);
            Assert.Equal("CN=Leaf", leafCert.SubjectDN.ToString());
            Assert.Equal("1.3.6.1.5.5.7.3.1", string.Join(",", leafCert.GetExtendedKeyUsage()));
        }

        [Fact]
        public void EngineSignsCertificateRequestWithCa()
        {
            var ca = SelfSignedCa();
            var req = new Core.CertificateManager2(null, new object());
            req.GenerateCertificate(2, "", "CN=Requester");
            // The request's public key, as a loaded request holds it (request loading stops at SBPKCS10's licence check).
            var key = new SBPublicKeyCrypto.TElRSAKeyMaterial();
            key.Generate(1024);
            byte[] modulus = key.PublicModulus;
            SBPKCS10.TElCertificateRequest native = req.GetPrimaryHolder().NativeRequest;
            native.FKeyMaterial = key;
            native.FAlgorithmIdentifier = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(0);
            req.GetPrimaryHolder().HashAlgorithm = "SHA256";
            req.SetCaHolder(ca.GetPrimaryHolder());
            req.GenerateAndSign(0);

            X509Certificate cert = Parse(req.ExportToBuffer(1, false, ""));
            cert.Verify(Parse(ca.ExportToBuffer(1, false, "")).GetPublicKey());
            Assert.Equal("CN=Requester", cert.SubjectDN.ToString());
            Assert.Equal("CN=Test CA,O=Example", cert.IssuerDN.ToString());
            Assert.Equal(modulus, ((Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters)cert.GetPublicKey()).Modulus.ToByteArrayUnsigned());
        }

        [Fact]
        public void CaWithoutPrivateKeyCannotSign()
        {
            var key = X509CertificateTests.NewKey();
            byte[] der = X509CertificateTests.MakeCert("CN=Public CA", "CN=Public CA", key, key.Private, DateTime.UtcNow.AddDays(-1));
            var ca = new Core.CertificateManager2(null, new object());
            ca.ImportFromBuffer(der, "");
            var leaf = new Core.CertificateManager2(null, new object());
            leaf.GenerateCertificate(1, "", "CN=Leaf");
            leaf.SetCaHolder(ca.GetPrimaryHolder());
            Assert.Throws<SBX509.EElX509Error>(() => leaf.GenerateAndSign(1024));
        }
    }
}
