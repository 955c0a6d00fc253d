using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ibe160C;
using Xunit;

// Drives As1sender's engine As1SenderEngine (what the component creates): Send over SMTP, then Connect and
// ReadReceipt over POP3, against mail peers on 127.0.0.1 that answer from a script.
public class As1senderTests {
    // Serves one connection: greets, answers each command line with the next reply; "DATA" text is collected.
    internal static (int, Task<string>) Peer(params string[] replies) {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var peer = Task.Run(() => {
            using (var c = listener.AcceptTcpClient()) {
                c.ReceiveTimeout = 10000;
                var r = new StreamReader(c.GetStream(), Encoding.ASCII);
                var w = new StreamWriter(c.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                var got = new StringBuilder();
                w.WriteLine(replies[0]);
                for (int i = 1; i < replies.Length; i++) {
                    string line = r.ReadLine();
                    got.Append(line).Append("\n");
                    if (line == "DATA") { w.WriteLine("354 go"); while ((line = r.ReadLine()) != ".") got.Append(line).Append("\n"); }
                    w.WriteLine(replies[i]);
                }
                listener.Stop();
                return got.ToString();
            }
        });
        return (((IPEndPoint)listener.LocalEndpoint).Port, peer);
    }

    [Fact]
    public void SendsOverSmtpAndReadsTheReceiptOverPop3() {
        var (smtp, sent) = Peer("220 hi", "250 hello", "250 ok", "250 ok", "250 queued", "221 bye");
        var engine = new As1SenderEngine(null, new object());
        engine.SetTimeout(10);
        engine.SetFrom("a@partnera.test");
        engine.SetSendTo("b@partnerb.test");
        engine.SetMailServer("127.0.0.1");
        ((um)engine).Config("SMTPPort=" + smtp);
        engine.SetEDIData(new Ivx(Encoding.ASCII.GetBytes("ISA*00*...~"), "application/edi-x12"));
        engine.Send();
        string mail = sent.Result;
        Assert.Contains("MAIL FROM:<a@partnera.test>\nRCPT TO:<b@partnerb.test>\n", mail);
        Assert.Contains("To: b@partnerb.test\n", mail);
        Assert.Contains(Convert.ToBase64String(Encoding.ASCII.GetBytes("ISA*00*...~")), mail);

        string mdn = "From: b@partnerb.test\r\nTo: a@partnera.test\r\nSubject: receipt\r\nContent-Type: multipart/report; report-type=disposition-notification; boundary=\"r\"\r\n\r\n" +
            "--r\r\nContent-Type: text/plain\r\n\r\nReceived.\r\n--r\r\nContent-Type: message/disposition-notification\r\n\r\n" +
            "Original-Message-ID: <" + engine.GetMessageId() + ">\r\nDisposition: automatic-action/MDN-sent-automatically; processed\r\n\r\n--r--\r\n";
        var (pop, asked) = Peer("+OK ready", "+OK", "+OK", "+OK 1 " + mdn.Length, "+OK 1 " + mdn.Length, "+OK 1 u1",
            "+OK\r\n" + mdn.Replace("\r\n.", "\r\n..") + ".", "+OK\r\n" + mdn + ".", "+OK bye");
        ((um)engine).Config("POPPort=" + pop);
        engine.SetUser("user");
        engine.SetPassword("secret");
        engine.Connect();
        Assert.Equal(1, engine.GetMailMessageCount());
        Assert.Equal("u1", engine.GetMailMessageUID());
        engine.ReadReceipt();
        engine.Disconnect();
        Assert.Equal("USER user\nPASS secret\nSTAT\nLIST 1\nUIDL 1\nTOP 1 0\nRETR 1\nQUIT\n", asked.Result);
        Assert.Equal("b@partnerb.test", engine.GetSendTo());
        Assert.Contains("processed", engine.GetMDNReceipt().m());
    }

    [Fact]
    public void RefusedPop3LoginFails() {
        var (pop, asked) = Peer("+OK ready", "+OK", "-ERR bad password");
        var engine = new As1SenderEngine(null, new object());
        engine.SetTimeout(10);
        engine.SetMailServer("127.0.0.1");
        ((um)engine).Config("POPPort=" + pop);
        var error = Assert.Throws<EdiEngineException>(() => engine.Connect());
        Assert.Equal(770, error.U());
        Assert.Equal("USER \nPASS \n", asked.Result);
    }
}
