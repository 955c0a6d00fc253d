using System;

namespace CertificateTools {
	partial class WebSocketClient2 : SocketServer {
		private bool _bufferMessage;
		private IWebSocketEvents _events;
		private int _disconnectStatusCode = -1;
		private String _disconnectStatusDescription = "";
		private int _maxFrameSize = WebSocketFrame.DefaultBufferSize;
		private bool _waitForCloseResponse = true;
		private bool _enablePermessageDeflate = true;
		private int _logLevel = 1;
	
		public WebSocketClient2(object owner, object context) : base(owner, context) {
			if (owner is IWebSocketEvents) {
				_events = (IWebSocketEvents) owner;
			}
			SetRetryCount(60);
			SetSslEnabled(false);
			this.ResetLogLevel();
		}
	
		public override void Initialize(string value) {
			base.Initialize(value);
			SetSslEnabled(StringUtil.EqualsIgnoreCase(GetProductName(), "GardeLia"));
		}
	
		public void LogInfo(String connectionId, String message) {
			LogAtLevel(connectionId, 1, message, "Info");
		}
	
		public void LogVerbose(String connectionId, String message, String logType) {
			LogAtLevel(connectionId, 3, message, logType);
		}
	
		public void LogDebug(String connectionId, String message, String logType) {
			LogAtLevel(connectionId, 2, message, logType);
		}
		public void LogAtLevel(String connectionId, int level, String message, String logType) {
			if (level > _logLevel) {
				return;
			}
			OnLog(connectionId, level, message, logType);
		}
	
		public void SetSslEnabled(bool enabled) {
			SetSslStartMode(enabled ? 1 : 3);
		}
	
		public bool IsNotClosed() {
			return GetSslStartMode() != 3;
		}
	
		public int GetMaxFrameSize() {
			return _maxFrameSize;
		}
	
		public bool GetBufferMessage() {
			return _bufferMessage;
		}
	
		public bool GetWaitForCloseResponse() {
			return _waitForCloseResponse;
		}
	
		public bool GetEnablePermessageDeflate() {
			return _enablePermessageDeflate;
		}
	
		public override int GetLogLevel() {
			return _logLevel;
		}
	
		public override void SetLogLevel(int level) {
			this._logLevel = level;
		}
	
		public override void SetConnectionOption(Object connectionId, String value) {
			GetWSConnection(connectionId).SetOption(value);
		}
	
		public void SetConnectionFlag(Object connectionId, bool value) {
			GetWSConnection(connectionId).SetFlag(value);
		}
	
		public override void SetConnectionString(Object connectionId, String value) {
			GetWSConnection(connectionId).SetString(value);
		}
	
		public override void CloseConnection(Object connectionId) {
			try {
				this.GetWSConnection(connectionId).CloseWithStatus(_disconnectStatusCode, _disconnectStatusDescription, true);
			} 
			finally {
				_disconnectStatusCode = -1;
				_disconnectStatusDescription = "";
			}
		}
	
		public void ReleaseConnection(object connectionId) {
			NativeWSConnection connection = GetWSConnection(connectionId);
			if (connection != null) {
				connection.Release();
			}
		}
	
		protected internal override TcpClientControl CreateConnection(System.Net.Sockets.Socket socket, String connectionId) {
			NativeWSConnection connection = new NativeWSConnection(this, socket, SyncRoot, connectionId);
			connection.SetProxyProvider(GetProxyProvider());
			return connection;
		}
	
		protected internal override String ConfigureProperty(PropertyRequest request) {
			if (request.IsNamed("DisconnectStatusCode")) {
				if (request.IsGet()) {
					return _disconnectStatusCode.ToString();
				}
				_disconnectStatusCode = request.GetIntValue();
			}
			else if (request.IsNamed("DisconnectStatusDescription")) {
				if (request.IsGet()) {
					return _disconnectStatusDescription;
				}
				_disconnectStatusDescription = request.GetValue();
			}
			else if (request.IsNamed("MaxFrameSize")) {
				if (request.IsGet()) {
					return _maxFrameSize.ToString();
				}
				_maxFrameSize = request.GetIntValue();
			}
			else if (request.IsNamed("BufferMessage")) {
				if (request.IsGet()) {
					return _bufferMessage.ToString();
				}
				_bufferMessage = request.GetBoolValue();
			}
			else if (request.IsNamed("WaitForCloseResponse")) {
				if (request.IsGet()) {
					return _waitForCloseResponse.ToString();
				}
				_waitForCloseResponse = request.GetBoolValue();
			}
			else if (request.IsNamed("EnablePermessageDeflate"))	{
				if (request.IsGet()) {
					return _enablePermessageDeflate.ToString();
				}
				_enablePermessageDeflate = request.GetBoolValue();
			}
			else if (request.IsNamed("LogLevel")) {
				if (request.IsGet()) {
					return GetLogLevel().ToString();
				}
				SetLogLevel(request.GetIntValue());
			}
			else if (request.IsNamed("MessageLength")) {
				String connectionId = request._INB();
				NativeWSConnection connection = GetWSConnection(connectionId ?? "");
				if (connection != null) {
					if (request.IsGet()) {
						return connection.GetMessageLength().ToString();
					}
					connection.SetMessageLength(request.GetIntValue());
				}
			}
			else if (request.IsNamed("MaxLineLength")) {
				String lineConnectionId = request._INB();
				NativeWSConnection lineConnection = GetWSConnection(lineConnectionId ?? "");
				if (lineConnection != null) {
					if (request.IsGet()) {
						return lineConnection.GetMaxLineLength().ToString();
					}
					lineConnection.SetMaxLineLength(request.GetIntValue());
				}
			}
			else {
				return base.ConfigureProperty(request);
			}
			return "";
		}
	
		protected internal override void OnConnectionAccepted(Object value) {
			NativeWSConnection connection = (NativeWSConnection) value;
			connection.Prepare();
			object syncRoot = connection.GetSyncRoot();
			LogInfo(connection.GetConnectionId(), "WebSocket Connection Started");
			lock(syncRoot) {
				connection.ConnectInternal(true, false);
			}
		}
	
		private NativeWSConnection GetWSConnection(Object connectionId) {
			return (NativeWSConnection) GetConnection(connectionId);
		}
	
		private void ResetLogLevel() {
			_logLevel = 1;
		}
	
		public virtual void OnOpenRequest(string connectionId, string origin, string resource, string host, string[] requestedProtocols, string protocol, string extensions, int[] status, string[] responseHeaders) {
			if (_events != null) {
				_events.FireWebSocketOpenRequest(connectionId, origin, resource, host, requestedProtocols, protocol, extensions, status, responseHeaders);
			}
		}
	
		public virtual void OnConnected(string connectionId) {
			ConnectedIds.Add(connectionId);
			LogInfo(connectionId, "WebSocket Connection Complete");
			if (_events != null) {
				_events.FireConnected(connectionId);
			}
		}
	
		public virtual void OnDataIn(string connectionId, int dataFormat, byte[] text, bool endOfMessage, bool endOfFrame) {
			if (_events != null) {
				_events.FireDataIn(connectionId, dataFormat, text, endOfMessage, endOfFrame);
			}
		}
	
		public virtual void OnPing(string connectionId, byte[] payload, bool response) {
			if (_events != null) {
				_events.FirePing(connectionId, payload, response);
			}
		}
	
		public virtual void OnDisconnected(string connectionId, int statusCode, string description) {
			if (Connections.ContainsKey(connectionId)) {
				if (ConnectedIds.Contains(connectionId)) {
					ConnectedIds.RemoveItem(connectionId);
				}
				Connections.Remove(connectionId);
			}
			LogInfo(connectionId, "WebSocket Connection Closed");
			if (_events != null) {
				_events.FireDisconnected(connectionId, statusCode, description);
			}
		}
	
		protected internal override void OnConnectionRequest(string address, int port, bool[] accept) {
			if (_events != null) {
				_events.FireConnectionRequest(address, port, accept);
			}
		}
	
		public override void OnReadyToSend(string connectionId) {
			if (_events != null) {
				_events.FireReadyToSend(connectionId);
			}
		}
	
		protected internal override void OnError(string connectionId, int errorCode, string description) {
			if (_events != null) {
				_events.FireError(connectionId, errorCode, description);
			}
		}
	
		public virtual void OnLog(String connectionId, int level, String message, String logType) {
			if (_events != null) {
				_events.FireLog(connectionId, level, message, logType);
			}
		}
	
		protected internal static bool IsNullOrEmpty(String value) {
			return value == null || !(value.Length > 0);
		}
	}
}
