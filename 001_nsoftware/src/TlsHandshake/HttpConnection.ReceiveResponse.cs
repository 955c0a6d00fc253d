/*
 * Reads the HTTP response that follows a request, and logs and validates it. BytesSent serves as a
 * phase marker shared with FinishAsync: each pass of the first loop parses one status line, passes
 * the code to ExecuteCommandAsync, then pumps FinishAsync until the phase changes. After that
 * loop, pumping goes on until the transfer reaches its end phase, and a connection that stops
 * early with a chunked or sized body raises an error. The finally block always restores the
 * security setting and may read headers again for 401 or 407 responses.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake
{
    internal partial class HttpConnection : TransferSession
    {
        #region Private Methods

        /// <summary>
        /// Does nothing when no logSink is attached; otherwise passes the current retry delay along
        /// with the status.
        /// </summary>
        private async Task FireConnectedAsync(int statusCode, string description)
        {
            if (logSink != null) await logSink.FireConnected(statusCode, description, GetRetryDelay()).ConfigureAwait(false);
        }

        private async Task FireConnectionStatusAsync(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken)
        {
            if (logSink != null) await logSink.FireConnectionStatus(connectionEvent, statusCode, description, cancellationToken).ConfigureAwait(false);
        }

        private async Task ReceiveResponseAsync(Exception pendingException)
        {
            try
            {
                // Paired with the call in the finally block, so this setting is undone on every
                // exit path.
                Transport2._iFj(true);
                // Phase 0 is what lets the loop below start reading a status line.
                BytesSent = 0;
                await ReadBodyAsync(true, 0L).ConfigureAwait(false);
                // If FinishAsync leaves the phase at 0, another response block is read on the next
                // pass.
                while (IsHttp2Available() && BytesSent == 0)
                {
                    await LogInfoAsync("Response Received", InfoSection).ConfigureAwait(false);
                    string response = await ReadFormattedAsync(0, GetEncodingName()).ConfigureAwait(false);
                    ResponseText = response;
                    try
                    {
                        // int.Parse throws on a code that is not numeric, which lands in the same
                        // catch as a failure in ParseStatusLine.
                        string statusCode = ParseStatusLine(ResponseText);
                        string body = ExtractResponseBody(ResponseText);
                        await ExecuteCommandAsync(GetHttpVersion(), int.Parse(statusCode.Trim()), body, GetRetryDelay()).ConfigureAwait(false);
                        await LogInfoAsync("Status Line: " + ResponseText, InfoSection).ConfigureAwait(false);
                    }
                    catch (Exception)
                    {
                        // Phase 2 writes the raw text plus CRLF back as body data, clears outbound
                        // data and drains while the phase stays 2, so the connection is consumed
                        // before the error is thrown.
                        BytesSent = 2;
                        BytesReceived = 1;
                        await ToggleAsync(false).ConfigureAwait(false);
                        await WriteBodyAsync(StringUtil._3hh(ResponseText + "\r\n", GetEncodingName()), false).ConfigureAwait(false);
                        SetOutboundData(LicenseChecker.Empty);
                        await ChangeSecurityAsync(true).ConfigureAwait(false);
                        while (IsHttp2Available() && BytesSent == 2) await FinishAsync().ConfigureAwait(false);
                        throw new MailException(_crg, "HTTP protocol error. Cannot parse response code in \"" + clientName + "\".");
                    }

                    // Later logging and the status parse in the finally block read this value, not
                    // the parsed text.
                    ResponseText = clientName;

                    requestHeaderCollection._PTd();
                    ResponseCookies.Clear();

                    BytesSent = 1;
                    await ChangeSecurityAsync(true).ConfigureAwait(false);
                    while (IsHttp2Available() && BytesSent == 1) await FinishAsync().ConfigureAwait(false);
                }
                // A stored exception is raised only when the caller passed none, so the caller's
                // exception takes priority.
                if ((pendingException == null) && (_1TB != null))
                    throw _1TB;
                // Stops at phase 3, at phase 2 when redirectCount is 3, or when the connection is
                // no longer available.
                while (IsHttp2Available() && BytesSent != 3 && (redirectCount != 3 || BytesSent != 2))
                    await FinishAsync().ConfigureAwait(false);
                // Stopping for any other reason counts as a truncated body when chunkIndex is 2 or
                // 3, or when chunkIndex is 1 and contentLength is positive.
                if ((BytesSent != 3) && (redirectCount != 3 || BytesSent != 2) && (chunkIndex == 3 || chunkIndex == 2))
                    throw new MailException(_lvD, "Connection was closed before all chunked data was received. Chunked data is incomplete.");
                else if ((BytesSent != 3) && (redirectCount != 3 || BytesSent != 2) && (chunkIndex == 1 && contentLength > 0))
                    throw new MailException(_SXA, "Connection was closed before all data was received. Http response data is incomplete.");
                await LogInfoAsync("Transfer Complete", InfoSection).ConfigureAwait(false);
                await WriteLineAsync("Response: " + ResponseText + ", " + bytesRemaining + " Bytes Transferred").ConfigureAwait(false);
                if (pendingException != null && StringUtil._Hch(ResponseText))
                    throw new MailException(pendingException);
                ValidateResponseStatus();
            }
            finally
            {
                await ChangeSecurityAsync(false).ConfigureAwait(false);
                Transport2._iFj(false);

                // Starting at -1 means an unparsable status skips the 401/407 check, and the empty
                // catch keeps a parse error from replacing an exception already in flight.
                int statusCode = -1;
                try
                {
                    statusCode = int.Parse(ParseStatusLine(ResponseText).Trim());
                }
                catch (Exception)
                {
                }

                if ((statusCode == 401 || statusCode == 407) && contentType.Length == 0)
                    await ReadHeaderAsync(1, GetRetryDelay()).ConfigureAwait(false);
            }

            // Reached only on normal completion, for any status code.
            if (contentType.Length == 0)
                await ReadHeaderAsync(1, GetRetryDelay()).ConfigureAwait(false);
        }

        #endregion
    }
}
