/*
 * Handles the timers and the handshake of a DTLS-style connection. CheckTimersAsync is polled to
 * enforce an idle limit, to send heartbeats once a connect deadline passes while sequenceCounter
 * is 1, and to call ProcessHandshakeAsync when handshake fragments are pending and the clock
 * passes pendingBytes. PerformHandshakeAsync resets state and sends an initial datagram. If the
 * peer answers with flag 3, it sends the datagram again with the returned cookie. It then reads
 * records dispatched on their Flags until it builds and sends its own flight. DisconnectAsync and
 * the handshake's error path report back through SendReply or SendCommand.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake
{
    internal partial class DtlsConnection2 : ExpectSession, IAsyncSender
    {
        #region Heartbeat
        protected async Task CheckTimersAsync()
        {
            // The idle check needs a positive BufferTimeout and deadlineTicks and a live
            // connection; with deadlineTicks 1000 and BufferTimeout * TimeoutInMilliseconds equal
            // to 5000, it throws once the clock reads 6000 or more.
            if (BufferTimeout > 0 && deadlineTicks > 0L && IsConnected() && deadlineTicks + BufferTimeout * TimeoutInMilliseconds - Common.Clock.GetTicks() <= 0L)
                throw new MailException(201, "Connection idle timeout");

            // Heartbeats apply only while sequenceCounter is 1 and only after deadlineTicks plus
            // connectTimeoutSeconds, scaled by TimeoutInMilliseconds, has passed.
            if (sequenceCounter == 1 && deadlineTicks > 0L && IsConnected())
            {
                if (deadlineTicks + connectTimeoutSeconds * TimeoutInMilliseconds - Common.Clock.GetTicks() <= 0L)
                {
                    // A positive startTime means a heartbeat has already been sent; otherwise the
                    // else branch sends the first one and stamps both lastActivityTicks and
                    // startTime.
                    if (startTime > 0L)
                    {
                        // Gives up when lastActivityTicks is older than handshakeTimeoutSeconds
                        // scaled by TimeoutInMilliseconds.
                        if (Common.Clock.GetTicks() - lastActivityTicks > handshakeTimeoutSeconds * TimeoutInMilliseconds)
                            throw new MailException(201, "Connection keepAlive timeout");

                        // Resends the heartbeat at most once per maxRetransmissions interval, and
                        // the interval restarts from each send.
                        if (Common.Clock.GetTicks() - startTime > maxRetransmissions * TimeoutInMilliseconds)
                        {
                            await SendHeartbeatAsync().ConfigureAwait(false);
                            startTime = Common.Clock.GetTicks();
                        }
                    }
                    else
                    {
                        lastActivityTicks = Common.Clock.GetTicks();
                        await LogAsync("Connection idle exceeds the KeepAlive time, send Heartbeat Request", "Heartbeat").ConfigureAwait(false);
                        await SendHeartbeatAsync().ConfigureAwait(false);
                        startTime = Common.Clock.GetTicks();
                    }
                }
            }

            //Resend handling
            if ((pendingFragments.Count > 0) && IsHandshakeInProgress() && Common.Clock.GetTicks() > pendingBytes)
            {
                // pendingBytes is compared against the clock as the retransmit deadline; the check
                // also needs queued fragments and a handshake in progress.
                await LogAsync("The retransmit timer expires", "Retransmission").ConfigureAwait(false);
                await ProcessHandshakeAsync().ConfigureAwait(false);
            }
        }

        private async Task DisconnectAsync()
        {
            // A nonzero messageSeq marks an active session; clearing it before ShutdownAsync makes
            // any later call skip this whole block.
            if (messageSeq != 0)
            {
                // Connection state is read before shutdown, so the OK reply goes out only if the
                // connection was up beforehand.
                bool keepAliveOk = IsConnected();
                messageSeq = 0;
                await ShutdownAsync().ConfigureAwait(false);

                if (keepAliveOk)
                    await SendReply(0, "OK", GetCancellationToken()).ConfigureAwait(false);
            }
        }

        #endregion HeartBeat

        #region Handshake

        private async Task PerformHandshakeAsync()
        {
            HandshakeMessage message = new HandshakeMessage();
            // ResetState runs first, then the message list, the pending security context and
            // messageSeq 1 are set for this attempt; DisconnectAsync relies on messageSeq being
            // nonzero.
            ResetState();

            handshakeMessages = new Common.ObjectList();

            isActive = true;
            pendingSecurityContext = CreateSecurityContext();
            messageSeq = 1;

            MailException error = null;
            try
            {
                #region Handshake
                // The first datagram is sent with LicenseChecker.Empty, and the reply must carry
                // flag 2 or 3.
                await HandleDatagramAsync(LicenseChecker.Empty).ConfigureAwait(false);

                TlsRecord record = await ReceiveRecordAsync(ContentTypeHandshake, new int[] { 2, 3 }).ConfigureAwait(false);
                message.Deserialize(record.Fragment);

                // A flag 3 reply holds a cookie in its body; the datagram is sent again with it,
                // and only flag 2 is accepted after that.
                if (record.Flags == 3)
                {
                    HelloVerifyRequest verifyRequest = new HelloVerifyRequest();
                    verifyRequest.Deserialize(message.Body);
                    await HandleDatagramAsync(verifyRequest.Cookie).ConfigureAwait(false);

                    record = await ReceiveRecordAsync(ContentTypeHandshake, new int[] { 2 }).ConfigureAwait(false);
                    message.Deserialize(record.Fragment);
                }

                await ParseCertificateAsync(new ByteBuffer2(message.Body)).ConfigureAwait(false);

                // Records are dispatched on Flags until the ExtensionUseSrtp one arrives, which
                // ends the loop once the client flight is sent.
                while (true)
                {
                    record = await ReceiveRecordAsync(ContentTypeHandshake, new int[] { ExtensionEcPointFormats, ExtensionTrustedCaKeys, ExtensionSignatureAlgorithms, ExtensionUseSrtp }).ConfigureAwait(false);
                    message.Deserialize(record.Fragment);

                    if (record.Flags == ExtensionEcPointFormats)
                        await ParseKeyExchangeAsync(new ByteBuffer2(message.Body)).ConfigureAwait(false);
                    else if (record.Flags == ExtensionTrustedCaKeys)
                        await ParseHelloDoneAsync(new ByteBuffer2(message.Body)).ConfigureAwait(false);
                    else if (record.Flags == ExtensionSignatureAlgorithms)
                        await ParseFinishedAsync(new ByteBuffer2(message.Body)).ConfigureAwait(false);
                    else if (record.Flags == ExtensionUseSrtp)
                    {
                        // parts gathers the whole outgoing flight for one SendRecordsAsync call;
                        // the key exchange part is added only when a certificate was requested,
                        // and the master secret part only when a client certificate is also set.
                        Common.ObjectList parts = new Common.ObjectList();
                        if (pendingSecurityContext.CertificateRequested)
                        {
                            byte[] keyExchange = await BuildKeyExchangeAsync().ConfigureAwait(false);
                            SendFragmentedMessage(ExtensionEcPointFormats, keyExchange, parts);
                        }

                        byte[] verifyData = await ComputeVerifyDataAsync().ConfigureAwait(false);
                        SendFragmentedMessage(ExtensionAlpn, verifyData, parts);

                        if (pendingSecurityContext.CertificateRequested && clientCertificate != null)
                        {
                            byte[] masterSecret = await ComputeMasterSecretAsync().ConfigureAwait(false);
                            SendFragmentedMessage(ExtensionHeartbeat, masterSecret, parts);
                        }

                        // The record from ReadNextRecordAsync goes after the verify data and
                        // before the type 20 key block, so the call order here sets the flight
                        // order.
                        parts.Add(await ReadNextRecordAsync().ConfigureAwait(false));

                        byte[] keyBlock = await ComputeKeyBlockAsync(pendingSecurityContext).ConfigureAwait(false);

                        SendFragmentedMessage(20, keyBlock, parts);
                        await SendRecordsAsync(parts, true).ConfigureAwait(false);

                        // Waits for a type 20 record from the peer before
                        // SendClientKeyExchangeAsync runs.
                        await ReceiveRecordAsync(20, null).ConfigureAwait(false);

                        await SendClientKeyExchangeAsync().ConfigureAwait(false);
                        break;
                    }
                }

                record = await ReceiveRecordAsync(ContentTypeHandshake, new int[] { 20 }).ConfigureAwait(false);

                message.Deserialize(record.Fragment);
                await ParseCertificateRequestAsync(new ByteBuffer2(message.Body)).ConfigureAwait(false);

                #endregion Handshake
            }
            catch (MailException ex)
            {
                // Only MailException is caught, reported to the peer through SendCommand and
                // rethrown; other exception types propagate without that report.
                error = ex;
            }
            if (error != null)
            {
                await SendCommand(error.GetErrorCode(), error.GetErrorMessage(), GetCancellationToken()).ConfigureAwait(false);
                throw error;
            }

            // Runs only when every handshake step finished without a MailException.
            await SendClientHelloAsync().ConfigureAwait(false);
        }
        #endregion Handshake
    }
}
