namespace FtpClient {
	// The Wsserver component's Fire methods WebSocketServer calls.
	internal interface IServerEvents {
		void FireConnected(string connectionId);
		void FireConnectionRequest(string address, int port, bool[] accept);
		void FireDataIn(string connectionId, int dataFormat, byte[] text, bool EOM, bool EOL);
		void FireDisconnected(string connectionId, int statusCode, string description);
		void FireError(string connectionId, int errorCode, string description);
		void FireLog(string connectionId, int logLevel, string message, string logType);
		void FirePing(string connectionId, byte[] payload, bool response);
		void FireReadyToSend(string connectionId);
		void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
		void FireSSLStatus(string connectionId, string message);
		void FireWebSocketOpenRequest(string connectionId, string requestURI, string hostHeader, string originHeader, string[] subProtocols, string extensions, string requestHeaders, int[] statusCode, string[] responseHeaders);
	}
}
