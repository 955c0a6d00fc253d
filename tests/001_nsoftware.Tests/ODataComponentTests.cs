using CertificateTools;
using nsoftware.IPWorks;
using Xunit;

// OData: its engine ODataServiceClient with the component as listener, against a V4 JSON service on 127.0.0.1.
public class ODataComponentTests {
	[Fact]
	public void QueryEntriesFiresEntryPerItem() {
		using (var peer = new WebTestPeer((path, req) => WebTestPeer.Response("200 OK", "application/json",
				"{\"@odata.context\":\"http://x/$metadata#People\",\"value\":[{\"@odata.etag\":\"W/1\",\"Name\":\"Ann\"},{\"Name\":\"Bob\"}]}"))) {
			ODataServiceClient engine = WebWiring.Wire(out OData odata, (c, sync) => new ODataServiceClient(c, sync));
			int entries = 0;
			odata.OnEntry += (s, e) => entries++;
			engine.SetServiceRootUri(peer.Url + "/svc");
			engine.SetResourcePath("People");
			engine.QueryEntries();
			Assert.StartsWith("GET /svc/People", peer.LastRequest);
			Assert.Equal(2, entries);
			Assert.Equal(2, engine.GetEntryCount());
		}
	}

	[Fact]
	public void QueryWithoutServiceRootFails() {
		ODataServiceClient engine = WebWiring.Wire(out OData odata, (c, sync) => new ODataServiceClient(c, sync));
		Assert.Equal(901, Assert.Throws<NativeException>(() => engine.QueryEntries()).GetCode());
	}

	[Fact]
	public void CreateEntryPostsNewEntryAsJson() {
		using (var peer = new WebTestPeer((path, req) => WebTestPeer.Response("201 Created", "application/json", "{\"Name\":\"Ann\"}"))) {
			ODataServiceClient engine = WebWiring.Wire(out OData odata, (c, sync) => new ODataServiceClient(c, sync));
			engine.SetConfiguredVersion(2);
			engine.SetServiceRootUri(peer.Url + "/svc");
			engine.SetResourcePath("People");
			engine.CreateEntry();
			Assert.StartsWith("POST /svc/People", peer.LastRequest);
			Assert.Contains("Content-Type: application/json", peer.LastRequest);
			Assert.EndsWith("\r\n\r\n{}", peer.LastRequest);
		}
	}
}
