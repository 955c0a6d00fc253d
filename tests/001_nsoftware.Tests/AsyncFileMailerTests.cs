using System;
using System.IO;
using System.Threading.Tasks;
using nsoftware.async.IPWorks;
using TlsHandshake;
using Xunit;

// The asynchronous FileMailer's engine (AsyncFileMailerEngine over the built MimeMailer), created as the component's
// constructor creates it, with the component as its listener, sending through the SMTP stand-in on 127.0.0.1.
public class AsyncFileMailerTests {
  static AsyncFileMailerEngine Engine(int port, FileMailer c) {
    AsyncFileMailerEngine e = new AsyncFileMailerEngine(c, null);
    LoopbackPeer.SetField(c, "obj", e);
    LoopbackPeer.SetField(c, "objLock", new AsyncReentrantLock());
    e.SetRawBody("127.0.0.1"); e.SetBufferSize2(port); e.SetTimeout8(10); // MailServer, MailPort, Timeout
    e.SetFrom("ann@example.com"); e.SetTo("bob@example.com"); e.SetSubject("hello");
    return e;
  }

  [Fact]
  public async Task SendsAttachmentAndTracesCommands() {
    string file = Path.Combine(Path.GetTempPath(), "a11fm" + Guid.NewGuid().ToString("N") + ".bin");
    File.WriteAllBytes(file, new byte[] { 0, 1, 2, 200, 13, 10 });
    try {
      LoopbackPeer peer = SmtpPeer.Start();
      FileMailer c = LoopbackPeer.Component<FileMailer>();
      int traced = 0;
      c.OnPITrail += (s, a) => { traced++; return Task.CompletedTask; };
      AsyncFileMailerEngine e = Engine(peer.Port, c);
      e.SetBodyString("see the file");            // MessageText
      await e.AddAttachmentByNameAsync(file);     // AddAttachment
      await e.SendMessageAsync();                 // Send
      string log;
      lock (peer.Log) log = peer.Log.ToString();
      Assert.Contains("RCPT TO:<bob@example.com>\n", log);
      Assert.Contains("filename=\"" + Path.GetFileName(file) + "\"", log);
      Assert.Contains(Convert.ToBase64String(File.ReadAllBytes(file)), log);
      Assert.True(traced > 0);
    } finally { File.Delete(file); }
  }

  [Fact]
  public async Task RejectedRecipientThrows() {
    LoopbackPeer peer = SmtpPeer.Start(l => l.StartsWith("RCPT") ? "550 no such user\r\n" : null);
    AsyncFileMailerEngine e = Engine(peer.Port, LoopbackPeer.Component<FileMailer>());
    e.SetBodyString("x");
    Assert.Contains("no such user", (await Assert.ThrowsAsync<MailException>(() => e.SendMessageAsync())).Message);
  }
}
