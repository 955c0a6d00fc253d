using System;
using System.Collections;
using System.Collections.Generic;
using App.Transfers;

namespace nsoftware.IPWorksS3
{
  /// <summary>
  /// Typed view over an engine list: each read wraps the stored item, each write stores the
  /// unwrapped item. The list is used as given, so the view and the engine see the same items.
  /// </summary>
  public abstract class S3ItemList<T> : IList<T>, IList where T : class
  {
    private IList list;
    private bool readOnly;

    internal S3ItemList(IList list, bool readOnly)
    {
      this.list = list;
      this.readOnly = readOnly;
    }

    internal abstract T Wrap(object item);
    internal abstract object Unwrap(T item);

    private void CheckWritable()
    {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
    }

    public T this[int index]
    {
      get { return Wrap(list[index]); }
      set { CheckWritable(); list[index] = Unwrap(value); }
    }

    object IList.this[int index] { get { return this[index]; } set { this[index] = (T) value; } }
    public int Count { get { return list.Count; } }
    public bool IsReadOnly { get { return readOnly; } }
    public bool IsFixedSize { get { return readOnly; } }
    public bool IsSynchronized { get { return false; } }
    public object SyncRoot { get { return list.SyncRoot; } }
    public void Add(T item) { CheckWritable(); list.Add(Unwrap(item)); }
    int IList.Add(object value) { Add((T) value); return list.Count - 1; }
    public void Clear() { CheckWritable(); list.Clear(); }
    public bool Contains(T item) { return list.Contains(Unwrap(item)); }
    bool IList.Contains(object value) { return value is T && Contains((T) value); }
    public int IndexOf(T item) { return list.IndexOf(Unwrap(item)); }
    int IList.IndexOf(object value) { return value is T ? IndexOf((T) value) : -1; }
    public void Insert(int index, T item) { CheckWritable(); list.Insert(index, Unwrap(item)); }
    void IList.Insert(int index, object value) { Insert(index, (T) value); }
    public void RemoveAt(int index) { CheckWritable(); list.RemoveAt(index); }
    void IList.Remove(object value) { if (value is T) Remove((T) value); }

    public bool Remove(T item)
    {
      CheckWritable();
      int index = IndexOf(item);
      if (index >= 0)
        list.RemoveAt(index);
      return index >= 0;
    }

    public void CopyTo(T[] array, int index)
    {
      for (int i = 0; i < list.Count && index < array.Length; i++)
        array[index++] = this[i];
    }

    void ICollection.CopyTo(Array array, int index)
    {
      for (int i = 0; i < list.Count && index < array.Length; i++)
        array.SetValue(this[i], index++);
    }

    public IEnumerator<T> GetEnumerator()
    {
      for (int i = 0; i < list.Count; i++)
        yield return this[i];
    }

    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
  }

  public sealed class S3BucketList : S3ItemList<S3Bucket>
  {
    internal S3BucketList(IList list, bool readOnly) : base(list, readOnly) { }
    internal override S3Bucket Wrap(object item) { return new S3Bucket((S3BucketInfo) item); }
    internal override object Unwrap(S3Bucket item) { return item.info; }
  }

  public sealed class S3ObjectList : S3ItemList<S3Object>
  {
    internal S3ObjectList(IList list, bool readOnly) : base(list, readOnly) { }
    internal override S3Object Wrap(object item) { return new S3Object((S3ObjectInfo) item); }
    internal override object Unwrap(S3Object item) { return item.info; }
  }

  public sealed class S3PartList : S3ItemList<S3Part>
  {
    internal S3PartList(IList list, bool readOnly) : base(list, readOnly) { }
    internal override S3Part Wrap(object item) { return new S3Part((S3PartInfo) item); }
    internal override object Unwrap(S3Part item) { return item.info; }
  }

  public sealed class S3MetadataList : S3ItemList<S3Metadata>
  {
    internal S3MetadataList(IList list, bool readOnly) : base(list, readOnly) { }
    internal override S3Metadata Wrap(object item) { return new S3Metadata((S3MetadataEntry) item); }
    internal override object Unwrap(S3Metadata item) { return item.entry; }
  }

  public sealed class QueryParamList : S3ItemList<QueryParam>
  {
    internal QueryParamList(IList list, bool readOnly) : base(list, readOnly) { }
    internal override QueryParam Wrap(object item) { return new QueryParam((QueryParamEntry) item); }
    internal override object Unwrap(QueryParam item) { return item.entry; }
  }

  public sealed class HeaderList : S3ItemList<Header>
  {
    internal HeaderList(IList list, bool readOnly) : base(list, readOnly) { }
    internal override Header Wrap(object item) { return new Header((CookieEntry) item); }
    internal override object Unwrap(Header item) { return item.entry; }
  }

  /// <summary>A bucket of ListBuckets.</summary>
  public class S3Bucket
  {
    internal S3BucketInfo info;
    internal S3Bucket(S3BucketInfo info) { this.info = info; }
    public string Name { get { return info.Name; } }
    public string CreationDate { get { return info.CreationDate; } }
    public string OwnerId { get { return info.OwnerId; } }
    public string OwnerDisplayName { get { return info.OwnerName; } }
  }

  /// <summary>An object, object version or multipart upload of a listing.</summary>
  public class S3Object
  {
    internal S3ObjectInfo info;
    internal S3Object(S3ObjectInfo info) { this.info = info; }
    public string Name { get { return info.ObjectName; } }
    public string LastModified { get { return info.LastModified; } }
    public long Size { get { return info.Size; } }
    public string ETag { get { return info.ETag; } }
    public string OwnerId { get { return info.OwnerId; } }
    public string OwnerDisplayName { get { return info.OwnerName; } }
    public string UploadId { get { return info.UploadId; } }
    public string VersionId { get { return info.VersionId; } }
    public bool LatestVersion { get { return info.LatestVersion; } }
    public bool Deleted { get { return info.Deleted; } }
  }

  /// <summary>A part of a multipart upload.</summary>
  public class S3Part
  {
    internal S3PartInfo info;
    internal S3Part(S3PartInfo info) { this.info = info; }
    public int PartNumber { get { return info.PartNumber; } }
    public string ObjectName { get { return info.ObjectName; } }
    public string LastModified { get { return info.LastModified; } }
    public long Size { get { return info.Size; } }
    public string ETag { get { return info.ETag; } }
    public string OwnerId { get { return info.OwnerId; } }
    public string OwnerDisplayName { get { return info.OwnerName; } }
  }

  /// <summary>A metadata item (an x-amz-meta- header).</summary>
  public class S3Metadata
  {
    internal S3MetadataEntry entry;
    internal S3Metadata(S3MetadataEntry entry) { this.entry = entry; }
    public S3Metadata(string name, string value) { entry = new S3MetadataEntry(name, value); }
    public string Name { get { return entry.Name; } set { entry.Name = value; } }
    public string Value { get { return entry.Value; } set { entry.Value = value; } }
  }

  /// <summary>A query parameter sent with every request.</summary>
  public class QueryParam
  {
    internal QueryParamEntry entry;
    internal QueryParam(QueryParamEntry entry) { this.entry = entry; }
    public QueryParam(string name, string value) { entry = new QueryParamEntry(name, value); }
    public string Name { get { return entry.Name; } set { entry.Name = value; } }
    public string Value { get { return entry.Value; } set { entry.Value = value; } }
  }

  /// <summary>A header of the last response.</summary>
  public class Header
  {
    internal CookieEntry entry;
    internal Header(CookieEntry entry) { this.entry = entry; }
    public string Field { get { return entry.Name(); } }
    public string Value { get { return entry.GetValue(); } }
  }

  /// <summary>Firewall (HTTP tunnel) settings.</summary>
  public class Firewall
  {
    private FirewallSettings settings;
    public Firewall() : this(new FirewallSettings()) { }
    internal Firewall(FirewallSettings settings) { this.settings = settings; }
    internal FirewallSettings Unwrap() { return settings; }
    public string Host { get { return settings.Host; } set { settings.Host = value ?? ""; } }
    public int Port { get { return settings.Port; } set { settings.Port = value; } }
    public string User { get { return settings.User; } set { settings.User = value ?? ""; } }
    public string Password { get { return settings.Password; } set { settings.Password = value ?? ""; } }
  }

  /// <summary>HTTP proxy settings.</summary>
  public class Proxy
  {
    private ProxySettings settings;
    public Proxy() : this(new ProxySettings()) { }
    internal Proxy(ProxySettings settings) { this.settings = settings; }
    internal ProxySettings Unwrap() { return settings; }
    public bool AutoDetect { get { return settings.AutoDetect; } set { settings.AutoDetect = value; } }
    public string Server { get { return settings.Server; } set { settings.Server = value ?? ""; } }
    public int Port { get { return settings.Port; } set { settings.Port = value; } }
    public string User { get { return settings.User; } set { settings.User = value ?? ""; } }
    public string Password { get { return settings.Password; } set { settings.Password = value ?? ""; } }
  }

  /// <summary>A certificate (SSLAcceptServerCert, SSLCert, SSLServerCert).</summary>
  public class Certificate
  {
    private CertificateEntry entry;
    public Certificate(byte[] encoded) : this(new CertificateEntry(encoded)) { }
    internal Certificate(CertificateEntry entry) { this.entry = entry; }
    internal CertificateEntry Unwrap() { return entry; }
    public byte[] EncodedB { get { return entry.X509() != null ? entry.X509().RawData : entry.GetEncoded(); } }
    public string Subject { get { return entry.GetSubject(); } }
    public string Issuer { get { return entry.GetIssuer(); } }
    public string Thumbprint { get { return entry.GetThumbprint(); } }
    public string ExpirationDate { get { return entry.GetExpirationDate(); } }
  }

  /// <summary>Error of the S3client component: the engine's code and message.</summary>
  public class IPWorksS3S3clientException : Exception
  {
    private int code;

    internal IPWorksS3S3clientException(LibraryException e) : base(e.GetMessage(), e)
    {
      code = e.GetCode();
    }

    public int Code { get { return code; } }
  }
}
