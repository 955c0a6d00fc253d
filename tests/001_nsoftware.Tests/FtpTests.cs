using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CertificateTools;
using nsoftware.IPWorks;
using Xunit;

// FTP's engine (FtpSession with its DataChannel), created as the component creates it, against an FTP peer on 127.0.0.1
// that opens a passive data port for each PASV and sends the data given for the next LIST on it.
public class FtpTests {
  static FtpSession Engine(LoopbackPeer peer, FTP ftp) {
    FtpSession e = new FtpSession(ftp, new object());
    LoopbackPeer.SetField(ftp, "obj", e);
    e.SetHostAddress("127.0.0.1"); e.SetRemotePort(peer.Port); e.SetUserName("ann"); e.SetPassword("pw");
    e.SetPassiveMode(true); e.SetTimeout(10);
    return e;
  }
  static Func<string, string> Server(Dictionary<string, string> data) {
    TcpListener dl = null;
    return l => {
      string verb = l.Split(' ')[0];
      if (verb == "USER") return "331 password\r\n";
      if (verb == "PASS") return l == "PASS pw" ? "230 in\r\n" : "530 Login incorrect.\r\n";
      if (verb == "PASV") {
        dl = new TcpListener(IPAddress.Loopback, 0); dl.Start();
        int p = ((IPEndPoint)dl.LocalEndpoint).Port;
        return "227 Entering Passive Mode (127,0,0,1," + (p >> 8) + "," + (p & 255) + ")\r\n";
      }
      if (data.ContainsKey(verb)) {
        using (TcpClient c = dl.AcceptTcpClient()) { byte[] b = Encoding.ASCII.GetBytes(data[verb]); c.GetStream().Write(b, 0, b.Length); }
        dl.Stop();
        return "150 Opening\r\n226 Done\r\n";
      }
      return verb == "QUIT" ? "221 Bye\r\n" : verb == "SIZE" ? "213 11\r\n" : "200 OK\r\n";
    };
  }

  [Fact]
  public void LogsOnAndListsOverPassiveData() {
    LoopbackPeer peer = new LoopbackPeer("220 ready\r\n", Server(new Dictionary<string, string> {
      { "LIST", "-rw-r--r--   1 ann  users   11 Jan 02 2020 a.txt\r\n" } }));
    FTP ftp = LoopbackPeer.Component<FTP>();
    List<string> names = new List<string>();
    ftp.OnDirList += (s, a) => names.Add(a.FileName + ":" + a.FileSize);
    FtpSession e = Engine(peer, ftp);
    e.RequestConnect();
    e.RequestList();
    Assert.Equal(new[] { "a.txt:11" }, names);
    e.RequestDisconnect();
    Assert.Contains("USER ann\nPASS pw\n", peer.Log.ToString());
  }

  [Fact]
  public void RefusedLoginThrows530() {
    LoopbackPeer peer = new LoopbackPeer("220 ready\r\n", Server(new Dictionary<string, string>()));
    FtpSession e = Engine(peer, LoopbackPeer.Component<FTP>());
    e.SetPassword("bad");
    Assert.Contains("530", Assert.Throws<NativeException>(() => e.RequestConnect()).Message);
  }
}
