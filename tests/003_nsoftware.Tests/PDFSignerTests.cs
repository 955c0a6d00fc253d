using System.IO;
using System.Text;
using Pdf;
using SBPDFCore;
using Xunit;

namespace Tests003
{
    /// <summary>PDFSigner's engine (Core.PdfSigner) signs a PDF the test writes with the PAdES handler (a detached CMS over
    /// the /ByteRange), PDFVerifier's engine (Core.PdfVerifier, the component as its event sink) checks it. The document's
    /// Open and Close begin with the refusing licence check, so the test takes their steps after it; chain validation is
    /// turned off in SignatureFound (chains are CertValidatorTests' job).</summary>
    public class PDFSignerTests
    {
        const string Content = "BT /F1 12 Tf 72 712 Td (Hello) Tj ET";

        internal static byte[] MinimalPdf()
        {
            var objs = new[] {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 4 0 R >>",
                "<< /Length " + Content.Length + " >>\nstream\n" + Content + "\nendstream" };
            var sb = new StringBuilder("%PDF-1.7\n");
            var offs = new int[objs.Length];
            for (int i = 0; i < objs.Length; i++) { offs[i] = sb.Length; sb.Append(i + 1).Append(" 0 obj\n").Append(objs[i]).Append("\nendobj\n"); }
            int xref = sb.Length;
            sb.Append("xref\n0 5\n0000000000 65535 f\r\n");
            foreach (int o in offs) sb.Append(o.ToString("D10")).Append(" 00000 n\r\n");
            sb.Append("trailer\n<< /Size 5 /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(sb.ToString());
        }

        // TElPDFDocument.Open after its licence check, with the engines' settings.
        internal static TElPDFDocument Open(byte[] pdf)
        {
            var doc = new TElPDFDocument { DecryptionMode = 2, OwnActivatedSecurityHandlers = true };
            doc.Reset();
            doc.CreateTemporaryStream();
            SBStreams.__Global.CopyStreamNoSeek(new MemoryStream(pdf), doc.FTempStream, 0);
            doc.FStream = doc.FTempStream;
            doc.LoadFromStream(doc.FStream, 0);
            return doc;
        }

        // PdfSigner.Sign (SignInternal) between OpenDocument and the closing save, then TElPDFDocument.Close(true) after its
        // licence check for one new signature: an incremental update, its placeholders filled through the handler.
        internal static byte[] Sign(byte[] pdf, Core.CertificateEntry cert = null)
        {
            var signer = new Core.PdfSigner(null, new object());
            signer.SetSigningCertificate(cert ?? CAdESTests.Signer(true));
            var doc = Open(pdf);
            signer.FPDFDocument = doc;
            signer.SignInternal(false);
            doc.PDFFile.AssembleType = TPDFAssembleType.atAppendChanges;
            doc.RefreshAttachedFiles();
            doc.PreCalculateSignatures(false);
            doc.PDFFile.Save();
            doc.InsertActualSignatureInformation(false);
            return ((MemoryStream)doc.FTempStream).ToArray();
        }

        // PdfVerifier.Verify between OpenDocument and CloseDocument; the worst ValidationResult of SignatureValidated.
        internal static int Verify(byte[] signed)
        {
            var component = new nsoftware.SecureBlackbox.PDFVerifier();
            int validity = -1;
            component.OnSignatureFound += (s, e) => e.ValidateChain = false;
            component.OnSignatureValidated += (s, e) => validity = System.Math.Max(validity, e.ValidationResult);
            var engine = new Core.PdfVerifier(component, new object());
            engine.SetIsClosing(true);
            engine.FPDFDocument = Open(signed);
            engine.DecryptIfNeeded();
            engine.LoadPagesAndAttachments();
            engine.LoadSignatures();
            engine.RaiseDocumentLoaded();
            engine.ValidateAllSignatures();
            return validity;
        }

        [Fact]
        public void SignedByTheSignerEngineAndCheckedByTheVerifierEngine()
        {
            byte[] pdf = MinimalPdf();
            byte[] signed = Sign(pdf);
            string text = Encoding.ASCII.GetString(signed);
            Assert.StartsWith(Encoding.ASCII.GetString(pdf), text);
            Assert.Contains("/Filter /Adobe.PPKLite", text);
            Assert.Contains("/SubFilter /ETSI.CAdES.detached", text);
            Assert.Equal(0, Verify(signed));

            // The /Contents CMS is a detached signature over the two /ByteRange ranges, as BouncyCastle reads it.
            var range = System.Text.RegularExpressions.Regex.Match(text, @"/ByteRange \[(\d+) (\d+) (\d+) (\d+)");
            int[] r = new int[4];
            for (int i = 0; i < 4; i++) r[i] = int.Parse(range.Groups[i + 1].Value);
            var data = new MemoryStream();
            data.Write(signed, r[0], r[1]);
            data.Write(signed, r[2], r[3]);
            byte[] cms = Org.BouncyCastle.Utilities.Encoders.Hex.Decode(text.Substring(r[1] + 1, r[2] - r[1] - 2));
            cms = new Org.BouncyCastle.Asn1.Asn1InputStream(cms).ReadObject().GetEncoded(); // without the zero padding
            var bc = new Org.BouncyCastle.Cms.CmsSignedData(new Org.BouncyCastle.Cms.CmsProcessableByteArray(data.ToArray()), cms);
            int checkedSigners = 0;
            foreach (Org.BouncyCastle.Cms.SignerInformation si in bc.GetSignerInfos().GetSigners())
                foreach (Org.BouncyCastle.X509.X509Certificate c in bc.GetCertificates().EnumerateMatches(si.SignerID))
                {
                    Assert.True(si.Verify(c));
                    checkedSigners++;
                }
            Assert.Equal(1, checkedSigners);

            // One byte of the signed content changed: the CMS digest no longer matches (2: invalid).
            int at = text.IndexOf("(Hello)");
            signed[at + 1] ^= 1;
            Assert.Equal(2, Verify(signed));

            // The components' own entry points begin with the refusing licence check.
            Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.SecureBlackbox.PDFSigner().Sign());
            Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.SecureBlackbox.PDFVerifier().Verify());
        }
    }
}
