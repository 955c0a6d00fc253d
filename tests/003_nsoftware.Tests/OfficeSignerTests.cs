using System.IO;
using System.IO.Compression;
using Xunit;

namespace Tests003
{
    /// <summary>
    /// The Office signer/verifier engines (Core.OfficeSigner2, Core.OfficeVerifier2, made as the OfficeSigner and
    /// OfficeVerifier components make them) on a .docx the test makes. The components' own methods begin with the
    /// refusing licence check. The signature handlers are declarations (the OPC package layer is absent), so the
    /// document lists no signatures and signing is not reached here (see README).
    /// </summary>
    public class OfficeSignerTests
    {
        static byte[] MakeDocx()
        {
            var ms = new MemoryStream();
            using (var za = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                using (var w = new StreamWriter(za.CreateEntry("[Content_Types].xml").Open()))
                    w.Write("<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"/>");
                using (var w = new StreamWriter(za.CreateEntry("word/document.xml").Open()))
                    w.Write("<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"/>");
            }
            return ms.ToArray();
        }

        [Fact]
        public void VerifierEngineOpensAnUnsignedDocxAndRefusesOtherInput()
        {
            var engine = new Core.OfficeVerifier2(null, new object());
            engine.SetRawCertificate(MakeDocx());
            engine.Open(false);
            Assert.Equal(2, engine.ReadDocumentFormat()); // Office Open XML
            Assert.Empty(engine.GetSignatureList());
            engine.Close(false);
            engine.Verify();

            engine = new Core.OfficeVerifier2(null, new object());
            engine.SetRawCertificate(System.Text.Encoding.ASCII.GetBytes("not an office document"));
            var e = Assert.ThrowsAny<System.Exception>(() => engine.Verify());
            Assert.Contains("Failed to load the Office file", e.Message);
        }

        [Fact]
        public void SignerEngineWantsACertificateAndComponentsRefuseTheLicence()
        {
            var engine = new Core.OfficeSigner2(null, new object());
            engine.SetRawCertificate(MakeDocx());
            var e = Assert.ThrowsAny<System.Exception>(() => engine.Sign());
            Assert.Contains("No signing certificate is provided", e.Message);

            using (var v = new nsoftware.SecureBlackbox.OfficeVerifier())
            {
                v.InputBytes = MakeDocx();
                Assert.Throws<System.ComponentModel.LicenseException>(() => v.Verify());
            }
        }
    }
}
