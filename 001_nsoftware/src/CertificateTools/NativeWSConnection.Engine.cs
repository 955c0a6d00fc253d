using System;
using System.Net.Sockets;
using System.Text;

namespace CertificateTools {
	// The engine side of one WebSocket server connection (WebSocketClient2 creates one per accepted socket; written from
	// the engine's calls): it reads the client's opening request and answers 101 with Sec-WebSocket-Accept, or refuses
	// it, then exchanges RFC 6455 frames (unmasked from this side), reporting to the server under its connection id.
	internal partial class NativeWSConnection : SslConnection {
		private const int StateHandshake = 0, StateOpen = 1, StateClosing = 2, StateClosed = 3;
		private readonly WebSocketClient2 wsServer;
		private int state;
		private byte[] pending = ByteConstants.Empty;
		private WebSocketFrame frame = new WebSocketFrame();
		private int maxFrameSize = WebSocketFrame.DefaultBufferSize;
		private int messageLength;
		private bool bufferMessage;
		private int closeCode = -1;
		private string closeReason = "";
		private string lineData = "";

		internal NativeWSConnection(WebSocketClient2 server, Socket socket, object syncRoot, string connectionId) : base(server, socket, syncRoot, connectionId) {
			wsServer = server;
			if (socket != null) {
				remoteHost = ThreadWaiter.GetRemoteAddress(socket);
				remotePort = ThreadWaiter.GetRemotePort(socket);
				localAddress = ThreadWaiter.GetSocketAddress(socket);
			}
		}

		// Takes the server's settings before the connection starts.
		public void Prepare() {
			maxFrameSize = wsServer.GetMaxFrameSize();
			bufferMessage = wsServer.GetBufferMessage();
			timeout = wsServer.GetDefaultTimeout();
			state = StateHandshake;
		}

		public int GetMessageLength() { return messageLength; }
		public void SetMessageLength(int value) { messageLength = value; }

		// Line mode: text data is delivered a line at a time.
		public void SetFlag(bool value) { lineMode = value; }

		public void SetOption(string text) { SendMessage(WebSocketFrame.OpcodeText, StringUtil.Utf8Encode(text)); }
		public void SetString(string fileName) { SendMessage(WebSocketFrame.OpcodeBinary, System.IO.File.ReadAllBytes(fileName)); }

		// Ping; the pong comes back as a Ping event with response true.
		public void Release() {
			byte[] payload = CryptoFacade.GetRandomBytes(4);
			SendFrame(new WebSocketFrame(WebSocketFrame.ProtocolVersion13, WebSocketFrame.OpcodePing, false, payload, 0, 4, -1));
		}

		// Starts the closing handshake (-1 and "" take 1000 and its reason); without an open WebSocket the socket is closed.
		public void CloseWithStatus(int code, string description, bool send) {
			if (state != StateOpen) {
				ConnectInternal(false, false);
				return;
			}
			state = StateClosing;
			closeCode = code > -1 ? code : WebSocketFrame.CloseNormal;
			closeReason = StringUtil.IsNullOrEmpty(description) ? WebSocketFrame.GetCloseReason(closeCode) : description;
			if (send) SendFrame(WebSocketFrame.CreateCloseFrame(WebSocketFrame.ProtocolVersion13, closeCode, closeReason, false));
			if (!send || !wsServer.GetWaitForCloseResponse()) ConnectInternal(false, false);
		}

		public void SendMessage(int opcode, byte[] data) {
			if (state != StateOpen) throw new NativeException(WebSocketClient2.InvalidConnectionCode, "WebSocket connection is not open.");
			SendFrame(new WebSocketFrame(WebSocketFrame.ProtocolVersion13, opcode, false, data, 0, data.Length, maxFrameSize));
			bytesSent += data.Length;
		}

		private void SendFrame(WebSocketFrame f) {
			lock (GetLock()) {
				SendBytesInternal(f.ToBytes());
				for (int i = 0; i < f.GetSubFrameCount(); i++) SendBytesInternal(f.GetSubFrame(i).ToBytes());
			}
		}

		// ---- socket events ----
		public override void FireConnected(int code, string description) {
			if (code != 0) base.FireConnected(code, description);
		}

		public override void FireReadyToSend() {
			if (state == StateOpen) wsServer.OnReadyToSend(connectionId);
		}

		public override void FireError(int code, string description) {
			wsServer.OnError(connectionId, code, description);
		}

		public override void FireDisconnected(int code, string description) {
			int previous = state;
			state = StateClosed;
			connected = false;
			if (previous == StateOpen || previous == StateClosing)
				wsServer.OnDisconnected(connectionId, closeCode < 0 ? WebSocketFrame.CloseAbnormal : closeCode, closeCode < 0 ? WebSocketFrame.GetCloseReason(WebSocketFrame.CloseAbnormal) : closeReason);
			else base.FireDisconnected(code, description);
		}

		public override void FireDataIn(byte[] data, bool endOfLine) {
			if (state == StateClosed) return;
			byte[] all = new byte[pending.Length + data.Length];
			Buffer.BlockCopy(pending, 0, all, 0, pending.Length);
			Buffer.BlockCopy(data, 0, all, pending.Length, data.Length);
			pending = all;
			if (state == StateHandshake && !ReadRequest()) return;
			while (pending.Length > 0 && state != StateClosed) {
				int used = frame.Parse(pending, 0);
				pending = StringUtil.CopyBytes(pending, used, pending.Length - used);
				if (!frame.IsComplete()) {
					// Without BufferMessage, the fragments of a message are delivered as they come.
					if (!bufferMessage && frame.HasPendingData()) {
						byte[] part = frame.GetLastFrameData();
						frame.ResetPayload();
						if (part.Length > 0) Deliver(frame.GetOpcode(), part, false);
					}
					if (used == 0) break;
					continue;
				}
				WebSocketFrame f = frame;
				frame = new WebSocketFrame();
				HandleFrame(f.GetOpcode(), f.GetFullPayload());
			}
		}

		// The opening request ends with an empty line; it is answered 101 when it asks for the upgrade with a key and the
		// OpenRequest handler leaves the status at 101.
		private bool ReadRequest() {
			int end = ByteBuffer2.IndexOf(pending, new byte[] { 13, 10, 13, 10 });
			if (end < 0) return false;
			string[] lines = Encoding.GetEncoding(28591).GetString(pending, 0, end).Split(new string[] { "\r\n" }, StringSplitOptions.None);
			pending = StringUtil.CopyBytes(pending, end + 4, pending.Length - end - 4);
			string[] request = lines[0].Split(' ');
			requestURI = request.Length > 1 ? request[1] : "";
			requestHeaders = string.Join("\r\n", lines, 1, lines.Length - 1);
			host = Header(lines, "Host");
			origin = Header(lines, "Origin");
			subProtocols = Header(lines, "Sec-WebSocket-Protocol");
			string key = Header(lines, "Sec-WebSocket-Key");
			bool upgrade = request[0] == "GET" && key.Length > 0 && Header(lines, "Upgrade").ToLowerInvariant().Contains("websocket");
			int[] status = { upgrade ? WebSocketFrame.HttpSwitchingProtocols : WebSocketFrame.HttpBadRequest };
			string[] protocol = { subProtocols };
			string[] responseHeaders = { "" };
			wsServer.OnOpenRequest(connectionId, requestURI, host, origin, protocol, Header(lines, "Sec-WebSocket-Extensions"), requestHeaders, status, responseHeaders);
			if (!upgrade && status[0] == WebSocketFrame.HttpSwitchingProtocols) status[0] = WebSocketFrame.HttpBadRequest;
			StringBuilder reply = new StringBuilder("HTTP/1.1 " + status[0] + (status[0] == WebSocketFrame.HttpSwitchingProtocols ? " Switching Protocols" : " Bad Request") + "\r\n");
			if (status[0] == WebSocketFrame.HttpSwitchingProtocols) {
				byte[] accept = StringUtil.ComputeHash(7, StringUtil.AsciiEncode(key + WebSocketFrame.WebSocketGuid));
				reply.Append("Upgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + StringUtil.BytesToString(StringUtil.Base64Encode(accept)) + "\r\n");
				if (!StringUtil.IsNullOrEmpty(protocol[0])) reply.Append("Sec-WebSocket-Protocol: " + protocol[0] + "\r\n");
			}
			if (!StringUtil.IsNullOrEmpty(responseHeaders[0])) reply.Append(responseHeaders[0].TrimEnd('\r', '\n') + "\r\n");
			reply.Append("\r\n");
			lock (GetLock()) SendBytesInternal(StringUtil.AsciiEncode(reply.ToString()));
			if (status[0] != WebSocketFrame.HttpSwitchingProtocols) {
				state = StateClosed;
				ConnectInternal(false, false);
				return false;
			}
			state = StateOpen;
			connected = true;
			readyToSend = true;
			wsServer.OnConnected(connectionId);
			wsServer.OnReadyToSend(connectionId);
			return true;
		}

		private static string Header(string[] lines, string name) {
			for (int i = 1; i < lines.Length; i++) {
				int colon = lines[i].IndexOf(':');
				if (colon > 0 && string.Compare(lines[i].Substring(0, colon).Trim(), name, StringComparison.OrdinalIgnoreCase) == 0) return lines[i].Substring(colon + 1).Trim();
			}
			return "";
		}

		private void HandleFrame(int opcode, byte[] payload) {
			switch (opcode) {
				case WebSocketFrame.OpcodePing:
					wsServer.OnPing(connectionId, payload, false);
					SendFrame(new WebSocketFrame(WebSocketFrame.ProtocolVersion13, WebSocketFrame.OpcodePong, false, payload, 0, payload.Length, -1));
					break;
				case WebSocketFrame.OpcodePong:
					wsServer.OnPing(connectionId, payload, true);
					break;
				case WebSocketFrame.OpcodeClose:
					// The client's close is answered with its code; a reply to our own close ends the connection.
					if (state == StateOpen) {
						state = StateClosing;
						closeCode = payload.Length >= 2 ? (int)WebSocketFrame.ReadBigEndian(payload, 0, 2) : WebSocketFrame.CloseNoStatusReceived;
						closeReason = payload.Length > 2 ? StringUtil.Utf8Decode(payload, 2, payload.Length - 2) : WebSocketFrame.GetCloseReason(closeCode);
						try { SendFrame(WebSocketFrame.CreateCloseFrame(WebSocketFrame.ProtocolVersion13, closeCode == WebSocketFrame.CloseNoStatusReceived ? WebSocketFrame.CloseNormal : closeCode, "", false)); } catch (NativeException) { }
					}
					ConnectInternal(false, false);
					break;
				default:
					Deliver(opcode, payload, true);
					break;
			}
		}

		private void Deliver(int opcode, byte[] payload, bool endOfMessage) {
			if (lineMode && opcode == WebSocketFrame.OpcodeText) {
				lineData += StringUtil.Utf8Decode(payload, 0, payload.Length);
				int eol;
				while ((eol = lineData.IndexOf('\n')) >= 0) {
					wsServer.OnDataIn(connectionId, opcode, StringUtil.Utf8Encode(lineData.Substring(0, eol).TrimEnd('\r')), true, true);
					lineData = lineData.Substring(eol + 1);
				}
				return;
			}
			// With MessageLength set, the message is delivered in pieces of that size.
			int step = messageLength > 0 ? messageLength : Math.Max(payload.Length, 1);
			for (int offset = 0; offset < payload.Length || offset == 0; offset += step) {
				int count = Math.Min(step, payload.Length - offset);
				wsServer.OnDataIn(connectionId, opcode, StringUtil.CopyBytes(payload, offset, count), endOfMessage && offset + count >= payload.Length, false);
			}
		}
	}
}
