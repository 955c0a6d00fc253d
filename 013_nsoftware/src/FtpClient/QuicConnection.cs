/*
 * Runs one QUIC connection on top of EndpointBase. Public calls leave their arguments in fields
 * and hand a command number to ExecuteCommandAsync, which connects, writes, closes a stream or
 * disconnects. A background loop started by StartSender queues acknowledgements and flow-control
 * updates, then sends Initial, Handshake or application packets from the lostPackets,
 * pendingFrames and sendingStreams queues. Incoming datagrams enter through ReceivePacketAsync and
 * are parsed with cryptoHandler. ProcessPacketAsync then handles them frame by frame, moving
 * connectionState forward and feeding the same queues. RetransmitLostPackets, ProcessAckFrames and
 * DiscardKeys rework those queues, and events leave through virtual hooks that have empty bodies
 * here.
 */
using System;
using System.Collections;
using System.Threading.Tasks;

namespace FtpClient
{
	internal class QuicConnection : EndpointBase {
		/// <summary>
		/// When null, IsServerSide reports true and SendPacketAsync writes through the base class
		/// instead of calling DispatchPacketAsync on this endpoint.
		/// </summary>
		internal QuicEndpoint socket;
		private long quicVersion;
		internal nH cryptoHandler;
		internal CU localParameters;
		private CU peerParameters;
		private Cx connectionIds;
		internal nb streams;
		internal CA packetNumbers;
		internal Cl packetQueue;
		private Ks flowLimits;
		internal Kd flowControl;
		private ConnectionFlowControl connectionFlow;
		/// <summary>
		/// Values set in this class: 0 ends the sender loop, 1 connecting, 2 after a verified
		/// RETRY, 3 after a Handshake packet, 4 connected (IsConnected), 5 after a user close
		/// packet is sent, 7 once CloseAsync finishes.
		/// </summary>
		internal int connectionState;
		private Task senderTask;
		/// <summary>
		/// Zero for a normal sender pass. SetProbeLevel stores 1 to 3 so the next pass probes space
		/// 0, 1 or 2, and the loop sets it back to 0 after every pass.
		/// </summary>
		internal int probeCount;
		/// <summary>
		/// Cleared when a base-class write fails with code 135. SendPacketAsync then waits until
		/// OnReset sets it again, and GetAvailableWindow reports 0 meanwhile.
		/// </summary>
		private bool canSend;
		/// <summary>
		/// Set to true only by MarkHandshakeDone. From then on the sender sends application data,
		/// stops making Initial and Handshake acknowledgements, and ReceivePacketAsync stops
		/// queueing packets that are waiting for keys.
		/// </summary>
		internal bool isDraining;
		internal bool handshakeConfirmed;
		/// <summary>
		/// Holds the id of every stream currently in sendingStreams, so ScheduleStream adds each
		/// stream to that list once only.
		/// </summary>
		internal Hashtable streamsTable;
		private ObjectList sendingStreams;
		/// <summary>
		/// Application-level frames waiting for BuildAppPacket or SendPendingAckAsync, which both
		/// take from the end of the list first.
		/// </summary>
		internal ObjectList pendingFrames;
		/// <summary>
		/// Besides packets renumbered after loss, this also queues new Initial and Handshake
		/// packets (transport parameters, acknowledgements), which SendLevelPacketAsync takes out
		/// and sends.
		/// </summary>
		internal ObjectList lostPackets;
		private bool initialKeyDiscarded;
		private bool handshakeKeyDiscarded;
		/// <summary>
		/// -1 until ApplyPeerParameters sets it. Idle checks and keep-alive only act when it is
		/// above 0.
		/// </summary>
		internal long idleTimeout;
		/// <summary>
		/// Set to the receive time when a packet arrives. The next ack-eliciting send (packet.M())
		/// copies the clock into lastReceiveTime and zeroes this field, so only the first such send
		/// after a receive restarts the idle clock.
		/// </summary>
		internal long lastActivityTime;
		internal long lastReceiveTime;
		internal byte[] sourceConnectionId;
		internal long streamWindowSize;
		internal long connectionWindowSize;
		internal long maxStreamWindow;
		internal long maxBufferSize;
		internal bool keepAlive;
		internal bool logCongestionControl;
		internal bool logFlowControl;
		internal bool logRtt;
		internal bool logLossDetection;
		internal bool logReceivedPackets;
		internal bool useBidirectionalStream;
		internal int connectionTimeout;
		internal int maxCloseDelay;
		/// <summary>
		/// One 1500-byte buffer reused for every outgoing packet, so calls to SendPacketAsync must
		/// not overlap.
		/// </summary>
		private CQ sendBuffer;
		/// <summary>
		/// Collects CRYPTO frame data for the Initial level. handshakeCryptoData does the same for
		/// the Handshake level, and both are cleared once the handshake is done.
		/// </summary>
		private nF initialCryptoData;
		private nF handshakeCryptoData;
		/// <summary>
		/// Raw datagrams that arrive before their keys exist. ProcessQueuedPacketsAsync feeds them
		/// back through ReceivePacketAsync later.
		/// </summary>
		private ObjectList queuedHandshakePackets;
		private ObjectList queuedAppPackets;
		/// <summary>
		/// currentStreamId to pendingFin carry the arguments of commands 2 and 4 into
		/// ExecuteCommandAsync, so one such call must finish before the next one starts.
		/// </summary>
		internal long currentStreamId;
		private byte[] pendingData;
		private int pendingOffset;
		private int pendingCount;
		private bool pendingFin;
		private bool directWrite;
		private long closeErrorCode;
		private bool senderRunning;

		/// <summary>
		/// Rebuilds all per-connection state for a fresh attempt. cryptoHandler is reused through
		/// Hr() rather than replaced. Configuration fields (timeouts, log flags, localParameters,
		/// window sizes) are kept, and connectionFlow is built from the current streamWindowSize
		/// and connectionWindowSize, so those must be set before this runs. connectionState and
		/// canSend are not touched.
		/// </summary>
		private void ResetState() {
			if (this.cryptoHandler == null) {
				this.cryptoHandler = new nH(this);
			}
			else {
				this.cryptoHandler.Hr();
			}
			this.peerParameters = null;
			this.connectionIds = new Cx();
			this.streams = new nb(this);
			this.packetNumbers = new CA(this);
			this.packetQueue = new Cl(this);
			this.flowLimits = new Ks();
			this.flowControl = new Kd(this);
			this.connectionFlow = new ConnectionFlowControl(this, this.streamWindowSize, this.connectionWindowSize);
			this.probeCount = 0;
			this.isDraining = false;
			this.handshakeConfirmed = false;
			this.streamsTable = new Hashtable();
			this.sendingStreams = new ObjectList();
			this.pendingFrames = new ObjectList();
			this.lostPackets = new ObjectList();
			this.initialKeyDiscarded = false;
			this.handshakeKeyDiscarded = false;
			this.idleTimeout = -1;
			this.lastActivityTime = -1L;
			this.lastReceiveTime = -1L;
			// The initial value of the source connection id. A verified RETRY replaces it in
			// ProcessPacketAsync.
			this.sourceConnectionId = ILicenseGate.D;
			this.initialCryptoData.g();
			this.handshakeCryptoData.g();
			this.queuedHandshakePackets.Clear();
			this.queuedAppPackets.Clear();
		}

		/// <summary>
		/// Sets defaults and then calls ResetState. The initial and handshake crypto buffers and
		/// the queued-packet lists must exist before that call, because ResetState clears them
		/// instead of creating them.
		/// </summary>
		public QuicConnection(object owner, object context, QuicEndpoint endpoint)
		: base(owner, context) {
			this.socket = null;
			this.quicVersion = 1;
			this.cryptoHandler = null;
			this.localParameters = new CU();
			this.peerParameters = null;
			this.connectionIds = new Cx();
			this.streams = null;
			this.packetNumbers = null;
			this.packetQueue = null;
			this.flowLimits = new Ks();
			this.flowControl = null;
			this.connectionFlow = null;
			this.connectionState = 0;
			this.senderTask = null;
			this.probeCount = 0;
			this.canSend = true;
			this.isDraining = false;
			this.handshakeConfirmed = false;
			this.streamsTable = new Hashtable();
			this.sendingStreams = new ObjectList();
			this.pendingFrames = new ObjectList();
			this.lostPackets = new ObjectList();
			this.initialKeyDiscarded = false;
			this.handshakeKeyDiscarded = false;
			this.idleTimeout = -1;
			this.lastActivityTime = -1L;
			this.lastReceiveTime = -1L;
			this.sourceConnectionId = ILicenseGate.D;
			// 512 KiB (524288 bytes) per stream and 15 MiB (15728640) for the connection.
			// ResetState passes both to the ConnectionFlowControl it creates.
			this.streamWindowSize = 512L * 1024L;
			this.connectionWindowSize = 15L * 1024L * 1024L;
			this.maxStreamWindow = 512L * 1024L;
			// 6 MiB, returned by GetMaxBufferSize. The class itself does not enforce it.
			this.maxBufferSize = 6L * 1024L * 1024L;
			this.keepAlive = false;
			this.logCongestionControl = true;
			this.logFlowControl = true;
			this.logRtt = true;
			this.logLossDetection = true;
			this.logReceivedPackets = true;
			this.useBidirectionalStream = true;
			this.connectionTimeout = 0;
			// The upper bound, in seconds, of the wait after a user close. CloseAsync multiplies
			// it by 1000 before comparing.
			this.maxCloseDelay = 3;
			this.sendBuffer = new CQ(new byte[1500]);
			this.initialCryptoData = new nF();
			this.handshakeCryptoData = new nF();
			this.queuedHandshakePackets = new ObjectList();
			this.queuedAppPackets = new ObjectList();
			this.currentStreamId = 0L;
			this.pendingData = null;
			this.pendingOffset = 0;
			this.pendingCount = 0;
			this.pendingFin = false;
			this.directWrite = false;
			this.closeErrorCode = 0;
			this.senderRunning = false;
			this.socket = endpoint;
			this.ResetState();
		}

		/// <summary>
		/// Returns whatever the stream set lists as open.
		/// </summary>
		public ObjectList GetOpenStreams() {
			return this.streams.j();
		}

		/// <summary>
		/// With true, connects to the host and port returned by cD() and cP(). With false, goes
		/// through WaitForConnectedAsync, which sends the disconnect command only when the
		/// connection is up.
		/// </summary>
		public async Task ConnectAsync(bool connect) {
			if (connect)
			{
				await SendInitialAsync(cD(), cP());
			}
			else
			{
				await WaitForConnectedAsync();
			}
		}

		public bool IsConnected() {
			return this.connectionState == 4;
		}
		public void SetServerName(String serverName) {
			this.cryptoHandler.P(serverName);
		}

		public int GetMaxStreams() {
			return this.localParameters.T;
		}

		public long GetMaxStreamWindow() {
			return this.maxStreamWindow;
		}

		public long GetMaxBufferSize() {
			return this.maxBufferSize;
		}

		/// <summary>
		/// Restores three options to their constructor defaults, then clears connection state
		/// through ResetState.
		/// </summary>
		public override async Task StartAsync() {
			this.connectionTimeout = 0;
			this.useBidirectionalStream = true;
			this.maxCloseDelay = 3;
			this.ResetState();
		}

		public async Task WaitForConnectedAsync() {
			if (IsConnected())
			{
				await ExecuteCommandAsync(1);
			}
		}

		public long OpenStreamId() {
			// Asks the stream set for a new stream that is bidirectional when
			// useBidirectionalStream is set, on the side given by IsServerSide. A null result
			// means the stream limit is reached, which becomes error 202.
			KZ stream = this.streams.j(this.useBidirectionalStream, this.IsServerSide());
			if (stream == null) {
				throw new EngineException(202, "The number of streams created exceeded the maximum allowed value");
			}
			return stream.B();
		}

		public long OpenUnidirectionalStreamId() {
			KZ stream = this.streams.j(false, this.IsServerSide());
			if (stream == null) {
				throw new EngineException(202, "The number of streams created exceeded the maximum allowed value");
			}
			return stream.B();
		}

		/// <summary>
		/// Text for which ByteSlicer.qm returns true is skipped. Otherwise it is turned into bytes
		/// by connectionIds.aln.X and sent without FIN.
		/// </summary>
		public async Task SendStringAsync(long streamId, string text) {
			if (!ByteSlicer.qm(text))
			{
				byte[] data = this.connectionIds.aln.X(text);
				await this.SendAsync(streamId, data, 0, data.Length);
			}
		}

		public async Task SendAsync(long streamId, byte[] data, int offset, int count) {
			// Null or empty arrays are ignored, so this can never send a FIN on its own.
			// WriteStreamAsync with fin set to true does that.
			if (data != null && data.Length != 0)
			{
				await this.WriteStreamAsync(streamId, data, offset, count, false);
			}
		}

		public async Task WriteStreamAsync(long streamId, byte[] data, int offset, int count, bool fin) {
			this.currentStreamId = streamId;
			this.pendingData = data;
			this.pendingOffset = offset;
			this.pendingCount = count;
			this.pendingFin = fin;
			await this.ExecuteCommandAsync(2);
		}

		/// <summary>
		/// Forces the WriteDirect path inside command 2 even when a timeout o() is set. The finally
		/// block clears the flag again when the write throws.
		/// </summary>
		public async Task WriteStreamGuardAsync(long streamId, byte[] data, int offset, int count, bool fin) {
			this.directWrite = true;
			try
			{
				await this.WriteStreamAsync(streamId, data, offset, count, fin);
			}
			finally
			{
				this.directWrite = false;
			}
		}

		/// <summary>
		/// Command 4 is the stream close: errorCode goes to the stream and the call waits until the
		/// stream has left the stream set.
		/// </summary>
		public async Task SetStreamLimitsAsync(long streamId, long errorCode) {
			this.currentStreamId = streamId;
			this.closeErrorCode = errorCode;
			await this.ExecuteCommandAsync(4);
		}

		/// <summary>
		/// Stores the host and port through f and cm before command 0, which sends to them. It does
		/// nothing when the connection is already up.
		/// </summary>
		public async Task SendInitialAsync(String host, int port) {
			if (!this.IsConnected())
			{
				this.f(host);
				this.cm(port);
				await this.ExecuteCommandAsync(0);
			}
		}

		internal override async Task CheckIdleAsync(int timeout)
		{
			await base.CheckIdleAsync(timeout);
			// Applies only once ApplyPeerParameters has set a positive idleTimeout and a packet
			// has been received. Example: idleTimeout 30000 and lastReceiveTime 100000 throw error
			// 1005 once Clock.q() passes 130000. lastReceiveTime is zeroed first, so the next
			// check does not throw again.
			if (idleTimeout > 0 && lastReceiveTime > 0)
			{
				if (idleTimeout + lastReceiveTime < Clock.q())
				{
					lastReceiveTime = 0;
					throw new EngineException(1005, "Idle timeout");
				}
			}
		}

		protected internal override async Task<string> GetOptionAsync(CommandArgs args)
		{
			// Each option reads the value when args.V() is true and otherwise writes it. Names
			// that match nothing here go to the base class at the end.
			if (args.sG("ConnectionTimeout"))
			{
				if (args.V())
				{
					return connectionTimeout.ToString() ?? "";
				}
				this.connectionTimeout = args.d();
				return "";
			}
			if (args.sG("IdleTimeout"))
			{
				if (args.V())
				{
					return localParameters.b.ToString() ?? "";
				}
				// The local IdleTimeout goes into the local transport parameters, where
				// ApplyPeerParameters later compares it with the peer's value.
				localParameters.b = args.d();
				return "";
			}
			if (args.sG("KeepAlive"))
			{
				if (args.V())
				{
					return (keepAlive ? "True" : "False");
				}
				keepAlive = args.K();
				return "";
			}
			if (args.sG("LogCongestionControl"))
			{
				if (args.V())
				{
					return (logCongestionControl ? "True" : "False");
				}
				logCongestionControl = args.K();
				return "";
			}
			if (args.sG("LogFlowControl"))
			{
				if (args.V())
				{
					return (logFlowControl ? "True" : "False");
				}
				logFlowControl = args.K();
				return "";
			}
			if (args.sG("LogRTT"))
			{
				if (args.V())
				{
					return (logRtt ? "True" : "False");
				}
				logRtt = args.K();
				return "";
			}
			if (args.sG("LogLossDetection"))
			{
				if (args.V())
				{
					return (logLossDetection ? "True" : "False");
				}
				logLossDetection = args.K();
				return "";
			}
			if (args.sG("LogReceivedPackets"))
			{
				if (args.V())
				{
					return (logReceivedPackets ? "True" : "False");
				}
				logReceivedPackets = args.K();
				return "";
			}
			if (args.sG("UseBidirectionalStream"))
			{
				if (args.V())
				{
					return (useBidirectionalStream ? "True" : "False");
				}
				useBidirectionalStream = args.K();
				return "";
			}
			if (args.sG("MaxCloseDelay"))
			{
				if (args.V())
				{
					return maxCloseDelay.ToString() ?? "";
				}
				maxCloseDelay = args.d();
				return "";
			}
			// These names are only answered on reads. They come from cryptoHandler.HU(), and an
			// empty string is returned when there is no handler, no property table, or no matching
			// key.
			if (args.V() && (args.sG("SSLNegotiatedVersion") || args.sG("SSLNegotiatedCipher") || args.sG("SSLNegotiatedCipherEncAlg") || args.sG("SSLNegotiatedCipherSuite") || args.sG("SSLNegotiatedKeySize") || args.sG("SSLNegotiatedKeyExchange") || args.sG("SSLNegotiatedKeyExchangeSize")))
			{
				var properties = cryptoHandler != null ? cryptoHandler.HU() : null;
				if (properties == null)
				{
					return "";
				}
				// SSLNegotiatedCipherEncAlg is answered with the value stored under
				// SSLNegotiatedCipher.
				if (args.sG("SSLNegotiatedCipherEncAlg") && properties.ContainsKey((object)"SSLNegotiatedCipher"))
				{
					return (string)ThreadWaiter.H(properties, "SSLNegotiatedCipher");
				}
				if (!properties.ContainsKey((object)args.L()))
				{
					return "";
				}
				return (string)ThreadWaiter.H(properties, args.L());
			}
			return await base.GetOptionAsync(args);
		}

		protected internal bool IsServerSide() {
			// Server side here means no endpoint was given to the constructor.
			return this.socket == null;
		}

		/// <summary>
		/// A datagram can hold several packets, so the reader is parsed until it is empty. Parsing
		/// runs only when IsServerSide is true.
		/// </summary>
		public override async Task ReceivePacketAsync(byte[] packet, string host, int port) {
			try
			{
				CQ reader = new CQ(packet);
				this.f(host);
				this.cm(port);
				if (IsServerSide())
				{
					while (reader.JO() > 0)
					{
						if (!isDraining)
						{
							// Before the handshake completes, a packet of type 224 without
							// cryptoHandler.HE(), or of type 64 without cryptoHandler.Hy(), cannot
							// be decrypted yet. The whole datagram is queued for
							// ProcessQueuedPacketsAsync and parsing stops.
							int packetType = KA.V(reader);
							if (packetType == 224 && !cryptoHandler.HE())
							{
								queuedHandshakePackets.Add(ByteSlicer.T(packet));
								LogDebug("Queueing handshake packet (" + packet.Length + "bytes) for later decryption");
								break;
							}
							if (packetType == 64 && !cryptoHandler.Hy())
							{
								queuedAppPackets.Add(ByteSlicer.T(packet));
								LogDebug("Queueing app packet (" + packet.Length + "bytes) for later decryption");
								break;
							}
						}
						KA received = null;
						try
						{
							received = KA.o(reader, cryptoHandler);
						}
						catch (Exception e)
						{
							// A packet that fails to parse ends the loop, so any later packets in
							// the same datagram are not read.
							CloseWithError(EngineException.K(e), "Failed to parse the received packet: " + EngineException.j(e));
							break;
						}
						await ProcessPacketAsync(received);
					}
				}
			}
			catch (Exception ex)
			{
				// Errors that escape, including those from ProcessPacketAsync, are passed to s()
				// instead of reaching the caller.
				this.s(ex);
			}
		}

		/// <summary>
		/// Carries out one command using the argument fields: 0 connect, 1 disconnect, 2 write to a
		/// stream, 4 close a stream. Other values only run xE().
		/// </summary>
		private async Task ExecuteCommandAsync(int command) {
			this.xE();
			switch (command)
			{
				case 0:
					{
						if (IsConnected())
						{
							return;
						}
						LogInfo("Start to connect to the remote server");
						ResetState();
						// The deadline is 60000 after Clock.q() by default. A positive
						// connectionTimeout, or failing that o(), replaces it with seconds times
						// 1000. Example: connectionTimeout 10 gives Clock.q() + 10000.
						long deadline = Clock.q() + 60000;
						if (connectionTimeout > 0)
						{
							deadline = Clock.q() + connectionTimeout * 1000;
						}
						else if (o() > 0)
						{
							deadline = Clock.q() + o() * 1000;
						}
						connectionState = 1;
						// When h() is false, the base transport is opened with P(true) and the
						// sender loop is started before the first Initial packet is queued.
						if (!h())
						{
							await P(true);
							StartSender();
						}
						// In state 1 this only puts the Initial packet on lostPackets. The sender
						// loop sends it, and this loop then polls with xI() until
						// ProcessPacketAsync reaches state 4 or the deadline passes.
						await SendTransportParamsAsync((byte[])null);
						while (!(IsConnected() || Clock.q() >= deadline))
						{
							await xI();
						}
						if (!IsConnected())
						{
							// On timeout the sender is stopped and the base transport closed
							// before error 201 is thrown.
							await StopSenderAsync();
							await base.P(false);
							throw new EngineException(201, "Connection timeout");
						}
						LogInfo("Connected to the remote server successfully");
					}
					break;
				case 2:
					{
						if (!IsConnected())
						{
							throw new EngineException(1006, "Action impossible while not connected.");
						}
						KZ stream = streams.Hk(currentStreamId);
						if (stream == null)
						{
							throw new EngineException(202, "invalid stream id");
						}
						// With a positive o() and no WriteStreamGuardAsync override, the write
						// waits for the stream to take all of the data. Otherwise the data is
						// handed over in one call to WriteDirect.
						if (!directWrite && o() > 0)
						{
							await WriteChunkedAsync(stream, pendingData, pendingOffset, pendingCount, pendingFin);
						}
						else
						{
							WriteDirect(stream, pendingData, pendingOffset, pendingCount, pendingFin);
						}
						break;
					}
				case 4:
					{
						LogInfo("Close stream: " + currentStreamId + ", Error: " + closeErrorCode);
						KZ stream = streams.Hk(currentStreamId);
						if (stream == null)
						{
							throw new EngineException(202, "invalid stream id");
						}
						// When stream.K() is true, the error code is set and the stream is
						// scheduled, then the call polls until BuildAppPacket or frame handling
						// removes the stream. Hv then runs in either case.
						if (stream.K())
						{
							stream.M(closeErrorCode);
							this.ScheduleStream(stream);
							while (streams.Hk(stream.B()) != null)
							{
								await xI();
							}
						}
						streams.Hv(stream.B());
						break;
					}
				case 1:
					{
						LogInfo("Start to disconnect from the remote server");
						// The close sent on disconnect is built as KT(29, 0L, "", 0), and
						// CloseAsync sends it and waits out the close delay.
						KT closeInfo = new KT(29, 0L, "", 0);
						await CloseAsync(true, closeInfo);
						LogInfo("Disconnect from the remote server successfully");
						break;
					}
			}
		}

		/// <summary>
		/// Feeds the data in pieces, adding what stream.i() reports after each S() call. Example:
		/// count 1000 with 600 accepted first means the next call starts at offset + 600 with 400
		/// bytes. Once all data is taken, the loop keeps polling while stream.P() is true and
		/// returns when it turns false.
		/// </summary>
		private async Task WriteChunkedAsync(KZ stream, byte[] data, int offset, int count, bool fin)
		{
			int written = 0;
			while (true)
			{
				if (written < count && !stream.o())
				{
					EngineException error = null;
					try
					{
						ScheduleStream(stream);
						stream.S(data, offset + written, count - written, fin);
					}
					catch (EngineException ex)
					{
						error = ex;
					}
					if (error != null)
					{
						// Code 135 means the stream cannot take more right now. The loop waits for
						// stream.Y() and tries again, and any other error is rethrown.
						if (error.P() != 135)
						{
							throw error;
						}
						while (!stream.Y())
						{
							await xI();
						}
					}
					written += stream.i();
				}
				else if (stream.P())
				{
					await xI();
				}
				else
				{
					break;
				}
			}
		}

		private void WriteDirect(KZ stream, byte[] data, int offset, int count, bool fin) {
			// Scheduling comes first so the stream is already in sendingStreams when S() adds its
			// data.
			this.ScheduleStream(stream);
			stream.S(data, offset, count, fin);
		}

		private void ReportFailure(String message) {
		}

		/// <summary>
		/// A user close stops the sender, sends the KT in an application packet, and waits out a
		/// close delay. A close from the peer throws the peer's code as an EngineException if the
		/// connection was up, and otherwise returns quietly. Both paths go through the finally
		/// block.
		/// </summary>
		private async Task CloseAsync(bool userAction, KT closeInfo) {
			try
			{
				await StopSenderAsync();
				if (userAction)
				{
					await SendPacketAsync(WrapInAppPacket(closeInfo));
					connectionState = 5;
				}
				else
				{
					if (IsConnected())
					{
						throw new EngineException((int)closeInfo.a, closeInfo.j());
					}
					return;
				}
				// Three times flowLimits.HE of the peer's o parameter (0 with no peer parameters),
				// capped at maxCloseDelay * 1000 unless maxCloseDelay is negative. Example: HE
				// returning 1500 gives 4500, capped to 3000 with the default of 3.
				long closeDelay = 3L * flowLimits.HE(GetPeerParameters() == null ? 0 : GetPeerParameters().o);
				if (maxCloseDelay >= 0 && closeDelay > maxCloseDelay * 1000)
				{
					closeDelay = maxCloseDelay * 1000;
				}
				long deadline = closeDelay + Clock.q();
				while (Clock.q() < deadline)
				{
					await xI();
				}
			}
			finally
			{
				// Clean-up failures are swallowed so that state 7 and NotifyErrorAsync are always
				// reached, even when the try block threw.
				try
				{
					streams.o();
				}
				catch (Exception)
				{
				}
				try
				{
					await base.P(false);
				}
				catch (Exception)
				{
				}
				connectionState = 7;
				await this.NotifyErrorAsync((int)closeInfo.a, ByteSlicer.cr(closeInfo.fhm));
			}
		}

		/// <summary>
		/// Checks the packet type first, then handles each frame by the number returned by
		/// frame.q(). The numbers follow QUIC frame type codes, as the log texts show. After the
		/// loop the packet is handed to packetQueue, even when a frame ended early with break.
		/// </summary>
		private async Task ProcessPacketAsync(KA packet) {
			if (G() >= 2)
			{
				LogVerbose("<==" + packet.ToString());
			}
			if (packet is KQ)
			{
				// An Initial packet with no frames, or one arriving after the Initial keys were
				// dropped, is discarded before any frame runs.
				if (packet.F() == 0)
				{
					LogVerbose("Receive Initial packet without any frames, drop it");
					return;
				}
				if (initialKeyDiscarded)
				{
					LogVerbose("Receive Initial packet after the InitialKey has been discarded, drop it");
					return;
				}
				KQ initial = (KQ)packet;
				connectionIds.T(initial.P());
			}
			else if (packet is KG)
			{
				// A RETRY restarts packet numbering with a new CA. It is accepted only in state 1,
				// so a second RETRY in state 2 closes with error 1002.
				packetNumbers = new CA(this);
				KG retry = (KG)packet;
				connectionIds.T(retry.P());
				if (connectionState != 1)
				{
					CloseWithError(1002, "Ignore duplicated RETRY packet.");
					return;
				}
				var retryToken = retry.q();
				var integrityTag = retry.V();
				var originalId = connectionIds.o();
				var expectedTag = cryptoHandler.i(originalId, retryToken);
				// The tag in the packet must equal the one cryptoHandler computes from the
				// original connection id and the retry token. When they differ the RETRY is
				// dropped and the state stays 1.
				if (!ByteBuffer.A(integrityTag, expectedTag))
				{
					ReportFailure("Failed to verify RETRY INTEGRITY TAG. Abort the connection.");
					return;
				}
				// After a valid RETRY the new source id is used and the Initial packet is built
				// again and queued in state 2.
				sourceConnectionId = retry.N();
				connectionState = 2;
				await SendTransportParamsAsync((byte[])null);
				return;
			}
			else if (packet is Kj)
			{
				if (handshakeKeyDiscarded)
				{
					LogVerbose("Receive Handshake packet after the HandshakeKey has been discarded, drop it");
					return;
				}
				connectionState = 3;
			}
			else if (packet is Kl)
			{
				CloseWithError(0, "Version negotiate is not supported, drop the connect");
				throw new EngineException(1999, "Unsupported QUIC version");
			}

			ObjectList frames = packet.r();
			for (int index = 0; index < frames.Count; index++)
			{
				Cj frame = (Cj)frames[index];
				switch (frame.q())
				{
					case 0:
					case 1:
						break;
					case 2:
						// An ACK received in space 1 marks the handshake as confirmed, which
						// HasPendingData reports on the server side.
						if (packet.bc() == 1)
						{
							handshakeConfirmed = true;
						}
						packetNumbers.q(packet.bc(), (Cn)frame, Clock.q());
						break;
					case 3:
						CloseWithError(1999, "Receive unsupported frame: ACK_ECN");
						break;
					case 4:
						{
							Cm resetFrame = (Cm)frame;
							KZ stream = streams.Hk(resetFrame.x);
							if (stream == null)
							{
								CloseWithError(1001, "Received a RESET_STREAM for an unknow stream: " + resetFrame.x);
							}
							else
							{
								stream.q(resetFrame);
							}
							break;
						}
					case 5:
						{
							CW stopFrame = (CW)frame;
							// STOP_SENDING first takes back the packets packetNumbers holds for
							// this stream and treats them as acknowledged. The stream is then
							// taken out of streamsTable and sendingStreams so BuildAppPacket stops
							// sending it.
							ObjectList acked = packetNumbers.T(stopFrame.D);
							KZ stream = streams.Hk(stopFrame.D);
							if (stream == null)
							{
								CloseWithError(1001, "Received a STOP_SENDING for an unknow stream: " + stopFrame.D);
							}
							else
							{
								ProcessAckFrames(acked);
								stream.e(stopFrame);
								streamsTable.Remove(stream.B());
								for (int i = 0; i < sendingStreams.Count; i++)
								{
									KZ pending = (KZ)sendingStreams[i];
									if (pending.B() == stream.B())
									{
										sendingStreams.RemoveAt(i);
										break;
									}
								}
							}
							break;
						}
					case 6:
						{
							Cd cryptoFrame = (Cd)frame;
							if (packet is KQ || packet is Kj)
							{
								nF cryptoData = packet is KQ ? initialCryptoData : handshakeCryptoData;
								// xE returns -1 for data already seen and 1 for a gap. Other
								// results mean contiguous data is ready, and F() hands it to
								// cryptoHandler.
								int result = cryptoData.xE(cryptoFrame.x, cryptoFrame.S);
								if (result == -1)
								{
									LogVerbose("Duplicated Crypto frame: " + cryptoFrame.ToString());
								}
								else if (result == 1)
								{
									LogVerbose("Out of order Crypto frame: " + cryptoFrame.ToString());
								}
								else
								{
									var data = cryptoData.F();
									await cryptoHandler.e(data);
									// Once all Initial crypto data received so far has been
									// consumed, queued Handshake packets are replayed. After
									// Handshake crypto data the peer's transport parameters are
									// applied.
									if (packet is KQ && initialCryptoData.T() == data.Length)
									{
										await ProcessQueuedPacketsAsync(1);
									}
									if (packet is Kj)
									{
										ApplyPeerParameters();
									}
								}
							}
							if (packet is KC)
							{
								OnError(1001, "Ignore CRYPTO frame in the 0RTT packet.");
							}
							break;
						}
					case 7:
						if (IsServerSide())
						{
							LogVerbose("Receive NEW_TOKEN frame, ignore it");
						}
						else
						{
							OnError(1001, "Ignore NEW_TOKEN frame sent by the client.");
						}
						break;
					case 8:
					case 9:
					case 10:
					case 11:
					case 12:
					case 13:
					case 14:
					case 15:
						{
							Cp streamFrame = (Cp)frame;
							KZ stream = streams.Hk(streamFrame.D);
							if (stream == null)
							{
								if (streams.HW(streamFrame.D))
								{
									LogVerbose("Recv STREAM frame for an old stream: " + streamFrame.D + ", ignore it");
									// Only this frame is skipped. The remaining frames are still
									// handled and the packet is recorded for acknowledgement.
									break;
								}
								LogVerbose("Open stream: " + streamFrame.D);
								stream = streams.HE(streamFrame.D);
								if (stream == null)
								{
									LogVerbose("Cannot create the stream for '" + streamFrame.D + "'");
									break;
								}
							}
							// OnStreamClosed runs when streamFrame.T() is false or its x field is
							// zero.
							if (!streamFrame.T() || streamFrame.x == 0L)
							{
								OnStreamClosed(streamFrame.D);
							}
							if (streamFrame.fhl.Length != 0)
							{
								// Data returned by stream.S is passed on to
								// ReceiveStreamDataAsync. The full frame length is then counted by
								// the stream's M() object, even when S returned null.
								byte[] data = stream.S(streamFrame);
								if (data != null)
								{
									await ReceiveStreamDataAsync(streamFrame.D, data, 0, data.Length);
								}
								stream.M().HI(streamFrame.fhl.Length);
							}
							if (streamFrame.Y())
							{
								// A frame with Y() set ends the stream only when stream.j() is 3.
								// The stream is then reported finished and removed.
								if (stream.j() == 3)
								{
									OnStreamFinished(streamFrame.D);
									streams.Hv(streamFrame.D);
								}
							}
							break;
						}
					case 16:
						{
							Cv maxDataFrame = (Cv)frame;
							connectionFlow.i(maxDataFrame.x);
							break;
						}
					case 17:
						{
							CZ maxStreamDataFrame = (CZ)frame;
							KZ stream = streams.Hk(maxStreamDataFrame.x);
							if (stream == null)
							{
								CloseWithError(1001, "Received a MAX_STREAM_DATA for an unknow stream: " + maxStreamDataFrame.x);
							}
							else
							{
								stream.M().i(maxStreamDataFrame.s);
							}
							break;
						}
					case 18:
						{
							Kb maxStreamsFrame = (Kb)frame;
							// MAX_STREAMS (18 and 19) only ever raises the limit. Example: a
							// current limit of 100 and a frame carrying 100 leave it unchanged.
							if (maxStreamsFrame.D > streams.T())
							{
								streams.HR(maxStreamsFrame.D);
							}
							else
							{
								LogVerbose("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it");
							}
							break;
						}
					case 19:
						{
							Kb maxStreamsFrame = (Kb)frame;
							if (maxStreamsFrame.D > streams.q())
							{
								streams.Hy(maxStreamsFrame.D);
							}
							else
							{
								LogVerbose("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it");
							}
							break;
						}
					case 20:
						// DATA_BLOCKED is answered with a connection-level limit frame only when
						// connectionFlow.q() says so. STREAM_DATA_BLOCKED below does the same per
						// stream.
						if (connectionFlow.q())
						{
							SendFlowBlocked(false, -1L);
						}
						else
						{
							LogVerbose("Received a DATA_BLOCKED frame, but the receive window is large enough, ignore it");
						}
						break;
					case 21:
						{
							Ki blockedFrame = (Ki)frame;
							KZ stream = streams.Hk(blockedFrame.D);
							if (stream == null)
							{
								CloseWithError(1001, "Received a STREAM_DATA_BLOCKED for an unknow stream: " + blockedFrame.D);
							}
							else if (stream.M().j())
							{
								SendFlowBlocked(true, blockedFrame.D);
							}
							else
							{
								LogVerbose("Received a STREAM_DATA_BLOCKED frame for stream: " + blockedFrame.D + ", but the receive window is large enough, ignore it");
							}
							break;
						}
					case 22:
						OnError(1999, "Received STREAMS_BLOCKED frame");
						break;
					case 23:
						OnError(1999, "Received STREAMS_BLOCKED frame");
						break;
					case 24:
						{
							Kx connectionIdFrame = (Kx)frame;
							connectionIds.P(connectionIdFrame.m, connectionIdFrame.S);
							break;
						}
					case 25:
						CloseWithError(1999, "Receive unsupported frame: RETIRE_CONN_ID");
						break;
					case 26:
						CloseWithError(1999, "Receive unsupported frame: PATH_CHALLENGE");
						break;
					case 27:
						CloseWithError(1999, "Receive unsupported frame: PATH_RESPONSE");
						break;
					case 28:
					case 29:
						{
							KT closeFrame = (KT)frame;
							// The peer's close frame runs CloseAsync as a non-user close. That
							// throws when the connection was up, which ends the frame loop.
							await CloseAsync(false, closeFrame);
							break;
						}
					case 30:
						// HANDSHAKE_DONE is acted on only when IsServerSide is true. The handshake
						// is marked done, the state set to 4, and CloseConnectionAsync(0, "OK")
						// called.
						if (IsServerSide())
						{
							MarkHandshakeDone();
							connectionState = 4;
							await CloseConnectionAsync(0, "OK");
						}
						else
						{
							OnError(1001, "Ignore HANDSHAKE_DONE frame sent by the client.");
						}
						break;
					default:
						break;
				}
			}
			packetQueue.T(packet);
			// With an idle timeout in force, the receive time is stored in both fields.
			// SendPacketAsync uses lastActivityTime to spot the first ack-eliciting send after
			// this.
			if (idleTimeout > 0L)
			{
				lastReceiveTime = Clock.q();
				lastActivityTime = lastReceiveTime;
			}
		}

		/// <summary>
		/// OnError has an empty body in this class, so this only logs the message at INFO level
		/// unless a subclass overrides it.
		/// </summary>
		public void CloseWithError(int code, string message) {
			OnError(code, message);
			LogInfo("ERROR: " + message);
		}

		/// <summary>
		/// Level 3 is DEBUG, 2 VERB and 1 INFO, compared with G(). Output goes through WriteLog,
		/// which has an empty body here.
		/// </summary>
		public void LogDebug(string message) {
			if (G() >= 3) {
				WriteLog(3, message, "DEBUG");
			}
		}

		public void LogVerbose(string message) {
			if (G() >= 2) {
				WriteLog(2, message, "VERB");
			}
		}

		public void LogInfo(string message) {
			if (G() >= 1) {
				WriteLog(1, message, "INFO");
			}
		}

		/// <summary>
		/// These per-topic checks need amx at 3 or higher in addition to their own flag.
		/// </summary>
		public bool IsCongestionLogEnabled() {
			return amx >= 3 && logCongestionControl;
		}

		public bool IsFlowControlLogEnabled() {
			return amx >= 3 && logFlowControl;
		}

		public bool IsRttLogEnabled() {
			return amx >= 3 && logRtt;
		}

		public bool IsLossLogEnabled() {
			return amx >= 3 && logLossDetection;
		}

		public bool IsReceivedPacketLogEnabled() {
			return amx >= 3 && logReceivedPackets;
		}

		private void StartSender() {
			// senderRunning is set before the task starts, so a StopSenderAsync called right away
			// still waits for the loop to end.
			senderRunning = true;
			Task.Run(() => RunSenderAsync());
		}

		private async Task RunSenderAsync() {
			try
			{
				await RunSenderLoopAsync();
			}
			catch (Exception ex)
			{
				// A failure in the loop is reported as a connection error. The flags are cleared
				// in either case so StopSenderAsync does not wait forever.
				CloseWithError(EngineException.K(ex), "Sender loop failed: " + EngineException.j(ex));
			}
			finally
			{
				senderTask = null;
				senderRunning = false;
			}
		}

		private async Task StopSenderAsync() {
			// State 0 is the loop's exit condition. This call then polls until the loop has
			// cleared its flags.
			this.connectionState = 0;
			while (this.senderTask != null)
			{
				await xI();
			}
			while (senderRunning)
			{
				await xI();
			}
		}

		/// <summary>
		/// Each pass queues flow-control updates and acknowledgements and checks the loss timer,
		/// then sends at most one packet.
		/// </summary>
		private async Task RunSenderLoopAsync() {
			while (connectionState != 0)
			{
				QueueFlowControlUpdates();
				QueueAcknowledgements();
				CheckLossTimer();
				bool sent = false;
				switch (probeCount)
				{
					case 0:
						// Normal order: Initial, then Handshake, then application data once the
						// handshake is done, or else a lone pending ACK. Probe passes force the
						// chosen space and send a ping when it has nothing to send.
						sent = await TrySendAsync(0, false) || await TrySendAsync(1, false);
						if (isDraining)
						{
							sent = sent || await TrySendAsync(2, false);
						}
						else
						{
							sent = sent || await SendPendingAckAsync();
						}
						break;
					case 1:
						sent = await TrySendAsync(0, true);
						break;
					case 2:
						sent = await TrySendAsync(1, true);
						break;
					case 3:
						sent = await TrySendAsync(2, true);
						break;
				}
				probeCount = 0;
				// Keep-alive: when nothing was sent and the idle deadline is under 1000 away, an
				// application probe goes out. Example: idleTimeout 30000, lastReceiveTime 100000,
				// now 129500 leaves 500, so a probe is sent.
				if (!sent && idleTimeout > 0 && lastReceiveTime > 0 && keepAlive)
				{
					long remaining = idleTimeout + lastReceiveTime - Clock.q();
					if (remaining > 0 && remaining < 1000L)
					{
						sent = await TrySendAsync(2, true);
					}
				}
				if (!sent)
				{
					int delay = GetSendDelay();
					if (delay > 0)
					{
						// Only an idle pass waits, and only after the handshake is done, since
						// GetSendDelay returns 0 before that.
						await ThreadWaiter.a(alr, delay);
					}
				}
			}
			LogDebug("Sender thread exited.");
			senderTask = null;
			senderRunning = false;
		}

		/// <summary>
		/// Returns 0 before the handshake is done, 20 when packetQueue.P() is 0, and otherwise
		/// min(20, now - P()). Example: 5 since P() gives 5.
		/// </summary>
		private int GetSendDelay() {
			if (!isDraining) {
				return 0;
			}
			long lastSent = packetQueue.P();
			if (lastSent == 0L) {
				return 20;
			}
			return Math.Min(20, (int)(Clock.q() - lastSent));
		}

		/// <summary>
		/// Spaces 0 and 1 send from lostPackets and space 2 builds application data. When that
		/// sends nothing, a probe sends a ping instead and still counts as sent.
		/// </summary>
		private async Task<bool> TrySendAsync(int space, bool probe) {
			bool sent = false;
			if (space == 0 || space == 1)
			{
				sent = await SendLevelPacketAsync(space, probe);
			}
			else if (space == 2)
			{
				sent = await SendAppDataAsync();
			}
			if (sent)
			{
				return true;
			}
			if (!probe)
			{
				return false;
			}
			await SendPingAsync(space);
			return true;
		}

		private async Task<bool> SendPendingAckAsync()
		{
			Cn ack = null;
			// Takes the newest ACK in pendingFrames and sends it on its own in an application
			// packet.
			for (var i = pendingFrames.Count - 1; i >= 0; i--)
			{
				Cj frame = (Cj)pendingFrames[i];
				if (frame is Cn)
				{
					ack = (Cn)frame;
					pendingFrames.RemoveAt(i);
					break;
				}
			}
			if (ack == null)
			{
				return false;
			}
			KK packet = WrapInAppPacket(ack);
			await SendPacketAsync(packet);
			return true;
		}

		private async Task<bool> SendLevelPacketAsync(int space, bool probe)
		{
			// When no packet of this space is queued, only a probe continues. The probe resends
			// the frames of an unacknowledged packet from packetNumbers.N(space) in a new packet,
			// leaving out the last ACK frame found.
			int index = FindPacketIndex(lostPackets, space);
			if (index < 0)
			{
				if (!probe)
				{
					return false;
				}
				var unacked = packetNumbers.N(space);
				if (unacked == null)
				{
					return false;
				}
				index = lostPackets.Count;
				ObjectList frames = unacked.X().r();
				for (int i = frames.Count - 1; i >= 0; i--)
				{
					if (frames[i] is Cn)
					{
						frames.RemoveAt(i);
						break;
					}
				}
				KA resent;
				if (space != 0)
				{
					resent = CreateHandshakePacket(frames);
				}
				else
				{
					resent = CreateInitialPacket(frames);
				}
				if (IsLossLogEnabled())
				{
					LogDebug("PTO timeout during handshake, resent an unacked packet: " + unacked.X().ToString());
				}
				lostPackets.Add(resent);
			}
			// When the probe path built the packet, index equals the old count, which is exactly
			// where lostPackets.Add put it.
			KA packet = (KA)lostPackets[index];
			lostPackets.RemoveAt(index);
			await SendPacketAsync(packet);
			return true;
		}

		private async Task<bool> SendAppDataAsync()
		{
			KK packet = BuildAppPacket();
			if (packet == null)
			{
				return false;
			}
			await SendPacketAsync(packet);
			return true;
		}

		/// <summary>
		/// Builds one application packet within a byte budget of 1200, lowered to flowControl.S()
		/// when that is smaller. When S() is 0 or less, at most one frame, an ACK, is taken.
		/// Example: S() of 800 limits the frames to 800 bytes.
		/// </summary>
		private KK BuildAppPacket() {
			int num = 1200;
			int num2 = 0;
			ObjectList frames = new ObjectList();
			bool flag = false;

			long maxStreamDataToSend = flowControl.S();
			if (maxStreamDataToSend <= 0L)
			{
				flag = true;
			}
			else if (maxStreamDataToSend < num)
			{
				num = (int)maxStreamDataToSend;
			}
			for (int i = pendingFrames.Count - 1; i >= 0; i--)
			{
				Cj frame = (Cj)pendingFrames[i];
				if (flag && !(frame is Cn))
				{
					continue;
				}
				int num3 = frame.N();
				// Frames are taken newest first, and the first frame that does not fit stops the
				// scan, even if older, smaller frames might fit.
				if (num2 + num3 > num)
				{
					break;
				}
				frames.Add(frame);
				num2 += num3;
				pendingFrames.RemoveAt(i);
				if (flag)
				{
					break;
				}
			}
			// Stream data is added only when the connection window connectionFlow.bR() is open.
			// Each stream needs at least 128 bytes left. Example: 1100 used of 1200 leaves 100, so
			// no stream frame is added.
			if (connectionFlow.bR() > 0L && !flag && sendingStreams.Count > 0)
			{
				while (sendingStreams.Count > 0)
				{
					if (128 + num2 > num)
					{
						break;
					}
					int j = 0;
					KZ stream = (KZ)sendingStreams[j];
					// Streams whose own window M().bR() is 0 are skipped. When every stream is
					// blocked, stream filling stops for this packet.
					if (stream.M().bR() == 0)
					{
						while (stream.M().bR() == 0L)
						{
							j++;
							if (j >= sendingStreams.Count)
							{
								break;
							}
							stream = (KZ)sendingStreams[j];
						}
						if (j >= sendingStreams.Count)
						{
							break;
						}
					}
					sendingStreams.RemoveAt(j);
					int num4 = num - num2;
					Cp cp = stream.r(num4);
					if (cp != null)
					{
						frames.Add(cp);
						num2 += cp.N();
					}
					else if (stream.o())
					{
						ObjectList finalFrames = stream.q();
						for (int k = 0; k < finalFrames.Count; k++)
						{
							Cj cj = (Cj)finalFrames[k];
							frames.Add(cj);
							num2 += cj.N();
						}
						OnStreamFinished(stream.B());
						streams.Hv(stream.B());
					}
					// A stream goes back to the end of sendingStreams when S() is true and o() is
					// false, or when o() is true and a frame was just built. Otherwise it leaves
					// streamsTable, so ScheduleStream can add it again later.
					if (!stream.o() && stream.S() || (stream.o() && cp != null))
					{
						sendingStreams.Add(stream);
					}
					else
					{
						streamsTable.Remove(stream.B());
					}
				}
			}
			if (frames.Count == 0)
			{
				return null;
			}
			return CreateAppPacket(frames);
		}
		/// <summary>
		/// A ping is the CK frame plus a CC of 1199 for Initial and 3 otherwise. The packet is sent
		/// at once instead of being queued.
		/// </summary>
		private async Task SendPingAsync(int space) {
			ObjectList frames = new ObjectList();
			frames.Add(new CK());
			KA packet = null;
			switch (space)
			{
				case 0:
					frames.Add(new CC(1199));
					packet = CreateInitialPacket(frames);
					break;
				case 1:
					frames.Add(new CC(3));
					packet = CreateHandshakePacket(frames);
					break;
				case 2:
					frames.Add(new CC(3));
					packet = CreateAppPacket(frames);
					break;
			}
			await SendPacketAsync(packet);
		}

		private void QueueFlowControlUpdates() {
			// A connection-level KH is queued when connectionFlow.e() is true, and a Ki for each
			// scheduled stream whose M().e() is true. Streams not in sendingStreams are not
			// checked.
			if (this.connectionFlow.e()) {
				QueueFrame(new KH(this.connectionFlow.S()));
			}
			for (int i = 0; i < sendingStreams.Count; i++) {
				KZ stream = (KZ)sendingStreams[i];
				if (stream.M().e()) {
					QueueFrame(new Ki(stream.B(), stream.M().S()));
				}
			}
		}

		private void QueueAcknowledgements() {
			// Initial and Handshake acknowledgements go into their own packets on lostPackets, and
			// only before the handshake is done. Application acknowledgements become frames in
			// pendingFrames.
			if (!isDraining) {
				Cn initialAck = packetQueue.q(0, true);
				if (initialAck != null) {
					lostPackets.Add(WrapInInitialPacket(initialAck));
				}
				Cn handshakeAck = packetQueue.q(1, true);
				if (handshakeAck != null) {
					lostPackets.Add(WrapInHandshakePacket(handshakeAck));
				}
			}
			Cn appAck = packetQueue.q(2, true);
			if (appAck != null) {
				QueueFrame(appAck);
			}
		}

		private void CheckLossTimer() {
			long deadline = packetNumbers.X;
			// Runs packetNumbers.N() once its X deadline is set and has passed.
			if (deadline > 0L && Clock.q() > deadline) {
				packetNumbers.N();
			}
		}

		/// <summary>
		/// What is queued depends on connectionState. States 1 and 2 build the Initial with the
		/// local transport parameters in the client hello. State 3 wraps handshakeData in a
		/// Handshake packet. State 4 sends an application packet with no frames at once.
		/// </summary>
		public async Task SendTransportParamsAsync(byte[] handshakeData) {
			switch (connectionState)
			{
				case 1:
				case 2:
					{
						ObjectList frames = new ObjectList();
						localParameters.W = connectionIds.i();
						LogVerbose("Transport Parameter: " + localParameters.ToString());
						byte[] helloData = await cryptoHandler.d(localParameters);
						frames.Add(new Cd(0L, helloData));
						Cn ack = packetQueue.q(0, true);
						if (ack != null)
						{
							frames.Add(ack);
						}
						// The Initial is filled out with CC(1200 - hello length - ack size).
						// Example: a 300-byte hello and a 20-byte ACK give CC(880).
						frames.Add(new CC(1200 - helloData.Length - (ack == null ? 0 : ack.N())));
						KQ initial = CreateInitialPacket(frames);
						// cryptoHandler receives the connection id X() of the new Initial before
						// it is queued.
						cryptoHandler.X(initial.X());
						lostPackets.Add(initial);
						break;
					}
				case 3:
					{
						ObjectList frames = new ObjectList();
						frames.Add(new Cd(0L, handshakeData));
						Cn ack = packetQueue.q(1, true);
						if (ack != null)
						{
							frames.Add(ack);
						}
						frames.Add(new CC(1200 - handshakeData.Length - (ack == null ? 0 : ack.N())));
						Kj handshake = CreateHandshakePacket(frames);
						lostPackets.Add(handshake);
						// When IsServerSide is true, sending the Handshake packet also drops the
						// Initial keys and any queued Initial packets.
						if (IsServerSide())
						{
							DiscardKeys(0);
						}
						break;
					}
				case 4:
					{
						KK packet = new KK();
						packet.u(connectionIds.F());
						packet.q(packetNumbers.c++);
						packet.u(connectionIds.F());
						await SendPacketAsync(packet);
						break;
					}
			}
		}

		private async Task SendPacketAsync(KA packet) {
			try
			{
				// Encodes into the shared buffer, records the packet with packetNumbers, then
				// sends it through the endpoint when one exists or else through the base class.
				sendBuffer.Jc();
				packet.xI(sendBuffer, cryptoHandler);
				packetNumbers.q(packet);
				if (G() >= 2)
				{
					LogVerbose("==>" + packet.ToString());
				}
				if (socket != null)
				{
					var data = sendBuffer.Jl();
					await socket.DispatchPacketAsync(data, cT(), cN());
				}
				else
				{
					while (true)
					{
						try
						{
							while (!canSend)
							{
								await xI();
							}
							await c(sendBuffer.Jf(), 0, sendBuffer.JR());
							break;
						}
						catch (EngineException ex)
						{
							// Code 135 blocks sending until OnReset clears it. The same buffer is
							// then written again, and other errors end up in the catch below.
							if (ex.P() == 135)
							{
								canSend = false;
							}
							else
							{
								throw;
							}
						}
					}
				}
				if (lastActivityTime > 0L && packet.M())
				{
					lastReceiveTime = Clock.q();
					lastActivityTime = 0L;
				}
			}
			catch (Exception)
			{
				// Every send failure becomes OnError 508 and is not rethrown, so callers see no
				// exception.
				OnError(508, "Failed to send packet.");
			}
		}

		/// <summary>
		/// Returns the first index whose packet type matches the space (Initial, Handshake,
		/// application), or -1. For a space other than 0 to 2 with a non-empty list it returns 0.
		/// </summary>
		private int FindPacketIndex(ObjectList packets, int space) {
			if (packets == null || packets.Count == 0) {
				return -1;
			}
			int index = 0;
			while (index < packets.Count) {
				KA packet = (KA)packets[index];
				if (space == 0) {
					if (packet is KQ) {
						break;
					}
				}
				else if (space == 1) {
					if (packet is Kj) {
						break;
					}
				}
				else if (space == 2) {
					if (packet is KK) {
						break;
					}
				}
				else {
					break;
				}
				index++;
			}
			return index >= packets.Count ? -1 : index;
		}

		private KQ WrapInInitialPacket(Cj frame) {
			ObjectList frames = new ObjectList();
			frames.Add(frame);
			// An Initial holding one ACK is filled out with CC(1200 - ACK size). The Handshake and
			// application wrappers add no such frame.
			frames.Add(new CC(1200 - frame.N()));
			return this.CreateInitialPacket(frames);
		}

		private KQ CreateInitialPacket(ObjectList frames) {
			KQ packet = new KQ();
			packet.q(quicVersion);
			// Initial packets use the y counter, Handshake the fhd counter and application packets
			// the c counter, so each space has its own numbering.
			packet.N(this.connectionIds.i());
			packet.V(this.connectionIds.F());
			((KA)packet).q(packetNumbers.y++);
			packet.i(sourceConnectionId);
			for (int i = 0; i < frames.Count; i++) {
				Cj frame = (Cj)frames[i];
				((KA)packet).N(frame);
			}
			return packet;
		}

		private Kj WrapInHandshakePacket(Cj frame) {
			ObjectList frames = new ObjectList();
			frames.Add(frame);
			return CreateHandshakePacket(frames);
		}

		private Kj CreateHandshakePacket(ObjectList frames) {
			Kj packet = new Kj();
			packet.q(quicVersion);
			packet.N(this.connectionIds.i());
			packet.V(this.connectionIds.F());
			((KA)packet).q(packetNumbers.fhd++);
			packet.N(this.connectionIds.i());
			packet.V(this.connectionIds.F());
			for (int i = 0; i < frames.Count; i++) {
				Cj frame = (Cj)frames[i];
				((KA)packet).N(frame);
			}
			return packet;
		}

		private KK WrapInAppPacket(Cj frame) {
			ObjectList frames = new ObjectList();
			frames.Add(frame);
			return CreateAppPacket(frames);
		}

		private KK CreateAppPacket(ObjectList frames) {
			// A pending application ACK is added to every application packet built here, including
			// pings and close packets.
			Cn ack = packetQueue.q(2, true);
			if (ack != null) {
				frames.Add(ack);
			}
			KK packet = new KK();
			packet.u(this.connectionIds.F());
			packet.q(packetNumbers.c++);
			packet.u(this.connectionIds.F());
			for (int i = 0; i < frames.Count; i++) {
				packet.N((Cj)frames[i]);
			}
			return packet;
		}

		public bool HasPendingData() {
			if (IsServerSide()) {
				// On the server side this turns true once the handshake is done or an ACK arrives
				// in space 1. On the client side it is always true.
				return isDraining || handshakeConfirmed;
			}
			return true;
		}

		public bool IsDrainingState() {
			return isDraining;
		}

		public bool IsOpen() {
			return canSend;
		}

		public nH GetCryptoHandler() {
			return cryptoHandler;
		}

		public Ks GetFlowLimits() {
			return this.flowLimits;
		}

		public ConnectionFlowControl GetCongestionControl() {
			return this.connectionFlow;
		}

		public CU GetPeerParameters() {
			return this.peerParameters;
		}

		public long GetAvailableWindow() {
			if (!IsOpen()) {
				return 0L;
			}
			// Returns 0 while sending is blocked, otherwise the smaller of the flowControl and
			// connection-window values.
			return Math.Min(flowControl.S(), this.connectionFlow.bR());
		}

		public void OnWindowUpdate(CT ack) {
			flowControl.S(ack.fha);
		}

		public void ProcessAckFrames(ObjectList acked) {
			// flowControl sees the acknowledged list first. Stream frames in acknowledged
			// application packets then go back to their stream, or are logged and dropped if the
			// stream is gone. ACK frames they carried go to packetQueue.
			flowControl.e(acked);
			for (int i = 0; i < acked.Count; i++) {
				CT entry = (CT)acked[i];
				KA packet = entry.X();
				if (packet is KK) {
					ObjectList frames = packet.r();
					for (int j = 0; j < frames.Count; j++) {
						Cj frame = (Cj)frames[j];
						if (frame is Cp) {
							Cp streamFrame = (Cp)frame;
							KZ stream = streams.Hk(streamFrame.D);
							if (stream != null) {
								stream.V(streamFrame);
							}
							else {
								LogVerbose("Discard Ack Frames: " + streamFrame.ToString());
							}
						}
						else if (frame is Cn) {
							packetQueue.N(packet.bc(), (Cn)frame);
						}
					}
				}
			}
		}

		/// <summary>
		/// Initial and Handshake packets are resent whole under a new number in their own space.
		/// For application packets, stream frames go back to their stream to be rebuilt, and the
		/// other frames are queued again. Stream frames whose stream has already been removed are
		/// dropped.
		/// </summary>
		public void RetransmitLostPackets(ObjectList lost) {
			// flowControl is given the lost list before any packet is renumbered or requeued.
			flowControl.r(lost);
			for (int i = 0; i < lost.Count; i++) {
				CT entry = (CT)lost[i];
				KA packet = entry.X();
				// The old number is kept only so the log line can show both numbers.
				long oldNumber = packet.N();
				if (packet is KQ) {
					packet.q(packetNumbers.y++);
					lostPackets.Add(packet);
					LogVerbose("Retransmit packet: OldPkNum(" + oldNumber + "), NewPkNum(" + packet.N() + ")");
				}
				else if (packet is Kj) {
					packet.q(packetNumbers.fhd++);
					lostPackets.Add(packet);
					LogVerbose("Retransmit packet: OldPkNum(" + oldNumber + "), NewPkNum(" + packet.N() + ")");
				}
				else if (packet is KK) {
					ObjectList frames = packet.r();
					for (int j = 0; j < frames.Count; j++) {
						Cj frame = (Cj)frames[j];
						if (frame is Cp) {
							Cp streamFrame = (Cp)frame;
							KZ stream = streams.Hk(streamFrame.D);
							if (stream != null) {
								stream.C(streamFrame);
								ScheduleStream(stream);
							}
						}
						else {
							pendingFrames.Add(frame);
						}
					}
				}
				else {
					// A lost packet of any other type closes the connection with code -1.
					CloseWithError(-1, "Unhandled loss packet for: " + packet.o().ToString());
				}
			}
		}

		public void SetProbeLevel(int level, bool timeout) {
			// Level 2 is accepted only on a timeout. Otherwise levels 0, 1 and 2 become probeCount
			// 1, 2 and 3 for the next sender pass.
			if (!timeout && level == 2) {
				CloseWithError(-1, "Error: Required to sending APP ack eliciting packet when it's not PTO timeout");
			}
			else {
				switch (level) {
					case 0:
						probeCount = 1;
						break;
					case 1:
						probeCount = 2;
						break;
					case 2:
						probeCount = 3;
						break;
				}
			}
		}

		public void OnIdle() {
		}

		/// <summary>
		/// Drops packetNumbers' records for the space and passes them to flowControl, then removes
		/// every queued packet of that space. Spaces 0 and 1 also set the flag that makes
		/// ProcessPacketAsync drop later packets of that space.
		/// </summary>
		public void DiscardKeys(int space) {
			ObjectList discarded = packetNumbers.V(space);
			flowControl.V(discarded);
			for (int i = lostPackets.Count - 1; i >= 0; i--) {
				KA packet = (KA)lostPackets[i];
				if (packet.bc() == space) {
					lostPackets.RemoveAt(i);
				}
			}
			if (space == 0) {
				initialKeyDiscarded = true;
				LogVerbose("Discard Initial Key");
			}
			else if (space == 1) {
				handshakeKeyDiscarded = true;
				LogVerbose("Discard Handshake Key");
			}
		}

		public bool IsHandshakeComplete() {
			return false;
		}

		public void SendFlowBlocked(bool forStream, long streamId) {
			if (!forStream) {
				// Queues a Cv built from connectionFlow.by(), or for a stream a CZ built from that
				// stream's M().by(). The stream id is assumed to exist.
				QueueFrame(new Cv(this.connectionFlow.by()));
			}
			else {
				KZ stream = streams.Hk(streamId);
				QueueFrame(new CZ(streamId, stream.M().by()));
			}
		}

		public void ApplyPeerParameters() {
			this.peerParameters = cryptoHandler.Hx();
			LogVerbose("Transport Parameter (Peer): " + this.peerParameters.ToString());
			this.connectionFlow.i(this.peerParameters.i);
			// When either side sets an idle timeout, the smaller of the two values is used.
			// Example: peer 30000 and local 10000 give 10000. When both are 0 it stays 0.
			if (this.peerParameters.b != 0 || localParameters.b != 0) {
				idleTimeout = this.peerParameters.b < localParameters.b ? this.peerParameters.b : localParameters.b;
			}
			else {
				idleTimeout = 0L;
			}
			// Local limits y and F, then the peer's y and F, are passed to the stream set.
			streams.HG(localParameters.y);
			streams.Hc(localParameters.F);
			streams.HR(this.peerParameters.y);
			streams.Hy(this.peerParameters.F);
		}

		/// <summary>
		/// Once the application keys exist, queued application packets are replayed. A client then
		/// marks the handshake done, while a server waits for HANDSHAKE_DONE in ProcessPacketAsync.
		/// </summary>
		public async Task SignalHandshakeAsync() {
			await ProcessQueuedPacketsAsync(2);
			if (!IsServerSide())
			{
				MarkHandshakeDone();
			}
		}

		public void MarkHandshakeDone() {
			// Turns on application-data sending, frees both crypto buffers and drops the Handshake
			// keys.
			this.isDraining = true;
			this.initialCryptoData.g();
			this.handshakeCryptoData.g();
			DiscardKeys(1);
		}

		public void QueueFrame(Cj frame) {
			this.pendingFrames.Add(frame);
		}

		/// <summary>
		/// Each queued datagram goes through ReceivePacketAsync with cO() and cP() as host and
		/// port. A packet that fails is reported and the next is tried, and the list is cleared
		/// only after all have run.
		/// </summary>
		public async Task ProcessQueuedPacketsAsync(int keyLevel) {
			switch (keyLevel)
			{
				case 1:
					LogDebug("Handshake key is available");
					if (queuedHandshakePackets.Count > 0)
					{
						LogDebug("Pending Handshake packets count: " + queuedHandshakePackets.Count + ", try to decrypt them");
						for (int i = 0; i < queuedHandshakePackets.Count; i++)
						{
							try
							{
								await ReceivePacketAsync((byte[])queuedHandshakePackets[i], cO(), cP());
								((ILicenseGate)this).V();
							}
							catch (Exception ex)
							{
								CloseWithError(EngineException.K(ex), "Failed to parse the queued handshake packet: " + EngineException.j(ex));
							}
						}
						queuedHandshakePackets.Clear();
					}
					break;
				case 2:
					{
						LogDebug("App key is available");
						if (queuedAppPackets.Count > 0)
						{
							LogDebug("Pending App packets count: " + queuedAppPackets.Count + ", try to decrypt them");
							for (int i = 0; i < queuedAppPackets.Count; i++)
							{
								try
								{
									await ReceivePacketAsync((byte[])queuedAppPackets[i], cO(), cP());
									((ILicenseGate)this).V();
								}
								catch (Exception ex2)
								{
									CloseWithError(EngineException.K(ex2), "Failed to parse the queued App packet: " + EngineException.j(ex2));
								}
							}
							queuedAppPackets.Clear();
						}
						break;
					}
			}
		}

		private void ScheduleStream(KZ stream) {
			// A stream id missing from streamsTable adds the stream to the table and to
			// sendingStreams, so repeated calls leave a single entry.
			if (ThreadWaiter.H(streamsTable, stream.B()) == null)
			{
				ThreadWaiter.c(streamsTable, stream.B(), stream.B());
				sendingStreams.Add(stream);
			}
		}

		/// <summary>
		/// These hooks have empty bodies here. CloseConnectionAsync runs after HANDSHAKE_DONE on
		/// the server side, NotifyErrorAsync at the end of every CloseAsync, and
		/// ReceiveStreamDataAsync for stream data passed on in ProcessPacketAsync.
		/// </summary>
		public virtual async Task CloseConnectionAsync(int code, String message) {
		}

		public virtual void OnLogEntry(String message, int level, String category)
		{
		}

		public virtual async Task NotifyErrorAsync(int code, String message) {
		}

		public override void OnError(int code, String message) {
		}

		public override void OnReset() {
			// Lifts the block set after a code 135 write failure, letting a waiting
			// SendPacketAsync write again.
			this.canSend = true;
		}

		public virtual void WriteLog(int level, String message, String category) {
		}

		public virtual void OnStreamOpened(long streamId) {
		}

		public virtual void OnStreamClosed(long streamId)
		{
		}

		public virtual async Task ReceiveStreamDataAsync(long streamId, byte[] data, int offset, int count) {
		}

		public virtual void OnStreamFinished(long streamId)
		{
		}

		public virtual void OnStatusMessage(String message)
		{
		}

		public virtual void OnTransportParameters(byte[] data, String arg1, String arg2, String arg3, bool[] accept) {
		}

		public virtual void OnCertificateData(String arg1, byte[] data, String arg2, String arg3, String arg4, bool[] accept) {
		}

		public virtual void OnHandshakeInfo(String arg1, String arg2) {
		}

		public virtual void OnVersionInfo(String arg1, String arg2, String arg3, int[] values, String[] arr, String[] arr1, String[] arr2) {
		}
	}
}
