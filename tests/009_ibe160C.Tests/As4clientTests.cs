using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ibe160C;
using Xunit;

// Drives As4client's engine As4ClientEngine (what the component creates) against an AS4 receiver on 127.0.0.1
// that takes one ebMS 3 user message and answers with a receipt signal quoting its UserMessage.
public class As4clientTests {
    private static (int, Task<string>) Receiver(Func<string, string> receipt) {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var peer = Task.Run(() => {
            using (var c = listener.AcceptTcpClient()) {
                c.ReceiveTimeout = 10000;
                var s = c.GetStream();
                var head = new StringBuilder();
                while (!head.ToString().EndsWith("\r\n\r\n")) head.Append((char)s.ReadByte());
                string[] lines = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                int length = int.Parse(lines.First(l => l.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)).Substring(15).Trim());
                var body = new byte[length];
                for (int read = 0; read < length;) read += s.Read(body, read, length - read);
                string request = Encoding.UTF8.GetString(body);
                byte[] reply = Encoding.UTF8.GetBytes(receipt(request));
                byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/soap+xml; charset=utf-8\r\nContent-Length: " + reply.Length + "\r\n\r\n").Concat(reply).ToArray();
                s.Write(answer, 0, answer.Length);
                listener.Stop();
                return head + request;
            }
        });
        return (((IPEndPoint)listener.LocalEndpoint).Port, peer);
    }

    // A receipt signal for the message received: RefToMessageId is its MessageId, the receipt quotes its UserMessage.
    private static string Receipt(string request, string refToMessageId = null) {
        string userMessage = Regex.Match(request, "<eb3:UserMessage.*?</eb3:UserMessage>", RegexOptions.Singleline).Value;
        string messageId = refToMessageId ?? Regex.Match(userMessage, "<eb3:MessageId[^>]*>([^<]*)<").Groups[1].Value;
        const string eb = "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/";
        return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><soapenv:Envelope xmlns:soapenv=\"http://www.w3.org/2003/05/soap-envelope\"><soapenv:Header>"
            + "<eb3:Messaging xmlns:eb3=\"" + eb + "\" soapenv:mustUnderstand=\"true\"><eb3:SignalMessage><eb3:MessageInfo><eb3:Timestamp>2024-01-01T00:00:00Z</eb3:Timestamp>"
            + "<eb3:MessageId>receipt-1@127.0.0.1</eb3:MessageId><eb3:RefToMessageId>" + messageId + "</eb3:RefToMessageId></eb3:MessageInfo>"
            + "<eb3:Receipt>" + userMessage.Replace("<eb3:UserMessage", "<eb3:UserMessage xmlns:eb3=\"" + eb + "\"") + "</eb3:Receipt></eb3:SignalMessage></eb3:Messaging>"
            + "</soapenv:Header><soapenv:Body/></soapenv:Envelope>";
    }

    // The engine with the component's defaults, two parties and one X12 payload.
    private static As4ClientEngine Engine(int port) {
        var engine = new As4ClientEngine(null, new object());
        engine.SetService("http://docs.oasis-open.org/ebxml-msg/as4/200902/service");
        engine.SetServiceAction("http://docs.oasis-open.org/ebxml-msg/as4/200902/action");
        engine.SetSignatureAlgorithm("sha-256");
        engine.SetURL("http://127.0.0.1:" + port + "/as4");
        engine.GetAS4From().r("org:sender");
        engine.GetAS4To().r("org:receiver");
        engine.GetEDIData().Add(new IvE(Encoding.ASCII.GetBytes("ISA*00*          *00*~IEA*1*000000001~"), "application/edi-x12"));
        return engine;
    }

    [Fact]
    public void SendsAUserMessageAndChecksTheSyncReceipt() {
        var (port, peer) = Receiver(request => Receipt(request));
        var engine = Engine(port);
        engine.SendFiles();
        string request = peer.Result;
        Assert.Contains("<eb3:PartyId>org:sender</eb3:PartyId>", request);
        Assert.Contains("<eb3:Service>http://docs.oasis-open.org/ebxml-msg/as4/200902/service</eb3:Service>", request);
        Assert.Contains("ISA*00*", request);
        Assert.Equal(engine.GetOriginalSOAPMessageId(), engine.GetReceipt().m());
        Assert.Contains("org:receiver", engine.GetReceipt().K());
    }

    [Fact]
    public void AReceiptForAnotherMessageIsRefused() {
        var (port, peer) = Receiver(request => Receipt(request, "other@127.0.0.1"));
        var error = Assert.Throws<EdiEngineException>(() => Engine(port).SendFiles());
        Assert.Equal(1214, error.U());
        peer.Wait();
    }

    // The message parser is reset and reused for each incoming message: a role on one message's Security header
    // must not decide where the next message's Security header and header payload are looked for.
    [Fact]
    public void AReusedMessageParserForgetsTheLastSecurityRole() {
        var parser = new IEK(null, new object());
        foreach (string role in new[] { " soapenv:role=\"other\"", "" }) {
            parser.pt();
            parser.fq("Content-Type: application/soap+xml\r\n\r\n");
            parser.fB(new MemoryInputStream(Encoding.UTF8.GetBytes("<soapenv:Envelope xmlns:soapenv=\"http://www.w3.org/2003/05/soap-envelope\"><soapenv:Header>"
                + "<wsse:Security xmlns:wsse=\"urn:wsse\"" + role + "/><eb3:Messaging xmlns:eb3=\"urn:eb\"/></soapenv:Header><soapenv:Body/></soapenv:Envelope>")));
            parser.pY();
            Assert.Contains("Messaging", parser.pW());
        }
    }
}
