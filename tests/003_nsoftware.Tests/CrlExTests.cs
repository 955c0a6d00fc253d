using System;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.X509;
using Xunit;

namespace Tests003
{
    /// <summary>SBCRLEx's TElCertificateRevocationListEx (the CRL the CRLManager engine holds): load, edit, and signing behind the unit's licence check.</summary>
    public class CrlExTests
    {
        [Fact]
        public void CrlExLoadsAndEditsCrlButSigningStopsAtLicenceCheck()
        {
            var now = new DateTime(2025, 3, 1, 12, 0, 0, DateTimeKind.Utc);
            var key = X509CertificateTests.NewKey();
            var g = new X509V2CrlGenerator();
            g.SetIssuerDN(new X509Name("CN=Test CA"));
            g.SetThisUpdate(now);
            g.SetNextUpdate(now.AddDays(7));
            g.AddCrlEntry(BigInteger.ValueOf(0x1234), now, CrlReason.KeyCompromise);
            byte[] der = g.Generate(new Asn1SignatureFactory("SHA256WithRSA", key.Private)).GetEncoded();

            var crl = new SBCRLEx.TElCertificateRevocationListEx();
            Assert.Equal(0, crl.LoadFromBuffer(der, 0, der.Length));
            Assert.Equal("CN=Test CA", crl.Issuer.SaveToDNString());
            Assert.Equal(1, crl.Add(new byte[] { 0x56 }));
            Assert.Equal(2, crl.Count);

            var ca = new SBX509.TElX509Certificate();
            ca.LoadFromBuffer(X509CertificateTests.MakeCert("CN=Test CA", "CN=Test CA", key, key.Private, now));
            byte[] signed;
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => crl.SaveToBuffer(out signed, ca));
        }
    }
}
