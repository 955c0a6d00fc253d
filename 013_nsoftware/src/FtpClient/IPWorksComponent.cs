namespace FtpClient {
	// The Webupload component's Fire methods HttpPostClient calls.
	internal interface IPWorksComponent {
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDisconnected(int statusCode, string description);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
		void FireHeader(string field, string value);
		void FireLog(int logLevel, string message, string logType);
		void FireRedirect(string location, bool[] accept);
		void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void FireStartTransfer(int direction);
		void FireStatus(string HTTPVersion, int statusCode, string description);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireUploadProgress(int percentDone);
	}

	// Wsserver's face to its engine: the Fire methods WebSocketServer calls (IServerEvents).
	internal interface IEngineHost2 : IServerEvents { }

	// Named by Wsserver (and Sslserver); nothing calls through it.
	internal interface IComponentHost3 { }
}
