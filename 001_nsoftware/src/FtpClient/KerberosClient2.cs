/*
 * Reads and writes Kerberos credential cache data and drives the client's ticket exchanges with
 * the KDC. The static helpers go from a cache name to bytes (LoadCacheBytes), from bytes to parsed
 * entries (ParseCredentialCache, ReadCredential, ReadPrincipal), and then to a lookup (FindEntry),
 * which answers the validity and renewability checks. These checks turn any failure into false.
 * BuildCredentialCache and ToCredentialEntry go the other way and write one ticket back into cache
 * bytes. Authenticate, RequestInitialTicket and ObtainTicketWithRetry share the instance fields
 * state, response, sessionKey and ticketData. Authenticate needs state to be 0 when it starts and
 * sets it back to 0 when it finishes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using FtpLogging;

namespace FtpClient {
    internal partial class KerberosClient2 : ConnectionBase {
        /// <summary>
        /// The leading 16-bit field picks the layout, and three values are accepted. Only the first
        /// layout has a tagged header, only the second changes how each credential is read, and
        /// only the third may switch byte order. After the header come the default principal and
        /// then credentials until no bytes remain.
        /// </summary>
        private static CredentialCacheFile ParseCredentialCache(byte[] data) {
            CredentialCacheFile cache = new CredentialCacheFile();
            ByteBuffer2 reader = new ByteBuffer2(data);
            int version = reader.ReadInt16();
            bool isVersion4 = version == 1284;
            bool isVersion3 = version == 1283;
            bool isVersion2 = version == 1282;

            if (!isVersion4 && !isVersion3 && !isVersion2) {
                throw new OAuthException(0, "Unsupported Credential Cache version: " + version.ToString());
            }

            if (isVersion4) {
                int headerLength = reader.ReadInt16();

                // A negative length would make the tag loop below never run and hide a corrupt
                // header, so it is rejected up front.
                if (headerLength < 0) {
                    throw new OAuthException(202, "Invalid Credential Cache");
                }

                // Each tag costs 4 bytes of tag and length plus its own data. For example, a
                // header length of 12 with one tag of length 8 drops to 0 after one pass. For tag
                // 1, two 32-bit values are read and discarded.
                while (headerLength > 0) {
                    short tag = reader.ReadInt16();
                    int tagLength = reader.ReadInt16();

                    if (tag == 1) {
                        reader.ReadInt32();
                        reader.ReadInt32();
                    }

                    headerLength -= (4 + tagLength);
                }
            } else if (isVersion2) {
                // The first two 32-bit values are read only to probe the byte order. If the second
                // value does not fit in 16 bits, the file is taken as little-endian and re-read
                // with a little-endian reader.
                try {
                    reader.ReadInt32();

                    if (reader.ReadInt32() > 65535) {
                        reader = new LittleEndianByteBuffer(data);
                    }

                    // Positions the reader at offset 2, just past the version field, so the
                    // default principal is read from the start whichever reader is in use.
                    reader.Seek(2);
                } catch (Exception ex) {
                    throw new OAuthException(202, "Failed to detect the byte order of the v2 credential cache file: " + OAuthException.GetMessage(ex));
                }
            }

            cache.DefaultPrincipal = ReadPrincipal(reader);

            // Incomplete entries are dropped instead of failing the whole cache. To be kept, an
            // entry needs non-negative name types for both principals, a positive key type, a
            // non-empty key and a non-empty ticket.
            while (reader.Remaining() > 0) {
                CredentialEntry entry = ReadCredential(reader, isVersion3);

                if (entry != null && entry.Client.NameType >= 0 && entry.Server.NameType >= 0 && entry.Key.KeyType > 0 && entry.Key.KeyValue.Length > 0 && entry.Ticket.Length > 0) {
                    cache.Credentials.Add(entry);
                }
            }

            return cache;
        }

        /// <summary>
        /// Returns the index of the first entry whose client realm and slash-joined name components
        /// both match, ignoring case, or -1 if none matches. For example, components ["svc",
        /// "host"] match the principal "SVC/HOST" when the realms are also equal.
        /// </summary>
        private static int FindCredential(List<CredentialEntry> entries, string principal, string realm) {
            for (int index = 0; index < entries.Count; index++) {
                CredentialEntry entry = entries[index];
                string name = StringUtil.Join(entry.Client.Components, "/");

                if (StringUtil.EqualsIgnoreCase(entry.Client.Realm, realm) && StringUtil.EqualsIgnoreCase(name, principal)) {
                    return index;
                }
            }

            return -1;
        }

        /// <summary>
        /// The component count is read before the realm, but the components themselves come after
        /// the realm. This order must match WritePrincipal.
        /// </summary>
        private static PrincipalName ReadPrincipal(ByteBuffer2 reader) {
            PrincipalName principal = new PrincipalName();
            principal.NameType = reader.ReadInt32();
            principal.Components = new string[reader.ReadInt32()];
            principal.Realm = StringUtil.GetString(reader.ReadCountedBytes());

            for (int index = 0; index < principal.Components.Length; index++) {
                principal.Components[index] = StringUtil.GetString(reader.ReadCountedBytes());
            }

            return principal;
        }

        /// <summary>
        /// Fields are read strictly in file order, so any length read wrongly shifts every later
        /// field. A failure while reading either principal is swallowed, and the entry is left for
        /// the filter in ParseCredentialCache to judge.
        /// </summary>
        private static CredentialEntry ReadCredential(ByteBuffer2 reader, bool isVersion3) {
            CredentialEntry entry = new CredentialEntry();

            try {
                entry.Client = ReadPrincipal(reader);
            } catch (Exception) {}

            try {
                entry.Server = ReadPrincipal(reader);
            } catch (Exception) {}

            entry.Key.KeyType = reader.ReadInt16();

            // The third layout has an extra 16-bit field after the key type, which is skipped
            // here.
            if (isVersion3) {
                reader.ReadInt16();
            }

            int keyLength = reader.ReadInt32();
            entry.Key.KeyValue = reader.ReadBytes(keyLength);
            entry.AuthTime = reader.ReadInt32();
            entry.StartTime = reader.ReadInt32();
            entry.EndTime = reader.ReadInt32();
            entry.RenewTill = reader.ReadInt32();
            entry.IsSKey = (reader.ReadByte() != 0);
            entry.TicketFlags = reader.ReadInt32();

            int addressCount = reader.ReadInt32();

            if (addressCount > 0) {
                for (int index = 0; index < addressCount; index++) {
                    // Each address is stored as its raw record: a 2-byte type, a 4-byte length and
                    // the data. The slice length is therefore the data length plus 6, which is 10
                    // bytes for a 4-byte address and 22 for a 16-byte one.
                    int start = reader.Position;
                    reader.ReadInt16();
                    int addressLength = reader.ReadInt32();

                    if (addressLength != 4 && addressLength != 16) { // Ipv4 or Ipv6.
                        throw new OAuthException(202, "Invalid address length");
                    }

                    reader.ReadBytes(addressLength);

                    entry.Addresses.Add(reader.Slice(start, addressLength + 6));
                }
            }

            int authDataCount = reader.ReadInt32();
            int authDataStart = 0;
            int authDataLength;

            if (authDataCount > 0) {
                for (int index = 0; index < authDataCount; index++) {
                    // Auth-data records are stored raw in the same way, with 6 header bytes plus
                    // the data length.
                    authDataStart = reader.Position;
                    reader.ReadInt16();
                    authDataLength = reader.ReadInt32();
                    reader.ReadBytes(authDataLength);
                    entry.AuthData.Add(reader.Slice(authDataStart, authDataLength + 6));
                }
            }

            // A zero or negative length leaves the ticket at whatever CredentialEntry starts with.
            // The non-empty ticket check in ParseCredentialCache then decides whether the entry is
            // kept.
            int ticketLength = reader.ReadInt32();

            if (ticketLength > 0) {
                entry.Ticket = reader.ReadBytes(ticketLength);
            }

            ticketLength = reader.ReadInt32();

            if (ticketLength > 0) {
                entry.SecondTicket = reader.ReadBytes(ticketLength);
            }

            return entry;
        }

        /// <summary>
        /// Copies a ticket obtained from a KDC into the cache-entry shape so it can be serialized.
        /// Addresses and auth data are empty, and the second ticket is an empty byte array.
        /// </summary>
        private CredentialEntry ToCredentialEntry(CachedTicket ticket) {
            CredentialEntry entry = new CredentialEntry();
            entry.Client.NameType = ticket.ClientName.NameType;
            entry.Client.Realm = ticket.ClientRealm;
            entry.Client.Components = ticket.ClientName.Components;
            entry.Server.NameType = ticket.EncryptedPart.ServerName.NameType;
            entry.Server.Realm = ticket.EncryptedPart.ServerRealm;
            entry.Server.Components = ticket.EncryptedPart.ServerName.Components;
            entry.Key = ticket.EncryptedPart.Key;
            entry.AuthTime = ToUnixSeconds(ticket.EncryptedPart.AuthTime);
            entry.StartTime = ToUnixSeconds(ticket.EncryptedPart.StartTime);
            entry.EndTime = ToUnixSeconds(ticket.EncryptedPart.EndTime);
            entry.RenewTill = ToUnixSeconds(ticket.EncryptedPart.RenewTill);
            entry.IsSKey = false;
            entry.TicketFlags = StringUtil.ParseFlags(ticket.EncryptedPart.Flags);

            entry.Addresses = new ObjectList();
            entry.AuthData = new ObjectList();
            entry.Ticket = ticket.TicketBytes;
            entry.SecondTicket = Defaults.EmptyBytes;
            return entry;
        }

        /// <summary>
        /// A blank time gives 0. Otherwise the parsed milliseconds are divided by 1000 with integer
        /// division, so 12,345 ms becomes 12 seconds.
        /// </summary>
        private long ToUnixSeconds(string value) {
            if (StringUtil.IsBlank(value)) {
                return 0L;
            }

            return DateHelper.Parse(value, false).GetMilliseconds() / 1000;
        }

        /// <summary>
        /// Writes a cache holding exactly one credential. The two fixed bytes are the version
        /// field, followed by a zero header length so the header-tag loop reads nothing. The client
        /// is written twice: first as the default principal, then as the credential's client.
        /// </summary>
        private byte[] BuildCredentialCache(CredentialEntry entry) {
            ByteBuffer2 writer = new ByteBuffer2();
            writer.WriteBytes(new byte[2] { 5, 4 });
            writer.WriteInt16(0);

            WritePrincipal(writer, entry.Client);
            WritePrincipal(writer, entry.Client);
            WritePrincipal(writer, entry.Server);
            writer.WriteInt16(entry.Key.KeyType);
            writer.WriteCountedBytes(entry.Key.KeyValue);
            writer.WriteTime(entry.AuthTime);
            writer.WriteTime(entry.StartTime);
            writer.WriteTime(entry.EndTime);
            writer.WriteTime(entry.RenewTill);
            writer.WriteByte(entry.IsSKey ? 1 : 0);
            writer.WriteInt32(entry.TicketFlags);
            // Zero address records and zero auth-data records, matching the empty lists that
            // ToCredentialEntry sets.
            writer.WriteInt32(0);
            writer.WriteInt32(0);
            writer.WriteCountedBytes(entry.Ticket);
            writer.WriteCountedBytes(entry.SecondTicket);
            return writer.ToArray();
        }

        /// <summary>
        /// Writes the mirror image of ReadPrincipal: name type, component count, realm, then each
        /// component as a counted byte string.
        /// </summary>
        private void WritePrincipal(ByteBuffer2 writer, PrincipalName principal) {
            writer.WriteInt32(principal.NameType);
            writer.WriteInt32(principal.Components.Length);

            writer.WriteCountedBytes(StringUtil.GetBytes(principal.Realm));

            for (int index = 0; index < principal.Components.Length; index++) {
                writer.WriteCountedBytes(StringUtil.GetBytes(principal.Components[index]));
            }
        }

        /// <summary>
        /// A name starting with "MEMORY:" carries the cache contents inline, and the rest after the
        /// prefix is decoded. "FILE:" names a path. "DIR:" is rejected. Any other name is tried as
        /// a plain path, and a read failure there gives empty bytes instead of an exception. A read
        /// failure under "FILE:" does propagate.
        /// </summary>
        public static byte[] LoadCacheBytes(string cacheName) {
            if (StringUtil.IsBlank(cacheName)) {
                return Defaults.EmptyBytes;
            }

            if (cacheName.StartsWith("MEMORY:", StringComparison.Ordinal)) {
                return StringUtil.Decode(StringUtil.Substring(cacheName, MemoryCacheType.Length + 1).Trim());
            } else if (cacheName.StartsWith("DIR:", StringComparison.Ordinal)) {
                throw new OAuthException(202, "DIR credential cache type is not supported");
            } else if (cacheName.StartsWith("FILE:", StringComparison.Ordinal)) {
                return CertificateHelper.ReadFile(StringUtil.Substring(cacheName, FileCacheType.Length + 1).Trim());
            }

            try {
                return CertificateHelper.ReadFile(cacheName);
            } catch (Exception) {}

            return Defaults.EmptyBytes;
        }

        /// <summary>
        /// Loading or lookup failures of any kind, including the "DIR:" exception, give false.
        /// </summary>
        public static bool IsTicketValid(string cacheName, string principal, string realm) {
            try {
                return IsTicketValidInBytes(LoadCacheBytes(cacheName), principal, realm);
            } catch (Exception) {}

            return false;
        }

        public static bool IsTicketRenewable(string cacheName, string principal, string realm) {
            try {
                return IsTicketRenewableInBytes(LoadCacheBytes(cacheName), principal, realm);
            } catch (Exception) {}

            return false;
        }

        /// <summary>
        /// Returns null for empty data, for a cache that fails to parse, or when no entry matches.
        /// A blank principal means "use the cache's default principal and its realm", and the realm
        /// argument is then ignored.
        /// </summary>
        private static CredentialEntry FindEntry(byte[] data, string principal, string realm) {
            if (data == null || data.Length == 0) {
                return null;
            }

            try {
                CredentialCacheFile cache = ParseCredentialCache(data);

                if (StringUtil.IsBlank(principal)) {
                    principal = StringUtil.Join(cache.DefaultPrincipal.Components, "/");
                    realm = cache.DefaultPrincipal.Realm;
                }

                int index = FindCredential(cache.Credentials, principal, realm);

                if (index < 0) {
                    return null;
                }

                return cache.Credentials[index];
            } catch (Exception) {}

            return null;
        }

        public static bool IsTicketValidInBytes(byte[] data, string principal, string realm) {
            try {
                CredentialEntry entry = FindEntry(data, principal, realm);

                if (entry == null) {
                    return false;
                }

                // Strict comparison, so with an EndTime of 1000 a ticket is valid at second 999
                // and expired at second 1000.
                return StringUtil.NowSeconds() < entry.EndTime;
            } catch (Exception) {}

            return false;
        }

        public static bool IsTicketRenewableInBytes(byte[] data, string principal, string realm) {
            try {
                CredentialEntry entry = FindEntry(data, principal, realm);

                if (entry == null) {
                    return false;
                }

                // All three conditions must hold: the renewable flag bit is set, a renew-till time
                // is recorded, and that time has not yet passed.
                return (entry.TicketFlags & RenewableFlag) != 0 && entry.RenewTill > 0L && StringUtil.NowSeconds() < entry.RenewTill;
            } catch (Exception) {}

            return false;
        }

        /// <summary>
        /// The security-provider path returns before the busy check, so it runs even while another
        /// exchange holds state.
        /// </summary>
        internal async Task Authenticate() {
            if (useSecurityProvider) {
                AuthenticateWithSecurityProvider();
                return;
            }

            if (state != 0) {
                throw new OAuthException(BusyErrorCode, "Busy performing other action.");
            }

            // With token reuse on, an existing token ends the call without contacting the KDC.
            if (reuseToken && token.Length() > 0) {
                return;
            }

            // Clears all per-exchange buffers and referral data so nothing from an earlier run
            // leaks into this one.
            response.Clear();
            sessionKey.Clear();
            ticketData.Clear();
            token.Clear();
            serviceTicket.Clear();
            salt.Clear();
            serviceSessionKey.Clear();
            kdcIndex = -1;
            referrals.Clear();

            if (StringUtil.IsBlank(GetKdcHost()) && kdcHosts == null) {
                throw new OAuthException(202, "Invalid KDC host");
            }

            // A service realm without a service KDC host, or the reverse, is rejected, because the
            // referral path below needs both.
            if ((serviceRealm.Length() > 0 && serviceKdcHost.Length() == 0) || (serviceRealm.Length() == 0 && serviceKdcHost.Length() > 0)) {
                throw new OAuthException(202, "ServiceRealm and ServiceKDCHost config must be both set or unset");
            }

            Log(1, "Transport Protocol: " + (UseTcp() ? "TCP" : "UDP"), "Info");
            Log(1, "Starting authentication", "Info");
            Log(1, "Authentication Info:\r\n" +
                "\tKDC: " + GetKdcHost() + ":" + GetKdcPort().ToString() + "\r\n" +
                "\tSPN: " + GetSpn() + "\r\n" +
                "\tUser: " + GetUser() + "@" + GetRealm(), "Info");

            if (keytab.Entries.Count > 0) {
                Log(1, "Using Keytab file (version: " + keytab.Version.ToString() + ", entries count: " + keytab.Entries.Count.ToString() + ")", "Info");
            }

            BodyBuilder request = new BodyBuilder();
            // The KDC host, port and user principal are saved here and restored in the finally
            // block, whatever the exchange changed.
            string kdcHost = GetKdcHost();
            int kdcPort = GetKdcPort();
            string userPrincipal = GetUser() + "@" + GetRealm();

            try {
                // A configured credential cache replaces the AS exchange. Otherwise a user name
                // and client realm are required.
                if (credentialCache.Length() > 0) {
                    LoadCredentialCache(credentialCache.GetString());
                    Log(1, "Kerberos Credentials Cache file is set. AS-Req will not be sent.", "Info");
                } else if (userName.Length() <= 0 || clientRealm.Length() <= 0) {
                    throw new OAuthException(InvalidUserErrorCode, "Invalid username.");
                } else {
                    BuildKdcRequest(10, request, true);
                    LogMessage(0, "KRB_AS_REQ", request);

                    state = 1;

                    await SendToKdc(request.ToArray(), kdcHosts);

                    ProcessKdcResponse(response);

                    // When processing the first reply leaves state at 5, the AS request is rebuilt
                    // with the last argument false and sent once more. There is no further retry
                    // after that.
                    if (state == 5) {
                        BuildKdcRequest(10, request, false);
                        LogMessage(0, "KRB_AS_REQ", request);

                        state = 1;

                        await SendToKdc(request.ToArray(), kdcHosts);

                        ProcessKdcResponse(response);
                    }
                }

                string[] hosts = kdcHosts;

                // The TGS loop starts in state 6 when a service KDC host is set, otherwise in
                // state 3, and runs until processing leads to state 4.
                state = serviceKdcHost.Length() > 0 ? 6 : 3;

                while (state != 4) {
                    BuildKdcRequest(12, request, false);
                    LogMessage(0, "KRB_TGS_REQ", request);

                    await SendToKdc(request.ToArray(), hosts);

                    ProcessKdcResponse(response);

                    // In state 6, the next round is sent to the referral's service name, retry
                    // count, KDC hosts and realm. The first realm is kept in homeRealm only once,
                    // so later hops do not overwrite it. The loop stays in 6 while referrals
                    // remain and drops to 3 after the last one.
                    if (state == 6) {
                        await RefreshTickets(false);

                        SetServiceName(GetReferralServiceName());
                        SetMaxRetries(GetReferralMaxRetries());
                        hosts = GetReferralKdcHosts();

                        if (homeRealm.Length() == 0) {
                            homeRealm.CopyFrom(clientRealm);
                        }

                        clientRealm.Assign(GetReferralRealm());
                        state = referrals.Count == 0 ? 3 : 6;
                    } else {
                        state = 4;
                    }
                }

                // The final AP request is built into the same buffer and then copied into token.
                // This is the token checked by the reuse test above.
                BuildApRequest(request, request, false);
                CopyToken(request, token);
                hosts = null;
            } finally {
                // Runs even on failure. It resets state to 0 so later calls are not rejected as
                // busy, clears the reply and restores the saved KDC settings.
                state = 0;
                response.Clear();

                await RefreshTickets(false);

                SetKdcHost(kdcHost);
                SetKdcPort(kdcPort);
                SetUserPrincipal(userPrincipal);
            }

            Log(1, "Authentication complete", "Info");
        }

        /// <summary>
        /// Builds a separate client that shares this client's log and user settings, takes the
        /// service realm as its own realm, and uses the given service name and retry count. When
        /// TCP is in use, its transport is pointed at the service KDC host. Its tickets are
        /// refreshed before it is returned.
        /// </summary>
        internal async Task<KerberosClient2> CreateServiceClient(string serviceName, int maxRetries) {
            KerberosClient2 serviceClient = new KerberosClient2(logLevel, logFile);
            serviceClient.SetUserSettings(GetUserSettings());
            serviceClient.SetRealm(GetServiceRealm());
            serviceClient.SetReferralDepth(GetReferralDepth());
            serviceClient.useUtf8 = true;
            serviceClient.SetServiceName(serviceName);
            serviceClient.SetMaxRetries(maxRetries);
            serviceClient.SetUseTcp(UseTcp());

            if (UseTcp()) {
                serviceClient.transport.SetMode(2);
                serviceClient.transport.SetHost(GetServiceKdcHost());
                serviceClient.transport.SetEnabled(true);
            }

            await serviceClient.RefreshTickets(true);

            return serviceClient;
        }

        /// <summary>
        /// Makes at most two AS attempts. A reply of type 11 stores the ticket, session key,
        /// encryption type and ticket time, then stops. An error with code 25 feeds its pre-auth
        /// hints into the second request through error. Any other error code or reply type throws.
        /// If both attempts end in code 25, cachedTicket is still null when it is handed to
        /// CompleteAsExchange.
        /// </summary>
        internal async Task RequestInitialTicket() {
            PrepareAuthentication();

            await Connect();

            BodyBuilder request = new BodyBuilder();

            KdcErrorResponse error = null;
            CachedTicket cachedTicket = null;
            ResetPreAuthentication();

            for (int attempt = 0; attempt < 2; attempt++) {
                PreauthRequest asRequest = CreateAsRequest(error);
                // The request is encoded once here for logging and encoded again for sending.
                request.SetBytes(Encode(asRequest));

                LogMessage(0, "KRB_AS_REQ", request);
                StoreAsRequest(asRequest);

                state = 1;

                await SendToKdc(Encode(asRequest), kdcHosts);

                int messageType = GetMessageType(response.ToArray());

                if (messageType == 11) {
                    cachedTicket = ParseAsReply(response.ToArray());
                    StoreTicket(cachedTicket);
                    ticketData.SetBytes(cachedTicket.TicketBytes);
                    SetEncryptionType(cachedTicket.EncryptedPart.Key.KeyType);
                    sessionKey.SetBytes(cachedTicket.EncryptedPart.Key.KeyValue);
                    ticketTime = GetTime();
                    break;
                } else if (messageType == KrbErrorMessageType) {
                    LogMessage(1, "KRB_ERROR", response);

                    error = ParseKdcError(response.ToArray());
                    PreAuthDataCollection preAuthData = error.PreAuthData;

                    LogKdcError(error);

                    if (error.ErrorCode == 25) {
                        for (int index = 0; index < preAuthData.Count(); index++) {
                            PreAuthData data = preAuthData.Get(index);

                            // The first listed entry whose encryption type the keytab holds for
                            // the client realm is chosen. Without a keytab, the first entry is
                            // taken. The break exits only the entry loop, so a later pre-auth item
                            // of the same kind can replace the choice.
                            if (data.Type == 11) {
                                for (int entryIndex = 0; entryIndex < data.EtypeInfo.Entries.Count; entryIndex++) {
                                    EncryptionKeyInfo keyInfo = data.EtypeInfo.Entries[entryIndex];

                                    if (keytab.Entries.Count > 0) {
                                        if (!keytab.HasKey(keyInfo.EncryptionType, clientRealm.GetString(), -1)) {
                                            continue;
                                        } else {
                                            SetEncryptionType(keyInfo.EncryptionType);
                                            salt.SetBytes(keyInfo.Salt);
                                        }
                                    } else {
                                        SetEncryptionType(keyInfo.EncryptionType);
                                        salt.SetBytes(keyInfo.Salt);
                                    }

                                    break;
                                }
                            } else if (data.Type == 19) {
                                for (int entryIndex = 0; entryIndex < data.EtypeInfo2.Entries.Count; entryIndex++) {
                                    EncryptionTypeInfo typeInfo = (EncryptionTypeInfo)data.EtypeInfo2.Entries[entryIndex];

                                    if (keytab.Entries.Count > 0) {
                                        if (!keytab.HasKey(typeInfo.EncryptionType, clientRealm.GetString(), -1)) {
                                            continue;
                                        } else {
                                            SetEncryptionType(typeInfo.EncryptionType);
                                            salt.SetBytes(typeInfo.Salt);
                                        }
                                    } else {
                                        SetEncryptionType(typeInfo.EncryptionType);
                                        salt.SetBytes(typeInfo.Salt);
                                    }

                                    break;
                                }

                                // These log lines run after the entry loop whether or not any
                                // entry was picked, so they report whatever encryption type and
                                // salt are current.
                                Log(2, "Encryption type match. Current encryption type is " + GetEncryptionTypeName(encryptionType).ToUpper(CultureInfo.InvariantCulture) + " (" + encryptionType.ToString() + ").", "Verbose");

                                Log(2, "Current salt is \"" + salt?.ToString() + "\".", "Verbose");
                            } else if (data.Type == OAuthPreAuthType) {
                                Log(2, "OAuth is required", "Info");
                                SetOAuthChallenge(data.OAuthInfo.RequestType, data.OAuthInfo.Data);
                            }
                        }
                    } else {
                        string description = GetErrorDescription(error.ErrorCode);
                        throw new OAuthException(KdcErrorCode, description);
                    }
                } else {
                    throw new OAuthException("Invalid response type");
                }
            }

            await CompleteAsExchange(cachedTicket);
        }

        /// <summary>
        /// Runs ObtainTicket up to 1 + maxRetryCount times. With maxRetryCount 2, the checks 0&lt;2
        /// and 1&lt;2 allow retries and 2&lt;2 stops, giving three attempts. Only OAuthException is
        /// caught. On total failure the first error is rethrown, not the last, and a success clears
        /// it.
        /// </summary>
        internal async Task ObtainTicketWithRetry() {
            await Connect();

            int attempt = 0;
            OAuthException firstError = null;

            do {
                try {
                    await ObtainTicket();
                    firstError = null;
                    break;
                } catch (OAuthException ex) {
                    if (firstError == null) {
                        firstError = ex;
                    }
                }
            } while (attempt++ < maxRetryCount);

            if (firstError != null) {
                throw firstError;
            }
        }
    }
}
