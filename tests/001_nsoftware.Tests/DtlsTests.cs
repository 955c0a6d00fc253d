using System;
using System.Net;
using System.Net.Sockets;
using CertificateTools;
using Xunit;

// The DTLSClient engine (SingleConnectionServer) as the component creates it, against a silent UDP peer on 127.0.0.1.
public class DtlsTests {
  class Ev : IUdpEventListener {
    public void FireConnected(string address, int port, int statusCode, string description) { }
    public void FireDataIn(byte[] datagram, string sourceAddress, int sourcePort) { }
    public void FireDisconnected(string address, int port, int statusCode, string description) { }
    public void FireError(int errorCode, string description) { }
    public void FireSSLServerAuthentication(string sourceAddress, int sourcePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { }
    public void FireLog(int logLevel, string message, string logType) { }
    public void FireSSLStatus(string message) { }
  }

  [Fact]
  public void DtlsClientHandshakeTimesOutOnSilentPeer() {
    using (UdpClient silent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) {
      SingleConnectionServer client = new SingleConnectionServer(new Ev(), new object());
      client.SetRemoteHost("127.0.0.1"); client.SetRemotePort(((IPEndPoint)silent.Client.LocalEndPoint).Port); client.SetTimeout(2);
      Assert.Contains("Timeout", Assert.Throws<NativeException>(() => client.Connect()).Message);
    }
  }
}
