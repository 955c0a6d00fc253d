/*
 * Keeps the settings and connection state for one TCP session with TLS options, and passes socket
 * work to a TcpConnection held in state. The constructors set up the event sinks, a MessageQueue
 * and the TcpConnection, and can wrap a socket that is already connected. Most setters lock
 * syncRoot and check connectionState: they allow changes only in states 0 or 3 and throw
 * TlsException otherwise, and state 2 is what IsConnected reports. Reset puts most fields back to
 * their defaults. LoadProxyFromEnvironment fills authInfo from macOS or system proxy settings, and
 * Dispose2 closes the session before releasing the connection and certificate.
 */
using System;
using System.Net.Sockets;

namespace Records {
    internal partial class ChatSession : ClientBase, IClient {
        /// <summary>
        /// Awaited by connect logic and completed once by OnConnected, which swaps the field to
        /// null; a caller that reads it after that sees null, so the task must be captured before
        /// connecting.
        /// </summary>
        protected System.Threading.Tasks.TaskCompletionSource<int> ConnectCompletion = new System.Threading.Tasks.TaskCompletionSource<int>();

        protected override void OnConnected(int statusCode) {
            // The atomic swap lets only the first caller get the source; the timeout may still
            // complete the same one, so it is completed with TrySetResult.
            System.Threading.Tasks.TaskCompletionSource<int> ctcs = System.Threading.Interlocked.Exchange(ref ConnectCompletion, null);
            // A second OnConnected call, or a call after the swap, finds null here and skips
            // completion, but it can still report an error below.
            if (ctcs != null) {
                // The task always completes with 0, even when statusCode reports a failure. The
                // failure goes only through ReportConnectError, so waiters must check for errors
                // separately.
                ctcs.TrySetResult(0);
            }

            // Only positive codes count as errors; zero and negative codes only complete the task.
            if (statusCode > 0) {
                ReportConnectError(statusCode);
            }
        }

        /// <summary>
        /// Chains to the main constructor with a null socket, so serverName and remotePortCache
        /// keep their defaults until they are set.
        /// </summary>
        public ChatSession(Object obj1, Object obj2) : this(obj1, (Socket)null, obj2) {
        }

        // Fields
        private int connectionState = 0;
        /// <summary>
        /// The field initializers below match the values that _reset assigns for the fields it
        /// covers, so a reset session starts like a new one for those fields.
        /// </summary>
        private int pendingStep = 0;
        private int retryCount = 0;
        private bool isAuthenticated = true;
        private byte[] processedData = EmptyArrays.Bytes;
        private int windowSize = 2048;
        private bool isServer = false;
        private int remotePortCache = 0;
        private string serverName = "";
        protected internal int LocalPortCache = 0;
        protected internal string LocalHostCache = "";
        protected internal bool hasPendingOutput = false;
        private string pendingPrefix = "";
        protected internal TcpConnection state = null;
        protected internal string authTarget = "";
        private AuthTokenGenerator authenticator = null;
        private bool useCredentials = true;
        protected internal bool allowInsecure = false;
        protected internal bool requireClientAuth = false;
        protected internal int minimumTlsVersion = 0;
        private string LastSessionText = "";
        protected internal FirewallSettings authInfo = new FirewallSettings();
        private byte[] receivedBytes = EmptyArrays.Bytes;
        private bool hasPendingData = false;
        private byte[] outgoingBytes = EmptyArrays.Bytes;
        private SessionCache sessionTicket = new SessionCache();
        private string serverName2 = "";
        private ConnectionSettings inputQueue = new ConnectionSettings();
        private ConnectionSettings options = new ConnectionSettings();
        private int readCount = 0;
        private int writeCount = 0;
        private bool isClosing = false;
        private byte[] rawAddress = EmptyArrays.Bytes;
        private bool keepPrefix = false;
        private MessageQueue messageQueue = null;
        private bool isLogging = false;
        private ProxyStream currentRequest = null;
        protected internal bool AutoReconnect = true;
        private bool notifyOnChange = true;
        private bool hasCachedCount = false;
        private bool isHandshakeDone = false;
        private bool isAlertSent = false;
        private int cachedCount = 0;
        private int timeoutSeconds = 0;
        /// <summary>
        /// Put back to 40 by _reset; SetMaxRetries and GetMaxRetries read and write it without
        /// checking the range.
        /// </summary>
        internal int MaxRetries = 40;
        internal int ProxyTypeCache = 0;
        internal int ProxyPortCache = 0;
        private bool isVerbose = false;
        private object lastCertificate = null;
        public string AllowedHosts = "*";
        /// <summary>
        /// Treated as a bit set by SetSocketFlags, which derives bit 2 of optionFlags from it.
        /// </summary>
        public int EnabledProtocols = 4032;
        public int ReceiveBufferSize = 2048;
        private CertificateData lastChain = null;
        private global::ConnectionSettings proxyConfig = null;
        private Object lastCertificateKey = null;
        /// <summary>
        /// Comma-separated preference lists; each is stored and returned as given, with no parsing
        /// or checks.
        /// </summary>
        private string SignatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
        private string ECDHECurves = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
        private string clientCertPath = "";
        private string clientKeyPath = "";
        private string serverCertPath = "";
        private string serverKeyPath = "";
        private bool isTrustedCert = false;
        private bool allowInsecure2 = false;
        private bool ignoreHostMismatch = false;
        private byte[] certBytes = EmptyArrays.Bytes;
        private string sniHostName = "";
        private ClientExtensions SessionInfo = new ClientExtensions();
        private string SignatureSchemes = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
        private string KeyExchangeGroups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
        private string DefaultGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
        public string SecurityProviderName = "*";
        private CertificateData serverCertificate = null;
        protected internal CertificateData serverChain = null;
        protected internal CertificateData SslCertificate = null;
        protected internal int providerMode = 0;
        private bool tls13Fallback = false;
        protected internal int handshakeStep = 0;
        private int protocolVersion = 3;
        protected internal int protocolCheckMode = 3;
        private bool allowRenegotiation = true;
        private bool isLoggingEnabled = false;
        private bool isDebugMode = false;
        private bool isServerSide = false;
        private bool isServerSideFlag = true;
        private bool skipVerification = false;
        private bool allowSessionResume = true;
        private IClient innerHandler = null;
        private bool verifyPeer = true;
        private string proxyHost = "";
        protected internal string LastErrorText = "";
        private string proxyAddress = null;
        private ITraceListener traceSink = null;
        protected internal bool useSystemProxy = true;
        private bool isPassiveMode = false;
        private bool AllowNoCertificate = true;
        public bool UseInternalSecurityApi = false;
        public int CertStoreFlags = 0;
        protected internal string sessionId = "";
        private int keyUpdates = 0;
        private int peerUpdates = 0;
        private ConnectionSettings pendingInput = new ConnectionSettings();
        private bool isFinished = false;
        private string DefaultEncoding = "UTF-8";
        /// <summary>
        /// Semicolon-separated list of file paths.
        /// </summary>
        private string CaBundlePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
        private bool useDefaultCa = true;
        private bool isDisposedFlag = false;

        /// <summary>
        /// The socket may be null, and then the remote host and port stay empty until they are set.
        /// The TcpConnection is created here and is not replaced by _reset, so later calls that
        /// delegate to state rely on this object.
        /// </summary>
        public ChatSession(Object obj1, System.Net.Sockets.Socket socket, Object obj2) : base(obj2) {
            // Runs first so traceSink and innerHandler are set before anything else.
            SetEventTarget(obj1);
            protocolVersion = 3;
            messageQueue = new MessageQueue(this);
            state = new TcpConnection(this, socket, obj2);
            if (socket != null) {
                serverName = AddressResolver.GetRemoteHost(socket);
                remotePortCache = AddressResolver.GetRemotePort(socket);
            }

            // On Windows NT with an OS version newer than 6.0, requireClientAuth starts true;
            // _reset sets it back to false without checking the platform again.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT && ((Environment.OSVersion.Version.Major > 6) || ((Environment.OSVersion.Version.Major == 6) && (Environment.OSVersion.Version.Minor > 0)))) {
                requireClientAuth = true;
            }
        }
        /// <summary>
        /// Public entry point; subclasses can override _reset to add their own state.
        /// </summary>
        public virtual void Reset() {
            _reset();
        }
        /// <summary>
        /// Restores most fields to their initial values. It does not touch sniHostName,
        /// SessionInfo, certBytes, AllowNoCertificate, providerMode, UseInternalSecurityApi,
        /// CertStoreFlags, useDefaultCa, isFinished, messageQueue, state, traceSink, innerHandler
        /// or ConnectCompletion, so those keep their values across a reset.
        /// </summary>
        protected internal virtual void _reset() {
            connectionState = 0;
            pendingStep = 0;
            retryCount = 0;
            this.isAuthenticated = true;
            processedData = EmptyArrays.Bytes;
            windowSize = 2048;
            isServer = false;
            remotePortCache = 0;
            serverName = "";
            LocalPortCache = 0;
            LocalHostCache = "";
            hasPendingOutput = false;
            pendingPrefix = "";
            // Also resets settings held by the base class, including bytesSent and elapTime below.
            SetNoDelay(60);
            authTarget = "";
            authenticator = null;
            useCredentials = true;
            allowInsecure = false;
            requireClientAuth = false;
            minimumTlsVersion = 0;
            LastSessionText = "";
            // New objects are made rather than cleared in place, so any outside code that still
            // holds the old instances no longer shares them with this session.
            authInfo = new FirewallSettings();
            receivedBytes = EmptyArrays.Bytes;
            hasPendingData = false;
            outgoingBytes = EmptyArrays.Bytes;
            sessionTicket = new SessionCache();
            serverName2 = "";
            inputQueue = new ConnectionSettings();
            options = new ConnectionSettings();
            readCount = 0;
            writeCount = 0;
            isClosing = false;
            rawAddress = EmptyArrays.Bytes;
            keepPrefix = false;
            isLogging = false;
            currentRequest = null;
            AutoReconnect = true;
            notifyOnChange = true;
            hasCachedCount = false;
            isHandshakeDone = false;
            isAlertSent = false;
            cachedCount = 0;
            timeoutSeconds = 0;
            bytesSent = 0;
            elapTime = 0;
            MaxRetries = 40;
            ProxyTypeCache = 0;
            ProxyPortCache = 0;
            isVerbose = false;
            lastCertificate = null;
            AllowedHosts = "*";
            EnabledProtocols = 4032;
            ReceiveBufferSize = 2048;
            lastChain = null;
            proxyConfig = null;
            lastCertificateKey = null;
            SignatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
            ECDHECurves = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
            clientCertPath = "";
            clientKeyPath = "";
            serverCertPath = "";
            serverKeyPath = "";
            isTrustedCert = false;
            allowInsecure2 = false;
            ignoreHostMismatch = false;
            SignatureSchemes = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
            KeyExchangeGroups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
            DefaultGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
            SecurityProviderName = "*";
            serverCertificate = null;
            serverChain = null;
            SslCertificate = null;
            handshakeStep = 0;
            protocolVersion = 3;
            protocolCheckMode = 3;
            allowRenegotiation = true;
            isLoggingEnabled = false;
            isDebugMode = false;
            isServerSide = false;
            isServerSideFlag = true;
            skipVerification = false;
            allowSessionResume = true;
            verifyPeer = true;
            proxyHost = "";
            LastErrorText = "";
            proxyAddress = null;
            useSystemProxy = true;
            isPassiveMode = false;
            sessionId = "";
            keyUpdates = 0;
            peerUpdates = 0;
            pendingInput = new ConnectionSettings();
            DefaultEncoding = "UTF-8";
            CaBundlePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
            isDisposedFlag = false;
        }

        /// <summary>
        /// Initializes the base first, then passes the same originator on to the TcpConnection if
        /// there is one.
        /// </summary>
        public override void nativeInit(object originator) {
            base.nativeInit(originator);
            if (state != null) {
                ((TcpConnection)state).nativeInit(originator);

            }
        }

        /// <summary>
        /// The object may be both a trace listener and an IClient, and then it fills both slots. A
        /// null or non-matching object leaves the current sinks as they are; use ClearEventTarget
        /// to remove them.
        /// </summary>
        public virtual void SetEventTarget(Object obj) {
            if (obj is ITraceListener) {
                traceSink = (ITraceListener)obj;
            }

            if (obj is IClient) {
                innerHandler = (IClient)obj;
            }
        }

        public virtual void ClearEventTarget() {
            traceSink = null;
            innerHandler = null;
        }

        /// <summary>
        /// A hard dispose of a session not yet released closes it first, synchronously and without
        /// either close option, and ignores any exception from the close. The connection and
        /// certificate are released whether or not the dispose is hard.
        /// </summary>
        public override void Dispose2(bool hard) {
            if (hard && !isReleased) {
                try {
                    AsyncHelper.RunSync(CloseCoreAsync(false, false));
                }
                catch (Exception) {
                }

                // Dropped only on a hard dispose, after the close that may still use it.
                messageQueue = null;
            }
            // Disposed after the close so the close can still work through the connection.
            if (state != null) {
                state.Dispose();
            }
            // lastCertificate is typed as object, so it is released only when it implements
            // IDisposable.
            if (lastCertificate is System.IDisposable) {
                ((System.IDisposable)lastCertificate).Dispose();
            }
            base.Dispose2(hard);
        }

        /// <summary>
        /// Controls whether SetHalted(true) also closes the session.
        /// </summary>
        public void SetNotifyOnChange(bool value)
        {
            notifyOnChange = value;
        }

        public bool GetEnabled()
        {
            return allowInsecure2;
        }

        public void SetEnabled(bool value) {
            allowInsecure2 = value;
        }

        /// <summary>
        /// Passes through to authenticator, which is null by default and after _reset.
        /// </summary>
        public string GetLastResponse() {
            return authenticator.GetResponse();
        }

        internal void SetSocketFlag(bool value) {
            state.SetBlocking(value);
        }

        /// <summary>
        /// Reports the blocking flag of the connection, the same flag that SetSocketFlag sets.
        /// </summary>
        internal bool IsConnectedCore() {
            return state.IsBlocking();
        }

        internal bool IsReadable() {
            return state.IsReadable();
        }

        internal void SetWritable(bool value) {
            state.SetWritable(value);
        }

        public virtual void SetTimeout(int value) {
            timeoutSeconds = value;
        }

        public virtual int GetTimeout() {
            return timeoutSeconds;
        }

        public string GetECDHECurves() {
            return ECDHECurves;
        }

        public void SetECDHECurves(string value) {
            ECDHECurves = value;
        }

        public string GetSignatureSchemes() {
            return SignatureSchemes;
        }

        public void SetSignatureSchemes(string value) {
            SignatureSchemes = value;
        }

        public string GetDefaultGroups() {
            return DefaultGroups;
        }

        public void SetDefaultGroups(string value) {
            DefaultGroups = value;
        }

        public string GetKeyExchangeGroups() {
            return KeyExchangeGroups;
        }

        public void SetKeyExchangeGroups(string value) {
            KeyExchangeGroups = value;
        }

        public string GetServerKeyPath() {
            return serverKeyPath;
        }

        public void SetServerKeyPath(string value) {
            serverKeyPath = value;
        }

        public string GetServerCertPath() {
            return serverCertPath;
        }

        public void SetServerCertPath(string value) {
            serverCertPath = value;
        }

        public bool IsTrustedCert() {
            return isTrustedCert;
        }

        public void SetTrustedCert(bool value) {
            isTrustedCert = value;
        }

        public void SetPassiveMode(bool value) {
            isPassiveMode = value;
        }

        public bool IsPassiveMode() {
            return isPassiveMode;
        }

        /// <summary>
        /// These IP settings live only in the TcpConnection, so _reset does not change them.
        /// </summary>
        public void SetIPv6Enabled(bool value) {
            state.SetIPv6Enabled(value);
        }

        public bool IsIPv6Enabled() {
            return state.IsIPv6Enabled();
        }

        public int GetIPVersion() {
            return state.GetIPVersion();
        }

        public void SetIPVersion(int value) {
            state.SetIPVersion(value);
        }

        public void SetAllowNoCertificate(bool value) {
            AllowNoCertificate = value;
        }

        public virtual bool GetAllowNoCertificate() {
            return AllowNoCertificate;
        }

        public string GetSniHostName() {
            return sniHostName;
        }

        public void SetSniHostName(string value) {
            sniHostName = value;
        }

        public ClientExtensions GetSessionInfo() {
            return SessionInfo;
        }

        public void SetSessionInfo(ClientExtensions value) {
            SessionInfo = value;
        }

        public bool GetAutoReconnect() {
            return AutoReconnect;
        }

        public void SetAutoReconnect(bool value) {
            AutoReconnect = value;
        }

        public bool GetHalted() {
            return isServer;
        }

        /// <summary>
        /// Stores the flag first. When halting is turned on with notifyOnChange set, the session is
        /// closed synchronously before the connection is told. The connection is updated only if
        /// connectionState is 2 at that point.
        /// </summary>
        public void SetHalted(bool value) {
            isServer = value;
            if (value && notifyOnChange) {
                AsyncHelper.RunSync(CloseAsync(false));
            }
            bool connected = connectionState == 2;
            if (connected) {
                state.SetHalted(value);
            }
        }

        /// <summary>
        /// Allowed only in states 0 or 3; in any other state the call throws code 211 and keeps the
        /// old value.
        /// </summary>
        public void SetRenegotiate2(bool value) {
            lock (syncRoot) {
                if (connectionState == 0 || connectionState == 3) {
                    keepPrefix = value;
                }
                else {
                    throw new TlsException(211, "Action impossible in control's present state.");
                }
            }
        }

        public bool GetRenegotiating() {
            return keepPrefix;
        }

        public void SetServerName2(string value) {
            serverName2 = value;
        }

        public string GetServerName2() {
            return serverName2;
        }

        public virtual string GetLastSessionText() {
            return LastSessionText;
        }

        public virtual void SetLastSessionText(string value) {
            LastSessionText = value;
        }

        /// <summary>
        /// Two separate flags are used depending on UsesInternalSecurity(), and their defaults
        /// differ (true versus false). A value set in one mode is not seen after a switch to the
        /// other.
        /// </summary>
        public bool GetServerSide() {
            return UsesInternalSecurity() ? isServerSideFlag : isServerSide;
        }

        public void SetServerSide(bool value) {
            if (UsesInternalSecurity()) {
                isServerSideFlag = value;
            }
            else {
                isServerSide = value;
            }
        }

        /// <summary>
        /// Copies both flags without checking the security mode, so the copy matches the other
        /// session in either mode.
        /// </summary>
        public void CopyServerSide(ChatSession other) {
            isServerSide = other.isServerSide;
            isServerSideFlag = other.isServerSideFlag;
        }

        public bool GetDebugMode() {
            return isDebugMode;
        }

        public void SetDebugMode(bool value) {
            isDebugMode = value;
        }

        /// <summary>
        /// Rejected in states 1 and 2 with code 212. The parameterless OnConnected runs only when
        /// the value actually changes, so setting the same version again has no effect.
        /// </summary>
        public virtual void SetProtocolVersion2(int value) {
            lock (syncRoot) {
                if (connectionState == 1 || connectionState == 2) {
                    throw new TlsException(212, "Action impossible while connected.");
                }
                if (value != protocolVersion) {
                    protocolVersion = value;
                    OnConnected();
                }
            }
        }

        public virtual int GetProtocolVersion() {
            return protocolVersion;
        }

        /// <summary>
        /// The value 3 counts as no override; any other version, including 0, counts as an
        /// override.
        /// </summary>
        public bool HasProtocolOverride() {
            return protocolVersion != 3;
        }

        /// <summary>
        /// Turning the override on applies minimumTlsVersion, 0 by default, and turning it off
        /// restores 3. If minimumTlsVersion is itself 3, turning it on sets 3 again, so
        /// HasProtocolOverride stays false.
        /// </summary>
        public void SetProtocolOverride(bool value) {
            if (HasProtocolOverride() != value) {
                this.SetProtocolVersion2(value ? minimumTlsVersion : 3);
            }
        }

        /// <summary>
        /// Maps version 0 to check mode 1 and copies any other value. For example, 0 gives 1 and 2
        /// gives 2.
        /// </summary>
        internal virtual void UpdateEffectiveVersion() {
            protocolCheckMode = protocolVersion == 0 ? 1 : protocolVersion;
        }

        public bool GetAllowRenegotiation() {
            return allowRenegotiation;
        }

        public void SetAllowRenegotiation(bool value) {
            allowRenegotiation = value;
        }

        public bool GetAllowSessionResume() {
            return allowSessionResume;
        }

        public void SetAllowSessionResume(bool value) {
            allowSessionResume = value;
        }

        public void SetVerifyPeer(bool value) {
            verifyPeer = value;
        }

        public bool GetVerifyPeer() {
            return verifyPeer;
        }

        public bool GetLoggingEnabled() {
            return isLoggingEnabled;
        }

        public void SetLoggingEnabled(bool value) {
            isLoggingEnabled = value;
        }

        public virtual void SetLocalCertificate(CertificateData value) {
            serverCertificate = value;
        }

        public virtual CertificateData GetServerCertificate() {
            return serverCertificate;
        }

        public CertificateData GetCertificateCopy() {
            return serverCertificate;
        }

        public virtual CertificateData GetSslCertificate() {
            return SslCertificate;
        }

        public int GetSslProviderKind() {
            return providerMode;
        }

        /// <summary>
        /// Checks run in order: an unchanged value returns at once, before any check. Then 1 is
        /// refused while EmptyArrays.UsePlatformSecurity is false, and then values outside 0..2 are
        /// refused. For example, 5 throws "Invalid value", both with code 202.
        /// </summary>
        public void SetSslProviderKind(int value) {
            if (value == providerMode) return;
            if (!EmptyArrays.UsePlatformSecurity && value == 1) throw new TlsException(202, "The value set for SSLProvider is not compatible with the value set for UseInternalSecurityAPI");
            if (value < 0 || value > 2) throw new TlsException(202, "Invalid value for SSLProvider");
            providerMode = value;
        }

        /// <summary>
        /// Null is accepted and clears the certificate. A non-null certificate must have a private
        /// key, must not be PKCS11, and must have either a managed certificate or a non-zero
        /// handle, checked in that order.
        /// </summary>
        public virtual void SetSslCertificate(CertificateData value) {
            if (value != null) {
                if (!value.HasPrivateKey()) {
                    throw new TlsException(223, "SSLCert must have a private key.");
                }
                if (value.IsPkcs11()) {
                    throw new TlsException(702, "PKCS11 certificates are not yet supported for this operation.");
                }
                if (!value.HasManagedCertificate() && value.GetHandle() == IntPtr.Zero) {
                    throw new TlsException(281, "SSLCert must have an X509 certificate.");
                }
            }
            SslCertificate = value;
        }

        public void SetSecurityProvider(string value) {
            lock (syncRoot) {
                // Stored after normalization; GetSecurityProviderName maps the default "*" to a
                // fixed display name.
                SecurityProviderName = TextHelper.Normalize(value);
            }
        }

        public string GetSecurityProviderName() {
            if (SecurityProviderName.Equals("*")) {
                return "Microsoft Unified Security Protocol Provider";
            }
            return SecurityProviderName;
        }

        /// <summary>
        /// "Internal" (case-insensitive) clears the shared EmptyArrays.UsePlatformSecurity flag, so
        /// it can affect every instance. "InternalThisInstance" switches only this instance through
        /// the base class. Any other value turns platform security on and becomes the provider
        /// name. The nested lock in SetSecurityProvider is safe because C# locks can be entered
        /// again by the same thread.
        /// </summary>
        public void SetSecurityProviderOption(string value) {
            lock (syncRoot) {
                if (TextHelper.EqualsIgnoreCase(value, "Internal")) {
                    EmptyArrays.UsePlatformSecurity = false;
                    return;
                }
                if (TextHelper.EqualsIgnoreCase(value, "InternalThisInstance")) {
                    base.SetInternalSecurity(true);
                    return;
                }
                EmptyArrays.UsePlatformSecurity = true;
                SetSecurityProvider(value);
            }
        }

        public string GetSecurityProviderDisplay() {
            if (UsesInternalSecurity()) return "Internal";
            return GetSecurityProviderName();
        }

        public void SetSkipCheck(bool value) {
            skipVerification = value;
        }

        public bool GetSkipCheck() {
            return skipVerification;
        }

        public virtual void SetCertificateRequired(bool value) {
        }

        public virtual bool IsCertificateRequired() {
            return false;
        }

        public virtual CertificateData GetClientCertificate() {
            return lastChain;
        }

        public void SetMaxRetries(int value) {
            MaxRetries = value;
        }

        public int GetMaxRetries() {
            return MaxRetries;
        }

        /// <summary>
        /// Filtering happens on read: the stored AllowedHosts string is unchanged, and only the
        /// returned value goes through CipherSuite.FilterNames, when internal security and
        /// EmptyArrays.RestrictCiphers are both on.
        /// </summary>
        public string GetAllowedHosts() {
            return UsesInternalSecurity() && EmptyArrays.RestrictCiphers ? CipherSuite.FilterNames(AllowedHosts) : AllowedHosts;
        }

        public void SetAllowedHosts(string value) {
            AllowedHosts = value;
        }

        /// <summary>
        /// Bit 2 of optionFlags is set only when both bits of the 12288 mask are present; ANDing
        /// with -3 clears just that bit. For example, the default 4032 has neither bit and clears
        /// it, while 4032 | 12288 = 16320 sets it. The flags are stored unchanged.
        /// </summary>
        public void SetSocketFlags(int flags) {
            if ((flags & 12288) == 12288) {
                optionFlags |= 2;
            }
            else {
                optionFlags &= -3;
            }
            EnabledProtocols = flags;
        }

        public int GetSocketFlags() {
            return EnabledProtocols;
        }

        public void SetReceiveBufferSize(int value) {
            ProxyTypeCache = value;
        }

        public int GetReceiveBufferSize() {
            return ProxyTypeCache;
        }

        /// <summary>
        /// Any exception from the native call counts as not available.
        /// </summary>
        public static bool IsCfAvailable() {
            try {
                return nsoftware.Sys.Internal.Public.CFLib.IsCFAvailable();
            }
            catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Exceptions are swallowed and host and port keep their values, so callers test them
        /// against their starting values to see whether a proxy was found.
        /// </summary>
        public static void GetMacProxy(string url, ref string host, ref int port) {
            try {
                nsoftware.Sys.Internal.Public.CFLib.GetMacProxy(url, ref host, ref port);
            }
            catch (Exception) {
            }
        }

        public static bool TryGetUint(string name, ref uint value) {
            return OsVersion.TryGetValue(name, ref value);
        }

        public void SetProxyConfig(global::ConnectionSettings value) {
            proxyConfig = value;
        }

        /// <summary>
        /// Only allowed in state 0, a narrower check than the 0-or-3 rule the setters use.
        /// </summary>
        public virtual void AcceptSocket(Socket socket) {
            lock (syncRoot) {
                if (connectionState != 0) {
                    throw new TlsException(211, "Action impossible in control's present state.");
                }
                state.Attach(socket);
            }
        }

        public virtual FirewallSettings GetProxySettings() {
            return authInfo;
        }

        /// <summary>
        /// A clone is stored so later changes by the caller do not reach the session. If Clone
        /// throws, the caller's object is stored and then also has SetConnected(false) applied.
        /// Null clears the settings.
        /// </summary>
        public virtual void SetProxySettings(FirewallSettings value) {
            lock (syncRoot) {
                if (connectionState == 0 || connectionState == 3) {
                    if (value != null) {
                        try {
                            authInfo = (FirewallSettings)value.Clone();
                        }
                        catch (Exception) {
                            authInfo = value;
                        }
                        authInfo.SetConnected(false);
                    }
                    else {
                        authInfo = null;
                    }
                }
                else {
                    throw new TlsException(211, "Action impossible in control's present state.");
                }
            }
        }

        /// <summary>
        /// Returns the stored array itself, not a copy.
        /// </summary>
        public byte[] GetCertBytes() {
            return receivedBytes;
        }

        /// <summary>
        /// Copies length bytes starting at offset into a new array, so the caller may reuse its
        /// buffer. Null stores the shared empty array. Array.Copy throws if the range goes past the
        /// end of data.
        /// </summary>
        public void SetCertBytes(byte[] data, int offset, int length) {
            lock (syncRoot) {
                if (connectionState == 0 || connectionState == 3) {
                    if (data == null) {
                        receivedBytes = EmptyArrays.Bytes;
                    }
                    else {
                        receivedBytes = new byte[length];
                        Array.Copy(data, offset, receivedBytes, 0, length);
                    }
                }
                else {
                    throw new TlsException(211, "Action impossible in control's present state.");
                }
            }
        }

        public void SetCertBytes(byte[] data) {
            // A null array passes length 0, which the method above turns into the empty array.
            SetCertBytes(data, 0, data == null ? 0 : data.Length);
        }

        /// <summary>
        /// The raw value is kept in LocalHostCache, while the connection gets the normalized form.
        /// </summary>
        public virtual void SetLocalHost(string value) {
            lock (syncRoot) {
                if (connectionState == 0 || connectionState == 3) {
                    LocalHostCache = value;
                    state.SetLocalHost(TextHelper.Normalize(value));
                }
                else {
                    throw new TlsException(107, "Cannot change the LocalHost at this time. A connection is in progress.");
                }
            }
        }

        public virtual string GetLocalHost() {
            lock (syncRoot) {
                // While connected, a non-empty cached host takes priority; otherwise the
                // connection's local address is returned.
                return connectionState == 2 && LocalHostCache.Length > 0 ? LocalHostCache : state.GetLocalAddress();
            }
        }

        /// <summary>
        /// Only the connection gets the port; LocalPortCache is not updated here.
        /// </summary>
        public virtual void SetLocalPort(int value) {
            lock (syncRoot) {
                if (connectionState == 0 || connectionState == 3) {
                    state.SetLocalPort(value);
                }
                else {
                    throw new TlsException(106, "Cannot change the LocalPort at this time. A connection is in progress.");
                }
            }
        }

        public virtual int GetLocalPort() {
            lock (syncRoot) {
                // A cached port of 0 counts as unset and falls back to the connection's port.
                return connectionState == 2 && LocalPortCache != 0 ? LocalPortCache : state.GetLocalPort();
            }
        }

        public virtual void SetRemoteHost(string value) {
            lock (syncRoot) {
                if (connectionState == 0 || connectionState == 3) {
                    serverName = TextHelper.Normalize(value);
                }
                else {
                    throw new TlsException(101, "Cannot change the RemoteHost at this time. A connection is in progress.");
                }
            }
        }

        public virtual string GetRemoteHost() {
            return serverName;
        }

        /// <summary>
        /// Returns an empty string when there is no connection or the lookup throws, so callers
        /// never get an exception here.
        /// </summary>
        public string GetRemoteAddress() {
            try {
                if (state != null) {
                    return state.GetRemoteAddress();
                }
            }
            catch (Exception) {
            }
            return "";
        }

        public void SetRemotePort(int value) {
            lock (syncRoot) {
                if (connectionState == 0 || connectionState == 3) {
                    remotePortCache = value;
                }
                else {
                    throw new TlsException(100, "Cannot change the RemotePort at this time. A connection is in progress.");
                }
            }
        }

        public virtual int GetRemotePort() {
            return remotePortCache;
        }

        /// <summary>
        /// Also resets handshakeStep along with the base keep-alive state.
        /// </summary>
        internal override void ResetKeepAlive() {
            base.ResetKeepAlive();
            handshakeStep = 0;
        }

        /// <summary>
        /// Fills authInfo in a fixed order: first a macOS https proxy (type 1), then a macOS socks
        /// proxy (type 3), then the system proxy string. The first match wins, and if none is found
        /// authInfo stays as it was.
        /// </summary>
        private void LoadProxyFromEnvironment() {
            StringTokenizer tokenizer;
            string socksHost, httpsHost;
            int socksPort, httpsPort;
            if (EmptyArrays.IsMacOS()) {
                if (IsCfAvailable()) {
                    string host = "";
                    int port = -1;
                    // Each lookup counts only when it returns a non-empty host and a port of 0 or
                    // more.
                    GetMacProxy("https://" + serverName, ref host, ref port);
                    if (host.Length > 0 && port > -1) {
                        authInfo.SetHost(host);
                        authInfo.SetPort(port);
                        authInfo.SetFirewallType(1);
                        return;
                    }
                    // The socks lookup URL also carries remotePortCache.
                    GetMacProxy("socks://" + serverName + ":" + remotePortCache.ToString(), ref host, ref port);
                    if (host.Length > 0 && port > -1) {
                        authInfo.SetHost(host);
                        authInfo.SetPort(port);
                        authInfo.SetFirewallType(3);
                        return;
                    }
                }
            }
            // The system string is split on ';' into entries such as "https=h:8080" or
            // "socks=s:1080". Only entries with both '=' and ':' and one of those prefixes count,
            // and a later entry of the same kind replaces an earlier one.
            if (TransferHelper.HasSystemProxy(useSystemProxy)) {
                tokenizer = new StringTokenizer(TransferHelper.GetSystemProxy(useSystemProxy), ";");
                socksHost = "";
                httpsHost = "";
                socksPort = -1;
                httpsPort = -1;
                while (tokenizer.HasMoreTokens()) {
                    string entry = tokenizer.NextToken();
                    int equalsIndex = entry.IndexOf("=", StringComparison.Ordinal);
                    int colonIndex = entry.IndexOf(":", StringComparison.Ordinal);
                    if (equalsIndex > -1 && colonIndex > -1 && entry.StartsWith("socks=", StringComparison.Ordinal)) {
                        socksHost = TextHelper.Substring(entry, equalsIndex + 1, colonIndex);
                        // The port is the trimmed text after the first ':' in the entry; int.Parse
                        // throws FormatException if that text is not a number.
                        socksPort = int.Parse(TextHelper.SubstringFrom(entry, colonIndex + 1).Trim());
                    }
                    else if (equalsIndex > -1 && colonIndex > -1 && entry.StartsWith("https=", StringComparison.Ordinal)) {
                        httpsHost = TextHelper.Substring(entry, equalsIndex + 1, colonIndex);
                        httpsPort = int.Parse(TextHelper.SubstringFrom(entry, colonIndex + 1).Trim());
                    }
                }
                // https is preferred when both kinds are present. For example,
                // "socks=s:1080;https=p:8080" sets port 8080 with type 1.
                if (httpsHost.Length > 0 && httpsPort > -1) {
                    authInfo.SetHost(httpsHost);
                    authInfo.SetPort(httpsPort);
                    authInfo.SetFirewallType(1);
                }
                else if (socksHost.Length > 0 && socksPort > -1) {
                    authInfo.SetHost(socksHost);
                    authInfo.SetPort(socksPort);
                    authInfo.SetFirewallType(3);
                }
            }
        }

        /// <summary>
        /// Only state 2 counts as connected; the other states are all treated as not connected.
        /// </summary>
        public virtual bool IsConnected() {
            return connectionState == 2;
        }
    }
}
