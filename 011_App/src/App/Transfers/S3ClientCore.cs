using System;
using System.Collections;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace App.Transfers
{
  /// <summary>
  /// Engine of the S3client component: buckets, objects, multipart uploads, ACLs and versions
  /// over the S3 REST protocol, each request signed with AWS Signature Version 4 (AccessKey,
  /// SecretKey, Region). The endpoint is the regional Amazon one unless the "URL" setting names
  /// another (e.g. http://127.0.0.1:9000). Uploads larger than FragmentSize go up as a multipart
  /// upload, one part per fragment. Member names are the ones the component calls.
  /// </summary>
  class S3ClientCore : TransferBase
  {
    private const string Algorithm = "AWS4-HMAC-SHA256";
    private const string UnsignedPayload = "UNSIGNED-PAYLOAD";
    private const int Get = 1, Post = 2, Head = 3, Put = 5, Delete = 6;
    private static readonly String[] CannedAcls = { "private", "public-read", "public-read-write", "authenticated-read", "bucket-owner-read", "bucket-owner-full-control" };

    private IS3ClientCore events;
    private String accessKey = "", secretKey = "", bucket = "", region = "us-east-1";
    private String contentType = "", contentDisposition = "", otherHeaders = "";
    private String objectPrefix = "", objectDelimiter = "", objectMarker = "";
    private String partMarker = "", versionMarker = "", versionId = "", url = "";
    private bool useSSL = true, virtualHosting = true, streamingBody;
    private int accessPolicy, serviceProvider;
    private ByteBuffer objectData = new ByteBuffer();
    private ArrayList buckets = new ArrayList(), objects = new ArrayList(), parts = new ArrayList();
    private ArrayList metadata = new ArrayList(), queryParams = new ArrayList();
    private String lastBody = "";
    // The multipart upload that OnChunkReady adds fragments to.
    private String chunkObject, chunkUploadId;

    public S3ClientCore(Object owner, Object syncObj) : base(owner, syncObj)
    {
      events = owner as IS3ClientCore;
    }

    public String GetAccessKey() { return accessKey; }
    public void SetAccessKey(String value) { accessKey = value ?? ""; }
    public String GetSecretKey() { return secretKey; }
    public void SetSecretKey(String value) { secretKey = value ?? ""; }
    public String GetBucket() { return bucket; }
    public void SetBucket(String value) { bucket = value ?? ""; }
    public String GetRegion() { return region; }
    public void SetRegion(String value) { region = value ?? ""; }
    public String GetContentType() { return contentType; }
    public void SetContentType(String value) { contentType = value ?? ""; }
    public String GetContentDisposition() { return contentDisposition; }
    public void SetContentDisposition(String value) { contentDisposition = value ?? ""; }
    public String GetOtherHeaders() { return otherHeaders; }
    public void SetOtherHeaders(String value) { otherHeaders = value ?? ""; }
    public String GetObjectPrefix() { return objectPrefix; }
    public void SetObjectPrefix(String value) { objectPrefix = value ?? ""; }
    public String GetObjectDelimiter() { return objectDelimiter; }
    public void SetObjectDelimiter(String value) { objectDelimiter = value ?? ""; }
    public String GetObjectMarker() { return objectMarker; }
    public void SetObjectMarker(String value) { objectMarker = value ?? ""; }
    public String GetPartMarker() { return partMarker; }
    public void SetPartMarker(String value) { partMarker = value ?? ""; }
    public String GetVersionMarker() { return versionMarker; }
    public void SetVersionMarker(String value) { versionMarker = value ?? ""; }
    public String GetVersionId() { return versionId; }
    public void SetVersionId(String value) { versionId = value ?? ""; }
    public String GetRange() { return RangeText.GetText(); }
    public void SetRange(String value) { RangeText.SetText(value ?? ""); }
    public bool GetUseSSL() { return useSSL; }
    public void SetUseSSL(bool value) { useSSL = value; }
    public bool GetUseVirtualHosting() { return virtualHosting; }
    public void SetUseVirtualHosting(bool value) { virtualHosting = value; }
    public int GetAccessPolicy() { return accessPolicy; }

    public void SetAccessPolicy(int value)
    {
      if (value < 0 || value > CannedAcls.Length)
        throw new LibraryException(202, "Invalid access policy.");
      accessPolicy = value;
    }

    public int GetServiceProvider() { return serviceProvider; }
    public void SetServiceProvider(int value) { serviceProvider = value; }
    public byte[] GetObjectData() { return objectData.q(); }
    public void SetObjectData(byte[] value) { objectData.SetData(value); }
    public IList GetBuckets() { return buckets; }
    public IList GetObjects() { return objects; }
    public IList GetParts() { return parts; }
    public IList GetMetadata() { return metadata; }
    public IList GetQueryParams() { return queryParams; }

    /// <summary>ResetHeaders: clears the headers of the last response.</summary>
    public void ResetHeaders() { GetParsedHeaders().Clear(); }

    /// <summary>AddMetadata: sent as an x-amz-meta- header with the next object upload.</summary>
    public void AddMetadata(String name, String value) { metadata.Add(new S3MetadataEntry(name, value)); }

    /// <summary>AddQueryParam: sent with every following request.</summary>
    public void AddQueryParam(String name, String value) { queryParams.Add(new QueryParamEntry(name, value)); }

    /// <summary>The "URL" setting (service endpoint); other settings go to the base classes.</summary>
    protected internal override String ApplySetting(ConfigReader setting)
    {
      if (!setting.IsNamed("URL"))
        return base.ApplySetting(setting);
      if (setting.IsQuery())
        return url;
      url = setting.GetValue();
      return "";
    }

    public override void ResetTransfer()
    {
      base.ResetTransfer();
      accessKey = secretKey = bucket = contentType = contentDisposition = otherHeaders = "";
      objectPrefix = objectDelimiter = objectMarker = partMarker = versionMarker = versionId = url = "";
      region = "us-east-1";
      useSSL = virtualHosting = true;
      accessPolicy = serviceProvider = 0;
      objectData.Clear();
      buckets.Clear();
      objects.Clear();
      parts.Clear();
      metadata.Clear();
      queryParams.Clear();
    }

    /// <summary>ListBuckets.</summary>
    public void ListBuckets()
    {
      XmlElement root = Request(Get, "", "", null, null);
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
    public void CreateBucket()
    {
      String body = "";
      if (region.Length > 0 && region != "us-east-1")
        body = "<CreateBucketConfiguration xmlns=\"http://s3.amazonaws.com/doc/2006-03-01/\"><LocationConstraint>" + Escape(region) + "</LocationConstraint></CreateBucketConfiguration>";
      AddAclHeader();
      Request(Put, bucket, "", null, body);
    }

    /// <summary>DeleteBucket.</summary>
    public void DeleteBucket()
    {
      Request(Delete, bucket, "", null, null);
    }

    /// <summary>BucketExists: a 404 means no, any other error is thrown.</summary>
    public bool BucketExists()
    {
      try {
        Request(Head, bucket, "", null, null);
        return true;
      }
      catch (LibraryException e) {
        if (e.GetCode() == 404)
          return false;
        throw;
      }
    }

    /// <summary>GetBucketLocation: empty means us-east-1.</summary>
    public String GetBucketLocation()
    {
      return Request(Get, bucket, "", Query("location", ""), null).InnerText;
    }

    /// <summary>VersioningEnabled (read): the bucket's versioning status is Enabled.</summary>
    public bool GetVersioningEnabled()
    {
      return Text(Request(Get, bucket, "", Query("versioning", ""), null), "Status") == "Enabled";
    }

    /// <summary>VersioningEnabled (write): Enabled, or Suspended.</summary>
    public void SetVersioningEnabled(bool value)
    {
      Request(Put, bucket, "", Query("versioning", ""), "<VersioningConfiguration xmlns=\"http://s3.amazonaws.com/doc/2006-03-01/\"><Status>" + (value ? "Enabled" : "Suspended") + "</Status></VersioningConfiguration>");
    }

    /// <summary>UpdateBucketACL: the canned AccessPolicy.</summary>
    public void UpdateBucketACL()
    {
      AddAclHeader();
      Request(Put, bucket, "", Query("acl", ""), null);
    }

    /// <summary>UpdateObjectACL: the canned AccessPolicy.</summary>
    public void UpdateObjectACL(String objectName)
    {
      AddAclHeader();
      Request(Put, bucket, objectName, VersionQuery(Query("acl", "")), null);
    }

    /// <summary>ListObjects: ObjectPrefix, ObjectDelimiter and ObjectMarker are sent; a
    /// truncated listing leaves the next marker in ObjectMarker.</summary>
    public void ListObjects()
    {
      SortedList query = ListQuery();
      if (objectMarker.Length > 0) query["marker"] = objectMarker;
      XmlElement root = Request(Get, bucket, "", query, null);
      objects.Clear();
      foreach (XmlNode node in Children(root, "Contents"))
        AddObject(node, "", "", false, false);
      FirePrefixes(root);
      objectMarker = Text(root, "IsTruncated") == "true" ? Text(root, "NextMarker") : "";
      if (objectMarker.Length == 0 && Text(root, "IsTruncated") == "true" && objects.Count > 0)
        objectMarker = ((S3ObjectInfo) objects[objects.Count - 1]).ObjectName;
    }

    /// <summary>ListVersions: versions and delete markers, newest first; a truncated listing leaves
    /// the next key and version in ObjectMarker and VersionMarker.</summary>
    public void ListVersions()
    {
      SortedList query = ListQuery();
      query["versions"] = "";
      if (objectMarker.Length > 0) query["key-marker"] = objectMarker;
      if (versionMarker.Length > 0) query["version-id-marker"] = versionMarker;
      XmlElement root = Request(Get, bucket, "", query, null);
      objects.Clear();
      foreach (XmlNode node in root.ChildNodes)
        if (node.LocalName == "Version" || node.LocalName == "DeleteMarker")
          AddObject(node, "", Text(node, "VersionId"), Text(node, "IsLatest") == "true", node.LocalName == "DeleteMarker");
      FirePrefixes(root);
      bool truncated = Text(root, "IsTruncated") == "true";
      objectMarker = truncated ? Text(root, "NextKeyMarker") : "";
      versionMarker = truncated ? Text(root, "NextVersionIdMarker") : "";
    }

    /// <summary>ListMultipartUploads: uploads not yet completed or aborted.</summary>
    public void ListMultipartUploads()
    {
      SortedList query = ListQuery();
      query["uploads"] = "";
      XmlElement root = Request(Get, bucket, "", query, null);
      objects.Clear();
      foreach (XmlNode node in Children(root, "Upload"))
        AddObject(node, Text(node, "UploadId"), "", false, false);
      FirePrefixes(root);
    }

    /// <summary>ListParts: the parts of a multipart upload from PartMarker on; a truncated
    /// listing leaves the next marker in PartMarker.</summary>
    public void ListParts(String objectName, String uploadId)
    {
      SortedList query = Query("uploadId", uploadId);
      if (partMarker.Length > 0) query["part-number-marker"] = partMarker;
      XmlElement root = Request(Get, bucket, objectName, query, null);
      XmlNode owner = Child(root, "Owner");
      parts.Clear();
      foreach (XmlNode node in Children(root, "Part"))
      {
        S3PartInfo info = new S3PartInfo();
        info.PartNumber = Int32.Parse(Text(node, "PartNumber"));
        info.ObjectName = objectName;
        info.LastModified = Text(node, "LastModified");
        info.Size = Number(Text(node, "Size"));
        info.ETag = Text(node, "ETag");
        info.OwnerId = Text(owner, "ID");
        info.OwnerName = Text(owner, "DisplayName");
        parts.Add(info);
        if (events != null)
          events.FirePartList(info.PartNumber, info.ObjectName, info.LastModified, info.Size, info.ETag, info.OwnerId, info.OwnerName);
      }
      partMarker = Text(root, "IsTruncated") == "true" ? Text(root, "NextPartNumberMarker") : "";
    }

    /// <summary>StartMultipartUpload: returns the upload id; the object headers (ContentType,
    /// metadata, AccessPolicy) go with it.</summary>
    public String StartMultipartUpload(String objectName)
    {
      AddObjectHeaders();
      return Text(Request(Post, bucket, objectName, Query("uploads", ""), null), "UploadId");
    }

    /// <summary>UploadPart: ObjectData, LocalFile or the upload stream as part partNumber.</summary>
    public void UploadPart(String objectName, int partNumber, String uploadId)
    {
      long total = GetUploadLength(objectData);
      CheckFileReadable();
      BeginProgressScope(total);
      try {
        PutBody(bucket, objectName, PartQuery(partNumber, uploadId), null);
      }
      finally {
        EndProgress();
      }
    }

    /// <summary>CopyPart: an existing object (Bucket/srcObjectName) as a part of an upload.</summary>
    public void CopyPart(String srcObjectName, String destBucket, String destObjectName, int destPartNumber, String destUploadId)
    {
      AddCustomHeader("x-amz-copy-source", CopySource(srcObjectName));
      if (RangeText.GetLength() > 0)
        AddCustomHeader("x-amz-copy-source-range", "bytes=" + RangeText.GetText());
      Request(Put, destBucket, destObjectName, PartQuery(destPartNumber, destUploadId), null);
    }

    /// <summary>CompleteMultipartUpload: joins all parts the service holds for the upload.</summary>
    public void CompleteMultipartUpload(String objectName, String uploadId)
    {
      StringBuilder body = new StringBuilder("<CompleteMultipartUpload xmlns=\"http://s3.amazonaws.com/doc/2006-03-01/\">");
      partMarker = "";
      do {
        ListParts(objectName, uploadId);
        foreach (S3PartInfo part in parts)
          body.Append("<Part><PartNumber>").Append(part.PartNumber).Append("</PartNumber><ETag>").Append(Escape(part.ETag)).Append("</ETag></Part>");
      } while (partMarker.Length > 0);
      Request(Post, bucket, objectName, Query("uploadId", uploadId), body.Append("</CompleteMultipartUpload>").ToString());
    }

    /// <summary>AbortMultipartUpload.</summary>
    public void AbortMultipartUpload(String objectName, String uploadId)
    {
      Request(Delete, bucket, objectName, Query("uploadId", uploadId), null);
    }

    /// <summary>
    /// CreateObject: uploads ObjectData, LocalFile or the upload stream with ContentType,
    /// ContentDisposition, AccessPolicy and the added metadata; encrypted first when an encryption
    /// password or key is set. More than FragmentSize bytes go up as a multipart upload.
    /// </summary>
    public void CreateObject(String objectName)
    {
      TextBuffer encrypted = new TextBuffer();
      try {
        if (IsEncryptionEnabled())
        {
          ReadTempFile(encrypted);
          ProcessCrypto(encrypted.GetText(), true, objectData, UploadStream);
        }
        long total = encrypted.GetLength() > 0 ? GetFileSize(encrypted.GetText()) : GetUploadLength(objectData);
        CheckFileReadable();
        if (total > FragmentSize)
          UploadInParts(objectName, total, encrypted.GetText());
        else
        {
          BeginProgressScope(total);
          try {
            AddObjectHeaders();
            PutBody(bucket, objectName, null, encrypted.GetText());
          }
          finally {
            EndProgress();
          }
        }
      }
      finally {
        DeleteFileIfExists(encrypted.GetText());
      }
    }

    /// <summary>
    /// A multipart upload over TransferLoop: each fragment becomes a part (OnChunkReady) and
    /// FragmentComplete fires after it (CheckAbort). A failure aborts the upload.
    /// </summary>
    private void UploadInParts(String objectName, long total, String path)
    {
      String uploadId = StartMultipartUpload(objectName);
      chunkObject = objectName;
      chunkUploadId = uploadId;
      try {
        TransferLoop(total, objectData, path);
        CompleteMultipartUpload(objectName, uploadId);
      }
      catch (LibraryException) {
        try {
          AbortMultipartUpload(objectName, uploadId);
        }
        catch (LibraryException) {
        }
        StartByte = 0;
        throw;
      }
      finally {
        chunkObject = chunkUploadId = null;
      }
    }

    protected internal override void OnChunkReady(ByteBuffer fragment, long total)
    {
      int partNumber = (int) (StartByte / FragmentSize) + 1;
      SendPart(bucket, chunkObject, PartQuery(partNumber, chunkUploadId), fragment.q());
      StartByte += fragment.GetLength();
    }

    public override void CheckAbort(int fragment, int fragmentCount, bool[] abort)
    {
      if (events != null)
        events.FireFragmentComplete(fragment, fragmentCount, abort);
    }

    /// <summary>GetObject: the data lands in LocalFile, the download stream or ObjectData
    /// (decrypted when encryption is set); x-amz-meta- headers in Metadata. Range and StartByte
    /// ask for part of the object.</summary>
    public void GetObject(String objectName)
    {
      CheckResumeState(true);
      TextBuffer range = new TextBuffer();
      BuildRangeHeader(range);
      if (range.GetLength() > 0)
        AddCustomHeader("Range", range.GetText());
      StartDownload(true);
      try {
        SendData(BuildUrl(bucket, objectName, VersionQuery(null)), Get, null, 0, false);
        ReadMetadata();
        FinalizeDownload(objectData, true);
      }
      finally {
        Restart();
      }
    }

    /// <summary>GetObjectInfo: a HEAD request filling Metadata, ContentType and ContentDisposition.</summary>
    public void GetObjectInfo(String objectName)
    {
      try {
        SendData(BuildUrl(bucket, objectName, VersionQuery(null)), Head, null, 0, false);
        ReadMetadata();
      }
      finally {
        CompleteRequest();
      }
    }

    /// <summary>DeleteObject (the VersionId version when set).</summary>
    public void DeleteObject(String objectName)
    {
      Request(Delete, bucket, objectName, VersionQuery(null), null);
    }

    /// <summary>CopyObject: server-side copy from Bucket/srcObjectName; with metadata added, it
    /// replaces the source's metadata.</summary>
    public void CopyObject(String srcObjectName, String destBucket, String destObjectName)
    {
      AddObjectHeaders();
      AddCustomHeader("x-amz-copy-source", CopySource(srcObjectName));
      AddHeaderIf(metadata.Count > 0, "x-amz-metadata-directive", "REPLACE");
      Request(Put, destBucket, destObjectName, null, null);
    }

    /// <summary>SendCustomRequest: any method on the bucket or an object; the response body
    /// goes to ObjectData.</summary>
    public void SendCustomRequest(String httpMethod, String objectName, String requestBody)
    {
      int action = ResolveHttpMethod(httpMethod, Get);
      try {
        SendRequest(BuildUrl(bucket, objectName, VersionQuery(null)), action, requestBody ?? "");
        WriteResponseBytes(objectData);
      }
      finally {
        CompleteRequest();
      }
    }

    /// <summary>GetLink: a presigned GET URL (query-string Signature V4) valid for expires seconds.</summary>
    public String GetLink(String objectName, int expires)
    {
      DateTime now = DateTime.UtcNow;
      String amzDate = now.ToString("yyyyMMdd'T'HHmmss'Z'", System.Globalization.CultureInfo.InvariantCulture);
      SortedList query = VersionQuery(null);
      query["X-Amz-Algorithm"] = Algorithm;
      query["X-Amz-Credential"] = accessKey + "/" + Scope(amzDate);
      query["X-Amz-Date"] = amzDate;
      query["X-Amz-Expires"] = expires.ToString();
      query["X-Amz-SignedHeaders"] = "host";
      String link = BuildUrl(bucket, objectName, query);
      SortedList headers = new SortedList(StringComparer.Ordinal);
      headers["host"] = new Uri(link).Authority;
      return link + "&X-Amz-Signature=" + Signature("GET", link, headers, UnsignedPayload, amzDate);
    }

    /// <summary>
    /// Sends one request: the request and custom headers plus OtherHeaders, signed; the body is
    /// data (length bytes, all when negative) or the attached file or stream.
    /// </summary>
    protected internal override void SendData(String requestUrl, int action, byte[] data, int length, bool readResponse)
    {
      if (data != null && length >= 0 && length < data.Length)
      {
        byte[] part = new byte[length];
        Array.Copy(data, part, length);
        data = part;
      }
      RequestUrl = requestUrl;
      RequestBody = data;
      OutgoingHeaders.Clear();
      OutgoingHeaders.AddRange(RequestHeaders);
      OutgoingHeaders.AddRange(CustomHeaders);
      LineList lines = new LineList();
      ReadHeaderLines(otherHeaders, "\r\n", lines);
      foreach (String line in lines)
        if (line.IndexOf(':') > 0)
          AddHeaderEntry(OutgoingHeaders, line.Substring(0, line.IndexOf(':')).Trim(), line.Substring(line.IndexOf(':') + 1).Trim(), true);
      if (accessKey.Length > 0)
        Sign(action, data, streamingBody && data == null);
      ClearLogs();
      ExecuteRequest(action, readResponse);
      LogTransferDetails();
    }

    /// <summary>An error response: the S3 Code and Message of its body, with the HTTP status.</summary>
    protected internal override void HandleErrorBody(TextBuffer body)
    {
      if (EventError != null)
        throw EventError;
      ThrowServerError(ResponseStatus, body.GetText());
    }

    /// <summary>A success body is kept for the operation; S3 can still report an Error in it.</summary>
    protected internal override void HandleSuccessBody(TextBuffer body)
    {
      lastBody = body.GetText();
      if (lastBody.IndexOf("<Error>", StringComparison.Ordinal) >= 0 && Parse(lastBody).LocalName == "Error")
        ThrowServerError(ResponseStatus, lastBody);
    }

    private void Sign(int action, byte[] data, bool streamed)
    {
      TextBuffer method = new TextBuffer();
      SetHttpMethodText(action, method);
      String amzDate = DateTime.UtcNow.ToString("yyyyMMdd'T'HHmmss'Z'", System.Globalization.CultureInfo.InvariantCulture);
      String payloadHash = streamed ? UnsignedPayload : Hex(SHA256.Create().ComputeHash(data ?? new byte[0]));
      AddHeaderEntry(OutgoingHeaders, "x-amz-date", amzDate, false);
      AddHeaderEntry(OutgoingHeaders, "x-amz-content-sha256", payloadHash, false);
      SortedList signed = new SortedList(StringComparer.Ordinal);
      foreach (HeaderEntry header in OutgoingHeaders)
        if (!header.GetName().Equals("Range", StringComparison.OrdinalIgnoreCase))
          signed[header.GetName().ToLowerInvariant()] = header.GetValue();
      signed["host"] = new Uri(RequestUrl).Authority;
      String signature = Signature(method.GetText(), RequestUrl, signed, payloadHash, amzDate);
      AddHeaderEntry(OutgoingHeaders, "Authorization", Algorithm + " Credential=" + accessKey + "/" + Scope(amzDate) + ", SignedHeaders=" + String.Join(";", (String[]) new ArrayList(signed.Keys).ToArray(typeof(String))) + ", Signature=" + signature, false);
    }

    /// <summary>
    /// Signature Version 4: canonical request, string to sign over the date/region/s3 scope, and
    /// the signing key derived from the secret key through that scope.
    /// </summary>
    private String Signature(String method, String requestUrl, SortedList headers, String payloadHash, String amzDate)
    {
      int queryStart = requestUrl.IndexOf('?');
      String withoutQuery = queryStart < 0 ? requestUrl : requestUrl.Substring(0, queryStart);
      int pathStart = withoutQuery.IndexOf('/', withoutQuery.IndexOf("//") + 2);
      String path = pathStart < 0 ? "/" : withoutQuery.Substring(pathStart);
      String query = queryStart < 0 ? "" : requestUrl.Substring(queryStart + 1);
      StringBuilder canonicalHeaders = new StringBuilder();
      foreach (DictionaryEntry item in headers)
        canonicalHeaders.Append(item.Key).Append(':').Append(((String) item.Value).Trim()).Append('\n');
      String canonicalRequest = method + "\n" + path + "\n" + query + "\n" + canonicalHeaders + "\n" + String.Join(";", (String[]) new ArrayList(headers.Keys).ToArray(typeof(String))) + "\n" + payloadHash;
      String stringToSign = Algorithm + "\n" + amzDate + "\n" + Scope(amzDate) + "\n" + Hex(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(canonicalRequest)));
      byte[] key = Hmac(Encoding.UTF8.GetBytes("AWS4" + secretKey), amzDate.Substring(0, 8));
      key = Hmac(Hmac(Hmac(key, region), "s3"), "aws4_request");
      return Hex(Hmac(key, stringToSign));
    }

    private String Scope(String amzDate)
    {
      return amzDate.Substring(0, 8) + "/" + region + "/s3/aws4_request";
    }

    /// <summary>
    /// The request URL: the endpoint, then the bucket in the path (or in the host name with
    /// virtual hosting), the object key, and the sorted query with QueryParams.
    /// </summary>
    private String BuildUrl(String bucketName, String objectName, SortedList query)
    {
      if (LengthOf(objectName) > 0 && bucketName.Length == 0)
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
      if (LengthOf(objectName) > 0)
        path += "/" + UriEncode(objectName, false);
      if (path.Length == 0)
        path = "/";
      if (!endpoint.IsDefaultPort)
        host += ":" + endpoint.Port;
      SortedList all = new SortedList(StringComparer.Ordinal);
      if (query != null)
        foreach (DictionaryEntry item in query)
          all[UriEncode((String) item.Key, true)] = UriEncode((String) item.Value, true);
      foreach (QueryParamEntry param in queryParams)
        all[UriEncode(param.Name, true)] = UriEncode(param.Value, true);
      StringBuilder text = new StringBuilder();
      foreach (DictionaryEntry item in all)
        text.Append(text.Length > 0 ? "&" : "").Append(item.Key).Append('=').Append(item.Value);
      return endpoint.Scheme + "://" + host + path + (text.Length > 0 ? "?" + text : "");
    }

    /// <summary>A request whose XML answer is returned (null when the body is empty).</summary>
    private XmlElement Request(int action, String bucketName, String objectName, SortedList query, String body)
    {
      lastBody = "";
      try {
        SendRequest(BuildUrl(bucketName, objectName, query), action, body ?? "");
      }
      finally {
        CompleteRequest();
      }
      return lastBody.Trim().Length == 0 ? null : Parse(lastBody);
    }

    /// <summary>PUT of the upload source: bytes of ObjectData, or the file (path, else LocalFile)
    /// or upload stream, sent as it is read.</summary>
    private void PutBody(String bucketName, String objectName, SortedList query, String path)
    {
      try {
        streamingBody = !ProcessRequest(path);
        SendData(BuildUrl(bucketName, objectName, query), Put, streamingBody ? null : objectData.q(), -1, true);
      }
      finally {
        streamingBody = false;
        CompleteRequest();
      }
    }

    private void SendPart(String bucketName, String objectName, SortedList query, byte[] data)
    {
      try {
        SendData(BuildUrl(bucketName, objectName, query), Put, data, -1, true);
      }
      finally {
        CompleteRequest();
      }
    }

    private void AddObjectHeaders()
    {
      AddHeaderIfValid("Content-Type", contentType);
      AddHeaderIfValid("Content-Disposition", contentDisposition);
      AddAclHeader();
      foreach (S3MetadataEntry entry in metadata)
        AddRequestHeader("x-amz-meta-" + entry.Name.ToLowerInvariant(), entry.Value);
    }

    private void AddAclHeader()
    {
      AddHeaderIf(accessPolicy < CannedAcls.Length, "x-amz-acl", accessPolicy < CannedAcls.Length ? CannedAcls[accessPolicy] : "");
    }

    private void ReadMetadata()
    {
      metadata.Clear();
      foreach (CookieEntry header in GetParsedHeaders())
      {
        if (header.Name().StartsWith("x-amz-meta-", StringComparison.OrdinalIgnoreCase))
        {
          S3MetadataEntry entry = new S3MetadataEntry(header.Name().Substring(11), header.GetValue());
          metadata.Add(entry);
          if (events != null)
            events.FireMetadataList(entry.Name, entry.Value);
        }
      }
      contentType = FindHeaderValue("Content-Type");
      contentDisposition = FindHeaderValue("Content-Disposition");
    }

    private void AddObject(XmlNode node, String uploadId, String version, bool latest, bool deleted)
    {
      XmlNode owner = Child(node, "Owner");
      S3ObjectInfo info = new S3ObjectInfo();
      info.ObjectName = Text(node, "Key");
      info.LastModified = Text(node, uploadId.Length > 0 ? "Initiated" : "LastModified");
      info.Size = Number(Text(node, "Size"));
      info.ETag = Text(node, "ETag");
      info.OwnerId = Text(owner, "ID");
      info.OwnerName = Text(owner, "DisplayName");
      info.UploadId = uploadId;
      info.VersionId = version;
      info.LatestVersion = latest;
      info.Deleted = deleted;
      objects.Add(info);
      if (events != null)
        events.FireObjectList(bucket, info.ObjectName, info.LastModified, info.Size, info.ETag, info.OwnerId, info.OwnerName, uploadId, version, latest, deleted);
    }

    private void FirePrefixes(XmlElement root)
    {
      foreach (XmlNode node in Children(root, "CommonPrefixes"))
        if (events != null)
          events.FirePrefixList(bucket, Text(node, "Prefix"));
    }

    private SortedList ListQuery()
    {
      SortedList query = new SortedList(StringComparer.Ordinal);
      if (objectPrefix.Length > 0) query["prefix"] = objectPrefix;
      if (objectDelimiter.Length > 0) query["delimiter"] = objectDelimiter;
      return query;
    }

    private SortedList VersionQuery(SortedList query)
    {
      query = query ?? new SortedList(StringComparer.Ordinal);
      if (versionId.Length > 0)
        query["versionId"] = versionId;
      return query;
    }

    private static SortedList Query(String name, String value)
    {
      SortedList query = new SortedList(StringComparer.Ordinal);
      query[name] = value;
      return query;
    }

    private static SortedList PartQuery(int partNumber, String uploadId)
    {
      SortedList query = Query("uploadId", uploadId);
      query["partNumber"] = partNumber.ToString();
      return query;
    }

    private String CopySource(String srcObjectName)
    {
      return "/" + UriEncode(bucket, true) + "/" + UriEncode(srcObjectName, false) + (versionId.Length > 0 ? "?versionId=" + UriEncode(versionId, true) : "");
    }

    private static void ThrowServerError(int status, String body)
    {
      String code = "", message = "";
      try {
        XmlElement root = Parse(body);
        code = Text(root, "Code");
        message = Text(root, "Message");
      }
      catch (LibraryException) {
      }
      throw new LibraryException(status, code.Length > 0 ? code + ": " + message : "HTTP status " + status + ".");
    }

    private static XmlElement Parse(String text)
    {
      XmlDocument doc = new XmlDocument();
      try {
        doc.LoadXml(text);
      }
      catch (XmlException e) {
        throw new LibraryException(800, "Invalid XML response: " + e.Message);
      }
      return doc.DocumentElement;
    }

    private static long Number(String text)
    {
      return text.Length > 0 ? Int64.Parse(text) : 0;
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

    private static String Escape(String value)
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

    /// <summary>The OtherHeaders lines.</summary>
    private class LineList : ArrayList, IResultSink
    {
      public void n() { Clear(); }
      public int O(String line) { return IndexOf(line); }
      public void J(String line) { Add(line); }
    }
  }

  /// <summary>A bucket of a ListBuckets result (an item of the Buckets list).</summary>
  class S3BucketInfo
  {
    public String Name, CreationDate, OwnerId, OwnerName;
  }

  /// <summary>An object, version or multipart upload of a listing (an item of the Objects list).</summary>
  class S3ObjectInfo
  {
    public String ObjectName, LastModified, ETag, OwnerId, OwnerName, UploadId = "", VersionId = "";
    public long Size;
    public bool LatestVersion, Deleted;
  }

  /// <summary>A part of a multipart upload (an item of the Parts list).</summary>
  class S3PartInfo
  {
    public int PartNumber;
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

  /// <summary>A name/value pair of the QueryParams list.</summary>
  class QueryParamEntry
  {
    public String Name, Value;

    public QueryParamEntry(String name, String value)
    {
      Name = name;
      Value = value;
    }
  }
}
