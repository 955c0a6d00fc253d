namespace FtpClient {
	/// <summary>
	/// HttpEngine as the Rest engine (SessionHandler) uses it: requests by action number, the reply's
	/// body and content type, and the event steps it takes over.
	/// </summary>
	internal partial class HttpEngine {
		public override void SetUrl(string url) { setURL(url); }
		public virtual void StartRequest(string url) { SetUrl(url); SendMessage(1); }
		public virtual void StartUpload(string url) { SetUrl(url); SendMessage(2); }
		public virtual void StartSecure(string url) { SetUrl(url); SendMessage(5); }

		/// <summary>1 GET, 2 POST, 5 PUT (the URL set before); 4 clears the request headers.</summary>
		public void SendMessage(int action) {
			if (action == 4) resetHeaders();
			else Request(action == 1 ? "GET" : action == 2 ? "POST" : "PUT", null);
		}

		public void SetAccept(string value) { setAccept(value); }
		public string GetSender() { return getFrom(); }
		public void SetSender(string value) { setFrom(value); }
		public string GetAttachment() { return attachedFile; }
		public void SetAttachment(string value) { setAttachedFile(value); }
		public void ConfigDefaultHeaders(string headers) { setOtherHeaders(headers); }
		public void SetTimeout(long value) { ((ConnectionBase) this).SetTimeout((int) value); }
		public byte[] tX() { return getPostDataB(); }
		public void lY(byte[] value) { setPostDataB(value); }
		public string GetIfModifiedSince() { return getIfModifiedSince(); }
		public void SetIfModifiedSince(string value) { setIfModifiedSince(value); }
		public void DoDelete(string url) { Delete(url); }

		/// <summary>A handler that takes the header and cookie events over (none is set: they go to the component).</summary>
		protected internal object CustomEvent;

		/// <summary>The reply's body, its Content-Type and that type's charset.</summary>
		public byte[] ResponseText() { return getTransferredDataB(); }
		public string GetContentType() {
			TokenBuilder header = HeaderParser2.FindHeader(parsedHeaders, "Content-Type");
			return header == null ? "" : header.GetText();
		}
		public string GetResponseCharset() {
			string type = GetContentType();
			int at = type.IndexOf("charset=", System.StringComparison.OrdinalIgnoreCase);
			return at < 0 ? "" : type.Substring(at + 8).Split(';')[0].Trim('"', ' ');
		}

		public virtual void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) { }
	}
}
