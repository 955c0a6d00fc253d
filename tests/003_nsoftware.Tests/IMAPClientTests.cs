using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using SBIMAPClient;
using Xunit;

// The IMAP client unit (SBIMAPClient.TElIMAPClient: no public IMAP component over it is in the tree) against a scripted
// IMAP peer on 127.0.0.1. Open begins with the refusing CheckLicenseKey, so the test takes Open's steps after the check
// (socket, greeting, CAPABILITY); SASL login (CRAM-MD5), SELECT, FETCH and LOGOUT run as the unit has them; the fetched message is read
// back by the MIME unit's parser, a FETCH line by the public message summary's core (Core.IMAPMessageCore).
public class IMAPClientTests
{
    const string Mail = "From: anna@example.org\r\nTo: bob@example.org\r\nSubject: Plan (draft)\r\n\r\nSee \"notes\" \\ [v2] {3}\r\n";

    // Serves one session: answer(command) gives the reply, "$T" standing for the command's tag; returns the lines received.
    static Task<List<string>> Peer(TcpListener listener, Func<string, string> answer)
    {
        return Task.Run(() =>
        {
            var got = new List<string>();
            using (var c = listener.AcceptTcpClient())
            {
                var s = c.GetStream();
                s.ReadTimeout = 30000;
                var r = new StreamReader(s, Encoding.ASCII);
                var w = new StreamWriter(s, Encoding.ASCII) { AutoFlush = true };
                w.Write("* OK IMAP4rev1 ready\r\n");
                string line, tag = "";
                while ((line = r.ReadLine()) != null)
                {
                    got.Add(line);
                    int sp = line.IndexOf(' ');
                    string cmd = line;
                    if (sp > 0 && !line.StartsWith("AUTHENTICATE")) { tag = line.Substring(0, sp); cmd = line.Substring(sp + 1); }
                    w.Write(answer(cmd).Replace("$T", tag));
                    if (cmd == "LOGOUT") break;
                }
            }
            return got;
        });
    }

    static TElIMAPClient Open(int port, string user, string password)
    {
        var client = new TElIMAPClient { Address = "127.0.0.1", Port = port, Username = user, Password = password };
        client.SocketTimeout = 30000;
        client.OpenSocket();
        client.FState = TSBIMAPState.imapNotAuthenticated;
        string greeting = client.ReceiveLine();
        client.FTagCounter = 1;
        client.FLastTag = "";
        client.ClearCapabilities();
        if (!client.ParseCapabilitiesFromGreeting(greeting))
            client.InternalGetCapabilities();
        return client;
    }

    [Fact]
    public void SelectFetchAndReadBack()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            const string challenge = "<1896.697170952@127.0.0.1>";
            string cram = Convert.ToBase64String(Encoding.ASCII.GetBytes("anna " + BitConverter.ToString(new HMACMD5(Encoding.ASCII.GetBytes("secret"))
                .ComputeHash(Encoding.ASCII.GetBytes(challenge))).Replace("-", "").ToLowerInvariant()));
            int size = Encoding.ASCII.GetByteCount(Mail);
            var peer = Peer(listener, cmd =>
                cmd == "CAPABILITY" ? "* CAPABILITY IMAP4rev1 AUTH=CRAM-MD5\r\n$T OK done\r\n" :
                cmd == "AUTHENTICATE CRAM-MD5" ? "+ " + Convert.ToBase64String(Encoding.ASCII.GetBytes(challenge)) + "\r\n" :
                cmd == cram ? "$T OK [CAPABILITY IMAP4rev1 IDLE] Logged in\r\n" :
                cmd == "SELECT INBOX" ? "* 2 EXISTS\r\n* 1 RECENT\r\n* OK [UIDVALIDITY 3857] UIDs valid\r\n* OK [UIDNEXT 9] next\r\n" +
                    "* FLAGS (\\Answered \\Seen \\Deleted)\r\n$T OK [READ-WRITE] SELECT completed\r\n" :
                cmd == "FETCH 1:2 (UID FLAGS BODY[HEADER.FIELDS (SUBJECT)])" ?
                    "* 1 FETCH (UID 4 FLAGS (\\Seen) BODY[HEADER.FIELDS (SUBJECT)] {12}\r\nSubject: a\r\n)\r\n" +
                    "* 2 FETCH (UID 7 FLAGS () BODY[HEADER.FIELDS (SUBJECT)] \"Subject: \\\"b\\\"\")\r\n$T OK FETCH done\r\n" :
                cmd == "FETCH 2 RFC822" ? "* 2 FETCH (RFC822 {" + size + "}\r\n" + Mail + ")\r\n$T OK FETCH done\r\n" :
                cmd == "LOGOUT" ? "* BYE bye\r\n$T OK LOGOUT done\r\n" : "$T BAD unexpected\r\n");
            var client = Open(port, "anna", "secret");
            client["CRAM-MD5"] = true;
            client.Login();
            TElIMAPMailBoxState box = client.SelectBox("INBOX");
            Assert.Equal(new[] { 2, 1, 3857, 9 }, new[] { box.TotalMessages, box.RecentMessages, box.UIDValidity, box.NextUID });
            Assert.True(box.ReadWrite);
            Assert.Equal(1 | 8 | 4, (int)box.Flags);

            TElIMAPFetchResponse items = client.Fetch(1, 2, false, "UID FLAGS BODY[HEADER.FIELDS (SUBJECT)]");
            Assert.Equal(2, items.Count);
            Assert.Equal(4L, items[0].GetByName("UID").Number);
            Assert.Equal(8, (int)items[0].GetByName("FLAGS").Flags);
            Assert.Equal("Subject: a\r\n", items[0].GetByName("BODY[HEADER.FIELDS (SUBJECT)]").RawValue);
            Assert.Equal("Subject: \"b\"", items[1].GetByName("BODY[HEADER.FIELDS (SUBJECT)]").RawValue);
            // The public message summary over Core.IMAPMessageCore, loaded from the FETCH line (header parsed by the MIME unit).
            var core = new Core.IMAPMessageCore();
            core.Load(items[0]);
            var info = new nsoftware.SecureBlackbox.IMAPMessageInfo(core);
            Assert.Equal(new object[] { "a", 4, 0x20 }, new object[] { info.Subject, info.UID, info.Flags });

            var stream = new MemoryStream();
            client.FetchMessage(2, false, stream);
            client.Close(false);
            Assert.Equal(Mail, Encoding.ASCII.GetString(stream.ToArray()));
            var read = Tests003.MimeMessageTests.ReadBack(stream.ToArray(), out int result);
            Assert.Equal(0, result);
            Assert.Equal("Plan (draft)", read.Header.GetField("Subject", 0).Value);
            Assert.Equal("See \"notes\" \\ [v2] {3}", read.GetText().TrimEnd());
            Assert.Contains(cram, peer.Result);
            Assert.Contains("0007 LOGOUT", peer.Result);
        }
        finally { listener.Stop(); }
    }

    [Fact]
    public void RejectedLoginAndLicenceRefusal()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var peer = Peer(listener, cmd =>
                cmd == "CAPABILITY" ? "* CAPABILITY IMAP4rev1\r\n$T OK done\r\n" :
                cmd.StartsWith("LOGIN") ? "$T NO [AUTHENTICATIONFAILED] Invalid credentials\r\n" :
                cmd == "LOGOUT" ? "* BYE bye\r\n$T OK LOGOUT done\r\n" : "$T BAD unexpected\r\n");
            var client = Open(port, "anna", "wrong pass");
            var e = Assert.Throws<EElIMAPError>(() => client.Login());
            Assert.Throws<EElIMAPError>(() => client.SelectBox("INBOX"));
            client.Close(false);
            Assert.Equal("Authorization failed. Server says: Invalid credentials", e.Message);
            Assert.Contains("0002 LOGIN anna \"wrong pass\"", peer.Result);

            // The public path: Open stops at the unit's refusing licence check.
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => new TElIMAPClient { Address = "127.0.0.1", Port = port }.Open());
        }
        finally { listener.Stop(); }
    }

    // The message summary's core keeps an extra header that the field list names as headers are written ("X-Mailer"):
    // both sides are compared without dashes and upper-cased.
    [Fact]
    public void MessageCoreKeepsRequestedHeaderNamedInMixedCase()
    {
        var core = new Core.IMAPMessageCore();
        string[] fields = { "Reply-To", "X-Mailer" };
        Assert.True(core.ShouldIncludeField("X-Mailer", fields));
        Assert.True(core.ShouldIncludeField("x-mailer", fields));
        Assert.False(core.ShouldIncludeField("X-Spam", fields));
    }

    // SCRAM-SHA-256 (a mechanism CreateSASLClient names, written from it) against the exchange of RFC 7677 section 3.
    [Fact]
    public void ScramSha256FollowsRfc7677()
    {
        var c = (SBSASL.TElSASLScramClient)SBSASL.__Global.CreateSASLClient("SCRAM-SHA-256");
        c["UserName"] = "user";
        c["Password"] = "pencil";
        c.FCNonce = "rOprNGfwEbeRWgbNEkqO";
        Func<string, string> step = m => { byte[] r; c.ProcessChallenge(Encoding.ASCII.GetBytes(m), out r); return Encoding.ASCII.GetString(r); };
        Assert.Equal("n,,n=user,r=rOprNGfwEbeRWgbNEkqO", step(""));
        const string nonce = "r=rOprNGfwEbeRWgbNEkqO%hvYDpWUa2RaTCAfuxFIlj)hNlF$k0";
        Assert.Equal("c=biws," + nonce + ",p=dHzbZapWIk4jUhN+Ute9ytag9zjfMHgsqmmiz7AndVQ=", step(nonce + ",s=W22ZaJ0SNY7soEsUEjb6gQ==,i=4096"));
        Assert.Throws<SBSASL.EElSASLError>(() => step("v=bm90IHRoZSBzaWduYXR1cmU="));
        Assert.False(c.Complete);
    }
}
