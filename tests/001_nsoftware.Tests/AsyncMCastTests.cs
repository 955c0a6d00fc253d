using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TlsHandshake;
using Xunit;

// The asynchronous MCast component's engine (created in its constructor, behind the licence check).
public class AsyncMCastTests {
	class Sink : IUdpEvents {
		public readonly TaskCompletionSource<string> Received = new TaskCompletionSource<string>();
		public Task FireDataIn(byte[] datagram, string sourceAddress, int sourcePort, CancellationToken cancellationToken) {
			Received.TrySetResult(Encoding.ASCII.GetString(datagram));
			return Task.CompletedTask;
		}
		public Task FireError(int errorCode, string description, CancellationToken cancellationToken) { return Task.CompletedTask; }
	}

	[Fact]
	public async Task ChannelReceivesADatagram() {
		Sink sink = new Sink();
		using (MulticastChannel receiver = new MulticastChannel(sink, null))
		using (MulticastChannel sender = new MulticastChannel(new Sink(), null)) {
			await receiver.ActivateAsync();
			await sender.ActivateAsync();
			sender.SetRemoteHost("127.0.0.1");
			sender.SetRemotePort(receiver.GetLocalPort());
			await sender.SendTextAsync("hello group");
			Assert.Same(sink.Received.Task, await Task.WhenAny(sink.Received.Task, Task.Delay(5000)));
			Assert.Equal("hello group", await sink.Received.Task);
		}
	}

	[Fact]
	public void MembershipNeedsAnActiveChannel() {
		using (MulticastChannel channel = new MulticastChannel(new Sink(), null)) {
			MailException e = Assert.Throws<MailException>(() => channel.SetMembership("127.0.0.1"));
			Assert.Equal(109, e.GetErrorCode());
		}
	}
}
