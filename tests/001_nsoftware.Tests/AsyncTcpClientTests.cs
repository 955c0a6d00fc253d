using System;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TlsHandshake;
using Xunit;

// The asynchronous TCPClient's engine (SocketChannel, which the component creates in its constructor behind the
// licence check), set up as that constructor sets it, against a line peer on 127.0.0.1.
public class AsyncTcpClientTests {
	class Sink : ILineEvents {
		public readonly StringBuilder Data = new StringBuilder();
		public int ConnectedStatus = -1;
		public bool Accept = true;
		public Task FireConnected(int statusCode, string description, CancellationToken t) { ConnectedStatus = statusCode; return Task.CompletedTask; }
		public Task FireConnectionStatus(string e, int statusCode, string description, CancellationToken t) { return Task.CompletedTask; }
		public Task FireDataIn(byte[] text, bool eol, CancellationToken t) { lock (Data) Data.Append(Encoding.ASCII.GetString(text)); return Task.CompletedTask; }
		public Task FireDisconnected(int statusCode, string description, CancellationToken t) { return Task.CompletedTask; }
		public Task FireError(int errorCode, string description, CancellationToken t) { return Task.CompletedTask; }
		public Task FireReadyToSend(CancellationToken t) { return Task.CompletedTask; }
		public Task FireSSLStatus(string message, CancellationToken t) { return Task.CompletedTask; }
		public Task FireSSLServerAuthentication(byte[] c, string s, string i, string st, bool[] a, CancellationToken t) { a[0] = Accept; return Task.CompletedTask; }
	}

	static SocketChannel Channel(Sink sink) {
		SocketChannel c = new SocketChannel(sink, null);
		c.SetOutboundData(new byte[] { 13, 10 }); // EOL: DataIn per line
		c.SetBlocking(true);
		c.SetTimeout8(10);
		return c;
	}

	[Fact]
	public async Task ExchangesLinesWithPeer() {
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		Task peer = Task.Run(() => {
			using (TcpClient p = listener.AcceptTcpClient()) {
				p.ReceiveTimeout = 5000;
				NetworkStream s = p.GetStream();
				byte[] hello = Encoding.ASCII.GetBytes("READY\r\n");
				s.Write(hello, 0, hello.Length);
				string line = new System.IO.StreamReader(s).ReadLine();
				byte[] answer = Encoding.ASCII.GetBytes(line.ToUpperInvariant() + "\r\n");
				s.Write(answer, 0, answer.Length);
				Thread.Sleep(300);
			}
		});
		Sink sink = new Sink();
		SocketChannel c = Channel(sink);
		try {
			await c.SetValueAsync("127.0.0.1", port); // TCPClient.ConnectTo
			Assert.True(c.IsConnected3());
			Assert.Equal(0, sink.ConnectedStatus);
			await c.SendLineAsync("hello");
			for (int i = 0; i < 100 && sink.Data.Length < 10; i++) await c.StopAsync(); // TCPClient.DoEvents
			Assert.Equal("READYHELLO", sink.Data.ToString());
			await c.CloseAsync4(); // TCPClient.Disconnect
			Assert.False(c.IsConnected3());
		} finally { listener.Stop(); }
		await peer;
	}

	[Fact]
	public async Task RefusedConnectionIsReported() {
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop(); // nothing listens on the port now
		Sink sink = new Sink();
		SocketChannel c = Channel(sink);
		MailException e = await Assert.ThrowsAsync<MailException>(() => c.SetValueAsync("127.0.0.1", port));
		Assert.False(c.IsConnected3());
		for (int i = 0; i < 40 && sink.ConnectedStatus < 0; i++) await Task.Delay(50);
		Assert.Equal(e.GetErrorCode(), sink.ConnectedStatus);
	}

	static X509Certificate2 SelfSigned() {
		var g = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
		g.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new Org.BouncyCastle.Security.SecureRandom(), 2048));
		var kp = g.GenerateKeyPair();
		var cg = new Org.BouncyCastle.X509.X509V3CertificateGenerator();
		var name = new Org.BouncyCastle.Asn1.X509.X509Name("CN=localhost");
		cg.SetSerialNumber(Org.BouncyCastle.Math.BigInteger.One); cg.SetIssuerDN(name); cg.SetSubjectDN(name);
		cg.SetNotBefore(DateTime.UtcNow.AddDays(-1)); cg.SetNotAfter(DateTime.UtcNow.AddDays(1)); cg.SetPublicKey(kp.Public);
		var store = new Org.BouncyCastle.Pkcs.Pkcs12StoreBuilder().Build();
		store.SetKeyEntry("k", new Org.BouncyCastle.Pkcs.AsymmetricKeyEntry(kp.Private), new[] { new Org.BouncyCastle.Pkcs.X509CertificateEntry(cg.Generate(new Org.BouncyCastle.Crypto.Operators.Asn1SignatureFactory("SHA256WITHRSA", kp.Private))) });
		var ms = new System.IO.MemoryStream(); store.Save(ms, "x".ToCharArray(), new Org.BouncyCastle.Security.SecureRandom());
		return new X509Certificate2(ms.ToArray(), "x");
	}

	// TCPClient.StartSSL (TLS over the platform SslStream): a refused server certificate fails it and closes the
	// connection; an accepted one secures the line exchange.
	[Fact]
	public async Task StartSslRefusesRejectedCertificateAndSecuresLines() {
		X509Certificate2 cert = SelfSigned();
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		Task peer = Task.Run(() => {
			for (int i = 0; i < 2; i++)
				using (TcpClient p = listener.AcceptTcpClient())
				using (SslStream s = new SslStream(p.GetStream())) {
					p.ReceiveTimeout = 5000;
					try { s.AuthenticateAsServer(cert, false, System.Security.Authentication.SslProtocols.Tls12, false); } catch (Exception) { continue; }
					byte[] answer = Encoding.ASCII.GetBytes(new System.IO.StreamReader(s).ReadLine().ToUpperInvariant() + "\r\n");
					s.Write(answer, 0, answer.Length);
					Thread.Sleep(300);
				}
		});
		try {
			SocketChannel refused = Channel(new Sink { Accept = false });
			await refused.SetValueAsync("127.0.0.1", port);
			MailException e = await Assert.ThrowsAsync<MailException>(() => refused.ResetAsync()); // TCPClient.StartSSL
			Assert.Equal(273, e.GetErrorCode());
			Assert.False(refused.IsConnected3());
			Sink sink = new Sink();
			SocketChannel c = Channel(sink);
			await c.SetValueAsync("127.0.0.1", port);
			await c.ResetAsync();
			await c.SendLineAsync("hello");
			for (int i = 0; i < 100 && sink.Data.Length < 5; i++) await c.StopAsync();
			Assert.Equal("HELLO", sink.Data.ToString());
			await c.CloseAsync4();
		} finally { listener.Stop(); }
		await peer;
	}
}
