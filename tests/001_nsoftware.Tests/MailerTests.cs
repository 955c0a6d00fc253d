using System;
using System.IO;
using CertificateTools;
using nsoftware.BribeNex;
using nsoftware.IPWorks;
using Xunit;

// FileMailer's engine (MimeMailer) and HTMLMailer's (MimeMailer2), created as the components create them,
// sending through the SMTP stand-in on 127.0.0.1.
public class MailerTests {
  static T Setup<T>(T e, int port) where T : SmtpMailer {
    e.LoadFromFile("127.0.0.1"); e.SetServerPort(port); e.SetTimeout(10);
    e.SetFrom("ann@example.com"); e.SetTo("bob@example.com"); e.SetSubject("hello");
    return e;
  }
  static MimeMailer FileMailerEngine(int port) {
    FileMailer c = LoopbackPeer.Component<FileMailer>();
    MimeMailer e = new MimeMailer(c, new object());
    LoopbackPeer.SetField(c, "obj", e);
    return Setup(e, port);
  }

  static MimeMailer2 HtmlMailerEngine(int port) {
    HTMLMailer c = LoopbackPeer.Component<HTMLMailer>();
    MimeMailer2 e = new MimeMailer2(c, new object());
    LoopbackPeer.SetField(c, "obj", e);
    Setup(e, port).SetHtmlFilterEnabled(true);
    return e;
  }

  [Fact]
  public void FileMailerSendsAttachment() {
    string file = Path.Combine(Path.GetTempPath(), "h2data" + Guid.NewGuid().ToString("N") + ".bin");
    File.WriteAllBytes(file, new byte[] { 0, 1, 2, 200, 13, 10 });
    try {
      LoopbackPeer peer = SmtpPeer.Start();
      MimeMailer e = FileMailerEngine(peer.Port);
      e.SetMessageText("see the file");
      e.AttachFile(file);
      e.SendMessage();
      string log = peer.Log.ToString();
      Assert.Contains("MAIL FROM:<ann@example.com>", log);
      Assert.Contains("RCPT TO:<bob@example.com>", log);
      Assert.Contains("multipart/mixed", log);
      Assert.Contains("see the file", log);
      Assert.Contains("filename=\"" + Path.GetFileName(file) + "\"", log);
      Assert.Contains("Content-Transfer-Encoding: base64\n\n" + Convert.ToBase64String(File.ReadAllBytes(file)), log);
    } finally { File.Delete(file); }
  }

  [Fact]
  public void FileMailerRejectedRecipientThrows() {
    LoopbackPeer peer = SmtpPeer.Start(l => l.StartsWith("RCPT") ? "550 no such user\r\n" : null);
    MimeMailer e = FileMailerEngine(peer.Port);
    e.SetMessageText("x");
    Assert.Contains("no such user", Assert.Throws<NativeException>(() => e.SendMessage()).Message);
  }

  [Fact]
  public void HtmlMailerEmbedsImageAsRelatedPart() {
    string img = Path.Combine(Path.GetTempPath(), "h2pic" + Guid.NewGuid().ToString("N") + ".png");
    File.WriteAllBytes(img, new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
    try {
      LoopbackPeer peer = SmtpPeer.Start();
      MimeMailer2 e = HtmlMailerEngine(peer.Port);
      e.SetBodyHtml("<html><body><p>Hi there</p><img src=\"" + img + "\"></body></html>");
      e.SendMessage();
      string log = peer.Log.ToString();
      Assert.Contains("multipart/related", log);
      Assert.Contains("multipart/alternative", log);
      Assert.Contains("<img src=3D\"cid:", log);
      Assert.Contains("Content-ID: <", log);
      Assert.Contains(Convert.ToBase64String(File.ReadAllBytes(img)), log);
    } finally { File.Delete(img); }
  }

  [Fact]
  public void HtmlMailerMissingImageFileThrows() {
    MimeMailer2 e = HtmlMailerEngine(1); // the message is built before any connection
    e.SetBodyHtml("<p>x</p><img src=\"/nonexistent/h2/none.png\">");
    Assert.Contains("does not exist", Assert.Throws<NativeException>(() => e.SendMessage()).Message);
  }
}
