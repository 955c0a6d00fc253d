using System;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TlsHandshake;
using Xunit;

// The asynchronous WSServer component's engine (AsyncWebSocketServer, created in the component's constructor
// behind the licence check): a WebSocket client on 127.0.0.1 gets its message echoed and closes; a raw GET with
// no upgrade is answered 400.
public class AsyncWsServerTests {
	class Sink : ICoreServer {
		public AsyncWebSocketServer Engine; public string Uri, Closed;
		public Task FireWebSocketOpenRequest(string id, string uri, string host, string origin, string[] p, string ext, string h, int[] code, string[] rh, CancellationToken t) { Uri = uri; return Task.CompletedTask; }
		public Task FireDataIn(string id, int type, byte[] text, bool eom, bool eol, CancellationToken t) { return Engine.SendStringAsync(id, "echo:" + Encoding.UTF8.GetString(text)); }
		public Task FireDisconnected(string id, int code, string d, CancellationToken t) { Closed = code + " " + d; return Task.CompletedTask; }
		public Task FireConnected(string id, CancellationToken t) { return Task.CompletedTask; }
		public Task FirePing(string id, byte[] p, bool r, CancellationToken t) { return Task.CompletedTask; }
		public Task FireConnectionRequest(string a, int p, bool[] acc, CancellationToken t) { return Task.CompletedTask; }
		public Task FireError(string id, int e, string d, CancellationToken t) { return Task.CompletedTask; }
		public Task FireReadyToSend(string id, CancellationToken t) { return Task.CompletedTask; }
		public Task FireLog(string id, int l, string m, string k, CancellationToken t) { return Task.CompletedTask; }
		public Task FireSSLClientAuthentication(string id, byte[] c, string s, string i, string st, bool[] acc, CancellationToken t) { return Task.CompletedTask; }
		public Task FireSSLStatus(string id, string m, CancellationToken t) { return Task.CompletedTask; }
		public Task FireSSLConnectionRequest(string id, string cs, string sa, int[] st, string[] s, string[] p, string[] sub, CancellationToken t) { return Task.CompletedTask; }
	}

	[Fact]
	public async Task EchoesMessageAndRefusesPlainGet() {
		Sink sink = new Sink();
		AsyncWebSocketServer e = sink.Engine = new AsyncWebSocketServer(sink, new object());
		e.SetLocalHost("127.0.0.1"); e.SetLocalPort(0);
		await e.StartAsync();
		byte[] buffer = new byte[100];
		try {
			using (ClientWebSocket ws = new ClientWebSocket())
			using (CancellationTokenSource cts = new CancellationTokenSource(10000)) {
				await ws.ConnectAsync(new Uri("ws://127.0.0.1:" + e.GetLocalPort() + "/chat"), cts.Token);
				await ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes("hi")), WebSocketMessageType.Text, true, cts.Token);
				WebSocketReceiveResult r = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), cts.Token);
				Assert.Equal("echo:hi", Encoding.UTF8.GetString(buffer, 0, r.Count));
				await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "bye", cts.Token);
			}
			for (int i = 0; i < 100 && sink.Closed == null; i++) await Task.Delay(50);
			Assert.Equal("/chat", sink.Uri);
			Assert.Equal("1000 bye", sink.Closed);
			using (TcpClient raw = new TcpClient("127.0.0.1", e.GetLocalPort())) {
				byte[] request = Encoding.ASCII.GetBytes("GET /chat HTTP/1.1\r\nHost: 127.0.0.1\r\n\r\n");
				raw.GetStream().Write(request, 0, request.Length);
				raw.ReceiveTimeout = 5000;
				int n = raw.GetStream().Read(buffer, 0, 100);
				Assert.StartsWith("HTTP/1.1 400", Encoding.ASCII.GetString(buffer, 0, n));
			}
		} finally { await e.StopAsync(); }
	}
}
