using System;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Ocsp;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;
using Xunit;

namespace Tests003
{
    /// <summary>The CRLManager and OCSPManager engines (Core.CrlManager, Core.OCSPManager2) the components create: a CRL loaded,
    /// read, extended and checked against its CA (signing stops at SBCRLEx's licence check); an OCSP response made for a
    /// certificate with the CA as responder, then read back and checked (BouncyCastle checks the DER).</summary>
    public class CrlOcspManagerTests
    {
        static readonly DateTime Now = new DateTime(2026, 3, 1, 12, 0, 0, DateTimeKind.Utc);

        static Core.CertificateEntry Entry(byte[] der, Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair key = null)
        {
            var e = new Core.CertificateEntry(der, 0, der.Length);
            if (key != null)
                e.NativeCertificate.LoadKeyFromBuffer(PrivateKeyInfoFactory.CreatePrivateKeyInfo(key.Private).ParsePrivateKey().GetEncoded());
            return e;
        }

        [Fact]
        public void CrlManagerReadsExtendsAndValidatesCrl()
        {
            var caKey = X509CertificateTests.NewKey();
            var g = new X509V2CrlGenerator();
            g.SetIssuerDN(new X509Name("CN=CRL CA"));
            g.SetThisUpdate(Now);
            g.SetNextUpdate(Now.AddDays(7));
            g.AddCrlEntry(BigInteger.ValueOf(0x1234), Now, CrlReason.KeyCompromise);
            byte[] der = g.Generate(new Asn1SignatureFactory("SHA256WithRSA", caKey.Private)).GetEncoded();

            var m = new Core.CrlManager(null, new object());
            m.LoadCrlFromBytes(der);
            Assert.Equal(1, m.GetEntryCount());
            m.SelectEntry(0);
            Assert.Equal(new byte[] { 0x12, 0x34 }, m.GetCurrentEntry().SerialNumber);
            Assert.Equal(0x0002, m.GetCurrentEntry().RevocationReason); // rrKeyCompromise
            int i = m.AddEntry(new byte[] { 0x56, 0x78 }, Core.ValueUtilities.FormatDateTime(Now), 0x0100); // rrPrivilegeWithdrawn
            m.SelectEntry(i);
            Assert.Equal(0x0100, m.GetCurrentEntry().RevocationReason);
            Assert.Equal(der, m.GetCrlBytes(1));

            m.SetPrimary(Entry(X509CertificateTests.MakeCert("CN=CRL CA", "CN=CRL CA", caKey, caKey.Private, Now), caKey));
            Assert.Equal(0, m.ValidateCrl());
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => m.SignCrl());
        }

        [Fact]
        public void CrlManagerRejectsCrlOfAnotherKey()
        {
            var caKey = X509CertificateTests.NewKey();
            var otherKey = X509CertificateTests.NewKey();
            var g = new X509V2CrlGenerator();
            g.SetIssuerDN(new X509Name("CN=CRL CA"));
            g.SetThisUpdate(Now);
            byte[] der = g.Generate(new Asn1SignatureFactory("SHA256WithRSA", caKey.Private)).GetEncoded();
            var m = new Core.CrlManager(null, new object());
            m.LoadCrlFromBytes(der);
            m.SetPrimary(Entry(X509CertificateTests.MakeCert("CN=CRL CA", "CN=CRL CA", otherKey, otherKey.Private, Now)));
            Assert.Equal(2, m.ValidateCrl()); // bad signature
        }

        [Fact]
        public void OcspManagerMakesAndReadsResponse()
        {
            var caKey = X509CertificateTests.NewKey();
            var leafKey = X509CertificateTests.NewKey();
            byte[] caDer = X509CertificateTests.MakeCert("CN=OCSP CA", "CN=OCSP CA", caKey, caKey.Private, Now);
            byte[] leafDer = X509CertificateTests.MakeCert("CN=OCSP CA", "CN=Leaf", leafKey, caKey.Private, Now);

            var m = new Core.OCSPManager2(null, new object());
            m.ResetResponse();
            m.SetPrimary(Entry(caDer, caKey));
            m.SetSecondary(Entry(leafDer));
            m.AddEntry(2, Core.ValueUtilities.FormatDateTime(Now), 0x0002); // revoked, key compromise
            m.BuildSelfSignedResponse();
            Assert.Equal(2, m.GetCertificateStatus());
            Assert.Equal(0, m.Validate());

            var basic = (BasicOcspResp)new OcspResp(m.GetResponse().GetBytes()).GetResponseObject();
            Assert.True(basic.Verify(new X509Certificate(caDer).GetPublicKey()));
            Assert.Equal(CrlReason.KeyCompromise, ((RevokedStatus)basic.Responses[0].GetCertStatus()).RevocationReason);

            var otherKey = X509CertificateTests.NewKey();
            m.SetPrimary(Entry(X509CertificateTests.MakeCert("CN=OCSP CA", "CN=OCSP CA", otherKey, otherKey.Private, Now)));
            Assert.Equal(2, m.Validate()); // signature does not verify with another key of the same name
        }
    }
}
