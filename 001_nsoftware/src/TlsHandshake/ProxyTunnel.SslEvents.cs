/*
 * Handles TLS events for the tunnel: it reads lines and records, runs a session request, and
 * forwards SSL status and server-authentication events to Owner. RequestSessionAsync stores its
 * arguments in fields, reseeds sendLog, switches security on, then awaits StartAsync until
 * clientName is set. Both event handlers check the thread first: a call from a thread other than
 * WorkerThread stores its arguments on Watchdog and awaits RenegotiateAsync instead of being
 * forwarded. Certificate checks write their result into policyErrors[0] before Owner sees the
 * array.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake
{
    internal partial class ProxyTunnel : ExpectSession, ISslEvents
    {
        public async Task<string> ReadLineAsync()
        {
            return await ReadCountAsync(0).ConfigureAwait(false);
        }

        public async Task<string> ReadRecordAsync(int recordIndex)
        {
            return await ReadFormattedAsync(recordIndex, null).ConfigureAwait(false);
        }

        public async Task<string> RequestSessionAsync(int mode, string detail)
        {
            // Only state 2 is accepted; any other state throws error 1117 before any field is
            // changed.
            if (state != 2)
            {
                throw new MailException(ErrorCode1117, "Action impossible while not connected.");
            }
            cacheHits = mode;
            sessionId = detail;
            // clientName is cleared so the loop below waits for a value set during this call, not
            // one left over from an earlier call.
            clientName = null;
            sendLog.Clear();
            sendLog.Append(requestBuffer.GetBytes());
            await ChangeSecurityAsync(true).ConfigureAwait(false);
            // Each pass first checks the connection. If it is down, the loop throws LastError, or
            // error 32000 when LastError is null, so it cannot spin forever on a closed link.
            while (clientName == null)
            {
                if (!IsConnected3())
                {
                    throw LastError ?? new MailException(ErrorCode32000, "Connection closed.");
                }
                await StartAsync().ConfigureAwait(false);
            }
            // The mode and detail fields are cleared only once a name has arrived.
            cacheHits = 0;
            sessionId = null;
            return clientName;
        }

        public virtual async Task FireSSLStatus(string message, CancellationToken cancelToken)
        {
            // A call from another thread hands the message to Watchdog instead of reaching Owner
            // directly.
            if (WorkerThread != null && NetworkHelpers.GetCurrentThread() != WorkerThread)
            {
                Watchdog.SetReadPath(message);
                await RenegotiateAsync().ConfigureAwait(false);
                return;
            }
            if (Owner != null)
            {
                await Owner.FireSSLStatus(message, cancelToken).ConfigureAwait(false);
            }
        }

        public async Task RaiseSSLStatusAsync(string message)
        {
            await FireSSLStatus(message, GetCancellationToken()).ConfigureAwait(false);
        }

        public async Task RaiseSSLServerAuthenticationAsync(byte[] certificateData, string targetHost, string subject, string thumbprint, bool[] policyErrors)
        {
            await FireSSLServerAuthentication(certificateData, targetHost, subject, thumbprint, policyErrors, GetCancellationToken()).ConfigureAwait(false);
        }

        public virtual async Task FireSSLServerAuthentication(
            byte[] certificateData,
            string targetHost,
            string subject,
            string thumbprint,
            bool[] policyErrors,
            CancellationToken cancelToken)
        {
            if (WorkerThread != null && NetworkHelpers.GetCurrentThread() != WorkerThread)
            {
                Watchdog.SetWriteData(certificateData, targetHost, subject, thumbprint, policyErrors);
                await RenegotiateAsync().ConfigureAwait(false);
                return;
            }
            Certificate2 clientCertificate = GetClientCertificate();
            Certificate2 serverCertificate = new Certificate2(certificateData);
            // policyErrors[0] works as the acceptance flag. useInternalAPI forces it on.
            // Otherwise, a non-empty pinned key equal to the wildcard value accepts, and any other
            // pinned key must match the server key. An empty pin leaves the flag unchanged.
            if (useInternalAPI)
            {
                policyErrors[0] = true;
            }
            else if (clientCertificate != null)
            {
                byte[] pinned = clientCertificate.GetKeyBytes();
                if (!policyErrors[0] && pinned.Length != 0)
                {
                    if (StringUtil.BytesEqual(pinned, CertificateTools.BitLength.Wildcard))
                    {
                        policyErrors[0] = true;
                    }
                    else
                    {
                        policyErrors[0] = StringUtil.BytesMatch(pinned, serverCertificate.GetKeyBytes());
                    }
                }
            }
            // This second check applies the same wildcard or match rule against ServerCertificate,
            // and it runs only if the first check left the flag false.
            if (!policyErrors[0] && ServerCertificate != null)
            {
                byte[] expected = ServerCertificate.GetKeyBytes();
                if (expected.Length != 0)
                {
                    if (StringUtil.BytesEqual(expected, CertificateTools.BitLength.Wildcard))
                    {
                        policyErrors[0] = true;
                    }
                    else
                    {
                        policyErrors[0] = StringUtil.BytesMatch(expected, serverCertificate.GetKeyBytes());
                    }
                }
            }
            // The received certificate is stored whether or not it was accepted.
            ClientCertificate2 = serverCertificate;
            if (Owner != null)
            {
                // Owner receives the same array, so it sees the flag as set above.
                await Owner.FireSSLServerAuthentication(certificateData, targetHost, subject, thumbprint, policyErrors, cancelToken).ConfigureAwait(false);
            }
        }

        private async Task NotifyHandshakeAsync(MailException error, object principal, object detail)
        {
            // On failure, OnError runs before the status report. Both branches pass LastError, and
            // completion is reported after the status message.
            if (error != null)
            {
                OnError(error);
                await ReportStatusAsync("SSL connection broken.", LastError).ConfigureAwait(false);
            }
            else
            {
                await ReportStatusAsync("SSL handshake complete.", LastError).ConfigureAwait(false);
            }
            await ReportCompletionAsync(error, principal, detail, true).ConfigureAwait(false);
        }
    }
}
