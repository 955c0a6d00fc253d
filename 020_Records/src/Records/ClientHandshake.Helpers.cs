/*
 * Helper methods for the client handshake. They turn the pre-master secret and the two hello
 * randoms into a master secret and then into MAC keys, encryption keys and IVs. They compute SSL
 * 3.0-style verify hashes and record MACs, and they build and match TLS 1.3 pre-shared-key
 * binders. They also map protocol versions to five flag methods (A for 768 up to E for 772) and
 * check signature-algorithm and group settings. currentState is shared: its random fields daj and
 * dak must be filled before ProcessPreMasterSecret or ComputeFinishedVerifyData runs, and
 * ProcessPreMasterSecret stores its result in currentState.P. Hex dumps and record traces print
 * only when allowEncryptThenMac or allowOcsp is set.
 */
using System;
using System.IO;
using System.Net;

namespace Records
{
    internal sealed partial class ClientHandshake : IRecordChannel {
        /// <summary>
        /// Builds the hash in the SSL 3.0 nested layout, once with MD5 and once with SHA-1. The
        /// inner pass covers the handshake messages, the sender bytes when not null, the master
        /// secret and the inner pad. The outer pass covers the master secret, the outer pad and the
        /// inner result. A null sender leaves the sender bytes out entirely. The MD5 result is
        /// passed to ChainResultCodes.d ahead of the SHA-1 result.
        /// </summary>
        private byte[] ComputeCertificateVerifyHash(byte[] sender, byte[] masterSecret, byte[] handshakeMessages) {
            ByteBuffer data = new ByteBuffer();
            data.U(handshakeMessages);
            if (sender != null) {
                data.U(sender);
            }

            // The master secret goes after the sender, so moving this append changes the inner
            // hash.
            data.U(masterSecret);

            HmacHelper md5 = new HmacHelper();
            md5.p("MD5");
            md5.r(data.g(), false);
            md5.r(CipherSuite.InnerPad, true);
            byte[] inner = md5.z();
            // h() is called before the outer pass reuses the same md5 instance with fresh inputs.
            md5.h();

            md5.r(masterSecret, false);
            md5.r(CipherSuite.OuterPad, false);
            md5.r(inner, true);

            HmacHelper sha1 = new HmacHelper();
            sha1.p("SHA1");
            sha1.r(data.g(), false);
            // The SHA-1 pass uses the short pad constants instead of InnerPad and OuterPad.
            sha1.r(CipherSuite.InnerPadShort, true);
            inner = sha1.z();
            sha1.h();

            sha1.r(masterSecret, false);
            sha1.r(CipherSuite.OuterPadShort, false);
            sha1.r(inner, true);

            return ChainResultCodes.d(md5.z(), sha1.z());
        }

        /// <summary>
        /// Derives the master secret from the pre-master secret and stores it in currentState.P.
        /// The derivation is the TLS PRF path when currentState.T() is true and the SSL 3.0 path
        /// otherwise. It needs currentState.daj and dak to be set first.
        /// </summary>
        private void ProcessPreMasterSecret(byte[] preMasterSecret) {
            LogHexDump("pre-master-secret", preMasterSecret);

            currentState.P = currentState.T() ? DeriveTls12MasterSecret(preMasterSecret) : this.DeriveSsl3MasterSecret(preMasterSecret);

            // A key log line is written only when keyLogFile is non-empty. It is labelled
            // CLIENT_RANDOM and holds the client random and the new master secret.
            if (keyLogFile.Length > 0)
                WriteKeyLogEntry("CLIENT_RANDOM", currentState.daj, currentState.P);

            LogHexDump("master-secret", currentState.P);
            LogMessage("Master Secret Key generated");
        }

        /// <summary>
        /// When isRenegotiation is set, the seed comes from a session hash over all handshake
        /// messages so far rather than from the two randoms. Both branches pass 48 as the length to
        /// currentState.Y.
        /// </summary>
        private byte[] DeriveTls12MasterSecret(byte[] preMasterSecret) {
            if (isRenegotiation) {
                byte[] sessionHash = EmptyArrays.Bytes;
                LogMessage("Use extended master secret");
                byte[] messages = GetHandshakeMessages();
                // currentState.U over the collected messages replaces the empty array that
                // sessionHash starts with.
                sessionHash = currentState.U(messages);
                byte[] seed = ChainResultCodes.u(ChainResultCodes.o, sessionHash, EmptyArrays.Bytes);
                LogHexDump("calc Session hash, hsMessages", messages);
                LogHexDump("seed", seed);
                return currentState.Y(preMasterSecret, seed, 48);
            }

            byte[] label = ChainResultCodes.y;
            byte[] clientRandomBytes = currentState.daj;
            LogHexDump("client-random", clientRandomBytes);
            byte[] serverRandomBytes = currentState.dak;
            LogHexDump("server-random", serverRandomBytes);
            // The label comes first, then the client random, then the server random; the seed
            // order matters for the derived secret.
            byte[] labelSeed = ChainResultCodes.u(label, clientRandomBytes, serverRandomBytes);
            return currentState.Y(preMasterSecret, labelSeed, 48);
        }

        /// <summary>
        /// The SSL 3.0 path has no label: the seed is the client random followed by the server
        /// random, and 48 is again passed to currentState.Y.
        /// </summary>
        private byte[] DeriveSsl3MasterSecret(byte[] preMasterSecret) {
            byte[] clientRandomBytes = currentState.daj;
            LogHexDump("client-random", clientRandomBytes);
            byte[] serverRandomBytes = currentState.dak;
            LogHexDump("server-random", serverRandomBytes);
            byte[] seed = ChainResultCodes.d(clientRandomBytes, serverRandomBytes);
            return currentState.Y(preMasterSecret, seed, 48);
        }

        /// <summary>
        /// Returns a fresh HelloParameters with version field 769 (named TLS1.0 by GetVersionName)
        /// and the key credentials. When activeContext exists, its dai, R and P values are copied
        /// over. The new random goes to daj for a client and to dak otherwise.
        /// </summary>
        private HelloParameters BuildClientHello2() {
            HelloParameters parameters = new HelloParameters();
            parameters.H = isClient;
            parameters.q = 769;
            parameters.dam = keyCredentials;
            if (activeContext != null) {
                parameters.dai = activeContext.dai;
                parameters.R = activeContext.R;
                parameters.P = activeContext.P;
            }

            // This block runs after the activeContext copy, so a resumable session from
            // authenticationHandler overrides dai and P. That needs allowLegacy to be set and
            // X(hostName) to accept the host.
            if (authenticationHandler != null && authenticationHandler.h()) {
                if (this.allowLegacy && authenticationHandler.X(hostName)) {
                    parameters.dai = authenticationHandler.s();
                    parameters.P = authenticationHandler.l();
                    LogMessage("Resuming previous SSL session.");
                }
            }

            ByteBuffer random = new ByteBuffer();
            // The random starts with Clock.C() divided by 1000, followed by kl(28).
            random.ks(Clock.C() / 1000L);
            random.kl(28);
            if (isClient) {
                parameters.daj = random.g();
            } else {
                parameters.dak = random.g();
            }

            return parameters;
        }

        /// <summary>
        /// Splits a PRF output into per-direction keys. The seed puts the server random before the
        /// client random, unlike master-secret derivation. The label is empty when parameters.O()
        /// is true.
        /// </summary>
        private void DeriveKeyBlock(HelloParameters parameters) {
            byte[] masterSecret = parameters.P;
            CipherSuite suite = parameters.v.W;
            byte[] label = parameters.O() ? EmptyArrays.Bytes : ChainResultCodes.s;
            byte[] seed = ChainResultCodes.d(parameters.dak, parameters.daj);
            // AEAD path: the block is two keys plus two 4-byte implicit IVs, with no MAC keys. For
            // a 16-byte key the block is 2*(16+4)=40 bytes, read as client key, server key, client
            // IV and server IV in that order.
            if (suite.IsAeadCipher()) {
                byte[] keyBlock = parameters.n(masterSecret, label, seed, 2 * (suite.GetKeySize() + 4));
                LogHexDump("Key Block", keyBlock);
                ByteBuffer reader = new ByteBuffer(keyBlock);
                byte[] clientKey = reader.kN(suite.GetKeySize());
                byte[] serverKey = reader.kN(suite.GetKeySize());
                byte[] clientIv = reader.kN(4);
                byte[] serverIv = reader.kN(4);
                parameters.U(clientKey, EmptyArrays.Bytes);
                parameters.A(serverKey, EmptyArrays.Bytes);
                parameters.I(clientIv, serverIv);
                return;
            }
            // Non-AEAD path: a 256-byte block is requested and read in order. The order is client
            // MAC key, server MAC key, client key, server key, then the two IVs, each sized by the
            // suite.
            byte[] block = parameters.n(masterSecret, label, seed, 256);
            LogHexDump("Key Block", block);
            ByteBuffer blockReader = new ByteBuffer(block);
            byte[] clientMacKey = blockReader.kN(suite.GetMacLength());
            LogHexDump("Client MAC Key", clientMacKey);
            byte[] serverMacKey = blockReader.kN(suite.GetMacLength());
            LogHexDump("Server MAC Key", serverMacKey);
            byte[] clientEncryptionKey = blockReader.kN(suite.GetKeySize());
            byte[] serverEncryptionKey = blockReader.kN(suite.GetKeySize());
            // For DES-based suites the keys are run through n again with seed client-then-server
            // and sized by the block size. blockReader is then replaced by a block derived from an
            // empty secret, so the IVs below come from that block rather than the 256-byte one.
            if (suite.IsDesBased()) {
                seed = ChainResultCodes.d(parameters.daj, parameters.dak);
                clientEncryptionKey = parameters.n(clientEncryptionKey, ChainResultCodes.dac, seed, suite.GetBlockSize());
                serverEncryptionKey = parameters.n(serverEncryptionKey, ChainResultCodes.dad, seed, suite.GetBlockSize());
                blockReader = new ByteBuffer(parameters.n(EmptyArrays.Bytes, ChainResultCodes.W, seed, 2 * suite.GetNonceLength()));
            }
            byte[] clientIvBytes = blockReader.kN(suite.GetNonceLength());
            byte[] serverIvBytes = blockReader.kN(suite.GetNonceLength());
            LogHexDump("Client Encryption Key", clientEncryptionKey);
            LogHexDump("Server Encryption Key", serverEncryptionKey);
            LogHexDump("Client IV", clientIvBytes);
            LogHexDump("server IV", serverIvBytes);
            parameters.x(clientMacKey, serverMacKey);
            parameters.U(clientEncryptionKey, clientIvBytes);
            parameters.A(serverEncryptionKey, serverIvBytes);
        }

        /// <summary>
        /// Checks a handshake version against the enabled flags. When flag E is set, a version not
        /// accepted by an earlier branch passes if HelloParameters.i accepts it or it equals 771.
        /// For example, 771 with flag D off but flag E on still returns true through the last
        /// branch.
        /// </summary>
        private bool IsAcceptableVersion(short version) {
            // validate received TLS handshake protocol version method
            if (version == 768 && this.HasCipherFlagA()) return true;
            else if (version == 769 && HasCipherFlagB()) return true;
            else if (version == 770 && HasCipherFlagC()) return true;
            else if (version == 771 && this.HasCipherFlagD()) return true;
            else if (HasCipherFlagE()) {
                // TLS 1.3 is servered by 771, for backward compatibility.
                return HelloParameters.i(version) || version == 771;
            }

            return false;
        }

        /// <summary>
        /// Record-layer check: each of 768 to 772 is accepted only when its own flag is set, and
        /// 772 is allowed here, unlike in IsAcceptableVersion. Any other value returns false.
        /// </summary>
        private bool IsEnabledVersion(short version) {
            // validate received TLS record protocol version method
            if (version == 768 && this.HasCipherFlagA()) return true;
            else if (version == 769 && HasCipherFlagB()) return true;
            else if (version == 770 && HasCipherFlagC()) return true;
            else if (version == 771 && this.HasCipherFlagD()) return true;
            else if (version == 772 && HasCipherFlagE()) return true;
            return false;
        }

        /// <summary>
        /// Encrypts with activeContext.dap and appends the result to output. The whole data array
        /// is used from offset 0.
        /// </summary>
        private void EncryptRecordInto(byte[] data, ByteBuffer output, long sequence, byte contentType) {
            byte[] encrypted = EncryptRecord(this.activeContext.dap, data, 0, data.Length, sequence, contentType);
            output.U(encrypted);
        }

        // Encrypt/MAC a outgoing record.
        private byte[] EncryptRecord(CipherContext2 context, byte[] data, int offset, int length, long sequence, byte contentType) {
            // The branch is chosen by activeContext.T(), not by the context argument.
            if (activeContext.T()) { // AEAD
                // encrypt, no MAC.
                return EncryptTls13Record(context, data, offset, length, sequence, contentType);
            }

            // encrypt + MAC
            return this.EncryptTls12Record(context, data, offset, length, sequence, contentType);
        }

        /// <summary>
        /// Buffer capacity 13 + length fits the sequence number, content type, version from
        /// activeContext.q and length ahead of the data. The whole buffer is handed to
        /// context.W.ComputeMac, whose output is returned.
        /// </summary>
        private byte[] EncryptTls13Record(CipherContext2 context, byte[] data, int offset, int length, long sequence, byte contentType) {
            ByteBuffer record = new ByteBuffer(13 + length);
            record.kP(sequence);
            record.j(contentType);
            record.kk(activeContext.q);
            record.kM(length);
            record.s(data, offset, length);
            return context.W.ComputeMac(record.g());
        }

        /// <summary>
        /// Record MAC in the SSL 3.0 layout. The inner hash covers MAC key, inner pad, sequence,
        /// content type, length and data, with no version field. The outer hash covers MAC key,
        /// outer pad and the inner hash. The initial capacity adds exactly those parts.
        /// </summary>
        private byte[] EncryptTls12Record(CipherContext2 context, byte[] data, int offset, int length, long sequence, byte contentType) {
            CipherSuite suite = context.W;
            byte[] macKey = suite.GetMacKey();
            byte[] innerPad = suite.GetInnerPad();
            ByteBuffer macInput = new ByteBuffer(macKey.Length + 8 + 1 + 2 + length + innerPad.Length);
            macInput.U(macKey);
            macInput.U(innerPad);
            macInput.kP(sequence);
            macInput.j(contentType);
            macInput.kM(length);
            macInput.s(data, offset, length);
            string hashName = suite.GetHashName();
            byte[] innerHash = HmacHelper.q(hashName, macInput.g());
            byte[] outerInput = ChainResultCodes.u(macKey, suite.GetOuterPad(), innerHash);
            return HmacHelper.q(hashName, outerInput);
        }

        /// <summary>
        /// The seed is client random, server random, then the handshake hash, all read from
        /// currentState, and is passed with the label to currentState.F.
        /// </summary>
        private byte[] ComputeFinishedVerifyData(byte[] handshakeHash, string label) {
            byte[] seed = ChainResultCodes.u(currentState.daj, currentState.dak, handshakeHash);
            return currentState.F(seed, label, false);
        }

        /// <summary>
        /// Returns "" for a null certificate. Otherwise it joins pi(), "_" and the upper-cased hash
        /// name, adding "_PSS" when pss is true. For example, hash "sha256" with pss gives pi() +
        /// "_SHA256_PSS".
        /// </summary>
        private string GetCipherSuiteName(CertificateData certificate, string hashName, bool pss) {
            if (certificate == null) return "";
            return certificate.pi() + "_" + hashName.ToUpper(System.Globalization.CultureInfo.InvariantCulture) + (pss ? "_PSS" : "");
        }

        private byte[] GenerateRandomValue() {
            return HmacHelper.wt(32);
        }

        /// <summary>
        /// Zero-fills the array in place; a null buffer throws NullReferenceException.
        /// </summary>
        private void ClearBuffer(byte[] buffer) {
            for (int i = 0; i < buffer.Length; i++) {
                buffer[i] = 0;
            }
        }

        /// <summary>
        /// Does nothing when connectionConfig is null.
        /// </summary>
        private void StoreSessionState(TlsCredentials session) {
            if (connectionConfig != null) {
                connectionConfig.X(session);
            }
        }

        /// <summary>
        /// Returns null when connectionConfig is null, so callers must handle a missing session.
        /// </summary>
        private TlsCredentials LoadSessionState(byte[] sessionId) {
            if (connectionConfig != null) {
                return connectionConfig.s(sessionId);
            }

            return null;
        }

        /// <summary>
        /// Flags D and E both report 771, which matches the backward-compatibility note in
        /// IsAcceptableVersion. Flag A is not consulted, so with only A enabled this throws
        /// TlsException 278.
        /// </summary>
        private short GetLatestVersion() {
            if (this.HasCipherFlagD() || HasCipherFlagE()) {
                return 771;
            } else if (HasCipherFlagC()) {
                return 770;
            } else if (HasCipherFlagB()) {
                return 769;
            } else throw new TlsException(278, "No supported protocol versions enabled");
        }

        /// <summary>
        /// Same mapping as GetLatestVersion but checked from the oldest version upward; it also
        /// ignores flag A and throws when none of B to E is set.
        /// </summary>
        private short GetEarliestVersion() {
            if (HasCipherFlagB()) {
                return 769;
            } else if (HasCipherFlagC()) {
                return 770;
            } else if (this.HasCipherFlagD() || HasCipherFlagE()) {
                return 771;
            }
            throw new TlsException(278, "No supported protocol versions enabled");
        }

        /// <summary>
        /// Values outside 768 to 772 give "Unknown SSL/TLS version" rather than throwing.
        /// </summary>
        private string GetVersionName(short version) {
            switch (version) {
                case 768: return "SSL3.0";
                case 769: return "TLS1.0";
                case 770: return "TLS1.1";
                case 771: return "TLS1.2";
                case 772: return "TLS1.3";
                default: return "Unknown SSL/TLS version";
            }
        }

        // Session Resumption

        private bool CanResumeSession() {
            // The same condition that lets BuildClientHello2 consider a stored session, before the
            // host check.
            return allowLegacy && authenticationHandler != null && authenticationHandler.h();
        }

        /// <summary>
        /// Rebuilds the ClientHello binder for the stored session. A zero array of the suite's MAC
        /// length sits in clientRandom while the hello is built and padded, and is then replaced by
        /// the binder. resumptionContext and resumptionSalt are set only after the binder succeeds.
        /// Any exception is rethrown wrapped in TlsException.
        /// </summary>
        private void UpdatePskBinder() {
            try {
                HelloParameters parameters = new HelloParameters();
                // Version 772 plus the stored suite id, followed by d(), gives the parameters
                // whose v.W supplies the hash and MAC length.
                parameters.q = 772;
                parameters.v.Y(authenticationHandler.O());
                parameters.d();

                CipherSuite suite = parameters.v.W;
                clientRandom = new byte[suite.GetMacLength()];

                sequenceNumber = authenticationHandler.B();

                ByteBuffer hello = BuildClientHello();
                this.PadRecord(hello);

                clientRandom = ComputePskBinder(hello.g(), suite, authenticationHandler.l(), authenticationHandler.g());

                resumptionContext = authenticationHandler.g();
                resumptionSalt = authenticationHandler.l();
            } catch (Exception ex) {
                throw new TlsException(ex);
            }
        }

        /// <summary>
        /// Produces a PSK binder in the TLS 1.3 style. It derives a PSK from the resumption secret
        /// and nonce, and an early secret from a zero salt of MAC length. It then derives a binder
        /// key and a finished key, and computes an HMAC of the truncated hello's hash.
        /// </summary>
        private byte[] ComputePskBinder(byte[] clientHello, CipherSuite suite, byte[] resumptionSecret, byte[] nonce) {
            LogHexDump("CalcPSKBinder ClientHello", clientHello);
            LogHexDump("CalcPSKBinder Cipher", TextHelper.UO(suite.GetCipherName()));
            LogHexDump("CalcPSKBinder ResumptionSecret", resumptionSecret);
            LogHexDump("CalcPSKBinder Nonce", nonce);

            // Drops the last 3 + MAC-length bytes. With a single binder that is the two-byte list
            // length, the one-byte binder length and the binder itself. A hello shorter than that
            // makes the length negative.
            ByteBuffer truncatedHello = new ByteBuffer(clientHello, 0, clientHello.Length - (3 + suite.GetMacLength()));

            byte[] psk = CipherSuite.ComputeTlsPrf(suite.GetHashId(), resumptionSecret, ChainResultCodes.yH, nonce, suite.GetMacLength(), ChainResultCodes.yc);

            byte[] earlySecret = CipherSuite.ComputeHmac(suite.GetHashId(), new byte[suite.GetMacLength()], psk);

            // The context hash here is the hash of empty input, not of the hello.
            byte[] binderKey = CipherSuite.ComputePrf(suite.GetHashId(), earlySecret, ChainResultCodes.yy, HmacHelper.q(suite.GetHashName(), EmptyArrays.Bytes), ChainResultCodes.yc);
            byte[] helloHash = HmacHelper.q(suite.GetHashName(), truncatedHello.g());
            byte[] finishedKey = CipherSuite.ComputeTlsPrf(suite.GetHashId(), binderKey, ChainResultCodes.D, EmptyArrays.Bytes, suite.GetMacLength(), ChainResultCodes.yc);

            HmacHelper hmac = new HmacHelper();
            hmac.L(CipherSuite.GetHmacName(suite.GetHashId()), finishedKey);
            hmac.B(helloHash, true);
            return hmac.vv();
        }

        /// <summary>
        /// Parses a pre_shared_key extension into identities, ticket ages and binders. It then
        /// tries each identity in order and returns the first ticket that decodes, passes the age
        /// check and whose recomputed binder equals the sent one. selectedIndex[0] receives that
        /// index, or -1 when none matches. Every exception, including the count mismatch below,
        /// leaves wrapped in a new TlsException.
        /// </summary>
        private RecordCipherContext SelectPreSharedKey(byte[] extension, byte[] clientHello, int[] selectedIndex) {
            try {
                CertificateCollection identities = new CertificateCollection();
                CertificateCollection ticketAges = new CertificateCollection();
                CertificateCollection binders = new CertificateCollection();
                ByteBuffer reader = new ByteBuffer(extension);

                int remaining = reader.l();
                int identityLength;
                while (remaining > 0) {
                    identityLength = reader.l();
                    identities.Add(reader.kN(identityLength));
                    ticketAges.Add(reader.yX());
                    // Each identity entry uses 2 + identityLength + 4 bytes: a two-byte length
                    // prefix, the identity and a four-byte age. A miscounted length can drive
                    // remaining below zero and end the loop early.
                    remaining -= 2 + identityLength + 4;
                }

                remaining = reader.l();
                int binderLength;
                while (remaining > 0) {
                    binderLength = reader.V();
                    binders.Add(reader.kN(binderLength));
                    // Each binder uses one length byte plus its bytes.
                    remaining -= 1 + binderLength;
                }

                if (!(identities.Count == binders.Count)) {
                    throw new TlsException(276, "Invalid Pre-Shared Key extension");
                }

                int index = 0;
                while (index < identities.Count) {
                    RecordCipherContext ticket = new RecordCipherContext();
                    try {
                        // An identity that ticket.r rejects is skipped rather than failing the
                        // whole extension.
                        ticket.r((byte[])identities[index]);
                    } catch (Exception) {
                        index++;
                        continue;
                    }

                    // Only tickets whose TextHelper.X() minus ticket.B is at most 604800 are
                    // tried; older ones fall through to the next index.
                    if (TextHelper.X() - ticket.B <= 604800L) {
                        HelloParameters parameters = new HelloParameters();
                        parameters.q = 772;
                        parameters.v.Y(ticket.G);
                        parameters.d();

                        CipherSuite suite = parameters.v.W;
                        // Here the nonce is an empty array, whereas UpdatePskBinder passes
                        // authenticationHandler.g().
                        byte[] binder = ComputePskBinder(clientHello, suite, ticket.V, new byte[0]);
                        // find matched PSK
                        if (TextHelper.n(binder, (byte[])binders[index])) {
                            selectedIndex[0] = index;
                            return ticket;
                            //client binder value matched the one in hello retry request or server hello
                        }
                    }

                    index++;
                }
            } catch (Exception ex) {
                throw new TlsException(ex);
            }
            selectedIndex[0] = -1;
            return null;
        }

        /// <summary>
        /// Creates the file when missing, then appends one line. The line is the label, UQ of the
        /// client random and UQ of the secret, separated by spaces and ending in "\n".
        /// FileShare.ReadWrite lets other readers and writers keep the file open.
        /// </summary>
        private void WriteKeyLogEntry(string label, byte[] clientRandomBytes, byte[] secret) {
            if (!File.Exists(keyLogFile)) File.Create(keyLogFile).Close();
            FileStream stream = File.Open(keyLogFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            byte[] line = TextHelper.UO(label + " " + TextHelper.UQ(clientRandomBytes) + " " + TextHelper.UQ(secret) + "\n");
            stream.Write(line, 0, line.Length);
            stream.Close();
        }

        internal static bool IsHostName(string value) {
            if (value == null || value.Length == 0) {
                return false;
            }
            try {
                IPAddress.Parse(value);
                return false;
            } catch {
                return true;
            }
        }

        /// <summary>
        /// Turns a comma-separated "hash-signature" list into code pairs. For example, "SHA256-RSA"
        /// adds {4, 1} and "all-all" adds {255, 255}. Entries with an unknown name or without
        /// exactly one dash are dropped silently, unlike ValidateTls12SignatureAlgorithms, which
        /// throws.
        /// </summary>
        internal static byte[] ParseSignatureAlgorithmList(string value) {
            string[] entries = TextHelper.Q(value, ",", true, true);
            ConnectionSettings result = new ConnectionSettings();
            for (int i = 0; i < entries.Length; i++) {
                string[] parts = TextHelper.Q(entries[i], "-", true, true);
                if (parts.Length == 2) {
                    int hash = -1;
                    int signature = -1;
                    string hashName = parts[0].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
                    string signatureName = parts[1].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
                    if (hashName.Equals("none")) hash = 0;
                    else if (hashName.Equals("md5")) hash = 1;
                    else if (hashName.Equals("sha1")) hash = 2;
                    else if (hashName.Equals("sha224")) hash = 3;
                    else if (hashName.Equals("sha256")) hash = 4;
                    else if (hashName.Equals("sha384")) hash = 5;
                    else if (hashName.Equals("sha512")) hash = 6;
                    else if (hashName.Equals("all")) hash = 255;
                    if (signatureName.Equals("anonymous")) signature = 0;
                    else if (signatureName.Equals("rsa")) signature = 1;
                    else if (signatureName.Equals("dsa")) signature = 2;
                    else if (signatureName.Equals("ecdsa")) signature = 3;
                    else if (signatureName.Equals("all")) signature = 255;
                    // Both codes start at -1, so a pair is added only when both names were
                    // recognised.
                    if (hash >= 0 && signature >= 0) {
                        result.n(new byte[]{(byte)hash, (byte)signature});
                    }
                }
            }
            return result.i();
        }

        /// <summary>
        /// Reads only the high byte of the scheme. For example, 0x0401 gives hash 4, "SHA256".
        /// Codes 0 and 255, and anything unlisted, give "".
        /// </summary>
        internal static string GetHashAlgorithmName(int scheme) {
            int hash = (scheme & 0xFF00) >> 8;
            if (hash == 0) return ""; // anonymous
            else if (hash == 1) return "MD5";
            else if (hash == 2) return "SHA1";
            else if (hash == 3) return "SHA224";
            else if (hash == 4) return "SHA256";
            else if (hash == 5) return "SHA384";
            else if (hash == 6) return "SHA512";
            else if (hash == 255) return ""; // all

            return "";
        }

        /// <summary>
        /// Lists each suite's NameOf on its own indented line, separated by ";". An empty array
        /// yields just the heading and indent.
        /// </summary>
        internal static string DescribeCipherSuites(int[] suites) {
            TextBuffer text = new TextBuffer();
            text.cS("Cipher Suites:\r\n    ");
            for (int i = 0; i < suites.Length; i++) {
                if (i > 0) text.cS(";\r\n    ");
                text.cS(CipherSuite.NameOf(suites[i]));
            }
            return text.l();
        }

        internal static string DescribeSelectedVersion(int version) {
            TextBuffer text = new TextBuffer();
            text.cS("Selected TLS Version: ");
            switch (version) {
                case 771: {
                    text.cS("TLS1.2");
                    break;
                }
                case 770: {
                    text.cS("TLS1.1");
                    break;
                }
                case 769: {
                    text.cS("TLS1.0");
                    break;
                }
                case 768: {
                    text.cS("SSL3.0");
                    break;
                }
                default: {
                    // Masking to 16 bits and casting to short lets HelloParameters.i recognise
                    // values treated as TLS 1.3. Anything else is printed as "Unknown (n)".
                    if (HelloParameters.i((short)(version & 0xFFFF))) {
                        text.cS("TLS1.3");
                    } else {
                        text.cS("Unknown (" + version.ToString() + ")");
                    }
                    break;
                }
            }
            return text.l();
        }

        /// <summary>
        /// Lists versions from newest to oldest, each followed by a space except SSL3.0, so with
        /// flags D and B on the text ends "TLS1.2 TLS1.0 ".
        /// </summary>
        internal string DescribeEnabledVersions() {
            TextBuffer text = new TextBuffer();
            text.cS("Enabling TLS versions: ");
            if (HasCipherFlagE()) text.cS("TLS1.3 ");
            if (this.HasCipherFlagD()) text.cS("TLS1.2 ");
            if (HasCipherFlagC()) text.cS("TLS1.1 ");
            if (HasCipherFlagB()) text.cS("TLS1.0 ");
            if (this.HasCipherFlagA()) text.cS("SSL3.0");
            return text.l();
        }

        internal void LogDebugLine(string text) {
            // Output is gated on allowEncryptThenMac, the same switch LogHexDump uses.
            if (!this.allowEncryptThenMac) return;
            LogMessage("==" + text);
        }

        /// <summary>
        /// Prints 16 bytes per line as upper-case hex pairs, followed by their printable ASCII with
        /// "." for bytes outside 32 to 126. A null data array throws once the gate is open.
        /// </summary>
        internal void LogHexDump(string label, byte[] data) {
            if (!this.allowEncryptThenMac) return;
            string output = "==" + label + "==(" + data.Length.ToString() + " bytes)\r\n";
            string hexDigits = "0123456789ABCDEF";
            string printable = "";

            for (int i = 0; i < data.Length; i++) {
                output = output + hexDigits[(data[i] & 0xff) >> 4].ToString() + hexDigits[data[i] & 0x0f].ToString() + " ";

                if (data[i] < 32 || data[i] > 126) {
                    printable += ".";
                } else {
                    printable += ((char)data[i]).ToString();
                }

                if ((i + 1) % 16 == 0) {
                    output = output + "    " + printable + "\r\n";
                    printable = "";
                }
            }

            // A partial last line is padded with three spaces per missing byte so its ASCII column
            // lines up. For 20 bytes, the 4 leftover bytes get 12 pads.
            if (printable.Length > 0) {
                for (int pad = 0; pad < 16 - printable.Length; pad++)
                    output += "   ";
                output = output + "    " + printable;
            }
            LogMessage(output);
        }

        /// <summary>
        /// Traces one record when allowOcsp is set. Byte 0 of message is taken as the content type,
        /// and for type 22 byte 5 as the handshake type, just after a 5-byte record header. The
        /// printed size is the raw record length when one is given and non-empty, otherwise the
        /// message length.
        /// </summary>
        internal void LogRecord(ByteBuffer message, ByteBuffer rawRecord, bool outgoing) {
            if (!this.allowOcsp) return;
            byte[] messageBytes = message.g();
            byte[] rawBytes = rawRecord != null ? rawRecord.g() : EmptyArrays.Bytes;
            Logger output = new Logger();
            Logger description = new Logger();
            // An empty message throws IndexOutOfRangeException here, and a handshake record
            // shorter than 6 bytes throws at messageBytes[5].
            int contentType = messageBytes[0];
            if (contentType == 22) {
                int handshakeType = messageBytes[5];
                switch (handshakeType) {
                    case 1: {
                        description.s("Handshake Protocol: Client Hello");
                        break;
                    }
                    case 2: {
                        description.s("Handshake Protocol: Server Hello");
                        break;
                    }
                    case 11: {
                        description.s("Handshake Protocol: Certificate");
                        break;
                    }
                    case 12: {
                        description.s("Handshake Protocol: Server Key Exchange");
                        break;
                    }
                    case 13: {
                        description.s("Handshake Protocol: Certificate Request");
                        break;
                    }
                    case 15: {
                        description.s("Handshake Protocol: Certificate Verify");
                        break;
                    }
                    case 14: {
                        description.s("Handshake Protocol: Server Hello Done");
                        break;
                    }
                    case 16: {
                        description.s("Handshake Protocol: Client Key Exchange");
                        break;
                    }
                    case 20: {
                        description.s("Handshake Protocol: Finished");
                        break;
                    }
                    case 0: {
                        description.s("Handshake Protocol: Hello Request");
                        break;
                    }
                    case 4: {
                        description.s("Handshake Protocol: New Session Ticket");
                        break;
                    }
                    case 8: {
                        description.s("Handshake Protocol: Encrypted Extensions");
                        break;
                    }
                    case 5: {
                        description.s("Handshake Protocol: End of Early Data");
                        break;
                    }
                    default: {
                        description.B("Handshake Protocol: Unknown (%d)", new object[] { handshakeType });
                        break;
                    }
                }
            } else if (contentType == 20) description.s("ChangeCipherSpecProtocol: ChangeCipherSpec"); else if (contentType == 21) description.s("Alert"); else if (contentType == 23) description.s("Application Data Protocol: Application Data"); else description.B("Unknown SSL Content Type (%d)", new object[] { contentType });
            output.B("[TLS] %s %s (%d bytes)\r\n", new object[] { outgoing ? "Outgoing" : "Incoming", description.X(), rawBytes.Length != 0 ? rawBytes.Length : messageBytes.Length });
            // With a raw record, both dumps are printed: raw first, then the decrypted message
            // under a separator.
            if (rawRecord != null) {
                output.Ps(rawBytes);
                output.X("\r\n-----Decrypted (%d bytes)-----\r\n", new object[] { messageBytes.Length });
            }
            output.Ps(messageBytes);
            LogMessage(output.X());
        }

        /// <summary>
        /// A public static array of one element, holding 0 until assigned.
        /// </summary>
        public static int[] defaultCipherSuites = new int[1];

        /// <summary>
        /// Returns true only for groups 23, 24, 25, 29 and 30.
        /// </summary>
        public static bool IsEcdhGroup(int group) {
            bool result;
            switch (group) {
                case 23:
                case 24:
                case 25:
                case 29:
                case 30:
                    result = true;
                    break;
                default: {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the trimmed value when every comma-separated entry is one recognised hash name
        /// and one recognised signature name joined by a dash. Null or blank input returns "". The
        /// first bad entry throws TlsException 202 naming that entry.
        /// </summary>
        public static string ValidateTls12SignatureAlgorithms(string value) {
            if (value == null) return "";
            value = value.Trim();
            if (value.Length == 0) return "";
            string[] entries = TextHelper.Q(value, ",", true, false);
            for (int i = 0; i < entries.Length; i++) {
                string[] parts = TextHelper.Q(entries[i], "-", true, false);
                if (parts.Length == 2) {
                    string hashName = parts[0].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
                    string signatureName = parts[1].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
                    if ((hashName.Equals("none") || hashName.Equals("md5") || hashName.Equals("sha1") || hashName.Equals("sha224") || hashName.Equals("sha256") || hashName.Equals("sha384") || hashName.Equals("sha512") || hashName.Equals("all")) && (signatureName.Equals("anonymous") || signatureName.Equals("rsa") || signatureName.Equals("dsa") || signatureName.Equals("ecdsa") || signatureName.Equals("all")))
                    {
                    } else {
                        throw new TlsException(202, "Invalid TLS12SignatureAlgorithms value '" + entries[i] + "'.");
                    }
                } else {
                    throw new TlsException(202, "Invalid TLS12SignatureAlgorithms value '" + entries[i] + "'.");
                }
            }
            return value;
        }

        public static string ValidateTls13SignatureAlgorithms(string value) {
            if (value == null) return "";
            value = value.Trim();
            if (value.Length == 0) return "";
            string[] entries = TextHelper.Q(value, ",", true, false);
            for (int i = 0; i < entries.Length; i++) {
                // Each entry is checked with String.Contains against the comma-joined list of
                // allowed scheme names. The value is returned trimmed, and null or blank gives "".
                if (!("rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448".Contains(entries[i]))) {
                    throw new TlsException(202, "Invalid TLS13SignatureAlgorithms value '" + entries[i] + "'.");
                }
            }
            return value;
        }

        /// <summary>
        /// The tls13 flag picks the wider allowed list with x25519, x448 and the ffdhe groups.
        /// Otherwise only the three secp curves pass. Each entry is checked with String.Contains,
        /// and the first failure throws TlsException 202.
        /// </summary>
        public static string ValidateSupportedGroups(string value, bool tls13) {
            if (value == null) return "";
            value = value.Trim();
            if (value.Length == 0) return "";
            string[] entries = TextHelper.Q(value, ",", true, false);
            string allowed = tls13 ? "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192" : "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";

            for (int i = 0; i < entries.Length; i++) {
                if (!(allowed.Contains(entries[i]))) {
                    throw new TlsException(202, "Invalid TLSSupportedGroups value '" + entries[i] + "'.");
                }
            }
            return value;
        }
    }
}
