/*
 * Thin async wrappers that each forward to one existing FtpSession member. Most send a fixed
 * status code through SendStatusAsync. Some first pass a string to SetSystemType or store it in a
 * field, and the rest return a query method's result or call QuitAsync. Where a value is stored,
 * it is set before the status is sent.
 */
namespace TlsHandshake {
    using System;
    using System.Threading.Tasks;

    internal partial class FtpSession : TransferSession {
        internal async Task PendingCommandAsync(string command)
        {
            // SetSystemType runs first, so status 6 goes out only after the command has been
            // handed over.
            SetSystemType(command);
            await SendStatusAsync(6).ConfigureAwait(false);
        }

        internal async Task PauseFourAsync()
        {
            await SendStatusAsync(4).ConfigureAwait(false);
        }

        internal async Task RefreshAsync()
        {
            // This only awaits QuitAsync and sends no status of its own.
            await QuitAsync().ConfigureAwait(false);
        }

        internal async Task PauseEightAsync()
        {
            await SendStatusAsync(8).ConfigureAwait(false);
        }

        internal async Task PauseNineAsync()
        {
            await SendStatusAsync(9).ConfigureAwait(false);
        }

        internal async Task PauseThreeAsync()
        {
            await SendStatusAsync(3).ConfigureAwait(false);
        }

        internal async Task PauseTwoAsync()
        {
            await SendStatusAsync(2).ConfigureAwait(false);
        }

        internal async Task SaveThenPauseVarAsync(string key)
        {
            SetSystemType(key);
            // This sends the ActionMakeDirectory constant rather than a literal;
            // SaveThenPauseOtherAsync has the same shape with ActionRemoveDirectory.
            await SendStatusAsync(ActionMakeDirectory).ConfigureAwait(false);
        }

        internal async Task<long> CountAsync()
        {
            return await GetRemoteSizeAsync().ConfigureAwait(false);
        }

        internal async Task<string> NameAsync()
        {
            return await ReadListingLineAsync().ConfigureAwait(false);
        }

        internal async Task<string> TitleAsync()
        {
            return await GetCurrentDirectoryAsync().ConfigureAwait(false);
        }

        internal async Task SaveThenPauseOtherAsync(string key)
        {
            SetSystemType(key);
            await SendStatusAsync(ActionRemoveDirectory).ConfigureAwait(false);
        }

        internal async Task SetLabelAsync(string label)
        {
            // The label is stored before status 7 is sent, so anything the send reads from
            // lastListingLine sees the new label.
            lastListingLine = label;
            await SendStatusAsync(7).ConfigureAwait(false);
        }

        internal async Task PauseVarAsync()
        {
            await SendStatusAsync(Phase24).ConfigureAwait(false);
        }

        internal async Task SetValueAsync(string value)
        {
            // A null value becomes an empty string, so homeDirectory is never null after this
            // call; null gives "" and "/pub" stays "/pub".
            homeDirectory = value != null ? value : "";
            await SendStatusAsync(Phase17).ConfigureAwait(false);
        }
    }
}
