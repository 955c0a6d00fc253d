using System.Text;
using CertificateTools;
using nsoftware.IPWorks;
using Xunit;

// NetCode: its engine AuthBuffer with the component as listener.
public class NetCodeComponentTests {
	[Fact]
	public void EncodesAndDecodesWithProgress() {
		AuthBuffer engine = WebWiring.Wire(out NetCode netCode, (c, sync) => new AuthBuffer(c, sync));
		int last = -1;
		netCode.OnProgress += (s, e) => last = e.PercentDone;
		engine.SetFormat(1); // Base64; 8 below is hex
		engine.SetDecodedData(Encoding.ASCII.GetBytes("hello world"));
		engine.Encode();
		Assert.Equal(100, last);
		Assert.Equal("aGVsbG8gd29ybGQ=", Encoding.ASCII.GetString(engine.GetEncodedData()));
		engine.SetFormat(8);
		engine.SetEncodedData(Encoding.ASCII.GetBytes("68690a"));
		engine.Decode();
		Assert.Equal("hi\n", Encoding.ASCII.GetString(engine.GetDecodedData()));
	}

	[Fact]
	public void DecodingMalformedInputFails() {
		AuthBuffer engine = WebWiring.Wire(out NetCode netCode, (c, sync) => new AuthBuffer(c, sync));
		engine.SetFormat(8);
		engine.SetEncodedData(Encoding.ASCII.GetBytes("6z"));
		Assert.Throws<NativeException>(() => engine.Decode());
	}
}
