/*
 * Runs a TLS 1.3 client handshake through TlsClientHandshake and derives the QUIC-style
 * packet-protection keys that come out of it. TlsHandshakeSession is both the byte stream the
 * handshake writes into and the sink for its certificate and status events, which it passes on to
 * the ConnectionHost. PerformHandshakeAsync must run first: it creates the handshake object that
 * most other members read, and while it runs, outgoing handshake bytes are buffered and then
 * returned. PacketProtector turns one traffic secret into a key, an IV and a header-protection
 * key, and can roll that secret forward for key updates. SharedUtilities holds connection-id
 * generation, the session-entry encoding and byte formatting.
 */
using System;
using Buffers;

namespace TlsHandshake {
    /// <summary>
    /// The key fields are null until the matching derive or initialize method sets them, and Reset
    /// returns them to null, so callers should check the getters for null.
    /// </summary>
    internal class TlsHandshakeSession : IAsyncByteStream, ISslEvents, ISslServerEvents {
        private SessionTicket sessionTicket;
        private TlsClientHandshake handshake;
        /// <summary>
        /// 0 after construction or Reset, 1 while PerformHandshakeAsync runs, and 2 once that call
        /// has taken its buffered output; WriteChunkAsync uses the value 2 to choose between
        /// buffering and sending through the host.
        /// </summary>
        private int handshakeState;
        private PacketProtector initialKeys;
        private PacketProtector clientKeys;
        private PacketProtector serverKeys;
        private PacketProtector readKeys;
        private PacketProtector writeKeys;
        private PacketProtector nextReadKeys;
        private PacketProtector nextWriteKeys;
        private ConnectionHost host;
        private bool keyUpdating;
        /// <summary>
        /// keyPhase, keyUpdateTime and keyUpdatePacketNumber are set together by BeginKeyUpdate;
        /// EndKeyUpdate clears the last two.
        /// </summary>
        private int keyPhase;
        private long keyUpdateTime;
        /// <summary>
        /// Holds the write keys that RotateTrafficKeys replaced, until EndKeyUpdate or Reset drops
        /// them.
        /// </summary>
        private PacketProtector previousKeys;
        private bool acceptAllCertificates;
        private Certificate expectedCertificate;
        private Certificate peerCertificate;
        private Certificate localCertificate;
        private bool clientMode = true;
        private string serverName = "";
        /// <summary>
        /// Gathers the bytes the handshake writes while handshakeState is not 2.
        /// </summary>
        private ByteBuffer handshakeData = new ByteBuffer();
        /// <summary>
        /// These refer to the shared static arrays rather than copies, so changing their contents
        /// would change them for every session; Reset points them back at the statics.
        /// </summary>
        private byte[] initialSalt = InitialSaltBytes;
        private byte[] aeadSalt = AeadSaltBytes;
        private byte[] nonceMask = NonceMaskBytes;
        /// <summary>
        /// The connection id the current client and server keys were derived from;
        /// DeriveTrafficKeys does nothing when it is given the same id again.
        /// </summary>
        private byte[] lastConnectionId = ByteArrays._Gyf;
        /// <summary>
        /// -1 means no key update is in progress.
        /// </summary>
        private long keyUpdatePacketNumber = -1L;
        public TlsHandshakeSession(ConnectionHost connectionHost) {
            host = connectionHost;
        }

        public bool IsClient() {
            return host._lPg();
        }

        public PacketProtector GetInitialKeys() {
            return initialKeys;
        }

        /// <summary>
        /// Returns the same object as GetInitialKeys.
        /// </summary>
        public PacketProtector GetActiveInitialKeys() {
            return initialKeys;
        }

        public PacketProtector GetClientKeys() {
            return clientKeys;
        }

        public PacketProtector GetServerKeys() {
            return serverKeys;
        }

        public PacketProtector GetReadKeys() {
            return readKeys;
        }

        public PacketProtector GetWriteKeys() {
            return writeKeys;
        }

        public PacketProtector GetNextReadKeys() {
            return nextReadKeys;
        }

        public PacketProtector GetNextWriteKeys() {
            return nextWriteKeys;
        }

        /// <summary>
        /// GetPeerName and SetHostName use the handshake object, which exists only after
        /// PerformHandshakeAsync, so calling them earlier throws a NullReferenceException.
        /// </summary>
        public string GetPeerName() {
            return handshake.GetHostName();
        }

        public void SetHostName(string hostName) {
            handshake.SetLabel(hostName);
        }

        public string GetServerName() {
            return serverName;
        }

        public void SetServerName(string name) {
            serverName = name;
        }

        public SessionTicket GetSessionTicket() {
            return sessionTicket;
        }

        public void SetSessionTicket(SessionTicket ticket) {
            sessionTicket = ticket;
        }

        public int GetKeyPhase() {
            return keyPhase;
        }

        public bool IsKeyUpdating() {
            return keyUpdating;
        }

        public long GetKeyUpdatePacketNumber() {
            return keyUpdatePacketNumber;
        }

        public PacketProtector GetPreviousKeys() {
            return previousKeys;
        }

        public long GetKeyUpdateTime() {
            return keyUpdateTime;
        }

        public System.Collections.Hashtable GetHandshakeExtensions() {
            return handshake.GetHeaders();
        }

        public SessionTicket ReadSessionTicket() {
            var sessionId = handshake.GetSessionId();
            if (sessionId == null) {
                return null;
            }

            var ticket = new SessionTicket();
            ticket._2Xd(sessionId);
            return ticket;
        }

        /// <summary>
        /// Picks a key set from the level, the direction and host._lPg(), with the two directions
        /// mirrored. For example, LevelInitial read with _lPg() true uses the client keys, and
        /// LevelInitial write with _lPg() true uses the server keys. LevelHandshake read with
        /// _lPg() false uses nextWriteKeys. Only the three listed levels pick a key set, and the
        /// chosen set must already have been created.
        /// </summary>
        public void SetPacketNumber(int level, bool forReading, long packetNumber) {
            PacketProtector keys = null;
            switch (level) {
                case LevelInitial:
                    if (forReading) {
                        keys = host._lPg() ? GetClientKeys() : GetServerKeys();
                    } else {
                        keys = host._lPg() ? GetServerKeys() : GetClientKeys();
                    }

                    break;
                case LevelZeroRtt:
                    if (forReading) {
                        keys = host._lPg() ? GetReadKeys() : GetWriteKeys();
                    } else {
                        keys = host._lPg() ? GetWriteKeys() : GetReadKeys();
                    }

                    break;
                case LevelHandshake:
                    if (forReading) {
                        keys = host._lPg() ? GetNextReadKeys() : GetNextWriteKeys();
                    } else {
                        keys = host._lPg() ? GetNextWriteKeys() : GetNextReadKeys();
                    }

                    break;
            }

            keys.packetNumber = packetNumber;
        }

        /// <summary>
        /// True once both randoms exist, and those randoms are the secrets InitializeTrafficKeys
        /// passes to PacketProtector.Create.
        /// </summary>
        public bool HasTrafficKeys() {
            return (handshake.GetClientRandom() != null) && (handshake.GetServerRandom() != null);
        }

        /// <summary>
        /// The same check for the two secrets that InitializeNextKeys uses.
        /// </summary>
        public bool HasNextTrafficKeys() {
            return (handshake.GetMasterSecret() != null) && (handshake.GetPreMasterSecret() != null);
        }

        public Certificate GetPeerCertificate() {
            return peerCertificate;
        }

        public Certificate GetExpectedCertificate() {
            return expectedCertificate;
        }

        public void SetExpectedCertificate(Certificate certificate) {
            expectedCertificate = certificate;
        }

        public Certificate GetLocalCertificate() {
            return localCertificate;
        }

        public void SetLocalCertificate(Certificate certificate) {
            localCertificate = certificate;
        }

        public bool AcceptsAllCertificates() {
            return acceptAllCertificates;
        }

        public void SetAcceptAllCertificates(bool accept) {
            acceptAllCertificates = accept;
        }

        /// <summary>
        /// With a null suite, Create falls back to a 16-byte key, digest code 3, a 12-byte IV and
        /// AES-128-GCM.
        /// </summary>
        public void DeriveInitialKeys()
        {
            initialKeys = PacketProtector.Create(handshake.GetEmptyKey(), null);
        }

        /// <summary>
        /// Derives a 32-byte client secret and a 32-byte server secret from the connection id and
        /// initialSalt, then builds a protector for each. The later-level keys are set to null so
        /// that InitializeTrafficKeys and InitializeNextKeys, which only fill null fields, rebuild
        /// them for the new id. Any exception is caught and discarded; lastConnectionId is assigned
        /// only after both Create calls, so after a failure it still holds the old id.
        /// </summary>
        public void DeriveTrafficKeys(byte[] connectionId)
        {
            if (ByteBuffer._NxD(connectionId, lastConnectionId))
            {
                return;
            }

            try
            {
                var pseudoRandomKey = CipherSuiteNames._ZoD(3, initialSalt, connectionId);
                var clientSecret = PacketProtector.ExpandLabel(3, pseudoRandomKey, "client in", 32);
                var serverSecret = PacketProtector.ExpandLabel(3, pseudoRandomKey, "server in", 32);
                clientKeys = PacketProtector.Create(clientSecret, null);
                serverKeys = PacketProtector.Create(serverSecret, null);
                lastConnectionId = connectionId;
                readKeys = null;
                writeKeys = null;
                nextReadKeys = null;
                nextWriteKeys = null;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Does nothing while readKeys is set. Uses the client random as the read secret and the
        /// server random as the write secret, both with the negotiated security parameters as the
        /// suite.
        /// </summary>
        public void InitializeTrafficKeys() {
            if (readKeys == null) {
                readKeys = PacketProtector.Create(handshake.GetClientRandom(), handshake.GetSecurityParameters());
                writeKeys = PacketProtector.Create(handshake.GetServerRandom(), handshake.GetSecurityParameters());
            }
        }

        /// <summary>
        /// Same pattern as InitializeTrafficKeys, with the master secret for reading and the
        /// pre-master secret for writing.
        /// </summary>
        public void InitializeNextKeys() {
            if (nextReadKeys == null) {
                nextReadKeys = PacketProtector.Create(handshake.GetMasterSecret(), handshake.GetSecurityParameters());
                nextWriteKeys = PacketProtector.Create(handshake.GetPreMasterSecret(), handshake.GetSecurityParameters());
            }
        }

        /// <summary>
        /// Any failure from the handshake comes back wrapped in a HandshakeException.
        /// </summary>
        public async System.Threading.Tasks.Task ProcessDatagramAsync(byte[] data)
        {
            try
            {
                await handshake.SendPlainDataAsync(data);
            }
            catch (Exception ex)
            {
                throw new HandshakeException(ex);
            }
        }

        /// <summary>
        /// handshakeState is set to 1 before BindReader so that everything the handshake writes
        /// lands in handshakeData, and is set to 2 only after that output has been read, so later
        /// writes go to the host. serverName feeds SetClientCertPath, so SetServerName has to come
        /// before this call. A null ticket, or any other failure, is caught: the method returns
        /// null and handshakeState stays 1.
        /// </summary>
        public async System.Threading.Tasks.Task<byte[]> PerformHandshakeAsync(SessionTicket ticket)
        {
            try
            {
                handshakeState = 1;
                handshake = new TlsClientHandshake(clientMode, 0);
                handshake.SetLabel(host._W2E());
                handshake.SetState(this);
                handshake.SetSecureRenegotiation(true);
                handshake.SetTimeout(12288);
                handshake.SetName("TLS_AES_128_GCM_SHA256;TLS_AES_256_GCM_SHA384;TLS_CHACHA20_POLY1305_SHA256");
                handshake.SetTls13Groups("ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1");
                handshake.SetClientCertPath(serverName);
                handshake.SetSessionId(ticket._tac());
                await handshake.BindReader(this);

                var result = handshakeData._kZe();
                handshakeData._tTe();
                handshakeState = 2;
                return result;
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Builds one input from the original connection id's length (through _CIg), the id bytes
        /// and the packet. It then follows the same call order as PacketProtector.Decrypt on a
        /// fresh AES-128 suite keyed with aeadSalt, using nonceMask as the nonce, that input as the
        /// header and ByteArrays._Gyf as the ciphertext. On any exception it returns
        /// ByteArrays._Gyf.
        /// </summary>
        public byte[] ComputeTranscriptTag(byte[] originalConnectionId, byte[] packet)
        {
            try
            {
                var reader = new HandshakeReader();
                reader._CIg(originalConnectionId.Length);
                reader._tWc(originalConnectionId);
                reader._tWc(packet);
                var suite = PacketProtector.CreateAes128Suite();
                if (suite._PdF() is SecurityPolicy)
                {
                    ((SecurityPolicy) suite._PdF())._iSg(false);
                }

                suite._Hbf(aeadSalt, ByteArrays._Gyf);
                suite._orD(nonceMask, reader._bce(), null);
                return suite._SEe(ByteArrays._Gyf);
            }
            catch (Exception)
            {
            }

            return ByteArrays._Gyf;
        }

        /// <summary>
        /// Requires InitializeNextKeys to have run, because DeriveNextKeys reads the current
        /// protector's suite and secret. The old write keys are saved in previousKeys before they
        /// are replaced.
        /// </summary>
        public void RotateTrafficKeys()
        {
            nextReadKeys = PacketProtector.DeriveNextKeys(nextReadKeys);
            previousKeys = nextWriteKeys;
            nextWriteKeys = PacketProtector.DeriveNextKeys(nextWriteKeys);
        }

        /// <summary>
        /// Key updates cannot nest, so a second Begin before End throws. keyUpdateTime is the sum
        /// of ArrayHelper._Fub() and the value the host returns from _ZbG()._DXb(0L).
        /// </summary>
        public void BeginKeyUpdate(long packetNumber, int phase) {
            if (keyUpdating)
            {
                throw new HandshakeException("startKeyUpdating: IsKeyUpdating is true");
            }

            keyUpdating = true;
            keyUpdateTime = ArrayHelper._Fub() + host._ZbG()._DXb(0L);
            keyUpdatePacketNumber = packetNumber;
            keyPhase = phase;
            host._43B("KeyUpdate Start: PktNum(" + packetNumber + "), KeyPhase(" + phase + ")");
        }

        /// <summary>
        /// Must follow BeginKeyUpdate. Restores the -1 packet-number marker and drops the keys
        /// saved by RotateTrafficKeys.
        /// </summary>
        public void EndKeyUpdate() {
            if (!keyUpdating) {
                throw new HandshakeException("endKeyUpdating: IsKeyUpdating is false");
            }

            keyUpdating = false;
            keyUpdateTime = 0L;
            keyUpdatePacketNumber = -1L;
            previousKeys = null;
            host._43B("KeyUpdate End");
        }

        /// <summary>
        /// Clears handshake and key state back to handshakeState 0, but keeps serverName,
        /// clientMode, acceptAllCertificates and the expected and local certificates.
        /// </summary>
        public void Reset() {
            sessionTicket = null;
            handshake = null;
            handshakeData._tTe();
            handshakeState = 0;
            initialKeys = null;
            clientKeys = null;
            serverKeys = null;
            readKeys = null;
            writeKeys = null;
            nextReadKeys = null;
            nextWriteKeys = null;
            initialSalt = InitialSaltBytes;
            aeadSalt = AeadSaltBytes;
            nonceMask = NonceMaskBytes;
            lastConnectionId = ByteArrays._Gyf;
            keyUpdating = false;
            keyPhase = 0;
            keyUpdateTime = 0L;
            previousKeys = null;
            keyUpdatePacketNumber = -1L;
            peerCertificate = null;
        }

        /// <summary>
        /// Always reports zero bytes read.
        /// </summary>
        public async System.Threading.Tasks.Task<int> ReadChunkAsync(byte[] buffer, int offset, int count)
        {
            return await System.Threading.Tasks.Task.FromResult(0);
        }

        /// <summary>
        /// In state 2 the whole buffer goes to host._Qpe; otherwise the whole buffer is appended to
        /// handshakeData. offset, count, level and flags are not used here.
        /// </summary>
        public async System.Threading.Tasks.Task WriteChunkAsync(byte[] buffer, int offset, int count, int level, int flags)
        {
            if (handshakeState == 2)
            {
                await host._Qpe(buffer);
                return;
            }

            handshakeData._HLg(buffer);
        }

        public void WriteAll(byte[] data) {
        }

        public void AttachFilter(HandshakeException filter) {
        }

        public async System.Threading.Tasks.Task FlushAsync()
        {
            await host._j9f();
        }

        public void SetDuplex(bool duplex) {
        }

        /// <summary>
        /// Completes at once without closing anything.
        /// </summary>
        public async System.Threading.Tasks.Task CloseStreamAsync()
        {
            await System.Threading.Tasks.Task.FromResult(0);
        }

        public void FireSSLStatus(string message)
        {
            host._BkD(message);
        }

        /// <summary>
        /// accept[0] is an in/out slot. acceptAllCertificates sets it to true outright. Otherwise,
        /// when an expected certificate is set, its _fne() value is checked only if accept[0] is
        /// still false and that value is not empty. If _P1h matches it against
        /// ChainStatusCodes._RGh, the certificate is accepted; otherwise accept[0] becomes the
        /// result of comparing it with the peer certificate's _fne(). With no expected certificate,
        /// accept[0] keeps its incoming value. The peer certificate is stored before the host sees
        /// the event, and the host gets the same array.
        /// </summary>
        public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
        {
            var cert = new Certificate(certEncoded);
            if (acceptAllCertificates)
            {
                accept[0] = true;
            }
            else if (expectedCertificate != null)
            {
                var hash = expectedCertificate._fne();
                if (!accept[0] && hash.Length > 0)
                {
                    if (ByteArrayUtil._P1h(hash, ChainStatusCodes._RGh))
                    {
                        accept[0] = true;
                    }
                    else
                    {
                        accept[0] = ByteArrayUtil._B3(hash, cert._fne());
                    }
                }
            }

            peerCertificate = cert;
            host._6lA(certEncoded, certSubject, certIssuer, status, accept);
        }

        /// <summary>
        /// The server-side events below pass their arguments to the host unchanged.
        /// </summary>
        public void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
        {
            host._Sm(connectionId, certEncoded, certSubject, certIssuer, status, accept);
        }

        public void FireSSLStatus(string connectionId, string message)
        {
            host._KFb(connectionId, message);
        }

        public void FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject)
        {
            host._ZyC(connectionId, supportedCipherSuites, supportedSignatureAlgs, certStoreType, certStore, certPassword, certSubject);
        }

        /// <summary>
        /// Encryption-level codes used by SetPacketNumber.
        /// </summary>
        public const int LevelInitial = 0;
        public const int LevelZeroRtt = 1;
        public const int LevelHandshake = 2;
        public const int LevelApplication = 3;
        public const int LevelReserved = 4;
        public const int KindInitial = 0;
        public const int KindHandshake = 1;
        public const int KindApplication = 2;
        public const int KindReserved = 3;
        /// <summary>
        /// Default key and header-protection key length in PacketProtector.Create when no suite is
        /// given.
        /// </summary>
        public const int AeadKeyLength = 16;

        public static byte[] KeyMaterialA = new byte[16];
        public static byte[] KeyMaterialB = new byte[12];
        public static byte[] KeyMaterialC = new byte[16];
        public static byte[] KeyMaterialD = new byte[12];
        public static byte[] KeyMaterialE = new byte[20];
        /// <summary>
        /// Sizes match their uses: 16 bytes for the AES-128 key in ComputeTranscriptTag, 12 for its
        /// nonce, and 20 for the initial salt.
        /// </summary>
        public static byte[] AeadSaltBytes = new byte[16];
        public static byte[] NonceMaskBytes = new byte[12];
        public static byte[] InitialSaltBytes = new byte[20];
    }

    /// <summary>
    /// One direction and one generation of packet protection: the traffic secret, the AEAD key, the
    /// IV, the header-protection key and its transform. Instances come only from Create, because
    /// the constructor is private. packetNumber stays -1 until SetPacketNumber assigns it.
    /// </summary>
    internal class PacketProtector {
        private const int Sha256 = 3;
        private const int Sha384 = 4;
        /// <summary>
        /// TLS 1.3 cipher-suite code points, with 772 as the TLS 1.3 version number.
        /// </summary>
        private const int Aes128Gcm = 4865;
        private const int Aes256Gcm = 4866;
        private const int ChaCha20Poly1305 = 4867;
        private const int Tls13 = 772;
        private System.Security.Cryptography.ICryptoTransform headerTransform;
        private CipherSuiteNames cipherSuite;
        public byte[] secret = ByteArrays._Gyf;
        public byte[] key = ByteArrays._Gyf;
        public byte[] iv = ByteArrays._Gyf;
        public byte[] headerProtectionKey = ByteArrays._Gyf;
        public long packetNumber = -1L;
        private PacketProtector() {
        }

        /// <summary>
        /// When ByteArrays._J7 is set, ChaCha20 is refused. For ChaCha20, the first four sample
        /// bytes (read by _7zA) become the counter and the next twelve the nonce. The transform is
        /// re-keyed with them, and a new five-byte array is encrypted in place of the sample. For
        /// AES, the sample itself goes through the single-block ECB encryptor, so a 16-byte sample
        /// gives a 16-byte mask.
        /// </summary>
        public byte[] ComputeHeaderMask(byte[] sample) {
            if (ByteArrays._J7 && cipherSuite._Hrb() == ChaCha20Poly1305) {
                throw new HandshakeException("ChaCha is not supported in FIPS compliance mode.");
            }

            if (cipherSuite._Hrb() == ChaCha20Poly1305) {
                var counter = ByteArrayUtil._7zA(sample, 0, 4, true);
                var nonce = ByteArrayUtil._1gA(sample, 4, 12);
                ((ChaChaTransform) headerTransform)._J8F(headerProtectionKey, nonce, counter);
                sample = new byte[5];
            }

            return headerTransform.TransformFinalBlock(sample, 0, sample.Length);
        }

        /// <summary>
        /// The nonce, the header as associated data and the tag are loaded into the suite before
        /// each call, so one suite object serves every packet.
        /// </summary>
        public byte[] Encrypt(byte[] plaintext, byte[] header, byte[] nonce, byte[] tag) {
            cipherSuite._orD(nonce, header, tag);
            return cipherSuite._NrA(plaintext);
        }

        public byte[] Decrypt(byte[] ciphertext, byte[] header, byte[] nonce) {
            cipherSuite._orD(nonce, header, null);
            return cipherSuite._SEe(ciphertext);
        }

        /// <summary>
        /// Example with a null suite: keySize 16, digest 3 and ivLength 12 give a 16-byte key, a
        /// 12-byte IV, a 16-byte header key and a 128-bit ECB AES encryptor, and the AES-128 suite
        /// is chosen because keySize is 16. A suite with a 32-byte key gets the AES-256 suite
        /// instead. Because a null suite always picks AES-GCM, the final throw can only be reached
        /// with a real suite.
        /// </summary>
        public static PacketProtector Create(byte[] trafficSecret, CipherSuiteNames suite) {
            var protector = new PacketProtector();
            var keySize = (suite == null) ? TlsHandshakeSession.AeadKeyLength : suite._U0D();
            var digest = (suite == null) ? Sha256 : suite._lid();
            var ivLength = (suite == null) ? 12 : suite._pif();

            protector.secret = trafficSecret;
            protector.key = ExpandLabel(digest, trafficSecret, "quic key", keySize);
            protector.iv = ExpandLabel(digest, trafficSecret, "quic iv", ivLength);
            protector.headerProtectionKey = ExpandLabel(digest, trafficSecret, "quic hp", keySize);
            var cipher = (suite == null) ? Aes128Gcm : suite._Hrb();
            if (cipher == Aes128Gcm || cipher == Aes256Gcm) {
                var aes = HmacFactory._rdF("AES");
                aes.Mode = System.Security.Cryptography.CipherMode.ECB;
                aes.KeySize = keySize * 8;
                aes.Key = protector.headerProtectionKey;
                protector.headerTransform = aes.CreateEncryptor();
                protector.cipherSuite = (keySize == 16) ? CreateAes128Suite() : CreateAes256Suite();
                protector.cipherSuite._Hbf(protector.key, ByteArrays._Gyf);

                return protector;
            }

            if (cipher == ChaCha20Poly1305) {
                var chacha = HmacFactory._rdF("chacha20");
                chacha.KeySize = keySize * 8;
                chacha.Key = protector.headerProtectionKey;
                protector.headerTransform = chacha.CreateEncryptor();
                protector.cipherSuite = CreateChaCha20Suite();
                protector.cipherSuite._Hbf(protector.key, ByteArrays._Gyf);

                return protector;
            }

            throw new HandshakeException(202, "Unsupported cipher: " + suite._OqD());
        }

        /// <summary>
        /// Only the packet-protection secret moves forward, through "quic ku" at its own length.
        /// The header-protection key (passed through _ygE) and its transform carry over unchanged,
        /// and the new protector's packetNumber starts at -1.
        /// </summary>
        public static PacketProtector DeriveNextKeys(PacketProtector current) {
            var next = Create(ExpandLabel(current.cipherSuite._lid(), current.secret, "quic ku", current.secret.Length), current.cipherSuite);
            next.headerProtectionKey = ByteArrayUtil._ygE(current.headerProtectionKey);
            next.headerTransform = current.headerTransform;
            return next;
        }

        /// <summary>
        /// Passes the label's bytes from _1Of, ByteArrays._Gyf as context and the requested output
        /// length to _LWC.
        /// </summary>
        public static byte[] ExpandLabel(int digest, byte[] sourceSecret, string label, int length) {
            return CipherSuiteNames._LWC(digest, sourceSecret, ByteArrayUtil._1Of(label), ByteArrays._Gyf, length, ChainStatusCodes._eRf);
        }

        /// <summary>
        /// The AES suites pass true to _9uC and the ChaCha20 suite passes false.
        /// </summary>
        public static CipherSuiteNames CreateAes128Suite() {
            var suite = new CipherSuiteNames("TLS_AES_128_GCM_SHA256", Aes128Gcm, 0, Sha256, "AES-GCM", 128, 1, 0, Tls13);
            suite._9uC(true);
            return suite;
        }

        public static CipherSuiteNames CreateAes256Suite() {
            var suite = new CipherSuiteNames("TLS_AES_256_GCM_SHA384", Aes256Gcm, 0, Sha384, "AES-GCM", 256, 1, 0, Tls13);
            suite._9uC(true);
            return suite;
        }

        public static CipherSuiteNames CreateChaCha20Suite() {
            var suite = new CipherSuiteNames("TLS_CHACHA20_POLY1305_SHA256 ", ChaCha20Poly1305, 0, Sha256, "CHACHA20-POLY1305", 256, 1, 0, Tls13);
            suite._9uC(false);
            return suite;
        }
    }

    internal class SharedUtilities {
        private const int MinIdLength = 8;
        private static char[] hexDigits = {
            '0', '1', '2', '3', '4', '5', '6', '7', '8', '9',
            'A', 'B', 'C', 'D', 'E', 'F'
        };

        private static System.Random random = new System.Random();
        /// <summary>
        /// The length is the first element of _RqF(1) modulo 10, plus 8, so ids are 8 to 17 bytes
        /// long; for example, an element of 23 gives 3 + 8 = 11 bytes.
        /// </summary>
        public static byte[] GenerateConnectionId() {
            return HmacFactory._RqF(HmacFactory._RqF(1)[0] % 10 + MinIdLength);
        }

        /// <summary>
        /// Writes the flag as 1 or 0, then the name bytes, the two values and the _Fub() timestamp.
        /// DeserializeSessionEntry reads them back in exactly this order, so both methods must
        /// change together.
        /// </summary>
        public static byte[] SerializeSessionEntry(bool flag, string name, byte[] firstValue, byte[] secondValue) {
            var node = new Asn1Node();
            node._cuf((flag) ? 1 : 0);
            node._GlA(ByteArrayUtil._1Of(name));
            node._GlA(firstValue);
            node._GlA(secondValue);
            node._oxb(ArrayHelper._Fub());
            return node._WE();
        }

        /// <summary>
        /// Appends five items to values, in the order bool, string, byte[], byte[], timestamp,
        /// without clearing it first. The flag is true for any stored integer above zero.
        /// </summary>
        public static void DeserializeSessionEntry(byte[] data, ObjectList values) {
            var node = new Asn1Node(data);
            var flag = node._YGc() > 0;
            var name = ByteArrayUtil._Gyc(node._Pxb());
            var firstValue = node._Pxb();
            var secondValue = node._Pxb();
            var timestamp = node._poc(0);
            values.Add(flag);
            values.Add(name);
            values.Add(firstValue);
            values.Add(secondValue);
            values.Add(timestamp);
        }

        /// <summary>
        /// Returns a value from 0 up to but not including max; a max of 0 returns 0, and a negative
        /// max makes System.Random throw ArgumentOutOfRangeException. The Random instance is shared
        /// by every caller.
        /// </summary>
        public static int NextRandomInt(int max) {
            return random.Next(0, max);
        }

        public static void Log(string message) {
            System.Console.WriteLine(message);
        }

        /// <summary>
        /// Decimal values separated by commas: {1, 255} gives "[1, 255]", and an empty array gives
        /// "[]".
        /// </summary>
        public static string FormatBytes(byte[] data) {
            var text = "";
            for (var i = 0; i < data.Length; i++) {
                if (text.Length > 0) {
                    text += ", ";
                }

                text += (data[i] & 0xFF).ToString();
            }

            return "[" + text + "]";
        }

        /// <summary>
        /// Each byte gives two uppercase digits, high nibble first: {0x0A, 0xFF} gives "0AFF", and
        /// an empty array gives "".
        /// </summary>
        public static string ToHexString(byte[] data) {
            var builder = new System.Text.StringBuilder();
            for (var i = 0; i < data.Length; i++) {
                builder.Append(hexDigits[(data[i] & 0xFF) >> 4]);
                builder.Append(hexDigits[(data[i] & 0x0F)]);
            }

            return builder.ToString();
        }
    }
}
