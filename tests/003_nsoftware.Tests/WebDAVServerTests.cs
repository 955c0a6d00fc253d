using System;
using System.IO;
using System.Net.Sockets;
using Xunit;

namespace Tests003;

// The WebDAV server engine (Core.WebDavHost over the first-commit TElSimpleWebDAVServer; no public WebDAVServer component
// is in the tree, so the engine is made with a plain owner) at the unit level: the engine listens on 127.0.0.1 over its
// document and metadata roots, refuses equal roots, and the dead properties (file tags) it keeps go under the metadata
// root when it stops and come back in a new server. The protocol itself: WebDAVServerCoreTests.cs.
public class WebDAVServerTests
{
    static string TempDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "davsrv-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    [Fact]
    public void EngineListensOverItsRootsAndKeepsDeadPropertiesUnderTheMetadataRoot()
    {
        string docs = TempDir(), meta = TempDir();
        var engine = new Core.WebDavHost(new object(), new object());
        engine.SetHost("127.0.0.1");
        engine.SetDocumentRoot(docs);
        engine.SetMetadataRoot(meta);
        engine.Start();
        int code = 1;
        try
        {
            using (var client = new TcpClient("127.0.0.1", engine.GetBoundPort()))
                Assert.True(client.Connected);
            engine.FDAVServer.DoWriteFileTag(engine.FDAVServer, "/report.txt", "DAV:displayname", "Q3 report", ref code);
            Assert.Equal(0, code);
        }
        finally
        {
            engine.Stop();  // flushes the metadata
        }
        Assert.True(File.Exists(Path.Combine(meta, "report.txt.props")));

        var again = new SBWebDAVServer.TElSimpleWebDAVServer { DocumentRoot = docs, MetadataRoot = meta };
        string value = null;
        again.DoReadFileTag(again, "/report.txt", "DAV:displayname", ref value, ref code);
        Assert.Equal(0, code);
        Assert.Equal("Q3 report", value);
        again.DoReadFileTag(again, "/missing.txt", "DAV:displayname", ref value, ref code);
        Assert.Equal(103454, code);
    }

    [Fact]
    public void EngineRefusesToStartWithOneFolderForDocumentsAndMetadata()
    {
        string dir = TempDir();
        var engine = new Core.WebDavHost(new object(), new object());
        engine.SetHost("127.0.0.1");
        engine.SetDocumentRoot(dir);
        engine.SetMetadataRoot(dir);
        Exception e = Record.Exception(() => engine.Start());
        Assert.Contains("should not be equal", (e.InnerException ?? e).Message);
        Assert.False(engine.IsActive());
    }
}
