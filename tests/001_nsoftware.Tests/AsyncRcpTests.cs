using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TlsHandshake;
using Xunit;

// The asynchronous RCP's engine (ComponentCore over ConsoleSession, which the component creates behind the licence
// check), set up as the component sets it, against an rsh/rcp stand-in on 127.0.0.1: the stand-in reads the rcmd
// header (four NUL-ended fields), then plays the remote rcp.
public class AsyncRcpTests {
	class Sink : IProgressEvents {
		public Task FireConnected(int statusCode, string description, CancellationToken t) { return Task.CompletedTask; }
		public Task FireConnectionStatus(string e, int statusCode, string description, CancellationToken t) { return Task.CompletedTask; }
		public Task FireDisconnected(int statusCode, string description, CancellationToken t) { return Task.CompletedTask; }
		public Task FireError(int errorCode, string description, CancellationToken t) { return Task.CompletedTask; }
		public Task FireProgress(int percentDone, CancellationToken t) { return Task.CompletedTask; }
	}

	static Task<string> Peer(out int port, Action<NetworkStream, MemoryStream> remote) {
		TcpListener l = new TcpListener(IPAddress.Loopback, 0); l.Start();
		port = ((IPEndPoint)l.LocalEndpoint).Port;
		return Task.Run(() => {
			MemoryStream got = new MemoryStream();
			try {
				using (TcpClient c = l.AcceptTcpClient()) {
					c.ReceiveTimeout = 10000; NetworkStream s = c.GetStream();
					for (int nuls = 0, b; nuls < 4 && (b = s.ReadByte()) >= 0; ) { got.WriteByte((byte)b); if (b == 0) nuls++; }
					remote(s, got);
				}
			} catch (IOException) { } finally { l.Stop(); }
			return Encoding.ASCII.GetString(got.ToArray());
		});
	}

	static ComponentCore Engine(int port, string local, string remote) {
		ComponentCore e = new ComponentCore(new Sink(), null);
		e.SetProtocol(0); e.SetTimeout8(10); e.SetStderrEnabled(false);
		e.SetRemoteHost("127.0.0.1"); e.SetRemotePort(port);
		e.SetWorkingDirectory("ann"); e.SetCommandArgs("bob"); // RCP.User, RCP.Password
		e.SetRemotePath(local); e.SetRemoteFile(remote);        // RCP.LocalFile, RCP.RemoteFile
		return e;
	}

	[Fact]
	public async Task UploadCopiesBytes() {
		string file = Path.GetTempFileName();
		File.WriteAllText(file, "first line\nsecond line\n");
		int port;
		Task<string> peer = Peer(out port, (s, got) => {
			s.WriteByte(0);                                            // rsh: command accepted
			for (int b; (b = s.ReadByte()) >= 0; ) { got.WriteByte((byte)b); if (b == '\n') break; }
			s.WriteByte(0);                                            // rcp: ready for the data
			s.CopyTo(got);
		});
		try {
			await Engine(port, file, "copy.txt").UploadAsync();
			Assert.True(peer.Wait(10000));
			Assert.Equal("0\0ann\0bob\0rcp -t copy.txt\0C0600 23 copy.txt\nfirst line\nsecond line\n", peer.Result);
		} finally { File.Delete(file); }
	}

	[Fact]
	public async Task DownloadAnsweredWithErrorByteThrows() {
		int port;
		Task<string> peer = Peer(out port, (s, got) => {
			byte[] b = Encoding.ASCII.GetBytes("\0\u0001rcp: nofile: No such file or directory\n");
			s.Write(b, 0, b.Length); s.ReadByte();
		});
		string file = Path.Combine(Path.GetTempPath(), "rcp_a8_" + Guid.NewGuid().ToString("N"));
		MailException e = await Assert.ThrowsAsync<MailException>(() => Engine(port, file, "nofile").DownloadAsync());
		Assert.Equal(ComponentCore.ErrorProtocol, e.GetErrorCode());
		Assert.True(peer.Wait(10000));
		Assert.StartsWith("0\0ann\0bob\0rcp -f nofile\0", peer.Result);
	}

	[Fact]
	public async Task StdOutAndStdErrReturnTheirOwnStreams() {
		ConsoleSession c = new ConsoleSession(null);
		await c.SendPayloadAsync(Encoding.ASCII.GetBytes("\0out"), false); // main connection: status byte, then output
		c.AppendToBuffer(Encoding.ASCII.GetBytes("err"), false);            // stderr connection
		Assert.Equal("out", Encoding.ASCII.GetString(c.GetStdOutData()));
		Assert.Equal("err", Encoding.ASCII.GetString(c.GetStdErrData()));
	}
}
