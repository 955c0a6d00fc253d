using System;
using Core;
using nsoftware.SecureBlackbox;
using Xunit;

// The SAMLWriter/SAMLReader engines Core.SamlMessageWriter and Core.SamlMessageLoader, made as the components make them
// (the components' CreateNew/Open stop at the refusing licence check): a Response carrying an assertion and an
// AuthnRequest in the redirect binding (DEFLATE, base64, URL) are written through the SB SAML units and read back.
public class SAMLTests
{
    [Fact]
    public void ResponseWithAssertionIsWrittenAndReadBack()
    {
        var writer = new SamlMessageWriter(new SAMLWriter(), new object());
        writer.GetSettings().SetIssuer("https://idp.example.org/metadata");
        writer.GetSettings().InResponseToValue = "id-request-1";
        writer.PrepareOutput(11);
        writer.GetAssertionSource().SetIssuer("https://idp.example.org/metadata");
        writer.GetAssertionSource().SetSubject("Value=alice@example.org;Format=urn:oasis:names:tc:SAML:1.1:nameid-format:emailAddress");
        writer.AddAttributeValue("mail", "alice@example.org", "", "", -1);
        writer.AddAuthenticationStatement("2026-01-01T10:00:00Z", "session-7", "", "urn:oasis:names:tc:SAML:2.0:ac:classes:Password");
        writer.AddCondition(0, "https://sp.example.org/metadata");
        Assert.Equal(0, writer.AddAssertion());
        string xml = writer.ToText();
        Assert.StartsWith("<samlp:Response xmlns:samlp=\"urn:oasis:names:tc:SAML:2.0:protocol\"", xml);
        Assert.Contains("<saml:Audience>https://sp.example.org/metadata</saml:Audience>", xml);

        var reader = new SamlMessageLoader(new SAMLReader(), new object());
        reader.LoadFromString(xml);
        Assert.Equal("Response", reader.GetHeader().ContentTypeStringValue);
        Assert.Equal("id-request-1", reader.GetHeader().InResponseToValue);
        Assert.Equal(0, reader.GetStatusResponse().GetStatus());
        Assert.Equal(1, reader.GetAssertionCount());
        reader.PinAssertion(0);
        Assert.StartsWith("Value=alice@example.org;Format=urn:oasis:names:tc:SAML:1.1:nameid-format:emailAddress", reader.GetAssertion().GetSubject());
        Assert.Equal(2, reader.GetStatements().Count);
        Assert.Equal(1, reader.GetConditions().Count);
        Assert.Equal("mail", reader.GetAttributes()[0].Name);
        Assert.Equal("ContentType=xs:string;Value=alice@example.org", reader.GetAttributes()[0].Values);
    }

    [Fact]
    public void AuthnRequestTravelsThroughTheRedirectBinding()
    {
        var writer = new SamlMessageWriter(new SAMLWriter(), new object());
        writer.GetSettings().SetIssuer("https://sp.example.org/metadata");
        writer.GetAuthnRequest().SetAssertionConsumerUrl("https://sp.example.org/acs");
        writer.GetBinding().BindingType = 3;
        writer.GetBinding().Url = "https://idp.example.org/sso";
        writer.GetBinding().RelayState = "state-1";
        writer.PrepareOutput(6);
        string url = writer.ToText();
        Assert.StartsWith("https://idp.example.org/sso?SAMLRequest=", url);

        var reader = new SamlMessageLoader(new SAMLReader(), new object());
        reader.SetBindingDetectionEnabled(true);
        reader.LoadFromString(url);
        Assert.Equal(3, reader.GetBindingSettings().BindingType);
        Assert.Equal("state-1", reader.GetBindingSettings().RelayState);
        Assert.Equal("AuthnRequest", reader.GetHeader().ContentTypeStringValue);
        Assert.Equal("https://sp.example.org/acs", reader.GetAuthnRequest().GetAssertionConsumerUrl());
    }

    [Fact]
    public void MalformedMessageAndLicenceAreRefused()
    {
        var reader = new SamlMessageLoader(new SAMLReader(), new object());
        var e = Assert.Throws<SecureBlackboxErrorBase>(() => reader.LoadFromString(
            "<samlp:AuthnRequest xmlns:samlp=\"urn:oasis:names:tc:SAML:2.0:protocol\" ID=\"x\"><saml:Issuer"));
        Assert.Contains("XML parse error", e.Message);
        Assert.Throws<System.ComponentModel.LicenseException>(() => new SAMLWriter().CreateNew(6));
        Assert.Throws<System.ComponentModel.LicenseException>(() => new SAMLReader().Open(e.Message));
    }

    [Fact]
    public void OneTimeUseIsFoundBesideAnAudienceRestriction()
    {
        var doc = new SBXMLCore.TElXMLDOMDocument();
        doc.LoadFromStream(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(
            "<saml:Conditions xmlns:saml=\"urn:oasis:names:tc:SAML:2.0:assertion\" NotOnOrAfter=\"2026-01-01T10:05:00Z\">"
            + "<saml:AudienceRestriction><saml:Audience>https://sp.example.org/metadata</saml:Audience></saml:AudienceRestriction>"
            + "<saml:OneTimeUse/></saml:Conditions>")), "", true);
        var conditions = new SBXMLSAMLCore.TElSAMLConditionsElement();
        conditions.LoadFromXML((SBXMLCore.TElXMLDOMElement)doc.DocumentElement);
        Assert.Equal(2, conditions.ConditionCount);
        Assert.NotNull(conditions.OneTimeUse);
    }

    sealed class RecordingSignatureHandler : SBXMLSAMLCore.TElSAMLSignatureHandler
    {
        public int Calls;
        public string SignedResource;
        public override SBXMLCore.TElXMLDOMElement Protect(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLDOMElement Node)
        {
            Calls++;
            SignedResource = Node.GetAttribute("Resource");
            return Node;
        }
    }

    [Fact]
    public void SignedAuthzDecisionQueryIsSignedOnceWhenComplete()
    {
        var handler = new RecordingSignatureHandler();
        var query = new SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement();
        query.Resource = "https://sp.example.org/resource";
        query.Signed = true;
        query.FHandler = handler;
        query.SaveToXML(new SBXMLCore.TElXMLDOMDocument(), null);
        Assert.Equal(1, handler.Calls);
        Assert.Equal("https://sp.example.org/resource", handler.SignedResource);
    }

    [Fact]
    public void SubjectConfirmationWithoutDataIsRead()
    {
        var writer = new SamlMessageWriter(new SAMLWriter(), new object());
        writer.PrepareOutput(11);
        writer.GetAssertionSource().SetIssuer("https://idp.example.org/metadata");
        writer.GetAssertionSource().SetSubject("Value=alice@example.org");
        Assert.Equal(0, writer.AddAssertion());
        string xml = writer.ToText().Replace("</saml:Subject>", "<saml:SubjectConfirmation Method=\"urn:oasis:names:tc:SAML:2.0:cm:bearer\"/></saml:Subject>");

        var reader = new SamlMessageLoader(new SAMLReader(), new object());
        reader.LoadFromString(xml);
        reader.PinAssertion(0);
        Assert.Equal(1, reader.GetSubjectConfirmations().Count);
    }
}
