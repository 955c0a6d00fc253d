using System;
using System.Linq;
using CertificateTools;
using nsoftware.IPWorks;
using Xunit;

// OAuth: its engine OAuthClient with the component as listener, against a token endpoint on 127.0.0.1.
public class OAuthComponentTests {
	[Fact]
	public void ClientCredentialsGetTokenAndServerErrorFails() {
		using (var peer = new WebTestPeer((path, req) => path == "/token"
				? WebTestPeer.Response("200 OK", "application/json", "{\"access_token\":\"abc\",\"token_type\":\"Bearer\",\"expires_in\":3600}")
				: WebTestPeer.Response("400 Bad Request", "application/json", "{\"error\":\"invalid_client\"}"))) {
			OAuthClient engine = WebWiring.Wire(out OAuth oauth, (c, sync) => new OAuthClient(c, sync));
			int status = 0;
			oauth.OnStatus += (s, e) => status = e.StatusCode;
			engine.SetAuthFlow(OAuthClient.FlowClientCredentials);
			engine.SetClientId("id"); engine.SetClientSecret("secret");
			engine.SetServerTokenUrl(peer.Url + "/token");
			Assert.Equal("Bearer abc", engine.AcquireToken());
			Assert.Equal(200, status);
			Assert.Contains("grant_type=client_credentials", peer.LastRequest);
			OAuthClient other = WebWiring.Wire(out OAuth oauth2, (c, sync) => new OAuthClient(c, sync));
			other.SetAuthFlow(OAuthClient.FlowClientCredentials);
			other.SetClientId("id"); other.SetServerTokenUrl(peer.Url + "/bad");
			Assert.Throws<NativeException>(() => other.AcquireToken());
		}
	}

	[Fact]
	public void AuthorizationCodeWithPkceSendsTheS256ChallengeOfTheVerifier() {
		using (var peer = new WebTestPeer((path, req) => WebTestPeer.Response("200 OK", "application/json", "{\"access_token\":\"abc\",\"token_type\":\"Bearer\",\"expires_in\":3600}"))) {
			OAuthClient engine = WebWiring.Wire(out OAuth oauth, (c, sync) => new OAuthClient(c, sync));
			engine.SetGrantType(OAuthClient.FlowAuthorizationCode); engine.SetPkceEnabled(true);
			engine.SetClientId("id"); engine.SetClientSecret("secret");
			engine.SetServerAuthUrl(peer.Url + "/auth"); engine.SetServerTokenUrl(peer.Url + "/token");
			string challenge = Param(engine.BuildAuthorizationUrl(), "code_challenge");
			engine.SetAuthorizationCode("code1");
			Assert.Equal("Bearer abc", engine.AcquireToken());
			string verifier = Param(peer.LastRequest.Substring(peer.LastRequest.IndexOf("\r\n\r\n") + 4), "code_verifier");
			byte[] hash = System.Security.Cryptography.SHA256.Create().ComputeHash(System.Text.Encoding.ASCII.GetBytes(verifier));
			Assert.Equal(Convert.ToBase64String(hash).TrimEnd('=').Replace('+', '-').Replace('/', '_'), challenge);
		}
	}

	static string Param(string query, string name) =>
		Uri.UnescapeDataString(query.Split('?', '&').First(p => p.StartsWith(name + "=")).Substring(name.Length + 1));
}
