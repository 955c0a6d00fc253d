using System;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CertificateTools;
using nsoftware.IPWorks;
using Xunit;

// WSServer: its engine (WebSocketClient2) with the component as listener; a WebSocket client and a raw socket on 127.0.0.1.
public class WsServerTests {
	[Fact]
	public async Task WsServerEchoesMessagesAndRefusesBadHandshake() {
		WebSocketClient2 e = WebWiring.Wire(out WSServer server, (c, s) => new WebSocketClient2(c, s));
		string uri = null, closed = null;
		server.OnWebSocketOpenRequest += (o, a) => uri = a.RequestURI;
		server.OnDataIn += (o, a) => e.SetConnectionOption(a.ConnectionId, "echo:" + a.Text + (a.EOM ? "" : "..."));
		server.OnDisconnected += (o, a) => closed = a.StatusCode + " " + a.Description;
		byte[] buffer = new byte[100];
		e.SetLocalHost("127.0.0.1"); e.SetLocalPort(0); e.StartListening();
		try {
			using (ClientWebSocket ws = new ClientWebSocket())
			using (CancellationTokenSource cts = new CancellationTokenSource(10000)) {
				await ws.ConnectAsync(new Uri("ws://127.0.0.1:" + e.GetLocalPort() + "/chat"), cts.Token);
				string echoed = "";
				foreach (string part in new[] { "hi.", "a", "b." }) { // a fragment is delivered as it comes (BufferMessage false)
					await ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(part.TrimEnd('.'))), WebSocketMessageType.Text, part.EndsWith("."), cts.Token);
					WebSocketReceiveResult r = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), cts.Token);
					echoed += Encoding.UTF8.GetString(buffer, 0, r.Count) + "|";
				}
				Assert.Equal("echo:hi|echo:a...|echo:b|", echoed);
				await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "bye", cts.Token);
			}
			for (int i = 0; i < 100 && closed == null; i++) Thread.Sleep(50);
			Assert.Equal("/chat", uri);
			Assert.Equal("1000 bye", closed);
			using (TcpClient raw = new TcpClient("127.0.0.1", e.GetLocalPort())) {
				byte[] request = Encoding.ASCII.GetBytes("GET /chat HTTP/1.1\r\nHost: 127.0.0.1\r\n\r\n"); // no upgrade, no key
				raw.GetStream().Write(request, 0, request.Length);
				raw.ReceiveTimeout = 5000;
				int n = raw.GetStream().Read(buffer, 0, 100);
				Assert.StartsWith("HTTP/1.1 400", Encoding.ASCII.GetString(buffer, 0, n));
			}
		} finally { e.Shutdown(); }
	}
}
