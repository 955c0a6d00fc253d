using System.IO;
using System.Text;
using Xunit;

namespace Tests003
{
    /// <summary>XAdES unsigned properties: a XAdES-BES signature (XAdESEngineTests.Sign) is opened by the verifier engine, whose
    /// XAdES processor adds CompleteCertificateRefs and CertificateValues (as an upgrade to -C/-X-L does); the saved document is
    /// opened and verified again and the properties are read back. Timestamps need a TSA behind the TSP client's licence check.</summary>
    public class XAdESPropertiesTests
    {
        [Fact]
        public void CertificateRefsAndValuesAreWrittenAndReadBack()
        {
            var engine = new Core.XAdesVerifier(new nsoftware.SecureBlackbox.XAdESVerifier(), new object());
            engine.SetRawCertificate(Encoding.UTF8.GetBytes(XAdESEngineTests.Sign("<order><item>book</item></order>")));
            engine.SetIsClosing(false);
            engine.Open();
            var xades = ((SBXMLSig.TElXMLVerifier)engine.FVerifiers[0]).XAdESProcessor;
            var cert = CAdESTests.Signer(false).NativeCertificate;
            var certs = new SBCustomCertStorage.TElMemoryCertStorage();
            certs.Add(cert);
            xades.AddCompleteCertificateRefs(certs);
            xades.AddCertificateValues(certs);
            var ms = new MemoryStream();
            engine.FXMLDocument.SaveToStream(ms, 0, "utf-8");
            // The unsigned properties lie outside the signed data: the signature still verifies.
            Assert.True(XAdESEngineTests.Verify(Encoding.UTF8.GetString(ms.ToArray()).TrimStart('\uFEFF'), out xades));
            Assert.Equal(7, xades.XAdESForm); // X-L
            var usp = xades.QualifyingProperties.UnsignedProperties.UnsignedSignatureProperties;
            Assert.True(usp.CompleteCertificateRefs.CertRefs[0].IsMatch(cert));
            Assert.Equal(1, usp.CertificateValues.EncapsulatedX509Certificates.Count);
        }

        [Fact]
        public void CertificateRefsWithoutCertRefsAreRefused()
        {
            var doc = new SBXMLCore.TElXMLDOMDocument();
            doc.LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes("<x:CompleteCertificateRefs xmlns:x=\"http://uri.etsi.org/01903/v1.3.2#\"/>")), "", true);
            Assert.Throws<SBXMLDefs.EElXMLAdESError>(() => new SBXMLAdES.TElXMLCompleteCertificateRefs(3).LoadFromXML(doc.DocumentElement));
        }
    }
}
