using System.Threading;
using System.Threading.Tasks;
using TlsHandshake;
using Xunit;

// The asynchronous XML component's engine (created in its constructor, behind the licence check), on documents of the test's own.
public class AsyncXmlTests {
	class Sink : EventSink2 {
		public string Seen = "";
		public Task FireCharacters(string text, CancellationToken t) { return Task.CompletedTask; }
		public Task FireComment(string text, CancellationToken t) { return Task.CompletedTask; }
		public Task FireEndElement(string nameSpace, string element, string QName, bool isEmpty, CancellationToken t) { Seen += ")"; return Task.CompletedTask; }
		public Task FireEndPrefixMapping(string prefix, CancellationToken t) { return Task.CompletedTask; }
		public Task FireError(int errorCode, string description, CancellationToken t) { return Task.CompletedTask; }
		public Task FireEvalEntity(string entity, string[] value, CancellationToken t) { return Task.CompletedTask; }
		public Task FireIgnorableWhitespace(string text, CancellationToken t) { return Task.CompletedTask; }
		public Task FireMeta(string text, CancellationToken t) { return Task.CompletedTask; }
		public Task FirePI(string text, CancellationToken t) { return Task.CompletedTask; }
		public Task FireSpecialSection(string sectionId, string text, CancellationToken t) { return Task.CompletedTask; }
		public Task FireStartElement(string nameSpace, string element, string QName, bool isEmpty, CancellationToken t) { Seen += "(" + element; return Task.CompletedTask; }
		public Task FireStartPrefixMapping(string prefix, string URI, CancellationToken t) { return Task.CompletedTask; }
		public Task FireXML(string text, CancellationToken t) { return Task.CompletedTask; }
	}

	[Fact]
	public async Task ParsesAndReadsByXPath() {
		Sink sink = new Sink();
		AsyncXmlEngine engine = new AsyncXmlEngine(sink, new object());
		engine.SetInputText("<a><b id=\"1\">x</b><b id=\"2\">y</b></a>");
		await engine.ReadInputAsync();
		Assert.Equal("(a(b)(b))", sink.Seen);
		engine.SetLocalName("/a/b[2]");
		Assert.Equal("y", engine.GetValue());
		Assert.Equal("2", await engine.LookupValueAsync("id"));
	}

	[Fact]
	public async Task MalformedDocumentFails() {
		AsyncXmlEngine engine = new AsyncXmlEngine(new Sink(), new object());
		engine.SetInputText("<a><b></a>");
		Assert.Equal(201, (await Assert.ThrowsAsync<MailException>(() => engine.ReadInputAsync())).GetErrorCode());
	}
}
