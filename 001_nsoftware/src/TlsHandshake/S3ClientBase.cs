/*
 * Holds the settings of an S3-style storage client as text buffers, flags and integer codes, and
 * exposes them through get/set pairs that the base navigator and derived classes read when
 * building requests. The constructor records a provider index and creates a signer object, then
 * ResetState puts most fields back to their defaults and ends by calling ApplySubresources and
 * ConfigureSigner. Several setters check or normalize their input as it arrives: bucket name,
 * region, base URL, fragment size, upload limit and resume state. The range, copy and version
 * accessors all read and write fields of one shared SsoConfig instance, objectInfo.
 */
namespace TlsHandshake;

using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using Common;
internal abstract partial class S3ClientBase<T0, T1, T2> : AsyncXPathNavigator where T0 : Credentials where T1 : StorageObject where T2 : ObjectSummary {
  /// <summary>
  /// Operation codes run from 0 to 13. Of the provider constants, ProviderSupabase and
  /// ProviderCustom are the ones this class compares against providerIndex.
  /// </summary>
  public const int OperationNone = 0;
  public const int OperationList = 1;
  public const int OperationGet = 2;
  public const int OperationPut = 3;
  public const int OperationDelete = 4;
  public const int OperationCopy = 5;
  public const int OperationHead = 6;
  public const int OperationPost = 7;
  public const int OperationOptions = 8;
  public const int OperationBatch = 9;
  public const int OperationSync = 10;
  public const int OperationRestore = 11;
  public const int OperationArchive = 12;
  public const int OperationLock = 13;
  public const int ProviderSupabase = 14;
  public const int ProviderCount = 15;
  public const int ProviderCustom = 255;
  public const int MaxRetryMillis = 1000;
  /// <summary>
  /// In both templates, %s marks where a location value goes. The second template also fixes the
  /// bucket type and data redundancy in the request body.
  /// </summary>
  private const string CreateBucketLocationXml = "<CreateBucketConfiguration><LocationConstraint>%s</LocationConstraint></CreateBucketConfiguration>";
  private const string CreateBucketDirectoryXml = "<CreateBucketConfiguration xmlns=\"http://s3.amazonaws.com/doc/2006-03-01/\"><Bucket><DataRedundancy>SingleAvailabilityZone</DataRedundancy><Type>Directory</Type></Bucket><Location><Name>%s</Name><Type>AvailabilityZone</Type></Location></CreateBucketConfiguration>";
  private const string AclHeader = "x-amz-acl";
  private const string ContentSha256Header = "x-amz-content-sha256";
  private const string ChecksumSha256Header = "x-amz-checksum-sha256";
  private const string CopySourceHeader = "x-amz-copy-source";
  private const string CopySourceRangeHeader = "x-amz-copy-source-range";
  private const string MetadataDirectiveHeader = "x-amz-metadata-directive";
  private const string S3VersionHeader = "x-amz-s3-version";
  private const string SecurityTokenHeader = "x-amz-security-token";
  private const string ServerSideEncryptionHeader = "x-amz-server-side-encryption";
  private const string AmzStorageClassHeader = "x-amz-storage-class";
  private const string AmzVersionIdHeader = "x-amz-version-id";
  private const string ContentDispositionHeader = "Content-Disposition";
  private const string GoogProjectIdHeader = "x-goog-project-id";
  private const string AmzHeaderPrefix = "x-amz-";
  private const string GoogHeaderPrefix = "x-goog-";
  private const string IfNoneMatchHeader = "If-None-Match";
  private const int DefaultTimeoutSeconds = 700;
  private const string AccelerateSubresource = "accelerate";
  private const string AclSubresource = "acl";
  private const string ContinuationTokenParam = "continuation-token";
  private const string GenerationParam = "generation";
  private const string GenerationMarkerParam = "generation-marker";
  private const string KeyMarkerParam = "key-marker";
  private const string LocationSubresource = "location";
  private const string MaxKeysParam = "max-keys";
  private const string MaxUploadsParam = "max-uploads";
  private const string PartNumberParam = "partNumber";
  private const string UploadsSubresource = "uploads";
  private const string UploadIdParam = "uploadId";
  private const string UploadIdMarkerParam = "upload-id-marker";
  private const string VersionsSubresource = "versions";
  private const string VersionIdParam = "versionId";
  private const string VersionIdMarkerParam = "version-id-marker";
  private const string VersioningSubresource = "versioning";
  private const string MaxBucketsParam = "max-buckets";
  private const int TraceLevelNone = 0;
  private const int TraceLevelError = 1;
  private const int TraceLevelWarning = 2;
  private const int TraceLevelInfo = 3;
  private const int TraceLevelDebug = 4;
  private const int TraceLevelVerbose = 5;
  private const int TraceLevelTrace = 6;
  private const string CannedAclPrivate = "private";
  private const string CannedAclPublicRead = "public-read";
  private const string CannedAclPublicReadWrite = "public-read-write";
  private const string AuthenticatedReadAcl = "authenticated-read";
  private const string BucketOwnerReadAcl = "bucket-owner-read";
  private const string BucketOwnerFullControlAcl = "bucket-owner-full-control";
  private const string RegionPlaceholder = "%region%";
  private const string AccelerateEndpoint = "s3-accelerate.amazonaws.com";
  private const string ApiVersionDate = "2009-02-01";
  private const string DefaultRegion = "us-east-1";
  private const string ServiceName = "s3";
  /// <summary>
  /// ResetState installs MultipartThreshold as the FragmentSize. MinFragmentSize is the lowest
  /// value SetFragmentSize accepts.
  /// </summary>
  private const int MultipartThreshold = 26214400;
  private const int MinFragmentSize = 5242880;
  private const int MaxFragmentSize = 2147483647;
  private const int CredentialKindNone = 0;
  private const int CredentialKindKey = 1;
  private const int CredentialKindToken = 2;
  /// <summary>
  /// This is the simpleUploadLimit that ResetState restores. SetSimpleUploadLimit accepts any value
  /// from -1 upward.
  /// </summary>
  private const long DefaultSimpleUploadLimit = 104857600L;
  private const string ApiVersionTag = "2";
  //////////////////
  // Constructors //
  //////////////////
  public S3ClientBase(Object e, Object o, int @as) : base (e, o) {
    // serviceContext is set only when the first argument implements IStorageListEvents. Otherwise
    // it stays null.
    if (e is IStorageListEvents) serviceContext = (IStorageListEvents)e;
    // The order here matters. requestBuilder must exist before ResetState runs, because ResetState
    // calls requestBuilder.ClearProfileFields. providerIndex must also be set first, because
    // SetRegion, which ResetState reaches, reads it.
    requestBuilder = new AwsRequestSigner(o);
    providerIndex = @as;
    // With CanChangeProvider false, GetBaseUrl returns GetEndpointHost instead of the stored
    // template.
    CanChangeProvider = false;
    ResetState();
  }
  /// <summary>
  /// Derived classes supply these. ResetState calls the three list accessors from inside this
  /// constructor, so the derived overrides run before any derived constructor body has run.
  /// </summary>
  protected internal abstract T0 CreateRequest();
  protected internal abstract T1 CreateResponse();
  protected internal abstract T2 CreateError();
  protected internal abstract Common.ObjectList GetRequestHeaders();
  protected internal abstract Common.ObjectList GetQueryParameters();
  protected internal abstract Common.ObjectList GetResponseHeaders2();
  /////////////////////////
  // Private Member Vars
  /////////////////////////
  private Common.ObjectList customHeaders = new Common.ObjectList();
  private Common.ObjectList metadataHeaders = new Common.ObjectList();
  private TextBuffer keyBuffer = new TextBuffer();
  private TextBuffer bucketBuffer = new TextBuffer();
  private TextBuffer regionBuffer = new TextBuffer();
  private TextBuffer prefixBuffer = new TextBuffer();
  protected internal TextBuffer BucketName = new TextBuffer();
  private TextBuffer cloudflareAccountId = new TextBuffer();
  private TextBuffer contentDisposition = new TextBuffer();
  private TextBuffer endpointBuffer = new TextBuffer();
  private TextBuffer serviceNameBuffer = new TextBuffer();
  private TextBuffer signingBuffer = new TextBuffer();
  protected internal TextBuffer hostBuffer2 = new TextBuffer();
  protected internal TextBuffer endpointTemplate = new TextBuffer();
  protected internal TextBuffer supabaseProjectBuffer = new TextBuffer();
  private TextBuffer deviceIdBuffer = new TextBuffer();
  private TextBuffer accountId = new TextBuffer();
  private TextBuffer proxyBuffer = new TextBuffer();
  protected internal BinaryBuffer contentBytes = new BinaryBuffer();
  private TextBuffer contentTypeBuffer = new TextBuffer();
  private TextBuffer contentMd5Buffer = new TextBuffer();
  private TextBuffer cacheControlBuffer = new TextBuffer();
  private TextBuffer contentLanguageBuffer = new TextBuffer();
  private TextBuffer oracleNamespace = new TextBuffer();
  private TextBuffer encodingBuffer = new TextBuffer();
  private StringList mapper = new StringList();
  private TextBuffer encryptionKeyBuffer = new TextBuffer();
  private TextBuffer encryptionAlgorithmBuffer = new TextBuffer();
  protected internal TextBuffer RegionName = new TextBuffer();
  private TextBuffer policyBuffer = new TextBuffer();
  private TextBuffer conditionBuffer = new TextBuffer();
  private TextBuffer expiryBuffer = new TextBuffer();
  private TextBuffer lockBuffer = new TextBuffer();
  private TextBuffer responseContentType = new TextBuffer();
  private TextBuffer responseExpires = new TextBuffer();
  private TextBuffer sessionIdBuffer = new TextBuffer();
  private TextBuffer endpointHostBuffer = new TextBuffer();
  private TextBuffer pathBuffer = new TextBuffer();
  protected internal TextBuffer headerBuffer = new TextBuffer();
  private TextBuffer roleArnBuffer = new TextBuffer();
  private TextBuffer aclBuffer = new TextBuffer();
  private TextBuffer profileBuffer = new TextBuffer();
  private TextBuffer ownerBuffer = new TextBuffer();
  private TextBuffer roleBuffer = new TextBuffer();
  private TextBuffer mimeBuffer = new TextBuffer();
  private TextBuffer keyPrefixBuffer = new TextBuffer();
  private TextBuffer signedKeyBuffer = new TextBuffer();
  private TextBuffer signedSessionBuffer = new TextBuffer();
  private TextBuffer signedHeaderBuffer = new TextBuffer();
  protected internal StringList resumeParts = new StringList();
  private TextBuffer hostBuffer = new TextBuffer();
  private TextBuffer regionBuffer2 = new TextBuffer();
  /// <summary>
  /// Shared holder behind the range, copy, version, part and destination accessors.
  /// SetTransferOptions copies into this object and never replaces the reference.
  /// </summary>
  private SsoConfig objectInfo = new SsoConfig();
  protected internal TextBuffer contentHash = new TextBuffer();
  protected internal StringList SubresourceList = new StringList();
  private TextBuffer cacheKeyBuffer = new TextBuffer();
  /// <summary>
  /// Read and written by GetRetryCount and SetRetryCount. ResetState sets it to 0.
  /// </summary>
  private int cannedAclIndex;
  private bool isReady;
  private bool validateBucketNames;
  protected internal bool usePathStyle;
  private bool resumeEnabled;
  private bool verifyChecksum;
  protected internal bool allowRedirect;
  private bool logRequests;
  /// <summary>
  /// ResetState sets resumeOffset, partNumberCursor, lastPartNumber and currentPartIndex to -1.
  /// </summary>
  private int resumeOffset;
  private int partNumberCursor;
  private int lastPartNumber;
  private bool enableMd5;
  protected internal bool verifySsl;
  private long fileOffset;
  protected internal long simpleUploadLimit;
  private bool forcePathStyle;
  private bool allowAnonymous;
  private bool autoRetry;
  private int maxConcurrency;
  private long sessionTimeoutSeconds;
  private bool useCompression;
  protected internal bool UsePathStyle;
  private bool sendUserAgent;
  protected internal bool UseHttps;
  private bool accelerateEnabled;
  protected internal bool UseVirtualHost;
  private bool followRedirects;
  private int batchCount;
  private long cacheTtl;
  private string accessKeyId;
  private string secretKey;
  private string sessionToken;
  private string userAgent;
  private int maxRetries;
  private string customEndpoint;
  private string proxyHost;
  protected internal string defaultBucket;
  private bool directoryBucketsEnabled;
  /// <summary>
  /// Together with hostBuffer, this makes up the resume state. A value of 0 or less means
  /// GetResumeState reports nothing.
  /// </summary>
  private int resetCounter;
  private OAuthClient credentials;
  private IStorageListEvents serviceContext;
  private AwsRequestSigner requestBuilder;
  private bool isCompleted;
  protected internal bool CanChangeProvider;
  private int currentPartIndex;
  private bool allowMultipart;
    private int providerIndex;
  private bool isUnsigned;
  private bool expressControlMode;

    /// <summary>
    /// Brings the client back to its defaults, for example maxRetries 5, maxConcurrency 2,
    /// sessionTimeoutSeconds 21600 and cacheTtl -1. It does not clear aclBuffer or the custom and
    /// metadata header lists.
    /// </summary>
    private void ResetState() {
    cannedAclIndex = 0;
    isReady = true;
    isCompleted = false;
    validateBucketNames = false;
    usePathStyle = true;
    // This assigns FragmentSize directly and bypasses the range check in SetFragmentSize.
    FragmentSize = MultipartThreshold;
    verifyChecksum = false;
    allowRedirect = false;
    logRequests = false;
    currentPartIndex = -1;
    resumeOffset = -1;
    partNumberCursor = -1;
    resetCounter = 0;
    lastPartNumber = -1;
    mapper._aeD();
    allowMultipart = false;
    SkipExisting = true;
    enableMd5 = true;
    verifySsl = true;
    fileOffset = 0;
    simpleUploadLimit = DefaultSimpleUploadLimit;
    isUnsigned=false;
    forcePathStyle = false;
    allowAnonymous = false;
    maxConcurrency = 2;
    sessionTimeoutSeconds = 21600L;
    useCompression = false;
    autoRetry = false;
    // Computed once, at reset time, from UsesRegionalEndpoint. None of the setters shown here
    // recompute it.
    UsePathStyle = UsesRegionalEndpoint();
    sendUserAgent = false;
    UseHttps = true;
    accelerateEnabled = false;
    UseVirtualHost = true;
    followRedirects = true;
    accessKeyId = "";
    secretKey = "";
    sessionToken = "";
    userAgent = "";
    maxRetries = 5;
    customEndpoint = "";
    proxyHost = "";
    batchCount = 0;
    cacheTtl = -1;
    defaultBucket = "";
    resumeParts._aeD();
    GetRequestHeaders().Clear();
    GetQueryParameters().Clear();
    GetResponseHeaders2().Clear();
    // SetRegion also substitutes the default region whenever the value it is given trims to empty.
    SetRegion(GetDefaultRegion());
    keyBuffer._KXf();
    bucketBuffer._KXf();
    hostBuffer._KXf();
    regionBuffer2._KXf();
    regionBuffer._KXf();
    prefixBuffer._KXf();
    requestBuilder.ClearProfileFields();
    contentHash._KXf();
    BucketName._KXf();
    supabaseProjectBuffer._KXf();
    cloudflareAccountId._KXf();
    contentDisposition._KXf();
    endpointBuffer._KXf();
    serviceNameBuffer._KXf();
    signingBuffer._KXf();
    hostBuffer2._KXf();
    deviceIdBuffer._KXf();
    accountId._KXf();
    proxyBuffer._KXf();
    resumeEnabled = true;
    contentBytes._wAA();
    contentTypeBuffer._KXf();
    contentMd5Buffer._KXf();
    cacheControlBuffer._KXf();
    contentLanguageBuffer._KXf();
    oracleNamespace._KXf();
    encodingBuffer._KXf();
    cacheKeyBuffer._KXf();
    encryptionKeyBuffer._KXf();
    encryptionAlgorithmBuffer._KXf();
    Range._KXf();
    policyBuffer._KXf();
    conditionBuffer._KXf();
    expiryBuffer._KXf();
    lockBuffer._KXf();
    responseContentType._KXf();
    responseExpires._KXf();
    sessionIdBuffer._KXf();
    endpointHostBuffer._KXf();
    headerBuffer._KXf();
    roleArnBuffer._KXf();
    profileBuffer._KXf();
    ownerBuffer._KXf();
    roleBuffer._KXf();
    mimeBuffer._KXf();
    keyPrefixBuffer._KXf();
    signedKeyBuffer._KXf();
    signedSessionBuffer._KXf();
    signedHeaderBuffer._KXf();
    // These two calls run last, so they see every field already reset above.
    ApplySubresources();
    ConfigureSigner();
    }
  public string GetKey() {
    return keyBuffer._3aF();
  }
  /// <summary>
  /// SetKey fills keyBuffer, runs one more call on it, and then passes keyBuffer to
  /// signedKeyBuffer. The two buffers are updated together here.
  /// </summary>
  public void SetKey(string e) {
    keyBuffer._kFd(e);
    keyBuffer._G8c();
    signedKeyBuffer._KwI(keyBuffer);
  }
  public int GetRetryCount() {
    return cannedAclIndex;
  }
  public void SetRetryCount(int e) {
    cannedAclIndex = e;
  }
  public string GetEndpoint() {
    return endpointHostBuffer._3aF();
  }
  public void SetEndpoint(string e) {
    endpointHostBuffer._kFd(e);
  }
  public long GetCacheTtl() {
    return cacheTtl;
  }
  public void SetCacheTtl(long e) {
    cacheTtl = e;
  }
  /// <summary>
  /// The description text is kept in accountId.
  /// </summary>
  public override string GetDescription() {
    return accountId._3aF();
  }
  public override void SetDescription(string e) {
    accountId._kFd(e);
  }
  /// <summary>
  /// GetRegion reads regionBuffer, which SetRegion never writes. SetRegion writes RegionName, and
  /// GetRegionOverride reads that.
  /// </summary>
  public string GetRegion() {
    return regionBuffer._3aF();
  }
  public string GetBucket() {
    return prefixBuffer._3aF();
  }
  /// <summary>
  /// ResetObjectInfo runs before the new value is stored in prefixBuffer. GetBucket reads
  /// prefixBuffer back.
  /// </summary>
  public void SetBucket(string e) {
    ResetObjectInfo();
    prefixBuffer._kFd(e);
  }
  public string GetBucketName() {
    return BucketName._3aF();
  }
  public void SetBucketName(string e) {
    // A null or zero-length name clears BucketName, and no validation runs on it.
    if (e==null || _cEA(e)==0) {
      BucketName._kFd("");
    } else if (validateBucketNames) {
      TextBuffer tmpe = new TextBuffer();
      tmpe._kFd(e);
      if (tmpe._bQj(".-")>=0 || tmpe._bQj("-.")>=0) {
        throw new MailException(ErrorNullArgument, "Bucket names cannot contain dashes next to periods.");
      }
      if (tmpe._2Yb("-")) {
        throw new MailException(ErrorNullArgument, "Bucket names should not end with a dash.");
      }
      // Lengths from 3 to 63 inclusive pass. For example, "ab" fails and "abc" passes.
      if (tmpe._0gC()>63 || tmpe._0gC()<3) {
        throw new MailException(ErrorNullArgument, "Bucket names should be between 3 and 63 characters long.");
      }
      // Underscores are reported through RaiseError, unlike the checks around it, which throw
      // MailException.
      if (tmpe._l9j('_')>=0) {
        RaiseError(ErrorNullArgument, "Bucket names should not contain underscores.");
      }
      if (tmpe._bQj("..")>=0) {
        throw new MailException(ErrorNullArgument, "Bucket names should not contain two adjacent periods.");
      }
      if (tmpe._l9j(' ')>=0) {
        throw new MailException(ErrorNullArgument, "Bucket names should not contain spaces.");
      }
      char c;
      // The loop rejects uppercase letters first. It then rejects any character below '-', any
      // character strictly between '9' and '_', the backquote, and anything above 'z'. For
      // example, "my-bucket.1" passes and "my+bucket" fails on '+'.
      for (int i=0; i<tmpe._0gC(); i++) {
        c = tmpe._IAG(i);
        if (c>='A' && c<='Z') {
          throw new MailException(ErrorNullArgument, "Bucket names should not contain upper-case characters.");
        }
        if ((c>='\0' && c<'-') || (c>'9' && c<'_') || c=='`' || c>'z') {
          throw new MailException(ErrorNullArgument, "Bucket names may contain only lower-case characters, numbers, periods, underscores, and dashes.");
        }
      }
      // The first character is checked on its own. Names that start with '_', '-' or '.' are
      // rejected.
      c = tmpe._IAG(0);
      if (c=='_' || c=='-' || c=='.') {
        throw new MailException(ErrorNullArgument, "Bucket names must start with a letter or number.");
      }
      if (IsValidIpAddress(tmpe._3aF())) {
        throw new MailException(ErrorNullArgument, "Bucket names must not be formatted as an IP address (eg: 192.168.5.4).");
      }
      // The two extra prefix and word checks apply only when providerIndex is 2.
      if (providerIndex==2) {
        if (tmpe._iag("goog")) {
          throw new MailException(ErrorNullArgument, "Bucket names must not begin with the \"goog\" prefix.");
        }
        if (tmpe._ZFI("google")) {
          throw new MailException(ErrorNullArgument, "Bucket names must not contain \"google\" or close misspellings (eg: \"g00gle\").");
        }
      }
    }
    BucketName._kFd(e);
  }
  public Common.ObjectList GetHeaders() {
    return GetRequestHeaders();
  }
  public string GetSecretKey() {
    return cloudflareAccountId._3aF();
  }
  /// <summary>
  /// The secret key is stored in cloudflareAccountId, with a further call on the buffer after
  /// storing. GetSecretKey reads the same buffer.
  /// </summary>
  public void SetSecretKey(string e) {
    cloudflareAccountId._kFd(e);
    cloudflareAccountId._wsH();
  }
  public string GetSessionToken() {
    return contentDisposition._3aF();
  }
  public void SetSessionToken(string e) {
    contentDisposition._kFd(e);
  }
  public string GetServiceName() {
    return serviceNameBuffer._3aF();
  }
  public void SetServiceName(string e) {
    serviceNameBuffer._kFd(e);
  }
  /// <summary>
  /// Unless the provider is ProviderSupabase, this returns an empty string whatever was stored.
  /// </summary>
  public string GetSupabaseProject() {
    if (providerIndex!=ProviderSupabase) {
      return "";
    }
    return supabaseProjectBuffer._3aF();
  }
  /// <summary>
  /// The call is ignored entirely unless the provider is ProviderSupabase.
  /// </summary>
  public void SetSupabaseProject(string e) {
    if (providerIndex!=ProviderSupabase) {
      return;
    }
    supabaseProjectBuffer._kFd(e);
    supabaseProjectBuffer._wsH();
    // endpointTemplate is rebuilt only when the project value is non-empty, so an empty project
    // leaves the previous template in place. The scheme comes from UseHttps at call time. Set
    // UseHttps first.
    if (supabaseProjectBuffer._0gC()>0) {
      endpointTemplate._kFd(UseHttps ? "https://" : "http://");
      endpointTemplate._YzG(supabaseProjectBuffer._3aF());
      endpointTemplate._YzG(".storage.supabase.co/storage/v1/s3");
    }
  }
  /// <summary>
  /// The stored template is returned only when CanChangeProvider is true and providerIndex is
  /// ProviderCustom.
  /// </summary>
  public string GetBaseUrl() {
    if (!CanChangeProvider || providerIndex!=ProviderCustom) {
      return GetEndpointHost();
    }
    return endpointTemplate._3aF();
  }
  public void SetBaseUrl(string e) {
    endpointTemplate._kFd(e);
    endpointTemplate._wsH();
    endpointTemplate._GPi('/');
    // If the region placeholder is found, each of its characters is passed to _Amj at the matching
    // offset from pos.
    int pos = endpointTemplate._h2H(RegionPlaceholder);
    if (pos>=0) {
      for (int i=0; i<_cEA(RegionPlaceholder); i++) {
        endpointTemplate._Amj(i+pos, RegionPlaceholder[i]);
      }
    }
    pos = endpointTemplate._bQj(":443");
    if (pos>0) {
      if (pos+4==endpointTemplate._0gC() || endpointTemplate._IAG(pos+4)=='/') {
        endpointTemplate._6ue(":443", "");
      }
    }
    pos = endpointTemplate._bQj(":80");
    if (pos>0) {
      if (pos+3==endpointTemplate._0gC() || endpointTemplate._IAG(pos+3)=='/') {
        endpointTemplate._6ue(":80", "");
      }
    }
  }
  public override int GetFragmentSize() {
    return FragmentSize;
  }
  /// <summary>
  /// Any value below MinFragmentSize throws error 202, and FragmentSize keeps its previous value.
  /// </summary>
  public override void SetFragmentSize(int e) {
    if (e<MinFragmentSize || e>int.MaxValue) {
      throw new MailException(202, "Valid values for FragmentSize are 5242880 to 2147483647, inclusive");
    }
    FragmentSize = e;
  }
  public Common.ObjectList GetCustomHeaders() {
    return customHeaders;
  }
  public Common.ObjectList GetQueryParams() {
    return GetQueryParameters();
  }
  public byte[] GetContentBytes() {
    return contentBytes._o5h();
  }
  public void SetContentBytes(byte[] e) {
    contentBytes._66d(e);
  }
  public string GetContentType() {
    return contentTypeBuffer._3aF();
  }
  public void SetContentType(string e) {
    contentTypeBuffer._kFd(e);
  }
  public string GetContentMd5() {
    return contentMd5Buffer._3aF();
  }
  public void SetContentMd5(string e) {
    contentMd5Buffer._kFd(e);
  }
  public string GetCacheControl() {
    return cacheControlBuffer._3aF();
  }
  public void SetCacheControl(string e) {
    cacheControlBuffer._kFd(e);
  }
  public string GetStorageClass() {
    return oracleNamespace._3aF();
  }
  /// <summary>
  /// The storage class is kept in oracleNamespace, with a further call after storing.
  /// </summary>
  public void SetStorageClass(string e) {
    oracleNamespace._kFd(e);
    oracleNamespace._wsH();
  }
  public string GetAcl() {
    return aclBuffer._3aF();
  }
  public void SetAcl(string e) {
    aclBuffer._kFd(e);
  }
  public Common.ObjectList GetResponseHeaders() {
    return GetResponseHeaders2();
  }
  public string GetEncoding() {
    return encodingBuffer._3aF();
  }
  public void SetEncoding(string e) {
    encodingBuffer._kFd(e);
  }
  public string GetEncryptionAlgorithm() {
    return encryptionAlgorithmBuffer._3aF();
  }
  public void SetEncryptionAlgorithm(string e) {
    encryptionAlgorithmBuffer._kFd(e);
  }
  public Common.ObjectList GetMetadataHeaders() {
    return metadataHeaders;
  }
  /// <summary>
  /// The signature accessors read and write Range, which ResetState clears.
  /// </summary>
  public string GetSignature() {
    return Range._3aF();
  }
  public void SetSignature(string e) {
    Range._kFd(e);
  }
  public string GetRegionOverride() {
    return RegionName._3aF();
  }
  public virtual void SetRegion(string e) {
    RegionName._kFd(e);
    RegionName._zwj();
    // If the value is empty after the call above, the default region is used and the "eu" check is
    // skipped.
    if (RegionName._0gC()==0) {
      RegionName._kFd(GetDefaultRegion());
      return;
    }
    // For providerIndex 0, a value that passes the "eu" check is replaced with "eu-west-1".
    if (providerIndex==0 && RegionName._M0G("eu")) {
      RegionName._kFd("eu-west-1");
    }
  }
  /// <summary>
  /// The result is hostBuffer, then TokenDelimiter, then resetCounter. For example, host text "abc"
  /// with counter 3 gives "abc", the delimiter and "3". SetResumeState parses that same form.
  /// </summary>
  public string GetResumeState() {
    if (resetCounter<=0 || hostBuffer._0gC()==0) {
      return "";
    }
    TempBuffer._KwI(hostBuffer);
    TempBuffer._YzG(TokenDelimiter);
    TempBuffer._sOh(resetCounter);
    return TempBuffer._3aF();
  }
  public void SetResumeState(string e) {
    StringList tmpstrs = new StringList();
    CollectPaths(e, TokenDelimiter, tmpstrs);
    // Input that splits into no tokens clears hostBuffer, regionBuffer2 and resetCounter, so an
    // empty string cancels any resume state.
    if (tmpstrs._4F()==0) {
      hostBuffer._KXf();
      regionBuffer2._KXf();
      resetCounter = 0;
      return;
    }
    // Exactly two tokens are required. The second must parse to a number above 0, otherwise error
    // 202 is thrown before any field changes.
    if (tmpstrs._4F()!=2) {
      throw new MailException(202, "Invalid ResumableUploadState value.");
    }
    int nxlo = tmpstrs._WEA(1);
    if (nxlo<=0) {
      throw new MailException(202, "Invalid ResumableUploadState value.");
    }
    hostBuffer._kFd(tmpstrs._XwH(0));
    regionBuffer2._KXf();
    resetCounter = nxlo;
  }
  public string GetSessionId() {
    return sessionIdBuffer._3aF();
  }
  /// <summary>
  /// This follows the same pattern as SetKey. sessionIdBuffer is filled and processed, then passed
  /// to signedSessionBuffer.
  /// </summary>
  public void SetSessionId(string e) {
    sessionIdBuffer._kFd(e);
    sessionIdBuffer._G8c();
    signedSessionBuffer._KwI(sessionIdBuffer);
  }
  public long GetSimpleUploadLimit() {
    return simpleUploadLimit;
  }
  /// <summary>
  /// The value -1 is accepted. Only values below -1 throw error 202.
  /// </summary>
  public void SetSimpleUploadLimit(long e) {
    if (e<-1) {
      throw new MailException(202, "Invalid SimpleUploadLimit value.");
    }
    simpleUploadLimit = e;
  }
  public bool GetForcePathStyle() {
    return forcePathStyle;
  }
  public void SetForcePathStyle(bool e) {
    forcePathStyle = e;
  }
  public bool GetSendUserAgent() {
    return sendUserAgent;
  }
  public void SetSendUserAgent(bool e) {
    sendUserAgent = e;
  }
  public bool GetUseHttps() {
    return UseHttps;
  }
  /// <summary>
  /// While UsesVirtualHostedStyle returns true, the call is silently ignored and UseHttps keeps its
  /// value.
  /// </summary>
  public void SetUseHttps(bool e) {
    if (UsesVirtualHostedStyle()) {
      return;
    }
    UseHttps = e;
  }
  public bool GetAllowSignedUrls() {
    return UseVirtualHost;
  }
  public void SetAllowSignedUrls(bool e) {
    UseVirtualHost = e;
  }
  /// <summary>
  /// Returns true only for providerIndex 0 with accelerateEnabled set.
  /// </summary>
  public bool IsVirtualHosting() {
    return providerIndex==0 && accelerateEnabled;
  }
  /// <summary>
  /// Turning this on also forces UseVirtualHost to true. Turning it off leaves UseVirtualHost
  /// unchanged.
  /// </summary>
  public void SetVirtualHosting(bool e) {
    accelerateEnabled = e;
    if (accelerateEnabled) {
      UseVirtualHost = true;
    }
  }
  public string GetProfile() {
    return ownerBuffer._3aF();
  }
  public void SetProfile(string e) {
    ownerBuffer._kFd(e);
  }
  public string GetRole() {
    return roleBuffer._3aF();
  }
  public void SetRole(string e) {
    roleBuffer._kFd(e);
  }
  public string GetDeviceId() {
    return deviceIdBuffer._3aF();
  }
  public SsoConfig GetTransferOptions() {
    return objectInfo;
  }
  /// <summary>
  /// CopyFrom fills the existing objectInfo, so any reference obtained earlier from
  /// GetTransferOptions sees the new values.
  /// </summary>
  public void SetTransferOptions(SsoConfig e) {
    objectInfo.CopyFrom(e);
  }
  /// <summary>
  /// The range start and range end are kept in the AccessTokenExpiresAt and ClientExpiresAt fields
  /// of objectInfo.
  /// </summary>
  public long GetRangeStart() {
    return objectInfo.AccessTokenExpiresAt;
  }
  public void SetRangeStart(long e) {
    objectInfo.AccessTokenExpiresAt = e;
  }
  public long GetRangeEnd() {
    return objectInfo.ClientExpiresAt;
  }
  public void SetRangeEnd(long e) {
    objectInfo.ClientExpiresAt = e;
  }
  public string GetCopySource() {
    return objectInfo.ClientId;
  }
  public void SetCopySource(string e) {
    objectInfo.ClientId = e;
  }
  public string GetCopyDirective() {
    return objectInfo.ClientSecret;
  }
  public void SetCopyDirective(string e) {
    objectInfo.ClientSecret = e;
  }
  public string GetVersionId() {
    return objectInfo.RefreshToken;
  }
  public void SetVersionId(string e) {
    objectInfo.RefreshToken = e;
  }
  /// <summary>
  /// Like the setters around it, this only stores the value in an objectInfo field. No check is
  /// made here.
  /// </summary>
  public void SetMaxParts(int e) {
    objectInfo.OAuthWebServerPort = e;
  }
  public void SetOverwrite(bool e) {
    objectInfo.OAuthWebServerSslEnabled = e;
  }
  public void SetConnectionLimit(int e) {
    objectInfo.OAuthWebServerResponseTimeout = e;
  }
  public void SetPartSize(int e) {
    objectInfo.OAuthWebServerCertType = e;
  }
  public void SetDestinationKey(string e) {
    objectInfo.OAuthWebServerCertStore = e;
  }
  public void SetMetadataPrefix(string e) {
    objectInfo.OAuthWebServerCertPassword = e;
  }
  public void SetLocation(string e) {
    objectInfo.OAuthWebServerCertSubject = e;
  }
  /// <summary>
  /// Clears Source, both header lists and the ACL text before base.ClearAll runs. ResetState does
  /// not touch these.
  /// </summary>
  public override void ClearAll() {
    Source._I7D();
    customHeaders.Clear();
    metadataHeaders.Clear();
    aclBuffer._KXf();
    base.ClearAll();
  }

  /// <summary>
  /// The name must be non-empty. Each call adds a new entry, so repeating a name keeps both
  /// entries.
  /// </summary>
  public void AddCustomHeader(string e, string o) {
    ValidateNonEmpty(e, "Name must be specified when calling this method.");
    MetadataHeader tmp = new MetadataHeader();
    tmp.SetName(e);
    tmp.SetValue(o);
    customHeaders.Add(tmp);
  }
  /// <summary>
  /// Unlike AddCustomHeader, this goes through SetHeader on metadataHeaders, passing false as the
  /// last argument.
  /// </summary>
  public void AddMetadataHeader(string e, string o) {
    SetHeader(metadataHeaders, e, o, false);
  }
}
