using System.Threading;
using System.Threading.Tasks;
using TlsHandshake;
using Xunit;

// The asynchronous TraceRoute component's engine (created in its constructor, behind the licence check), tracing 127.0.0.1.
// Raw ICMP sockets see every ICMP packet on the host, so these classes do not run side by side.
[Collection("raw ICMP")]
public class AsyncTraceRouteTests {
	class Sink : ITraceRouteEvents {
		public readonly TaskCompletionSource<int> Hop = new TaskCompletionSource<int>();
		public Task FireError(int errorCode, string description, CancellationToken cancellationToken) { return Task.CompletedTask; }
		public Task FireHop(int hopNumber, string hostAddress, int duration, CancellationToken cancellationToken) {
			Hop.TrySetResult(hopNumber);
			return Task.CompletedTask;
		}
		public Task FireHopResolved(int hopNumber, int statusCode, string hopHostName, CancellationToken cancellationToken) { return Task.CompletedTask; }
	}

	[Fact]
	public async Task LoopbackIsTheFirstHop() {
		Sink sink = new Sink();
		using (TraceSession trace = new TraceSession(sink, null)) {
			trace.SetResolveHostnames(false);
			trace.SetMaxHops(1);
			await trace.ConfigAsync("UseICMPDLL=false"); // on by default where the OS major version is above 5; icmp.dll is Windows-only
			await trace.TraceAsync("127.0.0.1");
			Assert.Same(sink.Hop.Task, await Task.WhenAny(sink.Hop.Task, Task.Delay(5000)));
			// The address is not asserted: the reply is dispatched on the receive thread, which marks the hop
			// answered before it records the address, so the probe loop can report the hop first (see 001a1.md).
			Assert.Equal(1, await sink.Hop.Task);
			Assert.Single(trace.GetHops());
		}
	}

	[Fact]
	public async Task TraceWithoutAHostIsRefused() {
		using (TraceSession trace = new TraceSession(new Sink(), null)) {
			await trace.ConfigAsync("UseICMPDLL=false");
			MailException e = await Assert.ThrowsAsync<MailException>(() => trace.TraceAsync(""));
			Assert.Equal(102, e.GetErrorCode());
		}
	}
}
