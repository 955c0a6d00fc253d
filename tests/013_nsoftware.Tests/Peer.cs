using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

// A one-connection peer on 127.0.0.1 for the engine tests: Serve runs the given dialogue on the
// first connection (bounded by a 10 s timeout) and keeps what it read.
sealed class Peer : IDisposable {
	readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
	readonly Thread thread;
	public readonly StringBuilder Seen = new StringBuilder();
	public int Port => ((IPEndPoint) listener.LocalEndpoint).Port;

	public Peer(Action<Peer, StreamReader, Stream> dialogue) {
		listener.Start();
		thread = new Thread(() => {
			try {
				using (TcpClient c = listener.AcceptTcpClient()) {
					c.ReceiveTimeout = c.SendTimeout = 10000;
					Stream s = c.GetStream();
					dialogue(this, new StreamReader(s, Encoding.GetEncoding(28591)), s);
				}
			} catch (Exception) { }
		}) { IsBackground = true };
		thread.Start();
	}

	public string ReadLine(StreamReader r) { string l = r.ReadLine(); Seen.Append(l).Append('\n'); return l; }
	public static void Send(Stream s, string text) { Write(s, Encoding.GetEncoding(28591).GetBytes(text)); }
	public static void Write(Stream s, byte[] b) { s.Write(b, 0, b.Length); }

	/// <summary>Reads an HTTP request (headers and a Content-Length body) into Seen.</summary>
	public void ReadRequest(StreamReader r) {
		int length = 0;
		for (string l = ReadLine(r); l.Length > 0; l = ReadLine(r))
			if (l.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(l.Substring(15).Trim());
		char[] body = new char[length];
		for (int done = 0; done < length; ) done += r.Read(body, done, length - done);
		Seen.Append(body);
	}

	/// <summary>A port on 127.0.0.1 that nothing listens on.</summary>
	public static int ClosedPort() {
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint) l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	/// <summary>A self-signed "CN=localhost" certificate with its private key (made with BouncyCastle).</summary>
	public static X509Certificate2 SelfSigned() {
		var g = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
		g.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new Org.BouncyCastle.Security.SecureRandom(), 2048));
		var kp = g.GenerateKeyPair();
		var cg = new Org.BouncyCastle.X509.X509V3CertificateGenerator();
		var name = new Org.BouncyCastle.Asn1.X509.X509Name("CN=localhost");
		cg.SetSerialNumber(Org.BouncyCastle.Math.BigInteger.One); cg.SetIssuerDN(name); cg.SetSubjectDN(name);
		cg.SetNotBefore(DateTime.UtcNow.AddDays(-1)); cg.SetNotAfter(DateTime.UtcNow.AddDays(1)); cg.SetPublicKey(kp.Public);
		var store = new Org.BouncyCastle.Pkcs.Pkcs12StoreBuilder().Build();
		store.SetKeyEntry("k", new Org.BouncyCastle.Pkcs.AsymmetricKeyEntry(kp.Private), new[] { new Org.BouncyCastle.Pkcs.X509CertificateEntry(cg.Generate(new Org.BouncyCastle.Crypto.Operators.Asn1SignatureFactory("SHA256WITHRSA", kp.Private))) });
		var ms = new MemoryStream(); store.Save(ms, "x".ToCharArray(), new Org.BouncyCastle.Security.SecureRandom());
		return new X509Certificate2(ms.ToArray(), "x");
	}

	public void Dispose() { thread.Join(10000); listener.Stop(); }
}
