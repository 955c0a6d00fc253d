namespace FtpClient {
	/// <summary>The events the Http component raises for its engine.</summary>
	internal interface IHttpComponent {
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDisconnected(int statusCode, string description);
		void FireEndTransfer(int direction);
		void FireHeader(string field, string value);
		void FireRedirect(string location, bool[] accept);
		void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
		void FireStartTransfer(int direction);
		void FireStatus(string HTTPVersion, int statusCode, string description);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
	}

	/// <summary>Marks a component class; the engines call nothing on it.</summary>
	internal interface IComponentControl {
	}

	/// <summary>The timeout and event pump an engine offers its component (the components name them in either case).</summary>
	internal interface ITimeoutControl {
		int getTimeout();
		void doEvents();
		int GetTimeout();
		void DoEvents();
	}
}
