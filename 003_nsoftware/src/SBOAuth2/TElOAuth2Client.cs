using System;
using System.Text;

namespace SBOAuth2
{
	using SBTypes;
	using SBBaseClasses;

	/// <summary>
	/// The OAuth 2.0 Client implementation.</summary>
	[PopulateAsyncMethods(true)]
	public class TElOAuth2Client : TSBDisposableBase
	{

		/// <summary>
		/// Settings and per-flow results share these fields. Start resets the results, Refresh
		/// resets the token results, and the settings stay as set.
		/// </summary>
		protected internal string FAccessToken;

		protected internal string FAuthURL;

		protected internal string FCacheControl;

		protected internal string FClientID;

		protected internal string FClientSecret;

		protected internal string FCode;

		protected internal string FCodeVerifier;

		protected internal bool FComplete;

		protected internal SBStringList.TElStringList FCustomParams;

		protected internal DateTime FExpiresStart;

		protected internal DateTime FExpiresAt;

		protected internal int FExpiresIn;

		protected internal TSBOAuth2GrantType FGrantType;

		protected internal string FGrantTypeString;

		protected internal string FIdToken;

		protected internal string FNonce;

		protected internal int FOptions;

		protected internal string FPassword;

		protected internal TSBOAuth2PKCEMode FPKCEMode;

		protected internal string FRedirectURL;

		protected internal string FRefreshToken;

		protected internal string FScope;

		protected internal string FState;

		protected internal string FTokenType;

		protected internal string FTokenURL;

		protected internal bool FUseURLParams;

		protected internal string FUserName;

		/// <summary>
		/// Boxes the reference so the shared FreeAndNil helper can free and clear it, then writes
		/// the cleared value back to the caller's variable.
		/// </summary>
		private static void FreeAndNil<T>(ref T Obj) where T : class
		{
			object holder = Obj;
			SBUtils.__Global.FreeAndNil(ref holder);
			Obj = (T)holder;
		}

		/// <summary>
		/// Custom parameters come after the standard ones in every request. Their names are not
		/// checked against the standard ones.
		/// </summary>
		protected internal void AppendCustomParams(StringBuilder SB)
		{
			if (FCustomParams == null) {
				return;
			}
			for (int i = 0; i < FCustomParams.Count; i++) {
				AppendParam(SB, FCustomParams.Name(i), FCustomParams.Value(i));
			}
		}

		/// <summary>
		/// Adds one name=value pair. '&amp;' goes first unless the builder is empty or ends with
		/// '?', so token bodies and URL queries both start without a stray separator. A parameter
		/// named "scope" in any case, custom ones included, is URL-encoded only when option bit 1
		/// is set; otherwise it is added as is, spaces included. Every other value is always
		/// URL-encoded.
		/// </summary>
		protected internal void AppendParam(StringBuilder SB, string Name, string Value)
		{
			int length = SB.Length;
			if (length != 0 && SB[length - 1] != '?') {
				SB.Append('&');
			}
			SB.Append(Name);
			SB.Append('=');
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(Name, "scope")) {
				if ((FOptions & 1) == 1) {
					SB.Append(SBEncoding.__Global.URLEncode(Value));
				}
				else {
					SB.Append(Value);
				}
			}
			else {
				SB.Append(SBEncoding.__Global.URLEncode(Value));
			}
		}

		/// <summary>
		/// With option bit 2 set, makes sure the scope list contains "openid", matched
		/// case-insensitively as a whole word. For example, "" gives "openid", "profile email"
		/// gives "openid profile email", and "OpenID profile" is returned unchanged. With the bit
		/// clear, the scope is returned as given.
		/// </summary>
		protected internal string EnsureOpenIdScope(string Scope)
		{
			if ((FOptions & 2) == 0) {
				return Scope;
			}
			if (SBStrUtils.__Global.StringIsEmpty(Scope)) {
				return "openid";
			}
			string[] parts = SBStrUtils.__Global.StringSplit(Scope, ' ', true);
			if (parts != null) {
				for (int i = 0; i < parts.Length; i++) {
					if (SBStrUtils.__Global.StringEqualsIgnoreCase(parts[i], "openid")) {
						return Scope;
					}
				}
			}
			return "openid " + Scope;
		}

		/// <summary>
		/// Returns 8 random bytes in lower-cased text form. Each hybrid start makes a new one and
		/// keeps it in FNonce.
		/// </summary>
		protected internal string GenerateNonce()
		{
			byte[] buffer = null;
			SBUtils.__Global.SetLength(ref buffer, 8);
			SBRandom.__Global.SBRndGenerate(buffer, 0, buffer != null ? buffer.Length : 0);
			return SBStrUtils.__Global.StringToLower(SBBufferUtils.__Global.BinaryToString(buffer));
		}

		protected internal void StartAuthorizationCodeFlow(out int Method, out string URL)
		{
			string value;
			var builder = new StringBuilder();
			// Method 1 is used for authorization-endpoint URLs, which carry no body.
			Method = 1;
			builder.Append(FAuthURL);
			builder.Append('?');
			AppendParam(builder, "response_type", "code");
			AppendParam(builder, "client_id", FClientID);
			if (!SBStrUtils.__Global.StringIsEmpty(FRedirectURL)) {
				AppendParam(builder, "redirect_uri", FRedirectURL);
			}
			// Only oauthAuthorizationCode skips EnsureOpenIdScope. Any other type passed here gets
			// "openid" added when option bit 2 is set.
			if (FGrantType == TSBOAuth2GrantType.oauthAuthorizationCode) {
				if (!SBStrUtils.__Global.StringIsEmpty(FScope)) {
					AppendParam(builder, "scope", FScope);
				}
			}
			else {
				value = EnsureOpenIdScope(FScope);
				if (!SBStrUtils.__Global.StringIsEmpty(value)) {
					AppendParam(builder, "scope", value);
				}
				SBUtils.__Global.ReleaseString(ref value);
			}
			if (!SBStrUtils.__Global.StringIsEmpty(FState)) {
				AppendParam(builder, "state", FState);
			}
			if (FPKCEMode != TSBOAuth2PKCEMode.pkceNone) {
				value = GenerateCodeChallenge();
				AppendParam(builder, "code_challenge", value);
				SBUtils.__Global.ReleaseString(ref value);
				// Plain mode sends no method parameter; only S256 names its method.
				if (FPKCEMode == TSBOAuth2PKCEMode.pkceS256) {
					AppendParam(builder, "code_challenge_method", "S256");
				}
			}
			AppendCustomParams(builder);
			URL = builder.ToString();
			FreeAndNil(ref builder);
		}

		protected internal void StartHybridFlow(out int Method, out string URL)
		{
			string scope;
			var builder = new StringBuilder();
			Method = 1;
			builder.Append(FAuthURL);
			builder.Append('?');

			// No response_type is appended for grant types outside the three hybrid ones.
			switch (FGrantType)
			{
				case TSBOAuth2GrantType.oidcHybridToken:
					AppendParam(builder, "response_type", "code token");
					break;
				case TSBOAuth2GrantType.oidcHybridIdToken:
					AppendParam(builder, "response_type", "code id_token");
					break;
				case TSBOAuth2GrantType.oidcHybridAll:
					AppendParam(builder, "response_type", "code id_token token");
					break;
			}

			AppendParam(builder, "client_id", FClientID);
			if (!SBStrUtils.__Global.StringIsEmpty(FRedirectURL)) {
				AppendParam(builder, "redirect_uri", FRedirectURL);
			}
			if (!SBStrUtils.__Global.StringIsEmpty(FState)) {
				AppendParam(builder, "state", FState);
			}
			scope = EnsureOpenIdScope(FScope);
			if (!SBStrUtils.__Global.StringIsEmpty(scope)) {
				AppendParam(builder, "scope", scope);
			}
			SBUtils.__Global.ReleaseString(ref scope);
			FNonce = GenerateNonce();
			AppendParam(builder, "nonce", FNonce);
			AppendCustomParams(builder);
			URL = builder.ToString();
			FreeAndNil(ref builder);
		}

		protected internal void StartImplicitFlow(out int Method, out string URL)
		{
			string scope;
			var builder = new StringBuilder();
			Method = 1;
			builder.Append(FAuthURL);
			builder.Append('?');
			AppendParam(builder, "response_type", "token");
			AppendParam(builder, "client_id", FClientID);
			if (!SBStrUtils.__Global.StringIsEmpty(FRedirectURL)) {
				AppendParam(builder, "redirect_uri", FRedirectURL);
			}
			if (!SBStrUtils.__Global.StringIsEmpty(FState)) {
				AppendParam(builder, "state", FState);
			}
			// Only oauthImplicit omits an empty scope. The OpenID types always send scope after
			// EnsureOpenIdScope.
			if (FGrantType == TSBOAuth2GrantType.oauthImplicit) {
				if (!SBStrUtils.__Global.StringIsEmpty(FScope)) {
					AppendParam(builder, "scope", FScope);
				}
			}
			else {
				scope = EnsureOpenIdScope(FScope);
				AppendParam(builder, "scope", scope);
				SBUtils.__Global.ReleaseString(ref scope);
			}
			AppendCustomParams(builder);
			URL = builder.ToString();
			FreeAndNil(ref builder);
		}

		protected internal void StartResourceOwnerPasswordFlow(out int Method, out string URL, SBStringList.TElStringList RequestHeader, out byte[] RequestBody)
		{
			string text;
			var builder = new StringBuilder();
			// Method 2 is used for token-endpoint requests that carry a form body.
			Method = 2;
			URL = FTokenURL;
			SBOAuth2.__Global.SetHeaderByName(RequestHeader, "Content-Type", "application/x-www-form-urlencoded;charset=utf-8");
			if (!SBStrUtils.__Global.StringIsEmpty(FCacheControl)) {
				SBOAuth2.__Global.SetHeaderByName(RequestHeader, "Cache-Control", FCacheControl);
			}
			// Without UseURLParams the client authenticates with a Basic header holding Base64 of
			// "id:secret"; for example, ID "app" with an empty secret encodes "app:". With
			// UseURLParams, client_id goes in the body, and client_secret is added only when
			// non-empty. Nothing is sent when the client ID is empty.
			if (!FUseURLParams && !SBStrUtils.__Global.StringIsEmpty(FClientID)) {
				text = SBEncoding.__Global.Base64EncodeString(FClientID + ":" + FClientSecret, false);
				SBOAuth2.__Global.SetHeaderByName(RequestHeader, "Authorization", "Basic " + text);
				SBUtils.__Global.ReleaseString(ref text);
			}
			AppendParam(builder, "grant_type", GetGrantTypeStr("password"));
			AppendParam(builder, "username", SBOAuth2.__Global.UTF8Encode(FUserName));
			AppendParam(builder, "password", SBOAuth2.__Global.UTF8Encode(FPassword));
			if (FUseURLParams && !SBStrUtils.__Global.StringIsEmpty(FClientID)) {
				AppendParam(builder, "client_id", FClientID);
				if (!SBStrUtils.__Global.StringIsEmpty(FClientSecret)) {
					AppendParam(builder, "client_secret", FClientSecret);
				}
			}
			if (!SBStrUtils.__Global.StringIsEmpty(FScope)) {
				AppendParam(builder, "scope", FScope);
			}
			AppendCustomParams(builder);
			text = builder.ToString();
			FreeAndNil(ref builder);
			RequestBody = SBUtils.__Global.BytesOfString(text);
			SBUtils.__Global.ReleaseString(ref text);
			// Content-Length is the byte count of the converted body, not the string length.
			SBOAuth2.__Global.SetHeaderByName(RequestHeader, "Content-Length", SBStrUtils.__Global.IntToStr(RequestBody != null ? RequestBody.Length : 0));
		}

		protected internal void StartClientCredentialsFlow(out int Method, out string URL, SBStringList.TElStringList RequestHeader, out byte[] RequestBody)
		{
			string text;
			var builder = new StringBuilder();
			Method = 2;
			URL = FTokenURL;
			SBOAuth2.__Global.SetHeaderByName(RequestHeader, "Content-Type", "application/x-www-form-urlencoded;charset=utf-8");
			if (!SBStrUtils.__Global.StringIsEmpty(FCacheControl)) {
				SBOAuth2.__Global.SetHeaderByName(RequestHeader, "Cache-Control", FCacheControl);
			}
			if (!FUseURLParams && !SBStrUtils.__Global.StringIsEmpty(FClientID)) {
				text = SBEncoding.__Global.Base64EncodeString(FClientID + ":" + FClientSecret, false);
				SBOAuth2.__Global.SetHeaderByName(RequestHeader, "Authorization", "Basic " + text);
				SBUtils.__Global.ReleaseString(ref text);
			}
			AppendParam(builder, "grant_type", GetGrantTypeStr("client_credentials"));
			if (FUseURLParams && !SBStrUtils.__Global.StringIsEmpty(FClientID)) {
				AppendParam(builder, "client_id", FClientID);
				if (!SBStrUtils.__Global.StringIsEmpty(FClientSecret)) {
					AppendParam(builder, "client_secret", FClientSecret);
				}
			}
			if (!SBStrUtils.__Global.StringIsEmpty(FScope)) {
				AppendParam(builder, "scope", FScope);
			}
			AppendCustomParams(builder);
			text = builder.ToString();
			FreeAndNil(ref builder);
			RequestBody = SBUtils.__Global.BytesOfString(text);
			SBUtils.__Global.ReleaseString(ref text);
			SBOAuth2.__Global.SetHeaderByName(RequestHeader, "Content-Length", SBStrUtils.__Global.IntToStr(RequestBody != null ? RequestBody.Length : 0));
		}

		/// <summary>
		/// Accepts only a non-empty JSON or JavaScript content type, compared case-insensitively
		/// after GetHeaderParam, and a body whose root is an object. The caller owns the returned
		/// object and must free it.
		/// </summary>
		protected internal SBJSON.TElJsonObject ParseJsonResponse(SBStringList.TElStringList ResponseHeader, byte[] ResponseBody)
		{
			string contentType = SBOAuth2.__Global.GetHeaderByName(ResponseHeader, "Content-Type");
			if (SBStrUtils.__Global.StringIsEmpty(contentType)) {
				throw new EElOAuth2Error(174082, "Invalid OAuth response format: {0}", "No content type specified in the response header");
			}
			contentType = SBOAuth2.__Global.GetHeaderParam(contentType, SBStrUtils.__Global.EmptyString);
			if (!SBStrUtils.__Global.StringEquals(contentType, "application/js", true) && !SBStrUtils.__Global.StringEquals(contentType, "application/json", true) && !SBStrUtils.__Global.StringEquals(contentType, "application/javascript", true) && !SBStrUtils.__Global.StringEquals(contentType, "application/x-javascript", true) && !SBStrUtils.__Global.StringEquals(contentType, "text/javascript", true)) {
				throw new EElOAuth2Error(174082, "Invalid OAuth response format: {0}", contentType);
			}
			try {
				SBJSON.TElJsonEntity entity = SBJSON.TElJsonEntity.Read(ResponseBody);
				if (!(entity is SBJSON.TElJsonObject)) {
					FreeAndNil(ref entity);
					throw new EElOAuth2Error(174082, "JSON root entity must be an object");
				}
				return entity as SBJSON.TElJsonObject;
			}
			catch (Exception e) {
				// Exceptions that the default handler claims are rethrown unchanged. All others
				// become a format error carrying the original message.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(e, InternalObjectID)) {
					throw;
				}
				else {
					throw new EElOAuth2Error(174082, "Invalid OAuth response format: {0}", e.Message);
				}
			}
		}

		protected internal void ProcessJsonResponse(SBStringList.TElStringList ResponseHeader, byte[] ResponseBody)
		{
			int index;
			SBJSON.TElJsonObject json = ParseJsonResponse(ResponseHeader, ResponseBody);
			try {
				SBJSON.TElJsonEntity entity;
				// When a state is set and the JSON answer carries a state, it must be an equal
				// string, and this is checked before the error member. A non-string state is
				// rejected the same way as a mismatch.
				if (!SBStrUtils.__Global.StringIsEmpty(FState) && json.IndexOf("state") >= 0) {
					index = json.IndexOf("state");
					if (index < 0) {
						throw new EElOAuth2Error(174082, "Invalid OAuth response format: {0}", "Invalid state parameter value");
					}
					entity = json.ValueAtIndex(index);
					if (!(entity is SBJSON.TElJsonValue) || !((SBJSON.TElJsonValue)entity).IsString) {
						throw new EElOAuth2Error(174082, "Invalid OAuth response format: {0}", "Invalid state parameter value");
					}
					if (!SBStrUtils.__Global.StringEquals((entity as SBJSON.TElJsonValue).AsString, FState)) {
						throw new EElOAuth2Error(174082, "Invalid OAuth response format: {0}", "Invalid state parameter value");
					}
				}
				// An "error" member makes the whole answer a server error, even if tokens are
				// present as well.
				if (json.IndexOf("error") >= 0) {
					ThrowJsonErrorResponse(json);
				}
				// access_token and token_type are required strings. expires_in, refresh_token,
				// scope and id_token are optional, and each replaces the stored value only when
				// present.
				index = json.IndexOf("access_token");
				if (index < 0) {
					throw new EElOAuth2Error(174082, "Invalid OAuth response format: {0}", "No access token returned by authorization server");
				}
				entity = json.ValueAtIndex(index);
				if (!(entity is SBJSON.TElJsonValue) || !(entity as SBJSON.TElJsonValue).IsString) {
					throw new EElOAuth2Error(174082, "Invalid OAuth response format: {0}", "Invalid access token value type");
				}
				FAccessToken = (entity as SBJSON.TElJsonValue).AsString;
				index = json.IndexOf("token_type");
				if (index < 0) {
					throw new EElOAuth2Error(174082, "Invalid OAuth response format: {0}", "No token type returned by authorization server");
				}
				entity = json.ValueAtIndex(index);
				if (!(entity is SBJSON.TElJsonValue) || !(entity as SBJSON.TElJsonValue).IsString) {
					throw new EElOAuth2Error(174082, "Invalid OAuth response format: {0}", "Invalid token type value type");
				}
				FTokenType = (entity as SBJSON.TElJsonValue).AsString;
				index = json.IndexOf("expires_in");
				if (index >= 0) {
					entity = json.ValueAtIndex(index);
					if (!(entity is SBJSON.TElJsonValue)) {
						throw new EElOAuth2Error(174082, "Invalid OAuth response format: {0}", "Invalid expires value type");
					}
					try {
						// A failed conversion becomes the "Invalid expires value type" error,
						// unless the default handler claims the exception and it is rethrown.
						FExpiresIn = System.Convert.ToInt32((entity as SBJSON.TElJsonValue).AsNumber);
					}
					catch (Exception e) {
						if (SBBaseClasses.__Global.DefaultExceptionHandler(e, InternalObjectID)) {
							throw;
						}
						else {
							throw new EElOAuth2Error(174082, "Invalid OAuth response format: {0}", "Invalid expires value type");
						}
					}
					// Expiry counts from FExpiresStart, the time Start or Refresh was called, not
					// the time of the answer. For example, a start at 10:00:00 UTC with expires_in
					// 3600 gives ExpiresAt 11:00:00. A value of 0 or less keeps the one-year
					// placeholder.
					if (FExpiresIn > 0) {
						FExpiresAt = SBDateUtils.__Global.DateTimeAddSeconds(FExpiresStart, FExpiresIn);
					}
				}
				index = json.IndexOf("refresh_token");
				if (index >= 0) {
					entity = json.ValueAtIndex(index);
					if (!(entity is SBJSON.TElJsonValue) || !(entity as SBJSON.TElJsonValue).IsString) {
						throw new EElOAuth2Error(174082, "Invalid OAuth response format: {0}", "Invalid refresh token value type");
					}
					FRefreshToken = (entity as SBJSON.TElJsonValue).AsString;
				}
				index = json.IndexOf("scope");
				if (index >= 0) {
					entity = json.ValueAtIndex(index);
					if (!(entity is SBJSON.TElJsonValue) || !(entity as SBJSON.TElJsonValue).IsString) {
						throw new EElOAuth2Error(174082, "Invalid OAuth response format: {0}", "Invalid scope value type");
					}
					FScope = (entity as SBJSON.TElJsonValue).AsString;
				}
				entity = json.GetValueIfExists("id_token");
				if (entity != null) {
					FIdToken = (entity as SBJSON.TElJsonValue).AsString;
				}
			}
			finally {
				// The parsed object is freed whatever happens, including when a check throws.
				FreeAndNil(ref json);
			}
		}

		protected internal void ProcessUrlResponse(SBStringList.TElStringList ResponseHeader)
		{
			if (ResponseHeader != null ? ResponseHeader.Count == 0 : true) {
				throw new EElOAuth2Error(174082, "Invalid OAuth response format: {0}", "No Location field in the response");
			}
			string value = ResponseHeader[0];
			string query;
			int firstSpace;
			int secondSpace;
			// The first header entry may be a response status line, a request line, or the
			// redirect URL itself. For a status line such as "HTTP/1.1 302 Found", the text
			// between the first two spaces ("302") must equal 302, and the URL is then taken from
			// the Location header. Without a second space the code check is skipped.
			if (SBStrUtils.__Global.StringStartsWith(value, "HTTP/1.", true)) {
				firstSpace = SBStrUtils.__Global.StringIndexOf(value, ' ');
				if (firstSpace >= 0) {
					secondSpace = SBStrUtils.__Global.StringIndexOf(value, ' ', firstSpace + 1);
					if (secondSpace >= 0) {
						value = SBStrUtils.__Global.StringSubstring(value, firstSpace + 1, secondSpace - firstSpace - 1);
						int statusCode = SBStrUtils.__Global.StrToIntDef(value, 0);
						if (statusCode != 302) {
							throw new EElOAuth2Error(174081, statusCode, "Invalid HTTP response code received ({0}) while {1} expected", statusCode, 302);
						}
					}
				}
				value = SBOAuth2.__Global.GetHeaderByName(ResponseHeader, "Location");
				if (SBStrUtils.__Global.StringIsEmpty(value)) {
					throw new EElOAuth2Error(174082, "Invalid OAuth response format: {0}", "No Location field in the response");
				}
			}
			else {
				// For a request line such as "GET /cb?code=abc HTTP/1.1", the text from index 4 up
				// to the last space is kept, which gives "/cb?code=abc".
				if (SBStrUtils.__Global.StringStartsWith(value, "GET ", true)) {
					secondSpace = SBStrUtils.__Global.StringLastIndexOf(value, ' ');
					value = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(value, 4, secondSpace - 4));
				}
			}

			// The code flow returns its result in the query. The implicit and hybrid flows return
			// it in the fragment.
			if (FGrantType == TSBOAuth2GrantType.oauthAuthorizationCode)
			{
				query = SBOAuth2.__Global.GetQueryFromURL(value);
			}
			else
			{
				query = SBOAuth2.__Global.GetFragmentFromURL(value);
			}

			if (SBStrUtils.__Global.StringIsEmpty(query)) {
				throw new EElOAuth2Error(174082, "Invalid OAuth response format: {0}", "No authorization result data");
			}
			// Drops one leading character, so the parameter lookups below see the bare name=value
			// list.
			query = SBStrUtils.__Global.StringRemove(query, 0, 1);
			// State is checked before the error parameter. A redirect whose state is missing or
			// differs is therefore reported as a state error (174083), even if it carries a server
			// error.
			if (!SBStrUtils.__Global.StringIsEmpty(FState)) {
				value = SBOAuth2.__Global.GetQueryParam(query, "state");
				if (!SBStrUtils.__Global.StringIsEmpty(value) ? !SBStrUtils.__Global.StringEquals(value, FState) : true) {
					throw new EElOAuth2Error(174083, "Invalid state parameter value");
				}
			}
			if (!SBStrUtils.__Global.StringIsEmpty(SBOAuth2.__Global.GetQueryParam(query, "error"))) {
				ThrowUrlErrorResponse(query);
			}
			// These fields are overwritten on every redirect and become empty when a parameter is
			// absent. Refresh token and scope below are replaced only when present. A missing or
			// non-numeric expires_in gives 0.
			FCode = SBEncoding.__Global.URLDecode(SBOAuth2.__Global.GetQueryParam(query, "code"), false);
			FAccessToken = SBEncoding.__Global.URLDecode(SBOAuth2.__Global.GetQueryParam(query, "access_token"), false);
			FTokenType = SBEncoding.__Global.URLDecode(SBOAuth2.__Global.GetQueryParam(query, "token_type"), false);
			FIdToken = SBEncoding.__Global.URLDecode(SBOAuth2.__Global.GetQueryParam(query, "id_token"), false);
			FExpiresIn = SBStrUtils.__Global.StrToIntDef(SBOAuth2.__Global.GetQueryParam(query, "expires_in"), 0);
			if (FExpiresIn > 0) {
				FExpiresAt = SBDateUtils.__Global.DateTimeAddSeconds(FExpiresStart, FExpiresIn);
			}
			value = SBEncoding.__Global.URLDecode(SBOAuth2.__Global.GetQueryParam(query, "refresh_token"), false);
			if (!SBStrUtils.__Global.StringIsEmpty(value)) {
				FRefreshToken = value;
			}
			value = SBEncoding.__Global.URLDecode(SBOAuth2.__Global.GetQueryParam(query, "scope"), false);
			if (!SBStrUtils.__Global.StringIsEmpty(value)) {
				FScope = value;
			}
		}

		/// <summary>
		/// A non-empty GrantTypeString replaces the grant_type of every token request, refresh
		/// included.
		/// </summary>
		protected internal string GetGrantTypeStr(string DefStr)
		{
			if (FGrantTypeString != null && FGrantTypeString.Length > 0) {
				return FGrantTypeString;
			}
			return DefStr;
		}

		/// <summary>
		/// Drives the flow one step per server answer. A non-empty refresh token means the answer
		/// belongs to a Refresh request; otherwise the grant type picks the step. The result is
		/// true when no further request has to be sent, and false when Method, URL, RequestHeader
		/// and RequestBody describe the next request.
		/// </summary>
		public bool Process(SBStringList.TElStringList ResponseHeader, byte[] ResponseBody, out int Method, out string URL, SBStringList.TElStringList RequestHeader, out byte[] RequestBody)
		{
			string body;
			System.Text.StringBuilder builder;
			bool result = false;
			builder = new StringBuilder();
			Method = 0;
			body = SBStrUtils.__Global.EmptyString;
			URL = SBStrUtils.__Global.EmptyString;
			RequestBody = null;
			SBUtils.__Global.SetLength(ref RequestBody, 0);
			// The stored refresh token is cleared before parsing, so afterwards it holds only what
			// this answer carries. If the server sends no refresh_token, it stays empty and a
			// later Refresh throws.
			if (!SBStrUtils.__Global.StringIsEmpty(FRefreshToken)) {
				FRefreshToken = SBStrUtils.__Global.EmptyString;
				ProcessJsonResponse(ResponseHeader, ResponseBody);
				FComplete = true;
				return true;
			}
			switch (FGrantType) {
			case TSBOAuth2GrantType.oauthAuthorizationCode:
			case TSBOAuth2GrantType.oidcHybridToken:
			case TSBOAuth2GrantType.oidcHybridIdToken:
			case TSBOAuth2GrantType.oidcHybridAll:
				// An empty code marks the first step after Start, which clears it. The redirect
				// carrying the code is read here, and the code-for-token request is built.
				if (SBStrUtils.__Global.StringIsEmpty(FCode)) {
					ProcessUrlResponse(ResponseHeader);
					Method = 2;
					URL = FTokenURL;
					SBOAuth2.__Global.SetHeaderByName(RequestHeader, "Content-Type", "application/x-www-form-urlencoded;charset=utf-8");
					if (!SBStrUtils.__Global.StringIsEmpty(FCacheControl)) {
						SBOAuth2.__Global.SetHeaderByName(RequestHeader, "Cache-Control", FCacheControl);
					}
					AppendParam(builder, "grant_type", GetGrantTypeStr("authorization_code"));
					AppendParam(builder, "code", FCode);
					AppendParam(builder, "redirect_uri", FRedirectURL);
					if (!SBStrUtils.__Global.StringIsEmpty(FClientID)) {
						AppendParam(builder, "client_id", FClientID);
						if (!SBStrUtils.__Global.StringIsEmpty(FClientSecret)) {
							AppendParam(builder, "client_secret", FClientSecret);
						}
					}
					if (!SBStrUtils.__Global.StringIsEmpty(FState)) {
						AppendParam(builder, "state", FState);
					}

					// This is sent only when PKCE was used, because Start clears the verifier and
					// only GenerateCodeChallenge sets it. The verifier must come from the Start
					// call on this same instance.
					if (!SBStrUtils.__Global.StringIsEmpty(FCodeVerifier))
					{
						AppendParam(builder, "code_verifier", FCodeVerifier);
					}

					AppendCustomParams(builder);
					body = builder.ToString();
					FreeAndNil(ref builder);
					RequestBody = SBUtils.__Global.BytesOfString(body);
					SBUtils.__Global.ReleaseString(ref body);
					SBOAuth2.__Global.SetHeaderByName(RequestHeader, "Content-Length", SBStrUtils.__Global.IntToStr(RequestBody != null ? RequestBody.Length : 0));
					// In oidcHybridToken and oidcHybridAll the access token may already arrive in
					// the fragment. In that case true is returned, although the request above is
					// still filled in, unless option bit 4 is set, which forces the code exchange.
					// Complete stays false on this path.
					if ((FGrantType == TSBOAuth2GrantType.oidcHybridToken || FGrantType == TSBOAuth2GrantType.oidcHybridAll) && !SBStrUtils.__Global.StringIsEmpty(FAccessToken)) {
						result = (FOptions & 4) != 4;
					}
					else {
						result = false;
					}
				}
				else {
					// This is the second step. The code is cleared before the token answer is
					// parsed, so a later Process call treats its input as a new redirect.
					FCode = SBStrUtils.__Global.EmptyString;
					ProcessJsonResponse(ResponseHeader, ResponseBody);
					FComplete = true;
					result = true;
				}
				break;
			case TSBOAuth2GrantType.oauthImplicit:
				ProcessUrlResponse(ResponseHeader);
				FComplete = true;
				result = true;
				break;
			case TSBOAuth2GrantType.oauthResourceOwnerPassword:
			case TSBOAuth2GrantType.oauthClientCredentials:
				ProcessJsonResponse(ResponseHeader, ResponseBody);
				FComplete = true;
				result = true;
				break;
			}
			return result;
		}

		public TElOAuth2Request Process(SBStringList.TElStringList ResponseHeader, byte[] ResponseBody)
		{
			TElOAuth2Request request = new TElOAuth2Request();
			try {
				// A true result means nothing is left to send, so the request object is freed and
				// null is returned.
				if (Process(ResponseHeader, ResponseBody, out request.FMethod, out request.FURL, request.FHeader, out request.FBody)) {
					FreeAndNil(ref request);
				}
			}
			catch (Exception) {
				FreeAndNil(ref request);
				throw;
			}
			return request;
		}

		public void Refresh(out int Method, out string URL, SBStringList.TElStringList RequestHeader, out byte[] RequestBody)
		{
			// Refresh needs a token from an earlier answer or one set through RefreshToken;
			// without it, error 174085 is raised.
			if (SBStrUtils.__Global.StringIsEmpty(FRefreshToken)) {
				throw new EElOAuth2Error(174085, "No refresh token returned by authorization server");
			}
			// Clears the previous token's results but keeps the refresh token. Its presence makes
			// the next Process treat its input as the refresh answer.
			FAccessToken = SBStrUtils.__Global.EmptyString;
			FComplete = false;
			FExpiresIn = 0;
			FExpiresStart = SBDateUtils.__Global.DateTimeUtcNow();
			FExpiresAt = SBDateUtils.__Global.DateTimeAddYears(FExpiresStart, 1);
			FTokenType = SBStrUtils.__Global.EmptyString;
			Method = 2;
			URL = FTokenURL;
			string body = SBStrUtils.__Global.EmptyString;
			var builder = new StringBuilder();
			SBOAuth2.__Global.SetHeaderByName(RequestHeader, "Content-Type", "application/x-www-form-urlencoded;charset=utf-8");
			if (!SBStrUtils.__Global.StringIsEmpty(FCacheControl)) {
				SBOAuth2.__Global.SetHeaderByName(RequestHeader, "Cache-Control", FCacheControl);
			}
			AppendParam(builder, "grant_type", GetGrantTypeStr("refresh_token"));
			AppendParam(builder, "refresh_token", FRefreshToken);
			// Code exchange and refresh always put the client credentials in the body.
			// UseURLParams and the Basic header apply only to the password and client credentials
			// flows.
			if (!SBStrUtils.__Global.StringIsEmpty(FClientID)) {
				AppendParam(builder, "client_id", FClientID);
				if (!SBStrUtils.__Global.StringIsEmpty(FClientSecret)) {
					AppendParam(builder, "client_secret", FClientSecret);
				}
			}
			AppendCustomParams(builder);
			body = builder.ToString();
			FreeAndNil(ref builder);
			RequestBody = SBUtils.__Global.BytesOfString(body);
			SBUtils.__Global.ReleaseString(ref body);
			SBOAuth2.__Global.SetHeaderByName(RequestHeader, "Content-Length", SBStrUtils.__Global.IntToStr(RequestBody != null ? RequestBody.Length : 0));
		}

		public TElOAuth2Request Refresh()
		{
			TElOAuth2Request request = new TElOAuth2Request();
			try {
				Refresh(out request.FMethod, out request.FURL, request.FHeader, out request.FBody);
			}
			catch (Exception) {
				FreeAndNil(ref request);
				throw;
			}
			return request;
		}

		public void Start(out int Method, out string URL, SBStringList.TElStringList RequestHeader, out byte[] RequestBody)
		{
			// Resets every per-flow result so nothing from an earlier run carries over, while
			// settings such as URLs, client credentials, scope, state and options are kept.
			// Clearing the refresh token also keeps the next Process from taking the refresh
			// branch.
			FAccessToken = SBStrUtils.__Global.EmptyString;
			FCode = SBStrUtils.__Global.EmptyString;
			FCodeVerifier = SBStrUtils.__Global.EmptyString;
			FComplete = false;
			FExpiresStart = SBDateUtils.__Global.DateTimeUtcNow();
			// ExpiresAt is a placeholder one year ahead until a positive expires_in arrives.
			FExpiresAt = SBDateUtils.__Global.DateTimeAddYears(FExpiresStart, 1);
			FExpiresIn = 0;
			FIdToken = SBStrUtils.__Global.EmptyString;
			FNonce = SBStrUtils.__Global.EmptyString;
			FRefreshToken = SBStrUtils.__Global.EmptyString;
			FTokenType = SBStrUtils.__Global.EmptyString;
			Method = 0;
			URL = SBStrUtils.__Global.EmptyString;
			RequestBody = null;
			SBUtils.__Global.SetLength(ref RequestBody, 0);
			switch (FGrantType) {
			case TSBOAuth2GrantType.oauthAuthorizationCode:
				StartAuthorizationCodeFlow(out Method, out URL);
				break;
			case TSBOAuth2GrantType.oauthImplicit:
				StartImplicitFlow(out Method, out URL);
				break;
			case TSBOAuth2GrantType.oidcHybridToken:
			case TSBOAuth2GrantType.oidcHybridIdToken:
			case TSBOAuth2GrantType.oidcHybridAll:
				StartHybridFlow(out Method, out URL);
				break;
			case TSBOAuth2GrantType.oauthResourceOwnerPassword:
				StartResourceOwnerPasswordFlow(out Method, out URL, RequestHeader, out RequestBody);
				break;
			case TSBOAuth2GrantType.oauthClientCredentials:
				StartClientCredentialsFlow(out Method, out URL, RequestHeader, out RequestBody);
				break;
			}
		}

		public TElOAuth2Request Start()
		{
			TElOAuth2Request request = new TElOAuth2Request();
			try {
				Start(out request.FMethod, out request.FURL, request.FHeader, out request.FBody);
			}
			catch (Exception) {
				FreeAndNil(ref request);
				throw;
			}
			return request;
		}

		public string GetCustomParam(string Name)
		{
			if (FCustomParams == null) {
				return SBStrUtils.__Global.EmptyString;
			}
			return FCustomParams.Value(Name);
		}

		/// <summary>
		/// An empty name is rejected. Setting an empty value while no list exists is a no-op, and a
		/// list left with no entries is dropped, so a null list always means no custom parameters.
		/// </summary>
		public void SetCustomParam(string Name, string Value)
		{
			if (SBStrUtils.__Global.StringIsEmpty(Name)) {
				throw new EElOAuth2Error(174086, "Name of custom parameter must not be empty");
			}
			if (FCustomParams == null) {
				if (SBStrUtils.__Global.StringIsEmpty(Value)) {
					return;
				}
				FCustomParams = new SBStringList.TElStringList();
			}
			FCustomParams.SetValue(Name, Value);
			if (FCustomParams.Count == 0) {
				FreeAndNil(ref FCustomParams);
			}
		}

		public TElOAuth2Client()
		{
			FAccessToken = SBStrUtils.__Global.EmptyString;
			FAuthURL = SBStrUtils.__Global.EmptyString;
			FClientID = SBStrUtils.__Global.EmptyString;
			FClientSecret = SBStrUtils.__Global.EmptyString;
			FCode = SBStrUtils.__Global.EmptyString;
			FCodeVerifier = SBStrUtils.__Global.EmptyString;
			FComplete = false;
			FCustomParams = null;
			FExpiresStart = SBDateUtils.__Global.DateTimeUtcNow();
			FExpiresAt = SBDateUtils.__Global.DateTimeAddYears(FExpiresStart, 1);
			FExpiresIn = 0;
			FGrantType = TSBOAuth2GrantType.oauthResourceOwnerPassword;
			FGrantTypeString = SBStrUtils.__Global.EmptyString;
			FIdToken = SBStrUtils.__Global.EmptyString;
			FNonce = SBStrUtils.__Global.EmptyString;
			// 3 sets option bits 1 and 2, so scope values are URL-encoded and "openid" is added to
			// OpenID scopes. Bit 4 is off, so hybrid flows that already got an access token skip
			// the code exchange.
			FOptions = 3;
			FPassword = SBStrUtils.__Global.EmptyString;
			FPKCEMode = TSBOAuth2PKCEMode.pkceNone;
			FRedirectURL = SBStrUtils.__Global.EmptyString;
			FRefreshToken = SBStrUtils.__Global.EmptyString;
			FScope = SBStrUtils.__Global.EmptyString;
			FState = SBStrUtils.__Global.EmptyString;
			FTokenType = SBStrUtils.__Global.EmptyString;
			FTokenURL = SBStrUtils.__Global.EmptyString;
			FUseURLParams = false;
			FUserName = SBStrUtils.__Global.EmptyString;
		}

		public override void Destroy()
		{
			FreeAndNil(ref FCustomParams);
			base.Destroy();
		}

		/// <summary>
		/// Null clears all custom parameters; otherwise the list's contents are replaced by those
		/// of Params.
		/// </summary>
		public void ApplyCustomParams(SBStringList.TElStringList Params)
		{
			if (Params == null) {
				ClearCustomParams();
			}
			else {
				if (FCustomParams == null) {
					FCustomParams = new SBStringList.TElStringList();
				}
				FCustomParams.Assign(Params);
			}
		}

		public void ClearCustomParams()
		{
			FreeAndNil(ref FCustomParams);
		}

		/// <summary>
		/// Specifies the access token.</summary>
		/// <remarks>
		/// This property value is to be used for accessing OAuth2-enabled resources. Check
		/// the <see cref="TElOAuth2Client.Complete"/> property to see if the client has completed its operation.</remarks>
		public string AccessToken
		{
			get
			{
				return FAccessToken;
			}
		}

		/// <summary>
		/// Specifies the authorization endpoint URL.</summary>
		/// <remarks>
		/// Specifies the URL of the authorization endpoint of the authorization server.
		/// </remarks>
		public string AuthURL
		{
			get
			{
				return FAuthURL;
			}
			set
			{
				FAuthURL = value;
			}
		}

		/// <summary>
		/// Specifies the Cache-Control header value used for requests.</summary>
		/// <remarks>
		/// This property value is to be used for specifying the Cache-Control header for token requests.</remarks>
		public string CacheControl
		{
			get
			{
				return FCacheControl;
			}
			set
			{
				FCacheControl = value;
			}
		}

		/// <summary>
		/// Specifies the client ID for client authentication.</summary>
		/// <remarks>
		/// This property value is to be used for specifying the client ID for HTTP Authorization header or URL parameter 
		/// in case of Client Credentials or Resource Owner Password flows.</remarks>
		public string ClientID
		{
			get
			{
				return FClientID;
			}
			set
			{
				FClientID = value;
			}
		}

		/// <summary>
		/// Specifies the client secret for client authentication.</summary>
		/// <remarks>
		/// This property value is to be used for specifying the client secret for HTTP Authorization header or URL 
		/// parameter in case of Client Credentials or Resource Owner Password flows.</remarks>
		public string ClientSecret
		{
			get
			{
				return FClientSecret;
			}
			set
			{
				FClientSecret = value;
			}
		}

		/// <summary>
		/// Indicates the operation status.</summary>
		/// <remarks>
		/// This property value indicates whether client operation has completed or not. Call the <see cref="TElOAuth2Client.Start()"/> 
		/// method with the particular grant type to initiate the operation. The client operation can either complete 
		/// immediately or require another action. Examine the Complete property to see if the client has completed its 
		/// operation.</remarks>
		public bool Complete
		{
			get
			{
				return FComplete;
			}
		}

		/// <summary>
		/// Specifies the access token expiration time.</summary>
		/// <remarks>
		/// This property indicates the absolute UTC access token expiration time. This property value is to be used for 
		/// access token validity check. Check the <see cref="TElOAuth2Client.Complete"/> property to see if the client has completed its operation.</remarks>
		public DateTime ExpiresAt
		{
			get
			{
				return FExpiresAt;
			}
		}

		/// <summary>
		/// Specifies the expiration interval.</summary>
		/// <remarks>
		/// This property value indicates the relative access token expiration time. Use the value of the <see cref="TElOAuth2Client.ExpiresAt"/> 
		/// property for an absolute access token expiration time check. Check the <see cref="TElOAuth2Client.Complete"/> property to see if 
		/// the client has completed its operation.</remarks>
		public int ExpiresIn
		{
			get
			{
				return FExpiresIn;
			}
		}

		/// <summary>
		/// Specifies the grant type for the flow being used.</summary>
		/// <remarks>
		/// This property specifies the OAuth 2.0 grant type that is currently being used for authorization. Set the 
		/// property to the required authorization flow before starting the client operation. The property is set to 
		/// <b>TSBOAuth2GrantType.oauthResourceOwnerPassword</b> by default.</remarks>
		public TSBOAuth2GrantType GrantType
		{
			get
			{
				return FGrantType;
			}
			set
			{
				FGrantType = value;
			}
		}

		/// <summary>
		/// Overrides the grant_type string.</summary>
		/// <remarks>
		/// This property can be used for the specification of a non-standard grant_type parameter value for the 
		/// authorization server.</remarks>
		public string GrantTypeString
		{
			get
			{
				return FGrantTypeString;
			}
			set
			{
				FGrantTypeString = value;
			}
		}

		/// <summary>
		/// Returns the ID token provided by the authorization server.</summary>
		/// <remarks>
		/// This property value indicates the value of the ID token returned by the authorization server if OpenID Connect 
		/// is being used.</remarks>
		public string IDToken
		{
			get
			{
				return FIdToken;
			}
		}

		/// <summary>
		/// Specifies authorization flow options.</summary>
		/// <remarks>
		/// This property specifies customized authorization options as a bit mask.</remarks>
		public int Options
		{
			get
			{
				return FOptions;
			}
			set
			{
				FOptions = value;
			}
		}

		/// <summary>
		/// Specifies the password.</summary>
		/// <remarks>
		/// This property value is to be used for the specification of the user password in the <b>Resource Owner 
		/// Password</b> flow.</remarks>
		public string Password
		{
			get
			{
				return FPassword;
			}
			set
			{
				FPassword = value;
			}
		}

		/// <summary>
		/// Specifies if the client should support PKCE extension.</summary>
		/// <remarks>
		/// By default, the client does not support the PKCE (Proof Key for Code Exchange) extension, which is used by 
		/// public clients such as mobile applications using the <b>Authorization Code</b> flow. Set this property to
		/// <b>pkcePlain</b> or <b>pkceS256</b> to enable this extension.</remarks>
		public TSBOAuth2PKCEMode PKCEMode
		{
			get
			{
				return FPKCEMode;
			}
			set
			{
				FPKCEMode = value;
			}
		}

		/// <summary>
		/// Specifies the redirection URL.</summary>
		/// <remarks>
		/// This property value is to be used for the redirection endpoint specification as required by the 
		/// <b>Authorization Code</b> and <b>Implicit</b> flows.</remarks>
		public string RedirectURL
		{
			get
			{
				return FRedirectURL;
			}
			set
			{
				FRedirectURL = value;
			}
		}

		/// <summary>
		/// Specifies the refresh token.</summary>
		/// <remarks>
		/// This property value is to be used for setting the refresh token to be used in conjunction with the 
		/// <see cref="TElOAuth2Client.Refresh()">Refresh</see> method.</remarks>
		public string RefreshToken
		{
			get
			{
				return FRefreshToken;
			}
			set
			{
				FRefreshToken = value;
			}
		}

		/// <summary>
		/// Specifies the scope permitted by the access token.</summary>
		/// <remarks>
		/// This property value indicates the access token scope, a space-delimited list of strings.</remarks>
		public string Scope
		{
			get
			{
				return FScope;
			}
			set
			{
				FScope = value;
			}
		}

		/// <summary>
		/// Specifies the state.</summary>
		/// <remarks>
		/// This property value is used for the specification of the request state parameter to protect against cross-site 
		/// request forgery (CSRF). Always set this property to a non-empty string to enable CSRF error detection at the 
		/// client. Getting the authorization result with the state parameter not equal to this property value will make 
		/// the Process method raise an exception.</remarks>
		public string State
		{
			get
			{
				return FState;
			}
			set
			{
				FState = value;
			}
		}

		/// <summary>
		/// Specifies the token type.</summary>
		/// <remarks>
		/// This property value specifies the value of the token_type OAuth 2.0 parameter.</remarks>
		public string TokenType
		{
			get
			{
				return FTokenType;
			}
		}

		/// <summary>
		/// Specifies the token endpoint URL.</summary>
		/// <remarks>
		/// This property value is to be used for the token endpoint URL specification.</remarks>
		public string TokenURL
		{
			get
			{
				return FTokenURL;
			}
			set
			{
				FTokenURL = value;
			}
		}

		/// <summary>
		/// Indicates whether Client ID and client secret must be
		/// provided as request parameters.</summary>
		/// <remarks>
		/// By default, the client ID and secret are provided in the HTTP Authorization header for the token endpoint
		/// interaction. Some authorization servers may not support that and require the client id and secret to
		/// be passed as parameters in the token request body. This property allows setting that behavior.</remarks>
		public bool UseURLParams
		{
			get
			{
				return FUseURLParams;
			}
			set
			{
				FUseURLParams = value;
			}
		}

		/// <summary>
		/// Specifies the resource owner user name.</summary>
		/// <remarks>
		/// This property value is to be used for the resource owner user name specification in the <b>Resource Owner 
		/// Password</b> flow.</remarks>
		public string UserName
		{
			get
			{
				return FUserName;
			}
			set
			{
				FUserName = value;
			}
		}

		/// <summary>
		/// Creates a fresh verifier from 32 random bytes (44 Base64 characters before the URL-safe
		/// conversion) and stores it for the token request; every call replaces the previous one.
		/// For pkceS256 the challenge is the URL-safe Base64 of the hash of the verifier's bytes.
		/// Otherwise the challenge is the verifier itself.
		/// </summary>
		internal string GenerateCodeChallenge()
		{
			string result;
			SBHashFunction.TElHashFunction hash;
			byte[] BA = null;
			string s;

			SBUtils.__Global.ReleaseString(ref FCodeVerifier);

			SBUtils.__Global.SetLength(ref BA, 32);
			SBRandom.__Global.SBRndGenerate(ref BA, 32);

			s = SBEncoding.__Global.Base64EncodeArray(BA, false);
			SBUtils.__Global.ReleaseArray(ref BA);

			FCodeVerifier = SBEncoding.__Global.Base64ToBase64Url(s);
			SBUtils.__Global.ReleaseString(ref s);

			if (FPKCEMode == TSBOAuth2PKCEMode.pkceS256)
			{
				hash = new SBHashFunction.TElHashFunction(28932, (SBCryptoProv.TElCustomCryptoProvider)null);
				try
				{
					BA = SBUtils.__Global.BytesOfString(FCodeVerifier);
					hash.Update(BA);
					SBUtils.__Global.ReleaseArray(ref BA);

					BA = hash.Finish();
					s = SBEncoding.__Global.Base64EncodeArray(BA, false);
					SBUtils.__Global.ReleaseArray(ref BA);

					result = SBEncoding.__Global.Base64ToBase64Url(s);
					SBUtils.__Global.ReleaseString(ref s);
				}
				finally
				{
					FreeAndNil(ref hash);
				}
			}
			else
			{
				result = FCodeVerifier;
			}

			return result;
		}

		internal void ThrowJsonErrorResponse(SBJSON.TElJsonObject Error)
		{
			string errorCode = SBStrUtils.__Global.EmptyString;
			string errorDescription = SBStrUtils.__Global.EmptyString;
			string errorUri = SBStrUtils.__Global.EmptyString;
			int i = 0;
			SBJSON.TElJsonEntity Entity = default(SBJSON.TElJsonEntity);

			i = Error.IndexOf("error");
			if (i < 0)
			{
				throw new EElOAuth2Error(174082, "Invalid OAuth response format: {0}", "No error specifier received");
			}
			Entity = Error.ValueAtIndex(i);
			if (!(Entity is SBJSON.TElJsonValue) || !((SBJSON.TElJsonValue)Entity).IsString)
			{
				throw new EElOAuth2Error(174082, "Invalid OAuth response format: {0}", "Invalid error specified value type");
			}
			errorCode = (Entity as SBJSON.TElJsonValue).AsString;
			i = Error.IndexOf("error_description");
			if (i >= 0)
			{
				Entity = Error.ValueAtIndex(i);
				if (!(Entity is SBJSON.TElJsonValue) || !((SBJSON.TElJsonValue)Entity).IsString)
				{
					throw new EElOAuth2Error(174082, "Invalid OAuth response format: {0}", "Invalid error description value type");
				}
				errorDescription = (Entity as SBJSON.TElJsonValue).AsString;
			}
			i = Error.IndexOf("error_uri");
			if (i >= 0)
			{
				Entity = Error.ValueAtIndex(i);
				if (!(Entity is SBJSON.TElJsonValue) || !((SBJSON.TElJsonValue)Entity).IsString)
				{
					throw new EElOAuth2Error(174082, "Invalid OAuth response format: {0}", "Invalid error URI value type");
				}
				errorUri = (Entity as SBJSON.TElJsonValue).AsString;
			}
			throw new EElOAuth2ServerError(errorCode, errorDescription, errorUri, FState);
		}

		internal void ThrowUrlErrorResponse(string Params)
		{
			string errorCode = SBEncoding.__Global.URLDecode(SBOAuth2.__Global.GetQueryParam(Params, "error"), false);
			string errorDescription = SBEncoding.__Global.URLDecode(SBOAuth2.__Global.GetQueryParam(Params, "error_description"), false);
			string errorUri = SBEncoding.__Global.URLDecode(SBOAuth2.__Global.GetQueryParam(Params, "error_uri"), false);
			// The state reported with the server error is the one from the redirect. When a state
			// was set, ProcessUrlResponse has already matched it against this value.
			FState = SBEncoding.__Global.URLDecode(SBOAuth2.__Global.GetQueryParam(Params, "state"), false);
			throw new EElOAuth2ServerError(errorCode, errorDescription, errorUri, State);
		}
	}
}
