using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using TlsHandshake;
using Xunit;

// The asynchronous NetClock component's engine against an NTP peer on 127.0.0.1.
public class AsyncNetClockTests {
	class Sink : IClockComponent {
		public Task FireError(int errorCode, string description, CancellationToken cancellationToken) { return Task.CompletedTask; }
	}

	static NtpClient Client(int port, int timeout) {
		NtpClient client = new NtpClient(new Sink(), new object());
		client.SetServerHost("127.0.0.1");
		client.SetPort(port);
		client.SetTimeout8(timeout);
		return client;
	}

	[Fact]
	public async Task GetTimeReadsTheServersTransmitTime() {
		using (UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) {
			Task<byte[]> peer = Task.Run(async () => {
				UdpReceiveResult request = await server.ReceiveAsync();
				byte[] reply = new byte[48];
				reply[0] = 0x1C;
				// 3913056000 = 2024-01-01 00:00:00 UTC since 1900.
				reply[40] = 0xE9; reply[41] = 0x3C; reply[42] = 0x7F; reply[43] = 0x00;
				await server.SendAsync(reply, reply.Length, request.RemoteEndPoint);
				return request.Buffer;
			});
			NtpClient client = Client(((IPEndPoint)server.Client.LocalEndPoint).Port, 10);
			await client.SyncTwiceAsync();
			Assert.Equal(0x1B, (await peer)[0]);
			Assert.Equal("01/01/2024 00:00:00", client.GetFormattedTime());
		}
	}

	[Fact]
	public async Task SilentServerTimesOut() {
		using (UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) {
			NtpClient client = Client(((IPEndPoint)server.Client.LocalEndPoint).Port, 1);
			await Assert.ThrowsAsync<MailException>(() => client.SyncTwiceAsync());
			Assert.True(client.IsIdle());
		}
	}
}
