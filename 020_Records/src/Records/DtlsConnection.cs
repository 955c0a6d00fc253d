/*
 * Runs one DTLS session over datagrams that the caller carries, in the client role (Connect) or
 * the server role (AcceptConnection), and after the handshake it encrypts outgoing application
 * data and decrypts incoming records. ReceiveDatagram is the inbound entry point: it splits a
 * datagram into records and queues the ones whose H is 22 or 20 (and 21 while a handshake runs) in
 * receivedRecords. It handles every other record at once. The blocking handshake methods drain
 * that queue through ReadRecord and ExpectRecord, and outbound records leave through SendRecords,
 * which packs them into datagrams and hands them to the owner callback. pendingState gathers
 * negotiated parameters and keys while the handshake runs, and currentState holds the contexts
 * that ShouldEncrypt and ShouldDecrypt consult once cipher specs change. handshakeState moves from
 * 0 to 1 to 2, and CheckTimers must be called periodically to drive idle timeouts, heartbeats and
 * flight retransmission.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace Records
{
    internal sealed class DtlsConnection : MibBase, IDtlsCallbacks
    {
        /// <summary>
        /// Seconds, used in three places: ReadRecord's wait deadline (times 1000), the ceiling
        /// Retransmit puts on the doubled retry interval, and the keep-alive give-up time in
        /// CheckTimers (times base.H). SetKeepAliveTimeout changes all three at once.
        /// </summary>
        private int timeoutSeconds = 60;
        /// <summary>
        /// Read in two places: OnClientHello refuses a new ClientHello on an established connection
        /// when this is false, and BuildClientHello adds extension 65281 carrying localVerifyData
        /// only when it is true.
        /// </summary>
        private bool allowRenegotiation = true;
        /// <summary>
        /// Our own certificate. AcceptConnection refuses to run without it, BuildCertificate sends
        /// its chain, BuildCertificateVerify picks a scheme from its key type, and CreateState
        /// copies it into every new ConnectionState as fym.
        /// </summary>
        private CertificateHandle localCertificate = null;
        /// <summary>
        /// Client-side pin: when chain validation fails, VerifyCertificate still treats the peer as
        /// valid if the ss() bytes of this handle equal those of the received certificate.
        /// </summary>
        private CertificateHandle expectedCertificate = null;
        /// <summary>
        /// Set only in the client role, by OnCertificate, to the first certificate the server sent.
        /// </summary>
        private CertificateHandle peerCertificate = null;
        private bool resumeSessions = true;
        /// <summary>
        /// Suite specification passed to CipherSuite.Y when building the offer and to CipherSuite.v
        /// when the server selects a suite. SetHostName writes this field.
        /// </summary>
        private string cipherSuites = "*";
        private bool allowWeakKeys = false;
        private bool requireClientCertificate = false;
        /// <summary>
        /// Largest handshake body slice per record in FragmentHandshake; for example, a 2500-byte
        /// body goes out as pieces of 1024, 1024 and 452 bytes.
        /// </summary>
        private int maxFragmentLength = 1024;
        /// <summary>
        /// SendRecords starts a new datagram whenever adding the next (possibly encrypted) record
        /// would push the current one past this many bytes.
        /// </summary>
        private int maxDatagramSize = 1024;
        private string certificateChainFile = "";
        private string certificatePassword = "";
        private string crlPath = "";
        /// <summary>
        /// Passed to the chain validator; when the bit 2147483648 is set, VerifyCertificate skips
        /// the remoteHost check on the client side.
        /// </summary>
        private int verifyFlags = 0;
        private CertificateVerifyOptions verifyOptions = new CertificateVerifyOptions();
        private int dhKeySize = 2048;
        private string keyLogFile = "";
        private string remoteHost = "";
        private string alpnProtocols = "";
        /// <summary>
        /// Sent as ClientHello extension 13 when not blank, and checked against the server
        /// certificate by VerifyCertificate when pendingState.Q() is true.
        /// </summary>
        private string signatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
        /// <summary>
        /// Offered as extension 10 by the client, and intersected with the client's list by the
        /// server in OnClientHello to choose an elliptic-curve group.
        /// </summary>
        private string supportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
        /// <summary>
        /// Replaced by BuildFinished with a copy of the verify data this side last sent, and
        /// offered back in extension 65281 of the next ClientHello.
        /// </summary>
        private byte[] localVerifyData = PathConstants.f;
        private string negotiatedAlpn = "";
        private bool isClient = true;
        /// <summary>
        /// 0 when idle or shut down, 1 while a handshake runs (IsHandshakeInProgress), 2 once
        /// OnHandshakeComplete has finished (IsConnected).
        /// </summary>
        private int handshakeState = 0;
        /// <summary>
        /// Running transcript of handshake messages that CertificateVerify signatures and Finished
        /// verify data are computed over. SendClientHello and ResetState start it afresh, and
        /// OnHandshakeComplete sets it to null.
        /// </summary>
        private ByteBuffer handshakeMessages = null;
        /// <summary>
        /// State whose contexts protect records on the wire; it is null until the first cipher spec
        /// change (or until OnClientHello creates one) and is reused across renegotiations.
        /// </summary>
        private ConnectionState currentState = null;
        /// <summary>
        /// State being negotiated; each handshake step stores randoms, suites, key exchange objects
        /// and the master secret here before BuildChangeCipherSpec and OnChangeCipherSpec install
        /// it.
        /// </summary>
        private ConnectionState pendingState = null;
        /// <summary>
        /// Server-side store used by CacheSession and FindSession; both do nothing while it is
        /// null.
        /// </summary>
        private SessionCache sessionCache = null;
        /// <summary>
        /// Client-side record of the last completed session, created by BuildChangeCipherSpec and
        /// read by CreateState and OnServerHello when offering or accepting resumption.
        /// </summary>
        private ResumableSession clientSession = null;
        private bool isResumed = false;
        /// <summary>
        /// FIFO queue between ReceiveDatagram, which appends, and ReadRecord, which removes from
        /// the front.
        /// </summary>
        private ObjectList2 receivedRecords = new ObjectList2();
        private int[] offeredCipherSuites = new int[0];
        private Hashtable connectionInfo = new Hashtable(5);
        /// <summary>
        /// Random value the server issues in its HelloVerifyRequest; the second ClientHello must
        /// echo it byte for byte.
        /// </summary>
        private byte[] cookie = PathConstants.f;
        /// <summary>
        /// Becomes true when the hello certificate-type extensions contain type 2; it then switches
        /// certificate encoding and parsing and skips chain validation.
        /// </summary>
        private bool useRawPublicKey = false;
        /// <summary>
        /// Gates HexDump, TraceDebug and the extra AEAD dumps.
        /// </summary>
        private bool debugDump = false;
        /// <summary>
        /// Log drops messages whose level is above this value; LogRecordTrace also runs when it is
        /// 3 or more.
        /// </summary>
        private int logLevel = 1;
        private bool traceEnabled = false;
        /// <summary>
        /// Epoch stamped on outgoing records; BuildChangeCipherSpec increments it and resets
        /// writeSequence, and ShouldEncrypt only encrypts records with epoch above 0.
        /// </summary>
        private int writeEpoch = 0;
        /// <summary>
        /// Per-record counter, post-incremented for every record built (including each handshake
        /// fragment, alert, heartbeat and retransmitted record).
        /// </summary>
        private long writeSequence = 0L;
        /// <summary>
        /// Handshake message counter; every fragment of one message shares the value
        /// FragmentHandshake takes from it.
        /// </summary>
        private int sendMessageSequence = 0;
        /// <summary>
        /// Epoch ReadRecord requires on incoming 22 and 20 records; a 20 record increments it and
        /// resets readSequence.
        /// </summary>
        private int readEpoch = 0;
        /// <summary>
        /// Lowest sequence number ReadRecord accepts on a handshake record; it advances by one for
        /// each accepted 22 record, not to the received value.
        /// </summary>
        private int readSequence = 0;
        /// <summary>
        /// Next handshake message sequence ReadRecord accepts; it advances only when a message is
        /// complete, so all fragments of one message must carry the same value.
        /// </summary>
        private int receiveMessageSequence = 0;
        /// <summary>
        /// Last flight sent as retransmittable, holding the plaintext DtlsRecord objects so
        /// Retransmit can re-encrypt them with new sequence numbers.
        /// </summary>
        private ObjectList2 retransmitFlight = new ObjectList2();
        /// <summary>
        /// Absolute SystemClock.X() value after which CheckTimers resends retransmitFlight; 0 when
        /// nothing is pending.
        /// </summary>
        private long retransmitDeadline = 0L;
        /// <summary>
        /// Current retransmit wait; it starts at 1000 and Retransmit doubles it, so successive
        /// waits are 1000, 2000, 4000 and so on until ClearRetransmit resets it.
        /// </summary>
        private long retransmitInterval = 1000L;
        /// <summary>
        /// When false, heartbeat records are ignored and no keep-alive extension is sent or
        /// accepted.
        /// </summary>
        private bool keepAliveEnabled = false;
        /// <summary>
        /// Our value for extension 15, sent in ClientHello and echoed in ServerHello; OnHeartbeat
        /// answers requests only when it is 1.
        /// </summary>
        private int keepAliveMode = 1;
        /// <summary>
        /// Mode the peer advertised in extension 15 (1 or 2); CheckTimers sends heartbeat requests
        /// only when it is 1.
        /// </summary>
        private int peerKeepAliveMode = 0;
        /// <summary>
        /// Time of the last heartbeat request; 0 means no request is outstanding, and a heartbeat
        /// response resets it to 0.
        /// </summary>
        private long lastHeartbeatSent = 0L;
        /// <summary>
        /// Time the current run of unanswered heartbeat requests began; CheckTimers gives up once
        /// timeoutSeconds have passed since then.
        /// </summary>
        private long heartbeatStart = 0L;
        /// <summary>
        /// Seconds of silence after which CheckTimers sends the first heartbeat request.
        /// </summary>
        private int heartbeatIdle = 60;
        /// <summary>
        /// Seconds between repeated heartbeat requests while no response has arrived.
        /// </summary>
        private int heartbeatInterval = 2;
        /// <summary>
        /// Stamped on every datagram passed to ReceiveDatagram, even one that fails to parse; 0
        /// until the first datagram, which disables both timers in CheckTimers.
        /// </summary>
        private long lastReceived = 0L;
        /// <summary>
        /// Receiver of every Notify* callback; when null, the callbacks do nothing and
        /// ConfirmCertificate accepts only a fully valid certificate.
        /// </summary>
        private IDtlsCallbacks owner = null;

        /// <summary>
        /// The component argument goes unchanged to the MibBase constructor; owner may be null.
        /// </summary>
        public DtlsConnection(IDtlsCallbacks owner, object component) : base(component)
        {
            this.owner = owner;
        }

        public bool IsClient()
        {
            return isClient;
        }

        public void SetLocalCertificate(CertificateHandle certificate)
        {
            localCertificate = certificate;
        }

        public CertificateHandle GetLocalCertificate()
        {
            return localCertificate;
        }

        public void SetExpectedCertificate(CertificateHandle certificate)
        {
            expectedCertificate = certificate;
        }

        public CertificateHandle GetPeerCertificate()
        {
            return peerCertificate;
        }

        public override int GetLogLevel()
        {
            return logLevel;
        }

        public override void SetLogLevel(int level)
        {
            logLevel = level;
        }

        public void SetTraceEnabled(bool enabled)
        {
            traceEnabled = enabled;
        }

        public void SetRequireClientCertificate(bool required)
        {
            requireClientCertificate = required;
        }

        /// <summary>
        /// Despite the name, the value is stored in cipherSuites, the suite specification later
        /// handed to CipherSuite.Y and CipherSuite.v.
        /// </summary>
        public void SetHostName(string value)
        {
            cipherSuites = value;
        }

        public void SetVerifyOptions(CertificateVerifyOptions options)
        {
            verifyOptions = options;
        }

        public void SetCrlPath(string path)
        {
            crlPath = path;
        }

        public void SetCertificateChainFile(string path)
        {
            certificateChainFile = path;
        }

        public void SetCertificatePassword(string password)
        {
            certificatePassword = password;
        }

        public void SetResumeSessions(bool resume)
        {
            resumeSessions = resume;
        }

        public void SetAllowRenegotiation(bool allow)
        {
            allowRenegotiation = allow;
        }

        /// <summary>
        /// Flags reach CertificateChainValidator.n unchanged; VerifyCertificate also tests the
        /// 2147483648 bit itself before the host-name check.
        /// </summary>
        public void SetVerifyFlags(int flags)
        {
            verifyFlags = flags;
        }

        public void SetSignatureAlgorithms(string algorithms)
        {
            signatureAlgorithms = algorithms;
        }

        public void SetSupportedGroups(string groups)
        {
            supportedGroups = groups;
        }

        public void SetKeyLogFile(string path)
        {
            keyLogFile = path;
        }

        /// <summary>
        /// The same value also bounds ReadRecord's waits and the retransmit back-off, not only the
        /// heartbeat give-up time.
        /// </summary>
        public void SetKeepAliveTimeout(int seconds)
        {
            timeoutSeconds = seconds;
        }

        public void SetKeepAliveMode(int mode)
        {
            keepAliveMode = mode;
        }

        public void SetKeepAliveEnabled(bool enabled)
        {
            keepAliveEnabled = enabled;
        }

        public void SetHeartbeatIdle(int seconds)
        {
            heartbeatIdle = seconds;
        }

        public void SetHeartbeatInterval(int seconds)
        {
            heartbeatInterval = seconds;
        }

        /// <summary>
        /// The table is filled by OnHandshakeComplete and replaced by a new one in ResetState, so a
        /// reference obtained before a new handshake stops being updated.
        /// </summary>
        public Hashtable GetConnectionInfo()
        {
            return connectionInfo;
        }

        /// <summary>
        /// Blocking client handshake; it returns only after the server's Finished has been
        /// verified, or throws the SnmpException that ended it.
        /// </summary>
        public void Connect()
        {
            DtlsRecord record = null;
            HandshakeFragment fragment = new HandshakeFragment();
            // ResetState runs first so no keys, epochs or sequence numbers from a previous session
            // leak in; the queue is cleared here too so records left from a previous session are
            // discarded.
            ResetState();
            receivedRecords = new ObjectList2();
            isClient = true;
            // isClient must already be true here, because CreateState stores the fresh random as
            // the client random only in that role.
            pendingState = CreateState();
            handshakeState = 1;
            try
            {
                SendClientHello(PathConstants.f);
                // The first reply may be message 2 or 3. For 3, the cookie from the
                // HelloVerifyRequest is sent in a second ClientHello, and since SendClientHello
                // restarts the transcript, the first exchange is left out of the Finished
                // computation.
                record = ExpectRecord(22, new int[] { 2, 3 });
                fragment.Y(record.M);
                ObjectList2 flight;
                if (record.c == 3)
                {
                    HelloVerifyRequest verifyRequest = new HelloVerifyRequest();
                    verifyRequest.Y(fragment.M);
                    SendClientHello(verifyRequest.B);
                    record = ExpectRecord(22, new int[] { 2 });
                    fragment.Y(record.M);
                }
                OnServerHello(new ByteBuffer(fragment.M));
                // Messages 11, 12 and 13 are accepted in any order and any number of times;
                // message 14 ends the server's flight.
                while (true)
                {
                    record = ExpectRecord(22, new int[] { 11, 12, 13, 14 });
                    fragment.Y(record.M);
                    if (record.c == 11)
                    {
                        OnCertificate(new ByteBuffer(fragment.M));
                    }
                    else if (record.c == 12)
                    {
                        OnServerKeyExchange(new ByteBuffer(fragment.M));
                    }
                    else if (record.c == 13)
                    {
                        OnCertificateRequest(new ByteBuffer(fragment.M));
                    }
                    else if (record.c == 14)
                    {
                        break;
                    }
                }
                // Order matters: BuildClientKeyExchange derives the master secret and keys,
                // BuildChangeCipherSpec then moves to the next write epoch, so the Finished built
                // after it is encrypted by SendRecords. Each AddHandshakeMessage also extends the
                // transcript that the later CertificateVerify and Finished cover.
                flight = new ObjectList2();
                // pendingState.fyj is set only by OnCertificateRequest, so the client sends a
                // Certificate (possibly empty) only when the server asked for one.
                if (pendingState.fyj)
                {
                    AddHandshakeMessage(11, BuildCertificate(), flight);
                }
                AddHandshakeMessage(16, BuildClientKeyExchange(), flight);
                if (pendingState.fyj)
                {
                    if (localCertificate != null)
                    {
                        AddHandshakeMessage(15, BuildCertificateVerify(), flight);
                    }
                }
                flight.Add(BuildChangeCipherSpec());
                AddHandshakeMessage(20, BuildFinished(pendingState), flight);
                // Sent as retransmittable, so CheckTimers resends the whole flight until
                // HandleRetransmission sees the server's reply.
                SendRecords(flight, true);
                record = ExpectRecord(20, null);
                // The read side must switch before the Finished is read, because ReadRecord
                // decrypts only once currentState reports a ready read context and the 20 record
                // has advanced readEpoch.
                OnChangeCipherSpec();
                record = ExpectRecord(22, new int[] { 20 });
                fragment.Y(record.M);
                OnFinished(new ByteBuffer(fragment.M));
            }
            catch (SnmpException ex)
            {
                NotifyConnectionStatus(ex.M(), ex.s());
                throw ex;
            }
            OnHandshakeComplete();
        }

        public void Shutdown()
        {
            // Does nothing when already idle. wasConnected is captured before handshakeState is
            // cleared, so NotifyShutdown fires only for an established connection, not one stopped
            // mid-handshake.
            if (handshakeState != 0)
            {
                bool wasConnected = IsConnected();
                handshakeState = 0;
                SendCloseNotify();
                if (wasConnected) NotifyShutdown(0, "OK");
            }
        }

        /// <summary>
        /// Blocking server handshake, mirroring Connect: cookie exchange, full or resumed
        /// negotiation, then our ChangeCipherSpec and Finished.
        /// </summary>
        public void AcceptConnection()
        {
            // Both checks throw 404 before any state is reset; the second requires the certificate
            // handle to report a usable private key through sw().
            if (localCertificate == null) throw new SnmpException(404, "Server certificate is required");
            if (!localCertificate.sw()) throw new SnmpException(404, "Server certificate private key is required");
            DtlsRecord record = null;
            HandshakeFragment fragment = new HandshakeFragment();
            ObjectList2 verifyFlight = new ObjectList2();
            // ResetState leaves receivedRecords alone, so a ClientHello already fed in through
            // ReceiveDatagram before this call is still waiting for the first ExpectRecord.
            ResetState();
            isClient = false;
            handshakeState = 1;
            try
            {
                // The first ClientHello is only checked for message type 1; it is answered with a
                // HelloVerifyRequest carrying a new random cookie, and its contents are never
                // negotiated.
                record = ExpectRecord(22, new int[] { 1 });
                AddHandshakeMessage(3, BuildHelloVerifyRequest(), verifyFlight);
                SendRecords(verifyFlight, true);
                handshakeMessages.B();
                record = ExpectRecord(22, new int[] { 1 });
                fragment.Y(record.M);
                HelloMessage cookieHello = new HelloMessage(true);
                cookieHello.r(new ByteBuffer(fragment.M));
                // A missing cookie or one that differs from what BuildHelloVerifyRequest stored
                // ends the handshake with 403.
                if (cookieHello.f == null || !SnmpConvert.Y(cookie, cookieHello.f))
                {
                    throw new SnmpException(403, "Invalid cookie in ClientHello");
                }
                // The same fragment bytes are parsed again, this time to negotiate suite, group,
                // extensions and resumption.
                OnClientHello(new ByteBuffer(fragment.M));
                ObjectList2 flight = new ObjectList2();
                AddHandshakeMessage(2, BuildServerHello(pendingState), flight);
                // When OnClientHello found a cached session, the flight is just ServerHello,
                // ChangeCipherSpec and Finished, sent together below; the client's messages are
                // not awaited.
                if (!isResumed)
                {
                    // The Certificate and CertificateRequest are omitted when
                    // pendingState.q.O.Kh() is true for the chosen suite.
                    if (localCertificate != null && !pendingState.q.O.Kh())
                    {
                        AddHandshakeMessage(11, BuildCertificate(), flight);
                    }
                    byte[] keyExchange = BuildServerKeyExchange();
                    // BuildServerKeyExchange returns a zero-length array for suites it does not
                    // handle, and then no 12 message is sent.
                    if (keyExchange.Length != 0)
                    {
                        AddHandshakeMessage(12, keyExchange, flight);
                    }
                    if (requireClientCertificate && !pendingState.q.O.Kh())
                    {
                        AddHandshakeMessage(13, BuildCertificateRequest(), flight);
                    }
                    // Message 14 has a PathConstants.f body; after this flight is sent it is
                    // cleared so the final ChangeCipherSpec and Finished form a separate flight.
                    AddHandshakeMessage(14, PathConstants.f, flight);
                    SendRecords(flight, true);
                    flight.Clear();
                    // The client may send message 11 before message 16; message 16 ends the loop.
                    while (true)
                    {
                        record = ExpectRecord(22, new int[] { 11, 16 });
                        fragment.Y(record.M);
                        if (record.c == 11)
                        {
                            OnCertificate(new ByteBuffer(fragment.M));
                        }
                        else
                        {
                            OnClientKeyExchange(new ByteBuffer(fragment.M));
                            break;
                        }
                    }
                    // ReadRecord is called directly because either a 22 record with message 15 or
                    // a 20 record may come next.
                    record = ReadRecord();
                    if (record.H != 22 && record.H != 20) throw new SnmpException(403, "Invalid record is received");
                    if (record.H == 22)
                    {
                        if (record.c != 15) throw new SnmpException(403, "Invalid record is received");
                        fragment.Y(record.M);
                        OnCertificateVerify(new ByteBuffer(fragment.M));
                        // ReadRecord never adds message 15 to the transcript, so it is appended
                        // only after its signature has been checked against the messages before
                        // it.
                        AppendHandshakeMessage(record);
                        record = ExpectRecord(20, null);
                    }
                    OnChangeCipherSpec();
                    record = ExpectRecord(22, new int[] { 20 });
                    fragment.Y(record.M);
                    OnFinished(new ByteBuffer(fragment.M));
                    // The client's Finished is appended only after it was verified against the
                    // transcript without it, so the server's own Finished below covers it.
                    AppendHandshakeMessage(record);
                }
                // BuildChangeCipherSpec also caches the session (server role) and increments
                // writeEpoch, so the Finished built next is encrypted.
                flight.Add(BuildChangeCipherSpec());
                AddHandshakeMessage(20, BuildFinished(pendingState), flight);
                SendRecords(flight, true);
            }
            catch (SnmpException ex)
            {
                NotifyConnectionStatus(ex.M(), ex.s());
                throw ex;
            }
            OnHandshakeComplete();
        }

        public void SendApplicationData(byte[] data)
        {
            // Only allowed once handshakeState is 2; null or zero-length data is ignored without
            // error, and more than 16384 bytes throws 202.
            if (handshakeState != 2) throw new SnmpException(202, "Cannot send application data before handshake is done");
            if (data == null || data.Length == 0) return;
            if (data.Length > 16384) throw new SnmpException(202, "Datagram is too large");
            // Uses the current write epoch, which is above 0 after the handshake, so SendRecords
            // encrypts it; it is not kept for retransmission.
            DtlsRecord record = new DtlsRecord(23, writeEpoch, writeSequence++, data);
            SendRecord(record, false);
        }

        /// <summary>
        /// Feed each received datagram here; it may hold several records, processed in order.
        /// </summary>
        public void ReceiveDatagram(byte[] datagram)
        {
            try
            {
                // Stamped before parsing, so even a datagram that turns out malformed resets the
                // idle and keep-alive timers.
                lastReceived = SystemClock.X();
                ObjectList2 records = ParseRecords(datagram);
                for (int i = 0; i < records.Count; i++)
                {
                    DtlsRecord record = (DtlsRecord)records[i];
                    if (record.H == 22 || record.H == 20)
                    {
                        // Not processed here; ReadRecord decrypts, validates and reassembles them
                        // when a handshake method asks for the next record.
                        receivedRecords.Add(record);
                    }
                    else if (record.H == 21)
                    {
                        // Outside a handshake, 21 records are handled at once; during a handshake
                        // they are queued so ExpectRecord can report them.
                        if (!IsHandshakeInProgress())
                        {
                            AlertMessage alert;
                            try
                            {
                                record = DecryptRecord(record);
                            }
                            catch (Exception ex)
                            {
                                LogDebug("Cannot decrypt received Alert: " + SnmpException.M(ex), "Info");
                                // The return leaves the whole method, so any records after an
                                // undecryptable 21 record in the same datagram are dropped.
                                return;
                            }
                            alert = ParseAlert(record.M);
                            // When alert.A() is true and the connection is not already idle, the
                            // peer gets a close notify and the owner a normal shutdown. Otherwise,
                            // alerts for which h() is true shut down with 405 and throw; the rest
                            // are only logged.
                            if (alert.A())
                            {
                                if (handshakeState != 0)
                                {
                                    handshakeState = 0;
                                    SendCloseNotify();
                                    NotifyShutdown(0, "OK");
                                }
                            }
                            else
                            {
                                string description = alert.F();
                                if (alert.h())
                                {
                                    NotifyShutdown(405, description);
                                    throw new SnmpException((Exception)new SnmpException(405, "Received fatal alert: " + description));
                                }
                                LogDebug("Warning Alert: " + description, "Info");
                            }
                        }
                        else
                        {
                            receivedRecords.Add(record);
                        }
                    }
                    else if (record.H == 24)
                    {
                        // 24 records are dropped during a handshake (again returning before later
                        // records), and any that arrive afterwards also clear a pending retransmit
                        // flight.
                        if (IsHandshakeInProgress()) return;
                        ClearRetransmit();
                        if (!keepAliveEnabled) return;
                        OnHeartbeat(record);
                    }
                    else
                    {
                        ClearRetransmit();
                        OnApplicationData(record);
                    }
                }
            }
            catch (SnmpException ex)
            {
                // Code 400 marks records that are discarded rather than fatal, such as unparsable
                // datagrams and records that fail to decrypt in OnApplicationData or OnHeartbeat.
                // These are logged and swallowed; every other failure propagates.
                if (ex.M() == 400)
                {
                    LogDebug(ex.s(), "Info");
                    if (debugDump) HexDump("", datagram);
                }
                else
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Must be called periodically; any of its checks can throw SnmpException 201, which the
        /// caller must treat as the end of the connection.
        /// </summary>
        public override void CheckTimers()
        {
            // Idle timeout applies only when base.f is positive, something has been received, and
            // the connection is established. For example, with base.f 30 and base.H 1000, it
            // throws once 30000 clock units pass with no datagram.
            if (base.f > 0 && lastReceived > 0L && IsConnected())
            {
                long idleRemaining = lastReceived + base.f * base.H - SystemClock.X();
                if (idleRemaining <= 0L)
                {
                    throw new SnmpException(201, "Connection idle timeout");
                }
            }
            // Keep-alive runs only when the peer advertised mode 1. After heartbeatIdle seconds of
            // silence, a first request is sent and heartbeatStart recorded, then requests repeat
            // every heartbeatInterval seconds. With 60, 2 and timeoutSeconds 60, requests go out
            // at 60 s of silence and every 2 s after, and it throws after 60 more seconds without
            // a response.
            if (peerKeepAliveMode == 1 && lastReceived > 0L && IsConnected())
            {
                long keepAliveRemaining = lastReceived + heartbeatIdle * base.H - SystemClock.X();
                if (keepAliveRemaining <= 0L)
                {
                    if (lastHeartbeatSent > 0L)
                    {
                        if (SystemClock.X() - heartbeatStart > timeoutSeconds * base.H)
                        {
                            throw new SnmpException(201, "Connection keepAlive timeout");
                        }
                        if (SystemClock.X() - lastHeartbeatSent > heartbeatInterval * base.H)
                        {
                            SendHeartbeatRequest();
                            lastHeartbeatSent = SystemClock.X();
                        }
                    }
                    else
                    {
                        heartbeatStart = SystemClock.X();
                        LogDebug("Connection idle exceeds the KeepAlive time, send Heartbeat Request", "Heartbeat");
                        SendHeartbeatRequest();
                        lastHeartbeatSent = SystemClock.X();
                    }
                }
            }
            // Retransmission applies only during a handshake; Retransmit itself throws 201 once
            // the doubled interval exceeds timeoutSeconds.
            if (retransmitFlight.Count > 0 && IsHandshakeInProgress())
            {
                if (SystemClock.X() > retransmitDeadline)
                {
                    LogDebug("The retransmit timer expires", "Retransmission");
                    Retransmit();
                }
            }
        }

        /// <summary>
        /// Checks only the first record of the datagram: it must have H 22 and carry handshake
        /// message type 1. A malformed datagram makes ParseRecords throw SnmpException 400 instead
        /// of returning false.
        /// </summary>
        public static bool IsClientHelloDatagram(byte[] datagram)
        {
            ObjectList2 records = ParseRecords(datagram);
            if (records.Count > 0)
            {
                DtlsRecord record = (DtlsRecord)records[0];
                if (record.H != 22) return false;
                HandshakeFragment fragment = ParseFragment(record.M);
                if (fragment.B == 1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Clears per-handshake state; configuration fields, keep-alive timestamps,
        /// localVerifyData, peerKeepAliveMode and receivedRecords are left as they are.
        /// </summary>
        private void ResetState()
        {
            isClient = true;
            currentState = pendingState = null;
            negotiatedAlpn = "";
            handshakeState = 0;
            handshakeMessages = new ByteBuffer();
            sessionCache = null;
            clientSession = null;
            isResumed = false;
            offeredCipherSuites = new int[0];
            connectionInfo = new Hashtable(5);
            cookie = PathConstants.f;
            useRawPublicKey = false;
            writeEpoch = 0;
            writeSequence = 0L;
            sendMessageSequence = 0;
            readEpoch = 0;
            readSequence = 0;
            receiveMessageSequence = 0;
            retransmitFlight = new ObjectList2();
            retransmitDeadline = 0L;
            retransmitInterval = 1000L;
        }

        /// <summary>
        /// Returns the next usable record, blocking until one is queued. For 22 records it returns
        /// only complete handshake messages, with fragments merged and the message type copied into
        /// record.c. Records that fail a check are logged and skipped.
        /// </summary>
        private DtlsRecord ReadRecord()
        {
            // Reassembly state lives only for one call, so every fragment of a message must
            // arrive, in order, before this call returns.
            HandshakeFragment assembled = null;
            int expectedOffset = 0;
            // One deadline per call; the code treats SystemClock.X() as milliseconds, so
            // timeoutSeconds 60 allows 60000 of them in total for the message.
            long deadline = SystemClock.X() + timeoutSeconds * 1000;
            while (true)
            {
                // Loops calling NotifyPollData until ReceiveDatagram has queued something,
                // throwing 201 once the deadline passes.
                while (receivedRecords.Count == 0)
                {
                    lock (ffg)
                    {
                        if (ffc != null) Q();
                    }
                    NotifyPollData();
                    if (deadline < SystemClock.X()) throw new SnmpException(201, "Timeout");
                }
                DtlsRecord record = (DtlsRecord)receivedRecords[0];
                receivedRecords.RemoveAt(0);
                try
                {
                    // Records in epoch 0, or arriving before the read context is ready, stay as
                    // they are; a decryption failure becomes code 400, which the catch below turns
                    // into skipping this record.
                    if (ShouldDecrypt(record))
                    {
                        byte[] encrypted = record.d();
                        byte[] decrypted = null;
                        try
                        {
                            record = DecryptRecord(record);
                            decrypted = record.d();
                        }
                        catch (Exception ex)
                        {
                            throw new SnmpException(400, "Cannot decrypt received records: " + SnmpException.M(ex));
                        }
                        LogRecordTrace(decrypted, encrypted, false);
                    }
                    else
                    {
                        byte[] plain = record.d();
                        LogRecordTrace(plain, PathConstants.f, false);
                    }
                    if (record.H == 22 || record.H == 20)
                    {
                        // Runs before the epoch and sequence checks so that a retransmitted
                        // earlier flight from the peer still makes us resend ours, even though
                        // that record is then discarded.
                        HandleRetransmission(record);
                        if (!IsHandshakeInProgress()) throw new SnmpException(400, "Handshake is done or not started, discard the handshake records");
                        // The epoch must equal readEpoch exactly, and record.gip may not be below
                        // readSequence; either failure drops only this record.
                        if (record.o != readEpoch) throw new SnmpException(400, "Invalid Epoch value: " + record.o.ToString() + ", expected: " + readEpoch.ToString());
                        if (record.gip < readSequence) throw new SnmpException(400, "Invalid Sequence Number value: " + record.gip.ToString() + ", expected: " + readSequence.ToString());
                    }
                    switch (record.H)
                    {
                        case 22:
                            HandshakeFragment fragment = ParseFragment(record.M);
                            // Duplicates and out-of-order messages are dropped, not buffered, so a
                            // message that arrives early is lost and must be retransmitted by the
                            // peer.
                            if (fragment.y != receiveMessageSequence)
                            {
                                throw new SnmpException(400, "Reordered/Duplicated DTLS handshake message, discard it. Message Sequence: " + fragment.y.ToString() + ", expected: " + receiveMessageSequence.ToString());
                            }
                            record.c = fragment.B;
                            // Advanced once per accepted 22 record, including each fragment.
                            readSequence++;
                            // A fragment shorter than its message's total length W must start
                            // exactly where the previous one ended. For a 2500-byte message sent
                            // as 1024@0, 1024@1024 and 452@2048, expectedOffset goes 1024, 2048,
                            // 2500, and the third piece completes it.
                            if (fragment.W > fragment.t)
                            {
                                if (fragment.X != expectedOffset)
                                {
                                    throw new SnmpException(400, "Incoming fragmented handshake message with invalid FragmentOffset: " + fragment.X.ToString() + ", but expected: " + expectedOffset.ToString());
                                }
                                if (fragment.X == 0)
                                {
                                    assembled = fragment;
                                }
                                else
                                {
                                    assembled.t += fragment.t;
                                    assembled.M = SnmpConvert.ES(assembled.M, fragment.M);
                                }
                                expectedOffset = assembled.t;
                                if (assembled.t == assembled.W)
                                {
                                    // Once assembled.t reaches W, the record's payload is replaced
                                    // by the assembled fragment's serialization, so callers see
                                    // one unfragmented message.
                                    record.M = assembled.U();
                                    fragment = assembled;
                                }
                            }
                            if (fragment.t == fragment.W)
                            {
                                // Types 0, 20 and 15 are kept out of the transcript here; the
                                // callers that verify messages 20 and 15 append them themselves
                                // afterwards.
                                if (record.c != 0 && record.c != 20 && record.c != 15)
                                {
                                    AppendHandshakeMessage(record);
                                }
                                receiveMessageSequence++;
                                return record;
                            }
                            // An incomplete message leaves the switch and continues the outer loop
                            // to read the next fragment.
                            break;
                        case 20:
                            // A 20 record moves reading to the next epoch, restarting the sequence
                            // check from 0.
                            readEpoch++;
                            readSequence = 0;
                            return record;
                        case 21:
                            return record;
                        default:
                            return record;
                    }
                }
                catch (SnmpException ex)
                {
                    if (ex.M() == 400)
                    {
                        LogDebug(ex.s(), "Info");
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }
        }

        /// <summary>
        /// Wraps ReadRecord and enforces what must come next. A 21 record where something else was
        /// expected becomes a 405 carrying the alert text, any other mismatch becomes 401, and a
        /// null messageTypes accepts any message; for example, ExpectRecord(22, {2, 3}) receiving
        /// message 11 throws "Invalid Handshake message: 11".
        /// </summary>
        private DtlsRecord ExpectRecord(int contentType, int[] messageTypes)
        {
            DtlsRecord record = ReadRecord();
            if (record.H != contentType)
            {
                if (record.H == 21)
                {
                    AlertMessage alert = ParseAlert(record.M);
                    throw new SnmpException((Exception)new SnmpException(405, "Received alert: " + alert.F()));
                }
                throw new SnmpException(401, "Invalid record: " + record.H.ToString());
            }
            if (messageTypes == null) return record;
            for (int i = 0; i < messageTypes.Length; i++)
            {
                if (record.c == messageTypes[i])
                {
                    return record;
                }
            }
            throw new SnmpException(401, "Invalid Handshake message: " + record.c.ToString());
        }

        /// <summary>
        /// Splits one handshake body into records of at most maxFragmentLength bytes, all with the
        /// same message sequence and each taking its own writeSequence value. A zero-length body
        /// still yields one record, and a body of exactly 1024 bytes yields one full piece.
        /// </summary>
        private ObjectList2 FragmentHandshake(int messageType, byte[] body)
        {
            int messageSequence = sendMessageSequence++;
            ObjectList2 records = new ObjectList2();
            int offset = 0;
            while (true)
            {
                // Takes maxFragmentLength while more than that remains after offset, otherwise the
                // remainder: for 2500 bytes this gives 1024 (0+1024<2500), 1024 (2048<2500), then
                // 452.
                int length = offset + maxFragmentLength < body.Length ? maxFragmentLength : body.Length - offset;
                HandshakeFragment fragment = new HandshakeFragment(messageType, body.Length, messageSequence, offset, length, SnmpConvert.V(body, offset, length));
                offset += length;
                DtlsRecord record = new DtlsRecord();
                record.H = 22;
                record.y = 65277;
                record.o = writeEpoch;
                record.gip = writeSequence++;
                record.M = fragment.U();
                record.c = messageType;
                records.Add(record);
                if (offset >= body.Length)
                {
                    break;
                }
            }
            return records;
        }

        private void AddHandshakeMessage(int messageType, byte[] body, ObjectList2 flight)
        {
            ObjectList2 records = FragmentHandshake(messageType, body);
            HandshakeFragment whole;
            for (int i = 0; i < records.Count; i++)
            {
                flight.Add((DtlsRecord)records[i]);
            }
            // The transcript receives one unfragmented copy with offset 0 and the full length,
            // using the sequence just taken, so the transcript does not depend on how the message
            // was split.
            whole = new HandshakeFragment(messageType, body.Length, sendMessageSequence - 1, 0, body.Length, body);
            handshakeMessages.l(whole.U());
        }

        /// <summary>
        /// Epoch 0 records are always sent in plaintext; later ones are encrypted only when
        /// currentState reports its write context ready through n().
        /// </summary>
        private bool ShouldEncrypt(DtlsRecord record)
        {
            return currentState != null && currentState.n() && record.o > 0;
        }

        /// <summary>
        /// The read-side counterpart of ShouldEncrypt, checking currentState.U().
        /// </summary>
        private bool ShouldDecrypt(DtlsRecord record)
        {
            return currentState != null && currentState.U() && record.o > 0;
        }

        /// <summary>
        /// Produces the serialized record bytes with a protected payload, either by the AEAD path
        /// when the write suite reports KV() or by MAC, optional explicit IV, padding and cipher
        /// otherwise.
        /// </summary>
        private byte[] EncryptRecord(DtlsRecord record)
        {
            byte contentType = (byte)record.H;
            ByteBuffer plain = new ByteBuffer();
            int blockSize = currentState.fyo.O.F();
            byte[] payload = record.M;
            DtlsRecord encrypted = new DtlsRecord();
            encrypted.H = record.H;
            encrypted.y = record.y;
            encrypted.o = record.o;
            encrypted.gip = record.gip;
            // Epoch followed by gip; the first 8 bytes of this buffer are also copied in front of
            // the AEAD ciphertext, where DecryptRecord reads them back as the explicit nonce.
            ByteBuffer sequence = new ByteBuffer();
            sequence.i(record.o);
            sequence.wY(record.gip);
            if (currentState.fyo.O.KV())
            {
                byte[] cipherText = null;
                ByteBuffer nonce = new ByteBuffer();
                // Additional data covers the sequence, H, y and the plaintext length;
                // DecryptRecord rebuilds it from the record header and the length left after
                // removing the nonce and tag.
                ByteBuffer additionalData = new ByteBuffer();
                nonce.l(currentState.fyo.d());
                nonce.l(sequence.F());
                additionalData.l(sequence.F());
                additionalData.O(record.H);
                additionalData.i(record.y);
                additionalData.i(record.M.Length);
                try
                {
                    currentState.fyo.O.Y(nonce.F(), additionalData.F(), (byte[])null);
                    cipherText = currentState.fyo.O.r(payload);
                }
                catch (Exception ex)
                {
                    throw new SnmpException(ex);
                }
                if (debugDump)
                {
                    HexDump("AEAD encrypt Nonce", nonce.F());
                    HexDump("AEAD encrypt additional_data", additionalData.F());
                    byte[] key = PathConstants.f;
                    try
                    {
                        key = currentState.fyo.O.i();
                    }
                    catch (Exception)
                    {
                    }
                    HexDump("AEAD encrypt Key", key);
                }
                HexDump("AEAD encrypted data+tag", cipherText);
                encrypted.M = new byte[cipherText.Length + 8];
                ArrayUtils.C(sequence.F(), 0, encrypted.M, 0, 8);
                ArrayUtils.C(cipherText, 0, encrypted.M, 8, cipherText.Length);
                return encrypted.d();
            }
            else
            {
                long sequenceNumber;
                byte[] data, cipherText;
                // For suites where Kc() is false and currentState.p() is true, a random
                // block-sized IV goes in front of the payload; DecryptRecord skips the same number
                // of bytes.
                if (!currentState.fyo.O.Kc() && currentState.p())
                {
                    byte[] iv = HmacComputer.KU(blockSize);
                    plain.l(iv);
                }
                plain.l(payload);
                // The epoch occupies the top 16 bits and gip the rest; epoch 1, sequence 5 gives
                // 0x0001000000000005.
                sequenceNumber = (long)record.o << 48 | record.gip;
                AppendMac(payload, plain, sequenceNumber, contentType);
                if (!currentState.fyo.O.Kc())
                {
                    int length = plain.A();
                    // Pads so payload, MAC, padding bytes and one length byte fill whole blocks.
                    // With blockSize 16 and 45 bytes, (45+1)%16 is 14, giving padding 2 and 48
                    // bytes in total; with 47 bytes the result would be 16, so it becomes 0 and
                    // only the length byte is added.
                    int padding = blockSize - (length + 1) % blockSize;
                    if (padding == blockSize)
                    {
                        padding = 0;
                    }
                    for (int i = 0; i < padding; i++)
                    {
                        plain.O(padding);
                    }
                    plain.O(padding);
                }
                data = plain.F();
                cipherText = null;
                try
                {
                    cipherText = currentState.fyo.O.r(data);
                }
                catch (Exception ex)
                {
                    throw new SnmpException(ex);
                }
                HexDump("Encrypted", cipherText);
                encrypted.M = cipherText;
                return encrypted.d();
            }
        }

        /// <summary>
        /// Inverse of EncryptRecord using the read context pendingState installed in
        /// currentState.q; every failure throws, mostly with code 286.
        /// </summary>
        private DtlsRecord DecryptRecord(DtlsRecord record)
        {
            DtlsRecord result = new DtlsRecord(record);
            int length = record.M.Length;
            if (currentState.q.O.KV())
            {
                ByteBuffer nonce = new ByteBuffer();
                ByteBuffer additionalData = new ByteBuffer();
                byte[] cipherText = PathConstants.f;
                byte[] tag = PathConstants.f;
                // The payload must hold the 8-byte explicit nonce and a tag of Kd() bytes;
                // otherwise an alert is sent before throwing.
                if (length < 8 + currentState.q.O.Kd())
                {
                    SendAlert(2, 50);
                    throw new SnmpException(286, "AEAD encrypted packet is too short.");
                }
                byte[] explicitNonce = SnmpConvert.V(record.M, 0, 8);
                // Whatever lies between nonce and tag is ciphertext: 40 bytes with a 16-byte tag
                // leaves 16.
                int dataLength = length - 8 - currentState.q.O.Kd();
                nonce.l(currentState.q.O.B());
                nonce.l(explicitNonce);
                additionalData.i(record.o);
                additionalData.wY(record.gip);
                additionalData.O(record.H);
                additionalData.i(record.y);
                additionalData.i(dataLength);
                cipherText = SnmpConvert.V(record.M, 8, dataLength);
                tag = SnmpConvert.V(record.M, 8 + dataLength, currentState.q.O.Kd());
                try
                {
                    currentState.q.O.Y(nonce.F(), additionalData.F(), tag);
                    if (debugDump)
                    {
                        HexDump("AEAD decrypt Nonce", nonce.F());
                        HexDump("AEAD decrypt additional_data", additionalData.F());
                        HexDump("AEAD decrypt tag", tag);
                        HexDump("AEAD encrypt Key", currentState.q.O.i());
                        HexDump("AEAD encrypted data", cipherText);
                    }
                    byte[] plainText = currentState.q.O.i(cipherText);
                    HexDump("AEAD decrypted plaintext", plainText);
                    result.M = plainText;
                }
                catch (Exception ex)
                {
                    if (debugDump) TraceDebug("AEAD decrypt failed. (" + SnmpException.M(ex) + ")");
                    throw new SnmpException(286, "AEAD decrypt failed.");
                }
            }
            else
            {
                byte[] data = record.M;
                HexDump("Encrypted data", data);
                byte[] decrypted = PathConstants.f;
                int decryptedLength, padding, ivLength, macLength, contentLength;
                long sequenceNumber;
                byte[] mac;
                try
                {
                    decrypted = currentState.q.O.i(data);
                }
                catch (Exception ex)
                {
                    throw new SnmpException(ex);
                }
                HexDump("Decrypted data", decrypted);
                decryptedLength = decrypted.Length;
                if (decryptedLength == 0)
                {
                    throw new SnmpException(286, "Encrypted packet is too short.");
                }
                padding = 0;
                ivLength = 0;
                if (!currentState.q.O.Kc())
                {
                    // The last decrypted byte gives the padding count and must be smaller than the
                    // decrypted length.
                    padding = decrypted[decryptedLength - 1] & 255;
                    if (padding >= decryptedLength)
                    {
                        throw new SnmpException(286, "Invalid padding found in encrypted packet");
                    }
                    if (currentState.p())
                    {
                        ivLength += currentState.q.O.F();
                    }
                }
                macLength = currentState.q.O.U();
                // Content length excludes the MAC and, for suites where Kc() is false, the padding
                // plus its length byte. For example, 64 decrypted bytes, a 20-byte MAC and padding
                // 3 leave 40, of which the first 16 are skipped when an explicit IV is in use.
                contentLength = decryptedLength - macLength - (currentState.q.O.Kc() ? 0 : padding + 1);
                if (contentLength < ivLength)
                {
                    throw new SnmpException(286, "Encrypted packet is too short.");
                }
                sequenceNumber = (long)record.o << 48 | record.gip;
                mac = ComputeMac(currentState.q, decrypted, ivLength, contentLength - ivLength, sequenceNumber, (byte)record.H);
                // Differences are OR-ed into one value across every padding byte (when E() is
                // true) and every MAC byte, so the loop does not stop at the first mismatch; with
                // padding 3 and 64 bytes it checks bytes 62, 61 and 60.
                int mismatch = 0;
                if (!currentState.q.O.Kc())
                {
                    if (currentState.E())
                    {
                        for (int i = decryptedLength - 2; i >= decryptedLength - 1 - padding; i--)
                        {
                            mismatch |= decrypted[i] ^ (byte)padding;
                        }
                    }
                }
                for (int i = 0; i < macLength; i++)
                {
                    mismatch |= decrypted[contentLength + i] ^ mac[i];
                }
                if (mismatch != 0)
                {
                    throw new SnmpException(286, "Invalid MAC found in encrypted packet");
                }
                result.M = SnmpConvert.V(decrypted, ivLength, contentLength - ivLength);
            }
            return result;
        }

        private void SendRecord(DtlsRecord record, bool retransmittable)
        {
            ObjectList2 records = new ObjectList2();
            records.Add(record);
            SendRecords(records, retransmittable);
        }

        /// <summary>
        /// Encrypts each record as needed, packs the results into datagrams of at most
        /// maxDatagramSize, and passes each full datagram to the owner before the next is started.
        /// </summary>
        private void SendRecords(ObjectList2 records, bool retransmittable)
        {
            ByteBuffer datagram = new ByteBuffer();
            for (int i = 0; i < records.Count; i++)
            {
                DtlsRecord record = (DtlsRecord)records[i];
                byte[] plain = record.d();
                byte[] encrypted = PathConstants.f;
                byte[] output = plain;
                if (ShouldEncrypt(record))
                {
                    encrypted = EncryptRecord(record);
                    output = encrypted;
                }
                if (datagram.A() + output.Length > maxDatagramSize)
                {
                    NotifyOutgoingData(datagram.F());
                    datagram.B();
                }
                datagram.l(output);
                LogRecordTrace(plain, encrypted, true);
            }
            // The list of unencrypted records is kept, not the bytes sent, so a resend is
            // re-encrypted with the new sequence numbers Retransmit assigns.
            if (retransmittable)
            {
                StartRetransmitTimer(records);
            }
            if (datagram.A() > 0) NotifyOutgoingData(datagram.F());
        }

        /// <summary>
        /// Only 22 records are added, and their whole serialized fragment, header included, goes
        /// into the transcript.
        /// </summary>
        private void AppendHandshakeMessage(DtlsRecord record)
        {
            if (record.H == 22)
            {
                handshakeMessages.l(record.M);
            }
        }

        /// <summary>
        /// Doubles the wait before checking it, so with timeoutSeconds 60 the waits are 2000, 4000,
        /// 8000, 16000 and 32000, and the next attempt (64000) throws 201.
        /// </summary>
        private void Retransmit()
        {
            retransmitInterval *= 2L;
            if (retransmitInterval > timeoutSeconds * 1000)
            {
                throw new SnmpException(201, "Timeout");
            }
            ObjectList2 flight;
            for (int i = 0; i < retransmitFlight.Count; i++)
            {
                // Each resend takes fresh writeSequence values, so it is not rejected by a
                // receiver that, like ReadRecord, refuses sequence numbers below ones already
                // seen.
                DtlsRecord record = (DtlsRecord)retransmitFlight[i];
                record.gip = writeSequence++;
            }
            flight = new ObjectList2();
            // A copy is sent because SendRecords calls StartRetransmitTimer, whose CopyList first
            // clears retransmitFlight; passing retransmitFlight itself would empty it before
            // copying.
            CopyList(retransmitFlight, flight);
            SendRecords(flight, true);
        }

        /// <summary>
        /// The interval is not reset here, so a flight sent after a retransmission keeps the
        /// doubled wait until ClearRetransmit or HandleRetransmission restores 1000.
        /// </summary>
        private void StartRetransmitTimer(ObjectList2 flight)
        {
            CopyList(flight, retransmitFlight);
            retransmitDeadline = SystemClock.X() + retransmitInterval;
            LogDebug("Messages are sent, transmission will expire at: " + retransmitDeadline.ToString() + ", timeout is: " + (retransmitInterval / 1000L).ToString() + "s", "Retransmission");
        }

        private void ClearRetransmit()
        {
            retransmitFlight.Clear();
            retransmitDeadline = 0L;
            retransmitInterval = 1000L;
        }

        /// <summary>
        /// Decides from an incoming 22 record what happens to our pending flight; it runs before
        /// ReadRecord's own checks and uses receiveMessageSequence before it is incremented.
        /// </summary>
        private void HandleRetransmission(DtlsRecord record)
        {
            if (retransmitFlight.Count == 0) return;
            if (record.H == 20) return;
            ByteBuffer buffer = new ByteBuffer(record.M);
            int messageType = buffer.i();
            buffer.E(3);
            int messageSequence = buffer.Y();
            // Only message types 1, 3, 14 and 20 are considered, the types that close a flight in
            // the handshake methods above.
            bool ignored = messageType != 1 && messageType != 3 && messageType != 14 && messageType != 20;
            if (ignored) return;
            // A Finished or the next expected message means our flight arrived and the timer is
            // cleared. An older sequence means the peer resent its previous flight, so ours is
            // resent at once, and a later sequence is only logged.
            if (messageType == 20)
            {
                ClearRetransmit();
            }
            else if (messageSequence < receiveMessageSequence)
            {
                LogDebug("Read a retransmitted flight from the peer", "Retransmission");
                Retransmit();
            }
            else if (messageSequence == receiveMessageSequence)
            {
                LogDebug("Receives the next flight of messages", "Retransmission");
                retransmitFlight.Clear();
                retransmitDeadline = 0L;
                retransmitInterval = 1000L;
            }
            else
            {
                LogDebug("Expected next peer message sequence is: " + receiveMessageSequence.ToString() + " but is: " + messageSequence.ToString(), "Retransmission");
            }
        }

        /// <summary>
        /// Clears target before copying references, so passing the same list as source and target
        /// leaves it empty.
        /// </summary>
        private void CopyList(ObjectList2 source, ObjectList2 target)
        {
            target.Clear();
            for (int i = 0; i < source.Count; i++)
            {
                target.Add(source[i]);
            }
        }

        /// <summary>
        /// Any SnmpException while splitting becomes code 400, which ReceiveDatagram treats as
        /// discardable rather than fatal.
        /// </summary>
        private static ObjectList2 ParseRecords(byte[] datagram)
        {
            try
            {
                ObjectList2 records = new ObjectList2();
                ByteBuffer buffer = new ByteBuffer(datagram);
                while (buffer.d() > 0)
                {
                    DtlsRecord record = ParseRecord(buffer);
                    records.Add(record);
                }
                return records;
            }
            catch (SnmpException ex)
            {
                throw new SnmpException(400, "Invalid DTLS Datagram: " + ex.s());
            }
        }

        private static DtlsRecord ParseRecord(ByteBuffer buffer)
        {
            DtlsRecord record = new DtlsRecord();
            record.H = buffer.i();
            record.y = buffer.Y();
            record.o = buffer.Y();
            record.gip = buffer.oh();
            int length = buffer.Y();
            record.M = buffer.wt(length);
            return record;
        }

        private static HandshakeFragment ParseFragment(byte[] data)
        {
            HandshakeFragment fragment = new HandshakeFragment();
            fragment.Y(data);
            return fragment;
        }

        /// <summary>
        /// Restarts the transcript before each hello, so after a HelloVerifyRequest only the
        /// cookie-bearing hello and later messages count toward Finished and CertificateVerify.
        /// </summary>
        private void SendClientHello(byte[] helloCookie)
        {
            handshakeMessages = new ByteBuffer();
            pendingState.c = pendingState.fyk;
            // The offered suite list is rebuilt from cipherSuites and allowWeakKeys on every
            // hello, including the one sent with a cookie.
            offeredCipherSuites = CipherSuite.Y(cipherSuites, 771, allowWeakKeys, 771, PathConstants.fez);
            byte[] hello = BuildClientHello(helloCookie);
            if (debugDump) HexDump("ClientHello", hello);
            ObjectList2 flight = new ObjectList2();
            AddHandshakeMessage(1, hello, flight);
            SendRecords(flight, true);
            if (helloCookie == null || helloCookie.Length == 0)
            {
                LogDebug(ProtocolNames.bU(offeredCipherSuites), "SSL");
                if (keepAliveEnabled) LogDebug("ClientHello, KeepAliveMode:" + keepAliveMode.ToString(), "Heartbeat");
                LogInfo("ClientHello message sent", "SSL");
            }
            else
            {
                LogInfo("ClientHello message sent (with cookie)", "SSL");
            }
        }

        /// <summary>
        /// Server-side negotiation from the ClientHello; results go into a fresh pendingState, and
        /// for a resumed session the keys are derived here since no key exchange follows.
        /// </summary>
        private void OnClientHello(ByteBuffer buffer)
        {
            LogInfo("ClientHello message received", "SSL");
            // On an established connection with renegotiation disabled, only the alert is sent;
            // nothing is negotiated and no exception is thrown.
            if (handshakeState == 2 && !allowRenegotiation)
            {
                ReportError("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
                SendAlert(2, 100);
            }
            else
            {
                // Created after isClient became false, so the new random becomes the server random
                // fyl; the client's random arrives in hello.a below.
                pendingState = CreateState();
                HelloMessage hello = new HelloMessage(true);
                hello.r(buffer);
                pendingState.c = (short)hello.giq;
                pendingState.fyk = pendingState.c;
                pendingState.u = hello.a;
                ResumableSession session = FindSession(hello.H);
                if (session != null) LogInfo("Resuming previous SSL session.", "SSL");
                LogDebug(ProtocolNames.bU(hello.gir), "SSL");
                // Any compression value other than 0 is refused with an alert and 402.
                if (hello.G != 0)
                {
                    SendAlert(2, 40);
                    throw new SnmpException(402, "Could not agree on a compression method");
                }
                ObjectList2 groups;
                string[] localGroups, peerGroups;
                CipherSuite suite;
                byte[] sessionId;
                groups = new ObjectList2();
                // Common groups are collected in the client's order, so groups[0] is the client's
                // first preference we also support; for example, a client list of secp384r1 then
                // secp256r1 yields [secp384r1, secp256r1].
                localGroups = SnmpConvert.U(supportedGroups, ",", true, false);
                peerGroups = SnmpConvert.U(hello.X(10), ",", true, false);
                for (int i = 0; i < peerGroups.Length; i++)
                {
                    string group = peerGroups[i];
                    for (int j = 0; j < localGroups.Length; j++)
                    {
                        if (SnmpConvert.Et(group, localGroups[j]))
                        {
                            groups.Add(ProtocolUtils.V(group));
                        }
                    }
                }
                suite = null;
                try
                {
                    suite = CipherSuite.v(hello.gir, localCertificate, groups, cipherSuites, requireClientCertificate, allowWeakKeys, false, 771);
                }
                catch (Exception ex)
                {
                    throw new SnmpException(ex);
                }
                if (suite == null)
                {
                    SendAlert(2, 40);
                    throw new SnmpException(402, "Could not agree on a cipher suite");
                }
                LogDebug("Selected Cipher Suite: " + suite.ToString(), "SSL");
                // For suites where KF() is true, the group comes from the local certificate's EC
                // key when Kx() is true, otherwise from the first common group; no common group
                // gives an alert and 402.
                if (suite.KF())
                {
                    int selectedGroup;
                    if (suite.Kx())
                    {
                        selectedGroup = IEcdhKeyExchange.aH(((EcPublicKey)CertificateChainValidator.Q(localCertificate)).G);
                    }
                    else
                    {
                        if (groups.Count == 0)
                        {
                            SendAlert(2, 40);
                            throw new SnmpException(402, "Could not agree on a group");
                        }
                        selectedGroup = (int)groups[0];
                    }
                    LogDebug("Selected Group: " + ProtocolUtils.p(selectedGroup), "SSL");
                    KeyExchange keyExchange = KeyExchange.F();
                    ((IEcdhKeyExchange)keyExchange).Y(selectedGroup, false);
                    pendingState.fyn = keyExchange;
                }
                OnKeepAliveExtension(hello.X(15));
                OnCertificateTypeExtensions(hello.X(19), hello.X(20));
                // A new 32-byte random session id unless a cached session was found, in which case
                // the client's id is echoed.
                sessionId = session == null ? NewSessionId() : hello.H;
                pendingState.v = sessionId;
                try
                {
                    // Both the read context (q) and the write context (fyo) get the same suite and
                    // compression.
                    pendingState.q.F(suite);
                }
                catch (Exception ex)
                {
                    throw new SnmpException(ex);
                }
                pendingState.q.g(hello.G);
                try
                {
                    pendingState.fyo.F(suite);
                }
                catch (Exception ex)
                {
                    throw new SnmpException(ex);
                }
                pendingState.fyo.g(hello.G);
                pendingState.r();
                handshakeState = 1;
                if (currentState == null) currentState = CreateState();
                // Resumption reuses the cached master secret and derives keys immediately, because
                // AcceptConnection then sends only ChangeCipherSpec and Finished.
                if (session != null)
                {
                    pendingState.o = session.s();
                    isResumed = true;
                    CalculateKeys(pendingState);
                }
                else
                {
                    isResumed = false;
                }
            }
        }

        /// <summary>
        /// Client-side handling of the ServerHello: stores the server random, version and session
        /// id, installs the chosen suite in both contexts, and reads extensions 16, 15, 19 and 20.
        /// </summary>
        private void OnServerHello(ByteBuffer buffer)
        {
            LogInfo("ServerHello message received", "SSL");
            HelloMessage hello = new HelloMessage(false);
            hello.r(buffer);
            pendingState.fyk = (short)hello.giq;
            pendingState.fyl = hello.a;
            HexDump("ServerRandom", pendingState.fyl);
            // A ServerHello with no suite makes -1 the value passed to both contexts.
            int suite = hello.gir.Length != 0 ? hello.gir[0] : -1;
            byte compression = hello.G;
            pendingState.v = SnmpConvert.A(hello.H);
            try
            {
                pendingState.q.Y(suite);
            }
            catch (Exception ex)
            {
                throw new SnmpException(ex);
            }
            pendingState.q.g(compression);
            try
            {
                pendingState.fyo.Y(suite);
            }
            catch (Exception ex)
            {
                throw new SnmpException(ex);
            }
            pendingState.fyo.g(compression);
            pendingState.r();
            negotiatedAlpn = hello.X(16);
            LogDebug("Selected cipher suite: " + pendingState.q.O?.ToString(), "SSL");
            OnKeepAliveExtension(hello.X(15));
            OnCertificateTypeExtensions(hello.X(19), hello.X(20));
            isResumed = false;
            // When the server echoes the session id held in clientSession, the cached master
            // secret is reused: keys are derived, optionally written to the key log, and installed
            // into currentState.
            if (clientSession != null && hello.H.Length != 0)
            {
                if (clientSession.M(hello.H))
                {
                    CalculateKeys(pendingState);
                    if (keyLogFile.Length > 0)
                    {
                        WriteKeyLog("CLIENT_RANDOM", pendingState.u, pendingState.o);
                    }
                    if (currentState == null) currentState = pendingState; else currentState.F(pendingState);
                    isResumed = true;
                    LogInfo("Resuming previous SSL session.", "SSL");
                }
            }
        }

        /// <summary>
        /// Stores the peer's first certificate (or raw key) in pendingState.O, validates the chain
        /// unless raw keys are in use, and for suites 13 and 14 loads that certificate's EC key
        /// into a new key exchange.
        /// </summary>
        private void OnCertificate(ByteBuffer buffer)
        {
            LogInfo("Certificate message received", "SSL");
            CertificateMessage message = new CertificateMessage();
            message.Y = useRawPublicKey;
            message.M(buffer);
            if (message.q.Count > 0)
            {
                // In raw public key mode, the first entry is parsed with PemReader and re-wrapped
                // as a "PUBLIC KEY" handle; otherwise the first entry is used directly.
                if (useRawPublicKey)
                {
                    PemReader reader = new PemReader();
                    reader.j((byte[])message.q[0]);
                    pendingState.O = new CertificateHandle(SnmpConvert.U(reader.l(), "PUBLIC KEY"));
                }
                else
                {
                    pendingState.O = new CertificateHandle((byte[])message.q[0]);
                }
                if (isClient) peerCertificate = pendingState.O;
            }
            if (pendingState.O == null)
            {
                // A server requiring client certificates rejects an empty Certificate message with
                // an alert and 403.
                if (!isClient && requireClientCertificate)
                {
                    SendAlert(2, 40);
                    throw new SnmpException(403, "Client did not send any certificates and SSLAuthenticateClients is true");
                }
            }
            if (!useRawPublicKey)
            {
                VerifyCertificate(pendingState.O, message.q);
            }
            if (pendingState.q.O.E() == 13 || pendingState.q.O.E() == 14)
            {
                KeyExchange keyExchange = KeyExchange.F();
                IEcdhKeyExchange ecdh = (IEcdhKeyExchange)keyExchange;
                EcPublicKey publicKey = (EcPublicKey)CertificateChainValidator.Q(pendingState.O);
                ecdh.ay(publicKey);
                pendingState.fyn = keyExchange;
            }
        }

        /// <summary>
        /// Parses the ServerKeyExchange for the negotiated suite type E(), verifies its signature
        /// unless the suite reports Kh(), and stores the resulting key material in pendingState.
        /// </summary>
        private void OnServerKeyExchange(ByteBuffer buffer)
        {
            LogInfo("ServerKeyExchange message received", "SSL");
            KeyExchangeMessage message = new KeyExchangeMessage(pendingState.q.O.E());
            message.r(buffer);
            string hashAlgorithm = "";
            KeyExchange keyExchange = null;
            switch (pendingState.q.O.E())
            {
                case 1:
                case 2:
                    {
                        RSAParameters rsaKey = default(RSAParameters);
                        rsaKey.Modulus = message.S;
                        rsaKey.Exponent = message.P;
                        // A default hash is chosen from KW() and pendingState.P, then replaced
                        // according to message.c: 513, 1025, 1281 and 1537 select SHA1, SHA256,
                        // SHA384 and SHA512. Any other value is logged and the default kept; for
                        // example, KW() true, P 2 and c 1025 ends as SHA256.
                        hashAlgorithm = pendingState.q.O.KW() ? "MD5SHA1" : "SHA1";
                        if (pendingState.q.O.KW())
                        {
                            hashAlgorithm = "SHA256";
                            if (pendingState.P == 2) hashAlgorithm = "SHA384";
                        }
                        if (message.c == 513) hashAlgorithm = "SHA1";
                        else if (message.c == 1025) hashAlgorithm = "SHA256";
                        else if (message.c == 1281) hashAlgorithm = "SHA384";
                        else if (message.c == 1537) hashAlgorithm = "SHA512";
                        else
                        {
                            ReportError("onServerRSAKeyExchange: Unknown hash algorithm value 0x" + SnmpConvert.wx(message.c));
                        }
                        VerifyKeyExchangeSignature(message.W, message.v, hashAlgorithm, false);
                        pendingState.T(rsaKey);
                        return;
                    }
                case 11:
                case 12:
                case 15:
                    {
                        keyExchange = KeyExchange.F();
                        // Only curve type 3 is supported; its group id (f) and the server's public
                        // point (E) are loaded into the new key exchange.
                        if (message.A == 3)
                        {
                            LogDebug("Selected Group: " + ProtocolUtils.p(message.f), "SSL");
                            IEcdhKeyExchange ecdh = (IEcdhKeyExchange)keyExchange;
                            ecdh.Y(message.f, false);
                            ecdh.tu(message.E);
                        }
                        else
                        {
                            throw new SnmpException("Unsupported curve type: " + message.A.ToString());
                        }
                        if (!pendingState.q.O.Kh())
                        {
                            bool pss = false;
                            hashAlgorithm = pendingState.q.O.KW() ? "MD5SHA1" : "SHA1";
                            // The high byte of message.c selects the hash for values 1 to 6.
                            // Otherwise the full value picks PSS with SHA256, SHA384 or SHA512:
                            // 1027 (0x0403) gives SHA256 without PSS, while 2052 (0x0804) has high
                            // byte 8 and so gives SHA256 with PSS.
                            int hash = (message.c & 65280) >> 8;
                            int scheme = message.c;
                            if (hash == 1) hashAlgorithm = "MD5";
                            else if (hash == 2) hashAlgorithm = "SHA1";
                            else if (hash == 3) hashAlgorithm = "SHA224";
                            else if (hash == 4) hashAlgorithm = "SHA256";
                            else if (hash == 5) hashAlgorithm = "SHA384";
                            else if (hash == 6) hashAlgorithm = "SHA512";
                            else if (scheme == 2052 || scheme == 2057)
                            {
                                hashAlgorithm = "SHA256";
                                pss = true;
                            }
                            else if (scheme == 2053 || scheme == 2058)
                            {
                                hashAlgorithm = "SHA384";
                                pss = true;
                            }
                            else if (scheme == 2054 || scheme == 2059)
                            {
                                hashAlgorithm = "SHA512";
                                pss = true;
                            }
                            else
                            {
                                ReportError("onServerECDHKeyExchange: Unknown hash algorithm value 0x" + SnmpConvert.wx(scheme));
                            }
                            VerifyKeyExchangeSignature(message.W, message.v, hashAlgorithm, pss);
                        }
                        pendingState.fyn = keyExchange;
                        return;
                    }
                case 13:
                case 14:
                    // Suite types 13 and 14 take the server key from its certificate, so a
                    // ServerKeyExchange for them throws 276.
                    UnexpectedMessage("ServerKeyExchange");
                    return;
                default:
                    keyExchange = KeyExchange.O();
                    keyExchange.C(message.y);
                    keyExchange.Q(message.T);
                    keyExchange.tu(message.C);
                    // The length of keyExchange.T() in bits must be at least 1024 unless
                    // allowWeakKeys; a 96-byte value (768 bits) draws an alert and 286.
                    if (!allowWeakKeys && keyExchange.T().Length * 8 < 1024)
                    {
                        SendAlert(2, 47);
                        throw new SnmpException(286, "Received a weak ephemeral Diffie-Hellman key (less than 1024 bits) in Server Key Exchange handshake message.");
                    }
                    if (!pendingState.q.O.Kh())
                    {
                        hashAlgorithm = pendingState.q.O.KW() ? "MD5SHA1" : "SHA1";
                        if (pendingState.q.O.KW())
                        {
                            hashAlgorithm = "SHA256";
                            if (pendingState.P == 2) hashAlgorithm = "SHA384";
                        }
                        if (message.c == 513) hashAlgorithm = "SHA1";
                        else if (message.c == 1025) hashAlgorithm = "SHA256";
                        else if (message.c == 1281) hashAlgorithm = "SHA384";
                        else if (message.c == 1537) hashAlgorithm = "SHA512";
                        else
                        {
                            ReportError("onServerDHKeyExchange: Unknown hash algorithm value 0x" + SnmpConvert.wx(message.c));
                        }
                        VerifyKeyExchangeSignature(message.W, message.v, hashAlgorithm, false);
                    }
                    pendingState.fyn = keyExchange;
                    return;
            }
        }

        /// <summary>
        /// Marks that the server wants a client certificate, which makes Connect add Certificate
        /// and CertificateVerify, and keeps the requested schemes for BuildCertificateVerify.
        /// </summary>
        private void OnCertificateRequest(ByteBuffer buffer)
        {
            LogInfo("CertificateRequest message received", "SSL");
            CertificateRequestMessage request = new CertificateRequestMessage();
            request.Q(buffer);
            pendingState.fyj = true;
            pendingState.G = request.T;
        }

        /// <summary>
        /// Compares the peer's verify data, computed with the peer's label n(false), against our
        /// own computation over the transcript. ReadRecord leaves Finished messages out of it, so
        /// the received one is not yet included.
        /// </summary>
        private void OnFinished(ByteBuffer buffer)
        {
            byte[] theirVerify = buffer.wt(buffer.d());
            HexDump("theirVerify", theirVerify);
            byte[] label = currentState.n(false);
            HexDump("label", label);
            byte[] ourVerify = ComputeVerifyData(currentState, label, false);
            HexDump("ourVerify", ourVerify);
            if (!SnmpConvert.Y(ourVerify, theirVerify))
            {
                throw new SnmpException(286, "Could not verify the Finished message received");
            }
            LogInfo("Finished message received and verified successfully", "SSL");
        }

        /// <summary>
        /// Server-side processing of the client's key exchange; every branch ends with a master
        /// secret in pendingState and keys derived by CalculateKeys.
        /// </summary>
        private void OnClientKeyExchange(ByteBuffer buffer)
        {
            byte[] publicKey = null;
            byte[] encrypted, preMasterSecret;
            switch (pendingState.q.O.E())
            {
                case 1:
                case 2:
                    LogDebug("ClientKeyExchange message with rsa encrypted pre-master-secret received", "SSL");
                    encrypted = buffer.wt(buffer.Y());
                    preMasterSecret = null;
                    try
                    {
                        preMasterSecret = pendingState.h(encrypted);
                    }
                    catch (Exception ex)
                    {
                        throw new SnmpException(ex);
                    }
                    // When the first two bytes of the decrypted secret do not match the version in
                    // pendingState.c, a random 48-byte secret is used instead, so the handshake
                    // goes on and fails later at the Finished check.
                    if (preMasterSecret[0] != (byte)(pendingState.c >> 8) || preMasterSecret[1] != (byte)(pendingState.c & 255))
                    {
                        preMasterSecret = HmacComputer.KU(48);
                        ReportError("Failed to decrypt Client RSA pre-master-secret, generating new random one");
                    }
                    GenerateMasterSecret(preMasterSecret);
                    ClearBytes(preMasterSecret);
                    break;
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                    LogDebug("ClientKeyExchange with client's Elliptic Curve Diffie-Hellman public key received", "SSL");
                    // The key length is masked with 255, so at most 255 bytes are read; this
                    // matches the length BuildEcdhKeyExchange writes.
                    publicKey = buffer.wt(buffer.i() & 255);
                    if (publicKey.Length != 0)
                    {
                        pendingState.fyn.tu(publicKey);
                    }
                    else
                    {
                        if (pendingState.O == null) throw new SnmpException(403, "Client has no certificate and didn't provide ECDH keys");
                        throw new SnmpException(402, "Certificates with Fixed Elliptic Curve Diffie-Hellman keys not supported at this time");
                    }
                    // Suite types 13 and 14 combine the client's point with our certificate's EC
                    // key via ao rather than with an ephemeral key.
                    if (pendingState.q.O.E() == 14 || pendingState.q.O.E() == 13)
                    {
                        EcPublicKey localKey = (EcPublicKey)CertificateChainValidator.Q(localCertificate);
                        ((IEcdhKeyExchange)pendingState.fyn).ao(localKey);
                    }
                    try
                    {
                        byte[] sharedSecret = pendingState.fyn.aq();
                        GenerateMasterSecret(sharedSecret);
                        ClearBytes(sharedSecret);
                    }
                    catch (Exception ex)
                    {
                        throw new SnmpException(ex);
                    }
                    break;
                default:
                    LogDebug("ClientKeyExchange with client's diffie-hellman public key received", "SSL");
                    publicKey = buffer.wt(buffer.Y());
                    if (publicKey.Length != 0)
                    {
                        pendingState.fyn.tu(publicKey);
                    }
                    else
                    {
                        if (pendingState.O == null) throw new SnmpException(403, "Client has no certificate and didn't provide DH keys");
                        throw new SnmpException(402, "Certificates with Fixed Diffie-Hellman keys not supported at this time");
                    }
                    try
                    {
                        byte[] sharedSecret = pendingState.fyn.aq();
                        // The DH shared secret passes through ConnectionState.d before use,
                        // matching BuildDhKeyExchange on the client side.
                        GenerateMasterSecret(ConnectionState.d(sharedSecret));
                        ClearBytes(sharedSecret);
                    }
                    catch (Exception ex)
                    {
                        throw new SnmpException(ex);
                    }
                    break;
            }
            CalculateKeys(pendingState);
        }

        /// <summary>
        /// Verifies the client's CertificateVerify signature over the transcript, which at this
        /// point excludes this message because ReadRecord leaves type 15 out; schemes 2052 to 2054
        /// are verified as PSS.
        /// </summary>
        private void OnCertificateVerify(ByteBuffer buffer)
        {
            LogDebug("CertificateVerify message received", "SSL");
            int scheme = buffer.Y();
            string hashAlgorithm = ProtocolUtils.O(scheme);
            bool pss = scheme == 2052 || scheme == 2053 || scheme == 2054;
            if (debugDump) TraceDebug("CertificateVerify SignatureScheme:" + ProtocolUtils.l(scheme));
            byte[] signature = buffer.wt(buffer.Y());
            HexDump("signature", signature);
            byte[] messages = handshakeMessages.F();
            HexDump("data for h2 : hsMessages", messages);
            try
            {
                if (!pendingState.r(messages, signature, hashAlgorithm, pss))
                {
                    ReportError("Could not validate client certificate verify message");
                    throw new SnmpException(403, "Could not verify certificate verify signature");
                }
            }
            catch (Exception ex)
            {
                throw new SnmpException(ex);
            }
        }

        /// <summary>
        /// Publishes the negotiated suite, key size and key exchange strength in connectionInfo and
        /// the log, then drops the transcript and marks the connection established before notifying
        /// the owner with 0.
        /// </summary>
        private void OnHandshakeComplete()
        {
            string summary = "Negotiated SSL parameters:";
            CipherSuite suite = currentState.q.O;
            summary = summary + " Cipher: " + suite.n() + " Cipher strength: " + (suite.h() * 8).ToString();
            if (!suite.KV())
            {
                summary = summary + " Hash: " + suite.Kn();
                summary = summary + " Hash Strength: " + SnmpConvert.EW(suite.U(), 4);
            }
            string keyExchange = suite.r();
            summary = summary + " Key exchange: " + keyExchange + " Key exchange strength: " + currentState.l().ToString();
            ArrayUtils.B(connectionInfo, "SSLNegotiatedVersion", "DTLS1.2");
            ArrayUtils.B(connectionInfo, "SSLNegotiatedCipher", suite.n());
            ArrayUtils.B(connectionInfo, "SSLNegotiatedCipherSuite", suite.Kl());
            ArrayUtils.B(connectionInfo, "SSLNegotiatedKeySize", (suite.h() * 8).ToString());
            ArrayUtils.B(connectionInfo, "SSLNegotiatedKeyExchange", keyExchange);
            ArrayUtils.B(connectionInfo, "SSLNegotiatedKeyExchangeSize", currentState.l().ToString());
            LogDebug(summary, "SSL");
            handshakeMessages = null;
            handshakeState = 2;
            NotifyConnectionStatus(0, "OK");
        }

        /// <summary>
        /// Installs pendingState.q, which its log line calls the read context, into currentState.
        /// BuildChangeCipherSpec does the same for the write context fyo, so each side switches
        /// independently.
        /// </summary>
        private void OnChangeCipherSpec()
        {
            if (currentState == null) currentState = pendingState;
            currentState.q = pendingState.q;
            currentState.q.E();
            LogInfo("ChangeCipherSpec message received. Switching read context", "SSL");
            currentState.F(pendingState);
            currentState.r();
        }

        /// <summary>
        /// Decrypts without checking ShouldDecrypt, and any failure becomes 400 so ReceiveDatagram
        /// drops the record; the plaintext goes to the owner.
        /// </summary>
        private void OnApplicationData(DtlsRecord record)
        {
            byte[] encrypted = record.d();
            byte[] decrypted = null;
            try
            {
                record = DecryptRecord(record);
                decrypted = record.d();
            }
            catch (Exception ex)
            {
                throw new SnmpException(400, "Cannot decrypt received ApplicationData records: " + SnmpException.M(ex));
            }
            LogRecordTrace(decrypted, encrypted, false);
            NotifyApplicationData(record.M);
        }

        /// <summary>
        /// Expands the master secret with the label chosen by W() and a seed built from the server
        /// and client randoms, then slices the output into keys in a fixed order.
        /// </summary>
        private void CalculateKeys(ConnectionState connectionState)
        {
            byte[] masterSecret = connectionState.o;
            CipherSuite suite = connectionState.q.O;
            byte[] label = connectionState.W() ? PathConstants.f : ProtocolUtils.fyb;
            byte[] seed = ProtocolUtils.r(connectionState.fyl, connectionState.u);
            try
            {
                if (suite.KV())
                {
                    // AEAD suites need 2 × (h() + 4) bytes: for h() 16 that is 40, split into
                    // client key 0–15, server key 16–31, client IV 32–35 and server IV 36–39.
                    byte[] keyBlock = connectionState.X(masterSecret, label, seed, 2 * (suite.h() + 4));
                    HexDump("Key Block", keyBlock);
                    ByteBuffer reader = new ByteBuffer(keyBlock);
                    byte[] clientKey = reader.wt(suite.h());
                    byte[] serverKey = reader.wt(suite.h());
                    byte[] clientIv = reader.wt(4);
                    byte[] serverIv = reader.wt(4);
                    connectionState.r(clientKey, PathConstants.f);
                    connectionState.p(serverKey, PathConstants.f);
                    connectionState.A(clientIv, serverIv);
                }
                else
                {
                    // A fixed 256 bytes are generated and read in order: two MAC keys of U()
                    // bytes, two cipher keys of h() bytes, then two IVs of F() bytes; with 20, 16
                    // and 16 that uses 104 of them.
                    byte[] keyBlock = connectionState.X(masterSecret, label, seed, 256);
                    HexDump("Key Block", keyBlock);
                    ByteBuffer reader = new ByteBuffer(keyBlock);
                    byte[] clientMacKey = reader.wt(suite.U());
                    HexDump("Client MAC Key", clientMacKey);
                    byte[] serverMacKey = reader.wt(suite.U());
                    HexDump("Server MAC Key", serverMacKey);
                    byte[] clientKey = reader.wt(suite.h());
                    byte[] serverKey = reader.wt(suite.h());
                    // For suites where KG() is true, the cipher keys are re-derived with the
                    // randoms in client-then-server order, and the IVs come from a separate
                    // derivation instead of the key block.
                    if (suite.KG())
                    {
                        seed = ProtocolUtils.r(connectionState.u, connectionState.fyl);
                        clientKey = connectionState.X(clientKey, ProtocolUtils.G, seed, suite.W());
                        serverKey = connectionState.X(serverKey, ProtocolUtils.F, seed, suite.W());
                        reader = new ByteBuffer(connectionState.X(PathConstants.f, ProtocolUtils.s, seed, 2 * suite.F()));
                    }
                    byte[] clientIv = reader.wt(suite.F());
                    byte[] serverIv = reader.wt(suite.F());
                    HexDump("Client Encryption Key", clientKey);
                    HexDump("Server Encryption Key", serverKey);
                    HexDump("Client IV", clientIv);
                    HexDump("server IV", serverIv);
                    connectionState.F(clientMacKey, serverMacKey);
                    connectionState.r(clientKey, clientIv);
                    connectionState.p(serverKey, serverIv);
                }
            }
            catch (Exception ex)
            {
                throw new SnmpException(ex);
            }
        }

        /// <summary>
        /// Validates the peer's chain and then applies extra checks and the owner's decision; it
        /// returns true or throws, never false.
        /// </summary>
        private bool VerifyCertificate(CertificateHandle certificate, ObjectList2 chain)
        {
            string[] warning = new string[1];
            string[] error = new string[1];
            string pem = "";
            int checkFlags;
            uint status;
            string role;
            bool accepted;
            for (int i = 0; i < chain.Count; i++)
            {
                // The received DER certificates are joined as one PEM text for the validator.
                pem = pem + SnmpConvert.wB(SnmpConvert.U((byte[])chain[i], "CERTIFICATE")) + "\r\n";
            }
            checkFlags = verifyOptions.Y();
            status = CertificateChainValidator.n(certificate, pem, certificatePassword, verifyOptions.B, crlPath, verifyFlags, warning, error, checkFlags, true, "");
            // The signature-algorithm and host-name checks run only on the client and only while
            // the status so far equals ProtocolUtils.q.
            if (status == ProtocolUtils.q && isClient && pendingState.Q() && !SnmpConvert.wN(signatureAlgorithms))
            {
                status = CertificateChainValidator.O(signatureAlgorithms, certificate, error);
            }
            if (status == ProtocolUtils.q && isClient && (verifyFlags & 2147483648L) == 0L)
            {
                status = CertificateChainValidator.d(remoteHost, certificate, error);
            }
            if (checkFlags != 0 && status == ProtocolUtils.q) LogDebug("OCSP/CRL check OK.", "SSL");
            if (!SnmpConvert.wN(warning[0]))
            {
                ReportErrorCode(280, warning[0]);
            }
            // Status 280 ends verification at once, without asking the owner; any other failure is
            // reported but may still be accepted below.
            if (status == 280u)
            {
                ReportErrorCode(280, error[0]);
                throw new SnmpException(280, error[0]);
            }
            role = isClient ? "Server" : "Client";
            if (status != ProtocolUtils.q)
            {
                string message = "Error verifying " + role + " certificate: " + SnmpConvert.i((long)status, 4, true) + " " + error[0];
                ReportErrorCode(280, message);
            }
            if (status != ProtocolUtils.q && isClient && expectedCertificate != null)
            {
                byte[] expected = expectedCertificate.ss();
                if (expected.Length != 0)
                {
                    if (SnmpConvert.r(expected, certificate.ss()))
                    {
                        status = ProtocolUtils.q;
                    }
                }
            }
            // The owner receives the PEM bytes, the status and the error and may override the
            // result; a rejection sends alert 46 and throws 280.
            accepted = ConfirmCertificate(SnmpConvert.wl(pem), certificate, status, error[0]);
            if (!accepted)
            {
                SendAlert(2, 46);
                ReportError(role + " certificate verification failed. Aborting connection...");
                throw new SnmpException(280, role + " certificate verification failed. Connection aborted.");
            }
            return accepted;
        }

        /// <summary>
        /// Builds the ClientHello from pendingState's version, random and session id plus the
        /// cookie; extensions are added only when their settings call for them.
        /// </summary>
        private byte[] BuildClientHello(byte[] helloCookie)
        {
            HelloMessage hello = new HelloMessage(true);
            hello.giq = pendingState.c;
            hello.a = pendingState.u;
            hello.H = pendingState.v;
            hello.f = helloCookie;
            hello.gir = offeredCipherSuites;
            if (ProtocolNames.bf(remoteHost))
            {
                hello.C(0, remoteHost);
            }
            // Groups (10) and point formats (11) are offered only when CipherSuite.TO accepts the
            // offered suites; point formats are the values of ProtocolNames.v joined by commas.
            if (CipherSuite.TO(offeredCipherSuites))
            {
                hello.C(10, supportedGroups);
                string pointFormats = "";
                for (int i = 0; i < ProtocolNames.v.Length; i++)
                {
                    if (pointFormats.Length > 0) pointFormats += ",";
                    pointFormats += ProtocolNames.v[i].ToString();
                }
                hello.C(11, pointFormats);
            }
            if (!SnmpConvert.wN(signatureAlgorithms))
            {
                hello.C(13, signatureAlgorithms);
            }
            if (!SnmpConvert.wN(alpnProtocols))
            {
                hello.C(16, alpnProtocols);
            }
            if (allowRenegotiation)
            {
                hello.C(65281, SnmpConvert.wQ(localVerifyData));
            }
            if (keepAliveEnabled)
            {
                hello.C(15, keepAliveMode.ToString());
            }
            // When verifyOptions.k is set, certificate types 2 and 0 are offered for the server
            // (20), and also for the client (19) if we hold a certificate.
            if (verifyOptions.k)
            {
                string certificateTypes = SnmpConvert.wQ(new byte[] { 2, 0 });
                hello.C(20, certificateTypes);
                if (GetLocalCertificate() != null) hello.C(19, certificateTypes);
            }
            return hello.n();
        }

        /// <summary>
        /// Each call makes a new 20-byte random cookie and overwrites the stored one, so only the
        /// latest HelloVerifyRequest's cookie is accepted.
        /// </summary>
        private byte[] BuildHelloVerifyRequest()
        {
            cookie = HmacComputer.KU(20);
            HelloVerifyRequest request = new HelloVerifyRequest();
            request.B = cookie;
            return request.W();
        }

        /// <summary>
        /// Echoes the single chosen suite; keep-alive mode is sent back only when the client
        /// advertised 1 or 2, and raw key type 2 is stated for the server (20) and, when client
        /// certificates are required, for the client (19).
        /// </summary>
        private byte[] BuildServerHello(ConnectionState connectionState)
        {
            HelloMessage hello = new HelloMessage(false);
            hello.giq = connectionState.fyk;
            hello.a = connectionState.fyl;
            hello.H = connectionState.v;
            int suite = connectionState.q.O.Ky();
            hello.gir = new int[] { suite };
            hello.G = (byte)(connectionState.q.W() & 255);
            if (CipherSuite.g(suite))
            {
                string pointFormats = "";
                for (int i = 0; i < ProtocolNames.v.Length; i++)
                {
                    if (pointFormats.Length > 0) pointFormats += ",";
                    pointFormats += ProtocolNames.v[i].ToString();
                }
                hello.C(11, pointFormats);
            }
            if (peerKeepAliveMode == 1 || peerKeepAliveMode == 2)
            {
                hello.C(15, keepAliveMode.ToString());
                LogDebug("ServerHello, KeepAliveMode:" + keepAliveMode.ToString(), "Heartbeat");
            }
            if (useRawPublicKey)
            {
                string certificateTypes = SnmpConvert.wQ(new byte[] { 2 });
                hello.C(20, certificateTypes);
                if (requireClientCertificate) hello.C(19, certificateTypes);
            }
            LogInfo("ServerHello message sent", "SSL");
            return hello.n();
        }

        /// <summary>
        /// Builds our Certificate message; without a local certificate it is sent with no entries,
        /// which is how a client answers a CertificateRequest when it has nothing to send.
        /// </summary>
        private byte[] BuildCertificate()
        {
            CertificateMessage message = new CertificateMessage();
            message.Y = useRawPublicKey;
            if (localCertificate == null)
            {
                if (pendingState.fyi && pendingState.fyj) LogDebug("Client certificate is not specified.", "SSL");
            }
            else
            {
                CertificateHandle[] chain = null;
                try
                {
                    ObjectList2 extraCertificates = new ObjectList2();
                    List<CertificateHandle> trusted, systemCertificates, chainList;
                    if (!SnmpConvert.wN(certificateChainFile))
                    {
                        CertificateStore store = new CertificateStore();
                        store.U(certificateChainFile);
                        ObjectList2 entries = store.YO();
                        for (int i = 0; i < entries.Count; i++)
                        {
                            extraCertificates.Add(new CertificateHandle(((CertificateEntry)entries[i]).B()));
                        }
                    }
                    // The chain is built from our certificate plus any certificates read from
                    // certificateChainFile, then checked against the system bundle files and those
                    // extras; a failed check is only reported as 279.
                    chain = localCertificate.K(extraCertificates);
                    trusted = new List<CertificateHandle>();
                    systemCertificates = CertificateChainValidator.rb("/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem", true);
                    for (int i = 0; i < systemCertificates.Count; i++) trusted.Add(systemCertificates[i]);
                    for (int i = 0; i < extraCertificates.Count; i++) trusted.Add((CertificateHandle)extraCertificates[i]);
                    chainList = new List<CertificateHandle>();
                    for (int i = 0; i < chain.Length; i++)
                    {
                        chainList.Add(chain[i]);
                    }
                    if (!CertificateChainValidator.rS(chainList, trusted))
                    {
                        ReportErrorCode(279, "Could not get certificate chain for our certificate");
                    }
                }
                catch (SnmpException)
                {
                    ReportErrorCode(279, "Could not get certificate chain for our certificate");
                    // If building the chain throws, only our own certificate is sent.
                    chain = new CertificateHandle[] { localCertificate };
                }
                for (int i = 0; chain != null && i < chain.Length; i++)
                {
                    // When the chain has more than one entry its last one is not sent: [leaf,
                    // intermediate, root] sends leaf and intermediate, while [leaf] sends leaf.
                    if (i == chain.Length - 1 && i > 0)
                    {
                        break;
                    }
                    byte[] encoded = chain[i].sc();
                    if (encoded != null && encoded.Length != 0)
                    {
                        message.q.Add(encoded);
                    }
                }
            }
            if (localCertificate != null) LogDebug("Certificate sent to peer", "SSL");
            return message.C();
        }

        /// <summary>
        /// Produces the client key exchange for the suite type of the write context; each builder
        /// also sets the master secret, so CalculateKeys can run straight after.
        /// </summary>
        private byte[] BuildClientKeyExchange()
        {
            byte[] body = null;
            switch (pendingState.fyo.O.E())
            {
                case 1:
                case 2:
                    body = BuildRsaKeyExchange();
                    break;
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                    body = BuildEcdhKeyExchange();
                    break;
                default:
                    body = BuildDhKeyExchange();
                    break;
            }
            CalculateKeys(pendingState);
            return body;
        }

        /// <summary>
        /// Picks the first scheme in the server's requested order that fits our key type from My():
        /// type 1 takes the listed RSA-style values, type 3 its own list, and type 4 only 2055 or
        /// 2056 depending on the certificate's curve. For example, a request of [1027, 1025] with
        /// type 1 chooses 1025.
        /// </summary>
        private byte[] BuildCertificateVerify()
        {
            int scheme = -1;
            int keyType = localCertificate.My();
            int[] requested = pendingState.G;
            ByteBuffer buffer;
            byte[] signature;
            for (int i = 0; i < requested.Length; i++)
            {
                int candidate = requested[i];
                if (keyType == 1)
                {
                    if (candidate == 2052 || candidate == 2053 || candidate == 2054 || candidate == 1025 || candidate == 1281 || candidate == 1537 || candidate == 513)
                    {
                        scheme = candidate;
                        break;
                    }
                }
                else if (keyType == 3)
                {
                    if (candidate == 1027 || candidate == 1283 || candidate == 1539 || candidate == 515)
                    {
                        scheme = candidate;
                        break;
                    }
                }
                else if (keyType == 4)
                {
                    int curve = ((EcPublicKey)CertificateChainValidator.g(localCertificate)).G;
                    if (curve == 3 && candidate == 2055)
                    {
                        scheme = candidate;
                        break;
                    }
                    if (curve == 4 && candidate == 2056)
                    {
                        scheme = candidate;
                        break;
                    }
                }
            }
            // No usable scheme sends alert 40 and throws 276.
            if (scheme == -1)
            {
                SendAlert(2, 40);
                ReportError("No supported SignatureAndHashAlgorithms");
                throw new SnmpException(276, "No supported SignatureAndHashAlgorithms");
            }
            buffer = new ByteBuffer();
            signature = null;
            try
            {
                // The signature covers the transcript so far, which already includes our
                // Certificate and ClientKeyExchange added by AddHandshakeMessage.
                byte[] messages = handshakeMessages.F();
                HexDump("Calc certificate verify, hsMessages:", messages);
                string hashAlgorithm = ProtocolUtils.O(scheme);
                bool pss = scheme == 2052 || scheme == 2053 || scheme == 2054;
                signature = pendingState.E(messages, hashAlgorithm, pss);
                HexDump("Calc certificate verify, signature:", signature);
            }
            catch (Exception ex)
            {
                throw new SnmpException(ex);
            }
            buffer.i(scheme);
            buffer.i(signature.Length);
            buffer.l(signature);
            return buffer.F();
        }

        /// <summary>
        /// Must come after the key exchange (the master secret in pendingState.o is saved for
        /// resumption) and before BuildFinished, which then uses the new write epoch.
        /// </summary>
        private DtlsRecord BuildChangeCipherSpec()
        {
            // The record keeps the old epoch and current sequence; writeSequence is not advanced
            // for it because both counters change right after.
            DtlsRecord record = new DtlsRecord(20, writeEpoch, writeSequence, new byte[] { 1 });
            if (isClient)
            {
                clientSession = new ResumableSession(pendingState.v, pendingState.o);
                clientSession.X(remoteHost);
            }
            else
            {
                CacheSession(new ResumableSession(pendingState.v, pendingState.o));
            }
            // The server always adopts pendingState as currentState; a client does so only on its
            // first handshake and otherwise replaces only the write context.
            if (!isClient || currentState == null)
            {
                currentState = pendingState;
            }
            currentState.fyo = pendingState.fyo;
            currentState.fyo.E();
            writeEpoch++;
            writeSequence = 0L;
            LogInfo("ChangeCipherSpec message sent. Switching write context", "SSL");
            return record;
        }

        /// <summary>
        /// Uses this side's label n(true); the result is also saved in localVerifyData for the next
        /// ClientHello's extension 65281.
        /// </summary>
        private byte[] BuildFinished(ConnectionState connectionState)
        {
            byte[] label = connectionState.n(true);
            ByteBuffer buffer = new ByteBuffer();
            byte[] verifyData = ComputeVerifyData(connectionState, label, true);
            buffer.l(verifyData);
            localVerifyData = SnmpConvert.A(verifyData);
            LogInfo("Finished message sent", "SSL");
            return buffer.F();
        }

        /// <summary>
        /// Builds the server's key exchange parameters for the chosen suite and signs them over
        /// both randoms unless Kh() is true; suites outside the handled cases get a zero-length
        /// array.
        /// </summary>
        private byte[] BuildServerKeyExchange()
        {
            KeyExchangeMessage message = new KeyExchangeMessage(pendingState.q.O.E());
            bool anonymous = pendingState.q.O.Kh();
            bool rsaSigned = pendingState.q.O.KW();
            KeyExchange keyExchange;
            IEcdhKeyExchange ecdh;
            switch (pendingState.q.O.E())
            {
                case 2:
                    // Suite type 2 sends ephemeral RSA parameters only when pendingState.Y() is
                    // true; otherwise the empty message is still serialized.
                    if (pendingState.Y())
                    {
                        string hashAlgorithm, hashName;
                        byte[] algorithm;
                        try
                        {
                            RSAParameters rsaKey = ConnectionState.j();
                            pendingState.T(rsaKey);
                            message.S = rsaKey.Modulus;
                            message.P = rsaKey.Exponent;
                        }
                        catch (Exception ex)
                        {
                            throw new SnmpException(ex);
                        }
                        // Without KW() the hash is SHA1 with a "-dsa" name. With KW() it is SHA256
                        // for P 1, SHA384 for P 2, and MD5SHA1 with "sha1-rsa" otherwise.
                        hashAlgorithm = rsaSigned ? "MD5SHA1" : "SHA1";
                        hashName = "sha1";
                        if (rsaSigned && pendingState.P == 1)
                        {
                            hashName = "sha256";
                            hashAlgorithm = "SHA256";
                        }
                        if (rsaSigned && pendingState.P == 2)
                        {
                            hashName = "sha384";
                            hashAlgorithm = "SHA384";
                        }
                        algorithm = ProtocolNames.bI(hashName + (rsaSigned ? "-rsa" : "-dsa"));
                        message.c = SnmpConvert.wD(algorithm);
                        message.v = SignKeyExchange(message.B(), hashAlgorithm);
                        LogDebug("ServerKeyExchange message with ephemeral RSA keys sent", "SSL");
                    }
                    break;
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                    keyExchange = KeyExchange.M();
                    try
                    {
                        keyExchange.Y(pendingState.q.O.KG(), dhKeySize, false);
                    }
                    catch (Exception ex)
                    {
                        throw new SnmpException(ex);
                    }
                    message.y = ConnectionState.d(keyExchange.T());
                    message.T = keyExchange.Q();
                    message.C = ConnectionState.d(keyExchange.aG());
                    if (!anonymous)
                    {
                        string hashAlgorithm = rsaSigned ? "MD5SHA1" : "SHA1";
                        string hashName = "sha1";
                        if (rsaSigned && pendingState.P == 1)
                        {
                            hashName = "sha256";
                            hashAlgorithm = "SHA256";
                        }
                        if (rsaSigned && pendingState.P == 2)
                        {
                            hashName = "sha384";
                            hashAlgorithm = "SHA384";
                        }
                        message.c = SnmpConvert.wD(ProtocolNames.bI(hashName + (rsaSigned ? "-rsa" : "-dsa")));
                        message.v = SignKeyExchange(message.B(), hashAlgorithm);
                    }
                    pendingState.fyn = keyExchange;
                    LogDebug("ServerKeyExchange message with Diffie-Hellman keys sent", "SSL");
                    break;
                case 11:
                case 12:
                case 15:
                    // The ECDH object was prepared in OnClientHello with the selected group; K()
                    // is called on it here before its group (T) and public point (aG) are put into
                    // the message.
                    ecdh = (IEcdhKeyExchange)pendingState.fyn;
                    try
                    {
                        ecdh.K();
                    }
                    catch (Exception ex)
                    {
                        throw new SnmpException(ex);
                    }
                    message.A = 3;
                    message.f = ecdh.T();
                    message.E = ecdh.aG();
                    if (!anonymous)
                    {
                        string hashName;
                        int hashId;
                        if (pendingState.P == 1)
                        {
                            hashId = 4;
                            hashName = "sha256";
                        }
                        else if (pendingState.P == 2)
                        {
                            hashId = 5;
                            hashName = "sha384";
                        }
                        else
                        {
                            hashId = 2;
                            hashName = "sha1";
                        }
                        int signatureId;
                        if (pendingState.q.O.E() == 11) signatureId = 3; else signatureId = 1;
                        // Hash id 4, 5 or 2 for P 1, 2 or other, and signature id 3 for suite type
                        // 11 else 1; for example P 1 with type 11 gives 0x0403, which is 1027.
                        message.c = hashId << 8 | signatureId;
                        message.v = SignKeyExchange(message.B(), hashName);
                    }
                    LogDebug("ServerKeyExchange message with Elliptic Curve Diffie-Hellman keys sent", "SSL");
                    break;
                default:
                    return PathConstants.f;
            }
            return message.n();
        }

        /// <summary>
        /// Requests certificate types 1 and 64 and offers eleven fixed signature schemes in
        /// preference order; anything the encoder logs is forwarded.
        /// </summary>
        private byte[] BuildCertificateRequest()
        {
            CertificateRequestMessage request = new CertificateRequestMessage();
            request.O = new int[2];
            request.O[0] = 1;
            request.O[1] = 64;
            request.T = new int[11];
            request.T[0] = 2052;
            request.T[1] = 2053;
            request.T[2] = 2054;
            request.T[3] = 1025;
            request.T[4] = 1281;
            request.T[5] = 1537;
            request.T[6] = 513;
            request.T[7] = 1027;
            request.T[8] = 1283;
            request.T[9] = 1539;
            request.T[10] = 515;
            TextLog log = new TextLog();
            byte[] body = request.r(log);
            if (log.A() > 0) LogInfo(log.X(), "SSL");
            return body;
        }

        /// <summary>
        /// Builds 48 random bytes whose first two are overwritten with the version in
        /// pendingState.c, the value OnClientKeyExchange checks after decrypting. The master secret
        /// is derived before the secret is encrypted and then zeroed.
        /// </summary>
        private byte[] BuildRsaKeyExchange()
        {
            byte[] preMasterSecret = HmacComputer.KU(48);
            preMasterSecret[0] = (byte)(pendingState.c >> 8);
            preMasterSecret[1] = (byte)(pendingState.c & 255);
            GenerateMasterSecret(preMasterSecret);
            ByteBuffer buffer = new ByteBuffer();
            try
            {
                byte[] encrypted = pendingState.K(preMasterSecret);
                buffer.i(encrypted.Length);
                buffer.l(encrypted);
            }
            catch (Exception ex)
            {
                throw new SnmpException(ex);
            }
            LogDebug("ClientKeyExchange message with encrypted pre-master-secret sent", "SSL");
            ClearBytes(preMasterSecret);
            return buffer.F();
        }

        /// <summary>
        /// Generates our ephemeral ECDH key, writes its length followed by the key, and derives the
        /// master secret from the shared secret right away.
        /// </summary>
        private byte[] BuildEcdhKeyExchange()
        {
            try
            {
                pendingState.fyn.E();
                byte[] publicKey = pendingState.fyn.aG();
                int length = publicKey.Length;
                ByteBuffer buffer = new ByteBuffer();
                buffer.O(length);
                buffer.l(publicKey);
                LogDebug("ClientKeyExchange message with Elliptic Curve Diffie-Hellman public key sent", "SSL");
                byte[] sharedSecret = pendingState.fyn.aq();
                GenerateMasterSecret(sharedSecret);
                ClearBytes(sharedSecret);
                return buffer.F();
            }
            catch (Exception ex)
            {
                throw new SnmpException(ex);
            }
        }

        private byte[] BuildDhKeyExchange()
        {
            try
            {
                pendingState.fyn.E();
                byte[] publicKey = pendingState.fyn.aw();
                ByteBuffer buffer = new ByteBuffer();
                // An odd-length public key loses its first byte: a 257-byte value is sent as 256
                // bytes with length 256.
                if ((publicKey.Length & 1) != 0)
                {
                    buffer.i(publicKey.Length - 1);
                    buffer.h(publicKey, 1, publicKey.Length - 1);
                }
                else
                {
                    buffer.i(publicKey.Length);
                    buffer.l(publicKey);
                }
                LogDebug("ClientKeyExchange message with Diffie-Hellman public key sent", "SSL");
                byte[] sharedSecret = pendingState.fyn.aq();
                GenerateMasterSecret(ConnectionState.d(sharedSecret));
                ClearBytes(sharedSecret);
                return buffer.F();
            }
            catch (Exception ex)
            {
                throw new SnmpException(ex);
            }
        }

        /// <summary>
        /// Two bytes, level then description, in the current write epoch, so alerts after the
        /// cipher spec change are encrypted; they are never retransmitted.
        /// </summary>
        private void SendAlert(int level, int description)
        {
            ByteBuffer buffer = new ByteBuffer(2);
            buffer.O(level);
            buffer.O(description);
            DtlsRecord record = new DtlsRecord(21, writeEpoch, writeSequence++, buffer.F());
            SendRecord(record, false);
        }

        /// <summary>
        /// An empty extension leaves peerKeepAliveMode unchanged. When keep-alive is enabled,
        /// anything other than 1 or 2, including text that does not parse (treated as 0), sends
        /// alert 47 and throws.
        /// </summary>
        private void OnKeepAliveExtension(string value)
        {
            if (value.Length == 0) return;
            LogDebug("Peer KeepAlive Mode: " + value, "Heartbeat");
            if (keepAliveEnabled)
            {
                int mode = 0;
                try
                {
                    mode = int.Parse(value);
                }
                catch (Exception)
                {
                }
                if (mode != 1 && mode != 2)
                {
                    SendAlert(2, 47);
                    throw new SnmpException("Heartbeat Mode illegal: " + mode.ToString());
                }
                peerKeepAliveMode = mode;
            }
        }

        private void SendHeartbeatRequest()
        {
            HeartbeatMessage message = new HeartbeatMessage();
            message.R = 1;
            DtlsRecord record = new DtlsRecord(24, writeEpoch, writeSequence++, message.X());
            SendRecord(record, false);
        }

        /// <summary>
        /// Echoes the request's payload unchanged.
        /// </summary>
        private void SendHeartbeatResponse(byte[] payload)
        {
            HeartbeatMessage message = new HeartbeatMessage();
            message.R = 2;
            message.W = payload;
            DtlsRecord record = new DtlsRecord(24, writeEpoch, writeSequence++, message.X());
            SendRecord(record, false);
        }

        /// <summary>
        /// Requests are answered only when our keepAliveMode is 1. Anything else is taken as a
        /// response and clears the outstanding-request state that CheckTimers uses.
        /// </summary>
        private void OnHeartbeat(DtlsRecord record)
        {
            byte[] encrypted = record.d();
            byte[] decrypted = null;
            HeartbeatMessage message;
            try
            {
                record = DecryptRecord(record);
                decrypted = record.d();
            }
            catch (Exception ex)
            {
                throw new SnmpException(400, "Cannot decrypt received Heartbeat records: " + SnmpException.M(ex));
            }
            LogRecordTrace(decrypted, encrypted, false);
            message = new HeartbeatMessage();
            message.M(record.M);
            if (message.R == 1)
            {
                if (keepAliveMode == 1)
                {
                    SendHeartbeatResponse(message.W);
                }
            }
            else
            {
                lastHeartbeatSent = 0L;
                heartbeatStart = 0L;
            }
        }

        /// <summary>
        /// Only when verifyOptions.k is set: type 2 in the server list (checked first) or the
        /// client list turns raw public keys on, and nothing here turns them off again.
        /// </summary>
        private void OnCertificateTypeExtensions(string clientTypes, string serverTypes)
        {
            if (!verifyOptions.k) return;
            byte[] client = SnmpConvert.wf(clientTypes);
            byte[] server = SnmpConvert.wf(serverTypes);
            for (int i = 0; i < server.Length; i++)
            {
                if (server[i] == 2)
                {
                    useRawPublicKey = true;
                    break;
                }
            }
            for (int i = 0; i < client.Length && !useRawPublicKey; i++)
            {
                if (client[i] == 2)
                {
                    useRawPublicKey = true;
                    break;
                }
            }
            if (useRawPublicKey) LogInfo("Use Raw Public Key", "Info");
        }

        /// <summary>
        /// Failures are swallowed so shutdown paths proceed even when the alert cannot be sent.
        /// </summary>
        private void SendCloseNotify()
        {
            try
            {
                SendAlert(1, 0);
            }
            catch (Exception)
            {
            }
        }

        private AlertMessage ParseAlert(byte[] data)
        {
            AlertMessage alert = new AlertMessage();
            alert.Y(data);
            return alert;
        }

        public bool IsHandshakeInProgress()
        {
            return handshakeState == 1;
        }

        public bool IsConnected()
        {
            return handshakeState == 2;
        }

        /// <summary>
        /// Builds a fresh negotiation state for the current role; isClient must be set beforehand
        /// because it decides whether the new random is the client or server random.
        /// </summary>
        private ConnectionState CreateState()
        {
            ConnectionState connectionState = new ConnectionState();
            connectionState.fyi = isClient;
            connectionState.fyk = -259;
            connectionState.fym = localCertificate;
            // On renegotiation, the session id, peer certificate and master secret carry over from
            // the active state.
            if (currentState != null)
            {
                connectionState.v = currentState.v;
                connectionState.O = currentState.O;
                connectionState.o = currentState.o;
            }
            // A client reuses the saved session id and master secret when resumption is enabled
            // and the session reports a match for remoteHost via r().
            if (clientSession != null && clientSession.X())
            {
                if (resumeSessions && clientSession.r(remoteHost))
                {
                    connectionState.v = clientSession.n();
                    connectionState.o = clientSession.s();
                }
            }
            ByteBuffer random = new ByteBuffer();
            // The random is the clock value divided by 1000 followed by 28 bytes from wc.
            random.ww(SystemClock.X() / 1000L);
            random.wc(28);
            if (isClient)
            {
                connectionState.u = random.F();
            }
            else
            {
                connectionState.fyl = random.F();
            }
            return connectionState;
        }

        private void AppendMac(byte[] data, ByteBuffer output, long sequenceNumber, byte contentType)
        {
            byte[] mac = ComputeMac(currentState.fyo, data, 0, data.Length, sequenceNumber, contentType);
            output.l(mac);
        }

        /// <summary>
        /// MAC input is the 64-bit sequence number, content type, currentState.fyk, length and the
        /// data; the buffer is sized for 13 header bytes plus the data.
        /// </summary>
        private byte[] ComputeMac(CipherContext context, byte[] data, int offset, int length, long sequenceNumber, byte contentType)
        {
            ByteBuffer buffer = new ByteBuffer(13 + length);
            buffer.wk(sequenceNumber);
            buffer.r(contentType);
            buffer.g(currentState.fyk);
            buffer.i(length);
            buffer.h(data, offset, length);
            try
            {
                return context.O.M(buffer.F());
            }
            catch (Exception ex)
            {
                throw new SnmpException(ex);
            }
        }

        /// <summary>
        /// The signed data is client random, server random and the parameters, the same layout
        /// SignKeyExchange uses; a false result throws 276.
        /// </summary>
        private void VerifyKeyExchangeSignature(byte[] parameters, byte[] signature, string hashAlgorithm, bool pss)
        {
            bool verified = true;
            try
            {
                byte[] signedData = ProtocolUtils.O(pendingState.u, pendingState.fyl, parameters);
                verified = pendingState.r(signedData, signature, hashAlgorithm, pss);
            }
            catch (Exception ex)
            {
                throw new SnmpException(ex);
            }
            if (!verified)
            {
                throw new SnmpException(276, "Failed to verify key exchange signature");
            }
        }

        /// <summary>
        /// Hashes the transcript, then expands with the given label to Km() bytes; the suite comes
        /// from the write context, or from the read context if the write context has none.
        /// </summary>
        private byte[] ComputeVerifyData(ConnectionState connectionState, byte[] label, bool sending)
        {
            try
            {
                byte[] masterSecret = connectionState.o;
                byte[] messages = handshakeMessages.F();
                HexDump("masterSecret", masterSecret);
                HexDump("data for hsMessages", messages);
                byte[] hash = connectionState.E(messages);
                CipherSuite suite = connectionState.fyo.O;
                if (suite == null) suite = connectionState.q.O;
                return currentState.X(masterSecret, label, hash, suite.Km());
            }
            catch (Exception ex)
            {
                throw new SnmpException(ex);
            }
        }

        /// <summary>
        /// The seed is the label followed by the client and server randoms; the result is always 48
        /// bytes, and it is written to the key log when keyLogFile is set.
        /// </summary>
        private void GenerateMasterSecret(byte[] preMasterSecret)
        {
            HexDump("pre-master-secret", preMasterSecret);
            byte[] label = ProtocolUtils.fya;
            byte[] clientRandom = pendingState.u;
            HexDump("client-random", clientRandom);
            byte[] serverRandom = pendingState.fyl;
            HexDump("server-random", serverRandom);
            byte[] seed = ProtocolUtils.O(label, clientRandom, serverRandom);
            try
            {
                pendingState.o = pendingState.W(preMasterSecret, seed, 48);
            }
            catch (Exception ex)
            {
                throw new SnmpException(ex);
            }
            if (keyLogFile.Length > 0) WriteKeyLog("CLIENT_RANDOM", pendingState.u, pendingState.o);
            HexDump("master-secret", pendingState.o);
            LogDebug("Master Secret Key generated", "SSL");
        }

        private byte[] SignKeyExchange(byte[] parameters, string hashAlgorithm)
        {
            byte[] signedData = ProtocolUtils.O(pendingState.u, pendingState.fyl, parameters);
            try
            {
                return pendingState.E(signedData, hashAlgorithm, false);
            }
            catch (Exception ex)
            {
                throw new SnmpException(ex);
            }
        }

        private void UnexpectedMessage(string messageName)
        {
            ReportError("Unexpected " + messageName + " message received from peer. Aborting.");
            throw new SnmpException(276, messageName);
        }

        /// <summary>
        /// Zeroes the array in place, so the caller's copy of the secret is overwritten.
        /// </summary>
        private void ClearBytes(byte[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = 0;
            }
        }

        private void CacheSession(ResumableSession session)
        {
            if (sessionCache != null)
            {
                sessionCache.M(session);
            }
        }

        private ResumableSession FindSession(byte[] sessionId)
        {
            if (sessionCache != null)
            {
                return sessionCache.A(sessionId);
            }
            else return null;
        }

        private byte[] NewSessionId()
        {
            return HmacComputer.KU(32);
        }

        internal void ReportErrorCode(int code, string description)
        {
            ReportError("Error code: " + code.ToString() + ", Description: " + description);
        }

        internal void ReportError(string message)
        {
            Log(1, message, "Error");
        }

        internal void LogInfo(string message, string category)
        {
            Log(1, message, category);
        }

        internal void LogDebug(string message, string category)
        {
            Log(2, message, category);
        }

        /// <summary>
        /// Level 3 output skips the logLevel check and goes straight to NotifyLog.
        /// </summary>
        internal void LogTrace(string message, string category)
        {
            NotifyLog(3, message, category);
        }

        /// <summary>
        /// "SSL" messages always reach NotifySslLog whatever the level; the general log gets only
        /// levels up to logLevel, so with logLevel 1 LogDebug output goes nowhere else.
        /// </summary>
        internal void Log(int level, string message, string category)
        {
            if (category.Equals("SSL"))
            {
                NotifySslLog(message);
            }
            if (level > logLevel) return;
            NotifyLog(level, message, category);
        }

        internal void TraceDebug(string message)
        {
            if (!debugDump) return;
            LogTrace("==" + message, "Info");
        }

        /// <summary>
        /// Prints 16 bytes per line as hex followed by their characters, with bytes outside 32–126
        /// shown as dots; a final short line is padded by three spaces per missing byte so its text
        /// lines up.
        /// </summary>
        internal void HexDump(string label, byte[] data)
        {
            if (!debugDump) return;
            string dump = "==" + label + "==(" + data.Length.ToString() + " bytes)\r\n";
            string hexDigits = "0123456789ABCDEF";
            string text = "";
            for (int i = 0; i < data.Length; i++)
            {
                dump = string.Concat(dump, hexDigits[(data[i] & 255) >> 4].ToString(), hexDigits[data[i] & 15].ToString(), " ");
                if (data[i] < 32 || data[i] > 126)
                {
                    text += ".";
                }
                else
                {
                    text += ((char)data[i]).ToString();
                }
                if ((i + 1) % 16 == 0)
                {
                    dump = dump + "    " + text + "\r\n";
                    text = "";
                }
            }
            if (text.Length > 0)
            {
                for (int i = 0; i < 16 - text.Length; i++) dump += "   ";
                dump = dump + "    " + text;
            }
            LogTrace(dump, "Info");
        }

        /// <summary>
        /// Runs when traceEnabled is set or logLevel is 3 or more. Byte 0 of the serialized record
        /// selects the label and byte 13 the handshake or heartbeat message type; the size shown is
        /// that of the encrypted form when there is one.
        /// </summary>
        internal void LogRecordTrace(byte[] plain, byte[] encrypted, bool outgoing)
        {
            if (!traceEnabled && logLevel < 3) return;
            TextLog output = new TextLog();
            TextLog description = new TextLog();
            int contentType = plain[0];
            if (contentType == 22)
            {
                int messageType = plain[13];
                switch (messageType)
                {
                    case 1:
                        description.A("Handshake Protocol: Client Hello");
                        break;
                    case 2:
                        description.A("Handshake Protocol: Server Hello");
                        break;
                    case 3:
                        description.A("Handshake Protocol: Hello Verify Request");
                        break;
                    case 11:
                        description.A("Handshake Protocol: Certificate");
                        break;
                    case 12:
                        description.A("Handshake Protocol: Server Key Exchange");
                        break;
                    case 13:
                        description.A("Handshake Protocol: Certificate Request");
                        break;
                    case 15:
                        description.A("Handshake Protocol: Certificate Verify");
                        break;
                    case 14:
                        description.A("Handshake Protocol: Server Hello Done");
                        break;
                    case 16:
                        description.A("Handshake Protocol: Client Key Exchange");
                        break;
                    case 20:
                        description.A("Handshake Protocol: Finished");
                        break;
                    case 0:
                        description.A("Handshake Protocol: Hello Request");
                        break;
                    case 4:
                        description.A("Handshake Protocol: New Session Ticket");
                        break;
                    default:
                        description.Y("Handshake Protocol: Unknown (%d)", new object[] { messageType });
                        break;
                }
            }
            else if (contentType == 20) description.A("ChangeCipherSpecProtocol: ChangeCipherSpec");
            else if (contentType == 21) description.A("Alert");
            else if (contentType == 23) description.A("Application Data Protocol: Application Data");
            else if (contentType == 24)
            {
                int heartbeatType = plain[13];
                switch (heartbeatType)
                {
                    case 1:
                        description.A("Heartbeat Protocol: Heartbeat request");
                        break;
                    case 2:
                        description.A("Heartbeat Protocol: Heartbeat response");
                        break;
                    default:
                        description.Y("Heartbeat Protocol: Unknown (%d)", new object[] { heartbeatType });
                        break;
                }
            }
            else description.Y("Unknown SSL Content Type (%d)", new object[] { contentType });
            output.Y("[DTLS] %s %s (%d bytes)\r\n", new object[] { outgoing ? "Outgoing" : "Incoming", description.X(), encrypted.Length != 0 ? encrypted.Length : plain.Length });
            if (encrypted.Length != 0)
            {
                output.cA(encrypted);
                output.Q("\r\n-----Decrypted (%d bytes)-----\r\n", new object[] { plain.Length });
            }
            output.cA(plain);
            LogTrace(output.X(), "SSL");
        }

        /// <summary>
        /// Creates the file if needed and appends one line: the label, a space, the client random,
        /// a space, then the master secret, each encoded as two characters per byte.
        /// </summary>
        private void WriteKeyLog(string label, byte[] clientRandom, byte[] masterSecret)
        {
            if (!File.Exists(keyLogFile)) File.Create(keyLogFile).Close();
            FileStream stream = File.Open(keyLogFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            stream.Write(SnmpConvert.wl(label), 0, label.Length);
            stream.WriteByte(32);
            stream.Write(SnmpConvert.wc(clientRandom), 0, 2 * clientRandom.Length);
            stream.WriteByte(32);
            stream.Write(SnmpConvert.wc(masterSecret), 0, 2 * masterSecret.Length);
            stream.WriteByte(10);
            stream.Close();
        }

        /// <summary>
        /// The owner's answer wins: accept starts as whether status equals ProtocolUtils.q, and the
        /// owner may flip it. On failure the error text is prefixed with the status in hex.
        /// </summary>
        private bool ConfirmCertificate(byte[] encoded, CertificateHandle certificate, uint status, string error)
        {
            if (owner != null)
            {
                bool[] accept = new bool[] { status == ProtocolUtils.q };
                if (status != ProtocolUtils.q)
                {
                    error = "[" + SnmpConvert.wx((int)status) + "] " + error;
                }
                owner.NotifyCertificateValidation(encoded, certificate.sa(), certificate.sX(), error, accept);
                return accept[0];
            }
            else return status == ProtocolUtils.q;
        }

        /// <summary>
        /// Like every Notify* method below, it forwards to owner and does nothing when owner is
        /// null.
        /// </summary>
        public void NotifyConnectionStatus(int code, string description)
        {
            if (owner != null)
            {
                owner.NotifyConnectionStatus(code, description);
            }
        }

        public void NotifyShutdown(int code, string description)
        {
            if (owner != null)
            {
                owner.NotifyShutdown(code, description);
            }
        }

        public void NotifyOutgoingData(byte[] data)
        {
            if (owner != null)
            {
                owner.NotifyOutgoingData(data);
            }
        }

        public void NotifyApplicationData(byte[] data)
        {
            if (owner != null)
            {
                owner.NotifyApplicationData(data);
            }
        }

        /// <summary>
        /// ReadRecord calls this repeatedly while its queue is empty.
        /// </summary>
        public void NotifyPollData()
        {
            if (owner != null)
            {
                owner.NotifyPollData();
            }
        }

        public void NotifyCertificateValidation(byte[] encoded, string subject, string issuer, string status, bool[] accept)
        {
            if (owner != null)
            {
                owner.NotifyCertificateValidation(encoded, subject, issuer, status, accept);
            }
        }

        public void NotifyLog(int level, string message, string category)
        {
            if (owner != null)
            {
                owner.NotifyLog(level, message, category);
            }
        }

        public void NotifySslLog(string message)
        {
            if (owner != null)
            {
                owner.NotifySslLog(message);
            }
        }
    }
}
