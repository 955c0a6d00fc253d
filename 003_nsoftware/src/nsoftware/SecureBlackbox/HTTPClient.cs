/*
 * Wraps a core HTTP request client in a component that exposes its settings as properties, its
 * requests as blocking and task-based methods, and its callbacks as .NET events. The constructor
 * creates the core with this object as its event sink, so the core calls the public Fire methods,
 * which run attached handlers and turn handler exceptions into OnError notifications plus a stored
 * core error. Properties and methods forward to the core and rewrap its exceptions. Before any
 * request or Config call, a runtime key is applied once per instance unless the constructor
 * already settled licensing. Task-based methods share one flag that allows a single pending call
 * at a time.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox
{
    /// <summary>
    /// Receives callbacks from the core through the three Core event interfaces it implements. It
    /// forwards state to the core on every property access and keeps no copy of request or response
    /// data itself. Besides the core it holds only the licensing fields, the async call marker and
    /// two static members. Most members follow one of a few fixed shapes: a Fire method, a wrapper
    /// property, a blocking request, or a task-based request.
    /// </summary>
    public class HTTPClient : IDisposable, Core.IDynamicDataEvents, Core.IHttpClientEvents, Core.ISupercoreEvents
    {
        /// <summary>
        /// Core object that does all HTTP and TLS work. It is created once in the constructor and
        /// released in MyDispose. Nearly every property, method and Fire call below reaches through
        /// this field, including the Charset lookup done by each Fire method.
        /// </summary>
        private Core.HttpRequestClient core;
        /// <summary>
        /// Lock object created in the constructor and handed to the core constructor. The public
        /// SyncRoot property does not return this field; it reads and writes the core's context
        /// instead.
        /// </summary>
        private object syncRoot;
        /// <summary>
        /// Runtime key given to the constructor or to the RuntimeLicense setter, or read back from
        /// the runtime key store by the RuntimeLicense getter. It is null until one of these sets
        /// it. The lazy apply step in the public methods passes it as it stands, so that step may
        /// pass null.
        /// </summary>
        private string runtimeKey;
        /// <summary>
        /// True once licensing needs no more work for this instance. The constructor sets it when
        /// the license checker reports support or when a key is passed in. Otherwise the first
        /// public method call applies runtimeKey and sets it, so each instance does that step at
        /// most once.
        /// </summary>
        private bool runtimeKeyProcessed;
        /// <summary>
        /// Only released in MyDispose; nothing in this class assigns it.
        /// </summary>
        private License license;

        /// <summary>
        /// The three shorter constructors all chain to the two-argument one, passing null for any
        /// container or key they do not take.
        /// </summary>
        public HTTPClient() : this(null, null) { }

        public HTTPClient(string rtk) : this(null, rtk) { }

        public HTTPClient(System.ComponentModel.IContainer container) : this(container, null) { }

        /// <summary>
        /// Runs the core setup first and licensing second. The licensing part ends in one of three
        /// ways: a supported license checker, a key supplied in rtk, or neither, which leaves
        /// runtimeKeyProcessed false so the first request or Config call applies runtimeKey later.
        /// </summary>
        public HTTPClient(System.ComponentModel.IContainer container, string rtk)
        {
            // Registering a handle with a container lets the container dispose this object.
            if (container != null)
                container.Add(new ContainerHandle(this));

            // Called before the core object exists, so it has to come ahead of the core
            // construction in the try block below.
            Neo.NeoOuterLayerEndpoint.ConnectToSupercore();

            // Creates the core with this instance as its event target and the lock object, then
            // puts it in a starting state. AuthTypes 0, FIPSMode false and an empty OutputFile
            // match the DefaultValue attributes on those properties. A core exception raised here
            // is caught and not reported, so construction still completes.
            try {
                syncRoot = new object();
                core = new Core.HttpRequestClient(this, syncRoot);
                core.SetAuthFlags(0);
                core.SetDirty(false);
                core.SetKeepAlivePolicy(0);
                core.SetOutputFilePath("");
            } catch (Core.SecureBlackboxException2) { }

            // When the checker reports support, the constructor returns at once. An rtk argument
            // is then neither stored in runtimeKey nor applied, and the RuntimeLicense getter will
            // later read from the key store instead.
            if (Core.LicenseChecker.IsSupported()) {
                runtimeKeyProcessed = true;
                return;
            }
            // A supplied key is stored, applied to the key store under 601 for this type and
            // passed to SetRtk. Marking it processed means the lazy apply step in the public
            // methods is skipped for this instance.
            if (rtk != null) {
                this.runtimeKey = rtk;
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), rtk);
                runtimeKeyProcessed = true;
                Neo.NeoOuterLayerEndpoint.SetRtk(rtk);

                return;
            }

        }

        /// <summary>
        /// Releases resources in a fixed order: the license object first, then the core. The
        /// license field is nulled so a second call skips it. The core field is not nulled, so a
        /// second Dispose calls core.Dispose again. Only Dispose(true) reaches this method.
        /// </summary>
        private void MyDispose()
        {
            if (license != null) {
                license.Dispose();
                license = null;
            }
            if (core != null) {
                core.Dispose();
            }
        }

        [Category("HTTPClient")]
        [DefaultValue("")]
        [Description("Runtime license key (derived automatically from the development license).")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public string RuntimeLicense
        {
            // Resolves the key in three steps. A non-empty stored key wins. Otherwise the key
            // store is read for 601 and this type, with any exception ignored, and a non-empty
            // result is pushed to SetRtk. Null becomes an empty string on return. For example,
            // with nothing stored and a store read that throws, the caller gets "" and SetRtk is
            // not called.
            get 
            {
                if (runtimeKey != null && runtimeKey.Length > 0) {
                    return runtimeKey;
                    }
                try {
                    int defaultFlags = 0;
                    // The flags value starts at 0 and is passed by reference; whatever the store
                    // writes back into it is not used afterwards.
                    runtimeKey = Core.RuntimeLicenseStore.ReadRuntimeKey(601, typeof(HTTPClient), ref defaultFlags);
                }
                catch (Exception) { }
                if(!String.IsNullOrEmpty(runtimeKey)) 
                    Neo.NeoOuterLayerEndpoint.SetRtk(runtimeKey);
                if (runtimeKey != null)
                    return runtimeKey;
                return "";
            }
            // The value "-" clears the stored key and sends an empty key to SetRtk. Null and empty
            // strings are ignored and keep the old key. Any other value is stored and sent to
            // SetRtk but not to ApplyRuntimeKey, so a key set after runtimeKeyProcessed became
            // true is not applied to the key store.
            set 
            {
                if (value == "-") { // license clear
                    runtimeKey = null;
                    Neo.NeoOuterLayerEndpoint.SetRtk("");
                    return;
                    }
                if (value != null && value.Length > 0) {
                    runtimeKey = value;
                    Neo.NeoOuterLayerEndpoint.SetRtk(runtimeKey);
                    }
            }
        }

        /// <summary>
        /// Standard dispose pattern: only an explicit Dispose passes true and frees the license and
        /// core. No finalizer is declared here, so a call with false does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing) {
                MyDispose();
            }
        }

        /// <summary>
        /// Disposes managed state and then suppresses finalization for this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;

        [Description("Fired to report a received cookie.")]
        public event OnCookieHandler OnCookie;

        [Description("Marks the start of the incoming HTML document or file.")]
        public event OnDocumentBeginHandler OnDocumentBegin;

        [Description("Marks the successful receipt of the incoming HTML document or file.")]
        public event OnDocumentEndHandler OnDocumentEnd;

        [Description("Requests a portion of data to be uploaded from the application.")]
        public event OnDynamicDataNeededHandler OnDynamicDataNeeded;

        /// <summary>
        /// Receives both core-reported errors, via FireError, and exceptions thrown by the other
        /// event handlers of this class, which the Fire methods turn into error code and
        /// description pairs.
        /// </summary>
        [Description("Information about errors during data delivery.")]
        public event OnErrorHandler OnError;

        [Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
        public event OnExternalSignHandler OnExternalSign;

        [Description("Fires when the request headers have been formed and are about to be sent to the server.")]
        public event OnHeadersPreparedHandler OnHeadersPrepared;

        [Description("Fires when the HTTP response headers have just been received from the server.")]
        public event OnHeadersReceivedHandler OnHeadersReceived;

        [Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;

        [Description("Fires periodically during the data transfer.")]
        public event OnProgressHandler OnProgress;

        [Description("Fires when the server suggests a redirect.")]
        public event OnRedirectionHandler OnRedirection;

        [Description("Fires when a remote TLS party requests a client certificate.")]
        public event OnTLSCertNeededHandler OnTLSCertNeeded;

        [Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
        public event OnTLSCertValidateHandler OnTLSCertValidate;

        [Description("Fires when a TLS handshake with Host successfully completes.")]
        public event OnTLSEstablishedHandler OnTLSEstablished;

        [Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
        public event OnTLSHandshakeHandler OnTLSHandshake;

        [Description("Notifies the application about the PSK key exchange.")]
        public event OnTLSPSKHandler OnTLSPSK;

        [Description("Reports the graceful closure of a TLS connection.")]
        public event OnTLSShutdownHandler OnTLSShutdown;

        /// <summary>
        /// Completion events for the task-based methods, one per request kind. Each fires on the
        /// worker thread when its request ends. Whether a handler is attached also decides whether
        /// a core failure faults the returned task.
        /// </summary>
        public event OnDeleteCompletedHandler DeleteCompleted;

        public event OnGetCompletedHandler GetCompleted;

        public event OnHeadCompletedHandler HeadCompleted;

        public event OnOptionsCompletedHandler OptionsCompleted;

        public event OnPostCompletedHandler PostCompleted;

        public event OnPostBytesCompletedHandler PostBytesCompleted;

        public event OnPostFileCompletedHandler PostFileCompleted;

        public event OnPostStreamCompletedHandler PostStreamCompleted;

        public event OnPostWebFormCompletedHandler PostWebFormCompleted;

        public event OnPutCompletedHandler PutCompleted;

        public event OnPutBytesCompletedHandler PutBytesCompleted;

        public event OnPutFileCompletedHandler PutFileCompleted;

        public event OnPutStreamCompletedHandler PutStreamCompleted;

        public event OnTraceCompletedHandler TraceCompleted;

        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public object SyncRoot
        {
            // Returns the core's context object, not the private syncRoot field. Assigning null or
            // another object replaces the core context through SetContext.
            get 
            {
                return core.GetContext();
            }
            set 
            {
                core.SetContext(value);
            }
        }

        // This method is intended to be called from business logic classes, it allows to fire events in the components.
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, object sbbObj)
        {
            // Every Fire method below does the same: build arguments only when a handler is
            // attached, set Charset from the core name, run the handler, and on any exception wrap
            // it with code -1, report it to OnError and store it in the core with SetError.
            // Without a handler nothing is built and no error is set.
            if (OnSupercoreIntercept != null) {
                HTTPClientSupercoreInterceptEventArgs e = new HTTPClientSupercoreInterceptEventArgs();
                e.Charset = core.GetName();
                e._opId = opId;
                e._id = id;
                e._obj = sbbObj;
                try {
                    OnSupercoreIntercept(this, e);
                }
                catch (Exception ex) {
                    // Handler failures always carry code -1. The message joins a fixed prefix
                    // naming the event with the original exception message, so OnError sees which
                    // handler threw.
                    Core.SecureBlackboxException2 nsslEx = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
                    // OnError runs before SetError. An exception from the OnError handler is not
                    // caught here and leaves this method, so SetError is then skipped.
                    if (OnError != null) {
                        HTTPClientErrorEventArgs ex_e = new HTTPClientErrorEventArgs();
                        ex_e._ErrorCode = nsslEx.GetErrorCode();
                        ex_e._Description = nsslEx.GetDescription();
                        OnError(this, ex_e);
                    }
                    core.SetError(nsslEx);
                }
             }
        }

        // This method is intended to be called from business logic classes, it allows to fire events in the components.
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireCookie(string cookieText)
        {
            // Passes the cookie text to the handler. Nothing is copied back from the arguments, so
            // the handler cannot alter what the core keeps.
            if (OnCookie != null) {
                HTTPClientCookieEventArgs e = new HTTPClientCookieEventArgs();
                e.Charset = core.GetName();
                e._CookieText = cookieText;
                try {
                    OnCookie(this, e);
                }
                catch (Exception ex) {
                    Core.SecureBlackboxException2 nsslEx = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Cookie event handler: " + ex.Message);
                    if (OnError != null) {
                        HTTPClientErrorEventArgs ex_e = new HTTPClientErrorEventArgs();
                        ex_e._ErrorCode = nsslEx.GetErrorCode();
                        ex_e._Description = nsslEx.GetDescription();
                        OnError(this, ex_e);
                    }
                    core.SetError(nsslEx);
                }
             }
        }

        // This method is intended to be called from business logic classes, it allows to fire events in the components.
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireDocumentBegin()
        {
            // Carries no data besides Charset. A failing handler is still recorded in the core
            // through SetError.
            if (OnDocumentBegin != null) {
                HTTPClientDocumentBeginEventArgs e = new HTTPClientDocumentBeginEventArgs();
                e.Charset = core.GetName();
                try {
                    OnDocumentBegin(this, e);
                }
                catch (Exception ex) {
                    Core.SecureBlackboxException2 nsslEx = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the DocumentBegin event handler: " + ex.Message);
                    if (OnError != null) {
                        HTTPClientErrorEventArgs ex_e = new HTTPClientErrorEventArgs();
                        ex_e._ErrorCode = nsslEx.GetErrorCode();
                        ex_e._Description = nsslEx.GetDescription();
                        OnError(this, ex_e);
                    }
                    core.SetError(nsslEx);
                }
             }
        }

        // This method is intended to be called from business logic classes, it allows to fire events in the components.
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireDocumentEnd()
        {
            // Same shape as FireDocumentBegin; nothing is read back from the arguments after the
            // handler runs.
            if (OnDocumentEnd != null) {
                HTTPClientDocumentEndEventArgs e = new HTTPClientDocumentEndEventArgs();
                e.Charset = core.GetName();
                try {
                    OnDocumentEnd(this, e);
                }
                catch (Exception ex) {
                    Core.SecureBlackboxException2 nsslEx = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the DocumentEnd event handler: " + ex.Message);
                    if (OnError != null) {
                        HTTPClientErrorEventArgs ex_e = new HTTPClientErrorEventArgs();
                        ex_e._ErrorCode = nsslEx.GetErrorCode();
                        ex_e._Description = nsslEx.GetDescription();
                        OnError(this, ex_e);
                    }
                    core.SetError(nsslEx);
                }
             }
        }

        // This method is intended to be called from business logic classes, it allows to fire events in the components.
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireDynamicDataNeeded(int bytesNeeded)
        {
            // Tells the handler how many bytes the core wants next. The handler does not return
            // them through the arguments; the DynamicData property is the channel the core reads
            // from.
            if (OnDynamicDataNeeded != null) {
                HTTPClientDynamicDataNeededEventArgs e = new HTTPClientDynamicDataNeededEventArgs();
                e.Charset = core.GetName();
                e._BytesNeeded = bytesNeeded;
                try {
                    OnDynamicDataNeeded(this, e);
                }
                catch (Exception ex) {
                    Core.SecureBlackboxException2 nsslEx = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the DynamicDataNeeded event handler: " + ex.Message);
                    if (OnError != null) {
                        HTTPClientErrorEventArgs ex_e = new HTTPClientErrorEventArgs();
                        ex_e._ErrorCode = nsslEx.GetErrorCode();
                        ex_e._Description = nsslEx.GetDescription();
                        OnError(this, ex_e);
                    }
                    core.SetError(nsslEx);
                }
             }
        }

        // This method is intended to be called from business logic classes, it allows to fire events in the components.
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description)
        {
            // Unlike the other Fire methods, a failing OnError handler is not reported to OnError
            // again, which would call the same handler recursively. Its exception only reaches the
            // core through SetError.
            if (OnError != null) {
                HTTPClientErrorEventArgs e = new HTTPClientErrorEventArgs();
                e.Charset = core.GetName();
                e._ErrorCode = errorCode;
                e._Description = description;
                try {
                    OnError(this, e);
                }
                catch (Exception ex) {
                    Core.SecureBlackboxException2 nsslEx = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                    core.SetError(nsslEx);
                }
             }
        }

        // This method is intended to be called from business logic classes, it allows to fire events in the components.
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
        {
            // Copies signedData[0] into the arguments before the handler runs and writes the
            // arguments' value back afterwards. The one-element array acts as an output parameter
            // for the core. The write-back runs even after a handler exception, so a value the
            // handler set before throwing still reaches the core.
            if (OnExternalSign != null) {
                HTTPClientExternalSignEventArgs e = new HTTPClientExternalSignEventArgs();
                e.Charset = core.GetName();
                e._OperationId = operationId;
                e._HashAlgorithm = hashAlgorithm;
                e._Pars = pars;
                e._Data = data;
                e._SignedData = signedData[0];
                try {
                    OnExternalSign(this, e);
                }
                catch (Exception ex) {
                    Core.SecureBlackboxException2 nsslEx = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
                    if (OnError != null) {
                        HTTPClientErrorEventArgs ex_e = new HTTPClientErrorEventArgs();
                        ex_e._ErrorCode = nsslEx.GetErrorCode();
                        ex_e._Description = nsslEx.GetDescription();
                        OnError(this, ex_e);
                    }
                    core.SetError(nsslEx);
                }
                // This write-back is inside the handler check; with no handler attached signedData
                // is not touched.
                signedData[0] = e._SignedData;
            }
        }

        // This method is intended to be called from business logic classes, it allows to fire events in the components.
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireHeadersPrepared()
        {
            if (OnHeadersPrepared != null) {
                HTTPClientHeadersPreparedEventArgs e = new HTTPClientHeadersPreparedEventArgs();
                e.Charset = core.GetName();
                try {
                    OnHeadersPrepared(this, e);
                }
                catch (Exception ex) {
                    Core.SecureBlackboxException2 nsslEx = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the HeadersPrepared event handler: " + ex.Message);
                    if (OnError != null) {
                        HTTPClientErrorEventArgs ex_e = new HTTPClientErrorEventArgs();
                        ex_e._ErrorCode = nsslEx.GetErrorCode();
                        ex_e._Description = nsslEx.GetDescription();
                        OnError(this, ex_e);
                    }
                    core.SetError(nsslEx);
                }
             }
        }

        // This method is intended to be called from business logic classes, it allows to fire events in the components.
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireHeadersReceived()
        {
            if (OnHeadersReceived != null) {
                HTTPClientHeadersReceivedEventArgs e = new HTTPClientHeadersReceivedEventArgs();
                e.Charset = core.GetName();
                try {
                    OnHeadersReceived(this, e);
                }
                catch (Exception ex) {
                    Core.SecureBlackboxException2 nsslEx = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the HeadersReceived event handler: " + ex.Message);
                    if (OnError != null) {
                        HTTPClientErrorEventArgs ex_e = new HTTPClientErrorEventArgs();
                        ex_e._ErrorCode = nsslEx.GetErrorCode();
                        ex_e._Description = nsslEx.GetDescription();
                        OnError(this, ex_e);
                    }
                    core.SetError(nsslEx);
                }
             }
        }

        // This method is intended to be called from business logic classes, it allows to fire events in the components.
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(string eventID, string eventParam)
        {
            if (OnNotification != null) {
                HTTPClientNotificationEventArgs e = new HTTPClientNotificationEventArgs();
                e.Charset = core.GetName();
                e._EventID = eventID;
                e._EventParam = eventParam;
                try {
                    OnNotification(this, e);
                }
                catch (Exception ex) {
                    Core.SecureBlackboxException2 nsslEx = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
                    if (OnError != null) {
                        HTTPClientErrorEventArgs ex_e = new HTTPClientErrorEventArgs();
                        ex_e._ErrorCode = nsslEx.GetErrorCode();
                        ex_e._Description = nsslEx.GetDescription();
                        OnError(this, ex_e);
                    }
                    core.SetError(nsslEx);
                }
             }
        }

        // This method is intended to be called from business logic classes, it allows to fire events in the components.
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireProgress(long total, long current, bool[] cancel)
        {
            // The one-element cancel array carries the flag both ways. Its current value goes into
            // the arguments and the handler's final value is written back. For example, a handler
            // that sets Cancel to true at total 1000 and current 400 leaves cancel[0] true for the
            // core to read.
            if (OnProgress != null) {
                HTTPClientProgressEventArgs e = new HTTPClientProgressEventArgs();
                e.Charset = core.GetName();
                e._Total = total;
                e._Current = current;
                e._Cancel = cancel[0];
                try {
                    OnProgress(this, e);
                }
                catch (Exception ex) {
                    Core.SecureBlackboxException2 nsslEx = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
                    if (OnError != null) {
                        HTTPClientErrorEventArgs ex_e = new HTTPClientErrorEventArgs();
                        ex_e._ErrorCode = nsslEx.GetErrorCode();
                        ex_e._Description = nsslEx.GetDescription();
                        OnError(this, ex_e);
                    }
                    core.SetError(nsslEx);
                }
                // Written back after the try and catch, so a cancel request set before a handler
                // exception still takes effect.
                cancel[0] = e._Cancel;
            }
        }

        // This method is intended to be called from business logic classes, it allows to fire events in the components.
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireRedirection(string oldURL, string[] newURL, bool[] allowRedirection)
        {
            // Both newURL and allowRedirection are one-element in and out arrays. The handler can
            // replace the target address or refuse the redirect, and both values are written back
            // after the handler, even after an exception.
            if (OnRedirection != null) {
                HTTPClientRedirectionEventArgs e = new HTTPClientRedirectionEventArgs();
                e.Charset = core.GetName();
                e._OldURL = oldURL;
                e._NewURL = newURL[0];
                e._AllowRedirection = allowRedirection[0];
                try {
                    OnRedirection(this, e);
                }
                catch (Exception ex) {
                    Core.SecureBlackboxException2 nsslEx = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Redirection event handler: " + ex.Message);
                    if (OnError != null) {
                        HTTPClientErrorEventArgs ex_e = new HTTPClientErrorEventArgs();
                        ex_e._ErrorCode = nsslEx.GetErrorCode();
                        ex_e._Description = nsslEx.GetDescription();
                        OnError(this, ex_e);
                    }
                    core.SetError(nsslEx);
                }
                newURL[0] = e._NewURL;
                allowRedirection[0] = e._AllowRedirection;
             }
        }

        // This method is intended to be called from business logic classes, it allows to fire events in the components.
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSCertNeeded(string host, string CANames)
        {
            // Passes the host and CA names. Nothing is read back from the arguments, so a
            // certificate chosen by the handler has to reach the core by another route, such as
            // the TLSClientChain property.
            if (OnTLSCertNeeded != null) {
                HTTPClientTLSCertNeededEventArgs e = new HTTPClientTLSCertNeededEventArgs();
                e.Charset = core.GetName();
                e._Host = host;
                e._CANames = CANames;
                try {
                    OnTLSCertNeeded(this, e);
                }
                catch (Exception ex) {
                    Core.SecureBlackboxException2 nsslEx = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ex.Message);
                    if (OnError != null) {
                        HTTPClientErrorEventArgs ex_e = new HTTPClientErrorEventArgs();
                        ex_e._ErrorCode = nsslEx.GetErrorCode();
                        ex_e._Description = nsslEx.GetDescription();
                        OnError(this, ex_e);
                    }
                    core.SetError(nsslEx);
                }
             }
        }

        // This method is intended to be called from business logic classes, it allows to fire events in the components.
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept)
        {
            // The accept flag starts from accept[0] and the handler's final value is written back.
            // Without a handler, accept[0] stays at whatever the core passed in.
            if (OnTLSCertValidate != null) {
                HTTPClientTLSCertValidateEventArgs e = new HTTPClientTLSCertValidateEventArgs();
                e.Charset = core.GetName();
                e._ServerHost = serverHost;
                e._ServerIP = serverIP;
                e._Accept = accept[0];
                try {
                    OnTLSCertValidate(this, e);
                }
                catch (Exception ex) {
                    Core.SecureBlackboxException2 nsslEx = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
                    if (OnError != null) {
                        HTTPClientErrorEventArgs ex_e = new HTTPClientErrorEventArgs();
                        ex_e._ErrorCode = nsslEx.GetErrorCode();
                        ex_e._Description = nsslEx.GetDescription();
                        OnError(this, ex_e);
                    }
                    core.SetError(nsslEx);
                }
                accept[0] = e._Accept;
             }
        }

        // This method is intended to be called from business logic classes, it allows to fire events in the components.
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort)
        {
            // The connection id array is placed in the arguments as is, with no clone, unlike the
            // DynamicData setter. The abort flag is passed in and written back like the other
            // one-element arrays.
            if (OnTLSEstablished != null) {
                HTTPClientTLSEstablishedEventArgs e = new HTTPClientTLSEstablishedEventArgs();
                e.Charset = core.GetName();
                e._Host = host;
                e._Version = version;
                e._Ciphersuite = ciphersuite;
                e._ConnectionId = connectionId;
                e._Abort = abort[0];
                try {
                    OnTLSEstablished(this, e);
                }
                catch (Exception ex) {
                    Core.SecureBlackboxException2 nsslEx = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
                    if (OnError != null) {
                        HTTPClientErrorEventArgs ex_e = new HTTPClientErrorEventArgs();
                        ex_e._ErrorCode = nsslEx.GetErrorCode();
                        ex_e._Description = nsslEx.GetDescription();
                        OnError(this, ex_e);
                    }
                    core.SetError(nsslEx);
                }
                abort[0] = e._Abort;
             }
        }

        // This method is intended to be called from business logic classes, it allows to fire events in the components.
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSHandshake(string host, bool[] abort)
        {
            // The handler runs before the handshake proceeds and can set Abort, which is copied
            // back into abort[0] after the handler returns or throws.
            if (OnTLSHandshake != null) {
                HTTPClientTLSHandshakeEventArgs e = new HTTPClientTLSHandshakeEventArgs();
                e.Charset = core.GetName();
                e._Host = host;
                e._Abort = abort[0];
                try {
                    OnTLSHandshake(this, e);
                }
                catch (Exception ex) {
                    Core.SecureBlackboxException2 nsslEx = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
                    if (OnError != null) {
                        HTTPClientErrorEventArgs ex_e = new HTTPClientErrorEventArgs();
                        ex_e._ErrorCode = nsslEx.GetErrorCode();
                        ex_e._Description = nsslEx.GetDescription();
                        OnError(this, ex_e);
                    }
                    core.SetError(nsslEx);
                }
                abort[0] = e._Abort;
             }
        }

        // This method is intended to be called from business logic classes, it allows to fire events in the components.
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSPSK(string host, string hint)
        {
            // Passes host and hint only. No value is copied back from the arguments afterwards.
            if (OnTLSPSK != null) {
                HTTPClientTLSPSKEventArgs e = new HTTPClientTLSPSKEventArgs();
                e.Charset = core.GetName();
                e._Host = host;
                e._Hint = hint;
                try {
                    OnTLSPSK(this, e);
                }
                catch (Exception ex) {
                    Core.SecureBlackboxException2 nsslEx = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
                    if (OnError != null) {
                        HTTPClientErrorEventArgs ex_e = new HTTPClientErrorEventArgs();
                        ex_e._ErrorCode = nsslEx.GetErrorCode();
                        ex_e._Description = nsslEx.GetDescription();
                        OnError(this, ex_e);
                    }
                    core.SetError(nsslEx);
                }
             }
        }

        // This method is intended to be called from business logic classes, it allows to fire events in the components.
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSShutdown(string host)
        {
            // Reports the host only; no result is read back.
            if (OnTLSShutdown != null) {
                HTTPClientTLSShutdownEventArgs e = new HTTPClientTLSShutdownEventArgs();
                e.Charset = core.GetName();
                e._Host = host;
                try {
                    OnTLSShutdown(this, e);
                }
                catch (Exception ex) {
                    Core.SecureBlackboxException2 nsslEx = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
                    if (OnError != null) {
                        HTTPClientErrorEventArgs ex_e = new HTTPClientErrorEventArgs();
                        ex_e._ErrorCode = nsslEx.GetErrorCode();
                        ex_e._Description = nsslEx.GetDescription();
                        OnError(this, ex_e);
                    }
                    core.SetError(nsslEx);
                }
             }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("HTTPClient")]
        [Browsable(false)]
        [Description("The certificates that must be rejected as trust anchors.")]
        public CertificateList BlockedCertificates
        {
            // Each get builds a fresh wrapper around the core list, so two reads return different
            // wrapper objects over the same core list. The false second argument matches the other
            // settable lists; only the lists read through GetReceivedHeaders and
            // GetReceivedCertificates pass true.
            get
            {
                try
                {
                    Core.CertificateList2 list = core.GetBlockedCertificates();
                    return list != null ? new CertificateList(list, false, 0) : null;
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxException(e);
                }
            }
            // Passes the wrapper's underlying core list, or null, to the core. Core errors become
            // SecureBlackboxException here, as on all list properties, while most other properties
            // raise SecureBlackboxHTTPClientException.
            set
            {
                try
                {
                    core.SetBlockedCertificates(value != null ? (Core.CertificateList2)value.GetUnderlyingObject() : null);
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxException(e);
                }
            }
        }

        [Description("Returns the details of the underlying network connection.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        [Browsable(false)]
        [Category("HTTPClient")]
        public TLSConnectionInfo ConnectionInfo
        {
            // Read-only view built from the core's handshake information on every access. It
            // returns null when the core has none, for example before any connection.
            get
            {
                try
                {
                    Core.ConnectionInfoCore info = core.GetHandshakeInfo();
                    return info != null ? new TLSConnectionInfo(info) : null;
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxHTTPClientException(e);
                }
            }
        }

        /// <summary>
        /// Designer serialization looks for a method named ShouldSerialize plus the property name.
        /// Returning false keeps this property out of generated designer code.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeConnectionInfo()
        {
            return false;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        [Category("HTTPClient")]
        [Browsable(true)]
        [Description("Provides access to external signing and DC parameters.")]
        public ExternalCrypto ExternalCrypto
        {
            // Wraps the core's settings object on each read. It has no setter, so changes go
            // through the returned object.
            get
            {
                try
                {
                    Core.ExternalCryptoSettings settings = core.GetSigningPolicy();
                    return settings != null ? new ExternalCrypto(settings) : null;
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxHTTPClientException(e);
                }
            }
        }

        /// <summary>
        /// Always false, so designer code never writes ExternalCrypto even though its attributes
        /// mark it Content.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeExternalCrypto()
        {
            return false;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("HTTPClient")]
        [Browsable(false)]
        [Description("Additional certificates for chain validation.")]
        public CertificateList KnownCertificates
        {
            // Same wrapper and unwrapper scheme as BlockedCertificates, against the core's known
            // certificate list.
            get
            {
                try
                {
                    Core.CertificateList2 list = core.GetKnownCertificates();
                    return list != null ? new CertificateList(list, false, 0) : null;
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxException(e);
                }
            }
            set
            {
                try
                {
                    core.SetKnownCertificates(value != null ? (Core.CertificateList2)value.GetUnderlyingObject() : null);
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxException(e);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("HTTPClient")]
        [Browsable(false)]
        [Description("Additional CRLs for chain validation.")]
        public CRLList KnownCRLs
        {
            // Same scheme as the certificate lists, using the core CRL list type for both the cast
            // and the wrapper.
            get
            {
                try
                {
                    Core.CrlList list = core.GetKnownCrls();
                    return list != null ? new CRLList(list, false, 0) : null;
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxException(e);
                }
            }
            set
            {
                try
                {
                    core.SetKnownCrls(value != null ? (Core.CrlList)value.GetUnderlyingObject() : null);
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxException(e);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("HTTPClient")]
        [Browsable(false)]
        [Description("Additional OCSP responses for chain validation.")]
        public OCSPResponseList KnownOCSPs
        {
            // Same scheme again, with the core OCSP response list type.
            get
            {
                try
                {
                    Core.OcspResponseList list = core.GetKnownOcsps();
                    return list != null ? new OCSPResponseList(list, false, 0) : null;
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxException(e);
                }
            }
            set
            {
                try
                {
                    core.SetKnownOcsps(value != null ? (Core.OcspResponseList)value.GetUnderlyingObject() : null);
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxException(e);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        [Category("HTTPClient")]
        [Browsable(true)]
        [Description("The proxy server settings.")]
        public ProxySettings Proxy
        {
            // Wraps the core's proxy options on every read; there is no setter, so settings change
            // through the returned object.
            get
            {
                try
                {
                    Core.ProxyOptions options = core.GetProtocolSettings();
                    return options != null ? new ProxySettings(options) : null;
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxHTTPClientException(e);
                }
            }
        }

        /// <summary>
        /// Always false, so the designer does not write Proxy despite its Content visibility.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeProxy()
        {
            return false;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(false)]
        [Category("HTTPClient")]
        [Description("Contains HTTP request headers.")]
        public StringNameValuePairList RequestHeaders
        {
            // No setter: header changes go through the returned wrapper list. It is built with
            // false as its second argument, unlike ResponseHeaders.
            get
            {
                try
                {
                    Core.StringNameValuePairCollection headers = core.GetPreparedHeaders();
                    return headers != null ? new StringNameValuePairList(headers, false, 0) : null;
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxException(e);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("HTTPClient")]
        [Browsable(false)]
        [Description("Provides access to common HTTP request properties.")]
        public HTTPRequestParameters RequestParameters
        {
            // Wraps the core's request parameter store on every read.
            get
            {
                try
                {
                    Core.RequestParameterStore parameters = core.GetRequestHolder();
                    return parameters != null ? new HTTPRequestParameters(parameters) : null;
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxHTTPClientException(e);
                }
            }
            // Passes the store returned by Unwrap, rather than the GetUnderlyingObject cast the
            // list setters use; a null value is passed to the core as null.
            set
            {
                try
                {
                    core.SetRequestHolder(value == null ? null : value.Unwrap());
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxHTTPClientException(e);
                }
            }
        }

        /// <summary>
        /// Unlike the other ShouldSerialize methods here, the answer depends on state: it calls the
        /// getter, which builds a wrapper, and serializes only when the core store is present.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeRequestParameters()
        {
            return RequestParameters != null;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("HTTPClient")]
        [Browsable(false)]
        [Description("Contains the HTTP server's response headers.")]
        public StringNameValuePairList ResponseHeaders
        {
            // Built from the headers the core received, with true as the second wrapper argument.
            // It has no setter.
            get
            {
                try
                {
                    Core.StringNameValuePairCollection headers = core.GetReceivedHeaders();
                    return headers != null ? new StringNameValuePairList(headers, true, 0) : null;
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxException(e);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        [Category("HTTPClient")]
        [Browsable(false)]
        [Description("Contains the HTTP server's response parameters.")]
        public HTTPResponseParameters ResponseParameters
        {
            // Built from the core's connection holder on every read; null when the core returns
            // none.
            get
            {
                try
                {
                    Core.HttpResponseAdapter response = core.GetConnectionHolder();
                    return response != null ? new HTTPResponseParameters(response) : null;
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxHTTPClientException(e);
                }
            }
        }

        /// <summary>
        /// Always false, keeping response data out of designer code.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeResponseParameters()
        {
            return false;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        [Category("HTTPClient")]
        [Browsable(true)]
        [Description("Manages network connection settings.")]
        public SocketSettings SocketSettings
        {
            // Wraps the core socket settings on every read; there is no setter.
            get
            {
                try
                {
                    Core.SocketSettingsStore settings = core.GetSocketSettings();
                    return settings != null ? new SocketSettings(settings) : null;
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxHTTPClientException(e);
                }
            }
        }

        /// <summary>
        /// Always false; socket settings are not written by the designer.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSocketSettings()
        {
            return false;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("HTTPClient")]
        [Browsable(false)]
        [Description("The TLS client certificate chain.")]
        public CertificateList TLSClientChain
        {
            // Read and set like the other certificate lists. This is the chain offered when the
            // server asks for a client certificate.
            get
            {
                try
                {
                    Core.CertificateList2 list = core.GetClientChain();
                    return list != null ? new CertificateList(list, false, 0) : null;
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxException(e);
                }
            }
            set
            {
                try
                {
                    core.SetClientChain(value != null ? (Core.CertificateList2)value.GetUnderlyingObject() : null);
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxException(e);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(false)]
        [Category("HTTPClient")]
        [Description("The TLS server's certificate chain.")]
        public CertificateList TLSServerChain
        {
            // Read-only and built with true as the second argument, like ResponseHeaders. The data
            // comes from the core's received certificates.
            get
            {
                try
                {
                    Core.CertificateList2 list = core.GetReceivedCertificates();
                    return list != null ? new CertificateList(list, true, 0) : null;
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxException(e);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        [Category("HTTPClient")]
        [Browsable(true)]
        [Description("Manages TLS layer settings.")]
        public TLSSettings TLSSettings
        {
            // Wraps the core TLS settings on every read; there is no setter.
            get
            {
                try
                {
                    Core.TlsSettingsData settings = core.GetSessionSettings();
                    return settings != null ? new TLSSettings(settings) : null;
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxHTTPClientException(e);
                }
            }
        }

        /// <summary>
        /// Always false, so TLS settings are not written by the designer.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeTLSSettings()
        {
            return false;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("HTTPClient")]
        [Browsable(false)]
        [Description("A list of trusted certificates for chain validation.")]
        public CertificateList TrustedCertificates
        {
            // Same get and set scheme as the other certificate lists.
            get
            {
                try
                {
                    Core.CertificateList2 list = core.GetTrustedCertificates();
                    return list != null ? new CertificateList(list, false, 0) : null;
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxException(e);
                }
            }
            set
            {
                try
                {
                    core.SetTrustedCertificates(value != null ? (Core.CertificateList2)value.GetUnderlyingObject() : null);
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxException(e);
                }
            }
        }

        [Category("HTTPClient")]
        [DefaultValue(0)]
        [Browsable(true)]
        [Description("Defines allowed HTTP authentication types.")]
        public int AuthTypes
        {
            // Passes the integer flag set straight to and from the core with no checks here. The
            // constructor sets it to 0, matching the DefaultValue attribute.
            get
            {
                try
                {
                    return core.GetAuthFlags();
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxHTTPClientException(e);
                }
            }
            set
            {
                try
                {
                    core.SetAuthFlags(value);
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxHTTPClientException(e);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("HTTPClient")]
        [DefaultValue("")]
        [Browsable(false)]
        [Description("Specifies a custom request verb.")]
        public string CustomRequest
        {
            // Forwards the custom verb text to and from the core unchanged.
            get
            {
                try
                {
                    return core.GetCustomMethod();
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxHTTPClientException(e);
                }
            }
            set
            {
                try
                {
                    core.SetCustomMethod(value);
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxHTTPClientException(e);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("HTTPClient")]
        [Browsable(false)]
        [Description("Takes a piece of data to be sent to the server within a dynamic POST or PUT request.")]
        public byte[] DynamicData
        {
            // The getter returns the core's array directly, while the setter clones the caller's
            // array first. For example, a caller that assigns a buffer and then reuses it for the
            // next chunk does not change bytes the core already holds. Null is passed through as
            // null.
            get
            {
                try
                {
                    return core.GetRequestBytes();
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxHTTPClientException(e);
                }
            }
            set
            {
                try
                {
                    core.SetRequestBytes(value == null ? null : (byte[])value.Clone());
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxHTTPClientException(e);
                }
            }
        }

        [Category("HTTPClient")]
        [DefaultValue(false)]
        [Browsable(true)]
        [Description("Reserved.")]
        public bool FIPSMode
        {
            // Maps to the core's Dirty getter and setter pair. The constructor sets it to false,
            // matching the DefaultValue attribute.
            get
            {
                try
                {
                    return core.GetDirty();
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxHTTPClientException(e);
                }
            }
            set
            {
                try
                {
                    core.SetDirty(value);
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxHTTPClientException(e);
                }
            }
        }

        [Category("HTTPClient")]
        [DefaultValue(HTTPClientKeepAlivePolicies.ckapStandardDefined)]
        [Browsable(true)]
        [Description("Defines the keep-alive handling policy.")]
        public HTTPClientKeepAlivePolicies KeepAlivePolicy
        {
            // Casts between the enum and the core's integer value in both directions. An integer
            // from the core that matches no enum member is still returned as that number.
            get
            {
                try
                {
                    return (HTTPClientKeepAlivePolicies)core.GetKeepAlivePolicy();
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxHTTPClientException(e);
                }
            }
            set
            {
                try
                {
                    core.SetKeepAlivePolicy((int)value);
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxHTTPClientException(e);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("HTTPClient")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Description("Contains the response content.")]
        public byte[] OutputBytes
        {
            // Returns whatever array the core holds for the response content, with no copy made
            // here.
            get
            {
                try
                {
                    return core.GetResponseBytes();
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxHTTPClientException(e);
                }
            }
        }

        [Category("HTTPClient")]
        [DefaultValue("")]
        [Browsable(true)]
        [Description("A path to the output file.")]
        public string OutputFile
        {
            // Forwards the path; the constructor starts it as an empty string, matching the
            // DefaultValue attribute.
            get
            {
                try
                {
                    return core.GetOutputFilePath();
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxHTTPClientException(e);
                }
            }
            set
            {
                try
                {
                    core.SetOutputFilePath(value);
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxHTTPClientException(e);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("HTTPClient")]
        [DefaultValue(null)]
        [Browsable(false)]
        [Description("A stream where the response content should be written.")]
        public System.IO.Stream OutputStream
        {
            // Forwards the stream object both ways; this class neither opens nor closes it.
            get
            {
                try
                {
                    return core.GetOutputStream();
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxHTTPClientException(e);
                }
            }
            set
            {
                try
                {
                    core.SetOutputStream(value);
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxHTTPClientException(e);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("HTTPClient")]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Description("Contains the response content.")]
        public string OutputString
        {
            // Read-only text form of the response content, taken from the core on each read.
            get
            {
                try
                {
                    return core.GetResponseText();
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxHTTPClientException(e);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("HTTPClient")]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Description("Contains the Reason Phrase element of the server's response.")]
        public string ReasonPhrase
        {
            // Read-only; each access asks the core for the reason phrase of the last response.
            get
            {
                try
                {
                    return core.GetReasonPhrase();
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxHTTPClientException(e);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("HTTPClient")]
        [DefaultValue(0)]
        [ReadOnly(true)]
        [Browsable(false)]
        [Description("Contains the Status Code element of the server's response.")]
        public int StatusCode
        {
            // Read-only; returns the core's status code for the last response.
            get
            {
                try
                {
                    return core.GetStatusCode();
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    throw new SecureBlackboxHTTPClientException(e);
                }
            }
        }

        /// <summary>
        /// The special name NodeID is answered by the node identity provider and never reaches the
        /// core. Every other string is passed to HandleConfig, and its result or rewrapped error is
        /// returned.
        /// </summary>
        public string Config(string configurationString)
        {

            // Lazy licensing step repeated at the top of every public method. It runs only when
            // the constructor settled nothing. It applies runtimeKey as it stands, which may be
            // null, and sets the flag so later calls skip it.
            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            if (configurationString == "NodeID") {
                return NodeInfo.NodeIdentityProvider.GetNodeId();
            }

            try {
                return core.HandleConfig(configurationString);
            }
            catch (Core.SecureBlackboxException2 e) {
                throw new SecureBlackboxHTTPClientException(e);
            }
        }

        /// <summary>
        /// Blocking DELETE request: license step, then core.HttpDelete. A core error is rethrown as
        /// SecureBlackboxHTTPClientException on the caller's thread.
        /// </summary>
        public void Delete(string url)
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            try
            {
                core.HttpDelete(url);
            }
            catch (Core.SecureBlackboxException2 e)
            {
                throw new SecureBlackboxHTTPClientException(e);
            }
        }

        /// <summary>
        /// Name of the task-based method still running, or empty when none is. It is set before the
        /// task starts and cleared in the task's finally block, and it is shared by all task-based
        /// methods of this instance.
        /// </summary>
        private string asyncMethodName = "";
        public Task DeleteAsync(string url)
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            // Allows one pending task-based call per instance. For example, calling PostAsync
            // while GetAsync is still running throws InvalidOperationException naming GetAsync,
            // and no new task starts.
            if (!string.IsNullOrEmpty(asyncMethodName))
            {
                throw new System.InvalidOperationException(
                    "The previous call to '" + asyncMethodName +
                    "' has not yet completed.");
            }
            // Set before the task is created so that a second call made right after this one
            // returns sees the marker.
            asyncMethodName = "DeleteAsync";
            return Task.Factory.StartNew(() =>
            {
                // Holds a caught core error so the finally block can copy its code and description
                // into the completion arguments.
                Core.SecureBlackboxException2 nsslEx = null;
                try
                {
                    core.HttpDelete(url);
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    nsslEx = e;
                    if (DeleteCompleted == null) throw new SecureBlackboxHTTPClientException(e);
                }
                finally
                {
                    // Cleared before the completion handler runs, so that handler may start the
                    // next task-based call without hitting the guard. An exception of any other
                    // type also reaches this finally block with nsslEx still null, so the
                    // completion event then fires with default error values while the task faults.
                    asyncMethodName = "";
                    // The completion event fires on the worker thread. If no handler is attached,
                    // a caught error has been rethrown above and faults the task.
                    if (DeleteCompleted != null)
                    {
                        HTTPClientAsyncCompletedEventArgs e_aEvent = new HTTPClientAsyncCompletedEventArgs();
                        // With a handler attached, a failure from the core is not rethrown, so the
                        // returned task still completes normally. Callers learn of the error through
                        // ErrorCode and Description on the completion arguments. When no error
                        // occurred, both keep their default values.
                        if (nsslEx != null)
                        {
                            e_aEvent._ErrorCode = nsslEx.GetErrorCode();
                            e_aEvent._Description = nsslEx.GetDescription();
                        }
                        DeleteCompleted(this, e_aEvent);
                    }
                }
            });
        }

        /// <summary>
        /// Passes an action id and its parameters to the core and returns the core's result string.
        /// </summary>
        public string DoAction(string actionID, string actionParams)
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            try
            {
                return core.DoAction(actionID, actionParams);
            }
            catch (Core.SecureBlackboxException2 e)
            {
                throw new SecureBlackboxHTTPClientException(e);
            }
        }

        /// <summary>
        /// Blocking GET request; the response lands in OutputBytes, OutputString, OutputFile or
        /// OutputStream, whichever the core uses.
        /// </summary>
        public void Get(string url)
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            try
            {
                core.HttpGet(url);
            }
            catch (Core.SecureBlackboxException2 e)
            {
                throw new SecureBlackboxHTTPClientException(e);
            }
        }

        /// <summary>
        /// Same pattern as DeleteAsync, with core.HttpGet and the GetCompleted event.
        /// </summary>
        public Task GetAsync(string url)
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName))
            {
                throw new System.InvalidOperationException(
                    "The previous call to '" + asyncMethodName +
                    "' has not yet completed.");
            }
            asyncMethodName = "GetAsync";
            return Task.Factory.StartNew(() =>
            {
                Core.SecureBlackboxException2 nsslEx = null;
                try
                {
                    core.HttpGet(url);
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    nsslEx = e;
                    // With no GetCompleted handler, a core error is wrapped and rethrown, which
                    // faults the returned task.
                    if (GetCompleted == null) throw new SecureBlackboxHTTPClientException(e);
                }
                finally
                {
                    // Cleared first so a GetCompleted handler can start another task-based call.
                    asyncMethodName = "";
                    if (GetCompleted != null)
                    {
                        HTTPClientAsyncCompletedEventArgs e_aEvent = new HTTPClientAsyncCompletedEventArgs();
                        if (nsslEx != null)
                        {
                            e_aEvent._ErrorCode = nsslEx.GetErrorCode();
                            e_aEvent._Description = nsslEx.GetDescription();
                        }
                        GetCompleted(this, e_aEvent);
                    }
                }
            });
        }

        /// <summary>
        /// Blocking HEAD request through core.HttpHead.
        /// </summary>
        public void Head(string url)
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            try
            {
                core.HttpHead(url);
            }
            catch (Core.SecureBlackboxException2 e)
            {
                throw new SecureBlackboxHTTPClientException(e);
            }
        }

        /// <summary>
        /// Same pattern as DeleteAsync, with core.HttpHead and HeadCompleted.
        /// </summary>
        public Task HeadAsync(string url)
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName))
            {
                throw new System.InvalidOperationException(
                    "The previous call to '" + asyncMethodName +
                    "' has not yet completed.");
            }
            asyncMethodName = "HeadAsync";
            return Task.Factory.StartNew(() =>
            {
                Core.SecureBlackboxException2 nsslEx = null;
                try
                {
                    core.HttpHead(url);
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    nsslEx = e;
                    if (HeadCompleted == null) throw new SecureBlackboxHTTPClientException(e);
                }
                finally
                {
                    asyncMethodName = "";
                    if (HeadCompleted != null)
                    {
                        HTTPClientAsyncCompletedEventArgs e_aEvent = new HTTPClientAsyncCompletedEventArgs();
                        if (nsslEx != null)
                        {
                            e_aEvent._ErrorCode = nsslEx.GetErrorCode();
                            e_aEvent._Description = nsslEx.GetDescription();
                        }
                        HeadCompleted(this, e_aEvent);
                    }
                }
            });
        }

        /// <summary>
        /// Blocking OPTIONS request through core.HttpOptions.
        /// </summary>
        public void Options(string url)
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            try
            {
                core.HttpOptions(url);
            }
            catch (Core.SecureBlackboxException2 e)
            {
                throw new SecureBlackboxHTTPClientException(e);
            }
        }

        /// <summary>
        /// Same pattern as DeleteAsync, with core.HttpOptions and OptionsCompleted.
        /// </summary>
        public Task OptionsAsync(string url)
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName))
            {
                throw new System.InvalidOperationException(
                    "The previous call to '" + asyncMethodName +
                    "' has not yet completed.");
            }
            asyncMethodName = "OptionsAsync";
            return Task.Factory.StartNew(() =>
            {
                Core.SecureBlackboxException2 nsslEx = null;
                try
                {
                    core.HttpOptions(url);
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    nsslEx = e;
                    if (OptionsCompleted == null) throw new SecureBlackboxHTTPClientException(e);
                }
                finally
                {
                    asyncMethodName = "";
                    if (OptionsCompleted != null)
                    {
                        HTTPClientAsyncCompletedEventArgs e_aEvent = new HTTPClientAsyncCompletedEventArgs();
                        if (nsslEx != null)
                        {
                            e_aEvent._ErrorCode = nsslEx.GetErrorCode();
                            e_aEvent._Description = nsslEx.GetDescription();
                        }
                        OptionsCompleted(this, e_aEvent);
                    }
                }
            });
        }

        /// <summary>
        /// Blocking POST that sends a string as the body.
        /// </summary>
        public void Post(string url, string content)
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            try
            {
                core.HttpPost(url, content);
            }
            catch (Core.SecureBlackboxException2 e)
            {
                throw new SecureBlackboxHTTPClientException(e);
            }
        }

        /// <summary>
        /// Same pattern as DeleteAsync, with core.HttpPost and PostCompleted. The url and content
        /// values are captured when the task is created.
        /// </summary>
        public Task PostAsync(string url, string content)
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName))
            {
                throw new System.InvalidOperationException(
                    "The previous call to '" + asyncMethodName +
                    "' has not yet completed.");
            }
            asyncMethodName = "PostAsync";
            return Task.Factory.StartNew(() =>
            {
                Core.SecureBlackboxException2 nsslEx = null;
                try
                {
                    core.HttpPost(url, content);
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    nsslEx = e;
                    if (PostCompleted == null) throw new SecureBlackboxHTTPClientException(e);
                }
                finally
                {
                    asyncMethodName = "";
                    if (PostCompleted != null)
                    {
                        HTTPClientAsyncCompletedEventArgs e_aEvent = new HTTPClientAsyncCompletedEventArgs();
                        if (nsslEx != null)
                        {
                            e_aEvent._ErrorCode = nsslEx.GetErrorCode();
                            e_aEvent._Description = nsslEx.GetDescription();
                        }
                        PostCompleted(this, e_aEvent);
                    }
                }
            });
        }

        /// <summary>
        /// Blocking POST with a byte array body. Unlike the DynamicData setter, the array is not
        /// cloned here.
        /// </summary>
        public void PostBytes(string url, byte[] contentBytes)
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            try
            {
                core.HttpPostBytes(url, contentBytes);
            }
            catch (Core.SecureBlackboxException2 e)
            {
                throw new SecureBlackboxHTTPClientException(e);
            }
        }

        /// <summary>
        /// Same pattern as DeleteAsync. The byte array is captured by reference, so changing it
        /// before the task reaches the core changes what is sent.
        /// </summary>
        public Task PostBytesAsync(string url, byte[] contentBytes)
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName))
            {
                throw new System.InvalidOperationException(
                    "The previous call to '" + asyncMethodName +
                    "' has not yet completed.");
            }
            asyncMethodName = "PostBytesAsync";
            return Task.Factory.StartNew(() =>
            {
                Core.SecureBlackboxException2 nsslEx = null;
                try
                {
                    core.HttpPostBytes(url, contentBytes);
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    nsslEx = e;
                    if (PostBytesCompleted == null) throw new SecureBlackboxHTTPClientException(e);
                }
                finally
                {
                    asyncMethodName = "";
                    if (PostBytesCompleted != null)
                    {
                        HTTPClientAsyncCompletedEventArgs e_aEvent = new HTTPClientAsyncCompletedEventArgs();
                        if (nsslEx != null)
                        {
                            e_aEvent._ErrorCode = nsslEx.GetErrorCode();
                            e_aEvent._Description = nsslEx.GetDescription();
                        }
                        PostBytesCompleted(this, e_aEvent);
                    }
                }
            });
        }

        /// <summary>
        /// Blocking POST whose body the core reads from the named file.
        /// </summary>
        public void PostFile(string url, string fileName)
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            try
            {
                core.HttpPostFile(url, fileName);
            }
            catch (Core.SecureBlackboxException2 e)
            {
                throw new SecureBlackboxHTTPClientException(e);
            }
        }

        /// <summary>
        /// Same pattern as DeleteAsync, with core.HttpPostFile and PostFileCompleted.
        /// </summary>
        public Task PostFileAsync(string url, string fileName)
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName))
            {
                throw new System.InvalidOperationException(
                    "The previous call to '" + asyncMethodName +
                    "' has not yet completed.");
            }
            asyncMethodName = "PostFileAsync";
            return Task.Factory.StartNew(() =>
            {
                Core.SecureBlackboxException2 nsslEx = null;
                try
                {
                    core.HttpPostFile(url, fileName);
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    nsslEx = e;
                    if (PostFileCompleted == null) throw new SecureBlackboxHTTPClientException(e);
                }
                finally
                {
                    asyncMethodName = "";
                    if (PostFileCompleted != null)
                    {
                        HTTPClientAsyncCompletedEventArgs e_aEvent = new HTTPClientAsyncCompletedEventArgs();
                        if (nsslEx != null)
                        {
                            e_aEvent._ErrorCode = nsslEx.GetErrorCode();
                            e_aEvent._Description = nsslEx.GetDescription();
                        }
                        PostFileCompleted(this, e_aEvent);
                    }
                }
            });
        }

        /// <summary>
        /// Blocking POST whose body the core reads from the given stream; the stream is not closed
        /// here.
        /// </summary>
        public void PostStream(string url, System.IO.Stream inputStream)
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            try
            {
                core.HttpPostStream(url, inputStream);
            }
            catch (Core.SecureBlackboxException2 e)
            {
                throw new SecureBlackboxHTTPClientException(e);
            }
        }

        /// <summary>
        /// Same pattern as DeleteAsync. The caller's stream is read on the worker thread, so it
        /// must not be used elsewhere until the task ends.
        /// </summary>
        public Task PostStreamAsync(string url, System.IO.Stream inputStream)
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName))
            {
                throw new System.InvalidOperationException(
                    "The previous call to '" + asyncMethodName +
                    "' has not yet completed.");
            }
            asyncMethodName = "PostStreamAsync";
            return Task.Factory.StartNew(() =>
            {
                Core.SecureBlackboxException2 nsslEx = null;
                try
                {
                    core.HttpPostStream(url, inputStream);
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    nsslEx = e;
                    if (PostStreamCompleted == null) throw new SecureBlackboxHTTPClientException(e);
                }
                finally
                {
                    asyncMethodName = "";
                    if (PostStreamCompleted != null)
                    {
                        HTTPClientAsyncCompletedEventArgs e_aEvent = new HTTPClientAsyncCompletedEventArgs();
                        if (nsslEx != null)
                        {
                            e_aEvent._ErrorCode = nsslEx.GetErrorCode();
                            e_aEvent._Description = nsslEx.GetDescription();
                        }
                        PostStreamCompleted(this, e_aEvent);
                    }
                }
            });
        }

        /// <summary>
        /// Blocking form POST; fields, the file field name, the file name and the content type are
        /// passed to the core unchanged.
        /// </summary>
        public void PostWebForm(string url, string fields, string fileField, string fileName, string contentType)
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            try
            {
                core.HttpPostWebForm(url, fields, fileField, fileName, contentType);
            }
            catch (Core.SecureBlackboxException2 e)
            {
                throw new SecureBlackboxHTTPClientException(e);
            }
        }

        /// <summary>
        /// Same pattern as DeleteAsync, with core.HttpPostWebForm and PostWebFormCompleted.
        /// </summary>
        public Task PostWebFormAsync(string url, string fields, string fileField, string fileName, string contentType)
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName))
            {
                throw new System.InvalidOperationException(
                    "The previous call to '" + asyncMethodName +
                    "' has not yet completed.");
            }
            asyncMethodName = "PostWebFormAsync";
            return Task.Factory.StartNew(() =>
            {
                Core.SecureBlackboxException2 nsslEx = null;
                try
                {
                    core.HttpPostWebForm(url, fields, fileField, fileName, contentType);
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    nsslEx = e;
                    if (PostWebFormCompleted == null) throw new SecureBlackboxHTTPClientException(e);
                }
                finally
                {
                    asyncMethodName = "";
                    if (PostWebFormCompleted != null)
                    {
                        HTTPClientAsyncCompletedEventArgs e_aEvent = new HTTPClientAsyncCompletedEventArgs();
                        if (nsslEx != null)
                        {
                            e_aEvent._ErrorCode = nsslEx.GetErrorCode();
                            e_aEvent._Description = nsslEx.GetDescription();
                        }
                        PostWebFormCompleted(this, e_aEvent);
                    }
                }
            });
        }

        /// <summary>
        /// Blocking PUT that sends a string as the body.
        /// </summary>
        public void Put(string url, string content)
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            try
            {
                core.HttpPut(url, content);
            }
            catch (Core.SecureBlackboxException2 e)
            {
                throw new SecureBlackboxHTTPClientException(e);
            }
        }

        /// <summary>
        /// Same pattern as DeleteAsync, with core.HttpPut and PutCompleted.
        /// </summary>
        public Task PutAsync(string url, string content)
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName))
            {
                throw new System.InvalidOperationException(
                    "The previous call to '" + asyncMethodName +
                    "' has not yet completed.");
            }
            asyncMethodName = "PutAsync";
            return Task.Factory.StartNew(() =>
            {
                Core.SecureBlackboxException2 nsslEx = null;
                try
                {
                    core.HttpPut(url, content);
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    nsslEx = e;
                    if (PutCompleted == null) throw new SecureBlackboxHTTPClientException(e);
                }
                finally
                {
                    asyncMethodName = "";
                    if (PutCompleted != null)
                    {
                        HTTPClientAsyncCompletedEventArgs e_aEvent = new HTTPClientAsyncCompletedEventArgs();
                        if (nsslEx != null)
                        {
                            e_aEvent._ErrorCode = nsslEx.GetErrorCode();
                            e_aEvent._Description = nsslEx.GetDescription();
                        }
                        PutCompleted(this, e_aEvent);
                    }
                }
            });
        }

        /// <summary>
        /// Blocking PUT with a byte array body, passed to the core without a copy.
        /// </summary>
        public void PutBytes(string url, byte[] contentBytes)
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            try
            {
                core.HttpPutBytes(url, contentBytes);
            }
            catch (Core.SecureBlackboxException2 e)
            {
                throw new SecureBlackboxHTTPClientException(e);
            }
        }

        /// <summary>
        /// Same pattern as DeleteAsync; the byte array is captured by reference when the task is
        /// created.
        /// </summary>
        public Task PutBytesAsync(string url, byte[] contentBytes)
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName))
            {
                throw new System.InvalidOperationException(
                    "The previous call to '" + asyncMethodName +
                    "' has not yet completed.");
            }
            asyncMethodName = "PutBytesAsync";
            return Task.Factory.StartNew(() =>
            {
                Core.SecureBlackboxException2 nsslEx = null;
                try
                {
                    core.HttpPutBytes(url, contentBytes);
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    nsslEx = e;
                    if (PutBytesCompleted == null) throw new SecureBlackboxHTTPClientException(e);
                }
                finally
                {
                    asyncMethodName = "";
                    if (PutBytesCompleted != null)
                    {
                        HTTPClientAsyncCompletedEventArgs e_aEvent = new HTTPClientAsyncCompletedEventArgs();
                        if (nsslEx != null)
                        {
                            e_aEvent._ErrorCode = nsslEx.GetErrorCode();
                            e_aEvent._Description = nsslEx.GetDescription();
                        }
                        PutBytesCompleted(this, e_aEvent);
                    }
                }
            });
        }

        /// <summary>
        /// Blocking PUT whose body the core reads from the named file.
        /// </summary>
        public void PutFile(string url, string fileName)
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            try
            {
                core.HttpPutFile(url, fileName);
            }
            catch (Core.SecureBlackboxException2 e)
            {
                throw new SecureBlackboxHTTPClientException(e);
            }
        }

        /// <summary>
        /// Same pattern as DeleteAsync, with core.HttpPutFile and PutFileCompleted.
        /// </summary>
        public Task PutFileAsync(string url, string fileName)
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName))
            {
                throw new System.InvalidOperationException(
                    "The previous call to '" + asyncMethodName +
                    "' has not yet completed.");
            }
            asyncMethodName = "PutFileAsync";
            return Task.Factory.StartNew(() =>
            {
                Core.SecureBlackboxException2 nsslEx = null;
                try
                {
                    core.HttpPutFile(url, fileName);
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    nsslEx = e;
                    if (PutFileCompleted == null) throw new SecureBlackboxHTTPClientException(e);
                }
                finally
                {
                    asyncMethodName = "";
                    if (PutFileCompleted != null)
                    {
                        HTTPClientAsyncCompletedEventArgs e_aEvent = new HTTPClientAsyncCompletedEventArgs();
                        if (nsslEx != null)
                        {
                            e_aEvent._ErrorCode = nsslEx.GetErrorCode();
                            e_aEvent._Description = nsslEx.GetDescription();
                        }
                        PutFileCompleted(this, e_aEvent);
                    }
                }
            });
        }

        /// <summary>
        /// Blocking PUT whose body the core reads from the given stream.
        /// </summary>
        public void PutStream(string url, System.IO.Stream inputStream)
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            try
            {
                core.HttpPutStream(url, inputStream);
            }
            catch (Core.SecureBlackboxException2 e)
            {
                throw new SecureBlackboxHTTPClientException(e);
            }
        }

        /// <summary>
        /// Same pattern as DeleteAsync; the stream is read on the worker thread.
        /// </summary>
        public Task PutStreamAsync(string url, System.IO.Stream inputStream)
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName))
            {
                throw new System.InvalidOperationException(
                    "The previous call to '" + asyncMethodName +
                    "' has not yet completed.");
            }
            asyncMethodName = "PutStreamAsync";
            return Task.Factory.StartNew(() =>
            {
                Core.SecureBlackboxException2 nsslEx = null;
                try
                {
                    core.HttpPutStream(url, inputStream);
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    nsslEx = e;
                    if (PutStreamCompleted == null) throw new SecureBlackboxHTTPClientException(e);
                }
                finally
                {
                    asyncMethodName = "";
                    if (PutStreamCompleted != null)
                    {
                        HTTPClientAsyncCompletedEventArgs e_aEvent = new HTTPClientAsyncCompletedEventArgs();
                        if (nsslEx != null)
                        {
                            e_aEvent._ErrorCode = nsslEx.GetErrorCode();
                            e_aEvent._Description = nsslEx.GetDescription();
                        }
                        PutStreamCompleted(this, e_aEvent);
                    }
                }
            });
        }

        /// <summary>
        /// Applies the license step and then resets the core. It does not touch asyncMethodName, so
        /// a pending task-based call still blocks new ones.
        /// </summary>
        public void Reset()
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            try
            {
                core.Reset();
            }
            catch (Core.SecureBlackboxException2 e)
            {
                throw new SecureBlackboxHTTPClientException(e);
            }
        }

        /// <summary>
        /// Blocking TRACE request through core.HttpTrace.
        /// </summary>
        public void Trace(string url)
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            try
            {
                core.HttpTrace(url);
            }
            catch (Core.SecureBlackboxException2 e)
            {
                throw new SecureBlackboxHTTPClientException(e);
            }
        }

        /// <summary>
        /// Same pattern as DeleteAsync, with core.HttpTrace and TraceCompleted.
        /// </summary>
        public Task TraceAsync(string url)
        {

            if (!runtimeKeyProcessed)
            {
                Core.RuntimeLicenseStore.ApplyRuntimeKey(601, typeof(HTTPClient), runtimeKey);
                runtimeKeyProcessed = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName))
            {
                throw new System.InvalidOperationException(
                    "The previous call to '" + asyncMethodName +
                    "' has not yet completed.");
            }
            asyncMethodName = "TraceAsync";
            return Task.Factory.StartNew(() =>
            {
                Core.SecureBlackboxException2 nsslEx = null;
                try
                {
                    core.HttpTrace(url);
                }
                catch (Core.SecureBlackboxException2 e)
                {
                    nsslEx = e;
                    if (TraceCompleted == null) throw new SecureBlackboxHTTPClientException(e);
                }
                finally
                {
                    asyncMethodName = "";
                    if (TraceCompleted != null)
                    {
                        HTTPClientAsyncCompletedEventArgs e_aEvent = new HTTPClientAsyncCompletedEventArgs();
                        if (nsslEx != null)
                        {
                            e_aEvent._ErrorCode = nsslEx.GetErrorCode();
                            e_aEvent._Description = nsslEx.GetDescription();
                        }
                        TraceCompleted(this, e_aEvent);
                    }
                }
            });
        }

        static readonly object licenseManagerLock = new object();
        static object httpCtx = null;
        /// <summary>
        /// Returns null in all cases.
        /// </summary>
        private static object GetHttpContextBase()
        {
            return null;
        }
        /// <summary>
        /// Returns httpCtx when it is set, otherwise the result of GetHttpContextBase. Any
        /// exception on the way is swallowed and null is returned.
        /// </summary>
        private static object GetHttpContext()
        {
            try
            {
                return (httpCtx ?? GetHttpContextBase());
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// All completion delegates share one argument type, which carries ErrorCode and
        /// Description for a failed task-based request.
        /// </summary>
        public delegate void OnDeleteCompletedHandler(object sender, HTTPClientAsyncCompletedEventArgs e);

        public delegate void OnGetCompletedHandler(object sender, HTTPClientAsyncCompletedEventArgs e);

        public delegate void OnHeadCompletedHandler(object sender, HTTPClientAsyncCompletedEventArgs e);

        public delegate void OnOptionsCompletedHandler(object sender, HTTPClientAsyncCompletedEventArgs e);

        public delegate void OnPostCompletedHandler(object sender, HTTPClientAsyncCompletedEventArgs e);

        public delegate void OnPostBytesCompletedHandler(object sender, HTTPClientAsyncCompletedEventArgs e);

        public delegate void OnPostFileCompletedHandler(object sender, HTTPClientAsyncCompletedEventArgs e);

        public delegate void OnPostStreamCompletedHandler(object sender, HTTPClientAsyncCompletedEventArgs e);

        public delegate void OnPostWebFormCompletedHandler(object sender, HTTPClientAsyncCompletedEventArgs e);

        public delegate void OnPutCompletedHandler(object sender, HTTPClientAsyncCompletedEventArgs e);

        public delegate void OnPutBytesCompletedHandler(object sender, HTTPClientAsyncCompletedEventArgs e);

        public delegate void OnPutFileCompletedHandler(object sender, HTTPClientAsyncCompletedEventArgs e);

        public delegate void OnPutStreamCompletedHandler(object sender, HTTPClientAsyncCompletedEventArgs e);

        public delegate void OnTraceCompletedHandler(object sender, HTTPClientAsyncCompletedEventArgs e);

        /// <summary>
        /// One delegate per event, each paired with its own argument type. The Fire methods above
        /// create those arguments and run handlers through these delegates.
        /// </summary>
        public delegate void OnSupercoreInterceptHandler(object sender, HTTPClientSupercoreInterceptEventArgs e);

        public delegate void OnCookieHandler(object sender, HTTPClientCookieEventArgs e);

        public delegate void OnDocumentBeginHandler(object sender, HTTPClientDocumentBeginEventArgs e);

        public delegate void OnDocumentEndHandler(object sender, HTTPClientDocumentEndEventArgs e);

        public delegate void OnDynamicDataNeededHandler(object sender, HTTPClientDynamicDataNeededEventArgs e);

        public delegate void OnErrorHandler(object sender, HTTPClientErrorEventArgs e);

        public delegate void OnExternalSignHandler(object sender, HTTPClientExternalSignEventArgs e);

        public delegate void OnHeadersPreparedHandler(object sender, HTTPClientHeadersPreparedEventArgs e);

        public delegate void OnHeadersReceivedHandler(object sender, HTTPClientHeadersReceivedEventArgs e);

        public delegate void OnNotificationHandler(object sender, HTTPClientNotificationEventArgs e);

        public delegate void OnProgressHandler(object sender, HTTPClientProgressEventArgs e);

        public delegate void OnRedirectionHandler(object sender, HTTPClientRedirectionEventArgs e);

        public delegate void OnTLSCertNeededHandler(object sender, HTTPClientTLSCertNeededEventArgs e);

        public delegate void OnTLSCertValidateHandler(object sender, HTTPClientTLSCertValidateEventArgs e);

        public delegate void OnTLSEstablishedHandler(object sender, HTTPClientTLSEstablishedEventArgs e);

        public delegate void OnTLSHandshakeHandler(object sender, HTTPClientTLSHandshakeEventArgs e);

        public delegate void OnTLSPSKHandler(object sender, HTTPClientTLSPSKEventArgs e);

        public delegate void OnTLSShutdownHandler(object sender, HTTPClientTLSShutdownEventArgs e);

    }
}
