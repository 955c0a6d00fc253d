using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using nsoftware.SecureBlackbox;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

// The TLSClient engine (Core.TlsClient, made as the component makes it, with the component as its event sink; the
// component's own methods stop at the refusing licence check) against a .NET SslStream echo server on 127.0.0.1 with a
// test RSA certificate. The certificate reaches the component's TLSCertValidate through the engine's validation callback.
public class TLSClientTests
{
    static X509Certificate2 ServerCertificate()
    {
        var gen = new RsaKeyPairGenerator();
        gen.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
        AsymmetricCipherKeyPair key = gen.GenerateKeyPair();
        var cg = new X509V3CertificateGenerator();
        cg.SetSerialNumber(BigInteger.Three);
        cg.SetIssuerDN(new X509Name("CN=localhost"));
        cg.SetSubjectDN(new X509Name("CN=localhost"));
        cg.SetNotBefore(DateTime.UtcNow.AddDays(-1));
        cg.SetNotAfter(DateTime.UtcNow.AddDays(1));
        cg.SetPublicKey(key.Public);
        var cert = cg.Generate(new Asn1SignatureFactory("SHA256WITHRSA", key.Private));
        var store = new Pkcs12StoreBuilder().Build();
        store.SetKeyEntry("server", new AsymmetricKeyEntry(key.Private), new[] { new X509CertificateEntry(cert) });
        var pfx = new MemoryStream();
        store.Save(pfx, "test".ToCharArray(), new SecureRandom());
        return new X509Certificate2(pfx.ToArray(), "test", X509KeyStorageFlags.Exportable);
    }

    static Task<string> EchoServer(TcpListener listener)
    {
        var cert = ServerCertificate();
        return Task.Run(() =>
        {
            using (var peer = listener.AcceptTcpClient())
            using (var ssl = new SslStream(peer.GetStream()))
            {
                ssl.ReadTimeout = 10000;
                ssl.AuthenticateAsServer(cert, false, SslProtocols.Tls12, false);
                var line = new StreamReader(ssl).ReadLine();
                var back = Encoding.ASCII.GetBytes(line + "\n");
                ssl.Write(back, 0, back.Length);
                return line;
            }
        });
    }

    [Fact]
    public void LineIsEchoedThroughTheEngine()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        var server = EchoServer(listener);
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
        server = EchoServer(listener);
        var refusing = new Core.TlsClient(new TLSClient(), new object());
        var err = Assert.Throws<Core.SecureBlackboxErrorBase>(() => refusing.Connect("localhost", port));
        Assert.StartsWith("Connection failed", err.Message);
        Assert.ThrowsAny<Exception>(() => server.Wait(10000));
        listener.Stop();
        err = Assert.Throws<Core.SecureBlackboxErrorBase>(() => new Core.TlsClient(component, new object()).Connect("127.0.0.1", port));
        Assert.IsType<SBSocketClient.EElSocketClientError>(err.InnerException);
    }
}
