using System.IO;
using System.Text;
using Pdf;
using SBPDFCore;
using Xunit;

namespace Tests003
{
    /// <summary>Remote (DC) PDF signing: the document pre-signs in async mode (the PAdES handler over the first-commit
    /// TElCMSSignature.InitiateAsyncSign, the /Contents position kept in the state), DCAuth's engine answers with
    /// MessageSignerAsyncTests' steps, PDFSigner's engine completes it (SignAsyncEnd) and the verifier engine finds it valid.
    /// SignAsyncBegin begins with the document's refusing Open, so the test takes the steps of the engine's
    /// ClosePDFDocument and of TElPDFDocument.InitiateAsyncOperation after it, as PDFSignerTests does for Sign.</summary>
    public class PDFSignerAsyncTests
    {
        static readonly Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair Key;
        static readonly Org.BouncyCastle.X509.X509Certificate Cert;

        static PDFSignerAsyncTests()
        {
            (Key, Cert) = Pkcs7MessageTests.MakeCert(31);
        }

        static Core.PdfSigner Signer()
        {
            var signer = new Core.PdfSigner(null, new object());
            var s = signer.GetAsyncDocument();
            s.Title = "client1";
            s.Url = "s3cret";
            s.Notes = "doc-7";
            s.Description = "note";
            return signer;
        }

        // The edit-mode SignInternal wants the signing key; the async request signs nothing with it.
        static (string, byte[]) Begin()
        {
            var signer = Signer();
            signer.SetSigningCertificate(MessageSignerAsyncTests.Entry(Cert, Key.Private));
            var doc = PDFSignerTests.Open(PDFSignerTests.MinimalPdf());
            signer.FPDFDocument = doc;
            signer.SignInternal(false);
            var pars = new SBDCSec.TElDCParameters { RequestedCertificates = Messaging.TSBDCRequestedCertificatesOption.rcoChain, PublicKeyAlgorithm = 32767, DocumentID = "doc-7" };
            pars.SecurityParameters.SignatureHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler { KeyID = "client1", KeySecret = "s3cret" };
            pars.SecurityParameters.UseAuthenticatedRequests = true;
            pars.SecurityParameters.HashAlgorithm = 28932;
            doc.FAsyncMode = true;
            doc.FAsyncPars = pars;
            doc.FAsyncUserData = Encoding.UTF8.GetBytes("note");
            doc.PDFFile.AssembleType = TPDFAssembleType.atAppendChanges;
            doc.RefreshAttachedFiles();
            doc.PreCalculateSignatures(false);
            doc.PDFFile.Save();
            doc.InsertActualSignatureInformation(false);
            return (signer.SaveAsyncState(doc.FAsyncState), ((MemoryStream)doc.FTempStream).ToArray());
        }

        static byte[] End(byte[] presigned, string reply)
        {
            var signer = Signer();
            signer.SetRawCertificate(presigned);
            signer.SignAsyncEnd(reply);
            Assert.Equal("note", signer.ExtractAsyncData(reply));
            return signer.GetSigningData();
        }

        [Fact]
        public void AsyncPdfSignatureCompletedFromDCAuthReplyVerifies()
        {
            var (request, presigned) = Begin();
            Assert.NotEqual(0, PDFSignerTests.Verify(presigned));
            string reply = MessageSignerAsyncTests.Answer(request, MessageSignerAsyncTests.Entry(Cert, Key.Private).NativeCertificate.KeyMaterial);
            Assert.Equal(0, PDFSignerTests.Verify(End(presigned, reply)));

            // The reply completes only the signature its request was made for: another pre-signed document refuses it.
            var other = Begin().Item2;
            Assert.Throws<Core.SecureBlackboxErrorBase>(() => End(other, reply));
        }
    }
}
