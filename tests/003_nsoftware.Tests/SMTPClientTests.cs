using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

// The SMTPClient engine Core.SmtpComponent (no public CamelCase SMTPClient class is in the repo) sends a message built
// through the mail units (Core.MailWriter2's structure and header on SBMIME's TElMessage, assembled after the refusing
// licence check that WriteToStream begins with) to a scripted SMTP peer on 127.0.0.1 that records the envelope and data.
public class SMTPClientTests
{
    class Session { public List<string> Commands = new List<string>(); public string Data = ""; }

    static Task<Session> Peer(TcpListener listener, string rcptReply)
    {
        return Task.Run(() =>
        {
            var got = new Session();
            using (var c = listener.AcceptTcpClient())
            {
                var s = c.GetStream();
                s.ReadTimeout = 30000;
                var r = new StreamReader(s, Encoding.ASCII);
                var w = new StreamWriter(s, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                w.WriteLine("220 mx.test ready");
                string line;
                while ((line = r.ReadLine()) != null)
                {
                    got.Commands.Add(line);
                    if (line.StartsWith("EHLO")) w.Write("250-mx.test\r\n250-AUTH LOGIN PLAIN\r\n250-SIZE 1000000\r\n250 8BITMIME\r\n");
                    else if (line == "AUTH LOGIN") w.WriteLine("334 VXNlcm5hbWU6");
                    else if (got.Commands.Count > 1 && got.Commands[got.Commands.Count - 2] == "AUTH LOGIN") w.WriteLine("334 UGFzc3dvcmQ6");
                    else if (got.Commands.Count > 2 && got.Commands[got.Commands.Count - 3] == "AUTH LOGIN") w.WriteLine("235 2.7.0 accepted");
                    else if (line.StartsWith("RCPT")) w.WriteLine(rcptReply);
                    else if (line == "DATA")
                    {
                        w.WriteLine("354 go ahead");
                        var data = new StringBuilder();
                        while ((line = r.ReadLine()) != ".") data.Append(line).Append("\r\n");
                        got.Data = data.ToString();
                        w.WriteLine("250 2.0.0 queued");
                    }
                    else if (line == "QUIT") { w.WriteLine("221 bye"); break; }
                    else w.WriteLine("250 ok");
                }
            }
            return got;
        });
    }

    static byte[] BuildMessage()
    {
        var writer = new Core.MailWriter2(null, new object());
        writer.GetFromList().Add(new Core.MailAddressRecord("Anna", "anna@example.org"));
        writer.GetToList().Add(new Core.MailAddressRecord("Bob", "bob@example.org"));
        writer.GetMessage().SetCharset("Quarterly report");    // the subject
        writer.GetMessage().SetComments("Numbers follow.\r\n.\r\nEnd."); // the plain text, with a lone dot line
        var message = new SBMIME.TElMessage(false, "");
        writer.SetupStructure(message);
        writer.SetupHeader(message);
        var output = new MemoryStream();
        Assert.Equal(0, message.MainPart.Assemble(output, "utf-8", SBMIME.TElHeaderEncoding.heAutoDetect, "", "base64"));
        return output.ToArray();
    }

    static Core.SmtpComponent Engine()
    {
        var engine = new Core.SmtpComponent(null, null);
        engine.SetUserName("anna");
        engine.SetPassword("secret");
        return engine;
    }

    [Fact]
    public void MessageSentThroughEngine()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            byte[] message = BuildMessage();
            var peer = Peer(listener, "250 2.1.5 ok");
            var engine = Engine();
            engine.Connect("127.0.0.1", port);
            engine.SendBytes(message);
            engine.Close();
            var got = peer.Result;
            // LOGIN comes before PLAIN in the engine's method order.
            int auth = got.Commands.IndexOf("AUTH LOGIN");
            Assert.Equal(new[] { "YW5uYQ==", "c2VjcmV0" }, got.Commands.GetRange(auth + 1, 2));
            Assert.Contains("MAIL FROM:<anna@example.org> SIZE=" + message.Length, got.Commands);
            Assert.Contains("RCPT TO:<bob@example.org>", got.Commands);
            Assert.Equal(Encoding.ASCII.GetString(message).TrimEnd('\r', '\n') + "\r\n", got.Data.Replace("\r\n..", "\r\n."));
            Assert.Contains("\r\n..\r\n", got.Data);
            Assert.Contains("Subject: Quarterly report", got.Data);
        }
        finally { listener.Stop(); }
    }

    [Fact]
    public void RejectedRecipientAndLicenceRefusal()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var peer = Peer(listener, "550 5.1.1 no such user");
            var engine = Engine();
            engine.Connect("127.0.0.1", port);
            var e = Assert.ThrowsAny<Exception>(() => engine.SendBytes(BuildMessage()));
            Assert.Contains("550 5.1.1 no such user", e.Message);

            // The engine's own SendMessage writes the message with MailWriter2, whose WriteToStream refuses the licence.
            var mime = new Core.MimeMessage();
            mime.SetCharset("x");
            engine.SetMessage(mime);
            Assert.ThrowsAny<Exception>(() => engine.SendMessage());
            engine.Close();
            Assert.DoesNotContain("DATA", peer.Result.Commands);
        }
        finally { listener.Stop(); }
    }

    [Fact]
    public void ConnectWorksAgainAfterAFailedConnect()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The first peer turns the session down in its greeting and hangs up.
            var refusing = Task.Run(() =>
            {
                using (var c = listener.AcceptTcpClient())
                    new StreamWriter(c.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true }.WriteLine("554 5.3.2 no service");
            });
            var engine = Engine();
            Assert.ThrowsAny<Exception>(() => engine.Connect("127.0.0.1", port));
            refusing.Wait();

            var peer = Peer(listener, "250 2.1.5 ok");
            engine.Connect("127.0.0.1", port);
            engine.SendBytes(BuildMessage());
            engine.Close();
            Assert.Contains("RCPT TO:<bob@example.org>", peer.Result.Commands);
        }
        finally { listener.Stop(); }
    }
}
