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
		void ProcessEvents();
		int GetTimeout();
		void DoEvents();
		// The same under LdapSession's names: V() and a are the timeout (0: non-blocking), y the
		// request a blocking call waits for.
		int V();
		int a { get; }
		HrF y { get; set; }
		void qT();
		// FtpSession's: the data log file name, and milliseconds in a timeout unit.
		string L();
		int g { get; }
	}
}

namespace FtpClient {
	/// <summary>The events the Smtp component raises for its engine.</summary>
	internal interface IEngineComponent {
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
		void FirePITrail(int direction, string message);
		void FireExpand(string address);
	}
}

namespace FtpClient {
	/// <summary>The events the Ldap component raises for its engine.</summary>
	internal interface IComponentEventSink {
		void FireComputerList(string name, string operatingSystem, string lastLogon, int logonCount, string dn);
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDisconnected(int statusCode, string description);
		void FireError(int errorCode, string description);
		void FireExtendedResponse(int messageId, string DN, int resultCode, string resultDescription, string responseName, byte[] responseValue);
		void FireGroupList(string name, string description, string dn);
		void FirePITrail(int direction, string description, string message);
		void FireResult(int messageId, string DN, int resultCode, string resultDescription);
		void FireSearchComplete(int messageId, string DN, int resultCode, string resultDescription);
		void FireSearchPage(int messageId, string DN, int resultCode, string resultDescription, bool[] cancelSearch);
		void FireSearchResult(int messageId, string DN);
		void FireSearchResultReference(int messageId, string ldapUrl);
		void FireUserList(string name, string description, string lastLogon, string memberOf, string dn);
	}
}

namespace FtpClient {
	/// <summary>The events the Imap component raises for its engine.</summary>
	internal interface IComponentHost {
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireEndTransfer(int direction);
		void FireHeader(string field, string value);
		void FireIdleInfo(string message, bool[] cancel);
		void FireMailboxACL(string mailbox, string user, string rights);
		void FireMailboxList(string mailbox, string separator, string flags);
		void FireMessageInfo(string messageId, string subject, string messageDate, string from, string flags, long size);
		void FireMessagePart(string partId, long size, string contentType, string filename, string contentEncoding, string parameters, string multipartMode, string contentId, string contentDisposition);
		void FirePITrail(int direction, string message);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, string text);
	}
}
