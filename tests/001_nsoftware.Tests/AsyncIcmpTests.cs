using System.Threading;
using System.Threading.Tasks;
using TlsHandshake;
using Xunit;

// The asynchronous ICMP component's engine (created in its constructor, behind the licence check) on a raw socket, echoing 127.0.0.1.
// Raw ICMP sockets see every ICMP packet on the host, so these classes do not run side by side.
[Collection("raw ICMP")]
public class AsyncIcmpTests {
	class Sink : IEventSink {
		public readonly TaskCompletionSource<string> Reply = new TaskCompletionSource<string>();
		public Task FireDataIn(int messageType, int messageSubType, byte[] messageData, int checksum, string sourceAddress, CancellationToken cancellationToken) {
			if (messageType == 0) Reply.TrySetResult(sourceAddress);
			return Task.CompletedTask;
		}
		public Task FireError(int errorCode, string description, CancellationToken cancellationToken) { return Task.CompletedTask; }
		public Task FireReadyToSend(CancellationToken cancellationToken) { return Task.CompletedTask; }
	}

	[Fact]
	public async Task EchoRequestGetsAReply() {
		Sink sink = new Sink();
		using (ObjectPair icmp = new ObjectPair(sink, null)) {
			icmp.SetIcmpType(8);
			await icmp.ActivateAsync();
			icmp.SetRemoteHost("127.0.0.1");
			await icmp.SendTextAsync("ping");
			Assert.Same(sink.Reply.Task, await Task.WhenAny(sink.Reply.Task, Task.Delay(5000)));
			Assert.Equal("127.0.0.1", await sink.Reply.Task);
		}
	}

	[Fact]
	public async Task SendWithoutRemoteHostIsRefused() {
		using (ObjectPair icmp = new ObjectPair(new Sink(), null)) {
			await icmp.ActivateAsync();
			MailException e = await Assert.ThrowsAsync<MailException>(() => icmp.SendTextAsync("ping"));
			Assert.Equal(102, e.GetErrorCode());
		}
	}
}
