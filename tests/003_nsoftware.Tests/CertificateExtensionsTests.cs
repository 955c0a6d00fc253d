using System;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using SBX509Ext;
using Xunit;

namespace Tests003
{
    /// <summary>The X.509 extension container read and written through its reader/writer, on a certificate the test makes.</summary>
    public class CertificateExtensionsTests
    {
        private static byte[] ExtensionsDer()
        {
            var gen = new RsaKeyPairGenerator();
            gen.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new SecureRandom(), 1024));
            var key = gen.GenerateKeyPair();
            var g = new X509V3CertificateGenerator();
            g.SetSerialNumber(BigInteger.One);
            g.SetIssuerDN(new X509Name("CN=Ext CA"));
            g.SetSubjectDN(new X509Name("CN=Ext CA"));
            g.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            g.SetNotAfter(DateTime.UtcNow.AddDays(1));
            g.SetPublicKey(key.Public);
            g.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(2));
            g.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsage.KeyCertSign | KeyUsage.CrlSign));
            g.AddExtension(X509Extensions.SubjectAlternativeName, false, new GeneralNames(new GeneralName(GeneralName.DnsName, "ca.test")));
            g.AddExtension(X509Extensions.CrlDistributionPoints, false, new CrlDistPoint(new[] { new DistributionPoint(
                new DistributionPointName(new GeneralNames(new GeneralName(GeneralName.UniformResourceIdentifier, "http://127.0.0.1/ca.crl"))),
                new ReasonFlags(ReasonFlags.KeyCompromise | ReasonFlags.AACompromise), null) }));
            g.AddExtension("1.2.3.4.5", false, new DerUtf8String("other"));
            var cert = g.Generate(new Asn1SignatureFactory("SHA256WithRSA", key.Private));
            return cert.CertificateStructure.TbsCertificate.Extensions.GetEncoded();
        }

        [Fact]
        public void LoadsAndSavesExtensions()
        {
            byte[] der = ExtensionsDer();
            var exts = new TElCertificateExtensions();
            exts.Load(der, 0, der.Length);
            Assert.Equal(0x1000 | 0x100 | 0x40 | 0x4, exts.Included);
            Assert.True(exts.BasicConstraints.CA);
            Assert.True(exts.BasicConstraints.Critical);
            Assert.Equal(2, exts.BasicConstraints.PathLenConstraint);
            Assert.True(exts.KeyUsage.KeyCertSign && exts.KeyUsage.CRLSign && !exts.KeyUsage.DigitalSignature);
            Assert.Equal("ca.test", exts.SubjectAlternativeName.Content[0].DNSName);
            Assert.Equal("http://127.0.0.1/ca.crl", exts.CRLDistributionPoints[0].Name[0].UniformResourceIdentifier);
            Assert.Equal((1 << 1) | (1 << 10), exts.CRLDistributionPoints[0].ReasonFlags);
            Assert.Equal(1, exts.OtherCount);
            // Written back from what was read, the extensions keep their set (the writer orders them by the container's fields).
            var again = new TElCertificateExtensions();
            byte[] saved = exts.Save();
            again.Load(saved, 0, saved.Length);
            Assert.Equal(exts.Included, again.Included);
            Assert.Equal(2, again.BasicConstraints.PathLenConstraint);
            Assert.Equal((1 << 1) | (1 << 10), again.CRLDistributionPoints[0].ReasonFlags);
            Assert.Equal(der.Length, saved.Length);
        }

        [Fact]
        public void CertificateLoadedFromBytesListsAltNamesOnSeparateLines()
        {
            var gen = new RsaKeyPairGenerator();
            gen.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new SecureRandom(), 1024));
            var key = gen.GenerateKeyPair();
            var g = new X509V3CertificateGenerator();
            g.SetSerialNumber(BigInteger.Two);
            g.SetIssuerDN(new X509Name("CN=Alt names"));
            g.SetSubjectDN(new X509Name("CN=Alt names"));
            g.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            g.SetNotAfter(DateTime.UtcNow.AddDays(1));
            g.SetPublicKey(key.Public);
            g.AddExtension(X509Extensions.SubjectAlternativeName, false, new GeneralNames(new[] { new GeneralName(GeneralName.DnsName, "a.test"), new GeneralName(GeneralName.DnsName, "b.test") }));
            byte[] der = g.Generate(new Asn1SignatureFactory("SHA256WithRSA", key.Private)).GetEncoded();
            var entry = new Core.CertificateEntry(der, 0, der.Length);
            Assert.Equal("a.test\r\nb.test", entry.GetSubjectAltNames());
        }

        [Fact]
        public void MalformedExtensionsRaise()
        {
            byte[] der = ExtensionsDer();
            der[0] = 0x31; // a SET where the Extensions SEQUENCE belongs
            Assert.Throws<EElCertificateError>(() => new TElCertificateExtensions().Load(der, 0, der.Length));
            // A known extension whose value does not decode is left out by the lenient reader and raised by the strict one.
            var exts = new TElCertificateExtensions();
            new TElExtensionReader(exts, false).ParseExtension(SBConstants.__Global.SB_CERT_OID_KEY_USAGE, true, new byte[] { 4, 0 });
            Assert.Equal(0, exts.Included);
            Assert.Throws<EElCertificateExtensionError>(() =>
                new TElExtensionReader(exts, true).ParseExtension(SBConstants.__Global.SB_CERT_OID_KEY_USAGE, true, new byte[] { 4, 0 }));
        }
    }
}
