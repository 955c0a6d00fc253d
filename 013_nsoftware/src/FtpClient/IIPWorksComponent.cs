namespace FtpClient {
	/// <summary>The events the Pop component raises for its engine.</summary>
	internal interface IIPWorksComponent {
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
		void FireHeader(string field, string value);
		void FireMessageList(int messageNumber, string messageUID, int messageSize);
		void FirePITrail(int direction, string message);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool EOL);
	}
}
