using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ibe160C;
using Xunit;

// Drives Ftp's engine FtpEngine the way the component wires it (FtpEngine(owner, syncObj), the constructor's
// defaults, then the properties and methods) against an FTP peer on 127.0.0.1 (passive mode).
public class FtpTests {
    private sealed class Owner : Pu {
        public List<string> Listing = new List<string>();
        public void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime) { Listing.Add(fileName + " " + fileSize); }
        public void FireEndTransfer(int direction) { }
        public void FireError(int code, string description) { }
        public void FirePITrail(int direction, string message) { }
        public void FireStartTransfer(int direction) { }
        public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) { }
    }

    // Serves one session from a dictionary of files; returns the commands it got.
    internal static (int, Task<string>) Peer(Dictionary<string, byte[]> files) {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var peer = Task.Run(() => {
            using (var c = listener.AcceptTcpClient()) {
                c.ReceiveTimeout = 10000;
                var r = new StreamReader(c.GetStream(), Encoding.ASCII);
                var w = new StreamWriter(c.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                var got = new StringBuilder();
                TcpListener data = null;
                w.WriteLine("220 ready");
                for (string line; (line = r.ReadLine()) != null; ) {
                    got.Append(line).Append("\n");
                    string verb = line.Split(' ')[0], arg = line.Length > verb.Length ? line.Substring(verb.Length + 1) : "";
                    if (verb == "USER") w.WriteLine("331 password");
                    else if (verb == "PASS") w.WriteLine("230 in");
                    else if (verb == "PASV") {
                        data = new TcpListener(IPAddress.Loopback, 0); data.Start();
                        int p = ((IPEndPoint)data.LocalEndpoint).Port;
                        w.WriteLine("227 Entering Passive Mode (127,0,0,1," + p / 256 + "," + p % 256 + ")");
                    } else if (verb == "RETR" && !files.ContainsKey(arg)) w.WriteLine("550 not found");
                    else if (verb == "STOR" || verb == "RETR" || verb == "LIST") {
                        w.WriteLine("150 opening");
                        using (var d = data.AcceptTcpClient()) {
                            var s = d.GetStream();
                            if (verb == "STOR") { var m = new MemoryStream(); s.CopyTo(m); files[arg] = m.ToArray(); }
                            else {
                                byte[] b = verb == "RETR" ? files[arg] : Encoding.ASCII.GetBytes(string.Concat(new List<string>(files.Keys).ConvertAll(k => "-rw-r--r-- 1 u g " + files[k].Length + " Jan 01 12:00 " + k + "\r\n")));
                                s.Write(b, 0, b.Length);
                            }
                        }
                        data.Stop();
                        w.WriteLine("226 done");
                    } else if (verb == "QUIT") { w.WriteLine("221 bye"); break; }
                    else w.WriteLine("200 ok");
                }
                listener.Stop();
                return got.ToString();
            }
        });
        return (((IPEndPoint)listener.LocalEndpoint).Port, peer);
    }

    private static FtpEngine Engine(Owner owner, int port) {
        var engine = new FtpEngine(owner, new object());
        engine.SetPassive(true); engine.SetSSLStartMode(3); engine.SetTimeout(10); engine.SetTransferMode(0);
        engine.SetRemoteHost("127.0.0.1"); engine.SetRemotePort(port); engine.SetUser("edi"); engine.SetPassword("secret");
        return engine;
    }

    [Fact]
    public void UploadsListsAndDownloadsAFile() {
        var files = new Dictionary<string, byte[]>();
        var (port, commands) = Peer(files);
        var owner = new Owner();
        var engine = Engine(owner, port);
        string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        try {
            File.WriteAllText(Path.Combine(dir, "out.edi"), "ISA*00*...~");
            engine.Logon();
            engine.SetLocalFile(Path.Combine(dir, "out.edi")); engine.SetRemoteFile("in.edi"); engine.Upload();
            engine.SetRemoteFile(""); engine.ListDirectoryLong();
            engine.SetLocalFile(Path.Combine(dir, "back.edi")); engine.SetRemoteFile("in.edi"); engine.Download();
            engine.Logoff();
            Assert.Equal("ISA*00*...~", Encoding.ASCII.GetString(files["in.edi"]));
            Assert.Equal(new[] { "in.edi 11" }, owner.Listing);
            Assert.Equal("ISA*00*...~", File.ReadAllText(Path.Combine(dir, "back.edi")));
            Assert.Equal("USER edi\nPASS secret\nPASV\nSTOR in.edi\nPASV\nLIST\nPASV\nRETR in.edi\nQUIT\n", commands.Result);
        } finally { Directory.Delete(dir, true); }
    }

    [Fact]
    public void MissingRemoteFileFailsTheDownloadWithTheServersCode() {
        var (port, commands) = Peer(new Dictionary<string, byte[]>());
        var engine = Engine(new Owner(), port);
        engine.Logon();
        engine.SetRemoteFile("none.edi");
        Assert.Equal(550, Assert.Throws<EdiEngineException>(() => engine.Download()).U());
        Assert.Equal("550 not found", engine.GetLastReply());
        engine.Logoff();
    }
}
