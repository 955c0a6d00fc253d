using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CertificateTools;
using TlsHandshake;
using Xunit;

// The asynchronous MIME component's engine (created in its constructor, behind the licence check), on a message of the test's own.
public class AsyncMimeTests {
	static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

	class Sink : IMultipartEvents {
		public string Headers = "";
		public Task FireProgress(int percentDone, CancellationToken t) { return Task.CompletedTask; }
		public Task FireError(int errorCode, string description, CancellationToken t) { return Task.CompletedTask; }
		public Task FireHeader(int partIndex, string field, byte[] value, CancellationToken t) { Headers += partIndex + field + ";"; return Task.CompletedTask; }
	}

	[Fact]
	public async Task EncodesTwoPartsAndDecodesThemBack() {
		AsyncMimeEngine enc = new AsyncMimeEngine(new Sink(), new object());
		ContentPart text = new ContentPart(Latin1.GetBytes("a = b \u00e9"));
		text.set_ContentType("text/plain; charset=\"iso-8859-1\""); text.set_Encoding(1);
		ContentPart bin = new ContentPart(new byte[] { 0, 1, 255, 13, 10 });
		bin.set_ContentType("application/octet-stream"); bin.set_Encoding(2); bin.set_FileName("d.bin");
		enc.GetParts().Add(text); enc.GetParts().Add(bin);
		await enc.SaveMemoryAsync();

		Sink sink = new Sink();
		AsyncMimeEngine dec = new AsyncMimeEngine(sink, new object());
		dec.SetRootCharset(enc.GetRootCharset()); dec.SetRootBody(enc.GetRootBody());
		await dec.LoadMemoryAsync();
		Assert.Contains("1Content-Disposition;", sink.Headers);
		Assert.Equal("a = b \u00e9", Latin1.GetString(await dec.GetPartBodyAsync(0)));
		Assert.Equal(new byte[] { 0, 1, 255, 13, 10 }, await dec.GetPartBodyAsync(1));
	}

	[Fact]
	public async Task MultipartWithoutBoundaryFails() {
		AsyncMimeEngine dec = new AsyncMimeEngine(new Sink(), new object());
		dec.SetRootCharset("Content-Type: multipart/mixed\r\n"); dec.SetRootBody(Latin1.GetBytes("x"));
		Assert.Equal(282, (await Assert.ThrowsAsync<MailException>(() => dec.LoadMemoryAsync())).GetErrorCode());
	}
}
