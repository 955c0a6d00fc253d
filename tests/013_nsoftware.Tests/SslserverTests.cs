using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using FtpClient;
using nsoftware.GardeLia;
using Xunit;

// The engine the Sslserver component builds in its constructor (its methods stop at the refusing licence
// check), with the component's events, against a TLS client on 127.0.0.1.
public class SslserverTests {
	static ServerEngine EngineOf(Sslserver s) => (ServerEngine) typeof(Sslserver).GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(s);

	[Fact]
	public void A_tls_client_gets_its_line_answered() {
		Sslserver server = new Sslserver();
		ServerEngine engine = EngineOf(server);
		string connected = null;
		server.OnConnected += (s, e) => connected = e.ConnectionId;
		server.OnDataIn += (s, e) => engine.SendText(e.ConnectionId, e.Text.ToUpperInvariant() + "\r\n");
		engine.SetSSLCert(new CertificateHandle(Peer.SelfSigned()));
		engine.SetDefaultEOL(new byte[] { 13, 10 });
		engine.SetLocalHost("127.0.0.1");
		engine.StartListening();
		try {
			using (TcpClient client = new TcpClient("127.0.0.1", engine.GetLocalPort()))
			using (SslStream ssl = new SslStream(client.GetStream(), false, (a, certificate, c, d) => true)) {
				client.ReceiveTimeout = 5000;
				ssl.AuthenticateAsClient("localhost");
				Peer.Send(ssl, "ping\r\n");
				Assert.Equal("PING", new StreamReader(ssl).ReadLine());
			}
		} finally {
			engine.Shutdown();
		}
		Assert.Equal("1", connected);
	}

	[Fact]
	public void Listening_without_a_certificate_is_refused() {
		ServerEngine engine = EngineOf(new Sslserver());
		engine.SetLocalHost("127.0.0.1");
		EngineException2 ex = Assert.ThrowsAny<EngineException2>(() => engine.StartListening());
		Assert.Equal(282, ex.getCode());
	}
}
