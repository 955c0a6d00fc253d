/*
 * Answers the HTTP request that reaches the local listener during an OAuth authorization redirect.
 * The query string or form body is parsed into Parameters, and token, code, consent or error
 * values are taken from it according to the mode. A reply is then written back on the connection.
 * When values arrive in a URL fragment, a script page is served first that resends the fragment as
 * a query to the resolver path. Success and failure pages are rendered once and cached, and the
 * smaller methods forward cookie, transfer and status events to errorHandler when it is set.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake
{
  internal partial class OAuthClient : HttpConnection
  {
    private async Task HandleAuthorizationResponseAsync(string ConnectionId, string RequestUrl, string RequestBody)
    {
      // When _6v is set and the caller is on another thread, the request is handed to tokenRequest
      // and validated there, and none of the parsing below runs.
      if (_6v != null && NetworkHelpers.GetCurrentThread() != _6v)
      {
        tokenRequest._pSf(ConnectionId, RequestUrl, RequestBody);
        await ValidateAsync().ConfigureAwait(false);
        return;
      }
      string path = RequestUrl;
      string queryString = "";
      // A non-empty body (form post) wins over the URL query. Otherwise the URL is split at its
      // first "?", so "/cb?code=abc" gives path "/cb" and query "code=abc". A "?" at index 0 fails
      // the separator > 0 test, leaving the whole URL as path and an empty query.
      if (RequestBody.Length > 0)
        queryString = RequestBody;
      else
      {
        int separator = RequestUrl.IndexOf("?", StringComparison.Ordinal);
        if (separator > 0)
        {
          path = StringUtil._Cad(RequestUrl, 0, separator);
          queryString = StringUtil._05G(RequestUrl, separator + 1);
        }
      }
      bool tokenReceived = false;

      StringList pairs = new StringList();
      ReadFormParameters(queryString, "&", pairs);
      // Parameters is cleared on every request so values from an earlier redirect cannot leak into
      // this one.
      Parameters.Clear();
      StringList pair = new StringList();
      for (int i = 0; i < pairs._4F(); i++)
      {
        pair._aeD();
        ReadFormParameters(pairs._XwH(i), "=", pair);
        // Only items that split into exactly two pieces are kept, so a bare name or one with a
        // second "=" is dropped; the value is passed through StringUtil._ueJ before storing.
        if (pair._4F() == 2)
        {
          pair._8bJ(1, StringUtil._ueJ(pair._XwH(1)));
          Parameters.Add(new ConnectionSettings(pair._XwH(0), pair._XwH(1), false));
        }
      }
      // In consent mode 4, success depends only on admin_consent matching "true". The tenant and
      // error fields are stored whatever that outcome is.
      if (ConsentMode == 4)
      {
        for (int i = 0; i < Parameters.Count; i++)
        {
          string name = ((ConnectionSettings)Parameters[i]).GetName3().ToLower(CultureInfo.InvariantCulture);
          string value = ((ConnectionSettings)Parameters[i]).GetSecret();
          if (name.Equals("tenant"))
          {
            deviceEndpoint = value;
          }
          else if (name.Equals("admin_consent"))
          {
            tokenReceived = StringUtil._f4b(value, "true");
            isSecure = tokenReceived;
          }
          else if (name.Equals("error"))
          {
            errorUri = value;
          }
          else if (name.Equals("error_description"))
          {
            errorDescription = value;
          }
        }
      }
      else if (IsStateMatch(1))
      {
        // The first bodiless request to any path other than ResourceResolverFragment gets a page
        // whose script reads everything after "#" and sends it back to the listener as a query.
        // The scheme follows authorizationFlow._mJH(). That second request then reaches this
        // method again and falls through to the parsing below.
        if (RequestBody.Length == 0 && !path.Equals(ResourceResolverFragment))
        {
          string html = "<!DOCTYPE html>\n<html lang=\"en\">\n    <HEAD>\n      <script>\n          window.onload = function(e) {\n              var url = window.location.href\n              var pos = url.indexOf('#')\n              var para = url.substring(pos + 1)\n              var getUrl = '" +
                          (authorizationFlow._mJH() ? "https://" : "http://") + listenHost + ":" + authorizationFlow._hJf() +
                          "/nsoftwareURLFragmentResolver?' + para\n              var http = new(this.XMLHttpRequest || ActiveXObject)('MSXML2.XMLHTTP.3.0');\n              http.open('GET', getUrl, true);\n              http.send(null);\n          }\n      </script>\n    </HEAD>\n    <body><h3 style='color:green;margin:30px'>OAuth Get Authorization Successful!</h3></body>\n</HTML>";
          string body = html;
          // Content-Length counts the characters of the string, which matches the byte count only
          // while the page stays single-byte text.
          string reply = "HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nContent-Type: text/html\r\n";
          reply += "\r\n" + body;
          await authorizationFlow._e1(ConnectionId, StringUtil.EncodeLabel(reply)).ConfigureAwait(false);
          return;
        }
        // Resetting path to "/" makes the resolver request count as the root, so it gets the
        // normal page and ends the flow rather than a 404.
        path = "/";
        for (int i = 0; i < Parameters.Count; i++)
        {
          string name = ((ConnectionSettings)Parameters[i]).GetName3().ToLower(CultureInfo.InvariantCulture);
          string value = ((ConnectionSettings)Parameters[i]).GetSecret();
          if (name.Equals("access_token"))
          {
            SetAuthorizationCode(value);
            tokenReceived = true;
          }
          else if (name.Equals("refresh_token"))
          {
            SetServerAuthUrl(value);
          }
          else if (name.Equals("token_type"))
          {
            SetTokenType(value);
          }
          else if (name.Equals("expires_in"))
          {
            ApplyPollInterval(value);
          }
          else if (name.Equals("code"))
          {
            SetUserName(value);
          }
        }
      }
      else
      {
        // Outside consent and state-match modes, only a "code" parameter counts. The match ignores
        // case, and the break keeps the first one.
        for (int i = 0; i < Parameters.Count; i++)
        {
          if (EqualsIgnoreCase(((ConnectionSettings)Parameters[i]).GetName3(), "code"))
          {
            userName = ((ConnectionSettings)Parameters[i]).GetSecret();
            tokenReceived = true;
            break;
          }
        }
      }

      bool isSubPath = false;
      // Any path other than "/" is a sub path: it is answered with 404 and the listener is not
      // stopped.
      if (path != null && !path.Equals("/"))
        isSubPath = true;

      // Both pages are rendered lazily on first use and reused for later requests while the cached
      // strings stay non-empty.
      if (CachedToken.Length == 0)
      {
        string page = await RenderPageAsync(successTitle, successMessage).ConfigureAwait(false);
        CachedToken = page;
      }
      if (CachedRefreshToken.Length == 0)
      {
        string page = await RenderPageAsync(failureTitle, failureMessage).ConfigureAwait(false);
        CachedRefreshToken = page;
      }

      // Error and error_description are recorded only when no token or code was found.
      if (!tokenReceived)
      {
        for (int i = 0; i < Parameters.Count; i++)
        {
          if (EqualsIgnoreCase(((ConnectionSettings)Parameters[i]).GetName3(), "error"))
            deviceCodeText = ((ConnectionSettings)Parameters[i]).GetSecret();
          else if (EqualsIgnoreCase(((ConnectionSettings)Parameters[i]).GetName3(), "error_description"))
            displayName = ((ConnectionSettings)Parameters[i]).GetSecret();
        }
      }
      // One-element arrays let AuthorizeUrlAsync replace the header and body in place before they
      // are sent.
      string[] responseHeaders = { "Content-Type: text/html\r\n" };
      string[] responseBodies = { tokenReceived ? CachedToken : CachedRefreshToken };
      if (isSubPath)
      {
        responseHeaders[0] = "HTTP/1.1 404 Not Found\r\nConnection: Close\r\n";
        responseBodies[0] = "Not Found";
      }
      await WriteLineAsync("Redirecting to the embedded web server with the QueryString: " + queryString).ConfigureAwait(false);
      await AuthorizeUrlAsync(path, queryString, responseHeaders, responseBodies).ConfigureAwait(false);
      // The header is completed step by step: a status line if missing, a trailing CRLF, and a
      // Content-Length if absent. "Content-Type: text/html\r\n" with a 9-character body becomes
      // "HTTP/1.1 200 OK\r\nContent-Type: text/html\r\nContent-Length: 9\r\n\r\n" plus the body.
      string response = responseHeaders[0];
      if (!(response.StartsWith("HTTP/", StringComparison.Ordinal)))
        response = "HTTP/1.1 200 OK\r\n" + response;
      if (!(response.EndsWith("\r\n", StringComparison.Ordinal)))
        response += "\r\n";
      if ((response.IndexOf("Content-Length", StringComparison.Ordinal)) < 0)
        response = (response + ("Content-Length: " + responseBodies[0].Length) + "\r\n");
      response = (response + "\r\n" + (responseBodies[0]));
      await authorizationFlow._e1(ConnectionId, StringUtil._SE(response)).ConfigureAwait(false);
      await authorizationFlow._LQh(ConnectionId).ConfigureAwait(false);
      // Only a root-path reply finishes the flow, after the response is sent and _LQh has run for
      // this connection.
      if (!isSubPath)
      {
        authorizationFlow._EYB(false);
        await authorizationFlow._YGF().ConfigureAwait(false);
      }
      path = null;
      queryString = null;
      responseHeaders = null;
      responseBodies = null;
    }

    private async Task OnSetCookieAsync(string cookieName, string cookieValue, string cookiePath, string cookieDomain, string cookieExpiry, bool isSecure, CancellationToken cancellationToken)
    {
      if (errorHandler != null)
        await errorHandler.FireSetCookie(cookieName, cookieValue, cookiePath, cookieDomain, cookieExpiry, isSecure, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Only transfer type 1 reaches the handler; other types are ignored.
    /// </summary>
    private async Task OnStartTransferAsync(int transferType, CancellationToken cancellationToken)
    {
      if (transferType == 1)
      {
        if (errorHandler != null)
          await errorHandler.FireStartTransfer(transferType, cancellationToken).ConfigureAwait(false);
      }
    }

    private async Task OnStatusAsync(string statusName, int statusCode, string statusText, CancellationToken cancellationToken)
    {
      if (errorHandler != null)
        await errorHandler.FireStatus(statusName, statusCode, statusText, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Like the start event, only type 1 transfers are forwarded, and only when a handler exists.
    /// </summary>
    private async Task OnTransferAsync(int transferType, long offset, int count, byte[] buffer, CancellationToken cancellationToken)
    {
      if (transferType == 1 && errorHandler != null)
        await errorHandler.FireTransfer(transferType, offset, count, buffer, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// An empty scopes list triggers ClearAsync first. audiences holds four strings per entry
    /// (name, value, created ticks, expires ticks), so entry 2 starts at index 8. Results go out
    /// through element 0 of each array, which stays untouched when no entry matches. long.Parse
    /// throws if a stored tick value is not numeric.
    /// </summary>
    private async Task LoadEntryAsync(string[] names, string[] values, long[] createdTicks, long[] expiresTicks)
    {
      if (scopes.Count == 0)
        await ClearAsync().ConfigureAwait(false);
      int index = scopes.IndexOf(SerializeSettings());
      if (index >= 0)
      {
        names[0] = audiences[index * 4];
        values[0] = audiences[index * 4 + 1];
        createdTicks[0] = long.Parse(audiences[index * 4 + 2]);
        expiresTicks[0] = long.Parse(audiences[index * 4 + 3]);
      }
    }

    private async Task<string> BuildLogoHtmlAsync()
    {
      return await BuildImageHtmlAsync(Logo).ConfigureAwait(false);
    }
  }
}
