/*
 * Exposes the connection settings, proxy discovery, proxy-authentication token helpers and thin
 * async entry points of ProxyTunnel. Setters lock syncRoot and most accept changes only while
 * state is 0 or 3, throwing MailException otherwise, so endpoints and payload cannot change
 * mid-connection. Many socket options are forwarded to Transport2, which must therefore exist
 * before those accessors are called. ApplyProxySettings fills Proxy from platform proxy
 * configuration. GenerateNtlmToken, UnwrapNtlmToken and WrapNtlmToken share one lazily created
 * NtlmContext in SessionInfo and exchange tokens as Base64 text.
 */
using System;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace TlsHandshake
{
    internal partial class ProxyTunnel : ExpectSession, ISslEvents
    {

        public virtual Task SendBufferAsync(byte[] data, int offset, int count)
        {
            return SendBufferRangeAsync(data, offset, count);
        }

        public virtual Task SendStringAsync(string text)
        {
            return SendTextAsync(text);
        }


        /// <summary>
        /// Returns the stored Proxy instance itself, so changes made to the returned object affect
        /// this tunnel.
        /// </summary>
        public virtual FirewallSettings GetProxy()
        {
            return Proxy;
        }

        /// <summary>
        /// Allowed only in state 0 or 3. A non-null argument is cloned so later edits by the caller
        /// do not reach this tunnel. If Clone throws, the caller's own object is kept instead.
        /// Either way auto-detect is switched off on the stored object. Passing null clears the
        /// proxy.
        /// </summary>
        public virtual void SetProxy(FirewallSettings settings)
        {
            lock (syncRoot)
            {
                if (state == 0 || state == 3)
                {
                    if (settings != null)
                    {
                        try
                        {
                            Proxy = (FirewallSettings)settings.Clone();
                        }
                        catch (Exception)
                        {
                            Proxy = settings;
                        }
                        Proxy.SetAutoDetect(false);
                    }
                    else
                    {
                        Proxy = null;
                    }
                }
                else
                {
                    throw new MailException(InvalidStateErrorCode, "Action impossible in control's present state.");
                }
            }
        }

        /// <summary>
        /// Returns the internal array, not a copy.
        /// </summary>
        public byte[] GetPayload()
        {
            return payload;
        }

        /// <summary>
        /// Copies count bytes starting at offset into a new array, so the caller's buffer can be
        /// reused afterwards. For example, data of 10 bytes with offset 2 and count 3 keeps bytes
        /// 2..4. A null data replaces the payload with LicenseChecker.Empty. Throws MailException
        /// outside state 0 or 3.
        /// </summary>
        public void SetPayload(byte[] data, int offset, int count)
        {
            lock (syncRoot)
            {
                if (state != 0 && state != 3)
                {
                    throw new MailException(InvalidStateErrorCode, "Action impossible in control's present state.");
                }
                if (data == null)
                {
                    payload = LicenseChecker.Empty;
                }
                else
                {
                    payload = new byte[count];
                    Array.Copy(data, offset, payload, 0, count);
                }
            }
        }

        public void SetPayloadBytes(byte[] data)
        {
            // A null array maps to count 0, which SetPayload turns into the empty payload.
            SetPayload(data, 0, data == null ? 0 : data.Length);
        }

        /// <summary>
        /// Keeps the caller's text in LocalHost for later reads, but hands the transport the
        /// StringUtil.NormalizeHost form.
        /// </summary>
        public virtual void SetLocalHost(string host)
        {
            lock (syncRoot)
            {
                if (state == 0 || state == 3)
                {
                    LocalHost = host;
                    Transport2.SetLocalHost(StringUtil.NormalizeHost(host));
                }
                else
                {
                    string message = "Cannot change the LocalHost at this time. A connection is in progress.";
                    throw new MailException(LocalHostErrorCode, message);
                }
            }
        }

        /// <summary>
        /// In state 2, a non-empty LocalHost is returned as stored. Otherwise the transport's own
        /// local address is reported, so an unset host still yields the address actually bound.
        /// </summary>
        public virtual string GetLocalHost()
        {
            lock (syncRoot)
            {
                return state == 2 && LocalHost.Length > 0
                           ? LocalHost
                           : Transport2.GetLocalAddress();
            }
        }

        public virtual void SetLocalPort(int port)
        {
            lock (syncRoot)
            {
                if (state == 0 || state == 3)
                {
                    Transport2.SetLocalPort(port);
                }
                else
                {
                    string message = "Cannot change the LocalPort at this time. A connection is in progress.";
                    throw new MailException(LocalPortErrorCode, message);
                }
            }
        }

        /// <summary>
        /// In state 2, a non-zero ConnectionState is returned in place of the transport's port. In
        /// any other case, or when ConnectionState is 0, the port comes from Transport2.
        /// </summary>
        public virtual int GetLocalPort()
        {
            lock (syncRoot)
            {
                return state == 2 && ConnectionState != 0
                           ? ConnectionState
                           : Transport2.GetLocalPort();
            }
        }

        /// <summary>
        /// Stores the host in normalized form in remoteAddress, which ApplyProxySettings later uses
        /// to build its lookup URLs.
        /// </summary>
        public virtual void SetRemoteHost(string host)
        {
            lock (syncRoot)
            {
                if (state == 0 || state == 3)
                {
                    remoteAddress = StringUtil.NormalizeHost(host);
                } else
                {
                    string message = "Cannot change the RemoteHost at this time. A connection is in progress.";
                    throw new MailException(RemoteHostErrorCode, message);
                }
            }
        }

        public virtual string GetRemoteHost()
        {
             return remoteAddress;
        }

        /// <summary>
        /// Returns Transport2.GetRemoteAddress(). If there is no transport, or that call throws,
        /// the exception is swallowed and an empty string is returned.
        /// </summary>
        public string GetLocalAddressText()
        {
            try
            {
                if (Transport2 != null)
                {
                    return Transport2.GetRemoteAddress();
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        public string GetUserAgentSuffix()
        {
            return serverAddress;
        }

        /// <summary>
        /// Null is stored as an empty string, so GetUserAgentSuffix never returns null after this
        /// setter has run.
        /// </summary>
        public void SetUserAgentSuffix(string value)
        {
            if (value == null)
            {
                value = "";
            }
            serverAddress = value;
        }

        /// <summary>
        /// The value goes into localPort, which GetRemotePort returns and which ApplyProxySettings
        /// appends to the socks lookup URL.
        /// </summary>
        public void SetRemotePort(int port)
        {
            lock (syncRoot)
            {
                if (state == 0 || state == 3)
                {
                    localPort = port;
                }
                else
                {
                    string message = "Cannot change the RemotePort at this time. A connection is in progress.";
                    throw new MailException(RemotePortErrorCode, message);
                }
            }
        }

        public virtual int GetRemotePort()
        {
            return localPort;
        }

        /// <summary>
        /// Runs the base reset first, then also clears HandshakeState so the next connection starts
        /// its handshake from 0.
        /// </summary>
        internal override void ResetSession()
        {
            base.ResetSession();
            HandshakeState = 0;
        }

        public virtual Task ConnectAsync(bool reconnecting)
        {
            return StartConnectAsync(reconnecting);
        }


        /// <summary>
        /// Fills Proxy from system settings, and Proxy must be non-null. On non-Windows systems
        /// where IsCfAvailable holds, it first asks GetMacProxy for an https proxy and then a socks
        /// proxy. The first one found sets type 1 (https) or 3 (socks) and returns. If neither is
        /// found, or on Windows, the semicolon-separated server list from ProxyConfiguration is
        /// parsed instead.
        /// </summary>
        private void ApplyProxySettings()
        {
            if (!LicenseChecker.IsWindows() && IsCfAvailable())
            {
                string proxyHost = "";
                int proxyPort = -1;
                GetMacProxy("https://" + remoteAddress, ref proxyHost, ref proxyPort);
                if (proxyHost.Length > 0 && proxyPort > -1)
                {
                    Proxy.SetHost(proxyHost);
                    Proxy.SetPort(proxyPort);
                    Proxy.SetProxyType(1);
                    return;
                }
                // proxyHost and proxyPort still hold whatever the https lookup left in them. The
                // socks lookup also includes the port from SetRemotePort.
                GetMacProxy("socks://" + remoteAddress + ":" + localPort.ToString(), ref proxyHost, ref proxyPort);
                if (proxyHost.Length > 0 && proxyPort > -1)
                {
                    Proxy.SetHost(proxyHost);
                    Proxy.SetPort(proxyPort);
                    Proxy.SetProxyType(3);
                    return;
                }
            }
            if (CertificateTools.ProxyConfiguration.IsProxyEnabled(useProxyConfig))
            {
                Asn1Support.StringTokenizer reader = new Asn1Support.StringTokenizer(CertificateTools.ProxyConfiguration.GetProxyServer(useProxyConfig), ";");
                string socksHost = "";
                string httpsHost = "";
                int socksPort = -1;
                int httpsPort = -1;
                // Only entries starting with "socks=" or "https=" that contain both '=' and ':'
                // are used, and any other entries are skipped. The host is cut from between the
                // '=' and the first ':', and the port is the trimmed rest. For example,
                // "https=px:8443" gives host "px" and port 8443. A non-numeric port makes
                // int.Parse throw FormatException out of this method.
                while (reader.HasMoreTokens())
                {
                    string entry = reader.NextToken();
                    int equalsIndex = entry.IndexOf("=", StringComparison.Ordinal);
                    int colonIndex = entry.IndexOf(":", StringComparison.Ordinal);
                    if ((equalsIndex > -1) && (colonIndex > -1) && entry.StartsWith("socks=", StringComparison.Ordinal))
                    {
                        socksHost = StringUtil.SubstringRange(entry, equalsIndex + 1, colonIndex);
                        socksPort = int.Parse(StringUtil.SubstringFrom(entry, colonIndex + 1).Trim());
                    }
                    else if ((equalsIndex > -1) && (colonIndex > -1) && entry.StartsWith("https=", StringComparison.Ordinal))
                    {
                        httpsHost = StringUtil.SubstringRange(entry, equalsIndex + 1, colonIndex);
                        httpsPort = int.Parse(StringUtil.SubstringFrom(entry, colonIndex + 1).Trim());
                    }
                }
                // When both kinds are listed, the https proxy wins. The socks entry is used only
                // if no complete https entry was found.
                if (httpsHost.Length > 0 && httpsPort > -1)
                {
                    Proxy.SetHost(httpsHost);
                    Proxy.SetPort(httpsPort);
                    Proxy.SetProxyType(1);
                }
                else if (socksHost.Length > 0 && socksPort > -1)
                {
                    Proxy.SetHost(socksHost);
                    Proxy.SetPort(socksPort);
                    Proxy.SetProxyType(3);
                }
            }
        }

        public bool GetLogEnabled()
        {
            return isClosed;
        }

        public void SetLogEnabled(bool value)
        {
            isClosed = value;
        }

        public bool GetKeepAlive2()
        {
            return isShutdown;
        }

        public void SetKeepAlive2(bool value)
        {
            isShutdown = value;
        }

        public bool IsIdle()
        {
            return state == 0;
        }

        public bool IsConnecting()
        {
            return state == 1;
        }

        public virtual bool IsConnected3()
        {
            return state == 2;
        }

        private bool IsReady()
        {
            return state == 2;
        }

        public bool IsDisconnecting()
        {
            return state == 3;
        }

        internal bool IsUsingTransport(ITlsConnection connection)
        {
            return Transport2 != null && Transport2.GetActiveReader() == connection;
        }

        public virtual Task DisconnectAsync()
        {
            return DisableSecurityAsync();
        }

        public virtual Task FlushAsync()
        {
            return EnableSecurityAsync();
        }


        /// <summary>
        /// Stores the flag in keepAlive. When state is 2 it also applies the flag to the live
        /// transport, blocking the caller through WaitSync until ApplyAutoReceiveAsync finishes.
        /// This setter does not take syncRoot.
        /// </summary>
        public virtual void SetNoDelay(bool value)
        {
            keepAlive = value;
            if (state == 2)
            {
                Common.SyncExtensions.WaitSync(Transport2.ApplyAutoReceiveAsync(value));
            }
        }

        public bool GetNoDelay()
        {
            return IsNoDelay();
        }

        public bool IsNoDelay()
        {
            return keepAlive;
        }

        /// <summary>
        /// Stores its own copy of the bytes. The copy is pushed to the transport as its delimiter
        /// only while state is 2; in other states it is just kept in outboundData.
        /// </summary>
        public void SetOutboundData(byte[] data)
        {
            lock (syncRoot)
            {
                outboundData = StringUtil.CloneBytes(data);
                if (state == 2)
                {
                    Transport2.SetDelimiter(outboundData);
                }
            }
        }


        /// <summary>
        /// Copies count bytes from offset first, then goes through SetOutboundData, so the stored
        /// array is independent of the caller's buffer.
        /// </summary>
        public void SetOutboundSegment(byte[] data, int offset, int count)
        {
            SetOutboundData(StringUtil.CopyRange(data, offset, count));
        }

        public byte[] GetOutboundData()
        {
            return outboundData;
        }

        public virtual Task AuthenticateAsync(string path)
        {
            return LoadFileAsync(path);
        }


        public virtual Task LoginWithOptionsAsync(Common.StreamAdapter stream, bool closeStreamOnFinish)
        {
            return SendStreamAsync(stream, closeStreamOnFinish);
        }

        public virtual Task SetCredentialsAsync(Common.StreamAdapter transport)
        {
            return SetTransportAsync(transport);
        }

        public virtual void SetCredentials(Common.StreamAdapter config)
        {
            ClientConfig = config;
        }


        /// <summary>
        /// Null or empty arrays are ignored. Anything else goes straight to
        /// Transport2.SendUrgentData.
        /// </summary>
        public void WriteRaw(byte[] data)
        {
            if (data != null && data.Length != 0)
            {
                Transport2.SendUrgentData(data);
            }
        }

        public Task WriteAsync2(byte[] buffer)
        {
            return WriteBytesAsync(buffer);
        }

        public virtual Task WriteBufferAsync(byte[] data, int offset, int length)
        {
            return SendBytesAsync(data, offset, length);
        }

        /// <summary>
        /// Sets up the state machine by hand: it fills the fields, sets State to -1 to mark that
        /// the machine has not started, then calls Builder.Start. Start runs the machine on the
        /// calling thread up to its first await that does not complete at once. The returned Task
        /// finishes when the machine sets the builder's result or exception.
        /// </summary>
        internal Task ReceiveAsync(byte[] buffer, int offset, int flags)
        {
            ReceiveStateMachine machine = new ReceiveStateMachine();
            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.Owner = this;
            machine.Buffer = buffer;
            machine.Offset = offset;
            machine.Flags = flags;
            machine.State = -1;
            machine.Builder.Start(ref machine);
            return machine.Builder.Task;
        }

        internal Task TransferAsync(byte[] buffer, int offset, int offset2, int flags, int count)
        {
            return ReadRangeAsync(buffer, offset, offset2, count, flags);
        }

        /// <summary>
        /// Follows the same setup as ReceiveAsync, but with no offset field, so the machine
        /// receives the buffer and flags only.
        /// </summary>
        internal virtual Task ReceiveBufferAsync(byte[] buffer, int flags)
        {
            ReceiveBufferStateMachine machine = new ReceiveBufferStateMachine();
            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.Owner = this;
            machine.Buffer = buffer;
            machine.Flags = flags;
            machine.State = -1;
            machine.Builder.Start(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Follows the same hand-built pattern as ReceiveAsync, with the length also passed to the
        /// send machine.
        /// </summary>
        internal Task SendSegmentAsync(byte[] buffer, int offset, int length, int flags)
        {
            SendSegmentStateMachine machine = new SendSegmentStateMachine();
            machine.Builder = AsyncTaskMethodBuilder.Create();
            machine.Owner = this;
            machine.Buffer = buffer;
            machine.Offset = offset;
            machine.Length = length;
            machine.Flags = flags;
            machine.State = -1;
            machine.Builder.Start(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Returns 0 unless state is 2. In state 2 a cached value wins when hasCachedValue is set.
        /// Otherwise it returns 0 while GetTimeout() is non-zero, and only with a timeout of 0 does
        /// it ask the transport for its last received length.
        /// </summary>
        public virtual int GetAvailableBytes()
        {
            lock (syncRoot)
            {
                if (state != 2)
                {
                    return 0;
                }
                if (hasCachedValue)
                {
                    return cachedValue;
                }
                if (GetTimeout() != 0)
                {
                    return 0;
                }
                return Transport2.GetLastReceivedLength();
            }
        }

        public virtual bool IsSecure()
        {
            return RenegotiationPending;
        }

        /// <summary>
        /// Stores the value in maxFragmentSize and passes the same number to
        /// Transport2.SetBufferSize under the lock.
        /// </summary>
        public void SetSendTimeout(int value)
        {
            lock (syncRoot)
            {
                maxFragmentSize = value;
                Transport2.SetBufferSize(value);
            }
        }

        public int GetSendTimeout()
        {
            return maxFragmentSize;
        }

        public Task DelayAsync2(int value)
        {
            return PrepareWindowAsync(value);
        }

        public int GetTimeout3()
        {
            return cacheMisses;
        }

        public bool HasPendingData()
        {
            return Transport2.GetSuspended();
        }

        /// <summary>
        /// This setter and the ones that follow forward straight to Transport2 under syncRoot.
        /// Their getters read Transport2 without the lock, and both sides need Transport2 to be
        /// non-null.
        /// </summary>
        public void SetMutualAuth(bool value)
        {
            lock (syncRoot)
            {
                Transport2.SetSuspended(value);
            }
        }

        public void SetBlocking(bool value)
        {
            lock (syncRoot)
            {
                Transport2.SetLingerEnabled(value);
            }
        }

        public bool IsBlocking()
        {
            return Transport2.GetLingerEnabled();
        }

        public void SetBufferSize(int value)
        {
            lock (syncRoot)
            {
                Transport2.SetLingerTimeout(value);
            }
        }

        public int GetBufferSize()
        {
            return Transport2.GetLingerTimeout();
        }

        public void SetAutoReconnect(bool value)
        {
            lock (syncRoot)
            {
                Transport2.SetOutOfBandInline(value);
            }
        }

        public bool IsAutoReconnect()
        {
            return Transport2.GetOutOfBandInline();
        }

        public void SetCompression(bool value)
        {
            lock (syncRoot)
            {
                Transport2.SetNoDelay2(value);
            }
        }

        public bool IsCompressed()
        {
            return Transport2.GetNoDelay2();
        }

        public virtual void SetEncryption(bool value)
        {
            lock (syncRoot)
            {
                Transport2.ApplyKeepAlive(value);
            }
        }

        public virtual bool IsEncryptionEnabled()
        {
            return Transport2.GetKeepAlive3();
        }

        public void SetRetryCount(int value)
        {
            lock (syncRoot)
            {
                Transport2.SetKeepAliveTime(value);
            }
        }

        public int GetRetryCount()
        {
            return Transport2.GetKeepAliveTime();
        }

        public virtual void SetMaxConnections(int value)
        {
            lock (syncRoot)
            {
                Transport2.SetKeepAliveInterval(value);
            }
        }

        public virtual int GetMaxConnections()
        {
            return Transport2.GetKeepAliveInterval();
        }

        public virtual void SetIdleTimeout(int value)
        {
            lock (syncRoot)
            {
                Transport2.ApplyReceiveBufferSize(value);
            }
        }

        public int GetIdleTimeout()
        {
            return Transport2.GetReceiveBufferSize();
        }

        public virtual void SetPriority(int value)
        {
            lock (syncRoot)
            {
                Transport2.SetSendBufferSize(value);
            }
        }

        public int GetPriority()
        {
            return Transport2.GetSendBufferSize();
        }

        internal void SetTransferredBytes(long value)
        {
            lock (syncRoot)
            {
                Transport2.SetRateLimit(value);
            }
        }

        internal long GetTransferredBytes()
        {
            return Transport2.GetRateLimit();
        }

        /// <summary>
        /// After the base stores the value, the transport is switched to blocking for any positive
        /// value and non-blocking otherwise. For example, 30 gives SetBlocking(true), while 0 or -1
        /// gives SetBlocking(false).
        /// </summary>
        public override void SetTimeout8(int value)
        {
            base.SetTimeout8(value);
            Transport2.SetBlocking(value > 0);
        }

        /// <summary>
        /// True only when a proxy object exists, its type is non-zero, and it reports itself
        /// enabled.
        /// </summary>
        public bool HasProxyConfigured()
        {
            return Proxy != null && Proxy.GetProxyType() != 0 && Proxy.IsEnabled();
        }

        /// <summary>
        /// Returns a complete header line ending in CrLf, or an empty string when the proxy's
        /// fallback host is null or empty, so callers can append the result to a request
        /// unconditionally.
        /// </summary>
        private string BuildUserAgentHeader()
        {
            string userAgent = Proxy.GetFallbackHost();
            if (!StringUtil.IsNullOrEmpty(userAgent))
            {
                return "User-Agent: " + userAgent + CrLf;
            }
            return "";
        }

        private Task ProbeAsync()
        {
            return ConnectTunnelAsync();
        }

        private Task SendAuthAsync(byte[] buffer, bool readToEnd)
        {
            return HandleProxyResponseAsync(buffer, readToEnd);
        }

        /// <summary>
        /// Proxy type 4 selects "NTLM". Every other type, including 0, selects "Negotiate".
        /// </summary>
        private string GetAuthScheme()
        {
            if (Proxy.GetProxyType() != 4)
            {
                return "Negotiate";
            }
            return "NTLM";
        }

        /// <summary>
        /// Returns the active reader's GetNoneValue() when there is one, otherwise null. The result
        /// is passed as the final argument to CreateToken.
        /// </summary>
        private object GetSecurityToken()
        {
            if (Transport2.GetActiveReader() != null)
            {
                return Transport2.GetActiveReader().GetNoneValue();
            }
            return null;
        }

        /// <summary>
        /// Creates SessionInfo on the first call and configures it from GetAllowRenegotiation,
        /// SecurityFlags, AllowDelegation and the default certificate. Later calls reuse it, so
        /// those settings are read only once, while mutualAuth is reapplied on every call. The
        /// challenge text is decoded from Base64, and the resulting token is Base64 encoded with
        /// CrLf removed so it fits on a single header line. A null token gives an empty string. Any
        /// failure is rethrown as MailException with code 0 and the original message.
        /// </summary>
        internal string GenerateNtlmToken(string user, string password, string domain, string workstation, string challenge)
        {
            if (SessionInfo == null)
            {
                SessionInfo = new NtlmContext(false, UseSealing, UseSigning);
                SessionInfo.SetAllowRenegotiation(GetAllowRenegotiation());
                SessionInfo.SetFlags(SecurityFlags);
                SessionInfo.SetAllowDelegation(AllowDelegation);
                SessionInfo.SetCertificate(GetDefaultCertificate());
            }
            try
            {
                SessionInfo.SetMutualAuth(mutualAuth);
                byte[] challengeBytes = StringUtil.Base64Decode(StringUtil.EncodeLabel(challenge));
                byte[] token = SessionInfo.CreateToken(user, password, ServiceName, domain, workstation, challengeBytes, GetSecurityToken());
                if (token == null)
                {
                    return "";
                }
                return StringUtil.GetString(StringUtil.Base64Encode(token)).Replace(CrLf, "");
            }
            catch (Exception ex)
            {
                throw new MailException(0, MailException.GetMessage(ex));
            }
        }

        /// <summary>
        /// Returns the context's session key, or LicenseChecker.Empty before any token has been
        /// generated.
        /// </summary>
        internal byte[] GetNtlmBlob()
        {
            if (SessionInfo != null)
            {
                return SessionInfo.GetSessionKey();
            }
            return LicenseChecker.Empty;
        }

        /// <summary>
        /// Returns an empty string until GenerateNtlmToken has created the context. The input is
        /// Base64 decoded and the unwrapped bytes are re-encoded as Base64 text. The flags array is
        /// passed through to Unwrap, and errors become MailException with code 0.
        /// </summary>
        internal string UnwrapNtlmToken(string token, int offset, bool[] flags)
        {
            if (SessionInfo == null)
            {
                return "";
            }
            try
            {
                byte[] tokenBytes = StringUtil.Base64Decode(StringUtil.EncodeLabel(token));
                return StringUtil.GetString(StringUtil.Base64Encode(SessionInfo.Unwrap(tokenBytes, offset, flags)));
            }
            catch (Exception ex)
            {
                throw new MailException(0, MailException.GetMessage(ex));
            }
        }

        /// <summary>
        /// Returns an empty string until a context exists. The wrapped bytes come back as Base64
        /// with CrLf removed, and errors are rethrown as MailException with code 0.
        /// </summary>
        internal string WrapNtlmToken(byte[] data, int offset, bool flag)
        {
            if (SessionInfo == null)
            {
                return "";
            }
            try
            {
                return StringUtil.GetString(StringUtil.Base64Encode(SessionInfo.Wrap(data, offset, flag))).Replace(CrLf, "");
            }
            catch (Exception ex)
            {
                throw new MailException(0, MailException.GetMessage(ex));
            }
        }

        /// <summary>
        /// Unwraps the incoming token only to process it through the context, and the unwrapped
        /// result is discarded. It then wraps a message made of a four-byte prefix, whose first
        /// byte is 1 and the rest 0, followed by the text bytes. For example, the text "ab" becomes
        /// the six bytes 1,0,0,0,'a','b' before wrapping.
        /// </summary>
        internal string BuildSignedToken(string token, string text)
        {
            if (SessionInfo == null)
            {
                return "";
            }
            bool[] flags = new bool[1];
            UnwrapNtlmToken(token, 0, flags);
            byte[] textBytes = StringUtil.GetBytes(text);
            byte[] message = new byte[4 + textBytes.Length];
            message[0] = 1;
            Array.Copy(textBytes, 0, message, 4, textBytes.Length);
            return WrapNtlmToken(message, 0, true);
        }


        /// <summary>
        /// The private wrappers from here on each forward to one proxy-negotiation method of the
        /// class, passing their arguments through unchanged.
        /// </summary>
        private Task RetryAsync()
        {
            return SendNtlmConnectAsync();
        }

        private Task HandshakeAsync()
        {
            return SendNegotiateConnectAsync();
        }

        private Task CloseSocketAsync()
        {
            return SendConnectRequestAsync();
        }

        private Task SendHandshakeAsync(byte[] body, bool isFinal)
        {
            return HandleDigestAuthAsync(body, isFinal);
        }

        private Task WriteHandshakeAsync(byte[] body, bool isFinal)
        {
            return HandleNtlmAuthAsync(body, isFinal);
        }

        private Task NegotiateAsync2()
        {
            return SendSocks4ConnectAsync();
        }

        private Task ReceiveHandshakeAsync(byte[] response, bool isFinal)
        {
            return CheckProxyStatusAsync(response);
        }

        private Task ResetAsync2()
        {
            return SendSocks4aConnectAsync();
        }

        private Task PollAsync2()
        {
            return SendSocks5GreetingAsync();
        }

        private Task LogoutAsync()
        {
            return SendSocks5AuthAsync();
        }

        private byte[] BuildAddressBytes(string host)
        {
            byte[] result = null;
            if (host.IndexOf(':') >= 0)
            {
                try
                {
                    IPAddress address = null;
                    IPAddress.TryParse(host, out address);
                    if (address != null && NetworkHelpers.IsIPv6Address(address))
                    {
                        byte[] addressBytes = address.GetAddressBytes();
                        result = new byte[addressBytes.Length + 1];
                        result[0] = 4;
                        Array.Copy(addressBytes, 0, result, 1, addressBytes.Length);
                        return result;
                    }
                }
                catch (Exception)
                {
                }
            }
            // A non-numeric part such as "mail" in "mail.host" throws FormatException and sets
            // index to 6. On the next part, index > 4 breaks out while keeping 6. A fifth numeric
            // part, as in "1.2.3.4.5", also ends with index 6.
            Asn1Support.StringTokenizer reader = new Asn1Support.StringTokenizer(host, ".");
            result = new byte[5];
            result[0] = 1;
            int index = 1;
            while (reader.HasMoreTokens())
            {
                try
                {
                    if (index > 4)
                    {
                        index = 6;
                        break;
                    }
                    result[index++] = ((byte)
                                    int.Parse(
                                        reader.NextToken().Trim()));
                }
                catch (FormatException)
                {
                    index = 6;
                }
            }
            // Index 1 means no part was read, and index 6 means parsing gave up. Both switch to
            // the length-prefixed name form, where the length is the host's character count cast
            // to a byte.
            if (index == 1 || index == 6)
            {
                byte length = (byte)(host.Length);
                result = new byte[length + 2];
                result[0] = 3;
                result[1] = length;
                Array.Copy(StringUtil.GetBytes(host), 0, result, 2, length);
            }
            return result;
        }

        private Task InitAsync()
        {
            return StartFirewallAsync();
        }

        /// <summary>
        /// Forwards to the SOCKS5 connect request, which follows the greeting and authentication
        /// steps wrapped by PollAsync2 and LogoutAsync.
        /// </summary>
        private Task ShutdownAsync()
        {
            return SendSocks5ConnectAsync();
        }
    }
}
