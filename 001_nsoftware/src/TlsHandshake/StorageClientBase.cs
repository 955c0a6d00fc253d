/*
 * Provides a storage client's asynchronous bucket and object operations for several S3-compatible
 * providers chosen by an integer code held in signatureVersion, plus the synchronous helpers that
 * turn that code into endpoints, regions, headers and query strings. Each Task-returning method in
 * this file only copies its arguments and this instance into a struct state machine, sets its
 * state to -1 and starts it through AsyncTaskMethodBuilder; everything after that setup runs
 * inside those machine types. GetDefaultRegion, GetEndpointSuffix and GetHostPrefix map the
 * provider code to URL parts, and BuildEndpoint, BuildObjectUrl and ResolveRegion combine them.
 * SetProvider clears cached values and rebuilds the subresource list, so it has to run before URLs
 * are built for a new provider.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Buffers;
namespace TlsHandshake
{
  #pragma warning disable
  internal abstract partial class StorageClientBase<T0, T1, T2> : ClientBase where T0 : FieldBundle where T1 : IRequestBuilder where T2 : ErrorModel
  {
    public Task DeleteBucketAsync(string bucketName)
    {
      // The machine starts as a default struct and state -1 marks it as not yet started; Start
      // runs its first step on the calling thread before the Task is handed back, so an exception
      // thrown early still reaches the caller only through that Task.
      var machine = default(DeleteBucketMachine);
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.ObjectName = bucketName;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    public Task HeadBucketAsync(string bucketName)
    {
      var machine = default(HeadBucketMachine);
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.ObjectName = bucketName;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    public Task ListObjectsAsync(string bucketName)
    {
      var machine = default(GetTorrentStateMachine);
      machine.builder = AsyncTaskMethodBuilder.Create();
      machine.client = this;
      machine.objectName = bucketName;
      machine.state = -1;
      machine.builder.Start(ref machine);
      return machine.builder.Task;
    }
    public Task ListBucketsAsync()
    {
      var machine = default(ListBucketsMachine);
      machine.builder = AsyncTaskMethodBuilder.Create();
      machine.client = this;
      machine.state = -1;
      machine.builder.Start(ref machine);
      return machine.builder.Task;
    }
    public Task EmptyBucketAsync()
    {
      var machine = default(EmptyBucketMachine);
      machine.builder = AsyncTaskMethodBuilder.Create();
      machine.client = this;
      machine.state = -1;
      machine.builder.Start(ref machine);
      return machine.builder.Task;
    }
    public Task FlushAsync()
    {
      var machine = default(FlushHeaderStateMachine);
      machine.builder = AsyncTaskMethodBuilder.Create();
      machine.client = this;
      machine.state = -1;
      machine.builder.Start(ref machine);
      return machine.builder.Task;
    }
    public Task CopyObjectAsync(string objectName, string uploadId)
    {
      var machine = default(CopyObjectMachine);
      machine.builder = AsyncTaskMethodBuilder.Create();
      machine.client = this;
      machine.objectName = objectName;
      machine.uploadId = uploadId;
      machine.state = -1;
      machine.builder.Start(ref machine);
      return machine.builder.Task;
    }
    public Task AbortUploadAsync()
    {
      var machine = default(AbortUploadMachine);
      machine.builder = AsyncTaskMethodBuilder.Create();
      machine.client = this;
      machine.state = -1;
      machine.builder.Start(ref machine);
      return machine.builder.Task;
    }
    public Task PutObjectAsync(string objectName, string bucketName, string contentType)
    {
      var machine = default(PutObjectMachine);
      machine.builder = AsyncTaskMethodBuilder.Create();
      machine.client = this;
      machine.objectName = objectName;
      machine.bucketName = bucketName;
      machine.contentType = contentType;
      machine.state = -1;
      machine.builder.Start(ref machine);
      return machine.builder.Task;
    }
    /// <summary>
    /// The generic builder carries the string result, so the returned task completes with whatever
    /// value the machine sets on its builder.
    /// </summary>
    public Task<string> GetObjectAsync(string objectName)
    {
      var machine = default(GetObjectMachine);
      machine.builder = AsyncTaskMethodBuilder<string>.Create();
      machine.client = this;
      machine.objectName = objectName;
      machine.state = -1;
      machine.builder.Start(ref machine);
      return machine.builder.Task;
    }
    public Task InitializeAsync()
    {
      var machine = default(InitializeMachine);
      machine.builder = AsyncTaskMethodBuilder.Create();
      machine.client = this;
      machine.state = -1;
      machine.builder.Start(ref machine);
      return machine.builder.Task;
    }
    public Task DeleteObjectAsync(string objectName)
    {
      var machine = default(DeleteObjectMachine);
      machine._GZ = AsyncTaskMethodBuilder.Create();
      machine._mI = this;
      machine._LBb = objectName;
      machine._90F = -1;
      machine._GZ.Start(ref machine);
      return machine._GZ.Task;
    }
    public Task UploadPartAsync(string objectName, int partNumber, string uploadId)
    {
      var machine = default(UploadPartMachine);
      machine._e1h = AsyncTaskMethodBuilder.Create();
      machine._tCB = this;
      machine._0aD = objectName;
      machine._9fG = partNumber;
      machine._nMg = uploadId;
      machine._gTB = -1;
      machine._e1h.Start(ref machine);
      return machine._e1h.Task;
    }
    public int GetProvider()
    {
      // Returns the provider code in signatureVersion, the value that every provider switch in
      // this class reads.
      return signatureVersion;
    }
    public void SetProvider(int provider)
    {
      // The change is refused whenever _Kpd is false, even when provider equals the current code,
      // because this check comes before the equality test.
      if (!_Kpd)
      {
        throw new HandshakeException(_X4D, "The S3 service provider cannot be changed from its current value.");
      }
      if (provider == signatureVersion)
      {
        return;
      }
      // Codes 0 through 12 are accepted, and larger codes only when equal to _rcC; for example -1
      // always throws, 12 passes, and 13 throws unless _rcC is 13.
      if (provider < 0 || (provider >= 13 && provider != _rcC))
      {
        throw new HandshakeException(202, "Invalid service provider.");
      }
      signatureVersion = provider;
      // Switching zeroes _aWb and _GKD and clears five values with _GId before any setting is
      // derived for the new code.
      _aWb = 0;
      _GKD = 0L;
      _s6c._GId();
      _1be._GId();
      _bJG._GId();
      _93c._GId();
      _QoA._GId();
      // Both _dge and ApplySubresources read signatureVersion, so they have to come after the
      // assignment above or they would reflect the old provider.
      _dge = IsRegionalProvider();
      ApplySubresources();
      // _aoG is forced true, which BuildEndpoint reads to choose https, and the new provider's
      // default region is then passed to _gvE.
      _aoG = true;
      _gvE(GetDefaultRegion());
    }
    public void DetectProvider(string url)
    {
      var host = new IParseLogger();
      host._9OB(url);
      host._Ych();
      host._8JH();
      // A trailing slash is cut off so that a URL written with a final '/' can still end with a
      // provider suffix in the loop below.
      if (host._3n("/"))
      {
        host._M2F(0, host._CPd() - 1);
      }
      // Codes are tried in ascending order and the first matching suffix wins; code 0 gets the
      // default suffix of GetEndpointSuffix, code 2's suffix has no leading dot, and 255 is never
      // tried here.
      for (var provider = 0; provider < 13; provider++)
      {
        if (host._3n(GetEndpointSuffix(provider)))
        {
          SetProvider(provider);
          return;
        }
      }
      // When no suffix matches, the client switches to the _rcC code and passes the full URL to
      // _4pe; SetProvider can still throw here if _Kpd is false.
      SetProvider(_rcC);
      _4pe(url);
    }
    private string GetDefaultRegion()
    {
      // Codes 2 and 7 share one region, code 255 yields an empty string, and codes without a case
      // (0, 3, 9 and 11) fall back to _dEC.
      switch (signatureVersion)
      {
        case 6:
        {
          return "oss-cn-beijing";
        }
        case 4:
        {
          return "us-west-000";
        }
        case 10:
        {
          return "auto";
        }
        case 1:
        {
          return "nyc3";
        }
        case 2:
        case 7:
        {
          return "us";
        }
        case 5:
        {
          return "cn-north-1";
        }
        case 8:
        {
          return "us-ashburn-1";
        }
        case 12:
        {
          return "ap-beijing";
        }
        case 255:
        {
          return "";
        }
        default:
        {
          return _dEC;
        }
      }
    }
    public static string GetProviderName(int provider)
    {
      // Codes without a case, namely 0, 3 and any out-of-range value, all return the default name;
      // ThrowIfUnsupported puts this name into its message.
      switch (provider)
      {
        case 6:
        {
          return "Alibaba";
        }
        case 4:
        {
          return "BackblazeB2";
        }
        case 10:
        {
          return "CloudflareR2";
        }
        case 1:
        {
          return "DigitalOcean";
        }
        case 2:
        {
          return "GoogleStorage";
        }
        case 5:
        {
          return "Huawei";
        }
        case 7:
        {
          return "IBM";
        }
        case 9:
        {
          return "Linode";
        }
        case 8:
        {
          return "Oracle";
        }
        case 11:
        {
          return "SeagateLyveCloud";
        }
        case 12:
        {
          return "Tencent";
        }
        case 255:
        {
          return "Custom";
        }
        default:
        {
          return "AmazonS3";
        }
      }
    }
    private string GetEndpointSuffix(int provider)
    {
      // Code 255 returns an empty string and code 0 is the only code from 0 to 12 that reaches the
      // default branch; DetectProvider matches these values against the end of a URL, while
      // BuildEndpoint appends them and ResolveRegion searches for them.
      switch (provider)
      {
        case 6:
        {
          return ".aliyuncs.com";
        }
        case 4:
        {
          return ".backblazeb2.com";
        }
        case 10:
        {
          return ".cloudflarestorage.com";
        }
        case 1:
        {
          return ".digitaloceanspaces.com";
        }
        case 2:
        {
          return "storage.googleapis.com";
        }
        case 5:
        {
          return ".myhuaweicloud.com";
        }
        case 7:
        {
          return ".cloud-object-storage.appdomain.cloud";
        }
        case 9:
        {
          return ".linodeobjects.com";
        }
        case 8:
        {
          return ".oraclecloud.com";
        }
        case 11:
        {
          return ".lyvecloud.seagate.com";
        }
        case 3:
        {
          return ".wasabisys.com";
        }
        case 12:
        {
          return ".myqcloud.com";
        }
        case 255:
        {
          return "";
        }
        default:
        {
          return ".amazonaws.com";
        }
      }
    }
    private string GetHostPrefix()
    {
      // The prefix sits between the account part and the region in BuildEndpoint's template, which
      // is why codes 10 and 8 start with a dot: for code 10 the host becomes _55b + ".r2" + "" +
      // ".cloudflarestorage.com", and for code 0 with region us-east-2 it becomes
      // "s3.us-east-2.amazonaws.com".
      switch (signatureVersion)
      {
        case 0:
        case 3:
        case 4:
        case 7:
        case 11:
        {
          return "s3.";
        }
        case 10:
        {
          return ".r2";
        }
        case 5:
        {
          return "obs.";
        }
        case 8:
        {
          return ".compat.objectstorage.";
        }
        case 12:
        {
          return "cos.";
        }
        default:
        {
          return "";
        }
      }
    }
    private bool IsSpecialProvider()
    {
      // True only for codes 1, 4, 8, 10 and 11.
      return signatureVersion == 1 || signatureVersion == 4 || signatureVersion == 10 || signatureVersion == 8 || signatureVersion == 11;
    }
    private bool IsRegionalProvider()
    {
      // SetProvider caches this result in _dge; it is true only for codes 1, 2, 5, 6 and 12.
      return signatureVersion == 6 || signatureVersion == 1 || signatureVersion == 2 || signatureVersion == 5 || signatureVersion == 12;
    }
    private void ThrowIfUnsupported(int provider)
    {
      // Throws only when the active provider equals the given code. The message is first formatted
      // into _3oE by replacing %s with the provider name, then read back, so whatever _3oE held
      // before is overwritten.
      if (signatureVersion == provider)
      {
        _3oE._ycg("This method is not supported by the %s provider.", new object[]{GetProviderName(provider)});
        throw new HandshakeException(_X4D, _3oE._3fA());
      }
    }
    private bool UsesVirtualHosting()
    {
      // Code 6 always puts the bucket in the host and code 8 never does; every other code follows
      // _5PA.
      return (_5PA || signatureVersion == 6) && signatureVersion != 8;
    }
    private void ApplyAclHeader()
    {
      // Values outside 0..5 add no header. Within that range, 1 to 5 each set _FRD to their own
      // value, and only 0 reaches the default branch, which sends _E6G.
      if (_ond < 0 || _ond >= 6)
      {
        return;
      }
      switch (_ond)
      {
        case 1:
        {
          _p3h(_FRD, _fBG);
          break;
        }
        case 2:
        {
          _p3h(_FRD, _ATF);
          break;
        }
        case 3:
        {
          _p3h(_FRD, _fMG);
          break;
        }
        case 4:
        {
          _p3h(_FRD, _B4f);
          break;
        }
        case 5:
        {
          _p3h(_FRD, _V0F);
          break;
        }
        default:
        {
          _p3h(_FRD, _E6G);
          break;
        }
      }
    }
    private void ApplyRequestHeaders()
    {
      // The _6Bf header is added only when _2QD is non-empty, and the _kaH header with AES256 is
      // added only for code 0 while _8nf is set.
      if (_2QD._CPd() > 0)
      {
        _p3h(_6Bf, _2QD._3fA());
      }
      ApplyUserMetadata();
      if (_8nf && signatureVersion == 0)
      {
        _p3h(_kaH, "AES256");
      }
    }
    private void ApplyUserMetadata()
    {
      var headerName = new IParseLogger();
      for (var index = 0; index < _nSB.Count; index++)
      {
        var entry = (QueryParameter) _nSB[index];
        // Each pass starts headerName again from the prefix through _9OB and appends the entry's
        // _Wkg value, so an entry key of owner produces the header name x-amz-meta-owner, with
        // _gTG as its value.
        headerName._9OB("x-amz-meta-");
        headerName._K1e(entry._Wkg());
        _p3h(headerName._3fA(), entry._gTG());
      }
    }
    protected internal void BuildRequestUrl(string bucketName, string objectName, IParseLogger url)
    {
      // _zsh is passed as useBucketHost, which decides whether the code-0 branch of BuildObjectUrl
      // may put _pwd after the bucket.
      BuildObjectUrl(bucketName, objectName, _zsh, url);
    }
    private void BuildObjectUrl(string bucketName, string objectName, bool useBucketHost, IParseLogger url)
    {
      // Provider-specific settings are checked first, each raising error 202 when empty, so
      // nothing is written to url until all of them are present.
      if (signatureVersion == _rcC && _Sq._CPd() == 0)
      {
        throw new HandshakeException(202, "The URL configuration setting must be set when the custom service provider is selected.");
      }
      if (signatureVersion == 8 && _gpe._CPd() == 0)
      {
        throw new HandshakeException(202, "The OracleNamespace configuration setting must be set before any requests can be made.");
      }
      if (signatureVersion == 10 && _55b._CPd() == 0)
      {
        throw new HandshakeException(202, "The CloudflareAccountID configuration setting must be set before any requests can be made.");
      }
      // An empty bucket name throws _cSB before either addressing mode is chosen, so path-style
      // requests need a bucket too.
      if (_ZTD(bucketName) == 0)
      {
        throw new HandshakeException(_cSB, "Virtual hosting is enabled, but no bucket name provided!");
      }
      var endpoint = new IParseLogger();
      endpoint._9OB(_r0d());
      if (UsesVirtualHosting())
      {
        var host = new IParseLogger();
        int hostStart = endpoint._j3c("://") + 3;
        host._K1e(bucketName);
        host._3Ng('.');
        // This branch applies only for code 0 with useBucketHost on, a non-empty _odH, and a
        // bucket that passes _odH._kzC; otherwise the bucket is put in front of the endpoint's own
        // host.
        if (signatureVersion == 0 & useBucketHost && _odH._CPd() > 0 && _odH._kzC(bucketName))
        {
          host._Ych();
          host._K1e(_pwd);
        }
        else
        {
          host._K1e(endpoint._Dzd(hostStart));
        }
        endpoint._M2F(0, hostStart);
        endpoint._K1e(host._3fA());
      }
      else
      {
        // In path-style addressing the bucket goes after a separating slash as the first path
        // segment.
        if (!endpoint._3n("/"))
        {
          endpoint._3Ng('/');
        }
        endpoint._xIc(bucketName);
      }
      // The trailing slash is added here so the object name below can be appended directly without
      // a separator of its own.
      if (!endpoint._3n("/"))
      {
        endpoint._3Ng('/');
      }
      url._9OB(endpoint._3fA());
      if (_ZTD(objectName) > 0)
      {
        // For codes 1, 5 and 12, or when _yne is off, the name goes through _xIc and every "%2F"
        // is then turned back into "/", so a key such as dir/file keeps its slash as a path
        // separator.
        if (signatureVersion == 5 || signatureVersion == 12 || signatureVersion == 1 || !_yne)
        {
          var encoded = new IParseLogger();
          encoded._xIc(objectName);
          encoded._bnB("%2F", "/");
          url._5cC(encoded._h0C());
        }
        else
        {
          url._xIc(objectName);
        }
      }
    }
    private void BuildEndpoint()
    {
      var endpoint = new IParseLogger();
      // A non-empty _Sq takes precedence, and the provider template below is skipped entirely.
      if (_Sq._CPd() > 0)
      {
        var start = 0;
        // Only when _Kpd is set is the scheme of the configured URL replaced with one chosen from
        // _aoG. If "://" is missing, the whole URL follows the chosen scheme.
        if (_Kpd)
        {
          start = _Sq._j3c("://");
          if (start >= 0)
          {
            start += 3;
          }
          else
          {
            start = 0;
          }
          endpoint._9OB(_aoG ? "https://" : "http://");
        }
        endpoint._K1e(_Sq._Dzd(start));
        // Every occurrence of _kT in the configured URL is replaced with the text of _s9D before
        // the result is stored through _03c.
        endpoint._bnB(_kT, _s9D._3fA());
        _03c(endpoint._3fA());
        return;
      }
      endpoint._ycg("http%s://%s%s%s%s%s", new object[]{_aoG ? "s" : "", signatureVersion == 8 ? _gpe._3fA() : "", signatureVersion == 10 ? _55b._3fA() : "", GetHostPrefix(), signatureVersion == 2 || signatureVersion == 10 ? "" : _s9D._CPd() > 0 ? _s9D._3fA() : GetDefaultRegion(), GetEndpointSuffix(signatureVersion)});
      // For code 0, when _s9D passes _YDE with "cn-", ".cn" is appended after the suffix.
      if (signatureVersion == 0 && _s9D._YDE("cn-"))
      {
        endpoint._K1e(".cn");
      }
      _03c(endpoint._3fA());
    }
    private Task WriteHeadersAsync(string objectName, string headerValue, T1 metadata)
    {
      var machine = default(WriteHeadersMachine);
      machine._ILB = AsyncTaskMethodBuilder.Create();
      machine._NYA = this;
      machine._ZQh = objectName;
      machine._YAe = headerValue;
      machine._22G = metadata;
      machine._ATd = -1;
      machine._ILB.Start(ref machine);
      return machine._ILB.Task;
    }
    private void UpdateChecksum(string algorithm, string value, PayloadHasher hasher, bool encode, IParseLogger output)
    {
      _dF(algorithm, value, hasher, _iu, false, encode, output);
    }
    private void ConfigureHttpClient()
    {
      // The transport is reset before credentials and flags are applied. Slash encoding is turned
      // on only for codes 1 and 2, and asterisk encoding for every code except 2.
      httpTransport.Reset();
      httpTransport.SetCredentials(_Owg(), _CRg(), _fNC);
      httpTransport.SetEncodeSlash(signatureVersion == 1 || signatureVersion == 2);
      httpTransport.SetEncodeAsterisk(signatureVersion != 2);
      httpTransport.SetSigningTime(_G7C);
    }
    private void ApplySubresources()
    {
      // The list is cleared and refilled with three shared names plus extra names for codes 7, 8,
      // 3 and 5, 6, 12. ParseRequestQuery writes any parameter found in this list without
      // "=value".
      _umF._1ZD();
      _umF._9eD(_1eh);
      _umF._9eD(_u9h);
      _umF._9eD(_lIH);
      switch (signatureVersion)
      {
        case 7:
        {
          _umF._9eD("extended");
          break;
        }
        case 8:
        {
          _umF._9eD("delete");
          _umF._9eD(_R9b);
          _umF._9eD("restore");
          _umF._9eD("tagging");
          _umF._9eD(_6ib);
          break;
        }
        case 3:
        {
          _umF._9eD("append");
          _umF._9eD("compliance");
          _umF._9eD("compose");
          break;
        }
        case 5:
        case 6:
        case 12:
        {
          _umF._9eD(_R9b);
          break;
        }
      }
    }
    private bool IsValidIpAddress(string address)
    {
      var splitter = new LineSplitter();
      splitter._yhD(false);
      splitter._x2D(address, ".");
      if (splitter._k7B())
      {
        var part = splitter._OEh();
        if (IsAllDigits(part) && _ZTD(part) <= 3)
        {
          if (splitter._k7B())
          {
            part = splitter._OEh();
            if (IsAllDigits(part) && _ZTD(part) <= 3)
            {
              if (splitter._k7B())
              {
                part = splitter._OEh();
                if (IsAllDigits(part) && _ZTD(part) <= 3)
                {
                  if (splitter._k7B())
                  {
                    part = splitter._OEh();
                    if (IsAllDigits(part) && _ZTD(part) <= 3)
                    {
                      if (splitter._k7B())
                      {
                        return false;
                      }
                      return true;
                    }
                  }
                }
              }
            }
          }
        }
      }
      return false;
    }
    private bool IsAllDigits(string text)
    {
      // Empty text returns false, and only ASCII 0 to 9 count, so a sign, space or any other
      // character makes the result false.
      if (_ZTD(text) == 0)
      {
        return false;
      }
      for (var index = 0; index < _ZTD(text); index++)
      {
        var character = text[index];
        if (character < '0' || character > '9')
        {
          return false;
        }
      }
      return true;
    }
    private Task WaitBeforeRetryAsync(int attempt)
    {
      var machine = default(RetryWaitMachine);
      machine._LhD = AsyncTaskMethodBuilder.Create();
      machine._qbH = this;
      machine._SZE = attempt;
      machine._SrE = -1;
      machine._LhD.Start(ref machine);
      return machine._LhD.Task;
    }
    private Task SendRequestAsync(string method, string resource, int status, bool flag, ObjectList parts, IParseLogger output)
    {
      var machine = default(SendRequestMachine);
      machine._ANH = AsyncTaskMethodBuilder.Create();
      machine._kWC = this;
      machine._bvF = method;
      machine._yQf = resource;
      machine._8Ef = status;
      machine._R6h = flag;
      machine._Jrg = parts;
      machine._UEH = output;
      machine._pzG = -1;
      machine._ANH.Start(ref machine);
      return machine._ANH.Task;
    }
    private Task SignRequestAsync(string url)
    {
      var machine = default(SignRequestMachine);
      machine._IvF = AsyncTaskMethodBuilder.Create();
      machine._jHA = this;
      machine._Imb = url;
      machine._Cad = -1;
      machine._IvF.Start(ref machine);
      return machine._IvF.Task;
    }
    private void ResetClients()
    {
      _voA._GId();
      httpTransport.ClearProfileFields();
    }
    private Task ResolveRegionAsync()
    {
      var machine = default(ResolveRegionMachine);
      machine._nCh = AsyncTaskMethodBuilder.Create();
      machine._gOg = this;
      machine._ZZD = -1;
      machine._nCh.Start(ref machine);
      return machine._nCh.Task;
    }
    public Task MultipartUploadAsync(int partCount, long offset, long length, AclSettings acl, EncryptionSettings encryption, IParseLogger uploadId, long[] partOffsets, IParseLogger etags, IParseLogger objectName, IParseLogger bucketName, long[] partLengths)
    {
      var machine = default(MultipartUploadMachine);
      machine._Gre = AsyncTaskMethodBuilder.Create();
      machine._aAH = partCount;
      machine._Cgd = offset;
      machine._IBG = length;
      machine._QKC = acl;
      machine._7Sc = encryption;
      machine._FwC = uploadId;
      machine._GBf = partOffsets;
      machine._Ihf = etags;
      machine._EqA = objectName;
      machine._iah = bucketName;
      machine._oAF = partLengths;
      machine._KGE = -1;
      machine._Gre.Start(ref machine);
      return machine._Gre.Task;
    }
    public Task CompleteUploadAsync()
    {
      var machine = default(CompleteUploadMachine);
      machine._QnD = AsyncTaskMethodBuilder.Create();
      machine._47A = this;
      machine._LFB = -1;
      machine._QnD.Start(ref machine);
      return machine._QnD.Task;
    }
    public Task ReadResponseAsync()
    {
      var machine = default(AssumeRoleStateMachine);
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    public Task ValidateResponseAsync()
    {
      var machine = default(AssumeRoleWithSamlStateMachine);
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    private Task ProcessErrorAsync()
    {
      var machine = default(ProcessErrorMachine);
      machine._S1e = AsyncTaskMethodBuilder.Create();
      machine._bZC = this;
      machine._AKh = -1;
      machine._S1e.Start(ref machine);
      return machine._S1e.Task;
    }
    private Task SendWithRetryAsync(string method, string objectName, string contentType, T0 fields)
    {
      var machine = default(SendWithRetryMachine);
      machine._Vhb = AsyncTaskMethodBuilder.Create();
      machine._yDe = this;
      machine._zCG = method;
      machine._8b = objectName;
      machine._biA = contentType;
      machine._UrF = fields;
      machine._LMc = -1;
      machine._Vhb.Start(ref machine);
      return machine._Vhb.Task;
    }
    private void CopyMetadataHeaders()
    {
      var headers = _uae();
      for (var index = 0; index < headers.Count; index++)
      {
        var header = (Header) headers[index];
        var name = header._z4b();
        // _Zec is given the prefix length, 11 for "x-amz-meta-" and 12 for "x-goog-meta-". A zero
        // result selects the header, which is then passed with its _Z0F value to _f2C.
        if (_Zec("x-amz-meta-", name, 11) == 0 || _Zec("x-goog-meta-", name, 12) == 0)
        {
          _f2C(name, header._Z0F());
        }
      }
    }
    private Task GetObjectStreamAsync(string objectName, bool flag)
    {
      var machine = default(GetObjectStreamMachine);
      machine._NHA = AsyncTaskMethodBuilder.Create();
      machine._qje = this;
      machine._OaD = objectName;
      machine._pWC = flag;
      machine._0Hf = -1;
      machine._NHA.Start(ref machine);
      return machine._NHA.Task;
    }
    private Task PopulateRequestAsync(string objectName, T1 metadata)
    {
      var machine = default(PopulateRequestMachine);
      machine._ZCE = AsyncTaskMethodBuilder.Create();
      machine._l3C = this;
      machine._UCG = objectName;
      machine._PRd = metadata;
      machine._F0d = -1;
      machine._ZCE.Start(ref machine);
      return machine._ZCE.Task;
    }
    private void SetCommonHeaders(string objectName, string headerValue, T1 metadata)
    {
      // The delete-marker flag is true only when _jxh returns 0 when comparing "true" with that
      // response header.
      metadata._WNf(_jxh("true", _szB("x-amz-delete-marker")) == 0);
      metadata._0ie(_szB(_aE));
      metadata._miE(_szB(_kfB));
      metadata._YTH(objectName);
      metadata._BqF(_Erf(_szB(_r9)));
      // Code 2 reads the storage class from its own header name and every other code reads it from
      // _ceA.
      metadata._Lp(_szB(signatureVersion != 2 ? _ceA : "x-goog-storage-class"));
      // A non-empty headerValue takes precedence over the _wOb response header.
      metadata._CZA(_ZTD(headerValue) == 0 ? _szB(_wOb) : headerValue);
      // This check runs after _Lp, so if the storage class read above comes back empty through
      // _G9h, STANDARD is stored instead.
      if (_ZTD(metadata._G9h()) == 0)
      {
        metadata._Lp("STANDARD");
      }
    }
    private Task SendPartsAsync(ObjectList parts, bool flag)
    {
      var machine = default(SendPartsMachine);
      machine._g1g = AsyncTaskMethodBuilder.Create();
      machine._aSg = this;
      machine._uFd = parts;
      machine._tbG = flag;
      machine._3Vc = -1;
      machine._g1g.Start(ref machine);
      return machine._g1g.Task;
    }
    private Task PresignUrlAsync(string method, string objectName, string first, string second, T2 error)
    {
      var machine = default(PresignUrlMachine);
      machine._JIA = AsyncTaskMethodBuilder.Create();
      machine._fXd = this;
      machine._IVC = method;
      machine._uAA = objectName;
      machine._UJG = first;
      machine._KAE = second;
      machine._k7G = error;
      machine._T7f = -1;
      machine._JIA.Start(ref machine);
      return machine._JIA.Task;
    }
    private Task ReadRangeAsync(string objectName, long offset)
    {
      var machine = default(ReadRangeMachine);
      machine._PME = AsyncTaskMethodBuilder.Create();
      machine._cnf = this;
      machine._6S = objectName;
      machine._JQ = offset;
      machine._nFB = -1;
      machine._PME.Start(ref machine);
      return machine._PME.Task;
    }
    protected internal Task ListPartsAsync(string uploadId, int marker, bool flag)
    {
      var machine = default(ListPartsMachine);
      machine._LMF = AsyncTaskMethodBuilder.Create();
      machine._mvd = this;
      machine._vuh = uploadId;
      machine._JEc = marker;
      machine._tjE = flag;
      machine._0Eh = -1;
      machine._LMF.Start(ref machine);
      return machine._LMF.Task;
    }
    protected internal void EnsureBucketSet()
    {
      if (_odH._CPd() == 0)
      {
        throw new HandshakeException(_Cgg, "Bucket must be set before attempting this action.");
      }
    }
    protected internal override Task ComputeHashAsync(PayloadHasher hasher, long length)
    {
      var machine = default(ComputeHashMachine);
      machine._vge = AsyncTaskMethodBuilder.Create();
      machine._2yE = this;
      machine._yQH = hasher;
      machine._uUF = -1;
      machine._vge.Start(ref machine);
      return machine._vge.Task;
    }
    private string GetEndpointHost()
    {
      if (signatureVersion == 2)
      {
        return _Tmc;
      }
      return _b8c;
    }
    public Task GetBucketLocationAsync(string bucketName)
    {
      var machine = default(BucketLocationMachine);
      machine._OzC = AsyncTaskMethodBuilder.Create();
      machine._Pzc = this;
      machine._zff = bucketName;
      machine._bVg = -1;
      machine._OzC.Start(ref machine);
      return machine._OzC.Task;
    }
    public void ResetSession()
    {
      _H4f();
    }
    private void ApplyQueryParameters(bool skipExisting)
    {
      for (var index = 0; index < _fgD.Count; index++)
      {
        var entry = (HeaderEntry) _fgD[index];
        // With skipExisting set, an entry whose name _9th finds in _PMf is left alone; otherwise
        // each entry is passed to _bHG.
        if (!skipExisting || !_9th(_PMf, entry._YXC()))
        {
          _bHG(entry._YXC(), entry._gMf());
        }
      }
    }
    private void ParseRequestQuery(string url, IParseLogger result)
    {
      result._9OB(url);
      result._8JH();
      // When a '?' is present, the text after it is split on "&", and result is cut back to the
      // part before it; the final loop then rebuilds the query only from _PMf.
      var queryStart = result._dpc('?');
      if (queryStart > -1)
      {
        var pairs = new CertificateListBuilder();
        _Ptf(result._Dzd(queryStart + 1), "&", pairs);
        result._M2F(0, queryStart);
        var name = new IParseLogger();
        var value = new IParseLogger();
        for (var index = 0; index < pairs._J5c(); index++)
        {
          name._9OB(pairs._XaG(index));
          var separator = name._dpc('=');
          // Three cases arise: "a" and "a=" give name a with an empty value, "=x" has its
          // separator at 0 and is skipped, and "a=b" gives name a with value b.
          if (separator < 0 || separator >= name._CPd() - 1)
          {
            value._GId();
            if (separator > 0)
            {
              name._M2F(0, separator);
            }
          }
          else
          {
            if (separator <= 0)
            {
              continue;
            }
            value._9OB(name._Dzd(separator + 1));
            name._M2F(0, separator);
          }
          _bHG(name._3fA(), value._3fA());
        }
      }
      // For code 1 only, "%7E" in the _4rd parameter's value is turned back into "~" before the
      // query is rebuilt.
      if (signatureVersion == 1)
      {
        var position = _6gG(_PMf, _4rd);
        if (position > -1)
        {
          var entry = (HeaderEntry) _PMf[position];
          var decoded = new IParseLogger();
          decoded._9OB(entry._gMf());
          decoded._bnB("%7E", "~");
          entry._n6F(decoded._3fA());
        }
      }
      for (var index = 0; index < _PMf.Count; index++)
      {
        var parameter = (HeaderEntry) _PMf[index];
        // The first parameter gets '?' and later ones get '&'. For code 3, for example, append is
        // written bare as "?append" because it is in the subresource list, while a parameter p
        // with value 5 becomes "&p=5".
        result._3Ng(index > 0 ? '&' : '?');
        result._xIc(parameter._YXC());
        if (_umF._Mlh(parameter._YXC()) < 0)
        {
          result._3Ng('=');
          result._xIc(parameter._gMf());
        }
      }
    }
    private void UpdateContentHash(byte[] data, int length)
    {
      // Only when isOpen is set is an MD5 of the first length bytes formatted into _3oE, with the
      // encode flag on, and sent as the _Zu header.
      if (isOpen)
      {
        var hasher = new PayloadHasher();
        hasher._brh(data, length);
        UpdateChecksum("md5", "", hasher, true, _3oE);
        _p3h(_Zu, _3oE._3fA());
      }
      // The SHA-256 hex is computed only when resourceBuffer is empty, so a value already there is
      // reused. Either way, that buffer is sent as the _JIg header on every call.
      if (resourceBuffer._CPd() == 0)
      {
        var payload = new IParseLogger();
        payload._gxE(data, length);
        AwsRequestSigner.AppendSha256Hex(payload, resourceBuffer);
      }
      _p3h(_JIg, resourceBuffer._3fA());
    }
    private Task ComputeMd5Async()
    {
      var machine = default(ComputeMd5Machine);
      machine._xBG = AsyncTaskMethodBuilder.Create();
      machine._1De = this;
      machine._7AA = -1;
      machine._xBG.Start(ref machine);
      return machine._xBG.Task;
    }
    private void ResolveRegion(string url, IParseLogger region)
    {
      // Code 10 always signs with "auto", whatever the URL or _s9D hold.
      if (signatureVersion == 10)
      {
        region._9OB("auto");
        return;
      }
      // A non-empty _s9D is used as-is unless _5tF is set, which forces detection from the URL
      // below.
      if (!_5tF && _s9D._CPd() > 0)
      {
        region._9OB(_s9D._3fA());
        return;
      }
      var host = new IParseLogger();
      // Code 2, and the _rcC code when _Sq contains _kT, return _s9D's text directly and skip the
      // fallback and the check at the end.
      if (signatureVersion == 2 || signatureVersion == _rcC && _Sq._ojF(_kT))
      {
        region._9OB(_s9D._3fA());
        return;
      }
      host._9OB(url);
      host._Ych();
      var position = host._j3c("://");
      if (position >= 0)
      {
        host._MlC(position + 3);
      }
      region._GId();
      if (host._ojF(_pwd))
      {
        region._9OB(_s9D._CPd() > 0 ? _s9D._3fA() : _dEC);
        return;
      }
      // These hosts carry no region of their own, so the current code's default region is used.
      if (host._ojF("s3.amazonaws.com") || host._ojF("s3.wasabisys.com"))
      {
        region._9OB(GetDefaultRegion());
        return;
      }
      // With virtual hosting and a non-empty _odH, the bucket and the dot that follows it are
      // removed, but only when a dot comes directly after the bucket text.
      if (UsesVirtualHosting() && _odH._CPd() > 0)
      {
        position = host._j3c(_odH._3fA());
        if (position >= 0 && host._wud(position + _odH._CPd()) == '.')
        {
          host._MlC(position + _odH._CPd() + 1);
        }
      }
      if (signatureVersion == 0)
      {
        // hostName is host cut at its first '/', so only the host is searched. The forms are tried
        // from most to least specific because "s3-" also occurs inside "s3-fips-" and similar
        // forms; for example "s3-fips.us-east-1..." must drop 8 characters, not 3.
        var hostName = new IParseLogger();
        hostName._LGf(host);
        position = hostName._j3c("/");
        if (position > 0)
        {
          hostName._M2F(0, position);
        }
        if ((position = hostName._j3c("s3.dualstack.")) >= 0)
        {
          host._MlC(position + 13);
        }
        else if ((position = hostName._j3c("s3-accesspoint.")) >= 0)
        {
          host._MlC(position + 15);
        }
        else if ((position = hostName._j3c("s3-website-")) >= 0)
        {
          host._MlC(position + 11);
        }
        else if ((position = hostName._j3c("s3-website.")) >= 0)
        {
          host._MlC(position + 11);
        }
        else if ((position = hostName._j3c("s3-fips-")) >= 0)
        {
          host._MlC(position + 8);
        }
        else if ((position = hostName._j3c("s3-fips.")) >= 0)
        {
          host._MlC(position + 8);
        }
        else if ((position = hostName._j3c("s3-")) >= 0)
        {
          host._MlC(position + 3);
        }
      }
      // The provider's host prefix is removed next; for example, after "s3." is dropped,
      // "us-west-2.amazonaws.com/key" is left.
      if (_ZTD(GetHostPrefix()) > 0)
      {
        if ((position = host._j3c(GetHostPrefix())) >= 0)
        {
          host._MlC(position + _ZTD(GetHostPrefix()));
        }
      }
      // Text before the suffix becomes the region, here us-west-2. Position has to be greater than
      // 0, so a host that begins with the suffix gives no region; for code 0 a region passing _kzC
      // with "external-1" is replaced by _dEC.
      if (_ZTD(GetEndpointSuffix(signatureVersion)) > 0 && (position = host._j3c(GetEndpointSuffix(signatureVersion))) > 0)
      {
        host._M2F(0, position);
        region._9OB(host._3fA());
        if (signatureVersion == 0 && region._kzC("external-1"))
        {
          region._9OB(_dEC);
        }
      }
      else
      {
        // Without a known suffix, "s3." is dropped and the first label is taken only if the host
        // has more than one dot, so "s3.eu-1.example.net" gives eu-1 while "example.net" gives
        // nothing.
        if ((position = host._j3c("s3.")) >= 0)
        {
          host._MlC(position + 3);
        }
        position = host._dpc('.');
        if (position >= 0 && position != host._2Lc('.'))
        {
          host._M2F(0, position);
          region._9OB(host._3fA());
        }
      }
      if (region._CPd() == 0)
      {
        // An empty result falls back to _s9D and then to the default region. Code 255's default is
        // empty, so the throw below is reached when nothing else supplied a region.
        region._9OB(_s9D._CPd() > 0 ? _s9D._3fA() : GetDefaultRegion());
      }
      if (region._CPd() == 0)
      {
        throw new HandshakeException(202, "Unable to detect region string to use for signature calculation; please set the Region property.");
      }
    }
  }
  #pragma warning restore
}
