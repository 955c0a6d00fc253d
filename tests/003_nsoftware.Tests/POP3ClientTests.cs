using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Core;
using Xunit;

// The POP3Client engine Core.Pop3Session (the component creates it) against a scripted POP3 peer on 127.0.0.1.
// Connect reaches TElPOP3Client.Open, which begins with the refusing CheckLicenseKey, so the test takes Connect's steps
// with Open replaced by its steps after the check (socket, greeting, CAPA); login, LIST and RETR run as the engine has them.
public class POP3ClientTests
{
    const string Message = "From: a@example.org\r\nTo: b@example.org\r\nSubject: hi\r\n\r\nline one\r\n.dot line\r\n";

    // Serves one session; returns the commands received.
    static Task<List<string>> Peer(TcpListener listener, string greeting, Func<string, string> answer)
    {
        return Task.Run(() =>
        {
            var got = new List<string>();
            using (var c = listener.AcceptTcpClient())
            {
                var s = c.GetStream();
                s.ReadTimeout = 30000;
                var r = new StreamReader(s, Encoding.ASCII);
                var w = new StreamWriter(s, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                w.WriteLine(greeting);
                string line;
                while ((line = r.ReadLine()) != null)
                {
                    got.Add(line);
                    w.Write(answer(line));
                    if (line == "QUIT") break;
                }
            }
            return got;
        });
    }

    static Pop3Session Connect(Pop3Session engine, int port, string user, string password)
    {
        engine.SetUserName(user);
        engine.SetPassword(password);
        engine.CreateClient("127.0.0.1", port);
        var client = engine.FClient;
        client.SocketTimeout = 30000;
        client.OpenSocket();
        string greeting = client.ReceiveLine();
        int l = greeting.IndexOf('<'), r = greeting.IndexOf('>');
        if (l >= 0 && r > l)
        {
            client.FTimestamp = Encoding.ASCII.GetBytes(greeting.Substring(l, r - l + 1));
            client.FExtAPOPSupported = true;
        }
        client.InternalGetCapabilities(false);
        engine.CaptureResponse();
        engine.Tracker.Update(client);
        engine.Authenticate();
        return engine;
    }

    [Fact]
    public void ListAndRetrieveThroughEngine()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            const string stamp = "<1896.697170952@127.0.0.1>";
            string digest = BitConverter.ToString(MD5.Create().ComputeHash(Encoding.ASCII.GetBytes(stamp + "secret"))).Replace("-", "").ToLowerInvariant();
            var peer = Peer(listener, "+OK ready " + stamp, cmd =>
                cmd == "CAPA" ? "+OK\r\nUSER\r\nUIDL\r\n.\r\n" :
                cmd == "APOP anna " + digest ? "+OK maildrop has 2 messages\r\n" :
                cmd == "LIST" ? "+OK 2 messages\r\n1 120\r\n2 " + Message.Length + "\r\n.\r\n" :
                cmd == "RETR 2" ? "+OK\r\n" + Message.Replace("\r\n.", "\r\n..") + ".\r\n" :
                cmd == "QUIT" ? "+OK bye\r\n" : "-ERR unexpected\r\n");
            var engine = Connect(new Pop3Session(null, null), port, "anna", "secret");
            engine.RefreshMessageList();
            Assert.Equal(2, engine.GetMessages().Count);
            byte[] got = engine.ReadMessage(1);
            engine.CloseSession();
            Assert.Equal(Message, Encoding.ASCII.GetString(got));
            Assert.Contains("APOP anna " + digest, peer.Result);
            Assert.Contains("RETR 2", peer.Result);
        }
        finally { listener.Stop(); }
    }

    [Fact]
    public void RetrieveIntoBufferUnstuffsDotLinesOnce()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var peer = Peer(listener, "+OK ready", cmd =>
                cmd == "CAPA" ? "+OK\r\nUSER\r\n.\r\n" :
                cmd == "USER anna" ? "+OK\r\n" :
                cmd == "PASS secret" ? "+OK maildrop has 1 message\r\n" :
                cmd == "RETR 1" ? "+OK\r\n" + Message.Replace("\r\n.", "\r\n..") + ".\r\n" :
                cmd == "QUIT" ? "+OK bye\r\n" : "-ERR unexpected\r\n");
            var engine = Connect(new Pop3Session(null, null), port, "anna", "secret");
            var buffer = new byte[1024];
            int size = engine.FClient.ReceiveMessage(1, buffer, 0, buffer.Length);
            engine.CloseSession();
            Assert.Equal(Message, Encoding.ASCII.GetString(buffer, 0, size));
            Assert.Contains("RETR 1", peer.Result);
        }
        finally { listener.Stop(); }
    }

    [Fact]
    public void WrongPasswordAndLicenceRefusal()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var peer = Peer(listener, "+OK ready", cmd =>
                cmd == "CAPA" ? "+OK\r\nUSER\r\n.\r\n" :
                cmd.StartsWith("PASS") ? "-ERR [AUTH] invalid password\r\n" :
                cmd == "QUIT" ? "+OK\r\n" : "+OK\r\n");
            var failed = new Pop3Session(null, null);
            var e = Assert.ThrowsAny<Exception>(() => Connect(failed, port, "anna", "wrong"));
            failed.CloseSession();
            Assert.Contains("Authorization failed. Server says: [AUTH] invalid password", e.Message);
            Assert.Contains("PASS wrong", peer.Result);

            // The public path: Connect stops at TElPOP3Client.Open's refusing licence check.
            var engine = new Pop3Session(null, null);
            Assert.ThrowsAny<Exception>(() => engine.Connect("127.0.0.1", port));
        }
        finally { listener.Stop(); }
    }
}
