using System.Collections.Generic;
using System.IO;
using System.Reflection;
using FtpClient;
using nsoftware.GardeLia;
using Xunit;

public class ImapTests {
	// An Imap set up through its properties; the engine it built does the work (behind the licence check).
	static ImapSession EngineOf(Peer peer, string password) {
		Imap imap = new Imap { MailServer = "127.0.0.1", MailPort = peer.Port, User = "u", Password = password, SSLStartMode = (ImapSSLStartModes) 3, Mailbox = "INBOX", MessageSet = "1" };
		return (ImapSession) typeof(Imap).GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(imap);
	}

	// Greets, then answers each tagged command with the untagged lines given for its verb and "tag OK" (or the reply given with the tag).
	static void Dialogue(Peer p, StreamReader r, Stream s, Dictionary<string, string> replies) {
		Peer.Send(s, "* OK ready\r\n");
		for (string line; (line = p.ReadLine(r)) != null; ) {
			string[] parts = line.Split(' ');
			string reply;
			replies.TryGetValue(parts[1], out reply);
			Peer.Send(s, (reply ?? "").Replace("TAG", parts[0]) + (reply != null && reply.Contains("TAG") ? "" : parts[0] + " OK done\r\n"));
			if (parts[1] == "LOGOUT") break;
		}
	}

	[Fact]
	public void Select_and_fetch_message_info() {
		var replies = new Dictionary<string, string> {
			{ "SELECT", "* 1 EXISTS\r\n* FLAGS (\\Seen)\r\n" },
			{ "FETCH", "* 1 FETCH (FLAGS (\\Seen) RFC822.SIZE 42 ENVELOPE (\"Mon, 1 Jan 2024 10:00:00 +0000\" \"Hi there\" ((\"Ann\" NIL \"ann\" \"example.test\")) NIL NIL ((NIL NIL \"bob\" \"example.test\")) NIL NIL NIL \"<m1@example.test>\") BODYSTRUCTURE (\"TEXT\" \"PLAIN\" (\"CHARSET\" \"us-ascii\") NIL NIL \"7BIT\" 42 1))\r\n" } };
		using (Peer peer = new Peer((p, r, s) => Dialogue(p, r, s, replies))) {
			ImapSession engine = EngineOf(peer, "p");
			engine.OnConnected();
			engine.SelectMailbox();
			Assert.Equal(1, engine.GetMessageCount());
			engine.FetchMessageInfo();
			Assert.Equal("Hi there", engine.GetMessageSubject());
			Assert.Contains("ann@example.test", engine.GetMessageFrom());
			Assert.Equal(42, engine.GetMessageSize());
			engine.DoDisconnect();
			peer.Dispose();
			Assert.Contains("LOGIN u \"p\"\n", peer.Seen.ToString());
			Assert.Contains("SELECT INBOX\n", peer.Seen.ToString());
		}
	}

	[Fact]
	public void A_rejected_login_is_a_protocol_error() {
		using (Peer peer = new Peer((p, r, s) => Dialogue(p, r, s, new Dictionary<string, string> { { "LOGIN", "TAG NO login failed\r\n" } }))) {
			EngineException2 ex = Assert.Throws<EngineException2>(() => EngineOf(peer, "wrong").OnConnected());
			Assert.Equal(311, ex.getCode());
		}
	}
}
