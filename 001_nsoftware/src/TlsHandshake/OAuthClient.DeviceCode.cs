/*
 * Runs an OAuth device-code exchange and an Office 365 service lookup over the inherited HTTP
 * connection. RequestDeviceCodeAsync posts the client id and scope to ServerAuthUrl, then keeps
 * the returned device_code in userName and the interval in maxRetries. PollDeviceTokenAsync needs
 * that device code, so it must come second; it reposts to tokenUri until the server stops
 * answering authorization_pending. Both calls go through SendTokenRequestAsync, which parses the
 * JSON reply into Parameters and stores the token fields. DiscoverOffice365ServiceAsync sends a
 * bearer request to the discovery URL and then calls AuthorizeAsync with the matched resource.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
#pragma warning disable 1591
#pragma warning disable 1998

namespace TlsHandshake {
  internal partial class OAuthClient : HttpConnection {

    internal async Task PollDeviceTokenAsync() {
      if (IsNullOrEmpty(ClientId)) {
        throw new MailException(ClientIdMissingErrorCode, "The ClientId property must be set before calling this method.");
      }
      if (IsNullOrEmpty(tokenUri)) {
        throw new MailException(ErrorFileRead, "The ServerTokenURL property must be set before calling this method.");
      }
      // userName holds the device_code stored by RequestDeviceCodeAsync, so this check fails if
      // that call has not succeeded first.
      if (IsNullOrEmpty(userName)) {
        throw new MailException(ErrorParse, "No AuthorizationCode specified. Call GetAuthorizationURL first to populate AuthorizationCode automatically.");
      }

      // The form body is built once and resent unchanged on each poll; only grant_type is appended
      // without URL encoding.
      TextBuffer formBody = new TextBuffer();
      formBody.Append("code=");
      formBody.AppendUrlEncoded(userName);
      formBody.Append("&client_id=");
      formBody.AppendUrlEncoded(ClientId);
      if (!IsNullOrEmpty(clientSecret)) {
        formBody.Append("&client_secret=");
        formBody.AppendUrlEncoded(clientSecret);
      }
      formBody.Append("&grant_type=");
      formBody.Append(deviceGrantType);

      // Seeding error with the pending value lets the loop run at least once. If pollIntervalMs is
      // already zero or less, the loop is skipped and the method throws with this value.
      string error = "authorization_pending";
      // The loop ends on completion, on an exhausted budget, on a stored authorizationCode, or on
      // any error other than authorization_pending.
      while (!isCompleted && pollIntervalMs > 0 && IsNullOrEmpty(authorizationCode) && EqualsIgnoreCase(error, "authorization_pending")) {
        await WaitAsync(maxRetries).ConfigureAwait(false);
        // The budget shrinks by the same amount passed to WaitAsync. For example, a budget of 900
        // with a step of 5 allows at most 180 polls.
        pollIntervalMs = pollIntervalMs - maxRetries;
        // With reportErrors false, error replies do not throw here; the loop reads the error field
        // itself on the next line.
        await SendTokenRequestAsync(tokenUri, formBody.GetValue(), false).ConfigureAwait(false);
        error = GetExtraParameterValue("error");
      }

      // This also throws when the budget runs out while the server still reports
      // authorization_pending.
      if (!IsNullOrEmpty(error)) {
        throw new MailException(ErrorAuthFailed, "Error: " + error);
      }
    }

    internal async Task RequestDeviceCodeAsync() {
      if (IsNullOrEmpty(ClientId)) {
        throw new MailException(ClientIdMissingErrorCode, "The ClientId property must be set before calling this method.");
      }
      if (IsNullOrEmpty(ServerAuthUrl)) {
        throw new MailException(ErrorInvalidGrant, "The ServerAuthURL property must be set before calling this method.");
      }

      TextBuffer formBody = new TextBuffer();
      formBody.Append("client_id=");
      formBody.AppendUrlEncoded(ClientId);
      if (!IsNullOrEmpty(Scope)) {
        formBody.Append("&scope=");
        formBody.AppendUrlEncoded(Scope);
      }

      await SendTokenRequestAsync(ServerAuthUrl, formBody.GetValue(), true).ConfigureAwait(false);

      userName = GetExtraParameterValue("device_code");
      // expires_in goes through ApplyPollInterval, and interval replaces the step that
      // PollDeviceTokenAsync waits and subtracts. When interval is absent, the existing step is
      // kept.
      ApplyPollInterval(GetExtraParameterValue("expires_in"));
      string interval = GetExtraParameterValue("interval");
      if (!IsNullOrEmpty(interval)) {
        maxRetries = ParseInt(interval);
      }
    }

    internal async Task DiscoverOffice365ServiceAsync() {
      MailException exception = null;
      // The current header is saved so the finally block can restore it, whether or not the
      // discovery call fails.
      string previousHeader = GetAuthorizationHeader();
      string resourceId = null;

      try {
        try {
          await ReceiveAsync().ConfigureAwait(false);
          SetAuthorization("Bearer " + StringUtil.Transform(3, authorizationCode));
          NavigateTo(OfficeDiscoveryServicesUrl);
          await RespondToChallengeAsync(1).ConfigureAwait(false);
        } catch (MailException ex) {
          // The failure is deferred so that an error body returned with it can still be read. It
          // is rethrown at once only when the body is empty.
          exception = ex;
        }
      } finally {
        SetAuthorization(previousHeader);
      }

      string response = responseDecoder.GetString(GetRequestBody());
      if (exception != null && IsNullOrEmpty(response)) {
        throw exception;
      }
      response = response.Trim();
      if (!response.StartsWith("{", StringComparison.Ordinal)) {
        throw new MailException(ErrorAuthFailed, "Unexpected response: " + response);
      }

      pathReader.Reset();
      pathReader.SetBuildDom(true);
      pathReader.SetCacheValues(true);
      await pathReader.ParseAsync(response).ConfigureAwait(false);

      string valuePath = "/json/value";
      if (pathReader.HasPath(valuePath)) {
        pathReader.SetPath(valuePath);
        int count = pathReader.GetChildCount();
        // JSON array children are addressed with 1-based indices, and the first entry whose
        // capability and serviceApiVersion both match wins.
        for (int i = 1; i <= count; i++) {
          pathReader.SetPath(valuePath + "/[" + i.ToString() + "]");
          string capability = ResolvePath("capability");
          string apiVersion = ResolvePath("serviceApiVersion");
          if (StringUtil.Matches(capability, cacheKey) && StringUtil.Matches(apiVersion, tokenIssuer)) {
            tokenAudience = ResolvePath("serviceEndpointUri");
            resourceId = ResolvePath("serviceResourceId");
            break;
          }
        }
      }

      // A deferred transport error is still raised even when a matching entry was found in the
      // body.
      if (exception != null) {
        throw exception;
      }
      if (IsNullOrEmpty(resourceId)) {
        throw new MailException(ErrorSignature, "An Office 365 service matching the specified capability and API version could not be found.");
      }

      SetResourceValue(resourceId);
      await AuthorizeAsync(true).ConfigureAwait(false);
    }

    internal async Task SendTokenRequestAsync(string url, string formBody, bool reportErrors) {
      MailException exception = null;
      try {
        SetBody(StringUtil.GetBytes(formBody));
        SetUserAgent("application/x-www-form-urlencoded");
        NavigateTo(url);
        await RespondToChallengeAsync(2).ConfigureAwait(false);
      } catch (MailException ex) {
        exception = ex;
      }

      // Error responses usually carry a JSON body, so the body is read even after a caught
      // exception.
      string response = responseDecoder.GetString(GetRequestBody());
      if (exception != null && IsNullOrEmpty(response)) {
        throw exception;
      }
      Parameters.Clear();
      response = response.Trim();
      if (!response.StartsWith("{", StringComparison.Ordinal)) {
        throw new MailException(ErrorAuthFailed, "Unexpected response: " + response);
      }

      pathReader.Reset();
      pathReader.SetBuildDom(true);
      pathReader.SetCacheValues(true);
      await pathReader.ParseAsync(response).ConfigureAwait(false);

      pathReader.SetPath("/");
      // Each top-level JSON member becomes one entry in Parameters. Parameters was cleared above,
      // so earlier responses leave no stale values.
      for (PathNode node = pathReader.CurrentNode.GetFirstChild(); node != null; node = node.GetNextSibling()) {
        Parameters.Add(new ConnectionSettings(node.GetName7(), node.GetRawName(), false));
      }

      for (int index = 0; index < Parameters.Count; index++) {
        ConnectionSettings parameter = (ConnectionSettings)Parameters[index];
        if (parameter.GetRememberMe()) {
          continue;
        }
        string name = parameter.GetName3().ToLower(CultureInfo.InvariantCulture);
        if (name.Equals("access_token")) {
          SetAuthorizationCode(parameter.GetSecret());
          // A token with three dot-separated parts is treated as a JWT, and its middle part is
          // decoded. Any other token is stored but not decoded.
          string[] parts = StringUtil.Split(authorizationCode, ".");
          if (parts.Length != 3 || !StringUtil.IsBase64(StringUtil.EncodeLabel(parts[1]))) {
            continue;
          }
          // Restores the base64 padding that base64url drops. For example, a 10-character payload
          // (10 mod 4 = 2) gets "==" and becomes 12.
          if (parts[1].Length % 4 == 2) {
            parts[1] += "==";
          } else if (parts[1].Length % 4 == 3) {
            parts[1] += "=";
          }
          try {
            redirectUri = StringUtil.GetString(StringUtil.FromBase64(parts[1].Replace('-', '+').Replace('_', '/')));
          } catch (Exception) {
            continue;
          }
          responsePathReader.Reset();
          responsePathReader.SetBuildDom(true);
          responsePathReader.SetCacheValues(true);
          await responsePathReader.ParseAsync(redirectUri).ConfigureAwait(false);
        } else if (name.Equals("refresh_token")) {
          SetServerAuthUrl(parameter.GetSecret());
        } else if (name.Equals("token_type")) {
          SetTokenType(parameter.GetSecret());
        } else if (name.Equals("expires_in")) {
          ApplyPollInterval(parameter.GetSecret());
        }
      }

      // Callers that poll pass false, so this block runs only for calls that want server errors
      // raised. A deferred exception is dropped when reportErrors is false and a body was
      // received.
      if (reportErrors) {
        string error = GetExtraParameterValue("error");
        if (!IsNullOrEmpty(error)) {
          string message = "Error: " + error;
          string description = GetExtraParameterValue("error_description");
          if (!IsNullOrEmpty(description)) {
            message = message + ", description: " + description;
          }
          throw new MailException(ErrorAuthFailed, message);
        }
        if (exception != null) {
          throw exception;
        }
      }
    }

    internal async Task SetParameterAsync(string name, string value) {
      // Names are lowercased before lookup, so keys that differ only in case update the same
      // entry.
      name = name.ToLower(CultureInfo.InvariantCulture);
      int index = FindExtraParameterIndex(name, true);
      // An existing entry keeps its position and gets the new value; otherwise a new entry is
      // appended.
      if (index >= 0) {
        ((ConnectionSettings)Parameters[index]).SetSecret(value);
      } else {
        Parameters.Add(new ConnectionSettings(name, value));
      }
    }
  }
}
#pragma warning restore 1998
#pragma warning restore 1591
