using System.Text;
using System.Threading.Tasks;
using nsoftware.async.IPWorks;
using TlsHandshake;
using Xunit;

// The asynchronous S3 client's engine (SmppComponent's AsyncS3Engine over the built ServiceListHandler), created as the
// component's constructor creates it, with the component as its listener, against an S3 stand-in on 127.0.0.1.
public class AsyncS3Tests {
  static string Error(string code) => "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Error><Code>" + code + "</Code><Message>The specified key does not exist.</Message></Error>";

  static async Task<AsyncS3Engine> Engine(WebTestPeer peer, SmppComponent c) {
    AsyncS3Engine e = new AsyncS3Engine(c, null);
    LoopbackPeer.SetField(c, "obj", e);
    LoopbackPeer.SetField(c, "objLock", new AsyncReentrantLock());
    e.SetProvider(255); e.SetUseHttps(false); e.SetRegion("us-east-1"); e.SetTimeout(10); // ServiceProvider, UseSSL
    e.SetKey("AKIDEXAMPLE"); e.SetSessionId("secret");                                   // AccessKey, SecretKey
    await e.ConfigAsync("URL=" + peer.Url); await e.ConfigAsync("UseVirtualHosting=false"); await e.ConfigAsync("AutoDetectSigningRegion=false");
    e.SetBucketName("bkt");
    return e;
  }

  [Fact]
  public async Task ListsPutsAndGets() {
    string stored = null;
    using (WebTestPeer peer = new WebTestPeer((path, req) => {
      if (req.StartsWith("GET / ")) return WebTestPeer.Response("200 OK", "application/xml", "<?xml version=\"1.0\"?><ListAllMyBucketsResult><Owner><ID>o1</ID><DisplayName>owner</DisplayName></Owner><Buckets><Bucket><Name>bkt</Name><CreationDate>2024-01-02T03:04:05.000Z</CreationDate></Bucket></Buckets></ListAllMyBucketsResult>");
      if (req.StartsWith("PUT /bkt/note.txt")) { stored = req.Substring(req.IndexOf("\r\n\r\n") + 4); return "HTTP/1.1 200 OK\r\nETag: \"abc\"\r\nContent-Length: 0\r\n\r\n"; }
      return WebTestPeer.Response("200 OK", "text/plain", stored);
    })) {
      SmppComponent c = LoopbackPeer.Component<SmppComponent>();
      string bucket = null;
      c.OnBucketList += (s, a) => { bucket = a.BucketName; return Task.CompletedTask; };
      AsyncS3Engine e = await Engine(peer, c);
      await e.ListMultipartUploadsAsync();                    // ListBuckets
      Assert.Equal("bkt", bucket);
      e.SetContentBytes(Encoding.ASCII.GetBytes("hello s3")); // ObjectDataB
      await e.DeleteBucketAsync("note.txt");                  // CreateObject
      Assert.Equal("hello s3", stored);
      e.SetContentBytes(new byte[0]);
      await e.DeleteObjectAsync2("note.txt");                 // GetObject
      Assert.Equal("hello s3", Encoding.ASCII.GetString(e.GetContentBytes()));
    }
  }

  [Fact]
  public async Task ErrorDocumentBecomesTheException() {
    using (WebTestPeer peer = new WebTestPeer((path, req) => WebTestPeer.Response("404 Not Found", "application/xml", Error("NoSuchKey")))) {
      AsyncS3Engine e = await Engine(peer, LoopbackPeer.Component<SmppComponent>());
      Assert.Contains("NoSuchKey", (await Assert.ThrowsAsync<MailException>(() => e.DeleteObjectAsync2("missing.txt"))).Message);
    }
  }
}
