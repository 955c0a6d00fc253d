using System;
using System.Threading.Tasks;

namespace TlsHandshake
{
    internal partial class ImapClient : TransferSession, IMailSession
    {
        /// <summary>
        /// Sends a command line without requiring an OK reply.
        /// </summary>
        private async Task CreateMailboxAsync(string argument, bool flag)
        {
            // Any reply is accepted.
            await ListFoldersAsync(argument, flag, false).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends a command line, reports it and the reply, and optionally requires an OK reply.
        /// </summary>
        private async Task ListFoldersAsync(string line, bool loginEnabled, bool expectOk)
        {
            // With both conditions true the progress report shows "******" instead of the line,
            // keeping login text out of progress.
            if (loginEnabled && GetVerifyPeer())
            {
                await NotifyProgressAsync(0, "******", GetCancellationToken()).ConfigureAwait(false);
            }
            else
            {
                await NotifyProgressAsync(0, line, GetCancellationToken()).ConfigureAwait(false);
            }
            await ChangeDirectoryAsync(line, "\r\n").ConfigureAwait(false);
            // The reply is reported in full even when the command was masked.
            await NotifyProgressAsync(1, ResponseText, GetCancellationToken()).ConfigureAwait(false);
            // The reply must start with the pending tag, a space, OK and a space, compared
            // ordinally; with tag 7 only "7 OK ..." passes, so "7 NO", "7 OK" without text and
            // untagged "* OK" lines all throw.
            if (expectOk && !ResponseText.StartsWith(pendingIndex.ToString() + " OK ", StringComparison.Ordinal))
            {
                throw new MailException(FetchFlagsReply, "IMAP protocol error. " + ResponseText + ".");
            }
        }

        /// <summary>
        /// Waits for the response to the given command code.
        /// </summary>
        private async Task FetchMessageAsync(int code)
        {
            await WaitForResponseAsync(code).ConfigureAwait(false);
        }

        /// <summary>
        /// Stores the response and continues with the matching phase.
        /// </summary>
        private async Task BeginCommandAsync(string response)
        {
            // A null response is stored as empty, so rootFolder is never null here.
            rootFolder = response != null ? response : "";
            if (isSelected && StringUtil.Matches(response, "IDLE"))
            {
                await FetchMessageAsync(PhaseWrite).ConfigureAwait(false);
            }
            else
            {
                await FetchMessageAsync(StageAcl).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Selects a mailbox while the recent flag is set.
        /// </summary>
        private async Task SelectMailboxScopedAsync(string name)
        {
            isRecentSeen = true;
            try
            {
                await SelectMailboxAsync(name).ConfigureAwait(false);
            }
            finally
            {
                // The flag is cleared even when selecting throws.
                isRecentSeen = false;
            }
        }

        /// <summary>
        /// Sends a command with an empty argument.
        /// </summary>
        private async Task SendEmptyAsync(int sequence)
        {
            await SendFlagCommandAsync(sequence, "").ConfigureAwait(false);
        }
    }
}
