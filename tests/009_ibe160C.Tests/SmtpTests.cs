using System.Collections.Generic;
using ibe160C;
using Xunit;

// Drives Smtp's engine SmtpEngine the way the component wires it (SmtpEngine(owner, syncObj), the constructor's
// defaults, then the properties and Send) against a mail peer on 127.0.0.1.
public class SmtpTests {
    private sealed class Owner : Px {
        public List<string> Trail = new List<string>();
        public void FireError(int code, string description) { }
        public void FireExpand(string address) { Trail.Add("expand " + address); }
        public void FirePITrail(int direction, string text) { Trail.Add(direction + " " + text); }
        public void FireTransfer(int direction, long bytesTransferred, int percentDone) { Trail.Add("transfer " + percentDone); }
    }

    private static SmtpEngine Engine(Owner owner, int port) {
        var engine = new SmtpEngine(owner, new object());
        engine.SetAuthMechanism(0); engine.SetSSLStartMode(3); engine.SetTimeout(10);
        engine.SetMailServer("127.0.0.1"); engine.SetMailPort(port);
        engine.SetFrom("a@partnera.test"); engine.SetSendTo("b@partnerb.test"); engine.SetBCc("c@partnerc.test");
        return engine;
    }

    [Fact]
    public void SendsAMessageToEveryRecipient() {
        var (port, sent) = As1senderTests.Peer("220 hi", "250 hello", "250 ok", "250 ok", "250 ok", "250 queued", "221 bye");
        var owner = new Owner();
        var engine = Engine(owner, port);
        engine.SetSubject("Order");
        engine.SetMessageText("Hello\r\n.dot");
        engine.Send();
        Assert.Equal("EHLO " + System.Net.Dns.GetHostName() + "\nMAIL FROM:<a@partnera.test>\nRCPT TO:<b@partnerb.test>\nRCPT TO:<c@partnerc.test>\nDATA\n" +
            "From: a@partnera.test\nTo: b@partnerb.test\nSubject: Order\n\nHello\n..dot\nQUIT\n", sent.Result);
        Assert.Contains("transfer 100", owner.Trail);
        Assert.Equal("221 bye", ((Jz)engine).H());
    }

    [Fact]
    public void RefusedRecipientFailsTheSend() {
        var (port, sent) = As1senderTests.Peer("220 hi", "250 hello", "250 ok", "550 no such user");
        var engine = Engine(new Owner(), port);
        Assert.Equal(763, Assert.Throws<EdiEngineException>(() => engine.Send()).U());
        Assert.Equal("550 no such user", ((Jz)engine).H());
        Assert.False(engine.of());
    }
}
