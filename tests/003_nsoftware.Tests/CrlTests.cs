using System;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.X509;
using SBCRL;
using SBX509;
using Xunit;

namespace Tests003
{
    /// <summary>TElCertificateRevocationList loading a CRL the test makes and answering for certificates.</summary>
    public class CrlTests
    {
        [Fact]
        public void LoadsCrlAndFindsRevokedCertificate()
        {
            var now = new DateTime(2025, 3, 1, 12, 0, 0, DateTimeKind.Utc);
            var key = X509CertificateTests.NewKey();
            var g = new X509V2CrlGenerator();
            g.SetIssuerDN(new X509Name("CN=Test CA"));
            g.SetThisUpdate(now);
            g.SetNextUpdate(now.AddDays(7));
            g.AddCrlEntry(BigInteger.ValueOf(0x1234), now, CrlReason.KeyCompromise);
            g.AddCrlEntry(BigInteger.ValueOf(0x99), now, CrlReason.Superseded);
            g.AddExtension(X509Extensions.CrlNumber, false, new CrlNumber(BigInteger.ValueOf(5)));
            byte[] der = g.Generate(new Asn1SignatureFactory("SHA256WithRSA", key.Private)).GetEncoded();

            var crl = new TElCertificateRevocationList();
            Assert.Equal(0, crl.LoadFromBuffer(der, 0, der.Length));
            Assert.Equal(der, crl.CRLBinary);
            Assert.Equal(2, crl.Count);
            Assert.Equal(new byte[] { 0x12, 0x34 }, crl.get_SerialNumbers(0));
            Assert.Equal(now, crl.get_RevocationDates(1));
            Assert.Equal(1, crl[0].Extensions.OtherCount);
            Assert.Equal(4, crl.Extensions.FIncluded);

            var revoked = new TElX509Certificate();
            revoked.LoadFromBuffer(X509CertificateTests.MakeCert("CN=Test CA", "CN=Leaf", key, key.Private, now));
            var otherIssuer = new TElX509Certificate();
            otherIssuer.LoadFromBuffer(X509CertificateTests.MakeCert("CN=Other CA", "CN=Leaf", key, key.Private, now));
            Assert.True(crl.IsPresent(revoked));
            Assert.False(crl.IsPresent(otherIssuer));
        }

        [Fact]
        public void LegacyLoadRefusesMalformedRevokedListBeforeExtensions()
        {
            var now = new DateTime(2025, 3, 1, 12, 0, 0, DateTimeKind.Utc);
            var alg = new AlgorithmIdentifier(Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers.Sha256WithRsaEncryption, Org.BouncyCastle.Asn1.DerNull.Instance);
            // The one revoked entry has its serial but no revocation date.
            var revoked = new Org.BouncyCastle.Asn1.DerSequence(new Org.BouncyCastle.Asn1.DerSequence(new Org.BouncyCastle.Asn1.DerInteger(0x1234)));
            var crlNumber = new Org.BouncyCastle.Asn1.DerSequence(X509Extensions.CrlNumber, new Org.BouncyCastle.Asn1.DerOctetString(new Org.BouncyCastle.Asn1.DerInteger(5)));
            var tbs = new Org.BouncyCastle.Asn1.DerSequence(new Org.BouncyCastle.Asn1.DerInteger(1), alg, new X509Name("CN=Test CA"),
                new Time(now), new Time(now.AddDays(7)), revoked,
                new Org.BouncyCastle.Asn1.DerTaggedObject(true, 0, new Org.BouncyCastle.Asn1.DerSequence(crlNumber)));
            byte[] der = new Org.BouncyCastle.Asn1.DerSequence(tbs, alg, new Org.BouncyCastle.Asn1.DerBitString(new byte[] { 1, 2, 3, 4 })).GetEncoded();

            var crl = new TElCertificateRevocationList { UseLegacyLoadMode = true };
            Assert.Equal(8705, crl.LoadFromBuffer(der, 0, der.Length));
        }

        [Fact]
        public void MalformedCrlGivesInvalidFormat()
        {
            var crl = new TElCertificateRevocationList();
            Assert.Equal(8705, crl.LoadFromBuffer(new byte[] { 0x30, 0x03, 0x02, 0x01, 0x05 }, 0, 5));
            Assert.Equal(0, crl.CRLSize);
        }
    }
}
