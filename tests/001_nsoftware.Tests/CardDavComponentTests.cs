using CertificateTools;
using nsoftware.IPWorks;
using Xunit;

// CardDAV: its engine CardDavClient with the component as listener, against a peer on 127.0.0.1.
public class CardDavComponentTests {
	const string Report = "<?xml version=\"1.0\"?><D:multistatus xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:carddav\"><D:response>"
		+ "<D:href>/book/ann.vcf</D:href><D:propstat><D:prop><D:getetag>\"e1\"</D:getetag><C:address-data>BEGIN:VCARD\r\nVERSION:3.0\r\n"
		+ "UID:u1\r\nFN:Ann Example\r\nEND:VCARD\r\n</C:address-data></D:prop><D:status>HTTP/1.1 200 OK</D:status></D:propstat></D:response></D:multistatus>";

	[Fact]
	public void QueryAddressbookFiresContactDetails() {
		using (var peer = new WebTestPeer((path, req) => path == "/book/"
				? WebTestPeer.Response("207 Multi-Status", "text/xml", Report)
				: WebTestPeer.Response("200 OK", "text/xml", "<a/>"))) {
			CardDavClient engine = WebWiring.Wire(out CardDAV cardDav, (c, sync) => new CardDavClient(c, sync));
			string seen = "";
			cardDav.OnContactDetails += (s, e) => seen += e.ResourceURI + "|" + e.ETag + ";";
			engine.QueryAddressbook(peer.Url + "/book/");
			Assert.StartsWith("REPORT /book/ ", peer.LastRequest);
			Assert.Equal(peer.Url + "/book/ann.vcf|\"e1\";", seen);
			Assert.Equal("Ann Example", engine.GetFullName());
			Assert.Throws<NativeException>(() => engine.QueryAddressbook(peer.Url + "/other/"));
		}
	}

	// RFC 4918 8.3: an href may be a full URL; discovery requests it as given.
	[Fact]
	public void DiscoverAddressbooksFollowsFullUrlHrefs() {
		string url = null;
		using (var peer = new WebTestPeer((path, req) => WebTestPeer.Response("207 Multi-Status", "text/xml",
				"<?xml version=\"1.0\"?><D:multistatus xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:carddav\"><D:response><D:href>" + path + "</D:href><D:propstat><D:prop>"
				+ (path == "/" ? "<D:current-user-principal><D:href>" + url + "/p/</D:href></D:current-user-principal>"
					: path == "/p/" ? "<C:addressbook-home-set><D:href>" + url + "/h/</D:href></C:addressbook-home-set>"
					: path == "/h/" ? "<D:resourcetype><D:collection/><C:addressbook/></D:resourcetype>" : "")
				+ "</D:prop><D:status>HTTP/1.1 200 OK</D:status></D:propstat></D:response></D:multistatus>"))) {
			url = peer.Url;
			CardDavClient engine = WebWiring.Wire(out CardDAV cardDav, (c, sync) => new CardDavClient(c, sync));
			engine.DiscoverAddressbooks(url + "/");
			Assert.Equal(url + "/h/", ((DavPropertyList)Assert.Single(engine.GetAddressbooks())).GetValue("href"));
		}
	}
}
