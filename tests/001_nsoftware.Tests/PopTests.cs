using System;
using CertificateTools;
using nsoftware.IPWorks;
using Xunit;

// POP's engine (Pop3Client), created as the component creates it, against a POP3 peer on 127.0.0.1.
public class PopTests {
  static Pop3Client Engine(LoopbackPeer peer, POP pop) {
    Pop3Client e = new Pop3Client(pop, new object());
    LoopbackPeer.SetField(pop, "obj", e);
    e.SetHost("127.0.0.1"); e.SetPort(peer.Port); e.SetUserName("ann"); e.SetPassword("pw"); e.SetTimeout(10);
    return e;
  }

  [Fact]
  public void LogsInCountsAndRetrievesMessage() {
    LoopbackPeer peer = new LoopbackPeer("+OK ready\r\n", l =>
      l.StartsWith("STAT") ? "+OK 1 40\r\n" :
      l.StartsWith("RETR") ? "+OK\r\nSubject: hi\r\n\r\nline one\r\n..dot\r\n.\r\n" : l == "QUIT" ? "+OK\r\n" : "+OK\r\n");
    POP pop = LoopbackPeer.Component<POP>();
    string subject = null;
    pop.OnHeader += (s, a) => { if (a.Field == "Subject") subject = a.Value; };
    Pop3Client e = Engine(peer, pop);
    e.Login();
    Assert.Equal(1, e.GetMessageCount());
    e.SetMessageIndex(1);
    e.RetrieveMessage();
    Assert.Equal("hi", subject);
    Assert.Equal("line one\r\n.dot\r\n", e.GetMessageText());
    e.Logout();
    Assert.Contains("USER ann\nPASS pw\nSTAT\nRETR 1\n", peer.Log.ToString());
  }

  [Fact]
  public void RefusedPasswordThrows() {
    LoopbackPeer peer = new LoopbackPeer("+OK ready\r\n", l => l.StartsWith("PASS") ? "-ERR bad password\r\n" : "+OK\r\n");
    Pop3Client e = Engine(peer, LoopbackPeer.Component<POP>());
    Assert.Contains("bad password", Assert.Throws<NativeException>(() => e.Login()).Message);
  }

  [Fact]
  public void FoldedHeaderPastMaxHeadersIsNotJoinedToAKeptOne() {
    LoopbackPeer peer = new LoopbackPeer("+OK ready\r\n", l =>
      l.StartsWith("STAT") ? "+OK 1 60\r\n" :
      l.StartsWith("RETR") ? "+OK\r\nSubject: hi\r\nTo: ann@example.com,\r\n bob@example.com\r\n\r\nbody\r\n.\r\n" : "+OK\r\n");
    Pop3Client e = Engine(peer, LoopbackPeer.Component<POP>());
    e.Config("MaxHeaders=1");                              // POP.Config
    e.Login();
    e.SetMessageIndex(1);
    e.RetrieveMessage();
    Assert.Equal("body\r\n", e.GetMessageText());
    Assert.Equal("Subject: hi\r\n", e.GetHeaderText());
    e.Logout();
  }
}
