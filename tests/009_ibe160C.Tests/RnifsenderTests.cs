using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ibe160C;
using Xunit;

// Drives Rnifsender's engine RnifSenderEngine (what the component creates) against an HTTP peer on 127.0.0.1
// that takes one RNIF 2.0 POST and answers with the same business message (a sync reply).
public class RnifsenderTests {
    private static (int, Task<string>) Peer() {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var peer = Task.Run(() => {
            using (var c = listener.AcceptTcpClient()) {
                c.ReceiveTimeout = 10000;
                var s = c.GetStream();
                var head = new StringBuilder();
                while (!head.ToString().EndsWith("\r\n\r\n")) head.Append((char)s.ReadByte());
                string[] lines = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                int length = int.Parse(lines.First(l => l.StartsWith("Content-Length:")).Substring(15).Trim());
                var body = new byte[length];
                for (int read = 0; read < length;) read += s.Read(body, read, length - read);
                string type = lines.First(l => l.StartsWith("Content-Type:"));
                byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\n" + type + "\r\nContent-Length: " + length + "\r\n\r\n").Concat(body).ToArray();
                s.Write(answer, 0, answer.Length);
                listener.Stop();
                return head + Encoding.ASCII.GetString(body);
            }
        });
        return (((IPEndPoint)listener.LocalEndpoint).Port, peer);
    }

    private static RnifSenderEngine Engine(int port) {
        var engine = new RnifSenderEngine(null, new object());
        engine.SetURL("http://127.0.0.1:" + port + "/rnif");
        engine.SetPIPCode("3A4");
        engine.SetPIPInstanceId("PIP-0001");
        engine.SetPIPVersion("V02.00");
        engine.SetBusinessActivity("Request Purchase Order");
        engine.SetFromRole("Buyer");
        engine.SetFromService("Buyer Service");
        engine.SetToRole("Seller");
        engine.SetToService("Seller Service");
        engine.SetActionCode("Purchase Order Request Action");
        engine.SetMessageReceiverId("987654321");
        engine.SetMessageSenderId("123456789");
        engine.SetMessageTrackingId("TRACK-42");
        engine.SetServiceContent("<Pip3A4PurchaseOrderRequest><PurchaseOrder>4711</PurchaseOrder></Pip3A4PurchaseOrderRequest>");
        return engine;
    }

    [Fact]
    public void PostsAnRnif2MessageAndParsesTheSyncReply() {
        var (port, peer) = Peer();
        var engine = Engine(port);
        engine.Post();
        string request = peer.Result;
        Assert.Contains("x-RN-Version: RosettaNet/V02.00", request);
        Assert.Contains("x-RN-Response-Type: sync", request);
        Assert.Contains("<GlobalProcessIndicatorCode>3A4</GlobalProcessIndicatorCode>", request);
        Assert.Contains("<GlobalBusinessIdentifier>987654321</GlobalBusinessIdentifier>", request);
        Assert.Contains("<InstanceIdentifier>TRACK-42</InstanceIdentifier>", request);
        Assert.Contains("<PurchaseOrder>4711</PurchaseOrder>", request);
        Assert.Contains("200 OK", engine.GetReplyHeaders());
    }

    [Fact]
    public void AnUnsignedReplyIsRefusedWhereASignatureIsRequired() {
        var (port, peer) = Peer();
        var engine = Engine(port);
        ((um)engine).Config("RequireSignature=true");
        var error = Assert.Throws<EdiEngineException>(() => engine.Post());
        Assert.Contains("A signature was expected and not provided.", error.w());
        peer.Wait();
    }
}
