using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TlsHandshake;
using Xunit;

// The asynchronous NetCode component's engine (created in its constructor, behind the licence check).
public class AsyncNetCodeTests {
	class Sink : INetCodeComponent {
		public int Last = -1;
		public Task FireError(int errorCode, string description, CancellationToken cancellationToken) { return Task.CompletedTask; }
		public Task FireProgress(int percentDone, CancellationToken cancellationToken) { Last = percentDone; return Task.CompletedTask; }
	}

	[Fact]
	public async Task EncodesWithProgress() {
		Sink sink = new Sink();
		Base64Armor engine = new Base64Armor(sink, null);
		engine.SetFormat(1); // Base64
		engine.SetDecodedData(Encoding.ASCII.GetBytes("hello world"));
		await engine.EncodeAsync();
		Assert.Equal(100, sink.Last);
		Assert.Equal("aGVsbG8gd29ybGQ=", Encoding.ASCII.GetString(engine.GetEncodedData()));
	}

	[Fact]
	public async Task DecodingMalformedHexFails() {
		Base64Armor engine = new Base64Armor(new Sink(), null);
		engine.SetFormat(8); // hex
		engine.SetEncodedData(Encoding.ASCII.GetBytes("6z"));
		await Assert.ThrowsAsync<MailException>(() => engine.DecodeAsync());
	}
}
