using System.Reflection;
using FtpClient;
using nsoftware.GardeLia;
using Xunit;

public class SmtpTests {
	// An Smtp set up through its properties; the engine it built does the work (behind the licence check).
	static SmtpMailer EngineOf(Peer peer, string to) {
		Smtp smtp = new Smtp { MailServer = "127.0.0.1", MailPort = peer.Port, SSLStartMode = (SmtpSSLStartModes) 3,
			From = "Ann <ann@example.test>", SendTo = to, Subject = "Hi", MessageText = "line one\r\n.dot" };
		return (SmtpMailer) typeof(Smtp).GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(smtp);
	}

	// Greets, then answers each command line with the next reply; DATA's reply is followed by reading the message up to ".".
	static void Dialogue(Peer p, System.IO.StreamReader r, System.IO.Stream s, params string[] replies) {
		Peer.Send(s, "220 ready\r\n");
		foreach (string reply in replies) {
			if (p.ReadLine(r) == "DATA") { Peer.Send(s, "354 go on\r\n"); while (p.ReadLine(r) != ".") { } }
			Peer.Send(s, reply);
		}
	}

	[Fact]
	public void Send_a_message() {
		using (Peer peer = new Peer((p, r, s) => Dialogue(p, r, s, "250-hello\r\n250 SIZE\r\n", "250 ok\r\n", "250 ok\r\n", "250 ok\r\n", "250 queued\r\n", "221 bye\r\n"))) {
			SmtpMailer engine = EngineOf(peer, "bob@example.test");
			engine.SendMessage();
			peer.Dispose();
			string seen = peer.Seen.ToString();
			Assert.StartsWith("EHLO ", seen);
			Assert.Contains("\nRSET\nMAIL FROM:<ann@example.test>\nRCPT TO:<bob@example.test>\nDATA\n", seen);
			Assert.Contains("\nTo: bob@example.test\nFrom: Ann <ann@example.test>\nSubject: Hi\n", seen);
			Assert.Contains("\n\nline one\n..dot\n.\nQUIT\n", seen);
		}
	}

	[Fact]
	public void A_refused_recipient_is_a_protocol_error() {
		using (Peer peer = new Peer((p, r, s) => Dialogue(p, r, s, "250 hello\r\n", "250 ok\r\n", "250 ok\r\n", "550 no such user\r\n", "221 bye\r\n"))) {
			EngineException2 ex = Assert.Throws<EngineException2>(() => EngineOf(peer, "nobody@example.test").SendMessage());
			Assert.Equal(161, ex.getCode());
			Assert.Contains("550 no such user", ex.Message);
		}
	}
}
