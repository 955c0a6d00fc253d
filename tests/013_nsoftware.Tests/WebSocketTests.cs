using System.Reflection;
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
		server.OnDataIn += (s, e) => listener.ba(e.ConnectionId, e.Text);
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

	[Fact]
	public void Connecting_to_a_refused_port_fails_with_the_socket_error() {
		WebSocketConnection ws = EngineOf<WebSocketConnection>(new Wsclient());
		EngineException2 ex = Assert.Throws<EngineException2>(() => ws.ConnectTo("ws://127.0.0.1:" + Peer.ClosedPort() + "/"));
		Assert.Equal(10061, ex.getCode());
	}
}
