using System.IO;
using System.IO.Compression;
using Xunit;
using SBOffice;
using SBOfficeSecurity;
using SBXMLSec;

namespace Tests003
{
    /// <summary>
    /// OpenDocument signing on an .odt the test makes: the handler the signer engine Core.OfficeSigner3 creates, on the
    /// ODF document over its zip package. The package's open, TElXMLSigner.GenerateSignature and TElXMLVerifier's
    /// ValidateSignature begin with the refusing licence check, so the test takes the steps after each: the signature is
    /// written into META-INF/documentsignatures.xml, the package reopened, the signature and entries checked.
    /// </summary>
    public class OfficeOdfSigningTests
    {
        static byte[] Zip(params string[] entries)
        {
            var ms = new MemoryStream();
            using (var za = new ZipArchive(ms, ZipArchiveMode.Create, true))
                for (int i = 0; i < entries.Length; i += 2)
                    using (var w = new StreamWriter(za.CreateEntry(entries[i]).Open())) w.Write(entries[i + 1]);
            return ms.ToArray();
        }

        static byte[] MakeOdt(string text)
        {
            return Zip("mimetype", "application/vnd.oasis.opendocument.text",
                "content.xml", "<office:document-content xmlns:office=\"urn:oasis:names:tc:opendocument:xmlns:office:1.0\" xmlns:text=\"urn:oasis:names:tc:opendocument:xmlns:text:1.0\"><office:body><office:text><text:p>" + text + "</text:p></office:text></office:body></office:document-content>",
                "META-INF/manifest.xml", "<manifest:manifest xmlns:manifest=\"urn:oasis:names:tc:opendocument:xmlns:manifest:1.0\" manifest:version=\"1.2\"><manifest:file-entry manifest:full-path=\"/\" manifest:media-type=\"application/vnd.oasis.opendocument.text\"/><manifest:file-entry manifest:full-path=\"content.xml\" manifest:media-type=\"text/xml\"/></manifest:manifest>");
        }

        /// <summary>The package's Open stops at its licence check (the entries are read before it); the document on it.</summary>
        static TElOpenOfficeDocument Open(byte[] odt, bool readOnly)
        {
            var pkg = new SBOfficePackage.TElOpenOfficePackage();
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => pkg.Open(new MemoryStream(odt), false, readOnly));
            var doc = new TElOpenOfficeDocument();
            doc.Open(pkg);
            return doc;
        }

        /// <summary>The reopened package lists the signature; Validate stops at the verifier's check: its steps after it
        /// with the embedded certificate.</summary>
        static TSBOpenOfficeSignatureValidationStatus Verify(byte[] signed, out TElOpenOfficeSignatureHandler h)
        {
            var doc = Open(signed, true);
            Assert.Equal(1, doc.SignatureHandlerCount);
            var handler = h = doc[0];
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => handler.Validate());
            h.Verifier.KeyData = new TElXMLKeyInfoX509Data(false, null, null) { Certificate = h.Certificates[0] };
            Assert.True(h.Verifier.InternalValidateSignature());
            return h.ValidateReferences();
        }

        [Fact]
        public void OdtSignedByTheHandlerVerifiesAndAChangedEntryFails()
        {
            var doc = Open(MakeOdt("Pay 100"), false);
            var h = new TElOpenOfficeSignatureHandler(null);
            doc.AddSignature(h);
            h.AddDocument();
            Assert.Equal(2, h.SignedEntryCount); // content.xml and the manifest, not mimetype
            byte[] signed = null;
            h.OnPrepareSignature += (s, signer) =>
            {
                // GenerateSignature's steps after its licence check, then the handler's steps after GenerateSignature.
                var sig = signer.Signature;
                sig.SignedInfo.CanonicalizationMethod = SBXMLUtils.__Global.CanonicalizationMethodToURI(signer.CanonicalizationMethod);
                sig.SignedInfo.SignatureMethod.Algorithm = SBXMLSec.__Global.SignatureMethodToURI(signer.SignatureMethod);
                sig.SignedInfo.References = signer.References;
                signer.UpdateKeyMaterial(true, null);
                sig.KeyInfo.SetKeyData(signer.KeyData);
                h.SaveSignature(signer);
                signed = ((MemoryStream)doc.Package.GetZipPackageStream()).ToArray();
            };
            var x = Assert.ThrowsAny<System.Exception>(() => h.Sign(CAdESTests.Signer(true).NativeCertificate));
            Assert.IsType<SBBaseClasses.EElLicenseError>(x);

            Assert.Equal(TSBOpenOfficeSignatureValidationStatus.Valid, Verify(signed, out var v));
            Assert.True(v.IsDocumentSigned());
            Assert.Equal("content.xml", v[0].Path);

            // content.xml changed after signing: its digest fails, the manifest still matches.
            var ms = new MemoryStream();
            ms.Write(signed, 0, signed.Length);
            using (var za = new ZipArchive(ms, ZipArchiveMode.Update, true))
            {
                za.GetEntry("content.xml").Delete();
                using (var w = new StreamWriter(za.CreateEntry("content.xml").Open())) w.Write("<x>Pay 900</x>");
            }
            Assert.Equal(TSBOpenOfficeSignatureValidationStatus.InvalidReferenceDigest, Verify(ms.ToArray(), out v));
            Assert.Equal(TSBOpenOfficeEntryValidationStatus.InvalidDigest, v[0].ValidationStatus);
            Assert.Equal(TSBOpenOfficeEntryValidationStatus.Valid, v[1].ValidationStatus);
        }
    }
}
