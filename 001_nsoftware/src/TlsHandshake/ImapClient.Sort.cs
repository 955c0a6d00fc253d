/*
 * Adds three IMAP operations to ImapClient: sending a SORT or UID SORT command built from the
 * client's settings, leaving IDLE by sending DONE, and reading a response whose lines may end in
 * {n} literal markers. SortAsync and StopIdleAsync set shared state (fetchCount, connectionState)
 * before a call and then rely on it while the connection is driven. ReadLiteralResponseAsync joins
 * all lines and literal bytes into ResponseText, passing literal chunks to segment 1 as they
 * arrive, and resets the Transport2 read limit, outbound data and busy flag afterwards.
 */
using System;
using System.Threading.Tasks;
using Common;
namespace TlsHandshake 
{
    internal partial class ImapClient : TransferSession, IMailSession
    {
        /// <summary>
        /// Does nothing when commandText is empty; otherwise a mailbox must already be selected,
        /// and lastError is cleared before the command is sent.
        /// </summary>
        internal async Task SortAsync()
        {
            if(commandText.Length > 0)
            {
                RequireSelectedMailbox();
                lastError = "";
                // Parentheses are added only where GetReference() lacks them, so commandText
                // "REVERSE DATE" with a bare reference gives "(REVERSE DATE)" and, with the
                // defaults below, the arguments "(REVERSE DATE) UTF-8 ALL".
                string sortCriteria = (GetReference().StartsWith("(", StringComparison.Ordinal) ? "" : "(") + commandText + (GetReference().EndsWith(")", StringComparison.Ordinal) ? "" : ")");
                string charset = GetCharset().Length > 0 ? GetCharset() : "UTF-8";
                // The search part uses searchKey if GetSearchKeyText() is non-empty, then
                // subjectPrefix, and "ALL" when both are empty.
                string searchCriteria = GetSearchKeyText().Length > 0 ? searchKey : subjectPrefix.Length > 0 ? subjectPrefix : "ALL";
                // fetchCount holds StageCompress only while the command runs and is set back to 0
                // once the awaited call returns.
                fetchCount = StageCompress;
                // The UID form is chosen when isLoggedIn is true.
                await RenameMailboxAsync(isLoggedIn ? "UID SORT" : "SORT", sortCriteria + " " + charset + " " + searchCriteria).ConfigureAwait(false);
                fetchCount = 0;
            }
        }
        /// <summary>
        /// Sends the DONE line between two ChangeSecurityAsync calls, with connectionState set to
        /// PhaseWait so the replies that follow can be told apart.
        /// </summary>
        private async Task StopIdleAsync(bool isIdleMode)
        {
            await ChangeSecurityAsync(false).ConfigureAwait(false); ;
            connectionState = PhaseWait;
            await SendCommandLineAsync("DONE\r\n").ConfigureAwait(false);
            await NotifyProgressAsync(0, "DONE", GetCancellationToken()).ConfigureAwait(false);
            await ChangeSecurityAsync(true).ConfigureAwait(false);;
            // In idle mode, keeps driving StartAsync until connectionState returns to 0, so the
            // method ends only after the server has answered DONE.
            while(connectionState != 0 && isIdleMode)
            {
                await StartAsync().ConfigureAwait(false);
            }
            // A command waiting behind the idle state is then started; a MailException from that
            // start is ignored so leaving idle still succeeds.
            if(hasPendingCommand && isIdleMode)
            {
                try
                {
                    await ConnectInternalAsync(false, false).ConfigureAwait(false);
                }
                catch(MailException) {}
            }
        }
        /// <summary>
        /// Reads one full response into ResponseText, following each line that ends in an IMAP
        /// literal marker {n} with exactly n bytes.
        /// </summary>
        private async Task ReadLiteralResponseAsync()
        {
            int literalLength;
            int bytesRead;
            int chunkSize;
            string chunk = null;
            TextBuilder textBuilder;
            Transport2.SetBusy(true);
            try
            {
                // In the StageUnsubscribe and StageCheck states only a single line is read and no
                // literals are handled.
                if(connectionState != StageUnsubscribe && connectionState != StageCheck)
                {
                    textBuilder = new TextBuilder();
                    do
                    {
                        await ReadGreetingAsync2().ConfigureAwait(false);
                        textBuilder.AppendString(ResponseText);
                        if(ResponseText.EndsWith("}", StringComparison.Ordinal))
                        {
                            int start = ResponseText.LastIndexOf("{", StringComparison.Ordinal) + 1;
                            // The digits between the last '{' and the closing '}' give the byte
                            // count; a line "* 1 FETCH (BODY[] {5}" yields 5, and non-numeric
                            // digits make int.Parse throw.
                            literalLength = int.Parse(StringUtil.Substring(ResponseText, start, ResponseText.Length - 1));
                            textBuilder.AppendString("\r\n");
                            // Segment 1 is told the literal size before any of its bytes are
                            // passed on.
                            Segments[1].ExpectedLength = literalLength;
                            if(literalLength > 0)
                            {
                                if(connectionState != StageRename) await FlushAsync(1, GetCancellationToken()).ConfigureAwait(false);;
                                SetOutboundData(LicenseChecker.Empty);
                                bytesRead = 0;
                                while(bytesRead < literalLength)
                                {
                                    chunkSize = literalLength - bytesRead;
                                    // Each read is capped by the remaining count and by
                                    // GetSendTimeout(), and Transport2's read limit is set to that
                                    // cap.
                                    chunkSize = Math.Min(chunkSize, GetSendTimeout());
                                    Transport2.SetReadLimit(chunkSize);                                    
                                    await ChangeSecurityAsync(true).ConfigureAwait(false);;
                                    await StartAsync().ConfigureAwait(false);
                                    // bytesRead grows only by bytes actually taken from
                                    // ReceiveBuffer, so a pass that receives nothing just loops
                                    // again.
                                    if(ReceiveBuffer.GetLength() > 0)
                                    {
                                        int received = Math.Min(chunkSize, ReceiveBuffer.GetLength());
                                        bytesRead += received;
                                        chunk = StringUtil.Decode(ReceiveBuffer.GetRange(0, received));
                                        ReceiveBuffer.RemoveRange(0, received);
                                        if(connectionState != StageRename) await FetchRangeAsync(1, bytesRead, chunk).ConfigureAwait(false);;
                                        textBuilder.AppendString(chunk);
                                        chunk = null;
                                    }
                                }	                                
                                await ChangeSecurityAsync(false).ConfigureAwait(false);;
                                if(connectionState != StageRename) await CloseAsync(1, GetCancellationToken()).ConfigureAwait(false);;
                                Transport2.SetReadLimit(0);;
                                SetOutboundData(LicenseChecker.Default);
                                // After the literal, the loop reads the text that follows it; in
                                // the example, "hello" then ")" produce "* 1 FETCH (BODY[]
                                // {5}\r\nhello)".
                                continue;
                            }
                        }
                        else
                        {
                            // A line not ending in '}' completes the response, and the accumulated
                            // text replaces ResponseText.
                            ResponseText = textBuilder.ToText();
                            textBuilder = null;
                            return;
                        }
                    } while(true);
                }
                else
                {
                    await ReadGreetingAsync2().ConfigureAwait(false);
                }
            }
            finally
            {
                // The busy flag is cleared even when reading or parsing throws.
                Transport2.SetBusy(false);
            }
        }
    }
}
