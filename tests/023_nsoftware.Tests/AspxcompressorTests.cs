using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Hosting;
using nsoftware.RalnoLor;
using Xunit;

// The component's licence check refuses, so the tests drive the engine it creates (AspxcompressorEngine) in a
// request that the test makes: a worker request that accepts gzip and deflate and keeps what is sent.
public class AspxcompressorTests
{
    private sealed class Worker : SimpleWorkerRequest
    {
        public readonly MemoryStream Sent = new MemoryStream();
        public string Encoding;
        public Worker() : base("/app", Path.GetTempPath(), "page.aspx", "", new StringWriter()) {}
        public override string GetKnownRequestHeader(int index) => index == HeaderAcceptEncoding ? "gzip, deflate" : base.GetKnownRequestHeader(index);
        public override void SendKnownResponseHeader(int index, string value) { if (index == HeaderContentEncoding) Encoding = value; }
        public override void SendUnknownResponseHeader(string name, string value) { if (name == "Content-Encoding") Encoding = value; }
        public override void SendResponseFromMemory(byte[] data, int length) => Sent.Write(data, 0, length);
        public override void SendResponseFromMemory(IntPtr data, int length)
        {
            var copy = new byte[length];
            System.Runtime.InteropServices.Marshal.Copy(data, copy, 0, length);
            Sent.Write(copy, 0, length);
        }
    }

    [Theory]
    [InlineData(AspxcompressorCompressionFormats.cfDefault, "deflate")]
    [InlineData(AspxcompressorCompressionFormats.cfGzip, "gzip")]
    public void CompressesTheResponseAsTheBrowserAccepts(AspxcompressorCompressionFormats format, string expected)
    {
        string page = string.Concat(System.Linq.Enumerable.Repeat("<p>Hello from the page.</p>", 100));
        var worker = new Worker();
        var context = new HttpContext(worker);
        var engine = new nsoftware.core.AspxcompressorEngine(null, null);
        engine.SetCompressionFormat((int)format);
        HttpContext.Current = context;
        try
        {
            engine.OnInit(EventArgs.Empty);
            context.Response.Write(page);
            typeof(HttpResponse).GetMethod("Flush", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(bool) }, null).Invoke(context.Response, new object[] { true });
        }
        finally
        {
            HttpContext.Current = null;
        }
        Assert.True(engine.GetBrowserAcceptsDeflate() && engine.GetBrowserAcceptsGzip());
        Assert.Equal(expected, worker.Encoding);
        byte[] sent = worker.Sent.ToArray();
        Assert.True(sent.Length < page.Length / 10);
        var body = new MemoryStream(sent);
        if (expected == "deflate") body.Position = 2; // zlib header; the Adler-32 trailer follows the deflate data
        using (Stream inflate = expected == "gzip" ? (Stream)new GZipStream(body, CompressionMode.Decompress) : new DeflateStream(body, CompressionMode.Decompress))
        using (var reader = new StreamReader(inflate, Encoding.UTF8))
            Assert.Equal(page, reader.ReadToEnd());
    }

    [Fact]
    public void ComponentRefusesWithoutALicence()
    {
        Assert.Throws<LicenseException>(() => new Aspxcompressor());
    }
}
