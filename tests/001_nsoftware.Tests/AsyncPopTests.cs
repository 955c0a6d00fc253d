using System.Threading.Tasks;
using nsoftware.async.IPWorks;
using TlsHandshake;
using Xunit;

// The asynchronous POP's engine (AsyncPopEngine over the built Pop3Client), created as the component's constructor
// creates it, with the component as its listener, against a POP3 peer on 127.0.0.1.
public class AsyncPopTests {
  static AsyncPopEngine Engine(LoopbackPeer peer, POP pop) {
    AsyncPopEngine e = new AsyncPopEngine(pop, null);
    LoopbackPeer.SetField(pop, "obj", e);
    LoopbackPeer.SetField(pop, "objLock", new AsyncReentrantLock());
    e.SetServerName4("127.0.0.1"); e.SetPort(peer.Port); e.SetHost("ann"); e.SetPassword("pw"); e.SetTimeout8(10); // MailServer, MailPort, User
    return e;
  }

  [Fact]
  public async Task LogsInCountsAndRetrievesMessage() {
    LoopbackPeer peer = new LoopbackPeer("+OK ready\r\n", l =>
      l.StartsWith("STAT") ? "+OK 1 40\r\n" : l.StartsWith("RETR") ? "+OK\r\nSubject: hi\r\n\r\nline one\r\n..dot\r\n.\r\n" : "+OK\r\n");
    POP pop = LoopbackPeer.Component<POP>();
    string subject = null;
    pop.OnHeader += (s, a) => { if (a.Field == "Subject") subject = a.Value; return Task.CompletedTask; };
    AsyncPopEngine e = Engine(peer, pop);
    await e.ShutdownAsync2();                  // Connect
    Assert.Equal(1, e.GetPort());              // MessageCount
    e.ResetSession(1);                         // MessageNumber
    await e.StartTlsAsync();                   // Retrieve
    Assert.Equal("hi", subject);
    Assert.Equal("line one\r\n.dot\r\n", e.GetRawMessage()); // MessageText
    await e.CloseAsync4();                     // Disconnect
    Assert.Contains("USER ann\nPASS pw\nSTAT\nRETR 1\n", peer.Log.ToString());
  }

  [Fact]
  public async Task RefusedPasswordThrows() {
    LoopbackPeer peer = new LoopbackPeer("+OK ready\r\n", l => l.StartsWith("PASS") ? "-ERR bad password\r\n" : "+OK\r\n");
    AsyncPopEngine e = Engine(peer, LoopbackPeer.Component<POP>());
    Assert.Contains("bad password", (await Assert.ThrowsAsync<MailException>(() => e.ShutdownAsync2())).Message);
  }
}
