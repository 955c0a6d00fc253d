using System.Collections.Generic;
using System.Reflection;
using FtpClient;
using nsoftware.GardeLia;
using Xunit;

public class WebdavTests {
	// The engine the Webdav component builds in its constructor (tests begin behind the licence check).
	static DavClient EngineOf(Webdav dav) => (DavClient) typeof(Webdav).GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dav);

	static Peer Replying(string status, string body) => new Peer((p, r, s) => {
		p.ReadRequest(r);
		Peer.Send(s, "HTTP/1.1 " + status + "\r\nContent-Type: text/xml\r\nContent-Length: " + body.Length + "\r\n\r\n" + body);
	});

	static string Entry(string href, string name, string length) =>
		"<D:response><D:href>" + href + "</D:href><D:propstat><D:prop><D:displayname>" + name + "</D:displayname><D:getcontentlength>" + length +
		"</D:getcontentlength></D:prop><D:status>HTTP/1.1 200 OK</D:status></D:propstat></D:response>";

	[Fact]
	public void A_propfind_listing_is_parsed_into_resources() {
		Webdav dav = new Webdav();
		List<string> listed = new List<string>();
		dav.OnDirList += (s, e) => listed.Add(e.DisplayName + " " + e.ContentLength + " " + e.ResourceURI);
		DavClient engine = EngineOf(dav);
		string body = "<?xml version=\"1.0\"?><D:multistatus xmlns:D=\"DAV:\">" + Entry("/dir/a.txt", "a.txt", "12") + Entry("/dir/b.txt", "b.txt", "34") + "</D:multistatus>";
		using (Peer peer = Replying("207 Multi-Status", body)) {
			engine.PropFindAll("http://127.0.0.1:" + peer.Port + "/dir/");
			Assert.Equal(new[] { "a.txt 12 /dir/a.txt", "b.txt 34 /dir/b.txt" }, listed);
			Assert.Equal(2, engine.GetDavResources().Count);
			peer.Dispose();
			Assert.Contains("PROPFIND /dir/ HTTP/1.1", peer.Seen.ToString());
		}
	}

	[Fact]
	public void A_multistatus_reply_to_delete_is_a_server_error() {
		DavClient engine = EngineOf(new Webdav());
		using (Peer peer = Replying("207 Multi-Status", "<D:multistatus xmlns:D=\"DAV:\"/>")) {
			EngineException2 e = Assert.Throws<EngineException2>(() => engine.DeleteResource("http://127.0.0.1:" + peer.Port + "/dir/locked.txt"));
			Assert.Equal(471, e.getCode());
			peer.Dispose();
			Assert.Contains("DELETE /dir/locked.txt HTTP/1.1", peer.Seen.ToString());
		}
	}
}
