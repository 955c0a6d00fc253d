using System.Threading.Tasks;
using nsoftware.async.IPWorks;
using TlsHandshake;
using Xunit;

// The asynchronous WebForm component's engine (AsyncWebFormEngine) against a peer on 127.0.0.1: a multipart
// post, and a server error.
public class AsyncWebFormTests {
	[Fact]
	public async Task PostsMultipartFormAndReportsServerError() {
		using (var peer = new WebTestPeer((path, req) => path == "/form"
				? WebTestPeer.Response("200 OK", "text/plain", "ok")
				: WebTestPeer.Response("500 Internal Server Error", "text/plain", "no"))) {
			AsyncWebFormEngine form = AsyncWebWiring.Wire(out WebForm webForm, (c, sync) => new AsyncWebFormEngine(c, sync));
			int status = 0;
			webForm.OnStatus += (s, e) => { status = e.StatusCode; return Task.CompletedTask; };
			form.SetEncodingMode(1); await form.AddFormVarAsync("a", "1"); await form.AddFormVarAsync("b", "two words");
			await form.SetBoundaryAsync(peer.Url + "/form");
			Assert.Equal(200, status);
			Assert.Contains("Content-Disposition: form-data; name=\"b\"\r\n\r\ntwo words\r\n", peer.LastRequest);
			await Assert.ThrowsAsync<MailException>(() => form.SetBoundaryAsync(peer.Url + "/broken"));
			Assert.Equal(500, status);
		}
	}
}
