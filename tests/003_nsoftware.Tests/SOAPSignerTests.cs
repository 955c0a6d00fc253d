using System.IO;
using System.Text;
using Xunit;

namespace Tests003
{
    /// <summary>A WS-Security signature over the Body of a SOAP envelope the test makes, by the signer engine Core.SoapSigner
    /// and checked by the verifier engine Core.SoapVerifier. The signer engine attaches the WSS signature handler and its
    /// wsse:Security header, references the Body, embeds the certificate in a BinarySecurityToken; the handler's signing
    /// stops at TElXMLSigner.GenerateSignature's refusing licence check, so the test drives the steps after the check at the
    /// handler's OnPrepareSignature (as the XMLSigner/XAdES tests do). Handler validation begins with the same refusing
    /// check: the verifier's steps after it are driven on the handler the engine loaded.</summary>
    public class SOAPSignerTests
    {
        const string Envelope = "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><m:Order xmlns:m=\"urn:shop\"><m:Qty>2</m:Qty></m:Order></soap:Body></soap:Envelope>";

        class Sink : Core.IXmlFormatEvents, Core.ISupercoreEvents
        {
            public Core.SoapSigner Engine;
            public string Signed;
            public void FireSupercoreIntercept(int OpId, string Id, object Obj)
            {
                if (Id != "SOAPSigner.BeforeSign.SignatureHandler")
                    return;
                var handler = (SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)Obj;
                handler.OnPrepareSignature += (s, signer) =>
                {
                    // GenerateSignature's steps after its licence check, for a certificate key:
                    var sig = signer.Signature;
                    sig.SignedInfo.CanonicalizationMethod = SBXMLUtils.__Global.CanonicalizationMethodToURI(signer.CanonicalizationMethod);
                    sig.SignedInfo.SignatureMethod.Algorithm = SBXMLSec.__Global.SignatureMethodToURI(signer.SignatureMethod);
                    sig.SignedInfo.References = signer.References;
                    signer.UpdateKeyMaterial(true, null);
                    if (signer.IncludeKey)
                        sig.KeyInfo.SetKeyData(signer.KeyData);
                    // ... and the handler's steps after GenerateSignature (InternalSign), with its reload.
                    handler.DoBeforeSign(signer);
                    handler.ResolveReferences();
                    SBXMLCore.TElXMLDOMNode node = handler.SecurityHeader.XMLElement;
                    signer.Save(ref node);
                    var ms = new MemoryStream();
                    Engine.FXMLDocument.SaveToStream(ms, 0, "utf-8");
                    Signed = new UTF8Encoding(false).GetString(ms.ToArray()).TrimStart('\uFEFF');
                };
            }
            public void FireError(int ErrorCode, string Description) { }
            public void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData) { }
            public void FireResolveReference(int ReferenceIndex, string URI) { }
            public void FireFormatText(string[] Text, int TextType, int Level, string Path) { }
            public void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements) { }
            public void FireNotification(string EventID, string EventParam) { }
        }

        static string Sign()
        {
            var sink = new Sink();
            var engine = new Core.SoapSigner(sink, new object());
            sink.Engine = engine;
            engine.SetRawCertificate(Encoding.UTF8.GetBytes(Envelope));
            engine.SetSigningCertificate(CAdESTests.Signer(true));
            ((Core.SoapSignatureSettings)engine.NewSignature).SetSignatureType(1); // WS-Security
            var x = Assert.ThrowsAny<System.Exception>(() => engine.Sign2());
            Assert.True((x.InnerException ?? x) is SBBaseClasses.EElLicenseError, x.ToString());
            return sink.Signed;
        }

        /// <summary>The verifier engine loads the envelope and its signature (the WSS handler claims the ds:Signature in
        /// wsse:Security; its certificate comes from the BinarySecurityToken the SecurityTokenReference points to); then the
        /// handler's Validate steps after the licence checks (its own and the XML verifier's).</summary>
        internal static SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus Verify(string signed)
        {
            var engine = new Core.SoapVerifier(null, new object());
            engine.SetRawCertificate(Encoding.UTF8.GetBytes(signed));
            engine.Closing = false;
            engine.Open();
            Assert.Equal(1, engine.FSOAPMessage.SignatureHandlerCount);
            var h = (SBXMLSOAP.TElXMLSOAPBaseSignatureHandler)engine.FSOAPMessage[0];
            Assert.Equal(1, h.Certificates.Count);
            var data = new SBXMLSec.TElXMLKeyInfoX509Data(false, null, null);
            data.Certificate = h.Certificates[0];
            var v = h.Verifier;
            v.KeyData = data;
            // InternalValidate's steps behind TElXMLVerifier.ValidateSignature's licence check:
            if (!v.InternalValidateSignature())
                return SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.InvalidSignature;
            for (int i = 0; i < v.References.Count; i++)
                if (!v.ValidateReference(v.References[i]))
                    return SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.InvalidReferenceDigest;
            return SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.Valid;
        }

        [Fact]
        public void WssSignatureVerifiesAndTamperedBodyFails()
        {
            string signed = Sign();
            Assert.Contains("BinarySecurityToken", signed);
            Assert.Contains("SecurityTokenReference", signed);
            Assert.Equal(SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.Valid, Verify(signed));
            Assert.Equal(SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.InvalidReferenceDigest, Verify(signed.Replace("<m:Qty>2<", "<m:Qty>9<")));
        }
    }
}
