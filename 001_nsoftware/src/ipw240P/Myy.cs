/*
 * Builds and checks NTLM authentication tokens for a client or a server, either by handing the
 * work to the system security package through eeu or by writing the negotiate and authenticate
 * messages itself. The main entry, s(authScheme, ...), runs once per handshake leg. An empty token
 * starts a new log and, in the managed path, yields a negotiate message; a non-empty token is
 * parsed as the server challenge and yields an authenticate message. Processing the challenge
 * stores the agreed flags and derives signing and sealing keys in fields, which R(data, count,
 * confidential) later uses to decrypt and verify incoming messages. Static helpers compute the LM,
 * NT and NTLMv2 hashes and responses, and d writes a readable dump of NTLM, SPNEGO and Kerberos
 * tokens to the log.
 */
namespace ipw240P {
    /// <summary>
    /// Holds state for one connection. Fields written while the authenticate message is built are
    /// read afterwards by the unwrap path, so one instance serves one exchange.
    /// </summary>
    internal sealed class Myy : euW {
        /// <summary>
        /// Flag word that drives key derivation and signature checks. It holds the requested flags
        /// once the negotiate message is built. Processing the challenge replaces it with the
        /// server's flags, with OEM cleared under Unicode and TargetInfo added when a target name
        /// is requested.
        /// </summary>
        private int negotiateFlags = 0;
        /// <summary>
        /// Chooses the side. A server gets no managed token from s, and when unwrapping it reads
        /// with the client keys, while a client reads with the server keys.
        /// </summary>
        private bool isServer = false;
        /// <summary>
        /// Set before each system security call and cleared when that call reports status 590610.
        /// </summary>
        private bool sspiComplete = false;
        /// <summary>
        /// RC4 ciphers created lazily from the sealing keys on the first unwrap and then reused for
        /// later messages on the same connection.
        /// </summary>
        private MJo clientSealCipher = null;
        private MJo serverSealCipher = null;
        /// <summary>
        /// Derived in CreateAuthenticateMessage. They stay null when neither Sign nor Seal was
        /// negotiated. The signing keys also stay null when extended session security was not
        /// agreed.
        /// </summary>
        private byte[] clientSigningKey = null;
        private byte[] clientSealingKey = null;
        private byte[] serverSigningKey = null;
        private byte[] serverSealingKey = null;
        /// <summary>
        /// Encoding of the domain, user and workstation strings. It is reset to ASCII for each
        /// negotiate message and switched to UTF-16 when the challenge sets the Unicode flag.
        /// </summary>
        private string charset = "ASCII";
        /// <summary>
        /// Cached identity from the last call to s. Whether user and password are empty also
        /// decides in s() whether the system package is asked for the account name.
        /// </summary>
        private string user = "";
        private string domain = "";
        private string password = "";
        /// <summary>
        /// Set once from the upper-cased local host name while still empty, and sent in both the
        /// negotiate and the authenticate message.
        /// </summary>
        private string workstation = "";
        /// <summary>
        /// Target host. On the server side CreateNegotiateMessage overwrites it with the local host
        /// name.
        /// </summary>
        private string remoteHost = "";
        /// <summary>
        /// Forces the system security package even when explicit credentials are given. It is also
        /// the only switch that enables s(data, count, seal) and the system branch of R.
        /// </summary>
        private bool forceSystemSspi = false;
        private bool extendedProtection = false;
        /// <summary>
        /// When true, NTLMv1 without extended session security reuses the NT response as the LM
        /// response instead of computing one from the LM hash.
        /// </summary>
        private bool lmResponseFromNtlm = true;
        /// <summary>
        /// Handles owned by this instance for the system package. They are released through eeu.t
        /// in m and at the start of each system handshake.
        /// </summary>
        private object credentials = null;
        private object securityContext = null;
        private int sspiFlags = 0;
        /// <summary>
        /// Picks the NTLMv2 branch in CreateAuthenticateMessage; false falls back to NTLMv1.
        /// </summary>
        private bool useNtlmV2 = true;
        /// <summary>
        /// Adds Sign, Seal and ExplicitKeyExchange to the negotiate flags, which leads to signing
        /// and sealing keys once the challenge is processed.
        /// </summary>
        private bool signAndSeal = false;
        /// <summary>
        /// Certificate used for channel bindings. When it is null, no binding pair is added to the
        /// NTLMv2 target information.
        /// </summary>
        private MQT serverCertificate = null;
        /// <summary>
        /// Log for the current handshake. It is replaced when s receives an empty token and is read
        /// through R().
        /// </summary>
        private eaT log = new eaT();
        /// <summary>
        /// Only fixes the side and the two switches; credentials arrive later through s.
        /// </summary>
        public Myy(bool server, bool systemSspi, bool useExtendedProtection) {
            isServer = server;
            forceSystemSspi = systemSspi;
            extendedProtection = useExtendedProtection;
        }
        public string R() {
            return log.Y();
        }
        public void g(bool value) {
            lmResponseFromNtlm = value;
        }
        public void J(MQT certificate) {
            serverCertificate = certificate;
        }
        /// <summary>
        /// Releases the system handles if the object is collected without an explicit call to m.
        /// </summary>
        ~Myy() {
            this.m();
        }
        /// <summary>
        /// Frees the system credentials and context when either is set, then suppresses
        /// finalization so the finalizer does not run this again.
        /// </summary>
        public void m() {
            if (this.IsSystemSspiAvailable() && (credentials != null || securityContext != null)) {
                eeu.t(ref credentials, ref securityContext);
            }
            System.GC.SuppressFinalize((object)this);
        }
        /// <summary>
        /// Both euP checks must pass, and every system-package branch in this class is gated by
        /// this result.
        /// </summary>
        private bool IsSystemSspiAvailable() {
            return !euP.g() && euP.X();
        }
        /// <summary>
        /// Reports whether the token, decoded with euT.P, holds the KerberosOid bytes, judged by a
        /// positive result from euL.V. A token for which euT.JD is true gives false without being
        /// decoded.
        /// </summary>
        public static bool m(string token) {
            if (euT.JD(token)) return false; else return euL.V(euT.P(token), KerberosOid) > 0;
        }
        public static bool F(string token) {
            if (euT.JD(token)) return false; else {
                // Strips an exact, case-sensitive "NTLM " prefix (5 characters) or "Negotiate "
                // prefix (10 characters); any other text is decoded as it stands.
                if (token.StartsWith("NTLM ", System.StringComparison.Ordinal)) token = euT.JC(token, 5); else if (token.StartsWith("Negotiate ", System.StringComparison.Ordinal)) token = euT.JC(token, 10);
                // Fixed 12-byte header that euL.b compares with the decoded token.
                byte[] authenticateSignature = new byte[]{78, 84, 76, 77, 83, 83, 80, 0, 3, 0, 0, 0};
                return euL.b(euT.P(token), authenticateSignature);
            }
        }
        public byte[] s(string authScheme, string userName, string domainName, string userPassword, string host, byte[] token, object schannelContext) {
            // An empty token marks the start of a handshake, so the log covers only the current
            // exchange.
            if (token == null || token.Length == 0) {
                log = new eaT();
            }
            int separator;
            if (domainName.Length == 0) {
                separator = userName.IndexOf("\\", System.StringComparison.Ordinal);
                if (separator > -1) {
                    domainName = euT.Sy(userName, 0, separator);
                    userName = euT.JC(userName, separator + 1);
                }
            }
            // Caches the credentials and host that key derivation and the later s() check read
            // from the fields.
            if (!(userName.Equals(user) && domainName.Equals(domain) && userPassword.Equals(password)) || !host.Equals(remoteHost)) {
                user = userName;
                domain = domainName;
                password = userPassword;
                remoteHost = host;
            }
            int status;
            string systemUser;
            byte[] result;
            if (this.IsSystemSspiAvailable()) {
                // The system package is used when forceSystemSspi is set, when euT.JJ matches the
                // scheme against "Negotiate" or "Kerberos", or when user and password are both
                // empty. Otherwise control falls through to the managed NTLM code below.
                if (!(!euT.JJ("Negotiate", authScheme) && !euT.JJ("Kerberos", authScheme) && (user.Length != 0 || password.Length != 0)) || forceSystemSspi) {
                    // A fresh handshake drops any handles left from the previous one before eeu.f
                    // creates new ones.
                    if (token == null || token.Length == 0) {
                        eeu.t(ref credentials, ref securityContext);
                    }
                    log.aj("Getting authentication token (System SSPI).").aj("\r\n");
                    try {
                        log.aj("Parameters:").aj("\r\n");
                        log.aj("\tauth=\"").aj(authScheme).aj("\", remote host=\"").aj(host).aj("\"");
                        log.aj(", user=\"").aj(userName).aj("\", domain=\"").aj(domainName).aj("\"");
                        // Only the password's length, or the word null, is written to the log.
                        eaT passwordEntry = log.aj(", password(len)=\"");
                        string passwordLength;
                        if (userPassword != null) passwordLength = userPassword.Length.ToString() ?? ""; else passwordLength = "null";
                        passwordEntry.aj(passwordLength).aj("\"");
                        log.aj(", server side=\"").aj((object)isServer).aj("\", credentials=\"").aj(credentials == null ? "null" : credentials.ToString()).aj("\"");
                        log.aj(", security context=\"").aj(securityContext == null ? "null" : securityContext.ToString()).aj("\", schannel context=\"").aj(schannelContext == null ? "null" : schannelContext.ToString()).aj("\"");
                        log.aj(", extended protection=\"").aj((object)extendedProtection).aj("\", flags=\"").aj((object)this.sspiFlags).aj("\"").aj("\r\n");
                        if (token != null && token.Length != 0) {
                            log.aj("Input token - ");
                            d(token, log);
                        }
                        // sspiComplete is set before the call, so only a status of 590610 returned
                        // by reference can clear it.
                        status = 0;
                        sspiComplete = true;
                        // eeu.f updates the handles and the status by reference, and its returned
                        // token replaces the input token.
                        token = eeu.f(authScheme, host, userName, domainName, userPassword, token, isServer, ref credentials, ref securityContext, schannelContext, extendedProtection, this.sspiFlags, log, ref status);
                        if (status == 590610) sspiComplete = false;
                        if (token != null && token.Length != 0) {
                            log.aj("Generated token - ");
                            d(token, log);
                        }
                        // Looks up the account the system context runs as; the result is used only
                        // for the log.
                        systemUser = eeu.Y(securityContext, credentials);
                        if (!euT.JD(systemUser)) {
                            log.aj("\tSystem User: ").aj(systemUser).aj("\r\n");
                        }
                        result = token;
                    } finally {
                        log.aj("Finished getting authentication token (System SSPI).").aj("\r\n");
                    }
                    return result;
                }
            }
            try {
                log.aj("Getting authentication token.").aj("\r\n");
                log.aj("Parameters:").aj("\r\n");
                log.aj("\tprotocol=\"").aj(authScheme).aj("\", user=\"").aj(userName).aj("\"");
                eaT passwordEntry = log.aj(", domain=\"").aj(domainName).aj("\", password(len)=\"");
                string passwordLength;
                if (userPassword != null) passwordLength = userPassword.Length.ToString() ?? ""; else passwordLength = "null";
                passwordEntry.aj(passwordLength).aj("\"");
                log.aj(", server=\"").aj(host).aj("\"");
                log.aj(", server side=\"").aj((object)isServer).aj("\"").aj("\r\n");
                if (token != null && token.Length != 0) {
                    log.aj("Input token - ");
                    d(token, log);
                }
                // Only a client produces managed tokens. No token yields the negotiate message,
                // and any other token is parsed as the server challenge.
                if (!isServer) {
                    byte[] generated = null;
                    if (token == null || token.Length == 0) {
                        log.aj("Generating negotiate data.").aj("\r\n");
                        generated = this.CreateNegotiateMessage();
                    } else {
                        log.aj("Generating authentication data.").aj("\r\n");
                        generated = CreateAuthenticateMessage(token);
                    }
                    log.aj("Generated token - ");
                    d(generated, log);
                    result = generated;
                } else {
                    // A server gets euW.b here, because the managed code does not answer as an
                    // NTLM server.
                    result = euW.b;
                }
            } finally {
                log.aj("Finished getting authentication token.").aj("\r\n");
            }
            return result;
        }
        /// <summary>
        /// Returns the system account name under the same condition that chooses the system path
        /// without a scheme: a forced system package, or no explicit user or password. Otherwise it
        /// returns an empty string.
        /// </summary>
        public string s() {
            if (this.IsSystemSspiAvailable() && (!(user.Length != 0 || password.Length != 0) || forceSystemSspi)) {
                return eeu.Y(securityContext, credentials);
            } else return "";
        }
        /// <summary>
        /// Wrapping is only handed to the system package. With managed NTLM an empty array comes
        /// back, so this path gives no signed or sealed output.
        /// </summary>
        public byte[] s(byte[] data, int count, bool seal) {
            if (this.IsSystemSspiAvailable() && forceSystemSspi) {
                return eeu.Bj(securityContext, seal, data, count);
            } else return new byte[0];
        }
        /// <summary>
        /// Creates the server-to-client RC4 cipher once, and only when a sealing key exists. A
        /// CryptographicException during setup is rethrown as euS.
        /// </summary>
        private void InitServerSealCipher() {
            if (serverSealCipher == null && serverSealingKey != null) {
                try {
                    serverSealCipher = new MJo();
                    serverSealCipher.V("rc4", serverSealingKey, euW.b, true, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
                } catch (System.Security.Cryptography.CryptographicException ex) {
                    throw new euS(ex);
                }
            }
        }
        /// <summary>
        /// Client-to-server counterpart, used when this instance is the server and reads client
        /// traffic.
        /// </summary>
        private void InitClientSealCipher() {
            if (clientSealCipher == null && this.clientSealingKey != null) {
                try {
                    clientSealCipher = new MJo();
                    clientSealCipher.V("rc4", this.clientSealingKey, euW.b, true, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
                } catch (System.Security.Cryptography.CryptographicException ex) {
                    throw new euS(ex);
                }
            }
        }
        /// <summary>
        /// Unwraps one received message. With the forced system package, eeu.BU does the work and
        /// its confidentiality result goes to confidential[0]. Otherwise the first 16 bytes are
        /// taken as the signature, the rest is decrypted, and SignatureMatches checks it. Without a
        /// sealing key the cipher stays null and an empty array is returned.
        /// </summary>
        public byte[] R(byte[] data, int count, bool[] confidential) {
            if (this.IsSystemSspiAvailable() && forceSystemSspi) {
                bool isConfidential = false;
                byte[] unwrapped = eeu.BU(securityContext, data, count, ref isConfidential);
                confidential[0] = isConfidential;
                return unwrapped;
            } else {
                byte[] signature = euT.V(data, 0, 16);
                MJo cipher;
                // Each side reads with its peer's keys: a server decrypts client-to-server data,
                // and a client decrypts server-to-client data.
                if (isServer) {
                    this.InitClientSealCipher();
                    cipher = clientSealCipher;
                } else {
                    this.InitServerSealCipher();
                    cipher = serverSealCipher;
                }
                try {
                    if (cipher != null) {
                        // The payload is decrypted first and the checksum afterwards, both through
                        // the same cipher object, so this order is part of the check.
                        byte[] plain = cipher.V(data, signature.Length, data.Length - signature.Length, false);
                        if (!this.SignatureMatches(signature, plain, cipher, isServer ? clientSigningKey : serverSigningKey)) throw new euS(0, "NTLM message signature is invalid.");
                        return plain;
                    }
                } catch (euS) {
                    throw;
                } catch (System.Exception ex) {
                    throw new euS(ex);
                }
                return new byte[0];
            }
        }
        /// <summary>
        /// Compares the received 16-byte signature with one computed from the decrypted payload.
        /// With extended session security, the checksum is the 8 bytes after the leading int. It is
        /// decrypted only under ExplicitKeyExchange. The expected value is the first 8 bytes of an
        /// HMAC-MD5, keyed by signingKey, over the last four signature bytes followed by the
        /// plaintext. Without extended session security, 12 bytes are decrypted, and bytes 4 to 7
        /// of the result are compared with a CRC-32 of the plaintext.
        /// </summary>
        private bool SignatureMatches(byte[] signature, byte[] plain, MJo cipher, byte[] signingKey) {
            // 524288 is the bit that DescribeFlags names ExtendedSessionSecurity.
            bool extended = (negotiateFlags & 524288) == 524288;
            byte[] checksum = euT.V(signature, 4, extended ? 8 : 12);
            if (!extended || (negotiateFlags & 1073741824) == 1073741824) checksum = cipher.V(checksum, 0, checksum.Length, false);
            byte[] expected;
            if (extended) {
                expected = euT.V(MJo.m("hmacmd5", signingKey, euT.JL(euT.V(signature, 12, 4), plain)), 0, 8);
            } else {
                // Bitwise CRC-32 with the reflected polynomial 0xEDB88320. 0u - (crc & 1) is all
                // ones when the low bit is set and zero otherwise, so the polynomial is XORed in
                // only for odd values. An empty plaintext leaves crc at 0xffffffff, and ~crc then
                // gives four zero bytes.
                uint crc = 0xffffffff;
                foreach (byte b in plain) {
                    crc ^= b;
                    for (int i = 0; i < 8; i++) crc = (crc >> 1) ^ (0xedb88320 & (0u - (crc & 1)));
                }
                expected = System.BitConverter.GetBytes(~crc);
                checksum = euT.V(checksum, 4, 4);
            }
            // A signature whose leading int is not 1 fails before any byte is compared.
            if (System.BitConverter.ToInt32(signature, 0) != 1) return false;
            for (int i = 0; i < expected.Length; i++) if (checksum[i] != expected[i]) return false;
            return true;
        }
        public void k(bool value) {
            useNtlmV2 = value;
        }
        public bool c() {
            return useNtlmV2;
        }
        public void R(bool value) {
            signAndSeal = value;
        }
        public bool o() {
            return signAndSeal;
        }
        /// <summary>
        /// Writes the version block in this order: major, minor, build, three zero bytes, then
        /// NtlmRevision. All the version numbers are zero.
        /// </summary>
        private static void WriteVersion(MHx message) {
            message.V(VersionMajor);
            message.V(VersionMinor);
            message.q(VersionBuild);
            message.k(new byte[3]);
            message.t(NtlmRevision);
        }
        /// <summary>
        /// Encodes the string in the given charset before handing it on, so an empty string
        /// produces no bytes.
        /// </summary>
        private static void WriteOptionalString(MHx message, string value, string encoding, int offset, int[] flags, int flag) {
            WriteOptionalField(message, GetBytes(value, encoding), offset, flags, flag);
        }
        /// <summary>
        /// Writes the field and sets the flag only for non-empty data. An empty domain or
        /// workstation therefore leaves both the descriptor and its supplied bit unset. flags is a
        /// one-element array so that the caller sees the added bit.
        /// </summary>
        private static void WriteOptionalField(MHx message, byte[] data, int offset, int[] flags, int flag) {
            if (data.Length != 0) {
                WriteField(message, data, offset);
                flags[0] |= flag;
            }
        }
        private static void WriteStringField(MHx message, string value, string encoding, int offset) {
            WriteField(message, GetBytes(value, encoding), offset);
        }
        /// <summary>
        /// Fills the descriptor at offset: the data length goes at offset and at offset+2, and TG()
        /// goes at offset+4. TG() is read before k writes the data, so the descriptor records where
        /// the payload starts. Empty data leaves the zero placeholder that the caller wrote.
        /// </summary>
        private static void WriteField(MHx message, byte[] data, int offset) {
            if (data.Length != 0) {
                message.QS(offset, data.Length);
                message.QS(offset + 2, data.Length);
                message.QO(offset + 4, message.TG());
                message.k(data);
            }
        }
        /// <summary>
        /// Builds the client's first message: the header and message type 1, a zero flags word
        /// patched at offset 12 at the end, zero descriptors at offsets 16 and 24, the version
        /// block, and then the optional domain and workstation payloads.
        /// </summary>
        private byte[] CreateNegotiateMessage() {
            MHx message = new MHS();
            message.l("");
            message.hC(1);
            message.hC(0);
            message.hD(0L);
            message.hD(0L);
            charset = "ASCII";
            string hostName = "";
            int[] flags;
            // A failing host-name lookup is ignored and leaves the name empty. For a client, the
            // workstation then stays empty and no workstation field is written.
            try {
                hostName = euI.V();
            } catch (System.Exception) {
            }
            // On the server side the local name is stored as remoteHost instead of as the
            // workstation.
            if (isServer) {
                remoteHost = hostName;
            } else {
                if (!(workstation.Length > 0)) {
                    workstation = NormalizeWorkstation(hostName);
                }
            }
            WriteVersion(message);
            // Requests 56-bit and 128-bit keys, version, extended session security, always-sign,
            // NTLM, request-target, OEM and Unicode. Example: without sign and seal the word is
            // 0xA2088207; adding 16, 32 and 1073741824 gives 0xE2088237. (int)Negotiate56 sets bit
            // 31, so the int value is negative.
            flags = new int[]{(int)Negotiate56 | 536870912 | 33554432 | 524288 | 32768 | 512 | 4 | 2 | 1};
            if (o()) {
                flags[0] = flags[0] | 16 | 32 | 1073741824;
            }
            // negotiateFlags is saved before the domain-supplied (4096) and workstation-supplied
            // (8192) bits are added. Those two bits reach the message but not the stored flags.
            negotiateFlags = flags[0];
            WriteOptionalString(message, domain, charset, 16, flags, 4096);
            WriteOptionalString(message, workstation, charset, 24, flags, 8192);
            // The flags word is written last because WriteOptionalString may still add bits to
            // flags[0].
            message.QO(12, flags[0]);
            return message.m();
        }
        /// <summary>
        /// Parses the server challenge, settles the flags, computes the LM and NT responses and the
        /// session keys, and writes message type 3. It raises euS for a wrong signature, a message
        /// type other than 2, neither Unicode nor OEM set, or neither extended session security nor
        /// NTLM set.
        /// </summary>
        private byte[] CreateAuthenticateMessage(byte[] challenge) {
            MHx reader = new MHS(challenge);
            if (!reader.J().Equals("NTLMSSP")) {
                throw new euS(0, "Could not process server's NTLM authentication token: invalid signature.");
            }
            if (!(reader.z() == 2)) {
                throw new euS(0, "Could not process server's NTLM authentication token: invalid message type.");
            }
            // The target-name descriptor holds a length, a max length (skipped) and an offset. The
            // name itself is read only if RequestTarget is set.
            int targetNameLength = reader.s();
            reader.s();
            int targetNameOffset = reader.z();
            string targetName = "";
            int serverFlags = reader.z();
            // From here on the server's flags replace the requested ones.
            negotiateFlags = serverFlags;
            // With Unicode, the OEM bit is cleared (-3 is ~2) and strings are encoded as UTF-16.
            // Otherwise OEM must be set, and charset stays as the negotiate step left it.
            if ((serverFlags & 1) == 1) {
                negotiateFlags &= -3;
                charset = "utf-16";
            } else if (!((serverFlags & 2) == 2)) {
                throw new euS(0, "Could not process server's NTLM authentication token: no charset negotiated.");
            }
            if ((serverFlags & 524288) != 524288 && !((serverFlags & 512) == 512)) {
                throw new euS(0, "Could not process server's NTLM authentication token: no NTLM version negotiated.");
            }
            // -524289 is ~524288, so this clears the extended-session-security bit whenever the
            // server did not set it.
            if (!((serverFlags & 524288) == 524288)) {
                negotiateFlags &= -524289;
            }
            byte[] serverChallenge, reserved;
            MHx targetInfoReader;
            eaa targetInfo;
            MHx message;
            byte[] ntHash, ntResponse, lmResponse, encryptedSessionKey, sessionKey;
            // A requested target name also turns on the TargetInfo bit (8388608) in
            // negotiateFlags, which later makes the NTLMv2 LM response empty.
            if ((serverFlags & 4) == 4) {
                byte[] targetNameBytes = reader.Qv(targetNameOffset, targetNameLength);
                targetName = GetString(targetNameBytes, charset);
                negotiateFlags |= 8388608;
            }
            // The 8-byte server challenge follows the flags directly, and the 8 reserved bytes
            // after it are read only to advance the reader.
            serverChallenge = reader.hJ(8);
            reserved = reader.hJ(8);
            targetInfoReader = null;
            targetInfo = new eaa();
            // Target information pairs are read until one whose b is 0. That terminating pair is
            // not stored; a fresh MyP() is appended as terminator before the blob is built.
            if ((serverFlags & 8388608) == 8388608) {
                int targetInfoLength = reader.s();
                reader.s();
                int targetInfoOffset = reader.z();
                targetInfoReader = new MHS(reader.Qv(targetInfoOffset, targetInfoLength));
                MyP pair = new MyP(targetInfoReader);
                while (pair.b != 0) {
                    targetInfo.Add((object)pair);
                    pair = new MyP(targetInfoReader);
                }
            }
            // The version fields are read and discarded; they only move the reader forward.
            if ((serverFlags & 33554432) == 33554432) {
                byte majorVersion = reader.k();
                byte minorVersion = reader.k();
                short build = reader.s();
                byte[] versionReserved = reader.hJ(3);
                byte revision = reader.k();
            }
            // Writes the header and type 3, then six zero descriptors. They are for the LM
            // response (12), NT response (20), domain (28), user (36), workstation (44) and
            // session key (52). The flags and the version block follow. WriteField patches the
            // descriptors at the end.
            message = new MHS();
            message.l("");
            message.hC(3);
            message.hD(0L);
            message.hD(0L);
            message.hD(0L);
            message.hD(0L);
            message.hD(0L);
            message.hD(0L);
            message.hC(negotiateFlags);
            WriteVersion(message);
            ntHash = this.GetNtHash();
            ntResponse = null;
            lmResponse = null;
            // Stays euW.b unless a key exchange replaces it with an encrypted random key.
            encryptedSessionKey = euW.b;
            sessionKey = null;
            // NTLMv2 branch. The v2 hash is an HMAC-MD5 keyed by the NT hash over the upper-cased
            // user name followed by the domain as given, in UTF-16.
            if (c()) {
                // An 8-byte client challenge from MJo.kX is used both in the LMv2 response and in
                // the blob.
                byte[] clientChallenge = MJo.kX(8);
                byte[] ntlmV2Hash = MJo.m("hmacmd5", ntHash, GetBytes(user.ToUpper(System.Globalization.CultureInfo.InvariantCulture) + domain, "utf-16"));
                // When TargetInfo is set, the LM response is sent empty. Otherwise it is the
                // 24-byte LMv2 value: a 16-byte HMAC proof followed by the 8-byte client
                // challenge.
                if ((negotiateFlags & 8388608) == 8388608) {
                    lmResponse = new byte[0];
                } else {
                    lmResponse = CreateV2Response(ntlmV2Hash, clientChallenge, serverChallenge);
                }
                // With a server certificate, the channel-binding hash is added as a pair built
                // with 10, ahead of the terminator.
                byte[] channelBindings = this.GetChannelBindingsHash();
                if (channelBindings != null) {
                    targetInfo.Add((object)new MyP(10, channelBindings));
                }
                targetInfo.Add((object)new MyP());
                byte[] blob = CreateBlob(targetInfo, clientChallenge);
                // The NT response is the 16-byte proof followed by the whole blob.
                ntResponse = CreateV2Response(ntlmV2Hash, blob, serverChallenge);
                // 48 covers Sign (16) and Seal (32). Without either, no session key is derived
                // here.
                if ((negotiateFlags & 48) != 0) {
                    // The first HMAC recomputes the proof over the server challenge and the blob.
                    // A second HMAC over that proof gives the base session key.
                    byte[] baseSessionKey = MJo.m("hmacmd5", ntlmV2Hash, euT.JL(serverChallenge, blob));
                    baseSessionKey = MJo.m("hmacmd5", ntlmV2Hash, baseSessionKey);
                    sessionKey = baseSessionKey;
                    // Under ExplicitKeyExchange, a random 16-byte key becomes the session key and
                    // is sent RC4-encrypted under the base key. Otherwise the base key is used
                    // directly and no key is sent.
                    if ((negotiateFlags & 1073741824) == 1073741824) {
                        sessionKey = MJo.kX(16);
                        encryptedSessionKey = this.Rc4Encrypt(baseSessionKey, sessionKey, 0, sessionKey.Length);
                    }
                }
            } else {
                // NTLMv1 with extended session security. The DES response is computed over the MD5
                // of the server challenge followed by an 8-byte client nonce. The LM field carries
                // that nonce followed by 16 zero bytes. DesEncrypt passes 0 and 8 as offset and
                // count, so only the first 8 digest bytes enter the cipher.
                if ((negotiateFlags & 524288) == 524288) {
                    byte[] clientNonce = MJo.kX(8);
                    MHx sessionNonce = new MHS();
                    sessionNonce.k(serverChallenge);
                    sessionNonce.k(clientNonce);
                    ntResponse = CreateDesResponse(ntHash, Md5(sessionNonce.m()));
                    lmResponse = new byte[24];
                    eaJ.F(clientNonce, 0, lmResponse, 0, 8);
                    for (int i = 8; i < 24; i++) {
                        lmResponse[i] = 0;
                    }
                } else {
                    // Plain NTLMv1. The NT response is the DES response to the server challenge.
                    // The LM response is either a copy of it or a response from the LM hash,
                    // depending on lmResponseFromNtlm.
                    ntResponse = CreateDesResponse(ntHash, serverChallenge);
                    if (lmResponseFromNtlm) {
                        lmResponse = ntResponse;
                    } else {
                        byte[] lmHash = GetLmHash(password);
                        lmResponse = CreateDesResponse(lmHash, serverChallenge);
                    }
                }
                if ((negotiateFlags & 48) != 0) {
                    // The v1 base key is MD4 of the NT hash. With extended session security, a
                    // random session key is sent, RC4-encrypted under an HMAC-MD5 of the base key.
                    // That HMAC runs over the server challenge and the first 8 LM-response bytes,
                    // which hold the client nonce. Without extended session security,
                    // GetKeyExchangeKey picks the key from the flags.
                    byte[] sessionBaseKey = Md4(ntHash);
                    if ((negotiateFlags & 524288) == 524288) {
                        byte[] keyExchangeKey = MJo.m("hmacmd5", sessionBaseKey, euT.JL(serverChallenge, euT.V(lmResponse, 0, 8)));
                        sessionKey = MJo.kX(16);
                        encryptedSessionKey = this.Rc4Encrypt(keyExchangeKey, sessionKey, 0, sessionKey.Length);
                    } else {
                        sessionKey = GetKeyExchangeKey(sessionBaseKey, lmResponse, serverChallenge);
                    }
                }
            }
            // Keys are derived only for the functions negotiated, and GetSigningKey gives null
            // unless extended session security is on.
            if ((negotiateFlags & 16) == 16) {
                clientSigningKey = this.GetSigningKey(sessionKey, "Client");
                this.serverSigningKey = this.GetSigningKey(sessionKey, "Server");
            }
            if ((negotiateFlags & 32) == 32) {
                this.clientSealingKey = this.GetSealingKey(sessionKey, "Client");
                serverSealingKey = this.GetSealingKey(sessionKey, "Server");
            }
            // Payloads are appended in the order domain, user, workstation, LM, NT, session key.
            // Each descriptor records its own offset, so this order only affects the layout.
            WriteStringField(message, domain, charset, 28);
            WriteStringField(message, user, charset, 36);
            WriteStringField(message, workstation, charset, 44);
            WriteField(message, lmResponse, 12);
            WriteField(message, ntResponse, 20);
            WriteField(message, encryptedSessionKey, 52);
            return message.m();
        }
        /// <summary>
        /// Builds the application data as the bytes of "tls-server-end-point:" followed by the
        /// SHA-256 of serverCertificate.Ck(). It stores that in a Myk and returns the MD5 of
        /// bindings.V(). Without a certificate it returns null, and no binding pair is sent.
        /// </summary>
        private byte[] GetChannelBindingsHash() {
            if (serverCertificate == null) {
                return null;
            } else {
                byte[] certificateHash = MJo.g("sha256", serverCertificate.Ck());
                byte[] prefix = euT.JP("tls-server-end-point:");
                byte[] applicationData = new byte[prefix.Length + certificateHash.Length];
                eaJ.F(prefix, 0, applicationData, 0, prefix.Length);
                eaJ.F(certificateHash, 0, applicationData, prefix.Length, certificateHash.Length);
                Myk bindings = new Myk();
                bindings.M = applicationData;
                return Md5(bindings.V());
            }
        }
        /// <summary>
        /// Writes the blob in this order: the values 1, 1, 0, 0, a zero int, the 8-byte timestamp,
        /// the client challenge, a zero int, each pair in list order, and a final zero int.
        /// </summary>
        private static byte[] CreateBlob(eaa pairs, byte[] clientChallenge) {
            MHS blob = new MHS();
            blob.t(1);
            blob.t(1);
            blob.t(0);
            blob.t(0);
            blob.hC(0);
            // The time from eaJ.n() is shifted by a fixed offset and multiplied by 10000; d
            // reverses both steps when it logs a timestamp pair. Example: a reading of 0 gives
            // 11644473600000 * 10000 = 116444736000000000.
            long timestamp = eaJ.n();
            timestamp += 11644473600000L;
            timestamp *= 10000L;
            blob.hD(timestamp);
            blob.k(clientChallenge);
            blob.hC(0);
            if (pairs != null) {
                for (int i = 0; i < pairs.Count; i++) {
                    MyP pair = (MyP)pairs[i];
                    blob.k(pair.V());
                }
            }
            blob.hC(0);
            return blob.R();
        }
        /// <summary>
        /// Any lookup or conversion failure is rethrown as euS with the charset name in the
        /// message.
        /// </summary>
        private static byte[] GetBytes(string value, string encoding) {
            try {
                return System.Text.Encoding.GetEncoding(encoding).GetBytes(value);
            } catch (System.Exception ex) {
                throw new euS(ex, 0, "Could not get bytes for charset \"" + encoding + "\".");
            }
        }
        /// <summary>
        /// Decodes the whole array; failures are rethrown as euS naming the charset, like GetBytes.
        /// </summary>
        private static string GetString(byte[] data, string encoding) {
            try {
                return System.Text.Encoding.GetEncoding(encoding).GetString(data, 0, data.Length);
            } catch (System.Exception ex) {
                throw new euS(ex, 0, "Could not get string for charset \"" + encoding + "\".");
            }
        }
        /// <summary>
        /// Chooses the NTLMv1 key exchange key when extended session security is off. With LMKey
        /// (128), the key is built from DES blocks over the first 8 LM-response bytes. With
        /// NonNTSessionKey (4194304), the first 7 LM-hash bytes are followed by zero bytes.
        /// Otherwise the MD4-based base key is returned. The LM hash is recomputed from the
        /// password on each call.
        /// </summary>
        private byte[] GetKeyExchangeKey(byte[] sessionBaseKey, byte[] lmResponse, byte[] serverChallenge) {
            byte[] key = null;
            byte[] lmHash = GetLmHash(password);
            if ((negotiateFlags & 128) == 128) {
                byte[] lmKey = euT.V(lmHash, 0, 7);
                byte[] responsePrefix = euT.V(lmResponse, 0, 8);
                byte[] first = new byte[8];
                DesEncrypt(lmKey, responsePrefix, first, 0);
                byte[] second = new byte[8];
                DesEncrypt(euT.JL(lmKey, new byte[]{189, 189, 189, 189}), responsePrefix, second, 0);
                key = euT.JL(first, second);
            } else {
                if ((negotiateFlags & 4194304) == 4194304) {
                    byte[] lmKey = euT.V(lmHash, 0, 7);
                    key = euT.JL(lmKey, new byte[8]);
                } else {
                    key = sessionBaseKey;
                }
            }
            return key;
        }
        /// <summary>
        /// Signing keys exist only with extended session security. Each is the MD5 over the session
        /// key followed by the client or server magic string. Any side that does not upper-case to
        /// "CLIENT" gets the server key. A null session key gives null.
        /// </summary>
        private byte[] GetSigningKey(byte[] sessionKey, string side) {
            if (sessionKey == null) return null; else {
                byte[] key = null;
                if ((negotiateFlags & 524288) == 524288) {
                    if (side.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("CLIENT")) {
                        key = Md5(euT.JL(sessionKey, euT.JL(ClientSigningMagic)));
                    } else {
                        key = Md5(euT.JL(sessionKey, euT.JL(ServerSigningMagic)));
                    }
                } else {
                    key = null;
                }
                return key;
            }
        }
        /// <summary>
        /// With extended session security, the session key is kept whole for 128-bit, cut to 7
        /// bytes for 56-bit, or cut to 5 bytes otherwise. It is then MD5-hashed with the side's
        /// magic string. Without extended session security, both sides get the same 8-byte key from
        /// the session key's first 8 bytes, with fixed values written into its tail. Example: a
        /// 56-bit key without extended security ends in 160.
        /// </summary>
        private byte[] GetSealingKey(byte[] sessionKey, string side) {
            if (sessionKey == null) return null; else {
                byte[] key = null;
                if ((negotiateFlags & 524288) == 524288) {
                    if ((536870912 & negotiateFlags) == 536870912) {
                        key = sessionKey;
                    } else if ((negotiateFlags & (long)(ulong)Negotiate56) == (long)(ulong)Negotiate56) {
                        key = euT.V(sessionKey, 0, 7);
                    } else {
                        key = euT.V(sessionKey, 0, 5);
                    }
                    if (side.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("CLIENT")) {
                        key = Md5(euT.JL(key, euT.JL(ClientSealingMagic)));
                    } else {
                        key = Md5(euT.JL(key, euT.JL(ServerSealingMagic)));
                    }
                } else if ((negotiateFlags & (long)(ulong)Negotiate56) == (long)(ulong)Negotiate56) {
                    key = euT.V(sessionKey, 0, 8);
                    key[key.Length - 1] = 160;
                } else {
                    key = euT.V(sessionKey, 0, 8);
                    key[5] = 229;
                    key[6] = 56;
                    key[7] = 176;
                }
                return key;
            }
        }
        /// <summary>
        /// Wraps any hashing failure in euS with a message naming MD4.
        /// </summary>
        private static byte[] Md4(byte[] data) {
            try {
                return MJo.g("md4", data);
            } catch (System.Exception ex) {
                throw new euS(ex, 0, "Could not create MD4 hash.");
            }
        }
        /// <summary>
        /// Wraps any hashing failure in euS with a message naming MD5.
        /// </summary>
        private static byte[] Md5(byte[] data) {
            try {
                return MJo.g("md5", data);
            } catch (System.Exception ex) {
                throw new euS(ex, 0, "Could not create MD5 hash.");
            }
        }
        /// <summary>
        /// Creates a new RC4 cipher on each call, so each encryption starts from a fresh key
        /// stream. It is used for the 16-byte session key that is sent encrypted.
        /// </summary>
        private byte[] Rc4Encrypt(byte[] key, byte[] data, int offset, int count) {
            try {
                MJo cipher = new MJo();
                cipher.V("rc4", key, euW.b, false, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
                return cipher.m(data, offset, count, true);
            } catch (System.Exception ex) {
                throw new euS(ex);
            }
        }
        /// <summary>
        /// Spreads the 56 bits of 7 source bytes over 8 bytes, seven bits each, in the high bits.
        /// It then sets the low bit of each byte whose upper seven bits hold an even number of
        /// ones, so every byte ends with odd parity. Example: 0xFF gives key[0] = 0xFE, which has
        /// seven ones and stays as it is; a byte 0x06 would become 0x07.
        /// </summary>
        private static byte[] CreateDesKey(byte[] source) {
            byte[] key = new byte[8];
            key[0] = (byte)(source[0] & 254);
            key[1] = (byte)((source[0] << 7 | (source[1] & 255) >> 1) & 254);
            key[2] = (byte)((source[1] << 6 | (source[2] & 255) >> 2) & 254);
            key[3] = (byte)((source[2] << 5 | (source[3] & 255) >> 3) & 254);
            key[4] = (byte)((source[3] << 4 | (source[4] & 255) >> 4) & 254);
            key[5] = (byte)((source[4] << 3 | (source[5] & 255) >> 5) & 254);
            key[6] = (byte)((source[5] << 2 | (source[6] & 255) >> 6) & 254);
            key[7] = (byte)(source[6] << 1 & 254);
            for (int i = 0; i < key.Length; i++) {
                byte value = key[i];
                bool evenParity = ((value >> 7 ^ value >> 6 ^ value >> 5 ^ value >> 4 ^ value >> 3 ^ value >> 2 ^ value >> 1) & 1) == 0;
                if (evenParity) {
                    key[i] |= 1;
                }
            }
            return key;
        }
        /// <summary>
        /// Encrypts one 8-byte block with DES in ECB mode without padding, into output at offset.
        /// When dgc.fU or dgc.fD returns true for the key, eight zero bytes are written instead and
        /// the cipher is not called.
        /// </summary>
        private static void DesEncrypt(byte[] key, byte[] data, byte[] output, int offset) {
            if (dgc.fU(key) || dgc.fD(key)) {
                for (int i = offset; i < offset + 8; i++) {
                    output[i] = 0;
                }
            } else {
                try {
                    MJo cipher = new MJo();
                    cipher.V("des", key, euW.b, false, System.Security.Cryptography.CipherMode.ECB, System.Security.Cryptography.PaddingMode.None);
                    byte[] encrypted = cipher.m(data, 0, 8, true);
                    eaJ.F(encrypted, 0, output, offset, encrypted.Length);
                } catch (System.Exception ex) {
                    throw new euS(ex, 0, "Could not DES-encrypt data.");
                }
            }
        }
        /// <summary>
        /// Splits a 16-byte hash into parts of 7, 7 and 2 bytes, padding the last part to 7 with
        /// zeros. It DES-encrypts the same 8-byte challenge under each of the three keys, giving 24
        /// bytes.
        /// </summary>
        private static byte[] CreateDesResponse(byte[] hash, byte[] challenge) {
            byte[] response = new byte[24];
            byte[] key1 = euT.V(hash, 0, 7);
            byte[] key2 = euT.V(hash, 7, 7);
            byte[] key3 = new byte[]{hash[14], hash[15], 0, 0, 0, 0, 0};
            DesEncrypt(CreateDesKey(key1), challenge, response, 0);
            DesEncrypt(CreateDesKey(key2), challenge, response, 8);
            DesEncrypt(CreateDesKey(key3), challenge, response, 16);
            return response;
        }
        /// <summary>
        /// The invariant culture keeps the upper-casing independent of the local culture.
        /// </summary>
        private static string NormalizeWorkstation(string name) {
            return name.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// MD4 over the password encoded as UTF-16, which .NET encodes little-endian.
        /// </summary>
        private byte[] GetNtHash() {
            return Md4(GetBytes(password, "utf-16"));
        }
        /// <summary>
        /// Upper-cases the value, encodes it as ASCII, and truncates or zero-pads it to 14 bytes
        /// split into two 7-byte halves. Each half becomes a DES key that encrypts LmMagic, giving
        /// 16 bytes. Example: a 3-character password fills first[0..2], and second stays all zero.
        /// </summary>
        private static byte[] GetLmHash(string value) {
            byte[] bytes = GetBytes(value.ToUpper(System.Globalization.CultureInfo.InvariantCulture), "US-ASCII");
            byte[] first = new byte[7];
            byte[] second = new byte[7];
            int i = 0;
            int limit = System.Math.Min(7, bytes.Length);
            for (; i < limit; i++) {
                first[i] = bytes[i];
            }
            for (; i < 7; i++) {
                first[i] = 0;
            }
            limit = System.Math.Min(14, bytes.Length);
            for (; i < limit; i++) {
                second[i - 7] = bytes[i];
            }
            for (; i < 14; i++) {
                second[i - 7] = 0;
            }
            byte[] hash = new byte[16];
            DesEncrypt(CreateDesKey(first), LmMagic, hash, 0);
            DesEncrypt(CreateDesKey(second), LmMagic, hash, 8);
            return hash;
        }
        /// <summary>
        /// Returns the HMAC-MD5, under key, of the server challenge followed by clientData, with
        /// clientData appended to it. Example: an 8-byte client challenge yields 16 + 8 = 24 bytes.
        /// </summary>
        private static byte[] CreateV2Response(byte[] key, byte[] clientData, byte[] serverChallenge) {
            byte[] data = new byte[serverChallenge.Length + clientData.Length];
            eaJ.F(serverChallenge, 0, data, 0, serverChallenge.Length);
            eaJ.F(clientData, 0, data, serverChallenge.Length, clientData.Length);
            byte[] proof = MJo.m("hmacmd5", key, data);
            byte[] response = new byte[proof.Length + clientData.Length];
            eaJ.F(proof, 0, response, 0, proof.Length);
            eaJ.F(clientData, 0, response, proof.Length, clientData.Length);
            return response;
        }
        /// <summary>
        /// Null or empty data gives an empty string.
        /// </summary>
        private static string ToHex(byte[] data) {
            if (data == null || data.Length == 0) return ""; else return euT.Jk(euT.b(data, false));
        }
        /// <summary>
        /// Writes a readable dump of a token to output. NTLM messages of types 1, 2 and 3 are
        /// parsed field by field, and GSS-API tokens are followed into SPNEGO and Kerberos. Each
        /// non-empty token ends with its raw hex. Parse errors inside each branch are caught and
        /// written to the log rather than thrown.
        /// </summary>
        internal static void d(byte[] token, eaT output) {
            if (output == null) return;
            if (token == null || token.Length == 0) {
                output.aj("Token is empty.").aj("\r\n");
            } else {
                if (euL.b(token, euT.JL(""))) {
                    output.aj("Found NTLM token:").aj("\r\n");
                    output.aj("\tLength: ").aj((object)token.Length).aj("\r\n");
                    try {
                        MHx reader = new MHS(token);
                        string signature = reader.J();
                        int messageType = reader.z();
                        output.aj("\tNTLMSSP Signature: " + signature).aj("\r\n");
                        if (messageType == 2) {
                            output.aj("\tNTLM Message Type: Challenge").aj("\r\n");
                            int targetNameLength = reader.s();
                            int targetNameMax = reader.s();
                            int targetNameOffset = reader.z();
                            int challengeFlags = reader.z();
                            // The Unicode bit (1) in these flags switches the target name to
                            // UTF-16.
                            output.aj("\t").aj(DescribeFlags(challengeFlags)).aj(euW.N);
                            string encoding = "ASCII";
                            if ((challengeFlags & 1) == 1) {
                                encoding = "utf-16";
                            }
                            LogString("Target Name: ", reader, targetNameOffset, targetNameLength, targetNameMax, encoding, output);
                            byte[] challenge = reader.hJ(8);
                            output.aj("\tChallenge: ").aj(euT.Jk(MyN.q(challenge, true))).aj("\r\n");
                            byte[] reserved = reader.hJ(8);
                            output.aj("\tReserved: ").aj(euT.Jk(MyN.q(reserved, true))).aj("\r\n");
                            if ((challengeFlags & 8388608) == 8388608) {
                                int infoLength = reader.s();
                                int infoMax = reader.s();
                                int infoOffset = reader.z();
                                if (infoLength > 0) {
                                    // Reads the shorter of length and max length, the same rule
                                    // that LogString and LogBytes use.
                                    byte[] info = reader.Qv(infoOffset, infoLength < infoMax ? infoLength : infoMax);
                                    output.aj("\tTarget Information: ");
                                    MHx infoReader = new MHS(info);
                                    MyP pair = new MyP(infoReader);
                                    while (pair.b != 0) {
                                        output.aj("Type: ");
                                        switch (pair.b) {
                                        case 1:
                                            output.aj("1 (Server name)");
                                            break;
                                        case 2:
                                            output.aj("2 (Domain name)");
                                            break;
                                        case 3:
                                            output.aj("3 (DNS server name)");
                                            break;
                                        case 4:
                                            output.aj("4 (DNS domain name)");
                                            break;
                                        case 7:
                                            output.aj("7 (Timestamp)");
                                            break;
                                        default:
                                            output.aj((object)pair.b);
                                            break;
                                        }
                                        string value = euT.JX(pair.f, "utf-16");
                                        // For timestamp pairs, the first four bytes of pair.V()
                                        // are skipped. The 8-byte tick value is turned back into
                                        // milliseconds by dividing by 10000 and subtracting the
                                        // offset that CreateBlob adds.
                                        if (pair.b == 7) {
                                            MHx timeReader = new MHS(pair.V());
                                            timeReader.hJ(4);
                                            long time = timeReader.fb() / 10000L;
                                            time -= 11644473600000L;
                                            MHL date = new MHL(time);
                                            value = date.ToString();
                                        }
                                        output.aj(", Data: ").aj(value);
                                        output.aj("\t");
                                        pair = new MyP(infoReader);
                                    }
                                    output.aj("\r\n");
                                }
                            }
                            if ((challengeFlags & 33554432) == 33554432) {
                                LogVersion(reader, output);
                            }
                        } else if (messageType == 1) {
                            output.aj("\tNTLM Message Type: Negotiate").aj("\r\n");
                            int requestFlags = reader.z();
                            output.aj("\t").aj(DescribeFlags(requestFlags)).aj(euW.N);
                            // The domain and workstation descriptors are read only when
                            // reader.TG() exceeds 16.
                            if (reader.TG() > 16) {
                                int domainLength = reader.s();
                                int domainMax = reader.s();
                                int domainOffset = reader.z();
                                // payloadStart tracks the smallest payload offset. The fixed part
                                // of the message ends there, so bytes between the reader and it
                                // can only be the optional version block.
                                int payloadStart = domainOffset;
                                int workstationLength = reader.s();
                                int workstationMax = reader.s();
                                int workstationOffset = reader.z();
                                if (payloadStart > workstationOffset) payloadStart = workstationOffset;
                                // The version is logged when reader.b() is below payloadStart, or
                                // when payloadStart is not positive while reader.h() is positive.
                                if (reader.b() < payloadStart || payloadStart <= 0 && reader.h() > 0) {
                                    LogVersion(reader, output);
                                }
                                // Negotiate strings are decoded as ASCII whatever the flags say.
                                LogString("Supplied Domain", reader, domainOffset, domainLength, domainMax, "ASCII", output);
                                LogString("Supplied Workstation", reader, workstationOffset, workstationLength, workstationMax, "ASCII", output);
                            }
                        } else if (messageType == 3) {
                            output.aj("\tNTLM Message Type: Authenticate").aj("\r\n");
                            int lmLength = reader.s();
                            int lmMax = reader.s();
                            int lmOffset = reader.z();
                            int payloadStart = lmOffset;
                            int ntLength = reader.s();
                            int ntMax = reader.s();
                            int ntOffset = reader.z();
                            if (payloadStart > ntOffset) payloadStart = ntOffset;
                            int domainLength = reader.s();
                            int domainMax = reader.s();
                            int domainOffset = reader.z();
                            if (payloadStart > domainOffset) payloadStart = domainOffset;
                            int userLength = reader.s();
                            int userMax = reader.s();
                            int userOffset = reader.z();
                            if (payloadStart > userOffset) payloadStart = userOffset;
                            int workstationLength = reader.s();
                            int workstationMax = reader.s();
                            int workstationOffset = reader.z();
                            if (payloadStart > workstationOffset) payloadStart = workstationOffset;
                            // The session-key descriptor and the flags are optional here. If they
                            // are absent, keyLength stays 0, so no session key is logged, and
                            // authFlags stays 0, so the strings are read as ASCII.
                            int keyLength = 0;
                            int keyMax = 0;
                            int keyOffset = 0;
                            int authFlags = 0;
                            if (reader.b() < payloadStart || payloadStart <= 0 && reader.h() > 0) {
                                keyLength = reader.s();
                                keyMax = reader.s();
                                keyOffset = reader.z();
                                authFlags = reader.z();
                                output.aj("\t").aj(DescribeFlags(authFlags)).aj(euW.N);
                                // The same payload test is repeated after the key descriptor and
                                // flags, because the version block may still be absent.
                                if (reader.b() < payloadStart || payloadStart <= 0 && reader.h() > 0) {
                                    LogVersion(reader, output);
                                }
                            }
                            string encoding = "ASCII";
                            if ((authFlags & 1) == 1) {
                                encoding = "utf-16";
                            }
                            LogString("Domain Name", reader, domainOffset, domainLength, domainMax, encoding, output);
                            LogString("User", reader, userOffset, userLength, userMax, encoding, output);
                            LogString("Workstation", reader, workstationOffset, workstationLength, workstationMax, encoding, output);
                            LogBytes("LM/LMv2 Response", reader, lmOffset, lmLength, lmMax, output);
                            LogBytes("NTLM/NTLMv2 Response", reader, ntOffset, ntLength, ntMax, output);
                            LogBytes("Session Key", reader, keyOffset, keyLength, keyMax, output);
                        }
                    } catch (System.Exception ex) {
                        output.aj("Log token error: " + euS.R(ex)).aj("\r\n");
                    }
                } else if ((token[0] & 96) == 96) {
                    output.aj("Found GSS-API token:").aj("\r\n");
                    try {
                        MFI element = new MFI(token);
                        element.c();
                        string oid = element.Sk();
                        output.aj("\tOID: ").aj(oid).aj("\r\n");
                        // Only the SPNEGO OID is followed further; any other OID is reported as
                        // unknown.
                        if (oid != null && oid.Equals("1.3.6.1.5.5.2")) {
                            output.aj("\tFound SPNEGO token. ");
                            element = element.z();
                            // 160 is logged as NegTokenInit and 161 as NegTokenTarg; only the init
                            // form is parsed further.
                            if (element.X() == 160) {
                                output.aj("Init token (NegTokenInit):").aj("\r\n");
                                element = element.z();
                                while (!element.P()) {
                                    MFI item = element.z();
                                    // Inside NegTokenInit, element 160 lists the mech types and
                                    // element 162 carries the mech token.
                                    if (item.X() == 160) {
                                        output.aj("\t\tFound mech types: ").aj("\r\n");
                                        item = item.z();
                                        while (!item.P()) {
                                            output.aj("\t\t\t").aj(item.Sk()).aj("\r\n");
                                        }
                                    } else if (item.X() == 162) {
                                        byte[] mechToken = item.Sy();
                                        output.aj("\t\tFound mech token, length is ").aj((object)mechToken.Length).aj(".");
                                        if (mechToken.Length != 0 && (mechToken[0] & 96) == 96) {
                                            MFI mech = new MFI(mechToken);
                                            mech.c();
                                            string mechOid = mech.Sk();
                                            // A mech token with this OID has its type read by
                                            // mech.SU(), and a second SU() result is skipped
                                            // before LogKerberosToken reads the body.
                                            if (mechOid != null && mechOid.Equals("1.2.840.113554.1.2.2")) {
                                                output.aj(" Kerberos ");
                                                int kerberosType = mech.SU();
                                                mech.SU();
                                                if (kerberosType == 1) {
                                                    output.aj("KRB_AP_REQ token:").aj("\r\n");
                                                    LogKerberosToken(mech, output, "\t\t\t");
                                                } else if (kerberosType == 2) {
                                                    output.aj("KRB_AP_REP token:").aj("\r\n");
                                                    LogKerberosToken(mech, output, "\t\t\t");
                                                } else if (kerberosType == 3) {
                                                    output.aj("KRB_ERROR token:").aj("\r\n");
                                                    LogKerberosToken(mech, output, "\t\t\t");
                                                } else {
                                                    output.aj("Unknown type(").aj((object)kerberosType).aj(")").aj("\r\n");
                                                }
                                            } else {
                                                output.aj("\t\tUnknown mech token, OID is ").aj(mechOid).aj("\r\n");
                                            }
                                        } else {
                                            output.aj("\r\n");
                                        }
                                    }
                                }
                            } else if (element.X() == 161) {
                                output.aj("Response token (NegTokenTarg).").aj("\r\n");
                            } else {
                                output.aj("Unknown token type (").aj((object)element.X()).aj(").").aj("\r\n");
                            }
                        } else {
                            output.aj("Unknown token OID.");
                        }
                    } catch (System.Exception ex) {
                        output.aj("Log token error: " + euS.R(ex)).aj("\r\n");
                    }
                } else {
                    output.aj("Unknown token type.").aj("\r\n");
                }
                // Raw hex is appended for each non-empty token, whichever branch parsed it.
                output.aj("\tRaw Data: ").aj(ToHex(token)).aj("\r\n");
            }
        }
        /// <summary>
        /// Reads the version block in the order WriteVersion writes it: major, minor, build, three
        /// skipped bytes, revision. The reader must therefore sit at the block's start.
        /// </summary>
        private static void LogVersion(MHx reader, eaT output) {
            output.aj("\tOS Version: Version ");
            output.aj(reader.k());
            output.aj('.');
            output.aj(reader.k());
            output.aj(" (Build ");
            output.aj((object)reader.s());
            output.aj("); ");
            reader.hJ(3);
            output.aj("NTLM Current Revision ");
            output.aj(reader.k()).aj("\r\n");
        }
        /// <summary>
        /// Reads the shorter of length and maxLength bytes at offset and decodes them in the given
        /// encoding. A length of zero or below logs nothing.
        /// </summary>
        private static void LogString(string label, MHx reader, int offset, int length, int maxLength, string encoding, eaT output) {
            if (length > 0) {
                byte[] data = reader.Qv(offset, length < maxLength ? length : maxLength);
                output.aj("\t" + label + ": ").aj(GetString(data, encoding)).aj("\r\n");
            }
        }
        /// <summary>
        /// Uses the same bounds as LogString but writes the bytes as hex through euT.P with 8.
        /// </summary>
        private static void LogBytes(string label, MHx reader, int offset, int length, int maxLength, eaT output) {
            if (length > 0) {
                byte[] data = reader.Qv(offset, length < maxLength ? length : maxLength);
                output.aj("\t" + label + ": ").aj(euT.Jk(euT.P(8, data, true))).aj("\r\n");
            }
        }
        /// <summary>
        /// Walks the ASN.1 elements of a Kerberos message through MFI: the protocol version, then
        /// the message type. For type 14 it also logs the AP options, the ticket's version, realm
        /// and name parts, and the authenticator's encryption type. Type 30 and other types get
        /// only their type logged. A null token or output logs nothing.
        /// </summary>
        private static void LogKerberosToken(MFI token, eaT output, string indent) {
            if (token == null || output == null) return;
            if (indent == null) indent = "";
            token = token.z();
            token.c();
            MFI item = token.z();
            output.aj(indent).aj("Pvno : ").aj((object)item.SV()).aj("\r\n");
            item = token.z();
            int messageType = item.SV();
            output.aj(indent).aj("NSG Type : ");
            if (messageType == 14) {
                output.aj("AP-REQ (14)").aj("\r\n");
                item = token.z();
                output.aj(indent).aj("APOptions: ");
                byte[] options = item.Sy();
                // Both option bits are read from the fourth byte from the end, so options shorter
                // than 4 bytes are reported as Unknown.
                if (options != null && !(options.Length < 4)) {
                    output.aj("use-session-key(").aj((options[options.Length - 4] & 64) == 64 ? "1" : "0").aj(") ");
                    output.aj("mutual-required(").aj((options[options.Length - 4] & 32) == 32 ? "1" : "0").aj(") ");
                    output.aj(euT.Jk(euT.P(8, options, true))).aj("\r\n");
                } else {
                    output.aj("Unknown").aj("\r\n");
                }
                item = token.z();
                MFI ticket = item.z();
                ticket.c();
                item = ticket.z();
                output.aj(indent).aj("Ticket: ").aj("\r\n");
                output.aj(indent).aj("\tTkt-vno: ").aj((object)item.SV()).aj("\r\n");
                item = ticket.z();
                output.aj(indent).aj("\tRealm: ").aj(euT.JH(item.Sy())).aj("\r\n");
                item = ticket.z();
                item.c();
                // The principal name element holds the name type first, then a sequence of name
                // parts that the loop below logs.
                output.aj(indent).aj("\tPrincipal Name: type(").aj((object)item.z().SV()).aj(")").aj("\r\n");
                item = item.z();
                item.c();
                while (!item.P()) {
                    output.aj(indent).aj("\t\tName: ").aj(euT.JH(item.z().Sy())).aj("\r\n");
                }
                item = token.z();
                item = item.z();
                item.c();
                output.aj(indent).aj("Authenticator Encryption Type: ").aj((object)item.SV()).aj("\r\n");
            } else if (messageType == 30) {
                output.aj("KRB-ERROR (30)").aj("\r\n");
            } else {
                output.aj("Unknown (").aj((object)messageType).aj(")").aj("\r\n");
            }
        }
        /// <summary>
        /// Lists the set flags from bit 31 down, joined by "|", and strips the trailing separator.
        /// Unicode, the last entry, carries none. Example: flags 3 give "Flags: " + euT.JE(3) +
        /// "(OEM|Unicode)".
        /// </summary>
        private static string DescribeFlags(int flags) {
            eaT text = new eaT();
            // Bit 31 is tested through long, so the sign of the int does not change the result.
            if ((flags & (long)(ulong)Negotiate56) != 0L) text.aj("56BitEncryption|");
            if ((flags & 1073741824) != 0) text.aj("ExplicitKeyExchange|");
            if ((flags & 536870912) != 0) text.aj("128BitSessionKey|");
            if ((flags & 268435456) != 0) text.aj("Reserved1|");
            if ((flags & 134217728) != 0) text.aj("Reserved2|");
            if ((flags & 67108864) != 0) text.aj("Reserved3|");
            if ((flags & 33554432) != 0) text.aj("VersionNumber|");
            if ((flags & 16777216) != 0) text.aj("Reserved4|");
            if ((flags & 8388608) != 0) text.aj("TargetInfo|");
            if ((flags & 4194304) != 0) text.aj("NonNTSessionKey|");
            if ((flags & 2097152) != 0) text.aj("Reserved5|");
            if ((flags & 1048576) != 0) text.aj("IdentityLevelToken|");
            if ((flags & 524288) != 0) text.aj("ExtendedSessionSecurity|");
            if ((flags & 262144) != 0) text.aj("Reserved6|");
            if ((flags & 131072) != 0) text.aj("TargetTypeServer|");
            if ((flags & 65536) != 0) text.aj("TargetTypeDomain|");
            if ((flags & 32768) != 0) text.aj("AlwaysSign|");
            if ((flags & 16384) != 0) text.aj("Reserved7|");
            if ((flags & 8192) != 0) text.aj("OEMWorkstationSupplied|");
            if ((flags & 4096) != 0) text.aj("OEMDomainSupplied|");
            if ((flags & 2048) != 0) text.aj("Anonymous|");
            if ((flags & 1024) != 0) text.aj("Reserved9|");
            if ((flags & 512) != 0) text.aj("NTLM|");
            if ((flags & 256) != 0) text.aj("Reserved9|");
            if ((flags & 128) != 0) text.aj("LMKey|");
            if ((flags & 64) != 0) text.aj("Datagram|");
            if ((flags & 32) != 0) text.aj("Seal|");
            if ((flags & 16) != 0) text.aj("Sign|");
            if ((flags & 8) != 0) text.aj("Reserved10|");
            if ((flags & 4) != 0) text.aj("RequestTarget|");
            if ((flags & 2) != 0) text.aj("OEM|");
            if ((flags & 1) != 0) text.aj("Unicode");
            string result = text.Y();
            if (result.EndsWith("|", System.StringComparison.Ordinal)) result = euT.JC(result, result.Length - 1);
            return "Flags: " + euT.JE(flags) + "(" + result + ")";
        }
        /// <summary>
        /// The trailing NUL is part of each magic string and is hashed together with the key.
        /// </summary>
        private static string ClientSigningMagic = "session key to client-to-server signing key magic constant\0";
        private static string ClientSealingMagic = "session key to client-to-server sealing key magic constant\0";
        private static string ServerSigningMagic = "session key to server-to-client signing key magic constant\0";
        private static string ServerSealingMagic = "session key to server-to-client sealing key magic constant\0";
        /// <summary>
        /// Bit 31 of the flag word. The casts to int or long in the flag tests keep it usable with
        /// the signed flags; (int)Negotiate56 equals int.MinValue.
        /// </summary>
        private static uint Negotiate56 = 2147483648u;
        /// <summary>
        /// Zero version numbers are sent in each negotiate and authenticate message, together with
        /// NtlmRevision 15.
        /// </summary>
        private static byte VersionMajor = 0;
        private static byte VersionMinor = 0;
        private static int VersionBuild = 0;
        private static int NtlmRevision = 15;
        /// <summary>
        /// Eight-byte block that GetLmHash encrypts under each password half.
        /// </summary>
        private static byte[] LmMagic = new byte[]{75, 71, 83, 33, 64, 35, 36, 37};
        /// <summary>
        /// Byte sequence that m(string) looks for in a decoded token.
        /// </summary>
        private static byte[] KerberosOid = new byte[]{42, 134, 72, 134, 247, 18, 1, 2, 2};
    }
}
