using System.Text;
using CertificateTools;
using nsoftware.IPWorks;
using Xunit;

// SMTP's engine (SmtpMailer) against the SMTP stand-in, SMPP's (SmppClient) against the SMPP stand-in, each created
// as its component creates it.
public class SmtpSmppTests {
  static SmtpMailer Smtp(LoopbackPeer peer) {
    SMTP c = LoopbackPeer.Component<SMTP>();
    SmtpMailer e = new SmtpMailer(c, new object());
    LoopbackPeer.SetField(c, "obj", e);
    e.LoadFromFile("127.0.0.1"); e.SetServerPort(peer.Port); e.SetTimeout(10);
    e.SetFrom("ann@example.com"); e.SetTo("bob@example.com"); e.SetSubject("hi");
    return e;
  }
  static SmppClient Smpp(SmppPeer peer) {
    SMPP c = LoopbackPeer.Component<SMPP>();
    SmppClient e = new SmppClient(c, new object());
    LoopbackPeer.SetField(c, "obj", e);
    e.SetSmppServer("127.0.0.1"); e.SetSystemIdValue(peer.Port); e.SetRetryCount(10); e.SetSmppVersion(1);
    e.SetSourceHost("12345"); e.AddRecipientWithType(0, "67890");
    return e;
  }

  [Fact]
  public void SmtpSendsMessageWithDotStuffing() {
    LoopbackPeer peer = SmtpPeer.Start();
    SmtpMailer e = Smtp(peer);
    e.SetMessageText("line one\r\n.dot line");
    e.SendMessage();
    string log = peer.Log.ToString();
    Assert.Contains("MAIL FROM:<ann@example.com>\nRCPT TO:<bob@example.com>\nDATA\n", log);
    Assert.Contains("Subject: hi\n", log);
    Assert.Contains("\nline one\n..dot line\n.\nQUIT\n", log);
  }

  [Fact]
  public void SmtpRefusedSenderThrows() {
    LoopbackPeer peer = SmtpPeer.Start(l => l.StartsWith("MAIL") ? "553 sender refused\r\n" : null);
    Assert.Contains("sender refused", Assert.Throws<NativeException>(() => Smtp(peer).SendMessage()).Message);
  }

  [Fact]
  public void SmtpResetHeadersDropsPreviousBody() {
    LoopbackPeer first = SmtpPeer.Start(), second = SmtpPeer.Start();
    SmtpMailer e = Smtp(first);
    e.SetMessageText("first body");
    e.SendMessage();
    e.ResetSession();                                      // SMTP.ResetHeaders
    e.SetServerPort(second.Port);
    e.SetFrom("ann@example.com"); e.SetTo("carl@example.com"); e.SetSubject("second");
    e.SendMessage();
    Assert.Contains("first body", first.Log.ToString());
    string log = second.Log.ToString();
    Assert.Contains("Subject: second\n", log);
    Assert.DoesNotContain("first body", log);
  }

  [Fact]
  public void SmppBindsAndSubmitsMessage() {
    SmppPeer peer = new SmppPeer();
    SmppClient e = Smpp(peer);
    e.Connect("user", "secret");
    Assert.Equal("m1", e.BuildMessageText("hello sms"));
    e.Disconnect();
    Assert.Equal(new[] { 9, 4, 6 }, peer.Commands);
    Assert.StartsWith("user\0secret\0", Encoding.ASCII.GetString(peer.Bodies[0]));
    string submit = Encoding.ASCII.GetString(peer.Bodies[1]);
    Assert.Contains("12345\0", submit);
    Assert.Contains("67890\0", submit);
    Assert.EndsWith("\u0009hello sms", submit);
  }

  [Fact]
  public void SmppNonZeroStatusThrows() {
    SmppClient e = Smpp(new SmppPeer(cmd => cmd == 4 ? 0x45 : 0));
    e.Connect("user", "secret");
    Assert.Contains("submit operation failed", Assert.Throws<NativeException>(() => e.BuildMessageText("x")).Message);
  }

  [Fact]
  public void SmppSplitKeepsTheWholeText() {
    SMPP c = LoopbackPeer.Component<SMPP>();               // only builds the parts: no connection
    SmppClient e = new SmppClient(c, new object());
    LoopbackPeer.SetField(c, "obj", e);
    string text = new string('a', 134) + new string('b', 16);
    string[] parts = e.Config("DoSplitLargeMessages=" + text).Split(';');   // SMPP.Config
    Assert.Equal(2, parts.Length);
    Assert.Equal(new string('b', 16), Encoding.ASCII.GetString(Hex(parts[1].Split(',')[1])));
  }
  static byte[] Hex(string s) {
    byte[] b = new byte[s.Length / 2];
    for (int i = 0; i < b.Length; i++) b[i] = System.Convert.ToByte(s.Substring(2 * i, 2), 16);
    return b;
  }
}
