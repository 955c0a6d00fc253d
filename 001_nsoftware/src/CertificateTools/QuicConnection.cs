/*
 * Runs the client side of a QUIC connection over the UDP transport inherited from DataConnection.
 * Public calls such as Connect, BeginSend, CloseStream and Disconnect store their arguments in
 * fields and go through RunAction, which works under syncRoot and pumps DoEvents until the
 * operation completes or times out. Incoming datagrams enter through OnDataIn, are parsed with the
 * TLS session's keys and dispatched frame by frame in ProcessPacket to the stream manager, loss
 * detector, flow controllers and TLS. A background sender thread repeats SenderLoop: it queues
 * blocked-frame notices and ACKs, checks the loss timer and sends at most one queued or newly
 * built packet per pass. Initialize must run before each connection attempt because it rebuilds
 * every per-connection helper and empties the shared queues.
 */
using System;
using System.Collections;
using System.Threading;
using Asn1Support;

namespace CertificateTools
{
    /// <summary>
    /// Holds all per-connection state; caller threads and the sender thread both read and change
    /// it, and they coordinate through the inherited syncRoot lock.
    /// </summary>
    internal class QuicConnection : DataConnection
    {
        /// <summary>
        /// Converts second-valued settings (ConnectionTimeout, Timeout, MaxCloseDelay) into the
        /// millisecond values returned by ArrayUtil.CurrentTimeMillis.
        /// </summary>
        public const int MillisPerSecond = 1000;
        /// <summary>
        /// Local error codes passed to CloseWithError, RaiseError and NativeException:
        /// ErrorIdleTimeout comes from CheckIdle, ErrorNotConnected from sends before the
        /// connection is up, and ErrorUnsupported from unhandled frames and versions.
        /// </summary>
        public const int ErrorProtocolViolation = 1001;
        public const int ErrorRetryDuplicate = 1002;
        public const int ErrorFrameEncoding = 1003;
        public const int ErrorFlowControl = 1004;
        public const int ErrorIdleTimeout = 1005;
        public const int ErrorNotConnected = 1006;
        public const int ErrorUnsupported = 1999;
        /// <summary>
        /// Code meaning "no room right now". SendBlocking answers it by waiting for
        /// stream.CanWrite, and SendPacket answers it by clearing canSend until OnReadyToSend sets
        /// it again.
        /// </summary>
        public const int ErrorWouldBlock = 135;
        /// <summary>
        /// Upper bound for application packets and the size that Initial and Handshake packets are
        /// padded to; every PaddingFrame length is this value minus the other frames' lengths.
        /// </summary>
        public const int MaxPacketSize = 1200;
        /// <summary>
        /// Public because Connect compares the shared state field against it to decide whether to
        /// run the connect action a second time.
        /// </summary>
        public const int StateVersionNegotiation = 8;
        /// <summary>
        /// Packet number space indexes; they are compared with Packet.GetPacketType() and passed to
        /// the loss detector, the receive manager and DiscardKeys.
        /// </summary>
        public const int SpaceInitial = 0;
        public const int SpaceHandshake = 1;
        public const int SpaceApplication = 2;
        /// <summary>
        /// Levels passed to OnKeyAvailable; only the Handshake and Application levels trigger
        /// replay of cached datagrams.
        /// </summary>
        public const int KeyLevelInitial = 0;
        public const int KeyLevelHandshake = 1;
        public const int KeyLevelApplication = 2;
        public const int KeyLevelZeroRtt = 3;
        /// <summary>
        /// The version field starts at 1 and is placed into every long-header packet;
        /// GetVersionNumber returns it truncated to int.
        /// </summary>
        public const long DefaultVersion = 1;
        public const long QuicVersion1 = 1798521807;
        /// <summary>
        /// Values for probeRequest, which RequestSend sets and SenderLoop consumes once per pass
        /// before resetting it to ProbeNone.
        /// </summary>
        private const int ProbeNone = 0;
        private const int ProbeInitial = 1;
        private const int ProbeHandshake = 2;
        private const int ProbeApplication = 3;
        /// <summary>
        /// Values of the state field. StopSenderThread sets StateIdle, which is also the condition
        /// that ends SenderLoop, and only StateConnected makes IsConnected true.
        /// </summary>
        private const int StateIdle = 0;
        private const int StateInitial = 1;
        private const int StateRetry = 2;
        private const int StateHandshake = 3;
        private const int StateConnected = 4;
        private const int StateClosing = 5;
        private const int StateClosed = 7;
        /// <summary>
        /// Values compared with Packet.ReadPacketType in OnDataIn to decide whether a datagram must
        /// be cached until its keys exist.
        /// </summary>
        private const int HandshakePacketType = 224;
        private const int OneRttPacketType = 64;
        /// <summary>
        /// Builds the ClientHello, holds the keys used to parse and write packets, and parses the
        /// peer's transport parameters; Initialize resets it rather than replacing it.
        /// </summary>
        private TlsSession tls;
        /// <summary>
        /// Null until the peer's Handshake CRYPTO data is processed; CloseConnection falls back to
        /// a max ack delay of 0 while it is null.
        /// </summary>
        private TransportParameters peerParameters;
        private StreamManager streams;
        private LossDetector lossDetector;
        private ReceiveManager receiveManager;
        private CongestionController congestion;
        private ConnectionFlowController flowControl;
        /// <summary>
        /// Defaults to client mode; OnDataIn parses datagrams only in client mode, and SendPacket
        /// picks SendRaw or SendDatagram by this flag.
        /// </summary>
        private bool isClient = true;
        private int state;
        /// <summary>
        /// The thread clears this field itself on exit, and StopSenderThread pumps DoEvents until
        /// it sees null.
        /// </summary>
        private Thread senderThread;
        private int probeRequest;
        /// <summary>
        /// Gates application-space sending in SenderLoop, the caching of early datagrams in
        /// OnDataIn, and the non-zero send delays in GetSendDelay.
        /// </summary>
        private bool handshakeConfirmed;
        /// <summary>
        /// Set when an ACK arrives in the Handshake space, so that IsReadyToSend can report true
        /// before HANDSHAKE_DONE.
        /// </summary>
        private bool handshakeAcked;
        /// <summary>
        /// Once set, ProcessPacket drops any later packet of that space without acknowledging it.
        /// </summary>
        private bool initialKeyDiscarded;
        private bool handshakeKeyDiscarded;
        /// <summary>
        /// Lets SenderLoop force an application-space send during the last second before the idle
        /// timeout runs out.
        /// </summary>
        private bool keepAlive;
        private long version = 1;
        /// <summary>
        /// Searched by FindSupportedVersion in the order the server lists its versions; the order
        /// here does not decide the result.
        /// </summary>
        private long[] supportedVersions = new long[] { 1798521807, 1 };
        /// <summary>
        /// Seconds; zero falls back to GetTimeout() and then to one minute when connecting.
        /// </summary>
        private int connectionTimeout;
        /// <summary>
        /// Sent inside the ClientHello, and also the local side of the idle-timeout choice and the
        /// stream limits granted to the peer in ApplyPeerParameters.
        /// </summary>
        private TransportParameters localParameters = new TransportParameters();
        private ConnectionIdSet connectionIds = new ConnectionIdSet();
        private RttStats rttStats = new RttStats();
        private bool canSend = true;
        /// <summary>
        /// The set and the round-robin list must always agree. ScheduleStream adds to both only
        /// when the id is absent, so a stream is queued at most once; BuildApplicationPacket and
        /// the STOP_SENDING handler remove it from both.
        /// </summary>
        private Hashtable scheduledStreamIds = new Hashtable();
        private ObjectList scheduledStreams = new ObjectList();
        /// <summary>
        /// Frames waiting for a short-header packet: ACKs, flow-control updates, blocked notices,
        /// and non-stream frames from lost packets. BuildApplicationPacket and SendPendingAck read
        /// the list from the end, newest first.
        /// </summary>
        private ObjectList pendingFrames = new ObjectList();
        /// <summary>
        /// Fully built Initial and Handshake packets waiting for the sender thread; FindPacketIndex
        /// picks the oldest packet of the requested space.
        /// </summary>
        private ObjectList pendingPackets = new ObjectList();
        /// <summary>
        /// A value of -1 means idle tracking is off. ApplyPeerParameters sets idleTimeout.
        /// ProcessPacket sets both times on receipt, and the first ack-eliciting send afterwards
        /// refreshes lastActivityTime and zeroes lastReceiveTime.
        /// </summary>
        private long idleTimeout = -1, lastReceiveTime = -1, lastActivityTime = -1;
        /// <summary>
        /// These fields hold the arguments for RunAction, which takes only an action number; they
        /// are written just before the call, outside the lock.
        /// </summary>
        private long currentStreamId;
        private byte[] writeData;
        private int writeOffset;
        private int writeLength;
        private bool writeFin;
        /// <summary>
        /// Copied into every Initial packet; it stays empty until a Retry packet supplies a token.
        /// </summary>
        private byte[] token = ByteConstants.EmptyBytes;
        /// <summary>
        /// Given to ConnectionFlowController in Initialize, so a change takes effect only at the
        /// next connect or ResetState.
        /// </summary>
        private long initialMaxData = 524288;
        private long maxConnectionWindow = 15728640;
        private long initialStreamWindow = 524288;
        private long maxStreamWindow = 6291456;
        /// <summary>
        /// These flags matter only at log level 3 and above; see the ShouldLog methods.
        /// </summary>
        private bool logCongestionControl = true;
        private bool logFlowControl = true;
        private bool logRtt = true;
        private bool logLossDetection = true;
        private bool logReceivedPackets = true;
        /// <summary>
        /// Decides the direction chosen by OpenBidirectionalStream; when false, that method opens
        /// unidirectional streams.
        /// </summary>
        private bool useBidirectionalStream = true;
        /// <summary>
        /// True only while SendSync's BeginSend runs, so that RunAction takes the non-blocking
        /// path.
        /// </summary>
        private bool internalWrite;
        /// <summary>
        /// Seconds; caps the draining wait in CloseConnection, and a negative value leaves the wait
        /// uncapped.
        /// </summary>
        private int maxCloseDelay = 3;
        private long closeErrorCode;
        /// <summary>
        /// SendPacket clears and reuses this single 1500-byte buffer for every packet, so its
        /// contents are valid only until the next send.
        /// </summary>
        private PacketBuffer outBuffer = new PacketBuffer(new byte[1500]);
        /// <summary>
        /// Crypto reassembly per space, keyed by CRYPTO frame offset; WriteAt returns -1 for a
        /// duplicate, 1 for data past a gap, and another value once in-order data is ready.
        /// </summary>
        private SegmentWriter initialCrypto = new SegmentWriter();
        private SegmentWriter handshakeCrypto = new SegmentWriter();
        /// <summary>
        /// Whole raw datagrams that arrived before their keys; OnKeyAvailable feeds them back
        /// through OnDataIn.
        /// </summary>
        private ObjectList pendingHandshakePackets = new ObjectList();
        private ObjectList pendingAppPackets = new ObjectList();
        /// <summary>
        /// Initialize runs here so that tls, streams and the other helpers exist before any getter
        /// or setter touches them.
        /// </summary>
        public QuicConnection(object owner, object events) : base(owner, events) { Initialize(); }
        public int GetVersionNumber() { return (int)version; }
        public void SetVersionNumber(int value) { version = value; }
        public void SetSupportedVersions(long[] value) { supportedVersions = value; }
        public long[] GetSupportedVersions() { return supportedVersions; }
        public QuicStream FindStream(long streamId) { return streams.GetStream(streamId); }
        protected internal Hashtable GetStreamTable() { return streams.GetStreams(); }
        /// <summary>
        /// True connects to the host and port already stored; false disconnects.
        /// </summary>
        public void SetConnectionState(bool connect)
        {
            if (connect) { Connect(GetRemoteHost(), GetRemotePort()); }
            else { Disconnect(); }
        }
        /// <summary>
        /// The Handshake, Closing and Closed states all count as not connected.
        /// </summary>
        public bool IsConnected() { return state == StateConnected; }
        public bool SupportsDatagrams() { return false; } //Not supported in QUIC
        public bool IsSecure() { return true; }

        // TLS is always required for QUIC.
        public new void RequireTls(bool value)
        {
            // Hides the base method; passing true does nothing, and passing false always throws.
            if (!value) { throw new NativeException(202, "Cannot disable SSL for QUIC"); }
        }
        /// <summary>
        /// The local certificate maps to the TLS session's expected certificate, while the client
        /// certificate maps to the TLS session's local certificate.
        /// </summary>
        public Certificate2 GetLocalCertificate() { return tls.GetExpectedCertificate(); }
        public Certificate2 GetRemoteCertificate() { return tls.GetPeerCertificate(); }
        public void SetLocalCertificate(Certificate2 value) { tls.SetExpectedCertificate(value); }
        public Certificate2 GetClientCertificate() { return tls.GetLocalCertificate(); }
        public void SetClientCertificate(Certificate2 value) { tls.SetLocalCertificate(value); }
        public string GetTargetHost() { return tls.GetServerName(); }
        public void SetTargetHost(string value) { tls.SetServerName(value); }
        public bool GetKeepAlive() { return keepAlive; }
        public void SetKeepAlive(bool value) { keepAlive = value; }
        public int GetMaxCloseDelay() { return maxCloseDelay; }
        public void SetMaxCloseDelay(int value) { maxCloseDelay = value; }
        /// <summary>
        /// Reads the local transport parameter; the effective timeout is chosen in
        /// ApplyPeerParameters after the handshake.
        /// </summary>
        public int GetMaxIdleTimeout()
        {
            return localParameters.MaxIdleTimeout;
        }

        public void SetMaxIdleTimeout(int value)
        {
            localParameters.MaxIdleTimeout = value;
        }

        public int GetMaxAckDelay()
        {
            return localParameters.AckDelayExponent;
        }

        public void SetMaxAckDelay(int value)
        {
            localParameters.AckDelayExponent = value;
        }

        public long GetInitialMaxData()
        {
            return initialMaxData;
        }

        /**
         * Specifies the maximum bytes in flight for sending data on the connection.
         * Defaults to 524288 bytes (0.5 MB).
         */
        public void SetInitialMaxData(long value)
        {
            initialMaxData = value;
        }

        public long GetMaxConnectionWindow()
        {
            return maxConnectionWindow;
        }

        /**
         * Specifies the number of bytes that the remote peer is allowed to send to
         * us on the connection. Defaults to 15728640 bytes (15 MB).
         */
        public void SetMaxConnectionWindow(long value)
        {
            maxConnectionWindow = value;
        }

        public long GetInitialStreamWindow()
        {
            return initialStreamWindow;
        }

        /**
         * Specifies the maximum bytes that can be sent in one stream without receiving an update from the peer.
         * Defaults to 524288 bytes (0.5 MB).
         */
        public void SetInitialStreamWindow(long value)
        {
            initialStreamWindow = value;
        }

        public long GetMaxStreamWindow()
        {
            return maxStreamWindow;
        }

        /**
         * Specifies the number of bytes that the remote peer is allowed to send to
         * us on a specific stream. Defaults to 6291456 bytes (6 MB).
         */
        public void SetMaxStreamWindow(long value)
        {
            maxStreamWindow = value;
        }

        /// <summary>
        /// Restores the default settings and reinitializes the connection state.
        /// </summary>
        public override void ResetState()
        {
            // Only these three settings are restored; log flags, window sizes, keepAlive and the
            // version keep their current values before Initialize rebuilds the helpers.
            connectionTimeout = 0;
            useBidirectionalStream = true;
            maxCloseDelay = 3;
            Initialize();
        }

        /**
         * Close the quic connection if it is connected.
         */
        public void Disconnect()
        {
            // Does nothing unless the state is Connected, so a connection still in the handshake
            // or already closing is left as it is.
            if (!IsConnected()) { return; }
            RunAction(1);
        }

        /**
         * Create a client stream. Return the id of the stream.
         */
        public long OpenBidirectionalStream()
        {
            // A null return from StreamManager means no stream could be opened under the current
            // limit and becomes error 202.
            QuicStream stream = streams.OpenStream(useBidirectionalStream, IsClient());
            if (stream == null)
            {
                throw new NativeException(202, "The number of streams created exceeded the maximum allowed value");
            }
            return stream.GetStreamId();
        }

        /**
         * Create a unidirectional stream. Return the id of the stream.
         */
        public long OpenUnidirectionalStream()
        {
            // Always unidirectional, whatever UseBidirectionalStream is set to.
            QuicStream stream = streams.OpenStream(false, IsClient());
            if (stream == null)
            {
                throw new NativeException(202, "The number of streams created exceeded the maximum allowed value");
            }
            return stream.GetStreamId();
        }


        /**
         * Create a new stream with the given direction. Return the id of the stream.
         */
        public long OpenStream(bool unidirectional)
        {
            // The flag is inverted: OpenStream(true) asks StreamManager for a non-bidirectional
            // stream.
            QuicStream stream = streams.OpenStream(!unidirectional, IsClient());
            if (stream == null)
            {
                throw new NativeException(202, "The number of streams created exceeded the maximum allowed value");
            }
            return stream.GetStreamId();
        }

        /**
         * Send data on the stream with the given id to the remote peer. Any empty or null
         * data is ignored.
         */
        public void SendString(long streamId, string text)
        {
            // Null or empty text returns before any connection check, so no error is raised even
            // while disconnected.
            if (StringUtil.IsNullOrEmpty(text)) { return; }
            byte[] data = TextEncoder.GetBytes(text);
            SendBytes(streamId, data, 0, data.Length);
        }

        /**
         * Send data on the stream with the given id to the remote peer. Null or empty data is a no-op.
         */
        public void SendBytes(long streamId, byte[] data, int offset, int length)
        {
            // Only the array itself is checked; offset and length go through unchanged, and fin is
            // always false, so the stream stays open.
            if (data == null || data.Length == 0) { return; }
            BeginSend(streamId, data, offset, length, false);
        }

        public void BeginSend(long streamId, byte[] data, int offset, int length, bool fin)
        {
            // The stored arguments are read by action 2 of RunAction under syncRoot.
            currentStreamId = streamId;
            writeData = data;
            writeOffset = offset;
            writeLength = length;
            writeFin = fin;
            RunAction(2);
        }

        // Internal method for HTTP/3 streaming write not tracked by user API stream count
        public void SendSync(long streamId, byte[] data, int offset, int length, bool fin)
        {
            // The finally block clears the flag even if the send throws, so later user sends use
            // the blocking path again when a timeout is set.
            internalWrite = true;
            try
            {
                BeginSend(streamId, data, offset, length, fin);
            }
            finally
            {
                internalWrite = false;
            }
        }

        /**
         * Close the stream communication with the remote peer.
         * @param streamId          id of the stream
         * @param errorCode         the error code reported to the remote peer
         */
        public void CloseStream(long streamId, long errorCode)
        {
            currentStreamId = streamId;
            closeErrorCode = errorCode;
            RunAction(4);
        }



        /**
         * Connect this class to a remote host.
         * @param  remoteHost       The name or IP address of the remote host.
         * @param  remotePort       The UDP port for the remote host.
         */
        public void Connect(string remoteHost, int remotePort)
        {
            // Returns at once when already connected, even if a different host or port is given.
            if (IsConnected()) { return; }
            SetRemoteHost(remoteHost);
            SetRemotePort(remotePort);
            // When a Version Negotiation packet arrives, ProcessPacket has already switched the
            // version, so the second RunAction(0) reinitializes and sends a new Initial with that
            // version; only one retry is made.
            RunAction(0);
            if (state == StateVersionNegotiation)
            {
                RunAction(0); //Retry with the negotiated version
            }
        }

        #region Idle Timeout

        internal override void CheckIdle(int timeout)
        {
            // Throws when the last activity is older than idleTimeout, for example with
            // idleTimeout 30000 and last activity at T, from T+30001 on; both values must be
            // positive.
            base.CheckIdle(timeout);
            if (idleTimeout > 0 && lastActivityTime > 0 && idleTimeout + lastActivityTime < ArrayUtil.CurrentTimeMillis())
            {
                // Zeroing lastActivityTime makes the timeout fire once, until ProcessPacket or
                // SendPacket records new activity.
                this.lastActivityTime = 0;
                throw new NativeException(ErrorIdleTimeout, "Idle timeout");
            }
        }
        #endregion

        #region Properties
        protected internal override string ApplySetting(PropertyRequest request)
        {
            // Each known name returns its value on a get; a set falls through to the final return
            // of an empty string. Unknown names go to the base class.
            if (request.Is("ConnectionTimeout"))
            {
                if (request.IsGet())
                {
                    return connectionTimeout + "";
                }
                else
                {
                    connectionTimeout = request.GetInt();
                }
            }
            else if (request.Is("IdleTimeout"))
            {
                if (request.IsGet())
                {
                    return localParameters.MaxIdleTimeout + "";
                }
                else
                {
                    // Writes the same local transport parameter as SetMaxIdleTimeout; it reaches
                    // the peer only in the next ClientHello.
                    localParameters.MaxIdleTimeout = request.GetInt();
                }
            }
            else if (request.Is("KeepAlive"))
            {
                if (request.IsGet())
                {
                    if (GetKeepAlive())
                    {
                        return "True";
                    }
                    return "False";
                }
                else
                {
                    SetKeepAlive(request.GetBool());
                }
            }
            else if (request.Is("LogCongestionControl"))
            {
                if (request.IsGet())
                {
                    if (logCongestionControl)
                    {
                        return "True";
                    }
                    return "False";
                }
                else
                {
                    logCongestionControl = request.GetBool();
                }
            }
            else if (request.Is("LogFlowControl"))
            {
                if (request.IsGet())
                {
                    if (logFlowControl)
                    {
                        return "True";
                    }
                    return "False";
                }
                else
                {
                    logFlowControl = request.GetBool();
                }
            }
            else if (request.Is("LogRTT"))
            {
                if (request.IsGet())
                {
                    if (logRtt)
                    {
                        return "True";
                    }
                    return "False";
                }
                else
                {
                    logRtt = request.GetBool();
                }
            }
            else if (request.Is("LogLossDetection"))
            {
                if (request.IsGet())
                {
                    if (logLossDetection)
                    {
                        return "True";
                    }
                    return "False";
                }
                else
                {
                    logLossDetection = request.GetBool();
                }
            }
            else if (request.Is("LogReceivedPackets"))
            {
                if (request.IsGet())
                {
                    if (logReceivedPackets)
                    {
                        return "True";
                    }
                    return "False";
                }
                else
                {
                    logReceivedPackets = request.GetBool();
                }
            }
            else if (request.Is("UseBidirectionalStream"))
            {
                if (request.IsGet())
                {
                    if (useBidirectionalStream)
                    {
                        return "True";
                    }
                    return "False";
                }
                else
                {
                    useBidirectionalStream = request.GetBool();
                }
            }
            else if (request.Is("MaxCloseDelay"))
            {
                if (request.IsGet())
                {
                    return GetMaxCloseDelay() + "";
                }
                else
                {
                    SetMaxCloseDelay(request.GetInt());
                }
            }
            else if (request.Is("EnabledCipherSuites"))
            {
                if (request.IsGet())
                {
                    return tls.GetCipherSuites();
                }
                else
                {
                    tls.SetCipherSuites(request.GetString());
                }
            }
            else
            {
                if (request.IsGet())
                {
                    // The negotiated TLS values are read from the TLS session's extension table;
                    // the result is an empty string when there is no session, no table, or no
                    // entry.
                    if (request.Is("SSLNegotiatedVersion") || request.Is("SSLNegotiatedCipher") || request.Is("SSLNegotiatedCipherEncAlg") || request.Is("SSLNegotiatedCipherSuite") || request.Is("SSLNegotiatedKeySize") || request.Is("SSLNegotiatedKeyExchange") || request.Is("SSLNegotiatedKeyExchangeSize"))
                    {
                        Hashtable extensions = null;
                        if (tls != null)
                        {
                            extensions = tls.GetTlsExtensions();
                        }
                        if (extensions == null)
                        {
                            return "";
                        }
                        else
                        {
                            // SSLNegotiatedCipherEncAlg is answered from the SSLNegotiatedCipher
                            // entry when that entry exists; otherwise it is looked up under its
                            // own name.
                            if (request.Is("SSLNegotiatedCipherEncAlg"))
                            {
                                if (extensions.ContainsKey("SSLNegotiatedCipher"))
                                {
                                    return (string)ThreadWaiter.GetValue(extensions, "SSLNegotiatedCipher");
                                }
                            }
                            if (extensions.ContainsKey(request.GetName()))
                            {
                                return (string)ThreadWaiter.GetValue(extensions, request.GetName());
                            }
                            return "";
                        }
                    }
                }
                // Also reached by sets of the SSLNegotiated names, which have no local handling.
                return base.ApplySetting(request);
            }
            return "";
        }
        #endregion

        protected internal bool IsClient() { return isClient; }
        protected internal bool IsServer() { return !isClient; }

        /// <summary>
        /// Switch between the server mode and client mode. By default, we are in the client mode.
        /// </summary>
        /// <param name="client"></param>
        protected internal void SetIsClient(bool client)
        {
            isClient = client;
        }

        /// <summary>
        /// Processes a datagram received from the remote peer.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="remoteHost"></param>
        /// <param name="remotePort"></param>
        public override void OnDataIn(byte[] data, string remoteHost, int remotePort)
        {
            try
            {
                // A datagram may hold several coalesced packets, so parsing repeats until the
                // buffer is used up.
                PacketBuffer buffer = new PacketBuffer(data);
                // The remote endpoint is taken from every datagram, so later sends go to the most
                // recent sender.
                SetRemoteHost(remoteHost);
                SetRemotePort(remotePort);
                if (IsClient())
                {
                    while (buffer.Remaining() > 0)
                    {
                        // Before confirmation, the next packet's type is read first; a Handshake
                        // or 1-RTT packet whose keys are missing causes the whole datagram to be
                        // cached and the loop to stop, and replay parses it again from the first
                        // byte.
                        if (!handshakeConfirmed)
                        {
                            int packetType = Packet.ReadPacketType(buffer);
                            if (packetType == HandshakePacketType && !tls.HasFirstKeySecrets())
                            {
                                //Cache the handshake packet and decrypt it once the handshake key is available
                                pendingHandshakePackets.Add(StringUtil.Clone(data));
                                LogDebug("Queueing handshake packet (" + data.Length + "bytes) for later decryption");
                                break;
                            }
                            else if (packetType == OneRttPacketType && !tls.HasNextKeySecrets())
                            {
                                //Receive 1-RTT packet but the 1-RTT key is not ready. Cache it and decrypt it later after the handshake completes.
                                pendingAppPackets.Add(StringUtil.Clone(data));
                                LogDebug("Queueing app packet (" + data.Length + "bytes) for later decryption");
                                break;
                            }
                        }

                        Packet packet = null;
                        try
                        {
                            // A parse failure is reported with the exception's code and ends
                            // processing of the rest of the datagram.
                            packet = Packet.ParsePacket(buffer, tls);
                        }
                        catch (Exception ex)
                        {
                            CloseWithError(NativeException.GetErrorCode(ex), "Failed to parse the received packet: " + NativeException.GetErrorMessage(ex));
                            break;
                        }
                        ProcessPacket(packet);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from ProcessPacket, including the one CloseConnection throws for a
                // peer close, end up here.
                HandleException(ex);
            }
        }

        #region Public Methods
        /// <summary>
        /// Action 0 connects, 1 disconnects, 2 sends and 4 closes a stream. Every action runs
        /// inside syncRoot after CheckState, and the waits inside are DoEvents loops run while the
        /// lock is held.
        /// </summary>
        private void RunAction(int action)
        {
            lock (syncRoot)
            {
                CheckState();
                switch (action)
                {
                    case 0:
                        {
                            if (IsConnected()) { return; }
                            LogInfo("Start to connect to the remote server");
                            Initialize();
                            // The default deadline is one minute. ConnectionTimeout takes
                            // precedence, then Timeout; for example, ConnectionTimeout 10 gives
                            // now + 10000 ms.
                            long deadline = ArrayUtil.CurrentTimeMillis() + 1 * 60 * MillisPerSecond;
                            //Use both ConnectionTimeout and timeout
                            if (connectionTimeout > 0)
                            {
                                deadline = ArrayUtil.CurrentTimeMillis() + connectionTimeout * MillisPerSecond;
                            }
                            else if (GetTimeout() > 0)
                            {
                                deadline = ArrayUtil.CurrentTimeMillis() + GetTimeout() * MillisPerSecond;
                            }

                            // Must be set before AdvanceHandshake, which switches on state to
                            // decide that a ClientHello is needed.
                            state = StateInitial;
                            // The sender thread is started only when the connection is inactive;
                            // the version-negotiation retry reuses the running thread.
                            if (!IsActive())
                            {
                                SetActive(true);
                                StartSenderThread();
                            }
                            // Only queues the Initial packet in pendingPackets; the sender thread
                            // transmits it.
                            AdvanceHandshake(null);
                            // Ends when HANDSHAKE_DONE sets Connected, when the deadline passes,
                            // or when a Version Negotiation packet sets its state.
                            while (!IsConnected() && ArrayUtil.CurrentTimeMillis() < deadline && state != StateVersionNegotiation)
                            {
                                DoEvents();
                            }
                            // After a Version Negotiation packet the timeout check is skipped, so
                            // that Connect can retry without an exception.
                            if (state != StateVersionNegotiation)
                            {
                                if (!IsConnected())
                                {
                                    // On timeout the sender thread is stopped and the UDP side
                                    // deactivated before error 201 is thrown.
                                    StopSenderThread();
                                    base.SetActive(false);
                                    throw new NativeException(201, "Connection timeout");
                                }
                                LogInfo("Connected to the remote server successfully");
                            }

                            break;
                        }
                    case 2:
                        {
                            // Sending requires the Connected state; an unknown stream id gives
                            // error 202.
                            if (!IsConnected())
                            {
                                throw new NativeException(ErrorNotConnected, "Action impossible while not connected.");
                            }
                            QuicStream stream = streams.GetStream(currentStreamId);
                            if (stream == null)
                            {
                                throw new NativeException(202, "invalid stream id");
                            }
                            // Internal writes and a non-positive Timeout take the non-blocking
                            // path, where a would-block error reaches the caller.
                            if (internalWrite || GetTimeout() <= 0)
                            {

                                SendNonBlocking(stream, writeData, writeOffset, writeLength, writeFin);
                            }
                            else
                            {
                                SendBlocking(stream, writeData, writeOffset, writeLength, writeFin);
                            }
                            break;
                        }
                    case 4:
                        {
                            LogInfo("Close stream: " + currentStreamId + ", Error: " + closeErrorCode);
                            QuicStream stream = streams.GetStream(currentStreamId);
                            if (stream == null)
                            {
                                throw new NativeException(202, "invalid stream id");
                            }
                            // A stream that has written data is aborted with the error code and
                            // scheduled so its closing frames go out. The loop then waits until
                            // BuildApplicationPacket removes the stream from the manager.
                            if (stream.HasWritten())
                            {
                                stream.Abort(closeErrorCode);
                                ScheduleStream(stream);
                                while (streams.GetStream(stream.GetStreamId()) != null)
                                {
                                    DoEvents();
                                }
                            }
                            streams.RemoveStream(stream.GetStreamId());
                            break;
                        }
                    case 1:
                        {
                            LogInfo("Start to disconnect from the remote server");
                            // The local close sends this frame directly in a short-header packet
                            // from CloseConnection.
                            ConnectionCloseFrame closeFrame = new ConnectionCloseFrame(29, 0, "", 0);
                            CloseConnection(true, closeFrame);
                            LogInfo("Disconnect from the remote server successfully");

                            break;
                        }
                }
            }
        }

        /**
         * Send data to the stream, waiting while the stream cannot accept more data.
         * This is useful when the data is larger than the stream may send at once.
         */
        private void SendBlocking(QuicStream stream, byte[] data, int offset, int length, bool fin)
        {
            // Each pass schedules the stream and writes the unwritten remainder, then advances by
            // GetLastWriteLength. For example, with length 10000 and 4000 accepted, the next write
            // starts at offset+4000 with 6000 bytes.
            int written = 0;
            while (written < length && !stream.IsClosed())
            {
                try
                {
                    ScheduleStream(stream);
                    stream.Write(data, offset + written, length - written, fin);
                }
                catch (NativeException ex)
                {
                    // On would-block the call waits for CanWrite and the loop retries; any other
                    // error is rethrown.
                    if (ex.GetCode() == ErrorWouldBlock)
                    {
                        while (!stream.CanWrite())
                        {
                            DoEvents();
                        }
                    }
                    else
                    {
                        throw ex;
                    }
                }
                written += stream.GetLastWriteLength();
            }
            // The call returns only after every written byte has been acknowledged, or at once if
            // the stream reports nothing unacknowledged.
            while (stream.HasUnacked())
            {
                DoEvents(); //Aggregate all sent data and send FIN bit
            }
        }


        /**
         * Perform a non-blocking send.
         */
        private void SendNonBlocking(QuicStream stream, byte[] data, int offset, int length, bool fin)
        {
            // Scheduling before Write lets the sender thread pick up the data as soon as Write has
            // queued it.
            ScheduleStream(stream);
            stream.Write(data, offset, length, fin);
        }

        private void ReportApplicationError(string message)
        {

        }

        /**
         * Closes the connection, either locally initiated or on a close from the peer.
         * @param local             true if the close is initiated locally
         * @param closeFrame        the close frame of this close operation
         */
        private void CloseConnection(bool local, ConnectionCloseFrame closeFrame)
        {
            try
            {
                // Stopping the sender first keeps the close packet from racing another packet
                // through the shared outBuffer; it also sets the state to Idle.
                StopSenderThread();
                if (local)
                {
                    SendPacket(BuildShortHeaderPacket(closeFrame));  //send CONNECTION_CLOSE
                    state = StateClosing;
                }
                else
                {
                    if (!IsConnected() && state == StateClosing)
                    { return; } //Multi thread conflict
                    throw new NativeException((int)closeFrame.ErrorCode, closeFrame.GetErrorDescription());
                }
                //End the connection at a later time
                long wait = 3 * rttStats.GetProbeTimeout(GetPeerParameters() == null ? 0 : GetPeerParameters().MaxAckDelay);
                if (maxCloseDelay >= 0 && wait > maxCloseDelay * MillisPerSecond)
                {
                    wait = maxCloseDelay * MillisPerSecond;
                }
                long deadline = wait + ArrayUtil.CurrentTimeMillis();
                // Keeps pumping DoEvents during the drain instead of sleeping.
                while (ArrayUtil.CurrentTimeMillis() < deadline)
                {
                    DoEvents();
                }
            }
            finally
            {
                // Each cleanup step has its own try, so a failure in one step does not skip the
                // rest; the state always ends as Closed and OnClosed always receives the frame's
                // code and reason.
                try
                {
                    streams.CloseAllStreams();
                }
                catch (Exception)
                {

                }
                try
                {
                    base.SetActive(false);//close udp
                }
                catch (Exception)
                {
                }
                state = StateClosed;
                OnClosed((int)closeFrame.ErrorCode, StringUtil.ValueOf(closeFrame.ReasonPhrase));

            }
        }

        #endregion
        #region private methods


        private void ProcessPacket(Packet packet)
        {
            // Pre-checks by packet type can drop the packet; then the frames are dispatched;
            // finally the receive manager records the packet. Early returns skip that record, so
            // dropped packets are never acknowledged.
            if (GetLogLevel() >= 2)
            { LogVerbose(string.Concat("<==", packet)); }
            ObjectList frames = null;
            if (packet is InitialPacket)
            {
                if (packet.GetFrameCount() == 0)
                {
                    LogVerbose("Receive Initial packet without any frames, drop it");
                    return;
                }
                if (initialKeyDiscarded)
                {
                    //Discard the packet as initial space is discarded.
                    LogVerbose("Receive Initial packet after the InitialKey has been discarded, drop it");
                    return;
                }
                InitialPacket initialPacket = (InitialPacket)packet;
                // The peer's source connection id becomes the destination id of every later
                // packet.
                connectionIds.UpdateRemoteConnectionId(initialPacket.GetSourceConnectionId());
            }
            else if (packet is RetryPacket)
            {
                RetryPacket retryPacket = (RetryPacket)packet;
                // A Retry is accepted only in the Initial state; a second Retry closes with
                // ErrorRetryDuplicate.
                if (state != StateInitial)
                {
                    CloseWithError(ErrorRetryDuplicate, "Ignore duplicated RETRY packet.");
                    return;
                }
                // The remote id is updated before the tag check, so PreviousRemoteConnectionId
                // returns the id used before the Retry, and the tag is computed over that id.
                connectionIds.UpdateRemoteConnectionId(retryPacket.GetSourceConnectionId());

                // The Retry Integrity Tag is verified over the Retry pseudo-packet.
                byte[] header = retryPacket.GetHeaderBytes();
                byte[] integrityTag = retryPacket.GetIntegrityTag();
                byte[] originalConnectionId = connectionIds.PreviousRemoteConnectionId();
                byte[] expectedTag = tls.ComputeRetryIntegrityTag(originalConnectionId, header);
                if (!ByteBuffer2.AreEqual(integrityTag, expectedTag))
                {
                    ReportApplicationError("Failed to verify RETRY INTEGRITY TAG. Abort the connection.");
                    return;
                }
                // A fresh LossDetector forgets the first Initial so it is not retransmitted. The
                // stored token goes into the new Initial, and the Retry state makes
                // AdvanceHandshake rebuild the ClientHello.
                lossDetector = new LossDetector(this);
                token = retryPacket.GetRetryToken();
                state = StateRetry;
                AdvanceHandshake(null);
                return;
            }
            else if (packet is HandshakePacket)
            {
                if (handshakeKeyDiscarded)
                {
                    //Discard the packet as handshake space is discarded.
                    LogVerbose("Receive Handshake packet after the HandshakeKey has been discarded, drop it");
                    return;
                }
                // Any Handshake packet that is not dropped moves the state to Handshake.
                state = StateHandshake;
            }
            else if (packet is VersionNegotiationPacket)
            {
                // The first offered version also found in supportedVersions wins; finding none
                // throws ErrorUnsupported.
                long[] offeredVersions = ((VersionNegotiationPacket)packet).GetSupportedVersions();
                long negotiatedVersion = FindSupportedVersion(offeredVersions);
                if (negotiatedVersion >= 0)
                {
                    // If the server lists the version already in use, the packet is treated as
                    // invalid rather than as a reason to retry.
                    if (negotiatedVersion == version)
                    { //The VN packet contains the version originally requested by the client
                        throw new NativeException(ErrorUnsupported, "Invalid supported versions in VersionNegotiation packet");
                    }
                    LogVerbose("Current QUIC version is not supported by the server: " + version);
                    LogVerbose("Reconnect to the server with a different version: " + negotiatedVersion);
                    SetVersionNumber((int)negotiatedVersion);

                    // This state ends the wait loop in RunAction(0), and Connect then reconnects.
                    state = StateVersionNegotiation; //Retry
                    return;
                }
                else
                {
                    throw new NativeException(ErrorUnsupported, "Unsupported QUIC version");
                }
            }
            // Frames are handled in packet order, and a peer close stops the rest through an
            // exception.
            frames = packet.GetFrames();
            for (int i = 0; i < frames.Count; i++)
            {
                Frame2 frame = (Frame2)frames[i];
                int frameType = frame.GetWireType();
                switch (frameType)
                {
                    case 0: //PADDING
                        break;
                    case 1: //PING
                        break;
                    case 2: //ACK
                        // The packet type is compared with a space index; a Handshake-space ACK
                        // sets handshakeAcked, and the loss detector gets the receive time.
                        if (packet.GetPacketType() == SpaceHandshake)
                        {
                            handshakeAcked = true;
                        }
                        lossDetector.OnAckReceived(packet.GetPacketType(), (AckFrame)frame, ArrayUtil.CurrentTimeMillis());
                        break;
                    case 3: //ACK_ECN
                        CloseWithError(ErrorUnsupported, "Receive unsupported frame: ACK_ECN");
                        break;
                    case 4:
                        { //RESET_STREAM
                            ResetStreamFrame resetFrame = (ResetStreamFrame)frame;
                            QuicStream stream = streams.GetStream(resetFrame.StreamId);
                            if (stream == null)
                            {
                                CloseWithError(ErrorProtocolViolation, "Received a RESET_STREAM for an unknown stream: " + resetFrame.StreamId);
                            }
                            else
                            {
                                stream.OnResetStream(resetFrame);
                            }
                            break;
                        }
                    case 5:
                        { //STOP_SENDING
                            StopSendingFrame stopFrame = (StopSendingFrame)frame;
                            // In-flight application packets carrying this stream's frames are
                            // removed from the loss detector even when the stream is unknown.
                            ObjectList removedPackets = lossDetector.RemoveApplicationPacketsWithFrame(stopFrame.StreamId);
                            QuicStream stream = streams.GetStream(stopFrame.StreamId);
                            if (stream == null)
                            {
                                CloseWithError(ErrorProtocolViolation, "Received a STOP_SENDING for an unknown stream: " + stopFrame.StreamId);
                            }
                            else
                            {
                                // The removed packets go through ProcessAcks, so congestion
                                // accounting and the stream are updated; the stream then leaves
                                // both scheduling structures and sends no more data.
                                ProcessAcks(removedPackets);
                                stream.OnStopSending(stopFrame);
                                scheduledStreamIds.Remove(stream.GetStreamId());
                                for (int j = 0; j < scheduledStreams.Count; j++)
                                {
                                    if (((QuicStream)scheduledStreams[j]).GetStreamId() == stream.GetStreamId())
                                    {
                                        scheduledStreams.RemoveAt(j);
                                        break;
                                    }
                                }
                            }
                            break;
                        }
                    case 6:
                        { //CRYPTO
                            CryptoFrame cryptoFrame = (CryptoFrame)frame;
                            if (packet is InitialPacket || packet is HandshakePacket)
                            {
                                // Initial and Handshake CRYPTO data use separate buffers because
                                // each level has its own offsets.
                                SegmentWriter cryptoBuffer = (packet is InitialPacket ? initialCrypto : handshakeCrypto);
                                // Only when the in-order data grows is cryptoBuffer.GetData()
                                // handed to the TLS session; duplicates and out-of-order pieces
                                // are only logged.
                                int result = cryptoBuffer.WriteAt(cryptoFrame.Offset, cryptoFrame.Data);
                                if (result == -1)
                                {
                                    LogVerbose("Duplicated Crypto frame: " + cryptoFrame);
                                }
                                else if (result == 1)
                                {
                                    LogVerbose("Out of order Crypto frame: " + cryptoFrame);
                                }
                                else
                                {
                                    byte[] handshakeData = cryptoBuffer.GetData();
                                    tls.ProcessHandshakeData(handshakeData);
                                    // Handshake keys are treated as ready once all received
                                    // Initial crypto bytes are contiguous; OnKeyAvailable then
                                    // replays the cached Handshake datagrams.
                                    if (packet is InitialPacket && initialCrypto.GetTotalLength() == handshakeData.Length)
                                    {
                                        OnKeyAvailable(KeyLevelHandshake);
                                    }
                                    // Peer transport parameters are read again after every
                                    // in-order Handshake crypto step.
                                    if (packet is HandshakePacket)
                                    {
                                        ApplyPeerParameters();
                                    }
                                }
                            }
                            // CRYPTO in a 0-RTT packet is reported, but the loop continues.
                            if (packet is ZeroRttPacket)
                            {
                                RaiseError(ErrorProtocolViolation, "Ignore CRYPTO frame in the 0RTT packet.");
                            }
                            break;
                        }
                    case 7:
                        { //NEW_TOKEN
                            if (IsClient())
                            {
                                LogVerbose("Receive NEW_TOKEN frame, ignore it");
                            }
                            else
                            {
                                RaiseError(ErrorProtocolViolation, "Ignore NEW_TOKEN frame sent by the client.");
                            }
                            break;
                        }
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                    case 14:
                    case 15:
                        { //STREAM
                            // An unknown stream id is either an old closed stream, whose frame is
                            // ignored, or a new peer stream; CreateStream returns null when it
                            // cannot open the stream.
                            StreamFrame streamFrame = (StreamFrame)frame;
                            QuicStream stream = streams.GetStream(streamFrame.StreamId);
                            if (stream == null)
                            {
                                if (streams.IsStreamClosed(streamFrame.StreamId))
                                {
                                    LogVerbose("Recv STREAM frame for an old stream: " + streamFrame.StreamId + ", ignore it");
                                    break;
                                }
                                LogVerbose("Open stream: " + streamFrame.StreamId);
                                stream = streams.CreateStream(streamFrame.StreamId);
                                if (stream == null)
                                {
                                    LogVerbose("Cannot create the stream for '" + streamFrame.StreamId + "'");
                                    break;
                                }
                            }
                            // A first frame here means one with no offset field or with offset
                            // zero.
                            if (!streamFrame.HasOffset() || streamFrame.Offset == 0)
                            {
                                //The callback is raised only for the first frame of the stream.
                                OnStreamOpened(streamFrame.StreamId);
                            }
                            if (streamFrame.Data.Length != 0)
                            {
                                // ReceiveFrame returns the bytes ready for delivery, or null. The
                                // receive credit is counted from the frame's length whether or not
                                // anything is delivered.
                                byte[] received = stream.ReceiveFrame(streamFrame);
                                if (received != null)
                                {
                                    OnStreamData(streamFrame.StreamId, received, 0, received.Length);
                                }
                                stream.GetFlowControl().AddBytesRead(streamFrame.Data.Length);
                            }
                            // Only streams whose GetStreamType() returns 3 are finished and
                            // removed on FIN; other streams stay in the manager.
                            if (streamFrame.IsFinished() && stream.GetStreamType() == 3)
                            {
                                OnStreamFinished(streamFrame.StreamId);
                                streams.RemoveStream(streamFrame.StreamId);
                            }

                            break;
                        }
                    case 16:
                        {
                            //MAX_DATA
                            MaxDataFrame maxDataFrame = (MaxDataFrame)frame;
                            // Raises the connection send window that BuildApplicationPacket
                            // checks.
                            flowControl.UpdateSendWindow(maxDataFrame.MaxData);
                            break;
                        }
                    case 17:
                        { //MAX_STREAM_DATA
                            MaxStreamDataFrame maxStreamDataFrame = (MaxStreamDataFrame)frame;
                            QuicStream stream = streams.GetStream(maxStreamDataFrame.StreamId);
                            if (stream == null)
                            {
                                CloseWithError(ErrorProtocolViolation, "Received a MAX_STREAM_DATA for an unknown stream: " + maxStreamDataFrame.StreamId);
                                break;
                            }
                            stream.GetFlowControl().UpdateSendWindow(maxStreamDataFrame.MaxStreamData);
                            break;
                        }
                    case 18:
                        { //MAX_STREAMS (bidirectional)
                            MaxStreamsFrame maxStreamsFrame = (MaxStreamsFrame)frame;
                            // Stream limits only ever grow; a frame that does not raise the limit
                            // is ignored.
                            if (maxStreamsFrame.MaxStreams > streams.GetLocalBidiLimit())
                            {
                                streams.SetLocalBidiLimit(maxStreamsFrame.MaxStreams);
                            }
                            else
                            {
                                LogVerbose("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it");
                            }
                            break;
                        }
                    case 19:
                        { //MAX_STREAMS (unidirectional)
                            MaxStreamsFrame maxStreamsFrame = (MaxStreamsFrame)frame;
                            if (maxStreamsFrame.MaxStreams > streams.GetLocalUniLimit())
                            {
                                streams.SetLocalUniLimit(maxStreamsFrame.MaxStreams);
                            }
                            else
                            {
                                LogVerbose("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it");
                            }
                            break;
                        }
                    case 20:
                        { //DATA_BLOCKED
                            // The peer is answered with MAX_DATA only when the flow controller
                            // says the receive window is due for an update.
                            if (flowControl.ShouldUpdateReceiveWindow())
                            {
                                SendFlowControlBlocked(false, -1);
                            }
                            else
                            {
                                LogVerbose("Received a DATA_BLOCKED frame, but the receive window is large enough, ignore it");
                            }
                            break;
                        }
                    case 21:
                        { //STREAM_DATA_BLOCKED
                            StreamDataBlockedFrame blockedFrame = (StreamDataBlockedFrame)frame;
                            QuicStream stream = streams.GetStream(blockedFrame.StreamId);
                            if (stream == null)
                            {
                                CloseWithError(ErrorProtocolViolation, "Received a STREAM_DATA_BLOCKED for an unknown stream: " + blockedFrame.StreamId);
                                break;
                            }
                            if (stream.GetFlowControl().ShouldUpdateReceiveWindow())
                            {
                                SendFlowControlBlocked(true, blockedFrame.StreamId);
                            }
                            else
                            {
                                LogVerbose("Received a STREAM_DATA_BLOCKED frame for stream: " + blockedFrame.StreamId + ", but the receive window is large enough, ignore it");
                            }
                            break;
                        }
                    case 22:
                        { //STREAMS_BLOCKED
                            RaiseError(ErrorUnsupported, "Received STREAMS_BLOCKED frame");
                            break;
                        }
                    case 23:
                        { //STREAMS_BLOCKED
                            RaiseError(ErrorUnsupported, "Received STREAMS_BLOCKED frame");
                            break;
                        }
                    case 24:
                        { //NEW_CONNECTION_ID
                            NewConnectionIdFrame newIdFrame = (NewConnectionIdFrame)frame;
                            // Stored with its sequence number; this frame does not change the id
                            // used for sending.
                            connectionIds.AddRemoteConnectionId(newIdFrame.ConnectionId, newIdFrame.SequenceNumber);
                            break;
                        }
                    case 25:
                        {
                            CloseWithError(ErrorUnsupported, "Receive unsupported frame: RETIRE_CONN_ID");
                            break;
                        }
                    case 26:
                        {
                            CloseWithError(ErrorUnsupported, "Receive unsupported frame: PATH_CHALLENGE");
                            break;
                        }
                    case 27:
                        {
                            CloseWithError(ErrorUnsupported, "Receive unsupported frame: PATH_RESPONSE");
                            break;
                        }
                    case 28:
                    case 29:
                        { //CONNECTION_CLOSE
                            ConnectionCloseFrame closeFrame = (ConnectionCloseFrame)frame;
                            // CloseConnection(false) cleans up and then throws the peer's error,
                            // which ends frame processing and reaches OnDataIn's catch.
                            CloseConnection(false, closeFrame);
                            break;
                        }
                    case 30: //HANDSHAKE_DONE (0x1e)
                        {
                            // On the client, HANDSHAKE_DONE discards the Handshake keys and sets
                            // the Connected state that RunAction(0) waits for.
                            if (IsClient())
                            {
                                ConfirmHandshake();
                                state = StateConnected;
                                OnDisconnected(0, "OK");
                            }
                            else
                            {
                                RaiseError(ErrorProtocolViolation, "Ignore HANDSHAKE_DONE frame sent by the client.");
                            }
                            break;
                        }
                }
            }

            // The receive manager uses this record to build later ACK frames. When idle tracking
            // is on, receipt stamps both times, so the next ack-eliciting send refreshes activity
            // again.
            receiveManager.ReceivePacket(packet);
            if (idleTimeout > 0)
            {
                lastActivityTime = ArrayUtil.CurrentTimeMillis();
                lastReceiveTime = lastActivityTime;
            }
        }
        private long FindSupportedVersion(long[] offeredVersions)
        {
            // The offered list is the outer loop, so the server's order decides; for example,
            // offered {X, 1} with X unsupported returns 1, and no match returns -1.
            for (int i = 0; i < offeredVersions.Length; i++)
            {
                for (int j = 0; j < supportedVersions.Length; j++)
                {
                    if (offeredVersions[i] == supportedVersions[j])
                    {
                        return offeredVersions[i];
                    }
                }
            }
            return -1;
        }
        /// <summary>
        /// Reports through RaiseError, then logs at INFO; neither step changes the connection
        /// state.
        /// </summary>
        public void CloseWithError(int code, string message)
        {
            RaiseError(code, message);
            LogInfo("ERROR: " + message);
        }

        public void LogDebug(string message)
        {
            // Levels are 3 for DEBUG, 2 for VERB and 1 for INFO; a message is passed on only when
            // the current log level is at least its own.
            if (GetLogLevel() >= 3)
            { OnLogMessage(3, message, "DEBUG"); }
        }
        public void LogVerbose(string message)
        {
            if (GetLogLevel() >= 2)
            { OnLogMessage(2, message, "VERB"); }
        }
        public void LogInfo(string message)
        {
            if (GetLogLevel() >= 1)
            { OnLogMessage(1, message, "INFO"); }
        }


        /// <summary>
        /// Ready to output the congestion control log
        /// </summary>
        /// <returns></returns>
        public bool ShouldLogCongestionControl()
        {
            // Helper classes ask these methods before writing detail logs; each needs log level 3
            // and its own flag.
            return logLevel >= 3 && logCongestionControl;
        }

        public bool ShouldLogFlowControl()
        {
            return logLevel >= 3 && logFlowControl;
        }

        public bool ShouldLogRtt()
        {
            return logLevel >= 3 && logRtt;
        }

        public bool ShouldLogLossDetection()
        {
            return logLevel >= 3 && logLossDetection;
        }

        public bool ShouldLogReceivedPackets()
        {
            return logLevel >= 3 && logReceivedPackets;
        }
        #endregion
        #region Sender Thread
        /// <summary>
        /// Start the sender thread. This thread will periodically send the buffered frames to the remote server.
        /// </summary>
        private void StartSenderThread()
        {
            // The thread is a background thread only if the inherited backgroundThreads setting
            // says so.
            senderThread = new System.Threading.Thread(RunSender);
            senderThread.IsBackground = backgroundThreads;
            senderThread.Name = "QUIC-Sender-Thread";
            senderThread.Start();
        }

        private void StopSenderThread()
        {
            // Setting Idle makes SenderLoop leave its loop; the caller then pumps DoEvents until
            // RunSender's finally clears senderThread.
            state = StateIdle;
            lock (syncRoot)
            {
                while (senderThread != null)
                {
                    DoEvents();
                }
            }
        }

        private void RunSender()
        {
            try
            {
                // A failure in the loop is reported with its own error code; the finally block
                // clears senderThread so that StopSenderThread still finishes.
                SenderLoop();
            }
            catch (Exception ex)
            {
                RaiseError(NativeException.GetErrorCode(ex), "Sender loop failed: " + NativeException.GetErrorMessage(ex));
            }
            finally
            {
                senderThread = null;
            }
        }

        private void SenderLoop()
        {
            // Runs until StopSenderThread sets Idle; each pass does all its work while holding
            // syncRoot.
            while (state != StateIdle)
            {
                lock (syncRoot)
                {
                    // Blocked notices and ACKs are queued first so the packet built in this pass
                    // can carry them, and the loss timer may set probeRequest before it is read.
                    QueueBlockedFrames();
                    QueueAcks();
                    CheckLossDetectionTimer();
                    bool sent = false;
                    switch (probeRequest)
                    {
                        case ProbeNone:
                            // Because of the short-circuit ||, at most one packet is sent per
                            // pass. Initial goes first, then Handshake; before confirmation only a
                            // pending application ACK may go out in a short-header packet.
                            sent = TrySend(SpaceInitial, false);
                            sent = sent || TrySend(SpaceHandshake, false);
                            if (handshakeConfirmed)
                            {
                                sent = sent || TrySend(SpaceApplication, false);
                            }
                            else
                            {
                                sent = sent || SendPendingAck();
                            }
                            break;
                        // A probe pass sends only in the requested space and always forces a send:
                        // a queued packet, a resent unacknowledged packet, or a PING.
                        case ProbeInitial:
                            sent = TrySend(SpaceInitial, true);
                            break;
                        case ProbeHandshake:
                            sent = TrySend(SpaceHandshake, true);
                            break;
                        case ProbeApplication:
                            sent = TrySend(SpaceApplication, true);
                            break;
                    }
                    // The probe request is one-shot; a request made during this pass is cleared
                    // along with it.
                    probeRequest = ProbeNone;
                    //If there is an idle timeout, send a keep alive packet before the timeout
                    if (!sent && idleTimeout > 0 && lastActivityTime > 0 && keepAlive)
                    {
                        // For example, with idleTimeout 30000, last activity at 100000 and now at
                        // 129500, 500 ms remain, so an application packet or a PING is forced.
                        long remaining = (idleTimeout + lastActivityTime) - ArrayUtil.CurrentTimeMillis();
                        if (remaining > 0 && remaining < 1000)
                        {  //Less than 1 s
                            sent = TrySend(SpaceApplication, true);
                        }
                    }
                    if (!sent)
                    {
                        // If nothing was sent, the thread waits on syncRoot for up to the delay; a
                        // delay of zero or less loops again at once.
                        int delay = GetSendDelay();
                        if (delay > 0)
                        {
                            ThreadWaiter.Wait(syncRoot, delay);
                        }
                    }
                }
            }

            LogDebug("Sender thread exited.");
            senderThread = null;
        }

        /// <summary>
        /// Find the minimum time to next sending
        /// </summary>
        /// <returns></returns>
        private int GetSendDelay()
        {
            // Before confirmation the delay is 0, so the loop keeps polling. After it, the delay
            // is 20 ms when no ACK deadline is pending, otherwise the time to that deadline capped
            // at 20; a deadline 5 ms away gives 5.
            if (!handshakeConfirmed)
            {
                return 0;
            }
            long earliestDeadline = receiveManager.GetEarliestAckDeadline();
            if (earliestDeadline == 0)
            {
                return 20; //No unacked packet, the minimum send interval is 20ms
            }

            //The time left until the earliest ACK deadline
            return Math.Min(20, (int)(earliestDeadline - ArrayUtil.CurrentTimeMillis()));
        }

        private bool TrySend(int space, bool force)
        {
            // Initial and Handshake send queued packets, while the application space builds a
            // packet from pending frames.
            bool sent = false;
            if (space == SpaceInitial || space == SpaceHandshake)
            {
                sent = SendHandshakePacket(space, force);
            }
            else if (space == SpaceApplication)
            {
                sent = SendApplicationPacket();
            }
            if (sent)
            {
                return true;
            }

            // A forced send with nothing queued falls back to a PING probe and always reports that
            // something was sent.
            if (!force)
            {
                return false;
            }
            SendProbe(space);
            return true;
        }
        private bool SendPendingAck()
        {
            // Takes only the newest AckFrame, searching from the end; BuildShortHeaderPacket may
            // add another ACK from the receive manager.
            AckFrame ack = null;
            for (int i = pendingFrames.Count - 1; i >= 0; i--)
            {
                Frame2 frame = (Frame2)pendingFrames[i];
                if (frame is AckFrame)
                {
                    ack = (AckFrame)frame;
                    pendingFrames.RemoveAt(i);
                    break;
                }
            }
            if (ack == null)
            {
                return false;
            }
            Packet packet = BuildShortHeaderPacket(ack);
            SendPacket(packet);
            return true;

        }

        private bool SendHandshakePacket(int space, bool force)
        {
            // The oldest queued packet of the space is sent first. With none queued, a forced send
            // resends an unacknowledged packet from the loss detector.
            int index = FindPacketIndex(pendingPackets, space);
            if (index < 0)
            {
                if (!force)
                {
                    return false;
                }
                // If the loss detector has no packet to resend, false is returned, and TrySend
                // then sends a PING probe.
                SentPacket probe = lossDetector.DequeueProbePacket(space);
                if (probe == null)
                {
                    return false;
                }
                // The index is taken before the Add so that it points at the packet about to be
                // appended.
                index = pendingPackets.Count;
                ObjectList probeFrames = probe.GetPacket().GetFrames();
                for (int j = probeFrames.Count - 1; j >= 0; j--)
                {
                    if (probeFrames[j] is AckFrame)
                    {
                        probeFrames.RemoveAt(j);
                        break;
                    }
                }

                // The last AckFrame in the old packet is removed, and the remaining frames are
                // rebuilt into a new packet with a new number in the same space; space 0 gives an
                // Initial packet.
                Packet resent = space != 0 ? BuildHandshakePacket(probeFrames) : BuildInitialPacket(probeFrames);
                if (ShouldLogLossDetection())
                {
                    LogDebug("PTO timeout during handshake, resent an unacked packet: " + probe.GetPacket());
                }
                pendingPackets.Add(resent);
            }
            Packet packet = (Packet)pendingPackets[index];
            pendingPackets.RemoveAt(index);
            SendPacket(packet);
            return true;
        }
        private bool SendApplicationPacket()
        {
            ShortHeaderPacket packet = BuildApplicationPacket();
            if (packet == null)
            {
                return false;
            }
            SendPacket(packet);
            return true;
        }

        private ShortHeaderPacket BuildApplicationPacket()
        {
            // The size limit is the smaller of MaxPacketSize and the available congestion window,
            // so a window of 800 gives a limit of 800. A window of 0 or less allows only one ACK
            // frame.
            int limit = MaxPacketSize;
            int size = 0;
            ObjectList frames = new ObjectList();
            bool ackOnly = false;
            long cwnd = congestion.GetAvailableCongestionWindow();
            if (cwnd <= 0)
            {
                ackOnly = true;
            }
            else if (cwnd < limit)
            {
                limit = (int)cwnd;
            }

            // Frames are taken newest first, and the first frame that does not fit stops the scan;
            // it and older frames wait for the next packet. Non-ACK frames passed over in ACK-only
            // mode stay queued.
            for (int i = pendingFrames.Count - 1; i >= 0; i--)
            {
                Frame2 frame = (Frame2)pendingFrames[i];
                if (ackOnly && !(frame is AckFrame)) { continue; }
                int frameLength = frame.GetEncodedLength();
                if (size + frameLength > limit)
                {
                    break;
                }
                frames.Add(frame);
                size += frameLength;
                pendingFrames.RemoveAt(i);
                if (ackOnly) { break; }
            }

            // Stream data is added only when the connection send window is open and the packet is
            // not ACK-only.
            if (flowControl.GetSendWindowAvailable() > 0 && !ackOnly && scheduledStreams.Count > 0)
            {
                //write Stream
                while (scheduledStreams.Count > 0)
                {
                    // A further stream is taken only while 128 bytes of room are left; with a
                    // limit of 1200 and 1100 bytes used, the loop stops.
                    if (128 + size > limit)
                    {
                        break;
                    }
                    // Streams whose own send window is zero are skipped; if every scheduled stream
                    // is blocked, no stream data goes into this packet.
                    int index = 0;
                    QuicStream stream = (QuicStream)scheduledStreams[0];
                    //Skip all streams with 0 window
                    if (stream.GetFlowControl().GetSendWindowAvailable() == 0)
                    {
                        while (stream.GetFlowControl().GetSendWindowAvailable() == 0)
                        {
                            index++;
                            if (index >= scheduledStreams.Count)
                            {
                                break;
                            }
                            stream = (QuicStream)scheduledStreams[index];
                        }
                        if (index >= scheduledStreams.Count)
                        {
                            break;
                        }
                    }
                    // The chosen stream leaves the round-robin list, and DequeueFrame returns a
                    // frame that fits in the remaining bytes, or null.
                    scheduledStreams.RemoveAt(index);
                    int available = limit - size;
                    StreamFrame streamFrame = stream.DequeueFrame(available);
                    if (streamFrame != null)
                    {
                        frames.Add(streamFrame);
                        size += streamFrame.GetEncodedLength();
                    }
                    else if (stream.IsClosed())
                    {
                        //Abort incoming.
                        ObjectList outgoing = stream.GetOutgoingFrames();
                        // When a closed stream has no data frame, its outgoing frames are all
                        // added; the stream is then finished and removed from the manager, which
                        // ends the wait in CloseStream.
                        for (int j = 0; j < outgoing.Count; j++)
                        {
                            Frame2 outgoingFrame = (Frame2)outgoing[j];
                            frames.Add(outgoingFrame);
                            size += outgoingFrame.GetEncodedLength();
                        }
                        OnStreamFinished(stream.GetStreamId());
                        streams.RemoveStream(stream.GetStreamId());
                    }
                    // A stream goes back to the tail while it still has data, or after a closed
                    // stream produced a data frame, giving one frame per stream per turn.
                    // Otherwise its id leaves the set so that ScheduleStream can queue it again.
                    if ((!stream.IsClosed() && stream.HasPendingData()) || (stream.IsClosed() && streamFrame != null))
                    { //If there is still data to send, push it back
                        scheduledStreams.Add(stream);
                    }
                    else
                    {
                        //remove from round robin
                        scheduledStreamIds.Remove(stream.GetStreamId());
                    }
                }
            }
            // A null return tells SendApplicationPacket that nothing was sent.
            if (frames.Count == 0)
            {
                return null;
            }
            return BuildShortHeaderPacket(frames);
        }

        private void SendProbe(int space)
        {
            // A probe is a PING with padding; the Initial probe is padded with 1199 bytes, the
            // others with 3.
            ObjectList frames = new ObjectList();
            frames.Add(new PingFrame());
            Packet packet = null;
            switch (space)
            {
                case SpaceInitial:
                    frames.Add(new PaddingFrame(1199));
                    packet = BuildInitialPacket(frames);
                    break;
                case SpaceHandshake:
                    frames.Add(new PaddingFrame(3));
                    packet = BuildHandshakePacket(frames);
                    break;
                case SpaceApplication:
                    frames.Add(new PaddingFrame(3));
                    packet = BuildShortHeaderPacket(frames);
                    break;
            }
            SendPacket(packet);
        }


        /**
         * Queues DATA_BLOCKED and STREAM_DATA_BLOCKED frames when the send window is exhausted.
         */
        private void QueueBlockedFrames()
        {
            // The connection notice depends only on the flow controller, while stream notices are
            // checked only for streams still waiting in scheduledStreams.
            if (flowControl.TryUpdateBlockedOffset())
            {
                QueueFrame(new DataBlockedFrame(flowControl.GetBlockedOffset()));
            }

            for (int i = 0; i < scheduledStreams.Count; i++)
            {
                QuicStream stream = (QuicStream)scheduledStreams[i];
                if (stream.GetFlowControl().TryUpdateBlockedOffset())
                {
                    QueueFrame(new StreamDataBlockedFrame(stream.GetStreamId(), stream.GetFlowControl().GetBlockedOffset()));
                }
            }
        }


        /**
         * Queues the pending ACK frames of every packet number space.
         */
        private void QueueAcks()
        {
            // Initial ACKs are wrapped in packets padded to MaxPacketSize, while Handshake ACK
            // packets are not padded; both go into pendingPackets ahead of any application frame.
            if (!handshakeConfirmed)
            {
                //Send the handshake ACKs in separate packets so that they are not path-dependent.
                AckFrame initialAck = receiveManager.GenerateAck(SpaceInitial, true);
                if (initialAck != null)
                {
                    pendingPackets.Add(BuildInitialAckPacket(initialAck));
                }
                AckFrame handshakeAck = receiveManager.GenerateAck(SpaceHandshake, true);
                if (handshakeAck != null)
                {
                    pendingPackets.Add(BuildHandshakeAckPacket(handshakeAck));
                }
            }
            // The application ACK is always queued as a frame, so it rides in the next
            // short-header packet.
            AckFrame applicationAck = receiveManager.GenerateAck(SpaceApplication, true);
            if (applicationAck != null)
            {
                QueueFrame(applicationAck);
            }

        }

        private void CheckLossDetectionTimer()
        {
            // A deadline of 0 means the timer is not armed; otherwise the timeout handler runs
            // once the deadline has passed.
            long deadline = lossDetector.lossDetectionDeadline;
            if (deadline > 0 && ArrayUtil.CurrentTimeMillis() > deadline)
            {
                lossDetector.OnLossDetectionTimeout();
            }
        }

        // Send the buffered handshake data.
        public void AdvanceHandshake(byte[] data)
        {
            Packet packet = null;
            switch (state)
            {
                case StateInitial:
                case StateRetry:
                    {
                        ObjectList initialList = new ObjectList();
                        // The current local connection id is recorded in the transport parameters
                        // before they are written into the ClientHello.
                        localParameters.InitialSourceConnectionId = connectionIds.LocalConnectionId();
                        LogVerbose("Transport Parameter: " + localParameters);
                        byte[] clientHello = tls.BuildClientHello(localParameters);
                        CryptoFrame cryptoFrame = new CryptoFrame(0, clientHello);
                        initialList.Add(cryptoFrame);
                        AckFrame ack = receiveManager.GenerateAck(SpaceInitial, true);
                        if (ack != null)
                        {
                            initialList.Add(ack);
                        }
                        // The padding fills the packet to MaxPacketSize; for example, a 300-byte
                        // ClientHello with no ACK gets 900 bytes of padding.
                        initialList.Add(new PaddingFrame(MaxPacketSize - clientHello.Length - (ack == null ? 0 : ack.GetEncodedLength())));

                        InitialPacket initialPacket = BuildInitialPacket(initialList);
                        // Keys are derived from the destination id actually placed in the packet,
                        // so the changed remote id after a Retry yields new keys.
                        tls.DeriveHandshakeKeys(initialPacket.GetDestinationConnectionId());
                        pendingPackets.Add(initialPacket);
                        return;
                    }
                case StateHandshake:
                    {
                        ObjectList handshakeList = new ObjectList();
                        // This branch reads data.Length, so it needs non-null data; the only
                        // callers shown pass null in the Initial and Retry states.
                        CryptoFrame cryptoFrame = new CryptoFrame(0, data);
                        handshakeList.Add(cryptoFrame);
                        AckFrame ack = receiveManager.GenerateAck(SpaceHandshake, true);
                        if (ack != null)
                        {
                            handshakeList.Add(ack);
                        }
                        handshakeList.Add(new PaddingFrame(MaxPacketSize - data.Length - (ack == null ? 0 : ack.GetEncodedLength())));

                        HandshakePacket handshakePacket = BuildHandshakePacket(handshakeList);
                        pendingPackets.Add(handshakePacket);
                        // After queuing its Handshake packet, the client drops the Initial space,
                        // its queued packets and its keys.
                        if (IsClient())
                        {
                            //discard initial key
                            DiscardKeys(SpaceInitial);
                        }
                        break;
                    }
                case StateConnected:
                    {
                        // In the Connected state, an empty short-header packet is sent at once on
                        // the calling thread instead of being queued.
                        ShortHeaderPacket shortPacket = new ShortHeaderPacket();
                        shortPacket.SetDestinationId(connectionIds.RemoteConnectionId());//DestConnectionID
                        shortPacket.SetPacketNumber(lossDetector.LastSentTime++);
                        shortPacket.SetDestinationId(connectionIds.RemoteConnectionId());
                        packet = shortPacket;
                        SendPacket(packet);
                        break;
                    }
            }
        }
        private void SendPacket(Packet packet)
        {
            try
            {
                // The shared buffer is cleared first, so each packet starts at offset zero before
                // TLS protection is applied.
                outBuffer.Clear();
                packet.WriteTo(outBuffer, tls);
                // The packet is recorded with the loss detector before it is handed to the socket.
                lossDetector.OnPacketSent(packet);
                if (GetLogLevel() >= 2)
                { LogVerbose(string.Concat("==>", packet)); }
                // In server mode the bytes go to the SendDatagram hook; in client mode they go to
                // SendRaw.
                if (IsServer())
                {
                    byte[] datagram = outBuffer.ToArray();
                    SendDatagram(datagram, 0, datagram.Length);
                }
                else
                {
                    // On would-block, canSend is cleared and the loop pumps DoEvents until
                    // OnReadyToSend sets it, then resends the same buffer.
                    while (true)
                    {
                        try
                        {
                            while (!canSend)
                            {
                                DoEvents();
                            }
                            SendRaw(outBuffer.GetBuffer(), 0, outBuffer.GetLength());
                            break;
                        }
                        catch (NativeException ex)
                        {
                            if (ex.GetCode() == ErrorWouldBlock)
                            {
                                canSend = false;
                            }
                            else
                            {
                                throw ex;
                            }
                        }
                    }
                }
                // Only the first ack-eliciting send after a receipt moves lastActivityTime, and
                // zeroing lastReceiveTime blocks later updates until the next receipt.
                if (lastReceiveTime > 0 && packet.HasAckElicitingFrame())
                {
                    lastActivityTime = ArrayUtil.CurrentTimeMillis();
                    lastReceiveTime = 0;
                }
            }
            catch (Exception)
            {
                // Every failure, including socket errors, becomes an ErrorSend report and is not
                // rethrown.
                RaiseError(ErrorSend, "Failed to send packet.");
            }
        }

        /// <summary>
        /// Output hook called by SendPacket in server mode with the encoded packet bytes.
        /// </summary>
        protected internal virtual void SendDatagram(byte[] data, int offset, int length)
        {
        }


        #endregion
        #region Packet Builder
        /**
         * Returns the index of the first packet of the given packet number space, or -1.
         */
        private int FindPacketIndex(ObjectList packets, int space)
        {
            if (packets == null || packets.Count == 0)
            {
                return -1;
            }
            int index = 0;
            // Linear scan for the first packet of the given type; for example, the list
            // [Handshake, Initial] with SpaceInitial gives 1.
            for (; index < packets.Count; index++)
            {
                Packet packet = (Packet)packets[index];
                if (space == SpaceInitial)
                {
                    if (packet is InitialPacket) break;
                }
                else if (space == SpaceHandshake)
                {
                    if (packet is HandshakePacket) break;
                }
                else if (space == SpaceApplication)
                {
                    if (packet is ShortHeaderPacket) break;
                }
                else
                {
                    // An unknown space index matches the first entry, so it returns 0 for any
                    // non-empty list.
                    break;
                }
            }
            if (index < packets.Count)
            {
                return index;
            }
            return -1;
        }

        /**
         * Build a padded Initial packet that carries a single frame.
         */
        private InitialPacket BuildInitialAckPacket(Frame2 frame)
        {
            ObjectList frames = new ObjectList();
            frames.Add(frame);
            // The padding brings the ACK packet up to MaxPacketSize.
            frames.Add(new PaddingFrame(MaxPacketSize - frame.GetEncodedLength()));
            InitialPacket packet = BuildInitialPacket(frames);
            return packet;
        }


        /**
         * Build an Initial packet.
         */
        private InitialPacket BuildInitialPacket(ObjectList frames)
        {
            InitialPacket packet = new InitialPacket(version);
            packet.SetSourceConnectionId(connectionIds.LocalConnectionId());//SourceConnectionID
            packet.SetDestinationConnectionId(connectionIds.RemoteConnectionId());//DestConnectionID
            packet.SetPacketNumber(lossDetector.EarliestLossTime++);
            // Every Initial carries the current token, which stays empty until a Retry is
            // accepted.
            packet.SetToken(token);
            for (int i = 0; i < frames.Count; i++)
            {
                Frame2 frame = (Frame2)frames[i];
                packet.AddFrame(frame);
            }
            return packet;
        }

        /**
         * Build a Handshake packet that carries a single frame.
         */
        private HandshakePacket BuildHandshakeAckPacket(Frame2 frame)
        {
            ObjectList frames = new ObjectList();
            frames.Add(frame);
            HandshakePacket packet = BuildHandshakePacket(frames);
            return packet;
        }

        /**
         * Build a Handshake packet.
         */
        private HandshakePacket BuildHandshakePacket(ObjectList frames)
        {
            HandshakePacket packet = new HandshakePacket(version);
            // Connection ids come from connectionIds at build time, so packets built after a Retry
            // use the new remote id.
            packet.SetSourceConnectionId(connectionIds.LocalConnectionId());//SourceConnectionID
            packet.SetDestinationConnectionId(connectionIds.RemoteConnectionId());//DestConnectionID
            packet.SetPacketNumber(lossDetector.LastLossCheckTime++);
            packet.SetSourceConnectionId(connectionIds.LocalConnectionId());//SourceConnectionID
            packet.SetDestinationConnectionId(connectionIds.RemoteConnectionId());//DestConnectionID
            for (int i = 0; i < frames.Count; i++)
            {
                Frame2 frame = (Frame2)frames[i];
                packet.AddFrame(frame);
            }
            return packet;
        }


        /// <summary>
        /// Build a short header packet that carries a single frame.
        /// </summary>
        /// <param name="frame"></param>
        /// <returns></returns>
        private ShortHeaderPacket BuildShortHeaderPacket(Frame2 frame)
        {
            ObjectList frames = new ObjectList();
            frames.Add(frame);
            return BuildShortHeaderPacket(frames);
        }

        /// <summary>
        /// Build a short header packet, adding the pending application ACK.
        /// </summary>
        /// <param name="frames"></param>
        /// <returns></returns>
        private ShortHeaderPacket BuildShortHeaderPacket(ObjectList frames)
        {
            // Space 2 is the application space. Any pending application ACK is appended to the
            // caller's list, so every short-header packet can carry one.
            AckFrame ack = receiveManager.GenerateAck(2, true);
            if (ack != null)
            {
                frames.Add(ack);
            }
            ShortHeaderPacket packet = new ShortHeaderPacket();
            packet.SetDestinationId(connectionIds.RemoteConnectionId());//DestConnectionID
            packet.SetPacketNumber(lossDetector.LastSentTime++);
            packet.SetDestinationId(connectionIds.RemoteConnectionId());
            for (int i = 0; i < frames.Count; i++)
            {
                packet.AddFrame((Frame2)frames[i]);
            }
            return packet;
        }



        #endregion
        #region package API
        public bool IsReadyToSend() { return !IsClient() || (handshakeConfirmed || handshakeAcked); } //Either server, or the client received an ACK in the Handshake space.
        public bool GetHandshakeConfirmed() { return handshakeConfirmed; }
        public bool GetCanSend() { return canSend; }
        public TlsSession GetTlsSession() { return tls; }
        public RttStats GetRtt() { return rttStats; }
        public ConnectionFlowController GetFlowControl() { return flowControl; }
        public TransportParameters GetPeerParameters() { return peerParameters; }

        /// <summary>
        /// Returns how many bytes of application data may be sent now
        /// </summary>
        /// <returns></returns>
        public long GetAvailableSendCredit()
        {
            // Returns zero while the socket is in would-block; otherwise the smaller of the
            // congestion window and the connection send window, so 12000 and 5000 give 5000.
            if (!GetCanSend())
            {
                return 0;
            }
            return Math.Min(congestion.GetAvailableCongestionWindow(), flowControl.GetSendWindowAvailable());
        }

        public void MarkPacketSent(SentPacket sentPacket)
        {
            // Adds the packet's size to the congestion controller's bytes in flight.
            congestion.OnPacketSent(sentPacket.PacketSize);
        }

        public void ProcessAcks(ObjectList ackedPackets)
        {
            // The congestion controller is updated first. Then, for short-header packets only,
            // stream frames are confirmed to their streams and carried ACK frames tell the receive
            // manager which ranges reached the peer.
            congestion.OnPacketsAcked(ackedPackets);
            for (int i = 0; i < ackedPackets.Count; i++)
            {
                Packet packet = ((SentPacket)ackedPackets[i]).GetPacket();
                if (packet is ShortHeaderPacket)
                {
                    ObjectList frames = packet.GetFrames();
                    for (int k = 0; k < frames.Count; k++)
                    {
                        Frame2 frame = (Frame2)frames[k];
                        if (frame is StreamFrame)
                        {
                            StreamFrame streamFrame = (StreamFrame)frame;
                            QuicStream stream = streams.GetStream(streamFrame.StreamId);
                            if (stream != null)
                            {
                                stream.OnFrameAcked(streamFrame);
                            }
                            else
                            {
                                LogVerbose("Discard Ack Frames: " + streamFrame);
                            }
                        }
                        else if (frame is AckFrame)
                        {
                            receiveManager.OnAckSent(packet.GetPacketType(), (AckFrame)frame);
                        }
                    }
                }
            }
        }


        public void HandleLostPackets(ObjectList lostPackets)
        {
            // Lost bytes go to the congestion controller before the packets are requeued or split.
            congestion.OnPacketsLost(lostPackets);
            for (int i = 0; i < lostPackets.Count; i++)
            {
                Packet packet = ((SentPacket)lostPackets[i]).GetPacket();
                long oldNumber = packet.GetPacketNumber();
                // Lost Initial and Handshake packets are renumbered in place and queued again
                // whole in pendingPackets.
                if (packet is InitialPacket)
                {
                    Packet resent = packet;
                    resent.SetPacketNumber(lossDetector.EarliestLossTime++);

                    pendingPackets.Add(packet);
                    LogVerbose("Retransmit packet: OldPkNum(" + oldNumber + "), NewPkNum(" + packet.GetPacketNumber() + ")");
                }
                else if (packet is HandshakePacket)
                {
                    Packet resent = packet;
                    resent.SetPacketNumber(lossDetector.LastLossCheckTime++);
                    pendingPackets.Add(packet);
                    LogVerbose("Retransmit packet: OldPkNum(" + oldNumber + "), NewPkNum(" + packet.GetPacketNumber() + ")");
                }
                else if (packet is ShortHeaderPacket)
                {
                    // Lost short-header packets are split: stream data goes back to its stream,
                    // which is rescheduled, and every other frame rejoins pendingFrames.
                    ObjectList frames = packet.GetFrames();
                    for (int k = 0; k < frames.Count; k++)
                    {
                        Frame2 frame = (Frame2)frames[k];
                        if (frame is StreamFrame)
                        {
                            StreamFrame streamFrame = (StreamFrame)frame;
                            QuicStream stream = streams.GetStream(streamFrame.StreamId);
                            if (stream != null)
                            {
                                stream.OnFrameLost(streamFrame);
                                ScheduleStream(stream);
                            }
                        }
                        else
                        {
                            pendingFrames.Add(frame);
                        }
                    }
                }
                else
                {
                    // Any other packet type closes with error code -1.
                    CloseWithError(-1, "Unhandled loss packet for: " + packet.GetFlags());
                }
            }
        }


        public void RequestSend(int space, bool probeTimeout)
        {
            lock (syncRoot)
            {
                // An application send is allowed only as a probe; any other application request is
                // reported as an error and ignored.
                if (!probeTimeout && space == SpaceApplication)
                {
                    CloseWithError(-1, "Error: Required to sending APP ack eliciting packet when it's not PTO timeout");
                    return;
                }
                // Only the most recent request is kept, and SenderLoop serves it once on its next
                // pass.
                switch (space)
                {
                    case SpaceInitial:
                        probeRequest = ProbeInitial;
                        break;
                    case SpaceHandshake:
                        probeRequest = ProbeHandshake;
                        break;
                    case SpaceApplication:
                        probeRequest = ProbeApplication;
                        break;
                }
            }
        }

        public void OnSendTimer()
        {
        }

        public void DiscardKeys(int space)
        {
            // In-flight packets of the space are dropped from loss detection, and their bytes are
            // taken out of the congestion window.
            ObjectList discarded = lossDetector.DiscardPacketSpace(space);
            congestion.OnPacketsDiscarded(discarded);
            // The loop runs backward so that removals do not shift the entries still to be
            // checked.
            for (int i = pendingPackets.Count - 1; i >= 0; i--)
            { //Remove everything in the discarded space, no need after key change
                if (((Packet)pendingPackets[i]).GetPacketType() == space)
                {
                    pendingPackets.RemoveAt(i);
                }
            }
            // For the application space only the steps above happen; no discard flag is set.
            if (space == SpaceInitial)
            {
                initialKeyDiscarded = true;
                LogVerbose("Discard Initial Key");
            }
            else if (space == SpaceHandshake)
            {
                handshakeKeyDiscarded = true;
                LogVerbose("Discard Handshake Key");
            }

        }

        public bool ZeroRttRejected()
        {
            return false;
        }

        public void SendFlowControlBlocked(bool forStream, long streamId)
        {
            if (!forStream)
            {
                // Answers a blocked peer with the controller's new receive limit, queued for the
                // next application packet.
                QueueFrame(new MaxDataFrame(flowControl.GetReceiveWindowUpdate()));
            }
            else
            {
                // The stream must exist; the one caller checks this first.
                QuicStream stream = streams.GetStream(streamId);
                QueueFrame(new MaxStreamDataFrame(streamId, stream.GetFlowControl().GetReceiveWindowUpdate()));
            }
        }
        #endregion

        public void ApplyPeerParameters()
        {
            // Re-parsed from the TLS session each time; the peer's initial max data opens the
            // connection send window.
            peerParameters = tls.ParseTransportParameters();
            LogVerbose("Transport Parameter (Peer): " + peerParameters);
            flowControl.UpdateSendWindow(peerParameters.InitialMaxData);
            // The smaller of the two timeouts is used when either is non-zero; for example, local
            // 30000 and peer 10000 give 10000.
            if (peerParameters.MaxIdleTimeout != 0 || localParameters.MaxIdleTimeout != 0)
            {
                idleTimeout = peerParameters.MaxIdleTimeout < localParameters.MaxIdleTimeout ? peerParameters.MaxIdleTimeout : localParameters.MaxIdleTimeout;
            }
            else
            {
                idleTimeout = 0;
            }
            // Limits granted to the peer come from the local parameters, while limits on our own
            // streams come from the peer's.
            streams.SetRemoteBidiLimit(localParameters.InitialMaxStreamsBidi);
            streams.SetRemoteUniLimit(localParameters.InitialMaxStreamsUni);
            streams.SetLocalBidiLimit(peerParameters.InitialMaxStreamsBidi);
            streams.SetLocalUniLimit(peerParameters.InitialMaxStreamsUni);
        }


        public void OnHandshakeComplete()
        {
            // 1-RTT datagrams cached before the application key existed are replayed now.
            OnKeyAvailable(KeyLevelApplication);
            // A server confirms at once, while the client waits for HANDSHAKE_DONE.
            if (!IsClient())
            {
                ConfirmHandshake();
            }
        }

        public void ConfirmHandshake()
        {
            // The flag is set before the Handshake keys are discarded, so OnDataIn stops caching
            // early datagrams from here on.
            handshakeConfirmed = true;
            initialCrypto.Reset();
            handshakeCrypto.Reset();
            DiscardKeys(SpaceHandshake);
        }


        public void QueueFrame(Frame2 frame)
        {
            // Appended at the end, so the next application packet takes it before any older
            // frames.
            pendingFrames.Add(frame);
        }

        public void OnKeyAvailable(int keyLevel)
        {
            if (keyLevel == KeyLevelInitial)
            {
            }
            else if (keyLevel == KeyLevelHandshake)
            {
                LogDebug("Handshake key is available");
                // Each cached datagram is fed back through OnDataIn, with events flushed after
                // each one; a failure is reported and the loop moves on to the next datagram.
                if (pendingHandshakePackets.Count > 0)
                {
                    LogDebug("Pending Handshake packets count: " + pendingHandshakePackets.Count + ", try to decrypt them");
                    for (int i = 0; i < pendingHandshakePackets.Count; i++)
                    {
                        try
                        {
                            OnDataIn((byte[])pendingHandshakePackets[i], GetRemoteAddress(), GetRemotePort());
                            FlushEvents();
                        }
                        catch (Exception ex)
                        {
                            CloseWithError(NativeException.GetErrorCode(ex), "Failed to parse the queued handshake packet: " + NativeException.GetErrorMessage(ex));
                        }
                    }
                    // The cache is emptied only after every entry has been tried.
                    pendingHandshakePackets.Clear();
                }
            }
            else if (keyLevel == KeyLevelApplication)
            {
                LogDebug("App key is available");
                // Same replay as above, for 1-RTT datagrams cached before the application key.
                if (pendingAppPackets.Count > 0)
                {
                    LogDebug("Pending App packets count: " + pendingAppPackets.Count + ", try to decrypt them");
                    for (int i = 0; i < pendingAppPackets.Count; i++)
                    {
                        try
                        {
                            OnDataIn((byte[])pendingAppPackets[i], GetRemoteAddress(), GetRemotePort());
                            FlushEvents();
                        }
                        catch (Exception ex)
                        {
                            CloseWithError(NativeException.GetErrorCode(ex), "Failed to parse the queued App packet: " + NativeException.GetErrorMessage(ex));
                        }
                    }
                    pendingAppPackets.Clear();
                }
            }
        }

        private void ScheduleStream(QuicStream stream)
        {
            // The stream id serves as both key and value; an id already present means the stream
            // is already in the round-robin list.
            if (ThreadWaiter.GetValue(scheduledStreamIds, stream.GetStreamId()) == null)
            {
                ThreadWaiter.SetValue(scheduledStreamIds, stream.GetStreamId(), stream.GetStreamId());
                scheduledStreams.Add(stream);
            }
        }
        #region Reset
        private void Initialize()
        {
            // The TLS session object is kept and reset, so settings such as server name and
            // certificates survive a reconnect.
            if (tls == null)
            {
                tls = new TlsSession(this);
            }
            else
            {
                tls.Reset();
            }
            // Every helper is rebuilt and receives this connection, and the flow controller reads
            // the current initialMaxData and maxConnectionWindow.
            peerParameters = null;
            connectionIds = new ConnectionIdSet();
            streams = new StreamManager(this);
            lossDetector = new LossDetector(this);
            receiveManager = new ReceiveManager(this);
            rttStats = new RttStats();
            congestion = new CongestionController(this);
            flowControl = new ConnectionFlowController(this, initialMaxData, maxConnectionWindow);

            // Queues are replaced rather than cleared, so none of the old entries remain.
            probeRequest = 0;
            handshakeConfirmed = false; //Handshake has completed
            handshakeAcked = false; //ACK received in the Handshake space
            scheduledStreamIds = new Hashtable();
            scheduledStreams = new ObjectList();
            pendingFrames = new ObjectList();
            pendingPackets = new ObjectList();

            initialKeyDiscarded = false;
            handshakeKeyDiscarded = false;
            // Idle tracking is off again until ApplyPeerParameters runs, and the Retry token is
            // dropped.
            idleTimeout = -1; lastReceiveTime = -1; lastActivityTime = -1;
            token = ByteConstants.EmptyBytes;

            // The crypto buffers and datagram caches are emptied, while the state, version, client
            // mode and local parameters are kept.
            initialCrypto.Reset();
            handshakeCrypto.Reset();
            pendingHandshakePackets.Clear();
            pendingAppPackets.Clear();
        }
        #endregion
        #region Client Events
        /// <summary>
        /// Event hooks with empty bodies; the connection code calls them at the points shown, and
        /// they return nothing to it.
        /// </summary>
        public virtual void OnDisconnected(int code, string description) { }
        public virtual void OnStatusChanged(string message, int code, string description) { }
        public virtual void OnClosed(int code, string description) { }
        public override void RaiseError(int code, string description) { }
        #endregion

        public override void OnReadyToSend()
        {
            // Lets SendPacket's would-block wait end so it can resend the buffered packet.
            canSend = true;
        }
        //Log
        public virtual void OnLogMessage(int level, string message, string logType) { }
        //Streams
        public virtual void OnStreamLimit(long streamId) { }
        public virtual void OnStreamOpened(long streamId) { }
        public virtual void OnStreamData(long streamId, byte[] data, int offset, int length) { }
        public virtual void OnStreamFinished(long streamId) { }
        public virtual void OnHandshakeNotice(string message) { }
        public virtual void OnSecureDataReceived(byte[] data, string host, string port, string status, bool[] accept) { }
        public virtual void OnSecureDataSent(string host, byte[] data, string port, string status, string description, bool[] accept) { }
        public virtual void OnTicketReceived(string name, string ticket) { }
        public virtual void OnTlsInfo(string protocol, string cipher, string keyExchange, int[] strengths, string[] names, string[] values, string[] extras) { }
    }
}
