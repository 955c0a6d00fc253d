using System.IO;
using ibe160C;
using Xunit;

// Drives Htmlmailer's engine HtmlMailerEngine the way the component wires it (HtmlMailerEngine(owner, syncObj), the
// constructor's defaults, then the properties and Send) against a mail peer on 127.0.0.1.
public class HtmlmailerTests {
    private static string Send(System.Action<HtmlMailerEngine> compose) {
        var (port, sent) = As1senderTests.Peer("220 hi", "250 hello", "250 ok", "250 ok", "250 queued", "221 bye");
        var engine = new HtmlMailerEngine(null, new object());
        engine.SetAuthMechanism(0); engine.SetMessageHTML(""); engine.SetMessageText(""); engine.SetParseHTML(true); engine.SetSSLStartMode(3); engine.SetTimeout(10);
        engine.SetMailServer("127.0.0.1"); engine.SetMailPort(port); engine.SetFrom("a@partnera.test"); engine.SetSendTo("b@partnerb.test");
        compose(engine);
        engine.Send();
        return sent.Result;
    }

    [Fact]
    public void SendsTheHtmlWithItsTextImageAndAnAttachment() {
        string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".edi"), image = Path.ChangeExtension(file, ".png");
        File.WriteAllText(file, "ISA*00*...~");
        File.WriteAllText(image, "PNG");
        try {
            string mail = Send(e => { e.SetMessageHTML("<p>Order <b>PO123</b></p><img src=\"" + image + "\">"); e.AddAttachment(file); });
            Assert.Contains("MIME-Version: 1.0\nContent-Type: multipart/mixed;", mail);
            Assert.Contains("Content-Type: text/plain; charset=\"utf-8\"\n\nOrder PO123\n", mail);
            Assert.Contains("Content-Type: text/html; charset=\"utf-8\"\n\n<p>Order <b>PO123</b></p><img src=\"cid:image1\">\n", mail);
            Assert.Contains("Content-Type: image/png\nContent-Transfer-Encoding: base64\nContent-ID: <image1>\n\nUE5H\n", mail);
            Assert.Contains("Content-Disposition: attachment; filename=\"" + Path.GetFileName(file) + "\"\n\nSVNBKjAwKi4uLn4=\n", mail);
        } finally { File.Delete(file); File.Delete(image); }
    }

    [Fact]
    public void TextKeptAsSetWhenHtmlIsNotParsed() {
        string mail = Send(e => { e.SetParseHTML(false); e.SetMessageText("Plain"); e.SetMessageHTML("<i>Rich</i>"); });
        Assert.Contains("Content-Type: multipart/alternative;", mail);
        Assert.Contains("charset=\"utf-8\"\n\nPlain\n", mail);
    }
}
