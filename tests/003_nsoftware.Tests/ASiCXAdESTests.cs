using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

namespace Tests003
{
    /// <summary>ASiC with XAdES signatures (META-INF/signatures*.xml) through the engines Core.AsicSigner/Core.AsicVerifier, as in
    /// ASiCTests. TElXMLSigner.GenerateSignature and TElXMLVerifier.ValidateSignature begin with the refusing licence check,
    /// so the test takes the steps after each: signing as the container's OnExternalXAdESSign handler (added at the engine's
    /// BeforeSign.ASiCContainer intercept), verifying at the BeforeValidateSignature.XMLVerifier intercept.</summary>
    public class ASiCXAdESTests
    {
        static byte[] Sign(byte[] data, bool extended)
        {
            var component = new nsoftware.SecureBlackbox.ASiCSigner();
            component.OnSupercoreIntercept += (s, e) =>
            {
                if (e.Id == "ASiCSigner.BeforeSign.ASiCContainer")
                    ((SBASiCContainer.TElASiCContainer)e.Obj).OnExternalXAdESSign += (c, signer, xades, parent) =>
                    {
                        var sig = signer.Signature;
                        sig.SignedInfo.CanonicalizationMethod = SBXMLUtils.__Global.CanonicalizationMethodToURI(signer.CanonicalizationMethod);
                        sig.SignedInfo.SignatureMethod.Algorithm = SBXMLSec.__Global.SignatureMethodToURI(signer.SignatureMethod);
                        sig.SignedInfo.References = signer.References;
                        sig.QualifyingProperties = xades.QualifyingProperties;
                        sig.SetSignaturePropertiesReference();
                        sig.SignedInfo.SigPropRef.DigestMethod = xades.SignedPropertiesReferenceDigestMethod;
                        signer.UpdateKeyMaterial(true, null);
                        sig.KeyInfo.SetKeyData(signer.KeyData);
                        SBXMLCore.TElXMLDOMNode node = parent;
                        signer.Save(ref node);
                    };
            };
            var engine = new Core.AsicSigner(component, new object());
            engine.SetInputData(data);
            engine.SetInputStreamName("doc.txt");
            engine.SetUseExtendedSignature(extended);
            engine.Settings.SetSignatureType(2);
            engine.SetSigningCertificate(CAdESTests.Signer(true));
            engine.Settings.SetLevel(2); // baseline B
            engine.Sign();
            return engine.GetSigningData();
        }

        static int Verify(byte[] container)
        {
            var component = new nsoftware.SecureBlackbox.ASiCVerifier();
            var engine = new Core.AsicVerifier(component, new object());
            int validity = -1;
            component.OnSignatureFound += (s, e) => e.ValidateChain = false;
            component.OnSignatureValidated += (s, e) => validity = e.ValidationResult;
            component.OnSupercoreIntercept += (s, e) =>
            {
                if (e.id != "ASiCVerifier.BeforeValidateSignature.XMLVerifier")
                    return;
                var v = (SBXMLSig.TElXMLVerifier)e.obj;
                v.KeyData = (SBXMLSec.TElXMLKeyInfoData)v.Signature.KeyInfo.get_ItemsDefault(0);
                var entry = ((SBASiCContainer.TElASiCXAdESSignature)engine.FContainer.get_ASiCSignatures(0))[0];
                entry.FValidity = entry.CheckReferences(v.InternalValidateSignature());
            };
            engine.SetRawCertificate(container);
            engine.Verify();
            return validity;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void XAdESContainerVerifiesAndChangedEntryFails(bool extended)
        {
            byte[] container = Sign(Encoding.ASCII.GetBytes("ASiC content"), extended);
            using (var a = new ZipArchive(new MemoryStream(container)))
            using (var r = new StreamReader(a.GetEntry("META-INF/signatures.xml").Open()))
            {
                string xml = r.ReadToEnd();
                Assert.Contains("XAdESSignatures", xml);
                Assert.Contains("URI=\"doc.txt\"", xml);
                Assert.Contains("SignedProperties", xml);
            }
            Assert.Equal(0, Verify(container));
            Assert.Equal(2, Verify(ASiCTests.Tamper(container)));
        }
    }
}
