using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using SBHTTPSClient;
using SBHTTPSCommon;
using Xunit;

// The first-commit TElHTTPSClient against a TCP peer on 127.0.0.1 that answers one raw HTTP/1.1 exchange per connection
// (over TLS with a test certificate for https).
// Every request method starts with the unit's licence check (PerformRequest: CheckLicenseKey refuses), so the exchange is
// driven behind it, by the steps PerformRequest takes after the check.
public class HTTPSClientTests
{
    // Reads one request (header block, then Content-Length bytes), answers with Response, returns the request text.
    static Task<string> Peer(TcpListener listener, string response, X509Certificate2 cert = null)
    {
        return Task.Run(() =>
        {
            using (var peer = listener.AcceptTcpClient())
            {
                Stream s = peer.GetStream();
                s.ReadTimeout = 30000;
                if (cert != null)
                {
                    s = new SslStream(s);
                    ((SslStream)s).AuthenticateAsServer(cert, false, System.Security.Authentication.SslProtocols.Tls12, false);
                }
                var req = new MemoryStream();
                int end;
                while ((end = Encoding.ASCII.GetString(req.ToArray()).IndexOf("\r\n\r\n", StringComparison.Ordinal)) < 0)
                    req.WriteByte((byte)s.ReadByte());
                string head = Encoding.ASCII.GetString(req.ToArray());
                var m = System.Text.RegularExpressions.Regex.Match(head, @"Content-Length: (\d+)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                for (int n = m.Success ? int.Parse(m.Groups[1].Value) : 0; n > 0; n--)
                    req.WriteByte((byte)s.ReadByte());
                var back = Encoding.ASCII.GetBytes(response);
                s.Write(back, 0, back.Length);
                s.Flush();
                return Encoding.ASCII.GetString(req.ToArray());
            }
        });
    }

    // PerformRequest's steps after the licence check (one exchange, no redirect or auth round).
    static int Exchange(TElHTTPSClient client, int method, string url)
    {
        client.FRequestMethod = method;
        client.ResetConnectionComplete();
        client.InitiateRequest(method, url);
        client.InitBeforeSending();
        client.Open();
        client.FConnStage = TSBHTTPClientConnStage.csRequest;
        Assert.Equal(0, client.PerformExchange());
        client.Close(false);
        return client.ServerStatusCode;
    }

    [Fact]
    public void GetAndPostOverLoopback()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var client = new TElHTTPSClient();
            client.SocketTimeout = 30000;
            client.UseCompression = false;

            var peer = Peer(listener, "HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nX-Test: yes\r\nContent-Length: 5\r\n\r\nhello");
            var body = new MemoryStream();
            client.OutputStream = body;
            Assert.Equal(200, Exchange(client, 1, "http://127.0.0.1:" + port + "/hello?a=1"));
            Assert.StartsWith("GET /hello?a=1 HTTP/1.1\r\n", peer.Result);
            Assert.Contains("Host: 127.0.0.1:" + port + "\r\n", peer.Result);
            Assert.Equal("yes", TElHTTPUtils.GetHeaderByName(client.ResponseHeaders, "X-Test"));
            Assert.Equal("hello", Encoding.ASCII.GetString(body.ToArray()));

            // The answer is chunked: two chunks with an extension and a trailer.
            peer = Peer(listener, "HTTP/1.1 201 Created\r\nTransfer-Encoding: chunked\r\n\r\n4;x=1\r\ngot \r\n5\r\nit ok\r\n0\r\nX-T: 1\r\n\r\n");
            body = new MemoryStream();
            client.OutputStream = body;
            client.FDataStreams.Add(new SBStreams.TElDataStream(Encoding.UTF8.GetBytes("name=value")));
            client.RequestParameters.ContentLength = 10;
            client.RequestParameters.ContentType = "application/x-www-form-urlencoded";
            Assert.Equal(201, Exchange(client, 2, "http://127.0.0.1:" + port + "/echo"));
            Assert.StartsWith("POST /echo HTTP/1.1\r\n", peer.Result);
            Assert.Contains("Content-Type: application/x-www-form-urlencoded\r\n", peer.Result);
            Assert.EndsWith("\r\n\r\nname=value", peer.Result);
            Assert.Equal("Created", client.ServerReasonPhrase);
            Assert.Equal("got it ok", Encoding.ASCII.GetString(body.ToArray()));
        }
        finally
        {
            listener.Stop();
        }
    }

    [Fact]
    public void NotFoundRefusedAndLicence()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        var client = new TElHTTPSClient();
        client.SocketTimeout = 30000;
        try
        {
            var peer = Peer(listener, "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
            Assert.Equal(404, Exchange(client, 1, "http://127.0.0.1:" + port + "/missing"));
            Assert.Equal("Not Found", client.ServerReasonPhrase);
        }
        finally
        {
            listener.Stop();
        }
        // Nobody listens any more: the connection is refused.
        client.InitiateRequest(1, "http://127.0.0.1:" + port + "/");
        var e = Assert.ThrowsAny<SBSocketClient.EElSocketClientError>(() => client.Open());
        Assert.Equal(10061, e.ErrorCode);
        // The public request methods stop at the refusing licence check.
        Assert.Throws<SBBaseClasses.EElLicenseError>(() => client.Get("http://127.0.0.1:" + port + "/"));
    }

    [Fact]
    public void HttpsGetOverLoopback()
    {
        var gen = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
        gen.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new Org.BouncyCastle.Security.SecureRandom(), 2048));
        var key = gen.GenerateKeyPair();
        var cg = new Org.BouncyCastle.X509.X509V3CertificateGenerator();
        cg.SetSerialNumber(Org.BouncyCastle.Math.BigInteger.Two);
        cg.SetIssuerDN(new Org.BouncyCastle.Asn1.X509.X509Name("CN=localhost"));
        cg.SetSubjectDN(new Org.BouncyCastle.Asn1.X509.X509Name("CN=localhost"));
        cg.SetNotBefore(DateTime.UtcNow.AddDays(-1));
        cg.SetNotAfter(DateTime.UtcNow.AddDays(1));
        cg.SetPublicKey(key.Public);
        var store = new Org.BouncyCastle.Pkcs.Pkcs12StoreBuilder().Build();
        store.SetKeyEntry("s", new Org.BouncyCastle.Pkcs.AsymmetricKeyEntry(key.Private), new[] { new Org.BouncyCastle.Pkcs.X509CertificateEntry(
            cg.Generate(new Org.BouncyCastle.Crypto.Operators.Asn1SignatureFactory("SHA256WITHRSA", key.Private))) });
        var pfx = new MemoryStream();
        store.Save(pfx, "t".ToCharArray(), new Org.BouncyCastle.Security.SecureRandom());
        var cert = new X509Certificate2(pfx.ToArray(), "t", X509KeyStorageFlags.Exportable);

        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var peer = Peer(listener, "HTTP/1.1 200 OK\r\nContent-Length: 6\r\n\r\nsecret", cert);
            var client = new TElHTTPSClient();
            client.SocketTimeout = 30000;
            string subject = null;
            client.OnCertificateValidate += (object sender, SBX509.TElX509Certificate c, ref SBX509.TSBCertificateValidity v, ref int reason) =>
            {
                subject = c.SubjectName.CommonName;
                v = SBX509.TSBCertificateValidity.cvOk;
            };
            var body = new MemoryStream();
            client.OutputStream = body;
            Assert.Equal(200, Exchange(client, 1, "https://127.0.0.1:" + port + "/s"));
            Assert.StartsWith("GET /s HTTP/1.1\r\n", peer.Result);
            Assert.Equal("localhost", subject);
            Assert.Equal("secret", Encoding.ASCII.GetString(body.ToArray()));
        }
        finally
        {
            listener.Stop();
        }
    }

    // An HTTPS request through an HTTP proxy with proxy Basic authentication: the proxy only sees the CONNECT (the tunnel
    // takes the proxy credentials from GetWebTunnelSettings), so the request sent inside the tunnel to the origin must not
    // carry them; a plain HTTP request, which the proxy reads itself, still does.
    [Fact]
    public void ProxyBasicCredentialsStayOutOfTheHttpsTunnel()
    {
        var client = new TElHTTPSClient();
        client.UseHTTPProxy = true;
        client.HTTPProxyHost = "127.0.0.1";
        client.HTTPProxyPort = 3128;
        client.HTTPProxyAuthentication = 1;
        client.HTTPProxyUsername = "proxyuser";
        client.HTTPProxyPassword = "proxypass";
        Func<string> headers = () =>
        {
            var sb = new StringBuilder();
            for (int i = 0; i < client.RequestHeaders.Count; i++)
                sb.Append(client.RequestHeaders[i]).Append("\r\n");
            return sb.ToString();
        };

        client.InitiateRequest(1, "http://127.0.0.1:8080/plain");
        Assert.Contains("Proxy-Authorization: Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("proxyuser:proxypass")), headers());

        client.InitiateRequest(1, "https://127.0.0.1:8443/secure");
        Assert.StartsWith("GET /secure HTTP/1.1\r\n", headers());
        Assert.DoesNotContain("Proxy-Authorization", headers());
    }
}
