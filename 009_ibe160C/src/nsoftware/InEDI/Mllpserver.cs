#pragma warning disable 1591

namespace nsoftware.InEDI {
    using System;
    using System.Drawing.Design;
    using System.ComponentModel;

    /// <summary>
    ///   The Mllpserver component provides MLLP server functions.
    /// </summary>
    /// <remarks>
    ///   The Mllpserver component implements an MLLP (Minimal Lower Level Protocol) HL7 server that can handle many concurrent connections from one or more HL7 clients. When the component starts listening for incoming connections using the LocalHost and LocalPort properties, the component activates itself in the network. Incoming connections can either be accepted or rejected using the OnConnectionRequest event, which passes in the remote address and port.
    ///   <para>To continue allowing data to arrive on other connections even while your code runs in a blocking manner on a particular connection, insert regular calls to the <see cref="Mllpserver.DoEvents">DoEvents</see> method.</para>
    ///   <para>The <see cref="Mllpserver.OnAckIn">OnAckIn</see> event fires after an acknowledgement is received from a client, and the <see cref="Mllpserver.OnAckOut">OnAckOut</see> event fires before an acknowledgement is sent to a client.</para>
    /// </remarks>
    [System.ComponentModel.DefaultEvent("OnTransfer")]
    [System.ComponentModel.LicenseProviderAttribute(typeof(MllpserverExtraValues))]
    public class Mllpserver : System.ComponentModel.Component, EngineInternal.IUseResourceStrings, EngineInternal.IComponentEvents {

        #region Event Handlers

        /// <summary>
        /// Fires immediately after receiving an acknowledgement from a client.
        /// </summary>
        public delegate void OnAckInHandler(object sender, MllpserverAckInEventArgs e);

        /// <summary>
        /// Fires immediately before sending an acknowledgement to a client.
        /// </summary>
        public delegate void OnAckOutHandler(object sender, MllpserverAckOutEventArgs e);

        /// <summary>
        /// Fired immediately after a connection completes (or fails).
        /// </summary>
        public delegate void OnConnectedHandler(object sender, MllpserverConnectedEventArgs e);

        /// <summary>
        /// Fired when a request for connection comes from a remote host.
        /// </summary>
        public delegate void OnConnectionRequestHandler(object sender, MllpserverConnectionRequestEventArgs e);

        /// <summary>
        /// Fired when a connection is closed.
        /// </summary>
        public delegate void OnDisconnectedHandler(object sender, MllpserverDisconnectedEventArgs e);

        /// <summary>
        /// Fires after incoming HL7 data finishes transferring.
        /// </summary>
        public delegate void OnEndTransferHandler(object sender, MllpserverEndTransferEventArgs e);

        /// <summary>
        /// Information about errors during data delivery.
        /// </summary>
        public delegate void OnErrorHandler(object sender, MllpserverErrorEventArgs e);

        /// <summary>
        /// Provides logging information.
        /// </summary>
        public delegate void OnLogHandler(object sender, MllpserverLogEventArgs e);

        /// <summary>
        /// Fired when the client presents its credentials to the server.
        /// </summary>
        public delegate void OnSSLClientAuthenticationHandler(object sender, MllpserverSSLClientAuthenticationEventArgs e);

        /// <summary>
        /// Shows the progress of the secure connection.
        /// </summary>
        public delegate void OnSSLStatusHandler(object sender, MllpserverSSLStatusEventArgs e);

        /// <summary>
        /// Fires before incoming HL7 data begins transferring.
        /// </summary>
        public delegate void OnStartTransferHandler(object sender, MllpserverStartTransferEventArgs e);

        /// <summary>
        /// Fires during incoming data transfer.
        /// </summary>
        public delegate void OnTransferHandler(object sender, MllpserverTransferEventArgs e);

        #endregion

        /// <summary>
        /// All protocol work is delegated to this engine object. This class only adds licensing,
        /// event marshalling and exception wrapping around it.
        /// </summary>
        private EngineInternal.Mllpserver_ex m_iobj;
        private string rtk;
        private System.ComponentModel.License licenseContext;
        /// <summary>
        /// A null control means handlers run on the engine's own thread.
        /// </summary>
        private System.Windows.Forms.Control invoker;
        private static object httpCtx = null;
                
        #region Methods
        
        /// <summary>
        /// Any failure while looking up the HTTP context is treated as no context, so the
        /// constructor falls back to ordinary LicenseManager validation.
        /// </summary>
        private static object GetHttpContext()
        {
            try
            {
                // A context cached in httpCtx wins over a fresh lookup. Because httpCtx is never
                // assigned and GetHttpContextBase returns null, this currently yields null.
                return httpCtx ?? GetHttpContextBase();
            }
            catch
            {
                return null;
            }
        }
        private static object GetHttpContextBase()
        {
            return null;
        }
        /// <summary>
        /// This is a private lock object. LicenseManager.LockContext and UnlockContext must receive
        /// the same instance, or the unlock fails.
        /// </summary>
        private static readonly object licenseManagerLock = new object();

        public Mllpserver() : this((IContainer) null, (String) null) {

        }

        public Mllpserver(String rtk) : this((IContainer) null, (String) rtk) {
        }
        
        public Mllpserver(IContainer container) : this(container, (String) null) {
        }

        /// <summary>
        /// rtk_pass starts false and is set once validation succeeds. After that, licensed methods
        /// and the Listening setter skip the check.
        /// </summary>
        private bool rtk_pass = false;
        public Mllpserver(IContainer container, String rtk) {
            LicenseContext originalContext;
                if (container != null)
                    container.Add(this);
                try {
                    syncObj = new System.Object();
                    // The engine wrapper receives the same syncObj that the event dispatch locks
                    // on. The Fire methods and the engine therefore share one monitor.
                    m_iobj = new EngineInternal.Mllpserver_ex(this, syncObj);
                    // Engine defaults are set explicitly so that they match the DefaultValue
                    // attributes on the matching properties: timeout 0, KeepAlive false, port 0
                    // and client authentication off.
                    m_iobj.set_DefaultTimeout(0);
                    m_iobj.set_KeepAlive(false);
                    m_iobj.set_LocalPort(0);
                    m_iobj.set_SSLAuthenticateClients(false);
                } catch (EngineInternal.EngineException) {
                }
                // When the engine reports that the license check is skipped, every later method
                // treats validation as already passed.
                if (EngineInternal.UnmanagedData.IsLicenseCheckSkipped()) {
                	rtk_pass = true;
                } else {
                    // If a runtime key is given, it is validated at once, and an invalid key makes
                    // the constructor throw. Only after that is rtk_pass set.
                    if (rtk != null) {
                        this.rtk = rtk;
                        EngineInternal.Licensing.ValidateComponent(82, typeof(Mllpserver), rtk);
                        rtk_pass = true;
                    } else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
                        // Locking on the LicenseManager type serialises swapping CurrentContext
                        // process-wide against other code that takes the same lock.
                        lock (typeof(System.ComponentModel.LicenseManager)) {
                            originalContext = System.ComponentModel.LicenseManager.CurrentContext;
                            try {
                                // The context is swapped only for the duration of Validate. The
                                // finally block unlocks and restores the original, so callers
                                // never see it left changed.
                                System.ComponentModel.LicenseManager.CurrentContext = new EngineInternal.HttpAwareLicenseContext();
                                System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                                System.ComponentModel.LicenseManager.Validate(typeof(Mllpserver), this);
                            } catch (Exception) {
                            } finally {
                                System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
                                System.ComponentModel.LicenseManager.CurrentContext = originalContext;
                            }
                        }
                    } else {
                        // The designer or runtime license returned here is kept so that MyDispose
                        // can release it. Without a valid license, Validate throws and no
                        // component is created.
                        licenseContext = System.ComponentModel.LicenseManager.Validate(typeof(Mllpserver), this);
                    }
                }
        }
        
        /// <summary>
        /// Releases the license first and then the engine. Clearing licenseContext makes a repeated
        /// call harmless for that field.
        /// </summary>
        private void MyDispose() {
            if (licenseContext != null) {
                licenseContext.Dispose();
                licenseContext = null;
            }
            // m_iobj can be null if construction threw before it was assigned, hence the check.
            if (m_iobj != null) m_iobj.Dispose();
        }

        #endregion
        
        #region Properties

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category("MLLPServer")]
        public String RuntimeLicense {
            get { 
                // A key that was set or fetched earlier is returned without asking the engine
                // again.
                if (rtk != null && rtk.Length > 0) return rtk;
                try {
                    int ret_code = 0;
					// The key is looked up through the licensing layer on first read. Any failure
					// is ignored and reads as an empty string.
					rtk = EngineInternal.Licensing.GetRTKey(82, typeof(Mllpserver), ref ret_code);
			    }
			    catch (Exception) {}
                // The getter never returns null, which keeps designer serialization against the ""
                // default consistent.
                return rtk == null ? "" : rtk;
            }
            set {
                // null and an empty string leave the stored key unchanged. Only "-" clears it, so
                // the next read fetches it again.
                if (value != null && value.Length > 0) rtk = value;
                if (value == "-") rtk = null;
            }
            
        }

        [System.ComponentModel.Editor(typeof(AboutMllpserverTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.DefaultValue("EDI Integrator 2016 - www.vendor.example")]
        [System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
        [System.ComponentModel.ParenthesizePropertyName(true)]
        public String About {
            get { return "EDI Integrator 2016 [Build 7259]"; }
            // The setter is intentionally empty. The value is fixed text and exists only for the
            // designer's About editor.
            set { }
        }
        #endregion
        
        #region Dispose

        protected override void Dispose(bool disposing) {
            try {
                // base.Dispose runs even if releasing the engine throws, so container removal and
                // the Disposed event still happen.
                MyDispose();
            } finally {
                base.Dispose(disposing);
            }
        }

        #endregion

        #region Events
        
        /// <summary>
        /// Fires immediately after receiving an acknowledgement from a client.
        /// </summary>
        [Description("Fires immediately after receiving an acknowledgement from a client.")]
        public event OnAckInHandler OnAckIn;

        /// <summary>
        /// Fires immediately before sending an acknowledgement to a client.
        /// </summary>
        [Description("Fires immediately before sending an acknowledgement to a client.")]
        public event OnAckOutHandler OnAckOut;

        /// <summary>
        /// Fired immediately after a connection completes (or fails).
        /// </summary>
        [Description("Fired immediately after a connection completes (or fails).")]
        public event OnConnectedHandler OnConnected;

        /// <summary>
        /// Fired when a request for connection comes from a remote host.
        /// </summary>
        [Description("Fired when a request for connection comes from a remote host.")]
        public event OnConnectionRequestHandler OnConnectionRequest;

        /// <summary>
        /// Fired when a connection is closed.
        /// </summary>
        [Description("Fired when a connection is closed.")]
        public event OnDisconnectedHandler OnDisconnected;

        /// <summary>
        /// Fires after incoming HL7 data finishes transferring.
        /// </summary>
        [Description("Fires after incoming HL7 data finishes transferring.")]
        public event OnEndTransferHandler OnEndTransfer;

        /// <summary>
        /// Information about errors during data delivery.
        /// </summary>
        [Description("Information about errors during data delivery.")]
        public event OnErrorHandler OnError;

        /// <summary>
        /// Provides logging information.
        /// </summary>
        [Description("Provides logging information.")]
        public event OnLogHandler OnLog;

        /// <summary>
        /// Fired when the client presents its credentials to the server.
        /// </summary>
        [Description("Fired when the client presents its credentials to the server.")]
        public event OnSSLClientAuthenticationHandler OnSSLClientAuthentication;

        /// <summary>
        /// Shows the progress of the secure connection.
        /// </summary>
        [Description("Shows the progress of the secure connection.")]
        public event OnSSLStatusHandler OnSSLStatus;

        /// <summary>
        /// Fires before incoming HL7 data begins transferring.
        /// </summary>
        [Description("Fires before incoming HL7 data begins transferring.")]
        public event OnStartTransferHandler OnStartTransfer;

        /// <summary>
        /// Fires during incoming data transfer.
        /// </summary>
        [Description("Fires during incoming data transfer.")]
        public event OnTransferHandler OnTransfer;
        #endregion

        #region Knobs
        /// <summary>
        /// Fire events through this control.
        /// </summary>
        /// <remarks>
        /// If set to a valid control, all event calls are synchronized by calling this control's Invoke() through this property.  This is essential for thread safety when using the component for internals of programs that have user interfaces.
        /// </remarks>
        [System.ComponentModel.DefaultValue(null)]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("If set to a valid Control, all event calls are synchronized through it.")]
        public System.Windows.Forms.Control InvokeThrough {
            get { return invoker; }
            set { invoker = value; }
        }
        /// <summary>
        /// Created once per component and shared with the engine. Replacing it would break the
        /// pairing between engine waits and dispatch locks.
        /// </summary>
        private System.Object syncObj;
        /// <summary>The object this component has been configured to synchronize with.</summary>
        /// <remarks>
        /// The object this component has been configured to synchronize with.  If multiple threads
        /// are accessing one component, this property can be used to easily synchronize the threads with each-other.
        /// </remarks>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
        public object SyncRoot {
            get
            {
                // Reads the lock object from the engine's UnmanagedData base. Setting it hands a
                // new object to the engine, but the Fire methods keep locking the syncObj made in
                // the constructor.
                return (m_iobj as EngineInternal.UnmanagedData).SyncRoot;
            }
            set
            {
                m_iobj.set_SyncRoot(value);
            }
        }

        #endregion

        #region Event trigger methods
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireAckIn(string connectionId, 
            bool accepted) {
            MllpserverAckInEventArgs e = null;
            // Args are built only when someone is subscribed, so events with no subscribers cost
            // nothing.
            if (OnAckIn != null) {
                e = new MllpserverAckInEventArgs();
                // The engine's Charset is copied onto the args so that string accessors decode
                // data the same way the engine encoded it.
                e.Charset = (m_iobj as EngineInternal.UnmanagedData).Charset;
                            e._ConnectionId = connectionId;
                e._Accepted = accepted;
                try {
                    // Marshalling happens only when a control is set and the caller is on a
                    // different thread from it. Otherwise the handler runs on the engine's calling
                    // thread.
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            // The handler is queued on the control's thread with BeginInvoke
                            // instead of Invoke, so this thread keeps hold of syncObj and only
                            // waits on it in 10 ms slices until the UI thread finishes. The whole
                            // dispatch runs under that lock, so two engine threads cannot deliver
                            // events to the same control at once.
                            IAsyncResult ar = invoker.BeginInvoke(OnAckIn, new Object[] { this, e });
                            while (ar.IsCompleted == false)
                                EngineInternal.EngineMain.WaitOne(syncObj, 10);
                            // EndInvoke rethrows any exception the handler threw on the UI thread.
                            // The catch below then handles it the same way as an exception from a
                            // direct call.
                            invoker.EndInvoke(ar);
                        }
                    } else OnAckIn(this, e);
                } catch (Exception ex) {
                    // Any exception from host code is wrapped with code -1 and an "External
                    // application error" prefix. This lets OnError and the engine tell handler
                    // failures apart from protocol errors.
                    EngineInternal.EngineException kex = new EngineInternal.EngineException(ex, -1, "External application error: " + ex.Message);
                    // OnError is called directly on the current thread, not through the invoker.
                    // If it throws, that exception leaves this catch block and skips
                    // RaiseExceptionForError.
                    if (OnError != null) {
                        MllpserverErrorEventArgs ee = new MllpserverErrorEventArgs();
                        ee._ErrorCode = kex.GetCode();
                        ee._Description = kex.GetMessage();
                        OnError(this, ee);
                    }
                    // The failure is handed back to the engine, which decides whether it becomes
                    // an exception for the caller. If OnError is attached, it has already seen the
                    // error by this point.
                    m_iobj.RaiseExceptionForError(kex);
                }
            }
        }
        

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireAckOut(string connectionId, 
            bool[] accept) {
            MllpserverAckOutEventArgs e = null;
            if (OnAckOut != null) {
                e = new MllpserverAckOutEventArgs();
                e.Charset = (m_iobj as EngineInternal.UnmanagedData).Charset;
                            e._ConnectionId = connectionId;
                // The array is only a carrier for one flag. Only element 0 is read and written
                // back, so the engine must pass an array with at least one element.
                e._Accept = accept[0];
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnAckOut, new Object[] { this, e });
                            while (ar.IsCompleted == false)
                                EngineInternal.EngineMain.WaitOne(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else OnAckOut(this, e);
                } catch (Exception ex) {
                    EngineInternal.EngineException kex = new EngineInternal.EngineException(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) {
                        MllpserverErrorEventArgs ee = new MllpserverErrorEventArgs();
                        ee._ErrorCode = kex.GetCode();
                        ee._Description = kex.GetMessage();
                        OnError(this, ee);
                    }
                    m_iobj.RaiseExceptionForError(kex);
                }
                // The accept flag goes back through the one-element array, which is how the engine
                // reads the handler's decision. If no handler is attached, this line is never
                // reached and accept[0] keeps the engine's original value.
                accept[0] = e._Accept;
            }
        }
        

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireConnected(string connectionId, 
            int statusCode, 
            string description) {
            MllpserverConnectedEventArgs e = null;
            if (OnConnected != null) {
                e = new MllpserverConnectedEventArgs();
                e.Charset = (m_iobj as EngineInternal.UnmanagedData).Charset;
                            e._ConnectionId = connectionId;
                e._StatusCode = statusCode;
                e._Description = description;
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnConnected, new Object[] { this, e });
                            while (ar.IsCompleted == false)
                                EngineInternal.EngineMain.WaitOne(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else OnConnected(this, e);
                } catch (Exception ex) {
                    EngineInternal.EngineException kex = new EngineInternal.EngineException(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) {
                        MllpserverErrorEventArgs ee = new MllpserverErrorEventArgs();
                        ee._ErrorCode = kex.GetCode();
                        ee._Description = kex.GetMessage();
                        OnError(this, ee);
                    }
                    m_iobj.RaiseExceptionForError(kex);
                }
            }
        }
        

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireConnectionRequest(string address, 
            int port, 
            bool[] accept) {
            MllpserverConnectionRequestEventArgs e = null;
            if (OnConnectionRequest != null) {
                e = new MllpserverConnectionRequestEventArgs();
                e.Charset = (m_iobj as EngineInternal.UnmanagedData).Charset;
                            e._Address = address;
                e._Port = port;
                // The handler starts from the engine's default decision, so leaving Accept
                // untouched keeps that default.
                e._Accept = accept[0];
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnConnectionRequest, new Object[] { this, e });
                            while (ar.IsCompleted == false)
                                EngineInternal.EngineMain.WaitOne(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else OnConnectionRequest(this, e);
                } catch (Exception ex) {
                    EngineInternal.EngineException kex = new EngineInternal.EngineException(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) {
                        MllpserverErrorEventArgs ee = new MllpserverErrorEventArgs();
                        ee._ErrorCode = kex.GetCode();
                        ee._Description = kex.GetMessage();
                        OnError(this, ee);
                    }
                    m_iobj.RaiseExceptionForError(kex);
                }
                // The engine reads accept[0] after this method returns. A handler that sets Accept
                // to false rejects the connection. When no handler is attached, the default passed
                // in by the engine stands.
                accept[0] = e._Accept;
            }
        }
        

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireDisconnected(string connectionId, 
            int statusCode, 
            string description) {
            MllpserverDisconnectedEventArgs e = null;
            if (OnDisconnected != null) {
                e = new MllpserverDisconnectedEventArgs();
                e.Charset = (m_iobj as EngineInternal.UnmanagedData).Charset;
                            e._ConnectionId = connectionId;
                e._StatusCode = statusCode;
                e._Description = description;
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnDisconnected, new Object[] { this, e });
                            while (ar.IsCompleted == false)
                                EngineInternal.EngineMain.WaitOne(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else OnDisconnected(this, e);
                } catch (Exception ex) {
                    EngineInternal.EngineException kex = new EngineInternal.EngineException(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) {
                        MllpserverErrorEventArgs ee = new MllpserverErrorEventArgs();
                        ee._ErrorCode = kex.GetCode();
                        ee._Description = kex.GetMessage();
                        OnError(this, ee);
                    }
                    m_iobj.RaiseExceptionForError(kex);
                }
            }
        }
        

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireEndTransfer(string connectionId) {
            MllpserverEndTransferEventArgs e = null;
            if (OnEndTransfer != null) {
                e = new MllpserverEndTransferEventArgs();
                e.Charset = (m_iobj as EngineInternal.UnmanagedData).Charset;
                            e._ConnectionId = connectionId;
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnEndTransfer, new Object[] { this, e });
                            while (ar.IsCompleted == false)
                                EngineInternal.EngineMain.WaitOne(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else OnEndTransfer(this, e);
                } catch (Exception ex) {
                    EngineInternal.EngineException kex = new EngineInternal.EngineException(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) {
                        MllpserverErrorEventArgs ee = new MllpserverErrorEventArgs();
                        ee._ErrorCode = kex.GetCode();
                        ee._Description = kex.GetMessage();
                        OnError(this, ee);
                    }
                    m_iobj.RaiseExceptionForError(kex);
                }
            }
        }
        

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(string connectionId, 
            int errorCode, 
            string description) {
            MllpserverErrorEventArgs e = null;
            // OnError dispatches only when a handler is attached. Errors with no handler produce
            // no event args here.
            if (OnError != null) {
                e = new MllpserverErrorEventArgs();
                e.Charset = (m_iobj as EngineInternal.UnmanagedData).Charset;
                            e._ConnectionId = connectionId;
                e._ErrorCode = errorCode;
                e._Description = description;
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnError, new Object[] { this, e });
                            while (ar.IsCompleted == false)
                                EngineInternal.EngineMain.WaitOne(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else OnError(this, e);
                } catch (Exception ex) {
                    // A failing OnError handler is not routed back into OnError, which could
                    // recurse without end. It goes straight to the engine.
                    EngineInternal.EngineException kex = new EngineInternal.EngineException(ex, -1, "External application error: " + ex.Message);
                    m_iobj.RaiseExceptionForError(kex);
                }
            }
        }
        

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireLog(string connectionId, 
            int logLevel, 
            string message, 
            string logType) {
            MllpserverLogEventArgs e = null;
            if (OnLog != null) {
                e = new MllpserverLogEventArgs();
                e.Charset = (m_iobj as EngineInternal.UnmanagedData).Charset;
                            e._ConnectionId = connectionId;
                e._LogLevel = logLevel;
                e._Message = message;
                e._LogType = logType;
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnLog, new Object[] { this, e });
                            while (ar.IsCompleted == false)
                                EngineInternal.EngineMain.WaitOne(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else OnLog(this, e);
                } catch (Exception ex) {
                    EngineInternal.EngineException kex = new EngineInternal.EngineException(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) {
                        MllpserverErrorEventArgs ee = new MllpserverErrorEventArgs();
                        ee._ErrorCode = kex.GetCode();
                        ee._Description = kex.GetMessage();
                        OnError(this, ee);
                    }
                    m_iobj.RaiseExceptionForError(kex);
                }
            }
        }
        

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLClientAuthentication(string connectionId, 
            byte[] certEncoded, 
            string certSubject, 
            string certIssuer, 
            string status, 
            bool[] accept) {
            MllpserverSSLClientAuthenticationEventArgs e = null;
            if (OnSSLClientAuthentication != null) {
                e = new MllpserverSSLClientAuthenticationEventArgs();
                e.Charset = (m_iobj as EngineInternal.UnmanagedData).Charset;
                            e._ConnectionId = connectionId;
                // The raw certificate bytes are passed by reference, not copied.
                e._CertEncodedB = certEncoded;
                e._CertSubject = certSubject;
                e._CertIssuer = certIssuer;
                e._Status = status;
                // The handler starts from the engine's own verdict on the certificate, and the
                // status string explains that verdict.
                e._Accept = accept[0];
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnSSLClientAuthentication, new Object[] { this, e });
                            while (ar.IsCompleted == false)
                                EngineInternal.EngineMain.WaitOne(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else OnSSLClientAuthentication(this, e);
                } catch (Exception ex) {
                    EngineInternal.EngineException kex = new EngineInternal.EngineException(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) {
                        MllpserverErrorEventArgs ee = new MllpserverErrorEventArgs();
                        ee._ErrorCode = kex.GetCode();
                        ee._Description = kex.GetMessage();
                        OnError(this, ee);
                    }
                    m_iobj.RaiseExceptionForError(kex);
                }
                // The handler's accept or reject decision on the client certificate goes back to
                // the engine here. Without a handler, accept[0] is left as the engine supplied it.
                accept[0] = e._Accept;
            }
        }
        

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLStatus(string connectionId, 
            string message) {
            MllpserverSSLStatusEventArgs e = null;
            if (OnSSLStatus != null) {
                e = new MllpserverSSLStatusEventArgs();
                e.Charset = (m_iobj as EngineInternal.UnmanagedData).Charset;
                            e._ConnectionId = connectionId;
                e._Message = message;
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnSSLStatus, new Object[] { this, e });
                            while (ar.IsCompleted == false)
                                EngineInternal.EngineMain.WaitOne(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else OnSSLStatus(this, e);
                } catch (Exception ex) {
                    EngineInternal.EngineException kex = new EngineInternal.EngineException(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) {
                        MllpserverErrorEventArgs ee = new MllpserverErrorEventArgs();
                        ee._ErrorCode = kex.GetCode();
                        ee._Description = kex.GetMessage();
                        OnError(this, ee);
                    }
                    m_iobj.RaiseExceptionForError(kex);
                }
            }
        }
        

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireStartTransfer(string connectionId) {
            MllpserverStartTransferEventArgs e = null;
            if (OnStartTransfer != null) {
                e = new MllpserverStartTransferEventArgs();
                e.Charset = (m_iobj as EngineInternal.UnmanagedData).Charset;
                            e._ConnectionId = connectionId;
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnStartTransfer, new Object[] { this, e });
                            while (ar.IsCompleted == false)
                                EngineInternal.EngineMain.WaitOne(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else OnStartTransfer(this, e);
                } catch (Exception ex) {
                    EngineInternal.EngineException kex = new EngineInternal.EngineException(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) {
                        MllpserverErrorEventArgs ee = new MllpserverErrorEventArgs();
                        ee._ErrorCode = kex.GetCode();
                        ee._Description = kex.GetMessage();
                        OnError(this, ee);
                    }
                    m_iobj.RaiseExceptionForError(kex);
                }
            }
        }
        

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTransfer(string connectionId, 
            long bytesTransferred, 
            byte[] data) {
            MllpserverTransferEventArgs e = null;
            if (OnTransfer != null) {
                e = new MllpserverTransferEventArgs();
                e.Charset = (m_iobj as EngineInternal.UnmanagedData).Charset;
                            e._ConnectionId = connectionId;
                // The byte count is a long, so totals above 2 GB on one connection do not
                // overflow.
                e._BytesTransferred = bytesTransferred;
                // The data buffer is handed to the handler as is. A handler that keeps the array
                // after returning shares it with whoever passed it in.
                e._dataB = data;
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj) {
                            IAsyncResult ar = invoker.BeginInvoke(OnTransfer, new Object[] { this, e });
                            while (ar.IsCompleted == false)
                                EngineInternal.EngineMain.WaitOne(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else OnTransfer(this, e);
                } catch (Exception ex) {
                    EngineInternal.EngineException kex = new EngineInternal.EngineException(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) {
                        MllpserverErrorEventArgs ee = new MllpserverErrorEventArgs();
                        ee._ErrorCode = kex.GetCode();
                        ee._Description = kex.GetMessage();
                        OnError(this, ee);
                    }
                    m_iobj.RaiseExceptionForError(kex);
                }
            }
        }
        

        #endregion
        #region Runtime Properties
        
        /// <summary>
        /// A map of connected clients.
        /// </summary>
        /// <remarks>
        /// Accesses a map of the current connections, their IDs, and all their information.
        /// <para>Connections are identified in the map by a unique value, <b>ConnectionId</b>, that is assigned internally by the server when a connection is established. Note that the index to a connection is not a numeric value, but a string.</para>
        /// </remarks>
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("A map of connected clients.")]
        [System.ComponentModel.Category("MLLPServer")]
        public MLLPConnectionMap Connections {
            get {
                try{
                    // Each read wraps the engine's current map in a new object. Cache the result
                    // for a loop, not the property itself.
                    return new MLLPConnectionMap(m_iobj.Connections());
                }
                catch(EngineInternal.EngineException ex){
                    // Unlike the other members, this throws the general InEDIException rather than
                    // InEDIMllpserverException.
                    throw new InEDIException(ex);
                }
            }
        }

        /// <summary>
        /// The certificate to be used during SSL negotiation.
        /// </summary>
        /// <remarks>
        /// The certificate that is to be used if SSLEnabled is enabled and an SSL handshake is done.
        /// </remarks>
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [System.ComponentModel.Category("MLLPServer")]
        [System.ComponentModel.Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("The certificate to be used during SSL negotiation.")]
        public Certificate SSLCert {
            get {
                try{
                    EngineInternal.EngineCertificate ret = m_iobj.get_SSLCert();
                    // A null engine certificate maps to null rather than an empty Certificate.
                    return ret != null ? new Certificate(ret) : null;
                }
                catch(EngineInternal.EngineException ex){
                    throw new InEDIMllpserverException(ex);
                }
            }
            set {
                try{
                    // Passing null clears the certificate in the engine.
                    m_iobj.set_SSLCert(value != null ? value.Unwrap() : null);
                }
                catch(EngineInternal.EngineException ex){
                    throw new InEDIMllpserverException(ex);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLCert() { return (this.SSLCert == null) ? false : true; }

        #endregion        
        #region Config Properties
        
        /// <summary>
        /// An initial timeout value to be used by incoming connections.
        /// </summary>
        /// <remarks>
        /// This property determines the timeout value to be originally used by incoming connections.
        /// The initial value of Timeout for a connection will be inherited from DefaultTimeout at the time the connection is accepted.
        /// </remarks>
        [System.ComponentModel.DefaultValue(0)]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("MLLPServer")]
        [System.ComponentModel.Description("An initial timeout value to be used by incoming connections.")]
        public int DefaultTimeout {
            get {
                try{
                    // The value is read from the engine each time, with nothing cached in this
                    // wrapper. Existing connections keep the timeout they inherited when they were
                    // accepted.
                    return m_iobj.get_DefaultTimeout();
                }
                catch(EngineInternal.EngineException ex){
                    throw new InEDIMllpserverException(ex);
                }
            }
            set {
                try{
                    m_iobj.set_DefaultTimeout(value);
                }
                catch(EngineInternal.EngineException ex){
                    throw new InEDIMllpserverException(ex);
                }
            }
        }

        /// <summary>
        /// When True, KEEPALIVE packets are enabled (for long connections).
        /// </summary>
        /// <remarks>
        /// This property indicates whether the component will enable KEEPALIVE on incoming connections.
        /// </remarks>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Category("MLLPServer")]
        [System.ComponentModel.Description("When True, KEEPALIVE packets are enabled (for long connections).")]
        public bool KeepAlive {
            get {
                try{
                    return m_iobj.get_KeepAlive();
                }
                catch(EngineInternal.EngineException ex){
                    throw new InEDIMllpserverException(ex);
                }
            }
            set {
                try{
                    m_iobj.set_KeepAlive(value);
                }
                catch(EngineInternal.EngineException ex){
                    throw new InEDIMllpserverException(ex);
                }
            }
        }

        /// <summary>
        /// If True, the component accepts incoming connections on LocalPort.
        /// </summary>
        /// <remarks>
        /// This property indicates whether the component is listening on LocalPort.  Set this property True to begin listening for incoming connections.
        /// <para>To stop listening, set Listening False.  When Listening is False (the initial setting), the component does not accept incoming connections.</para>
        /// <para>Incoming connections can either be accepted or rejected using the OnConnectionRequest event.</para>
        /// </remarks>
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Category("MLLPServer")]
        [System.ComponentModel.Description("If True, the component accepts incoming connections on LocalPort.")]
        public bool Listening {
            get {
                try{
                    return m_iobj.get_Listening();
                }
                catch(EngineInternal.EngineException ex){
                    throw new InEDIMllpserverException(ex);
                }
            }
            set {
                // Turning listening on or off checks the license first if that has not happened
                // yet. A failing key throws before the engine is touched.
                if (!rtk_pass) {
                    EngineInternal.Licensing.ValidateComponent(82, typeof(Mllpserver), rtk);
                    rtk_pass = true;
                }
                try{
                    m_iobj.set_Listening(value);
                }
                catch(EngineInternal.EngineException ex){
                    throw new InEDIMllpserverException(ex);
                }
            }
        }

        /// <summary>
        /// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
        /// </summary>
        /// <remarks>
        /// If this property is used LocalHost should be set to a valid IP address assigned to the local host.
        /// </remarks>
        [System.ComponentModel.Category("MLLPServer")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
        public string LocalHost {
            get {
                try{
                    return m_iobj.get_LocalHost();
                }
                catch(EngineInternal.EngineException ex){
                    throw new InEDIMllpserverException(ex);
                }
            }
            set {
                try{
                    m_iobj.set_LocalHost(value);
                }
                catch(EngineInternal.EngineException ex){
                    throw new InEDIMllpserverException(ex);
                }
            }
        }

        /// <summary>
        /// The TCP port in the local host where the component listens.
        /// </summary>
        /// <remarks>
        /// This property sets a port in the local machine as a TCP port where the class listens.  The class can then accept connections on this port by setting Listening to True.
        /// </remarks>
        [System.ComponentModel.DefaultValue(0)]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("The TCP port in the local host where the component listens.")]
        [System.ComponentModel.Category("MLLPServer")]
        public int LocalPort {
            get {
                try{
                    return m_iobj.get_LocalPort();
                }
                catch(EngineInternal.EngineException ex){
                    throw new InEDIMllpserverException(ex);
                }
            }
            set {
                try{
                    m_iobj.set_LocalPort(value);
                }
                catch(EngineInternal.EngineException ex){
                    throw new InEDIMllpserverException(ex);
                }
            }
        }

        /// <summary>
        /// If true, the server asks the client(s) for a certificate.
        /// </summary>
        /// <remarks>
        /// Setting this property to true will cause the server to ask the client(s) to submit a client certificate.  The client may provide a certificate in which case the OnSSLClientAuthentication event will fire and the server may choose whether or not to accept or reject that authentication.
        /// </remarks>
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Category("MLLPServer")]
        [System.ComponentModel.Description("If true, the server asks the client(s) for a certificate.")]
        [System.ComponentModel.Browsable(true)]
        public bool SSLAuthenticateClients {
            get {
                try{
                    return m_iobj.get_SSLAuthenticateClients();
                }
                catch(EngineInternal.EngineException ex){
                    throw new InEDIMllpserverException(ex);
                }
            }
            set {
                try{
                    m_iobj.set_SSLAuthenticateClients(value);
                }
                catch(EngineInternal.EngineException ex){
                    throw new InEDIMllpserverException(ex);
                }
            }
        }

        /// <summary>
        /// Whether TLS/SSL is enabled.
        /// </summary>
        /// <remarks>
        /// This property determines whether TLS/SSL is enabled.
        /// </remarks>
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Category("MLLPServer")]
        [System.ComponentModel.Description("Whether TLS/SSL is enabled.")]
        public bool SSLEnabled {
            get {
                try{
                    return m_iobj.get_SSLEnabled();
                }
                catch(EngineInternal.EngineException ex){
                    throw new InEDIMllpserverException(ex);
                }
            }
            set {
                try{
                    m_iobj.set_SSLEnabled(value);
                }
                catch(EngineInternal.EngineException ex){
                    throw new InEDIMllpserverException(ex);
                }
            }
        }

        /// <summary>
        /// The MLLP version to use.
        /// </summary>
        /// <remarks>
        /// This property determines whether the component will use MLLPv1 or MLLPv2 to communicate.  By default, this property is set to MLLPv2.
        /// </remarks>
        [System.ComponentModel.DefaultValue(MllpserverVersions.mvVersion2)]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Category("MLLPServer")]
        [System.ComponentModel.Description("The MLLP version to use.")]
        public MllpserverVersions Version {
            get {
                try{
                    // The engine stores the version as an int. Values outside the enum pass
                    // through this cast unchecked.
                    return (MllpserverVersions) m_iobj.get_Version();
                }
                catch(EngineInternal.EngineException ex){
                    throw new InEDIMllpserverException(ex);
                }
            }
            set {
                try{
                    // The enum is sent to the engine as its underlying int. The engine's error
                    // surfaces as InEDIMllpserverException.
                    m_iobj.set_Version((int) value);
                }
                catch(EngineInternal.EngineException ex){
                    throw new InEDIMllpserverException(ex);
                }
            }
        }

        #endregion
        #region Methods
        /// <summary>
        /// Sets or retrieves individual properties on the component.
        /// </summary>
        /// <remarks>
        /// <para>This method is provided to give access to lesser-known and advanced properties that are rarely used.</para>
        /// </remarks>
        public string Config(string configurationString) {
            // The same deferred license check guards every public method. The first successful
            // call flips rtk_pass, so later calls skip it.
            if(!rtk_pass){
                EngineInternal.Licensing.ValidateComponent(82, typeof(Mllpserver), rtk);
                    rtk_pass = true;
            }
            // The "NodeID" query is answered locally and never reaches the engine.
            if (configurationString == "NodeID") return EngineInternal.LicenseChecker.GetNodeID();
            try{
                return m_iobj.Config(configurationString);
            }
            catch(EngineInternal.EngineException ex){
                throw new InEDIMllpserverException(ex);
            }
        }
        
        /// <summary>
        /// Close a connection.
        /// </summary>
        /// <remarks>
        /// This method closes a connection to a client (without having to call <see cref="Mllpserver.Shutdown">Shutdown</see>) and removes its entry from the connection list.
        /// </remarks>
        public void Disconnect(string connectionId) {
            if (!rtk_pass){
                EngineInternal.Licensing.ValidateComponent(82, typeof(Mllpserver), rtk);
                    rtk_pass = true;
            }
            try {
                // An unknown connectionId is left for the engine to reject, and its error comes
                // back as InEDIMllpserverException.
                m_iobj.Disconnect(connectionId);
            } catch (EngineInternal.EngineException ex) {
                throw new InEDIMllpserverException(ex);
            }
        }
        
        /// <summary>
        /// Method allowing other threads to run.
        /// </summary>
        /// <remarks>
        /// This method allows other threads to run by breaking control flow to the driver thread. During this time, component events and callback methods can be fired.
        /// </remarks>
        public void DoEvents() {
            if (!rtk_pass){
                EngineInternal.Licensing.ValidateComponent(82, typeof(Mllpserver), rtk);
                    rtk_pass = true;
            }
            try {
                // This pumps the engine on the calling thread. Events, including UI-marshalled
                // ones, can fire before it returns.
                m_iobj.DoEvents();
            } catch (EngineInternal.EngineException ex) {
                throw new InEDIMllpserverException(ex);
            }
        }
        
        /// <summary>
        /// Interrupts the current operation on the specified connection.
        /// </summary>
        public void Interrupt(string connectionId) {
            if (!rtk_pass){
                EngineInternal.Licensing.ValidateComponent(82, typeof(Mllpserver), rtk);
                    rtk_pass = true;
            }
            try {
                m_iobj.Interrupt(connectionId);
            } catch (EngineInternal.EngineException ex) {
                throw new InEDIMllpserverException(ex);
            }
        }
        
        /// <summary>
        /// Resets the component.
        /// </summary>
        public void Reset() {
            if (!rtk_pass){
                EngineInternal.Licensing.ValidateComponent(82, typeof(Mllpserver), rtk);
                    rtk_pass = true;
            }
            try {
                // Returns the engine to its initial state. Check whether the defaults applied in
                // the constructor are restored before relying on them.
                m_iobj.Reset();
            } catch (EngineInternal.EngineException ex) {
                throw new InEDIMllpserverException(ex);
            }
        }
        
        /// <summary>
        /// Sends the stored acknowledgement to the specified client.
        /// </summary>
        /// <remarks>
        /// This method sends an acknowledgement message to a client with the specified ConnectionId.
        /// </remarks>
        public void Send(string connectionId) {
            if (!rtk_pass){
                EngineInternal.Licensing.ValidateComponent(82, typeof(Mllpserver), rtk);
                    rtk_pass = true;
            }
            try {
                // Sends whatever acknowledgement is currently stored for the connection. This
                // method does not build one.
                m_iobj.Send(connectionId);
            } catch (EngineInternal.EngineException ex) {
                throw new InEDIMllpserverException(ex);
            }
        }
        
        /// <summary>
        /// Closes all open connections.
        /// </summary>
        /// <remarks>
        /// This method shuts down the component, disconnecting all clients.  Listening is also set to false.
        /// </remarks>
        public void Shutdown() {
            if (!rtk_pass){
                EngineInternal.Licensing.ValidateComponent(82, typeof(Mllpserver), rtk);
                    rtk_pass = true;
            }
            try {
                // Closes every connection and also stops listening, so Listening reads false
                // afterwards.
                m_iobj.Shutdown();
            } catch (EngineInternal.EngineException ex) {
                throw new InEDIMllpserverException(ex);
            }
        }
        #endregion

    }
}
