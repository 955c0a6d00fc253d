using System.IO;
using System.Text;
using Xunit;
using SBOffice;
using SBOfficeSecurity;
using SBXMLSec;
using SBXMLSig;

namespace Tests003
{
    /// <summary>
    /// Binary (.doc) XML signatures: the binary XML handler (the one the signer engine Core.OfficeSigner3 creates) on the
    /// first-commit TElOfficeBinaryDocument over a compound file the test makes. The storage's Open/CreateNew, the
    /// document's AddSignature, TElXMLSigner.GenerateSignature and the handler's Validate begin with the refusing licence
    /// check; the test takes the steps after each: the signature (a Manifest of the document's streams and the signing
    /// time) is written as a stream of _xmlsignatures, the file reopened, the handler loaded from that stream and checked.
    /// </summary>
    public class OfficeBinarySigningTests
    {
        static TElOfficeBinaryDocument Open(SBCompoundFile.TElCompoundFileStorage st)
        {
            var doc = new TElOfficeBinaryDocument();
            // Open's steps after the storage's licence check:
            doc.FStorage = st;
            doc.FDocumentFormat = SBOfficeCommon.TSBOfficeDocumentFormat.Binary;
            doc.DetectDocumentType();
            return doc;
        }

        static TElOfficeBinaryDocument NewDoc(MemoryStream ms)
        {
            SBOfficeSecurity.__Global.Initialize();
            var st = CompoundFileTests.CreateBehindLicenceCheck(ms);
            var fib = new byte[64];
            fib[0] = 0xEC; fib[1] = 0xA5;
            var wd = st.RootEntry.CreateStream("WordDocument").Stream;
            wd.Write(fib, 0, fib.Length);
            var text = Encoding.ASCII.GetBytes("Pay 100");
            wd.Write(text, 0, text.Length);
            st.RootEntry.CreateStream("1Table").Stream.Write(new byte[300], 0, 300);
            st.RootEntry.CreateStream("\u0005SummaryInformation").Stream.Write(new byte[48], 0, 48);
            var pool = st.RootEntry.CreateSubStorage("ObjectPool"); // a sub-storage with two streams: both signed
            pool.CreateStream("a").Stream.Write(new byte[5], 0, 5);
            pool.CreateStream("b").Stream.Write(new byte[7], 0, 7);
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => new TElOfficeBinaryDocument().Open(new MemoryStream(ms.ToArray())));
            var doc = Open(st);
            Assert.Equal(SBOfficeCommon.TSBOfficeBinaryDocumentType.Document, doc.DocumentType);
            Assert.True(doc.Signable);
            return doc;
        }

        static byte[] SignDoc()
        {
            var ms = new MemoryStream();
            var doc = NewDoc(ms);

            var h = new TElOfficeBinaryXMLSignatureHandler(null);
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => doc.AddSignature(h, true));
            // AddSignature's steps after its licence check:
            h.Reset();
            h.FStorage = doc.Storage;
            doc.FSignatureHandlers.Add(h);
            doc.FOwnSignatureHandlers.Add(h);
            h.OnPrepareSignature += (s, signer) =>
            {
                // GenerateSignature's steps after its licence check, then InternalSign's: the package Object (Manifest
                // of the streams, signing time), the signature written as a new stream of _xmlsignatures.
                var sig = signer.Signature;
                sig.SignedInfo.CanonicalizationMethod = SBXMLUtils.__Global.CanonicalizationMethodToURI(signer.CanonicalizationMethod);
                sig.SignedInfo.SignatureMethod.Algorithm = SBXMLSec.__Global.SignatureMethodToURI(signer.SignatureMethod);
                sig.SignedInfo.References = signer.References;
                signer.UpdateKeyMaterial(true, null);
                sig.KeyInfo.SetKeyData(signer.KeyData);
                var sigDoc = new SBXMLCore.TElXMLDOMDocument();
                sig.ID = "idPackageSignature";
                var obj = new TElXMLObject { ID = "idPackageObject" };
                sig.Objects.Add(obj);
                var manifest = new TElXMLManifest();
                obj.DataList.Add(manifest);
                for (int i = 0; i < h.SignedEntryCount; i++)
                {
                    h[i].DigestValue = h.CalculateEntryDigest(h.GetStreamEntry(h[i].Path), h[i].Path, h[i].DigestMethod);
                    manifest.Add(h[i].CreateReference());
                }
                h.SignatureTime.ValueUTC = System.DateTime.UtcNow;
                var prop = new TElXMLProperty { ID = "idSignatureTime", Target = "#" + sig.ID, PropertyNode = sigDoc.CreateElement("dummy"), OwnPropertyNode = true };
                prop.PropertyNode.AppendChild(h.SignatureTime.SaveToXML(sigDoc));
                var props = new TElXMLSignatureProperties();
                props.Add(prop);
                obj.DataList.Add(props);
                SBXMLCore.TElXMLDOMNode node = sigDoc;
                signer.Save(ref node);
                var sigs = h.FStorage.RootEntry.CreateSubStorage("_xmlsignatures");
                h.FSignatureStreamEntry = sigs.CreateStream(TElOfficeBinaryXMLSignatureHandler.GenerateUniqueStreamName(sigs));
                sigDoc.SaveToStream(h.FSignatureStreamEntry.Stream);
            };
            var x = Assert.ThrowsAny<System.Exception>(() => h.Sign(CAdESTests.Signer(true).NativeCertificate));
            Assert.IsType<SBBaseClasses.EElLicenseError>(x.InnerException ?? x);
            Assert.Equal(4, h.SignedEntryCount); // 1Table, ObjectPool/a, ObjectPool/b, WordDocument (summary information is not signed)
            doc.Close();
            return ms.ToArray();
        }

        /// <summary>The reopened document lists the signature; Validate's steps after its licence check with the embedded
        /// certificate: the signature value and references (behind TElXMLVerifier's check), then every stream.</summary>
        static TElOfficeBinaryXMLSignatureHandler Verify(byte[] signed, bool entriesValid)
        {
            var doc = Open(CompoundFileTests.OpenBehindLicenceCheck(new MemoryStream(signed)));
            Assert.Equal(1, doc.SignatureHandlerCount);
            var h = Assert.IsType<TElOfficeBinaryXMLSignatureHandler>(doc[0]);
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => h.Validate());
            h.Verifier.KeyData = new TElXMLKeyInfoX509Data(false, null, null) { Certificate = h.Certificates[0] };
            Assert.True(h.Verifier.InternalValidateSignature());
            for (int i = 0; i < h.Verifier.References.Count; i++)
                Assert.True(h.Verifier.ValidateReference(h.Verifier.References[i]));
            Assert.Equal(entriesValid, h.InternalValidateEntries());
            return h;
        }

        [Fact]
        public void DocSignedByTheBinaryXMLHandlerVerifiesAndAChangedStreamFails()
        {
            byte[] signed = SignDoc();
            var h = Verify(signed, true);
            Assert.Equal("/ObjectPool/b", h[2].Path);
            Assert.Equal("/WordDocument", h[3].Path);
            Assert.Equal(TSBOfficeBinaryEntryValidationStatus.Valid, h[2].ValidationStatus);

            h = Verify(Tamper(signed), false);
            Assert.Equal(TSBOfficeBinaryEntryValidationStatus.InvalidDigest, h[3].ValidationStatus);
            Assert.Equal(TSBOfficeBinaryEntryValidationStatus.Valid, h[0].ValidationStatus);
        }

        static byte[] Tamper(byte[] signed)
        {
            int at = Encoding.GetEncoding(28591).GetString(signed).IndexOf("Pay 100");
            Assert.True(at > 0);
            signed[at + 4] = (byte)'9';
            return signed;
        }

        /// <summary>Validate's steps after its licence check: the reopened document's _signatures record read back into a
        /// CryptoAPI handler, its signature checked with the embedded certificate.</summary>
        static TSBOfficeBinarySignatureValidationStatus CheckCryptoAPI(byte[] signed)
        {
            var h = Assert.IsType<TElOfficeBinaryCryptoAPISignatureHandler>(Open(CompoundFileTests.OpenBehindLicenceCheck(new MemoryStream(signed)))[0]);
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => h.Validate());
            return h.InternalValidate(h.Certificate);
        }

        [Fact]
        public void DocSignedByTheCryptoAPIHandlerVerifiesAndAChangedStreamFails()
        {
            var ms = new MemoryStream();
            var doc = NewDoc(ms);
            var h = new TElOfficeBinaryCryptoAPISignatureHandler();
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => doc.AddSignature(h, true));
            // AddSignature's steps after its licence check; Close writes the _signatures stream.
            h.Reset();
            h.FStorage = doc.Storage;
            h.FIntermediateCertificatesStorage = doc.FIntermediateCertificatesStorage;
            doc.FUpdateSignatureStream = true;
            doc.FSignatureHandlers.Add(h);
            doc.FOwnSignatureHandlers.Add(h);
            h.Sign(CAdESTests.Signer(true).NativeCertificate);
            doc.Close();
            byte[] signed = ms.ToArray();
            Assert.Equal(TSBOfficeBinarySignatureValidationStatus.Valid, CheckCryptoAPI(signed));
            Assert.Equal(TSBOfficeBinarySignatureValidationStatus.InvalidSignature, CheckCryptoAPI(Tamper(signed)));
        }
    }
}
