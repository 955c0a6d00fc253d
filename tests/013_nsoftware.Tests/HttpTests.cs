using System.ComponentModel;
using System.Reflection;
using System.Text;
using FtpClient;
using nsoftware.GardeLia;
using Xunit;

public class HttpTests {
	// The engine the Http component builds in its constructor (tests begin behind the licence check).
	static HttpEngine EngineOf(Http http) => (HttpEngine) typeof(Http).GetField("m_iImpl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(http);

	[Fact]
	public void Get_is_refused_at_the_licence_check() {
		Assert.Throws<LicenseException>(() => new Http().Get("http://127.0.0.1:1/"));
	}

	[Fact]
	public void Get_and_post_through_the_engine() {
		Http http = new Http();
		int status = 0;
		http.OnStatus += (s, e) => status = e.StatusCode;
		HttpEngine engine = EngineOf(http);
		using (Peer peer = new Peer((p, r, s) => {
			p.ReadRequest(r);
			Peer.Send(s, "HTTP/1.1 200 OK\r\nContent-Length: 5\r\nSet-Cookie: id=7; Path=/\r\n\r\nhello");
			p.ReadRequest(r);
			Peer.Send(s, "HTTP/1.1 200 OK\r\nTransfer-Encoding: chunked\r\n\r\n3\r\ngot\r\n0\r\n\r\n");
		})) {
			engine.get("http://127.0.0.1:" + peer.Port + "/a");
			Assert.Equal("hello", Encoding.ASCII.GetString(engine.getTransferredDataB()));
			Assert.Equal(200, status);
			engine.setPostDataB(Encoding.ASCII.GetBytes("x=1"));
			engine.post("http://127.0.0.1:" + peer.Port + "/b");
			Assert.Equal("got", Encoding.ASCII.GetString(engine.getTransferredDataB()));
			engine.disconnect();
			peer.Dispose();
			Assert.Contains("GET /a HTTP/1.1", peer.Seen.ToString());
			Assert.Contains("POST /b HTTP/1.1", peer.Seen.ToString());
			Assert.Contains("Cookie: id=7", peer.Seen.ToString());
			Assert.EndsWith("x=1", peer.Seen.ToString());
		}
	}

	[Fact]
	public void Server_error_status_becomes_the_error_code() {
		HttpEngine engine = EngineOf(new Http());
		using (Peer peer = new Peer((p, r, s) => { p.ReadRequest(r); Peer.Send(s, "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\n\r\n"); })) {
			EngineException2 ex = Assert.Throws<EngineException2>(() => engine.get("http://127.0.0.1:" + peer.Port + "/missing"));
			Assert.Equal(404, ex.getCode());
		}
	}

	[Fact]
	public void Refused_connection_fails_with_the_socket_error() {
		HttpEngine engine = EngineOf(new Http());
		EngineException2 ex = Assert.Throws<EngineException2>(() => engine.get("http://127.0.0.1:" + Peer.ClosedPort() + "/"));
		Assert.Equal(10061, ex.getCode());
	}
}
