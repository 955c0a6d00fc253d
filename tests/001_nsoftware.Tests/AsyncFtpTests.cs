using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TlsHandshake;
using Xunit;

// The asynchronous FTP's engine (AsyncFtpEngine over the built FtpSession), set up as the component's constructor sets
// it, against an FTP peer on 127.0.0.1 that opens a passive data port for each PASV and sends the data given for the verb.
public class AsyncFtpTests {
	class Sink : IFtpClient {
		public readonly List<string> Names = new List<string>();
		public Task FireDirList(string entry, string fileName, bool isDir, long fileSize, string fileTime, CancellationToken t) { Names.Add(fileName + ":" + fileSize); return Task.CompletedTask; }
		public Task FireConnectionStatus(string e, int code, string d, CancellationToken t) { return Task.CompletedTask; }
		public Task FirePITrail(int direction, string message, CancellationToken t) { return Task.CompletedTask; }
		public Task FireStartTransfer(int direction, CancellationToken t) { return Task.CompletedTask; }
		public Task FireTransfer(int direction, long bytes, int percent, byte[] text, CancellationToken t) { return Task.CompletedTask; }
		public Task FireEndTransfer(int direction, CancellationToken t) { return Task.CompletedTask; }
		public Task FireError(int code, string d, CancellationToken t) { return Task.CompletedTask; }
		public Task FireSSLStatus(string message, CancellationToken t) { return Task.CompletedTask; }
		public Task FireSSLServerAuthentication(byte[] c, string s, string i, string st, bool[] a, CancellationToken t) { return Task.CompletedTask; }
	}

	static AsyncFtpEngine Engine(LoopbackPeer peer, Sink sink, string password) {
		AsyncFtpEngine e = new AsyncFtpEngine(sink, null);
		e.SetVerbose(true); e.SetSSLStartMode(3);              // Passive, SSLStartMode as the constructor sets them
		e.SetRemoteAddress("127.0.0.1"); e.SetRemotePort(peer.Port);
		e.SetUserName("ann"); e.SetPassword(password); e.SetTimeout(10);
		return e;
	}

	static Func<string, string> Server(Dictionary<string, string> data) {
		TcpListener dl = null;
		return l => {
			string verb = l.Split(' ')[0];
			if (verb == "USER") return "331 password\r\n";
			if (verb == "PASS") return l == "PASS pw" ? "230 in\r\n" : "530 Login incorrect.\r\n";
			if (verb == "PASV") {
				dl = new TcpListener(IPAddress.Loopback, 0); dl.Start();
				int p = ((IPEndPoint)dl.LocalEndpoint).Port;
				return "227 Entering Passive Mode (127,0,0,1," + (p >> 8) + "," + (p & 255) + ")\r\n";
			}
			if (data.ContainsKey(verb)) {
				using (TcpClient c = dl.AcceptTcpClient()) { byte[] b = Encoding.ASCII.GetBytes(data[verb]); c.GetStream().Write(b, 0, b.Length); }
				dl.Stop();
				return "150 Opening\r\n226 Done\r\n";
			}
			return verb == "QUIT" ? "221 Bye\r\n" : verb == "SIZE" ? "213 11\r\n" : "200 OK\r\n";
		};
	}

	[Fact]
	public async Task LogsOnListsAndDownloads() {
		LoopbackPeer peer = new LoopbackPeer("220 ready\r\n", Server(new Dictionary<string, string> {
			{ "LIST", "-rw-r--r--   1 ann  users   11 Jan 02 2020 a.txt\r\n" }, { "RETR", "hello world" } }));
		Sink sink = new Sink();
		AsyncFtpEngine e = Engine(peer, sink, "pw");
		string local = Path.Combine(Path.GetTempPath(), "ftp_a8_" + Guid.NewGuid().ToString("N"));
		try {
			await e.SyncStateAsync();                   // FTP.Logon
			await e.RetrySendAsync();                   // FTP.ListDirectoryLong
			Assert.Equal(new[] { "a.txt:11" }, sink.Names);
			e.OnMessageReceived(local); e.SetSystemType("a.txt"); // FTP.LocalFile, FTP.RemoteFile
			await e.QuitAsync2();                       // FTP.Download
			Assert.Equal("hello world", File.ReadAllText(local));
			await e.ClearQueueAsync();                  // FTP.Logoff
			Assert.Contains("USER ann\nPASS pw\n", peer.Log.ToString());
			Assert.Contains("RETR a.txt\n", peer.Log.ToString());
		} finally { File.Delete(local); }
	}

	[Fact]
	public async Task RefusedLoginThrows530() {
		LoopbackPeer peer = new LoopbackPeer("220 ready\r\n", Server(new Dictionary<string, string>()));
		AsyncFtpEngine e = Engine(peer, new Sink(), "bad");
		MailException x = await Assert.ThrowsAsync<MailException>(() => e.SyncStateAsync());
		Assert.Contains("530", x.Message);
	}
}
