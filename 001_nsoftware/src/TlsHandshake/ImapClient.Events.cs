using System;
using System.Threading;
using System.Threading.Tasks;
using ipworks;
using Common;

namespace TlsHandshake {
    internal partial class ImapClient : TransferSession, IMailSession {
#pragma warning disable
        #region Methods

        private async Task FireEndTransferAsync(int delay, CancellationToken cancelToken) { //FireEndTransfer
            // With no attached session, every notification is silently dropped.
            if (connection != null)
                await connection.FireEndTransfer(delay, cancelToken).ConfigureAwait(false);
        }

        private async Task FireHeaderAsync(string headerName, string headerValue) { //FireHeader
            if (connection != null)
                await connection.FireHeader(headerName, headerValue, _NRH()).ConfigureAwait(false);
        }

        private async Task ExecuteCommandAsync(string command, string argument, bool isSilent) {
            // An empty command name marks a continuation line, which is appended to the last
            // recorded header instead of starting a new one.
            if (command.Length == 0) {
                if (headers.Count > 0 && (selectedIndex == -1 || headers.Count <= selectedIndex)) {
                    ((Directive)ArrayHelper.GetLastObject(headers)).AppendValueWithSeparator(argument, isSilent);
                }
            }
            else if (selectedIndex == -1 || headers.Count < selectedIndex) {
                headers.Add(new Directive(command, argument));
            }

            // This runs for every header line, including continuation lines and lines past the
            // recording limit.
            await AuthenticateAsync(command, argument).ConfigureAwait(false);
        }

        #region IdleInfo
        private async Task FireIdleInfoAsync(string folder, bool[] flags) { //FireIdleInfo
            if (connection != null)
                await connection.FireIdleInfo(folder, flags, _NRH()).ConfigureAwait(false);
        }
        #endregion //IdleInfo

        private async Task FireMailboxACLAsync(string mailbox, string user, string rights) { //FireMailboxACL
            if (connection != null)
                await connection.FireMailboxACL(mailbox, user, rights, _NRH()).ConfigureAwait(false);
        }

        #region MailboxList
        private async Task FireMailboxListAsync(string reference, string pattern, string root) { //FireMailboxList
            // The limit rule here matches messages: -1 means no limit, 0 means none, and a
            // positive value caps the number of mailboxes.
            if (itemIndex == -1 || (itemIndex > 0 && GetMailboxCount() < itemIndex)) {
                TextTriple mailbox = new TextTriple(reference, pattern, root);
                mailboxes.Add(mailbox);
            }

            if (connection != null)
                await connection.FireMailboxList(reference, pattern, root, _NRH()).ConfigureAwait(false);
        }
        #endregion //MailboxList

        #region MessageInfo
        private async Task FireMessageInfoAsync(string currentFolder, string currentSender, string currentRecipient, string mailbox, string number, string subject, string from, string to, long size) { //FireMessageInfo
            // These fields are set before the limit check, so they hold the latest message's
            // values even when that message is not recorded.
            capabilities = currentFolder;
            namespacePrefix = currentSender;
            loginUser = currentRecipient;
            // A limit of -1 records every message, 0 records none, and a positive limit stops
            // recording once that many entries exist. For example, a limit of 3 keeps the first
            // three messages.
            if (mailboxIndex == -1 || (mailboxIndex > 0 && GetToListCount() < mailboxIndex)) {
                RecordEntry entry = new RecordEntry(mailbox, number, subject, from, to, size, currentFolder, currentSender, currentRecipient);
                toList.Add(entry);
            }

            // While isRecentSeen is set, the session is not notified, but the message is still
            // recorded above.
            if (connection != null && !isRecentSeen)
                await connection.FireMessageInfo(mailbox, number, subject, from, to, size, _NRH()).ConfigureAwait(false);
        }
        #endregion //MessageInfo

        #region MessagePart
        private async Task FireMessagePartAsync(string mailbox, long number, string part, string contentType, string charset, string encoding, string fileName, string data, string tag) { //FireMessagePart
            // Parts follow the same limit rule as messages: -1 means no limit and 0 records
            // nothing.
            if (recipientIndex == -1 || (recipientIndex > 0 && GetAttachmentCount() < recipientIndex)) {
                TaggedRecord record = new TaggedRecord(mailbox, number, part, contentType, charset, encoding, fileName, data, tag);
                attachments.Add(record);
            }

            // While isRecentSeen is set, parts are recorded but not passed on to the session.
            if (connection != null && !isRecentSeen)
                await connection.FireMessagePart(mailbox, number, part, contentType, charset, encoding, fileName, data, tag, _NRH()).ConfigureAwait(false);
        }
        #endregion //MessagePart

        private async Task FireErrorAsync(int code, string message, CancellationToken cancelToken) { //FireError
            if (connection != null)
                await connection.FireError(code, message, cancelToken).ConfigureAwait(false);
        }

        private async Task FireLaunchBrowserAsync(string[] urls, string[] arguments, CancellationToken cancelToken) { //FireLaunchBrowser
            if (connection != null)
                await connection.FireLaunchBrowser(urls, arguments, cancelToken).ConfigureAwait(false);
        }

        private async Task FireLogAsync(int level, string category, string text, CancellationToken cancelToken) { //FireLog
            if (connection != null)
                await connection.FireLog(level, category, text, cancelToken).ConfigureAwait(false);
        }

        private async Task FireSSLServerAuthenticationAsync(byte[] certificate, string targetHost, string ciphers, string protocols, bool[] options, CancellationToken cancelToken) { //FireSSLServerAuthentication
            if (connection != null)
                await connection.FireSSLServerAuthentication(certificate, targetHost, ciphers, protocols, options, cancelToken).ConfigureAwait(false);
        }

        private async Task FireSSLStatusAsync(string target, CancellationToken cancelToken) { //FireSSLStatus
            if (connection != null)
                await connection.FireSSLStatus(target, cancelToken).ConfigureAwait(false);
        }

        #endregion // Methods
#pragma warning restore
    }
}
