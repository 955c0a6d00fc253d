/*
 * Wraps a WebSocket server engine, held in obj, as a designer-visible Component. The constructor
 * builds the engine and passes the component in as the callback target, then runs one of several
 * license checks. Properties forward straight to obj and rethrow EngineException as
 * GardeLiaWsserverException. The public Fire methods turn engine callbacks into .NET events, and
 * can marshal them through InvokeThrough. Each async method runs RTKCheck, waits on its own
 * one-slot SemaphoreSlim, hands the caller's token to obj.c around the awaited engine call and
 * translates failures. Dispose releases the license and engine, then the semaphores, after which
 * methods stop using the guards.
 */
using System;
using System.ComponentModel;
using nsoftware.async.GardeLia;
using FtpClient;
using System.Threading;
using System.Threading.Tasks;
using System.IO;


namespace nsoftware.async.GardeLia {
    /// <summary>
    /// The class implements IWebSocketEvents and ISslAuthEvents and passes itself to the
    /// WebSocketClient it creates, which gives that object a reference back into this component.
    /// </summary>
    [DefaultEvent("OnWebSocketOpenRequest")]
    [LicenseProvider(typeof(WsserverExtraValues))]
    public class Wsserver : Component, IWebSocketEvents, ISslAuthEvents {

        #region Fields

        /// <summary>
        /// Set once by Dispose. Every async method checks it before waiting on or releasing its
        /// guard, because by then the semaphores have been disposed.
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// Assigned inside the WebSocketClient constructor's argument list, so it is set before
        /// that constructor runs, even if it throws. InvokeEvent locks on the same object.
        /// </summary>
        private object syncObj;
        /// <summary>
        /// Becomes true once the constructor's license gate passes or RTKCheck finishes a check.
        /// After that, RTKCheck does nothing.
        /// </summary>
        private bool rtk_pass = false;
        /// <summary>
        /// The runtime key. It can come from the constructor argument, the RuntimeLicense setter,
        /// or the lookup the RuntimeLicense getter caches.
        /// </summary>
        private string rtk;
        /// <summary>
        /// The engine every property and method forwards to. It stays null only if the
        /// WebSocketClient constructor itself throws an EngineException.
        /// </summary>
        private WebSocketClient obj = null;
        /// <summary>
        /// Static, so all instances pass the same key to LicenseManager.LockContext and
        /// UnlockContext.
        /// </summary>
        private static readonly object licenseManagerLock = new object();
        /// <summary>
        /// The License returned by the plain Validate branch of the constructor. MyDispose disposes
        /// it and clears it.
        /// </summary>
        private License lob = null;
      
        /// <summary>
        /// When non-null, GetHttpContext returns this instead of asking GetHttpContextBase.
        /// </summary>
        private static object httpCtx = null;


        /// <summary>
        /// Any exception becomes null. The constructor treats a non-null result as the signal to
        /// validate under a temporary runtime license context.
        /// </summary>
        private static object GetHttpContext() {
            try {
                return httpCtx ?? GetHttpContextBase();
            } catch {
                return null;
            }
        }

        /// <summary>
        /// Returns null, so while httpCtx is also null the constructor takes the plain
        /// LicenseManager.Validate branch.
        /// </summary>
        private static object GetHttpContextBase() {
            return null;
        }

        /// <summary>
        /// Rethrows the first TaskCanceledException found in the inner-exception chain, so a
        /// cancelled call reaches the caller as a cancellation rather than wrapped in
        /// GardeLiaWsserverException. If none is found, it returns and the caller wraps the
        /// exception as usual.
        /// </summary>
        private void CheckCancelException(Exception e) {
            // Walks the InnerException chain from the outermost exception inward. For example, an
            // EngineException wrapping a TaskCanceledException makes the caller see the
            // TaskCanceledException itself.
            for (Exception ex = e; ex != null; ex = ex.InnerException) {
                // The test is for TaskCanceledException only. A plain OperationCanceledException
                // in the chain does not match, so it ends up wrapped like any other failure.
                if (ex is TaskCanceledException)
                    throw ex;
            }
        }

        /// <summary>
        /// Wsserver constructor
        /// </summary>
        public Wsserver() : this(
        null, null) {}

        /// <summary>
        /// Wsserver constructor
        /// </summary>
        public Wsserver(string rtk) : this(null, rtk) {}

        /// <summary>
        /// Wsserver constructor
        /// </summary>
        public Wsserver(System.ComponentModel.IContainer container) : this(container, null) {}

        /// <summary>
        /// Wsserver constructor
        /// </summary>
        public Wsserver(System.ComponentModel.IContainer container, string rtk) {
            // Adding the component to an IContainer means disposing the container also disposes
            // this component.
            if (container != null) container.Add(this);

		    // Only EngineException is swallowed here. If a setup call after the engine's
		    // construction throws, obj is kept and the remaining setup calls are skipped.
		    try {
                // The fresh object goes to the engine and into syncObj, so the engine and
                // InvokeEvent share one lock object.
                obj = new WebSocketClient(this, syncObj = new Object());
                obj.ApplyConfig("GardeLia");
                ((ILicenseGate)obj).T("8648");
			    // obj.j, obj.xI and obj.xs are the calls the DefaultTimeout, LocalPort and
			    // SSLAuthenticateClients setters make. These three lines set them to 0, 0 and
			    // false, matching those properties' DefaultValue attributes.
			    obj.j(0);
                obj.xI(0);
			    obj.xs(false);
            } catch (EngineException) {
            }

            // When ILicenseGate.T() returns true, the instance is marked as passed and no key is
            // checked, now or later.
            if (ILicenseGate.T()) {
                rtk_pass = true;
            } else if (rtk != null) {
                this.rtk = rtk;
                RTKCheck();
            } else {
                // At runtime with an HTTP context available, validation runs under a temporary
                // RuntimeLicenseContext2. Otherwise the design-time or plain path at the else
                // branch is used.
                if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
                    // LicenseManager.CurrentContext is process-wide. Locking on its type keeps two
                    // threads from swapping the context at the same time.
                    lock (typeof(LicenseManager)) {
                        // Saved so the finally block can put the caller's context back.
                        LicenseContext currentContext = LicenseManager.CurrentContext;

                        try {
                            // CurrentContext has to be assigned before LockContext, because
                            // LicenseManager refuses to change the context while it is locked.
                            LicenseManager.CurrentContext = new RuntimeLicenseContext2();
                            LicenseManager.LockContext(licenseManagerLock);
                            // In this branch the returned License is not kept and any failure is
                            // swallowed, so lob stays null and construction goes on.
                            LicenseManager.Validate(typeof(Wsserver), this);
                        } catch (Exception) {
                        } finally {
                            // The unlock must come before the restore on the next line, since the
                            // context cannot be reassigned while locked.
                            LicenseManager.UnlockContext(licenseManagerLock);
                            LicenseManager.CurrentContext = currentContext;
                        }
                    }
                } else {
                    // LicenseManager.Validate throws a LicenseException when no valid license is
                    // found, and that propagates out of the constructor. On success the License is
                    // held in lob until MyDispose.
                    lob = LicenseManager.Validate(typeof(Wsserver), this);
                }
            }
        }
        #endregion
        #region Properties

		/// <summary>
		/// Information about the component. Click to visit the product web page.
		/// </summary>
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("GardeLia 2022 - www.nsoftware.com")]
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.async.GardeLia.AboutWsserverTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]

		public string About {
			// Always returns the same text. The setter discards its value, so designer-serialized
			// assignments have no effect.
			get { return "GardeLia 2022 [Build 8648]"; }
			set { }
		}

		/// <summary>
		/// Runtime license key (derived automatically from the development license).
		/// </summary>
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[Category("WSServer")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]

		public string RuntimeLicense {
			// A cached non-empty rtk is returned as is. Otherwise the key is looked up once
			// through LicenseHelper.t and cached, and any exception leaves the result as "".
			get {
                if (rtk != null && rtk.Length > 0)
                    return rtk;

                try {
                    int c = 0;
                    // c is passed by reference only to satisfy the call, and its value is not used
                    // afterwards.
                    rtk = LicenseHelper.t(10, typeof(Wsserver), ref c);
				} catch(Exception) {}
                return rtk ?? "";
			}
			// Null or "" leaves the current key unchanged. For "-", the first test stores "-" and
			// the second then clears rtk to null, so the getter looks the key up again.
			set {
                if (value != null && value.Length > 0)
				    rtk = value;

                if (value == "-")
                    rtk = null;
			}
		}

        /// <summary>
        /// Only the first successful call per instance runs the check. rtk_pass is set after
        /// LicenseHelper.j returns, so if that call throws, the flag stays false and the next
        /// method call tries again.
        /// </summary>
        private void RTKCheck() {
            if (!rtk_pass) {
                LicenseHelper.j(10, typeof(Wsserver), rtk);
                rtk_pass = true;
            }
        }

        /// <summary>
        /// Runs on every Dispose call, not only the first. lob is cleared after disposal so a
        /// second call skips it.
        /// </summary>
        private void MyDispose() {
            if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}

			if (obj != null)
				obj.Dispose();
        }

        /// <summary>
        /// MyDispose runs before the semaphore cleanup. base.Dispose sits in finally, so
        /// component-level disposal still happens if the engine or license disposal throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                MyDispose();
                if (!disposed) {
                    // disposed is set before the semaphores are disposed. Async calls that check
                    // it afterwards skip WaitAsync and Release on those semaphores.
                    disposed = true;
                    ChangeLineModeGuard.Dispose();
                    ConfigGuard.Dispose();
                    DisconnectGuard.Dispose();
                    DoEventsGuard.Dispose();
                    InterruptGuard.Dispose();
                    PingGuard.Dispose();
                    SendGuard.Dispose();
                    SendBytesGuard.Dispose();
                    SendFileGuard.Dispose();
                    SendTextGuard.Dispose();
                    SetUploadStreamGuard.Dispose();
                    ShutdownGuard.Dispose();
                    StartListeningGuard.Dispose();
                    StopListeningGuard.Dispose();
                }
            }
            finally {
                base.Dispose(disposing);
            }
        }

        #endregion

        #region Events
		/// <summary>
		/// Fired when a WebSocket is successfully opened.
		/// </summary>
		[Description("Fired when a WebSocket is successfully opened.")]
		public event EventHandler<WsserverConnectedEventArgs> OnConnected;
		/// <summary>
		/// Hidden from editor browsing. It raises OnConnected for a newly opened connection, and
		/// like every Fire method it builds no event args at all when no handler is attached.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(string connectionId)
		{
			if (OnConnected != null)
			{
				// The Charset value from obj.p() is copied into every event args object built in
				// this region.
				WsserverConnectedEventArgs e = new WsserverConnectedEventArgs();
                // these lines are included where necessary to convert string data

                e.Charset = obj.p();

                e._ConnectionId = connectionId;
			
				try
				{
                    // A handler is posted through InvokeEvent only when InvokeThrough is set and
                    // differs from the current thread's context. On that same context it is called
                    // inline, which avoids posting to a context and then waiting on that context's
                    // own thread.
                    if (invoker != null && (invoker != SynchronizationContext.Current))
                    {
                        InvokeEvent(OnConnected, e);
                    }
                    else
                    {
					OnConnected(this, e);
                    }
				}
				catch(Exception ex)
				{
					// A throwing handler never escapes. Its exception is wrapped with code -1,
					// reported through OnError via ReportEventError, and then handed to obj.s.
					EngineException exception = new EngineException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
					ReportEventError(exception);
					obj.s(exception);
				}
			}
		}
		/// <summary>
		/// This event is fired when a request for connection comes from a remote host.
		/// </summary>
		[Description("This event is fired when a request for connection comes from a remote host.")]
		public event EventHandler<WsserverConnectionRequestEventArgs> OnConnectionRequest;
		/// <summary>
		/// accept is a one-element array used as an in/out parameter. Element 0 must exist because
		/// it seeds e._Accept.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionRequest(string address, int port, bool[] accept)
		{
			if (OnConnectionRequest != null)
			{
				WsserverConnectionRequestEventArgs e = new WsserverConnectionRequestEventArgs();
                // these lines are included where necessary to convert string data

                e.Charset = obj.p();

                e._Address = address;

                e._Port = port;
                // The caller's current decision is copied in, so a handler that leaves Accept
                // alone returns it unchanged.
                e._Accept = accept[0];
			
				try
				{
                    if (invoker != null && (invoker != SynchronizationContext.Current))
                    {
                        InvokeEvent(OnConnectionRequest, e);
                    }
                    else
                    {
					OnConnectionRequest(this, e);
                    }
				}
				catch(Exception ex)
				{
					EngineException exception = new EngineException(ex, -1, "An unhandled error occurred in the ConnectionRequest event handler: " + ex.Message);
					ReportEventError(exception);
					obj.s(exception);
				}
				// Copied back after the catch. Even when the handler throws, whatever it stored in
				// _Accept before throwing is returned in accept[0]. With no handler attached the
				// array is not touched.
				accept[0] = e._Accept;
			}
		}
		/// <summary>
		/// Fired when data is received.
		/// </summary>
		[Description("Fired when data is received.")]
		public event EventHandler<WsserverDataInEventArgs> OnDataIn;
		/// <summary>
		/// Raises OnDataIn for received data. The EOM and EOL flags are passed through as given.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDataIn(string connectionId, int dataFormat, byte[] text, bool EOM, bool EOL)
		{
			if (OnDataIn != null)
			{
				WsserverDataInEventArgs e = new WsserverDataInEventArgs();
                // these lines are included where necessary to convert string data

                e.Charset = obj.p();

                e._ConnectionId = connectionId;
                e._DataFormat = dataFormat;

                // The array reference is stored as is, so the handler sees the same bytes the
                // caller holds and no copy is made here.
                e._TextB = text;
                e._EOM = EOM;
                e._EOL = EOL;
			
				try
				{
                    if (invoker != null && (invoker != SynchronizationContext.Current))
                    {
                        InvokeEvent(OnDataIn, e);
                    }
                    else
                    {
					OnDataIn(this, e);
                    }
				}
				catch(Exception ex)
				{
					EngineException exception = new EngineException(ex, -1, "An unhandled error occurred in the DataIn event handler: " + ex.Message);
					ReportEventError(exception);
					obj.s(exception);
				}
			}
		}
		/// <summary>
		/// Fired when a WebSocket connection is disconnected.
		/// </summary>
		[Description("Fired when a WebSocket connection is disconnected.")]
		public event EventHandler<WsserverDisconnectedEventArgs> OnDisconnected;
		/// <summary>
		/// Raises OnDisconnected with the close status code and description supplied by the caller.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(string connectionId, int statusCode, string description)
		{
			if (OnDisconnected != null)
			{
				WsserverDisconnectedEventArgs e = new WsserverDisconnectedEventArgs();
                // these lines are included where necessary to convert string data

                e.Charset = obj.p();

                e._ConnectionId = connectionId;
                e._StatusCode = statusCode;


                e._Description = description;

			
				try
				{
                    if (invoker != null && (invoker != SynchronizationContext.Current))
                    {
                        InvokeEvent(OnDisconnected, e);
                    }
                    else
                    {
					OnDisconnected(this, e);
                    }
				}
				catch(Exception ex)
				{
					EngineException exception = new EngineException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
					ReportEventError(exception);
					obj.s(exception);
				}
			}
		}
		/// <summary>
		/// Information about errors during data delivery.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event EventHandler<WsserverErrorEventArgs> OnError;
		/// <summary>
		/// Raises OnError for a connection-level failure.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(string connectionId, int errorCode, string description)
		{
			if (OnError != null)
			{
				WsserverErrorEventArgs e = new WsserverErrorEventArgs();
                // these lines are included where necessary to convert string data

                e.Charset = obj.p();

                e._ConnectionId = connectionId;
                e._ErrorCode = errorCode;


                e._Description = description;

			
				try
				{
                    if (invoker != null && (invoker != SynchronizationContext.Current))
                    {
                        InvokeEvent(OnError, e);
                    }
                    else
                    {
					OnError(this, e);
                    }
				}
				catch(Exception ex)
				{
					// Unlike the other Fire methods, this catch does not call ReportEventError,
					// which would raise OnError again for a fault that OnError itself raised. Only
					// obj.s receives it.
					EngineException exception = new EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.s(exception);
				}
			}
		}
		/// <summary>
		/// Fires once for each log message.
		/// </summary>
		[Description("Fires once for each log message.")]
		public event EventHandler<WsserverLogEventArgs> OnLog;
		/// <summary>
		/// Raises OnLog. logLevel and logType are passed through unchanged, with no filtering here.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(string connectionId, int logLevel, string message, string logType)
		{
			if (OnLog != null)
			{
				WsserverLogEventArgs e = new WsserverLogEventArgs();
                // these lines are included where necessary to convert string data

                e.Charset = obj.p();

                e._ConnectionId = connectionId;
                e._LogLevel = logLevel;

                e._Message = message;

                e._LogType = logType;

			
				try
				{
                    if (invoker != null && (invoker != SynchronizationContext.Current))
                    {
                        InvokeEvent(OnLog, e);
                    }
                    else
                    {
					OnLog(this, e);
                    }
				}
				catch(Exception ex)
				{
					EngineException exception = new EngineException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
					ReportEventError(exception);
					obj.s(exception);
				}
			}
		}
		/// <summary>
		/// Fired when a ping request or response is received.
		/// </summary>
		[Description("Fired when a ping request or response is received.")]
		public event EventHandler<WsserverPingEventArgs> OnPing;
		/// <summary>
		/// Raises OnPing. response tells the handler whether the frame answers a ping or requests
		/// one, and the payload array is passed by reference.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePing(string connectionId, byte[] payload, bool response)
		{
			if (OnPing != null)
			{
				WsserverPingEventArgs e = new WsserverPingEventArgs();
                // these lines are included where necessary to convert string data

                e.Charset = obj.p();

                e._ConnectionId = connectionId;

                e._PayloadB = payload;
                e._Response = response;
			
				try
				{
                    if (invoker != null && (invoker != SynchronizationContext.Current))
                    {
                        InvokeEvent(OnPing, e);
                    }
                    else
                    {
					OnPing(this, e);
                    }
				}
				catch(Exception ex)
				{
					EngineException exception = new EngineException(ex, -1, "An unhandled error occurred in the Ping event handler: " + ex.Message);
					ReportEventError(exception);
					obj.s(exception);
				}
			}
		}
		/// <summary>
		/// This event is fired when the component is ready to send data.
		/// </summary>
		[Description("This event is fired when the component is ready to send data.")]
		public event EventHandler<WsserverReadyToSendEventArgs> OnReadyToSend;
		/// <summary>
		/// Raises OnReadyToSend with only the connection id.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireReadyToSend(string connectionId)
		{
			if (OnReadyToSend != null)
			{
				WsserverReadyToSendEventArgs e = new WsserverReadyToSendEventArgs();
                // these lines are included where necessary to convert string data

                e.Charset = obj.p();

                e._ConnectionId = connectionId;
			
				try
				{
                    if (invoker != null && (invoker != SynchronizationContext.Current))
                    {
                        InvokeEvent(OnReadyToSend, e);
                    }
                    else
                    {
					OnReadyToSend(this, e);
                    }
				}
				catch(Exception ex)
				{
					EngineException exception = new EngineException(ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex.Message);
					ReportEventError(exception);
					obj.s(exception);
				}
			}
		}
		/// <summary>
		/// This event is fired when the client presents its credentials to the server.
		/// </summary>
		[Description("This event is fired when the client presents its credentials to the server.")]
		public event EventHandler<WsserverSSLClientAuthenticationEventArgs> OnSSLClientAuthentication;
		/// <summary>
		/// Raises OnSSLClientAuthentication. Like FireConnectionRequest, it uses accept[0] as an
		/// in/out flag that the handler may flip to reject or admit the client certificate.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (OnSSLClientAuthentication != null)
			{
				WsserverSSLClientAuthenticationEventArgs e = new WsserverSSLClientAuthenticationEventArgs();
                // these lines are included where necessary to convert string data

                e.Charset = obj.p();

                e._ConnectionId = connectionId;

                e._CertEncodedB = certEncoded;

                e._CertSubject = certSubject;

                e._CertIssuer = certIssuer;

                e._Status = status;

                e._Accept = accept[0];
			
				try
				{
                    if (invoker != null && (invoker != SynchronizationContext.Current))
                    {
                        InvokeEvent(OnSSLClientAuthentication, e);
                    }
                    else
                    {
					OnSSLClientAuthentication(this, e);
                    }
				}
				catch(Exception ex)
				{
					EngineException exception = new EngineException(ex, -1, "An unhandled error occurred in the SSLClientAuthentication event handler: " + ex.Message);
					ReportEventError(exception);
					obj.s(exception);
				}
				// Written after the catch, so a handler's last assignment to _Accept is returned
				// even if it later throws.
				accept[0] = e._Accept;
			}
		}
		/// <summary>
		/// This event fires when a Secure Sockets Layer (SSL) connection is requested.
		/// </summary>
		[Description("This event fires when a Secure Sockets Layer (SSL) connection is requested.")]
		public event EventHandler<WsserverSSLConnectionRequestEventArgs> OnSSLConnectionRequest;
		/// <summary>
		/// Raises OnSSLConnectionRequest. The four one-element arrays let the handler replace the
		/// certificate store type, store, password and subject for this connection, and every array
		/// must have an element 0.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject)
		{
			if (OnSSLConnectionRequest != null)
			{
				WsserverSSLConnectionRequestEventArgs e = new WsserverSSLConnectionRequestEventArgs();
                // these lines are included where necessary to convert string data

                e.Charset = obj.p();

                e._ConnectionId = connectionId;

                e._SupportedCipherSuites = supportedCipherSuites;

                e._SupportedSignatureAlgs = supportedSignatureAlgs;
                e._CertStoreType = certStoreType[0];

                e._CertStore = certStore[0];

                e._CertPassword = certPassword[0];

                e._CertSubject = certSubject[0];
			
				try
				{
                    if (invoker != null && (invoker != SynchronizationContext.Current))
                    {
                        InvokeEvent(OnSSLConnectionRequest, e);
                    }
                    else
                    {
					OnSSLConnectionRequest(this, e);
                    }
				}
				catch(Exception ex)
				{
					EngineException exception = new EngineException(ex, -1, "An unhandled error occurred in the SSLConnectionRequest event handler: " + ex.Message);
					ReportEventError(exception);
					obj.s(exception);
				}
				// All four values are copied back after the handler, whether or not it threw.
				// Values it did not change return as they came in.
				certStoreType[0] = e._CertStoreType;
				certStore[0] = e._CertStore;
				certPassword[0] = e._CertPassword;
				certSubject[0] = e._CertSubject;
			}
		}
		/// <summary>
		/// This event is fired to show the progress of the secure connection.
		/// </summary>
		[Description("This event is fired to show the progress of the secure connection.")]
		public event EventHandler<WsserverSSLStatusEventArgs> OnSSLStatus;
		/// <summary>
		/// Raises OnSSLStatus with a progress message for the secure connection.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string connectionId, string message)
		{
			if (OnSSLStatus != null)
			{
				WsserverSSLStatusEventArgs e = new WsserverSSLStatusEventArgs();
                // these lines are included where necessary to convert string data

                e.Charset = obj.p();

                e._ConnectionId = connectionId;

                e._Message = message;

			
				try
				{
                    if (invoker != null && (invoker != SynchronizationContext.Current))
                    {
                        InvokeEvent(OnSSLStatus, e);
                    }
                    else
                    {
					OnSSLStatus(this, e);
                    }
				}
				catch(Exception ex)
				{
					EngineException exception = new EngineException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					ReportEventError(exception);
					obj.s(exception);
				}
			}
		}
		/// <summary>
		/// Fired when a client attempts to open a WebSocket.
		/// </summary>
		[Description("Fired when a client attempts to open a WebSocket.")]
		public event EventHandler<WsserverWebSocketOpenRequestEventArgs> OnWebSocketOpenRequest;
		/// <summary>
		/// Raises OnWebSocketOpenRequest. The request details are read-only inputs, while
		/// subProtocols, statusCode and responseHeaders are one-element in/out arrays the handler
		/// can change to shape the handshake response.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireWebSocketOpenRequest(string connectionId, string requestURI, string hostHeader, string originHeader, string[] subProtocols, string extensions, string requestHeaders, int[] statusCode, string[] responseHeaders)
		{
			if (OnWebSocketOpenRequest != null)
			{
				WsserverWebSocketOpenRequestEventArgs e = new WsserverWebSocketOpenRequestEventArgs();
                // these lines are included where necessary to convert string data

                e.Charset = obj.p();

                e._ConnectionId = connectionId;

                e._RequestURI = requestURI;
                e._HostHeader = hostHeader;
                e._OriginHeader = originHeader;
                e._SubProtocols = subProtocols[0];

                e._Extensions = extensions;

                e._RequestHeaders = requestHeaders;
                e._StatusCode = statusCode[0];
                e._ResponseHeaders = responseHeaders[0];
			
				try
				{
                    if (invoker != null && (invoker != SynchronizationContext.Current))
                    {
                        InvokeEvent(OnWebSocketOpenRequest, e);
                    }
                    else
                    {
					OnWebSocketOpenRequest(this, e);
                    }
				}
				catch(Exception ex)
				{
					EngineException exception = new EngineException(ex, -1, "An unhandled error occurred in the WebSocketOpenRequest event handler: " + ex.Message);
					ReportEventError(exception);
					obj.s(exception);
				}
				// Only these three outputs are written back. Changes to other fields of e are not
				// returned to the caller.
				subProtocols[0] = e._SubProtocols;
				statusCode[0] = e._StatusCode;
				responseHeaders[0] = e._ResponseHeaders;
			}
		}
        #endregion

        #region Event processing

        /// <summary>
        /// Builds an OnError args object with only the code and description, leaving ConnectionId
        /// and Charset unset. It calls OnError directly on the current thread, bypassing
        /// InvokeThrough, and an exception from that handler is not caught here.
        /// </summary>
        private void ReportEventError(EngineException ce) {
            if (OnError != null) {
                WsserverErrorEventArgs e = new WsserverErrorEventArgs();
                e._ErrorCode = ce.P();
                e._Description = ce.X();
                OnError(this, e);
            }
        }

        /// <summary>
        /// Null by default, which makes every Fire method call its handlers on the thread that
        /// called it.
        /// </summary>
        private SynchronizationContext invoker = null;
        [Browsable(true)]
        [DefaultValue(null)]
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        public SynchronizationContext InvokeThrough {
            get { return invoker; }
            set { invoker = value; }
        }
        /// <summary>
        /// Holding the syncObj lock for the whole post-and-wait means only one marshaled handler
        /// runs at a time across all threads. The calling thread stays blocked until the posted
        /// delegate has finished.
        /// </summary>
        private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
            lock(syncObj) {
                bool finished = false;
                // An exception thrown by the handler is kept and rethrown after the wait, so it
                // reaches the catch in the calling Fire method; finished is still set so the
                // wait loop ends.
                System.Exception handlerError = null;
                // DynamicInvoke wraps a handler's exception in a TargetInvocationException, which
                // is why the catch below takes InnerException when present.
                invoker.Post(delegate(object state) {
                    try {
                        onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
                    }
                    catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
                    finally {
                        finished = true;
                    }
                }, null);
                // Polls by calling ThreadWaiter.a with syncObj and 10 until the posted delegate
                // sets finished.
                while (!finished) {
                    ThreadWaiter.a(syncObj, 10);
                }
                if (handlerError != null) throw handlerError;
            }
        }

        /// <summary>
        /// Both accessors go straight to obj with no local field. Unlike the other properties, an
        /// EngineException here is not rethrown as GardeLiaWsserverException.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        public object SyncRoot {
            set { obj.m(value); }
            get { return obj.X(); }
        }
        #endregion

        #region Runtime-only properties/events
		/// <summary>
		/// This property includes the maximum number of pending connections maintained by the Transmission Control Protocol (TCP)/IP subsystem.
		/// </summary>
		[Description("This property includes the maximum number of pending connections maintained by the Transmission Control Protocol (TCP)/IP subsystem.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("WSServer")]
		[DefaultValue(5)]
		public int ConnectionBacklog {
			// The getter reads obj.F() and the setter calls obj.o. Every property below uses the
			// same try/catch that rethrows EngineException as GardeLiaWsserverException with the
			// engine exception inside.
			get {
				try {
				return obj.F();
				}
				catch(EngineException e) {
					throw new GardeLiaWsserverException(e);
				}
			}
			set {
				try {
					obj.o(value);
				}
				catch(EngineException e) {
					throw new GardeLiaWsserverException(e);
				}
			}
		}

        /// <summary>
		/// A collection of currently connected WebSocket clients.
		/// </summary>
		[Description("A collection of currently connected WebSocket clients.")]
        [Category("WSServer")]
        [Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public WSConnectionMap Connections {
            get {
    			try {
                    // Each read builds a new WSConnectionMap around obj.qT(), so two reads return
                    // distinct wrapper objects.
                    return new WSConnectionMap(obj.qT());
    			}
    			catch(EngineException e) {
    				throw new GardeLiaWsserverException(e);
    			}
			}
		}

		/// <summary>
		/// An initial timeout value to be used by incoming connections.
		/// </summary>
		[Description("An initial timeout value to be used by incoming connections.")]
		[Category("WSServer")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(0)]
		public int DefaultTimeout {
			get {
				try {
				// Read through the IServerTimeouts view of obj, but written through obj.j, the
				// same call the constructor makes with 0.
				return ((IServerTimeouts)obj).r();
				}
				catch(EngineException e) {
					throw new GardeLiaWsserverException(e);
				}
			}
			set {
				try {
					obj.j(value);
				}
				catch(EngineException e) {
					throw new GardeLiaWsserverException(e);
				}
			}
		}

		/// <summary>
		/// If set to True, the component accepts incoming connections on LocalPort.
		/// </summary>
		[Description("If set to True, the component accepts incoming connections on LocalPort.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("WSServer")]
		[DefaultValue(false)]
		public bool Listening {
			get {
				try {
				// There is no setter. Listening changes only through StartListening and
				// StopListening.
				return ((IListeningState)obj).r();
				}
				catch(EngineException e) {
					throw new GardeLiaWsserverException(e);
				}
			}
		}

		/// <summary>
		/// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[Category("WSServer")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string LocalHost {
			get {
				try {
				// The getter reads obj.xZ() and the setter calls obj.xm with the value unchanged.
				return obj.xZ();
				}
				catch(EngineException e) {
					throw new GardeLiaWsserverException(e);
				}
			}
			set {
				try {
					obj.xm(value);
				}
				catch(EngineException e) {
					throw new GardeLiaWsserverException(e);
				}
			}
		}

		/// <summary>
		/// This property includes the Transmission Control Protocol (TCP) port in the local host where the component listens.
		/// </summary>
		[Description("This property includes the Transmission Control Protocol (TCP) port in the local host where the component listens.")]
		[Category("WSServer")]
        [Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(0)]
		public int LocalPort {
			get {
				try {
				// The getter reads obj.aD() and the setter calls obj.xI, which the constructor
				// calls with 0.
				return obj.aD();
				}
				catch(EngineException e) {
					throw new GardeLiaWsserverException(e);
				}
			}
			set {
				try {
					obj.xI(value);
				}
				catch(EngineException e) {
					throw new GardeLiaWsserverException(e);
				}
			}
		}

		/// <summary>
		/// If set to True, the server asks the client(s) for a certificate.
		/// </summary>
		[Description("If set to True, the server asks the client(s) for a certificate.")]
		[Category("WSServer")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(false)]
		public bool SSLAuthenticateClients {
			get {
				try {
				// The getter reads obj.xO() and the setter calls obj.xs, which the constructor
				// calls with false.
				return obj.xO();
				}
				catch(EngineException e) {
					throw new GardeLiaWsserverException(e);
				}
			}
			set {
				try {
					obj.xs(value);
				}
				catch(EngineException e) {
					throw new GardeLiaWsserverException(e);
				}
			}
		}

		/// <summary>
		/// The certificate to be used during SSL negotiation.
		/// </summary>
		[Description("The certificate to be used during SSL negotiation.")]
        [Category("WSServer")]
		[Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(true)]
		public Certificate SSLCert {
			get {
				try {
					// A null handle maps to a null Certificate. Otherwise each read wraps the
					// handle in a new Certificate object.
					CertificateHandle2 handle = obj.xg();
					return handle != null ? new Certificate(handle) : null;
				}
				catch(EngineException e) {
					throw new GardeLiaWsserverException(e);
				}
			}
			set {
				try {
					// null is passed through as null. Otherwise the Certificate's unwrapped handle
					// is handed to obj.jj.
					obj.jj(value != null ? value.Unwrap() : null);
				}
				catch(EngineException e) {
					throw new GardeLiaWsserverException(e);
				}
			}
		}
		/// <summary>
		/// The designer calls this by naming convention and serializes SSLCert only when a
		/// certificate is set. It reads the SSLCert getter, so it can throw
		/// GardeLiaWsserverException.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return SSLCert != null;
		}

		#endregion
        #region Methods
        /// <summary>
		/// ChangeLineMode modifies the line mode settings on a single connection.
		/// </summary>
		public Task ChangeLineMode(string connectionId, bool lineMode) {
			// Each token-less overload passes CancellationToken.None, so the call can then be
			// neither canceled while waiting for its guard nor during the engine call.
			return ChangeLineMode(connectionId, lineMode, CancellationToken.None);
		}
		/// <summary>
		/// ChangeLineMode modifies the line mode settings on a single connection.
		/// </summary>
		public async Task ChangeLineMode(string connectionId, bool lineMode, CancellationToken cancellationToken)
		{
            // Every async method runs the license check first, before waiting on its guard. Each
            // method has its own guard, so calls to the same method run one at a time, while
            // different methods can overlap.
            RTKCheck();
            bool acquired = false;
            try {
				// Once disposed, the guard is skipped. acquired stays false, so the finally block
				// does not release it.
				if (!this.disposed) {
                    // If the token is canceled before the slot is free, WaitAsync throws
                    // OperationCanceledException. That is not an EngineException, so it reaches
                    // the caller unwrapped, and nothing is released because acquired is still
                    // false.
                    await ChangeLineModeGuard.WaitAsync(cancellationToken);
                    acquired = true;
                }

                // The token goes to obj.c right before the engine call. The finally block resets
                // it to CancellationToken.None whether the call succeeded or failed.
                obj.c(cancellationToken);
                // The connection id is passed as object together with the requested line mode.
                await obj.ReceiveAsync((object)connectionId, lineMode);
			}
			catch(EngineException e) {
                // A cancellation found in the chain is rethrown as is. Any other engine failure
                // falls through to the wrap on the next line.
                CheckCancelException(e);
				throw new GardeLiaWsserverException(e);
			}
            finally {
                obj.c(CancellationToken.None);

				if (!this.disposed && acquired)
                    ChangeLineModeGuard.Release();
			}
		}

		/// <summary>
		/// This method sets or retrieves a configuration setting.
		/// </summary>
		public Task<string> Config(string configurationString) {
			return Config(configurationString, CancellationToken.None);
		}
		/// <summary>
		/// This method sets or retrieves a configuration setting.
		/// </summary>
		public async Task<string> Config(string configurationString, CancellationToken cancellationToken)
		{
			// The first three keys are answered without touching the engine, the guard or the
			// license check. The match is exact and case-sensitive, so "nodeid" falls through to
			// the engine.
			string config;
			if (configurationString == "NodeID")
				return NodeIdentity2.g();
			if (configurationString == "BuildInfo")
				return "22.0.8648";
			if (configurationString == "MajorVersion")
				return "22";
            // "LicenseInfo" is answered from LicenseHelper.j with the current rtk and returned at
            // once. A string starting with UseFIPSCompliantAPI in any case, after leading
            // whitespace, with an '=' past the first character, first calls LicenseHelper.t(rtk)
            // and then continues to the engine. For example, "  usefipscompliantapi=true" matches,
            // while a bare "UseFIPSCompliantAPI" does not.
            if (configurationString == "LicenseInfo")
                return LicenseHelper.j(10, typeof(Wsserver), rtk, "");
			else if (configurationString != null && configurationString.TrimStart(new Char[0]).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
				LicenseHelper.t(rtk);

            // Every string not answered above takes the guarded path.
            RTKCheck();
            bool acquired = false;
            try {
				if (!this.disposed)
                    { await ConfigGuard.WaitAsync(cancellationToken); acquired = true; }

                obj.c(cancellationToken);
                // The engine's answer is returned for both reads and assignments of a setting.
                config = await obj.k(configurationString);
				return config;
			}
			catch(EngineException e) {
                CheckCancelException(e);
				throw new GardeLiaWsserverException(e);
			}
            finally {
                obj.c(CancellationToken.None);

				if (!this.disposed && acquired)
                    ConfigGuard.Release();
			}
		}

		/// <summary>
		/// Closes the WebSocket connection either initiated from either side.
		/// </summary>
		public Task Disconnect(string connectionId) {
			return Disconnect(connectionId, CancellationToken.None);
		}
		/// <summary>
		/// Closes the WebSocket connection either initiated from either side.
		/// </summary>
		public async Task Disconnect(string connectionId, CancellationToken cancellationToken)
		{
            RTKCheck();
            bool acquired = false;
            try {
				if (!this.disposed)
                    { await DisconnectGuard.WaitAsync(cancellationToken); acquired = true; }

                obj.c(cancellationToken);

                // Passes the connection id to obj.CloseAsync. The rest of the guard and token
                // handling is the same as in ChangeLineMode.
                await obj.CloseAsync(connectionId);
			}
			catch(EngineException e) {
                CheckCancelException(e);
				throw new GardeLiaWsserverException(e);
			}
            finally {
                obj.c(CancellationToken.None);

				if (!this.disposed && acquired)
                    DisconnectGuard.Release();
			}
		}

		/// <summary>
		/// ProcessUserEvents void DoEvents() is similar to the Windows DOEvents() functions, and will cause the GardeLia to yield execution so Windows can process other messages if any exist.
		/// </summary>
		public Task DoEvents() {
			return DoEvents(CancellationToken.None);
		}
		/// <summary>
		/// ProcessUserEvents void DoEvents() is similar to the Windows DOEvents() functions, and will cause the GardeLia to yield execution so Windows can process other messages if any exist.
		/// </summary>
		public async Task DoEvents(CancellationToken cancellationToken)
		{
            RTKCheck();
            bool acquired = false;
            try {
				if (!this.disposed)
                    { await DoEventsGuard.WaitAsync(cancellationToken); acquired = true; }

                obj.c(cancellationToken);
                // Takes no connection id, so it acts on the engine as a whole.
                await obj.t();
			}
			catch(EngineException e) {
                CheckCancelException(e);
				throw new GardeLiaWsserverException(e);
			}
            finally {
                obj.c(CancellationToken.None);

				if (!this.disposed && acquired)
                    DoEventsGuard.Release();
			}
		}

		/// <summary>
		/// Interrupts a blocking read or send operation.
		/// </summary>
		public Task Interrupt(string connectionId) {
			return Interrupt(connectionId, CancellationToken.None);
		}
		/// <summary>
		/// Interrupts a blocking read or send operation.
		/// </summary>
		public async Task Interrupt(string connectionId, CancellationToken cancellationToken)
		{
            RTKCheck();
            bool acquired = false;
            try {
				if (!this.disposed)
                    { await InterruptGuard.WaitAsync(cancellationToken); acquired = true; }

                obj.c(cancellationToken);

                // Passes only the connection id to obj.V.
                await obj.V(connectionId);
			}
			catch(EngineException e) {
                CheckCancelException(e);
				throw new GardeLiaWsserverException(e);
			}
            finally {
                obj.c(CancellationToken.None);

				if (!this.disposed && acquired)
                    InterruptGuard.Release();
			}
		}

		/// <summary>
		/// This method sends a Ping control frame.
		/// </summary>
		public Task Ping(string connectionId) {
			return Ping(connectionId, CancellationToken.None);
		}
		/// <summary>
		/// This method sends a Ping control frame.
		/// </summary>
		public async Task Ping(string connectionId, CancellationToken cancellationToken)
		{
            // Guarded by PingGuard, so two Ping calls wait for each other even when they target
            // different connections.
            RTKCheck();
            bool acquired = false;
            try {
				if (!this.disposed)
                    { await PingGuard.WaitAsync(cancellationToken); acquired = true; }

                obj.c(cancellationToken);

                await obj.DisconnectAsync(connectionId);
			}
			catch(EngineException e) {
                CheckCancelException(e);
				throw new GardeLiaWsserverException(e);
			}
            finally {
                obj.c(CancellationToken.None);

				if (!this.disposed && acquired)
                    PingGuard.Release();
			}
		}

		/// <summary>
		/// Sends a byte array payload as an unfragmented data frame.
		/// </summary>
		public Task Send(string connectionId, byte[] data) {
			return Send(connectionId, data, CancellationToken.None);
		}
		/// <summary>
		/// Sends a byte array payload as an unfragmented data frame.
		/// </summary>
		public async Task Send(string connectionId, byte[] data, CancellationToken cancellationToken)
		{
            RTKCheck();
            bool acquired = false;
            try {
				if (!this.disposed)
                    { await SendGuard.WaitAsync(cancellationToken); acquired = true; }

                obj.c(cancellationToken);
                // The connection id is passed as object with the data array. Send and SendBytes
                // have separate guards, so one of each can be in flight at once.
                await obj.K((object)connectionId, data);
			}
			catch(EngineException e) {
                CheckCancelException(e);
				throw new GardeLiaWsserverException(e);
			}
            finally {
                obj.c(CancellationToken.None);

				if (!this.disposed && acquired)
                    SendGuard.Release();
			}
		}

		/// <summary>
		/// Sends binary data as an unfragmented data frame.
		/// </summary>
		public Task SendBytes(string connectionId, byte[] data) {
			return SendBytes(connectionId, data, CancellationToken.None);
		}
		/// <summary>
		/// Sends binary data as an unfragmented data frame.
		/// </summary>
		public async Task SendBytes(string connectionId, byte[] data, CancellationToken cancellationToken)
		{
            RTKCheck();
            bool acquired = false;
            try {
				if (!this.disposed)
                    { await SendBytesGuard.WaitAsync(cancellationToken); acquired = true; }

                obj.c(cancellationToken);
                // The whole array goes to obj.i. The overload below takes an offset and length
                // instead.
                await obj.i((object)connectionId, data);
			}
			catch(EngineException e) {
                CheckCancelException(e);
				throw new GardeLiaWsserverException(e);
			}
            finally {
                obj.c(CancellationToken.None);

				if (!this.disposed && acquired)
                    SendBytesGuard.Release();
			}
		}
		/// <summary>
		/// SendBytes (async version)
		/// </summary>
		public async Task SendBytes(string connectionId, byte[] data, int offset, int lenData)
		{
            // This overload takes no CancellationToken, so its wait cannot be canceled, and it
            // never calls obj.c. It shares SendBytesGuard with the other SendBytes overloads, so
            // all of them exclude each other.
            RTKCheck();
            try {
				if (!this.disposed)
                    await SendBytesGuard.WaitAsync();

                // offset and lenData go to obj.y unchanged, and this method does no bounds check
                // against data.Length.
                await obj.y((object)connectionId, data, offset, lenData);
			}
			catch(EngineException e) {
                CheckCancelException(e);
				throw new GardeLiaWsserverException(e);
			}
            finally {
				if (!this.disposed)
                    SendBytesGuard.Release();
			}
		}

		/// <summary>
		/// Sends the contents of a file as an unfragmented data frame.
		/// </summary>
		public Task SendFile(string connectionId, string fileName) {
			return SendFile(connectionId, fileName, CancellationToken.None);
		}
		/// <summary>
		/// Sends the contents of a file as an unfragmented data frame.
		/// </summary>
		public async Task SendFile(string connectionId, string fileName, CancellationToken cancellationToken)
		{
            RTKCheck();
            bool acquired = false;
            try {
				if (!this.disposed)
                    { await SendFileGuard.WaitAsync(cancellationToken); acquired = true; }

                obj.c(cancellationToken);
                // The file name is passed to obj.SendMessageAsync along with the connection id.
                await obj.SendMessageAsync(connectionId, fileName);
			}
			catch(EngineException e) {
                CheckCancelException(e);
				throw new GardeLiaWsserverException(e);
			}
            finally {
                obj.c(CancellationToken.None);

				if (!this.disposed && acquired)
                    SendFileGuard.Release();
			}
		}

		/// <summary>
		/// Sends textual data as an unfragmented data frame.
		/// </summary>
		public Task SendText(string connectionId, string text) {
			return SendText(connectionId, text, CancellationToken.None);
		}
		/// <summary>
		/// Sends textual data as an unfragmented data frame.
		/// </summary>
		public async Task SendText(string connectionId, string text, CancellationToken cancellationToken)
		{
            RTKCheck();
            bool acquired = false;
            try {
				if (!this.disposed)
                    { await SendTextGuard.WaitAsync(cancellationToken); acquired = true; }

                obj.c(cancellationToken);
                // The text is passed as a string to obj.SendAsync, with no encoding done in this
                // method.
                await obj.SendAsync(connectionId, text);
			}
			catch(EngineException e) {
                CheckCancelException(e);
				throw new GardeLiaWsserverException(e);
			}
            finally {
                obj.c(CancellationToken.None);

				if (!this.disposed && acquired)
                    SendTextGuard.Release();
			}
		}

		/// <summary>
		/// Sets a stream containing data to be sent as an unfragmented data frame.
		/// </summary>
		public Task SetUploadStream(string connectionId, Stream stream) {
			return SetUploadStream(connectionId, stream, CancellationToken.None);
		}
		/// <summary>
		/// Sets a stream containing data to be sent as an unfragmented data frame.
		/// </summary>
		public async Task SetUploadStream(string connectionId, Stream stream, CancellationToken cancellationToken)
		{
            RTKCheck();
            bool acquired = false;
            try {
				if (!this.disposed)
                    { await SetUploadStreamGuard.WaitAsync(cancellationToken); acquired = true; }

                obj.c(cancellationToken);
                // The cast to StreamAdapter runs inside the try, but only EngineException is
                // caught. Any other exception from the cast or the call reaches the caller
                // unwrapped.
                await obj.j((object)connectionId, (StreamAdapter)(stream));
			}
			catch(EngineException e) {
                CheckCancelException(e);
				throw new GardeLiaWsserverException(e);
			}
            finally {
                obj.c(CancellationToken.None);

				if (!this.disposed && acquired)
                    SetUploadStreamGuard.Release();
			}
		}

		/// <summary>
		/// Shuts down the component with any outstanding data transmitted.
		/// </summary>
		public Task Shutdown() {
			return Shutdown(CancellationToken.None);
		}
		/// <summary>
		/// Shuts down the component with any outstanding data transmitted.
		/// </summary>
		public async Task Shutdown(CancellationToken cancellationToken)
		{
            RTKCheck();
            bool acquired = false;
            try {
				if (!this.disposed)
                    { await ShutdownGuard.WaitAsync(cancellationToken); acquired = true; }

                obj.c(cancellationToken);
                // Called through the IServerTimeouts view of obj, the same view DefaultTimeout
                // reads from.
                await ((IServerTimeouts)obj).q();
			}
			catch(EngineException e) {
                CheckCancelException(e);
				throw new GardeLiaWsserverException(e);
			}
            finally {
                obj.c(CancellationToken.None);

				if (!this.disposed && acquired)
                    ShutdownGuard.Release();
			}
		}

		/// <summary>
		/// StartListening initiates listening for incoming connections.
		/// </summary>
		public Task StartListening() {
			return StartListening(CancellationToken.None);
		}
		/// <summary>
		/// StartListening initiates listening for incoming connections.
		/// </summary>
		public async Task StartListening(CancellationToken cancellationToken)
		{
            RTKCheck();
            bool acquired = false;
            try {
				if (!this.disposed)
                    { await StartListeningGuard.WaitAsync(cancellationToken); acquired = true; }

                obj.c(cancellationToken);
                // Awaits obj.Y(). The Listening property reflects the result through its own
                // getter.
                await obj.Y();
			}
			catch(EngineException e) {
                CheckCancelException(e);
				throw new GardeLiaWsserverException(e);
			}
            finally {
                obj.c(CancellationToken.None);

				if (!this.disposed && acquired)
                    StartListeningGuard.Release();
			}
		}

		/// <summary>
		/// StopListening terminates listening for incoming connections.
		/// </summary>
		public Task StopListening() {
			return StopListening(CancellationToken.None);
		}
		/// <summary>
		/// StopListening terminates listening for incoming connections.
		/// </summary>
		public async Task StopListening(CancellationToken cancellationToken)
		{
            RTKCheck();
            bool acquired = false;
            try {
				if (!this.disposed)
                    { await StopListeningGuard.WaitAsync(cancellationToken); acquired = true; }

                obj.c(cancellationToken);
                // Awaits obj.P(). StopListening and StartListening have separate guards, so the
                // two can be in flight at the same time.
                await obj.P();
			}
			catch(EngineException e) {
                CheckCancelException(e);
				throw new GardeLiaWsserverException(e);
			}
            finally {
                obj.c(CancellationToken.None);

				if (!this.disposed && acquired)
                    StopListeningGuard.Release();
			}
		}

  #endregion
  #region SemaphoreSlims
    /// <summary>
    /// Each guard starts with one free slot and allows at most one, so it acts as an async mutex
    /// for its method. A Release without a matching wait would exceed the maximum and throw
    /// SemaphoreFullException. Field initializers run before the constructor body, so the guards
    /// exist even if engine setup fails.
    /// </summary>
    private SemaphoreSlim ChangeLineModeGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim ConfigGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim DisconnectGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim DoEventsGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim InterruptGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim PingGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim SendGuard = new SemaphoreSlim(1, 1);
    /// <summary>
    /// Shared by both SendBytes overloads, so a whole-array send and an offset/length send never
    /// run at the same time.
    /// </summary>
    private SemaphoreSlim SendBytesGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim SendFileGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim SendTextGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim SetUploadStreamGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim ShutdownGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim StartListeningGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim StopListeningGuard = new SemaphoreSlim(1, 1);
  #endregion

}

}
