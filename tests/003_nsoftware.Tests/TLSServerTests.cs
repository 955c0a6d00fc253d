using System;
using System.Collections.Concurrent;
using System.Text;
using System.Threading;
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

// A TLS client/server pair on 127.0.0.1: the TLSServer engine (Core.TlsServerHost over TElSimpleSSLServer, whose
// first-commit connection threads run the written TLS server engine) and the TLSClient engine (Core.TlsClient), each made
// as its component makes it, with the component as its event sink (the components' own methods stop at the refusing
// licence check). The server answers what it gets upper-cased.
public class TLSServerTests
{
    internal static Core.CertificateEntry ServerCertificate()
    {
        var gen = new RsaKeyPairGenerator();
        gen.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
        AsymmetricCipherKeyPair key = gen.GenerateKeyPair();
        var cg = new X509V3CertificateGenerator();
        cg.SetSerialNumber(BigInteger.Two);
        cg.SetIssuerDN(new X509Name("CN=localhost"));
        cg.SetSubjectDN(new X509Name("CN=localhost"));
        cg.SetNotBefore(DateTime.UtcNow.AddDays(-1));
        cg.SetNotAfter(DateTime.UtcNow.AddDays(1));
        cg.SetPublicKey(key.Public);
        byte[] der = cg.Generate(new Asn1SignatureFactory("SHA256WITHRSA", key.Private)).GetEncoded();
        var entry = new Core.CertificateEntry(der, 0, der.Length);
        entry.NativeCertificate.LoadKeyFromBuffer(PrivateKeyInfoFactory.CreatePrivateKeyInfo(key.Private).ParsePrivateKey().GetEncoded());
        return entry;
    }

    static Core.TlsServerHost StartServer(TLSServer component, Core.CertificateEntry certificate)
    {
        var engine = new Core.TlsServerHost(component, new object());
        component.OnData += (s, e) => engine.SendDataTo(e.ConnectionID, Encoding.ASCII.GetBytes(Encoding.ASCII.GetString(e.Buffer).ToUpperInvariant()));
        engine.SetHost("127.0.0.1");
        engine.GetOptions().SetTLSMode(3);  // implicit TLS (modes 0 and 1 leave the connections plain)
        if (certificate != null)
            engine.ClientCertificates.Add(certificate);
        engine.Start();
        return engine;
    }

    static Core.TlsClient Client()
    {
        var component = new TLSClient();
        component.OnTLSCertValidate += (s, e) => e.Accept = true;
        return new Core.TlsClient(component, new object());
    }

    [Fact]
    public void ClientAndServerEnginesExchangeDataOverTls()
    {
        var component = new TLSServer();
        var events = new ConcurrentQueue<string>();
        var disconnected = new ManualResetEventSlim();
        component.OnConnect += (s, e) => events.Enqueue("connect " + e.RemoteAddress);
        component.OnTLSHandshake += (s, e) => events.Enqueue("handshake " + e.ServerName);
        component.OnTLSEstablished += (s, e) => events.Enqueue("established");
        component.OnDisconnect += (s, e) => disconnected.Set();
        var server = StartServer(component, ServerCertificate());
        var client = Client();
        client.Connect("localhost", server.GetBoundPort());
        client.SendText("hello server");
        client.Receive(12);
        Assert.Equal("HELLO SERVER", client.ReceivedText);
        Assert.Equal("TLS 1.2", new TLSConnectionInfo(client.GetHandshakeInfo()).Version);
        Assert.StartsWith("1|127.0.0.1|", server.ListClientsText());
        client.Disconnect();
        Assert.True(disconnected.Wait(10000));
        Assert.Equal(new[] { "connect 127.0.0.1", "handshake localhost", "established" }, events);
        server.Stop();

        // Error paths: the component's own Start stops at the licence check; a server without a certificate fails the
        // handshake (internal_error, reported through the component's Error event) and the client's Connect with it.
        Assert.Throws<System.ComponentModel.LicenseException>(() => component.Start());
        var bare = new TLSServer();
        string error = null;
        bare.OnError += (s, e) => error = e.ErrorCode + (e.Remote ? " remote" : " local");
        server = StartServer(bare, null);
        Assert.Throws<Core.SecureBlackboxErrorBase>(() => Client().Connect("localhost", server.GetBoundPort()));
        for (int i = 0; i < 100 && error == null; i++)
            Thread.Sleep(100);
        Assert.Equal("80 local", error);
        server.Stop();
    }

    [Fact]
    public void ClientReportsTheNegotiatedSuiteInTLSEstablished()
    {
        var server = StartServer(new TLSServer(), ServerCertificate());
        var component = new TLSClient();
        string established = null;
        component.OnTLSCertValidate += (s, e) => e.Accept = true;
        component.OnTLSEstablished += (s, e) => established = e.Host + " " + e.Version + " " + e.Ciphersuite;
        var client = new Core.TlsClient(component, new object());
        client.Connect("localhost", server.GetBoundPort());
        Assert.Equal("localhost TLS 1.2 TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256", established);
        Assert.Equal("TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256", new TLSConnectionInfo(client.GetHandshakeInfo()).Ciphersuite);
        client.Disconnect();

        // A client limited to the RSA key exchange gets it (the server decrypts with the certificate's key).
        client.GetSessionSettings().SetCipherSuites("TLS_RSA_WITH_AES_128_GCM_SHA256");
        client.Connect("localhost", server.GetBoundPort());
        Assert.Equal("localhost TLS 1.2 TLS_RSA_WITH_AES_128_GCM_SHA256", established);
        client.Disconnect();

        // Error path: a client that accepts only ECDSA suites finds none the server (an RSA certificate) can use.
        client = Client();
        client.GetSessionSettings().SetCipherSuites("TLS_ECDHE_ECDSA_WITH_AES_128_GCM_SHA256");
        Assert.Throws<Core.SecureBlackboxErrorBase>(() => client.Connect("localhost", server.GetBoundPort()));
        server.Stop();
    }

    [Fact]
    public void HostAbortInTLSHandshakeRefusesTheConnection()
    {
        var component = new TLSServer();
        component.OnTLSHandshake += (s, e) => e.Abort = true;
        var server = StartServer(component, ServerCertificate());
        Assert.Throws<Core.SecureBlackboxErrorBase>(() => Client().Connect("localhost", server.GetBoundPort()));
        server.Stop();
    }
}
