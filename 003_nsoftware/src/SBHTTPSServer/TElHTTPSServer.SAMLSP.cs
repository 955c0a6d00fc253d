// Written from the callers: what the SAML service provider (TElSAMLServiceProvider's SendResponse and
// ProcessHeaders) and its host (Core.SamlSpServerHost's header getters) use on the written HTTP server: the response's
// Location, Server, custom headers and chunked switch, a response sent as headers, data and completion, and the
// request's headers by name (the parser keeps "Name: Value" lines; the authentication flags are held, false).
using System;
using System.IO;
using System.Text;
using SBStringList;

namespace SBHTTPSServer
{
	public partial class TElHTTPServerRequestParams
	{
		public TElStringList CustomHeaders { get { return Headers; } }
		public string RawHeaders { get { return Headers.Text; } }
		public string AuthMethod = "";
		public bool RequireAuth;
		public bool RequireOAuth2;
		public long ContentRangeStart { get { return RangePart(0); } }
		public long ContentRangeEnd { get { return RangePart(1); } }
		public long ContentRangeFullSize { get { return RangePart(2); } }
		public DateTime Date { get { return HeaderDate("Date"); } }
		public DateTime IfModifiedSince { get { return HeaderDate("If-Modified-Since"); } }
		public DateTime IfUnmodifiedSince { get { return HeaderDate("If-Unmodified-Since"); } }
		public string Accept { get { return GetHeader("Accept"); } }
		public string AcceptCharset { get { return GetHeader("Accept-Charset"); } }
		public string AcceptLanguage { get { return GetHeader("Accept-Language"); } }
		public string Authorization { get { return GetHeader("Authorization"); } }
		public string Connection { get { return GetHeader("Connection"); } }
		public string IfMatch { get { return GetHeader("If-Match"); } }
		public string IfNoneMatch { get { return GetHeader("If-None-Match"); } }
		public string From { get { return GetHeader("From"); } }
		public string Referer { get { return GetHeader("Referer"); } }
		public string UserAgent { get { return GetHeader("User-Agent"); } }
		public string Host { get { return GetHeader("Host"); } }

		DateTime HeaderDate(string Name)
		{
			DateTime result;
			return DateTime.TryParse(GetHeader(Name), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal, out result) ? result : DateTime.MinValue;
		}

		// Content-Range: bytes start-end/size; a part not given reads -1.
		long RangePart(int Index)
		{
			string v = GetHeader("Content-Range");
			if (v.StartsWith("bytes "))
				v = v.Substring(6);
			string[] parts = v.Split('-', '/');
			long result;
			return parts.Length > Index && long.TryParse(parts[Index].Trim(), out result) ? result : -1;
		}
	}

	public partial class TElHTTPServerResponseParams
	{
		public string Location = "";
		public string Server = "";
		public TElStringList CustomHeaders = new TElStringList();
		public bool UseChunkedTransfer;
	}

	public partial class TElHTTPSServer
	{
		protected internal bool FChunkedResponse;
		protected internal bool FKeepResponseAlive;

		/// <summary>The status line and headers of Response; the body follows through SendResponseData (chunked when
		/// the response asks for it, else ContentLength bytes) and ends with ResponseComplete.</summary>
		public void SendResponseHeaders(TElHTTPServerRequestParams Request, TElHTTPServerResponseParams Response)
		{
			FKeepResponseAlive = Request != null && Request.KeepAlive && AllowKeepAlive && !FClosing;
			FChunkedResponse = Response.UseChunkedTransfer;
			StringBuilder Head = new StringBuilder();
			Head.Append("HTTP/1.1 ").Append(Response.StatusCode).Append(' ').Append(__Global.GetDefaultReasonPhrase(Response.StatusCode)).Append("\r\n");
			if (!string.IsNullOrEmpty(Response.Server))
				Head.Append("Server: ").Append(Response.Server).Append("\r\n");
			if (!string.IsNullOrEmpty(Response.ContentType))
				Head.Append("Content-Type: ").Append(Response.ContentType).Append("\r\n");
			if (!string.IsNullOrEmpty(Response.Location))
				Head.Append("Location: ").Append(Response.Location).Append("\r\n");
			for (int i = 0; i < Response.Cookies.Count; i++)
				Head.Append("Set-Cookie: ").Append(Response.Cookies[i]).Append("\r\n");
			for (int i = 0; i < Response.Headers.Count; i++)
				Head.Append(Response.Headers[i]).Append("\r\n");
			for (int i = 0; i < Response.CustomHeaders.Count; i++)
				Head.Append(Response.CustomHeaders[i]).Append("\r\n");
			if (FChunkedResponse)
				Head.Append("Transfer-Encoding: chunked\r\n");
			else
				Head.Append("Content-Length: ").Append(Response.ContentLength < 0 ? 0 : Response.ContentLength).Append("\r\n");
			Head.Append("Connection: ").Append(FKeepResponseAlive ? "keep-alive" : "close").Append("\r\n\r\n");
			Send(Encoding.UTF8.GetBytes(Head.ToString()));
		}

		public void SendResponseData(byte[] Buffer, int Offset, int Count)
		{
			if (Count <= 0)
				return;
			byte[] Data = SBStrUtils.__Global.SBCopy(Buffer, Offset, Count);
			if (FChunkedResponse)
				Data = SBBufferUtils.__Global.SBConcatArrays(SBBufferUtils.__Global.SBConcatArrays(Encoding.ASCII.GetBytes(Count.ToString("x") + "\r\n"), Data), Encoding.ASCII.GetBytes("\r\n"));
			Send(Data);
		}

		public void SendResponseData(Stream Data)
		{
			byte[] Chunk = new byte[16384];
			int Read;
			while ((Read = Data.Read(Chunk, 0, Chunk.Length)) > 0)
				SendResponseData(Chunk, 0, Read);
		}

		/// <summary>Ends the response (the last chunk when chunked); the connection closes unless it is kept alive.</summary>
		public void ResponseComplete()
		{
			if (FChunkedResponse)
				Send(Encoding.ASCII.GetBytes("0\r\n\r\n"));
			FChunkedResponse = false;
			if (!FKeepResponseAlive)
			{
				FClosing = true;
				if (FGenericOutput == null)
					Close(false);
			}
		}
	}
}
