using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TlsHandshake;
using Xunit;

// The asynchronous UDP component's engine (the component creates it in its constructor, behind the licence check).
public class AsyncUdpTests {
	class Sink : IDatagramEvents {
		public readonly TaskCompletionSource<string> Received = new TaskCompletionSource<string>();
		public Task FireDataIn(byte[] datagram, string sourceAddress, int sourcePort, CancellationToken cancellationToken) {
			Received.TrySetResult(Encoding.ASCII.GetString(datagram) + "@" + sourceAddress);
			return Task.CompletedTask;
		}
		public Task FireError(int errorCode, string description, CancellationToken cancellationToken) { return Task.CompletedTask; }
		public Task FireReadyToSend(CancellationToken cancellationToken) { return Task.CompletedTask; }
	}

	static async Task<UdpEngine> Open(Sink sink) {
		UdpEngine engine = new UdpEngine(sink, null);
		engine.SetLocalHost("127.0.0.1");
		await engine.ActivateAsync();
		return engine;
	}

	[Fact]
	public async Task DatagramReachesTheOtherEngine() {
		Sink sink = new Sink();
		using (UdpEngine receiver = await Open(sink))
		using (UdpEngine sender = await Open(new Sink())) {
			sender.SetRemoteHost("127.0.0.1");
			sender.SetRemotePort(receiver.GetLocalPort());
			await sender.SendTextAsync("ping");
			Assert.Same(sink.Received.Task, await Task.WhenAny(sink.Received.Task, Task.Delay(5000)));
			Assert.Equal("ping@127.0.0.1", await sink.Received.Task);
		}
	}

	[Fact]
	public async Task SendWithoutRemotePortIsRefused() {
		using (UdpEngine sender = await Open(new Sink())) {
			sender.SetRemoteHost("127.0.0.1");
			MailException e = await Assert.ThrowsAsync<MailException>(() => sender.SendBytesAsync(new byte[] { 1 }));
			Assert.Equal(116, e.GetErrorCode());
		}
	}
}
