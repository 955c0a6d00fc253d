/*
 * Runs the client side of a QUIC connection over a datagram transport supplied by the base class.
 * Public calls such as Connect, QueueStreamSend, AbortStream and Close store their arguments in
 * fields and run ExecuteAction under the shared lock `g`. A background sender thread, SenderLoop,
 * turns queued frames, packets, acknowledgements and stream data into Initial, Handshake or 1-RTT
 * packets and writes them through SendPacket. Incoming datagrams go from ReceivePacket to
 * ProcessPacket, which moves the `state` field forward and feeds acknowledgements, losses and
 * flow-control updates back into the same queues. ResetState must run before each connect, because
 * it rebuilds every per-connection component.
 */
namespace XmlEncryption {
  internal class QuicConnection : ConnectionBase {
  	private bool isClient = true;
  	private long version = 1;
  	/// <summary>
  	/// Only these two values are accepted from a Version Negotiation packet. SelectVersion walks
  	/// the server's list in its own order, so the server's preference wins over the order here.
  	/// </summary>
  	private long[] supportedVersions = new long[]{1798521807, 1};
  	private CryptoContext crypto = null;
  	private TransportParams localParams = new TransportParams();
  	private TransportParams peerParams = null;
  	private ConnectionIdSet connectionIds = new ConnectionIdSet();
  	private StreamManager streams = null;
  	private RecoveryState recovery = null;
  	private LossDetector lossDetector = null;
  	private CongestionControl congestion = new CongestionControl();
  	private SendFlowControl sendFlow = null;
  	private ConnectionFlowControl connectionFlow = null;
  	/// <summary>
  	/// Connection phase used across the class: 0 stops the sender loop, 1 means connecting, 2 means
  	/// a Retry was accepted, 3 means a Handshake packet arrived, 4 means connected (IsConnected), 5
  	/// means a local close was sent, 7 means closed, and 8 means a new version was chosen and a
  	/// reconnect is due.
  	/// </summary>
  	private int state = 0;
  	private System.Threading.Thread senderThread = null;
  	/// <summary>
  	/// Request from RequestSend for one forced send: 0 is the normal pass, and 1, 2 and 3 force
  	/// phase 0, 1 or 2. SenderLoop sets it back to 0 after every pass.
  	/// </summary>
  	private int sendRequest = 0;
  	/// <summary>
  	/// Cleared when the client write fails with code 135, and set again only by OnResume.
  	/// SendPacket spins on it before writing.
  	/// </summary>
  	private bool canSend = true;
  	private bool handshakeDone = false;
  	private bool handshakeAcked = false;
  	/// <summary>
  	/// Holds the ids of streams already in sendQueue, so that QueueStreamForSend adds each stream
  	/// only once. BuildAppPacket and the STOP_SENDING handler must remove entries from both
  	/// collections together.
  	/// </summary>
  	private System.Collections.Hashtable queuedStreamIds = new System.Collections.Hashtable();
  	private AttributeList sendQueue = new AttributeList();
  	/// <summary>
  	/// 1-RTT frames waiting to be packed by BuildAppPacket. Long-header packets built ahead of time
  	/// wait separately in pendingPackets.
  	/// </summary>
  	private AttributeList pendingFrames = new AttributeList();
  	private AttributeList pendingPackets = new AttributeList();
  	private bool initialKeyDiscarded = false;
  	private bool handshakeKeyDiscarded = false;
  	/// <summary>
  	/// Effective idle limit in milliseconds, set by ApplyPeerParams. The value -1 before the
  	/// handshake and 0 afterwards both turn off the idle checks in OnTimer, ProcessPacket and
  	/// SenderLoop, because each check tests for a value above zero.
  	/// </summary>
  	private long idleTimeout = -1; // IdleTimeoutMs
  	private long lastReceiveTime = -1;
  	private long lastActivityTime = -1;
  	private byte[] token = CharsetProvider.jhr;
  	/// <summary>
  	/// Initial and maximum receive windows for the whole connection, given to ConnectionFlowControl
  	/// in ResetState. The two stream values below are only exposed through GetStreamWindow and
  	/// GetMaxWindow.
  	/// </summary>
  	private long connectionWindow = 524288;
  	private long maxConnectionWindow = 15728640;
  	private long streamWindow = 524288;
  	private long maxStreamWindow = 6291456;
  	private bool keepAlive = false;
  	private bool logCongestionControl = true;
  	private bool logFlowControl = true;
  	private bool logRtt = true;
  	private bool logLossDetection = true;
  	private bool logReceivedPackets = true;
  	private bool useBidirectionalStream = true;
  	private int connectionTimeout = 0;
  	private int maxCloseDelay = 3;
  	/// <summary>
  	/// One 1500-byte buffer is reused for every outgoing packet. SendPacket calls OC() on it before
  	/// each encode, so only one packet can be in flight through it at a time.
  	/// </summary>
  	private PacketWriter packetWriter = new PacketWriter(new byte[1500]);
  	private CryptoStream initialCrypto = new CryptoStream();
  	private CryptoStream handshakeCrypto = new CryptoStream();
  	/// <summary>
  	/// Whole received datagrams that arrived before their keys were ready. OnKeyAvailable replays
  	/// them through ReceivePacket and then clears them.
  	/// </summary>
  	private AttributeList pendingHandshakePackets = new AttributeList();
  	private AttributeList pendingAppPackets = new AttributeList();
  	/// <summary>
  	/// These action fields carry the arguments from the public send and abort methods into
  	/// ExecuteAction, which reads them while holding `g`.
  	/// </summary>
  	private long actionStreamId = 0; // Param for AppSend/AppSendRange/AppCloseStream
  	private byte[] actionData = null;
  	private int actionOffset = 0;
  	private int actionLength = 0;
  	private bool actionFin = false;
  	private bool sendSynchronously = false;
  	private long actionErrorCode = 0;
  	/// <summary>
  	/// ResetState runs here as well as on each connect, so the crypto context, stream manager and
  	/// recovery objects exist even before Connect is called.
  	/// </summary>
  	public QuicConnection(object y, object z) : base(y, z) {
  		ResetState();
  	}
  	public int GetVersion() {
  		return (int)version;
  	}
  	public void SetVersion(int newVersion) {
  		version = newVersion;
  	}
  	public QuicStream GetStream(long streamId) {
  		return streams.m(streamId);
  	}
  	public bool IsConnected() {
  		return state == 4;
  	}
  	public void SetServerName(string serverName) {
  		crypto.a(serverName);
  	}
  	public int GetStreamLimit() {
  		return localParams.K;
  	}
  	public long GetStreamWindow() {
  		return streamWindow;
  	}
  	public long GetMaxWindow() {
  		return maxStreamWindow;
  	}
  	/// <summary>
  	/// Puts the configurable settings back to their defaults and rebuilds the connection state.
  	/// Fields such as keepAlive, the log flags and `version` are left as they are.
  	/// </summary>
  	public override void Reset() {
  		connectionTimeout = 0;
  		useBidirectionalStream = true;
  		maxCloseDelay = 3;
  		ResetState();
  	}
  	public void Close() {
  		// When the connection is not in state 4, the close does nothing, so calling it during the
  		// handshake or after a close has no effect.
  		if (!IsConnected()) return;
  		ExecuteAction(1);
  	}
  	/// <summary>
  	/// Despite its name, this method passes useBidirectionalStream to the stream manager, so
  	/// setting UseBidirectionalStream to false makes it open a unidirectional stream. A null result
  	/// means the stream limit was reached, and the caller gets exception 202.
  	/// </summary>
  	public long OpenBidiStream() {
  		QuicStream stream = streams.S(useBidirectionalStream, IsClient());
  		if (stream == null) throw new EngineException(202, "The number of streams created exceeded the maximum allowed value");
  		return stream.f();
  	}
  	public long OpenUniStream(){
          QuicStream stream = streams.S(false, IsClient());
          if (stream == null) throw new EngineException(202, "The number of streams created exceeded the maximum allowed value");
          return stream.f();
      }
  	public void SendStream(long streamId, byte[] data, int offset, int length) {
  		// A null or empty buffer returns at once, so a zero-length send never reaches
  		// ExecuteAction. It also cannot carry a FIN; callers that need one use QueueStreamSend.
  		if (data == null || data.Length == 0) return;
  		QueueStreamSend(streamId, data, offset, length, false);
  	}
  	public void QueueStreamSend(long streamId, byte[] data, int offset, int length, bool fin) {
  		actionStreamId = streamId;
  		actionData = data;
  		actionOffset = offset;
  		actionLength = length;
  		actionFin = fin;
  		ExecuteAction(2);
  	}
  	/// <summary>
  	/// The flag makes ExecuteAction use SendDirect instead of SendChunked. The finally block clears
  	/// it even when the send throws, so later sends fall back to the normal choice.
  	/// </summary>
  	public void SendStreamSync(long streamId, byte[] data, int offset, int length, bool fin) {
  		this.sendSynchronously = true;
  		try {
  			QueueStreamSend(streamId, data, offset, length, fin);
  		} finally {
  			this.sendSynchronously = false;
  		}
  	}
  	public void AbortStream(long streamId, long errorCode) {
  		actionStreamId = streamId;
  		actionErrorCode = errorCode;
  		ExecuteAction(4);
  	}
  	/// <summary>
  	/// Host and port are stored before ExecuteAction(0). If the server answers with Version
  	/// Negotiation, ProcessPacket sets a new `version` and state 8, which ends the first wait loop.
  	/// The second ExecuteAction(0) then starts again with that version, because ResetState does not
  	/// change `version`.
  	/// </summary>
  	public void Connect(string host, int port) {
  		if (IsConnected()) return;
  		hR(host);
  		he(port);
  		ExecuteAction(0);
  		if (state == 8) {
  			// The server asked for another version, connect again
  			ExecuteAction(0);
  		}
  	}
  	internal override void OnTimer(int elapsed) {
  		base.OnTimer(elapsed);
  		// The check needs both a positive limit and a recorded activity time. For example, with
  		// idleTimeout 30000 and the last activity at T, the exception is thrown on the first tick
  		// after T+30000.
  		if (idleTimeout > 0 && lastActivityTime > 0) {
  			if (idleTimeout + lastActivityTime < ArrayHelper.H()) {
  				// lastActivityTime is zeroed before the throw, so the idle exception is raised
  				// only once and not on every later timer tick.
  				lastActivityTime = 0;
  				throw new EngineException(1005, "Idle timeout");
  			}
  		}

  	}
  	/// <summary>
  	/// Handles each named setting the same way. When config.b() is true, the current value is
  	/// returned as text. Otherwise the new value is stored and the method returns an empty string.
  	/// Names it does not handle go to the base class.
  	/// </summary>
  	protected internal override string ConfigureProperty(ConfigReader config) {
  		if (config.S("ConnectionTimeout")) {
  			if (config.b()) return connectionTimeout + "";
  			connectionTimeout = config.n();
  		} else if (config.S("IdleTimeout")) {
  			if (config.b()) return localParams.h + "";
  			// IdleTimeout updates the local transport parameter. The effective idleTimeout is
  			// computed from it only when ApplyPeerParams runs after the peer's parameters arrive.
  			localParams.h = config.n();
  		} else if (config.S("KeepAlive")) {
  			if (config.b()) return keepAlive ? "True" : "False";
  			keepAlive = config.l();
  		} else if (config.S("LogCongestionControl")) {
  			if (config.b()) return logCongestionControl ? "True" : "False";
  			logCongestionControl = config.l();
  		} else if (config.S("LogFlowControl")) {
  			if (config.b()) return logFlowControl ? "True" : "False";
  			logFlowControl = config.l();
  		} else if (config.S("LogRTT")) {
  			if (config.b()) return logRtt ? "True" : "False";
  			logRtt = config.l();
  		} else if (config.S("LogLossDetection")) {
  			if (config.b()) return logLossDetection ? "True" : "False";
  			logLossDetection = config.l();
  		} else if (config.S("LogReceivedPackets")) {
  			if (config.b()) return logReceivedPackets ? "True" : "False";
  			logReceivedPackets = config.l();
  		} else if (config.S("UseBidirectionalStream")) {
  			if (config.b()) return useBidirectionalStream ? "True" : "False";
  			useBidirectionalStream = config.l();
  		} else if (config.S("MaxCloseDelay")) {
  			if (config.b()) return maxCloseDelay + "";
  			maxCloseDelay = config.n();
  		} else if (config.S("EnabledCipherSuites")) {
  			if (config.b()) return crypto.Z();
  			crypto.f(config.k());
  		} else if (config.b() && (config.S("SSLNegotiatedVersion") || config.S("SSLNegotiatedCipher") || config.S("SSLNegotiatedCipherEncAlg") || config.S("SSLNegotiatedCipherSuite") || config.S("SSLNegotiatedKeySize") || config.S("SSLNegotiatedKeyExchange") || config.S("SSLNegotiatedKeyExchangeSize"))) {
  			System.Collections.Hashtable info = null;
  			if (crypto != null) info = crypto.kd();
  			if (info == null) return "";
  			if (config.S("SSLNegotiatedCipherEncAlg") && info.ContainsKey("SSLNegotiatedCipher")) return (string)ThreadWaiter.Y(info, "SSLNegotiatedCipher");
  			if (!info.ContainsKey(config.c()))
  				return "";
  			return (string)ThreadWaiter.Y(info, config.c());
  		} else {
  			return base.ConfigureProperty(config);
  		}
  		return "";
  	}
  	protected internal bool IsClient() {
  		return isClient;
  	}
  	protected internal bool IsServer() {
  		return !isClient;
  	}
  	/// <summary>
  	/// Only a client processes the datagram. One datagram may hold several packets, so the loop
  	/// keeps parsing while reader.Q() is positive, and each parsed packet goes to ProcessPacket.
  	/// </summary>
  	public override void ReceivePacket(byte[] data, string host, int port) {
  		try {
  			PacketWriter reader = new PacketWriter(data);
  			hR(host);
  			he(port);
  			if (IsClient()) {
  				while (reader.Q() > 0) {
  					Packet packet;
  					// Before the handshake finishes, packets whose keys are not ready cannot be
  					// decrypted. The whole datagram is queued instead, and the loop stops, so any
  					// packets after it in the same datagram wait for the replay in OnKeyAvailable
  					// as well.
  					if (!handshakeDone) {
  						int headerType = Packet.b(reader);
  						if (headerType == 224 && !crypto.kq()) {
  							pendingHandshakePackets.Add(ByteArrayHelper.G(data));
  							LogDebug("Queueing handshake packet (" + data.Length + "bytes) for later decryption");
  							break;
  						}
  						if (headerType == 64 && !crypto.kC()) { // 1RTT
  							pendingAppPackets.Add(ByteArrayHelper.G(data));
  							LogDebug("Queueing app packet (" + data.Length + "bytes) for later decryption");
  							break;
  						}
  					}
  					packet = null;
  					try {
  						packet = Packet.Y(reader, crypto);
  					} catch (System.Exception ex) {
  						// A packet that fails to parse is reported, and the rest of the datagram
  						// is dropped. Errors outside this inner try go to v(ex).
  						ReportError(EngineException.Y(ex), "Failed to parse the received packet: " + EngineException.c(ex));
  						break;
  					}
  					ProcessPacket(packet);
  				}
  			}
  		} catch (System.Exception ex) {
  			v(ex);
  		}
  	}
  	private void ExecuteAction(int action) {
  		// Every public action is serialized on `g`, which SenderLoop, StopSenderThread and
  		// RequestSend also lock. The wait loops here call OK() while still holding this lock.
  		lock (g) {
  			sP();
  			switch (action) {
  			case 0: // connect
  				if (IsConnected()) return;
  				LogInfo("Start to connect to the remote server");
  				// A fresh connect starts from clean queues, counters and crypto state. `version`
  				// and the settings survive, which the reconnect after Version Negotiation depends
  				// on.
  				ResetState();
  				// Deadline in milliseconds. ConnectionTimeout comes first, then U() (both in
  				// seconds), then a default of 60 s. For example, ConnectionTimeout 10 gives now
  				// plus 10000.
  				long deadline = ArrayHelper.H() + 60000;
  				if (connectionTimeout > 0) deadline = ArrayHelper.H() + connectionTimeout * 1000;
  				else if (U() > 0) deadline = ArrayHelper.H() + U() * 1000;
  				state = 1;
  				// The sender thread is started only when Q() is false. The same thread then sends
  				// the Initial packet that AdvanceHandshake places in pendingPackets.
  				if (!Q()) {
  					G(true);
  					StartSenderThread();
  				}
  				AdvanceHandshake(null);
  				while (!IsConnected() && ArrayHelper.H() < deadline && !(state == 8)) OK();
  				// State 8 leaves the method without the timeout error, so that Connect can run the
  				// connect action again with the new version.
  				if (state == 8) {
  					break;
  				}
  				// On timeout, the sender thread is stopped and G(false) is called before the
  				// exception, so a later connect starts its own thread again.
  				if (!IsConnected()) { StopSenderThread(); G(false); throw new EngineException(201, "Connection timeout"); }
  				LogInfo("Connected to the remote server successfully");
  				break;
  			case 2: // AppSend/AppSendRange
  				if (!IsConnected()) throw new EngineException(1006, "Action impossible while not connected.");
  				QuicStream target = streams.m(actionStreamId);
  				if (target == null) throw new EngineException(202, "invalid stream id");
  				// A synchronous send, or a U() value of zero or less, hands the whole buffer to
  				// the stream in one call. Otherwise SendChunked feeds it in pieces and waits for
  				// room.
  				if (sendSynchronously || U() <= 0) {
  					SendDirect(target, actionData, actionOffset, actionLength, actionFin);
  				} else {
  					SendChunked(target, actionData, actionOffset, actionLength, actionFin);
  				}
  				break;
  			case 4:
  				LogInfo("Close stream: " + actionStreamId + ", Error: " + actionErrorCode);
  				QuicStream closing = streams.m(actionStreamId);
  				if (closing == null) throw new EngineException(202, "invalid stream id");
  				// When closing.nk() is true, the reset is queued, and the action waits until
  				// BuildAppPacket removes the stream. The stream is then removed here in any case.
  				if (closing.nk()) {
  					closing.v(actionErrorCode);
  					QueueStreamForSend(closing);
  					while (streams.m(closing.f()) != null) OK();
  				}
  				streams.U(closing.f());
  				break;
  			case 1: // disconnect
  				LogInfo("Start to disconnect from the remote server");
  				// Frame type 29 is the transport-level CONNECTION_CLOSE, here with error code 0
  				// and an empty reason.
  				ConnectionCloseFrame closeFrame = new ConnectionCloseFrame(29, 0, "", 0);
  				CloseConnection(true, closeFrame);
  				LogInfo("Disconnect from the remote server successfully");
  				break;
  			}
  		}
  	}
  	/// <summary>
  	/// Keeps giving the rest of the buffer to the stream until every byte counts as sent or
  	/// stream.nY() turns true. After that, it keeps calling OK() while stream.ns() is true and
  	/// returns once it is false.
  	/// </summary>
  	private void SendChunked(QuicStream stream, byte[] data, int offset, int length, bool fin) {
  		int sent = 0;
  		while (true) {
  			if (sent < length && !stream.nY()) {
  				try {
  					QueueStreamForSend(stream);
  					// Offsets move forward by `sent`, which grows by stream.e() each round. For
  					// example, with length 5000, a first round that adds 2000 gives the next call
  					// offset+2000 and 3000 bytes.
  					stream.H(data, offset + sent, length - sent, fin);
  				} catch (EngineException ex) {
  					// Code 135 is the only error treated as back-pressure. The loop waits until
  					// stream.nn() is true and then tries again; any other error goes to the
  					// caller.
  					if (!(ex.S() == 135)) {
  						throw ex;
  					}
  					while (!stream.nn()) OK();
  				}
  				sent = (int)(sent + stream.e());
  			} else if (stream.ns()) {
  				OK();
  			} else {
  				return;
  			}
  		}
  	}
  	private void SendDirect(QuicStream stream, byte[] data, int offset, int length, bool fin) {
  		QueueStreamForSend(stream);
  		stream.H(data, offset, length, fin);
  	}
  	private void LogFailure(string message) {
  	}
  	/// <summary>
  	/// Stops the sender thread first, so nothing else writes packets during the close. A remote
  	/// close that comes after our own close (state 5, not connected) ends quietly. Any other remote
  	/// close becomes an exception carrying the frame's code, and the finally block still runs.
  	/// </summary>
  	private void CloseConnection(bool local, ConnectionCloseFrame frame) {
  		try {
  			StopSenderThread();
  			if (local) {
  				SendPacket(WrapShortPacket(frame));
  				state = 5;
  			} else {
  				if (!IsConnected() && state == 5) {
  					// connection is closed successfully
  					return;
  				}
  				throw new EngineException((int)frame.Y, frame.S());
  			}
  			//waiting for others closing the connection
  			long wait = 3 * congestion.Y((long)(GetRemoteParams() == null ? 0 : GetRemoteParams().Q));
  			if (maxCloseDelay >= 0 && wait > maxCloseDelay * 1000) wait = maxCloseDelay * 1000;
  			long deadline = wait + ArrayHelper.H();
  			while (ArrayHelper.H() < deadline) OK();
  		} finally {
  			// Cleanup and the closed callback always run, even when the close throws. Errors from
  			// the stream shutdown and G(false) are swallowed, so the callback is still reached.
  			try {
  				streams.S();
  			} catch (System.Exception) {
  			}
  			try {
  				G(false);
  			} catch (System.Exception) {
  			}
  			state = 7;
  			OnConnectionClosed((int)frame.Y, ByteArrayHelper.nC(frame.kkk));
  		}
  	}
  	/// <summary>
  	/// First handles the long-header packet types, which can end processing early or change
  	/// `state`. It then works through every frame of the packet and finally passes the packet to
  	/// the loss detector. Retry and Version Negotiation packets return or throw before the frame
  	/// loop.
  	/// </summary>
  	private void ProcessPacket(Packet packet) {
  		if (!(sD() < 2))  LogVerbose("<=="+packet.ToString());
  		if (packet is InitialPacket) {
  			if (packet.k() == 0) {
  				LogVerbose("Receive Initial packet without any frames, drop it");
  				return;
  			}
  			// After DiscardKeys(0), Initial packets are no longer processed. This also keeps them
  			// away from the frame loop and the loss detector.
  			if (initialKeyDiscarded) {
  				LogVerbose("Receive Initial packet after the InitialKey has been discarded, drop it");
  				return;
  			}
  			InitialPacket initial = (InitialPacket)packet;
  			connectionIds.k(initial.W());
  		} else if (packet is RetryPacket) {
  			RetryPacket retry = (RetryPacket)packet;
  			// A Retry is accepted only while still in state 1. Once one has moved the state to 2,
  			// any later Retry is reported and ignored.
  			if (state != 1) {
  				ReportError(1002, "Ignore duplicated RETRY packet.");
  				return;
  			}
  			connectionIds.k(retry.W());
  			byte[] retryData = retry.S();
  			byte[] tag = retry.d();
  			byte[] originalId = connectionIds.U();
  			// The integrity tag is computed over the original connection id and the Retry data,
  			// and then compared with the received tag. On a mismatch the packet is dropped, and
  			// the state stays at 1.
  			byte[] expectedTag = crypto.S(originalId, retryData);
  			if (!ByteBuffer.S(tag, expectedTag)) {
  				LogFailure("Failed to verify RETRY INTEGRITY TAG. Abort the connection.");
  				return;
  			}
  			// After the Retry, recovery is rebuilt and the token is kept. Because state is now 2,
  			// AdvanceHandshake builds a new Initial packet that carries this token.
  			recovery = new RecoveryState(this);
  			token = retry.k();
  			state = 2;
  			AdvanceHandshake(null);
  			return;
  		} else if (packet is HandshakePacket) {
  			if (handshakeKeyDiscarded) {
  				LogVerbose("Receive Handshake packet after the HandshakeKey has been discarded, drop it");
  				return;
  			}
  			state = 3;
  		} else if (packet is ShortHeaderPacket) {

  		} else if (packet is VersionNegotiationPacket) {
  			long[] offered = ((VersionNegotiationPacket)packet).S();
  			long chosen = SelectVersion(offered);
  			if (chosen >= 0) {
  				// Being offered our current version again means the negotiation cannot make
  				// progress, so it fails instead of reconnecting in a loop.
  				if (chosen == version) {
  					throw new EngineException(1999, "Invalid supported versions in VersionNegotiation packet");
  				}
  				LogVerbose("Current QUIC version is not supported by the server: " + version);
  				LogVerbose("Reconnect to the server with a different version: " + chosen);
  				SetVersion((int)chosen);
  				state = 8;
  				return;
  			} else {
  				throw new EngineException(1999, "Unsupported QUIC version");
  			}
  		}
  		AttributeList frames = packet.v();
  		for (int i = 0; i < frames.Count; i++) {
  			Frame frame = (Frame)frames[i];
  			int frameType = frame.I();
  			switch (frameType) {
  			case 0: // PADDING
  				break;
  			case 1: // PING
  				break;
  			case 2: // ACK
  				// An ACK in a packet whose hs() is 1 (the Handshake number, as in DiscardKeys)
  				// sets handshakeAcked, which lets IsReadyForData report true before HANDSHAKE_DONE
  				// arrives.
  				if (packet.hs() == 1) {
  					handshakeAcked = true;
  				}
  				recovery.H(packet.hs(), (AckFrame)frame, ArrayHelper.H());
  				break;
  			case 3: // ACK_ECN
  				ReportError(1999, "Receive unsupported frame: ACK_ECN");
  				break;
  			case 4: // RESET_STREAM
  				ResetStreamFrame resetFrame = (ResetStreamFrame)frame;
  				QuicStream resetStream = streams.m(resetFrame.s);
  				if (resetStream == null) {
  					ReportError(1001, "Received a RESET_STREAM for an unknow stream: " + resetFrame.s);
  				} else {
  					resetStream.U(resetFrame);
  				}
  				break;
  			case 5: // STOP_SENDING
  				StopSendingFrame stopSending = (StopSendingFrame)frame;
  				// Packets that recovery.c returns for the stopped stream are treated as
  				// acknowledged. The stream is then removed from the send queue, so the sender
  				// stops building frames for it.
  				AttributeList acked = recovery.c(stopSending.I);
  				QuicStream stopped = streams.m(stopSending.I);
  				if (stopped == null) {
  					ReportError(1001, "Received a STOP_SENDING for an unknow stream: " + stopSending.I);
  				} else {
  					OnAckReceived(acked);
  					stopped.m(stopSending);
  					queuedStreamIds.Remove(stopped.f());
  					for (int j = 0; j < sendQueue.Count; j++) { // Remove the stream from the send queue
  						QuicStream queued = (QuicStream)sendQueue[j];
  						if (queued.f() == stopped.f()) {
  							sendQueue.RemoveAt(j);
  							break;
  						}
  					}
  				}
  				break;
  			case 6: // CRYPTO
  				CryptoFrame cryptoFrame = (CryptoFrame)frame;
  				if (packet is InitialPacket || packet is HandshakePacket) {
  					CryptoStream cryptoStream = (packet is InitialPacket) ? initialCrypto : handshakeCrypto;
  					// The crypto stream returns -1 for duplicate data and 1 for a gap. Only other
  					// results release assembled bytes to the TLS context.
  					int result = cryptoStream.m(cryptoFrame.k, cryptoFrame.kkg);
  					if (result == -1) {
  						LogVerbose("Duplicated Crypto frame: " + cryptoFrame);
  					} else if (result == 1) {
  						LogVerbose("Out of order Crypto frame: " + cryptoFrame);
  					} else {
  						byte[] handshakeData = cryptoStream.T();
  						crypto.Y(handshakeData);
  						// The handshake key is reported as ready only when all Initial crypto
  						// bytes have been consumed, which replays the queued Handshake datagrams.
  						// Handshake crypto data instead brings in the peer's transport parameters.
  						if (packet is InitialPacket && initialCrypto.W() == handshakeData.Length) OnKeyAvailable(1);
  						if (packet is HandshakePacket) ApplyPeerParams();
  					}
  				}
  				if (packet is ZeroRttPacket) FireError(1001, "Ignore CRYPTO frame in the 0RTT packet.");
  				break;
  			case 7: // NEW_TOKEN
  				if (IsClient()) { // Received a NEW_TOKEN frame
  					LogVerbose("Receive NEW_TOKEN frame, ignore it");
  				} else {
  					FireError(1001, "Ignore NEW_TOKEN frame sent by the client.");
  				}
  				break;
  			// Frame types 8 through 15 are all STREAM frames with different flag bits, so they
  			// share one handler.
  			case 8: // STREAM
  			case 9:
  			case 10:
  			case 11:
  			case 12:
  			case 13:
  			case 14:
  			case 15:
  				StreamFrame streamFrame = (StreamFrame)frame;
  				QuicStream stream = streams.m(streamFrame.H);
  				// An unknown id that streams.v accepts is ignored without opening anything.
  				// Otherwise a new stream is created through streams.k, and if that returns null
  				// the frame is skipped.
  				if (stream == null) {
  					if (streams.v(streamFrame.H)) {
  						LogVerbose("Recv STREAM frame for an old stream: " + streamFrame.H + ", ignore it");
  						break;
  					} else {
  						LogVerbose("Open stream: " + streamFrame.H);
  						stream = streams.k(streamFrame.H);
  						if (stream == null) {
  							LogVerbose("Cannot create the stream for '" + streamFrame.H + "'");
  							break;
  						}
  					}
  				}
  				if (!streamFrame.Y() || streamFrame.P == 0) {
  					OnStreamCreated(streamFrame.H);
  				}
  				if (streamFrame.kki.Length > 0) {
  					byte[] received = stream.k(streamFrame);
  					if (received != null) {
  						OnStreamData(streamFrame.H, received, 0, received.Length);
  					}
  					// The frame's payload length is passed to the stream's G() object after
  					// delivery. This happens for every non-empty frame, even when stream.k
  					// returned nothing to deliver.
  					stream.G().st((int)streamFrame.kki.Length);
  				}
  				if (streamFrame.k()) { // Fin=true
  					// Data with a FIN closes and removes the stream only when stream.d() is 3.
  					// Otherwise the stream stays registered.
  					if (stream.d() == 3) {
  						OnStreamClosed(streamFrame.H);
  						streams.U(streamFrame.H);
  					}
  				}
  				break;
  			case 16: // MAX_DATA
  				MaxDataFrame maxData = (MaxDataFrame)frame;
  				connectionFlow.c(maxData.k);
  				break;
  			case 17: // MAX_STREAM_DATA
  				MaxStreamDataFrame maxStreamData = (MaxStreamDataFrame)frame;
  				QuicStream dataStream = streams.m(maxStreamData.H);
  				if (dataStream == null) {
  					ReportError(1001, "Received a MAX_STREAM_DATA for an unknow stream: " + maxStreamData.H);
  				} else {
  					dataStream.G().c(maxStreamData.P);
  				}
  				break;
  			case 18: // MAX_STREAMS(Bidirectional)
  				MaxStreamsFrame maxBidi = (MaxStreamsFrame)frame;
  				// Stream limits only grow. A MAX_STREAMS value that is not above the current
  				// bidirectional (p) or unidirectional (I) limit is ignored.
  				if (maxBidi.k > streams.p()) {
  					streams.b(maxBidi.k);
  				} else {
  					LogVerbose("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it");
  				}
  				break;
  			case 19: // MAX_STREAMS(Unidirectional)
  				MaxStreamsFrame maxUni = (MaxStreamsFrame)frame;
  				if (maxUni.k > streams.I()) {
  					streams.r(maxUni.k);
  				} else {
  					LogVerbose("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it");
  				}
  				break;
  			case 20: // DATA_BLOCKED
  				if (connectionFlow.b()) { //check this to prevent potential DOS attach (spam)
  					SendMaxData(false, -1);
  				} else {
  					LogVerbose("Received a DATA_BLOCKED frame, but the receive window is large enough, ignore it");
  				}
  				break;
  			case 21: // STREAM_DATA_BLOCKED
  				StreamDataBlockedFrame blocked = (StreamDataBlockedFrame)frame;
  				QuicStream blockedStream = streams.m(blocked.S);
  				if (blockedStream == null) {
  					ReportError(1001, "Received a STREAM_DATA_BLOCKED for an unknow stream: " + blocked.S);
  				} else if (blockedStream.G().X()) { //check this to prevent potential DOS attach (spam)
  					SendMaxData(true, blocked.S);
  				} else {
  					LogVerbose("Received a STREAM_DATA_BLOCKED frame for stream: " + blocked.S + ", but the receive window is large enough, ignore it");
  				}
  				break;
  			case 22: // STREAMS_BLOCKED(Bidirectional)
  				FireError(1999, "Received STREAMS_BLOCKED frame");
  				break;
  			case 23: // STREAMS_BLOCKED(Unidirectional)
  				FireError(1999, "Received STREAMS_BLOCKED frame");
  				break;
  			case 24: // NEW_CONNECTION_ID
  				NewConnectionIdFrame newId = (NewConnectionIdFrame)frame;
  				connectionIds.k(newId.S, newId.k);
  				break;
  			case 25: // RETIRE_CONNECTION_ID
  				ReportError(1999, "Receive unsupported frame: RETIRE_CONN_ID");
  				break;
  			case 26: // PATH_CHALLENGE
  				ReportError(1999, "Receive unsupported frame: PATH_CHALLENGE");
  				break;
  			case 27: // PATH_RESPONSE
  				ReportError(1999, "Receive unsupported frame: PATH_RESPONSE");
  				break;
  			case 29: // CONNECTION_CLOSE(Transport Layer)
  			case 28: // CONNECTION_CLOSE(Application Layer)
  				// Both CONNECTION_CLOSE types end in CloseConnection(false). After a local close,
  				// this returns quietly; otherwise it throws to the caller of ReceivePacket.
  				ConnectionCloseFrame closeFrame = (ConnectionCloseFrame)frame;
  				CloseConnection(false, closeFrame);
  				break;
  			case 30: // HANDSHAKE_DONE
  				if (IsClient()) { // Received a Done frame
  					// Only the client completes the handshake here. State 4 also ends the wait
  					// loop in the connect action.
  					CompleteHandshake();
  					state = 4;
  					OnDisconnected(0, "OK");
  				} else {
  					FireError(1001, "Ignore HANDSHAKE_DONE frame sent by the client.");
  				}
  				break;
  			}
  		}
  		// Every packet that reaches this point is passed to the loss detector. Idle timestamps are
  		// updated only when an idle limit is active, and setting lastReceiveTime lets the next
  		// qualifying send in SendPacket restart the idle timer.
  		lossDetector.c(packet);
  		if (idleTimeout > 0) {
  			lastActivityTime = ArrayHelper.H();
  			lastReceiveTime = lastActivityTime;
  		}
  	}
  	/// <summary>
  	/// Returns the first version in the server's list that also appears in supportedVersions, so
  	/// the server's order decides. For example, an offer of {5, 1} gives 1, and an offer with no
  	/// match gives -1.
  	/// </summary>
  	private long SelectVersion(long[] offered) {
  		for (int i = 0; i < offered.Length; i++) {
  			for (int j = 0; j < supportedVersions.Length; j++) {
  				if (offered[i] == supportedVersions[j]) {
  					return offered[i];
  				}
  			}
  		}
  		return -1;
  	}
  	/// <summary>
  	/// FireError is a no-op in this class unless a subclass overrides it, so the info log line may
  	/// be the only trace of the error.
  	/// </summary>
  	public void ReportError(int code, string message) {
  		FireError(code, message);
  		LogInfo("ERROR: " + message);
  	}
  	/// <summary>
  	/// Each log level needs a minimum sD() value: debug needs 3 or more, verbose 2 or more and info
  	/// 1 or more.
  	/// </summary>
  	public void LogDebug(string message) {
  		if (!(sD() < 3)) OnLogMessage(3, message, "DEBUG");
  	}
    public void LogVerbose(string message) {
  		if (!(sD() < 2)) OnLogMessage(2, message, "VERB");
	}
	public void LogInfo(string message) {
		if (!(sD() < 1)) OnLogMessage(1, message, "INFO");
	}
  	/// <summary>
  	/// Each of these category checks needs C to be at least 3 as well as its own flag, which
  	/// ConfigureProperty can switch.
  	/// </summary>
  	public bool ShouldLogCongestion() {
  	  return (C >= 3 && logCongestionControl);
  	}
  	public bool ShouldLogFlow() {
  	  return (C >= 3 && logFlowControl);
  	}
  	public bool ShouldLogRtt() {
  	  return (C >= 3 && logRtt);
  	}
  	public bool ShouldLogLoss() {
  	  return (C >= 3 && logLossDetection);
  	}
  	public bool ShouldLogReceived() {
  	  return (C >= 3 && logReceivedPackets);
  	}
  	private void StartSenderThread() {
  		senderThread = new System.Threading.Thread(SenderLoop);
  		senderThread.IsBackground = jlx;
  		senderThread.Name = "QUIC-Sender-Thread";
  		senderThread.Start();
  	}
  	/// <summary>
  	/// Setting state 0 before taking the lock lets SenderLoop finish its current pass and leave.
  	/// This method then waits until the loop clears senderThread on its way out.
  	/// </summary>
  	private void StopSenderThread() {
  		state = 0;
  		lock (g) {
  			while (senderThread != null) OK();
  		}
  	}
  	private void SenderLoop() {
  		// Each pass runs under `g`. It first queues blocked notices and acknowledgements and
  		// checks the recovery timer. It then sends according to sendRequest and finally sleeps if
  		// nothing was sent.
  		while (state != 0) { //send packets until the conection is closed
  			lock (g) {
  				QueueBlockedFrames();
  				QueueAcks();
  				CheckRecoveryTimer();
  				bool sent = false;
  				switch (sendRequest) {
  				case 0:
  					// Because `||` short-circuits, the pass stops at the first phase that sent
  					// something. For example, if an Initial packet went out, the Handshake and
  					// 1-RTT phases wait for the next pass.
  					sent = SendPhase(0, false);
  					sent= sent || SendPhase(1, false);
  					if (handshakeDone) {
  						sent = sent || SendPhase(2, false);
  					} else {
  						sent = sent || SendPendingAck();
  					}
  					break;
  				case 1:
  					sent = SendPhase(0, true);
  					break;
  				case 2:
  					sent = SendPhase(1, true);
  					break;
  				case 3:
  					sent = SendPhase(2, true);
  					break;
  				}
  				sendRequest = 0;
  				if (!sent && idleTimeout > 0 && lastActivityTime > 0 && keepAlive) { //If KeepAlive is enabled and the connection goes idle in less than a second, send a packet to reset the idle timer
  					long remaining = idleTimeout + lastActivityTime - ArrayHelper.H();
  					// Keep-alive fires only in the last second before expiry. For example, with
  					// idleTimeout 30000, activity at T and now T+29500, `remaining` is 500, and a
  					// forced 1-RTT send (a probe if nothing else is queued) restarts the timer.
  					if (remaining > 0 && remaining < 1000) {
  						sent = SendPhase(2, true);
  					}
  				}
  				if (!sent) {
  					int wait = GetSenderWaitTime();
  					if (wait > 0) ThreadWaiter.a(g, wait);
  				}
  			}
  		}
  		LogDebug("Sender thread exited.");
  		senderThread = null;
  	}
  	/// <summary>
  	/// While the handshake runs, the sender does not sleep. Afterwards the wait is 20 ms when
  	/// lossDetector.S() is 0, and otherwise the time since that value, at most 20 ms. For example,
  	/// 5 ms ago gives 5.
  	/// </summary>
  	private int GetSenderWaitTime() {
  		if (!handshakeDone) {
  			return 0;
  		} else {
  			long lastTime = lossDetector.S();
  			if (lastTime == 0) {
  				return 20;
  			} else return System.Math.Min(20, (int)(ArrayHelper.H() - lastTime));
  		}
  	}
  	private bool SendPhase(int phase, bool force) { // Check if any packet need to be sent according to the send pharse(0 - Initial, 1 - Handshake, 2 - 1-RTT).
  		bool sent = false;
  		if (phase == 0 || phase == 1) sent = SendLongHeaderPacket(phase, force);
  		else if (phase == 2) sent = SendAppPacket();
  		// A forced phase never reports "nothing sent": without real data, it sends a PING probe
  		// for that phase.
  		if (sent) return true;
  		if (!force) return false;
  		SendProbe(phase);
  		return true;
  	}
  	private bool SendPendingAck() { //There is nothing in the queue which needs to send. Check if we can pose a new packet.
  		AckFrame ack = null;
  		// The newest pending ACK is taken, searching from the end of the list. Only that one is
  		// sent, wrapped in its own 1-RTT packet, before the handshake is done.
  		for (int i = pendingFrames.Count - 1; i >= 0; i--) {
  			Frame frame = (Frame)pendingFrames[i];
  			if (frame is AckFrame) {
  				ack = (AckFrame)frame;
  				pendingFrames.RemoveAt(i);
  				break;
  			}
  		}
  		if (ack == null) return false;
  		Packet packet = WrapShortPacket(ack);
  		SendPacket(packet);
  		return true;
  	}
  	private bool SendLongHeaderPacket(int phase, bool force) { //Get unsent or last sent packet of specific pharse, if there is no packet or all the packets in the pharse are acked, return false;
  		int index = FindPendingPacket(pendingPackets, phase);
  		// With nothing pending and a forced send, the packet from recovery.Y(phase) is rebuilt
  		// with a new packet number in the same space. Its last ACK frame is dropped, since an old
  		// acknowledgement would be stale.
  		if (index < 0) {
  			if (!force) return false;
  			SentPacketInfo unacked = recovery.Y(phase);
  			if (unacked == null) return false;
  			index = pendingPackets.Count;
  			AttributeList frames = unacked.a().v();
  			for (int i = frames.Count - 1; i >= 0; i--) { // Remove the expired ACK
  				if (frames[i] is AckFrame) {
  					frames.RemoveAt(i);
  					break;
  				}
  			}
  			Packet resent;
  			if (phase == 0) resent = BuildInitialPacket(frames);
  			else resent = BuildHandshakePacket(frames);
  			if (ShouldLogLoss()) {
  				LogDebug("PTO timeout during handshake, resent an unacked packet: " + unacked.a());
  			}
  			pendingPackets.Add(resent);
  		}
  		// The packet is removed from pendingPackets before sending, so each built packet is
  		// written once. Resends come back through OnPacketsLost or a forced phase.
  		Packet packet = (Packet)pendingPackets[index];
  		pendingPackets.RemoveAt(index);
  		SendPacket(packet);
  		return true;
  	}
  	private bool SendAppPacket() {
  		ShortHeaderPacket packet = BuildAppPacket();
  		if (packet == null) return false;
  		SendPacket(packet);
  		return true;
  	}
  	/// <summary>
  	/// Fills at most 1200 bytes, or less if sendFlow.Y() gives less; at 0 or below, only one ACK
  	/// frame may go out. For example, an allowance of 500 gives a 500-byte limit.
  	/// </summary>
  	private ShortHeaderPacket BuildAppPacket() { //Build a 1-RTT packet from the queued frames and stream data, up to the send allowance.
  		int limit = 1200;
  		int size = 0;
  		AttributeList frames = new AttributeList();
  		bool ackOnly = false;
  		long allowance = sendFlow.Y();
  		if (allowance <= 0) {
  			ackOnly = true;
  		} else if (allowance < limit) {
  			limit = (int)allowance;
  		}
  		// Frames are taken newest first. The first frame that does not fit ends the scan, even if
  		// smaller, older frames would still fit.
  		for (int i = pendingFrames.Count - 1; i >= 0; i--) {
  			Frame frame = (Frame)pendingFrames[i];
  			if (ackOnly) { // Only send ACK
  				if (!(frame is AckFrame)) continue;
  			}
  			int frameSize = frame.W();
  			if (size + frameSize > limit) {
  				break;
  			} else {
  				frames.Add(frame);
  				size += frameSize;
  				pendingFrames.RemoveAt(i);
  				if (ackOnly) {
  					break;
  				}
  			}
  		}
  		if (connectionFlow.hO() > 0 && !ackOnly && sendQueue.Count > 0) {//Check if need to create stream frames
  			while (sendQueue.Count > 0) {
  				// Stream data is added only while 128 bytes of room remain. Streams whose G().hO()
  				// is 0 are skipped, and if all of them are skipped, no stream data is added this
  				// time.
  				if ((128 + size) > limit) break;
  				int index = 0;
  				QuicStream stream = (QuicStream)sendQueue[index];
  				if (stream.G().hO() == 0) { //Skip the streams whose send window is exhausted
  					while (stream.G().hO() == 0) {
  						index++;
  						if (index >= sendQueue.Count) break;
  						stream = (QuicStream)sendQueue[index];
  					}
  					// No stream can send now
  					if (index >= sendQueue.Count) break;
  				}
  				sendQueue.RemoveAt(index);
  				int room = limit - size;
  				StreamFrame streamFrame = stream.o(room);
  				if (streamFrame != null) {
  					//send stream data
  					frames.Add(streamFrame);
  					size += streamFrame.W();
  				} else if (stream.nY()) {
  					AttributeList closeFrames = stream.k();
  					for (int j = 0; j < closeFrames.Count; j++) {
  						Frame closeFrame = (Frame)closeFrames[j];
  						frames.Add(closeFrame);
  						size += closeFrame.W();
  					}
  					OnStreamClosed(stream.f());
  					streams.U(stream.f());
  				}
  				// A stream that still has work goes to the back of the queue, giving round-robin
  				// turns. Otherwise its id leaves queuedStreamIds, so QueueStreamForSend can add it
  				// again later.
  				if ((!stream.nY() && stream.Y()) || (stream.nY() && streamFrame != null)) {
  					sendQueue.Add(stream);
  				} else {
  					queuedStreamIds.Remove(stream.f());
  				}
  			}
  		}
  		if (frames.Count == 0) return null;
  		return BuildShortPacket(frames);
  	}
  	/// <summary>
  	/// A probe is a PING with padding. An Initial probe is padded by 1199 so that the datagram
  	/// stays large enough, and the other spaces add only 3 bytes.
  	/// </summary>
  	private void SendProbe(int phase) {
  		AttributeList frames = new AttributeList();
  		frames.Add(new PingFrame());
  		Packet probe = null;
  		switch (phase) {
  		case 0:
  			frames.Add(new PaddingFrame(1199));
  			probe = BuildInitialPacket(frames);
  			break;
  		case 1:
  			frames.Add(new PaddingFrame(3));
  			probe = BuildHandshakePacket(frames);
  			break;
  		case 2:
  			frames.Add(new PaddingFrame(3));
  			probe = BuildShortPacket(frames);
  			break;
  		}
  		SendPacket(probe);
  	}
  	/// <summary>
  	/// Runs on every sender pass. A blocked notice is queued each time connectionFlow.Y() or a
  	/// stream's G().Y() is true.
  	/// </summary>
  	private void QueueBlockedFrames() { //Queue DATA_BLOCKED and STREAM_DATA_BLOCKED frames
  		if (connectionFlow.Y()) {
  			QueueFrame(new DataBlockedFrame(connectionFlow.H()));
  		}
  		for (int i = 0; i < sendQueue.Count; i++) {
  			QuicStream stream = (QuicStream)sendQueue[i];
  			if (stream.G().Y()) {
  				QueueFrame(new StreamDataBlockedFrame(stream.f(), stream.G().H()));
  			}
  		}
  	}
  	private void QueueAcks() {
  		// Initial and Handshake acknowledgements travel as their own packets in their own spaces,
  		// and only until the handshake is done. 1-RTT acknowledgements join the frame queue for
  		// BuildAppPacket.
  		if (!handshakeDone) {
  			AckFrame initialAck = lossDetector.c(0, true);
  			if (initialAck != null) {
  				pendingPackets.Add(WrapInitialPacket(initialAck));
  			}
  			AckFrame handshakeAck = lossDetector.c(1, true);
  			if (handshakeAck != null) {
  				pendingPackets.Add(WrapHandshakePacket(handshakeAck));
  			}
  		}
  		AckFrame appAck = lossDetector.c(2, true);
  		if (appAck != null) QueueFrame(appAck);
  	}
  	private void CheckRecoveryTimer() {
  		long deadline = recovery.R;
  		// recovery.R is a deadline in the same clock as ArrayHelper.H(); 0 or less means no timer.
  		// Once the deadline passes, recovery.Y() runs on each pass until it changes R.
  		if (deadline > 0 && ArrayHelper.H() > deadline) {
  			recovery.Y();
  		}
  	}
  	public void AdvanceHandshake(byte[] cryptoData) { //Max packet size: 1200(Initial, Handshake without Padding, 1-RTT)
  		switch (state) {
  		// States 1 and 2 build the first flight: crypto data from the local transport parameters,
  		// plus an ACK if one is due. Padding brings the frames to 1200 bytes, so with 300 bytes of
  		// crypto and a 10-byte ACK the padding is 890.
  		case 1:
  		case 2:
  			AttributeList initialFrames = new AttributeList();
  			localParams.B = connectionIds.k();
  			LogVerbose("Transport Parameter: " + localParams.ToString());
  			byte[] helloData = crypto.Q(localParams);
  			CryptoFrame helloFrame = new CryptoFrame(0, helloData);
  			initialFrames.Add(helloFrame);
  			AckFrame initialAck = lossDetector.c(0, true);
  			if (initialAck != null) {
  				initialFrames.Add(initialAck);
  			}
  			initialFrames.Add(new PaddingFrame(1200 - helloData.Length - (initialAck == null ? 0 : initialAck.W())));
  			InitialPacket initial = BuildInitialPacket(initialFrames);
  			crypto.m(initial.T());
  			pendingPackets.Add(initial);
  			return;
  		// The Handshake flight carries the given crypto bytes. Once it is queued, the client no
  		// longer needs Initial keys, so DiscardKeys(0) also drops any queued Initial packets.
  		case 3:
  			AttributeList handshakeFrames = new AttributeList();
  			CryptoFrame cryptoFrame = new CryptoFrame(0, cryptoData);
  			handshakeFrames.Add(cryptoFrame);
  			AckFrame handshakeAck = lossDetector.c(1, true);
  			if (handshakeAck != null) {
  				handshakeFrames.Add(handshakeAck);
  			}
  			handshakeFrames.Add(new PaddingFrame(1200 - cryptoData.Length - (handshakeAck == null ? 0 : handshakeAck.W())));
  			HandshakePacket handshake = BuildHandshakePacket(handshakeFrames);
  			pendingPackets.Add(handshake);
  			if(IsClient()) DiscardKeys(0); // Discard Initial Key
  			return;
  		case 4:
	  		ShortHeaderPacket packet = new ShortHeaderPacket();
	  		packet.r(connectionIds.m());
	  		packet.H(recovery.V++);
	  		packet.r(connectionIds.m());
	  		SendPacket(packet);
	  		return;
  		default:
  			return;
  		}
  	}
  	/// <summary>
  	/// The packet is encoded into the shared buffer and passed to recovery.H. It then goes out
  	/// through SendDatagram on a server or Vs on a client. Any failure is reported as error 508 and
  	/// not thrown.
  	/// </summary>
  	private void SendPacket(Packet packet) {
  		try {
  			packetWriter.OC();
  			packet.VF(packetWriter, crypto);
  			recovery.H(packet);
  			if (!(sD() < 2))  LogVerbose("==>"+packet.ToString());
  			if (IsServer()) {
  				byte[] datagram = packetWriter.W();
  				SendDatagram(datagram, 0, datagram.Length);
  			} else {
  				while (true) {
  					try {
  						while (!canSend) OK();
  						Vs(packetWriter.c(), 0, packetWriter.X());
  						break;
  					} catch (EngineException ex) {
  						if (ex.S() == 135) {
  							canSend = false;
  						} else {
  							throw ex;
  						}
  					}
  				}
  			}
  			// The idle timer restarts only on the first send after a received packet for which
  			// packet.r() is true, because lastReceiveTime is zeroed afterwards.
  			if (lastReceiveTime > 0 && packet.r()) { // Reset idle timer
  				lastActivityTime = ArrayHelper.H();
  				lastReceiveTime = 0;
  			}
  		} catch (System.Exception) {
  			FireError(508, "Failed to send packet.");
  		}
  	}
  	/// <summary>
  	/// The server path writes through this hook, which does nothing here, so a subclass must supply
  	/// the transport.
  	/// </summary>
  	protected internal virtual void SendDatagram(byte[] data, int offset, int length) {}
  	/// <summary>
  	/// Returns the index of the first packet in the list whose type matches the phase, or -1. A
  	/// phase outside 0 to 2 matches the first entry of a non-empty list.
  	/// </summary>
  	private int FindPendingPacket(AttributeList packets, int phase) { // Get the unsent packet of specific pharse
  		if (packets == null || packets.Count == 0) return -1;
  		int index = 0;
  		while (index < packets.Count) {
  			Packet packet = (Packet)packets[index];
  			if (phase == 0) {
  				if (packet is InitialPacket) break;
  			} else if (phase == 1) {
  				if (packet is HandshakePacket) break;
  			} else if (phase == 2) {
  				if (packet is ShortHeaderPacket) break;
  			} else {
  				break;
  			}
  			index++;
  		}
  		return index >= packets.Count ? -1 : index;
  	}
  	private InitialPacket WrapInitialPacket(Frame frame) {
  		AttributeList frames = new AttributeList();
  		frames.Add(frame);
  		// The padding brings the frame and padding to 1200 bytes, so an Initial packet that
  		// carries only an ACK still meets the minimum size.
  		frames.Add(new PaddingFrame(1200 - frame.W()));
  		return BuildInitialPacket(frames);
  	}
  	private InitialPacket BuildInitialPacket(AttributeList frames) {
  		InitialPacket packet = new InitialPacket(version);
  		packet.a(connectionIds.k());
  		packet.e(connectionIds.m());
  		// Each packet space has its own counter in recovery: N for Initial, E for Handshake and V
  		// for 1-RTT. Post-incrementing gives every built packet a new number.
  		packet.H(recovery.N++);
  		packet.S(token);
  		for (int i = 0; i < frames.Count; i++) {
  			Frame frame = (Frame)(frames[i]);
  			packet.Y(frame);
  		}
  		return packet;
  	}
  	private HandshakePacket WrapHandshakePacket(Frame frame) {
  		AttributeList frames = new AttributeList();
  		frames.Add(frame);
  		return BuildHandshakePacket(frames);
  	}
  	private HandshakePacket BuildHandshakePacket(AttributeList frames) {
  		HandshakePacket packet = new HandshakePacket(version);
  		packet.a(connectionIds.k());
  		packet.e(connectionIds.m());
  		packet.H(recovery.E++);
  		packet.a(connectionIds.k());
  		packet.e(connectionIds.m());
  		for (int i = 0; i < frames.Count; i++) {
  			Frame frame = (Frame)(frames[i]);
  			packet.Y(frame);
  		}
  		return packet;
  	}
  	private ShortHeaderPacket WrapShortPacket(Frame frame) { 
  		AttributeList frames = new AttributeList();
  		frames.Add(frame);
  		return BuildShortPacket(frames);
  	}
  	private ShortHeaderPacket BuildShortPacket(AttributeList frames) {
  		// Every short-header packet built here also carries any acknowledgement that the loss
  		// detector has due in the 1-RTT space.
  		AckFrame ack = lossDetector.c(2, true);
  		if (ack != null) {
  			frames.Add(ack);
  		}
  		ShortHeaderPacket packet = new ShortHeaderPacket();
  		packet.r(connectionIds.m());
  		packet.H(recovery.V++);
  		packet.r(connectionIds.m());
  		for (int i = 0; i < frames.Count; i++) {
  			packet.Y((Frame)frames[i]);
  		}
  		return packet;
  	}
  	public bool IsReadyForData() {
  		// A client is ready once the handshake is complete or a Handshake-space ACK has arrived. A
  		// server always reports ready.
  		if (IsClient()) {
  			return handshakeDone || handshakeAcked;
  		} else {
  			return true;
  		}
  	}
  	public bool IsHandshakeDone() {
  		return handshakeDone;
  	}
  	public bool CanSendNow() {
  		return canSend;
  	}
  	public CryptoContext GetCryptoContext() {
  		return crypto;
  	}
  	public CongestionControl GetCongestion() {
  		return congestion;
  	}
  	public ConnectionFlowControl GetConnectionFlow() {
  		return connectionFlow;
  	}
  	public TransportParams GetRemoteParams() {
  		return peerParams;
  	}
  	public long GetSendAllowance() {
  		if (!CanSendNow()) return 0;
  		else return System.Math.Min(sendFlow.Y(), connectionFlow.hO()); // return min(CC Max Window Size, Receive Window Size)
  	}
  	public void OnPacketSent(SentPacketInfo sentPacket) {
  		sendFlow.H(sentPacket.N);
  	}
  	/// <summary>
  	/// The acknowledged packets are first passed to sendFlow. Then, for 1-RTT packets only, stream
  	/// frames are passed to their streams (or logged if the stream is gone), and ACK frames are
  	/// passed to the loss detector, so acknowledgements of our own acknowledgements are recorded.
  	/// </summary>
  	public void OnAckReceived(AttributeList acked) {
  		sendFlow.Y(acked);
  		for (int i = 0; i < acked.Count; i++) {
  			SentPacketInfo info = (SentPacketInfo)acked[i];
  			Packet packet = info.a();
  			if (packet is ShortHeaderPacket) {
  				AttributeList frames = packet.v();
  				for (int j = 0; j < frames.Count; j++) {
  					Frame frame = (Frame)frames[j];
  					if (frame is StreamFrame) {
  						StreamFrame streamFrame = (StreamFrame)frame;
  						QuicStream stream = streams.m(streamFrame.H);
  						if (stream != null) {
  							stream.I(streamFrame);
  						} else {
  							LogVerbose("Discard Ack Frames: " + streamFrame);
  							//ignore ack frames of closed streams
  						}
  					} else if (frame is AckFrame) {
  						lossDetector.Y(packet.hs(), (AckFrame)frame);
  					}
  				}
  			}
  		}
  	}
  	/// <summary>
  	/// Lost long-header packets are renumbered in their own space and queued again whole. Lost
  	/// 1-RTT packets are split up: stream data returns to its stream, which is queued to send
  	/// again, and all other frames go back to pendingFrames.
  	/// </summary>
  	public void OnPacketsLost(AttributeList lost) {
  		sendFlow.f(lost);
  		for (int i = 0; i < lost.Count; i++) {
  			SentPacketInfo info = (SentPacketInfo)lost[i];
  			Packet packet = info.a();
  			long oldNumber = packet.n();
  			if (packet is InitialPacket) {
  				packet.H(recovery.N++);
  				pendingPackets.Add(packet);
  				LogVerbose("Retransmit packet: OldPkNum(" + oldNumber + "), NewPkNum("+packet.n()+")");
  			} else if (packet is HandshakePacket) {
  				packet.H(recovery.E++);
  				pendingPackets.Add(packet);
  				LogVerbose("Retransmit packet: OldPkNum(" + oldNumber + "), NewPkNum("+packet.n()+")");
  			} else if (packet is ShortHeaderPacket) {
  				AttributeList frames = packet.v();
  				for (int j = 0; j < frames.Count; j++) {
  					Frame frame = (Frame)frames[j];
  					if (frame is StreamFrame) {
  						StreamFrame streamFrame = (StreamFrame)frame;
  						QuicStream stream = streams.m(streamFrame.H);
  						if (stream != null) {
  							stream.b(streamFrame);
  							QueueStreamForSend(stream);
  						}
  					} else {
  						pendingFrames.Add(frame);
  					}
  				}
  			} else {
  			  ReportError(-1, "Unhandled loss packet for: " + packet.Y());
  			}
  		}
  	}
  	/// <summary>
  	/// Maps phase 0, 1 or 2 to sendRequest 1, 2 or 3 for the next sender pass. Only one request is
  	/// held, so a later call replaces an earlier one. A 1-RTT request is refused unless it comes
  	/// from a probe timeout.
  	/// </summary>
  	public void RequestSend(int phase, bool probeTimeout) {
  		lock (g) {
  			if (!probeTimeout && phase == 2) {
  				ReportError(-1, "Error: Required to sending APP ack eliciting packet when it's not PTO timeout");
  				return;
  			}
  			switch (phase) {
  			case 0:
  				sendRequest = 1;
  				break;
  			case 1:
  				sendRequest = 2;
  				break;
  			case 2:
  				sendRequest = 3;
  				break;
  			}
  		}
  	}
  	public void OnIdle() {}
  	/// <summary>
  	/// recovery.b(phase) supplies the list that is passed to sendFlow. Queued packets of that phase
  	/// are dropped, and the flag stops ProcessPacket from accepting more packets of that type.
  	/// </summary>
  	public void DiscardKeys(int phase) {//Discard keys of different pharse
  		AttributeList discarded = recovery.b(phase);
  		sendFlow.k(discarded);
  		for (int i = pendingPackets.Count - 1; i >= 0; i--) {
  			Packet packet = (Packet)pendingPackets[i];
  			if (packet.hs() == phase) pendingPackets.RemoveAt(i);
  		}
  		if (phase == 0) {
  			initialKeyDiscarded = true;
  			LogVerbose("Discard Initial Key");
  		} else if (phase == 1) {
  			handshakeKeyDiscarded = true;
  			LogVerbose("Discard Handshake Key");
  		}
  	}
  	public bool IsPaddingNeeded() {
  		return false;
  	}
  	/// <summary>
  	/// The stream case assumes the id exists. Its only caller here looked the stream up first.
  	/// </summary>
  	public void SendMaxData(bool forStream, long streamId) { // DATA_BLOCKED or STREAM_DATA_BLOCKED
  		if (!forStream) {
  			QueueFrame(new MaxDataFrame(connectionFlow.hh()));
  		} else {
  			QuicStream stream = streams.m(streamId);
  			QueueFrame(new MaxStreamDataFrame(streamId, stream.G().hh()));
  		}
  	}
  	public void ApplyPeerParams() { // Apply the transport parameters sent by the peer
  		peerParams = crypto.kp();
  		LogVerbose("Transport Parameter (Peer): " + peerParams.ToString());
  		connectionFlow.c(peerParams.s);
  		// Uses the smaller of the two idle limits when either is set. For example, peer 30000 and
  		// local 10000 give 10000.
  		if (peerParams.h != 0 || localParams.h != 0) idleTimeout = peerParams.h < localParams.h ? peerParams.h : localParams.h;
  		else idleTimeout = 0; //Infinity Idle Timeout
  		// Local stream limits go to streams.o and streams.I. The peer's limits go to streams.b and
  		// streams.r, the same calls that later MAX_STREAMS frames use to raise them.
  		streams.o(localParams.R);
  		streams.I(localParams.kjq);
  		streams.b(peerParams.R);
  		streams.r(peerParams.kjq);
  	}
  	public void OnHandshakeDone() {
  		// The server completes its handshake as soon as the application key is ready. The client
  		// waits for the HANDSHAKE_DONE frame.
  		OnKeyAvailable(2);
  		if (!IsClient()) CompleteHandshake();
  	}
  	public void CompleteHandshake() {
  		// Setting handshakeDone switches SenderLoop to the 1-RTT phase and lets the sender sleep
  		// between passes. Handshake keys and packets are then discarded.
  		handshakeDone = true;
  		initialCrypto.Y();
  		handshakeCrypto.Y();
  		DiscardKeys(1); // Discard Handshake Key
  	}
  	public void QueueFrame(Frame frame) {
  		pendingFrames.Add(frame);
  	}
  	/// <summary>
  	/// Each queued datagram is fed back into ReceivePacket now that the key exists. A failure is
  	/// reported, and the replay continues with the next datagram. The queue is cleared only after
  	/// all have been tried.
  	/// </summary>
  	public void OnKeyAvailable(int keyPhase) { // Decrypt the packets that were queued until the key was available
  		if (keyPhase == 1) {
  			LogDebug("Handshake key is available");
  			if (pendingHandshakePackets.Count > 0) {
  				LogDebug("Pending Handshake packets count: " + pendingHandshakePackets.Count + ", try to decrypt them");
  				int index = 0;
  				while (index < pendingHandshakePackets.Count) {
  					try {
  						ReceivePacket((byte[])pendingHandshakePackets[index], nx(), nA());
  						hh();
  					} catch (System.Exception ex) {
  						ReportError(EngineException.Y(ex), "Failed to parse the queued handshake packet: " + EngineException.c(ex));
  					}
  					index++;
  				}
  				pendingHandshakePackets.Clear();
  			}
  		} else if (keyPhase == 2) {
  			LogDebug("App key is available");
  			if (pendingAppPackets.Count > 0) {
  				LogDebug("Pending App packets count: " + pendingAppPackets.Count + ", try to decrypt them");
  				int index = 0;
  				while (index < pendingAppPackets.Count) {
  					try {
  						ReceivePacket((byte[])pendingAppPackets[index], nx(), nA());
  						hh();
  					} catch (System.Exception ex) {
  						ReportError(EngineException.Y(ex), "Failed to parse the queued App packet: " + EngineException.c(ex));
  					}
  					index++;
  				}
  				pendingAppPackets.Clear();
  			}
  		}
  	}
  	private void QueueStreamForSend(QuicStream stream) {
  		// Uses the stream's f() value as the key in queuedStreamIds to decide whether the stream
  		// is already in sendQueue, so repeated sends or retransmits do not add duplicates.
  		if (ThreadWaiter.Y(this.queuedStreamIds, stream.f()) == null) {
  			ThreadWaiter.Q(this.queuedStreamIds, stream.f(), stream.f());
  			sendQueue.Add(stream); // We don't know how many packets are needed, so we must add it to the queue anyway.
  		}
  	}
  	private void ResetState() {
  		// The crypto context is kept and reset through ky(). Every other per-connection component
  		// is built again, and `version`, `state` and the settings are left alone.
  		if (crypto == null) {
  			crypto = new CryptoContext(this);
  		} else {
  			crypto.ky();
  		}
  		peerParams = null;
  		connectionIds = new ConnectionIdSet();
  		streams = new StreamManager(this);
  		recovery = new RecoveryState(this);
  		lossDetector = new LossDetector(this);
  		congestion = new CongestionControl();
  		sendFlow = new SendFlowControl(this);
  		connectionFlow = new ConnectionFlowControl(this, connectionWindow, maxConnectionWindow);
  		sendRequest = 0;
  		handshakeDone = false;
  		handshakeAcked = false;
  		queuedStreamIds = new System.Collections.Hashtable();
  		sendQueue = new AttributeList();
  		pendingFrames = new AttributeList();
  		pendingPackets = new AttributeList();
  		initialKeyDiscarded = false;
  		handshakeKeyDiscarded = false;
  		idleTimeout = -1;
  		lastReceiveTime = -1;
  		lastActivityTime = -1;
  		token = CharsetProvider.jhr;
  		initialCrypto.Y();
  		handshakeCrypto.Y();
  		pendingHandshakePackets.Clear();
  		pendingAppPackets.Clear();
  	}
  	/// <summary>
  	/// These virtual hooks do nothing here. A subclass overrides them to receive connection,
  	/// stream, log and error events.
  	/// </summary>
  	public virtual void OnDisconnected(int code, string description) {}
  	public virtual void OnStatus(string host, int port, string message) {}
  	public virtual void OnConnectionClosed(int code, string description) {}
  	public override void FireError(int code, string description) {}
  	/// <summary>
  	/// Clears the back-pressure flag set in SendPacket, which releases a client send waiting for
  	/// canSend.
  	/// </summary>
  	public override void OnResume() {
  		canSend = true;
  	}
  	public virtual void OnLogMessage(int level, string message, string logType) {}
  	public virtual void OnStreamOpened(long streamId) {}
  	public virtual void OnStreamCreated(long streamId) {}
  	public virtual void OnStreamData(long streamId, byte[] data, int offset, int length) {}
  	public virtual void OnStreamClosed(long streamId) {}
  	public virtual void OnStringEvent(string value) {}
  	public virtual void OnBinaryEvent(byte[] data, string first, string second, string third, bool[] accept) {}
  	public virtual void OnCertificateEvent(string first, byte[] data, string second, string third, string fourth, bool[] accept) {}
  	public virtual void OnPairEvent(string name, string value) {}
  	public virtual void OnDetailedEvent(string first, string second, string third, int[] numbers, string[] firstList, string[] secondList, string[] thirdList) {}
  }
}
