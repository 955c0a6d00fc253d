using System.IO;
using System.Net.Security;
using System.Reflection;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using FtpClient;
using nsoftware.GardeLia;
using Xunit;

// The engine the Sslclient component builds in its constructor (its methods stop at the refusing licence
// check), with the component's events, against a TLS echo peer on 127.0.0.1.
public class SslclientTests {
	static readonly X509Certificate2 certificate = Peer.SelfSigned();
	static SslEngine EngineOf(Sslclient c) => (SslEngine) typeof(Sslclient).GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c);

	// Takes TLS with the self-signed certificate and answers the first line in capitals.
	static Peer TlsEcho() => new Peer((p, r, s) => {
		using (SslStream ssl = new SslStream(s)) {
			ssl.AuthenticateAsServer(certificate, false, SslProtocols.Tls12, false);
			StreamReader lines = new StreamReader(ssl, Encoding.ASCII);
			Peer.Send(ssl, lines.ReadLine().ToUpperInvariant() + "\r\n");
			lines.ReadLine();
		}
	});

	[Fact]
	public void A_line_sent_over_tls_comes_back_as_one_DataIn() {
		Sslclient client = new Sslclient();
		SslEngine engine = EngineOf(client);
		string subject = null, line = null;
		bool eol = false;
		ManualResetEventSlim got = new ManualResetEventSlim();
		client.OnSSLServerAuthentication += (s, e) => { subject = e.CertSubject; e.Accept = true; };
		client.OnDataIn += (s, e) => { line = e.Text; eol = e.EOL; got.Set(); };
		using (Peer peer = TlsEcho()) {
			engine.Gb(new byte[] { 13, 10 });
			engine.ConnectTo("127.0.0.1", peer.Port);
			engine.DoSendLine("hello");
			Assert.True(got.Wait(5000));
			engine.DoDisconnect();
		}
		Assert.Equal("CN=localhost", subject);
		Assert.Equal("HELLO", line);
		Assert.True(eol);
	}

	[Fact]
	public void An_untrusted_server_certificate_fails_the_connection() {
		Sslclient client = new Sslclient();
		int connected = -1;
		client.OnConnected += (s, e) => connected = e.StatusCode;
		using (Peer peer = TlsEcho()) {
			EngineException2 ex = Assert.Throws<EngineException2>(() => EngineOf(client).ConnectTo("127.0.0.1", peer.Port));
			Assert.Equal(270, ex.getCode());
		}
		Assert.Equal(270, connected);
		Assert.False(EngineOf(client).nm());
	}
}
