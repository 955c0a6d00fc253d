using System.Collections.Generic;
using System.IO;
using System.Text;
using Pdf;
using SBPDFCore;
using SBPDFSecurity;
using Xunit;

namespace Tests003
{
    /// <summary>PDFEncryptor's engine (Core.PdfEncryptionEngine) and the PDFDecryptor engine (Core.PdfDecryptorCore) over
    /// the PDF document and the password security handler, on a PDF the test writes. The document's Open and Close begin
    /// with the refusing licence check, so the test takes the engines' steps and the document's Open/Close steps after it.</summary>
    public class PDFEncryptorTests
    {
        const string Content = "BT /F1 12 Tf 72 712 Td (Hello) Tj ET";

        static byte[] Zlib(byte[] data)
        {
            var ms = new MemoryStream();
            using (var z = new Org.BouncyCastle.Utilities.Zlib.ZOutputStream(ms, 9)) z.Write(data, 0, data.Length);
            return ms.ToArray();
        }

        // A one-page PDF with an Info title. With objectStreams (PDF 1.5), the page tree and the Info dictionary sit in an
        // object stream (6) and the cross-reference is a stream (7) with the PNG Up predictor.
        static byte[] MinimalPdf(bool objectStreams = false)
        {
            var objs = new[] {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 4 0 R >>",
                "<< /Length " + Content.Length + " >>\nstream\n" + Content + "\nendstream",
                "<< /Title (Quarterly report) >>" };
            var ms = new MemoryStream();
            void Write(string t) { var b = Encoding.ASCII.GetBytes(t); ms.Write(b, 0, b.Length); }
            var offs = new long[8];
            Write("%PDF-1.7\n");
            if (!objectStreams)
            {
                for (int i = 0; i < objs.Length; i++) { offs[i + 1] = ms.Length; Write((i + 1) + " 0 obj\n" + objs[i] + "\nendobj\n"); }
                long xref = ms.Length;
                Write("xref\n0 6\n0000000000 65535 f\r\n");
                for (int i = 1; i <= 5; i++) Write(offs[i].ToString("D10") + " 00000 n\r\n");
                Write("trailer\n<< /Size 6 /Root 1 0 R /Info 5 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
                return ms.ToArray();
            }
            string packed = objs[1] + " " + objs[2] + " " + objs[4];
            string header = "2 0 3 " + (objs[1].Length + 1) + " 5 " + (objs[1].Length + objs[2].Length + 2) + " ";
            byte[] objStm = Zlib(Encoding.ASCII.GetBytes(header + packed));
            foreach (int i in new[] { 1, 4 }) { offs[i] = ms.Length; Write(i + " 0 obj\n" + objs[i - 1] + "\nendobj\n"); }
            offs[6] = ms.Length;
            Write("6 0 obj\n<< /Type /ObjStm /N 3 /First " + header.Length + " /Filter /FlateDecode /Length " + objStm.Length + " >>\nstream\n");
            ms.Write(objStm, 0, objStm.Length);
            Write("\nendstream\nendobj\n");
            offs[7] = ms.Length;
            // Rows (type, offset, index/generation) with W [1 4 1], each PNG-filtered "Up" against the row before.
            long[][] rows = { new long[] { 0, 0, 255 }, new long[] { 1, offs[1], 0 }, new long[] { 2, 6, 0 }, new long[] { 2, 6, 1 },
                new long[] { 1, offs[4], 0 }, new long[] { 2, 6, 2 }, new long[] { 1, offs[6], 0 }, new long[] { 1, offs[7], 0 } };
            var raw = new List<byte>();
            var prev = new byte[6];
            foreach (var r in rows)
            {
                var row = new byte[] { (byte)r[0], (byte)(r[1] >> 24), (byte)(r[1] >> 16), (byte)(r[1] >> 8), (byte)r[1], (byte)r[2] };
                raw.Add(2);
                for (int i = 0; i < 6; i++) raw.Add((byte)(row[i] - prev[i]));
                prev = row;
            }
            byte[] xrefStm = Zlib(raw.ToArray());
            Write("7 0 obj\n<< /Type /XRef /Size 8 /W [1 4 1] /Root 1 0 R /Info 5 0 R /Filter /FlateDecode /DecodeParms << /Columns 6 /Predictor 12 >> /Length " + xrefStm.Length + " >>\nstream\n");
            ms.Write(xrefStm, 0, xrefStm.Length);
            Write("\nendstream\nendobj\nstartxref\n" + offs[7] + "\n%%EOF\n");
            return ms.ToArray();
        }

        // TElPDFDocument.Open after its licence check.
        static TElPDFDocument Open(byte[] pdf)
        {
            var doc = new TElPDFDocument { OwnActivatedSecurityHandlers = true };
            doc.Reset();
            doc.CreateTemporaryStream();
            SBStreams.__Global.CopyStreamNoSeek(new MemoryStream(pdf), doc.FTempStream, 0);
            doc.FStream = doc.FTempStream;
            doc.LoadFromStream(doc.FStream, 0);
            return doc;
        }

        // PdfEncryptionEngine.Encrypt between OpenDocument and CloseDocument.
        static byte[] Encrypt(byte[] pdf, string algorithm)
        {
            var engine = new Core.PdfEncryptionEngine(null, new object());
            engine.UserPassword = "user";
            engine.OwnerPassword = "owner";
            if (algorithm != null) engine.EncryptionAlgorithm = algorithm;
            engine.Permissions = 64; // low-quality printing only
            var doc = Open(pdf);
            Assert.False(doc.Encrypted);
            var handler = new TElPDFPasswordSecurityHandler();
            doc.EncryptionHandler = handler;
            engine.ApplySecurityHandler(handler);
            if (engine.AlgorithmCode == 0x7007 && engine.HardenedKeyGeneration) handler.RevisionNumber = 6;
            handler.UserPassword = engine.UserPassword;
            handler.OwnerPassword = engine.OwnerPassword;
            Core.PdfOptionHelper.SavePermissions(engine.Permissions, handler.Permissions);
            doc.Encrypt();
            return Save(doc);
        }

        // TElPDFDocument.Close(true) after its licence check, with no signatures: the file is reassembled as one revision.
        static byte[] Save(TElPDFDocument doc)
        {
            Assert.False(doc.RefreshAttachedFiles());
            doc.PDFFile.AssembleType = TPDFAssembleType.atReassemble;
            doc.PDFFile.Trailer.RemoveItemByName("Prev");
            doc.PDFFile.Save();
            return ((MemoryStream)doc.FTempStream).ToArray();
        }

        // PdfDecryptorCore.Decrypt between OpenDocument and CloseDocument (the PDFDecryptor engine).
        static Core.PdfDecryptorCore Decryptor(byte[] encrypted, string password)
        {
            var engine = new Core.PdfDecryptorCore(null, new object()) { Password = password };
            engine.FPDFDocument = Open(encrypted);
            engine.EnsureDecrypted();
            return engine;
        }

        [Theory]
        [InlineData(null, "user", false)]     // the encryptor's default: AES-256, revision 6
        [InlineData("AES128", "owner", true)] // a PDF 1.5 file: object stream and cross-reference stream
        [InlineData("RC4", "user", false)]
        public void EncryptedDocumentIsDecryptedByTheDecryptorEngine(string algorithm, string password, bool objectStreams)
        {
            byte[] encrypted = Encrypt(MinimalPdf(objectStreams), algorithm);
            string text = Encoding.GetEncoding(28591).GetString(encrypted);
            Assert.DoesNotContain("(Hello) Tj", text);
            Assert.DoesNotContain("Quarterly", text);

            var decryptor = Decryptor(encrypted, password);
            var info = decryptor.GetEncryptionInfo();
            Assert.Equal(1, info.HandlerKind);
            Assert.Equal(algorithm == null ? 28679 : algorithm == "AES128" ? 28677 : 28673, info.StreamAlgorithm);
            Assert.Equal(algorithm == null, info.IsRevision6 && info.StreamAlgorithm == 28679);
            Assert.Equal(64, info.Permissions);
            byte[] plain = Save(decryptor.FPDFDocument);

            var doc = Open(plain);
            Assert.False(doc.Encrypted);
            Assert.Equal(1, doc.PageInfoCount);
            Assert.Equal(Content, Encoding.ASCII.GetString(((TElPDFStream)doc.PDFFile.FindObj(4, 0).Obj).Stream));
            Assert.Equal("Quarterly report", ((TElPDFString)((TElPDFDictionary)doc.PDFFile.FindObj(5, 0).Obj).GetItemByName("Title")).Str);
        }

        static Core.CertificateEntry Entry(Org.BouncyCastle.X509.X509Certificate cert, Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair key)
        {
            byte[] der = cert.GetEncoded();
            var entry = new Core.CertificateEntry(der, 0, der.Length);
            if (key != null) entry.NativeCertificate.LoadKeyFromBuffer(Org.BouncyCastle.Pkcs.PrivateKeyInfoFactory.CreatePrivateKeyInfo(key.Private).ParsePrivateKey().GetEncoded());
            return entry;
        }

        // PdfEncryptionEngine.Encrypt's certificate branch between OpenDocument and CloseDocument, then the decryptor
        // engine with the recipient's key; a certificate that is no recipient is refused.
        [Theory]
        [InlineData(null)]  // AES-256, adbe.pkcs7.s5
        [InlineData("RC4")] // adbe.pkcs7.s4
        public void CertificateEncryptedDocumentIsDecryptedWithTheRecipientsKey(string algorithm)
        {
            var (key, cert) = Pkcs7MessageTests.MakeCert(0x51);
            var engine = new Core.PdfEncryptionEngine(null, new object()) { Certificate = Entry(cert, null), Permissions = 64 };
            if (algorithm != null) engine.EncryptionAlgorithm = algorithm;
            var doc = Open(MinimalPdf());
            var handler = new TElPDFPublicKeySecurityHandler();
            doc.EncryptionHandler = handler;
            engine.ApplySecurityHandler(handler);
            int group = handler.AddRecipientGroup();
            handler[group].AddRecipient(engine.Certificate.NativeCertificate);
            Core.PdfOptionHelper.SavePermissions(engine.Permissions, handler[group].Permissions);
            handler.CustomName = "Adobe.PPKLite";
            doc.Encrypt();
            byte[] encrypted = Save(doc);
            string text = Encoding.GetEncoding(28591).GetString(encrypted);
            Assert.Contains("/SubFilter /adbe.pkcs7." + (algorithm == null ? "s5" : "s4"), text);
            Assert.DoesNotContain("(Hello) Tj", text);

            var decryptor = new Core.PdfDecryptorCore(null, new object()) { DecryptionCertificate = Entry(cert, key) };
            decryptor.FPDFDocument = Open(encrypted);
            decryptor.EnsureDecrypted();
            Assert.Equal(2, decryptor.GetEncryptionInfo().HandlerKind);
            Assert.Equal(64, decryptor.GetEncryptionInfo().Permissions);
            var plain = Open(Save(decryptor.FPDFDocument));
            Assert.Equal(Content, Encoding.ASCII.GetString(((TElPDFStream)plain.PDFFile.FindObj(4, 0).Obj).Stream));

            var (otherKey, other) = Pkcs7MessageTests.MakeCert(0x52);
            decryptor = new Core.PdfDecryptorCore(null, new object()) { DecryptionCertificate = Entry(other, otherKey) };
            decryptor.FPDFDocument = Open(encrypted);
            Assert.Equal(26214406, Assert.Throws<Core.SecureBlackboxErrorBase>(() => decryptor.EnsureDecrypted()).GetErrorCode());
        }

        [Fact]
        public void LicenceCheckWrongPasswordAndEncryptedInputAreRefused()
        {
            var engine = new Core.PdfEncryptionEngine(null, new object());
            engine.InputStream = new MemoryStream(MinimalPdf());
            engine.OutputStream = new MemoryStream();
            var e = Assert.Throws<Core.SecureBlackboxErrorBase>(() => engine.Encrypt());
            Assert.IsType<SBBaseClasses.EElLicenseError>(e.InnerException);

            byte[] encrypted = Encrypt(MinimalPdf(), null);
            e = Assert.Throws<Core.SecureBlackboxErrorBase>(() => Decryptor(encrypted, "guess"));
            Assert.Equal(26214405, e.GetErrorCode());
            var doc = Open(encrypted);
            Assert.Throws<EElPDFPasswordSecurityHandlerError>(() => doc.Decrypt());
            Assert.Throws<EElPDFDocumentError>(() => doc.Encrypt());
        }
    }
}
