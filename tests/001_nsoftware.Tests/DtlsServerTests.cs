using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CertificateTools;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

// The DTLSServer engine (SocketConnection) as the component creates it, with the DTLSClient engine
// (SingleConnectionServer) as its peer on 127.0.0.1.
public class DtlsServerTests {
  class Ev : IUdpEventListener, ITcpServerEvents {
    public override string ToString() { lock (Log) return Received + "\n" + Log; }
    public StringBuilder Log = new StringBuilder(); public string Received = "", Connected = "";
    public void FireConnected(string address, int port, int statusCode, string description) { Connected += "client " + statusCode; }
    public void FireDataIn(byte[] datagram, string sourceAddress, int sourcePort) { lock (Log) Received += "c:" + Encoding.ASCII.GetString(datagram); }
    public void FireDisconnected(string address, int port, int statusCode, string description) { }
    public void FireError(int errorCode, string description) { lock (Log) Log.Append("cerr " + errorCode + description + "\n"); }
    public void FireSSLServerAuthentication(string sourceAddress, int sourcePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { accept[0] = true; }
    public void FireLog(int logLevel, string message, string logType) { lock (Log) Log.Append("c " + message + "\n"); }
    public void FireSSLStatus(string message) { lock (Log) Log.Append("c " + message + "\n"); }
    public void FireConnected(string connectionId, string sourceAddr, int sourcePort, int statusCode, string description) { Connected += " server " + statusCode; }
    public void FireConnectionRequest(string address, int port, bool[] accept) { }
    public void FireDataIn(string connectionId, byte[] datagram) { lock (Log) Received += "s:" + Encoding.ASCII.GetString(datagram); }
    public void FireDisconnected(string connectionId, int statusCode, string description) { }
    public void FireError(string connectionId, int errorCode, string description) { lock (Log) Log.Append("serr " + errorCode + description + "\n"); }
    public void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { accept[0] = true; }
    public void FireLog(string connectionId, int logLevel, string message, string logType) { lock (Log) Log.Append("s " + message + "\n"); }
    public void FireSSLStatus(string connectionId, string message) { lock (Log) Log.Append("s " + message + "\n"); }
  }

  // A self-signed certificate and its PKCS#8 key as PEM text (the core rebuilds the pair into a PFX).
  static byte[] SelfSignedPem() {
    RsaKeyPairGenerator g = new RsaKeyPairGenerator(); g.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
    AsymmetricCipherKeyPair kp = g.GenerateKeyPair();
    X509V3CertificateGenerator cg = new X509V3CertificateGenerator();
    X509Name name = new X509Name("CN=localhost");
    cg.SetSerialNumber(BigInteger.One); cg.SetIssuerDN(name); cg.SetSubjectDN(name); cg.SetPublicKey(kp.Public);
    cg.SetNotBefore(DateTime.UtcNow.AddDays(-1)); cg.SetNotAfter(DateTime.UtcNow.AddDays(1));
    StringWriter sw = new StringWriter(); PemWriter pw = new PemWriter(sw);
    pw.WriteObject(cg.Generate(new Asn1SignatureFactory("SHA256WITHRSA", kp.Private))); pw.WriteObject(new Pkcs8Generator(kp.Private)); pw.Writer.Flush();
    return Encoding.ASCII.GetBytes(sw.ToString());
  }

  static SocketConnection StartServer(Ev ev) {
    SocketConnection server = new SocketConnection(ev, new object());
    server.SetLocalHost("127.0.0.1");
    server.SetServerCertificate(new Certificate2(99, SelfSignedPem(), "", "*"));
    server.EnableProtocol();
    return server;
  }

  [Fact]
  public void ClientAndServerExchangeDatagrams() {
    Ev ev = new Ev();
    SocketConnection server = StartServer(ev);
    SingleConnectionServer client = new SingleConnectionServer(ev, new object());
    try {
      client.SetRemoteHost("127.0.0.1"); client.SetRemotePort(server.GetLocalPort()); client.SetTimeout(10);
      client.Connect();
      client.SendBytes(Encoding.ASCII.GetBytes("ping"));
      for (int i = 0; i < 100 && !ev.Received.Contains("s:ping"); i++) Thread.Sleep(50);
      server.AddItemText("127.0.0.1:" + client.GetLocalPort(), "pong");
      for (int i = 0; i < 100 && !ev.Received.Contains("c:pong"); i++) Thread.Sleep(50);
      Assert.True(ev.Received == "s:pingc:pong", ev.Received + "\n" + ev.Log);
      Assert.Contains("client 0", ev.Connected); Assert.Contains("server 0", ev.Connected);
    } finally { client.Disconnect(); server.ShutdownProtocol(); }
  }

  // A PFX whose key sits in a plain (unencrypted) key bag, as a PKCS#12 saved without a password has it.
  [Fact]
  public void ServerWithPlainKeyBagPfxExchangesDatagrams() {
    RsaKeyPairGenerator g = new RsaKeyPairGenerator(); g.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
    AsymmetricCipherKeyPair kp = g.GenerateKeyPair();
    X509V3CertificateGenerator cg = new X509V3CertificateGenerator();
    X509Name name = new X509Name("CN=localhost");
    cg.SetSerialNumber(BigInteger.One); cg.SetIssuerDN(name); cg.SetSubjectDN(name); cg.SetPublicKey(kp.Public);
    cg.SetNotBefore(DateTime.UtcNow.AddDays(-1)); cg.SetNotAfter(DateTime.UtcNow.AddDays(1));
    Org.BouncyCastle.Pkcs.Pkcs12Store store = new Org.BouncyCastle.Pkcs.Pkcs12StoreBuilder().Build();
    store.SetKeyEntry("k", new Org.BouncyCastle.Pkcs.AsymmetricKeyEntry(kp.Private),
      new[] { new Org.BouncyCastle.Pkcs.X509CertificateEntry(cg.Generate(new Asn1SignatureFactory("SHA256WITHRSA", kp.Private))) });
    MemoryStream pfx = new MemoryStream(); store.Save(pfx, null, new SecureRandom());

    Ev ev = new Ev();
    SocketConnection server = new SocketConnection(ev, new object());
    server.SetLocalHost("127.0.0.1");
    server.SetServerCertificate(new Certificate2(3, pfx.ToArray(), "", "*"));
    server.EnableProtocol();
    SingleConnectionServer client = new SingleConnectionServer(ev, new object());
    try {
      client.SetRemoteHost("127.0.0.1"); client.SetRemotePort(server.GetLocalPort()); client.SetTimeout(10);
      client.Connect();
      client.SendBytes(Encoding.ASCII.GetBytes("ping"));
      for (int i = 0; i < 100 && !ev.Received.Contains("s:ping"); i++) Thread.Sleep(50);
      Assert.True(ev.Received == "s:ping", ev.Received + "\n" + ev.Log);
    } finally { client.Disconnect(); server.ShutdownProtocol(); }
  }

  [Fact]
  public void ServerAcceptsClientAfterBeingSwitchedOffAndOn() {
    Ev ev = new Ev();
    SocketConnection server = StartServer(ev);
    server.ShutdownProtocol(); // DTLSServer.Shutdown
    server.EnableProtocol(); // DTLSServer.StartListening
    bool done = false;
    Thread pump = new Thread(() => { while (!done) server.DoEvents(); }) { IsBackground = true }; // DTLSServer.DoEvents
    pump.Start();
    SingleConnectionServer client = new SingleConnectionServer(ev, new object());
    try {
      client.SetRemoteHost("127.0.0.1"); client.SetRemotePort(server.GetLocalPort()); client.SetTimeout(10);
      client.Connect();
      client.SendBytes(Encoding.ASCII.GetBytes("again"));
      for (int i = 0; i < 100 && !ev.Received.Contains("s:again"); i++) Thread.Sleep(50);
      Assert.True(ev.Received == "s:again", ev.Received + "\n" + ev.Log);
    } finally { done = true; pump.Join(); client.Disconnect(); server.ShutdownProtocol(); }
  }

  [Fact]
  public void ServerReportsGarbageFromUnknownPeer() {
    Ev ev = new Ev();
    SocketConnection server = StartServer(ev);
    try {
      using (UdpClient peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) {
        peer.Send(Encoding.ASCII.GetBytes("not a DTLS record"), 17, new IPEndPoint(IPAddress.Loopback, server.GetLocalPort()));
        for (int i = 0; i < 100 && ev.Log.Length == 0; i++) Thread.Sleep(50);
      }
      Assert.Contains("s DataIn error: Invalid DTLS Datagram", ev.ToString());
    } finally { server.ShutdownProtocol(); }
  }
}
