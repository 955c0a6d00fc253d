/*
 * Runs the client side of a QUIC connection: it builds, encrypts and sends Initial, Handshake and
 * 1-RTT packets, and it parses incoming datagrams and acts on their frames. Public calls such as
 * connect, write, reset stream and disconnect put their arguments in the _action fields and go
 * through ExecuteActionAsync. That method then polls DoEventsAsync until the receive path changes
 * _state. Incoming data flows through ReceivePacketAsync into HandlePacketAsync. Datagrams that
 * arrive before their keys exist are held and replayed later by ProcessQueuedPacketsAsync. A
 * background sender loop drains the shared queues of ready packets, loose frames and streams with
 * data, and sends PTO probes requested through SetPtoAction.
 */
using System;
using System.Collections;
using FtpLogging;

namespace FtpClient {

	/// <summary>
	/// Holds all mutable state of one connection. The helper objects built in ResetState are given
	/// this instance. HandleLostPackets, SetPtoAction, AcknowledgeSentPacket and
	/// OnOneRttKeysAvailableAsync are public entry points that this class never calls itself.
	/// </summary>
	internal class QuicConnection : ConnectionBase {
	public const int MillisecondsPerSecond = 1000;
	/// <summary>
	/// Codes for OAuthException and ReportError. ErrorUnsupportedVersion is used below for version
	/// failures and also for frame types that are not supported.
	/// </summary>
	public const int ErrorStreamState = 1001;
	public const int ErrorDuplicateRetry = 1002;
	public const int ErrorFlowControl = 1003;
	public const int ErrorVersionMismatch = 1004;
	public const int ErrorIdleTimeout = 1005;
	public const int ErrorActionNotConnected = 1006;
	public const int ErrorUnsupportedVersion = 1999;
	/// <summary>
	/// The one error code treated as retryable. WriteStreamBlockingAsync waits for the stream to
	/// become writable again, and SendPacketAsync pauses sending through _sendingEnabled, where any
	/// other code is rethrown.
	/// </summary>
	public const int ErrorRecoverable = 135;
	/// <summary>
	/// Byte budget for an assembled 1-RTT payload, and the size that Initial and Handshake flights
	/// are padded up to.
	/// </summary>
	public const int MaxPacketSize = 1200;
	public const int MaxConnectionIdLength = 8;
	/// <summary>
	/// Packet-space indexes passed to PacketNumbering, ReceiveManager, DiscardKeys and the probe
	/// methods.
	/// </summary>
	public const int PacketSpaceInitial = 0;
	public const int PacketSpaceHandshake = 1;
	public const int PacketSpaceApplication = 2;
	public const int EncryptionLevelInitial = 0;
	public const int EncryptionLevelHandshake = 1;
	public const int EncryptionLevelZeroRtt = 2;
	public const int EncryptionLevelOneRtt = 3;
	/// <summary>
	/// Version numbers offered in Initial packets. SelectVersion walks the server's list, so the
	/// order of _supportedVersions does not set the preference.
	/// </summary>
	public const long VersionOne = 1;
	public const long VersionTwo = 1798521807;
	/// <summary>
	/// Action codes dispatched by ExecuteActionAsync.
	/// </summary>
	private const int ActionConnect = 0;
	private const int ActionDisconnect = 1;
	private const int ActionWriteStream = 2;
	private const int ActionResetStream = 4;
	/// <summary>
	/// Connection states. A normal client goes Connecting, optionally Retried, then Handshaking,
	/// then Connected. StateDisconnected is also the stop signal for the sender loop.
	/// StateVersionNegotiation makes SendConnectionRequestAsync try to connect once more.
	/// </summary>
	private const int StateDisconnected = 0;
	private const int StateConnecting = 1;
	private const int StateRetried = 2;
	private const int StateHandshaking = 3;
	private const int StateConnected = 4;
	private const int StateClosing = 5;
	private const int StateClosed = 7;
	private const int StateVersionNegotiation = 8;
	/// <summary>
	/// Probe requests written by SetPtoAction. The sender loop reads the value and resets it to
	/// PtoNone on every pass.
	/// </summary>
	private const int PtoNone = 0;
	private const int PtoInitial = 1;
	private const int PtoHandshake = 2;
	private const int PtoApplication = 3;

	/// <summary>
	/// Collaborators that ResetState replaces on every connect, so references to them must not be
	/// cached across reconnects.
	/// </summary>
	private CryptoSession _cryptoSession;
	private TransportParameters _peerTransportParams;
	private StreamManager _streamManager;
	private PacketNumbering _packetNumbering;
	private ReceiveManager _receiveManager;
	private SentPacketManager _sentPacketManager;
	private ConnectionFlowController _connectionFlow;

	private int _state;
	/// <summary>
	/// StopSenderAsync waits while this is non-null. Both exit paths of the sender set it back to
	/// null.
	/// </summary>
	private System.Threading.Thread _senderThread;
	private int _ptoAction;
	/// <summary>
	/// Before this is set, the sender loop never waits between passes and also queues Initial and
	/// Handshake ACKs.
	/// </summary>
	private bool _handshakeComplete;
	/// <summary>
	/// Set by an ACK in the Handshake space. It lets CanSendOneRtt return true for a client before
	/// the handshake is complete.
	/// </summary>
	private bool _handshakeAckReceived;
	/// <summary>
	/// Once set, HandlePacketAsync drops incoming packets of that space.
	/// </summary>
	private bool _initialKeyDiscarded;
	private bool _handshakeKeyDiscarded;
	/// <summary>
	/// When true, the sender loop sends a forced application probe if less than one second is left
	/// before the idle timeout.
	/// </summary>
	private bool _keepAlive;
	/// <summary>
	/// Connection timeout in seconds. Zero falls back to GetTimeout(), and if that is also zero, to
	/// 60 seconds.
	/// </summary>
	private int _connectionTimeout;
	/// <summary>
	/// Arguments for the next ExecuteActionAsync call. Public methods write them just before
	/// dispatching, and they mean nothing between calls.
	/// </summary>
	private long _actionStreamId;
	private byte[] _actionData;
	private int _actionOffset;
	private int _actionLength;
	private bool _actionFin;
	/// <summary>
	/// Set only for the length of a SendStreamSafeAsync call. It makes a write return after one
	/// Write instead of waiting for the data to drain.
	/// </summary>
	private bool _writeWithoutWait;
	private long _actionErrorCode;

	/// <summary>
	/// Set by StartSender before the task starts, so StopSenderAsync can wait even for a sender
	/// that has not begun running.
	/// </summary>
	private bool _senderRunning;

	/// <summary>
	/// When false, ReceivePacketAsync drops every datagram after recording the remote address.
	/// </summary>
	private bool _isClient = true;

	/// <summary>
	/// Kept through ResetState. This is what lets the second connect after version negotiation use
	/// the newly selected version.
	/// </summary>
	private long _quicVersion = 1;
	private long[] _supportedVersions = new long[] {VersionTwo, VersionOne};

	/// <summary>
	/// Not rebuilt by ResetState, so stream limits and idle timeout set here remain in force across
	/// reconnects.
	/// </summary>
	private TransportParameters _localTransportParams = new TransportParameters();
	/// <summary>
	/// Both of these are replaced anew by ResetState; the initial values only cover the time before
	/// the constructor's ResetState call.
	/// </summary>
	private ConnectionIdManager _connectionIds = new ConnectionIdManager();
	private CongestionController _congestionController = new CongestionController();

	/// <summary>
	/// Cleared by SendPacketAsync on a recoverable send error and set again only by EnableSending.
	/// While false, client sends spin on DoEventsAsync and GetAvailableSendWindow reports 0.
	/// </summary>
	private bool _sendingEnabled = true;
	/// <summary>
	/// Set of stream IDs that mirrors _pendingStreams, so ScheduleStream can add each stream at
	/// most once.
	/// </summary>
	private Hashtable _pendingStreamIds = new Hashtable();
	/// <summary>
	/// Round-robin queue of streams with data or reset frames to send. AssembleOneRttPacket takes
	/// one from the front and appends it again while it still has work.
	/// </summary>
	private ObjectList _pendingStreams = new ObjectList();
	/// <summary>
	/// Loose frames such as ACK, MAX_DATA and lost control frames. They are consumed from the end,
	/// so the newest frame goes out first.
	/// </summary>
	private ObjectList _pendingFrames = new ObjectList();
	/// <summary>
	/// Finished Initial and Handshake packets waiting to be sent. SendPtoPacketAsync sends the
	/// first one that matches the requested space.
	/// </summary>
	private ObjectList _pendingPackets = new ObjectList();

	/// <summary>
	/// -1 until ApplyPeerTransportParams runs. Activity is tracked only while this value is
	/// positive.
	/// </summary>
	private long _idleTimeout = -1;
	/// <summary>
	/// Set to the time a packet arrives. The first ack-eliciting send after that moves
	/// _lastActivityTime forward and sets this to 0, so only one send per received packet restarts
	/// the idle timer.
	/// </summary>
	private long _lastReceiveTime = -1;
	private long _lastActivityTime = -1;

	/// <summary>
	/// Token from a Retry packet. It is copied into every Initial built afterwards and goes back to
	/// empty in ResetState.
	/// </summary>
	private byte[] _token = Defaults.EmptyBytes;

	/// <summary>
	/// Connection flow-control window: 0x80000 is 524288 bytes initially and 0xF00000 is 15728640
	/// bytes at most. Both are read only when ResetState builds ConnectionFlowController, so
	/// changes apply from the next connect.
	/// </summary>
	private long _initialConnWindow = 0x80000;
	private long _maxConnWindow = 0xF00000;
	/// <summary>
	/// Per-stream window settings: 0x80000 is 524288 bytes and 0x600000 is 6291456 bytes.
	/// </summary>
	private long _initialStreamWindow = 0x80000;
	private long _maxStreamWindow = 0x600000;
	/// <summary>
	/// Extra logging switches. The ShouldLog methods also require log level 3.
	/// </summary>
	private bool _logCongestion = true;
	private bool _logFlowControl = true;
	private bool _logRtt = true;
	private bool _logLossDetection = true;
	private bool _logReceivedPackets = true;
	private bool _useBidirectionalStream = true;

	/// <summary>
	/// Upper bound in seconds on the wait after a local close. A negative value removes the cap.
	/// </summary>
	private int _maxCloseDelay = 3;

	/// <summary>
	/// One 1500-byte encode buffer shared by every send. SendPacketAsync clears it first, so only
	/// one packet can be encoded at a time.
	/// </summary>
	private QuicBuffer _sendBuffer = new QuicBuffer(new byte[1500]);
	/// <summary>
	/// Reassemble CRYPTO frame data for the Initial and Handshake spaces separately before it
	/// reaches the crypto session.
	/// </summary>
	private CryptoStream _initialCryptoStream = new CryptoStream();
	private CryptoStream _handshakeCryptoStream = new CryptoStream();

	/// <summary>
	/// Copies of datagrams whose Handshake or 1-RTT keys were not yet available. They are replayed
	/// by ProcessQueuedPacketsAsync.
	/// </summary>
	private ObjectList _pendingHandshakePackets = new ObjectList();
	private ObjectList _pendingAppPackets = new ObjectList();

	/// <summary>
	/// ResetState runs here so that the helper objects exist before any getter such as FindStream
	/// or GetWriteKeys is called.
	/// </summary>
	public QuicConnection(object parent, object context): base(parent, context) {
		ResetState();
	}


	public int GetQuicVersion() {
		// Narrowed to int; both listed version values fit.
		return (int)_quicVersion;
	}

	public void SetQuicVersion(int version) {
		_quicVersion = version;
	}

	public void SetSupportedVersions(long[] versions) {
		// Stored by reference, so later changes to the caller's array also affect SelectVersion.
		_supportedVersions = versions;
	}

	public long[] GetSupportedVersions() {
		return _supportedVersions;
	}

	public QuicStream FindStream(long streamId) {
		return _streamManager.GetStream(streamId);
	}

	/// <summary>
	/// Exposes the stream manager's live table, not a copy made here.
	/// </summary>
	protected internal Hashtable GetStreamTable() {
		return _streamManager.GetStreamTable();
	}

	/// <summary>
	/// With connect false this does not open a connection; it calls SendKeepAliveAsync.
	/// </summary>
	public async System.Threading.Tasks.Task ConnectAsync(bool connect) {
		if (connect) {
			await SendConnectionRequestAsync(GetRemoteHost(), GetRemotePort());
		} else {
			await SendKeepAliveAsync();
		}
	}

	/// <summary>
	/// True only in StateConnected. Handshaking, Closing and Closed all report false.
	/// </summary>
	public bool IsConnected() {
		return _state == StateConnected;
	}


	public bool IsMigrationSupported() {
		return false;
	}

	public bool IsSecureTransport() {
		return true;
	}

	/// <summary>
	/// QUIC always runs over its built-in TLS, so only turning SSL off is rejected.
	/// </summary>
	public void RequireSsl(bool required) {
		if (!required) {
			throw new OAuthException(202, "Cannot disable SSL for QUIC");
		}
	}


	/// <summary>
	/// The key accessors below all delegate to the crypto session that ResetState keeps or resets.
	/// </summary>
	public StoredCertificate GetWriteKeys() {
		return _cryptoSession.GetWriteKeys();
	}

	public StoredCertificate GetReadKeys() {
		return _cryptoSession.GetReadKeys();
	}

	public void SetWriteKeys(StoredCertificate keys) {
		_cryptoSession.SetWriteKeys(keys);
	}

	public StoredCertificate GetOneRttKeys() {
		return _cryptoSession.GetOneRttKeys();
	}

	public void SetOneRttKeys(StoredCertificate keys) {
		_cryptoSession.SetOneRttKeys(keys);
	}

	public string GetAlpnProtocol() {
		return _cryptoSession.GetAlpnProtocol();
	}

	public void SetAlpnProtocol(string protocol) {
		_cryptoSession.SetAlpnProtocol(protocol);
	}

	/// <summary>
	/// These limits go into the client's transport parameters. They must be set before connecting
	/// to be offered in the ClientHello.
	/// </summary>
	public int GetInitialMaxStreamsBidi() {
		return _localTransportParams.InitialStreamsBidi;
	}

	public void SetInitialMaxStreamsBidi(int value) {
		_localTransportParams.InitialStreamsBidi = value;
	}

	public int GetInitialMaxStreamsUni() {
		return _localTransportParams.InitialStreamsUni;
	}

	public void SetInitialMaxStreamsUni(int value) {
		_localTransportParams.InitialStreamsUni = value;
	}

	/// <summary>
	/// The window setters below change only fields. The values reach ConnectionFlowController at
	/// the next ResetState.
	/// </summary>
	public long GetInitialConnWindow() {
		return _initialConnWindow;
	}

	public void SetInitialConnWindow(long value) {
		_initialConnWindow = value;
	}

	public long GetMaxConnWindow() {
		return _maxConnWindow;
	}

	public void SetMaxConnWindow(long value) {
		_maxConnWindow = value;
	}

	public long GetInitialStreamWindow() {
		return _initialStreamWindow;
	}

	public void SetInitialStreamWindow(long value) {
		_initialStreamWindow = value;
	}

	public long GetMaxStreamWindow() {
		return _maxStreamWindow;
	}

	public void SetMaxStreamWindow(long value) {
		_maxStreamWindow = value;
	}

	/// <summary>
	/// Restores ConnectionTimeout, UseBidirectionalStream and MaxCloseDelay to their defaults and
	/// rebuilds the helpers. The log flags and window sizes keep their current values.
	/// </summary>
	public async override System.Threading.Tasks.Task ResetConnectionAsync() {
		_connectionTimeout = 0;
		_useBidirectionalStream = true;
		_maxCloseDelay = 3;
		ResetState();
	}

	/// <summary>
	/// When connected this runs ActionDisconnect, which sends a CONNECTION_CLOSE frame and closes
	/// the connection. Otherwise it does nothing.
	/// </summary>
	public async System.Threading.Tasks.Task SendKeepAliveAsync() {
		if (IsConnected()) {
			await ExecuteActionAsync(ActionDisconnect);
		}
	}

	/// <summary>
	/// The direction comes from the UseBidirectionalStream setting. A null from CreateStream means
	/// the stream limit has been reached.
	/// </summary>
	public long OpenStream() {
		QuicStream stream = _streamManager.CreateStream( _useBidirectionalStream, IsClient() );
		if (stream == null) {
			throw new OAuthException(202, "The number of streams created exceeded the maximum allowed value");
		}
		return stream.GetId();
	}

	public long OpenUnidirectionalStream() {
		QuicStream stream = _streamManager.CreateStream( false, IsClient() );
		if (stream == null) {
			throw new OAuthException(202, "The number of streams created exceeded the maximum allowed value");
		}
		return stream.GetId();
	}

	/// <summary>
	/// The flag is inverted because CreateStream takes "bidirectional", so unidirectional=true
	/// passes false.
	/// </summary>
	public long OpenStreamByDirection(bool unidirectional) {
		QuicStream stream = _streamManager.CreateStream( !unidirectional, IsClient() );
		if (stream == null) {
			throw new OAuthException(202, "The number of streams created exceeded the maximum allowed value");
		}
		return stream.GetId();
	}

	/// <summary>
	/// Blank text is skipped without error. Otherwise the encoded bytes go through the same path as
	/// SendStreamAsync.
	/// </summary>
	public async System.Threading.Tasks.Task SendStringAsync(long streamId, string text) {
		if (!StringUtil.IsBlank(text)) {
			byte[] data = TextEncoder.GetBytes(text);
			await SendStreamAsync(streamId, data, 0, data.Length);
		}
	}

	/// <summary>
	/// Null or empty data is ignored. fin is always false here, so this path never finishes a
	/// stream.
	/// </summary>
	public async System.Threading.Tasks.Task SendStreamAsync(long streamId, byte[] data, int offset, int length) {
		if (data != null && data.Length > 0) {
			await WriteStreamDataAsync(streamId, data, offset, length, false);
		}
	}

	/// <summary>
	/// Routes through ExecuteActionAsync, which throws when not connected or when the stream ID is
	/// unknown.
	/// </summary>
	public async System.Threading.Tasks.Task WriteStreamDataAsync(long streamId, byte[] data, int offset, int length, bool fin) {
		_actionStreamId = streamId;
		_actionData = data;
		_actionOffset = offset;
		_actionLength = length;
		_actionFin = fin;
		await ExecuteActionAsync(ActionWriteStream);
	}

	/// <summary>
	/// The flag is cleared in finally, so a failed write does not leave later writes in
	/// non-blocking mode.
	/// </summary>
	public async System.Threading.Tasks.Task SendStreamSafeAsync(long streamId, byte[] data, int offset, int length, bool fin) {
		_writeWithoutWait = true;
		try {
			await WriteStreamDataAsync(streamId, data, offset, length, fin);
		}
		finally {
			_writeWithoutWait = false;
		}
	}

	/// <summary>
	/// Resets the stream and then waits until the sender has emitted the reset and the stream has
	/// left the manager.
	/// </summary>
	public async System.Threading.Tasks.Task ResetStreamAsync(long streamId, long errorCode) {
		_actionStreamId = streamId;
		_actionErrorCode = errorCode;
		await ExecuteActionAsync(ActionResetStream);
	}

	/// <summary>
	/// A second ActionConnect runs only when the first ended in version negotiation. SetQuicVersion
	/// has already switched versions, and ResetState keeps _quicVersion.
	/// </summary>
	public async System.Threading.Tasks.Task SendConnectionRequestAsync(string host, int port) {
		if (!IsConnected()) {
			SetRemoteHost(host);
			SetRemotePort(port);
			await ExecuteActionAsync(ActionConnect);
			if (_state == StateVersionNegotiation) {
				await ExecuteActionAsync(ActionConnect);
			}
		}
	}

	/// <summary>
	/// Example: with _idleTimeout at 30000 and last activity at t=100000, this throws once the
	/// clock passes 130000. Setting _lastActivityTime to 0 first stops the same lapse from throwing
	/// again until new activity.
	/// </summary>
	internal async override System.Threading.Tasks.Task CheckIdleTimeoutAsync(int timeout) {
		await base.CheckIdleTimeoutAsync(timeout);
		if (_idleTimeout > 0 && _lastActivityTime > 0 && _idleTimeout + _lastActivityTime < Clock.CurrentTimeMillis()) {
			_lastActivityTime = 0;
			throw new OAuthException(ErrorIdleTimeout, "Idle timeout");
		}
	}

	/// <summary>
	/// Handles QUIC-specific settings by name. For a query it returns the value as text; for an
	/// assignment it stores the value and returns an empty string.
	/// </summary>
	protected internal async override System.Threading.Tasks.Task<string> GetConfigurationValueAsync(ConfigLine config) {
		if (config.Matches("ConnectionTimeout")) {
			if (config.IsQuery()) {
				return _connectionTimeout.ToString() ?? "";
			} else {
				_connectionTimeout = config.GetIntValue();
			}
			return "";
		} else if (config.Matches("IdleTimeout")) {
			if (config.IsQuery()) {
				return _localTransportParams.MaxIdleTimeout.ToString() ?? "";
			} else {
				_localTransportParams.MaxIdleTimeout = config.GetIntValue();
			}
			return "";
		} else if (config.Matches("KeepAlive")) {
			if (config.IsQuery()) {
				return _keepAlive ? "True" : "False";
			} else {
				_keepAlive = config.GetBoolValue();
			}
			return "";
		} else if (config.Matches("LogCongestionControl")) {
			if (config.IsQuery()) {
				return _logCongestion ? "True" : "False";
			} else {
				_logCongestion = config.GetBoolValue();
			}
			return "";
		} else if (config.Matches("LogFlowControl")) {
			if (config.IsQuery()) {
				return _logFlowControl ? "True" : "False";
			} else {
				_logFlowControl = config.GetBoolValue();
			}
			return "";
		} else if (config.Matches("LogRTT")) {
			if (config.IsQuery()) {
				return _logRtt ? "True" : "False";
			} else {
				_logRtt = config.GetBoolValue();
			}
			return "";
		} else if (config.Matches("LogLossDetection")) {
			if (config.IsQuery()) {
				return _logLossDetection ? "True" : "False";
			} else {
				_logLossDetection = config.GetBoolValue();
			}
			return "";
		} else if (config.Matches("LogReceivedPackets")) {
			if (config.IsQuery()) {
				return _logReceivedPackets ? "True" : "False";
			} else {
				_logReceivedPackets = config.GetBoolValue();
			}
			return "";
		} else if (config.Matches("UseBidirectionalStream")) {
			if (config.IsQuery()) {
				return _useBidirectionalStream ? "True" : "False";
			} else {
				_useBidirectionalStream = config.GetBoolValue();
			}
			return "";
		} else if (config.Matches("MaxCloseDelay")) {
			if (config.IsQuery()) {
				return _maxCloseDelay.ToString() ?? "";
			} else {
				_maxCloseDelay = config.GetIntValue();
			}
			return "";
		} else if (config.Matches("EnabledCipherSuites")) {
			if (config.IsQuery()) {
				return _cryptoSession.GetEnabledCipherSuites();
			} else {
				_cryptoSession.SetEnabledCipherSuites(config.GetValue());
			}
			return "";
		} else {
			if (config.IsQuery()) {
				// Negotiated TLS details are read from the crypto session's property table. An
				// absent table or key gives an empty string.
				if (config.Matches("SSLNegotiatedVersion") || config.Matches("SSLNegotiatedCipher") || config.Matches("SSLNegotiatedCipherEncAlg") || config.Matches("SSLNegotiatedCipherSuite") || config.Matches("SSLNegotiatedKeySize") || config.Matches("SSLNegotiatedKeyExchange") || config.Matches("SSLNegotiatedKeyExchangeSize")) {
					Hashtable properties = null;
					if (_cryptoSession != null) {
						properties = _cryptoSession.GetNegotiatedProperties();
					}
					if (properties == null) {
						return "";
					}
					// SSLNegotiatedCipherEncAlg has no entry of its own, so it is answered from
					// the SSLNegotiatedCipher entry when that exists.
					if (config.Matches("SSLNegotiatedCipherEncAlg") && properties.ContainsKey("SSLNegotiatedCipher")) {
						return (string)ArrayUtil.Get(properties, "SSLNegotiatedCipher");
					}
					if (!properties.ContainsKey(config.GetName())) {
						return "";
					}
					return (string)ArrayUtil.Get(properties, config.GetName());
				}
			}

			// Unknown names, and assignments to the negotiated SSL names, are passed to the base
			// class.
			return await base.GetConfigurationValueAsync(config);
		}
	}

	protected internal bool IsClient() {
		return _isClient;
	}
	protected internal bool IsServer() {
		return !_isClient;
	}

	protected internal void SetIsClient(bool isClient) {
		_isClient = isClient;
	}

	/// <summary>
	/// One datagram can hold several coalesced packets, so parsing continues until the buffer is
	/// used up. Any exception not handled inside goes to HandleError instead of reaching the
	/// caller.
	/// </summary>
	public async override System.Threading.Tasks.Task ReceivePacketAsync(byte[] data, string host, int port) {
		try {
			QuicBuffer buffer = new QuicBuffer(data);
			SetRemoteHost(host);
			SetRemotePort(port);
			if (!IsClient()) {
				return;
			}
			while (buffer.Remaining() > 0) {
				// Until the handshake is complete, a packet that needs keys not yet derived stops
				// processing. The whole datagram, not only the rest of the buffer, is copied for a
				// later replay.
				if (!_handshakeComplete) {
					int packetType = QuicPacket.PeekType(buffer);
					if (packetType == 224 && !_cryptoSession.HasHandshakeKeys()) {
						_pendingHandshakePackets.Add(StringUtil.CloneBytes(data));
						LogDebug("Queueing handshake packet (" + data.Length + "bytes) for later decryption");
						break;
					}

					if (packetType == 64 && !_cryptoSession.HasOneRttKeys()) {
						_pendingAppPackets.Add(StringUtil.CloneBytes(data));
						LogDebug("Queueing app packet (" + data.Length + "bytes) for later decryption");
						break;
					}
				}
				QuicPacket packet = null;
				// A parse failure abandons the rest of this datagram and is reported, without
				// affecting datagrams already handled.
				try {
					packet = QuicPacket.Parse(buffer, _cryptoSession);
				}
				catch (Exception ex) {
					ReportError(OAuthException.GetErrorCode(ex), "Failed to parse the received packet: " + OAuthException.GetErrorMessage(ex));
					break;
				}
				await HandlePacketAsync(packet);
			}
		}
		catch (Exception ex) {
			HandleError(ex);
		}
	}

	/// <summary>
	/// Performs one action and, for connect and reset, blocks by polling DoEventsAsync until the
	/// receive path or the sender changes state.
	/// </summary>
	private async System.Threading.Tasks.Task ExecuteActionAsync(int action) {
		PrepareAction();
		switch (action) {
			case ActionConnect: {
				if (IsConnected()) {
					return;
				}
				LogInfo("Start to connect to the remote server");
				ResetState();

				// Example: with ConnectionTimeout 0 and GetTimeout() 30, the deadline is now +
				// 30000 ms. If both are 0, it stays at now + 60000 ms.
				long deadline = Clock.CurrentTimeMillis() + 60000;
				if (_connectionTimeout > 0) {
					deadline = Clock.CurrentTimeMillis() + (_connectionTimeout * MillisecondsPerSecond);
				} else if (GetTimeout() > 0) {
					deadline = Clock.CurrentTimeMillis() + (GetTimeout() * MillisecondsPerSecond);
				}

				_state = StateConnecting;
				// The sender starts only when the connection is not already active, so a repeat
				// connect after version negotiation reuses the running sender.
				if (!IsActive()) {
					await SetActiveAsync(true);
					StartSender();
				}

				// Queues the first Initial flight. The sender loop sends it, and HandlePacketAsync
				// moves _state on as replies arrive.
				await SendHandshakeFlightAsync(null);
				while (!IsConnected() && Clock.CurrentTimeMillis() < deadline && _state != StateVersionNegotiation) {
					await DoEventsAsync();
				}

				// Returns without error and leaves the sender running, so
				// SendConnectionRequestAsync can connect again with the new version.
				if (_state == StateVersionNegotiation) {
					break;
				}

				if (!IsConnected()) {
					await StopSenderAsync();
					await base.SetActiveAsync(false);
					throw new OAuthException(201, "Connection timeout");
				}

				LogInfo("Connected to the remote server successfully");
				break;
			}

			case ActionWriteStream: {
				if (!IsConnected()) {
					throw new OAuthException(ErrorActionNotConnected, "Action impossible while not connected.");
				}

				QuicStream stream = _streamManager.GetStream(_actionStreamId);
				if (stream == null) {
					throw new OAuthException(202, "invalid stream id");
				}

				// Without a timeout, or in safe mode, one Write is made and the call returns
				// without waiting for acknowledgement or draining.
				if (_writeWithoutWait || GetTimeout() <= 0) {
					WriteStreamImmediate(stream, _actionData, _actionOffset, _actionLength, _actionFin);
					break;
				}

				await WriteStreamBlockingAsync(stream, _actionData, _actionOffset, _actionLength, _actionFin);
				break;
			}

			case ActionResetStream: {
				LogInfo("Close stream: " + _actionStreamId + ", Error: " + _actionErrorCode);
				QuicStream stream = _streamManager.GetStream(_actionStreamId);
				if (stream == null) {
					throw new OAuthException(202, "invalid stream id");
				}

				// Reset frames are produced by AssembleOneRttPacket, which removes the stream from
				// the manager once it has sent them. That removal ends the wait loop.
				if (stream.CanReset()) {
					stream.Reset(_actionErrorCode);
					ScheduleStream(stream);
					while (_streamManager.GetStream(stream.GetId()) != null) {
						await DoEventsAsync();
					}
				}

				// Runs even when the stream could not be reset, so the ID is always gone from the
				// manager afterwards.
				_streamManager.RemoveStream(stream.GetId());
				break;
			}

			case ActionDisconnect: {
				LogInfo("Start to disconnect from the remote server");
				// Sent as an application-level close with error code 0 and an empty reason.
				ConnectionCloseFrame closeFrame = new ConnectionCloseFrame(29, 0L, "", 0);
				await CloseWithFrameAsync(true, closeFrame);
				LogInfo("Disconnect from the remote server successfully");
				break;
			}
		}
	}

	/// <summary>
	/// The inner loop feeds Write until every byte has been accepted or the stream is reset. The
	/// outer loop then waits until the sender has no unsent data left for the stream.
	/// </summary>
	private async System.Threading.Tasks.Task WriteStreamBlockingAsync(QuicStream stream, byte[] data, int offset, int length, bool fin) {
		int written = 0;
		while (true) {
			while (written < length && !stream.IsReset()) {
				try {
					ScheduleStream(stream);
					// Example: length 10000; if the first Write accepts 4000, the next call starts
					// at offset+4000 with 6000 left. fin is passed on every partial call.
					stream.Write(data, offset + written, length - written, fin);
				}
				catch (OAuthException ex) {
					if (ex.GetCode() != ErrorRecoverable) {
						throw;
					}

					// Only the recoverable code is waited out, by polling until the stream reports
					// it can be written again.
					while (!stream.CanWrite()) {
						await DoEventsAsync();
					}
				}

				written += stream.GetWrittenLength();
			}

			if (!stream.HasUnsentData()) {
				break;
			}

			await DoEventsAsync();
		}
	}

	/// <summary>
	/// A single Write call; any part the stream does not accept is not retried here.
	/// </summary>
	private void WriteStreamImmediate(QuicStream stream, byte[] data, int offset, int length, bool fin) {
		ScheduleStream(stream);
		stream.Write(data, offset, length, fin);
	}

	private void AbortConnection(string message) {
	}

	/// <summary>
	/// With sendFrame true this is a local close; with false it handles a close received from the
	/// peer. The finally block always tears down streams and activity and reports the close through
	/// SendCloseAsync.
	/// </summary>
	private async System.Threading.Tasks.Task CloseWithFrameAsync(bool sendFrame, ConnectionCloseFrame closeFrame) {
		try {
			// The sender is stopped first so the close packet is sent directly and no queued
			// packet follows it.
			await StopSenderAsync();
			if (sendFrame) {
				await SendPacketAsync(CreateOneRttPacket(closeFrame));
				_state = StateClosing;
			} else {
				// A peer close that arrives while a local close is already in progress is
				// absorbed. Otherwise the peer's code is thrown after the finally block has run.
				if (!IsConnected() && _state == StateClosing) {
					return;
				}
				throw new OAuthException((int) closeFrame.ErrorCode, closeFrame.GetErrorDescription());
			}

			// The wait is three PTOs. Example: a PTO of 2000 ms gives 6000 ms, which the default
			// _maxCloseDelay of 3 caps at 3000 ms.
			long delay = 3L * _congestionController.GetPto(GetPeerTransportParams() == null ? 0 : GetPeerTransportParams().InitialStreamsBidi);
			if (_maxCloseDelay >= 0 && delay > _maxCloseDelay * MillisecondsPerSecond) {
				delay = _maxCloseDelay * MillisecondsPerSecond;
			}

			long closeTime = delay + Clock.CurrentTimeMillis();
			while (Clock.CurrentTimeMillis() < closeTime) {
				await DoEventsAsync();
			}
		}
		finally {
			try {
				_streamManager.CloseAll();
			} catch (Exception) {
			}

			try {
				await base.SetActiveAsync(false);
			} catch (Exception) {
			}

			// Marked Closed before SendCloseAsync, so that notification sees the final state.
			_state = StateClosed;
			await SendCloseAsync((int) closeFrame.ErrorCode, StringUtil.FromBytes(closeFrame.ReasonPhrase));
		}
	}

	/// <summary>
	/// Applies packet-level state changes first. Retry and version-negotiation packets return
	/// early, so they are never passed to ReceiveManager and never acknowledged. Then each frame is
	/// handled in order.
	/// </summary>
	private async System.Threading.Tasks.Task HandlePacketAsync(QuicPacket packet) {
		if (GetLogLevel() >= 2) {
			LogVerbose("<==" + packet.ToString());
		}

		if (packet is InitialPacket) {
			if (packet.GetFrameCount() == 0) {
				LogVerbose("Receive Initial packet without any frames, drop it");
				return;
			}

			if (_initialKeyDiscarded) {
				LogVerbose("Receive Initial packet after the InitialKey has been discarded, drop it");
				return;
			}

			InitialPacket initial = (InitialPacket) packet;
			// The server's source connection ID becomes the destination for later packets.
			_connectionIds.SetPeerConnectionId(initial.GetSourceConnectionId());
		} else if (packet is RetryPacket) {
			RetryPacket retry = (RetryPacket) packet;
			// Only the first Retry is honoured, because accepting it moves _state to StateRetried.
			if (_state != StateConnecting) {
				ReportError(ErrorDuplicateRetry, "Ignore duplicated RETRY packet.");
				return;
			}
			_connectionIds.SetPeerConnectionId(retry.GetSourceConnectionId());

			byte[] pseudoPacket = retry.GetPseudoPacket();
			byte[] integrityTag = retry.GetIntegrityTag();
			byte[] originalConnectionId = _connectionIds.GetOriginalDestinationConnectionId();
			// The integrity tag is recomputed over the pseudo packet with the original destination
			// connection ID. Processing continues only if the tags match byte for byte.
			byte[] expectedTag = _cryptoSession.ComputeRetryIntegrityTag(originalConnectionId, pseudoPacket);
			if (!ByteCollector.AreEqual(integrityTag, expectedTag)) {
				AbortConnection("Failed to verify RETRY INTEGRITY TAG. Abort the connection.");
				return;
			}

			// Packet numbers start again and the token is kept, so the resent Initial flight
			// carries it with a fresh number.
			_packetNumbering = new PacketNumbering(this);
			_token = retry.GetToken();
			_state = StateRetried;
			await SendHandshakeFlightAsync(null);
			return;
		} else if (packet is HandshakePacket) {
			if (_handshakeKeyDiscarded) {
				LogVerbose("Receive Handshake packet after the HandshakeKey has been discarded, drop it");
				return;
			}

			_state = StateHandshaking;
		} else if (!(packet is OneRttPacket) && packet is VersionNegotiationPacket) {
			long[] versions = ((VersionNegotiationPacket) packet).GetSupportedVersions();
			// Example: if the server offers [1, VersionTwo] and the current version is VersionTwo,
			// SelectVersion returns 1. The state change then ends the connect wait loop, and the
			// caller connects again.
			long version = SelectVersion(versions);
			if (version >= 0) {
				// Getting back the version that was just rejected means the packet contradicts
				// itself, so it is treated as an error.
				if (version == _quicVersion) {
					throw new OAuthException(ErrorUnsupportedVersion, "Invalid supported versions in VersionNegotiation packet");
				}

				LogVerbose("Current QUIC version is not supported by the server: " + _quicVersion);
				LogVerbose("Reconnect to the server with a different version: " + version);
				SetQuicVersion((int) version);
				_state = StateVersionNegotiation;
				return;
			}

			throw new OAuthException(ErrorUnsupportedVersion, "Unsupported QUIC version");
		}

		ObjectList frames = packet.GetFrames();
		for (int i = 0; i < frames.Count; i++) {
			Frame frame = (Frame) frames[i];
			switch (frame.GetFrameType()) {
				case 2: { // ACK
					if (packet.GetPacketSpace() == PacketSpaceHandshake) {
						// An acknowledged Handshake packet lets a client send 1-RTT data before
						// HANDSHAKE_DONE; see CanSendOneRtt.
						_handshakeAckReceived = true;
					}
					_packetNumbering.OnAckReceived(packet.GetPacketSpace(), (AckFrame) frame, Clock.CurrentTimeMillis());
					break;
				}

				case 3: { // ACK_ECN
					ReportError(ErrorUnsupportedVersion, "Receive unsupported frame: ACK_ECN");
					break;
				}

				case 4: { // RESET_STREAM
					ResetStreamFrame resetFrame = (ResetStreamFrame) frame;
					QuicStream stream = _streamManager.GetStream(resetFrame.StreamId);
					if (stream == null) {
						ReportError(ErrorStreamState, "Received a RESET_STREAM for an unknown stream: " + resetFrame.StreamId);
						break;
					}

					stream.OnResetStream(resetFrame);
					break;
				}

				case 5: { // STOP_SENDING
					StopSendingFrame stopFrame = (StopSendingFrame) frame;
					// Packets still carrying data for the stream are taken out of loss tracking
					// and treated as acknowledged. The stream is then removed from both pending
					// collections so the sender stops scheduling it.
					ObjectList ackedPackets = _packetNumbering.RemoveStreamPackets(stopFrame.StreamId);
					QuicStream stream = _streamManager.GetStream(stopFrame.StreamId);
					if (stream == null) {
						ReportError(ErrorStreamState, "Received a STOP_SENDING for an unknown stream: " + stopFrame.StreamId);
						break;
					}

					HandleAckedFrames(ackedPackets);
					stream.OnStopSending(stopFrame);
					_pendingStreamIds.Remove((object) stream.GetId());
					for (int j = 0; j < _pendingStreams.Count; j++) {
						if (((QuicStream) _pendingStreams[j]).GetId() == stream.GetId()) {
							_pendingStreams.RemoveAt(j);
							break;
						}
					}
					break;
				}

				case 6: { // CRYPTO
					CryptoFrame cryptoFrame = (CryptoFrame) frame;
					if (packet is InitialPacket || packet is HandshakePacket) {
						CryptoStream cryptoStream = packet is InitialPacket ? _initialCryptoStream : _handshakeCryptoStream;
						// AddData returns -1 for data already seen and 1 for data beyond a gap.
						// Any other value means contiguous bytes can be read and given to the TLS
						// handshake.
						int result = cryptoStream.AddData(cryptoFrame.Offset, cryptoFrame.Data);
						if (result == -1) {
							LogVerbose("Duplicated Crypto frame: " + cryptoFrame.ToString());
						} else if (result == 1) {
							LogVerbose("Out of order Crypto frame: " + cryptoFrame.ToString());
						} else {
							byte[] cryptoData = cryptoStream.ReadAll();
							await _cryptoSession.ProcessHandshakeDataAsync(cryptoData);
							// True when this read returned everything the Initial stream has
							// received. The Handshake keys should now exist, so Handshake
							// datagrams held earlier are replayed.
							if (packet is InitialPacket && _initialCryptoStream.GetTotalLength() == cryptoData.Length) {
								await ProcessQueuedPacketsAsync(PacketSpaceHandshake);
							}

							// Handshake-level CRYPTO data brings the server's transport
							// parameters, so limits and idle timeout are applied each time such
							// data is processed.
							if (packet is HandshakePacket) {
								ApplyPeerTransportParams();
							}
						}
					}

					if (packet is ZeroRttPacket) {
						CloseConnection(ErrorStreamState, "Ignore CRYPTO frame in the 0RTT packet.");
					}
					break;
				}

				case 7: { // NEW_TOKEN
					if (IsClient()) {
						LogVerbose("Receive NEW_TOKEN frame, ignore it");
					} else {
						CloseConnection(ErrorStreamState, "Ignore NEW_TOKEN frame sent by the client.");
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
				case 15: { // STREAM
					StreamFrame streamFrame = (StreamFrame) frame;
					QuicStream stream = _streamManager.GetStream(streamFrame.StreamId);
					// An unknown ID is ignored if the stream was already closed. Otherwise it is
					// opened as a stream started by the peer, and a null result drops the frame.
					if (stream == null) {
						if (_streamManager.IsClosedStream(streamFrame.StreamId)) {
							LogVerbose("Recv STREAM frame for an old stream: " + streamFrame.StreamId + ", ignore it");
							break;
						}

						LogVerbose("Open stream: " + streamFrame.StreamId);
						stream = _streamManager.OpenRemoteStream(streamFrame.StreamId);
						if (stream == null) {
							LogVerbose("Cannot create the stream for '" + streamFrame.StreamId + "'");
							break;
						}
					}
					// OnStreamOpened fires for a frame with no offset or offset 0, which is the
					// start of the stream.
					if (!streamFrame.HasOffset() || streamFrame.StreamOffset == 0) {
						OnStreamOpened(streamFrame.StreamId);
					}

					if (streamFrame.Data.Length != 0) {
						// Only in-order bytes returned by the stream reach OnStreamDataAsync. The
						// flow controller is credited with the frame's full length either way.
						byte[] received = stream.ReceiveFrame(streamFrame);
						if (received != null) {
							await OnStreamDataAsync(streamFrame.StreamId, received, 0, received.Length);
						}

						stream.GetFlowController().AddReceived(streamFrame.Data.Length);
					}

					// The stream is closed and forgotten only when FIN is set and the stream
					// reports state 3.
					if (streamFrame.IsFinished() && stream.GetState() == 3) {
						OnStreamClosed(streamFrame.StreamId);
						_streamManager.RemoveStream(streamFrame.StreamId);
					}

					break;
				}

				case 16: { // MAX_DATA
					MaxDataFrame maxDataFrame = (MaxDataFrame) frame;
					_connectionFlow.SetMaxData(maxDataFrame.MaxData);
					break;
				}

				case 17: { // MAX_STREAM_DATA
					MaxStreamDataFrame maxStreamDataFrame = (MaxStreamDataFrame) frame;
					QuicStream stream = _streamManager.GetStream(maxStreamDataFrame.StreamId);
					if (stream != null) {
						stream.GetFlowController().SetMaxData(maxStreamDataFrame.MaxStreamData);
					}
					break;
				}

				case 18: { // MAX_STREAMS (bidirectional)
					MaxStreamsFrame maxStreamsFrame = (MaxStreamsFrame) frame;
					// Stream limits only ever rise; a smaller or equal value is logged and
					// ignored.
					if (maxStreamsFrame.MaxStreams > _streamManager.GetMaxStreamsBidi()) {
						_streamManager.SetMaxStreamsBidi(maxStreamsFrame.MaxStreams);
					} else {
						LogVerbose("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it");
					}
					break;
				}

				case 19: { // MAX_STREAMS (unidirectional)
					MaxStreamsFrame maxStreamsFrame = (MaxStreamsFrame) frame;
					if (maxStreamsFrame.MaxStreams > _streamManager.GetMaxStreamsUni()) {
						_streamManager.SetMaxStreamsUni(maxStreamsFrame.MaxStreams);
					} else {
						LogVerbose("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it");
					}
					break;
				}

				case 20: { // DATA_BLOCKED
					// A blocked peer is answered with a MAX_DATA frame only when the flow
					// controller says the window should grow.
					if (_connectionFlow.ShouldUpdateWindow()) {
						SendFlowBlockedFrame(false, -1);
					} else {
						LogVerbose("Received a DATA_BLOCKED frame, but the receive window is large enough, ignore it");
					}
					break;
				}

				case 21: { // STREAM_DATA_BLOCKED
					StreamDataBlockedFrame blockedFrame = (StreamDataBlockedFrame) frame;
					QuicStream stream = _streamManager.GetStream(blockedFrame.StreamId);
					if (stream == null) {
						ReportError(ErrorStreamState, "Received a STREAM_DATA_BLOCKED for an unknown stream: " + blockedFrame.StreamId);
						break;
					}

					if (stream.GetFlowController().ShouldUpdateWindow()) {
						SendFlowBlockedFrame(true, blockedFrame.StreamId);
					} else {
						LogVerbose("Received a STREAM_DATA_BLOCKED frame for stream: " + blockedFrame.StreamId + ", but the receive window is large enough, ignore it");
					}
					break;
				}

				case 22:
				case 23: { // STREAMS_BLOCKED
					CloseConnection(ErrorUnsupportedVersion, "Received STREAMS_BLOCKED frame");
					break;
				}

				case 24: { // NEW_CONNECTION_ID
					NewConnectionIdFrame connectionIdFrame = (NewConnectionIdFrame) frame;
					_connectionIds.AddConnectionId(connectionIdFrame.ConnectionId, connectionIdFrame.SequenceNumber);
					break;
				}

				case 25: {
					ReportError(ErrorUnsupportedVersion, "Receive unsupported frame: RETIRE_CONN_ID");
					break;
				}

				case 26: {
					ReportError(ErrorUnsupportedVersion, "Receive unsupported frame: PATH_CHALLENGE");
					break;
				}

				case 27: {
					ReportError(ErrorUnsupportedVersion, "Receive unsupported frame: PATH_RESPONSE");
					break;
				}

				case 28:
				case 29: { // CONNECTION_CLOSE
					ConnectionCloseFrame closeFrame = (ConnectionCloseFrame) frame;
					// A close from the peer throws unless a local close is already under way. The
					// exception leaves HandlePacketAsync and is caught by ReceivePacketAsync.
					await CloseWithFrameAsync(false, closeFrame);
					break;
				}

				case 30: { // HANDSHAKE_DONE
					// For a client, HANDSHAKE_DONE drops the Handshake keys and moves to
					// StateConnected, which releases the connect wait loop.
					if (IsClient()) {
						OnHandshakeComplete();
						_state = StateConnected;
						await CloseAsync(0, "OK");
					} else {
						CloseConnection(ErrorStreamState, "Ignore HANDSHAKE_DONE frame sent by the client.");
					}
					break;
				}
			}
		}

		// Recorded so later BuildAck calls acknowledge this packet. The idle timestamps move only
		// when an idle timeout was negotiated.
		_receiveManager.ProcessPacket(packet);
		if (_idleTimeout > 0) {
			_lastActivityTime = Clock.CurrentTimeMillis();
			_lastReceiveTime = _lastActivityTime;
		}
	}

	/// <summary>
	/// Returns the first entry of the server's list that is also supported locally, or -1 when
	/// there is no overlap or the list is empty.
	/// </summary>
	private long SelectVersion(long[] versions) {
		for (int i = 0; i < versions.Length; i++) {
			for (int j = 0; j < _supportedVersions.Length; j++) {
				if (versions[i] == _supportedVersions[j]) {
					return versions[i];
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Closes first and logs afterwards, so the log line comes after any close handling.
	/// </summary>
	public void ReportError(int code, string message) {
		CloseConnection(code, message);
		LogInfo("ERROR: " + message);
	}

	/// <summary>
	/// Log levels: 3 is debug, 2 is verbose and 1 is info. WriteLog is called only when the current
	/// level reaches the message's level.
	/// </summary>
	public void LogDebug(string message) {
		if (GetLogLevel() >= 3) {
			WriteLog(3, message, "DEBUG");
		}
	}

	public void LogVerbose(string message) {
		if (GetLogLevel() >= 2) {
			WriteLog(2, message, "VERB");
		}
	}

	public void LogInfo(string message) {
		if (GetLogLevel() >= 1) {
			WriteLog(1, message, "INFO");
		}
	}

	/// <summary>
	/// The specific switches add detail only at debug level; at a lower level the switch alone has
	/// no effect.
	/// </summary>
	public bool ShouldLogCongestion() {
		return LogLevel >= 3 && _logCongestion;
	}

	public bool ShouldLogFlowControl() {
		return LogLevel >= 3 && _logFlowControl;
	}

	public bool ShouldLogRtt() {
		return LogLevel >= 3 && _logRtt;
	}

	public bool ShouldLogLossDetection() {
		return LogLevel >= 3 && _logLossDetection;
	}

	public bool ShouldLogReceivedPackets() {
		return LogLevel >= 3 && _logReceivedPackets;
	}

	private void StartSender() {
		_senderRunning = true;
		// The loop runs as a scheduled task, not on its own thread.
		TaskScheduler.Run(new System.Func<System.Threading.Tasks.Task>(RunSenderAsync));
	}

	/// <summary>
	/// Errors are reported instead of thrown. The flags are cleared in finally so StopSenderAsync
	/// cannot wait forever after a crash.
	/// </summary>
	private async System.Threading.Tasks.Task RunSenderAsync() {
		try {
			await SenderLoopAsync();
		}
		catch (Exception ex) {
			ReportError(OAuthException.GetErrorCode(ex), "Sender loop failed: " + OAuthException.GetErrorMessage(ex));
		}
		finally {
			_senderThread = null;
			_senderRunning = false;
		}
	}

	private async System.Threading.Tasks.Task StopSenderAsync() {
		// StateDisconnected is the loop's exit condition, so this line is what stops the sender.
		// The waits below only confirm that it has exited.
		_state = StateDisconnected;
		while ((object)_senderThread != null) {
			await DoEventsAsync();
		}

		while (_senderRunning) {
			await DoEventsAsync();
		}
	}

	/// <summary>
	/// Each pass queues blocked-flow frames and ACKs, checks the loss timer, then sends at most one
	/// packet. If nothing went out, it sleeps for up to GetSenderWaitTime() ms.
	/// </summary>
	private async System.Threading.Tasks.Task SenderLoopAsync() {
		while (_state != StateDisconnected) {
			QueueBlockedFrames();
			QueueAcks();
			CheckLossTimer();
			bool sent = false;
			switch (_ptoAction) {
				// Without a probe request the order is pending Initial, then pending Handshake.
				// After that it is assembled 1-RTT data once the handshake is complete, or a
				// queued ACK before then.
				case PtoNone: {
					sent = await SendProbeAsync(PacketSpaceInitial, false);
					bool result = sent;
					if (!result) {
						result = await SendProbeAsync(PacketSpaceHandshake, false);
					}
					sent = result;
					if (_handshakeComplete) {
						result = sent;
						if (!result) {
							result = await SendProbeAsync(PacketSpaceApplication, false);
						}
						sent = result;
					} else {
						result = sent;
						if (!result) {
							result = await SendQueuedAckAsync();
						}
						sent = result;
					}
					break;
				}

				case PtoInitial: {
					sent = await SendProbeAsync(PacketSpaceInitial, true);
					break;
				}

				case PtoHandshake: {
					sent = await SendProbeAsync(PacketSpaceHandshake, true);
					break;
				}

				case PtoApplication: {
					sent = await SendProbeAsync(PacketSpaceApplication, true);
					break;
				}
			}

			_ptoAction = PtoNone;
			// Keep-alive example: idle timeout 30000, last activity 100000, now 129500 gives 500
			// ms left, so a forced probe (a PING if no data) is sent.
			if (!sent && _idleTimeout > 0 && _lastActivityTime > 0 && _keepAlive) {
				long remaining = _idleTimeout + _lastActivityTime - Clock.CurrentTimeMillis();
				if (remaining > 0 && remaining < 1000) {
					sent = await SendProbeAsync(PacketSpaceApplication, true);
				}
			}

			if (!sent) {
				int waitTime = GetSenderWaitTime();
				if (waitTime > 0) {
					await ArrayUtil.WaitAsync(SyncRoot, waitTime);
				}
			}
		}

		LogDebug("Sender thread exited.");
		_senderThread = null;
		_senderRunning = false;
	}

	/// <summary>
	/// Returns 0 before the handshake completes, so the loop does not wait. Afterwards it waits 20
	/// ms, or less if the next ACK timer is sooner. A timer already past gives a negative value,
	/// which skips the wait.
	/// </summary>
	private int GetSenderWaitTime() {
		if (!_handshakeComplete) {
			return 0;
		}

		long ackTimer = _receiveManager.GetNextAckTimer();
		if (ackTimer == 0) {
			return 20;
		}

		return System.Math.Min(20, (int) (ackTimer - Clock.CurrentTimeMillis()));
	}

	/// <summary>
	/// Returns true when a packet went out. With force, an empty queue still produces a PING in
	/// that space.
	/// </summary>
	private async System.Threading.Tasks.Task<bool> SendProbeAsync(int space, bool force) {
		bool sent = false;
		if (space == PacketSpaceInitial || space == PacketSpaceHandshake) {
			sent = await SendPtoPacketAsync(space, force);
		} else if (space == PacketSpaceApplication) {
			sent = await SendNextPacketAsync();
		}

		if (sent) {
			return true;
		}

		if (!force) {
			return false;
		}

		await SendPingAsync(space);
		return true;
	}

	/// <summary>
	/// Sends only the newest queued ACK frame, in a 1-RTT packet. Every other queued frame stays
	/// where it is.
	/// </summary>
	private async System.Threading.Tasks.Task<bool> SendQueuedAckAsync() {
		AckFrame ack = null;
		for (int i = _pendingFrames.Count - 1; i >= 0; i--) {
			Frame frame = (Frame) _pendingFrames[i];
			if (frame is AckFrame) {
				ack = (AckFrame) frame;
				_pendingFrames.RemoveAt(i);
				break;
			}
		}

		if (ack == null) {
			return false;
		}

		QuicPacket packet = CreateOneRttPacket(ack);
		await SendPacketAsync(packet);
		return true;
	}

	/// <summary>
	/// Sends the first pending packet of the space. When there is none and force is set, it
	/// rebuilds the oldest unacknowledged packet of that space as a new packet with a new number.
	/// </summary>
	private async System.Threading.Tasks.Task<bool> SendPtoPacketAsync(int space, bool force) {
		int index = FindPacketIndex(_pendingPackets, space);
		if (index < 0) {
			if (!force) {
				return false;
			}

			SentPacket unacked = _packetNumbering.GetOldestUnacked(space);
			if (unacked == null) {
				return false;
			}

			// Captured before the Add, so it points at the packet about to be appended.
			index = _pendingPackets.Count;
			ObjectList frames = unacked.GetPacket().GetFrames();
			// The stale ACK frame is removed from the old packet's own frame list before its
			// frames are reused.
			for (int i = frames.Count - 1; i >= 0; i--) {
				if (frames[i] is AckFrame) {
					frames.RemoveAt(i);
					break;
				}
			}

			QuicPacket resent;
			if (space != PacketSpaceInitial) {
				resent = BuildHandshakePacket(frames);
			}
			else {
				resent = BuildInitialPacket(frames);
			}

			if (ShouldLogLossDetection()) {
				LogDebug("PTO timeout during handshake, resent an unacked packet: " + unacked.GetPacket().ToString());
			}

			_pendingPackets.Add(resent);
		}

		QuicPacket packet = (QuicPacket) _pendingPackets[index];
		_pendingPackets.RemoveAt(index);
		await SendPacketAsync(packet);
		return true;
	}

	private async System.Threading.Tasks.Task<bool> SendNextPacketAsync() {
		OneRttPacket packet = AssembleOneRttPacket();
		if (packet == null) {
			return false;
		}

		await SendPacketAsync(packet);
		return true;
	}

	/// <summary>
	/// Builds one 1-RTT packet within the smaller of MaxPacketSize and the congestion window. It
	/// takes queued frames first and then stream data in round-robin order, and returns null when
	/// nothing fits.
	/// </summary>
	private OneRttPacket AssembleOneRttPacket() {
		int maxSize = MaxPacketSize;
		int size = 0;
		ObjectList frames = new ObjectList();
		bool ackOnly = false;
		long window = _sentPacketManager.GetAvailableWindow();
		// Example: a window of 800 lowers the budget to 800 bytes. A window of 0 or less allows a
		// single ACK frame only.
		if (window <= 0) {
			ackOnly = true;
		} else if (window < maxSize) {
			maxSize = (int)window;
		}

		for (int i = _pendingFrames.Count - 1; i >= 0; i--) {
			Frame frame = (Frame) _pendingFrames[i];
			if (ackOnly && !(frame is AckFrame)) {
				continue;
			}

			int frameLength = frame.GetEncodedLength();
			// Stops at the first frame that does not fit. Older frames stay queued even if they
			// are smaller.
			if (size + frameLength > maxSize) {
				break;
			}

			frames.Add(frame);
			size += frameLength;
			_pendingFrames.RemoveAt(i);
			if (ackOnly) {
				break;
			}
		}

		if (_connectionFlow.GetAvailableWindow() > 0 && !ackOnly && _pendingStreams.Count > 0) {
			while (_pendingStreams.Count > 0) {
				// Stream data is added only while at least 128 bytes of the budget remain.
				if (128 + size > maxSize) {
					break;
				}

				int index = 0;
				QuicStream stream = (QuicStream) _pendingStreams[index];
				// Skips to the first pending stream whose own flow window is open. If every stream
				// is blocked, no stream data is added.
				if (stream.GetFlowController().GetAvailableWindow() == 0) {
					while (stream.GetFlowController().GetAvailableWindow() == 0) {
						index++;
						if (index >= _pendingStreams.Count) {
							break;
						}

						stream = (QuicStream) _pendingStreams[index];
					}

					if (index >= _pendingStreams.Count) {
						break;
					}
				}

				_pendingStreams.RemoveAt(index);
				int remaining = maxSize - size;
				StreamFrame streamFrame = stream.NextFrame(remaining);
				if (streamFrame != null) {
					frames.Add(streamFrame);
					size += streamFrame.GetEncodedLength();
				} else if (stream.IsReset()) {
					ObjectList resetFrames = stream.GetResetFrames();
					for (int j = 0; j < resetFrames.Count; j++) {
						Frame resetFrame = (Frame) resetFrames[j];
						frames.Add(resetFrame);
						size += resetFrame.GetEncodedLength();
					}

					OnStreamClosed(stream.GetId());
					_streamManager.RemoveStream(stream.GetId());
				}

				// A stream goes back to the end of the queue if it still has data. A reset stream
				// that just produced data also goes back, so its reset frames come on a later
				// turn. Otherwise its ID leaves the pending set.
				if (!stream.IsReset() && stream.HasPendingData() || stream.IsReset() && streamFrame != null) {
					_pendingStreams.Add(stream);
				} else {
					_pendingStreamIds.Remove((object) stream.GetId());
				}
			}
		}

		if (frames.Count == 0) {
			return null;
		}

		return BuildOneRttPacket(frames);
	}

	private async System.Threading.Tasks.Task SendPingAsync(int space) {
		ObjectList frames = new ObjectList();
		frames.Add(new PingFrame());
		QuicPacket packet = null;
		switch (space) {
			case PacketSpaceInitial: {
				// 1199 is one less than MaxPacketSize.
				frames.Add(new PaddingFrame(1199));
				packet = BuildInitialPacket(frames);
				break;
			}

			case PacketSpaceHandshake: {
				frames.Add(new PaddingFrame(3));
				packet = BuildHandshakePacket(frames);
				break;
			}

			case PacketSpaceApplication: {
				frames.Add(new PaddingFrame(3));
				packet = BuildOneRttPacket(frames);
				break;
			}
		}

		await SendPacketAsync(packet);
	}

	private void QueueBlockedFrames() {
		// Checked on every sender pass, so a new blocked frame is queued on each pass while the
		// limit holds.
		if (_connectionFlow.IsBlocked()) {
			QueueFrame(new DataBlockedFrame(_connectionFlow.GetBlockedLimit()));
		}

		for (int i = 0; i < _pendingStreams.Count; i++) {
			QuicStream stream = (QuicStream) _pendingStreams[i];
			if (stream.GetFlowController().IsBlocked()) {
				QueueFrame(new StreamDataBlockedFrame(stream.GetId(), stream.GetFlowController().GetBlockedLimit()));
			}
		}
	}

	private void QueueAcks() {
		// Before the handshake completes, Initial and Handshake ACKs are sent as packets of their
		// own through _pendingPackets. Application ACKs always join the frame queue.
		if (!_handshakeComplete) {
			AckFrame initialAck = _receiveManager.BuildAck(PacketSpaceInitial, true);
			if (initialAck != null) {
				_pendingPackets.Add(CreateInitialPacket(initialAck));
			}

			AckFrame handshakeAck = _receiveManager.BuildAck(PacketSpaceHandshake, true);
			if (handshakeAck != null) {
				_pendingPackets.Add(CreateHandshakePacket(handshakeAck));
			}
		}

		AckFrame ack = _receiveManager.BuildAck(PacketSpaceApplication, true);
		if (ack != null) {
			QueueFrame(ack);
		}
	}

	private void CheckLossTimer() {
		long lossTime = _packetNumbering.LossTime;
		// A LossTime of 0 means no loss timer is armed.
		if (lossTime > 0 && Clock.CurrentTimeMillis() > lossTime) {
			_packetNumbering.OnLossTimeout();
		}
	}

	/// <summary>
	/// Queues or sends the next flight for the current state. ExecuteActionAsync and the Retry
	/// handler pass null, which is valid only for the Connecting and Retried states.
	/// </summary>
	public async System.Threading.Tasks.Task SendHandshakeFlightAsync(byte[] handshakeData) {
		switch (_state) {
			case StateConnecting:
			case StateRetried: {
				ObjectList frames = new ObjectList();
				_localTransportParams.InitialSourceConnectionId = _connectionIds.GetSourceConnectionId();
				LogVerbose("Transport Parameter: " + _localTransportParams.ToString());
				byte[] clientHello = await _cryptoSession.BuildClientHelloAsync(_localTransportParams);
				CryptoFrame cryptoFrame = new CryptoFrame(0, clientHello);
				frames.Add(cryptoFrame);
				AckFrame ack = _receiveManager.BuildAck(PacketSpaceInitial, true);
				if (ack != null) {
					frames.Add(ack);
				}

				// The padding fills the packet out to MaxPacketSize. Example: a 300-byte
				// ClientHello with no ACK gets 900 bytes of padding.
				frames.Add(new PaddingFrame(MaxPacketSize - clientHello.Length - (ack == null ? 0 : ack.GetEncodedLength())));
				InitialPacket initial = BuildInitialPacket(frames);
				// Initial keys come from the destination ID of the packet just built. Because
				// encoding happens later in SendPacketAsync, the keys exist by the time it is
				// encrypted, including after a Retry changes the ID.
				_cryptoSession.DeriveInitialKeys(initial.GetDestinationConnectionId());
				_pendingPackets.Add(initial);
				break;
			}

			case StateHandshaking: {
				ObjectList frames = new ObjectList();
				CryptoFrame cryptoFrame = new CryptoFrame(0, handshakeData);
				frames.Add(cryptoFrame);
				AckFrame ack = _receiveManager.BuildAck(PacketSpaceHandshake, true);
				if (ack != null) {
					frames.Add(ack);
				}

				frames.Add(new PaddingFrame(MaxPacketSize - handshakeData.Length - (ack == null ? 0 : ack.GetEncodedLength())));
				HandshakePacket handshake = BuildHandshakePacket(frames);
				_pendingPackets.Add(handshake);
				// A client that sends Handshake data no longer needs Initial keys, so Initial
				// state and any queued Initial packets are dropped here.
				if (IsClient()) {
					DiscardKeys(PacketSpaceInitial);
				}
				break;
			}

			case StateConnected: {
				// In the connected state an empty 1-RTT packet is sent at once, bypassing the
				// queues.
				OneRttPacket oneRtt = new OneRttPacket();
				oneRtt.SetConnectionId(_connectionIds.GetDestinationConnectionId());
				oneRtt.SetPacketNumber(_packetNumbering.NextAppNumber++);
				oneRtt.SetConnectionId(_connectionIds.GetDestinationConnectionId());
				QuicPacket packet = oneRtt;
				await SendPacketAsync(packet);
				break;
			}
		}
	}

	/// <summary>
	/// Encodes into the shared buffer, records the packet with PacketNumbering, then transmits. Any
	/// failure becomes CloseConnection(508, ...) and is not passed to the caller.
	/// </summary>
	private async System.Threading.Tasks.Task SendPacketAsync(QuicPacket packet) {
		try {
			_sendBuffer.Clear();
			packet.Encode(_sendBuffer, _cryptoSession);
			_packetNumbering.OnPacketSent(packet);
			if (GetLogLevel() >= 2) {
				LogVerbose("==>" + packet.ToString());
			}

			if (IsServer()) {
				// The server path copies the buffer into a new array and hands it to
				// SendDatagramAsync.
				byte[] datagram = _sendBuffer.ToArray();
				await SendDatagramAsync(datagram, 0, datagram.Length);
			} else {
				while (true) {
					try {
						while (!_sendingEnabled) {
							await DoEventsAsync();
						}

						await SendAsync(_sendBuffer.GetBuffer(), 0, _sendBuffer.GetLength());
						break;
					}
					catch (OAuthException ex) {
						// A recoverable error pauses all client sends until EnableSending is
						// called, and this same packet is then retried.
						if (ex.GetCode() == ErrorRecoverable) {
							_sendingEnabled = false;
						}
						else {
							throw;
						}
					}
				}
			}

			if (_lastReceiveTime > 0 && packet.IsAckEliciting()) {
				_lastActivityTime = Clock.CurrentTimeMillis();
				_lastReceiveTime = 0;
			}
		}
		catch (Exception) {
			CloseConnection(508, "Failed to send packet.");
		}
	}

	protected internal async virtual System.Threading.Tasks.Task SendDatagramAsync(byte[] data, int offset, int length) {
	}

	/// <summary>
	/// Returns the index of the first packet of the requested space, or -1. For a space value it
	/// does not recognise it returns 0, which is the first packet.
	/// </summary>
	private int FindPacketIndex(ObjectList packets, int space) {
		if (packets == null || packets.Count == 0) {
			return -1;
		}

		int index = 0;
		for (; index < packets.Count; index++) {
			QuicPacket packet = (QuicPacket) packets[index];
			if (space == PacketSpaceInitial) {
				if (!(packet is InitialPacket)) {
					continue;
				}
				break;
			}

			if (space == PacketSpaceHandshake) {
				if (!(packet is HandshakePacket)) {
					continue;
				}
				break;
			}

			if (space != PacketSpaceApplication || packet is OneRttPacket) {
				break;
			}
		}

		if (index < packets.Count) {
			return index;
		}

		return -1;
	}

	/// <summary>
	/// Pads the single frame out to MaxPacketSize.
	/// </summary>
	private InitialPacket CreateInitialPacket(Frame frame) {
		ObjectList frames = new ObjectList();
		frames.Add(frame);
		frames.Add(new PaddingFrame(MaxPacketSize - frame.GetEncodedLength()));
		return BuildInitialPacket(frames);
	}

	private InitialPacket BuildInitialPacket(ObjectList frames) {
		InitialPacket packet = new InitialPacket(_quicVersion);
		packet.SetSourceConnectionId(_connectionIds.GetSourceConnectionId());
		packet.SetDestinationConnectionId(_connectionIds.GetDestinationConnectionId());
		// The post-increment takes the next Initial number, so every built packet uses a number
		// even if it is never sent.
		packet.SetPacketNumber(_packetNumbering.NextInitialNumber++);
		packet.SetToken(_token);
		for (int i = 0; i < frames.Count; i++) {
			Frame frame = (Frame) frames[i];
			packet.AddFrame(frame);
		}

		return packet;
	}

	private HandshakePacket CreateHandshakePacket(Frame frame) {
		ObjectList frames = new ObjectList();
		frames.Add(frame);
		return BuildHandshakePacket(frames);
	}

	/// <summary>
	/// Handshake packets carry no token; otherwise the structure matches BuildInitialPacket, with
	/// its own numbering.
	/// </summary>
	private HandshakePacket BuildHandshakePacket(ObjectList frames) {
		HandshakePacket packet = new HandshakePacket(_quicVersion);
		packet.SetSourceConnectionId(_connectionIds.GetSourceConnectionId());
		packet.SetDestinationConnectionId(_connectionIds.GetDestinationConnectionId());
		packet.SetPacketNumber(_packetNumbering.NextHandshakeNumber++);
		packet.SetSourceConnectionId(_connectionIds.GetSourceConnectionId());
		packet.SetDestinationConnectionId(_connectionIds.GetDestinationConnectionId());
		for (int i = 0; i < frames.Count; i++) {
			Frame frame = (Frame) frames[i];
			packet.AddFrame(frame);
		}

		return packet;
	}

	private OneRttPacket CreateOneRttPacket(Frame frame) {
		ObjectList frames = new ObjectList();
		frames.Add(frame);
		return BuildOneRttPacket(frames);
	}

	private OneRttPacket BuildOneRttPacket(ObjectList frames) {
		// Every 1-RTT packet also carries any application ACK that is due. The caller's frame list
		// is changed in place when one is added.
		AckFrame ack = _receiveManager.BuildAck(PacketSpaceApplication, true);
		if (ack != null) {
			frames.Add(ack);
		}

		OneRttPacket packet = new OneRttPacket();
		packet.SetConnectionId(_connectionIds.GetDestinationConnectionId());
		packet.SetPacketNumber(_packetNumbering.NextAppNumber++);
		packet.SetConnectionId(_connectionIds.GetDestinationConnectionId());
		for (int i = 0; i < frames.Count; i++) {
			packet.AddFrame((Frame) frames[i]);
		}

		return packet;
	}

	/// <summary>
	/// A server can always send 1-RTT data. A client can do so after the handshake completes or
	/// after a Handshake-space ACK.
	/// </summary>
	public bool CanSendOneRtt() {
		return !IsClient() || (_handshakeComplete || _handshakeAckReceived);
	}

	public bool IsHandshakeComplete() {
		return _handshakeComplete;
	}

	public bool IsSendingEnabled() {
		return _sendingEnabled;
	}

	public CryptoSession GetCryptoSession() {
		return _cryptoSession;
	}

	public CongestionController GetCongestionController() {
		return _congestionController;
	}

	public ConnectionFlowController GetConnectionFlow() {
		return _connectionFlow;
	}

	public TransportParameters GetPeerTransportParams() {
		return _peerTransportParams;
	}

	/// <summary>
	/// The smaller of the congestion window and the connection flow window, or 0 while sending is
	/// paused.
	/// </summary>
	public long GetAvailableSendWindow() {
		if (!IsSendingEnabled()) {
			return 0;
		}

		return System.Math.Min(_sentPacketManager.GetAvailableWindow(), _connectionFlow.GetAvailableWindow());
	}


	public void AcknowledgeSentPacket(SentPacket packet) {
		_sentPacketManager.OnBytesAcknowledged(packet.Size);
	}


	/// <summary>
	/// Updates congestion accounting for all acknowledged packets. For 1-RTT packets it also tells
	/// each live stream which STREAM frames arrived and records acknowledged ACK frames with the
	/// ReceiveManager.
	/// </summary>
	public void HandleAckedFrames(ObjectList packets) {
		_sentPacketManager.OnPacketsAcked(packets);
		for (int i = 0; i < packets.Count; i++) {
			QuicPacket packet = ((SentPacket) packets[i]).GetPacket();
			if (packet is OneRttPacket) {
				ObjectList frames = packet.GetFrames();
				for (int j = 0; j < frames.Count; j++) {
					Frame frame = (Frame) frames[j];
					if (frame is StreamFrame) {
						StreamFrame streamFrame = (StreamFrame) frame;
						QuicStream stream = _streamManager.GetStream(streamFrame.StreamId);
						if (stream != null) {
							stream.OnFrameAcked(streamFrame);
						} else {
							LogVerbose("Discard Ack Frames: " + streamFrame.ToString());
						}
					} else if (frame is AckFrame) {
						_receiveManager.LogSentAck(packet.GetPacketSpace(), (AckFrame) frame);
					}
				}
			}
		}
	}

	public void HandleLostPackets(ObjectList packets) {
		_sentPacketManager.OnPacketsLost(packets);
		for (int i = 0; i < packets.Count; i++) {
			QuicPacket packet = ((SentPacket) packets[i]).GetPacket();
			long oldNumber = packet.GetPacketNumber();
			// Lost Initial and Handshake packets are requeued as the same object with a new packet
			// number. This also changes the number seen through the SentPacket.
			if (packet is InitialPacket) {
				packet.SetPacketNumber(_packetNumbering.NextInitialNumber++);
				_pendingPackets.Add(packet);
				LogVerbose("Retransmit packet: OldPkNum(" + oldNumber + "), NewPkNum(" + packet.GetPacketNumber() + ")");
			} else if (packet is HandshakePacket) {
				packet.SetPacketNumber(_packetNumbering.NextHandshakeNumber++);
				_pendingPackets.Add(packet);
				LogVerbose("Retransmit packet: OldPkNum(" + oldNumber + "), NewPkNum(" + packet.GetPacketNumber() + ")");
			} else if (packet is OneRttPacket) {
				ObjectList frames = packet.GetFrames();
				for (int j = 0; j < frames.Count; j++) {
					Frame frame = (Frame) frames[j];
					if (frame is StreamFrame) {
						StreamFrame streamFrame = (StreamFrame) frame;
						QuicStream stream = _streamManager.GetStream(streamFrame.StreamId);
						if (stream != null) {
							stream.OnFrameLost(streamFrame);
							ScheduleStream(stream);
						}
					} else {
						_pendingFrames.Add(frame);
					}
				}
			} else {
				ReportError(-1, "Unhandled loss packet for: " + packet.GetPacketType().ToString());
			}
		}
	}

	/// <summary>
	/// Only one probe request is kept; a later call overwrites an earlier one before the sender
	/// reads it. An application-space request is accepted only when it comes from a PTO timeout.
	/// </summary>
	public void SetPtoAction(int space, bool ptoTimeout) {
		lock(SyncRoot) {
			if (!ptoTimeout && space == PacketSpaceApplication) {
				ReportError(-1, "Error: Required to sending APP ack eliciting packet when it's not PTO timeout");
				return;
			}

			switch (space) {
				case PacketSpaceInitial: {
					_ptoAction = PtoInitial;
					break;
				}

				case PacketSpaceHandshake: {
					_ptoAction = PtoHandshake;
					break;
				}

				case PacketSpaceApplication: {
					_ptoAction = PtoApplication;
					break;
				}
			}
		}
	}


	public void OnConnectionIdle() {
	}

	/// <summary>
	/// Drops packet-number state and in-flight accounting for the space and removes its queued
	/// packets. The discarded flag then makes HandlePacketAsync ignore later packets of that space.
	/// </summary>
	public void DiscardKeys(int space) {
		ObjectList discarded = _packetNumbering.DiscardSpace(space);
		_sentPacketManager.DiscardPackets(discarded);
		for (int i = _pendingPackets.Count - 1; i >= 0; i--) {
			if (((QuicPacket) _pendingPackets[i]).GetPacketSpace() == space) {
				_pendingPackets.RemoveAt(i);
			}
		}

		if (space == PacketSpaceInitial) {
			_initialKeyDiscarded = true;
			LogVerbose("Discard Initial Key");
		} else if (space == PacketSpaceHandshake) {
			_handshakeKeyDiscarded = true;
			LogVerbose("Discard Handshake Key");
		}
	}

	public bool IsVersionNegotiationNeeded() {
		return false;
	}

	/// <summary>
	/// Queues the raised limit: a MAX_DATA for the connection, or a MAX_STREAM_DATA for the stream.
	/// The stream must exist, because its flow controller is used without a null check.
	/// </summary>
	public void SendFlowBlockedFrame(bool forStream, long streamId) {
		if (!forStream) {
			QueueFrame(new MaxDataFrame(_connectionFlow.ExpandWindow()));
		} else {
			QuicStream stream = _streamManager.GetStream(streamId);
			QueueFrame(new MaxStreamDataFrame(streamId, stream.GetFlowController().ExpandWindow()));
		}
	}

	/// <summary>
	/// Applies the server's parameters: the connection data limit, the negotiated idle timeout and
	/// the stream limits in both directions.
	/// </summary>
	public void ApplyPeerTransportParams() {
		_peerTransportParams = _cryptoSession.GetPeerTransportParameters();
		LogVerbose("Transport Parameter (Peer): " + _peerTransportParams.ToString());
		_connectionFlow.SetMaxData(_peerTransportParams.InitialMaxData);
		if (_peerTransportParams.MaxIdleTimeout != 0 || _localTransportParams.MaxIdleTimeout != 0) {
			// Example: a server value of 30000 and a local value of 10000 give an idle timeout of
			// 10000 ms.
			_idleTimeout = _peerTransportParams.MaxIdleTimeout < _localTransportParams.MaxIdleTimeout ? _peerTransportParams.MaxIdleTimeout : _localTransportParams.MaxIdleTimeout;
		} else {
			_idleTimeout = 0;
		}

		_streamManager.SetLocalMaxStreamsBidi(_localTransportParams.MaxStreamsBidi);
		_streamManager.SetLocalMaxStreamsUni(_localTransportParams.MaxStreamsUni);
		_streamManager.SetMaxStreamsBidi(_peerTransportParams.MaxStreamsBidi);
		_streamManager.SetMaxStreamsUni(_peerTransportParams.MaxStreamsUni);
	}

	/// <summary>
	/// Replays 1-RTT datagrams held while keys were missing. Only a server treats this as handshake
	/// completion; a client waits for HANDSHAKE_DONE.
	/// </summary>
	public async System.Threading.Tasks.Task OnOneRttKeysAvailableAsync() {
		await ProcessQueuedPacketsAsync(PacketSpaceApplication);
		if (!IsClient()) {
			OnHandshakeComplete();
		}
	}

	/// <summary>
	/// Clears both crypto reassembly streams and drops the Handshake space, so later Handshake
	/// packets are ignored.
	/// </summary>
	public void OnHandshakeComplete() {
		_handshakeComplete = true;
		_initialCryptoStream.Reset();
		_handshakeCryptoStream.Reset();
		DiscardKeys(PacketSpaceHandshake);
	}

	public void QueueFrame(Frame frame) {
		_pendingFrames.Add(frame);
	}

	/// <summary>
	/// Replays held raw datagrams through ReceivePacketAsync and then clears the list. A failure on
	/// one datagram is reported and the loop moves on to the next. Initial packets are never held,
	/// so that space returns at once.
	/// </summary>
	public async System.Threading.Tasks.Task ProcessQueuedPacketsAsync(int space) {
		if (space == PacketSpaceInitial) {
			return;
		}

		if (space == PacketSpaceHandshake) {
			LogDebug("Handshake key is available");
			if (_pendingHandshakePackets.Count <= 0) {
				return;
			}

			LogDebug("Pending Handshake packets count: " + _pendingHandshakePackets.Count + ", try to decrypt them");
			for (int i = 0; i < _pendingHandshakePackets.Count; i++) {
				try {
					await ReceivePacketAsync((byte[]) _pendingHandshakePackets[i], GetRemoteAddress(), GetRemotePort());
					FlushEvents();
				}
				catch (Exception ex) {
					ReportError(OAuthException.GetErrorCode(ex), "Failed to parse the queued handshake packet: " + OAuthException.GetErrorMessage(ex));
				}
			}

			_pendingHandshakePackets.Clear();
		} else if (space == PacketSpaceApplication) {
			LogDebug("App key is available");
			if (_pendingAppPackets.Count <= 0) {
				return;
			}

			LogDebug("Pending App packets count: " + _pendingAppPackets.Count + ", try to decrypt them");
			for (int i = 0; i < _pendingAppPackets.Count; i++) {
				try {
					await ReceivePacketAsync((byte[]) _pendingAppPackets[i], GetRemoteAddress(), GetRemotePort());
					FlushEvents();
				}
				catch (Exception ex) {
					ReportError(OAuthException.GetErrorCode(ex), "Failed to parse the queued App packet: " + OAuthException.GetErrorMessage(ex));
				}
			}

			_pendingAppPackets.Clear();
		}
	}

	/// <summary>
	/// The ID table keeps a stream from appearing twice in the round-robin queue.
	/// </summary>
	private void ScheduleStream(QuicStream stream) {
		if (ArrayUtil.Get(_pendingStreamIds, (object) stream.GetId()) == null) {
			ArrayUtil.Put(_pendingStreamIds, (object) stream.GetId(), (object) stream.GetId());
			_pendingStreams.Add(stream);
		}
	}

	/// <summary>
	/// Builds fresh helpers and empty queues for a new connection attempt. The crypto session
	/// object is reset instead of replaced. _state, _sendingEnabled, _quicVersion and the
	/// configuration fields keep their values.
	/// </summary>
	private void ResetState() {
		if (_cryptoSession == null) {
			_cryptoSession = new CryptoSession(this);
		} else {
			_cryptoSession.Reset();
		}

		_peerTransportParams = null;
		_connectionIds = new ConnectionIdManager();
		_streamManager = new StreamManager(this);
		_packetNumbering = new PacketNumbering(this);
		_receiveManager = new ReceiveManager(this);
		_congestionController = new CongestionController();
		_sentPacketManager = new SentPacketManager(this);
		// This picks up the window settings current at this moment.
		_connectionFlow = new ConnectionFlowController(this, _initialConnWindow, _maxConnWindow);

		_ptoAction = PtoNone;
		_handshakeComplete = false;
		_handshakeAckReceived = false;
		_pendingStreamIds = new Hashtable();
		_pendingStreams = new ObjectList();
		_pendingFrames = new ObjectList();
		_pendingPackets = new ObjectList();
		_initialKeyDiscarded = false;
		_handshakeKeyDiscarded = false;
		_idleTimeout = -1;
		_lastReceiveTime = -1;
		_lastActivityTime = -1;
		_token = Defaults.EmptyBytes;
		_initialCryptoStream.Reset();
		_handshakeCryptoStream.Reset();
		_pendingHandshakePackets.Clear();
		_pendingAppPackets.Clear();
	}

	/// <summary>
	/// Called when a client receives HANDSHAKE_DONE.
	/// </summary>
	public async virtual System.Threading.Tasks.Task CloseAsync(int code, string reason) {
	}

	public virtual void OnCertificateValidated(string subject, int status, string description) {
	}

	/// <summary>
	/// Called at the end of every CloseWithFrameAsync with the close frame's code and reason text.
	/// </summary>
	public async virtual System.Threading.Tasks.Task SendCloseAsync(int code, string reason) {
	}

	/// <summary>
	/// Target of ReportError, of protocol violations found in HandlePacketAsync and of send
	/// failures.
	/// </summary>
	public override void CloseConnection(int code, string message) {
	}

	/// <summary>
	/// The only way to resume client sends after SendPacketAsync has paused them.
	/// </summary>
	public override void EnableSending() {
		_sendingEnabled = true;
	}

	/// <summary>
	/// Receives level 1, 2 or 3 with the matching INFO, VERB or DEBUG tag.
	/// </summary>
	public virtual void WriteLog(int level, string message, string logType) {
	}

	public virtual void OnStreamAcknowledged(long streamId) {
	}

	/// <summary>
	/// Fired for a STREAM frame that has no offset or offset 0.
	/// </summary>
	public virtual void OnStreamOpened(long streamId) {
	}

	/// <summary>
	/// Receives only in-order bytes returned by the stream.
	/// </summary>
	public async virtual System.Threading.Tasks.Task OnStreamDataAsync(long streamId, byte[] data, int offset, int length) {
	}

	/// <summary>
	/// Fired when a FIN closes a stream and after a reset stream has sent its reset frames.
	/// </summary>
	public virtual void OnStreamClosed(long streamId) {
	}

	public virtual void OnProtocolSelected(string protocol) {
	}

	public virtual void OnCertificateReceived(byte[] certificate, string subject, string issuer, string status, bool[] accept) {
	}

	public virtual void OnSignatureReceived(string algorithm, byte[] signature, string subject, string issuer, string status, bool[] accept) {
	}

	public virtual void OnHandshakeMessage(string messageType, string message) {
	}

	public virtual void OnPeerCertificateValidated(string subject, string issuer, string status, int[] codes, string[] names, string[] values, string[] details) {
	}
	}
}
