using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Core;
using Xunit;

// The FTPClient engine Core.SecureFtpClient (the component creates it) with its native client TElSimpleFTPSClient, against
// a small FTP peer on 127.0.0.1 (passive mode): login, LIST, STOR, RETR and folder/file commands in plain FTP, the same over
// explicit FTPS (AUTH TLS, PROT P: .NET SslStream on the peer's side); LIST and RETR in active mode (PORT: the peer connects
// to the client's listening data socket); and a refused login (530).
// The component's methods begin with the refusing licence check, so the test drives the engine behind it.
public class FTPClientTests
{
    // Serves one control connection; files live in the dictionary. With a certificate it takes AUTH TLS and PROT P.
    static Task Peer(TcpListener listener, Dictionary<string, byte[]> files, bool acceptLogin, X509Certificate2 cert = null)
    {
        return Task.Run(() =>
        {
            using (var c = listener.AcceptTcpClient())
            {
                Stream s = c.GetStream();
                s.ReadTimeout = 30000;
                var r = new StreamReader(s, Encoding.ASCII);
                var w = new StreamWriter(s, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                TcpListener pasv = null;
                IPEndPoint port = null;
                bool prot = false;
                string cwd = "/", from = null;
                w.WriteLine("220 test ready");
                string line;
                while ((line = r.ReadLine()) != null)
                {
                    string verb = line.Split(' ')[0], arg = line.Length > verb.Length ? line.Substring(verb.Length + 1) : "";
                    switch (verb)
                    {
                        case "AUTH":
                            w.WriteLine("234 start TLS");
                            s = Tls(s, cert);
                            r = new StreamReader(s, Encoding.ASCII);
                            w = new StreamWriter(s, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                            break;
                        case "PBSZ": w.WriteLine("200 ok"); break;
                        case "PROT": prot = arg == "P"; w.WriteLine("200 ok"); break;
                        case "USER": w.WriteLine("331 password please"); break;
                        case "PASS": w.WriteLine(acceptLogin && arg == "secret" ? "230 logged in" : "530 Login incorrect"); break;
                        case "FEAT": w.WriteLine("211-Features:\r\n SIZE\r\n211 End"); break;
                        case "TYPE": w.WriteLine("200 ok"); break;
                        case "MKD": w.WriteLine("257 \"/" + arg + "\" created"); break;
                        case "CWD": cwd = "/" + arg; w.WriteLine("250 ok"); break;
                        case "PWD": w.WriteLine("257 \"" + cwd + "\" is current"); break;
                        case "RNFR": from = arg; w.WriteLine("350 ready"); break;
                        case "RNTO": files[arg] = files[from]; files.Remove(from); w.WriteLine("250 renamed"); break;
                        case "DELE": w.WriteLine(files.Remove(arg) ? "250 deleted" : "550 no such file"); break;
                        case "SIZE": w.WriteLine(files.ContainsKey(arg) ? "213 " + files[arg].Length : "550 no such file"); break;
                        case "PASV":
                            pasv = new TcpListener(IPAddress.Loopback, 0);
                            pasv.Start();
                            int p = ((IPEndPoint)pasv.LocalEndpoint).Port;
                            w.WriteLine("227 Entering Passive Mode (127,0,0,1," + (p >> 8) + "," + (p & 255) + ")");
                            break;
                        case "PORT":
                            var n = arg.Split(',');
                            port = new IPEndPoint(IPAddress.Parse(string.Join(".", n, 0, 4)), int.Parse(n[4]) * 256 + int.Parse(n[5]));
                            w.WriteLine("200 PORT ok");
                            break;
                        case "LIST":
                        case "RETR":
                        case "STOR":
                            using (var d = port != null ? new TcpClient(port.Address.ToString(), port.Port) : pasv.AcceptTcpClient())
                            {
                                w.WriteLine("150 opening data connection");
                                Stream ds = prot ? Tls(d.GetStream(), cert) : d.GetStream();
                                if (verb == "STOR")
                                {
                                    var m = new MemoryStream();
                                    ds.CopyTo(m);
                                    files[arg] = m.ToArray();
                                }
                                else
                                {
                                    byte[] b = verb == "RETR" ? files[arg] : Encoding.ASCII.GetBytes("drwxr-xr-x 2 ftp ftp 4096 Jan 31 09:15 docs\r\n" + ListFiles(files));
                                    ds.Write(b, 0, b.Length);
                                }
                                ds.Close();
                            }
                            pasv?.Stop();
                            w.WriteLine("226 transfer complete");
                            break;
                        case "QUIT": w.WriteLine("221 bye"); return;
                        default: w.WriteLine("502 not implemented"); break;
                    }
                }
            }
        });
    }

    static Stream Tls(Stream inner, X509Certificate2 cert)
    {
        var ssl = new SslStream(inner, true);
        ssl.AuthenticateAsServer(cert, false, SslProtocols.Tls12, false);
        return ssl;
    }

    static string ListFiles(Dictionary<string, byte[]> files)
    {
        var sb = new StringBuilder();
        foreach (var f in files)
            sb.Append("-rw-r--r-- 1 ftp ftp " + f.Value.Length + " Feb  2  2024 " + f.Key + "\r\n");
        return sb.ToString();
    }

    // The engine is made the way FTPClient makes it, with the component as its event sink.
    static (SecureFtpClient, List<string>, List<string>, Task, TcpListener) Start(Dictionary<string, byte[]> files, bool acceptLogin, X509Certificate2 cert = null)
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var peer = Peer(listener, files, acceptLogin, cert);
        var component = new nsoftware.SecureBlackbox.FTPClient();
        component.OnTLSCertValidate += (o, e) => e.Accept = true;
        var entries = new List<string>();
        var received = new List<string>();
        component.OnListEntry += (o, e) => entries.Add(e.FileName);
        component.OnControlReceive += (o, e) => received.Add(e.TextLine);
        var engine = new SecureFtpClient(component, new object());
        engine.SetUsername("anna");
        engine.SetPassword("secret");
        return (engine, entries, received, peer, listener);
    }

    [Fact]
    public void LoginListUploadDownload()
    {
        var files = new Dictionary<string, byte[]> { { "old.txt", Encoding.ASCII.GetBytes("old") } };
        var (engine, entries, received, peer, listener) = Start(files, true);
        try
        {
            engine.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            Assert.True(engine.GetActive());
            Assert.Equal("docs\r\nold.txt", engine.ListDir(true, true));
            Assert.Equal(new[] { "docs", "old.txt" }, entries);
            Assert.Equal("old.txt", engine.ListDir(true, false));

            byte[] content = new byte[70000];
            new Random(5).NextBytes(content);
            engine.UploadBytes(content, "new.bin");
            Assert.Equal(content, files["new.bin"]);
            Assert.Equal(content, engine.DownloadBytes("new.bin"));
            engine.MakeDir("docs");
            engine.ChangeDir("docs");
            Assert.Equal("/docs", engine.GetCurrentDir());
            engine.Rename("new.bin", "n2.bin");
            Assert.True(engine.FileExists("n2.bin"));
            engine.DeleteFile("n2.bin");
            Assert.False(engine.FileExists("n2.bin"));
            engine.Disconnect();
            Assert.True(peer.Wait(10000));
            Assert.Contains("221 bye", received);
        }
        finally
        {
            listener.Stop();
        }
    }

    [Fact]
    public void RefusedLoginFailsConnect()
    {
        var (engine, entries, received, peer, listener) = Start(new Dictionary<string, byte[]>(), false);
        try
        {
            var e = Assert.ThrowsAny<Exception>(() => engine.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port));
            Assert.Contains("Connection failed", e.Message);
            Assert.Contains("530", e.Message);
            Assert.False(engine.GetActive());
            Assert.Contains("530 Login incorrect", received);
            // The component's own Connect stops at the refusing licence check.
            Assert.ThrowsAny<System.ComponentModel.LicenseException>(() => new nsoftware.SecureBlackbox.FTPClient().Connect("127.0.0.1", 21));
        }
        finally
        {
            listener.Stop();
        }
    }

    [Fact]
    public void ExplicitTlsListAndTransfer()
    {
        var files = new Dictionary<string, byte[]> { { "a.txt", Encoding.ASCII.GetBytes("secret data") } };
        var (engine, entries, received, peer, listener) = Start(files, true, SimpleSSLClientTests.ServerCertificate());
        try
        {
            engine.SessionState.TlsModeValue = 2;
            engine.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            Assert.Equal("docs\r\na.txt", engine.ListDir(true, true));
            Assert.Equal("secret data", Encoding.ASCII.GetString(engine.DownloadBytes("a.txt")));
            engine.UploadBytes(Encoding.ASCII.GetBytes("up"), "b.txt");
            Assert.Equal("up", Encoding.ASCII.GetString(files["b.txt"]));
            engine.Disconnect();
            Assert.True(peer.Wait(10000));
        }
        finally
        {
            listener.Stop();
        }
    }

    [Fact]
    public void ActiveModeListAndDownload()
    {
        var files = new Dictionary<string, byte[]> { { "a.txt", Encoding.ASCII.GetBytes("active data") } };
        var (engine, entries, received, peer, listener) = Start(files, true);
        try
        {
            engine.SetPassiveMode(false);
            engine.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            Assert.Equal("docs\r\na.txt", engine.ListDir(true, true));
            Assert.Equal("active data", Encoding.ASCII.GetString(engine.DownloadBytes("a.txt")));
            Assert.Contains("200 PORT ok", received);
            engine.Disconnect();
            Assert.True(peer.Wait(10000));
        }
        finally
        {
            listener.Stop();
        }
    }
}
