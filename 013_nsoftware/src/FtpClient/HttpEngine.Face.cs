using System.Collections;
using System.IO;

namespace FtpClient {
	// HttpEngine under the names the WebSocket client component (Wsclient) calls it by.
	internal partial class HttpEngine {
		public string Configure(string configurationString) { return Config(configurationString); }
		public void AddCookie(string name, string value) { addCookie(name, value); }
		public int GetAuthScheme() { return authScheme; }
		public void SetAuthScheme(int value) { authScheme = value; }
		public string GetAuthorization() { return authorization; }
		public void SetAuthorization(string value) { setAuthorization(value); }
		public IList GetCookies() { return cookies; }
		public int GetFollowRedirects() { return followRedirects; }
		public void SetFollowRedirects(int value) { followRedirects = value; }
		public string GetOtherHeaders() { return otherHeaders; }
		public void SetOtherHeaders(string value) { setOtherHeaders(value); }
		public IList GetParsedHeaders() { return parsedHeaders; }
		public virtual string GetPassword() { return password; }
		public virtual void SetPassword(string value) { setPassword(value); }
		public AuthenticationInfo GetProxy() { return proxy; }
		public void SetProxy(AuthenticationInfo value) { setProxy(value); }
		public string GetTransferredHeaders() { return transferredHeaders; }
		public string GetURL() { return getURL(); }
		public void SetURL(string value) { setURL(value); }
		public string GetUser() { return user; }
		public void SetUser(string value) { setUser(value); }

		// The data face of a connected session: data handed in is sent as it comes.
		public bool GetAcceptData() { return acceptData; }
		public void SetAcceptData(bool value) { acceptData = value; }
		public bool IsReadyToSend() { return readyToSend; }
		public void Send(byte[] data) { if (data != null) SendData(data, 0, data.Length); }
		public void SetDataToSend(byte[] data) { Send(data); }
		public void SendFile(string path) { SendStream(new FileReadStream(new FileLocator(path)), true); }
		public void SetMessageSource(MessageStream source) { SendStream(source, false); }
		private bool acceptData = true;
		protected internal bool readyToSend;
	}
}

namespace FtpClient {
	internal partial class HttpEngine {
		public void ResetHeaders() { resetHeaders(); }
	}

	internal static partial class LicenseHelper2 {
		public static void SetFipsMode(string key) { EnableFips(key); }
	}

	internal static partial class ByteArrayHelper {
		public static byte[] Slice(byte[] data, int offset, int count) { return u(data, offset, count); }
	}
}
