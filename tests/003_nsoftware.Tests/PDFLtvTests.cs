using System;
using System.IO;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace Tests003
{
    /// <summary>PDFSigner's engine adds LTV data to a PDF it signed (UpdateLastSignature, as its PAdES levels 4/5 do after
    /// reopening): the PAdES handler validates the signer's chain against the test's CA (trusted) and CRL (known, offline)
    /// and the certificates and CRL it used go into /DSS as an incremental update, read back when the document is opened.
    /// A document timestamp follows. The document's Close begins with the refusing licence check: the test takes its steps after it.</summary>
    public class PDFLtvTests
    {
        static X509Certificate Issue(string subject, AsymmetricCipherKeyPair key, AsymmetricKeyParameter caKey, long serial)
        {
            var g = new X509V3CertificateGenerator();
            g.SetSerialNumber(BigInteger.ValueOf(serial));
            g.SetIssuerDN(new X509Name("CN=LTV CA"));
            g.SetSubjectDN(new X509Name(subject));
            g.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            g.SetNotAfter(DateTime.UtcNow.AddDays(30));
            g.SetPublicKey(key.Public);
            g.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(serial == 1));
            // The CRL's location (never fetched: the engine works offline).
            var crlName = new GeneralNames(new GeneralName(GeneralName.UniformResourceIdentifier, "http://127.0.0.1:1/ca.crl"));
            g.AddExtension(X509Extensions.CrlDistributionPoints, false, new CrlDistPoint(new[] { new DistributionPoint(new DistributionPointName(crlName), null, null) }));
            return g.Generate(new Asn1SignatureFactory("SHA256WithRSA", caKey));
        }

        static Core.CertificateEntry Entry(X509Certificate cert, AsymmetricCipherKeyPair key = null)
        {
            byte[] der = cert.GetEncoded();
            var entry = new Core.CertificateEntry(der, 0, der.Length);
            if (key != null)
                entry.NativeCertificate.LoadKeyFromBuffer(Org.BouncyCastle.Pkcs.PrivateKeyInfoFactory.CreatePrivateKeyInfo(key.Private).ParsePrivateKey().GetEncoded());
            return entry;
        }

        [Fact]
        public void LtvUpdateFillsTheDssAndADocumentTimestampCoversIt()
        {
            var gen = new RsaKeyPairGenerator();
            gen.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            AsymmetricCipherKeyPair caKey = gen.GenerateKeyPair(), leafKey = gen.GenerateKeyPair();
            X509Certificate ca = Issue("CN=LTV CA", caKey, caKey.Private, 1), leaf = Issue("CN=LTV Signer", leafKey, caKey.Private, 2);
            var crlGen = new X509V2CrlGenerator();
            crlGen.SetIssuerDN(ca.SubjectDN);
            crlGen.SetThisUpdate(DateTime.UtcNow.AddMinutes(-5));
            crlGen.SetNextUpdate(DateTime.UtcNow.AddDays(1));
            byte[] crl = crlGen.Generate(new Asn1SignatureFactory("SHA256WithRSA", caKey.Private)).GetEncoded();
            byte[] signed = PDFSignerTests.Sign(PDFSignerTests.MinimalPdf(), Entry(leaf, leafKey));

            var signer = new Core.PdfSigner(null, new object());
            signer.TrustedCertificateList.Add(Entry(ca));
            signer.RevocationOption = 2; // CRL check, mandatory
            signer.AllowIncompleteChainFlag = true; // offline
            var doc = PDFSignerTests.Open(signed);
            signer.FPDFDocument = doc;
            // Without the CRL the mandatory check fails offline: the chain does not validate and the update raises.
            Assert.Contains("Chain validation failed", Assert.Throws<Core.SecureBlackboxErrorBase>(() => signer.UpdateLastSignature()).Message);
            signer.KnownCrlList.Add(new Core.CrlHolder(crl, 0, crl.Length));
            signer.UpdateLastSignature();
            // Close(true) after its licence check: the handler's change saved as an incremental update.
            doc.PDFFile.AssembleType = SBPDFCore.TPDFAssembleType.atAppendChanges;
            doc.PDFFile.Save();
            byte[] updated = ((MemoryStream)doc.FTempStream).ToArray();

            Assert.Equal(signed, new ArraySegment<byte>(updated, 0, signed.Length));
            var dss = PDFSignerTests.Open(updated).DSSRevocationInfo;
            Assert.Equal(2, dss.Certificates.Count);
            Assert.Equal(1, dss.CRLCount);
            Assert.Equal(crl, dss[0].CRLBinary);
            Assert.Equal(0, PDFSignerTests.Verify(updated));

            // Then a document timestamp (level 5's next step): the engine's TSP client (a virtual TSA, BouncyCastle's) stamps
            // the ranges; the verifier engine checks both signatures (the worst result).
            signer.FTspClient = new Core.FileTspClient();
            signer.FTspClient.OnTimestampNeeded += (object s, Stream rq, Stream rp, ref bool ok) =>
            {
                byte[] a = TspClientTests.Answer(new Org.BouncyCastle.Tsp.TimeStampRequest(new BinaryReader(rq).ReadBytes((int)rq.Length)));
                rp.Write(a, 0, a.Length);
                ok = true;
            };
            doc = PDFSignerTests.Open(updated);
            signer.FPDFDocument = doc;
            signer.AddDocumentTimestamp("virtual://tsa?includecerts=true", new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler(), true);
            doc.PDFFile.AssembleType = SBPDFCore.TPDFAssembleType.atAppendChanges;
            doc.PreCalculateSignatures(true);
            doc.PDFFile.Save();
            doc.InsertActualSignatureInformation(true);
            byte[] stamped = ((MemoryStream)doc.FTempStream).ToArray();
            string text = System.Text.Encoding.ASCII.GetString(stamped);
            Assert.Contains("/SubFilter /ETSI.RFC3161 /Type /DocTimeStamp", text);
            Assert.Equal(0, PDFSignerTests.Verify(stamped));
            // One byte of the DSS revision changed: only the document timestamp covers it, and it no longer verifies.
            stamped[text.IndexOf("/CRLs") + 2] ^= 1;
            Assert.Equal(2, PDFSignerTests.Verify(stamped));
        }
    }
}
