using System;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.X509;
using Xunit;

namespace Tests003
{
    /// <summary>Core.CrlHolder (the engines' CRL object) over SBCRLEx's TElCertificateRevocationListEx: load and read; signing stops at the unit's licence check.</summary>
    public class CrlHolderTests
    {
        [Fact]
        public void HolderLoadsCrlAndReadsFieldsButSigningStopsAtLicenceCheck()
        {
            var now = new DateTime(2025, 3, 1, 12, 0, 0, DateTimeKind.Utc);
            var key = X509CertificateTests.NewKey();
            var g = new X509V2CrlGenerator();
            g.SetIssuerDN(new X509Name("CN=Test CA"));
            g.SetThisUpdate(now);
            g.SetNextUpdate(now.AddDays(7));
            g.AddCrlEntry(BigInteger.ValueOf(0x1234), now, CrlReason.KeyCompromise);
            g.AddExtension(X509Extensions.DeltaCrlIndicator, true, new CrlNumber(BigInteger.ValueOf(4)));
            byte[] der = g.Generate(new Asn1SignatureFactory("SHA256WithRSA", key.Private)).GetEncoded();

            var crl = new Core.CrlHolder(der, 0, der.Length);
            Assert.Equal("CN=Test CA", crl.GetIssuerDn());
            Assert.Equal(1, crl.GetEntryCount());
            Assert.Equal(1, crl.IsDelta);
            Assert.Equal(now, crl.NativeCRL.ThisUpdate);
            Assert.Equal(der, crl.SaveToBytes());
            Assert.Equal(new Org.BouncyCastle.X509.X509Crl(der).GetTbsCertList(), crl.GetTbsBytes());

            var ca = new SBX509.TElX509Certificate();
            ca.LoadFromBuffer(X509CertificateTests.MakeCert("CN=Test CA", "CN=Test CA", key, key.Private, now));
            byte[] signed;
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => crl.NativeCRL.SaveToBuffer(out signed, ca));
        }
    }
}
