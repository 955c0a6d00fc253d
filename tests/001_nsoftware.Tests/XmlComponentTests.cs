using CertificateTools;
using nsoftware.IPWorks;
using Xunit;

// XML: its engine with the component as listener, on documents of the test's own.
public class XmlComponentTests {
	[Fact]
	public void XmlFiresElementsAndNavigates() {
		XmlEngine engine = WebWiring.Wire(out XML xml, (c, sync) => new XmlEngine(c, sync));
		string seen = "";
		xml.OnStartElement += (s, e) => seen += "(" + e.Element;
		engine.SetInputData("<a><b id=\"1\">x</b></a>");
		engine.Parse();
		Assert.Equal("(a(b", seen);
		engine.SetXPath("/a/b");
		Assert.Equal("1", engine.GetAttr("id"));
		engine.SetInputData("<a><b></a>");
		Assert.Equal(201, Assert.Throws<NativeException>(() => engine.Parse()).GetCode());
	}

	[Fact]
	public void XmlAttributeRemoveReportsRemovedItem() {
		XmlEngine engine = WebWiring.Wire(out XML xml, (c, sync) => new XmlEngine(c, sync));
		engine.SetInputData("<a><b id=\"1\">x</b></a>");
		engine.Parse();
		engine.SetXPath("/a/b");
		XMLAttributeList attrs = xml.XAttributes;
		Assert.True(attrs.Remove(attrs[0]));
		Assert.Equal(0, attrs.Count);
	}
}
