using System;
using System.Collections.Concurrent;
using System.Text;
using System.Threading;
using nsoftware.SecureBlackbox;
using Xunit;

// A DTLS client/server pair on 127.0.0.1: the DTLSServer engine (Core.DtlsServer, whose per-client sessions run the
// written TElDTLSServer) and the DTLSClient engine (Core.DtlsClientComponent over the written TElDTLSClient), each made as
// its component makes it, with the component as its event sink (the components' own methods stop at the refusing
// licence check). The server answers each datagram upper-cased.
public class DTLSTests
{
    static Core.DtlsServer StartServer(DTLSServer component, Core.CertificateEntry certificate)
    {
        var engine = new Core.DtlsServer(component, new object());
        component.OnData += (s, e) => engine.SendData(e.ConnectionID, Encoding.ASCII.GetBytes(Encoding.ASCII.GetString(e.Buffer).ToUpperInvariant()));
        engine.SetLocalAddress("127.0.0.1");
        if (certificate != null)
            engine.GetLocalCertificates().Add(certificate);
        engine.Start();
        return engine;
    }

    static Core.DtlsClientComponent Client()
    {
        var component = new DTLSClient();
        component.OnTLSCertValidate += (s, e) => e.Accept = true;
        return new Core.DtlsClientComponent(component, new object());
    }

    [Fact]
    public void ClientAndServerEnginesExchangeDatagramsOverDtls()
    {
        var component = new DTLSServer();
        var events = new ConcurrentQueue<string>();
        component.OnConnect += (s, e) => events.Enqueue("connect " + e.RemoteAddress);
        component.OnTLSEstablished += (s, e) => events.Enqueue("established");
        var server = StartServer(component, TLSServerTests.ServerCertificate());
        var client = Client();
        client.Connect("127.0.0.1", server.GetBoundPort());
        client.SendString("hello server");
        client.ReceiveAll(12);
        Assert.Equal("HELLO SERVER", client.GetReceivedString());
        client.SendBytes(Encoding.ASCII.GetBytes("again"));
        client.ReceiveAll(5);
        Assert.Equal("AGAIN", client.GetReceivedString());
        Assert.StartsWith("1|127.0.0.1|", server.ListClients());
        Assert.Equal(new[] { "connect 127.0.0.1", "established" }, events);
        client.CloseConnection();
        server.Stop();

        // Error paths: the component's own Start stops at the licence check; a server without a certificate fails the
        // handshake (internal_error, reported through the component's Error event) and the client's Connect with it.
        Assert.Throws<System.ComponentModel.LicenseException>(() => component.Start());
        var bare = new DTLSServer();
        string error = null;
        bare.OnError += (s, e) => error = e.ErrorCode + (e.Remote ? " remote" : " local");
        server = StartServer(bare, null);
        Assert.Throws<Core.SecureBlackboxErrorBase>(() => Client().Connect("127.0.0.1", server.GetBoundPort()));
        for (int i = 0; i < 100 && error == null; i++)
            Thread.Sleep(100);
        Assert.Equal("80 local", error);
        server.Stop();
    }
}
