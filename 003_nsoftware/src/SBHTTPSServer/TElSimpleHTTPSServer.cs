/*
 * Runs an HTTP(S) server on top of the SSL server base class, serving files through a disk
 * file-system adapter whose base path is the document root. Each client is handled by a
 * TElSimpleHTTPSServerThread. Each public per-connection method takes FConnectionsAccess (read
 * side for queries, write side for response and WebSocket calls), resolves the ID with
 * GetConnection and delegates to that thread. Request bodies can pass through a request filter,
 * chosen per connection or else server-wide, which InternalFilterRequestElement applies to pick
 * URL-encoded parameters or multipart parts. ProcessGenericRequest runs one request through a
 * temporary thread that is registered only for the length of the call.
 */
using System;
using System.IO;

using SBSSLServer;
using SBCustomFSAdapter;
using SBTCPServer;
using SBStringList;

using SBUtils;
using SBDiskFSAdapter;
using SBConstants;
using SBStrUtils;
using SBHTTPSCommon;
using SBBufferUtils;
using SBEncoding;
using SBJWCrypto;

using static SBUtils.__Global;
using static SBStrUtils.__Global;

namespace SBHTTPSServer {

	/// <summary>
	/// Settings and event handlers live in protected internal fields, exposed through the
	/// properties and events at the end of the class.
	/// </summary>
	public class TElSimpleHTTPSServer : TElSimpleSSLServer {
		
		protected internal string FTempDir;
		protected internal bool FAllowKeepAlive;
		protected internal string FAuthRealm;
		protected internal bool FAuthBasic;
		protected internal bool FAuthDigest;
		protected internal int FAuthDigestExpire;
		protected internal bool FAuthOAuth2;
		protected internal bool FCloseConnectionOnUnauthorizedData;
		protected internal bool FSendForbiddenAuto;
		protected internal bool FUseChunkedTransfer;
		protected internal bool FUseCompression;
		protected internal int FCompressionLevel;

		protected internal TElDiskFileSystemAdapter FDiskFSAdapter;
		protected internal TElHTTPSUsers FUsers;

		protected internal bool FAllowWebSockets;
		protected internal bool FAllowCustomRequests;
		protected internal bool FAllowOptionsResponseWithoutAuth;
		
		protected internal string FHomePage;
		protected internal string FRequestFilter;
		
		protected internal bool FOAuthAllowAccessByDefault;
		protected internal bool FOAuthAutoValidateTokens;
		protected internal string FOAuthIntrospectionClientID;
		protected internal string FOAuthIntrospectionClientSecret;
		protected internal string FOAuthIntrospectionURL;
		protected internal TElJWKeySet FOAuthTokenValidationKeys;
		protected internal TElOAuthTokenCache FOAuthTokens;
		protected internal TElOAuthScopes FOAuthScopes;

		protected internal TSBSimpleHTTPSServerFileErrorEvent FOnFileError;
		protected internal TSBSimpleHTTPSServerRequestEvent FOnRequest;
		protected internal TSBSimpleHTTPSServerAuthAttemptEvent FOnAuthAttempt;
		protected internal TSBSimpleHTTPSServerPreparedHeadersEvent FOnPreparedHeaders;
		protected internal TSBSimpleHTTPSServerResolveOAuth2UserEvent FOnResolveOAuth2User;

		protected internal TSBSimpleHTTPSWSBinaryDataEvent FOnWebSocketBinaryData;
		protected internal TSBSimpleHTTPSWSTextDataEvent FOnWebSocketTextData;
		protected internal TSBSimpleHTTPSWSPongEvent FOnWebSocketPong;
		protected internal TSBSimpleHTTPSWSCloseConnectionEvent FOnWebSocketCloseConnection;
		protected internal TSBSimpleHTTPSWSOpenConnectionEvent FOnWebSocketOpenConnection;

		/// <summary>
		/// Leaves Path unchanged if it already ends with either of the adapter's two separators;
		/// otherwise appends the primary one. For example, with a primary separator of '/', "docs"
		/// becomes "docs/" and "docs/" is returned as is.
		/// </summary>
		protected internal string AppendSlash(string Path) {
			string Result = Path;
			if (
				!(StringEndsWith(Path, new string(FDiskFSAdapter.PathSeparator, 1)) || StringEndsWith(Path, new string(FDiskFSAdapter.PathSeparator2, 1)))
			) {
				Result = Path + new string(FDiskFSAdapter.PathSeparator, 1);
			}
			return Result;
		}

		/// <summary>
		/// The adapter reports failure as a nonzero code, not as an exception. The open mode is
		/// passed as given, and the share mode denies writers while the stream is open.
		/// </summary>
		protected internal Stream OpenFileStream(long ConnectionId, string FileName) {
			int Err;
			Stream Result = null;
			object _Result;
			Err = FDiskFSAdapter.GetFileStream(FileName, 1U, TSBFileShareMode.ssmDenyWrite, ref Result);
			// The stream is freed and the error reported only when a file-error handler is
			// attached. Without one, whatever stream the adapter returned is handed back whatever
			// the code was.
			if (Err != 0 && FOnFileError != null) {
				_Result = Result;
				FreeAndNil(ref _Result);
				Result = (Stream)_Result;
				FOnFileError(this, ConnectionId, FileName, Err);
			}
			return Result;
		}

		/// <summary>
		/// Uses the no-lock lookup, so every caller must already hold FConnectionsAccess. The ID is
		/// narrowed to int for the lookup. It throws both for an unknown ID and for a client thread
		/// of some other type, because the "as" cast yields null in either case.
		/// </summary>
		protected internal TElSimpleHTTPSServerThread GetConnection(long ConnectionId) {
			TElSimpleHTTPSServer Self = this;
			TElSimpleHTTPSServerThread Result = Self.GetClientThreadByIDNoLock((int)(ConnectionId)) as TElSimpleHTTPSServerThread;
			if (Result == null) {
				throw (new EElSimpleHTTPSServerError("Wrong HTTP(S) connection ID"));
			}

			return Result;
		}

		/// <summary>
		/// There is no separate document-root field; the value is the adapter's BasePath, so the
		/// getter and setter always agree with the path used for file access.
		/// </summary>
		protected internal string GetDocumentRoot() {
			string Result = FDiskFSAdapter.BasePath;
			return Result;
		}

		protected internal void SetDocumentRoot(string Value) {
			FDiskFSAdapter.BasePath = Value;
		}

		/// <summary>
		/// Supplies the client thread type this server works with; GetConnection treats any other
		/// type as an unknown connection.
		/// </summary>
		protected internal override TElTCPServerClientThread CreateSessionThread() {
			TElTCPServerClientThread Result = new TElSimpleHTTPSServerThread();
			return Result;
		}

		/// <summary>
		/// String variant: no stream is passed, so the position and size outputs are thrown away
		/// and a multipart part comes back as a copy of its content.
		/// </summary>
		protected internal byte[] FilterRequestElement(TElSimpleHTTPSServerThread Client, string DefRequestString, string Filter) {
			TElSimpleHTTPSServer Self = this;
			long tmp1 = 0; long tmp2 = 0;

			byte[] Result = Self.InternalFilterRequestElement(Client, DefRequestString, null, Filter, ref tmp1, ref tmp2);

			return Result;
		}

		/// <summary>
		/// Stream variant: for a multipart part it reports where the part lies through Position and
		/// Size instead of copying it.
		/// </summary>
		protected internal byte[] FilterRequestElement(TElSimpleHTTPSServerThread Client, Stream Stream, string Filter,
			ref long Position, ref long Size) {
			TElSimpleHTTPSServer Self = this;
			byte[] Result = Self.InternalFilterRequestElement(Client, "", Stream, Filter, ref Position, ref Size);
			return Result;
		}

		/// <summary>
		/// Stream mode versus string mode is decided only by whether Stream is null. The body is
		/// decoded, parsed as parameters or multipart parts, and then narrowed to the element the
		/// filter names. A filter that names no element returns the whole decoded text.
		/// </summary>
		protected internal byte[] InternalFilterRequestElement(TElSimpleHTTPSServerThread Client, string DefRequestString, Stream Stream, string Filter,
			ref long Position, ref long Size) {
			bool IsParams = default(bool);
			bool IsMultipart = default(bool);
			TElStringList Params = default(TElStringList);
			int idx = default(int);
			string SIdx = null;
			string Proto = null, User = null, Password = null, Host = null, Path = null, Params_ = null;
			string Query = null;
			string OutData = null;
			ushort Port = default(ushort);
			TElHTTPMultipartReaderList Parts;
			TElHTTPMultipartReaderPart Part;
			bool RestorePosition;
			byte[] Result;
			OutData = DefRequestString;
			RestorePosition = !(Stream == null);
			// Both content-type checks are case-insensitive prefix tests, so a type carrying a
			// charset or boundary suffix still matches.
			IsParams = StringStartsWith(StringToLower(Client.Request.ContentType), StringToLower("application/x-www-form-urlencoded"));
			IsMultipart = StringStartsWith(StringToLower(Client.Request.ContentType), StringToLower("multipart/form-data"));
			// An empty body (a zero-length stream, or an empty string in string mode) falls back
			// to the URL's query string and is treated as parameters whatever the content type.
			// For example, "GET /a?x=1&y=2" with no body gives OutData "x=1&y=2" and IsParams
			// true.
			if ((RestorePosition && Stream.Length == 0) || (!RestorePosition && StringIsEmpty(OutData))) {
				ParseURL(Client.Request.URL, true, ref Proto, ref User, ref Password, ref Host, ref Port, ref Path, ref Params_, ref Query);
				IsParams = true;
				OutData = Query;
			}

			byte[] tmpArr = null;
			object tmpObj1, tmpObj2;
			
			if (!IsMultipart) {
				// In stream mode OutData is still "" unless the query fallback filled it. In that
				// case the whole stream is read from position 0 and decoded as UTF-8 before
				// URL-decoding.
				if (RestorePosition && OutData == "") {
					Stream.Position = 0;
					SetLength(ref tmpArr, (int)Stream.Length);
					Stream.Read(tmpArr, 0, tmpArr != null ? tmpArr.Length : 0);
					OutData = UTF8ToStr(tmpArr);
				}
				// Multipart bodies skip URL-decoding; every other body is decoded, with the
				// parameter flag passed along.
				OutData = SBEncoding.__Global.URLDecode(OutData, IsParams);
			}
			if (IsParams) {
				Params = new TElStringList();
				try {
					TElHTTPUtils.ParseHTTPParameters(OutData, Params);
					// "params", in any case, returns the parsed list as text. An index filter is
					// accepted only with a lower-case or capitalised "params[" prefix.
					if (StringEqualsIgnoreCase(Filter, "params")) {
						OutData = Params.Text;
					} else if (StringStartsWith(Filter, "params[") || StringStartsWith(Filter, "Params[")) {
						try {
							SIdx = __Global.ExtractFilterIndex(Filter, "Wrong request filter string format");
							idx = StrToInt(SIdx);
							// This throw is caught by the handler below, so an out-of-range number
							// ends up on the same path as a non-numeric index. For example,
							// "params[5]" with two parameters is not quoted and so rethrows the
							// format error.
							if (idx < 0 || idx >= Params.Count) {
								throw (new EElSimpleHTTPSServerError("Wrong request filter string format"));
							}

							OutData = Params[idx];
						} catch (Exception) {
							// A quoted index selects by name: with body "a=1&b=2", "params['b']"
							// strips the quotes and returns Params.Value("b").
							if (StringStartsWith(SIdx, "'") && StringEndsWith(SIdx, new string('\'', 1))) {
								SIdx = StringSubstring(SIdx, 1, (SIdx != null ? SIdx.Length : 0) - 2);
								OutData = Params.Value(SIdx);
							} else {
								throw (new EElSimpleHTTPSServerError("Wrong request filter string format"));
							}
						}

					}
					// Reached for every filter in this branch. A filter that matched neither form
					// leaves OutData as the full decoded text.
					Result = StrToUTF8(OutData);
				} finally {
					tmpObj1 = Params;
					FreeAndNil(ref tmpObj1);
					Params = (TElStringList)tmpObj1;
				}
			} else if (IsMultipart && (StringStartsWith(Filter, "parts[") || StringStartsWith(Filter, "Parts["))) {
				// The body is taken from the connection, not from the Stream argument, and rewound
				// before parsing, so the parser always starts at the first byte.
				Stream = Client.GetRequestStream();
				Stream.Position = 0;
				Parts = Client.HTTPSServer.ParseMultipartFormData(Client.Request.ContentType, Stream, false);
				try {
					try {
						SIdx = __Global.ExtractFilterIndex(Filter, "Wrong request filter string format");
						idx = StrToInt(SIdx);
						if (idx < 0 || idx >= Parts.Count) {
							throw (new EElSimpleHTTPSServerError("Wrong request filter string format"));
						}
						Part = Parts.get_ValuesByIndex(idx);
					} catch (Exception) {
						if (StringStartsWith(SIdx, "'") && StringEndsWith(SIdx, new string('\'', 1))) {
							SIdx = StringSubstring(SIdx, 1, (SIdx != null ? SIdx.Length : 0) - 2);
							Part = Parts[SIdx];
							if (Part == null) {
								Part = Parts.get_ValuesByFileName(SIdx);
							}
						} else {
							throw (new EElSimpleHTTPSServerError("Wrong request filter string format"));
						}
					}
					// A name that matches neither a part name nor a file name leaves Part null and
					// is reported as a format error.
					if (Part == null) {
						throw (new EElSimpleHTTPSServerError("Wrong request filter string format"));
					}
					// In stream mode the part's location is reported and an empty array returned.
					// GetRequestStream treats an empty result as "keep the original stream", so
					// the caller reads the part in place from Position for Size bytes.
					if (RestorePosition) {
						Position = Part.ContentStartPos;
						Size = Part.ContentSize;
						Result = EmptyArray();
					} else {
						Result = SBBufferUtils.__Global.CloneArray(Part.Content);
					}
				} finally {
					// The parsed part list is freed on every path, including the format errors
					// thrown above.
					tmpObj2 = Parts;
					FreeAndNil(ref tmpObj2);
					Parts = (TElHTTPMultipartReaderList)tmpObj2;
				}
			} else {
				// Covers multipart without a parts filter and any other content type. A multipart
				// body in stream mode never had OutData filled here, so unless the query fallback
				// applied, the result is empty.
				Result = StrToUTF8(OutData);
			}
			return Result;
		}

		/// <summary>
		/// Returns null when no handler is attached, but an empty string when a handler runs and
		/// leaves the value untouched. Callers can tell "no resolver" from "resolved to nothing"
		/// this way.
		/// </summary>
		protected internal string ResolveOAuthUser(long ConnectionId, string RemoteUser) {
			string As, Result = default(string);
			if (FOnResolveOAuth2User == null) {
				return Result;
			}
			As = EmptyString;
			FOnResolveOAuth2User(this, ConnectionId, RemoteUser, ref As);
			Result = As;
			return Result;
		}

		/// <summary>
		/// The current keys are cleared first, so null or an empty set leaves no validation keys.
		/// Each key is copied into a new object owned by FOAuthTokenValidationKeys, and the caller
		/// keeps ownership of NewKeys.
		/// </summary>
		protected internal void SetOAuthTokenValidationKeys(TElJWKeySet NewKeys) {
			int i;
			TElJWKey Key;
			FOAuthTokenValidationKeys.Clear();
			if (NewKeys == null || NewKeys.Count == 0) {
				return;
			}
			for (i = 0; i < NewKeys.Count; i++) {
				Key = new TElJWKey(null);
				try {
					Key.Assign(NewKeys[i]);
					FOAuthTokenValidationKeys.AddKey(Key);
				} catch (Exception) {
					object tmpObj1;
					tmpObj1 = Key;
					FreeAndNil(ref tmpObj1);
					Key = (TElJWKey)tmpObj1;
					throw;
				}
			}
		}

		public TElSimpleHTTPSServer() : base() {
			// The defaults leave Basic, Digest and OAuth2 authentication, WebSockets, custom
			// requests, chunked transfer and compression all off. Keep-alive, automatic forbidden
			// responses and closing on unauthorized data are on.
			FSendForbiddenAuto = true;
			FAuthRealm = "SecureBlackbox";
			FCloseConnectionOnUnauthorizedData = true;
			FTempDir = "";
			FAllowKeepAlive = true;
			FAuthBasic = false;
			FAuthOAuth2 = false;
			FAuthDigest = false;
			FAuthDigestExpire = 20;
			FUseChunkedTransfer = false;
			FUseCompression = false;
			FCompressionLevel = 6;
			FAllowWebSockets = false;
			FAllowCustomRequests = false;
			FAllowOptionsResponseWithoutAuth = false;
			FHomePage = "/index.html";
			FRequestFilter = "";
			FDiskFSAdapter = new TElDiskFileSystemAdapter();
			FUsers = new TElHTTPSUsers(this);
			// The realm is copied into the users object only here. The AuthRealm setter updates
			// FAuthRealm alone, so the users object keeps the value it had at construction.
			FUsers.AuthRealm = FAuthRealm;

			FOAuthAllowAccessByDefault = true;
			FOAuthAutoValidateTokens = false;
			FOAuthIntrospectionClientID = EmptyString;
			FOAuthIntrospectionClientSecret = EmptyString;
			FOAuthIntrospectionURL = EmptyString;

			FOAuthTokenValidationKeys = new TElJWKeySet(null);
			FOAuthTokens = new TElOAuthTokenCache(this);
			FOAuthScopes = new TElOAuthScopes();
		}

		/// <summary>
		/// Frees every object the constructor created before calling the base destructor. It frees
		/// whatever object FOAuthScopes holds at that moment, including one assigned through the
		/// OAuthScopes property.
		/// </summary>
		public override void Destroy() {
			object Temp;
			Temp = FUsers;
			FreeAndNil(ref Temp);
			FUsers = (TElHTTPSUsers)Temp;
			Temp = FDiskFSAdapter;
			FreeAndNil(ref Temp);
			FDiskFSAdapter = (TElDiskFileSystemAdapter)Temp;
			ReleaseString(ref FTempDir);
			ReleaseString(ref FAuthRealm);
			ReleaseString(ref FHomePage);
			ReleaseString(ref FRequestFilter);

			Temp = FOAuthTokens;
			FreeAndNil(ref Temp);
			FOAuthTokens = (TElOAuthTokenCache)Temp;
			Temp = FOAuthScopes;
			FreeAndNil(ref Temp);
			FOAuthScopes = (TElOAuthScopes)Temp;
			Temp = FOAuthTokenValidationKeys;
			FreeAndNil(ref Temp);
			FOAuthTokenValidationKeys = (TElJWKeySet)Temp;
			ReleaseString(ref FOAuthIntrospectionClientID);
			ReleaseString(ref FOAuthIntrospectionClientSecret);
			ReleaseString(ref FOAuthIntrospectionURL);

			base.Destroy();
		}

		public string GetRequestUsername(long ConnectionId) {
			TElSimpleHTTPSServer Self = this;
			// The read lock spans both the lookup and the read. The finally block releases it even
			// when GetConnection throws for an unknown ID.
			FConnectionsAccess.WaitToRead();
			try {
				TElSimpleHTTPSServerThread Conn = Self.GetConnection(ConnectionId);
				return Conn.Username;
			} finally {
				FConnectionsAccess.Done();
			}
		}

		public Stream GetRequestStream(long ConnectionId) {
			TElSimpleHTTPSServer Self = this;
			long tmp1 = 0; long tmp2 = 0;
			Stream Result = Self.GetRequestStream(ConnectionId, ref tmp1, ref tmp2);
			return Result;
		}

		/// <summary>
		/// Position and Size start as 0 and -1 and change only when a multipart part filter in
		/// stream mode reports a part's location. With no filter at either level, the connection's
		/// stream is returned unchanged.
		/// </summary>
		public Stream GetRequestStream(long ConnectionId, ref long Position, ref long Size) {
			TElSimpleHTTPSServer Self = this;
			string Filter;
			byte[] Filtered;
			Stream Result;
			Position = 0;
			Size = -1;
			FConnectionsAccess.WaitToRead();
			try {
				TElSimpleHTTPSServerThread Conn = Self.GetConnection(ConnectionId);
				Result = Conn.GetRequestStream();
				if (StringIsEmpty(FRequestFilter) && StringIsEmpty(Conn.RequestFilter)) {
					return Result;
				}

				// A filter set on the connection takes precedence over the server-wide one; the
				// server-wide filter applies only when the connection has none.
				if (!StringIsEmpty(Conn.RequestFilter)) {
					Filter = Conn.RequestFilter;
				} else {
					Filter = FRequestFilter;
				}
				Filtered = Self.FilterRequestElement(Conn, Result, Filter, ref Position, ref Size);
				// Non-empty filtered bytes overwrite the connection's content stream, which is
				// truncated, written and rewound before being returned. Later reads of that
				// connection's body see the filtered data.
				if ((Filtered != null ? Filtered.Length : 0) > 0) {
					Conn.FContentStream.SetLength(0);
					Conn.FContentStream.Write(Filtered, 0, Filtered != null ? Filtered.Length : 0);
					Conn.FContentStream.Position = 0;
					Result = Conn.FContentStream;
				}
			} finally {
				FConnectionsAccess.Done();
			}
			return Result;
		}

		/// <summary>
		/// The body bytes are decoded as UTF-8 and filtered in string mode, so a multipart part
		/// filter yields a copy of the part's content rather than its location.
		/// </summary>
		public byte[] GetRequestBytes(long ConnectionId) {
			TElSimpleHTTPSServer Self = this;
			byte[] Result;
			FConnectionsAccess.WaitToRead();
			try {
				TElSimpleHTTPSServerThread Conn = Self.GetConnection(ConnectionId);
				Result = Conn.GetRequestBytes();
				if (StringIsEmpty(FRequestFilter) && StringIsEmpty(Conn.RequestFilter)) {
					return Result;
				}

				string Filter;
				if (!StringIsEmpty(Conn.RequestFilter)) {
					Filter = Conn.RequestFilter;
				} else {
					Filter = FRequestFilter;
				}
				Result = Self.FilterRequestElement(Conn, UTF8ToStr(Result), Filter);
			} finally {
				FConnectionsAccess.Done();
			}
			return Result;
		}

		/// <summary>
		/// Same selection as GetRequestBytes; the filtered bytes are decoded as UTF-8 again before
		/// being returned.
		/// </summary>
		public string GetRequestString(long ConnectionId) {
			TElSimpleHTTPSServer Self = this;
			string Result;
			FConnectionsAccess.WaitToRead();
			try {
				TElSimpleHTTPSServerThread Conn = Self.GetConnection(ConnectionId);
				Result = Conn.GetRequestString();
				if (StringIsEmpty(FRequestFilter) && StringIsEmpty(Conn.RequestFilter)) {
					return Result;
				}

				string Filter;
				if (!StringIsEmpty(Conn.RequestFilter)) {
					Filter = Conn.RequestFilter;
				} else {
					Filter = FRequestFilter;
				}
				Result = UTF8ToStr(Self.FilterRequestElement(Conn, Result, Filter));
			} finally {
				FConnectionsAccess.Done();
			}
			return Result;
		}

		public string GetRequestFilter(long ConnectionId) {
			TElSimpleHTTPSServer Self = this;
			TElSimpleHTTPSServerThread Conn;
			string Result;
			// A negative ID returns the server-wide filter without taking the lock. For a real
			// connection only its own filter is returned, with no fallback to the server-wide
			// value.
			if (ConnectionId < 0) {
				Result = FRequestFilter;
				return Result;
			}
			FConnectionsAccess.WaitToRead();
			try {
				Conn = Self.GetConnection(ConnectionId);
				Result = Conn.RequestFilter;
			} finally {
				FConnectionsAccess.Done();
			}
			return Result;
		}

		public string GetRequestFilter() {
			TElSimpleHTTPSServer Self = this;
			string Result = Self.GetRequestFilter(-1);
			return Result;
		}

		public string GetRequestHeader(long ConnectionId, string Header) {
			TElSimpleHTTPSServer Self = this;
			FConnectionsAccess.WaitToRead();
			try {
				TElSimpleHTTPSServerThread Conn = Self.GetConnection(ConnectionId);
				return Conn.GetRequestHeader(Header);
			} finally {
				FConnectionsAccess.Done();
			}
		}


		public string GetResponseHeader(long ConnectionId, string Header) {
			TElSimpleHTTPSServer Self = this;
			FConnectionsAccess.WaitToRead();
			try {
				TElSimpleHTTPSServerThread Conn = Self.GetConnection(ConnectionId);
				return Conn.GetResponseHeader(Header);
			} finally {
				FConnectionsAccess.Done();
			}
		}

		/// <summary>
		/// Returns whatever the connection thread reports for the header assignment.
		/// </summary>
		public bool SetResponseHeader(long ConnectionId, string Header, string Value) {
			TElSimpleHTTPSServer Self = this;
			FConnectionsAccess.WaitToRead();
			try {
				TElSimpleHTTPSServerThread Conn = Self.GetConnection(ConnectionId);
				return Conn.SetResponseHeader(Header, Value);
			} finally {
				FConnectionsAccess.Done();
			}
		}

		/// <summary>
		/// The shorter overloads chain down, filling the missing content type and response filter
		/// with empty strings. What an empty value means is left to the connection thread.
		/// </summary>
		public void SetResponseString(long ConnectionId, string Data) {
			TElSimpleHTTPSServer Self = this;
			Self.SetResponseString(ConnectionId, Data, "");
		}

		public void SetResponseString(long ConnectionId, string Data, string ContentType) {
			TElSimpleHTTPSServer Self = this;
			Self.SetResponseString(ConnectionId, Data, ContentType, "");
		}

		public void SetResponseString(long ConnectionId, string Data, string ContentType, string ResponseFilter) {
			TElSimpleHTTPSServer Self = this;
			// Response setters take the write side of the lock, unlike the request getters above.
			FConnectionsAccess.WaitToWrite();
			try {
				TElSimpleHTTPSServerThread Conn = Self.GetConnection(ConnectionId);
				Conn.SetResponseString(Data, ContentType, ResponseFilter);
			} finally {
				FConnectionsAccess.Done();
			}
		}

		/// <summary>
		/// Same overload chain as SetResponseString, ending in the thread's SetResponseFile.
		/// </summary>
		public void SetResponseFile(long ConnectionId, string FilePath) {
			TElSimpleHTTPSServer Self = this;
			Self.SetResponseFile(ConnectionId, FilePath, "");
		}

		public void SetResponseFile(long ConnectionId, string FilePath, string ContentType) {
			TElSimpleHTTPSServer Self = this;
			Self.SetResponseFile(ConnectionId, FilePath, ContentType, "");
		}

		public void SetResponseFile(long ConnectionId, string FilePath, string ContentType, string ResponseFilter) {
			TElSimpleHTTPSServer Self = this;
			FConnectionsAccess.WaitToWrite();
			try {
				TElSimpleHTTPSServerThread Conn = Self.GetConnection(ConnectionId);
				Conn.SetResponseFile(FilePath, ContentType, ResponseFilter);
			} finally {
				FConnectionsAccess.Done();
			}
		}

		/// <summary>
		/// Same overload chain, for a byte-array body.
		/// </summary>
		public void SetResponseBytes(long ConnectionId, byte[] Data) {
			TElSimpleHTTPSServer Self = this;
			Self.SetResponseBytes(ConnectionId, Data, "");
		}

		public void SetResponseBytes(long ConnectionId, byte[] Data, string ContentType) {
			TElSimpleHTTPSServer Self = this;
			Self.SetResponseBytes(ConnectionId, Data, ContentType, "");
		}

		public void SetResponseBytes(long ConnectionId, byte[] Data, string ContentType, string ResponseFilter) {
			TElSimpleHTTPSServer Self = this;
			FConnectionsAccess.WaitToWrite();
			try {
				TElSimpleHTTPSServerThread Conn = Self.GetConnection(ConnectionId);
				Conn.SetResponseBytes(Data, ContentType, ResponseFilter);
			} finally {
				FConnectionsAccess.Done();
			}
		}

		/// <summary>
		/// CloseStream is passed through unchanged; what the thread does with the stream after
		/// sending depends on that flag.
		/// </summary>
		public void SetResponseStream(long ConnectionId, Stream Data, bool CloseStream) {
			TElSimpleHTTPSServer Self = this;
			Self.SetResponseStream(ConnectionId, Data, CloseStream, "");
		}

		public void SetResponseStream(long ConnectionId, Stream Data, bool CloseStream, string ContentType) {
			TElSimpleHTTPSServer Self = this;
			Self.SetResponseStream(ConnectionId, Data, CloseStream, ContentType, "");
		}

		public void SetResponseStream(long ConnectionId, Stream Data, bool CloseStream, string ContentType, string ResponseFilter) {
			TElSimpleHTTPSServer Self = this;
			FConnectionsAccess.WaitToWrite();
			try {
				TElSimpleHTTPSServerThread Conn = Self.GetConnection(ConnectionId);
				Conn.SetResponseStream(Data, CloseStream, ContentType, ResponseFilter);
			} finally {
				FConnectionsAccess.Done();
			}
		}

		/// <summary>
		/// The status code is passed to the thread as given, with no range check here.
		/// </summary>
		public void SetResponseStatus(long ConnectionId, int StatusCode) {
			TElSimpleHTTPSServer Self = this;
			FConnectionsAccess.WaitToWrite();
			try {
				TElSimpleHTTPSServerThread Conn = Self.GetConnection(ConnectionId);
				Conn.SetResponseStatus(StatusCode);
			} finally {
				FConnectionsAccess.Done();
			}
		}

		public void SetRequestFilter(long ConnectionId, string Filter) {
			TElSimpleHTTPSServer Self = this;
			// A negative ID sets the server-wide filter without the lock. Any other ID must
			// resolve to a live connection, or GetConnection throws.
			if (ConnectionId < 0) {
				FRequestFilter = Filter;
				return;
			}
			FConnectionsAccess.WaitToWrite();
			try {
				TElSimpleHTTPSServerThread Conn = Self.GetConnection(ConnectionId);
				Conn.SetRequestFilter(Filter);
			} finally {
				FConnectionsAccess.Done();
			}
		}

		/// <summary>
		/// Sets the server-wide filter, which connections without their own filter use.
		/// </summary>
		public void SetRequestFilter(string Filter) {
			TElSimpleHTTPSServer Self = this;
			Self.SetRequestFilter(-1, Filter);
		}

		/// <summary>
		/// WebSocket sends take the write side of the connections lock, like the response setters.
		/// </summary>
		public void SendWSData(long ConnectionId, byte[] Buf) {
			TElSimpleHTTPSServer Self = this;
			FConnectionsAccess.WaitToWrite();
			try {
				TElSimpleHTTPSServerThread Conn = Self.GetConnection(ConnectionId);
				Conn.SendWSData(Buf);
			} finally {
				FConnectionsAccess.Done();
			}
		}

		public void SendWSData(long ConnectionId, Stream Strm) {
			TElSimpleHTTPSServer Self = this;
			FConnectionsAccess.WaitToWrite();
			try {
				TElSimpleHTTPSServerThread Conn = Self.GetConnection(ConnectionId);
				Conn.SendWSData(Strm);
			} finally {
				FConnectionsAccess.Done();
			}
		}

		public void SendWSText(long ConnectionId, string Text) {
			TElSimpleHTTPSServer Self = this;
			FConnectionsAccess.WaitToWrite();
			try {
				TElSimpleHTTPSServerThread Conn = Self.GetConnection(ConnectionId);
				Conn.SendWSText(Text);
			} finally {
				FConnectionsAccess.Done();
			}
		}

		/// <summary>
		/// No payload is taken; the connection thread builds the ping.
		/// </summary>
		public void SendWSPing(long ConnectionId) {
			TElSimpleHTTPSServer Self = this;
			FConnectionsAccess.WaitToWrite();
			try {
				TElSimpleHTTPSServerThread Conn = Self.GetConnection(ConnectionId);
				Conn.SendWSPing();
			} finally {
				FConnectionsAccess.Done();
			}
		}

		/// <summary>
		/// Builds a temporary connection thread to run one request outside the listener. Owner is
		/// set before Setup, and keep-alive and SSL are turned off after Setup, so Setup's values
		/// for those two switches are overridden and the request is handled as plain HTTP.
		/// </summary>
		public byte[] ProcessGenericRequest(long ConnectionId, byte[] RequestData) {
			TElSimpleHTTPSServerThread Thread = new TElSimpleHTTPSServerThread();
			try {
				Thread.Owner = this;
				Thread.Setup();
				Thread.HTTPSServer.AllowKeepAlive = false;
				Thread.HTTPSServer.SSLMode = false;
				// Registered with AddConnection for the duration of the call only. The finally
				// block removes and frees the thread even if processing throws, so no temporary
				// thread is left behind.
				AddConnection(Thread);
				return Thread.ProcessGenericRequest(ConnectionId, RequestData);
			} finally {
				RemoveConnection(Thread);
				object tmpObj1;
				tmpObj1 = Thread;
				FreeAndNil(ref tmpObj1);
				Thread = (TElSimpleHTTPSServerThread)tmpObj1;
			}
		}

		/// <summary>
		/// Stream variant with the same lifecycle: headers and body come from the caller, and the
		/// response is written into the caller's ResponseData.
		/// </summary>
		public void ProcessGenericRequest(long ConnectionId, string Headers, Stream RequestData, Stream ResponseData) {
			TElSimpleHTTPSServerThread Thread = new TElSimpleHTTPSServerThread();
			try {
				Thread.Owner = this;
				Thread.Setup();
				Thread.HTTPSServer.AllowKeepAlive = false;
				Thread.HTTPSServer.SSLMode = false;
				AddConnection(Thread);
				Thread.ProcessGenericRequest(ConnectionId, Headers, RequestData, ResponseData);
			} finally {
				RemoveConnection(Thread);
				object tmpObj1;
				tmpObj1 = Thread;
				FreeAndNil(ref tmpObj1);
				Thread = (TElSimpleHTTPSServerThread)tmpObj1;
			}
		}

		/// <summary>
		/// The setter replaces the reference without freeing the previous object, and Destroy frees
		/// whatever object is assigned here at that time.
		/// </summary>
		public TElOAuthScopes OAuthScopes
		{
			get { return FOAuthScopes; }
			set { FOAuthScopes = value; }
		}

		/// <summary>
		/// The getter returns the live internal set. The setter copies the given keys through
		/// SetOAuthTokenValidationKeys instead of keeping the caller's object.
		/// </summary>
		public TElJWKeySet OAuthTokenValidationKeys
		{
			get { return FOAuthTokenValidationKeys; }
			set
			{
				TElSimpleHTTPSServer Self = this;
				Self.SetOAuthTokenValidationKeys(value);
			}
		}

		public string DocumentRoot
		{
			get
			{
				TElSimpleHTTPSServer Self = this;
				return Self.GetDocumentRoot();
			}
			set
			{
				TElSimpleHTTPSServer Self = this;
				Self.SetDocumentRoot(value);
			}
		}

		public string TempDir
		{
			get { return FTempDir; }
			set { FTempDir = value; }
		}

		public string HomePage
		{
			get { return FHomePage; }
			set { FHomePage = value; }
		}

		/// <summary>
		/// Reads and writes only the server-wide filter, through the ID -1 path that bypasses the
		/// connections lock.
		/// </summary>
		public string RequestFilter
		{
			get
			{
				TElSimpleHTTPSServer Self = this;
				return Self.GetRequestFilter();
			}
			set
			{
				TElSimpleHTTPSServer Self = this;
				Self.SetRequestFilter(value);
			}
		}

		/// <summary>
		/// Read-only: the users object is created in the constructor and freed in Destroy.
		/// </summary>
		public TElHTTPSUsers Users
		{
			get { return FUsers; }
		}

		public bool AllowKeepAlive
		{
			get { return FAllowKeepAlive; }
			set { FAllowKeepAlive = value; }
		}

		/// <summary>
		/// Changing this does not update FUsers.AuthRealm, which was copied in the constructor.
		/// </summary>
		public string AuthRealm
		{
			get { return FAuthRealm; }
			set { FAuthRealm = value; }
		}

		public bool AuthBasic
		{
			get { return FAuthBasic; }
			set { FAuthBasic = value; }
		}

		public bool AuthDigest
		{
			get { return FAuthDigest; }
			set { FAuthDigest = value; }
		}

		/// <summary>
		/// The default is the value set in the constructor; the unit is decided by whatever reads
		/// the field.
		/// </summary>
		public int AuthDigestExpire
		{
			get { return FAuthDigestExpire; }
			set { FAuthDigestExpire = value; }
		}

		public bool AuthOAuth2
		{
			get { return FAuthOAuth2; }
			set { FAuthOAuth2 = value; }
		}

		public bool CloseConnectionOnUnauthorizedData
		{
			get { return FCloseConnectionOnUnauthorizedData; }
			set { FCloseConnectionOnUnauthorizedData = value; }
		}

		public bool SendForbiddenAuto
		{
			get { return FSendForbiddenAuto; }
			set { FSendForbiddenAuto = value; }
		}

		public bool AllowWebSockets
		{
			get { return FAllowWebSockets; }
			set { FAllowWebSockets = value; }
		}

		public bool AllowCustomRequests
		{
			get { return FAllowCustomRequests; }
			set { FAllowCustomRequests = value; }
		}

		public bool AllowOptionsResponseWithoutAuth
		{
			get { return FAllowOptionsResponseWithoutAuth; }
			set { FAllowOptionsResponseWithoutAuth = value; }
		}

		public bool UseChunkedTransfer
		{
			get { return FUseChunkedTransfer; }
			set { FUseChunkedTransfer = value; }
		}

		public bool UseCompression
		{
			get { return FUseCompression; }
			set { FUseCompression = value; }
		}

		/// <summary>
		/// Defaults to the value set in the constructor; this class does not check the range.
		/// </summary>
		public int CompressionLevel
		{
			get { return FCompressionLevel; }
			set { FCompressionLevel = value; }
		}

		public bool OAuthAllowAccessByDefault
		{
			get { return FOAuthAllowAccessByDefault; }
			set { FOAuthAllowAccessByDefault = value; }
		}
		
		public bool OAuthAutoValidateTokens
		{
			get { return FOAuthAutoValidateTokens; }
			set { FOAuthAutoValidateTokens = value; }
		}
		
		public string OAuthIntrospectionClientID
		{
			get { return FOAuthIntrospectionClientID; }
			set { FOAuthIntrospectionClientID = value; }
		}
		
		public string OAuthIntrospectionClientSecret
		{
			get { return FOAuthIntrospectionClientSecret; }
			set { FOAuthIntrospectionClientSecret = value; }
		}
		
		public string OAuthIntrospectionURL
		{
			get { return FOAuthIntrospectionURL; }
			set { FOAuthIntrospectionURL = value; }
		}

		/// <summary>
		/// Each event combines handlers into a multicast delegate stored in its field, and the
		/// class invokes that field directly. For example, OpenFileStream calls every attached
		/// file-error handler in turn.
		/// </summary>
		public event TSBSimpleHTTPSServerFileErrorEvent OnFileError {
			add { FOnFileError = (TSBSimpleHTTPSServerFileErrorEvent) MulticastDelegate.Combine(FOnFileError, value); }
			remove {  FOnFileError = (TSBSimpleHTTPSServerFileErrorEvent) MulticastDelegate.Remove(FOnFileError, value); }
		}

		public event TSBSimpleHTTPSServerRequestEvent OnRequest {
			add { FOnRequest = (TSBSimpleHTTPSServerRequestEvent) MulticastDelegate.Combine(FOnRequest, value); }
			remove {  FOnRequest = (TSBSimpleHTTPSServerRequestEvent) MulticastDelegate.Remove(FOnRequest, value); }
		}

		public event TSBSimpleHTTPSServerAuthAttemptEvent OnAuthAttempt {
			add { FOnAuthAttempt = (TSBSimpleHTTPSServerAuthAttemptEvent) MulticastDelegate.Combine(FOnAuthAttempt, value); }
			remove {  FOnAuthAttempt = (TSBSimpleHTTPSServerAuthAttemptEvent) MulticastDelegate.Remove(FOnAuthAttempt, value); }
		}

		public event TSBSimpleHTTPSServerPreparedHeadersEvent OnPreparedHeaders {
			add { FOnPreparedHeaders = (TSBSimpleHTTPSServerPreparedHeadersEvent) MulticastDelegate.Combine(FOnPreparedHeaders, value); }
			remove {  FOnPreparedHeaders = (TSBSimpleHTTPSServerPreparedHeadersEvent) MulticastDelegate.Remove(FOnPreparedHeaders, value); }
		}

		/// <summary>
		/// With several handlers attached, ResolveOAuthUser passes the same ref string through each
		/// in order, so the last handler's value is the one returned.
		/// </summary>
		public event TSBSimpleHTTPSServerResolveOAuth2UserEvent OnResolveOAuth2User {
			add { FOnResolveOAuth2User = (TSBSimpleHTTPSServerResolveOAuth2UserEvent) MulticastDelegate.Combine(FOnResolveOAuth2User, value); }
			remove {  FOnResolveOAuth2User = (TSBSimpleHTTPSServerResolveOAuth2UserEvent) MulticastDelegate.Remove(FOnResolveOAuth2User, value); }
		}

		public event TSBSimpleHTTPSWSBinaryDataEvent OnWebSocketBinaryData {
			add { FOnWebSocketBinaryData = (TSBSimpleHTTPSWSBinaryDataEvent) MulticastDelegate.Combine(FOnWebSocketBinaryData, value); }
			remove {  FOnWebSocketBinaryData = (TSBSimpleHTTPSWSBinaryDataEvent) MulticastDelegate.Remove(FOnWebSocketBinaryData, value); }
		}

		public event TSBSimpleHTTPSWSTextDataEvent OnWebSocketTextData {
			add { FOnWebSocketTextData = (TSBSimpleHTTPSWSTextDataEvent) MulticastDelegate.Combine(FOnWebSocketTextData, value); }
			remove {  FOnWebSocketTextData = (TSBSimpleHTTPSWSTextDataEvent) MulticastDelegate.Remove(FOnWebSocketTextData, value); }
		}

		public event TSBSimpleHTTPSWSPongEvent OnWebSocketPong {
			add { FOnWebSocketPong = (TSBSimpleHTTPSWSPongEvent) MulticastDelegate.Combine(FOnWebSocketPong, value); }
			remove {  FOnWebSocketPong = (TSBSimpleHTTPSWSPongEvent) MulticastDelegate.Remove(FOnWebSocketPong, value); }
		}

		public event TSBSimpleHTTPSWSOpenConnectionEvent OnWebSocketOpenConnection {
			add { FOnWebSocketOpenConnection = (TSBSimpleHTTPSWSOpenConnectionEvent) MulticastDelegate.Combine(FOnWebSocketOpenConnection, value); }
			remove {  FOnWebSocketOpenConnection = (TSBSimpleHTTPSWSOpenConnectionEvent) MulticastDelegate.Remove(FOnWebSocketOpenConnection, value); }
		}

		public event TSBSimpleHTTPSWSCloseConnectionEvent OnWebSocketCloseConnection {
			add { FOnWebSocketCloseConnection = (TSBSimpleHTTPSWSCloseConnectionEvent) MulticastDelegate.Combine(FOnWebSocketCloseConnection, value); }
			remove {  FOnWebSocketCloseConnection = (TSBSimpleHTTPSWSCloseConnectionEvent) MulticastDelegate.Remove(FOnWebSocketCloseConnection, value); }
		}
	}
}
#pragma warning restore
