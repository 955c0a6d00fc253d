using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Core;
using SBBaseClasses;
using SBHTTPSClient;
using SBHTTPSWebDAVClient;
using SBStreams;
using SBWebDAVClient;
using SBWebDAVCommon;
using Xunit;

// The first-commit TElHTTPSWebDAVClient against a WebDAV peer on 127.0.0.1 (one raw HTTP/1.1 exchange per connection).
// Each WebDAV method builds its request (method, headers, body) and then stops at TElHTTPSClient's refusing licence check
// (PerformRequest); the test asserts that and resumes with the steps PerformRequest takes after the check.
// The component's engine Core.WebDavClientComponent is driven the same way: each operation stops at that check inside
// the written TElWebDAVClient; the test resumes the exchange and then takes TElWebDAVClient's step that reads the answer.
public class WebDAVClientTests
{
    // Answers the requests of one connection in turn (keep-alive); returns them all.
    static Task<string> Peer(TcpListener listener, params string[] responses)
    {
        return Task.Run(() =>
        {
            using (var peer = listener.AcceptTcpClient())
            {
                var s = peer.GetStream();
                s.ReadTimeout = 30000;
                var all = new StringBuilder();
                foreach (string response in responses)
                {
                    var req = new MemoryStream();
                    while (Encoding.ASCII.GetString(req.ToArray()).IndexOf("\r\n\r\n", StringComparison.Ordinal) < 0)
                        req.WriteByte((byte)s.ReadByte());
                    var m = System.Text.RegularExpressions.Regex.Match(Encoding.ASCII.GetString(req.ToArray()), @"Content-Length: (\d+)");
                    for (int n = m.Success ? int.Parse(m.Groups[1].Value) : 0; n > 0; n--)
                        req.WriteByte((byte)s.ReadByte());
                    var back = Encoding.UTF8.GetBytes(response);
                    s.Write(back, 0, back.Length);
                    all.Append(Encoding.UTF8.GetString(req.ToArray()));
                }
                return all.ToString();
            }
        });
    }

    // The method ran up to the licence check; the exchange continues behind it.
    static int Resume(TElHTTPSWebDAVClient client, Action call, int method, string url)
    {
        Assert.Throws<EElLicenseError>(call);
        return Exchange(client, method, url, true);
    }

    // PerformRequest's steps after its check; with keep the connection stays open for the next request.
    static int Exchange(TElHTTPSWebDAVClient client, int method, string url, bool close, Stream output = null)
    {
        // PROPFIND's body stream was released when the call unwound; its bytes are carried over.
        var sent = client.FDataStreams.Count > 0 ? (TElDataStream)client.FDataStreams[0] : null;
        if (sent != null && !sent.Stream.CanRead)
        {
            client.FDataStreams.Clear();
            client.FDataStreams.Add(new TElDataStream(((MemoryStream)sent.Stream).ToArray()));
        }
        if (output != null)
            client.OutputStream = output;
        client.FRequestMethod = method;
        client.ResetConnectionComplete();
        client.InitiateRequest(method, url);
        client.InitBeforeSending();
        if (!client.Active)
            client.Open();
        client.FConnStage = TSBHTTPClientConnStage.csRequest;
        client.FPrevHost = client.FTargetHost;
        client.FPrevPort = (ushort)client.FTargetPort;
        Assert.Equal(0, client.PerformExchange());
        if (close)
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

    // The engine's call stops at the licence check inside TElWebDAVClient, wrapped in the engine's message.
    static void Refused(Action call, string message)
    {
        var e = Assert.ThrowsAny<Exception>(call);
        Assert.Contains(message, e.Message);
        Assert.IsType<EElLicenseError>(e.InnerException);
    }

    [Fact]
    public void EngineConnectsListsUploadsAndDownloads()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            string root = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            // The component builds its engine and refuses at its licence check on first use.
            using (var component = new nsoftware.SecureBlackbox.WebDAVClient())
                Assert.Throws<System.ComponentModel.LicenseException>(() => component.Connect(root + "/docs/"));
            var engine = new WebDavClientComponent(null, null);
            var http = engine.FHTTPSClient;
            http.SocketTimeout = 30000;
            http.UseCompression = false;
            Assert.Contains("not connected", Assert.ThrowsAny<Exception>(() => engine.ListDir(root + "/docs/", true, true)).Message);

            string listing = "<?xml version=\"1.0\" encoding=\"utf-8\"?><D:multistatus xmlns:D=\"DAV:\">" +
                "<D:response><D:href>/docs/</D:href><D:propstat><D:prop><D:resourcetype><D:collection/></D:resourcetype></D:prop><D:status>HTTP/1.1 200 OK</D:status></D:propstat></D:response>" +
                "<D:response><D:href>/docs/sub/</D:href><D:propstat><D:prop><D:resourcetype><D:collection/></D:resourcetype></D:prop><D:status>HTTP/1.1 200 OK</D:status></D:propstat></D:response>" +
                "<D:response><D:href>/docs/a%20b.txt</D:href><D:propstat><D:prop><D:getcontentlength>11</D:getcontentlength><D:getlastmodified>Sat, 12 Dec 2026 10:20:30 GMT</D:getlastmodified>" +
                "<D:resourcetype/><D:supportedlock><D:lockentry><D:lockscope><D:exclusive/></D:lockscope><D:locktype><D:write/></D:locktype></D:lockentry></D:supportedlock></D:prop>" +
                "<D:status>HTTP/1.1 200 OK</D:status></D:propstat><D:propstat><D:prop><D:displayname/></D:prop><D:status>HTTP/1.1 404 Not Found</D:status></D:propstat></D:response></D:multistatus>";
            var peer = Peer(listener, "HTTP/1.1 200 OK\r\nDAV: 1, 2\r\nContent-Length: 0\r\n\r\n", Response("207 Multi-Status", "application/xml", listing),
                "HTTP/1.1 201 Created\r\nContent-Length: 0\r\n\r\n", Response("200 OK", "text/plain", "hello world"), Response("404 Not Found", "text/plain", "none"));

            // Connect opens the session with OPTIONS on the base URL; the connection stays open.
            Refused(() => engine.Connect(root + "/docs/"), "Connection failed");
            Assert.Equal(200, Exchange(http, 4, root + "/docs/", false));
            Assert.True(engine.IsActive);

            Refused(() => engine.ListDir(root + "/docs/", true, true), "Failed to enumerate directory");
            var output = new MemoryStream();
            var list = new TElWebDAVObjectList();
            engine.FClient.LoadObjects(root + "/docs/", Exchange(http, 0, root + "/docs/", false, output), output.ToArray(), list, true);
            Assert.Equal(new[] { root + "/docs/sub/", root + "/docs/a%20b.txt" }, Enumerable.Range(0, list.Count).Select(i => list[i].FullURL));
            Assert.True(list[0].Collection);
            Assert.Equal("a b.txt", list[1].DisplayName);
            Assert.Equal(11, list[1].ContentLength);
            Assert.Equal(new DateTime(2026, 12, 12, 10, 20, 30), list[1].LastModified);
            Assert.True(list[1].SupportsExclusiveLock && !list[1].SupportsSharedLock);

            // A held lock (as CurrentLocks keeps it) goes out in the If header of the upload to a URL relative to the base.
            string token = "opaquelocktoken:e71d4fae-5dec-22d6-fea5-00a0c91e6be4";
            engine.SetLockStrings("<D:activelock xmlns:D=\"DAV:\"><D:lockscope><D:exclusive/></D:lockscope><D:depth>0</D:depth><D:timeout>Second-600</D:timeout><D:locktoken><D:href>" + token + "</D:href></D:locktoken></D:activelock>");
            Assert.Contains("<timeout>Second-600</timeout><locktoken><href>" + token + "</href>", engine.GetLockStrings());
            Refused(() => engine.UploadStream(new MemoryStream(Encoding.UTF8.GetBytes("hello world")), "a b.txt"), "Failed to upload the file");
            string file = engine.FClient.RequestURL(engine.ResolveUrl("a b.txt"));
            Assert.Equal(root + "/docs/a%20b.txt", file);
            Assert.Equal(201, Exchange(http, 7, file, false));

            output = new MemoryStream();
            Refused(() => engine.DownloadStream("a b.txt", output), "Failed to download the file");
            Assert.Equal(200, Exchange(http, 1, file, false, output));
            Assert.Equal("hello world", Encoding.UTF8.GetString(output.ToArray()));

            // Error path: listing a collection the server does not have.
            Refused(() => engine.ListDir("/gone/", true, true), "Failed to enumerate directory");
            string gone = engine.ResolveUrl("/gone/");
            int status = Exchange(http, 0, gone, true, output = new MemoryStream());
            Assert.Contains("404", Assert.Throws<EElWebDAVClientError>(() => engine.FClient.LoadObjects(gone, status, output.ToArray(), list, true)).Message);

            string requests = peer.Result;
            Assert.StartsWith("OPTIONS /docs/ HTTP/1.1\r\n", requests);
            Assert.Contains("PROPFIND /docs/ HTTP/1.1\r\n", requests);
            Assert.Contains(":getlastmodified/>", requests);
            Assert.Contains("PUT /docs/a%20b.txt HTTP/1.1\r\n", requests);
            Assert.Contains("If: (<" + token + ">)\r\n", requests);
            Assert.Contains("\r\n\r\nhello worldGET /docs/a%20b.txt HTTP/1.1\r\n", requests);
            Assert.Contains("PROPFIND /docs/gone/ HTTP/1.1\r\n", requests);
        }
        finally
        {
            listener.Stop();
        }
    }
}
