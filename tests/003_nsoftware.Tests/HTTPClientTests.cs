using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Core;
using SBHTTPSClient;
using Xunit;

// The HTTPClient/RESTClient engines Core.HttpRequestClient/RestRequestClient (the components create them; their licence
// checks refuse) against a TCP peer on 127.0.0.1 answering one raw HTTP/1.1 exchange. HttpGet/HttpPost reach
// TElHTTPSClient.Get/Post, whose PerformRequest starts with the refusing CheckLicenseKey, so the tests take the engine's
// steps around it and PerformRequest's steps after the check.
public class HTTPClientTests
{
    static Task<string> Peer(TcpListener listener, string response)
    {
        return Task.Run(() =>
        {
            using (var peer = listener.AcceptTcpClient())
            {
                var s = peer.GetStream();
                s.ReadTimeout = 30000;
                var req = new MemoryStream();
                while (Encoding.ASCII.GetString(req.ToArray()).IndexOf("\r\n\r\n", StringComparison.Ordinal) < 0)
                    req.WriteByte((byte)s.ReadByte());
                var back = Encoding.GetEncoding(28591).GetBytes(response);
                s.Write(back, 0, back.Length);
                return Encoding.ASCII.GetString(req.ToArray());
            }
        });
    }

    // HttpGet's/HttpPost's steps with TElHTTPSClient.Get/Post replaced by PerformRequest's steps after its licence check.
    static void Exchange(HttpRequestClient engine, string url, int method = 1, string body = null)
    {
        engine.BeginSession();
        Stream output = engine.GetOutputTarget();
        TElHTTPSClient client = engine.FClient;
        client.SocketTimeout = 30000;
        client.OutputStream = output;
        if (body != null)
        {
            client.FDataStreams.Add(new SBStreams.TElDataStream(Encoding.UTF8.GetBytes(body)));
            client.RequestParameters.ContentLength = Encoding.UTF8.GetByteCount(body);
        }
        client.FRequestMethod = method;
        client.ResetConnectionComplete();
        client.InitiateRequest(method, url);
        client.InitBeforeSending();
        client.Open();
        client.FConnStage = TSBHTTPClientConnStage.csRequest;
        Assert.Equal(0, client.PerformExchange());
        engine.ResponseBytes = StreamUtils.ReadAllBytes(output);
        engine.StartSession();
        client.Close(true);
        client.OutputStream = null;
    }

    [Fact]
    public void GetThroughEngine()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            string url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/doc?q=1";
            var engine = new HttpRequestClient(null, null);
            var peer = Peer(listener, "HTTP/1.1 200 OK\r\nContent-Type: text/plain; charset=iso-8859-1\r\nX-Test: yes\r\nContent-Length: 6\r\n\r\ncaf\xe9 !");
            Exchange(engine, url);
            Assert.StartsWith("GET /doc?q=1 HTTP/1.1\r\n", peer.Result);
            Assert.Equal(200, engine.GetStatusCode());
            Assert.Equal("yes", engine.GetReceivedHeaders().FindValue("X-Test"));
            Assert.Equal("caf\u00e9 !", engine.GetResponseText());

            // Error paths: a 404 answer, and the public HttpGet stopping at the refusing licence check.
            peer = Peer(listener, "HTTP/1.1 404 Not Found\r\nContent-Length: 4\r\nConnection: close\r\n\r\ngone");
            Exchange(engine, url);
            Assert.Equal(404, engine.GetStatusCode());
            Assert.Equal("gone", engine.GetResponseText());
            var e = Assert.ThrowsAny<Exception>(() => engine.HttpGet(url));
            Assert.Contains("GET request failed", e.Message);
            Assert.IsType<SBBaseClasses.EElLicenseError>(e.InnerException);
        }
        finally
        {
            listener.Stop();
        }
    }

    [Fact]
    public void RestPostJsonThroughEngine()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            string url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/items";
            var engine = new RestRequestClient(null, null);
            // PostJson sets the JSON content type and posts: the post stops at the refusing licence check.
            var e = Assert.ThrowsAny<Exception>(() => engine.PostJson(url, "{\"a\":1}"));
            Assert.Contains("Failed to post data", e.Message);
            Assert.IsType<SBBaseClasses.EElLicenseError>(e.InnerException);

            var peer = Peer(listener, "HTTP/1.1 201 Created\r\nContent-Type: application/json\r\nContent-Length: 8\r\n\r\n{\"id\":7}");
            Exchange(engine, url, 2, "{\"a\":1}");
            Assert.StartsWith("POST /items HTTP/1.1\r\n", peer.Result);
            Assert.Contains("Content-Type: application/json\r\n", peer.Result);
            Assert.Equal(201, engine.GetStatusCode());
            Assert.Equal("{\"id\":7}", engine.GetResponseText());
        }
        finally
        {
            listener.Stop();
        }
    }

    // "local" cookie caching: a Set-Cookie of the first answer goes out on the next request; cookies for another path or
    // another domain do not.
    [Fact]
    public void CookiesThroughEngine()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            string url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/app/";
            var engine = new HttpRequestClient(null, null);
            engine.SetConfig("CookieCaching", "local");
            var peer = Peer(listener, "HTTP/1.1 200 OK\r\nSet-Cookie: sid=abc; Path=/\r\nSet-Cookie: adm=1; Path=/admin\r\n" +
                "Set-Cookie: far=2; Domain=example.com\r\nContent-Length: 0\r\n\r\n");
            Exchange(engine, url + "login");
            Assert.DoesNotContain("Cookie:", peer.Result);
            peer = Peer(listener, "HTTP/1.1 200 OK\r\nContent-Length: 0\r\n\r\n");
            Exchange(engine, url + "page");
            Assert.Contains("\r\nCookie: sid=abc\r\n", peer.Result);
            Assert.Contains("sid\tabc", engine.GetConfig("Cookies"));
        }
        finally
        {
            listener.Stop();
        }
    }
}
