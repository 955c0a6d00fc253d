using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ibe160C;
using Xunit;

// Drives Oftpserver's engine OftpServerEngine (what the component creates) on 127.0.0.1 with the built OFTP 2.0
// client engine (what Oftpclient creates) as the peer: it logs on, sends a file, takes the server's
// end-to-end response and logs off.
public class OftpserverTests {
    private sealed class Owner : IJb, Pn {
        public bool Refuse;
        public string Received = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
        public string Log = "";
        public void FireConnectionRequest(string address, int port, bool[] accept) { }
        public void FireConnected(string connectionId, int statusCode, string description) { }
        public void FireDisconnected(string connectionId, int statusCode, string description) { }
        public void FireError(string connectionId, int errorCode, string description) { Log += "error " + errorCode + " " + description + ";"; }
        public void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { }
        public void FireSSLStatus(string connectionId, string message) { }
        public void FireAcceptConnection(string connectionId, string clientSSIDCode, string clientPassword, int clientVersion, int[] serverVersion, bool[] accept, int[] errorCode, string[] errorDescription) {
            Log += "logon " + clientSSIDCode + ";";
            if (Refuse || clientPassword != "SECRETA") { accept[0] = false; errorCode[0] = 4; }
        }
        public void FireAcceptFile(string connectionId, string virtualFileName, string virtualFileDate, string destination, string originator, bool[] accept, string[] filename, bool[] overwrite, int[] errorCode, string[] errorDescription) { filename[0] = Received; }
        public void FireCertificateReceived(string connectionId, string certificateFileName, int certificateExchangeType) { }
        public void FireEndResponse(string connectionId, string virtualFileName, string virtualFileDate, string destination, string originator, string creator, int reasonCode, string reasonText, string[] fileHash, string signature, int direction) { }
        public void FireEndTransfer(string connectionId, int direction, string localFile, string virtualFileName, string virtualFileDate, string destination, string originator, int reasonCode, string reasonText, long fileSize, string fileHash, bool[] sendEndResponse) { Log += "received " + virtualFileName + " " + fileSize + ";"; }
        public void FirePITrail(string connectionId, int direction, byte[] data, int commandId, string commandDescription) { }
        public void FireReadyToSend(string connectionId) { }
        public void FireStartTransfer(string connectionId, int direction, string[] localFile, string virtualFileName, string virtualFileDate, string destination, string originator) { }
        public void FireTransfer(string connectionId, int direction, string localFile, string virtualFileName, string virtualFileDate, string destination, string originator, long bytesTransferred, byte[] text) { }
    }

    private sealed class Sink : nsoftware.InEDIInt.IEventSink {
        public string EndResponse = "";
        public void FireAcceptFile(string n, string d, string de, string o, bool[] a, string[] f, bool[] ov, int[] e, string[] ed) { }
        public void FireCertificateReceived(string f, int t) { }
        public void FireEndResponse(string n, string d, string de, string o, string c, int r, string rt, string[] h, string s, int dir) { EndResponse += n + ":" + de + ":" + o + ";"; }
        public void FireEndTransfer(int dir, string l, string n, string d, string de, string o, int r, string rt, long size, string h, bool[] s) { }
        public void FireError(int c, string d) { }
        public void FirePITrail(int dir, byte[] data, int id, string d) { }
        public void FireSSLServerAuthentication(byte[] c, string s, string i, string st, bool[] a) { }
        public void FireSSLStatus(string m) { }
        public void FireStartTransfer(int dir, string[] l, string n, string d, string de, string o) { }
        public void FireTransfer(int dir, string l, string n, string d, string de, string o, long b, byte[] t) { }
    }

    // The server engine listening on 127.0.0.1, pumped on a worker until the test ends.
    private static (OftpServerEngine, CancellationTokenSource) Server(Owner owner) {
        var server = new OftpServerEngine(owner, new object());
        server.SetLocalHost("127.0.0.1");
        server.SetLocalPort(0);
        server.SetServerSSIDCode("O0013000002PARTNERB");
        server.SetServerSFIDCode("O0013000002PARTNERB");
        server.SetServerPassword("SECRETB");
        server.Ec(true);
        var stop = new CancellationTokenSource();
        Task.Run(() => { while (!stop.IsCancellationRequested) { server.fl(); Thread.Sleep(5); } });
        return (server, stop);
    }

    private static nsoftware.InEDIInt.Oftpclient Client(int port, Sink sink) {
        var client = new nsoftware.InEDIInt.Oftpclient(sink, new object());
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
    public void TakesAFileFromAnOftpClientAndAnswersWithAnEndToEndResponse() {
        var owner = new Owner();
        var (server, stop) = Server(owner);
        try {
            var sink = new Sink();
            var client = Client(server.EE(), sink);
            string text = string.Concat(Enumerable.Range(0, 200).Select(i => "LINE " + i + " OF THE INVOICE FILE\n"));
            client.Logon();
            client.SetUploadStream(new MemoryStream(Encoding.ASCII.GetBytes(text)));
            client.SendFile("invoice.txt", "INVOICE001");
            client.ReceiveFiles();
            client.Logoff();
            Assert.Equal(text, File.ReadAllText(owner.Received));
            Assert.Contains("logon O0013000001PARTNERA;", owner.Log);
            Assert.Contains("received INVOICE001 " + text.Length + ";", owner.Log);
            Assert.Equal("INVOICE001:O0013000001PARTNERA:O0013000002PARTNERB;", sink.EndResponse);
        } finally {
            stop.Cancel();
        }
    }

    [Fact]
    public void ARefusedLogonEndsTheSession() {
        var owner = new Owner { Refuse = true };
        var (server, stop) = Server(owner);
        try {
            var error = Assert.Throws<nsoftware.InEDIInt.InEDIException>(() => Client(server.EE(), new Sink()).Logon());
            Assert.Contains("Invalid password", error.get_Message());
        } finally {
            stop.Cancel();
        }
    }
}
