using System.IO;
using Xunit;

namespace Tests003
{
    /// <summary>
    /// The Office signer/verifier engines (Core.OfficeSigner2, Core.OfficeVerifier2, made as the OfficeSigner and OfficeVerifier
    /// components make them) on .docx packages the test makes. The document opens its Open XML package on first use of
    /// the signing side, and the package's ExtractPackageInfo begins with the refusing licence check: at the engines'
    /// AfterOpenDocument intercept the test puts in the Open XML document opened behind that check
    /// (OfficeSigningTests.Open). Signing stops at AddSignature's licence check, verification at the handler's.
    /// </summary>
    public class OfficeSignerTests
    {
        static void OpenBehindTheCheck(string id, object obj, string label)
        {
            if (id != label + ".AfterOpenDocument.OfficeDocument")
                return;
            var doc = (SBOffice.TElOfficeDocument)obj;
            doc.FOpenXMLDocument = (SBOffice.TElOfficeOpenXMLDocument)OfficeSigningTests.Open(((MemoryStream)doc.FStream).ToArray(), false);
        }

        [Fact]
        public void VerifierEngineListsTheSignatureAndStopsAtTheValidateLicenceCheck()
        {
            byte[] signed = OfficeSigningTests.Sign(OfficeSigningTests.MakeDocx());
            var component = new nsoftware.SecureBlackbox.OfficeVerifier();
            component.OnSupercoreIntercept += (s, e) => OpenBehindTheCheck(e.Id, e.Obj, "OfficeVerifier");
            var engine = new Core.OfficeVerifier2(component, new object());
            engine.SetRawCertificate(signed);
            engine.Closing = false;
            engine.Open(true);
            var list = engine.GetSignatureList();
            Assert.Single(list);
            var sig = list.GetSignature(0);
            Assert.Equal(3, sig.SignatureKind); // Open XML
            Assert.True(sig.IsDocumentSigned);
            Assert.Equal("approved", sig.FSignatureInfoV1.SignatureText);
            // The handler's Validate raises at its licence check; the engine marks the signature as failed (4).
            engine.Verify();
            Assert.Equal(4, sig.SignatureValidityState);

            // Without the intercept the engine's open reaches the package's licence check.
            engine = new Core.OfficeVerifier2(null, new object());
            engine.SetRawCertificate(signed);
            var x = Assert.ThrowsAny<System.Exception>(() => engine.Open(false));
            Assert.Contains("licence", (x.InnerException ?? x).Message);
        }

        [Fact]
        public void SignerEngineStopsAtAddSignatureAndComponentsRefuseTheLicence()
        {
            var engine = new Core.OfficeSigner2(null, new object());
            engine.SetRawCertificate(OfficeSigningTests.MakeDocx());
            var e = Assert.ThrowsAny<System.Exception>(() => engine.Sign());
            Assert.Contains("No signing certificate is provided", e.Message);

            var component = new nsoftware.SecureBlackbox.OfficeSigner();
            component.OnSupercoreIntercept += (s, a) => OpenBehindTheCheck(a.Id, a.Obj, "OfficeSigner");
            engine = new Core.OfficeSigner2(component, new object());
            engine.SetRawCertificate(OfficeSigningTests.MakeDocx());
            engine.SetSigningCertificate(CAdESTests.Signer(true));
            e = Assert.ThrowsAny<System.Exception>(() => engine.Sign());
            Assert.IsType<SBBaseClasses.EElLicenseError>(e.InnerException ?? e);

            using (var v = new nsoftware.SecureBlackbox.OfficeVerifier())
            {
                v.InputBytes = OfficeSigningTests.MakeDocx();
                Assert.Throws<System.ComponentModel.LicenseException>(() => v.Verify());
            }
        }
    }
}
