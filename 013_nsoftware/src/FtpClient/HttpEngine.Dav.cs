namespace FtpClient {
	/// <summary>
	/// HttpEngine as the WebDAV engine (DavClient) uses it: user name, the extra request headers of the next
	/// request, a text body, the download/upload streams, and requests by number (as SendMessage).
	/// </summary>
	internal partial class HttpEngine {
		public virtual string GetUserName() { return GetUser(); }
		public virtual void SetUserName(string value) { SetUser(value); }
		public virtual string GetRequestHead() { return getOtherHeaders(); }
		public virtual void SetRequestHead(string value) { setOtherHeaders(value); }
		public virtual string GetBody() { return ByteArrayHelper.ToText(getPostDataB()); }
		public virtual void SetBody(string value) { setPostDataB(string.IsNullOrEmpty(value) ? null : ByteArrayHelper.ToBytes(value)); }
		public virtual void SetRequestInfo(MessageStream stream) { setDownloadStream(stream); }
		public virtual void ClearRequestInfo(MessageStream stream) { setUploadStream(stream); }
		public void SendRequest(int action) { SendMessage(action); }
		public void PutUrl(string url) { SetUrl(url); SendMessage(5); }
		public void PostUrl(string url) { SetUrl(url); SendMessage(2); }
	
		public void SetHttpMethod(string value) { setHTTPMethod(value); }
		public string GetStatusLine() { return getStatusLine(); }
		/// <summary>The code of a status line ("HTTP/1.1 207 Multi-Status" gives "207").</summary>
		public string ParseStatusCode(string statusLine) {
			string[] parts = (statusLine ?? "").Split(' ');
			return parts.Length > 1 ? parts[1] : "";
		}
		public void SetPostString(string value) { setPostDataB(ByteArrayHelper.ToBytes(value ?? "")); }
		public void SetContentType(string value) { setContentType(value); }
		public void ResetEngine() { reset(); }
		public string GetUserAgent() { return componentName; }
		public void SetUserAgent(string value) { setComponentName(value); }
		public AuthenticationInfo GetProxySettings() { return getProxy(); }
		public void SetProxySettings(AuthenticationInfo value) { setProxy(value); }
		public void SetCookies(System.Collections.IList value) { cookies.Clear(); cookies.AddRange(value); }
		public void V(string localHost) { setLocalHost(localHost); }
		/// <summary>Whether a Destination URL is sent URL-encoded (it is sent as given).</summary>
		public bool GetEncodeUrl() { return encodeUrl; }
		private bool encodeUrl;
		protected internal object NestedClient { get { return CustomEvent; } }
		protected internal TransferSize[] transferProgress { get { return transferBuffers; } }
		protected internal void SetStartByte(long offset) { InitializeOffset(offset); }
	}

	internal sealed partial class TransferSize {
		public int GetPercentDone(long done) { return GetBytes(done); }
	}

	internal sealed partial class HeaderBuilder {
		public string GetString() { return o(); }
	}

	internal sealed partial class ElementReader {
		public string NextToken() { return A(); }
	}

	internal sealed partial class SettingAccessor {
		public bool IsName(string name) { return Is(name); }
		public bool IsGetter() { return IsQuery(); }
		public string GetValue() { return GetString(); }
		public int GetIntValue() { return GetInt(); }
		public int GetIndex() { return i(); }
	}

	internal partial class DirEntryList2 {
		public void SetAt(object entry, int index) { M(entry, index); }
	}

	internal static partial class ByteArrayHelper {
		public static string NullToEmpty(string value) { return value ?? ""; }
		public static string UrlEncode(string value) { return System.Uri.EscapeUriString(value); }
		/// <summary>Header lines as sent: each ends in CRLF, blank lines dropped.</summary>
		public static string NormalizeHeaders(string value) {
			System.Text.StringBuilder headers = new System.Text.StringBuilder();
			foreach (string line in (value ?? "").Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries))
				if (line.Trim().Length > 0) headers.Append(line).Append("\r\n");
			return headers.ToString();
		}
	}

	internal sealed partial class BodyEncoder {
		public string GetString() { return ToText(); }
		public BodyEncoder AppendChar(char c) { return Append(c.ToString()); }
	}

	internal sealed partial class TextEncodingState {
		public string ToText(byte[] data) { return Decode(data); }
	}
}
