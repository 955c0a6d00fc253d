using System;
using System.Text;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace Tests003
{
    /// <summary>The certificate validator (SBCertValidator's TElX509CertificateValidator) as the CAdES verifier engine runs it:
    /// chain validation on, a test CA trusted or not, its CRL known (the leaf's keys are needed to sign, so the CA is made here).</summary>
    public class CertValidatorTests
    {
        static X509Certificate Issue(AsymmetricCipherKeyPair caKey, string subject, AsymmetricKeyParameter key, long serial, bool ca)
        {
            var g = new X509V3CertificateGenerator();
            g.SetSerialNumber(BigInteger.ValueOf(serial));
            g.SetIssuerDN(new X509Name("CN=Validator Test CA"));
            g.SetSubjectDN(new X509Name(subject));
            g.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            g.SetNotAfter(DateTime.UtcNow.AddDays(30));
            g.SetPublicKey(key);
            g.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(ca));
            if (ca)
                g.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsage.KeyCertSign | KeyUsage.CrlSign));
            return g.Generate(new Asn1SignatureFactory("SHA256WithRSA", caKey.Private));
        }

        /// <summary>Signs with a leaf of a fresh CA and verifies through Core.CadesVerifier; returns the ChainValidated result
        /// and details (the reason bits).</summary>
        static (int, int) VerifyChain(bool trustCa, bool revoked)
        {
            var gen = new RsaKeyPairGenerator();
            gen.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            var caKey = gen.GenerateKeyPair();
            var leafKey = gen.GenerateKeyPair();
            byte[] ca = Issue(caKey, "CN=Validator Test CA", caKey.Public, 1, true).GetEncoded();
            byte[] leaf = Issue(caKey, "CN=Validator Test Leaf", leafKey.Public, 7, false).GetEncoded();
            var crl = new X509V2CrlGenerator();
            crl.SetIssuerDN(new X509Name("CN=Validator Test CA"));
            crl.SetThisUpdate(DateTime.UtcNow.AddMinutes(-5));
            crl.SetNextUpdate(DateTime.UtcNow.AddDays(1));
            if (revoked)
                crl.AddCrlEntry(BigInteger.ValueOf(7), DateTime.UtcNow.AddMinutes(-10), CrlReason.KeyCompromise);
            byte[] crlDer = crl.Generate(new Asn1SignatureFactory("SHA256WithRSA", caKey.Private)).GetEncoded();

            var entry = new Core.CertificateEntry(leaf, 0, leaf.Length);
            entry.NativeCertificate.LoadKeyFromBuffer(Org.BouncyCastle.Pkcs.PrivateKeyInfoFactory.CreatePrivateKeyInfo(leafKey.Private).ParsePrivateKey().GetEncoded());
            var signer = new Core.CadesSigner(null, new object());
            signer.InputBytes = Encoding.ASCII.GetBytes("validated content");
            signer.SigningCertificate = entry;
            signer.Sign();

            var component = new nsoftware.SecureBlackbox.CAdESVerifier();
            int result = -1, details = -1;
            component.OnChainValidated += (s, e) => { result = e.ValidationResult; details = e.ValidationDetails; };
            var engine = new Core.CadesVerifier(component, new object());
            if (trustCa)
                engine.GetTrustedCertificates().Add(new Core.CertificateEntry(ca, 0, ca.Length));
            engine.GetKnownCrls().Add(new Core.CrlHolder(crlDer, 0, crlDer.Length));
            engine.SetRevocationCheckOption((int)nsoftware.SecureBlackbox.CAdESVerifierRevocationChecks.crcAllCRL);
            engine.SetAllowIncompleteChain(true); // offline: the known CRL only
            engine.SetRawCertificate(signer.GetSigningData());
            engine.Verify();
            return (result, details);
        }

        [Fact]
        public void TrustedChainWithKnownCrlIsValid()
        {
            Assert.Equal((0, 0), VerifyChain(true, false));
        }

        [Fact]
        public void UntrustedOrRevokedLeafIsInvalid()
        {
            var (untrusted, _) = VerifyChain(false, false);
            Assert.Equal(2, untrusted);
            var (revoked, reason) = VerifyChain(true, true);
            Assert.Equal(2, revoked);
            Assert.Equal(2, reason & 2); // vrRevoked
        }
    }
}
