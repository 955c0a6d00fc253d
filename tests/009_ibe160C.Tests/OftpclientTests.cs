using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;
using Engine = nsoftware.InEDIInt.Oftpclient;

// Drives Oftpclient's engine (nsoftware.InEDIInt.Oftpclient, what the component creates) against
// an OFTP 2.0 responder on 127.0.0.1 that takes one file, answers it with an end-to-end response
// when it has the turn, and hands the turn back.
public class OftpclientTests {
    private sealed class Sink : nsoftware.InEDIInt.IEventSink {
        public string EndResponse = "";
        public void FireAcceptFile(string n, string d, string de, string o, bool[] a, string[] f, bool[] ov, int[] e, string[] ed) { }
        public void FireCertificateReceived(string f, int t) { }
        public void FireEndResponse(string n, string d, string de, string o, string c, int r, string rt, string[] h, string s, int dir) { EndResponse += dir + ":" + n + ":" + de + ":" + o + ";"; }
        public void FireEndTransfer(int dir, string l, string n, string d, string de, string o, int r, string rt, long size, string h, bool[] s) { }
        public void FireError(int c, string d) { }
        public void FirePITrail(int dir, byte[] data, int id, string d) { }
        public void FireSSLServerAuthentication(byte[] c, string s, string i, string st, bool[] a) { }
        public void FireSSLStatus(string m) { }
        public void FireStartTransfer(int dir, string[] l, string n, string d, string de, string o) { }
        public void FireTransfer(int dir, string l, string n, string d, string de, string o, long b, byte[] t) { }
    }

    private static void Send(Stream s, string text) {
        byte[] c = Encoding.ASCII.GetBytes(text);
        int length = c.Length + 4;
        s.Write(new byte[] { 0x10, (byte)(length >> 16), (byte)(length >> 8), (byte)length }.Concat(c).ToArray(), 0, length);
    }

    private static byte[] Read(Stream s) {
        var h = new byte[4];
        for (int r = 0; r < 4;) r += s.Read(h, r, 4 - r);
        var c = new byte[((h[1] << 16) | (h[2] << 8) | h[3]) - 4];
        for (int r = 0; r < c.Length;) r += s.Read(c, r, c.Length - r);
        return c;
    }

    // The responder: credit 2, so a file of several buffers needs Set Credit answers.
    private static (int, Task<string>) Peer(bool refuse) {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var peer = Task.Run(() => {
            using (var c = listener.AcceptTcpClient()) {
                listener.Stop();
                c.ReceiveTimeout = 10000;
                var s = c.GetStream();
                Send(s, "IODETTE FTP READY \r");
                string ssid = Encoding.ASCII.GetString(Read(s));
                Send(s, "X5" + "O0013000002PARTNERB".PadRight(25) + "SECRETB ".PadRight(8) + "00128" + "BNNN002N" + new string(' ', 12) + "\r");
                string sfid = Encoding.ASCII.GetString(Read(s));
                if (refuse) { Send(s, "312N010Unknown VFN"); return ssid + sfid; }
                Send(s, "2" + new string('0', 17));
                var data = new MemoryStream();
                int blocks = 0;
                byte[] cmd;
                while ((cmd = Read(s))[0] == 'D') {
                    for (int i = 1; i < cmd.Length; i += 1 + (cmd[i] & 0x3f)) data.Write(cmd, i + 1, cmd[i] & 0x3f);
                    if (++blocks % 2 == 0) Send(s, "C  ");
                }
                Send(s, "4N");
                string cd = Encoding.ASCII.GetString(Read(s));
                Send(s, "E" + sfid.Substring(1, 47) + new string(' ', 8) + sfid.Substring(81, 25) + sfid.Substring(56, 25) + "\0\0\0\0");
                string rtr = Encoding.ASCII.GetString(Read(s));
                Send(s, "R");
                string esid = Encoding.ASCII.GetString(Read(s));
                return ssid + "|" + sfid + "|" + Encoding.ASCII.GetString(data.ToArray()) + "|" + (char)cmd[0] + cd + rtr + esid;
            }
        });
        return (((IPEndPoint)listener.LocalEndpoint).Port, peer);
    }

    private static Engine Client(int port, Sink sink) {
        var client = new Engine(sink, new object());
        client.set_RemoteHost("127.0.0.1");
        client.set_RemotePort(port);
        client.set_ClientSSIDCode("O0013000001PARTNERA");
        client.set_ClientPassword("SECRETA");
        client.set_ClientSFIDCode("O0013000001PARTNERA");
        client.set_ServerSSIDCode("O0013000002PARTNERB");
        client.set_ServerPassword("SECRETB");
        client.set_ServerSFIDCode("O0013000002PARTNERB");
        client.set_VirtualFileDate("20261213101500");
        return client;
    }

    [Fact]
    public void SendsAFileAndTakesTheEndToEndResponseWhenTheServerHasTheTurn() {
        var (port, peer) = Peer(false);
        var sink = new Sink();
        var client = Client(port, sink);
        string text = string.Concat(Enumerable.Range(0, 40).Select(i => "LINE " + i + " OF THE INVOICE FILE\n"));
        client.Logon();
        client.SetUploadStream(new MemoryStream(Encoding.ASCII.GetBytes(text)));
        client.SendFile("invoice.txt", "INVOICE001");
        client.ReceiveFiles();
        client.Logoff();
        string[] seen = peer.Result.Split('|');
        Assert.StartsWith("X5O0013000001PARTNERA      SECRETA 02048B", seen[0]);
        Assert.StartsWith("HINVOICE001" + new string(' ', 19) + "202612131015000000", seen[1]);
        Assert.Contains("O0013000002PARTNERB      O0013000001PARTNERA      U", seen[1]);
        Assert.Equal(text, seen[2]);
        Assert.Equal("TRPF", seen[3].Substring(0, 4));
        Assert.Equal("1:INVOICE001:O0013000001PARTNERA:O0013000002PARTNERB;", sink.EndResponse);
    }

    [Fact]
    public void ARefusedStartFileIsAnErrorWithTheServersReason() {
        var (port, peer) = Peer(true);
        var client = Client(port, new Sink());
        client.Logon();
        client.SetUploadStream(new MemoryStream(new byte[] { 1 }));
        var error = Assert.Throws<nsoftware.InEDIInt.InEDIException>(() => client.SendFile("invoice.txt", "INVOICE001"));
        Assert.Equal(12, error.get_ErrorCode());
        Assert.Contains("Unknown VFN", error.get_Message());
        peer.Wait();
        client.Logoff();
    }
}
