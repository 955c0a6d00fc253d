using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TlsHandshake;
using Xunit;

// The asynchronous IPInfo component's engine, with a listener in the component's place (the component refuses its
// licence). It resolves through the system resolver: "localhost" from the hosts file, and a name over 255 characters,
// which the resolver refuses before any query.
public class AsyncIPInfoTests {
	class Listener : IDnsEvents {
		public readonly List<string> Done = new List<string>();
		public Task FireError(int errorCode, string description, CancellationToken token) { return Task.CompletedTask; }
		public Task FireRequestComplete(int requestId, int statusCode, string description, CancellationToken token) {
			lock (Done) Done.Add(requestId + ":" + statusCode);
			return Task.CompletedTask;
		}
		public Task FireDNSCacheEntry(string recordName, int recordType, int timeToLive, int dataLength, string section, string recordValue, string recordInfo, CancellationToken token) { return Task.CompletedTask; }
	}

	[Fact]
	public async Task ResolvesAndReportsEachRequest() {
		Listener l = new Listener();
		NetworkConfigManager e = new NetworkConfigManager(l, null);
		Assert.Equal("127.0.0.1", await e.QueryDomainNameAsync("localhost"));
		MailException error = await Assert.ThrowsAsync<MailException>(() => e.QueryDomainNameAsync(new string('a', 300)));
		Assert.Equal(102, error.GetErrorCode());
		lock (l.Done) Assert.Equal(new[] { "1:0", "2:102" }, l.Done);
	}
}
