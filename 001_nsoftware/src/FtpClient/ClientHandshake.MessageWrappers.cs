/*
 * Builds handshake messages, parses received extensions, processes the RSA, DH and ECDH forms of
 * ClientKeyExchange, and runs the TLS 1.3 key schedule over two VersionPolicy objects.
 * currentContext holds the state of one handshake. DeriveHandshakeSecrets fills currentContext
 * from the key share and the transcript in handshakeBuffer, then hands the result to context.
 * DeriveTls13TrafficKeys later reads the master secret back from context, so it must run after
 * DeriveHandshakeSecrets. BuildClientHello generates key shares once, caches them in keyShares and
 * groupIds, and reuses them. Most async methods only start a nested state machine type, and that
 * type holds the real work.
 */
using System;

namespace FtpClient {

    internal partial class ClientHandshake : ISocketClient {

        /// <summary>
        /// Codes carried by the OAuthException instances thrown below: 276 for malformed or
        /// inconsistent packet fields, and 278 for refused cases such as fixed-key DH/ECDH
        /// certificates.
        /// </summary>
        public const int ErrorCodeInvalidPacket = 276;
        public const int ErrorCodeHandshake = 278;

        /// <summary>
        /// Its only use here is as the argument to CryptoUtil._dMd when an RSA pre-master secret
        /// fails the decrypt or version check in ProcessRsaClientKeyExchange.
        /// </summary>
        public const int MaskHashAlgorithm = 48;

        /// <summary>
        /// BuildClientHello adds this to the supported-versions list when HasHashAlgorithmMask() is
        /// true.
        /// </summary>
        public const int MaskKeyExchange = 0x0300;

        /// <summary>
        /// When Defaults._OaD is set, BuildClientHello skips any configured group name that is not
        /// a substring of this string. For example, ffdhe_2048 passes, and a name absent from it is
        /// never offered.
        /// </summary>
        public const string DefaultKeyShareGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";

        /// <summary>
        /// Long-lived state. DeriveHandshakeSecrets assigns currentContext here when this is null
        /// and otherwise merges into it via _PZb. DeriveTls13TrafficKeys reads the master secret
        /// from it and writes the application keys into it.
        /// </summary>
        private VersionPolicy context;
        /// <summary>
        /// Per-handshake state that hello building, key-exchange processing and
        /// DeriveHandshakeSecrets read and fill.
        /// </summary>
        private VersionPolicy currentContext;

        /// <summary>
        /// Transcript bytes. DeriveHandshakeSecrets hashes their contents into h2, so the buffer
        /// must already hold the hello messages when that method runs.
        /// </summary>
        private ByteBuffer2 handshakeBuffer;

        /// <summary>
        /// Certificate whose EC parameters ProcessEcdhClientKeyExchange loads into the key share
        /// for suite key-exchange ids 13 and 14.
        /// </summary>
        private StoredCertificate certificateInfo;

        /// <summary>
        /// Resumption source for BuildClientHello: _JlB supplies the ticket identity, and _thh must
        /// be true for the PSK extension to be sent.
        /// </summary>
        private SessionState keyExchange;

        /// <summary>
        /// When true, DeriveHandshakeSecrets derives the PSK from resumptionSecret and keyBlock
        /// instead of using the zero-filled array.
        /// </summary>
        private bool handshakeDone;
        private string serverName;
        /// <summary>
        /// Gates only the extra raw dump of the transcript bytes in DeriveHandshakeSecrets; the
        /// other LogHexDump calls here run regardless of it.
        /// </summary>
        private bool DebugEnabled;
        /// <summary>
        /// Written after the ticket bytes as the identity's timestamp field in the PSK extension.
        /// </summary>
        private long pskTicketTimestamp;
        /// <summary>
        /// When true, DeriveHandshakeSecrets also derives the client early traffic secret, key and
        /// IV.
        /// </summary>
        private bool earlyDataEnabled;
        /// <summary>
        /// Set by ParseExtensions when extension 23 arrives and extensionFlags._JAG is on.
        /// </summary>
        private bool extendedMasterSecret;
        /// <summary>
        /// Its _R5G bytes are hashed to form the context for the client early traffic secret.
        /// </summary>
        private ClientHelloMessage cipherSuite;
        /// <summary>
        /// Enables extension 57 in BuildClientHello, but only together with a non-null
        /// applicationSettings.
        /// </summary>
        private bool alpnEnabled;
        /// <summary>
        /// Client and server handshake traffic secrets from DeriveHandshakeSecrets. The handshake
        /// keys, IVs and finished keys are expanded from them.
        /// </summary>
        private byte[] clientHandshakeTrafficSecret;
        private byte[] serverHandshakeTrafficSecret;
        /// <summary>
        /// DeriveTls13TrafficKeys stores the client and server application traffic secrets here
        /// (they are logged as the traffic secrets) and expands the application keys and IVs from
        /// them.
        /// </summary>
        private byte[] clientFinished;
        private byte[] serverFinished;

        /// <summary>
        /// Body of extension 57 when alpnEnabled is set.
        /// </summary>
        private byte[] applicationSettings;

        /// <summary>
        /// A non-blank value is encoded into the ClientHello through _u4H.
        /// </summary>
        private string applicationProtocol;
        /// <summary>
        /// Comma-joined protocol names collected from received ALPN extensions. ParseExtensions
        /// appends to it and never clears it, and it reads .Length first, so the field must be
        /// non-null before parsing.
        /// </summary>
        private string alpnProtocols;

        /// <summary>
        /// In this file only its length matters: a non-empty value turns on every WriteKeyLogEntry
        /// call for the derived secrets.
        /// </summary>
        private string caFile;

        /// <summary>
        /// Its _JAG flag both adds extension 23 to the ClientHello and lets an incoming extension
        /// 23 set extendedMasterSecret.
        /// </summary>
        private ExtensionFlags extensionFlags;

        /// <summary>
        /// BuildServerHello writes these as a length-prefixed list, and BuildClientHello hands them
        /// to ClientHelloMessage._Z6C.
        /// </summary>
        private int[] preferredGroups;
        /// <summary>
        /// Encoded into the ClientHello through _1AF.
        /// </summary>
        private string protocolVersions;
        /// <summary>
        /// Full comma list of group names to advertise. Every name that survives the Defaults._OaD
        /// filter becomes a groupIds entry.
        /// </summary>
        private string keyShareGroupNames;

        /// <summary>
        /// Names for which a key share is actually generated. It is tested with string Contains, so
        /// a substring match is enough.
        /// </summary>
        private string keyShareGroupsLite;

        /// <summary>
        /// Cached across BuildClientHello calls. They are rebuilt only while one of them is empty,
        /// so a later hello reuses the same generated key shares.
        /// </summary>
        private CredentialTypes.ObjectList keyShares;
        private CredentialTypes.ObjectList groupIds;

        // PSK
        private byte[] emptyBytes;
        /// <summary>
        /// Inputs to the PSK expansion with the "resumption" label, used when handshakeDone is
        /// true.
        /// </summary>
        private byte[] resumptionSecret;
        private byte[] keyBlock;

        /// <summary>
        /// Parses the comma list with _ssF, maps each name to an id with _ZsC, and keeps only ids
        /// that fit the certificate's key algorithm. With no certificate the algorithm is 0 and the
        /// result is empty. An RSA key (1) keeps 0x0804 to 0x0806, while ECDSA (3) and EdDSA (4)
        /// keep only the id matching the curve index _cue. Example: an ECDSA certificate with _cue
        /// 1 and names mapping to 0x0403 and 0x0503 yields just 0x0503. Input order and duplicates
        /// are kept.
        /// </summary>
        static CredentialTypes.ObjectList FilterGroupsForKeyExchange(StoredCertificate certificate, string groupNames) {
            string[] list = StringUtil._ssF(groupNames, ",", true, false);
            int[] suiteIDs = new int[list.Length];

            for (int i = 0; i < list.Length; i++) {
                 suiteIDs[i] = TlsConstants._ZsC(list[i]);
            }

            CredentialTypes.ObjectList keyExchangeGroups = new CredentialTypes.ObjectList();

            int certKeyType = 0;

            if (certificate != null) {
                certKeyType = certificate.GetKeyAlgorithmId();
            }

            if (certKeyType == 1) {
                // RSA
                foreach (int suiteID in suiteIDs) {
                    if (suiteID == 0x0804 || suiteID == 0x0805 || suiteID == 0x0806) {
                        keyExchangeGroups.Add(suiteID);
                    }
                }
            } else if (certKeyType == 3) {
                // ECDSA
                int ecPoint = ((EcdsaParams)CertificateHelper._qE(certificate))._cue;

                foreach (int suiteID in suiteIDs) {
                    // Each curve index admits exactly one id, and indexes other than 0 to 2 add
                    // nothing.
                    if (ecPoint == 0 && suiteID == 0x0403) {
                        keyExchangeGroups.Add(suiteID);
                    } else if (ecPoint == 1 && suiteID == 0x0503) {
                        keyExchangeGroups.Add(suiteID);
                    } else if (ecPoint == 2 && suiteID == 0x0603) {
                        keyExchangeGroups.Add(suiteID);
                    }
                }
            } else if (certKeyType == 4) {
                // EdDSA
                int ecPoint = ((EcdsaParams)CertificateHelper._cOf(certificate))._cue;

                foreach (int suiteID in suiteIDs) {
                    // The EdDSA index is read through _cOf rather than _qE; any index other than 3
                    // or 4 leaves the list empty.
                    if (ecPoint == 3 && suiteID == 0x0807) {
                        keyExchangeGroups.Add(suiteID);
                    } else if (ecPoint == 4 && suiteID == 0x0808) {
                        keyExchangeGroups.Add(suiteID);
                    }
                }
            }

            return keyExchangeGroups;
        }

        /// <summary>
        /// Derives the application-phase secrets from the master secret in context._fSi and a hash
        /// of the transcript. DeriveHandshakeSecrets must therefore have published its state into
        /// context first. ks_isServer only selects which cipher-suite object _QMB returns; the same
        /// expansions then fill the client and server key and IV fields on context.
        /// </summary>
        private void DeriveTls13TrafficKeys(bool ks_isServer) {
            // The full transcript up to this point is hashed with context._zmE, so these secrets
            // bind to every message seen so far.
            byte[] h23 = GetHandshakeMessageBytes();
            LogHexDump("data for h4, hsMessages", h23);
            byte[] h4 = context._zmE(h23);
            LogHexDump("h4", h4);
            CipherSuiteNames sh = context._QMB(ks_isServer);

            // Client secret from the master secret, label _deH and the transcript hash h4. The
            // same call with _wxH and _rKG gives the server and exporter secrets.
            clientFinished = CipherSuiteNames._Ish(sh._oui(), context._fSi, TlsConstants._deH, h4, TlsConstants._8mc);

            // Key-log lines are keyed by context._pYC, the value both hello builders write right
            // after the version.
            if (caFile.Length > 0) {
                WriteKeyLogEntry("CLIENT_TRAFFIC_SECRET_0", context._pYC, clientFinished);
            }
            LogHexDump("context.Tls13_ClientTrafficSecret", clientFinished);

            serverFinished = CipherSuiteNames._Ish(sh._oui(), context._fSi, TlsConstants._wxH, h4, TlsConstants._8mc);

            if (caFile.Length > 0) {
                WriteKeyLogEntry("SERVER_TRAFFIC_SECRET_0", context._pYC, serverFinished);
            }
            LogHexDump("context.Tls13_ServerTrafficSecret", serverFinished);

            context._4TG = CipherSuiteNames._Ish(sh._oui(), context._fSi, TlsConstants._rKG, h4, TlsConstants._8mc);

            if (caFile.Length > 0) {
                WriteKeyLogEntry("EXPORTER_SECRET", context._pYC, context._4TG);
            }
            LogHexDump("context.Tls13_ExportSecret", context._4TG);

            // Each key and IV is an expansion of its secret with the "key" or "iv" label and
            // Defaults.Standard as context. Key lengths come from _1D() and IV lengths from
            // _2sC().
            context._5FC = CipherSuiteNames._g6(sh._oui(), clientFinished, StringUtil._1Xg("key"), Defaults.Standard, sh._1D(), TlsConstants._8mc);
            LogHexDump("context.Tls13_ClientTrafficKey", context._5FC);

            context._I5H = CipherSuiteNames._g6(sh._oui(), clientFinished, StringUtil._1Xg("iv"), Defaults.Standard, sh._2sC(), TlsConstants._8mc);
            LogHexDump("context.Tls13_ClientTrafficIV", context._I5H);

            // The server key and IV come from serverFinished, so the two directions are expanded
            // from different secrets.
            context._ox = CipherSuiteNames._g6(sh._oui(), serverFinished, StringUtil._1Xg("key"), Defaults.Standard, sh._1D(), TlsConstants._8mc);
            LogHexDump("context.Tls13_ServerTrafficKey", context._ox);

            context._wCe = CipherSuiteNames._g6(sh._oui(), serverFinished, StringUtil._1Xg("iv"), Defaults.Standard, sh._2sC(), TlsConstants._8mc);
            LogHexDump("context.Tls13_ServerTrafficIV", context._wCe);
        }

        /// <summary>
        /// Starts ParseRecordStateMachine; the body that runs is the state machine type named in
        /// the attribute. Every async method below has this shape. A default struct gets a fresh
        /// AsyncTaskMethodBuilder, a reference to this instance, its inputs, and state -1 for not
        /// yet started. Start then runs it synchronously up to its first incomplete await, and the
        /// builder's Task is returned. Exceptions thrown in the body surface through that Task, not
        /// from this call.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.ParseRecordStateMachine))]
        private System.Threading.Tasks.Task WriteRecordAsync(ByteBuffer2 buffer, int length)
        {
            ClientHandshake.ParseRecordStateMachine stateMachine = default(ClientHandshake.ParseRecordStateMachine);
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.Input = buffer;
            // length becomes the machine's Remaining count.
            stateMachine.Remaining = length;
            stateMachine.State = -1;
            stateMachine.Builder.Start<ClientHandshake.ParseRecordStateMachine>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// Starts ReadHandshakeBufferStateMachine with data as its input; the returned Task covers
        /// the whole operation.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.ReadHandshakeBufferStateMachine))]
        public System.Threading.Tasks.Task SendDataAsync(byte[] data)
        {
            ClientHandshake.ReadHandshakeBufferStateMachine stateMachine = default(ClientHandshake.ReadHandshakeBufferStateMachine);
            stateMachine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.client = this;
            stateMachine.input = data;
            stateMachine.state = -1;
            stateMachine.builder.Start<ClientHandshake.ReadHandshakeBufferStateMachine>(ref stateMachine);
            return stateMachine.builder.Task;
        }

        /// <summary>
        /// Starts HandshakeMessageStateMachine over message.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.HandshakeMessageStateMachine))]
        public System.Threading.Tasks.Task SendMessageAsync(ByteBuffer2 message)
        {
            ClientHandshake.HandshakeMessageStateMachine stateMachine = default(ClientHandshake.HandshakeMessageStateMachine);
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.Buffer = message;
            stateMachine.State = -1;
            stateMachine.Builder.Start<ClientHandshake.HandshakeMessageStateMachine>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// Starts RenegotiateAsync with only the owner and the initial state set.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.RenegotiateAsync))]
        private System.Threading.Tasks.Task ReadRecordAsync(ByteBuffer2 buffer, int length)
        {
            ClientHandshake.RenegotiateAsync stateMachine = default(ClientHandshake.RenegotiateAsync);
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start<ClientHandshake.RenegotiateAsync>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// Starts ClientHelloStateMachine with buffer as its Reader.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.ClientHelloStateMachine))]
        private System.Threading.Tasks.Task ReadMessageAsync(ByteBuffer2 buffer, int length)
        {
            ClientHandshake.ClientHelloStateMachine stateMachine = default(ClientHandshake.ClientHelloStateMachine);
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.Reader = buffer;
            stateMachine.State = -1;
            stateMachine.Builder.Start<ClientHandshake.ClientHelloStateMachine>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// Starts CertificateListReaderStateMachine; length is stored as its _entryIndex.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.CertificateListReaderStateMachine))]
        private System.Threading.Tasks.Task ProcessExtensionsAsync(ByteBuffer2 buffer, int length)
        {
            ClientHandshake.CertificateListReaderStateMachine stateMachine = default(ClientHandshake.CertificateListReaderStateMachine);
            stateMachine._builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine._handshake = this;
            stateMachine._reader = buffer;
            stateMachine._entryIndex = length;
            stateMachine._state = -1;
            stateMachine._builder.Start<ClientHandshake.CertificateListReaderStateMachine>(ref stateMachine);
            return stateMachine._builder.Task;
        }

        /// <summary>
        /// Starts HelloRetryRequestSender carrying identity, selectedGroup and keyGroup.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.HelloRetryRequestSender))]
        private System.Threading.Tasks.Task ProcessFinishedAsync(VersionPolicy identity, int selectedGroup, int keyGroup)
        {
            ClientHandshake.HelloRetryRequestSender stateMachine = default(ClientHandshake.HelloRetryRequestSender);
            stateMachine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.owner = this;
            stateMachine.identity = identity;
            stateMachine.selectedGroup = selectedGroup;
            stateMachine.keyGroup = keyGroup;
            stateMachine.state = -1;
            stateMachine.builder.Start<ClientHandshake.HelloRetryRequestSender>(ref stateMachine);
            return stateMachine.builder.Task;
        }

        /// <summary>
        /// Starts ClientHelloAsync with buffer as its Reader.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.ClientHelloAsync))]
        private System.Threading.Tasks.Task ProcessClientHelloAsync(ByteBuffer2 buffer)
        {
            ClientHandshake.ClientHelloAsync stateMachine = default(ClientHandshake.ClientHelloAsync);
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.Reader = buffer;
            stateMachine.State = -1;
            stateMachine.Builder.Start<ClientHandshake.ClientHelloAsync>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// Starts EncryptedExtensionsSender with only the owner and the initial state set.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.EncryptedExtensionsSender))]
        private System.Threading.Tasks.Task ValidateContextAsync(VersionPolicy policy)
        {
            ClientHandshake.EncryptedExtensionsSender stateMachine = default(ClientHandshake.EncryptedExtensionsSender);
            stateMachine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.owner = this;
            stateMachine.state = -1;
            stateMachine.builder.Start<ClientHandshake.EncryptedExtensionsSender>(ref stateMachine);
            return stateMachine.builder.Task;
        }

        /// <summary>
        /// Starts RunHandshakeState with session as its Context.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.RunHandshakeState))]
        private System.Threading.Tasks.Task SendServerKeyExchangeAsync(SessionState session)
        {
            ClientHandshake.RunHandshakeState stateMachine = default(ClientHandshake.RunHandshakeState);
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.Context = session;
            stateMachine.State = -1;
            stateMachine.Builder.Start<ClientHandshake.RunHandshakeState>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// Runs the handshake part of the key schedule on currentContext. It completes the key
        /// exchange to get the shared secret, picks the PSK and extracts the early secret, and
        /// optionally derives the early-data key and IV. It then derives the handshake traffic
        /// secrets, keys, IVs, finished keys and master secret, installs them, and publishes the
        /// state into context. It needs handshakeBuffer to hold the transcript that h2 must cover
        /// and currentContext._4JI._oXh to describe the negotiated suite.
        /// </summary>
        private void DeriveHandshakeSecrets() { // This is after client/server hello
            currentContext._ulF = null; // pre-start with null PSK
            currentContext._ymH._SHh();

            byte[] pm = currentContext._ymH._qRi(); // DH shared secret

            LogHexDump("dhSecret", pm);
            currentContext._vS();

            CipherSuiteNames sh = currentContext._4JI._oXh;

            // The array is sized by _O2c(), the same length used for the PSK and the finished
            // keys. So it is 32 bytes only when that length is 32; a length of 48 gives 48 zero
            // bytes.
            byte[] zero_32 = new byte[sh._O2c()];

            if (handshakeDone) {
                // Resumption PSK: expand(resumptionSecret, "resumption", keyBlock) to _O2c()
                // bytes. Both fields must therefore be set before a resumed handshake.
                currentContext._ulF = CipherSuiteNames._g6(sh._oui(), resumptionSecret, StringUtil._1Xg("resumption"), keyBlock, sh._O2c(), TlsConstants._8mc);
            } else {
                // This is always true when reached, because the field was cleared at the start, so
                // a fresh handshake uses the zero-filled array as PSK.
                if (currentContext._ulF == null) {
                    currentContext._ulF = zero_32;
                }
            }

            LogHexDump("PSK", currentContext._ulF);

            // Combines the zero array with the PSK through _gXA, the same call that later produces
            // the handshake secret and the master secret.
            byte[] early_secret = CipherSuiteNames._gXA(sh._oui(), zero_32, currentContext._ulF);

            if (caFile.Length > 0) {
                WriteKeyLogEntry("CLIENT_EARLY_TRAFFIC_SECRET", currentContext._pYC, early_secret);
            }

            LogHexDump("Tls13_EarlySecret", early_secret);

            if (earlyDataEnabled) {
                // The early traffic secret binds to a hash of cipherSuite._R5G under label _8Hb.
                // Its key and IV go to currentContext._0TG and _fEc.
                byte[] client_early_traffic_secret = CipherSuiteNames._Ish(sh._oui(), early_secret, TlsConstants._8Hb,
                CryptoUtil._5xF(sh._Pq(), cipherSuite._R5G), TlsConstants._8mc);

                if (caFile.Length > 0) {
                    WriteKeyLogEntry("CLIENT_EARLY_TRAFFIC_SECRET", currentContext._pYC, client_early_traffic_secret);
                }

                LogHexDump("Tls13_ClientEarlyTrafficSecret", client_early_traffic_secret);

                currentContext._0TG = CipherSuiteNames._g6(sh._oui(), client_early_traffic_secret, StringUtil._1Xg("key"), Defaults.Standard, sh._1D(), TlsConstants._8mc);
                LogHexDump("Tls13_ClientEarlyTrafficKey", currentContext._0TG);
                currentContext._fEc = CipherSuiteNames._g6(sh._oui(), client_early_traffic_secret, StringUtil._1Xg("iv"), Defaults.Standard, sh._2sC(), TlsConstants._8mc);
                LogHexDump("Tls13_ClientEarlyTrafficIV", currentContext._fEc);
            }

            // Hash of Defaults.Standard, reused as the context for both derive steps: the one
            // before the handshake secret and the one before the master secret.
            byte[] key_hash_data = CryptoUtil._5xF(sh._Pq(), Defaults.Standard);
            LogHexDump("h0", key_hash_data);
            byte[] derived_secret = early_secret;
            byte[] derived_data;
            derived_secret = CipherSuiteNames._Ish(sh._oui(), early_secret, TlsConstants._C4e, key_hash_data, TlsConstants._8mc); // empty_hash

            // NOT part of RFC but useful for debugging
            LogHexDump("preHandshakeSecret", derived_secret);

            // The handshake secret mixes the key-exchange shared secret pm into the chain, so a
            // different pm changes every key below.
            byte[] handshake_secret = CipherSuiteNames._gXA(sh._oui(), derived_secret, pm);

            // NOT part of RFC but useful for debugging
            LogHexDump("Tls13_HandshakeSecret", handshake_secret);

            if (DebugEnabled) {
                LogHexDump("h2 bytes:", handshakeBuffer._uyA());
            }

            // h2 covers the transcript at this moment; anything appended to handshakeBuffer
            // afterwards is not part of these secrets.
            byte[] h2 = currentContext._zmE(handshakeBuffer._uyA());
            LogHexDump("h2", h2);

            // The client and server secrets differ only by label (_ugB versus _K4e) over the same
            // handshake secret and h2.
            clientHandshakeTrafficSecret = CipherSuiteNames._Ish(sh._oui(), handshake_secret, TlsConstants._ugB, h2, TlsConstants._8mc);

            if (caFile.Length > 0) {
                WriteKeyLogEntry("CLIENT_HANDSHAKE_TRAFFIC_SECRET", currentContext._pYC, clientHandshakeTrafficSecret);
            }

            // NOT part of RFC but useful for debugging
            LogHexDump("Tls13_ClientHandshakeTrafficSecret", clientHandshakeTrafficSecret);

            serverHandshakeTrafficSecret = CipherSuiteNames._Ish(sh._oui(), handshake_secret, TlsConstants._K4e, h2, TlsConstants._8mc);

            if (caFile.Length > 0) {
                WriteKeyLogEntry("SERVER_HANDSHAKE_TRAFFIC_SECRET", currentContext._pYC, serverHandshakeTrafficSecret);
            }

            LogHexDump("Tls13_ServerHandshakeTrafficSecret", serverHandshakeTrafficSecret);

            byte[] client_key = CipherSuiteNames._g6(sh._oui(), clientHandshakeTrafficSecret, StringUtil._1Xg("key"), Defaults.Standard, sh._1D(), TlsConstants._8mc);
            LogHexDump("Tls13_ClientHandshakeKey", client_key);
            byte[] client_iv = CipherSuiteNames._g6(sh._oui(), clientHandshakeTrafficSecret, StringUtil._1Xg("iv"), Defaults.Standard, sh._2sC(), TlsConstants._8mc);
            LogHexDump("Tls13_ClientHandshakeIV", client_iv);

            // The client handshake key and IV are stored individually on currentContext before
            // being passed on again through _beH and _TWg.
            currentContext._NXc = client_key;
            currentContext._31C = client_iv;

            byte[] server_key = CipherSuiteNames._g6(sh._oui(), serverHandshakeTrafficSecret, StringUtil._1Xg("key"), Defaults.Standard, sh._1D(), TlsConstants._8mc);
            LogHexDump("Tls13_ServerHandshakeKey", server_key);
            byte[] server_iv = CipherSuiteNames._g6(sh._oui(), serverHandshakeTrafficSecret, StringUtil._1Xg("iv"), Defaults.Standard, sh._2sC(), TlsConstants._8mc);
            LogHexDump("Tls13_ServerHandshakeIV", server_iv);

            // Master secret = _gXA(derive(handshake_secret), zero array). DeriveTls13TrafficKeys
            // later reads it as _fSi through context.
            derived_data = CipherSuiteNames._Ish(sh._oui(), handshake_secret, TlsConstants._C4e, key_hash_data, TlsConstants._8mc);
            currentContext._fSi = CipherSuiteNames._gXA(sh._oui(), derived_data, zero_32);
            LogHexDump("MasterSecret", currentContext._fSi);

            currentContext._beH(client_key, client_iv);
            currentContext._j3h(server_key, server_iv);

            // Finished keys use label _Dde with hash-length output. _jQF receives both of them,
            // and the client one is also kept in _gRe.
            byte[] client_finish_key = CipherSuiteNames._g6(sh._oui(), clientHandshakeTrafficSecret, TlsConstants._Dde, Defaults.Standard, sh._O2c(), TlsConstants._8mc);
            LogHexDump("client_finished_key", client_finish_key);

            byte[] server_finish_key = CipherSuiteNames._g6(sh._oui(), serverHandshakeTrafficSecret, TlsConstants._Dde, Defaults.Standard, sh._O2c(), TlsConstants._8mc);
            LogHexDump("server_finished_key", server_finish_key);

            currentContext._gRe = client_finish_key;
            currentContext._jQF(client_finish_key, server_finish_key);
            currentContext._TWg(client_iv, server_iv);

            currentContext._4JI._WNd();
            currentContext._8R._WNd();

            // On the first handshake context becomes the very same object, so later writes through
            // either field affect both. Otherwise _PZb hands the results to the existing context.
            if (context == null) {
                context = currentContext; // standalone client must keep client state for future connections
            } else {
                context._PZb(currentContext); // return information to client standalone state
            }
        }

        /// <summary>
        /// Starts SessionResumeStateMachine with buffer as Input and length as RemainingLength.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.SessionResumeStateMachine))]
        private System.Threading.Tasks.Task ReadServerHelloAsync(ByteBuffer2 buffer, int length)
        {
            ClientHandshake.SessionResumeStateMachine stateMachine = default(ClientHandshake.SessionResumeStateMachine);
            stateMachine.MethodBuilder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.Handshake = this;
            stateMachine.Input = buffer;
            stateMachine.RemainingLength = length;
            stateMachine.State = -1;
            stateMachine.MethodBuilder.Start<ClientHandshake.SessionResumeStateMachine>(ref stateMachine);
            return stateMachine.MethodBuilder.Task;
        }

        /// <summary>
        /// Starts PendingKeyExchangeState with buffer and options.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.PendingKeyExchangeState))]
        private System.Threading.Tasks.Task WriteKeyUpdateAsync(ByteBuffer2 buffer, int options)
        {
            ClientHandshake.PendingKeyExchangeState stateMachine = default(ClientHandshake.PendingKeyExchangeState);
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.Handshake = this;
            stateMachine.Input = buffer;
            stateMachine.Options = options;
            stateMachine.State = -1;
            stateMachine.Builder.Start<ClientHandshake.PendingKeyExchangeState>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// Walks a block of extensions whose total size is length bytes. Each extension has a
        /// 4-byte header (type and length, read by two _ccC calls) followed by its body. ALPN (16)
        /// names are appended to alpnProtocols, extension 23 only sets extendedMasterSecret when
        /// allowed, and every other type is skipped by reading its body. Bad lengths throw
        /// OAuthException with ErrorCodeInvalidPacket.
        /// </summary>
        private void ParseExtensions(ByteBuffer2 buffer, int length) {
            int extensionType;
            int extensionLength;

            while (length > 0) {
                extensionType = buffer._ccC();
                extensionLength = buffer._ccC();
                // The body must fit in what remains after its header; for example, with length 10
                // an extension may claim at most 6 bytes.
                if (extensionLength < 0 || extensionLength > length - 4) {
                    throw new OAuthException(ErrorCodeInvalidPacket, "Invalid extension length");
                }
                switch (extensionType) {
                    case 16:
                        if (extensionLength < 2) {
                            throw new OAuthException(ErrorCodeInvalidPacket, "Invalid ALPN extension length");
                        }
                        // The ALPN body is a 2-byte list length followed by the list, so the list
                        // length must equal extensionLength - 2 exactly.
                        int listLength = buffer._ccC();
                        if (listLength != extensionLength - 2) {
                            throw new OAuthException(ErrorCodeInvalidPacket, "Invalid ALPN protocol list length");
                        }
                        while (listLength > 0) {
                            // Each name has a one-byte length, masked to 0 to 255, and a zero
                            // length or a name running past the list is rejected. Example: a list
                            // of 12 holding "h2" (1+2) and "http/1.1" (1+8) drops to 9 and then to
                            // 0, giving "h2,http/1.1" when the field started empty.
                            int nameLength = buffer._J4F() & 255;
                            if (nameLength == 0 || nameLength + 1 > listLength) {
                                throw new OAuthException(ErrorCodeInvalidPacket, "Invalid ALPN protocol name length");
                            }
                            // The comma is added only when something is already there, so the
                            // first name has no leading comma; names from earlier calls are kept.
                            if (alpnProtocols.Length > 0) alpnProtocols += ",";
                            alpnProtocols += StringUtil._9wE(buffer._8Oc(nameLength));

                            listLength -= nameLength + 1;
                        }
                        break;
                    case 23:
                        if (extensionFlags._JAG) {
                            extendedMasterSecret = true;
                        }
                        break;
                    default:
                        buffer._8Oc(extensionLength); // advance beyond data we don't want
                        break;
                }
                // Header and body are subtracted together, so the loop ends at exactly 0 when
                // every length is consistent.
                length -= 4 + extensionLength;
            }
        }

        /// <summary>
        /// Starts CertificateListAsyncStateMachine with buffer as its reader.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.CertificateListAsyncStateMachine))]
        private System.Threading.Tasks.Task ProcessCertificateAsync(ByteBuffer2 buffer, int length)
        {
            ClientHandshake.CertificateListAsyncStateMachine stateMachine = default(ClientHandshake.CertificateListAsyncStateMachine);
            stateMachine._builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine._handshake = this;
            stateMachine._reader = buffer;
            stateMachine._state = -1;
            stateMachine._builder.Start<ClientHandshake.CertificateListAsyncStateMachine>(ref stateMachine);
            return stateMachine._builder.Task;
        }

        /// <summary>
        /// Starts CertificateAsyncStateMachine with buffer as its reader.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.CertificateAsyncStateMachine))]
        private System.Threading.Tasks.Task ProcessServerHelloAsync(ByteBuffer2 buffer, int length)
        {
            ClientHandshake.CertificateAsyncStateMachine stateMachine = default(ClientHandshake.CertificateAsyncStateMachine);
            stateMachine._builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine._handshake = this;
            stateMachine._reader = buffer;
            stateMachine._state = -1;
            stateMachine._builder.Start<ClientHandshake.CertificateAsyncStateMachine>(ref stateMachine);
            return stateMachine._builder.Task;
        }

        /// <summary>
        /// Starts LegacyCertificateVerifyStateMachine with buffer as its reader.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.LegacyCertificateVerifyStateMachine))]
        private System.Threading.Tasks.Task ProcessEncryptedExtensionsAsync(ByteBuffer2 buffer, int length)
        {
            ClientHandshake.LegacyCertificateVerifyStateMachine stateMachine = default(ClientHandshake.LegacyCertificateVerifyStateMachine);
            stateMachine._builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine._handshake = this;
            stateMachine._reader = buffer;
            stateMachine._state = -1;
            stateMachine._builder.Start<ClientHandshake.LegacyCertificateVerifyStateMachine>(ref stateMachine);
            return stateMachine._builder.Task;
        }

        /// <summary>
        /// Starts CertificateVerifyAsyncStateMachine with buffer as its reader.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.CertificateVerifyAsyncStateMachine))]
        private System.Threading.Tasks.Task ProcessCertificateRequestAsync(ByteBuffer2 buffer, int length)
        {
            ClientHandshake.CertificateVerifyAsyncStateMachine stateMachine = default(ClientHandshake.CertificateVerifyAsyncStateMachine);
            stateMachine._builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine._handshake = this;
            stateMachine._reader = buffer;
            stateMachine._state = -1;
            stateMachine._builder.Start<ClientHandshake.CertificateVerifyAsyncStateMachine>(ref stateMachine);
            return stateMachine._builder.Task;
        }

        /// <summary>
        /// Starts ServerKeyExchangeStateMachine with buffer as Input and length as Length.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.ServerKeyExchangeStateMachine))]
        private System.Threading.Tasks.Task ProcessServerKeyExchangeAsync(ByteBuffer2 buffer, int length)
        {
            ClientHandshake.ServerKeyExchangeStateMachine stateMachine = default(ClientHandshake.ServerKeyExchangeStateMachine);
            stateMachine.MethodBuilder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.Handshake = this;
            stateMachine.Input = buffer;
            stateMachine.Length = length;
            stateMachine.State = -1;
            stateMachine.MethodBuilder.Start<ClientHandshake.ServerKeyExchangeStateMachine>(ref stateMachine);
            return stateMachine.MethodBuilder.Task;
        }

        /// <summary>
        /// Starts CertificateRequestAsync with buffer as Reader.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.CertificateRequestAsync))]
        private System.Threading.Tasks.Task ProcessFinishedMessageAsync(ByteBuffer2 buffer, int length)
        {
            ClientHandshake.CertificateRequestAsync stateMachine = default(ClientHandshake.CertificateRequestAsync);
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.Reader = buffer;
            stateMachine.State = -1;
            stateMachine.Builder.Start<ClientHandshake.CertificateRequestAsync>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// Starts CertificateRequestLegacyAsync with buffer as Reader.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.CertificateRequestLegacyAsync))]
        private System.Threading.Tasks.Task WriteClientFinishedAsync(ByteBuffer2 buffer, int length)
        {
            ClientHandshake.CertificateRequestLegacyAsync stateMachine = default(ClientHandshake.CertificateRequestLegacyAsync);
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.Reader = buffer;
            stateMachine.State = -1;
            stateMachine.Builder.Start<ClientHandshake.CertificateRequestLegacyAsync>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// Starts ServerKeyExchangeEcdhAsync with buffer as Reader.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.ServerKeyExchangeEcdhAsync))]
        private System.Threading.Tasks.Task ProcessNewSessionTicketAsync(ByteBuffer2 buffer, int length)
        {
            ClientHandshake.ServerKeyExchangeEcdhAsync stateMachine = default(ClientHandshake.ServerKeyExchangeEcdhAsync);
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.Reader = buffer;
            stateMachine.State = -1;
            stateMachine.Builder.Start<ClientHandshake.ServerKeyExchangeEcdhAsync>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// Starts ServerKeyExchangeDhAsync with buffer as Reader.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.ServerKeyExchangeDhAsync))]
        private System.Threading.Tasks.Task SendEarlyDataAsync(ByteBuffer2 buffer, int length)
        {
            ClientHandshake.ServerKeyExchangeDhAsync stateMachine = default(ClientHandshake.ServerKeyExchangeDhAsync);
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.Reader = buffer;
            stateMachine.State = -1;
            stateMachine.Builder.Start<ClientHandshake.ServerKeyExchangeDhAsync>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// Starts RsaKeyExchangeState with buffer as Input.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.RsaKeyExchangeState))]
        private System.Threading.Tasks.Task ProcessHelloRetryAsync(ByteBuffer2 buffer)
        {
            ClientHandshake.RsaKeyExchangeState stateMachine = default(ClientHandshake.RsaKeyExchangeState);
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.Handshake = this;
            stateMachine.Input = buffer;
            stateMachine.State = -1;
            stateMachine.Builder.Start<ClientHandshake.RsaKeyExchangeState>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// Starts ServerHelloDoneStateMachine with only the handshake and the initial state set.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.ServerHelloDoneStateMachine))]
        private System.Threading.Tasks.Task SendAlertAsync(int alert)
        {
            ClientHandshake.ServerHelloDoneStateMachine stateMachine = default(ClientHandshake.ServerHelloDoneStateMachine);
            stateMachine.MethodBuilder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.Handshake = this;
            stateMachine.State = -1;
            stateMachine.MethodBuilder.Start<ClientHandshake.ServerHelloDoneStateMachine>(ref stateMachine);
            return stateMachine.MethodBuilder.Task;
        }

        /// <summary>
        /// Starts FinishedStateMachine with buffer and length as messageLength.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.FinishedStateMachine))]
        private System.Threading.Tasks.Task ReadCertificateChainAsync(ByteBuffer2 buffer, int length)
        {
            ClientHandshake.FinishedStateMachine stateMachine = default(ClientHandshake.FinishedStateMachine);
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.Reader = buffer;
            stateMachine.messageLength = length;
            stateMachine.State = -1;
            stateMachine.Builder.Start<ClientHandshake.FinishedStateMachine>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// Starts ClientKeyExchangeStateMachine with keyMode as KeyMode.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.ClientKeyExchangeStateMachine))]
        private System.Threading.Tasks.Task ReadServerFinishedAsync(ByteBuffer2 buffer, int keyMode)
        {
            ClientHandshake.ClientKeyExchangeStateMachine stateMachine = default(ClientHandshake.ClientKeyExchangeStateMachine);
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.Reader = buffer;
            stateMachine.KeyMode = keyMode;
            stateMachine.State = -1;
            stateMachine.Builder.Start<ClientHandshake.ClientKeyExchangeStateMachine>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// Handles an RSA-encrypted pre-master secret. It reads the ciphertext, decrypts it with
        /// currentContext._J0g, and checks the first two bytes against the version in _0TC. It then
        /// derives the master secret and wipes the pre-master buffer.
        /// </summary>
        private void ProcessRsaClientKeyExchange(ByteBuffer2 buffer, int length) {
            FireStatus("ClientKeyExchange message with rsa encrypted pre-master-secret received");
            int encryptedLength = length;
            // When _Z0A() is true the ciphertext carries its own length prefix, read with _ccC;
            // otherwise the whole message length is ciphertext.
            if (currentContext._Z0A()) {
                encryptedLength = buffer._ccC();
            }
            byte[] encrypted = buffer._8Oc(encryptedLength);
            byte[] preMasterSecret = null;
            // Decryption errors are swallowed and leave preMasterSecret null. That case then falls
            // into the replacement branch below instead of ending the handshake here.
            try {
                preMasterSecret = currentContext._J0g(encrypted);
            } catch (Exception) {
            }
            // The version is split into bytes: for example, _0TC 0x0303 gives major 3 and minor 3,
            // which must equal the first two decrypted bytes.
            short majorVersion = (byte)(currentContext._0TC >> 8);
            short minorVersion = (byte)(currentContext._0TC & 255);
            // A null result, a wrong version and a failed decrypt all replace the secret with
            // _dMd(48) output, so the same derivation runs in every case.
            if (preMasterSecret == null || preMasterSecret[0] != majorVersion || preMasterSecret[1] != minorVersion) {
                preMasterSecret = CryptoUtil._dMd(MaskHashAlgorithm);
                FireStatus("Failed to decrypt Client RSA pre-master-secret, generating new random one");
            }
            DeriveMasterSecret(preMasterSecret);
            // Wiped once DeriveMasterSecret has consumed it.
            ZeroizeBuffer(preMasterSecret);
        }

        /// <summary>
        /// Reads the client's DH public value behind a _ccC length prefix and feeds it to the key
        /// share in currentContext._ymH. It then derives the master secret from the shared secret
        /// after passing that through VersionPolicy._nJb.
        /// </summary>
        private void ProcessDhClientKeyExchange(ByteBuffer2 buffer, int length) {
            FireStatus("ClientKeyExchange with client's diffie-hellman public key received");
            byte[] publicKey = buffer._8Oc(buffer._ccC());
            // An empty value means no ephemeral key. Without a client certificate (_NhI null) that
            // is a malformed message (276); with a certificate it is an unsupported fixed-key case
            // (278). Either way it throws.
            if (publicKey.Length != 0) {
                currentContext._ymH._xiF(publicKey);
            } else {
                if (currentContext._NhI == null) {
                    throw new OAuthException(ErrorCodeInvalidPacket, "Client has no certificate and didn't provide DH keys");
                }
                throw new OAuthException(ErrorCodeHandshake, "Certificates with Fixed Diffie-Hellman keys not supported at this time");
            }
            byte[] sharedSecret = currentContext._ymH._tad();
            DeriveMasterSecret(VersionPolicy._nJb(sharedSecret));
            // Wiped after use, as in the RSA and ECDH paths.
            ZeroizeBuffer(sharedSecret);
        }

        /// <summary>
        /// Same flow as the DH path, except that the public point has a one-byte length (0 to 255
        /// after masking) and the shared secret goes to DeriveMasterSecret unchanged.
        /// </summary>
        private void ProcessEcdhClientKeyExchange(ByteBuffer2 buffer) {
            FireStatus("ClientKeyExchange with client's Elliptic Curve Diffie-Hellman public key received");
            int publicKeyLength = buffer._J4F() & 255;
            byte[] publicKey = buffer._8Oc(publicKeyLength);
            if (publicKey.Length != 0) {
                currentContext._ymH._xiF(publicKey);
            } else {
                if (currentContext._NhI == null) {
                    throw new OAuthException(ErrorCodeInvalidPacket, "Client has no certificate and didn't provide ECDH keys");
                }
                throw new OAuthException(ErrorCodeHandshake, "Certificates with Fixed Elliptic Curve Diffie-Hellman keys not supported at this time");
            }
            // For suite key-exchange ids 13 and 14 the key share first receives the EC parameters
            // of certificateInfo's key. _ymH must then be an EcdheKeyShare, or the cast throws.
            if (currentContext._4JI._oXh._ArC() == 14 || currentContext._4JI._oXh._ArC() == 13) {
                EcdsaParams ecParams = (EcdsaParams)CertificateHelper._qE(certificateInfo);
                ((EcdheKeyShare)currentContext._ymH)._oFf(ecParams);
            }
            byte[] sharedSecret = currentContext._ymH._tad();
            DeriveMasterSecret(sharedSecret);
            ZeroizeBuffer(sharedSecret);
        }

        /// <summary>
        /// Starts NegotiatedParamsStateMachine with only the owner and the initial state set.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.NegotiatedParamsStateMachine))]
        private System.Threading.Tasks.Task SendClientHelloAsync()
        {
            ClientHandshake.NegotiatedParamsStateMachine stateMachine = default(ClientHandshake.NegotiatedParamsStateMachine);
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start<ClientHandshake.NegotiatedParamsStateMachine>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// Starts RaiseUnexpectedMessageState with name as MessageName.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.RaiseUnexpectedMessageState))]
        private System.Threading.Tasks.Task SetServerNameAsync(string name)
        {
            ClientHandshake.RaiseUnexpectedMessageState stateMachine = default(ClientHandshake.RaiseUnexpectedMessageState);
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.MessageName = name;
            stateMachine.State = -1;
            stateMachine.Builder.Start<ClientHandshake.RaiseUnexpectedMessageState>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// Starts SendClientCertificate with only the owner and the initial state set.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.SendClientCertificate))]
        private System.Threading.Tasks.Task SendEndOfEarlyDataAsync()
        {
            ClientHandshake.SendClientCertificate stateMachine = default(ClientHandshake.SendClientCertificate);
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start<ClientHandshake.SendClientCertificate>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// Starts SendClientHelloSsl2 with only the owner and the initial state set.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.SendClientHelloSsl2))]
        private System.Threading.Tasks.Task ConnectAsync3()
        {
            ClientHandshake.SendClientHelloSsl2 stateMachine = default(ClientHandshake.SendClientHelloSsl2);
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start<ClientHandshake.SendClientHelloSsl2>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// Starts SendClientHelloBasic with only the owner and the initial state set.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.SendClientHelloBasic))]
        private System.Threading.Tasks.Task ReadHelloRetryAsync()
        {
            ClientHandshake.SendClientHelloBasic stateMachine = default(ClientHandshake.SendClientHelloBasic);
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start<ClientHandshake.SendClientHelloBasic>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// Starts SendClientHello with only the owner and the initial state set.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(ClientHandshake.SendClientHello))]
        private System.Threading.Tasks.Task CloseConnectionAsync()
        {
            ClientHandshake.SendClientHello stateMachine = default(ClientHandshake.SendClientHello);
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start<ClientHandshake.SendClientHello>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// Serializes a hello by hand after message-type byte 1. The fields are: version (_0TC),
        /// _pYC, the session id behind a one-byte length (0 when _P4c is null), and preferredGroups
        /// behind a byte length of Length*2 (3 entries give 6). One null compression method and the
        /// BuildExtensions block behind its length follow. It reads the same currentContext fields
        /// as BuildClientHello.
        /// </summary>
        ByteBuffer2 BuildServerHello() {
            ByteBuffer2 mi = CreateSingleByteBuffer(1);

            mi._NtD(currentContext._0TC);
            mi._Ri(currentContext._pYC);

            if (currentContext._P4c != null) {
                mi._Std(currentContext._P4c.Length);
                mi._Ri(currentContext._P4c);
            } else {
                mi._Std(0);
            }

            mi._pxG(preferredGroups.Length * 2);
            for (int i = 0; i < preferredGroups.Length; i++) {
                mi._pxG(preferredGroups[i]);
            }

            // Compression
            mi._Std(1); // length
            mi._Std(0); // Null compression method
            ByteBuffer2 extensions = BuildExtensions();
            mi._pxG(extensions._FiG());
            // An empty extension block writes only its zero length.
            if (extensions._FiG() > 0) {
                mi._Ri(extensions._uyA());
            }

            return mi;
        }

        /// <summary>
        /// Builds the ClientHello through ClientHelloMessage, taking the header fields from
        /// currentContext. Extensions are appended in this order: supported versions, groups, key
        /// shares, an optional one from _9qB, 0x2d, an optional server-name entry, _1AF, ALPN, 23
        /// and 57. The last one is either the PSK extension 41 or an empty 35. Key shares are
        /// generated on first use and cached in keyShares and groupIds.
        /// </summary>
        ByteBuffer2 BuildClientHello() {
            ByteBuffer2 j = CreateSingleByteBuffer(1); // ClientHello

            ClientHelloMessage ee = new ClientHelloMessage();
            ee._osB = currentContext._0TC;
            ee._PGB = currentContext._pYC;
            ee._mmG = currentContext._P4c;
            ee._Z6C = preferredGroups;

            // Compression
            ee._rcD = new byte[] { 0 }; // Null compression method

            // Extensions
            CertificateRequestBody ms = new CertificateRequestBody();

            // supported versions
            CredentialTypes.ObjectList versions = new CredentialTypes.ObjectList();
            // 0x0304 is always offered; the mask checks below add the older entries in descending
            // order.
            versions.Add(0x0304); // TLS 1.3

            if (HasSignatureMask()) {
                versions.Add(0x0303); // TLS 1.2
            }

            if (HasKeyExchangeMask()) {
                versions.Add(0x0302);
            }

            if (HasCipherModeMask()) {
                versions.Add(0x0301);
            }

            if (HasHashAlgorithmMask()) {
                versions.Add(MaskKeyExchange);
            }

            ms._wHB(versions);
            ee._xff._ysH(ms);

            // KeyShareExtension
            if (keyShares.Count == 0 || groupIds.Count == 0) {
                // Runs only while either cache is empty. Each configured name may add a group id
                // and, if selected, a freshly generated key share.
                string[] kp = StringUtil._ssF(keyShareGroupNames, ",", true, false);
                for (int kq = 0; kq < kp.Length; kq++) {
                    // With Defaults._OaD set, names not found in DefaultKeyShareGroups are skipped
                    // entirely: they are neither advertised nor given a key share.
                    if (Defaults._OaD && !DefaultKeyShareGroups.Contains(kp[kq])) {
                        continue;
                    }
                    int kr = TlsConstants._23h(kp[kq]);
                    groupIds.Add(kr);

                    // By default a share is made only for names in keyShareGroupsLite. When
                    // currentContext._7n is set, only the group equal to _twc gets one, regardless
                    // of that list.
                    bool ifSupportCurve = keyShareGroupsLite.Contains(kp[kq]);
                    if (currentContext._7n) {
                        ifSupportCurve = (kr == currentContext._twc);
                    }

                    if (ifSupportCurve) {
                        SupportedGroup keyShare;

                        // The group id decides the key-share type: EcdheKeyShare, DheKeyShare,
                        // X25519KeyShare, or the generic share from _abB. Each is configured with
                        // the id and generated before being cached.
                        if (IsNamedGroup(kr)) {
                            keyShare = SupportedGroup._7Ie();
                            EcdheKeyShare ecdhe = (EcdheKeyShare)keyShare;
                            ecdhe._45B(kr, true);
                            ecdhe._LKe();
                        } else if (IsSignatureSchemeCode(kr)) {
                            keyShare = SupportedGroup._p8e();
                            DheKeyShare dheShare = (DheKeyShare)keyShare;
                            dheShare._H6A(kr);
                            dheShare._1yb();
                        } else if (IsHybridGroup(kr)) {
                            keyShare = SupportedGroup._8hG();
                            X25519KeyShare x25519Share = (X25519KeyShare)keyShare;
                            x25519Share._IlB(kr);
                            x25519Share._4bi();
                        } else {
                            keyShare = SupportedGroup._abB();
                            keyShare._tQH(false, kr, true);
                        }

                        keyShares.Add(keyShare);
                    }
                }
            }

            CertificateRequestBody groupsExtension = new CertificateRequestBody();
            groupsExtension._VHe(groupIds);
            ee._xff._ysH(groupsExtension);

            // Each cached share contributes its group (_2gh) and its bytes from _f6, which are
            // logged as the public key. The two lists stay index-aligned.
            CredentialTypes.ObjectList dpf_keyShareGroups = new CredentialTypes.ObjectList();
            CredentialTypes.ObjectList dpf_keyExchange = new CredentialTypes.ObjectList();
            for (int kq = 0; kq < keyShares.Count; kq++) {
                SupportedGroup klg = (SupportedGroup)keyShares[kq];
                byte[] klg_pvt = klg._f6();
                dpf_keyShareGroups.Add(klg._2gh());
                dpf_keyExchange.Add(klg_pvt);
                LogHexDump("send keyshare pbk", klg_pvt);
            }

            CertificateRequestBody kkj = new CertificateRequestBody();
            kkj._Cag(dpf_keyShareGroups, dpf_keyExchange);
            ee._xff._ysH(kkj);
            // KeyShareExtension

            if (currentContext._7n && currentContext._9qB != null) {
                // Added only when _7n is set and _9qB is non-null.
                CertificateRequestBody cv = new CertificateRequestBody();
                cv._Zhb(currentContext._9qB);
                ee._xff._ysH(cv);
            }

            // Always added, with the fixed single-byte body 0x01.
            ee._xff._ysH(new CertificateRequestBody(0x2d, new byte[1] { 0x01 }, 1));

            // The serverName entry is added only when IsIpAddress(serverName) returns true.
            if (IsIpAddress(serverName)) {
                CertificateRequestBody rg = new CertificateRequestBody();
                rg._xJI(serverName);
                ee._xff._ysH(rg);
            }

            CertificateRequestBody kk = new CertificateRequestBody();
            kk._1AF(protocolVersions);
            ee._xff._ysH(kk);

            if (!StringUtil.IsBlank(applicationProtocol)) {
                CertificateRequestBody hm = new CertificateRequestBody();
                hm._u4H(applicationProtocol);
                ee._xff._ysH(hm);
            }

            // This is the same _JAG flag that lets ParseExtensions honour an incoming extension
            // 23; here the extension is sent with Defaults.Standard as its body.
            if (extensionFlags._JAG) {
                ee._xff._ysH(new CertificateRequestBody(23, Defaults.Standard));
            }

            if (alpnEnabled && applicationSettings != null) {
                ee._xff._ysH(new CertificateRequestBody(57, applicationSettings));
            }

            // The PSK extension needs CanResumeSession(), a non-empty ticket from
            // keyExchange._JlB(), and _thh() to be true. Otherwise an empty extension 35 is sent
            // instead.
            if (CanResumeSession() && keyExchange._JlB().Length != 0 && keyExchange._thh()) {
                byte[] jgg = keyExchange._JlB();

                ByteBuffer2 pskBuffer = new ByteBuffer2();

                // identity
                pskBuffer._pxG(2+jgg.Length+4);
                pskBuffer._pxG(jgg.Length);

                pskBuffer._Ri(jgg);
                pskBuffer._9fE(pskTicketTimestamp);

                // Binders list length = one length byte + emptyBytes; for example, 32 binder bytes
                // give 33.
                pskBuffer._pxG(1 + emptyBytes.Length);

                pskBuffer._Std(emptyBytes.Length);
                pskBuffer._Ri(emptyBytes);

                // Added after every other extension in this method.
                ee._xff._ysH(new CertificateRequestBody(41, pskBuffer._uyA()));
            } else {
                ee._xff._ysH(new CertificateRequestBody(35, Defaults.Standard));
            }

            // The serialized message follows the type byte already in j.
            j._Ri(ee._vNh());

            return j;
        }

        /// <summary>
        /// Writes an extension whose body is a single length-prefixed vector: the type, the body
        /// length (data plus its own length field), the inner length in lengthSize bytes, then the
        /// data. Example: type 0x2d, data {0x01} and lengthSize 1 write the type, 2, 1, 0x01. Any
        /// lengthSize other than 1 takes the two-byte path, and data must be non-null.
        /// </summary>
        void WriteVectorField(ByteBuffer2 mi, int extensionType, byte[] data, int lengthSize) {
            mi._pxG(extensionType);
            mi._pxG(data.Length + lengthSize);

            if (lengthSize == 1) {
                mi._Std(data.Length);
            } else {
                mi._pxG(data.Length);
            }

            mi._Ri(data);
        }

    }
}
