/*
 * Connects a POP3 session on top of TransferSession, parses the STAT reply, and reads or writes
 * named settings. Connecting clears the per-session fields and then calls ReceiveAsync and
 * WaitForCompletionAsync in an order chosen by mode. ProcessOptionAsync checks its own keys first,
 * then contextHolder, then the base handler. The other methods are thin wrappers that pass a fixed
 * code to RetrieveAsync or forward to another helper.
 */
using System.Threading.Tasks;

namespace TlsHandshake {
    internal partial class Pop3Session : TransferSession, IMailSession {
        private async Task ConnectMailServerAsync() {
            // These are cleared before any network step, so if connecting fails they do not keep
            // values from an earlier session.
            port = 0;
            totalSize = 0;
            timestamp = null;
            await NotifyProgressAsync(2, "Connecting to mail server.", GetCancellationToken()).ConfigureAwait(false);
            await CompleteUploadAsync().ConfigureAwait(false);
            ResetSession(1);
            bool tlsStarted = false;
            int mode = GetIpVersion();
            // Mode 0 becomes mode 2 only when the remote port equals Pop3Port; mode 1 never does.
            if (mode == 0 && GetRemotePort() == Pop3Port) {
                mode = 2;
            }
            switch (mode) {
                case 0:
                case 1:
                    await ReceiveAsync().ConfigureAwait(false);
                    break;
                case 2:
                    // In mode 2 the completion wait runs before STLS is sent, and tlsStarted skips
                    // the wait after the switch. Modes 0 and 1, and any value the switch does not
                    // match, wait once after the switch instead.
                    await WaitForCompletionAsync().ConfigureAwait(false);
                    tlsStarted = true;
                    await SendAuthAsync("STLS").ConfigureAwait(false);
                    await ReceiveAsync().ConfigureAwait(false);
                    break;
            }
            if (!tlsStarted) {
                await WaitForCompletionAsync().ConfigureAwait(false);
            }
        }
        private async Task StatAsync() {
            await SendAuthAsync("STAT").ConfigureAwait(false);
            // The space search starts at index 5, so a one-digit first number still works: with
            // "+OK 2 320" the space is found at 5, the first number starts at 4 and the second at
            // 6. If either field is not numeric, the parse throws.
            int spaceIndex = ResponseText.IndexOf(' ', 5);
            string value = StringUtil.SubstringBetween(ResponseText, 4, spaceIndex);
            port = int.Parse(value);
            value = StringUtil.SubstringFrom(ResponseText, spaceIndex + 1);
            totalSize = long.Parse(value);
        }
        private async Task<string> ProcessOptionAsync(ConfigEntry entry) {
            // For each key, a flag entry returns the current value as text, and any other entry
            // stores the new value and returns an empty string.
            if (entry.KeyEquals("MaxHeaders")) {
                if (entry.IsFlag()) {
                    return recipientIndex.ToString();
                }
                recipientIndex = entry.GetInt();
                return "";
            }
            if (entry.KeyEquals("IncludeHeaders")) {
                if (entry.IsFlag()) {
                    return isSecure.ToString();
                }
                isSecure = entry.GetBool();
                return "";
            }
            if (entry.KeyEquals("GetMessageSize")) {
                if (entry.IsFlag()) {
                    return isStarted.ToString();
                }
                isStarted = entry.GetBool();
                return "";
            }
            if (entry.KeyEquals("AuthorizationIdentity")) {
                if (entry.IsFlag()) {
                    return userName ?? "";
                }
                userName = entry.GetValue();
                return "";
            }
            if (entry.KeyEquals("AutoDecodeHeaders")) {
                if (entry.IsFlag()) {
                    return IsEnabled().ToString();
                }
                SetEnabled(entry.GetBool());
                return "";
            }
            if (entry.KeyEquals("PopulateMessageText")) {
                if (entry.IsFlag()) {
                    return isReady.ToString();
                }
                isReady = entry.GetBool();
                return "";
            }
            if (entry.KeyEquals("charset") || entry.KeyEquals("encoding")) {
                // Charset and encoding values are also kept in logFile, but the entry still goes
                // on to the base handler, which produces the result.
                if (!entry.IsFlag()) {
                    logFile = entry.GetRawValue();
                }
                return await BaseExecuteCommandAsync(entry).ConfigureAwait(false);
            }
            if (entry.KeyEquals("AllowTerminationOctetInBody")) {
                if (entry.IsFlag()) {
                    return isClosed.ToString();
                }
                isClosed = entry.GetBool();
                return "";
            }
            // Keys not matched above go to contextHolder first and reach the base handler only if
            // contextHolder declines them.
            if (contextHolder.HandlesOption(entry)) {
                return await contextHolder.ProcessOptionAsync(entry).ConfigureAwait(false);
            }
            return await BaseExecuteCommandAsync(entry).ConfigureAwait(false);
        }
        private async Task WaitForCompletionAsync() {
            await RetrieveAsync(1).ConfigureAwait(false);
        }
        private async Task BaseResetAsync() {
            await RetrieveAsync(4).ConfigureAwait(false);
        }
        private async Task ResetPendingCountAsync() {
            await BaseResetAsync().ConfigureAwait(false);
            // This is cleared only after the reset completes, so if BaseResetAsync throws,
            // pendingCount keeps its old value.
            pendingCount = 0;
        }
        private async Task RetrieveMode2Async() {
            await RetrieveAsync(2).ConfigureAwait(false);
        }
        private async Task RetrieveMode7Async() {
            await RetrieveAsync(7).ConfigureAwait(false);
        }
        private async Task RetrieveMode8Async() {
            await RetrieveAsync(8).ConfigureAwait(false);
        }
        private async Task<string> NormalizeDateAsync(string key) {
            // Nothing here is awaited, so the method completes synchronously.
            return DateTimeValue.NormalizeDateString(key);
        }
        private async Task<long> GetMessageCountAsync() {
            return await GetNewMessageCountAsync().ConfigureAwait(false);
        }
    }
}
