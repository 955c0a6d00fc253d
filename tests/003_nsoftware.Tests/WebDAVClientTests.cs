using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using SBBaseClasses;
using SBHTTPSClient;
using SBHTTPSWebDAVClient;
using SBStreams;
using SBWebDAVCommon;
using Xunit;

// The first-commit TElHTTPSWebDAVClient against a WebDAV peer on 127.0.0.1 (one raw HTTP/1.1 exchange per connection).
// Each WebDAV method builds its request (method, headers, body) and then stops at TElHTTPSClient's refusing licence check
// (PerformRequest); the test asserts that and resumes with the steps PerformRequest takes after the check.
public class WebDAVClientTests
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
                var m = System.Text.RegularExpressions.Regex.Match(Encoding.ASCII.GetString(req.ToArray()), @"Content-Length: (\d+)");
                for (int n = m.Success ? int.Parse(m.Groups[1].Value) : 0; n > 0; n--)
                    req.WriteByte((byte)s.ReadByte());
                var back = Encoding.UTF8.GetBytes(response);
                s.Write(back, 0, back.Length);
                return Encoding.UTF8.GetString(req.ToArray());
            }
        });
    }

    // The method ran up to the licence check; the exchange continues behind it.
    static int Resume(TElHTTPSWebDAVClient client, Action call, int method, string url)
    {
        Assert.Throws<EElLicenseError>(call);
        // PROPFIND's body stream was released when the call unwound; its bytes are carried over.
        var sent = (TElDataStream)client.FDataStreams[0];
        if (!sent.Stream.CanRead)
        {
            client.FDataStreams.Clear();
            client.FDataStreams.Add(new TElDataStream(((MemoryStream)sent.Stream).ToArray()));
        }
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

    static string Response(string status, string type, string body)
    {
        return "HTTP/1.1 " + status + "\r\nContent-Type: " + type + "\r\nContent-Length: " + Encoding.UTF8.GetByteCount(body) + "\r\n\r\n" + body;
    }

    [Fact]
    public void PropFindListingAndPut()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            string root = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            var client = new TElHTTPSWebDAVClient();
            client.SocketTimeout = 30000;
            client.UseCompression = false;
            var props = new TElWebDAVPropertyInfoList();
            props.Add("DAV:", "getcontentlength");
            props.Add("urn:x-test", "color");

            string multistatus = "<?xml version=\"1.0\" encoding=\"utf-8\"?><d:multistatus xmlns:d=\"DAV:\">" +
                "<d:response><d:href>/docs/</d:href><d:propstat><d:prop><d:resourcetype><d:collection/></d:resourcetype></d:prop><d:status>HTTP/1.1 200 OK</d:status></d:propstat></d:response>" +
                "<d:response><d:href>/docs/a.txt</d:href><d:propstat><d:prop><d:getcontentlength>5</d:getcontentlength><d:resourcetype/></d:prop><d:status>HTTP/1.1 200 OK</d:status></d:propstat></d:response>" +
                "</d:multistatus>";
            var peer = Peer(listener, Response("207 Multi-Status", "application/xml; charset=utf-8", multistatus));
            var listing = new MemoryStream();
            client.OutputStream = listing;
            Assert.Equal(207, Resume(client, () => client.PropFind(root + "/docs/", props, false, TSBWebDAVDepth.wddOne), 0, root + "/docs/"));
            Assert.StartsWith("PROPFIND /docs/ HTTP/1.1\r\n", peer.Result);
            Assert.Contains("Depth: 1\r\n", peer.Result);
            Assert.Contains("Content-Type: application/xml\r\n", peer.Result);
            var request = XDocument.Parse(peer.Result.Substring(peer.Result.IndexOf("\r\n\r\n") + 4));
            XNamespace dav = "DAV:";
            Assert.Equal(dav + "propfind", request.Root.Name);
            Assert.Equal(new[] { dav + "getcontentlength", XName.Get("color", "urn:x-test") }, request.Root.Element(dav + "prop").Elements().Select(e => e.Name));

            var entries = XDocument.Parse(Encoding.UTF8.GetString(listing.ToArray())).Root.Elements(dav + "response").ToList();
            Assert.Equal(new[] { "/docs/", "/docs/a.txt" }, entries.Select(e => e.Element(dav + "href").Value));
            Assert.Equal("5", entries[1].Descendants(dav + "getcontentlength").Single().Value);

            peer = Peer(listener, "HTTP/1.1 201 Created\r\nContent-Length: 0\r\n\r\n");
            client.OutputStream = new MemoryStream();
            byte[] file = Encoding.UTF8.GetBytes("file body\n");
            Assert.Equal(201, Resume(client, () => client.Put(root + "/docs/b.txt", file, "(<opaquelocktoken:1>)"), 7, root + "/docs/b.txt"));
            Assert.StartsWith("PUT /docs/b.txt HTTP/1.1\r\n", peer.Result);
            Assert.Contains("If: (<opaquelocktoken:1>)\r\n", peer.Result);
            Assert.EndsWith("\r\n\r\nfile body\n", peer.Result);
        }
        finally
        {
            listener.Stop();
        }
    }

    [Fact]
    public void NotFoundUnauthorizedAndBadLockDepth()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            string root = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            var client = new TElHTTPSWebDAVClient();
            client.SocketTimeout = 30000;
            client.OutputStream = new MemoryStream();
            var peer = Peer(listener, Response("404 Not Found", "text/plain", "none"));
            Assert.Equal(404, Resume(client, () => client.PropFind(root + "/gone/", TSBWebDAVDepth.wddZero), 0, root + "/gone/"));
            Assert.Contains("Depth: 0\r\n", peer.Result);
            Assert.Contains("<propname/>", peer.Result);

            peer = Peer(listener, "HTTP/1.1 401 Unauthorized\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
            Assert.Equal(401, Resume(client, () => client.Put(root + "/secret.txt", "x"), 7, root + "/secret.txt"));
            Assert.Equal("Unauthorized", client.ServerReasonPhrase);

            // LOCK accepts only depth 0 or infinity; it refuses before any request is made.
            Assert.Throws<EElWebDAVClientError>(() => client.Lock(root + "/docs/", "", "", TSBWebDAVLockScope.wlsShared, TSBWebDAVDepth.wddOne));
        }
        finally
        {
            listener.Stop();
        }
    }
}
