// Absent from the first commit: the simple HTTP(S) server's connection thread, written from its callers (the
// first-commit TElSimpleHTTPSServer, Core.HttpsServerComponent). It is the simple SSL server's thread with the HTTP layer
// (TElHTTPSServer) as its transport: the TLS engine under it is configured and wired by the first-commit Setup, the
// decrypted data goes to the HTTP parser, and each complete request is handled here: Basic and Digest authentication against
// the server's users (OnAuthAttempt has the last word), custom methods refused (405) unless allowed, then OnRequest; a request
// the handler leaves unhandled (and gives no other status or body) is served from DocumentRoot (GET/HEAD; "/" is
// HomePage), else 404 (405 for other methods).
// The response the handler prepares (status, headers, string/bytes/file/stream body) goes out when the handler returns.
// With AllowWebSockets a WebSocket opening handshake is answered 101 and the connection goes over to TElWebSocketServer.
// OAuth2 authentication, compression and chunked responses are not supported (requests needing them are
// refused: 401).
using System;
using System.IO;
using System.Text;
using SBHTTPSCommon;
using SBSSLServer;
using SBStringList;
using SBTCPServer;
using SBThreading;

namespace SBHTTPSServer
{
	public class TElSimpleHTTPSServerThread : TElSimpleSSLServerThread
	{
		protected internal TElHTTPSServer FHTTPSServer;
		protected internal TElHTTPServerRequestParams FRequest;
		protected internal TElHTTPServerResponseParams FResponse;
		protected internal MemoryStream FContentStream = new MemoryStream();
		protected internal Stream FResponseBody;
		protected internal bool FCloseResponseBody;
		protected internal string FRequestFilter = "";
		protected internal string FUsername = "";
		protected internal SBWebSocketServer.TElWebSocketServer FWSServer;

		public TElSimpleHTTPSServer Owner
		{
			get { return FOwner as TElSimpleHTTPSServer; }
			set { FOwner = value; }
		}

		public TElHTTPSServer HTTPSServer { get { return FHTTPSServer; } }

		public TElHTTPServerRequestParams Request { get { return FRequest; } }

		public string RequestFilter { get { return FRequestFilter; } }

		public string Username
		{
			get { return FUsername; }
			set { FUsername = value; }
		}

		protected internal override SBBaseClasses.TElTransportControlBase CreateTransport()
		{
			FHTTPSServer = new TElHTTPSServer();
			FServer = FHTTPSServer.SSLServer;
			FHTTPSServer.OnRequestBodyReceived += DoRequest;
			return FHTTPSServer;
		}

		protected internal override void Setup()
		{
			base.Setup();
			FHTTPSServer.AllowKeepAlive = Owner.AllowKeepAlive;
		}

		/// <summary>The decrypted bytes are HTTP, not the simple SSL server's data events.</summary>
		protected internal override void DoData(object Sender, byte[] Buffer)
		{
			FHTTPSServer.IntDoData(Sender, Buffer);
		}

		protected internal void DoRequest(object Sender, TElHTTPServerRequestParams RequestInfo)
		{
			TElSimpleHTTPSServer Server = Owner;
			FRequest = RequestInfo;
			FContentStream.SetLength(0);
			FHTTPSServer.Body.WriteTo(FContentStream);
			FContentStream.Position = 0;
			FResponse = new TElHTTPServerResponseParams();
			FResponseBody = null;
			FRequestFilter = "";
			bool HeadOnly = RequestInfo.Method == TSBHTTPMethod.hmHead;
			if (!Authorize(Server, RequestInfo))
			{
				FResponse.StatusCode = 401;
				if (Server.AuthBasic)
					FResponse.SetHeader("WWW-Authenticate", "Basic realm=\"" + Server.AuthRealm + "\"");
				if (Server.AuthDigest)
					FResponse.Headers.Add("WWW-Authenticate: " + TElDigestAuth.Challenge(Server.AuthRealm));
			}
			else if (RequestInfo.Method == TSBHTTPMethod.hmCustom && !Server.AllowCustomRequests)
				FResponse.StatusCode = 405;
			else if (Server.AllowWebSockets && IsWebSocketRequest(RequestInfo))
			{
				StartWebSocket(Server, RequestInfo);
				return;
			}
			else
			{
				bool Handled = false;
				if (Server.FOnRequest != null)
					Server.FOnRequest(Server, ConnectionId, RequestInfo, FResponse, ref Handled);
				if (!Handled && FResponse.StatusCode == 200 && FResponseBody == null)
					ServeFile(Server, RequestInfo);
			}
			SendResponse(HeadOnly, RequestInfo.KeepAlive);
		}

		/// <summary>RFC 6455 opening handshake: an HTTP/1.1 GET with a Host, Upgrade: websocket, Connection: Upgrade, a key and
		/// version 13.</summary>
		protected internal static bool IsWebSocketRequest(TElHTTPServerRequestParams R)
		{
			return R.Method == TSBHTTPMethod.hmGet && R.Version == "HTTP/1.1" && R.GetHeader("Host").Length > 0 &&
				R.GetHeader("Upgrade").ToUpperInvariant().Contains("WEBSOCKET") && R.GetHeader("Connection").ToUpperInvariant().Contains("UPGRADE") &&
				R.GetHeader("Sec-WebSocket-Key").Length > 0 && R.GetHeader("Sec-WebSocket-Version") == "13";
		}

		/// <summary>Answers 101 and hands the connection to the WebSocket framing: its messages, pongs and close go to the
		/// server's WebSocket events.</summary>
		protected internal void StartWebSocket(TElSimpleHTTPSServer Server, TElHTTPServerRequestParams R)
		{
			SBWebSocketServer.TElWebSocketServer WS = new SBWebSocketServer.TElWebSocketServer();
			WS.PeerKeyStr = R.GetHeader("Sec-WebSocket-Key");
			WS.PeerSubProtocolStr = R.GetHeader("Sec-WebSocket-Protocol");
			WS.PeerExtensionsStr = R.GetHeader("Sec-WebSocket-Extensions");
			int Query = R.URL.IndexOf('?');
			WS.PeerQueryString = Query < 0 ? "" : R.URL.Substring(Query + 1);
			WS.Send = Data => FHTTPSServer.SSLServer.SendData(Data, 0, Data.Length);
			WS.CloseControl = Silent => FHTTPSServer.Close(Silent);
			long Id = ConnectionId;
			WS.OnTextData += (s, Text, Last) => { if (Server.FOnWebSocketTextData != null) Server.FOnWebSocketTextData(Server, Id, Text, Last); };
			WS.OnBinaryData += (s, Data, Last) => { if (Server.FOnWebSocketBinaryData != null) Server.FOnWebSocketBinaryData(Server, Id, Data, Last); };
			WS.OnPong += s => { if (Server.FOnWebSocketPong != null) Server.FOnWebSocketPong(Server, Id); };
			WS.OnCloseConnection += (s, Remote, Code) => { if (Server.FOnWebSocketCloseConnection != null) Server.FOnWebSocketCloseConnection(Server, Id, Remote, Code); };
			TElStringList Headers = new TElStringList();
			Headers.Add("Upgrade: websocket");
			Headers.Add("Connection: Upgrade");
			Headers.Add("Sec-WebSocket-Accept: " + WS.GetMetaClass().CreateWebSocketAccept(WS.PeerKeyStr));
			FWSServer = WS;
			FHTTPSServer.OnTunnelData += WS.HandleData;
			FHTTPSServer.SwitchProtocols(Headers);
			if (Server.FOnWebSocketOpenConnection != null)
				Server.FOnWebSocketOpenConnection(Server, Id, WS);
		}

		/// <summary>Basic or Digest credentials checked against the server's users; OnAuthAttempt decides last. Without Basic,
		/// Digest (and OAuth2, which is not supported) every request passes.</summary>
		protected internal bool Authorize(TElSimpleHTTPSServer Server, TElHTTPServerRequestParams RequestInfo)
		{
			if (!Server.AuthBasic && !Server.AuthDigest && !Server.AuthOAuth2)
				return true;
			if (RequestInfo.Method == TSBHTTPMethod.hmOptions && Server.AllowOptionsResponseWithoutAuth)
				return true;
			string User;
			bool Allow = CheckCredentials(Server, ConnectionId, Server.Users, Server.AuthBasic, Server.AuthDigest, Server.AuthRealm, Server.AuthDigestExpire, Server.FOnAuthAttempt, RequestInfo, out User);
			if (Allow)
				FUsername = User;
			return Allow;
		}

		/// <summary>The Basic or Digest credentials of a request checked against Users; OnAuthAttempt (with Server as the
		/// sender) decides last. Also the WebDAV server's connection thread's check.</summary>
		internal static bool CheckCredentials(object Server, long ConnectionId, TElHTTPSUsers Users, bool AuthBasic, bool AuthDigest, string Realm, int DigestExpire,
			TSBSimpleHTTPSServerAuthAttemptEvent OnAuthAttempt, TElHTTPServerRequestParams RequestInfo, out string User)
		{
			string Auth = RequestInfo.GetHeader("Authorization");
			string Password = "";
			bool Allow, Digest = AuthDigest && Auth.StartsWith("Digest ", StringComparison.OrdinalIgnoreCase);
			User = null;
			if (Digest)
				Allow = TElDigestAuth.Check(Users, Realm, DigestExpire, RequestInfo, Auth, out User);
			else
			{
				if (!AuthBasic || !Auth.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
					return false;
				if (!DecodeBasicCredentials(Auth, out User, out Password))
					return false;
				int Index = Users.IndexOfUser(User);
				Allow = Index >= 0 && Users[Index].IsValidPassword(Password);
			}
			if (OnAuthAttempt != null)
				OnAuthAttempt(Server, ConnectionId, RequestInfo.MethodStr, RequestInfo.URL, Digest ? "Digest" : "Basic", User, Password, ref Allow);
			return Allow;
		}

		/// <summary>The user and password a "Basic " Authorization value carries; false when they cannot be read.</summary>
		internal static bool DecodeBasicCredentials(string Auth, out string User, out string Password)
		{
			User = Password = null;
			string Pair;
			try
			{
				Pair = Encoding.UTF8.GetString(Convert.FromBase64String(Auth.Substring(6).Trim()));
			}
			catch (FormatException)
			{
				return false;
			}
			int Colon = Pair.IndexOf(':');
			if (Colon < 0)
				return false;
			User = Pair.Substring(0, Colon);
			Password = Pair.Substring(Colon + 1);
			return true;
		}

		/// <summary>GET/HEAD of a file under DocumentRoot ("/" is HomePage, ".." is refused); else 404, or 405 for other
		/// methods.</summary>
		protected internal void ServeFile(TElSimpleHTTPSServer Server, TElHTTPServerRequestParams RequestInfo)
		{
			if (RequestInfo.Method != TSBHTTPMethod.hmGet && RequestInfo.Method != TSBHTTPMethod.hmHead)
			{
				FResponse.StatusCode = 405;
				return;
			}
			string Path = __Global.RemoveURLParams(__Global.URLExtractPath(RequestInfo.URL));
			if (Path == "/" || Path == "")
				Path = Server.HomePage;
			Path = SBEncoding.__Global.URLDecode(Path, false);
			FResponse.StatusCode = 404;
			if (SBStrUtils.__Global.StringIsEmpty(Server.DocumentRoot) || Path.Contains(".."))
				return;
			string FileName = Server.AppendSlash(Server.DocumentRoot) + Path.TrimStart('/').Replace('/', System.IO.Path.DirectorySeparatorChar);
			if (!File.Exists(FileName))
				return;
			Stream Data = Server.OpenFileStream(ConnectionId, FileName);
			if (Data == null)
				return;
			FResponse.StatusCode = 200;
			FResponseBody = Data;
			FCloseResponseBody = true;
		}

		protected internal void SendResponse(bool HeadOnly, bool KeepAlive)
		{
			TElStringList Headers = new TElStringList();
			if (FResponse.ContentType.Length > 0)
				Headers.Add("Content-Type: " + FResponse.ContentType);
			for (int i = 0; i < FResponse.Headers.Count; i++)
				Headers.Add(FResponse.Headers[i]);
			if (Owner.FOnPreparedHeaders != null)
				Owner.FOnPreparedHeaders(Owner, ConnectionId, Headers);
			try
			{
				FHTTPSServer.SendResponse(FResponse.StatusCode, Headers, FResponseBody, HeadOnly, KeepAlive);
			}
			finally
			{
				if (FResponseBody != null && FCloseResponseBody)
					FResponseBody.Dispose();
				FResponseBody = null;
			}
		}

		public Stream GetRequestStream()
		{
			FContentStream.Position = 0;
			return FContentStream;
		}

		public byte[] GetRequestBytes()
		{
			return FContentStream.ToArray();
		}

		public string GetRequestString()
		{
			return SBStrUtils.__Global.UTF8ToStr(FContentStream.ToArray());
		}

		public string GetRequestHeader(string Header)
		{
			return FRequest == null ? "" : FRequest.GetHeader(Header);
		}

		public string GetResponseHeader(string Header)
		{
			return FResponse == null ? "" : FResponse.GetHeader(Header);
		}

		public bool SetResponseHeader(string Header, string Value)
		{
			if (FResponse == null)
				return false;
			FResponse.SetHeader(Header, Value);
			return true;
		}

		public void SetRequestFilter(string Filter)
		{
			FRequestFilter = Filter;
		}

		public void SetResponseStatus(int StatusCode)
		{
			FResponse.StatusCode = StatusCode;
		}

		/// <summary>ExtraHeaders: "Name: Value" lines (CRLF-separated) added to the response.</summary>
		public void SetResponseBytes(byte[] Data, string ContentType, string ExtraHeaders)
		{
			SetResponseStream(new MemoryStream(Data ?? new byte[0]), true, ContentType, ExtraHeaders);
		}

		public void SetResponseString(string Data, string ContentType, string ExtraHeaders)
		{
			SetResponseBytes(SBStrUtils.__Global.StrToUTF8(Data), ContentType, ExtraHeaders);
		}

		public void SetResponseFile(string FilePath, string ContentType, string ExtraHeaders)
		{
			SetResponseStream(new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read), true, ContentType, ExtraHeaders);
		}

		public void SetResponseStream(Stream Data, bool CloseStream, string ContentType, string ExtraHeaders)
		{
			if (FResponseBody != null && FCloseResponseBody)
				FResponseBody.Dispose();
			FResponseBody = Data;
			FCloseResponseBody = CloseStream;
			if (!SBStrUtils.__Global.StringIsEmpty(ContentType))
				FResponse.ContentType = ContentType;
			if (!SBStrUtils.__Global.StringIsEmpty(ExtraHeaders))
				foreach (string Line in ExtraHeaders.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
					if (Line.IndexOf(':') > 0)
						FResponse.SetHeader(Line.Substring(0, Line.IndexOf(':')).Trim(), Line.Substring(Line.IndexOf(':') + 1).Trim());
		}

		protected internal SBWebSocketServer.TElWebSocketServer WebSocket()
		{
			if (FWSServer == null || !FWSServer.Active)
				throw new EElSimpleHTTPSServerError(__Global.SMethodSupportedInWSMode);
			return FWSServer;
		}

		public void SendWSData(byte[] Buf)
		{
			WebSocket().SendData(Buf);
		}

		public void SendWSData(Stream Strm)
		{
			MemoryStream Data = new MemoryStream();
			Strm.CopyTo(Data);
			WebSocket().SendData(Data.ToArray());
		}

		public void SendWSText(string Text)
		{
			WebSocket().SendText(Text);
		}

		public void SendWSPing()
		{
			WebSocket().Ping();
		}

		/// <summary>A request handled without a socket: the bytes in, the response bytes out.</summary>
		public byte[] ProcessGenericRequest(long ConnectionId, byte[] RequestData)
		{
			FConnectionId = ConnectionId;
			FHTTPSServer.FGenericOutput = new MemoryStream();
			FHTTPSServer.IntDoData(this, RequestData);
			return FHTTPSServer.FGenericOutput.ToArray();
		}

		/// <summary>Headers (the request line and header lines) and body given apart; the response goes to ResponseData.</summary>
		public void ProcessGenericRequest(long ConnectionId, string Headers, Stream RequestData, Stream ResponseData)
		{
			MemoryStream Request = new MemoryStream();
			byte[] Head = Encoding.UTF8.GetBytes(Headers.TrimEnd('\r', '\n') + "\r\n\r\n");
			Request.Write(Head, 0, Head.Length);
			if (RequestData != null)
				RequestData.CopyTo(Request);
			byte[] Response = ProcessGenericRequest(ConnectionId, Request.ToArray());
			ResponseData.Write(Response, 0, Response.Length);
		}

		public override TElThread.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		public new class MetaClass : TElSimpleSSLServerThread.MetaClass
		{
			public new static readonly TElSimpleHTTPSServerThread.MetaClass Instance = new TElSimpleHTTPSServerThread.MetaClass();

			protected internal MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElSimpleHTTPSServerThread);
			}
		}
	}
}
