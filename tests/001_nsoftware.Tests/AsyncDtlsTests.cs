using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using TlsHandshake;
using Xunit;

// The asynchronous DTLSClient and DTLSServer components' engines (created in their constructors, behind the licence
// check) talking to each other on 127.0.0.1; a client against a silent peer; a server fed garbage.
public class AsyncDtlsTests {
	class Client : EventSink {
		public string Received = "";
		public Task FireConnected(string address, int port, int statusCode, string description, CancellationToken t) { return Task.CompletedTask; }
		public Task FireDataIn(byte[] datagram, string sourceAddress, int sourcePort, CancellationToken t) { lock (this) Received += Encoding.ASCII.GetString(datagram); return Task.CompletedTask; }
		public Task FireDisconnected(string address, int port, int statusCode, string description, CancellationToken t) { return Task.CompletedTask; }
		public Task FireError(int errorCode, string description, CancellationToken t) { return Task.CompletedTask; }
		public Task FireSSLServerAuthentication(string sourceAddress, int sourcePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, CancellationToken t) { accept[0] = true; return Task.CompletedTask; }
		public Task FireLog(int logLevel, string message, string logType, CancellationToken t) { return Task.CompletedTask; }
		public Task FireSSLStatus(string message, CancellationToken t) { return Task.CompletedTask; }
	}
	class Server : EventHub2 {
		public string Received = "", Log = "";
		public Task FireConnected(string connectionId, string sourceAddr, int sourcePort, int statusCode, string description, CancellationToken t) { return Task.CompletedTask; }
		public Task FireConnectionRequest(string address, int port, bool[] accept, CancellationToken t) { return Task.CompletedTask; }
		public Task FireDataIn(string connectionId, byte[] datagram, CancellationToken t) { lock (this) Received += Encoding.ASCII.GetString(datagram); return Task.CompletedTask; }
		public Task FireDisconnected(string connectionId, int statusCode, string description, CancellationToken t) { return Task.CompletedTask; }
		public Task FireError(string connectionId, int errorCode, string description, CancellationToken t) { return Task.CompletedTask; }
		public Task FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, CancellationToken t) { accept[0] = true; return Task.CompletedTask; }
		public Task FireLog(string connectionId, int logLevel, string message, string logType, CancellationToken t) { lock (this) Log += message + "\n"; return Task.CompletedTask; }
		public Task FireSSLStatus(string connectionId, string message, CancellationToken t) { return Task.CompletedTask; }
	}

	// A self-signed certificate and its PKCS#8 key as PEM text.
	static byte[] SelfSignedPem() {
		RsaKeyPairGenerator g = new RsaKeyPairGenerator(); g.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
		AsymmetricCipherKeyPair kp = g.GenerateKeyPair();
		X509V3CertificateGenerator cg = new X509V3CertificateGenerator();
		X509Name name = new X509Name("CN=localhost");
		cg.SetSerialNumber(BigInteger.One); cg.SetIssuerDN(name); cg.SetSubjectDN(name); cg.SetPublicKey(kp.Public);
		cg.SetNotBefore(DateTime.UtcNow.AddDays(-1)); cg.SetNotAfter(DateTime.UtcNow.AddDays(1));
		StringWriter sw = new StringWriter(); PemWriter pw = new PemWriter(sw);
		pw.WriteObject(cg.Generate(new Asn1SignatureFactory("SHA256WITHRSA", kp.Private))); pw.WriteObject(new Pkcs8Generator(kp.Private)); pw.Writer.Flush();
		return Encoding.ASCII.GetBytes(sw.ToString());
	}

	static async Task<AsyncDtlsServerEngine> StartServer(Server sev) {
		AsyncDtlsServerEngine server = new AsyncDtlsServerEngine(sev, new object());
		server.SetLocalHost("127.0.0.1");
		server.SetServerCertificate(new CertificateTools.Certificate2(99, SelfSignedPem(), "", "*"));
		await server.OpenAsync();
		return server;
	}

	[Fact]
	public async Task ClientAndServerExchangeDatagrams() {
		Server sev = new Server();
		AsyncDtlsServerEngine server = await StartServer(sev);
		Client cev = new Client();
		AsyncDtlsClientEngine client = new AsyncDtlsClientEngine(cev, new object());
		try {
			client.SetRemoteHost("127.0.0.1"); client.SetRemotePort(server.GetLocalPort()); client.SetTimeout8(10);
			await client.ReconnectAsync();
			Assert.True(client.IsReady());
			await client.SendTextAsync("ping");
			for (int i = 0; i < 100 && !sev.Received.Contains("ping"); i++) Thread.Sleep(50);
			await server.AuthenticateAsync("127.0.0.1:" + client.GetLocalPort(), "pong");
			for (int i = 0; i < 100 && !cev.Received.Contains("pong"); i++) Thread.Sleep(50);
			Assert.Equal("ping pong", sev.Received + " " + cev.Received);
		} finally { await client.CloseAsync(); await server.CloseAsync(); }
	}

	[Fact]
	public async Task ClientHandshakeTimesOutOnSilentPeer() {
		using (UdpClient silent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) {
			AsyncDtlsClientEngine client = new AsyncDtlsClientEngine(new Client(), new object());
			client.SetRemoteHost("127.0.0.1"); client.SetRemotePort(((IPEndPoint)silent.Client.LocalEndPoint).Port); client.SetTimeout8(2);
			Assert.Contains("Timeout", (await Assert.ThrowsAsync<MailException>(() => client.ReconnectAsync())).Message);
		}
	}

	[Fact]
	public async Task ServerReportsGarbageFromUnknownPeer() {
		Server sev = new Server();
		AsyncDtlsServerEngine server = await StartServer(sev);
		try {
			using (UdpClient peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) {
				peer.Send(Encoding.ASCII.GetBytes("not a DTLS record"), 17, new IPEndPoint(IPAddress.Loopback, server.GetLocalPort()));
				for (int i = 0; i < 100 && sev.Log.Length == 0; i++) Thread.Sleep(50);
			}
			Assert.Contains("Invalid DTLS Datagram", sev.Log);
		} finally { await server.CloseAsync(); }
	}
}
