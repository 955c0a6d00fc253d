/*
 * Wraps a TFTP client session as a designer-friendly component: properties and async methods
 * forward to one TftpSession held in obj. Each operation method rejects a disposed component,
 * checks the runtime key, waits on the shared AsyncReentrantLock, installs the caller's
 * cancellation token on the session, and awaits the session call. It turns MailException into
 * IPWorksException unless cancellation lies underneath, then restores the token. The public Fire
 * methods run subscribed async handlers one by one, optionally posted through InvokeThrough, and
 * route handler failures to the Error event and the session's last error. The constructor and the
 * separate license provider class settle licensing when the component is created.
 */
using System;
using System.Text;
using System.IO;
using System.ComponentModel;
using nsoftware.async.IPWorks;
using TlsHandshake;
using Common;

namespace nsoftware.async.IPWorks {
    /// <summary>The TFTP client component operates as a client for the Trivial File Transfer Protocol.</summary>
    [LicenseProviderAttribute(typeof(nsoftware.async.IPWorks.TFTPClientExtraValues))]
    [DefaultEventAttribute("OnTransfer")]
    public class TFTPClient : Component, ITransferClient
    {
        /// <summary>
        /// Returns httpCtx when it is set, otherwise whatever GetHttpContextBase yields; any
        /// exception from either lookup becomes null, so the constructor's license branch treats a
        /// failed lookup as "no context".
        /// </summary>
        private static object GetHttpContext()
        {
            try
            {
                return httpCtx ?? GetHttpContextBase();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Base lookup used by GetHttpContext when httpCtx is null; as written it returns null,
        /// which sends the constructor to its final license branch.
        /// </summary>
        private static object GetHttpContextBase()
        {
            return null;
        }
        /// <summary>
        /// Walks the InnerException chain and rethrows the first TaskCanceledException it finds, so
        /// a cancelled call reaches the caller as a cancellation rather than as the
        /// IPWorksException the operation methods throw next. If the chain holds none, it returns
        /// normally.
        /// </summary>
        private void CheckCancelException(Exception e)
        {
            while (e != null)
            {
                if (e is System.Threading.Tasks.TaskCanceledException)
                    throw e;

                e = e.InnerException;
            }
        }

        /// <summary>The TFTP client component operates as a client for the Trivial File Transfer Protocol.</summary>
        public TFTPClient()
            : this(null, null)
        {
        }

        /// <summary>The TFTP client component operates as a client for the Trivial File Transfer Protocol.</summary>
        public TFTPClient(string rtk)
            : this(null, rtk)
        {
        }

        /// <summary>The TFTP client component operates as a client for the Trivial File Transfer Protocol.</summary>
        public TFTPClient(IContainer container) : this(container, null)
        {
        }

        /// <summary>The TFTP client component operates as a client for the Trivial File Transfer Protocol.</summary>
        public TFTPClient(IContainer container, string rtk)
        {
            // Registering with the container lets the container dispose this component together
            // with its other members.
            if (container != null) container.Add(this);
            try
            {
                 // The event runner is built over the same lock the operation methods wait on, so
                 // event dispatch and public calls coordinate through one lock object.
                 syncObj = new EventCallRunner(objLock);
                // The session receives both this component and the runner; every property and
                // method below reaches the protocol work only through this reference.
                obj = new TftpSession(this, syncObj);
                syncObj.Context = obj;
                obj.SetProductName(@"IPWorks");
                obj.SetBuildNumber(@"9785");
                obj.SetLocalFilePath(@"");
                // These starting values match the DefaultValue attributes on MaxRetransmits (3),
                // RetransmitTimeout (5) and Timeout (60), so designer serialization treats them as
                // unchanged.
                obj.SetRetryCount(3);
                obj.SetRemoteName(@"");
                obj.SetWaitSeconds(5);
                obj.SetMode(@"");
                obj.SetTimeout8(60);
            }
            catch (MailException)
            {
            }
            // Only one license branch runs. A skipped check marks the runtime key as passed; a
            // supplied key is stored and checked at once; a web-style runtime context validates
            // under a temporary runtime license context; otherwise the designer's LicenseManager
            // validation runs and its license is kept for disposal.
            if (LicenseChecker.IsLicenseSkipped())
            {
                rtk_pass = true;
            }
            else if (rtk != null)
            {
                this.rtk = rtk;
                RTKCheck();
            }
            else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
            {
                // Locking on the LicenseManager type keeps two constructors from swapping
                // CurrentContext at the same time; the finally block restores the saved context
                // and unlocks with the same key object even when Validate throws.
                lock (typeof(LicenseManager))
                {
                    LicenseContext saveContext = LicenseManager.CurrentContext;
                    try
                    {
                        LicenseManager.CurrentContext = new RuntimeLicenseContext();
                        LicenseManager.LockContext(licenseManagerLock);
                        // In this branch, the license returned by Validate is not kept and its
                        // failures are swallowed, so no exception escapes the constructor here.
                        LicenseManager.Validate(typeof(TFTPClient), this);
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        LicenseManager.UnlockContext(licenseManagerLock);
                        LicenseManager.CurrentContext = saveContext;
                    }
                }
            }
            else
            {
                // Unlike the branch above, a validation failure here propagates out of the
                // constructor, and the returned license is held in lob until MyDispose releases
                // it.
                lob = LicenseManager.Validate(typeof(TFTPClient), this);
            }

        }
        /// <summary>
        /// Shared key passed to LockContext and UnlockContext; the same object must be used for
        /// both or the unlock would not match the lock.
        /// </summary>
        private static readonly object licenseManagerLock = new object();

        /// <summary>
        /// Static context consulted by GetHttpContext; when null, the base lookup is used instead.
        /// </summary>
        private static object httpCtx = null;

        /// <summary>
        /// One lock per component, awaited by every operation method and counted up and down around
        /// each event dispatch.
        /// </summary>
        readonly AsyncReentrantLock objLock = new AsyncReentrantLock();
        /// <summary>
        /// The session that holds all transfer state and settings; properties read and write it
        /// directly.
        /// </summary>
        private TftpSession obj;
        /// <summary>
        /// Runner created over objLock whose Context is set to the session right after the session
        /// is built.
        /// </summary>
        private EventCallRunner syncObj;
        /// <summary>
        /// License kept from designer-style validation so MyDispose can dispose it; it stays null
        /// on the other constructor branches.
        /// </summary>
        private License lob;

        //disposal
        private bool disposed;

        //design time support
[System.ComponentModel.ParenthesizePropertyNameAttribute(true)]        [System.ComponentModel.DescriptionAttribute("Information about the component. Click to visit the product web page.")]        [System.ComponentModel.EditorAttribute("nsoftware.async.IPWorks.AboutTFTPClientTypeEditor, nsoftware.IPWorks.Design, Version=26" +
            ".0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]        [System.ComponentModel.DefaultValueAttribute("IPWorks 2026 - www.vendor.example")]        public string About        {            get { return "IPWorks 2026 [Build 9785]"; }            set {}        }
        /// <summary>
        /// Runtime key text; null means none is known yet, and the RuntimeLicense getter fills it
        /// lazily.
        /// </summary>
        private string rtk = null;
        /// <summary>
        /// Set once the runtime key has been accepted, or when license checking is skipped, so
        /// RTKCheck verifies at most once per instance.
        /// </summary>
        private bool rtk_pass;

        /// <summary>Runtime license key (derived automatically from the development license).</summary>        
        [DescriptionAttribute("Runtime license key (derived automatically from the development license).")]        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]        [BrowsableAttribute(false)]        [DefaultValueAttribute("")]        [CategoryAttribute("TFTPClient")]        
        public string RuntimeLicense {
            // A cached non-empty key is returned as is; otherwise one is generated from the
            // development license. A generation failure is swallowed and yields an empty string
            // rather than null.
            get
            {
                if (rtk != null && rtk.Length > 0) return rtk;
                try
                {
                    int err = 0;
                    rtk = LicenseHelper.CreateRuntimeKey(46, typeof(TFTPClient), ref err);
                }
                catch (Exception) {}
                if (rtk == null) return "";
                return rtk;
            }
            // Null or empty input leaves the stored key unchanged, while "-" clears it. Example:
            // setting "-" first stores "-" (it is non-empty), and then the second test resets rtk
            // to null, so the next get regenerates a key.
            set
            {
                if (value != null && value.Length > 0)
                    rtk = value;
                if (value == "-")
                    rtk = null;
            }
        }

        /// <summary>
        /// Runs the key check only until it succeeds. rtk_pass is set after CheckRuntimeKey
        /// returns, so a check that throws leaves the flag false and is repeated on the next
        /// operation call.
        /// </summary>
        private void RTKCheck()
        {
            if (!rtk_pass)
            {
                LicenseHelper.CheckRuntimeKey(46, typeof(TFTPClient), rtk);
                rtk_pass = true;
            }
        }

        /// <summary>
        /// Releases the kept license first and then the session; the session reference itself is
        /// not cleared.
        /// </summary>
        private void MyDispose()
        {
            if (lob != null)
            {
                lob.Dispose();
                lob = null;
            }
            if (obj != null) obj.Dispose();
        }

        /// <summary>Shuts the component down and releases all resources.
        /// <para>If an error occurs, the Error event is fired, or <see cref = "nsoftware.async.IPWorks.IPWorksException" /> is raised.</para></summary>
        protected override void Dispose(bool disposing)
        {
            // MyDispose runs on every call, including repeated ones, while the disposed flag
            // blocks later operation calls. base.Dispose runs in the finally block even if
            // releasing the license or session throws.
            try
            {
                MyDispose();
                if (disposed)
                    return;
                disposed = true;
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Raises EndTransfer with the session's charset and the transfer direction. Handlers are
        /// awaited one after another in subscription order; the first failure, or a cancellation
        /// noticed between handlers, ends the loop. It is then reported through the Error event and
        /// stored as the session's last error instead of being thrown to the caller.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        
        

        public async System.Threading.Tasks.Task FireEndTransfer(int direction, System.Threading.CancellationToken cancellationToken)
        {
if (this.OnEndTransfer != null)
            {
                TFTPClientEndTransferEventArgs e = new TFTPClientEndTransferEventArgs(cancellationToken);
e.Charset=obj.GetCharset();
e._Direction=direction;
                // The lock's active count covers the whole dispatch and is lowered in finally even
                // when a handler throws.
                this.objLock.IncrementActive();
                try
                {
                    foreach (AsyncEventHandler<TFTPClientEndTransferEventArgs> handler in this.OnEndTransfer.GetInvocationList())
                    {
                        e.CancellationToken.ThrowIfCancellationRequested();
                        // Each handler runs through InvokeHandler, so it executes on InvokeThrough
                        // when that context is set.
                        await InvokeHandler(() => handler(this, e));
                    }
                }
                catch (Exception ex)
                {
                    // The wrapper uses error code -1 and keeps the original exception inside, so
                    // the handler's message and cause stay available to whoever reads the last
                    // error.
                    MailException err = new MailException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
                    await ReportEventError(err, cancellationToken);
                    obj.SetLastError(err);
                }
                finally
                {
                    this.objLock.DecrementActive();
                }
            }
}
        /// <summary>This event is fired when a file finishes downloading or uploading.</summary>
        [DescriptionAttribute("This event is fired when a file finishes downloading or uploading.")]
public event AsyncEventHandler<TFTPClientEndTransferEventArgs> OnEndTransfer;
        
        /// <summary>
        /// Raises Error with the given code and description, using the same sequential handler loop
        /// as the other Fire methods. A failing Error handler is only stored as the session's last
        /// error and is not reported back through the Error event, which would run the same failing
        /// handlers again.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        
        

        public async System.Threading.Tasks.Task FireError(int errorCode, string description, System.Threading.CancellationToken cancellationToken)
        {
if (this.OnError != null)
            {
                TFTPClientErrorEventArgs e = new TFTPClientErrorEventArgs(cancellationToken);
e.Charset=obj.GetCharset();
e._ErrorCode=errorCode;
e._Description=description;
                this.objLock.IncrementActive();
                try
                {
                    foreach (AsyncEventHandler<TFTPClientErrorEventArgs> handler in this.OnError.GetInvocationList())
                    {
                        e.CancellationToken.ThrowIfCancellationRequested();
                        await InvokeHandler(() => handler(this, e));
                    }
                }
                catch (Exception ex)
                {
                    MailException err = new MailException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                    obj.SetLastError(err);
                }
                finally
                {
                    this.objLock.DecrementActive();
                }
            }
}
        /// <summary>Fired when information is available about errors during data delivery.</summary>
        [DescriptionAttribute("Fired when information is available about errors during data delivery.")]
public event AsyncEventHandler<TFTPClientErrorEventArgs> OnError;
        
        /// <summary>
        /// Raises StartTransfer with the direction. Handler failures or cancellation between
        /// handlers are reported through the Error event and stored as the last error, exactly as
        /// in FireEndTransfer.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        
        

        public async System.Threading.Tasks.Task FireStartTransfer(int direction, System.Threading.CancellationToken cancellationToken)
        {
if (this.OnStartTransfer != null)
            {
                TFTPClientStartTransferEventArgs e = new TFTPClientStartTransferEventArgs(cancellationToken);
e.Charset=obj.GetCharset();
e._Direction=direction;
                this.objLock.IncrementActive();
                try
                {
                    foreach (AsyncEventHandler<TFTPClientStartTransferEventArgs> handler in this.OnStartTransfer.GetInvocationList())
                    {
                        e.CancellationToken.ThrowIfCancellationRequested();
                        await InvokeHandler(() => handler(this, e));
                    }
                }
                catch (Exception ex)
                {
                    MailException err = new MailException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
                    await ReportEventError(err, cancellationToken);
                    obj.SetLastError(err);
                }
                finally
                {
                    this.objLock.DecrementActive();
                }
            }
}
        /// <summary>This event fires when a file starts downloading or uploading.</summary>
        [DescriptionAttribute("This event fires when a file starts downloading or uploading.")]
public event AsyncEventHandler<TFTPClientStartTransferEventArgs> OnStartTransfer;
        
        /// <summary>
        /// Raises Transfer with the direction, the running byte count, the percentage and the raw
        /// data block. The byte array is handed to the event args as given, so handlers see the
        /// same array the caller passed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        
        

        public async System.Threading.Tasks.Task FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, System.Threading.CancellationToken cancellationToken)
        {
if (this.OnTransfer != null)
            {
                TFTPClientTransferEventArgs e = new TFTPClientTransferEventArgs(cancellationToken);
e.Charset=obj.GetCharset();
e._Direction=direction;
e._BytesTransferred=bytesTransferred;
e._PercentDone=percentDone;
// The data goes in as bytes; the Charset set above is available to the args for any text view of
// these bytes.
e._TextB = text;
                this.objLock.IncrementActive();
                try
                {
                    foreach (AsyncEventHandler<TFTPClientTransferEventArgs> handler in this.OnTransfer.GetInvocationList())
                    {
                        e.CancellationToken.ThrowIfCancellationRequested();
                        await InvokeHandler(() => handler(this, e));
                    }
                }
                catch (Exception ex)
                {
                    MailException err = new MailException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
                    await ReportEventError(err, cancellationToken);
                    obj.SetLastError(err);
                }
                finally
                {
                    this.objLock.DecrementActive();
                }
            }
}
        /// <summary>This event is fired during the file download or upload.</summary>
        [DescriptionAttribute("This event is fired during the file download or upload.")]
public event AsyncEventHandler<TFTPClientTransferEventArgs> OnTransfer;
        #region Event Firing Methods

        /// <summary>
        /// Sends an event-handler failure to the Error subscribers. It returns at once when there
        /// are none, checks no cancellation between handlers, and swallows any exception from an
        /// Error handler so reporting can never replace the original failure.
        /// </summary>
        private async System.Threading.Tasks.Task ReportEventError(MailException ce, System.Threading.CancellationToken cancellationToken)
        {
            if (this.OnError == null) return;
            TFTPClientErrorEventArgs args = new TFTPClientErrorEventArgs(cancellationToken);
            // Code and message come from the wrapper, so subscribers see -1 and the "unhandled
            // error" text built by the Fire method.
            args._ErrorCode = ce.GetErrorCode();
            args._Description = ce.GetErrorMessage();
            try
            {
                foreach (AsyncEventHandler<TFTPClientErrorEventArgs> handler in this.OnError.GetInvocationList())
                {
                    await InvokeHandler(() => handler(this, args));
                }
            }
            catch (Exception) { }
        }

        #endregion

        /// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
        [DescriptionAttribute("If set to a valid Control, all event calls are synchronized through it.")]
        [DefaultValue(null)]
        [Browsable(true)]
        public System.Threading.SynchronizationContext InvokeThrough
        {
            get
            {
                return this.invoker;
            }

            set
            {
                this.invoker = value;
            }
        }

        private System.Threading.SynchronizationContext invoker = null;

        /// <summary>
        /// Runs one async handler on the InvokeThrough context when one is set and is not already
        /// current; otherwise it calls the handler inline on the current thread.
        /// </summary>
        private async System.Threading.Tasks.Task InvokeHandler(Func<System.Threading.Tasks.Task> invoke)
        {
            var invokeThrough = this.invoker;
            if (invokeThrough != null && invokeThrough != System.Threading.SynchronizationContext.Current)
            {
                // The completion source carries the handler's own Task out of the posted callback.
                // RunContinuationsAsynchronously keeps the awaiting code from resuming inside that
                // callback on the target context.
                var posted = new System.Threading.Tasks.TaskCompletionSource<System.Threading.Tasks.Task>(System.Threading.Tasks.TaskCreationOptions.RunContinuationsAsynchronously);
                invokeThrough.Post(state =>
                {
                    // An exception thrown while the handler starts is captured into the completion
                    // source instead of escaping into the context's Post loop.
                    try { posted.TrySetResult(invoke()); }
                    catch (Exception x) { posted.TrySetException(x); }
                }, null);
                // The first await yields the handler's Task once the callback has run; the second
                // waits for that Task to finish, so both its result and any exception reach the
                // Fire method.
                await await posted.Task;
            }
            else
            {
                await invoke();
            }
        }

        /// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
        [DescriptionAttribute("Gets or sets an object that can be used to synchronize access to this component.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SyncRoot
        {
            // Passed straight to the session with no exception mapping, unlike the properties
            // below.
            get
            {
                return obj.GetSyncRoot();
            }
            set
            {
                obj.SetSyncRoot(value);
            }
        }

        /// <summary>The current status of the component.</summary>        
        [DescriptionAttribute("The current status of the component.")][BrowsableAttribute(true)]        [DefaultValueAttribute(true)]        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]        [CategoryAttribute("TFTPClient")]        [ReadOnlyAttribute(true)]        public bool Idle
        {
            get
            {
                try
                {
                    // Exceptions raised by the session while reading this state are rethrown as
                    // IPWorksException tagged with the component name, the same mapping used by
                    // every property that follows.
                    return obj.IsIdle();
                }
                catch (MailException ex)
                {
                    throw new IPWorksException(ex, "TFTPClient");
                }
            }
        }

        /// <summary>This property includes a file on the local host to transfer the data to or from.</summary>        
        [DescriptionAttribute("This property includes a file on the local host to transfer the data to or from.")]        [CategoryAttribute("TFTPClient")][BrowsableAttribute(true)]        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]        [DefaultValueAttribute("")]        public string LocalFile
        {
            // Each property from here on is a thin pass-through to one session getter or setter;
            // validation of the value, if any, happens inside the session and surfaces as
            // IPWorksException.
            get
            {
                try
                {
                    return obj.GetLocalFilePath();
                }
                catch (MailException ex)
                {
                    throw new IPWorksException(ex, "TFTPClient");
                }
            }
            set
            {
                try
                {
                    obj.SetLocalFilePath(value);
                }
                catch (MailException ex)
                {
                    throw new IPWorksException(ex, "TFTPClient");
                }
            }
        }

        /// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>        
        [DescriptionAttribute("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]        [CategoryAttribute("TFTPClient")][BrowsableAttribute(true)]        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]        [DefaultValueAttribute("")]        public string LocalHost
        {
            get
            {
                try
                {
                    return obj.GetLocalHost();
                }
                catch (MailException ex)
                {
                    throw new IPWorksException(ex, "TFTPClient");
                }
            }
            set
            {
                try
                {
                    obj.SetLocalHost(value);
                }
                catch (MailException ex)
                {
                    throw new IPWorksException(ex, "TFTPClient");
                }
            }
        }

        /// <summary>This property specifies the number of times to retry sending a failed packet before disconnecting.</summary>        
        [DescriptionAttribute("This property specifies the number of times to retry sending a failed packet before disconnecting.")]        [CategoryAttribute("TFTPClient")][BrowsableAttribute(true)]        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]        [DefaultValueAttribute(3)]        public int MaxRetransmits
        {
            get
            {
                try
                {
                    // Reads the session's retry count, which the constructor starts at 3.
                    return obj.GetRetryCount();
                }
                catch (MailException ex)
                {
                    throw new IPWorksException(ex, "TFTPClient");
                }
            }
            set
            {
                try
                {
                    obj.SetRetryCount(value);
                }
                catch (MailException ex)
                {
                    throw new IPWorksException(ex, "TFTPClient");
                }
            }
        }

        /// <summary>This property includes the file on the remote host.</summary>        
        [DescriptionAttribute("This property includes the file on the remote host.")]        [CategoryAttribute("TFTPClient")][BrowsableAttribute(true)]        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]        [DefaultValueAttribute("")]        public string RemoteFile
        {
            get
            {
                try
                {
                    return obj.GetRemoteName();
                }
                catch (MailException ex)
                {
                    throw new IPWorksException(ex, "TFTPClient");
                }
            }
            set
            {
                try
                {
                    obj.SetRemoteName(value);
                }
                catch (MailException ex)
                {
                    throw new IPWorksException(ex, "TFTPClient");
                }
            }
        }

        /// <summary>This property includes the maximum time in seconds to wait for a reply packet from the server before retransmitting the last packet.</summary>        
        [DescriptionAttribute("This property includes the maximum time in seconds to wait for a reply packet from the ser" +
            "ver before retransmitting the last packet.")]        [CategoryAttribute("TFTPClient")][BrowsableAttribute(true)]        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]        [DefaultValueAttribute(5)]        public int RetransmitTimeout
        {
            get
            {
                try
                {
                    // Backed by the session's wait-seconds value, started at 5 in the constructor.
                    return obj.GetWaitSeconds();
                }
                catch (MailException ex)
                {
                    throw new IPWorksException(ex, "TFTPClient");
                }
            }
            set
            {
                try
                {
                    obj.SetWaitSeconds(value);
                }
                catch (MailException ex)
                {
                    throw new IPWorksException(ex, "TFTPClient");
                }
            }
        }

        /// <summary>This property specifies the User Datagram Protocol (UDP) port where the remote TFTP server is listening.</summary>        
        [DescriptionAttribute("This property specifies the User Datagram Protocol (UDP) port where the remote TFTP serve" +
            "r is listening.")]        [CategoryAttribute("TFTPClient")][BrowsableAttribute(false)]        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]        [DefaultValueAttribute(69)]        public int TFTPPort
        {
            get
            {
                try
                {
                    // Reads and writes through the session's GetRetryTimeout and SetRetryTimeout
                    // pair.
                    return obj.GetRetryTimeout();
                }
                catch (MailException ex)
                {
                    throw new IPWorksException(ex, "TFTPClient");
                }
            }
            set
            {
                try
                {
                    obj.SetRetryTimeout(value);
                }
                catch (MailException ex)
                {
                    throw new IPWorksException(ex, "TFTPClient");
                }
            }
        }

        /// <summary>This property includes the address of the TFTP server to exchange files with.</summary>        
        [DescriptionAttribute("This property includes the address of the TFTP server to exchange files with.")]        [CategoryAttribute("TFTPClient")][BrowsableAttribute(true)]        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]        [DefaultValueAttribute("")]        public string TFTPServer
        {
            get
            {
                try
                {
                    // Reads and writes through the session's GetMode and SetMode pair, which the
                    // constructor starts as an empty string.
                    return obj.GetMode();
                }
                catch (MailException ex)
                {
                    throw new IPWorksException(ex, "TFTPClient");
                }
            }
            set
            {
                try
                {
                    obj.SetMode(value);
                }
                catch (MailException ex)
                {
                    throw new IPWorksException(ex, "TFTPClient");
                }
            }
        }

        /// <summary>The timeout for the component.</summary>        
        [DescriptionAttribute("The timeout for the component.")]        [CategoryAttribute("TFTPClient")][BrowsableAttribute(true)]        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]        [DefaultValueAttribute(60)]        public int Timeout
        {
            get
            {
                try
                {
                    // Reads with GetTimeout but writes with SetTimeout8; the constructor starts
                    // the value at 60 through SetTimeout8.
                    return obj.GetTimeout();
                }
                catch (MailException ex)
                {
                    throw new IPWorksException(ex, "TFTPClient");
                }
            }
            set
            {
                try
                {
                    obj.SetTimeout8(value);
                }
                catch (MailException ex)
                {
                    throw new IPWorksException(ex, "TFTPClient");
                }
            }
        }

        

        /// <summary>
        /// Overload without a token; it delegates with CancellationToken.None, so the call can only
        /// end by completing or failing.
        /// </summary>
        public System.Threading.Tasks.Task<string> Config(string configurationString)
        {
            return Config(configurationString, System.Threading.CancellationToken.None);
        }

        /// <summary>
        /// Answers several fixed keys before taking the lock and without touching the session;
        /// every other string, including a FIPS setting, is passed to the session under the lock
        /// and its reply is returned.
        /// </summary>
        public async System.Threading.Tasks.Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken)
        {
            if (disposed)
                throw new System.ObjectDisposedException("TFTPClient");
            // The session reference is read once, and this copy is used for the rest of the call.
            TftpSession localObj = obj;
            if (localObj == null)
                throw new System.ObjectDisposedException("TFTPClient");
            // These key comparisons are exact and case-sensitive, so "nodeid" goes on to the
            // session instead of matching here.
            if (configurationString == "NodeID")
                return NodeIdProvider.GetNodeId();
            if(configurationString == "BuildInfo")
                return "26.0.9785";
            if(configurationString == "MajorVersion")
                return "26";
            if(configurationString == "LicenseInfo")
                return LicenseHelper.GetLicenseInfo(46, typeof(TFTPClient), rtk, "");
            // Example: "  usefipscompliantapi=true" matches because the text is trimmed and the
            // prefix test ignores case, and '=' sits past index 0. FIPS mode is switched on, and
            // the same string is still passed to the session below.
            if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
                LicenseHelper.EnableFipsMode(rtk);
            RTKCheck();
            // When the wait does not succeed, no key is taken and no token is installed, yet the
            // session call below still runs. ReleaseCurrentKey receives the same flag so it can
            // tell the two cases apart.
            bool entered = await objLock.WaitForLockAsync(cancellationToken);
            if (entered)
            {
                objLock.AcquireKey();
            }

            try
            {
                if (entered)
                {
                    localObj.SetCancellationToken(cancellationToken);
                }
                // Cancellation of this call reaches the session only through the token installed
                // above.
                return await localObj.ProcessConfigAsync(configurationString);
            }
            catch (MailException ex)
            {
                CheckCancelException(ex);
                throw new IPWorksException(ex, "TFTPClient");
            }
            finally
            {
                // The token is reset to None only if the lock was entered and the component was
                // not disposed during the call, so a later call does not inherit a finished token.
                if (entered && !disposed)
                {
                    localObj.SetCancellationToken(System.Threading.CancellationToken.None);
                }
                objLock.ReleaseCurrentKey(entered);
            }
        }
        

        

        public System.Threading.Tasks.Task DoEvents()
        {
            return DoEvents(System.Threading.CancellationToken.None);
        }

        /// <summary>
        /// Same lock-and-token sequence as Config; the work itself is the session's StopAsync.
        /// </summary>
        public async System.Threading.Tasks.Task DoEvents(System.Threading.CancellationToken cancellationToken)
        {
            if (disposed)
                throw new System.ObjectDisposedException("TFTPClient");
            TftpSession localObj = obj;
            if (localObj == null)
                throw new System.ObjectDisposedException("TFTPClient");
            RTKCheck();
            bool entered = await objLock.WaitForLockAsync(cancellationToken);
            if (entered)
            {
                objLock.AcquireKey();
            }

            try
            {
                if (entered)
                {
                    localObj.SetCancellationToken(cancellationToken);
                }
                await localObj.StopAsync();
            }
            catch (MailException ex)
            {
                CheckCancelException(ex);
                throw new IPWorksException(ex, "TFTPClient");
            }
            finally
            {
                if (entered && !disposed)
                {
                    localObj.SetCancellationToken(System.Threading.CancellationToken.None);
                }
                objLock.ReleaseCurrentKey(entered);
            }
        }
        

        

        public System.Threading.Tasks.Task GetFile()
        {
            return GetFile(System.Threading.CancellationToken.None);
        }

        /// <summary>
        /// Downloads through the session's GetFileAsync under the shared lock. A cancellation found
        /// in the exception chain surfaces as TaskCanceledException, and any other session failure
        /// surfaces as IPWorksException.
        /// </summary>
        public async System.Threading.Tasks.Task GetFile(System.Threading.CancellationToken cancellationToken)
        {
            if (disposed)
                throw new System.ObjectDisposedException("TFTPClient");
            TftpSession localObj = obj;
            if (localObj == null)
                throw new System.ObjectDisposedException("TFTPClient");
            RTKCheck();
            bool entered = await objLock.WaitForLockAsync(cancellationToken);
            if (entered)
            {
                objLock.AcquireKey();
            }

            try
            {
                if (entered)
                {
                    localObj.SetCancellationToken(cancellationToken);
                }
                await localObj.GetFileAsync();
            }
            catch (MailException ex)
            {
                CheckCancelException(ex);
                throw new IPWorksException(ex, "TFTPClient");
            }
            finally
            {
                if (entered && !disposed)
                {
                    localObj.SetCancellationToken(System.Threading.CancellationToken.None);
                }
                objLock.ReleaseCurrentKey(entered);
            }
        }
        

        

        public System.Threading.Tasks.Task Interrupt()
        {
            return Interrupt(System.Threading.CancellationToken.None);
        }

        /// <summary>
        /// Calls the session's InterruptAsync. Because it waits on the same lock as GetFile and
        /// PutFile, whether it can act during a running transfer depends on how that lock treats a
        /// second caller.
        /// </summary>
        public async System.Threading.Tasks.Task Interrupt(System.Threading.CancellationToken cancellationToken)
        {
            if (disposed)
                throw new System.ObjectDisposedException("TFTPClient");
            TftpSession localObj = obj;
            if (localObj == null)
                throw new System.ObjectDisposedException("TFTPClient");
            RTKCheck();
            bool entered = await objLock.WaitForLockAsync(cancellationToken);
            if (entered)
            {
                objLock.AcquireKey();
            }

            try
            {
                if (entered)
                {
                    localObj.SetCancellationToken(cancellationToken);
                }
                await localObj.InterruptAsync();
            }
            catch (MailException ex)
            {
                CheckCancelException(ex);
                throw new IPWorksException(ex, "TFTPClient");
            }
            finally
            {
                if (entered && !disposed)
                {
                    localObj.SetCancellationToken(System.Threading.CancellationToken.None);
                }
                objLock.ReleaseCurrentKey(entered);
            }
        }
        

        

        public System.Threading.Tasks.Task PutFile()
        {
            return PutFile(System.Threading.CancellationToken.None);
        }

        /// <summary>
        /// Uploads through the session's PutFileAsync, with the same disposal check, key check,
        /// lock, token handling and exception mapping as GetFile.
        /// </summary>
        public async System.Threading.Tasks.Task PutFile(System.Threading.CancellationToken cancellationToken)
        {
            if (disposed)
                throw new System.ObjectDisposedException("TFTPClient");
            TftpSession localObj = obj;
            if (localObj == null)
                throw new System.ObjectDisposedException("TFTPClient");
            RTKCheck();
            bool entered = await objLock.WaitForLockAsync(cancellationToken);
            if (entered)
            {
                objLock.AcquireKey();
            }

            try
            {
                if (entered)
                {
                    localObj.SetCancellationToken(cancellationToken);
                }
                await localObj.PutFileAsync();
            }
            catch (MailException ex)
            {
                CheckCancelException(ex);
                throw new IPWorksException(ex, "TFTPClient");
            }
            finally
            {
                if (entered && !disposed)
                {
                    localObj.SetCancellationToken(System.Threading.CancellationToken.None);
                }
                objLock.ReleaseCurrentKey(entered);
            }
        }
        

        

        public System.Threading.Tasks.Task Reset()
        {
            return Reset(System.Threading.CancellationToken.None);
        }

        /// <summary>
        /// Runs the session's PrepareAsync under the shared lock, with the caller's token installed
        /// only while the lock is held.
        /// </summary>
        public async System.Threading.Tasks.Task Reset(System.Threading.CancellationToken cancellationToken)
        {
            if (disposed)
                throw new System.ObjectDisposedException("TFTPClient");
            TftpSession localObj = obj;
            if (localObj == null)
                throw new System.ObjectDisposedException("TFTPClient");
            RTKCheck();
            bool entered = await objLock.WaitForLockAsync(cancellationToken);
            if (entered)
            {
                objLock.AcquireKey();
            }

            try
            {
                if (entered)
                {
                    localObj.SetCancellationToken(cancellationToken);
                }
                await localObj.PrepareAsync();
            }
            catch (MailException ex)
            {
                CheckCancelException(ex);
                throw new IPWorksException(ex, "TFTPClient");
            }
            finally
            {
                if (entered && !disposed)
                {
                    localObj.SetCancellationToken(System.Threading.CancellationToken.None);
                }
                objLock.ReleaseCurrentKey(entered);
            }
        }
        

        

        public System.Threading.Tasks.Task SetDownloadStream(Stream downloadStream)
        {
            return SetDownloadStream(downloadStream, System.Threading.CancellationToken.None);
        }

        /// <summary>
        /// Wraps the caller's stream with StreamAdapter before handing it to the session, so the
        /// session works only with the adapter type.
        /// </summary>
        public async System.Threading.Tasks.Task SetDownloadStream(Stream downloadStream, System.Threading.CancellationToken cancellationToken)
        {
            if (disposed)
                throw new System.ObjectDisposedException("TFTPClient");
            TftpSession localObj = obj;
            if (localObj == null)
                throw new System.ObjectDisposedException("TFTPClient");
            RTKCheck();
            bool entered = await objLock.WaitForLockAsync(cancellationToken);
            if (entered)
            {
                objLock.AcquireKey();
            }

            try
            {
                if (entered)
                {
                    localObj.SetCancellationToken(cancellationToken);
                }
                await localObj.SetDownloadStreamAsync(StreamAdapter.Wrap(downloadStream));
            }
            catch (MailException ex)
            {
                CheckCancelException(ex);
                throw new IPWorksException(ex, "TFTPClient");
            }
            finally
            {
                if (entered && !disposed)
                {
                    localObj.SetCancellationToken(System.Threading.CancellationToken.None);
                }
                objLock.ReleaseCurrentKey(entered);
            }
        }
        

        

        public System.Threading.Tasks.Task SetUploadStream(Stream uploadStream)
        {
            return SetUploadStream(uploadStream, System.Threading.CancellationToken.None);
        }

        /// <summary>
        /// Same as SetDownloadStream, but hands the wrapped stream to the session as the upload
        /// source.
        /// </summary>
        public async System.Threading.Tasks.Task SetUploadStream(Stream uploadStream, System.Threading.CancellationToken cancellationToken)
        {
            if (disposed)
                throw new System.ObjectDisposedException("TFTPClient");
            TftpSession localObj = obj;
            if (localObj == null)
                throw new System.ObjectDisposedException("TFTPClient");
            RTKCheck();
            bool entered = await objLock.WaitForLockAsync(cancellationToken);
            if (entered)
            {
                objLock.AcquireKey();
            }

            try
            {
                if (entered)
                {
                    localObj.SetCancellationToken(cancellationToken);
                }
                await localObj.SetUploadStreamAsync(StreamAdapter.Wrap(uploadStream));
            }
            catch (MailException ex)
            {
                CheckCancelException(ex);
                throw new IPWorksException(ex, "TFTPClient");
            }
            finally
            {
                if (entered && !disposed)
                {
                    localObj.SetCancellationToken(System.Threading.CancellationToken.None);
                }
                objLock.ReleaseCurrentKey(entered);
            }
        }

        /// <summary>
        /// Handlers return a Task so the Fire methods can await each one in turn and catch its
        /// failures.
        /// </summary>
        public delegate System.Threading.Tasks.Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);

    }

}


namespace nsoftware.async.IPWorks {
    /// <summary>
    /// License provider named by the LicenseProvider attribute on TFTPClient;
    /// LicenseManager.Validate calls it during construction.
    /// </summary>
    internal class TFTPClientExtraValues : LicenseProvider {
        /// <summary>
        /// At runtime a saved key in the context becomes the license and is copied onto the
        /// component. Otherwise a runtime key is generated and saved into the context when one is
        /// produced, and an empty license is returned. A null context returns null.
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            ProductLicense runtimeLicense = null;
            if (context == null)
                return null;
            if (context.UsageMode == LicenseUsageMode.Runtime)
            {
                string savedLicenseKey = null;
                try
                {
                    // Failures while reading the saved key are ignored and treated the same as no
                    // saved key.
                    savedLicenseKey = context.GetSavedLicenseKey(type, null);
                }
                catch (Exception) {}
                   
                if (savedLicenseKey != null)
                {
                    // The key's bytes are taken in the system default encoding with a trailing NUL
                    // appended. The instance is cast to TFTPClient, so this path expects the
                    // component itself as the instance.
                    runtimeLicense = new ProductLicense(System.Text.Encoding.Default.GetBytes(savedLicenseKey + "\u0000"));
                    ((TFTPClient)instance).RuntimeLicense = savedLicenseKey;
                }                        
                if (runtimeLicense != null)
                    return runtimeLicense;
            }
            if (runtimeLicense == null)
            {
                string obj = null;
                int createRetVal = 0;

                try
                {
                    // Key creation errors are swallowed; createRetVal is not examined, only
                    // whether a key came back.
                    obj = LicenseHelper.CreateRuntimeKey(46, type, ref createRetVal);
                }
                catch (Exception) { }

                if (obj != null)
                {
                    // Saving the key into the context lets a later runtime lookup find it through
                    // GetSavedLicenseKey above.
                    context.SetSavedLicenseKey(type, obj);
                }
            }
            // Reached whenever no saved runtime key was found, whether or not a new key was
            // generated and saved.
            return new ProductLicense(null);
        }
    }
}
