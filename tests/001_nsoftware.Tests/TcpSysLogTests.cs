using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using CertificateTools;
using nsoftware.IPWorks;
using Xunit;

using static NetworkComponentTests;

// TCPClient and SysLog (TCPClient's Connected args live in SysLog.cs) behind their licence check, as NetworkComponentTests.
public class TcpSysLogTests {
  [Fact]
  public void TcpClientExchangesLinesAndReportsRefusedConnection() {
    TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    listener.Start();
    int port = ((IPEndPoint)listener.LocalEndpoint).Port;
    new Thread(() => {
      try {
        using (TcpClient peer = listener.AcceptTcpClient()) {
          byte[] hello = Encoding.ASCII.GetBytes("READY\r\n");
          peer.GetStream().Write(hello, 0, hello.Length);
          System.IO.StreamReader r = new System.IO.StreamReader(peer.GetStream());
          byte[] answer = Encoding.ASCII.GetBytes(r.ReadLine().ToUpperInvariant() + "\r\n");
          peer.GetStream().Write(answer, 0, answer.Length);
          Thread.Sleep(500);
        }
      } catch (Exception) { }
    }) { IsBackground = true }.Start();
    TCPClient client = Component<TCPClient>((c, s) => new TcpSocketSession(c, s));
    TcpSocketSession e = Engine<TcpSocketSession>(client);
    StringBuilder got = new StringBuilder();
    client.OnDataIn += (o, a) => got.Append(a.Text);
    try {
      e.SetRetryCount(60); // as the constructor sets it: blocking calls
      e.SetCommandBuffer(new byte[] { 13, 10 }); // EOL: DataIn per line
      e.ConnectTo("127.0.0.1", port);
      Assert.True(e.IsConnected());
      e.SendLine("hello");
      for (int i = 0; i < 250 && got.Length < 10; i++) e.WaitShort(); // the component's DoEvents
      Assert.Equal("READYHELLO", got.ToString());
      e.Disconnect();
    } finally { listener.Stop(); }
    int status = 0;
    client.OnConnected += (o, a) => status = a.StatusCode;
    e.ConnectTo("127.0.0.1", port); // refused: Connected reports the socket error
    Assert.Equal(10061, status);
    Assert.False(e.IsConnected());
  }

  [Fact]
  public void SysLogSendsAndParsesMessageAndFlagsForeignPacket() {
    SysLog receiver = Component<SysLog>((c, s) => new SyslogClient(c, s));
    SyslogClient r = Engine<SyslogClient>(receiver);
    List<string> got = new List<string>();
    AutoResetEvent arrived = new AutoResetEvent(false);
    receiver.OnPacketIn += (o, a) => { got.Add(a.FacilityCode + "/" + a.SeverityCode + " " + a.Message + " " + a.Conforms); arrived.Set(); };
    r.SetLocalHost("127.0.0.1"); r.SetLocalPort(0); r.SetActive(true);
    SyslogClient w = new SyslogClient(Component<SysLog>((c, s) => null), new object());
    try {
      w.SetLocalHost("127.0.0.1"); w.SetLocalPort(0); w.SetRemoteHost("127.0.0.1"); w.SetRemotePort(r.GetLocalPort());
      w.SendMessage(1, 5, "disk ok");
      Assert.True(arrived.WaitOne(5000));
      using (UdpClient raw = new UdpClient("127.0.0.1", r.GetLocalPort())) raw.Send(new byte[] { 120, 121 }, 2);
      Assert.True(arrived.WaitOne(5000));
      Assert.Equal(new[] { "1/5 disk ok True", "0/0  False" }, got);
    } finally { w.SetActive(false); r.SetActive(false); }
  }

  // A received RFC-3164 message leaves the configured outgoing Version as it was.
  [Fact]
  public void SysLogReceiveKeepsConfiguredVersion() {
    SysLog receiver = Component<SysLog>((c, s) => new SyslogClient(c, s));
    SyslogClient r = Engine<SyslogClient>(receiver);
    AutoResetEvent arrived = new AutoResetEvent(false);
    receiver.OnPacketIn += (o, a) => arrived.Set();
    r.Config("Version=1");
    r.SetLocalHost("127.0.0.1"); r.SetLocalPort(0); r.SetActive(true);
    try {
      using (UdpClient raw = new UdpClient("127.0.0.1", r.GetLocalPort())) { byte[] m = Encoding.ASCII.GetBytes("<13>Oct 11 22:14:15 host app: ok"); raw.Send(m, m.Length); }
      Assert.True(arrived.WaitOne(5000));
      Assert.Equal("1", r.Config("Version"));
    } finally { r.SetActive(false); }
  }
}
