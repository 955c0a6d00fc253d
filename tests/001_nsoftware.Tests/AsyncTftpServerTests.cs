using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using TlsHandshake;
using Xunit;

// The asynchronous TFTPServer component's engine, asked by a plain UDP client on 127.0.0.1.
public class AsyncTftpServerTests {
	static async Task<byte[]> Request(string root, string file) {
		using (TftpServer server = new TftpServer(null, null))
		using (UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) {
			server.SetLocalPort(0);
			server.SetRootDirectory(root);
			await server.StartAsync2();
			byte[] rrq = Encoding.ASCII.GetBytes("\0\u0001" + file + "\0octet\0");
			await client.SendAsync(rrq, rrq.Length, new IPEndPoint(IPAddress.Loopback, server.GetLocalPort()));
			Task<UdpReceiveResult> reply = client.ReceiveAsync();
			Assert.Same(reply, await Task.WhenAny(reply, Task.Delay(5000)));
			UdpReceiveResult got = await reply;
			// A data block is acknowledged, as a client does, so the transfer ends.
			if (got.Buffer[1] == 3) await client.SendAsync(new byte[] { 0, 4, got.Buffer[2], got.Buffer[3] }, 4, got.RemoteEndPoint);
			return got.Buffer;
		}
	}

	[Fact]
	public async Task ReadRequestGetsTheFilesBlock() {
		string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Directory.CreateDirectory(root);
		File.WriteAllText(Path.Combine(root, "f.txt"), "hi");
		byte[] data = await Request(root, "f.txt");
		Assert.Equal(new byte[] { 0, 3, 0, 1, (byte)'h', (byte)'i' }, data);
	}

	[Fact]
	public async Task MissingFileIsAnsweredWithAnError() {
		byte[] error = await Request(Path.GetTempPath(), Path.GetRandomFileName());
		Assert.Equal(new byte[] { 0, 5 }, new[] { error[0], error[1] });
	}

	[Fact]
	public async Task RepeatedReadRequestWithOptionsGetsTheOptionAckAgain() {
		string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Directory.CreateDirectory(root);
		File.WriteAllText(Path.Combine(root, "f.txt"), "hi");
		using (TftpServer server = new TftpServer(null, null))
		using (UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) {
			server.SetLocalPort(0);
			server.SetRootDirectory(root);
			await server.StartAsync2();
			IPEndPoint to = new IPEndPoint(IPAddress.Loopback, server.GetLocalPort());
			byte[] rrq = Encoding.ASCII.GetBytes("\0\u0001f.txt\0octet\0blksize\0512\0");
			for (int attempt = 0; attempt < 2; attempt++) {
				// The first option ack is taken as lost: the client sends its request again.
				await client.SendAsync(rrq, rrq.Length, to);
				Task<UdpReceiveResult> reply = client.ReceiveAsync();
				Assert.Same(reply, await Task.WhenAny(reply, Task.Delay(5000)));
				Assert.Equal(6, (await reply).Buffer[1]);
			}
			await client.SendAsync(new byte[] { 0, 4, 0, 0 }, 4, to);
			Task<UdpReceiveResult> data = client.ReceiveAsync();
			Assert.Same(data, await Task.WhenAny(data, Task.Delay(5000)));
			Assert.Equal(new byte[] { 0, 3, 0, 1, (byte)'h', (byte)'i' }, (await data).Buffer);
			await client.SendAsync(new byte[] { 0, 4, 0, 1 }, 4, to);
		}
	}

	[Fact]
	public async Task WriteRequestWhoseClientStopsSendingTimesOut() {
		string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Directory.CreateDirectory(root);
		using (TftpServer server = new TftpServer(null, null))
		using (UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) {
			server.SetLocalPort(0);
			server.SetRootDirectory(root);
			server.SetRetryCount(0);
			await server.StartAsync2();
			byte[] wrq = Encoding.ASCII.GetBytes("\0\u0002up.bin\0octet\0timeout\01\0");
			await client.SendAsync(wrq, wrq.Length, new IPEndPoint(IPAddress.Loopback, server.GetLocalPort()));
			Task<UdpReceiveResult> oack = client.ReceiveAsync();
			Assert.Same(oack, await Task.WhenAny(oack, Task.Delay(5000)));
			Assert.Equal(6, (await oack).Buffer[1]);
			// No data block follows: with no retries, after its one-second timeout the server gives up the upload.
			Task<UdpReceiveResult> error = client.ReceiveAsync();
			Assert.Same(error, await Task.WhenAny(error, Task.Delay(5000)));
			Assert.Equal(new byte[] { 0, 5 }, new[] { (await error).Buffer[0], (await error).Buffer[1] });
		}
	}

	[Fact]
	public void ConnectionMapRemovesAPairOnlyWhenItsValueMatches() {
		var map = new nsoftware.async.IPWorks.TFTPConnectionMap(new System.Collections.Hashtable { { 1, new TlsHandshake.SessionRecord() } });
		var other = new nsoftware.async.IPWorks.TFTPConnection(new TlsHandshake.SessionRecord());
		Assert.False(map.Remove(new System.Collections.Generic.KeyValuePair<object, nsoftware.async.IPWorks.TFTPConnection>(1, other)));
		Assert.Equal(1, map.Count);
		Assert.True(map.Remove(new System.Collections.Generic.KeyValuePair<object, nsoftware.async.IPWorks.TFTPConnection>(1, map[1])));
	}
}
