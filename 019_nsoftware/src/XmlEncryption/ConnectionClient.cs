/*
 * Holds the settings and state accessors for a client connection that forwards socket options to
 * an inner object bcp and guards changes with the lock akk. Hosts, ports, proxy settings, the
 * session key and suspension can change only while bcg is 0 or 3; in other states these setters
 * throw ArchiveException, and bcg equal to 2 is what IsConnected reports. ResetState puts the
 * fields back to their defaults and, through ApplyTimeout, already needs bcp to exist.
 * ApplyProxyFromEnvironment fills the proxy settings bcv from a system lookup or a
 * semicolon-separated list. Authenticate creates an fG helper on first use to build a challenge
 * response.
 */
namespace XmlEncryption {
    internal sealed partial class ConnectionClient : BaseEncoder, ISocksHandler {
        /// <summary>
        /// Exchange takes the pending TaskCompletionSource out of bcd and leaves null in one atomic
        /// step, so a waiter is completed at most once even when two threads call this together;
        /// the later caller gets null and skips SetResult.
        /// </summary>
        protected override void CompleteWait(int count) {
            System.Threading.Tasks.TaskCompletionSource<int> pending = System.Threading.Interlocked.Exchange<System.Threading.Tasks.TaskCompletionSource<int>>(ref bcd, (System.Threading.Tasks.TaskCompletionSource<int>)null);
            if (pending != null) {
                // The waiter always receives 0; count only decides whether receiving goes on.
                pending.SetResult(0);
            }
            // A count of zero or less completes the waiter without starting the receive loop.
            if (count > 0) {
                StartReceiveLoop(count);
            }
        }
        public void Reset() {
            ResetState();
        }
        /// <summary>
        /// Does not take akk, so nothing else should be using these fields while it runs. New sT,
        /// fk and ByteBuffer4 instances are created rather than cleared, so code still holding the
        /// old instances keeps them unchanged.
        /// </summary>
        protected internal void ResetState() {
            bcg = 0;
            n = 0;
            bch = 0;
            bci = true;
            bcj = Constants.ajx;
            this.s = 2048;
            this.h = false;
            bck = 0;
            bcl = "";
            bcm = 0;
            bcn = "";
            B = false;
            bco = "";
            // Goes through the ApplyTimeout override, which also calls bcp.nG(true) because 60 is
            // positive; bcp must already be set when ResetState runs.
            ApplyTimeout(60);
            bcq = "";
            bcr = null;
            bcs = true;
            R = false;
            x = false;
            bct = 0;
            bcu = "";
            bcv = new sT();
            bcw = Constants.ajx;
            bcx = false;
            V = Constants.ajx;
            bcy = new fk();
            bcz = "";
            bda = new ByteBuffer4();
            bdb = new ByteBuffer4();
            j = 0;
            bdc = 0;
            a = false;
            bdd = Constants.ajx;
            bde = false;
            bdf = false;
            bdg = null;
            bdh = true;
            bdi = true;
            bdj = false;
            bdk = false;
            bdl = false;
            bdm = 0;
            bdn = 0;
            // Base-class counters are zeroed here as well as in ResetCounters.
            base.L = 0;
            base.h = 0L;
            bdo = 40;
            bdp = 0;
            bdq = 0;
            bdr = false;
            bds = null;
            // "*" is the value that GetCiphers passes to CipherSuiteTable.k when u() and
            // Constants.x are both true.
            bdu = "*";
            bdv = 4032;
            bdw = 2048;
            bdx = null;
            bdy = null;
            bdz = null;
            // Comma-separated default lists; any list set earlier is overwritten on each reset.
            bea = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
            beb = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
            bec = "";
            bed = "";
            bee = "";
            bef = "";
            F = false;
            l = false;
            beg = false;
            bej = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
            bek = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
            bel = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
            // With "*", GetLocalProvider returns a fixed provider name instead of this value.
            bem = "*";
            ben = null;
            K = null;
            beo = null;
            this.C = 0;
            ber = 3;
            // bes starts equal to ber; UpdateRetryCount later derives it from ber.
            bes = 3;
            bet = true;
            beu = false;
            bev = false;
            bew = false;
            bex = true;
            bey = false;
            this.hp = true;
            this.hh = true;
            bfa = "";
            bfb = "";
            bfc = null;
            hB = true;
            hM = false;
            bff = "";
            bfg = 0;
            i = 0;
            bfh = new ByteBuffer4();
            bfi = "UTF-8";
            // Semicolon-separated candidate paths for a certificate bundle file.
            bfj = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
            he = false;
        }
        /// <summary>
        /// Base handling runs first, then the same tag goes to bcp.E when bcp exists.
        /// </summary>
        public override void ProcessEvent(object tag) {
            base.ProcessEvent(tag);
            if (bcp != null && bcp != null) bcp.E(tag);
        }
        /// <summary>
        /// The object is kept in each slot whose type it matches: one implementing both Go and
        /// ISocksHandler fills bfd and bez, and one matching neither leaves both as they were
        /// instead of clearing them.
        /// </summary>
        public void SetCallbacks(object callbacks) {
            if (callbacks is Go) {
                bfd = (Go)callbacks;
            }
            if (callbacks is ISocksHandler) {
                bez = (ISocksHandler)callbacks;
            }
        }
        public void ClearCallbacks() {
            bfd = null;
            bez = null;
        }
        // override Dispose
        public override void DisposeCore(bool disposing) {
            if (disposing && !q) {
                try {
                    ResultChecker.m(this.NegotiateAsync(false, false));
                } catch (System.Exception) {
                }
                W = null;
            }
            if (bcp != null && bcp != null) {
                ((System.IDisposable)bcp).Dispose();
            }
            if (bds is System.IDisposable) {
                ((System.IDisposable)bds).Dispose();
            }
            base.DisposeCore(disposing);
        }
        public string GetPeerInfo() {
            // bcr is null after ResetState until Authenticate creates it, so calling this before
            // then throws NullReferenceException.
            return bcr.X();
        }
        internal bool HasPendingData() {
            return bcp.nf();
        }
        internal void SetAutoReconnect(bool enabled) {
            bcp.PU(enabled);
        }
        public void SetMaxRetries(int retries) {
            bdn = retries;
        }
        public int GetMaxRetries() {
            return bdn;
        }
        public void SetTraceEnabled(bool enabled) {
            hM = enabled;
        }
        public bool IsTraceEnabled() {
            return hM;
        }
        public void SetBufferingEnabled(bool enabled) {
            bcp.v(enabled);
        }
        public bool IsBuffered() {
            return bcp.G();
        }
        public void SetWindowSize(int size) {
            bcp.Q(size);
        }
        public void SetAllowRedirect(bool allow) {
            hR = allow;
        }
        public bool IsRedirectAllowed() {
            return hR;
        }
        public bool IsOpen() {
            // Reads the flag written by SetConnected, not bcg, so this and IsConnected can
            // disagree.
            return this.h;
        }
        public void SetConnected(bool connected) {
            this.h = connected;
            // Setting true while bdi is set runs CloseConnectionAsync(false) through
            // ResultChecker.m before bcp is updated.
            if (connected && bdi) {
                ResultChecker.m(this.CloseConnectionAsync(false));
            }
            // bcp hears of the change only while bcg is 2; in other states only the local flag
            // changes.
            bool isConnected = bcg == 2;
            if (isConnected) {
                bcp.l(connected);
            }
        }
        public void SetSuspended(bool suspended) {
            lock (akk) {
                // In any state other than 0 or 3 error 211 is thrown and bde keeps its value.
                if (bcg == 0 || bcg == 3) {
                    bde = suspended;
                } else {
                    throw new ArchiveException(211, "Action impossible in control's present state.");
                }
            }
        }
        public bool IsSuspended() {
            return bde;
        }
        public void SetSessionTag(string tag) {
            bcz = tag;
        }
        public string GetSessionTag() {
            return bcz;
        }
        public string GetCertName() {
            return bcu;
        }
        public void SetCertName(string name) {
            bcu = name;
        }
        public bool IsSslVersionAllowed() {
            // u() picks which of two separate flags is used: bex when true, bew when false. The
            // setter writes the same one, so after setting false with u() false, a later call with
            // u() true still reads bex, which ResetState sets true.
            return u() ? bex : bew;
        }
        public void SetSslVersionAllowed(bool allowed) {
            if (u()) bex = allowed; else bew = allowed;
        }
        public bool IsCompressionEnabled() {
            return bev;
        }
        public void SetCompressionEnabled(bool enabled) {
            bev = enabled;
        }
        public void SetMaxConnectAttempts(int attempts) {
            lock (akk) {
                // Refused with error 212 while bcg is 1 or 2.
                if (bcg == 1 || bcg == 2) {
                    throw new ArchiveException(212, "Action impossible while connected.");
                }
                // uw() runs only when the value changes, so setting the current value again does
                // nothing.
                if (!(attempts == ber)) {
                    ber = attempts;
                    uw();
                }
            }
        }
        public int GetMaxConnectAttempts() {
            return ber;
        }
        internal void UpdateRetryCount() {
            // A count of 0 becomes 1 in bes, so at least one attempt is counted: ber 0 gives bes
            // 1, ber 3 gives bes 3, and negative values pass through unchanged.
            bes = ber == 0 ? 1 : ber;
        }
        public bool IsSniEnabled() {
            return bet;
        }
        public void SetSniEnabled(bool enabled) {
            bet = enabled;
        }
        public bool IsRenegotiationAllowed() {
            return this.hp;
        }
        public void SetRenegotiationAllowed(bool allowed) {
            this.hp = allowed;
        }
        public bool IsSessionResumeEnabled() {
            return beu;
        }
        public void SetSessionResumeEnabled(bool enabled) {
            beu = enabled;
        }
        public void SetClientCertificate(CertificateRef certificate) {
            ben = certificate;
        }
        public CertificateRef GetClientCertificate() {
            return ben;
        }
        public CertificateRef GetCertificateForAuth() {
            // Returns the same field as GetClientCertificate.
            return ben;
        }
        public CertificateRef GetTrustedCertificate() {
            return beo;
        }
        public void SetTrustedCertificate(CertificateRef certificate) {
            // Null skips every check and clears beo. A non-null certificate must pass three checks
            // in order: kY() true (error 223), sk() false (error 702), and when sn() is false a
            // non-zero kd() handle (error 281). beo keeps its old value when any check throws.
            if (certificate != null) {
                if (!certificate.kY()) {
                    throw new ArchiveException(223, "SSLCert must have a private key.");
                }
                if (certificate.sk()) {
                    throw new ArchiveException(702, "PKCS11 certificates are not yet supported for this operation.");
                }
                if (!certificate.sn() && certificate.kd() == System.IntPtr.Zero) {
                    throw new ArchiveException(281, "SSLCert must have an X509 certificate.");
                }
            }
            beo = certificate;
        }
        public void SetLocalProvider(string provider) {
            lock (akk) {
                bem = StringUtils.T(provider);
            }
        }
        public string GetLocalProvider() {
            // Reads bem without the lock; "*" is shown as a fixed provider name and any other
            // value is returned as stored.
            if (bem.Equals("*")) {
                return "Microsoft Unified Security Protocol Provider";
            } else return bem;
        }
        public void SetSecurityProvider(string provider) {
            lock (akk) {
                // Names are checked in order. "Internal" clears the static Constants.akd, which
                // affects every instance, and leaves bem alone; "InternalThisInstance" calls
                // o(true) and leaves Constants.akd as it was.
                if (StringUtils.si(provider, "Internal")) {
                    Constants.akd = false;
                    return;
                }
                if (StringUtils.si(provider, "InternalThisInstance")) {
                    o(true);
                    return;
                }
                // Any other name sets Constants.akd and is stored through SetLocalProvider, which
                // takes akk again; Monitor allows this on the thread already holding it.
                Constants.akd = true;
                this.SetLocalProvider(provider);
            }
        }
        public string GetSecurityProvider() {
            // Reports "Internal" whenever u() is true, whatever bem holds.
            if (u()) return "Internal"; else return GetLocalProvider();
        }
        public void SetCrlCheckEnabled(bool enabled) {
            bey = enabled;
        }
        public bool IsCrlCheckEnabled() {
            return bey;
        }
        public void SetUnused(bool value) {
        }
        public bool IsFipsMode() {
            return false;
        }
        public CertificateRef GetCustomCertificate() {
            return bdx;
        }
        public void SetTimeout(int timeout) {
            bdo = timeout;
        }
        public int GetTimeout() {
            return bdo;
        }
        public string GetCiphers() {
            // The double negation means bdu is expanded through CipherSuiteTable.k only when u()
            // and Constants.x are both true; otherwise it is returned as stored.
            return !(!u() || !Constants.x) ? CipherSuiteTable.k(bdu) : bdu;
        }
        public void SetCiphers(string ciphers) {
            bdu = ciphers;
        }
        public void SetProtocolFlags(int flags) {
            // Both bits of the 12288 mask must be set to turn on the 2 bit of akl; with either
            // missing that bit is cleared, since -3 has every bit set except 2. bdv stores the
            // full flags value either way.
            if ((flags & 12288) == 12288) {
                akl |= 2;
            } else {
                akl &= -3;
            }
            bdv = flags;
        }
        public int GetProtocolFlags() {
            return bdv;
        }
        public void SetProxyPort(int port) {
            bdp = port;
        }
        public int GetProxyPort() {
            return bdp;
        }
        public static bool IsCryptoFrameworkAvailable() {
            try {
                // Any exception from CFLib.IsCFAvailable is reported as false.
                return nsoftware.Sys.Internal.Public.CFLib.IsCFAvailable();
            } catch (System.Exception) {
                return false;
            }
        }
        public static void GetMacProxyInfo(string url, ref string host, ref int port) {
            try {
                // Exceptions are dropped, and host and port keep whatever values they held when
                // the exception was raised.
                nsoftware.Sys.Internal.Public.CFLib.GetMacProxy(url, ref host, ref port);
            } catch (System.Exception) {
            }
        }
        public static bool TryResolveAddress(string host, ref uint address) {
            return OsVersionInfo.X(host, ref address);
        }
        public void SetSocket(System.Net.Sockets.Socket socket) {
            lock (akk) {
                // Only state 0 is accepted here; unlike the other setters, state 3 is refused as
                // well.
                if (bcg != 0) {
                    throw new ArchiveException(211, "Action impossible in control's present state.");
                }
                bcp.H((object)socket);
            }
        }
        public sT GetProxySettings() {
            return bcv;
        }
        public void SetProxySettings(sT settings) {
            lock (akk) {
                if (bcg == 0 || bcg == 3) {
                    // bcv is a clone when Clone succeeds; if Clone throws, the caller's own
                    // instance is stored, so the T(false) call below then changes the caller's
                    // object.
                    if (settings != null) {
                        try {
                            bcv = (sT)settings.Clone();
                        } catch (System.Exception) {
                            bcv = settings;
                        }
                        bcv.T(false);
                    } else {
                        // A null setting makes HasUserAgent return false, and
                        // ApplyProxyFromEnvironment cannot then run without a
                        // NullReferenceException, since it uses bcv unchecked.
                        bcv = null;
                    }
                } else {
                    throw new ArchiveException(211, "Action impossible in control's present state.");
                }
            }
        }
        public byte[] GetSessionKey() {
            return bcw;
        }
        public void SetSessionKeyRange(byte[] key, int offset, int length) {
            lock (akk) {
                if (bcg == 0 || bcg == 3) {
                    // Null resets the key to Constants.ajx and ignores offset and length;
                    // otherwise length bytes from offset are copied into a new array, so the
                    // caller may reuse its buffer afterwards.
                    if (key == null) {
                        bcw = Constants.ajx;
                    } else {
                        bcw = new byte[length];
                        System.Array.Copy((System.Array)key, offset, (System.Array)bcw, 0, length);
                    }
                } else {
                    throw new ArchiveException(211, "Action impossible in control's present state.");
                }
            }
        }
        public void SetSessionKey(byte[] key) {
            // Copies the whole array; a null key gives length 0 and resets the key.
            SetSessionKeyRange(key, 0, ((key == null) ? 0 : key.Length));
        }
        public void SetLocalHost(string host) {
            lock (akk) {
                if (bcg == 0 || bcg == 3) {
                    // The raw host is kept in bcn, while bcp receives it after StringUtils.T.
                    bcn = host;
                    bcp.n(StringUtils.T(host));
                } else {
                    string message = "Cannot change the LocalHost at this time. A connection is in progress.";
                    throw new ArchiveException(107, message);
                }
            }
        }
        public string GetLocalHost() {
            lock (akk) {
                // The double negation means bcn is returned only while bcg is 2 and bcn is
                // non-empty; in every other case the value comes from bcp.c().
                return !(bcg != 2 || bcn.Length <= 0) ? bcn : bcp.c();
            }
        }
        public void SetLocalPort(int port) {
            lock (akk) {
                if (bcg == 0 || bcg == 3) {
                    // The port goes only to bcp; bcm, which GetLocalPort prefers while connected,
                    // is not written here.
                    bcp.G(port);
                } else {
                    string message = "Cannot change the LocalPort at this time. A connection is in progress.";
                    throw new ArchiveException(106, message);
                }
            }
        }
        public int GetLocalPort() {
            lock (akk) {
                // bcm is preferred only while bcg is 2 and bcm is non-zero; otherwise bcp.f()
                // answers.
                return !(bcg != 2 || bcm == 0) ? bcm : bcp.f();
            }
        }
        public void SetRemoteHost(string host) {
            lock (akk) {
                if (bcg == 0 || bcg == 3) {
                    // ApplyProxyFromEnvironment builds its lookup URLs from this stored value.
                    bcl = StringUtils.T(host);
                } else {
                    string message = "Cannot change the RemoteHost at this time. A connection is in progress.";
                    throw new ArchiveException(101, message);
                }
            }
        }
        public string GetRemoteHost() {
            return bcl;
        }
        public string GetLocalAddressText() {
            // A null bcp and any exception from bcp.S both give an empty string.
            try {
                if (bcp != null) {
                    return bcp.S();
                }
            } catch (System.Exception) {
            }
            return "";
        }
        public void SetRemotePort(int port) {
            lock (akk) {
                if (bcg == 0 || bcg == 3) {
                    bck = port;
                } else {
                    string message = "Cannot change the RemotePort at this time. A connection is in progress.";
                    throw new ArchiveException(100, message);
                }
            }
        }
        public int GetRemotePort() {
            return bck;
        }
        internal override void ResetCounters() {
            base.ResetCounters();
            // Also clears C, which ResetState zeroes too.
            this.C = 0;
        }
        /// <summary>
        /// bcv must be non-null, as it is used without a check. When Constants.P() holds and CFLib
        /// is available, system lookups are tried first and the first hit returns; if neither gives
        /// a host and port, or that branch is skipped, the list from HostMatcher.T is parsed
        /// instead.
        /// </summary>
        private void ApplyProxyFromEnvironment() {
            DelimitedList entries;
            string socksHost;
            string httpsHost;
            int socksPort;
            int httpsPort;
            if (Constants.P()) {
                if (IsCryptoFrameworkAvailable()) {
                    string proxyHost = "";
                    int proxyPort = -1;
                    GetMacProxyInfo(string.Concat("https://", bcl), ref proxyHost, ref proxyPort);
                    // A hit needs a non-empty host and a port of 0 or more; -1 means no answer. An
                    // https hit passes 1 to bcv.J.
                    if (proxyHost.Length > 0 && proxyPort > -1) {
                        bcv.m(proxyHost);
                        bcv.S(proxyPort);
                        bcv.J(1);
                        return;
                    }
                    // proxyHost and proxyPort are not reset, so values left by the first lookup
                    // are still present when this second lookup starts; a socks hit passes 3 to
                    // bcv.J.
                    GetMacProxyInfo(string.Concat(new string[] {
                        "socks://",
                        bcl,
                        ":",
                        bck.ToString()
                    }), ref proxyHost, ref proxyPort);
                    if (proxyHost.Length > 0 && proxyPort > -1) {
                        bcv.m(proxyHost);
                        bcv.S(proxyPort);
                        bcv.J(3);
                        return;
                    }
                }
            }
            // Entries are split on ";" and only those starting with "socks=" or "https=" are used.
            // For "https=proxy:8080" the '=' is at 5 and the ':' at 11, so ms is given 6 and 11
            // and the port text starts at 12.
            if (HostMatcher.W(hB)) {
                entries = new DelimitedList(HostMatcher.T(hB), ";");
                socksHost = "";
                httpsHost = "";
                socksPort = -1;
                httpsPort = -1;
                while (entries.Q()) {
                    string entry = entries.p();
                    int equalsIndex = entry.IndexOf("=", System.StringComparison.Ordinal);
                    // Only the first '=' and first ':' are used, and both must be present.
                    // int.Parse throws on a non-numeric port, and that exception leaves this
                    // method with bcv unchanged.
                    int colonIndex = entry.IndexOf(":", System.StringComparison.Ordinal);
                    if (equalsIndex > -1 && colonIndex > -1 && entry.StartsWith("socks=", System.StringComparison.Ordinal)) {
                        socksHost = StringUtils.ms(entry, equalsIndex + 1, colonIndex);
                        socksPort = int.Parse(StringUtils.sf(entry, colonIndex + 1).Trim());
                    } else if (equalsIndex > -1 && colonIndex > -1 && entry.StartsWith("https=", System.StringComparison.Ordinal)) {
                        httpsHost = StringUtils.ms(entry, equalsIndex + 1, colonIndex);
                        httpsPort = int.Parse(StringUtils.sf(entry, colonIndex + 1).Trim());
                    }
                }
                // An https entry wins over a socks entry wherever each appears; later entries of
                // one kind overwrite earlier ones, and with neither bcv is left unchanged.
                if (httpsHost.Length > 0 && httpsPort > -1) {
                    bcv.m(httpsHost);
                    bcv.S(httpsPort);
                    bcv.J(1);
                } else if (socksHost.Length > 0 && socksPort > -1) {
                    bcv.m(socksHost);
                    bcv.S(socksPort);
                    bcv.J(3);
                }
            }
        }
        public bool IsConnected() {
            // Only state 2 counts; state 1 is refused by the connected-state setters but is not
            // reported here.
            return bcg == 2;
        }
        public bool IsKeepAlive() {
            return bci;
        }
        public void SetSessionId(byte[] sessionId) {
            lock (akk) {
                // bcj always takes the converted value, but bcp is updated only while bcg is 2.
                bcj = StringUtils.b(sessionId);
                if (bcg == 2) {
                    bcp.S(bcj);
                }
            }
        }
        public void SetRequest(ByteStream request) {
            bdg = request;
        }
        public int GetAvailableBytes() {
            lock (akk) {
                // Outside state 2 nothing is available. When bdj is set, bdm is returned without
                // asking bcp; otherwise a non-zero kS() from the base class also gives 0, and only
                // then is bcp.d() used.
                if (!(bcg == 2)) {
                    return 0;
                }
                if (bdj) {
                    return bdm;
                }
                if (((BaseEncoder)this).kS() != 0) {
                    return 0;
                }
                return bcp.d();
            }
        }
        public bool IsEncrypted() {
            return B;
        }
        public void SetBufferSize(int size) {
            lock (akk) {
                // Kept in s as well as pushed to bcp, so GetBufferSize returns the stored value,
                // not one read back from bcp.
                this.s = size;
                bcp.J(size);
            }
        }
        public int GetBufferSize() {
            return this.s;
        }
        public bool IsNagleEnabled() {
            // The cast selects the ISessionHandler member G, which need not be the method
            // IsBuffered reaches through bcp.G().
            return ((ISessionHandler)bcp).G();
        }
        public void SetNagleEnabled(bool enabled) {
            lock (akk) {
                ((ISessionHandler)bcp).Q(enabled);
            }
        }
        /// <summary>
        /// These socket-option setters take akk while writing through bcp; the matching getters
        /// read bcp without the lock.
        /// </summary>
        public void SetKeepAliveEnabled(bool enabled) {
            lock (akk) {
                bcp.d(enabled);
            }
        }
        public bool IsKeepAliveEnabled() {
            return bcp.AS();
        }
        public void SetKeepAliveInterval(int interval) {
            lock (akk) {
                bcp.e(interval);
            }
        }
        public int GetKeepAliveInterval() {
            return bcp.AA();
        }
        public void SetNoDelay(bool enabled) {
            lock (akk) {
                bcp.ns(enabled);
            }
        }
        public bool IsNoDelay() {
            return bcp.AM();
        }
        public void SetReuseAddress(bool enabled) {
            lock (akk) {
                bcp.nY(enabled);
            }
        }
        public bool IsReuseAddress() {
            return bcp.AK();
        }
        public void SetReceiveBuffer(int size) {
            lock (akk) {
                bcp.nn(size);
            }
        }
        public int GetReceiveBuffer() {
            return bcp.Ac();
        }
        public void SetSendBuffer(int size) {
            lock (akk) {
                bcp.nk(size);
            }
        }
        public int GetSendBuffer() {
            return bcp.AN();
        }
        public void SetLinger(int linger) {
            lock (akk) {
                bcp.T(linger);
            }
        }
        public int GetLinger() {
            return bcp.r();
        }
        public void SetTtl(int ttl) {
            lock (akk) {
                bcp.f(ttl);
            }
        }
        public int GetTtl() {
            return bcp.v();
        }
        internal void SetTotalBytes(long total) {
            lock (akk) {
                ((ISessionHandler)bcp).f(total);
            }
        }
        internal long GetTotalBytes() {
            return ((ISessionHandler)bcp).e();
        }
        public override void ApplyTimeout(int timeout) {
            // After the base handling, bcp.nG receives whether the timeout is positive: 60 gives
            // true, 0 or a negative value gives false.
            base.ApplyTimeout(timeout);
            bcp.nG((timeout > 0));
        }
        public bool HasUserAgent() {
            // The null check comes first, so cleared proxy settings give false without calling v()
            // or nn().
            return bcv != null && bcv.v() != 0 && bcv.nn();
        }
        private string BuildUserAgentHeader() {
            // For a value x the result is "User-Agent: x\r\n"; when StringUtils.ny(userAgent) is
            // true, no header line is produced.
            string userAgent = bcv.e();
            if (!StringUtils.ny(userAgent)) {
                return string.Concat("User-Agent: ", userAgent, "\r\n");
            } else return "";
        }
        private string GetAuthScheme() {
            // bcv.v() equal to 4 selects "NTLM"; any other value selects "Negotiate".
            return bcv.v() == 4 ? "NTLM" : "Negotiate";
        }
        private object GetSecurityContext() {
            // bcp.nT() is called twice; a null result gives null, otherwise its Vs() value.
            return bcp.nT() == null ? null : bcp.nT().Vs();
        }
        internal string Authenticate(string user, string password, string domain, string target, string challenge) {
            string challengeText;
            byte[] challengeBytes;
            byte[] response;
            // bcr is built once from R, x, the trace flag and the custom certificate; later
            // changes to these do not reach it until ResetState sets bcr to null.
            if (bcr == null) {
                bcr = new fG(false, R, x);
                bcr.f(IsTraceEnabled());
                bcr.c(GetCustomCertificate());
            }
            try {
                // bcs is applied again on every call, so a change to it takes effect even on an
                // existing bcr.
                bcr.S(bcs);
                challengeText = challenge;
                challengeBytes = StringUtils.J(StringUtils.nU(challengeText));
                response = bcr.p(user, password, bcq, domain, target, challengeBytes, GetSecurityContext());
                // A null response gives an empty string rather than an exception.
                if (response == null) return "";
                string encoded = StringUtils.nK(StringUtils.c(response));
                return encoded.Replace("\r\n", "");
            } catch (System.Exception ex) {
                throw new ArchiveException(0, ArchiveException.k(ex));
            }
        }
    }
}
