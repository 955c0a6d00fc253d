using System.ComponentModel;
using System.Security.Permissions;
using System;
using System.Threading;
using TlsHandshake;
using System.Text;

namespace nsoftware.@async.IPWorks {
  // The async S3 client's (SmppComponent's) event args, moved from RSSExtraValues.cs, whose licence provider waits for the async RSS.
  public class S3BucketListEventArgs : AsyncEventArgs {
    /// <summary>
    /// Charset is the encoding that the decoding getters in these classes use. Classes without
    /// byte-array fields still carry it.
    /// </summary>
    internal string Charset;
    /// <summary>
    /// The token is passed to the base event class. Fields are filled through the internal members,
    /// so handlers see read-only values.
    /// </summary>
    public S3BucketListEventArgs(CancellationToken cancellationToken): base(cancellationToken) { }
    internal string _BucketName;
    public string BucketName {
      get { return _BucketName; }
    }
    internal string _CreationDate;
    public string CreationDate {
      get { return _CreationDate; }
    }
    internal string _OwnerId;
    public string OwnerId {
      get { return _OwnerId; }
    }
    internal string _OwnerName;
    public string OwnerName {
      get { return _OwnerName; }
    }
  }

  public class S3EndTransferEventArgs : AsyncEventArgs {
    internal string Charset;
    public S3EndTransferEventArgs(CancellationToken cancellationToken): base(cancellationToken) { }
    internal int _Direction;
    public int Direction {
      get { return _Direction; }
    }
  }

  public class S3ErrorEventArgs : AsyncEventArgs {
    internal string Charset;
    public S3ErrorEventArgs(CancellationToken cancellationToken): base(cancellationToken) { }
    internal int _ErrorCode;
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    internal string _Description;
    public string Description {
      get { return _Description; }
    }
  }

  public class S3FragmentCompleteEventArgs : AsyncEventArgs {
    internal string Charset;
    public S3FragmentCompleteEventArgs(CancellationToken cancellationToken): base(cancellationToken) { }
    internal int _FragmentNumber;
    public int FragmentNumber {
      get { return _FragmentNumber; }
    }
    internal int _FragmentCount;
    public int FragmentCount {
      get { return _FragmentCount; }
    }
    /// <summary>
    /// This is the only settable member here, so it is the one value a handler can write back into
    /// the event.
    /// </summary>
    internal bool _Interrupt;
    public bool Interrupt {
      get { return _Interrupt; }
      set { _Interrupt = value; }
    }
  }

  public class S3HeaderEventArgs : AsyncEventArgs {
    internal string Charset;
    public S3HeaderEventArgs(CancellationToken cancellationToken): base(cancellationToken) { }
    internal string _Field;
    public string Field {
      get { return _Field; }
    }
    internal string _Value;
    public string Value {
      get { return _Value; }
    }
  }

  public class S3LogEventArgs : AsyncEventArgs {
    internal string Charset;
    public S3LogEventArgs(CancellationToken cancellationToken): base(cancellationToken) { }
    internal int _LogLevel;
    public int LogLevel {
      get { return _LogLevel; }
    }
    internal string _Message;
    public string Message {
      get { return _Message; }
    }
    internal string _LogType;
    public string LogType {
      get { return _LogType; }
    }
  }

  public class S3MetadataListEventArgs : AsyncEventArgs {
    internal string Charset;
    public S3MetadataListEventArgs(CancellationToken cancellationToken): base(cancellationToken) { }
    internal string _Name;
    public string Name {
      get { return _Name; }
    }
    internal string _Value;
    public string Value {
      get { return _Value; }
    }
  }

  public class S3ObjectListEventArgs : AsyncEventArgs {
    internal string Charset;
    public S3ObjectListEventArgs(CancellationToken cancellationToken): base(cancellationToken) { }
    internal string _BucketName;
    public string BucketName {
      get { return _BucketName; }
    }
    internal string _ObjectName;
    public string ObjectName {
      get { return _ObjectName; }
    }
    internal string _LastModified;
    public string LastModified {
      get { return _LastModified; }
    }
    /// <summary>
    /// The size is a long, so objects larger than int.MaxValue bytes fit.
    /// </summary>
    internal long _Size;
    public long Size {
      get { return _Size; }
    }
    internal string _ETag;
    public string ETag {
      get { return _ETag; }
    }
    internal string _OwnerId;
    public string OwnerId {
      get { return _OwnerId; }
    }
    internal string _OwnerName;
    public string OwnerName {
      get { return _OwnerName; }
    }
    internal string _UploadId;
    public string UploadId {
      get { return _UploadId; }
    }
    internal string _VersionId;
    public string VersionId {
      get { return _VersionId; }
    }
    internal bool _LatestVersion;
    public bool LatestVersion {
      get { return _LatestVersion; }
    }
    internal bool _Deleted;
    public bool Deleted {
      get { return _Deleted; }
    }
  }

  public class S3PartListEventArgs : AsyncEventArgs {
    internal string Charset;
    public S3PartListEventArgs(CancellationToken cancellationToken): base(cancellationToken) { }
    internal int _PartNumber;
    public int PartNumber {
      get { return _PartNumber; }
    }
    internal string _ObjectName;
    public string ObjectName {
      get { return _ObjectName; }
    }
    internal string _LastModified;
    public string LastModified {
      get { return _LastModified; }
    }
    internal long _Size;
    public long Size {
      get { return _Size; }
    }
    internal string _ETag;
    public string ETag {
      get { return _ETag; }
    }
    internal string _OwnerId;
    public string OwnerId {
      get { return _OwnerId; }
    }
    internal string _OwnerName;
    public string OwnerName {
      get { return _OwnerName; }
    }
  }

  public class S3PrefixListEventArgs : AsyncEventArgs {
    internal string Charset;
    public S3PrefixListEventArgs(CancellationToken cancellationToken): base(cancellationToken) { }
    internal string _BucketName;
    public string BucketName {
      get { return _BucketName; }
    }
    internal string _Prefix;
    public string Prefix {
      get { return _Prefix; }
    }
  }

  public class S3ProgressEventArgs : AsyncEventArgs {
    internal string Charset;
    public S3ProgressEventArgs(CancellationToken cancellationToken): base(cancellationToken) { }
    internal int _Direction;
    public int Direction {
      get { return _Direction; }
    }
    internal long _BytesTransferred;
    public long BytesTransferred {
      get { return _BytesTransferred; }
    }
    internal long _TotalBytes;
    public long TotalBytes {
      get { return _TotalBytes; }
    }
    /// <summary>
    /// PercentDone is an int, separate from the long byte counts. Compute your own ratio if you
    /// need more precision.
    /// </summary>
    internal int _PercentDone;
    public int PercentDone {
      get { return _PercentDone; }
    }
  }

  public class S3SSLServerAuthenticationEventArgs : AsyncEventArgs {
    internal string Charset;
    public S3SSLServerAuthenticationEventArgs(CancellationToken cancellationToken): base(cancellationToken) { }
    internal byte[] _CertEncodedB;
    public byte[] CertEncodedB {
      get { return _CertEncodedB; }
    }
    /// <summary>
    /// This decodes CertEncodedB again on every read, using Charset. Cache the result if it is read
    /// often.
    /// </summary>
    public string CertEncoded {
      get {
       string value = Common.TextCodec.DecodeText(CertEncodedB, Charset);
       return value;
      }
    }
    internal string _CertSubject;
    public string CertSubject {
      get { return _CertSubject; }
    }
    internal string _CertIssuer;
    public string CertIssuer {
      get { return _CertIssuer; }
    }
    internal string _Status;
    public string Status {
      get { return _Status; }
    }
    /// <summary>
    /// Accept is the value a handler can set after inspecting Status and the certificate fields.
    /// </summary>
    internal bool _Accept;
    public bool Accept {
      get { return _Accept; }
      set { _Accept = value; }
    }
  }

  public class S3SSLStatusEventArgs : AsyncEventArgs {
    internal string Charset;
    public S3SSLStatusEventArgs(CancellationToken cancellationToken): base(cancellationToken) { }
    internal string _Message;
    public string Message {
      get { return _Message; }
    }
  }

  public class S3StartTransferEventArgs : AsyncEventArgs {
    internal string Charset;
    public S3StartTransferEventArgs(CancellationToken cancellationToken): base(cancellationToken) { }
    internal int _Direction;
    public int Direction {
      get { return _Direction; }
    }
  }

  public class S3TransferEventArgs : AsyncEventArgs {
    internal string Charset;
    public S3TransferEventArgs(CancellationToken cancellationToken): base(cancellationToken) { }
    internal int _Direction;
    public int Direction {
      get { return _Direction; }
    }
    internal long _BytesTransferred;
    public long BytesTransferred {
      get { return _BytesTransferred; }
    }
    internal int _PercentDone;
    public int PercentDone {
      get { return _PercentDone; }
    }
    internal byte[] _TextB;
    public byte[] TextB {
      get { return _TextB; }
    }
    /// <summary>
    /// This decodes TextB again on every access with the current Charset, so a different Charset
    /// yields different text from the same bytes.
    /// </summary>
    public string Text {
      get {
       string value = Common.TextCodec.DecodeText(TextB, Charset);
       return value;
      }
    }
  }
}
