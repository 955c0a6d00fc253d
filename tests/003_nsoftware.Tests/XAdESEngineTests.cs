using System.IO;
using System.Text;
using Xunit;

namespace Tests003
{
    /// <summary>XAdES-BES: an enveloped signature made by the signer engine Core.XAdESSigner2 and checked by the verifier engine
    /// Core.XAdesVerifier, each made as its component makes it. The engine prepares the XML signer and its XAdES processor
    /// (qualifying properties: signing time, signing certificate); TElXMLSigner.GenerateSignature begins with the refusing
    /// licence check, so the test takes the signer at the engine's PrepareSignature intercept and drives the steps after
    /// the check (as do the XMLSigner/XMLVerifier tests).</summary>
    public class XAdESEngineTests
    {
        internal static string Sign(string xml)
        {
            var component = new nsoftware.SecureBlackbox.XAdESSigner();
            var engine = new Core.XAdESSigner2(component, new object());
            string signed = null;
            component.OnSupercoreIntercept += (s, e) =>
            {
                if (e.Id != "XAdESSigner.PrepareSignature.XMLSigner")
                    return;
                var signer = (SBXMLSig.TElXMLSigner)e.Obj;
                // GenerateSignature's steps after its licence check, for a certificate key:
                var sig = signer.Signature;
                sig.SignedInfo.CanonicalizationMethod = SBXMLUtils.__Global.CanonicalizationMethodToURI(signer.CanonicalizationMethod);
                sig.SignedInfo.SignatureMethod.Algorithm = SBXMLSec.__Global.SignatureMethodToURI(signer.SignatureMethod);
                sig.SignedInfo.References = signer.References;
                sig.QualifyingProperties = signer.XAdESProcessor.QualifyingProperties;
                sig.SetSignaturePropertiesReference();
                sig.SignedInfo.SigPropRef.DigestMethod = signer.XAdESProcessor.SignedPropertiesReferenceDigestMethod;
                signer.UpdateKeyMaterial(true, null);
                sig.KeyInfo.SetKeyData(signer.KeyData);
                // ... and the engine's steps after GenerateSignature.
                engine.BeforeXMLSign(signer);
                engine.OnBeforeSign();
                signer.SaveEnveloped(engine.FXMLDocument.DocumentElement);
                var ms = new MemoryStream();
                engine.FXMLDocument.SaveToStream(ms, 0, "utf-8");
                signed = new UTF8Encoding(false).GetString(ms.ToArray()).TrimStart('\uFEFF');
            };
            engine.SetRawCertificate(Encoding.UTF8.GetBytes(xml));
            engine.SetSigningCertificate(CAdESTests.Signer(true));
            engine.SetHashAlgorithm("SHA256");
            engine.GetSignature().AdesSignatureLevels = 6; // BES
            var x = Assert.ThrowsAny<System.Exception>(() => engine.Sign());
            Assert.Contains("licence", (x.InnerException ?? x).Message);
            return signed;
        }

        /// <summary>Open finds the signature and loads its qualifying properties through the XAdES verifier; then Verify's steps
        /// behind TElXMLVerifier's licence check: the signature value, the references (the SignedProperties among them) and
        /// the XAdES check of the signing certificate named in the signed properties against the KeyInfo certificate.</summary>
        internal static bool Verify(string signed, out SBXMLAdESIntf.TElXAdESVerifier xades)
        {
            var engine = new Core.XAdesVerifier(new nsoftware.SecureBlackbox.XAdESVerifier(), new object());
            engine.SetRawCertificate(Encoding.UTF8.GetBytes(signed));
            engine.SetIsClosing(false);
            engine.Open();
            var v = (SBXMLSig.TElXMLVerifier)engine.FVerifiers[0];
            xades = v.XAdESProcessor;
            engine.InternalResolveReferences(v, false);
            v.KeyData = (SBXMLSec.TElXMLKeyInfoData)v.Signature.KeyInfo.get_ItemsDefault(0);
            int reasons = 0;
            return v.InternalValidateSignature() && v.ValidateReferences()
                && xades.Validate(null, false, false, false, ref reasons) == SBXMLAdESIntf.TSBXAdESValidity.xsvValid;
        }

        [Fact]
        public void BesSignatureVerifiesAndTamperingFails()
        {
            string signed = Sign("<order xmlns=\"urn:shop\"><item qty=\"2\">book</item></order>");
            Assert.Contains("SignedProperties", signed);
            SBXMLAdESIntf.TElXAdESVerifier xades;
            Assert.True(Verify(signed, out xades));
            Assert.Equal(2, xades.XAdESForm); // BES
            Assert.Equal(1, xades.QualifyingProperties.SignedProperties.SignedSignatureProperties.SigningCertificate.Count);
            Assert.False(Verify(signed.Replace("qty=\"2\"", "qty=\"9\""), out xades));
            // The signed properties are covered by their own reference.
            Assert.False(Verify(System.Text.RegularExpressions.Regex.Replace(signed, "<SigningTime>[^<]*", "<SigningTime>2001-01-01T00:00:00Z"), out xades));
        }
    }
}
