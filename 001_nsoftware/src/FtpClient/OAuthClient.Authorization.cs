/*
 * Turns OAuth state into a bearer authorization value for an HTTP connection and manages the token
 * lifecycle behind it. GetAuthorizationHeaderAsync runs one step chosen by idToken,
 * authorizationState and authMode, then builds the header from deviceCode. ObtainTokenAsync reuses
 * a cached token until 90% of its lifetime has passed; otherwise it fetches a new one (a refresh
 * when a refresh token exists), stores it and raises the update callbacks.
 * GetAuthorizationUrlAsync builds the redirect URL from the query parameters collected in headers,
 * and ConnectAsync sets the local redirect address that URL uses.
 */
using System;
using System.Threading.Tasks;
namespace FtpClient {
    internal partial class OAuthClient : HttpConnection {
       internal async Task<string> GetAuthorizationHeaderAsync () {
          // Cleared on every call; CloseAsync is the only method here that sets it back to true.
          hasPendingRequest = false;
          // A non-blank idToken takes priority, so neither authorizationState nor authMode is
          // consulted.
          if (!IsBlank(idToken)) {
             await ApplyAuthorizationAsync(true);
          }
          else {
             // States 0 and 3 both defer to authMode, and any other state value runs no step at
             // all.
             switch (authorizationState) {
                case 1:
                   await CheckExpiryAsync();
                   break;
                case 2:
                   await LoadDiscoveryAsync();
                   break;
                case 4:
                   await FetchResourcesAsync();
                   break;
                case 0:
                case 3:
                   switch (authMode) {
                      case 1:
                         await RequestDeviceCodeAsync();
                         break;
                      case 2:
                         await PollTokenAsync();
                         break;
                      case 3:
                         await ExchangeCodeAsync();
                         break;
                      case 4:
                         await EnsureAuthorizedAsync();
                         // Mode 4 returns an empty string, so the device-code and token-type
                         // checks below are skipped.
                         return "";
                      default:
                         await ClearTokensAsync();
                         break;
                   }
                   break;
             }
          }
          // With redirects followed, a blank deviceCode after the step counts as a missing token.
          if (GetFollowRedirects() && IsBlank(deviceCode))
             throw new OAuthException(ErrorNoDeviceCode, "The server did not return an access token.");
          // Only token type 0 is accepted; any other value throws before a header is built.
          if (tokenType != 0)
             throw new OAuthException(ErrorInvalidClient, "Unsupported token type. Only the Bearer token type is allowed.");
          return "Bearer " + (useCustomGrant ? StringUtil.Substring(3, deviceCode) : deviceCode);
       }

       /// <summary>
       /// ProcessTokenAsync runs only while clientId is blank, so later calls do nothing.
       /// </summary>
       internal async Task EnsureClientTokenAsync () {
          if (IsBlank(clientId))
             await ProcessTokenAsync(false, true);
       }

       internal async Task<string> ObtainTokenAsync (bool refreshAllowed) {
          // These single-element arrays act as out parameters: SaveEntriesAsync fills them and
          // OnBatchUpdated receives the same arrays.
          string[] scopeTokens = new string[]{""};
          string[] refreshTokens = new string[]{""};
          long[] issuedAt = new long[1];
          long[] expiresIn = new long[1];
          await SaveEntriesAsync(scopeTokens, refreshTokens, issuedAt, expiresIn);
          OnBatchUpdated(GetAuthMode(), GetServiceClientId(), GetAccessToken(), GetAuthUri(), GetTokenUri(), GetScope(), scopeTokens, refreshTokens, issuedAt, expiresIn);
          // Example: issuedAt 1,000,000 and expiresIn 3600 give a cutoff of 1,000,000 + 3600 ×
          // 1000 × 0.9 = 4,240,000; before that the cached token is returned.
          if (scopeTokens[0].Length > 0 && FtpLogging.Clock.CurrentMillis() < issuedAt[0] + expiresIn[0] * 1000L * 0.9) // still valid
             return scopeTokens[0];
          // When refreshing is allowed, the verification URI is rebuilt as an escaped localhost
          // URL whose port comes from GetRetryCount; the canceled branch first sets a fixed access
          // token value.
          if (refreshAllowed) {
             if (GetCanceled()) {
                SetAccessTokenValue("https://oauth.example/oauth");
                await SanitizeAsync();
                string redirectBase = "http://localhost:";
                int port = GetRetryCount();
                string redirectUri = StringUtil.EscapeUri(StringUtil.Normalize(redirectBase + port.ToString()));
                SetVerificationUri(redirectUri);
             }
             else if (!GetAccessTokenValue().Equals("")) {
                await SanitizeAsync();
                string localBase = "http://localhost:";
                int port = GetRetryCount();
                string localUri = StringUtil.EscapeUri(StringUtil.Normalize(localBase + port.ToString()));
                SetVerificationUri(localUri);
             }
          }

          // A refresh is chosen only if a refresh token exists and the cached token is missing or
          // past its 90% cutoff; the refresh token is then passed on through SetIdToken.
          if (refreshTokens[0].Length > 0 && (scopeTokens[0].Length == 0 || FtpLogging.Clock.CurrentMillis() >= issuedAt[0] + expiresIn[0] * 1000L * 0.9)) {
             Log("Refreshing OAuth token.");
             SetIdToken(refreshTokens[0]);
          }
          else
             Log("Getting OAuth token.");

          string accessToken = await FetchAccessTokenAsync();
          // The prefix is removed so that only the raw token is stored and returned.
          if (accessToken.StartsWith("Bearer ", StringComparison.Ordinal)) {
             accessToken = StringUtil.SubstringFrom(accessToken, "Bearer ".Length);
          }
          // The new token's timestamp and lifetime replace the cached values read earlier.
          issuedAt[0] = FtpLogging.Clock.CurrentMillis();
          expiresIn[0] = GetTimeoutMs();
          // Both tokens are masked so that they never reach the log.
          string message = BodyBuilder.Format("OAuth token obtained. (token=%s, refresh_token=%s, timestamp=%lld, expire=%lld)", new object[]{"******", "******", issuedAt[0], expiresIn[0]});
          Log(message);
          await UpsertRecordAsync(BuildSettingsText(), accessToken, GetIdToken(), issuedAt[0], expiresIn[0], true);

          OnSingleUpdated(GetAuthMode(), GetServiceClientId(), GetAccessToken(), GetAuthUri(), GetTokenUri(), GetScope(), accessToken, GetIdToken(), issuedAt[0], expiresIn[0]);

          // Once a token is obtained, a still-listening local authorizer is shut down.
          if (refreshAllowed && authorizer.IsListening())
             await DisconnectAsync();

          return accessToken;
       }

       /// <summary>
       /// Retrieves the location to redirect the user to for web/mobile.
       /// </summary>
       internal async Task<string> GetAuthorizationUrlAsync () {
          // The client id is checked before any mode is considered, so every path needs it.
          if (IsBlank(serviceAccountClientId))
             throw new OAuthException(ErrorSlowDown, "The ClientId property must be set before calling this method.");

          BodyBuilder url = new BodyBuilder();

          // Mode 4 ignores authUri and adds only client_id, redirect_uri and state to the
          // admin-consent address.
          if (authMode == 4) {
             url.Append("https://login.microsoftonline.com/common/adminconsent?");
             AddHeader("client_id", serviceAccountClientId);
             AddHeader("redirect_uri", accessTokenValue);
             AddHeader("state", verificationUri);
             // Only parameters that are set are written, each followed by '&'.
             for (int i = 0; i < headers.Count; i++) {
                QueryParameter parameter = (QueryParameter)headers[i];
                if (parameter.IsSet()) {
                   url.AppendPart(parameter.GetName());
                   url.AppendChar('=');
                   url.AppendPart(parameter.GetValue());
                   url.AppendChar('&');
                }
             }
             // Removes the trailing '&', so "client_id=abc&" becomes "client_id=abc".
             url.SetLength(url.GetLength() - 1);

             return url.Build();
          }

          if (IsBlank(authUri))
             throw new OAuthException(ErrorAuthorizationPending, "The ServerAuthURL property must be set before calling this method.");

          // State 2 sends a token request and returns verification_url, falling back to
          // verification_uri when that value is blank.
          if (authorizationState == 2) {
             await SendTokenRequestAsync();
             if (StringUtil.IsBlank(GetHeaderValue("verification_url")))
                return GetHeaderValue("verification_uri");
             return GetHeaderValue("verification_url");
          }

          // Build the URL.
          url.Append(authUri);
          // Example: an authUri that already contains "?tenant=x" gets '&' so the existing query
          // is kept.
          char separator = authUri.IndexOf("?", StringComparison.Ordinal) < 0 ? '?' : '&';
          url.AppendChar(separator);
          AddHeader("client_id", serviceAccountClientId);
          string responseType = GetUserInfoUrl();
          // A response type from GetUserInfoUrl overrides the default; otherwise mode 1 asks for
          // "token" and any other mode asks for "code".
          if (StringUtil.IsBlank(responseType)) {
             AddHeader("response_type", IsModeMatch(1) ? "token" : "code");
          }
          else {
             AddHeader("response_type", responseType);
          }
          AddHeader("redirect_uri", accessTokenValue);
          AddHeader("scope", scope);
          AddHeader("response_mode", userCode);
          AddHeader("state", verificationUri);

          // The PKCE challenge is added only in mode 0; challengeMethod 2 adds "S256", and other
          // nonzero values send no method parameter.
          if (authMode == 0 && challengeMethod != 0) {
             AddHeader("code_challenge", CreateCodeChallenge());
             if (challengeMethod == 2)
                AddHeader("code_challenge_method", "S256");
          }

          for (int i = 0; i < headers.Count; i++) {
             QueryParameter parameter = (QueryParameter)headers[i];
             if (parameter.IsSet()) {
                url.AppendPart(parameter.GetName());
                url.AppendChar('=');
                url.AppendPart(parameter.GetValue());
                url.AppendChar('&');
             }
          }
          url.SetLength(url.GetLength() - 1);

          return url.Build();
       }

       internal async Task<string> GetHeaderAsync (string input) {
          return GetHeader(input);
       }

       internal async Task CloseAsync () {
          hasPendingRequest = true;
          await BaseCloseAsync();
       }

       internal async Task InitializeAsync () {
          ResetState();
          SetDefaults(Defaults.Standard);
          await BaseDelayAsync(4);
          BaseDelay(60);
       }

       internal async Task ConnectAsync () {
          await SanitizeAsync();
          accessTokenValue = string.Concat(new string[]{IsAuthorized() ? "https" : "http", "://", redirectHost, ":", authorizer.GetLocalPort().ToString()});
       }

       internal async Task StopAuthorizerAsync () {
          await authorizer.StopAsync();
       }
    }
}
