using System;
using System.Text;
using System.Text.RegularExpressions;
using Core;
using nsoftware.SecureBlackbox;
using Xunit;

// The SAMLIdPServer engine (Core.SamlIdPServerHost, made as the component makes it; started deferred, without a
// listener) answers raw HTTP requests through ProcessGenericRequest (the simple IdP server's session thread and the
// TElSAMLIdentityProvider it creates): an AuthnRequest made by the SAMLWriter engine arrives over the redirect binding,
// the IdP answers with its login form and a session cookie, the posted credentials are checked against the users the
// engine holds, and the reply is the POST-binding form carrying a Response with the user's assertion, read back by the
// SAMLReader engine.
public class SAMLIdPTests
{
    const string SP = "http://127.0.0.1/sp/metadata", ACS = "http://127.0.0.1/sp/acs";

    static SamlIdPServerHost MakeIdP(int loginAttempts = 3)
    {
        var idp = new SamlIdPServerHost(new SAMLIdPServer(), new object());
        idp.SetUrl("http://127.0.0.1");
        idp.SetLoginAttemptsLimit(loginAttempts);
        idp.AddAuthCredential("alice", "secret");
        idp.AddIdpService(5, 3, "/idp/sso", 0, 0);
        idp.AddServiceProviderEndpoint(1, 4, ACS, 0, 0, SP);
        idp.SetDeferredStart(true);
        idp.StartServer();
        return idp;
    }

    static string Http(SamlIdPServerHost idp, string request)
    {
        return Encoding.UTF8.GetString(idp.ProcessGenericRequest(1, Encoding.UTF8.GetBytes(request)));
    }

    static string AuthnRequestUrl(string issuer, string acs, out string id)
    {
        var writer = new SamlMessageWriter(new SAMLWriter(), new object());
        writer.GetSettings().SetIssuer(issuer);
        writer.GetAuthnRequest().SetAssertionConsumerUrl(acs);
        writer.GetBinding().BindingType = 3;
        writer.GetBinding().Url = "http://127.0.0.1/idp/sso";
        writer.GetBinding().RelayState = "state-1";
        writer.PrepareOutput(6);
        string url = writer.ToText();
        id = writer.GetSettings().IdValue;
        return url.Substring("http://127.0.0.1".Length);
    }

    [Fact]
    public void AuthnRequestIsAnsweredWithAnAssertionForTheUser()
    {
        var idp = MakeIdP();
        string id;
        string form = Http(idp, "GET " + AuthnRequestUrl(SP, ACS, out id) + " HTTP/1.1\r\nHost: 127.0.0.1\r\n\r\n");
        Assert.StartsWith("HTTP/1.1 200", form);
        Assert.Contains("name=\"password\"", form);
        string cookie = Regex.Match(form, "Set-Cookie: (IDPSESSION=[^;]+)").Groups[1].Value;

        string body = "login=alice&password=secret";
        string reply = Http(idp, "POST /idp/sso HTTP/1.1\r\nHost: 127.0.0.1\r\nCookie: " + cookie +
            "\r\nContent-Type: application/x-www-form-urlencoded\r\nContent-Length: " + body.Length + "\r\n\r\n" + body);
        Assert.StartsWith("HTTP/1.1 200", reply);
        Assert.Contains("action=\"" + ACS + "\"", reply);
        string samlResponse = Regex.Match(reply, "name=\"SAMLResponse\" value=\"([^\"]+)\"").Groups[1].Value;
        string xml = Encoding.UTF8.GetString(Convert.FromBase64String(samlResponse));

        var reader = new SamlMessageLoader(new SAMLReader(), new object());
        reader.LoadFromString(xml);
        Assert.Equal("Response", reader.GetHeader().ContentTypeStringValue);
        Assert.Equal(id, reader.GetHeader().InResponseToValue);
        Assert.Equal(0, reader.GetStatusResponse().GetStatus());
        Assert.Equal(1, reader.GetAssertionCount());
        reader.PinAssertion(0);
        Assert.StartsWith("Value=alice;", reader.GetAssertion().GetSubject());
        Assert.Equal("LoggedIn", idp.GetSessionProperty(cookie.Substring(11), "Stage"));
    }

    [Fact]
    public void UnknownServiceProviderAndWrongPasswordAreRefused()
    {
        var idp = MakeIdP(1);
        string id;
        Assert.StartsWith("HTTP/1.1 500", Http(idp, "GET " + AuthnRequestUrl("http://127.0.0.1/other", "http://127.0.0.1/other/acs", out id) + " HTTP/1.1\r\nHost: 127.0.0.1\r\n\r\n"));

        string form = Http(idp, "GET " + AuthnRequestUrl(SP, ACS, out id) + " HTTP/1.1\r\nHost: 127.0.0.1\r\n\r\n");
        string cookie = Regex.Match(form, "Set-Cookie: (IDPSESSION=[^;]+)").Groups[1].Value;
        string body = "login=alice&password=wrong";
        string reply = Http(idp, "POST /idp/sso HTTP/1.1\r\nHost: 127.0.0.1\r\nCookie: " + cookie +
            "\r\nContent-Length: " + body.Length + "\r\n\r\n" + body);
        string xml = Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Match(reply, "name=\"SAMLResponse\" value=\"([^\"]+)\"").Groups[1].Value));
        Assert.Contains("urn:oasis:names:tc:SAML:2.0:status:AuthnFailed", xml);
        Assert.Equal("CredentialsRejected", idp.GetSessionProperty(cookie.Substring(11), "Stage"));
        Assert.Throws<System.ComponentModel.LicenseException>(() => new SAMLIdPServer().Start());
    }

    [Fact]
    public void ContactPersonSettingSetsTheContactFieldsInTheMetadata()
    {
        var idp = MakeIdP();
        idp.SetContactDetail("ContactPerson", "type=technical;company=Example;email=admin@example.com;ns.role=lead");
        string xml = idp.GetMetadataText(true, 0);
        Assert.Matches("contactType=\"technical\"", xml);
        Assert.Matches("<[^>]*Company>Example</", xml);
        Assert.Matches("<[^>]*EmailAddress>admin@example.com</", xml);
        Assert.Matches("role[^>]*>lead</", xml);
    }
}
