using System.Text;
using System.Threading.Tasks;
using nsoftware.async.IPWorks;
using TlsHandshake;
using Xunit;

// The asynchronous SMPP's engine (AsyncSmppEngine over the built SmppClient), created as the component's constructor
// creates it, against the SMPP stand-in on 127.0.0.1 (SmppPeer in SmtpPeer.cs).
public class AsyncSmppTests {
  static async Task<AsyncSmppEngine> Engine(SmppPeer peer) {
    AsyncSmppEngine e = new AsyncSmppEngine(LoopbackPeer.Component<SMPP>(), null);
    e.SetBindAddress("127.0.0.1"); e.SetTimeout6(peer.Port); e.SetTimeout8(10); e.SetSmppVersion(1); // SMPPServer, SMPPPort
    e.SetServerHost("12345");                  // SenderAddress
    await e.SendPduAsync(0, "67890");          // AddRecipient
    await e.BindAsync("user", "secret");       // ConnectTo
    return e;
  }

  [Fact]
  public async Task BindsAndSubmitsMessage() {
    SmppPeer peer = new SmppPeer();
    AsyncSmppEngine e = await Engine(peer);
    Assert.Equal("m1", await e.ReadStringAsync("hello sms")); // SendMessage
    await e.CloseAsync4();                                     // Disconnect
    Assert.Equal(new[] { 9, 4, 6 }, peer.Commands);
    Assert.StartsWith("user\0secret\0", Encoding.ASCII.GetString(peer.Bodies[0]));
    Assert.EndsWith("\u0009hello sms", Encoding.ASCII.GetString(peer.Bodies[1]));
  }

  [Fact]
  public async Task NonZeroStatusThrows() {
    AsyncSmppEngine e = await Engine(new SmppPeer(cmd => cmd == 4 ? 0x45 : 0));
    Assert.Contains("submit operation failed", (await Assert.ThrowsAsync<MailException>(() => e.ReadStringAsync("x"))).Message);
  }
}
