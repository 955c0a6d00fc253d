/*
 * Runs one TCP client connection through a TcpSocketClient handler and adds two optional layers on
 * top of the socket: a proxy exchange (HTTP CONNECT with Basic, Digest, NTLM or Negotiate, or
 * SOCKS4, SOCKS4a or SOCKS5) and an SSL/TLS handshake. Connecting moves state to connecting and
 * asks the handler to open the socket. OnSocketConnected then sends the first proxy request, and
 * ProcessIncomingData passes each reply to that proxy's state machine. When the tunnel is up,
 * CompleteConnection runs the handshake if the start mode calls for one and then reports the
 * result. Callbacks that arrive on other threads are queued in a DeferredEventRelay and replayed
 * on the active thread.
 */
#pragma warning disable CA1416, CA1418

using System;
using Asn1Support;

namespace CertificateTools {
  #region IPPortConnection

  /// <summary>
  /// The state field moves from Idle to Connecting to Connected, then to Disconnecting and back to
  /// Idle. Setters that change the endpoint or the proxy are accepted only while Idle or
  /// Disconnecting. Most mutators lock SyncRoot because handler callbacks arrive on other threads.
  /// </summary>
  internal class TcpClientControl : ExpectSession
    , ISslEventListener {
    #region 方法

    /// <summary>
    /// Passes a null socket, so no remote endpoint is captured until ConnectTo or the setters
    /// supply one.
    /// </summary>
    public TcpClientControl(object listener, object owner) : this(listener, null, owner) {}

    /// <summary>
    /// Registers whichever listener interfaces the listener implements and creates the relay used
    /// to marshal callbacks. It then wraps the optional socket in a TcpSocketClient that reports
    /// back to this control. Start mode 3 means SSL is off, as IsSslEnabled tests.
    /// </summary>
    public TcpClientControl(object listener, System.Net.Sockets.Socket socket, object owner) : base(owner) {
      RegisterEventSinks(listener);
      sslStartMode = 3;
      eventRelay = new DeferredEventRelay(this);
      Handler = new TcpSocketClient(this, socket, owner);
      // An already-connected socket supplies the remote endpoint, so GetRemoteHost and
      // GetRemotePort report it without a Connect call.
      if (socket != null) {
        remoteHost = ThreadWaiter.GetRemoteAddress(socket);
        remotePort = ThreadWaiter.GetRemotePort(socket);
      }
      // Extended protection is turned on only on NT platforms whose version is above 6.0. For
      // example, 6.1 and 10.0 qualify, while 6.0 and 5.1 do not. ResetFields turns it off again.
      if (Environment.OSVersion.Platform == PlatformID.Win32NT)
        if ((Environment.OSVersion.Version.Major > 6)
          || ((Environment.OSVersion.Version.Major == 6)
          && (Environment.OSVersion.Version.Minor > 0))) ExtendedProtection = true;
    }

    /// <summary>
    /// Returns the control to its defaults by way of the overridable ResetFields.
    /// </summary>
    public virtual void Reset() {
      ResetFields();
    }

    /// <summary>
    /// Puts every connection, proxy, authentication, line-framing and SSL setting back to its
    /// default. A reused control therefore starts from the same state as a new one. The
    /// SetRetryCount(60) call goes through the override, so it also switches the handler to
    /// blocking mode. Apart from that, no handler socket option is changed here.
    /// </summary>
    protected internal virtual void ResetFields() {
      state = StateIdle;
      proxyState = 0;
      waitMode = 0;
      inputEnabled = true;
      lineTerminator = ByteConstants.Empty;
      maxLineLength = 2048;
      singleLineMode = false;
      remotePort = 0;
      remoteHost = "";
      ActiveLocalPort = 0;
      LocalHost = "";
      IsSocketShutdown = false;
      socksBoundAddress = "";
      SetRetryCount(60);
      Domain = "";
      authenticator = null;
      noLmResponse = true;
      UseSystemSspi = false;
      ExtendedProtection = false;
      DefaultSslStartMode = 0;
      kerberosSpn = "";
      // A fresh FirewallSettings has proxy type none, so a reset also undoes an earlier
      // SetFirewallSettings(null).
      Firewall = new FirewallSettings();
      firewallData = ByteConstants.Empty;
      savedSingleLineMode = false;
      savedLineTerminator = ByteConstants.Empty;
      digestAuth = new DigestAuth();
      proxyExceptions = "";
      // New buffers replace the old ones, so partial lines or chunk data from an earlier
      // connection are dropped.
      lineBuffer = new ByteBuffer2();
      firewallBuffer = new ByteBuffer2();
      contentLength = 0;
      bytesReceived = 0;
      chunked = false;
      firewallResponse = ByteConstants.Empty;
      firewallListener = false;
      syncConnectionStatus = false;
      logStream = null;
      CloseStreamAfterTransfer = true;
      useInternalSecurityApi = true;
      sendingFile = false;
      customFlag = false;
      customFlag2 = false;
      fileBytesSent = 0;
      connectionTimeout = 0;
      IdleLimit = 0;
      LastActivityTicks = 0;
      sslCipherStrength = 40;
      SslSecurityFlags = 0;
      CertChainFlags = 0;
      sslNegotiating = false;
      previousSslState = null;
      EnabledCipherSuites = "*";
      EnabledProtocols = 4032;
      HandshakeBufferSize = 2048;
      serverCertificate = null;
      sessionCache = null;
      sslSessionState = null;
      tls12SignatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
      tls12SupportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
      alpnExtension = "";
      negotiatedCipherInfo = "";
      caCertificates = "";
      clientCaCertificates = "";
      allowWeakDhKeys = false;
      logSslPackets = false;
      sslDebugEnabled = false;
      tls13SignatureAlgorithms = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
      tls13SupportedGroups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192,x25519_mlkem_768,secp256r1_mlkem_768,secp384r1_mlkem_1024,mlkem_512,mlkem_768,mlkem_1024";
      tls13KeyShareGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
      ProviderName = "*";
      expectedServerCertificate = null;
      TrustedCertificate = null;
      SslCertificate = null;
      SslPhase = SslPhaseNone;
      // The configured and the active start mode both return to 3 (SSL off). ResolveSslStartMode
      // recomputes the active mode at each connect.
      sslStartMode = 3;
      ActiveSslStartMode = 3;
      sslClientMode = true;
      useDefaultCredentials = false;
      reuseSslSession = false;
      includeCertChainPlatform = false;
      includeCertChainInternal = true;
      acceptAnyServerCert = false;
      enableRenegotiation = true;
      allowPlatformAes = true;
      sslServerName = "";
      ReceivedResponse = "";
      lineEncoding = null;
      RaiseProxyReadErrors = true;
      useNtlmV2 = true;
      KerberosKdc = "";
      readLength = 0;
      dataChunkSize = 0;
      chunkBuffer = new ByteBuffer2();
      httpErrorEncoding = "UTF-8";
      caCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
      neverSend = false;
    }

    /// <summary>
    /// Passes the new owner on to the handler too, so the control and its socket client report to
    /// the same owner.
    /// </summary>
    public override void AttachOwner(object owner) {
      base.AttachOwner(owner);
      if (Handler != null) {
        Handler.AttachOwner(owner);
      }
    }

    /// <summary>
    /// A listener may implement either interface, both or neither. An interface it does not
    /// implement leaves the matching field unchanged rather than clearing it.
    /// </summary>
    public virtual void RegisterEventSinks(object listener) {
      if (listener is ILineEventListener) lineListener = (ILineEventListener) listener;
      if (listener is ISslEventListener) sslListener = (ISslEventListener) listener;
    }

    /// <summary>
    /// Detaches both listeners; every Fire method then drops its event because it checks for a null
    /// listener first.
    /// </summary>
    public virtual void UnregisterEventSinks() {
      lineListener = null;
      sslListener = null;
    }

    /// <summary>
    /// When disposing a live control, the connection is dropped first and any error from that is
    /// ignored. The handler and the previous SSL session state are then disposed, and the relay
    /// reference is released before the base class finishes.
    /// </summary>
    public override void OnInterruptRequested(bool disposing) {
      if (disposing && !IsDisposed)
        try {
          ConnectInternal(false, false);
        } catch (Exception) {
          // ignore
        }
      if (Handler != null) Handler.Dispose();
      if (previousSslState is IDisposable)
        ((IDisposable) previousSslState).Dispose();
      eventRelay = null;
      base.OnInterruptRequested(disposing);
    }

    public void SetNeverSend(bool value) {
      neverSend = value;
    }

    public bool GetNeverSend() {
      return neverSend;
    }

    public void SetUseInternalSecurityApi(bool value) {
      useInternalSecurityApi = value;
    }

    public bool GetUseInternalSecurityApi() {
      return useInternalSecurityApi;
    }

    public void SetNegotiatedCipherInfo(string value) {
      negotiatedCipherInfo = value;
    }

    public string GetNegotiatedCipherInfo() {
      return negotiatedCipherInfo;
    }

    public bool GetLogSslPackets() {
      return logSslPackets;
    }

    public void SetLogSslPackets(bool value) {
      logSslPackets = value;
    }

    /// <summary>
    /// Reads the log of the authenticator that BuildAuthToken creates on first use, so a token must
    /// have been built first.
    /// </summary>
    public string GetNtlmLog() {
      return authenticator.GetLog();
    }

    public int GetReducedBufferSize() {
      return ReducedBufferSize;
    }

    /// <summary>
    /// Serves named string properties. A get returns the current value as text, and a set parses
    /// the request's value and applies it. Each key either reads a field or delegates to the
    /// handler, FirewallSettings or sslOptions. Several keys have aliases that reach the same
    /// setting. Keys not listed here go to the base class.
    /// </summary>
    protected internal override string ApplyOption(PropertyRequest request) {
      if (request.Is("Domain")) {
        if (request.IsGet()) return Domain;
        Domain = request.GetRawValue();
      } else if (request.Is("ShareLocalPort")) {
        // ShareLocalPort is a view of the handler's exclusive-address flag; the boolean is passed
        // through unchanged in both directions.
        if (request.IsGet()) return GetExclusiveAddressUse() + "";
        SetExclusiveAddressUse(request.GetBool());
      } else if (request.Is("LocalHost")) {
        if (request.IsGet()) return GetLocalHost();
        SetLocalHost(request.GetValue());
      } else if (request.Is("LocalPort")) {
        if (request.IsGet()) return GetLocalPort() + "";
        SetLocalPort(request.GetInt());
      } else if (request.Is("FirewallData")) {
        if (request.IsGet()) return StringUtil.BytesToString(GetFirewallData());
        SetFirewallData(StringUtil.StringToBytes(request.GetRawValue()));
      } else if (request.Is("FirewallListener")) {
        if (request.IsGet()) return GetFirewallListener() + "";
        SetFirewallListener(request.GetBool());
      } else if (request.Is("SingleLineMode")) {
        if (request.IsGet()) return GetIsSingleLineMode() + "";
        SetIsSingleLineMode(request.GetBool());
      } else if (request.Is("TcpNoDelay")) {
        if (request.IsGet()) return GetTcpNoDelay() + "";
        SetTcpNoDelay(request.GetBool());
      } else if (request.Is("InBufferSize")) {
        if (request.IsGet()) return GetInBufferSize() + "";
        SetInBufferSize(request.GetInt());
      } else if (request.Is("OutBufferSize")) {
        if (request.IsGet()) return GetOutBufferSize() + "";
        SetOutBufferSize(request.GetInt());
      } else if (request.Is("MaxLineLength")) {
        if (request.IsGet()) return GetMaxLineLength() + "";
        SetMaxLineLength(request.GetInt());
      } else if (request.Is("UseHTTPPolicyFileMethod")) {
        if (request.IsGet()) return GetUseHttpPolicyFileMethod() + "";
        SetUseHttpPolicyFileMethod(request.GetBool());
      } else if (request.Is("hf13FireConnectionStatusFromMainThread") ||
        request.Is("SynchronizeConnectionStatusEvent")) {
        if (request.IsGet()) return syncConnectionStatus + "";
        syncConnectionStatus = request.GetBool();
      } else if (request.Is("HF12FireFromMasterThread")) {
        if (request.IsGet()) return GetUseMasterThread() + "";
        SetUseMasterThread(request.GetBool());
      } else if (request.Is("UseIPv6")) {
        // UseIPv6 reads and writes the handler's integer IP version rather than a boolean, so it
        // shares its storage with EnableHappyEyeballs below.
        if (request.IsGet()) return GetIPVersion() + "";
        SetIPVersion(request.GetInt());
      } else if (request.Is("EnableHappyEyeballs")) {
        // Happy Eyeballs counts as on only when the IP version is exactly 3. Setting it to false
        // writes 0, which also discards any other version chosen through UseIPv6.
        if (request.IsGet()) return (GetIPVersion() == 3) + "";
        SetIPVersion(request.GetBool() ? 3 : 0);
      } else if (request.Is("HappyEyeballsDelay")) {
        if (request.IsGet()) return GetHappyEyeballsDelay() + "";
        SetHappyEyeballsDelay(request.GetInt());
      } else if (request.Is("MaxTransferRate")) {
        if (request.IsGet()) return GetMaxTransferRate() + "";
        SetMaxTransferRate(request.GetLong());
      } else if (request.Is("RaiseProxyReadErrors")) {
        if (request.IsGet()) return RaiseProxyReadErrors + "";
        RaiseProxyReadErrors = request.GetBool();
      } else if (request.Is("RecvBufferSize")) {
        // RecvBufferSize goes directly to the handler's receive buffer setter. InBufferSize above
        // goes through ApplyReceiveBufferSize instead.
        if (request.IsGet()) return Handler.GetReceiveBufferLength() + "";
        Handler.SetReceiveBufferSize(request.GetInt());
      } else if (request.Is("IgnoreResetErrors")) {
        if (request.IsGet()) return Handler.GetIgnoreResetErrors() + "";
        Handler.SetIgnoreResetErrors(request.GetBool());
      } else if (request.Is("Blocking")) {
        if (request.IsGet()) return Handler.GetBlocking() + "";
        Handler.SetBlocking(request.GetBool());
      } else if (request.Is("ForceDisconnectOnSSLExpiredContext")) {
        if (request.IsGet()) return GetForceDisconnectOnExpiredContext() + "";
        SetForceDisconnectOnExpiredContext(request.GetBool());
      } else if (request.Is("CertChainFlags")) {
        if (request.IsGet()) return CertChainFlags + "";
        CertChainFlags = request.GetInt();
      } else if (request.Is("GracefullyShutDownSSL")) {
        if (request.IsGet()) return Handler.GetGracefulSslShutdown() + "";
        Handler.SetGracefulSslShutdown(request.GetBool());
      } else if (request.Is("SSLAlgorithmList")) {
        if (request.IsGet()) return GetEnabledCipherSuites();
        SetEnabledCipherSuites(request.GetRawValue());
      } else if (request.Is("SSLSecurityFlags")) {
        if (request.IsGet()) return GetSslSecurityFlags() + "";
        SetSslSecurityFlags(request.GetInt());
      } else if (request.Is("CurrentNTLMUser") && request.IsGet()) {
        if (authenticator != null) return authenticator.GetCurrentUser();
        return "";
      } else if (request.Is("TLS12SignatureAlgorithms")) {
        if (request.IsGet()) return tls12SignatureAlgorithms;
        // The stored list is whatever TlsConnection's validation returns, so an invalid entry
        // fails here rather than during the handshake.
        tls12SignatureAlgorithms = TlsConnection.ValidateTls12SignatureAlgorithms(request.GetValue());
      } else if (request.Is("ALPNExtension")) {
        if (request.IsGet()) return alpnExtension;
        alpnExtension = request.GetValue();
      } else if (request.Is("SSLExtensions")) {
        // The extensions are held as bytes and shown as hex. A null hex result is reported as an
        // empty string.
        if (request.IsGet()) return StringUtil.ToHex(sslExtensions) ?? "";
        sslExtensions = StringUtil.FromHex(request.GetValue());
      } else if (request.Is("AllowWeakDHKeys")) {
        if (request.IsGet()) return allowWeakDhKeys + "";
        allowWeakDhKeys = request.GetBool();
      } else if (request.Is("SSLIncludeCertChain")) {
        if (request.IsGet()) return GetIncludeCertChain() + "";
        SetIncludeCertChain(request.GetBool());
      } else if (request.Is("SSLEnabledCipherSuites")) {
        if (request.IsGet()) return GetEnabledCipherSuites();
        SetEnabledCipherSuites(request.GetRawValue());
      } else if (request.Is("ReuseSSLSession")) {
        if (request.IsGet()) return GetReuseSslSession() + "";
        SetReuseSslSession(request.GetBool());
      } else if (request.Is("SSLProvider")) {
        if (request.IsGet()) return GetSslProvider() ?? "";
        SetSslProvider(request.GetValue());
      } else if (request.Is("SSLCipherStrength")) {
        if (request.IsGet()) return GetSslCipherStrength() + "";
        SetSslCipherStrength(request.GetInt());
      } else if (request.Is("SSLEnabledProtocols")) {
        if (request.IsGet()) return GetEnabledProtocols() + "";
        SetEnabledProtocols(request.GetInt());
      } else if (request.Is("SSLClientMode")) {
        if (request.IsGet()) return GetSslClientMode() + "";
        SetSslClientMode(request.GetBool());
      } else if (request.Is("SSLKeyLogFile")) {
        if (request.IsGet()) return sslKeyLogFile;
        sslKeyLogFile = request.GetValue();
      } else if (request.Is("UseDefaultCredentials")) {
        if (request.IsGet()) return GetUseDefaultCredentials() + "";
        SetUseDefaultCredentials(request.GetBool());
      } else if (request.Is("AcceptAnyServerCert")) {
        if (request.IsGet()) {
          bool flag = GetAcceptAnyServerCert();
          return flag + "";
        }
        SetAcceptAnyServerCert(request.GetBool());
      } else if (request.Is("SSLEnableRenegotiation")) {
        if (request.IsGet()) {
          bool flag = GetEnableRenegotiation();
          return flag + "";
        }
        SetEnableRenegotiation(request.GetBool());
      } else if (request.Is("ExtendedProtection")) {
        if (request.IsGet()) return ExtendedProtection + "";
        ExtendedProtection = request.GetBool();
      } else if (request.Is("FirewallAutoDetect")) {
        // Firewall can be null after SetFirewallSettings(null), so every firewall key recreates
        // default settings before reading or writing.
        if (Firewall == null) Firewall = new FirewallSettings();
        if (request.IsGet()) {
          bool flag = Firewall.IsAutoDetect();
          return flag + "";
        }
        Firewall.SetAutoDetect(request.GetBool());
      } else if (request.Is("FirewallType")) {
        if (Firewall == null) Firewall = new FirewallSettings();
        if (request.IsGet()) {
          int number = Firewall.GetProxyType();
          return number + "";
        }
        Firewall.SetProxyType(request.GetInt());
      } else if (request.Is("FirewallHost")) {
        if (Firewall == null) Firewall = new FirewallSettings();
        if (request.IsGet()) return Firewall.GetHost();
        Firewall.SetHost(request.GetValue());
      } else if (request.Is("FirewallPort")) {
        if (Firewall == null) Firewall = new FirewallSettings();
        if (request.IsGet()) {
          int number = Firewall.GetPort();
          return number + "";
        }
        Firewall.SetPort(request.GetInt());
      } else if (request.Is("FirewallUser")) {
        if (Firewall == null) Firewall = new FirewallSettings();
        if (request.IsGet())
          return Firewall.GetUser();
        Firewall.SetUser(request.GetValue());
      } else if (request.Is("FirewallPassword")) {
        if (Firewall == null) Firewall = new FirewallSettings();
        if (request.IsGet())
          return Firewall.GetPassword();
        Firewall.SetPassword(request.GetValue());
      } else if (request.Is("FirewallTunnelDigestAuthURI")) {
        // This key is stored in the firewall's exceptions slot. HandleDigestResponse reads it back
        // as the URI for the Digest Authorization header and uses host:port when it is empty.
        if (Firewall == null) Firewall = new FirewallSettings();
        if (request.IsGet())
          return Firewall.GetExceptions();
        Firewall.SetExceptions(request.GetRawValue());
      } else if (request.Is("FirewallAuthorization")) {
        if (Firewall == null) Firewall = new FirewallSettings();
        if (request.IsGet())
          return Firewall.GetAuthorization();
        Firewall.SetAuthorization(request.GetValue());
      } else if (request.Is("FirewallTunnelAuthScheme")) {
        if (Firewall == null) Firewall = new FirewallSettings();
        // Reports the tunnel scheme as a number: Digest gives 1, NTLM gives 4 and Negotiate gives
        // 5. Every other proxy type, including SOCKS and none, gives 3.
        if (request.IsGet()) {
          if (Firewall.GetProxyType() == FirewallDigest) return 1 + "";
          if (Firewall.GetProxyType() == FirewallNtlm) return 4 + "";
          if (Firewall.GetProxyType() == FirewallNegotiate) return 5 + "";
          return 3 + "";
        }
        // The set accepts only 1, 3, 4 and 5. For example, 4 selects NTLM and 3 a plain tunnel,
        // while 2 is rejected with error 202 and the current type is kept.
        int scheme = request.GetInt();
        if (scheme == 3) Firewall.SetProxyType(FirewallTunnel);
        else if (scheme == 1) Firewall.SetProxyType(FirewallDigest);
        else if (scheme == 4) Firewall.SetProxyType(FirewallNtlm);
        else if (scheme == 5) Firewall.SetProxyType(FirewallNegotiate);
        else {
          string message = "Invalid FirewallTunnelAuthScheme value(";
          throw new NativeException(202, message + scheme + ")");
        }
      } else if (request.Is("FirewallHTTPVersion")) {
        if (request.IsGet()) return firewallHttpVersion;
        firewallHttpVersion = request.GetRawValue();
      } else if (request.Is("CloseStreamAfterTransfer")) {
        if (request.IsGet()) return CloseStreamAfterTransfer + "";
        CloseStreamAfterTransfer = request.GetBool();
      } else if (request.Is("UseSystemSSPI")) {
        if (request.IsGet()) return UseSystemSspi + "";
        UseSystemSspi = request.GetBool();
      } else if (request.Is("KerberosSPN")) {
        if (request.IsGet()) return kerberosSpn;
        kerberosSpn = request.GetValue();
      } else if (request.Is("TCPKeepAlive")) {
        if (request.IsGet()) {
          bool flag = GetTcpKeepAlive();
          return flag + "";
        }
        SetTcpKeepAlive(request.GetBool());
      } else if (request.Is("KeepAliveTime")) {
        if (request.IsGet()) {
          int number = GetKeepAliveTime();
          return number + "";
        }
        SetKeepAliveTime(request.GetInt());
      } else if (request.Is("KeepAliveInterval")) {
        if (request.IsGet()) {
          int number = GetKeepAliveInterval();
          return number + "";
        }
        SetKeepAliveInterval(request.GetInt());
      } else if (request.Is("LingerTime")) {
        if (request.IsGet()) {
          int number = GetLingerTime();
          return number + "";
        }
        SetLingerTime(request.GetInt());
      } else if (request.Is("Linger")) {
        if (request.IsGet()) {
          bool flag = GetLinger();
          return flag + "";
        }
        SetLinger(request.GetBool());
      } else if (request.Is("NoLMResponseNTLMv1")) {
        if (request.IsGet()) return noLmResponse + "";
        noLmResponse = request.GetBool();
      } else if (request.Is("UseNTLMV2")) {
        if (request.IsGet()) {
          bool flag = GetUseNtlmV2();
          return flag + "";
        }
        SetUseNtlmV2(request.GetBool());
      } else if (request.Is("KerberosKDC")) {
        if (request.IsGet())
          return KerberosKdc;
        KerberosKdc = request.GetValue();
      } else if ((request.Is("KerberosLog") || request.Is("NegotiateLog")) && request.IsGet()) {
        if (authenticator != null)
          return authenticator.GetLog();
      } else if (request.Is("HTTPErrorEncoding")) {
        if (request.IsGet()) return httpErrorEncoding;
        httpErrorEncoding = request.GetValue();
      } else if (request.Is("ConnectionTimeout")) {
        if (request.IsGet()) return connectionTimeout + "";
        connectionTimeout = request.GetInt();
      } else if (request.Is("CACertFilePaths")) {
        if (request.IsGet()) return caCertFilePaths + "";
        caCertFilePaths = request.GetRawValue();
      } else if (request.Is("TLS13SignatureAlgorithms")) {
        if (request.IsGet()) return tls13SignatureAlgorithms;
        tls13SignatureAlgorithms = TlsConnection.ValidateTls13SignatureAlgorithms(request.GetValue());
      } else if (request.Is("TLS13KeyShareGroups")) {
        if (request.IsGet()) return tls13KeyShareGroups;
        // The second argument is true for the two TLS 1.3 group lists and false for the TLS 1.2
        // list.
        tls13KeyShareGroups = TlsConnection.ValidateSupportedGroups(request.GetValue(), true);
      } else if (request.Is("TLS13SupportedGroups")) {
        if (request.IsGet()) return tls13SupportedGroups;
        tls13SupportedGroups = TlsConnection.ValidateSupportedGroups(request.GetValue(), true);
      } else if (request.Is("TLS12SupportedGroups")) {
        if (request.IsGet()) return tls12SupportedGroups;
        tls12SupportedGroups = TlsConnection.ValidateSupportedGroups(request.GetValue(), false);
      } else if (request.Is("LogSSLPackets")) {
        if (request.IsGet()) return logSslPackets + "";
        logSslPackets = request.GetBool();
      } else if (request.Is("SSLDebugEnabled")) {
        if (request.IsGet()) return sslDebugEnabled + "";
        sslDebugEnabled = request.GetBool();
      } else if (request.Is("ProxyExceptionsList")) {
        if (request.IsGet()) return GetProxyExceptionsList();
        SetProxyExceptionsList(request.GetRawValue());
      } else if (request.Is("MaskSensitiveData") || request.Is("MaskSensitive")) {
        if (request.IsGet()) {
          bool flag = GetMaskSensitiveData();
          return flag + "";
        }
        SetMaskSensitiveData(request.GetBool());
      } else if (request.Is("AllowPlatformAES")) {
        if (request.IsGet()) return allowPlatformAes + "";
        allowPlatformAes = request.GetBool();
      } else if (request.Is("ReduceMemoryAllocation")) {
        if (request.IsGet()) return ReduceMemoryAllocation + "";
        ReduceMemoryAllocation = request.GetBool();
      } else if (request.Is("CACerts") || request.Is("SSLCACerts")) {
        if (request.IsGet()) return caCertificates;
        caCertificates = request.GetRawValue();
      } else if (request.Is("SSLServerCACerts") || request.Is("SSLClientCACerts")) {
        if (request.IsGet()) return clientCaCertificates;
        clientCaCertificates = request.GetRawValue();
      } else if (request.Is("SSLExcludedCACerts")) {
        if (request.IsGet()) return sslOptions.ExcludedCaCerts;
        sslOptions.ExcludedCaCerts = request.GetRawValue();
      } else if (request.Is("CheckCRL") || request.Is("SSLCheckCRL")) {
        if (request.IsGet()) return sslOptions.CheckCrl + "";
        sslOptions.CheckCrl = request.GetInt();
      } else if (request.Is("CheckOCSP") || request.Is("SSLCheckOCSP")) {
        if (request.IsGet()) return sslOptions.CheckOcsp + "";
        sslOptions.CheckOcsp = request.GetInt();
      } else if (request.Is("RemoteHostIP") && request.IsGet()) {
        return GetRemoteHostIp();
      } else if (request.IsGet() && IsNegotiatedInfoKey(request)) {
        System.Collections.Hashtable info = GetNegotiatedInfo();
        if (info == null) {
          return "";
        }
        // SSLNegotiatedCipherEncAlg is answered from the SSLNegotiatedCipher entry, since the
        // table is looked up under that name instead.
        if (request.Is("SSLNegotiatedCipherEncAlg") && info.ContainsKey("SSLNegotiatedCipher")) {
          return (string) ThreadWaiter.GetValue(info, "SSLNegotiatedCipher");
        }
        if (!info.ContainsKey(request.GetName())) {
          return "";
        }
        return (string) ThreadWaiter.GetValue(info, request.GetName());
      } else if (request.Is("IgnoreUnsupportedTLSVersions")) {
        if (request.IsGet()) return ignoreUnsupportedTlsVersions + "";
        ignoreUnsupportedTlsVersions = request.GetBool();
      } else if (request.Is("SSLUseExtendedMasterSecret")) {
        if (request.IsGet()) return sslOptions.UseExtendedMasterSecret + "";
        sslOptions.UseExtendedMasterSecret = request.GetBool();
      } else if (request.Is("SSLRequireReuseSSLSession")) {
        if (request.IsGet()) return sslOptions.RequireReuseSession + "";
        sslOptions.RequireReuseSession = request.GetBool();
      } else if (request.Is("MaxEarlyDataSize")) {
        if (request.IsGet()) return sslOptions.MaxEarlyDataSize + "";
        sslOptions.MaxEarlyDataSize = request.GetInt();
      } else if (request.Is("ConnectFromSecurePort")) {
        if (request.IsGet()) {
          bool flag = Handler.GetConnectFromSecurePort();
          return flag + "";
        }
        Handler.SetConnectFromSecurePort(request.GetBool());
      } else return base.ApplyOption(request);
      return "";
    }

    /// <summary>
    /// Lists the property names that are answered from the negotiated-info table rather than from a
    /// field.
    /// </summary>
    private bool IsNegotiatedInfoKey(PropertyRequest request) {
      return request.Is("SSLNegotiatedVersion") || request.Is("SSLNegotiatedCipher") ||
        request.Is("SSLNegotiatedCipherEncAlg") || request.Is("SSLNegotiatedCipherSuite") ||
        request.Is("SSLNegotiatedKeySize") || request.Is("SSLNegotiatedKeyExchange") ||
        request.Is("SSLNegotiatedKeyExchangeSize");
    }

    /// <summary>
    /// Returns null when there is no handler; ApplyOption turns that into an empty string.
    /// </summary>
    private System.Collections.Hashtable GetNegotiatedInfo() {
      if (Handler != null) return Handler.GetNegotiatedInfo();
      return null;
    }

    internal void SetBlocking(bool value) {
      Handler.SetBlocking(value);
    }

    internal bool GetBlocking() {
      return Handler.GetBlocking();
    }

    internal bool GetForceDisconnectOnExpiredContext() {
      return Handler.GetForceDisconnectOnExpiredContext();
    }

    internal void SetForceDisconnectOnExpiredContext(bool value) {
      Handler.SetForceDisconnectOnExpiredContext(value);
    }

    /// <summary>
    /// Applied only when a handler exists; otherwise both values are dropped without error.
    /// </summary>
    internal void SetPollTimeouts(int pollTimeout, int sleepInterval) {
      if (Handler != null) {
        Handler.PollTimeout = pollTimeout;
        Handler.SleepInterval = sleepInterval;
      }
    }

    public long GetBytesSent(bool reset) {
      return Handler.GetBytesSent(reset);
    }

    public long GetBytesReceived(bool reset) {
      return Handler.GetBytesReceived(reset);
    }

    /// <summary>
    /// When this value is positive, ConnectInternal uses it in place of RetryCount for the connect
    /// wait. CompleteConnection also uses it as the SSL handshake timeout.
    /// </summary>
    public virtual void SetConnectionTimeout(int value) {
      connectionTimeout = value;
    }

    public virtual int GetConnectionTimeout() {
      return connectionTimeout;
    }

    public virtual void SetExclusiveAddressUse(bool value) {
      Handler.SetExclusiveAddressUse(value);
    }

    public virtual bool GetExclusiveAddressUse() {
      return Handler.GetExclusiveAddressUse();
    }

    /// <summary>
    /// Holds the session state kept from the last successful handshake. NegotiateSsl passes it to
    /// the next session, but first drops it if it was created by the other security provider.
    /// </summary>
    public object GetSslSessionState() {
      return sslSessionState;
    }

    public void SetSslSessionState(object value) {
      sslSessionState = value;
    }

    public string GetTls12SignatureAlgorithms() {
      return tls12SignatureAlgorithms;
    }

    /// <summary>
    /// Unlike the TLS12SignatureAlgorithms option, this setter stores the value without running it
    /// through TlsConnection validation. The same holds for the other TLS list setters below.
    /// </summary>
    public void SetTls12SignatureAlgorithms(string value) {
      tls12SignatureAlgorithms = value;
    }

    public string GetTls12SupportedGroups() {
      return tls12SupportedGroups;
    }

    public void SetTls12SupportedGroups(string value) {
      tls12SupportedGroups = value;
    }


    public string GetTls13SignatureAlgorithms() {
      return tls13SignatureAlgorithms;
    }

    public void SetTls13SignatureAlgorithms(string value) {
      tls13SignatureAlgorithms = value;
    }

    public string GetTls13KeyShareGroups() {
      return tls13KeyShareGroups;
    }

    public void SetTls13KeyShareGroups(string value) {
      tls13KeyShareGroups = value;
    }

    public string GetTls13SupportedGroups() {
      return tls13SupportedGroups;
    }

    public void SetTls13SupportedGroups(string value) {
      tls13SupportedGroups = value;
    }

    public string GetClientCaCertificates() {
      return clientCaCertificates;
    }

    public void SetClientCaCertificates(string value) {
      clientCaCertificates = value;
    }

    public string GetCaCertificates() {
      return caCertificates;
    }

    public void SetCaCertificates(string value) {
      caCertificates = value;
    }

    public string GetAlpnExtension() {
      return alpnExtension;
    }

    public void SetAlpnExtension(string value) {
      alpnExtension = value;
    }

    public bool GetAllowWeakDhKeys() {
      return allowWeakDhKeys;
    }

    public void SetAllowWeakDhKeys(bool value) {
      allowWeakDhKeys = value;
    }

    public int GetHandshakeBufferSize() {
      return HandshakeBufferSize;
    }

    /// <summary>
    /// NegotiateSsl hands this value to the internal TLS session through SetDhKeyBits.
    /// </summary>
    public void SetHandshakeBufferSize(int value) {
      HandshakeBufferSize = value;
    }

    public void SetUseNtlmV2(bool value) {
      useNtlmV2 = value;
    }

    public bool GetUseNtlmV2() {
      return useNtlmV2;
    }

    public void SetDomain(string value) {
      Domain = value;
    }

    public string GetDomain() {
      return Domain;
    }

    public void SetUseIPv6(bool value) {
      Handler.SetUseIPv6(value);
    }

    public bool GetUseIPv6() {
      return Handler.GetUseIPv6();
    }

    public int GetIPVersion() {
      return Handler.GetIPVersion();
    }

    public void SetIPVersion(int value) {
      Handler.SetIPVersion(value);
    }

    public void SetHappyEyeballsDelay(int value) {
      Handler.SetConnectionAttemptDelay(value);
    }
    public int GetHappyEyeballsDelay() {
      return Handler.GetConnectionAttemptDelay();
    }

    public void SetHttpErrorEncoding(string value) {
      httpErrorEncoding = value;
    }

    public string GetHttpErrorEncoding() {
      return httpErrorEncoding;
    }

    public void SetMaskSensitiveData(bool value) {
      maskSensitiveData = value;
    }

    public virtual bool GetMaskSensitiveData() {
      return maskSensitiveData;
    }

    public string GetSslKeyLogFile() {
      return sslKeyLogFile;
    }

    public void SetSslKeyLogFile(string value) {
      sslKeyLogFile = value;
    }

    public SslOptions GetSslOptions() {
      return sslOptions;
    }

    public void SetSslOptions(SslOptions value) {
      sslOptions = value;
    }

    /// <summary>
    /// After the base class pops the thread, queued cross-thread events are flushed only once no
    /// active thread remains.
    /// </summary>
    internal override void PopThread() {
      base.PopThread();
      if (ActiveThread != null) return;
      eventRelay.Flush();
    }

    /// <summary>
    /// Waits through the base class, then checks the idle limit, then pumps pending events.
    /// </summary>
    internal override void WaitFor(int timeout) {
      try {
        base.WaitFor(timeout);
        // The connection is dropped once LastActivityTicks plus IdleLimit units of
        // TimeoutInMilliseconds is at or before the current time. For example, with IdleLimit 30
        // and the last activity 30 units ago, the difference is zero and the connection closes. A
        // zero limit or a zero stamp turns the check off.
        if ((IdleLimit > 0)
            && (LastActivityTicks > 0) && IsConnectedInternal()
            && ((LastActivityTicks + (IdleLimit * TimeoutInMilliseconds)) - ArrayUtil.CurrentTimeMillis() <= 0))
          ConnectInternal(false, false);
      } finally {
        // Only the thread that owns the session pumps handler events and replays relayed
        // callbacks. A wait on any other thread leaves them queued.
        if (ThreadWaiter.CurrentThread() == ActiveThread) {
          lock (SyncRoot) {
            Handler.ProcessEvents();
          }
          eventRelay.Flush();
          ProcessQueuedEvents();
        }
      }
    }

    /// <summary>
    /// Polls in 20 ms steps for up to GetRetryCount() times TimeoutInMilliseconds. For example, a
    /// product of 1000 gives at most 50 polls. The loop ends early when neither the connection nor
    /// the proxy connection is up.
    /// </summary>
    protected internal void WaitForData() {
      int remaining = GetRetryCount() * TimeoutInMilliseconds;
      while ((remaining > 0) && (IsConnected() || ((Firewall != null) && Firewall.IsConnected()))) {
        lock (SyncRoot) ThreadWaiter.Wait(SyncRoot, 20);
        remaining = remaining - 20;
        // Other threads only sleep here; handler events and relayed callbacks are processed only
        // on the active thread.
        if (ThreadWaiter.CurrentThread() != ActiveThread) continue;
        lock (SyncRoot) Handler.ProcessEvents();
        eventRelay.Flush();
      }
    }

    public bool GetCloseStreamAfterTransfer() {
      return CloseStreamAfterTransfer;
    }

    public void SetCloseStreamAfterTransfer(bool value) {
      CloseStreamAfterTransfer = value;
    }

    public bool GetIsSingleLineMode() {
      return singleLineMode;
    }

    /// <summary>
    /// Turning single-line mode on while the internal security API is in use also pauses input.
    /// Input has to be resumed before more data is delivered.
    /// </summary>
    public void SetIsSingleLineMode(bool value) {
      lock (SyncRoot) {
        singleLineMode = value;
        if (value && useInternalSecurityApi) {
          SetInputEnabled(false);
        }
        // When not connected, the value is only stored; RestoreLineSettings pushes it to the
        // handler once the connection completes.
        if (state != StateConnected) return;
        Handler.SetSingleLineMode(value);
      }
    }

    /// <summary>
    /// Selects a SOCKS5 BIND instead of CONNECT (see SendSocks5Command). It can be changed only
    /// while idle or disconnecting, otherwise ErrorInvalidState is raised.
    /// </summary>
    public void SetFirewallListener(bool value) {
      lock (SyncRoot) {
        if ((state == StateIdle) || (state == StateDisconnecting)) {
          firewallListener = value;
          return;
        }
        string message = "Action impossible in control's present state.";
        throw new NativeException(ErrorInvalidState, message);
      }
    }

    public bool GetFirewallListener() {
      return firewallListener;
    }

    public void SetProxyExceptionsList(string value) {
      proxyExceptions = value;
    }

    public string GetProxyExceptionsList() {
      return proxyExceptions;
    }

    public virtual string GetKerberosSpn() {
      return kerberosSpn;
    }

    public virtual void SetKerberosSpn(string value) {
      kerberosSpn = value;
    }

    /// <summary>
    /// The flag is kept separately for the internal and the platform security API, and each call
    /// uses the one for the API currently in effect. A value set under one provider therefore does
    /// not apply after switching to the other.
    /// </summary>
    public bool GetIncludeCertChain() {
      if (!UsesInternalSecurity()) return includeCertChainPlatform;
      return includeCertChainInternal;
    }

    public void SetIncludeCertChain(bool value) {
      if (UsesInternalSecurity()) {
        includeCertChainInternal = value;
      } else {
        includeCertChainPlatform = value;
      }
    }

    /// <summary>
    /// Copies both per-API flags, so the target behaves like the source whichever API it later
    /// uses.
    /// </summary>
    public void CopyCertChainSettings(TcpClientControl source) {
      includeCertChainPlatform = source.includeCertChainPlatform;
      includeCertChainInternal = source.includeCertChainInternal;
    }

    public bool GetReuseSslSession() {
      return reuseSslSession;
    }

    public void SetReuseSslSession(bool value) {
      reuseSslSession = value;
    }

    /// <summary>
    /// Rejected while connecting or connected. Setting the current value returns early, so
    /// UpdatePendingFlag runs only on a real change.
    /// </summary>
    public virtual void SetSslStartMode(int value) {
      lock (SyncRoot) {
        if ((state == StateConnecting) || (state == StateConnected)) {
          string message = "Action impossible while connected.";
          throw new NativeException(ErrorWhileConnected, message);
        }
        if (value == sslStartMode) return;
        sslStartMode = value;
        UpdatePendingFlag();
      }
    }

    public virtual int GetSslStartMode() {
      return sslStartMode;
    }

    /// <summary>
    /// Start mode 3 is the only value that means no SSL; modes 0, 1 and 2 all count as enabled.
    /// </summary>
    public bool IsSslEnabled() {
      return sslStartMode != 3;
    }

    /// <summary>
    /// Turning SSL on uses DefaultSslStartMode, which ResetFields sets to 0 and ResolveSslStartMode
    /// later maps to 1. Turning it off sets mode 3. A call that does not change the enabled state
    /// does nothing.
    /// </summary>
    public void SetSslEnabled(bool value) {
      if (IsSslEnabled() == value) return;
      SetSslStartMode(value ? DefaultSslStartMode : 3);
    }

    /// <summary>
    /// Run at each connect. Mode 0 becomes active mode 1, while 1, 2 and 3 pass through unchanged.
    /// CompleteConnection switches on the active value.
    /// </summary>
    internal virtual void ResolveSslStartMode() {
      ActiveSslStartMode = sslStartMode == 0 ? 1 : sslStartMode;
    }

    public bool GetSslClientMode() {
      return sslClientMode;
    }

    public void SetSslClientMode(bool value) {
      sslClientMode = value;
    }

    public bool GetEnableRenegotiation() {
      return enableRenegotiation;
    }

    public void SetEnableRenegotiation(bool value) {
      enableRenegotiation = value;
    }

    public void SetAllowPlatformAes(bool value) {
      allowPlatformAes = value;
    }

    public bool GetAllowPlatformAes() {
      return allowPlatformAes;
    }

    public bool GetUseDefaultCredentials() {
      return useDefaultCredentials;
    }

    public void SetUseDefaultCredentials(bool value) {
      useDefaultCredentials = value;
    }

    public void StartSsl() {
      StartSslDefault();
    }

    /// <summary>
    /// Clears the handler's SSL layer and the phase, so a later handshake begins from SslPhaseNone.
    /// </summary>
    internal void ResetSslState() {
      Handler.ResetSsl();
      SslPhase = SslPhaseNone;
    }

    /// <summary>
    /// The timeout is in seconds (NegotiateSsl multiplies it by MillisecondsPerSecond). It is the
    /// current RetryCount when a timed call is already running, shown by a nonzero
    /// LastTimeoutStamp, and 20 otherwise.
    /// </summary>
    internal void StartSslDefault() {
      StartSslWithTimeout(LastTimeoutStamp != 0 ? RetryCount : 20);
    }

    /// <summary>
    /// Runs a handshake on a connection that is already open; it throws ErrorInvalidState if the
    /// control is not connected.
    /// </summary>
    internal void StartSslWithTimeout(int timeout) {
      lock (SyncRoot) {
        if (!IsConnected()) {
          string message = "StartSSL can only be invoked while the control is connected.";
          throw new NativeException(ErrorInvalidState, message);
        }
        try {
          NegotiateSsl(timeout);
        } catch (NativeException ex) {
          // A failed handshake closes the connection, ignoring errors from the close, so the
          // socket is not left open after the failure. The handshake error is then rethrown.
          try {
            ConnectInternal(false, false);
          } catch (NativeException) {
            // ignore
          }
          throw ex;
        }
      }
    }

    public virtual void SetExpectedServerCertificate(Certificate2 certificate) {
      expectedServerCertificate = certificate;
    }

    public virtual Certificate2 GetExpectedServerCertificate() {
      return expectedServerCertificate;
    }

    public Certificate2 GetExpectedCertificate() {
      return expectedServerCertificate;
    }

    public virtual Certificate2 GetSslCertificate() {
      return SslCertificate;
    }

    public int GetSslProviderIndex() {
      return SslProvider;
    }

    /// <summary>
    /// The index must be 0, 1 or 2. Index 1 is refused while platform security is off. Setting the
    /// current value returns before any check.
    /// </summary>
    public void SetSslProviderIndex(int value) {
      if (value == SslProvider)
        return;
      if (!ByteConstants.UsePlatformSecurity && value == 1) {
        throw new NativeException(202, "The value set for SSLProvider is not compatible with the value set for UseInternalSecurityAPI");
      }
      if (value < 0 || value > 2)
        throw new NativeException(202, "Invalid value for SSLProvider");
      SslProvider = value;
      // Index 2 sets bit 8 of SslCompatibilityFlags and any other index clears it. Index 1 also
      // clears bit 1. For example, moving from 2 to 1 clears both bits.
      if (value == 2)
        SslCompatibilityFlags = SslCompatibilityFlags | 8;
      else
        SslCompatibilityFlags = SslCompatibilityFlags & ~8;
      if (value == 1)
        SslCompatibilityFlags = SslCompatibilityFlags & ~1;
    }

    /// <summary>
    /// Null clears the certificate. Otherwise the certificate must have a private key and must not
    /// be a smart-card certificate. It also needs either internal-API handling or a nonzero native
    /// handle. Each failed check throws its own error code and leaves the previous certificate in
    /// place.
    /// </summary>
    public virtual void SetSslCertificate(Certificate2 certificate) {
      if (certificate != null) {
        if (!certificate.HasPrivateKey()) {
          string message = "SSLCert must have a private key.";
          throw new NativeException(ErrorNoPrivateKey, message);
        }
        if (certificate.IsSmartCard()) {
          string message = "PKCS11 certificates are not yet supported for this operation.";
          throw new NativeException(ErrorNotSupported, message);
        }
        if (!certificate.ShouldUseInternalApi() && certificate.GetNativeHandle() == IntPtr.Zero) {
          string message = "SSLCert must have an X509 certificate.";
          throw new NativeException(ErrorNoX509Certificate, message);
        }
      }
      SslCertificate = certificate;
    }

    /// <summary>
    /// The provider name is stored trimmed. GetProviderName treats the stored value "*" specially.
    /// </summary>
    public void SetProviderName(string value) {
      lock (SyncRoot) {
        ProviderName = StringUtil.TrimOrEmpty(value);
      }
    }

    /// <summary>
    /// The wildcard "*" is reported as a fixed provider name; any other stored value is returned as
    /// it is.
    /// </summary>
    public string GetProviderName() {
      if (ProviderName.Equals("*")) {
        return "Microsoft Unified Security Protocol Provider";
      }
      return ProviderName;
    }

    /// <summary>
    /// "Internal" switches off platform security through the static ByteConstants setting, whereas
    /// "InternalThisInstance" affects only this control. Any other value switches platform security
    /// on and is kept as the provider name.
    /// </summary>
    public void SetSslProvider(string value) {
      lock (SyncRoot) {
        if (StringUtil.EqualsIgnoreCase(value, "Internal")) {
          ByteConstants.UsePlatformSecurity = false;
        } else if (StringUtil.EqualsIgnoreCase(value, "InternalThisInstance")) {
          SetInternalSecurityForInstance(true);
        } else {
          ByteConstants.UsePlatformSecurity = true;
          SetProviderName(value);
        }
      }
    }

    /// <summary>
    /// Reports "Internal" whenever this control uses the internal security code, whatever provider
    /// name is stored.
    /// </summary>
    public string GetSslProvider() {
      if (UsesInternalSecurity())
        return "Internal";
      return GetProviderName();
    }

    public void SetAcceptAnyServerCert(bool value) {
      acceptAnyServerCert = value;
    }

    public bool GetAcceptAnyServerCert() {
      return acceptAnyServerCert;
    }

    /// <summary>
    /// These are overridable hooks. NegotiateSsl passes IsSecureMode to each new session, and in
    /// this class it always returns false.
    /// </summary>
    public virtual void SetSecureMode(bool value) {}

    public virtual bool IsSecureMode() {
      return false;
    }

    /// <summary>
    /// Returns the certificate that FireSSLServerAuthentication last received, or null before any
    /// handshake.
    /// </summary>
    public virtual Certificate2 GetServerCertificate() {
      return serverCertificate;
    }

    public void SetSslCipherStrength(int value) {
      sslCipherStrength = value;
    }

    public int GetSslCipherStrength() {
      return sslCipherStrength;
    }

    /// <summary>
    /// The stored list is expanded through CipherSuiteNames only when the internal security code
    /// and extended cipher names are both in effect. Otherwise it is returned as stored.
    /// </summary>
    public string GetEnabledCipherSuites() {
      if ((!UsesInternalSecurity()) || (!ByteConstants.ExtendedCipherNames))
        return EnabledCipherSuites;
      return CipherSuiteNames.Expand(EnabledCipherSuites);
    }

    public void SetEnabledCipherSuites(string value) {
      EnabledCipherSuites = value;
    }

    /// <summary>
    /// Bit 2 of SslCompatibilityFlags is set when both bits of 12288 are requested and TLS 1.3 is
    /// not available; CheckSslProvider later reports that case as TLS 1.3 being unsupported. For
    /// example, the default 4032 ANDed with 12288 gives 0, so the bit is cleared.
    /// </summary>
    public void SetEnabledProtocols(int value) {
      if (((value & 12288) == 12288) && !IsTls13Available())
        SslCompatibilityFlags = SslCompatibilityFlags | 2;
      else
        SslCompatibilityFlags = SslCompatibilityFlags & ~2;
      EnabledProtocols = value;
    }

    public int GetEnabledProtocols() {
      return EnabledProtocols;
    }

    public void SetSslSecurityFlags(int value) {
      SslSecurityFlags = value;
    }

    public int GetSslSecurityFlags() {
      return SslSecurityFlags;
    }

    /// <summary>
    /// Any exception from the probe counts as unavailable, so callers can branch on the result
    /// without handling errors.
    /// </summary>
    public static bool IsCfAvailable() {
      try {
        return nsoftware.Sys.Internal.Public.CFLib.IsCFAvailable();
      } catch (Exception) {
        return false;
      }
    }

    /// <summary>
    /// If the lookup throws, host and port keep their incoming values. DetectSystemProxy treats an
    /// empty host or a negative port as no proxy found.
    /// </summary>
    public static void GetMacProxy(string url, ref string host, ref int port) {
      try {
        nsoftware.Sys.Internal.Public.CFLib.GetMacProxy(url, ref host, ref port);
      } catch (Exception) {
        // ignore
      }
    }

    public static bool TryGetCipherId(string name, ref uint id) {
      return NetworkNative.TranslateCipherName(name, ref id);
    }

    /// <summary>
    /// Returns the session cache that NegotiateSsl hands to each new session.
    /// </summary>
    public SessionCache GetProxyProvider() {
      return sessionCache;
    }

    public void SetProxyProvider(SessionCache cache) {
      sessionCache = cache;
    }

    /// <summary>
    /// A ready socket can be attached only while idle, so it cannot replace the socket of a live
    /// connection.
    /// </summary>
    public virtual void SetSocket(System.Net.Sockets.Socket socket) {
      lock (SyncRoot) {
        if (state != StateIdle) {
          string message = "Action impossible in control's present state.";
          throw new NativeException(ErrorInvalidState, message);
        }
        Handler.AttachSocket(socket);
      }
    }

    public virtual void Connect() {
      ConnectTo(GetRemoteHost(), GetRemotePort());
    }

    /// <summary>
    /// The host and port setters throw unless the control is idle or disconnecting, so a connected
    /// control fails before SetConnected is reached.
    /// </summary>
    public virtual void ConnectTo(string host, int port) {
      SetRemoteHost(host);
      SetRemotePort(port);
      SetConnected(true);
    }

    /// <summary>
    /// Logs the request and goes through SetConnected(false), which waits for the disconnect when
    /// RetryCount is positive.
    /// </summary>
    public virtual void Disconnect() {
      Log(LogLevelInfo, "Disconnecting TCP client", "Info");
      SetConnected(false);
    }

    /// <summary>
    /// Starts the call's session with ResetSession4, which also clears the SSL phase here. When
    /// SynchronizeEvents is set, the thread is popped afterwards even if the read throws.
    /// </summary>
    public string ReadLine() {
      lock (SyncRoot) {
        if (state != StateConnected) {
          string message = "Action impossible while not connected.";
          throw new NativeException(ErrorNotConnected, message);
        }
        ResetSession4();
        try {return ReadLineInternal();}
        finally {
          if (SynchronizeEvents) PopThread();
        }
      }
    }

    internal string ReadLineInternal() {
      return ReadLineWithLength(0);
    }

    internal string ReadLineWithLength(int length) {
      return ReadLineWithEncoding(length, null);
    }

    /// <summary>
    /// A null ReceivedResponse marks a read as pending, and ProcessIncomingData fills it when a
    /// line ends. If length is positive, it also fills it once that many bytes are buffered without
    /// a terminator; for example, length 10 returns after 10 bytes. A null encoding uses the
    /// buffer's default text decoding.
    /// </summary>
    internal string ReadLineWithEncoding(int length, string encoding) {
      if (state != StateConnected) {
        string message = "Action impossible while not connected.";
        throw new NativeException(ErrorNotConnected, message);
      }
      readLength = length;
      lineEncoding = encoding;
      ReceivedResponse = null;
      lineBuffer.Clear();
      lineBuffer.SetEncoding(TextEncoder.GetDefaultEncoding());
      SetInputEnabled(true);
      // Each pass waits for the remaining time and stops with LastError, or a connection-closed
      // error, if the link drops first.
      while (ReceivedResponse == null) {
        if (!IsConnected())
          throw LastError != null ? LastError : new NativeException(ErrorConnectionClosed, "Connection closed.");
        WaitRemaining();
      }
      readLength = 0;
      lineEncoding = null;
      return ReceivedResponse;
    }

    public virtual void SendBytes(byte[] data) {
      SendBytesInternal(data);
    }

    public virtual void SendBytesRaw(byte[] data) {
      SendBytesInternal(data);
    }

    public virtual void SendDataRange(byte[] data, int offset, int length) {
      SendData(data, offset, length);
    }

    /// <summary>
    /// Encodes with GetCharset(), whereas SendLine uses TextEncoder's default encoding and appends
    /// CRLF.
    /// </summary>
    public virtual void SendString(string text) {
      SendBytesInternal(StringUtil.Encode(text, GetCharset()));
    }

    public void SendLine(string line) {
      SendBytesInternal(TextEncoder.GetBytes(line + Crlf));
    }

    public virtual FirewallSettings GetFirewallSettings() {
      return Firewall;
    }

    /// <summary>
    /// Allowed only while idle or disconnecting. A clone is stored; if cloning throws, the given
    /// object itself is kept. The stored settings are marked not connected. Null removes the proxy
    /// entirely, and IsFirewallActive then reports false.
    /// </summary>
    public virtual void SetFirewallSettings(FirewallSettings settings) {
      lock (SyncRoot) {
        if ((state != StateIdle) && (state != StateDisconnecting)) {
          string message = "Action impossible in control's present state.";
          throw new NativeException(ErrorInvalidState, message);
        }
        if (settings != null) {
          try {
            Firewall = (FirewallSettings) settings.Clone();
          } catch (Exception) {
            Firewall = settings;
          }
          Firewall.SetConnected(false);
        } else {
          Firewall = null;
        }
      }
    }

    public byte[] GetFirewallData() {
      return firewallData;
    }

    /// <summary>
    /// Copies length bytes starting at offset into a new array. A null array resets the data to
    /// empty. The HTTP CONNECT builders send this data after their headers.
    /// </summary>
    public void SetFirewallDataRange(byte[] data, int offset, int length) {
      lock (SyncRoot) {
        if ((state != StateIdle && state != StateDisconnecting)) {
          string message = "Action impossible in control's present state.";
          throw new NativeException(ErrorInvalidState, message);
        }
        if (data == null) {
          firewallData = ByteConstants.Empty;
          return;
        }
        firewallData = new byte[length];
        ArrayUtil.Copy(data, offset, firewallData, 0, length);
      }
    }

    /// <summary>
    /// A null array is passed with length 0 and becomes empty data.
    /// </summary>
    public void SetFirewallData(byte[] data) {
      SetFirewallDataRange(data, 0, data == null ? 0 : data.Length);
    }

    /// <summary>
    /// The field keeps the host exactly as given, while the handler receives the trimmed value.
    /// </summary>
    public virtual void SetLocalHost(string host) {
      lock (SyncRoot) {
        if ((state == StateIdle) || (state == StateDisconnecting)) {
          LocalHost = host;
          Handler.SetLocalHost(StringUtil.TrimOrEmpty(host));
        } else {
          string message = "Cannot change the LocalHost at this time. A connection is in progress.";
          throw new NativeException(ErrorLocalHostLocked, message);
        }
      }
    }

    /// <summary>
    /// While connected, a stored LocalHost (for example the address set by a SOCKS5 BIND reply)
    /// takes priority over the handler's own value.
    /// </summary>
    public virtual string GetLocalHost() {
      lock (SyncRoot) {
        return state == StateConnected && LocalHost.Length > 0 ? LocalHost : Handler.GetLocalHost();
      }
    }

    public virtual void SetLocalPort(int port) {
      lock (SyncRoot) {
        if ((state == StateIdle) || (state == StateDisconnecting)) {
          Handler.SetLocalPort(port);
        } else {
          string message = "Cannot change the LocalPort at this time. A connection is in progress.";
          throw new NativeException(ErrorLocalPortLocked, message);
        }
      }
    }

    /// <summary>
    /// While connected, a nonzero ActiveLocalPort set from a SOCKS5 BIND reply is reported instead
    /// of the handler's port.
    /// </summary>
    public virtual int GetLocalPort() {
      lock (SyncRoot) {
        return state == StateConnected && ActiveLocalPort != 0 ? ActiveLocalPort : Handler.GetLocalPort();
      }
    }

    public virtual void SetRemoteHost(string host) {
      lock (SyncRoot) {
        if ((state == StateIdle) || (state == StateDisconnecting)) {
          remoteHost = StringUtil.TrimOrEmpty(host);
        } else {
          string message = "Cannot change the RemoteHost at this time. A connection is in progress.";
          throw new NativeException(ErrorRemoteHostLocked, message);
        }
      }
    }

    public virtual string GetRemoteHost() {
      return remoteHost;
    }

    /// <summary>
    /// Asks the handler for the host it is actually connected to, which is the proxy when a proxy
    /// is in use. Errors and a missing handler both give an empty string.
    /// </summary>
    public string GetRemoteHostIp() {
      try {
        if (Handler != null) return Handler.GetRemoteHost();
      } catch (Exception) {
        // ignore
      }
      return "";
    }

    public string GetSslServerName() {
      return sslServerName;
    }

    /// <summary>
    /// Null is stored as an empty string. NegotiateSsl then falls back to the remote host name when
    /// acting as a client.
    /// </summary>
    public void SetSslServerName(string name) {
      if (name == null) name = "";
      sslServerName = name;
    }

    public void SetRemotePort(int port) {
      lock (SyncRoot) {
        if ((state == StateIdle) || (state == StateDisconnecting)) {
          remotePort = port;
        } else {
          string message = "Cannot change the RemotePort at this time. A connection is in progress.";
          throw new NativeException(ErrorRemotePortLocked, message);
        }
      }
    }

    public virtual int GetRemotePort() {
      return remotePort;
    }

    /// <summary>
    /// Also clears the SSL phase, so every fresh timed call or connect starts with no handshake
    /// recorded.
    /// </summary>
    internal override void ResetSession4() {
      base.ResetSession4();
      SslPhase = SslPhaseNone;
    }

    /// <summary>
    /// Connecting throws if the control is already connecting or connected. The call waits when
    /// RetryCount is positive, or when connecting with a positive connectionTimeout.
    /// </summary>
    public virtual void SetConnected(bool connect) {
      lock (SyncRoot) {
        bool wait = (RetryCount > 0) || (connect && (connectionTimeout > 0));
        // The call owns the timing window only if it waits and no outer call has stamped a timeout
        // already. Only the owner starts the session and clears LastTimeoutStamp afterwards.
        bool ownsTimeout = wait && (LastTimeoutStamp == 0);
        if (connect) {
          if (state == StateConnecting) {
            string message = "Already connecting. If you want to reconnect, close the current connection first.";
            throw new NativeException(ErrorAlreadyConnecting, message);
          }
          if (state == StateConnected) {
            string message = "Already connected. If you want to reconnect, close the current connection first.";
            throw new NativeException(ErrorAlreadyConnected, message);
          }
          // When no session is started, only the SSL phase is cleared, so an outer timed call
          // keeps its stamp.
          if (ownsTimeout) ResetSession4();
          else SslPhase = SslPhaseNone;
        }
        try {
          ConnectInternal(connect, wait);
        }
        finally {
          if (ownsTimeout) {
            LastTimeoutStamp = 0;
            if (SynchronizeEvents) PopThread();
          }
        }
      }
    }

    /// <summary>
    /// Opens or closes the connection and, in blocking mode, waits for the state to change.
    /// Connecting resolves the SSL mode and applies proxy detection and proxy exceptions. It then
    /// points the handler at either the proxy or the remote host. Disconnecting an idle control
    /// only resets the handler.
    /// </summary>
    internal virtual void ConnectInternal(bool connect, bool wait) {
      int savedRetryCount = RetryCount;
      long savedTimeoutStamp = LastTimeoutStamp;
      bool timeoutOverridden = false;
      // A positive connectionTimeout replaces RetryCount for this connect only; the finally block
      // restores it. A waited disconnect with a positive RetryCount stamps the timeout instead.
      if (connect && wait) {
        if (connectionTimeout > 0) {
          RetryCount = connectionTimeout;
          timeoutOverridden = true;
        }
        if (RetryCount > 0) ResetSession4();
      } else if (!connect && wait && (RetryCount > 0)) StampTimeout();
      try {
        int previousState;
        if (connect) {
          ResolveSslStartMode();
          CheckSslProtocols();
          // Auto-detection runs only while not connected and only when no proxy authentication is
          // set. A host that the system configuration bypasses gets proxy type none, and any other
          // host is looked up through DetectSystemProxy.
          if (!IsConnected() && (Firewall != null) && Firewall.IsAutoDetect() && !Firewall.UsesAuthentication())
            if (!ProxyConfiguration.IsAddressBypassed(remoteHost, remotePort, null))
              DetectSystemProxy();
            else
              Firewall.SetProxyType(FirewallNone);
          // A match in the user's proxy exceptions list disables the proxy for this connection
          // without changing its type. IsFirewallActive reflects this.
          bool bypassed = ProxyConfiguration.MatchesBypassEntry(GetProxyExceptionsList(), remoteHost, remotePort, null);
          if (Firewall != null) {
            Firewall.SetEnabled(!bypassed);
          }
          // With an active proxy, the socket is opened to the proxy's host and port; the real
          // remote host is named later in the proxy request.
          if (IsFirewallActive()) {
            Handler.SetRemoteHost(Firewall.GetHost());
            Handler.SetRemotePort(Firewall.GetPort());
          } else {
            Handler.SetRemoteHost(remoteHost);
            Handler.SetRemotePort(remotePort);
          }
          negotiatedCipherInfo = "";
          state = StateConnecting;
          proxyState = 0;
          lineBuffer.Clear();
          // Clearing the last error matters because ProcessIncomingData drops all input while
          // LastError is set.
          OnError(null);
          Handler.SetReceiving(true);
        } else {
          // Disconnecting an idle control only resets the handler and leaves state unchanged.
          if (state == StateIdle) {
            Handler.ChangeConnection(false, false);
            return;
          }
          state = StateDisconnecting;
        }
        waitMode = wait ? WaitModeBlocking : WaitModeAsync;
        // Recorded after the state change. The blocking loop waits until a callback moves state
        // away from this value and no SSL negotiation is running.
        previousState = state;
        try {
          Handler.ChangeConnection(connect, wait);
        } catch (NativeException ex) {
          // A failed handler call returns the state to Idle. The only exception is a connect
          // during which a callback has already moved the state to Disconnecting. The error is
          // then rethrown.
          if ((connect && state == StateDisconnecting) == false) {
            state = StateIdle;
          }
          throw ex;
        }
        if (waitMode == WaitModeBlocking) {
          while ((previousState == state) || sslNegotiating) {
            try {
              WaitRemaining();
            } catch (NativeException ex) {
              // A wait failure drops the connection. A disconnect event is raised only if the
              // failure happened after the connection had completed.
              bool wasConnected = state == StateConnected;
              state = StateIdle;
              Handler.ChangeConnection(false, false);
              if (wasConnected) OnDisconnectResult(ex);
              throw ex;
            }
          }
        }
      } finally {
        // Restores RetryCount after an overridden connect. When AbsoluteTimeout is set, it also
        // restores the outer call's timeout stamp, so that call's deadline still holds.
        if (timeoutOverridden) {
          RetryCount = savedRetryCount;
          if (AbsoluteTimeout) LastTimeoutStamp = savedTimeoutStamp;
        }
      }
    }

    /// <summary>
    /// Off Windows, when the native lookup is available, an HTTPS proxy for the target is preferred
    /// and a SOCKS proxy is tried next. Otherwise the system proxy string is parsed. A proxy found
    /// either way sets the firewall host, port and type.
    /// </summary>
    private void DetectSystemProxy() {
      if (!ByteConstants.IsWindows() && IsCfAvailable()) {
        string proxyHost = "";
        int proxyPort = -1;
        GetMacProxy("https://" + remoteHost, ref proxyHost, ref proxyPort);
        if (proxyHost.Length > 0 && proxyPort > -1) {
          Firewall.SetHost(proxyHost);
          Firewall.SetPort(proxyPort);
          Firewall.SetProxyType(FirewallTunnel);
          return;
        }
        GetMacProxy("socks://" + remoteHost + ":" + remotePort, ref proxyHost, ref proxyPort);
        if (proxyHost.Length > 0 && proxyPort > -1) {
          Firewall.SetHost(proxyHost);
          Firewall.SetPort(proxyPort);
          Firewall.SetProxyType(FirewallSocks5);
          return;
        }
      }
      // Nothing changes when no system proxy is enabled, so the firewall keeps type and host from
      // before.
      if (!ProxyConfiguration.IsProxyEnabled(RaiseProxyReadErrors)) return;
      StringTokenizer tokenizer = new StringTokenizer(ProxyConfiguration.GetProxyServer(RaiseProxyReadErrors), ";");
      string socksHost = "";
      string httpsHost = "";
      int socksPort = -1;
      int httpsPort = -1;
      while (tokenizer.HasMoreTokens()) {
        string entry = tokenizer.NextToken();
        int equalsIndex = entry.IndexOf("=", StringComparison.Ordinal);
        int colonIndex = entry.IndexOf(":", StringComparison.Ordinal);
        // Only entries beginning with "socks=" or "https=" are used. The host is the text between
        // '=' and the first ':', and the rest is the port. For example,
        // "socks=gw:1080;https=px:8080" yields a SOCKS entry gw:1080 and an HTTPS entry px:8080. A
        // non-numeric port throws FormatException.
        if ((equalsIndex > -1) && (colonIndex > -1) && entry.StartsWith("socks=", StringComparison.Ordinal)) {
          socksHost = StringUtil.Substring(entry, equalsIndex + 1, colonIndex);
          socksPort = int.Parse(StringUtil.SubstringFrom(entry, colonIndex + 1).Trim());
        } else if ((equalsIndex > -1) && (colonIndex > -1) && entry.StartsWith("https=", StringComparison.Ordinal)) {
          httpsHost = StringUtil.Substring(entry, equalsIndex + 1, colonIndex);
          httpsPort = int.Parse(StringUtil.SubstringFrom(entry, colonIndex + 1).Trim());
        }
      }
      // The HTTPS entry wins over SOCKS. In the example above the firewall becomes a tunnel to px
      // on port 8080.
      if ((httpsHost.Length > 0) && (httpsPort > -1)) {
        Firewall.SetHost(httpsHost);
        Firewall.SetPort(httpsPort);
        Firewall.SetProxyType(FirewallTunnel);
      } else if ((socksHost.Length > 0) && (socksPort > -1)) {
        Firewall.SetHost(socksHost);
        Firewall.SetPort(socksPort);
        Firewall.SetProxyType(FirewallSocks5);
      }
    }

    public bool GetCustomFlag() {
      return customFlag;
    }

    public void SetCustomFlag(bool value) {
      customFlag = value;
    }

    public bool GetCustomFlag2() {
      return customFlag2;
    }

    public void SetCustomFlag2(bool value) {
      customFlag2 = value;
    }

    public bool IsDisconnected() {
      return state == StateIdle;
    }

    public bool IsConnecting() {
      return state == StateConnecting;
    }

    public virtual bool IsConnected() {
      return state == StateConnected;
    }

    /// <summary>
    /// Same test as IsConnected, but not overridable, so the idle check in WaitFor cannot be
    /// changed by a subclass.
    /// </summary>
    private bool IsConnectedInternal() {
      return state == StateConnected;
    }

    public bool IsDisconnecting() {
      return state == StateDisconnecting;
    }

    /// <summary>
    /// Tells whether a session object belongs to this control's handler, so callbacks from an
    /// earlier session can be told apart.
    /// </summary>
    internal bool IsCurrentSession(IClientSession session) {
      return (Handler != null) && (Handler.GetSession() == session);
    }

    public virtual void PauseInput() {
      SetInputEnabled(false);
    }

    public virtual void ResumeInput() {
      SetInputEnabled(true);
    }

    /// <summary>
    /// Always stores the flag but passes it to the handler only while connected. CompleteConnection
    /// applies the stored value when a connection finishes.
    /// </summary>
    public virtual void SetInputEnabled(bool enabled) {
      lock (SyncRoot) {
        inputEnabled = enabled;
        if (state == StateConnected) Handler.SetReceiving(enabled);
      }
    }

    public bool IsInputEnabled() {
      return GetInputEnabled();
    }

    public bool GetInputEnabled() {
      return inputEnabled;
    }

    /// <summary>
    /// Stores a copy of the terminator, with null treated as empty. The handler gets it now if
    /// connected, otherwise RestoreLineSettings applies it when the connection completes.
    /// </summary>
    public void SetCommandBuffer(byte[] terminator) {
      lock (SyncRoot) {
        lineTerminator = StringUtil.CopyOrEmpty(terminator);
        if (state == StateConnected) Handler.SetLineTerminator(lineTerminator);
      }
    }

    /// <summary>
    /// Input is paused while terminator, length and mode change, so no data is framed under a mix
    /// of old and new settings. Afterwards input is put back to its earlier state.
    /// </summary>
    public void ConfigureLineMode(byte[] terminator, int maxLength, bool singleLine) {
      lock (SyncRoot) {
        bool wasEnabled = GetInputEnabled();
        SetInputEnabled(false);
        SetCommandBuffer(terminator);
        SetMaxLineLength(maxLength);
        SetIsSingleLineMode(singleLine);
        SetInputEnabled(wasEnabled);
      }
    }

    public void SetCommandBufferRange(byte[] data, int offset, int length) {
      // Takes length bytes starting at offset as the terminator.
      SetCommandBuffer(StringUtil.SubArray(data, offset, length));
    }

    public byte[] GetCommandBuffer() {
      return lineTerminator;
    }

    /// <summary>
    /// Streams a file through WriteStream and counts the bytes sent, which GetBytesAvailable
    /// reports meanwhile. The file is always closed afterwards. Read errors are already turned into
    /// ErrorStreamRead inside WriteStream, so this catch maps the remaining IO failures, such as
    /// failing to open the file, to ErrorFileOpen.
    /// </summary>
    public virtual void StartSslFromFile(string fileName) {
      try {
        sendingFile = true;
        fileBytesSent = 0;
        WriteStream(ByteStream.FromStream(new RewindableStream(ByteStream.ToStream(new FileReadStream(fileName)))), true);
      } catch (System.IO.IOException ex) {
        string message = "Could not open file: " + NativeException.GetMessage(ex);
        throw new NativeException(ErrorFileOpen, message);
      }
    }

    public void SendStream(ByteStream stream) {
      sendingFile = false;
      WriteStream(stream, CloseStreamAfterTransfer);
    }

    /// <summary>
    /// Needs blocking behaviour: it fails if the handler is non-blocking and RetryCount is 0.
    /// Owning the timing window works as in SetConnected. The stream is closed afterwards when
    /// closeAfter is set, even after an error.
    /// </summary>
    public virtual void WriteStream(ByteStream stream, bool closeAfter) {
      try {
        if (!Handler.GetBlocking() && (GetRetryCount() == 0)) {
          string message = "This operation cannot be performed in a non-blocking manner.";
          throw new NativeException(ErrorNotSupported, message);
        }
        bool ownsTimeout = (RetryCount > 0) && (LastTimeoutStamp == 0);
        if (ownsTimeout) ResetSession4();
        try {
          // The read buffer matches the send buffer size, with 65536 used when that size is 0.
          byte[] buffer = new byte[GetOutBufferSize() == 0 ? 65536 : GetOutBufferSize()];
          int count = -1;
          while ((count = stream.ReadRange(buffer, 0, buffer.Length)) > 0)
            lock (SyncRoot) {
              // Each block is sent under the lock through SendChunkedRange, which rechecks the
              // connection before every piece.
              SendRange(buffer, 0, count, 1);
              if (sendingFile) fileBytesSent = fileBytesSent + count;
            }
        }
        finally {
          if (ownsTimeout) {
            LastTimeoutStamp = 0;
            if (SynchronizeEvents) PopThread();
          }
        }
      } catch (System.IO.IOException ex) {
        string message = "Cannot read from stream: " + NativeException.GetMessage(ex);
        throw new NativeException(ErrorStreamRead, message);
      } finally {
        try {
          if (closeAfter && stream != null) stream.Close();
        } catch (System.IO.IOException) {
          // ignore
        }
      }
    }

    public virtual void SetLogStream(ByteStream stream) {
      logStream = stream;
    }

    /// <summary>
    /// Drops the connection without waiting and ignores any error.
    /// </summary>
    protected internal virtual void Abort() {
      try {
        ConnectInternal(false, false);
      } catch (NativeException) {
        // ignore
      }
    }

    /// <summary>
    /// Empty or null data is ignored; anything else goes to the handler's urgent-data send.
    /// </summary>
    public void SendRaw(byte[] data) {
      if (data == null || data.Length == 0) return;
      Handler.SendUrgentData(data);
    }

    public void SendBytesInternal(byte[] data) {
      if ((data == null) || (data.Length == 0)) {
        return;
      }
      SendData(data, 0, data.Length);
    }

    /// <summary>
    /// Clears the file-sending flag, so GetBytesAvailable stops reporting file progress. Null data
    /// or zero length returns before the connection check, so it does not throw even when not
    /// connected.
    /// </summary>
    public virtual void SendData(byte[] data, int offset, int length) {
      sendingFile = false;
      if ((data == null) || (length == 0)) return;
      lock (SyncRoot) {
        if (state == StateConnected) {
          // Takes ownership of the timing window only when no outer call already holds it, the
          // same rule as SetConnected.
          bool ownsTimeout = RetryCount > 0 && (LastTimeoutStamp == 0);
          if (ownsTimeout) ResetSession4();
          try {
            Handler.Send(data, offset, length);
          }
          finally {
            if (ownsTimeout) {
              LastTimeoutStamp = 0;
              if (SynchronizeEvents) PopThread();
            }
          }
        } else {
          string message = "Action impossible while not connected.";
          throw new NativeException(ErrorNotConnected, message);
        }
      }
    }

    internal void SendChunked(byte[] data, int flags, int chunkSize) {
      SendChunkedRange(data, 0, data.Length, flags, chunkSize);
    }

    /// <summary>
    /// Splits the range into pieces of at most chunkSize bytes. For example, 150000 bytes at 65536
    /// go out as 65536, 65536 and 18928. The connection is checked before each piece, so a drop
    /// partway through throws after the earlier pieces are sent.
    /// </summary>
    internal void SendChunkedRange(byte[] data, int offset, int length, int flags, int chunkSize) {
      lock (SyncRoot) {
        while (length > 0) {
          if (state != StateConnected) {
            string message = "Action impossible while not connected.";
            throw new NativeException(ErrorNotConnected, message);
          }
          int count = length > chunkSize ? chunkSize : length;
          Handler.SendWithFlags(data, offset, count, flags);
          offset = offset + count;
          length = length - count;
        }
      }
    }

    internal virtual void SendWithFlags(byte[] data, int flags) {
      SendChunkedRange(data, 0, data.Length, flags, 65536);
    }

    internal void SendRange(byte[] data, int offset, int length, int flags) {
      SendChunkedRange(data, offset, length, flags, 65536);
    }

    /// <summary>
    /// While a file is being sent, this reports the file bytes sent so far. In blocking mode
    /// (RetryCount not 0) it reports 0. Otherwise it asks the handler how many bytes are available.
    /// </summary>
    public virtual int GetBytesAvailable() {
      lock (SyncRoot) {
        if (state != StateConnected) return 0;
        if (sendingFile) return fileBytesSent;
        if (GetRetryCount() != 0) return 0;
        return Handler.GetAvailableBytes();
      }
    }

    public virtual bool IsShutdown() {
      return IsSocketShutdown;
    }

    /// <summary>
    /// The value is stored and passed to the handler right away. RestoreLineSettings applies it
    /// again after each connection completes.
    /// </summary>
    public void SetMaxLineLength(int length) {
      lock (SyncRoot) {
        maxLineLength = length;
        Handler.SetMaxLineLength(length);
      }
    }

    // Datagram mode: received data is delivered as it comes, without line framing.
    public void SetDatagramMode(bool value) { if (value) SetMaxLineLength(0); }

    public int GetMaxLineLength() {
      return maxLineLength;
    }

    /// <summary>
    /// Both this and SetDataChunkSizeInternal flush unless a flush is already running. Lowering the
    /// size releases every full chunk already buffered, and setting 0 releases everything buffered
    /// as one block.
    /// </summary>
    public void SetDataChunkSize(int size) {
      SetDataChunkSizeInternal(size);
      if (!flushingChunks)
        FlushChunks(ByteConstants.Empty, 0, 0, false);
    }

    public void SetDataChunkSizeInternal(int size) {
      lock (SyncRoot) {
        dataChunkSize = size;
        if (!flushingChunks)
          FlushChunks(ByteConstants.Empty, 0, 0, false);
      }
    }

    public int GetDataChunkSize() {
      return dataChunkSize;
    }

    public bool GetUseHttpPolicyFileMethod() {
      return Handler.GetUseHttpPolicyFileMethod();
    }

    public void SetUseHttpPolicyFileMethod(bool value) {
      lock (SyncRoot) {
        Handler.SetUseHttpPolicyFileMethod(value);
      }
    }

    /// <summary>
    /// The socket-option setters below lock SyncRoot and pass the value to the handler; the getters
    /// read it back without locking.
    /// </summary>
    public void SetLinger(bool value) {
      lock (SyncRoot) {
        Handler.SetLingerEnabled(value);
      }
    }

    public bool GetLinger() {
      return Handler.GetLingerEnabled();
    }

    public void SetLingerTime(int value) {
      lock (SyncRoot) {
        Handler.SetLingerTime(value);
      }
    }

    public int GetLingerTime() {
      return Handler.GetLingerTime();
    }

    public void SetOutOfBandInline(bool value) {
      lock (SyncRoot) {
        Handler.SetOutOfBandInline(value);
      }
    }

    public bool GetOutOfBandInline() {
      return Handler.GetOutOfBandInline();
    }

    public void SetTcpNoDelay(bool value) {
      lock (SyncRoot) {
        Handler.SetNoDelay(value);
      }
    }

    public bool GetTcpNoDelay() {
      return Handler.GetNoDelay();
    }

    public virtual void SetTcpKeepAlive(bool value) {
      lock (SyncRoot) {
        Handler.ApplyKeepAlive(value);
      }
    }

    public virtual bool GetTcpKeepAlive() {
      return Handler.GetKeepAliveEnabled();
    }

    public void SetKeepAliveTime(int value) {
      lock (SyncRoot) {
        Handler.SetKeepAliveTime(value);
      }
    }

    public int GetKeepAliveTime() {
      return Handler.GetKeepAliveTime();
    }

    public virtual void SetKeepAliveInterval(int value) {
      lock (SyncRoot) {
        Handler.SetKeepAliveInterval(value);
      }
    }

    public virtual int GetKeepAliveInterval() {
      return Handler.GetKeepAliveInterval();
    }

    /// <summary>
    /// Goes through ApplyReceiveBufferSize, unlike the RecvBufferSize option, which calls
    /// SetReceiveBufferSize directly.
    /// </summary>
    public virtual void SetInBufferSize(int size) {
      lock (SyncRoot) {
        Handler.ApplyReceiveBufferSize(size);
      }
    }

    public int GetInBufferSize() {
      return Handler.GetReceiveBufferSize();
    }

    public virtual void SetOutBufferSize(int size) {
      lock (SyncRoot) {
        Handler.ApplySendBufferSize(size);
      }
    }

    public int GetOutBufferSize() {
      return Handler.GetSendBufferSize();
    }

    internal void SetMaxTransferRate(long rate) {
      lock (SyncRoot) {
        Handler.SetMaxTransferRate(rate);
      }
    }

    internal long GetMaxTransferRate() {
      return Handler.GetMaxTransferRate();
    }

    /// <summary>
    /// A positive retry count makes the handler blocking and zero makes it non-blocking;
    /// WriteStream and GetBytesAvailable depend on this.
    /// </summary>
    public override void SetRetryCount(int count) {
      base.SetRetryCount(count);
      Handler.SetBlocking(count > 0);
    }

    /// <summary>
    /// A proxy is in effect only when settings exist, the type is not none, and ConnectInternal did
    /// not disable it through the exceptions list.
    /// </summary>
    public bool IsFirewallActive() {
      return (Firewall != null) && (Firewall.GetProxyType() != FirewallNone) && Firewall.IsEnabled();
    }

    /// <summary>
    /// Uses the value from Firewall.GetFallbackHost() as the User-Agent. Null or empty leaves the
    /// header out.
    /// </summary>
    private string BuildUserAgentHeader() {
      string userAgent = Firewall.GetFallbackHost();
      if ((userAgent != null) && !StringUtil.IsNullOrEmpty(userAgent))
        return "User-Agent: " + userAgent + Crlf;
      return "";
    }

    /// <summary>
    /// Builds a plain CONNECT request. For example, host h and port 443 under HTTP/1.1 give
    /// "CONNECT h:443 HTTP/1.1" plus a Host line. HTTP/1.0 leaves the Host line out. A Basic
    /// Proxy-Authorization line is added when an authorization value is set. Firewall data is
    /// written before the final CRLF, so it can carry extra header lines.
    /// </summary>
    private void SendHttpConnect() {
      string request = "CONNECT " + remoteHost + ":" + remotePort + " " + firewallHttpVersion + Crlf +
        (!StringUtil.EqualsIgnoreCase(firewallHttpVersion, "HTTP/1.0")
          ? "Host: " + remoteHost + ":" + remotePort + Crlf
          : "");
      string authorization = Firewall.GetAuthorization();
      if (authorization.Length > 0) {
        request = request + "Proxy-Authorization: Basic " + authorization + Crlf;
      }
      request = request + BuildUserAgentHeader();
      WriteRawData(StringUtil.StringToBytes(request));
      if (firewallData.Length != 0) WriteRawData(firewallData);
      WriteRawData(ByteConstants.CrlfBytes);
    }

    /// <summary>
    /// Collects the proxy's reply for a plain HTTP tunnel. Partial data builds up until the first
    /// line event, which becomes the stored response minus a trailing CR. The status is checked
    /// only on a later line event that is empty or starts with CR. Byte 9 of "HTTP/1.1 200 ..." is
    /// the first digit of the status code: 2 opens the tunnel and 4 or 5 is a firewall error.
    /// </summary>
    private void HandleTunnelResponse(byte[] data, bool isLine) {
      int length = data.Length;
      if (firewallResponse == null) {
        if (isLine) {
          firewallBuffer.AppendRange(data, 0, data.Length);
          int end = firewallBuffer.Length();
          if (firewallBuffer.ByteAt(end - 1) == 13) {
            end--;
            length--;
          }
          firewallResponse = firewallBuffer.Slice(0, end);
        } else {
          firewallBuffer.Append(data);
        }
      } else if (isLine) {
        if ((data.Length == 0) || (data[0] == 13)) {
          try {
            if (firewallResponse[9] == '2') {
              OnTunnelEstablished();
            } else if ((firewallResponse[9] == '4') || (firewallResponse[9] == '5')) {
              string message = "Firewall error. " + StringUtil.Decode(firewallResponse, httpErrorEncoding) + ".";
              FireError(ErrorFirewall, message);
              throw new NativeException(ErrorFirewall, message);
            }
          } catch (Exception) {
            // Every exception inside the check is rethrown as the same firewall error with the
            // decoded response, including an index past the end of a short reply.
            throw new NativeException(ErrorFirewall, "Firewall error. " + StringUtil.Decode(firewallResponse, httpErrorEncoding) + ".");
          }
        }
      }
      // Subclasses see the reply through ProcessRawData, minus the trailing CR trimmed from the
      // first line.
      if (length == data.Length) ProcessRawData(data);
      else ProcessRawData(StringUtil.SubArray(data, 0, length));
    }

    /// <summary>
    /// Every proxy type other than NTLM, including both Negotiate types, is given the "Negotiate"
    /// scheme.
    /// </summary>
    private string GetAuthScheme() {
      if (Firewall.GetProxyType() != FirewallNtlm) return "Negotiate";
      return "NTLM";
    }

    private object GetSessionContext() {
      if (Handler.GetSession() != null)
        return Handler.GetSession().GetContext();
      return null;
    }

    /// <summary>
    /// The authenticator is created once and then reused for the rest of the exchange. NTLMv2,
    /// flags, option and server certificate are fixed at creation, and only the no-LM setting is
    /// renewed on every call. The challenge is Base64-decoded before use. The token is
    /// Base64-encoded with CRLFs removed so it fits on one header line. A null token gives an empty
    /// string.
    /// </summary>
    internal string BuildAuthToken(string scheme, string user, string password, string host, string challenge) {
      if (authenticator == null) {
        authenticator = new NtlmAuthenticator(false, UseSystemSspi, ExtendedProtection);
        authenticator.SetUseNtlmV2(GetUseNtlmV2());
        authenticator.SetFlags(NtlmFlags);
        authenticator.SetOption(NtlmOption);
        authenticator.SetServerCertificate(GetServerCertificate());
      }
      try {
        authenticator.SetNoLmResponse(noLmResponse);
        byte[] challengeBytes = StringUtil.Base64Decode(StringUtil.ToAsciiBytes(challenge));
        byte[] token = authenticator.CreateToken(scheme, user, Domain, password, host, challengeBytes, GetSessionContext());
        if (token == null) {
          return "";
        } else {
          return StringUtil.AsciiToString(StringUtil.Base64Encode(token)).Replace(Crlf, "");
        }
      } catch (Exception ex) {
        // Any failure is rethrown as a NativeException with code 0 and the original message.
        throw new NativeException(0, NativeException.GetMessage(ex));
      }
    }

    /// <summary>
    /// Returns empty bytes when no authenticator has been created yet.
    /// </summary>
    internal byte[] GetSessionKey() {
      if (authenticator != null) {
        return authenticator.GetSessionKey();
      }
      return ByteConstants.Empty;
    }

    /// <summary>
    /// The challenge is decoded from Base64 and the reply encoded back. The authenticator reports
    /// through done[0] whether the exchange has finished. With no authenticator the result is an
    /// empty string.
    /// </summary>
    internal string ProcessAuthChallenge(string challenge, int flags, bool[] done) {
      if (authenticator == null) return "";
      try {
        byte[] challengeBytes = StringUtil.Base64Decode(StringUtil.ToAsciiBytes(challenge));
        return StringUtil.AsciiToString(StringUtil.Base64Encode(authenticator.ProcessChallenge(challengeBytes, flags, done)));
      } catch (Exception ex) {
        throw new NativeException(0, NativeException.GetMessage(ex));
      }
    }

    internal string WrapAuthMessage(byte[] message, int flags, bool encrypt) {
      if (authenticator == null) return "";
      try {
        return StringUtil.AsciiToString(StringUtil.Base64Encode(authenticator.Wrap(message, flags, encrypt))).Replace(Crlf, "");
      } catch (Exception ex) {
        throw new NativeException(0, NativeException.GetMessage(ex));
      }
    }

    /// <summary>
    /// Processes the challenge, then wraps and encrypts a message made of four header bytes, the
    /// first set to 1, followed by the user bytes. For example, user "bob" gives the 7 bytes 1, 0,
    /// 0, 0, 'b', 'o', 'b'.
    /// </summary>
    internal string BuildWrappedToken(string challenge, string user) {
      if (authenticator == null) return "";
      bool[] done = new bool[1];
      ProcessAuthChallenge(challenge, 0, done);
      byte[] userBytes = StringUtil.StringToBytes(user);
      byte[] message = new byte[4 + userBytes.Length];
      message[0] = 1;
      ArrayUtil.Copy(userBytes, 0, message, 4, userBytes.Length);
      return WrapAuthMessage(message, 0, true);
    }

    /// <summary>
    /// Sends bytes straight through the handler; the proxy and SOCKS requests use this path.
    /// </summary>
    protected internal virtual void WriteRawData(byte[] data) {
      Handler.SendRawData(data);
    }

    /// <summary>
    /// Sends the first CONNECT for NTLM or Negotiate proxies, with a token built from an empty
    /// challenge and the proxy credentials. IPv6 literals are put in brackets, as in "[::1]:443".
    /// Firewall data follows the complete request. proxyState becomes NtlmStatus, so
    /// HandleNtlmResponse expects the status line next.
    /// </summary>
    private void SendNtlmConnect() {
      string token = BuildAuthToken(GetAuthScheme(), Firewall.GetUser(), Firewall.GetPassword(),
        GetRemoteHost(), "");
      Log(LogLevelVerbose, GetNtlmLog(), "Info");
      string host = remoteHost;
      if (ThreadWaiter.IsIPv6Literal(remoteHost)) {
        host = "[" + host + "]";
      }
      string request = "CONNECT " + host + ":" + remotePort + " " + firewallHttpVersion + Crlf +
        (!StringUtil.EqualsIgnoreCase(firewallHttpVersion, "HTTP/1.0") ? "Host: " + host + ":" + remotePort + Crlf : "") +
        "Proxy-Authorization: " + GetAuthScheme() + " " + token + Crlf + "Proxy-Connection: Keep-Alive\r\n" + BuildUserAgentHeader() + Crlf;
      WriteRawData(StringUtil.StringToBytes(request));
      if (firewallData.Length != 0) WriteRawData(firewallData);
      proxyState = NtlmStatus;
    }

    /// <summary>
    /// Like the NTLM request, but the Negotiate token is taken as it is from the firewall's
    /// authorization setting instead of being built here.
    /// </summary>
    private void SendNegotiateConnect() {
      string host = remoteHost;
      if (ThreadWaiter.IsIPv6Literal(remoteHost)) {
        host = "[" + host + "]";
      }
      string request = "CONNECT " + host + ":" + remotePort + " " + firewallHttpVersion + Crlf +
        (!StringUtil.EqualsIgnoreCase(firewallHttpVersion, "HTTP/1.0") ? "Host: " + host + ":" + remotePort + Crlf : "") +
        "Proxy-Authorization: Negotiate " + Firewall.GetAuthorization() + Crlf +
        "Proxy-Connection: Keep-Alive\r\n" + BuildUserAgentHeader() + Crlf;
      WriteRawData(StringUtil.StringToBytes(request));
      if (firewallData.Length != 0) WriteRawData(firewallData);
      proxyState = NtlmStatus;
    }

    /// <summary>
    /// Sends an unauthenticated CONNECT to draw a Digest challenge. This request always carries a
    /// Host line, whatever the HTTP version. proxyState becomes DigestStatus.
    /// </summary>
    private void SendDigestConnect() {
      string request = "CONNECT " + remoteHost + ":" + remotePort + " " + firewallHttpVersion +
"\r\nHost: " + remoteHost + ":" + remotePort + "\r\nContent-Length: 0\r\n" +
"Proxy-Connection: Keep-Alive\r\nPragma: no-cache\r\n" + BuildUserAgentHeader() + Crlf;
      WriteRawData(StringUtil.StringToBytes(request));
      if (firewallData.Length != 0) WriteRawData(firewallData);
      proxyState = DigestStatus;
    }

    /// <summary>
    /// Steps through the Digest exchange one reply line at a time. It reads the status, then the
    /// headers holding the challenge, then skips the body (plain or chunked). It then sends an
    /// authenticated CONNECT and checks the final status. Raw data received in single-line mode is
    /// buffered until a full line arrives. lineBuffer is cleared after each pass.
    /// </summary>
    private void HandleDigestResponse(byte[] data, bool isLine) {
      lineBuffer.Append(data);
      if ((!isLine) && Handler.GetSingleLineMode()) return;
      string line = "";
      int first = 0;
      int second = 0;
      string code = "";
      string reason = "";
      switch (proxyState) {
      case DigestStatus: {
        // Reads the status line. For example, "HTTP/1.1 407 Proxy Authentication Required" has
        // spaces at 8 and 12, so code is "407" and reason is the rest. 401 and 407 go on to the
        // headers. A 2xx status opens the tunnel right away. Anything else drops the connection
        // and throws.
        line = lineBuffer.ReadText();
        first = line.IndexOf(" ", StringComparison.Ordinal);
        second = line.IndexOf(" ", first + 1, StringComparison.Ordinal);
        code = StringUtil.Substring(line, first + 1, second);
        reason = StringUtil.SubstringFrom(line, second + 1);
        int status = int.Parse(code.Trim());
        switch (status) {
        case 401:
        case 407:
          break;
        default:
          if (code[0] != '2') {
            ConnectInternal(false, false);
            FireError(ErrorFirewall, line);
            string message = "Firewall error while attempting digest authentication. Expected 401 or 407 but got: " + status +
              " " + reason;
            throw new NativeException(ErrorFirewall, message);
          }
          break;
        }
        lineBuffer.Clear();
        if (code[0] == '2') {
          proxyState = DigestDone;
          Handler.SetSingleLineMode(savedSingleLineMode);
          Handler.SetLineTerminator(savedLineTerminator);
          OnTunnelEstablished();
        } else
          proxyState = DigestHeaders;
        break; }
      case DigestHeaders: {
        line = lineBuffer.ReadText();
        // The blank line ends the headers. Chunked bodies move to reading the chunk size.
        // Otherwise the handler switches to raw mode for the body, and a zero Content-Length goes
        // straight to sending credentials.
        if (line.Length == 0) {
          if (chunked) {
            proxyState = DigestChunk;
            break;
          }
          proxyState = DigestBody;
          Handler.SetSingleLineMode(false);
          Handler.SetLineTerminator(ByteConstants.Empty);
          if (contentLength == 0) {
            proxyState = DigestSendAuth;
            goto case DigestSendAuth;
          }
        }
        string name = HeaderParser.GetHeaderName(line);
        string value = HeaderParser.GetHeaderValue(line);
        if (StringUtil.EqualsIgnoreCase(name, "Content-Length")) {
          contentLength = int.Parse(value.Trim());
          bytesReceived = 0;
          chunked = false;
        } else if (StringUtil.EqualsIgnoreCase(name, "Proxy-Authenticate")) {
          // Only Digest challenges are parsed, compared without regard to case. Other
          // Proxy-Authenticate schemes are skipped.
          if (!value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim().StartsWith("digest", StringComparison.Ordinal))
            break;
          digestAuth.ParseChallenge(value);
        } else if (StringUtil.EqualsIgnoreCase(name, "Transfer-Encoding") && value.Length > 0 && StringUtil.EqualsIgnoreCase(value, "Chunked")) {
          chunked = true;
        }
        break; }
      case DigestChunk: {
        try {
          // The chunk size is hex; for example, "1a" means 26 bytes. A size of 0 ends the body and
          // moves to sending credentials. A line that cannot be parsed becomes a firewall error.
          contentLength = int.Parse(lineBuffer.ReadText().Trim(),
            System.Globalization.NumberStyles.HexNumber);
          bytesReceived = 0;
          if (contentLength == 0) {
            Handler.SetSingleLineMode(false);
            Handler.SetLineTerminator(ByteConstants.Empty);
            proxyState = DigestSendAuth;
          } else
            proxyState = DigestBody;
        }
        catch (Exception ex) {
          throw new NativeException(ErrorFirewall, "Failed to parse trunked length: " + NativeException.GetMessage(ex));
        }
        break; }
      case DigestBody:
      case DigestSendAuth: {
        // Body bytes are counted until Content-Length is reached. For chunked bodies, a finished
        // chunk returns to reading the next size line.
        if (proxyState == DigestBody) {
          bytesReceived = bytesReceived + data.Length;
          if (!chunked && bytesReceived < contentLength)
            break;
          if (chunked) {
            if (bytesReceived < contentLength)
              bytesReceived = bytesReceived + 2;
            else
              proxyState = DigestChunk;
            break;
          }
          proxyState = DigestSendAuth;
        }
        // The Digest URI is the FirewallTunnelDigestAuthURI value when set, and "host:port"
        // otherwise.
        string uri = StringUtil.IsNullOrEmpty(Firewall.GetExceptions())
          ? GetRemoteHost() + ":" + GetRemotePort()
          : Firewall.GetExceptions();
        digestAuth.SetCredentials(Firewall.GetUser(), Firewall.GetPassword());
        digestAuth.Prepare("CONNECT", uri, ByteConstants.Empty);
        string authorization = digestAuth.GetAuthorizationHeader();
        string request = "CONNECT " + GetRemoteHost() + ":" + GetRemotePort() + " " + firewallHttpVersion + Crlf +
(!StringUtil.EqualsIgnoreCase(firewallHttpVersion, "HTTP/1.0")
  ? "Host: " + GetRemoteHost() + ":" + GetRemotePort() + Crlf
  : "") +
"Content-Length: 0\r\nProxy-Connection: Keep-Alive\r\nPragma: no-cache\r\n" +
"Proxy-Authorization: " + authorization + Crlf + BuildUserAgentHeader() + Crlf;
        WriteRawData(StringUtil.StringToBytes(request));
        proxyState = DigestFinalStatus;
        break; }
      case DigestFinalStatus: {
        // Any status not starting with 2 drops the connection and throws. A 2xx status restores
        // the caller's line settings and opens the tunnel.
        line = lineBuffer.ReadText();
        first = line.IndexOf(" ", StringComparison.Ordinal);
        second = line.IndexOf(" ", first + 1, StringComparison.Ordinal);
        code = StringUtil.Substring(line, first + 1, second);
        reason = StringUtil.SubstringFrom(line, second + 1);
        if (code[0] != '2') {
          ConnectInternal(false, false);
          FireError(ErrorFirewall, firewallBuffer.ReadText());
          string message = "Firewall error after digest authentication. Expected a status code beginning with 2 but got: " +
            code + " " + reason;
          throw new NativeException(ErrorFirewall, message);
        }
        lineBuffer.Clear();
        proxyState = DigestDone;
        Handler.SetSingleLineMode(savedSingleLineMode);
        Handler.SetLineTerminator(savedLineTerminator);
        OnTunnelEstablished();
        break; }
      }
      lineBuffer.Clear();
    }

    /// <summary>
    /// Steps through the NTLM or Negotiate exchange in the same way as the Digest one. It reads the
    /// first status, collects the challenge from Proxy-Authenticate, skips any body and answers
    /// with a second CONNECT that carries the response token. It then checks the final status and
    /// waits for the end of the final headers.
    /// </summary>
    private void HandleNtlmResponse(byte[] data, bool isLine) {
      lineBuffer.Append(data);
      if ((isLine == false) && Handler.GetSingleLineMode()) return;
      string line = "";
      int first = 0;
      int second = 0;
      string code = "";
      string reason = "";
      switch (proxyState) {
      case NtlmStatus: {
        line = lineBuffer.ReadText();
        first = line.IndexOf(" ", StringComparison.Ordinal);
        second = line.IndexOf(" ", first + 1, StringComparison.Ordinal);
        code = StringUtil.Substring(line, first + 1, second);
        reason = StringUtil.SubstringFrom(line, second + 1);
        int status = int.Parse(code.Trim());
        switch (status) {
        case 401:
        case 407:
          break;
        default:
          if (code[0] != '2') {
            ConnectInternal(false, false);
            FireError(ErrorFirewall, line);
            string message = "Firewall error while attempting NTLM authentication. Expected 401 or 407 but got: " + status +
              " " + reason;
            throw new NativeException(ErrorFirewall, message);
          }
          break;
        }
        lineBuffer.Clear();
        // A 2xx status goes to NtlmDone, which waits for the blank line. 401 and 407 go on to read
        // the challenge headers.
        proxyState = code[0] == '2' ? NtlmDone : NtlmHeaders;
        break; }
      case NtlmHeaders:
      case NtlmBody: {
        if (proxyState == NtlmHeaders) {
          line = lineBuffer.ReadText();
          string name = HeaderParser.GetHeaderName(line);
          string value = HeaderParser.GetHeaderValue(line);
          if (StringUtil.EqualsIgnoreCase(name, "Content-Length")) {
            contentLength = int.Parse(value.Trim());
            bytesReceived = 0;
          } else if (StringUtil.EqualsIgnoreCase(name, "Proxy-Authenticate")) {
            string scheme = GetAuthScheme();
            // Removes the scheme and the following space from the header value. For example, "NTLM
            // abc" with scheme NTLM appends "abc" to firewallBuffer. A bare scheme with no token
            // appends nothing.
            if (value.Length > scheme.Length + 1) {
              firewallBuffer.AppendText(StringUtil.SubstringFrom(value, scheme.Length + 1));
            }
          } else if (StringUtil.EqualsIgnoreCase(name, "Transfer-Encoding") && value.Length > 0 && StringUtil.EqualsIgnoreCase(value, "Chunked")) {
            chunked = true;
          }
          // An empty line event marks the end of the headers. A plain body switches the handler to
          // raw mode so the body is counted byte by byte.
          if (isLine && (data.Length == 0)) {
            proxyState = chunked ? NtlmChunk : NtlmBody;
            if (proxyState == NtlmBody) {
              Handler.SetLineTerminator(ByteConstants.Empty);
              Handler.SetSingleLineMode(false);
            }
          }
          lineBuffer.Clear();
          // Header lines stop here. Only the blank line before a zero-length plain body falls
          // through, and it leads straight to the second CONNECT.
          if (proxyState != NtlmBody || contentLength != 0) break;
        }
        bytesReceived += lineBuffer.Length();
        lineBuffer.Clear();
        if (bytesReceived < contentLength) break;
        // Once the body is consumed, line framing goes back to CRLF for the next status line or
        // chunk size.
        Handler.SetLineTerminator(ByteConstants.CrlfBytes);
        Handler.SetSingleLineMode(true);
        if (chunked && (contentLength > 0)) {
          proxyState = NtlmChunk;
          break;
        }
        // The challenge collected in firewallBuffer is answered through the same authenticator
        // that produced the first token. Counters are then reset for the final reply.
        string token = BuildAuthToken(GetAuthScheme(), Firewall.GetUser(), Firewall.GetPassword(),
          GetRemoteHost(), firewallBuffer.ReadText());
        string host = GetRemoteHost();
        if (ThreadWaiter.IsIPv6Literal(host)) {
          host = "[" + host + "]";
        }
        string request = "CONNECT " + host + ":" + GetRemotePort() + " " + firewallHttpVersion + Crlf +
(!StringUtil.EqualsIgnoreCase(firewallHttpVersion, "HTTP/1.0")
  ? "Host: " + host + ":" + GetRemotePort() + Crlf
  : "") +
"Proxy-Authorization: " + GetAuthScheme() + " " + token + Crlf +
"Proxy-Connection: Keep-Alive\r\n" + BuildUserAgentHeader() + Crlf;
        WriteRawData(StringUtil.StringToBytes(request));
        chunked = false;
        contentLength = bytesReceived = 0;
        proxyState = NtlmFinalStatus;
        break; }
      case NtlmChunk: {
        // Parses a hex chunk size and switches to raw mode to count that chunk. An empty line only
        // clears the buffer.
        if (lineBuffer.Length() > 0) {
          contentLength = int.Parse(lineBuffer.ReadText().Trim(), System.Globalization.NumberStyles.HexNumber);
          bytesReceived = 0;
          proxyState = NtlmBody;
          Handler.SetLineTerminator(ByteConstants.Empty);
          Handler.SetSingleLineMode(false);
        }
        lineBuffer.Clear();
        break; }
      case NtlmFinalStatus: {
        line = lineBuffer.ReadText();
        first = line.IndexOf(" ", StringComparison.Ordinal);
        second = line.IndexOf(" ", first + 1, StringComparison.Ordinal);
        code = StringUtil.Substring(line, first + 1, second);
        reason = StringUtil.SubstringFrom(line, second + 1);
        // A final status not starting with 2 drops the connection, reports the buffered challenge
        // text, and throws.
        if (code[0] != '2') {
          ConnectInternal(false, false);
          FireError(ErrorFirewall, firewallBuffer.ReadText());
          string message = "Firewall error after NTLM authentication. Expected a status code beginning with 2 but got: " +
            code + " " + reason;
          throw new NativeException(ErrorFirewall, message);
        }
        lineBuffer.Clear();
        proxyState = NtlmDone;
        break; }
      case NtlmDone:
        lineBuffer.Clear();
        // Only the blank line after the final headers restores the caller's line settings and
        // completes the tunnel.
        if (isLine && (data.Length == 0)) {
          Handler.SetSingleLineMode(savedSingleLineMode);
          Handler.SetLineTerminator(savedLineTerminator);
          OnTunnelEstablished();
        }
        break;
      }
    }

    /// <summary>
    /// Builds a SOCKS4 request: version 4, command 1, big-endian port, the four IPv4 bytes, the
    /// user id and a terminating zero. A hostname is resolved first and replaces remoteHost. For
    /// example, port 8080 is written as 0x1F and 0x90, and user "u" makes the request 10 bytes
    /// long.
    /// </summary>
    private void SendSocks4Request() {
      byte[] address = EncodeSocksAddress(remoteHost);
      if (address[0] != 1) {
        try {
          remoteHost = ThreadWaiter.ResolveHost(remoteHost, GetUseIPv6());
          address = EncodeSocksAddress(remoteHost);
        } catch (Exception) {
          throw new NativeException(ErrorFirewall, "Firewall error. Only resolved ip addresses are accepted.");
        }
      }
      byte[] user = StringUtil.StringToBytes(Firewall.GetUser());
      byte[] request = new byte[user.Length + 9];
      request[0] = 4;
      request[1] = 1;
      request[2] = (byte) (remotePort >> 8); // high byte of port
      request[3] = (byte) (remotePort & 0xFF); // low byte of port
      ArrayUtil.Copy(address, 1, request, 4, 4);
      ArrayUtil.Copy(user, 0, request, 8, user.Length);
      request[request.Length - 1] = 0;
      WriteRawData(request);
    }

    /// <summary>
    /// Reply code 90 opens the tunnel. Other codes are looked up at their offset from 90, so 91
    /// gives "Request rejected or failed." Codes outside the table are reported as not known.
    /// </summary>
    private void HandleSocks4Response(byte[] data, bool isLine) {
      if (data[1] == Socks4Granted) {
        OnTunnelEstablished();
      } else {
        string detail;
        try {
          detail = data[1] + ": " + Socks4Errors[data[1] - Socks4Granted];
        } catch (Exception) {
          detail = data[1] + ": <not known>";
        }
        throw new NativeException(ErrorFirewall, "Firewall error. " + detail + ".");
      }
    }

    private void SendSocks4aRequest() {
      byte[] user = StringUtil.StringToBytes(Firewall.GetUser());
      byte[] host = StringUtil.StringToBytes(remoteHost);
      int hostLength = host.Length;
      byte[] request = new byte[8 + user.Length + 1 + hostLength + 1];
      request[0] = 4;
      request[1] = 1;
      request[2] = (byte) (remotePort >> 8); // high byte of port
      request[3] = (byte) (remotePort & 0xFF); // low byte of port
      request[4] = request[5] = request[6] = 0;
      request[7] = 0x01;
      ArrayUtil.Copy(user, 0, request, 8, user.Length);
      request[8 + user.Length] = 0;
      ArrayUtil.Copy(host, 0, request, 9 + user.Length, hostLength);
      request[request.Length - 1] = 0;
      WriteRawData(request);
    }

    /// <summary>
    /// Version 5 greeting that offers two methods: no authentication (0) and username/password (2).
    /// </summary>
    private void SendSocks5Greeting() {
      byte[] greeting = new byte[4];
      greeting[0] = 0x05;
      greeting[1] = 0x02;
      greeting[2] = 0x00;
      greeting[3] = 0x02;
      WriteRawData(greeting);
    }

    /// <summary>
    /// Username/password sub-negotiation: version 1, then a one-byte length and the bytes for each
    /// of user and password. For example, user "ab" and password "xyz" give 8 bytes: 1, 2, a, b, 3,
    /// x, y, z.
    /// </summary>
    private void SendSocks5Credentials() {
      byte[] user = StringUtil.StringToBytes(Firewall.GetUser());
      byte[] password = StringUtil.StringToBytes(Firewall.GetPassword());
      byte[] request = new byte[3 + user.Length + password.Length];
      request[0] = 0x01;
      request[1] = (byte) user.Length;
      ArrayUtil.Copy(user, 0, request, 2, user.Length);
      request[2 + user.Length] = (byte) password.Length;
      ArrayUtil.Copy(password, 0, request, 3 + user.Length, password.Length);
      WriteRawData(request);
    }

    private byte[] EncodeSocksAddress(string host) {
      byte[] encoded = null;
      if (host.IndexOf(':') >= 0) {
        try {
          System.Net.IPAddress ipAddress = null;
          System.Net.IPAddress.TryParse(host, out ipAddress);
          if (ipAddress != null && ThreadWaiter.IsIPv6(ipAddress)) {
            byte[] address = ipAddress.GetAddressBytes();
            encoded = new byte[address.Length + 1];
            encoded[0] = 0x04;
            ArrayUtil.Copy(address, 0, encoded, 1, address.Length);
            return encoded;
          }
        } catch (Exception) {
        }
      }
      StringTokenizer tokenizer = new StringTokenizer(host, ".");
      encoded = new byte[5];
      encoded[0] = 0x01;
      int index = 1;
      while (tokenizer.HasMoreTokens()) {
        try {
          // A fifth dotted part turns the host into a name, so "1.2.3.4.5" is sent as a domain.
          if (index > 4) {
            index = 6;
            break;
          }
          encoded[index++] = (byte) int.Parse(tokenizer.NextToken().Trim());
        } catch (FormatException) {
          index = 6;
        }
      }
      // Index 1 means there were no parts at all, so an empty host becomes 3, 0; SendSocks5Bind
      // relies on this.
      if (index == 1 || index == 6) {
        byte length = (byte) host.Length;
        encoded = new byte[length + 2];
        encoded[0] = 0x03;
        encoded[1] = length;
        ArrayUtil.Copy(StringUtil.StringToBytes(host), 0, encoded, 2, length);
      }
      return encoded;
    }

    /// <summary>
    /// A limit of 5 makes the handler deliver the reply's first five bytes together: version,
    /// status, reserved, address type and the first address byte. In listener mode the local and
    /// remote endpoints are cleared first, so ReadSocks5Address can tell the first BIND reply from
    /// the second.
    /// </summary>
    private void SendSocks5Command() {
      socksBoundAddress = null;
      Handler.SetMaxLineLength(5);
      if (firewallListener) {
        LocalHost = "";
        ActiveLocalPort = 0;
        remoteHost = "";
        remotePort = 0;
        SendSocks5Bind();
      } else {
        SendSocks5Connect();
      }
    }

    private void SendSocks5Connect() {
      byte[] address = EncodeSocksAddress(remoteHost);
      int length = address.Length;
      byte[] request = new byte[length + 5];
      request[0] = 0x05;
      request[1] = 0x01;
      request[2] = 0x00;
      ArrayUtil.Copy(address, 0, request, 3, length);
      request[3 + length] = (byte) (remotePort >> 8);
      request[4 + length] = (byte) (remotePort & 0xFF);
      WriteRawData(request);
    }

    /// <summary>
    /// BIND request with an empty domain address and port 0, 7 bytes in total; the server picks the
    /// address.
    /// </summary>
    private void SendSocks5Bind() {
      byte[] address = EncodeSocksAddress("");
      int length = address.Length;
      byte[] request = new byte[length + 5];
      request[0] = 0x05;
      request[1] = 0x02;
      request[2] = 0x00;
      ArrayUtil.Copy(address, 0, request, 3, length);
      request[3 + length] = 0;
      request[4 + length] = 0;
      WriteRawData(request);
    }

    /// <summary>
    /// Sets how many bytes remain in the reply after the five already read. IPv4 has 3 address
    /// bytes plus the port, which makes 5. A domain uses the length byte, so a 10-byte name needs
    /// 12. IPv6 has 15 address bytes plus the port, which makes 17. In listener mode the first
    /// address byte becomes the start of the bound address.
    /// </summary>
    private void ReadSocks5AddressHeader(byte addressType, byte firstByte) {
      int length;
      string prefix;
      switch (addressType) {
      case AddressTypeIPv4:
        prefix = (firstByte & 0xFF) + ".";
        length = 5;
        break;
      case AddressTypeDomain:
        prefix = "";
        length = (byte) (firstByte + 2);
        break;
      case AddressTypeIPv6:
        prefix = StringUtil.ToHexByte(firstByte) + ":";
        length = 17;
        break;
      default:
        throw new NativeException(ErrorFirewall, "Firewall error. " + StringUtil.ToPrintable(firewallResponse) + ".");
      }
      if (firewallListener) socksBoundAddress = prefix;
      proxyState = Socks5Address;
      Handler.SetMaxLineLength(length);
    }

    /// <summary>
    /// Outside listener mode the address is not needed and the tunnel opens. In listener mode the
    /// bound address text is completed and the port read from the two bytes after it. The first
    /// BIND reply fills LocalHost and ActiveLocalPort and waits for a second reply. The second
    /// fills the remote endpoint and opens the tunnel.
    /// </summary>
    private void ReadSocks5Address(byte[] data) {
      if (socksBoundAddress == null) {
        OnTunnelEstablished();
        return;
      }
      int port;
      try {
        int index;
        if (socksBoundAddress.EndsWith(".", StringComparison.Ordinal)) {
          index = 3;
          socksBoundAddress = socksBoundAddress + (data[0] & 0xFF) + "." + (data[1] & 0xFF) + "." + (data[2] & 0xFF);
        } else if (socksBoundAddress.Length == 0) {
          index = data.Length - 2;
          socksBoundAddress = StringUtil.BytesToStringRange(data, 0, index);
        } else {
          index = 0;
          for (; index < 15; index++) {
            socksBoundAddress += StringUtil.ToHexByte(data[index]);
            if (index < 14) socksBoundAddress += ":";
          }
        }
        // The port is big-endian; for example, bytes 0x1F and 0x90 give 8080.
        port = (data[index] & 0xFF) << 8 | data[index + 1] & 0xFF;
      } catch (Exception) {
        throw new NativeException(ErrorFirewall, "Firewall error. " + StringUtil.ToPrintable(firewallResponse) + ".");
      }
      if (LocalHost.Length == 0) {
        LocalHost = socksBoundAddress;
        ActiveLocalPort = port;
        proxyState = Socks5Request;
      } else {
        remoteHost = socksBoundAddress;
        remotePort = port;
        OnTunnelEstablished();
      }
      socksBoundAddress = null;
    }

    /// <summary>
    /// Moves through the SOCKS5 steps: method choice, optional credentials, the reply to the
    /// command, and the trailing address.
    /// </summary>
    private void HandleSocks5Response(byte[] data, bool isLine) {
      switch (proxyState) {
      case Socks5Method: {
        // Method 2 means the server wants username/password. Method 0 needs no authentication.
        // 0xFF, or any other value, refuses the method.
        if (data[1] == 2) {
          proxyState = Socks5Auth;
          SendSocks5Credentials();
        } else if (data[1] == 0) {
          proxyState = Socks5Request;
          SendSocks5Command();
        } else if (data[1] == 0xFF) {
          proxyState = Socks5Idle;
          throw new NativeException(ErrorFirewall, "Firewall error. Authentication method not accepted by server.");
        } else {
          throw new NativeException(ErrorFirewall, "Firewall error. Authentication method not accepted by server.");
        }
        break; }
      case Socks5Auth: {
        if (data[1] == 0) {
          proxyState = Socks5Request;
          SendSocks5Command();
        } else {
          throw new NativeException(ErrorFirewall, "Firewall error. User " + Firewall.GetUser() + " not accepted.");
        }
        break; }
      case Socks5Request: {
        if (data[1] == 0) {
          ReadSocks5AddressHeader(data[3], data[4]);
        } else {
          string detail;
          try {
            // Nonzero reply codes index the error table directly; for example, 5 gives "Connection
            // refused." Codes outside the table are reported as Unassigned.
            detail = data[1] + ": " + Socks5Errors[data[1]];
          } catch (Exception) {
            detail = data[1] + ": Unassigned";
          }
          throw new NativeException(ErrorFirewall, "Firewall error." + detail + ".");
        }
        break; }
      case Socks5Address:
        ReadSocks5Address(data);
        break;
      }
    }

    /// <summary>
    /// Reapplies the user's terminator, maximum line length and single-line mode, which the proxy
    /// exchange may have replaced.
    /// </summary>
    private void RestoreLineSettings() {
      Handler.SetLineTerminator(lineTerminator);
      Handler.SetMaxLineLength(maxLineLength);
      Handler.SetSingleLineMode(singleLineMode);
    }

    protected internal virtual void OnUserData(object data) {}

    /// <summary>
    /// Handler callback once the socket is open, or failed to open. On success the last activity is
    /// stamped, then either the tunnel opens directly or the handler is set up to frame the chosen
    /// proxy's reply. The handler's line settings are saved first so the proxy handlers can restore
    /// them.
    /// </summary>
    internal void OnSocketConnected(NativeException error) {
      if (error != null) {
        FireStatus("Remote host disconnected.", error);
        OnError(error);
        OnConnectResult(error);
        return;
      }
      StampActivity();
      OpenRecording();
      try {
        if (Firewall == null || Firewall.GetProxyType() == FirewallNone || !Firewall.IsEnabled()) {
          OnTunnelEstablished();
        } else {
          savedSingleLineMode = Handler.GetSingleLineMode();
          savedLineTerminator = Handler.GetLineTerminator();
          Handler.SetSingleLineMode(false);
          switch (Firewall.GetProxyType()) {
          case FirewallTunnel:
            // An HTTP tunnel frames its reply on the header end marker instead of single lines.
            Handler.SetLineTerminator(ByteConstants.HeaderEnd);
            firewallBuffer.Clear();
            firewallResponse = null;
            SendHttpConnect();
            break;
          case FirewallDigest:
            Handler.SetSingleLineMode(true);
            firewallBuffer.Clear();
            firewallResponse = null;
            digestAuth.Reset();
            SendDigestConnect();
            break;
          case FirewallNtlm:
          case FirewallNegotiate:
            Handler.SetSingleLineMode(true);
            firewallBuffer.Clear();
            firewallResponse = null;
            SendNtlmConnect();
            break;
          case FirewallSocks4:
            // A SOCKS4 or SOCKS4a reply is 8 bytes, delivered as one raw frame.
            Handler.SetLineTerminator(ByteConstants.Empty);
            Handler.SetMaxLineLength(8);
            SendSocks4Request();
            break;
          // Proxy type 10 follows the SOCKS4a path here and in ProcessIncomingData.
          case 10:
            Handler.SetLineTerminator(ByteConstants.Empty);
            Handler.SetMaxLineLength(8);
            SendSocks4aRequest();
            break;
          case FirewallSocks5:
            proxyState = Socks5Method;
            Handler.SetLineTerminator(ByteConstants.Empty);
            // The SOCKS5 method reply is 2 bytes: version and chosen method.
            Handler.SetMaxLineLength(2);
            SendSocks5Greeting();
            break;
          case FirewallNegotiateToken:
            Handler.SetSingleLineMode(true);
            firewallBuffer.Clear();
            firewallResponse = null;
            SendNegotiateConnect();
            break;
          }
        }
      } catch (NativeException ex) {
        OnError(ex);
        if (waitMode == WaitModeBlocking) {
          state = StateIdle;
        }
        try {
          Handler.ChangeConnection(false, false);
        } catch (NativeException) {
          // ignore
        }
      }
    }

    public override void OnError(System.Exception error) {
      base.OnError(error);
    }

    /// <summary>
    /// Nothing is processed while an error is recorded. Once connected, data fills a pending
    /// ReadLine or goes to the log stream, and is then raised as DataIn, directly or in chunks.
    /// Before the connection completes, data belongs to the proxy exchange and goes to the state
    /// machine for the proxy type.
    /// </summary>
    internal void ProcessIncomingData(byte[] data, bool isLine) {
      if (LastError != null)
        return;
      if (state == StateConnected) {
        if (ReceivedResponse == null) {
          // When ReduceMemoryAllocation is on, ReducedBufferSize sets how many bytes are taken
          // instead of the full array length.
          lineBuffer.Write(data, 0, ReduceMemoryAllocation ? ReducedBufferSize : data.Length);
          // A read completes on a line event, or once readLength bytes are buffered. Input is then
          // paused so no further data passes before the next read.
          if (isLine || (readLength > 0 && lineBuffer.Length() >= readLength)) {
            SetInputEnabled(false);
            if (lineEncoding == null) {
              ReceivedResponse = lineBuffer.GetString();
            } else {
              ReceivedResponse = StringUtil.Decode(lineBuffer.ToArray(), lineEncoding);
            }
            lineBuffer.Clear();
            ThreadWaiter.NotifyAll(SyncRoot);
          }
        } else {
          try {
            if (logStream != null)
              logStream.WriteRange(data, 0, ReduceMemoryAllocation ? ReducedBufferSize : data.Length);
          } catch (Exception ex) {
            OnError(ex);
          }
        }
        // Data consumed by a pending read is still raised as DataIn.
        if (dataChunkSize > 0) FlushChunks(data, 0, ReduceMemoryAllocation ? ReducedBufferSize : data.Length, isLine);
        else FireDataIn(data, isLine);
        return;
      }
      try {
        // Without a proxy, data that arrives before the state turns Connected is held. The loop
        // polls every 100 ms and processes the data once connected, as long as the handler's
        // connection token stays the same and no disconnect begins.
        if ((Firewall == null) || (Firewall.GetProxyType() == FirewallNone) || (Firewall.IsEnabled() == false)) {
          object connection = Handler.GetConnectionToken();
          while ((connection == Handler.GetConnectionToken()) && (state != StateDisconnecting)) {
            ThreadWaiter.Wait(SyncRoot, 100);
            if (state != StateConnected) continue;
            ProcessIncomingData(data, isLine);
            break;
          }
        } else {
          // The HTTP tunnel handler passes data on to ProcessRawData itself after trimming it, so
          // only the other proxy types pass it on here.
          if (Firewall.GetProxyType() != FirewallTunnel)
            ProcessRawData(data);
          switch (Firewall.GetProxyType()) {
          case FirewallTunnel:
            HandleTunnelResponse(data, isLine);
            break;
          case FirewallDigest:
            HandleDigestResponse(data, isLine);
            break;
          case FirewallNtlm:
          case FirewallNegotiate:
          case FirewallNegotiateToken:
            HandleNtlmResponse(data, isLine);
            break;
          case FirewallSocks4:
          case 10:
            HandleSocks4Response(data, isLine);
            break;
          case FirewallSocks5:
            HandleSocks5Response(data, isLine);
            break;
          }
        }
      } catch (NativeException ex) {
        OnError(ex);
        if (waitMode == WaitModeBlocking) {
          state = StateIdle;
        }
        try {
          Handler.ChangeConnection(false, false);
        } catch (NativeException) {
          // ignore
        }
      }
    }

    /// <summary>
    /// Subclasses can override this to see proxy reply bytes before they are parsed; it does
    /// nothing in this class.
    /// </summary>
    protected internal virtual void ProcessRawData(byte[] data) {}

    /// <summary>
    /// A failure while connecting is reported as a connect result, with a generic error if none was
    /// recorded. A drop at any later state other than Idle is reported as a disconnect.
    /// </summary>
    internal void OnConnectFailed(NativeException error) {
      if (error != null) OnError(error);
      CloseRecording();
      SslPhase = SslPhaseNone;
      if (state == StateConnecting) {
        OnConnectResult(LastError == null ? new NativeException(ErrorConnectionClosed, "Could not establish connection.") : LastError);
      } else if (state != StateIdle) OnDisconnectResult(LastError);
      if (Firewall != null) Firewall.SetConnected(false);
    }

    /// <summary>
    /// SSL errors are handled only on a completed connection; at other times they are ignored here.
    /// </summary>
    internal void OnSslError(NativeException error) {
      if (state != StateConnected) return;
      HandleSslError(error);
    }

    /// <summary>
    /// Ready-to-send is raised when connected. With configured start mode 1 it is raised only after
    /// the handshake has finished.
    /// </summary>
    internal void OnDataReady() {
      bool ready = state == StateConnected;
      if (sslStartMode == 1) ready = SslPhase == SslPhaseDone;
      if (ready) SignalReadyToSend();
    }

    internal void ResetShutdown() {
      IsSocketShutdown = false;
    }

    /// <summary>
    /// Builds a platform SslChannel (Windows only) or an internal TlsConnection, configures it, and
    /// hands it to the handler. With a positive timeout in seconds it waits until the handshake
    /// finishes or the state changes, for example for up to 20000 ms at timeout 20. The method
    /// returns true in every case that does not throw. sslNegotiating keeps ConnectInternal's
    /// blocking loop waiting until it is cleared.
    /// </summary>
    private bool NegotiateSsl(int timeout) {
      lock (SyncRoot) {
        CheckSslProvider();
        bool useInternal = UsesInternalSecurity();
        try {
          sslNegotiating = true;
          IClientSession session = null;
          if (!useInternal) {
            if (!ByteConstants.IsWindows()) {
              string message = "Functionality not available on " + BufferDefaults.GetPlatformName() + ".";
              throw new NativeException(ErrorNotSupported, message);
            }
            session = new SslChannel(sslClientMode, useDefaultCredentials, GetSslCipherStrength(), GetProviderName(),
              GetSslSecurityFlags(), reuseSslSession, CertChainFlags, includeCertChainPlatform);
            ((SslChannel) session).SetServerName(alpnExtension);
            ((SslChannel) session).SetOptions(sslOptions);
            // Cached session state from the internal provider is dropped so it is not given to a
            // platform session, and the internal branch does the reverse.
            if (sslSessionState != null && !(sslSessionState is CredentialHandle))
              sslSessionState = null;
            FireSSLStatus("Using platform security API.");
          } else {
            session = new TlsConnection(sslClientMode, GetSslSecurityFlags());
            ((TlsConnection) session).SetUseDefaultGroups(allowPlatformAes);
            ((TlsConnection) session).SetTls12SignatureAlgorithms(tls12SignatureAlgorithms);
            ((TlsConnection) session).SetSupportedGroups(tls12SupportedGroups);
            ((TlsConnection) session).SetTls13SignatureAlgorithms(tls13SignatureAlgorithms);
            ((TlsConnection) session).SetTls13Groups(tls13SupportedGroups);
            ((TlsConnection) session).SetDefaultKeyShareGroups(tls13KeyShareGroups);
            ((TlsConnection) session).SetApplicationProtocols(alpnExtension);
            ((TlsConnection) session).SetExtraExtensions(sslExtensions);
            ((TlsConnection) session).SetAllowWeakDh(allowWeakDhKeys);
            ((TlsConnection) session).SetDhKeyBits(HandshakeBufferSize);
            ((TlsConnection) session).SetExpectedHostName(caCertFilePaths);
            ((TlsConnection) session).SetTraceRecords(logSslPackets);
            ((TlsConnection) session).SetClientCertChainPath(caCertificates);
            ((TlsConnection) session).SetOptions(sslOptions);
            ((TlsConnection) session).SetCheckChain(checkCertChain);
            ((TlsConnection) session).SetHost(clientCaCertificates);
            ((TlsConnection) session).SetKeyLogFile(sslKeyLogFile);
            if (sslSessionState != null && !(sslSessionState is SessionEntry))
              sslSessionState = null;
            FireSSLStatus("Using internal security API.");
          }
          ValidateCipherSuites(useInternal, EnabledCipherSuites);
          session.SetTag(this);
          session.SetSource(SslCertificate);
          session.SetSecure(IsSecureMode());
          session.SetState(sslSessionState);
          session.SetHandler(sessionCache);
          session.SetTimeoutValue(EnabledProtocols);
          // The name passed is the SSL server name in client mode, or the remote host if that name
          // is empty. In server mode it is the local host.
          session.SetPassword(sslClientMode ? StringUtil.IsNullOrEmpty(sslServerName) ? GetRemoteHost() : sslServerName : GetLocalHost());
          session.SetCompression(reuseSslSession);
          session.SetDebugMode(useInternal ? includeCertChainInternal : includeCertChainPlatform);
          session.SetUser(EnabledCipherSuites);
          session.SetRequireTls(enableRenegotiation);
          session.SetHost(clientCaCertificates);
          Handler.ReceiveInto(session);
          if (timeout > 0) {
            long deadline = ArrayUtil.CurrentTimeMillis() + (timeout * MillisecondsPerSecond);
            int startState = state;
            while ((SslPhase != SslPhaseDone) && (state == startState))
              WaitFor((int) (deadline - ArrayUtil.CurrentTimeMillis()));
            // Reaching Idle means the link closed during the handshake. The session's own error is
            // thrown if it has one, otherwise a generic disconnect error.
            if (state == StateIdle) {
              if (!useInternal) {
                SslChannel channel = (SslChannel) session;
                if (channel.GetLastError() != null) throw channel.GetLastError();
              } else {
                TlsConnection connection = (TlsConnection) session;
                if (connection.lastError != null)
                  throw connection.lastError;
              }
              throw new NativeException(ErrorConnectionClosed, "Remote host disconnected during SSL negotiation.");
            }
            if (!useInternal)
              negotiatedCipherInfo = ((SslChannel) session).GetStatusText();
            else
              negotiatedCipherInfo = ((TlsConnection) session).GetNegotiatedProtocols();
          }
          return true;
        }
        finally {
          sslNegotiating = false;
        }
      }
    }

    /// <summary>
    /// Refuses provider 1 while platform security is off. With provider 1, the 12288 protocol bits
    /// requested, and bit 2 set by SetEnabledProtocols, the TLS 1.3 error is raised unless
    /// IgnoreUnsupportedTLSVersions is set.
    /// </summary>
    public void CheckSslProvider() {
      if (!ByteConstants.UsePlatformSecurity && SslProvider == 1) {
        throw new NativeException(202, "The value set for SSLProvider is not compatible with the value set for UseInternalSecurityAPI");
      }
      if (SslProvider == 1 && ((GetEnabledProtocols() & 12288) == 12288) && ((SslCompatibilityFlags & 2) == 2)) {
        string message = "TLS1.3 is not supported on the current version of Windows.";
        if (!ignoreUnsupportedTlsVersions) {
          throw new NativeException(202, message);
        }
      }
    }

    /// <summary>
    /// The result is cached in the shared ByteConstants.Tls13Support. A negative value means not
    /// yet computed, so the OS check runs only once.
    /// </summary>
    private bool IsTls13Available() {
      if (ByteConstants.Tls13Support < 0) ByteConstants.Tls13Support = IsTls13Supported() ? 1 : 0;
      return ByteConstants.Tls13Support > 0;
    }

    /// <summary>
    /// Requires Windows with major version 10 or higher. Server builds need 20348 or later and
    /// client builds 22000 or later.
    /// </summary>
    public bool IsTls13Supported() {
      if (!ByteConstants.IsWindows()) return false;
      bool isServer = NetworkNative.IsServerOs();
      int[] version = NetworkNative.GetWin32NtVersion();
      return version[0] >= 10 && (isServer && version[2] >= 20348 || !isServer && !(version[2] < 22000));
    }

    /// <summary>
    /// Checked only for start mode 1 with the internal security code. Any bit in 48 or 12 is
    /// refused. The default 4032 has neither (4032 &amp; 48 and 4032 &amp; 12 are both 0), so it
    /// passes.
    /// </summary>
    protected internal void CheckSslProtocols() {
      CheckSslProvider();
      if (ActiveSslStartMode == 1 && UsesInternalSecurity()) {
        if ((EnabledProtocols & 48) != 0 && (EnabledProtocols & 12) != 0)
          throw new NativeException(278, "Unsupported SSL protocols enabled: SSL 3.0, SSL 2.0");
        if ((EnabledProtocols & 48) != 0)
          throw new NativeException(278, "Unsupported SSL protocol enabled: SSL 3.0");
        if ((EnabledProtocols & 12) != 0)
          throw new NativeException(278, "Unsupported SSL protocol enabled: SSL 2.0");
      }
    }

    /// <summary>
    /// "*" accepts every suite, ignoring case and surrounding spaces. Otherwise each ';'-separated
    /// name must resolve, through CipherSuiteNames for the internal code or through the platform
    /// lookup of the upper-cased name on Windows. The first name that fails raises error 202.
    /// </summary>
    public static void ValidateCipherSuites(bool useInternal, string suites) {
      if (StringUtil.EqualsIgnoreCase(suites.Trim(), "*"))
        return;
      string[] names = StringUtil.Split(suites, ";", true);
      for (int i = 0; i < names.Length; i++) {
        bool valid = true;
        if (useInternal) {
          valid = CipherSuiteNames.GetId(names[i], ByteConstants.ExtendedCipherNames) > 0;
        } else {
          if (!ByteConstants.IsWindows()) {
            string message = "Functionality not available on " + BufferDefaults.GetPlatformName() + ".";
            throw new NativeException(ErrorNotSupported, message);
          }
          uint id = 0;
          valid = TryGetCipherId(names[i].ToUpper(), ref id);
        }
        if (!valid) {
          string message = "Invalid SSLEnabledCipherSuites Value: " + names[i] + ".";
          throw new NativeException(202, message);
        }
      }
    }

    /// <summary>
    /// Runs when the proxy exchange, or the direct connect, has finished; the status messages are
    /// raised before CompleteConnection decides on SSL.
    /// </summary>
    private void OnTunnelEstablished() {
      StampActivity();
      if (IsFirewallActive()) {
        FireStatus("Firewall connection complete.", null);
      }
      FireStatus("Remote host connection complete.", null);
      CompleteConnection();
    }

    /// <summary>
    /// Reading is paused while the SSL start mode is handled. Mode 1 negotiates at once. Mode 2
    /// negotiates only once its phase reaches Starting. Mode 3 skips SSL. After that, the user's
    /// line settings are restored, the connect result is raised, input resumes as configured and
    /// waiters are woken.
    /// </summary>
    private void CompleteConnection() {
      try {
        Handler.SetReceiving(false);
        bool ready = true;
        // The handshake timeout is RetryCount during a timed call and 20 otherwise, replaced by
        // connectionTimeout when that is positive.
        int timeout = LastTimeoutStamp != 0 ? RetryCount : 20;
        if (GetConnectionTimeout() > 0) timeout = GetConnectionTimeout();
        switch (ActiveSslStartMode) {
        case 1:
          ready = NegotiateSsl(timeout);
          break;
        case 2:
          switch (SslPhase) {
          case SslPhaseNone:
            break;
          // A requested phase moves to Starting and resumes reading CRLF lines, then returns
          // without reporting the connection; the next call negotiates.
          case SslPhaseRequested:
            SslPhase = SslPhaseStarting;
            Handler.SetLineTerminator(ByteConstants.CrlfBytes);
            Handler.SetReceiving(true);
            return;
          case SslPhaseStarting:
            ready = NegotiateSsl(timeout);
            break;
          }
          break;
        case 3:
          break;
        }
        if (ready) {
          RestoreLineSettings();
          OnConnectResult(null);
          Handler.SetReceiving(inputEnabled);
          ThreadWaiter.NotifyAll(SyncRoot);
        }
      } catch (Exception ex) {
        OnError(ex);
        NativeException error = GetLastError();
        if (error == null)
          error = new NativeException(ex);
        OnConnectResult(error);
        try {
          Handler.ChangeConnection(false, false);
        } catch (NativeException) {
          // ignore
        }
      }
    }

    /// <summary>
    /// Wakes the active thread, then polls every 20 ms until the relay reports the queued event
    /// handled or an error is recorded.
    /// </summary>
    protected internal virtual void WaitForSslStatus() {
      ThreadWaiter.NotifyAll(SyncRoot);
      while (LastError == null && !eventRelay.IsDone()) {
        ThreadWaiter.Wait(SyncRoot, 20);
      }
    }

    /// <summary>
    /// Adds the data to chunkBuffer and raises DataIn for each full chunk of dataChunkSize bytes.
    /// For example, 10 buffered bytes at size 4 give two chunks and leave 2 behind. With size 0,
    /// everything buffered goes out as one block. flushingChunks keeps the size setters from
    /// starting a second flush while this runs.
    /// </summary>
    private void FlushChunks(byte[] data, int offset, int length, bool isLine) {
      flushingChunks = true;
      try {
        if (data != null && length > 0) {
          chunkBuffer.AppendRange(data, offset, offset + length);
        }

        while (chunkBuffer.Length() >= dataChunkSize && chunkBuffer.Length() > 0) {
          if (dataChunkSize > 0) {
            byte[] chunk = chunkBuffer.Slice(0, dataChunkSize);
            chunkBuffer = chunkBuffer.Remove(0, dataChunkSize);
            if (ReduceMemoryAllocation)
              ReducedBufferSize = chunk.Length;
            FireDataIn(chunk, false);
          } else {
            data = chunkBuffer.ToArray();
            chunkBuffer.Clear();
            if (ReduceMemoryAllocation) ReducedBufferSize = data.Length;
            FireDataIn(data, isLine);
          }
        }
      }
      finally {
        flushingChunks = false;
      }
    }

    /// <summary>
    /// Drops the connection, ignoring errors, then raises the interrupt through the base class.
    /// </summary>
    public override void Interrupt() {
      lock (SyncRoot) {
        try {
          ConnectInternal(false, false);
        } catch (NativeException) {
          // ignore
        }
        RaiseInterrupted();
      }
    }

    internal void RaiseSslStatus(string status) {
      FireSSLStatus(status);
    }

    /// <summary>
    /// Called by SetSslStartMode after a real change; does nothing here for subclasses to override.
    /// </summary>
    public virtual void UpdatePendingFlag() { }

    /// <summary>
    /// On any thread other than the active one, the status is queued and the caller blocks until it
    /// has been raised there. The cross-thread callbacks below follow the same pattern.
    /// </summary>
    public virtual void FireSSLStatus(string status) {
      if ((ActiveThread != null) && (ThreadWaiter.CurrentThread() != ActiveThread)) {
        eventRelay.QueueSslStatus(status);
        WaitForSslStatus();
        return;
      }
      if (sslListener != null) {
        sslListener.FireSSLStatus(status);
      }
    }

    internal void RaiseSslServerAuthentication(byte[] certEncoded, string subject, string issuer,
      string status, bool[] accept) {
      FireSSLServerAuthentication(certEncoded, subject, issuer, status, accept);
    }

    /// <summary>
    /// accept[0] comes in with the verifier's verdict and goes out as the final answer.
    /// AcceptAnyServerCert forces acceptance. A rejected certificate is then compared with the
    /// expected certificate and with TrustedCertificate: if their key bytes match
    /// BitLength.Wildcard the certificate is accepted, otherwise only equal keys are. The listener
    /// sees the result and may change it.
    /// </summary>
    public virtual void FireSSLServerAuthentication(byte[] certEncoded, string subject, string issuer, string status,
      bool[] accept) {
      if ((ActiveThread != null) && (ThreadWaiter.CurrentThread() != ActiveThread)) {
        eventRelay.QueueServerAuthentication(certEncoded, subject, issuer, status, accept);

        WaitForSslStatus();
        return;
      }
      Certificate2 expected = GetExpectedCertificate();
      Certificate2 received = new Certificate2(certEncoded);

      if (acceptAnyServerCert) {
        accept[0] = true;
      } else if (expected != null) {
        byte[] expectedKey = expected.GetKeyBytes();
        if (!accept[0] && expectedKey.Length != 0) {
          if (StringUtil.BytesMatch(expectedKey, BitLength.Wildcard)) {
            accept[0] = true;
          } else {
            accept[0] = StringUtil.BytesEqual(expectedKey, received.GetKeyBytes());
          }
        }
      }
      if (!accept[0] && TrustedCertificate != null) {
        byte[] trustedKey = TrustedCertificate.GetKeyBytes();
        if (trustedKey.Length != 0) {
          if (StringUtil.BytesMatch(trustedKey, BitLength.Wildcard)) {
            accept[0] = true;
          } else {
            accept[0] = StringUtil.BytesEqual(trustedKey, received.GetKeyBytes());
          }
        }
      }
      // The received certificate is kept for GetServerCertificate and for the NTLM authenticator's
      // server certificate.
      serverCertificate = received;
      if (sslListener != null) {
        sslListener.FireSSLServerAuthentication(certEncoded, subject, issuer, status, accept);
      }
    }

    /// <summary>
    /// On success, the session's state is kept for reuse, and the earlier state is disposed when it
    /// differs. On failure, the error is recorded and the connection dropped. The connect result is
    /// raised when connected or on error, and the phase always ends as Done.
    /// </summary>
    public virtual void OnSslHandshakeComplete(NativeException error) {
      if ((ActiveThread != null) && (ThreadWaiter.CurrentThread() != ActiveThread)) {
        eventRelay.QueueSslHandshake(error);
        WaitForSslStatus();
        return;
      }
      if (error == null) {
        FireStatus("SSL handshake complete.", LastError);
        if (Handler.GetSession() != null) {
          object sessionState = Handler.GetSession().GetState();
          if (sessionState != null && sessionState.Equals(sslSessionState) == false) {
            if (previousSslState is IDisposable)
              ((IDisposable) previousSslState).Dispose();
            previousSslState = sessionState;
          }
          sslSessionState = sessionState;
        }
      } else {
        OnError(error);
        FireStatus("SSL connection broken.", LastError);
        try {
          ConnectInternal(false, false);
        } catch (NativeException) {
          // ignore
        }
      }
      if (state == StateConnected || error != null) OnConnectResult(error);
      SslPhase = SslPhaseDone;
    }

    internal void ResetSslPhase() {
      SslPhase = SslPhaseNone;
    }

    /// <summary>
    /// Marshalled like the other SSL callbacks. It reports the outcome and finishes through
    /// CompleteSslStep. The renegotiation variant below runs directly on the calling thread.
    /// </summary>
    internal void OnSslNegotiationDone(NativeException error, object sessionState, object context) {
      if ((ActiveThread != null) && (ThreadWaiter.CurrentThread() != ActiveThread)) {
        eventRelay.QueueSslNegotiation(error, sessionState, context);

        WaitForSslStatus();
        return;
      }
      if (error != null) {
        OnError(error);
        FireStatus("SSL connection broken.", LastError);
      } else FireStatus("SSL handshake complete.", LastError);
      CompleteSslStep(error, sessionState, context, false);
    }

    internal void OnSslRenegotiationDone(NativeException error, object sessionState, object context) {
      if (error != null) {
        OnError(error);
        FireStatus("SSL connection broken.", LastError);
      } else FireStatus("SSL handshake complete.", LastError);
      CompleteSslStep(error, sessionState, context, true);
    }

    /// <summary>
    /// With no recorded error, the handler's SSL layer is switched on and receiving resumes;
    /// otherwise the connection is dropped. The connect result is raised when connected or on
    /// error, and the phase ends as Done.
    /// </summary>
    internal void CompleteSslStep(NativeException error, object sessionState, object context, bool renegotiated) {
      if (LastError == null) {
        Handler.SetSslActive(true);
        Handler.StartReceive();
      } else
        try {
          ConnectInternal(false, false);
        } catch (NativeException) {
          // ignore
        }
      if (LastError == null) {
        Handler.SetSslActive(true);
        Handler.StartReceive();
      } else
        try {
          ConnectInternal(false, false);
        } catch (NativeException) {
          // ignore
        }
      if (state == StateConnected || error != null) OnConnectResult(error);
      SslPhase = SslPhaseDone;
    }

    /// <summary>
    /// Sets IsSocketShutdown before raising ReadyToSend.
    /// </summary>
    private void SignalReadyToSend() {
      IsSocketShutdown = true;
      FireReadyToSend();
    }

    public virtual void OnRequestHeaders(string method, string url, string[] headers) {}

    /// <summary>
    /// Marshalled only when SynchronizeConnectionStatusEvent is on. Without an error the status is
    /// reported as code 0 "OK".
    /// </summary>
    public void FireStatus(string message, NativeException error) {
      if (syncConnectionStatus && ActiveThread != null && ThreadWaiter.CurrentThread() != ActiveThread) {
        eventRelay.QueueConnectionStatus(message, error);
        WaitForSslStatus();
        return;
      }
      if (error == null)
        FireConnectionStatus(message, 0, "OK", "");
      else
        FireConnectionStatus(message, error.GetCode(), error.GetDescription(), "");
    }

    /// <summary>
    /// Sets the state from the outcome and marks the proxy connected or not to match. A successful
    /// connect through an active proxy also raises ready-to-send.
    /// </summary>
    public void OnConnectResult(NativeException error) {
      if ((ActiveThread != null) && (ThreadWaiter.CurrentThread() != ActiveThread)) {
        eventRelay.QueueConnected(error);

        WaitForSslStatus();
        return;
      }
      state = error == null ? StateConnected : StateIdle;
      if (Firewall != null) Firewall.SetConnected(state == StateConnected);
      if (error != null) {
        FireConnected(error.GetCode(), error.GetDescription());
      } else {
        FireConnected(0, "OK");
        if (IsFirewallActive()) SignalReadyToSend();
      }
    }

    /// <summary>
    /// Resets phase and state, marks the proxy disconnected, then raises the status and the
    /// Disconnected event, using code 0 "OK" for a clean close.
    /// </summary>
    public void OnDisconnectResult(NativeException error) {
      if ((ActiveThread != null) && (ThreadWaiter.CurrentThread() != ActiveThread)) {
        eventRelay.QueueDisconnected(error);

        WaitForSslStatus();
        return;
      }
      SslPhase = SslPhaseNone;
      state = StateIdle;
      if (Firewall != null)
        Firewall.SetConnected(false);
      FireStatus("Remote host disconnected.", error);
      if (error != null) FireDisconnected(error.GetCode(), error.GetDescription());
      else FireDisconnected(0, "OK");
    }

    /// <summary>
    /// Each Fire method forwards only if a line listener is registered; otherwise the event is
    /// dropped.
    /// </summary>
    public virtual void FireConnected(int code, string description) {
      if (lineListener != null) {
        lineListener.FireConnected(code, description);
      }
    }

    /// <summary>
    /// The detail argument is not passed on to the listener.
    /// </summary>
    public virtual void FireConnectionStatus(string eventName, int code, string description, string detail) {
      if (lineListener != null) {
        lineListener.FireConnectionStatus(eventName, code, description);
      }
    }

    public virtual void FireDataIn(byte[] data, bool isLine) {
      if (lineListener != null) {
        lineListener.FireDataIn(data, isLine);
      }
    }

    public virtual void OnRawData(int code, byte[] data) {}

    public override void FireError(int code, string description) {
      if (lineListener != null)
        lineListener.FireError(code, description);
    }

    public virtual void FireReadyToSend() {
      if (lineListener != null)
        lineListener.FireReadyToSend();
    }

    public virtual void FireDisconnected(int code, string description) {
      if (lineListener != null)
        lineListener.FireDisconnected(code, description);
    }

    /// <summary>
    /// Logging hook that does nothing in this class; subclasses override it to record messages.
    /// </summary>
    public virtual void Log(int level, string message, string category) {}
    #endregion

    #region 字段

    /// <summary>
    /// Numeric codes carried by the NativeExceptions this control raises.
    /// </summary>
    public const int ErrorRemotePortLocked = 100;
    public const int ErrorRemoteHostLocked = 101;
    public const int ErrorCode102 = 102;
    public const int ErrorAlreadyConnected = 104;
    public const int ErrorLocalPortLocked = 106;
    public const int ErrorLocalHostLocked = 107;
    public const int ErrorCode109 = 109;
    public const int ErrorCode112 = 112;
    public const int ErrorCode113 = 113;
    public const int ErrorCode116 = 116;
    public const int ErrorCode117 = 117;
    public const int ErrorCode135 = 135;
    public const int ErrorCode143 = 143;
    public const int ErrorInvalidState = 211;
    public const int ErrorWhileConnected = 212;
    public const int ErrorNoPrivateKey = 223;
    public const int ErrorCode276 = 276;
    public const int ErrorNoX509Certificate = 281;
    public const int ErrorCode282 = 282;
    public const int MillisecondsPerSecond = 1000;
    public const int ErrorAlreadyConnecting = 1105;
    public const int ErrorNotConnected = 1117;
    public const int ErrorCode1118 = 1118;
    public const int ErrorCode1120 = 1120;
    public const int ErrorCode13001 = 13001;
    public const int ErrorCode13003 = 13003;
    public const int ErrorConnectionClosed = 32000;
    public const int ErrorFirewall = 118;
    /// <summary>
    /// Proxy types compared against Firewall.GetProxyType(). Type 10 appears as a literal and takes
    /// the SOCKS4a path.
    /// </summary>
    public const int FirewallNone = 0;
    public const int FirewallTunnel = 1;
    public const int FirewallSocks4 = 2;
    public const int FirewallSocks5 = 3;
    public const int FirewallNtlm = 4;
    public const int FirewallNegotiate = 5;
    public const int FirewallDigest = 8;
    public const int FirewallNegotiateToken = 11;
    public const int LogLevelNone = 0;
    public const int LogLevelInfo = 1;
    public const int LogLevelVerbose = 2;
    public const int LogLevelDebug = 10;
    public const int LogLevelTrace = 7;
    /// <summary>
    /// Values of the state field.
    /// </summary>
    public const int StateIdle = 0;
    public const int StateConnecting = 1;
    public const int StateConnected = 2;
    public const int StateDisconnecting = 3;
    public const int ReservedCode = 42;
    /// <summary>
    /// SOCKS5 address type bytes: IPv4, domain name and IPv6.
    /// </summary>
    private const byte AddressTypeIPv4 = 1;
    private const byte AddressTypeDomain = 3;
    private const byte AddressTypeIPv6 = 4;
    /// <summary>
    /// Progress of the SSL start: none, requested, starting, done.
    /// </summary>
    private const int SslPhaseNone = 0;
    private const int SslPhaseRequested = 1;
    private const int SslPhaseStarting = 2;
    private const int SslPhaseDone = 3;
    /// <summary>
    /// The SOCKS5, NTLM and Digest step sets reuse small integers. proxyState holds one of them and
    /// is read according to the active proxy type.
    /// </summary>
    private const int Socks5Idle = 0;
    private const int Socks5Method = 1;
    private const int Socks5Auth = 2;
    private const int Socks5Request = 3;
    private const int Socks5Address = 4;
    private const int NtlmIdle = 0;
    private const int NtlmStatus = 1;
    private const int NtlmHeaders = 2;
    private const int NtlmBody = 3;
    private const int NtlmFinalStatus = 4;
    private const int NtlmDone = 5;
    private const int NtlmChunk = 6;
    private const int DigestIdle = 0;
    private const int DigestStatus = 1;
    private const int DigestHeaders = 2;
    private const int DigestBody = 3;
    private const int DigestSendAuth = 4;
    private const int DigestFinalStatus = 5;
    private const int DigestDone = 6;
    private const int DigestChunk = 7;
    private const int WaitModeBlocking = 1;
    private const int WaitModeAsync = 2;
    /// <summary>
    /// SOCKS4 reply code for a granted request; Socks4Errors is indexed by the offset from it.
    /// </summary>
    private const int Socks4Granted = 90;

    /// <summary>
    /// Connection state, one of the State constants. It is changed both by caller threads and by
    /// handler callbacks.
    /// </summary>
    private int state;
    /// <summary>
    /// Current step of the proxy exchange. Its meaning depends on the proxy type.
    /// </summary>
    private int proxyState;
    /// <summary>
    /// Set by ConnectInternal on every call. Error paths return the state to Idle only when this is
    /// blocking, so a blocked caller stops waiting.
    /// </summary>
    private int waitMode;
    private bool singleLineMode;
    private int remotePort;
    /// <summary>
    /// Local port reported while connected when a SOCKS5 BIND reply supplied it; zero otherwise.
    /// </summary>
    protected internal int ActiveLocalPort;
    protected internal bool IsSocketShutdown;
    /// <summary>
    /// Socket client that does the actual I/O. Most socket options are stored on it rather than
    /// here.
    /// </summary>
    protected internal TcpSocketClient Handler;
    /// <summary>
    /// Created by the first BuildAuthToken and reused for the rest of the exchange; null until
    /// then.
    /// </summary>
    private NtlmAuthenticator authenticator;
    protected internal bool UseSystemSspi;
    protected internal bool ExtendedProtection;
    protected internal int NtlmFlags;
    protected internal bool NtlmOption;
    protected internal int DefaultSslStartMode;
    /// <summary>
    /// The handler's single-line mode and terminator saved before a proxy exchange; they are
    /// restored when the Digest or NTLM tunnel completes.
    /// </summary>
    private bool savedSingleLineMode;
    private int contentLength;
    private int bytesReceived;
    private bool chunked;
    private bool firewallListener;
    /// <summary>
    /// Queues callbacks from other threads for replay on the active thread.
    /// </summary>
    private DeferredEventRelay eventRelay;
    private bool syncConnectionStatus;
    private ByteStream logStream;
    private bool sendingFile;
    private bool customFlag;
    private bool customFlag2;
    private int fileBytesSent;
    private int connectionTimeout;
    internal int SslSecurityFlags;
    internal int CertChainFlags;
    /// <summary>
    /// True while NegotiateSsl runs; it keeps ConnectInternal's blocking wait going.
    /// </summary>
    private bool sslNegotiating;
    /// <summary>
    /// The session state replaced by the latest handshake; it is disposed when replaced again and
    /// at disposal.
    /// </summary>
    private object previousSslState;
    private Certificate2 serverCertificate;
    private SessionCache sessionCache;
    private object sslSessionState;
    private bool allowWeakDhKeys;
    private bool logSslPackets;
    private bool sslDebugEnabled;
    private Certificate2 expectedServerCertificate;
    protected internal Certificate2 TrustedCertificate;
    protected internal Certificate2 SslCertificate;
    protected internal int SslProvider;
    private bool ignoreUnsupportedTlsVersions;
    /// <summary>
    /// Current SSL phase, one of the SslPhase constants.
    /// </summary>
    protected internal int SslPhase;
    private bool useDefaultCredentials;
    private bool reuseSslSession;
    private bool includeCertChainPlatform;
    private bool acceptAnyServerCert;
    private ISslEventListener sslListener;
    private string lineEncoding;
    private ILineEventListener lineListener;
    /// <summary>
    /// When set, incoming data is passed on using ReducedBufferSize as its length. FlushChunks sets
    /// that size to the length of the last chunk.
    /// </summary>
    public bool ReduceMemoryAllocation;
    public int ReducedBufferSize;
    /// <summary>
    /// Byte count that completes a pending read without a terminator; zero turns it off.
    /// </summary>
    private int readLength;
    private int dataChunkSize;
    private bool flushingChunks;
    private bool neverSend;

    private string firewallHttpVersion = "HTTP/1.1";

    private bool inputEnabled = true;

    private byte[] lineTerminator = ByteConstants.Empty;

    private int maxLineLength = 2048;

    private string remoteHost = "";
    protected internal string LocalHost = "";

    /// <summary>
    /// Bound address text being built from a SOCKS5 BIND reply. Null means no address is being
    /// captured.
    /// </summary>
    private string socksBoundAddress = "";

    protected internal string Domain = "";

    private bool noLmResponse = true;

    private string kerberosSpn = "";
    /// <summary>
    /// Proxy settings. Null means no proxy; the ApplyOption firewall keys recreate a default.
    /// </summary>
    protected internal FirewallSettings Firewall = new FirewallSettings();

    /// <summary>
    /// Extra bytes sent with each HTTP CONNECT request.
    /// </summary>
    private byte[] firewallData = ByteConstants.Empty;

    private byte[] savedLineTerminator = ByteConstants.Empty;
    private DigestAuth digestAuth = new DigestAuth();

    private string proxyExceptions = "";

    /// <summary>
    /// Shared by ReadLine and the Digest and NTLM reply parsers; ConnectInternal clears it at each
    /// connect.
    /// </summary>
    private ByteBuffer2 lineBuffer = new ByteBuffer2();

    /// <summary>
    /// Holds the HTTP tunnel reply or the collected NTLM challenge.
    /// </summary>
    private ByteBuffer2 firewallBuffer = new ByteBuffer2();

    /// <summary>
    /// Null while an HTTP proxy reply is awaited; afterwards it holds the first reply line without
    /// its CR.
    /// </summary>
    private byte[] firewallResponse = ByteConstants.Empty;

    protected internal bool CloseStreamAfterTransfer = true;

    private bool useInternalSecurityApi = true;

    internal int sslCipherStrength = 40;

    public string EnabledCipherSuites = "*";
    /// <summary>
    /// Protocol bit mask. CheckSslProvider and CheckSslProtocols test it, and SetEnabledProtocols
    /// updates compatibility bit 2 from it.
    /// </summary>
    public int EnabledProtocols = 4032;

    public int HandshakeBufferSize = 2048;

    private string tls12SignatureAlgorithms =
      "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";

    private string tls12SupportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";

    private string alpnExtension = "";
    private string negotiatedCipherInfo = "";

    private string caCertificates = "";
    private string clientCaCertificates = "";
    private byte[] sslExtensions = ByteConstants.Empty;

    private string sslKeyLogFile = "";
    private SslOptions sslOptions = new SslOptions();

    private string tls13SignatureAlgorithms =
      "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";

    private string tls13SupportedGroups =
      "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192,x25519_mlkem_768,secp256r1_mlkem_768,secp384r1_mlkem_1024,mlkem_512,mlkem_768,mlkem_1024";

    private string tls13KeyShareGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";

    public string ProviderName = "*";

    /// <summary>
    /// Configured SSL start mode; 3 means off.
    /// </summary>
    private int sslStartMode = 3;
    /// <summary>
    /// Start mode resolved at connect time; CompleteConnection switches on it.
    /// </summary>
    protected internal int ActiveSslStartMode = 3;

    private bool sslClientMode = true;
    private bool includeCertChainInternal = true;
    private bool enableRenegotiation = true;
    private bool allowPlatformAes = true;
    private string sslServerName = "";

    /// <summary>
    /// Result of the current ReadLine; null while a read is pending.
    /// </summary>
    protected internal string ReceivedResponse = "";
    protected internal bool RaiseProxyReadErrors = true;
    private bool useNtlmV2 = true;
    private bool maskSensitiveData = true;
    protected internal string KerberosKdc = "";

    private ByteBuffer2 chunkBuffer = new ByteBuffer2();

    private string httpErrorEncoding = "UTF-8";

    private string caCertFilePaths =
      "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";

    private bool checkCertChain = true;

    /// <summary>
    /// SOCKS5 reply messages indexed by the reply code itself.
    /// </summary>
    private static string[] Socks5Errors = new string[] {
      "", "General SOCKS server failure.", "Connection not allowed by ruleset.", "Network unreachable.",
      "Host unreachable.", "Connection refused.", "TTL expired.", "Command not supported.",
      "Address type not supported."
    };

    /// <summary>
    /// SOCKS4 reply messages indexed by the code minus 90.
    /// </summary>
    private static string[] Socks4Errors = new string[] {
      "", "Request rejected or failed.",
      "Request rejected because SOCKS server cannot connect to identd on the client.",
      "Request rejected because the client program and identd report different user-ids."
    };
    #endregion
  }

  #endregion
}
