using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Core;
using nsoftware.SecureBlackbox;
using Org.BouncyCastle.Ocsp;
using Org.BouncyCastle.X509;
using Xunit;

namespace Tests003
{
    /// <summary>
    /// Core.CertificateValidator2, the engine CertificateValidator creates (with itself as the event listener), set up the way
    /// 028's Form1 sets up the component, behind its licence check. The test fetches the CA's CRL and OCSP answers from where
    /// the leaves point and hands them to the engine as known items. Online, the engine's HTTP CRL retriever / OCSP client
    /// (registered by RetrieverRegistrar) download through TElHTTPSClient, whose request methods begin with the refusing licence check.
    /// </summary>
    public class CertificateValidatorEngineTests : IClassFixture<TestPki>, ICertificateValidationEvents
    {
        private readonly TestPki pki;
        private string processed = "", downloads = "";

        public CertificateValidatorEngineTests(TestPki pki) { this.pki = pki; }

        private static CertificateEntry Entry(string path)
        {
            byte[] der = System.IO.File.ReadAllBytes(path);
            return new CertificateEntry(der, 0, der.Length);
        }

        // The http:// location at the end of the leaf's CRL distribution point (2.5.29.31) or OCSP access (1.3.6.1.5.5.7.1.1).
        private static string Url(string cert, string oid)
        {
            string raw = System.Text.Encoding.ASCII.GetString(new X509Certificate2(cert).Extensions[oid].RawData);
            return raw.Substring(raw.IndexOf("http://", StringComparison.Ordinal));
        }

        private CertificateValidator2 Engine(string cert, CertificateValidatorRevocationChecks check, bool trustRoot = true)
        {
            var e = new CertificateValidator2(this, new object());
            e.SetCertificate(Entry(cert));
            e.SetRevocationCheck((int)check);
            e.SetUseSystemStorages(false);
            var trusted = new CertificateList2();
            if (trustRoot)
            {
                trusted.Add(Entry(pki.Root));
            }
            e.SetTrustedList(trusted);
            return e;
        }

        private static CrlList Crls(string cert)
        {
            byte[] der = new WebClient().DownloadData(Url(cert, "2.5.29.31"));
            var list = new CrlList();
            list.Add(new CrlHolder(der, 0, der.Length));
            return list;
        }

        private OcspResponseList Ocsp(string cert)
        {
            var parser = new X509CertificateParser();
            var id = new CertificateID(CertificateID.DigestSha1, parser.ReadCertificate(System.IO.File.ReadAllBytes(pki.Root)),
                parser.ReadCertificate(System.IO.File.ReadAllBytes(cert)).SerialNumber);
            var gen = new OcspReqGenerator();
            gen.AddRequest(id);
            var web = new WebClient();
            web.Headers[HttpRequestHeader.ContentType] = "application/ocsp-request";
            byte[] der = web.UploadData(Url(cert, "1.3.6.1.5.5.7.1.1"), gen.Generate().GetEncoded());
            var list = new OcspResponseList();
            list.Add(new OcspResponseHolder(der, 0, der.Length));
            return list;
        }

        [Fact]
        public void ValidChainIsValidWithKnownCrl()
        {
            var e = Engine(pki.Leaf, CertificateValidatorRevocationChecks.crcAllCRL);
            e.SetCrlList(Crls(pki.Leaf));
            Assert.Equal((int)CertificateValidatorChainValidationResults.cvtValid, e.Validate());
            Assert.Equal(0, e.GetValidityReasonCode());
            Assert.Equal(2, e.GetUsedCertificates().Count);
            Assert.Equal(1, e.GetUsedCrls().Count);
            Assert.Contains("CN=Leaf", processed);
        }

        [Fact]
        public void RevokedLeafIsRevokedThroughKnownCrl()
        {
            var e = Engine(pki.RevokedLeaf, CertificateValidatorRevocationChecks.crcAllCRL);
            e.SetCrlList(Crls(pki.RevokedLeaf));
            Assert.Equal((int)CertificateValidatorChainValidationResults.cvtInvalid, e.Validate());
            Assert.Equal(SBX509.__Global.vrRevoked, e.GetValidityReasonCode() & SBX509.__Global.vrRevoked);
            Assert.Equal(0, e.GetUsedOcspResponses().Count);
        }

        [Fact]
        public void RevokedLeafIsRevokedThroughKnownOcspResponse()
        {
            var e = Engine(pki.RevokedLeaf, CertificateValidatorRevocationChecks.crcAllOCSP);
            e.SetOcspList(Ocsp(pki.RevokedLeaf));
            // The responder's answers have no next update: the engine takes them within its grace period of the validation moment.
            e.SetRevocationMomentGracePeriod(60);
            Assert.Equal((int)CertificateValidatorChainValidationResults.cvtInvalid, e.Validate());
            Assert.Equal(SBX509.__Global.vrRevoked, e.GetValidityReasonCode() & SBX509.__Global.vrRevoked);
            Assert.Equal(1, e.GetUsedOcspResponses().Count);
            Assert.Equal(0, e.GetUsedCrls().Count);
        }

        [Fact]
        public void UntrustedRootIsValidButUntrusted()
        {
            var e = Engine(pki.Root, CertificateValidatorRevocationChecks.crcAuto, trustRoot: false);
            Assert.Equal((int)CertificateValidatorChainValidationResults.cvtValidButUntrusted, e.Validate());
        }

        [Fact]
        public void UnknownIssuerIsInvalid()
        {
            var e = Engine(pki.Leaf, CertificateValidatorRevocationChecks.crcAuto, trustRoot: false);
            Assert.Equal((int)CertificateValidatorChainValidationResults.cvtInvalid, e.Validate());
            Assert.Equal(SBX509.__Global.vrUnknownCA, e.GetValidityReasonCode() & SBX509.__Global.vrUnknownCA);
        }

        [Fact]
        public void MandatoryCrlWithoutSourceIsInvalid()
        {
            var e = Engine(pki.UnreachableLeaf, CertificateValidatorRevocationChecks.crcAllCRL);
            e.SetOfflineMode(true);
            Assert.Equal((int)CertificateValidatorChainValidationResults.cvtInvalid, e.Validate());
            Assert.Equal(SBX509.__Global.vrCRLNotVerified, e.GetValidityReasonCode());
            Assert.Contains("offline mode is enabled", e.GetLogText());
            Assert.Equal("", downloads);
        }

        // The leaf's CRL distribution point / OCSP location (the test PKI's listener on 127.0.0.1) goes to the registered HTTP
        // CRL retriever / OCSP client; its TElHTTPSClient request refuses at the licence check, which ends the validation.
        [Theory]
        [InlineData(CertificateValidatorRevocationChecks.crcAllCRL, "2.5.29.31")]
        [InlineData(CertificateValidatorRevocationChecks.crcAllOCSP, "1.3.6.1.5.5.7.1.1")]
        public void OnlineRevocationCheckReachesTheHttpClientLicenceCheck(CertificateValidatorRevocationChecks check, string oid)
        {
            var e = Engine(pki.Leaf, check);
            var error = Assert.Throws<SBBaseClasses.EElLicenseError>(() => e.Validate());
            Assert.Contains("TElHTTPSClient", error.StackTrace);
            Assert.Equal(Url(pki.Leaf, oid) + ";", downloads);
        }

        // The host's side of the engine's events (the component raises these as its On* events).
        void ICertificateValidationEvents.FireCRLNeeded(string Cert, string CACert) { }
        void ICertificateValidationEvents.FireCACertificateNeeded(string Cert) { }
        void ICertificateValidationEvents.FireBeforeCRLDownload(string Cert, string CACert, string Location) { downloads += Location + ";"; }
        void ICertificateValidationEvents.FireCRLDownloaded(string Cert, string CACert, string Location) { }
        void ICertificateValidationEvents.FireBeforeCACertificateDownload(string Cert, string Location) { }
        void ICertificateValidationEvents.FireCACertificateDownloaded(string Cert, string Location) { }
        void ICertificateValidationEvents.FireBeforeOCSPDownload(string Cert, string CACert, string Location) { downloads += Location + ";"; }
        void ICertificateValidationEvents.FireOCSPDownloaded(string Cert, string CACert, string Location) { }
        void ICertificateValidationEvents.FireBeforeCertificateProcessing(string Cert, int Validity, int ValidationDetails) { processed += Cert + ";"; }
        void ICertificateValidationEvents.FireAfterCertificateProcessing(string Cert, int Validity, int ValidationDetails) { }
        void ICertificateValidationEvents.FireBeforeCertificateValidation(string Cert, string CACert) { }
        void ICertificateValidationEvents.FireAfterCertificateValidation(string Cert, string CACert, int Validity, int ValidationDetails) { }
        void ICertificateValidationEvents.FireError(int ErrorCode, string Description) { }
        void ICertificateValidationEvents.FireNotification(string EventID, string EventParam) { }
        void ICertificateValidationEvents.FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept) { }
    }
}
