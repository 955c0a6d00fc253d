/*
 * Wraps a Core.WebSocketServerHost so it can be used as a .NET component. Properties and methods
 * forward to that host and rethrow its SecureBlackboxErrorBase errors as public exception types.
 * The host calls back through the Fire* methods. Each one copies its arguments into a fresh
 * event-args object, runs the attached handlers, turns a handler exception into an OnError report
 * plus a SetError call on the host, and copies by-ref results back into the one-element arrays the
 * host passed. The rtk_pass flag lets most operations run a key check once before they proceed.
 * The *Async methods share the asyncMethodName field to refuse a new async call while another is
 * pending, and report through the matching *Completed event.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox
{
    public class WebSocketServer : global::System.IDisposable, Core.IHttpServerEvents, Core.IConnectionEvents, Core.ISupercoreEvents
    {
        /// <summary>
        /// Fallback for GetHttpContext: it always returns null, so GetHttpContext yields null
        /// whenever the static httpCtx field is unset.
        /// </summary>
        private static object GetHttpContextBase()
        {
            return null;
        }
        
        /// <summary>
        /// Prefers the static httpCtx value, falls back to GetHttpContextBase otherwise, and turns
        /// any exception raised on the way into a null result instead of letting it escape.
        /// </summary>
        private static object GetHttpContext()
        {
            try
            {
                return httpCtx != null ? httpCtx : GetHttpContextBase();
            }
            catch
            {
                return null;
            }
        }
        
        /// <summary>
        /// Chains to the two-argument constructor with no container and no rtk. Unless the
        /// feature-flag branch applies, rtk_pass then stays false and the key check runs on the
        /// first guarded method call.
        /// </summary>
        public WebSocketServer(): this(null, null)
        {
        }
        
        /// <summary>
        /// Chains with an rtk but no container, so the constructor checks the supplied value
        /// immediately instead of on first use, unless the feature-flag branch returns first.
        /// </summary>
        public WebSocketServer(string rtk): this(null, rtk)
        {
        }
        
        /// <summary>
        /// Chains with a container but no rtk, so the instance is registered with the container and
        /// the key check is deferred, as in the parameterless constructor.
        /// </summary>
        public WebSocketServer(IContainer container): this(container, null)
        {
        }

        /// <summary>
        /// Name of the *Async method whose task is still running; the empty string means none is
        /// pending. Each *Async method checks it before starting, sets it synchronously before the
        /// task is created, and clears it in the task's finally block.
        /// </summary>
        string asyncMethodName = "";
        
        /// <summary>
        /// The order of steps matters here. The instance is registered with the optional container,
        /// the host is built with this instance as its event sink and its defaults are applied, and
        /// only then is rtk_pass decided. Any SecureBlackboxErrorBase thrown while the host is
        /// built or configured is caught and dropped, so the constructor still reaches the key
        /// logic below.
        /// </summary>
        public WebSocketServer(IContainer container, string rtk)
        {
            // A null container skips registration. Otherwise a ContainerHandle wrapping this
            // instance is added, tying it to the container's component list.
            if (container != null)
            {
                container.Add(new ContainerHandle(this));
            }
            // Runs for every constructed instance, before the host object exists and before any
            // key value is forwarded through SetRtk.
            Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
            try
            {
                // The lock object must exist before the next line, because the host constructor
                // receives it alongside this instance.
                this.syncObj = new object();
                // Passing this lets the host raise events through the interfaces this class
                // implements, reaching the Fire* methods below. The same host is later exposed
                // through SyncRoot and every property.
                this.obj = new Core.WebSocketServerHost(this, syncObj);
                
                // Applies the same values that the public properties advertise in their
                // DefaultValue attributes: AuthTypes 0, FIPSMode false through SetDirty,
                // HandshakeTimeout 20000 ms (20 s), Host empty, Port 80, a port range of 0 to 0,
                // SessionTimeout 360000 ms (6 minutes) and WebsiteName "secureblackbox". A change
                // to one of these should be matched in the attribute on its property.
                this.obj.SetAuthMethods((int)(0));
                this.obj.SetDirty((bool)(false));
                this.obj.SetHandshakeTimeout((int)(20000));
                this.obj.SetHost((string)(""));
                this.obj.SetPort((int)(80));
                this.obj.SetPortRangeFrom((int)(0));
                this.obj.SetPortRangeTo((int)(0));
                this.obj.SetSessionTimeout((int)(360000));
                this.obj.SetCommonName((string)("secureblackbox"));
                
            }
            catch (Core.SecureBlackboxErrorBase)
            {
            }
            // When the feature flag reports support, rtk_pass is set and the constructor returns
            // at once. Any rtk argument is then neither stored nor checked nor forwarded, and
            // RuntimeLicense starts out empty.
            if (Core.FeatureFlags.IsSupported())
            {
                rtk_pass = true;
                return;
            }
            // With a non-null rtk, the value is stored before CheckKey so the field is populated
            // even if the check fails. rtk_pass becomes true only if CheckKey returns normally.
            // Passing an empty string still takes this branch, because only null is excluded.
            if (rtk != null)
            {
                this.rtk = rtk;
                // If CheckKey throws, the exception leaves the constructor. The later SetRtk call
                // is skipped and rtk_pass stays false.
                Core.RuntimeKeyStore.CheckKey(879, typeof(WebSocketServer), rtk);
                rtk_pass = true;
                Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
                return;
            }
        }
        
        private static readonly object licenseManagerLock = new object();
        
        /// <summary>
        /// Releases lob first, if present, and nulls it so a second call skips it. The host is
        /// disposed next. The obj field is not nulled, so calling MyDispose again reaches
        /// obj.Dispose again.
        /// </summary>
        private void MyDispose()
        {
            if (lob != null)
            {
                lob.Dispose();
                lob = null;
            }
            if (this.obj != null)
            {
                this.obj.Dispose();
            }
        }
        
        /// <summary>
        /// Value checked by CheckKey and forwarded by SetRtk. It is set by the constructor, the
        /// RuntimeLicense setter, or the getter's ReadKey fallback, and it stays null until one of
        /// them runs.
        /// </summary>
        private string rtk;
        /// <summary>
        /// Once true, every guarded method skips CheckKey. It is set only to true in this class, so
        /// changing RuntimeLicense after the first successful check does not trigger another check.
        /// </summary>
        private bool rtk_pass;
        
        /// <summary>
        /// Disposed and nulled in MyDispose when non-null.
        /// </summary>
        private global::System.ComponentModel.License lob;
        /// <summary>
        /// Static, so one value is shared by every instance. GetHttpContext returns it in
        /// preference to the fallback.
        /// </summary>
        private static object httpCtx = null;
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        [DefaultValue("")]
        [Description(@"Runtime license key (derived automatically from the development license).")]
        [Category("WebSocketServer")]
        public string RuntimeLicense
        {
            // Returns a cached non-empty rtk without touching the store. Otherwise it asks
            // RuntimeKeyStore.ReadKey, ignores any exception, forwards a non-empty result to
            // SetRtk, and returns "" instead of null. For example, with rtk null and ReadKey
            // throwing, rtk stays null and the caller gets "". If rtk held "" and ReadKey returns
            // null, the field becomes null and the result is again "".
            get
            {
                if (rtk != null && rtk.Length > 0)
                {
                    return rtk;
                }
                try
                {
                    int rec = 0;
                    // rec is passed by reference to satisfy ReadKey's signature; its value is not
                    // read afterwards.
                    this.rtk = Core.RuntimeKeyStore.ReadKey(879, typeof(WebSocketServer), ref rec);
                }
                catch (Exception _)
                {
                }
                if (!string.IsNullOrEmpty(this.rtk))
                {
                    Neo.NeoOuterLayerEndpoint.SetRtk(this.rtk);
                }
                return (this.rtk != null) ? this.rtk : "";
            }
            // Three cases. The exact string "-" clears rtk and sends "" to SetRtk. A null or empty
            // value is ignored, so the previous rtk is kept. Any other value is stored and
            // forwarded. None of these cases touches rtk_pass.
            set
            {
                if (value == "-")
                {
                    this.rtk = null;
                    Neo.NeoOuterLayerEndpoint.SetRtk("");
                    return;
                }
                if (value != null && value.Length > 0)
                {
                    this.rtk = value;
                    Neo.NeoOuterLayerEndpoint.SetRtk(this.rtk);
                }
            }
        }

        /// <summary>
        /// Standard dispose pattern: managed cleanup through MyDispose happens only when disposing
        /// is true, and a false argument does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                MyDispose();
            }
        }
        
        /// <summary>
        /// Runs the managed cleanup and then calls GC.SuppressFinalize, so the runtime will not run
        /// a finalizer for this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Raised by FireSupercoreIntercept with an operation id, a string id and a raw object from
        /// the host.
        /// </summary>
        [Description(@"Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;
        
        /// <summary>
        /// FireAccept lets handlers change the accept flag, and the final value is written back to
        /// the host.
        /// </summary>
        [Description(@"Reports an incoming connection.")]
        public event OnAcceptHandler OnAccept;
        
        /// <summary>
        /// Handlers receive the credentials and decide the Allow flag, which FireAuthAttempt copies
        /// back to the host.
        /// </summary>
        [Description(@"Fires when a connected client makes an authentication attempt.")]
        public event OnAuthAttemptHandler OnAuthAttempt;
        
        [Description(@"Passes a received chunk of binary data to the application.")]
        public event OnBinaryDataHandler OnBinaryData;
        
        [Description(@"Reports an accepted connection.")]
        public event OnConnectHandler OnConnect;
        
        [Description(@"Supplies a data chunk received within a POST or PUT upload.")]
        public event OnDataHandler OnData;
        
        [Description(@"Fires to report a disconnected client.")]
        public event OnDisconnectHandler OnDisconnect;
        
        /// <summary>
        /// Besides host-reported errors from FireError, every other Fire* method also raises this
        /// event when one of its own handlers throws.
        /// </summary>
        [Description(@"Information about errors during data delivery.")]
        public event OnErrorHandler OnError;
        
        /// <summary>
        /// Both the IHttpServerEvents and the IConnectionEvents entry points lead here through the
        /// same public FireExternalSign.
        /// </summary>
        [Description(@"Handles remote or external signing initiated by the server protocol.")]
        public event OnExternalSignHandler OnExternalSign;
        
        [Description(@"Reports a GET request.")]
        public event OnGetRequestHandler OnGetRequest;
        
        [Description(@"Reports a response to a keep-alive message.")]
        public event OnKeepAliveResponseHandler OnKeepAliveResponse;
        
        [Description(@"This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;
        
        [Description(@"Passes a received chunk of text data to the application.")]
        public event OnTextDataHandler OnTextData;
        
        [Description(@"Fires when a client certificate needs to be validated.")]
        public event OnTLSCertValidateHandler OnTLSCertValidate;
        
        [Description(@"Reports the setup of a TLS session.")]
        public event OnTLSEstablishedHandler OnTLSEstablished;
        
        [Description(@"Fires when a newly established client connection initiates a TLS handshake.")]
        public event OnTLSHandshakeHandler OnTLSHandshake;
        
        [Description(@"Requests a pre-shared key for TLS-PSK.")]
        public event OnTLSPSKHandler OnTLSPSK;
        
        [Description(@"Reports closure of a TLS session.")]
        public event OnTLSShutdownHandler OnTLSShutdown;
        
        [Description(@"Reports an accepted WebSocket connection.")]
        public event OnWebSocketConnectHandler OnWebSocketConnect;
        
        [Description(@"Fires to report a disconnected WebSocket client.")]
        public event OnWebSocketDisconnectHandler OnWebSocketDisconnect;
        
        /// <summary>
        /// Completion events for CleanupAsync, SendDataAsync, SendTextAsync, StartAsync and
        /// StopAsync. Each one runs on the thread executing that method's task, and its ErrorCode
        /// and Description are filled only when the core call threw a SecureBlackboxErrorBase.
        /// </summary>
        public event OnCleanupCompletedHandler CleanupCompleted;
        public event OnSendDataCompletedHandler SendDataCompleted;
        public event OnSendTextCompletedHandler SendTextCompleted;
        public event OnStartCompletedHandler StartCompleted;
        public event OnStopCompletedHandler StopCompleted;
        
        /// <summary>
        /// Reads and writes the host's context object directly. Unlike the other properties, core
        /// errors are not wrapped here and reach the caller as thrown.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Description(@"Gets or sets an object that can be used to synchronize access to this component.")]
        public object SyncRoot {
            get { 
                return this.obj.GetContext();
            }
            set { 
                this.obj.SetContext(value);
            }
        }
        
        /// <summary>
        /// The host object that every property, method and event goes through. It is created once
        /// in the constructor and disposed in MyDispose.
        /// </summary>
        private Core.WebSocketServerHost obj;
        /// <summary>
        /// Created in the constructor only so it can be handed to the host constructor. This class
        /// itself does not lock on it.
        /// </summary>
        private object syncObj;
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
            if (OnSupercoreIntercept != null)
            {
                WebSocketServerSupercoreInterceptEventArgs e = new WebSocketServerSupercoreInterceptEventArgs();
                e.Charset = this.obj.GetName();
                e._opId = opId;
                e._id = id;
                e._obj = sbbObj;
                try
                {
                    OnSupercoreIntercept(this, e);
                } 
                catch (Exception ex)
                {
                    // Example: a handler throwing with message "boom" produces a
                    // SecureBlackboxErrorBase built with code -1 and the text "An unhandled error
                    // occurred in the SupercoreIntercept event handler: boom". Only its error code
                    // and description reach the OnError arguments.
                    Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        WebSocketServerErrorEventArgs err = new WebSocketServerErrorEventArgs();
                        err._ErrorCode = exc.GetErrorCode();
                        err._Description = exc.GetDescription();
                        OnError(this, err);
                    }
            		
                    // Runs whether or not OnError had a handler, so the host is told of the
                    // failure even when nothing listens for errors.
                    this.obj.SetError(exc);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireAccept(string remoteAddress, int remotePort, bool[] accept) {
            if (OnAccept != null)
            {
                WebSocketServerAcceptEventArgs e = new WebSocketServerAcceptEventArgs();
                e.Charset = this.obj.GetName();
                e._RemoteAddress = remoteAddress;
                e._RemotePort = remotePort;
                e._Accept = accept[0];
                try
                {
                    OnAccept(this, e);
                } 
                catch (Exception ex)
                {
                    Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Accept event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        WebSocketServerErrorEventArgs err = new WebSocketServerErrorEventArgs();
                        err._ErrorCode = exc.GetErrorCode();
                        err._Description = exc.GetDescription();
                        OnError(this, err);
                    }
            		
                    this.obj.SetError(exc);
                }
                // The write-back sits after try/catch, so it happens even when the handler threw.
                // For example, if the host passes {true} and the handler sets Accept to false and
                // then throws, accept[0] ends up false and the error is also reported.
                accept[0] = e._Accept;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireAuthAttempt(long connectionID, string HTTPMethod, string URI, string authMethod, string username, string password, bool[] allow) {
            if (OnAuthAttempt != null)
            {
                WebSocketServerAuthAttemptEventArgs e = new WebSocketServerAuthAttemptEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._HTTPMethod = HTTPMethod;
                e._URI = URI;
                e._AuthMethod = authMethod;
                e._Username = username;
                e._Password = password;
                e._Allow = allow[0];
                try
                {
                    OnAuthAttempt(this, e);
                } 
                catch (Exception ex)
                {
                    Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AuthAttempt event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        WebSocketServerErrorEventArgs err = new WebSocketServerErrorEventArgs();
                        err._ErrorCode = exc.GetErrorCode();
                        err._Description = exc.GetDescription();
                        OnError(this, err);
                    }
            		
                    this.obj.SetError(exc);
                }
                allow[0] = e._Allow;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireBinaryData(long connectionID, byte[] buffer, bool last) {
            if (OnBinaryData != null)
            {
                WebSocketServerBinaryDataEventArgs e = new WebSocketServerBinaryDataEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._Buffer = buffer;
                e._Last = last;
                try
                {
                    OnBinaryData(this, e);
                } 
                catch (Exception ex)
                {
                    Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the BinaryData event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        WebSocketServerErrorEventArgs err = new WebSocketServerErrorEventArgs();
                        err._ErrorCode = exc.GetErrorCode();
                        err._Description = exc.GetDescription();
                        OnError(this, err);
                    }
            		
                    this.obj.SetError(exc);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireConnect(long connectionID, string remoteAddress, int remotePort) {
            if (OnConnect != null)
            {
                WebSocketServerConnectEventArgs e = new WebSocketServerConnectEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._RemoteAddress = remoteAddress;
                e._RemotePort = remotePort;
                try
                {
                    OnConnect(this, e);
                } 
                catch (Exception ex)
                {
                    Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Connect event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        WebSocketServerErrorEventArgs err = new WebSocketServerErrorEventArgs();
                        err._ErrorCode = exc.GetErrorCode();
                        err._Description = exc.GetDescription();
                        OnError(this, err);
                    }
            		
                    this.obj.SetError(exc);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireData(long connectionID, byte[] buffer) {
            if (OnData != null)
            {
                WebSocketServerDataEventArgs e = new WebSocketServerDataEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._Buffer = buffer;
                try
                {
                    OnData(this, e);
                } 
                catch (Exception ex)
                {
                    Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Data event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        WebSocketServerErrorEventArgs err = new WebSocketServerErrorEventArgs();
                        err._ErrorCode = exc.GetErrorCode();
                        err._Description = exc.GetDescription();
                        OnError(this, err);
                    }
            		
                    this.obj.SetError(exc);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireDisconnect(long connectionID) {
            if (OnDisconnect != null)
            {
                WebSocketServerDisconnectEventArgs e = new WebSocketServerDisconnectEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                try
                {
                    OnDisconnect(this, e);
                } 
                catch (Exception ex)
                {
                    Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Disconnect event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        WebSocketServerErrorEventArgs err = new WebSocketServerErrorEventArgs();
                        err._ErrorCode = exc.GetErrorCode();
                        err._Description = exc.GetDescription();
                        OnError(this, err);
                    }
            		
                    this.obj.SetError(exc);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(long connectionID, int errorCode, bool fatal, bool remote, string description) {
            if (OnError != null)
            {
                WebSocketServerErrorEventArgs e = new WebSocketServerErrorEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._ErrorCode = errorCode;
                e._Fatal = fatal;
                e._Remote = remote;
                e._Description = description;
                try
                {
                    OnError(this, e);
                } 
                catch (Exception ex)
                {
                    Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
            		this.obj.SetError(exc);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
            if (OnExternalSign != null)
            {
                WebSocketServerExternalSignEventArgs e = new WebSocketServerExternalSignEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._OperationId = operationId;
                e._HashAlgorithm = hashAlgorithm;
                e._Pars = pars;
                e._Data = data;
                e._SignedData = signedData[0];
                try
                {
                    OnExternalSign(this, e);
                } 
                catch (Exception ex)
                {
                    Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        WebSocketServerErrorEventArgs err = new WebSocketServerErrorEventArgs();
                        err._ErrorCode = exc.GetErrorCode();
                        err._Description = exc.GetDescription();
                        OnError(this, err);
                    }
            		
                    this.obj.SetError(exc);
                }
                signedData[0] = e._SignedData;
            }
        }

        /// <summary>
        /// The class implements both IHttpServerEvents and IConnectionEvents, and both declare
        /// FireExternalSign with this signature. Explicit implementations route each one to the
        /// public method, so the host gets identical behaviour through either interface.
        /// </summary>
        void Core.IHttpServerEvents.FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
            FireExternalSign(connectionID,operationId,hashAlgorithm,pars,data,signedData);
        }

        /// <summary>
        /// Second explicit route into the shared public FireExternalSign.
        /// </summary>
        void Core.IConnectionEvents.FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
            FireExternalSign(connectionID,operationId,hashAlgorithm,pars,data,signedData);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireGetRequest(long connectionID, string URI, bool[] handled) {
            if (OnGetRequest != null)
            {
                WebSocketServerGetRequestEventArgs e = new WebSocketServerGetRequestEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._URI = URI;
                e._Handled = handled[0];
                try
                {
                    OnGetRequest(this, e);
                } 
                catch (Exception ex)
                {
                    Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the GetRequest event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        WebSocketServerErrorEventArgs err = new WebSocketServerErrorEventArgs();
                        err._ErrorCode = exc.GetErrorCode();
                        err._Description = exc.GetDescription();
                        OnError(this, err);
                    }
            		
                    this.obj.SetError(exc);
                }
                handled[0] = e._Handled;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireKeepAliveResponse(long connectionID) {
            if (OnKeepAliveResponse != null)
            {
                WebSocketServerKeepAliveResponseEventArgs e = new WebSocketServerKeepAliveResponseEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                try
                {
                    OnKeepAliveResponse(this, e);
                } 
                catch (Exception ex)
                {
                    Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the KeepAliveResponse event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        WebSocketServerErrorEventArgs err = new WebSocketServerErrorEventArgs();
                        err._ErrorCode = exc.GetErrorCode();
                        err._Description = exc.GetDescription();
                        OnError(this, err);
                    }
            		
                    this.obj.SetError(exc);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(string eventID, string eventParam) {
            if (OnNotification != null)
            {
                WebSocketServerNotificationEventArgs e = new WebSocketServerNotificationEventArgs();
                e.Charset = this.obj.GetName();
                e._EventID = eventID;
                e._EventParam = eventParam;
                try
                {
                    OnNotification(this, e);
                } 
                catch (Exception ex)
                {
                    Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        WebSocketServerErrorEventArgs err = new WebSocketServerErrorEventArgs();
                        err._ErrorCode = exc.GetErrorCode();
                        err._Description = exc.GetDescription();
                        OnError(this, err);
                    }
            		
                    this.obj.SetError(exc);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTextData(long connectionID, string text, bool last) {
            if (OnTextData != null)
            {
                WebSocketServerTextDataEventArgs e = new WebSocketServerTextDataEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._Text = text;
                e._Last = last;
                try
                {
                    OnTextData(this, e);
                } 
                catch (Exception ex)
                {
                    Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TextData event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        WebSocketServerErrorEventArgs err = new WebSocketServerErrorEventArgs();
                        err._ErrorCode = exc.GetErrorCode();
                        err._Description = exc.GetDescription();
                        OnError(this, err);
                    }
            		
                    this.obj.SetError(exc);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSCertValidate(long connectionID, bool[] accept) {
            if (OnTLSCertValidate != null)
            {
                WebSocketServerTLSCertValidateEventArgs e = new WebSocketServerTLSCertValidateEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._Accept = accept[0];
                try
                {
                    OnTLSCertValidate(this, e);
                } 
                catch (Exception ex)
                {
                    Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        WebSocketServerErrorEventArgs err = new WebSocketServerErrorEventArgs();
                        err._ErrorCode = exc.GetErrorCode();
                        err._Description = exc.GetDescription();
                        OnError(this, err);
                    }
            		
                    this.obj.SetError(exc);
                }
                accept[0] = e._Accept;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSEstablished(long connectionID) {
            if (OnTLSEstablished != null)
            {
                WebSocketServerTLSEstablishedEventArgs e = new WebSocketServerTLSEstablishedEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                try
                {
                    OnTLSEstablished(this, e);
                } 
                catch (Exception ex)
                {
                    Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        WebSocketServerErrorEventArgs err = new WebSocketServerErrorEventArgs();
                        err._ErrorCode = exc.GetErrorCode();
                        err._Description = exc.GetDescription();
                        OnError(this, err);
                    }
            		
                    this.obj.SetError(exc);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSHandshake(long connectionID, string serverName, bool[] abort) {
            if (OnTLSHandshake != null)
            {
                WebSocketServerTLSHandshakeEventArgs e = new WebSocketServerTLSHandshakeEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._ServerName = serverName;
                e._Abort = abort[0];
                try
                {
                    OnTLSHandshake(this, e);
                } 
                catch (Exception ex)
                {
                    Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        WebSocketServerErrorEventArgs err = new WebSocketServerErrorEventArgs();
                        err._ErrorCode = exc.GetErrorCode();
                        err._Description = exc.GetDescription();
                        OnError(this, err);
                    }
            		
                    this.obj.SetError(exc);
                }
                abort[0] = e._Abort;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite) {
            if (OnTLSPSK != null)
            {
                WebSocketServerTLSPSKEventArgs e = new WebSocketServerTLSPSKEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._Identity = identity;
                e._PSK = PSK[0];
                e._Ciphersuite = ciphersuite[0];
                try
                {
                    OnTLSPSK(this, e);
                } 
                catch (Exception ex)
                {
                    Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        WebSocketServerErrorEventArgs err = new WebSocketServerErrorEventArgs();
                        err._ErrorCode = exc.GetErrorCode();
                        err._Description = exc.GetDescription();
                        OnError(this, err);
                    }
            		
                    this.obj.SetError(exc);
                }
                PSK[0] = e._PSK;
                ciphersuite[0] = e._Ciphersuite;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSShutdown(long connectionID) {
            if (OnTLSShutdown != null)
            {
                WebSocketServerTLSShutdownEventArgs e = new WebSocketServerTLSShutdownEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                try
                {
                    OnTLSShutdown(this, e);
                } 
                catch (Exception ex)
                {
                    Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        WebSocketServerErrorEventArgs err = new WebSocketServerErrorEventArgs();
                        err._ErrorCode = exc.GetErrorCode();
                        err._Description = exc.GetDescription();
                        OnError(this, err);
                    }
            		
                    this.obj.SetError(exc);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireWebSocketConnect(long connectionID, string queryString, string key, string subProtocol, string extensions) {
            if (OnWebSocketConnect != null)
            {
                WebSocketServerWebSocketConnectEventArgs e = new WebSocketServerWebSocketConnectEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._QueryString = queryString;
                e._Key = key;
                e._SubProtocol = subProtocol;
                e._Extensions = extensions;
                try
                {
                    OnWebSocketConnect(this, e);
                } 
                catch (Exception ex)
                {
                    Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the WebSocketConnect event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        WebSocketServerErrorEventArgs err = new WebSocketServerErrorEventArgs();
                        err._ErrorCode = exc.GetErrorCode();
                        err._Description = exc.GetDescription();
                        OnError(this, err);
                    }
            		
                    this.obj.SetError(exc);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireWebSocketDisconnect(long connectionID) {
            if (OnWebSocketDisconnect != null)
            {
                WebSocketServerWebSocketDisconnectEventArgs e = new WebSocketServerWebSocketDisconnectEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                try
                {
                    OnWebSocketDisconnect(this, e);
                } 
                catch (Exception ex)
                {
                    Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the WebSocketDisconnect event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        WebSocketServerErrorEventArgs err = new WebSocketServerErrorEventArgs();
                        err._ErrorCode = exc.GetErrorCode();
                        err._Description = exc.GetDescription();
                        OnError(this, err);
                    }
            		
                    this.obj.SetError(exc);
                }
            }
        }
        
        [Category("WebSocketServer")]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(true)]
        [Description(@"Provides access to external signing and DC parameters.")]
        public ExternalCrypto ExternalCrypto {
            // Every read builds a new ExternalCrypto wrapper around whatever GetCryptoSettings
            // returns, so two reads give distinct wrapper objects. A null from the host stays
            // null. Core errors become SecureBlackboxWebSocketServerException.
            get {
                try
                {
                    Core.ExternalCryptoSettings rec = this.obj.GetCryptoSettings();
                    return (rec != null ? new ExternalCrypto(rec) : null);
                }
                catch (Core.SecureBlackboxErrorBase err)
                {
                    throw new SecureBlackboxWebSocketServerException(err);
                }
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeExternalCrypto()
        {
            return false;
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [ReadOnly(true)]
        [Category("WebSocketServer")]
        [Description(@"Populates the pinned client details.")]
        public TLSConnectionInfo PinnedClient {
            // Read-only wrapper over GetPinnedClient. It builds a new TLSConnectionInfo on each
            // read, or returns null when the host has none.
            get {
                try
                {
                    Core.ConnectionInfoCore rec = this.obj.GetPinnedClient();
                    return (rec != null ? new TLSConnectionInfo(rec) : null);
                }
                catch (Core.SecureBlackboxErrorBase err)
                {
                    throw new SecureBlackboxWebSocketServerException(err);
                }
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializePinnedClient()
        {
            return false;
        }
        
        [Browsable(false)]
        [Category("WebSocketServer")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description(@"Contains the certificate chain of the pinned client.")]
        public CertificateList PinnedClientChain {
            // Wraps the host list with a second constructor argument of true, where TLSServerChain
            // passes false. Core errors here become the general SecureBlackboxException, not the
            // WebSocketServer-specific type, so a catch clause for the latter misses them.
            get {
                try
                {
                    Core.CertificateList2 rec = this.obj.GetPinnedClientCertificates();
                    return (rec != null ? new CertificateList(rec, true, 0) : null);
                }
                catch (Core.SecureBlackboxErrorBase err)
                {
                    throw new SecureBlackboxException(err);
                }
            }
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(true)]
        [Category("WebSocketServer")]
        [ReadOnly(true)]
        [Description(@"Manages network connection settings.")]
        public SocketSettings SocketSettings {
            get {
                try
                {
                    Core.SocketSettingsStore rec = this.obj.GetSettings();
                    return (rec != null ? new SocketSettings(rec) : null);
                }
                catch (Core.SecureBlackboxErrorBase err)
                {
                    throw new SecureBlackboxWebSocketServerException(err);
                }
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSocketSettings()
        {
            return false;
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        [Category("WebSocketServer")]
        [Description(@"The server's TLS certificates.")]
        public CertificateList TLSServerChain {
            // Reads from the host's GetClientCertificates despite the property name. Like
            // PinnedClientChain, it wraps core errors in the general SecureBlackboxException.
            get {
                try
                {
                    Core.CertificateList2 rec = this.obj.GetClientCertificates();
                    return (rec != null ? new CertificateList(rec, false, 0) : null);
                }
                catch (Core.SecureBlackboxErrorBase err)
                {
                    throw new SecureBlackboxException(err);
                }
            }
            // Unwraps the supplied list through GetUnderlyingObject and casts the result to
            // Core.CertificateList2 for SetClientCertificates. A null value is passed through as
            // null.
            set {
                try
                {
                    this.obj.SetClientCertificates(value != null ? (Core.CertificateList2)(value.GetUnderlyingObject()) : null);
                }
                catch (Core.SecureBlackboxErrorBase err)
                {
                    throw new SecureBlackboxException(err);
                }
            }
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(true)]
        [ReadOnly(true)]
        [Category("WebSocketServer")]
        [Description(@"Manages TLS layer settings.")]
        public TLSSettings TLSSettings {
            // Builds a new TLSSettings wrapper around the host's GetOptions result on every read,
            // with null passed through.
            get {
                try
                {
                    Core.TlsSettingsData rec = this.obj.GetOptions();
                    return (rec != null ? new TLSSettings(rec) : null);
                }
                catch (Core.SecureBlackboxErrorBase err)
                {
                    throw new SecureBlackboxWebSocketServerException(err);
                }
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeTLSSettings()
        {
            return false;
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        [Description(@"Provides a list of registered users.")]
        [Category("WebSocketServer")]
        public UserAccountList Users {
            // Wraps the host's GetActiveList result. Core errors in both accessors surface as the
            // general SecureBlackboxException.
            get {
                try
                {
                    Core.UserCollection rec = this.obj.GetActiveList();
                    return (rec != null ? new UserAccountList(rec, false, 0) : null);
                }
                catch (Core.SecureBlackboxErrorBase err)
                {
                    throw new SecureBlackboxException(err);
                }
            }
            // The value's underlying object is cast to Core.UserCollection and handed to
            // SetActiveList. Null is passed through as null.
            set {
                try
                {
                    this.obj.SetActiveList(value != null ? (Core.UserCollection)(value.GetUnderlyingObject()) : null);
                }
                catch (Core.SecureBlackboxErrorBase err)
                {
                    throw new SecureBlackboxException(err);
                }
            }
        }
        [DefaultValue(false)]
        [ReadOnly(true)]
        [Category("WebSocketServer")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Description(@"Indicates whether the server is active and is listening to new connections.")]
        public bool Active {
            // Read-only. It reports the host's IsActive state, which Start and Stop act on through
            // the host.
            get {
                try
                {
                    return this.obj.IsActive();
                }
                catch (Core.SecureBlackboxErrorBase err)
                {
                    throw new SecureBlackboxWebSocketServerException(err);
                }
            }
        }
        
        [Category("WebSocketServer")]
        [DefaultValue((int)(0))]
        [Browsable(true)]
        [Description(@"Defines allowed HTTP authentication types.")]
        public int AuthTypes {
            // Plain int passed straight to the host's SetAuthMethods and read from GetAuthMethods.
            // The constructor initialises it to 0.
            get {
                try
                {
                    return this.obj.GetAuthMethods();
                }
                catch (Core.SecureBlackboxErrorBase err)
                {
                    throw new SecureBlackboxWebSocketServerException(err);
                }
            }
            set {
                try
                {
                    this.obj.SetAuthMethods(value);
                }
                catch (Core.SecureBlackboxErrorBase err)
                {
                    throw new SecureBlackboxWebSocketServerException(err);
                }
            }
        }
        
        [Browsable(false)]
        [DefaultValue(0)]
        [Category("WebSocketServer")]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description(@"Indicates the bound listening port.")]
        public int BoundPort {
            // Read-only value from the host's GetBoundPort. It is separate from the configured
            // Port and from the PortRangeFrom and PortRangeTo bounds.
            get {
                try
                {
                    return this.obj.GetBoundPort();
                }
                catch (Core.SecureBlackboxErrorBase err)
                {
                    throw new SecureBlackboxWebSocketServerException(err);
                }
            }
        }
        
        [Description(@"Reserved.")]
        [DefaultValue(false)]
        [Category("WebSocketServer")]
        [Browsable(true)]
        public bool FIPSMode {
            // Backed by the host's GetDirty and SetDirty pair. The constructor sets it to false,
            // matching the DefaultValue attribute.
            get {
                try
                {
                    return this.obj.GetDirty();
                }
                catch (Core.SecureBlackboxErrorBase err)
                {
                    throw new SecureBlackboxWebSocketServerException(err);
                }
            }
            set {
                try
                {
                    this.obj.SetDirty(value);
                }
                catch (Core.SecureBlackboxErrorBase err)
                {
                    throw new SecureBlackboxWebSocketServerException(err);
                }
            }
        }
        
        [DefaultValue(20000)]
        [Browsable(true)]
        [Category("WebSocketServer")]
        [Description(@"Specifies the handshake timeout in milliseconds.")]
        public int HandshakeTimeout {
            // Value in milliseconds. The constructor's 20000 matches the DefaultValue attribute.
            get {
                try
                {
                    return this.obj.GetHandshakeTimeout();
                }
                catch (Core.SecureBlackboxErrorBase err)
                {
                    throw new SecureBlackboxWebSocketServerException(err);
                }
            }
            set {
                try
                {
                    this.obj.SetHandshakeTimeout(value);
                }
                catch (Core.SecureBlackboxErrorBase err)
                {
                    throw new SecureBlackboxWebSocketServerException(err);
                }
            }
        }
        
        [Browsable(true)]
        [DefaultValue("")]
        [Category("WebSocketServer")]
        [Description(@"The host to bind the listening port to.")]
        public string Host {
            // Default "" is set in the constructor. Core errors from either accessor become
            // SecureBlackboxWebSocketServerException.
            get {
                try
                {
                    return this.obj.GetHost();
                }
                catch (Core.SecureBlackboxErrorBase err)
                {
                    throw new SecureBlackboxWebSocketServerException(err);
                }
            }
            set {
                try
                {
                    this.obj.SetHost(value);
                }
                catch (Core.SecureBlackboxErrorBase err)
                {
                    throw new SecureBlackboxWebSocketServerException(err);
                }
            }
        }
        
        [Browsable(true)]
        [Description(@"Specifies the port number to listen for connections on.")]
        [Category("WebSocketServer")]
        [DefaultValue((int)(80))]
        public int Port {
            // Default 80 is set in the constructor. The value is passed to the host unchanged,
            // with no range check in this class.
            get {
                try
                {
                    return this.obj.GetPort();
                }
                catch (Core.SecureBlackboxErrorBase err)
                {
                    throw new SecureBlackboxWebSocketServerException(err);
                }
            }
            set {
                try
                {
                    this.obj.SetPort(value);
                }
                catch (Core.SecureBlackboxErrorBase err)
                {
                    throw new SecureBlackboxWebSocketServerException(err);
                }
            }
        }
        
        [Category("WebSocketServer")]
        [DefaultValue((int)(0))]
        [Browsable(true)]
        [Description(@"Specifies the lower limit of the listening port range for incoming connections.")]
        public int PortRangeFrom {
            // Lower bound of the port range, initialised to 0 in the constructor together with
            // PortRangeTo.
            get {
                try
                {
                    return this.obj.GetPortRangeFrom();
                }
                catch (Core.SecureBlackboxErrorBase err)
                {
                    throw new SecureBlackboxWebSocketServerException(err);
                }
            }
            set {
                try
                {
                    this.obj.SetPortRangeFrom(value);
                }
                catch (Core.SecureBlackboxErrorBase err)
                {
                    throw new SecureBlackboxWebSocketServerException(err);
                }
            }
        }
        
        [Category("WebSocketServer")]
        [Browsable(true)]
        [DefaultValue((int)(0))]
        [Description(@"Specifies the upper limit of the listening port range for incoming connections.")]
        public int PortRangeTo {
            // Upper bound of the port range, initialised to 0. Neither accessor compares it
            // against PortRangeFrom here.
            get {
                try
                {
                    return this.obj.GetPortRangeTo();
                }
                catch (Core.SecureBlackboxErrorBase err)
                {
                    throw new SecureBlackboxWebSocketServerException(err);
                }
            }
            set {
                try
                {
                    this.obj.SetPortRangeTo(value);
                }
                catch (Core.SecureBlackboxErrorBase err)
                {
                    throw new SecureBlackboxWebSocketServerException(err);
                }
            }
        }
        
        [Category("WebSocketServer")]
        [DefaultValue((int)(360000))]
        [Browsable(true)]
        [Description(@"Specifies the default session timeout value in milliseconds.")]
        public int SessionTimeout {
            // Value in milliseconds. The constructor's 360000 equals 6 minutes and matches the
            // DefaultValue attribute.
            get {
                try
                {
                    return this.obj.GetSessionTimeout();
                }
                catch (Core.SecureBlackboxErrorBase err)
                {
                    throw new SecureBlackboxWebSocketServerException(err);
                }
            }
            set {
                try
                {
                    this.obj.SetSessionTimeout(value);
                }
                catch (Core.SecureBlackboxErrorBase err)
                {
                    throw new SecureBlackboxWebSocketServerException(err);
                }
            }
        }
        
        [Browsable(true)]
        [DefaultValue("secureblackbox")]
        [Category("WebSocketServer")]
        [Description(@"Specifies the web site name to use in the certificate.")]
        public string WebsiteName {
            // Backed by the host's GetCommonName and SetCommonName, with "secureblackbox" set by
            // the constructor.
            get {
                try
                {
                    return this.obj.GetCommonName();
                }
                catch (Core.SecureBlackboxErrorBase err)
                {
                    throw new SecureBlackboxWebSocketServerException(err);
                }
            }
            set {
                try
                {
                    this.obj.SetCommonName(value);
                }
                catch (Core.SecureBlackboxErrorBase err)
                {
                    throw new SecureBlackboxWebSocketServerException(err);
                }
            }
        }

        /// <summary>
        /// Performs the one-time key check and then calls the host's OnStarted. Core errors are
        /// rethrown as SecureBlackboxWebSocketServerException, as in every synchronous method
        /// below.
        /// </summary>
        public void Cleanup()
        {
            // This key check opens every public method from here to Stop. If CheckKey throws,
            // rtk_pass stays false and the next call checks again. Once it returns normally, later
            // calls skip the check. The current rtk is passed, which can be null when no value was
            // ever supplied or read.
            if (!rtk_pass)
            {
                Core.RuntimeKeyStore.CheckKey(879, typeof(WebSocketServer), rtk);
                rtk_pass = true;
            }
            try
            {
                this.obj.OnStarted();
            }
            catch (Core.SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxWebSocketServerException(ex);
            }
        }

        /// <summary>
        /// The key check runs on the calling thread before the busy check. A failed check therefore
        /// throws synchronously and leaves asyncMethodName unchanged.
        /// </summary>
        public System.Threading.Tasks.Task CleanupAsync()
        {
            if (!rtk_pass)
            {
                Core.RuntimeKeyStore.CheckKey(879, typeof(WebSocketServer), rtk);
                rtk_pass = true;
            }
            // For example, calling CleanupAsync while StartAsync is still running throws
            // InvalidOperationException with "The previous call to 'StartAsync' has not yet
            // completed.", and no new task is created.
            if (!string.IsNullOrEmpty(asyncMethodName))
                throw new InvalidOperationException(string.Concat("The previous call to '", asyncMethodName, "' has not yet completed."));
            asyncMethodName = "CleanupAsync";
            // The returned task faults on core errors only when no CleanupCompleted handler is
            // attached. A SecureBlackboxErrorBase is caught and reported through CleanupCompleted
            // (or rethrown without a handler); exceptions of any other type propagate to the task.
            return System.Threading.Tasks.Task.Factory.StartNew(
                delegate() {
                    Core.SecureBlackboxErrorBase ex = null;
                    try
                    {
                        this.obj.OnStarted();
                    } 
                    catch (Core.SecureBlackboxErrorBase err)
                    {
                        ex = err;
                        if (CleanupCompleted == null) throw new SecureBlackboxWebSocketServerException(err);
                    }                    
                    finally {
                        // The busy marker is cleared before CleanupCompleted is raised, so a
                        // completion handler may start another *Async call without being refused.
                        asyncMethodName = "";
                        
                        if (CleanupCompleted != null)
                        {
                            WebSocketServerAsyncCompletedEventArgs e = new WebSocketServerAsyncCompletedEventArgs();
                            if (ex != null)
                            {
                                e._ErrorCode = ex.GetErrorCode();
                                e._Description = ex.GetDescription();
                            }
                            CleanupCompleted(this, e);
                        }
                    }
                }
            );
        }

        /// <summary>
        /// The exact string "NodeID" (ordinal, case-sensitive comparison) is answered by
        /// NodeInfo.NodeIdentity, bypassing the host. The key check still runs first. Any other
        /// string goes to the host's HandleConfig, and its result is returned as given.
        /// </summary>
        public string Config(string configurationString)
        {
            if (!rtk_pass)
            {
                Core.RuntimeKeyStore.CheckKey(879, typeof(WebSocketServer), rtk);
                rtk_pass = true;
            }
            if (configurationString == "NodeID")
            {
                return NodeInfo.NodeIdentity.GetNodeId();
            }
            try
            {
                return this.obj.HandleConfig(configurationString);
            }
            catch (Core.SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxWebSocketServerException(ex);
            }
        }

        /// <summary>
        /// Passes the action id and parameters to the host and returns its string result unchanged.
        /// </summary>
        public string DoAction(string actionID, string actionParams)
        {
            if (!rtk_pass)
            {
                Core.RuntimeKeyStore.CheckKey(879, typeof(WebSocketServer), rtk);
                rtk_pass = true;
            }
            try
            {
                return this.obj.DoAction(actionID, actionParams);
            }
            catch (Core.SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxWebSocketServerException(ex);
            }
        }

        /// <summary>
        /// The expression forced ? true : false yields the same value as forced, so the flag
        /// reaches the host's Disconnect as given.
        /// </summary>
        public void DropClient(long connectionId, bool forced)
        {
            if (!rtk_pass)
            {
                Core.RuntimeKeyStore.CheckKey(879, typeof(WebSocketServer), rtk);
                rtk_pass = true;
            }
            try
            {
                this.obj.Disconnect(connectionId, forced ? (bool)(true) : (bool)(false));
            }
            catch (Core.SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxWebSocketServerException(ex);
            }
        }

        /// <summary>
        /// Returns the host's ListClientsText output as is; this class does not parse it.
        /// </summary>
        public string ListClients()
        {
            if (!rtk_pass)
            {
                Core.RuntimeKeyStore.CheckKey(879, typeof(WebSocketServer), rtk);
                rtk_pass = true;
            }
            try
            {
                return this.obj.ListClientsText();
            }
            catch (Core.SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxWebSocketServerException(ex);
            }
        }

        /// <summary>
        /// Forwards the connection id to the host's PinClient; the PinnedClient and
        /// PinnedClientChain properties read the host's pinned-client state.
        /// </summary>
        public void PinClient(long connectionId)
        {
            if (!rtk_pass)
            {
                Core.RuntimeKeyStore.CheckKey(879, typeof(WebSocketServer), rtk);
                rtk_pass = true;
            }
            try
            {
                this.obj.PinClient(connectionId);
            }
            catch (Core.SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxWebSocketServerException(ex);
            }
        }

        /// <summary>
        /// Forwards to the host's Reset. It does not touch rtk, rtk_pass or asyncMethodName.
        /// </summary>
        public void Reset()
        {
            if (!rtk_pass)
            {
                Core.RuntimeKeyStore.CheckKey(879, typeof(WebSocketServer), rtk);
                rtk_pass = true;
            }
            try
            {
                this.obj.Reset();
            }
            catch (Core.SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxWebSocketServerException(ex);
            }
        }

        /// <summary>
        /// Synchronous send. It does not check or set asyncMethodName, so it can run while an
        /// *Async call is pending.
        /// </summary>
        public void SendData(long connectionID, byte[] buffer)
        {
            if (!rtk_pass)
            {
                Core.RuntimeKeyStore.CheckKey(879, typeof(WebSocketServer), rtk);
                rtk_pass = true;
            }
            try
            {
                this.obj.SendDataTo(connectionID, buffer);
            }
            catch (Core.SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxWebSocketServerException(ex);
            }
        }

        /// <summary>
        /// The task's delegate captures connectionID and the buffer reference. The array is read
        /// only when the task runs, so changes made by the caller before then are what gets sent.
        /// </summary>
        public System.Threading.Tasks.Task SendDataAsync(long connectionID, byte[] buffer)
        {
            if (!rtk_pass)
            {
                Core.RuntimeKeyStore.CheckKey(879, typeof(WebSocketServer), rtk);
                rtk_pass = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName))
                throw new InvalidOperationException(string.Concat("The previous call to '", asyncMethodName, "' has not yet completed."));
            asyncMethodName = "SendDataAsync";
            return System.Threading.Tasks.Task.Factory.StartNew(
                delegate() {
                    Core.SecureBlackboxErrorBase ex = null;
                    try
                    {
                        this.obj.SendDataTo(connectionID, buffer);
                    } 
                    catch (Core.SecureBlackboxErrorBase err)
                    {
                        ex = err;
                        if (SendDataCompleted == null) throw new SecureBlackboxWebSocketServerException(err);
                    }                    
                    finally {
                        // Cleared before SendDataCompleted is raised, so the handler can issue the
                        // next SendDataAsync.
                        asyncMethodName = "";
                        
                        if (SendDataCompleted != null)
                        {
                            WebSocketServerAsyncCompletedEventArgs e = new WebSocketServerAsyncCompletedEventArgs();
                            if (ex != null)
                            {
                                e._ErrorCode = ex.GetErrorCode();
                                e._Description = ex.GetDescription();
                            }
                            SendDataCompleted(this, e);
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Forwards the connection id to the host's SendKeepAlive; the call returns nothing.
        /// </summary>
        public void SendKeepAlive(long connectionID)
        {
            if (!rtk_pass)
            {
                Core.RuntimeKeyStore.CheckKey(879, typeof(WebSocketServer), rtk);
                rtk_pass = true;
            }
            try
            {
                this.obj.SendKeepAlive(connectionID);
            }
            catch (Core.SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxWebSocketServerException(ex);
            }
        }

        /// <summary>
        /// Synchronous counterpart of SendTextAsync. It does not consult asyncMethodName.
        /// </summary>
        public void SendText(long connectionID, string text)
        {
            if (!rtk_pass)
            {
                Core.RuntimeKeyStore.CheckKey(879, typeof(WebSocketServer), rtk);
                rtk_pass = true;
            }
            try
            {
                this.obj.SendTextTo(connectionID, text);
            }
            catch (Core.SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxWebSocketServerException(ex);
            }
        }

        /// <summary>
        /// Shares asyncMethodName with every other *Async method, so a pending SendDataAsync also
        /// blocks this call.
        /// </summary>
        public System.Threading.Tasks.Task SendTextAsync(long connectionID, string text)
        {
            if (!rtk_pass)
            {
                Core.RuntimeKeyStore.CheckKey(879, typeof(WebSocketServer), rtk);
                rtk_pass = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName))
                throw new InvalidOperationException(string.Concat("The previous call to '", asyncMethodName, "' has not yet completed."));
            asyncMethodName = "SendTextAsync";
            return System.Threading.Tasks.Task.Factory.StartNew(
                delegate() {
                    Core.SecureBlackboxErrorBase ex = null;
                    try
                    {
                        this.obj.SendTextTo(connectionID, text);
                    } 
                    catch (Core.SecureBlackboxErrorBase err)
                    {
                        ex = err;
                        if (SendTextCompleted == null) throw new SecureBlackboxWebSocketServerException(err);
                    }                    
                    finally {
                        // Cleared before SendTextCompleted is raised, so the handler can issue the
                        // next SendTextAsync.
                        asyncMethodName = "";
                        
                        if (SendTextCompleted != null)
                        {
                            WebSocketServerAsyncCompletedEventArgs e = new WebSocketServerAsyncCompletedEventArgs();
                            if (ex != null)
                            {
                                e._ErrorCode = ex.GetErrorCode();
                                e._Description = ex.GetDescription();
                            }
                            SendTextCompleted(this, e);
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Forwards the bytes, content type and response filter for the given connection to the
        /// host's WriteResponseBytes.
        /// </summary>
        public void SetResponseBytes(long connectionId, byte[] bytes, string contentType, string responseFilter)
        {
            if (!rtk_pass)
            {
                Core.RuntimeKeyStore.CheckKey(879, typeof(WebSocketServer), rtk);
                rtk_pass = true;
            }
            try
            {
                this.obj.WriteResponseBytes(connectionId, bytes, contentType, responseFilter);
            }
            catch (Core.SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxWebSocketServerException(ex);
            }
        }

        /// <summary>
        /// Forwards the status code to the host's WriteResponseStatus without range checking.
        /// </summary>
        public void SetResponseStatus(long connectionId, int statusCode)
        {
            if (!rtk_pass)
            {
                Core.RuntimeKeyStore.CheckKey(879, typeof(WebSocketServer), rtk);
                rtk_pass = true;
            }
            try
            {
                this.obj.WriteResponseStatus(connectionId, statusCode);
            }
            catch (Core.SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxWebSocketServerException(ex);
            }
        }

        /// <summary>
        /// Hands the stream and the closeStream flag to the host's WriteResponseStream; this class
        /// neither reads nor closes the stream.
        /// </summary>
        public void SetResponseStream(long connectionId, System.IO.Stream dataStream, bool closeStream, string contentType, string responseFilter)
        {
            if (!rtk_pass)
            {
                Core.RuntimeKeyStore.CheckKey(879, typeof(WebSocketServer), rtk);
                rtk_pass = true;
            }
            try
            {
                this.obj.WriteResponseStream(connectionId, dataStream, closeStream, contentType, responseFilter);
            }
            catch (Core.SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxWebSocketServerException(ex);
            }
        }

        /// <summary>
        /// Forwards the string body, content type and response filter to the host's
        /// WriteResponseString.
        /// </summary>
        public void SetResponseString(long connectionId, string dataStr, string contentType, string responseFilter)
        {
            if (!rtk_pass)
            {
                Core.RuntimeKeyStore.CheckKey(879, typeof(WebSocketServer), rtk);
                rtk_pass = true;
            }
            try
            {
                this.obj.WriteResponseString(connectionId, dataStr, contentType, responseFilter);
            }
            catch (Core.SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxWebSocketServerException(ex);
            }
        }

        /// <summary>
        /// Runs the host's Start on the calling thread; the Active property reports the resulting
        /// state.
        /// </summary>
        public void Start()
        {
            if (!rtk_pass)
            {
                Core.RuntimeKeyStore.CheckKey(879, typeof(WebSocketServer), rtk);
                rtk_pass = true;
            }
            try
            {
                this.obj.Start();
            }
            catch (Core.SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxWebSocketServerException(ex);
            }
        }

        /// <summary>
        /// Runs the host's Start on a task. It is subject to the same single-pending-call rule,
        /// through asyncMethodName, as the other *Async methods.
        /// </summary>
        public System.Threading.Tasks.Task StartAsync()
        {
            if (!rtk_pass)
            {
                Core.RuntimeKeyStore.CheckKey(879, typeof(WebSocketServer), rtk);
                rtk_pass = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName))
                throw new InvalidOperationException(string.Concat("The previous call to '", asyncMethodName, "' has not yet completed."));
            asyncMethodName = "StartAsync";
            return System.Threading.Tasks.Task.Factory.StartNew(
                delegate() {
                    Core.SecureBlackboxErrorBase ex = null;
                    try
                    {
                        this.obj.Start();
                    } 
                    catch (Core.SecureBlackboxErrorBase err)
                    {
                        ex = err;
                        if (StartCompleted == null) throw new SecureBlackboxWebSocketServerException(err);
                    }                    
                    finally {
                        // Cleared before StartCompleted is raised, so the handler can immediately
                        // call StopAsync or another *Async method.
                        asyncMethodName = "";
                        
                        if (StartCompleted != null)
                        {
                            WebSocketServerAsyncCompletedEventArgs e = new WebSocketServerAsyncCompletedEventArgs();
                            if (ex != null)
                            {
                                e._ErrorCode = ex.GetErrorCode();
                                e._Description = ex.GetDescription();
                            }
                            StartCompleted(this, e);
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Runs the host's Stop on the calling thread, regardless of any *Async call still pending.
        /// </summary>
        public void Stop()
        {
            if (!rtk_pass)
            {
                Core.RuntimeKeyStore.CheckKey(879, typeof(WebSocketServer), rtk);
                rtk_pass = true;
            }
            try
            {
                this.obj.Stop();
            }
            catch (Core.SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxWebSocketServerException(ex);
            }
        }

        /// <summary>
        /// Runs the host's Stop on a task. It is refused with InvalidOperationException while any
        /// other *Async call is pending.
        /// </summary>
        public System.Threading.Tasks.Task StopAsync()
        {
            if (!rtk_pass)
            {
                Core.RuntimeKeyStore.CheckKey(879, typeof(WebSocketServer), rtk);
                rtk_pass = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName))
                throw new InvalidOperationException(string.Concat("The previous call to '", asyncMethodName, "' has not yet completed."));
            asyncMethodName = "StopAsync";
            return System.Threading.Tasks.Task.Factory.StartNew(
                delegate() {
                    Core.SecureBlackboxErrorBase ex = null;
                    try
                    {
                        this.obj.Stop();
                    } 
                    catch (Core.SecureBlackboxErrorBase err)
                    {
                        ex = err;
                        if (StopCompleted == null) throw new SecureBlackboxWebSocketServerException(err);
                    }                    
                    finally {
                        // Cleared before StopCompleted is raised, so the handler can start another
                        // *Async call.
                        asyncMethodName = "";
                        
                        if (StopCompleted != null)
                        {
                            WebSocketServerAsyncCompletedEventArgs e = new WebSocketServerAsyncCompletedEventArgs();
                            if (ex != null)
                            {
                                e._ErrorCode = ex.GetErrorCode();
                                e._Description = ex.GetDescription();
                            }
                            StopCompleted(this, e);
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Each public event has its own delegate type taking the sender and a typed arguments
        /// object. The five completion delegates all share WebSocketServerAsyncCompletedEventArgs.
        /// </summary>
        public delegate void OnAcceptHandler(object sender, WebSocketServerAcceptEventArgs e);
        public delegate void OnAuthAttemptHandler(object sender, WebSocketServerAuthAttemptEventArgs e);
        public delegate void OnBinaryDataHandler(object sender, WebSocketServerBinaryDataEventArgs e);
        public delegate void OnCleanupCompletedHandler(object sender, WebSocketServerAsyncCompletedEventArgs e);
        public delegate void OnConnectHandler(object sender, WebSocketServerConnectEventArgs e);
        public delegate void OnDataHandler(object sender, WebSocketServerDataEventArgs e);
        public delegate void OnDisconnectHandler(object sender, WebSocketServerDisconnectEventArgs e);
        public delegate void OnErrorHandler(object sender, WebSocketServerErrorEventArgs e);
        public delegate void OnExternalSignHandler(object sender, WebSocketServerExternalSignEventArgs e);
        public delegate void OnGetRequestHandler(object sender, WebSocketServerGetRequestEventArgs e);
        public delegate void OnKeepAliveResponseHandler(object sender, WebSocketServerKeepAliveResponseEventArgs e);
        public delegate void OnNotificationHandler(object sender, WebSocketServerNotificationEventArgs e);
        public delegate void OnSendDataCompletedHandler(object sender, WebSocketServerAsyncCompletedEventArgs e);
        public delegate void OnSendTextCompletedHandler(object sender, WebSocketServerAsyncCompletedEventArgs e);
        public delegate void OnStartCompletedHandler(object sender, WebSocketServerAsyncCompletedEventArgs e);
        public delegate void OnStopCompletedHandler(object sender, WebSocketServerAsyncCompletedEventArgs e);
        public delegate void OnSupercoreInterceptHandler(object sender, WebSocketServerSupercoreInterceptEventArgs e);
        public delegate void OnTLSCertValidateHandler(object sender, WebSocketServerTLSCertValidateEventArgs e);
        public delegate void OnTLSEstablishedHandler(object sender, WebSocketServerTLSEstablishedEventArgs e);
        public delegate void OnTLSHandshakeHandler(object sender, WebSocketServerTLSHandshakeEventArgs e);
        public delegate void OnTLSPSKHandler(object sender, WebSocketServerTLSPSKEventArgs e);
        public delegate void OnTLSShutdownHandler(object sender, WebSocketServerTLSShutdownEventArgs e);
        public delegate void OnTextDataHandler(object sender, WebSocketServerTextDataEventArgs e);
        public delegate void OnWebSocketConnectHandler(object sender, WebSocketServerWebSocketConnectEventArgs e);
        public delegate void OnWebSocketDisconnectHandler(object sender, WebSocketServerWebSocketDisconnectEventArgs e);
    }
}
