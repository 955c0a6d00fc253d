// Stand-in for an S3 service (Amazon S3 or a compatible store): an in-memory S3 REST server on
// 127.0.0.1 (path-style URLs) for list buckets, create/delete/head bucket, put/get/head/list/
// delete/copy object and multipart uploads (initiate, upload part, list parts, complete, abort),
// with S3 XML results and errors (NoSuchBucket, NoSuchKey, NoSuchUpload, BucketNotEmpty,
// SignatureDoesNotMatch). Requests must carry a valid AWS Signature V4 for the given key pair.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace S3Server
{
  public class S3Server : IDisposable
  {
    private class StoredObject { public byte[] Data; public string ContentType; public Dictionary<string, string> Meta; public DateTime Modified; }

    private readonly HttpListener listener = new HttpListener();
    private readonly SortedDictionary<string, SortedDictionary<string, StoredObject>> buckets = new SortedDictionary<string, SortedDictionary<string, StoredObject>>(StringComparer.Ordinal);
    private class Upload { public string Bucket, Key; public StoredObject Head; public SortedDictionary<int, byte[]> Parts = new SortedDictionary<int, byte[]>(); }
    private readonly Dictionary<string, Upload> uploads = new Dictionary<string, Upload>();
    private readonly string accessKey, secretKey;
    public string Url { get; }

    public S3Server(string accessKey, string secretKey)
    {
      this.accessKey = accessKey;
      this.secretKey = secretKey;
      TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
      probe.Start();
      int port = ((IPEndPoint) probe.LocalEndpoint).Port;
      probe.Stop();
      Url = "http://127.0.0.1:" + port;
      listener.Prefixes.Add(Url + "/");
      listener.Start();
      new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Dispose()
    {
      listener.Close();
    }

    private void Serve()
    {
      while (listener.IsListening)
      {
        HttpListenerContext context;
        try { context = listener.GetContext(); }
        catch (Exception) { return; }
        try { lock (buckets) Handle(context.Request, context.Response); }
        catch (Exception e) { Reply(context.Response, 500, Error("InternalError", e.Message)); }
      }
    }

    private void Handle(HttpListenerRequest request, HttpListenerResponse response)
    {
      byte[] body;
      using (MemoryStream buffer = new MemoryStream()) { request.InputStream.CopyTo(buffer); body = buffer.ToArray(); }
      string raw = request.RawUrl, path = raw.Split('?')[0], query = raw.Contains("?") ? raw.Substring(raw.IndexOf('?') + 1) : "";
      if (!SignatureValid(request, path, query, body))
      {
        Reply(response, 403, Error("SignatureDoesNotMatch", "The request signature we calculated does not match the signature you provided."));
        return;
      }
      string[] parts = path.TrimStart('/').Split(new[] { '/' }, 2);
      string bucketName = Uri.UnescapeDataString(parts[0]);
      string key = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : "";
      string method = request.HttpMethod;
      if (bucketName.Length == 0)
      {
        Reply(response, 200, "<ListAllMyBucketsResult><Owner><ID>stub</ID><DisplayName>stub</DisplayName></Owner><Buckets>"
          + string.Concat(buckets.Keys.Select(b => "<Bucket><Name>" + SecurityElement.Escape(b) + "</Name><CreationDate>2024-01-01T00:00:00.000Z</CreationDate></Bucket>"))
          + "</Buckets></ListAllMyBucketsResult>");
        return;
      }
      SortedDictionary<string, StoredObject> bucket;
      buckets.TryGetValue(bucketName, out bucket);
      if (key.Length == 0 && method == "PUT")
      {
        if (bucket == null) buckets[bucketName] = new SortedDictionary<string, StoredObject>(StringComparer.Ordinal);
        Reply(response, 200, null);
        return;
      }
      if (bucket == null) { Reply(response, 404, Error("NoSuchBucket", "The specified bucket does not exist.")); return; }
      if (key.Length > 0 && (request.QueryString["uploadId"] != null || query == "uploads="))
        HandleMultipart(request, response, bucketName, key, body);
      else if (key.Length == 0 && method == "DELETE")
      {
        if (bucket.Count > 0) { Reply(response, 409, Error("BucketNotEmpty", "The bucket you tried to delete is not empty.")); return; }
        buckets.Remove(bucketName);
        Reply(response, 204, null);
      }
      else if (key.Length == 0 && method == "HEAD")
        Reply(response, 200, null);
      else if (key.Length == 0)
      {
        string prefix = request.QueryString["prefix"] ?? "";
        Reply(response, 200, "<ListBucketResult><Name>" + SecurityElement.Escape(bucketName) + "</Name><Prefix>" + SecurityElement.Escape(prefix) + "</Prefix><IsTruncated>false</IsTruncated>"
          + string.Concat(bucket.Where(o => o.Key.StartsWith(prefix, StringComparison.Ordinal)).Select(o => "<Contents><Key>" + SecurityElement.Escape(o.Key) + "</Key><LastModified>" + o.Value.Modified.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'")
            + "</LastModified><ETag>" + ETag(o.Value.Data) + "</ETag><Size>" + o.Value.Data.Length + "</Size><Owner><ID>stub</ID><DisplayName>stub</DisplayName></Owner></Contents>"))
          + "</ListBucketResult>");
      }
      else if (method == "PUT")
      {
        StoredObject source = null;
        string copySource = request.Headers["x-amz-copy-source"];
        if (copySource != null)
        {
          string[] src = Uri.UnescapeDataString(copySource).TrimStart('/').Split(new[] { '/' }, 2);
          SortedDictionary<string, StoredObject> srcBucket;
          if (!buckets.TryGetValue(src[0], out srcBucket) || !srcBucket.TryGetValue(src[1], out source))
          { Reply(response, 404, Error("NoSuchKey", "The specified key does not exist.")); return; }
        }
        StoredObject stored = source != null
          ? new StoredObject { Data = source.Data, ContentType = source.ContentType, Meta = source.Meta, Modified = DateTime.UtcNow }
          : new StoredObject { Data = body, ContentType = request.ContentType, Modified = DateTime.UtcNow,
              Meta = request.Headers.AllKeys.Where(h => h.StartsWith("x-amz-meta-", StringComparison.OrdinalIgnoreCase)).ToDictionary(h => h.ToLowerInvariant(), h => request.Headers[h]) };
        bucket[key] = stored;
        response.AddHeader("ETag", ETag(stored.Data));
        Reply(response, 200, source != null ? "<CopyObjectResult><ETag>" + ETag(stored.Data) + "</ETag></CopyObjectResult>" : null);
      }
      else if (method == "DELETE")
      {
        bucket.Remove(key);
        Reply(response, 204, null);
      }
      else
      {
        StoredObject stored;
        if (!bucket.TryGetValue(key, out stored)) { Reply(response, 404, method == "HEAD" ? null : Error("NoSuchKey", "The specified key does not exist.")); return; }
        foreach (KeyValuePair<string, string> meta in stored.Meta) response.AddHeader(meta.Key, meta.Value);
        response.AddHeader("ETag", ETag(stored.Data));
        if (stored.ContentType != null) response.ContentType = stored.ContentType;
        response.StatusCode = 200;
        response.ContentLength64 = stored.Data.Length;
        if (method != "HEAD") response.OutputStream.Write(stored.Data, 0, stored.Data.Length);
        response.Close();
      }
    }

    private void HandleMultipart(HttpListenerRequest request, HttpListenerResponse response, string bucketName, string key, byte[] body)
    {
      Upload upload;
      if (request.HttpMethod == "POST" && request.QueryString["uploadId"] == null)
      {
        string id = Guid.NewGuid().ToString("N");
        uploads[id] = new Upload { Bucket = bucketName, Key = key, Head = new StoredObject { ContentType = request.ContentType,
          Meta = request.Headers.AllKeys.Where(h => h.StartsWith("x-amz-meta-", StringComparison.OrdinalIgnoreCase)).ToDictionary(h => h.ToLowerInvariant(), h => request.Headers[h]) } };
        Reply(response, 200, "<InitiateMultipartUploadResult><Bucket>" + SecurityElement.Escape(bucketName) + "</Bucket><Key>" + SecurityElement.Escape(key) + "</Key><UploadId>" + id + "</UploadId></InitiateMultipartUploadResult>");
        return;
      }
      if (!uploads.TryGetValue(request.QueryString["uploadId"], out upload) || upload.Bucket != bucketName || upload.Key != key)
      { Reply(response, 404, Error("NoSuchUpload", "The specified upload does not exist.")); return; }
      if (request.HttpMethod == "PUT")
      {
        upload.Parts[int.Parse(request.QueryString["partNumber"])] = body;
        response.AddHeader("ETag", ETag(body));
        Reply(response, 200, null);
      }
      else if (request.HttpMethod == "GET")
        Reply(response, 200, "<ListPartsResult><Key>" + SecurityElement.Escape(key) + "</Key><UploadId>" + request.QueryString["uploadId"] + "</UploadId><IsTruncated>false</IsTruncated><Owner><ID>stub</ID><DisplayName>stub</DisplayName></Owner>"
          + string.Concat(upload.Parts.Select(p => "<Part><PartNumber>" + p.Key + "</PartNumber><LastModified>2024-01-01T00:00:00.000Z</LastModified><ETag>" + ETag(p.Value) + "</ETag><Size>" + p.Value.Length + "</Size></Part>")) + "</ListPartsResult>");
      else if (request.HttpMethod == "DELETE")
      {
        uploads.Remove(request.QueryString["uploadId"]);
        Reply(response, 204, null);
      }
      else
      {
        uploads.Remove(request.QueryString["uploadId"]);
        upload.Head.Data = System.Text.RegularExpressions.Regex.Matches(Encoding.UTF8.GetString(body), "<PartNumber>(\\d+)</PartNumber>").Cast<System.Text.RegularExpressions.Match>()
          .SelectMany(m => upload.Parts[int.Parse(m.Groups[1].Value)]).ToArray();
        upload.Head.Modified = DateTime.UtcNow;
        buckets[bucketName][key] = upload.Head;
        Reply(response, 200, "<CompleteMultipartUploadResult><Key>" + SecurityElement.Escape(key) + "</Key><ETag>" + ETag(upload.Head.Data) + "</ETag></CompleteMultipartUploadResult>");
      }
    }

    /// <summary>Recomputes the Signature V4 of the request from its signed headers and the key pair.</summary>
    private bool SignatureValid(HttpListenerRequest request, string path, string query, byte[] body)
    {
      string auth = request.Headers["Authorization"] ?? "";
      string prefix = "AWS4-HMAC-SHA256 Credential=" + accessKey + "/";
      if (!auth.StartsWith(prefix)) return false;
      Dictionary<string, string> fields = auth.Substring(17).Split(',').Select(f => f.Trim().Split(new[] { '=' }, 2)).ToDictionary(f => f[0], f => f[1]);
      string scope = fields["Credential"].Substring(accessKey.Length + 1);
      string[] scopeParts = scope.Split('/');
      string[] signedHeaders = fields["SignedHeaders"].Split(';');
      string payloadHash = Hex(SHA256.Create().ComputeHash(body));
      if (request.Headers["x-amz-content-sha256"] == "UNSIGNED-PAYLOAD") payloadHash = "UNSIGNED-PAYLOAD";
      if (request.Headers["x-amz-content-sha256"] != payloadHash) return false;
      string canonicalQuery = string.Join("&", query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Contains("=") ? p : p + "=").OrderBy(p => p, StringComparer.Ordinal));
      string canonical = request.HttpMethod + "\n" + path + "\n" + canonicalQuery + "\n"
        + string.Concat(signedHeaders.Select(h => h + ":" + (request.Headers[h] ?? "").Trim() + "\n")) + "\n" + fields["SignedHeaders"] + "\n" + payloadHash;
      string toSign = "AWS4-HMAC-SHA256\n" + request.Headers["x-amz-date"] + "\n" + scope + "\n" + Hex(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(canonical)));
      byte[] key = Encoding.UTF8.GetBytes("AWS4" + secretKey);
      foreach (string part in scopeParts) key = new HMACSHA256(key).ComputeHash(Encoding.UTF8.GetBytes(part));
      return fields["Signature"] == Hex(new HMACSHA256(key).ComputeHash(Encoding.UTF8.GetBytes(toSign)));
    }

    private static string Hex(byte[] data) { return string.Concat(data.Select(b => b.ToString("x2"))); }

    private static string ETag(byte[] data) { return "\"" + Hex(MD5.Create().ComputeHash(data)) + "\""; }

    private static string Error(string code, string message) { return "<Error><Code>" + code + "</Code><Message>" + message + "</Message></Error>"; }

    private static void Reply(HttpListenerResponse response, int status, string xml)
    {
      response.StatusCode = status;
      byte[] data = xml == null ? new byte[0] : Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + xml);
      if (xml != null) response.ContentType = "application/xml";
      response.ContentLength64 = data.Length;
      response.OutputStream.Write(data, 0, data.Length);
      response.Close();
    }
  }
}
