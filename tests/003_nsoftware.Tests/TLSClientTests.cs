using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using nsoftware.SecureBlackbox;
using Xunit;

// The TLSClient engine (Core.TlsClient, made as the component makes it, with the component as its event sink; the
// component's own methods stop at the refusing licence check) against a .NET SslStream echo server on 127.0.0.1 with a
// test RSA certificate. The certificate reaches the component's TLSCertValidate through the engine's validation callback.
public class TLSClientTests
{
    [Fact]
    public void LineIsEchoedThroughTheEngine()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        var server = SimpleSSLClientTests.EchoServer(listener, SimpleSSLClientTests.ServerCertificate());
        var component = new TLSClient();
        string host = null, events = "";
        component.OnTLSCertValidate += (s, e) => { host = e.ServerHost; e.Accept = true; };
        component.OnTLSHandshake += (s, e) => events += "handshake " + e.Host + ";";
        component.OnTLSShutdown += (s, e) => events += "shutdown " + e.Host + ";";
        var engine = new Core.TlsClient(component, new object());
        engine.Connect("localhost", port);
        Assert.Equal("localhost", host);
        Assert.True(engine.Active);
        Assert.Equal("TLS 1.2", new TLSConnectionInfo(engine.GetHandshakeInfo()).Version);
        engine.SendText("hello through the engine\n");
        engine.Receive(25);
        Assert.Equal("hello through the engine\n", engine.ReceivedText);
        Assert.Equal("hello through the engine", server.Result);
        engine.Disconnect();
        Assert.Equal("handshake localhost;shutdown localhost;", events);

        // Error paths: the component's own Connect stops at the licence check; a certificate left unaccepted is refused;
        // nobody listening.
        Assert.Throws<System.ComponentModel.LicenseException>(() => component.Connect("localhost", port));
        server = SimpleSSLClientTests.EchoServer(listener, SimpleSSLClientTests.ServerCertificate());
        var refusing = new Core.TlsClient(new TLSClient(), new object());
        var err = Assert.Throws<Core.SecureBlackboxErrorBase>(() => refusing.Connect("localhost", port));
        Assert.StartsWith("Connection failed", err.Message);
        Assert.ThrowsAny<Exception>(() => server.Wait(10000));
        listener.Stop();
        err = Assert.Throws<Core.SecureBlackboxErrorBase>(() => new Core.TlsClient(component, new object()).Connect("127.0.0.1", port));
        Assert.IsType<SBSocketClient.EElSocketClientError>(err.InnerException);
    }

    // Certificates set as blocked reach the engine's blocked storage, not the known certificates used for chain building.
    [Fact]
    public void BlockedCertificatesReachTheBlockedStorage()
    {
        var engine = new Core.TlsClient(new TLSClient(), new object());
        var blocked = new Core.CertificateList2();
        blocked.Add(TLSServerTests.ServerCertificate());
        engine.BlockedCertificates = blocked;
        engine.CopyStoresToNative();
        Assert.Equal(1, engine.FNativeBlockedCertificates.Count);
        Assert.Equal(0, engine.FNativeKnownCertificates.Count);
    }

    // A clone of the component's TLS settings keeps the extensions and the insecure-mode flag (the DTLS default sets it),
    // so the clone still accepts the mode the original does.
    [Fact]
    public void SettingsCloneKeepsExtensionsAndInsecureMode()
    {
        var data = new Core.TlsSettingsData { InsecureModeAllowedFlag = true };
        var settings = new TLSSettings(data) { Extensions = "ServerNameIndication" };
        var copy = (TLSSettings)settings.Clone();
        Assert.Equal("ServerNameIndication", copy.Extensions);
        copy.TLSMode = (SSLModes)4;
        Assert.Equal((SSLModes)4, copy.TLSMode);
    }
}
