/*
 * Builds and sends multipart form uploads over an HTTP connection, and passes connection,
 * transfer, header, cookie, log and error notifications to the owner when the owner implements
 * IHttpUploadEvents. Form and file variables collect in two lists. On a send, DoActionAsync turns
 * each one into a part of a MimeMessage, writes the message to a temporary file, sets a multipart
 * value carrying the message boundary, posts that file through the base class and then deletes the
 * file. A currentAction flag, checked and set under syncRoot, rejects a second send or reset with
 * error 532 while one is still running. Configuration keys for header folding, per-file transfer
 * encoding and the HTTP method are handled here, and all other keys go to the base class.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake
{
    internal class HttpRequestSession : HttpConnection
    {
        /// <summary>
        /// Error code that DoActionAsync throws when a send or reset starts while another one is
        /// still running.
        /// </summary>
        public const int BusyErrorCode = 532;

        /// <summary>
        /// Action codes for DoActionAsync. The value 0 is also the idle value of currentAction, so
        /// the interrupt action never marks the session busy.
        /// </summary>
        private const int ActionInterrupt = 0;

        private const int ActionSend = 1;

        private const int ActionReset = 2;

        /// <summary>
        /// Holds the action now running, or 0 when idle. It is set under syncRoot and cleared in
        /// DoActionAsync's finally block.
        /// </summary>
        private int currentAction;

        /// <summary>
        /// Message builder that form and file parts are appended to on each send. It is created in
        /// the constructor and disposed in Dispose3.
        /// </summary>
        protected internal MimeMessage connection;

        /// <summary>
        /// Stays null unless the owner implements IHttpUploadEvents. Every notification wrapper
        /// below checks it, so when it is null, events are dropped without error.
        /// </summary>
        private IHttpUploadEvents events;

        /// <summary>
        /// List slots may hold null. EnsureFileVar and EnsureFormVar fill such a slot with an empty
        /// entry when it is first read.
        /// </summary>
        private Common.ObjectList fileVars = new Common.ObjectList();

        private Common.ObjectList formVars = new Common.ObjectList();

        public HttpRequestSession(Object owner, Object context) : base(owner, context)
        {
            if (owner is IHttpUploadEvents)
            {
                events = (IHttpUploadEvents)owner;
            }

            // The message is configured here, before any parts are added to it.
            connection = new MimeMessage(null, context);
            connection.SetUseCrlf(false);
            connection.SetMaxParts(-1);
        }

        public override void Dispose3(bool disposing)
        {
            if (connection != null)
            {
                connection.Dispose();
            }
            base.Dispose3(disposing);
        }

        protected internal override async Task<string> HandleRequestAsync(ConfigEntry entry)
        {
            string result;
            // DontFoldHeaders is handled entirely by the MimeMessage, for both reading and
            // writing.
            if (entry.KeyEquals("DontFoldHeaders"))
            {
                result = await this.connection.ProcessOptionAsync(entry).ConfigureAwait(false);
            }
            else if (entry.KeyEquals("FoldHeaders"))
            {
                // FoldHeaders is the inverse of the message's DontFoldHeaders setting. With IsFlag
                // set, the negated value is returned, so true there gives "False". Otherwise the
                // value is stored negated, so "true" stores false.
                if (entry.IsFlag())
                {
                    result = (!this.connection.GetDontFoldHeaders()).ToString() ?? "";
                }
                else
                {
                    this.connection.SetDontFoldHeaders(!entry.GetBool());
                    result = "";
                }
            }
            else if (entry.KeyEquals("FileVarContentTransferEncoding"))
            {
                // GetFileVar checks the index, throwing 202 when it is out of range, and creates
                // an empty entry for a null slot before it is read or written.
                int index = entry.GetIndex();
                if (entry.IsFlag())
                {
                    result = this.GetFileVar(index).GetContentTransferEncoding();
                }
                else
                {
                    this.GetFileVar(index).SetContentTransferEncoding(entry.GetValue());
                    result = "";
                }
            }
            else if (entry.KeyEquals("HTTPMethod"))
            {
                if (entry.IsFlag())
                {
                    // An empty verb is reported as "POST".
                    result = (this.GetVerb().Length == 0 ? "POST" : this.GetVerb());
                }
                else
                {
                    this.SetVerb(entry.GetValue());
                    result = "";
                }
            }
            else
            {
                // Keys not matched above are passed to HttpConnection unchanged.
                result = await base.HandleRequestAsync(entry).ConfigureAwait(false);
            }
            return result;
        }

        public async Task AddFileAsync(string name, string fileName)
        {
            // Only records the name and path. Nothing is sent until a send action builds the
            // parts.
            this.fileVars.Add(new NativeFileVar(name, fileName, null, null));
        }

        public void AddFile(string name, string fileName)
        {
            this.fileVars.Add(new NativeFileVar(name, fileName, null, null));
        }

        public async Task AddFormVarAsync(string name, string value)
        {
            this.formVars.Add(new FormVar(name, value));
        }

        public void AddFormVar(string name, string value)
        {
            this.formVars.Add(new FormVar(name, value));
        }

        public override async Task CloseAsync2()
        {
            // CloseAsync2 runs the interrupt action, which skips the busy check and can run while
            // a send holds currentAction.
            await this.DoActionAsync(ActionInterrupt).ConfigureAwait(false);
        }

        public override async Task InterruptAsync()
        {
            // InterruptAsync runs the reset action. It clears both variable lists and restores
            // defaults, and it throws 532 if a send is in progress.
            await this.DoActionAsync(ActionReset).ConfigureAwait(false);
        }

        public async Task SendAsync()
        {
            await this.DoActionAsync(ActionSend).ConfigureAwait(false);
        }

        public async Task SendToAsync(string url)
        {
            // The target URL is set before the send, so the base request goes to it.
            this.NavigateTo(url);
            await this.DoActionAsync(ActionSend).ConfigureAwait(false);
        }

        public FormVar GetFormVar(int index)
        {
            EnsureFormVar(index);
            return (FormVar)this.formVars[index];
        }

        internal void EnsureFormVar(int index)
        {
            // Valid indexes run from 0 to Count - 1. With 3 entries, index 3 throws error 202.
            if (index < 0 || index >= this.formVars.Count)
            {
                throw new MailException(202, "Invalid FormVarIndex.");
            }
            // Replacing a null slot with an empty FormVar means GetFormVar never returns null for
            // a valid index.
            if (this.formVars[index] == null)
            {
                this.formVars.SetAt(new FormVar(), index);
            }
        }

        public Common.ObjectList GetFormVars()
        {
            return this.formVars;
        }

        public int GetFormVarCount()
        {
            return this.formVars.Count;
        }

        public void AddFormVarEntry(FormVar formVar)
        {
            this.formVars.Add(formVar);
        }

        public void RemoveFormVar(int index)
        {
            this.formVars.RemoveAt(index);
        }

        public NativeFileVar GetFileVar(int index)
        {
            EnsureFileVar(index);
            return (NativeFileVar)this.fileVars[index];
        }

        internal void EnsureFileVar(int index)
        {
            if (index < 0 || index >= this.fileVars.Count)
            {
                throw new MailException(202, "Invalid FileVarIndex.");
            }
            if (this.fileVars[index] == null)
            {
                this.fileVars.SetAt(new NativeFileVar(), index);
            }
        }

        /// <summary>
        /// Returns the same count as CountFileVars.
        /// </summary>
        public int GetFileVarCount()
        {
            return this.CountFileVars();
        }

        public Common.ObjectList GetFileVars()
        {
            return this.fileVars;
        }

        public int CountFileVars()
        {
            return this.fileVars.Count;
        }

        public void AddFileVarEntry(NativeFileVar fileVar)
        {
            this.fileVars.Add(fileVar);
        }

        public void RemoveFileVar(int index)
        {
            this.fileVars.RemoveAt(index);
        }

        public override async Task FetchAsync(string url)
        {
            // Each of these request methods sets the URL and then calls the base with its own
            // code: 1 to fetch, 3 to post, 2 to put, 6 for a plain request.
            this.NavigateTo(url);
            await base.RespondToChallengeAsync(1).ConfigureAwait(false);
        }

        public override async Task PostAsync(string url)
        {
            this.NavigateTo(url);
            await base.RespondToChallengeAsync(3).ConfigureAwait(false);
        }

        public override async Task PutAsync(string url)
        {
            this.NavigateTo(url);
            await base.RespondToChallengeAsync(2).ConfigureAwait(false);
        }

        public override async Task SendRequestAsync(string url)
        {
            this.NavigateTo(url);
            await base.RespondToChallengeAsync(6).ConfigureAwait(false);
        }

        public override async Task ReportStatusAsync(int code, string description)
        {
            if (this.events != null)
            {
                // The connected notification uses the session's own cancellation token, since none
                // is passed in.
                await this.events.FireConnected(code, description, this.GetCancellationToken()).ConfigureAwait(false);
            }
        }

        public override async Task SendRequestAsync(string connectionEvent, int statusCode, string description, string extra, System.Threading.CancellationToken cancellationToken)
        {
            if (this.events != null)
            {
                await this.events.FireConnectionStatus(connectionEvent, statusCode, description, cancellationToken).ConfigureAwait(false);
            }
        }

        public override async Task SendFlagsAsync(string location, bool[] accept, System.Threading.CancellationToken cancellationToken)
        {
            if (this.events != null)
            {
                await this.events.FireRedirect(location, accept, cancellationToken).ConfigureAwait(false);
            }
        }

        public override async Task SendResponseAsync(int code, string description)
        {
            // The base handling runs first, so the disconnected handler sees the state left after
            // it.
            await base.SendResponseAsync(code, description).ConfigureAwait(false);
            if (this.events != null)
            {
                await this.events.FireDisconnected(code, description, this.GetCancellationToken()).ConfigureAwait(false);
            }
        }

        public override async Task NotifyErrorAsync(int code, string description, System.Threading.CancellationToken cancellationToken)
        {
            if (this.events != null)
            {
                await this.events.FireError(code, description, cancellationToken).ConfigureAwait(false);
            }
        }

        public override void RaiseError(int code, string description)
        {
            if (this.events != null)
            {
                // This is the synchronous path. It blocks on the async error event through
                // WaitSync until the handler finishes.
                Common.SyncExtensions.WaitSync(this.events.FireError(code, description, this.GetCancellationToken()));
            }
        }

        public override async Task ApplyCredentialsAsync(string field, string value, System.Threading.CancellationToken cancellationToken)
        {
            // Headers are forwarded only while lastError is null, so none are reported once an
            // error has been recorded.
            if (this.events != null && (object)this.lastError == null)
            {
                await this.events.FireHeader(field, value, cancellationToken).ConfigureAwait(false);
            }
        }

        public override async Task OpenConnectionAsync(string name, string value, string expires, string domain, string path, bool secure, System.Threading.CancellationToken cancellationToken)
        {
            // Cookies follow the same rule as headers: none are reported after an error has been
            // recorded.
            if (this.events != null && (object)this.lastError == null)
            {
                await this.events.FireSetCookie(name, value, expires, domain, path, secure, cancellationToken).ConfigureAwait(false);
            }
        }

        public override async Task WaitForReplyAsync(int direction, System.Threading.CancellationToken cancellationToken)
        {
            if (this.events != null)
            {
                // Direction 0 is the upload side. It is reported as upload progress at 0 percent,
                // and other directions raise a start-of-transfer event.
                if (direction == 0)
                {
                    await this.events.FireUploadProgress(0, cancellationToken).ConfigureAwait(false);
                }
                else
                {
                    await this.events.FireStartTransfer(direction, cancellationToken).ConfigureAwait(false);
                }
            }
        }

        public override async Task WriteChunkAsync(int direction, long bytesTransferred, byte[] text, System.Threading.CancellationToken cancellationToken)
        {
            if (this.events != null)
            {
                // The percent comes from the transfer tracker for this direction. For an upload,
                // only the percent reaches the handler, not the bytes or data.
                int percentDone = this.transfers[direction].GetPercent(bytesTransferred);
                if (direction == 0)
                {
                    await this.events.FireUploadProgress(percentDone, cancellationToken).ConfigureAwait(false);
                }
                else
                {
                    await this.events.FireTransfer(direction, bytesTransferred, percentDone, text, cancellationToken).ConfigureAwait(false);
                }
            }
        }

        public override async Task ReadHeaderAsync(int direction, System.Threading.CancellationToken cancellationToken)
        {
            if (this.events != null)
            {
                if (direction == 0)
                {
                    // The end of an upload is reported as 100 percent progress, not as an
                    // end-transfer event.
                    await this.events.FireUploadProgress(100, cancellationToken).ConfigureAwait(false);
                }
                else
                {
                    await this.events.FireEndTransfer(direction, cancellationToken).ConfigureAwait(false);
                }
            }
        }

        public override async Task ExchangeAsync(int logLevel, string message, string logType, System.Threading.CancellationToken cancellationToken)
        {
            if (this.events != null)
            {
                await this.events.FireLog(logLevel, message, logType, cancellationToken).ConfigureAwait(false);
            }
        }

        public override void RaiseLog(int logLevel, string message, string logType)
        {
            if (this.events != null)
            {
                // Synchronous counterpart of ExchangeAsync. It blocks until the log handler
                // completes.
                Common.SyncExtensions.WaitSync(this.events.FireLog(logLevel, message, logType, this.GetCancellationToken()));
            }
        }

        public override async Task ExecuteCommandAsync(string httpVersion, int statusCode, string description, System.Threading.CancellationToken cancellationToken)
        {
            if (this.events != null)
            {
                await this.events.FireStatus(httpVersion, statusCode, description, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Runs one send, reset or interrupt action. Send and reset are serialized through
        /// currentAction. Errors are held until cleanup has finished and then rethrown.
        /// </summary>
        private async Task DoActionAsync(int action)
        {
            if (action == ActionInterrupt)
            {
                // The interrupt returns before the lock, so it neither checks nor changes
                // currentAction.
                await this.InterruptInternalAsync().ConfigureAwait(false);
                return;
            }

            // The check and the set happen under one lock. If two SendAsync calls overlap, the
            // second throws 532 and does not wait.
            lock (this.syncRoot)
            {
                if (this.currentAction != 0)
                {
                    throw new MailException(BusyErrorCode, "Busy performing current action.");
                }
                this.ResetCounters();
                this.currentAction = action;
            }

            Common.LocalFile tempFile = null;
            Exception failure = null;
            try
            {
                // The message is prepared before parts are added. Parts then go in form variables
                // first, then files, in list order.
                if (action == ActionSend)
                {
                    await this.connection.RunActionAsync(5).ConfigureAwait(false);
                    int formVarCount = this.GetFormVarCount();
                    int fileVarCount = this.CountFileVars();
                    Common.ObjectList parts = this.connection.GetParts();
                    for (int i = 0; i < formVarCount; i++)
                    {
                        FormVar formVar = this.GetFormVar(i);
                        // The value is encoded with the session charset into the part data, so a
                        // change to the value after this point does not affect this send.
                        formVar.SetData(StringUtil.EncodeText(formVar.GetValue(), this.GetCharset()));
                        // A text-only variable gets an empty file name, which keeps it a plain
                        // field and not a file part.
                        if (formVar.IsTextOnly())
                        {
                            formVar.SetFileName("");
                        }
                        // Every form part gets encoding type 0 with no encoding name, whatever it
                        // had before.
                        formVar.SetEncodingType(0);
                        formVar.SetEncodingName("");
                        parts.Add(formVar);
                    }
                    for (int i = 0; i < fileVarCount; i++)
                    {
                        NativeFileVar fileVar = this.GetFileVar(i);
                        if (fileVar.GetContentType().Length == 0)
                        {
                            // A file with no content type defaults to application/octet-stream.
                            fileVar.SetContentType("application/octet-stream");
                        }
                        // With no transfer encoding set, the file uses encoding type 4 and an
                        // empty name. Otherwise the given encoding name is copied onto the part.
                        if (fileVar.GetContentTransferEncoding().Length == 0)
                        {
                            fileVar.SetEncodingType(4);
                            fileVar.SetEncodingName("");
                        }
                        else
                        {
                            fileVar.SetEncodingName(fileVar.GetContentTransferEncoding());
                        }
                        parts.Add(fileVar);
                    }
                    // With no variables, no temporary file is made and no multipart value is set,
                    // but the request below still goes out.
                    if (formVarCount + fileVarCount > 0)
                    {
                        tempFile = Common.LocalFile.CreateTemp("ipw", "tmp");
                        // The temporary file path is handed to the message as its root body before
                        // action 3 runs on the message and its boundary is read.
                        this.connection.SetRootBody(StringUtil.ToBytes(tempFile.GetPath()));
                        await this.connection.RunActionAsync(3).ConfigureAwait(false);
                        string contentType = this.GetUserAgent2();
                        // An existing value gets the boundary appended. For example,
                        // "multipart/mixed" becomes multipart/mixed; boundary="<boundary>". An
                        // empty value becomes multipart/form-data with the boundary.
                        if (contentType.Length > 0)
                        {
                            this.SetUserAgent(contentType + "; boundary=\"" + this.connection.GetBoundary() + "\"");
                        }
                        else
                        {
                            this.SetUserAgent("multipart/form-data; boundary=\"" + this.connection.GetBoundary() + "\"");
                        }
                        // The temporary file becomes the post body, which the base request sends.
                        this.SetPostDataFile(tempFile.GetPath());
                    }
                    await base.RespondToChallengeAsync(2).ConfigureAwait(false);
                }
                else if (action == ActionReset)
                {
                    // Reset drops all queued variables, then restores redirect mode 0, range
                    // offset 0 and a timeout of 60.
                    this.formVars.Clear();
                    this.fileVars.Clear();
                    await base.RespondToChallengeAsync(4).ConfigureAwait(false);
                    this.SetRedirectMode(0);
                    this.SetRangeOffset(0L);
                    this.SetTimeout8(60);
                }
            }
            catch (Exception ex)
            {
                // The exception is held and not thrown, so the temporary file and connection
                // cleanup below still run.
                failure = ex;
            }
            // The temporary file is deleted whether or not the send succeeded. A failed delete is
            // reported as error 304 and not thrown.
            if (tempFile != null)
            {
                bool deleteFailed = false;
                try
                {
                    tempFile.Delete();
                }
                catch (Exception)
                {
                    deleteFailed = true;
                }
                if (deleteFailed)
                {
                    await this.ReportErrorAsync(new MailException(304, "Could not delete temporary file \"" + tempFile.GetName() + "\".")).ConfigureAwait(false);
                }
            }
            try
            {
                if ((object)this.lastError != null)
                {
                    // After error 201, the code tries to read the response and ignores any
                    // MailException. The connection is closed after every recorded error.
                    if (this.lastError.GetErrorCode() == 201)
                    {
                        try
                        {
                            await this.ReadResponseAsync(false, false).ConfigureAwait(false);
                        }
                        catch (MailException)
                        {
                        }
                    }
                    this.CloseConnection();
                }
            }
            finally
            {
                // Clearing currentAction in finally lets the next send or reset start even if
                // CloseConnection throws.
                this.currentAction = 0;
                this.OnStarting();
            }
            if (failure != null)
            {
                // Rethrowing through ExceptionDispatchInfo keeps the original exception and its
                // stack trace, not a new throw site.
                ExceptionDispatchInfo.Capture(failure).Throw();
            }
        }
    }
}
