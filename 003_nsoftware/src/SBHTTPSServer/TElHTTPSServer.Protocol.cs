// Absent from the first commit: the HTTP layer under the simple HTTP(S) server. The first-commit TElHTTPSServer
// partials (TElHTTPSServer.cs, .2, .3, .4) lack their protocol core (ParseHeader, Open/Close, the response senders) and rest
// on about twenty absent units (sessions, form/OAuth2 login, SRP, HTML, WebSocket server); they stay out. Written from the
// callers (the first-commit TElSimpleHTTPSServer, Core.HttpsServerComponent and its subclasses): an HTTP/1.0-1.1 request
// parser and response writer over the TLS server engine TElSSLServer (plain when SSLMode is off): the request line and
// headers, bodies by Content-Length or chunked transfer coding, keep-alive. A malformed request is answered 400 and the
// connection closed. Multipart form parsing raises "not supported" (the multipart reader is a declaration).
using System;
using System.IO;
using System.Text;
using SBBaseClasses;
using SBHTTPSCommon;
using SBSSLServer;
using SBStringList;
using SBUtils;

namespace SBHTTPSServer
{
	public enum TSBHTTPServerConnStage { csHeader, csBody, csTunnel }

	/// <summary>Where an OAuth2 error is reported (the unit's globals name the three members).</summary>
	public enum TSBOAUTH2ErrorReportType { oerNone, oerParam, oerFragment }

	public delegate void TSBSimpleHTTPSServerRequestEvent(object Sender, long ConnectionId, TElHTTPServerRequestParams Request, TElHTTPServerResponseParams Response, ref bool Handled);
	public delegate void TSBSimpleHTTPSServerFileErrorEvent(object Sender, long ConnectionId, string Path, int ErrorCode);
	public delegate void TSBSimpleHTTPSServerPreparedHeadersEvent(object Sender, long ConnectionId, TElStringList Headers);
	public delegate void TSBSimpleHTTPSServerResolveOAuth2UserEvent(object Sender, long ConnectionId, string UserID, ref string UserName);
	public delegate void TSBSimpleHTTPSWSOpenConnectionEvent(object Sender, long ConnectionId, SBWebSocketServer.TElWebSocketServer WSServer);
	public delegate void TSBSimpleHTTPSWSCloseConnectionEvent(object Sender, long ConnectionId, bool ByPeer, int CloseCode);
	public delegate void TSBSimpleHTTPSWSPongEvent(object Sender, long ConnectionId);
	public delegate void TSBSimpleHTTPSWSTextDataEvent(object Sender, long ConnectionId, string Text, bool Last);
	public delegate void TSBSimpleHTTPSWSBinaryDataEvent(object Sender, long ConnectionId, byte[] Data, bool Last);
	public delegate void TSBHTTPRequestBodyEvent(object Sender, TElHTTPServerRequestParams RequestInfo);

	public class EElHTTPSServerError : ESecureBlackboxError
	{
		public EElHTTPSServerError(string AMessage) : base(AMessage) { }
		public EElHTTPSServerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
	}

	public class EElSimpleHTTPSServerError : ESecureBlackboxError
	{
		public EElSimpleHTTPSServerError(string AMessage) : base(AMessage) { }
		public EElSimpleHTTPSServerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
	}

	/// <summary>A received request: its line, headers ("Name: Value" lines) and body state.</summary>
	public partial class TElHTTPServerRequestParams : TSBDisposableBase
	{
		public TSBHTTPMethod Method;
		public string MethodStr = "";
		public string CustomMethod = "";
		public string URL = "";
		public string Version = "";
		public string ContentType = "";
		public long ContentLength = -1;
		public long FContentReceived;
		public bool Chunked;
		public bool KeepAlive;
		public string Username = "";
		public TElStringList Headers = new TElStringList();
		public TElStringList Cookies = new TElStringList();

		/// <summary>The first header of that name (ignoring case), or "".</summary>
		public string GetHeader(string Name)
		{
			for (int i = 0; i < Headers.Count; i++)
			{
				string Line = Headers[i];
				int P = Line.IndexOf(':');
				if (P > 0 && string.Equals(Line.Substring(0, P).Trim(), Name, StringComparison.OrdinalIgnoreCase))
					return Line.Substring(P + 1).Trim();
			}
			return "";
		}
	}

	/// <summary>The response being prepared: status, content type and extra headers ("Name: Value" lines).</summary>
	public partial class TElHTTPServerResponseParams : TSBDisposableBase
	{
		public int StatusCode = 200;
		public string ContentType = "";
		public TElStringList Headers = new TElStringList();
		// Set-Cookie values (additive: the SAML identity provider adds its expired session cookie here).
		public TElStringList Cookies = new TElStringList();
		// Set by the KMIP HTTP transport on its error replies (held; the written server sends the standard phrase).
		public string ReasonPhrase = "";
		public long ContentLength = -1;

		public string GetHeader(string Name)
		{
			int i = IndexOf(Name);
			return i < 0 ? "" : Headers[i].Substring(Headers[i].IndexOf(':') + 1).Trim();
		}

		public void SetHeader(string Name, string Value)
		{
			int i = IndexOf(Name);
			if (i >= 0)
				Headers.RemoveAt(i);
			Headers.Add(Name + ": " + Value);
		}

		int IndexOf(string Name)
		{
			for (int i = 0; i < Headers.Count; i++)
			{
				int P = Headers[i].IndexOf(':');
				if (P > 0 && string.Equals(Headers[i].Substring(0, P).Trim(), Name, StringComparison.OrdinalIgnoreCase))
					return i;
			}
			return -1;
		}
	}

	/// <summary>OAuth2 scopes (name, then the method and URL parts of its definition): held for the access check, which the
	/// written layer does not make (OAuth2 authentication is not supported).</summary>
	public class TElOAuthScopes : TSBDisposableBase
	{
		readonly System.Collections.Generic.List<string[]> FScopes = new System.Collections.Generic.List<string[]>();

		public void AddScope(string Name, string Head, string Tail)
		{
			RemoveScope(Name);
			FScopes.Add(new[] { Name, Head, Tail });
		}

		public void RemoveScope(string Name)
		{
			FScopes.RemoveAll(S => S[0] == Name);
		}
	}

	/// <summary>The OAuth2 token cache: held, empty (tokens are not validated by the written layer).</summary>
	public class TElOAuthTokenCache : TSBDisposableBase
	{
		public TElOAuthTokenCache(TSBDisposableBase Owner)
		{
		}
	}

	public partial class TElHTTPSServer : TElTransportControlBase
	{
		const int MaxHeaderSize = 65536;
		protected internal TElSSLServer FSSLServer = new TElSSLServer();
		protected internal TSBHTTPServerConnStage FConnStage = TSBHTTPServerConnStage.csHeader;
		protected internal byte[] FInBuffer = new byte[0];
		protected internal TElHTTPServerRequestParams FCurrentRequestParams;
		protected internal MemoryStream FBody = new MemoryStream();
		protected internal long FChunkLeft = -1;
		protected internal MemoryStream FGenericOutput;
		protected internal bool FClosing;

		public bool AllowKeepAlive = true;

		/// <summary>A whole request (headers and body) has arrived; the body is in the stream given.</summary>
		public event TSBHTTPRequestBodyEvent OnRequestBodyReceived;
		/// <summary>After the switch to the tunnel stage (an upgraded connection): the bytes that follow, as they come.</summary>
		public event TSBDataEvent OnTunnelData;

		public TElSSLServer SSLServer { get { return FSSLServer; } }

		public bool SSLMode
		{
			get { return FSSLServer.Enabled; }
			set { FSSLServer.Enabled = value; }
		}

		public MemoryStream Body { get { return FBody; } }

		public override void Open() { FSSLServer.Open(); }

		public override void DataAvailable() { FSSLServer.DataAvailable(); }

		public override void Close(bool Silent) { FSSLServer.Close(Silent); }

		public override bool GetActive() { return FSSLServer.GetActive(); }

		/// <summary>Takes the decrypted bytes: parses as many requests as they complete.</summary>
		public void IntDoData(object Sender, byte[] Buffer)
		{
			FInBuffer = SBBufferUtils.__Global.SBConcatArrays(FInBuffer, Buffer);
			while (!FClosing && FInBuffer.Length > 0)
			{
				if (FConnStage == TSBHTTPServerConnStage.csTunnel)
				{
					byte[] Rest = FInBuffer;
					FInBuffer = new byte[0];
					if (OnTunnelData != null)
						OnTunnelData(this, Rest);
					break;
				}
				int Used = FConnStage == TSBHTTPServerConnStage.csHeader ? ParseHeader() : ParseBody();
				if (Used <= 0)
					break;
				FInBuffer = SBStrUtils.__Global.SBCopy(FInBuffer, Used, FInBuffer.Length - Used);
				if (FConnStage == TSBHTTPServerConnStage.csBody && FCurrentRequestParams.ContentLength >= 0 && FCurrentRequestParams.FContentReceived >= FCurrentRequestParams.ContentLength)
					Complete();
			}
		}

		static int IndexOf(byte[] Data, string Marker, int Start)
		{
			for (int i = Start; i + Marker.Length <= Data.Length; i++)
			{
				int j = 0;
				while (j < Marker.Length && Data[i + j] == Marker[j])
					j++;
				if (j == Marker.Length)
					return i;
			}
			return -1;
		}

		/// <summary>The request line and headers; 0 while they are incomplete.</summary>
		protected internal int ParseHeader()
		{
			int End = IndexOf(FInBuffer, "\r\n\r\n", 0);
			if (End < 0)
			{
				if (FInBuffer.Length > MaxHeaderSize)
					BadRequest(431);
				return 0;
			}
			string[] Lines = Encoding.UTF8.GetString(FInBuffer, 0, End).Split(new[] { "\r\n" }, StringSplitOptions.None);
			string[] Parts = Lines[0].Split(' ');
			if (Parts.Length != 3 || Parts[0].Length == 0 || Parts[1].Length == 0 || !(Parts[2] == "HTTP/1.1" || Parts[2] == "HTTP/1.0"))
			{
				BadRequest(400);
				return 0;
			}
			TElHTTPServerRequestParams R = new TElHTTPServerRequestParams();
			R.MethodStr = Parts[0];
			R.URL = Parts[1];
			R.Version = Parts[2];
			string[] Names = { "GET", "POST", "HEAD", "OPTIONS", "DELETE", "TRACE", "PUT", "CONNECT" };
			int M = Array.IndexOf(Names, Parts[0]);
			R.Method = M < 0 ? TSBHTTPMethod.hmCustom : (TSBHTTPMethod)M;
			if (M < 0)
				R.CustomMethod = Parts[0];
			for (int i = 1; i < Lines.Length; i++)
			{
				if (Lines[i].IndexOf(':') <= 0)
				{
					BadRequest(400);
					return 0;
				}
				R.Headers.Add(Lines[i]);
				string Name = Lines[i].Substring(0, Lines[i].IndexOf(':')).Trim();
				if (string.Equals(Name, "Cookie", StringComparison.OrdinalIgnoreCase))
					R.Cookies.Add(Lines[i].Substring(Lines[i].IndexOf(':') + 1).Trim());
			}
			R.ContentType = R.GetHeader("Content-Type");
			string Connection = R.GetHeader("Connection").ToLowerInvariant();
			R.KeepAlive = R.Version == "HTTP/1.1" ? Connection != "close" : Connection == "keep-alive";
			R.Chunked = R.GetHeader("Transfer-Encoding").ToLowerInvariant().Contains("chunked");
			string Length = R.GetHeader("Content-Length");
			if (!R.Chunked)
			{
				long L = 0;
				if (Length.Length > 0 && (!long.TryParse(Length, out L) || L < 0))
				{
					BadRequest(400);
					return 0;
				}
				R.ContentLength = L;
			}
			FCurrentRequestParams = R;
			FBody.SetLength(0);
			FChunkLeft = -1;
			FConnStage = TSBHTTPServerConnStage.csBody;
			return End + 4;
		}

		/// <summary>Body bytes by Content-Length, or chunks (size line, data, CRLF; a zero chunk and its trailer end it).</summary>
		protected internal int ParseBody()
		{
			TElHTTPServerRequestParams R = FCurrentRequestParams;
			if (!R.Chunked)
			{
				int Take = (int)Math.Min(FInBuffer.Length, R.ContentLength - R.FContentReceived);
				FBody.Write(FInBuffer, 0, Take);
				R.FContentReceived += Take;
				return Take;
			}
			if (FChunkLeft < 0)
			{
				int Eol = IndexOf(FInBuffer, "\r\n", 0);
				if (Eol < 0)
					return 0;
				string SizeText = Encoding.ASCII.GetString(FInBuffer, 0, Eol).Split(';')[0].Trim();
				long Size;
				if (!long.TryParse(SizeText, System.Globalization.NumberStyles.HexNumber, null, out Size) || Size < 0)
				{
					BadRequest(400);
					return 0;
				}
				if (Size == 0)
				{
					// The last chunk: its line, any trailer lines, then an empty line.
					int Used = IndexOf(FInBuffer, "\r\n", Eol + 2) == Eol + 2 ? Eol + 4 : IndexOf(FInBuffer, "\r\n\r\n", Eol + 2) + 4;
					if (Used < 4)
						return 0;
					R.ContentLength = R.FContentReceived;
					return Used;
				}
				FChunkLeft = Size;
				return Eol + 2;
			}
			if (FChunkLeft == 0)
			{
				if (FInBuffer.Length < 2)
					return 0;
				FChunkLeft = -1;
				return 2;
			}
			int Part = (int)Math.Min(FInBuffer.Length, FChunkLeft);
			FBody.Write(FInBuffer, 0, Part);
			R.FContentReceived += Part;
			FChunkLeft -= Part;
			return Part;
		}

		void Complete()
		{
			TElHTTPServerRequestParams R = FCurrentRequestParams;
			FConnStage = TSBHTTPServerConnStage.csHeader;
			FBody.Position = 0;
			if (OnRequestBodyReceived != null)
				OnRequestBodyReceived(this, R);
		}

		/// <summary>A request that cannot be parsed: the status goes out and the connection closes.</summary>
		protected internal void BadRequest(int StatusCode)
		{
			FClosing = true;
			SendResponse(StatusCode, new TElStringList(), null, false, false);
		}

		/// <summary>Writes a response: status line, headers, Content-Length (unless chunked) and the body, then closes the
		/// connection unless it is kept alive.</summary>
		public void SendResponse(int StatusCode, TElStringList Headers, Stream Body, bool HeadOnly, bool KeepAlive)
		{
			KeepAlive = KeepAlive && AllowKeepAlive && !FClosing;
			StringBuilder Head = new StringBuilder();
			Head.Append("HTTP/1.1 ").Append(StatusCode).Append(' ').Append(__Global.GetDefaultReasonPhrase(StatusCode)).Append("\r\n");
			for (int i = 0; i < Headers.Count; i++)
				Head.Append(Headers[i]).Append("\r\n");
			long Length = Body == null ? 0 : Body.Length - Body.Position;
			if (StatusCode >= 200 && StatusCode != 204 && StatusCode != 304)
				Head.Append("Content-Length: ").Append(Length).Append("\r\n");
			Head.Append("Connection: ").Append(KeepAlive ? "keep-alive" : "close").Append("\r\n\r\n");
			Send(Encoding.UTF8.GetBytes(Head.ToString()));
			if (Body != null && !HeadOnly)
			{
				byte[] Chunk = new byte[16384];
				int Read;
				while ((Read = Body.Read(Chunk, 0, Chunk.Length)) > 0)
					Send(SBStrUtils.__Global.SBCopy(Chunk, 0, Read));
			}
			if (!KeepAlive)
			{
				FClosing = true;
				if (FGenericOutput == null)
					Close(false);
			}
		}

		/// <summary>The status line and headers alone; the connection then carries another protocol (101).</summary>
		public void SwitchProtocols(TElStringList Headers)
		{
			StringBuilder Head = new StringBuilder("HTTP/1.1 101 Switching Protocols\r\n");
			for (int i = 0; i < Headers.Count; i++)
				Head.Append(Headers[i]).Append("\r\n");
			Send(Encoding.UTF8.GetBytes(Head.Append("\r\n").ToString()));
			FConnStage = TSBHTTPServerConnStage.csTunnel;
		}

		protected internal void Send(byte[] Data)
		{
			if (FGenericOutput != null)
				FGenericOutput.Write(Data, 0, Data.Length);
			else
				FSSLServer.SendData(Data, 0, Data.Length);
		}

		/// <summary>multipart/form-data parts, split by the multipart reader (its lookups by name and positions raise "not supported").</summary>
		public TElHTTPMultipartReaderList ParseMultipartFormData(string ContentType, Stream Stream, bool LoadContent)
		{
			TElHTTPMultipartReaderList Result = new TElHTTPMultipartReaderList();
			Result.ParseStream(ContentType, Stream);
			return Result;
		}
	}
}
