/*
 * Builds OAuth token requests as form bodies and posts them to tokenUri through
 * SendTokenRequestAsync. AuthorizeAsync covers three cases: the code or refresh-token exchange,
 * the JWT-bearer assertion grants, and an optional PKCE verifier. RequestDeviceCodeAsync sends a
 * client-credentials request. CloseAsync2 and InitiateDeviceGrant call these only while
 * authorizationCode is still empty. Client credentials travel either as form fields or as the
 * connection's username and password, chosen by pollAttempts or isTlsEnabled. The file also keeps
 * the parallel scopes/audiences lists, renders an HTML result page, forwards log events to
 * errorHandler, and holds thin wrappers over base-class methods.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;
using Common;

#nullable disable

namespace TlsHandshake
{
    internal partial class OAuthClient : HttpConnection
    {
        /// <summary>
        /// Blocks the caller until the handler's FireLog task finishes, so log events reach the
        /// handler in call order; with no errorHandler the event is dropped.
        /// </summary>
        public override void RaiseLog(int level, string category, string message)
        {
            if (errorHandler != null)
                SyncExtensions.WaitSync(errorHandler.FireLog(level, category, message, _NRH()));
        }

        /// <summary>
        /// Each DebuggerHidden wrapper through NotifyAsync2 passes its arguments unchanged to one
        /// base-class method and returns that task directly. None of them is async, so they add no
        /// state machine and the debugger steps over them.
        /// </summary>
        [DebuggerHidden]
        private Task PollDeviceTokenAsync(int attempt)
        {
            return base.RespondToChallengeAsync(attempt);
        }

        [DebuggerHidden]
        private void ResetState14(int value)
        {
            base._2(value);
        }

        [DebuggerHidden]
        private Task ClearCredentialsAsync()
        {
            return base.CloseAsync2();
        }

        [DebuggerHidden]
        private Task<string> FetchTokenAsync(ConfigEntry entry)
        {
            return base.HandleRequestAsync(entry);
        }

        [DebuggerHidden]
        private Task DelayAsync(int attempt)
        {
            return base.DelayAsync2(attempt);
        }

        [DebuggerHidden]
        private Task PostFormAsync(string url, string body)
        {
            return base.SendRequestAsync(url, body);
        }

        [DebuggerHidden]
        private Task PostJsonAsync(string url, string body)
        {
            return base.LogDebugAsync(url, body);
        }

        [DebuggerHidden]
        private Task PutDataAsync(string url, string body)
        {
            return base.LogInfoAsync(url, body);
        }

        [DebuggerHidden]
        private Task NotifyAsync2(int code, string text)
        {
            return base.SendResponseAsync(code, text);
        }

        /// <summary>
        /// Keeps scopes and audiences in lockstep: key i in scopes owns audiences slots 4i to 4i+3,
        /// holding value, tag, ticks and count. A repeated key is removed, then appended at the
        /// end, so each key appears once.
        /// </summary>
        private async Task StoreEntryAsync(string key, string value, string tag, long ticks, long count, bool persist)
        {
            int index = scopes.IndexOf(key);
            if (index >= 0)
            {
                scopes.RemoveAt(index);
                // For index 2 this removes slots 11, 10, 9 and 8 in that order. Going from highest
                // to lowest keeps each later index valid, because a removal only shifts the items
                // after it.
                audiences.RemoveAt(index * 4 + 3);
                audiences.RemoveAt(index * 4 + 2);
                audiences.RemoveAt(index * 4 + 1);
                audiences.RemoveAt(index * 4 + 0);
            }

            scopes.Add(key);
            audiences.Add(value);
            audiences.Add(tag);
            audiences.Add(ticks.ToString() ?? "");
            audiences.Add(count.ToString() ?? "");

            // Persisting happens only after both lists are updated, so SendRequestAsync3 sees the
            // new entry.
            if (persist)
                await SendRequestAsync3(key).ConfigureAwait(false);
        }

        /// <summary>
        /// Does nothing once authorizationCode is set. If userName is also empty,
        /// RunAuthorizationAsync runs first, because AuthorizeAsync's non-refresh path throws when
        /// userName is empty.
        /// </summary>
        protected async Task CloseAsync2()
        {
            if (IsNullOrEmpty(authorizationCode))
            {
                if (IsNullOrEmpty(userName))
                    await RunAuthorizationAsync(false, false).ConfigureAwait(false);

                await AuthorizeAsync(false).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Optional sections stay empty strings when their setting is empty. The help and license
        /// links depend on HelpUrl and LicenseUrl, the icon block on ProductIcon and the logo block
        /// on Logo. BuildHtmlPage therefore always receives six strings, never null.
        /// </summary>
        private async Task<string> BuildResponsePageAsync(string title, string subtitle)
        {
            string html;
            string productHtml = "";
            string logoHtml = "";

            string helpLink = HelpUrl.Length > 0 ? "" +
                "            <a href=\"" + HelpUrl + "\" target=\"_blank\">Help</a>\n"
                : "";
            string licenseLink = LicenseUrl.Length > 0 ? "" +
                "            <a href=\"" + LicenseUrl + "\" target=\"_blank\">License</a>\n"
                : "";

            if (ProductIcon.Length > 0)
            {
                productHtml = "" +
                    "            <div class=\"product-icon\">\n" +
                    "              <a href=\"" + ProductUrl + "\">\n" +
                    "                " + (await GetLogoHtmlAsync().ConfigureAwait(false)) + "\n" +
                    "              </a>\n" +
                    "            </div>\n";
            }
            if (Logo.Length > 0)
            {
                logoHtml = "" +
                    "            <div class=\"logo\">\n" +
                    "              <a href=\"" + LogoUrl + "\">\n" +
                    "                " + (await GetQrCodeHtmlAsync().ConfigureAwait(false)) + "\n" +
                    "              </a>\n" +
                    "            </div>\n";
            }

            html = BuildHtmlPage(title, subtitle, productHtml, logoHtml, helpLink, licenseLink);
            return html;
        }

        /// <summary>
        /// With AuthFlow 4 the body carries a JWT assertion and skips the ClientId and code checks.
        /// In every other flow ClientId is required, and a first exchange (isRefresh false) also
        /// needs the code in userName. tokenUri is required in all flows.
        /// </summary>
        private async Task AuthorizeAsync(bool isRefresh)
        {
            if (AuthFlow != 4)
            {
                if (IsNullOrEmpty(ClientId))
                    throw new MailException(ClientIdMissingErrorCode, "The ClientId property must be set before calling this method.");
                if (!isRefresh && IsNullOrEmpty(userName))
                    throw new MailException(ErrorParse, "No AuthorizationCode specified.");
            }
            if (IsNullOrEmpty(tokenUri))
                throw new MailException(ErrorFileRead, "The ServerTokenURL property must be set before calling this method.");

            TextBuffer formBody = new TextBuffer();
            if (AuthFlow == 4)
            {
                // jwtMode 1 sends errorMessage as a client assertion together with scope and
                // client_id. jwtMode 0 sends errorMessage as the jwt-bearer grant assertion. In
                // both cases grant_type is left out when a caller-supplied "grant_type" entry
                // exists, so it is never sent twice.
                if (jwtMode == 1)
                {
                    formBody._YzG("scope=");
                    formBody._LGi(Scope);
                    formBody._YzG("&client_id=");
                    formBody._LGi(ClientId);
                    formBody._YzG("&client_assertion_type=");
                    formBody._LGi("urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
                    formBody._YzG("&client_assertion=");
                    formBody._LGi(errorMessage);
                    if (!HasResource("grant_type"))
                        formBody._YzG("&grant_type=client_credentials");
                }
                else if (jwtMode == 0)
                {
                    formBody._YzG("assertion=");
                    formBody._LGi(errorMessage);
                    if (!HasResource("grant_type"))
                    {
                        formBody._YzG("&grant_type=");
                        formBody._LGi("urn:ietf:params:oauth:grant-type:jwt-bearer");
                    }
                }
            }
            else
            {
                // A refresh sends the value in serverAuthUrl as refresh_token. A first exchange
                // sends userName as the code, plus redirect_uri when RedirectUri is non-empty or
                // isPersisted is true.
                if (isRefresh)
                {
                    formBody._YzG("refresh_token=");
                    formBody._LGi(serverAuthUrl);
                }
                else
                {
                    formBody._YzG("code=");
                    formBody._LGi(userName);
                    if (RedirectUri.Length > 0 || isPersisted)
                    {
                        formBody._YzG("&redirect_uri=");
                        formBody._LGi(RedirectUri);
                    }
                }

                // With pollAttempts 1 the client id and secret go into the connection credentials
                // with scheme 0 instead of the body. Any other value puts them in the form fields.
                if (pollAttempts == 1)
                {
                    SetAuthScheme(0);
                    SetUsername(ClientId);
                    SetPassword(clientSecret);
                }
                else
                {
                    formBody._YzG("&client_id=");
                    formBody._LGi(ClientId);
                    if (!IsNullOrEmpty(clientSecret))
                    {
                        formBody._YzG("&client_secret=");
                        formBody._LGi(clientSecret);
                    }
                    else if (jwtMode == 1 && !StringUtil._Hch(privateKey))
                    {
                        string assertion = "";
                        try
                        {
                            assertion = BuildJwt();
                        }
                        catch (Exception)
                        {
                        }
                        if (assertion.Length > 0)
                        {
                            errorMessage = assertion;
                            formBody._YzG("&client_assertion_type=");
                            formBody._LGi("urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
                            formBody._YzG("&client_assertion=");
                            formBody._LGi(assertion);
                        }
                    }
                }

                // code_verifier goes only on the first code exchange, when ConsentMode is 0 and
                // PkceMethod is non-zero; refreshes never carry it.
                if (!isRefresh && ConsentMode == 0 && PkceMethod != 0)
                {
                    formBody._YzG("&code_verifier=");
                    formBody._LGi(CodeVerifier);
                }
                if (!HasResource("grant_type"))
                    formBody._YzG("&grant_type=" + (isRefresh ? "refresh_token" : "authorization_code"));
            }

            // When cacheKey and tokenIssuer are both set and the resource value is empty,
            // OfficeDiscoveryBaseUrl is filled in before the extra parameters are appended.
            if (!IsNullOrEmpty(cacheKey) && !IsNullOrEmpty(tokenIssuer) && IsNullOrEmpty(GetResourceValue()))
                SetResourceValue(OfficeDiscoveryBaseUrl);

            // queryParameters and resourceValues are paired by index: name i from one list and
            // value i from the other become "&name=value".
            for (int i = 0; i < queryParameters._4F(); i++)
            {
                formBody._YzG("&");
                formBody._YzG(queryParameters._XwH(i));
                formBody._YzG("=");
                formBody._LGi(resourceValues._XwH(i));
            }

            await SendTokenRequestAsync(tokenUri, formBody._3aF(), true).ConfigureAwait(false);

            // The follow-up FetchServicesAsync runs only after a first exchange that left
            // authorizationCode set, with cacheKey and tokenIssuer present.
            if (!isRefresh && !IsNullOrEmpty(authorizationCode) && !IsNullOrEmpty(cacheKey) && !IsNullOrEmpty(tokenIssuer))
                await FetchServicesAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Each part checks the body length before adding "&amp;", because grant_type may be
        /// skipped and the body may start with scope or an extra parameter.
        /// </summary>
        private async Task RequestDeviceCodeAsync()
        {
            TextBuffer formBody = new TextBuffer();
            if (!HasResource("grant_type"))
                formBody._YzG("grant_type=client_credentials");

            if (Scope.Length > 0)
            {
                if (formBody._0gC() > 0)
                    formBody._YzG("&");
                formBody._YzG("scope=");
                formBody._LGi(Scope);
            }

            for (int i = 0; i < queryParameters._4F(); i++)
            {
                if (formBody._0gC() > 0)
                    formBody._YzG("&");
                formBody._YzG(queryParameters._XwH(i));
                formBody._YzG("=");
                formBody._LGi(resourceValues._XwH(i));
            }

            try
            {
                if (isTlsEnabled)
                {
                    formBody._YzG("&client_id=");
                    formBody._LGi(ClientId);
                    if (!IsNullOrEmpty(clientSecret))
                    {
                        formBody._YzG("&client_secret=");
                        formBody._LGi(clientSecret);
                    }

                }
                else
                {
                    SetUsername(ClientId);
                    SetPassword(clientSecret);
                }

                await SendTokenRequestAsync(tokenUri, formBody._3aF(), true).ConfigureAwait(false);
            }
            finally
            {
                SetUsername("");
                SetPassword("");
            }
        }

        protected async Task InitiateDeviceGrant()
        {
            //don't need to call this if you've already done it 
            if (IsNullOrEmpty(authorizationCode))
            {
                // An empty userName stores the result of GetSecretAsync in stateToken and then
                // throws. The caller therefore gets stateToken set along with the error.
                if (IsNullOrEmpty(userName))
                {
                    stateToken = await GetSecretAsync().ConfigureAwait(false);
                    throw new MailException(ErrorParse, "DeviceUserCode must be set before calling this method.");
                }
                await RequestDeviceCodeAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Wraps DelayAsync so the cleanup step in the finally block runs even when the delay
        /// throws.
        /// </summary>
        private async Task DelayWithReleaseAsync(int attempt)
        {
            try
            {
                await DelayAsync(attempt).ConfigureAwait(false);
            }
            finally
            {
                // The finally block still runs when the delay throws. Only then, on thread _6v, if
                // tokenRequest._9Ae() is false, tokenRequest._telriRa() is awaited.
                if (ReferenceEquals(NetworkHelpers.GetCurrentThread(), _6v) && !tokenRequest._9Ae())
                    await tokenRequest._telriRa().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Event sink for a process's redirected output. Lines that are null or empty are skipped,
        /// and every other line is appended with a newline. buffer must be assigned before the
        /// handler is attached, or the first line throws.
        /// </summary>
        private sealed class ErrorOutputCollector
        {
            public StringBuilder buffer;

            internal void OnDataReceived(object sender, DataReceivedEventArgs e)
            {
                if (!string.IsNullOrEmpty(e.Data))
                {
                    this.buffer.Append(e.Data + Environment.NewLine);
                }
            }
        }
    }
}
