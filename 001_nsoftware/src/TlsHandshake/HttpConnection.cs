/*
 * Holds the request and connection settings of an HTTP session, reads server responses and clears
 * state between requests. ParseStatusLine takes the status code from ResponseText.
 * ValidateResponseStatus turns unwanted codes and auth-scheme conflicts into a MailException, and
 * TryAuthenticate decides whether a recorded challenge is answered through OnError. ApplyUrl
 * splits a URL through StringUtil.ParseUrl into the fields that the accessors read and write, such
 * as userInfo, hostName, port, pathText, charset and userAgentValue, and it disconnects when the
 * endpoint changes. ClearRequestState and ResetSession empty the per-request fields so the same
 * object can send another request.
 */
using System;
using System.Globalization;

using Common;

namespace TlsHandshake {
	internal partial class HttpConnection : TransferSession {

		/// <summary>
		/// For HTTP 3.0 the answer comes from cookieHandler.IsClosed(), and otherwise the base
		/// class decides. SetHttpVersion is the code that creates cookieHandler when 3.0 is chosen.
		/// </summary>
		public override bool IsConnected3() {
			if (httpVersion.Equals(Http30Version)) {
				return cookieHandler.IsClosed();
			}
			return base.IsConnected3();
		}

		/// <summary>
		/// Parses a response status line.
		/// </summary>
		protected internal string ParseStatusLine(string line) {
			// The first token, the protocol version, is skipped and the second is returned, so
			// "HTTP/1.1 404 Not Found" yields "404". Any exception while tokenizing becomes a
			// protocol MailException, which quotes the line when it is not null.
			try {
				TokenReader st = new TokenReader(line);
				st.NextToken();
				return st.NextToken();
			} catch (System.Exception) {
				String msg = "HTTP protocol error. Cannot parse status line";
				if (line != null)
					msg += " \"" + line + "\"";
				msg += ".";
				throw new MailException(ErrorProtocol, msg);
			}
		}

		/// <summary>
		/// Returns the text after the status code. For "HTTP/1.1 404 Not Found" the code "404" is
		/// found at index 9, so the substring starts at 9 + 3 + 1 = 13 and gives "Not Found". Any
		/// exception gives an empty string instead of an error.
		/// </summary>
		protected internal string ExtractResponseBody(string line) {
			try {
				TokenReader st = new TokenReader(line);
				st.NextToken();
				string code = st.NextToken();
				return StringUtil.SubstringFrom(line, line.IndexOf(code, StringComparison.Ordinal) + code.Length + 1);
			} catch (System.Exception) {
				return "";
			}
		}

		protected internal int GetResponseCode2() {
			return BytesSent;
		}

		protected internal int GetRetryCount() {
			return chunkIndex;
		}

		/// <summary>
		/// Any status code starting with "2" counts as success. An unparsable status line gives
		/// false instead of throwing.
		/// </summary>
		protected internal bool IsSuccessStatus() {
			try {
				return ParseStatusLine(ResponseText).StartsWith("2", StringComparison.Ordinal);
			} catch (MailException) {
				return false;
			}
		}

		protected internal bool HasNoContent() {
			return contentLength == 0L;
		}

		/// <summary>
		/// Hides authorizationValue inside text, but only when it is non-empty, appears in text and
		/// GetVerifyPeer() is true. For the Basic, Digest, NTLM and Negotiate prefixes, the scheme
		/// word and a space are kept, so "Basic abc" becomes "Basic " followed by CredentialMask.
		/// Any other value becomes CredentialMask alone, and every occurrence in text is replaced.
		/// </summary>
		protected internal virtual string BuildAuthorizationHeader(string text) {
			if (authorizationValue.Length > 0 && text.Contains(authorizationValue) && GetVerifyPeer()) {
				string masked = "";
				if (authorizationValue.StartsWith("Basic ", StringComparison.Ordinal) || authorizationValue.StartsWith("Digest ", StringComparison.Ordinal)
						|| authorizationValue.StartsWith("NTLM ", StringComparison.Ordinal) || authorizationValue.StartsWith("Negotiate ", StringComparison.Ordinal)) {
					masked = StringUtil.SubstringRange(authorizationValue, 0, authorizationValue.IndexOf(' '));
					masked += " ";
				}
				masked += CredentialMask;
				return text.Replace(authorizationValue, masked);
			}
			return text;
		}

		private void ValidateResponseStatus() {
			// A ResponseText with no parsable status code throws here, before any other check
			// runs.
			String statusCode = ParseStatusLine(ResponseText);

			// The messages tie Timeout2 value 3 and proxy scheme value 3 to authNone. proxyUser
			// holds the server challenge and proxyPassword the proxy challenge, the same way
			// TryAuthenticate reads them.
			if (proxyUser.Length>0 && Timeout2 == 3)
				throw new MailException(ErrorInvalidState, "Server requires authentication and AuthScheme was set to authNone.");

			if (proxyPassword.Length>0 && proxySettings.GetAuthScheme() == 3)
				throw new MailException(ErrorInvalidState, "Server requires proxy authentication and proxy AuthScheme was set to authNone.");

			// While userAgent is non-empty, only status 206 is accepted. Any other code, even 200,
			// throws with the code and the reason text from ExtractResponseBody.
			if (userAgent.Length>0 && !statusCode.Equals("206")) {
				String msg = "HTTP protocol error. " + statusCode + " " + ExtractResponseBody(ResponseText);
				throw new MailException(ErrorKeepAliveNotAllowed, msg);
			}

			// Every status that does not start with "2" and is not 101 ends in a throw. The steps
			// before the throw only adjust state for a later request.
			if (!statusCode.StartsWith("2", StringComparison.Ordinal) && !statusCode.Equals("101")) {
				if (redirectCount == 1 || redirectCount == 3) {
					if (statusCode.Equals("304") || statusCode.Equals("305")) {
						contentType = "";
					}
				}
				// A 303, or a 302 while expectContinue is set, does four things: it sets
				// redirectCount to 1, drops the body, clears a non-GET verb stored in targetHost,
				// and closes and releases SourceStream. An IOException from Close is swallowed so
				// that the throw below still happens.
				if (statusCode.Equals("303") || (statusCode.Equals("302") && expectContinue)) {
					redirectCount = 1;
					defaultBody = LicenseChecker.Empty;
					if (targetHost.Length > 0 && !StringUtil.EqualsIgnoreCase(targetHost, "GET")) {
						SetVerb("");
					}
					if (useBlocking && SourceStream != null) {
						try {
							SourceStream.Close();
						} catch (System.IO.IOException ) {
						}
					}
					SourceStream = null;
				}
				// The message uses everything after the first space of ResponseText, for example
				// "404 Not Found". A 407 is reported with ErrorProxy and every other code with
				// ErrorKeepAliveNotAllowed.
				String msg = "HTTP protocol error. " + StringUtil.SubstringFrom(ResponseText, ResponseText.IndexOf(' ') + 1) + ".";
				if (statusCode.Equals("407")) {
					throw new MailException(ErrorProxy, "Proxy error: " + msg);
				} else {
					throw new MailException(ErrorKeepAliveNotAllowed, msg);
				}
			}
		}

		/// <summary>
		/// Parses value in the given radix, so radix 16 turns "1a" into 26. Bad digits, overflow
		/// and negative results all end in the same protocol MailException naming the value. A hex
		/// value with the top bit set, such as "FFFFFFFFFFFFFFFF", parses to -1 and is therefore
		/// rejected.
		/// </summary>
		private long ParseLongValue(String value, int radix) {
			String msg;
			try {
				long n = (radix != 10 ? System.Convert.ToInt64(value, radix) : long.Parse(value));
				if (n >= 0L) {
					return n;
				}
			} catch (System.Exception ) { }
			msg = "HTTP protocol error. Value " + value + " not valid.";
			throw new MailException(ErrorKeepAliveNotAllowed, msg);

		}

		/// <summary>
		/// An empty header value is ignored, and any other value sets isConnected. Only values
		/// starting with ntlm or negotiate, in any case, are split into tokens. The first token
		/// goes to authScheme and the second, if present, to authChallenge, so a bare "Negotiate"
		/// leaves authChallenge empty.
		/// </summary>
		private void ProcessAuthChallenge(string authStr) {
			if (authStr.Length == 0) {
				return;
			}

			String authSearch = authStr.ToLower(System.Globalization.CultureInfo.InvariantCulture);

			isConnected = true;

			if (authSearch.StartsWith("ntlm", StringComparison.Ordinal) || authSearch.StartsWith("negotiate", StringComparison.Ordinal)) {
				TokenReader sptr = new TokenReader(authStr);
				authScheme = sptr.NextToken();
				if (sptr.HasMoreTokens())
					authChallenge = sptr.NextToken();
				else
					authChallenge = "";
			}
		}

		/// <summary>
		/// A virtual hook that by default only clears the per-request state.
		/// </summary>
		protected internal virtual void ResetForReuse() {
			ClearRequestState();
		}

		/// <summary>
		/// Returns 0 unless autoDecompress is set. In that case it returns the length of the file
		/// at RemotePath, or 0 when the file does not exist or any exception occurs.
		/// </summary>
		private long GetContentLength() {
			LocalFile hd;
			long gen; 

			if (autoDecompress) {
				try {
					hd = new LocalFile(RemotePath);
					gen = hd.Exists() ? hd.Length : 0;
				} catch (System.Exception) {
					gen = 0;
				}
			} else {
				return 0;
			}
			return gen;
		}

		/// <summary>
		/// Returns the per-request settings to empty defaults. While pipelining is set, the scheme,
		/// host, port and the proxy and cookie handlers are kept.
		/// </summary>
		private void ClearRequestState() {
			if (!pipelining) {
				port = securePort;
				userInfo = scheme;
				hostName = "";
			}
			defaultBody = LicenseChecker.Empty;
			proxyHost = "";
			pathText = "";
			requestBody = "";
			requestUri = "";
			referer = "";
			acceptLanguage = "";
			acceptValue = "";
			cookieValue = "";
			requestLine = "";
			statusLine = "";
			ResponseText = "";
			LocalPath = "";
			RemotePath = "";
			targetHost = "";
			contentType = "";
			userAgent = "";
			targetPath = "";
			requestHeaders.Reset();
			responseHeaderMap.Reset();
			// isConnected is recomputed the same way SetAuthScheme does it, so Timeout2 values 4
			// and 5 start as true.
			isConnected = (Timeout2 == 4 || Timeout2 == 5);
			authChallenge = "";
			proxyUser = "";
			proxyPassword = "";
			retryCount = 0;
			proxySettings.SetUserName("");
			proxySettings.SetPassword("");
			proxySettings.AuthorizationHeader = "";
			// charset and userAgentValue, which GetUsername and GetPassword return, survive only
			// while connectionPool is non-null and active and followRedirects is set.
			if (connectionPool == null || !connectionPool.IsActive() || !followRedirects) {
				charset = userAgentValue = "";
			}
			authorizationValue = "";
			cookies.Clear();
			ResponseCookies.Clear();
			if (!pipelining) {
				proxyHandler.Reset();
				// cookieHandler stays null unless SetHttpVersion created it for 3.0, hence the
				// check.
				if (cookieHandler != null) {
					cookieHandler.InitializeProtocol();
				}
			}
			authState.Reset();
		}

		public virtual int GetAuthState() {
			return redirectCount;
		}

		/// <summary>
		/// The base reset runs first, then the length and byte counters are zeroed. The buffer is
		/// emptied but not dropped, so IsBuffering keeps its value.
		/// </summary>
		internal override void ResetSession() {
			base.ResetSession();

			contentLength=0;
			bytesRemaining=0;
			totalBytesRead=0;
			chunkIndex=0;
			BytesReceived = 0;
			if (responseHeaders!=null)
				responseHeaders.ResetBuffer();
		}

		internal void ClearAuthState() {
			redirectCount = 0;
		}

		/// <summary>
		/// True while redirectCount is 0. ClearAuthState sets that value, and
		/// ValidateResponseStatus changes it to 1 on a 303 or a qualifying 302.
		/// </summary>
		public bool IsAuthNone() {
			return (redirectCount==0);
		}

		/// <summary>
		/// Returns true exactly when it calls OnError(null) for the recorded challenge. The server
		/// challenge in proxyUser wins over the proxy challenge in proxyPassword when both are set.
		/// The scheme checked is proxySettings' scheme for the proxy and Timeout2 for the server,
		/// and any value other than 1, 4 or 5 is never handled. closeConnection is a one-element
		/// slot that the caller reads back.
		/// </summary>
		private bool TryAuthenticate(bool[] closeConnection) {
			bool handled = false;
			if (proxyUser.Length != 0 || proxyPassword.Length != 0) {
				bool isProxy = proxyUser.Length == 0;
				string challenge = isProxy ? proxyPassword.ToLower(System.Globalization.CultureInfo.InvariantCulture) : proxyUser.ToLower(System.Globalization.CultureInfo.InvariantCulture);
				switch (isProxy ? proxySettings.GetAuthScheme() : Timeout2) {
				case 1:
					// Scheme 1 answers a digest challenge only on the first attempt, when
					// retryCount is 0, and only when some credentials exist. For the proxy that
					// means a user name or password in proxySettings, and for the server charset
					// or userAgentValue.
					if (challenge.StartsWith("digest", StringComparison.Ordinal) && retryCount == 0
							&& !(isProxy && StringUtil.IsNullOrEmpty(proxySettings.GetUserName()) && StringUtil.IsNullOrEmpty(proxySettings.GetPassword()))
							&& !(!isProxy && StringUtil.IsNullOrEmpty(charset) && StringUtil.IsNullOrEmpty(userAgentValue))) {
						OnError(null);
						handled = true;
					}
					break;
				case 4:
				case 5:
					// Schemes 4 and 5 act only on ntlm or negotiate challenges. For the proxy, a
					// reply is sent when no Authorization header has been built yet or a challenge
					// token is pending. closeConnection is then set whenever the response headers
					// carry Proxy-Connection: close, compared ignoring case, even when no reply is
					// sent.
					if (challenge.StartsWith("ntlm", StringComparison.Ordinal) || challenge.StartsWith("negotiate", StringComparison.Ordinal)) {
						if (isProxy) {
							if (proxySettings.AuthorizationHeader.Length == 0 || authChallenge.Length != 0) {
								OnError(null);
								handled = true;
							}
							Directive connectionField = HeaderBlock.FindField(ResponseCookies, "Proxy-Connection");
							closeConnection[0] = connectionField != null && StringUtil.EqualsIgnoreCase(connectionField.GetValue(), "close");
						} else if (authorizationValue.Length == 0 || authChallenge.Length != 0) {
							if (!NtlmContext.IsComplete(authorizationValue)) {
								OnError(null);
								handled = true;
								closeConnection[0] = false;
							}
						}
					}
					break;
				}
			}
			return handled;
		}

		public virtual string GetCurrentUrl() {
			return proxyHost;
		}

		/// <summary>
		/// Treats url as a fresh location rather than a redirect, so its scheme prefix can change
		/// securePort.
		/// </summary>
		public virtual void NavigateTo(string url) {
			ApplyUrl(url, false);
		}

		/// <summary>
		/// The one-element arrays are out slots for ParseUrlParts. Here server carries the value
		/// stored in userInfo, login the host stored through UpdatePath, scheme the port, and
		/// password the value for pathText.
		/// </summary>
		private void ApplyUrl(string newLocation, bool reuseConnection) {
			int[] readURL_scheme = {0};
			string[] readURL_server = {""};
			string[] readURL_pathname = {""};
			string[] readURL_login = {""};
			string[] readURL_password = {""};
			string[] readURL_parameters = {""};
			// The previous host and port are kept so the end of the method can decide whether
			// cookies and recorded challenges are cleared.
			string oldServer = hostName;
			int oldPort = port;

			// An empty location resets the URL fields and credentials to their defaults without
			// disconnecting.
			if (newLocation.Length == 0) {
				proxyHost = "";
				userInfo = scheme;
				hostName = "";
				port = securePort;
				pathText = "";
				charset = "";
				userAgentValue = "";
				return;
			}

			// On a redirect to the current URL, unless useProxyAuth is set, the connection is
			// closed and a MailException is thrown. Otherwise the current scheme, host, port and
			// path seed the out slots that ParseUrl starts from.
			if (reuseConnection) {
				if (!useProxyAuth && newLocation.Equals(proxyHost)) {
					SyncExtensions.WaitSync(ConnectInternalAsync(false, false));
					String msg = "Attempting to redirect to identical URL.  Aborting connection.";
					throw new MailException(ErrorKeepAliveNotAllowed, msg);
				}
				readURL_server[0] = userInfo;
				readURL_login[0] = hostName;
				readURL_scheme[0] = port;
				readURL_password[0] = pathText;
			}
			else {
				// The prefix, matched against the upper-cased location, picks DefaultHttpPort or
				// DefaultHttpsPort. With neither prefix, securePort keeps its previous value.
				String sSearch = newLocation.ToUpper(System.Globalization.CultureInfo.InvariantCulture);

				if (sSearch.StartsWith(HttpScheme + ":", StringComparison.Ordinal)) {
					securePort = DefaultHttpPort;
				}
				else if (sSearch.StartsWith(HttpsScheme + ":", StringComparison.Ordinal)) {
					securePort = DefaultHttpsPort;
				}
				readURL_scheme[0] = securePort;
				readURL_server[0] = scheme;
			}

			proxyHost = newLocation;
			ParseUrlParts(newLocation, readURL_server, readURL_login, readURL_password, readURL_pathname,
				readURL_parameters, readURL_scheme, reuseConnection);
			pathText = readURL_password[0];

			bool connChanged = false;

			// A changed scheme or host, compared ignoring case, or a changed port disconnects
			// synchronously before the new values are stored. Moving from port 80 to 443 on the
			// same host therefore still reconnects.
			if (!StringUtil.EqualsIgnoreCase(userInfo, readURL_server[0]) || !StringUtil.EqualsIgnoreCase(hostName, readURL_login[0])
					|| port != readURL_scheme[0]) {
				SyncExtensions.WaitSync(ConnectInternalAsync(false, false));
				connChanged = true;
			}

			if (readURL_server[0].Length > 0) {
				userInfo = readURL_server[0];
			}
			if (readURL_login[0].Length > 0) {
				UpdatePath(readURL_login[0]);
			}
			if (readURL_scheme[0] != 0) {
				port = readURL_scheme[0];
			}

			// Request headers are kept only when the connection is unchanged and useAuthentication
			// is set. Response headers are always cleared.
			if (connChanged || !useAuthentication) {
				requestHeaders.Reset();
			}
			responseHeaderMap.Reset();

			// The parsed scheme, host and port are stored here even when they are empty or zero.
			userInfo = readURL_server[0];
			UpdatePath(readURL_login[0]);
			port = readURL_scheme[0];
			// Credentials from the URL replace charset and userAgentValue when the URL carries
			// any. On a redirect they always replace them, unless proxyPort is 1.
			if ((reuseConnection && proxyPort != 1)
					|| readURL_pathname[0].Length > 0 || readURL_parameters[0].Length > 0) {
				charset = readURL_pathname[0];
				userAgentValue = readURL_parameters[0];
			}
			// Only a direct navigation to a new host or port expires cookies; a redirect does not.
			if (!reuseConnection) {
				if (port != oldPort || !StringUtil.EqualsIgnoreCase(hostName, oldServer)) {
					RemoveExpiredCookies();
				}
			}
			
			// Moving to another host or port clears both recorded challenges and the challenge
			// token. retryCount restarts at 0 in every case.
			if (port != oldPort || !StringUtil.EqualsIgnoreCase(hostName, oldServer)) {
				authChallenge = proxyUser = proxyPassword = "";
			}
			retryCount = 0;
		}

		/// <summary>
		/// Calls StringUtil.ParseUrl with this connection's settings and then handles two of its
		/// results. An IPv6 host is refused with ErrorNotSupported while isHeaderSent is set, and
		/// otherwise it sets the keep-alive flag.
		/// </summary>
		private void ParseUrlParts(string readURL_url, string[] server, string[] login, string[] password,
		    string[] pathname, string[] parameters, int[] scheme, bool didRedir) {

			bool[] isIPv6 = {false};
			string[] tempPath = {""};
			StringUtil.ParseUrl(readURL_url, server, login, password, tempPath, pathname, parameters,
				   scheme, isIPv6, didRedir, useKeepAlive,
			isSecure, isProxyEnabled, HttpScheme, DefaultHttpPort, HttpsScheme, DefaultHttpsPort,
			GetUrlEncoding(), queryBuilder);

			if (isIPv6[0]) {
				if (isHeaderSent) {
					throw new MailException(ErrorNotSupported, "IPv6 fuctionality is disabled");
				}
				SetKeepAliveFlag(true);
			}

			// A non-empty tempPath is appended after "?", so "/a" and "x=1" give "/a?x=1".
			if (tempPath[0].Length > 0) {
				password[0] += "?" + tempPath[0];
			}
		}

		/// <summary>
		/// Encodes a pathname or parameter string.
		/// </summary>
		protected internal string ResolveUrl(string url, bool parameters) {
			return StringUtil.EncodeUrl(queryBuilder, url, parameters, GetUrlEncoding());
		}

		public string GetBaseUrl() {
			return userInfo;
		}

		public void SetBaseUrl(string value)
		{
			userInfo = StringUtil.EmptyIfNull(value);
		}

		public string GetPath() {
			return hostName;
		}

		/// <summary>
		/// Null becomes empty. Cookies are expired only when the stored host changes, compared
		/// ignoring case after any ASCII conversion in UpdatePath.
		/// </summary>
		public void SetPath(string value)
		{
	  		String oldval = hostName;
			UpdatePath(value != null ? value : "");
			if (!StringUtil.EqualsIgnoreCase(oldval, hostName)) {
				RemoveExpiredCookies();
			}
		}

		/// <summary>
		/// While isChunked is set, a non-ASCII value is stored in the ASCII host form from
		/// StringUtil.ToAsciiHost. Any other value is stored as given.
		/// </summary>
		private void UpdatePath(string value) {
			if (isChunked && !StringUtil.IsAscii(value)) {
				hostName = StringUtil.ToAsciiHost(value);
				return;
			}
			hostName = value;
		}

		public int GetPort() {
      	    return port;
        }

		/// <summary>
		/// Setting the same port does nothing, so cookies are expired only on an actual change.
		/// </summary>
		public void SetPort(int value)
		{
	  		if (port != value) {
				port = value;
				RemoveExpiredCookies();
			}
		}

		public string GetHost() {
      	    return pathText;
        }

		public void SetHost(string value)
		{
	    	pathText = StringUtil.EmptyIfNull(value);
		}

		public ProxySettings GetProxyState() {
			return proxySettings;
		}

		public void SetProxyState(ProxySettings value)
		{
		  	proxySettings = value;
		}

		public byte[] GetBody() {
			return defaultBody;
		}

		public void SetBody(byte[] value)
		{
	  		defaultBody = StringUtil.CopyBytes(value);
		}
		
		public void SetBodySegment(byte[] value, int offset, int count)
		{
			defaultBody = StringUtil.CopyRange(value, offset, count);
		}

		public virtual string GetUserAgent2() {
			return requestBody;
		}

		public virtual void SetUserAgent(string value)
    	{
      		 requestBody = value != null ? value : "";
    	}

		public string GetAccept() {
			return requestUri;
		}

		/// <summary>
		/// Buffering is on exactly when responseHeaders exists. EnableBuffering(true) always
		/// creates a new empty ByteBuffer, which discards anything already buffered.
		/// </summary>
		public bool IsBuffering() {
      	    return (responseHeaders != null);
		}

		public void EnableBuffering(bool value)
		{
			if (value)
      		    responseHeaders = new ByteBuffer();
      		else
      		    responseHeaders = null;
	    }

		/// <summary>
		/// Returns an empty string while buffering is off.
		/// </summary>
		public string GetBufferedContent() {
	 		if (responseHeaders == null)
				return "";
			return StringUtil.BytesToString(responseHeaders.ToArray());
      	}

		public bool GetKeepAlive2() {
			return useCookies;
		}

		public void SetKeepAlive(bool value)
    	{
     		useCookies = value;
    	}

		public bool GetAllowPipelining() {
			return useTls;
		}

		public void SetAllowPipelining(bool value)
    	{
     		useTls = value;
    	}

		public bool GetAutoDecompress2() {
			return isRedirecting;
		}

		public void SetAutoDecompress(bool value)
    	{
     		isRedirecting = value;
    	}

		public virtual string GetAuthorizationHeader() {
			return authorizationValue;
		}

		/// <summary>
		/// When GetVerifyPeer() is true, any non-empty value is replaced whole by CredentialMask;
		/// otherwise the value comes back unchanged. Unlike BuildAuthorizationHeader, no scheme
		/// prefix is kept.
		/// </summary>
		private string MaskCredentials(string headerVal){
			if (headerVal.Length <= 0 || !GetVerifyPeer())
				return headerVal;
			return CredentialMask;
		}

		public bool GetFollowRedirects() {
			return isProxyEnabled;
		}

		public void SetFollowRedirects2(bool value) {
			isProxyEnabled = value;
		}

		public virtual string GetUsername() {
			return charset;
		}

		public virtual void SetUsername(string value) {
			charset = StringUtil.EmptyIfNull(value);
		}

		public virtual string GetPassword() {
			return userAgentValue;
		}

		public virtual void SetPassword(string value)
    	{
      		userAgentValue = StringUtil.EmptyIfNull(value);
    	}

		/// <summary>
		/// Storing an explicit header value also sets Timeout2 to 2, unless it is already 2 or 6.
		/// </summary>
		public virtual void SetAuthorization(string value) {
			authorizationValue = StringUtil.EmptyIfNull(value);
			if (Timeout2 != 2 && Timeout2 != 6) {
				Timeout2 = 2;
			}
		}

		public int GetAuthScheme() {
			return Timeout2;
		}

		/// <summary>
		/// Changing the scheme clears charset, userAgentValue and authorizationValue, while setting
		/// the current value keeps them. isConnected is recomputed either way and is true for 4 or
		/// 5.
		/// </summary>
		public void SetAuthScheme(int value)
		{
			if (Timeout2 != value){
				Timeout2 = value;
				charset = "";
				userAgentValue = "";
				authorizationValue = "";
			}
		    isConnected = (Timeout2 == 4 || Timeout2 == 5);	
		}

		public string GetContentEncoding() {
      	    return referer;
        }

    	public void SetContentEncoding(string value)
    	{
      		referer = value != null ? value : "";
    	}

		public virtual string GetRequestMethod() {
			return acceptLanguage;
		}

		public virtual void SetRequestMethod(string value)
    	{
      		acceptLanguage = value != null ? value : "";
    	}

		public string GetAcceptCharset() {
			return serverName;
		}

		public void SetAcceptCharset(string value) {
			serverName = value != null ? value : "";
		}

		public string GetAcceptLanguage() {
	      	    return acceptValue;
        	}

    	public void SetAcceptLanguage(string value)
    	{
      		acceptValue = value != null ? value : "";
    	}

		public string GetReferrer() {
			return cookieValue;
		}

		public void SetReferrer(string value)
		{
	    	cookieValue = value != null ? value : "";
		}

		public string GetCacheControl() {
			return requestLine;
		}

		public void SetCacheControl(string value)
    	{
      		requestLine = value != null ? value : "";
    	}

		public virtual string GetCookieValue() {
			return statusLine;
		}

		public virtual void SetCookieValue(string value)
    	{
      		statusLine = TransferSession.ExtractHeaderBlock(value);
    	}

		/// <summary>
		/// Represents the status line in the response. Read-only.
		/// </summary>
		public string GetStatusLine() {
			return ResponseText;
		}

		public bool GetIsChunked() {
			return forceRetry;
		}

    	public void SetIsChunked(bool value)
    	{
      		forceRetry = value;
    	}

		public string GetHttpVersion() {
			return httpVersion;
		}

		/// <summary>
		/// Accepts only exact matches of the four version constants. Null, empty or any other
		/// string throws MailException code 202.
		/// </summary>
		public void ValidateHttpVersion(string value)
		{
		   	if (StringUtil.IsNullOrEmpty(value) || (!Http10Version.Equals(value) && !Http11Version.Equals(value) && !Http20Version.Equals(value) && !Http30Version.Equals(value))) {
		   		throw new MailException(202, "Invalid HTTP version. Please use a supported HTTP version (1.0, 1.1, 2.0, 3.0).");
		   	}
		}

		/// <summary>
		/// Version 2.0 sets the client cert path value to "h2", and every other version clears it.
		/// Version 3.0 creates an Http3Connection only when cookieHandler is still null, so later
		/// calls reuse it.
		/// </summary>
		public void SetHttpVersion(String value)
    	{
			httpVersion = value != null ? value : "";
			ValidateHttpVersion(value);
    		if (httpVersion.Equals(Http20Version))
    		{
    			SetClientCertPath("h2");
    		}
    		else
    		{
    			SetClientCertPath("");
    		}       	
    		
    		if (httpVersion.Equals(Http30Version) && cookieHandler == null)
    			cookieHandler = new Http3Connection(this);
    	}

		public int GetRedirectMode() {
			return proxyPort;
		}

		public void SetRedirectMode(int value)
		{
	     	proxyPort = value;
		}

		public long GetRangeOffset() {
			return bytesPending;
		}

		/// <summary>
		/// Negative offsets are clamped to 0.
		/// </summary>
		public void SetRangeOffset(long value)
		{
	  		bytesPending = value >= 0 ? value : 0;
		}

		public ObjectList GetCookies() {
	  		return cookies;
		}

		protected internal void SetCookies(ObjectList value)
		{
     		cookies = value;
   		}

		public int GetCookieCount() {
			return cookies.Count;
		}

		/// <summary>
		/// EnsureCookieAt checks the index and fills a null slot with a new Cookie, so a valid
		/// index never returns null.
		/// </summary>
		public Cookie GetCookie(int index){
			EnsureCookieAt(index);
			return ((Cookie)(cookies[index]));
		}

		/// <summary>
		/// Indexes outside 0 to Count-1 throw ErrorIndexRange, so with 3 cookies index 3 fails. An
		/// empty list rejects every index.
		/// </summary>
		internal void EnsureCookieAt(int index){
			if (index < 0 || index >= cookies.Count) {
		        throw new MailException(ErrorIndexRange, "Invalid cookie index.");
		    }
			if (cookies[index] == null) {
				cookies.SetAt(new Cookie(), index);
			}
		}

		public void AddCookie(Cookie cookie) {
			cookies.Add(cookie);
		}

		public void RemoveCookieAt(int index) {
			cookies.RemoveAt(index);
		}

		public ObjectList GetHeaders() {
 			return ResponseCookies;
		}

    	public int GetHeaderCount() {
      		return ResponseCookies.Count;
    	}
    	
		public string GetVerb() {
	    	return targetHost;
	    }

		public void SetVerb(string value)
		{
		    targetHost = StringUtil.EmptyIfNull(value);
		}

		public byte[] GetRequestBody() {
			return responseHeaderCollection.ToArray();
		}

		public void SetRequestBody(byte[] value)
		{
		    responseHeaderCollection.SetAllContent(value);
		}

		public string GetRawData() {
	  		return requestHeaderCollection.ToStringDefault();
		}

		public long GetTotalBytes() {
      		return bytesRemaining;
		}

        public override int GetTimeout()
        {
            return logThreshold;
        }

        /// <summary>
        /// Also turns on connectionPool's verbose output for values of 2 or more, and turns it off
        /// below 2.
        /// </summary>
        public override void SetTimeout(int value)
        {
			logThreshold = value;
			connectionPool.SetVerbose(logThreshold >= 2);        	
        }

		public string GetContentTypeHeader() {
			// return the value of the Content-Type header.
			Directive Content_Type = HeaderBlock.FindField(ResponseCookies, "Content-Type");
			// The exact "Content-Type" spelling is tried first and the all-lowercase one second.
			// If neither is present, an empty string is returned.
			if (Content_Type != null) {
				return Content_Type.GetValue();
			}
			Content_Type = HeaderBlock.FindField(ResponseCookies, "content-type");
			if (Content_Type != null) {
				return Content_Type.GetValue();
			}
			return "";
		}

		protected internal void SetEndOfStream(bool value) {
			isAuthenticating = value;
		}

		/// <summary>
		/// With logEnabled set, only the length is reset through ResetLength; otherwise ResetBuffer
		/// is used.
		/// </summary>
		protected internal void FlushBuffer() {
			if (logEnabled) {
				responseHeaderCollection.ResetLength();
				return;
			}
			responseHeaderCollection.ResetBuffer();
		}

		/// <summary>
		/// Decodes the ASN.1 response and requires the integer at child path 0/0/0 to be 0,
		/// throwing code 202 otherwise. It then decodes the inner content at 0/2/0 and returns the
		/// bytes of that node's child 2.
		/// </summary>
		private byte[] ParseNegotiateToken(byte[] response) {
			Asn1Node token = new Asn1Node(response);
			token.Decode();
			if (token.GetChild(0).GetChild(0).GetChild(0).GetInteger() != 0) {
				throw new MailException(202, "The target doesn't accept the preferred security mechanism.");
			}
			Asn1Node mechToken = token.GetChild(0).GetChild(2).GetChild(0).GetInner();
			mechToken.Decode();
			return mechToken.GetChild(2).GetBytes();
		}

		/// <summary>
		/// Builds the ASN.1 structure from the inside out. An outer tag 96 holds one OID, then a
		/// tagged sequence holds a tagged sequence with a second OID, followed by mechToken as an
		/// octet string under TokenTag. Each Begin call is closed in reverse order before
		/// ToByteArray.
		/// </summary>
		private byte[] BuildInitialToken(byte[] mechToken) {
			Asn1Node token = new Asn1Node();
			token.BeginTagged(96);
			token.WriteOid("1.3.6.1.5.5.2");
			token.BeginTagged(ErrorInvalidState);
			token.BeginSequence();
			token.BeginTagged(ErrorInvalidState);
			token.BeginSequence();
			token.WriteOid("1.2.840.113554.1.2.2");
			token.EndSequence();
			token.EndTagged();
			token.BeginTagged(TokenTag);
			token.WriteOctetString(mechToken);
			token.EndTagged();
			token.EndSequence();
			token.EndTagged();
			token.EndTagged();
			return token.ToByteArray();
		}

		/// <summary>
		/// Writes the message and detail through Log at level 1.
		/// </summary>
		public virtual void LogMessage(string message, string detail) {
			Log(1, message, detail);
		}
	}
}
