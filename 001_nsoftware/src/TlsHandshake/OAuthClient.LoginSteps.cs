/*
 * Builds the browser authorization URL for an OAuth login, gets or refreshes an access token, and
 * sets up the local redirect address. BuildAuthorizationUrlAsync records each request parameter
 * through AddExtraParameter, then writes every entry of Parameters whose GetRememberMe is true as
 * name=value pairs joined by '&'. ObtainAccessTokenAsync loads cached token state through
 * StoreScopesAsync and returns that token while it is inside 90% of its lifetime. Otherwise it
 * requests a new token, logs it with masked values, stores it through ExchangeCodeAsync and raises
 * OnTokenUpdated. BeginLoginAsync derives RedirectUri from the port of authorizationFlow, and
 * CompleteLoginAsync stops that flow.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake
{
    internal partial class OAuthClient : HttpConnection
    {
        private async Task EnsureAuthorizedAsync()
        {
            // Authorization runs only when no userName is known yet, so repeated calls after a
            // login do nothing.
            if (IsNullOrEmpty(userName)) {
                await RunAuthorizationAsync(false, true).ConfigureAwait(false);
            }
        }

        private async Task<string> BuildAuthorizationUrlAsync()
        {
            if (IsNullOrEmpty(ClientId)) {
                throw new MailException(ClientIdMissingErrorCode, "The ClientId property must be set before calling this method.");
            }

            TextBuffer url = new TextBuffer();
            // ConsentMode 4 targets a fixed admin-consent endpoint, so ServerAuthUrl is neither
            // checked nor used on this path.
            if (ConsentMode == 4) {
                url.Assign("https://login.microsoftonline.com/common/adminconsent?");
                AddExtraParameter("client_id", ClientId);
                AddExtraParameter("redirect_uri", RedirectUri);
                AddExtraParameter("state", State);
                for (int index = 0; index < Parameters.Count; index++) {
                    ConnectionSettings parameter = (ConnectionSettings)Parameters[index];
                    if (parameter.GetRememberMe()) {
                        url.Append(parameter.GetName3());
                        url.AppendChar('=');
                        url.Append(parameter.GetSecret());
                        url.AppendChar('&');
                    }
                }

                // Removes the trailing '&'; when no parameter is flagged, the character removed is
                // the '?' of the base URL instead.
                url.SetLength(url.GetLength() - 1);
                return url.GetText();
            }

            if (IsNullOrEmpty(ServerAuthUrl)) {
                throw new MailException(ErrorInvalidGrant, "The ServerAuthURL property must be set before calling this method.");
            }

            // On this flow PollTokenAsync supplies the result, and verification_url is preferred,
            // with verification_uri used when it is empty.
            if (AuthFlow == 2) {
                await PollTokenAsync().ConfigureAwait(false);
                if (StringUtil.IsEmpty(GetExtraParameterValue("verification_url"))) {
                    return GetExtraParameterValue("verification_uri");
                }

                return GetExtraParameterValue("verification_url");
            }

            url.Assign(ServerAuthUrl);
            char separator = ServerAuthUrl.IndexOf("?", StringComparison.Ordinal) < 0 ? '?' : '&';
            url.AppendChar(separator);
            AddExtraParameter("client_id", ClientId);
            string responseType = GetVerificationUrl();
            // An empty value from GetVerificationUrl falls back to "token" when IsStateMatch(1)
            // holds, otherwise to "code".
            if (StringUtil.IsEmpty(responseType)) {
                AddExtraParameter("response_type", IsStateMatch(1) ? "token" : "code");
            } else {
                AddExtraParameter("response_type", responseType);
            }

            AddExtraParameter("redirect_uri", RedirectUri);
            AddExtraParameter("scope", Scope);
            AddExtraParameter("response_mode", ResponseMode);
            AddExtraParameter("state", State);
            // A code challenge is added only when ConsentMode is 0 and PkceMethod is nonzero;
            // code_challenge_method=S256 is declared only for PkceMethod 2.
            if (ConsentMode == 0 && PkceMethod != 0) {
                AddExtraParameter("code_challenge", GenerateCodeChallenge());
                if (PkceMethod == 2) {
                    AddExtraParameter("code_challenge_method", "S256");
                }
            }

            for (int index = 0; index < Parameters.Count; index++) {
                ConnectionSettings parameter = (ConnectionSettings)Parameters[index];
                if (parameter.GetRememberMe()) {
                    url.Append(parameter.GetName3());
                    url.AppendChar('=');
                    url.Append(parameter.GetSecret());
                    url.AppendChar('&');
                }
            }

            // Always removes one character; with no flagged parameters this drops the separator
            // appended above.
            url.SetLength(url.GetLength() - 1);
            return url.GetText();
        }

        private async Task<string> ObtainAccessTokenAsync(bool refreshRequested)
        {
            // One-element arrays let StoreScopesAsync and OnScopesUpdated fill in or replace these
            // values for the caller.
            string[] accessToken = new string[] { "" };
            string[] refreshToken = new string[] { "" };
            long[] timestamps = new long[1];
            long[] expirations = new long[1];
            await StoreScopesAsync(accessToken, refreshToken, timestamps, expirations).ConfigureAwait(false);
            OnScopesUpdated(GetAuthState2(), GetClientId(), GetClientSecret(), GetAuthorizationUri(), GetTokenUri(), GetScope(), accessToken, refreshToken, timestamps, expirations);
            // Expiration is in seconds and the timestamp in milliseconds; e.g. timestamp 1,000,000
            // and expiration 3600 keep the cached token until 1,000,000 + 3,240,000 = 4,240,000
            // ms.
            if (accessToken[0].Length > 0 && Clock3.Clock.CurrentTimeMillis() < timestamps[0] + expirations[0] * 1000L * 0.9) {
                return accessToken[0];
            }

            // Both branches run CheckTokenAsync and then set the device code from an escaped
            // localhost URL built from GetFlowState.
            if (refreshRequested) {
                if (GetIsActive()) {
                    SetServerTokenUrl("https://auth.vendor.example/oauth");
                    await CheckTokenAsync().ConfigureAwait(false);
                    string deviceCode = StringUtil.Normalize(StringUtil.Escape("http://localhost:" + GetFlowState().ToString()));
                    SetDeviceCode(deviceCode);
                } else if (!GetServerTokenUrl().Equals("")) {
                    await CheckTokenAsync().ConfigureAwait(false);
                    string deviceCode = StringUtil.Normalize(StringUtil.Escape("http://localhost:" + GetFlowState().ToString()));
                    SetDeviceCode(deviceCode);
                }
            }

            // The refresh token is used only when one exists and the access token is missing or
            // past its 90% mark; it is handed over through SetServerAuthUrl.
            if (refreshToken[0].Length > 0 && (accessToken[0].Length == 0 || Clock3.Clock.CurrentTimeMillis() >= timestamps[0] + expirations[0] * 1000L * 0.9)) {
                await WriteLineAsync("Refreshing OAuth token.").ConfigureAwait(false);
                SetServerAuthUrl(refreshToken[0]);
            } else {
                await WriteLineAsync("Getting OAuth token.").ConfigureAwait(false);
            }

            string bearerToken = await GetTokenAsync().ConfigureAwait(false);
            // Removes the "Bearer " prefix so the raw token is what gets stored, reported and
            // returned.
            if (bearerToken.StartsWith("Bearer ", StringComparison.Ordinal)) {
                bearerToken = StringUtil.Substring(bearerToken, "Bearer ".Length);
            }

            timestamps[0] = Clock3.Clock.CurrentTimeMillis();
            expirations[0] = ReadPollInterval();
            // Both token values are masked so they do not appear in the log.
            string message = TextBuffer.Format("OAuth token obtained. (token=%s, refresh_token=%s, timestamp=%lld, expire=%lld)", new object[] { "******", "******", timestamps[0], expirations[0] });
            await WriteLineAsync(message).ConfigureAwait(false);
            await ExchangeCodeAsync(SerializeSettings(), bearerToken, GetServerAuthUrl(), timestamps[0], expirations[0], true).ConfigureAwait(false);
            OnTokenUpdated(GetAuthState2(), GetClientId(), GetClientSecret(), GetAuthorizationUri(), GetTokenUri(), GetScope(), bearerToken, GetServerAuthUrl(), timestamps[0], expirations[0]);
            // The flow is stopped only on a refresh request while it is still listening.
            if (refreshRequested && authorizationFlow.IsListening()) {
                await CompleteLoginAsync().ConfigureAwait(false);
            }

            return bearerToken;
        }

        private async Task<string> GetExtraParameterAsync(string input)
        {
            // Completes synchronously, since nothing here is awaited.
            return GetExtraParameter(input);
        }

        private async Task MarkCompletedAsync()
        {
            // The flag is set before ClearCredentialsAsync runs.
            isCompleted = true;
            await ClearCredentialsAsync().ConfigureAwait(false);
        }

        private async Task RestartDevicePollingAsync()
        {
            ResetState15();
            SetBody(LicenseChecker.Empty);
            // The body is emptied and ResetState15 runs before polling restarts.
            await PollDeviceTokenAsync(4).ConfigureAwait(false);
            ResetState14(60);
        }

        private async Task BeginLoginAsync()
        {
            await CheckTokenAsync().ConfigureAwait(false);
            RedirectUri = (IsFlowActive() ? "https" : "http") + "://" + listenHost + ":" + authorizationFlow.GetLocalPort().ToString();
        }

        private async Task CompleteLoginAsync()
        {
            await authorizationFlow.StopAsync().ConfigureAwait(false);
        }
    }
}
