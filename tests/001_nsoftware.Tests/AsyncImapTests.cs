using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TlsHandshake;
using Xunit;

// The asynchronous IMAP's engine (AsyncImapEngine over the built ImapClient), set up as the component's constructor
// sets it, against an IMAP peer on 127.0.0.1 that answers each tagged command with a tagged reply.
public class AsyncImapTests {
	class Sink : IImapEvents {
		public readonly List<string> Trail = new List<string>();
		public Task FireConnectionStatus(string e, int code, string d, CancellationToken t) { return Task.CompletedTask; }
		public Task FireEndTransfer(int direction, CancellationToken t) { return Task.CompletedTask; }
		public Task FireError(int code, string d, CancellationToken t) { return Task.CompletedTask; }
		public Task FireHeader(string field, string value, CancellationToken t) { return Task.CompletedTask; }
		public Task FireIdleInfo(string message, bool[] cancel, CancellationToken t) { return Task.CompletedTask; }
		public Task FireLaunchBrowser(string[] url, string[] command, CancellationToken t) { return Task.CompletedTask; }
		public Task FireLog(int level, string message, string type, CancellationToken t) { return Task.CompletedTask; }
		public Task FireMailboxACL(string mailbox, string user, string rights, CancellationToken t) { return Task.CompletedTask; }
		public Task FireMailboxList(string mailbox, string separator, string flags, CancellationToken t) { return Task.CompletedTask; }
		public Task FireMessageInfo(string id, string subject, string date, string from, string flags, long size, CancellationToken t) { return Task.CompletedTask; }
		public Task FireMessagePart(string id, long size, string type, string name, string enc, string p, string mode, string cid, string disp, CancellationToken t) { return Task.CompletedTask; }
		public Task FirePITrail(int direction, string message, CancellationToken t) { lock (Trail) Trail.Add(direction + ":" + message); return Task.CompletedTask; }
		public Task FireStartTransfer(int direction, CancellationToken t) { return Task.CompletedTask; }
		public Task FireTransfer(int direction, long bytes, int percent, string text, CancellationToken t) { return Task.CompletedTask; }
		public Task FireSSLStatus(string message, CancellationToken t) { return Task.CompletedTask; }
		public Task FireSSLServerAuthentication(byte[] c, string s, string i, string st, bool[] a, CancellationToken t) { return Task.CompletedTask; }
	}

	static AsyncImapEngine Engine(LoopbackPeer peer, Sink sink) {
		AsyncImapEngine e = new AsyncImapEngine(sink, null);
		e.SetCurrentFolder("INBOX");                                          // Mailbox
		e.SetGreeting("127.0.0.1"); e.SetProtocolStage(peer.Port);            // MailServer, MailPort
		e.SetSearchCriteria("ann"); e.SetReplyBody("pw"); e.SetTimeout8(10);  // User, Password, Timeout
		return e;
	}
	static string Reply(string line, string loginStatus) {
		string tag = line.Split(' ')[0], verb = line.Split(' ')[1].ToUpperInvariant();
		if (verb == "LOGIN") return tag + " " + loginStatus + "\r\n";
		if (verb == "SELECT") return "* 3 EXISTS\r\n* 0 RECENT\r\n" + tag + " OK [READ-WRITE] done\r\n";
		return verb == "LOGOUT" ? "* BYE\r\n" + tag + " OK bye\r\n" : tag + " OK done\r\n";
	}

	[Fact]
	public async Task LogsInSelectsAndLogsOut() {
		LoopbackPeer peer = new LoopbackPeer("* OK ready\r\n", l => Reply(l, "OK logged in"));
		Sink sink = new Sink();
		AsyncImapEngine e = Engine(peer, sink);
		await e.ShutdownAsync2();   // Connect
		await e.ThreadAsync();      // SelectMailbox
		Assert.Equal(3, e.GetUnreadCount());                               // MessageCount
		await e.CloseAsync4();      // Disconnect
		Assert.False(e.IsConnected3());
		Assert.Contains("1 LOGIN \"ann\" \"pw\"\n2 SELECT \"INBOX\"\n", peer.Log.ToString());
		Assert.Contains("1:* 3 EXISTS", sink.Trail);
	}

	[Fact]
	public async Task RefusedLoginThrows() {
		LoopbackPeer peer = new LoopbackPeer("* OK ready\r\n", l => Reply(l, "NO bad password"));
		MailException ex = await Assert.ThrowsAsync<MailException>(() => Engine(peer, new Sink()).ShutdownAsync2());
		Assert.Contains("bad password", ex.Message);
	}
}
