using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CertificateTools;
using nsoftware.IPWorks;
using Xunit;

// XMPP: its engine (XmppCore) with the component as listener, against a small XMPP stand-in server on 127.0.0.1.
public class XmppComponentTests {
	static string ReadTo(StreamReader r, string end) {
		StringBuilder sb = new StringBuilder(); int c;
		while (sb.ToString().IndexOf(end, StringComparison.Ordinal) < 0 && (c = r.Read()) >= 0) sb.Append((char)c);
		return sb.ToString();
	}

	[Fact]
	public void XmppLogsInReadsRosterSendsMessageAndReportsRefusedConnection() {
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
		XmppCore x = WebWiring.Wire(out XMPP xmpp, (c, s) => new XmppCore(c, s));
		string status = "";
		xmpp.OnConnected += (o, a) => status += a.StatusCode;
		xmpp.OnSync += (o, a) => status += " sync";
		x.SetIMServer("127.0.0.1"); x.SetIMPort(((IPEndPoint)l.LocalEndpoint).Port); x.SetServerDomain("t"); x.SetTimeout(10);
		x.ConnectTo("a", "pw");
		x.RetrieveRoster();
		Assert.Equal("bob@t", ((BuddyRecord)x.GetBuddies()[0]).GetId());
		x.SetMessageText("hi");
		x.SendMessage("bob@t");
		x.Disconnect();
		Assert.Contains("<body>hi</body>", sent);
		Assert.StartsWith("0", status);
		x.SetIMPort(WebWiring.ClosedPort());
		Assert.Equal(10061, Assert.Throws<NativeException>(() => x.ConnectTo("a", "pw")).GetCode());
	}
}
