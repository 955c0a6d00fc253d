using System.Collections.Generic;
using System.Reflection;
using FtpClient;
using nsoftware.GardeLia;
using Xunit;

public class PopTests {
	// A Pop set up through its properties; the engine it built does the work (behind the licence check).
	static Pop3Session2 EngineOf(Peer peer, string password) {
		Pop pop = new Pop { MailServer = "127.0.0.1", MailPort = peer.Port, User = "u", Password = password, SSLStartMode = (PopSSLStartModes) 3 };
		return (Pop3Session2) typeof(Pop).GetField("controlImpl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pop);
	}

	static void Dialogue(Peer p, System.IO.StreamReader r, System.IO.Stream s, params string[] replies) {
		Peer.Send(s, "+OK ready\r\n");
		foreach (string reply in replies) { p.ReadLine(r); Peer.Send(s, reply); }
	}

	[Fact]
	public void Connect_and_retrieve_a_message() {
		using (Peer peer = new Peer((p, r, s) => Dialogue(p, r, s, "+OK\r\n", "+OK\r\n", "+OK 1 60\r\n",
			"+OK\r\nSubject: Hi\r\nTo: Ann <ann@example.test>\r\n\r\nline one\r\n..dot\r\n.\r\n", "+OK bye\r\n"))) {
			Pop3Session2 engine = EngineOf(peer, "p");
			engine.Connect();
			Assert.Equal(1, engine.GetMessageCount());
			engine.Retrieve();
			Assert.Equal("Hi", engine.GetSubject());
			Assert.Equal("line one\r\n.dot\r\n", engine.GetMessageText());
			Assert.Equal("ann@example.test", ((NamedEndpoint) engine.GetEmailAddresses()[0]).GetAddress());
			engine.Disconnect();
			peer.Dispose();
			Assert.Equal("USER u\nPASS p\nSTAT\nRETR 1\nQUIT\n", peer.Seen.ToString());
		}
	}

	// With MaxHeaders=0 no header is kept, so a folded line has no header to join.
	[Fact]
	public void A_folded_header_with_MaxHeaders_0_still_retrieves_the_message() {
		using (Peer peer = new Peer((p, r, s) => Dialogue(p, r, s, "+OK\r\n", "+OK\r\n", "+OK 1 60\r\n",
			"+OK\r\nSubject: Hi\r\n there\r\n\r\nline one\r\n.\r\n", "+OK bye\r\n"))) {
			Pop3Session2 engine = EngineOf(peer, "p");
			engine.Config("MaxHeaders=0");
			engine.Connect();
			engine.Retrieve();
			Assert.Equal("line one\r\n", engine.GetMessageText());
			engine.Disconnect();
		}
	}

	// After the digest response the server sends its "+ rspauth=..." challenge, which must be
	// answered with an empty line before any other command (RFC 5034); STAT there is refused.
	[Fact]
	public void A_DIGEST_MD5_login_answers_the_final_rspauth_challenge() {
		string challenge = System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("realm=\"example.test\",nonce=\"OA6MG9tEQGm2hh\",qop=\"auth\",charset=utf-8,algorithm=md5-sess"));
		string rspauth = System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("rspauth=ea40f60335c427b5527b84dbabcdfffd"));
		using (Peer peer = new Peer((p, r, s) => {
			Dialogue(p, r, s, "+ " + challenge + "\r\n", "+ " + rspauth + "\r\n");
			if (p.ReadLine(r).Length != 0) { Peer.Send(s, "-ERR authentication exchange not finished\r\n"); return; }
			Peer.Send(s, "+OK\r\n");
			p.ReadLine(r); Peer.Send(s, "+OK 1 60\r\n");
			p.ReadLine(r); Peer.Send(s, "+OK bye\r\n");
		})) {
			Pop3Session2 engine = EngineOf(peer, "p");
			engine.SetAuthMechanism(5);
			engine.Connect();
			Assert.Equal(1, engine.GetMessageCount());
			engine.Disconnect();
			peer.Dispose();
			Assert.Matches("^AUTH DIGEST-MD5\n[^\n]+\n\nSTAT\nQUIT\n$", peer.Seen.ToString());
		}
	}

	[Fact]
	public void A_rejected_password_is_a_protocol_error() {
		using (Peer peer = new Peer((p, r, s) => Dialogue(p, r, s, "+OK\r\n", "-ERR bad login\r\n"))) {
			EngineException2 ex = Assert.Throws<EngineException2>(() => EngineOf(peer, "wrong").Connect());
			Assert.Equal(171, ex.getCode());
		}
	}

	// Runs each posted handler on a thread of its own and keeps what escapes it.
	sealed class OtherThread : System.Threading.SynchronizationContext {
		public System.Exception Escaped;
		public override void Post(System.Threading.SendOrPostCallback d, object state) {
			new System.Threading.Thread(() => { try { d(state); } catch (System.Exception e) { Escaped = e; } }).Start();
		}
	}

	[Fact]
	public void A_handler_error_through_InvokeThrough_reaches_the_Error_event() {
		OtherThread context = new OtherThread();
		Pop pop = new Pop { InvokeThrough = context };
		string error = null;
		pop.OnHeader += (s, e) => { throw new System.InvalidOperationException("no header"); };
		pop.OnError += (s, e) => error = e.Description;
		pop.FireHeader("Subject", "Hi");
		Assert.Null(context.Escaped);
		Assert.Contains("no header", error);
	}
}
