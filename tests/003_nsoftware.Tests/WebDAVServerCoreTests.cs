using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using Xunit;

namespace Tests003;

// The WebDAV protocol core (TElWebDAVServer) served by the WebDAVServer engine Core.WebDavHost (no public WebDAVServer
// component is in the tree, so the engine is made with a plain owner) on 127.0.0.1, driven with plain HTTP requests:
// a collection made, a file uploaded, given a dead property, moved, listed, locked, downloaded; and the error paths.
public class WebDAVServerCoreTests
{
    // headers: "Name: value" lines.
    static (int, string, WebHeaderCollection) Send(string url, string method, string body = null, params string[] headers)
    {
        var req = (HttpWebRequest)WebRequest.Create(url);
        req.Method = method;
        req.KeepAlive = false;
        req.Timeout = 10000;
        foreach (string h in headers)
            req.Headers[h.Substring(0, h.IndexOf(':'))] = h.Substring(h.IndexOf(':') + 1).Trim();
        if (body != null)
        {
            byte[] data = Encoding.UTF8.GetBytes(body);
            req.ContentLength = data.Length;
            using (var s = req.GetRequestStream()) s.Write(data, 0, data.Length);
        }
        HttpWebResponse resp;
        try { resp = (HttpWebResponse)req.GetResponse(); }
        catch (WebException e) when (e.Response != null) { resp = (HttpWebResponse)e.Response; }
        using (resp)
        using (var r = new StreamReader(resp.GetResponseStream()))
            return ((int)resp.StatusCode, r.ReadToEnd(), resp.Headers);
    }

    static string Patch(string ops) =>
        "<?xml version=\"1.0\"?><D:propertyupdate xmlns:D=\"DAV:\" xmlns:x=\"urn:x\">" + ops + "</D:propertyupdate>";

    static string TempDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "davcore-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    [Fact]
    public void CollectionIsMadeAndAFileUploadedListedMovedAndDownloaded()
    {
        string docs = TempDir();
        var engine = new Core.WebDavHost(new object(), new object());
        engine.SetHost("127.0.0.1");
        engine.SetDocumentRoot(docs);
        engine.SetMetadataRoot(TempDir());
        engine.Start();
        try
        {
            string root = "http://127.0.0.1:" + engine.GetBoundPort();
            var (code, _, headers) = Send(root + "/", "OPTIONS");
            Assert.Equal(200, code);
            Assert.Contains("PROPFIND", headers["Allow"]);
            Assert.Equal(201, Send(root + "/reports", "MKCOL").Item1);
            Assert.Equal(405, Send(root + "/reports", "MKCOL").Item1);
            Assert.Equal(201, Send(root + "/reports/q3 draft.txt", "PUT", "third quarter").Item1);
            Assert.Equal("third quarter", File.ReadAllText(Path.Combine(docs, "reports", "q3 draft.txt")));
            Assert.Equal(207, Send(root + "/reports/q3 draft.txt", "PROPPATCH", Patch("<D:set><D:prop><x:author>Ann</x:author></D:prop></D:set>")).Item1);
            Assert.Equal(201, Send(root + "/reports/q3 draft.txt", "MOVE", null, "Destination: " + root + "/reports/q3.txt").Item1);

            var (status, xml, _) = Send(root + "/reports/", "PROPFIND",
                "<?xml version=\"1.0\"?><D:propfind xmlns:D=\"DAV:\"><D:prop><D:getcontentlength/><D:resourcetype/><x:author xmlns:x=\"urn:x\"/></D:prop></D:propfind>", "Depth: 1");
            Assert.Equal(207, status);
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("D", "DAV:");
            Assert.Equal(2, doc.SelectNodes("/D:multistatus/D:response", ns).Count);
            Assert.NotNull(doc.SelectSingleNode("//D:response[D:href='/reports/']//D:resourcetype/D:collection", ns));
            Assert.Equal("13", doc.SelectSingleNode("//D:response[D:href='/reports/q3.txt']//D:getcontentlength", ns).InnerText);
            ns.AddNamespace("x", "urn:x");
            Assert.Equal("Ann", doc.SelectSingleNode("//D:response[D:href='/reports/q3.txt']//x:author", ns).InnerText);

            var (getCode, text, _) = Send(root + "/reports/q3.txt", "GET");
            Assert.Equal(200, getCode);
            Assert.Equal("third quarter", text);
            // A locked file takes changes only from requests that submit the lock's token.
            var (lockCode, discovery, lockHeaders) = Send(root + "/reports/q3.txt", "LOCK",
                "<?xml version=\"1.0\"?><D:lockinfo xmlns:D=\"DAV:\"><D:lockscope><D:exclusive/></D:lockscope><D:locktype><D:write/></D:locktype><D:owner>Ann</D:owner></D:lockinfo>", "Timeout: Second-600");
            Assert.Equal(200, lockCode);
            string token = lockHeaders["Lock-Token"];
            Assert.Contains(token.Trim('<', '>'), discovery);
            Assert.Equal(423, Send(root + "/reports/q3.txt", "PUT", "changed").Item1);
            Assert.Equal(204, Send(root + "/reports/q3.txt", "PUT", "final", "If: (" + token + ")").Item1);
            Assert.Equal(204, Send(root + "/reports/q3.txt", "UNLOCK", null, "Lock-Token: " + token).Item1);
            Assert.Equal(204, Send(root + "/reports", "DELETE").Item1);
            Assert.False(Directory.Exists(Path.Combine(docs, "reports")));
        }
        finally
        {
            engine.Stop();
        }
    }

    [Fact]
    public void MissingResourceIsNotFoundAndFailingRequestsChangeNothing()
    {
        var engine = new Core.WebDavHost(new object(), new object());
        engine.SetHost("127.0.0.1");
        engine.SetDocumentRoot(TempDir());
        engine.SetMetadataRoot(TempDir());
        engine.Start();
        try
        {
            string root = "http://127.0.0.1:" + engine.GetBoundPort();
            Assert.Equal(404, Send(root + "/nothing.txt", "GET").Item1);
            Assert.Equal(404, Send(root + "/nothing", "PROPFIND", null, "Depth: 0").Item1);
            Assert.Equal(403, Send(root + "/", "PROPFIND").Item1);  // Depth: infinity (the default) on the root
            Assert.Equal(409, Send(root + "/no/such/dir.txt", "PUT", "x").Item1);
            // A live property is protected: the whole update fails (403 for it, 424 for the rest).
            Assert.Equal(201, Send(root + "/a.txt", "PUT", "x").Item1);
            string reply = Send(root + "/a.txt", "PROPPATCH", Patch("<D:set><D:prop><D:getetag>1</D:getetag><x:author>Bo</x:author></D:prop></D:set>")).Item2;
            Assert.Contains("HTTP/1.1 403", reply);
            Assert.Contains("HTTP/1.1 424", reply);
            Assert.DoesNotContain("Bo", Send(root + "/a.txt", "PROPFIND", null, "Depth: 0").Item2);
        }
        finally
        {
            engine.Stop();
        }
    }
}
