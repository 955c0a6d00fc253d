using CertificateTools;
using nsoftware.IPWorks;
using Xunit;

// WebDAV: its engine DavClient with the component as listener, against a peer on 127.0.0.1.
public class WebDavComponentTests {
	const string MultiStatus = "<?xml version=\"1.0\"?><D:multistatus xmlns:D=\"DAV:\"><D:response><D:href>/dir/a.txt</D:href>"
		+ "<D:propstat><D:prop><D:displayname>a.txt</D:displayname><D:getcontentlength>12</D:getcontentlength>"
		+ "<D:getcontenttype>text/plain</D:getcontenttype></D:prop><D:status>HTTP/1.1 200 OK</D:status></D:propstat></D:response></D:multistatus>";

	[Fact]
	public void ListDirectoryFiresDirList() {
		using (var peer = new WebTestPeer((path, req) => req.StartsWith("PROPFIND")
				? WebTestPeer.Response("207 Multi-Status", "text/xml", MultiStatus)
				: WebTestPeer.Response("404 Not Found", "text/plain", "no"))) {
			DavClient engine = WebWiring.Wire(out WebDAV dav, (c, sync) => new DavClient(c, sync));
			string listed = "";
			dav.OnDirList += (s, e) => listed += e.ResourceURI + "|" + e.DisplayName + "|" + e.ContentLength + ";";
			engine.PropFindSelected(peer.Url + "/dir/");
			Assert.Equal("/dir/a.txt|a.txt|12;", listed);
			Assert.StartsWith("PROPFIND /dir/ ", peer.LastRequest);
			Assert.Equal(151, Assert.Throws<NativeException>(() => engine.GetFile(peer.Url + "/missing")).GetCode());
		}
	}
}
