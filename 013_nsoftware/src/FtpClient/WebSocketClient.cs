/*
 * Hosts WebSocket connections on top of the base server layer. It builds a ConnectionHandler for
 * each accepted socket and keeps connection settings that are read and written by name through
 * GetPropertyAsync, passing unknown names to the base class. It forwards connection, data, ping,
 * error and log notifications to an optional IWebSocketEvents sink. Send, receive, close and
 * disconnect calls look up the handler for a connection id and delegate to it. When the
 * constructor key does not implement IWebSocketEvents, every notification is dropped.
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using FtpClient;

namespace FtpClient {
	internal sealed class WebSocketClient : IServerTimeouts {
		/// <summary>
		/// These are the defaults until they are changed through GetPropertyAsync. A status code of
		/// -1 with an empty description is the pair that CloseAsync restores after each close.
		/// </summary>
		private int disconnectStatusCode = -1; private string disconnectStatusDescription = ""; private int maxFrameSize = 131072; private bool bufferMessage = false; private bool waitForCloseResponse = true; private bool enablePermessageDeflate = true; private int logLevel = 1; private IWebSocketEvents events = null;
		public WebSocketClient(object key, object uid) : base(key, uid) {
			// The key serves as the event sink only when it implements IWebSocketEvents; otherwise
			// events stays null and every Raise, Handle and On method below does nothing.
			if (key is IWebSocketEvents) {
				events = (IWebSocketEvents)key;
			}
			j(60);
			SetSslMode(false);
			ResetLogLevel();
		}

		public override void ApplyConfig(string key) {
			base.ApplyConfig(key);
			SetSslMode(ByteSlicer.cP(((ILicenseGate)this).h(), "GardeLia"));
		}

		/// <summary>
		/// The cast result can be null; DisconnectAsync and the MessageLength and MaxLineLength
		/// branches check for that before using it.
		/// </summary>
		private ConnectionHandler GetConnection(object uid) {
			return (ConnectionHandler)this.A(uid);
		}

		private void ResetLogLevel() {
			logLevel = 1;
		}

		#region Events
		/* Log an informational message. */
		public void LogInfo(string uid, string msg) {
			LogIfEnabled(uid, 1, msg, "Info");
		}

		/* Log a message unless it exceeds the currently specified log level. */
		public void LogIfEnabled(string uid, int lvl, string msg, string lbl) {
			// Messages at or below logLevel pass. With the default of 1, LogInfo messages (level
			// 1) are raised and a level 2 message is dropped, while a LogLevel of 0 silences
			// LogInfo as well.
			if (lvl > logLevel) {
				return;
			}
			RaiseLog(uid, lvl, msg, lbl);
		}

		public void SetSslMode(bool tmpV) {
			sh(tmpV ? 1 : 3);
		}
		#endregion

		public int GetMaxFrameSize() {
			return maxFrameSize;
		}

		public bool IsBufferMessage() {
			return bufferMessage;
		}

		public bool IsWaitForCloseResponse() {
			return waitForCloseResponse;
		}

		public bool IsPermessageDeflateEnabled() {
			return enablePermessageDeflate;
		}

		public override int GetLogLevel() {
			return logLevel;
		}

		public override void SetLogLevel(int tmpO) {
			logLevel = tmpO;
		}

		public async override Task SendAsync(object uid, string message) {
			await GetConnection(uid).r(message);
		}

		public async Task ReceiveAsync(object uid, bool terminate) {
			await GetConnection(uid).T(terminate);
		}

		public async override Task SendMessageAsync(object uid, string frameText) {
			await GetConnection(uid).B(frameText);
		}

		public async override Task CloseAsync(object uid) {
			// The finally block restores -1 and "" even when the close throws, so a configured
			// status code and description apply to a single CloseAsync call.
			try {
				await GetConnection(uid).xb(disconnectStatusCode, disconnectStatusDescription, true);
			} finally {
				disconnectStatusCode = -1;
				disconnectStatusDescription = "";
			}
		}

		public async Task DisconnectAsync(object uid) {
			ConnectionHandler client = GetConnection(uid);
			if (client != null) {
				await client.ss();
			}
		}

		protected internal override DataTransferBase CreateConnection(Socket socket, string uid) {
			var connection = new ConnectionHandler(this, socket, alr, uid);
			connection.jT(this.b);
			return connection;
		}

		protected internal override async Task<string> GetPropertyAsync(CommandArgs args) {
			// Every branch follows one pattern: when args.V() is true the current value is
			// returned as a string, otherwise the value from args is stored and the method falls
			// through to return "".
			if (args.sG("DisconnectStatusCode")) {
				if (args.V()) {
					return disconnectStatusCode.ToString();
				}
				disconnectStatusCode = args.d();
			} else if (args.sG("DisconnectStatusDescription")) {
				if (args.V()) {
					return disconnectStatusDescription;
				}
				disconnectStatusDescription = args.T();
			} else if (args.sG("MaxFrameSize")) {
				if (args.V()) {
					return maxFrameSize.ToString();
				}
				maxFrameSize = args.d();
			} else if (args.sG("BufferMessage")) {
				if (args.V()) {
					return bufferMessage.ToString();
				}
				bufferMessage = args.K();
			} else if (args.sG("WaitForCloseResponse")) {
				if (args.V()) {
					return waitForCloseResponse.ToString();
				}
				waitForCloseResponse = args.K();
			} else if (args.sG("EnablePermessageDeflate")) {
				if (args.V()) {
					return enablePermessageDeflate.ToString();
				}
				enablePermessageDeflate = args.K();
			} else if (args.sG("LogLevel")) {
				if (args.V()) {
					return GetLogLevel().ToString();
				}
				SetLogLevel(args.d());
			} else if (args.sG("MessageLength")) {
				// MessageLength and MaxLineLength belong to one connection, chosen by args.o(),
				// and a null id is looked up as "". When no connection matches, both reads and
				// writes are ignored and "" is returned.
				var uid = args.o();
				ConnectionHandler subscriber = GetConnection(uid ?? "");
				if (subscriber != null) {
					if (args.V()) {
						return subscriber.h().ToString();
					}
					subscriber.j(args.d());
				}
			} else if (args.sG("MaxLineLength")) {
				var uid = args.o();
				ConnectionHandler subscriber = GetConnection(uid ?? "");
				if (subscriber != null) {
					if (args.V()) {
						return subscriber.u().ToString();
					}
					subscriber.q(args.d());
				}
			} else {
				// Pass this along to the base layer.
				return await base.GetPropertyAsync(args);
			}
			return "";
		}

		protected internal override async Task HandshakeAsync(object uid) {
			// The argument here is the connection object itself rather than an id, so it is cast
			// directly instead of going through GetConnection.
			ConnectionHandler client = (ConnectionHandler)uid;
			await client.sx();
			client.X();
			LogInfo(client.Jc(), "WebSocket Connection Started");
			await client.W(true, false);
		}

		public void RaiseOpenRequest(string uid, string url, string origin, string host, string[] headerNames, string subProtocols, string extensions, int[] statusCode, string[] responseHeaders) {
			if (events != null) {
				events.FireWebSocketOpenRequest(uid, url, origin, host, headerNames, subProtocols, extensions, statusCode, responseHeaders);
			}
		}

		public void HandleConnected(string uid) {
			// The id is recorded in J; CleanupConnectionAsync takes an entry back out of J when a
			// connection closes.
			J.Add(uid);
			LogInfo(uid, "WebSocket Connection Complete");
			if (events != null) {
				events.FireConnected(uid);
			}
		}

		public void HandleDataIn(string uid, int dataFormat, byte[] text, bool eom, bool eol) {
			if (events != null) {
				events.FireDataIn(uid, dataFormat, text, eom, eol);
			}
		}

		public void HandlePing(string uid, byte[] payload, bool response) {
			if (events != null) {
				events.FirePing(uid, payload, response);
			}
		}

		public async Task CleanupConnectionAsync(string tmpKE, int tmpSC, string tmpSD) {
			object tmpMST0;
			// The results of TryRemove and TryTake are ignored, so cleanup still logs and raises
			// Disconnected whether or not an entry was found.
			dqc.TryRemove(tmpKE, out tmpMST0);
			object tmpMST1;
			J.TryTake(out tmpMST1);
			LogInfo(tmpKE, "WebSocket Connection Closed");
			if (events != null) {
				events.FireDisconnected(tmpKE, tmpSC, tmpSD);
			}
		}

		protected internal override void OnConnectionRequest(string address, int port, bool[] accept) {
			if (events != null) {
				events.FireConnectionRequest(address, port, accept);
			}
		}

		public override void OnReadyToSend(string uid) {
			if (events != null) {
				events.FireReadyToSend(uid);
			}
		}

		protected internal override void OnError(string uid, int err, string msg) {
			if (events != null) {
				events.FireError(uid, err, msg);
			}
		}

		public void RaiseLog(string uid, int lvl, string msg, string lbl) {
			if (events != null) {
				events.FireLog(uid, lvl, msg, lbl);
			}
		}
	}
}
