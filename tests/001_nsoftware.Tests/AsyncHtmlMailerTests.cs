using System;
using System.IO;
using System.Threading.Tasks;
using nsoftware.async.BribeNex;
using TlsHandshake;
using Xunit;

// The asynchronous HTMLMailer's engine (AsyncHtmlMailerEngine over the built MimeMailer2), created as the component's
// constructor creates it, sending through the SMTP stand-in on 127.0.0.1.
public class AsyncHtmlMailerTests {
  static AsyncHtmlMailerEngine Engine(int port) {
    AsyncHtmlMailerEngine e = new AsyncHtmlMailerEngine(LoopbackPeer.Component<HTMLMailer>(), null);
    e.SetParseHtml(true);                                                  // as the constructor sets it
    e.SetRawBody("127.0.0.1"); e.SetBufferSize2(port); e.SetTimeout8(10); // MailServer, MailPort, Timeout
    e.SetFrom("ann@example.com"); e.SetTo("bob@example.com");
    return e;
  }

  [Fact]
  public async Task EmbedsImageAsRelatedPart() {
    string img = Path.Combine(Path.GetTempPath(), "a11pic" + Guid.NewGuid().ToString("N") + ".png");
    File.WriteAllBytes(img, new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
    try {
      LoopbackPeer peer = SmtpPeer.Start();
      AsyncHtmlMailerEngine e = Engine(peer.Port);
      e.SetMessageHtml("<html><body><p>Hi there</p><img src=\"" + img + "\"></body></html>"); // MessageHTML
      await e.SendMessageAsync();                                                              // Send
      string log;
      lock (peer.Log) log = peer.Log.ToString();
      Assert.Contains("multipart/related", log);
      Assert.Contains("<img src=3D\"cid:", log);
      Assert.Contains(Convert.ToBase64String(File.ReadAllBytes(img)), log);
      Assert.Contains("QUIT\n", log);
    } finally { File.Delete(img); }
  }

  [Fact]
  public async Task MissingImageFileThrows() {
    AsyncHtmlMailerEngine e = Engine(1); // the message is built before any connection
    e.SetMessageHtml("<p>x</p><img src=\"/nonexistent/a11/none.png\">");
    Assert.Contains("does not exist", (await Assert.ThrowsAsync<MailException>(() => e.SendMessageAsync())).Message);
  }
}
