using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CertificateTools;
using nsoftware.IPWorks;
using Xunit;

// RCP's engine (RcpClient over RcmdClient), created as the component creates it, against an rsh/rcp stand-in on
// 127.0.0.1: the stand-in reads the rcmd header (four NUL-ended fields), then plays the remote rcp.
public class RcpTests {
  class Peer {
    public readonly int Port; public readonly MemoryStream Got = new MemoryStream(); readonly Thread t;
    public Peer(Action<NetworkStream, MemoryStream> remote) {
      TcpListener l = new TcpListener(IPAddress.Loopback, 0); l.Start();
      Port = ((IPEndPoint)l.LocalEndpoint).Port;
      t = new Thread(() => {
        try {
          using (TcpClient c = l.AcceptTcpClient()) {
            c.ReceiveTimeout = 10000; NetworkStream s = c.GetStream();
            for (int nuls = 0, b; nuls < 4 && (b = s.ReadByte()) >= 0; ) { Got.WriteByte((byte)b); if (b == 0) nuls++; }
            remote(s, Got);
          }
        } catch (IOException) { } finally { l.Stop(); }
      }) { IsBackground = true };
      t.Start();
    }
    public string Text { get { Assert.True(t.Join(10000)); return Encoding.ASCII.GetString(Got.ToArray()); } }
  }

  static RcpClient Engine(Peer peer, string local, string remote) {
    RcpClient e = new RcpClient(LoopbackPeer.Component<RCP>(), new object());
    e.SetProtocolMode((int)RCPProtocols.protRshell); e.SetTimeout(10);
    e.SetRemoteHost("127.0.0.1"); e.SetRemotePort(peer.Port); e.SetStderrEnabled(false);
    e.SetLocalPath("ann"); e.SetLastResponse("bob"); e.SetLocalFile(local); e.SetRemoteFile(remote);
    return e;
  }

  [Fact]
  public void SendFileCopiesBytes() {
    string file = Path.GetTempFileName();
    File.WriteAllText(file, "first line\nsecond line\n");
    Peer peer = new Peer((s, got) => {
      s.WriteByte(0);                                            // rsh: command accepted
      for (int b; (b = s.ReadByte()) >= 0; ) { got.WriteByte((byte)b); if (b == '\n') break; }
      s.WriteByte(0);                                            // rcp: ready for the data
      s.CopyTo(got);
    });
    try {
      Engine(peer, file, "copy.txt").SendFile();
      Assert.Equal("0\0ann\0bob\0rcp -t 'copy.txt'\0C0600 23 copy.txt\nfirst line\nsecond line\n", peer.Text);
    } finally { File.Delete(file); }
  }

  [Fact]
  public void ReceiveFileAnsweredWithErrorByteThrows() {
    Peer peer = new Peer((s, got) => {
      byte[] b = Encoding.ASCII.GetBytes("\0\u0001rcp: nofile: No such file or directory\n");
      s.Write(b, 0, b.Length); s.ReadByte();
    });
    string file = Path.Combine(Path.GetTempPath(), "rcp_h3_" + Guid.NewGuid().ToString("N"));
    RcpClient e = Engine(peer, file, "nofile");
    Assert.Equal(RcpClient.ErrorProtocol, Assert.Throws<NativeException>(() => e.ReceiveFile()).Code());
    Assert.StartsWith("0\0ann\0bob\0rcp -f 'nofile'\0", peer.Text);
  }

  [Fact]
  public void ReceiveFileKeepsOnlyTheAnnouncedBytes() {
    Peer peer = new Peer((s, got) => {
      s.WriteByte(0);                                            // rsh: command accepted
      got.WriteByte((byte)s.ReadByte());                         // rcp: ready
      byte[] c = Encoding.ASCII.GetBytes("C0644 5 f.txt\n");
      s.Write(c, 0, c.Length);
      got.WriteByte((byte)s.ReadByte());                         // header acknowledged
      byte[] data = Encoding.ASCII.GetBytes("hello\0");          // the data and its closing null in one write
      s.Write(data, 0, data.Length);
      got.WriteByte((byte)s.ReadByte());                         // data acknowledged
    });
    string file = Path.Combine(Path.GetTempPath(), "rcp_r5_" + Guid.NewGuid().ToString("N"));
    try {
      Engine(peer, file, "f.txt").ReceiveFile();
      Assert.Equal("0\0ann\0bob\0rcp -f 'f.txt'\0\0\0\0", peer.Text);
      Assert.Equal("hello", File.ReadAllText(file));
    } finally { File.Delete(file); }
  }
}
