using System;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Xunit;

namespace Tests003
{
    /// <summary>CAdES levels that embed validation data, made by Core.CadesSigner: the processor validates the signer's chain
    /// offline (a test CA trusted, its CRL known) and embeds what the validator used; the verifier engine reads the level back.</summary>
    public class CAdESLevelsTests
    {
        internal static byte[] Sign(int level, bool revoked, int upgradeTo = 0)
        {
            var gen = new RsaKeyPairGenerator();
            gen.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new SecureRandom(), 1024));
            var caKey = gen.GenerateKeyPair();
            var leafKey = gen.GenerateKeyPair();
            byte[] Issue(string subject, Org.BouncyCastle.Crypto.AsymmetricKeyParameter key, long serial, bool ca)
            {
                var g = new Org.BouncyCastle.X509.X509V3CertificateGenerator();
                g.SetSerialNumber(BigInteger.ValueOf(serial));
                g.SetIssuerDN(new X509Name("CN=Levels CA"));
                g.SetSubjectDN(new X509Name(subject));
                g.SetNotBefore(DateTime.UtcNow.AddDays(-1));
                g.SetNotAfter(DateTime.UtcNow.AddDays(30));
                g.SetPublicKey(key);
                g.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(ca));
                return g.Generate(new Asn1SignatureFactory("SHA256WithRSA", caKey.Private)).GetEncoded();
            }
            byte[] caDer = Issue("CN=Levels CA", caKey.Public, 1, true), leaf = Issue("CN=Levels Leaf", leafKey.Public, 5, false);
            var crl = new Org.BouncyCastle.X509.X509V2CrlGenerator();
            crl.SetIssuerDN(new X509Name("CN=Levels CA"));
            crl.SetThisUpdate(DateTime.UtcNow.AddMinutes(-5));
            crl.SetNextUpdate(DateTime.UtcNow.AddDays(1));
            if (revoked)
                crl.AddCrlEntry(BigInteger.ValueOf(5), DateTime.UtcNow.AddMinutes(-10), CrlReason.KeyCompromise);
            byte[] crlDer = crl.Generate(new Asn1SignatureFactory("SHA256WithRSA", caKey.Private)).GetEncoded();

            var entry = new Core.CertificateEntry(leaf, 0, leaf.Length);
            entry.NativeCertificate.LoadKeyFromBuffer(Org.BouncyCastle.Pkcs.PrivateKeyInfoFactory.CreatePrivateKeyInfo(leafKey.Private).ParsePrivateKey().GetEncoded());
            var signer = new Core.CadesSigner(new CAdESTests.SignerEvents(), new object());
            signer.InputBytes = Encoding.ASCII.GetBytes("long-term content");
            signer.SigningCertificate = entry;
            signer.SetTimestampHashOid("virtual://tsa");
            ((Core.CadesSignatureSettings)signer.NewSignature).SetSigningLevel(level);
            signer.GetTrustedCertificates().Add(new Core.CertificateEntry(caDer, 0, caDer.Length));
            signer.GetKnownCrls().Add(new Core.CrlHolder(crlDer, 0, crlDer.Length));
            signer.SetRevocationCheckOption((int)nsoftware.SecureBlackbox.CAdESSignerRevocationChecks.crcAllCRL);
            signer.SetAllowIncompleteChain(true); // offline: the known CRL only
            signer.Sign();
            if (upgradeTo > 0) // the signature read back and upgraded
            {
                signer.SetRawCertificate(signer.GetSigningData());
                signer.InputBytes = null;
                signer.Upgrade("0", upgradeTo);
            }
            return signer.GetSigningData();
        }

        [Theory]
        [InlineData(14, 26, "1.2.840.113549.1.9.16.2.25")] // XL type 1: refs, values, CAdES-C timestamp (signing-certificate-v2: read as extended)
        [InlineData(4, 4, null)]                               // baseline LT: values only
        public void LevelWithValidationDataIsReadBack(int level, int readLevel, string escOid)
        {
            byte[] signed = Sign(level, false);
            SignerInformation s = null;
            foreach (SignerInformation i in new CmsSignedData(signed).GetSignerInfos().GetSigners()) s = i;
            var attrs = s.UnsignedAttributes;
            Assert.Equal(escOid != null, attrs[new DerObjectIdentifier("1.2.840.113549.1.9.16.2.21")] != null); // complete certificate refs
            Assert.NotNull(attrs[new DerObjectIdentifier("1.2.840.113549.1.9.16.2.23")]); // certificate values: the CA
            var crls = (Asn1Sequence)((Asn1TaggedObject)((Asn1Sequence)attrs[new DerObjectIdentifier("1.2.840.113549.1.9.16.2.24")].AttrValues[0])[0]).GetObject();
            Assert.Equal(1, crls.Count); // revocation values: the CRL used
            if (escOid != null)
                new Org.BouncyCastle.Tsp.TimeStampToken(Org.BouncyCastle.Asn1.Cms.ContentInfo.GetInstance(attrs[new DerObjectIdentifier(escOid)].AttrValues[0])).Validate(TspClientTests.Cert);

            // The verifier engine tells the level; the chain validates with the CA trusted and the embedded CRL only.
            var component = new nsoftware.SecureBlackbox.CAdESVerifier();
            int chain = -1;
            component.OnChainValidated += (o, e) => chain = e.ValidationResult;
            var engine = new Core.CadesVerifier(component, new object());
            byte[] ca = ((Asn1Sequence)attrs[new DerObjectIdentifier("1.2.840.113549.1.9.16.2.23")].AttrValues[0])[0].GetEncoded();
            engine.GetTrustedCertificates().Add(new Core.CertificateEntry(ca, 0, ca.Length));
            engine.SetRevocationCheckOption((int)nsoftware.SecureBlackbox.CAdESVerifierRevocationChecks.crcAllCRL);
            engine.SetAllowIncompleteChain(true);
            engine.SetRawCertificate(signed);
            engine.Verify();
            Assert.Equal(readLevel, ((Core.CadesSignatureSettings)engine.NewSignatures.GetEntry(0)).GetSigningLevel());
            Assert.Equal(0, chain);
        }

        [Fact]
        public void RevokedSignerCertificateIsRefused()
        {
            var e = Assert.Throws<Core.SecureBlackboxErrorBase>(() => Sign(14, true));
            Assert.Equal(9283, e.GetErrorCode());
            Assert.Contains("reason 2", e.Message); // vrRevoked
        }
    }
}
