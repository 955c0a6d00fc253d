/*
 * Sends one request over the connection and chooses between HTTP/2 and HTTP/1.1 for it. It first
 * resets per-request state and finishes connecting. It then decides on h2 from the ALPN list, or
 * from the TLS setting when there is none. If h2 is rejected, it either throws or hands the
 * request to the HTTP/1.1 path. Otherwise it writes the headers and cookies through proxyHandler,
 * streams any body, waits on FinishAsync and checks the response status.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake {
  internal partial class HttpConnection : TransferSession {

    // Public methods
    // ===============
    public async Task SendRequestAsync(string RequestUri, bool HasBody) {
      // Clearing first keeps cookies from an earlier response out of this request's result.
      ResponseCookies.Clear();
      requestHeaderCollection._PTd();
      // An existing HTTP/2 connection is only logged and reused; the URI is validated only when no
      // such connection exists.
      if (IsHttp2Available()) {
        await WriteLineAsync("Already Connected. Sending Request: " + RequestUri + " (HTTP " + httpVersion + ") to " + GetCurrentUrl()).ConfigureAwait(false);
      }
      else {
        await ValidateRequestAsync(RequestUri).ConfigureAwait(false);
      }
      // A non-empty targetHost replaces RequestUri for every later step, including the cookie
      // lookup and the HTTP/1.1 fallback call.
      if (targetHost.Length > 0) RequestUri = targetHost;
      if (!IsHttp2Available()) {
        // Bit 4 of _4wc is set only while the steps below run, and the finally block clears it
        // even when they throw.
        if (!SslChannel.IsWindows81OrLater && GetSslProvider() != 1) _4wc |= 4;
        try {
          await CompleteUploadAsync().ConfigureAwait(false);
          await LogDebugAsync("Remote Host IP: " + GetLocalAddressText(), InfoSection).ConfigureAwait(false);
          if (keepAlive) proxyHandler._n7j();
        }
        finally { _4wc &= ~4; }
      }
      bool negotiatedHttp2;
      if (GetClientKeyPath().Length > 0) {
        await LogInfoAsync("Received ALPN: " + GetClientKeyPath(), InfoSection).ConfigureAwait(false);
        negotiatedHttp2 = false;
        // The ALPN value is split on commas and matched with case-sensitive String.Equals, so
        // "http/1.1,h2" selects h2 but "H2" does not.
        foreach (string str in StringUtil._Ptj(GetClientKeyPath(), ",")) {
          if (str.Equals("h2")) {
            negotiatedHttp2 = true;
            break;
          }
        }
      }
      else if (useTls && !IsIpv6Enabled()) {
        negotiatedHttp2 = true;
      }
      else negotiatedHttp2 = false;
      if (!negotiatedHttp2) {
        // Fallback needs both ignoreCertErrors and IsIpv6Enabled() to be true; every other case
        // throws.
        if (!ignoreCertErrors) throw new MailException(_a0h, "Server does not support HTTP/2 and AllowHTTPFallback is False.");
        if (IsIpv6Enabled()) {
          await FireSSLStatus("Server does not support ALPN protocol h2. Falling back to HTTP/1.1", _NRH()).ConfigureAwait(false);
        }
        else {
          throw new MailException(_a0h, "Plaintext URLs are not supported over HTTP/2.");
        }
        contentEncoding = Http11Version;
        await ReadResponseHeadersAsync(RequestUri, HasBody).ConfigureAwait(false);
      }
      else {
        await ToggleAsync(false).ConfigureAwait(false);
        SetOutboundData(LicenseChecker.Empty);
        bool hasUpload = false;
        try {
          if (!proxyHandler._40D()) {
            await proxyHandler._GpB().ConfigureAwait(false);
          }
          if (isRedirecting) SetLogEnabled(true);
          long uploadLength = 0;
          // For example, 100 remaining bytes plus a 20-byte defaultBody gives an upload length of
          // 120; a length of 0 is passed to _MPf as true.
          if (HasBody && IsConnectionReusable()) {
            uploadLength = GetRemainingLength() + defaultBody.Length;
          }
          ObjectList cookies = await GetCookiesAsync(RequestUri).ConfigureAwait(false);
          await proxyHandler._MPf(cookies, (uploadLength == 0)).ConfigureAwait(false);
          // A redirect that carries a SourceStream counts as an upload even when its computed
          // length is 0.
          hasUpload = (uploadLength > 0 || (isRedirecting && SourceStream != null));
          if (hasUpload) {
            await LogInfoAsync("Upload Size: " + uploadLength.ToString(), InfoSection).ConfigureAwait(false);
            Segments[0]._C0D = uploadLength;
            WriteOffset = 0;
            if (contentType.Length == 0 || isAuthenticating) await WaitForReplyAsync(0, _NRH()).ConfigureAwait(false);
            // defaultBody is always sent first, followed by SourceStream or, only if that is null,
            // the file at LocalPath.
            if (defaultBody.Length > 0) {
              await LogInfoAsync("Preparing PostData", InfoSection).ConfigureAwait(false);
              await ReceiveResponseAsync(new ByteArrayStream(defaultBody), "PostData", true).ConfigureAwait(false);
            }
            if (SourceStream != null) {
              await ReceiveResponseAsync(SourceStream, "UploadStream", useBlocking).ConfigureAwait(false);
              if (useBlocking) SourceStream = null;
            }
            else if (LocalPath != null && LocalPath.Length > 0) {
              try {
                await ReceiveResponseAsync(StreamAdapter.Wrap(new ReadAheadStream(StreamAdapter.GetStream(new FileReadAdapter(LocalPath)))), "AttachedFile", true).ConfigureAwait(false);
              }
              catch (IOException ioError) {
                // A failure to open the file is wrapped together with the ErrorKeepAliveNotAllowed
                // code.
                throw new MailException(ioError, ErrorKeepAliveNotAllowed, "Cannot open AttachedFile: " + MailException.GetMessage(ioError));
              }
            }
            // This runs once, after all body parts have been passed on.
            await proxyHandler._wgd(null, 0, 0, true).ConfigureAwait(false);
          }
          else if (isAuthenticating) await WaitForReplyAsync(0, _NRH()).ConfigureAwait(false);
          await LogInfoAsync("Request Sent", InfoSection).ConfigureAwait(false);
          await ChangeSecurityAsync(true).ConfigureAwait(false);
          while (IsHttp2Available() && BytesSent != 4) await FinishAsync().ConfigureAwait(false);
        }
        catch (Exception sendError) {
          // proxyHandler._2OG() runs before any send failure is rethrown wrapped in a
          // MailException.
          proxyHandler._2OG();
          throw new MailException(sendError);
        }
        try {
          await proxyHandler._bPc().ConfigureAwait(false);
          // This is the counterpart of the pre-send call, which runs only when keepAlive is set.
          if (!keepAlive) proxyHandler._n7j();
          ValidateResponseStatus();
        }
        finally {
          // The finally block runs even when the status check throws.
          if ((hasUpload && contentType.Length == 0) || isAuthenticating) {
            await ReadHeaderAsync(0, _NRH()).ConfigureAwait(false);
          }
        }
      }
    }

  } // HttpConnection
}
