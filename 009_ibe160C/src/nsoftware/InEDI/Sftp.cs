/*
 * Wraps a core SFTP engine in a designer-friendly .NET component. The constructor creates the
 * engine, pushes default settings into it and resolves a runtime license. After that, the methods
 * and most properties forward to the engine and rethrow its EdiEngineException as an
 * InEDISftpException. Public methods run a license check once per instance before their first
 * forward; property accessors skip it, except the Connected setter. The public Fire methods raise
 * the events: they build args, may marshal to the InvokeThrough control while holding the shared
 * sync object, and copy handler-set values back through one-element arrays. Dispose releases the
 * license object and then the engine.
 */
namespace nsoftware.InEDI {
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Threading;
    using System.Resources;
    using System.IO;
    using System.Security;
    using System.Windows.Forms.Design;
    using System.Windows.Forms;
    using System.Runtime.CompilerServices;
    using ibe160C;
    using nsoftware.InEDI;

    /// <summary>
    ///   The Sftp component is a stand-alone component for transferring files to and from remote hosts.
    /// </summary>
    /// <remarks>
    /// <para><b>Introduction</b></para>
    ///
    ///   <para> The Sftp component is a component for transferring files using SFTP over an encrypted SSH connection.
    /// When a secure connection is needed, an application should use Sftp. The component handles the file transfer
    /// and directory listing. </para>
    /// <para>
    /// A typical download session using the Sftp component would look like this:
    /// <list type="bullet">
    /// <listheader></listheader>
    /// <item>Set Sftp's SSH* properties.</item>
    /// <item><see cref="SSHLogon"/> to the SFTP SSH service.</item>
    /// <item>Set the <see cref="RemoteFile"/> property. </item>
    /// <item>Set Sftp's <see cref="LocalFile"/> property. </item>
    /// <item>Call <see cref="Download"/>.</item>
    /// <item>Call <see cref="SSHLogoff"/>.</item>
    /// </list></para>
    ///
    /// <para><b>File Transfers</b></para>
    ///
    /// <para> Once connected, the client is free to send commands to upload (<see cref="Upload"/>), download (<see cref="Download"/>), list (<see cref="ListDirectory"/>), delete(<see cref="DeleteFile"/>), create (<see cref="MakeDirectory"/>), remove (<see cref="RemoveDirectory"/>), and rename (<see cref="RenameFile"/>) remote files and directories. </para>
    /// <para>The component also keeps a list of the most recent directory listing in <see cref="DirList"/>.</para>
    ///
    /// <para><b>SSH Authentication Methods</b></para>
    ///
    /// <para>Properties and events relevant to connecting using SFTP over SSH (Secure Shell):
    /// <list type="table">
    /// <listheader><term>Name</term><description>Description</description></listheader>
    /// <item><term><see cref='SSHCompressionAlgorithms'/></term><description>Gets or sets the allowed compression algorithms.</description></item>
    /// <item><term><see cref='SSHEncryptionAlgorithms'/></term><description>Gets or sets the allowed encryption algorithms.</description></item>
    /// <item><term><see cref='SSHHost'/></term><description>The host name of the destination SSH server.</description></item>
    /// <item><term><see cref='SSHPort'/></term><description>Port number of the destination SSH server.</description></item>
    /// <item><term><see cref='SSHUser'/></term><description>The username that will be used to log into the SSH server.</description></item>
    /// <item><term><see cref='SSHPassword'/></term><description>The password to be sent to log into the SSH server.</description></item>
    /// <item><term><see cref='SSHCert'/></term><description>The key to be used to log into the SSH server.</description></item>
    /// </list></para>
    /// </remarks>
    [LicenseProviderAttribute(typeof(SftpExtraValues))]
    [DefaultEvent("OnTransfer")]
    public class Sftp : System.ComponentModel.Component, ibe160C.rx, ibe160C.rg {
        /// <summary>
        /// Static token passed to LicenseManager.LockContext and later to UnlockContext.
        /// UnlockContext only releases the lock when it is given the same object that took it, so
        /// both calls must use this field.
        /// </summary>
        static readonly object licenseManagerLock = new object();
        /// <summary>
        /// Core engine that holds the settings and state. The methods and most properties forward
        /// to it, sometimes through casts to interfaces or base types it implements (um, rf,
        /// SshSettings, Jt, TcpClientEngineBase). It is created in the constructor from this
        /// instance and syncObj.
        /// </summary>
        ibe160C.SftpEngine obj;
        /// <summary>
        /// Lock object created just before the engine and handed to it. Each Fire method holds it
        /// for the whole time it waits for a handler marshalled to the InvokeThrough control.
        /// </summary>
        object syncObj;
        /// <summary>
        /// Runtime license key. It comes from the constructor argument or the RuntimeLicense
        /// setter, or is fetched lazily by the RuntimeLicense getter. Null means no key is known
        /// yet, and it is what the per-call n.s check receives when nothing else set it.
        /// </summary>
        string rtk;
        /// <summary>
        /// License returned by LicenseManager.Validate in the constructor's final branch. It stays
        /// null in every other branch and is disposed and cleared in MyDispose.
        /// </summary>
        System.ComponentModel.License lob;
        /// <summary>
        /// Backing field for InvokeThrough. Every Fire method reads it afresh, so a change applies
        /// to the next event raised.
        /// </summary>
        System.Windows.Forms.Control invoker;

        /// <summary>
        /// Static slot that GetHttpContext checks before falling back to the base lookup; it starts
        /// as null.
        /// </summary>
        static object httpCtx = null;
        /// <summary>
        /// Fallback for GetHttpContext. It returns null, so GetHttpContext yields null whenever
        /// httpCtx holds nothing.
        /// </summary>
        static object GetHttpContextBase() {
            return null;
        }
        /// <summary>
        /// Returns httpCtx if set, else the base lookup. Any exception from either is swallowed and
        /// reported as null, so the constructor then moves on to its plain LicenseManager branch
        /// instead of failing.
        /// </summary>
        static object GetHttpContext() {
            try {
                return httpCtx != null ? httpCtx : GetHttpContextBase();
            }
            catch {
                return null;
            }
        }

        #region Constructors

        /// <summary>
        ///   Creates a Sftp instance.
        /// </summary>
        public Sftp() : this((System.ComponentModel.IContainer) null, (string) null) {}
        /// <summary>
        /// An explicit key routes licensing through the constructor's key branch rather than
        /// through LicenseManager. The exception is when the earlier um.T() check already returns
        /// true; then the key is not stored.
        /// </summary>
        public Sftp(string rtk) : this((System.ComponentModel.IContainer) null, rtk) {}
        /// <summary>
        /// Used by the designer: the component joins the container, and with no key the license
        /// comes from the HTTP-context branch or from LicenseManager.Validate.
        /// </summary>
        public Sftp(System.ComponentModel.IContainer container) : this(container, (string) null) {}
        /// <summary>
        /// True once the n.s license check has run for this instance, or when the constructor found
        /// it unnecessary. Each public method tests it first, calls n.s when it is false and only
        /// then sets it. A throwing n.s therefore leaves it false, and the check is retried on the
        /// next call.
        /// </summary>
        bool rtk_pass = false;
        /// <summary>
        /// Builds the engine, applies defaults, then resolves licensing in a fixed order: the
        /// um.T() check, an explicit key, an HTTP context at runtime, and finally
        /// LicenseManager.Validate. Only the first two set rtk_pass. After the other two branches,
        /// the first public method call still runs n.s with whatever rtk holds then, for example a
        /// key assigned through RuntimeLicense in the meantime.
        /// </summary>
        public Sftp(System.ComponentModel.IContainer container, string rtk) {
            System.ComponentModel.LicenseContext olic;
            // Adding to the container first means disposing that container later also disposes
            // this component, which reaches MyDispose.
            if (container != null) {
                container.Add(this);
            }
            try {
                {
                    // The lock object must exist before the engine is built, because the engine
                    // receives it in its constructor and the Fire methods lock the same field.
                    syncObj = new object();
                    obj = new ibe160C.SftpEngine(this, syncObj);
                    // The values pushed here match the DefaultValue attributes of the related
                    // properties: empty LocalFile, RemoteFile and RemotePath, LocalPort 0 and
                    // Overwrite false. StartByte 0 and Timeout 60 follow below. The designer then
                    // omits these properties from generated code while they still hold these
                    // values.
                    obj.SetLocalFile("");
                    obj.SetLocalPort(0);
                    obj.SetOverwrite(false);
                    obj.SetRemoteFile("");
                    obj.SetRemotePath("");
                    // Same engine call that the SSHAuthMode setter makes, here given the integer
                    // 2.
                    obj.C(2);
                    // This call and the next match the SSHCompressionAlgorithms and
                    // SSHEncryptionAlgorithms setters. Each string equals that property's
                    // DefaultValue attribute, so both lists start as the designer default.
                    obj.U("none,zlib");
                    ((ibe160C.SshSettings) (obj)).w("aes256-ctr,aes192-ctr,aes128-ctr,aes256-cbc,aes192-cbc,aes128-cbc,3des-ctr,3des-cbc,blowfish-cbc,arcfour256,arcfour128,arcfour,cast128-cbc,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com");
                    // This call and the following three match the SSHHost, SSHPassword, SSHPort
                    // and SSHUser setters. They give an empty host, an empty password, port 22 and
                    // an empty user, in line with those properties' DefaultValue attributes.
                    obj.e("");
                    obj.d("");
                    ((ibe160C.SshSettings) (obj)).o(22);
                    ((ibe160C.rf) (obj)).v("");
                    obj.SetStartByte(0L);
                    obj.SetTimeout(60);
                }
            }
            catch (ibe160C.EdiEngineException ex) {
            }

            // When um.T() returns true, no key is stored and the per-call n.s check is marked as
            // done for this instance.
            if (ibe160C.um.T()) {
                rtk_pass = true;
            } else if (rtk != null) {
                this.rtk = rtk;
                ibe160C.n.s(84, typeof(Sftp), rtk);
                rtk_pass = true;
            } else if (GetHttpContext() != null && (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)) {
                // Work around for licensing in IIS (for Sftp (COM+) and in-process callers)
                lock(typeof(System.ComponentModel.LicenseManager)) {
                    // LicenseManager.CurrentContext is process-wide. The old context is saved, and
                    // the swap happens under a lock on the LicenseManager type, so two instances
                    // built at once on different threads do not overwrite each other's context.
                    olic = System.ComponentModel.LicenseManager.CurrentContext;
                    try {
                        // Validation runs against an ibe160C.f context. Its returned license is
                        // not kept, so lob stays null, and any failure lands in the empty catch.
                        // rtk_pass stays false in both cases, so the n.s check runs on the first
                        // method call.
                        System.ComponentModel.LicenseManager.CurrentContext = (System.ComponentModel.LicenseContext) new ibe160C.f();
                        System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                        System.ComponentModel.LicenseManager.Validate(typeof(Sftp), this);
                    }
                    catch (Exception ex) {
                    }
                    finally {
                        // Regardless of whether the license was validated, we want to ensure the LOCK is removed.
                        // Otherwise all future license validation attempts will fail!
                        System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
                        // Restores the caller's context after unlocking, so LicenseManager users
                        // outside this constructor see the context they had before.
                        System.ComponentModel.LicenseManager.CurrentContext = olic;
                    }
                }
            } else {
                // get a new license for the internal .NET runtime
                lob = System.ComponentModel.LicenseManager.Validate(typeof(Sftp), this);
            }
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Releases the license first and nulls the field, so a later call skips it instead of
        /// disposing it twice. Then it disposes the engine, if one was created.
        /// </summary>
        void MyDispose() {
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }
            if (obj != null) obj.Dispose();
        }

        /// <summary>
        /// Getting returns the cached key when it is non-empty; otherwise it asks n.E, caches the
        /// result and returns it, and an exception or a null result yields "". Setting ignores null
        /// and "" and stores any other value. "-" clears: the first check stores "-", the second
        /// replaces it with null, so the next get fetches again. Example: set "-" then get, and n.E
        /// is called again.
        /// </summary>
        [
            Category("SFTP"),
            Description("Runtime license key (derived automatically from the development license)."),
            DefaultValue(""),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
            Browsable(false),
        ]
        public string RuntimeLicense {
            get {
                if (rtk != null && rtk.Length > 0) return rtk;
                try {
                    int ec = 0;
                    rtk = ibe160C.n.E(84, typeof(Sftp), ref ec);
                }
                catch(Exception ex) {
                }
                // The getter never returns null. Callers comparing to "" see the "no key" case
                // whether n.E threw or returned null.
                return (rtk == null ? "" : rtk);
            }
            set {
                if (value != null && value.Length > 0) rtk = value;
                if (value == "-") rtk = null;
            }
        }

        /// <summary>
        ///   Disposes of the component instance.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // MyDispose runs whatever the disposing flag is. base.Dispose sits in finally, so
            // Component's own cleanup, including removal from its site's container when disposing,
            // still happens if releasing the license or the engine throws.
            try {
                MyDispose();
            }
            finally {
                base.Dispose(disposing);
            }
        }

        #endregion

        ///<summary>Information about the component.</summary>
        [
            Description("Information about the component. Click to visit the product web page."),
            EditorAttribute(typeof(AboutSftpTypeEditor), typeof(UITypeEditor)),
            ParenthesizePropertyName(true),
            DefaultValue("EDI Integrator 2016 - www.component-vendor.example"),
        ]
        public string About {
            // The getter returns a fixed string, and the setter discards any value. A
            // designer-written assignment to About therefore changes nothing.
            get{ return "EDI Integrator 2016 [Build 7259]"; }
            set { }
        }
        #region Events

        /// <summary>
        ///   Fired immediately after a connection completes (or fails).
        /// </summary>
        [Description("Fired immediately after a connection completes (or fails).")]
		public event OnConnectedHandler OnConnected;

        /// <summary>
        ///   Fired to indicate changes in connection state.
        /// </summary>
        [Description("Fired to indicate changes in connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;

        /// <summary>
        ///   Fired when a directory entry is received.
        /// </summary>
        [Description("Fired when a directory entry is received.")]
		public event OnDirListHandler OnDirList;

        /// <summary>
        ///   Fired when a connection is closed.
        /// </summary>
        [Description("Fired when a connection is closed.")]
		public event OnDisconnectedHandler OnDisconnected;

        /// <summary>
        ///   Fired when a file completes downloading/uploading.
        /// </summary>
        [Description("Fired when a file completes downloading/uploading.")]
		public event OnEndTransferHandler OnEndTransfer;

        /// <summary>
        ///   Information about errors during data delivery.
        /// </summary>
        [Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;

        /// <summary>
        ///   Fired when the component is doing custom authentication.
        /// </summary>
        [Description("Fired when the component is doing custom authentication.")]
		public event OnSSHCustomAuthHandler OnSSHCustomAuth;

        /// <summary>
        ///   Fired when the component receives a request for user input from the server.
        /// </summary>
        [Description("Fired when the component receives a request for user input from the server.")]
		public event OnSSHKeyboardInteractiveHandler OnSSHKeyboardInteractive;

        /// <summary>
        ///   Fired after the server presents its public key to the client.
        /// </summary>
        [Description("Fired after the server presents its public key to the client.")]
		public event OnSSHServerAuthenticationHandler OnSSHServerAuthentication;

        /// <summary>
        ///   Shows the progress of the secure connection.
        /// </summary>
        [Description("Shows the progress of the secure connection.")]
		public event OnSSHStatusHandler OnSSHStatus;

        /// <summary>
        ///   Fired when a file starts downloading/uploading.
        /// </summary>
        [Description("Fired when a file starts downloading/uploading.")]
        public event OnStartTransferHandler OnStartTransfer;

        /// <summary>
        ///   Fired during file download/upload.
        /// </summary>
        [Description("Fired during file download/upload.")]
		public event OnTransferHandler OnTransfer;

        ///<summary>If set to a valid Control, all event calls are synchronized through it.</summary>
        [Browsable(true)]
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        [DefaultValue((string) null)]
        public System.Windows.Forms.Control InvokeThrough {
            // Plain field access with no check on the control's handle. Whether marshalling
            // happens is decided per event through InvokeRequired.
            get {
                return invoker;
            }
            set {
                invoker = value;
            }
        }

        ///<summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SyncRoot {
            // The value is read from the engine. The Fire methods lock the syncObj field captured
            // at construction, so assigning a different SyncRoot here does not change the object
            // they hold while marshalling handlers.
            get {
                return ((ibe160C.um)(obj)).GetSyncRoot();
            }
            set {
                ((ibe160C.TcpClientEngineBase)(obj)).SetSyncRoot(value);
            }
        }

        #region Event Handling Code
        /// <summary>
        /// All Fire methods share one pattern. They do nothing when no handler is attached. They
        /// build the args with the core's charset. They marshal to the InvokeThrough control when
        /// its thread differs. A handler exception is turned into a EdiEngineException with code -1, shown to
        /// OnError, and passed to the core.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireConnected(int statusCode, string description) {
            if (OnConnected != null) {
                SftpConnectedEventArgs e = new SftpConnectedEventArgs();

                // Charset is read from the engine on every firing rather than cached, and it is
                // assigned before the event fields.
                e.Charset = ((ibe160C.um)(obj)).GetCharset();

                e._StatusCode = statusCode;
                e._Description = description;

                try {
                    // InvokeRequired is false on the control's own thread, so handlers raised
                    // there run directly. From any other thread, the delegate is queued to the
                    // control's thread.
                    if (invoker != null && invoker.InvokeRequired) {
                        // syncObj stays locked for the whole wait. Other code that locks syncObj
                        // blocks until the handler has finished on the control's thread.
                        lock (syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnConnected,new object[]{this, e});
                            // Completion is polled rather than blocking in EndInvoke straight
                            // away. EndInvoke then returns at once and rethrows any exception the
                            // handler raised, which sends it to the catch below like a direct call
                            // would.
                            while (!ar.IsCompleted) {                                
                                ibe160C.wx.J(this.syncObj, 10);
                            }
                            this.invoker.EndInvoke(ar);
                        }
                    } else {
                        OnConnected(this, e);
                    }
                }
                catch (Exception ex) {
                    // The handler's exception becomes the inner exception, with code -1 and a
                    // prefixed message. For example, a handler that throws with the message "bad"
                    // gives "External application error: bad".
                    EdiEngineException exm = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
                    // fire the Error event.
                    // Note: if the user's error handler also throws an unexpected exception, it's ok to not catch it again.
                    if (OnError != null) {
                        // These error args carry only the code and description. The local and
                        // remote file fields set by FireError stay unset here.
                        SftpErrorEventArgs error = new SftpErrorEventArgs();
                        error._ErrorCode = exm.U();
                        error._Description = exm.w();

                        OnError(this, error);
                    }
                    // The wrapped exception goes to the engine after OnError has run. The Fire
                    // method then returns normally, so the handler's exception never reaches the
                    // code that raised the event.
                    obj.z(exm);
                    return;
                }
            }
        }

        /// <summary>
        /// Same dispatch as FireConnected, carrying a connection event name as well as the status
        /// code and description. All three are set before dispatch, and nothing is read back from
        /// the args afterwards.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
            if (OnConnectionStatus != null) {
                SftpConnectionStatusEventArgs e = new SftpConnectionStatusEventArgs();

                e.Charset = ((ibe160C.um)(obj)).GetCharset();

                e._ConnectionEvent = connectionEvent;
                e._StatusCode = statusCode;
                e._Description = description;

                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnConnectionStatus,new object[]{this, e});
                            while (!ar.IsCompleted) {                                
                                ibe160C.wx.J(this.syncObj, 10);
                            }
                            this.invoker.EndInvoke(ar);
                        }
                    } else {
                        OnConnectionStatus(this, e);
                    }
                }
                catch (Exception ex) {
                    EdiEngineException exm = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
                    // fire the Error event.
                    // Note: if the user's error handler also throws an unexpected exception, it's ok to not catch it again.
                    if (OnError != null) {
                        SftpErrorEventArgs error = new SftpErrorEventArgs();
                        error._ErrorCode = exm.U();
                        error._Description = exm.w();

                        OnError(this, error);
                    }
                    obj.z(exm);
                    return;
                }
            }
        }

        /// <summary>
        /// Carries one raw entry string together with the name, directory flag, size and time
        /// values passed in. The args are not read back, so a handler changing them affects nothing
        /// outside the event.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime) {
            if (OnDirList != null) {
                SftpDirListEventArgs e = new SftpDirListEventArgs();

                e.Charset = ((ibe160C.um)(obj)).GetCharset();

                e._DirEntry = dirEntry;
                e._FileName = fileName;
                e._IsDir = isDir;
                e._FileSize = fileSize;
                e._FileTime = fileTime;

                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnDirList,new object[]{this, e});
                            while (!ar.IsCompleted) {                                
                                ibe160C.wx.J(this.syncObj, 10);
                            }
                            this.invoker.EndInvoke(ar);
                        }
                    } else {
                        OnDirList(this, e);
                    }
                }
                catch (Exception ex) {
                    EdiEngineException exm = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
                    // fire the Error event.
                    // Note: if the user's error handler also throws an unexpected exception, it's ok to not catch it again.
                    if (OnError != null) {
                        SftpErrorEventArgs error = new SftpErrorEventArgs();
                        error._ErrorCode = exm.U();
                        error._Description = exm.w();

                        OnError(this, error);
                    }
                    obj.z(exm);
                    return;
                }
            }
        }

        /// <summary>
        /// Same status-code-and-description shape as FireConnected. A handler failure is reported
        /// to OnError, passed to the engine and not rethrown.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireDisconnected(int statusCode, string description) {
            if (OnDisconnected != null) {
                SftpDisconnectedEventArgs e = new SftpDisconnectedEventArgs();

                e.Charset = ((ibe160C.um)(obj)).GetCharset();

                e._StatusCode = statusCode;
                e._Description = description;

                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnDisconnected,new object[]{this, e});
                            while (!ar.IsCompleted) {                                
                                ibe160C.wx.J(this.syncObj, 10);
                            }
                            this.invoker.EndInvoke(ar);
                        }
                    } else {
                        OnDisconnected(this, e);
                    }
                }
                catch (Exception ex) {
                    EdiEngineException exm = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
                    // fire the Error event.
                    // Note: if the user's error handler also throws an unexpected exception, it's ok to not catch it again.
                    if (OnError != null) {
                        SftpErrorEventArgs error = new SftpErrorEventArgs();
                        error._ErrorCode = exm.U();
                        error._Description = exm.w();

                        OnError(this, error);
                    }
                    obj.z(exm);
                    return;
                }
            }
        }

        /// <summary>
        /// direction is stored as a plain int, unchecked, next to the local and remote file names.
        /// Nothing is read back from the args after the handler returns.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireEndTransfer(int direction, string localFile, string remoteFile) {
            if (OnEndTransfer != null) {
                SftpEndTransferEventArgs e = new SftpEndTransferEventArgs();

                e.Charset = ((ibe160C.um)(obj)).GetCharset();

                e._Direction = direction;
                e._LocalFile = localFile;
                e._RemoteFile = remoteFile;

                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnEndTransfer,new object[]{this, e});
                            while (!ar.IsCompleted) {                                
                                ibe160C.wx.J(this.syncObj, 10);
                            }
                            this.invoker.EndInvoke(ar);
                        }
                    } else {
                        OnEndTransfer(this, e);
                    }
                }
                catch (Exception ex) {
                    EdiEngineException exm = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
                    // fire the Error event.
                    // Note: if the user's error handler also throws an unexpected exception, it's ok to not catch it again.
                    if (OnError != null) {
                        SftpErrorEventArgs error = new SftpErrorEventArgs();
                        error._ErrorCode = exm.U();
                        error._Description = exm.w();

                        OnError(this, error);
                    }
                    obj.z(exm);
                    return;
                }
            }
        }

        /// <summary>
        /// Differs from the other Fire methods when a handler fails. It does not raise OnError
        /// again, which would re-enter the handler that just threw; it only passes the wrapped
        /// exception to the engine. It is also the only Fire method that fills the error args'
        /// local and remote file fields.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description, string localFile, string remoteFile) {
            if (OnError != null) {
                SftpErrorEventArgs e = new SftpErrorEventArgs();

                e.Charset = ((ibe160C.um)(obj)).GetCharset();

                e._ErrorCode = errorCode;
                e._Description = description;
                e._LocalFile = localFile;
                e._RemoteFile = remoteFile;

                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnError,new object[]{this, e});
                            while (!ar.IsCompleted) {                                
                                ibe160C.wx.J(this.syncObj, 10);
                            }
                            this.invoker.EndInvoke(ar);
                        }
                    } else {
                        OnError(this, e);
                    }
                }
                catch (Exception ex) {
                    EdiEngineException exm = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
                    obj.z(exm);
                }
            }
        }

        /// <summary>
        /// packet is a one-element array used as an in-out slot: packet[0] seeds the args, and the
        /// handler's final value is written back. The write-back comes after the catch, so it also
        /// happens when the handler throws, keeping any edit made before the throw. With no handler
        /// attached, packet[0] is left untouched. An empty array throws IndexOutOfRangeException to
        /// the caller before any dispatch.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSHCustomAuth(string[] packet) {
            if (OnSSHCustomAuth != null) {
                SftpSSHCustomAuthEventArgs e = new SftpSSHCustomAuthEventArgs();

                e.Charset = ((ibe160C.um)(obj)).GetCharset();

                e._Packet = packet[0];

                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnSSHCustomAuth,new object[]{this, e});
                            while (!ar.IsCompleted) {                                
                                ibe160C.wx.J(this.syncObj, 10);
                            }
                            this.invoker.EndInvoke(ar);
                        }
                    } else {
                        OnSSHCustomAuth(this, e);
                    }
                }
                catch (Exception ex) {
                    EdiEngineException exm = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
                    // fire the Error event.
                    // Note: if the user's error handler also throws an unexpected exception, it's ok to not catch it again.
                    if (OnError != null) {
                        SftpErrorEventArgs error = new SftpErrorEventArgs();
                        error._ErrorCode = exm.U();
                        error._Description = exm.w();

                        OnError(this, error);
                    }
                    obj.z(exm);
                }
                // Runs on both the success path and the failure path. When InvokeThrough is used,
                // it runs only after EndInvoke, so the handler has finished editing the args.
                packet[0] = e._Packet;
            }
        }

        /// <summary>
        /// response[0] carries the answer both ways. Its incoming value seeds the args' response,
        /// and whatever the handler leaves there is stored back, even if the handler threw
        /// afterwards. Example: response[0] arrives null, and the handler sets "x"; the caller then
        /// reads "x". With no handler attached it stays null. echoResponse is passed in only and
        /// never read back.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSHKeyboardInteractive(string name, string instructions, string prompt, string[] response, bool echoResponse) {
            if (OnSSHKeyboardInteractive != null) {
                SftpSSHKeyboardInteractiveEventArgs e = new SftpSSHKeyboardInteractiveEventArgs();

                e.Charset = ((ibe160C.um)(obj)).GetCharset();

                e._Name = name;
                e._Instructions = instructions;
                e._Prompt = prompt;
                e._Response = response[0];
                e._EchoResponse = echoResponse;

                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnSSHKeyboardInteractive,new object[]{this, e});
                            while (!ar.IsCompleted) {                                
                                ibe160C.wx.J(this.syncObj, 10);
                            }
                            this.invoker.EndInvoke(ar);
                        }
                    } else {
                        OnSSHKeyboardInteractive(this, e);
                    }
                }
                catch (Exception ex) {
                    EdiEngineException exm = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
                    // fire the Error event.
                    // Note: if the user's error handler also throws an unexpected exception, it's ok to not catch it again.
                    if (OnError != null) {
                        SftpErrorEventArgs error = new SftpErrorEventArgs();
                        error._ErrorCode = exm.U();
                        error._Description = exm.w();

                        OnError(this, error);
                    }
                    obj.z(exm);
                }
                // The catch above has no return, so this copy happens on every path once a handler
                // is attached.
                response[0] = e._Response;
            }
        }

        /// <summary>
        /// accept[0] is the in-out verdict: the incoming value becomes the args' initial Accept,
        /// and the handler's final value is copied back. Example: accept[0] is false on entry, and
        /// a handler sets Accept to true and then throws. The exception goes to OnError and the
        /// engine, yet accept[0] ends up true because the copy follows the catch. With no handler
        /// attached, accept[0] keeps its incoming value.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSHServerAuthentication(byte[] hostKey, string fingerprint, string keyAlgorithm, string certSubject, string certIssuer, string status, bool[] accept) {
            if (OnSSHServerAuthentication != null) {
                SftpSSHServerAuthenticationEventArgs e = new SftpSSHServerAuthenticationEventArgs();

                e.Charset = ((ibe160C.um)(obj)).GetCharset();

                e._HostKeyB = hostKey;
                e._Fingerprint = fingerprint;
                e._KeyAlgorithm = keyAlgorithm;
                e._CertSubject = certSubject;
                e._CertIssuer = certIssuer;
                e._Status = status;
                e._Accept = accept[0];

                try {
                    if(invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnSSHServerAuthentication,new object[]{this,e});
                            while (!ar.IsCompleted) {
                                ibe160C.wx.J(this.syncObj, 10);
                            }
                            this.invoker.EndInvoke(ar);
                        }
                    }
                    else {
                        OnSSHServerAuthentication(this,e);
                    }
                }
                catch(Exception ex) {
                    EdiEngineException exm = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
                    // fire the Error event.
                    // Note: if the user's error handler also throws an unexpected exception, it's ok to not catch it again.
                    if (OnError != null) {
                        SftpErrorEventArgs error = new SftpErrorEventArgs();
                        error._ErrorCode = exm.U();
                        error._Description = exm.w();

                        OnError(this, error);
                    }
                    obj.z(exm);
                }
                accept[0] = e._Accept;
            }
        }

        /// <summary>
        /// Message-only event. Handler failures go through OnError and the engine, and the method
        /// returns normally.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSHStatus(string message) {
            if (OnSSHStatus != null) {
                SftpSSHStatusEventArgs e = new SftpSSHStatusEventArgs();

                e.Charset = ((ibe160C.um)(obj)).GetCharset();

                e._Message = message;

                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnSSHStatus,new object[]{this, e});
                            while (!ar.IsCompleted) {                                
                                ibe160C.wx.J(this.syncObj, 10);
                            }
                            this.invoker.EndInvoke(ar);
                        }
                    } else {
                        OnSSHStatus(this, e);
                    }
                }
                catch (Exception ex) {
                    EdiEngineException exm = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
                    // fire the Error event.
                    // Note: if the user's error handler also throws an unexpected exception, it's ok to not catch it again.
                    if (OnError != null) {
                        SftpErrorEventArgs error = new SftpErrorEventArgs();
                        error._ErrorCode = exm.U();
                        error._Description = exm.w();

                        OnError(this, error);
                    }
                    obj.z(exm);
                    return;
                }
            }
        }

        /// <summary>
        /// Same three values as FireEndTransfer, and nothing is read back. Among the transfer
        /// events, only FireTransfer copies a flag back to its caller.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireStartTransfer(int direction, string localFile, string remoteFile) {
            if (OnStartTransfer != null) {
                SftpStartTransferEventArgs e = new SftpStartTransferEventArgs();

                e.Charset = ((ibe160C.um)(obj)).GetCharset();

                e._Direction = direction;
                e._LocalFile = localFile;
                e._RemoteFile = remoteFile;

                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnStartTransfer,new object[]{this, e});
                            while (!ar.IsCompleted) {                                
                                ibe160C.wx.J(this.syncObj, 10);
                            }
                            this.invoker.EndInvoke(ar);
                        }
                    } else {
                        OnStartTransfer(this, e);
                    }
                }
                catch (Exception ex) {
                    EdiEngineException exm = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
                    // fire the Error event.
                    // Note: if the user's error handler also throws an unexpected exception, it's ok to not catch it again.
                    if (OnError != null) {
                        SftpErrorEventArgs error = new SftpErrorEventArgs();
                        error._ErrorCode = exm.U();
                        error._Description = exm.w();

                        OnError(this, error);
                    }
                    obj.z(exm);
                    return;
                }
            }
        }

        /// <summary>
        /// Progress event carrying the bytes transferred so far, the percent done and a byte array.
        /// cancel[0] is an in-out flag that seeds the args' Cancel. The handler's final value is
        /// copied back after the catch, so the caller also sees it when the handler threw. With no
        /// handler attached, cancel[0] keeps its incoming value.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTransfer(int direction, string localFile, string remoteFile, long bytesTransferred, int percentDone, byte[] text, bool[] cancel) {
            if (OnTransfer != null) {
                SftpTransferEventArgs e = new SftpTransferEventArgs();

                e.Charset = ((ibe160C.um)(obj)).GetCharset();

                e._Direction = direction;
                e._LocalFile = localFile;
                e._RemoteFile = remoteFile;
                e._BytesTransferred = bytesTransferred;
                e._PercentDone = percentDone;
                e._TextB = text;
                e._Cancel = cancel[0];

                try {
                    if(invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnTransfer,new object[]{this,e});
                            while (!ar.IsCompleted) {
                                ibe160C.wx.J(this.syncObj, 10);
                            }
                            this.invoker.EndInvoke(ar);
                        }
                    }
                    else {
                        OnTransfer(this,e);
                    }
                }
                catch(Exception ex) {
                    EdiEngineException exm = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
                    // fire the Error event.
                    // Note: if the user's error handler also throws an unexpected exception, it's ok to not catch it again.
                    if (OnError != null) {
                        SftpErrorEventArgs error = new SftpErrorEventArgs();
                        error._ErrorCode = exm.U();
                        error._Description = exm.w();

                        OnError(this, error);
                    }
                    obj.z(exm);
                }
                cancel[0] = e._Cancel;
            }
        }
		#endregion

		#endregion

        #region Public Methods

        /// <summary>
        /// Every public method below has this shape. It runs the n.s check once per instance,
        /// forwards to the engine, and rethrows EdiEngineException as InEDISftpException.
        /// Exceptions of any other type, including ones from n.s itself, pass out unwrapped.
        /// Because rtk_pass is set only after n.s returns, a throwing check is repeated on the next
        /// call.
        /// </summary>
        public void Append() {
            if (!this.rtk_pass) {
                ibe160C.n.s(84, typeof(Sftp), this.rtk);
                rtk_pass = true;
            }
            try {
                obj.Append();
            }
            catch(ibe160C.EdiEngineException ex) {
                throw new InEDISftpException(ex);
            }
        }

        /// <summary>
        /// The exact string "NodeID" is answered by J.m() without reaching the engine, so the
        /// try/catch never applies to it. The comparison is ordinal and case-sensitive: "nodeid"
        /// goes to the engine instead. The license check still runs before either path.
        /// </summary>
        public string Config(string configurationString) {
            if (!this.rtk_pass) {
                ibe160C.n.s(84, typeof(Sftp), this.rtk);
                rtk_pass = true;
            }
            if (configurationString == "NodeID") return ibe160C.J.m();
            try {
                return ((ibe160C.um)(obj)).Config(configurationString);
            }
            catch(ibe160C.EdiEngineException ex) {
                throw new InEDISftpException(ex);
            }
        }

        /// <summary>
        /// DecodePacket, EncodePacket, GetSSHParam, GetSSHParamBytes and SetSSHParam pass their
        /// strings and byte arrays straight through. This class does no conversion, and all parsing
        /// and encoding happens in the engine.
        /// </summary>
        public byte[] DecodePacket(string encodedPacket) {
            if (!this.rtk_pass) {
                ibe160C.n.s(84, typeof(Sftp), this.rtk);
                rtk_pass = true;
            }
            try {
                return obj.DecodePacket(encodedPacket);
            }
            catch(ibe160C.EdiEngineException ex) {
                throw new InEDISftpException(ex);
            }
        }

        /// <summary>
        /// The name is passed as an argument. RemoteFile is neither read nor changed here.
        /// </summary>
        public void DeleteFile(string fileName) {
            if (!this.rtk_pass) {
                ibe160C.n.s(84, typeof(Sftp), this.rtk);
                rtk_pass = true;
            }
            try {
                obj.DeleteFile(fileName);
            }
            catch(ibe160C.EdiEngineException ex) {
                throw new InEDISftpException(ex);
            }
        }

        /// <summary>
        /// Forwarded with no arguments. On the first call the license check runs before it, as in
        /// every public method.
        /// </summary>
        public void DoEvents() {
            if (!this.rtk_pass) {
                ibe160C.n.s(84, typeof(Sftp), this.rtk);
                rtk_pass = true;
            }
            try {
                obj.DoEvents();
            }
            catch(ibe160C.EdiEngineException ex) {
                throw new InEDISftpException(ex);
            }
        }

        /// <summary>
        /// Takes no arguments, so what is transferred comes from state set on the engine
        /// beforehand, for example through RemoteFile, LocalFile, StartByte and Overwrite, or a
        /// stream given to SetDownloadStream.
        /// </summary>
        public void Download() {
            if (!this.rtk_pass) {
                ibe160C.n.s(84, typeof(Sftp), this.rtk);
                rtk_pass = true;
            }
            try {
                obj.Download();
            }
            catch(ibe160C.EdiEngineException ex) {
                throw new InEDISftpException(ex);
            }
        }

        public string EncodePacket(byte[] packet) {
            if (!this.rtk_pass) {
                ibe160C.n.s(84, typeof(Sftp), this.rtk);
                rtk_pass = true;
            }
            try {
                return obj.EncodePacket(packet);
            }
            catch(ibe160C.EdiEngineException ex) {
                throw new InEDISftpException(ex);
            }
        }

        /// <summary>
        /// Reads a named field from a payload through the engine and returns it as a string;
        /// GetSSHParamBytes is the same call returning a byte array.
        /// </summary>
        public string GetSSHParam(byte[] payload, string field) {
            if (!this.rtk_pass) {
                ibe160C.n.s(84, typeof(Sftp), this.rtk);
                rtk_pass = true;
            }
            try {
                return obj.GetSSHParam(payload, field);
            }
            catch(ibe160C.EdiEngineException ex) {
                throw new InEDISftpException(ex);
            }
        }

        public byte[] GetSSHParamBytes(byte[] payload, string field) {
            if (!this.rtk_pass) {
                ibe160C.n.s(84, typeof(Sftp), this.rtk);
                rtk_pass = true;
            }
            try {
                return obj.GetSSHParamBytes(payload, field);
            }
            catch(ibe160C.EdiEngineException ex) {
                throw new InEDISftpException(ex);
            }
        }

        /// <summary>
        /// Calls the engine's cI. This wrapper adds nothing besides the license check and the
        /// exception wrapping.
        /// </summary>
        public void Interrupt() {
            if (!this.rtk_pass) {
                ibe160C.n.s(84, typeof(Sftp), this.rtk);
                rtk_pass = true;
            }
            try {
                obj.cI();
            }
            catch(ibe160C.EdiEngineException ex) {
                throw new InEDISftpException(ex);
            }
        }

        /// <summary>
        /// This wrapper returns nothing itself. The DirList property reads the engine's listing
        /// afterwards, and the OnDirList event goes through FireDirList.
        /// </summary>
        public void ListDirectory() {
            if (!this.rtk_pass) {
                ibe160C.n.s(84, typeof(Sftp), this.rtk);
                rtk_pass = true;
            }
            try {
                obj.ListDirectory();
            }
            catch(ibe160C.EdiEngineException ex) {
                throw new InEDISftpException(ex);
            }
        }

        /// <summary>
        /// The directory name goes to the engine unchanged. Path handling relative to RemotePath,
        /// if any, is left to the engine.
        /// </summary>
        public void MakeDirectory(string newDir) {
            if (!this.rtk_pass) {
                ibe160C.n.s(84, typeof(Sftp), this.rtk);
                rtk_pass = true;
            }
            try {
                obj.MakeDirectory(newDir);
            }
            catch(ibe160C.EdiEngineException ex) {
                throw new InEDISftpException(ex);
            }
        }

        /// <summary>
        /// Hands one local/remote pair to the engine. Neither LocalFile nor RemoteFile is changed
        /// here.
        /// </summary>
        public void QueueFile(string localFile, string remoteFile) {
            if (!this.rtk_pass) {
                ibe160C.n.s(84, typeof(Sftp), this.rtk);
                rtk_pass = true;
            }
            try {
                obj.QueueFile(localFile, remoteFile);
            }
            catch(ibe160C.EdiEngineException ex) {
                throw new InEDISftpException(ex);
            }
        }

        /// <summary>
        /// The name goes to the engine unchanged, with the usual wrapping of engine errors.
        /// </summary>
        public void RemoveDirectory(string dirName) {
            if (!this.rtk_pass) {
                ibe160C.n.s(84, typeof(Sftp), this.rtk);
                rtk_pass = true;
            }
            try {
                obj.RemoveDirectory(dirName);
            }
            catch(ibe160C.EdiEngineException ex) {
                throw new InEDISftpException(ex);
            }
        }

        /// <summary>
        /// Only the new name is an argument. The file being renamed is not passed here, so it comes
        /// from state already held by the engine.
        /// </summary>
        public void RenameFile(string newName) {
            if (!this.rtk_pass) {
                ibe160C.n.s(84, typeof(Sftp), this.rtk);
                rtk_pass = true;
            }
            try {
                obj.RenameFile(newName);
            }
            catch(ibe160C.EdiEngineException ex) {
                throw new InEDISftpException(ex);
            }
        }

        /// <summary>
        /// Calls the engine's ca. It does not touch rtk, rtk_pass, invoker or lob, which live in
        /// this class, so the license state and InvokeThrough survive a Reset.
        /// </summary>
        public void Reset() {
            if (!this.rtk_pass) {
                ibe160C.n.s(84, typeof(Sftp), this.rtk);
                rtk_pass = true;
            }
            try {
                obj.ca();
            }
            catch(ibe160C.EdiEngineException ex) {
                throw new InEDISftpException(ex);
            }
        }

        /// <summary>
        /// Forwarded with no arguments; any queue state lives in the engine.
        /// </summary>
        public void ResetQueue() {
            if (!this.rtk_pass) {
                ibe160C.n.s(84, typeof(Sftp), this.rtk);
                rtk_pass = true;
            }
            try {
                obj.ResetQueue();
            }
            catch(ibe160C.EdiEngineException ex) {
                throw new InEDISftpException(ex);
            }
        }

        /// <summary>
        /// The explicit cast requires the stream to be an EngineStream at run time. Any other
        /// stream raises InvalidCastException, which reaches the caller unwrapped because the catch
        /// only handles EdiEngineException. A null stream passes the cast as null.
        /// </summary>
        public void SetDownloadStream(System.IO.Stream downloadStream) {
            if (!this.rtk_pass) {
                ibe160C.n.s(84, typeof(Sftp), this.rtk);
                rtk_pass = true;
            }
            try {
                obj.SetDownloadStream((ibe160C.EngineStream) downloadStream);
            }
            catch(ibe160C.EdiEngineException ex) {
                throw new InEDISftpException(ex);
            }
        }

        /// <summary>
        /// The engine's returned array is handed back as the result. Callers should use the
        /// returned array rather than assume the payload they passed was updated.
        /// </summary>
        public byte[] SetSSHParam(byte[] payload, string fieldType, string fieldValue) {
            if (!this.rtk_pass) {
                ibe160C.n.s(84, typeof(Sftp), this.rtk);
                rtk_pass = true;
            }
            try {
                return obj.SetSSHParam(payload, fieldType, fieldValue);
            }
            catch(ibe160C.EdiEngineException ex) {
                throw new InEDISftpException(ex);
            }
        }

        /// <summary>
        /// Same cast rule as SetDownloadStream: the stream must be an EngineStream at run time, or
        /// InvalidCastException escapes unwrapped.
        /// </summary>
        public void SetUploadStream(System.IO.Stream uploadStream) {
            if (!this.rtk_pass) {
                ibe160C.n.s(84, typeof(Sftp), this.rtk);
                rtk_pass = true;
            }
            try {
                obj.SetUploadStream((ibe160C.EngineStream) uploadStream);
            }
            catch(ibe160C.EdiEngineException ex) {
                throw new InEDISftpException(ex);
            }
        }

        /// <summary>
        /// Calls kk through the engine's rf interface, the same interface the SSHUser setter goes
        /// through.
        /// </summary>
        public void SSHLogoff() {
            if (!this.rtk_pass) {
                ibe160C.n.s(84, typeof(Sftp), this.rtk);
                rtk_pass = true;
            }
            try {
                ((ibe160C.rf)(obj)).kk();
            }
            catch(ibe160C.EdiEngineException ex) {
                throw new InEDISftpException(ex);
            }
        }

        /// <summary>
        /// Inside this method, SSHHost and SSHPort name the parameters, which hide the properties
        /// of the same names. Both values go to the engine's A, and this wrapper does not copy them
        /// into the properties.
        /// </summary>
        public void SSHLogon(string SSHHost, int SSHPort) {
            if (!this.rtk_pass) {
                ibe160C.n.s(84, typeof(Sftp), this.rtk);
                rtk_pass = true;
            }
            try {
                obj.A(SSHHost, SSHPort);
            }
            catch(ibe160C.EdiEngineException ex) {
                throw new InEDISftpException(ex);
            }
        }

        /// <summary>
        /// Forwarded without arguments. The FileAttributes setter is a separate call, and this
        /// method does not invoke it.
        /// </summary>
        public void UpdateFileAttributes() {
            if (!this.rtk_pass) {
                ibe160C.n.s(84, typeof(Sftp), this.rtk);
                rtk_pass = true;
            }
            try {
                obj.UpdateFileAttributes();
            }
            catch(ibe160C.EdiEngineException ex) {
                throw new InEDISftpException(ex);
            }
        }

        /// <summary>
        /// Like Download it takes no arguments, so the source and target come from engine state set
        /// beforehand, such as LocalFile, RemoteFile and StartByte, or a stream from
        /// SetUploadStream.
        /// </summary>
        public void Upload() {
            if (!this.rtk_pass) {
                ibe160C.n.s(84, typeof(Sftp), this.rtk);
                rtk_pass = true;
            }
            try {
                obj.Upload();
            }
            catch(ibe160C.EdiEngineException ex) {
                throw new InEDISftpException(ex);
            }
        }

        #endregion

        #region Public Properties

        ///<summary>Collection of entries resulting in the last directory listing.</summary>	
        [Browsable(false)]
        [Category("SFTP")]
        [Description("Collection of entries resulting in the last directory listing.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DirEntryList DirList {
            // Builds a new DirEntryList over the engine's list on every access, so two reads give
            // two wrapper objects. Engine errors become InEDIException here rather than
            // InEDISftpException, and no license check runs.
            get {
                try {
                    return new DirEntryList(obj.GetDirList(), true);
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDIException(ex);
                }
            }
        }

        ///<summary>The attributes of the RemoteFile .</summary>	
        [Browsable(false)]
        [Category("SFTP")]
        [Description("The attributes of the RemoteFile .")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SFTPFileAttributes FileAttributes {
            get {
                try {
                    ibe160C.rP __retVal = obj.GetFileAttributes();
					
                    // A null from the engine stays null; otherwise each read creates a new
                    // SFTPFileAttributes wrapper.
                    return __retVal == null ? null : new SFTPFileAttributes(__retVal) ;
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
            // null reaches the engine as null. Any other value is unwrapped to the engine's own
            // type before being stored.
            set {
                try {
                    obj.SetFileAttributes(value == null ? null : value.Unwrap());
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
        }
        /// <summary>
        /// Found by name by the designer's serializer. It reads the property, so it calls the
        /// engine and can throw InEDISftpException.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool ShouldSerializeFileAttributes() {
            return FileAttributes != null;
        }

        ///<summary>A set of properties related to firewall access.</summary>	
        [Browsable(true)]
        [Category("SFTP")]
        [Description("A set of properties related to firewall access.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Firewall Firewall {
            get {
                try {
                    ibe160C.FirewallSettings __retVal = obj.oo();
					
                    // Same pattern as FileAttributes: null stays null, and otherwise a fresh
                    // Firewall wrapper is made per read.
                    return __retVal == null ? null : new Firewall(__retVal) ;
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
            set {
                try {
                    // Unwraps to the engine's FirewallSettings, or passes null through unchanged.
                    obj.Bx(value == null ? null : value.Unwrap());
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
        }
        /// <summary>
        /// The designer serializes Firewall only while the engine returns a non-null value.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool ShouldSerializeFirewall() {
            return Firewall != null;
        }

        ///<summary>Instructs the component to accept the server host key that matches the supplied key.</summary>	
        [Browsable(true)]
        [Category("SFTP")]
        [Description("Instructs the component to accept the server host key that matches the supplied key.")]
        [Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Certificate SSHAcceptServerHostKey {
            get {
                try {
                    // Returns null when the engine holds no key; otherwise it returns a fresh
                    // Certificate wrapper per read.
                    ibe160C.CertificateObject __retVal = obj.hD();
					
                    return __retVal == null ? null : new Certificate(__retVal) ;
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
            set {
                try {
                    // Setting null clears the stored key in the engine by passing null. Any other
                    // value is unwrapped first.
                    obj.o(value == null ? null : value.Unwrap());
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
        }
        /// <summary>
        /// Designer serialization includes this property only while the engine holds a non-null
        /// value.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool ShouldSerializeSSHAcceptServerHostKey() {
            return SSHAcceptServerHostKey != null;
        }

        ///<summary>A certificate to be used for authenticating the SSHUser .</summary>	
        [Browsable(true)]
        [Category("SFTP")]
        [Description("A certificate to be used for authenticating the SSHUser .")]
        [Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Certificate SSHCert {
            get {
                try {
                    // Same null-or-new-wrapper pattern as SSHAcceptServerHostKey, read through a
                    // different engine call.
                    ibe160C.CertificateObject __retVal = obj.T();
					
                    return __retVal == null ? null : new Certificate(__retVal) ;
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
            set {
                try {
                    // The certificate is unwrapped before storing, and null passes through as
                    // null.
                    obj.DD(value == null ? null : value.Unwrap());
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
        }
        /// <summary>
        /// Lets the designer skip SSHCert when no certificate is set.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool ShouldSerializeSSHCert() {
            return SSHCert != null;
        }

        ///<summary>Triggers a connection or disconnection.</summary>	
        [Browsable(false)]
        [Category("SFTP")]
        [DefaultValue(false)]
        [Description("Triggers a connection or disconnection.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public  bool  Connected {
            get {
                try {
                    // Reading skips the license check. Only the setter runs it, since assigning a
                    // value asks the engine to connect or disconnect.
                    return obj.of();
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
            set {
                if (!this.rtk_pass) {
                    ibe160C.n.s(84, typeof(Sftp), this.rtk);
                    rtk_pass = true;
                }
                try {
                    // The bool goes to the engine unchanged, and assigning the current value is
                    // not filtered here.
                    obj.l(value);
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
        }

        ///<summary>Returns true if the file specified by RemoteFile exists on the remote server.</summary>	
        [Browsable(false)]
        [Category("SFTP")]
        [DefaultValue(false)]
        [Description("Returns true if the file specified by RemoteFile exists on the remote server.")]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool FileExists {
            get {
                try {
                    // Read from the engine on every access, with nothing cached in this class. It
                    // carries no license check.
                    return obj.GetFileExists();
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
        }

        ///<summary>The current status of the component.</summary>	
        [Browsable(true)]
        [Category("SFTP")]
        [DefaultValue(true)]
        [Description("The current status of the component.")]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Idle {
            get {
                try {
                    // Read from the engine each time. DefaultValue true only describes the
                    // designer default.
                    return obj.IsIdle();
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
        }

        ///<summary>The path to a local file for upload/download.</summary>	
        [Browsable(true)]
        [Category("SFTP")]
        [DefaultValue("")]
        [Description("The path to a local file for upload/download.")]
        public string LocalFile {
            get {
                try {
                    // Plain pass-through; the constructor sets it to "" first.
                    return obj.GetLocalFile();
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
            set {
                try {
                    obj.SetLocalFile(value);
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
        }

        ///<summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>	
        [Browsable(true)]
        [Category("SFTP")]
        [DefaultValue("")]
        [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string LocalHost {
            get {
                try {
                    // Unlike LocalFile, the constructor pushes no value here. Hidden serialization
                    // keeps it out of designer code, so it exists only once code assigns it.
                    return obj.GetLocalHost();
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
            set {
                try {
                    obj.SetLocalHost(value);
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
        }

        ///<summary>The TCP port in the local host where IPPort binds.</summary>	
        [Browsable(true)]
        [Category("SFTP")]
        [DefaultValue(0)]
        [Description("The TCP port in the local host where IPPort binds.")]
        public int LocalPort {
            get {
                try {
                    // The constructor sets 0, and values pass to the engine unchecked here, so any
                    // range rule is the engine's.
                    return obj.GetLocalPort();
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
            set {
                try {
                    obj.SetLocalPort(value);
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
        }

        ///<summary>Whether or not the component should overwrite files during transfer.</summary>	
        [Browsable(true)]
        [Category("SFTP")]
        [DefaultValue(false)]
        [Description("Whether or not the component should overwrite files during transfer.")]
        public bool Overwrite {
            get {
                try {
                    // Stored in the engine; the constructor sets false.
                    return obj.GetOverwrite();
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
            set {
                try {
                    obj.SetOverwrite(value);
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
        }

        ///<summary>The name of the remote file for uploading, downloading, etc.</summary>	
        [Browsable(true)]
        [Category("SFTP")]
        [DefaultValue("")]
        [Description("The name of the remote file for uploading, downloading, etc.")]
        public string RemoteFile {
            get {
                try {
                    // Read by the engine's transfer methods; the constructor sets "".
                    return obj.GetRemoteFile();
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
            set {
                try {
                    obj.SetRemoteFile(value);
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
        }

        ///<summary>The current path in the SFTP server.</summary>	
        [Browsable(true)]
        [Category("SFTP")]
        [DefaultValue("")]
        [Description("The current path in the SFTP server.")]
        public string RemotePath {
            get {
                try {
                    // Plain pass-through to the engine, starting as "".
                    return obj.GetRemotePath();
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
            set {
                try {
                    obj.SetRemotePath(value);
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
        }

        ///<summary>The authentication method to be used the component when calling SSHLogon .</summary>	
        [Browsable(true)]
        [Category("SFTP")]
        [DefaultValue(SftpSSHAuthModes.amPassword)]
        [Description("The authentication method to be used the component when calling SSHLogon .")]
        public SftpSSHAuthModes SSHAuthMode {
            get {
                try {
                    // The engine's int is cast to the enum without a check, so an int with no
                    // named member still comes back as that numeric enum value. The setter sends
                    // the enum's integer through the same call the constructor makes with 2.
                    return (SftpSSHAuthModes) obj.hz();
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
            set {
                try {
                    obj.C((int) value);
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
        }

        ///<summary>A comma-separated list containing all allowable compression algorithms.</summary>	
        [Browsable(true)]
        [Category("SFTP")]
        [DefaultValue("none,zlib")]
        [Description("A comma-separated list containing all allowable compression algorithms.")]
        public string SSHCompressionAlgorithms {
            get {
                try {
                    // Read through the SshSettings cast but written with obj.U directly; both
                    // reach the same engine instance.
                    return ((ibe160C.SshSettings) (obj)).r();
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
            set {
                try {
                    obj.U(value);
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
        }

        ///<summary>A comma-separated list containing all allowable encryption algorithms.</summary>	
        [Browsable(true)]
        [Category("SFTP")]
        [DefaultValue("aes256-ctr,aes192-ctr,aes128-ctr,aes256-cbc,aes192-cbc,aes128-cbc,3des-ctr,3des-cbc,blowfish-cbc,arcfour256,arcfour128,arcfour,cast128-cbc,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com")]
        [Description("A comma-separated list containing all allowable compression algorithms.")]
        public string SSHEncryptionAlgorithms {
            get {
                try {
                    // Read with obj.v directly and written through the SshSettings cast. The whole
                    // comma-separated list moves as one string, and no splitting or validation
                    // happens here.
                    return obj.v();
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
            set {
                try {
                    ((ibe160C.SshSettings) (obj)).w(value);
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
        }

        ///<summary>The address of the SSH host.</summary>	
        [Browsable(true)]
        [Category("SFTP")]
        [DefaultValue("")]
        [Description("The address of the SSH host.")]
        public string SSHHost {
            get {
                try {
                    // Read through SshSettings and written with obj.e(string). SSHLogon passes its
                    // host argument separately, so setting this property and calling SSHLogon are
                    // distinct routes.
                    return ((ibe160C.SshSettings) (obj)).q();
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
            set {
                try {
                    obj.e(value);
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
        }

        ///<summary>The password for SSH password-based authentication.</summary>	
        [Browsable(true)]
        [Category("SFTP")]
        [DefaultValue("")]
        [Description("The password for SSH password-based authentication.")]
        public string SSHPassword {
            get {
                try {
                    // Because DefaultValue is "", the designer writes any non-empty password into
                    // generated code.
                    return obj.ha();
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
            set {
                try {
                    obj.d(value);
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
        }

        ///<summary>The port on the SSH server where the SSH service is running; by default, 22.</summary>	
        [Browsable(true)]
        [Category("SFTP")]
        [DefaultValue(22)]
        [Description("The port on the SSH server where the SSH service is running; by default, 22.")]
        public int SSHPort {
            get {
                try {
                    // Read with the parameterless obj.e(), while the SSHHost setter uses
                    // obj.e(string); these are different overloads. The constructor sets 22.
                    return obj.e();
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
            set {
                try {
                    ((ibe160C.SshSettings) (obj)).o(value);
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
        }

        ///<summary>The username for SSH authentication.</summary>	
        [Browsable(true)]
        [Category("SFTP")]
        [DefaultValue("")]
        [Description("The username for SSH authentication.")]
        public string SSHUser {
            get {
                try {
                    // Read with obj.hW and written through the rf interface. The constructor sets
                    // "".
                    return obj.hW();
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
            set {
                try {
                    ((ibe160C.rf) (obj)).v(value);
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
        }

        ///<summary>The offset in bytes at which to begin the Upload or Download.</summary>	
        [Browsable(true)]
        [Category("SFTP")]
        [DefaultValue(0L)]
        [Description("The offset in bytes at which to begin the Upload or Download.")]
        public System.Int64 StartByte {
            get {
                try {
                    // Held as a long, so offsets beyond the int range, for example 3,000,000,000,
                    // fit. The constructor sets 0.
                    return obj.GetStartByte();
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
            set {
                try {
                    obj.SetStartByte(value);
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
        }

        ///<summary>A timeout for the component.</summary>	
        [Browsable(true)]
        [Category("SFTP")]
        [DefaultValue(60)]
        [Description("A timeout for the component.")]
        public int Timeout {
            get {
                try {
                    // Read through the Jt cast and written directly. The constructor sets 60, and
                    // no unit conversion happens in this class.
                    return ((ibe160C.Jt) (obj)).GetTimeout();
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
            set {
                try {
                    obj.SetTimeout(value);
                }
                catch(ibe160C.EdiEngineException ex) {
                    throw new InEDISftpException(ex);
                }
            }
        }

        #endregion

        #region Event Delegates

        /// <summary>
        /// Handler signatures for the events above. The Fire methods always pass this component as
        /// sender, so handlers can cast sender back to Sftp.
        /// </summary>
        public delegate void OnConnectedHandler(object sender, SftpConnectedEventArgs e);
        public delegate void OnConnectionStatusHandler(object sender, SftpConnectionStatusEventArgs e);
        public delegate void OnDirListHandler(object sender, SftpDirListEventArgs e);
        public delegate void OnDisconnectedHandler(object sender, SftpDisconnectedEventArgs e);
        public delegate void OnEndTransferHandler(object sender, SftpEndTransferEventArgs e);
        /// <summary>
        /// Also receives error args built inside other Fire methods' catch blocks, where only the
        /// code and description are set.
        /// </summary>
        public delegate void OnErrorHandler(object sender, SftpErrorEventArgs e);
        /// <summary>
        /// Handlers may change the packet. FireSSHCustomAuth copies it back to its caller after the
        /// handler returns.
        /// </summary>
        public delegate void OnSSHCustomAuthHandler(object sender, SftpSSHCustomAuthEventArgs e);
        /// <summary>
        /// The handler's response is copied back by FireSSHKeyboardInteractive, even if the handler
        /// threw.
        /// </summary>
        public delegate void OnSSHKeyboardInteractiveHandler(object sender, SftpSSHKeyboardInteractiveEventArgs e);
        /// <summary>
        /// Handlers set the Accept value. FireSSHServerAuthentication copies it back into the
        /// caller's one-element array.
        /// </summary>
        public delegate void OnSSHServerAuthenticationHandler(object sender, SftpSSHServerAuthenticationEventArgs e);
        public delegate void OnSSHStatusHandler(object sender, SftpSSHStatusEventArgs e);
        public delegate void OnStartTransferHandler(object sender, SftpStartTransferEventArgs e);
        /// <summary>
        /// Handlers may set the Cancel value. FireTransfer copies it back into the caller's
        /// one-element array.
        /// </summary>
        public delegate void OnTransferHandler(object sender, SftpTransferEventArgs e);

        #endregion
    }
}
