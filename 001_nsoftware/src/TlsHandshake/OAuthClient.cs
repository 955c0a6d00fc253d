/*
 * Builds OAuth authorization URLs with optional PKCE challenges, keeps a list of extra name/value
 * parameters that are written into those URLs, removes tokens and secrets from log text, and
 * renders an HTML result page. Most async members first await _rtG() and, only when it returns
 * false, await _qNi() before handing off to a matching underscore-named member, so that step
 * always comes before the delegated work. The synchronous SetParameter and ReadParameter skip that
 * step. Parameters is shared state: SetParameter edits it, and BuildAuthorizationUrl writes each
 * entry whose GetRememberMe() is true into the query string.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Common;
using TlsHandshake;

namespace TlsHandshake {
	internal partial class OAuthClient : HttpConnection {
		/// <summary>
		/// Makes a new PKCE verifier, stores it in CodeVerifier and returns the challenge matching
		/// PkceMethod. Every call overwrites CodeVerifier, so the verifier from the latest call is
		/// the one that fits the latest challenge.
		/// </summary>
		private string GenerateCodeChallenge() {
			// The verifier starts from 32 random bytes passed through _smI.
			CodeVerifier = StringUtil._smI(CryptoProvider.GenerateRandomBytes(32));
			// Element 0 of _Ptj(..., "=") is kept; the next two lines swap '+' for '-' and '/' for
			// '_', making the string safe to put in a URL unescaped.
			CodeVerifier = StringUtil._Ptj(CodeVerifier, "=")[0];
			CodeVerifier = CodeVerifier.Replace("+", "-");
			CodeVerifier = CodeVerifier.Replace("/", "_");

			// Method 1 sends the verifier itself as the challenge, and the URL builder then adds
			// no code_challenge_method.
			if (PkceMethod == 1) { return CodeVerifier; }
			else if (PkceMethod == 2) { string hash = "";
				try { hash = StringUtil._smI(CryptoProvider.ComputeHash("SHA256", StringUtil._1wG(CodeVerifier)));
					hash = StringUtil._Ptj(hash, "=")[0].Replace("+", "-").Replace("/", "_");
				}
				catch (Exception e) {
				}
				return hash;
			}

			// Any other PkceMethod value yields an empty challenge.
			return "";
		}

		/// <summary>
		/// Adds or replaces a named extra parameter after the _rtG/_qNi step.
		/// </summary>
		public async Task SetParameterAsync(string name, string value) {
			if (!await _rtG()) await _qNi();

			// Names are lowercased with the invariant culture, so "Prompt" and "prompt" share one
			// entry. Setting an existing name replaces its value instead of adding a duplicate.
			name = name.ToLower(CultureInfo.InvariantCulture);
			int ind = FindExtraParameterIndex(name, true);
			if (ind >= 0) {
				((ConnectionSettings) Parameters[ind]).SetSecret(value);
				return;
			}

			// No entry matched, so a new ConnectionSettings is appended, which places it after all
			// existing entries in URL order.
			Parameters.Add(new ConnectionSettings(name.ToLower(CultureInfo.InvariantCulture), value));
		}

		/// <summary>
		/// Same add-or-replace as SetParameterAsync, but it runs without the _rtG/_qNi step.
		/// </summary>
		public void SetParameter(string name, string value) {
            name = name.ToLower(CultureInfo.InvariantCulture);
            int ind = FindExtraParameterIndex(name, true);
			if (ind >= 0) {
				((ConnectionSettings) Parameters[ind]).SetSecret(value);
				return;
			}

			Parameters.Add(new ConnectionSettings(name.ToLower(CultureInfo.InvariantCulture), value));
		}

		/// <summary>
		/// Unlike ReadParameter below, awaits the _rtG/_qNi step before reading through
		/// GetExtraParameter.
		/// </summary>
		public async Task<string> GetParameterAsync(string name) {
			if (!await _rtG()) await _qNi();

			return GetExtraParameter(name);
		}

		public string ReadParameter(string name) { return GetExtraParameter(name); }

		/// <summary>
		/// GetTokenAsync and GetSecretAsync both return the authorization URL from
		/// BuildAuthorizationUrl once the _rtG/_qNi step is done.
		/// </summary>
		public virtual async Task<string> GetTokenAsync() {
			if (!await _rtG()) await _qNi();

			return BuildAuthorizationUrl();
		}

		public virtual async Task<string> GetSecretAsync() {
			if (!await _rtG()) await _qNi();

			return BuildAuthorizationUrl();
		}

		/// <summary>
		/// Builds the URL by pushing known fields into Parameters via AddExtraParameter. It then
		/// writes every entry with GetRememberMe() true as name=value, each pair followed by
		/// '&amp;'. The _dZi call with _0gC() - 1 comes after that loop.
		/// </summary>
		public virtual string BuildAuthorizationUrl() {
			// ClientId is required in every mode, so this check runs before the mode branches.
			if (IsNullOrEmpty(ClientId)) throw new MailException(ClientIdMissingErrorCode, "The ClientId property must be set before calling this method.");

			TextBuffer sb = new TextBuffer();
			// ConsentMode 4 uses a fixed admin-consent endpoint and sends only client_id,
			// redirect_uri and state plus the other flagged entries. ServerAuthUrl is neither
			// checked nor used here.
			if (ConsentMode == 4) {
				sb._kFd("https://login.microsoftonline.com/common/adminconsent?");
				AddExtraParameter("client_id", ClientId);
				AddExtraParameter("redirect_uri", RedirectUri);
				AddExtraParameter("state", State);
				// Example: with client_id=abc and state=s1 flagged, the loop writes
				// "client_id=abc&state=s1&" after the endpoint.
				for (int i = 0; i < Parameters.Count; i++) {
					ConnectionSettings param = (ConnectionSettings) Parameters[i];
					if (param.GetRememberMe()) {
						sb._LGi(param.GetName3());
						sb._g5F('=');
						sb._LGi(param.GetSecret());
						sb._g5F('&');
					}
				}

				sb._dZi(sb._0gC() - 1);
				return sb._3aF();
			}

			// Every mode other than admin consent needs ServerAuthUrl, including the AuthFlow 2
			// branch below.
			if (IsNullOrEmpty(ServerAuthUrl)) throw new MailException(ErrorInvalidGrant, "The ServerAuthURL property must be set before calling this method.");

			// AuthFlow 2 blocks on PollTokenAsync and returns a verification address in place of a
			// built URL. verification_uri is returned when _Hch holds for verification_url, and
			// verification_url otherwise.
			if (AuthFlow == 2) {
				SyncExtensions.WaitSync(PollTokenAsync());
				if (StringUtil._Hch(GetExtraParameterValue("verification_url"))) return GetExtraParameterValue("verification_uri");
				return GetExtraParameterValue("verification_url");
			}

			sb._kFd(ServerAuthUrl);
		    // The separator depends on ServerAuthUrl. A base ending in /authorize gets '?', while
		    // one that already holds ?tenant=x gets '&', so an existing query is kept.
		    char q = ServerAuthUrl.IndexOf("?", System.StringComparison.Ordinal) == -1 ? '?' : '&';
			sb._g5F(q);

			AddExtraParameter("client_id", ClientId);
			// When _Hch holds for the GetVerificationUrl() result, response_type falls back to
			// "token" if IsStateMatch(1), else "code". Any other result is sent as given.
			string respType = GetVerificationUrl();
			if (StringUtil._Hch(respType)) AddExtraParameter("response_type", IsStateMatch(1) ? "token" : "code");
			else AddExtraParameter("response_type", respType);
			
			AddExtraParameter("redirect_uri", RedirectUri);
			AddExtraParameter("scope", Scope);
			AddExtraParameter("response_mode", ResponseMode);
			AddExtraParameter("state", State);

			// The PKCE fields are added only in ConsentMode 0 with PkceMethod set. Calling
			// GenerateCodeChallenge here replaces CodeVerifier, so each built URL has its own
			// verifier.
			if (ConsentMode == 0 && PkceMethod != 0) { AddExtraParameter("code_challenge", GenerateCodeChallenge());
				// Only method 2 names its method as S256. Method 1 sends a challenge with no
				// method field.
				if (PkceMethod == 2) AddExtraParameter("code_challenge_method", "S256");
			}

			// Same serialization as the admin-consent loop: the flagged entries in list order,
			// each as name=value followed by '&'.
			for (int i = 0; i < Parameters.Count; i++) {
				ConnectionSettings param = (ConnectionSettings) Parameters[i];
				if (param.GetRememberMe()) {
					sb._LGi(param.GetName3());
					sb._g5F('=');
					sb._LGi(param.GetSecret());
					sb._g5F('&');
				}
			}

			sb._dZi(sb._0gC() - 1);
			return sb._3aF();
		}

		public string GetAccessToken() {
			return AccessToken;
		}

		public void SetAccessToken(string value) {
			AccessToken = value;
		}

		public bool GetIsActive() {
			return IsActive;
		}

		public void SetIsActive(bool value) {
			IsActive = value;
		}

		/// <summary>
		/// Returns the SilentMode field as set by SetSilentMode.
		/// </summary>
		public virtual bool IsConsentRequired() {
			return SilentMode;
		}

		public void SetSilentMode(bool value) {
			SilentMode = value;
		}

		public async Task<string> RequestConsentAsync(bool refreshRequested) {
			if (!await _rtG()) await _qNi();

			return await _XZg(refreshRequested);
		}

		public async Task RefreshAsync() {
			if (!await _rtG()) await _qNi();

			await _S3f();
		}

		/// <summary>
		/// ExchangeCodeAsync, SendRequestAsync3, LoadStateAsync and SaveStateAsync are private
		/// wrappers that hand their arguments unchanged to underscore-named members.
		/// </summary>
		private async Task ExchangeCodeAsync(string key, string value, string tag, long ticks, long count, bool persist) {
			if (!await _rtG()) await _qNi();

			await _hJB(key, value, tag, ticks, count, persist);
		}

		/// <summary>
		/// st is filled from _XgA() only on the path where _rtG() returned false and _qNi() ran.
		/// Otherwise _mi4 receives an empty string.
		/// </summary>
		private async Task SendRequestAsync3(string userKey) {
			string st = "";
			if (!await _rtG()) {
				await _qNi();
				st = _XgA();
			}

			await _mi4(userKey, st);
		}

		/// <summary>
		/// ComputeSignatureAsync is static and does no _rtG step, because it touches no instance
		/// state.
		/// </summary>
		private static async Task ComputeSignatureAsync(byte[] data, string path) {
			await _unj(data, path);
		}
		private async Task LoadStateAsync(string filePath) {
			if (!await _rtG()) await _qNi();

			await _6gH(filePath, false);
		}

		private async Task SaveStateAsync(string fileName) {
			if (!await _rtG()) await _qNi();

			await _IVB(fileName);
		}

		/// <summary>
		/// Gathers the current grant type, client credentials, endpoints and scope into the text
		/// written by FormatSettings.
		/// </summary>
		private string SerializeSettings() {
			return FormatSettings(GetAuthState2(), GetClientId(), GetClientSecret(), GetAuthorizationUri(), GetTokenUri(), GetScope());
		}

		/// <summary>
		/// Writes one Key=value pair per line, separated by CRLF, then appends _6Li. Values are
		/// inserted as given, so a value holding CRLF adds lines.
		/// </summary>
		private string FormatSettings(int grantType, string clientId, string clientSecret, string authUrl, string tokenUrl, string scope) {
			return "OauthGrantType=" + grantType.ToString()
				+ "\r\nOauthClientID=" + clientId
				+ "\r\nOauthClientSecret=" + clientSecret
				+ "\r\nOauthServerAuthURL=" + authUrl
				+ "\r\nOauthServerTokenURL=" + tokenUrl
				+ "\r\nOauthAuthorizationScope=" + scope
				+ _6Li;
		}

		/// <summary>
		/// StoreScopesAsync passes its four parallel arrays to _nol without the _rtG step.
		/// </summary>
		private async Task StoreScopesAsync(string[] names, string[] values, long[] createdTicks, long[] expiresTicks) {
			await _nol(names, values, createdTicks, expiresTicks);
		}

		/// <summary>
		/// ClearAsync calls _0gd and then _iy3 synchronously, after the _rtG/_qNi step.
		/// </summary>
		private async Task ClearAsync() {
			if (!await _rtG()) await _qNi();

			_0gd();
			_iy3();
		}

		/// <summary>
		/// OnScopesUpdated and OnTokenUpdated are empty virtual hooks, so nothing happens unless a
		/// subclass overrides them.
		/// </summary>
		public virtual void OnScopesUpdated(int status, string name, string value, string secret, string uri, string clientId, string[] names, 
			string[] values, long[] createdTicks, long[] expiresTicks) { }

		public virtual void OnTokenUpdated(int status, string name, string value, string secret, string uri, string tokenType, string token, 
			string refreshToken, long createdTicks, long expiresTicks) { }

		public async Task BeginLoginAsync() {
			if (!await _rtG()) await _qNi();

			await _xb4();
		}

		public async Task CompleteLoginAsync() {
			if (!await _rtG()) await _qNi();

			await _wy4();
		}

		/// <summary>
		/// The lifecycle overrides below follow the same two steps: the _rtG/_qNi step, then one
		/// delegated call with arguments passed through unchanged.
		/// </summary>
		public async override Task InterruptAsync() {
			if (!await _rtG()) await _qNi();

			await _8b2();
		}

		public async override Task CloseAsync2() {
			if (!await _rtG()) await _qNi();

			await _0SE();
		}

		public async Task ExpireTokenAsync() {
			if (!await _rtG()) await _qNi();

			await _bNk();
		}

		/// <summary>
		/// Returns whatever string _GnB produces for the entry.
		/// </summary>
		protected internal async override Task<string> HandleRequestAsync(ConfigEntry entry) {
			if (!await _rtG()) await _qNi();

			return await _GnB(entry);
		}

		internal async override Task DelayAsync2(int attempt) {
			if (!await _rtG()) await _qNi();

			await _sOh(attempt);
		}

		public async override Task SendRequestAsync(string primary, string secondary) {
			if (!await _rtG()) await _qNi();

			await _Buh(primary, secondary);
		}

		/// <summary>
		/// LogMessage, LogDebug and LogInfo run text through RedactSecrets before the base class
		/// sees it. The async logging variants go to _KWk and _Yyg and skip this filtering.
		/// </summary>
		public override void LogMessage(string text, string section) {
			text = RedactSecrets(text, section);
			base.LogMessage(text, section);
		}

		public async override Task LogDebugAsync(string primary, string secondary) {
			if (!await _rtG()) await _qNi();

			await _KWk(primary, secondary);
		}

		public override void LogDebug(string text, string section) {
			text = RedactSecrets(text, section);
			base.LogDebug(text, section);
		}

		public async override Task LogInfoAsync(string primary, string secondary) {
			if (!await _rtG()) await _qNi();

			await _Yyg(primary, secondary);
		}

		public override void LogInfo(string text, string section) {
			text = RedactSecrets(text, section);
			base.LogInfo(text, section);
		}

		/// <summary>
		/// CheckTokenAsync and ValidateAsync await _y6C and _D99 directly, without the _rtG step.
		/// </summary>
		private async Task CheckTokenAsync() {
			await _y6C();
		}

		/// <summary>
		/// Redacts only when _Qy() returns true. Request headers, request body and info text are
		/// treated as query-style name=value data, while response bodies are treated as JSON. Text
		/// from any other section is returned unchanged.
		/// </summary>
		private string RedactSecrets(string text, string section) {
			if (_Qy()) {
				// client_secret, access_token, id_token, refresh_token and password are each
				// masked in turn. Each later call works on the already-masked text.
				if (section.Equals(RequestHeadersSection) || section.Equals(RequestBodySection) || section.Equals(InfoSection)) {
					text = RedactQueryParameter(text, "client_secret");
					text = RedactQueryParameter(text, "access_token");					
					text = RedactQueryParameter(text, "id_token");					
					text = RedactQueryParameter(text, "refresh_token");					
					text = RedactQueryParameter(text, "password");					
				}
				else if (section.Equals(ResponseBodySection)) {
					// Only the three token fields are masked in response bodies; client_secret and
					// password are not searched for here.
					text = RedactJsonValue(text, "access_token");					
					text = RedactJsonValue(text, "refresh_token");					
					text = RedactJsonValue(text, "id_token");					
				}
			}

			return text;
		}

		/// <summary>
		/// Finds the first "name=" and takes the value up to the next '&amp;', ',', space, CR, LF
		/// or tab. It then replaces that value string wherever it appears in text with _kHg.
		/// </summary>
		private string RedactQueryParameter(string text, string name) {
			string S = name + "=";
			int nameStart = text.IndexOf(S, System.StringComparison.Ordinal);
			if (nameStart >= 0) {
				// Example: in "code=1&client_secret=abc&x=2", "client_secret=" starts at 7, so
				// valueStart is 21. The scan stops at the '&' at index 24, and the span covers
				// "abc".
				int valueStart = nameStart + S.Length;
				int valueEnd = valueStart;

				for (; valueEnd < text.Length; valueEnd++) {
					if (text[valueEnd] == '&' || text[valueEnd] == ',' || text[valueEnd] == ' ' || text[valueEnd] == '\r' || text[valueEnd] == '\n' || text[valueEnd] == '\t') break;
				}

				if (valueEnd == text.Length - 1) valueEnd = text.Length;

				// An empty value (valueEnd == valueStart) leaves text unchanged.
				if (valueEnd > valueStart) text = text.Replace(StringUtil._Cad(text, valueStart, valueEnd), _kHg);
			}

			return text;
		}

        /// <summary>
        /// Looks for the first "\"name\":" and masks the quoted value after it, quotes included, as
        /// "******". A space between the name's closing quote and the colon does not match the
        /// search string.
        /// </summary>
        private string RedactJsonValue(string text, string name) {
            string findStart = "\"" + name + "\":";
            int startToken = text.IndexOf(findStart, System.StringComparison.Ordinal);
            if (startToken >= 0) {
                // The value's opening quote is the first '"' after the colon, so whitespace
                // between the colon and the value is skipped.
                int valueStart = text.IndexOf("\"", startToken + findStart.Length, System.StringComparison.Ordinal);
                int valueEnd = text.IndexOf("\"", valueStart + 1, System.StringComparison.Ordinal);

                // The replacement covers valueStart through the closing quote, and Replace masks
                // every copy of that quoted string in text.
                if (valueEnd > 0 && valueEnd + 1 <= text.Length)
                    text = text.Replace(StringUtil._Cad(text, valueStart, valueEnd + 1), "\"******\"");
            }

            return text;
        }

		private async Task ValidateAsync() {
			await _D99();
		}

		/// <summary>
		/// Clears both cached tokens by setting them to empty strings rather than null.
		/// </summary>
		private void ResetCache() {
			CachedToken = "";
			CachedRefreshToken = "";
		}

		/// <summary>
		/// Builds the page fragments, leaving each one empty when its source field is empty. The
		/// fragments are joined into the page only by BuildHtmlPage.
		/// </summary>
		private string BuildResultPage(string title, string message) {
			string productIconHtml = "";
			string logoHtml = "";
			// The help and license links open in a new tab. Their URLs are inserted as given.
			string helpLink = (HelpUrl.Length > 0) ? "            <a href=\"" + HelpUrl + "\" target=\"_blank\">Help</a>\n" : "";
			string licenseLink = (LicenseUrl.Length > 0) ? "            <a href=\"" + LicenseUrl + "\" target=\"_blank\">License</a>\n" : "";
			// The product-icon block wraps GetLogoHtml() in a link to ProductUrl, but it is
			// emitted only when ProductIcon is non-empty.
			if (ProductIcon.Length > 0) {
				productIconHtml = "            <div class=\"product-icon\">\n" +
					       "              <a href=\"" + ProductUrl + "\">\n" +
					       "                " + GetLogoHtml() + "\n" +
					       "              </a>\n" +
					       "            </div>\n";
			}
			
			// The footer logo block wraps GetQrCodeHtml() in a link to LogoUrl and depends on Logo
			// being non-empty.
			if (Logo.Length > 0) {
				logoHtml = "            <div class=\"logo\">\n" +
					       "              <a href=\"" + LogoUrl + "\">\n" +
					       "                " + GetQrCodeHtml() + "\n" +
					       "              </a>\n" +
					       "            </div>\n";
			}

			return BuildHtmlPage(title, message, productIconHtml, logoHtml, helpLink, licenseLink);
		}

		/// <summary>
		/// Clears the cached tokens before building the page. It has no await, so it finishes
		/// synchronously and returns a completed task.
		/// </summary>
		private async Task<string> RenderPageAsync(string title, string subtitle) {
			ResetCache();

			return BuildResultPage(title, subtitle);
		}

		/// <summary>
		/// Fills a fixed HTML template. title appears both in &lt;title&gt; and in the result
		/// header, and message goes into a single &lt;p&gt;. The four fragment strings are placed
		/// as given, so an empty fragment simply leaves its slot blank.
		/// </summary>
		public static string BuildHtmlPage(string title, string message, string productIconHtml, string logoHtml, string helpLink, string licenseLink) {
			return "<!DOCTYPE html>\n" +
				       "<html xmlns=\"http://www.w3.org/1999/xhtml\">\n" +
				       "<head>\n" +
				       "  <title>" + title + "</title>\n" +
				       "  <style>\n" +
				       "      body {\n" +
				       "        font: 16px \"Segoe UI\", \"Helvetica Neue\", Tahoma, Arial, Verdana, sans-serif;\n" +
				       "        color: #373f43;\n" +
				       "        margin: 0;\n" +
				       "        padding: 0;\n" +
				       "        width: 100%;\n" +
				       "        height: 100%;\n" +
				       "      }\n" +
				       "      img {\n" +
				       "        width: 100%;\n" +
				       "      }\n" +
				       "      #header_container {\n" +
				       "        height: 70px;\n" +
				       "        position: fixed;\n" +
				       "        top: 0;\n" +
				       "        border-bottom: solid 1px gainsboro;\n" +
				       "        background-color: #fff;\n" +
				       "        z-index: 900;\n" +
				       "      }\n" +
				       "      #main .container {\n" +
				       "        width: 100vw;\n" +
				       "        height: 100vh;\n" +
				       "        text-align: center;\n" +
				       "      }\n" +
				       "      .menu-row {\n" +
				       "        display: flex;\n" +
				       "        align-items: center;\n" +
				       "        justify-content: space-between;\n" +
				       "        flex-flow: wrap;\n" +
				       "        min-height: 70px;\n" +
				       "        padding: 0 15px;\n" +
				       "        position: relative;\n" +
				       "      }\n" +
				       "      .row *,\n" +
				       "      .row ::after,\n" +
				       "      .row ::before {\n" +
				       "        -webkit-box-sizing: border-box;\n" +
				       "        -moz-box-sizing: border-box;\n" +
				       "        box-sizing: border-box;\n" +
				       "      }\n" +
				       "      .section-menu {\n" +
				       "        width: 100%;\n" +
				       "      }\n" +
				       "      .section-menu .row,\n" +
				       "      #submenu_container .row {\n" +
				       "        margin: 0;\n" +
				       "      }\n" +
				       "      .menu-logo-column {\n" +
				       "        width: 20% \\9;\n" +
				       "      }\n" +
				       "      a {\n" +
				       "        color: #177cb8;\n" +
				       "        text-decoration: none;\n" +
				       "      }\n" +
				       "      #footer {\n" +
				       "        position: absolute;\n" +
				       "        bottom: 0;\n" +
				       "        width: 100%;\n" +
				       "        height: 2.5rem;\n" +
				       "      }\n" +
				       "      .fixed-footer {\n" +
				       "        width: 100%;\n" +
				       "        position: fixed;\n" +
				       "        bottom: 0;\n" +
				       "        border-top: solid 1px #f1f1f1;\n" +
				       "        padding: 1em 0;\n" +
				       "      }\n" +
				       "      .result {\n" +
				       "        width: calc(100% - 40px);\n" +
				       "        max-width: 500px;\n" +
				       "        left: 0;\n" +
				       "        right: 0;\n" +
				       "        margin-left: auto;\n" +
				       "        margin-right: auto;\n" +
				       "        position: absolute;\n" +
				       "        top: calc(50% - 50px);\n" +
				       "        -ms-transform: translateY(-50%);\n" +
				       "        transform: translateY(-50%);\n" +
				       "        padding: 20px;\n" +
				       "      }\n" +
				       "      @media screen and (max-width: 901px) {\n" +
				       "        .result {\n" +
				       "          top: 50%;\n" +
				       "        }\n" +
				       "      }\n" +
				       "      .result-container {\n" +
				       "        width: 100%;\n" +
				       "        height: 100%;\n" +
				       "        border-radius: 5px;\n" +
				       "        border: 1px #cecece solid;\n" +
				       "      }\n" +
				       "      .result-header {\n" +
				       "        padding: 15px 30px;\n" +
				       "        border-bottom: 1px #cecece solid;\n" +
				       "        text-align: center;\n" +
				       "        font-weight: bolder;\n" +
				       "      }\n" +
				       "      .result-body {\n" +
				       "        padding: 50px 30px 30px;\n" +
				       "      }\n" +
				       "      .product-icon {\n" +
				       "        width: 150px;\n" +
				       "        height: auto;\n" +
				       "        margin: 30px auto 60px;\n" +
				       "      }\n" +
				       "      .result-body p {\n" +
				       "        font-size: 15px;\n" +
				       "        text-align: center;\n" +
				       "        margin: 0 0 5px 0;\n" +
				       "      }\n" +
				       "      .result-legal {\n" +
				       "        padding: 10px;\n" +
				       "        font-size: 13px;\n" +
				       "      }\n" +
				       "      .result-legal .left {\n" +
				       "        float: left;\n" +
				       "      }\n" +
				       "      .result-legal .left .logo {\n" +
				       "        width: 120px;\n" +
				       "        display: block;\n" +
				       "      }\n" +
				       "      .result-legal .left .logo > svg {\n" +
				       "        width: 100%;\n" +
				       "      }\n" +
				       "      .result-legal .right {\n" +
				       "        text-align: right;\n" +
				       "      }\n" +
				       "      .result-legal .right a {\n" +
				       "        color: #aeaeae;\n" +
				       "        margin: 0 5px;\n" +
				       "      }\n" +
				       "    </style>\n" +
				       "</head>\n" +
				       "<body>\n" +
				       "  <div id=\"main\">\n" +
				       "    <div class=\"container\">\n" +
				       "      <div class=\"result\">\n" +
				       "        <div class=\"result-container\">\n" +
				       "          <div class=\"result-header\">" + title + "</div>\n" +
				       "          <div class=\"result-body\">\n" +
				       "" + productIconHtml + "" +
				       "            <div class=\"result-text\">\n" +
				       "              <p>" + message + "</p>\n" +
				       "            </div>\n" +
				       "          </div>\n" +
				       "        </div>\n" +
				       "        <div class=\"result-legal\">\n" +
				       "          <div class=\"left\">\n" +
				       "" + logoHtml + "" +
				       "          </div>\n" +
				       "          <div class=\"right\">\n" +
				       "" + helpLink + "" + licenseLink +
				       "          </div>\n" +
				       "        </div>\n" +
				       "      </div>\n" +
				       "    </div>\n" +
				       "  </div>\n" +
				       "</body>\n" +
				       "</html>";
		}

		/// <summary>
		/// Passes the connection id, request URL and body to _Ewa without the _rtG step.
		/// </summary>
		internal async Task ListenAsync(string connectionId, string requestUrl, string requestBody) {
			await _Ewa(connectionId, requestUrl, requestBody);
		}

		/// <summary>
		/// AuthorizeUrlAsync and ValidateScopesAsync are virtual, so a subclass can replace them;
		/// the base versions only run the _rtG/_qNi step and delegate.
		/// </summary>
		public virtual async Task AuthorizeUrlAsync(string code, string state, string[] keys, string[] values) {
			if (!await _rtG()) await _qNi();

			await _wfh(code, state, keys, values);
		}

		public virtual async Task ValidateScopesAsync(string[] arguments, string[] urls) {
			if (!await _rtG()) await _qNi();

			await _l2K(arguments, urls);
		}

		/// <summary>
		/// The connection, header, cookie and transfer overrides from here on each pass every
		/// argument, including any CancellationToken, through unchanged to one delegated member.
		/// </summary>
		public async override Task ReportStatusAsync(int connectionId, string address) {
			if (!await _rtG()) await _qNi();

			await _FdK(connectionId, address);
		}

		public async override Task SendRequestAsync(string status, int connectionId, string address, string extra, System.Threading.CancellationToken cancellationToken) {
			if (!await _rtG()) await _qNi();

			await _juk(status, connectionId, address, extra, cancellationToken);
		}

		public async override Task SendFlagsAsync(string location, bool[] flags, System.Threading.CancellationToken cancellationToken) {
			if (!await _rtG()) await _qNi();

			await _Wri(location, flags, cancellationToken);
		}

		public async override Task SendResponseAsync(int connectionId, string address) {
			if (!await _rtG()) await _qNi();

			await _7ie(connectionId, address);
		}

		/// <summary>
		/// Credentials arrive as a header name/value pair and go straight to _lWk.
		/// </summary>
		public async override Task ApplyCredentialsAsync(string headerName, string headerValue, System.Threading.CancellationToken cancellationToken) {
			if (!await _rtG()) await _qNi();

			await _lWk(headerName, headerValue, cancellationToken);
		}

		/// <summary>
		/// Every cookie attribute, including the secure flag, is forwarded to _jH2 as given.
		/// </summary>
		public async override Task OpenConnectionAsync(string cookieName, string cookieValue, string cookiePath, string cookieDomain, string cookieExpiry, bool isSecure, System.Threading.CancellationToken cancellationToken) {
			if (!await _rtG()) await _qNi();

			await _jH2(cookieName, cookieValue, cookiePath, cookieDomain, cookieExpiry, isSecure, cancellationToken);
		}

		public async override Task WaitForReplyAsync(int transferType, System.Threading.CancellationToken cancellationToken) {
			if (!await _rtG()) await _qNi();

			await _oCg(transferType, cancellationToken);
		}

		/// <summary>
		/// The transfer kind, offset, count and buffer pass to _K5e unchanged.
		/// </summary>
		public async override Task WriteBlockAsync(int transferType, long offset, int count, byte[] buffer, System.Threading.CancellationToken cancellationToken) {
			if (!await _rtG()) await _qNi();

			await _K5e(transferType, offset, count, buffer, cancellationToken);
		}

		public async override Task ReadHeaderAsync(int transferKind, System.Threading.CancellationToken cancellationToken) {
			if (!await _rtG()) await _qNi();

			await _idk(transferKind, cancellationToken);
		}

		public async override Task ReportAsync(int errorCode, string errorText, System.Threading.CancellationToken cancellationToken) {
			if (!await _rtG()) await _qNi();

			await _K3K(errorCode, errorText, cancellationToken);
		}

		/// <summary>
		/// Errors are raised only when errorHandler is set. The call blocks until FireError
		/// completes and passes _NRH() as its third argument.
		/// </summary>
		public override void RaiseError(int errorCode, string description) {
			if (errorHandler != null) SyncExtensions.WaitSync(errorHandler.FireError(errorCode, description, _NRH()));
		}

		/// <summary>
		/// Forwards the status name, code and text to _ipo after the _rtG/_qNi step.
		/// </summary>
		public async override Task ExecuteCommandAsync(string statusName, int statusCode, string statusText, System.Threading.CancellationToken cancellationToken) {
			if (!await _rtG()) await _qNi();

			await _ipo(statusName, statusCode, statusText, cancellationToken);
		}
	}
}
