using System;
using System.IO;
using Core;
using nsoftware.SecureBlackbox;
using System.Text;
using SBXMLSAMLMetadata;
using Xunit;

namespace Tests003
{
    /// <summary>SAML common layer (SBXMLSAMLMetadata, SBXMLSAMLCommon) and the SP engine.</summary>
    public class SAMLServiceProviderTests
    {
        static TElSAMLMetadata Load(string xml)
        {
            var md = new TElSAMLMetadata();
            md.LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
            return md;
        }

        [Fact]
        public void MetadataGroupWithIdPKeyAndEndpointIsReadWrittenAndReadBack()
        {
            var cert = MessageSignerTests.Certificate(71, false);
            var key = new TElSAMLKeyDescriptorElement { Use = TSBSAMLKeyUse.skuSigning };
            key.Init(cert);
            var doc = new SBXMLCore.TElXMLDOMDocument();
            string keyXml = key.SaveToXML(doc).OuterXML;
            string xml = "<md:EntitiesDescriptor xmlns:md=\"urn:oasis:names:tc:SAML:2.0:metadata\" Name=\"fed\">"
                + "<md:EntityDescriptor entityID=\"https://idp.example.org\"><md:IDPSSODescriptor protocolSupportEnumeration=\"urn:oasis:names:tc:SAML:2.0:protocol\">"
                + keyXml + "<md:SingleSignOnService Binding=\"urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect\" Location=\"https://idp.example.org/sso\"/>"
                + "</md:IDPSSODescriptor></md:EntityDescriptor></md:EntitiesDescriptor>";
            for (int pass = 0; pass < 2; pass++)
            {
                var md = Load(xml);
                var group = Assert.IsType<TElSAMLEntitiesDescriptorElement>(md.RootElement);
                var entity = Assert.IsType<TElSAMLEntityDescriptorElement>(group.Entities[0]);
                Assert.Equal("https://idp.example.org", entity.EntityID);
                var idp = Assert.IsType<TElSAMLIDPSSODescriptorElement>(entity.Descriptors[0]);
                Assert.Equal("https://idp.example.org/sso", ((TElSAMLSingleSignOnServiceElement)idp.SingleSignOnServices[0]).Location);
                var kd = (TElSAMLKeyDescriptorElement)idp.KeyDescriptors[0];
                Assert.Equal(TSBSAMLKeyUse.skuSigning, kd.Use);
                var certs = new SBCustomCertStorage.TElMemoryCertStorage();
                kd.KeyInfo.ExtractAllCertificates(certs);
                Assert.Equal(cert.SerialNumber, certs[0].SerialNumber);
                var saved = new MemoryStream();
                md.SaveToStream(saved);
                xml = Encoding.UTF8.GetString(saved.ToArray());
            }
        }

        [Fact]
        public void MetadataWithAnotherRootIsRefused()
        {
            var e = Assert.Throws<SBXMLSAMLCore.EElSAMLError>(() => Load("<md:Organization xmlns:md=\"urn:oasis:names:tc:SAML:2.0:metadata\"/>"));
            Assert.Equal(725009, e.ErrorCode);
        }
        const string IdpMetadata = "<md:EntityDescriptor xmlns:md=\"urn:oasis:names:tc:SAML:2.0:metadata\" entityID=\"https://idp.example.org/metadata\">"
            + "<md:IDPSSODescriptor protocolSupportEnumeration=\"urn:oasis:names:tc:SAML:2.0:protocol\">"
            + "<md:SingleSignOnService Binding=\"urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect\" Location=\"https://idp.example.org/sso\"/>"
            + "</md:IDPSSODescriptor></md:EntityDescriptor>";

        // The SP engine as SAMLSPServer makes it (the component is its event sink), offline, configured from IdP metadata.
        static SamlSpServerHost Sp(SAMLSPServer events)
        {
            var host = new SamlSpServerHost(events, new object());
            host.SetBaseDirectoryFlag(true);
            host.SetUrl("https://sp.example.org");
            host.SetMetadataUrl("/sp/metadata");
            host.LoadMetadata(IdpMetadata, false);
            host.StartServer();
            return host;
        }

        // A Response from the SAMLWriter engine answering RequestID, as the browser posts it to the ACS.
        static string PostedResponse(string requestId, string audience)
        {
            var writer = new SamlMessageWriter(new SAMLWriter(), new object());
            writer.GetSettings().SetIssuer("https://idp.example.org/metadata");
            writer.GetSettings().InResponseToValue = requestId;
            writer.PrepareOutput(11);
            writer.GetAssertionSource().SetIssuer("https://idp.example.org/metadata");
            writer.GetAssertionSource().SetSubject("Value=alice@example.org;Format=urn:oasis:names:tc:SAML:1.1:nameid-format:emailAddress");
            writer.AddAuthenticationStatement(DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"), "session-7", "", "urn:oasis:names:tc:SAML:2.0:ac:classes:Password");
            writer.AddCondition(0, audience);
            writer.AddAssertion();
            return "SAMLResponse=" + Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes(writer.ToText()))) + "&RelayState=state-1";
        }

        [Fact]
        public void SpSendsAuthnRequestAndConsumesTheResponse()
        {
            var events = new SAMLSPServer();
            SAMLSPServerProcessingCompletedEventArgs completed = null;
            SAMLSPServerAssertionReceivedEventArgs received = null;
            events.OnProcessingCompleted += (s, e) => completed = e;
            events.OnAssertionReceived += (s, e) => received = e;
            var sp = Sp(events);

            Assert.Equal(2, sp.InitiateAuth(0, "", -1, "", "state-1", "auth")); // srprSAMLMessage
            Assert.True(completed.Redirect);
            Assert.StartsWith("https://idp.example.org/sso?SAMLRequest=", completed.Response);
            var reader = new SamlMessageLoader(new SAMLReader(), new object());
            reader.SetBindingDetectionEnabled(true);
            reader.LoadFromString(completed.Response);
            Assert.Equal("AuthnRequest", reader.GetHeader().ContentTypeStringValue);
            Assert.Equal("state-1", reader.GetBindingSettings().RelayState);
            string session = completed.SessionID;

            Assert.Equal(1, sp.ProcessAssertion(0, session, PostedResponse(reader.GetHeader().IdValue, "https://sp.example.org/sp/metadata"), "acs"));
            Assert.Equal("alice@example.org", received.NameID);
            Assert.Equal("state-1", received.RelayState);
        }

        [Fact]
        public void SpRefusesAResponseToAnotherRequest()
        {
            var events = new SAMLSPServer();
            SAMLSPServerProcessingCompletedEventArgs completed = null;
            string error = null;
            events.OnProcessingCompleted += (s, e) => completed = e;
            events.OnError += (s, e) => error = e.Description;
            var sp = Sp(events);
            sp.InitiateAuth(0, "", -1, "", "", "auth");
            Assert.NotEqual(1, sp.ProcessAssertion(0, completed.SessionID, PostedResponse("id-other", "https://sp.example.org/sp/metadata"), "acs"));
            Assert.Contains("does not answer request", error);
            Assert.Throws<System.ComponentModel.LicenseException>(() => events.InitiateAuth(0, "", -1, "", "", ""));
        }

        [Fact]
        public void SessionWithQueryUrlAndRelayStateIsSavedAndLoadedUnchanged()
        {
            var saved = new SBSAMLServiceProvider.TElSAMLSPSession();
            saved.URL = "https://sp.example.org/app?a=1&b=2";
            saved.RelayState = "<state>&1";
            var loaded = new SBSAMLServiceProvider.TElSAMLSPSession();
            loaded.Load(saved.Save());
            Assert.Equal("https://sp.example.org/app?a=1&b=2", loaded.URL);
            Assert.Equal("<state>&1", loaded.RelayState);
        }
    }
}
