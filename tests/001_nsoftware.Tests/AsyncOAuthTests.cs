using System.Threading.Tasks;
using nsoftware.async.IPWorks;
using TlsHandshake;
using Xunit;

// The asynchronous OAuth component's engine (AsyncOAuthEngine) against a token endpoint on 127.0.0.1:
// client credentials, and a refused client.
public class AsyncOAuthTests {
	[Fact]
	public async Task ClientCredentialsGetTokenAndBadRequestFails() {
		using (var peer = new WebTestPeer((path, req) => path == "/token"
				? WebTestPeer.Response("200 OK", "application/json", "{\"access_token\":\"abc\",\"token_type\":\"Bearer\",\"expires_in\":3600}")
				: WebTestPeer.Response("400 Bad Request", "application/json", "{\"error\":\"invalid_client\"}"))) {
			AsyncOAuthEngine engine = AsyncWebWiring.Wire(out OAuth oauth, (c, sync) => new AsyncOAuthEngine(c, sync));
			int status = 0;
			oauth.OnStatus += (s, e) => { status = e.StatusCode; return Task.CompletedTask; };
			engine.SetAuthState((int)OAuthGrantTypes.ogtClientCredentials);
			engine.SetClientId("id"); engine.SetClientSecret("secret");
			engine.SetTokenUri(peer.Url + "/token");
			Assert.Equal("Bearer abc", await engine.GetTokenAsync());
			Assert.Equal(200, status);
			Assert.Contains("grant_type=client_credentials", peer.LastRequest);
			engine.SetTokenUri(peer.Url + "/bad"); engine.SetAuthorizationCode("");
			await Assert.ThrowsAsync<MailException>(() => engine.GetTokenAsync());
			Assert.Equal(400, status);
		}
	}
}
