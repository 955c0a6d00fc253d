/*
 * Runs a DTLS handshake and record layer over datagrams exchanged through an ISessionEvents
 * object. The host passes each received datagram to ReceiveDatagramsAsync, which queues handshake
 * records for ConnectAsync (client) or ReceiveFlightAsync (server) and handles alerts, heartbeats
 * and application data itself. The handshake methods read that queue through ReceiveRecordAsync,
 * build flights with AddHandshakeRecords and send them with SendRecordsAsync, which encrypts,
 * packs and saves them for retransmission. Keys move from pendingParams to currentParams at each
 * ChangeCipherSpec, and handshakeMessages holds the transcript that Finished covers.
 * CheckTimersAsync must be called periodically, and SendAsync works only once the handshake is
 * done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using FtpLogging;

namespace FtpClient
{
  /// <summary>
  /// IdleTimeout, TimeUnit, SyncRoot and PendingData come from DtlsSessionBase. The class also
  /// implements ISessionEvents itself, and each of those members only forwards to the events object
  /// passed to the constructor.
  /// </summary>
  class DtlsSession : DtlsSessionBase, ISessionEvents
  {
    /// <summary>
    /// Error codes carried by OAuthException. ErrorDiscard marks a record or datagram that is
    /// logged and dropped instead of failing the session; ReceiveRecordAsync and
    /// ReceiveDatagramsAsync catch exactly this code and rethrow every other one.
    /// </summary>
    public const Int32 ErrorDiscard = 400;
    public const Int32 ErrorUnexpectedMessage = 401;
    public const Int32 ErrorHandshakeFailure = 402;
    public const Int32 ErrorPeerVerification = 403;
    public const Int32 ErrorCertificateRequired = 404;
    public const Int32 ErrorAlertReceived = 405;
    /// <summary>
    /// Record version that FragmentMessage writes into every outgoing handshake record; as a 16-bit
    /// pattern it equals the -259 that CreateParams stores as the protocol version.
    /// </summary>
    public const Int32 DtlsVersion12 = 65277;
    /// <summary>
    /// Record content types, read from the first byte of each record header and compared in
    /// ReceiveDatagramsAsync, ReceiveRecordAsync and LogRecord.
    /// </summary>
    public const Int32 ContentChangeCipherSpec = 20;
    public const Int32 ContentAlert = 21;
    public const Int32 ContentHandshake = 22;
    public const Int32 ContentApplicationData = 23;
    public const Int32 ContentHeartbeat = 24;
    /// <summary>
    /// Handshake message types. ReceiveRecordAsync copies the parsed type into
    /// DtlsRecord.HandshakeType, which ReceiveExpectedAsync then matches against the accepted
    /// values.
    /// </summary>
    public const Int32 MessageHelloRequest = 0;
    public const Int32 MessageClientHello = 1;
    public const Int32 MessageServerHello = 2;
    public const Int32 MessageHelloVerifyRequest = 3;
    public const Int32 MessageCertificate = 11;
    public const Int32 MessageServerKeyExchange = 12;
    public const Int32 MessageCertificateRequest = 13;
    public const Int32 MessageServerHelloDone = 14;
    public const Int32 MessageCertificateVerify = 15;
    public const Int32 MessageClientKeyExchange = 16;
    public const Int32 MessageFinished = 20;
    public const Int32 MessageNewSessionTicket = 4;
    public const Int32 HeartbeatRequest = 1;
    public const Int32 HeartbeatResponse = 2;
    /// <summary>
    /// Keepalive modes exchanged in hello extension 15. ProcessKeepAliveModeAsync accepts only
    /// these two from the peer, and CheckTimersAsync sends heartbeat requests only when the peer
    /// announced KeepAlivePeerAllowed.
    /// </summary>
    public const Int32 KeepAlivePeerAllowed = 1;
    public const Int32 KeepAlivePeerNotAllowed = 2;
    public const Int32 AlertCloseNotify = 0;
    public const Int32 AlertLevelFatal = 2;
    /// <summary>
    /// Session states: None before a handshake or after shutdown, Negotiating while a handshake
    /// runs, Established once LogNegotiatedParameters finishes. Handshake records are accepted only
    /// while Negotiating, and application data can be sent only when Established.
    /// </summary>
    public const Int32 StateNone = 0;
    public const Int32 StateNegotiating = 1;
    public const Int32 StateEstablished = 2;
    /// <summary>
    /// Our certificate. ReceiveFlightAsync requires it with a private key; on the client it is
    /// optional and is sent only when the server asks for one.
    /// </summary>
    private StoredCertificate localCertificate;
    /// <summary>
    /// Pinned peer certificate: when client-side validation fails but the peer's encoded
    /// certificate equals this one byte for byte, VerifyCertificateAsync treats the status as OK.
    /// </summary>
    private StoredCertificate trustedCertificate;
    /// <summary>
    /// Set only on the client side, from the first entry of the server's Certificate message.
    /// </summary>
    private StoredCertificate remoteCertificate;
    /// <summary>
    /// Passed to cipher suite selection. While false, ProcessServerKeyExchangeAsync also refuses
    /// server DH primes shorter than 1024 bits.
    /// </summary>
    private Boolean allowWeakSecurity;
    /// <summary>
    /// Server side: request a client certificate for non-anonymous suites, and fail the handshake
    /// with an alert when none arrives.
    /// </summary>
    private Boolean authenticateClients;
    /// <summary>
    /// Passed to certificate validation; setting its bit 0x80000000 turns off the client-side host
    /// name check in VerifyCertificateAsync.
    /// </summary>
    private Int32 validationFlags;
    private Int32 state;
    /// <summary>
    /// Handshake transcript. AddHandshakeRecords writes every message we send, and
    /// ReceiveRecordAsync or AddHandshakeMessage append every message received. Finished and
    /// CertificateVerify are computed over these bytes. It restarts when a ClientHello is sent or a
    /// cookie is issued, and it is set to null once the handshake ends.
    /// </summary>
    private ByteBuffer2 handshakeMessages;
    /// <summary>
    /// currentParams protects records now. pendingParams is the set being negotiated, and it
    /// becomes current one direction at a time: ActivateReadState switches reading and
    /// CreateChangeCipherSpecRecord switches writing.
    /// </summary>
    private VersionPolicy currentParams;
    private VersionPolicy pendingParams;
    /// <summary>
    /// Server-side store of resumable sessions. While it is null, FindCachedSession returns null
    /// and AddToSessionCache does nothing.
    /// </summary>
    private ConnectionSettings sessionCache;
    /// <summary>
    /// Client-side session id and master secret, saved when our ChangeCipherSpec is built.
    /// CreateParams offers it again when reuseSessions is on and the server name matches.
    /// </summary>
    private ChangeCipherSpecMessage cachedSession;
    /// <summary>
    /// True when the hello exchange matched a cached session. The server side then skips the whole
    /// certificate and key exchange part.
    /// </summary>
    private Boolean resumingSession;
    /// <summary>
    /// Set by ProcessCertificateTypes when a certificate type list contains 2. Certificate messages
    /// are then built and parsed as bare public keys, and chain validation is skipped.
    /// </summary>
    private Boolean useRawPublicKey;
    private Boolean debugLogging;
    private Boolean logRecords;
    /// <summary>
    /// writeEpoch counts our ChangeCipherSpecs, and writeSequence numbers each outgoing record
    /// within that epoch. CreateChangeCipherSpecRecord increments the epoch and resets the sequence
    /// to 0. The pair goes into the record header and into the MAC input or AEAD nonce.
    /// </summary>
    private Int32 writeEpoch;
    private Int64 writeSequence;
    /// <summary>
    /// message_seq for the next handshake message we send. All fragments of one message share the
    /// same value.
    /// </summary>
    private Int32 nextMessageSequence;
    /// <summary>
    /// readEpoch and readSequence track the peer's record numbering. A received ChangeCipherSpec
    /// raises the epoch and zeroes the sequence, and handshake records from another epoch or with a
    /// lower sequence are discarded.
    /// </summary>
    private Int32 readEpoch;
    private Int32 readSequence;
    /// <summary>
    /// message_seq of the next peer handshake message to accept; any other value is dropped as
    /// reordered or duplicated. CheckRetransmitAsync compares against it to detect a repeated peer
    /// flight.
    /// </summary>
    private Int32 expectedMessageSequence;
    /// <summary>
    /// Clock time in milliseconds after which CheckTimersAsync resends lastFlight; 0 while nothing
    /// is pending.
    /// </summary>
    private Int64 retransmitDeadline;
    /// <summary>
    /// Adds our keepalive mode to the ClientHello, enables parsing of the peer's mode, and gates
    /// the handling of received heartbeat records.
    /// </summary>
    private Boolean heartbeatEnabled;
    /// <summary>
    /// Mode announced by the peer. It stays 0 until a valid value arrives, and only
    /// KeepAlivePeerAllowed starts heartbeat requests.
    /// </summary>
    private Int32 peerKeepAliveMode;
    /// <summary>
    /// lastHeartbeatSent and keepAliveStarted are both 0 while no heartbeat is outstanding. A
    /// heartbeat response resets both to 0.
    /// </summary>
    private Int64 lastHeartbeatSent;
    private Int64 keepAliveStarted;
    /// <summary>
    /// Arrival time of the last datagram and the reference point for the idle and keepalive timers.
    /// It stays 0 until the first datagram arrives, which keeps both timers off.
    /// </summary>
    private Int64 lastReceiveTime;
    private ISessionEvents events;

    /// <summary>
    /// Every outgoing datagram and every callback goes through e; with null e nothing is sent or
    /// reported. o is passed unchanged to DtlsSessionBase.
    /// </summary>
    public DtlsSession(ISessionEvents e, Object o) : base(o) { events = e; }

    /// <summary>
    /// Timeout in seconds. It bounds each wait in ReceiveRecordAsync, the growth of the retransmit
    /// interval, and how long keepalive heartbeats may go unanswered.
    /// </summary>
    private Int32 timeout = 60;
    private Boolean allowRenegotiation = true;
    private Boolean reuseSessions = true;
    private String cipherSuites = "*";
    /// <summary>
    /// maxFragmentSize caps the handshake body bytes in one record. maxDatagramSize is the byte
    /// limit that SendRecordsAsync packs whole records into before starting a new datagram.
    /// </summary>
    private Int32 maxFragmentSize = 1024;
    private Int32 maxDatagramSize = 1024;
    private String caCertificates = "";
    private String certificateStore = "";
    private String revocationServer = "";
    private CertificateSettings certificateSettings = new CertificateSettings();
    private Int32 dhKeySize = 2048;
    private String keyLogFile = "";
    private String serverName = "";
    private String alpnProtocols = "";
    private String signatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
    private String supportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
    /// <summary>
    /// Verify data of the last Finished we built. Later ClientHellos send it hex-encoded in
    /// extension 65281 when renegotiation is allowed; it is empty before any handshake.
    /// </summary>
    private Byte[] clientVerifyData = Defaults.EmptyBytes;
    private String negotiatedAlpn = "";
    private Boolean isClientSide = true;
    /// <summary>
    /// Reflects the side of the last handshake started. ResetSession selects the client side, so
    /// this reads false until ReceiveFlightAsync flips it.
    /// </summary>
    public Boolean IsServer() { return !isClientSide; }
    /// <summary>
    /// Queue that ReceiveDatagramsAsync fills with handshake records, ChangeCipherSpec records and
    /// alerts received during a handshake. ReceiveRecordAsync drains it from the front.
    /// </summary>
    private ObjectList receivedRecords = new ObjectList();
    /// <summary>
    /// Suite ids from our last ClientHello. A ServerHello that picks anything outside this list is
    /// rejected.
    /// </summary>
    private Int32[] offeredCipherSuites = new Int32[0];
    /// <summary>
    /// Filled by LogNegotiatedParameters under string keys. ResetSession replaces it with a new
    /// empty table, so a table fetched earlier is no longer updated.
    /// </summary>
    private Hashtable negotiatedInfo = new Hashtable(5);
    public Hashtable GetNegotiatedInfo() { return negotiatedInfo; }
    /// <summary>
    /// Server-side cookie from the last HelloVerifyRequest, which the next ClientHello must echo
    /// exactly.
    /// </summary>
    private Byte[] helloCookie = Defaults.EmptyBytes;
    /// <summary>
    /// Log calls above this level are dropped. The default 1 keeps errors and info and drops the
    /// level 2 of LogDebug.
    /// </summary>
    private Int32 logLevel = 1;
    public override Int32 GetLogLevel() { return logLevel; }
    public override void SetLogLevel(Int32 e) { logLevel = e; }
    /// <summary>
    /// Records of the last flight we sent. They are kept for retransmission until the peer's next
    /// flight or Finished arrives.
    /// </summary>
    private ObjectList lastFlight = new ObjectList();
    /// <summary>
    /// Current retransmit interval in milliseconds. It starts at 1000, doubles on every retransmit,
    /// and goes back to 1000 whenever progress is seen.
    /// </summary>
    private Int64 retransmitTimeout = 1000;
    /// <summary>
    /// Our mode, sent in hello extension 15. It also decides whether heartbeat requests from the
    /// peer get a response.
    /// </summary>
    private Int32 keepAliveMode = 1;
    /// <summary>
    /// keepAliveTime is the quiet period before the first heartbeat request, and keepAliveInterval
    /// is the spacing of repeats. CheckTimersAsync scales both by TimeUnit.
    /// </summary>
    private Int32 keepAliveTime = 60;
    private Int32 keepAliveInterval = 2;

    public void SetLocalCertificate(StoredCertificate e) { localCertificate = e; }
    public StoredCertificate GetLocalCertificate() { return localCertificate; }
    public void SetTrustedCertificate(StoredCertificate e) { trustedCertificate = e; }
    public StoredCertificate GetTrustedCertificate() { return trustedCertificate; }
    public StoredCertificate GetRemoteCertificate() { return remoteCertificate; }
    public Boolean GetLogRecords() { return logRecords; }
    public void SetLogRecords(Boolean e) { logRecords = e; }
    public Boolean GetAuthenticateClients() { return authenticateClients; }
    public void SetAuthenticateClients(Boolean e) { authenticateClients = e; }
    public String GetCipherSuites() { return cipherSuites; }
    public void SetCipherSuites(String e) { cipherSuites = e; }
    public CertificateSettings GetCertificateSettings() { return certificateSettings; }
    public void SetCertificateSettings(CertificateSettings e) { certificateSettings = e; }
    public String GetRevocationServer() { return revocationServer; }
    public void SetRevocationServer(String e) { revocationServer = e; }
    public String GetCaCertificates() { return caCertificates; }
    public void SetCaCertificates(String e) { caCertificates = e; }
    public String GetCertificateStore() { return certificateStore; }
    public void SetCertificateStore(String e) { certificateStore = e; }
    public Boolean GetReuseSessions() { return reuseSessions; }
    public void SetReuseSessions(Boolean e) { reuseSessions = e; }
    public Boolean GetAllowRenegotiation() { return allowRenegotiation; }
    public void SetAllowRenegotiation(Boolean e) { allowRenegotiation = e; }
    public Int32 GetValidationFlags() { return validationFlags; }
    public void SetValidationFlags(Int32 e) { validationFlags = e; }
    public String GetSignatureAlgorithms() { return signatureAlgorithms; }
    public void SetSignatureAlgorithms(String e) { signatureAlgorithms = e; }
    public String GetSupportedGroups() { return supportedGroups; }
    public void SetSupportedGroups(String e) { supportedGroups = e; }
    public String GetKeyLogFile() { return keyLogFile; }
    public void SetKeyLogFile(String e) { keyLogFile = e; }
    public Int32 GetTimeout() { return timeout; }
    public void SetTimeout(Int32 e) { timeout = e; }
    public Int32 GetKeepAliveMode() { return keepAliveMode; }
    public void SetKeepAliveMode(Int32 e) { keepAliveMode = e; }
    public void SetHeartbeatEnabled(Boolean e) { heartbeatEnabled = e; }
    public Boolean GetHeartbeatEnabled() { return heartbeatEnabled; }
    public Int32 GetKeepAliveTime() { return keepAliveTime; }
    public void SetKeepAliveTime(Int32 e) { keepAliveTime = e; }
    public Int32 GetKeepAliveInterval() { return keepAliveInterval; }
    public void SetKeepAliveInterval(Int32 e) { keepAliveInterval = e; }

    /// <summary>
    /// Client handshake, run whole in one call: an optional cookie round trip, ServerHello, then
    /// the server's messages up to ServerHelloDone. After that we send Certificate,
    /// ClientKeyExchange, CertificateVerify, ChangeCipherSpec and Finished as one batch, and
    /// finally read the server's ChangeCipherSpec and Finished. On success, LogNegotiatedParameters
    /// marks the session established.
    /// </summary>
    public async Task ConnectAsync()
    {
      DtlsRecord d = null;
      HandshakeMessage h = new HandshakeMessage();
      // ResetSession clears pendingParams and cachedSession, so CreateParams has to come after it.
      ResetSession();
      // ResetSession leaves the receive queue alone, so records left over from an earlier session
      // are dropped here.
      receivedRecords = new ObjectList();
      isClientSide = true;
      pendingParams = CreateParams();
      // ReceiveRecordAsync discards handshake records unless the state is Negotiating.
      state = StateNegotiating;
      try
      {
        // send ClientHello
        await SendClientHelloAsync(Defaults.EmptyBytes);

        // receive ServerHello or HelloVerifyRequest
        d = await ReceiveExpectedAsync(ContentHandshake, new Int32[] { MessageServerHello, MessageHelloVerifyRequest });
        h.Parse(d.Fragment);
        // A HelloVerifyRequest asks us to echo its cookie, so the ClientHello is sent again with
        // it. SendClientHelloAsync restarts the transcript, so the first hello and the request do
        // not count toward Finished.
        if (d.HandshakeType == MessageHelloVerifyRequest)
        {
          HelloVerifyRequest c = new HelloVerifyRequest();
          c.Parse(h.Body);
          // re-send ClientHello
          await SendClientHelloAsync(c.Cookie);
          d = await ReceiveExpectedAsync(ContentHandshake, new Int32[] { MessageServerHello });
          h.Parse(d.Fragment);
        }

        await ProcessServerHelloAsync(new ByteBuffer2(h.Body));

        // Certificate, ServerKeyExchange, CertificateRequest, ServerHelloDone
        while (true)
        {
          // The server's messages before ServerHelloDone may be any of these four types. The loop
          // ends only on ServerHelloDone; any other handshake type makes ReceiveExpectedAsync
          // throw ErrorUnexpectedMessage.
          d = await ReceiveExpectedAsync(ContentHandshake, new Int32[] { MessageCertificate, MessageServerKeyExchange, MessageCertificateRequest, MessageServerHelloDone });
          h.Parse(d.Fragment);
          if (d.HandshakeType == MessageCertificate)
          {
            await ProcessCertificateAsync(new ByteBuffer2(h.Body));
          }
          else if (d.HandshakeType == MessageServerKeyExchange)
          {
            await ProcessServerKeyExchangeAsync(new ByteBuffer2(h.Body));
          }
          else if (d.HandshakeType == MessageCertificateRequest)
          {
            ProcessCertificateRequest(new ByteBuffer2(h.Body));
          }
          else if (d.HandshakeType == MessageServerHelloDone)
          {
            break;
          }
        }

        // The whole client flight is collected in one list, so it is sent and saved for
        // retransmission together. Each AddHandshakeRecords call also writes its message to the
        // transcript, so CertificateVerify signs the Certificate and ClientKeyExchange before it,
        // and Finished covers all of them.
        ObjectList b = new ObjectList();
        // send client certificate, if requested
        if (pendingParams.CertificateRequested)
        {
          // Sent even without a local certificate, in which case BuildCertificateMessage yields an
          // empty list and no CertificateVerify follows.
          AddHandshakeRecords(MessageCertificate, BuildCertificateMessage(), b);
        }
        // send ClientKeyExchange
        AddHandshakeRecords(MessageClientKeyExchange, BuildClientKeyExchange(), b);

        // send CertificateVerify, if our certificate was requested
        if (pendingParams.CertificateRequested && localCertificate != null)
        {
          AddHandshakeRecords(MessageCertificateVerify, await BuildCertificateVerifyAsync(), b);
        }

        // The ChangeCipherSpec record must be built before Finished because it increments
        // writeEpoch. Finished then gets the new epoch and is encrypted, while the
        // ChangeCipherSpec record keeps the old epoch and goes out in clear.
        b.Add(CreateChangeCipherSpecRecord());

        // send finished
        AddHandshakeRecords(MessageFinished, BuildFinished(pendingParams), b);
        // true saves the flight, so CheckTimersAsync can resend it until the server answers.
        await SendRecordsAsync(b, true);

        // get ChangeCipherSpec
        d = await ReceiveExpectedAsync(ContentChangeCipherSpec, null);

        // ReceiveRecordAsync has already raised readEpoch on the ChangeCipherSpec. This call
        // switches the read keys so the encrypted Finished that follows can be decrypted.
        ActivateReadState();

        // get finished
        d = await ReceiveExpectedAsync(ContentHandshake, new Int32[] { MessageFinished });
        h.Parse(d.Fragment);
        // ReceiveRecordAsync keeps the peer's Finished out of the transcript, so the verify data
        // is compared against the transcript as it stood before that message.
        VerifyFinished(new ByteBuffer2(h.Body));

        b = null;
      }
      catch (OAuthException f)
      {
        // Only OAuthException failures raise the handshake event with their code before being
        // rethrown; other exception types propagate without it.
        RaiseHandshakeEvent(f.GetCode(), f.GetDescription());
        throw f;
      }
      LogNegotiatedParameters();
    }
    /// <summary>
    /// Sends close_notify, with send errors ignored, and returns the session to StateNone.
    /// IsHandshakeDone is read first because the next line clears the state it depends on. The
    /// disconnected event fires only if the handshake had finished, and a second call does nothing.
    /// </summary>
    public async Task ShutdownAsync()
    {
      if (state != StateNone)
      {
        Boolean a = IsHandshakeDone();
        state = StateNone;
        await SendCloseNotifyAsync();
        if (a)
        {
          await RaiseDisconnectedAsync(0, "OK");
        }
      }
    }
    /// <summary>
    /// Server handshake, run whole in one call. A cookie round trip is always required. The second
    /// ClientHello is answered with ServerHello and, for a new session, Certificate,
    /// ServerKeyExchange, CertificateRequest and ServerHelloDone; the client's certificate, key
    /// exchange, optional CertificateVerify, ChangeCipherSpec and Finished are read next, and our
    /// ChangeCipherSpec and Finished close it. A resumed session goes straight from ServerHello to
    /// our ChangeCipherSpec and Finished.
    /// </summary>
    public async Task ReceiveFlightAsync()
    {
      // Both checks run before any state changes, so a missing certificate or private key fails
      // without sending anything.
      if (localCertificate == null)
      {
        throw new OAuthException(ErrorCertificateRequired, "Server certificate is required");
      }
      if (!localCertificate.HasPrivateKey())
      {
        throw new OAuthException(ErrorCertificateRequired, "Server certificate private key is required");
      }

      DtlsRecord e = null;
      HandshakeMessage g = new HandshakeMessage();
      ObjectList v = new ObjectList();
      ObjectList h;
      // ResetSession selects the client side, so isClientSide is set back here, before
      // ProcessClientHelloAsync calls CreateParams.
      ResetSession();
      isClientSide = false;
      state = StateNegotiating;

      try
      {
        // The first ClientHello is not parsed; it only triggers a fresh cookie. Its message_seq
        // still advances expectedMessageSequence, so the second hello must carry the next value.
        e = await ReceiveExpectedAsync(ContentHandshake, new Int32[] { MessageClientHello });

        AddHandshakeRecords(MessageHelloVerifyRequest, BuildHelloVerifyRequest(), v);
        await SendRecordsAsync(v, true);
        // The transcript restarts after the cookie exchange. It held the first ClientHello and our
        // HelloVerifyRequest, and neither counts toward Finished.
        handshakeMessages.Clear();

        e = await ReceiveExpectedAsync(ContentHandshake, new Int32[] { MessageClientHello });
        g.Parse(e.Fragment);
        await ProcessClientHelloAsync(new ByteBuffer2(g.Body));

        h = new ObjectList();
        AddHandshakeRecords(MessageServerHello, BuildServerHello(pendingParams), h);

        if (!resumingSession)
        {
          if ((localCertificate != null) && !pendingParams.ReadState.Suite.IsAnonymous())
          {
            AddHandshakeRecords(MessageCertificate, BuildCertificateMessage(), h);
          }

          // An empty result means the selected key exchange sends no ServerKeyExchange, so the
          // message is left out.
          Byte[] i = BuildServerKeyExchange();
          if (i.Length > 0)
          {
            AddHandshakeRecords(MessageServerKeyExchange, i, h);
          }

          if (authenticateClients && !pendingParams.ReadState.Suite.IsAnonymous())
          {
            AddHandshakeRecords(MessageCertificateRequest, BuildCertificateRequest(), h);
          }

          AddHandshakeRecords(MessageServerHelloDone, Defaults.EmptyBytes, h);
          // The flight is saved for retransmission, then the list is cleared so it can collect our
          // final ChangeCipherSpec and Finished.
          await SendRecordsAsync(h, true);
          h.Clear();

          // Client Certificate messages are processed until the first other message, which can
          // only be ClientKeyExchange. g still holds that parsed message when the loop exits, and
          // ProcessClientKeyExchange below uses it.
          while (true)
          {
            e = await ReceiveExpectedAsync(ContentHandshake, new Int32[] { MessageCertificate, MessageClientKeyExchange });
            g.Parse(e.Fragment);
            if (e.HandshakeType != MessageCertificate)
            {
              break;
            }
            await ProcessCertificateAsync(new ByteBuffer2(g.Body));
          }
          if (authenticateClients && !pendingParams.ReadState.Suite.IsAnonymous() && (pendingParams.PeerCertificate == null))
          {
            await SendAlertAsync(2, 40);
            throw new OAuthException(ErrorPeerVerification, "Client did not send any certificates and SSLAuthenticateClients is true");
          }
          ProcessClientKeyExchange(new ByteBuffer2(g.Body));

          // receive CertificateVerify, if the client sent a certificate
          e = await ReceiveRecordAsync();
          // The next record is either CertificateVerify or, when the client sent no certificate,
          // its ChangeCipherSpec. A ChangeCipherSpec is rejected if a client certificate was
          // received, because that certificate must be followed by CertificateVerify.
          if ((e.ContentType != ContentHandshake) && (e.ContentType != ContentChangeCipherSpec))
          {
            throw new OAuthException(ErrorPeerVerification, "Invalid record is received");
          }
          if ((e.ContentType == ContentChangeCipherSpec) && (pendingParams.PeerCertificate != null))
          {
            throw new OAuthException(ErrorPeerVerification, "Invalid record is received");
          }
          if (e.ContentType == ContentHandshake)
          {
            if (e.HandshakeType != MessageCertificateVerify)
            {
              throw new OAuthException(ErrorPeerVerification, "Invalid record is received");
            }

            g.Parse(e.Fragment);
            ProcessCertificateVerify(new ByteBuffer2(g.Body));
            // ReceiveRecordAsync leaves CertificateVerify out of the transcript because its
            // signature covers only the messages before it. It is appended after verification so
            // the client's Finished is checked over the full sequence.
            AddHandshakeMessage(e);

            // client ChangeCipherSpec
            e = await ReceiveExpectedAsync(ContentChangeCipherSpec, null);
          }

          ActivateReadState();

          // receive client Finished
          e = await ReceiveExpectedAsync(ContentHandshake, new Int32[] { MessageFinished });
          g.Parse(e.Fragment);
          VerifyFinished(new ByteBuffer2(g.Body));
          // The client's Finished is appended only after it is verified, so our own Finished,
          // built next, covers it.
          AddHandshakeMessage(e);
        }

        // For a new session h is empty here. For a resumed one it still holds the ServerHello, so
        // resumption sends ServerHello, ChangeCipherSpec and Finished as one flight.
        h.Add(CreateChangeCipherSpecRecord());

        AddHandshakeRecords(MessageFinished, BuildFinished(pendingParams), h);
        await SendRecordsAsync(h, true);
        h = null;
      }
      catch (OAuthException j)
      {
        RaiseHandshakeEvent(j.GetCode(), j.GetDescription());
        throw j;
      }

      LogNegotiatedParameters();
    }
    /// <summary>
    /// Sends one application data record, which is never saved for retransmission. Null or empty
    /// payloads are ignored, and payloads over 16384 bytes are refused. The record takes the
    /// current write epoch and the next write sequence, and SendRecordsAsync encrypts it once the
    /// epoch is above 0.
    /// </summary>
    public async Task SendAsync(Byte[] e)
    {
      if (state != StateEstablished)
      {
        throw new OAuthException(202, "Cannot send application data before handshake is done");
      }
      if ((e == null) || (e.Length == 0))
      {
        return;
      }
      if (e.Length > 16384)
      {
        throw new OAuthException(202, "Datagram is too large");
      }
      DtlsRecord a = new DtlsRecord(ContentApplicationData, writeEpoch, writeSequence++, e);
      await SendRecordAsync(a, false);
    }
    /// <summary>
    /// Entry point for every datagram the host receives; records are split out and handled by
    /// content type. Handshake and ChangeCipherSpec records are only queued for the handshake loop.
    /// Alerts are queued during a handshake and acted on here afterwards, and heartbeat and
    /// application data records are decrypted and handled here. Any ErrorDiscard is logged with the
    /// rest of the datagram dropped; other errors reach the caller.
    /// </summary>
    public async Task ReceiveDatagramsAsync(Byte[] e)
    {
      try
      {
        // Stamped before parsing, so even a datagram later discarded as malformed restarts the
        // idle and keepalive timers.
        lastReceiveTime = Clock.Now();
        // A malformed datagram makes ParseDatagram throw ErrorDiscard, and the whole datagram is
        // dropped.
        ObjectList g = ParseDatagram(e);
        for (Int32 i = 0; i < g.Count; i++)
        {
          DtlsRecord a = (DtlsRecord)g[i];
          if ((a.ContentType == ContentHandshake) || (a.ContentType == ContentChangeCipherSpec))
          {
            receivedRecords.Add(a);
          }
          else if (a.ContentType == ContentAlert)
          {
            // During a handshake the alert goes to the queue, where ReceiveExpectedAsync turns it
            // into an ErrorAlertReceived failure of the handshake.
            if (IsHandshakeInProgress())
            {
              receivedRecords.Add(a);
              continue;
            }
            try
            {
              // After the handshake, alerts are decrypted with the current keys. An alert that
              // fails to decrypt ends processing of the whole datagram, including any records
              // after it.
              a = await DecryptRecordAsync(a);
            }
            catch (Exception d)
            {
              LogDebug("Cannot decrypt received Alert: " + OAuthException.Describe(d), "Info");
              return;
            }
            AlertMessage b = ParseAlert(a.Fragment);
            if (b.IsCloseNotify())
            {
              // close_notify is acted on once. If the session is already closed, a repeat is
              // skipped, so no second reply and no second disconnected event follow.
              if (state == StateNone)
              {
                continue;
              }
              state = StateNone;
              await SendCloseNotifyAsync();
              await RaiseDisconnectedAsync(0, "OK");
            }
            else
            {
              String s = b.Describe();
              // A fatal alert raises the disconnected event with ErrorAlertReceived and then fails
              // this call; warning alerts are only logged.
              if (b.IsFatal())
              {
                await RaiseDisconnectedAsync(ErrorAlertReceived, s);
                throw new OAuthException((Exception)(new OAuthException(ErrorAlertReceived, "Received fatal alert: " + s)));
              }
              LogDebug("Warning Alert: " + s, "Info");
            }
          }
          else if (a.ContentType == ContentHeartbeat)
          {
            // A heartbeat that arrives during a handshake ends processing of the datagram.
            if (IsHandshakeInProgress())
            {
              return;
            }
            // A heartbeat outside a handshake ends any pending retransmission. This happens even
            // when heartbeats are disabled and the record is then ignored.
            ClearRetransmit();
            if (!heartbeatEnabled)
            {
              return;
            }
            await ProcessHeartbeatAsync(a);
          }
          else
          {
            // Application data ends any pending retransmission before it is decrypted, whatever
            // the state.
            ClearRetransmit();
            await ProcessApplicationDataAsync(a);
          }
        }
      }
      catch (OAuthException f)
      {
        // Only ErrorDiscard is absorbed here; the raw datagram is dumped when debug logging is on.
        if (f.GetCode() == ErrorDiscard)
        {
          LogDebug(f.GetDescription(), "Info");
          if (debugLogging)
          {
            LogBytes("", e);
          }
        }
        else
        {
          throw f;
        }
      }
    }
    /// <summary>
    /// Timer driver that the host must call periodically. Each check compares Clock.Now() with
    /// stored times, so nothing happens between calls. It enforces the idle timeout, runs the
    /// heartbeat keepalive, and retransmits the last flight once retransmitDeadline passes during a
    /// handshake.
    /// </summary>
    public override async Task CheckTimersAsync()
    {
      if (IdleTimeout > 0)
      {
        // Idle time counts only after the handshake has completed and at least one datagram has
        // arrived.
        if (lastReceiveTime > 0 && IsHandshakeDone())
        {
          if (lastReceiveTime + (IdleTimeout * TimeUnit) - Clock.Now() <= 0)
          {
            throw new OAuthException(201, "Connection idle timeout");
          }
        }
      }
      if (peerKeepAliveMode == KeepAlivePeerAllowed)
      {
        if (lastReceiveTime > 0 && IsHandshakeDone())
        {
          // Keepalive starts when nothing has been received for keepAliveTime. The first expiry
          // sends a request and stamps keepAliveStarted. Later calls repeat the request every
          // keepAliveInterval and fail once timeout passes without a response. With the defaults
          // 60, 2 and 60, requests start after 60 units of silence, repeat every 2 units, and the
          // session fails 60 units after the first one.
          if (lastReceiveTime + (keepAliveTime * TimeUnit) - Clock.Now() <= 0)
          {
            if (lastHeartbeatSent <= 0)
            {
              keepAliveStarted = Clock.Now();
              LogDebug("Connection idle exceeds the KeepAlive time, send Heartbeat Request", "Heartbeat");
              await SendHeartbeatRequestAsync();
              lastHeartbeatSent = Clock.Now();
            }
            else
            {
              if (Clock.Now() - keepAliveStarted > (timeout * TimeUnit))
              {
                throw new OAuthException(201, "Connection keepAlive timeout");
              }
              if (Clock.Now() - lastHeartbeatSent > (keepAliveInterval * TimeUnit))
              {
                await SendHeartbeatRequestAsync();
                lastHeartbeatSent = Clock.Now();
              }
            }
          }
        }
      }
      // Resending applies only during a handshake. The last flight of a finished handshake stays
      // in lastFlight but is not resent once the state is Established.
      if ((lastFlight.Count > 0) && IsHandshakeInProgress() && Clock.Now() > retransmitDeadline)
      {
        LogDebug("The retransmit timer expires", "Retransmission");
        await RetransmitAsync();
      }
    }
    /// <summary>
    /// Reports whether a raw datagram opens a handshake. It returns true only when the first record
    /// is a handshake record carrying a ClientHello; an empty datagram or any other first record
    /// gives false. A malformed datagram throws ErrorDiscard from ParseDatagram. Being static, it
    /// needs no session instance.
    /// </summary>
    public static Boolean IsAlertRecord(Byte[] e)
    {
      ObjectList g = ParseDatagram(e);
      if (g.Count > 0)
      {
        DtlsRecord a = (DtlsRecord)g[0];
        if (a.ContentType != ContentHandshake)
        {
          return false;
        }
        if (ParseHandshake(a.Fragment).MessageType == MessageClientHello)
        {
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Returns all per-handshake state to its starting values: no parameters, epoch and sequence
    /// counters at 0, a new empty transcript, no cookie, no saved flight and a 1000 ms retransmit
    /// interval. It also selects the client side and StateNone, so callers set the side and state
    /// they need afterwards. Settings, the receive queue, the remote certificate and the keepalive
    /// times are left unchanged.
    /// </summary>
    private void ResetSession()
    {
      isClientSide = true;
      currentParams = pendingParams = null;
      negotiatedAlpn = "";
      state = StateNone;
      handshakeMessages = new ByteBuffer2();
      sessionCache = null;
      cachedSession = null;
      resumingSession = false;
      offeredCipherSuites = new Int32[0];
      negotiatedInfo = new Hashtable(5);
      helloCookie = Defaults.EmptyBytes;
      useRawPublicKey = false;
      writeEpoch = 0;
      writeSequence = 0;
      nextMessageSequence = 0;
      readEpoch = 0;
      readSequence = 0;
      expectedMessageSequence = 0;
      lastFlight = new ObjectList();
      retransmitDeadline = 0;
      retransmitTimeout = 1000;
    }
    /// <summary>
    /// Returns the next usable record from the receive queue, waiting up to timeout seconds.
    /// Encrypted records are decrypted. Handshake records are checked against the read epoch, the
    /// record sequence and the expected message_seq, and fragments are joined into a single record.
    /// Complete messages other than HelloRequest, Finished and CertificateVerify are appended to
    /// the transcript. Records failing with ErrorDiscard are logged and skipped; other errors
    /// propagate.
    /// </summary>
    private async Task<DtlsRecord> ReceiveRecordAsync()
    {
      HandshakeMessage b = null;
      // b collects the fragments of the message being joined, and j is the offset its next
      // fragment must start at. Both exist only for this call, so all fragments of a message have
      // to arrive while this call is waiting.
      Int32 j = 0;
      // Deadline in milliseconds. It is checked only after each wait, so an empty queue always
      // costs at least one WaitForDataAsync.
      Int64 f = Clock.Now() + (timeout * 1000);
      while (true)
      {
        while (receivedRecords.Count == 0)
        {
          lock (SyncRoot)
          {
            if (PendingData != null)
            {
              ProcessPendingData();
            }
          }
          await WaitForDataAsync();
          if (f < Clock.Now())
          {
            throw new OAuthException(201, "Timeout");
          }
        }
        // Records are taken in arrival order and removed before any checks, so a discarded record
        // is gone for good.
        DtlsRecord c = (DtlsRecord)receivedRecords[0];
        receivedRecords.RemoveAt(0);
        try
        {
          if (IsReadEncrypted(c))
          {
            // g keeps the protected bytes for the record log. A decryption failure becomes
            // ErrorDiscard, so the record is dropped instead of failing the handshake.
            Byte[] g = c.ToBytes();
            Byte[] d;
            try
            {
              c = await DecryptRecordAsync(c);
              d = c.ToBytes();
            }
            catch (System.Exception i)
            {
              throw new OAuthException(ErrorDiscard, "Cannot decrypt received records: " + OAuthException.Describe(i));
            }
            LogRecord(d, g, false);
          }
          else
          {
            Byte[] d = c.ToBytes();
            LogRecord(d, Defaults.EmptyBytes, false);
          }
          if ((c.ContentType == ContentHandshake) || (c.ContentType == ContentChangeCipherSpec))
          {
            // This runs before the epoch and sequence checks, so a retransmitted peer message can
            // still trigger a resend of our last flight before those checks drop it.
            await CheckRetransmitAsync(c);

            // Handshake records outside a handshake are dropped, including late retransmissions
            // after it completed.
            if (IsHandshakeInProgress() == false)
            {
              // silently discard the handshake records
              throw new OAuthException(ErrorDiscard, "Handshake is done or not started, discard the handshake records");
            }
            // Handshake records from another epoch, or with a record sequence below the last
            // accepted one, are dropped. Only handshake records raise readSequence, so
            // ChangeCipherSpec numbering is not checked.
            if (c.Epoch != readEpoch)
            {
              throw new OAuthException(ErrorDiscard, "Invalid Epoch value: " + c.Epoch + ", expected: " + readEpoch);
            }
            if (c.SequenceNumber < readSequence)
            {
              throw new OAuthException(ErrorDiscard, "Invalid Sequence Number value: " + c.SequenceNumber + ", expected: " + readSequence);
            }
          }
          if (c.ContentType == ContentHandshake)
          {
            HandshakeMessage h = ParseHandshake(c.Fragment);
            if (h.MessageSequence != expectedMessageSequence)
            {
              throw new OAuthException(ErrorDiscard, "Reordered/Duplicated DTLS handshake message, discard it. Message Sequence: " + h.MessageSequence + ", expected: " + expectedMessageSequence);
            }

            c.HandshakeType = h.MessageType;
            readSequence++;
            // Example: a 2500-byte message sent with maxFragmentSize 1024 arrives as fragments of
            // 1024, 1024 and 452 bytes at offsets 0, 1024 and 2048. The first starts b, and each
            // later one must start at j and is appended. After the third, b.FragmentLength reaches
            // 2500, so the record's fragment becomes the joined message. Earlier fragments do not
            // return and do not advance expectedMessageSequence.
            if (h.Length > h.FragmentLength)
            {
              if (h.FragmentOffset != j)
              {
                throw new OAuthException(ErrorDiscard, "Incoming fragmented handshake message with invalid FragmentOffset: " + h.FragmentOffset + ", but expected: " + j);
              }
              if (h.FragmentOffset == 0)
              {
                b = h;
              }
              else
              {
                b.FragmentLength += h.FragmentLength;
                b.Body = StringUtil.Concat(b.Body, h.Body);
              }
              j = b.FragmentLength;
              if (b.FragmentLength == b.Length)
              {
                c.Fragment = b.ToBytes();
                h = b;
              }
            }
            if (h.FragmentLength == h.Length)
            {
              // The handshake methods append Finished and CertificateVerify only after checking
              // them, since both are computed over the transcript before them. HelloRequest is
              // never appended.
              if ((c.HandshakeType != MessageHelloRequest) && (c.HandshakeType != MessageFinished) && (c.HandshakeType != MessageCertificateVerify))
              {
                AddHandshakeMessage(c);
              }
              // expectedMessageSequence advances only when a message is complete, not for each
              // fragment.
              expectedMessageSequence++;
              return c;
            }
          }
          else
          {
            if (c.ContentType == ContentChangeCipherSpec)
            {
              // A ChangeCipherSpec starts the peer's next epoch. The handshake must then call
              // ActivateReadState so records of that epoch can be decrypted.
              readEpoch++;
              readSequence = 0;
            }
            return c;
          }
        }
        catch (OAuthException e)
        {
          if (e.GetCode() == ErrorDiscard)
          {
            LogDebug(e.GetDescription(), "Info");
          }
          else
          {
            throw e;
          }
        }
      }
    }
    /// <summary>
    /// Waits for a record of content type e. When o is non-null, the record must also carry one of
    /// the handshake types in o; a null o accepts any record of that type, as used for
    /// ChangeCipherSpec. A wrong handshake type throws ErrorUnexpectedMessage, an alert throws
    /// ErrorAlertReceived with its description, and any other type throws ErrorUnexpectedMessage.
    /// The first record always returns or throws.
    /// </summary>
    private async Task<DtlsRecord> ReceiveExpectedAsync(Int32 e, Int32[] o)
    {
      DtlsRecord a;
      Int32 g;
      Boolean h;
      while (true)
      {
        a = await ReceiveRecordAsync();
        if (a.ContentType == e)
        {
          if (o == null)
          {
            return a;
          }
          else
          {
            for (h = false, g = 0; g < o.Length; g++)
            {
              if (a.HandshakeType == o[g])
              {
                h = true;
                break;
              }
            }
            if (h)
            {
              return a;
            }
            else
            {
              throw new OAuthException(ErrorUnexpectedMessage, "Invalid Handshake message: " + a.HandshakeType);
            }
          }
        }
        else
        {
          if (a.ContentType == ContentAlert)
          {
            AlertMessage d = ParseAlert(a.Fragment);
            throw new OAuthException((Exception)(new OAuthException(ErrorAlertReceived, "Received alert: " + d.Describe())));
          }
          else
          {
            throw new OAuthException(ErrorUnexpectedMessage, "Invalid record: " + (Int32)a.ContentType);
          }
        }
      }
    }
    /// <summary>
    /// Splits message body o of type e into records with at most maxFragmentSize body bytes each.
    /// All fragments share one message_seq and the total length, with rising offsets, and each
    /// takes one write sequence number at the current epoch. Example: 2500 bytes give fragments of
    /// 1024, 1024 and 452 at offsets 0, 1024 and 2048. An empty body still yields one zero-length
    /// fragment, because the loop body runs before its test.
    /// </summary>
    private ObjectList FragmentMessage(Int32 e, Byte[] o)
    {
      Int32 a = nextMessageSequence;
      nextMessageSequence++;
      ObjectList g = new ObjectList();
      DtlsRecord j;
      HandshakeMessage c;
      Int32 h = 0;
      Int32 f;
      do
      {
        f = (h + maxFragmentSize < o.Length) ? maxFragmentSize : o.Length - h;
        c = new HandshakeMessage(e, o.Length, a, h, f,
                           StringUtil.SubArray(o, h, f));
        h += f;
        j = new DtlsRecord();
        j.ContentType = ContentHandshake;
        j.Version = DtlsVersion12;
        j.Epoch = writeEpoch;
        j.SequenceNumber = writeSequence++;
        j.Fragment = c.ToBytes();
        j.HandshakeType = e;
        g.Add(j);
      }
      while (h < o.Length);
      return g;
    }
    /// <summary>
    /// Appends one message's fragment records to a. The message is written to the transcript
    /// unsplit, at offset 0 with fragment length equal to total length, under the message_seq
    /// FragmentMessage just used, so the transcript is the same however the message was split. This
    /// is the only place our own messages enter the transcript.
    /// </summary>
    private void AddHandshakeRecords(Int32 e, Byte[] o, ObjectList a)
    {
      ObjectList g = FragmentMessage(e, o);
      HandshakeMessage c;
      for (Int32 f = 0; f < g.Count; f++)
      {
        a.Add((DtlsRecord)g[f]);
      }
      c = new HandshakeMessage(e, o.Length, nextMessageSequence - 1, 0,
                         o.Length, o);
      handshakeMessages.Write(c.ToBytes());
    }
    /// <summary>
    /// Protection applies only to epoch 1 and later, and only once currentParams exists and is
    /// active. Epoch 0 records, including our ChangeCipherSpec, always travel in clear.
    /// </summary>
    private Boolean IsWriteEncrypted(DtlsRecord e) { return ((currentParams != null) && currentParams.IsWriteEncrypted() && (e.Epoch > 0)); }
    private Boolean IsReadEncrypted(DtlsRecord e) { return ((currentParams != null) && currentParams.IsReadEncrypted() && (e.Epoch > 0)); }
    /// <summary>
    /// Protects one record with the current write state and returns the whole record in wire form;
    /// the input record is not modified. AEAD suites build the nonce from the fixed IV and the
    /// 8-byte epoch and sequence, and put those 8 bytes before the ciphertext. Other suites append
    /// a MAC, add an optional random IV block and block padding, and encrypt it all.
    /// </summary>
    private Byte[] EncryptRecord(DtlsRecord e)
    {
      Byte[] i = Defaults.EmptyBytes;
      Byte h = (Byte)(e.ContentType);
      ByteBuffer2 b = new ByteBuffer2();
      Int32 g = currentParams.WriteState.Suite.BlockSize();
      Byte[] d = e.Fragment;
      DtlsRecord f = new DtlsRecord();
      f.ContentType = e.ContentType;
      f.Version = e.Version;
      f.Epoch = e.Epoch;
      f.SequenceNumber = e.SequenceNumber;
      // c holds the 2-byte epoch followed by the 6-byte sequence. This 8-byte value is both part
      // of the nonce and the explicit nonce sent in the record.
      ByteBuffer2 c = new ByteBuffer2();
      c.WriteUInt16(e.Epoch);
      c.WriteUInt48(e.SequenceNumber);
      if (currentParams.WriteState.Suite.IsAead())
      {
        i = null;
        ByteBuffer2 k = new ByteBuffer2();
        // The additional data is epoch, sequence, content type, version and plaintext length.
        // DecryptRecordAsync rebuilds it in the same order, with the length computed back from the
        // fragment size.
        ByteBuffer2 l = new ByteBuffer2();
        k.Write(currentParams.WriteState.GetFixedIv());
        k.Write(c.ToArray());
        l.Write(c.ToArray());
        l.WriteByte(e.ContentType);
        l.WriteUInt16(e.Version);
        l.WriteUInt16(e.Fragment.Length);
        try
        {
          currentParams.WriteState.Suite.InitAead(k.ToArray(), l.ToArray(), null);

          i = currentParams.WriteState.Suite.Encrypt(d);
        }
        catch (System.Exception q)
        {
          throw new OAuthException(q);
        }
        if (debugLogging)
        {
          LogBytes("AEAD encrypt Nonce", k.ToArray());
          LogBytes("AEAD encrypt additional_data", l.ToArray());
          Byte[] p = Defaults.EmptyBytes;
          try
          {
            p = currentParams.WriteState.Suite.GetKey();
          }
          catch (System.Exception) { }
          LogBytes("AEAD encrypt Key", p);
        }
        LogBytes("AEAD encrypted data+tag", i);
        // Output fragment: the 8 explicit nonce bytes, then ciphertext and tag.
        f.Fragment = new Byte[i.Length + 8];
        ArrayUtil.Copy(c.ToArray(), 0, f.Fragment, 0, 8);
        ArrayUtil.Copy(i, 0, f.Fragment, 8, i.Length);
        return f.ToBytes();
      }
      else
      {
        // Block ciphers with an explicit IV get a random block of BlockSize bytes in front of the
        // data, encrypted along with it.
        if (!currentParams.WriteState.Suite.IsStreamCipher() && currentParams.HasExplicitIv())
        {
          Byte[] j = BlockPadding.RandomBytes(g);
          b.Write(j);
        }
        b.Write(d);
        // The epoch fills the top 16 bits and the sequence the low 48; epoch 1 with sequence 5
        // gives 0x0001000000000005. This is the sequence number the MAC covers.
        Int64 m = ((Int64)(e.Epoch) << 48) | e.SequenceNumber;
        // The MAC covers only the plaintext fragment d, not the random IV block written before it.
        AppendMac(d, b, m, h);
        if (!currentParams.WriteState.Suite.IsStreamCipher())
        {
          // Padding brings data, padding and the final length byte to a multiple of the block
          // size, and every pad byte holds the pad count. With 16-byte blocks and 37 bytes so far,
          // u = 16 - (38 % 16) = 10, giving ten bytes of 10 plus a final 10, 48 bytes in total.
          // With 15 bytes, u would be 16 and is cut to 0, so only a length byte of 0 is added.
          Int32 n = b.Length();
          Int32 u = g - ((n + 1) % g);
          if (u == g)
          {
            u = 0;
          }
          for (Int32 r = 0; r < u; r++)
          {
            b.WriteByte(u);
          }
          b.WriteByte(u);
        }

        Byte[] s = b.ToArray();
        Byte[] t = null;
        try
        {
          // encrypt
          t = currentParams.WriteState.Suite.Encrypt(s);
        }
        catch (System.Exception evt)
        {
          throw new OAuthException(evt);
        }
        LogBytes("Encrypted", t);
        f.Fragment = t;
        return f.ToBytes();
      }
    }
    /// <summary>
    /// Undoes EncryptRecord with the current read state and returns a new record built from the
    /// input, holding the plaintext. For AEAD the fragment is split into explicit nonce, ciphertext
    /// and tag; otherwise it is decrypted whole and the IV, padding and MAC are checked and
    /// stripped. Failures throw code 286 or wrap the cipher's exception, and the callers here drop
    /// the record.
    /// </summary>
    private async Task<DtlsRecord> DecryptRecordAsync(DtlsRecord e)
    {
      DtlsRecord b = new DtlsRecord(e);
      Int32 a = e.Fragment.Length;
      if (currentParams.ReadState.Suite.IsAead())
      {
        ByteBuffer2 f = new ByteBuffer2();
        ByteBuffer2 g = new ByteBuffer2();
        Byte[] k = Defaults.EmptyBytes;
        Byte[] l = Defaults.EmptyBytes;
        // A fragment shorter than the 8 nonce bytes plus the tag cannot be valid, and a fatal
        // alert goes out first. With a 16-byte tag, a 45-byte fragment gives m = 45 - 8 - 16 = 21
        // ciphertext bytes at offset 8 and the tag at offset 29.
        if (a < 8 + currentParams.ReadState.Suite.TagLength())
        {
          await SendAlertAsync(2, 50);
          throw new OAuthException(286, "AEAD encrypted packet is too short.");
        }
        Byte[] e1 = StringUtil.SubArray(e.Fragment, 0, 8);
        Int32 m = a - 8 - currentParams.ReadState.Suite.TagLength();
        f.Write(currentParams.ReadState.Suite.GetFixedIv());
        f.Write(e1);
        g.WriteUInt16(e.Epoch);
        g.WriteUInt48(e.SequenceNumber);
        g.WriteByte(e.ContentType);
        g.WriteUInt16(e.Version);
        // The additional data carries the ciphertext length m, not the fragment length, to match
        // the plaintext length the sender authenticated.
        g.WriteUInt16(m);
        k = StringUtil.SubArray(e.Fragment, 8, m);
        l = StringUtil.SubArray(e.Fragment, 8 + m, currentParams.ReadState.Suite.TagLength());
        Byte[] j;
        try
        {
          currentParams.ReadState.Suite.InitAead(f.ToArray(), g.ToArray(), l);

          if (debugLogging)
          {
            LogBytes("AEAD decrypt Nonce", f.ToArray());
            LogBytes("AEAD decrypt additional_data", g.ToArray());
            LogBytes("AEAD decrypt tag", l);
            LogBytes("AEAD encrypt Key", currentParams.ReadState.Suite.GetKey());
            LogBytes("AEAD encrypted data", k);
          }
          j = currentParams.ReadState.Suite.Decrypt(k);
          LogBytes("AEAD decrypted plaintext", j);

          b.Fragment = j;
          return b;
        }
        catch (System.Exception h)
        {
          if (debugLogging)
          {
            LogDebugIfEnabled("AEAD decrypt failed. (" + OAuthException.Describe(h) + ")");
          }
          throw new OAuthException(286, "AEAD decrypt failed.");
        }
      }
      else
      {
        Byte[] n = e.Fragment;
        LogBytes("Encrypted data", n);
        Byte[] j = Defaults.EmptyBytes;
        try
        {
          j = currentParams.ReadState.Suite.Decrypt(n);
        }
        catch (System.Exception c)
        {
          throw new OAuthException(c);
        }
        LogBytes("Decrypted data", j);

        // For block ciphers the last decrypted byte is the pad count w. t is where the MAC starts
        // once MAC and padding are removed, and p skips the explicit IV block. Example: 48 bytes,
        // 16-byte blocks with explicit IV, a 20-byte MAC and w = 10 give p = 16 and t = 48 - 20 -
        // 11 = 17. That leaves 1 data byte at offset 16 and the MAC at offsets 17 to 36.
        Int32 u = j.Length;
        Int32 w = 0;
        Int32 p = 0;
        if (!currentParams.ReadState.Suite.IsStreamCipher())
        {
          if (u < 1)
          {
            throw new OAuthException(286, "Encrypted packet is too short.");
          }
          w = j[u - 1];

          if (w >= u)
          {
            throw new OAuthException(286, "Invalid padding found in encrypted packet");
          }
          if (currentParams.HasExplicitIv())
          {
            p += currentParams.ReadState.Suite.BlockSize();
          }
        }
        Int32 v = currentParams.ReadState.Suite.MacLength();
        Int32 t = u - v - ((currentParams.ReadState.Suite.IsStreamCipher()) ? 0 : (w + 1));
        if (t < p)
        {
          throw new OAuthException(286, "Encrypted packet is too short.");
        }
        Int64 q = ((Int64)(e.Epoch) << 48) | e.SequenceNumber;
        Byte[] s = ComputeMac(currentParams.ReadState, j, p, t - p, q,
                  (Byte)e.ContentType);
        // Padding and MAC differences are OR-ed into one value and tested once at the end, so
        // every byte is compared no matter where a mismatch sits. The padding loop checks the w
        // bytes before the length byte, offsets 46 down to 37 in the example, and runs only when
        // ChecksPadding is true.
        Int32 mismatch = 0;
        if (!currentParams.ReadState.Suite.IsStreamCipher())
        {
          if (currentParams.ChecksPadding())
          {
            for (Int32 r = u - 2; r >= u - 1 - w; r--)
            {
              mismatch |= j[r] ^ (Byte)w;
            }
          }
        }
        for (Int32 l = 0; l < v; l++)
        {
          mismatch |= j[t + l] ^ s[l];
        }
        if (mismatch != 0)
        {
          throw new OAuthException(286, "Invalid MAC found in encrypted packet");
        }

        // decrypted data without padding
        b.Fragment = StringUtil.SubArray(j, p, t - p);

        return b;
      }
    }
    private async Task SendRecordAsync(DtlsRecord e, Boolean o)
    {
      ObjectList a = new ObjectList();
      a.Add(e);
      await SendRecordsAsync(a, o);
    }
    /// <summary>
    /// Serialises the records in order, encrypting those in protected epochs, and packs as many as
    /// fit into each datagram of at most maxDatagramSize bytes. With the default 1024, records of
    /// 400, 400 and 300 bytes go out as one datagram of 800 and one of 300. When o is true the list
    /// is saved as the flight to retransmit.
    /// </summary>
    private async Task SendRecordsAsync(ObjectList e, Boolean o)
    {
      ByteBuffer2 f = new ByteBuffer2();
      Int32 k = 0;
      while (k < e.Count)
      {
        DtlsRecord d = (DtlsRecord)e[k];
        Byte[] i = d.ToBytes();
        Byte[] j = Defaults.EmptyBytes;
        Byte[] l = i;
        if (IsWriteEncrypted(d))
        {
          j = EncryptRecord(d);
          l = j;
        }

        // A record is never split. When it does not fit in the current datagram, the bytes
        // collected so far are sent first.
        if (f.Length() + l.Length > maxDatagramSize)
        {
          await SendDatagramAsync(f.ToArray());
          f.Clear();
        }
        f.Write(l);

        // Logs the plaintext record and, when it was encrypted, the protected bytes as well.
        LogRecord(i, j, true);
        k++;

        i = null;
        j = null;
        l = null;
      }
      if (o)
      {
        // The flight is saved before the final datagram is sent, so the retransmit deadline is
        // measured from just before it leaves.
        SaveFlight(e);
      }
      if (f.Length() > 0)
      {
        await SendDatagramAsync(f.ToArray());
      }
    }
    /// <summary>
    /// Appends a received record's fragment to the transcript, ignoring every content type except
    /// handshake. When ReceiveRecordAsync had to join fragments, this fragment is the whole
    /// message.
    /// </summary>
    private void AddHandshakeMessage(DtlsRecord e)
    {
      if (e.ContentType == ContentHandshake)
      {
        handshakeMessages.Write(e.Fragment);
      }
    }
    /// <summary>
    /// Resends the saved flight and doubles the interval each time. With timeout 60 the first five
    /// calls raise it to 2000, 4000, 8000, 16000 and 32000 ms. The sixth raises it to 64000, beyond
    /// 60000, and fails with a timeout. Records keep epoch and content but get new write sequence
    /// numbers, and are encrypted again on sending.
    /// </summary>
    private async Task RetransmitAsync()
    {
      retransmitTimeout = retransmitTimeout * 2;
      if (retransmitTimeout > timeout * 1000)
      {
        throw new OAuthException(201, "Timeout");
      }
      for (Int32 b = 0; b < lastFlight.Count; b++)
      {
        ((DtlsRecord)lastFlight[b]).SequenceNumber = writeSequence++;
      }
      // The flight goes through a separate list because SendRecordsAsync stores it back with
      // CopyRecords, which clears the target first. Passing lastFlight itself would empty it
      // before copying.
      ObjectList a = new ObjectList();
      CopyRecords(lastFlight, a);
      await SendRecordsAsync(a, true);
    }
    /// <summary>
    /// Replaces lastFlight with the given records and arms the deadline at now plus the current
    /// interval, 1000 ms after a fresh flight.
    /// </summary>
    private void SaveFlight(ObjectList e)
    {
      CopyRecords(e, lastFlight);
      retransmitDeadline = Clock.Now() + retransmitTimeout;
      LogDebug("Messages are sent, transmission will expire at: " + retransmitDeadline + ", timeout is: " + (retransmitTimeout / 1000) + "s", "Retransmission");
    }
    /// <summary>
    /// Stops retransmission and restores the initial 1000 ms interval for the next flight.
    /// </summary>
    private void ClearRetransmit()
    {
      lastFlight.Clear();
      retransmitDeadline = 0;
      retransmitTimeout = 1000;
    }
    /// <summary>
    /// Examines a peer handshake record to decide what happens to our pending flight. A Finished
    /// stops retransmission. For the other listed types, a message_seq below
    /// expectedMessageSequence means the peer repeated an earlier flight, so ours is resent; an
    /// equal one means the peer's next flight has begun, so ours is released. Nothing happens
    /// without a saved flight, or for a ChangeCipherSpec.
    /// </summary>
    private async Task CheckRetransmitAsync(DtlsRecord e)
    {
      if (lastFlight.Count == 0)
      {
        return;
      }
      if (e.ContentType == ContentChangeCipherSpec)
      {
        return;
      }
      // Reads the handshake header in place: the type byte, then the 3-byte length skipped, then
      // the 2-byte message_seq.
      ByteBuffer2 d = new ByteBuffer2(e.Fragment);
      Int32 a = d.ReadByte();
      d.Skip(3);
      Int32 b = d.ReadUInt16();
      switch (a)
      {
        case MessageClientHello:
        case MessageHelloVerifyRequest:
        case MessageServerHelloDone:
        case MessageFinished:
          if (a == MessageFinished)
          {
            ClearRetransmit();
            return;
          }
          if (b < expectedMessageSequence)
          {
            LogDebug("Read a retransmitted flight from the peer", "Retransmission");
            await RetransmitAsync();
          }
          else if (b == expectedMessageSequence)
          {
            LogDebug("Receives the next flight of messages", "Retransmission");
            lastFlight.Clear();
            retransmitDeadline = 0;
            retransmitTimeout = 1000;
          }
          else
          {
            LogDebug("Expected next peer message sequence is: " + expectedMessageSequence + " but is: " + b, "Retransmission");
          }
          break;
      }
    }
    private void CopyRecords(ObjectList e, ObjectList o)
    {
      o.Clear();
      for (Int32 a = 0; a < e.Count; a++)
      {
        o.Add(e[a]);
      }
    }
    /// <summary>
    /// Splits a datagram into consecutive records until no bytes remain. A parse failure anywhere
    /// rejects the whole datagram as ErrorDiscard, and an empty datagram gives an empty list.
    /// </summary>
    private static ObjectList ParseDatagram(Byte[] e)
    {
      try
      {
        ObjectList o = new ObjectList();
        ByteBuffer2 a = new ByteBuffer2(e);
        while (a.Remaining() > 0)
        {
          DtlsRecord b = ReadRecord(a);
          o.Add(b);
        }
        return o;
      }
      catch (OAuthException d)
      {
        throw new OAuthException(ErrorDiscard, "Invalid DTLS Datagram: " + d.GetDescription());
      }
    }
    /// <summary>
    /// Reads one record header of 13 bytes (type 1, version 2, epoch 2, sequence 6, length 2) and
    /// then that many fragment bytes. LogRecord relies on the same 13-byte layout.
    /// </summary>
    private static DtlsRecord ReadRecord(ByteBuffer2 e)
    {
      DtlsRecord a = new DtlsRecord();
      a.ContentType = e.ReadByte();
      a.Version = e.ReadUInt16();
      a.Epoch = e.ReadUInt16();
      a.SequenceNumber = e.ReadUInt48();
      Int32 o = e.ReadUInt16();
      a.Fragment = e.ReadBytes(o);
      return a;
    }
    private static HandshakeMessage ParseHandshake(Byte[] e)
    {
      HandshakeMessage o = new HandshakeMessage();
      o.Parse(e);
      return o;
    }
    /// <summary>
    /// Each ClientHello starts a new transcript, which is how the first hello and a
    /// HelloVerifyRequest are removed before the cookie retry. The offered suites are recomputed on
    /// every call, and the flight is saved for retransmission. An empty cookie marks the first
    /// hello, which affects only the log lines.
    /// </summary>
    private async Task SendClientHelloAsync(Byte[] e)
    {
      handshakeMessages = new ByteBuffer2();
      pendingParams.ClientVersion = pendingParams.Version;

      offeredCipherSuites = CipherSuiteNames.GetCipherSuiteIds(cipherSuites, 771, allowWeakSecurity, 771, Defaults.DefaultCipherFlags);
      Byte[] o = BuildClientHello(e);
      if (debugLogging)
      {
        LogBytes("ClientHello", o);
      }
      ObjectList k = new ObjectList();
      AddHandshakeRecords(MessageClientHello, o, k);
      await SendRecordsAsync(k, true);

      if ((e == null) || (e.Length == 0))
      {
        LogDebug(ClientHandshake.DescribeCipherSuites(offeredCipherSuites), "SSL");
        if (heartbeatEnabled) LogDebug("ClientHello, KeepAliveMode:" + keepAliveMode, "Heartbeat");
        LogInfo("ClientHello message sent", "SSL");
      }
      else
      {
        LogInfo("ClientHello message sent (with cookie)", "SSL");
      }
    }
    /// <summary>
    /// Server side: parses the second ClientHello and checks its cookie and compression. It then
    /// selects the cipher suite and, for ECDHE, the group, reads the keepalive and certificate type
    /// extensions, and loads the suite into fresh pendingParams. A session id found in the session
    /// cache makes this a resumption, so the cached master secret is taken and keys are derived at
    /// once.
    /// </summary>
    private async Task ProcessClientHelloAsync(ByteBuffer2 e)
    {
      LogInfo("ClientHello message received", "SSL");
      if (state == StateEstablished && !allowRenegotiation)
      {
        LogError("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
        await SendAlertAsync(2, 100);
        return;
      }
      pendingParams = CreateParams();
      HelloMessage f = new HelloMessage(true);
      f.Parse(e);
      // A missing or different cookie fails the handshake without sending an alert.
      if ((f.Cookie == null) || !StringUtil.BytesEqual(f.Cookie, helloCookie))
      {
        throw new OAuthException(ErrorHandshakeFailure, "Invalid cookie in ClientHello");
      }
      pendingParams.ClientVersion = (short)f.Version;
      pendingParams.Version = pendingParams.ClientVersion;
      pendingParams.ClientRandom = f.Random;
      ChangeCipherSpecMessage c = FindCachedSession(f.SessionId);
      if (c != null)
      {
        LogInfo("Resuming previous SSL session.", "SSL");
      }
      LogDebug(ClientHandshake.DescribeCipherSuites(f.CipherSuites), "SSL");
      if (f.CompressionMethod != 0)
      {
        await SendAlertAsync(2, 40);
        throw new OAuthException(ErrorHandshakeFailure, "Could not agree on a compression method");
      }

      // Groups follow the client's order: the outer loop walks the client's list and keeps the
      // names also in supportedGroups, compared case-insensitively. A client list of
      // ecdhe_secp384r1 then ecdhe_secp256r1, against the default setting, keeps both in that
      // order, so g[0] selects ecdhe_secp384r1.
      ObjectList g = new ObjectList();
      String[] s = StringUtil.Split(supportedGroups, ",", true, false);
      foreach (String n in StringUtil.Split(f.GetExtension(10), ",", true, false))
      {
        for (Int32 i = 0; i < s.Length; i++)
        {
          if (StringUtil.EqualsIgnoreCase(n, s[i]))
          {
            g.Add(TlsConstants.GroupId(n));
          }
        }
      }
      CipherSuiteNames u = null;
      try
      {
        u = CipherSuiteNames.SelectCipherSuite(f.CipherSuites, localCertificate, g, cipherSuites, authenticateClients, allowWeakSecurity, false, 771);
      }
      catch (System.Exception b)
      {
        throw new OAuthException(b);
      }
      if (u == null)
      {
        await SendAlertAsync(2, 40);
        throw new OAuthException(ErrorHandshakeFailure, "Could not agree on a cipher suite");
      }
      LogDebug("Selected Cipher Suite: " + u, "SSL");
      if (u.IsEcdhe())
      {
        Int32 a;
        // Some suites take the group from the curve of our own certificate key, and for those an
        // empty intersection does not fail.
        if (u.UsesCertificateCurve())
        {
          a = EcParameters.GroupFromCurve(((EcdsaParams)CertificateHelper.GetPublicKeyParams(localCertificate)).Curve);
        }
        else
        {
          if (g.Count == 0)
          {
            await SendAlertAsync(2, 40);
            throw new OAuthException(ErrorHandshakeFailure, "Could not agree on a group");
          }
          a = (Int32)g[0];
        }
        LogDebug("Selected Group: " + TlsConstants.GroupName(a), "SSL");
        SupportedGroup k = SupportedGroup.CreateEc();
        ((EcParameters)(object)k).SetCurve(a, false);
        pendingParams.KeyExchange = k;
      }
      // Extensions are read by numeric id. The keepalive one is 15, passed here through the
      // MessageCertificateVerify constant, which has that value.
      await ProcessKeepAliveModeAsync(f.GetExtension(MessageCertificateVerify));
      ProcessCertificateTypes(f.GetExtension(19), f.GetExtension(20));

      // A new random 32-byte session id is issued unless the client's id matched a cached session,
      // in which case it is echoed.
      pendingParams.SessionId = (c == null) ? NewSessionId() : f.SessionId;
      try
      {
        pendingParams.ReadState.SetCipherSuite(u);
      }
      catch (System.Exception d)
      {
        throw new OAuthException(d);
      }
      pendingParams.ReadState.SetCompression(f.CompressionMethod);
      try
      {
        pendingParams.WriteState.SetCipherSuite(u);
      }
      catch (System.Exception h)
      {
        throw new OAuthException(h);
      }
      pendingParams.WriteState.SetCompression(f.CompressionMethod);
      pendingParams.UpdateStates();
      state = StateNegotiating;
      if (currentParams == null)
      {
        currentParams = CreateParams();
      }
      if (c != null)
      {
        pendingParams.MasterSecret = c.GetMasterSecret();
        resumingSession = true;
        DeriveKeys(pendingParams);
      }
      else
      {
        resumingSession = false;
      }
    }
    /// <summary>
    /// Client side: records the version and server random and requires a suite from
    /// offeredCipherSuites, loading it into both read and write states. It reads the ALPN,
    /// keepalive and certificate type extensions. If the server echoed the id of cachedSession,
    /// keys are derived at once from the master secret already in pendingParams, and currentParams
    /// takes the new state.
    /// </summary>
    private async Task ProcessServerHelloAsync(ByteBuffer2 e)
    {
      LogInfo("ServerHello message received", "SSL");
      HelloMessage f = new HelloMessage(false);
      f.Parse(e);
      pendingParams.Version = (short)f.Version;
      pendingParams.ServerRandom = f.Random;
      LogBytes("ServerRandom", pendingParams.ServerRandom);
      // The first suite listed is the server's choice. An empty list gives -1, which is never
      // offered, so it fails with an alert.
      Int32 o = (f.CipherSuites.Length > 0) ? f.CipherSuites[0] : -1;
      if (Array.IndexOf(offeredCipherSuites, o) < 0)
      {
        await SendAlertAsync(2, 47);
        throw new OAuthException(ErrorHandshakeFailure, "Server selected a cipher suite that was not offered");
      }
      Byte g = f.CompressionMethod;
      pendingParams.SessionId = StringUtil.CopyBytes(f.SessionId);

      try
      {
        pendingParams.ReadState.SelectCipherSuite(o);
      }
      catch (System.Exception b)
      {
        throw new OAuthException(b);
      }
      pendingParams.ReadState.SetCompression(g);
      try
      {
        pendingParams.WriteState.SelectCipherSuite(o);
      }
      catch (System.Exception a)
      {
        throw new OAuthException(a);
      }
      pendingParams.WriteState.SetCompression(g);
      pendingParams.UpdateStates();

      // negotiatedAlpn takes extension 16, read through the MessageClientKeyExchange constant,
      // which has that value.
      negotiatedAlpn = f.GetExtension(MessageClientKeyExchange);

      LogDebug("Selected cipher suite: " + pendingParams.ReadState.Suite, "SSL");

      await ProcessKeepAliveModeAsync(f.GetExtension(MessageCertificateVerify));

      ProcessCertificateTypes(f.GetExtension(19), f.GetExtension(20));

      resumingSession = false;
      // Resumption is detected only when the server echoes a non-empty session id that matches
      // cachedSession.
      if ((cachedSession != null) &&
          (f.SessionId.Length > 0) &&
          cachedSession.MatchesSessionId(f.SessionId))
      {
        DeriveKeys(pendingParams);
        if (keyLogFile.Length > 0)
        {
          WriteKeyLog("CLIENT_RANDOM", pendingParams.ClientRandom, pendingParams.MasterSecret);
        }
        if (currentParams == null)
        {
          currentParams = pendingParams;
        }
        else
        {
          currentParams.CopyFrom(pendingParams);
        }
        resumingSession = true;
        LogInfo("Resuming previous SSL session.", "SSL");
      }
    }
    /// <summary>
    /// Takes the first entry of a Certificate message as the peer's certificate: a full
    /// certificate, or with raw public keys a public key re-encoded as PEM. An empty message leaves
    /// PeerCertificate as it was, and on the server with authenticateClients that fails with an
    /// alert. Unless raw keys are in use, the chain goes to VerifyCertificateAsync, which throws
    /// when the certificate is rejected.
    /// </summary>
    private async Task ProcessCertificateAsync(ByteBuffer2 e)
    {
      LogInfo("Certificate message received", "SSL");
      CertificateMessage d = new CertificateMessage();
      d.RawPublicKey = useRawPublicKey;
      d.Parse(e);
      if (d.Certificates.Count > 0)
      {
        if (useRawPublicKey)
        {
          PublicKeyInfo k = new PublicKeyInfo();
          k.Parse((Byte[])d.Certificates[0]);
          pendingParams.PeerCertificate = new StoredCertificate(StringUtil.ToPemBytes(k.Encode(), "PUBLIC KEY"));
        }
        else
        {
          pendingParams.PeerCertificate = new StoredCertificate((Byte[])d.Certificates[0]);
        }
        if (isClientSide)
        {
          remoteCertificate = pendingParams.PeerCertificate;
        }
      }

      if (pendingParams.PeerCertificate == null && !isClientSide && authenticateClients)
      {
        await SendAlertAsync(2, 40);
        throw new OAuthException(ErrorPeerVerification, "Client did not send any certificates and SSLAuthenticateClients is true");
      }

      // Don't fail if the certificate can't be validated.
      // Let the certificate validation callback make the decision.
      if (!useRawPublicKey)
      {
        await VerifyCertificateAsync(pendingParams.PeerCertificate, d.Certificates);
      }

      // fixed Elliptic Curve Diffie-Hellman key exchange uses the peer's certificate key
      if ((pendingParams.ReadState.Suite.KeyExchangeType() == 13) ||
          (pendingParams.ReadState.Suite.KeyExchangeType() == 14))
      {
        SupportedGroup b = SupportedGroup.CreateEc();
        EcParameters a = (EcParameters)(object)b;
        EcdsaParams c = (EcdsaParams)CertificateHelper.GetPublicKeyParams(pendingParams.PeerCertificate);
        a.SetPeerKey(c);
        pendingParams.KeyExchange = b;
      }
    }
    /// <summary>
    /// Client side: parses the server's key exchange parameters for the suite's key exchange type,
    /// checks the server's signature over both randoms and the signed parameters, and stores the
    /// peer key material for BuildClientKeyExchange. The hash name starts from a default chosen by
    /// suite and PrfHash, and the algorithm the server names overrides it; an unknown value is only
    /// logged and the default kept.
    /// </summary>
    private async Task ProcessServerKeyExchangeAsync(ByteBuffer2 e)
    {
      LogInfo("ServerKeyExchange message received", "SSL");
      ServerKeyExchangeMessage i = new ServerKeyExchangeMessage(pendingParams.ReadState.Suite.KeyExchangeType());
      i.Parse(e);
      String f = "";
      SupportedGroup h = null;
      Int32 m = pendingParams.ReadState.Suite.KeyExchangeType();
      switch (m)
      {
        case 1:
        case 2:
          {
            System.Security.Cryptography.RSAParameters a = new System.Security.Cryptography.RSAParameters();
            a.Modulus = i.Modulus;
            a.Exponent = i.Exponent;
            f = pendingParams.ReadState.Suite.IsRsaSigned() ? "MD5SHA1" : "SHA1";
            if (pendingParams.ReadState.Suite.IsRsaSigned())
            {
              f = "SHA256";
              if (pendingParams.PrfHash == 2) { f = "SHA384"; }
            }
            if (i.SignatureAlgorithm == 513) // RSA + SHA1
            {
              f = "SHA1";
            }
            else if (i.SignatureAlgorithm == 1025) // RSA + SHA256
            {
              f = "SHA256";
            }
            else if (i.SignatureAlgorithm == 1281) // RSA + SHA384
            {
              f = "SHA384";
            }
            else if (i.SignatureAlgorithm == 1537) // RSA + SHA512
            {
              f = "SHA512";
            }
            else
            {
              LogError("onServerRSAKeyExchange: Unknown hash algorithm value 0x" + StringUtil.ToHex(i.SignatureAlgorithm));
            }
            VerifyKeyExchangeSignature(i.SignedParams, i.Signature, f, false);
            // The modulus and exponent from the message become the key that RsaEncrypt uses later.
            pendingParams.SetRsaParameters(a);
            break;
          }
        case 11:
        case 12:
        case 15:
          {
            h = SupportedGroup.CreateEc();
            if (i.CurveType == 3) // named_curve
            {
              LogDebug("Selected Group: " + TlsConstants.GroupName(i.NamedCurve), "SSL");
              EcParameters g = (EcParameters)(object)h;
              g.SetCurve(i.NamedCurve, false);
              g.SetPeerPublicKey(i.PublicKey);
            }
            else
            {
              throw new OAuthException("Unsupported curve type: " + i.CurveType);
            }
            if (pendingParams.ReadState.Suite.IsAnonymous() == false)
            {
              Boolean p = false;

              f = pendingParams.ReadState.Suite.IsRsaSigned() ? "MD5SHA1" : "SHA1";
              // The hash comes from the high byte of the two-byte algorithm value: 1027 is 0x0403,
              // high byte 4, giving SHA256. Values whose high byte is not 1 to 6 are matched
              // whole. 2052, 2053 and 2054 (high byte 8) also set p, the extra flag passed to
              // Verify.
              Int32 k = (i.SignatureAlgorithm & 65280) >> 8;
              Int32 l = i.SignatureAlgorithm;
              if (k == 1) //MD5
              {
                f = "MD5";
              }
              else if (k == 2) // SHA1
              {
                f = "SHA1";
              }
              else if (k == 3) // SHA224
              {
                f = "SHA224";
              }
              else if (k == 4) // SHA256
              {
                f = "SHA256";
              }
              else if (k == 5) // SHA384
              {
                f = "SHA384";
              }
              else if (k == 6) // SHA512
              {
                f = "SHA512";
              }
              else if ((l == 2052) || (l == 2057))
              {
                f = "SHA256";
                p = true;
              }
              else if ((l == 2053) || (l == 2058))
              {
                f = "SHA384";
                p = true;
              }
              else if ((l == 2054) || (l == 2059))
              {
                f = "SHA512";
                p = true;
              }
              else
              {
                LogError("onServerECDHKeyExchange: Unknown hash algorithm value 0x" + StringUtil.ToHex(l));
              }
              VerifyKeyExchangeSignature(i.SignedParams, i.Signature, f, p);
            }
            pendingParams.KeyExchange = h;
            break;
          }
        case 13:
        case 14:
          {
            // fixed key exchange has no ServerKeyExchange message
            UnexpectedMessage("ServerKeyExchange");
            break;
          }
        default:
          {
            h = SupportedGroup.CreateDhPeer();
            h.SetPrime(i.DhPrime);
            h.SetGenerator(i.DhGenerator);
            h.SetPeerPublicKey(i.DhPublicKey);
            // Unless allowWeakSecurity is set, a prime under 1024 bits is refused with an alert. A
            // 96-byte prime is 768 bits and fails; a 128-byte prime is exactly 1024 bits and
            // passes.
            if (!allowWeakSecurity && h.GetPrime().Length * 8 < 1024)
            {
              await SendAlertAsync(2, 47);
              throw new OAuthException(286, "Received a weak ephemeral Diffie-Hellman key (less than 1024 bits) in Server Key Exchange handshake message.");
            }
            if (!pendingParams.ReadState.Suite.IsAnonymous())
            {
              f = pendingParams.ReadState.Suite.IsRsaSigned() ? "MD5SHA1" : "SHA1";
              if (pendingParams.ReadState.Suite.IsRsaSigned())
              {
                f = "SHA256";
                if (pendingParams.PrfHash == 2) { f = "SHA384"; }
              }
              if (i.SignatureAlgorithm == 513 || i.SignatureAlgorithm == 514)
              {
                f = "SHA1";
              }
              else if (i.SignatureAlgorithm == 770)
              {
                f = "SHA224";
              }
              else if (i.SignatureAlgorithm == 1025 || i.SignatureAlgorithm == 1026)
              {
                f = "SHA256";
              }
              else if (i.SignatureAlgorithm == 1281 || i.SignatureAlgorithm == 1282)
              {
                f = "SHA384";
              }
              else if (i.SignatureAlgorithm == 1537 || i.SignatureAlgorithm == 1538)
              {
                f = "SHA512";
              }
              else
              {
                LogError("onServerDHKeyExchange: Unknown hash algorithm value 0x" + StringUtil.ToHex(i.SignatureAlgorithm));
              }
              VerifyKeyExchangeSignature(i.SignedParams, i.Signature, f, false);
            }
            pendingParams.KeyExchange = h;
            break;
          }
      }
    }
    /// <summary>
    /// Keeps only the fact that a certificate was requested and the server's signature algorithm
    /// list, which BuildCertificateVerifyAsync searches later. Nothing else from the message is
    /// stored.
    /// </summary>
    private void ProcessCertificateRequest(ByteBuffer2 e)
    {
      LogInfo("CertificateRequest message received", "SSL");
      CertificateRequestMessage f = new CertificateRequestMessage();
      f.Parse(e);
      pendingParams.CertificateRequested = true;
      pendingParams.SignatureAlgorithms = f.SignatureAlgorithms;
    }
    /// <summary>
    /// Recomputes the peer's verify data from the transcript with the peer-side label and compares
    /// every byte; any difference throws 286. The peer's Finished must not be in the transcript
    /// yet, which ReceiveRecordAsync ensures.
    /// </summary>
    private void VerifyFinished(ByteBuffer2 e)
    {
      Byte[] h = e.ReadBytes(e.Remaining());
      LogBytes("theirVerify", h);
      Byte[] g = currentParams.GetFinishedLabel(false);
      LogBytes("label", g);
      Byte[] f = ComputeVerifyData(currentParams, g, false);
      LogBytes("ourVerify", f);
      if (!StringUtil.BytesEqual(f, h))
      {
        throw new OAuthException(286,
                        "Could not verify the Finished message received");
      }
      LogInfo("Finished message received and verified successfully",
           "SSL");
    }
    /// <summary>
    /// Server side: reads the client's key exchange contribution for the negotiated suite, computes
    /// the pre-master secret and from it the master secret, and derives the record keys.
    /// Intermediate secrets are zeroed after use.
    /// </summary>
    private void ProcessClientKeyExchange(ByteBuffer2 e)
    {
      Byte[] k = null;
      Int32 f = pendingParams.ReadState.Suite.KeyExchangeType();
      switch (f)
      {
        case 1: // RSA
        case 2:
          {
            LogDebug("ClientKeyExchange message with rsa encrypted pre-master-secret received",
                "SSL");
            Byte[] i = e.ReadBytes(e.ReadUInt16());
            Byte[] g = null;
            // A decryption error and a wrong version in the first two bytes both replace the
            // pre-master secret with 48 random bytes. The handshake then goes on and fails only
            // when Finished does not match, with no separate error here. Version bytes are
            // compared with ClientVersion: a ClientVersion of -259 must appear as 0xFE followed by
            // 0xFD.
            try
            {
              g = pendingParams.RsaDecrypt(i);
            }
            catch (System.Exception)
            {
              g = BlockPadding.RandomBytes(48);
            }
            if (((g[0] != ((Byte)(pendingParams.ClientVersion >> 8))) ||
                (g[1] != ((Byte)(pendingParams.ClientVersion & 0xFF)))))
            {
              // Failed to decrypt pre-master-secret
              // Generate a random pre-master-secret
              g = BlockPadding.RandomBytes(48);
              LogError("Failed to decrypt Client RSA pre-master-secret, generating new random one");
            }
            ComputeMasterSecret(g);
            Wipe(g);
            break;
          }
        case 11: // ECDH
        case 12:
        case 13:
        case 14:
        case 15:
          {
            LogDebug(
              "ClientKeyExchange with client's Elliptic Curve Diffie-Hellman public key received",
              "SSL");
            // ECDH public keys carry a one-byte length prefix; DH values below carry a two-byte
            // prefix.
            k = e.ReadBytes(e.ReadByte() & 0xFF);
            if (k.Length > 0)
            {
              pendingParams.KeyExchange.SetPeerPublicKey(k);
            }
            else
            {
              if (pendingParams.PeerCertificate == null)
              {
                throw new OAuthException(ErrorPeerVerification,
                               "Client has no certificate and didn't provide ECDH keys");
              }
              else
              {
                // Client Certificates are not supported
                throw new OAuthException(ErrorHandshakeFailure,
                               "Certificates with Fixed Elliptic Curve Diffie-Hellman keys not supported at this time");
              }
            }
            // For the fixed key exchange types, our certificate's key is the private half, so it
            // is loaded into the key exchange before the secret is computed.
            if ((pendingParams.ReadState.Suite.KeyExchangeType() == 14) ||
                (pendingParams.ReadState.Suite.KeyExchangeType() == 13))
            {
              EcdsaParams h = (EcdsaParams)CertificateHelper.GetPublicKeyParams(localCertificate);
              EcParameters a = (EcParameters)(object)pendingParams.KeyExchange;
              a.SetPrivateKey(h);
            }
            try
            {
              // calculate pre-master-secret
              Byte[] g = pendingParams.KeyExchange.ComputeSecret();
              ComputeMasterSecret(g);
              Wipe(g);
            }
            catch (System.Exception j)
            {
              throw new OAuthException(j);
            }
            break;
          }
        default: // DH
          {
            LogDebug(
              "ClientKeyExchange with client's diffie-hellman public key received",
              "SSL");
            k = e.ReadBytes(e.ReadUInt16());
            if (k.Length > 0)
            {
              pendingParams.KeyExchange.SetPeerPublicKey(k);
            }
            else
            {
              if (pendingParams.PeerCertificate == null)
              {
                throw new OAuthException(ErrorPeerVerification,
                               "Client has no certificate and didn't provide DH keys");
              }
              else
              {
                // Client Certificates are not supported
                throw new OAuthException(ErrorHandshakeFailure,
                               "Certificates with Fixed Diffie-Hellman keys not supported at this time");
              }
            }
            try
            {
              Byte[] g = pendingParams.KeyExchange.ComputeSecret();
              // the computed key might have leading zeros.
              // they have to be removed before calculating the master secret
              ComputeMasterSecret(VersionPolicy.TrimLeadingZeros(g));
              Wipe(g);
            }
            catch (System.Exception h)
            {
              throw new OAuthException(h);
            }
            break;
          }
      }
      // Runs after every branch, all of which have set MasterSecret by this point.
      DeriveKeys(pendingParams);
    }
    /// <summary>
    /// Server side: reads the signature scheme and the length-prefixed signature, and checks it
    /// with pendingParams against the transcript. At this point the transcript ends with
    /// ClientKeyExchange and does not include this message. Schemes 0x804 to 0x806 set the extra
    /// flag passed to Verify.
    /// </summary>
    private void ProcessCertificateVerify(ByteBuffer2 e)
    {
      LogDebug("CertificateVerify message received", "SSL");
      Int32 n = e.ReadUInt16();

      String f = TlsConstants.SignatureHashName(n);
      Boolean l = ((n == 0x804) || (n == 0x805) || (n == 0x806));

      if (debugLogging)
      {
        LogDebugIfEnabled("CertificateVerify SignatureScheme:" + TlsConstants.SignatureSchemeName(n));
      }

      Byte[] g = e.ReadBytes(e.ReadUInt16());
      LogBytes("signature", g);
      Byte[] i = handshakeMessages.ToArray();
      LogBytes("data for h2 : hsMessages", i);
      try
      {
        if (!pendingParams.Verify(i, g, f, l))
        {
          LogError("Could not validate client certificate verify message");
          throw new OAuthException(ErrorPeerVerification,
                         "Could not verify certificate verify signature");
        }
      }
      catch (System.Exception h)
      {
        throw new OAuthException(h);
      }
    }
    /// <summary>
    /// Final step of both handshakes, not only logging. It fills negotiatedInfo, drops the
    /// transcript, moves the state to Established and raises the handshake event with code 0. A
    /// later handshake relies on ResetSession to allocate a new transcript.
    /// </summary>
    private void LogNegotiatedParameters()
    {
      String message = "Negotiated SSL parameters:";
      CipherSuiteNames suite = currentParams.ReadState.Suite;
      message = message + " Cipher: " + suite.CipherName() + " Cipher strength: " + (suite.KeyLength() * 8).ToString();
      if (!suite.IsAead())
      {
        message = message + " Hash: " + suite.HashName();
        message = message + " Hash Strength: " + StringUtil.FormatNumber(suite.MacLength(), 4);
      }
      String keyExchange = suite.KeyExchangeName();
      message = message + " Key exchange: " + keyExchange + " Key exchange strength: " + currentParams.KeyExchangeStrength().ToString();
      ArrayUtil.SetValue(negotiatedInfo, "SSLNegotiatedVersion", "DTLS1.2");
      ArrayUtil.SetValue(negotiatedInfo, "SSLNegotiatedCipher", suite.CipherName());
      ArrayUtil.SetValue(negotiatedInfo, "SSLNegotiatedCipherSuite", suite.SuiteName());
      ArrayUtil.SetValue(negotiatedInfo, "SSLNegotiatedKeySize", (suite.KeyLength() * 8).ToString());
      ArrayUtil.SetValue(negotiatedInfo, "SSLNegotiatedKeyExchange", keyExchange);
      ArrayUtil.SetValue(negotiatedInfo, "SSLNegotiatedKeyExchangeSize", currentParams.KeyExchangeStrength().ToString());
      LogDebug(message, "SSL");
      handshakeMessages = null;
      state = StateEstablished;
      RaiseHandshakeEvent(0, "OK");
    }
    /// <summary>
    /// Called right after the peer's ChangeCipherSpec. It makes the pending read state current and
    /// activates it, then copies the rest of pendingParams into currentParams. On a first handshake
    /// currentParams is still null and simply becomes pendingParams.
    /// </summary>
    private void ActivateReadState()
    {
      if (currentParams == null)
      {
        currentParams = pendingParams;
      }
      currentParams.ReadState = pendingParams.ReadState;

      currentParams.ReadState.Activate();
      LogInfo("ChangeCipherSpec message received. Switching read context",
          "SSL");
      currentParams.CopyFrom(pendingParams);
      currentParams.UpdateStates();
    }
    /// <summary>
    /// Decrypts an application data record and hands the plaintext to the host. A record that fails
    /// to decrypt becomes ErrorDiscard, and ReceiveDatagramsAsync drops it together with the rest
    /// of its datagram.
    /// </summary>
    private async Task ProcessApplicationDataAsync(DtlsRecord e)
    {
      Byte[] j = e.ToBytes();
      Byte[] k = null;
      try
      {
        DtlsRecord a = await DecryptRecordAsync(e);
        e = a;
        k = e.ToBytes();
      }
      catch (System.Exception b)
      {
        throw new OAuthException(ErrorDiscard, "Cannot decrypt received ApplicationData records: " + OAuthException.Describe(b));
      }
      LogRecord(k, j, false);
      await RaiseDataInAsync(e.Fragment);
    }
    /// <summary>
    /// Expands the master secret into a key block, with the key expansion label and server random
    /// then client random as seed, and splits it in a fixed order. AEAD suites use 2 × (key length
    /// + 4) bytes, 40 for a 16-byte key: client key, server key, then 4-byte client and server
    /// fixed IVs. Other suites take 256 bytes in the order MAC keys, keys, IVs; export suites
    /// recompute keys and IVs from client-then-server randoms.
    /// </summary>
    private void DeriveKeys(VersionPolicy e)
    {
      Byte[] o = e.MasterSecret;
      CipherSuiteNames a = e.ReadState.Suite;
      Byte[] b = e.UsesEmptyLabel() ? Defaults.EmptyBytes : TlsConstants.KeyExpansionLabel;
      Byte[] c = TlsConstants.JoinRandoms(e.ServerRandom, e.ClientRandom);
      try
      {
        if (a.IsAead())
        {
          Byte[] d = e.Prf(o, b, c, 2 * (a.KeyLength() + 4));
          LogBytes("Key Block", d);
          ByteBuffer2 r = new ByteBuffer2(d);
          Byte[] clientKey = r.ReadBytes(a.KeyLength());
          Byte[] serverKey = r.ReadBytes(a.KeyLength());
          Byte[] clientIv = r.ReadBytes(4);
          Byte[] serverIv = r.ReadBytes(4);
          e.SetClientKeys(clientKey, Defaults.EmptyBytes);
          e.SetServerKeys(serverKey, Defaults.EmptyBytes);
          e.SetFixedIvs(clientIv, serverIv);
        }
        else
        {
          Byte[] d = e.Prf(o, b, c, 256);
          LogBytes("Key Block", d);
          ByteBuffer2 r = new ByteBuffer2(d);
          Byte[] clientMac = r.ReadBytes(a.MacLength());
          LogBytes("Client MAC Key", clientMac);
          Byte[] serverMac = r.ReadBytes(a.MacLength());
          LogBytes("Server MAC Key", serverMac);
          Byte[] clientKey = r.ReadBytes(a.KeyLength());
          Byte[] serverKey = r.ReadBytes(a.KeyLength());
          if (a.IsExport())
          {
            c = TlsConstants.JoinRandoms(e.ClientRandom, e.ServerRandom);
            clientKey = e.Prf(clientKey, TlsConstants.ClientWriteKeyLabel, c, a.ExportKeyLength());
            serverKey = e.Prf(serverKey, TlsConstants.ServerWriteKeyLabel, c, a.ExportKeyLength());
            r = new ByteBuffer2(e.Prf(Defaults.EmptyBytes, TlsConstants.IvBlockLabel, c, 2 * a.BlockSize()));
          }
          Byte[] clientIv = r.ReadBytes(a.BlockSize());
          Byte[] serverIv = r.ReadBytes(a.BlockSize());
          LogBytes("Client Encryption Key", clientKey);
          LogBytes("Server Encryption Key", serverKey);
          LogBytes("Client IV", clientIv);
          LogBytes("server IV", serverIv);
          e.SetMacKeys(clientMac, serverMac);
          e.SetClientKeys(clientKey, clientIv);
          e.SetServerKeys(serverKey, serverIv);
        }
      }
      catch (System.Exception evt)
      {
        throw new OAuthException(evt);
      }
    }
    /// <summary>
    /// Validates the peer certificate and its chain, joined as PEM, then lets the host decide.
    /// Checks run in order: validation with revocation settings, then on the client the signature
    /// algorithm list and, unless validationFlags has bit 0x80000000, the host name. Status 280
    /// throws at once. Other failures are reported, may be overridden on the client by
    /// trustedCertificate, and go to ConfirmCertificate. Rejection sends a fatal alert and throws.
    /// </summary>
    private async Task<Boolean> VerifyCertificateAsync(StoredCertificate e, ObjectList o)
    {
      String[] errors = new String[1];
      String[] details = new String[1];
      String chain = "";
      for (Int32 i = 0; i < o.Count; i++)
      {
        chain = chain + StringUtil.GetString(StringUtil.ToPemBytes((Byte[])o[i], "CERTIFICATE")) + "\r\n";
      }
      Int32 revocation = certificateSettings.GetRevocationFlags();
      // The revocation flags are passed to validation and reused below to log a successful
      // OCSP/CRL check.
      UInt32 status = await CertificateHelper.ValidateAsync(e, chain, certificateStore, certificateSettings.RevocationOptions, revocationServer, validationFlags, errors, details, revocation, true, "");
      if (status == TlsConstants.CertificateOk && isClientSide && pendingParams.ChecksSignatureAlgorithms() && !StringUtil.IsBlank(signatureAlgorithms))
      {
        status = CertificateHelper.CheckSignatureAlgorithm(signatureAlgorithms, e, details);
      }
      if (status == TlsConstants.CertificateOk && isClientSide && (validationFlags & 0x80000000L) == 0)
      {
        status = CertificateHelper.CheckHostName(serverName, e, details);
      }
      if (revocation != 0 && status == TlsConstants.CertificateOk)
      {
        LogDebug("OCSP/CRL check OK.", "SSL");
      }
      if (!StringUtil.IsBlank(errors[0]))
      {
        ReportError(280, errors[0]);
      }
      if (status == 280u)
      {
        ReportError(280, details[0]);
        throw new OAuthException(280, details[0]);
      }
      String side = isClientSide ? "Server" : "Client";
      if (status != TlsConstants.CertificateOk)
      {
        String message = "Error verifying " + side + " certificate: " + StringUtil.FormatHex(status, 4, true) + " " + details[0];
        ReportError(280, message);
      }
      if (status != TlsConstants.CertificateOk && isClientSide && trustedCertificate != null)
      {
        Byte[] trusted = trustedCertificate.GetEncodedCertificate();
        if (trusted.Length != 0 && StringUtil.SequenceEquals(trusted, e.GetEncodedCertificate()))
        {
          status = TlsConstants.CertificateOk;
        }
      }
      Boolean accepted = ConfirmCertificate(StringUtil.GetBytes(chain), e, status, details[0]);
      if (!accepted)
      {
        await SendAlertAsync(2, 46);
        LogError(side + " certificate verification failed. Aborting connection...");
        throw new OAuthException(280, side + " certificate verification failed. Connection aborted.");
      }
      return accepted;
    }
    /// <summary>
    /// Builds the ClientHello from pendingParams and the settings, adding each extension only when
    /// it applies. Server name is added when valid, groups and point formats only if an offered
    /// suite needs them, and signature algorithms and ALPN when configured. Renegotiation data is
    /// added when allowed, the keepalive mode when heartbeats are on, and certificate types when
    /// raw keys are enabled, our own type only with a local certificate.
    /// </summary>
    private Byte[] BuildClientHello(Byte[] e)
    {
      HelloMessage o = new HelloMessage(true);
      o.Version = pendingParams.ClientVersion;
      o.Random = pendingParams.ClientRandom;
      o.SessionId = pendingParams.SessionId;
      o.Cookie = e;
      o.CipherSuites = offeredCipherSuites;
      if (ClientHandshake.IsValidServerName(serverName))
      {
        o.SetExtension(0, serverName);
      }
      if (CipherSuiteNames.HasEccSuites(offeredCipherSuites))
      {
        o.SetExtension(10, supportedGroups);
        String a = "";
        for (Int32 b = 0; b < ClientHandshake.EcPointFormats.Length; b++)
        {
          if (a.Length > 0)
          {
            a += ",";
          }
          a += ClientHandshake.EcPointFormats[b].ToString();
        }
        o.SetExtension(11, a);
      }
      if (!StringUtil.IsBlank(signatureAlgorithms))
      {
        o.SetExtension(13, signatureAlgorithms);
      }
      if (!StringUtil.IsBlank(alpnProtocols))
      {
        o.SetExtension(16, alpnProtocols);
      }
      if (allowRenegotiation)
      {
        o.SetExtension(65281, StringUtil.ToHexString(clientVerifyData));
      }
      if (heartbeatEnabled)
      {
        o.SetExtension(15, keepAliveMode.ToString());
      }
      if (certificateSettings.RawPublicKeyEnabled)
      {
        String c = StringUtil.ToHexString(new Byte[] { 2, 0 });
        o.SetExtension(20, c);
        if (GetLocalCertificate() != null)
        {
          o.SetExtension(19, c);
        }
      }
      return o.ToBytes();
    }
    /// <summary>
    /// Makes a fresh 20-byte random cookie on every call and keeps it in helloCookie for
    /// ProcessClientHelloAsync to compare.
    /// </summary>
    private Byte[] BuildHelloVerifyRequest()
    {
      helloCookie = BlockPadding.RandomBytes(20);
      HelloVerifyRequest e = new HelloVerifyRequest();
      e.Cookie = helloCookie;
      return e.ToBytes();
    }
    /// <summary>
    /// Names exactly the selected suite and compression. The keepalive extension is returned only
    /// when the client sent a valid mode. Certificate type extensions are sent only when raw keys
    /// were agreed, and the client one only when clients are authenticated.
    /// </summary>
    private Byte[] BuildServerHello(VersionPolicy e)
    {
      HelloMessage o = new HelloMessage(false);
      o.Version = e.Version;
      o.Random = e.ServerRandom;
      o.SessionId = e.SessionId;
      Int32 a = e.ReadState.Suite.Id();
      o.CipherSuites = new Int32[] { a };
      o.CompressionMethod = (Byte)(e.ReadState.GetCompression() & 255);
      if (CipherSuiteNames.IsEccSuite(a))
      {
        String b = "";
        for (Int32 c = 0; c < ClientHandshake.EcPointFormats.Length; c++)
        {
          if (b.Length > 0)
          {
            b += ",";
          }
          b += ClientHandshake.EcPointFormats[c].ToString();
        }
        o.SetExtension(11, b);
      }
      if (peerKeepAliveMode == KeepAlivePeerAllowed || peerKeepAliveMode == KeepAlivePeerNotAllowed)
      {
        o.SetExtension(15, keepAliveMode.ToString());
        LogDebug("ServerHello, KeepAliveMode:" + keepAliveMode, "Heartbeat");
      }
      if (useRawPublicKey)
      {
        String d = StringUtil.ToHexString(new Byte[] { 2 });
        o.SetExtension(20, d);
        if (authenticateClients)
        {
          o.SetExtension(19, d);
        }
      }
      LogInfo("ServerHello message sent", "SSL");
      return o.ToBytes();
    }
    /// <summary>
    /// Builds our Certificate message, with an empty list when there is no local certificate.
    /// Otherwise the chain is built from localCertificate plus any caCertificates. It is then
    /// checked against the system bundles at the listed paths together with those CA certificates,
    /// where a failure is only reported. An OAuthException while building falls back to the local
    /// certificate alone.
    /// </summary>
    private Byte[] BuildCertificateMessage()
    {
      CertificateMessage e = new CertificateMessage();
      e.RawPublicKey = useRawPublicKey;
      if (localCertificate == null)
      {
        if (pendingParams.IsClient && pendingParams.CertificateRequested)
        {
          LogDebug("Client certificate is not specified.", "SSL");
        }
      }
      else
      {
        StoredCertificate[] o = null;
        try
        {
          ObjectList a = new ObjectList();
          if (!StringUtil.IsBlank(caCertificates))
          {
            PfxBuilder p = new PfxBuilder();
            p.Load(caCertificates);
            ObjectList d = p.GetCertificates();
            for (Int32 i = 0; i < d.Count; i++)
            {
              a.Add(new StoredCertificate(((CertificateHolder)d[i]).GetEncoded()));
            }
          }
          o = localCertificate.BuildChain(a);
          List<StoredCertificate> anchors = new List<StoredCertificate>();
          List<StoredCertificate> system = CertificateHelper.LoadCertificates("/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem", true);
          for (Int32 i = 0; i < system.Count; i++)
          {
            anchors.Add(system[i]);
          }
          for (Int32 i = 0; i < a.Count; i++)
          {
            anchors.Add((StoredCertificate)a[i]);
          }
          List<StoredCertificate> chain = new List<StoredCertificate>();
          for (Int32 i = 0; i < o.Length; i++)
          {
            chain.Add(o[i]);
          }
          if (!CertificateHelper.VerifyChain(chain, anchors))
          {
            ReportError(279, "Could not get certificate chain for our certificate");
          }
          o = chain.ToArray();
        }
        catch (OAuthException)
        {
          ReportError(279, "Could not get certificate chain for our certificate");
          o = new StoredCertificate[] { localCertificate };
        }
        // A chain longer than one is sent without its last element. Leaf, intermediate and root
        // send leaf and intermediate, while a single certificate is sent as is. Entries with empty
        // encodings are skipped.
        for (Int32 i = 0; o != null && i < o.Length; i++)
        {
          if (i == o.Length - 1 && i > 0)
          {
            break;
          }
          Byte[] b = o[i].GetCertificateBytes();
          if (b != null && b.Length != 0)
          {
            e.Certificates.Add(b);
          }
        }
      }
      if (localCertificate != null)
      {
        LogDebug("Certificate sent to peer", "SSL");
      }
      return e.ToBytes();
    }
    /// <summary>
    /// Chooses the encoding by key exchange type, in the same groups ProcessClientKeyExchange uses.
    /// Each builder also computes the master secret, which lets DeriveKeys run right after.
    /// </summary>
    private Byte[] BuildClientKeyExchange()
    {
      Byte[] e = null;
      Int32 o = pendingParams.WriteState.Suite.KeyExchangeType();
      switch (o)
      {
        case 1:
        case 2:
          e = BuildRsaKeyExchange();
          break;
        case 11:
        case 12:
        case 13:
        case 14:
        case 15:
          e = BuildEcdhKeyExchange();
          break;
        default:
          e = BuildDhKeyExchange();
          break;
      }
      DeriveKeys(pendingParams);
      return e;
    }
    /// <summary>
    /// Client side: picks the first algorithm in the server's list that fits our key, signs the
    /// transcript up to and including ClientKeyExchange, and encodes algorithm, length and
    /// signature. Key algorithm ids 1 and 3 each accept a fixed set of values; id 4 needs a
    /// matching curve and value pair. The server's order decides the winner. Without a match, a
    /// fatal alert is sent and 276 thrown.
    /// </summary>
    private async Task<Byte[]> BuildCertificateVerifyAsync()
    {
      Int32 g = -1;
      Int32 j = localCertificate.GetKeyAlgorithmId();
      foreach (Int32 h in pendingParams.SignatureAlgorithms)
      {
        if (j == 1)
        {
          if ((h == 0x804) || (h == 0x805) || (h == 0x806) ||
              (h == 0x401) || (h == 0x501) || (h == 0x601) || (h == 0x201))
          {
            g = h;
            break;
          }
          continue;
        }
        if (j == 3)
        {
          if ((h == 0x403) || (h == 0x503) || (h == 0x603) || (h == 0x203))
          {
            g = h;
            break;
          }
          continue;
        }
        if (j == 4)
        {
          Int32 l = ((EcdsaParams)CertificateHelper.GetPrivateKeyParams(localCertificate)).Curve;
          if ((l == 3) && (h == 0x807))
          {
            g = h;
            break;
          }
          if ((l == 4) && (h == 0x808))
          {
            g = h;
            break;
          }
        }
      }
      if (g == -1)
      {
        await SendAlertAsync(2, 40);
        LogError("No supported SignatureAndHashAlgorithms");
        throw new OAuthException(276,
                       "No supported SignatureAndHashAlgorithms");
      }

      ByteBuffer2 f = new ByteBuffer2();
      Byte[] d = null;
      try
      {
        Byte[] i = handshakeMessages.ToArray();
        LogBytes("Calc certificate verify, hsMessages:", i);
        String a = TlsConstants.SignatureHashName(g);
        Boolean p = ((g == 0x804) || (g == 0x805) || (g == 0x806));
        d = pendingParams.Sign(i, a, p);
        LogBytes("Calc certificate verify, signature:", d);
      }
      catch (System.Exception h)
      {
        throw new OAuthException(h);
      }

      f.WriteUInt16(g); // Signature Algorithm
      f.WriteUInt16(d.Length);
      f.Write(d);
      return f.ToArray();
    }
    /// <summary>
    /// Builds our ChangeCipherSpec record and switches the write side. The session is stored for
    /// resumption, in cachedSession on the client and in the session cache on the server. The
    /// pending write state then becomes current and active, and writing moves to the next epoch at
    /// sequence 0. The returned record keeps the old epoch and is therefore sent in clear.
    /// </summary>
    private DtlsRecord CreateChangeCipherSpecRecord()
    {
      DtlsRecord e = new DtlsRecord(ContentChangeCipherSpec, writeEpoch, writeSequence, new Byte[] { 1 });
      if (isClientSide)
      {
        cachedSession = new ChangeCipherSpecMessage(pendingParams.SessionId, pendingParams.MasterSecret);
        cachedSession.SetServerName(serverName);
      }
      else
      {
        AddToSessionCache(new ChangeCipherSpecMessage(pendingParams.SessionId, pendingParams.MasterSecret));
      }
      // The server, and a client without current parameters, take pendingParams as currentParams
      // outright. A client that already has parameters keeps its object and swaps in only the
      // write state.
      if (!isClientSide || currentParams == null)
      {
        currentParams = pendingParams;
      }
      currentParams.WriteState = pendingParams.WriteState;
      currentParams.WriteState.Activate();
      writeEpoch++;
      writeSequence = 0;
      LogInfo("ChangeCipherSpec message sent. Switching write context", "SSL");
      return e;
    }
    /// <summary>
    /// Computes our verify data with our side's label over the whole transcript so far. It is also
    /// stored in clientVerifyData, on the server as well, for the renegotiation extension of a
    /// later ClientHello.
    /// </summary>
    private Byte[] BuildFinished(VersionPolicy e)
    {
      Byte[] o = e.GetFinishedLabel(true);
      ByteBuffer2 b = new ByteBuffer2();
      Byte[] a = ComputeVerifyData(e, o, true);
      b.Write(a);
      clientVerifyData = StringUtil.CopyBytes(a);
      LogInfo("Finished message sent", "SSL");
      return b.ToArray();
    }
    /// <summary>
    /// Server side: generates ephemeral key material for the selected suite and, unless the suite
    /// is anonymous, signs it over both randoms and the parameters. Key exchange types without a
    /// case here return an empty array, which tells ReceiveFlightAsync to leave the message out.
    /// </summary>
    private Byte[] BuildServerKeyExchange()
    {
      ServerKeyExchangeMessage e = new ServerKeyExchangeMessage(pendingParams.ReadState.Suite.KeyExchangeType());
      Boolean o = pendingParams.ReadState.Suite.IsAnonymous();
      Boolean a = pendingParams.ReadState.Suite.IsRsaSigned();
      switch (pendingParams.ReadState.Suite.KeyExchangeType())
      {
        case 2:
          if (pendingParams.UsesTemporaryRsa())
          {
            try
            {
              System.Security.Cryptography.RSAParameters r = VersionPolicy.GenerateRsaParameters();
              pendingParams.SetRsaParameters(r);
              e.Modulus = r.Modulus;
              e.Exponent = r.Exponent;
            }
            catch (System.Exception c)
            {
              throw new OAuthException(c);
            }
            String h = a ? "MD5SHA1" : "SHA1";
            String s = "sha1";
            // For RSA-signed suites, PrfHash 1 selects sha256 and 2 selects sha384; otherwise the
            // scheme stays sha1, with MD5SHA1 as the RSA-signed default hash name.
            if (a && pendingParams.PrfHash == 1)
            {
              s = "sha256";
              h = "SHA256";
            }
            if (a && pendingParams.PrfHash == 2)
            {
              s = "sha384";
              h = "SHA384";
            }
            Byte[] b = ClientHandshake.GetSignatureScheme(s + (a ? "-rsa" : "-dsa"));
            e.SignatureAlgorithm = StringUtil.ToUInt16(b);
            e.Signature = SignKeyExchange(e.GetSignedData(), h);
            LogDebug("ServerKeyExchange message with ephemeral RSA keys sent", "SSL");
          }
          break;
        case 5:
        case 6:
        case 7:
        case 8:
        case 9:
        case 10:
          SupportedGroup d = SupportedGroup.CreateDh();
          try
          {
            d.Generate(pendingParams.ReadState.Suite.IsExport(), dhKeySize, false);
          }
          catch (System.Exception c)
          {
            throw new OAuthException(c);
          }
          e.DhPrime = VersionPolicy.TrimLeadingZeros(d.GetPrime());
          e.DhGenerator = d.GetGenerator();
          e.DhPublicKey = VersionPolicy.TrimLeadingZeros(d.GetPublicKey());
          if (!o)
          {
            String h = a ? "MD5SHA1" : "SHA1";
            String s = "sha1";
            if (a && pendingParams.PrfHash == 1)
            {
              s = "sha256";
              h = "SHA256";
            }
            if (a && pendingParams.PrfHash == 2)
            {
              s = "sha384";
              h = "SHA384";
            }
            e.SignatureAlgorithm = StringUtil.ToUInt16(ClientHandshake.GetSignatureScheme(s + (a ? "-rsa" : "-dsa")));
            e.Signature = SignKeyExchange(e.GetSignedData(), h);
          }
          pendingParams.KeyExchange = d;
          LogDebug("ServerKeyExchange message with Diffie-Hellman keys sent", "SSL");
          break;
        case 11:
        case 12:
        case 15:
          EcParameters k = (EcParameters)(object)pendingParams.KeyExchange;
          try
          {
            k.GenerateKey();
          }
          catch (System.Exception c)
          {
            throw new OAuthException(c);
          }
          e.CurveType = 3;
          e.NamedCurve = k.GetCurveId();
          e.PublicKey = k.GetPublicKey();
          if (!o)
          {
            String s;
            Int32 hashId;
            // The algorithm value has the hash id in the high byte and the signature id in the low
            // byte. PrfHash 1 with key exchange type 11 gives 4 << 8 | 3 = 1027; PrfHash 0 with
            // type 12 gives 2 << 8 | 1 = 513.
            if (pendingParams.PrfHash == 1)
            {
              hashId = 4;
              s = "sha256";
            }
            else if (pendingParams.PrfHash == 2)
            {
              hashId = 5;
              s = "sha384";
            }
            else
            {
              hashId = 2;
              s = "sha1";
            }
            Int32 signatureId;
            if (pendingParams.ReadState.Suite.KeyExchangeType() == 11)
            {
              signatureId = 3;
            }
            else
            {
              signatureId = 1;
            }
            e.SignatureAlgorithm = hashId << 8 | signatureId;
            e.Signature = SignKeyExchange(e.GetSignedData(), s);
          }
          LogDebug("ServerKeyExchange message with Elliptic Curve Diffie-Hellman keys sent", "SSL");
          break;
        default:
          return Defaults.EmptyBytes;
      }
      return e.ToBytes();
    }
    /// <summary>
    /// Fixed request with two certificate types and eleven signature algorithm values, in that
    /// order. The first three are the values that set the extra Verify flag in
    /// ProcessCertificateVerify. Any text the message writes into BodyBuilder is logged.
    /// </summary>
    private Byte[] BuildCertificateRequest()
    {
      CertificateRequestMessage o = new CertificateRequestMessage();
      o.CertificateTypes = new Int32[2];
      o.CertificateTypes[0] = 1;
      o.CertificateTypes[1] = 64;
      o.SignatureAlgorithms = new Int32[11];
      o.SignatureAlgorithms[0] = 2052;
      o.SignatureAlgorithms[1] = 2053;
      o.SignatureAlgorithms[2] = 2054;
      o.SignatureAlgorithms[3] = 1025;
      o.SignatureAlgorithms[4] = 1281;
      o.SignatureAlgorithms[5] = 1537;
      o.SignatureAlgorithms[6] = 513;
      o.SignatureAlgorithms[7] = 1027;
      o.SignatureAlgorithms[8] = 1283;
      o.SignatureAlgorithms[9] = 1539;
      o.SignatureAlgorithms[10] = 515;
      BodyBuilder e = new BodyBuilder();
      Byte[] a = o.ToBytes(e);
      if (e.Length() > 0)
      {
        LogInfo(e.GetText(), "SSL");
      }
      return a;
    }
    /// <summary>
    /// Creates a 48-byte random pre-master secret with ClientVersion in its first two bytes, 0xFE
    /// and 0xFD for -259. The master secret is derived before encryption, the secret is sent
    /// RSA-encrypted after a two-byte length, and it is zeroed afterwards.
    /// </summary>
    private Byte[] BuildRsaKeyExchange()
    {
      Byte[] e = BlockPadding.RandomBytes(48);
      e[0] = (Byte)(pendingParams.ClientVersion >> 8);
      e[1] = (Byte)(pendingParams.ClientVersion & 255);
      ComputeMasterSecret(e);
      ByteBuffer2 o = new ByteBuffer2();
      try
      {
        Byte[] a = pendingParams.RsaEncrypt(e);
        o.WriteUInt16(a.Length);
        o.Write(a);
      }
      catch (System.Exception b)
      {
        throw new OAuthException(b);
      }
      LogDebug("ClientKeyExchange message with encrypted pre-master-secret sent", "SSL");
      Wipe(e);
      return o.ToArray();
    }
    /// <summary>
    /// Generates our key pair on the group set during the hello phase or ServerKeyExchange and
    /// sends the public key after a one-byte length. The shared secret is computed at once and
    /// turned into the master secret.
    /// </summary>
    private Byte[] BuildEcdhKeyExchange()
    {
      try
      {
        pendingParams.KeyExchange.GenerateKeyPair();
        Byte[] e = pendingParams.KeyExchange.GetPublicKey();
        Int32 o = e.Length;
        ByteBuffer2 c = new ByteBuffer2();
        c.WriteByte(o);
        c.Write(e);
        LogDebug("ClientKeyExchange message with Elliptic Curve Diffie-Hellman public key sent", "SSL");
        Byte[] a = pendingParams.KeyExchange.ComputeSecret();
        ComputeMasterSecret(a);
        Wipe(a);
        return c.ToArray();
      }
      catch (System.Exception d)
      {
        throw new OAuthException(d);
      }
    }
    /// <summary>
    /// Sends our DH public value after a two-byte length. An odd-length value loses its first byte,
    /// so 257 bytes go out as length 256 with bytes 1 to 256. Leading zeros are trimmed from the
    /// shared secret before the master secret, as on the server side.
    /// </summary>
    private Byte[] BuildDhKeyExchange()
    {
      try
      {
        pendingParams.KeyExchange.GenerateKeyPair();
        Byte[] e = pendingParams.KeyExchange.GetPublicValue();
        ByteBuffer2 o = new ByteBuffer2();
        if ((e.Length & 1) != 0)
        {
          o.WriteUInt16(e.Length - 1);
          o.WriteRange(e, 1, e.Length - 1);
        }
        else
        {
          o.WriteUInt16(e.Length);
          o.Write(e);
        }
        LogDebug("ClientKeyExchange message with Diffie-Hellman public key sent", "SSL");
        Byte[] a = pendingParams.KeyExchange.ComputeSecret();
        ComputeMasterSecret(VersionPolicy.TrimLeadingZeros(a));
        Wipe(a);
        return o.ToArray();
      }
      catch (System.Exception c)
      {
        throw new OAuthException(c);
      }
    }
    /// <summary>
    /// Sends a two-byte alert, level then description, in the current write epoch; it is encrypted
    /// once keys are active and never saved for retransmission. Callers pass level 2 for failures
    /// and level 1 only for close_notify.
    /// </summary>
    private async Task SendAlertAsync(Int32 e, Int32 o)
    {
      ByteBuffer2 a = new ByteBuffer2(2);
      a.WriteByte(e);
      a.WriteByte(o);
      DtlsRecord g = new DtlsRecord(ContentAlert, writeEpoch, writeSequence++, a.ToArray());
      await SendRecordAsync(g, false);
    }
    /// <summary>
    /// Handles the peer's keepalive extension value. An empty value means absent, and with
    /// heartbeats disabled the value is only logged. Otherwise it must parse to 1 or 2; anything
    /// else, including text that fails to parse and stays 0, sends a fatal alert and fails the
    /// handshake.
    /// </summary>
    private async Task ProcessKeepAliveModeAsync(String e)
    {
      if (e.Length > 0)
      {
        LogDebug("Peer KeepAlive Mode: " + e, "Heartbeat");
        if (heartbeatEnabled)
        {
          Int32 a = 0;
          try
          {
            a = Int32.Parse(e);
          }
          catch (System.Exception) { };
          if ((a == KeepAlivePeerAllowed) || (a == KeepAlivePeerNotAllowed))
          {
            peerKeepAliveMode = a;
          }
          else
          {
            await SendAlertAsync(2, 47);
            throw new OAuthException("Heartbeat Mode illegal: " + a);
          }
        }
      }
    }
    /// <summary>
    /// Sends a heartbeat request in the current epoch; CheckTimersAsync stamps lastHeartbeatSent
    /// after it returns.
    /// </summary>
    private async Task SendHeartbeatRequestAsync()
    {
      HeartbeatMessage a = new HeartbeatMessage();
      a.Type = HeartbeatRequest;
      DtlsRecord e = new DtlsRecord(ContentHeartbeat, writeEpoch, writeSequence++, a.ToBytes());
      await SendRecordAsync(e, false);
    }
    private async Task SendHeartbeatResponseAsync(Byte[] e)
    {
      HeartbeatMessage a = new HeartbeatMessage();
      a.Type = HeartbeatResponse;
      a.Payload = e;
      DtlsRecord g = new DtlsRecord(ContentHeartbeat, writeEpoch, writeSequence++, a.ToBytes());
      await SendRecordAsync(g, false);
    }
    /// <summary>
    /// Decrypts a heartbeat record. A request is answered with its payload echoed, only when our
    /// keepAliveMode is KeepAlivePeerAllowed. Any other type counts as a response and clears the
    /// keepalive times, so CheckTimersAsync starts over at the next idle period.
    /// </summary>
    private async Task ProcessHeartbeatAsync(DtlsRecord e)
    {
      Byte[] j = e.ToBytes();
      Byte[] n = null;
      try
      {
        DtlsRecord a = await DecryptRecordAsync(e);
        e = a;
        n = e.ToBytes();
      }
      catch (System.Exception b)
      {
        throw new OAuthException(ErrorDiscard, "Cannot decrypt received Heartbeat records: " + OAuthException.Describe(b));
      }
      LogRecord(n, j, false);

      HeartbeatMessage h = new HeartbeatMessage();
      h.Parse(e.Fragment);
      if (h.Type == HeartbeatRequest)
      {
        if (keepAliveMode == KeepAlivePeerAllowed)
        {
          await SendHeartbeatResponseAsync(h.Payload);
        }
      }
      else
      {
        // Heartbeat response
        lastHeartbeatSent = 0;
        keepAliveStarted = 0;
      }
    }
    /// <summary>
    /// Enables raw public keys when the settings allow them and either hex-encoded type list from
    /// the peer contains 2. The flag is only ever set here; ResetSession clears it.
    /// </summary>
    private void ProcessCertificateTypes(String e, String o)
    {
      if (!certificateSettings.RawPublicKeyEnabled)
      {
        return;
      }
      Byte[] a = StringUtil.FromHexString(e);
      foreach (Byte b in StringUtil.FromHexString(o))
      {
        if (b == 2)
        {
          useRawPublicKey = true;
          break;
        }
      }
      for (Int32 d = 0; d < a.Length && !useRawPublicKey; d++)
      {
        if (a[d] == 2)
        {
          useRawPublicKey = true;
          break;
        }
      }
      if (useRawPublicKey)
      {
        LogInfo("Use Raw Public Key", "Info");
      }
    }
    /// <summary>
    /// Best effort: send failures are swallowed so shutdown and close handling can finish.
    /// </summary>
    private async Task SendCloseNotifyAsync()
    {
      try
      {
        await SendAlertAsync(1, 0);
      }
      catch (System.Exception) { };
    }
    private AlertMessage ParseAlert(Byte[] e)
    {
      AlertMessage a = new AlertMessage();
      a.Parse(e);
      return a;
    }
    public Boolean IsHandshakeInProgress() { return state == StateNegotiating; }
    public Boolean IsHandshakeDone() { return state == StateEstablished; }
    /// <summary>
    /// Makes new parameters: version -259, our certificate, and the session id, peer certificate
    /// and master secret of currentParams if present. A valid cachedSession for the same server
    /// name overrides the id and master secret when reuseSessions is set. The 32-byte random is 4
    /// bytes of Clock.Now() / 1000 then 28 random bytes, stored by isClientSide, so the side must
    /// be set first.
    /// </summary>
    private VersionPolicy CreateParams()
    {
      VersionPolicy d = new VersionPolicy();
      d.IsClient = isClientSide;
      d.Version = -259;
      d.LocalCertificate = localCertificate;
      if (currentParams != null)
      {
        d.SessionId = currentParams.SessionId;
        d.PeerCertificate = currentParams.PeerCertificate;
        d.MasterSecret = currentParams.MasterSecret;
      }
      if (cachedSession != null)
      {
        if (cachedSession.IsValid())
        {
          if (reuseSessions && cachedSession.MatchesServer(serverName))
          {
            d.SessionId = cachedSession.GetSessionId();
            d.MasterSecret = cachedSession.GetMasterSecret();
          }
        }
      }

      ByteBuffer2 a = new ByteBuffer2();
      a.WriteUInt32(Clock.Now() / 1000);
      a.WriteRandom(28);
      if (isClientSide)
      {
        d.ClientRandom = a.ToArray();
      }
      else
      {
        d.ServerRandom = a.ToArray();
      }
      return d;
    }
    private void AppendMac(Byte[] e, ByteBuffer2 o, Int64 g, Byte h)
    {
      Byte[] d =
            ComputeMac(currentParams.WriteState, e, 0, e.Length, g, h);
      o.Write(d);
    }
    /// <summary>
    /// MAC input: the 8-byte epoch and sequence, the content type, the 2-byte version of
    /// currentParams, the 2-byte length h, then h bytes of o from offset g; that is 13 + h bytes,
    /// hence the buffer size. AppendMac covers the whole fragment, and DecryptRecordAsync the span
    /// between explicit IV and MAC, so both sides build the same bytes.
    /// </summary>
    private Byte[] ComputeMac(CipherState e, Byte[] o, Int32 g, Int32 h,
                     Int64 f, Byte d)
    {
      ByteBuffer2 k = new ByteBuffer2((13) + h);
      k.WriteUInt64(f);
      k.WriteOctet(d);
      k.WriteInt16(currentParams.Version);
      k.WriteUInt16(h);
      k.WriteRange(o, g, h);
      try
      {
        return e.Suite.ComputeMac(k.ToArray());
      }
      catch (System.Exception j)
      {
        throw new OAuthException(j);
      }
    }
    /// <summary>
    /// The signed data is client random, server random, then the parameters. A false result throws
    /// 276, and errors from the check are wrapped.
    /// </summary>
    private void VerifyKeyExchangeSignature(Byte[] e, Byte[] o, String f, Boolean g)
    {
      Boolean h = true;
      try
      {
        Byte[] a = TlsConstants.ConcatBytes(pendingParams.ClientRandom, pendingParams.ServerRandom, e);
        h = pendingParams.Verify(a, o, f, g);
      }
      catch (System.Exception i)
      {
        throw new OAuthException(i);
      }
      if (h == false)
      {
        throw new OAuthException(276,
                       "Failed to verify key exchange signature");
      }
    }
    /// <summary>
    /// Hashes the transcript with e's hash and runs the PRF of currentParams with e's master secret
    /// and label o, producing VerifyDataLength bytes for the suite. The write-state suite is used,
    /// or the read-state one if it is not set.
    /// </summary>
    private Byte[] ComputeVerifyData(VersionPolicy e, Byte[] o, Boolean g)
    {
      try
      {
        Byte[] f = e.MasterSecret;
        Byte[] a = handshakeMessages.ToArray();
        LogBytes("masterSecret", f);
        LogBytes("data for hsMessages", a);
        Byte[] h = e.HashMessages(a);
        CipherSuiteNames b = e.WriteState.Suite;
        if (b == null)
        {
          b = e.ReadState.Suite;
        }
        return currentParams.Prf(f, o, h, b.VerifyDataLength());
      }
      catch (System.Exception d)
      {
        throw new OAuthException(d);
      }
    }
    /// <summary>
    /// Derives the 48-byte master secret from pre-master secret e, seeded with the label, client
    /// random and server random; both randoms must already be in pendingParams. When keyLogFile is
    /// set, a line with the client random and master secret is appended.
    /// </summary>
    private void ComputeMasterSecret(Byte[] e)
    {
      LogBytes("pre-master-secret", e);
      Byte[] f = TlsConstants.MasterSecretLabel;
      Byte[] o = pendingParams.ClientRandom;
      LogBytes("client-random", o);
      Byte[] g = pendingParams.ServerRandom;
      LogBytes("server-random", g);
      Byte[] h = TlsConstants.ConcatBytes(f, o, g);
      try
      {
        pendingParams.MasterSecret = pendingParams.DeriveMasterSecret(e, h, 48);
      }
      catch (System.Exception a)
      {
        throw new OAuthException(a);
      }
      if (keyLogFile.Length > 0) { WriteKeyLog("CLIENT_RANDOM", pendingParams.ClientRandom, pendingParams.MasterSecret); }
      LogBytes("master-secret", pendingParams.MasterSecret);
      LogDebug("Master Secret Key generated", "SSL");
    }
    /// <summary>
    /// Signs client random, server random and the parameters, the same layout
    /// VerifyKeyExchangeSignature checks.
    /// </summary>
    private Byte[] SignKeyExchange(Byte[] e, String o)
    {
      Byte[] h = TlsConstants.ConcatBytes(pendingParams.ClientRandom, pendingParams.ServerRandom, e);
      try
      {
        return pendingParams.Sign(h, o, false);
      }
      catch (System.Exception g)
      {
        throw new OAuthException(g);
      }
    }
    /// <summary>
    /// Always throws 276 after logging, so a call ends the handshake.
    /// </summary>
    private void UnexpectedMessage(String e)
    {
      LogError("Unexpected " + e +
                      " message received from peer. Aborting.");
      throw new OAuthException(276, e);
    }
    /// <summary>
    /// Overwrites the array in place with zeros.
    /// </summary>
    private void Wipe(Byte[] e)
    {
      for (Int32 o = 0; o < e.Length; o++)
      {
        e[o] = 0;
      }
    }
    private void AddToSessionCache(ChangeCipherSpecMessage e)
    {
      if (sessionCache != null)
      {
        sessionCache.Add(e);
      }
    }
    private ChangeCipherSpecMessage FindCachedSession(Byte[] e)
    {
      if (sessionCache != null)
      {
        return sessionCache.Find(e);
      }
      return null;
    }
    private Byte[] NewSessionId() { return BlockPadding.RandomBytes(32); }
    /// <summary>
    /// Only logs the code and text at error level; it neither throws nor stops the handshake.
    /// </summary>
    internal void ReportError(Int32 e, String o)
    {
      LogError("Error code: " + e + ", Description: " + o);
    }
    internal void LogError(String e)
    {
      Log(1, e, "Error");
    }
    internal void LogInfo(String e, String o)
    {
      Log(1, e, o);
    }
    internal void LogDebug(String e, String o)
    {
      Log(2, e, o);
    }
    internal void LogVerbose(String e, String o)
    {
      RaiseLogEvent(3, e, o);
    }
    /// <summary>
    /// Messages of category SSL always reach the SSL log event, whatever their level; the level
    /// filter then drops anything above logLevel. LogVerbose bypasses this filter.
    /// </summary>
    internal void Log(Int32 e, String o, String g)
    {
      if (g.Equals("SSL"))
      {
        RaiseSslLogEvent(o);
      }
      if (e > logLevel)
      {
        return;
      }
      RaiseLogEvent(e, o, g);
    }
    internal void LogDebugIfEnabled(String e)
    {
      if (!debugLogging)
      {
        return;
      }
      LogVerbose("==" + e, "Info");
    }
    /// <summary>
    /// Hex dump that runs only with debugLogging. Each line holds 16 bytes as two hex digits and a
    /// space, then four spaces and the same bytes as text, with bytes outside 32 to 126 shown as
    /// dots. A last partial line is padded with three spaces per missing byte, so 20 bytes give one
    /// full line and one with 4 bytes and 36 spaces.
    /// </summary>
    internal void LogBytes(String e, Byte[] o)
    {
      if (!debugLogging)
      {
        return;
      }
      String a = "==" + e + "==(" + o.Length + " bytes)\r\n";
      String h = "0123456789ABCDEF";
      String g = "";
      for (Int32 f = 0; f < o.Length; f++)
      {
        a += h[(o[f] & 255) >> 4].ToString() + h[o[f] & 0x0F].ToString() + " ";
        if ((o[f] < 32) || (o[f] > 126))
        {
          g = g + ".";
        }
        else
        {
          g = g + ((Char)o[f]);
        }
        if ((f + 1) % 16 == 0)
        {
          a += "    " + g + NewLine;
          g = "";
        }
      }

      if (g.Length > 0)
      {
        for (Int32 d = 0; d < 16 - g.Length; d++)
        {
          a += "   ";
        }
        a += "    " + g;
      }
      LogVerbose(a, "Info");
    }
    /// <summary>
    /// Runs only with logRecords set or logLevel of at least 3. e is the plaintext record and o its
    /// protected form, empty when there is none. Byte 0 is the content type, and byte 13, the first
    /// byte after the 13-byte header, names the handshake or heartbeat message. The output gives
    /// the protected length when there is one, then the protected hex, then the plaintext hex.
    /// </summary>
    internal void LogRecord(Byte[] e, Byte[] o, Boolean g)
    {
      if ((!logRecords) && (logLevel < 3))
      {
        return;
      }
      BodyBuilder a = new BodyBuilder();
      BodyBuilder c = new BodyBuilder();
      Int32 f = e[0];
      if (f == ContentHandshake)
      {
        Int32 d = e[13];

        switch (d)
        {
          case MessageClientHello:
            c.Append("Handshake Protocol: Client Hello");
            break;
          case MessageServerHello:
            c.Append("Handshake Protocol: Server Hello");
            break;
          case MessageHelloVerifyRequest:
            c.Append("Handshake Protocol: Hello Verify Request");
            break;
          case MessageCertificate:
            c.Append("Handshake Protocol: Certificate");
            break;
          case MessageServerKeyExchange:
            c.Append("Handshake Protocol: Server Key Exchange");
            break;
          case MessageCertificateRequest:
            c.Append("Handshake Protocol: Certificate Request");
            break;
          case MessageCertificateVerify:
            c.Append("Handshake Protocol: Certificate Verify");
            break;
          case MessageServerHelloDone:
            c.Append("Handshake Protocol: Server Hello Done");
            break;
          case MessageClientKeyExchange:
            c.Append("Handshake Protocol: Client Key Exchange");
            break;
          case MessageFinished:
            c.Append("Handshake Protocol: Finished");
            break;
          case MessageHelloRequest:
            c.Append("Handshake Protocol: Hello Request");
            break;
          case MessageNewSessionTicket:
            c.Append("Handshake Protocol: New Session Ticket");
            break;
          default:
            c.AppendFormat("Handshake Protocol: Unknown (%d)", d);
            break;
        }
      }
      else
      {
        if (f == ContentChangeCipherSpec)
        {
          c.Append("ChangeCipherSpecProtocol: ChangeCipherSpec");
        }
        else
        {
          if (f == ContentAlert)
          {
            c.Append("Alert");
          }
          else
          {
            if (f == ContentApplicationData)
            {
              c.Append("Application Data Protocol: Application Data");
            }
            else
            {
              if (f == ContentHeartbeat)
              {
                Int32 j = e[13];

                switch (j)
                {
                  case 1:
                    c.Append("Heartbeat Protocol: Heartbeat request");
                    break;
                  case 2:
                    c.Append("Heartbeat Protocol: Heartbeat response");
                    break;
                  default:
                    c.AppendFormat("Heartbeat Protocol: Unknown (%d)", j);
                    break;
                }
              }
              else
              {
                c.AppendFormat("Unknown SSL Content Type (%d)", f);
              }
            }
          }
        }
      }
      a.AppendFormat("[DTLS] %s %s (%d bytes)\r\n", (g ? "Outgoing" : "Incoming"),
            c.GetText(), o.Length == 0 ? e.Length : o.Length);
      if (o.Length != 0)
      {
        a.AppendHex(o);
        a.AppendFormatted("\r\n-----Decrypted (%d bytes)-----\r\n", e.Length);
      }
      a.AppendHex(e);
      LogVerbose(a.GetText(), "SSL");
    }
    /// <summary>
    /// Appends one line of label, hex client random and hex secret, creating the file first if
    /// needed. FileShare.ReadWrite lets other handles keep reading and writing the file meanwhile.
    /// </summary>
    private void WriteKeyLog(String e, Byte[] o, Byte[] g)
    {
      if (!System.IO.File.Exists(keyLogFile))
      {
        System.IO.File.Create(keyLogFile).Close();
      }
      System.IO.FileStream h = System.IO.File.Open(keyLogFile, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
      Byte[] a = StringUtil.GetBytes(e + " " + StringUtil.ToHexString(o) + " " + StringUtil.ToHexString(g) + "\n");
      h.Write(a, 0, a.Length);
      h.Close();
    }
    /// <summary>
    /// With an events object, the handler receives the chain, both names, and a message prefixed
    /// with the hex status on failure. It may change accept[0], which starts as whether the status
    /// was OK, and its final value is the answer. Without events only an OK status is accepted.
    /// </summary>
    private Boolean ConfirmCertificate(Byte[] e, StoredCertificate o, UInt32 g, String h)
    {
      if (events != null)
      {
        Boolean[] accept = new[] { (g == TlsConstants.CertificateOk) };
        if (g != TlsConstants.CertificateOk)
        {
          h = "[" + StringUtil.ToHex((Int32)g) + "] " + h;
        }
        events.RaiseCertificateEvent(e, o.GetDistinguishedName(), o.GetFormattedDistinguishedName(), h, accept);
        return accept[0];
      }
      return g == TlsConstants.CertificateOk;
    }
    /// <summary>
    /// These ISessionEvents members forward to the events object and do nothing when it is null.
    /// </summary>
    public void RaiseHandshakeEvent(Int32 e, String o)
    {
      if (events != null)
      {
        events.RaiseHandshakeEvent(e, o);
      }
    }
    public async Task RaiseDisconnectedAsync(Int32 e, String o)
    {
      if (events != null)
      {
        await events.RaiseDisconnectedAsync(e, o);
      }
    }
    /// <summary>
    /// With no events object, outgoing datagrams, including every flight and alert, are dropped
    /// silently.
    /// </summary>
    public async Task SendDatagramAsync(Byte[] e)
    {
      if (events != null)
      {
        await events.SendDatagramAsync(e);
      }
    }
    public async Task RaiseDataInAsync(Byte[] e)
    {
      if (events != null)
      {
        await events.RaiseDataInAsync(e);
      }
    }
    /// <summary>
    /// With no events object this returns at once, so ReceiveRecordAsync only keeps checking its
    /// queue until the deadline.
    /// </summary>
    public async Task WaitForDataAsync()
    {
      if (events != null)
      {
        await events.WaitForDataAsync();
      }
    }
    public void RaiseCertificateEvent(Byte[] e, String o, String g, String h, Boolean[] i)
    {
      if (events != null)
      {
        events.RaiseCertificateEvent(e, o, g, h, i);
      }
    }
    public void RaiseLogEvent(Int32 e, String o, String g)
    {
      if (events != null)
      {
        events.RaiseLogEvent(e, o, g);
      }
    }
    public void RaiseSslLogEvent(String e)
    {
      if (events != null)
      {
        events.RaiseSslLogEvent(e);
      }
    }
  }
}
