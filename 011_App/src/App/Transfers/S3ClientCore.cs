using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace App.Transfers
{
  /// <summary>
  /// Engine of the S3client component: buckets and objects over the S3 REST protocol, each
  /// request signed with AWS Signature Version 4 (AccessKey, SecretKey, Region). The endpoint is
  /// the regional Amazon one unless the "URL" setting names another (e.g. http://127.0.0.1:9000).
  /// Member names are the ones the component calls.
  /// </summary>
  class S3ClientCore
  {
    private const string Algorithm = "AWS4-HMAC-SHA256";
    private static readonly byte[] NoData = new byte[0];

    private IS3ClientCore events;
    private Object syncObj;
    private String accessKey = "";
    private String secretKey = "";
    private String bucket = "";
    private String region = "us-east-1";
    private String contentType = "";
    private String objectPrefix = "";
    private String objectDelimiter = "";
    private String objectMarker = "";
    private String url = "";
    private bool useSSL = true;
    private bool virtualHosting = false;
    private int timeout = 60;
    private byte[] objectData = NoData;
    private ArrayList buckets = new ArrayList();
    private ArrayList objects = new ArrayList();
    private ArrayList metadata = new ArrayList();

    public S3ClientCore(Object owner, Object syncObj)
    {
      events = owner as IS3ClientCore;
      this.syncObj = syncObj;
    }

    public String V() { return accessKey; }
    public void g(String value) { accessKey = value ?? ""; }
    public String oT() { return secretKey; }
    public void MY(String value) { secretKey = value ?? ""; }
    public String p() { return bucket; }
    public void f(String value) { bucket = value ?? ""; }
    public String oW() { return region; }
    public void MA(String value) { region = value ?? ""; }
    public String m() { return contentType; }
    public void b(String value) { contentType = value ?? ""; }
    public String oK() { return objectPrefix; }
    public void MX(String value) { objectPrefix = value ?? ""; }
    public String oa() { return objectDelimiter; }
    public void MM(String value) { objectDelimiter = value ?? ""; }
    public String oX() { return objectMarker; }
    public void Mg(String value) { objectMarker = value ?? ""; }
    public bool oc() { return useSSL; }
    public void MO(bool value) { useSSL = value; }
    public bool oB() { return virtualHosting; }
    public void MJ(bool value) { virtualHosting = value; }
    public void WB(int value) { timeout = value; }
    public byte[] oV() { return objectData; }
    public void MW(byte[] value) { objectData = value ?? NoData; }
    public IList N() { return buckets; }
    public IList oo() { return objects; }
    public IList ol() { return metadata; }

    /// <summary>AddMetadata: sent as an x-amz-meta- header with the next object upload.</summary>
    public void E(String name, String value)
    {
      metadata.Add(new S3MetadataEntry(name, value));
    }

    /// <summary>Config: "URL=..." sets the service endpoint; "URL" reads it.</summary>
    public String m(String setting)
    {
      int eq = setting.IndexOf('=');
      String name = (eq < 0 ? setting : setting.Substring(0, eq)).Trim();
      if (String.Compare(name, "URL", true) != 0)
        throw new LibraryException(202, "Unknown configuration setting: " + name);
      if (eq < 0)
        return url;
      url = setting.Substring(eq + 1).Trim();
      return "";
    }

    /// <summary>ListBuckets.</summary>
    public void VX()
    {
      XmlElement root = SendXml("GET", "", "", null, null, null);
      XmlNode owner = Child(root, "Owner");
      buckets.Clear();
      foreach (XmlNode node in Children(Child(root, "Buckets"), "Bucket"))
      {
        S3BucketInfo info = new S3BucketInfo();
        info.Name = Text(node, "Name");
        info.CreationDate = Text(node, "CreationDate");
        info.OwnerId = Text(owner, "ID");
        info.OwnerName = Text(owner, "DisplayName");
        buckets.Add(info);
        if (events != null)
          events.FireBucketList(info.Name, info.CreationDate, info.OwnerId, info.OwnerName);
      }
    }

    /// <summary>CreateBucket: outside us-east-1 the region goes in the body.</summary>
    public void Vo()
    {
      byte[] body = null;
      if (region.Length > 0 && region != "us-east-1")
        body = Encoding.UTF8.GetBytes("<CreateBucketConfiguration xmlns=\"http://s3.amazonaws.com/doc/2006-03-01/\"><LocationConstraint>" + SecurityElementEscape(region) + "</LocationConstraint></CreateBucketConfiguration>");
      Send("PUT", bucket, "", null, body, null);
    }

    /// <summary>DeleteBucket.</summary>
    public void VV()
    {
      Send("DELETE", bucket, "", null, null, null);
    }

    /// <summary>BucketExists: a 404 means no, any other error is thrown.</summary>
    public bool Vl()
    {
      try {
        Send("HEAD", bucket, "", null, null, null);
        return true;
      }
      catch (LibraryException e) {
        if (e.G() == 404)
          return false;
        throw;
      }
    }

    /// <summary>ListObjects: ObjectPrefix, ObjectDelimiter and ObjectMarker are sent; a
    /// truncated listing leaves the next marker in ObjectMarker.</summary>
    public void Vu()
    {
      SortedList query = new SortedList(StringComparer.Ordinal);
      if (objectPrefix.Length > 0) query["prefix"] = objectPrefix;
      if (objectDelimiter.Length > 0) query["delimiter"] = objectDelimiter;
      if (objectMarker.Length > 0) query["marker"] = objectMarker;
      XmlElement root = SendXml("GET", bucket, "", query, null, null);
      objects.Clear();
      foreach (XmlNode node in Children(root, "Contents"))
      {
        S3ObjectInfo info = new S3ObjectInfo();
        info.ObjectName = Text(node, "Key");
        info.LastModified = Text(node, "LastModified");
        info.Size = Text(node, "Size").Length > 0 ? Int64.Parse(Text(node, "Size")) : 0;
        info.ETag = Text(node, "ETag");
        info.OwnerId = Text(Child(node, "Owner"), "ID");
        info.OwnerName = Text(Child(node, "Owner"), "DisplayName");
        objects.Add(info);
        if (events != null)
          events.FireObjectList(bucket, info.ObjectName, info.LastModified, info.Size, info.ETag, info.OwnerId, info.OwnerName, "", "", false, false);
      }
      foreach (XmlNode node in Children(root, "CommonPrefixes"))
        if (events != null)
          events.FirePrefixList(bucket, Text(node, "Prefix"));
      objectMarker = Text(root, "IsTruncated") == "true" ? Text(root, "NextMarker") : "";
      if (objectMarker.Length == 0 && Text(root, "IsTruncated") == "true" && objects.Count > 0)
        objectMarker = ((S3ObjectInfo) objects[objects.Count - 1]).ObjectName;
    }

    /// <summary>CreateObject: uploads ObjectData with ContentType and the added metadata.</summary>
    public void MP(String objectName)
    {
      SortedList headers = new SortedList(StringComparer.Ordinal);
      if (contentType.Length > 0) headers["content-type"] = contentType;
      foreach (S3MetadataEntry entry in metadata)
        headers["x-amz-meta-" + entry.Name.ToLowerInvariant()] = entry.Value;
      Send("PUT", bucket, objectName, null, objectData, headers);
    }

    /// <summary>GetObject: the data lands in ObjectData, x-amz-meta- headers in Metadata.</summary>
    public void Mn(String objectName)
    {
      WebHeaderCollection headers;
      objectData = Send("GET", bucket, objectName, null, null, null, out headers);
      ReadMetadata(headers);
    }

    /// <summary>GetObjectInfo: a HEAD request filling Metadata and ContentType.</summary>
    public void MZ(String objectName)
    {
      WebHeaderCollection headers;
      Send("HEAD", bucket, objectName, null, null, null, out headers);
      ReadMetadata(headers);
    }

    /// <summary>DeleteObject.</summary>
    public void ML(String objectName)
    {
      Send("DELETE", bucket, objectName, null, null, null);
    }

    /// <summary>CopyObject: server-side copy from Bucket/srcObjectName. S3 can report a failed
    /// copy inside a 200 response, so the body is checked for an Error element.</summary>
    public void C(String srcObjectName, String destBucket, String destObjectName)
    {
      SortedList headers = new SortedList(StringComparer.Ordinal);
      headers["x-amz-copy-source"] = "/" + UriEncode(bucket, true) + "/" + UriEncode(srcObjectName, false);
      SendXml("PUT", destBucket, destObjectName, null, null, headers);
    }

    private void ReadMetadata(WebHeaderCollection headers)
    {
      metadata.Clear();
      foreach (String name in headers.AllKeys)
      {
        if (name.StartsWith("x-amz-meta-", StringComparison.OrdinalIgnoreCase))
        {
          S3MetadataEntry entry = new S3MetadataEntry(name.Substring(11), headers[name]);
          metadata.Add(entry);
          if (events != null)
            events.FireMetadataList(entry.Name, entry.Value);
        }
      }
      if (headers["Content-Type"] != null)
        contentType = headers["Content-Type"];
    }

    private XmlElement SendXml(String method, String bucketName, String objectName, SortedList query, byte[] body, SortedList headers)
    {
      byte[] response = Send(method, bucketName, objectName, query, body, headers);
      XmlDocument doc = new XmlDocument();
      try {
        doc.LoadXml(Encoding.UTF8.GetString(response));
      }
      catch (XmlException e) {
        throw new LibraryException(800, "Invalid XML response: " + e.Message);
      }
      if (doc.DocumentElement.LocalName == "Error")
        ThrowServerError(200, response);
      return doc.DocumentElement;
    }

    private byte[] Send(String method, String bucketName, String objectName, SortedList query, byte[] body, SortedList headers)
    {
      WebHeaderCollection responseHeaders;
      return Send(method, bucketName, objectName, query, body, headers, out responseHeaders);
    }

    /// <summary>
    /// Builds the request URL (path style, or the bucket in the host name with virtual hosting),
    /// signs it and sends it. An error status is turned into a LibraryException carrying the
    /// status code and the S3 error code and message from the body.
    /// </summary>
    private byte[] Send(String method, String bucketName, String objectName, SortedList query, byte[] body, SortedList headers, out WebHeaderCollection responseHeaders)
    {
      if (objectName.Length > 0 && bucketName.Length == 0)
        throw new LibraryException(202, "Bucket must be set.");
      Uri endpoint = new Uri(url.Length > 0 ? url : (useSSL ? "https://" : "http://") + "s3." + region + ".amazonaws.com");
      String host = endpoint.Host;
      String path = endpoint.AbsolutePath.TrimEnd('/');
      if (bucketName.Length > 0)
      {
        if (virtualHosting)
          host = bucketName + "." + host;
        else
          path += "/" + UriEncode(bucketName, true);
      }
      if (objectName.Length > 0)
        path += "/" + UriEncode(objectName, false);
      if (path.Length == 0)
        path = "/";
      if (!endpoint.IsDefaultPort)
        host += ":" + endpoint.Port;

      StringBuilder queryText = new StringBuilder();
      if (query != null)
        foreach (DictionaryEntry item in query)
          queryText.Append(queryText.Length > 0 ? "&" : "").Append(UriEncode((String) item.Key, true)).Append('=').Append(UriEncode((String) item.Value, true));

      SortedList signed = new SortedList(StringComparer.Ordinal);
      if (headers != null)
        foreach (DictionaryEntry item in headers)
          signed[item.Key] = item.Value;
      signed["host"] = host;
      if (accessKey.Length > 0)
        Sign(method, path, queryText.ToString(), body ?? NoData, signed, DateTime.UtcNow);

      HttpWebRequest request = (HttpWebRequest) WebRequest.Create(endpoint.Scheme + "://" + host + path + (queryText.Length > 0 ? "?" + queryText : ""));
      request.Method = method;
      request.KeepAlive = false;
      request.AllowAutoRedirect = false;
      request.Timeout = request.ReadWriteTimeout = timeout > 0 ? timeout * 1000 : System.Threading.Timeout.Infinite;
      foreach (DictionaryEntry item in signed)
      {
        if ((String) item.Key == "host")
          continue;
        if ((String) item.Key == "content-type")
          request.ContentType = (String) item.Value;
        else
          request.Headers[(String) item.Key] = (String) item.Value;
      }

      HttpWebResponse response;
      try {
        if (method == "PUT" || method == "POST")
        {
          request.ContentLength = body == null ? 0 : body.Length;
          using (Stream output = request.GetRequestStream())
            if (body != null)
              output.Write(body, 0, body.Length);
        }
        response = (HttpWebResponse) request.GetResponse();
      }
      catch (WebException e) {
        response = e.Response as HttpWebResponse;
        if (response == null)
          throw new LibraryException(e.Status == WebExceptionStatus.Timeout ? 301 : 100, e.Message);
      }

      using (response)
      {
        byte[] data = ReadAll(response);
        responseHeaders = response.Headers;
        int status = (int) response.StatusCode;
        if (status >= 300)
          ThrowServerError(status, data);
        return data;
      }
    }

    /// <summary>
    /// Signature Version 4: canonical request, string to sign over the date/region/s3 scope, and
    /// the signing key derived from the secret key through that scope.
    /// </summary>
    private void Sign(String method, String path, String query, byte[] body, SortedList headers, DateTime now)
    {
      String amzDate = now.ToString("yyyyMMdd'T'HHmmss'Z'", System.Globalization.CultureInfo.InvariantCulture);
      String day = amzDate.Substring(0, 8);
      String payloadHash = Hex(SHA256.Create().ComputeHash(body));
      headers["x-amz-date"] = amzDate;
      headers["x-amz-content-sha256"] = payloadHash;

      StringBuilder canonicalHeaders = new StringBuilder();
      StringBuilder signedHeaders = new StringBuilder();
      foreach (DictionaryEntry item in headers)
      {
        canonicalHeaders.Append(item.Key).Append(':').Append(((String) item.Value).Trim()).Append('\n');
        signedHeaders.Append(signedHeaders.Length > 0 ? ";" : "").Append(item.Key);
      }
      String canonicalRequest = method + "\n" + path + "\n" + query + "\n" + canonicalHeaders + "\n" + signedHeaders + "\n" + payloadHash;
      String scope = day + "/" + region + "/s3/aws4_request";
      String stringToSign = Algorithm + "\n" + amzDate + "\n" + scope + "\n" + Hex(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(canonicalRequest)));

      byte[] key = Hmac(Encoding.UTF8.GetBytes("AWS4" + secretKey), day);
      key = Hmac(Hmac(Hmac(key, region), "s3"), "aws4_request");
      headers["authorization"] = Algorithm + " Credential=" + accessKey + "/" + scope + ", SignedHeaders=" + signedHeaders + ", Signature=" + Hex(Hmac(key, stringToSign));
    }

    private static void ThrowServerError(int status, byte[] body)
    {
      String code = "", message = "";
      try {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(Encoding.UTF8.GetString(body));
        code = Text(doc.DocumentElement, "Code");
        message = Text(doc.DocumentElement, "Message");
      }
      catch (XmlException) {
      }
      throw new LibraryException(status, code.Length > 0 ? code + ": " + message : "HTTP status " + status + ".");
    }

    private static byte[] ReadAll(HttpWebResponse response)
    {
      MemoryStream buffer = new MemoryStream();
      using (Stream input = response.GetResponseStream())
        if (input != null)
          input.CopyTo(buffer);
      return buffer.ToArray();
    }

    private static byte[] Hmac(byte[] key, String text)
    {
      return new HMACSHA256(key).ComputeHash(Encoding.UTF8.GetBytes(text));
    }

    private static String Hex(byte[] data)
    {
      StringBuilder text = new StringBuilder();
      foreach (byte b in data)
        text.Append(b.ToString("x2"));
      return text.ToString();
    }

    /// <summary>S3 URI encoding: unreserved characters kept, '/' kept in object keys, every other
    /// UTF-8 byte as %XX.</summary>
    private static String UriEncode(String value, bool encodeSlash)
    {
      StringBuilder text = new StringBuilder();
      foreach (byte b in Encoding.UTF8.GetBytes(value))
      {
        char c = (char) b;
        if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~' || (c == '/' && !encodeSlash))
          text.Append(c);
        else
          text.Append('%').Append(b.ToString("X2"));
      }
      return text.ToString();
    }

    private static String SecurityElementEscape(String value)
    {
      return System.Security.SecurityElement.Escape(value);
    }

    private static XmlNode Child(XmlNode parent, String name)
    {
      if (parent != null)
        foreach (XmlNode node in parent.ChildNodes)
          if (node.LocalName == name)
            return node;
      return null;
    }

    private static ArrayList Children(XmlNode parent, String name)
    {
      ArrayList list = new ArrayList();
      if (parent != null)
        foreach (XmlNode node in parent.ChildNodes)
          if (node.LocalName == name)
            list.Add(node);
      return list;
    }

    private static String Text(XmlNode parent, String name)
    {
      XmlNode node = Child(parent, name);
      return node == null ? "" : node.InnerText;
    }
  }

  /// <summary>A bucket of a ListBuckets result (an item of the Buckets list).</summary>
  class S3BucketInfo
  {
    public String Name, CreationDate, OwnerId, OwnerName;
  }

  /// <summary>An object of a ListObjects result (an item of the Objects list).</summary>
  class S3ObjectInfo
  {
    public String ObjectName, LastModified, ETag, OwnerId, OwnerName;
    public long Size;
  }

  /// <summary>A name/value pair of the Metadata list (x-amz-meta- headers).</summary>
  class S3MetadataEntry
  {
    public String Name, Value;

    public S3MetadataEntry(String name, String value)
    {
      Name = name;
      Value = value;
    }
  }
}
