using Core;
using nsoftware.SecureBlackbox;
using Xunit;

namespace Tests003
{
    /// <summary>
    /// The engine CertificateValidator creates, set up the way 028's Form1 sets up the component
    /// (certificate, revocation check, system certificates, trusted certificates), behind its licence check.
    /// </summary>
    /// <summary>Certificates are loaded from .cer files, as Form1 loads them.</summary>
    public class CertificateValidatorEngineTests : IClassFixture<TestPki>
    {
        private readonly TestPki pki;

        public CertificateValidatorEngineTests(TestPki pki) { this.pki = pki; }

        private CertificateValidatorEngine Engine(string cert, CertificateValidatorRevocationChecks check, bool trustRoot = true)
        {
            var e = new CertificateValidatorEngine();
            e.Certificate = new Certificate(cert);
            e.RevocationCheck = (int)check;
            e.UseSystemCertificates = false;
            if (trustRoot)
            {
                e.TrustedCertificates.Add(new Certificate(pki.Root));
            }
            return e;
        }

        [Fact]
        public void ValidChainIsValidWithAutoRevocationCheck()
        {
            var e = Engine(pki.Leaf, CertificateValidatorRevocationChecks.crcAuto);
            Assert.Equal((int)CertificateValidatorChainValidationResults.cvtValid, e.Validate());
            Assert.Equal(2, e.UsedCertificates.Count);
            Assert.Equal("Test Root CA", Assert.Single(e.UsedOCSPs).Issuer);
        }

        [Fact]
        public void RevokedLeafIsRevokedThroughCrl()
        {
            var e = Engine(pki.RevokedLeaf, CertificateValidatorRevocationChecks.crcAllCRL);
            Assert.Equal((int)CertificateValidatorChainValidationResults.cvtInvalid, e.Validate());
            Assert.Equal(CertificateValidatorEngine.Revoked, e.ChainValidationDetails & CertificateValidatorEngine.Revoked);
            Assert.Equal("Test Root CA", Assert.Single(e.UsedCRLs).Issuer);
            Assert.Empty(e.UsedOCSPs);
        }

        [Fact]
        public void RevokedLeafIsRevokedThroughOcsp()
        {
            var e = Engine(pki.RevokedLeaf, CertificateValidatorRevocationChecks.crcAllOCSP);
            Assert.Equal((int)CertificateValidatorChainValidationResults.cvtInvalid, e.Validate());
            Assert.Equal(CertificateValidatorEngine.Revoked, e.ChainValidationDetails & CertificateValidatorEngine.Revoked);
            Assert.Single(e.UsedOCSPs);
            Assert.Empty(e.UsedCRLs);
        }

        [Fact]
        public void UntrustedRootIsUntrusted()
        {
            var e = Engine(pki.Root, CertificateValidatorRevocationChecks.crcAuto, trustRoot: false);
            Assert.Equal((int)CertificateValidatorChainValidationResults.cvtValidButUntrusted, e.Validate());
            Assert.Equal(CertificateValidatorEngine.Untrusted, e.ChainValidationDetails);
        }

        [Fact]
        public void UnknownIssuerCannotBeEstablished()
        {
            var e = Engine(pki.Leaf, CertificateValidatorRevocationChecks.crcAuto, trustRoot: false);
            Assert.Equal((int)CertificateValidatorChainValidationResults.cvtCantBeEstablished, e.Validate());
            Assert.Contains("IssuerNotFound", e.ValidationLog);
        }

        [Fact]
        public void UnreachableMandatoryCrlCannotBeEstablished()
        {
            var e = Engine(pki.UnreachableLeaf, CertificateValidatorRevocationChecks.crcAllCRL);
            Assert.Equal((int)CertificateValidatorChainValidationResults.cvtCantBeEstablished, e.Validate());
            Assert.Contains("CRLDownloadFailed", e.ValidationLog);
            Assert.Equal(CertificateValidatorEngine.RevocationCheckFailed, e.ChainValidationDetails);
        }
    }
}
