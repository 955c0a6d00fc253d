/*
 * Builds and sends tagged IMAP command lines and, when asked, reads the server's replies until the
 * command completes. SearchMessagesAsync does all of this work; ChangeFlagsAsync and the
 * SendSimpleCommandAsync overloads only forward to it with a fixed flush flag and null for any
 * argument they do not take. While replies are read, untagged lines are passed to handlers chosen
 * by the shared fetchCount and connectionState fields. SendDoneAsync writes a bare DONE line, and
 * only while connectionState equals PhaseWrite.
 */
#pragma warning disable 1591

namespace TlsHandshake
{
    using System;
    using System.Threading.Tasks;

    using Common;

    internal partial class ImapClient : TransferSession, IMailSession
    {
        /// <summary>
        /// A null argument or literal is left out of the command. Without flushRequired the line is
        /// written and no reply is read, so ResponseText keeps whatever an earlier read left in it.
        /// </summary>
        private async Task SearchMessagesAsync(string command, string firstArgument, string secondArgument, string literal, bool flushRequired)
        {
            TextBuilder line = new TextBuilder();
            TextBuilder logged = new TextBuilder();
            // pendingIndex is incremented before use, so each command gets a new tag; with
            // pendingIndex at 4 the tag is "5" and the line begins "5 ".
            string pendingName = StringUtil.FromInt(++pendingIndex);
            line.AppendString(pendingName).AppendChar(' ');
            line.AppendString(command);
            // The logged copy holds the same text as the wire line until an argument is masked
            // below.
            logged.AppendBuilder(line);
            if (firstArgument != null)
            {
                // An empty argument is sent as "" (a quoted empty string), so the server still
                // sees an argument in that position.
                line.AppendString(" ").AppendString(firstArgument.Length > 0 ? firstArgument : "\"\"");
                // When GetVerifyPeer() is true, the log gets "******" with no leading space in
                // place of the XOAUTH2 argument; the wire line is unchanged.
                if (command.Equals("AUTHENTICATE XOAUTH2") && GetVerifyPeer())
                    logged.AppendString("******");
                else
                    logged.AppendString(" ").AppendString(firstArgument.Length > 0 ? firstArgument : "\"\"");
            }
            if (secondArgument != null)
            {
                line.AppendString(" ");
                logged.AppendString(" ");

                line.AppendString(secondArgument.Length > 0 ? secondArgument : "\"\"");

                // The same masking applies to the second LOGIN argument, so the log shows the
                // first argument followed by "******".
                if (command.Equals("LOGIN") && GetVerifyPeer())
                    logged.AppendString("******");
                else
                    logged.AppendString(secondArgument.Length > 0 ? secondArgument : "\"\"");
            }
            if (literal != null)
            {
                // The size counts bytes in textEncoding, not characters; "abc" gives " {3}" when
                // each character encodes to one byte.
                int size = textEncoding.ToBytes(literal).Length;
                line.AppendString(" {").AppendObject(size).AppendString("}");
                logged.AppendString(" {").AppendObject(size).AppendString("}");
            }
            string pendingValue = line.ToText();
            // Progress level 0 reports outgoing text. The masked copy is used only when
            // GetVerifyPeer() is true.
            if (GetVerifyPeer())
                await NotifyProgressAsync(0, logged.ToText(), GetCancellationToken()).ConfigureAwait(false);
            else
                await NotifyProgressAsync(0, pendingValue, GetCancellationToken()).ConfigureAwait(false);
            await SendCommandLineAsync(pendingValue + "\r\n").ConfigureAwait(false);
            if (flushRequired)
                await ReadResponseAsync().ConfigureAwait(false);
            if (literal != null)
            {
                await NotifyProgressAsync(1, ResponseText, GetCancellationToken()).ConfigureAwait(false);
                await NotifyProgressAsync(0, literal, GetCancellationToken()).ConfigureAwait(false);
                await SendCommandLineAsync(literal).ConfigureAwait(false);
                // After the literal, ByteArrays.Default is written through SendBytesAsync2.
                await SendBytesAsync2(ByteArrays.Default).ConfigureAwait(false);
            }

            // Each pass reports the current line at level 1, handles it by its first characters,
            // and then reads the next line at the bottom. The loop ends on a tagged OK, or on "+"
            // while connectionState is 2. A tagged reply without OK throws.
            while (flushRequired)
            {
                await NotifyProgressAsync(1, ResponseText, GetCancellationToken()).ConfigureAwait(false);

                if (ResponseText.StartsWith("*", StringComparison.Ordinal))
                {
                    // fetchCount is checked before connectionState, so the StageCompress and
                    // PhaseDone cases override the state switch.
                    if (fetchCount == StageCompress)
                    {
                        // In state 9 the line is stored in lastError. Otherwise "* SORT 3 1 2"
                        // becomes the search key "3,1,2", and any other untagged line sets the key
                        // to "".
                        if (connectionState == 9)
                            lastError = ResponseText;
                        else
                            SetSearchKey(ResponseText.StartsWith("* SORT ", StringComparison.Ordinal) ? StringUtil.SubstringFrom(ResponseText, 7).Replace(' ', ',') : "");
                    }
                    else if (fetchCount == PhaseDone)
                    {
                        await ReadResponseAsync2().ConfigureAwait(false);
                    }
                    else
                    {
                        // Any state not listed here leaves the untagged line unhandled.
                        switch (connectionState)
                        {
                            case 1:
                            case 4:
                            case 5:
                            case 52:
                                ParseSelectResponse();
                                break;
                            case 9:
                                // In state 9, a FETCH line that CheckMailboxStatus rejects is
                                // stored in lastError, unless fetchCount equals StageId.
                                if (fetchCount != StageId)
                                {
                                    if (!CheckMailboxStatus("FETCH"))
                                        lastError = ResponseText;
                                }
                                else
                                    await ReadResponseAsync2().ConfigureAwait(false);
                                break;
                            case 15:
                            case 16:
                                await SendLoginAsync().ConfigureAwait(false);
                                break;
                            case 19:
                            case 50:
                                await ReadResponseAsync2().ConfigureAwait(false);
                                break;
                            case 20:
                                await DisconnectAsync3().ConfigureAwait(false);
                                break;
                            case 21:
                            case 22:
                                await ListMailboxesAsync().ConfigureAwait(false);
                                break;
                            case 31:
                                await NoopAsync().ConfigureAwait(false);
                                break;
                            case 51:
                                await FetchBodyAsync().ConfigureAwait(false);
                                break;
                            case 54:
                                // State 54 keeps the raw untagged line in headerName.
                                headerName = ResponseText;
                                break;
                        }
                    }
                }
                else if (ResponseText.StartsWith("+", StringComparison.Ordinal))
                {
                    // In any other state a continuation line is skipped and reading goes on.
                    if (connectionState == 2)
                        break;
                }
                else if (ResponseText.StartsWith(pendingName, StringComparison.Ordinal))
                {
                    // The tag must be followed by " OK "; with tag "5", the reply "5 NO failed"
                    // throws a MailException that carries the reply text.
                    if (ResponseText.StartsWith(pendingName + " OK ", StringComparison.Ordinal))
                        break;
                    throw new MailException(FetchFlagsReply, "IMAP protocol error. " + ResponseText + ".");
                }
                await ReadResponseAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Always reads replies, because it passes true as flushRequired.
        /// </summary>
        private async Task ChangeFlagsAsync(string firstArgument, string secondArgument, string thirdArgument, string fourthArgument)
        {
            await SearchMessagesAsync(firstArgument, secondArgument, thirdArgument, fourthArgument, true).ConfigureAwait(false);
        }

        /// <summary>
        /// The arguments that are not taken are passed as null, so they are left out of the command
        /// line.
        /// </summary>
        private async Task SendSimpleCommandAsync(string argument)
        {
            await ChangeFlagsAsync(argument, null, null, null).ConfigureAwait(false);
        }

        private async Task SendSimpleCommandAsync(string firstArgument, string secondArgument)
        {
            await ChangeFlagsAsync(firstArgument, secondArgument, null, null).ConfigureAwait(false);
        }

        private async Task SendSimpleCommandAsync(string firstArgument, string secondArgument, string thirdArgument)
        {
            await ChangeFlagsAsync(firstArgument, secondArgument, thirdArgument, null).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns false and sends nothing unless connectionState equals PhaseWrite. Otherwise it
        /// writes the untagged line DONE, which ends an IMAP IDLE, reports it at level 0 and
        /// returns true.
        /// </summary>
        private async Task<bool> SendDoneAsync()
        {
            if (connectionState != PhaseWrite)
                return false;
            await SendCommandLineAsync("DONE\r\n").ConfigureAwait(false);
            await NotifyProgressAsync(0, "DONE", GetCancellationToken()).ConfigureAwait(false);
            return true;
        }
    }

}
#pragma warning restore 1591
