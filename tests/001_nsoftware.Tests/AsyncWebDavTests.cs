using System.Threading.Tasks;
using nsoftware.async.IPWorks;
using TlsHandshake;
using Xunit;

// The asynchronous WebDAV component's engine (AsyncWebDavEngine) against a peer on 127.0.0.1: a listing, a 404.
public class AsyncWebDavTests {
	const string MultiStatus = "<?xml version=\"1.0\"?><D:multistatus xmlns:D=\"DAV:\"><D:response><D:href>/dir/a.txt</D:href>"
		+ "<D:propstat><D:prop><D:displayname>a.txt</D:displayname><D:getcontentlength>12</D:getcontentlength>"
		+ "</D:prop><D:status>HTTP/1.1 200 OK</D:status></D:propstat></D:response></D:multistatus>";

	[Fact]
	public async Task ListDirectoryFiresDirListAndReportsNotFound() {
		using (var peer = new WebTestPeer((path, req) => req.StartsWith("PROPFIND")
				? WebTestPeer.Response("207 Multi-Status", "text/xml", MultiStatus)
				: WebTestPeer.Response("404 Not Found", "text/plain", "no"))) {
			AsyncWebDavEngine engine = AsyncWebWiring.Wire(out WebDAV dav, (c, sync) => new AsyncWebDavEngine(c, sync));
			string listed = "";
			dav.OnDirList += (s, e) => { listed += e.ResourceURI + "|" + e.DisplayName + "|" + e.ContentLength + ";"; return Task.CompletedTask; };
			await engine.LoadResourcesAsync(peer.Url + "/dir/");
			Assert.Equal("/dir/a.txt|a.txt|12;", listed);
			Assert.Equal(151, (await Assert.ThrowsAsync<MailException>(() => engine.GetAsync(peer.Url + "/missing"))).GetErrorCode());
		}
	}
}
