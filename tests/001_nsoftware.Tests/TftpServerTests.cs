using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using CertificateTools;
using Xunit;

// The TFTPServer component's engine (TftpServer), asked by a plain UDP client on 127.0.0.1.
public class TftpServerTests {
  [Fact]
  public void UploadThatStopsSendingTimesOut() {
    string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    Directory.CreateDirectory(root);
    TftpServer server = new TftpServer(null, new object());
    using (UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) {
      client.Client.ReceiveTimeout = 10000;
      server.SetLocalHost("127.0.0.1"); server.SetLocalPort(0); server.SetRootDirectory(root);
      server.SetTimeoutSeconds(1); server.SetRetryCount(0);
      server.Start();
      try {
        byte[] wrq = Encoding.ASCII.GetBytes("\0\u0002up.txt\0octet\0");
        IPEndPoint from = null;
        client.Send(wrq, wrq.Length, new IPEndPoint(IPAddress.Loopback, server.GetLocalPort()));
        Assert.Equal(new byte[] { 0, 4, 0, 0 }, client.Receive(ref from)); // ACK 0
        // No DATA follows: once its timeout has passed the server ends the transfer with an ERROR packet.
        byte[] error = client.Receive(ref from);
        Assert.Equal(5, error[1]);
      } finally {
        server.Stop();
        Directory.Delete(root, true);
      }
    }
  }

  [Fact]
  public void DownloadWhoseOptionAckIsNeverAcknowledgedTimesOut() {
    string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    Directory.CreateDirectory(root);
    File.WriteAllText(Path.Combine(root, "down.txt"), "hello");
    TftpServer server = new TftpServer(null, new object());
    using (UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) {
      client.Client.ReceiveTimeout = 10000;
      server.SetLocalHost("127.0.0.1"); server.SetLocalPort(0); server.SetRootDirectory(root);
      server.SetTimeoutSeconds(1); server.SetRetryCount(0);
      server.Start();
      try {
        byte[] rrq = Encoding.ASCII.GetBytes("\0\u0001down.txt\0octet\0blksize\0512\0");
        IPEndPoint from = null;
        client.Send(rrq, rrq.Length, new IPEndPoint(IPAddress.Loopback, server.GetLocalPort()));
        Assert.Equal(6, client.Receive(ref from)[1]); // OACK
        // No ACK 0 follows: once its timeout has passed the server ends the transfer with an ERROR packet.
        byte[] error = client.Receive(ref from);
        Assert.Equal(5, error[1]);
      } finally {
        server.Stop();
        Directory.Delete(root, true);
      }
    }
  }
}
