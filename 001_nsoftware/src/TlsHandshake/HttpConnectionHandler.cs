/*
 * Runs incoming chunks through a two-state parser, header chunks or body bytes, and asks the
 * ProxyServer to open a tunnel for ConnectionId once a GET path or a full body is in hand;
 * readingBody and contentLength carry that state from one call to the next.
 */
using System;
using System.Linq;
using Common;
using System.Threading.Tasks;

namespace TlsHandshake {
	internal class HttpConnectionHandler : SslConnection {
		private bool readingBody;
		private int contentLength;
		private ProxyServer server;
		private TextBuffer bodyBuffer = new TextBuffer();
		private TextBuffer headerBuffer = new TextBuffer();
		internal HttpConnectionHandler(ProxyServer server, System.Net.Sockets.Socket socket, object state, string name) : base(server, socket, state, name) {
			this.server = server;
		}

		/// <summary>
		/// Header chunks are matched whole and the buffer is cleared after each one.
		/// </summary>
		public async Task ProcessDataAsync(byte[] data, bool isRequest) {
			if (readingBody) {
				bodyBuffer.Append(data);
				// The body is released only once at least contentLength bytes are buffered, and
				// any extra bytes go out with it.
				if (bodyBuffer.Length() >= contentLength && contentLength > 0) {
					string requestBody = bodyBuffer.ReadAll();
					bodyBuffer.Reset();
					readingBody = false;
					contentLength = 0;
					await ToggleAsync(true).ConfigureAwait(false);
					await server.OpenTunnelAsync(ConnectionId, "/", requestBody).ConfigureAwait(false);
				}
			} else {
				headerBuffer.Append(data);
				if (isRequest) {
					if (headerBuffer.StartsWith("GET ")) {
						// For "GET /a HTTP/1.1" the space after the path is at index 6, so
						// characters 4 to 6 give "/a" as the tunnel path.
						if (headerBuffer.Length() > 5 && headerBuffer.IndexOf(" ", 5) >= 0) {
							headerBuffer.Extract(4, headerBuffer.IndexOf(" ", 5));
							await server.OpenTunnelAsync(ConnectionId, headerBuffer.ReadAll(), "").ConfigureAwait(false);
						} else {
							headerBuffer.Reset();
							return;
						}
					}
					if (headerBuffer.StartsWith("Content-Length:")) {
						// 16 skips "Content-Length:" plus the one space after it.
						headerBuffer.Skip(16);
						contentLength = headerBuffer.ReadInt();
					}
					// An empty chunk after a Content-Length header ends the headers and switches
					// to body mode.
					if (headerBuffer.Length() == 0 && contentLength > 0) {
						readingBody = true;
						await ToggleAsync(false).ConfigureAwait(false);
					}
					headerBuffer.Reset();
				}
			}
		}
	}
}
