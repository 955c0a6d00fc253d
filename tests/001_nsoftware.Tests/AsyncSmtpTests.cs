using System.Threading.Tasks;
using nsoftware.async.IPWorks;
using TlsHandshake;
using Xunit;

// The asynchronous SMTP's engine (ActionRunner, which the component creates in its constructor behind the licence
// check) with the component as its listener, against the SMTP stand-in on 127.0.0.1.
public class AsyncSmtpTests {
  static ActionRunner Runner(LoopbackPeer peer) {
    ActionRunner r = new ActionRunner(LoopbackPeer.Component<SMTP>(), null);
    r.SetRawBody("127.0.0.1"); // MailServer
    r.SetRemotePort(peer.Port);
    r.SetTimeout8(10);
    r.SetFrom("Ann <ann@example.org>");
    r.SetTo("bob@example.org");
    return r;
  }

  [Fact]
  public async Task SendsMessageWithDotStuffing() {
    LoopbackPeer peer = SmtpPeer.Start();
    ActionRunner r = Runner(peer);
    r.SetSubject("Hello");
    r.SetBodyString("first\r\n.second");
    await r.SendMessageAsync(); // SMTP.Send
    string log;
    lock (peer.Log) log = peer.Log.ToString();
    Assert.Contains("MAIL FROM:<ann@example.org>\n", log);
    Assert.Contains("RCPT TO:<bob@example.org>\n", log);
    Assert.Contains("Subject: Hello\n", log);
    Assert.Contains("\n..second\n", log);
    Assert.Contains("QUIT\n", log);
  }

  [Fact]
  public async Task RejectedSenderThrows() {
    LoopbackPeer peer = SmtpPeer.Start(l => l.StartsWith("MAIL") ? "553 sender refused\r\n" : null);
    ActionRunner r = Runner(peer);
    MailException e = await Assert.ThrowsAsync<MailException>(() => r.SendMessageAsync());
    Assert.Contains("553 sender refused", e.Message);
  }
}
