using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TlsHandshake;
using Xunit;

// The asynchronous XMPP component's engine (AsyncXmppClient, created in the component's constructor behind the
// licence check) against a small XMPP stand-in server on 127.0.0.1: SASL PLAIN, bind, roster, a message; then a
// refused connection.
public class AsyncXmppTests {
	class Sink : ErrorEventSource {
		public string Status = "";
		public Task FireConnected(int s, string d, CancellationToken t) { Status += s; return Task.CompletedTask; }
		public Task FireSync(CancellationToken t) { Status += " sync"; return Task.CompletedTask; }
		public Task FireConnectionStatus(string e, int s, string d, CancellationToken t) { return Task.CompletedTask; }
		public Task FireDisconnected(int s, string d, CancellationToken t) { return Task.CompletedTask; }
		public Task FireReadyToSend(CancellationToken t) { return Task.CompletedTask; }
		public Task FireError(int e, string d, CancellationToken t) { return Task.CompletedTask; }
		public Task FirePITrail(int dir, string pi, CancellationToken t) { return Task.CompletedTask; }
		public Task FireMessageIn(string id, string f, string d, string r, int mt, string s, string th, string tx, string h, string o, CancellationToken t) { return Task.CompletedTask; }
		public Task FirePresence(string u, string d, string r, int a, string s, CancellationToken t) { return Task.CompletedTask; }
		public Task FireSubscriptionRequest(string f, string d, bool[] a, CancellationToken t) { return Task.CompletedTask; }
		public Task FireIQ(string iq, string id, string f, string ty, bool[] i, CancellationToken t) { return Task.CompletedTask; }
		public Task FireBuddyUpdate(int i, CancellationToken t) { return Task.CompletedTask; }
		public Task FireStartTransfer(int d, string id, string u, string dm, string r, string[] f, string dt, long s, bool[] a, CancellationToken t) { return Task.CompletedTask; }
		public Task FireTransfer(int d, string id, string f, long b, int p, byte[] tx, bool[] c, CancellationToken t) { return Task.CompletedTask; }
		public Task FireEndTransfer(int d, string id, string f, bool s, CancellationToken t) { return Task.CompletedTask; }
		public Task FireSSLStatus(string m, CancellationToken t) { return Task.CompletedTask; }
		public Task FireSSLServerAuthentication(byte[] c, string s, string i, string st, bool[] a, CancellationToken t) { return Task.CompletedTask; }
	}

	static string ReadTo(StreamReader r, string end) {
		StringBuilder sb = new StringBuilder(); int c;
		while (sb.ToString().IndexOf(end, StringComparison.Ordinal) < 0 && (c = r.Read()) >= 0) sb.Append((char)c);
		return sb.ToString();
	}

	[Fact]
	public async Task LogsInReadsRosterSendsMessageThenIsRefused() {
		const string Stream = "<stream:stream xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams' version='1.0'>";
		string sent = null;
		TcpListener l = new TcpListener(IPAddress.Loopback, 0); l.Start();
		new Thread(() => {
			try {
				using (TcpClient c = l.AcceptTcpClient()) {
					NetworkStream s = c.GetStream(); StreamReader r = new StreamReader(s, Encoding.UTF8);
					Action<string> w = t => { byte[] b = Encoding.UTF8.GetBytes(t); s.Write(b, 0, b.Length); };
					ReadTo(r, "version=\"1.0\">");
					w(Stream + "<stream:features><mechanisms xmlns='urn:ietf:params:xml:ns:xmpp-sasl'><mechanism>PLAIN</mechanism></mechanisms></stream:features>");
					ReadTo(r, "</auth>"); w("<success xmlns='urn:ietf:params:xml:ns:xmpp-sasl'/>");
					ReadTo(r, "version=\"1.0\">"); w(Stream + "<stream:features><bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'/></stream:features>");
					string iq = ReadTo(r, "</iq>"); w("<iq type='result' id='" + iq.Split('"')[3] + "'><bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'><jid>a@t/r</jid></bind></iq>");
					iq = ReadTo(r, "</iq>"); w("<iq type='result' id='" + iq.Split('"')[3] + "'><query xmlns='jabber:iq:roster'><item jid='bob@t' subscription='both'><group>F</group></item></query></iq>");
					sent = ReadTo(r, "</message>");
					ReadTo(r, "</stream:stream>");
				}
			} catch (IOException) { } finally { l.Stop(); }
		}) { IsBackground = true }.Start();
		Sink sink = new Sink();
		AsyncXmppClient x = new AsyncXmppClient(sink, new object());
		x.SetServerAndProxy("127.0.0.1"); x.SetPortValue(((IPEndPoint)l.LocalEndpoint).Port); x.SetServerName3("t"); x.SetTimeout8(10);
		await x.SendCredentialsAsync("a", "pw");
		await x.ReceiveRosterAsync();
		Assert.Equal(1, x.GetBuddies().Count);
		x.SetProxyDigest("hi");
		await x.ReadElementAsync("bob@t");
		await x.CloseAsync4();
		Assert.Contains("<body>hi</body>", sent);
		Assert.StartsWith("0", sink.Status);
		TcpListener gone = new TcpListener(IPAddress.Loopback, 0); gone.Start(); int port = ((IPEndPoint)gone.LocalEndpoint).Port; gone.Stop();
		x.SetPortValue(port);
		Assert.Equal(10061, (await Assert.ThrowsAsync<MailException>(() => x.SendCredentialsAsync("a", "pw"))).GetErrorCode());
	}
}
