using System.IO;
using System.IO.Compression;
using Xunit;
using SBOffice;
using SBOfficeSecurity;
using SBXMLSec;
using SBXMLSig;

namespace Tests003
{
    /// <summary>
    /// Office Open XML package signing on a .docx (and an XPS package) the test makes: the Open XML (XPS) signature handler
    /// (the one the signer engine Core.OfficeSigner3 creates) on the first-commit Open XML (XPS) document over the written
    /// zip package. Each unit
    /// begins with the refusing licence check (the package's ExtractPackageInfo, the document's AddSignature,
    /// TElXMLSigner.GenerateSignature, the handler's and TElXMLVerifier's Validate), so the test takes the steps after each
    /// check: the signature (Manifest of the document parts, the relationships by type, the signing time, the Office
    /// object) is written into the package, the package reopened, the handler loaded from its signature part and checked.
    /// </summary>
    public class OfficeSigningTests
    {
        internal static byte[] MakeDocx()
        {
            var ms = new MemoryStream();
            using (var za = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                void Put(string name, string text) { using (var w = new StreamWriter(za.CreateEntry(name).Open())) w.Write(text); }
                Put("[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/></Types>");
                Put("_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships>");
                Put("word/_rels/document.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles\" Target=\"styles.xml\"/></Relationships>");
                Put("word/document.xml", "<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body><w:p><w:r><w:t>Pay 100</w:t></w:r></w:p></w:body></w:document>");
                Put("word/styles.xml", "<w:styles xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"/>");
            }
            return ms.ToArray();
        }

        internal static byte[] MakeXps()
        {
            var ms = new MemoryStream();
            using (var za = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                void Put(string name, string text) { using (var w = new StreamWriter(za.CreateEntry(name).Open())) w.Write(text); }
                const string xps = "xmlns=\"http://schemas.microsoft.com/xps/2005/06\"";
                Put("[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"fdseq\" ContentType=\"application/vnd.ms-package.xps-fixeddocumentsequence+xml\"/><Default Extension=\"fdoc\" ContentType=\"application/vnd.ms-package.xps-fixeddocument+xml\"/><Default Extension=\"fpage\" ContentType=\"application/vnd.ms-package.xps-fixedpage+xml\"/></Types>");
                Put("_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.microsoft.com/xps/2005/06/fixedrepresentation\" Target=\"FixedDocSeq.fdseq\"/></Relationships>");
                Put("FixedDocSeq.fdseq", "<FixedDocumentSequence " + xps + "><DocumentReference Source=\"Documents/1/FixedDoc.fdoc\"/></FixedDocumentSequence>");
                Put("Documents/1/FixedDoc.fdoc", "<FixedDocument " + xps + "><PageContent Source=\"Pages/1.fpage\"/></FixedDocument>");
                Put("Documents/1/Pages/1.fpage", "<FixedPage " + xps + " Width=\"816\" Height=\"1056\"><Path Data=\"M 0,0 L 10,10\" Stroke=\"#000000\"/></FixedPage>");
            }
            return ms.ToArray();
        }

        /// <summary>The zip package's Open stops at ExtractPackageInfo's licence check; its steps after the check; then the
        /// Open XML document on the package (it loads the signatures the package holds).</summary>
        internal static TElOfficeOpenXMLPackage Open(byte[] zip, bool readOnly, bool xps = false)
        {
            var pkg = new SBOfficePackage.TElOfficeZipPackage();
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => pkg.Open(new MemoryStream(zip), false, readOnly));
            pkg.ReadRelationships("/", pkg.FRelationships);
            pkg.ReadContentTypes();
            pkg.ReadParts();
            pkg.ReadCoreProperties();
            TElOfficeOpenXMLPackage doc = xps ? (TElOfficeOpenXMLPackage)new TElOfficeOpenXPSDocument() : new TElOfficeOpenXMLDocument();
            doc.Open(pkg);
            return doc;
        }

        internal static byte[] Sign(byte[] docx, bool xps = false)
        {
            SBOfficeSecurity.__Global.Initialize();
            var doc = Open(docx, false, xps);
            var pkg = doc.Package;
            TElOfficeOpenXMLBaseSignatureHandler h = xps ? (TElOfficeOpenXMLBaseSignatureHandler)new TElOfficeOpenXPSSignatureHandler(null) : new TElOfficeOpenXMLSignatureHandler(null);
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => doc.AddSignature(h, true));
            // AddSignature's steps after its licence check:
            doc.FOriginPart = pkg.CreatePart("/_xmlsignatures/origin.sigs", "application/vnd.openxmlformats-package.digital-signature-origin");
            pkg.Relationships.Add(SBOfficeXMLCore.__Global.GenerateUniqueIdForRelationship(pkg.Relationships), "_xmlsignatures/origin.sigs", "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/origin");
            h.Reset();
            h.FPackage = pkg;
            h.FOriginPart = doc.FOriginPart;
            doc.FSignatureHandlers.Add(h);
            h.AddDocument();
            if (h is TElOfficeOpenXMLSignatureHandler oh)
            {
                oh.SignatureInfoV1.Included = true;
                oh.SignatureInfoV1.SignatureText = "approved";
            }
            byte[] signed = null;
            h.OnPrepareSignature += (s, signer) =>
            {
                // GenerateSignature's steps after its licence check, for a certificate key:
                var sig = signer.Signature;
                sig.SignedInfo.CanonicalizationMethod = SBXMLUtils.__Global.CanonicalizationMethodToURI(signer.CanonicalizationMethod);
                sig.SignedInfo.SignatureMethod.Algorithm = SBXMLSec.__Global.SignatureMethodToURI(signer.SignatureMethod);
                sig.SignedInfo.References = signer.References;
                signer.UpdateKeyMaterial(true, null);
                if (signer.IncludeKey)
                    sig.KeyInfo.SetKeyData(signer.KeyData);
                // ... and InternalSign's steps after GenerateSignature: the package Object (Manifest, signing time), the
                // Office object, the signature written into its part.
                var sigDoc = new SBXMLCore.TElXMLDOMDocument();
                sig.ID = h.SignatureId;
                var obj = new TElXMLObject { ID = "idPackageObject" };
                sig.Objects.Add(obj);
                var manifest = new TElXMLManifest();
                obj.DataList.Add(manifest);
                for (int i = 0; i < h.SignedPartCount; i++)
                {
                    var r = h[i].CreateReference();
                    h[i].CalculateDigest(r);
                    manifest.Add(r);
                }
                h.SignatureTime.ValueUTC = System.DateTime.UtcNow;
                var prop = new TElXMLProperty { ID = "idSignatureTime", Target = "#" + sig.ID, PropertyNode = sigDoc.CreateElement("dummy"), OwnPropertyNode = true };
                prop.PropertyNode.AppendChild(h.SignatureTime.SaveToXML(sigDoc));
                var props = new TElXMLSignatureProperties();
                props.Add(prop);
                obj.DataList.Add(props);
                h.CreateCustomObjects(sig.Objects, prop.Target, sigDoc, null);
                SBXMLCore.TElXMLDOMNode node = sigDoc;
                signer.Save(ref node);
                sigDoc.SaveToStream(h.SignaturePart.GetStream(false));
                h.SignaturePart.CloseStream();
                var zip = (MemoryStream)pkg.GetZipPackageStream();
                signed = zip.ToArray();
            };
            var x = Assert.ThrowsAny<System.Exception>(() => h.Sign(CAdESTests.Signer(true).NativeCertificate));
            Assert.IsType<SBBaseClasses.EElLicenseError>(x.InnerException ?? x);
            return signed;
        }

        /// <summary>The reopened package lists the signature; Validate's steps after its licence check with the certificate
        /// the signature embeds: the signature value and references (behind TElXMLVerifier's check), then each signed part.</summary>
        static TSBOfficeOpenXMLPartValidationStatus[] Verify(byte[] signed, out TElOfficeOpenXMLBaseSignatureHandler h, bool xps = false)
        {
            var doc = Open(signed, true, xps);
            Assert.Equal(1, doc.SignatureHandlerCount);
            h = (TElOfficeOpenXMLBaseSignatureHandler)doc[0];
            var handler = h;
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => handler.Validate());
            var key = new TElXMLKeyInfoX509Data(false, null, null) { Certificate = h.Certificates[0] };
            h.Verifier.KeyData = key;
            Assert.True(h.Verifier.InternalValidateSignature());
            for (int i = 0; i < h.Verifier.References.Count; i++)
                Assert.True(h.Verifier.ValidateReference(h.Verifier.References[i]));
            var result = new TSBOfficeOpenXMLPartValidationStatus[h.SignedPartCount];
            for (int i = 0; i < result.Length; i++)
                result[i] = h[i].Validate();
            return result;
        }

        [Fact]
        public void DocxSignedByTheHandlerVerifiesAndATamperedPartFails()
        {
            byte[] signed = Sign(MakeDocx());
            var parts = Verify(signed, out var h);
            Assert.Equal(4, parts.Length); // document, styles, and the two relationships parts
            Assert.All(parts, p => Assert.Equal(TSBOfficeOpenXMLPartValidationStatus.Valid, p));
            Assert.Equal("approved", ((TElOfficeOpenXMLSignatureHandler)h).SignatureInfoV1.SignatureText);
            Assert.True(h.IsDocumentSigned());

            var ms = new MemoryStream();
            ms.Write(signed, 0, signed.Length);
            using (var za = new ZipArchive(ms, ZipArchiveMode.Update, true))
            {
                za.GetEntry("word/document.xml").Delete();
                using (var w = new StreamWriter(za.CreateEntry("word/document.xml").Open()))
                    w.Write("<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body><w:p><w:r><w:t>Pay 900</w:t></w:r></w:p></w:body></w:document>");
            }
            parts = Verify(ms.ToArray(), out h);
            Assert.Equal(TSBOfficeOpenXMLPartValidationStatus.InvalidDigest, h.GetSignedPartByURI("/word/document.xml").Validate());
            Assert.Equal(TSBOfficeOpenXMLPartValidationStatus.Valid, h.GetSignedPartByURI("/word/styles.xml").Validate());
        }

        /// <summary>An XPS package: the XPS handler signs the fixed document sequence, documents and pages (the certificate
        /// in a certificate part); the reopened package lists the signature, and a changed page fails.</summary>
        [Fact]
        public void XpsSignedByTheHandlerVerifiesAndATamperedPageFails()
        {
            byte[] signed = Sign(MakeXps(), true);
            var parts = Verify(signed, out var h, true);
            Assert.IsType<TElOfficeOpenXPSSignatureHandler>(h);
            Assert.All(parts, p => Assert.Equal(TSBOfficeOpenXMLPartValidationStatus.Valid, p));
            Assert.NotNull(h.GetSignedPartByURI("/Documents/1/Pages/1.fpage"));

            var ms = new MemoryStream();
            ms.Write(signed, 0, signed.Length);
            using (var za = new ZipArchive(ms, ZipArchiveMode.Update, true))
            {
                za.GetEntry("Documents/1/Pages/1.fpage").Delete();
                using (var w = new StreamWriter(za.CreateEntry("Documents/1/Pages/1.fpage").Open()))
                    w.Write("<FixedPage xmlns=\"http://schemas.microsoft.com/xps/2005/06\" Width=\"816\" Height=\"1056\"/>");
            }
            Verify(ms.ToArray(), out h, true);
            Assert.Equal(TSBOfficeOpenXMLPartValidationStatus.InvalidDigest, h.GetSignedPartByURI("/Documents/1/Pages/1.fpage").Validate());
        }

        [Fact]
        public void PackageWithoutContentTypesIsRefused()
        {
            var ms = new MemoryStream();
            using (var za = new ZipArchive(ms, ZipArchiveMode.Create, true))
            using (var w = new StreamWriter(za.CreateEntry("word/document.xml").Open())) w.Write("<a/>");
            var pkg = new SBOfficePackage.TElOfficeZipPackage();
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => pkg.Open(ms, false, true));
            var e = Assert.Throws<SBOfficePackage.EElOfficePackageError>(() => pkg.ReadContentTypes());
            Assert.Contains("Content Types stream not found", e.Message);
        }
    }
}
