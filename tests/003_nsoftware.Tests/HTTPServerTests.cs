using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using nsoftware.SecureBlackbox;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Ocsp;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

// The HTTPServer engine (Core.HttpsServerComponent over TElSimpleHTTPSServer, whose connection threads parse HTTP on the
// TLS server engine, plain here) made as its component makes it, with the component as its event sink (the component's
// own methods stop at the refusing licence check), on 127.0.0.1; a raw socket client sends the requests.
public class HTTPServerTests
{
    static byte[] Exchange(int port, byte[] request)
    {
        using (var client = new TcpClient("127.0.0.1", port))
        {
            client.ReceiveTimeout = 10000;
            NetworkStream stream = client.GetStream();
            stream.Write(request, 0, request.Length);
            var answer = new MemoryStream();
            stream.CopyTo(answer);
            return answer.ToArray();
        }
    }

    static string Exchange(int port, string request)
    {
        return Encoding.UTF8.GetString(Exchange(port, Encoding.ASCII.GetBytes(request)));
    }

    static X509Certificate Issue(string subject, AsymmetricKeyParameter key, long serial, AsymmetricKeyParameter caKey)
    {
        var g = new X509V3CertificateGenerator();
        g.SetSerialNumber(BigInteger.ValueOf(serial));
        g.SetIssuerDN(new X509Name("CN=OCSP CA"));
        g.SetSubjectDN(new X509Name(subject));
        g.SetNotBefore(System.DateTime.UtcNow.AddDays(-1));
        g.SetNotAfter(System.DateTime.UtcNow.AddDays(1));
        g.SetPublicKey(key);
        return g.Generate(new Asn1SignatureFactory("SHA256WithRSA", caKey));
    }

    static Core.CertificateEntry Entry(X509Certificate cert, AsymmetricKeyParameter key)
    {
        var entry = new Core.CertificateEntry(cert.GetEncoded(), 0, cert.GetEncoded().Length);
        if (key != null)
            entry.NativeCertificate.LoadKeyFromBuffer(PrivateKeyInfoFactory.CreatePrivateKeyInfo(key).ParsePrivateKey().GetEncoded());
        return entry;
    }

    [Fact]
    public void ServerEngineAnswersRequestsFromItsEvents()
    {
        var component = new HTTPServer();
        var engine = new Core.HttpsServerComponent(component, new object());
        component.OnGetRequest += (s, e) =>
        {
            if (e.URI.StartsWith("/hello"))
            {
                engine.WriteResponseString(e.ConnectionID, "hello " + e.URI, "text/plain", "");
                e.Handled = true;
            }
        };
        component.OnPostRequest += (s, e) =>
        {
            engine.WriteResponseString(e.ConnectionID, engine.ReadRequestString(e.ConnectionID, "").ToUpperInvariant(), "text/plain", "X-Echo: 1");
            e.Handled = true;
        };
        engine.SetHost("127.0.0.1");
        engine.SetPort(0);
        engine.Start();
        int port = engine.GetBoundPort();

        // Two requests on one kept-alive connection: a POST echoed upper-cased (its body in chunks), then a GET.
        string answer = Exchange(port, "POST /echo HTTP/1.1\r\nHost: x\r\nTransfer-Encoding: chunked\r\n\r\n3\r\nabc\r\n2\r\nde\r\n0\r\n\r\n" +
            "GET /hello?a=1 HTTP/1.1\r\nHost: x\r\nConnection: close\r\n\r\n");
        Assert.StartsWith("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nX-Echo: 1\r\nContent-Length: 5\r\nConnection: keep-alive\r\n\r\nABCDE", answer);
        Assert.EndsWith("Content-Length: 16\r\nConnection: close\r\n\r\nhello /hello?a=1", answer);

        // Error paths: an unhandled GET with no document root is 404; a request line that is not HTTP is 400.
        Assert.StartsWith("HTTP/1.1 404 Not Found\r\n", Exchange(port, "GET /missing HTTP/1.1\r\nHost: x\r\nConnection: close\r\n\r\n"));
        Assert.StartsWith("HTTP/1.1 400 Bad Request\r\n", Exchange(port, "HELLO\r\n\r\n"));
        engine.Stop();
        Assert.Throws<System.ComponentModel.LicenseException>(() => component.Start());
    }

    [Fact]
    public void RestServerEngineAnswersCustomMethodsOverTls()
    {
        var component = new RESTServer();
        var engine = new Core.RestHttpsServer(component, new object());
        component.OnCustomRequest += (s, e) =>
        {
            engine.RespondJson(e.ConnectionID, "{\"method\":\"" + e.HTTPMethod + "\",\"uri\":\"" + e.URI + "\"}", "");
            e.Handled = true;
        };
        engine.SetHost("127.0.0.1");
        engine.SetPort(0);
        engine.GetOptions().SetTLSMode(3);
        var (key, cert) = Tests003.Pkcs7MessageTests.MakeCert(41);
        engine.ClientCertificates.Add(Entry(cert, key.Private));
        engine.Start();
        using (var client = new TcpClient("127.0.0.1", engine.GetBoundPort()))
        using (var tls = new SslStream(client.GetStream(), false, (a, b, c, d) => true))
        {
            client.ReceiveTimeout = 10000;
            tls.AuthenticateAsClient("localhost");
            byte[] request = Encoding.ASCII.GetBytes("PATCH /items/7 HTTP/1.1\r\nHost: x\r\nConnection: close\r\n\r\n");
            tls.Write(request, 0, request.Length);
            string answer = new StreamReader(tls, Encoding.UTF8).ReadToEnd();
            Assert.StartsWith("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\n", answer);
            Assert.EndsWith("\r\n\r\n{\"method\":\"PATCH\",\"uri\":\"/items/7\"}", answer);
        }
        engine.Stop();
    }

    // The OCSP server engine (Core.OcspServerComponent; no public OCSPServer class is in the tree) answers an OCSP request
    // POSTed to its path: the certificate in its primary list is revoked, a serial in no list unknown.
    [Fact]
    public void OcspServerEngineAnswersStatusRequests()
    {
        var gen = new RsaKeyPairGenerator();
        gen.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
        AsymmetricCipherKeyPair caKey = gen.GenerateKeyPair();
        X509Certificate ca = Issue("CN=OCSP CA", caKey.Public, 1, caKey.Private), leaf = Issue("CN=Leaf", gen.GenerateKeyPair().Public, 5, caKey.Private);
        var engine = new Core.OcspServerComponent(null, new object());
        engine.SetCaCertificate(Entry(ca, caKey.Private));
        engine.SetSigningCertificate(Entry(ca, caKey.Private));
        engine.GetCertificateSource().Add(Entry(leaf, null));
        engine.RebuildPrimaryResponses();
        engine.SetOcspPath("/ocsp");
        engine.SetHost("127.0.0.1");
        engine.SetPort(0);
        engine.Start();
        var request = new OcspReqGenerator();
        request.AddRequest(new CertificateID(CertificateID.HashSha1, ca, leaf.SerialNumber));
        request.AddRequest(new CertificateID(CertificateID.HashSha1, ca, BigInteger.ValueOf(6)));
        byte[] body = request.Generate().GetEncoded();
        var post = new MemoryStream();
        byte[] head = Encoding.ASCII.GetBytes("POST /ocsp HTTP/1.1\r\nContent-Type: application/ocsp-request\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
        post.Write(head, 0, head.Length);
        post.Write(body, 0, body.Length);
        byte[] answer = Exchange(engine.GetBoundPort(), post.ToArray());
        string text = Encoding.ASCII.GetString(answer);
        Assert.StartsWith("HTTP/1.1 200 OK\r\n", text);
        Assert.Contains("Content-Type: application/ocsp-response\r\n", text);
        int start = text.IndexOf("\r\n\r\n") + 4;
        var basic = (BasicOcspResp)new OcspResp(new MemoryStream(answer, start, answer.Length - start)).GetResponseObject();
        Assert.True(basic.Verify(ca.GetPublicKey()));
        Assert.IsType<RevokedStatus>(basic.Responses[0].GetCertStatus());
        Assert.IsType<UnknownStatus>(basic.Responses[1].GetCertStatus());

        // Error paths: another content type is 415, a GET is 405.
        Assert.StartsWith("HTTP/1.1 415 ", Exchange(engine.GetBoundPort(), "POST /ocsp HTTP/1.1\r\nContent-Type: text/plain\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
        Assert.StartsWith("HTTP/1.1 405 ", Exchange(engine.GetBoundPort(), "GET /ocsp HTTP/1.1\r\nConnection: close\r\n\r\n"));
        engine.Stop();
    }

    // The WebSocketServer engine (Core.WebSocketServerHost): the opening handshake is answered 101, a masked text frame
    // reaches the TextData event, the reply goes out as a frame, the client's close is answered and reported.
    [Fact]
    public void WebSocketServerEngineExchangesFrames()
    {
        var component = new WebSocketServer();
        var engine = new Core.WebSocketServerHost(component, new object());
        var closed = new System.Threading.ManualResetEventSlim();
        component.OnTextData += (s, e) => engine.SendTextTo(e.ConnectionID, e.Text.ToUpperInvariant());
        component.OnWebSocketDisconnect += (s, e) => closed.Set();
        engine.SetHost("127.0.0.1");
        engine.SetPort(0);
        engine.Start();
        using (var client = new TcpClient("127.0.0.1", engine.GetBoundPort()))
        {
            client.ReceiveTimeout = 10000;
            NetworkStream stream = client.GetStream();
            byte[] hello = Encoding.ASCII.GetBytes("GET /chat?room=1 HTTP/1.1\r\nHost: x\r\nUpgrade: websocket\r\nConnection: Upgrade\r\n" +
                "Sec-WebSocket-Key: dGhlIHNhbXBsZSBub25jZQ==\r\nSec-WebSocket-Version: 13\r\n\r\n");
            stream.Write(hello, 0, hello.Length);
            string head = "";
            while (!head.EndsWith("\r\n\r\n"))
                head += (char)stream.ReadByte();
            Assert.StartsWith("HTTP/1.1 101 Switching Protocols\r\n", head);
            Assert.Contains("Sec-WebSocket-Accept: s3pPLMBiTxaQ9kYGzzhZRbK+xOo=\r\n", head);
            stream.Write(new byte[] { 0x81, 0x82, 1, 2, 3, 4, (byte)('h' ^ 1), (byte)('i' ^ 2) }, 0, 8);
            byte[] frame = new byte[4];
            for (int read = 0; read < 4; )
                read += stream.Read(frame, read, 4 - read);
            Assert.Equal(new byte[] { 0x81, 2, (byte)'H', (byte)'I' }, frame);
            stream.Write(new byte[] { 0x88, 0x82, 0, 0, 0, 0, 0x03, 0xE8 }, 0, 8);
            Assert.Equal(0x88, stream.ReadByte());
            Assert.True(closed.Wait(10000));
        }
        // Error path: a request other than GET is refused (405) without reaching the host.
        Assert.StartsWith("HTTP/1.1 405 ", Exchange(engine.GetBoundPort(), "POST /chat HTTP/1.1\r\nHost: x\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
        engine.Stop();
    }
}
