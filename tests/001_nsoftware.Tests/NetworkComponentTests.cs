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

// The network components (TCPClient, UDP, NetClock, DNS, SysLog, TFTP, MCast, IPInfo, ICMP…) behind their licence check:
// the component object (its constructor refuses) is the listener its engine is created with, as the constructor does it.
public class NetworkComponentTests {
  internal static T Component<T>(Func<object, object, object> engine) {
    T c = (T)FormatterServices.GetUninitializedObject(typeof(T));
    object sync = new object();
    typeof(T).GetField("syncObj", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(c, sync);
    typeof(T).GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(c, engine(c, sync));
    return c;
  }
  internal static E Engine<E>(object component) {
    return (E)component.GetType().GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(component);
  }

  static void UdpPeer(UdpClient server, Func<byte[], byte[]> answer) {
    new Thread(() => {
      try {
        IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
        byte[] reply = answer(server.Receive(ref from));
        server.Send(reply, reply.Length, from);
      } catch (Exception) { }
    }) { IsBackground = true }.Start();
  }

  [Fact]
  public void NetClockTakesServerTimeAndReportsShortAnswer() {
    using (UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) {
      NetClock clock = Component<NetClock>((c, s) => new ProtocolEngine(c, s));
      ProtocolEngine e = Engine<ProtocolEngine>(clock);
      e.SetTimeServer("127.0.0.1"); e.SetTimePort(((IPEndPoint)server.Client.LocalEndPoint).Port); e.SetTimeout(5);
      UdpPeer(server, q => { byte[] a = new byte[48]; a[40] = 0xE9; a[41] = 0xE3; a[42] = 0x00; a[43] = 0x59; return a; });
      e.GetTime();
      Assert.Equal("05/06/2024 07:08:09", e.GetServerTime());
      List<int> errors = new List<int>();
      clock.OnError += (o, a) => errors.Add(a.ErrorCode);
      e.SetTimeout(1);
      UdpPeer(server, q => new byte[8]);
      Assert.Equal(201, Assert.Throws<NativeException>(() => e.GetTime()).GetCode());
      Assert.Single(errors);
    }
  }

  [Fact]
  public void UdpDatagramReachesTheOtherComponent() {
    nsoftware.BribeNex.UDP receiver = Component<nsoftware.BribeNex.UDP>((c, s) => new DefaultTftpServer(c, s));
    nsoftware.BribeNex.UDP sender = Component<nsoftware.BribeNex.UDP>((c, s) => new DefaultTftpServer(c, s));
    DefaultTftpServer r = Engine<DefaultTftpServer>(receiver), w = Engine<DefaultTftpServer>(sender);
    string got = null;
    ManualResetEvent arrived = new ManualResetEvent(false);
    receiver.OnDataIn += (o, a) => { got = a.Datagram + "@" + a.SourceAddress; arrived.Set(); };
    Assert.Equal(109, Assert.Throws<NativeException>(() => w.Send(new byte[] { 1 })).GetCode());
    r.SetLocalHost("127.0.0.1"); r.Activate();
    w.SetLocalHost("127.0.0.1"); w.SetRemoteHost("127.0.0.1"); w.SetRemotePort(r.GetLocalPort()); w.Activate();
    try {
      w.Send(Encoding.ASCII.GetBytes("ping"));
      Assert.True(arrived.WaitOne(5000));
      Assert.Equal("ping@127.0.0.1", got);
    } finally { w.Deactivate(); r.Deactivate(); }
  }

  [Fact]
  public void IcmpEchoRequestIsAnsweredOnLoopback() {
    ICMP icmp = Component<ICMP>((c, s) => new LegacyRawSocket(c, s));
    LegacyRawSocket e = Engine<LegacyRawSocket>(icmp);
    List<string> got = new List<string>();
    ManualResetEvent replied = new ManualResetEvent(false);
    icmp.OnDataIn += (o, a) => { lock (got) got.Add(a.MessageType + "@" + a.SourceAddress + ":" + a.MessageData); if (a.MessageType == 0) replied.Set(); };
    e.SetIcmpType(8); e.SetRemoteHost("127.0.0.1");
    Assert.Equal(109, Assert.Throws<NativeException>(() => e.SendText("x")).GetCode());
    e.Activate(); // a raw socket: needs root / CAP_NET_RAW
    try {
      e.SendText("ping");
      Assert.True(replied.WaitOne(5000));
      lock (got) Assert.Contains("0@127.0.0.1:ping", got);
    } finally { e.Deactivate(); }
  }

  // A TFTP peer: answers the read request from a new port with one DATA block (or an ERROR packet), then reads the ACK.
  static void TftpPeer(UdpClient server, byte[] answer, List<string> log) {
    new Thread(() => {
      try {
        IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
        byte[] rrq = server.Receive(ref from);
        lock (log) log.Add(Encoding.ASCII.GetString(rrq, 2, rrq.Length - 2).Replace('\0', '|'));
        using (UdpClient transfer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) {
          transfer.Send(answer, answer.Length, from);
          if (answer[1] == 3) { byte[] ack = transfer.Receive(ref from); lock (log) log.Add("ACK" + ack[3]); }
        }
      } catch (Exception) { }
    }) { IsBackground = true }.Start();
  }

  [Fact]
  public void TftpClientDownloadsFileAndReportsServerError() {
    using (UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) {
      TFTPClient component = Component<TFTPClient>((c, s) => new TftpClient(c, s));
      TftpClient e = Engine<TftpClient>(component);
      List<string> log = new List<string>();
      int ends = 0;
      component.OnEndTransfer += (o, a) => ends++;
      e.ConnectTo("127.0.0.1"); e.SetPort(((IPEndPoint)server.Client.LocalEndPoint).Port); e.SetTimeoutSeconds(2);
      TftpPeer(server, new byte[] { 0, 3, 0, 1, (byte)'h', (byte)'i' }, log);
      System.IO.MemoryStream file = new System.IO.MemoryStream();
      e.SetRemoteFileName("a.txt"); e.SetOutputStream(Asn1Support.ByteStream.FromStream(file));
      e.Download();
      Assert.Equal("hi", Encoding.ASCII.GetString(file.ToArray()));
      for (int i = 0; i < 100 && log.Count < 2; i++) Thread.Sleep(20);
      lock (log) Assert.Equal(new[] { "a.txt|octet|", "ACK1" }, log);
      Assert.Equal(1, ends);
      TftpPeer(server, new byte[] { 0, 5, 0, 1, (byte)'n', (byte)'o', 0 }, log);
      e.SetOutputStream(Asn1Support.ByteStream.FromStream(new System.IO.MemoryStream()));
      Assert.Equal(124, Assert.Throws<NativeException>(() => e.Download()).GetCode());
    }
  }

  [Fact]
  public void TftpClientFallsBackTo512ByteBlocksWhenTheServerIgnoresBlockSize() {
    using (UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) {
      TftpClient e = Engine<TftpClient>(Component<TFTPClient>((c, s) => new TftpClient(c, s)));
      e.ConnectTo("127.0.0.1"); e.SetPort(((IPEndPoint)server.Client.LocalEndPoint).Port); e.SetTimeoutSeconds(2);
      e.SetBlockSize(1024);
      // A server without option support (RFC 1350) answers the read request with plain 512-byte blocks.
      new Thread(() => {
        try {
          IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
          server.Receive(ref from);
          using (UdpClient transfer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) {
            byte[] first = new byte[516]; first[1] = 3; first[3] = 1;
            for (int i = 4; i < first.Length; i++) first[i] = (byte)'a';
            transfer.Send(first, first.Length, from);
            transfer.Receive(ref from);
            transfer.Send(new byte[] { 0, 3, 0, 2, (byte)'z' }, 5, from);
            transfer.Receive(ref from);
          }
        } catch (Exception) { }
      }) { IsBackground = true }.Start();
      System.IO.MemoryStream file = new System.IO.MemoryStream();
      e.SetRemoteFileName("b.txt"); e.SetOutputStream(Asn1Support.ByteStream.FromStream(file));
      e.Download();
      Assert.Equal(new string('a', 512) + "z", Encoding.ASCII.GetString(file.ToArray()));
    }
  }

  [Fact]
  public void TftpServerServesFileAndRefusesMissingOne() {
    string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "c3tftp" + Guid.NewGuid().ToString("N"));
    System.IO.Directory.CreateDirectory(dir);
    System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "a.txt"), "served");
    TFTPServer component = Component<TFTPServer>((c, s) => new TftpServer(c, s));
    TftpServer server = Engine<TftpServer>(component);
    List<string> requests = new List<string>();
    component.OnConnectionRequest += (o, a) => { lock (requests) requests.Add(a.FileName); };
    server.SetLocalHost("127.0.0.1"); server.SetLocalPort(0); server.SetRootDirectory(dir); server.Start();
    try {
      TftpClient client = Engine<TftpClient>(Component<TFTPClient>((c, s) => new TftpClient(c, s)));
      client.ConnectTo("127.0.0.1"); client.SetPort(server.GetLocalPort()); client.SetTimeoutSeconds(2);
      System.IO.MemoryStream file = new System.IO.MemoryStream();
      client.SetRemoteFileName("a.txt"); client.SetOutputStream(Asn1Support.ByteStream.FromStream(file));
      client.Download();
      Assert.Equal("served", Encoding.ASCII.GetString(file.ToArray()));
      client.SetRemoteFileName("none.txt"); client.SetOutputStream(Asn1Support.ByteStream.FromStream(new System.IO.MemoryStream()));
      Assert.Equal(124, Assert.Throws<NativeException>(() => client.Download()).GetCode());
      lock (requests) Assert.Equal(new[] { "a.txt", "none.txt" }, requests);
    } finally { server.Stop(); System.IO.Directory.Delete(dir, true); }
  }

  [Fact]
  public void MCastDeliversDatagramAndRefusesNonGroupMembership() {
    MCast receiver = Component<MCast>((c, s) => new MulticastSocketControl(c, s));
    MulticastSocketControl r = Engine<MulticastSocketControl>(receiver);
    MulticastSocketControl w = Engine<MulticastSocketControl>(Component<MCast>((c, s) => new MulticastSocketControl(c, s)));
    string got = null;
    ManualResetEvent arrived = new ManualResetEvent(false);
    receiver.OnDataIn += (o, a) => { got = a.Datagram; arrived.Set(); };
    Assert.Equal(109, Assert.Throws<NativeException>(() => r.ChangeMembership("+127.0.0.1")).GetCode());
    r.SetLocalHost("127.0.0.1"); r.Activate();
    try {
      r.SetMembershipHost("127.0.0.1");
      Assert.Equal(190, Assert.Throws<NativeException>(() => r.ChangeMembership("+127.0.0.1")).GetCode()); // not a group address
      w.SetSendInterface("127.0.0.1"); w.SetLoopback(true);
      w.SetLocalHost("127.0.0.1"); w.SetRemoteHost("127.0.0.1"); w.SetRemotePort(r.GetLocalPort()); w.Activate();
      w.Send(Encoding.ASCII.GetBytes("to all"));
      Assert.True(arrived.WaitOne(5000));
      Assert.Equal("to all", got);
    } finally { w.Deactivate(); r.Deactivate(); }
  }

  [Fact]
  public void TcpClientConnectsThroughDigestProxyWhoseChallengeHasNoBody() {
    int blank = 0;
    LoopbackPeer proxy = new LoopbackPeer("", line => line.Length > 0 ? "" : ++blank == 1
      ? "HTTP/1.1 407 Proxy Authentication Required\r\nProxy-Authenticate: Digest realm=\"t\", nonce=\"n1\"\r\nContent-Length: 0\r\n\r\n"
      : "HTTP/1.1 200 Connection established\r\n\r\n");
    TcpSocketSession e = Engine<TcpSocketSession>(Component<TCPClient>((c, s) => new TcpSocketSession(c, s)));
    e.SetRetryCount(10); // TCPClient.Timeout
    e.Config("FirewallType=8"); e.Config("FirewallHost=127.0.0.1"); e.Config("FirewallPort=" + proxy.Port);
    e.Config("FirewallUser=u"); e.Config("FirewallPassword=p");
    try {
      e.ConnectTo("127.0.0.1", 7); // TCPClient.ConnectTo
      Assert.True(e.IsConnected());
      lock (proxy.Log) Assert.Contains("Proxy-Authorization: Digest username=\"u\"", proxy.Log.ToString());
    } finally { e.Disconnect(); }
  }

  [Fact]
  public void TraceRouteReachesLoopbackInOneHop() {
    TraceRoute trace = Component<TraceRoute>((c, s) => new TraceRouter(c, s));
    TraceRouter e = Engine<TraceRouter>(trace);
    List<string> hops = new List<string>();
    trace.OnHop += (o, a) => hops.Add(a.HopNumber + "@" + a.HostAddress);
    e.SetMaxTtl(4); e.SetTimeoutUnits(2); e.SetTimeout(10);
    e.RunTrace("127.0.0.1"); // raw ICMP: needs root / CAP_NET_RAW
    Assert.Equal(new[] { "1@127.0.0.1" }, hops);
  }

  [Fact]
  public void PingGetsEchoReplyFromLoopbackAndRefusesUnknownHost() {
    Ping ping = Component<Ping>((c, s) => new IcmpPinger(c, s));
    IcmpPinger e = Engine<IcmpPinger>(ping);
    List<string> replies = new List<string>();
    ping.OnResponse += (o, a) => replies.Add(a.ResponseSource + " " + a.ResponseStatus);
    e.SetPacketSize(64); e.SetTimeout(10);
    e.Ping("127.0.0.1"); // raw ICMP: needs root / CAP_NET_RAW; blocks until the reply
    Assert.Equal(new[] { "127.0.0.1 OK" }, replies);
    Assert.Equal(102, Assert.Throws<NativeException>(() => e.Ping("no-such-host.invalid")).GetCode());
  }
}
