using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using SBSimpleSSL;
using SBX509;
using Xunit;

// The simple SSL client (TElSimpleSSLClient over its written base) against a .NET SslStream server on 127.0.0.1 with a
// test RSA certificate: the client accepts it in OnCertificateValidate, then a line is sent and echoed. TLS records go
// over TElBaseSocketClient's transport (TElSocket).
public class SimpleSSLClientTests
{
    internal static X509Certificate2 ServerCertificate()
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
        var cert = cg.Generate(new Asn1SignatureFactory("SHA256WITHRSA", key.Private));
        var store = new Pkcs12StoreBuilder().Build();
        store.SetKeyEntry("server", new AsymmetricKeyEntry(key.Private), new[] { new X509CertificateEntry(cert) });
        var pfx = new MemoryStream();
        store.Save(pfx, "test".ToCharArray(), new SecureRandom());
        return new X509Certificate2(pfx.ToArray(), "test", X509KeyStorageFlags.Exportable);
    }

    internal static Task<string> EchoServer(TcpListener listener, X509Certificate2 cert)
    {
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
    public void LineIsSentAndEchoedOverTls()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var server = EchoServer(listener, ServerCertificate());
        var client = new TElSimpleSSLClient { Address = "localhost", Port = ((IPEndPoint)listener.LocalEndpoint).Port, SocketTimeout = 10000 };
        string subject = null;
        client.OnCertificateValidate += (object s, TElX509Certificate c, ref TSBCertificateValidity v, ref int r) =>
        {
            subject = c.SubjectName.CommonName;
            v = TSBCertificateValidity.cvOk;
        };
        client.Open();
        Assert.Equal("localhost", subject);
        client.SendText("hello over TLS\n");
        var buffer = new byte[256];
        int size = buffer.Length;
        client.ReceiveData(ref buffer, ref size, false);
        Assert.Equal("hello over TLS\n", Encoding.ASCII.GetString(buffer, 0, size));
        Assert.Equal("hello over TLS", server.Result);
        client.Close(false);
        listener.Stop();
    }

    [Fact]
    public void ServerCertificateIsRefusedWithoutAValidationHandler()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var server = EchoServer(listener, ServerCertificate());
        var client = new TElSimpleSSLClient { Address = "localhost", Port = ((IPEndPoint)listener.LocalEndpoint).Port, SocketTimeout = 10000 };
        var e = Assert.Throws<SBSocket.EElSocketError>(() => client.Open());
        Assert.Equal(SBSimpleSSL.__Global.SUnassignedValidationHandler, e.Message);
        Assert.False(client.Active);
        Assert.ThrowsAny<Exception>(() => server.Wait(10000));
        listener.Stop();
    }

    [Fact]
    public void OpenFailsWhenTheServerIsNotListening()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var client = new TElSimpleSSLClient { Address = "127.0.0.1", Port = port, SocketTimeout = 30000 };
        var e = Assert.Throws<SBSocketClient.EElSocketClientError>(() => client.Open());
        Assert.Equal((int)SocketError.ConnectionRefused, e.ErrorCode);
    }
}
