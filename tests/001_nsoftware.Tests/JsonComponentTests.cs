using CertificateTools;
using nsoftware.IPWorks;
using Xunit;

// JSON: its engine with the component as listener, on documents of the test's own.
public class JsonComponentTests {
	[Fact]
	public void JsonFiresElementsAndNavigates() {
		JsonEngine engine = WebWiring.Wire(out JSON json, (c, sync) => new JsonEngine(c, sync));
		string seen = "";
		json.OnStartElement += (s, e) => seen += "(" + e.Element;
		engine.SetInputData("{\"a\":{\"b\":[1,\"two\"]}}");
		engine.Parse();
		Assert.StartsWith("(json(a(b", seen);
		engine.SetXPath("/json/a/b/[2]");
		Assert.Equal("two", engine.GetXText());
		engine.SetInputData("{\"a\":1,}");
		Assert.Equal(204, Assert.Throws<NativeException>(() => engine.Parse()).GetCode());
	}

	[Fact]
	public void InsertBeforeThenRemoveKeepsTheInsertedValue() {
		JsonEngine engine = WebWiring.Wire(out JSON json, (c, sync) => new JsonEngine(c, sync));
		engine.SetInputData("{\"a\":[1,2,3]}");
		engine.Parse();
		engine.SetXPath("/json/a/[2]");
		engine.InsertValue("9", 3, 0);
		engine.SetXPath("/json/a/[3]");
		Assert.Equal("2", engine.GetXText());
		engine.Remove();
		engine.SetXPath("/json/a");
		Assert.Equal("[1,9,3]", engine.GetXSubTree());
	}
}
