using System.Collections.Generic;
using System.Reflection;
using FtpClient;
using nsoftware.GardeLia;
using Xunit;

public class RestTests {
	// The engine the Rest component builds in its constructor (tests begin behind the licence check).
	static SessionHandler EngineOf(Rest rest) => (SessionHandler) typeof(Rest).GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(rest);

	static Peer Replying(string status, string type, string body) => new Peer((p, r, s) => {
		p.ReadRequest(r);
		Peer.Send(s, "HTTP/1.1 " + status + "\r\nContent-Type: " + type + "\r\nContent-Length: " + body.Length + "\r\n\r\n" + body);
	});

	[Fact]
	public void An_xml_reply_is_parsed_and_walked_by_xpath() {
		Rest rest = new Rest();
		List<string> started = new List<string>();
		rest.OnStartElement += (s, e) => started.Add(e.Element);
		SessionHandler engine = EngineOf(rest);
		using (Peer peer = Replying("200 OK", "application/xml", "<items><item id=\"1\">first</item><item id=\"2\">second</item></items>")) {
			engine.StartRequest("http://127.0.0.1:" + peer.Port + "/items");
			engine.SetCharset("/items/item[2]");
			Assert.Equal("second", engine.GetMessage());
			Assert.Equal("2", engine.GetValue("id"));
			Assert.Equal(new[] { "items", "item", "item" }, started);
			peer.Dispose();
			Assert.Contains("GET /items HTTP/1.1", peer.Seen.ToString());
		}
	}

	[Fact]
	public void A_json_reply_is_walked_by_the_same_paths() {
		SessionHandler engine = EngineOf(new Rest());
		using (Peer peer = Replying("200 OK", "application/json", "{\"name\":\"a\",\"list\":[1,{\"x\":\"y\\u0021\"}]}")) {
			engine.StartRequest("http://127.0.0.1:" + peer.Port + "/j");
			Assert.True(engine.HasEntry("/json/list/[2]/x"));
			engine.SetCharset("/json/list/[2]/x");
			Assert.Equal("y!", engine.GetMessage());
			engine.SetCharset("..");
			Assert.Equal("{\"x\":\"y\\u0021\"}", engine.GetHeaderText());
		}
	}

	[Fact]
	public void An_error_status_is_raised_after_its_body_is_parsed() {
		SessionHandler engine = EngineOf(new Rest());
		using (Peer peer = Replying("404 Not Found", "text/xml", "<error>missing</error>")) {
			EngineException2 e = Assert.Throws<EngineException2>(() => engine.StartRequest("http://127.0.0.1:" + peer.Port + "/x"));
			Assert.Equal(404, e.getCode());
			engine.SetCharset("/error");
			Assert.Equal("missing", engine.GetMessage());
		}
	}
}
