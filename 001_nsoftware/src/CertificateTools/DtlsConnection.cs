/*
 * Runs one endpoint of a DTLS 1.2 connection on top of an IPacketWriter: outgoing datagrams,
 * status text, decrypted application data and certificate decisions all go through the writer,
 * while incoming datagrams arrive through ProcessDatagram. StartClientHandshake and
 * StartServerHandshake run the handshake synchronously, pulling records with ExpectRecord and
 * ReadRecord from a queue that ProcessDatagram fills; ReadRecord polls, calling Commit and
 * checking PendingException, until a record arrives or the handshake timeout passes. Outgoing
 * handshake messages are fragmented, added to a running transcript, packed into datagrams and
 * saved as a flight that WaitShort resends with doubling timeouts. pendingSession gathers
 * negotiated parameters until a ChangeCipherSpec moves them into currentSession, after which
 * records with epoch above zero are encrypted and decrypted. Once state reaches 2, SendData,
 * ProcessDatagram and WaitShort carry application data, alerts, heartbeats and idle checks.
 */
using System;
using System.Collections;
using Asn1Support;

namespace CertificateTools
{
    /// <summary>
    /// Holds every piece of per-connection state in plain fields shared by all methods. ResetState
    /// clears them at the start of each handshake, so one instance can serve successive handshakes,
    /// but two handshakes at once would overwrite each other's counters, sessions and transcript.
    /// </summary>
    internal class DtlsConnection : ExpectSession, IPacketWriter
    {

        #region DECLARATIONS

        #region DTLS-specific error codes
        /// <summary>
        /// Error codes raised by this class. ErrBadRecord is treated differently from the rest:
        /// ReadRecord and ProcessDatagram catch it, log it and drop the offending record or
        /// datagram, while every other code aborts the handshake or surfaces to the caller.
        /// </summary>
        public const int ErrBadRecord = 400;

        public const int ErrUnexpectedMessage = 401;

        public const int ErrHandshakeFailure = 402;

        public const int ErrInvalidState = 403;

        public const int ErrCertificateMissing = 404;

        public const int ErrFatalAlert = 405;
        #endregion

        /// <summary>
        /// Written into the Version of every handshake record built by FragmentMessage. As a 16-bit
        /// pattern it equals the -259 that CreateSession stores as the session version, since 65536
        /// - 259 = 65277 = 0xFEFD.
        /// </summary>
        public const int DtlsVersion = 0xFEFD;

        #region ContentTypes
        public const int ContentChangeCipherSpec = 20;

        public const int ContentAlert = 21;

        public const int ContentHandshake = 22;

        public const int ContentApplicationData = 23;

        public const int ContentHeartbeat = 24;
        #endregion
        #region HandshakeMessageTypes
        public const int HandshakeHelloRequest = 0;

        public const int HandshakeClientHello = 1;

        public const int HandshakeServerHello = 2;

        public const int HandshakeHelloVerifyRequest = 3;

        public const int HandshakeCertificate = 11;

        public const int HandshakeServerKeyExchange = 12;

        public const int HandshakeCertificateRequest = 13;

        public const int HandshakeServerHelloDone = 14;

        public const int HandshakeCertificateVerify = 15;

        public const int HandshakeClientKeyExchange = 16;

        public const int HandshakeFinished = 20;

        public const int HandshakeNewSessionTicket = 4;
        #endregion

        #region HeartbeatMessageTypes
        public const int HeartbeatRequest = 1;

        public const int HeartbeatResponse = 2;
        #endregion

        #region KeepAliveModes
        public const int KeepAliveModeRequest = 1;

        public const int KeepAliveModeResponse = 2;

        public const int KeepAliveModeNone = 0;

        public const int KeepAliveModeBoth = 2;
        #endregion

        #region HashAlgorithms
        public const int HashNone = 0;

        public const int HashMd5 = 1;

        public const int HashSha1 = 2;
        #endregion
        
        /// <summary>
        /// Our own certificate, used as the server certificate and also as the client certificate
        /// when the server requests one; StartServerHandshake refuses to run without it or without
        /// its private key.
        /// </summary>
        private Certificate2 localCertificate = null;

        /// <summary>
        /// Only consulted by ValidateCertificate on the client: if chain verification fails but
        /// this certificate's public key matches the peer's, the result is turned into success.
        /// </summary>
        private Certificate2 pinnedCertificate = null;

        /// <summary>
        /// Set by OnCertificate only in the client role, so on a server it stays null even after a
        /// client certificate arrives; the server keeps that one in pendingSession.PeerCertificate.
        /// </summary>
        private Certificate2 peerCertificate = null;

        private bool allowWeakKeys = false;

        private bool requireClientCertificate = false;

        /// <summary>
        /// Passed to the chain verifier; bit 0x80000000 also disables the server name check that
        /// ValidateCertificate runs on the client.
        /// </summary>
        private int verifyFlags = 0;

        /// <summary>
        /// Connection phase: 0 idle or closed, 1 handshaking, 2 connected, as IsHandshaking and
        /// IsConnected read it. SendData requires 2, ReadRecord accepts handshake records only in
        /// 1.
        /// </summary>
        private int state = 0;

        /// <summary>
        /// Running handshake transcript. AddHandshakeMessage appends every message we send as one
        /// unfragmented message, ReadRecord appends most received ones, and CertificateVerify and
        /// Finished verification read it; OnHandshakeComplete sets it to null.
        /// </summary>
        private FrameBuffer handshakeMessages;

        /// <summary>
        /// currentSession holds the active read and write states used for encryption;
        /// pendingSession collects the parameters being negotiated. ChangeCipherSpec handling on
        /// each direction copies pending into current.
        /// </summary>
        private SessionState currentSession = null;

        private SessionState pendingSession = null;

        /// <summary>
        /// sessionCache is consulted on the server by FindSession and CacheSession; cachedSession
        /// is the single entry the client remembers after sending ChangeCipherSpec and offers again
        /// through CreateSession.
        /// </summary>
        private SessionCache sessionCache = null;

        private SessionEntry cachedSession = null;

        /// <summary>
        /// True when the current handshake reuses a cached master secret; on the server it makes
        /// StartServerHandshake skip straight from ServerHello to ChangeCipherSpec and Finished.
        /// </summary>
        private bool resuming = false;

        /// <summary>
        /// Set by CheckRawPublicKey when either side's certificate type list contains 2; controls
        /// how Certificate messages are built and parsed and whether X.509 validation runs.
        /// </summary>
        private bool useRawPublicKey = false;

        /// <summary>
        /// Raised only while the server sends its final ChangeCipherSpec and Finished flight;
        /// OnApplicationData spins until it drops back to false.
        /// </summary>
        private bool sendingFinalFlight = false;

        /// <summary>
        /// In seconds where ReadRecord and Retransmit multiply it by 1000; also bounds how long
        /// WaitShort waits for a heartbeat response.
        /// </summary>
        private int handshakeTimeout = 60;

        private bool debugEnabled = false;

        private bool traceEnabled = false;

        private bool renegotiationAllowed = true;

        private bool sessionResumeAllowed = true;

        /// <summary>
        /// Cipher suite selection string handed to CipherSuiteNames when offering or choosing
        /// suites; GetHostName and SetHostName read and write this same field.
        /// </summary>
        private string cipherSuites = "*";

        /// <summary>
        /// Largest handshake body slice per record in FragmentMessage; maxDatagramLength is the
        /// limit SendRecords uses when packing several records into one datagram.
        /// </summary>
        private int maxFragmentLength = 1024;

        private int maxDatagramLength = 1024;
        // 16384 bytes is the largest plaintext allowed in one record.
        private const int MaxDatagramSize = 16384;

        private string caCertificatesPath = "";

        private string expectedPeerName = "";

        private string privateKeyPassword = "";

        private SslOptions verifyOptions = new SslOptions();

        private int dhKeySize = 2048;

        private string keyLogFile = "";

        private string serverName = "";

        private string alpnProtocols = "";

        private string signatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";

        private string supportedCurves = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";

        /// <summary>
        /// Our last Finished verify data, copied by BuildFinished and sent in the extension 65281
        /// of the next ClientHello when renegotiation is allowed.
        /// </summary>
        private byte[] verifyData = ByteConstants.Empty;

        private string negotiatedProtocol = "";

        private bool isClient = true;

        /// <summary>
        /// Queue of records from ProcessDatagram waiting for ReadRecord; handshake,
        /// ChangeCipherSpec and, during a handshake, alert records go here.
        /// </summary>
        private ObjectList incomingRecords = new ObjectList();

        /// <summary>
        /// Suites offered in our ClientHello; OnServerHello rejects a ServerHello whose chosen
        /// suite is not in this list.
        /// </summary>
        private int[] offeredCipherSuites = new int[0];

        private Hashtable connectionInfo = new Hashtable(5);

        /// <summary>
        /// Random cookie from the last HelloVerifyRequest we sent; OnClientHello fails the
        /// handshake unless the second ClientHello echoes it byte for byte.
        /// </summary>
        private byte[] serverCookie = ByteConstants.Empty;

        private int logLevel = 1;

        /// <summary>
        /// Records of the last flight we sent, kept unencrypted so Retransmit can renumber and
        /// re-encrypt them; retransmitTimeout is the current wait in milliseconds, starting at 1000
        /// and doubling on each resend.
        /// </summary>
        private ObjectList lastFlight = new ObjectList();

        private long retransmitTimeout = 1000;

        private bool keepAliveEnabled = false;

        /// <summary>
        /// heartbeatMode is the mode we advertise and answer requests under; peerHeartbeatMode is
        /// what the peer advertised, set only when keep-alive is enabled, and WaitShort sends
        /// heartbeat requests only when it equals HeartbeatRequest.
        /// </summary>
        private int heartbeatMode = 1;

        private int peerHeartbeatMode = 0;

        /// <summary>
        /// keepAliveInterval is the idle span before WaitShort sends a heartbeat request,
        /// keepAliveTimeout the gap between resends while no response arrives; both are multiplied
        /// by TimeoutInMilliseconds.
        /// </summary>
        private int keepAliveInterval = 60;

        private int keepAliveTimeout = 2;

        /// <summary>
        /// Write-side counters: epoch rises by one at each ChangeCipherSpec we send, sequence
        /// counts records within the epoch and restarts at 0, and sendMessageSeq numbers handshake
        /// messages across the whole handshake.
        /// </summary>
        private int writeEpoch = 0;

        private long writeSequence = 0;

        private int sendMessageSeq = 0;

        /// <summary>
        /// Read-side counters checked by ReadRecord: readEpoch and readSequence reject records from
        /// the wrong epoch or with an older sequence number, and receiveMessageSeq is the handshake
        /// message number expected next.
        /// </summary>
        private int readEpoch = 0;

        private int readSequence = 0;

        private int receiveMessageSeq = 0;

        /// <summary>
        /// Absolute time in milliseconds after which WaitShort resends lastFlight; 0 means no
        /// flight is outstanding.
        /// </summary>
        private long retransmitDeadline = 0;

        /// <summary>
        /// heartbeatSentAt is when the last request went out, heartbeatStartedAt when the current
        /// unanswered series began; both are 0 when nothing is outstanding, and a heartbeat
        /// response resets them.
        /// </summary>
        private long heartbeatSentAt = 0;

        private long heartbeatStartedAt = 0;

        /// <summary>
        /// Time of the last datagram given to ProcessDatagram; WaitShort measures both idle timeout
        /// and keep-alive from it, and does nothing while it is still 0.
        /// </summary>
        private long lastReceivedAt = 0;

        /// <summary>
        /// Receives every outgoing datagram, status line and decision request; all handler methods
        /// at the end do nothing when it is null.
        /// </summary>
        private IPacketWriter writer = null;
        #endregion
        
        public DtlsConnection(IPacketWriter packetWriter, object owner):base(owner)
        {
            // The base ExpectSession receives the owner; all output from this connection goes
            // through packetWriter.
            writer = packetWriter;
        }

        public bool IsClientRole()
        {
            return isClient;
        }

        public void SetServerCertificate(Certificate2 certificate)
        {
            localCertificate = certificate;
        }
        
        public Certificate2 GetServerCertificate()
        {
            return localCertificate;
        }

        public void SetPinnedCertificate(Certificate2 certificate)
        {
            pinnedCertificate = certificate;
        }
        
        public Certificate2 GetPinnedCertificate()
        {
            return pinnedCertificate;
        }
        
        public Certificate2 GetPeerCertificate()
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

        public bool IsTraceEnabled()
        {
            return traceEnabled;
        }

        public void SetTraceEnabled(bool enabled)
        {
            traceEnabled = enabled;
        }

        public bool IsRequireClientCertificate()
        {
            return requireClientCertificate;
        }

        public void SetRequireClientCertificate(bool required)
        {
            requireClientCertificate = required;
        }
        
        /// <summary>
        /// Reads and writes cipherSuites, the cipher suite selection string used by SendClientHello
        /// and OnClientHello.
        /// </summary>
        public string GetHostName()
        {
            return cipherSuites;
        }

        public void SetHostName(string value)
        {
            cipherSuites = value;
        }
        
        public SslOptions GetVerifyOptions()
        {
            return verifyOptions;
        }

        public void SetVerifyOptions(SslOptions options)
        {
            verifyOptions = options;
        }

        public string GetPrivateKeyPassword()
        {
            return privateKeyPassword;
        }

        public void SetPrivateKeyPassword(string password)
        {
            privateKeyPassword = password;
        }
        
        public string GetCaCertificatesPath()
        {
            return caCertificatesPath;
        }

        public void SetCaCertificatesPath(string path)
        {
            caCertificatesPath = path;
        }
        
        public string GetExpectedPeerName()
        {
            return expectedPeerName;
        }

        public void SetExpectedPeerName(string name)
        {
            expectedPeerName = name;
        }
        
        public bool IsSessionResumeAllowed()
        {
            return sessionResumeAllowed;
        }

        public void SetSessionResumeAllowed(bool allowed)
        {
            sessionResumeAllowed = allowed;
        }

        public bool IsRenegotiationAllowed()
        {
            return renegotiationAllowed;
        }

        public void SetRenegotiationAllowed(bool allowed)
        {
            renegotiationAllowed = allowed;
        }
        
        public int GetVerifyFlags()
        {
            return verifyFlags;
        }

        public void SetVerifyFlags(int flags)
        {
            verifyFlags = flags;
        }
        
        public string GetSignatureAlgorithms()
        {
            return signatureAlgorithms;
        }

        public void SetSignatureAlgorithms(string algorithms)
        {
            signatureAlgorithms = algorithms;
        }
        
        public string GetSupportedCurves()
        {
            return supportedCurves;
        }

        public void SetSupportedCurves(string curves)
        {
            supportedCurves = curves;
        }

        public string GetKeyLogFile()
        {
            return keyLogFile;
        }

        public void SetKeyLogFile(string path)
        {
            keyLogFile = path;
        }
        
        public int GetHandshakeTimeout()
        {
            return handshakeTimeout;
        }

        public void SetHandshakeTimeout(int timeout)
        {
            handshakeTimeout = timeout;
        }

        public int GetHeartbeatMode()
        {
            return heartbeatMode;
        }

        public void SetHeartbeatMode(int mode)
        {
            heartbeatMode = mode;
        }

        public void SetKeepAliveEnabled(bool enabled)
        {
            keepAliveEnabled = enabled;
        }

        public bool IsKeepAliveEnabled()
        {
            return keepAliveEnabled;
        }

        public int GetKeepAliveInterval()
        {
            return keepAliveInterval;
        }

        public void SetKeepAliveInterval(int interval)
        {
            keepAliveInterval = interval;
        }

        public int GetKeepAliveTimeout()
        {
            return keepAliveTimeout;
        }

        public void SetKeepAliveTimeout(int timeout)
        {
            keepAliveTimeout = timeout;
        }
        
        /// <summary>
        /// Returns the live table filled by OnHandshakeComplete; ResetState replaces it with a new
        /// one, so a reference taken earlier keeps the previous handshake's values.
        /// </summary>
        public Hashtable GetConnectionInfo()
        {
            return connectionInfo;
        }
        
        //initiate the handshake process
        public void StartClientHandshake()
        {
            // Drives the whole client handshake: ClientHello, optional cookie round, the server's
            // flight up to ServerHelloDone, our key exchange flight ending in Finished, then the
            // server's ChangeCipherSpec and Finished. Every step blocks in ExpectRecord, and any
            // NativeException is reported to the writer before being rethrown.
            DtlsRecord r = null;
            HandshakeMessage h = new HandshakeMessage();
            
            // ResetState sets isClient to true and clears all counters; the queue is replaced next
            // so records left from an earlier connection cannot be read as part of this handshake.
            ResetState();
            incomingRecords = new ObjectList();

            isClient = true;
            // CreateSession reads isClient and cachedSession, so it must come after the role is
            // fixed; it also fills ClientRandom for the hello.
            pendingSession = CreateSession();
            // Handshaking state is needed before any record is read, because ReadRecord discards
            // handshake records unless IsHandshaking is true.
            state = 1;
            try
            {
                SendClientHello(ByteConstants.Empty);

                // The server may answer either with its ServerHello directly or with a
                // HelloVerifyRequest carrying a cookie; r.Flags holds the handshake type that
                // ReadRecord set.
                r = ExpectRecord(ContentHandshake, new int[]{HandshakeServerHello, HandshakeHelloVerifyRequest});
                h.Parse(r.Fragment);

                if (r.Flags == HandshakeHelloVerifyRequest)
                {
                    HelloVerifyRequest verifyRequest = new HelloVerifyRequest();
                    verifyRequest.Parse(h.Body);
                    // SendClientHello starts a fresh transcript, so the first ClientHello and the
                    // HelloVerifyRequest are left out of the hash and only the cookie-bearing
                    // ClientHello counts.
                    SendClientHello(verifyRequest.Cookie);
                    
                    r = ExpectRecord(ContentHandshake, new int[]{HandshakeServerHello});
                    h.Parse(r.Fragment);
                }

                OnServerHello(new FrameBuffer(h.Body));
                // Accepts the optional Certificate, ServerKeyExchange and CertificateRequest in
                // any order until ServerHelloDone ends the server's flight.
                while (true)
                {
                    r = ExpectRecord(ContentHandshake, new int[]{HandshakeCertificate, HandshakeServerKeyExchange, HandshakeCertificateRequest, HandshakeServerHelloDone});
                    h.Parse(r.Fragment);

                    if (r.Flags == HandshakeCertificate)
                    {
                        OnCertificate(new FrameBuffer(h.Body));
                    }
                    else if (r.Flags == HandshakeServerKeyExchange)
                    {
                        OnServerKeyExchange(new FrameBuffer(h.Body));
                    }
                    else if (r.Flags == HandshakeCertificateRequest)
                    {
                        OnCertificateRequest(new FrameBuffer(h.Body));
                    }
                    else if (r.Flags == HandshakeServerHelloDone)
                    {
                        break;
                    }
                }

                ObjectList messageList = new ObjectList();
                // When a certificate was requested, a Certificate message is always sent, empty if
                // localCertificate is null, but CertificateVerify only follows when we actually
                // have a certificate.
                if (pendingSession.CertificateRequested)
                {
                    AddHandshakeMessage(HandshakeCertificate, BuildCertificate(), messageList);
                }

                // BuildClientKeyExchange also computes the master secret and derives keys, which
                // BuildChangeCipherSpec and BuildFinished depend on.
                AddHandshakeMessage(HandshakeClientKeyExchange, BuildClientKeyExchange(), messageList);

                if (pendingSession.CertificateRequested && (localCertificate != null))
                {
                    AddHandshakeMessage(HandshakeCertificateVerify, BuildCertificateVerify(), messageList);
                }

                // BuildChangeCipherSpec switches the write state and raises writeEpoch, so the
                // Finished built next is stamped with the new epoch and SendRecords encrypts it
                // while leaving the earlier records in clear.
                messageList.Add(BuildChangeCipherSpec());
                AddHandshakeMessage(HandshakeFinished, BuildFinished(pendingSession), messageList);

                // The whole flight goes out in as few datagrams as maxDatagramLength allows and is
                // saved for retransmission.
                SendRecords(messageList, true);

                r = ExpectRecord(ContentChangeCipherSpec, null);
                // Switches the read side to the new keys; ReadRecord has already raised readEpoch,
                // so the Finished that follows is expected in the new epoch and decrypted.
                OnChangeCipherSpec();

                r = ExpectRecord(ContentHandshake, new int[]{HandshakeFinished});
                h.Parse(r.Fragment);

                // OnFinished throws if the server's verify data does not match the transcript,
                // which leaves state at 1 and skips OnHandshakeComplete.
                OnFinished(new FrameBuffer(h.Body));
            }
            catch (NativeException oex)
            {
                // Reports the failure code and text to the writer before the exception reaches the
                // caller.
                WriteCommand(oex.GetCode(), oex.GetDescription());
                throw oex;
            }

            // Only reached after the server's Finished verified; it moves state to 2 and fills
            // connection info.
            OnHandshakeComplete();
        }
        
        //cancel the handshake process
        public void Close3()
        {
            // Does nothing on an idle connection. IsConnected is read before state is cleared, so
            // the OK response goes to the writer only when an established connection is closed,
            // not when a handshake is abandoned.
            if (state != 0)
            {   
                bool flag = IsConnected();

                state = 0;
                SendCloseNotify();

                if (flag)
                {
                    WriteResponse(0, "OK");
                }
            }
        }
        
        //wait for the remote peer to initiate
        public void StartServerHandshake()
        {
            // The server always sends a certificate and signs with its key, so both must be
            // present before anything is read; OnClientHello also reads localCertificate without a
            // null check.
            if (localCertificate == null)
            {
                throw new NativeException(ErrCertificateMissing, "Server certificate is required");
            }

            if (!localCertificate.HasPrivateKey())
            {
                throw new NativeException(ErrCertificateMissing, "Server certificate private key is required");
            }

            DtlsRecord r = null;
            HandshakeMessage h = new HandshakeMessage();
            ObjectList messageList = new ObjectList();

            // Unlike the client start, the incoming queue is kept here, so a ClientHello that
            // ProcessDatagram queued before this call is still read.
            ResetState();

            isClient = false;
            state = 1;

            try
            {
                // The first ClientHello is only a trigger for the cookie round; its contents are
                // not parsed.
                r = ExpectRecord(ContentHandshake, new int[]{HandshakeClientHello});

                AddHandshakeMessage(HandshakeHelloVerifyRequest, BuildHelloVerifyRequest(), messageList);
                SendRecords(messageList, true);
            
                // Drops the first ClientHello and the HelloVerifyRequest from the transcript,
                // which ReadRecord and AddHandshakeMessage both appended, so the hash starts with
                // the cookie-bearing ClientHello as on the client.
                handshakeMessages.Clear();

                r = ExpectRecord(ContentHandshake, new int[]{HandshakeClientHello});
                h.Parse(r.Fragment);

                // Checks the cookie, picks the cipher suite and key exchange, creates
                // pendingSession and decides whether the session is resumed.
                OnClientHello(new FrameBuffer(h.Body));

                ObjectList messageList2 = new ObjectList();

                AddHandshakeMessage(HandshakeServerHello, BuildServerHello(pendingSession), messageList2);

                // A resumed session skips certificates and key exchange entirely; the master
                // secret from the cache was already turned into keys in OnClientHello.
                if (!resuming)
                {
                    if ((localCertificate != null) && !pendingSession.ReadState.Cipher.IsAnonymous())
                    {
                        AddHandshakeMessage(HandshakeCertificate, BuildCertificate(), messageList2);
                    }

                    // An empty result means the chosen key exchange needs no ServerKeyExchange
                    // message, so none is added.
                    byte[] sigalgs = BuildServerKeyExchange();

                    if (sigalgs.Length != 0)
                    {
                        AddHandshakeMessage(HandshakeServerKeyExchange, sigalgs, messageList2);
                    }

                    if (requireClientCertificate && !pendingSession.ReadState.Cipher.IsAnonymous())
                    {
                        AddHandshakeMessage(HandshakeCertificateRequest, BuildCertificateRequest(), messageList2);
                    }

                    // ServerHelloDone has an empty body; FragmentMessage still emits one record
                    // for it.
                    AddHandshakeMessage(HandshakeServerHelloDone, new byte[]{}, messageList2);

                    SendRecords(messageList2, true);
                    messageList2.Clear();

                    // The client may send a Certificate before its ClientKeyExchange; the loop
                    // ends with h holding the ClientKeyExchange body used below.
                    while (true)
                    {
                        r = ExpectRecord(ContentHandshake, new int[]{HandshakeCertificate, HandshakeClientKeyExchange});
                        h.Parse(r.Fragment);

                        if (r.Flags != HandshakeCertificate)
                        {
                            break;
                        }

                        OnCertificate(new FrameBuffer(h.Body));
                    }

                    // A client that sent no certificate at all, or only an empty list, is rejected
                    // here when certificates are required and the suite is not anonymous.
                    if (requireClientCertificate && !pendingSession.ReadState.Cipher.IsAnonymous() && (pendingSession.PeerCertificate == null))
                    {
                        SendAlert(2, 40);
                        throw new NativeException(ErrInvalidState, "Client did not send any certificates and SSLAuthenticateClients is true");
                    }

                    OnClientKeyExchange(new FrameBuffer(h.Body));

                    // After ClientKeyExchange either CertificateVerify or ChangeCipherSpec may
                    // follow; ReadRecord is used directly because ExpectRecord accepts only one
                    // content type.
                    r = ReadRecord();
                    if ((r.ContentType != ContentHandshake) && (r.ContentType != ContentChangeCipherSpec))
                    {
                        throw new NativeException(ErrInvalidState, "Invalid record is received");
                    }

                    // A client that sent a certificate must prove possession with
                    // CertificateVerify, so a ChangeCipherSpec straight away is rejected.
                    if ((r.ContentType == ContentChangeCipherSpec) && (pendingSession.PeerCertificate != null))
                    {
                        throw new NativeException(ErrInvalidState, "Invalid record is received");
                    }

                    if (r.ContentType == ContentHandshake)
                    {
                        if (r.Flags != HandshakeCertificateVerify)
                        {
                            throw new NativeException(ErrInvalidState, "Invalid record is received");
                        }

                        h.Parse(r.Fragment);

                        // ReadRecord did not add CertificateVerify to the transcript, so the
                        // signature is checked against the messages up to ClientKeyExchange and
                        // only then is the message appended.
                        OnCertificateVerify(new FrameBuffer(h.Body));

                        AppendHandshakeHash(r);

                        r = ExpectRecord(ContentChangeCipherSpec, null);
                    }

                    OnChangeCipherSpec();

                    r = ExpectRecord(ContentHandshake, new int[]{HandshakeFinished});
                    h.Parse(r.Fragment);

                    // Verified against the transcript before the client's Finished is added;
                    // appending it afterwards lets our own Finished cover it.
                    OnFinished(new FrameBuffer(h.Body));
                    AppendHandshakeHash(r);
                }

                // While this is true, OnApplicationData waits, so no application data is processed
                // until the final flight has been sent.
                sendingFinalFlight = true;

                messageList2.Add(BuildChangeCipherSpec());
                AddHandshakeMessage(HandshakeFinished, BuildFinished(pendingSession), messageList2);
                SendRecords(messageList2, true);

                OnHandshakeComplete();
            }
            catch (NativeException oex)
            {
                WriteCommand(oex.GetCode(), oex.GetDescription());
                throw oex;
            }
            finally
            {
                // Cleared on every exit path so OnApplicationData cannot wait forever after a
                // failed handshake.
                sendingFinalFlight = false;
            }
        }
        
        //send application data
        public void SendData(byte[] data)
        {
            // Only allowed once OnHandshakeComplete has set state 2; null or empty data is
            // silently ignored, and anything above MaxDatagramSize is refused rather than split.
            if (state != 2)
            {
                throw new NativeException(202, "Cannot send application data before handshake is done");
            }

            if ((data == null) || (data.Length == 0))
            {
                return;
            }

            if (data.Length > MaxDatagramSize)
            {
                throw new NativeException(202, "Datagram is too large");
            }

            // Each call produces exactly one record; the post-increment gives it the current
            // sequence number and advances the counter for the next record.
            DtlsRecord record = new DtlsRecord(ContentApplicationData, writeEpoch, writeSequence++, data);
            SendRecord(record, false);
        }
        
        //onDataFromPeer
        public void ProcessDatagram(byte[] datagram)
        {
            // Entry point for every received datagram. Handshake and ChangeCipherSpec records are
            // only queued for ReadRecord, while alerts, heartbeats and application data are
            // handled here at once. A datagram that cannot be parsed or decrypted is logged and
            // dropped without raising an error.
            try
            {
                // Updated before parsing, so even a malformed datagram counts as activity for the
                // idle and keep-alive checks in WaitShort.
                lastReceivedAt = ArrayUtil.CurrentTimeMillis();

                ObjectList records = ParseRecords(datagram);
                for (int i = 0; i < records.Count; i++)
                {
                    DtlsRecord record = (DtlsRecord)records[i];
                    
                    if (record.ContentType == ContentHandshake || record.ContentType == ContentChangeCipherSpec)
                    {
                        incomingRecords.Add(record);
                    }
                    else if (record.ContentType == ContentAlert)
                    {
                        // During a handshake alerts go to the queue, where ExpectRecord turns them
                        // into a fatal error; afterwards they are decrypted and handled here.
                        if (!IsHandshaking())
                        {
                            Alert alert;
                            try
                            {
                                record = DecryptRecord(record);
                            }
                            catch (Exception ex)
                            {
                                LogDebug("Cannot decrypt received Alert: " + NativeException.Describe(ex), "Info");
                                // An alert that fails to decrypt ends processing of the whole
                                // datagram, including any records after it.
                                return;
                            }

                            alert = ParseAlert(record.Fragment);
                            if (alert.IsCloseNotify())
                            {
                                // The close is answered with our own close notify only once; a
                                // second close notify on an idle connection is ignored.
                                if (state != 0)
                                {
                                    state = 0;
                                    SendCloseNotify();
                                    WriteResponse(0, "OK");
                                }
                            }
                            else
                            {
                                String subject = alert.GetDescriptionText();

                                if (alert.IsFatal())
                                {
                                    WriteResponse(ErrFatalAlert, subject);
                                    throw new NativeException(new NativeException(ErrFatalAlert, "Received fatal alert: " + subject));
                                }
                                else
                                {
                                    LogDebug("Warning Alert: " + subject, "Info");
                                }
                            }
                        }
                        else
                        {
                            incomingRecords.Add(record);
                        }
                    }
                    else if (record.ContentType == ContentHeartbeat)
                    {
                        // A heartbeat during a handshake ends processing of the datagram, so any
                        // later records in it are not handled.
                        if (IsHandshaking())
                        {
                            return;
                        }
                        else
                        {
                            // Any heartbeat or application record from the peer after the
                            // handshake shows our last flight arrived, so the saved flight is
                            // dropped and WaitShort stops resending it.
                            ResetRetransmission();
                        }

                        // Heartbeats are still counted as activity when keep-alive is off, but not
                        // answered.
                        if (!keepAliveEnabled)
                        {
                            return;
                        }

                        OnHeartbeat(record);
                    }
                    else
                    {
                        ResetRetransmission();
                        OnApplicationData(record);
                    }
                }
            }
            catch (NativeException iex)
            {
                // Only ErrBadRecord is absorbed; a fatal alert or any other NativeException
                // reaches the caller.
                if (iex.GetCode() == ErrBadRecord)
                {
                    LogDebug(iex.GetDescription(), "Info");
                    if (debugEnabled) 
                    {
                        LogHexDump("", datagram);
                    }
                }
                else
                {
                    throw iex;
                }
            }
        }

        // process timeout tasks
        public override void WaitShort()
        {
            // check idle timeout
            if ((IdleLimit > 0) && (lastReceivedAt > 0) && IsConnected() && (lastReceivedAt + ((long)IdleLimit * TimeoutInMilliseconds) - ArrayUtil.CurrentTimeMillis() <= 0))
            {
                // Runs first in WaitShort: when IdleLimit is positive and nothing has been
                // received for IdleLimit times TimeoutInMilliseconds since the last datagram, the
                // connection fails with code 201.
                throw new NativeException(201, "Connection idle timeout");
            }

            // Keep-alive only runs when the peer advertised the request mode and the connection
            // has been idle for keepAliveInterval. The first pass records the start time and sends
            // a request; later passes resend after keepAliveTimeout and fail with 201 once the
            // whole series has lasted longer than handshakeTimeout. OnHeartbeat resets both times
            // when a response arrives.
            if ((peerHeartbeatMode == HeartbeatRequest) && (lastReceivedAt > 0) && IsConnected() && (lastReceivedAt + ((long)keepAliveInterval * TimeoutInMilliseconds) - ArrayUtil.CurrentTimeMillis() <= 0))
            {
                // send HeartbeatRequest
                if (heartbeatSentAt > 0)
                {
                    // waiting for HeartbeatResponse
                    if ((ArrayUtil.CurrentTimeMillis() - heartbeatStartedAt) > (handshakeTimeout * TimeoutInMilliseconds))
                    {
                        //the connection should be closed
                        throw new NativeException(201, "Connection keepAlive timeout");
                    }
                    else if ((ArrayUtil.CurrentTimeMillis() - heartbeatSentAt) > (keepAliveTimeout * TimeoutInMilliseconds))
                    {
                        SendHeartbeatRequest();
                        heartbeatSentAt = ArrayUtil.CurrentTimeMillis();
                    }
                }
                else
                {
                    // send HeartbeatRequest & waiting for HeartbeatResponse
                    heartbeatStartedAt = ArrayUtil.CurrentTimeMillis();

                    LogDebug("Connection idle exceeds the KeepAlive time, send Heartbeat Request", "Heartbeat");
                    SendHeartbeatRequest();
                    heartbeatSentAt = ArrayUtil.CurrentTimeMillis();
                }
            }

            // check flight timeout, process retransmission
            if ((lastFlight.Count > 0) && IsHandshaking() && (ArrayUtil.CurrentTimeMillis() > retransmitDeadline))
            {
                // Resends the saved flight only while handshaking; after the handshake
                // ProcessDatagram clears the flight on any peer traffic.
                LogDebug("The retransmit timer expires", "Retransmission");
                Retransmit();
            }
        }

        /// <summary>
        /// Lets a listener recognize the start of a new client before any connection exists: true
        /// only when the first record is a handshake record holding a ClientHello. An empty
        /// datagram gives false, but a malformed one throws ErrBadRecord from ParseRecords instead
        /// of returning false.
        /// </summary>
        public static bool IsClientHelloDatagram(byte[] datagram)
        {
            ObjectList records = ParseRecords(datagram);
            if (records.Count > 0)
            {
                DtlsRecord record = (DtlsRecord)records[0];
                if (record.ContentType != ContentHandshake)
                {
                    return false;
                }

                if (ParseHandshake(record.Fragment).MsgType == HandshakeClientHello)
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Restores every field that a handshake changes, so a new handshake never sees counters,
        /// cookies, sessions or saved flights of an earlier one; it leaves incomingRecords and
        /// configuration fields untouched.
        /// </summary>
        private void ResetState()
        {
            isClient = true;
            currentSession = pendingSession = null;
            negotiatedProtocol = "";
            state = 0;
            handshakeMessages = new FrameBuffer();
            sessionCache = null;
            cachedSession = null;
            resuming = false;
            offeredCipherSuites = new int[0];
            connectionInfo = new Hashtable(5);

            serverCookie = ByteConstants.Empty;
            useRawPublicKey = false;

            writeEpoch = 0;
            writeSequence = 0;
            sendMessageSeq = 0;
            readEpoch = 0;
            readSequence = 0;
            receiveMessageSeq = 0;
            lastFlight = new ObjectList();
            retransmitDeadline = 0;
            retransmitTimeout = 1000;
        }
        
        /// <summary>
        /// Returns the next acceptable record, blocking until one is queued. Decrypts records with
        /// epoch above zero, checks epoch and sequence for handshake traffic, reassembles
        /// fragmented handshake messages and appends them to the transcript. Records failing with
        /// ErrBadRecord are logged and skipped, so stale, duplicated or reordered records never
        /// reach the caller.
        /// </summary>
        private DtlsRecord ReadRecord()
        {
            HandshakeMessage hsMessage = null;
            int offset = 0;
            // A deadline, not a start time: handshakeTimeout seconds from now, e.g. 60 gives now
            // plus 60000 ms.
            long startTime = ArrayUtil.CurrentTimeMillis() + handshakeTimeout * 1000;

            while (true)
            {
                // While the queue is empty the loop keeps calling Commit and rethrowing any
                // pending exception, and throws a 201 timeout after the deadline passes.
                if (incomingRecords.Count == 0)
                {
                    lock (SyncRoot)
                    {
                        if (PendingException != null)
                        {
                            CheckPendingException();
                        }
                    }

                    Commit();

                    if (startTime < ArrayUtil.CurrentTimeMillis())
                    {
                        throw new NativeException(201, "Timeout");
                    }

                    continue;
                }

                DtlsRecord r = (DtlsRecord)incomingRecords[0];
                incomingRecords.RemoveAt(0);

                try
                {
                    // Only records with epoch above zero are decrypted, and only once
                    // currentSession has an active read state; a failure becomes ErrBadRecord so
                    // the record is dropped rather than aborting the handshake.
                    if (ShouldDecrypt(r))
                    {
                        // process a decrypted record sent by remote peer
                        byte[] origData = r.ToBytes();
                        byte[] decryptedData = null;
                        try
                        {
                            r = DecryptRecord(r);
                            decryptedData = r.ToBytes();
                        }
                        catch (Exception ex)
                        {
                            throw new NativeException(ErrBadRecord, "Cannot decrypt received records: " + NativeException.Describe(ex));
                        }

                        LogRecord(decryptedData, origData, false);
                    }
                    else
                    {
                        byte[] origData = r.ToBytes();
                        LogRecord(origData, new byte[0], false);
                    }

                    if (r.ContentType == ContentHandshake || r.ContentType == ContentChangeCipherSpec)
                    {
                        // retransmit messages if the flight has been resent by the peer
                        CheckRetransmission(r);

                        if (!IsHandshaking())
                        {
                            throw new NativeException(ErrBadRecord, "Handshake is done or not started, discard the handshake records");
                        }

                        // Records must come from the current read epoch; a sequence number below
                        // readSequence is a replay or a duplicate and is dropped, while gaps above
                        // it are allowed.
                        if (r.Epoch != readEpoch)
                        {
                            throw new NativeException(ErrBadRecord, "Invalid Epoch value: " + r.Epoch.ToString() + ", expected: " + readEpoch.ToString());
                        }
                        else if (r.SequenceNumber < readSequence)
                        {
                            throw new NativeException(ErrBadRecord, "Invalid Sequence Number value: " + r.SequenceNumber.ToString() + ", expected: " + readSequence.ToString());
                        }
                    }

                    switch (r.ContentType)
                    {
                        case ContentHandshake:
                            //handshake
                            HandshakeMessage hsRec = ParseHandshake(r.Fragment);
                            // Every fragment of a message carries the same message sequence, and
                            // the counter only advances when the message is complete, so all
                            // fragments of message n pass this check and a resent message n-1 is
                            // dropped.
                            if (hsRec.MessageSeq != receiveMessageSeq)
                            {
                                throw new NativeException(ErrBadRecord, "Reordered/Duplicated DTLS handshake message, discard it. Message Sequence: " + hsRec.MessageSeq.ToString() + ", expected: " + receiveMessageSeq.ToString());
                            }

                            // Flags carries the handshake type to ExpectRecord and the caller's
                            // dispatch.
                            r.Flags = hsRec.MsgType;
                            ++readSequence;

                            // Fragments must arrive in order: the first must have offset 0 and
                            // each later one must start where the previous ended. For a 2500-byte
                            // message sent as 1024, 1024 and 452 bytes, offset runs 0, 1024, 2048
                            // and the message is complete when FragmentLength reaches 2500.
                            if (hsRec.Length > hsRec.FragmentLength)
                            {
                                // fragmented handshake message
                                if (hsRec.FragmentOffset != offset)
                                {
                                    throw new NativeException(ErrBadRecord, "Incoming fragmented handshake message with invalid FragmentOffset: " + hsRec.FragmentOffset.ToString() + ", but expected: " + offset.ToString());
                                }

                                if (hsRec.FragmentOffset == 0)
                                {
                                    hsMessage = hsRec;
                                }
                                else
                                {
                                    hsMessage.FragmentLength += hsRec.FragmentLength;
                                    hsMessage.Body = StringUtil.Concat(hsMessage.Body, hsRec.Body);
                                }

                                offset = hsMessage.FragmentLength;
                                if (hsMessage.FragmentLength == hsMessage.Length)
                                {
                                    // The reassembled message replaces the record's fragment, with
                                    // FragmentOffset 0 and FragmentLength equal to Length, so it
                                    // is hashed in the same unfragmented form AddHandshakeMessage
                                    // uses for sent messages.
                                    r.Fragment = hsMessage.ToBytes();
                                    hsRec = hsMessage;
                                }
                            }

                            if (hsRec.FragmentLength == hsRec.Length)
                            {
                                // Finished and CertificateVerify are left out here because their
                                // verification needs the transcript without them;
                                // StartServerHandshake appends them itself after checking.
                                if (r.Flags != HandshakeHelloRequest && r.Flags != HandshakeFinished && r.Flags != HandshakeCertificateVerify)
                                {
                                    AppendHandshakeHash(r);
                                }

                                ++receiveMessageSeq;
                                return r;
                            }

                            // An incomplete fragment is absorbed and the loop reads the next
                            // record.
                            break;
                        case ContentChangeCipherSpec:
                            // A ChangeCipherSpec starts the peer's next epoch, so its records are
                            // checked against the new epoch starting at sequence 0.
                            ++readEpoch;
                            readSequence = 0;
                            return r;
                        case ContentAlert:
                            return r;
                        default:
                            return r;
                    }
                }
                catch (NativeException dex)
                {
                    if (dex.GetCode() == ErrBadRecord)
                    {
                        LogDebug(dex.GetDescription(), "Info");
                    }
                    else
                    {
                        throw dex;
                    }
                }
            }
        }
        
        //expectedHandshakes
        private DtlsRecord ExpectRecord(int contentType, int[] handshakeTypes)
        {
            // Turns ReadRecord's result into either the expected record or an exception: a queued
            // alert becomes ErrFatalAlert, any other wrong content type or handshake type becomes
            // ErrUnexpectedMessage. A null list accepts any record of the given content type.
            DtlsRecord r = ReadRecord();
            if (r.ContentType != contentType)
            {
                if (r.ContentType == ContentAlert)
                {
                    Alert alert = ParseAlert(r.Fragment);
                    throw new NativeException(new NativeException(ErrFatalAlert, "Received alert: " + alert.GetDescriptionText()));
                }

                throw new NativeException(ErrUnexpectedMessage, "Invalid record: " + r.ContentType.ToString());
            }

            if (handshakeTypes == null)
            {
                return r;
            }

            for (int i = 0; i < handshakeTypes.Length; i++)
            {
                if (r.Flags == handshakeTypes[i])
                {
                    return r;
                }
            }

            throw new NativeException(ErrUnexpectedMessage, "Invalid Handshake message: " + r.Flags.ToString());
        }
        
        private ObjectList FragmentMessage(int messageType, byte[] body)
        {
            // Every message consumes one message sequence number, shared by all its fragments.
            int messageSeq = sendMessageSeq;
            ++sendMessageSeq;

            ObjectList records = new ObjectList();

            int clen = 0;
            // A do-while so an empty body, such as ServerHelloDone, still yields one record. With
            // maxFragmentLength 1024 a 2048-byte body gives two 1024-byte fragments and a
            // 1024-byte body just one, because the full-size branch is taken only while more than
            // one slice remains.
            do
            {
                int frlen = ((clen + maxFragmentLength) < body.Length) ? maxFragmentLength : (body.Length - clen);

                HandshakeMessage hsRecord = new HandshakeMessage(messageType, body.Length, messageSeq, clen, frlen, StringUtil.Slice(body, clen, frlen));
                clen += frlen;

                DtlsRecord record = new DtlsRecord();
                record.ContentType = ContentHandshake;
                record.Version = DtlsVersion;
                record.Epoch = writeEpoch;
                // Each fragment gets its own record sequence number and the current write epoch,
                // which decides later in SendRecords whether it is encrypted.
                record.SequenceNumber = writeSequence++;
                record.Fragment = hsRecord.ToBytes();
                record.Flags = messageType;
                records.Add(record);
            } while (clen < body.Length);

            return records;
        }
        
        private void AddHandshakeMessage(int messageType, byte[] body, ObjectList records)
        {
            ObjectList rl = FragmentMessage(messageType, body);
            for (int i = 0; i < rl.Count; i++)
            {
                records.Add(rl[i]);
            }

            // The transcript always receives the whole message once, with offset 0 and the
            // sequence number FragmentMessage just used, however many fragments went on the wire.
            HandshakeMessage record = new HandshakeMessage(messageType, body.Length, (sendMessageSeq - 1), 0, body.Length, body);
            handshakeMessages.Write(record.ToBytes());
        }
        
        /// <summary>
        /// Encryption and decryption apply only to epoch 1 and later; records of epoch 0 travel in
        /// clear even after keys exist.
        /// </summary>
        private bool ShouldEncrypt(DtlsRecord record)
        {
            return ((currentSession != null) && currentSession.IsWriteEncrypted() && (record.Epoch > 0));
        }
        
        private bool ShouldDecrypt(DtlsRecord record)
        {
            return ((currentSession != null) && currentSession.IsReadEncrypted() && (record.Epoch > 0));
        }
        
        /// <summary>
        /// Produces the wire bytes of a protected record. AEAD suites build the nonce from the
        /// write state's implicit part plus 8 explicit bytes (2-byte epoch and 6-byte sequence) and
        /// send those 8 bytes before the ciphertext and tag. Other suites append a MAC over the
        /// plaintext, add padding for block ciphers and encrypt the lot.
        /// </summary>
        private byte[] EncryptRecord(DtlsRecord record)
        {
            byte contentType = (byte)record.ContentType;

            FrameBuffer additionalData = new FrameBuffer();

            // Despite the name this holds the cipher's block size; it sizes both the explicit IV
            // and the padding.
            int tagLen = currentSession.WriteState.Cipher.GetBlockSize();

            byte[] orig = record.Fragment;

            // create a shallow copy
            DtlsRecord encRecord = new DtlsRecord();
            encRecord.ContentType = record.ContentType;
            encRecord.Version = record.Version;
            encRecord.Epoch = record.Epoch;
            encRecord.SequenceNumber = record.SequenceNumber;

            FrameBuffer nonce = new FrameBuffer();
            nonce.WriteInt16(record.Epoch);
            nonce.WriteInt48(record.SequenceNumber);

            byte[] fragment; 

            if (currentSession.WriteState.Cipher.IsAead())
            {
                fragment = null;
                FrameBuffer nonce2 = new FrameBuffer();
                FrameBuffer aad = new FrameBuffer();

                nonce2.Write(currentSession.WriteState.GetDigest());
                nonce2.Write(nonce.ToArray());

                // The additional data is epoch, sequence, content type, version and plaintext
                // length, the same 13 bytes DecryptRecord rebuilds using the ciphertext length
                // minus tag.
                aad.Write(nonce.ToArray());
                aad.WriteByte(record.ContentType);
                aad.WriteInt16(record.Version);
                aad.WriteInt16(record.Fragment.Length);

                try {
                    currentSession.WriteState.Cipher.InitAead(nonce2.ToArray(), aad.ToArray(), null);
                    fragment = currentSession.WriteState.Cipher.Encrypt(orig);
                } catch (Exception ex) {
                    throw new NativeException(ex);
                }

                if (debugEnabled) {
                    LogHexDump("AEAD encrypt Nonce", nonce2.ToArray());
                    LogHexDump("AEAD encrypt additional_data", aad.ToArray());
                    byte[] sKey = ByteConstants.Empty;
                    try {
                        sKey = currentSession.WriteState.Cipher.GetKey();
                    } catch (Exception) {}
                    LogHexDump("AEAD encrypt Key", sKey);
                }
        
                LogHexDump("AEAD encrypted data+tag", fragment);
        
                // Result layout is 8 explicit nonce bytes followed by ciphertext and tag, e.g. 5
                // bytes of data with a 16-byte tag give a 29-byte fragment.
                encRecord.Fragment = new byte[fragment.Length + 8];
                ThreadWaiter.CopyArray(nonce.ToArray(), 0, encRecord.Fragment, 0, 8);
                ThreadWaiter.CopyArray(fragment, 0, encRecord.Fragment, 8, fragment.Length);

                return encRecord.ToBytes();
            }
            else
            {
                if (!currentSession.WriteState.Cipher.IsStream())
                {
                    // With an explicit IV a random block precedes the data and is encrypted with
                    // it; DecryptRecord later skips the same number of bytes.
                    if (currentSession.UsesExplicitIv())
                    {
                        byte[] explicitIV = CryptoFacade.GetRandomBytes(tagLen);
                        additionalData.Write(explicitIV);
                    }
                }

                additionalData.Write(orig);

                // The MAC sequence packs the epoch into the top 16 bits, e.g. epoch 1, sequence 3
                // gives 0x0001000000000003.
                long seq = (((long)record.Epoch << 48) | record.SequenceNumber);
                WriteRecordMac(orig, additionalData, seq, contentType);

                if (!currentSession.WriteState.Cipher.IsStream())
                {
                    int len = additionalData.GetLength();
                    // Pads so data plus padding plus the length byte fill whole blocks. With a
                    // 16-byte block, 16 IV + 5 data + 20 MAC = 41 bytes gives pad 16 - 42 % 16 =
                    // 6, so seven bytes of value 6 are added and the total is 48. At 47 bytes pad
                    // would be 16, which becomes 0, so a single 0 byte completes 48.
                    int pad = tagLen - (len + 1) % tagLen;
                    if (pad == tagLen)
                    {
                        pad = 0;
                    }

                    for (int i = 0; i < pad; i++)
                    {
                        additionalData.WriteByte(pad);
                    }

                    additionalData.WriteByte(pad);
                }

                byte[] toBeEncrypted = additionalData.ToArray();
                fragment = null;

                try
                {
                    fragment = currentSession.WriteState.Cipher.Encrypt(toBeEncrypted);
                }
                catch (Exception ex)
                {
                    throw new NativeException(ex);
                }

                LogHexDump("Encrypted", fragment);

                encRecord.Fragment = fragment;

                return encRecord.ToBytes();
            }
        }
        
        /// <summary>
        /// Reverses EncryptRecord and returns a copy of the record with the plaintext fragment; the
        /// input record is left as it was. Every failure, including a short or badly padded record,
        /// becomes code 286.
        /// </summary>
        private DtlsRecord DecryptRecord(DtlsRecord record)
        {
            DtlsRecord encRecord = new DtlsRecord(record);

            int length = record.Fragment.Length;

            if (currentSession.ReadState.Cipher.IsAead())
            {
                FrameBuffer nonce = new FrameBuffer();
                FrameBuffer aad = new FrameBuffer();

                byte[] fragment = new byte[] {};
                byte[] tag = new byte[] {};

                // The fragment must hold at least the 8 explicit nonce bytes and the tag; for a
                // too-short record a fatal alert is sent before failing.
                if (length < (8 + currentSession.ReadState.Cipher.GetTagLength()))
                {
                    SendAlert(2, 50);
                    throw new NativeException(286, "AEAD encrypted packet is too short.");
                }

                byte[] explicitBytes = StringUtil.Slice(record.Fragment, 0, 8);
                // Plaintext length is what remains after the nonce and tag, e.g. 29 - 8 - 16 = 5,
                // and it is that length, not the wire length, that goes into the additional data.
                int fraLen = length - 8 - currentSession.ReadState.Cipher.GetTagLength();
                nonce.Write(currentSession.ReadState.Cipher.GetImplicitNonce());
                nonce.Write(explicitBytes);

                aad.WriteInt16(record.Epoch);
                aad.WriteInt48(record.SequenceNumber);
                aad.WriteByte(record.ContentType);
                aad.WriteInt16(record.Version);
                aad.WriteInt16(fraLen);

                fragment = StringUtil.Slice(record.Fragment, 8, fraLen);
                tag = StringUtil.Slice(record.Fragment, (8 + fraLen), currentSession.ReadState.Cipher.GetTagLength());

                try {
                    currentSession.ReadState.Cipher.InitAead(nonce.ToArray(), aad.ToArray(), tag);

                    if (debugEnabled) {
                        LogHexDump("AEAD decrypt Nonce", nonce.ToArray());
                        LogHexDump("AEAD decrypt additional_data", aad.ToArray());
                        LogHexDump("AEAD decrypt tag", tag);
                        LogHexDump("AEAD encrypt Key", currentSession.ReadState.Cipher.GetKey());
                        LogHexDump("AEAD encrypted data", fragment);
                    }

                    byte[] plaintext = currentSession.ReadState.Cipher.Decrypt(fragment);
                    LogHexDump("AEAD decrypted plaintext", plaintext);
                    encRecord.Fragment = plaintext;
                } catch (Exception ex) {
                    if (debugEnabled) {
                        LogDebugDetail("AEAD decrypt failed. (" + NativeException.Describe(ex) + ")");
                    }

                    // The underlying error is only logged in debug mode; the caller always sees
                    // the same message.
                    throw new NativeException(286, "AEAD decrypt failed.");
                }
            } else {
                byte[] fragment = record.Fragment;
                LogHexDump("Encrypted data", fragment);

                byte[] plaintext = new byte[] {};
                try
                {
                    plaintext = currentSession.ReadState.Cipher.Decrypt(fragment);
                }
                catch (Exception ex)
                {
                    throw new NativeException(ex);
                }

                LogHexDump("Decrypted data", plaintext);

                int totalLen = plaintext.Length;

                int pad = 0;
                int ada = 0;

                if (!currentSession.ReadState.Cipher.IsStream())
                {
                    if (totalLen == 0)
                    {
                        throw new NativeException(286, "Invalid padding found in encrypted packet");
                    }

                    // The last byte gives the padding count; it must leave room for at least one
                    // other byte, otherwise the record is rejected.
                    pad = plaintext[totalLen - 1] & 0xFF;
                    if (pad >= totalLen)
                    {
                        throw new NativeException(286, "Invalid padding found in encrypted packet");
                    }
                    
                    if (currentSession.UsesExplicitIv()) {
                        // start of the data after the explicit IV
                        ada += currentSession.ReadState.Cipher.GetBlockSize();
                    }
                }

                int toBeMAC = currentSession.ReadState.Cipher.GetMacLength();

                // Length of IV plus data, e.g. 48 bytes with pad 6 and a 20-byte MAC give 48 - 20
                // - 7 = 21, and with a 16-byte explicit IV the data is 21 - 16 = 5 bytes.
                int realLen = totalLen - toBeMAC - (currentSession.ReadState.Cipher.IsStream() ? 0 : pad + 1);

                if ((toBeMAC < 0) || (realLen < ada))
                {
                    throw new NativeException(286, "Invalid MAC found in encrypted packet");
                }

                long seq = (((long)record.Epoch << 48) | record.SequenceNumber);
                byte[] mac = ComputeRecordMac(currentSession.ReadState, plaintext, ada, (realLen - ada), seq, (byte)record.ContentType);

                // Padding and MAC differences are OR-ed into one value and compared once, so both
                // checks end in the same error.
                int mismatch = 0;
                if (!currentSession.ReadState.Cipher.IsStream())
                {
                    if (currentSession.ChecksPadding()) {
                        // Checks the pad bytes before the length byte; with pad 6 and 48 bytes it
                        // visits positions 46 down to 41.
                        for (int i = (totalLen - 2); i >= (totalLen - 1 - pad); i--) {
                            mismatch |= plaintext[i] ^ (byte) pad;
                        }
                    }
                }

                for (int i = 0; i < toBeMAC; i++)
                {
                    mismatch |= plaintext[realLen + i] ^ mac[i];
                }
                if (mismatch != 0)
                {
                    throw new NativeException(286, "Invalid MAC found in encrypted packet");
                }

                // Strips the explicit IV, MAC and padding, leaving only the data bytes.
                encRecord.Fragment = StringUtil.Slice(plaintext, ada, (realLen - ada));
            }

            return encRecord;
        }
        
        /// <summary>
        /// Sends a single record through the same path as a flight; saveFlight decides whether it
        /// replaces the saved flight used for retransmission.
        /// </summary>
        private void SendRecord(DtlsRecord record, bool saveFlight)
        {
            ObjectList records = new ObjectList();
            records.Add(record);

            SendRecords(records, saveFlight);
        }
        
        /// <summary>
        /// Serializes and, from epoch 1 on, encrypts each record, packing consecutive records into
        /// one datagram until the next would exceed maxDatagramLength; the bundle so far is then
        /// written and a new one started. The unencrypted record objects, not the bytes, are what
        /// SaveFlight keeps.
        /// </summary>
        private void SendRecords(ObjectList records, bool saveFlight)
        {
            FrameBuffer bundle = new FrameBuffer();
            for (int i = 0; i < records.Count; i++)
            {
                DtlsRecord record = (DtlsRecord)records[i];

                //the original packet raw data
                byte[] origData = record.ToBytes();
                //the encrypted packet raw data
                byte[] encData = new byte[] {};
                
                byte[] raw = origData;

                if (ShouldEncrypt(record))
                {
                    encData = EncryptRecord(record);
                    raw = encData;
                }

                if ((bundle.GetLength() + raw.Length) > maxDatagramLength)
                {
                    WriteData(bundle.ToArray());
                    bundle.Clear();
                }

                bundle.Write(raw);
                LogRecord(origData, encData, true);
            }

            if (saveFlight)
            {
                // Saving happens before the last datagram is written, so the deadline is set even
                // if writing that datagram fails.
                SaveFlight(records);
            }

            if (bundle.GetLength() > 0)
            {
                WriteData(bundle.ToArray());
            }
        }
        
        private void AppendHandshakeHash(DtlsRecord record)
        {
            if (record.ContentType == ContentHandshake)
            {
                handshakeMessages.Write(record.Fragment);
            }
        }
        
        //process retransmission
        private void Retransmit()
        {
            // Each resend doubles the wait; with handshakeTimeout 60 the limit is 60000 ms, so
            // waits of 2000, 4000, 8000, 16000 and 32000 ms pass and the sixth doubling to 64000
            // fails with a timeout.
            retransmitTimeout *= 2;
            if (retransmitTimeout > (handshakeTimeout*1000))
            {
                throw new NativeException(201, "Timeout");
            }

            // Resent records get fresh sequence numbers, because the peer's ReadRecord drops any
            // record numbered below what it has already seen.
            for (int i = 0; i < lastFlight.Count; i++)
            {
                DtlsRecord r = (DtlsRecord)lastFlight[i];
                r.SequenceNumber = writeSequence++; 
            }

            ObjectList rl = new ObjectList();
            // SaveFlight clears its target before copying, so the flight is first copied into a
            // new list; passing lastFlight itself would empty it before it could be saved again.
            CopyList(lastFlight, rl);

            SendRecords(rl, true);
        }

        //save messages in the last flight and set the expire time
        private void SaveFlight(ObjectList records)
        {
            // Starts the retransmit clock for this flight using the current, possibly doubled,
            // retransmitTimeout.
            CopyList(records, lastFlight);
            retransmitDeadline = ArrayUtil.CurrentTimeMillis() + retransmitTimeout;
            LogDebug("Messages are sent, transmission will expire at: " + retransmitDeadline.ToString() + ", timeout is: " + (retransmitTimeout / 1000).ToString() + "s", "Retransmission");
        }

        /// <summary>
        /// Called when the peer's next flight or any post-handshake record shows our flight
        /// arrived; the timeout returns to its 1000 ms start.
        /// </summary>
        private void ResetRetransmission()
        {
            lastFlight.Clear();
            retransmitDeadline = 0;
            retransmitTimeout = 1000;
        }

        /// <summary>
        /// Decides from the peer's handshake record whether our saved flight must be resent. Only
        /// the first or last messages of a flight are considered: a Finished ends retransmission, a
        /// message numbered below receiveMessageSeq means the peer resent an old flight, and one
        /// equal to it is the start of the peer's next flight.
        /// </summary>
        private void CheckRetransmission(DtlsRecord record)
        {
            if (lastFlight.Count == 0)
            {
                return;
            }

            if (record.ContentType == ContentChangeCipherSpec)
            {
                return;
            }

            // Reads the handshake header: type in byte 0, three length bytes skipped, then the
            // 2-byte message sequence.
            FrameBuffer b = new FrameBuffer(record.Fragment);
            int ht = b.ReadByte();
            b.Skip(3);
            int seq = b.ReadInt16();
            
            switch (ht)
            {
                case HandshakeClientHello:
                case HandshakeHelloVerifyRequest:
                case HandshakeServerHelloDone:
                case HandshakeFinished:
                    if (ht == HandshakeFinished)
                    {
                        ResetRetransmission();
                    }
                    else if (seq < receiveMessageSeq)
                    {
                        LogDebug("Read a retransmitted flight from the peer", "Retransmission");
                        Retransmit();
                    }
                    else if (seq == receiveMessageSeq)
                    {
                        LogDebug("Receives the next flight of messages", "Retransmission");
                        lastFlight.Clear();
                        retransmitDeadline = 0;
                        retransmitTimeout = 1000;
                    }
                    else
                    {
                        LogDebug("Expected next peer message sequence is: " + receiveMessageSeq.ToString() + " but is: " + seq.ToString(), "Retransmission");
                    }
                    break;
                default:
                    break;
            }
            
        }

        /// <summary>
        /// Replaces target's contents with source's elements; both lists then share the same record
        /// objects.
        /// </summary>
        private void CopyList(ObjectList source, ObjectList target)
        {
            target.Clear();
            for (int i = 0; i < source.Count; i++)
            {
                target.Add(source[i]);
            }
        }
        
        /// <summary>
        /// Splits a datagram into records until no bytes remain; any NativeException from a
        /// truncated header or body is rethrown as ErrBadRecord, which callers treat as
        /// drop-and-log.
        /// </summary>
        private static ObjectList ParseRecords(byte[] datagram)
        {
            //parse a byte stream to DTLS records
            try
            {
                ObjectList records = new ObjectList();
                FrameBuffer bundle = new FrameBuffer(datagram);
                while (bundle.GetRemaining() > 0)
                {
                    DtlsRecord record = ParseRecord(bundle);
                    records.Add(record);
                }

                return records;
            }
            catch (NativeException iex)
            {
                throw new NativeException(ErrBadRecord, "Invalid DTLS Datagram: " + iex.GetDescription());
            }
        }

        /// <summary>
        /// Reads the 13-byte record header, 1 type, 2 version, 2 epoch, 6 sequence and 2 length,
        /// then that many fragment bytes.
        /// </summary>
        private static DtlsRecord ParseRecord(FrameBuffer buffer)
        {
            DtlsRecord record = new DtlsRecord()
            {
                ContentType = buffer.ReadByte(),
                Version = buffer.ReadInt16(),
                Epoch = buffer.ReadInt16(),
                SequenceNumber = buffer.ReadInt48()
            };

            int size = buffer.ReadInt16();

            record.Fragment = buffer.ReadBytes(size);

            return record;
        }

        private static HandshakeMessage ParseHandshake(byte[] data)
        {
            HandshakeMessage hsMessage = new HandshakeMessage();
            hsMessage.Parse(data);

            return hsMessage;
        }
        
        private void SendClientHello(byte[] cookie)
        {
            // Starts a new transcript on every ClientHello, so when a cookie is returned the
            // resent ClientHello begins the hash afresh.
            handshakeMessages = new FrameBuffer();
            pendingSession.ClientVersion = pendingSession.Version;
            // Recomputed on each call so the cookie-bearing hello offers the same suites the first
            // one did, as long as cipherSuites has not changed in between.
            offeredCipherSuites = CipherSuiteNames.GetEnabledSuites(cipherSuites, 771, allowWeakKeys, 771, ByteConstants.DefaultCipherOptions);

            byte[] hello = BuildClientHello(cookie);

            if (debugEnabled)
            {
                LogHexDump("ClientHello", hello);
            }

            ObjectList rl = new ObjectList();
            AddHandshakeMessage(HandshakeClientHello, hello, rl);
            SendRecords(rl, true);

            // Full suite details are logged only for the first hello; the resend with a cookie
            // logs a shorter line.
            if ((cookie == null) || (cookie.Length == 0))
            {
                LogDebug(TlsConnection.FormatCipherSuites(offeredCipherSuites), "SSL");
                if (keepAliveEnabled)
                {
                    LogDebug("ClientHello, KeepAliveMode:" + heartbeatMode.ToString(), "Heartbeat");
                }

                LogMessage("ClientHello message sent", "SSL");
            }
            else
            {
                LogMessage("ClientHello message sent (with cookie)", "SSL");
            }
        }

        /// <summary>
        /// Server-side processing of the cookie-bearing ClientHello: verifies the cookie, creates
        /// pendingSession, looks up a cached session, agrees on a group and cipher suite, sets up
        /// ECDHE when needed and configures both cipher states. When the cached session is found
        /// its master secret is reused and keys are derived at once.
        /// </summary>
        private void OnClientHello(FrameBuffer buffer)
        {
            LogMessage("ClientHello message received", "SSL");

            // 100 is the NO_RENEGOTIATION alert named in the comment below; the hello is otherwise
            // ignored.
            if ((state == 2) && !renegotiationAllowed)
            {
                LogError("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
                // avoid renegotiation. 100 = NO_RENEGOTIATION
                SendAlert(2, 100);
                return;
            }

            // A fresh session with a new ServerRandom; isClient is already false here, so
            // CreateSession fills the server side.
            pendingSession = CreateSession();

            HelloMessage chp = new HelloMessage(true);
            chp.Parse(buffer);

            // The cookie must match the one from our HelloVerifyRequest exactly; a missing cookie
            // fails the handshake with a fatal alert.
            if ((chp.Cookie == null) || !StringUtil.ArraysEqual(chp.Cookie, serverCookie))
            {
                SendAlert(2, 40);
                throw new NativeException(ErrHandshakeFailure, "Invalid cookie in ClientHello");
            }

            pendingSession.ClientVersion = (short)chp.Version;
            pendingSession.Version = pendingSession.ClientVersion;
            pendingSession.ClientRandom = chp.Random;

            // Returns null when no session cache is set, so a new session ID is generated below.
            SessionEntry ses = FindSession(chp.SessionId);
            if (ses != null)
            {
                LogMessage("Resuming previous SSL session.", "SSL");
            }
            
            LogDebug(TlsConnection.FormatCipherSuites(chp.CipherSuites), "SSL");

            // Only the null compression method 0 is accepted.
            if (chp.CompressionMethod != 0)
            {
                SendAlert(2, 40);
                throw new NativeException(ErrHandshakeFailure, "Could not agree on a compression method");
            }

            string pemCert = StringUtil.BytesToText(localCertificate.GetRawData());
            int[] storeTypes = new int[] { localCertificate.GetStoreType() };
            string[] pemCerts = new string[] { pemCert };
            string[] passwords = new string[] { localCertificate.GetPassword() };
            string[] identifiers = new string[] { localCertificate.GetIdentifier() };
            if ((pemCerts[0] != null) && (passwords[0] != null) && (identifiers[0] != null))
            {
                if ((storeTypes[0] != localCertificate.GetStoreType()) ||
                    !(pemCerts[0].Equals(pemCert)) ||
                    !(passwords[0].Equals(localCertificate.GetPassword())) ||
                    !(identifiers[0].Equals(localCertificate.GetIdentifier())))
                {
                    localCertificate = new Certificate2(storeTypes[0], pemCerts[0], passwords[0], identifiers[0]);
                    pendingSession.LocalCertificate = localCertificate;
                    LogDebug("The certificate is changed in the event SSLConnectionRequest.", "SSL");
                }
            }

            ObjectList groups = new ObjectList();
            // Keeps the client's offered groups that also appear in supportedCurves, in the
            // client's order and matched case-insensitively. If the client sends
            // ecdhe_secp384r1,ecdhe_secp256r1 with the default list, groups holds both in that
            // order and groups[0] is the 384-bit one.
            string [] csv_list = StringUtil.Split(supportedCurves, ",", true, false);
            string [] splitted_list = StringUtil.Split(chp.GetExtension(10), ",", true, false);
            foreach(string el in splitted_list)
            {
                for (int i=0; i<csv_list.Length; i++) 
                {
                    if (StringUtil.EqualsIgnoreCase(el, csv_list[i]))
                        groups.Add(BitLength.ParseGroupName(el));
                }
            }
            
            CipherSuiteNames cipherSuite = null;

            try
            {
                // Select weighs the client's suites against our certificate, agreed groups and
                // configuration; a null result fails the handshake with a fatal alert.
                cipherSuite = CipherSuiteNames.Select(chp.CipherSuites, localCertificate, groups, cipherSuites, requireClientCertificate, allowWeakKeys, false, 771);
            }
            catch (Exception ex)
            {
                throw new NativeException(ex);
            }

            if (cipherSuite == null)
            {
                SendAlert(2, 40);
                throw new NativeException(ErrHandshakeFailure, "Could not agree on a cipher suite");
            }

            LogDebug("Selected Cipher Suite: " + cipherSuite, "SSL");

            if (cipherSuite.IsEphemeralEcdh())
            {
                int groupdId;
                // Some ECDHE suites must use the curve of our certificate's key, otherwise the
                // first agreed group is taken and an empty intersection fails the handshake.
                if (cipherSuite.UsesCertificateCurve())
                {
                    // ECDHE with provided certificate
                    groupdId = EcdhKeyExchange.ToTlsCurveId(((CurveParameters)(KeyCodec.ExportEcKeyObject(localCertificate))).CurveId);
                }
                else
                {
                    if (groups.Count == 0)
                    {
                        SendAlert(2, 40);
                        throw new NativeException(ErrHandshakeFailure, "Could not agree on a group");
                    }
                    groupdId = (int)groups[0];
                }

                LogDebug("Selected Group: " + BitLength.GetGroupName(groupdId), "SSL");

                DiffieHellman keyex = DiffieHellman.CreateStandard();
                ((EcdhKeyExchange)(object)keyex).SelectGroup(groupdId, false);
                // BuildServerKeyExchange later generates the local key pair on this object, so it
                // must exist before the ServerKeyExchange is built.
                pendingSession.KeyExchange = keyex;
            }

            SetPeerHeartbeatMode(chp.GetExtension(15));
            CheckRawPublicKey(chp.GetExtension(19), chp.GetExtension(20));

            // A resumed session keeps the client's ID, a new one gets 32 random bytes.
            byte[] sessID = (ses == null) ? NewSessionId() : chp.SessionId;
            pendingSession.SessionId = sessID;

            try
            {
                pendingSession.ReadState.CopyCipherFrom(cipherSuite);
            }
            catch (Exception ex)
            {
                throw new NativeException(ex);
            }
            pendingSession.ReadState.SetLevel(chp.CompressionMethod);
            try
            {
                pendingSession.WriteState.CopyCipherFrom(cipherSuite);
            }
            catch (Exception ex)
            {
                throw new NativeException(ex);
            }
            pendingSession.WriteState.SetLevel(chp.CompressionMethod);
            pendingSession.InitializeCiphers();
            // Keeps the handshaking state that ReadRecord needs for the records that follow.
            state = 1;
            
            // Gives OnChangeCipherSpec and OnFinished a currentSession to work with; its states
            // are replaced from pendingSession at ChangeCipherSpec.
            if (currentSession == null)
            {
                currentSession = CreateSession();
            }

            if (ses != null)
            {
                pendingSession.MasterSecret = ses.GetMasterSecret();
                resuming = true;

                DeriveKeys(pendingSession);
            }
            else { resuming = false; }
        }

        /// <summary>
        /// Applies the server's choices to pendingSession: version, random, session ID, cipher
        /// suite for both directions, heartbeat mode and certificate type. When the server echoes
        /// the ID of our cached session, keys are derived from the cached master secret and the
        /// session becomes current straight away.
        /// </summary>
        private void OnServerHello(FrameBuffer buffer)
        {
            LogMessage("ServerHello message received", "SSL");

            HelloMessage shp = new HelloMessage(false);
            shp.Parse(buffer);

            pendingSession.Version = (short)shp.Version;
            pendingSession.ServerRandom = shp.Random;
            LogHexDump("ServerRandom", pendingSession.ServerRandom);

            // An empty suite list gives -1, which is never in the offered list, so it fails the
            // same way as an unoffered suite.
            int cip = (shp.CipherSuites.Length == 0) ? -1 : shp.CipherSuites[0];
            if (Array.IndexOf(offeredCipherSuites, cip) < 0)
            {
                SendAlert(2, 47);
                throw new NativeException(ErrHandshakeFailure, "Server selected a cipher suite that was not offered");
            }
            byte com = shp.CompressionMethod;

            pendingSession.SessionId = StringUtil.Copy(shp.SessionId);
            
            try
            {
                pendingSession.ReadState.SetCipherSuite(cip);

            }
            catch (Exception ex)
            {
                throw new NativeException(ex);
            }
            pendingSession.ReadState.SetLevel(com);
            try
            {
                pendingSession.WriteState.SetCipherSuite(cip);
            }
            catch (Exception ex)
            {
                throw new NativeException(ex);
            }
            pendingSession.WriteState.SetLevel(com);
            pendingSession.InitializeCiphers();
            negotiatedProtocol = shp.GetExtension(HandshakeClientKeyExchange);

            LogDebug("Selected cipher suite: " + pendingSession.ReadState.Cipher?.ToString(), "SSL");

            SetPeerHeartbeatMode(shp.GetExtension(15));

            CheckRawPublicKey(shp.GetExtension(19), shp.GetExtension(20));

            resuming = false;

            // Resumption needs our cached entry, a non-empty session ID from the server and an
            // exact match; otherwise resuming stays false and a full handshake follows.
            if ((cachedSession != null) && (shp.SessionId.Length != 0) && cachedSession.MatchesSessionId(shp.SessionId))
            {
                DeriveKeys(pendingSession);
                if (keyLogFile.Length > 0)
                {
                    WriteKeyLog("CLIENT_RANDOM", pendingSession.ClientRandom, pendingSession.MasterSecret);
                }

                if (currentSession == null)
                {
                    currentSession = pendingSession;
                }
                else
                {
                    currentSession.CopyFrom(pendingSession);
                }

                resuming = true;

                LogMessage("Resuming previous SSL session.", "SSL");
            }
        }

        /// <summary>
        /// Parses the peer's certificate list; the first entry becomes the peer certificate, either
        /// as an X.509 certificate or, with raw public keys, as a PEM-wrapped public key. X.509
        /// chains are validated, and for key exchange kinds 13 and 14 the peer's EC key is taken
        /// from the certificate into a new key exchange object.
        /// </summary>
        private void OnCertificate(FrameBuffer buffer)
        {
            LogMessage("Certificate message received", "SSL");
            
            CertificateMessage cp = new CertificateMessage();
            cp.RawPublicKey = useRawPublicKey;
            cp.Parse(buffer);

            if (cp.Certificates.Count > 0)
            {
                if (useRawPublicKey)
                {
                    SubjectPublicKey spki = new SubjectPublicKey();
                    spki.Parse((byte[])cp.Certificates[0]);
                    pendingSession.PeerCertificate = new Certificate2(StringUtil.EncodePem(spki.GetEncoded(), "PUBLIC KEY"));
                }
                else
                {
                    pendingSession.PeerCertificate = new Certificate2((byte[])cp.Certificates[0]);
                }

                if (isClient)
                {
                    peerCertificate = pendingSession.PeerCertificate;
                }
            }

            // A server that requires client certificates fails here when the Certificate message
            // was empty.
            if ((pendingSession.PeerCertificate == null) && !isClient && requireClientCertificate)
            {
                SendAlert(2, 40);
                throw new NativeException(ErrInvalidState, "Client did not send any certificates and SSLAuthenticateClients is true");
            }

            if (!useRawPublicKey)
            {
                ValidateCertificate(pendingSession.PeerCertificate, cp.Certificates);
            }
            
            if ((pendingSession.ReadState.Cipher.GetKeyExchange() == 13) || (pendingSession.ReadState.Cipher.GetKeyExchange() == 14))
            {
                DiffieHellman keyex = DiffieHellman.CreateStandard();
                EcdhKeyExchange keyex_ecdh = (EcdhKeyExchange)(object)keyex;
                CurveParameters ecdsa = (CurveParameters)KeyCodec.ExportEcKeyObject(pendingSession.PeerCertificate);
                keyex_ecdh.LoadPeerKey(ecdsa);
                pendingSession.KeyExchange = keyex;
            }
        }

        /// <summary>
        /// Reads the server's key exchange parameters and checks their signature, made over client
        /// random, server random and parameters. Kinds 1 and 2 carry an RSA key, 11, 12 and 15 an
        /// ECDH point on a named curve, 13 and 14 must not send this message, and the rest carry
        /// Diffie-Hellman values.
        /// </summary>
        private void OnServerKeyExchange(FrameBuffer buffer)
        {
            LogMessage("ServerKeyExchange message received", "SSL");
            ServerKeyExchange ske = new ServerKeyExchange(pendingSession.ReadState.Cipher.GetKeyExchange());
            ske.Parse(buffer);

            string m = "";
            DiffieHellman by = null;
            int keyExchange = pendingSession.ReadState.Cipher.GetKeyExchange();
            if (keyExchange == 1 || keyExchange == 2)
            { 
                System.Security.Cryptography.RSAParameters rsaParams = new System.Security.Cryptography.RSAParameters();
                rsaParams.Modulus = ske.RsaModulus;
                rsaParams.Exponent = ske.RsaExponent;

                // Starts from a default hash that the signature algorithm below normally replaces;
                // an unknown value is only logged and the default stays in force.
                m = pendingSession.ReadState.Cipher.IsRsa() ? "MD5SHA1" : "SHA1";
                if (pendingSession.ReadState.Cipher.IsRsa())
                {
                    m = "SHA256";
                    if (pendingSession.PrfHash == 2)
                    {
                        m = "SHA384";
                    }
                }

                if (ske.SignatureAlgorithm == 513)
                {
                    m = "SHA1";
                }
                else if (ske.SignatureAlgorithm == 1025)
                {
                    m = "SHA256";
                }
                else if (ske.SignatureAlgorithm == 1281)
                {
                    m = "SHA384";
                }
                else if (ske.SignatureAlgorithm == 1537)
                {
                    m = "SHA512";
                }
                else
                {
                    LogError("onServerRSAKeyExchange: Unknown hash algorithm value 0x" + StringUtil.ToHex(ske.SignatureAlgorithm));
                }

                VerifyKeyExchangeSignature(ske.Params, ske.Signature, m, false);
                pendingSession.SetRsaParameters(rsaParams);
            }
            else if (keyExchange == 11 || keyExchange == 12 || keyExchange == 15)
            {
                by = DiffieHellman.CreateStandard();
                // Only curve type 3, the named curve form, is supported.
                if (ske.CurveType != 3)
                {
                    throw new NativeException("Unsupported curve type: " + ske.CurveType.ToString());
                }

                LogDebug("Selected Group: " + BitLength.GetGroupName(ske.NamedCurve), "SSL");
                EcdhKeyExchange ecdh = (EcdhKeyExchange)(object)by;
                ecdh.SelectGroup(ske.NamedCurve, false);
                ecdh.ImportPeerPublicKey(ske.EcPoint);

                if (!pendingSession.ReadState.Cipher.IsAnonymous())
                {
                    // The high byte of the signature algorithm chooses the hash, e.g. 1027 is
                    // 0x0403, so h is 4 and SHA256 is used. Values whose high byte is outside 1 to
                    // 6 are matched as whole schemes, such as 2052 to 2054 and 2057 to 2059, which
                    // also set useEdDSA.
                    int h = (ske.SignatureAlgorithm & 0xFF00) >> 8;
                    int scheme = ske.SignatureAlgorithm;

                    bool useEdDSA = false;
                    m = pendingSession.ReadState.Cipher.IsRsa() ? "MD5SHA1" : "SHA1";
                    if (h == 1)
                    {
                        m = "MD5";
                    }
                    else if (h == 2)
                    {
                        m = "SHA1";
                    }
                    else if (h == 3)
                    {
                        m = "SHA224";
                    }
                    else if (h == 4)
                    {
                        m = "SHA256";
                    }
                    else if (h == 5)
                    {
                        m = "SHA384";
                    }
                    else if (h == 6)
                    {
                        m = "SHA512";
                    }
                    else if (scheme == 2052 || scheme == 2057)
                    {
                        m = "SHA256";
                        useEdDSA = true;
                    }
                    else if (scheme == 2053 || scheme == 2058)
                    {
                        m = "SHA384";
                        useEdDSA = true;
                    }
                    else if (scheme == 2054 || scheme == 2059)
                    {
                        m = "SHA512";
                        useEdDSA = true;
                    }
                    else
                    {
                        LogError("onServerECDHKeyExchange: Unknown hash algorithm value 0x" + StringUtil.ToHex(scheme));
                    }
                
                    VerifyKeyExchangeSignature(ske.Params, ske.Signature, m, useEdDSA);
                }

                pendingSession.KeyExchange = by;
            }
            else if (keyExchange == 13 || keyExchange == 14)
            {
                UnexpectedMessage("ServerKeyExchange");
            }
            else
            {
                by = DiffieHellman.CreateOriginator();
                by.SetModulus(ske.DhP);
                by.SetGenerator(ske.DhG);
                by.ImportPeerPublicKey(ske.DhYs);

                // The modulus size in bits is its byte count times 8; a 96-byte modulus is 768
                // bits and is refused unless weak keys are allowed.
                if ((allowWeakKeys == false) && ((by.GetModulusBytes().Length * 8) < 1024))
                {
                    // NIST SP 800-56A rev 3, Key lengths of < 1024 bits are disallowed
                    SendAlert(2, 47);
                    throw new NativeException(286, "Received a weak ephemeral Diffie-Hellman key (less than 1024 bits) in Server Key Exchange handshake message.");
                }

                // check the signature
                if (!pendingSession.ReadState.Cipher.IsAnonymous())
                {
                    m = pendingSession.ReadState.Cipher.IsRsa() ? "MD5SHA1" : "SHA1";
                    if (pendingSession.ReadState.Cipher.IsRsa())
                    {
                        m = "SHA256";
                        if (pendingSession.PrfHash == 2)
                        {
                            m = "SHA384";
                        }
                    }

                    if (ske.SignatureAlgorithm == 513 || ske.SignatureAlgorithm == 514)
                    {
                        m = "SHA1";
                    }
                    else if (ske.SignatureAlgorithm == 770)
                    {
                        m = "SHA224";
                    }
                    else if (ske.SignatureAlgorithm == 1025 || ske.SignatureAlgorithm == 1026)
                    {
                        m = "SHA256";
                    }
                    else if (ske.SignatureAlgorithm == 1281 || ske.SignatureAlgorithm == 1282)
                    {
                        m = "SHA384";
                    }
                    else if (ske.SignatureAlgorithm == 1537 || ske.SignatureAlgorithm == 1538)
                    {
                        m = "SHA512";
                    }
                    else
                    {
                        LogError("onServerDHKeyExchange: Unknown hash algorithm value 0x" + StringUtil.ToHex(ske.SignatureAlgorithm));
                    }

                    VerifyKeyExchangeSignature(ske.Params, ske.Signature, m, false);
                }

                pendingSession.KeyExchange = by;
            }
        }

        private void OnCertificateRequest(FrameBuffer buffer)
        {
            LogMessage("CertificateRequest message received", "SSL");

            CertificateRequest3 cr = new CertificateRequest3();
            cr.Parse(buffer);

            // Records that a certificate is wanted and which signature algorithms the server
            // accepts; StartClientHandshake and BuildCertificateVerify read these later.
            pendingSession.CertificateRequested = true;
            pendingSession.SignatureAlgorithms = cr.SignatureAlgorithms;
        }

        private void OnFinished(FrameBuffer buffer)
        {
            // The whole body is the peer's verify data.
            byte[] theirVerify = buffer.ReadBytes(buffer.GetRemaining());
            
            LogHexDump("theirVerify", theirVerify);
            
            // Uses the peer's label and the transcript as it stands, which does not yet include
            // this Finished because ReadRecord leaves Finished out of the hash.
            byte[] readContextLabel = currentSession.GetFinishedLabel(false);
            
            LogHexDump("label", readContextLabel);
            
            byte[] ourVerify = ComputeVerifyData(currentSession, readContextLabel, false);
            
            LogHexDump("ourVerify", ourVerify);

            if (!StringUtil.ArraysEqual(ourVerify, theirVerify))
            {
                throw new NativeException(286, "Could not verify the Finished message received");
            }

            LogMessage("Finished message received and verified successfully", "SSL");
        }
        
        //onClientKeyExchange
        private void OnClientKeyExchange(FrameBuffer buffer)
        {
            // Server side: recovers the pre-master secret from the client's key exchange by RSA
            // decryption, ECDH or DH, turns it into the master secret and derives the session
            // keys.
            byte[] cpk = null;
            int keyExchange = pendingSession.ReadState.Cipher.GetKeyExchange();

            if (keyExchange == 1 || keyExchange == 2)
            {
                LogDebug("ClientKeyExchange message with rsa encrypted pre-master-secret received", "SSL");

                // The encrypted pre-master secret has a 2-byte length prefix.
                byte[] encrypted = buffer.ReadBytes(buffer.ReadInt16());
                byte[] decrypted = null;
                try
                {
                    // A decryption failure or a wrong version in the first two bytes leads to 48
                    // random bytes instead of an error, so the handshake continues and only fails
                    // later when the Finished messages do not match.
                    decrypted = pendingSession.RsaDecrypt(encrypted);
                }
                catch (Exception)
                {
                    decrypted = CryptoFacade.GetRandomBytes(48);
                }

                if ((decrypted[0] != (byte)(pendingSession.ClientVersion >> 8)) || (decrypted[1] != (byte)(pendingSession.ClientVersion & 0xFF)))
                {
                    decrypted = CryptoFacade.GetRandomBytes(48);
                    LogError("Failed to decrypt Client RSA pre-master-secret, generating new random one");
                }

                ComputeMasterSecret(decrypted);
                // The pre-master secret is zeroed once the master secret has been computed from
                // it.
                Wipe(decrypted);
            }
            else if (keyExchange >= 11 && keyExchange <= 15)
            {
                LogDebug("ClientKeyExchange with client's Elliptic Curve Diffie-Hellman public key received", "SSL");
                // The ECDH point has a 1-byte length prefix; an empty point would mean fixed keys
                // from the certificate, which are not supported.
                cpk = buffer.ReadBytes(buffer.ReadByte() & 0xFF);

                if (cpk.Length != 0)
                {
                    pendingSession.KeyExchange.ImportPeerPublicKey(cpk);
                }
                else
                {
                    if (pendingSession.PeerCertificate == null)
                    {
                        throw new NativeException(ErrInvalidState, "Client has no certificate and didn't provide ECDH keys");
                    }

                    throw new NativeException(ErrHandshakeFailure, "Certificates with Fixed Elliptic Curve Diffie-Hellman keys not supported at this time");
                }

                // For kinds 13 and 14 our side of the exchange is the EC key of our certificate,
                // set just before the shared secret is computed.
                if ((pendingSession.ReadState.Cipher.GetKeyExchange() == 14) || (pendingSession.ReadState.Cipher.GetKeyExchange() == 13))
                {
                    CurveParameters esp = (CurveParameters)KeyCodec.ExportEcKeyObject(localCertificate);
                    ((EcdhKeyExchange)(object)pendingSession.KeyExchange).SetLocalKey(esp);
                }

                try
                {
                    byte[] tmpPMKey = pendingSession.KeyExchange.ExportSharedSecret();
                    ComputeMasterSecret(tmpPMKey);
                    Wipe(tmpPMKey);
                }
                catch (Exception ex)
                {
                    throw new NativeException(ex);
                }

            }
            else
            {
                LogDebug("ClientKeyExchange with client's diffie-hellman public key received", "SSL");
                // The DH value has a 2-byte length prefix; leading zero bytes of the shared secret
                // are removed before it becomes the pre-master secret.
                cpk = buffer.ReadBytes(buffer.ReadInt16());
                if (cpk.Length != 0)
                {
                    pendingSession.KeyExchange.ImportPeerPublicKey(cpk);
                }
                else
                {
                    if (pendingSession.PeerCertificate == null)
                    {
                        throw new NativeException(ErrInvalidState, "Client has no certificate and didn't provide DH keys");
                    }

                    throw new NativeException(ErrHandshakeFailure, "Certificates with Fixed Diffie-Hellman keys not supported at this time");
                }

                try
                {
                    byte[] tmpPMKey = pendingSession.KeyExchange.ExportSharedSecret();
                    ComputeMasterSecret(SessionState.StripLeadingZeros(tmpPMKey));
                    Wipe(tmpPMKey);
                }
                catch (Exception ex)
                {
                    throw new NativeException(ex);
                }
            }

            // Both directions get their keys now, before the client's ChangeCipherSpec switches
            // the read state.
            DeriveKeys(pendingSession);
        }
        
        //onCertificateVerify
        private void OnCertificateVerify(FrameBuffer buffer)
        {
            // Reads a 2-byte signature scheme and a length-prefixed signature and checks it over
            // the whole transcript up to ClientKeyExchange, using the peer certificate held in
            // pendingSession; a failed check aborts the handshake.
            LogDebug("CertificateVerify message received", "SSL");

            int ss = buffer.ReadInt16();
            string algorithmStr = BitLength.GetSignatureHashName(ss);

            bool useEdDSA = (ss == 2052 || ss == 2053 || ss == 2054);

            if (debugEnabled)
            {
                LogDebugDetail("CertificateVerify SignatureScheme:" + BitLength.GetSignatureSchemeName(ss));
            }

            byte[] signed = buffer.ReadBytes(buffer.ReadInt16());

            LogHexDump("signature", signed);

            byte[] data_is_signed = handshakeMessages.ToArray();
            LogHexDump("data for h2 : hsMessages", data_is_signed);

            try
            {
                if (!pendingSession.VerifySignature(data_is_signed, signed, algorithmStr, useEdDSA))
                {
                    LogError("Could not validate client certificate verify message");
                    throw new NativeException(ErrInvalidState, "Could not verify certificate verify signature");
                }
            }
            catch (Exception ex)
            {
                throw new NativeException(ex);
            }
        }

        private void OnHandshakeComplete()
        {

            string negotiateStr = "Negotiated SSL parameters:";
            CipherSuiteNames cs = currentSession.ReadState.Cipher;

            negotiateStr += " Cipher: " + cs.GetCipherName() + " Cipher strength: " + (cs.GetKeyLength() * 8);
            if (!cs.IsAead())
            {
                negotiateStr += " Hash: " + cs.GetHashName();
                negotiateStr += " Hash Strength: " + StringUtil.FormatBits(cs.GetMacLength(), 4);
            }
            string keyex = cs.GetKeyExchangeName();
            negotiateStr += " Key exchange: " + keyex + " Key exchange strength: " + currentSession.GetKeyExchangeStrength();

            ThreadWaiter.SetValue(connectionInfo, "SSLNegotiatedVersion", "DTLS1.2");
            ThreadWaiter.SetValue(connectionInfo, "SSLNegotiatedCipher", cs.GetCipherName());
            ThreadWaiter.SetValue(connectionInfo, "SSLNegotiatedCipherSuite", cs.GetName());
            ThreadWaiter.SetValue(connectionInfo, "SSLNegotiatedKeySize", (cs.GetKeyLength() * 8).ToString() ?? "");
            ThreadWaiter.SetValue(connectionInfo, "SSLNegotiatedKeyExchange", keyex);
            ThreadWaiter.SetValue(connectionInfo, "SSLNegotiatedKeyExchangeSize", (currentSession.GetKeyExchangeStrength()).ToString() ?? "");
            
            LogDebug(negotiateStr, "SSL");

            handshakeMessages = null;

            state = 2;
            WriteCommand(0, "OK");
        }

        //onChangeCipherSpec
        private void OnChangeCipherSpec()
        {
            // Switches only the read direction to the pending keys; the write side switches
            // separately in BuildChangeCipherSpec. If no session is current yet, the pending one
            // is adopted as it is.
            if (currentSession == null)
            {
                currentSession = pendingSession;
            }
            
            currentSession.ReadState = pendingSession.ReadState;
            currentSession.ReadState.Activate();

            LogMessage("ChangeCipherSpec message received. Switching read context", "SSL");
            currentSession.CopyFrom(pendingSession);
            currentSession.InitializeCiphers();
        }

        private void OnAlert(byte[] data)
        {
            byte level = data[0];
            byte desc = data[1];

            String subject = BitLength.GetAlertDescription(desc);

            if (desc == 0 /* 0x00 ALERT_CLOSE_NOTIFY */)
            {
                LogMessage("Received ALERT_CLOSE_NOTIFY, closing SSL connection", "Info");
                if (state != 0)
                {
                    SendCloseNotify();
                }

                state = 0;
                return;
            }

            if (level == 2)
            {
                ReportError(286, "Received fatal alert: " + subject);
            }
            else
            {
                LogMessage("Warning Alert: " + subject, "Info");
            }
        }
        
        //onApplicationData
        private void OnApplicationData(DtlsRecord record)
        {
            // Spins while the server is sending its final flight in StartServerHandshake; after
            // decryption the plaintext goes to the writer through WriteRaw. A record that fails to
            // decrypt is turned into ErrBadRecord, which ProcessDatagram logs and drops.
            while (sendingFinalFlight) { } //wait until handshake finished

            byte[] origData = record.ToBytes();
            byte[] decryptedData = null;
            try
            {
                record = DecryptRecord(record);
                decryptedData = record.ToBytes();
            }
            catch (Exception ex)
            {
                throw new NativeException(ErrBadRecord, "Cannot decrypt received ApplicationData records: " + NativeException.Describe(ex));
            }

            LogRecord(decryptedData, origData, false);

            WriteRaw(record.Fragment);
        }

        private void DeriveKeys(SessionState session)
        {
            // Expands the master secret with the two randoms, server random first, into the key
            // block. AEAD suites take two keys and two 4-byte implicit IVs; other suites take two
            // MAC keys, two encryption keys and two IVs in that order.
            byte[] ps = session.MasterSecret;
            CipherSuiteNames cs = session.ReadState.Cipher;

            byte[] emptyArr = session.IsSsl3() ? ByteConstants.Empty : BitLength.KeyExpansionLabel;
            byte[] cse = BitLength.Concat(session.ServerRandom, session.ClientRandom);
            
            try {
                if (cs.IsAead()) {
                    // https://tools.ietf.org/html/rfc5116
                    byte[] km  = session.Prf(ps, emptyArr, cse, 2*(cs.GetKeyLength() + 4));
                    
                    LogHexDump("Key Block", km);
                    FrameBuffer keyblock = new FrameBuffer(km);
                    byte[] rcwkm = keyblock.ReadBytes(cs.GetKeyLength());
                    byte[] swkm  = keyblock.ReadBytes(cs.GetKeyLength());
                    byte[] rcikm = keyblock.ReadBytes(4);
                    byte[] siKeym = keyblock.ReadBytes(4);

                    session.SetClientKeys(rcwkm, ByteConstants.Empty);
                    session.SetServerKeys(swkm, ByteConstants.Empty);
                    session.SetImplicitIvs(rcikm, siKeym);
                } else {
                    // 256 bytes are generated and read in order; with 20-byte MACs, 16-byte keys
                    // and 16-byte blocks only the first 104 are used.
                    byte[] km = session.Prf(ps, emptyArr, cse, 256);
                
                    LogHexDump("Key Block", km);
                    FrameBuffer keyblock = new FrameBuffer(km);
                    byte[] rcmk = keyblock.ReadBytes(cs.GetMacLength());
                    LogHexDump("Client MAC Key", rcmk);
                    byte[] smk  = keyblock.ReadBytes(cs.GetMacLength());
                    LogHexDump("Server MAC Key", smk);
                    
                    byte[] rcek = keyblock.ReadBytes(cs.GetKeyLength());
                    byte[] sek  = keyblock.ReadBytes(cs.GetKeyLength());

                    // Export suites derive shorter final keys with the client random first and
                    // take their IVs from a separate expansion of an empty secret, replacing the
                    // IVs in the key block.
                    if (cs.IsExport())
                    {
                        cse = BitLength.Concat(session.ClientRandom, session.ServerRandom);
                        rcek = session.Prf(rcek, BitLength.ClientWriteKeyLabel, cse, cs.GetExportKeyLength());
                        sek  = session.Prf(sek, BitLength.ServerWriteKeyLabel, cse, cs.GetExportKeyLength());
                        
                        keyblock = new FrameBuffer(session.Prf(ByteConstants.Empty, BitLength.IvBlockLabel, cse, 2*cs.GetBlockSize()));
                    }

                    byte[] rciv = keyblock.ReadBytes(cs.GetBlockSize());
                    byte[] siv = keyblock.ReadBytes(cs.GetBlockSize());
                    LogHexDump("Client Encryption Key", rcek);
                    LogHexDump("Server Encryption Key", sek);
                    LogHexDump("Client IV", rciv);
                    LogHexDump("server IV", siv);

                    session.SetMacKeys(rcmk, smk);
                    session.SetClientKeys(rcek, rciv);
                    session.SetServerKeys(sek, siv);
                }
            } catch (Exception ex) {
                throw new NativeException(ex);
            }
        }

        //validateX509Certificate
        private bool ValidateCertificate(Certificate2 certificate, ObjectList chain)
        {
            // Validates the peer's chain and lets the writer make the final decision. The chain is
            // rebuilt as PEM text and verified; on the client the signature algorithms and server
            // name are checked too. Result 280 aborts immediately, other failures are reported, a
            // matching pinned key on the client turns a failure into success, and a final
            // rejection sends a fatal alert and throws.
            string[] subjs = new string[1];
            string[] issuers = new string[1];
            string certChain = "";

            for (int i = 0; i < chain.Count; i++)
            {
                certChain = certChain + StringUtil.DecodeAscii(StringUtil.EncodePem((byte[])chain[i], "CERTIFICATE")) + LineSeparator;
            }

            int ocspConfig = verifyOptions.GetRevocationCheck();
            uint result = KeyCodec.VerifyChain(certificate, certChain, expectedPeerName, verifyOptions.CaCertificates, privateKeyPassword, verifyFlags, subjs, issuers, ocspConfig, true, "");
            if ((result == BitLength.VerifyOk) && isClient && pendingSession.HasSignatureAlgorithms() && !StringUtil.IsNullOrEmpty(signatureAlgorithms))
            {
                result = KeyCodec.CheckSignatureAlgorithm(signatureAlgorithms, certificate, issuers);
            }
            // Setting bit 0x80000000 in verifyFlags skips the server name check.
            if ((result == BitLength.VerifyOk) && isClient && ((verifyFlags & 0x80000000L) == 0))
            {
                result = KeyCodec.CheckServerName(serverName, certificate, issuers);
            }

            if ((ocspConfig != 0) && (result == BitLength.VerifyOk))
            {
                LogDebug("OCSP/CRL check OK.", "SSL");
            }

            if (!StringUtil.IsNullOrEmpty(subjs[0]))
            {
                ReportError(280, subjs[0]);
            }

            // This result aborts before the writer is asked, so it cannot be overridden.
            if (result == 280u)
            {
                ReportError(280, issuers[0]);
                throw new NativeException(280, issuers[0]);
            }

            String t = (isClient) ? "Server" : "Client";
            if (result != BitLength.VerifyOk)
            {
                String s = "Error verifying " + t + " certificate: " + StringUtil.FormatCode(result, 4, true) + " " + issuers[0];
                ReportError(280, s);
            }

            // Pinning only overrides a failure on the client and only when the pinned certificate
            // has a non-empty public key equal to the peer's.
            if ((result != BitLength.VerifyOk) && isClient && (pinnedCertificate != null))
            {
                byte[] pubKeyToCheck = pinnedCertificate.GetKeyBytes();
                if ((pubKeyToCheck.Length != 0) && StringUtil.KeysEqual(pubKeyToCheck, certificate.GetKeyBytes()))
                {
                    result = BitLength.VerifyOk;
                }
            }

            bool accept = VerifyCertificate(StringUtil.EncodeAscii(certChain), certificate, result, issuers[0]);
            if (!accept)
            {
                SendAlert(2, 46);
                LogError(t + " certificate verification failed. Aborting connection...");
                throw new NativeException(280, t + " certificate verification failed. Connection aborted.");
            }

            return accept;
        }

        //ClientHelloPkg/ClientHello
        private byte[] BuildClientHello(byte[] cookie)
        {
            // Builds our ClientHello from pendingSession and configuration, adding extensions only
            // when they have content. Server name is omitted for IP addresses; the curve list and
            // the list under id 11 (the HandshakeCertificate value) go in only when an ECC suite
            // is offered.
            HelloMessage chp = new HelloMessage(true);
            chp.Version = (short)pendingSession.ClientVersion;
            chp.Random = pendingSession.ClientRandom;
            chp.SessionId = pendingSession.SessionId;
            chp.Cookie = cookie;
            chp.CipherSuites = offeredCipherSuites;
            if (!StringUtil.IsNullOrEmpty(serverName) && !TlsConnection.IsIpAddress(serverName))
            {
                chp.AddExtension(0, serverName);
            }

            if (CipherSuiteNames.HasEccSuites(offeredCipherSuites))
            {
                chp.AddExtension(10, supportedCurves);

                string eclist = "";

                for (int i = 0; i < TlsConnection.pskModes.Length; i++)
                {
                    if (eclist.Length > 0)
                    {
                        eclist += ",";
                    }
                    eclist += TlsConnection.pskModes[i];
                }
                
                chp.AddExtension(HandshakeCertificate, eclist);
            }
            if (!StringUtil.IsNullOrEmpty(signatureAlgorithms))
            {
                chp.AddExtension(13, signatureAlgorithms);
            }

            if (!StringUtil.IsNullOrEmpty(alpnProtocols))
            {
                chp.AddExtension(HandshakeClientKeyExchange, alpnProtocols);
            }

            // Carries our last Finished verify data, empty on the first handshake.
            if (renegotiationAllowed)
            {
                chp.AddExtension(65281, StringUtil.BytesToList(verifyData));
            }

            if (keepAliveEnabled)
            {
                chp.AddExtension(15, heartbeatMode.ToString() ?? "");
            }

            if (verifyOptions.UseRawPublicKeys)
            {
                // Offers certificate types 2 and 0 for the server's certificate, and for our own
                // only when we have a certificate.
                string clist = StringUtil.BytesToList(new byte[]{2, 0});
                chp.AddExtension(20, clist);
                if (GetServerCertificate() != null)
                {
                    chp.AddExtension(19, clist);
                }
            }
            
            return chp.ToBytes();
        }
    
        //HelloVerifyRequestPkg/HelloVerifyRequest
        private byte[] BuildHelloVerifyRequest()
        {
            // A new 20-byte random cookie each time; OnClientHello compares the next ClientHello
            // against it.
            serverCookie = CryptoFacade.GetRandomBytes(20);
            HelloVerifyRequest cookieReq = new HelloVerifyRequest();
            cookieReq.Cookie = serverCookie;

            return cookieReq.ToBytes();
        }

        //ServerHelloPkg/ServerHello
        private byte[] BuildServerHello(SessionState session)
        {
            // Builds the ServerHello from the session chosen in OnClientHello: one cipher suite,
            // the compression level and only the extensions the client triggered.
            HelloMessage shp = new HelloMessage(false);
            shp.Version = session.Version;
            shp.Random = session.ServerRandom;
            shp.SessionId = session.SessionId;
            
            int tmpCipher = session.ReadState.Cipher.GetId();
            shp.CipherSuites = new int[]{tmpCipher};
            shp.CompressionMethod = (byte)(session.ReadState.GetLevel() & 0xFF);
            
            if (CipherSuiteNames.IsEccSuite(tmpCipher))
            {
                string eclist = "";
                for (int i = 0; i < TlsConnection.pskModes.Length; i++)
                {
                    if (eclist.Length > 0)
                    {
                        eclist += ",";
                    }
                    eclist += TlsConnection.pskModes[i];
                }
                
                shp.AddExtension(HandshakeCertificate, eclist);
            }
            
            // The heartbeat extension is echoed only when the client advertised a valid mode,
            // which SetPeerHeartbeatMode records only when keep-alive is enabled.
            if ((peerHeartbeatMode == 1) || (peerHeartbeatMode == 2))
            {
                shp.AddExtension(15, heartbeatMode.ToString() ?? "");

                LogDebug("ServerHello, KeepAliveMode:" + heartbeatMode.ToString(), "Heartbeat");
            }

            if (useRawPublicKey)
            {
                string clist = StringUtil.BytesToList(new byte[]{2});
                shp.AddExtension(20, clist);
                if (requireClientCertificate)
                {
                    shp.AddExtension(19, clist);
                }
            }

            LogMessage("ServerHello message sent", "SSL");

            return shp.ToBytes();
        }

        //CertificatePkg/Certificate
        private byte[] BuildCertificate()
        {
            // Builds our Certificate message. With no local certificate the list is empty.
            // Otherwise the chain is built with any extra certificates from caCertificatesPath,
            // extended toward a trust anchor, and sent without its last entry when it has more
            // than one. On failure only the leaf certificate is sent.
            CertificateMessage certPayload = new CertificateMessage();
            certPayload.RawPublicKey = useRawPublicKey;

            if (localCertificate == null)
            {
                if (pendingSession.IsClient && pendingSession.CertificateRequested)
                {
                    LogDebug("Client certificate is not specified.", "SSL");
                }
            }
            else
            {
                Certificate2[] pchain = null;
                try
                {
                    ObjectList extra = new ObjectList();

                    if (!StringUtil.IsNullOrEmpty(caCertificatesPath))
                    {
                        CertificateBundle certList = new CertificateBundle();
                        certList.Load(caCertificatesPath);
                        ObjectList childNodes = certList.GetEntries();

                        for (int i = 0; i < childNodes.Count; i++)
                        {
                            extra.Add(new Certificate2(((CertificateEntry)childNodes[i]).GetData()));
                        }
                    }

                    pchain = localCertificate.GetChain(extra);

                    System.Collections.Generic.List<Certificate2> atl = new System.Collections.Generic.List<Certificate2>();
                    System.Collections.Generic.List<Certificate2> trustedList = KeyCodec.LoadSystemCertificates("/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem", true);
                    for (int i = 0; i < trustedList.Count; i++)
                    {
                        atl.Add(trustedList[i]);
                    }

                    for (int i = 0; i < extra.Count; i++)
                    {
                        atl.Add((Certificate2)extra[i]);
                    }

                    //order cert now
                    System.Collections.Generic.List<Certificate2> tol = new System.Collections.Generic.List<Certificate2>();
                    for (int i = 0; i < pchain.Length; i++)
                    {
                        tol.Add(pchain[i]);
                    }

                    if (!KeyCodec.ExtendChainToTrustAnchor(tol, atl))
                    {
                        ReportError(279, "Could not get certificate chain for our certificate");
                    }
                    pchain = tol.ToArray();
                }
                catch (NativeException)
                {
                    ReportError(279, "Could not get certificate chain for our certificate");
                    pchain = new Certificate2[] { localCertificate };
                }

                for (int i = 0; (pchain != null) && (i < pchain.Length); i++)
                {
                    // do not send root cert to reduce the package size
                    if ((i == (pchain.Length - 1)) && (i > 0))
                    {
                        break;
                    }
                    byte[] cd = pchain[i].GetCertificateBytes();
                    if ((cd != null) && (cd.Length != 0))
                    {
                        certPayload.Certificates.Add(cd);
                    }
                }
            }

            if (localCertificate != null)
            {
                LogDebug("Certificate sent to peer", "SSL");
            }

            return certPayload.ToBytes();
        }
        
        //ClientKeyExchangePkg/ClientKeyExchange
        private byte[] BuildClientKeyExchange()
        {
            // Client side: builds the key exchange body that matches the suite and computes the
            // master secret inside the chosen builder, so DeriveKeys below can produce the session
            // keys before ChangeCipherSpec.
            byte[] exdata = null;
            int keyExchange = pendingSession.WriteState.Cipher.GetKeyExchange();

            if (keyExchange == 1 || keyExchange == 2)
            {
                exdata = BuildRsaKeyExchange();
            }
            else if (keyExchange >= 11 && keyExchange <= 15)
            {
                exdata = BuildEcdhKeyExchange();
            }
            else
            {
                exdata = BuildDhKeyExchange();
            }

            DeriveKeys(pendingSession);

            return exdata;
        }

        //CertificateVerifyPkg/CertificateVerify
        private byte[] BuildCertificateVerify()
        {
            // Picks the first signature algorithm in the server's list that fits our key type,
            // signs the whole transcript so far (which already holds our Certificate and
            // ClientKeyExchange) and returns the 2-byte scheme, 2-byte length and signature. No
            // matching algorithm sends a fatal alert and fails with code 276.
            int sa = -1;

            int keytype = localCertificate.GetKeyAlgorithm();
            foreach(int sa_item in pendingSession.SignatureAlgorithms)
            {
                if (keytype == 1)
                {
                    if (sa_item == 2052 || sa_item == 2053 || sa_item == 2054 ||
                        sa_item == 1025 ||
                        sa_item == 1281 || sa_item == 1537 ||
                        sa_item == 513)
                    {
                        sa = sa_item;
                        break;
                    }
                }
                else if (keytype == 3)
                {
                    if (sa_item == 1027 || sa_item == 1283 || sa_item == 1539 ||
                        sa_item == 515)
                    {
                        sa = sa_item;
                        break;
                    }
                }
                // ED25519
                else if (keytype == 4)
                {
                    int edcount = ((CurveParameters)KeyCodec.ExportEdKeyObject(localCertificate)).CurveId;
                    if (edcount == 3 && sa_item == 2055)
                    {
                        sa = sa_item;
                        break;
                    }
                    else if (edcount == 4 && sa_item == 2056)
                    {
                        // ED448
                        sa = sa_item;
                        break;
                    }
                }
            }

            if (sa == -1)
            {
                SendAlert(2, 40);
                LogError("No supported SignatureAndHashAlgorithms");
                throw new NativeException(276, "No supported SignatureAndHashAlgorithms");
            }

            FrameBuffer buffer = new FrameBuffer();
            byte[] s = null;

            try
            {
                byte[] data_will_be_signed = handshakeMessages.ToArray();
                LogHexDump("Calc certificate verify, hsMessages:", data_will_be_signed);
                string upperAlgName = BitLength.GetSignatureHashName(sa);

                bool useEdDSA = sa == 2052 || sa == 2053 || sa == 2054;
                s = pendingSession.Sign(data_will_be_signed, upperAlgName, useEdDSA);
                LogHexDump("Calc certificate verify, signature:", s);
            }
            catch (Exception ex)
            {
                throw new NativeException(ex);
            }

            buffer.WriteInt16(sa);
            buffer.WriteInt16(s.Length);
            buffer.Write(s);
            
            return buffer.ToArray();
        }
        
        //RecordHeader
        private DtlsRecord BuildChangeCipherSpec()
        {
            // The ChangeCipherSpec record is created with the old epoch and current sequence
            // before the write state switches, then writeEpoch rises and the sequence restarts at
            // 0, so everything built afterwards is encrypted. It also stores the session for
            // resumption, on the client as cachedSession and on the server in the cache.
            DtlsRecord cciRecord = new DtlsRecord(ContentChangeCipherSpec, writeEpoch, writeSequence, new byte[]{1});

            if (isClient)
            {
                cachedSession = new SessionEntry(pendingSession.SessionId, pendingSession.MasterSecret);
                cachedSession.SetServerName(serverName);
            }
            else
            {
                CacheSession(new SessionEntry(pendingSession.SessionId, pendingSession.MasterSecret));
            }

            // The server always makes the pending session current here; a client keeps its
            // existing current session and only replaces its write state.
            if (!isClient || currentSession == null)
            {
                currentSession = pendingSession;
            }

            currentSession.WriteState = pendingSession.WriteState;
            currentSession.WriteState.Activate();
            ++writeEpoch;
            writeSequence = 0;

            LogMessage("ChangeCipherSpec message sent. Switching write context", "SSL");

            return cciRecord;
        }
        
        //FinishedPackage/Finished
        private byte[] BuildFinished(SessionState session)
        {
            // Computes our verify data with our own label over the transcript, which at this point
            // includes everything we sent and received before Finished. A copy is kept for the
            // renegotiation extension.
            byte[] w = session.GetFinishedLabel(true);
            FrameBuffer e2 = new FrameBuffer();

            byte[] sc = ComputeVerifyData(session, w, true);
            e2.Write(sc);
            verifyData = StringUtil.Copy(sc);

            LogMessage("Finished message sent", "SSL");

            return e2.ToArray();
        }

        /*
        * Server: ServerKeyExchange
        */
        private byte[] BuildServerKeyExchange()
        {
            // Server side: builds the ServerKeyExchange body for the chosen key exchange kind and
            // signs it unless the suite is anonymous. An empty array means this kind needs no such
            // message, and StartServerHandshake then leaves it out.
            int ka = pendingSession.ReadState.Cipher.GetKeyExchange();

            ServerKeyExchange ske = new ServerKeyExchange(ka);
            bool anonymous = pendingSession.ReadState.Cipher.IsAnonymous();
            bool md5sha1 = pendingSession.ReadState.Cipher.IsRsa();

            switch (ka)
            {
                case 2:
                    // Kind 2 sends a fresh RSA key only when the session uses ephemeral RSA;
                    // otherwise an empty ServerKeyExchange body is produced.
                    if (pendingSession.UsesEphemeralRsa())
                    {
                        try
                        {
                            System.Security.Cryptography.RSAParameters serverParams = SessionState.GenerateRsaParameters();
                            pendingSession.SetRsaParameters(serverParams);
                            ske.RsaModulus = serverParams.Modulus;
                            ske.RsaExponent = serverParams.Exponent;
                        }
                        catch (Exception ex)
                        {
                            throw new NativeException(ex);
                        }

                        string str = (md5sha1 ? "MD5SHA1" : "SHA1");
                        string k = "sha1";
                        if (md5sha1 && pendingSession.PrfHash == 1)
                        {
                            k = "sha256";
                            str = "SHA256";
                        }
                        if (md5sha1 && pendingSession.PrfHash == 2)
                        {
                            k = "sha384";
                            str = "SHA384";
                        }

                        byte[] signingObjIdBytes = TlsConnection.EncodeSignatureAlgorithms(k + (md5sha1 ? "-rsa" : "-dsa"));
                        ske.SignatureAlgorithm = StringUtil.ToUInt16(signingObjIdBytes);

                        ske.Signature = SignKeyExchange(ske.EncodeParameters(), str);

                        LogDebug("ServerKeyExchange message with ephemeral RSA keys sent", "SSL");
                    }
                    break;
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                    {
                        DiffieHellman keyex = DiffieHellman.CreateResponder();
                        try
                        {
                            // Generates DH parameters of dhKeySize bits, or the export size for
                            // export suites, and keeps the key exchange object for
                            // OnClientKeyExchange.
                            keyex.ConfigureKeySize(pendingSession.ReadState.Cipher.IsExport(), dhKeySize, false);
                        }
                        catch (Exception ex)
                        {
                            throw new NativeException(ex);
                        }

                        ske.DhP = SessionState.StripLeadingZeros(keyex.GetModulusBytes());
                        ske.DhG = keyex.GetGeneratorBytes();
                        ske.DhYs = SessionState.StripLeadingZeros(keyex.ExportPublicKey());

                        if (!anonymous)
                        {
                            string str = (md5sha1 ? "MD5SHA1" : "SHA1");
                            string k = "sha1";
                            if (md5sha1 && pendingSession.PrfHash == 1)
                            {
                                k = "sha256";
                                str = "SHA256";
                            }
                            if (md5sha1 && pendingSession.PrfHash == 2)
                            {
                                k = "sha384";
                                str = "SHA384";
                            }

                            byte[] signingObjIdBytes = TlsConnection.EncodeSignatureAlgorithms(k + (md5sha1 ? "-rsa" : "-dsa"));
                            ske.SignatureAlgorithm = StringUtil.ToUInt16(signingObjIdBytes);

                            ske.Signature = SignKeyExchange(ske.EncodeParameters(), str);
                        }

                        pendingSession.KeyExchange = keyex;

                        LogDebug("ServerKeyExchange message with Diffie-Hellman keys sent", "SSL");
                    }
                    break;
                case 11:
                case 12:
                case 15:
                    // Relies on the ECDH object that OnClientHello created for ECDHE suites; a
                    // fresh local key pair is generated here.
                    EcdhKeyExchange eckeyex = (EcdhKeyExchange)(object)pendingSession.KeyExchange;
                    try
                    {
                        eckeyex.GenerateLocalKeyPair();
                    }
                    catch (Exception ex)
                    {
                        throw new NativeException(ex);
                    }

                    ske.CurveType = 3; //named curve
                    ske.NamedCurve = eckeyex.GetCurveTlsId();
                    ske.EcPoint = eckeyex.ExportPublicKey();

                    if (!anonymous)
                    {
                        int alg;
                        string shastr;
                        if (pendingSession.PrfHash == 1)
                        {
                            alg = 4; //sha256
                            shastr = "sha256";
                        }
                        else if (pendingSession.PrfHash == 2)
                        {
                            alg = 5; //sha384
                            shastr = "sha384";
                        }
                        else
                        {
                            alg = 2; //sha1
                            shastr = "sha1";
                        }

                        int authMode = 1; //rsa
                        if (pendingSession.ReadState.Cipher.GetKeyExchange() == 11)
                        {
                            authMode = 3; //ecdsa
                        }

                        // For PrfHash 1 and kind 11 this gives (4 << 8) | 3 = 1027.
                        ske.SignatureAlgorithm = (alg << 8) | authMode;

                        ske.Signature = SignKeyExchange(ske.EncodeParameters(), shastr);
                    }

                    LogDebug("ServerKeyExchange message with Elliptic Curve Diffie-Hellman keys sent", "SSL");
                    break;
                default:
                    return new byte[]{};
            }

            return ske.ToBytes();
        }

        /*
        * Server: CertificateRequest
        */
        private byte[] BuildCertificateRequest()
        {
            // Offers fixed certificate types and signature algorithms; ToBytes also writes text
            // into msg, which is logged when present.
            CertificateRequest3 cr = new CertificateRequest3();

            cr.CertificateTypes = new int[] { 1, 64 }; //rsa_sign, ecdsa_sign

            cr.SignatureAlgorithms = new int[]{
                /* A 2-byte value displayed as HashType+SigType: 0806 0403 ..*/
                2052 /* hashtype:0x08, SignatureAlgorithm:0x04 */,
                2053,
                2054,

                1025,
                1281,
                1537,
                513,

                1027,
                1283,
                1539,
                515
            };

            TextBuffer msg = new TextBuffer();
            byte[] outData = cr.ToBytes(msg);
            if (msg.GetLength() > 0)
            {
                LogMessage(msg.GetText(), "SSL");
            }

            return outData;
        }

        /*
        * Client: Key Transfer
        */
        private byte[] BuildRsaKeyExchange()
        {
            // The 48-byte pre-master secret starts with the client version. For the -259 stored by
            // CreateSession, the high byte is 0xFE and the low byte 0xFD, matching DtlsVersion.
            // The master secret is computed before encryption, and the plain secret is zeroed
            // afterwards.
            byte[] pms = CryptoFacade.GetRandomBytes(48);
            pms[0] = (byte)(pendingSession.ClientVersion >> 8);
            pms[1] = (byte)(pendingSession.ClientVersion & 0xFF);

            ComputeMasterSecret(pms);

            FrameBuffer b = new FrameBuffer();
            try
            {
                byte[] out1 = pendingSession.RsaEncrypt(pms);
                b.WriteInt16(out1.Length);
                b.Write(out1);
            }
            catch (Exception ex)
            {
                throw new NativeException(ex);
            }

            LogDebug("ClientKeyExchange message with encrypted pre-master-secret sent", "SSL");

            Wipe(pms);
            
            return b.ToArray();
        }

        /*
        * Client: ECDH key transfer
        */
        private byte[] BuildEcdhKeyExchange()
        {
            // Creates our key pair against the server's point, sends our public point with a
            // 1-byte length prefix and computes the master secret from the shared secret.
            try
            {
                pendingSession.KeyExchange.ValidateAndCreateKeys();
                byte[] firstData = pendingSession.KeyExchange.ExportPublicKey();
                int len = firstData.Length;

                FrameBuffer b = new FrameBuffer();
                b.WriteByte(len);
                b.Write(firstData);

                LogDebug("ClientKeyExchange message with Elliptic Curve Diffie-Hellman public key sent", "SSL");

                byte[] tmpPMKey = pendingSession.KeyExchange.ExportSharedSecret(); // partial_secret
                ComputeMasterSecret(tmpPMKey);
                Wipe(tmpPMKey);

                return b.ToArray();
            }
            catch (Exception ex)
            {
                throw new NativeException(ex);
            }
        }
        
        /*
        * Client: DH key transfer
        */
        private byte[] BuildDhKeyExchange()
        {
            // Sends our DH public value with a 2-byte length prefix. When the padded value has an
            // odd length its first byte is dropped, e.g. 257 bytes go out as 256 starting at index
            // 1. Leading zeros are stripped from the shared secret before the master secret is
            // computed.
            try
            {
                pendingSession.KeyExchange.ValidateAndCreateKeys();
                byte[] firstData = pendingSession.KeyExchange.ExportPaddedPublicKey();
                
                FrameBuffer b = new FrameBuffer();
                if ((firstData.Length & 1) != 0)
                {
                    b.WriteInt16(firstData.Length - 1);
                    b.WriteRange(firstData, 1, firstData.Length - 1);
                }
                else
                {
                    b.WriteInt16(firstData.Length);
                    b.Write(firstData);
                }

                LogDebug("ClientKeyExchange message with Diffie-Hellman public key sent", "SSL");

                byte[] tmpPMKey = pendingSession.KeyExchange.ExportSharedSecret(); // partial_secret
                ComputeMasterSecret(SessionState.StripLeadingZeros(tmpPMKey));
                Wipe(tmpPMKey);

                return b.ToArray();
            }
            catch (Exception ex)
            {
                throw new NativeException(ex);
            }
        }


        /// <summary>
        /// Two bytes, level then description, sent at the current epoch and sequence without saving
        /// it as a flight; from epoch 1 on it is encrypted like any other record.
        /// </summary>
        private void SendAlert(int level, int description)
        {
            FrameBuffer b = new FrameBuffer(2);

            b.WriteByte(level); //level
            b.WriteByte(description); //desc
            DtlsRecord alertRecord = new DtlsRecord(ContentAlert, writeEpoch, writeSequence, b.ToArray());
            SendRecord(alertRecord, false);
        }
    
        //set the KeepAlive mode
        private void SetPeerHeartbeatMode(string mode)
        {
            // An empty or missing extension changes nothing. With keep-alive enabled the value
            // must parse to 1 or 2; anything else, including text that does not parse and so stays
            // 0, sends a fatal alert and fails.
            if (mode.Length == 0)
            {
                return;
            }

            LogDebug("Peer KeepAlive Mode: " + mode, "Heartbeat");

            if (keepAliveEnabled)
            {
                int n = 0;
                try
                {
                    n = int.Parse(mode);
                }
                catch (Exception)
                {
                }

                if ((n != HeartbeatRequest) && (n != HeartbeatResponse)) 
                {
                    SendAlert(2, 47);

                    throw new NativeException("Heartbeat Mode illegal: " + n.ToString());
                }

                peerHeartbeatMode = n;
            }
        }

        //send HeartbeatRequest message
        private void SendHeartbeatRequest()
        {
            // The message type travels in Ticket.Lifetime; the request carries no payload set
            // here.
            Ticket msg = new Ticket();
            msg.Lifetime = HeartbeatRequest;
            DtlsRecord hbrecord = new DtlsRecord(ContentHeartbeat, writeEpoch, writeSequence, msg.ToBytes());
            SendRecord(hbrecord, false);
        }

        /// <summary>
        /// Echoes the request's payload back to the peer.
        /// </summary>
        private void SendHeartbeatResponse(byte[] payload)
        {
            Ticket msg = new Ticket();
            msg.Lifetime = HeartbeatResponse;
            msg.Data = payload;
            DtlsRecord hbrecord = new DtlsRecord(ContentHeartbeat, writeEpoch, writeSequence, msg.ToBytes());
            SendRecord(hbrecord, false);
        }

        //process Heartbeat message
        private void OnHeartbeat(DtlsRecord record)
        {
            // Decrypts and logs the heartbeat. A request is answered only when our own mode is
            // HeartbeatRequest; any other message type counts as a response and clears the timers
            // WaitShort uses to detect keep-alive timeout.
            byte[] origData = record.ToBytes();
            byte[] decryptedData = null;
            try
            {
                record = DecryptRecord(record);
                decryptedData = record.ToBytes();
            }
            catch (Exception ex)
            {
                throw new NativeException(ErrBadRecord, "Cannot decrypt received Heartbeat records: " + NativeException.Describe(ex));
            }
            LogRecord(decryptedData, origData, false);

            Ticket msg = new Ticket();
            msg.Parse(record.Fragment);

            if (msg.Lifetime == HeartbeatRequest)
            {
                if (heartbeatMode == HeartbeatRequest)
                {
                    SendHeartbeatResponse(msg.Data);
                }
            }
            else
            {
                heartbeatSentAt = 0;
                heartbeatStartedAt = 0;
            }
        }

        /// <summary>
        /// Only active when raw public keys are enabled in verifyOptions; certificate type 2 in
        /// either the server or client list turns raw public keys on, and nothing here turns them
        /// off again.
        /// </summary>
        private void CheckRawPublicKey(string clientTypes, string serverTypes)
        {
            if (!verifyOptions.UseRawPublicKeys)
            {
                return;
            }

            byte[] raw_pre_l = StringUtil.ListToBytes(clientTypes);
            byte[] raw_post_l = StringUtil.ListToBytes(serverTypes);
            
            //override the default setting
            foreach (byte server_cert_type in raw_post_l)
            {
                if (server_cert_type == 2)
                {
                    useRawPublicKey = true;
                    break;
                }
            }

            for (int i = 0; (i < raw_pre_l.Length) && !useRawPublicKey; i++)
            {
                if (raw_pre_l[i] == 2)
                {
                    useRawPublicKey = true;
                    break;
                }
            }

            if (useRawPublicKey)
            {
                LogMessage("Use Raw Public Key", "Info");
            }
        }

        /// <summary>
        /// Sends a warning-level alert with description 0; send errors are swallowed so closing
        /// goes ahead even when the peer cannot be reached.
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

        private Alert ParseAlert(byte[] data)
        {
            Alert s = new Alert();
            s.Parse(data);

            return s;
        }
        
        public bool IsHandshaking()
        {
            return (state == 1);
        }

        public bool IsConnected()
        {
            return (state == 2);
        }
        
        //Creates a new SSL context.		
        private SessionState CreateSession()
        {
            // Starts a session for the current role with version -259, carrying over ID, peer
            // certificate and master secret from the current session, or from the cached entry
            // when it is valid, resumption is allowed and the server name matches. The random is 4
            // bytes of seconds since the epoch plus 28 random bytes, 32 in all.
            SessionState pcs = new SessionState();
            pcs.IsClient = isClient;
            pcs.Version = -259;
            pcs.LocalCertificate = localCertificate;
            if (currentSession != null)
            {
                pcs.SessionId = currentSession.SessionId;
                pcs.PeerCertificate = currentSession.PeerCertificate;
                pcs.MasterSecret = currentSession.MasterSecret;
            }
            if ((cachedSession != null) && cachedSession.IsValid())
            {
                if (sessionResumeAllowed && cachedSession.MatchesServerName(serverName))
                {
                    pcs.SessionId = cachedSession.GetSessionId();
                    pcs.MasterSecret = cachedSession.GetMasterSecret();
                }
            }
            FrameBuffer random = new FrameBuffer();
            random.WriteInt32(ArrayUtil.CurrentTimeMillis() / 1000);
            random.WriteRandom(28);
            if (isClient)
            {
                pcs.ClientRandom = random.ToArray();
            }
            else
            {
                pcs.ServerRandom = random.ToArray();
            }
            return pcs;
        }
        
        //writeRecordHmac
        private void WriteRecordMac(byte[] data, FrameBuffer output, long sequence, byte contentType)
        {
            // Appends the MAC of a whole outgoing plaintext to output, using the write state.
            byte[] temp = ComputeRecordMac(currentSession.WriteState, data, 0, data.Length, sequence, contentType);
            output.Write(temp);
        }
        
        /// <summary>
        /// The MAC input is the 8-byte epoch and sequence, 1-byte type, 2-byte version and 2-byte
        /// length, 13 bytes, followed by the data; the buffer is sized 13 + length to hold exactly
        /// that.
        /// </summary>
        private byte[] ComputeRecordMac(RecordCipherState cipherState, byte[] data, int offset, int length, long sequence, byte bContentType)
        {
            // create the buffer for hmac update 
            FrameBuffer w1 = new FrameBuffer((13 + length));
            w1.WriteInt64(sequence); //uint64 seq num
            w1.WriteUInt8(bContentType);
            w1.WriteVersion(currentSession.Version);
            w1.WriteInt16(length); //int16
            w1.WriteRange(data, offset, length);

            try
            {
                return cipherState.Cipher.ComputeMac(w1.ToArray());
            }
            catch (Exception ex)
            {
                throw new NativeException(ex);
            }
        }

        /// <summary>
        /// Checks the server's signature over client random, server random and parameters, in that
        /// order; a false result fails with code 276.
        /// </summary>
        private void VerifyKeyExchangeSignature(byte[] parameters, byte[] signature, String hashName, bool useEdDSA)
        {
            bool flag = true;
            try
            {
                byte[] parameter_to_check = BitLength.Concat3(pendingSession.ClientRandom, pendingSession.ServerRandom, parameters);
                flag = pendingSession.VerifySignature(parameter_to_check, signature, hashName, useEdDSA);
            }
            catch (Exception ex)
            {
                throw new NativeException(ex);
            }

            if (!flag)
            {
                throw new NativeException(276, "Failed to verify key exchange signature");
            }
        }

        /// <summary>
        /// Hashes the transcript and expands it with the master secret and label to the verify data
        /// length of the write cipher, or the read cipher when no write cipher is set; the
        /// expansion is called on currentSession.
        /// </summary>
        private byte[] ComputeVerifyData(SessionState session, byte[] label, bool isClientLabel)
        {
            try
            { 
                byte[] ms = session.MasterSecret;
                byte[] hs = handshakeMessages.ToArray();

                LogHexDump("masterSecret", ms);
                LogHexDump("data for hsMessages", hs);
                
                byte[] finalHash = session.HashHandshake(hs); //RFC 5246 - 7.4.9
                CipherSuiteNames cipher = session.WriteState.Cipher;
                if (cipher == null)
                {
                    cipher = session.ReadState.Cipher;
                }
                return currentSession.Prf(ms, label, finalHash, cipher.GetVerifyDataLength());
            }
            catch (Exception ex)
            {
                throw new NativeException(ex);
            }
        }

        //computeMasterSecret
        private void ComputeMasterSecret(byte[] preMasterSecret)
        {
            // Derives the 48-byte master secret from the pre-master secret, seeded with the label,
            // client random and server random in that order. When a key log file is set a line is
            // appended with the client random and master secret.
            LogHexDump("pre-master-secret", preMasterSecret);

            byte[] mLabel = BitLength.MasterSecretLabel;
            byte[] clientRandom = pendingSession.ClientRandom;
            LogHexDump("client-random", clientRandom);
            byte[] serverRandom = pendingSession.ServerRandom;
            LogHexDump("server-random", serverRandom);

            //Section 8.1
            byte[] bytes = BitLength.Concat3(mLabel, clientRandom, serverRandom);

            try
            {
                pendingSession.MasterSecret = pendingSession.DeriveMasterSecret(preMasterSecret, bytes, 0x30 /* 48 bytes */);
            }
            catch (Exception ex)
            {
                throw new NativeException(ex);
            }
            
            if (keyLogFile.Length > 0)
            {
                WriteKeyLog("CLIENT_RANDOM", pendingSession.ClientRandom, pendingSession.MasterSecret);
            }

            LogHexDump("master-secret", pendingSession.MasterSecret);
            LogDebug("Master Secret Key generated", "SSL");
        }

        private byte[] SignKeyExchange(byte[] parameters, String hashName)
        {
            byte[] bytes = BitLength.Concat3(pendingSession.ClientRandom, pendingSession.ServerRandom, parameters);
            try
            {
                return pendingSession.Sign(bytes, hashName, false);
            }
            catch (Exception ex)
            {
                throw new NativeException(ex);
            }
        }

        private void UnexpectedMessage(String msg)
        {
            LogError("Unexpected " + msg + " message received from peer. Aborting.");
            throw new NativeException(276, msg);
        }

        /// <summary>
        /// Zeroes the array in place; callers must not use the secret afterwards.
        /// </summary>
        private void Wipe(byte[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = 0;
            }
        }
        
        /// <summary>
        /// Does nothing when no cache is set, so CacheSession and FindSession are both no-ops in
        /// that case.
        /// </summary>
        private void CacheSession(SessionEntry entry)
        {
            if (sessionCache != null)
            {
                sessionCache.Add(entry);
            }
        }

        private SessionEntry FindSession(byte[] sessionId)
        {
            if (sessionCache != null)
            {
                return sessionCache.Get(sessionId);
            }
            return null;
        }

        private byte[] NewSessionId()
        {
            return CryptoFacade.GetRandomBytes(32);
        }
        
        internal void ReportError(int code, String description)
        {
            LogError("Error code: " + code.ToString() + ", Description: " + description);
        }

        internal void LogError(String s)
        {
            Log(1, s, "Error");
        }

        internal void LogMessage(String s, String d1)
        {
            Log(1, s, d1);
        }

        internal void LogDebug(String s, String d1)
        {
            Log(2, s, d1);
        }

        internal void LogTrace(string message, string category)
        {
            WriteStatus(3, message, category);
        }

        /// <summary>
        /// Messages in the SSL category always reach WriteText, whatever the log level; status
        /// output is then sent only when level is at most logLevel, with 1 for errors and messages,
        /// 2 for debug and 3 for trace.
        /// </summary>
        internal void Log(int level, String message, String d1)
        {
            if (d1.Equals("SSL"))
            {
                WriteText(message);
            }

            if (level > logLevel)
            {
                return;
            }

            WriteStatus(level, message, d1);
        }

        internal void LogDebugDetail(String s)
        {
            if (!debugEnabled)
            {
                return;
            }

            LogTrace("==" + s, "Info");
        }

        /// <summary>
        /// Only in debug mode: 16 bytes per line in hex, followed by the printable characters 32 to
        /// 126 with a dot for others. A short last line is padded with three spaces per missing
        /// byte, e.g. 20 bytes give one full line and then 4 bytes plus 12 pads.
        /// </summary>
        internal void LogHexDump(string label, byte[] data)
        {
            if (!debugEnabled)
            {
                return;
            }

            string s = "==" + label + "==(" + data.Length.ToString() + " bytes)\r\n";
            
            string f = "0123456789ABCDEF";
            string s2 = "";
            for (int i = 0; i < data.Length; i++)
            {
                s += f[(data[i] & 0xFF) >> 4].ToString() + f[data[i] & 0xF].ToString() + " ";
                if ((data[i] < 32) || (data[i] > 126))
                {
                    s2 += ".";
                }
                else
                {
                    s2 += ((char)data[i]).ToString();
                }
                if (((i + 1) % 0x10) == 0)
                {
                    s = s + "    " + s2 + LineSeparator;
                    s2 = "";
                }
            }

            if (s2.Length > 0)
            {
                for (int i = 0; i < 0x10 - s2.Length; i++)
                {
                    s += "   ";
                }
                s = s + "    " + s2;
            }

            LogTrace(s, "Info");
        }

        /// <summary>
        /// Traces a record when trace is enabled or logLevel is at least 3. data is the plaintext
        /// record and rawData the wire bytes, empty when they are the same; the reported size is
        /// the wire size.
        /// </summary>
        internal void LogRecord(byte[] data, byte[] rawData, bool outgoing)
        {
            if (!traceEnabled && (logLevel < 3))
            {
                return;
            }

            TextBuffer s = new TextBuffer();
            TextBuffer s2 = new TextBuffer();

            int ct = data[0];
            if (ct == ContentHandshake)
            {
                // Byte 13 is the first byte after the 13-byte record header, the handshake or
                // heartbeat message type.
                int ht = data[13];
                switch (ht)
                {
                    case HandshakeClientHello:
                        s2.Append("Handshake Protocol: Client Hello");
                        break;
                    case HandshakeServerHello:
                        s2.Append("Handshake Protocol: Server Hello");
                        break;
                    case HandshakeHelloVerifyRequest:
                        s2.Append("Handshake Protocol: Hello Verify Request");
                        break;
                    case HandshakeCertificate:
                        s2.Append("Handshake Protocol: Certificate");
                        break;
                    case HandshakeServerKeyExchange:
                        s2.Append("Handshake Protocol: Server Key Exchange");
                        break;
                    case HandshakeCertificateRequest:
                        s2.Append("Handshake Protocol: Certificate Request");
                        break;
                    case HandshakeCertificateVerify:
                        s2.Append("Handshake Protocol: Certificate Verify");
                        break;
                    case HandshakeServerHelloDone:
                        s2.Append("Handshake Protocol: Server Hello Done");
                        break;
                    case HandshakeClientKeyExchange:
                        s2.Append("Handshake Protocol: Client Key Exchange");
                        break;
                    case HandshakeFinished:
                        s2.Append("Handshake Protocol: Finished");
                        break;
                    case HandshakeHelloRequest:
                        s2.Append("Handshake Protocol: Hello Request");
                        break;
                    case HandshakeNewSessionTicket:
                        s2.Append("Handshake Protocol: New Session Ticket");
                        break;
                    default:
                        s2.AppendFormat("Handshake Protocol: Unknown (%d)", new object[] { ht });
                        break;
                }
            }
            else if (ct == ContentChangeCipherSpec)
            {
                s2.Append("ChangeCipherSpecProtocol: ChangeCipherSpec");
            }
            else if (ct == ContentAlert)
            {
                s2.Append("Alert");
            }
            else if (ct == ContentApplicationData)
            {
                s2.Append("Application Data Protocol: Application Data");
            }
            else if (ct == ContentHeartbeat)
            {
                int mt = data[13];
                switch (mt)
                {
                    case HeartbeatRequest:
                        s2.Append("Heartbeat Protocol: Heartbeat request");
                        break;
                    case HeartbeatResponse:
                        s2.Append("Heartbeat Protocol: Heartbeat response");
                        break;
                    default:
                        s2.AppendFormat("Heartbeat Protocol: Unknown (%d)", new object[] { mt });
                        break;
                }
            }
            else
            {
                s2.AppendFormat("Unknown SSL Content Type (%d)", new object[] { ct });
            }

            s.AppendFormat("[DTLS] %s %s (%d bytes)\r\n", new object[] { (outgoing ? "Outgoing" : "Incoming"), s2.GetText(), (rawData.Length != 0) ? rawData.Length : data.Length });
            if (rawData.Length != 0)
            {
                s.AppendHex(rawData);
                s.AppendFormatted("\r\n-----Decrypted (%d bytes)-----\r\n", new object[] { data.Length });
            }

            s.AppendHex(data);
            LogTrace(s.GetText(), "SSL");
        }

        /// <summary>
        /// Appends one line: label, a space, the hex client random, a space, the hex secret and a
        /// newline; the file is created first if it does not exist, and opened with shared read and
        /// write access.
        /// </summary>
        private void WriteKeyLog(string label, byte[] clientRandom, byte[] secret)
        {
            if (!System.IO.File.Exists(keyLogFile))
            {
                System.IO.File.Create(keyLogFile).Close();
            }

            System.IO.FileStream fileStream = System.IO.File.Open(keyLogFile, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
            fileStream.Write(StringUtil.EncodeAscii(label), 0, label.Length);
            fileStream.WriteByte(32);
            fileStream.Write(StringUtil.ToHexBytes(clientRandom), 0, 2 * clientRandom.Length);
            fileStream.WriteByte(32);
            fileStream.Write(StringUtil.ToHexBytes(secret), 0, 2 * secret.Length);
            fileStream.WriteByte(10);
            fileStream.Close();
        }

        /// <summary>
        /// Without a writer the verification result decides; with one, the writer sees the chain,
        /// certificate and issuer text, prefixed with the hex result code on failure, and may set
        /// abp[0] to accept or reject.
        /// </summary>
        private bool VerifyCertificate(byte[] chain, Certificate2 certificate, uint result, string issuer)
        {
            bool b = (result == BitLength.VerifyOk);
            if (writer != null)
            {
                bool[] abp = new bool[]{(result == BitLength.VerifyOk)};
                if (result != BitLength.VerifyOk) 
                {
                    issuer = "[" + StringUtil.ToHex((int)result) + "] " + issuer;
                }
                writer.WriteMessage(chain, certificate.GetIdentifier(), certificate.GetDistinguishedName(), issuer, abp);

                b = abp[0];
            }

            return b;
        }
        #region HANDLER FUNCTIONS

        /// <summary>
        /// These forwards make the connection itself usable as an IPacketWriter; each passes the
        /// call on to writer and silently drops it when writer is null.
        /// </summary>
        public void WriteCommand(int errorcode, string description)
        {
            if (writer != null)
            {
                writer.WriteCommand(errorcode, description);
            }
        }

        public void WriteResponse(int errorcode, string description)
        {
            if (writer != null)
            {
                writer.WriteResponse(errorcode, description);
            }
        }

        public void WriteData(byte[] data)
        {
            if (writer != null)
            {
                writer.WriteData(data);
            }
        }
        
        public void WriteRaw(byte[] dataBytes)
        {
            if (writer != null)
            {
                writer.WriteRaw(dataBytes);
            }
        }

        public void Commit()
        {
            if (writer != null)
            {
                writer.Commit();
            }
        }

        public void WriteMessage(byte[] b, string o, string s, string d, bool[] abp)
        {
            if (writer != null)
            {
                writer.WriteMessage(b, o, s, d, abp);
            }
        }

        public void WriteStatus(int level, string message, string category)
        {
            if (writer != null)
            {
                writer.WriteStatus(level, message, category);
            }
        }

        public void WriteText(string s)
        {
            if (writer != null)
            {
                writer.WriteText(s);
            }
        }
        #endregion
    }
}
