/*
 * Handles the proxy-authorization and response-header side of an HTTP exchange, and steps through
 * reading a response body. SetProxyAuthorizationAsync builds proxySettings.AuthorizationHeader for
 * the scheme id from proxySettings.GetAuthScheme(). It relies on challenge strings that
 * ProcessResponseHeaderAsync stores in proxyPassword and proxyUser. ProcessResponseHeaderAsync
 * also records status, content length, transfer encoding and content type, and passes cookies on.
 * It sets chunkIndex and contentLength, which ReadChunkedBodyAsync then uses as a small state
 * machine to choose how much body to read next.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace TlsHandshake
{
  internal partial class HttpConnection : TransferSession
  {
    // Async Methods

    internal async Task SetProxyAuthorizationAsync()
    {
      // When useNagle is false, the header is left exactly as it was.
      if (!useNagle)
        return;

      string scheme = "";

      // Each handled case clears the header first, so a header from an earlier request never
      // survives. Scheme ids not listed here leave the header untouched.
      switch (proxySettings.GetAuthScheme())
      {
        case 0:
          proxySettings.AuthorizationHeader = "";
          if ((proxySettings.GetUser().Length != 0)
               || (proxySettings.GetPassword().Length != 0))
          {
            scheme = proxySettings.GetAuthSchemeName();
            await LogInfoAsync("Proxy AuthScheme: " + scheme, InfoSection).ConfigureAwait(false);
            // For user "u" and password "p", the encoded text is built from "u:p".
            proxySettings.AuthorizationHeader = "Basic " + StringUtil.Encode(1, proxySettings.GetUser() + ":" + proxySettings.GetPassword());
          }
          break;

        case 1:
          proxySettings.AuthorizationHeader = "";
          // Besides credentials, this needs proxyPassword to be non-empty, which happens only
          // after a proxy-authenticate digest challenge has been stored and parsed into
          // responseHeaderMap.
          if (((proxySettings.GetUser().Length != 0)
               || (proxySettings.GetPassword().Length != 0))
               && proxyPassword.Length > 0)
          {
            scheme = proxySettings.GetAuthSchemeName();
            await LogInfoAsync("Proxy AuthScheme: " + scheme, InfoSection).ConfigureAwait(false);

            responseHeaderMap.SetCredentials(proxySettings.GetUser(), proxySettings.GetPassword());
            // Prepare runs after SetCredentials, so GetAuthorization uses the current credentials,
            // path, host and body.
            responseHeaderMap.Prepare(targetPath, GetHost(), GetBody());

            proxySettings.AuthorizationHeader = responseHeaderMap.GetAuthorization();
          }
          break;

        case 4:
          proxySettings.AuthorizationHeader = "";
          // Builds the token either when there is no challenge yet (hasAuthorization with an empty
          // authChallenge) or when a proxy challenge has been received.
          if ((hasAuthorization && authChallenge.Length == 0) || proxyPassword.Length != 0)
          {
            scheme = proxySettings.GetAuthSchemeName();
            await LogInfoAsync("Proxy AuthScheme: " + scheme, InfoSection).ConfigureAwait(false);

            proxySettings.AuthorizationHeader = authScheme + " " + GenerateNtlmToken(authScheme, proxySettings.GetUser(), proxySettings.GetPassword(), hostName, authChallenge);
            await LogInfoAsync(GetSessionId(), ProxyRequestSection).ConfigureAwait(false);
          }
          break;

        case 5:
          proxySettings.AuthorizationHeader = "";
          if (hasAuthorization || proxyPassword.Length != 0)
          {
            scheme = proxySettings.GetAuthSchemeName();
            await LogInfoAsync("Proxy AuthScheme: " + scheme, InfoSection).ConfigureAwait(false);

            string spn = proxySettings.GetSpn();
            // When no SPN is configured, a hostName of "h" gives the SPN "HTTP/h".
            if (StringUtil.IsNullOrEmpty(spn)) spn = "HTTP/" + hostName;
            proxySettings.AuthorizationHeader = "Negotiate " + GenerateNtlmToken("Negotiate", proxySettings.GetUser(), proxySettings.GetPassword(), spn, authChallenge);
            await LogInfoAsync(GetSessionId(), ProxyRequestSection).ConfigureAwait(false);
          }
          break;
      }

      // scheme is set only inside a branch that built a header, so these logs appear only when
      // authorization was produced. Secrets pass through MaskCredentials.
      if (!StringUtil.IsNullOrEmpty(scheme))
      {
        await LogInfoAsync("Proxy Authorization: " + MaskCredentials(proxySettings.AuthorizationHeader), InfoSection).ConfigureAwait(false);
        await LogInfoAsync("Authenticating to Proxy: Server '" + proxySettings.GetServer()
          + "' on port " + proxySettings.GetPort().ToString()
          + " with AuthScheme " + scheme
          + ". User:'" + proxySettings.GetUser()
          + "', Password:'" + MaskCredentials(proxySettings.GetPassword()) + "'", InfoSection).ConfigureAwait(false);
      }
    }

    internal async Task ProcessResponseHeaderAsync(string name, string value)
    {
      // Every header goes to AuthenticateAsync first, before the name is lowercased, so it sees
      // the name as received.
      await AuthenticateAsync(name, value).ConfigureAwait(false);

      name = name.ToLower(CultureInfo.InvariantCulture);
      if (name.Equals(":status"))
      {
        // int.Parse throws on a non-numeric status. For "200", ResponseText becomes "HTTP/" +
        // version + " 200 " + the text from StatusText.
        int statusCode = int.Parse(value.Trim());

        string statusText = StatusText.GetText(statusCode);

        ResponseText = "HTTP/" + GetHttpVersion() + " " + value + " " + statusText;

        await ExecuteCommandAsync(GetHttpVersion(),
                statusCode, statusText,
                GetCancellationToken()).ConfigureAwait(false);
      }
      else if (name.StartsWith("location", StringComparison.Ordinal)
        && proxyPort != 0)
      {
        // The value is kept only when proxyPort is non-zero and the stored status starts with "3".
        // A MailException from ParseStatusLine just skips saving it.
        try {
          // if we are redirecting, save the setting
          if (ParseStatusLine(ResponseText).StartsWith("3", StringComparison.Ordinal))      // 300-399
            contentType = value;
        } catch (MailException) {
        }
      }
      else if (name.StartsWith("www-authenticate", StringComparison.Ordinal))
      {
        // Timeout2 == 7 accepts any scheme, and the checks run in the order Basic, Digest, NTLM,
        // Negotiate, so the first match wins. Digest challenges go to
        // requestHeaders.ParseChallenge; the others go to ProcessAuthChallenge.
        string lowerValue = value.ToLower(CultureInfo.InvariantCulture);

        // Check for Basic first. If present, just go with this and ignore
        // anything else that may be available.
        if (((Timeout2 == 7) || (Timeout2 == 0))
             && lowerValue.IndexOf("basic", StringComparison.Ordinal) > -1)
        {
          proxyUser = value;
          ProcessAuthChallenge(proxyUser);
        }
        else if (((Timeout2 == 7) || (Timeout2 == 1))
             && lowerValue.IndexOf("digest", StringComparison.Ordinal) > -1)
        {
          proxyUser = value;
          requestHeaders.ParseChallenge(proxyUser);
        }
        else if (((Timeout2 == 7) || (Timeout2 == 4))
             && lowerValue.IndexOf("ntlm", StringComparison.Ordinal) > -1)
        {
          proxyUser = value;
          ProcessAuthChallenge(proxyUser);
        }
        else if (((Timeout2 == 7) || (Timeout2 == 5))
             && lowerValue.IndexOf("negotiate", StringComparison.Ordinal) > -1)
        {
          proxyUser = value;
          ProcessAuthChallenge(proxyUser);
        }
        else if (isDisposed
            && Timeout2 == 5
            && StringUtil.IsNullOrEmpty(proxyUser)
            && lowerValue.IndexOf("ntlm", StringComparison.Ordinal) > -1)
        {
          // This fallback applies only when Timeout2 is 5 and no challenge was stored yet. It
          // accepts an NTLM challenge and drops a pending Negotiate authorizationValue so it is
          // not reused.
          proxyUser = value;
          if (authorizationValue.ToLower(CultureInfo.InvariantCulture).StartsWith("negotiate", StringComparison.Ordinal))
            authorizationValue = "";
          ProcessAuthChallenge(proxyUser);
        }
      }
      else if (name.StartsWith("proxy-authenticate", StringComparison.Ordinal))
      {
        // An id of 6 accepts any scheme. Id 4 takes NTLM or Negotiate, and id 5 only Negotiate.
        // The stored proxyPassword is what SetProxyAuthorizationAsync later checks.
        int authSchemeId = proxySettings.GetAuthScheme();
        string lowerValue = value.ToLower(CultureInfo.InvariantCulture);

        if ((authSchemeId == 6 || authSchemeId == 0)
            && lowerValue.IndexOf("basic", StringComparison.Ordinal) > -1)
        {
          // Check for Basic first. If present, just go with this and ignore
          // anything else that may be available.
          proxyPassword = value;
          ProcessAuthChallenge(proxyPassword);
        }
        else if ((authSchemeId == 6 || authSchemeId == 1)
            && lowerValue.IndexOf("digest", StringComparison.Ordinal) > -1)
        {
          proxyPassword = value;
          responseHeaderMap.ParseChallenge(proxyPassword);
        }
        else if ((authSchemeId == 6 || authSchemeId == 4)
            && (lowerValue.IndexOf("ntlm", StringComparison.Ordinal) > -1
             || lowerValue.IndexOf("negotiate", StringComparison.Ordinal) > -1))
        {
          proxyPassword = value;
          ProcessAuthChallenge(proxyPassword);
        }
        else if (authSchemeId == 5
            && lowerValue.IndexOf("negotiate", StringComparison.Ordinal) > -1)
        {
          proxyPassword = value;
          ProcessAuthChallenge(proxyPassword);
        }
      }
      else if (useCookies && name.StartsWith("content-encoding", StringComparison.Ordinal))
      {
        // gzip is checked before deflate, so a value naming both selects gzip.
        string encoding = value.ToLower(CultureInfo.InvariantCulture);

        if (encoding.IndexOf("gzip", StringComparison.Ordinal) > -1)
        {
          authState.SetEncoding("gzip");
        }
        else if (encoding.IndexOf("deflate", StringComparison.Ordinal) > -1)
        {
          authState.SetEncoding("deflate");
        }
      }
      else if (name.StartsWith("content-length", StringComparison.Ordinal) &&
                chunkIndex == 0)
      {
        // Only the first content-length is used, and only while chunkIndex is 0. If
        // transfer-encoding arrived earlier, chunkIndex is already 2 and the length is ignored.
        // For "42", contentLength becomes 42 and chunkIndex becomes 1.
        MailException error = null;
        try
        {
          contentLength = ParseLongValue(value.Trim(), 10);
          Segments[1].ContentLength = contentLength;
          chunkIndex = 1;
        }
        catch (MailException ex)
        {
          error = ex;
        }

        if (error != null)
        {
          await ReportErrorAsync(error).ConfigureAwait(false);

          // A MailException while finishing is swallowed, so OnError is still raised with the
          // parse error.
          try
          {
            await FinishWritingAsync(false).ConfigureAwait(false);
          }
          catch (MailException)
          {
          }

          OnError(error);
          error = null;
        }
      }
      else if (name.StartsWith("transfer-encoding", StringComparison.Ordinal))
      {
        // The header is matched after trimming and ignoring case. It overrides chunkIndex 1 set by
        // an earlier content-length.
        if (StringUtil.EqualsNoCase(value.Trim(), "chunked"))
          chunkIndex = 2;
      }
      else if (name.StartsWith("content-type", StringComparison.Ordinal))
      {
        // Parameters are cut off: "text/html; charset=utf-8" stores "text/html".
        int end = value.IndexOf(";", StringComparison.Ordinal);
        if (end == -1)
          end = value.Length;
        requestUri = StringUtil.Substring(value, 0, end);
      }
      else if (name.StartsWith("set-cookie", StringComparison.Ordinal))
      {
        SetCookieHeader cookie = SetCookieHeader.Parse(value);
        if (cookie != null)
          await HandleCommandAsync(cookie).ConfigureAwait(false);
      }
    }

    internal async Task ReadChunkedBodyAsync()
    {
      // chunkIndex 1 reads a content-length body, 3 reads chunk data, and 5 checks the two bytes
      // after a chunk. Other values read nothing here.
      switch (chunkIndex)
      {
        case 3:
          if (contentLength == 0)
          {
            // When a chunk's data is used up, it moves to state 5 and reads exactly two bytes into
            // a fresh readBuffer.
            chunkIndex = 5;
            contentLength = 2;
            readBuffer = new byte[2];
            await ReadBodyAsync(false, 2).ConfigureAwait(false);
          }
          else if (contentLength < GetSendTimeout())
          {
            await ReadBodyAsync(false, contentLength).ConfigureAwait(false);
          }
          break;

        case 1:
          if (contentLength == 0)
          {
            BytesSent = 3;
            await ReadBodyAsync(true, 0).ConfigureAwait(false);
          }
          else if (contentLength < GetSendTimeout())
          {
            await ReadBodyAsync(false, contentLength).ConfigureAwait(false);
          }
          break;

        case 5:
          if (contentLength == 0)
          {
            // If the two bytes differ from ByteArrays.Default, the error is both sent and raised.
            // The state still returns to 2, so reading continues.
            if (!ByteBuffer.ArrayEquals(readBuffer, ByteArrays.Default))
            {
              MailException chunkError = new MailException(ProtocolErrorCode, "Malformed encoding found in chunked-encoding.");
              await SendHeaderAsync(chunkError.GetErrorCode(), chunkError.GetErrorMessage(), GetCancellationToken()).ConfigureAwait(false);
              OnError(chunkError);
            }

            chunkIndex = 2;
            await ReadBodyAsync(true, 0).ConfigureAwait(false);
          }
          else if (contentLength < GetSendTimeout())
          {
            await ReadBodyAsync(false, contentLength).ConfigureAwait(false);
          }
          break;
      }
    }
  }
}
