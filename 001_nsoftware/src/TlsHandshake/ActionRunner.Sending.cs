/*
 * Sends SMTP-style commands and message data for a mail session, either by replaying a queued file
 * or by building a transaction from the session's sender, recipients and body. SendQueuedFileAsync
 * renames the queued file to a ".sending" copy and sends its lines as commands up to "DATA". It
 * then streams the remaining bytes in chunks and finally marks the file ".sent", deletes it, or
 * marks it ".failed". WriteBodyAsync checks the sender and recipients, then writes the FROM, RCPT
 * TO and DATA commands, the header, the body and the closing ".". SendRawAsync greets with EHLO,
 * falling back to HELO.
 */
using System;
using System.Threading.Tasks;
using Common;
namespace TlsHandshake {
    internal partial class ActionRunner : TransferSession, IMailSession {

        /// <summary>
        /// Every command line goes through WriteToStreamAsync with a null second argument, unlike
        /// WriteBodyAsync, which passes this.connection.
        /// </summary>
        public async Task ReadCommandAsync(string line) {
            await this.WriteToStreamAsync(line, null).ConfigureAwait(false);
        }

        private async Task SendQueuedFileAsync(string folderPath, string fileName) {
            this.ResetSession();
            Common.LocalFile file = null;
            Common.FileWriter reader = null;
            // The separator is appended only when missing, so "q" and "q/" both give the path
            // "q/name".
            if(!folderPath.EndsWith(Common.LocalFile.Separator, StringComparison.Ordinal)) {
                folderPath += Common.LocalFile.Separator;
            }
            string path = (folderPath + fileName);
            // The path up to its last "." is the base for status names; for example "q/msg.eml"
            // gives "q/msg", so the file becomes "q/msg.sending".
            string text = StringUtil.Substring(path, 0, path.LastIndexOf(".", StringComparison.Ordinal));
            bool sent = false;
            try {
                file = new Common.LocalFile(path);
                // The file is renamed before anything is sent, so if the rename fails, error 306
                // is raised and no command goes out.
                if(!file.RenameTo(new Common.LocalFile((text + ".sending")))) {
                    throw new MailException(306, ("Could not create file \"" + text) + ".sending\".");
                }
                // The file now points to the renamed copy, so the finally block renames or deletes
                // the ".sending" file.
                file = new Common.LocalFile((text + ".sending"));
                reader = new Common.FileWriter(file.GetPath(), "r");
                if(this.encodeHeaders) {
                    await this.ReadCommandAsync("RSET").ConfigureAwait(false);
                }
                string line = "";
                // Lines are sent as commands until an empty line or the "DATA" line; everything
                // after that is read as raw bytes.
                while((line = reader.ReadLine()).Length > 0) {
                    await this.ReadCommandAsync(line).ConfigureAwait(false);
                    if(line.Equals("DATA")) {
                        break;
                    }
                }
                // The chunk size comes from GetPriority, where 0 means a 65536-byte buffer.
                int len = ((this.GetPriority() == 0) ? 65536 : this.GetPriority());
                byte[] buffer = new byte[len];
                int count = 0;
                // FlushAsync before the chunk loop and CloseAsync after it bracket the transfer,
                // the same pairing that WriteBodyAsync uses.
                await this.FlushAsync(0, this.GetCancellationToken()).ConfigureAwait(false);
                while((count = await reader.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0) {
                    await this.SendSegmentAsync(buffer, 0, count, 2).ConfigureAwait(false);
                }
                await this.CloseAsync(0, this.GetCancellationToken()).ConfigureAwait(false);
                await this.ReadCommandAsync(null).ConfigureAwait(false);
                // This is set only after the whole sequence finishes, so any exception leaves it
                // false and the finally block renames the file to ".failed".
                sent = true;
                line = null;
                buffer = null;
            }
            catch (System.IO.IOException) {
                // Only IOException is turned into error 305; other exceptions pass through
                // unchanged after the finally block runs.
                throw new MailException(305, "Could not read file.");
            }
            finally {
                try {
                    // Errors on close are swallowed so they cannot hide the outcome handled below.
                    reader?.Close();
                }
                catch (System.IO.IOException ) {
                }
                // On success the file is kept as ".sent" when isConnected is true; otherwise the
                // ".sending" file is deleted.
                if(sent) {
                    if(this.isConnected) {
                        if(!file.RenameTo(new Common.LocalFile((text + ".sent")))) {
                            throw new MailException(306, ("Could not create file \"" + text) + ".sent\".");
                        }
                    }
                    else if(!file.Delete()) {
                        throw new MailException(304, ("Could not delete file \"" + text) + ".sending\".");
                    }
                }
                else if(!file.RenameTo(new Common.LocalFile((text + ".failed")))) {
                    throw new MailException(306, ("Could not create file \"" + text) + ".failed\".");
                }
            }
        }

        private async Task WriteBodyAsync(string verb) {
            // Both checks run before any command, so an invalid message sends nothing.
            if(this.fromAddress.Length == 0) {
                throw new MailException(ErrorNotConnected, "Please specify a sender (From).");
            }
            bool hasTo = false;
            for(int i = 0; i < this.recipientList.Count; i++) {
                if(this.GetRecipient(i).GetRank() == RecipientType.To) {
                    hasTo = true;
                    break;
                }
            }
            // At least one To recipient is required unless isDraft is set.
            if(!hasTo && !this.isDraft) {
                throw new MailException(ErrorInvalidState, "Please specify a recipient (To).");
            }
            if((this.connection == null) && this.encodeHeaders) {
                await this.ReadCommandAsync("RSET").ConfigureAwait(false);
            }
            // customHeader, when non-empty, replaces fromAddress as the source passed to
            // ExtractAddress.
            await this.WriteToStreamAsync(((verb + " FROM:<") + this.ExtractAddress(((this.customHeader.Length > 0) ? this.customHeader : this.fromAddress)) + ">"), this.connection).ConfigureAwait(false);
            for(int i = 0; i < this.recipientList.Count; i++) {
                NamedTag recipient = this.GetRecipient(i);
                // Recipients with empty text are skipped without a command.
                if(recipient.GetText().Length == 0) {
                    continue;
                }
                try {
                    // A non-empty URL is appended after the bracket, giving for example "RCPT
                    // TO:<a@b> X".
                    string text = ((recipient.GetUrl().Length > 0) ? (" " + recipient.GetUrl()) : "");
                    await this.WriteToStreamAsync(((("RCPT TO:<" + recipient.GetText()) + ">") + text), this.connection).ConfigureAwait(false);
                }
                catch (MailException ex) {
                    // A rejected recipient is reported and skipped only when the flag for its rank
                    // is false: isAutoFlush for To, keepAlive for Cc, isAuthenticated for Bcc. In
                    // every other case the exception aborts the send.
                    if ((recipient.GetRank() == RecipientType.To && !this.isAutoFlush) || (recipient.GetRank() == RecipientType.Cc && !this.keepAlive) || (recipient.GetRank() == RecipientType.Bcc && !this.isAuthenticated)) {
                        await this.ReportErrorAsync(ex).ConfigureAwait(false);
                    }
                    else {
                        throw ex;
                    }
                }
            }
            await this.WriteToStreamAsync("DATA", this.connection).ConfigureAwait(false);
            await this.SendStringAsync((this.GetRawMessage() + "\r\n"), this.connection).ConfigureAwait(false);
            byte[] body = this.GetBodyBytes();
            long remaining = this.GetRemainingLength();
            // With a 100-byte body and 0 remaining, num is 100 and the data block is sent.
            long num = remaining + body.Length;
            // The source stream is used only when nothing remains pending and its base stream is
            // readable.
            bool hasStream = (remaining == 0 && this.SourceStream != null && this.SourceStream.baseStream != null && this.SourceStream.baseStream.CanRead);
            if(num != 0 || hasStream) {
                // The segment total and write offset are set before FlushAsync starts the
                // transfer.
                this.Segments[0].Total = num;
                this.WriteOffset = 0L;
                await this.FlushAsync(0, this.GetCancellationToken()).ConfigureAwait(false);
                ByteBuffer buffer = new ByteBuffer().SetAllContent(body);
                // The in-memory body is dot-stuffed before it is sent.
                await this.SendBlockAsync((MimeEncoding.DotStuffMessage(buffer)).ToArray(), 2, this.connection).ConfigureAwait(false);
                if(remaining != 0) {
                    // A non-zero remaining length means more content is read from LocalPath after
                    // the body.
                    await this.RetrieveToStreamAsync(this.LocalPath, 2, 1, false, this.connection).ConfigureAwait(false);
                }
                if(hasStream) {
                    try {
                        await this.TransferStreamAsync(this.SourceStream, 2, 1, false, this.connection);
                    }
                    catch (Exception){
                        throw;
                    }
                }
                await this.CloseAsync(0, this.GetCancellationToken()).ConfigureAwait(false);
            }
            // The CRLF and "." terminator are written even when the data block was skipped.
            await this.SendStringAsync("\r\n", this.connection).ConfigureAwait(false);
            await this.WriteToStreamAsync(".", this.connection).ConfigureAwait(false);
        }

        private async Task SendRawAsync(string domain) {
            // When isEnabled is set, EHLO is tried first, and any exception it raises falls back
            // to HELO.
            if(this.isEnabled) {
                try {
                    await this.ReadCommandAsync("EHLO " + domain).ConfigureAwait(false);
                }
                catch (Exception){
                    await this.ReadCommandAsync("HELO " + domain).ConfigureAwait(false);
                }
            }
            else {
                await this.ReadCommandAsync("HELO " + domain).ConfigureAwait(false);
            }
        }
    }
}
