using System.Text;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace Tests003
{
    /// <summary>ECDSA (P-256) and RSA-PSS messages signed by the MessageSigner engine over SBMessages.TElMessageSigner, checked by
    /// BouncyCastle and by the MessageVerifier engine's steps (TElMessageVerifier.VerifyECDSA / VerifyRSAPSS).</summary>
    public class MessageSignerEcTests
    {
        static byte[] Sign(bool ec, byte[] text)
        {
            var (key, cert) = Pkcs7MessageTests.MakeCert(23);
            if (ec)
            {
                var gen = new ECKeyPairGenerator();
                gen.Init(new ECKeyGenerationParameters(Org.BouncyCastle.Asn1.Sec.SecObjectIdentifiers.SecP256r1, new SecureRandom()));
                key = gen.GenerateKeyPair();
                var g = new X509V3CertificateGenerator();
                g.SetSerialNumber(BigInteger.ValueOf(24));
                g.SetIssuerDN(new Org.BouncyCastle.Asn1.X509.X509Name("CN=EC CMS Test"));
                g.SetSubjectDN(new Org.BouncyCastle.Asn1.X509.X509Name("CN=EC CMS Test"));
                g.SetNotBefore(System.DateTime.UtcNow.AddDays(-1));
                g.SetNotAfter(System.DateTime.UtcNow.AddDays(30));
                g.SetPublicKey(key.Public);
                cert = g.Generate(new Asn1SignatureFactory("SHA256WithECDSA", key.Private));
            }
            byte[] der = cert.GetEncoded();
            var entry = new Core.CertificateEntry(der, 0, der.Length);
            entry.NativeCertificate.LoadKeyFromBuffer(Org.BouncyCastle.Pkcs.PrivateKeyInfoFactory.CreatePrivateKeyInfo(key.Private).ParsePrivateKey().GetEncoded());
            var engine = new Core.SignerComponent(null, new object());
            engine.SetSignerCertificate(entry);
            engine.SetHashAlgorithm("SHA256");
            engine.SetInputBytes(text);
            engine.FMessageSigner.UsePSS = !ec;
            engine.Sign();
            byte[] signed = engine.GetOutputBytes();
            foreach (SignerInformation s in new CmsSignedData(signed).GetSignerInfos().GetSigners())
                Assert.True(s.Verify(cert));
            return signed;
        }

        [Fact]
        public void EcdsaAndPssMessagesVerifyAndTamperedEcdsaSignatureFails()
        {
            byte[] text = Encoding.ASCII.GetBytes("signed with EC and PSS");
            byte[] der = Sign(true, text);
            var verifier = new Core.MessageVerifierComponent(null, new object());
            verifier.SetInputBytes(der);
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => verifier.Verify());
            Assert.Equal(0, MessageVerifierEngineTests.Run(verifier, Sign(false, text), text));
            Assert.Equal(0, MessageVerifierEngineTests.Run(verifier, der, text));
            der[der.Length - 3] ^= 1; // inside the ECDSA-Sig-Value's s
            Assert.Equal(8204, MessageVerifierEngineTests.Run(verifier, der, text));
            Assert.Equal(2, verifier.GetValidity());
        }
    }
}
