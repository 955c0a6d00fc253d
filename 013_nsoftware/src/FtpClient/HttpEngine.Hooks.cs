using System.IO;

namespace FtpClient {
	/// <summary>
	/// HttpEngine's overridable face: the requests, the data calls of a connected session and the
	/// events, which the engines built on it (WebSocketConnection, HttpPostClient) take over.
	/// </summary>
	internal partial class HttpEngine {
		protected internal override string ReadOption(SettingAccessor setting) { return GetOptionValue(setting); }
		protected internal virtual string ProcessOption(SettingAccessor setting) { return base.ReadOption(setting); }

		public virtual void Clear() { reset(); }
		public virtual void Get(string url) { get(url); }
		public virtual void Put(string url) { put(url); }
		public virtual void PostRequest(string url) { post(url); }
		public virtual void Delete(string url) { delete(url); }

		/// <summary>Called before a request is written; the subclass adds its own headers in WriteHeaders.</summary>
		protected internal virtual void Initialize() { }
		protected internal virtual void WriteHeaders(HeaderBuilder builder) { }

		// Data on the connection, written as it comes.
		public virtual void SendData(byte[] data, int offset, int length) { socket.Stream.Write(data, offset, length); }
		public virtual void SendText(string text) { byte[] data = ByteArrayHelper.ToBytes(text); SendData(data, 0, data.Length); }
		public virtual void SendBinary(byte[] data) { SendData(data, 0, data.Length); }
		public virtual void SendStream(MessageStream stream, bool close) {
			byte[] buffer = new byte[8192];
			int read;
			try {
				while ((read = stream.Read(buffer, 0, buffer.Length)) > 0) SendData(buffer, 0, read);
			}
			finally {
				if (close) stream.Close();
			}
		}
		public virtual void SetMessageReceiver(MessageStream receiver) { setDownloadStream(receiver); }
		public virtual void Flush() { }
		/// <summary>Bytes given to send and not yet written (none: writes block).</summary>
		public virtual int GetPendingBytes() { return 0; }

		// Events, passed to the component (the request path raises them through these steps, which the engines built on
		// HttpEngine take over).
		public override void OnConnected(int statusCode, string description) { Fire(e => e.FireConnected(statusCode, description)); }
		public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra) { Fire(e => e.FireConnectionStatus(connectionEvent, statusCode, description)); }
		public virtual void OnHeader(string field, string value) { Fire(e => e.FireHeader(field, value)); }
		public virtual void OnRedirect(string location, bool[] accept) { Fire(e => e.FireRedirect(location, accept)); }
		public virtual void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure) { Fire(e => e.FireSetCookie(name, value, expires, domain, path, secure)); }
		public virtual void OnStatus(string httpVersion, int statusCode, string description) { Fire(e => e.FireStatus(httpVersion, statusCode, description)); }
		public virtual void OnTransferStart(int direction) { Fire(e => e.FireStartTransfer(direction)); }
		public virtual void OnTransferData(int direction, long bytesTransferred, byte[] text) { Fire(e => e.FireTransfer(direction, bytesTransferred, 100, text)); }
		public virtual void OnTransferEnd(int direction) { Fire(e => e.FireEndTransfer(direction)); }
		public virtual void OnLog(int level, string message, string logType) { }
	}
}
