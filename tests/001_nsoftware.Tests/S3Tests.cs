using System;
using System.Text;
using System.Text.RegularExpressions;
using CertificateTools;
using nsoftware.IPWorks;
using Xunit;

// The LicensedComponent (S3) engine ServiceListHandler, as the component wires it, against a small S3
// stand-in on 127.0.0.1 (custom provider URL, path-style requests).
public class S3Tests {
  static string bucketList = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><ListAllMyBucketsResult xmlns=\"http://s3.amazonaws.com/doc/2006-03-01/\"><Owner><ID>o1</ID><DisplayName>owner</DisplayName></Owner><Buckets><Bucket><Name>bkt</Name><CreationDate>2024-01-02T03:04:05.000Z</CreationDate></Bucket></Buckets></ListAllMyBucketsResult>";
  static string Error(string code) => "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Error><Code>" + code + "</Code><Message>The specified key does not exist.</Message></Error>";

  static ServiceListHandler Wire(WebTestPeer peer) {
    LicensedComponent c;
    ServiceListHandler s3 = WebWiring.Wire<LicensedComponent, ServiceListHandler>(out c, (comp, sync) => new ServiceListHandler(comp, sync));
    s3.SetServiceProvider(255); s3.SetUseHttps(false); s3.Config("URL=" + peer.Url); s3.Config("UseVirtualHosting=false"); s3.Config("AutoDetectSigningRegion=false");
    s3.SetRegion("us-east-1"); s3.SetAccessKeyId("AKIDEXAMPLE"); s3.SetSecretAccessKey("secret"); s3.SetTimeout(10);
    return s3;
  }

  [Fact]
  public void ListPutAndGetAreSignedWithSigV4() {
    string stored = null, auth = null;
    using (WebTestPeer peer = new WebTestPeer((path, req) => {
      auth = Regex.Match(req, "Authorization: ([^\r]*)").Groups[1].Value;
      if (req.StartsWith("GET / ")) return WebTestPeer.Response("200 OK", "application/xml", bucketList);
      if (req.StartsWith("PUT /bkt/note.txt")) { stored = req.Substring(req.IndexOf("\r\n\r\n") + 4); return "HTTP/1.1 200 OK\r\nETag: \"abc\"\r\nContent-Length: 0\r\n\r\n"; }
      if (req.StartsWith("GET /bkt/note.txt")) return WebTestPeer.Response("200 OK", "text/plain", stored);
      return WebTestPeer.Response("404 Not Found", "application/xml", Error("NoSuchKey"));
    })) {
      ServiceListHandler s3 = Wire(peer);
      s3.ListBuckets();
      Assert.Equal("bkt", ((ValueHolder)s3.GetBucketEntries()[0]).GetFirstValue());
      Assert.True(Regex.IsMatch(auth, "^AWS4-HMAC-SHA256 Credential=AKIDEXAMPLE/[0-9]{8}/us-east-1/s3/aws4_request, SignedHeaders=host;x-amz-content-sha256;x-amz-date[a-z0-9;-]*, Signature=[0-9a-f]{64}$"), auth);
      s3.SetBucketName("bkt"); s3.SetFileBytes(Encoding.ASCII.GetBytes("hello s3"));
      s3.PutObject("note.txt");
      Assert.Equal("hello s3", stored);
      s3.SetFileBytes(new byte[0]);
      s3.DownloadObject("note.txt");
      Assert.Equal("hello s3", Encoding.ASCII.GetString(s3.GetFileBytes()));
    }
  }

  [Fact]
  public void ErrorDocumentBecomesTheException() {
    using (WebTestPeer peer = new WebTestPeer((path, req) => WebTestPeer.Response("404 Not Found", "application/xml", Error("NoSuchKey")))) {
      ServiceListHandler s3 = Wire(peer);
      s3.SetBucketName("bkt");
      Assert.Contains("NoSuchKey", Assert.Throws<NativeException>(() => s3.DownloadObject("missing.txt")).Message);
    }
  }

  [Fact]
  public void AppendingAFileToASmallObjectReportsAFailedUpload() {
    string file = System.IO.Path.GetTempFileName();
    System.IO.File.WriteAllText(file, " more");
    try {
      using (WebTestPeer peer = new WebTestPeer((path, req) => {
        if (req.StartsWith("HEAD /bkt/note.txt")) return "HTTP/1.1 200 OK\r\nETag: \"abc\"\r\nContent-Length: 5\r\n\r\n";
        if (req.StartsWith("GET /bkt/note.txt")) return WebTestPeer.Response("200 OK", "text/plain", "hello");
        return WebTestPeer.Response("403 Forbidden", "application/xml", Error("AccessDenied"));
      })) {
        ServiceListHandler s3 = Wire(peer);
        s3.SetBucketName("bkt"); s3.SetLocalFile(file);
        Assert.Contains("AccessDenied", Assert.Throws<NativeException>(() => s3.UploadObject("note.txt")).Message);
      }
    } finally { System.IO.File.Delete(file); }
  }
}
