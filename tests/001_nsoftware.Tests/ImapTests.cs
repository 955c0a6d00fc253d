using CertificateTools;
using nsoftware.IPWorks;
using Xunit;

// IMAP's engine (ImapClient), created as the component creates it, against an IMAP peer on 127.0.0.1 that answers
// each tagged command with a tagged reply.
public class ImapTests {
  static ImapClient Engine(LoopbackPeer peer, IMAP imap) {
    ImapClient e = new ImapClient(imap, new object());
    LoopbackPeer.SetField(imap, "obj", e);
    e.SetHostName("127.0.0.1"); e.SetPort(peer.Port); e.SetUserName("ann"); e.SetPassword("pw"); e.SetTimeout(10);
    return e;
  }
  static string Reply(string line, string loginStatus) {
    string tag = line.Split(' ')[0], verb = line.Split(' ')[1].ToUpperInvariant();
    if (verb == "LOGIN") return tag + " " + loginStatus + "\r\n";
    if (verb == "SELECT") return "* 3 EXISTS\r\n* 0 RECENT\r\n" + tag + " OK [READ-WRITE] done\r\n";
    return verb == "LOGOUT" ? "* BYE\r\n" + tag + " OK\r\n" : tag + " OK done\r\n";
  }

  [Fact]
  public void LogsInAndSelectsMailbox() {
    LoopbackPeer peer = new LoopbackPeer("* OK ready\r\n", l => Reply(l, "OK logged in"));
    ImapClient e = Engine(peer, LoopbackPeer.Component<IMAP>());
    e.SetMailbox("INBOX");
    e.OnConnected();
    e.Select();
    Assert.Equal(3, e.GetMessageCount());
    Assert.Contains("1 LOGIN \"ann\" \"pw\"\n2 SELECT \"INBOX\"\n", peer.Log.ToString());
  }

  [Fact]
  public void RefusedLoginThrows() {
    LoopbackPeer peer = new LoopbackPeer("* OK ready\r\n", l => Reply(l, "NO bad password"));
    ImapClient e = Engine(peer, LoopbackPeer.Component<IMAP>());
    Assert.Contains("bad password", Assert.Throws<NativeException>(() => e.OnConnected()).Message);
  }
}
