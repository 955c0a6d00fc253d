/*
 * Reads or changes one named setting of the tunnel, chosen by the entry's key, through a single
 * chain of key comparisons. For each key, an entry for which IsFlag() is true is a query and
 * returns the current value as text. Any other entry is a set: it parses the value with GetBool,
 * GetInt, GetLong, GetValue or GetRawValue, stores it, and ends at the empty-string return at the
 * bottom. Some values live in fields of this class, some in the transport socket (Transport2), the
 * lazily created proxy settings (Proxy) or the credentials object. Several keys share one stored
 * value. Keys that match no branch are handed to ReadStringAsync.
 */
using System.Collections;
using System.Threading.Tasks;

namespace TlsHandshake
{
  internal partial class ProxyTunnel : ExpectSession, ISslEvents
    {
    /// <summary>
    /// The first matching condition wins, so a key whose branch also requires IsFlag() (such as
    /// "CurrentNTLMUser") falls through the later branches, and finally to ReadStringAsync, when it
    /// is set instead of queried.
    /// </summary>
    public async Task<string> GetInfoAsync(ConfigEntry entry) {
      if (entry.KeyEquals("Domain"))
      {
      if (entry.IsFlag())
      {
        return ServiceName;
      }
      ServiceName = entry.GetRawValue();
      }else if (entry.KeyEquals("ShareLocalPort"))
      {
      if (entry.IsFlag())
      {
        return GetKeepAlive().ToString();
      }
      SetKeepAlive(entry.GetBool());
      }else if (entry.KeyEquals("LocalHost"))
      {
      if (entry.IsFlag())
      {
        return GetLocalHost();
      }
      SetLocalHost(entry.GetValue());
      }else if (entry.KeyEquals("LocalPort"))
      {
      if (entry.IsFlag())
      {
        return GetLocalPort().ToString();
      }
      SetLocalPort(entry.GetInt());
      }else if (entry.KeyEquals("FirewallData"))
      {
      if (entry.IsFlag())
      {
        // The payload is held as bytes: a query converts it to text with StringUtil.BytesToString,
        // and a set converts the raw text back with StringToBytes, so a round trip passes through
        // both helpers.
        return StringUtil.BytesToString(GetPayload());
      }
      SetPayloadBytes(StringUtil.StringToBytes(entry.GetRawValue()));
      }else if (entry.KeyEquals("FirewallListener"))
      {
      if (entry.IsFlag())
      {
        return IsLocked().ToString();
      }
      SetLocked(entry.GetBool());
      }else if (entry.KeyEquals("SingleLineMode"))
      {
      if (entry.IsFlag())
      {
        return IsVerified().ToString();
      }
      // This is the only setter here that is awaited; ConfigureAwait(false) lets the method resume
      // without returning to the caller's synchronization context, after which it returns "" like
      // the other setters.
      await ToggleAsync(entry.GetBool()).ConfigureAwait(false);
      }else if (entry.KeyEquals("TcpNoDelay"))
      {
      if (entry.IsFlag())
      {
        return IsCompressed().ToString();
      }
      SetCompression(entry.GetBool());
      }else if (entry.KeyEquals("InBufferSize"))
      {
      if (entry.IsFlag())
      {
        return GetIdleTimeout().ToString();
      }
      SetIdleTimeout(entry.GetInt());
      }else if (entry.KeyEquals("OutBufferSize"))
      {
      if (entry.IsFlag())
      {
        return GetPriority().ToString();
      }
      SetPriority(entry.GetInt());
      }else if (entry.KeyEquals("MaxLineLength"))
      {
      if (entry.IsFlag())
      {
        return GetSendTimeout().ToString();
      }
      SetSendTimeout(entry.GetInt());
      }else if (entry.KeyEquals("UseHTTPPolicyFileMethod"))
      {
      if (entry.IsFlag())
      {
        return HasPendingData().ToString();
      }
      SetMutualAuth(entry.GetBool());
      }else if (entry.KeyEquals("hf13FireConnectionStatusFromMainThread") || entry.KeyEquals("SynchronizeConnectionStatusEvent"))
      {
      if (entry.IsFlag())
      {
        return isDirty.ToString();
      }
      isDirty = entry.GetBool();
      }else if (entry.KeyEquals("HF12FireFromMasterThread"))
      {
      if (entry.IsFlag())
      {
        return GetUseMasterThread().ToString();
      }
      SetUseMasterThread(entry.GetBool());
      }else if (entry.KeyEquals("UseIPv6"))
      {
      if (entry.IsFlag())
      {
        return GetLinger().ToString();
      }
      // UseIPv6 and EnableHappyEyeballs share the value behind GetLinger/SetLinger; the integer
      // given here is stored unchanged.
      int ipVersion = entry.GetInt();
      SetLinger(ipVersion);
      }else if (entry.KeyEquals("EnableHappyEyeballs"))
      {
      if (entry.IsFlag())
      {
        // The query is true only when the shared value is exactly 3; for example, after UseIPv6 is
        // set to 1 this returns False.
        return (GetLinger() == 3).ToString();
      }
      // Setting false stores 0 rather than restoring an earlier UseIPv6 value, so a previous
      // UseIPv6 setting of 2 becomes 0.
      SetLinger(entry.GetBool() ? 3 : 0);
      }else if (entry.KeyEquals("HappyEyeballsDelay"))
      {
      if (entry.IsFlag())
      {
        return GetTimeoutValue().ToString();
      }
      SetTimeoutValue(entry.GetInt());
      }else if (entry.KeyEquals("MaxTransferRate"))
      {
      if (entry.IsFlag())
      {
        return GetTransferredBytes().ToString();
      }
      // MaxTransferRate is the only key in this method parsed with GetLong, so its value is kept
      // as a 64-bit number.
      SetTransferredBytes(entry.GetLong());
      }else if (entry.KeyEquals("RaiseProxyReadErrors"))
      {
      if (entry.IsFlag())
      {
        return useProxyConfig.ToString();
      }
      useProxyConfig = entry.GetBool();
      }else if (entry.KeyEquals("RecvBufferSize"))
      {
      TcpClientSocket sk = Transport2;
      if (entry.IsFlag())
      {
        return sk.GetReceiveBufferLength().ToString();
      }
      sk.SetReceiveBufferSize(entry.GetInt());
      }else if (entry.KeyEquals("IgnoreResetErrors"))
      {
      if (entry.IsFlag())
      {
        return Transport2.GetNoDelay().ToString();
      }
      Transport2.SetNoDelay(entry.GetBool());
      }else if (entry.KeyEquals("Blocking"))
      {
      if (entry.IsFlag())
      {
        return Transport2.GetBlocking().ToString();
      }
      Transport2.SetBlocking(entry.GetBool());
      }else if (entry.KeyEquals("ForceDisconnectOnSSLExpiredContext"))
      {
      if (entry.IsFlag())
      {
        return HasPendingFlag().ToString();
      }
      SetPendingFlag(entry.GetBool());
      }else if (entry.KeyEquals("CertChainFlags"))
      {
      if (entry.IsFlag())
      {
        return certChainFlags.ToString();
      }
      certChainFlags = entry.GetInt();
      }else if (entry.KeyEquals("GracefullyShutDownSSL"))
      {
      if (entry.IsFlag())
      {
        return Transport2.GetStopWhenIdle().ToString();
      }
      Transport2.SetStopWhenIdle(entry.GetBool());
      }else if (entry.KeyEquals("SSLAlgorithmList"))
      {
      if (entry.IsFlag())
      {
        // SSLAlgorithmList and SSLEnabledCipherSuites both go through
        // GetAllowedHosts/SetAllowedHosts, so they are one shared string under two keys.
        return GetAllowedHosts();
      }
      SetAllowedHosts(entry.GetRawValue());
      }else if (entry.KeyEquals("SSLSecurityFlags"))
      {
      if (entry.IsFlag())
      {
        return GetCertChainDepth().ToString();
      }
      SetCertChainDepth(entry.GetInt());
      }else if (entry.KeyEquals("CurrentNTLMUser") && entry.IsFlag())
      {
        // Read-only: returns "" while SessionInfo is null. A set of this key matches no branch and
        // reaches ReadStringAsync.
        return (SessionInfo == null ? "" : SessionInfo.GetUserName());
      }else if (entry.KeyEquals("TLS12SignatureAlgorithms"))
      {
      if (entry.IsFlag())
      {
        return signatureAlgorithms;
      }
      // The stored value is whatever ValidateTls12SignatureAlgorithms returns for the input, so a
      // later query returns that result rather than the text that was set.
      signatureAlgorithms = CertificateTools.TlsConnection.ValidateTls12SignatureAlgorithms(entry.GetValue());
      }else if (entry.KeyEquals("ALPNExtension"))
      {
      if (entry.IsFlag())
      {
        return clientCertPath;
      }
      clientCertPath = entry.GetValue();
      }else if (entry.KeyEquals("SSLExtensions"))
      {
      if (entry.IsFlag())
      {
        // The list is kept in parsed form; a query formats it back with StringUtil.FormatList and
        // turns a null result into "".
        return StringUtil.FormatList(sslExtensions) ?? "";
      }
      sslExtensions = StringUtil.ParseList(entry.GetValue());
      }else if (entry.KeyEquals("AllowWeakDHKeys"))
      {
      if (entry.IsFlag())
      {
        return allowTls13.ToString();
      }
      allowTls13 = entry.GetBool();
      }else if (entry.KeyEquals("SSLIncludeCertChain"))
      {
      if (entry.IsFlag())
      {
        return GetUseInternalApi().ToString();
      }
      SetUseInternalApi(entry.GetBool());
      }else if (entry.KeyEquals("SSLEnabledCipherSuites"))
      {
      if (entry.IsFlag())
      {
        return GetAllowedHosts();
      }
      SetAllowedHosts(entry.GetRawValue());
      }else if (entry.KeyEquals("ReuseSSLSession"))
      {
      if (entry.IsFlag())
      {
        return GetUseSessionCache().ToString();
      }
      SetUseSessionCache(entry.GetBool());
      }else if (entry.KeyEquals("SSLProvider"))
      {
      if (entry.IsFlag())
      {
        return GetEffectiveProviderName() ?? "";
      }
      SetProviderNameChecked(entry.GetValue());
      }else if (entry.KeyEquals("SSLCipherStrength"))
      {
      if (entry.IsFlag())
      {
        return GetTimeout2().ToString();
      }
      SetTimeout4(entry.GetInt());
      }else if (entry.KeyEquals("SSLEnabledProtocols"))
      {
      if (entry.IsFlag())
      {
        return GetSslOptions().ToString();
      }
      SetSslOptions(entry.GetInt());
      }else if (entry.KeyEquals("SSLClientMode"))
      {
      if (entry.IsFlag())
      {
        return GetUseSni().ToString();
      }
      SetUseSni(entry.GetBool());
      }else if (entry.KeyEquals("SSLKeyLogFile"))
      {
      if (entry.IsFlag())
      {
        return proxyHost;
      }
      proxyHost = entry.GetValue();
      }else if (entry.KeyEquals("UseDefaultCredentials"))
      {
      if (entry.IsFlag())
      {
        return GetUseCompression().ToString();
      }
      SetUseCompression(entry.GetBool());
      }else if (entry.KeyEquals("AcceptAnyServerCert"))
      {
      if (entry.IsFlag())
      {
        return GetUseInternalApiFlag().ToString();
      }
      SetUseInternalApiFlag(entry.GetBool());
      }else if (entry.KeyEquals("SSLEnableRenegotiation"))
      {
      if (entry.IsFlag())
      {
        return GetUseServerName().ToString();
      }
      SetUseServerName(entry.GetBool());
      }else if (entry.KeyEquals("ExtendedProtection"))
      {
      if (entry.IsFlag())
      {
        return UseSigning.ToString();
      }
      UseSigning = entry.GetBool();
      }else if (entry.KeyEquals("FirewallAutoDetect"))
      {
      // Each proxy key from FirewallAutoDetect through FirewallTunnelAuthScheme creates the
      // FirewallSettings object on first use, even for a query. Reading a proxy setting before any
      // was set therefore returns the values of a fresh FirewallSettings instead of failing on
      // null.
      if (Proxy == null)
      {
        Proxy = new FirewallSettings();
      }
      if (entry.IsFlag())
      {
        return Proxy.IsAutoDetect().ToString();
      }
      Proxy.SetAutoDetect(entry.GetBool());
      }else if (entry.KeyEquals("FirewallType"))
      {
      if (Proxy == null)
      {
        Proxy = new FirewallSettings();
      }
      if (entry.IsFlag())
      {
        return Proxy.GetProxyType().ToString();
      }
      // FirewallType writes the same proxy type that FirewallTunnelAuthScheme translates below, so
      // setting one changes what the other reports.
      Proxy.SetProxyType(entry.GetInt());
      }else if (entry.KeyEquals("FirewallHost"))
      {
      if (Proxy == null)
      {
        Proxy = new FirewallSettings();
      }
      if (entry.IsFlag())
      {
        return Proxy.GetHost();
      }
      Proxy.SetHost(entry.GetValue());
      }else if (entry.KeyEquals("FirewallPort"))
      {
      if (Proxy == null)
      {
        Proxy = new FirewallSettings();
      }
      if (entry.IsFlag())
      {
        return Proxy.GetPort().ToString();
      }
      Proxy.SetPort(entry.GetInt());
      }else if (entry.KeyEquals("FirewallUser"))
      {
      if (Proxy == null)
      {
        Proxy = new FirewallSettings();
      }
      if (entry.IsFlag())
      {
        return Proxy.GetUser();
      }
      Proxy.SetUser(entry.GetValue());
      }else if (entry.KeyEquals("FirewallPassword"))
      {
      if (Proxy == null)
      {
        Proxy = new FirewallSettings();
      }
      if (entry.IsFlag())
      {
        return Proxy.GetPassword();
      }
      Proxy.SetPassword(entry.GetValue());
      }else if (entry.KeyEquals("FirewallTunnelDigestAuthURI"))
      {
      if (Proxy == null)
      {
        Proxy = new FirewallSettings();
      }
      if (entry.IsFlag())
      {
        return Proxy.GetExceptions();
      }
      Proxy.SetExceptions(entry.GetRawValue());
      }else if (entry.KeyEquals("FirewallAuthorization"))
      {
      if (Proxy == null)
      {
        Proxy = new FirewallSettings();
      }
      if (entry.IsFlag())
      {
        return Proxy.GetAuthorization();
      }
      Proxy.SetAuthorization(entry.GetValue());
      }else if (entry.KeyEquals("FirewallTunnelAuthScheme"))
      {
      if (Proxy == null)
      {
        Proxy = new FirewallSettings();
      }
      if (entry.IsFlag())
      {
        // The query maps the stored proxy type back to a scheme number: 8 gives 1, 4 and 5 give
        // themselves. Every other type reports 3, including the 1 that scheme 3 stores.
        if (Proxy.GetProxyType() == 8)
        {
          return 1.ToString();
        }
        else if (Proxy.GetProxyType() == 4)
        {
          return 4.ToString();
        }
        else if (Proxy.GetProxyType() == 5)
        {
          return 5.ToString();
        }
        return 3.ToString();
      }
      int tunnelScheme = entry.GetInt();
      // The set maps scheme 3 to type 1 and scheme 1 to type 8, while 4 and 5 pass through
      // unchanged. Tracing scheme 1: type 8 is stored, and the query above returns 1 again.
      if (tunnelScheme == 3)
      {
        Proxy.SetProxyType(1);
      }
      else if (tunnelScheme == 1)
      {
        Proxy.SetProxyType(8);
      }
      else if (tunnelScheme == 4)
      {
        Proxy.SetProxyType(4);
      }
      else if (tunnelScheme == 5)
      {
        Proxy.SetProxyType(5);
      }
      else
      {
        // Any other scheme number, such as 0 or 2, throws MailException with code 202 and the
        // rejected value in its message; the proxy type is left unchanged.
        throw new MailException(202, "Invalid FirewallTunnelAuthScheme value(" + tunnelScheme.ToString() + ")");
      }
      }else if (entry.KeyEquals("FirewallHTTPVersion"))
      {
      if (entry.IsFlag())
      {
        return httpVersion;
      }
      httpVersion = entry.GetRawValue();
      }else if (entry.KeyEquals("CloseStreamAfterTransfer"))
      {
      if (entry.IsFlag())
      {
        return useBlocking.ToString();
      }
      useBlocking = entry.GetBool();
      }else if (entry.KeyEquals("UseSystemSSPI"))
      {
      if (entry.IsFlag())
      {
        return UseSealing.ToString();
      }
      UseSealing = entry.GetBool();
      }else if (entry.KeyEquals("KerberosSPN"))
      {
      if (entry.IsFlag())
      {
        return errorMessage;
      }
      errorMessage = entry.GetValue();
      }else if (entry.KeyEquals("TCPKeepAlive"))
      {
      if (entry.IsFlag())
      {
        return IsEncryptionEnabled().ToString();
      }
      SetEncryption(entry.GetBool());
      }else if (entry.KeyEquals("KeepAliveTime"))
      {
      if (entry.IsFlag())
      {
        return GetRetryCount().ToString();
      }
      SetRetryCount(entry.GetInt());
      }else if (entry.KeyEquals("KeepAliveInterval"))
      {
      if (entry.IsFlag())
      {
        return GetMaxConnections().ToString();
      }
      SetMaxConnections(entry.GetInt());
      }else if (entry.KeyEquals("LingerTime"))
      {
      if (entry.IsFlag())
      {
        return GetBufferSize().ToString();
      }
      SetBufferSize(entry.GetInt());
      }else if (entry.KeyEquals("Linger"))
      {
      if (entry.IsFlag())
      {
        return IsBlocking().ToString();
      }
      SetBlocking(entry.GetBool());
      }else if (entry.KeyEquals("NoLMResponseNTLMv1"))
      {
      if (entry.IsFlag())
      {
        return mutualAuth.ToString();
      }
      mutualAuth = entry.GetBool();
      }else if (entry.KeyEquals("UseNTLMV2"))
      {
      if (entry.IsFlag())
      {
        return GetAllowRenegotiation().ToString();
      }
      SetAllowRenegotiation(entry.GetBool());
      }else if (entry.KeyEquals("KerberosKDC"))
      {
      if (entry.IsFlag())
      {
        return caFile;
      }
      caFile = entry.GetValue();
      }else if ((entry.KeyEquals("KerberosLog") || entry.KeyEquals("NegotiateLog")) && entry.IsFlag())
      {
      // While SessionInfo is null the query is not answered here and falls to the final return,
      // giving "". A set of either key reaches ReadStringAsync, because this branch requires
      // IsFlag().
      if (SessionInfo != null)
      {
        return SessionInfo.GetKerberosLog();
      }
      }else if (entry.KeyEquals("HTTPErrorEncoding"))
      {
      if (entry.IsFlag())
      {
        return encodingName;
      }
      encodingName = entry.GetValue();
      }else if (entry.KeyEquals("ConnectionTimeout"))
      {
      if (entry.IsFlag())
      {
        return maxRetries.ToString();
      }
      maxRetries = entry.GetInt();
      }else if (entry.KeyEquals("CACertFilePaths"))
      {
      if (entry.IsFlag())
      {
        return caBundlePaths ?? "";
      }
      caBundlePaths = entry.GetRawValue();
      }else if (entry.KeyEquals("TLS13SignatureAlgorithms"))
      {
      if (entry.IsFlag())
      {
        return signatureSchemes;
      }
      signatureSchemes = CertificateTools.TlsConnection.ValidateTls13SignatureAlgorithms(entry.GetValue());
      }else if (entry.KeyEquals("TLS13KeyShareGroups"))
      {
      if (entry.IsFlag())
      {
        return ffdheGroups;
      }
      // The boolean passed to ValidateSupportedGroups is true for both TLS13 keys and false for
      // TLS12SupportedGroups; each key stores the validated result, not the raw input.
      ffdheGroups = CertificateTools.TlsConnection.ValidateSupportedGroups(entry.GetValue(), true);
      }else if (entry.KeyEquals("TLS13SupportedGroups"))
      {
      if (entry.IsFlag())
      {
        return supportedGroups;
      }
      supportedGroups = CertificateTools.TlsConnection.ValidateSupportedGroups(entry.GetValue(), true);
      }else if (entry.KeyEquals("TLS12SupportedGroups"))
      {
      if (entry.IsFlag())
      {
        return keyExchangeGroups;
      }
      keyExchangeGroups = CertificateTools.TlsConnection.ValidateSupportedGroups(entry.GetValue(), false);
      }else if (entry.KeyEquals("LogSSLPackets"))
      {
      if (entry.IsFlag())
      {
        return requireClientCert.ToString();
      }
      requireClientCert = entry.GetBool();
      }else if (entry.KeyEquals("SSLDebugEnabled"))
      {
      if (entry.IsFlag())
      {
        return isDefaultCert.ToString();
      }
      isDefaultCert = entry.GetBool();
      }else if (entry.KeyEquals("ProxyExceptionsList"))
      {
      if (entry.IsFlag())
      {
        return GetLastError();
      }
      SetLastError(entry.GetRawValue());
      }else if (entry.KeyEquals("MaskSensitiveData") || entry.KeyEquals("MaskSensitive"))
      {
      if (entry.IsFlag())
      {
        return GetVerifyPeer().ToString();
      }
      SetVerifyPeer(entry.GetBool());
      }else if (entry.KeyEquals("AllowPlatformAES"))
      {
      if (entry.IsFlag())
      {
        return useExtendedMasterSecret.ToString();
      }
      useExtendedMasterSecret = entry.GetBool();
      }else if (entry.KeyEquals("ReduceMemoryAllocation"))
      {
      if (entry.IsFlag())
      {
        return logEnabled.ToString();
      }
      logEnabled = entry.GetBool();
      }else if (entry.KeyEquals("CACerts") || entry.KeyEquals("SSLCACerts"))
      {
      if (entry.IsFlag())
      {
        return clientKeyPassword;
      }
      clientKeyPassword = entry.GetRawValue();
      }else if (entry.KeyEquals("SSLServerCACerts") || entry.KeyEquals("SSLClientCACerts"))
      {
      if (entry.IsFlag())
      {
        return serverNameIndication;
      }
      serverNameIndication = entry.GetRawValue();
      }else if (entry.KeyEquals("SSLExcludedCACerts"))
      {
      if (entry.IsFlag())
      {
        // The credentials.* keys write straight into fields of the credentials object; no
        // validation or conversion beyond the Get* parse happens in this method.
        return credentials.excludedCaCerts;
      }
      credentials.excludedCaCerts = entry.GetRawValue();
      }else if (entry.KeyEquals("CheckCRL") || entry.KeyEquals("SSLCheckCRL"))
      {
      if (entry.IsFlag())
      {
        return credentials.crlCheck.ToString();
      }
      credentials.crlCheck = entry.GetInt();
      }else if (entry.KeyEquals("CheckOCSP") || entry.KeyEquals("SSLCheckOCSP"))
      {
      if (entry.IsFlag())
      {
        return credentials.ocspCheck.ToString();
      }
      credentials.ocspCheck = entry.GetInt();
      }else if (entry.KeyEquals("RemoteHostIP") && entry.IsFlag())
      {
        // Read-only query answered by GetLocalAddressText. A set of this key matches no later
        // branch and reaches ReadStringAsync.
        return GetLocalAddressText();
      }else if (entry.IsFlag() && HasSslNegotiationInfo(entry))
      {
      Hashtable sslConnInfo = GetStatistics();
      // With no statistics table available, every such query yields "" rather than an error.
      if (sslConnInfo == null) {
        return "";
      }
      // SSLNegotiatedCipherEncAlg is answered from the SSLNegotiatedCipher entry when that entry
      // exists; otherwise it is looked up under its own name like any other key.
      if (entry.KeyEquals("SSLNegotiatedCipherEncAlg") && sslConnInfo.ContainsKey("SSLNegotiatedCipher")) {
        return (string)NetworkHelpers.SyncGet(sslConnInfo, "SSLNegotiatedCipher");
      }
        else if(!sslConnInfo.ContainsKey(entry.GetKey()))
      {
        // A key absent from the table returns "" without calling SyncGet.
        return "";
      }
      // The entry is read through NetworkHelpers.SyncGet and cast to string, so a stored value
      // that is not a string and not null would make the cast throw InvalidCastException.
      return (string)NetworkHelpers.SyncGet(sslConnInfo, entry.GetKey());
      }else if (entry.KeyEquals("IgnoreUnsupportedTLSVersions"))
      {
      if (entry.IsFlag())
      {
        return tls13Enabled.ToString();
      }
      tls13Enabled = entry.GetBool();
      }else if (entry.KeyEquals("SSLUseExtendedMasterSecret"))
      {
      if (entry.IsFlag())
      {
        return credentials.useExtendedMasterSecret.ToString();
      }
      credentials.useExtendedMasterSecret = entry.GetBool();
      }else if (entry.KeyEquals("SSLRequireReuseSSLSession"))
      {
      if (entry.IsFlag())
      {
        return credentials.requireSessionReuse.ToString();
      }
      credentials.requireSessionReuse = entry.GetBool();
      }else if (entry.KeyEquals("MaxEarlyDataSize"))
      {
      if (entry.IsFlag())
      {
        return credentials.maxEarlyDataSize.ToString();
      }
      credentials.maxEarlyDataSize = entry.GetInt();
      }else if (entry.KeyEquals("ConnectFromSecurePort"))
      {
      if (entry.IsFlag())
      {
        return Transport2.GetPaused().ToString();
      }
      Transport2.SetPaused(entry.GetBool());
      }else
      {
      // Keys that match no branch, whether queried or set, are passed unchanged to
      // ReadStringAsync, and its result is returned as is.
      return await ReadStringAsync(entry).ConfigureAwait(false);
      }
      // Reached after every set handled above, and after a KerberosLog/NegotiateLog query with no
      // SessionInfo, so both report an empty string.
      return "";
    }
      }
  }
