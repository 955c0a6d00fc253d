/*
 * Helper members of the OAuth client: PKCE code challenge creation, request parameter and scope
 * bookkeeping, settings text, log redaction, the HTML result page and forwarding of connection
 * events to an optional host. Parameters live in the inherited headers list, while scopes and
 * their four extra values live in two parallel lists that must be kept aligned. Every log write
 * passes through RedactSecrets before the base class sees it. Event callbacks reach the host only
 * through the Notify methods, each of which does nothing while clientHost is null.
 */
namespace FtpClient {
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Threading.Tasks;
	using FtpLogging;

	#pragma warning disable 1591
	#pragma warning disable 219, 168
	#pragma warning disable 618, 659
	#pragma warning disable 162, 1998
	#pragma warning disable 109
	#pragma warning disable 693

	internal partial class OAuthClient : HttpConnection {
		/// <summary>
		/// Builds a PKCE verifier and challenge in base64url form without padding. 32 random bytes
		/// encode to 44 base64 characters with one '=', so the verifier ends up 43 characters long.
		/// The verifier is kept in codeVerifier2 rather than a local, so it is still available
		/// after the call. challengeMethod 1 returns the verifier itself and 2 returns the SHA-256
		/// challenge; any other value, or a hashing failure, returns an empty string.
		/// </summary>
		private string CreateCodeChallenge() {
			// Random code verifier (before cleaning it)
			codeVerifier2 = StringUtil.ToBase64(CryptoUtil.RandomBytes(32));

			// Remove '=' and clean the code verifier string
			codeVerifier2 = StringUtil.Split(codeVerifier2, "=")[0];
			// Mapping '+' to '-' and '/' to '_' turns standard base64 into the URL-safe alphabet.
			codeVerifier2 = codeVerifier2.Replace("+", "-");
			codeVerifier2 = codeVerifier2.Replace("/", "_");
			if (challengeMethod == 1) {
				// Plain verifier
				return codeVerifier2;
			}
			else if (challengeMethod == 2) {
				// SHA256 verifier
				string challenge = "";
				try {
					// The hash covers the UTF-8 bytes of the already cleaned verifier, so the same
					// text must be sent later as the verifier.
					challenge = StringUtil.ToBase64(CryptoUtil.ComputeHash("SHA256", StringUtil.ToUtf8Bytes(codeVerifier2)));
					challenge = StringUtil.Split(challenge, "=")[0].Replace("+", "-").Replace("/", "_");
				}
				catch (Exception) {
					return "";
				}
				return challenge;
			}
			else {
				return "";
			}
		}

		/// <summary>
		/// Names are lowercased before the lookup, so "Scope" and "scope" update one entry instead
		/// of adding two. An existing entry has its value replaced; otherwise a new QueryParameter
		/// is appended to headers.
		/// </summary>
		public void SetParameter(string @name, string @value) {
			@name = @name.ToLower(CultureInfo.InvariantCulture);
			int index = FindHeaderIndex(@name, true);
			if (index >= 0) {
				((QueryParameter)headers[index]).SetValue(@value);
				return;
			}
			headers.Add(new QueryParameter(@name.ToLower(CultureInfo.InvariantCulture), @value));
		}

		/// <summary>
		/// Reads through GetHeader, the same inherited store that SetParameter writes to.
		/// </summary>
		public string GetValue(string @name) {
			string result = GetHeader(@name);
			return result;
		}

		public string GetAccessToken2() {
			return accessToken2;
		}

		public void SetAccessToken(string value) {
			accessToken2 = value;
		}

		public bool GetCanceled() {
			return canceled;
		}

		public void SetCanceled(bool value) {
			canceled = value;
		}

		/// <summary>
		/// Virtual so that a derived class can decide for itself whether verification is skipped.
		/// </summary>
		public virtual bool ShouldSkipVerification() {
			return skipVerification;
		}

		public void SetSkipVerification(bool value) {
			skipVerification = value;
		}

		/// <summary>
		/// requestedResources holds four strings per scope, in order value, extra, lowerBound,
		/// upperBound, at positions index*4 to index*4+3. An existing name is removed first, so a
		/// repeated name moves to the end instead of appearing twice.
		/// </summary>
		private async Task UpsertRecordAsync(string @name, string @value, string @extra, long @lowerBound, long @upperBound, bool @persist) {
			int index = requestedScopes.IndexOf(@name);
			if (index >= 0) {
				// The four removals run from highest to lowest position so that earlier positions
				// do not shift. For index 1 the removed positions are 7, 6, 5 and then 4.
				requestedScopes.RemoveAt(index);
				requestedResources.RemoveAt(index * 4 + 3);
				requestedResources.RemoveAt(index * 4 + 2);
				requestedResources.RemoveAt(index * 4 + 1);
				requestedResources.RemoveAt(index * 4);
			}
			((ICollection<string>)requestedScopes).Add(@name);
			((ICollection<string>)requestedResources).Add(@value);
			((ICollection<string>)requestedResources).Add(@extra);
			((ICollection<string>)requestedResources).Add(@lowerBound.ToString());
			((ICollection<string>)requestedResources).Add(@upperBound.ToString());
			// Validation is awaited only when persist is true, after both lists have been updated.
			if (@persist) {
				await ValidateEntryAsync(@name);
			}
		}

		private string BuildSettingsText() {
			// Reads the current values from the getters at call time, so the text reflects state
			// at the moment of the call.
			return FormatSettings(GetAuthMode(), GetServiceClientId(), GetAccessToken(), GetAuthUri(), GetTokenUri(), GetScope());
		}

		/// <summary>
		/// Produces CRLF-separated key=value lines in a fixed order and then appends settingsFooter
		/// unchanged.
		/// </summary>
		private string FormatSettings(int @grantType, string @clientId, string @clientSecret, string @authUrl, string @tokenUrl, string @scope) {
			return "OauthGrantType=" + @grantType.ToString() + "\r\nOauthClientID=" + @clientId + "\r\nOauthClientSecret=" + @clientSecret + "\r\nOauthServerAuthURL=" + @authUrl + "\r\nOauthServerTokenURL=" + @tokenUrl + "\r\nOauthAuthorizationScope=" + @scope + settingsFooter;
		}

		/// <summary>
		/// Empty virtual hook; it does nothing here unless a derived class overrides it.
		/// </summary>
		public virtual void OnBatchUpdated(int @grantType, string @authServerKey, string @authServerSecret, string @authServerAuthURL, string @authServerTokenURL, string @authServerScope, string[] @reqParamNames, string[] @reqParamValues, long[] @requestStateData, long[] @requestStateDataReturn) {
		}

		public virtual void OnSingleUpdated(int @grantType, string @authServerKey, string @authServerSecret, string @authServerAuthURL, string @authServerTokenURL, string @authServerScope, string @requestUri, string @requestMembers, long @requestStateDataInput, long @requestStateDataReturn) {
		}

		/// <summary>
		/// Resets state and applies the standard defaults before the blocking wait, and only then
		/// sets the timeout to 60. This order means the timeout is not overwritten by
		/// ApplyDefaults.
		/// </summary>
		public override void RunSession() {
			ResetState();
			ApplyDefaults(Defaults.Standard);
			// RunSync blocks the calling thread until the wait finishes.
			BackgroundTasks.RunSync(base.WaitSecondsAsync(4));
			base.SetTimeout(60);
		}

		public override void WriteRequestLog(string @name, string @value) {
			// The first argument is passed to RedactSecrets as the message and the second as the
			// log type that selects the redaction rules.
			@name = RedactSecrets(@name, @value);
			base.WriteRequestLog(@name, @value);
		}

		public override void WriteResponseLog(string @name, string @value) {
			@name = RedactSecrets(@name, @value);
			base.WriteResponseLog(@name, @value);
		}

		public override void WriteErrorLog(string @name, string @value) {
			@name = RedactSecrets(@name, @value);
			base.WriteErrorLog(@name, @value);
		}

		/// <summary>
		/// Nothing is masked unless redaction is enabled. Form, query and header logs use key=value
		/// masking for five keys, JSON logs use quoted-value masking for three keys, and any other
		/// log type is returned unchanged.
		/// </summary>
		private string RedactSecrets(string @message, string @logType) {
			if (IsLogRedactionEnabled()) {
				if (@logType.Equals(FormLogType) || @logType.Equals(QueryLogType) || @logType.Equals(HeaderLogType)) {
					@message = RedactQueryValue(@message, "client_secret");
					@message = RedactQueryValue(@message, "access_token");
					@message = RedactQueryValue(@message, "id_token");
					@message = RedactQueryValue(@message, "refresh_token");
					@message = RedactQueryValue(@message, "password");
				} else if (@logType.Equals(JsonLogType)) {
					@message = RedactJsonValue(@message, "access_token");
					@message = RedactJsonValue(@message, "refresh_token");
					@message = RedactJsonValue(@message, "id_token");
				}
			}
			return @message;
		}

		/// <summary>
		/// Only the first occurrence of key= is located. The value runs until the first '&amp;',
		/// ',', space, CR, LF or tab, or until the end of the text. For example,
		/// "a=1&amp;client_secret=xyz&amp;b=2" yields the value "xyz".
		/// </summary>
		private string RedactQueryValue(string @message, string @key) {
			string prefix = @key + "=";
			int index = @message.IndexOf(prefix, StringComparison.Ordinal);
			if (index >= 0) {
				int start = index + prefix.Length;
				int end = start;
				for (; end < @message.Length; end++) {
					char c = @message[end];
					if (c == '&' || c == ',' || c == ' ' || c == '\r' || c == '\n' || c == '\t') {
						break;
					}
				}
				// When the scan stops on the last character, end is moved to the length, so the
				// slice then reaches the end of the text.
				if (end == @message.Length - 1) {
					end = @message.Length;
				}
				if (end > start) {
					// string.Replace swaps every occurrence of the value text, including matches
					// elsewhere in the message, not only the one after the key.
					@message = @message.Replace(StringUtil.Slice(@message, start, end), RedactedMask);
				}
			}
			return @message;
		}

		/// <summary>
		/// Masks the first quoted string after "key": together with its quotes. For example,
		/// {"access_token":"abc"} becomes {"access_token":"******"}. A value that is not quoted,
		/// such as a number, is not matched as the value.
		/// </summary>
		private string RedactJsonValue(string @message, string @key) {
			string prefix = "\"" + @key + "\":";
			int index = @message.IndexOf(prefix, StringComparison.Ordinal);
			if (index >= 0) {
				int start = @message.IndexOf("\"", index + prefix.Length, StringComparison.Ordinal);
				int end = @message.IndexOf("\"", start + 1, StringComparison.Ordinal);
				if (end > 0 && end + 1 <= @message.Length) {
					@message = @message.Replace(StringUtil.Slice(@message, start, end + 1), "\"******\"");
				}
			}
			return @message;
		}

		/// <summary>
		/// Blocks until deviceFlow reports that it is done, waiting on completionEvent between
		/// checks. There is no timeout here; the loop ends only when IsDone returns true. The event
		/// is reset before and after so that a leftover signal does not affect the next wait.
		/// </summary>
		private void WaitForCompletion() {
			ArrayUtil.Reset(completionEvent);
			while (!deviceFlow.IsDone()) {
				BackgroundTasks.RunSync(ArrayUtil.WaitAsync(completionEvent, 20));
			}
			ArrayUtil.Reset(completionEvent);
		}

		/// <summary>
		/// Clears the last URL and failure page captured from an earlier attempt.
		/// </summary>
		private void ClearCapturedData() {
			lastUrl = "";
			failurePage = "";
		}

		/// <summary>
		/// Each optional fragment is built only when its setting string is non-empty; otherwise an
		/// empty string fills that slot in the page. helpText is used as the target of the License
		/// link.
		/// </summary>
		private string RenderResultPage(string @title, string @message) {
			string productIconHtml = "";
			string logoHtml = "";
			string helpHtml = helpUrl.Length > 0 ? "            <a href=\"" + helpUrl + "\" target=\"_blank\">Help</a>\n" : "";
			string licenseHtml = helpText.Length > 0 ? "            <a href=\"" + helpText + "\" target=\"_blank\">License</a>\n" : "";
			if (logoPath.Length > 0) {
				productIconHtml = "            <div class=\"product-icon\">\n              <a href=\"" + logoUrl + "\">\n                " + GetLogoImage() + "\n              </a>\n            </div>\n";
			}
			if (iconPath.Length > 0) {
				logoHtml = "            <div class=\"logo\">\n              <a href=\"" + iconUrl + "\">\n                " + GetIconImage() + "\n              </a>\n            </div>\n";
			}
			return BuildHtmlPage(@title, @message, productIconHtml, logoHtml, helpHtml, licenseHtml);
		}

		/// <summary>
		/// Static template in which the title appears twice, once in &lt;title&gt; and once in the
		/// result header. The four fragment arguments are inserted as given into the body and
		/// footer slots.
		/// </summary>
		public static string BuildHtmlPage(string @title, string @message, string @productIconHtml, string @logoHtml, string @helpHtml, string @licenseHtml) {
			return "<!DOCTYPE html>\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\n<head>\n  <title>" + @title + "</title>\n  <style>\n      body {\n        font: 16px \"Segoe UI\", \"Helvetica Neue\", Tahoma, Arial, Verdana, sans-serif;\n        color: #373f43;\n        margin: 0;\n        padding: 0;\n        width: 100%;\n        height: 100%;\n      }\n      img {\n        width: 100%;\n      }\n      #header_container {\n        height: 70px;\n        position: fixed;\n        top: 0;\n        border-bottom: solid 1px gainsboro;\n        background-color: #fff;\n        z-index: 900;\n      }\n      #main .container {\n        width: 100vw;\n        height: 100vh;\n        text-align: center;\n      }\n      .menu-row {\n        display: flex;\n        align-items: center;\n        justify-content: space-between;\n        flex-flow: wrap;\n        min-height: 70px;\n        padding: 0 15px;\n        position: relative;\n      }\n      .row *,\n      .row ::after,\n      .row ::before {\n        -webkit-box-sizing: border-box;\n        -moz-box-sizing: border-box;\n        box-sizing: border-box;\n      }\n      .section-menu {\n        width: 100%;\n      }\n      .section-menu .row,\n      #submenu_container .row {\n        margin: 0;\n      }\n      .menu-logo-column {\n        width: 20% \\9;\n      }\n      a {\n        color: #177cb8;\n        text-decoration: none;\n      }\n      #footer {\n        position: absolute;\n        bottom: 0;\n        width: 100%;\n        height: 2.5rem;\n      }\n      .fixed-footer {\n        width: 100%;\n        position: fixed;\n        bottom: 0;\n        border-top: solid 1px #f1f1f1;\n        padding: 1em 0;\n      }\n      .result {\n        width: calc(100% - 40px);\n        max-width: 500px;\n        left: 0;\n        right: 0;\n        margin-left: auto;\n        margin-right: auto;\n        position: absolute;\n        top: calc(50% - 50px);\n        -ms-transform: translateY(-50%);\n        transform: translateY(-50%);\n        padding: 20px;\n      }\n      @media screen and (max-width: 901px) {\n        .result {\n          top: 50%;\n        }\n      }\n      .result-container {\n        width: 100%;\n        height: 100%;\n        border-radius: 5px;\n        border: 1px #cecece solid;\n      }\n      .result-header {\n        padding: 15px 30px;\n        border-bottom: 1px #cecece solid;\n        text-align: center;\n        font-weight: bolder;\n      }\n      .result-body {\n        padding: 50px 30px 30px;\n      }\n      .product-icon {\n        width: 150px;\n        height: auto;\n        margin: 30px auto 60px;\n      }\n      .result-body p {\n        font-size: 15px;\n        text-align: center;\n        margin: 0 0 5px 0;\n      }\n      .result-legal {\n        padding: 10px;\n        font-size: 13px;\n      }\n      .result-legal .left {\n        float: left;\n      }\n      .result-legal .left .logo {\n        width: 120px;\n        display: block;\n      }\n      .result-legal .left .logo > svg {\n        width: 100%;\n      }\n      .result-legal .right {\n        text-align: right;\n      }\n      .result-legal .right a {\n        color: #aeaeae;\n        margin: 0 5px;\n      }\n    </style>\n</head>\n<body>\n  <div id=\"main\">\n    <div class=\"container\">\n      <div class=\"result\">\n        <div class=\"result-container\">\n          <div class=\"result-header\">" + @title + "</div>\n          <div class=\"result-body\">\n" + @productIconHtml + "            <div class=\"result-text\">\n              <p>" + @message + "</p>\n            </div>\n          </div>\n        </div>\n        <div class=\"result-legal\">\n          <div class=\"left\">\n" + @logoHtml + "          </div>\n          <div class=\"right\">\n" + @helpHtml + @licenseHtml + "          </div>\n        </div>\n      </div>\n    </div>\n  </div>\n</body>\n</html>";
		}

		public virtual void NotifyReturnUrl(string @accessToken, string @refreshToken, string[] @customParamNames, string[] @customParamValues) {
			// This and the following Notify methods pass events on only when a host is attached
			// and otherwise drop them.
			if (clientHost != null) clientHost.FireReturnURL(@accessToken, @refreshToken, @customParamNames, @customParamValues);
		}

		public virtual void NotifyLaunchBrowser(string[] @paramNames, string[] @paramValues) {
			if (clientHost != null) clientHost.FireLaunchBrowser(@paramNames, @paramValues);
		}

		public override void NotifyConnectionStatus(string @connectionId, int @statusCode, string @description, string @details) {
			// The details argument is not passed to the host.
			if (clientHost != null) clientHost.FireConnectionStatus(@connectionId, @statusCode, @description);
		}

		public override void NotifyRedirect(string @location, bool[] @accept) {
			if (clientHost != null) clientHost.FireRedirect(@location, @accept);
		}

		public override void NotifyHeader(string @field, string @value) {
			if (clientHost != null) clientHost.FireHeader(@field, @value);
		}

		public override void NotifySetCookie(string @name, string @value, string @expires, string @domain, string @path, bool @secure) {
			if (clientHost != null) clientHost.FireSetCookie(@name, @value, @expires, @domain, @path, @secure);
		}

		public override void NotifyStartTransfer(int @serverNumber) {
			// Transfer start, progress and end events reach the host only for server number 1;
			// other server numbers are ignored.
			if (@serverNumber == 1 && clientHost != null) clientHost.FireStartTransfer(@serverNumber);
		}

		public override void NotifyTransfer(int @serverNumber, long @count, int @lastByte, byte[] @data) {
			if (@serverNumber == 1 && clientHost != null) clientHost.FireTransfer(@serverNumber, @count, @lastByte, @data);
		}

		public override void NotifyEndTransfer(int @serverNumber) {
			if (@serverNumber == 1 && clientHost != null) clientHost.FireEndTransfer(@serverNumber);
		}

		public override void NotifyError(int @errorCode, string @description) {
			if (clientHost != null) clientHost.FireError(@errorCode, @description);
		}

		public override void NotifyStatus(string @connectionId, int @statusCode, string @description) {
			if (clientHost != null) clientHost.FireStatus(@connectionId, @statusCode, @description);
		}

		public override void NotifyLog(int @logLevel, string @message, string @logType) {
			if (clientHost != null) clientHost.FireLog(@logLevel, @message, @logType);
		}
	}
}
