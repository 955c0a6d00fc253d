using CertificateTools;
using nsoftware.IPWorks;
using Xunit;

// HTTP: its engine HttpClient2 with the component as listener, against a peer on 127.0.0.1.
public class HttpComponentTests {
	[Fact]
	public void GetFollowsRedirectAndFiresStatus() {
		using (var peer = new WebTestPeer((path, req) => path == "/old"
				? "HTTP/1.1 302 Found\r\nLocation: /new\r\nContent-Length: 0\r\n\r\n"
				: "HTTP/1.1 200 OK\r\nTransfer-Encoding: chunked\r\n\r\n2\r\npl\r\n3\r\nain\r\n0\r\n\r\n")) {
			HttpClient2 engine = WebWiring.Wire(out HTTP http, (c, sync) => new HttpClient2(c, sync));
			int status = 0;
			http.OnStatus += (s, e) => status = e.StatusCode;
			engine.SetFollowRedirects(1);
			engine.Get(peer.Url + "/old");
			Assert.Equal(200, status);
			Assert.Equal("plain", WebWiring.Raw.GetString(engine.GetResponseBody()));
		}
	}

	[Fact]
	public void ServerErrorAndRefusedConnectionFail() {
		using (var peer = new WebTestPeer((path, req) => WebTestPeer.Response("500 Oops", "text/plain", "no"))) {
			HttpClient2 engine = WebWiring.Wire(out HTTP http, (c, sync) => new HttpClient2(c, sync));
			Assert.Equal(151, Assert.Throws<NativeException>(() => engine.Get(peer.Url + "/")).GetCode());
			Assert.Throws<NativeException>(() => engine.Get("http://127.0.0.1:" + WebWiring.ClosedPort() + "/"));
		}
	}
}
