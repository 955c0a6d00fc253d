using System;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using SBX509;
using Xunit;

namespace Tests003
{
    /// <summary>TElX509Certificate loading a DER certificate the test makes, and its signature checks.</summary>
    public class X509CertificateTests
    {
        internal static AsymmetricCipherKeyPair NewKey()
        {
            var gen = new RsaKeyPairGenerator();
            gen.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            return gen.GenerateKeyPair();
        }

        internal static byte[] MakeCert(string issuer, string subject, AsymmetricCipherKeyPair key, AsymmetricKeyParameter signer, DateTime from)
        {
            var g = new X509V3CertificateGenerator();
            g.SetSerialNumber(BigInteger.ValueOf(0x1234));
            g.SetIssuerDN(new X509Name(issuer));
            g.SetSubjectDN(new X509Name(subject));
            g.SetNotBefore(from);
            g.SetNotAfter(from.AddDays(30));
            g.SetPublicKey(key.Public);
            g.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(true));
            return g.Generate(new Asn1SignatureFactory("SHA256WithRSA", signer)).GetEncoded();
        }

        [Fact]
        public void LoadsCertificateFromDer()
        {
            var from = new DateTime(2025, 3, 1, 12, 0, 0, DateTimeKind.Utc);
            var key = NewKey();
            byte[] der = MakeCert("C=DE, O=Test Org, CN=Test CA", "C=DE, O=Test Org, CN=Test Leaf", key, key.Private, from);
            var cert = new TElX509Certificate();
            cert.LoadFromBuffer(der);
            Assert.Equal(der, cert.CertificateBinary);
            Assert.Equal("Test CA", cert.IssuerName.CommonName);
            Assert.Equal("Test Leaf", cert.SubjectName.CommonName);
            Assert.Equal("Test Org", cert.SubjectName.Organization);
            Assert.Equal(new byte[] { 0x12, 0x34 }, cert.SerialNumber);
            Assert.Equal(from, cert.ValidFrom);
            Assert.Equal(from.AddDays(30), cert.ValidTo);
            Assert.Equal(3, cert.Version);
            Assert.Equal(0, cert.PublicKeyAlgorithm);
            Assert.Equal(8, cert.SignatureAlgorithm);
            Assert.True(cert.Extensions.BasicConstraints.CA);
            Assert.False(cert.SelfSigned);
        }

        [Fact]
        public void MalformedDerRaisesX509Error()
        {
            var cert = new TElX509Certificate();
            var e = Assert.Throws<EElX509Error>(() => cert.LoadFromBuffer(new byte[] { 0x30, 0x03, 0x02, 0x01, 0x05 }));
            Assert.Equal(20493, e.FErrorCode);
        }

        [Fact]
        public void PemRangeOverloadLoadsTheCertificateInsideTheRange()
        {
            var from = new DateTime(2025, 3, 1, 12, 0, 0, DateTimeKind.Utc);
            var key = NewKey();
            string first = "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(MakeCert("CN=Test CA", "CN=First", key, key.Private, from)) + "\n-----END CERTIFICATE-----\n";
            string second = "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(MakeCert("CN=Test CA", "CN=Second", key, key.Private, from)) + "\n-----END CERTIFICATE-----\n";
            byte[] both = System.Text.Encoding.ASCII.GetBytes(first + second);
            var cert = new TElX509Certificate();
            Assert.Equal(0, cert.LoadFromBufferPEM(both, first.Length, second.Length, ""));
            Assert.Equal("Second", cert.SubjectName.CommonName);
        }
    }
}
