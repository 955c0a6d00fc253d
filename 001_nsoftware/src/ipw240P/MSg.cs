/*
 * Implements a WebSocket client on top of an HTTP-style transport base class. SI adds the upgrade
 * headers to the request, and Sy(true) checks the 101 reply with ValidateHandshake. After that,
 * pj, OG and DM turn outgoing data into frames that go through SendFrame and FlushOutput. QD
 * parses incoming bytes into frames and passes ping, pong, close and data to the owner's events.
 * All of these share the connection state O and lock on xtx. When the server accepts
 * permessage-deflate, MSL compresses outgoing data into the in-memory sink MSz and eVP inflates
 * incoming data. MIJ splits received data into lines when line mode is on.
 */
using System;
using System.Globalization;
using ipw240P;
namespace ipw240P{
	/// <summary>Implements the WebSocket protocol, allowing the system to act as a client.</summary>
	/// <remarks>Implements the WebSocket protocol, as specified in RFC 6455.</remarks>
	internal sealed class MSg : MNJ {
		/// <summary>
		/// Receives every event raised here; when the parent is not an MLd it stays null and all
		/// Fire calls are skipped.
		/// </summary>
		private MLd owner = null;
		/// <summary>
		/// Connection state: 0 while the handshake runs, 1 open, 2 once a close frame has been sent
		/// or received and the close is still completing, 3 closed.
		/// </summary>
		protected internal int O = 3;
		/// <summary>
		/// 0 picks text or binary for each buffer from MIM.X, 1 forces text, 2 forces binary, and
		/// any other value is used directly as the opcode in pj.
		/// </summary>
		private int sendMode = 0;
		private string origin = "";
		private string protocols = "";
		/// <summary>
		/// Upper bound on a frame's payload; set through MaxFrameSize, and DM also uses it as its
		/// read chunk size.
		/// </summary>
		private int maxFrameSize = 131072;
		private MIM frameParser = new MIM();
		/// <summary>
		/// Holds received bytes that frameParser has not consumed yet, including bytes that arrive
		/// during the handshake.
		/// </summary>
		private euL receiveBuffer = new euL();
		/// <summary>
		/// Payload of the last pong received; R() polls it to detect the reply to its own ping.
		/// </summary>
		private byte[] pongPayload = euP.xtg;
		/// <summary>
		/// Set while SendFrame writes a frame, so concurrent callers wait instead of interleaving
		/// frame bytes.
		/// </summary>
		private bool sendingFrame = false;
		private int closeCode = 1000;
		private string closeDescription = MIM.vL(1000);
		/// <summary>
		/// -1 means no DisconnectStatusCode was set; the next close then uses 1000.
		/// </summary>
		private int disconnectCode = -1;
		private string disconnectDescription = "";
		/// <summary>
		/// Key sent in SI; ValidateHandshake derives the expected Sec-WebSocket-Accept value from
		/// it.
		/// </summary>
		private string handshakeKey = "";
		private eax dataStream = null;
		/// <summary>
		/// When true, data frames reach the dispatch step only once frameParser reports V();
		/// otherwise each parsed piece is dispatched.
		/// </summary>
		private bool bufferMessage = false;
		/// <summary>
		/// Counts application bytes of the last send and is reported by SD; with deflate it is the
		/// uncompressed length.
		/// </summary>
		private int bytesSent = 0;
		private int disconnectTimeout = 60;
		/// <summary>
		/// Encoded frames the transport has not fully written yet; FlushOutput appends to it and
		/// drains it in order.
		/// </summary>
		private euH pendingOutput = new euH();
		private bool flushingOutput = false;
		/// <summary>
		/// When positive, successive pj calls send fragments of one message of this many bytes,
		/// with messageOffset tracking progress through it.
		/// </summary>
		private int messageLength = 0;
		private int messageOffset = 0;
		/// <summary>
		/// Set on connect and when a write stops with error 135; Tv fires ReadyToSend once and
		/// clears it.
		/// </summary>
		private bool readyToSendPending = false;
		public bool wzn = false;
		private int compression = 0;
		/// <summary>
		/// True only when compression was requested and the server's Sec-WebSocket-Extensions names
		/// permessage-deflate.
		/// </summary>
		private bool deflateActive = false;
		/// <summary>
		/// Created lazily; when the matching no-context-takeover flag is set it is dropped after
		/// each message, so every message starts with fresh state.
		/// </summary>
		private eVP inflater = null;
		private MSL deflater = null;
		private bool clientNoContextTakeover = true;
		private bool serverNoContextTakeover = true;
		/// <summary>
		/// Collects compressed fragments until the final one, so a whole message is inflated in one
		/// pass.
		/// </summary>
		private euL fragmentBuffer = null;
		private MIJ lineReader = new MIJ();
		
		public MSg(object parent,  object context) : base(parent,  context) {
			if (parent is MLd) {
				owner = (MLd) parent;
			}
			Initialize();
		}
		
		/// <summary>
		/// Restores settings and per-connection state to their defaults; compression, wzn, line
		/// mode, pending output and deflate state are left unchanged.
		/// </summary>
		private void Initialize() {
			O = 3;
			sendMode = 0;
			origin = "";
			protocols = "";
			maxFrameSize = 131072;
			frameParser.b();
			receiveBuffer.g();
			sendingFrame = false;
			closeCode = 1000;
			closeDescription = MIM.vL(1000);
			disconnectCode = -1;
			disconnectDescription = "";
			handshakeKey = "";
			dataStream = null;
			bufferMessage = false;
			bytesSent = 0;
			disconnectTimeout = 60;
			messageLength = 0;
			messageOffset = 0;
			Im(1);
			vie = sc = "WS";
			sb = "WSS";
			SO(true);
		}
		
		/// <summary>
		/// While the handshake runs (O == 0) the base answer is used as is; otherwise O must also
		/// be 1, so a connection that is closing reports false.
		/// </summary>
		public override bool Wv() {
			if (O == 0) {
				return base.Wv();
			} else {
				return base.Wv() && O == 1;
			}
		}
		
		/// <summary>Establishes or closes the connection to the host.</summary>
		/// <param name="connect">Set this to true to establish the connection or false to disconnect.</param>
		public override void Sy(bool connect) {
			// Connecting runs the handshake synchronously, then reads the status code and text
			// from the status line Jt() returns.
			if (connect) {
				if (O == 1) {
					throw new euS(104, "Already connected. If you want to reconnect, close the current connection first.");
				}
				bytesSent = 0;
				O = 0;
				// Lets the first Tv after the connection opens fire ReadyToSend.
				readyToSendPending = true;
				Im(1);
				this.SL(1);
				int statusCode = eVc.rK(this.gB(Jt()));
				string statusText = gE(Jt());
				// 101 is the Switching Protocols reply; any other status leaves the connection
				// closed.
				if (statusCode == 101) {
					if (!ValidateHandshake()) {
						// A 101 reply with bad headers is treated as protocol error 1002: a close
						// frame is sent and O becomes 2, so the server's close reply completes the
						// disconnect in QD.
						statusCode = 1002;
						statusText = MIM.vL(1002);
						FireError(4003, "Invalid handshake packet.");
						this.NN("Websocket connection broken.", statusCode, statusText, "");
						SendFrame(MIM.s(13, statusCode, statusText, true));
						O = 2;
					} else {
						Y(false, (long) vG());
						this.NN("Websocket connection complete.", 0, "OK", "");
						c(0, "OK");
						O = 1;
						// Parses frame bytes that QD stashed in receiveBuffer while the handshake
						// was still running.
						QD(euP.xtg, false);
						Of(true);
						Tv();
					}
				} else {
					O = 3;
					this.NN("Websocket connection broken.", statusCode, statusText, "");
				}
			} else {
				// Closing does nothing when a close is already under way or done.
				if (O == 3 || O == 2) return;
				try {
					// A handshake still in progress must finish before a close frame can be sent.
					while (O == 0) {
						this.TQ();
					}
					int previousTimeout;
					bool restoreTimeout;
					if (O == 1) {
						O = 2;
						// DisconnectStatusCode/Description apply to one close only and are cleared
						// afterwards; with neither set, code 1000 and MIM.vL(1000) are sent.
						closeCode = disconnectCode > -1 ? disconnectCode : 1000;
						closeDescription = IsEmpty(disconnectDescription) ? MIM.vL(closeCode) : disconnectDescription;
						disconnectCode = -1;
						disconnectDescription = "";
						try {
							SendFrame(MIM.s(13, closeCode, closeDescription, true));
						} catch ( euS error ) {
							throw new euS(4002,error.X());
						}
					}
					previousTimeout = ((MQM) this).b();
					// The disconnect timeout is applied only when b() reports zero, and the
					// previous value is restored through Wp in the finally block.
					restoreTimeout = (previousTimeout == 0) && disconnectTimeout > 0;
					if (restoreTimeout) {
						Wp(disconnectTimeout);
						((MQM) this).e();
					}
					try {
						// Pumps TQ until QD handles the server's close frame and sets O to 3, or
						// until the transport drops.
						while (base.Wv() && O == 2) {
							this.TQ();
							gf();
						}
					} finally {
						if (restoreTimeout) {
							Wp(previousTimeout);
						}
					}
				} finally {
					// O ends at 3 even when sending the close frame or waiting for the reply
					// throws.
					O = 3;
				}
			}
		}
		
		/// <summary>How outgoing data is treated.</summary>
		public int h() {
			return sendMode;
		}

        public void R(int state) {
            sendMode = state;
        }

		/// <summary>Compression setting; a non-zero value requests permessage-deflate.</summary>
		public int i() {
			return compression;
		}

        public void m(int value) {
            compression = value;
        }

		/// <summary>Sends data to the server as WebSocket frames.</summary>
        /// <remarks>When MessageLength is set, the data is sent as fragments of that message.
        /// A ReadyToSend event may fire once queued data has been written.</remarks>
		public override void pj(byte[] data,  int offset,  int length) {
			// Null or empty input sends nothing and leaves bytesSent unchanged.
			if (data == null || data.Length == 0) return;
			if (!(O == 1)) {
				throw new euS(1117, "Action impossible while not connected.");
			}
			lock (xtx) {
				int opcode = 2;
				switch (sendMode) {
					case 0:
						if (MIM.X(data, offset, length)) {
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
						opcode = sendMode;
						break;
				}
				bytesSent = 0;
				// When b() is positive the whole buffer goes to one MIM, whose child frames
				// SendFrame writes; otherwise frames are queued through FlushOutput so a partial
				// write keeps its tail.
				if (((MQM) this).b() > 0) {
					if (deflateActive) {
						if (deflater == null) deflater = new MSL();
						data = deflater.R(data,  offset,  length, false);
						data = MSL.b(data);
						if (clientNoContextTakeover) deflater = null;
						offset = 0;
						length = data.Length;
					}
					MIM frame = new MIM(13, opcode, true, data,  offset,  length, maxFrameSize);
					frame.vf(deflateActive);
					SendFrame(frame);
					bytesSent = length;
				} else {
					// Drains earlier queued output first so the new frames cannot overtake it.
					FlushOutput(null,  0, 0);
					do {
						// For example, 300000 bytes with maxFrameSize 131072 give chunks of
						// 131072, 131072 and 37856; with messageLength 100 and messageOffset 40,
						// the chunk is cut to 60.
						int chunk = System.Math.Min(length, maxFrameSize);
						if (messageLength > 0) {
							int remaining = messageLength - messageOffset;
							if (remaining < chunk) {
								chunk = remaining;
							}
						}
						MIM frame = null;
						if (deflateActive) {
							if (deflater == null) deflater = new MSL();
							byte[] compressed = deflater.R(data,  bytesSent + offset,  chunk, false);
							compressed = MSL.b(compressed);
							if (clientNoContextTakeover) deflater = null;
							// Only the first fragment of a message carries the text or binary
							// opcode; later ones use continuation opcode 0.
							frame = new MIM(13, messageOffset > 0 ? 0 : opcode, true, compressed, 0, compressed.Length, -1);
							frame.vf(true);
						} else {
							frame = new MIM(13, messageOffset > 0 ? 0 : opcode, true, data, bytesSent + offset,  chunk, -1);
						}
						bytesSent += chunk;
						length -=  chunk;
						// With messageLength 1000 and pj calls of 400, 400 and 200 bytes,
						// messageOffset goes 400, 800, 1000; only the last frame gets va(true),
						// and the offset wraps to 0 for the next message.
						if (messageLength > 0) {
							frame.va(false);
							messageOffset += chunk;
							if (messageOffset >= messageLength) {
								messageOffset %= messageLength;
								frame.va(true);
							}
						}
						byte[] encoded = frame.Y();
						FlushOutput(encoded,  0,  encoded.Length);
					} while (length > 0);
					Tv();
				}
			}
		}
		
		/// <summary>The origin sent to the server.</summary>
		public string P() {
			return origin;
		}
		
		public void V(string value) {
			origin = value;
		}
		
		/// <summary>Enables or disables delivery of received data line by line.</summary>
		public void s(bool enabled) {
			// Changing the mode runs DeliverLines at once; after turning the mode off, MIJ.A hands
			// back any buffered bytes as one piece.
			if (enabled != n()) {
				lineReader.k(enabled);
				this.DeliverLines();
			}
		}

		public bool n() {
			return lineReader.P();
		}

		/// <summary>The available protocols to use over this connection.</summary>
		public string J() {
			return protocols;
		}
		
		public void i(string value) {
			protocols = value;
		}
		
		public override int SD() {
			return bytesSent;
		}
		
		public void n(bool enabled) {
			s(enabled);
		}
		
		/// <summary>
		/// Reconnects to the URL returned by TD().
		/// </summary>
		public override void WC() {
			c(TD());
		}
		
		/// <summary>Establishes a WebSocket connection to the specified URL.</summary>
		/// <remarks>Upon successful completion, the Connected event will fire.</remarks>
		public void c(string url) {
			this.QH("Connecting to: " + url, "Info");
			this.WS(url);
			this.Sy(true);
		}
		
		public override void SM() {
			this.Sy(false);
		}
		
		public override void OG(string text) {
			if (IsEmpty(text)) return;
			if (!(O == 1)) {
				throw new euS(1117, "Action impossible while not connected.");
			}
			bytesSent = 0;
			byte[] data = euT.JN(text);
			int length = data.Length;
			if (deflateActive) {
				if (deflater == null) deflater = new MSL();
				data = deflater.R(data,  0,  data.Length, false);
				data = MSL.b(data);
				if (clientNoContextTakeover) deflater = null;
			}
			MIM frame = new MIM(13, 1, true, data, 0,  data.Length, maxFrameSize);
			frame.vf(deflateActive);
			SendFrame(frame);
			bytesSent = length;
		}
		
		public override void OH(byte[] data) {
			pj(data, 0,  data.Length);
		}
		
		/// <summary>
		///  Sets the stream that receives incoming data.
		/// </summary>
		public override void OK(eax stream) {
			dataStream = stream;
		}
		
		/// <summary>
		/// Sends a ping with a 4-byte payload from MJo.kX and blocks, pumping TQ, until euL.X
		/// matches the stored pong payload; it throws if the connection drops first.
		/// </summary>
		public void R() {
			if (!(O == 1)) {
				throw new euS(1117, "Action impossible while not connected.");
			}
			byte[] payload = MJo.kX(4);
			pongPayload = euP.xtg;
			SendFrame(new MIM(13, 9, true, payload, 0, 4, -1));
			while (true) {
				if (euL.X(pongPayload, payload)) return;
				if (!Wv()) throw new euS(1117, "The connection is disconnected.");
				this.TQ();
			}
		}

        /// <summary>Restores the default settings.</summary>
        public override void TC()
        {
            base.TC();
            this.Initialize();
        }

		/// <summary>
		/// Each branch returns the current value when setting.h() is true, otherwise stores the new
		/// value and returns an empty string; StatusLine, TransferredData and URL ignore writes,
		/// and unknown names go to the base class.
		/// </summary>
		protected internal override string WB(euk setting) {
			if (setting.P("StatusLine")) {
				if (setting.h()) return Jt();
			} else if (setting.P("TransferredData")) {
				if (setting.h()) return euT.Jk(JZ());
			} else if (setting.P("MaxFrameSize")) {
				if (setting.h()) return maxFrameSize.ToString() ;
				maxFrameSize = setting.P();
			} else if (setting.P("DisconnectStatusCode")) {
				if (setting.h()) return disconnectCode.ToString() ;
				disconnectCode = setting.P();
			} else if (setting.P("DisconnectStatusDescription")) {
				if (setting.h()) return disconnectDescription;
				disconnectDescription = setting.R();
			} else if (setting.P("BufferMessage")) {
				if (setting.h()) return bufferMessage.ToString() ;
				bufferMessage = setting.J();
			} else if (setting.P("URL")) {
				if (setting.h()) return TD() ?? "";
			} else if (setting.P("DisconnectTimeout")) {
				if (setting.h()) {
					return disconnectTimeout.ToString() ;
				}
				disconnectTimeout = setting.P();
			} else if (setting.P("MessageLength")) {
				if (setting.h()) {
					return messageLength.ToString() ;
				}
				messageLength = setting.P();
				// A new MessageLength starts a fresh fragmented message.
				messageOffset = 0;
			} else if (setting.P("MaxLineLength")) {
				if (setting.h()) {
					return lineReader.O.ToString() ;
				}
				lineReader.O = setting.P();
			} else if (setting.P("AcceptData")) {
				if (setting.h()) {
					return vO().ToString() ;
				}
				Of(setting.J());
			} else {
				return base.WB(setting);
			}
			return "";
		}
		
		protected internal override void WS() {
			base.WS();
		}
		
		/// <summary>
		/// Adds the RFC 6455 upgrade headers; wzn adds Keep-Alive to Connection, and an empty
		/// origin is sent as "null".
		/// </summary>
		protected internal override void SI(eaT request) {
			request.aj("Upgrade: websocket").aj("\r\n");
			if (wzn) {
				request.aj("Connection: Upgrade,Keep-Alive").aj("\r\n");
			} else {
				request.aj("Connection: Upgrade").aj("\r\n");
			}
			handshakeKey = euT.u(MJo.kX(16));
			request.aj("Sec-WebSocket-Key: " + handshakeKey).aj("\r\n");
			request.aj("Sec-WebSocket-Version: " + 13.ToString()).aj("\r\n");
			if (!IsEmpty(protocols)) {
				request.aj("Sec-WebSocket-Protocol: " + protocols).aj("\r\n");
			}
			request.aj("Origin: " + (IsEmpty(origin) ? "null" : origin)).aj("\r\n");
			// The request always asks for both no-context-takeover options, so both flags are
			// reset to true before the server replies.
			if (compression != 0) {
				clientNoContextTakeover = true;
				serverNoContextTakeover = true;
				request.aj("Sec-WebSocket-Extensions: permessage-deflate; server_no_context_takeover; client_no_context_takeover").aj("\r\n");
			}
		}
		
		/// <summary>
		/// In states 1 and 2 the incoming bytes are parsed as frames; during the handshake, and in
		/// other states, the bytes go to the base HTTP handling.
		/// </summary>
		public override void QD(byte[] data,  bool endOfData) {
			try {
				int consumed = 0;
				switch (O) {
					case 1:
					case 2:
						receiveBuffer.u(data);
						consumed = 0;
						do {
							// frameParser.J returns how many bytes it consumed, and those bytes
							// are removed from the front of receiveBuffer.
							consumed = frameParser.J(receiveBuffer.Y(),  0);
							receiveBuffer.g(0, consumed);
							// When the parser reports neither V() nor w(), no complete piece is
							// ready and the loop waits for more bytes.
							if (!frameParser.V() && !frameParser.w()) {
								break;
							}
							if (frameParser.V() || !bufferMessage) {
								switch (frameParser.m()) {
									case 10:
										pongPayload = frameParser.P();
										V(pongPayload, true);
										break;
									// A ping is answered with a pong carrying the same payload,
									// after the Ping event fires with isPong false.
									case 9:
										byte[] pingPayload = frameParser.P();
										V(pingPayload, false);
										SendFrame(new MIM(13, 10, true, pingPayload, 0,  pingPayload.Length, -1));
										break;
									case 8:
										// In state 2 the close frame is the reply to our own
										// close, so the stored close code is reported.
										if (O == 2) {
											R(closeCode, closeDescription);
											O = 3;
											this.q(false, false);
										} else {
											// A server-initiated close takes its code from the
											// first two payload bytes and its text from the rest,
											// falling back to MIM.vL(code); the 1000 reply is best
											// effort, and Disconnected fires even if the reply
											// fails.
											O = 2;
											closeCode = 1000;
											closeDescription = MIM.vL(closeCode);
											byte[] closePayload = frameParser.P();
											if (closePayload != null && closePayload.Length!=0) {
												closeCode = (int) MIM.V(closePayload, 0, 2);
												closeDescription = euT.Sj(closePayload, 2, closePayload.Length - 2);
												if (IsEmpty(closeDescription)) {
													closeDescription = MIM.vL(closeCode);
												}
											}
											try {
												try {
													SendFrame(MIM.s(13, 1000, MIM.vL(1000), true));
												} catch ( System.Exception ) {										
												}
											} finally {
												R(closeCode, closeDescription);
												O = 3;
												this.q(false, false);
											}
										}
										break;
									default:
										byte[] payload = null;
										if (frameParser.V()) {
											payload = frameParser.P();
										} else {
											payload = frameParser.t();
										}
										// Compressed non-final fragments are only collected; the
										// final fragment joins them, gets the deflate tail
										// re-appended by MSL.X, and is inflated.
										if (deflateActive && frameParser.X()) {
											if (!frameParser.V()) {
												if (fragmentBuffer == null)  {
													fragmentBuffer = new euL();
												}
												fragmentBuffer.V(payload,  0,  payload.Length);
												break;
											} else {
												if (fragmentBuffer != null) {
													fragmentBuffer.V(payload,  0,  payload.Length);
													payload = fragmentBuffer.Y();
													fragmentBuffer.g();
												}
												if (inflater == null) inflater = new eVP();
												payload = MSL.X(payload);
												payload = inflater.Y(payload,  0,  payload.Length);
												if (serverNoContextTakeover) inflater = null;
											}
										}
										// Errors from the user's data stream are reported through
										// Sp and do not stop frame processing.
										try {
											if (dataStream != null) {
												dataStream.xj(payload);
											}
										} catch (System.Exception streamError) {
											Sp(streamError);
										}
										int opcode = frameParser.m();
										bool isFinal = frameParser.V();
										// Empty non-final pieces are skipped; a final piece always
										// fires DataIn or feeds the line reader, even when empty.
										if ((payload.Length != 0) | isFinal) {
											if (lineReader.P()) {
												lineReader.V(payload);
												this.DeliverLines();
											} else {
												s(opcode, payload, isFinal, false);
											}
		
										}
										break;
								}
								// After a final frame the parser is reset for a new message;
								// otherwise J() keeps its message context for the next fragment.
								if (frameParser.V()) {
									frameParser.b();
								} else {
									frameParser.J();
								}
							}
						} while (consumed > 0 && receiveBuffer.m() > 0);
						break;
					case 0:
						// While base.L is 3 during the handshake, bytes are kept in receiveBuffer
						// so that Sy(true) can parse them after the connection opens.
						if (base.L == 3) {
							receiveBuffer.u(data);
							if (endOfData) receiveBuffer.u(euP.xtk);
						} else {
							base.QD(data, endOfData);
						}
						break;
					default:
						base.QD(data, endOfData);
						break;
				}
			} catch (System.Exception error) {
				// Any failure is reported through Sp as an euS instead of being thrown to the
				// transport.
				Sp(error is euS ? (euS) error : new euS(error));
			}
		}
		
		/// <summary>Sends the contents of a stream as a WebSocket message.</summary>
		/// <remarks>The stream is closed afterwards when requested.</remarks>
		public override void DM(eax source,  bool closeStream) {
			// Requires an open connection; when vnv.t() is false and b() is zero the call throws
			// 702.
			if (!(O == 1)) {
				throw new euS(1117, "Action impossible while not connected.");
			}
			try {
				try {
					if (!vnv.t() && ((MQM) this).b() == 0) {
						throw new euS(702, "This operation cannot be performed in a non-blocking manner.");
					}
					byte[] chunk = new byte[maxFrameSize];
					int read = -1;
					MIM frame = null;
					int opcode = 2;
					// Modes 0 and 2 send binary and mode 1 sends text; any other mode also stays
					// at the initial 2.
					switch (sendMode) {
						case 0:
						case 2:
							opcode = 2;
							break;
						case 1:
							opcode = sendMode;
							break;
					}
					bytesSent = 0;
					int frameLength = 0;
					euL collected = new euL(65536);
					while ((read = source.Br(chunk,  0,  chunk.Length)) > 0) {
						lock (xtx) {
							if (deflateActive) {
								collected.V(chunk,  0,  read);
							} else {
								// Without deflate each frame is sent only after the next read
								// returns data, so the last frame can be marked with va(true) once
								// the stream ends.
								if (frame != null) {
									frame.va(false);
									SendFrame(frame);
									bytesSent +=  frameLength;
									frame = null;
								}
								frame = new MIM(13, opcode, true, chunk,  0,  read, -1);
								opcode = 0;
								frameLength = read;
							}
						}
					}
					// With deflate the whole stream is collected first and sent as one compressed
					// message.
					if (deflateActive) {
						if (deflater == null) deflater = new MSL();
						byte[] compressed = deflater.R(collected.Y(),  0,  collected.m(), false);
						compressed = MSL.b(compressed);
						if (clientNoContextTakeover) deflater = null;
						collected.g();
						if (compressed.Length != 0) {
							frame = new MIM(13, opcode, true, compressed,  0,  compressed.Length, maxFrameSize);
							frame.vf(true);
							frameLength = compressed.Length;
						}
					}
					if (frame != null) {
						frame.va(true);
						SendFrame(frame);
						bytesSent +=  frameLength;
					}
				} catch ( System.IO.IOException readError ) {
					throw new euS(305, "Cannot read from stream: " + euS.R(readError));
				}
			} finally {
				try {
					// The source is closed only when requested, and IOExceptions from closing are
					// ignored.
					if (closeStream && source != null) source.WL();
				} catch ( System.IO.IOException ) {
				}
			}
		}
		
		public override void BS(int level,  string message,  string logType) {
			if (owner != null) {
				owner.FireLog(level, message, logType);
			}
		}
		
		/// <summary>
		/// Fires DataIn once per piece MIJ returns, with isEOL true when the piece ended at the
		/// line terminator.
		/// </summary>
		private void DeliverLines() {
			bool[] lineFound = new bool[1];
			while (true) {
				byte[] line = lineReader.A(lineFound);
				if (line == null) return;
				s(0,  line, false, lineFound[0]);
			}
		}
		
		/// <summary>
		/// Serialized by flushingOutput: it appends the new bytes and tries to write all of
		/// pendingOutput; on error 135 it drops only the bytes base.SD() reports as written and
		/// sets readyToSendPending, and every error is rethrown.
		/// </summary>
		private void FlushOutput(byte[] data,  int offset,  int length) {
			lock (xtx) {
				while (flushingOutput) {
					this.TQ();
				}
				try {
					flushingOutput = true;
					if (data != null && length > 0) {
						pendingOutput.aM(euT.V(data, offset, length));
					}
					if (pendingOutput.vO() > 0) {
						try {
							byte[] pending = pendingOutput.vW();
							base.pj(pending, 0, pending.Length);
							pendingOutput.vS();
						} catch ( euS error ) {
							if (error.b() == 135) {
								int written = base.SD();
								if (written > 0) {
									pendingOutput.fp(written);
								}
								readyToSendPending = true;
							}
							throw error;
						}
					}
				} finally {
					flushingOutput = false;
				}
			}
		}
		
		/// <summary>
		/// Header checks are case-insensitive substring matches, so "keep-alive, Upgrade" satisfies
		/// the Connection check.
		/// </summary>
		private bool ValidateHandshake() {
			MBS header = MWg.m(viu, "Upgrade");
			if (header == null) return false;
			string value = header.X().ToLower(CultureInfo.InvariantCulture);
			if (value.IndexOf("websocket", StringComparison.Ordinal) < 0) return false;
			header = MWg.m(viu, "Connection");
			if (header == null) return false;
			value = header.X().ToLower(CultureInfo.InvariantCulture);
			if (value.IndexOf("upgrade", StringComparison.Ordinal) < 0) return false;
			// The expected accept value is the key joined with the RFC 6455 GUID, passed through
			// euT.P and encoded with euT.u.
			byte[] expected = euT.JL(handshakeKey + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11");
			expected = euT.P(7, expected);
			header = MWg.m(viu, "Sec-WebSocket-Accept");
			if (header == null) return false;
			value = header.X().ToLower(CultureInfo.InvariantCulture);
			if (value.IndexOf(euT.u(expected).ToLower(CultureInfo.InvariantCulture), StringComparison.Ordinal) < 0) return false;
			header = MWg.m(viu, "Sec-WebSocket-Protocol");
			if (header != null) {
				value = header.X().ToLower(CultureInfo.InvariantCulture);
				// A server protocol must appear in the requested list and then replaces it; for
				// example, request "chat, superchat" with reply "chat" leaves protocols as "chat",
				// and any reply when none was requested fails.
				if (IsEmpty(protocols) || protocols.ToLower(CultureInfo.InvariantCulture).IndexOf(value, StringComparison.Ordinal) < 0) return false;
				protocols = header.X();
			}
			// Deflate is reset for every handshake and turns on only when it was requested and the
			// server named permessage-deflate.
			deflateActive = false;
			header = MWg.m(viu, "Sec-WebSocket-Extensions");
			if (header != null) {
				value = header.X().ToLower(CultureInfo.InvariantCulture);
				if (compression != 0 && value.Contains("permessage-deflate")) {
					deflateActive = true;
					serverNoContextTakeover = value.Contains("server_no_context_takeover");
					clientNoContextTakeover = true;
					this.BS(1, "WebSocket permessage-deflate is enabled.", "WebSocket");
				}
			}
			return true;
		}
		
		/// <summary>
		/// Writes the head frame from frame.Y() and then each child frame from vI, after draining
		/// queued output; a write failure drops the connection and throws 4001.
		/// </summary>
		private void SendFrame(MIM frame) {
			if (frame == null) return;
			if (pendingOutput.vO() > 0) {
				((MQM) this).e();
				// Loops on TQ until vH() returns true before queued bytes are flushed.
				while (!vH()) {
					this.TQ();
				}
				FlushOutput(null,  0, 0);
			}
			while (sendingFrame) {
				this.TQ();
			}
			lock (xtx) {
				sendingFrame = true;
			}
			try {
				lock (xtx) {
					try {
						Dj(frame.Y(),  1);
					} catch (System.Exception error) {
						this.q(false, false);
						string message = "Error sending packet: " + euS.R(error);
						throw new euS(error, 4001, message);
					}
				}
				for (int index=0;index<frame.k();index++) {
					lock (xtx) {
						try {
							Dj(frame.vI(index).Y(),  1);
						} catch (System.Exception error) {
							this.q(false, false);
							string message = "Error sending packet: " + euS.R(error);
							throw new euS(error, 4001, message);
						}
					}
				}
			} finally {
				sendingFrame = false;
			}
		}
		
		/// <summary>Raises the Connected event once a WebSocket connection is completed successfully.</summary>
		public void c(int statusCode,  string description) {
			this.QH("WebSocket Connection Complete", "Info");
			if (owner != null) {
				owner.FireConnected(statusCode, description);
			}
		}
		
		/// <summary>
		///  Raises the ConnectionStatus event.
		/// </summary>
		public override void NN(string eventName,  int statusCode,  string description,  string extra) {
			if (owner != null) {
				owner.FireConnectionStatus(eventName, statusCode, description);
			}
		}
		
		protected internal void s(int dataFormat,  byte[] text,  bool isFinal,  bool isEOL) {
			if (owner != null) {
				owner.FireDataIn(dataFormat, text, isFinal, isEOL);
			}
		}
		
		protected internal void V(byte[] payload,  bool isPong) {
			if (owner != null) {
				owner.FirePing(payload, isPong);
			}
		}
		
		public void R(int statusCode,  string description) {
			this.NN("Websocket disconnected.", statusCode, description, "");
			this.QH("WebSocket Connection Closed: " + description, "Info");
			if (owner != null) {
				owner.FireDisconnected(statusCode, description);
			}
		}
		
		/// <summary>
		/// Reports a disconnect not already handled by QD: the stored close code in state 2, or
		/// 1001 if the connection was still connecting or open; nothing fires when O is already 3.
		/// </summary>
		public override void QQ(int statusCode,  string description) {
			if (O == 2) {
				R(closeCode, closeDescription);
			} else if (!(O == 3)) {
				R(1001, MIM.vL(1001));
			}
			O = 3;
		}
		
		public override void FireError(int errorCode,  string description) {
			if (owner != null) {
				owner.FireError(errorCode, description);
			}
		}

        public override void Qp(string Field, string Value)
        {
            if (owner != null)
            {
                owner.FireHeader(Field, Value);
            }
        }

        /// <summary>
        /// Runs only when the connection is open; if flushing stops again with error 135 it returns
        /// early, so ReadyToSend stays pending for a later call.
        /// </summary>
        public override void Tv() {
			if (O != 1) return;
			lock (xtx) {
				if (pendingOutput != null && pendingOutput.vO() > 0) {
					try {
						FlushOutput(null,  0, 0);
					} catch (euS error) {
						if (error.b() == 135) {
							return;
						}
						throw error;
					}
				}
			}
			if (owner != null && readyToSendPending) {
				readyToSendPending = false;
				owner.FireReadyToSend();
			}
		}
		
		public override void QE(string location,  bool[] accept) {
			if (owner != null) {
				owner.FireRedirect(location, accept);
			}
		}

        public override void jM(string url, string field, string value, string cookiePath, string expiration, bool secure)
        {
			if (owner != null) {
				owner.FireSetCookie(url, field, value, cookiePath, expiration, secure);
			}
		}
		
		private static bool IsEmpty(string value) {
			return value == null || !(value.Length > 0);
		}
	}
	/// <summary>
	/// Wraps the eVB compressor around an MSz sink; R feeds one buffer, either finishes the stream
	/// or calls SO, and returns only the bytes produced by that call, turning failures into euS
	/// code 0.
	/// </summary>
	internal sealed class MSL {
		private MSz output = null;
		private eVB compressor = null;
		
		public MSL() {
			output = new MSz();
			compressor = new eVB((eax) output);
		}
		
		public byte[] R(byte[] data,  int offset,  int length,  bool finish) {
			try {
				compressor.pM(data,  offset,  length);
				if (finish) {
					compressor.WL();
				} else {
					compressor.SO();
				}
				return output.i();
			} catch (System.Exception error) {
				throw new euS(0, "Failed to compress the data: " + euS.R(error));
			}
		}
		
		/// <summary>
		/// Strips the four-byte tail when the output ends with it, so 10 bytes become 6; otherwise
		/// it appends one zero byte, and null or empty input is returned unchanged.
		/// </summary>
		public static byte[] b(byte[] data) {
			if (data == null || data.Length == 0) return data;
			if (euL.R(data,  syncFlushTail)) {
				data = euT.V(data,  0, data.Length - 4);
				return data;
			} else {
				byte[] result = new byte[data.Length + 1];
				Buffer.BlockCopy(data, 0, result, 0, data.Length);
				result[data.Length] = 0;
				return result;
			}
		}
		
		/// <summary>
		/// Re-appends the tail unless the data already ends with it, so that the inflater sees a
		/// complete flushed block.
		/// </summary>
		public static byte[] X(byte[] data) {
			if (data != null && !euL.R(data,  syncFlushTail)) {
				byte[] result = new byte[data.Length + 4];
				Buffer.BlockCopy(data, 0, result, 0, data.Length);
				Buffer.BlockCopy(syncFlushTail, 0, result, data.Length, 4);
				return result;
			}
			return data;
		}
		
		/// <summary>
		/// The four-byte tail that permessage-deflate removes from each compressed message and the
		/// receiver adds back before inflating.
		/// </summary>
		private static byte[] syncFlushTail = new byte[] { 0, 0, 255, 255 };
	}
	/// <summary>
	/// In-memory sink for the compressor; writes after WL throw IOException, and i() hands back and
	/// clears everything collected so far.
	/// </summary>
	internal sealed class MSz : eax {
		
		public override void pM(byte[] data,  int offset,  int length) {
			if (closed) {
				throw new System.IO.IOException("Output stream was already closed.");
			}
			buffer.V(data, offset, length);
		}
		
		public override void WL() {
			closed = true;
		}
		
		public byte[] i() {
			byte[] data = buffer.Y();
			buffer.g();
			return data;
		}
		private euL buffer = new euL();
		private bool closed = false;
	}
	internal sealed class MIJ {
		public bool P() {
			return b.Length != 0;
		}
		
		public void k(bool enabled) {
			if (enabled) {
				b = euP.xtk;
			} else {
				b = euP.xtg;
			}
		}
		
		public void V(byte[] data) {
			this.buffer.u(data);
		}
		
		/// <summary>
		/// With O 2048 and 5000 unterminated bytes, it returns two 2048-byte pieces with lineFound
		/// false and then null, keeping the last 904 bytes until a terminator arrives.
		/// </summary>
		public byte[] A(bool[] lineFound) {
			lineFound[0] = false;
			if (this.buffer.m() - position == 0) {
				if (position > 0) {
					this.buffer.g();
					position = 0;
				}
				return null;
			}
			if (b.Length == 0) {
				byte[] rest = this.buffer.AA(position);
				this.buffer.g();
				position = 0;
				return rest;
			}
			// When fewer than O bytes remain, the rest is searched for a terminator; otherwise
			// only the next O bytes are searched, and an unterminated window is cut off as a
			// piece.
			int limit = position + O;
			if (limit > this.buffer.m()) {
				int eol = this.buffer.e(this.b, position);
				if (eol < 0) {
					if (position > 0) {
						this.buffer.g(0, position);
						position = 0;
					}
					return null;
				}
				lineFound[0] = true;
				byte[] line = euT.V(this.buffer.V(), position, eol - position);
				position = eol + this.b.Length;
				return line;
		
			}
			int found = this.buffer.n(this.b, position, limit);
			if (found < 0) {
				byte[] chunk = euT.V(this.buffer.V(), position, O);
				position += O;
				return chunk;
			}
			lineFound[0] = true;
			byte[] segment = euT.V(this.buffer.V(), position, found - position);
			position = found + this.b.Length;
			return segment;
		}
		/// <summary>
		/// Line terminator; an empty array means line mode is off, and k(true) sets it to euP.xtk.
		/// </summary>
		public byte[] b = euP.xtg;
		/// <summary>
		/// Longest piece returned without a terminator; set through the MaxLineLength setting.
		/// </summary>
		public int O = 2048;
		private euL buffer = new euL();
		/// <summary>
		/// Read offset into buffer; consumed bytes are removed only once the reader runs out of
		/// data.
		/// </summary>
		private int position = 0;
	}
}
