using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TlsHandshake;
using Xunit;

// The asynchronous JSON component's engine (created in its constructor, behind the licence check).
public class AsyncJsonTests {
	class Sink : IJsonEventHost {
		public List<string> Elements = new List<string>();
		public int Errors;
		public Task FireCharacters(string text, CancellationToken t) { return Task.CompletedTask; }
		public Task FireEndDocument(CancellationToken t) { return Task.CompletedTask; }
		public Task FireEndElement(string element, CancellationToken t) { return Task.CompletedTask; }
		public Task FireError(int code, string description, CancellationToken t) { Errors++; return Task.CompletedTask; }
		public Task FireIgnorableWhitespace(string text, CancellationToken t) { return Task.CompletedTask; }
		public Task FireJSON(string text, CancellationToken t) { return Task.CompletedTask; }
		public Task FireStartDocument(CancellationToken t) { return Task.CompletedTask; }
		public Task FireStartElement(string element, CancellationToken t) { Elements.Add(element); return Task.CompletedTask; }
	}

	[Fact]
	public async Task ParsesReadsByPathAndWrites() {
		Sink sink = new Sink();
		AsyncJsonEngine engine = new AsyncJsonEngine(sink, new object());
		engine.SetInputData("{\"store\":{\"books\":[{\"title\":\"A\"},{\"title\":\"B\",\"price\":7.5}]}}");
		await engine.ParseAsync();
		Assert.Contains("price", sink.Elements);
		engine.SetXPath("/json/store/books/[2]/title");
		Assert.Equal("B", engine.GetXText());
		Assert.True(await engine.HasXPathAsync("/json/store/books/[2]/price"));

		await engine.StartObjectAsync();
		await engine.PutPropertyAsync("n", "1", 3);
		await engine.PutPropertyAsync("s", "x", 2);
		await engine.EndObjectAsync();
		Assert.Equal("{\"n\":1,\"s\":\"x\"}", engine.GetOutputData().Replace(" ", ""));
	}

	[Fact]
	public async Task MalformedDocumentFails() {
		Sink sink = new Sink();
		AsyncJsonEngine engine = new AsyncJsonEngine(sink, new object());
		engine.SetInputData("{\"a\":[1,2}");
		await Assert.ThrowsAsync<MailException>(() => engine.ParseAsync());
		Assert.Equal(1, sink.Errors);
	}
}
