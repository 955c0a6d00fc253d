/*
 * Implements a WebSocket client on top of the HTTP connection base class. It adds the upgrade
 * headers to the HTTP request, checks the 101 response, and then exchanges WebSocket frames over
 * the same connection. Outgoing data goes through WriteFrameAsync. For chunked sends it goes
 * instead through outgoingQueue, which SendQueuedAsync and FlushOutgoingAsync drain. Incoming
 * bytes arrive through WriteBodyAsync, which parses frames from receiveBuffer, answers pings and
 * handles close frames. connectionState drives all of this: 3 when idle, 0 during the handshake, 1
 * once connected, and 2 while a close handshake is in progress. Optional permessage-deflate
 * compression is negotiated in the handshake and applied to sent and received data.
 */
namespace TlsHandshake
{
	using System;
	using System.Globalization;
	using System.IO;
	using System.Threading;
	using System.Threading.Tasks;
	using Common;

	internal class WebSocketConnection : HttpConnection
	{
		/// <summary>
		/// Default for disconnectTimeout, which is applied while waiting for the peer's reply to
		/// our close frame.
		/// </summary>
		private const int DefaultDisconnectTimeout = 60;

		/// <summary>
		/// The idle (3) and closing (2) states have no named constants; the code compares those
		/// literal values.
		/// </summary>
		private const int StateConnecting = 0;
		private const int StateConnected = 1;

		/// <summary>
		/// Null when the constructor's sink is not a ConnectionEventSink; every event-raising
		/// method below then does nothing.
		/// </summary>
		private ConnectionEventSink eventSink;
		/// <summary>
		/// 0 picks text or binary for each send, 1 forces text and 2 forces binary. SendBytesAsync
		/// uses any other value directly as the opcode.
		/// </summary>
		private int dataMessageType;
		/// <summary>
		/// Set while WriteFrameAsync writes a frame and its parts, so that other writers wait and
		/// frames do not interleave.
		/// </summary>
		private bool sending;
		private StreamAdapter transport;
		/// <summary>
		/// When true, WriteBodyAsync dispatches data only once a frame reports completion. Only the
		/// BufferMessage config key sets it.
		/// </summary>
		private bool bufferMessage;
		/// <summary>
		/// Value reported by GetBytesSent for the most recent send; each send resets it first.
		/// </summary>
		private int bytesSent;
		/// <summary>
		/// Guards outgoingQueue so that only one SendQueuedAsync drains it at a time.
		/// </summary>
		private bool flushing;
		/// <summary>
		/// A nonzero MessageLength makes SendBytesAsync spread one message over several calls;
		/// messageOffset counts how many bytes of that message were already sent.
		/// </summary>
		private int messageLength;
		private int messageOffset;
		/// <summary>
		/// Set at the start of each handshake attempt and when a queued send hits error 135.
		/// FlushOutgoingAsync clears it and raises ReadyToSend.
		/// </summary>
		private bool readyToSendPending;
		public bool KeepAlive;
		/// <summary>
		/// Nonzero makes the handshake request offer permessage-deflate.
		/// </summary>
		private int extensionFlags;
		private bool deflateEnabled;
		/// <summary>
		/// These are dropped after each use when no-context-takeover applies, so the next use
		/// starts with a fresh context.
		/// </summary>
		private InflateContext inflater;
		private ByteCompressor compressor;
		/// <summary>
		/// Holds compressed fragments of an incoming message until its final frame arrives, because
		/// the joined payload is inflated in one step.
		/// </summary>
		private ByteBuffer fragmentBuffer;
		/// <summary>
		/// Starts at 3, the idle state.
		/// </summary>
		protected internal int connectionState = 3;
		private string origin = "";
		private string subProtocol = "";
		private int maxFrameSize = 131072;
		/// <summary>
		/// The frame currently being parsed. It is reused across frames and reset after each
		/// completed message.
		/// </summary>
		private WebSocketFrame incomingFrame = new WebSocketFrame();
		/// <summary>
		/// Received bytes that have not yet been parsed into frames.
		/// </summary>
		private ByteBuffer receiveBuffer = new ByteBuffer();
		/// <summary>
		/// Payload of the latest pong. SendPingAsync compares it against the ping it sent.
		/// </summary>
		private byte[] pongData = LicenseChecker.Empty;
		private int closeCode = 1000;
		private string closeReason = WebSocketFrame._69f(1000);
		/// <summary>
		/// -1 means no code was configured, so disconnecting sends 1000.
		/// </summary>
		private int disconnectStatusCode = -1;
		private string disconnectStatusDescription = "";
		/// <summary>
		/// Random key sent as Sec-WebSocket-Key; it is kept so the Sec-WebSocket-Accept header in
		/// the response can be checked.
		/// </summary>
		private string handshakeKey = "";
		private int disconnectTimeout = DefaultDisconnectTimeout;
		/// <summary>
		/// Encoded frames waiting for SendQueuedAsync, including any bytes left over after a
		/// partial send.
		/// </summary>
		private TextBuffer outgoingQueue = new TextBuffer();
		/// <summary>
		/// Both start true. OnHeadersReceived and ValidateHandshakeAsync recompute them on each
		/// handshake.
		/// </summary>
		private bool clientNoContextTakeover = true;
		private bool serverNoContextTakeover = true;
		/// <summary>
		/// When it has a delimiter, incoming payloads are split into lines before being raised as
		/// DataIn events.
		/// </summary>
		private DelimitedFrameReader lineReader = new DelimitedFrameReader();

		public WebSocketConnection(object sink, object owner): base(sink, owner)
		{
			if (sink is ConnectionEventSink) {
				eventSink = (ConnectionEventSink) sink;
			}

			Reset();
		}

		/// <summary>
		/// Restores per-connection defaults and the WS/WSS schemes; the constructor and
		/// InterruptAsync call it. It leaves extensionFlags, KeepAlive, deflateEnabled, the
		/// compression contexts, outgoingQueue and lineReader untouched, so those carry over to the
		/// next connection.
		/// </summary>
		private void Reset()
		{
			connectionState = 3;
			dataMessageType = 0;
			origin = "";
			subProtocol = "";
			maxFrameSize = 131072;
			incomingFrame._i5d();
			receiveBuffer.ResetBuffer();
			sending = false;
			closeCode = _rVd;
			closeReason = WebSocketFrame._69f(_rVd);
			disconnectStatusCode = -1;
			disconnectStatusDescription = "";
			handshakeKey = "";
			transport = null;
			bufferMessage = false;
			bytesSent = 0;
			disconnectTimeout = DefaultDisconnectTimeout;
			messageLength = 0;
			messageOffset = 0;

			SetRedirectMode(1);

			scheme = "WS";
			HttpScheme = "WS";
			HttpsScheme = "WSS";
			SetKeepAlive2(true);
		}

		/// <summary>
		/// Reports the connection as alive only while connecting or connected. In states 2 and 3 it
		/// returns false even if the base connection is still open, which is why the close loops in
		/// FinishWritingAsync call base.IsHttp2Available directly.
		/// </summary>
		public override bool IsHttp2Available()
		{
			if (connectionState == StateConnecting) {
				return base.IsHttp2Available();
			}

			return base.IsHttp2Available() && connectionState == StateConnected;
		}

		internal override async Task OpenAsync(bool isConnecting, bool isRetrying)
		{
			// An idle connection is marked as connecting before the base class opens it.
			if (isConnecting && connectionState == 3) {
				connectionState = StateConnecting;
			}
			await base.OpenAsync(isConnecting, isRetrying).ConfigureAwait(false);
		}

		/// <summary>
		/// With connect true this runs the opening handshake; with false it runs the closing
		/// handshake. Both paths drive the base connection and connectionState.
		/// </summary>
		public override async Task FinishWritingAsync(bool connect)
		{
			if (connect) {
				if (connectionState == StateConnected) {
					throw new MailException(104, "Already connected. If you want to reconnect, close the current connection first.");
				}

				// Clears frame state and the decompression context left from an earlier connection
				// before the new handshake.
				bytesSent = 0;
				incomingFrame._i5d();
				receiveBuffer.ResetBuffer();
				inflater = null;
				fragmentBuffer = null;

				// If the base connection is still open, it is shut and drained before the
				// handshake starts; errors from that shutdown are ignored.
				if (base.IsHttp2Available() || _NuH()) {
					try {
						await base.FinishWritingAsync(false).ConfigureAwait(false);
					} catch (MailException) {
					}
					while (base.IsHttp2Available() || _NuH()) {
						await _3aC().ConfigureAwait(false);
						_Fce();
					}
				}

				if (_gf != null) {
					_gf._GyG();
				}

				// Allows up to three attempts. Errors 1117, 32000 and 163 on attempts 0 and 1 lead
				// to cleanup and a retry 10 ms later. Any other error, or any error on attempt 2,
				// is rethrown.
				for (int attempt = 0; ; attempt++) {
					try {
						connectionState = StateConnecting;
						readyToSendPending = true;
						SetRedirectMode(1);
						await RespondToChallengeAsync(1).ConfigureAwait(false);

						int statusCode = StatusCodeParser._xaE(ParseStatusLine(GetStatusLine()));
						string statusText = ExtractResponseBody(GetStatusLine());

						// Any status other than 101 is reported as a broken connection. The method
						// then returns without throwing and leaves state 3.
						if (statusCode != 101) {
							connectionState = 3;
							await SendRequestAsync("Websocket connection broken.", statusCode, statusText, "", _NRH()).ConfigureAwait(false);
						} else if (!await ValidateHandshakeAsync().ConfigureAwait(false)) {
							statusCode = 1002;
							statusText = WebSocketFrame._69f(1002);
							await SendHeaderAsync(4003, "Invalid handshake packet.", _NRH()).ConfigureAwait(false);
							await SendRequestAsync("Websocket connection broken.", statusCode, statusText, "", _NRH()).ConfigureAwait(false);
							await WriteFrameAsync(WebSocketFrame._8Sb(13, statusCode, statusText, true)).ConfigureAwait(false);
							connectionState = 2;
						} else {
							await ReadBodyAsync(false, _nyd()).ConfigureAwait(false);
							await SendRequestAsync("Websocket connection complete.", 0, "OK", "", _NRH()).ConfigureAwait(false);
							await OnConnectedAsync(0, "OK").ConfigureAwait(false);
							// State 1 must be set before WriteBodyAsync is called with no data, so
							// that it parses any frames that arrived with the handshake response
							// and were kept in receiveBuffer.
							connectionState = StateConnected;
							await WriteBodyAsync(LicenseChecker.Empty, false).ConfigureAwait(false);
							await _Z3e(true).ConfigureAwait(false);
							// Sends anything queued before the handshake finished and raises
							// ReadyToSend.
							await FlushOutgoingAsync().ConfigureAwait(false);
						}
						return;
					} catch (MailException ex) {
						int code = ex.GetErrorCode();
						bool retry = code == 1117 || code == 32000 || code == 163;
						if (!retry || attempt >= 2) {
							throw;
						}
					}

					// Cleanup between attempts mirrors the shutdown done before the first attempt.
					try {
						await base.FinishWritingAsync(false).ConfigureAwait(false);
					} catch (MailException) {
					}
					while (base.IsHttp2Available() || _NuH()) {
						await _3aC().ConfigureAwait(false);
						_Fce();
					}

					connectionState = 3;
					incomingFrame._i5d();
					receiveBuffer.ResetBuffer();
					if (_gf != null) {
						_gf._GyG();
					}
					await Task.Delay(10).ConfigureAwait(false);
				}
			} else {
				// Disconnecting while idle or already closing does nothing.
				if (connectionState == 3 || connectionState == 2) {
					return;
				}

				try {
					// A handshake still in progress is allowed to finish before the close starts.
					while (connectionState == StateConnecting) {
						await _3aC().ConfigureAwait(false);
					}

					if (connectionState == StateConnected) {
						connectionState = 2;
						// The configured DisconnectStatusCode and DisconnectStatusDescription are
						// used once and then cleared. Without them the close frame carries 1000
						// and the text WebSocketFrame._69f gives for that code.
						closeCode = disconnectStatusCode > -1 ? disconnectStatusCode : 1000;
						closeReason = IsEmpty(disconnectStatusDescription) ? WebSocketFrame._69f(closeCode) : disconnectStatusDescription;
						disconnectStatusCode = -1;
						disconnectStatusDescription = "";
						try {
							await WriteFrameAsync(WebSocketFrame._8Sb(13, closeCode, closeReason, true)).ConfigureAwait(false);
						} catch (MailException ex) {
							// Send failures are rethrown as error 4002 with the original message.
							throw new MailException(4002, ex.GetErrorMessage());
						}
					}

					int previousTimeout = _qpA();
					// disconnectTimeout is applied only when _qpA reports 0, and the previous
					// value is restored afterwards.
					bool applyTimeout = previousTimeout == 0 && disconnectTimeout > 0;
					if (applyTimeout) {
						_2(disconnectTimeout);
						_piA();
					}
					try {
						// Waits for the peer's close frame, whose handling in WriteBodyAsync
						// normally moves the state out of 2. The second loop then drains what
						// remains of the base connection.
						while (base.IsHttp2Available() && connectionState == 2) {
							await _3aC().ConfigureAwait(false);
							_Fce();
						}
						while (_NuH()) {
							await _3aC().ConfigureAwait(false);
							_Fce();
						}
					} finally {
						if (applyTimeout) {
							_2(previousTimeout);
						}
					}
				} finally {
					// The connection ends idle even if closing fails.
					connectionState = 3;
				}
			}
		}

		public int GetDataMessageType()
		{
			return dataMessageType;
		}

		public void SetDataMessageType(int type)
		{
			dataMessageType = type;
		}

		public int GetExtensionFlags()
		{
			return extensionFlags;
		}

		public void SetExtensionFlags(int flags)
		{
			extensionFlags = flags;
		}

		/// <summary>
		/// Empty input is ignored, and any state other than connected throws 1117.
		/// </summary>
		public override async Task SendBytesAsync(byte[] data, int offset, int count)
		{
			int opcode;

			if (data == null || data.Length == 0) {
				return;
			}

			if (connectionState != StateConnected) {
				throw new MailException(1117, "Action impossible while not connected.");
			}

			opcode = 2;

			// With type 0, the opcode is 1 (text) when WebSocketFrame._qyG accepts the bytes and 2
			// (binary) otherwise.
			switch (dataMessageType)
			{
				case 0:
					if (WebSocketFrame._qyG(data, offset, count)) {
						opcode = 1;
					} else {
						opcode = 2;
					}
					break;
				case 1:
					opcode = 1;
					break;
				case 2:
					opcode = 2;
					break;
				default:
					opcode = dataMessageType;
					break;
			}
			bytesSent = 0;

			// When _qpA is positive, the whole range goes out as one frame through
			// WriteFrameAsync. If deflate is on, GetBytesSent then reports the compressed length.
			if (_qpA() > 0) {
				if (deflateEnabled) {
					if (compressor == null) {
						compressor = new ByteCompressor();
					}
					byte[] compressed = await compressor.CompressAsync(data, offset, count, false).ConfigureAwait(false);
					data = ByteCompressor.StripSyncMarker(compressed);
					if (clientNoContextTakeover) {
						compressor = null;
					}
					offset = 0;
					count = data.Length;
				}

				WebSocketFrame frame = new WebSocketFrame(13, opcode, true, data, offset, count, maxFrameSize);
				frame._CzF(deflateEnabled);
				await WriteFrameAsync(frame).ConfigureAwait(false);
				bytesSent = count;
				return;
			}

			// Otherwise, earlier queued bytes are flushed first. The data is then cut into chunks,
			// which are queued through SendQueuedAsync.
			await SendQueuedAsync(null, 0, 0).ConfigureAwait(false);

			do {
				// Each chunk is at most maxFrameSize bytes. With MessageLength set, a chunk also
				// never runs past the end of the current message.
				int chunkSize = Math.Min(count, maxFrameSize);

				if (messageLength > 0) {
					int remaining = messageLength - messageOffset;
					if (remaining < chunkSize) {
						chunkSize = remaining;
					}
				}

				WebSocketFrame chunkFrame;
				if (!deflateEnabled) {
					// Only the first chunk of a message carries the data opcode; later chunks use
					// 0, continuation.
					chunkFrame = new WebSocketFrame(13, messageOffset > 0 ? 0 : opcode, true, data, bytesSent + offset, chunkSize, -1);
				} else {
					if (compressor == null) {
						compressor = new ByteCompressor();
					}
					byte[] compressed = await compressor.CompressAsync(data, bytesSent + offset, chunkSize, false).ConfigureAwait(false);
					byte[] payload = ByteCompressor.StripSyncMarker(compressed);
					if (clientNoContextTakeover) {
						compressor = null;
					}
					chunkFrame = new WebSocketFrame(13, messageOffset > 0 ? 0 : opcode, true, payload, 0, payload.Length, -1);
					chunkFrame._CzF(true);
				}

				bytesSent += chunkSize;
				count -= chunkSize;

				// Example with MessageLength 10: sending 4 bytes gives offset 4 and a non-final
				// frame. Sending 6 more gives offset 10, which wraps to 0 and marks that frame
				// final. With MessageLength 0 the offset stays 0, so every chunk goes out final
				// and with the data opcode.
				if (messageLength > 0) {
					chunkFrame._u4D(false);
					messageOffset += chunkSize;
					if (messageOffset >= messageLength) {
						messageOffset %= messageLength;
						chunkFrame._u4D(true);
					}
				}

				byte[] frameBytes = chunkFrame._tsD();
				await SendQueuedAsync(frameBytes, 0, frameBytes.Length).ConfigureAwait(false);
			} while (count > 0);
			await FlushOutgoingAsync().ConfigureAwait(false);
		}

		public string GetOrigin()
		{
			return origin;
		}

		public void SetOrigin(string value)
		{
			origin = value;
		}

		/// <summary>
		/// Switches lineReader's delimiter mode and drains any lines it already holds. Does nothing
		/// when the mode is unchanged.
		/// </summary>
		public async Task ApplyBufferFlagAsync(bool flag)
		{
			if (flag == IsHeaderReading()) {
				return;
			}

			lineReader.SetDelimiterKind(flag);
			await ProcessLinesAsync().ConfigureAwait(false);
		}

		public bool IsHeaderReading()
		{
			return lineReader.HasDelimiter();
		}

		public string GetSubProtocol()
		{
			return subProtocol;
		}

		public void SetSubProtocol(string value)
		{
			subProtocol = value;
		}

		public override int GetBytesSent()
		{
			return bytesSent;
		}

		/// <summary>
		/// Changes lineReader's mode, not the bufferMessage field.
		/// </summary>
		public async Task SetBufferMessageAsync(bool flag)
		{
			await ApplyBufferFlagAsync(flag).ConfigureAwait(false);
		}

		public override async Task ConnectAsync3()
		{
			await ConnectToAsync(GetCurrentUrl()).ConfigureAwait(false);
		}

		public async Task ConnectToAsync(string url)
		{
			// Logs the URL, points the base class at it, and then runs the opening handshake.
			await SendRequestAsync("Connecting to: " + url, "Info").ConfigureAwait(false);
			NavigateTo(url);
			await FinishWritingAsync(true).ConfigureAwait(false);
		}

		public override async Task CloseAsync()
		{
			await FinishWritingAsync(false).ConfigureAwait(false);
		}

		/// <summary>
		/// Sends the text as one text frame (opcode 1), compressed when deflate was negotiated.
		/// GetBytesSent reports the encoded length before compression.
		/// </summary>
		public override async Task SendTextAsync(string text)
		{
			if (IsEmpty(text)) {
				return;
			}

			if (connectionState != StateConnected) {
				throw new MailException(1117, "Action impossible while not connected.");
			}

			bytesSent = 0;
			byte[] data = StringUtil._SE(text);
			int length = data.Length;

			if (deflateEnabled) {
				if (compressor == null) {
					compressor = new ByteCompressor();
				}
				data = await compressor.CompressAsync(data, 0, data.Length, false).ConfigureAwait(false);
				data = ByteCompressor.StripSyncMarker(data);
				if (clientNoContextTakeover) {
					compressor = null;
				}
			}

			WebSocketFrame frame = new WebSocketFrame(13, 1, true, data, 0, data.Length, maxFrameSize);
			frame._CzF(deflateEnabled);
			await WriteFrameAsync(frame).ConfigureAwait(false);
			bytesSent = length;
		}

		public override async Task SendBinaryAsync(byte[] data)
		{
			await SendBytesAsync(data, 0, data.Length).ConfigureAwait(false);
		}

		public override async Task SetTransportAsync(StreamAdapter newTransport)
		{
			// WriteBodyAsync also copies received message payloads to this stream.
			transport = newTransport;
		}

		public override void SetTransport(StreamAdapter newTransport)
		{
			transport = newTransport;
		}

		/// <summary>
		/// Sends a ping with 4 random bytes and waits, through _3aC, until pongData holds the same
		/// payload. Pongs with other payloads keep it waiting, and losing the connection throws
		/// 1117.
		/// </summary>
		public async Task SendPingAsync()
		{
			if (connectionState != StateConnected) {
				throw new MailException(1117, "Action impossible while not connected.");
			}

			byte[] payload;
			payload = CryptoProvider.GenerateRandomBytes(4);

			pongData = LicenseChecker.Empty;
			await WriteFrameAsync(new WebSocketFrame(13, 9, true, payload, 0, 4, -1)).ConfigureAwait(false);

			while (!ByteBuffer.ArrayEquals(pongData, payload))
			{
				if (!IsHttp2Available()) {
					throw new MailException(1117, "The connection is disconnected.");
				}
				await _3aC().ConfigureAwait(false);
			}
		}

		public override async Task InterruptAsync()
		{
			await base.InterruptAsync().ConfigureAwait(false);

			// After the base class interrupt, per-connection state returns to its defaults.
			Reset();
		}

		/// <summary>
		/// For each config key, IsFlag selects reading the value; otherwise the entry's value is
		/// stored. StatusLine, TransferredData and URL are read-only, and unknown keys fall through
		/// to the base class.
		/// </summary>
		protected internal override async Task<string> HandleRequestAsync(ConfigEntry entry)
		{
			if (entry.KeyEquals("StatusLine")) {
				if (entry.IsFlag()) {
					return GetStatusLine();
				} else {
					return "";
				}
			}

			if (entry.KeyEquals("TransferredData")) {
				if (entry.IsFlag()) {
					return StringUtil._FXI(GetRequestBody());
				} else {
					return "";
				}
			}

			if (entry.KeyEquals("MaxFrameSize")) {
				if (entry.IsFlag()) {
					return maxFrameSize.ToString() ?? "";
				} else {
					maxFrameSize = entry.GetInt();
					return "";
				}
			}

			if (entry.KeyEquals("DisconnectStatusCode")) {
				if (entry.IsFlag()) {
					return disconnectStatusCode.ToString() ?? "";
				} else {
					disconnectStatusCode = entry.GetInt();
					return "";
				}
			}

			if (entry.KeyEquals("DisconnectStatusDescription")) {
				if (entry.IsFlag()) {
					return disconnectStatusDescription;
				} else {
					disconnectStatusDescription = entry.GetValue();
					return "";
				}
			}

			if (entry.KeyEquals("BufferMessage")) {
				if (entry.IsFlag()) {
					return bufferMessage.ToString() ?? "";
				} else {
					bufferMessage = entry.GetBool();
					return "";
				}
			}

			if (entry.KeyEquals("URL")) {
				if (entry.IsFlag()) {
					return GetCurrentUrl() ?? "";
				} else {
					return "";
				}
			}
			if (entry.KeyEquals("DisconnectTimeout")) {
				if (entry.IsFlag()) {
					return disconnectTimeout.ToString() ?? "";
				} else {
					disconnectTimeout = entry.GetInt();
					return "";
				}
			}

			if (entry.KeyEquals("MessageLength")) {
				if (entry.IsFlag()) {
					return messageLength.ToString() ?? "";
				} else {
					messageLength = entry.GetInt();
					// Setting MessageLength restarts the position within the message at 0.
					messageOffset = 0;
					return "";
				}
			}

			if (entry.KeyEquals("MaxLineLength"))
			{
				if (entry.IsFlag()) {
					return lineReader.MaxFrameLength.ToString() ?? "";
				} else {
					lineReader.MaxFrameLength = entry.GetInt();
					return "";
				}
			}
			// Reading AcceptData reports _hvE; setting it passes the value to _Z3e.
			if (entry.KeyEquals("AcceptData")) {
				if (entry.IsFlag()) {
					return _hvE().ToString() ?? "";
				}

				await _Z3e(entry.GetBool()).ConfigureAwait(false);
			} else {
				return await base.HandleRequestAsync(entry).ConfigureAwait(false);
			}

			return "";
		}

		protected internal override void ResetForReuse()
		{
			base.ResetForReuse();
		}

		/// <summary>
		/// Adds the WebSocket upgrade headers to the outgoing handshake request, each terminated by
		/// _6Li.
		/// </summary>
		protected internal override void OnHeadersReceived(TextBuilder builder)
		{
			builder.AppendString("Upgrade: websocket" + _6Li);
			if (KeepAlive) {
				builder.AppendString("Connection: Upgrade,Keep-Alive" + _6Li);
			} else {
				builder.AppendString("Connection: Upgrade" + _6Li);
			}

			// A fresh 16-byte random key is made for each handshake and encoded by
			// StringUtil._NrF.
			handshakeKey = StringUtil._NrF(CryptoProvider.GenerateRandomBytes(16));

			builder.AppendString("Sec-WebSocket-Key: " + handshakeKey + _6Li);
			builder.AppendString("Sec-WebSocket-Version: " + 13.ToString() + _6Li);
			if (!IsEmpty(subProtocol)) {
				builder.AppendString("Sec-WebSocket-Protocol: " + subProtocol + _6Li);
			}

			// An empty origin is sent as the literal text null.
			builder.AppendString("Origin: " + (IsEmpty(origin) ? "null" : origin) + _6Li);

			if (extensionFlags != 0) {
				// Offering the extension resets both no-context-takeover flags, so values from an
				// earlier connection do not carry over into the response check.
				clientNoContextTakeover = true;
				serverNoContextTakeover = true;
				builder.AppendString("Sec-WebSocket-Extensions: permessage-deflate; server_no_context_takeover; client_no_context_takeover" + _6Li);
			}
		}

		public override async Task WriteBodyAsync(byte[] data, bool isFinal)
		{
			// Receives bytes from the base connection and, once connected, parses them into frames
			// and handles each one. Any exception is wrapped in a MailException and passed to _szI
			// rather than thrown.
			if (_gf != null && _gf._j1j()) return;
			try {
				int state = connectionState;
				// During the handshake, bytes go to receiveBuffer when BytesSent is 3, with
				// LicenseChecker.Default appended on the final call; otherwise they go to the base
				// HTTP handling.
				if (state == StateConnecting) {
					if (BytesSent == 3) {
						receiveBuffer.AppendBytes(data);
						if (isFinal) {
							receiveBuffer.AppendBytes(LicenseChecker.Default);
						}
					} else {
						await base.WriteBodyAsync(data, isFinal).ConfigureAwait(false);
					}
				} else if (state == StateConnected || state == 2) {
					receiveBuffer.AppendBytes(data);
					int consumed;
					do {
						if (_gf != null && _gf._j1j()) return;
						// _EPB parses from the start of the buffered bytes and returns how many it
						// used, and those are removed. A frame that is neither _uiC nor _adA is
						// still incomplete, so parsing stops until more data arrives.
						consumed = incomingFrame._EPB(receiveBuffer.ToArray(), 0);
						receiveBuffer.RemoveRange(0, consumed);
						if (!incomingFrame._uiC() && !incomingFrame._adA()) {
							break;
						}

						// With bufferMessage on, a frame that is not _uiC is neither dispatched
						// nor reset here.
						if (incomingFrame._uiC() || !bufferMessage) {
							switch (incomingFrame._xWB())
							{
								// Pong: its payload is stored so that a waiting SendPingAsync can
								// match it.
								case 10:
									pongData = incomingFrame._5NA();
									await RaisePingAsync(pongData, true).ConfigureAwait(false);
									break;
								// Ping: the event is raised, then the same payload is echoed back
								// in a pong.
								case 9:
								{
									byte[] pingData = incomingFrame._5NA();
									await RaisePingAsync(pingData, false).ConfigureAwait(false);
									await WriteFrameAsync(new WebSocketFrame(13, 10, true, pingData, 0, pingData.Length, -1)).ConfigureAwait(false);
									break;
								}
								case 8:
									// A close received in state 2 is the reply to our own close
									// and is reported with the code we sent. Otherwise the peer
									// started the close and is answered with 1000.
									if (connectionState == 2) {
										if (!(_gf != null && _gf._j1j())) {
											await ProcessCloseAsync(closeCode, closeReason).ConfigureAwait(false);
										}
										if (!(_gf != null && _gf._j1j())) {
											connectionState = 3;
											await OpenAsync(false, false).ConfigureAwait(false);
										}
									} else {
										connectionState = 2;
										closeCode = 1000;
										closeReason = WebSocketFrame._69f(closeCode);
										byte[] closePayload = incomingFrame._5NA();
										// The first two payload bytes are the status code and the
										// rest is the reason. A missing or empty reason is
										// replaced by the text for that code.
										if (closePayload != null && closePayload.Length >= 2) {
											closeCode = (int) WebSocketFrame._I7d(closePayload, 0, 2);
											closeReason = closePayload.Length > 2 ? StringUtil._sXh(closePayload, 2, closePayload.Length - 2) : "";
											if (IsEmpty(closeReason)) {
												closeReason = WebSocketFrame._69f(closeCode);
											}
										}

										// A failure to send the reply is ignored, so the
										// disconnect is still reported.
										try {
											await WriteFrameAsync(WebSocketFrame._8Sb(13, 1000, WebSocketFrame._69f(1000), true)).ConfigureAwait(false);
										} catch (Exception) {
										}

										if (!(_gf != null && _gf._j1j())) {
											await ProcessCloseAsync(closeCode, closeReason).ConfigureAwait(false);
										}
										if (!(_gf != null && _gf._j1j())) {
											connectionState = 3;
											await OpenAsync(false, false).ConfigureAwait(false);
										}
									}
									break;
								default:
									byte[] payload = null;
									if (incomingFrame._uiC()) {
										payload = incomingFrame._5NA();
									} else {
										payload = incomingFrame._7lJ();
									}

									// Compressed fragments are buffered until the final one. The
									// joined payload gets back the sync marker that
									// permessage-deflate strips before it is inflated.
									if (deflateEnabled && incomingFrame._4Sh()) {
										if (!incomingFrame._uiC()) {
											if (fragmentBuffer == null) {
												fragmentBuffer = new ByteBuffer();
											}
											fragmentBuffer.AppendRange(payload, 0, payload.Length);
											break;
										}

										if (fragmentBuffer != null) {
											fragmentBuffer.AppendRange(payload, 0, payload.Length);
											payload = fragmentBuffer.ToArray();
											fragmentBuffer.ResetBuffer();
										}
										if (inflater == null) {
											inflater = new InflateContext();
										}
										payload = ByteCompressor.AppendSyncMarker(payload);
										payload = inflater._3hf(payload, 0, payload.Length);
										// A server without context takeover needs a fresh inflater
										// for each message.
										if (serverNoContextTakeover) {
											inflater = null;
										}
									}

									try
									{
										// Payloads are copied to the transport stream when one is
										// set. Errors there go to _szI without stopping delivery.
										if (transport != null) {
											transport.WriteBuffer(payload);
										}
									} catch (Exception ex) {
										_szI(ex);
									}

									int opcode = incomingFrame._xWB();
									bool isLast = incomingFrame._uiC();

									// Empty non-final payloads raise no event.
									if (payload.Length == 0 && !isLast) {
										break;
									}

									// With a line delimiter set, payloads are fed to lineReader
									// and raised as lines; otherwise each payload is raised as it
									// is.
									if (lineReader.HasDelimiter()) {
										lineReader.Append(payload);
										await ProcessLinesAsync().ConfigureAwait(false);
									} else {
										await RaiseDataInAsync(opcode, payload, isLast, false).ConfigureAwait(false);
									}
									break;
							}

							// A finished message resets the frame; otherwise _nif prepares it for
							// the next fragment.
							if (incomingFrame._uiC()) {
								incomingFrame._i5d();
							} else {
								incomingFrame._nif();
							}
						}
					} while (consumed > 0 && receiveBuffer.GetLength() > 0);
				} else {
					await base.WriteBodyAsync(data, isFinal).ConfigureAwait(false);
				}
			} catch (Exception ex)	{
				_szI(ex as MailException ?? new MailException(ex));
			}
		}

		public override async Task ReceiveFromTransportAsync(StreamAdapter source, bool closeTransportOnExit)
		{
			// Requires the connected state. Throws 702 when _gf._gOF() is false and _qpA() is 0.
			if (connectionState != StateConnected) {
				throw new MailException(1117, "Action impossible while not connected.");
			}

			try {
				try {
					if (!_gf._gOF() && _qpA() == 0) {
						throw new MailException(702, "This operation cannot be performed in a non-blocking manner.");
					}

					byte[] buffer = new byte[maxFrameSize];

					int read = -1;
					WebSocketFrame pending = null;
					int opcode = 2;
					// dataMessageType 1 sends text; any other value sends binary, because no
					// automatic detection is done here.
					switch (dataMessageType)
					{
						case 0:
						case 2:
							opcode = 2;
							break;
						case 1:
							opcode = dataMessageType;
							break;
					}
					int pendingLength;

					bytesSent = 0;
					pendingLength = 0;
					ByteBuffer collected = new ByteBuffer(65536);

					// Each read is held back one iteration so that the last frame can be sent
					// final. Earlier frames go out non-final, and every frame after the first uses
					// opcode 0, continuation.
					while ((read = await source.ReadAsyncRange(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0) {
						// With deflate on, the whole stream is collected and compressed into one
						// frame, so GetBytesSent reports the compressed length. An empty
						// compressed payload sends nothing.
						if (deflateEnabled) {
							collected.AppendRange(buffer, 0, read);
							continue;
						}

						if (pending != null) {
							pending._u4D(false);
							await WriteFrameAsync(pending).ConfigureAwait(false);
							bytesSent += pendingLength;
							pending = null;
						}
						pending = new WebSocketFrame(13, opcode, true, buffer, 0, read, -1);
						opcode = 0;
						pendingLength = read;
					}

					if (deflateEnabled) {
						if (compressor == null) {
							compressor = new ByteCompressor();
						}
						byte[] compressed = await compressor.CompressAsync(collected.ToArray(), 0, collected.GetLength(), false).ConfigureAwait(false);
						byte[] payload = ByteCompressor.StripSyncMarker(compressed);
						if (clientNoContextTakeover) {
							compressor = null;
						}
						collected.ResetBuffer();
						if (payload.Length != 0) {
							pending = new WebSocketFrame(13, opcode, true, payload, 0, payload.Length, maxFrameSize);
							pending._CzF(true);
							pendingLength = payload.Length;
						}
					}

					if (pending != null) {
						pending._u4D(true);
						await WriteFrameAsync(pending).ConfigureAwait(false);
						bytesSent += pendingLength;
					}

					pending = null;
					buffer = null;
					collected = null;
				} catch (IOException ex) {
					// Read errors become error 305.
					throw new MailException(305, "Cannot read from stream: " + MailException.GetMessage(ex));
				}
			} finally {
				try	{
					// The source is closed only when the caller asks for it, and errors while
					// closing are ignored.
					if (closeTransportOnExit && source != null) {
						source.Close();
					}
				} catch (IOException) {
				}
			}
		}

		public override async Task ExchangeAsync(int code, string message, string category, CancellationToken token)
		{
			// This and the other event methods below forward to eventSink when there is one and
			// otherwise do nothing. RaiseLog and RaiseError block until the sink's handler
			// finishes.
			if (eventSink != null) {
				await eventSink.FireLog(code, message, category, token).ConfigureAwait(false);
			}
		}

		public override void RaiseLog(int code, string message, string category)
		{
			if (eventSink != null) {
				SyncExtensions.WaitSync(eventSink.FireLog(code, message, category, _NRH()));
			}
		}

		/// <summary>
		/// Raises each complete line as a DataIn event, with opcode 0 and the reader's end flag as
		/// the last argument, until lineReader returns null.
		/// </summary>
		private async Task ProcessLinesAsync()
		{
			bool[] isEnd = new bool[1];
			byte[] line;

			while (true)
			{
				if ((line = lineReader.ReadFrame(isEnd)) == null) {
					break;
				}

				await RaiseDataInAsync(0, line, false, isEnd[0]).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Appends data to outgoingQueue and writes the queue through the base connection, with one
		/// writer at a time.
		/// </summary>
		private async Task SendQueuedAsync(byte[] data, int offset, int length)
		{
			while (flushing) {
				await _3aC().ConfigureAwait(false);
			}
			try
			{
				flushing = true;

				if (data != null && length > 0) {
					outgoingQueue._TKg(StringUtil._z0j(data, offset, length));
				}

				if (outgoingQueue._0gC() > 0)
				{
					try
					{
						byte[] chunk = outgoingQueue._tcB();
						await base.SendBytesAsync(chunk, 0, chunk.Length).ConfigureAwait(false);
						outgoingQueue._KXf();
					} catch (MailException ex) {
						// On error 135, the part already written is removed from the queue so the
						// rest can be retried later, and ReadyToSend is armed. The error is still
						// rethrown.
						if (ex.GetErrorCode() == 135) {
							int sent = base.GetBytesSent();
							if (sent > 0) {
								outgoingQueue._Oie(sent);
							}
							readyToSendPending = true;
						}
						throw ex;
					}
				}
			}
			finally
			{
				flushing = false;
			}
		}

		/// <summary>
		/// Upgrade must contain websocket, Connection must contain upgrade, and
		/// Sec-WebSocket-Accept must contain a value derived from handshakeKey, all compared in
		/// lower case. Any of these headers being missing fails the check.
		/// </summary>
		private async Task<bool> ValidateHandshakeAsync()
		{
			Directive field;
			string value;

			field = HeaderBlock.FindField(ResponseCookies, "Upgrade");
			if (field == null) {
				return false;
			}

			value = field.GetValue().ToLower(CultureInfo.InvariantCulture);
			if (value.IndexOf("websocket", StringComparison.Ordinal) < 0) {
				return false;
			}

			field = HeaderBlock.FindField(ResponseCookies, "Connection");
			if (field == null) {
				return false;
			}

			value = field.GetValue().ToLower(CultureInfo.InvariantCulture);
			if (value.IndexOf("upgrade", StringComparison.Ordinal) < 0) {
				return false;
			}

			// The expected accept value comes from the key joined with the fixed GUID, processed
			// by _1wG and _k8I, and then encoded by _NrF.
			byte[] expected = StringUtil._1wG(handshakeKey + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11");
			expected = StringUtil._k8I(7, expected);

			field = HeaderBlock.FindField(ResponseCookies, "Sec-WebSocket-Accept");
			if (field == null) {
				return false;
			}

			value = field.GetValue().ToLower(CultureInfo.InvariantCulture);
			if (value.IndexOf(StringUtil._NrF(expected).ToLower(CultureInfo.InvariantCulture), StringComparison.Ordinal) < 0) {
				return false;
			}

			field = HeaderBlock.FindField(ResponseCookies, "Sec-WebSocket-Protocol");
			if (field != null) {
				value = field.GetValue().ToLower(CultureInfo.InvariantCulture);
				// The server's protocol must appear inside the requested string: for example,
				// requested chat,superchat with returned chat passes. subProtocol then becomes the
				// server's exact value.
				if (IsEmpty(subProtocol) || subProtocol.ToLower(CultureInfo.InvariantCulture).IndexOf(value, StringComparison.Ordinal) < 0) {
					// The remote endpoint can't accept our protocol.
					return false;
				}

				subProtocol = field.GetValue();
			}

			// Deflate is enabled only when it was offered and the response names
			// permessage-deflate. The server's no-context-takeover setting comes from its answer,
			// while the client's is always on.
			deflateEnabled = false;
			field = HeaderBlock.FindField(ResponseCookies, "Sec-WebSocket-Extensions");
			if (field != null) {
				value = field.GetValue().ToLower(CultureInfo.InvariantCulture);
				if (extensionFlags != 0 && value.Contains("permessage-deflate")) {
					deflateEnabled = true;
					serverNoContextTakeover = value.Contains("server_no_context_takeover");
					clientNoContextTakeover = true;
					await ExchangeAsync(1, @"WebSocket permessage-deflate is enabled.", @"WebSocket", _NRH()).ConfigureAwait(false);
				}
			}

			return true;
		}

		/// <summary>
		/// Writes the frame and then each part that _BEd counts, in that order. Anything still
		/// queued by SendQueuedAsync is written first so that bytes keep their order.
		/// </summary>
		private async Task WriteFrameAsync(WebSocketFrame frame)
		{
			if (frame == null) {
				return;
			}

			if (outgoingQueue._0gC() > 0) {
				_piA();
				while (!_gHf()) {
					await _3aC().ConfigureAwait(false);
				}
				await SendQueuedAsync(null, 0, 0).ConfigureAwait(false);
			}

			while (sending)
			{
				await _3aC().ConfigureAwait(false);
			}
			lock (_pMe) {
				sending = true;
			}
			try {
				Exception error = null;
				try {
					await _OZg(frame._tsD(), 1).ConfigureAwait(false);
				} catch (Exception ex) {
					error = ex;
				}
				// A failed write calls OpenAsync(false, false), as the close handling does, and
				// then throws 4001 wrapping the cause.
				if (error != null) {
					await OpenAsync(false, false).ConfigureAwait(false);
					string message = @"Error sending packet: " + MailException.GetMessage(error);
					throw new MailException(error, 4001, message);
				}

				for (int part = 0; part < frame._BEd(); part++) {
					error = null;
					try {
						await _OZg(frame._nRb(part)._tsD(), 1).ConfigureAwait(false);
					} catch (Exception ex) {
						error = ex;
					}
					if (error != null) {
						await OpenAsync(false, false).ConfigureAwait(false);
						string message = @"Error sending packet: " + MailException.GetMessage(error);
						throw new MailException(error, 4001, message);
					}
				}
			} finally {
				sending = false;
			}
		}

		public virtual async Task OnConnectedAsync(int code, string message)
		{
			await SendRequestAsync(@"WebSocket Connection Complete", @"Info").ConfigureAwait(false);
			if (eventSink != null) {
				await eventSink.FireConnected(code, message, _NRH()).ConfigureAwait(false);
			}
		}

		public override async Task SendRequestAsync(string message, int code, string description, string detail, CancellationToken token)
		{
			if (eventSink != null) {
				await eventSink.FireConnectionStatus(message, code, description, token).ConfigureAwait(false);
			}
		}

		protected internal virtual async Task RaiseDataInAsync(int opcode, byte[] data, bool endOfMessage, bool isContinuation)
		{
			if (eventSink != null) {
				await eventSink.FireDataIn(opcode, data, endOfMessage, isContinuation, _NRH()).ConfigureAwait(false);
			}
		}

		protected internal virtual async Task RaisePingAsync(byte[] data, bool isReply)
		{
			if (eventSink != null) {
				await eventSink.FirePing(data, isReply, _NRH()).ConfigureAwait(false);
			}
		}

		public virtual async Task ProcessCloseAsync(int code, string reason)
		{
			// A finished close is reported as a status event, then a log line, then a Disconnected
			// event.
			await SendRequestAsync(@"Websocket disconnected.", code, reason, "", _NRH()).ConfigureAwait(false);

			await SendRequestAsync(@"WebSocket Connection Closed: " + reason, @"Info").ConfigureAwait(false);

			if (eventSink != null) {
				await eventSink.FireDisconnected(code, reason, _NRH()).ConfigureAwait(false);
			}
		}

		public override async Task SendResponseAsync(int code, string message)
		{
			// Reports the end of the connection: state 2 uses the stored close code, and any other
			// non-idle state uses 1001. Afterwards the state is idle. Nothing happens when
			// _gf._j1j() is true.
			if (_gf != null && _gf._j1j()) {
				return;
			}

			if (connectionState == 2) {
				await ProcessCloseAsync(closeCode, closeReason).ConfigureAwait(false);
			} else if (connectionState != 3) {
				await ProcessCloseAsync(1001, WebSocketFrame._69f(1001)).ConfigureAwait(false);
			}

			connectionState = 3;
		}

		public override void RaiseError(int code, string message)
		{
			if (eventSink != null) {
				SyncExtensions.WaitSync(eventSink.FireError(code, message, _NRH()));
			}
		}

		public override async Task RaiseErrorAsync(int code, string message, CancellationToken token)
		{
			if (eventSink != null) {
				await eventSink.FireError(code, message, token).ConfigureAwait(false);
			}
		}

		public override async Task ApplyCredentialsAsync(string name, string value, CancellationToken token)
		{
			if (eventSink != null) {
				await eventSink.FireHeader(name, value, token).ConfigureAwait(false);
			}
		}

		public override async Task FlushOutgoingAsync()
		{
			// Does nothing unless connected. Error 135 from the queue is swallowed, leaving the
			// rest queued. ReadyToSend fires once each time readyToSendPending is armed.
			if (connectionState != StateConnected) {
				return;
			}

			if (outgoingQueue != null && outgoingQueue._0gC() > 0) {
				try {
					await SendQueuedAsync(null, 0, 0).ConfigureAwait(false);
				} catch (MailException ex) {
					if (ex.GetErrorCode() == 135) {
						return;
					}
					throw ex;
				}
			}

			if (eventSink != null && readyToSendPending) {
				readyToSendPending = false;
				await eventSink.FireReadyToSend(_NRH()).ConfigureAwait(false);
			}
		}

		public override async Task SendFlagsAsync(string location, bool[] flags, CancellationToken token)
		{
			if (eventSink != null) {
				await eventSink.FireRedirect(location, flags, token).ConfigureAwait(false);
			}
		}

		public override async Task OpenConnectionAsync(string cookieName, string cookieValue, string cookiePath, string cookieDomain, string cookieExpires, bool cookieSecure, CancellationToken token)
		{
			if (eventSink != null) {
				await eventSink.FireSetCookie(cookieName, cookieValue, cookiePath, cookieDomain, cookieExpires, cookieSecure, token).ConfigureAwait(false);
			}
		}

		private static bool IsEmpty(string value)
		{
			// True for null or zero-length strings.
			return (value == null || !(value.Length > 0));
		}
	}
}
