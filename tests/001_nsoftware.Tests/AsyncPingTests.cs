using System.Threading;
using System.Threading.Tasks;
using TlsHandshake;
using Xunit;

// The asynchronous Ping component's engine (created in its constructor, behind the licence check), echoing 127.0.0.1.
// Raw ICMP sockets see every ICMP packet on the host, so these classes do not run side by side.
[Collection("raw ICMP")]
public class AsyncPingTests {
	class Sink : IPingComponent {
		public readonly TaskCompletionSource<string> Response = new TaskCompletionSource<string>();
		public int ResponseTime = -1;
		public Task FireError(int errorCode, string description, CancellationToken cancellationToken) { return Task.CompletedTask; }
		public Task FireResponse(int requestId, string responseSource, string responseStatus, int responseTime, CancellationToken cancellationToken) {
			ResponseTime = responseTime;
			Response.TrySetResult(responseSource + " " + responseStatus);
			return Task.CompletedTask;
		}
	}

	[Fact]
	public async Task EchoOfLoopbackIsAnswered() {
		Sink sink = new Sink();
		using (ProbeClient probe = new ProbeClient(sink, null)) {
			await probe.RunProbeAsync("127.0.0.1");
			Assert.Same(sink.Response.Task, await Task.WhenAny(sink.Response.Task, Task.Delay(5000)));
			Assert.Equal("127.0.0.1 OK", await sink.Response.Task);
		}
	}

	[Fact]
	public async Task EchoWithMinimumPacketSizeIsAnswered() {
		Sink sink = new Sink();
		using (ProbeClient probe = new ProbeClient(sink, null)) {
			probe.SetPacketSize(8);
			await probe.RunProbeAsync("127.0.0.1");
			Assert.Same(sink.Response.Task, await Task.WhenAny(sink.Response.Task, Task.Delay(5000)));
			Assert.Equal("127.0.0.1 OK", await sink.Response.Task);
		}
	}

	[Fact]
	public async Task EchoWithDataCharValueReportsNoElapsedTime() {
		Sink sink = new Sink();
		using (ProbeClient probe = new ProbeClient(sink, null)) {
			await probe.ConfigAsync("DataCharValue=65");
			await probe.RunProbeAsync("127.0.0.1");
			Assert.Same(sink.Response.Task, await Task.WhenAny(sink.Response.Task, Task.Delay(5000)));
			Assert.Equal("127.0.0.1 OK", await sink.Response.Task);
			Assert.Equal(0, sink.ResponseTime);
		}
	}

	[Fact]
	public async Task IcmpDllIsRefusedOffWindows() {
		using (ProbeClient probe = new ProbeClient(new Sink(), null)) {
			MailException e = await Assert.ThrowsAsync<MailException>(() => probe.ConfigAsync("UseICMPDLL=true"));
			Assert.Equal(702, e.GetErrorCode());
		}
	}
}
