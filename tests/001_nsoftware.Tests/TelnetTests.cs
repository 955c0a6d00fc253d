using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CertificateTools;
using nsoftware.IPWorks;
using Xunit;

// Telnet's engine (TelnetClient), created as the component creates it, against a telnet stand-in on 127.0.0.1.
public class TelnetTests {
  static TelnetClient Engine(Telnet telnet, int port) {
    TelnetClient e = new TelnetClient(telnet, new object());
    LoopbackPeer.SetField(telnet, "obj", e);
    e.SetSslStartMode(3); e.SetTimeout(10); e.SetRemoteHost("127.0.0.1"); e.SetRemotePort(port);
    return e;
  }

  [Fact]
  public void ConnectNegotiatesOptionAndReadsBanner() {
    TcpListener l = new TcpListener(IPAddress.Loopback, 0); l.Start();
    byte[] reply = new byte[3];
    Thread peer = new Thread(() => {
      using (TcpClient c = l.AcceptTcpClient()) {
        c.ReceiveTimeout = 10000;
        byte[] hello = { 255, 253, 24, (byte)'h', (byte)'i', (byte)'\r', (byte)'\n' }; // IAC DO TERMINAL-TYPE, banner
        c.GetStream().Write(hello, 0, hello.Length);
        for (int n = 0; n < 3; ) n += c.GetStream().Read(reply, n, 3 - n);
      }
      l.Stop();
    }) { IsBackground = true };
    peer.Start();
    Telnet telnet = LoopbackPeer.Component<Telnet>();
    TelnetClient e = Engine(telnet, ((IPEndPoint)l.LocalEndpoint).Port);
    int option = -1; StringBuilder text = new StringBuilder();
    telnet.OnDo += (s, a) => { option = a.OptionCode; e.SendWont(a.OptionCode); };
    telnet.OnDataIn += (s, a) => text.Append(Encoding.ASCII.GetString(a.TextB));
    e.LoginWithPassword();
    for (int i = 0; i < 500 && text.ToString() != "hi\r\n"; i++) { e.DoEvents(); Thread.Sleep(10); }
    Assert.Equal(24, option);
    Assert.Equal("hi\r\n", text.ToString());
    Assert.True(peer.Join(10000));
    Assert.Equal(new byte[] { 255, 252, 24 }, reply); // IAC WONT TERMINAL-TYPE
    e.Disconnect();
  }

  [Fact]
  public void RefusedConnectionReportsConnectedError() {
    TcpListener l = new TcpListener(IPAddress.Loopback, 0); l.Start();
    int port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
    Telnet telnet = LoopbackPeer.Component<Telnet>();
    TelnetClient e = Engine(telnet, port);
    int status = 0;
    telnet.OnConnected += (s, a) => status = a.StatusCode;
    e.LoginWithPassword();
    Assert.Equal(10061, status);
    Assert.False(e.IsConnected());
  }
}
