/*
 * Sends an HTTP request over a stream-based connection and streams request bodies.
 * SendRequestAsync clears per-request state and either validates the request or reuses a live
 * connection. It then opens a stream id, writes the header pairs, and sends a body from
 * defaultBody, SourceStream or the file at LocalPath before closing the stream and checking the
 * status. UploadBodyAsync is a separate copy loop from a StreamAdapter into proxyHandler. Both
 * methods wrap failures in MailException.
 */
using System;
using System.Threading.Tasks;
using Annotations;
using Common;

namespace TlsHandshake
{
  internal partial class HttpConnection : TransferSession
  {
    /// <summary>
    /// Copies connection into proxyHandler until a read returns zero or less. With closeOnExit, the
    /// source is closed after both success and failure, and an IOException from Close is ignored so
    /// it cannot replace the result.
    /// </summary>
    public async Task UploadBodyAsync(StreamAdapter connection, string requestUri, bool closeOnExit)
    {
      try
      {
        await LogInfoAsync("Sending Body", InfoSection).ConfigureAwait(false);

        int bodyState = 0;
        // The buffer size comes from proxyHandler, so each write is at most one buffer; only the
        // first bodyState bytes of each read are decoded, logged and written.
        byte[] buffer = new byte[proxyHandler.GetBufferSize()];
        while ((bodyState = await connection.ReadAsyncRange(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
        {
          // Body text is decoded and logged only at log level 3 or higher.
          if (logThreshold >= 3) { await LogDebugAsync(StringUtil.MakePrintable(StringUtil.Decode(8, buffer, 0, bodyState, true)), RequestBodySection).ConfigureAwait(false); }
          await proxyHandler.WriteAsync(buffer, 0, bodyState, false).ConfigureAwait(false);
        }
      }
      catch (Exception ex)
      {
        // Any error, including one from the write, is rethrown with the request URI in the
        // message.
        throw new MailException(ex, ErrorKeepAliveNotAllowed, "Cannot upload " + requestUri + ": " + MailException.GetMessage(ex));
      }
      finally
      {
        if (closeOnExit)
        {
          try
          {
            connection.Close();
          }
          catch (System.IO.IOException)
          {
          }
        }
      }
    }

    public async Task SendRequestAsync(string requestUrl, bool measureUpload = false)
    {
      ResponseCookies.Clear();

      requestHeaderCollection.Reset();

      if (IsHttp2Available())
      {
        await WriteLineAsync("Already Connected. Sending Request: "
          + requestUrl + " (HTTP " + httpVersion + ") to " + GetCurrentUrl()).ConfigureAwait(false);
      }
      else
      {
        // Validation runs only when no existing connection is reused; the reused case just logs.
        await ValidateRequestAsync(requestUrl).ConfigureAwait(false);
      }

      // A non-empty targetHost replaces requestUrl for header building and the body fetch.
      if (targetHost.Length > 0)
        requestUrl = targetHost;
      // Checks to see that the url is secure if using http3
      if (IsIpv6Enabled() == false)
      {
        throw new MailException(ErrorUnsupportedUrl, "Plaintext URLs are not supported over HTTP/3.");
      }

      if (!IsHttp2Available())
      {
        await cookieHandler.ConnectAsync().ConfigureAwait(false);
        await LogDebugAsync("Remote Host IP: " + cookieHandler.GetRemoteAddress(), InfoSection).ConfigureAwait(false);
      }

      bool hasUploadBody = false;
      long streamId = -1;
      try
      {
        ObjectList headers;
        long uploadSize = 0;
        // uploadSize stays 0 unless measureUpload is set and the connection is reusable; for
        // example, 100 remaining bytes plus a 20-byte defaultBody gives 120.
        if (measureUpload && IsConnectionReusable())
        {
          uploadSize = GetRemainingLength() + defaultBody.Length;
        }

        headers = await cookieHandler.GetRequestHeadersAsync(userInfo, requestUrl, isStreaming ? proxyHost : pathText).ConfigureAwait(false);

        streamId = cookieHandler.NextStreamId();

        bodyBuffer = await GetBytesAsync(requestUrl).ConfigureAwait(false);


        string headerText = "";
        for (int i = 0; i < headers.Count; i += 2)
        {
          headerText += (string)headers[i] + ": " + (string)headers[i + 1] + "\r\n";
        }
        bodyBuffer = headerEncoder.GetBytes(headerText);

        await LogDebugAsync("Sending Headers", InfoSection).ConfigureAwait(false);

        if (logThreshold >= 3)
        {
          headerText = BuildAuthorizationHeader(headerText);
          await LogDebugAsync(headerText, RequestHeadersSection).ConfigureAwait(false);
        }

        hasUploadBody = uploadSize > 0 || (isRedirecting && SourceStream != null);

        // The last argument is true only when the request has no body.
        await cookieHandler.SendHeadersAsync(streamId, headers, !hasUploadBody).ConfigureAwait(false);

        if (hasUploadBody)
        {
          await LogInfoAsync("Upload Size: " + uploadSize.ToString(), InfoSection).ConfigureAwait(false);

          Segments[0].Length = uploadSize;

          WriteOffset = 0;
          // With no contentType, or while authenticating, the code waits for a reply before any
          // body bytes are sent.
          if (contentType.Length == 0 || isAuthenticating)
          {
            await WaitForReplyAsync(0, GetCancellationToken()).ConfigureAwait(false);
          }

          // defaultBody is sent first, then SourceStream or, failing that, the LocalPath file.
          if (defaultBody.Length > 0)
          {
            await LogInfoAsync("Preparing PostData", InfoSection).ConfigureAwait(false);
            await cookieHandler.SendBodyAsync(streamId, new ByteArrayStream(defaultBody), true).ConfigureAwait(false);
          }

          if (SourceStream != null)
          {
            await cookieHandler.SendBodyAsync(streamId, SourceStream, useBlocking).ConfigureAwait(false);

            // With useBlocking, SourceStream is cleared after sending so a later request does not
            // send it again.
            if (useBlocking)
              SourceStream = null;
          }
          else if (LocalPath != null && LocalPath.Length > 0)
          {
            try
            {
              await cookieHandler.SendBodyAsync(streamId, StreamAdapter.Wrap(new ReadAheadStream(StreamAdapter.GetStream(new FileReadAdapter(LocalPath)))), true).ConfigureAwait(false);
            }
            catch (System.IO.IOException ex)
            {
              throw new MailException(ex, ErrorKeepAliveNotAllowed, "Cannot open AttachedFile: " + MailException.GetMessage(ex));
            }
          }
        }
        else if (isAuthenticating)
        {
          await WaitForReplyAsync(0, GetCancellationToken()).ConfigureAwait(false);
        }

        await LogInfoAsync("Request Sent", InfoSection).ConfigureAwait(false);

        await ChangeSecurityAsync(true).ConfigureAwait(false);

        while (IsHttp2Available() && BytesSent != 4)
        {
          await FinishAsync().ConfigureAwait(false);
        }

        headers = null;
        headerText = null;
      }
      catch (Exception ex)
      {
        // Any failure while sending aborts cookieHandler before it is rethrown as MailException.
        cookieHandler.Abort();
        throw new MailException(ex);
      }

      try
      {
        if (streamId >= 0)
        {
          // The stream is closed, and the connection is shut down unless keepAlive is set, before
          // the status is checked.
          await cookieHandler.CloseStreamAsync(streamId).ConfigureAwait(false);
        }
        if (!keepAlive)
        {
          await cookieHandler.ShutdownAsync().ConfigureAwait(false);
        }
        ValidateResponseStatus();
      }
      finally
      {
        // Runs even when the status check throws, and reads the reply header in the same cases
        // that waited for a reply before the body.
        if ((hasUploadBody && contentType.Length == 0) || isAuthenticating)
        {
          await ReadHeaderAsync(0, GetCancellationToken()).ConfigureAwait(false);
        }
      }
    }

  }
}
