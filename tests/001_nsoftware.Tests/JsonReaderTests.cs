using CertificateTools;
using Xunit;

// The JSON reader the OAuth client parses token/service responses with and the JWK import reads keys with.
public class JsonReaderTests {
	[Fact]
	public void ParsesAndNavigatesAsTheOAuthClientDoes() {
		var json = new HttpClient(null, new object());
		json.Reset(); json.SetBuildDom(true); json.SetRelaxed(true);
		json.Parse("{\"access_token\":\"a\\\"b\",\"expires_in\":3600,\"value\":[{\"capability\":\"Mail\",\"uri\":\"https://x/\"},{\"capability\":\"Files\"},]}");
		json.SetXPath("/");
		var first = json.CurrentNode.GetFirstChild();
		Assert.Equal("access_token", first.GetName());
		Assert.Equal("a\"b", first.GetPathName());
		Assert.Equal(3, json.GetChildCount());
		json.SetXPath("/json/value/[2]");
		json.SetXPath("capability");
		Assert.Equal("Files", json.GetText());
		json.SetXPath("..");
		Assert.Equal("{\"capability\":\"Files\"}", json.GetSubTree());
		Assert.False(json.HasXPath("/json/missing"));
		Assert.Equal(207, Assert.Throws<NativeException>(() => json.SetXPath("/json/missing")).GetCode());
	}

	[Fact]
	public void MalformedDocumentFails() {
		var json = new HttpClient(null, new object());
		Assert.Equal(204, Assert.Throws<NativeException>(() => json.Parse("{\"kty\" \"RSA\"}")).GetCode());
		json.SetRelaxed(false);
		Assert.Throws<NativeException>(() => json.Parse("[1,2,]"));
	}

	[Fact]
	public void JwkImportTakesX448Curve() {
		KeyStore key = new KeyStore();
		KeyCodec.ImportJwk(key, "{\"kty\":\"OKP\",\"crv\":\"X448\",\"x\":\"AQID\"}");
		Assert.True(key.EdDsaKey.IsX448());
	}
}
