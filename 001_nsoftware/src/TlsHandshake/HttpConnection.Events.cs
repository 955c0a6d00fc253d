/*
 * Implements the connection's data and event callbacks. Incoming bytes are mirrored into a buffer
 * and counted before moving on to the base class, and outgoing bytes are sent first and logged
 * afterwards. Header and cookie callbacks record their values in capped lists, then raise events
 * on logSink. Each Fire/event helper does nothing when logSink is null, and header and cookie
 * events are also skipped while eventSuppressor is set.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using Common;

namespace TlsHandshake
{
    internal partial class HttpConnection : TransferSession
    {
        async System.Threading.Tasks.Task ProcessDataAsync(byte[] ipw260_Data, int ipw260_Length)
        {

            // Bytes are copied only while responseHeaders exists, but the byte count and the base
            // call below happen either way.
            if(responseHeaders != null)
            {
                responseHeaders.Write(ipw260_Data, 0, ipw260_Length);
            }

            // The count grows by the given length, not by the array size, so only the valid part
            // of a reused buffer is counted.
            totalBytesRead = totalBytesRead + ipw260_Length;
            await CallBaseProcessDataAsync(ipw260_Length, ipw260_Data).ConfigureAwait(false);

        }

        /*Event invocation methods with preamble code*/
        async System.Threading.Tasks.Task FireDisconnectedAsync(int ipw260_status, string ipw260_description)
        {

            if(logSink != null)
            {
                // Unlike most helpers here, this one takes no token parameter and uses the
                // connection's own token.
                await logSink.FireDisconnected(ipw260_status, ipw260_description, GetCancellationToken()).ConfigureAwait(false);
            }

        }

        async System.Threading.Tasks.Task FireEndTransferAsync(int ipw260_Direction, global::System.Threading.CancellationToken cancelToken)
        {

            if(logSink != null)
            {
                await logSink.FireEndTransfer(ipw260_Direction, cancelToken).ConfigureAwait(false);
            }

        }

        async System.Threading.Tasks.Task FireErrorAsync(int ipw260_ErrorCode, string ipw260_Description, global::System.Threading.CancellationToken cancelToken)
        {

            if(logSink != null)
            {
                await logSink.FireError(ipw260_ErrorCode, ipw260_Description, cancelToken).ConfigureAwait(false);
            }

        }

        async System.Threading.Tasks.Task SendDataAsync(byte[] ipw260_Data)
        {

            // The bytes go out before any logging, so a logging failure cannot stop the send.
            await CallBaseSendBytesAsync(ipw260_Data).ConfigureAwait(false);

            // Any exception from the logging step is caught and dropped, so the caller sees the
            // send as complete.
            try
            {
                // Sent data is echoed as a display string only when logThreshold is at least 1.
                if (logThreshold >= 1)
                {
                    await SendRequestAsync(BytesToDisplayString(ipw260_Data), FirewallResponseSection).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
            }

        }

        async System.Threading.Tasks.Task ApplyCredentialsAsync(string ipw260_Name, string ipw260_Value, global::System.Threading.CancellationToken cancelToken)
        {

            // This raises the header event and fires only when no eventSuppressor is active.
            if(logSink != null && eventSuppressor == null)  // only fire if enabled
            {
                await logSink.FireHeader(ipw260_Name, ipw260_Value, cancelToken).ConfigureAwait(false);
            }

        }

        async System.Threading.Tasks.Task AddHeaderAsync(string ipw260_Name, string ipw260_Value)
        {

            // An empty name marks a continuation line, which is appended to the last stored
            // Directive. With lastHeaderIndex 3 and three entries stored, a continuation still
            // appends because 3 <= 3, while a new named header is dropped because 3 < 3 is false.
            // An empty name with an empty list falls through and is stored as a Directive with an
            // empty name.
            if (ipw260_Name.Length == 0 && ResponseCookies.Count > 0 && (lastHeaderIndex == -1 || ResponseCookies.Count <= lastHeaderIndex))
            {
                ((Directive)ArrayHelper.GetLastObject(ResponseCookies)).AppendValue(ipw260_Value);
            }
            else if (lastHeaderIndex == -1 || ResponseCookies.Count < lastHeaderIndex)
            {
                ResponseCookies.Add(new Directive(ipw260_Name, ipw260_Value));
            }

            // The event is raised even when the cap kept the header out of ResponseCookies.
            await ApplyCredentialsAsync(ipw260_Name, ipw260_Value, GetCancellationToken()).ConfigureAwait(false);

        }

        async System.Threading.Tasks.Task FireLogAsync(int ipw260_LogLevel, string ipw260_Message, string ipw260_LogType, global::System.Threading.CancellationToken cancelToken)
        {

            if(logSink != null)
            {
                await logSink.FireLog(ipw260_LogLevel, ipw260_Message, ipw260_LogType, cancelToken).ConfigureAwait(false);
            }

        }

        async System.Threading.Tasks.Task FireRedirectAsync(string ipw260_RedirectionURL, bool[] ipw260_Flags, global::System.Threading.CancellationToken cancelToken)
        {

            if(logSink != null)
            {
                await logSink.FireRedirect(ipw260_RedirectionURL, ipw260_Flags, cancelToken).ConfigureAwait(false);
            }

        }

        async System.Threading.Tasks.Task OpenConnectionAsync(string ipw260_Name, string ipw260_Value, string ipw260_Path, string ipw260_Domain, string ipw260_Expires, bool ipw260_Secure, global::System.Threading.CancellationToken cancelToken)
        {

            // This raises the set-cookie event, again only when eventSuppressor is null.
            if(logSink != null && eventSuppressor == null)  // only fire if enabled
            {
                await logSink.FireSetCookie(ipw260_Name, ipw260_Value, ipw260_Path, ipw260_Domain, ipw260_Expires, ipw260_Secure, cancelToken).ConfigureAwait(false);
            }

        }

        async System.Threading.Tasks.Task AddCookieAsync(Cookie ipw260_Cookie)
        {

            // A cookie that matches a stored one replaces it in place, even when the list is at
            // its cap.
            int cookieIndex = IndexOfCookie(ipw260_Cookie);
            if (cookieIndex != -1)
            {
                cookies.ReplaceAt(ipw260_Cookie, cookieIndex);
            }
            else
            {
                // New cookies are capped by lastStatusIndex, where -1 means no cap. With a cap of
                // 2 and two cookies stored, a third is not stored.
                if (lastStatusIndex == -1 || cookies.Count < lastStatusIndex)
                {
                    cookies.Add(ipw260_Cookie);
                }
            }

            // The cookie event fires whether the cookie was replaced, added or dropped by the cap.
            await OpenConnectionAsync(ipw260_Cookie.GetName(), ipw260_Cookie.GetValue(), ipw260_Cookie.GetPath(), ipw260_Cookie.GetDomain(), ipw260_Cookie.GetExpiry(), ipw260_Cookie.GetSecure(), GetCancellationToken()).ConfigureAwait(false);

        }

        async System.Threading.Tasks.Task FireStartTransferAsync(int ipw260_Direction, global::System.Threading.CancellationToken cancelToken)
        {

            if(logSink != null)
            {
                await logSink.FireStartTransfer(ipw260_Direction, cancelToken).ConfigureAwait(false);
            }

        }

        async System.Threading.Tasks.Task FireStatusAsync(string ipw260_WebSocketId, int ipw260_HttpVersion, string ipw260_HttpDescription, global::System.Threading.CancellationToken cancelToken)
        {

            if(logSink != null)
            {
                await logSink.FireStatus(ipw260_WebSocketId, ipw260_HttpVersion, ipw260_HttpDescription, cancelToken).ConfigureAwait(false);
            }

        }

    }
}
