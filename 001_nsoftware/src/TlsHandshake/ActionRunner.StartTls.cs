/*
 * Connects a mail session to its server and signs in, and passes error reports to an optional
 * error sink, either awaited or waited on synchronously. NegotiateAsync is the entry point: it
 * returns at once when already connected, then picks a local name and, for bearer sign-in, an
 * access token. It reports progress and uses GetIpVersion and the remote port to decide whether to
 * upgrade through STARTTLS. It then runs one AUTH mechanism chosen by Timeout2, using the shared
 * fields senderName, senderAddress and digestKey. Any MailException raised along the way makes it
 * await RetryAsync before the exception reaches the caller.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake
{
    internal partial class ActionRunner : TransferSession, IMailSession
    {
        /// <summary>
        /// Shared by every instance; the two reply codes are encoded without a line ending, while
        /// the command label carries its CRLF.
        /// </summary>
        protected internal static byte[] CodeServiceReady = StringUtil.EncodeLabel("220");
        protected internal static byte[] CodeOk = StringUtil.EncodeLabel("250");
        protected internal static byte[] StartTlsCommand = StringUtil.EncodeLabel("STARTTLS\r\n");

        /// <summary>
        /// Raises the event only when an error sink is set; the token handed on comes from
        /// GetCancellationToken, not from the cancellationToken parameter.
        /// </summary>
        public override async Task OpenTunnelAsync(int errorCode, string description, CancellationToken cancellationToken)
        {
            if (errorSink != null)
                await errorSink.FireError(errorCode, description, GetCancellationToken()).ConfigureAwait(false); // Asynchronously raise Error event.
        }

        /// <summary>
        /// Synchronous counterpart of OpenTunnelAsync: SyncExtensions.WaitSync blocks the calling
        /// thread until the sink has finished with the error.
        /// </summary>
        public override void OnProxyError(int errorCode, string description)
        {
            if (errorSink != null)
                SyncExtensions.WaitSync(errorSink.FireError(errorCode, description, GetCancellationToken()));
        }

        /// <summary>
        /// Connect to the mail server and authenticate.
        /// </summary>
        private async Task NegotiateAsync()
        {
            // Makes a second call on an open session do nothing, so the handshake and sign-in are
            // not repeated.
            if (IsConnected3())
                return;

            // An empty charset falls back to the machine's host name; this is the value
            // SendRawAsync sends below.
            String localName = charset;
            if (localName.Length == 0)
                localName = NetworkHelpers.GetLocalHostName();

            String accessToken = digestKey;
            // Bearer sign-in with no configured token asks the OAuth settings for one. Otherwise the configured
            // value is used as it is.
            if (Timeout2 == 7 && StringUtil.IsEmpty(accessToken))
            {
                // Without OAuth settings the token stays empty, and XOAUTH2 below goes ahead with
                // that empty value.
                if (syncHolder.HasSettings())
                {
                    await syncHolder.AuthorizeAsync(true).ConfigureAwait(false);
                    accessToken = syncHolder.GetAccessToken2();
                }
            }

            await NotifyProgressAsync(2, "Connecting to mail server.", GetCancellationToken()).ConfigureAwait(false);

            await CompleteUploadAsync().ConfigureAwait(false);

            bool isTlsStarted = false;
            try
            {
                bool useStartTls = false;
                // Mode 0 decides by port: a remote port equal to DefaultBufferSize or
                // MaxLineLength takes the STARTTLS path, and any other port awaits ReceiveAsync
                // first, as mode 1 always does. Mode 2 always uses STARTTLS, and any other value
                // does neither.
                switch (GetIpVersion())
                {
                    case 0:
                        if (GetRemotePort() == DefaultBufferSize || GetRemotePort() == MaxLineLength)
                        {
                            useStartTls = true;
                            break;
                        }
                        await ReceiveAsync().ConfigureAwait(false);
                        break;
                    case 1:
                        await ReceiveAsync().ConfigureAwait(false);
                        break;
                    case 2:
                        useStartTls = true;
                        break;
                }

                if (useStartTls)
                {
                    // Order matters: a first reply is read, the local name sent, STARTTLS issued,
                    // and only then ReceiveAsync runs; isTlsStarted stops the first read from
                    // being repeated below.
                    await ReadCommandAsync(null).ConfigureAwait(false);
                    isTlsStarted = true;
                    await SendRawAsync(localName).ConfigureAwait(false);
                    await ReadCommandAsync("STARTTLS").ConfigureAwait(false);
                    await ReceiveAsync().ConfigureAwait(false);
                }

                if (!isTlsStarted)
                    await ReadCommandAsync(null).ConfigureAwait(false);
                // Reached on every path, so after STARTTLS the local name goes out a second time.
                await SendRawAsync(localName).ConfigureAwait(false);

                // Line wrapping is off, so each base64 value comes out as one unbroken string for
                // a single command line.
                Base64Armor connection = new Base64Armor(null, syncRoot);
                connection.SetDirection(1);
                connection.SetWrapLines(false);
                // Values missing from this switch, such as 3 or 5, send no AUTH command at all.
                switch (Timeout2)
                {
                    case 0:
                        // LOGIN sends nothing unless both senderName and senderAddress are
                        // non-empty; the first goes through ReadCommandAsync, the second through
                        // WriteMessageAsync.
                        if (senderName.Length <= 0 || senderAddress.Length <= 0)
                            break;
                        await ReadCommandAsync("AUTH LOGIN").ConfigureAwait(false);
                        connection.SetInputData(StringUtil.GetBytes(senderName));

                        await connection.EncodeAsync(2).ConfigureAwait(false);
                        await ReadCommandAsync(StringUtil.GetString(connection.GetOutputData())).ConfigureAwait(false);
                        connection.SetInputData(StringUtil.GetBytes(senderAddress));

                        await connection.EncodeAsync(2).ConfigureAwait(false);
                        await WriteMessageAsync(StringUtil.GetString(connection.GetOutputData()), null, true).ConfigureAwait(false);
                        break;
                    case 1:
                        await ReadCommandAsync("AUTH CRAM-MD5").ConfigureAwait(false);

                        // The challenge is everything after the first space, e.g. "334 PDE4OS4="
                        // gives "PDE4OS4="; with no space IndexOf returns -1, the start becomes 0
                        // and the whole reply is used.
                        string challenge = StringUtil.Substring(ResponseText, ResponseText.IndexOf(" ", StringComparison.Ordinal) + 1);
                        string reply = StringUtil.GetString(BuildAuthResponse(StringUtil.GetBytes(challenge), senderName, senderAddress));
                        await ReadCommandAsync(reply).ConfigureAwait(false);
                        break;
                    case 2:
                        // Two round trips: the first token is built with an empty challenge, the
                        // second from the server reply starting at its first space.
                        await ReadCommandAsync("AUTH NTLM " + GenerateNtlmToken("NTLM", senderName, senderAddress, GetRemoteHost(), "")).ConfigureAwait(false);
                        await ReadCommandAsync(GenerateNtlmToken("NTLM", senderName, senderAddress, GetRemoteHost(), StringUtil.Substring(ResponseText, ResponseText.IndexOf(" ", StringComparison.Ordinal)))).ConfigureAwait(false);
                        break;
                    case 6:
                        // The service principal comes from GetErrorMessage when that is set, and
                        // otherwise defaults to SMTP/ followed by the remote host.
                        string servicePrincipal = GetErrorMessage();
                        if (servicePrincipal == null || servicePrincipal.Length == 0)
                            servicePrincipal = "SMTP/" + GetRemoteHost();

                        await ReadCommandAsync("AUTH GSSAPI " + GenerateNtlmToken("Kerberos", senderName, senderAddress, servicePrincipal, "")).ConfigureAwait(false);
                        await ReadCommandAsync(BuildSignedToken(StringUtil.Substring(ResponseText, ResponseText.IndexOf(" ", StringComparison.Ordinal) + 1), senderName)).ConfigureAwait(false);
                        break;
                    case 7:
                        BearerAuthenticator bearer = new BearerAuthenticator();
                        bearer.SetCipherType(1);

                        await ReadCommandAsync("AUTH XOAUTH2 " + bearer.BuildCredentials(senderName, senderAddress, accessToken)).ConfigureAwait(false);

                        // A 334 reply here carries base64 error detail instead of success: "334
                        // abc=" yields "abc=" once four characters are dropped. That text is
                        // decoded, the exchange is closed with an empty line, and the decoded text
                        // goes into the thrown MailException.
                        if (ResponseText.StartsWith("334 ", StringComparison.Ordinal))
                        {
                            string saslToken = StringUtil.Substring(ResponseText, 4);
                            saslToken = saslToken.Trim();
                            saslToken = StringUtil.GetString(StringUtil.DecodeBase64(saslToken));

                            // send empty line.
                            await SendEncodedAsync("\r\n", 1).ConfigureAwait(false);
                            throw new MailException(ErrorSendFailed, "SMTP protocol error.  Invalid SASL XOAUTH2 credentials. " + saslToken + ".");
                        }
                        break;
                    case 4:
                        PlaibribeMexator plain = new PlaibribeMexator();
                        plain.SetCipherType(1);

                        // PLAIN always passes digestKey directly, never the token fetched from the
                        // OAuth settings.
                        await ReadCommandAsync("AUTH PLAIN " + plain.BuildCredentials(senderName, senderAddress, digestKey)).ConfigureAwait(false);
                        break;
                }
            }
            catch (MailException smtpError)
            {
                // RetryAsync is awaited before the same exception is thrown again; exceptions of
                // other types skip it.
                await RetryAsync().ConfigureAwait(false);
                throw smtpError;
            }
        }

    }
}
