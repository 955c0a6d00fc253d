/*
 * Builds OAuth token-endpoint requests as URL-encoded form bodies and posts them with
 * PostFormAsync, covering client credentials, authorization code or refresh, JWT assertions,
 * device-code polling and a service-discovery step after a grant. Each body is assembled in a
 * BodyBuilder: parameter names and fixed literals are appended raw, and values go through
 * AppendEncoded. The methods share the class's state. RequestDeviceCodeAsync fills
 * AuthorizationCode, the expiry and PollInterval, which PollDeviceTokenAsync then reads. It also
 * assembles the optional header and footer fragments of the product page.
 */
using System;
using System.Threading.Tasks;

namespace FtpClient {
  internal partial class OAuthClient : HttpConnection {

    /// <summary>
    /// Each fragment stays an empty string when its URL or source is empty, so BuildPageHtml gets
    /// no markup for it. The icon and logo are only fetched and awaited when their source is set.
    /// </summary>
    internal async Task<string> BuildProductHtmlAsync(string productName, string productVersion) {
      string productIconHtml = "";
      string logoHtml = "";
      string helpHtml = HelpUrl.Length > 0 ? "            <a href=\"" + HelpUrl + "\" target=\"_blank\">Help</a>\n" : "";
      string licenseHtml = LicenseUrl.Length > 0 ? "            <a href=\"" + LicenseUrl + "\" target=\"_blank\">License</a>\n" : "";
      if (ProductIconSource.Length > 0) {
        productIconHtml = "            <div class=\"product-icon\">\n              <a href=\"" + ProductIconHref + "\">\n                " + await GetProductIconAsync() + "\n              </a>\n            </div>\n";
      }
      if (LogoSource.Length > 0) {
        logoHtml = "            <div class=\"logo\">\n              <a href=\"" + LogoHref + "\">\n                " + await GetLogoAsync() + "\n              </a>\n            </div>\n";
      }
      return BuildPageHtml(productName, productVersion, productIconHtml, logoHtml, helpHtml, licenseHtml);
    }

    internal async Task PostClientCredentialsAsync() {
      BodyBuilder body = new BodyBuilder();
      // grant_type is added here only when it was not supplied as an extra parameter, so the key
      // is not sent twice.
      if (!HasParameter("grant_type")) {
        body.Append("grant_type=client_credentials");
      }
      if (Scope.Length > 0) {
        // The separator is written only when something precedes it, so the body does not start
        // with '&' when grant_type was skipped.
        if (body.GetLength() > 0) {
          body.Append("&");
        }
        body.Append("scope=");
        body.AppendEncoded(Scope);
      }
      // Names and values are read at the same index, so ExtraParamValues must hold an item for
      // each index of ExtraParamNames.
      for (int i = 0; i < ExtraParamNames.GetCount(); i++) {
        if (body.GetLength() > 0) {
          body.Append("&");
        }
        body.Append(ExtraParamNames.GetItem(i));
        body.Append("=");
        body.AppendEncoded(ExtraParamValues.GetItem(i));
      }
      // The finally block resets the client id and secret to empty strings, even when
      // PostFormAsync throws.
      try {
        if (SendCredentialsInBody) {
          body.Append("&client_id=");
          body.AppendEncoded(ClientId);
          // An empty secret is left out of the body, and only client_id is sent.
          if (!IsEmpty(ClientSecret)) {
            body.Append("&client_secret=");
            body.AppendEncoded(ClientSecret);
          }
        } else {
          SetClientId(ClientId);
          SetClientSecret(ClientSecret);
        }
        await PostFormAsync(TokenUrl, body.GetText(), true);
      } finally {
        SetClientId("");
        SetClientSecret("");
      }
    }

    internal async Task FetchAuthorizationCodeAsync() {
      // The method returns at once when DeviceCode is already set. With no AuthorizationCode, it
      // fetches a device user code into DeviceUserCode and then throws ErrNoAuthorizationCode, and
      // that value stays set after the exception.
      if (!IsEmpty(DeviceCode)) {
        return;
      }
      if (IsEmpty(AuthorizationCode)) {
        DeviceUserCode = await GetDeviceCodeAsync();
        throw new OAuthException(ErrNoAuthorizationCode, "DeviceUserCode must be set before calling this method.");
      }
      await SendAuthorizationAsync();
    }

    internal async Task RunServiceAsync(int serviceIndex) {
      try {
        await ProcessServiceAsync(serviceIndex);
      } finally {
        // Pending events are flushed in finally, so they go out even when ProcessServiceAsync
        // fails, but only when the current context is OwnerContext.
        if (ReferenceEquals(ArrayUtil.GetCurrent(), OwnerContext) && !PendingEvents.IsEmpty()) {
          await PendingEvents.FlushAsync();
        }
      }
    }

    internal async Task RequestTokenAsync(bool isRefresh) {
      // GrantType 4 authenticates by assertion, so it skips the ClientId and code checks. A
      // refresh skips only the code check, because it sends RefreshToken instead.
      if (GrantType != 4) {
        if (IsEmpty(ClientId)) {
          throw new OAuthException(ErrNoClientId, "The ClientId property must be set before calling this method.");
        }
        if (!isRefresh && IsEmpty(AuthorizationCode)) {
          throw new OAuthException(ErrNoAuthorizationCode, "No AuthorizationCode specified.");
        }
      }
      if (IsEmpty(TokenUrl)) {
        throw new OAuthException(ErrNoTokenUrl, "The ServerTokenURL property must be set before calling this method.");
      }
      BodyBuilder body = new BodyBuilder();
      if (GrantType == 4) {
        // AssertionType 1 sends a client assertion under client_credentials. AssertionType 0 sends
        // the assertion itself as a JWT bearer grant.
        if (AssertionType == 1) {
          body.Append("scope=");
          body.AppendEncoded(Scope);
          body.Append("&client_id=");
          body.AppendEncoded(ClientId);
          body.Append("&client_assertion_type=");
          body.AppendEncoded("urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
          body.Append("&client_assertion=");
          body.AppendEncoded(ClientAssertion);
          if (!HasParameter("grant_type")) {
            body.Append("&grant_type=client_credentials");
          }
        } else if (AssertionType == 0) {
          body.Append("assertion=");
          body.AppendEncoded(ClientAssertion);
          if (!HasParameter("grant_type")) {
            body.Append("&grant_type=");
            body.AppendEncoded("urn:ietf:params:oauth:grant-type:jwt-bearer");
          }
        }
      } else {
        if (isRefresh) {
          body.Append("refresh_token=");
          body.AppendEncoded(RefreshToken);
        } else {
          body.Append("code=");
          body.AppendEncoded(AuthorizationCode);
          // UseDefaultRedirect forces redirect_uri into the body even when RedirectUri is empty,
          // in which case it is sent with an empty value.
          if (RedirectUri.Length > 0 || UseDefaultRedirect) {
            body.Append("&redirect_uri=");
            body.AppendEncoded(RedirectUri);
          }
        }
        // When AuthMethod is 1, the credentials go through the setters instead of the body, after
        // ResetAuthMethod(0).
        if (AuthMethod == 1) {
          ResetAuthMethod(0);
          SetClientId(ClientId);
          SetClientSecret(ClientSecret);
        } else {
          body.Append("&client_id=");
          body.AppendEncoded(ClientId);
          if (!IsEmpty(ClientSecret)) {
            body.Append("&client_secret=");
            body.AppendEncoded(ClientSecret);
          } else if (AssertionType == 1 && !StringUtil.IsBlank(CertificateThumbprint)) {
            string assertion = "";
            try {
              assertion = CreateAssertion();
            } catch (Exception) {
            }
            if (assertion.Length > 0) {
              ClientAssertion = assertion;
              body.Append("&client_assertion_type=");
              body.AppendEncoded("urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
              body.Append("&client_assertion=");
              body.AppendEncoded(assertion);
            }
          }
        }
        // code_verifier is added only when exchanging a code, with PkceEnabled nonzero and
        // PkceMethod 0.
        if (!isRefresh && PkceMethod == 0 && PkceEnabled != 0) {
          body.Append("&code_verifier=");
          body.AppendEncoded(CodeVerifier);
        }
        if (!HasParameter("grant_type")) {
          body.Append("&grant_type=" + (isRefresh ? "refresh_token" : "authorization_code"));
        }
      }
      // The default resource is set before posting when a service capability and API version are
      // configured and no cached token exists.
      if (!IsEmpty(ServiceCapability) && !IsEmpty(ServiceApiVersion) && IsEmpty(GetCachedToken())) {
        SetServiceResource(DefaultResourceName);
      }
      // Each extra parameter gets a leading '&', which assumes the body already holds at least one
      // field.
      for (int i = 0; i < ExtraParamNames.GetCount(); i++) {
        body.Append("&");
        body.Append(ExtraParamNames.GetItem(i));
        body.Append("=");
        body.AppendEncoded(ExtraParamValues.GetItem(i));
      }
      await PostFormAsync(TokenUrl, body.GetText(), true);
      // Service resolution follows only a code grant after which DeviceCode is non-empty and the
      // capability and version are set.
      if (!isRefresh && !IsEmpty(DeviceCode) && !IsEmpty(ServiceCapability) && !IsEmpty(ServiceApiVersion)) {
        await ResolveServiceAsync();
      }
    }

    internal async Task PollDeviceTokenAsync() {
      if (IsEmpty(ClientId)) {
        throw new OAuthException(ErrNoClientId, "The ClientId property must be set before calling this method.");
      }
      if (IsEmpty(TokenUrl)) {
        throw new OAuthException(ErrNoTokenUrl, "The ServerTokenURL property must be set before calling this method.");
      }
      if (IsEmpty(AuthorizationCode)) {
        throw new OAuthException(ErrNoAuthorizationCode, "No AuthorizationCode specified. Call GetAuthorizationURL first to populate AuthorizationCode automatically.");
      }
      // The form is built once and re-posted unchanged on every poll.
      BodyBuilder form = new BodyBuilder();
      form.Append("code=");
      form.AppendEncoded(AuthorizationCode);
      form.Append("&client_id=");
      form.AppendEncoded(ClientId);
      if (!IsEmpty(ClientSecret)) {
        form.Append("&client_secret=");
        form.AppendEncoded(ClientSecret);
      }
      form.Append("&grant_type=");
      form.Append(GrantTypeName);
      string error = "authorization_pending";
      // Each pass waits first and then subtracts the interval. For example, RemainingSeconds 15
      // with PollInterval 5 allows at most three posts (15→10→5→0). The loop ends early once
      // DeviceCode fills or the error changes, and it does not run at all when IgnoreExpiry is
      // true.
      while (!IgnoreExpiry && RemainingSeconds > 0 && IsEmpty(DeviceCode) && AreEqual(error, "authorization_pending")) {
        await DelayAsync(PollInterval);
        RemainingSeconds = RemainingSeconds - PollInterval;
        await PostFormAsync(TokenUrl, form.GetText(), false);
        error = GetJsonValue("error");
      }
      // Any non-empty error throws, including authorization_pending still set when time runs out
      // or when the loop never ran.
      if (!IsEmpty(error)) {
        throw new OAuthException(ErrServerResponse, "Error: " + error);
      }
    }

    internal async Task RequestDeviceCodeAsync() {
      if (IsEmpty(ClientId)) {
        throw new OAuthException(ErrNoClientId, "The ClientId property must be set before calling this method.");
      }
      if (IsEmpty(ServerAuthUrl)) {
        throw new OAuthException(ErrNoAuthUrl, "The ServerAuthURL property must be set before calling this method.");
      }
      BodyBuilder body = new BodyBuilder();
      body.Append("client_id=");
      body.AppendEncoded(ClientId);
      if (!IsEmpty(Scope)) {
        body.Append("&scope=");
        body.AppendEncoded(Scope);
      }
      await PostFormAsync(ServerAuthUrl, body.GetText(), true);
      // device_code is stored in AuthorizationCode, which PollDeviceTokenAsync later sends as
      // code. PollInterval changes only when the response includes an interval.
      AuthorizationCode = GetJsonValue("device_code");
      SetExpiry(GetJsonValue("expires_in"));
      string interval = GetJsonValue("interval");
      if (!IsEmpty(interval)) {
        PollInterval = ParseInterval(interval);
      }
    }

    internal async Task DiscoverServiceAsync() {
      OAuthException caughtException = null;
      // The value created here is restored as the authorization in finally, whether the request
      // succeeded or threw.
      string authHeader = CreateCorrelationId();
      string resourceId = null;
      try {
        try {
          await GetAccessTokenAsync();
          SetAuthorization("Bearer " + StringUtil.Substring(3, DeviceCode));
          SendRequest(ResourceName);
          await WaitSecondsAsync(1);
        } catch (OAuthException ex) {
          caughtException = ex;
        }
      } finally {
        SetAuthorization(authHeader);
      }
      string response = Serializer.Decode(GetResponseText());
      // A token failure is rethrown at once only when there is no response text. Otherwise the
      // response is parsed first, and the failure is rethrown after the search.
      if (caughtException != null && IsEmpty(response)) {
        throw caughtException;
      }
      response = response.Trim();
      if (!response.StartsWith("{", StringComparison.Ordinal)) {
        throw new OAuthException(ErrServerResponse, "Unexpected response: " + response);
      }
      JsonParser.Reset();
      JsonParser.SetBuildTree(true);
      JsonParser.SetKeepValues(true);
      await JsonParser.ParseAsync(response);
      // Array items are addressed 1-based, for example "/json/value/[1]". The first item whose
      // capability and API version match case-insensitively wins.
      string valuePath = "/json/value";
      if (JsonParser.HasPath(valuePath)) {
        JsonParser.SelectPath(valuePath);
        int count = JsonParser.GetChildCount();
        for (int i = 1; i <= count; i++) {
          string itemPath = valuePath + "/[" + i.ToString() + "]";
          JsonParser.SelectPath(itemPath);
          string capability = GetJsonChild("capability");
          string apiVersion = GetJsonChild("serviceApiVersion");
          if (StringUtil.EqualsIgnoreCase(capability, ServiceCapability) && StringUtil.EqualsIgnoreCase(apiVersion, ServiceApiVersion)) {
            ServiceEndpointUri = GetJsonChild("serviceEndpointUri");
            resourceId = GetJsonChild("serviceResourceId");
            break;
          }
        }
      }
      if (caughtException != null) {
        throw caughtException;
      }
      // When no item matched, the method throws ErrServiceNotFound. On a match it sets the
      // resource and then refreshes.
      if (IsEmpty(resourceId)) {
        throw new OAuthException(ErrServiceNotFound, "An Office 365 service matching the specified capability and API version could not be found.");
      }
      SetServiceResource(resourceId);
      await RefreshServiceAsync(true);
    }
  }
}
