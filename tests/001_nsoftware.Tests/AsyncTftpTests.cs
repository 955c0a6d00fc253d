using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using TlsHandshake;
using Xunit;

// The asynchronous TFTPClient component's engine against a one-shot TFTP peer on 127.0.0.1.
public class AsyncTftpTests {
	// Answers the first request with the given packet, then waits for the client's acknowledgement.
	static async Task Serve(UdpClient server, byte[] reply, bool expectAck) {
		UdpReceiveResult request = await server.ReceiveAsync();
		await server.SendAsync(reply, reply.Length, request.RemoteEndPoint);
		if (expectAck) await server.ReceiveAsync();
	}

	static TftpSession Client(int port, MemoryStream target) {
		TftpSession client = new TftpSession(null, null);
		client.SetMode("127.0.0.1");
		client.SetRetryTimeout(port);
		client.SetRemoteName("f.txt");
		client.SetDownloadStream(Common.StreamAdapter.Wrap(target));
		return client;
	}

	[Fact]
	public async Task GetFileReadsTheServersBlock() {
		using (UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) {
			byte[] data = { 0, 3, 0, 1, (byte)'h', (byte)'i' };
			Task peer = Serve(server, data, true);
			MemoryStream target = new MemoryStream();
			await Client(((IPEndPoint)server.Client.LocalEndPoint).Port, target).GetFileAsync();
			await peer;
			Assert.Equal("hi", Encoding.ASCII.GetString(target.ToArray()));
		}
	}

	// RetryCount 0 sends no resend, but the reply is still awaited for one wait period.
	[Fact]
	public async Task NoRetriesStillWaitForTheReply() {
		using (UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) {
			byte[] data = { 0, 3, 0, 1, (byte)'h', (byte)'i' };
			Task peer = Task.Run(async () => { await Task.Delay(300); await Serve(server, data, true); });
			MemoryStream target = new MemoryStream();
			TftpSession client = Client(((IPEndPoint)server.Client.LocalEndPoint).Port, target);
			client.SetRetryCount(0);
			client.SetWaitSeconds(2);
			await client.GetFileAsync();
			await peer;
			Assert.Equal("hi", Encoding.ASCII.GetString(target.ToArray()));
		}
	}

	[Fact]
	public async Task ServerErrorIsReported() {
		using (UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) {
			byte[] error = { 0, 5, 0, 1, (byte)'n', (byte)'o', 0 };
			Task peer = Serve(server, error, false);
			MailException e = await Assert.ThrowsAsync<MailException>(() => Client(((IPEndPoint)server.Client.LocalEndPoint).Port, new MemoryStream()).GetFileAsync());
			await peer;
			Assert.Contains("[1] no", e.Message);
		}
	}
}
