/*
 * Wraps an ibe160C.As3ReceiverEngine in a designer-friendly Component. The wrapper forwards
 * FTP-style operations (logon, directory listing, file deletion) and AS3 request handling
 * (reading, parsing, processing, creating receipts, sending responses) to that engine. The
 * constructor builds the engine around a shared lock object, applies default settings and runs a
 * license check. Properties and methods forward to the engine and rethrow its EdiEngineException
 * as InEDI exceptions. The public Fire methods build event-argument objects and raise the matching
 * events, optionally marshalled onto a Control's thread. Disposal releases the license object and
 * then the engine before the base Component cleanup.
 */
using System;
using System.Web;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using ibe160C;

namespace nsoftware.InEDI {
    /// <summary>
    /// LicenseManager.Validate consults the As3receiverExtraValues provider named here for this
    /// type. DefaultEvent makes OnTransfer the event a designer selects first for this component.
    /// </summary>
    [LicenseProviderAttribute(typeof(As3receiverExtraValues))]
    [DefaultEventAttribute("OnTransfer")]
    public class As3receiver : System.ComponentModel.Component, ibe160C.IuP, ibe160C.JS {
        
        /// <summary>
        /// This field is static, so every instance shares it. GetHttpContext returns it when it is
        /// non-null and otherwise falls back to GetHttpContextBase, which returns null in this
        /// class.
        /// </summary>
        private static object httpCtx = null;
        private static object GetHttpContextBase() {
            return null;
        }
        /// <summary>
        /// This method returns a context object or null. Any exception raised while getting it is
        /// swallowed and becomes null, so the constructor's license branch treats a failure the
        /// same as having no context.
        /// </summary>
        private static object GetHttpContext(){
           try{
             return httpCtx != null ? httpCtx : GetHttpContextBase();
           }
           catch{
            return null;
           }
        }

        // any license providers must lock on this
        private static readonly object licenseManagerLock = new object();

        /// <summary>
        /// The three shorter constructors chain to the two-argument one and pass null for whichever
        /// of container and runtime key they lack. A null key sends licensing down the
        /// LicenseManager path unless the um.T check passes first.
        /// </summary>
        public As3receiver() : this(null, null) { }
        public As3receiver(string rtk) : this(null, rtk) { }
        public As3receiver(System.ComponentModel.IContainer container) : this(container, null) { }
        /// <summary>
        /// Construction runs in this order: register with the container, build the engine, apply
        /// defaults, then choose one of three license branches. Only the last branch can leave
        /// rtk_pass false.
        /// </summary>
        public As3receiver(System.ComponentModel.IContainer container, string rtk) {
            
            // Registration happens before the engine is built, so the container already holds this
            // component if a later step in this constructor throws.
            if (container != null) {
                container.Add(this);
            }

            // Failures of type EdiEngineException while applying defaults are swallowed, so the constructor always
            // completes. Any defaults after the failing one are then left unset.
            try {
                // syncObj is created before the engine because the same object is handed to the
                // engine. Every Fire method also locks it while waiting on the InvokeThrough
                // control.
                syncObj = new object();
                // The engine receives this component and the lock object. Every property and
                // method below forwards to this obj field.
                obj = new ibe160C.As3ReceiverEngine(this, syncObj);
                //set defaults:
                obj.SetAS3VersionOutgoing("1.0");
                obj.SetLogDirectory("");
                obj.SetMDNTo("");
                obj.SetPassive(true);
                obj.SetPassword("");
                obj.SetRemoteHost("");
                obj.SetRemotePath("");
                // The request starts as an empty byte array rather than null.
                obj.SetRequestB(new byte[0]);
                obj.SetRequestHeadersString("");
                // This default goes through the int overload, the same one the SSLStartMode setter
                // reaches with (int)value.
                obj.SetSSLStartMode(3);
                obj.SetTimeout(60);
                obj.SetUser("");
            }
            catch (ibe160C.EdiEngineException) { }

            //verify licensing
            if (ibe160C.um.T()) {
                // When the um.T check passes, no key is recorded and rtk_pass is set at once, so
                // no method of this instance ever calls n.s.
                rtk_pass = true;
            }
            else if (rtk != null) {
                // A key passed to the constructor is stored, so RuntimeLicense returns it without
                // consulting n.E.
                this.rtk = rtk;
                // n.s runs here with the supplied key. It sits outside any try block, so if it
                // throws, the exception leaves the constructor.
                n.s(94,typeof(As3receiver),rtk);
                // Setting rtk_pass here lets every method skip its own n.s call.
                rtk_pass = true;
            }            
            else {
                // check for runtime license key
                if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
                    // workaround for .NET Framework bug in ASP context with Validate/HasLicense results in redundant license file reads
                    lock (typeof(System.ComponentModel.LicenseManager)) {
                        // This path runs only when GetHttpContext returns a non-null value and
                        // LicenseManager reports runtime usage. The current context is saved so
                        // the finally block can restore it.
                        System.ComponentModel.LicenseContext currentContext = System.ComponentModel.LicenseManager.CurrentContext;
                        try {
                            // The context is swapped for an ibe160C.f instance before locking,
                            // because CurrentContext cannot be assigned while the context is
                            // locked.
                            System.ComponentModel.LicenseManager.CurrentContext = new ibe160C.f();
                            // LockContext with licenseManagerLock stops other code from replacing
                            // CurrentContext while Validate runs. Only UnlockContext with the same
                            // object releases the lock.
                            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                            // The returned License is discarded and any exception, including a
                            // LicenseException, is swallowed. In this branch lob stays null and
                            // rtk_pass stays false, so each method calls n.s on first use.
                            System.ComponentModel.LicenseManager.Validate(typeof(As3receiver), this);
                        } catch(System.Exception) { }
                        finally {
                            // Unlocking must come before restoring the saved context, because
                            // assigning CurrentContext while it is locked throws
                            // InvalidOperationException.
                            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
                            // Restoring the saved context means other components validated later
                            // in the same process see their usual context again, not the ibe160C.f
                            // one.
                            System.ComponentModel.LicenseManager.CurrentContext = currentContext;
                        }
                    }
                }
                else {
                    // Outside the web runtime case, Validate throws LicenseException when no valid
                    // license is found, so construction fails. On success the returned License is
                    // kept in lob for MyDispose. rtk_pass is left false here, so methods still
                    // call n.s once.
                    lob = System.ComponentModel.LicenseManager.Validate(typeof(As3receiver), this);
                }
            }
        }
        
        
        /// <summary>
        /// This flag stays false until a constructor branch or a method's first n.s call sets it.
        /// No code resets it to false.
        /// </summary>
        private bool rtk_pass = false;
        /// <summary>
        /// MyDispose disposes the license first and nulls it, so a later call skips it. It then
        /// disposes the engine when one exists. obj stays null when the engine constructor throws
        /// an EdiEngineException, which the constructor swallows.
        /// </summary>
        private void MyDispose() {
            if(lob != null) {
                lob.Dispose();
                lob = null;
            }
            if(obj != null) obj.Dispose();
        }
        /// <summary>
        /// Every member forwards to this engine. Charset, sync root and Config are reached by
        /// casting it to ibe160C.um.
        /// </summary>
        ibe160C.As3ReceiverEngine obj;
        /// <summary>
        /// This is the shared lock. The engine receives it at construction, and each Fire method
        /// holds it for the whole time a marshalled event call is pending.
        /// </summary>
        object syncObj;

        /// <summary>
        /// The runtime key comes from the constructor, the RuntimeLicense setter, or lazily from
        /// n.E in the getter. Null or empty means it is not yet known.
        /// </summary>
        string rtk;
        /// <summary>
        /// Reading RuntimeLicense fills the key on demand. Writing it stores any non-empty value,
        /// and the exact string "-" clears it.
        /// </summary>
        [BrowsableAttribute(false)]
        [CategoryAttribute("AS3Receiver")]
        [DefaultValueAttribute("")]
        [DescriptionAttribute("Runtime license key (derived automatically from the development license).")]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
        public string RuntimeLicense {
            get {
                
                // n.E is called only while the key is missing or empty. Once a non-empty key is
                // stored, the getter returns it without calling n.E again.
                if (this.rtk == null || this.rtk.Length <= 0) {
                    try {
                       int _dummy_ = 0;
                       // _dummy_ is a local passed by ref whose value is never read afterwards. If
                       // n.E throws, the exception is swallowed and rtk keeps its previous value.
                       this.rtk = n.E(94, typeof(As3receiver), ref _dummy_);
                    }
                    catch(System.Exception) {
                        
                    }
                }
                // The getter never returns null; a missing key reads as an empty string.
                return this.rtk == null ? "" : this.rtk;
            }
            set {
                // Null and empty values are ignored here and leave the current key in place.
                if (value != null && value.Length > 0) this.rtk = value;
                // Example: setting "-" first stores "-" on the line above because its length is 1,
                // then this line replaces it with null, so the next read calls n.E again. Setting
                // "" or null changes nothing.
                if (value == "-") this.rtk = null;
            }
        }
        /// <summary>
        /// This holds the License object from LicenseManager.Validate. Only the non-web constructor
        /// branch sets it, and MyDispose releases it.
        /// </summary>
        System.ComponentModel.License lob;
        /// <summary>
        /// The disposing flag is not checked, so MyDispose runs for both Dispose(true) and
        /// Dispose(false).
        /// </summary>
        protected override void Dispose(bool disposing) {
            try { 
                MyDispose();
            }
            finally {
                // base.Dispose sits in finally, so the Component cleanup still runs when MyDispose
                // throws.
                base.Dispose(disposing);
            }		
        }
        

        #region Event code
        /// <summary>
        /// Each event has its own delegate taking the sender and a matching As3receiver event-args
        /// type. The Fire methods pass these delegates to Control.BeginInvoke when they marshal.
        /// </summary>
        public delegate void OnConnectionStatusHandler(object sender, As3receiverConnectionStatusEventArgs e);

        public delegate void OnDirListHandler(object sender, As3receiverDirListEventArgs e);

        public delegate void OnEndTransferHandler(object sender, As3receiverEndTransferEventArgs e);

        public delegate void OnErrorHandler(object sender, As3receiverErrorEventArgs e);

        public delegate void OnLogHandler(object sender, As3receiverLogEventArgs e);

        public delegate void OnPITrailHandler(object sender, As3receiverPITrailEventArgs e);

        public delegate void OnSSLServerAuthenticationHandler(object sender, As3receiverSSLServerAuthenticationEventArgs e);

        public delegate void OnSSLStatusHandler(object sender, As3receiverSSLStatusEventArgs e);

        public delegate void OnSignerCertInfoHandler(object sender, As3receiverSignerCertInfoEventArgs e);

        public delegate void OnStartTransferHandler(object sender, As3receiverStartTransferEventArgs e);

        public delegate void OnTransferHandler(object sender, As3receiverTransferEventArgs e);

        
        /// <summary>
        /// The getter always returns the same fixed text, and the setter discards any value
        /// assigned, so the property cannot be changed.
        /// </summary>
        [DefaultValue("EDI Integrator 2016 - www.componentvendor.example")]
        [DescriptionAttribute("Information about the component. Click to visit the product web page.")]
        [EditorAttribute(typeof(AboutAs3receiverTypeEditor),typeof(System.Drawing.Design.UITypeEditor))]
        [ParenthesizePropertyName(true)]
        public string About { get { return "EDI Integrator 2016 [Build 7259]"; } set { } }
        
        /// <summary>
        /// Each event is raised only from its matching Fire method below. That method returns at
        /// once when the event has no handlers.
        /// </summary>
        [DescriptionAttribute("Fired to indicate changes in connection state.")]
        public event OnConnectionStatusHandler OnConnectionStatus;

        [DescriptionAttribute("Fired when a directory entry is received.")]
        public event OnDirListHandler OnDirList;

        [DescriptionAttribute("Fired when a file completes downloading/uploading.")]
        public event OnEndTransferHandler OnEndTransfer;

        [DescriptionAttribute("Information about errors during data delivery.")]
        public event OnErrorHandler OnError;

        [DescriptionAttribute("Fires with log information during processing.")]
        public event OnLogHandler OnLog;

        [DescriptionAttribute("Traces the commands sent to the server, and the respective replies.")]
        public event OnPITrailHandler OnPITrail;

        [DescriptionAttribute("Fired during verification of the signed message.")]
        public event OnSignerCertInfoHandler OnSignerCertInfo;

        [DescriptionAttribute("Fired after the server presents its certificate to the client.")]
        public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

        [DescriptionAttribute("Shows the progress of the secure connection.")]
        public event OnSSLStatusHandler OnSSLStatus;

        [DescriptionAttribute("Fired when a file starts downloading/uploading.")]
        public event OnStartTransferHandler OnStartTransfer;

        [DescriptionAttribute("Fired during file download/upload.")]
        public event OnTransferHandler OnTransfer;

        /// <summary>
        /// Null by default, which means handlers run on whichever thread calls the Fire method.
        /// </summary>
        Control invoker = null;

        /// <summary>
        /// Both accessors go through the engine cast to ibe160C.um. The getter returns GetSyncRoot,
        /// and the setter passes the value to P, so this wrapper keeps no copy of the root.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [DescriptionAttribute("Gets or sets an object that can be used to synchronize access to this component.")]
        public object SyncRoot {
            get {
                return ((ibe160C.um)obj).GetSyncRoot();
            }
            set {
                ((ibe160C.um)obj).P(value);
            }
        }
        
        /// <summary>
        /// The control is stored without checks. A control whose handle is not yet created reports
        /// InvokeRequired as false, so events then run directly on the calling thread.
        /// </summary>
        [DefaultValue(null)]
        [Browsable(true)]
        [DescriptionAttribute("If set to a valid Control, all event calls are synchronized through it.")]
        public Control InvokeThrough {
            get {
                return invoker;
            }
            set {
                invoker = value;
            }
        }
        
        /// <summary>
        /// This method fixes the pattern that every Fire method follows. It returns if no handler
        /// is attached, builds the event args with the engine's charset, and calls the handler
        /// either directly or through InvokeThrough. Any handler exception is wrapped, reported to
        /// OnError, and then passed to obj.z.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
            // Returning before the arguments are built means no event object is created and
            // GetCharset is not called when nobody listens.
            if (OnConnectionStatus == null) return;
            As3receiverConnectionStatusEventArgs e = new As3receiverConnectionStatusEventArgs();
            // The charset is read from the engine at the moment of firing, so a change to it
            // affects only later events.
            e.Charset = ((ibe160C.um)obj).GetCharset();
            e._ConnectionEvent = connectionEvent;   
            e._StatusCode = statusCode;   
            e._Description = description;   
            try {
                // Marshalling happens only when a control is set and the current thread does not
                // own its handle. Otherwise the handler runs synchronously on this thread.
                if (invoker != null && invoker.InvokeRequired) {
                    // syncObj is held for the whole marshalled call, so other Fire calls, and any
                    // engine code locking the same object, wait until the UI thread finishes the
                    // handler.
                    lock (syncObj) {
                        IAsyncResult ar = invoker.BeginInvoke(OnConnectionStatus, new object[] { this, e});
                        // The loop repeats until the UI thread completes the call, passing syncObj
                        // and 10 to wx.J on each pass.
                        while (!ar.IsCompleted) {
                            wx.J(syncObj, 10);
                        }
                        // EndInvoke rethrows any exception the handler raised on the UI thread, so
                        // those failures reach the catch below just like failures of a direct
                        // call.
                        invoker.EndInvoke(ar);
                    }
                }
                else OnConnectionStatus(this, e);
            }
            catch (System.Exception ex) {
			    // A handler exception is wrapped with code -1, the original exception, and its
			    // message prefixed by "External application error: ".
			    EdiEngineException ipex = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
			    // OnError is invoked directly here, never marshalled through InvokeThrough, and an
			    // exception thrown by it is not caught in this method.
			    if (OnError != null) {
				    As3receiverErrorEventArgs errorev = new As3receiverErrorEventArgs();
				    errorev._ErrorCode = ipex.U();
				    errorev._Description = ipex.w();
				    OnError(this, errorev);
			    }
                // The wrapped exception reaches obj.z only after OnError has seen it, so the error
                // event comes first and the engine second.
                obj.z(ipex);
            }
        }

        /// <summary>
        /// This method follows the FireConnectionStatus pattern. The event carries one directory
        /// entry: the raw entry text, the file name, a directory flag, the size and the time
        /// string, all passed through unchanged.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime) {
            if (OnDirList == null) return;
            As3receiverDirListEventArgs e = new As3receiverDirListEventArgs();
            e.Charset = ((ibe160C.um)obj).GetCharset();
            e._DirEntry = dirEntry;   
            e._FileName = fileName;   
            e._IsDir = isDir;   
            e._FileSize = fileSize;   
            e._FileTime = fileTime;   
            try {
                if (invoker != null && invoker.InvokeRequired) {
                    lock (syncObj) {
                        IAsyncResult ar = invoker.BeginInvoke(OnDirList, new object[] { this, e});
                        while (!ar.IsCompleted) {
                            wx.J(syncObj, 10);
                        }
                        invoker.EndInvoke(ar);
                    }
                }
                else OnDirList(this, e);
            }
            catch (System.Exception ex) {
			    EdiEngineException ipex = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
			    if (OnError != null) {
				    As3receiverErrorEventArgs errorev = new As3receiverErrorEventArgs();
				    errorev._ErrorCode = ipex.U();
				    errorev._Description = ipex.w();
				    OnError(this, errorev);
			    }
                obj.z(ipex);
            }
        }

        /// <summary>
        /// This method follows the FireConnectionStatus pattern, and the event carries only the
        /// transfer direction.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireEndTransfer(int direction) {
            if (OnEndTransfer == null) return;
            As3receiverEndTransferEventArgs e = new As3receiverEndTransferEventArgs();
            e.Charset = ((ibe160C.um)obj).GetCharset();
            e._Direction = direction;   
            try {
                if (invoker != null && invoker.InvokeRequired) {
                    lock (syncObj) {
                        IAsyncResult ar = invoker.BeginInvoke(OnEndTransfer, new object[] { this, e});
                        while (!ar.IsCompleted) {
                            wx.J(syncObj, 10);
                        }
                        invoker.EndInvoke(ar);
                    }
                }
                else OnEndTransfer(this, e);
            }
            catch (System.Exception ex) {
			    EdiEngineException ipex = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
			    if (OnError != null) {
				    As3receiverErrorEventArgs errorev = new As3receiverErrorEventArgs();
				    errorev._ErrorCode = ipex.U();
				    errorev._Description = ipex.w();
				    OnError(this, errorev);
			    }
                obj.z(ipex);
            }
        }

        /// <summary>
        /// This method follows the same pattern, except that its catch does not raise OnError
        /// again. The failing handler is OnError itself, so the wrapped exception goes straight to
        /// obj.z.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            if (OnError == null) return;
            As3receiverErrorEventArgs e = new As3receiverErrorEventArgs();
            e.Charset = ((ibe160C.um)obj).GetCharset();
            e._ErrorCode = errorCode;   
            e._Description = description;   
            try {
                if (invoker != null && invoker.InvokeRequired) {
                    lock (syncObj) {
                        IAsyncResult ar = invoker.BeginInvoke(OnError, new object[] { this, e});
                        while (!ar.IsCompleted) {
                            wx.J(syncObj, 10);
                        }
                        invoker.EndInvoke(ar);
                    }
                }
                else OnError(this, e);
            }
            catch (System.Exception ex) {
			    EdiEngineException ipex = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
                obj.z(ipex);
            }
        }

        /// <summary>
        /// This method follows the same pattern. The byte array is assigned to the event args here
        /// without a copy.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireLog(string logType, byte[] logMessage) {
            if (OnLog == null) return;
            As3receiverLogEventArgs e = new As3receiverLogEventArgs();
            e.Charset = ((ibe160C.um)obj).GetCharset();
            e._LogType = logType;   
            e._LogMessageB = logMessage;   
            try {
                if (invoker != null && invoker.InvokeRequired) {
                    lock (syncObj) {
                        IAsyncResult ar = invoker.BeginInvoke(OnLog, new object[] { this, e});
                        while (!ar.IsCompleted) {
                            wx.J(syncObj, 10);
                        }
                        invoker.EndInvoke(ar);
                    }
                }
                else OnLog(this, e);
            }
            catch (System.Exception ex) {
			    EdiEngineException ipex = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
			    if (OnError != null) {
				    As3receiverErrorEventArgs errorev = new As3receiverErrorEventArgs();
				    errorev._ErrorCode = ipex.U();
				    errorev._Description = ipex.w();
				    OnError(this, errorev);
			    }
                obj.z(ipex);
            }
        }

        /// <summary>
        /// This method follows the same pattern, carrying the direction code and the trail message
        /// text unchanged.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FirePITrail(int direction, string message) {
            if (OnPITrail == null) return;
            As3receiverPITrailEventArgs e = new As3receiverPITrailEventArgs();
            e.Charset = ((ibe160C.um)obj).GetCharset();
            e._Direction = direction;   
            e._Message = message;   
            try {
                if (invoker != null && invoker.InvokeRequired) {
                    lock (syncObj) {
                        IAsyncResult ar = invoker.BeginInvoke(OnPITrail, new object[] { this, e});
                        while (!ar.IsCompleted) {
                            wx.J(syncObj, 10);
                        }
                        invoker.EndInvoke(ar);
                    }
                }
                else OnPITrail(this, e);
            }
            catch (System.Exception ex) {
			    EdiEngineException ipex = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
			    if (OnError != null) {
				    As3receiverErrorEventArgs errorev = new As3receiverErrorEventArgs();
				    errorev._ErrorCode = ipex.U();
				    errorev._Description = ipex.w();
				    OnError(this, errorev);
			    }
                obj.z(ipex);
            }
        }

        /// <summary>
        /// This method follows the same pattern, carrying the signer certificate's issuer and
        /// serial number as strings.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSignerCertInfo(string issuer, string serialNumber) {
            if (OnSignerCertInfo == null) return;
            As3receiverSignerCertInfoEventArgs e = new As3receiverSignerCertInfoEventArgs();
            e.Charset = ((ibe160C.um)obj).GetCharset();
            e._Issuer = issuer;   
            e._SerialNumber = serialNumber;   
            try {
                if (invoker != null && invoker.InvokeRequired) {
                    lock (syncObj) {
                        IAsyncResult ar = invoker.BeginInvoke(OnSignerCertInfo, new object[] { this, e});
                        while (!ar.IsCompleted) {
                            wx.J(syncObj, 10);
                        }
                        invoker.EndInvoke(ar);
                    }
                }
                else OnSignerCertInfo(this, e);
            }
            catch (System.Exception ex) {
			    EdiEngineException ipex = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
			    if (OnError != null) {
				    As3receiverErrorEventArgs errorev = new As3receiverErrorEventArgs();
				    errorev._ErrorCode = ipex.U();
				    errorev._Description = ipex.w();
				    OnError(this, errorev);
			    }
                obj.z(ipex);
            }
        }

        /// <summary>
        /// The accept array works as an in/out flag. Element 0 seeds e._Accept and, after the call,
        /// receives the handler's final choice. The array must hold at least one element, or
        /// indexing throws before any handler runs.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
            // With no handler attached, accept[0] is left exactly as the caller passed it.
            if (OnSSLServerAuthentication == null) return;
            As3receiverSSLServerAuthenticationEventArgs e = new As3receiverSSLServerAuthenticationEventArgs();
            e.Charset = ((ibe160C.um)obj).GetCharset();
            e._CertEncodedB = certEncoded;   
            e._CertSubject = certSubject;   
            e._CertIssuer = certIssuer;   
            e._Status = status;   
            e._Accept = accept[0];   
            try {
                if (invoker != null && invoker.InvokeRequired) {
                    lock (syncObj) {
                        IAsyncResult ar = invoker.BeginInvoke(OnSSLServerAuthentication, new object[] { this, e});
                        while (!ar.IsCompleted) {
                            wx.J(syncObj, 10);
                        }
                        invoker.EndInvoke(ar);
                    }
                }
                else OnSSLServerAuthentication(this, e);
            }
            catch (System.Exception ex) {
			    EdiEngineException ipex = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
			    if (OnError != null) {
				    As3receiverErrorEventArgs errorev = new As3receiverErrorEventArgs();
				    errorev._ErrorCode = ipex.U();
				    errorev._Description = ipex.w();
				    OnError(this, errorev);
			    }
                obj.z(ipex);
            }
                // The value is written back even when the handler threw, so any change to Accept
                // the handler made before throwing still takes effect.
                accept[0] = e._Accept;
        }

        /// <summary>
        /// This method follows the same pattern, carrying one progress message for the secure
        /// connection.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLStatus(string message) {
            if (OnSSLStatus == null) return;
            As3receiverSSLStatusEventArgs e = new As3receiverSSLStatusEventArgs();
            e.Charset = ((ibe160C.um)obj).GetCharset();
            e._Message = message;   
            try {
                if (invoker != null && invoker.InvokeRequired) {
                    lock (syncObj) {
                        IAsyncResult ar = invoker.BeginInvoke(OnSSLStatus, new object[] { this, e});
                        while (!ar.IsCompleted) {
                            wx.J(syncObj, 10);
                        }
                        invoker.EndInvoke(ar);
                    }
                }
                else OnSSLStatus(this, e);
            }
            catch (System.Exception ex) {
			    EdiEngineException ipex = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
			    if (OnError != null) {
				    As3receiverErrorEventArgs errorev = new As3receiverErrorEventArgs();
				    errorev._ErrorCode = ipex.U();
				    errorev._Description = ipex.w();
				    OnError(this, errorev);
			    }
                obj.z(ipex);
            }
        }

        /// <summary>
        /// This method follows the same pattern, carrying only the direction, like FireEndTransfer.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireStartTransfer(int direction) {
            if (OnStartTransfer == null) return;
            As3receiverStartTransferEventArgs e = new As3receiverStartTransferEventArgs();
            e.Charset = ((ibe160C.um)obj).GetCharset();
            e._Direction = direction;   
            try {
                if (invoker != null && invoker.InvokeRequired) {
                    lock (syncObj) {
                        IAsyncResult ar = invoker.BeginInvoke(OnStartTransfer, new object[] { this, e});
                        while (!ar.IsCompleted) {
                            wx.J(syncObj, 10);
                        }
                        invoker.EndInvoke(ar);
                    }
                }
                else OnStartTransfer(this, e);
            }
            catch (System.Exception ex) {
			    EdiEngineException ipex = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
			    if (OnError != null) {
				    As3receiverErrorEventArgs errorev = new As3receiverErrorEventArgs();
				    errorev._ErrorCode = ipex.U();
				    errorev._Description = ipex.w();
				    OnError(this, errorev);
			    }
                obj.z(ipex);
            }
        }

        /// <summary>
        /// This method follows the same pattern. bytesTransferred and percentDone are passed on as
        /// given with no range check, and the text bytes are assigned without a copy.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
            if (OnTransfer == null) return;
            As3receiverTransferEventArgs e = new As3receiverTransferEventArgs();
            e.Charset = ((ibe160C.um)obj).GetCharset();
            e._Direction = direction;   
            e._BytesTransferred = bytesTransferred;   
            e._PercentDone = percentDone;   
            e._TextB = text;   
            try {
                if (invoker != null && invoker.InvokeRequired) {
                    lock (syncObj) {
                        IAsyncResult ar = invoker.BeginInvoke(OnTransfer, new object[] { this, e});
                        while (!ar.IsCompleted) {
                            wx.J(syncObj, 10);
                        }
                        invoker.EndInvoke(ar);
                    }
                }
                else OnTransfer(this, e);
            }
            catch (System.Exception ex) {
			    EdiEngineException ipex = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
			    if (OnError != null) {
				    As3receiverErrorEventArgs errorev = new As3receiverErrorEventArgs();
				    errorev._ErrorCode = ipex.U();
				    errorev._Description = ipex.w();
				    OnError(this, errorev);
			    }
                obj.z(ipex);
            }
        }

        #endregion
        
        #region Properties


        /// <summary>
        /// Each read wraps the engine's current list in a new EDIAttachmentList. Engine failures
        /// come out as InEDIException here, not the InEDIAs3receiverException used by most members.
        /// The property has no setter.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DescriptionAttribute("Collection of files attached to the current message.")]
        [CategoryAttribute("AS3Receiver")]
        [BrowsableAttribute(false)]
        public EDIAttachmentList Attachments {
            get {
              try {
                return new EDIAttachmentList(obj.GetAttachments(), true);
              }
              catch (ibe160C.EdiEngineException e) {
                throw new InEDIException(e);
              }
            }
            
        }
        

        /// <summary>
        /// The getter wraps the engine's CertificateObject in a new Certificate on each read, so
        /// two reads return distinct wrapper objects. The setter stores value.Unwrap(), and null
        /// clears the engine's certificate.
        /// </summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DescriptionAttribute("The decryption and receipt signing certificate.")]
        [CategoryAttribute("AS3Receiver")]
        [EditorAttribute(typeof(CertificateUITypeEditor),typeof(System.Drawing.Design.UITypeEditor))]
        public Certificate Certificate {
            get {
                try {
                    ibe160C.CertificateObject val = (ibe160C.CertificateObject) obj.GetCertificate();
                    return val == null ? null : new Certificate(val);
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
            set {
                try {
                    obj.SetCertificate((ibe160C.CertificateObject)(value == null ? null : value.Unwrap()));
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
        }

        /// <summary>
        /// This is the designer serialization hook: the certificate is written to designer code
        /// only while one is set. Each call builds a wrapper through the getter.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeCertificate() {
            return this.Certificate == null ? false : true;
        }
        

        /// <summary>
        /// This is a read-only wrapper over the engine's EDI data. It returns null when the engine
        /// reports none, and it creates a new EDIData object on each read.
        /// </summary>
        [BrowsableAttribute(true)]
        [ReadOnlyAttribute(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DescriptionAttribute("The EDI data sent in Request .")]
        [CategoryAttribute("AS3Receiver")]
        public EDIData EDIData {
            get {
                try {
                    ibe160C.Ivx val = (ibe160C.Ivx) obj.GetEDIData();
                    return val == null ? null : new EDIData(val);
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
        }

        /// <summary>
        /// This always returns false, so the designer never writes this read-only value.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeEDIData() {
            return false;
        }
        

        /// <summary>
        /// Firewall settings are wrapped and unwrapped the same way as Certificate. A null value
        /// clears them in the engine.
        /// </summary>
        [BrowsableAttribute(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DescriptionAttribute("A set of properties related to firewall access.")]
        [CategoryAttribute("AS3Receiver")]
        public Firewall Firewall {
            get {
                try {
                    ibe160C.FirewallSettings val = (ibe160C.FirewallSettings) obj.GetFirewall();
                    return val == null ? null : new Firewall(val);
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
            set {
                try {
                    obj.SetFirewall((ibe160C.FirewallSettings)(value == null ? null : value.Unwrap()));
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
        }

        /// <summary>
        /// The firewall settings are serialized only while the engine returns a non-null object.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeFirewall() {
            return this.Firewall == null ? false : true;
        }
        

        /// <summary>
        /// The receipt is wrapped on read and unwrapped on write, like the certificate properties.
        /// Assigning null clears it in the engine.
        /// </summary>
        [BrowsableAttribute(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DescriptionAttribute("The MDN-based receipt generated by the component.")]
        [CategoryAttribute("AS3Receiver")]
        public MDNReceipt MDNReceipt {
            get {
                try {
                    ibe160C.Ilx val = (ibe160C.Ilx) obj.GetMDNReceipt();
                    return val == null ? null : new MDNReceipt(val);
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
            set {
                try {
                    obj.SetMDNReceipt((ibe160C.Ilx)(value == null ? null : value.Unwrap()));
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
        }

        /// <summary>
        /// The receipt is serialized only while one is present.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeMDNReceipt() {
            return this.MDNReceipt == null ? false : true;
        }
        

        /// <summary>
        /// Each read builds a new HeaderList over the engine's headers, passing false where
        /// Attachments passes true. Engine failures surface as InEDIException.
        /// </summary>
        [BrowsableAttribute(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DescriptionAttribute("The headers in the AS3 request.")]
        [CategoryAttribute("AS3Receiver")]
        public HeaderList RequestHeaders {
            get {
              try {
                return new HeaderList(obj.GetRequestHeaders(), false);
              }
              catch (ibe160C.EdiEngineException e) {
                throw new InEDIException(e);
              }
            }
            
        }
        

        /// <summary>
        /// This property is hidden from both the property grid and designer serialization. Its
        /// value is stored and wrapped like Certificate.
        /// </summary>
        [BrowsableAttribute(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DescriptionAttribute("Your trading partner's certificate.")]
        [CategoryAttribute("AS3Receiver")]
        [EditorAttribute(typeof(CertificateUITypeEditor),typeof(System.Drawing.Design.UITypeEditor))]
        public Certificate SignerCert {
            get {
                try {
                    ibe160C.CertificateObject val = (ibe160C.CertificateObject) obj.GetSignerCert();
                    return val == null ? null : new Certificate(val);
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
            set {
                try {
                    obj.SetSignerCert((ibe160C.CertificateObject)(value == null ? null : value.Unwrap()));
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
        }

        /// <summary>
        /// This hook exists but has no effect on designer output, because the property's
        /// serialization visibility is Hidden.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSignerCert() {
            return this.SignerCert == null ? false : true;
        }
        

        /// <summary>
        /// A certificate set here is handed to the engine through Unwrap. Null clears it.
        /// </summary>
        [BrowsableAttribute(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DescriptionAttribute("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
        [CategoryAttribute("AS3Receiver")]
        [EditorAttribute(typeof(CertificateUITypeEditor),typeof(System.Drawing.Design.UITypeEditor))]
        public Certificate SSLAcceptServerCert {
            get {
                try {
                    ibe160C.CertificateObject val = (ibe160C.CertificateObject) obj.GetSSLAcceptServerCert();
                    return val == null ? null : new Certificate(val);
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
            set {
                try {
                    obj.SetSSLAcceptServerCert((ibe160C.CertificateObject)(value == null ? null : value.Unwrap()));
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
        }

        /// <summary>
        /// This certificate is serialized only while one is set.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLAcceptServerCert() {
            return this.SSLAcceptServerCert == null ? false : true;
        }
        

        /// <summary>
        /// The SSL certificate is wrapped on read and unwrapped on write. Null clears it in the
        /// engine.
        /// </summary>
        [BrowsableAttribute(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DescriptionAttribute("The certificate to be used during SSL negotiation.")]
        [CategoryAttribute("AS3Receiver")]
        [EditorAttribute(typeof(CertificateUITypeEditor),typeof(System.Drawing.Design.UITypeEditor))]
        public Certificate SSLCert {
            get {
                try {
                    ibe160C.CertificateObject val = (ibe160C.CertificateObject) ((ibe160C.As2ReceiverEngine)this.obj).GetSSLCert();
                    return val == null ? null : new Certificate(val);
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
            set {
                try {
                    obj.SetSSLCert((ibe160C.CertificateObject)(value == null ? null : value.Unwrap()));
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
        }

        /// <summary>
        /// This certificate is serialized only while one is set.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLCert() {
            return this.SSLCert == null ? false : true;
        }
        

        /// <summary>
        /// This is a read-only view of the certificate from the last connection. It is null before
        /// any connection has been made.
        /// </summary>
        [BrowsableAttribute(true)]
        [ReadOnlyAttribute(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DescriptionAttribute("The server certificate for the last established connection.")]
        [CategoryAttribute("AS3Receiver")]
        public Certificate SSLServerCert {
            get {
                try {
                    ibe160C.CertificateObject val = (ibe160C.CertificateObject) obj.GetSSLServerCert();
                    return val == null ? null : new Certificate(val);
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
        }

        /// <summary>
        /// This always returns false, so the server certificate is never written by the designer.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLServerCert() {
            return false;
        }
        

        /// <summary>
        /// This is a read-only value taken from the engine; the ReadOnly attribute is the only
        /// thing the property grid enforces.
        /// </summary>
        [BrowsableAttribute(true)]
        [ReadOnlyAttribute(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValueAttribute("")]
        [DescriptionAttribute("The identity of the sending system.")]
        [CategoryAttribute("AS3Receiver")]
        public string AS3From {
            get {
                try {
                    return obj.GetAS3From();
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
        }
        

        /// <summary>
        /// This is read-only and comes straight from the engine, like AS3From.
        /// </summary>
        [BrowsableAttribute(true)]
        [ReadOnlyAttribute(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValueAttribute("")]
        [DescriptionAttribute("The identity of the receiving system.")]
        [CategoryAttribute("AS3Receiver")]
        public string AS3To {
            get {
                try {
                    return obj.GetAS3To();
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
        }
        

        /// <summary>
        /// This is the incoming counterpart of AS3VersionOutgoing. It is read-only and unaffected
        /// by the constructor's "1.0" default for the outgoing value.
        /// </summary>
        [BrowsableAttribute(true)]
        [ReadOnlyAttribute(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValueAttribute("1.0")]
        [DescriptionAttribute("The version of AS3 being used.")]
        [CategoryAttribute("AS3Receiver")]
        public string AS3VersionIncoming {
            get {
                try {
                    return obj.GetAS3VersionIncoming();
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
        }
        

        /// <summary>
        /// The constructor sets this to "1.0", matching its DefaultValue. Any string is passed to
        /// the engine without checks here.
        /// </summary>
        [BrowsableAttribute(true)]
        [DefaultValueAttribute("1.0")]
        [DescriptionAttribute("The version of AS3 being used.")]
        [CategoryAttribute("AS3Receiver")]
        public string AS3VersionOutgoing {
            get {
                try {
                    return obj.GetAS3VersionOutgoing();
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
            set {
                try {
                    obj.SetAS3VersionOutgoing(value);
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
        }
        

        /// <summary>
        /// The engine's int is cast to the enum with no range check, so a value with no named
        /// member comes through as a bare number.
        /// </summary>
        [BrowsableAttribute(true)]
        [ReadOnlyAttribute(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(As3receiverCompressionFormats.cfNone)]
        [DescriptionAttribute("The compression format used on the incoming message.")]
        [CategoryAttribute("AS3Receiver")]
        public As3receiverCompressionFormats CompressionFormat {
            get {
                try {
                    return (As3receiverCompressionFormats)((ibe160C.As2ReceiverEngine)obj).GetCompressionFormat();
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
        }
        

        /// <summary>
        /// Both accessors go to the engine. The setter passes the requested state on, and any
        /// failure rethrows as InEDIAs3receiverException.
        /// </summary>
        [BrowsableAttribute(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(false)]
        [DescriptionAttribute("Shows whether the component is connected.")]
        [CategoryAttribute("AS3Receiver")]
        public bool Connected {
            get {
                try {
                    return obj.IsConnected();
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
            set {
                try {
                    obj.SetConnected(value);
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
        }
        

        /// <summary>
        /// The getter returns an empty string without asking the engine. Only the setter reaches
        /// it, passing the command string unchanged.
        /// </summary>
        [BrowsableAttribute(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue("")]
        [DescriptionAttribute("An FTP command to be sent directly to the FTP server.")]
        [CategoryAttribute("AS3Receiver")]
        public string FTPCommand {
            get {
                try {
                    return "";
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
            set {
                try {
                    obj.SetFTPCommand(value);
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
        }
        

        /// <summary>
        /// This is read-only, taken from the engine on each read.
        /// </summary>
        [BrowsableAttribute(true)]
        [ReadOnlyAttribute(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue("")]
        [DescriptionAttribute("The last reply from the FTP server.")]
        [CategoryAttribute("AS3Receiver")]
        public string FTPLastReply {
            get {
                try {
                    return obj.GetFTPLastReply();
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
        }
        

        /// <summary>
        /// The host string is passed to the engine unchanged. The constructor applies no default
        /// for it, so its starting value comes from the engine.
        /// </summary>
        [BrowsableAttribute(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue("")]
        [DescriptionAttribute("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
        [CategoryAttribute("AS3Receiver")]
        public string LocalHost {
            get {
                try {
                    return obj.GetLocalHost();
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
            set {
                try {
                    obj.SetLocalHost(value);
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
        }
        

        /// <summary>
        /// This starts as an empty string, set in the constructor.
        /// </summary>
        [BrowsableAttribute(true)]
        [DefaultValue("")]
        [DescriptionAttribute("The path to a directory for logging.")]
        [CategoryAttribute("AS3Receiver")]
        public string LogDirectory {
            get {
                try {
                    return obj.GetLogDirectory();
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
            set {
                try {
                    obj.SetLogDirectory(value);
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
        }
        

        /// <summary>
        /// This is read-only and comes from the engine.
        /// </summary>
        [BrowsableAttribute(true)]
        [ReadOnlyAttribute(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue("")]
        [DescriptionAttribute("The log file written.")]
        [CategoryAttribute("AS3Receiver")]
        public string LogFile {
            get {
                try {
                    return obj.GetLogFile();
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
        }
        

        /// <summary>
        /// This starts as an empty string, set in the constructor. Values are passed to the engine
        /// unchanged.
        /// </summary>
        [BrowsableAttribute(true)]
        [DefaultValue("")]
        [DescriptionAttribute("The URL for the Message Disposition Notification (MDN).")]
        [CategoryAttribute("AS3Receiver")]
        public string MDNTo {
            get {
                try {
                    return obj.GetMDNTo();
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
            set {
                try {
                    obj.SetMDNTo(value);
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
        }
        

        /// <summary>
        /// This is read-only, taken from the engine on each read.
        /// </summary>
        [BrowsableAttribute(true)]
        [ReadOnlyAttribute(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue("")]
        [DescriptionAttribute("The message ID of the incoming message.")]
        [CategoryAttribute("AS3Receiver")]
        public string MessageId {
            get {
                try {
                    return obj.GetMessageId();
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
        }
        

        /// <summary>
        /// This starts as true, set in the constructor to match its DefaultValue.
        /// </summary>
        [BrowsableAttribute(true)]
        [DefaultValue(true)]
        [DescriptionAttribute("Controls whether to direct the server into passive mode.  Recommended if behind a firewall.")]
        [CategoryAttribute("AS3Receiver")]
        public bool Passive {
            get {
                try {
                    return obj.IsPassive();
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
            set {
                try {
                    obj.SetPassive(value);
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
        }
        

        /// <summary>
        /// The value is stored in the engine. The getter returns whatever the engine holds,
        /// starting from the constructor's empty string.
        /// </summary>
        [BrowsableAttribute(true)]
        [DefaultValue("")]
        [DescriptionAttribute("The password to log in.")]
        [CategoryAttribute("AS3Receiver")]
        public string Password {
            get {
                try {
                    return obj.GetPassword();
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
            set {
                try {
                    obj.SetPassword(value);
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
        }
        

        /// <summary>
        /// This starts as an empty string, set in the constructor.
        /// </summary>
        [BrowsableAttribute(true)]
        [DefaultValue("")]
        [DescriptionAttribute("The domain name or IP address of the FTP server.")]
        [CategoryAttribute("AS3Receiver")]
        public string RemoteHost {
            get {
                try {
                    return obj.GetRemoteHost();
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
            set {
                try {
                    obj.SetRemoteHost(value);
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
        }
        

        /// <summary>
        /// This starts as an empty string, set in the constructor. The path is passed on without
        /// normalization.
        /// </summary>
        [BrowsableAttribute(true)]
        [DefaultValue("")]
        [DescriptionAttribute("The current path in the FTP server.")]
        [CategoryAttribute("AS3Receiver")]
        public string RemotePath {
            get {
                try {
                    return obj.GetRemotePath();
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
            set {
                try {
                    obj.SetRemotePath(value);
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
        }
        

        /// <summary>
        /// This is hidden from the property grid and not set by the constructor, so its starting
        /// value comes from the engine. The int is passed on without a range check.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(21)]
        [DescriptionAttribute("The port for the FTP service (default is 21).")]
        [CategoryAttribute("AS3Receiver")]
        [BrowsableAttribute(false)]
        public int RemotePort {
            get {
                try {
                    return obj.GetRemotePort();
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
            set {
                try {
                    obj.SetRemotePort(value);
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
        }
        

        /// <summary>
        /// The setter stores a clone, so later changes to the caller's array do not reach the
        /// engine. The getter returns whatever array the engine hands back.
        /// </summary>
        [BrowsableAttribute(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DescriptionAttribute("The AS3 request to process.")]
        [CategoryAttribute("AS3Receiver")]
        public byte[] RequestB {
            get {
                try {
                    return (byte[]) obj.GetRequestB();
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
            set {
                try {
                    // A null value is passed on as null, not replaced with an empty array.
                    obj.SetRequestB((byte[])(value == null ? null : value.Clone()));
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
        }
        

        /// <summary>
        /// This is the text view of RequestB. On read, the stored bytes and the engine charset go
        /// to Kb.U. On write, the string and the charset go to Kb.b. Both views therefore share one
        /// stored buffer, and changing the charset changes how that buffer reads.
        /// </summary>
        [BrowsableAttribute(true)]
        [DefaultValue("")]
        [DescriptionAttribute("The AS3 request to process.")]
        [CategoryAttribute("AS3Receiver")]
        public string Request {
            get {
                try {
                    return ibe160C.Kb.U(obj.GetRequestB(), ((ibe160C.um)obj).GetCharset());
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
            set {
                try {
                    obj.SetRequestB(ibe160C.Kb.b(value, ((ibe160C.um)obj).GetCharset()));
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
        }
        /// <summary>
        /// This sets the request from part of an array. The array, offset and length go to Pb.o,
        /// and its result becomes the stored request bytes.
        /// </summary>
        public void SetRequest(byte[] value, int offset, int length) {
            try {
                obj.SetRequestB(ibe160C.Pb.o((byte[]) value, offset, length));
            }
            catch (ibe160C.EdiEngineException e) {
                throw new InEDIAs3receiverException(e);
            }
        }
        

        /// <summary>
        /// This starts as an empty string, set in the constructor. The text is passed unchanged to
        /// the engine.
        /// </summary>
        [BrowsableAttribute(true)]
        [DefaultValue("")]
        [DescriptionAttribute("The headers in the AS3 request.")]
        [CategoryAttribute("AS3Receiver")]
        public string RequestHeadersString {
            get {
                try {
                    return obj.GetRequestHeadersString();
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
            set {
                try {
                    obj.SetRequestHeadersString(value);
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
        }
        

        /// <summary>
        /// This is read-only and comes from the engine. The value is a plain int.
        /// </summary>
        [BrowsableAttribute(true)]
        [ReadOnlyAttribute(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(0)]
        [DescriptionAttribute("The result of invoking ParseRequest .")]
        [CategoryAttribute("AS3Receiver")]
        public int ScanResult {
            get {
                try {
                    return obj.GetScanResult();
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
        }
        

        /// <summary>
        /// The enum is cast to int on write and back on read, with no range check in either
        /// direction.
        /// </summary>
        [BrowsableAttribute(true)]
        [DefaultValue(As3receiverSSLStartModes.sslNone)]
        [DescriptionAttribute("Determines how the component starts the SSL negotiation. By default, SSL will not be used.")]
        [CategoryAttribute("AS3Receiver")]
        public As3receiverSSLStartModes SSLStartMode {
            get {
                try {
                    return (As3receiverSSLStartModes)obj.GetSSLStartMode();
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
            set {
                try {
                    obj.SetSSLStartMode((int)value);
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
        }
        

        /// <summary>
        /// This starts as 60, set in the constructor. The int is passed to the engine as given.
        /// </summary>
        [BrowsableAttribute(true)]
        [DefaultValue(60)]
        [DescriptionAttribute("A timeout for the component.")]
        [CategoryAttribute("AS3Receiver")]
        public int Timeout {
            get {
                try {
                    return obj.GetTimeout();
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
            set {
                try {
                    obj.SetTimeout(value);
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
        }
        

        /// <summary>
        /// This starts as an empty string, set in the constructor.
        /// </summary>
        [BrowsableAttribute(true)]
        [DefaultValue("")]
        [DescriptionAttribute("The user identifier to use for login.")]
        [CategoryAttribute("AS3Receiver")]
        public string User {
            get {
                try {
                    return obj.GetUser();
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
            
            set {
                try {
                    obj.SetUser(value);
                }
                catch (ibe160C.EdiEngineException e) {
                    throw new InEDIAs3receiverException(e);
                }
            }
        }
        

        #endregion
        
        
        #region Methods

        /// <summary>
        /// Like every method below, this first runs n.s once when rtk_pass is still false, then
        /// forwards the call to the engine.
        /// </summary>
        public void Abort() {
            // The check runs at most once per instance, because rtk_pass is set right after n.s.
            // If n.s throws, rtk_pass stays false and the next call tries again.
            if (!rtk_pass) {
                n.s(94,typeof(As3receiver),rtk);
                rtk_pass = true;
            }
            try {
                // Abort goes to obj like every other method. Its EdiEngineException failures surface as
                // InEDIAs3receiverException, the same as the other calls.
                obj.Abort();
            }
            catch (ibe160C.EdiEngineException e) {
                throw new InEDIAs3receiverException(e);
            }
        }
        

        /// <summary>
        /// Config returns a string for the given configuration string, after the same one-time n.s
        /// step as the other methods.
        /// </summary>
        public string Config(string configurationString) {
            if (!rtk_pass) {
                n.s(94,typeof(As3receiver),rtk);
                rtk_pass = true;
            }
            // This is an exact, case-sensitive match. "NodeID" is answered by J.m() without
            // reaching the engine, while "nodeid" or "NodeID=x" falls through to the engine's
            // Config.
            if ("NodeID" == configurationString) {
                return J.m();
            }
            try {
                // Any other string goes to the engine cast to ibe160C.um, and its reply is
                // returned as is.
                return ((ibe160C.um)obj).Config(configurationString);
            }
            catch (ibe160C.EdiEngineException e) {
                throw new InEDIAs3receiverException(e);
            }
        }
        

        /// <summary>
        /// The three strings are passed unchanged to the engine after the one-time n.s step.
        /// </summary>
        public void CreateMDNReceipt(string headers, string MDN, string message) {
            if (!rtk_pass) {
                n.s(94,typeof(As3receiver),rtk);
                rtk_pass = true;
            }
            try {
                obj.CreateMDNReceipt(headers, MDN, message);
            }
            catch (ibe160C.EdiEngineException e) {
                throw new InEDIAs3receiverException(e);
            }
        }
        

        /// <summary>
        /// The file name is passed unchanged to the engine.
        /// </summary>
        public void DeleteFile(string fileName) {
            if (!rtk_pass) {
                n.s(94,typeof(As3receiver),rtk);
                rtk_pass = true;
            }
            try {
                obj.DeleteFile(fileName);
            }
            catch (ibe160C.EdiEngineException e) {
                throw new InEDIAs3receiverException(e);
            }
        }
        

        /// <summary>
        /// This returns nothing. The method only asks the engine, and no size comes back through
        /// this call.
        /// </summary>
        public void GetFileSize(string fileName) {
            if (!rtk_pass) {
                n.s(94,typeof(As3receiver),rtk);
                rtk_pass = true;
            }
            try {
                obj.GetFileSize(fileName);
            }
            catch (ibe160C.EdiEngineException e) {
                throw new InEDIAs3receiverException(e);
            }
        }
        

        /// <summary>
        /// Like GetFileSize, this returns nothing; the file name goes to the engine unchanged.
        /// </summary>
        public void GetFileTime(string fileName) {
            if (!rtk_pass) {
                n.s(94,typeof(As3receiver),rtk);
                rtk_pass = true;
            }
            try {
                obj.GetFileTime(fileName);
            }
            catch (ibe160C.EdiEngineException e) {
                throw new InEDIAs3receiverException(e);
            }
        }
        

        /// <summary>
        /// The filter string is passed unchanged to the engine.
        /// </summary>
        public void ListDirectory(string filesToList) {
            if (!rtk_pass) {
                n.s(94,typeof(As3receiver),rtk);
                rtk_pass = true;
            }
            try {
                obj.ListDirectory(filesToList);
            }
            catch (ibe160C.EdiEngineException e) {
                throw new InEDIAs3receiverException(e);
            }
        }
        

        /// <summary>
        /// This is the same as ListDirectory, but it calls the engine's long-listing method.
        /// </summary>
        public void ListDirectoryLong(string filesToList) {
            if (!rtk_pass) {
                n.s(94,typeof(As3receiver),rtk);
                rtk_pass = true;
            }
            try {
                obj.ListDirectoryLong(filesToList);
            }
            catch (ibe160C.EdiEngineException e) {
                throw new InEDIAs3receiverException(e);
            }
        }
        

        /// <summary>
        /// This forwards to the engine after the one-time n.s step. Engine failures become
        /// InEDIAs3receiverException.
        /// </summary>
        public void Logoff() {
            if (!rtk_pass) {
                n.s(94,typeof(As3receiver),rtk);
                rtk_pass = true;
            }
            try {
                obj.Logoff();
            }
            catch (ibe160C.EdiEngineException e) {
                throw new InEDIAs3receiverException(e);
            }
        }
        

        /// <summary>
        /// This forwards to the engine after the one-time n.s step. Engine failures become
        /// InEDIAs3receiverException.
        /// </summary>
        public void Logon() {
            if (!rtk_pass) {
                n.s(94,typeof(As3receiver),rtk);
                rtk_pass = true;
            }
            try {
                obj.Logon();
            }
            catch (ibe160C.EdiEngineException e) {
                throw new InEDIAs3receiverException(e);
            }
        }
        

        /// <summary>
        /// This forwards to the engine after the one-time n.s step and returns nothing.
        /// </summary>
        public void ParseRequest() {
            if (!rtk_pass) {
                n.s(94,typeof(As3receiver),rtk);
                rtk_pass = true;
            }
            try {
                obj.ParseRequest();
            }
            catch (ibe160C.EdiEngineException e) {
                throw new InEDIAs3receiverException(e);
            }
        }
        

        /// <summary>
        /// This forwards to the engine after the one-time n.s step and returns nothing.
        /// </summary>
        public void ProcessRequest() {
            if (!rtk_pass) {
                n.s(94,typeof(As3receiver),rtk);
                rtk_pass = true;
            }
            try {
                obj.ProcessRequest();
            }
            catch (ibe160C.EdiEngineException e) {
                throw new InEDIAs3receiverException(e);
            }
        }
        

        /// <summary>
        /// The file name is passed unchanged to the engine after the one-time n.s step.
        /// </summary>
        public void ReadRequest(string filename) {
            if (!rtk_pass) {
                n.s(94,typeof(As3receiver),rtk);
                rtk_pass = true;
            }
            try {
                obj.ReadRequest(filename);
            }
            catch (ibe160C.EdiEngineException e) {
                throw new InEDIAs3receiverException(e);
            }
        }
        

        /// <summary>
        /// This forwards to the engine after the one-time n.s step. Nothing held in this wrapper,
        /// such as rtk, rtk_pass, invoker or lob, is cleared.
        /// </summary>
        public void Reset() {
            if (!rtk_pass) {
                n.s(94,typeof(As3receiver),rtk);
                rtk_pass = true;
            }
            try {
                obj.Reset();
            }
            catch (ibe160C.EdiEngineException e) {
                throw new InEDIAs3receiverException(e);
            }
        }
        

        /// <summary>
        /// The file name is passed unchanged to the engine after the one-time n.s step. Engine
        /// failures become InEDIAs3receiverException.
        /// </summary>
        public void SendResponse(string filename) {
            if (!rtk_pass) {
                n.s(94,typeof(As3receiver),rtk);
                rtk_pass = true;
            }
            try {
                obj.SendResponse(filename);
            }
            catch (ibe160C.EdiEngineException e) {
                throw new InEDIAs3receiverException(e);
            }
        }
        
        #endregion
        
    }
}
