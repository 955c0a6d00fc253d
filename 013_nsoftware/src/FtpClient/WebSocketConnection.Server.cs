using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace FtpClient {
	/// <summary>
	/// The server side of a WebSocket connection (WebSocketServer's per-connection engine): it takes
	/// the accepted socket, reads the opening request and answers 101 with Sec-WebSocket-Accept,
	/// then exchanges frames as the client side does (unmasked from here), reporting to the server
	/// under its connection id.
	/// </summary>
	internal sealed partial class WebSocketConnection : IPeerInfo {
		private WebSocketServer server;
		private string connectionId = "";
		private List<string> requestLines = new List<string>();

		public WebSocketConnection(WebSocketServer server, Socket socket, object syncRoot, string host) : this(server, syncRoot) {
			this.server = server;
			this.events = new ServerSide(this);
			this.State = 0;
			SetRemoteHost(host);
			bT(socket);
			XT(true);
			SetEol(ISyncRootProvider.f);
		}

		/// <summary>The client's opening handshake on the shared connection.</summary>
		public override void mb(int method) { Upgrade(); }

		string IPeerInfo.F() { return connectionId; }
		void IPeerInfo.F(string id) { connectionId = id; }

		/// <summary>Takes the server's frame settings.</summary>
		public void bN(object settings) {
			WebSocketServer owner = (WebSocketServer) settings;
			this.maxFrameSize = owner.GetMaxFrameSize();
			this.bufferMessage = owner.GetBufferMessage();
		}

		/// <summary>The server's events start with the handshake: received data is the engine's.</summary>
		public void M() { SetAcceptsData(true); }
		public object u() { return mpn(); }

		/// <summary>Line mode of the connection (DataIn a line at a time).</summary>
		public void Ef(bool lineMode) { SetBuffering(lineMode); }
		public int q() { return this.messageLength; }
		public void El(int value) { this.messageLength = value; this.messageOffset = 0; }
		public int e() { return this.lineReader.ChunkSize; }
		public void EZ(int value) { this.lineReader.ChunkSize = value; }

		/// <summary>On a server connection, sends a text message; on the client, the product name as ConnectionBase has it.</summary>
		public new void EU(string text) {
			if (server == null) { base.EU(text); return; }
			byte[] bytes = ByteArrayHelper.Pu(text);
			SendFrame(new WebSocketFrame(13, 1, false, bytes, 0, bytes.Length, this.maxFrameSize));
		}

		/// <summary>Sends the file as one binary message.</summary>
		public void kD(string file) {
			byte[] bytes = System.IO.File.ReadAllBytes(file);
			SendFrame(new WebSocketFrame(13, 2, false, bytes, 0, bytes.Length, this.maxFrameSize));
		}

		/// <summary>Sends a ping (the pong comes back as a Ping event).</summary>
		public void Ta() {
			byte[] payload = RandomBytes.j(4);
			SendFrame(new WebSocketFrame(13, 9, false, payload, 0, 4, -1));
		}

		/// <summary>Closes with the code and reason given (-1 and "" take 1000 and its description).</summary>
		public void q(int code, string reason, bool send) {
			if (this.State != 1) { i(false, false); return; }
			this.State = 2;
			this.closeCode = code > -1 ? code : 1000;
			this.closeReason = IsNullOrEmpty(reason) ? WebSocketFrame.GetStatusDescription(this.closeCode) : reason;
			if (send) SendFrame(WebSocketFrame.CreateCloseFrame(13, this.closeCode, this.closeReason, false));
		}

		/// <summary>The opening request, a line at a time; the empty line ends it and is answered.</summary>
		public override void JE(byte[] line, bool eol) {
			if (server == null || this.State != 0) { base.JE(line, eol); return; }
			string text = ByteArrayHelper.Pj(line);
			if (text.Length > 0) { requestLines.Add(text); return; }
			string[] request = requestLines.Count > 0 ? requestLines[0].Split(' ') : new string[0];
			string path = request.Length > 1 ? request[1] : "";
			string key = Header("Sec-WebSocket-Key");
			int[] status = { key.Length > 0 && request.Length > 0 && request[0] == "GET" ? 101 : 400 };
			string[] protocols = { Header("Sec-WebSocket-Protocol") };
			string[] responseHeaders = { "" };
			server.RaiseOpenRequest(connectionId, path, Header("Host"), Header("Origin"), protocols, Header("Sec-WebSocket-Extensions"), string.Join("\r\n", requestLines.ToArray()), status, responseHeaders);
			HeaderBuilder reply = new HeaderBuilder();
			reply.vI("HTTP/1.1 " + status[0] + " " + (status[0] == 101 ? "Switching Protocols" : "Bad Request")).vI("\r\n");
			if (status[0] == 101) {
				byte[] accept = ByteArrayHelper.u(7, ByteArrayHelper.PO(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11"));
				reply.vI("Upgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + ByteArrayHelper.j(accept)).vI("\r\n");
				if (!IsNullOrEmpty(protocols[0])) reply.vI("Sec-WebSocket-Protocol: " + protocols[0]).vI("\r\n");
			}
			if (!IsNullOrEmpty(responseHeaders[0])) reply.vI(responseHeaders[0]).vI("\r\n");
			reply.vI("\r\n");
			bJ(ByteArrayHelper.PO(reply.o()), 1);
			if (status[0] != 101) { i(false, false); return; }
			SetEol(ISyncRootProvider.o);
			this.State = 1;
			server.OnConnected(connectionId);
		}

		private string Header(string name) {
			foreach (string line in requestLines) {
				int colon = line.IndexOf(':');
				if (colon > 0 && string.Compare(line.Substring(0, colon).Trim(), name, StringComparison.OrdinalIgnoreCase) == 0) return line.Substring(colon + 1).Trim();
			}
			return "";
		}

		/// <summary>A server in TLS mode (wss) takes TLS as the server first of the connection's events.</summary>
		public override void ReadSourceData(int code, string description) {
			if (server != null && server.ci() == 1) StartSslServerHandshake(server.GetSSLCert(), server.GetAuthenticateClients());
		}

		// The TLS events: the client's to Wsclient, the server side's to Wsserver under the connection id.
		public override void OnSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (events != null) events.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
		}
		public override void OnSSLClientAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			server.RaiseSSLClientAuthentication(connectionId, certEncoded, certSubject, certIssuer, status, accept);
		}
		public override void FireSSLStatus(string message) {
			if (events != null) events.FireSSLStatus(message);
		}

		/// <summary>The connection's events, passed to the server under the connection id.</summary>
		private sealed class ServerSide : IWsclientSettings {
			private WebSocketConnection connection;
			public ServerSide(WebSocketConnection connection) { this.connection = connection; }
			private string Id { get { return connection.connectionId; } }
			public void FireConnected(int statusCode, string description) { }
			public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { }
			public void FireDataIn(int dataFormat, byte[] text, bool EOM, bool EOL) { connection.server.OnDataIn(Id, dataFormat, text, EOM, EOL); }
			public void FireDisconnected(int statusCode, string description) { connection.server.OnDisconnected(Id, statusCode, description); }
			public void FireError(int errorCode, string description) { connection.server.Qc(Id, errorCode, description); }
			public void FireHeader(string field, string value) { }
			public void FireLog(int logLevel, string message, string logType) { connection.server.LogAt(Id, logLevel, message, logType); }
			public void FirePing(byte[] payload, bool response) { connection.server.OnPing(Id, payload, response); }
			public void FireReadyToSend() { connection.server.my(Id); }
			public void FireRedirect(string location, bool[] accept) { }
			public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) { }
			public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { }
			public void FireSSLStatus(string message) { connection.server.RaiseSSLStatus(Id, message); }
		}
	}

	sealed partial class WebSocketServer {
		public void RaiseSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (events != null) events.FireSSLClientAuthentication(connectionId, certEncoded, certSubject, certIssuer, status, accept);
		}
		public void RaiseSSLStatus(string connectionId, string message) {
			if (events != null) events.FireSSLStatus(connectionId, message);
		}
	}
}
