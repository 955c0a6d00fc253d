using System;
using SBX509;
using Xunit;

namespace Tests003
{
    /// <summary>TElX509Certificate's signature checks (needs the RSA public-key path of SBPublicKeyCrypto).</summary>
    public class X509CertificateSignatureTests
    {
        [Fact]
        public void ChecksSelfSignatureAndIssuerSignature()
        {
            var from = DateTime.UtcNow.AddDays(-1);
            var caKey = X509CertificateTests.NewKey();
            var ca = new TElX509Certificate();
            ca.LoadFromBuffer(X509CertificateTests.MakeCert("CN=Root", "CN=Root", caKey, caKey.Private, from));
            var leaf = new TElX509Certificate();
            leaf.LoadFromBuffer(X509CertificateTests.MakeCert("CN=Root", "CN=Leaf", X509CertificateTests.NewKey(), caKey.Private, from));
            Assert.True(ca.SelfSigned);
            Assert.True(ca.Validate());
            Assert.True(leaf.ValidateWithCA(ca));
            Assert.False(leaf.Validate());
            var chain = new TElX509CertificateChain();
            Assert.True(chain.Add(leaf));
            Assert.True(chain.Add(ca));
            int reason = 0;
            Assert.Equal(TSBCertificateValidity.cvSelfSigned, chain.Validate(ref reason, DateTime.MinValue));
        }
    }
}
