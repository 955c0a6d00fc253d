using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using EngineInternal;
using ibe160C;
using Xunit;

// Drives Mllpserver's engine Mllpserver_ex the way the component wires it (Mllpserver_ex(owner,
// syncObj), its defaults, LocalPort, Listening, DoEvents) with Mllpclient's engine MllpClientEngine as the client on 127.0.0.1.
public class MllpserverTests {
    private sealed class Owner : IComponentEvents {
        public List<string> Events = new List<string>();
        public bool Accept = true;
        public void FireAckIn(string connectionId, bool accepted) { Events.Add("AckIn " + accepted); }
        public void FireAckOut(string connectionId, bool[] accept) { accept[0] = Accept; Events.Add("AckOut " + connectionId); }
        public void FireConnected(string connectionId, int statusCode, string description) { Events.Add("Connected " + connectionId); }
        public void FireConnectionRequest(string address, int port, bool[] accept) { Events.Add("Request " + address); }
        public void FireDisconnected(string connectionId, int statusCode, string description) { Events.Add("Disconnected " + connectionId); }
        public void FireEndTransfer(string connectionId) { Events.Add("EndTransfer"); }
        public void FireError(string connectionId, int errorCode, string description) { Events.Add("Error " + errorCode); }
        public void FireStartTransfer(string connectionId) { Events.Add("StartTransfer"); }
        public void FireTransfer(string connectionId, long bytesTransferred, byte[] data) { Events.Add("Transfer " + Encoding.ASCII.GetString(data)); }
    }

    // The client sends one message; the server runs DoEvents until the client is done.
    private static Task Exchange(Owner owner) {
        var server = new Mllpserver_ex(owner, new object());
        server.set_DefaultTimeout(0); server.set_KeepAlive(false); server.set_LocalPort(0); server.set_SSLAuthenticateClients(false);
        server.set_LocalHost("127.0.0.1");
        server.set_Listening(true);
        var client = new MllpClientEngine(null, new object());
        client.SetTimeout(10);
        // A thread of its own: the pool may be busy with the other tests' peers.
        var sent = Task.Factory.StartNew(() => {
            client.K("127.0.0.1", server.get_LocalPort());
            client.SetInputDataB(Encoding.ASCII.GetBytes("MSH|^~\\&|A|B|C|D|20240101||ADT^A01|1|P|2.5\r"));
            try { client.Send(); } finally { client.ov(); }
        }, TaskCreationOptions.LongRunning);
        for (int i = 0; i < 500 && !sent.IsCompleted; i++) { server.DoEvents(); System.Threading.Thread.Sleep(10); }
        server.Shutdown();
        return sent;
    }

    [Fact]
    public void ReceivesAMessageAndAcknowledgesIt() {
        var owner = new Owner();
        Exchange(owner).Wait();
        Assert.Equal(new[] { "Request 127.0.0.1", "Connected 1", "StartTransfer", "Transfer MSH|^~\\&|A|B|C|D|20240101||ADT^A01|1|P|2.5\r", "EndTransfer", "AckOut 1" },
            owner.Events.GetRange(0, 6));
    }

    [Fact]
    public void RefusedMessageGetsANegativeAcknowledgement() {
        var owner = new Owner { Accept = false };
        var e = Assert.Throws<EdiEngineException>(() => { try { Exchange(owner).Wait(); } catch (System.AggregateException ex) { throw ex.InnerException; } });
        Assert.Equal(670, e.U());
    }
}
