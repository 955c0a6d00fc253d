/*
 * Handles the request side of the HTTPS server. It reads a collected form body to run a form login
 * or one of the OAuth2 token grants. It parses the Accept-Encoding, Transfer-Encoding, Range,
 * Content-Range and Cookie request headers into flags and values on FCurrentRequestParams. It also
 * turns a response-parameters object into raw header bytes. The body handler needs
 * FCurrentSession, FSessionManager and the FCollectedData buffer to be filled before it runs, and
 * it replies itself through the Send* methods on every OAuth2 path. A block of accessors passes
 * TLS settings straight through to the FServer component.
 */
using System;

namespace SBHTTPSServer
{
    public partial class TElHTTPSServer : SBBaseClasses.TElTransportControlBase, SBSSLCommon.IElSSLCertificateHandlerContainer
	{
		/// <summary>
		/// Acts only when a session manager exists and body collection is switched on. The
		/// collected bytes become a form parameter list, and grant_type picks the flow: empty means
		/// form login; otherwise it is one of the OAuth2 grants. Every grant branch and every
		/// rejection returns early, so OnRequestBodyReceived fires only in three cases: collection
		/// was off, a form login succeeded with no redirect URL, or an exception was swallowed by
		/// the default handler.
		/// </summary>
		protected internal void  DoRequestBodyReceived(TElHTTPServerRequestParams RequestInfo)
		{
		  if (FSessionManager != null && FCollectReceivedData)
		  {
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
			  SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoRequestBodyReceived", "CollectedData length: " + (FCollectedData == null ? 0 : FCollectedData.Length).ToString());
			}
			// The buffer is released and the collect flag cleared before parsing starts, so
			// collection stays off for this request even if parsing throws.
			string Body = SBUtils.__Global.StringOfBytes(FCollectedData);
			SBUtils.__Global.ReleaseArray(ref FCollectedData);
			FCollectReceivedData = false;
			try
			{
			  SBStringList.TElStringList LParameters;
			  LParameters = new SBStringList.TElStringList();
			  try
			  {
				SBHTTPSCommon.TElHTTPUtils.ParseHTTPParameters(Body, LParameters);
				SBUtils.__Global.ReleaseString(ref Body);
				string Username;
				string CSRF;
				string Password;
				string GrantType = LParameters.Value("grant_type");
				// No grant_type means a plain login form post, checked against the current
				// session's attempt counter and CSRF value.
				if (SBStrUtils.__Global.StringIsEmpty(GrantType))
				{
				  // With FMaxLoginAttempts set to 3, a session that already has 3 recorded
				  // attempts gets 403 before any credentials are checked. A limit of zero or less
				  // turns the check off.
				  if (FMaxLoginAttempts > 0 && FCurrentSession.AuthAttempts >= FMaxLoginAttempts)
				  {
					SendStatusCode(403);
					return;
				  }
				  // The posted token under FCSRFFieldName must equal the value stored on the
				  // current session; any mismatch, including a missing field, answers 400.
				  if (FUseCSRFAttacksProtection)
				  {
					CSRF = LParameters.Value(FCSRFFieldName);
					if (!SBStrUtils.__Global.StringEquals(CSRF, FCurrentSession.CSRFValue))
					{
					  SendStatusCode(400);
					  return;
					}
				  }
				  Username = LParameters.Value(FAuthFormLoginFieldName);
				  Password = LParameters.Value(FAuthFormPasswordFieldName);
				  FCurrentRequestParams.Username = Username;
				  bool Accepted;
				  Accepted = false;
				  // Accepted starts false, so the login is refused unless the verification handler
				  // sets it to true. The attempt is counted after verification whether or not it
				  // was accepted.
				  DoVerifyUserAuthInfo(SBHTTPSCommon.TSBHTTPAuthMechanism.hamOAuth2, Username, Password, ref Accepted);
				  FCurrentSession.AuthAttempts = FCurrentSession.AuthAttempts + 1;
				  SBUtils.__Global.ReleaseString(ref Password);
				  // On success the session is marked authenticated and both session events fire. A
				  // stored RedirectURL sends a redirect; without one, control falls through to the
				  // body event at the end.
				  if (Accepted)
				  {
					FCurrentSession.Username = Username;
					FCurrentSession.Authenticated = true;
					DoSessionUpdate(RequestInfo, FCurrentSession);
					DoAuthenticationSucceed(RequestInfo, FCurrentSession);
					if (CurrentSession.RedirectURL != null && CurrentSession.RedirectURL.Length > 0)
					{
					  SendRedirectTo(FCurrentSession.RedirectURL);
					  return;
					}
				  }
				  else
				  {
					// A refused login re-sends the login page instead of an error, and the event
					// at the end does not fire.
					SendAuthRequiredPage();
					return;
				  }
				}
				else if (SBStrUtils.__Global.StringEquals(GrantType, "authorization_code"))
				{
				  // For the authorization_code grant, each check in order answers with a JSON
				  // error and returns: empty client_id, unknown client, wrong client secret,
				  // unknown code, and a redirect_uri that differs from the session's stored one.
				  string AuthCode = LParameters.Value("code");
				  string RedirectURI = SBEncoding.__Global.URLDecode(LParameters.Value("redirect_uri"), false);
				  string ClientId = LParameters.Value("client_id");
				  string ClientSecret = LParameters.Value("client_secret");
				  if (SBStrUtils.__Global.StringEquals(ClientId, SBStrUtils.__Global.EmptyString))
				  {
					SendJsonError();
					return;
				  }
				  TElHTTPOAuth2ApplicationInfo AppInfo = FApplicationInfoStorage.Find(ClientId);
				  if (AppInfo == null)
				  {
					SendJsonError();
					return;
				  }
				  if (!SBStrUtils.__Global.StringEquals(ClientSecret, AppInfo.ClientSecret))
				  {
					SendJsonError();
					return;
				  }
				  TElHTTPSession LSession = FSessionManager.FindByAuthCode(AuthCode);
				  if (LSession == null)
				  {
					SendJsonError();
					return;
				  }
				  // The redirect URI is compared only when the session has one stored; if the
				  // stored value is empty, any redirect_uri passes.
				  if (LSession.RedirectURL != null && LSession.RedirectURL.Length > 0 && !SBStrUtils.__Global.StringEquals(RedirectURI, LSession.RedirectURL))
				  {
					SendJsonError();
					return;
				  }
				  // TokenTTL is in seconds and is multiplied to milliseconds. For example, 3600
				  // moves the expiry to one hour after the current UTC time. The access and
				  // refresh tokens already on the session are sent unchanged.
				  LSession.TokenExpires = SBDateUtils.__Global.DateTimeAddMillis(SBDateUtils.__Global.UTCNow(), this.TokenTTL * 1000);
				  SendAccessToken(LSession.AccessToken, LSession.RefreshToken, FTokenTTL);
				  SBUtils.__Global.ReleaseString(ref GrantType);
				  SBUtils.__Global.ReleaseString(ref AuthCode);
				  SBUtils.__Global.ReleaseString(ref RedirectURI);
				  SBUtils.__Global.ReleaseString(ref ClientId);
				  SBUtils.__Global.ReleaseString(ref ClientSecret);
				  return;
				}
				else if (SBStrUtils.__Global.StringEquals(GrantType, "refresh_token"))
				{
				  // The refresh_token grant finds the session by its refresh token, replaces both
				  // tokens with new random strings of FTokenLength characters, and resets the
				  // expiry the same way as the code grant.
				  string RefreshToken = LParameters.Value("refresh_token");
				  TElHTTPSession LSession = FSessionManager.FindByRefreshToken(RefreshToken);
				  if (LSession == null)
				  {
					SendJsonError();
					return;
				  }
				  LSession.AccessToken = SBRandom.__Global.SBRndString(FTokenLength);
				  LSession.RefreshToken = SBRandom.__Global.SBRndString(FTokenLength);
				  LSession.TokenExpires = SBDateUtils.__Global.DateTimeAddMillis(SBDateUtils.__Global.UTCNow(), this.TokenTTL * 1000);
				  SendAccessToken(LSession.AccessToken, LSession.RefreshToken, FTokenTTL);
				  SBUtils.__Global.ReleaseString(ref RefreshToken);
				  return;
				}
				else if (SBStrUtils.__Global.StringEquals(GrantType, "password"))
				{
				  // For the password grant, the username is taken as posted while the password and
				  // scope are URL-decoded. Three checks run in order: the Basic authorization
				  // check, then the scope event (which accepts by default), then credential
				  // verification.
				  Username = LParameters.Value("username");
				  Password = SBEncoding.__Global.URLDecode(LParameters.Value("password"), false);
				  string Scope = SBEncoding.__Global.URLDecode(LParameters.Value("scope"), false);
				  string Authorization;
				  if (!CheckBasicAuthForOAuth2(out Authorization))
				  {
					SendJsonError();
					return;
				  }
				  bool LScopeAccepted = true;
				  DoOAuth2PasswordGrantTypeRequested(Username, Scope, ref LScopeAccepted);
				  if (!LScopeAccepted)
				  {
					SendJsonError();
					return;
				  }
				  bool Accepted = false;
				  FCurrentRequestParams.Username = Username;
				  DoVerifyUserAuthInfo(SBHTTPSCommon.TSBHTTPAuthMechanism.hamOAuth2, Username, Password, ref Accepted);
				  if (Accepted)
				  {
					// A new authenticated session is generated with FSessionTTL and fresh tokens,
					// then added to the manager and made current, so later code in this request
					// sees it.
					SBHTTPSServer.TElHTTPSession LSession = new SBHTTPSServer.TElHTTPSession();
					LSession.Generate(FSessionTTL);
					LSession.AccessToken = SBRandom.__Global.SBRndString(FTokenLength);
					LSession.RefreshToken = SBRandom.__Global.SBRndString(FTokenLength);
					LSession.TokenExpires = SBDateUtils.__Global.DateTimeAddMillis(SBDateUtils.__Global.UTCNow(), this.TokenTTL * 1000);
					LSession.Authenticated = true;
					// With cookie name SID and session ID abc, this yields "SID=abc; Path=/". An
					// Expires attribute is added only when FSessionTTL is positive; otherwise the
					// cookie ends with the browser session.
					string Cookie = FSessionCookieName + "=" + LSession.SessionID + "; Path=/";
					if (FSessionTTL > 0)
					{
					  string ExpiresDate = SBHTTPSCommon.TElHTTPUtils.DateTimeToHTTPTime(LSession.Expires);
					  Cookie = Cookie + "; Expires=" + ExpiresDate;
					  SBUtils.__Global.ReleaseString(ref ExpiresDate);
					}
					FSessionManager.Add(LSession);
					FCurrentSession = LSession;
					FCurrentCookie = Cookie;
					DoSessionCreate(FCurrentRequestParams, FCurrentSession, Cookie);
					SendAccessToken(LSession.AccessToken, LSession.RefreshToken, FTokenTTL);
				  }
				  else
				  {
					// A refused password grant creates no session and leaves FCurrentSession
					// unchanged.
					SendJsonError();
				  }
				  SBUtils.__Global.ReleaseString(ref Username);
				  SBUtils.__Global.ReleaseString(ref Scope);
				  SBUtils.__Global.ReleaseString(ref Password);
				  SBUtils.__Global.ReleaseString(ref Authorization);
				  return;
				}
				else if (SBStrUtils.__Global.StringEquals(GrantType, "client_credentials"))
				{
				  // In the client_credentials grant, no user credentials are verified. Apart from
				  // CheckBasicAuthForOAuth2, the only gate is the scope event, which receives the
				  // Authorization value from that check.
				  string Scope = SBEncoding.__Global.URLDecode(LParameters.Value("scope"), false);
				  string Authorization;
				  if (!CheckBasicAuthForOAuth2(out Authorization))
				  {
					SendJsonError();
					return;
				  }
				  bool LScopeAccepted = true;
				  DoOAuth2ClientCredentialsGrantTypeRequested(Authorization, Scope, ref LScopeAccepted);
				  if (!LScopeAccepted)
				  {
					SendJsonError();
					return;
				  }
				  // Session creation, cookie construction and registration here follow the same
				  // steps as the accepted password grant.
				  SBHTTPSServer.TElHTTPSession LSession = new SBHTTPSServer.TElHTTPSession();
				  LSession.Generate(FSessionTTL);
				  LSession.AccessToken = SBRandom.__Global.SBRndString(FTokenLength);
				  LSession.RefreshToken = SBRandom.__Global.SBRndString(FTokenLength);
				  LSession.TokenExpires = SBDateUtils.__Global.DateTimeAddMillis(SBDateUtils.__Global.UTCNow(), this.TokenTTL * 1000);
				  LSession.Authenticated = true;
				  string Cookie = FSessionCookieName + "=" + LSession.SessionID + "; Path=/";
				  if (FSessionTTL > 0)
				  {
					string ExpiresDate = SBHTTPSCommon.TElHTTPUtils.DateTimeToHTTPTime(LSession.Expires);
					Cookie = Cookie + "; Expires=" + ExpiresDate;
					SBUtils.__Global.ReleaseString(ref ExpiresDate);
				  }
				  FSessionManager.Add(LSession);
				  FCurrentSession = LSession;
				  FCurrentCookie = Cookie;
				  DoSessionCreate(FCurrentRequestParams, FCurrentSession, Cookie);
				  SendAccessToken(LSession.AccessToken, LSession.RefreshToken, FTokenTTL);
				  SBUtils.__Global.ReleaseString(ref Scope);
				  SBUtils.__Global.ReleaseString(ref Authorization);
				  return;
				}
				else
				{
				  // Any grant_type other than the four handled values gets a JSON error.
				  SendJsonError();
				  return;
				}
			  }
			  finally
			  {
				// The finally block frees the parameter list on every early return as well as on
				// exceptions.
				object LObj = LParameters;
				SBUtils.__Global.FreeAndNil(ref LObj);
			  }
			}
			catch (Exception E)
			{
			  // The default handler decides whether to rethrow. If it does not, the exception is
			  // swallowed and execution goes on to the body event.
			  if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
			  {
				throw;
			  }
			}
		  }
		  if (FFireOnBodyEvent && FOnRequestBodyReceived != null)
		  {
			FOnRequestBodyReceived(this, RequestInfo);
		  }
		}
		/// <summary>
		/// This accessor and those below it read and write FServer directly, so none of these TLS
		/// settings is stored on this object.
		/// </summary>
		protected internal bool  GetSSLMode()
		{
			return FServer.Enabled;
		}
		protected internal void  SetSSLMode(bool Value)
		{
		  FServer.Enabled = Value;
		}
		protected internal short  GetSSLVersions()
		{
			return FServer.Versions;
		}
		protected internal void  SetSSLVersions(short Value)
		{
		  FServer.Versions = Value;
		}
		protected internal bool  GetClientAuthentication()
		{
			return FServer.ClientAuthentication;
		}
		protected internal void  SetClientAuthentication(bool Value)
		{
		  FServer.ClientAuthentication = Value;
		}
		protected internal void  SetCertStorage(SBCustomCertStorage.TElCustomCertStorage Value)
		{
		  FServer.CertStorage = Value;
		}
		protected internal void  SetSSLSessionPool(SBSessionPool.TElSessionPool Value)
		{
		  FServer.SessionPool = Value;
		}
		protected internal void  SetClientCertStorage(SBCustomCertStorage.TElCustomCertStorage Value)
		{
		  FServer.ClientCertStorage = Value;
		}
		protected internal SBSSLServer.TSBAuthenticationLevel  GetAuthenticationLevel()
		{
			return FServer.AuthenticationLevel;
		}
		protected internal SBCustomCertStorage.TElCustomCertStorage  GetCertStorage()
		{
			return FServer.CertStorage;
		}
		protected internal SBCustomCertStorage.TElCustomCertStorage  GetClientCertStorage()
		{
			return FServer.ClientCertStorage;
		}
		protected internal bool  GetForceCertificateChain()
		{
			return FServer.ForceCertificateChain;
		}
		protected internal SBSSLCommon.TElServerSSLExtensions  GetSSLExtensions()
		{
			return FServer.Extensions;
		}
		protected internal SBSSLCommon.TElCustomSSLExtensions  GetSSLPeerExtensions()
		{
			return FServer.PeerExtensions;
		}
		protected internal SBSessionPool.TElSessionPool  GetSSLSessionPool()
		{
			return FServer.SessionPool;
		}
		protected internal void  SetAuthenticationLevel(SBSSLServer.TSBAuthenticationLevel Value)
		{
		  FServer.AuthenticationLevel = Value;
		}
		protected internal void  SetForceCertificateChain(bool Value)
		{
		  FServer.ForceCertificateChain = Value;
		}
		protected internal SBSRP.TElSRPCredentialStore  GetSRPCredentialStore()
		{
			return FServer.SRPCredentialStore;
		}
		protected internal void  SetSRPCredentialStore(SBSRP.TElSRPCredentialStore Value)
		{
		  FServer.SRPCredentialStore = Value;
		}

		/// <summary>
		/// Splits the header on commas, trims tokens, drops empty ones, and compares coding names
		/// in upper case. A recognised coding is accepted unless its parameter text equals "Q=0";
		/// unrecognised codings are ignored. For example, "gzip, deflate" marks both accepted,
		/// marks gzip preferred because it comes first, and sets FAcceptCompression.
		/// </summary>
		protected internal void  ParseHeaderAcceptEncoding(string HeaderValue)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
			  SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ParseHeaderAcceptEncoding", "HeaderValue: " + HeaderValue);
			}
		  SBStringList.TElStringTokenizer LTokenizer = new SBStringList.TElStringTokenizer();
		  SBStringList.TElStringList LEncodings;
		  string LEnc;
		  string LProps;
		  int i;
		  int tmp_Count;
		  try
		  {
			LTokenizer.ReturnEmptyTokens = false;
			LTokenizer.Delimiters = new String(',', 1);
			LTokenizer.SourceString = HeaderValue;
			LTokenizer.TrimSpaces = true;
			LEncodings = LTokenizer.GetAll();
			try
			{
			  tmp_Count = LEncodings.Count - 1;
			  for (i = 0; i <= (tmp_Count); i++)
			  {
				LProps = "";
				// Only a semicolon after the first character splits the token into name and
				// parameters. A token starting with ';' is treated whole as the name.
				int SCPos = SBStrUtils.__Global.StringIndexOf(LEncodings[i], ';');
				if (SCPos > 0)
				{
				  LProps = SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(LEncodings[i], SCPos)));
				  LEnc = SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(LEncodings[i], 0, SCPos - 0)));
				}
				else
				{
				  LEnc = SBStrUtils.__Global.StringToUpper(LEncodings[i]);
				}
				if (LEnc == "GZIP")
				{
				  FCurrentRequestParams.FAcceptGZip = LProps != "Q=0";
				  // Gzip becomes preferred only at index 0. This method never sets the flag back
				  // to false.
				  if (i == 0)
				  {
					FCurrentRequestParams.FPreferGzip = true;
				  }
				}
				else if (LEnc == "DEFLATE")
				{
				  FCurrentRequestParams.FAcceptDeflate = LProps != "Q=0";
				}
				else if (LEnc == "IDENTITY")
				{
				  FCurrentRequestParams.FAcceptIdentity = LProps != "Q=0";
				}
				SBUtils.__Global.ReleaseString(ref LProps);
			  }
			  // Identity does not count here; only gzip or deflate makes compression acceptable.
			  FCurrentRequestParams.FAcceptCompression = FCurrentRequestParams.FAcceptGZip || FCurrentRequestParams.FAcceptDeflate;
			}
			finally
			{
			  object LObj = LEncodings;
			  SBUtils.__Global.FreeAndNil(ref LObj);
			}
		  }
		  finally
		  {
			LTokenizer.Dispose();
			LEnc = "";
			LProps = "";
		  }
		}
		/// <summary>
		/// Each comma-separated coding, upper-cased with the invariant culture, sets its own flag,
		/// and any unknown coding sets FInvalidTransferEnc. Flags are only ever set, never cleared,
		/// so "gzip, chunked" sets both FGZipped and FChunked.
		/// </summary>
		protected internal void  ParseHeaderTransferEncoding(string HeaderValue)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
			  SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ParseHeaderTransferEncoding", "HeaderValue: " + HeaderValue);
			}
		  SBStringList.TElStringTokenizer LTokenizer = new SBStringList.TElStringTokenizer();
		  SBStringList.TElStringList LEncodings;
		  string LEnc;
		  int tmp_Count;
		  int i;
		  try
		  {
			LTokenizer.ReturnEmptyTokens = false;
			LTokenizer.Delimiters = new String(',', 1);
			LTokenizer.SourceString = HeaderValue;
			LTokenizer.TrimSpaces = true;
			LEncodings = LTokenizer.GetAll();
			try
			{
			  tmp_Count = LEncodings.Count - 1;
			  for (i = 0; i <= (tmp_Count); i++)
			  {
				LEnc = LEncodings[i].ToUpper(System.Globalization.CultureInfo.InvariantCulture);
				if (LEnc == "CHUNKED")
				{
				  FCurrentRequestParams.FChunked = true;
				}
				else if (LEnc == "GZIP")
				{
				  FCurrentRequestParams.FGZipped = true;
				}
				else if (LEnc == "DEFLATE")
				{
				  FCurrentRequestParams.FDeflated = true;
				}
				else if (LEnc == "IDENTITY")
				{
				  FCurrentRequestParams.FIdentity = true;
				}
				else
				{
				  FCurrentRequestParams.FInvalidTransferEnc = true;
				}
			  }
			}
			finally
			{
			  object LObj = LEncodings;
			  SBUtils.__Global.FreeAndNil(ref LObj);
			}
		  }
		  finally
		  {
			LTokenizer.Dispose();
			LEnc = "";
		  }
		}
		/// <summary>
		/// The header is upper-cased first, so "bytes=" matches in any case. A value with another
		/// unit leaves AcceptRanges untouched and still returns true. False comes back only when a
		/// number fails to convert and the exception handler does not rethrow.
		/// </summary>
		protected internal bool  ParseHeaderRange(string RangeValue)
		{
		  SBStringList.TElStringTokenizer LTokenizer;
		  SBStringList.TElStringList LParts;
		  string LItem = null;
		  if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
		  {
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ParseHeaderRange", "RangeValue: " + RangeValue);
		  }
		  long RangeStart;
		  long RangeEnd;
		  int i;
		  int tmp_Count;
		  bool Result;
		  try
		  {
			RangeValue = SBStrUtils.__Global.StringToUpper(RangeValue);
			if (SBStrUtils.__Global.StringStartsWith(RangeValue, "BYTES="))
			{
			  LTokenizer = new SBStringList.TElStringTokenizer();
			  try
			  {
				LTokenizer.ReturnEmptyTokens = false;
				LTokenizer.Delimiters = new String(',', 1);
				LTokenizer.SourceString = SBStrUtils.__Global.StringSubstring(RangeValue, 6);
				LTokenizer.TrimSpaces = true;
				LParts = LTokenizer.GetAll();
				// RangeCount is the number of comma-separated tokens, including tokens that lack
				// '-' and are skipped below.
				FCurrentRequestParams.AcceptRanges.RangeCount = LParts.Count;
				tmp_Count = LParts.Count - 1;
				for (i = 0; i <= (tmp_Count); i++)
				{
				  LItem = LParts[i];
				  int DelimiterPosition = SBStrUtils.__Global.StringIndexOf(LItem, '-');
				  if (DelimiterPosition < 0)
				  {
					continue;
				  }
				  // A side that is missing stays at -2. For "bytes=0-499,-500,500-" the pairs are
				  // (0,499), (-2,500) and (500,-2).
				  RangeStart = -2;
				  RangeEnd = -2;
				  if (DelimiterPosition > 0)
				  {
					// Convert.ToInt64 throws on non-numeric text such as "A-5", which the catch
					// below turns into a false result.
					RangeStart = Convert.ToInt64(LItem.Substring(0, DelimiterPosition));
				  }
				  if (DelimiterPosition < (LItem == null ? 0 : LItem.Length) - 1)
				  {
					RangeEnd = Convert.ToInt64(LItem.Substring(DelimiterPosition + 1, LItem.Length - DelimiterPosition - 1));
				  }
				  // The start is stored through set_RangeStart, while the indexer on AcceptRanges
				  // stores the end.
				  FCurrentRequestParams.AcceptRanges.set_RangeStart(i, RangeStart);
				  FCurrentRequestParams.AcceptRanges[i] = RangeEnd;
				}
				object LObj = LParts;
				SBUtils.__Global.FreeAndNil(ref LObj);
			  }
			  finally
			  {
				object LObj = LTokenizer;
				SBUtils.__Global.FreeAndNil(ref LObj);
				SBUtils.__Global.ReleaseString(ref LItem);
			  }
			}
			Result = true;
		  }
		  catch (Exception E)
		  {
			if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
			{
			  throw;
			}
			Result = false;
		  }
		  if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
		  {
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ParseHeaderRange", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
		  }
		  return Result;
		}
		/// <summary>
		/// Expects "bytes start-end/total" in any case and splits the rest on both '-' and '/'. For
		/// "bytes 0-499/1234" the start is 0, the end 499 and the full size 1234. Fewer than three
		/// parts, or a value not starting with "bytes ", returns false.
		/// </summary>
		protected internal bool  ParseHeaderContentRange(string RangeValue)
		{
		  if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
		  {
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ParseHeaderContentRange", "RangeValue: " + RangeValue);
		  }
		  SBStringList.TElStringTokenizer LTokenizer;
		  SBStringList.TElStringList LParts;
		  bool Result = false;
		  RangeValue = RangeValue.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
		  if (SBStrUtils.__Global.StringStartsWith(RangeValue, "BYTES "))
		  {
			LTokenizer = new SBStringList.TElStringTokenizer();
			try
			{
			  LTokenizer.SourceString = SBStrUtils.__Global.StringSubstring(RangeValue, 6);
			  LTokenizer.ReturnEmptyTokens = false;
			  LTokenizer.Delimiters = "-/";
			  LParts = LTokenizer.GetAll();
			  if (LParts.Count < 3)
			  {
				Result = false;
			  }
			  else
			  {
				try
				{
				  FCurrentRequestParams.ContentRangeStart = Convert.ToInt64(LParts[0]);
				  FCurrentRequestParams.ContentRangeEnd = Convert.ToInt64(LParts[1]);
				  if (LParts[2] == new String('*',1))
				  {
					// An unknown total written as "*" is stored as -2.
					FCurrentRequestParams.ContentRangeFullSize = -2;
				  }
				  else
				  {
					FCurrentRequestParams.ContentRangeFullSize = Convert.ToInt64(LParts[2]);
				  }
				  Result = true;
				}
				catch (Exception E)
				{
				  if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
				  {
					throw;
				  }
				  Result = false;
				}
			  }
			  object LObj = LParts;
			  SBUtils.__Global.FreeAndNil(ref LObj);
			}
			finally
			{
			  LTokenizer.Dispose();
			}
		  }
		  if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
		  {
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ParseHeaderContentRange", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
		  }
		  return Result;
		}
		/// <summary>
		/// Splits the header on semicolons, trims each piece and drops empty pieces, then appends
		/// each "name=value" text to FCurrentRequestParams.Cookies. For example, "a=1; b=2" gives
		/// the entries "a=1" and "b=2".
		/// </summary>
		protected internal void  ParseHeaderCookie(string HeaderValue)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
			  SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ParseHeaderCookie", "HeaderValue: " + HeaderValue);
			}
		  SBStringList.TElStringTokenizer LTokenizer = new SBStringList.TElStringTokenizer();
		  try
		  {
			LTokenizer.ReturnEmptyTokens = false;
			LTokenizer.Delimiters = new String(';', 1);
			LTokenizer.SourceString = HeaderValue;
			LTokenizer.TrimSpaces = true;
			LTokenizer.GetAll(FCurrentRequestParams.Cookies);
		  }
		  finally
		  {
			object LObj = LTokenizer;
			SBUtils.__Global.FreeAndNil(ref LObj);
		  }
		}
		/// <summary>
		/// Builds the header one line at a time: status line, connection, location, server, dates,
		/// content headers, ranges and encodings. Response cookies go right after the status line,
		/// then custom headers are added and the OnPreparedHeaders handler may edit the list. Each
		/// line is encoded as UTF-8 and ends in CRLF, and one more CRLF closes the header block.
		/// </summary>
		protected internal byte[] ComposeResponseHeader(TElHTTPServerResponseParams ResponseParameters)
		{
		  SBStringList.TElStringList LStringList = new SBStringList.TElStringList();
		  byte[] LHeader;
		  string Accept;
		  string LReasonPhrase;
		  int i;
		  int tmp_Count;
		  try
		  {
			LReasonPhrase = ResponseParameters.ReasonPhrase;
			if (LReasonPhrase == null || LReasonPhrase.Length == 0)
			{
			  // An empty reason phrase is replaced by the default phrase for the status code.
			  LReasonPhrase = __Global.GetDefaultReasonPhrase(ResponseParameters.StatusCode);
			}
			LStringList.Add(SBHTTPSConstants.__Global.HTTPVersionStrings[(int)ResponseParameters.FHTTPVersion] + " " + ResponseParameters.StatusCode + " " + LReasonPhrase);
			// Connection handling is chosen in this order: a websocket upgrade, then keep-alive,
			// then close. For HTTP/1.0 responses without keep-alive, no Connection line is written
			// at all.
			if (ResponseParameters.WebSocketResponse)
			{
			  LStringList.Add("Connection: Upgrade");
			  LStringList.Add("Upgrade: websocket");
			}
			else if (ResponseParameters.FRealKeepAlive)
			{
			  LStringList.Add("Connection: keep-alive");
			}
			else if (ResponseParameters.FHTTPVersion != SBHTTPSConstants.TSBHTTPVersion.hvHTTP10)
			{
			  LStringList.Add("Connection: close");
			}
			if (ResponseParameters.Location != null && ResponseParameters.Location.Length > 0)
			{
			  LStringList.Add("Location: " + ResponseParameters.Location);
			}
			if (ResponseParameters.Server != null && ResponseParameters.Server.Length > 0)
			{
			  LStringList.Add("Server: " + ResponseParameters.Server);
			}
			// A DateTime with zero ticks means "not set", so the Date, Last-Modified and Expires
			// lines are skipped for it.
			if (!DateTime.Equals(ResponseParameters.Date, new System.DateTime(0)))
			{
			  LStringList.Add("Date: " + SBHTTPSCommon.TElHTTPUtils.DateTimeToHTTPTime(ResponseParameters.Date));
			}
			if (!DateTime.Equals(ResponseParameters.LastModified, new System.DateTime(0)))
			{
			  LStringList.Add("Last-Modified: " + SBHTTPSCommon.TElHTTPUtils.DateTimeToHTTPTime(ResponseParameters.LastModified));
			}
			if (!DateTime.Equals(ResponseParameters.Expires, new System.DateTime(0)))
			{
			  LStringList.Add("Expires: " + SBHTTPSCommon.TElHTTPUtils.DateTimeToHTTPTime(ResponseParameters.Expires));
			}
			// A 204 response drops Content-Type unless a positive content length is given.
			if (ResponseParameters.ContentType != null && ResponseParameters.ContentType.Length > 0 && (ResponseParameters.StatusCode != 204 || ResponseParameters.ContentLength > 0))
			{
			  LStringList.Add("Content-Type: " + ResponseParameters.ContentType);
			}
			// Content-Length is written for any length of zero or more, but never together with
			// chunked transfer.
			if (ResponseParameters.ContentLength >= 0 && !ResponseParameters.FRealChunked)
			{
			  LStringList.Add("Content-Length: " + SBStrUtils.__Global.IntToStr(ResponseParameters.ContentLength));
			}
			if (ResponseParameters.AcceptRanges)
			{
			  LStringList.Add("Accept-Ranges: bytes");
			}
			else
			{
			  LStringList.Add("Accept-Ranges: none");
			}
			if (ResponseParameters.FRealChunked)
			{
			  LStringList.Add("Transfer-Encoding: chunked");
			}
			if (ResponseParameters.FRealCompressed)
			{
			  // When both gzip and deflate flags are set, FPreferGzip decides between them;
			  // otherwise gzip is used if its flag is set, and deflate in every other case.
			  if ((ResponseParameters.FGZipped && ResponseParameters.FDeflated) ? ResponseParameters.FPreferGzip : ResponseParameters.FGZipped)
			  {
				LStringList.Add("Content-Encoding: gzip");
			  }
			  else
			  {
				LStringList.Add("Content-Encoding: deflate");
			  }
			}
			// The range line is written only for a start of at least 0 and an end above 0. A full
			// size of -1 is printed as "*".
			if (ResponseParameters.ContentRangeStart >= 0 && ResponseParameters.ContentRangeEnd > 0)
			{
			  string ContentRangeHeader = "Content-Range: bytes " + SBStrUtils.__Global.IntToStr(ResponseParameters.ContentRangeStart) + "-" + SBStrUtils.__Global.IntToStr(ResponseParameters.ContentRangeEnd) + "/";
			  if (ResponseParameters.ContentRangeFullSize == -1)
			  {
				ContentRangeHeader = ContentRangeHeader + "*";
			  }
			  else
			  {
				ContentRangeHeader = ContentRangeHeader + SBStrUtils.__Global.IntToStr(ResponseParameters.ContentRangeFullSize);
			  }
			  LStringList.Add(ContentRangeHeader);
			}
			Accept = GetResponseCookies();
			if (Accept != null && Accept.Length > 0)
			{
			  // Cookie lines from GetResponseCookies are inserted at index 1, so they come right
			  // after the status line and before every other header.
			  LStringList.Insert(1, Accept);
			}
			tmp_Count = ResponseParameters.CustomHeaders.Count - 1;
			for (i = 0; i <= (tmp_Count); i++)
			{
			  LStringList.Add(ResponseParameters.CustomHeaders[i]);
			}
			if (FOnPreparedHeaders != null)
			{
			  try
			  {
				FOnPreparedHeaders(this, LStringList);
			  }
			  catch (Exception E)
			  {
				// An exception from the handler is swallowed unless the default handler asks for a
				// rethrow, and then the header is built from the list as it stands.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
				{
				  throw;
				}
			  }
			}
			LHeader = SBUtils.__Global.EmptyArray();
			tmp_Count = LStringList.Count - 1;
			for (i = 0; i <= (tmp_Count); i++)
			{
			  LHeader = SBBufferUtils.__Global.SBConcatArrays(LHeader, SBStrUtils.__Global.StrToUTF8(LStringList[i]), (byte[])SBConstants.__Global.CRLFByteArray);
			}
			LHeader = SBBufferUtils.__Global.SBConcatArrays(LHeader, (byte[])SBConstants.__Global.CRLFByteArray);
		  }
		  finally
		  {
			object LObj = LStringList;
			SBUtils.__Global.FreeAndNil(ref LObj);
		  }
		  // The compression and chunking processors are reset only after the header is built, so
		  // the body that follows starts with fresh encoder state.
		  FRespCompressedProcessor.Initialize(true);
		  FRespChunkedProcessor.Initialize(true);
		  if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
		  {
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ComposeResponseHeader", "Result:");
			SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ComposeResponseHeader", LHeader, 0, LHeader == null ? 0 : LHeader.Length);
		  }
		  return LHeader;
		}
	}
}
