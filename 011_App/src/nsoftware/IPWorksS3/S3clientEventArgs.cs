using System;

namespace nsoftware.IPWorksS3
{
  // Arguments of the S3client events and the enums of its properties.

  public class S3clientBucketListEventArgs : EventArgs
  {
    internal string Charset, _BucketName, _CreationDate, _OwnerId, _OwnerName;
    public string BucketName { get { return _BucketName; } }
    public string CreationDate { get { return _CreationDate; } }
    public string OwnerId { get { return _OwnerId; } }
    public string OwnerName { get { return _OwnerName; } }
  }

  public class S3clientEndTransferEventArgs : EventArgs
  {
    internal string Charset;
    internal int _Direction;
    public int Direction { get { return _Direction; } }
  }

  public class S3clientErrorEventArgs : EventArgs
  {
    internal string Charset, _Description;
    internal int _ErrorCode;
    public int ErrorCode { get { return _ErrorCode; } }
    public string Description { get { return _Description; } }
  }

  public class S3clientFragmentCompleteEventArgs : EventArgs
  {
    internal string Charset;
    internal int _FragmentNumber, _FragmentCount;
    internal bool _Interrupt;
    public int FragmentNumber { get { return _FragmentNumber; } }
    public int FragmentCount { get { return _FragmentCount; } }
    public bool Interrupt { get { return _Interrupt; } set { _Interrupt = value; } }
  }

  public class S3clientHeaderEventArgs : EventArgs
  {
    internal string Charset, _Field, _Value;
    public string Field { get { return _Field; } }
    public string Value { get { return _Value; } }
  }

  public class S3clientLogEventArgs : EventArgs
  {
    internal string Charset, _Message, _LogType;
    internal int _LogLevel;
    public int LogLevel { get { return _LogLevel; } }
    public string Message { get { return _Message; } }
    public string LogType { get { return _LogType; } }
  }

  public class S3clientMetadataListEventArgs : EventArgs
  {
    internal string Charset, _Name, _Value;
    public string Name { get { return _Name; } }
    public string Value { get { return _Value; } }
  }

  public class S3clientObjectListEventArgs : EventArgs
  {
    internal string Charset, _BucketName, _ObjectName, _LastModified, _ETag, _OwnerId, _OwnerName, _UploadId, _VersionId;
    internal long _Size;
    internal bool _LatestVersion, _Deleted;
    public string BucketName { get { return _BucketName; } }
    public string ObjectName { get { return _ObjectName; } }
    public string LastModified { get { return _LastModified; } }
    public long Size { get { return _Size; } }
    public string ETag { get { return _ETag; } }
    public string OwnerId { get { return _OwnerId; } }
    public string OwnerName { get { return _OwnerName; } }
    public string UploadId { get { return _UploadId; } }
    public string VersionId { get { return _VersionId; } }
    public bool LatestVersion { get { return _LatestVersion; } }
    public bool Deleted { get { return _Deleted; } }
  }

  public class S3clientPartListEventArgs : EventArgs
  {
    internal string Charset, _ObjectName, _LastModified, _ETag, _OwnerId, _OwnerName;
    internal int _PartNumber;
    internal long _Size;
    public int PartNumber { get { return _PartNumber; } }
    public string ObjectName { get { return _ObjectName; } }
    public string LastModified { get { return _LastModified; } }
    public long Size { get { return _Size; } }
    public string ETag { get { return _ETag; } }
    public string OwnerId { get { return _OwnerId; } }
    public string OwnerName { get { return _OwnerName; } }
  }

  public class S3clientPrefixListEventArgs : EventArgs
  {
    internal string Charset, _BucketName, _Prefix;
    public string BucketName { get { return _BucketName; } }
    public string Prefix { get { return _Prefix; } }
  }

  public class S3clientProgressEventArgs : EventArgs
  {
    internal string Charset;
    internal int _Direction, _PercentDone;
    internal long _BytesTransferred, _TotalBytes;
    public int Direction { get { return _Direction; } }
    public long BytesTransferred { get { return _BytesTransferred; } }
    public long TotalBytes { get { return _TotalBytes; } }
    public int PercentDone { get { return _PercentDone; } }
  }

  public class S3clientSSLServerAuthenticationEventArgs : EventArgs
  {
    internal string Charset, _CertSubject, _CertIssuer, _Status;
    internal byte[] _CertEncodedB;
    internal bool _Accept;
    public byte[] CertEncodedB { get { return _CertEncodedB; } }
    public string CertSubject { get { return _CertSubject; } }
    public string CertIssuer { get { return _CertIssuer; } }
    public string Status { get { return _Status; } }
    public bool Accept { get { return _Accept; } set { _Accept = value; } }
  }

  public class S3clientSSLStatusEventArgs : EventArgs
  {
    internal string Charset, _Message;
    public string Message { get { return _Message; } }
  }

  public class S3clientStartTransferEventArgs : EventArgs
  {
    internal string Charset;
    internal int _Direction;
    public int Direction { get { return _Direction; } }
  }

  public class S3clientTransferEventArgs : EventArgs
  {
    internal string Charset;
    internal int _Direction, _PercentDone;
    internal long _BytesTransferred;
    internal byte[] _TextB;
    public int Direction { get { return _Direction; } }
    public long BytesTransferred { get { return _BytesTransferred; } }
    public int PercentDone { get { return _PercentDone; } }
    public byte[] TextB { get { return _TextB; } }
    public string Text { get { return App.Transfers.ByteStringConverter.GetString(_TextB, Charset); } }
  }

  public enum S3clientAccessPolicies { ptPrivate = 0, ptPublicRead = 1, ptPublicReadWrite = 2, ptAuthenticatedRead = 3, ptBucketOwnerRead = 4, ptBucketOwnerFullControl = 5, ptNone = 6 }
  public enum S3clientEncryptionAlgorithms { eaAES = 0, eaBlowfish = 1, eaCAST = 2, eaDES = 3, eaIDEA = 4, eaRC2 = 5, eaRC4 = 6, eaTEA = 7, eaTripleDES = 8, eaTwofish = 9, eaRijndael = 10, eaChaCha = 11, eaXSalsa20 = 12 }
  public enum S3clientFollowRedirects { frNever = 0, frAlways = 1, frSameScheme = 2 }
  public enum S3clientServiceProviders { spAmazonS3 = 0 }
}
