using System;
using System.IO;
using Asn1Support;
using CertificateTools;
using nsoftware.IPWorks;
using Xunit;

public class RuntimeTests {
	[Fact]
	public void TextCrossesStreamAndBufferInNamedCharset() {
		var ms = new MemoryStream();
		ByteStream bs = ByteStream.FromStream(ms);
		bs.WriteString("héllo");
		bs.WriteBytes(EncodingHelper.ToBytes("é", "iso-8859-1"));
		bs.Flush();
		byte[] raw = ms.ToArray();
		Assert.Equal(7, raw.Length);
		var tb = new Asn1Support.TextBuffer();
		tb.AppendByteRange(raw, 0, 6).AppendString(EncodingHelper.ToText(new[] { raw[6] }, "iso-8859-1"));
		Assert.Equal("hélloé", tb.ToText());
		Assert.Equal("", EncodingHelper.ToText(null, "utf-8"));
	}

	[Fact]
	public void EngineErrorSurfacesWithCodeAndCauseUnwrapped() {
		var cause = new IOException("peer reset");
		var native = new NativeException(new NativeException(cause, 301, "inner"), 302, "Timeout");
		var ex = new IPWorksException(native, "HTTP");
		Assert.Equal(302, ex.Code);
		Assert.Equal("Timeout", ex.Message);
		Assert.Same(cause, ex.InnerException);
		Assert.Equal("HTTP", ex.Source);
	}

	[Fact]
	public void RemainingLengthOfStreamThatCannotSeekIsZero() {
		var stream = new System.IO.Compression.DeflateStream(new MemoryStream(), System.IO.Compression.CompressionMode.Decompress);
		Assert.Equal(0L, TlsHandshake.NetworkHelpers.GetRemainingLength(Common.StreamAdapter.Wrap(stream)));
	}
}
