/*
 * Declares two callback contracts. IPopEvents receives connection status, headers, message-list
 * entries, trail lines, transfer progress and errors. It also requires ISslEvents' two SSL
 * callbacks.
 */
namespace FtpClient {
	internal interface IPopEvents : ISslEvents {
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireHeader(string field, string value);
		void FireMessageList(int messageNumber, string messageUid, int messageSize);
		void FirePITrail(int direction, string message);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool endOfLine);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
	}
}
namespace FtpClient {
	internal interface ISslEvents {
		void FireSSLStatus(string message);
		/// <summary>
		/// accept is an array so the handler can set an element that the caller reads afterwards.
		/// </summary>
		void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
	}
}
