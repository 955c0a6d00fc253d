using System.IO;
using System.Text;
using Xunit;

namespace Tests003
{
    /// <summary>Remote (DC) XML and SOAP signing. SignAsyncBegin stops at TElXMLSigner.GenerateSignatureAsync's refusing licence
    /// check, so the test takes the signer at the engines' intercepts and runs the steps after it (TElXMLSigner.InitiateAsyncSign:
    /// a pre-signed document and a PSK-signed PKCS #1 request); DCAuth's engine answers (MessageSignerAsyncTests.Answer); a fresh
    /// engine on the pre-signed document completes it with SignAsyncEnd (AsyncStateReplyHelper.FindStateByDocumentID); the
    /// framework's SignedXml (XML) and SOAPSignerTests.Verify (SOAP) check the result.</summary>
    public class XMLSignerAsyncTests
    {
        static readonly Core.CertificateEntry Cert, KeyedCert;

        static XMLSignerAsyncTests()
        {
            var (key, cert) = Pkcs7MessageTests.MakeCert(31);
            Cert = MessageSignerAsyncTests.Entry(cert, null);
            KeyedCert = MessageSignerAsyncTests.Entry(cert, key.Private);
        }

        static void SetAsync(Core.ExternalCryptoSettings settings, string id)
        {
            settings.Title = "client1";
            settings.Url = "s3cret";
            settings.Notes = id;
        }

        static string Save(SBDC.TElDCAsyncState state, SBXMLCore.TElXMLDOMDocument doc, out string presigned)
        {
            var ms = new MemoryStream();
            doc.SaveToStream(ms, 0, "utf-8");
            presigned = new UTF8Encoding(false).GetString(ms.ToArray()).TrimStart('\uFEFF');
            ms = new MemoryStream();
            state.SaveToStream(ms, SBDCXMLEnc.__Global.DCXMLEncoding());
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        // GenerateSignature's steps after its licence check, for a certificate key.
        static void Generate(SBXMLSig.TElXMLSigner signer)
        {
            var sig = signer.Signature;
            sig.SignedInfo.CanonicalizationMethod = SBXMLUtils.__Global.CanonicalizationMethodToURI(signer.CanonicalizationMethod);
            sig.SignedInfo.SignatureMethod.Algorithm = SBXMLSec.__Global.SignatureMethodToURI(signer.SignatureMethod);
            sig.SignedInfo.References = signer.References;
            signer.UpdateKeyMaterial(true, null);
        }

        static Core.XmlSignerComponent XmlEngine(nsoftware.SecureBlackbox.XMLSigner component, string xml, string id)
        {
            var engine = new Core.XmlSignerComponent(component, new object());
            engine.SetRawCertificate(Encoding.UTF8.GetBytes(xml));
            engine.SetSigningCertificate(Cert);
            engine.SetHashAlgorithm("SHA256");
            SetAsync(engine.GetAsyncDocument(), id);
            return engine;
        }

        [Fact]
        public void AsyncXmlSignatureCompletedFromDCAuthReplyVerifies()
        {
            var component = new nsoftware.SecureBlackbox.XMLSigner();
            var begin = XmlEngine(component, "<order xmlns=\"urn:shop\"><item>book</item></order>", "doc-7");
            string request = null, presigned = null;
            component.OnSupercoreIntercept += (s, e) =>
            {
                if (e.Id != "XMLSigner.PrepareSignature.XMLSigner")
                    return;
                var signer = (SBXMLSig.TElXMLSigner)e.Obj;
                Generate(signer);
                // ... and the engine's async steps after GenerateSignatureAsync.
                var pars = new SBDCSec.TElDCParameters();
                pars.SecurityParameters.SignatureHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler { KeyID = "client1", KeySecret = "s3cret" };
                pars.SecurityParameters.UseAuthenticatedRequests = true;
                pars.DocumentID = "doc-7";
                SBXMLCore.TElXMLDOMNode node = begin.FXMLDocument.DocumentElement;
                request = Save(signer.InitiateAsyncSign(pars, ref node, Encoding.UTF8.GetBytes("note")), begin.FXMLDocument, out presigned);
            };
            var x = Assert.ThrowsAny<System.Exception>(() => begin.SignAsyncBegin());
            Assert.IsType<SBBaseClasses.EElLicenseError>(x.InnerException ?? x);
            string reply = MessageSignerAsyncTests.Answer(request, KeyedCert.NativeCertificate.KeyMaterial);

            var end = XmlEngine(component, presigned, "doc-7");
            Assert.Equal("note", end.ExtractAsyncData(reply));
            end.SignAsyncEnd(reply);
            var doc = new System.Xml.XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(Encoding.UTF8.GetString(end.GetSigningData()).TrimStart('\uFEFF'));
            var sx = new System.Security.Cryptography.Xml.SignedXml(doc);
            sx.LoadXml((System.Xml.XmlElement)doc.GetElementsByTagName("Signature", System.Security.Cryptography.Xml.SignedXml.XmlDsigNamespaceUrl)[0]);
            Assert.True(sx.CheckSignature());

            // A reply completes only a pre-signed signature: the signed document refuses it.
            var e2 = Assert.Throws<Core.SecureBlackboxErrorBase>(() => XmlEngine(component, Encoding.UTF8.GetString(end.GetSigningData()), "doc-7").SignAsyncEnd(reply));
            Assert.Equal(725782, ((SBXMLDefs.EElXMLSecurityError)e2.InnerException).ErrorCode);
        }

        [Fact]
        public void AsyncSoapSignatureCompletedFromDCAuthReplyVerifies()
        {
            const string Envelope = "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><m:Order xmlns:m=\"urn:shop\"><m:Qty>2</m:Qty></m:Order></soap:Body></soap:Envelope>";
            var component = new nsoftware.SecureBlackbox.SOAPQuickSigner();
            string request = null, presigned = null;
            Core.SoapSigner begin = null;
            component.OnSupercoreIntercept += (s, e) =>
            {
                if (e.Id != "SOAPSigner.BeforeSign.SignatureHandler")
                    return;
                var handler = (SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)e.Obj;
                handler.OnPrepareSignature += (o, signer) =>
                {
                    Generate(signer);
                    // ... and the handler's async steps after GenerateSignatureAsync, with the engine's DC parameters.
                    handler.DoBeforeSign(signer);
                    handler.ResolveReferences();
                    SBXMLCore.TElXMLDOMNode node = handler.SecurityHeader.XMLElement;
                    request = Save(signer.InitiateAsyncSign(handler.FAsyncPars, ref node, handler.FAsyncData), begin.FXMLDocument, out presigned);
                };
            };
            System.Func<string, string, Core.SoapSigner> engine = (input, id) =>
            {
                var soap = new Core.SoapSigner(component, new object());
                soap.SetRawCertificate(Encoding.UTF8.GetBytes(input));
                // The SOAP engine takes the signature method from a chain certificate with a private key (XAdESSignatureHandler).
                soap.SetSigningCertificate(KeyedCert);
                ((Core.SoapSignatureSettings)soap.NewSignature).SetSignatureType(1); // WS-Security
                SetAsync(soap.GetAsyncDocument(), id);
                return soap;
            };
            begin = engine(Envelope, "doc-7");
            var x = Assert.ThrowsAny<System.Exception>(() => begin.SignAsyncBegin());
            Assert.IsType<SBBaseClasses.EElLicenseError>(x.InnerException ?? x);
            string reply = MessageSignerAsyncTests.Answer(request, KeyedCert.NativeCertificate.KeyMaterial);

            var end = engine(presigned, "doc-7");
            end.SignAsyncEnd(reply);
            string signed = Encoding.UTF8.GetString(end.GetSigningData()).TrimStart('\uFEFF');
            Assert.Equal(SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.Valid, SOAPSignerTests.Verify(signed));

            // A garbled reply is refused.
            var e2 = Assert.Throws<Core.SecureBlackboxErrorBase>(() => engine(presigned, "doc-7").SignAsyncEnd(reply.Substring(0, reply.Length / 2)));
            Assert.StartsWith("Invalid DC state", e2.InnerException.Message);
        }
    }
}
