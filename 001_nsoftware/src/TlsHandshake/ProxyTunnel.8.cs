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
            if (state != 2)
            {
                throw new MailException(ErrorNotConnected, "Action impossible while not connected.");
            }
            cacheHits = mode;
            sessionId = detail;
            clientName = null;
            sendLog.Clear();
            sendLog.Append(requestBuffer.GetBytes());
            await ChangeSecurityAsync(true).ConfigureAwait(false);
            while (clientName == null)
            {
                if (!IsConnected3())
                {
                    throw lastError ?? new MailException(ErrorConnectionClosed, "Connection closed.");
                }
                await StartAsync().ConfigureAwait(false);
            }
            cacheHits = 0;
            sessionId = null;
            return clientName;
        }

        public async Task FireSSLStatus(string message, CancellationToken cancelToken)
        {
            if (WorkerThread != null && NetworkHelpers.GetCurrentThread() != WorkerThread)
            {
                Watchdog.QueueStatus(message);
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

        public async Task FireSSLServerAuthentication(
            byte[] certificateData,
            string targetHost,
            string subject,
            string thumbprint,
            bool[] policyErrors,
            CancellationToken cancelToken)
        {
            if (WorkerThread != null && NetworkHelpers.GetCurrentThread() != WorkerThread)
            {
                Watchdog.QueueServerAuthentication(certificateData, targetHost, subject, thumbprint, policyErrors);
                await RenegotiateAsync().ConfigureAwait(false);
                return;
            }
            Certificate2 clientCertificate = GetClientCertificate();
            Certificate2 serverCertificate = new Certificate2(certificateData);
            if (useInternalAPI)
            {
                policyErrors[0] = true;
            }
            else if (clientCertificate != null)
            {
                byte[] pinned = clientCertificate.GetPrivateKeyPem();
                if (!policyErrors[0] && pinned.Length != 0)
                {
                    if (StringUtil.BytesEqual(pinned, TlsConstants.AcceptAny))
                    {
                        policyErrors[0] = true;
                    }
                    else
                    {
                        policyErrors[0] = StringUtil.BytesMatch(pinned, serverCertificate.GetPrivateKeyPem());
                    }
                }
            }
            if (!policyErrors[0] && ServerCertificate != null)
            {
                byte[] expected = ServerCertificate.GetPrivateKeyPem();
                if (expected.Length != 0)
                {
                    if (StringUtil.BytesEqual(expected, TlsConstants.AcceptAny))
                    {
                        policyErrors[0] = true;
                    }
                    else
                    {
                        policyErrors[0] = StringUtil.BytesMatch(expected, serverCertificate.GetPrivateKeyPem());
                    }
                }
            }
            ClientCertificate2 = serverCertificate;
            if (Owner != null)
            {
                await Owner.FireSSLServerAuthentication(certificateData, targetHost, subject, thumbprint, policyErrors, cancelToken).ConfigureAwait(false);
            }
        }

        private async Task NotifyHandshakeAsync(MailException error, object principal, object detail)
        {
            if (error != null)
            {
                OnError(error);
                await ReportStatusAsync("SSL connection broken.", lastError).ConfigureAwait(false);
            }
            else
            {
                await ReportStatusAsync("SSL handshake complete.", lastError).ConfigureAwait(false);
            }
            await ReportCompletionAsync(error, principal, detail, true).ConfigureAwait(false);
        }
    }
}
