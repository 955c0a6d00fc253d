using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.IO;
using ibe160C;

namespace nsoftware.InEDI {
    /// <summary>The Ftp component is used to send and receive files through the FTP protocol.</summary>
    [DefaultEvent("OnTransfer")]
    [LicenseProvider(typeof(FtpExtraValues))]
    public class Ftp : System.ComponentModel.Component
        , Pu
        , JS
    {

        /// <summary>
        /// Every property and method forwards to this object, so it must be non-null after
        /// construction. The constructor swallows EdiEngineException failures during setup, which can leave it
        /// partly initialised.
        /// </summary>
        private FtpEngine obj;
        /// <summary>
        /// This is shared with obj and is the lock held while events are marshalled to the
        /// InvokeThrough control. Any code taking it while waiting on the UI thread can stall an
        /// event dispatch.
        /// </summary>
        private object syncObj;
        /// <summary>
        /// This is the key passed to LicenseManager.LockContext and UnlockContext. The same
        /// instance must be used for both calls, or the unlock does not release the lock.
        /// </summary>
        static readonly object licenseManagerLock = new object();
        private string rtk;
        private License lob;

        /// <summary>
        /// This is static and is only ever read here, so GetHttpContext falls through to
        /// GetHttpContextBase. That always returns null.
        /// </summary>
        private static object httpCtx = null;
        private static object GetHttpContextBase()
        {
            return null;
        }
        /// <summary>
        /// Any exception is turned into null, so callers only need a null check.
        /// </summary>
        private static object GetHttpContext()
        {
            try
            {
                if (httpCtx != null) return httpCtx ;
                return GetHttpContextBase();
            }
            catch { return null ;}
        }


        /// <summary>Creates a new instance of Ftp.</summary>
        public Ftp() : this(null, null) { }
        /// <summary>Creates a new instance of Ftp.</summary>
        public Ftp(string rtk) : this(null, rtk) { }
        /// <summary>Creates a new instance of Ftp.</summary>
        public Ftp(IContainer container) : this(container, null) { }

        /// <summary>
        /// This is set once a license path has succeeded. Every public method checks it first and
        /// calls n.s with the stored key on the first call where it is still false.
        /// </summary>
        bool rtk_pass = false;
        /// <summary>Creates a new instance of Ftp.</summary>
        public Ftp(IContainer container, string rtk) {

            // Registration with the container happens before the try block, so the component is
            // added even if later setup fails.
            if (container != null) container.Add(this);

            try {
                // The lock object must exist before FtpEngine is built, because FtpEngine receives it and shares
                // it with the event dispatch code.
                syncObj = new object();
                obj = new FtpEngine(this, syncObj);
                // These set the starting values behind the properties. Some of them match the
                // DefaultValue attributes: Passive true, Timeout 60 and TransferMode 0. Changing
                // one here without its attribute makes the designer serialise or reset the wrong
                // value.
                obj.@if("");
                obj.SetLocalFile("");
                obj.SetOverwrite(false);
                obj.SetPassive(true);
                obj.SetPassword("");
                obj.SetRemoteFile("");
                obj.SetRemoteHost("");
                obj.SetRemotePath("");
                // SSLStartMode starts as the value 3 cast to FtpSSLStartModes, while its attribute
                // declares sslNone.
                obj.SetSSLStartMode(0x3);
                obj.SetTimeout(60);
                obj.SetTransferMode(0);
                obj.SetUser("");
            } catch (EdiEngineException) {}


            // The license paths are tried in order, and the first one that applies wins. First
            // um.T(), then an explicit key, then an HTTP context at runtime, then the normal
            // LicenseManager check.
            if (um.T()) {
                rtk_pass = true;
            } else if (rtk != null) {
                this.rtk = rtk;
                // An explicitly supplied key is stored and registered straight away, so later
                // method calls skip their own n.s call.
                n.s(17, typeof(Ftp), rtk);
                rtk_pass = true;
            } else if (GetHttpContext() != null &&
          (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
                // LicenseManager.CurrentContext is process-wide. The swap is done under a lock on
                // typeof(LicenseManager) and restored in finally so other components never see the
                // temporary context.
                lock (typeof(LicenseManager)) {
                    LicenseContext oldCx = LicenseManager.CurrentContext;
                    try {
                        LicenseManager.CurrentContext = new f();
                        // The context is locked only around Validate, and it is unlocked before
                        // the old context is put back. This is required because CurrentContext
                        // cannot be set while it is locked.
                        LicenseManager.LockContext(licenseManagerLock);
                        // A failure on this path is caught and ignored, and no License is kept, so
                        // lob stays null.
                        LicenseManager.Validate(typeof(Ftp), this);
                    } catch (Exception e) {
                    } finally {
                        LicenseManager.UnlockContext(licenseManagerLock);
                        LicenseManager.CurrentContext = oldCx;
                    }
                }
            } else {
                // If validation fails here, the exception leaves the constructor. Only this path
                // stores a License object for MyDispose to release.
                lob = LicenseManager.Validate(typeof(Ftp), this);
            }
        }

        /// <summary>
        /// The License is released and cleared first, so a second Dispose does not dispose it
        /// twice. obj is not cleared, so obj.Dispose can run again on repeated Dispose calls.
        /// </summary>
        void MyDispose() {
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }
            if (obj != null) obj.Dispose();
        }

        /// <summary>Runtime license key (derived automatically from the development license).</summary>
        [ Description("Runtime license key (derived automatically from the development license).")
        , DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
        , Browsable(false)
        , Category("FTP")
        , DefaultValue("")
        ]
        public string RuntimeLicense {
            get {
                // If no key was given, one is read once through n.E. Any exception is ignored, and
                // the empty string is returned instead of null.
                if (rtk == null || rtk.Length <= 0) {
                    try {
                        int stat = 0;
                        rtk = n.E(17, typeof(Ftp), ref stat);
                    } catch (Exception e) { }
                }
                return rtk == null ? "" : rtk;
            }
            set {
                // A null or empty value leaves the current key unchanged. Only the literal "-"
                // clears it.
                if (value != null && value.Length > 0) rtk = value;
                if (value == "-") rtk = null;
            }
        }


        /// <summary>
        /// Clean up resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // MyDispose runs inside try so that base.Dispose, which removes the component from its
            // container, still runs if it throws.
            try {
                MyDispose();
            } finally {
                base.Dispose(disposing);
            }
        }

        /// <summary>Information about the component. Click to visit the product web page.</summary>
        [ Description("Information about the component. Click to visit the product web page.")
        , Editor(typeof(AboutFtpTypeEditor), typeof(System.Drawing.Design.UITypeEditor))
        , ParenthesizePropertyName(true)
        , DefaultValue("EDI Integrator 2016 - www.nsoftware.example")
        ]
        public string About {
            get {
                return "EDI Integrator 2016 [Build 7259]";
            }
            // The setter is empty so designers can write the property back without effect. The
            // getter always returns the fixed string.
            set {}
        }



        /// <summary>Fired to indicate changes in connection state.</summary>
        [ Description("Fired to indicate changes in connection state.") ]
        public event OnConnectionStatusHandler OnConnectionStatus;

        /// <summary>Fired when a directory entry is received.</summary>
        [ Description("Fired when a directory entry is received.") ]
        public event OnDirListHandler OnDirList;

        /// <summary>Fired when a file completes downloading/uploading.</summary>
        [ Description("Fired when a file completes downloading/uploading.") ]
        public event OnEndTransferHandler OnEndTransfer;

        /// <summary>Information about errors during data delivery.</summary>
        [ Description("Information about errors during data delivery.") ]
        public event OnErrorHandler OnError;

        /// <summary>Traces the commands sent to the server, and the respective replies.</summary>
        [ Description("Traces the commands sent to the server, and the respective replies.") ]
        public event OnPITrailHandler OnPITrail;

        /// <summary>Fired after the server presents its certificate to the client.</summary>
        [ Description("Fired after the server presents its certificate to the client.") ]
        public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

        /// <summary>Shows the progress of the secure connection.</summary>
        [ Description("Shows the progress of the secure connection.") ]
        public event OnSSLStatusHandler OnSSLStatus;

        /// <summary>Fired when a file starts downloading/uploading.</summary>
        [ Description("Fired when a file starts downloading/uploading.") ]
        public event OnStartTransferHandler OnStartTransfer;

        /// <summary>Fired during file download/upload.</summary>
        [ Description("Fired during file download/upload.") ]
        public event OnTransferHandler OnTransfer;

    
        /// <summary>
        /// This is read on every event. Setting it to a control marshals all handlers to that
        /// control's thread.
        /// </summary>
        Control invoker = null;


        /// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
        [ DefaultValue(null)
        , Description("If set to a valid Control, all event calls are synchronized through it.")
        , Browsable(true)
        ]
        public Control InvokeThrough {
            get { return invoker; }
            set { invoker = value; }
        }
	
		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
        [ Description("Gets or sets an object that can be used to synchronize access to this component.")
        , Browsable(false)
        , DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public object SyncRoot {
            // SyncRoot reads and writes go to obj. syncObj itself is not replaced, so the lock
            // used for event marshalling stays the same.
            get { return ((um) obj).GetSyncRoot(); }
            set { obj.SetSyncRoot(value); }
        }




	    /// <summary>
	    /// Each Fire method builds its event args only when a handler is attached, so no args are
	    /// allocated when no one listens.
	    /// </summary>
	    [ EditorBrowsable(EditorBrowsableState.Never) ]
        public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
        {
            if (OnConnectionStatus != null) {
                FtpConnectionStatusEventArgs e = new FtpConnectionStatusEventArgs();
                e.Charset = ((um) obj).GetCharset();
                e._ConnectionEvent = connectionEvent;
                e._StatusCode = statusCode;
                e._Description = description;

                try {
                    // Handlers are marshalled only when the control reports InvokeRequired. On the
                    // control's own thread they run directly, which avoids a BeginInvoke that
                    // would deadlock waiting for itself.
                    if (invoker != null && invoker.InvokeRequired) { 
                        lock (syncObj) {
                            // BeginInvoke is used rather than Invoke so this thread can keep
                            // polling with wx.J on syncObj every 10 ms until the UI thread
                            // finishes the handler.
                            IAsyncResult ar = invoker.BeginInvoke(OnConnectionStatus, new object[] { this, e });
                            while (!ar.IsCompleted) wx.J(syncObj, 10);
                            // EndInvoke rethrows any exception the handler raised on the UI
                            // thread, so the catch block below sees it just as in the direct call.
                            invoker.EndInvoke(ar);
                        }
                    } else {
                        OnConnectionStatus(this, e);
                    }
                } catch (Exception e1){
                    // A handler's exception is wrapped with code -1 and the prefix "External
                    // application error: ". For example, a handler throwing "disk full" is
                    // reported as "External application error: disk full".
                    EdiEngineException ipe = new EdiEngineException(e1, -1, "External application error: " + e1.Message);

                    // OnError is raised directly here, not through FireError and not through the
                    // invoker. It therefore runs on the current thread even when InvokeThrough is
                    // set.
                    if (OnError != null) {
                        FtpErrorEventArgs errorArgs = new FtpErrorEventArgs();
                        errorArgs._ErrorCode = ipe.U();
                        errorArgs._Description = ipe.w();

                        OnError(this, errorArgs);
                    }
                    // The wrapped error is passed on to obj after OnError has been told about it,
                    // so both the application and the engine see the handler failure.
                    obj.z(ipe);
                } 
            }
        }

	    [ EditorBrowsable(EditorBrowsableState.Never) ]
        public void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime)
        {
            if (OnDirList != null) {
                FtpDirListEventArgs e = new FtpDirListEventArgs();
                e.Charset = ((um) obj).GetCharset();
                e._DirEntry = dirEntry;
                e._FileName = fileName;
                e._IsDir = isDir;
                e._FileSize = fileSize;
                e._FileTime = fileTime;

                try {
                    if (invoker != null && invoker.InvokeRequired) { 
                        lock (syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnDirList, new object[] { this, e });
                            while (!ar.IsCompleted) wx.J(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else {
                        OnDirList(this, e);
                    }
                } catch (Exception e1){
                    EdiEngineException ipe = new EdiEngineException(e1, -1, "External application error: " + e1.Message);

                    if (OnError != null) {
                        FtpErrorEventArgs errorArgs = new FtpErrorEventArgs();
                        errorArgs._ErrorCode = ipe.U();
                        errorArgs._Description = ipe.w();

                        OnError(this, errorArgs);
                    }
                    obj.z(ipe);
                } 
            }
        }

	    [ EditorBrowsable(EditorBrowsableState.Never) ]
        public void FireEndTransfer(int direction)
        {
            // Direction is passed through as an int. Its meaning is decided by the caller.
            if (OnEndTransfer != null) {
                FtpEndTransferEventArgs e = new FtpEndTransferEventArgs();
                e.Charset = ((um) obj).GetCharset();
                e._Direction = direction;

                try {
                    if (invoker != null && invoker.InvokeRequired) { 
                        lock (syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnEndTransfer, new object[] { this, e });
                            while (!ar.IsCompleted) wx.J(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else {
                        OnEndTransfer(this, e);
                    }
                } catch (Exception e1){
                    EdiEngineException ipe = new EdiEngineException(e1, -1, "External application error: " + e1.Message);

                    if (OnError != null) {
                        FtpErrorEventArgs errorArgs = new FtpErrorEventArgs();
                        errorArgs._ErrorCode = ipe.U();
                        errorArgs._Description = ipe.w();

                        OnError(this, errorArgs);
                    }
                    obj.z(ipe);
                } 
            }
        }

	    [ EditorBrowsable(EditorBrowsableState.Never) ]
        public void FireError(int errorCode, string description)
        {
            // When an OnError handler itself throws, OnError is not raised again, which avoids
            // endless recursion. The error only goes to obj.z.
            if (OnError != null) {
                FtpErrorEventArgs e = new FtpErrorEventArgs();
                e.Charset = ((um) obj).GetCharset();
                e._ErrorCode = errorCode;
                e._Description = description;

                try {
                    if (invoker != null && invoker.InvokeRequired) { 
                        lock (syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnError, new object[] { this, e });
                            while (!ar.IsCompleted) wx.J(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else {
                        OnError(this, e);
                    }
                } catch (Exception e1){
                    EdiEngineException ipe = new EdiEngineException(e1, -1, "External application error: " + e1.Message);
                    obj.z(ipe);
                } 
            }
        }

	    [ EditorBrowsable(EditorBrowsableState.Never) ]
        public void FirePITrail(int direction, string message)
        {
            if (OnPITrail != null) {
                FtpPITrailEventArgs e = new FtpPITrailEventArgs();
                e.Charset = ((um) obj).GetCharset();
                e._Direction = direction;
                e._Message = message;

                try {
                    if (invoker != null && invoker.InvokeRequired) { 
                        lock (syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnPITrail, new object[] { this, e });
                            while (!ar.IsCompleted) wx.J(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else {
                        OnPITrail(this, e);
                    }
                } catch (Exception e1){
                    EdiEngineException ipe = new EdiEngineException(e1, -1, "External application error: " + e1.Message);

                    if (OnError != null) {
                        FtpErrorEventArgs errorArgs = new FtpErrorEventArgs();
                        errorArgs._ErrorCode = ipe.U();
                        errorArgs._Description = ipe.w();

                        OnError(this, errorArgs);
                    }
                    obj.z(ipe);
                } 
            }
        }

	    [ EditorBrowsable(EditorBrowsableState.Never) ]
        public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
        {
            if (OnSSLServerAuthentication != null) {
                FtpSSLServerAuthenticationEventArgs e = new FtpSSLServerAuthenticationEventArgs();
                e.Charset = ((um) obj).GetCharset();
                e._CertEncodedB = certEncoded;
                e._CertSubject = certSubject;
                e._CertIssuer = certIssuer;
                e._Status = status;
                // The handler sees the caller's current decision as the starting value and may
                // change it.
                e._Accept = accept[0];

                try {
                    if (invoker != null && invoker.InvokeRequired) { 
                        lock (syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnSSLServerAuthentication, new object[] { this, e });
                            while (!ar.IsCompleted) wx.J(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else {
                        OnSSLServerAuthentication(this, e);
                    }
                } catch (Exception e1){
                    EdiEngineException ipe = new EdiEngineException(e1, -1, "External application error: " + e1.Message);

                    if (OnError != null) {
                        FtpErrorEventArgs errorArgs = new FtpErrorEventArgs();
                        errorArgs._ErrorCode = ipe.U();
                        errorArgs._Description = ipe.w();

                        OnError(this, errorArgs);
                    }
                    obj.z(ipe);
                } 
                // The decision is copied back even when the handler threw. Whatever e._Accept held
                // at that point is returned.
                accept[0] = e._Accept;
            }
        }

	    [ EditorBrowsable(EditorBrowsableState.Never) ]
        public void FireSSLStatus(string message)
        {
            if (OnSSLStatus != null) {
                FtpSSLStatusEventArgs e = new FtpSSLStatusEventArgs();
                e.Charset = ((um) obj).GetCharset();
                e._Message = message;

                try {
                    if (invoker != null && invoker.InvokeRequired) { 
                        lock (syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnSSLStatus, new object[] { this, e });
                            while (!ar.IsCompleted) wx.J(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else {
                        OnSSLStatus(this, e);
                    }
                } catch (Exception e1){
                    EdiEngineException ipe = new EdiEngineException(e1, -1, "External application error: " + e1.Message);

                    if (OnError != null) {
                        FtpErrorEventArgs errorArgs = new FtpErrorEventArgs();
                        errorArgs._ErrorCode = ipe.U();
                        errorArgs._Description = ipe.w();

                        OnError(this, errorArgs);
                    }
                    obj.z(ipe);
                } 
            }
        }

	    [ EditorBrowsable(EditorBrowsableState.Never) ]
        public void FireStartTransfer(int direction)
        {
            if (OnStartTransfer != null) {
                FtpStartTransferEventArgs e = new FtpStartTransferEventArgs();
                e.Charset = ((um) obj).GetCharset();
                e._Direction = direction;

                try {
                    if (invoker != null && invoker.InvokeRequired) { 
                        lock (syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnStartTransfer, new object[] { this, e });
                            while (!ar.IsCompleted) wx.J(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else {
                        OnStartTransfer(this, e);
                    }
                } catch (Exception e1){
                    EdiEngineException ipe = new EdiEngineException(e1, -1, "External application error: " + e1.Message);

                    if (OnError != null) {
                        FtpErrorEventArgs errorArgs = new FtpErrorEventArgs();
                        errorArgs._ErrorCode = ipe.U();
                        errorArgs._Description = ipe.w();

                        OnError(this, errorArgs);
                    }
                    obj.z(ipe);
                } 
            }
        }

	    [ EditorBrowsable(EditorBrowsableState.Never) ]
        public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
        {
            if (OnTransfer != null) {
                FtpTransferEventArgs e = new FtpTransferEventArgs();
                e.Charset = ((um) obj).GetCharset();
                e._Direction = direction;
                e._BytesTransferred = bytesTransferred;
                e._PercentDone = percentDone;
                e._TextB = text;

                try {
                    if (invoker != null && invoker.InvokeRequired) { 
                        lock (syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnTransfer, new object[] { this, e });
                            while (!ar.IsCompleted) wx.J(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else {
                        OnTransfer(this, e);
                    }
                } catch (Exception e1){
                    EdiEngineException ipe = new EdiEngineException(e1, -1, "External application error: " + e1.Message);

                    if (OnError != null) {
                        FtpErrorEventArgs errorArgs = new FtpErrorEventArgs();
                        errorArgs._ErrorCode = ipe.U();
                        errorArgs._Description = ipe.w();

                        OnError(this, errorArgs);
                    }
                    obj.z(ipe);
                } 
            }
        }


        /// <summary>Collection of entries resulting in the last directory listing.</summary>
        [ Description("Collection of entries resulting in the last directory listing.")
        , Browsable(false)
        , DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
        , Category("FTP")
        ]
        public DirEntryList DirList {
            get { 
                try {
                    // A new DirEntryList is built on every read, so callers should keep the result
                    // in a variable instead of reading the property repeatedly in a loop.
                    DirEntryList col = new DirEntryList(obj.GetDirList(), true);
                    return col;
                } catch (EdiEngineException ipe) {
                    throw new InEDIException(ipe);
                }
            }
        }


        /// <summary>A set of properties related to firewall access.</summary>
        [ Description("A set of properties related to firewall access.")
        , DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
        , Browsable(true)
        , Category("FTP")
        ]
        public Firewall Firewall {
            get { 
                try {
                    // obj.oo() is called twice, once for the null check and once for the wrapper.
                    // Each read returns a new Firewall object, so changes to an earlier instance
                    // are not reliable unless it is assigned back.
                    return ((TcpClientEngineBase) obj).oo()==null ? null : new Firewall( ((TcpClientEngineBase) obj).oo() );
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
            set {
                try {
                    // Assigning null passes null through, and a non-null value is unwrapped before
                    // it is stored.
                    obj.Bx(value == null ? null : value.Unwrap());
                    
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
        }

        /// <summary>
        /// The designer serialises Firewall only when one is set. The getter is called here, so a
        /// EdiEngineException failure surfaces as InEDIFtpException during serialisation.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeFirewall()
        {
            return (this.Firewall != null);
        }

        /// <summary>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>
        [ Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")
        , DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
        , Browsable(true)
        , Category("FTP")
        , Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))
        ]
        public Certificate SSLAcceptServerCert {
            get { 
                try {
                    // This returns a new Certificate wrapper on each read, or null when none is
                    // set.
                    return obj.vm()==null ? null : new Certificate( obj.vm() );
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
            set {
                try {
                    obj.Tm(value == null ? null : value.Unwrap());
                    
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLAcceptServerCert()
        {
            return (this.SSLAcceptServerCert != null);
        }

        /// <summary>The certificate to be used during SSL negotiation.</summary>
        [ Description("The certificate to be used during SSL negotiation.")
        , DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
        , Browsable(true)
        , Category("FTP")
        , Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))
        ]
        public Certificate SSLCert {
            get { 
                try {
                    return obj.cW()==null ? null : new Certificate( obj.cW() );
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
            set {
                try {
                    obj.cR(value == null ? null : value.Unwrap());
                    
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLCert()
        {
            return (this.SSLCert != null);
        }

        /// <summary>The server certificate for the last established connection.</summary>
        [ Description("The server certificate for the last established connection.")
        , DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
        , ReadOnly(true)
        , Browsable(true)
        , Category("FTP")
        ]
        public Certificate SSLServerCert {
            get { 
                try {
                    return obj.vQ()==null ? null : new Certificate( obj.vQ() );
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
        }

        /// <summary>
        /// This always returns false, because the server certificate comes from the last connection
        /// and must not be written into designer code.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLServerCert()
        {
            return false;
        }


        /// <summary>The user account to login with.</summary>
        [ Description("The user account to login with.")
        , DefaultValue("")
        , Browsable(true)
        , Category("FTP")
        ]
        public string Account {
            get { 
                try {
                    return obj.GetAccount();
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
            set {
                try {
                    obj.@if(value);
                    
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
        }

        /// <summary>Used to send additional commands directly to the server.</summary>
        [ Description("Used to send additional commands directly to the server.")
        , DefaultValue("")
        , Browsable(false)
        , DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        , Category("FTP")
        ]
        public string Command {
            get { 
                try {
                    // Command is write-only in effect: reads always return an empty string, and
                    // the value is sent through obj.@in on assignment.
                    return "";
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
            set {
                try {
                    obj.@in(value);
                    
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
        }

        /// <summary>Shows whether the component is connected.</summary>
        [ Description("Shows whether the component is connected.")
        , DefaultValue(false)
        , Browsable(false)
        , DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        , Category("FTP")
        ]
        public bool Connected {
            get { 
                try {
                    return obj.of();
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
            // Writing this property calls obj.@is, so setting Connected can act as a connect or
            // disconnect request, not only a flag change.
            set {
                try {
                    obj.@is(value);
                    
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
        }

        /// <summary>Returns True if the file specified by RemoteFile exists on the remote server.</summary>
        [ Description("Returns True if the file specified by RemoteFile exists on the remote server.")
        , DefaultValue(false)
        , ReadOnly(true)
        , Browsable(false)
        , DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        , Category("FTP")
        ]
        public bool FileExists {
            get { 
                try {
                    return obj.GetFileExists();
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
        }

        /// <summary>The size of the file pointed to by RemoteFile .</summary>
        [ Description("The size of the file pointed to by RemoteFile .")
        , DefaultValue(0L)
        , ReadOnly(true)
        , Browsable(false)
        , DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        , Category("FTP")
        ]
        public long FileSize {
            get { 
                try {
                    return obj.GetFileSize();
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
        }

        /// <summary>The last modification time of the file pointed to by RemoteFile .</summary>
        [ Description("The last modification time of the file pointed to by RemoteFile .")
        , DefaultValue("")
        , ReadOnly(true)
        , Browsable(false)
        , DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        , Category("FTP")
        ]
        public string FileTime {
            get { 
                try {
                    return obj.GetFileTime();
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
        }

        /// <summary>The current status of the component.</summary>
        [ Description("The current status of the component.")
        , DefaultValue(true)
        , ReadOnly(true)
        , Browsable(true)
        , DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        , Category("FTP")
        ]
        public bool Idle {
            get { 
                try {
                    return obj.IsIdle();
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
        }

        /// <summary>The last reply from the server.</summary>
        [ Description("The last reply from the server.")
        , DefaultValue("")
        , ReadOnly(true)
        , Browsable(true)
        , DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        , Category("FTP")
        ]
        public string LastReply {
            get { 
                try {
                    return obj.GetLastReply();
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
        }

        /// <summary>The path to a local file for download/upload.  If the file exists, it is overwritten.</summary>
        [ Description("The path to a local file for download/upload.  If the file exists, it is overwritten.")
        , DefaultValue("")
        , Browsable(true)
        , Category("FTP")
        ]
        public string LocalFile {
            get { 
                try {
                    return obj.GetLocalFile();
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
            set {
                try {
                    obj.SetLocalFile(value);
                    
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
        }

        /// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
        [ Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")
        , DefaultValue("")
        , Browsable(true)
        , DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        , Category("FTP")
        ]
        public string LocalHost {
            get { 
                try {
                    return obj.GetLocalHost();
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
            set {
                try {
                    obj.SetLocalHost(value);
                    
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
        }

        /// <summary>Indicates whether or not the component should overwrite files during transfer.</summary>
        [ Description("Indicates whether or not the component should overwrite files during transfer.")
        , DefaultValue(false)
        , Browsable(true)
        , Category("FTP")
        ]
        public bool Overwrite {
            get { 
                try {
                    return obj.GetOverwrite();
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
            set {
                try {
                    obj.SetOverwrite(value);
                    
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
        }

        /// <summary>Controls whether to direct the server into passive mode.  Recommended if behind a firewall.</summary>
        [ Description("Controls whether to direct the server into passive mode.  Recommended if behind a firewall.")
        , DefaultValue(true)
        , Browsable(true)
        , Category("FTP")
        ]
        public bool Passive {
            get { 
                try {
                    return obj.IsPassive();
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
            set {
                try {
                    obj.SetPassive(value);
                    
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
        }

        /// <summary>The password to log in.</summary>
        [ Description("The password to log in.")
        , DefaultValue("")
        , Browsable(true)
        , Category("FTP")
        ]
        public string Password {
            get { 
                try {
                    return obj.GetPassword();
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
            set {
                try {
                    obj.SetPassword(value);
                    
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
        }

        /// <summary>The name of the remote file for uploading, downloading, etc.</summary>
        [ Description("The name of the remote file for uploading, downloading, etc.")
        , DefaultValue("")
        , Browsable(true)
        , Category("FTP")
        ]
        public string RemoteFile {
            get { 
                try {
                    return obj.GetRemoteFile();
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
            set {
                try {
                    obj.SetRemoteFile(value);
                    
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
        }

        /// <summary>The domain name or IP address of the FTP server.</summary>
        [ Description("The domain name or IP address of the FTP server.")
        , DefaultValue("")
        , Browsable(true)
        , Category("FTP")
        ]
        public string RemoteHost {
            get { 
                try {
                    return ((TcpClientEngineBase) obj).GetRemoteHost();
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
            set {
                try {
                    obj.SetRemoteHost(value);
                    
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
        }

        /// <summary>The current path in the FTP server.</summary>
        [ Description("The current path in the FTP server.")
        , DefaultValue("")
        , Browsable(true)
        , Category("FTP")
        ]
        public string RemotePath {
            get { 
                try {
                    return obj.GetRemotePath();
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
            set {
                try {
                    obj.SetRemotePath(value);
                    
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
        }

        /// <summary>The port for the FTP service (default is 21).</summary>
        [ Description("The port for the FTP service (default is 21).")
        , DefaultValue(21)
        , Browsable(false)
        , DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        , Category("FTP")
        ]
        public int RemotePort {
            get { 
                try {
                    return obj.GetRemotePort();
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
            set {
                try {
                    obj.SetRemotePort(value);
                    
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
        }

        /// <summary>Whether TLS/SSL is enabled.</summary>
        [ Description("Whether TLS/SSL is enabled.")
        , DefaultValue(false)
        , Browsable(false)
        , DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        , Category("FTP")
        ]
        public bool SSLEnabled {
            get { 
                try {
                    return obj.GetSSLEnabled();
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
            set {
                try {
                    obj.SetSSLEnabled(value);
                    
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
        }

        /// <summary>Determines how the component starts the SSL negotiation.</summary>
        [ Description("Determines how the component starts the SSL negotiation.")
        , DefaultValue(FtpSSLStartModes.sslNone)
        , Browsable(true)
        , Category("FTP")
        ]
        public FtpSSLStartModes SSLStartMode {
            get { 
                try {
                    // The int from obj is cast without checking, so a value outside
                    // FtpSSLStartModes comes back as an undefined enum value.
                    return (FtpSSLStartModes) obj.GetSSLStartMode();
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
            set {
                try {
                    obj.SetSSLStartMode((int) value);
                    
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
        }

        /// <summary>The byte index in RemoteFile and LocalFile from which to start the transmission.</summary>
        [ Description("The byte index in RemoteFile and LocalFile from which to start the transmission.")
        , DefaultValue("0")
        , Browsable(false)
        , DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        , Category("FTP")
        ]
        public string StartByte {
            // The offset is a string, with "0" as the default, not a number. Parsing and range
            // checks are left to obj.
            get { 
                try {
                    return obj.GetStartByte();
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
            set {
                try {
                    obj.SetStartByte(value);
                    
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
        }

        /// <summary>A timeout for the component.</summary>
        [ Description("A timeout for the component.")
        , DefaultValue(60)
        , Browsable(true)
        , Category("FTP")
        ]
        public int Timeout {
            get { 
                try {
                    return obj.GetTimeout();
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
            set {
                try {
                    obj.SetTimeout(value);
                    
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
        }

        /// <summary>The transfer mode (ASCII or Binary).  If the value is 0 (default), the initial server mode will be used.</summary>
        [ Description("The transfer mode (ASCII or Binary).  If the value is 0 (default), the initial server mode will be used.")
        , DefaultValue(FtpTransferModes.tmDefault)
        , Browsable(true)
        , Category("FTP")
        ]
        public FtpTransferModes TransferMode {
            get { 
                try {
                    // This is cast like SSLStartMode. 0 stands for tmDefault, which keeps the
                    // server's initial mode.
                    return (FtpTransferModes) obj.GetTransferMode();
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
            set {
                try {
                    obj.SetTransferMode((int) value);
                    
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
        }

        /// <summary>The user identifier to use for login.</summary>
        [ Description("The user identifier to use for login.")
        , DefaultValue("")
        , Browsable(true)
        , Category("FTP")
        ]
        public string User {
            get { 
                try {
                    return obj.GetUser();
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
            set {
                try {
                    obj.SetUser(value);
                    
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
        }



        /// <summary>Cancels any in-progress classes.</summary>
        public void Abort()
        {
            // This check repeats in every public method, so the first call made after construction
            // without a license path registers the stored key. rtk may be null here.
            if (!rtk_pass) {
                n.s(17, typeof(Ftp), rtk);
                rtk_pass = true;
            }
            try {
                obj.Abort();
            } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
        }

        /// <summary>Uploads LocalFile , appending to RemoteFile at the server.</summary>
        public void Append()
        {
            if (!rtk_pass) {
                n.s(17, typeof(Ftp), rtk);
                rtk_pass = true;
            }
            try {
                obj.Append();
            } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
        }

        /// <summary>Queries or sets underlying properties of the control.</summary>
        public string Config(string configurationString)
        {
			if (!rtk_pass) {
                n.s(17, typeof(Ftp), rtk);
                rtk_pass = true;
            }
            // "NodeID" is answered locally by J.m() and never reaches obj. Every other string is
            // passed through unchanged.
            if (configurationString == "NodeID") {
                return J.m();
            }
            else {
                try {
                    return ((um) obj).Config(configurationString);
                } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
            }
        }

        /// <summary>Deletes the specified file.</summary>
        public void DeleteFile(string fileName)
        {
            if (!rtk_pass) {
                n.s(17, typeof(Ftp), rtk);
                rtk_pass = true;
            }
            try {
                obj.DeleteFile(fileName);
            } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
        }

        /// <summary>Processes events from the internal message queue.</summary>
        public void DoEvents()
        {
            if (!rtk_pass) {
                n.s(17, typeof(Ftp), rtk);
                rtk_pass = true;
            }
            try {
                obj.DoEvents();
            } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
        }

        /// <summary>Downloads RemoteFile to LocalFile, overwriting if LocalFile already exists.</summary>
        /// <remarks>
        /// If <i>RemoteFile</i> exists and <i>LocalFile</i> is specified, the file will be downloaded to <i>LocalFile</i> and the <see cref="OnEndTransfer"/> event will fire.
        /// </remarks>
        ///
        /// <remarks>
        /// If the custom method <see cref="SetDownloadStream"/> has been called and <i>RemoteFile</i> exists, <see cref="Download"/> will transfer the data to the stream.
        ///                         
        /// Note that when you call <see cref="SetDownloadStream"/>, you must supply a writable stream, and the component sets the Position of the stream to be the end of the stream before data is transferred.
        ///                         
        /// Data will be transferred into the stream without clearing any content of the stream first.
        /// </remarks>
        public void Download()
        {
            if (!rtk_pass) {
                n.s(17, typeof(Ftp), rtk);
                rtk_pass = true;
            }
            try {
                obj.Download();
            } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
        }

        /// <summary>Sends current status message to server.</summary>
        public void Interrupt()
        {
            if (!rtk_pass) {
                n.s(17, typeof(Ftp), rtk);
                rtk_pass = true;
            }
            try {
                obj.cI();
            } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
        }

        /// <summary>Returns a listing of filenames of the <i>RemotePath</i>.</summary>
        public void ListDirectory()
        {
            if (!rtk_pass) {
                n.s(17, typeof(Ftp), rtk);
                rtk_pass = true;
            }
            try {
                obj.ListDirectory();
            } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
        }

        /// <summary>Returns a directory listing.</summary>
        public void ListDirectoryLong()
        {
            if (!rtk_pass) {
                n.s(17, typeof(Ftp), rtk);
                rtk_pass = true;
            }
            try {
                obj.ListDirectoryLong();
            } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
        }

        /// <summary>Logs the user off.</summary>
        public void Logoff()
        {
            if (!rtk_pass) {
                n.s(17, typeof(Ftp), rtk);
                rtk_pass = true;
            }
            try {
                obj.Logoff();
            } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
        }

        /// <summary>Logs the user into the specified host.</summary>
        public void Logon()
        {
            if (!rtk_pass) {
                n.s(17, typeof(Ftp), rtk);
                rtk_pass = true;
            }
            try {
                obj.Logon();
            } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
        }

        /// <summary>Creates a new directory.</summary>
        public void MakeDirectory(string newDir)
        {
            if (!rtk_pass) {
                n.s(17, typeof(Ftp), rtk);
                rtk_pass = true;
            }
            try {
                obj.MakeDirectory(newDir);
            } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
        }

        /// <summary>Removes a directory.</summary>
        public void RemoveDirectory(string dirName)
        {
            if (!rtk_pass) {
                n.s(17, typeof(Ftp), rtk);
                rtk_pass = true;
            }
            try {
                obj.RemoveDirectory(dirName);
            } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
        }

        /// <summary>Renames a remote file.</summary>
        public void RenameFile(string newName)
        {
            if (!rtk_pass) {
                n.s(17, typeof(Ftp), rtk);
                rtk_pass = true;
            }
            try {
                obj.RenameFile(newName);
            } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
        }

        /// <summary>Resets state and configuration properties.</summary>
        public void Reset()
        {
            if (!rtk_pass) {
                n.s(17, typeof(Ftp), rtk);
                rtk_pass = true;
            }
            try {
                obj.ca();
            } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
        }

        /// <summary>Sets an existing Stream object (downloadStream) as where to store the downloaded data.</summary>
        /// <remarks>
        /// If <i>RemoteFile</i> exists and <see cref="SetDownloadStream"/> is called, <see cref="Download"/> will transfer the data to the stream.
        ///                         
        /// Note that when you call <see cref="SetDownloadStream"/>, you must supply a writable stream, and the component sets the Position of the stream to be the end of the stream before data is transferred.
        ///                         
        /// Data will be transferred into the stream without clearing any content of the stream first.
        /// </remarks>
        public void SetDownloadStream(Stream downloadStream)
        {
            if (!rtk_pass) {
                n.s(17, typeof(Ftp), rtk);
                rtk_pass = true;
            }
            try {
                // The stream is cast to EngineStream before the call. A Stream that is not a EngineStream throws
                // InvalidCastException, which is not one of the EdiEngineException errors converted to
                // InEDIFtpException. Per the remarks, the stream must be writable and data is
                // appended at its end.
                obj.SetDownloadStream((EngineStream) downloadStream);
                
            } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
        }

        /// <summary>Sets an existing Stream (uploadStream) for upload.</summary>
        /// <remarks>
        /// If <i>LocalFile</i> does not exist but the custom method <see cref="SetUploadStream"/> was previously called, <see cref="Upload"/> will use the stream as the source for data to upload.
        ///                         
        /// Note that when you call <see cref="SetUploadStream"/>, you must supply a readable stream, and the component sets the Position of the stream to be the beginning of the stream before data is transferred.
        /// </remarks>
        public void SetUploadStream(Stream uploadStream)
        {
            if (!rtk_pass) {
                n.s(17, typeof(Ftp), rtk);
                rtk_pass = true;
            }
            try {
                // The same cast applies here. Per the remarks, the stream must be readable, is
                // rewound to the start, and is used only when LocalFile does not exist.
                obj.SetUploadStream((EngineStream) uploadStream);
                
            } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
        }

        /// <summary>Uploads LocalFile , storing it as a unique file at the server.</summary>
        public void StoreUnique()
        {
            if (!rtk_pass) {
                n.s(17, typeof(Ftp), rtk);
                rtk_pass = true;
            }
            try {
                obj.StoreUnique();
            } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
        }

        /// <summary>Uploads LocalFile to RemoteFile, overwriting if RemoteFile already exists</summary>
        /// <remarks>
        /// If <i>LocalFile</i> exists, the file will be uploaded to <i>RemoteFile</i> and the <see cref="OnEndTransfer"/> event will fire.
        /// </remarks>
        public void Upload()
        {
            if (!rtk_pass) {
                n.s(17, typeof(Ftp), rtk);
                rtk_pass = true;
            }
            try {
                // Per the remarks, LocalFile takes precedence over an upload stream set earlier,
                // and an existing RemoteFile is overwritten.
                obj.Upload();
            } catch(EdiEngineException ipe) {throw new InEDIFtpException(ipe);}
        }

        /// <summary>The client has received information about a directory entry.</summary>
        /// <param name="DirEntry">The directory entry.</param>
        /// <param name="FileName">The file name.</param>
        /// <param name="IsDir">Whether this is a directory.</param>
        /// <param name="FileSize">The file size.</param>
        /// <param name="FileTime">The file time.</param>
        public delegate void OnDirListHandler(object sender, FtpDirListEventArgs e);

        /// <summary>Fired when a file completes downloading/uploading.</summary>
        /// <param name="Direction">The transfer direction.</param>
        public delegate void OnEndTransferHandler(object sender, FtpEndTransferEventArgs e);

        /// <summary>Information about errors during data delivery.</summary>
        /// <param name="ErrorCode">An error code sent by the FTP server.</param>
        /// <param name="Description">Text description of the error.</param>
        public delegate void OnErrorHandler(object sender, FtpErrorEventArgs e);

        /// <summary>This event is fired every time the client sends a command and receives a reply from the server.</summary>
        /// <param name="Direction">0 (client), 1 (server).</param>
        /// <param name="Message">Response from the server.</param>
        public delegate void OnPITrailHandler(object sender, FtpPITrailEventArgs e);

        /// <summary>Fired after the server presents its certificate to the client.</summary>
        /// <param name="CertEncoded">The server's certificate.</param>
        /// <param name="CertSubject">The subject of the server's certificate.</param>
        /// <param name="CertIssuer">The issuer of the server's certificate.</param>
        /// <param name="Status">The validity of the server's certificate, as determined by the client's certificate validation procedure.</param>
        /// <param name="Accept">Indicates whether server certificate is to be accepted.</param>
        public delegate void OnSSLServerAuthenticationHandler(object sender, FtpSSLServerAuthenticationEventArgs e);

        /// <summary>Shows the progress of the secure connection.</summary>
        /// <param name="Message">Additional message.</param>
        public delegate void OnSSLStatusHandler(object sender, FtpSSLStatusEventArgs e);

        /// <summary>Fired when a file starts downloading/uploading.</summary>
        /// <param name="Direction">The transfer direction.</param>
        public delegate void OnStartTransferHandler(object sender, FtpStartTransferEventArgs e);

        /// <summary>Fired while a document transfers (delivers or receives).</summary>
        /// <param name="Direction">The transfer direction.</param>
        /// <param name="BytesTransferred">The number of bytes transferred.</param>
        /// <param name="PercentDone">The percent of the transmission completed. (-1 if unknown)</param>
        /// <param name="Text">Text passed as part of the transfer.</param>
        public delegate void OnTransferHandler(object sender, FtpTransferEventArgs e);

        /// <summary>The client has changed state.</summary>
        /// <param name="ConnectionEvent">The event previously in progress.</param>
        /// <param name="StatusCode">The numeric code describing the connection status.</param>
        /// <param name="Description">Text description of the status code.</param>
        public delegate void OnConnectionStatusHandler(object sender, FtpConnectionStatusEventArgs e);

    }


}
