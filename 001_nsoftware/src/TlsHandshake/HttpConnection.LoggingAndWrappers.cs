/*
 * Filters log messages by level and passes them, with connection, transfer, cookie and redirect
 * notifications, to an optional event sink; it also builds the Authorization value for the chosen
 * authentication scheme. Log and LogAsync drop any level above logThreshold and hand the rest to
 * RaiseLog, which forwards to the sink. Most notification methods pass their arguments plus
 * GetRetryDelay() to a Fire method and block on the returned task with SyncExtensions.WaitSync.
 * ApplyCredentialsAsync, ExecuteCommandAsync and ExchangeAsync await an event-args object instead.
 * ApplyAuthSchemeAsync reads shared connection fields and writes authorizationValue and
 * isBodyExpected.
 */
using System;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake {
    internal partial class HttpConnection : TransferSession {
        #region Events
        /// <summary>
        /// Optional receiver of every notification; while it is null, each dispatch method returns
        /// without doing anything.
        /// </summary>
        private IHttpResponseEvents logSink;
        #endregion

        #region Settings
        /// <summary>
        /// Highest level that still reaches RaiseLog. At the default 0, info (2) and debug (3)
        /// messages are dropped and only level-0 messages pass.
        /// </summary>
        private int logThreshold = 0;
        #endregion

        #region Event dispatch
        #pragma warning disable 1998
        /// <summary>
        /// Debug messages use level 3, so they pass only when logThreshold is 3 or more.
        /// </summary>
        public virtual async Task LogDebugAsync(string e, string o) {
            await LogAsync(3, e, o).ConfigureAwait(false);
        }
        public virtual void LogDebug(string e, string o) {
            Log(3, e, o);
        }

        /// <summary>
        /// Info messages use level 2; with logThreshold 2 they pass while debug messages are still
        /// dropped.
        /// </summary>
        public virtual async Task LogInfoAsync(string e, string o) {
            await LogAsync(2, e, o).ConfigureAwait(false);
        }
        public virtual void LogInfo(string e, string o) {
            Log(2, e, o);
        }

        /// <summary>
        /// Lower numbers are more important: a message passes when its level is at or below the
        /// threshold. For example, with threshold 2, level 2 passes and level 3 returns early.
        /// </summary>
        public virtual async Task LogAsync(int e, string o, string @as) {
            if (e > logThreshold) {
                return;
            }
            RaiseLog(e, o, @as);
        }
        public virtual void Log(int e, string o, string @as) {
            if (e > logThreshold) {
                return;
            }
            RaiseLog(e, o, @as);
        }

        protected internal override async Task SendBytesAsync(byte[] e) {
            await base.SendBytesAsync(e).ConfigureAwait(false);
        }

        protected internal override async Task SendDataAsync(byte[] @as) {
            await base.SendDataAsync(@as).ConfigureAwait(false);
        }

        /// <summary>
        /// Renders a byte array for display, one output piece per byte. Bytes below 32, except CR
        /// (13) and LF (10), become "0x" followed by StringUtil._vld(b, 1). Every other byte is
        /// cast straight to a char, so 65 becomes 'A' and bytes of 128 or more map to code points
        /// U+0080 to U+00FF.
        /// </summary>
        private string BytesToDisplayString(byte[] e) {
            StringBuilder @as = new StringBuilder();
            for (int i = 0; i < e.Length; i++) {
                byte b = e[i];
                if (b < 32 && b != 13 && b != 10) {
                    @as.Append("0x" + StringUtil._vld(b, 1));
                }
                else {
                    @as.Append((char)b);
                }
            }
            return @as.ToString();
        }

        protected internal override async Task<string> HandleRequestAsync(ConfigEntry e) {
            return await base.HandleRequestAsync(e).ConfigureAwait(false);
        }

        /// <summary>
        /// WaitSync blocks the caller until the sink's handler has completed, so handlers run in
        /// order with the connection work.
        /// </summary>
        public override async Task ReportStatusAsync(int e, string o) {
            if (logSink != null) {
                SyncExtensions.WaitSync(logSink.FireConnected(e, o, GetRetryDelay()));
            }
        }

        public override async Task SendRequestAsync(string e, int o, string @as, string by, System.Threading.CancellationToken ce) {
            if (logSink != null) {
                SyncExtensions.WaitSync(logSink.FireConnectionStatus(e, o, @as, GetRetryDelay()));
            }
        }

        public override async Task SendResponseAsync(int e, string o) {
            if (logSink != null) {
                SyncExtensions.WaitSync(logSink.FireDisconnected(e, o, GetRetryDelay()));
            }
        }

        public override async Task WaitForReplyAsync(int e, System.Threading.CancellationToken o) {
            if (logSink != null) {
                SyncExtensions.WaitSync(logSink.FireStartTransfer(e, GetRetryDelay()));
            }
        }

        public override async Task WriteChunkAsync(int e, long o, byte[] @as, System.Threading.CancellationToken by) {
            if (logSink != null) {
                SyncExtensions.WaitSync(logSink.FireTransfer(e, o, @as, GetRetryDelay()));
            }
        }

        /// <summary>
        /// Uses the FireTransfer overload that takes an extra int before the data, unlike
        /// WriteChunkAsync.
        /// </summary>
        public virtual async Task WriteBlockAsync(int e, long o, int @as, byte[] by, System.Threading.CancellationToken ce) {
            if (logSink != null) {
                SyncExtensions.WaitSync(logSink.FireTransfer(e, o, @as, by, GetRetryDelay()));
            }
        }

        public override async Task ProcessDataAsync(int e, byte[] o) {
            await base.ProcessDataAsync(e, o).ConfigureAwait(false);
        }

        public override async Task ReadHeaderAsync(int e, System.Threading.CancellationToken o) {
            if (logSink != null) {
                SyncExtensions.WaitSync(logSink.FireEndTransfer(e, GetRetryDelay()));
            }
        }

        public override async Task SendHeaderAsync(int e, string o, System.Threading.CancellationToken @as) {
            if (logSink != null) {
                SyncExtensions.WaitSync(logSink.FireError(e, o, GetRetryDelay()));
            }
        }

        /// <summary>
        /// Returns at once unless useNagle is set. The scheme comes from Timeout2, and only cases
        /// 0, 1, 4 and 5 are handled; any other value leaves authorizationValue as it was. When
        /// shouldSend is true, the chosen scheme and the resulting header are logged at info level.
        /// </summary>
        private async Task ApplyAuthSchemeAsync(bool shouldSend) {
            if (!useNagle) {
                return;
            }
            // Cleared first, so only the scheme 5 branch can leave it set.
            isBodyExpected = false;

            int scheme = Timeout2;
            // When isDisposed is set, scheme 5 turns into scheme 4 if proxyUser contains "ntlm" in
            // any case. For example, "NTLM" lowercases to "ntlm", IndexOf returns 0, which is
            // greater than -1, so scheme becomes 4.
            if (isDisposed && scheme == 5 && proxyUser.ToLower(CultureInfo.InvariantCulture).IndexOf("ntlm", StringComparison.Ordinal) > -1)
                scheme = 4;

            // Clearing authChallenge makes the NTLM condition `followRedirects &&
            // authChallenge.Length == 0` true whenever followRedirects is set.
            if (!IsHttp2Available())
                authChallenge = "";

            switch (scheme) {
                case 0:
                    authorizationValue = "";
                    // The value stays "" only when both charset and userAgentValue are empty.
                    // Otherwise it is "Basic " plus _aYi applied to the two joined with ':'.
                    if (charset.Length > 0 || userAgentValue.Length > 0) {
                        if (shouldSend)
                            await LogInfoAsync("AuthScheme: Basic", InfoSection).ConfigureAwait(false);
                        authorizationValue = "Basic " + StringUtil._aYi(1, charset + ":" + userAgentValue);
                    }
                    break;
                case 1:
                    authorizationValue = "";
                    if ((charset.Length > 0 || userAgentValue.Length > 0) && (proxyUser.Length > 0 || useAuthentication)) {
                        if (shouldSend)
                            await LogInfoAsync("AuthScheme: Digest", InfoSection).ConfigureAwait(false);
                        // Order matters: the credentials are set on requestHeaders, then path,
                        // host and body are supplied, and only then is _lic read as the value.
                        requestHeaders._Nvb(charset, userAgentValue);
                        requestHeaders._aOg(targetPath, GetHost(), GetBody());
                        authorizationValue = requestHeaders._lic();
                    }
                    break;
                case 4:
                    authorizationValue = "";
                    if (((followRedirects && authChallenge.Length == 0) || proxyUser.Length > 0)) {
                        if (shouldSend)
                            await LogInfoAsync("AuthScheme: NTLM", InfoSection).ConfigureAwait(false);
                        // The prefix is authScheme rather than a fixed word, followed by a space
                        // and the generated token.
                        authorizationValue = authScheme + " " + GenerateNtlmToken(authScheme, charset, userAgentValue, hostName, authChallenge);
                        if (shouldSend)
                            await LogInfoAsync(GetSessionId(), InfoSection).ConfigureAwait(false);
                    }
                    break;
                case 5:
                    authorizationValue = "";
                    if (followRedirects || proxyUser.Length > 0) {
                        if (shouldSend)
                            await LogInfoAsync("AuthScheme: Negotiate", InfoSection).ConfigureAwait(false);
                        String @as = GetErrorMessage();
                        // A missing or empty name falls back to "HTTP/" plus hostName; for
                        // hostName "web01" this gives "HTTP/web01".
                        if (@as == null || @as.Length == 0)
                            @as = "HTTP/" + hostName;

                        // Uses GenerateNtlmToken directly when isValidated is false and _Hch holds
                        // for connectionPool._VaH(). Otherwise it configures connectionPool and
                        // reads the token from it.
                        if (!isValidated && StringUtil._Hch(connectionPool._VaH())) {
                            authorizationValue = GenerateNtlmToken("Negotiate", charset, userAgentValue, @as, authChallenge);
                            if (shouldSend)
                                await LogInfoAsync(GetSessionId(), InfoSection).ConfigureAwait(false);
                        } else {
                            if (StringUtil._Hch(connectionPool._VaH()) && StringUtil._Hch(connectionPool._4lA())) {
                                connectionPool._5hH(userAgentValue);
                            }

                            connectionPool._SZg(@as);
                            connectionPool._HuI(charset);
                            if (!StringUtil._Hch(caFile))
                                connectionPool._dpb(caFile);
                            else
                                connectionPool._dpb(hostName);
                            connectionPool._Puh(true);

                            // All the setter calls above must run before this await, because the
                            // value is read from _GYI only after it completes.
                            await connectionPool._QRg().ConfigureAwait(false);

                            authorizationValue = StringUtil._PQG(connectionPool._GYI());
                        }

                        // Computed from the raw token before the "Negotiate " prefix is added on
                        // the next line.
                        isBodyExpected = NtlmContext._e9(authorizationValue);
                        authorizationValue = "Negotiate " + authorizationValue;
                    }
                    break;
            }

            if (shouldSend) {
                // The header text is only logged here; sending it is done elsewhere.
                String g = BuildAuthorizationHeader(authorizationValue);
                await LogInfoAsync("Authorization: " + g, InfoSection).ConfigureAwait(false);
            }
        }

        public override void RaiseError(int e, string o) {
            if (logSink != null) {
                SyncExtensions.WaitSync(logSink.FireError(e, o, GetRetryDelay()));
            }
        }

        public async Task AuthenticateAsync(string e, string o) {
            if (logSink != null) {
                SyncExtensions.WaitSync(logSink.FireHeader(e, o, GetRetryDelay()));
            }
        }

        /// <summary>
        /// Unlike most dispatchers, this awaits FireProgress with an event-args object and passes
        /// no retry delay.
        /// </summary>
        public virtual async Task ApplyCredentialsAsync(string e, string o, System.Threading.CancellationToken @as) {
            if (logSink != null) {
                ProgressEventArgs by = new ProgressEventArgs(e, o);
                await logSink.FireProgress(by);
            }
        }

        public virtual async Task ExecuteCommandAsync(string e, int o, string @as, System.Threading.CancellationToken by) {
            if (logSink != null) {
                // The final true separates this TransferEventArgs from the one built in
                // ExchangeAsync, which passes false.
                TransferEventArgs ce = new TransferEventArgs(e, o, @as, true);
                await logSink.FireTransfer(ce);
            }
        }

        public override async Task ExchangeAsync(int e, string o, string @as, System.Threading.CancellationToken by) {
            if (logSink != null) {
                TransferEventArgs ce = new TransferEventArgs(e, o, @as, false);
                await logSink.FireTransfer(ce);
            }
        }

        /// <summary>
        /// Single exit for Log and LogAsync. It does no level check itself, so direct callers
        /// bypass logThreshold.
        /// </summary>
        public override void RaiseLog(int e, string o, string @as) {
            if (logSink != null) {
                SyncExtensions.WaitSync(logSink.FireLog(e, o, @as, GetRetryDelay()));
            }
        }

        public async Task HandleCommandAsync(Cookie e) {
            if (logSink != null) {
                SyncExtensions.WaitSync(logSink.FireSetCookie(e, GetRetryDelay()));
            }
        }
        #endregion

        #region Cookies and redirects
        public virtual async Task OpenConnectionAsync(string e, string o, string @as, string by, string ce, bool dn, System.Threading.CancellationToken @do) {
            if (logSink != null) {
                // This FireSetCookie overload takes the cookie's parts as separate values rather
                // than a Cookie object as in HandleCommandAsync.
                SyncExtensions.WaitSync(logSink.FireSetCookie(e, o, @as, by, ce, dn, GetRetryDelay()));
            }
        }

        public virtual async Task SendFlagsAsync(string e, bool[] o, System.Threading.CancellationToken @as) {
            if (logSink != null) {
                // The bool array is passed to FireRedirect as is, so the handler can change its
                // elements and the caller sees those changes.
                SyncExtensions.WaitSync(logSink.FireRedirect(e, o, GetRetryDelay()));
            }
        }
        #endregion
    }
}
