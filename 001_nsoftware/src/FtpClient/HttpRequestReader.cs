/*
 * Parses requests arriving on one connection of the local HTTP server. Each completed line is
 * checked for a GET target or a Content-Length header. A blank line after a positive length
 * switches to raw mode, so the body can be gathered and handed to the server with path "/".
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace FtpClient
{
	internal class HttpRequestReader: HttpConnectionBase
	{
		private bool readingBody;
		
		private int contentLength;
		
		private HttpServer server;
		
		private BodyBuilder body = new BodyBuilder();

		private BodyBuilder line = new BodyBuilder();

		internal HttpRequestReader(HttpServer owner, Socket socket, object tag, string name)  : base(owner, socket, tag, name)
		{
			this.server = owner;
		}

		public new async Task ReceiveAsync(byte[] buffer, bool isRead)
		{
			if (this.readingBody)
			{
				this.body.Append(buffer);
				// The body is released once at least contentLength bytes have arrived, so any
				// bytes past that length stay in it.
				if (this.body.Length() >= this.contentLength && this.contentLength > 0)
				{
					string requestBody = this.body.GetString();
					this.body.Clear();
					this.readingBody = false;
					this.contentLength = 0;
					await this.SetLineModeAsync(true);
					await this.server.HandleRequestAsync(this.ConnectionId, "/", requestBody);
				}
				return;
			}
			this.line.Append(buffer);
			// When isRead is false the data is only buffered; the line is inspected on a later
			// call with isRead true.
			if (!isRead)
			{
				return;
			}
			if (this.line.StartsWith("GET "))
			{
				if (this.line.Length() <= 5 || this.line.IndexOf(" ", 5) < 0)
				{
					this.line.Clear();
					return;
				}
				this.line.Crop(4, this.line.LastIndexOf(" "));
				await this.server.HandleRequestAsync(this.ConnectionId, this.line.GetString(), "");
			}
			if (this.line.StartsWith("Content-Length:"))
			{
				// 16 skips "Content-Length:" (15 characters) plus one space before the number.
				this.line.RemoveStart(16);
				this.contentLength = this.line.ToInt32();
			}
			if (this.line.Length() == 0 && this.contentLength > 0)
			{
				this.readingBody = true;
				await this.SetLineModeAsync(false);
			}
			this.line.Clear();
		}
	}
}
