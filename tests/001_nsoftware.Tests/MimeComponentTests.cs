using CertificateTools;
using nsoftware.IPWorks;
using Xunit;

// MIME: its engine MimeEngine with the component as listener, on a message of the test's own.
public class MimeComponentTests {
	[Fact]
	public void EncodesPartsAndDecodesThemBack() {
		var enc = new MimeEngine(null, new object());
		var text = new ContentPart(WebWiring.Raw.GetBytes("a = b \u00e9"));
		text.set_ContentType("text/plain; charset=\"iso-8859-1\""); text.set_Encoding(1);
		var bin = new ContentPart(new byte[] { 0, 1, 255, 13, 10 });
		bin.set_ContentType("application/octet-stream"); bin.set_Encoding(2); bin.set_FileName("d.bin");
		enc._cJc().Add(text); enc._cJc().Add(bin);
		enc._zde();
		MimeEngine dec = WebWiring.Wire(out MIME mime, (c, sync) => new MimeEngine(c, sync));
		string headers = "";
		mime.OnHeader += (s, e) => headers += e.PartIndex + e.Field + ";";
		dec._YaG(enc._zxE()); dec._Oli(enc._oC()); dec._amc();
		Assert.Contains("1Content-Disposition;", headers);
		Assert.Equal("a = b \u00e9", WebWiring.Raw.GetString(dec._MDd(0)));
		Assert.Equal(new byte[] { 0, 1, 255, 13, 10 }, dec._MDd(1));
	}

	[Fact]
	public void MultipartWithoutBoundaryFails() {
		MimeEngine dec = WebWiring.Wire(out MIME mime, (c, sync) => new MimeEngine(c, sync));
		dec._YaG("Content-Type: multipart/mixed\r\n"); dec._Oli(WebWiring.Raw.GetBytes("x"));
		Assert.Equal(282, Assert.Throws<NativeException>(() => dec._amc()).GetCode());
	}
}
