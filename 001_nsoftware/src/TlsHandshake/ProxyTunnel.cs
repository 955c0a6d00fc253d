/*
 * Holds the connection and TLS settings for one tunneled socket session and passes socket-level
 * settings on to an inner TcpClientSocket transport. The constructors register the owner's event
 * interfaces through SetOwner and wrap an optional existing socket in a new transport. Reset5
 * returns the connection and TLS fields to their start-up values. Most accessors are plain field
 * reads and writes, but those for blocking, keep-alive, IP version and attempt interval read and
 * write Transport2 directly. Setters guarded by state lock syncRoot and check the state field
 * before acting, and OnGuiAvailable disposes the transport and credential before calling the base.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace TlsHandshake
{
  internal partial class ProxyTunnel
    : ExpectSession, ISslEvents
  {
    #region Error Codes
    /// <summary>
    /// Numeric codes carried by MailException. Within this class, InvalidStateErrorCode (211),
    /// ActionWhileConnectedErrorCode (212), NoPrivateKeyErrorCode (223) and NoCertificateErrorCode
    /// (281) are thrown. OnTimeoutChanged passes any positive code it receives on to ReportError.
    /// </summary>
    public const int RemotePortErrorCode = 100;
    public const int RemoteHostErrorCode = 101;
    public const int portSmtp = 102;
    public const int ErrorCode104 = 104;
    public const int LocalPortErrorCode = 106;
    public const int LocalHostErrorCode = 107;
    public const int ErrorCode109 = 109;
    public const int ErrorCode112 = 112;
    public const int ErrorCode113 = 113;
    public const int ErrorCode116 = 116;
    public const int ErrorCode117 = 117;
    public const int ErrorCode135 = 135;
    public const int ErrorCode143 = 143;
    public const int InvalidStateErrorCode = 211;
    public const int ActionWhileConnectedErrorCode = 212;
    public const int NoPrivateKeyErrorCode = 223;
    public const int ErrorCode276 = 276;
    public const int NoCertificateErrorCode = 281;
    public const int ErrorCode282 = 282;
    public const int ErrorCode1000 = 1000;
    public const int ErrorCode1105 = 1105;
    public const int ErrorCode1117 = 1117;
    public const int ErrorCode1118 = 1118;
    public const int ErrorCode1120 = 1120;
    public const int ErrorCode13001 = 13001;
    public const int ErrorCode13003 = 13003;
    public const int ErrorCode32000 = 32000;
    public const int FirewallErrorCode = 118;
    #endregion

    #region Public Control Props Values

    public const int ProtocolNone = 0;
    public const int ProtocolOption1 = 1;
    public const int ProtocolOption2 = 2;
    public const int ProtocolOption3 = 3;
    public const int ProtocolOption4 = 4;
    public const int ProtocolOption5 = 5;
    public const int ProtocolOption8 = 8;
    public const int ProtocolOption11 = 11;
    
    public const int ReplyMode0 = 0;
	  public const int ReplyMode1 = 1;
	  public const int ReplyMode2 = 2;
	  public const int ReplyMode10 = 10;
	  public const int ReplyMode7 = 7;
    public const int verbosity = 0;
	  public const int VerbosityLevel1 = 1;
	  public const int VerbosityLevel2 = 2;
	  public const int VerbosityLevel3 = 3;
    #endregion

    #region Protected Control Props Values

    public const int ComponentId = 42;
    #endregion
    
    #region Config Values  

    private const byte OptionByte1 = 1; 
    private const byte OptionByte3 = 3; 
    private const byte OptionByte4 = 4; 
    #endregion
    
    #region Private Control Values

    private const int levelNone = 0;
    private const int level1 = 1;
    private const int level2 = 2;
    private const int level3 = 3;
    
    private const int Step0 = 0; 
    private const int Step1 = 1; 
    private const int Step2 = 2; 
    private const int Step3 = 3; 
    private const int Step4 = 4;
    
    private const int Policy0 = 0;
    private const int Policy1 = 1;
    private const int Policy2 = 2;
    private const int Policy3 = 3;
    private const int Policy4 = 4;
    private const int Policy5 = 5;
    private const int Policy6 = 6;
    
    private const int Kind0 = 0;
	  private const int Kind1 = 1;
	  private const int Kind2 = 2;
	  private const int Kind3 = 3;
	  private const int Kind4 = 4;
	  private const int Kind5 = 5;
	  private const int Kind6 = 6;
	  private const int Kind7 = 7;
    
    private const int Flag1 = 1;
    private const int Flag2 = 2;

    #endregion
    
    #region Config Values (private)   

    private const int ConfigValue90 = 90; 
    #endregion

    #region Private Control Fields

    /// <summary>
    /// Connection state read by the guarded setters. SetSocket needs 0, SetLocked needs 0 or 3,
    /// SetIpVersion refuses 1 and 2, and SetVerified passes its flag to the transport only in state
    /// 2.
    /// </summary>
    private int state;
    private int pendingState;
    private int handshakeStage;
    /// <summary>
    /// Flag reported by IsVerified and written by SetVerified.
    /// </summary>
    private bool internalSecurity;
    private int localPort;

    protected internal int ConnectionState;
    protected internal bool RenegotiationPending;
    /// <summary>
    /// Transport created in the constructor. Many accessors call it with no null check, so it must
    /// be non-null whenever they are used. Reset5 keeps the same instance.
    /// </summary>
    protected internal TcpClientSocket Transport2;
    private NtlmContext SessionInfo;
    /// <summary>
    /// UseSigning is switched on by the constructor only on newer Windows versions, and Reset5 sets
    /// it back to false.
    /// </summary>
    protected internal bool UseSealing;
    protected internal bool UseSigning;
    protected internal int SecurityFlags;
    protected internal bool AllowDelegation;
    protected internal int defaultMode;
    private bool isBuffered;
    private int readCount;
    private int writeCount;
    private bool isReading;
    private bool isLocked;
    /// <summary>
    /// Built in the constructor and set to null by OnGuiAvailable after the synchronous connect
    /// call.
    /// </summary>
    private ConnectionOperation Watchdog;
    private bool isDirty;
    private Common.StreamAdapter ClientConfig;
    private bool hasCachedValue;
    private bool isClosed;
    private bool isShutdown;
    private int cachedValue;
    private int maxRetries;
    internal int certChainDepth;
    internal int auxCounter;
    private bool isVerified;
    /// <summary>
    /// Disposed by OnGuiAvailable, but only when it implements IDisposable.
    /// </summary>
    private object serverCredential;
    private int activeCallbacks;
    private Certificate2 ClientCertificate2;
    private ConnectionSettings3 CertValidator;
    private object sessionObject;
    private bool allowTls13;
    private bool requireClientCert;
    private bool isDefaultCert;
    private Certificate2 ServerCertificate2;
    protected internal Certificate2 ServerCertificate;
    protected internal Certificate2 ClientCertificate;
    protected internal int SslProvider;
    private bool tls13Enabled;
    protected internal int HandshakeState;
    private bool useCompression;
    private bool useSessionCache;
    private bool allowSslv3;
    private bool useInternalAPI;
    /// <summary>
    /// Owner and EventSink are filled in by SetOwner, each only when the owner implements the
    /// matching interface, and ClearOwner sets both to null.
    /// </summary>
    private ISslEvents Owner;
    private string sessionId;
    private ILineEvents EventSink;
    public bool logEnabled;
    public int sessionTimeout;
    private int cacheHits;
    private int cacheMisses;
    private bool isSuspended;
    private bool isFlagged;

    /// <summary>
    /// Completed at most once. OnTimeoutChanged takes it out atomically and leaves null behind, and
    /// Reset5 does not recreate it.
    /// </summary>
    protected System.Threading.Tasks.TaskCompletionSource<int> pendingCompletion = new System.Threading.Tasks.TaskCompletionSource<int>();
    private string httpVersion = "HTTP/1.1";
    private bool keepAlive = true;
    private byte[] outboundData = LicenseChecker.Empty;
    private int maxFragmentSize = 2048;
    private string remoteAddress = "";
    protected internal string LocalHost = "";
    private string pendingLogMessage = "";
    protected internal string ServiceName = "";
    private bool mutualAuth = true;
    private string errorMessage = "";
    protected internal FirewallSettings Proxy = new FirewallSettings();
    private byte[] payload = LicenseChecker.Empty;
    private byte[] writeBuffer = LicenseChecker.Empty;
    private DigestAuthenticator cookieJar = new DigestAuthenticator();
    private string lastError = "";
    private ByteBuffer sendLog = new ByteBuffer();
    private ByteBuffer receiveLog = new ByteBuffer();
    private byte[] pendingData = LicenseChecker.Empty;
    protected internal bool useBlocking = true;
    private bool autoHandshake = true;
    internal int timeout = 40;
    public string allowedHosts = "*";
    /// <summary>
    /// Bit mask stored by SetSslOptions. Reset5 sets the same start value again.
    /// </summary>
    public int EnabledProtocols = 4032;
    public int receiveBufferSize = 2048;
    /// <summary>
    /// Comma-separated algorithm list. Its setter stores the value verbatim with no parsing or
    /// validation, as the other list setters here do.
    /// </summary>
    private string signatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
    private string keyExchangeGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
    private string clientCertPath = "";
    private string clientKeyPath = "";
    private string clientKeyPassword = "";
    private string serverNameIndication = "";
    private byte[] extraData = LicenseChecker.Empty;
    private string proxyHost = "";
    private ModeOptions credentials = new ModeOptions();
    private string signatureSchemes = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
    private string supportedGroups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192,x25519_mlkem_768,secp256r1_mlkem_768,secp384r1_mlkem_1024,mlkem_512,mlkem_768,mlkem_1024";
    private string ffdheGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
    public string providerName = "*";
    /// <summary>
    /// IsIpv6Enabled treats 3 as the off value, and any other value, 0 included, reports enabled.
    /// </summary>
    private int ipVersion = 3;
    /// <summary>
    /// Derived from ipVersion by UpdateIpVersionEffective, with 0 mapped to 1.
    /// </summary>
    protected internal int SecurityMode = 3;
    private bool useSni = true;
    private bool allowTlsv1 = true;
    private bool useServerName = true;
    private bool useExtendedMasterSecret = true;
    private string serverAddress = "";
    protected internal string clientName = "";
    protected internal bool useProxyConfig = true;
    private bool allowRenegotiation = true;
    private bool verifyPeer = true;
    protected internal string caFile = "";
    private ByteBuffer traceBuffer = new ByteBuffer();
    private string encodingName = "UTF-8";
    /// <summary>
    /// Semicolon-separated list of candidate CA bundle file paths.
    /// </summary>
    private string caBundlePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
    private bool checkRevocation = true;

    #endregion

    #region Construction

    /// <summary>
    /// Builds a tunnel with no existing socket by chaining to the three-argument constructor with a
    /// null Socket.
    /// </summary>
    public ProxyTunnel(object owner, object context)
      : this(owner, (Socket)null, context)
    {
    }

    /// <summary>
    /// Passes context to the base and registers the owner's interfaces. It then wraps socket in a
    /// new TcpClientSocket. When a socket is given, its remote address is stored in remoteAddress
    /// and the port from NetworkHelpers.GetRemotePort is stored in localPort.
    /// </summary>
    public ProxyTunnel(object owner, Socket socket, object context)
      : base(context)
    {
      SetOwner(owner);
      ipVersion = 3;
      Watchdog = new ConnectionOperation(this);
      Transport2 = new TcpClientSocket(this, socket, context);
      if (socket != null)
      {
        remoteAddress = NetworkHelpers.GetRemoteAddressString(socket);
        localPort = NetworkHelpers.GetRemotePort(socket);
      }
      // UseSigning is set only on Windows NT-family systems with a version above 6.0. For example,
      // 6.1 (minor 1 > 0) and 10.0 (major 10 > 6) qualify, while 6.0 does not.
      if (Environment.OSVersion.Platform == PlatformID.Win32NT)
      {
        if (Environment.OSVersion.Version.Major > 6 || (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor > 0))
        {
          UseSigning = true;
        }
      }
    }

    /// <summary>
    /// Resets the fields to their start-up values but keeps the current Transport2, Watchdog and
    /// pendingCompletion objects. Unlike the constructor, it clears UseSigning whatever the
    /// platform. It leaves verifyPeer, proxyHost, credentials, logEnabled and sessionTimeout
    /// unchanged.
    /// </summary>
    protected internal virtual void Reset5()
    {
      state = 0;
      pendingState = 0;
      handshakeStage = 0;
      keepAlive = true;
      outboundData = LicenseChecker.Empty;
      maxFragmentSize = 2048;
      internalSecurity = false;
      localPort = 0;
      remoteAddress = "";
      ConnectionState = 0;
      LocalHost = "";
      RenegotiationPending = false;
      pendingLogMessage = "";
      SetTimeout8(60);
      ServiceName = "";
      SessionInfo = null;
      mutualAuth = true;
      UseSealing = false;
      UseSigning = false;
      defaultMode = 0;
      errorMessage = "";
      // New collaborator objects are created here rather than cleared, so references handed out
      // earlier keep their old contents.
      Proxy = new FirewallSettings();
      payload = LicenseChecker.Empty;
      isBuffered = false;
      writeBuffer = LicenseChecker.Empty;
      cookieJar = new DigestAuthenticator();
      lastError = "";
      sendLog = new ByteBuffer();
      receiveLog = new ByteBuffer();
      readCount = 0;
      writeCount = 0;
      isReading = false;
      pendingData = LicenseChecker.Empty;
      isLocked = false;
      isDirty = false;
      ClientConfig = null;
      useBlocking = true;
      autoHandshake = true;
      hasCachedValue = false;
      isClosed = false;
      isShutdown = false;
      cachedValue = 0;
      maxRetries = 0;
      BufferTimeout = 0;
      LastBufferTicks = 0L;
      timeout = 40;
      certChainDepth = 0;
      auxCounter = 0;
      isVerified = false;
      serverCredential = null;
      allowedHosts = "*";
      EnabledProtocols = 4032;
      receiveBufferSize = 2048;
      ClientCertificate2 = null;
      CertValidator = null;
      sessionObject = null;
      signatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
      keyExchangeGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
      clientCertPath = "";
      clientKeyPath = "";
      clientKeyPassword = "";
      serverNameIndication = "";
      allowTls13 = false;
      requireClientCert = false;
      isDefaultCert = false;
      signatureSchemes = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
      supportedGroups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192,x25519_mlkem_768,secp256r1_mlkem_768,secp384r1_mlkem_1024,mlkem_512,mlkem_768,mlkem_1024";
      ffdheGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
      providerName = "*";
      ServerCertificate2 = null;
      ServerCertificate = null;
      ClientCertificate = null;
      HandshakeState = 0;
      ipVersion = 3;
      SecurityMode = 3;
      useSni = true;
      useCompression = false;
      useSessionCache = false;
      allowSslv3 = false;
      allowTlsv1 = true;
      useInternalAPI = false;
      useServerName = true;
      useExtendedMasterSecret = true;
      serverAddress = "";
      clientName = "";
      sessionId = null;
      useProxyConfig = true;
      allowRenegotiation = true;
      caFile = "";
      cacheHits = 0;
      cacheMisses = 0;
      traceBuffer = new ByteBuffer();
      encodingName = "UTF-8";
      caBundlePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
      isFlagged = false;
    }

    /// <summary>
    /// The base handler sees the change first, and then the transport receives the same event
    /// object if it exists.
    /// </summary>
    public override void OnStateChanged2(object e)
    {
      base.OnStateChanged2(e);
      if (Transport2 != null)
      {
        Transport2.OnStateChanged2(e);
      }
    }

    /// <summary>
    /// An owner may implement either interface, both or neither. Each interface it matches replaces
    /// the stored reference, and a reference whose interface it does not match is left as it was.
    /// </summary>
    public virtual void SetOwner(object e)
    {
      if (e is ILineEvents)
      {
        EventSink = (ILineEvents)e;
      }
      if (e is ISslEvents)
      {
        Owner = (ISslEvents)e;
      }
    }

    public virtual void ClearOwner()
    {
      EventSink = null;
      Owner = null;
    }

    /// <summary>
    /// When e is true and the object is not disposed, it runs ConnectInternalAsync(false, false)
    /// synchronously and ignores any exception so teardown goes on, then drops the watchdog.
    /// Whatever e is, the transport and any disposable server credential are then disposed, and the
    /// base handler runs last.
    /// </summary>
    public override void OnGuiAvailable(bool e)
    {
      if (e && !IsDisposed)
      {
        try
        {
          Common.SyncExtensions.WaitSync(ConnectInternalAsync(false, false));
        }
        catch (Exception)
        {
        }
        Watchdog = null;
      }
      if (Transport2 != null)
      {
        ((IDisposable)Transport2).Dispose();
      }
      if (serverCredential is IDisposable)
      {
        ((IDisposable)serverCredential).Dispose();
      }
      base.OnGuiAvailable(e);
    }

    #endregion

    #region Protected Control Jumpers

    /// <summary>
    /// Interlocked.Exchange takes the pending completion and stores null. Only the first call
    /// therefore completes it with 0, which matters because a second SetResult on the same source
    /// would throw. A positive errorCode is then reported as a MailException with an empty message,
    /// and zero or negative codes report nothing.
    /// </summary>
    protected override void OnTimeoutChanged(int errorCode)
    {
      var completion = System.Threading.Interlocked.Exchange(ref pendingCompletion, null);
      if (completion != null)
        completion.SetResult(0);

      if (errorCode > 0)
        ReportError(new MailException(errorCode, ""));
    }

    #endregion

    public void SetFlagged(bool e) { isFlagged = e; }

    public bool IsFlagged() { return isFlagged; }

    public void SetAutoHandshake(bool e) { autoHandshake = e; }

    public bool GetAutoHandshake() { return autoHandshake; }

    public void SetClientKeyPath(string e) { clientKeyPath = e; }

    public string GetClientKeyPath() { return clientKeyPath; }

    public bool GetRequireClientCert() { return requireClientCert; }

    public void SetRequireClientCert(bool e) { requireClientCert = e; }

    /// <summary>
    /// Reads the id through SessionInfo, so SessionInfo must be set when this is called. The
    /// sessionId field is not consulted.
    /// </summary>
    public string GetSessionId() { return SessionInfo.GetSessionId(); }

    public int GetSessionTimeout() { return sessionTimeout; }

    /// <summary>
    /// Returns true only when the entry's key is one of the seven SSLNegotiated names listed, such
    /// as SSLNegotiatedCipher. Each comparison goes through ConfigEntry.KeyEquals.
    /// </summary>
    private bool HasSslNegotiationInfo(ConfigEntry e)
    {
      if ((e.KeyEquals("SSLNegotiatedVersion")
        || e.KeyEquals("SSLNegotiatedCipher")
        || e.KeyEquals("SSLNegotiatedCipherEncAlg")
        || e.KeyEquals("SSLNegotiatedCipherSuite")
        || e.KeyEquals("SSLNegotiatedKeySize")
        || e.KeyEquals("SSLNegotiatedKeyExchange")
        || e.KeyEquals("SSLNegotiatedKeyExchangeSize")))
      {
          return true;
      }
      return false;
    }

    /// <summary>
    /// Returns the transport's saved-state table, or null when no transport exists.
    /// </summary>
    System.Collections.Hashtable GetStatistics()
    {
      if (Transport2 != null)
      {
        return this.Transport2.GetSavedState();
      }
      return null;
    }

    /// <summary>
    /// This and the next three accessors keep no local copy: they read and write the transport's
    /// blocking and delayed-use settings directly.
    /// </summary>
    internal void SetFlag(bool e){Transport2.SetBlocking(e);}
    
    internal bool IsFlagSet(){return Transport2.GetBlocking();}
    
    internal bool HasPendingFlag(){return Transport2.GetUseDelayed();}
    
    internal void SetPendingFlag(bool e){Transport2.SetUseDelayed(e);}

    /// <summary>
    /// Copies the two arguments into the transport's PollInterval and ReadTimeout. It does nothing
    /// when Transport2 is null.
    /// </summary>
    internal void SetPorts(int pollInterval, int readTimeout)
    {
      if (Transport2 != null)
      {
        Transport2.PollInterval = pollInterval;
        Transport2.ReadTimeout = readTimeout;
      }
    }
    /// <summary>
    /// Both byte counters are read from the transport, which receives the reset argument unchanged.
    /// </summary>
    public long GetBytesSent(bool reset){return Transport2.ReadBytesSent(reset);}

    public long GetBytesReceived(bool reset){return Transport2.ReadBytesReceived(reset);}

    public virtual void SetRetryCount2(int value){maxRetries = value;}

    public virtual int GetRetryCount2(){return maxRetries;}

    public virtual void SetKeepAlive(bool value){Transport2.SetKeepAlive(value);}

    public virtual bool GetKeepAlive(){return Transport2.GetKeepAlive();}

    public object GetTag(){return sessionObject;}

    public void SetTag(object e){sessionObject = e;}

    public string GetSignatureAlgorithms()
    {
      return signatureAlgorithms;
    }

    public void SetSignatureAlgorithms(string value)
    {
      signatureAlgorithms = value;
    }

    public string GetKeyExchangeGroups()
    {
      return keyExchangeGroups;
    }

    public void SetKeyExchangeGroups(string value)
    {
      keyExchangeGroups = value;
    }

    public string GetSignatureSchemes()
    {
      return signatureSchemes;
    }

    public void SetSignatureSchemes(string value)
    {
      signatureSchemes = value;
    }

    public string GetFfdheGroups()
    {
      return ffdheGroups;
    }

    public void SetFfdheGroups(string value)
    {
      ffdheGroups = value;
    }

    public string GetSupportedGroups()
    {
      return supportedGroups;
    }

    public void SetSupportedGroups(string value)
    {
      supportedGroups = value;
    }

    public string GetServerNameIndication()
    {
      return serverNameIndication;
    }

    public void SetServerNameIndication(string value)
    {
      serverNameIndication = value;
    }

    public string GetClientKeyPassword()
    {
      return clientKeyPassword;
    }

    public void SetClientKeyPassword(string value)
    {
      clientKeyPassword = value;
    }

    public string GetClientCertPath()
    {
      return clientCertPath;
    }

    public void SetClientCertPath(string value)
    {
      clientCertPath = value;
    }

    public bool GetAllowTls13()
    {
      return allowTls13;
    }

    public void SetAllowTls13(bool value)
    {
      allowTls13 = value;
    }


    public int GetReceiveBufferSize()
    {
      return receiveBufferSize;
    }

    public void SetReceiveBufferSize(int value)
    {
      receiveBufferSize = value;
    }

    public void SetAllowRenegotiation(bool e)
    { allowRenegotiation = e; }

    public bool GetAllowRenegotiation()
    {
      return allowRenegotiation;
    }

    /// <summary>
    /// The server name is kept in ServiceName, which Reset5 clears to empty.
    /// </summary>
    public void SetServerName(string value){ServiceName = value;}
    
    public string GetServerName()
    {
      return ServiceName;
    }
    /// <summary>
    /// Writes through Transport2.SetUseIPv6, and the getter below reads Transport2.GetUseIPv6.
    /// </summary>
    public void SetKeepAliveFlag(bool e){ Transport2.SetUseIPv6(e); }

    public bool GetKeepAliveFlag()
    {
      return Transport2.GetUseIPv6();
    }

    /// <summary>
    /// Reads the transport's IP version value, and SetLinger writes it.
    /// </summary>
    public int GetLinger()
    {
      return Transport2.GetIPVersion();
    }

    public void SetLinger(int value){Transport2.SetIPVersion(value);}

    public void SetTimeoutValue(int value)
    {
      Transport2.SetAttemptInterval(value);
    }

    public int GetTimeoutValue(){return Transport2.GetAttemptInterval();}
    
    public void SetEncodingName(string value)
    {
      encodingName = value;
    }

    public string GetEncodingName()
    {
      return encodingName;
    }
    public void SetVerifyPeer(bool value){ verifyPeer = value; }

    public virtual bool GetVerifyPeer(){ return verifyPeer; }

    public string GetProxyHost()
    {
      return proxyHost;
    }

    public void SetProxyHost(string value){ proxyHost = value;}

    public ModeOptions GetCredentials()
    {
      return credentials;
    }

    public void SetCredentials(ModeOptions value){credentials = value;}


    public bool GetUseBlocking(){return useBlocking;}
    
    public void SetUseBlocking(bool value)
    {
      useBlocking = value;
    }
    /// <summary>
    /// Reports internalSecurity, the flag that SetVerified writes.
    /// </summary>
    public bool IsVerified()
    {
      return this.internalSecurity;
    }

    /// <summary>
    /// Storing true while autoHandshake is on also calls SetNoDelay(false). The value is passed on
    /// to Transport2.SetAutoAdjust only when state is 2, and in every other state the transport is
    /// left alone.
    /// </summary>
    public void SetVerified(bool e)
    {
      this.internalSecurity = e;
      if (e && autoHandshake)
      {
        SetNoDelay(false);
      }
      if (state == 2)
      { 
        Transport2.SetAutoAdjust(e);
      }
    }

    /// <summary>
    /// Under syncRoot, the change is allowed only in state 0 or 3. Any other state throws
    /// MailException 211 and leaves isLocked unchanged.
    /// </summary>
    public void SetLocked(bool e)
    {
      lock (syncRoot)
      {
        if (state == 0 || state == 3)
        {
          isLocked = e;
          return;
        }
        else
        {
          throw new MailException(InvalidStateErrorCode, "Action impossible in control's present state.");
        }
      }
    }

    public bool IsLocked()
    {
      return isLocked;
    }

    public void SetLastError(string e){lastError = e;}

    public string GetLastError(){return lastError;}

    public virtual string GetErrorMessage(){return errorMessage;} 

    public virtual void SetErrorMessage(string e){errorMessage = e;}

    /// <summary>
    /// IsUsingInternalSecurity picks one of two separate flags: allowTlsv1 when internal security
    /// is in use, otherwise allowSslv3. SetUseInternalApi writes the same flag, so a value set
    /// under one mode is not visible after the mode changes.
    /// </summary>
    public bool GetUseInternalApi()
    {
      if (!IsUsingInternalSecurity())
      {
        return allowSslv3;
      }
      return allowTlsv1;
    }

    public void SetUseInternalApi(bool e)
    {
      if (IsUsingInternalSecurity())
      {
        allowTlsv1 = e;
      }
      else
      {
        allowSslv3 = e;
      }
    }

    /// <summary>
    /// Copies only these two flags from the other instance, and e must be non-null.
    /// </summary>
    public void CopySettingsFrom(ProxyTunnel e)
    {
      allowSslv3 = e.allowSslv3;
      allowTlsv1 = e.allowTlsv1;
    }

    public bool GetUseSessionCache(){return useSessionCache;}

    public void SetUseSessionCache(bool e){useSessionCache = e;}

    /// <summary>
    /// Under syncRoot, it refuses with code 212 while state is 1 or 2. Setting the current value
    /// again does nothing, and a new value is stored before OnConnected is called.
    /// </summary>
    public virtual void SetIpVersion(int e)
    {
      lock (syncRoot)
      {
        if (state == 1 || state == 2)
        {
          throw new MailException(ActionWhileConnectedErrorCode, "Action impossible while connected.");
        }
        if (e != ipVersion)
        {
          ipVersion = e;
          OnConnected();
        }
      }
    }

    public virtual int GetIpVersion()
    {
      return ipVersion;
    }
    public bool IsIpv6Enabled()
    {
      return !(ipVersion == 3);
    }

    /// <summary>
    /// Acts only when the requested value differs from the current one: enabling switches to
    /// defaultMode and disabling switches to 3. For example, with defaultMode 0, enabling sets
    /// ipVersion to 0. If defaultMode is 3, enabling changes nothing and IsIpv6Enabled stays false.
    /// </summary>
    public void SetIpv6Enabled(bool e)
    {
      if ((this.IsIpv6Enabled() != e))
        this.SetIpVersion(e ? defaultMode : 3);
    }

    /// <summary>
    /// Copies ipVersion into SecurityMode, replacing 0 with 1. For example, 0 gives 1, 2 gives 2
    /// and 3 gives 3.
    /// </summary>
    internal virtual void UpdateIpVersionEffective()
    {
      SecurityMode = ipVersion == 0 ? 1 : this.ipVersion;
    }

    public bool GetUseSni(){return useSni;}

    public void SetUseSni(bool e)
    {
      useSni = e;
    }

    public bool GetUseServerName(){return useServerName;}

    public void SetUseServerName(bool e)
    {
      useServerName = e;
    }

    public void SetUseExtendedMasterSecret(bool e)
    {
      useExtendedMasterSecret = e;
    }

    public bool GetUseExtendedMasterSecret()
    {
      return useExtendedMasterSecret;
    }

    public bool GetUseCompression(){return useCompression;}
    
    public void SetUseCompression(bool e){useCompression = e;}

    #region Methods (protected)

    public virtual void SetServerCertificate(Certificate2 e){ServerCertificate2 = e;}

    public virtual Certificate2 GetServerCertificate(){return ServerCertificate2;}

    public Certificate2 GetClientCertificate(){return ServerCertificate2;}

    public virtual Certificate2 GetClientCertificateBase(){return ClientCertificate;}
    
    public int GetSslProvider() { return SslProvider; }

    /// <summary>
    /// Acts only when the value changes. It refuses 1 with code 202 unless platform security is in
    /// use, and refuses anything outside 0 to 2 with the same code. Value 2 sets the 8 bit of
    /// optionFlags and other values clear it. Value 1 also clears the 1 bit. For example,
    /// optionFlags 11 with value 1 becomes 11 &amp; -9 = 3, then 3 &amp; -2 = 2.
    /// </summary>
    public void SetSslProvider(int e)
    {
      if(e != SslProvider)
      {
        if (!CertificateTools.ByteConstants.UsePlatformSecurity && e == 1)
        {
          throw new MailException(202, "The value set for SSLProvider is not compatible with the value set for UseInternalSecurityAPI");
        }
        if (e < 0 || e > 2)
        {
          throw new MailException(202, "Invalid value for SSLProvider");
        }
        SslProvider = e;
        if (e == 2)
        {
          optionFlags |= 8;
        }
        else
        {
          optionFlags &= -9;
        }
        if (e == 1)
        {
          optionFlags &= -2;
        }
      }
    }

    /// <summary>
    /// Null is accepted and clears the certificate. A non-null cert must have a private key (223)
    /// and must not be a smart card. Unless it uses the internal API, it must also carry a native
    /// handle (281). A failed check throws before ClientCertificate changes.
    /// </summary>
    public virtual void SetClientCertificate(Certificate2 cert)
    {
      if (cert != null)
      {
        if (!cert.HasPrivateKey()){ throw new MailException(NoPrivateKeyErrorCode, "SSLCert must have a private key."); }
        if (cert.IsSmartCard()) { throw new MailException(LicenseChecker.ErrorNotSupported, "PKCS11 certificates are not yet supported for this operation."); }
        if (!cert.ShouldUseInternalApi() && (cert.GetNativeHandle() == IntPtr.Zero)){ throw new MailException(NoCertificateErrorCode, "SSLCert must have an X509 certificate."); }
      }
      ClientCertificate = cert;
    }
    #endregion
    
    #region Config Accessors ()

    /// <summary>
    /// Stores the normalized name under syncRoot. GetProviderName replaces the default "*" with a
    /// fixed provider name string.
    /// </summary>
    public void SetProviderName(string e)
    {
      lock (syncRoot)
      {
        providerName = StringUtil.Normalize(e);
      }
    }
    public string GetProviderName()
    {
      if(providerName.Equals("*"))
      { return "Microsoft Unified Security Protocol Provider"; }
      return providerName;
    }
    /// <summary>
    /// The name match ignores case. "Internal" and any ordinary provider name both write the static
    /// CertificateTools.ByteConstants.UsePlatformSecurity, which reaches beyond this instance.
    /// "InternalThisInstance" affects only this object. Neither internal name changes providerName.
    /// </summary>
    public void SetProviderNameChecked(string e)
    {
      // SetProviderName takes syncRoot again, but Monitor locks are re-entrant, so the nested lock
      // does not block.
      lock (syncRoot)
      {
        if (StringUtil.EqualsIgnoreCase(e, "Internal"))
        { 
          CertificateTools.ByteConstants.UsePlatformSecurity = false;
          return;
        }
        if (StringUtil.EqualsIgnoreCase(e, "InternalThisInstance"))
        {
          SetUseInternalThisInstance(true);
          return;
        }
        CertificateTools.ByteConstants.UsePlatformSecurity = true;
        SetProviderName(e);
      }
    }
    /// <summary>
    /// Returns "Internal" whenever internal security is active, ignoring providerName.
    /// </summary>
    public string GetEffectiveProviderName()
    {
      if (IsUsingInternalSecurity())
      {
        return "Internal";
      }
      return GetProviderName();
    }
    
    public void SetUseInternalApiFlag(bool e){useInternalAPI = e;}
    
    public bool GetUseInternalApiFlag() { return useInternalAPI;}
    #endregion

    #region Config Methods

    public virtual void OnCertificateChanged(bool changed){}
    public virtual bool ShouldAutoSelectCert(){return false;}
    #endregion

    public virtual Certificate2 GetDefaultCertificate()
    {
      return ClientCertificate2;
    }

    public void SetTimeout4(int value)
    {
      timeout = value;
    }

    public int GetTimeout2()
    {
      return timeout;
    }

    /// <summary>
    /// Returns the stored string unchanged unless internal security is on and ExtendedCipherNames
    /// is set, in which case the string is passed through CipherSuiteNames.Expand.
    /// </summary>
    public string GetAllowedHosts()
    {
      if (!IsUsingInternalSecurity() || !CertificateTools.ByteConstants.ExtendedCipherNames)
      {
        return allowedHosts;
      }
      return CertificateTools.CipherSuiteNames.Expand(allowedHosts);
    }

    public void SetAllowedHosts(string value)
    {
      allowedHosts = value;
    }

    /// <summary>
    /// Sets the 2 bit of optionFlags only when value contains both bits of the 12288 mask and the
    /// internal API is not supported; otherwise it clears that bit. EnabledProtocols receives value
    /// in either case. For example, 4032 &amp; 12288 is 0, so the default clears the bit.
    /// </summary>
    public void SetSslOptions(int value)
    {
      if ((value & 12288) == 12288 && !IsInternalApiSupported())
        optionFlags |= 2;
      else
        optionFlags &= -3;
      EnabledProtocols = value;
    }

    public int GetSslOptions()
    {
      return EnabledProtocols;
    }

    public void SetCertChainDepth(int value)
    {
      certChainDepth = value;
    }
    public int GetCertChainDepth() { return certChainDepth; }

    /// <summary>
    /// Any exception from CFLib is turned into false.
    /// </summary>
    public static bool IsCfAvailable()
    {
      try
      {
        return CFLib.IsCFAvailable();
      }
      catch (System.Exception) 
      { 
        return false;
      }
    }

    /// <summary>
    /// Exceptions are swallowed, so host and port keep whatever value they held when the call
    /// returned or failed.
    /// </summary>
    public static void GetMacProxy(string url, ref string host, ref int port)
    {
      try
      {
        CFLib.GetMacProxy(url, ref host, ref port);
      }
      catch (System.Exception)
      {
      }
    }

    /// <summary>
    /// Returns the result of NativeMethods.TranslateCipherName, which gets value by reference to
    /// fill in.
    /// </summary>
    public static bool TryGetUintValue(string name, ref uint value)
    {
        return NativeMethods.TranslateCipherName(name, ref value);
    }

    public ConnectionSettings3 GetCertValidator()
    {
      return CertValidator;
    }
    public void SetCertValidator(ConnectionSettings3 validator){CertValidator = validator;}

    /// <summary>
    /// Only in state 0 and under syncRoot, attaches the socket to the existing transport. Unlike
    /// the constructor, it does not refresh remoteAddress or localPort.
    /// </summary>
    public virtual void SetSocket(System.Net.Sockets.Socket e)
    { 
      lock (syncRoot)
      {
        if (state != 0){throw new MailException(InvalidStateErrorCode, "Action impossible in control's present state.");}
        Transport2.AttachSocket(e);
      }
    }

  }
}
