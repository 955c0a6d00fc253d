/*
 * Feeds the bytes arriving on a server connection into handlers chosen by FConnStage. In the
 * header stage the bytes are parsed as request headers. In the tunnel stage they are passed
 * straight to the data handler. In the body stage they are decoded as chunked or length-limited
 * content. FCurrentRequestParams carries the request being built across calls; it is dropped and
 * the stage reset to csHeader once a final chunk is seen. The other methods check Basic
 * credentials against the application store, extract a bearer-style token, detect a WebSocket
 * upgrade and split raw header bytes. Small wrappers log to the global dumper and then raise the
 * matching event handler.
 */
namespace SBHTTPSServer
{
	using SBHTTPSConstants;
	using SBHTTPSHelpers;
	using SBHTTPSCommon;
	using SBConstants;

	using System;
	using SBUtils;
	using SBUriUtils;
	using SBStrUtils;
	using SBSocket;
	using SBSharedResource;
	using SBBaseClasses;
	using SBBufferUtils;
	using SBCryptoProv;
	using SBCustomCertStorage;
	using SBX509;
	using SBJSONCommon;
	using SBTransferCoding;
	using SBEncoding;
	using SBSSLServer;
	using SBSSLCommon;
	using SBHTTPServer;
	using SBRSA;
	using SBPKCS1;
	using SBECC;
	using System.Globalization;

	public partial class TElHTTPSServer : TElTransportControlBase, IElSSLCertificateHandlerContainer
	{
		/// <summary>
		/// Returns how many input bytes were consumed from InBuffer[Index..Index+Size), so the
		/// caller can advance through its buffer. Callers must ensure FCurrentRequestParams is set,
		/// since both branches read it without a null check.
		/// </summary>
		internal int ProcessTransferEncodedData(byte [] InBuffer, int Index, int Size)
		{
			TElHTTPSServer He = this;
			byte [] TempBuf = null;
			int Result = 0;
			bool last_chunk = false;
			int i;
			// Tracing runs only when a global dumper exists and its level is not ddlNone. The raw
			// input slice is written at trace level before any decoding.
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","ProcessTransferEncodedData","InBuffer:");
				SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","ProcessTransferEncodedData",InBuffer,Index,Size);
			}
			if (FCurrentRequestParams.FChunked) {
				// In the chunked branch, Result is set by the chunk decoder through its ref
				// argument, not by content processing. The decoder also reports through last_chunk
				// whether the terminating chunk was reached. TempBuf holds only the payload bytes
				// with chunk framing removed.
				TempBuf = FReqChunkedProcessor.DecodeData(InBuffer, Index, Size, ref Result, ref last_chunk);
				// An input slice that ends inside chunk framing can decode to no payload, so
				// content processing is skipped rather than called with an empty buffer.
				if ((TempBuf != null ? TempBuf.Length : 0) > 0)
					ProcessContentEncodedData(TempBuf, 0, TempBuf.Length);
				
				// On the final chunk the body-received event fires while the parameter object is
				// still alive. The object is then freed and the stage returns to csHeader, so the
				// next bytes on the connection are parsed as a new request.
				if (last_chunk) {
					He.DoRequestBodyReceived(FCurrentRequestParams);
					
					// FreeAndNil takes an object by ref, so the field goes through a temporary of
					// type object and is cast back afterwards. ProcessRawData builds a fresh
					// parameter object whenever the field is null at the header stage.
					object TempRes1 = FCurrentRequestParams;
					SBUtils.__Global.FreeAndNil(ref TempRes1);
					FCurrentRequestParams = (TElHTTPServerRequestParams)(TempRes1);
					FConnStage = TSBHTTPServerConnStage.csHeader;
				}
			}
			else {
				// A ContentLength of -1 means no length is known, so the whole slice is accepted.
				// Otherwise the slice is capped at the bytes still owed. For example,
				// ContentLength 100, FContentReceived 80 and Size 50 give i = 20, leaving the
				// other 30 bytes unconsumed for the caller.
				if (FCurrentRequestParams.ContentLength != -1) {
					i = (int)(SBUtils.__Global.Min((long)(Size), (FCurrentRequestParams.ContentLength - FCurrentRequestParams.FContentReceived)));
				}
				else {
					i = Size;
				}
				// When the declared length has already been reached, nothing is consumed and 0 is
				// returned.
				if (i == 0) {
					Result = 0;
				}
				else {
					Result = ProcessContentEncodedData(InBuffer, Index, i);
					// The running total advances by what content processing reports it consumed,
					// which can be less than i. The cap on the next call is computed from that
					// total.
					FCurrentRequestParams.FContentReceived = FCurrentRequestParams.FContentReceived + Result;
				}
			}
			// TempBuf is only allocated in the chunked branch. In the other branch it is still
			// null here.
			SBUtils.__Global.ReleaseArray(ref TempBuf);
			return Result;
		} // TElHTTPSServer.ProcessTransferEncodedData

		/// <summary>
		/// Dispatches one incoming slice by connection stage and returns the number of bytes
		/// consumed. The header and body stages delegate to ParseHeader and
		/// ProcessTransferEncodedData. The tunnel stage always claims the full Size, and any other
		/// stage consumes nothing.
		/// </summary>
		internal int ProcessRawData(byte [] InBuffer, int Index, int Size)
		{
			TElHTTPSServer He = this;
			int i;
			int Result;
			byte [] TempBuf = null;
			
			if (FConnStage == TSBHTTPServerConnStage.csHeader) {
				// The parameter object is created lazily, so the first header bytes of each
				// request, including the one after a final chunk freed the previous object, get a
				// fresh instance.
				if (FCurrentRequestParams == null) {
					FCurrentRequestParams = new TElHTTPServerRequestParams();
				}
				// ParseHeader is handed a copy starting at offset 0 rather than InBuffer with
				// Index. The trace dump also writes this copy.
				SBUtils.__Global.SetLength(ref TempBuf, Size);
				SBBufferUtils.__Global.SBMove(InBuffer, Index, TempBuf, 0, Size);
				if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","ProcessRawData","InBuffer:");
					SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","ProcessRawData",TempBuf,0,Size);
				}
				
				i = He.ParseHeader(TempBuf, 0, Size);
				SBUtils.__Global.ReleaseArray(ref TempBuf);
				// A zero or negative result from ParseHeader is reported as 0 consumed. For
				// example, a result of -1 still returns 0, so the caller never sees a negative
				// count.
				if (i > 0) {
					Result = i;
				}
				else {
					Result = 0;
				}
			}
			else {
				if (FConnStage == TSBHTTPServerConnStage.csTunnel) {
					// DoData takes a whole array, so a copy is made whenever the slice is not the
					// entire buffer. For example, Index 4 with Size 10 in a 20-byte buffer, or
					// Index 0 with Size 10 in a 20-byte buffer, both copy. Index 0 with Size 20
					// passes InBuffer itself without copying.
					if ((Index > 0) || ((InBuffer != null ? InBuffer.Length : 0) > Index + Size)) {
						SBUtils.__Global.SetLength(ref TempBuf, Size);
						SBBufferUtils.__Global.SBMove(InBuffer, Index, TempBuf, 0, Size);
						if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
							SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","ProcessRawData","InBuffer:");
							SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","ProcessRawData",TempBuf,0,Size);
						}
						
						He.DoData(TempBuf);
						SBUtils.__Global.ReleaseArray(ref TempBuf);
					}
					else {
						He.DoData(InBuffer);
					}
					// Tunnel data is passed through as a whole, so the full slice is reported
					// consumed and the method returns early without the common exit.
					Result = Size;
					return Result;
				}
				else {
					if (FConnStage == TSBHTTPServerConnStage.csBody) {
						Result = ProcessTransferEncodedData(InBuffer, Index, Size);
					}
					else {
						Result = 0;
					}
				}
			}
			return Result;
		} // TElHTTPSServer.ProcessRawData

		/// <summary>
		/// Returns true with ClientID left null when there is no Authorization header. Returns
		/// false when the header's scheme does not start with BASIC, compared in upper case.
		/// Otherwise it returns whether the decoded secret matches the stored client secret for the
		/// client ID.
		/// </summary>
		internal bool CheckBasicAuthForOAuth2(out System.String ClientID)
		{
			TElHTTPSServer He = this;
			ClientID = default(String);
			string Token;
			bool Result = false;
			string PasswordStr;
			TElHTTPOAuth2ApplicationInfo Application;
			
			if (SBStrUtils.__Global.StringIsEmpty(FCurrentRequestParams.Authorization)) {
				Result = true;
				return Result;
			}
			
			if (!(SBStrUtils.__Global.StringStartsWith(SBStrUtils.__Global.StringToUpper(FCurrentRequestParams.Authorization), "BASIC"))) {
				Result = false;
				return Result;
			}
			
			// The first six characters of the header value, the scheme name and its separator, are
			// skipped before Base64 decoding.
			Token = SBStrUtils.__Global.StringSubstring(FCurrentRequestParams.Authorization, 6);
			Token = SBEncoding.__Global.Base64DecodeString(Token);
			// The decoded text is split at ':' into the client ID and the password. ClientID is an
			// out parameter, so the caller receives the parsed ID even when the secret check
			// fails.
			SBStrUtils.__Global.StringSplitPV(Token, out ClientID, out PasswordStr, ':');
			
			// An ID that the application store does not know makes the check fail without any
			// secret comparison.
			Application = FApplicationInfoStorage.Find(ClientID);
			
			if (Application != null) {
				Result = SBStrUtils.__Global.StringEquals(PasswordStr, Application.ClientSecret);
			}
			else {
				Result = false;
			}
			
			// The decoded credentials and password are released before logging. Only the client ID
			// and the boolean result reach the dump.
			SBUtils.__Global.ReleaseString(ref Token);
			SBUtils.__Global.ReleaseString(ref PasswordStr);
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","CheckBasicAuthForOAuth2","ClientID: " + ClientID);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","CheckBasicAuthForOAuth2","Result: " + SBUtils.__Global.SBBoolToStr(Result));
			}
			
			return Result;
		} // TElHTTPSServer.CheckBasicAuthForOAuth2

		/// <summary>
		/// Logs the request URL, then raises the handler stored in FOnSessionDestroy with this
		/// server, the request and the session.
		/// </summary>
		internal void DoSessionUpdate(TElHTTPServerRequestParams RequestInfo, TElHTTPSession Session)
		{
			TElHTTPSServer He = this;
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","DoSessionUpdate","RequestInfo URL: " + RequestInfo.URL);
			}
			if (FOnSessionDestroy != null) {
				FOnSessionDestroy(this,RequestInfo,Session);
			}
		} // TElHTTPSServer.DoSessionUpdate

		/// <summary>
		/// Logs the request URL, then raises the handler in FObribeMexationSucceed, if one is
		/// assigned, with the request and session.
		/// </summary>
		internal void DoAuthenticationSucceed(TElHTTPServerRequestParams RequestInfo, TElHTTPSession Session)
		{
			TElHTTPSServer He = this;
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","DoAuthenticationSucceed","RequestInfo URL: " + RequestInfo.URL);
			}
			if (FObribeMexationSucceed != null) {
				FObribeMexationSucceed(this,RequestInfo,Session);
			}
		} // TElHTTPSServer.DoAuthenticationSucceed

		/// <summary>
		/// Allow comes in with the caller's default and stays unchanged when no handler is
		/// assigned. It is logged after the handler runs, so the dump shows the final decision.
		/// </summary>
		internal void DoOAuth2PasswordGrantTypeRequested(System.String Login, System.String Scope, ref System.Boolean Allow)
		{
			TElHTTPSServer He = this;
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","DoOAuth2PasswordGrantTypeRequested","Login: " + Login);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","DoOAuth2PasswordGrantTypeRequested","Scope: " + Scope);
			}
			if (FOnOAuth2PasswordGrantTypeRequested != null) {
				FOnOAuth2PasswordGrantTypeRequested(this,Login,Scope, ref Allow);
			}
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","DoOAuth2PasswordGrantTypeRequested","Allow: " + SBUtils.__Global.SBBoolToStr(Allow));
			}
		} // TElHTTPSServer.DoOAuth2PasswordGrantTypeRequested

		/// <summary>
		/// Same pattern as the password grant wrapper: the handler may change Allow, and the value
		/// logged afterwards is the one returned to the caller.
		/// </summary>
		internal void DoOAuth2ClientCredentialsGrantTypeRequested(System.String ClientID, System.String Scope, ref System.Boolean Allow)
		{
			TElHTTPSServer He = this;
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","DoOAuth2ClientCredentialsGrantTypeRequested","ClientID: " + ClientID);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","DoOAuth2ClientCredentialsGrantTypeRequested","Scope: " + Scope);
			}
			if (FOnOAuth2ClientCredentialsGrantTypeRequested != null) {
				FOnOAuth2ClientCredentialsGrantTypeRequested(this,ClientID,Scope, ref Allow);
			}
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","DoOAuth2ClientCredentialsGrantTypeRequested","Allow: " + SBUtils.__Global.SBBoolToStr(Allow));
			}
		} // TElHTTPSServer.DoOAuth2ClientCredentialsGrantTypeRequested

		/// <summary>
		/// Accepts a request as a WebSocket upgrade only if every condition holds. It must be a GET
		/// over HTTP/1.1 with a non-empty Host. Upgrade and Connection must contain WEBSOCKET and
		/// UPGRADE, compared in upper case. Sec-WebSocket-Key must be non-empty, and
		/// Sec-WebSocket-Version must equal "13" exactly.
		/// </summary>
		internal bool CheckIfWebSocketRequest(TElHTTPServerRequestParams RequestInfo)
		{
			TElHTTPSServer He = this;
			string Upgrade = String.Empty;
			string Connection = String.Empty;
			bool Result;

			Upgrade = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(RequestInfo.CustomHeaders, "Upgrade");
			Connection = RequestInfo.Connection;
			
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","CheckIfWebSocketRequest","Upgrade: " + Upgrade);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","CheckIfWebSocketRequest","Connection: " + Connection);
			}
			
			// Upgrade and Connection are matched by substring, so "Connection: keep-alive,
			// Upgrade" passes. A version header of "8" or "13, 8" fails.
			Result = (RequestInfo.Method == TSBHTTPMethod.hmGet) && (RequestInfo.HTTPVersion == SBHTTPSConstants.TSBHTTPVersion.hvHTTP11) && !(String.IsNullOrEmpty(RequestInfo.Host)) && !(Upgrade.ToUpper(CultureInfo.InvariantCulture).IndexOf("WEBSOCKET") == -1) && !(Connection.ToUpper(CultureInfo.InvariantCulture).IndexOf("UPGRADE") == -1) && !(SBStrUtils.__Global.StringEquals(SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(RequestInfo.CustomHeaders, "Sec-WebSocket-Key"), "")) && (SBStrUtils.__Global.StringEquals(SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(RequestInfo.CustomHeaders, "Sec-WebSocket-Version"), "13"));
			
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","CheckIfWebSocketRequest","Result: " + SBUtils.__Global.SBBoolToStr(Result));
			}
			
			return Result;
		} // TElHTTPSServer.CheckIfWebSocketRequest

		/// <summary>
		/// Reads the Authorization value from FCurrentRequestParams and splits it at spaces. It
		/// succeeds only when there are exactly two parts and the first equals FTokenType. For
		/// example, with FTokenType "Bearer", "Bearer abc" yields Token "abc", while "Bearer" alone
		/// or "Bearer a b" returns false with Token null.
		/// </summary>
		internal bool ExtractAccessToken(TElHTTPServerRequestParams RequestInfo, out System.String Token)
		{
			TElHTTPSServer He = this;
			Token = default(String);
			string Auth;
			string [] Credentials;
			bool Result = false;
			
			Auth = FCurrentRequestParams.Authorization;
			Credentials = SBStrUtils.__Global.StringSplit(Auth, ' ');
			
			// The early return skips the release and logging below, so a failed extraction writes
			// nothing to the dump.
			if ((Credentials == null) || (Credentials.Length != 2) || (!(SBStrUtils.__Global.StringEquals(Credentials[0], FTokenType)))) {
				return Result;
			}
			else {
				Token = Credentials[1];
				Result = true;
			}
			
			SBUtils.__Global.ReleaseString(ref Auth);
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				// Only a placeholder is written, so the token value itself never reaches the dump.
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","ExtractAccessToken","Token: [hidden]");
			}
			
			return Result;
		} // TElHTTPSServer.ExtractAccessToken

		/// <summary>
		/// Replaces CustomHeaders with the pieces of Headers separated by Delimiter, each converted
		/// to a string. For example, "A: 1\r\nB: 2" split on "\r\n" gives "A: 1" and "B: 2".
		/// </summary>
		internal void SplitCustomHeaders(byte[] Headers, byte[] Delimiter)
		{
			int i = default(Int32);
			int pi = default(Int32);
			int len = default(Int32);
			int delLen = default(Int32);
			string h = null;
			FCurrentRequestParams.CustomHeaders.Clear();
			len = (Headers != null ? Headers.Length : 0);
			delLen = (Delimiter != null ? Delimiter.Length : 0);
			i = 0;
			// Each pass copies from the previous position up to the next delimiter, or to the end
			// when none is found, then steps past the delimiter. A trailing delimiter therefore
			// adds a final empty entry, and empty input adds one empty entry.
			do {
				pi = i;
				i = SBStrUtils.__Global.SBPos(Delimiter, Headers, i);
				if (i == -1) {
					h = SBUtils.__Global.StringOfBytes(SBStrUtils.__Global.SBCopy(Headers, pi, len - pi));
				}
				else {
					h = SBUtils.__Global.StringOfBytes(SBStrUtils.__Global.SBCopy(Headers, pi, i - pi));
					// The search resumes just after the delimiter, so the delimiter bytes never
					// appear in a stored header line.
					i = i + delLen;
				}
				FCurrentRequestParams.CustomHeaders.Add(h);
			} while (!(i == -1));
			SBUtils.__Global.ReleaseString(ref h);
		} // TElHTTPSServer.SplitCustomHeaders

		/// <summary>
		/// Logs the request URL, then raises FOnSessionDestroy, if assigned, with this server, the
		/// request and the session being destroyed.
		/// </summary>
		internal void DoSessionDestroy(TElHTTPServerRequestParams RequestInfo, TElHTTPSession Session)
		{
			TElHTTPSServer He = this;
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","DoSessionDestroy","RequestInfo URL: " + RequestInfo.URL);
			}
			if (FOnSessionDestroy != null) {
				FOnSessionDestroy(this,RequestInfo,Session);
			}
		} // TElHTTPSServer.DoSessionDestroy

		/// <summary>
		/// Logs the request URL, then raises FOnAuthorizationDenied, if assigned, with the request
		/// and session.
		/// </summary>
		internal void DoAuthorizationDenied(TElHTTPServerRequestParams RequestInfo, TElHTTPSession Session)
		{
			TElHTTPSServer He = this;
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","DoAuthorizationDenied","RequestInfo URL: " + RequestInfo.URL);
			}
			if (FOnAuthorizationDenied != null) {
				FOnAuthorizationDenied(this,RequestInfo,Session);
			}
		} // TElHTTPSServer.DoAuthorizationDenied

		/// <summary>
		/// Accept is reset to true before the handler runs, so a request is accepted unless a
		/// handler sets it to false. The caller's incoming value is ignored.
		/// </summary>
		internal void DoRequestHeadersReceived(TElHTTPServerRequestParams RequestInfo, ref System.Boolean Accept)
		{
			TElHTTPSServer He = this;
			Accept = true;
			if (FOnRequestHeadersReceived != null) {
				FOnRequestHeadersReceived(this,RequestInfo, ref Accept);
			}
			// Logging happens after the handler, so the dump shows any request fields and the
			// Accept value as the handler left them.
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				// A null RequestInfo skips the field dump but still logs Accept. Session fields
				// are dumped only when a session is attached.
				if (RequestInfo != null) {
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","DoRequestHeadersReceived","RequestInfo CustomMethod: " + RequestInfo.CustomMethod);
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","DoRequestHeadersReceived","RequestInfo Expects100Continue: " + SBUtils.__Global.SBBoolToStr(RequestInfo.Expects100Continue));
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","DoRequestHeadersReceived","RequestInfo HTTPVersion: " + SBStrUtils.__Global.IntToStr((int)(RequestInfo.HTTPVersion)));
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","DoRequestHeadersReceived","RequestInfo KeepAlive: " + SBUtils.__Global.SBBoolToStr(RequestInfo.KeepAlive));
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","DoRequestHeadersReceived","RequestInfo Method: " + SBStrUtils.__Global.IntToStr((int)(RequestInfo.Method)));
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","DoRequestHeadersReceived","RequestInfo URL: " + RequestInfo.URL);
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","DoRequestHeadersReceived","RequestInfo Chunked: " + SBUtils.__Global.SBBoolToStr(RequestInfo.Chunked));
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","DoRequestHeadersReceived","RequestInfo PreferGzip: " + SBUtils.__Global.SBBoolToStr(RequestInfo.PreferGzip));
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","DoRequestHeadersReceived","RequestInfo AcceptGZip: " + SBUtils.__Global.SBBoolToStr(RequestInfo.AcceptGZip));
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","DoRequestHeadersReceived","RequestInfo AcceptDeflate: " + SBUtils.__Global.SBBoolToStr(RequestInfo.AcceptDeflate));
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","DoRequestHeadersReceived","RequestInfo AcceptChunked: " + SBUtils.__Global.SBBoolToStr(RequestInfo.AcceptChunked));
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","DoRequestHeadersReceived","RequestInfo AcceptIdentity: " + SBUtils.__Global.SBBoolToStr(RequestInfo.AcceptIdentity));
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","DoRequestHeadersReceived","RequestInfo AuthMethod: " + RequestInfo.AuthMethod);
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","DoRequestHeadersReceived","RequestInfo RequireAuth: " + SBUtils.__Global.SBBoolToStr(RequestInfo.RequireAuth));
					if (RequestInfo.Session != null) {
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","DoRequestHeadersReceived","RequestInfo SessionID: " + RequestInfo.Session.SessionID);
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","DoRequestHeadersReceived","RequestInfo Session Username: " + RequestInfo.Session.Username);
					}
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","DoRequestHeadersReceived","RequestInfo RequireOAuth2: " + SBUtils.__Global.SBBoolToStr(RequestInfo.RequireOAuth2));
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","DoRequestHeadersReceived","RequestInfo SkipAuth: " + SBUtils.__Global.SBBoolToStr(RequestInfo.SkipAuth));
				}
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, He.InternalObjectID, "HTTPServer", "SBHTTPSServer","TElHTTPSServer","DoRequestHeadersReceived","Accept: " + SBUtils.__Global.SBBoolToStr(Accept));
			}
		} // TElHTTPSServer.DoRequestHeadersReceived

	} // class TElHTTPSServer
} // SBHTTPSServer namespace
