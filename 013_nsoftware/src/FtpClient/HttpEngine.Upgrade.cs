using System;
using System.Text;

namespace FtpClient {
	/// <summary>
	/// HttpEngine's face for the engines built on it (WebSocketConnection, HttpPostClient): a request
	/// run on the shared connection (ConnectionBase's socket, whose events then carry the data), with
	/// hooks for the headers the subclass adds (WriteHeaders) and the reply it reads (im, kwi).
	/// </summary>
	internal partial class HttpEngine {
		/// <summary>The URL scheme names taken as plain (kvw, PA) and as secure (Pg).</summary>
		protected internal string kvw = "HTTP", PA = "HTTP", Pg = "HTTPS";
		/// <summary>The request phase: 1 ready, 2 reading the reply headers, 3 headers read.</summary>
		protected internal int D = 1;
		private string requestUrl = "";

		public void SW(int value) { setFollowRedirects(value); }
		public new object mpn() { return GetSyncRoot(); }

		/// <summary>The URL as given; its scheme is mapped on http/https by the names above.</summary>
		public void SetRequestUrl(string url) {
			requestUrl = url ?? "";
			int colon = requestUrl.IndexOf("://", StringComparison.Ordinal);
			string scheme = colon > 0 ? requestUrl.Substring(0, colon).ToUpperInvariant() : "";
			if (scheme == kvw || scheme == PA) setURL("http" + requestUrl.Substring(colon));
			else if (scheme == Pg) setURL("https" + requestUrl.Substring(colon));
			else setURL(requestUrl);
		}

		public string GetRequestUrl() { return requestUrl; }
		public string im() { return statusLine; }
		public byte[] iW() { return transferredData; }
		protected internal DirEntryList2 kwi { get { return parsedHeaders; } }

		/// <summary>The status code text of a status line ("HTTP/1.1 101 Switching Protocols" gives "101").</summary>
		public static string lk(string line) {
			string[] parts = line.Split(new char[] { ' ' }, 3);
			return parts.Length > 1 ? parts[1] : "";
		}

		/// <summary>The reason text of a status line.</summary>
		public static string lu(string line) {
			string[] parts = line.Split(new char[] { ' ' }, 3);
			return parts.Length > 2 ? parts[2] : "";
		}

		public void bI(string message, string logType) { OnLog(1, message, logType); }

		/// <summary>Sends the bytes on the connection as they are.</summary>
		public void bJ(byte[] data, int count) {
			socket.Stream.Write(data, 0, data.Length);
		}

		/// <summary>Whether everything given to bJ has gone out (writes are blocking here).</summary>
		public bool NV() { return true; }

		/// <summary>From the reply headers to raw data: line mode or not, and the read size.</summary>
		public void bp(bool lineMode, int size) {
			SetEol(lineMode ? ISyncRootProvider.f : ISyncRootProvider.o);
			ps(size);
		}

		public string GetHTTPMethod() { return getHTTPMethod(); }
		public void SetHTTPMethod(string method) { setHTTPMethod(method); }
		public void lZ(string type) { setContentType(type); }
		public void A(string file) { setAttachedFile(file); }

		/// <summary>
		/// A request by method number (1 GET, 2 POST, 3 PUT, 6 DELETE) to the URL set by SetRequestUrl; 4 clears the request headers
		/// (HttpPostClient's "clear form", as SendMessage(4)/RunOperation(4) in the other engines' Reset).
		/// </summary>
		public virtual void mb(int method) {
			if (method == 4) resetHeaders();
			else Request(method == 1 ? "GET" : method == 2 ? "POST" : method == 3 ? "PUT" : "DELETE", null);
		}

		/// <summary>
		/// Sends a GET with the subclass's headers (WriteHeaders) on the shared connection and reads
		/// the status line and headers of the reply; what follows stays for the connection's events.
		/// </summary>
		protected internal void Upgrade() {
			D = 1;
			Initialize();
			SetRemoteHost(getURLServer());
			SetRemotePort(getURLPort());
			SetEol(ISyncRootProvider.f);
			XT(true);
			XI(getURLScheme() == "https");
			i(true, false);
			HeaderBuilder request = new HeaderBuilder();
			request.vI("GET " + getURLPath() + " HTTP/" + getHTTPVersion()).vI("\r\n");
			request.vI("Host: " + getURLServer() + ":" + getURLPort()).vI("\r\n");
			WriteHeaders(request);
			if (getOtherHeaders().Length > 0) request.vI(getOtherHeaders().TrimEnd('\r', '\n')).vI("\r\n");
			request.vI("\r\n");
			bJ(ByteArrayHelper.ToBytes(request.o()), 1);
			D = 2;
			statusLine = ReadReplyLine();
			parsedHeaders.Clear();
			StringBuilder raw = new StringBuilder();
			for (string line = ReadReplyLine(); line.Length > 0; line = ReadReplyLine()) {
				raw.Append(line).Append("\r\n");
				int colon = line.IndexOf(':');
				if (colon < 0) continue;
				string name = line.Substring(0, colon).Trim(), value = line.Substring(colon + 1).Trim();
				parsedHeaders.Add(new TokenBuilder(name, value));
				OnHeader(name, value);
			}
			transferredHeaders = raw.ToString();
			D = 3;
		}

		private string ReadReplyLine() {
			byte[] line;
			while ((line = socket.TakeLine(ISyncRootProvider.f)) == null) {
				if (socket.Fill() == 0) throw new EngineException2(151, "HTTP protocol error: the server closed the connection.");
			}
			return ByteArrayHelper.Pj(line);
		}
	}

	internal sealed partial class SocketState {
		/// <summary>Whether sends block until written (they do here).</summary>
		public bool mG() { return true; }
	}
}

namespace FtpClient {
	/// <summary>The number of a status code text (0 when it is none).</summary>
	internal static class StatusParser {
		public static int q(string code) {
			int value;
			return int.TryParse(code, out value) ? value : 0;
		}
	}
}
