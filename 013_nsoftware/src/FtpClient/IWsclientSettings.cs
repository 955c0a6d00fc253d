namespace FtpClient {
	// The Wsclient component's Fire methods the client WebSocketConnection calls (with its TLS events, wss).
	internal interface IWsclientSettings : ISslEvents {
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDataIn(int dataFormat, byte[] text, bool EOM, bool EOL);
		void FireDisconnected(int statusCode, string description);
		void FireError(int errorCode, string description);
		void FireHeader(string field, string value);
		void FireLog(int logLevel, string message, string logType);
		void FirePing(byte[] payload, bool response);
		void FireReadyToSend();
		void FireRedirect(string location, bool[] accept);
		void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
	}
}
