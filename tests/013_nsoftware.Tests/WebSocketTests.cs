using System.Reflection;
using System.Text;
using System.Threading;
using FtpClient;
using nsoftware.GardeLia;
using Xunit;

public class WebSocketTests {
	// The engines the Wsserver and Wsclient components build in their constructors.
	static T EngineOf<T>(object component) => (T) component.GetType().GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(component);

	[Fact]
	public void Server_echoes_what_the_client_sends() {
		Assert.Equal("hello over websocket", Echo(false));
	}

	// wss: the server in its TLS mode with a certificate, the client accepting the self-signed one.
	[Fact]
	public void Server_echoes_over_wss() {
		Assert.Equal("hello over websocket", Echo(true));
	}

	static string Echo(bool secure) {
		Wsserver server = new Wsserver();
		WebSocketServer listener = EngineOf<WebSocketServer>(server);
		server.OnDataIn += (s, e) => listener.DoSendText(e.ConnectionId, e.Text);
		// EU("GardeLia") puts the engine in implicit TLS (SSL start mode 1, certificate needed);
		// plain ws, as the engine's own constructor sets it, unless secure.
		if (secure) listener.SetSSLCert(new CertificateHandle(Peer.SelfSigned()));
		else listener.SetBlockingMode(false);
		listener.SetLocalHost("127.0.0.1");
		listener.SetActive(true);
		try {
			Wsclient client = new Wsclient();
			WebSocketConnection ws = EngineOf<WebSocketConnection>(client);
			string echoed = null;
			ManualResetEventSlim got = new ManualResetEventSlim();
			client.OnSSLServerAuthentication += (s, e) => e.Accept = true;
			client.OnDataIn += (s, e) => { echoed = e.Text; got.Set(); };
			ws.ConnectTo((secure ? "wss" : "ws") + "://127.0.0.1:" + listener.GetLocalPort() + "/echo");
			ws.SendText("hello over websocket");
			Assert.True(got.Wait(5000));
			ws.Disconnect();
			return echoed;
		} finally {
			listener.SetActive(false);
		}
	}

	// A client frame, the ping included, goes out masked (RFC 6455 5.1); the peer answers the pong.
	[Fact]
	public void A_client_ping_is_masked_and_completes_on_the_pong() {
		byte[] head = new byte[2];
		using (Peer peer = new Peer((p, r, s) => {
			string key = null;
			for (string l = p.ReadLine(r); l.Length > 0; l = p.ReadLine(r))
				if (l.StartsWith("Sec-WebSocket-Key:")) key = l.Substring(18).Trim();
			string accept = System.Convert.ToBase64String(System.Security.Cryptography.SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
			Peer.Send(s, "HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
			for (int n = 0; n < 2; ) n += s.Read(head, n, 2 - n);
			byte[] rest = new byte[(head[1] & 0x80) != 0 ? 8 : 4];
			for (int n = 0; n < rest.Length; ) n += s.Read(rest, n, rest.Length - n);
			byte[] payload = new byte[4];
			for (int i = 0; i < 4; i++) payload[i] = (byte) (rest.Length == 8 ? rest[4 + i] ^ rest[i] : rest[i]);
			Peer.Write(s, new byte[] { 0x8A, 4, payload[0], payload[1], payload[2], payload[3] });
			s.Read(new byte[1], 0, 1);
		})) {
			WebSocketConnection ws = EngineOf<WebSocketConnection>(new Wsclient());
			ws.ConnectTo("ws://127.0.0.1:" + peer.Port + "/");
			ws.Ping();
			ws.Disconnect();
		}
		Assert.Equal(0x89, head[0]);
		Assert.Equal(0x84, head[1]);
	}

	[Fact]
	public void Connecting_to_a_refused_port_fails_with_the_socket_error() {
		WebSocketConnection ws = EngineOf<WebSocketConnection>(new Wsclient());
		EngineException2 ex = Assert.Throws<EngineException2>(() => ws.ConnectTo("ws://127.0.0.1:" + Peer.ClosedPort() + "/"));
		Assert.Equal(10061, ex.getCode());
	}
}
