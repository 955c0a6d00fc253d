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
}
