/*
 * Runs a client WebSocket session over an HTTP client connection. It writes the upgrade request
 * headers, checks the server's 101 reply, then turns outgoing text, binary and stream data into
 * frames and parses incoming frames into events. A state field drives all of it: 3 when closed, 0
 * during the handshake, 1 once open and 2 while the closing handshake runs. ConnectAsync(true)
 * moves the state forward, and ConnectAsync(false) always ends it at 3. Incoming bytes enter
 * through SendFrameAsync, which answers pings and close frames, inflates compressed messages and
 * hands data to the event sink or to a delimiter-based line reader. When the ITimeoutProvider
 * timeout is zero, outgoing frames are queued and drained by FlushAsync and ReadyToSendAsync
 * instead of being sent directly.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace FtpClient
{
	/// <summary>
	/// Events are raised only when the constructor's first argument implements IPingEvents; every
	/// On* handler checks for that sink and does nothing without it.
	/// </summary>
	internal sealed class WebSocketSession : HttpClientConnection
	{
		private IPingEvents events = null;

		/// <summary>
		/// Holds the state of the component.
		/// </summary>
		protected internal int state = 3;
		/// <summary>
		/// Data frame choice for SendAsync: 0 picks text or binary from the payload, 1 forces text,
		/// 2 forces binary, and any other value is used as the raw frame opcode.
		/// </summary>
		private int opcode = 0;
		private string origin = "";
		private string subprotocol = "";
		/// <summary>
		/// Size limit given to WebSocketFrame2 for single-frame sends, and the read chunk size in
		/// SendRequestAsync; it can be set through the MaxFrameSize setting.
		/// </summary>
		private int maxFrameSize = 131072;
		private WebSocketFrame2 currentFrame = new WebSocketFrame2();
		private ByteBuffer receiveBuffer = new ByteBuffer();
		/// <summary>
		/// Payload of the latest pong; SendPing overwrites it before sending and waits until it
		/// equals the ping payload.
		/// </summary>
		private byte[] lastPong = ILicenseGate.D;
		private bool sending = false;
		private int closeCode = 1000;
		private string closeReason = WebSocketFrame2.GetCloseReason(1000);
		/// <summary>
		/// -1 means unset, so the close frame falls back to 1000; this field and
		/// disconnectDescription are used for one close and then cleared.
		/// </summary>
		private int disconnectCode = -1;
		private string disconnectDescription = "";
		private string handshakeKey = "";
		private StreamAdapter dataStream = null;
		/// <summary>
		/// When false, partial frames that already carry data are delivered before the final
		/// fragment arrives.
		/// </summary>
		private bool bufferMessage = false;
		private int bytesSent = 0;
		private int disconnectTimeout = 60;
		/// <summary>
		/// Serialized frames waiting in the zero-timeout send path; each FlushAsync call sends at
		/// most the head packet.
		/// </summary>
		private PayloadQueue sendQueue = new PayloadQueue();
		private bool flushing = false;
		/// <summary>
		/// When messageLength is positive, successive SendAsync calls form one fragmented message
		/// of that total size, and messageOffset tracks progress through it.
		/// </summary>
		private int messageLength = 0;
		private int messageOffset = 0;
		/// <summary>
		/// Set when a connection starts or a queued send fails with error 135; ReadyToSendAsync
		/// raises FireReadyToSend once and clears it.
		/// </summary>
		private bool readyToSendPending = false;
		public bool useKeepAlive = false;
		private int deflateMode = 0;
		private bool deflateEnabled = false;
		private Deflater inflater = null;
		private DataCompressor compressor = null;
		/// <summary>
		/// When true, a new compressor (client) or inflater (server) is used for each message; the
		/// client flag is always forced true, and the server flag follows the negotiated extensions
		/// header.
		/// </summary>
		private bool clientNoContextTakeover = true;
		private bool serverNoContextTakeover = true;
		/// <summary>
		/// Collects compressed fragments until the final one, because inflation runs on the whole
		/// message.
		/// </summary>
		private ByteBuffer fragmentBuffer = null;
		private DelimitedFrameReader lineReader = new DelimitedFrameReader();

		/// <summary>
		/// Passes both arguments to the base and keeps ac as the event sink only if it implements
		/// IPingEvents.
		/// </summary>
		public WebSocketSession(object ac, object af) : base(ac, af)
		{
			if (ac is IPingEvents)
			{
				events = (IPingEvents)ac;
			}
			ResetDefaults();
		}

		/// <summary>
		/// Restores connection fields for a new session, on construction and from ResetAsync. The
		/// deflate settings, compressor, inflater, send queue, line reader and lastPong keep their
		/// values.
		/// </summary>
		private void ResetDefaults()
		{
			state = 3;
			opcode = 0;
			origin = "";
			subprotocol = "";
			maxFrameSize = 131072;
			currentFrame.Reset();
			receiveBuffer.i();
			sending = false;
			closeCode = 1000;
			closeReason = WebSocketFrame2.GetCloseReason(1000);
			disconnectCode = -1;
			disconnectDescription = "";
			handshakeKey = "";
			dataStream = null;
			bufferMessage = false;
			bytesSent = 0;
			disconnectTimeout = 60;
			messageLength = 0;
			messageOffset = 0;
			tO(1);
			cvs = uS = "WS";
			ut = "WSS";
			xG(true);
		}

		/// <summary>
		/// During the handshake only the base transport counts; in any other state the session must
		/// also be open, so a closing session reports false.
		/// </summary>
		public override bool IsOpen()
		{
			if (state == 0)
			{
				return base.IsOpen();
			}
			else
			{
				return base.IsOpen() && state == 1;
			}
		}

		/// <summary>
		/// With ac true it runs the opening handshake; with ac false it runs the closing handshake,
		/// and its finally block sets state 3.
		/// </summary>
		public override async Task ConnectAsync(bool ac)
		{
			if (ac)
			{
				if (state == 1)
				{
					throw new EngineException(104, "Already connected. If you want to reconnect, close the current connection first.");
				}
				bytesSent = 0;
				state = 0;
				readyToSendPending = true;
				tO(1);
				await bk(1);
				// The status code and text come from the response status line; only 101 counts as
				// a successful upgrade.
				int status = StatusParser.u(KY(iH()));
				string description = KV(iH());
				if (status == 101)
				{
					// A reply that fails validation gets a 1002 close frame and leaves the session
					// in state 2, so a later close can finish it.
					if (!ValidateHandshake())
					{
						status = 1002;
						description = WebSocketFrame2.GetCloseReason(1002);
						OnError(4003, "Invalid handshake packet.");
						OnConnectionStatus("Websocket connection broken.", status, description, "");
						await SendPacketAsync(WebSocketFrame2.CreateCloseFrame(13, status, description, true));
						state = 2;
					}
					else
					{
						await B(false, (long)mB());
						OnConnectionStatus("Websocket connection complete.", 0, "OK", "");
						OnConnected(0, "OK");
						// State becomes 1 before the SendFrameAsync call, so that call takes the
						// frame-parsing branch instead of the handshake branch.
						state = 1;
						await SendFrameAsync(ILicenseGate.D, false);
						await xv(true);
						await ReadyToSendAsync();
					}
				}
				else
				{
					// Any status other than 101 returns straight to closed, without sending a
					// close frame.
					state = 3;
					OnConnectionStatus("Websocket connection broken.", status, description, "");
				}
				return;
			}
			// The session is already closed or closing, so there is nothing to do.
			if (state == 3 || state == 2)
			{
				return;
			}
			try
			{
				// A handshake still in progress must finish first, so the loop keeps awaiting xI
				// until the state leaves 0.
				while (state == 0)
				{
					await xI();
				}
				if (state == 1)
				{
					state = 2;
					// Example: with disconnectCode -1 and an empty description, the close frame
					// carries 1000 and GetCloseReason(1000); values set by the caller are used
					// once, then cleared.
					closeCode = disconnectCode > -1 ? disconnectCode : 1000;
					closeReason = IsNullOrEmpty(disconnectDescription) ? WebSocketFrame2.GetCloseReason(closeCode) : disconnectDescription;
					disconnectCode = -1;
					disconnectDescription = "";
					try
					{
						await SendPacketAsync(WebSocketFrame2.CreateCloseFrame(13, closeCode, closeReason, true));
					}
					catch (EngineException ex)
					{
						throw new EngineException(4002, ex.X());
					}
				}
				// A zero timeout is replaced by DisconnectTimeout (60 by default) while waiting
				// for the server's close reply; the finally block restores the original value.
				int timeout = ((ITimeoutProvider)this).o();
				bool useDisconnectTimeout = timeout == 0 && disconnectTimeout > 0;
				if (useDisconnectTimeout)
				{
					U(disconnectTimeout);
					((ITimeoutProvider)this).DR();
				}
				try
				{
					// The loop ends when the transport drops or the server's close frame moves the
					// state to 3 in SendFrameAsync.
					while (base.IsOpen() && state == 2)
					{
						await xI();
						((ILicenseGate)this).V();
					}
				}
				finally
				{
					if (useDisconnectTimeout)
					{
						U(timeout);
					}
				}
			}
			finally
			{
				state = 3;
			}
		}

		public int GetOpcode()
		{
			return opcode;
		}

		public void SetOpcode(int ac)
		{
			opcode = ac;
		}

		public int GetDeflateMode()
		{
			return deflateMode;
		}

		public void SetDeflateMode(int ac)
		{
			deflateMode = ac;
		}

		/// <summary>
		/// Sends ac[af..af+ag) as data. With a positive timeout it sends one frame; with a zero
		/// timeout it cuts the data into chunks of at most maxFrameSize bytes and queues each one
		/// through FlushAsync.
		/// </summary>
		public override async Task SendAsync(byte[] ac, int af, int ag)
		{
			// A null or empty payload is ignored, even when the session is not connected.
			if (ac == null || ac.Length == 0)
			{
				return;
			}
			if (state != 1)
			{
				throw new EngineException(1117, "Action impossible while not connected.");
			}
			int frameOpcode = 2;
			switch (opcode)
			{
				case 0:
					// In automatic mode, VerifyAcceptKey decides: true sends a text frame (1),
					// false a binary frame (2).
					if (WebSocketFrame2.VerifyAcceptKey(ac, af, ag))
					{
						frameOpcode = 1;
					}
					else
					{
						frameOpcode = 2;
					}
					break;
				case 1:
					frameOpcode = 1;
					break;
				case 2:
					frameOpcode = 2;
					break;
				default:
					frameOpcode = opcode;
					break;
			}
			bytesSent = 0;
			if (((ITimeoutProvider)this).o() > 0)
			{
				if (deflateEnabled)
				{
					if (compressor == null) compressor = new DataCompressor();
					ac = await compressor.CompressAsync(ac, af, ag, false);
					ac = DataCompressor.ToggleSyncMarker(ac);
					// Dropping the compressor makes the next message start with no shared
					// compression context.
					if (clientNoContextTakeover) compressor = null;
					// The compressed array replaces the input, so the offset and length are reset
					// to cover all of it; bytesSent therefore reports the compressed length.
					af = 0;
					ag = ac.Length;
				}
				WebSocketFrame2 frame = new WebSocketFrame2(13, frameOpcode, true, ac, af, ag, maxFrameSize);
				frame.SetCompressed(deflateEnabled);
				await SendPacketAsync(frame);
				bytesSent = ag;
			}
			else
			{
				// Sends any earlier queued packet before new frames are added behind it.
				await FlushAsync(null, 0, 0);
				do
				{
					// Example with messageLength 0, ag 300000 and maxFrameSize 131072: the loop
					// sends 131072, 131072 and 37856 bytes. Each piece is a separate final frame
					// with the data opcode, because messageOffset stays 0.
					int chunk = Math.Min(ag, maxFrameSize);
					// In fragmented-message mode a chunk never runs past the declared end of the
					// message.
					if (messageLength > 0)
					{
						int remaining = messageLength - messageOffset;
						if (remaining < chunk)
						{
							chunk = remaining;
						}
					}
					WebSocketFrame2 frame;
					if (deflateEnabled)
					{
						if (compressor == null) compressor = new DataCompressor();
						byte[] compressed = await compressor.CompressAsync(ac, bytesSent + af, chunk, false);
						compressed = DataCompressor.ToggleSyncMarker(compressed);
						if (clientNoContextTakeover) compressor = null;
						// Only the first frame of a message carries the data opcode; later pieces
						// use continuation opcode 0.
						frame = new WebSocketFrame2(13, messageOffset > 0 ? 0 : frameOpcode, true, compressed, 0, compressed.Length, -1);
						frame.SetCompressed(true);
					}
					else
					{
						frame = new WebSocketFrame2(13, messageOffset > 0 ? 0 : frameOpcode, true, ac, bytesSent + af, chunk, -1);
					}
					bytesSent = bytesSent + chunk;
					ag -= chunk;
					// Example: messageLength 10 with sends of 6 and 4 bytes. The first frame is
					// non-final with offset 6; the second reaches 10, is marked final, and the
					// offset wraps to 0 for the next message.
					if (messageLength > 0)
					{
						frame.SetFinal(false);
						messageOffset = messageOffset + chunk;
						if (messageOffset >= messageLength)
						{
							messageOffset = messageOffset % messageLength;
							frame.SetFinal(true);
						}
					}
					byte[] packet = frame.Serialize();
					await FlushAsync(packet, 0, packet.Length);
				}
				while (ag > 0);
				// Tries the queue again and raises ReadyToSend once nothing is left blocked.
				await ReadyToSendAsync();
			}
		}

		public string GetOrigin()
		{
			return origin;
		}

		public void SetOrigin(string ac)
		{
			origin = ac;
		}

		/// <summary>
		/// Calls SelectDelimiter only when the flag differs from the current HasDelimiter(), then
		/// delivers any complete lines already buffered.
		/// </summary>
		public async Task StartReceiving(bool ac)
		{
			if (ac != HasPendingMessage())
			{
				lineReader.SelectDelimiter(ac);
				await DeliverBufferedLinesAsync();
			}
		}

		/// <summary>
		/// True when the line reader has a delimiter set; incoming data is then split by the reader
		/// instead of going straight to OnDataIn.
		/// </summary>
		public bool HasPendingMessage()
		{
			return lineReader.HasDelimiter();
		}

		public string GetSubprotocol()
		{
			return subprotocol;
		}

		public void SetSubprotocol(string ac)
		{
			subprotocol = ac;
		}

		public override int GetBytesSent()
		{
			return bytesSent;
		}

		public async Task StartListening(bool ac)
		{
			await StartReceiving(ac);
		}

		public override async Task ProcessIncoming()
		{
			await ConnectToUrl(((HttpClientConnection)this).HE());
		}

		/// <summary>
		/// Stores the URL through KO, then runs the opening handshake.
		/// </summary>
		public async Task ConnectToUrl(string ac)
		{
			Va("Connecting to: " + ac, "Info");
			KO(ac);
			await ConnectAsync(true);
		}

		/// <summary>
		/// Runs the closing path of ConnectAsync; it does not open a new connection.
		/// </summary>
		public override async Task Reconnect()
		{
			await ConnectAsync(false);
		}

		/// <summary>
		/// Always sends a single text frame, whatever the opcode setting or timeout; bytesSent
		/// reports the encoded length before compression.
		/// </summary>
		public override async Task SendText(string ac)
		{
			if (IsNullOrEmpty(ac))
			{
				return;
			}
			if (state != 1)
			{
				throw new EngineException(1117, "Action impossible while not connected.");
			}
			bytesSent = 0;
			byte[] data = ByteSlicer.cg(ac);
			int length = data.Length;
			if (deflateEnabled)
			{
				if (compressor == null) compressor = new DataCompressor();
				data = await compressor.CompressAsync(data, 0, data.Length, false);
				data = DataCompressor.ToggleSyncMarker(data);
				if (clientNoContextTakeover) compressor = null;
			}
			WebSocketFrame2 frame = new WebSocketFrame2(13, 1, true, data, 0, data.Length, maxFrameSize);
			frame.SetCompressed(deflateEnabled);
			await SendPacketAsync(frame);
			bytesSent = length;
		}

		public override async Task SendBinary(byte[] ac)
		{
			// A null array throws when ac.Length is read, before the null check in SendAsync runs.
			await SendAsync(ac, 0, ac.Length);
		}

		/// <summary>
		/// Stores the stream that receives a copy of each incoming data payload in SendFrameAsync.
		/// </summary>
		public override async Task SetHeaders(StreamAdapter ac)
		{
			dataStream = ac;
		}

		/// <summary>
		/// Sends a ping with a 4-byte payload from HashFactory.Jm, then awaits xI until
		/// SendFrameAsync stores a pong with the same bytes. The wait ends with error 1117 if the
		/// connection drops.
		/// </summary>
		public async Task SendPing()
		{
			if (state != 1)
			{
				throw new EngineException(1117, "Action impossible while not connected.");
			}
			byte[] payload = HashFactory.Jm(4);
			lastPong = ILicenseGate.D;
			await SendPacketAsync(new WebSocketFrame2(13, 9, true, payload, 0, 4, -1));
			while (!ByteBuffer.A(lastPong, payload))
			{
				if (!IsOpen()) throw new EngineException(1117, "The connection is disconnected.");
				await xI();
			}
		}

		public override async Task ResetAsync()
		{
			await base.ResetAsync();
			ResetDefaults();
		}

		/// <summary>
		/// Get/set dispatcher for named settings. When ac.V() is true the current value is returned
		/// as text; otherwise the new value from ac is stored and an empty string is returned.
		/// StatusLine, TransferredData and URL have no set branch, and unknown names go to the
		/// base.
		/// </summary>
		protected internal override async Task<string> ReadHeaderValueAsync(CommandArgs ac)
		{
			if (ac.sG("StatusLine"))
			{
				if (ac.V())
				{
					return iH();
				}
			}
			else if (ac.sG("TransferredData"))
			{
				if (ac.V())
				{
					return ByteSlicer.cj(io());
				}
			}
			else if (ac.sG("MaxFrameSize"))
			{
				if (ac.V())
				{
					return maxFrameSize.ToString() ?? "";
				}
				else
				{
					maxFrameSize = ac.d();
				}
			}
			else if (ac.sG("DisconnectStatusCode"))
			{
				if (ac.V())
				{
					return disconnectCode.ToString() ?? "";
				}
				else
				{
					disconnectCode = ac.d();
				}
			}
			else if (ac.sG("DisconnectStatusDescription"))
			{
				if (ac.V())
				{
					return disconnectDescription;
				}
				else
				{
					disconnectDescription = ac.T();
				}
			}
			else if (ac.sG("BufferMessage"))
			{
				if (ac.V())
				{
					return bufferMessage.ToString() ?? "";
				}
				else
				{
					bufferMessage = ac.K();
				}
			}
			else if (ac.sG("URL"))
			{
				if (ac.V())
				{
					return ((HttpClientConnection)this).HE() ?? "";
				}
			}
			else if (ac.sG("DisconnectTimeout"))
			{
				if (ac.V())
				{
					return disconnectTimeout.ToString() ?? "";
				}
				else
				{
					disconnectTimeout = ac.d();
				}
			}
			else if (ac.sG("MessageLength"))
			{
				if (ac.V())
				{
					return messageLength.ToString() ?? "";
				}
				else
				{
					messageLength = ac.d();
					// Setting a new length restarts the offset, so the next SendAsync call begins
					// a new fragmented message.
					messageOffset = 0;
				}
			}
			else if (ac.sG("MaxLineLength"))
			{
				if (ac.V())
				{
					return lineReader.MaxFrameSize.ToString() ?? "";
				}
				else
				{
					lineReader.MaxFrameSize = ac.d();
				}
			}
			else
			{
				return await base.ReadHeaderValueAsync(ac);
			}
			return "";
		}

		protected internal override void OnStarted()
		{
			base.OnStarted();
		}

		/// <summary>
		/// Writes the upgrade request headers. The Sec-WebSocket-Key created here is what
		/// ValidateHandshake checks the accept header against, so this must run before validation
		/// on the same connection.
		/// </summary>
		protected internal override void WriteHandshakeHeaders(CipherSuiteWriter ac)
		{
			ac.sG("Upgrade: websocket").sG("\r\n");
			if (useKeepAlive)
			{
				ac.sG("Connection: Upgrade,Keep-Alive").sG("\r\n");
			}
			else
			{
				ac.sG("Connection: Upgrade").sG("\r\n");
			}
			handshakeKey = ByteSlicer.j(HashFactory.Jm(16));
			ac.sG("Sec-WebSocket-Key: " + handshakeKey).sG("\r\n");
			ac.sG("Sec-WebSocket-Version: " + 13.ToString()).sG("\r\n");
			if (!IsNullOrEmpty(subprotocol))
			{
				ac.sG("Sec-WebSocket-Protocol: " + subprotocol).sG("\r\n");
			}
			// An unset origin is sent as the literal text null.
			ac.sG("Origin: " + (IsNullOrEmpty(origin) ? "null" : origin)).sG("\r\n");
			// Any non-zero deflateMode offers permessage-deflate with no context takeover in both
			// directions.
			if (deflateMode != 0)
			{
				clientNoContextTakeover = true;
				serverNoContextTakeover = true;
				ac.sG("Sec-WebSocket-Extensions: permessage-deflate; server_no_context_takeover; client_no_context_takeover").sG("\r\n");
			}
		}

		/// <summary>
		/// Handles incoming bytes by state. During the handshake with cts 3 they collect in
		/// receiveBuffer. In states 1 and 2 they are parsed as frames. Any other case goes to the
		/// base.
		/// </summary>
		public override async Task SendFrameAsync(byte[] ac, bool af)
		{
			try
			{
				switch (state)
				{
					case 0:
						if (cts == 3)
						{
							receiveBuffer.C(ac);
							if (af) receiveBuffer.C(ILicenseGate.Q);
						}
						else
						{
							await base.SendFrameAsync(ac, af);
						}
						break;
					case 1:
					case 2:
						receiveBuffer.C(ac);
						int consumed = 0;
						do
						{
							// Each ParseFrame call consumes bytes from the front of receiveBuffer.
							// The loop stops when nothing is consumed or the buffer is empty, so a
							// partial frame waits for the next call.
							consumed = currentFrame.ParseFrame(receiveBuffer.T(), 0);
							receiveBuffer.d(0, consumed);
							// The frame is incomplete and has no payload yet, so parsing waits for
							// more bytes.
							if (!currentFrame.IsFinished() && !currentFrame.HasData())
							{
								break;
							}
							if (currentFrame.IsFinished() || !bufferMessage)
							{
								switch (currentFrame.GetOpcode())
								{
									case 10:
										// A pong payload is kept for SendPing's comparison.
										lastPong = currentFrame.GetFullPayload();
										OnPing(lastPong, true);
										break;
									case 9:
										byte[] ping = currentFrame.GetFullPayload();
										OnPing(ping, false);
										// A ping is answered with a pong that echoes its payload.
										await SendPacketAsync(new WebSocketFrame2(13, 10, true, ping, 0, ping.Length, -1));
										break;
									case 8:
										// State 2 means this session sent the close first, so this
										// frame is the reply; the close is reported and the
										// connection torn down.
										if (state == 2)
										{
											OnDisconnected(closeCode, closeReason);
											state = 3;
											await W(false, false);
										}
										else
										{
											state = 2;
											closeCode = 1000;
											closeReason = WebSocketFrame2.GetCloseReason(closeCode);
											byte[] closePayload = currentFrame.GetFullPayload();
											if (closePayload != null && closePayload.Length != 0)
											{
												// The first two payload bytes are the close code in
												// big-endian order. Example: 0x03 0xE9 gives 1001,
												// and any remaining bytes are the reason text.
												closeCode = (int)WebSocketFrame2.ReadBigEndian(closePayload, 0, 2);
												closeReason = ByteSlicer.cc(closePayload, 2, closePayload.Length - 2);
												if (IsNullOrEmpty(closeReason))
												{
													closeReason = WebSocketFrame2.GetCloseReason(closeCode);
												}
											}
											try
											{
												await SendPacketAsync(WebSocketFrame2.CreateCloseFrame(13, 1000, WebSocketFrame2.GetCloseReason(1000), true));
											}
											catch (Exception)
											{
											}
											finally
											{
												// Disconnect is reported and the state closed even
												// when sending the 1000 reply fails.
												OnDisconnected(closeCode, closeReason);
												state = 3;
												await W(false, false);
											}
										}
										break;
									default:
										byte[] payload = null;
										if (currentFrame.IsFinished())
										{
											payload = currentFrame.GetFullPayload();
										}
										else
										{
											payload = currentFrame.GetLastPayload();
										}
										if (deflateEnabled && currentFrame.IsCompressed())
										{
											// Compressed fragments are held until the final one,
											// then joined and inflated as one message.
											if (!currentFrame.IsFinished())
											{
												if (fragmentBuffer == null)
												{
													fragmentBuffer = new ByteBuffer();
												}
												fragmentBuffer.i(payload, 0, payload.Length);
												break;
											}
											if (fragmentBuffer != null)
											{
												fragmentBuffer.i(payload, 0, payload.Length);
												payload = fragmentBuffer.T();
												fragmentBuffer.i();
											}
											if (inflater == null) inflater = new Deflater();
											payload = DataCompressor.AppendSyncMarker(payload);
											payload = inflater.V(payload, 0, payload.Length);
											// With server_no_context_takeover the inflater is
											// discarded after each message.
											if (serverNoContextTakeover) inflater = null;
										}
										try
										{
											// Failures from the data stream are passed to s and do
											// not stop delivery to OnDataIn.
											if (dataStream != null)
											{
												dataStream.by(payload);
											}
										}
										catch (Exception ex)
										{
											s(ex);
										}
										int dataOpcode = currentFrame.GetOpcode();
										bool isFinal = currentFrame.IsFinished();
										// Empty non-final payloads are skipped; an empty final
										// payload still marks the end of the message.
										if (payload.Length != 0 || isFinal)
										{
											if (lineReader.HasDelimiter())
											{
												lineReader.Feed(payload);
												await DeliverBufferedLinesAsync();
											}
											else
											{
												await OnDataIn(dataOpcode, payload, isFinal, false);
											}
										}
										break;
								}
								// A finished message resets the frame; otherwise only the payload
								// is cleared so the next fragment continues the same message.
								if (currentFrame.IsFinished())
								{
									currentFrame.Reset();
								}
								else
								{
									currentFrame.ClearPayload();
								}
							}
						}
						while (consumed > 0 && receiveBuffer.o() > 0);
						break;
					default:
						await base.SendFrameAsync(ac, af);
						break;
				}
			}
			catch (Exception ex)
			{
				// Exceptions are wrapped as EngineException and passed to s instead of being
				// thrown to the caller.
				s(ex is EngineException ? ex : new EngineException(ex));
			}
		}

		/// <summary>
		/// Reads the stream in maxFrameSize chunks and sends it as one message. Without deflate,
		/// each chunk becomes a frame but is held back one step so the last one can be marked
		/// final. With deflate, the whole stream is buffered and sent as one compressed frame.
		/// </summary>
		public override async Task SendRequestAsync(StreamAdapter ac, bool af)
		{
			if (state != 1)
			{
				throw new EngineException(1117, "Action impossible while not connected.");
			}
			try
			{
				// Error 702 is raised when the timeout is zero and aws.aE() is false.
				if (!aws.aE() && ((ITimeoutProvider)this).o() == 0)
				{
					throw new EngineException(702, "This operation cannot be performed in a non-blocking manner.");
				}
				byte[] chunk = new byte[maxFrameSize];
				int read = -1;
				WebSocketFrame2 pending = null;
				int frameOpcode = 2;
				// Only opcode 1 sends text; 0, 2 and any other value send binary.
				switch (opcode)
				{
					case 0:
					case 2:
						frameOpcode = 2;
						break;
					case 1:
						frameOpcode = opcode;
						break;
				}
				bytesSent = 0;
				int pendingLength = 0;
				ByteBuffer compressBuffer = new ByteBuffer(65536);
				while ((read = await ac.i(chunk, 0, chunk.Length)) > 0)
				{
					if (deflateEnabled)
					{
						compressBuffer.i(chunk, 0, read);
					}
					else
					{
						if (pending != null)
						{
							pending.SetFinal(false);
							await SendPacketAsync(pending);
							bytesSent = bytesSent + pendingLength;
						}
						pending = new WebSocketFrame2(13, frameOpcode, true, chunk, 0, read, -1);
						// Example: a 300000-byte stream whose reads fill the buffer gives 131072
						// bytes (opcode 2), 131072 (opcode 0) and 37856 (opcode 0, final).
						frameOpcode = 0;
						pendingLength = read;
					}
				}
				if (deflateEnabled)
				{
					if (compressor == null) compressor = new DataCompressor();
					byte[] compressed = await compressor.CompressAsync(compressBuffer.T(), 0, compressBuffer.o(), false);
					compressed = DataCompressor.ToggleSyncMarker(compressed);
					if (clientNoContextTakeover) compressor = null;
					compressBuffer.i();
					if (compressed.Length != 0)
					{
						pending = new WebSocketFrame2(13, frameOpcode, true, compressed, 0, compressed.Length, maxFrameSize);
						pending.SetCompressed(true);
						pendingLength = compressed.Length;
					}
				}
				// An empty stream without deflate leaves nothing pending, so no frame is sent.
				if (pending != null)
				{
					pending.SetFinal(true);
					await SendPacketAsync(pending);
					bytesSent = bytesSent + pendingLength;
				}
			}
			catch (IOException ex)
			{
				throw new EngineException(305, "Cannot read from stream: " + EngineException.j(ex));
			}
			finally
			{
				try
				{
					// When af is set, ac.bt() runs afterwards, and any IOException it throws is
					// ignored.
					if (af && ac != null)
					{
						ac.bt();
					}
				}
				catch (IOException)
				{
				}
			}
		}

		public override void OnLog(int ac, string af, string ag)
		{
			if (events != null)
			{
				events.FireLog(ac, af, ag);
			}
		}

		/// <summary>
		/// Delivers each complete line with opcode 0; ReadFrame sets finished[0], which becomes
		/// OnDataIn's last argument.
		/// </summary>
		private async Task DeliverBufferedLinesAsync()
		{
			bool[] finished = new bool[1];
			byte[] line;
			while ((line = lineReader.ReadFrame(finished)) != null)
			{
				await OnDataIn(0, line, false, finished[0]);
			}
		}

		/// <summary>
		/// The flushing flag makes one caller at a time work on the queue. The method appends a
		/// copy of the given bytes, then tries to send only the head packet.
		/// </summary>
		private async Task FlushAsync(byte[] ac, int af, int ag)
		{
			while (flushing)
			{
				await xI();
			}
			try
			{
				flushing = true;
				if (ac != null && ag > 0)
				{
					sendQueue.e(ByteSlicer.q(ac, af, ag));
				}
				if (sendQueue.T() > 0)
				{
					try
					{
						byte[] packet = sendQueue.N();
						await base.SendAsync(packet, 0, packet.Length);
						sendQueue.V();
					}
					catch (EngineException ex)
					{
						// On error 135, the bytes the base already sent are cut from the head
						// packet so the rest is retried later, and ReadyToSend is rearmed; the
						// exception is still rethrown.
						if (ex.P() == 135)
						{
							int sent = base.GetBytesSent();
							if (sent > 0)
							{
								sendQueue.eq(sent);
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
		/// Returns true only when the Upgrade header contains websocket, Connection contains
		/// upgrade, and Sec-WebSocket-Accept contains the value derived from the sent key and the
		/// fixed WebSocket GUID. All comparisons ignore case.
		/// </summary>
		private bool ValidateHandshake()
		{
			FilterRule ac = HeaderCollection.Y(cwh, "Upgrade");
			if (ac == null) return false;
			string af = ac.GetText().ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if (af.IndexOf("websocket", StringComparison.Ordinal) < 0) return false;
			ac = HeaderCollection.Y(cwh, "Connection");
			if (ac == null) return false;
			af = ac.GetText().ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if (af.IndexOf("upgrade", StringComparison.Ordinal) < 0) return false;
			byte[] ag = ByteSlicer.cs(handshakeKey + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11");
			ag = ByteSlicer.h(7, ag);
			ac = HeaderCollection.Y(cwh, "Sec-WebSocket-Accept");
			if (ac == null) return false;
			af = ac.GetText().ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if (af.IndexOf(ByteSlicer.j(ag).ToLower(System.Globalization.CultureInfo.InvariantCulture), StringComparison.Ordinal) < 0) return false;
			ac = HeaderCollection.Y(cwh, "Sec-WebSocket-Protocol");
			if (ac != null)
			{
				af = ac.GetText().ToLower(System.Globalization.CultureInfo.InvariantCulture);
				// A returned subprotocol fails validation unless one was requested and the request
				// text contains it; on success the server's spelling is kept.
				if (IsNullOrEmpty(subprotocol) || subprotocol.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(af, StringComparison.Ordinal) < 0) return false;
				subprotocol = ac.GetText();
			}
			deflateEnabled = false;
			ac = HeaderCollection.Y(cwh, "Sec-WebSocket-Extensions");
			if (ac != null)
			{
				af = ac.GetText().ToLower(System.Globalization.CultureInfo.InvariantCulture);
				// Deflate is enabled only when this session offered it and the server's extensions
				// header accepts permessage-deflate.
				if (deflateMode != 0 && af.Contains("permessage-deflate"))
				{
					deflateEnabled = true;
					serverNoContextTakeover = af.Contains("server_no_context_takeover");
					clientNoContextTakeover = true;
					OnLog(1, "WebSocket permessage-deflate is enabled.", "WebSocket");
				}
			}
			return true;
		}

		private async Task SendPacketAsync(WebSocketFrame2 ac)
		{
			if (ac == null)
			{
				return;
			}
			// Queued zero-timeout data goes out before this frame, which keeps the byte order on
			// the wire.
			if (sendQueue.T() > 0)
			{
				((ITimeoutProvider)this).DR();
				while (!mQ())
				{
					await xI();
				}
				await FlushAsync(null, 0, 0);
			}
			while (sending)
			{
				await xI();
			}
			sending = true;
			try
			{
				try
				{
					await H(ac.Serialize(), 1);
				}
				catch (Exception ex)
				{
					await W(false, false);
					throw new EngineException(ex, 4001, "Error sending packet: " + EngineException.j(ex));
				}
				// Frames built with a size limit can carry extra fragments; they are sent in order
				// after the first, and a failure tears the connection down with error 4001.
				for (int index = 0; index < ac.GetFragmentCount(); index++)
				{
					try
					{
						await H(ac.GetFragment(index).Serialize(), 1);
					}
					catch (Exception ex)
					{
						await W(false, false);
						throw new EngineException(ex, 4001, "Error sending packet: " + EngineException.j(ex));
					}
				}
			}
			finally
			{
				sending = false;
			}
		}

		public void OnConnected(int ac, string af)
		{
			Va("WebSocket Connection Complete", "Info");
			if (events != null)
			{
				events.FireConnected(ac, af);
			}
		}

		public override void OnConnectionStatus(string ac, int af, string ag, string ah)
		{
			if (events != null)
			{
				events.FireConnectionStatus(ac, af, ag);
			}
		}

		protected internal async Task OnDataIn(int ac, byte[] af, bool ag, bool ah)
		{
			if (events != null)
			{
				events.FireDataIn(ac, af, ag, ah);
			}
		}

		protected internal void OnPing(byte[] ac, bool af)
		{
			if (events != null)
			{
				events.FirePing(ac, af);
			}
		}

		public void OnDisconnected(int ac, string af)
		{
			OnConnectionStatus("Websocket disconnected.", ac, af, "");
			Va("WebSocket Connection Closed: " + af, "Info");
			if (events != null)
			{
				events.FireDisconnected(ac, af);
			}
		}

		/// <summary>
		/// Ignores its arguments: state 2 reports the stored close code, any other open state
		/// reports 1001, and a closed session reports nothing.
		/// </summary>
		public override async Task DisconnectAsync(int ac, string af)
		{
			if (state == 2)
			{
				OnDisconnected(closeCode, closeReason);
			}
			else if (state != 3)
			{
				OnDisconnected(1001, WebSocketFrame2.GetCloseReason(1001));
			}
			state = 3;
		}

		public override void OnError(int ac, string af)
		{
			if (events != null)
			{
				events.FireError(ac, af);
			}
		}

		public override void OnHeader(string ac, string af)
		{
			if (events != null)
			{
				events.FireHeader(ac, af);
			}
		}

		public override async Task ReadyToSendAsync()
		{
			if (state != 1)
			{
				return;
			}
			if (sendQueue != null && sendQueue.T() > 0)
			{
				try
				{
					await FlushAsync(null, 0, 0);
				}
				catch (EngineException ex)
				{
					// Error 135 while flushing ends quietly; readyToSendPending stays set for a
					// later call.
					if (ex.P() == 135)
					{
						return;
					}
					throw ex;
				}
			}
			if (events != null && readyToSendPending)
			{
				readyToSendPending = false;
				events.FireReadyToSend();
			}
		}

		public override void OnRedirect(string ac, bool[] af)
		{
			if (events != null)
			{
				events.FireRedirect(ac, af);
			}
		}

		public override void OnSetCookie(string ac, string af, string ag, string ah, string aj, bool ak)
		{
			if (events != null)
			{
				events.FireSetCookie(ac, af, ag, ah, aj, ak);
			}
		}

		/// <summary>
		/// Treats null and zero-length strings alike.
		/// </summary>
		private static bool IsNullOrEmpty(string ac)
		{
			return ac == null || !(ac.Length > 0);
		}
	}
}
