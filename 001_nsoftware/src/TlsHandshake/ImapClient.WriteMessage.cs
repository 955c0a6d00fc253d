/*
 * Streams a message's header block and body to an output segment, and hands each header and body
 * chunk to the rest of the session. WriteHeadersAsync splits the header text into lines and keeps
 * a running byte offset for FetchRangeAsync. It writes each line with CRLF only when the session
 * is idle and has pending output, and passes each line's name and decoded value to SearchAsync. In
 * that idle case it closes segment 1 after the blank separator line. WriteBodyAsync picks a
 * transfer encoding from session state, decodes the text, carries partial base64 groups between
 * calls, and either writes or buffers the result. RawCommandAsync swaps currentFolder around a
 * single response wait.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace TlsHandshake {
    internal partial class ImapClient : TransferSession, IMailSession {

        #region WriteHeadersAsync - process header list
        private async Task WriteHeadersAsync(string Command) {
            // Null or blank header text, or the literal NIL, produces no output and no SearchAsync
            // calls.
            if (Command == null || Command.Trim().Length == 0 || Command.Trim().Equals("NIL")) {
                return;
            }

            int ArgIndex = 0;
            // The declared length is the header characters plus four: two for the CRLF after the
            // last line and two for the blank line. For "To: x" (5 chars) that is 9, matching the
            // 7 bytes written for the line and the 2 for the blank line.
            if (isIdle && HasPendingData2()) {
                // announce the header list length
                Segments[1].ExpectedLength = Command.Length + 4;
                await FlushAsync(1, GetCancellationToken()).ConfigureAwait(false);
            }

            string normalized = StringUtil.NormalizeLineBreaks(Command);
            string[] Arguments = StringUtil.Split(normalized, "\r\n");

            for (int Retries = 0; Retries < Arguments.Length; Retries++) {
                if (isIdle && HasPendingData2()) {
                    try {
                        await WriteBlockAsync(StringUtil.GetBytes(Arguments[Retries], codec.GetEncoding()), LicenseChecker.CrLf).ConfigureAwait(false);
                    }
                    catch (MailException e) {
                        // A failed write is reported through OnError and HandleErrorAsync. The
                        // loop still advances the offset and goes on to the next line.
                        OnError(e);
                        await HandleErrorAsync(e).ConfigureAwait(false);
                    }

                    // ArgIndex is the running end offset of the written headers, with each line
                    // counting its CRLF. It only advances in the idle branch, so FetchRangeAsync
                    // gets cumulative positions.
                    ArgIndex += Arguments[Retries].Length + 2;
                    await FetchRangeAsync(1, ArgIndex, Arguments[Retries] + "\r\n").ConfigureAwait(false);
                }

                // split the header line into name and value; lines beginning with whitespace keep an empty name
                string name = "";
                string value = Arguments[Retries];

                if (!Char.IsWhiteSpace(Arguments[Retries][0])) {
                    // get value for the header name
                    int colon = Arguments[Retries].IndexOf(":", StringComparison.Ordinal);
                    if (colon > 0) {
                        name = StringUtil.Substring(value, 0, colon);
                        value = StringUtil.SubstringFrom(value, colon + 1);
                    }
                    else if (colon == 0 && flagSeen) {
                        name = StringUtil.SubstringFrom(value, colon + 1).Trim();
                        value = "";
                    }
                }

                // process the header name/value
                string decoded = DecodeHeaderValue(value);
                // The third argument is true when DecodeHeaderValue returned the same text as the
                // trimmed raw value.
                await SearchAsync(name, decoded, decoded.Equals(value.Trim())).ConfigureAwait(false);
            }

            if (isIdle && HasPendingData2()) {
                try {
                    await WriteBlockAsync(LicenseChecker.Empty, LicenseChecker.CrLf).ConfigureAwait(false);
                }
                catch (MailException e) {
                    OnError(e);
                    await HandleErrorAsync(e).ConfigureAwait(false);
                }

                ArgIndex += 2;	// blank line between headers and body
                await FetchRangeAsync(1, ArgIndex, "\r\n").ConfigureAwait(false);

                await CloseAsync(1, GetCancellationToken()).ConfigureAwait(false);
            }
        }
        #endregion

        #region WriteBodyAsync - process body text
        private async Task WriteBodyAsync(ByteBuffer PendingLines, string Body, int ContentOffset) {
            // Text left over from an earlier call goes in front of the new body. The buffer is
            // then reset so that text is consumed only once.
            if (PendingLines != null && PendingLines.GetLength() > 0) {
                Body = PendingLines.ToStringWithEncoding() + Body;
                PendingLines.ResetBuffer();
            }

            byte[] EncodedBytes = null;
            bool AppendCrLf = true;

            try {
                string HR = "";
                // An encoding applies only when isTrashed is set. In the StageUnsubscribe state it
                // comes from lastDate, and only once isCompleted is set; otherwise it comes from
                // contentTransferEncoding.
                if (isTrashed) {
                    if (connectionState == StageUnsubscribe) {
                        if (isCompleted)
                            HR = lastDate;
                    }
                    else {
                        HR = contentTransferEncoding;
                    }
                }

                if (HR != null && HR.Length > 0) {
                    if (StringUtil.EqualsIgnoreCase(HR, "quoted-printable")) {
                        EncodedBytes = ReadPartData(2, Body);
                        // A quoted-printable chunk ending in "=" is a soft line break, so no CRLF
                        // is appended and the next chunk joins it.
                        AppendCrLf = !Body.EndsWith("=", StringComparison.Ordinal);
                    }
                    else if (StringUtil.EqualsIgnoreCase(HR, "base64")) {
                        if (PendingLines != null) {
                            // Base64 is decoded in 4-character groups. With a 10-character body,
                            // the last 2 characters go to PendingLines and 8 are decoded now. When
                            // PendingLines is null, nothing is carried over.
                            if (Body.Length % 4 != 0) {
                                int remainder = Body.Length % 4;
                                PendingLines.AppendText(StringUtil.SubstringFrom(Body, Body.Length - remainder));
                                Body = StringUtil.Substring(Body, 0, Body.Length - remainder);
                            }
                        }
                        EncodedBytes = ReadPartData(1, Body);
                        AppendCrLf = false;
                    }
                    else if (!StringUtil.EqualsIgnoreCase(HR, "7bit") && !StringUtil.EqualsIgnoreCase(HR, "8bit") && !StringUtil.EqualsIgnoreCase(HR, "binary")) {
                        // 7bit, 8bit and binary fall through to plain codec conversion. Any other
                        // encoding name is reported through OpenTunnelAsync with SearchReply.
                        await OpenTunnelAsync(SearchReply, "Unknown content encoding \"" + HR + "\"." , GetCancellationToken()).ConfigureAwait(false);
                    }
                }
            }
            catch (MailException Failure) {
                // On a MailException the method returns without writing or buffering anything for
                // this chunk.
                await HandleErrorAsync(Failure).ConfigureAwait(false);
                OnError(Failure);
                return;
            }

            if (EncodedBytes == null) {
                EncodedBytes = codec.GetBytes(Body);
            }

            if (AppendCrLf) {
                byte[] extended = new byte[EncodedBytes.Length + 2];
                Array.Copy((Array)EncodedBytes, 0, (Array)extended, 0, EncodedBytes.Length);
                Array.Copy((Array)LicenseChecker.CrLf, 0, (Array)extended, EncodedBytes.Length, 2);
                EncodedBytes = extended;
                // Body also gets the CRLF, so the text given to FetchRangeAsync matches the bytes
                // produced.
                Body += "\r\n";
            }

            // With pending output the bytes are written directly; otherwise they accumulate in
            // messageBuffer.
            if (HasPendingData2()) {
                try {
                    await WriteBlockAsync(EncodedBytes, LicenseChecker.Empty).ConfigureAwait(false);
                }
                catch (MailException e) {
                    OnError(e);
                    await HandleErrorAsync(e).ConfigureAwait(false);
                }
            }
            else {
                messageBuffer.SetOrAppend(EncodedBytes);
            }

            // ContentOffset is passed through unchanged, unlike the running offset used for the
            // headers.
            await FetchRangeAsync(1, ContentOffset, Body).ConfigureAwait(false);
        }
        #endregion

        #region RawCommandAsync - wait for a response with a temporary current folder
        private async Task RawCommandAsync(String NewValue, int Kind) {
            String SavedValue = currentFolder;
            currentFolder = NewValue;
            try {
                // Kind 1 waits with 5 and any other Kind with 4, while currentFolder holds
                // NewValue.
                await WaitForResponseAsync(Kind == 1 ? 5 : 4).ConfigureAwait(false);
            } finally {
                // The previous folder is restored even when the wait throws or is cancelled.
                currentFolder = SavedValue;
            }
        }
        #endregion
    }
}
