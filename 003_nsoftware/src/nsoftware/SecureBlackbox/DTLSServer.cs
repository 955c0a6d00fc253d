using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Threading.Tasks;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    ///   The DTLS server provides a simple way to set up a typical DTLS server by starting a listening port, accepting client connections and delivering incoming data.
    /// </summary>
    public class DTLSServer : IDisposable, Core.ISocketEvents, Core.ISupercoreEvents {
        /// <summary>
        /// Every property and method forwards to this core object, so each public call below
        /// assumes the constructor managed to create it.
        /// </summary>
        private Core.DtlsServer obj;
        private object syncObj;
        private string rtk;
        /// <summary>
        /// Becomes true once the runtime key has been verified, or when feature support makes
        /// verification unnecessary. Public methods check it lazily on their first call.
        /// </summary>
        private bool rtk_pass = false;
        /// <summary>
        /// Disposed and cleared in MyDispose. Nothing in this class assigns it.
        /// </summary>
        private License lob;

        private static readonly object licenseManagerLock = new object();
        private static object httpCtx = null;
        /// <summary>
        /// Always returns null, so GetHttpContext yields null unless httpCtx has been set.
        /// </summary>
        private static object GetHttpContextBase() {
            return null;
        }

        /// <summary>
        /// Never throws, because any exception from the lookup is swallowed and turned into null.
        /// </summary>
        private static object GetHttpContext() {
            try {
                return httpCtx ?? GetHttpContextBase();
            }
            catch {
                return null;
            }
        }


        /// <summary>
        /// Holds the name of the one async call still running. The empty string means none is
        /// running. All the *Async methods share it, so only one can be in flight per instance.
        /// </summary>
        private string asyncMethodName = "";

        public DTLSServer() : this(null, null) {}

        public DTLSServer(string rtk) : this(null, rtk){ }

        public DTLSServer(IContainer container) : this(container, null) { }

        /// <summary>
        /// All other constructors delegate here. A null container skips registration, and a null
        /// rtk defers license verification to the first method call.
        /// </summary>
        public DTLSServer(IContainer container, string rtk) {
            if (container != null) {
                container.Add(new ContainerHandle(this));
            }
            // Runs before the core object is created and before any runtime key is passed to the
            // endpoint.
            Neo.NeoOuterLayerEndpoint.ConnectToSupercore();

            try {
                syncObj = new object();
                // The same syncObj is handed to the core object here. SyncRoot later reads and
                // replaces its context through obj, not through this field.
                obj = new Core.DtlsServer(this, syncObj);
                // These initial values mirror the DefaultValue attributes on FIPSMode, Host, Port,
                // PortRangeFrom, PortRangeTo and WebsiteName. Change both together, or the
                // designer will show the wrong defaults.
                obj.SetDirty(false);
                obj.SetLocalAddress("");
                obj.SetListenPort(80);
                // A range of 0 to 0 is the initial state of the port-range settings.
                obj.SetPortRangeFrom(0);
                obj.SetPortRangeTo(0);
                obj.SetServerHostName("secureblackbox");
            }
            catch (Core.SecureBlackboxErrorBase e) { }

            // When the feature check passes, the instance is marked licensed and any rtk argument
            // is ignored, not stored.
            if (Core.FeatureFlags.IsSupported()) {
                rtk_pass = true;
                return;
            }

            // Verification happens eagerly here only when a key is given. If Verify throws, the
            // constructor fails and rtk_pass stays false.
            if (rtk != null) {
                this.rtk = rtk;
                Core.RuntimeKeyStore.Verify(861, typeof(DTLSServer), rtk);
                rtk_pass = true;
                Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
                return;
            }

        }

        /// <summary>
        /// lob is nulled so that a second dispose skips it. obj is disposed but keeps its
        /// reference.
        /// </summary>
        private void MyDispose() {
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }
            if (obj != null)
                obj.Dispose();
        }


        /// <summary>
        /// Runtime license key (derived automatically from the development license).
        /// </summary>
        [DefaultValue("")]
        [Category("DTLSServer")]
        [Description("Runtime license key (derived automatically from the development license).")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public string RuntimeLicense {
            get {
                // A stored non-empty key is returned at once, without consulting the key store.
                if (rtk != null && !(rtk == "")) return rtk;


                // Any failure while retrieving from the key store is swallowed, and rtk keeps
                // whatever the store returned, possibly null.
                try {
                   int rtkInstanceNum = 0;
                   rtk = Core.RuntimeKeyStore.Retrieve(861, typeof(DTLSServer), ref rtkInstanceNum);
                }
                catch (Exception ex) { }

                // The endpoint is only updated for a non-empty key, so an empty retrieval leaves
                // its current key untouched.
                if (!String.IsNullOrEmpty(rtk))
                    Neo.NeoOuterLayerEndpoint.SetRtk(rtk);

                // The getter never returns null. A missing key is reported as an empty string.
                if (rtk != null) return rtk;

                return "";
            }
            set {
                // "-" is the reset value: it clears the stored key and passes an empty key to the
                // endpoint. Setting rtk_pass is left alone, so an instance that already passed
                // stays passed.
                if (value == "-") {
                    rtk = null;
                    Neo.NeoOuterLayerEndpoint.SetRtk("");
                    return;
                }
                // Null or empty values are ignored rather than clearing the key. Use "-" to clear.
                if (value != null && !(value == "")) {
                    rtk = value;
                    Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
                }
            }
        }


        /// <summary>
        /// Only the managed path (disposing == true) releases resources. No finalizer in this class
        /// calls Dispose(false).
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                MyDispose();
            }
        }

        public void Dispose() {
            Dispose(true);
            // Suppresses finalization after an explicit dispose, per the standard dispose pattern.
            GC.SuppressFinalize(this);
        }


        /// <summary>Allows to work with underlying SBB component.</summary>
        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;

        /// <summary>Reports an incoming connection.</summary>
        [Description("Reports an incoming connection.")]
        public event OnAcceptHandler OnAccept;

        /// <summary>Reports a new 'connection'.</summary>
        [Description("Reports a new 'connection'.")]
        public event OnConnectHandler OnConnect;

        /// <summary>Supplies a data chunk received from a client.</summary>
        [Description("Supplies a data chunk received from a client.")]
        public event OnDataHandler OnData;

        /// <summary>Fires to report a disconnected client.</summary>
        [Description("Fires to report a disconnected client.")]
        public event OnDisconnectHandler OnDisconnect;

        /// <summary>Information about errors during data delivery.</summary>
        [Description("Information about errors during data delivery.")]
        public event OnErrorHandler OnError;

        /// <summary>Handles remote or external signing initiated by the server protocol.</summary>
        [Description("Handles remote or external signing initiated by the server protocol.")]
        public event OnExternalSignHandler OnExternalSign;

        /// <summary>This event notifies the application about an underlying control flow event.</summary>
        [Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;

        /// <summary>Supplies a plain data chunk received from a client.</summary>
        [Description("Supplies a plain data chunk received from a client.")]
        public event OnPlainDataHandler OnPlainData;

        /// <summary>Fires when a client certificate needs to be validated.</summary>
        [Description("Fires when a client certificate needs to be validated.")]
        public event OnTLSCertValidateHandler OnTLSCertValidate;

        /// <summary>Reports the setup of a TLS session.</summary>
        [Description("Reports the setup of a TLS session.")]
        public event OnTLSEstablishedHandler OnTLSEstablished;

        /// <summary>Fires when a newly established client connection initiates a TLS handshake.</summary>
        [Description("Fires when a newly established client connection initiates a TLS handshake.")]
        public event OnTLSHandshakeHandler OnTLSHandshake;

        /// <summary>Requests a pre-shared key for TLS-PSK.</summary>
        [Description("Requests a pre-shared key for TLS-PSK.")]
        public event OnTLSPSKHandler OnTLSPSK;

        /// <summary>Reports closure of a TLS session.</summary>
        [Description("Reports closure of a TLS session.")]
        public event OnTLSShutdownHandler OnTLSShutdown;
        /// <summary>
        /// These completion events are raised from the worker task of the matching *Async method.
        /// Handlers therefore run on a thread-pool thread, not on the caller's thread.
        /// </summary>
        public event OnBroadcastDataCompletedHandler BroadcastDataCompleted;
        public event OnBroadcastTextCompletedHandler BroadcastTextCompleted;
        public event OnCleanupCompletedHandler CleanupCompleted;
        public event OnExportKeyMaterialCompletedHandler ExportKeyMaterialCompleted;
        public event OnProcessPlainDataCompletedHandler ProcessPlainDataCompleted;
        public event OnSendDataCompletedHandler SendDataCompleted;
        public event OnSendPlainDataCompletedHandler SendPlainDataCompleted;
        public event OnSendTextCompletedHandler SendTextCompleted;
        public event OnStartCompletedHandler StartCompleted;
        public event OnStopCompletedHandler StopCompleted;

        /// <summary>
        /// Gets or sets an object that can be used to synchronize access to this component.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [Browsable(false)]
        public object SyncRoot {
            // Reads and writes the context held by the core object, initially the syncObj from the
            // constructor.
            get {
                return obj.GetContext();
            }
            set {    
                obj.SetContext(value);
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
            if (OnSupercoreIntercept != null){
                DTLSServerSupercoreInterceptEventArgs e = new DTLSServerSupercoreInterceptEventArgs();
                // Every event args object gets the core object's name in its Charset field before
                // the handler runs.
                e.Charset = obj.GetName();
                e._opId = opId;
                e._id = id;
                e._obj = sbbObj;
                try {
                    OnSupercoreIntercept(this, e);
                }catch (Exception ex) {
                    // The error code -1 marks an exception thrown by a user handler, as opposed to
                    // one coming from the core.
                    var sbException = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
                    if (OnError != null) {
                        // The error args built here carry only a code and a description.
                        // ConnectionID, Fatal and Remote keep their default values of 0 and false.
                        DTLSServerErrorEventArgs e2 = new DTLSServerErrorEventArgs();
                        e2._ErrorCode = sbException.GetErrorCode();
                        e2._Description = sbException.GetDescription();
                        OnError(this, e2);
                    }
                    obj.SetError(sbException);
                }

            }

        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireAccept(string remoteAddress, int remotePort, bool[] accept) {
            if (OnAccept != null) {
                DTLSServerAcceptEventArgs e = new DTLSServerAcceptEventArgs();
                e.Charset = obj.GetName();
                e._RemoteAddress = remoteAddress;
                e._RemotePort = remotePort;
                // Only element 0 is read, so accept must hold at least one element or an
                // IndexOutOfRangeException is thrown before the handler runs.
                e._Accept = accept[0];
                try {
                    OnAccept(this, e);
                }catch (Exception ex) {
                    var sbException = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Accept event handler: " + ex.Message);
                    if (OnError != null) {
                        DTLSServerErrorEventArgs e2 = new DTLSServerErrorEventArgs();
                        e2._ErrorCode = sbException.GetErrorCode();
                        e2._Description = sbException.GetDescription();
                        OnError(this, e2);
                    }
                    obj.SetError(sbException);
                }
                // This write-back runs even when the handler threw, so any change the handler made
                // to Accept before the exception still takes effect.
                accept[0] = e._Accept;
            }

        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireConnect(long connectionID, string remoteAddress, int remotePort) {
            if (OnConnect != null){
                DTLSServerConnectEventArgs e = new DTLSServerConnectEventArgs();
                e.Charset = obj.GetName();
                e._ConnectionID = connectionID;
                e._RemoteAddress = remoteAddress;
                e._RemotePort = remotePort;
                try {
                    OnConnect(this, e);
                }catch (Exception ex) {
                    var sbException = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Connect event handler: " + ex.Message);
                    if (OnError != null) {
                        DTLSServerErrorEventArgs e2 = new DTLSServerErrorEventArgs();
                        e2._ErrorCode = sbException.GetErrorCode();
                        e2._Description = sbException.GetDescription();
                        OnError(this, e2);
                    }
                    obj.SetError(sbException);
                }

            }

        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireData(long connectionID, byte[] buffer) {
            if (OnData != null){
                DTLSServerDataEventArgs e = new DTLSServerDataEventArgs();
                e.Charset = obj.GetName();
                e._ConnectionID = connectionID;
                e._Buffer = buffer;
                try {
                    OnData(this, e);
                }catch (Exception ex) {
                    var sbException = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Data event handler: " + ex.Message);
                    if (OnError != null) {
                        DTLSServerErrorEventArgs e2 = new DTLSServerErrorEventArgs();
                        e2._ErrorCode = sbException.GetErrorCode();
                        e2._Description = sbException.GetDescription();
                        OnError(this, e2);
                    }
                    obj.SetError(sbException);
                }

            }

        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireDisconnect(long connectionID) {
            if (OnDisconnect != null){
                DTLSServerDisconnectEventArgs e = new DTLSServerDisconnectEventArgs();
                e.Charset = obj.GetName();
                e._ConnectionID = connectionID;
                try {
                    OnDisconnect(this, e);
                }catch (Exception ex) {
                    var sbException = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Disconnect event handler: " + ex.Message);
                    if (OnError != null) {
                        DTLSServerErrorEventArgs e2 = new DTLSServerErrorEventArgs();
                        e2._ErrorCode = sbException.GetErrorCode();
                        e2._Description = sbException.GetDescription();
                        OnError(this, e2);
                    }
                    obj.SetError(sbException);
                }

            }

        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(long connectionID, int errorCode, bool fatal, bool remote, string description) {
            if (OnError != null){
                DTLSServerErrorEventArgs e = new DTLSServerErrorEventArgs();
                e.Charset = obj.GetName();
                e._ConnectionID = connectionID;
                e._ErrorCode = errorCode;
                e._Fatal = fatal;
                e._Remote = remote;
                e._Description = description;
                try {
                    OnError(this, e);
                }catch (Exception ex) {
                    var sbException = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                    obj.SetError(sbException);
                }

            }

        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
            if (OnExternalSign != null) {
                DTLSServerExternalSignEventArgs e = new DTLSServerExternalSignEventArgs();
                e.Charset = obj.GetName();
                e._ConnectionID = connectionID;
                e._OperationId = operationId;
                e._HashAlgorithm = hashAlgorithm;
                e._Pars = pars;
                e._Data = data;
                // Only element 0 is read, so signedData must hold at least one element or an
                // exception is thrown before the handler runs.
                e._SignedData = signedData[0];
                try {
                    OnExternalSign(this, e);
                }catch (Exception ex) {
                    var sbException = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
                    if (OnError != null) {
                        DTLSServerErrorEventArgs e2 = new DTLSServerErrorEventArgs();
                        e2._ErrorCode = sbException.GetErrorCode();
                        e2._Description = sbException.GetDescription();
                        OnError(this, e2);
                    }
                    obj.SetError(sbException);
                }

                // Written back even when the handler threw, so a value the handler set before the
                // exception still reaches the core.
                signedData[0] = e._SignedData;
            }

        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(string eventID, string eventParam) {
            if (OnNotification != null){
                DTLSServerNotificationEventArgs e = new DTLSServerNotificationEventArgs();
                e.Charset = obj.GetName();
                e._EventID = eventID;
                e._EventParam = eventParam;
                try {
                    OnNotification(this, e);
                }catch (Exception ex) {
                    var sbException = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
                    if (OnError != null) {
                        DTLSServerErrorEventArgs e2 = new DTLSServerErrorEventArgs();
                        e2._ErrorCode = sbException.GetErrorCode();
                        e2._Description = sbException.GetDescription();
                        OnError(this, e2);
                    }
                    obj.SetError(sbException);
                }

            }

        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FirePlainData(long connectionID, byte[] buffer) {
            if (OnPlainData != null) {
                DTLSServerPlainDataEventArgs e = new DTLSServerPlainDataEventArgs();
                e.Charset = obj.GetName();
                e._ConnectionID = connectionID;
                e._Buffer = buffer;
                try {
                    OnPlainData(this, e);
                }catch (Exception ex) {
                    var sbException = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the PlainData event handler: " + ex.Message);
                    if (OnError != null) {
                        DTLSServerErrorEventArgs e2 = new DTLSServerErrorEventArgs();
                        e2._ErrorCode = sbException.GetErrorCode();
                        e2._Description = sbException.GetDescription();
                        OnError(this, e2);
                    }
                    obj.SetError(sbException);
                }

            }

        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSCertValidate(long connectionID, bool[] accept) {
            if (OnTLSCertValidate != null) {
                DTLSServerTLSCertValidateEventArgs e = new DTLSServerTLSCertValidateEventArgs();
                e.Charset = obj.GetName();
                e._ConnectionID = connectionID;
                e._Accept = accept[0];
                try {
                    OnTLSCertValidate(this, e);
                }catch (Exception ex) {
                    var sbException = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
                    if (OnError != null) {
                        DTLSServerErrorEventArgs e2 = new DTLSServerErrorEventArgs();
                        e2._ErrorCode = sbException.GetErrorCode();
                        e2._Description = sbException.GetDescription();
                        OnError(this, e2);
                    }
                    obj.SetError(sbException);
                }

                accept[0] = e._Accept;
            }

        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSEstablished(long connectionID) {
            if (OnTLSEstablished != null){
                DTLSServerTLSEstablishedEventArgs e = new DTLSServerTLSEstablishedEventArgs();
                e.Charset = obj.GetName();
                e._ConnectionID = connectionID;
                try {
                    OnTLSEstablished(this, e);
                }catch (Exception ex) {
                    var sbException = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
                    if (OnError != null) {
                        DTLSServerErrorEventArgs e2 = new DTLSServerErrorEventArgs();
                        e2._ErrorCode = sbException.GetErrorCode();
                        e2._Description = sbException.GetDescription();
                        OnError(this, e2);
                    }
                    obj.SetError(sbException);
                }

            }

        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSHandshake(long connectionID, string serverName, bool[] abort) {
            if (OnTLSHandshake != null) {
                DTLSServerTLSHandshakeEventArgs e = new DTLSServerTLSHandshakeEventArgs();
                e.Charset = obj.GetName();
                e._ConnectionID = connectionID;
                e._ServerName = serverName;
                e._Abort = abort[0];
                try {
                    OnTLSHandshake(this, e);
                }catch (Exception ex) {
                    var sbException = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
                    if (OnError != null) {
                        DTLSServerErrorEventArgs e2 = new DTLSServerErrorEventArgs();
                        e2._ErrorCode = sbException.GetErrorCode();
                        e2._Description = sbException.GetDescription();
                        OnError(this, e2);
                    }
                    obj.SetError(sbException);
                }
                abort[0] = e._Abort;
            }

        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite) {
            if (OnTLSPSK != null) {
                DTLSServerTLSPSKEventArgs e = new DTLSServerTLSPSKEventArgs();
                e.Charset = obj.GetName();
                e._ConnectionID = connectionID;
                e._Identity = identity;
                e._PSK = PSK[0];
                e._Ciphersuite = ciphersuite[0];
                try {
                    OnTLSPSK(this, e);
                }catch (Exception ex) {
                    var sbException = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
                    if (OnError != null) {
                        DTLSServerErrorEventArgs e2 = new DTLSServerErrorEventArgs();
                        e2._ErrorCode = sbException.GetErrorCode();
                        e2._Description = sbException.GetDescription();
                        OnError(this, e2);
                    }
                    obj.SetError(sbException);
                }
                // Both slots are written back together, so a handler that sets only PSK still
                // returns the unchanged ciphersuite value.
                PSK[0] = e._PSK;
                ciphersuite[0] = e._Ciphersuite;
            }

        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSShutdown(long connectionID) {
            if (OnTLSShutdown != null) {
                DTLSServerTLSShutdownEventArgs e = new DTLSServerTLSShutdownEventArgs();
                e.Charset = obj.GetName();
                e._ConnectionID = connectionID;
                try {
                    OnTLSShutdown(this, e);
                }catch (Exception ex) {
                    var sbException = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
                    if (OnError != null) {
                        DTLSServerErrorEventArgs e2 = new DTLSServerErrorEventArgs();
                        e2._ErrorCode = sbException.GetErrorCode();
                        e2._Description = sbException.GetDescription();
                        OnError(this, e2);
                    }
                    obj.SetError(sbException);
                }

            }

        }


        /// <summary>
        ///   Provides access to external signing and DC parameters.
        /// </summary>
        [Description("Provides access to external signing and DC parameters.")]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(true)]
        [Category("DTLSServer")]
        public ExternalCrypto ExternalCrypto {
            // Each read wraps the current core settings object in a new ExternalCrypto, or returns
            // null when the core has none. Core errors surface as
            // SecureBlackboxDTLSServerException.
            get {
                try {
                    Core.ExternalCryptoSettings retVal = obj.GetServerSettings();
                    return retVal == null ? null : new ExternalCrypto(retVal);
                }
                catch (Core.SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxDTLSServerException(e);
                }
            }
        }
        /// <summary>
        /// Returning false keeps the designer from writing this read-only property into generated
        /// code.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeExternalCrypto() {
            return false;
        }

        /// <summary>
        ///   Populates the pinned client details.
        /// </summary>
        [Category("DTLSServer")]
        [Browsable(false)]
        [ReadOnly(true)]
        [Description("Populates the pinned client details.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TLSConnectionInfo PinnedClient {
            // Each read builds a new TLSConnectionInfo around the core's pinned-client data, or
            // returns null if there is none. PinClient selects which client that is.
            get {
                try {
                    Core.ConnectionInfoCore retVal = obj.GetPinnedClient();
                    return retVal == null ? null : new TLSConnectionInfo(retVal);
                }
                catch (Core.SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxDTLSServerException(e);
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializePinnedClient() {
            return false;
        }
        /// <summary>
        ///   Contains the certificate chain of the pinned client.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("DTLSServer")]
        [Browsable(false)]
        [Description("Contains the certificate chain of the pinned client.")]
        public CertificateList PinnedClientChain {
            // Core errors here are wrapped in SecureBlackboxException rather than the
            // DTLS-specific exception type used by most other members.
            get {
                try {
                    Core.CertificateList2 retVal = obj.GetPendingCertificates();
                    // The second constructor argument differs from the one in TLSServerChain: true
                    // here, false there.
                    return retVal == null ? null : new CertificateList(retVal, true, 0);
                }
                catch (Core.SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }
        
        /// <summary>
        ///   Manages network connection settings.
        /// </summary>
        [ReadOnly(true)]
        [Category("DTLSServer")]
        [Browsable(true)]
        [Description("Manages network connection settings.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public SocketSettings SocketSettings {
            get {
                try {
                    Core.SocketSettingsStore retVal = obj.GetNetworkOptions();
                    return retVal == null ? null : new SocketSettings(retVal);
                }
                catch (Core.SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxDTLSServerException(e);
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSocketSettings() {
            return false;
        }
        
        /// <summary>
        ///   The server's TLS certificates.
        /// </summary>
        [Category("DTLSServer")]
        [Browsable(false)]
        [Description("The server's TLS certificates.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CertificateList TLSServerChain {
            get {
                try {
                    Core.CertificateList2 retVal = obj.GetLocalCertificates();
                    // Reads wrap the core's local certificates. Passing null to the setter passes
                    // null to the core, and any other value hands the core the list's underlying
                    // object.
                    return retVal == null ? null : new CertificateList(retVal, false, 0);
                }
                catch (Core.SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    // The setter stores the list's underlying object, not a copy made here, so
                    // later changes to that list go to the same core object.
                    obj.SetLocalCertificates(value == null ? null : (Core.CertificateList2)value.GetUnderlyingObject());
                }
                catch (Core.SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }
        
        /// <summary>
        ///   Manages TLS layer settings.
        /// </summary>
        [ReadOnly(true)]
        [Description("Manages TLS layer settings.")]
        [Category("DTLSServer")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TLSSettings TLSSettings {
            get {
                try {
                    Core.TlsSettingsData retVal = obj.GetProtocolOptions();
                    return retVal == null ? null : new TLSSettings(retVal);
                }
                catch (Core.SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxDTLSServerException(e);
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeTLSSettings() {
            return false;
        }
        /// <summary>
        /// Indicates whether the server is active and is listening to new connections.
        /// </summary>
        [Category("DTLSServer")]
        [Browsable(false)]
        [ReadOnly(true)]
        [Description("Indicates whether the server is active and is listening to new connections.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(false)]
        public bool Active {
            get {
                try {
                    // Reflects the core's listening state, so it changes only through Start and
                    // Stop on the core, not through any field of this class.
                    return obj.IsListening();
                }
                catch (Core.SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxDTLSServerException(e);
                }
            }
        }

        /// <summary>
        /// Indicates the bound listening port.
        /// </summary>
        [Category("DTLSServer")]
        [Browsable(false)]
        [ReadOnly(true)]
        [Description("Indicates the bound listening port.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(0)]
        public int BoundPort {
            get {
                try {
                    // Reads the core's bound port, which can differ from Port, for example when a
                    // port range is used.
                    return obj.GetBoundPort();
                }
                catch (Core.SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxDTLSServerException(e);
                }
            }
        }

        /// <summary>
        /// Reserved.
        /// </summary>
        [Browsable(true)]
        [Category("DTLSServer")]
        [DefaultValue(false)]
        [Description("Reserved.")]
        public bool FIPSMode {
            get {
                try {
                    // FIPSMode maps directly to the core's dirty flag, which the constructor sets
                    // to false.
                    return obj.GetDirty();
                }
                catch (Core.SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxDTLSServerException(e);
                }
            }
            set {
                try {
                    obj.SetDirty(value);
                }
                catch (Core.SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxDTLSServerException(e);
                }
            }
        }

        /// <summary>
        /// The host to bind the listening port to.
        /// </summary>
        [Category("DTLSServer")]
        [Browsable(true)]
        [DefaultValue("")]
        [Description("The host to bind the listening port to.")]
        public string Host {
            get {
                try {
                    return obj.GetLocalAddress();
                }
                catch (Core.SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxDTLSServerException(e);
                }
            }
            set {
                try {
                    obj.SetLocalAddress(value);
                }
                catch (Core.SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxDTLSServerException(e);
                }
            }
        }

        /// <summary>
        /// Specifies the port number to listen for connections on.
        /// </summary>
        [Category("DTLSServer")]
        [DefaultValue(80)]
        [Description("Specifies the port number to listen for connections on.")]
        [Browsable(true)]
        public int Port {
            get {
                try {
                    return obj.GetListenPort();
                }
                catch (Core.SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxDTLSServerException(e);
                }
            }
            // Defaults to 80 through the constructor, matching the DefaultValue attribute.
            set {
                try {
                    obj.SetListenPort(value);
                }
                catch (Core.SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxDTLSServerException(e);
                }
            }
        }

        /// <summary>
        /// Specifies the lower limit of the listening port range for incoming connections.
        /// </summary>
        [Category("DTLSServer")]
        [DefaultValue(0)]
        [Description("Specifies the lower limit of the listening port range for incoming connections.")]
        [Browsable(true)]
        public int PortRangeFrom {
            get {
                try {
                    return obj.GetPortRangeFrom();
                }
                catch (Core.SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxDTLSServerException(e);
                }
            }
            set {
                try {
                    obj.SetPortRangeFrom(value);
                }
                catch (Core.SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxDTLSServerException(e);
                }
            }
        }

        /// <summary>
        /// Specifies the upper limit of the listening port range for incoming connections.
        /// </summary>
        [DefaultValue(0)]
        [Category("DTLSServer")]
        [Description("Specifies the upper limit of the listening port range for incoming connections.")]
        [Browsable(true)]
        public int PortRangeTo {
            get {
                try {
                    return obj.GetPortRangeTo();
                }
                catch (Core.SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxDTLSServerException(e);
                }
            }
            set {
                try {
                    obj.SetPortRangeTo(value);
                }
                catch (Core.SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxDTLSServerException(e);
                }
            }
        }

        /// <summary>
        /// Specifies the web site name to use in the certificate.
        /// </summary>
        [Category("DTLSServer")]
        [Browsable(true)]
        [DefaultValue("secureblackbox")]
        [Description("Specifies the web site name to use in the certificate.")]
        public string WebsiteName {
            get {
                try {
                    return obj.GetServerHostName();
                }
                catch (Core.SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxDTLSServerException(e);
                }
            }
            set {
                try {
                    obj.SetServerHostName(value);
                }
                catch (Core.SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxDTLSServerException(e);
                }
            }
        }

        /// <summary>
        ///   Sends the same data to all active clients.
        /// </summary>
        /// <param name="connectionID">Optional ID of the client to use as a sender.</param>
        /// <param name="data">The data to broadcast.</param>
        public void BroadcastData(long connectionID, byte[] data) {
            // This lazy license check precedes every public operation. If the key is null or
            // invalid, Verify throws and rtk_pass stays false, so the check runs again on the next
            // call. After one success, later calls skip it.
            if (!rtk_pass) {
                Core.RuntimeKeyStore.Verify(861, typeof(DTLSServer), rtk);
                rtk_pass = true;
            }

            try {
                // The connectionID is passed to a broadcast that excludes one connection. The
                // parameter's documentation describes it as the sending client.
                obj.BroadcastDataExcept(connectionID, data);
            }
            catch (Core.SecureBlackboxErrorBase e) {
                throw new SecureBlackboxDTLSServerException(e);
            }

        }
        /// <summary>
        /// Like all *Async methods, it checks the license and the single-call guard on the caller's
        /// thread before any work starts, so those failures throw synchronously instead of faulting
        /// the task.
        /// </summary>
        public Task BroadcastDataAsync(long connectionID, byte[] data) {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.Verify(861, typeof(DTLSServer), rtk);
                rtk_pass = true;
            }

            // Only one async operation may be pending per instance, across all *Async methods. A
            // second call before the first finishes throws InvalidOperationException. The check
            // and the assignment are not atomic, so two threads calling at once can both pass.
            if (!string.IsNullOrEmpty(asyncMethodName))
                throw new InvalidOperationException($"The previous call to '{asyncMethodName}' has not yet completed.");
            asyncMethodName = "BroadcastDataAsync";
        
            // A core error is caught inside the task and reported through the completion event, so
            // the returned Task completes normally; with no handler attached it faults the Task.
            // Exceptions of any other type are not caught and fault the Task instead.
            return Task.Factory.StartNew(() => {
                Core.SecureBlackboxErrorBase exception = null;
                try {
                    obj.BroadcastDataExcept(connectionID, data);
                }
                catch (Core.SecureBlackboxErrorBase ex) {
                    exception = ex;
                    if (BroadcastDataCompleted == null) throw new SecureBlackboxDTLSServerException(ex);
                }
                finally {
                    // The guard is cleared before the completion event is raised, so a completion
                    // handler may start another async call.
                    asyncMethodName = "";
                    if (BroadcastDataCompleted != null) {
                        // On success ErrorCode stays 0 and Description stays null, which lets
                        // handlers tell success from failure.
                        DTLSServerAsyncCompletedEventArgs e = new DTLSServerAsyncCompletedEventArgs();
                        if (exception != null) {
                            e._ErrorCode = exception.GetErrorCode();
                            e._Description = exception.GetDescription();
                        }
                        BroadcastDataCompleted(this, e);
                    }
                }
            });
        }
        /// <summary>
        ///   Sends the same text to all active clients.
        /// </summary>
        /// <param name="connectionId">Optional ID of the client to use as a sender.</param>
        /// <param name="text">The data to broadcast.</param>
        public void BroadcastText(long connectionId, string text) {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.Verify(861, typeof(DTLSServer), rtk);
                rtk_pass = true;
            }

            try {
                obj.BroadcastTextExcept(connectionId, text);
            }
            catch (Core.SecureBlackboxErrorBase e) {
                throw new SecureBlackboxDTLSServerException(e);
            }

        }
        public Task BroadcastTextAsync(long connectionId, string text) {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.Verify(861, typeof(DTLSServer), rtk);
                rtk_pass = true;
            }

            if (!string.IsNullOrEmpty(asyncMethodName))
                throw new InvalidOperationException($"The previous call to '{asyncMethodName}' has not yet completed.");
            asyncMethodName = "BroadcastTextAsync";
        
            return Task.Factory.StartNew(() => {
                Core.SecureBlackboxErrorBase exception = null;
                try {
                    obj.BroadcastTextExcept(connectionId, text);
                }
                catch (Core.SecureBlackboxErrorBase ex) {
                    exception = ex;
                    if (BroadcastTextCompleted == null) throw new SecureBlackboxDTLSServerException(ex);
                }
                finally {
                    asyncMethodName = "";
                    if (BroadcastTextCompleted != null) {
                        DTLSServerAsyncCompletedEventArgs e = new DTLSServerAsyncCompletedEventArgs();
                        if (exception != null) {
                            e._ErrorCode = exception.GetErrorCode();
                            e._Description = exception.GetDescription();
                        }
                        BroadcastTextCompleted(this, e);
                    }
                }
            });
        }
        /// <summary>
        ///   Deallocates memory from terminated connection objects.
        /// </summary>
        public void Cleanup() {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.Verify(861, typeof(DTLSServer), rtk);
                rtk_pass = true;
            }

            try {
                obj.ReservedHook();
            }
            catch (Core.SecureBlackboxErrorBase e) {
                throw new SecureBlackboxDTLSServerException(e);
            }

        }
        public Task CleanupAsync() {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.Verify(861, typeof(DTLSServer), rtk);
                rtk_pass = true;
            }

            if (!string.IsNullOrEmpty(asyncMethodName))
                throw new InvalidOperationException($"The previous call to '{asyncMethodName}' has not yet completed.");
            asyncMethodName = "CleanupAsync";
        
            return Task.Factory.StartNew(() => {
                Core.SecureBlackboxErrorBase exception = null;
                try {
                    obj.ReservedHook();
                }
                catch (Core.SecureBlackboxErrorBase ex) {
                    exception = ex;
                    if (CleanupCompleted == null) throw new SecureBlackboxDTLSServerException(ex);
                }
                finally {
                    asyncMethodName = "";
                    if (CleanupCompleted != null) {
                        DTLSServerAsyncCompletedEventArgs e = new DTLSServerAsyncCompletedEventArgs();
                        if (exception != null) {
                            e._ErrorCode = exception.GetErrorCode();
                            e._Description = exception.GetDescription();
                        }
                        CleanupCompleted(this, e);
                    }
                }
            });
        }
        /// <summary>
        ///   Performs configuration of the class instance.
        /// </summary>
        public string Config(string configurationString) {
            // The license check runs even for the NodeID query, which the core never sees.
            if (!rtk_pass) {
                Core.RuntimeKeyStore.Verify(861, typeof(DTLSServer), rtk);
                rtk_pass = true;
            }

            // "NodeID" is answered locally from the node identity. Every other string is passed to
            // the core as given.
            if (configurationString == "NodeID") {
                return NodeInfo.NodeIdentity.GetNodeId();
            }

            try {
                return obj.HandleConfig(configurationString);
            } catch (Core.SecureBlackboxErrorBase e) {
                throw new SecureBlackboxDTLSServerException(e);
            }
        }

        /// <summary>
        ///   This method is used to execute additional actions supported by the class instance.
        /// </summary>
        /// <param name="actionID">Action ID.</param>
        /// <param name="actionParams">Action parameters.</param>
        public string DoAction(string actionID, string actionParams) {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.Verify(861, typeof(DTLSServer), rtk);
                rtk_pass = true;
            }

            try {
                return obj.DoAction(actionID, actionParams);
            }
            catch (Core.SecureBlackboxErrorBase e) {
                throw new SecureBlackboxDTLSServerException(e);
            }

        }


        /// <summary>
        ///   Drops the specified client connection.
        /// </summary>
        /// <param name="connectionId">ID of the connection to terminate.</param>
        /// <param name="forced">Whether to force-kill the connection.</param>
        public void DropClient(long connectionId, bool forced) {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.Verify(861, typeof(DTLSServer), rtk);
                rtk_pass = true;
            }

            try {
                // forced is passed through to the core's close call unchanged.
                obj.CloseConnection(connectionId, forced);
            }
            catch (Core.SecureBlackboxErrorBase e) {
                throw new SecureBlackboxDTLSServerException(e);
            }

        }

        /// <summary>
        ///   Exports the key material from an active connection.
        /// </summary>
        /// <param name="connectionID">Optional ID of the connection.</param>
        /// <param name="lbl">An optional label to include in the export.</param>
        /// <param name="context">Optional context data to include in the export.</param>
        /// <param name="len">Length of the data to export.</param>
        public void ExportKeyMaterial(long connectionID, string lbl, byte[] context, int len) {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.Verify(861, typeof(DTLSServer), rtk);
                rtk_pass = true;
            }

            try {
                // The exported material is not returned by this method or by its async
                // counterpart. Only errors come back, as an exception or through the completion
                // event.
                obj.ExportKeyingMaterial(connectionID, lbl, context, len);
            }
            catch (Core.SecureBlackboxErrorBase e) {
                throw new SecureBlackboxDTLSServerException(e);
            }

        }
        public Task ExportKeyMaterialAsync(long connectionID, string lbl, byte[] context, int len) {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.Verify(861, typeof(DTLSServer), rtk);
                rtk_pass = true;
            }

            if (!string.IsNullOrEmpty(asyncMethodName))
                throw new InvalidOperationException($"The previous call to '{asyncMethodName}' has not yet completed.");
            asyncMethodName = "ExportKeyMaterialAsync";
        
            return Task.Factory.StartNew(() => {
                Core.SecureBlackboxErrorBase exception = null;
                try {
                    obj.ExportKeyingMaterial(connectionID, lbl, context, len);
                }
                catch (Core.SecureBlackboxErrorBase ex) {
                    exception = ex;
                    if (ExportKeyMaterialCompleted == null) throw new SecureBlackboxDTLSServerException(ex);
                }
                finally {
                    asyncMethodName = "";
                    if (ExportKeyMaterialCompleted != null) {
                        DTLSServerAsyncCompletedEventArgs e = new DTLSServerAsyncCompletedEventArgs();
                        if (exception != null) {
                            e._ErrorCode = exception.GetErrorCode();
                            e._Description = exception.GetDescription();
                        }
                        ExportKeyMaterialCompleted(this, e);
                    }
                }
            });
        }
        /// <summary>
        ///   Returns the list of active client connections.
        /// </summary>
        public string ListClients() {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.Verify(861, typeof(DTLSServer), rtk);
                rtk_pass = true;
            }

            try {
                // Returns the core's client list as a single string, in whatever format the core
                // produces.
                return obj.ListClients();
            }
            catch (Core.SecureBlackboxErrorBase e) {
                throw new SecureBlackboxDTLSServerException(e);
            }

        }

        /// <summary>
        ///   Pins the specified client connection.
        /// </summary>
        /// <param name="connectionId">ID of the connection to pin.</param>
        public void PinClient(long connectionId) {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.Verify(861, typeof(DTLSServer), rtk);
                rtk_pass = true;
            }

            try {
                // After this call, PinnedClient and PinnedClientChain describe this connection.
                obj.SetPinnedClient(connectionId);
            }
            catch (Core.SecureBlackboxErrorBase e) {
                throw new SecureBlackboxDTLSServerException(e);
            }

        }

        /// <summary>
        ///   Processes the data from the plain data channel.
        /// </summary>
        /// <param name="connectionID">Optional ID of the connection.</param>
        /// <param name="buffer">Data from the plain data channel.</param>
        public void ProcessPlainData(long connectionID, byte[] buffer) {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.Verify(861, typeof(DTLSServer), rtk);
                rtk_pass = true;
            }

            try {
                // Plain-channel data is handed to the core's send-to-client path for this
                // connection.
                obj.SendToClient(connectionID, buffer);
            }
            catch (Core.SecureBlackboxErrorBase e) {
                throw new SecureBlackboxDTLSServerException(e);
            }

        }
        public Task ProcessPlainDataAsync(long connectionID, byte[] buffer) {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.Verify(861, typeof(DTLSServer), rtk);
                rtk_pass = true;
            }

            if (!string.IsNullOrEmpty(asyncMethodName))
                throw new InvalidOperationException($"The previous call to '{asyncMethodName}' has not yet completed.");
            asyncMethodName = "ProcessPlainDataAsync";
        
            return Task.Factory.StartNew(() => {
                Core.SecureBlackboxErrorBase exception = null;
                try {
                    obj.SendToClient(connectionID, buffer);
                }
                catch (Core.SecureBlackboxErrorBase ex) {
                    exception = ex;
                    if (ProcessPlainDataCompleted == null) throw new SecureBlackboxDTLSServerException(ex);
                }
                finally {
                    asyncMethodName = "";
                    if (ProcessPlainDataCompleted != null) {
                        DTLSServerAsyncCompletedEventArgs e = new DTLSServerAsyncCompletedEventArgs();
                        if (exception != null) {
                            e._ErrorCode = exception.GetErrorCode();
                            e._Description = exception.GetDescription();
                        }
                        ProcessPlainDataCompleted(this, e);
                    }
                }
            });
        }
        /// <summary>
        ///   Resets the component to its initial state.
        /// </summary>
        public void Reset() {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.Verify(861, typeof(DTLSServer), rtk);
                rtk_pass = true;
            }

            try {
                // Resets the core object. Fields of this class, such as the license flag, the
                // runtime key and the async guard, are not touched.
                obj.Reset();
            }
            catch (Core.SecureBlackboxErrorBase e) {
                throw new SecureBlackboxDTLSServerException(e);
            }

        }

        /// <summary>
        ///   Sends a block of data to a client.
        /// </summary>
        /// <param name="connectionID">ID of the client connection to use to send the data.</param>
        /// <param name="buffer">The data to send.</param>
        public void SendData(long connectionID, byte[] buffer) {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.Verify(861, typeof(DTLSServer), rtk);
                rtk_pass = true;
            }

            try {
                obj.SendData(connectionID, buffer);
            }
            catch (Core.SecureBlackboxErrorBase e) {
                throw new SecureBlackboxDTLSServerException(e);
            }

        }
        public Task SendDataAsync(long connectionID, byte[] buffer) {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.Verify(861, typeof(DTLSServer), rtk);
                rtk_pass = true;
            }

            if (!string.IsNullOrEmpty(asyncMethodName))
                throw new InvalidOperationException($"The previous call to '{asyncMethodName}' has not yet completed.");
            asyncMethodName = "SendDataAsync";
        
            return Task.Factory.StartNew(() => {
                Core.SecureBlackboxErrorBase exception = null;
                try {
                    obj.SendData(connectionID, buffer);
                }
                catch (Core.SecureBlackboxErrorBase ex) {
                    exception = ex;
                    if (SendDataCompleted == null) throw new SecureBlackboxDTLSServerException(ex);
                }
                finally {
                    asyncMethodName = "";
                    if (SendDataCompleted != null) {
                        DTLSServerAsyncCompletedEventArgs e = new DTLSServerAsyncCompletedEventArgs();
                        if (exception != null) {
                            e._ErrorCode = exception.GetErrorCode();
                            e._Description = exception.GetDescription();
                        }
                        SendDataCompleted(this, e);
                    }
                }
            });
        }
        /// <summary>
        ///   Sends a TLS heartbeat to the client.
        /// </summary>
        /// <param name="connectionId">Optional ID of the client.</param>
        public void SendKeepAlive(long connectionId) {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.Verify(861, typeof(DTLSServer), rtk);
                rtk_pass = true;
            }

            try {
                // The heartbeat is carried out through the core's connected-client query, whose
                // result is not used here.
                obj.IsClientConnected(connectionId);
            }
            catch (Core.SecureBlackboxErrorBase e) {
                throw new SecureBlackboxDTLSServerException(e);
            }

        }

        /// <summary>
        ///   Sends plain data to the client.
        /// </summary>
        /// <param name="connectionID">ID of the client connection to use to send the data.</param>
        /// <param name="buffer">The data to send.</param>
        public void SendPlainData(long connectionID, byte[] buffer) {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.Verify(861, typeof(DTLSServer), rtk);
                rtk_pass = true;
            }

            try {
                // Goes through the core's raw-send path, unlike SendData, which uses the core's
                // regular send.
                obj.SendRawData(connectionID, buffer);
            }
            catch (Core.SecureBlackboxErrorBase e) {
                throw new SecureBlackboxDTLSServerException(e);
            }

        }
        public Task SendPlainDataAsync(long connectionID, byte[] buffer) {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.Verify(861, typeof(DTLSServer), rtk);
                rtk_pass = true;
            }

            if (!string.IsNullOrEmpty(asyncMethodName))
                throw new InvalidOperationException($"The previous call to '{asyncMethodName}' has not yet completed.");
            asyncMethodName = "SendPlainDataAsync";
        
            return Task.Factory.StartNew(() => {
                Core.SecureBlackboxErrorBase exception = null;
                try {
                    obj.SendRawData(connectionID, buffer);
                }
                catch (Core.SecureBlackboxErrorBase ex) {
                    exception = ex;
                    if (SendPlainDataCompleted == null) throw new SecureBlackboxDTLSServerException(ex);
                }
                finally {
                    asyncMethodName = "";
                    if (SendPlainDataCompleted != null) {
                        DTLSServerAsyncCompletedEventArgs e = new DTLSServerAsyncCompletedEventArgs();
                        if (exception != null) {
                            e._ErrorCode = exception.GetErrorCode();
                            e._Description = exception.GetDescription();
                        }
                        SendPlainDataCompleted(this, e);
                    }
                }
            });
        }
        /// <summary>
        ///   Sends a string to a client.
        /// </summary>
        /// <param name="connectionId">Optional ID of the client.</param>
        /// <param name="text">Text to send.</param>
        public void SendText(long connectionId, string text) {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.Verify(861, typeof(DTLSServer), rtk);
                rtk_pass = true;
            }

            try {
                obj.SendText(connectionId, text);
            }
            catch (Core.SecureBlackboxErrorBase e) {
                throw new SecureBlackboxDTLSServerException(e);
            }

        }
        public Task SendTextAsync(long connectionId, string text) {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.Verify(861, typeof(DTLSServer), rtk);
                rtk_pass = true;
            }

            if (!string.IsNullOrEmpty(asyncMethodName))
                throw new InvalidOperationException($"The previous call to '{asyncMethodName}' has not yet completed.");
            asyncMethodName = "SendTextAsync";
        
            return Task.Factory.StartNew(() => {
                Core.SecureBlackboxErrorBase exception = null;
                try {
                    obj.SendText(connectionId, text);
                }
                catch (Core.SecureBlackboxErrorBase ex) {
                    exception = ex;
                    if (SendTextCompleted == null) throw new SecureBlackboxDTLSServerException(ex);
                }
                finally {
                    asyncMethodName = "";
                    if (SendTextCompleted != null) {
                        DTLSServerAsyncCompletedEventArgs e = new DTLSServerAsyncCompletedEventArgs();
                        if (exception != null) {
                            e._ErrorCode = exception.GetErrorCode();
                            e._Description = exception.GetDescription();
                        }
                        SendTextCompleted(this, e);
                    }
                }
            });
        }
        /// <summary>
        /// Starts listening for incoming connections.
        /// </summary>
        /// <remarks>
        /// Starts listening for incoming connections. Call this method to start listening, before connecting a client.
        /// </remarks>
        public void Start() {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.Verify(861, typeof(DTLSServer), rtk);
                rtk_pass = true;
            }

            try {
                // Core errors are rewrapped as SecureBlackboxDTLSServerException, so callers catch
                // only the DTLS-specific type.
                obj.Start();
            }
            catch (Core.SecureBlackboxErrorBase e) {
                throw new SecureBlackboxDTLSServerException(e);
            }

        }
        public Task StartAsync() {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.Verify(861, typeof(DTLSServer), rtk);
                rtk_pass = true;
            }

            if (!string.IsNullOrEmpty(asyncMethodName))
                throw new InvalidOperationException($"The previous call to '{asyncMethodName}' has not yet completed.");
            asyncMethodName = "StartAsync";
        
            return Task.Factory.StartNew(() => {
                Core.SecureBlackboxErrorBase exception = null;
                try {
                    obj.Start();
                }
                catch (Core.SecureBlackboxErrorBase ex) {
                    exception = ex;
                    if (StartCompleted == null) throw new SecureBlackboxDTLSServerException(ex);
                }
                finally {
                    asyncMethodName = "";
                    if (StartCompleted != null) {
                        DTLSServerAsyncCompletedEventArgs e = new DTLSServerAsyncCompletedEventArgs();
                        if (exception != null) {
                            e._ErrorCode = exception.GetErrorCode();
                            e._Description = exception.GetDescription();
                        }
                        StartCompleted(this, e);
                    }
                }
            });
        }
        /// <summary>
        /// Stops listening for incoming connections.
        /// </summary>
        /// <remarks>
        /// Stops listening for incoming connections. Call this method to stop listening.
        /// </remarks>
        public void Stop() {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.Verify(861, typeof(DTLSServer), rtk);
                rtk_pass = true;
            }

            try {
                // Rewraps core errors the same way as Start.
                obj.Stop();
            }
            catch (Core.SecureBlackboxErrorBase e) {
                throw new SecureBlackboxDTLSServerException(e);
            }

        }
        public Task StopAsync() {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.Verify(861, typeof(DTLSServer), rtk);
                rtk_pass = true;
            }

            if (!string.IsNullOrEmpty(asyncMethodName))
                throw new InvalidOperationException($"The previous call to '{asyncMethodName}' has not yet completed.");
            asyncMethodName = "StopAsync";
        
            return Task.Factory.StartNew(() => {
                Core.SecureBlackboxErrorBase exception = null;
                try {
                    obj.Stop();
                }
                catch (Core.SecureBlackboxErrorBase ex) {
                    exception = ex;
                    if (StopCompleted == null) throw new SecureBlackboxDTLSServerException(ex);
                }
                finally {
                    asyncMethodName = "";
                    if (StopCompleted != null) {
                        DTLSServerAsyncCompletedEventArgs e = new DTLSServerAsyncCompletedEventArgs();
                        if (exception != null) {
                            e._ErrorCode = exception.GetErrorCode();
                            e._Description = exception.GetDescription();
                        }
                        StopCompleted(this, e);
                    }
                }
            });
        }

        public delegate void OnAcceptHandler(object sender, DTLSServerAcceptEventArgs e);
        public delegate void OnBroadcastDataCompletedHandler(object sender, DTLSServerAsyncCompletedEventArgs e);
        public delegate void OnBroadcastTextCompletedHandler(object sender, DTLSServerAsyncCompletedEventArgs e);
        public delegate void OnCleanupCompletedHandler(object sender, DTLSServerAsyncCompletedEventArgs e);
        public delegate void OnConnectHandler(object sender, DTLSServerConnectEventArgs e);
        public delegate void OnDataHandler(object sender, DTLSServerDataEventArgs e);
        public delegate void OnDisconnectHandler(object sender, DTLSServerDisconnectEventArgs e);
        public delegate void OnErrorHandler(object sender, DTLSServerErrorEventArgs e);
        public delegate void OnExportKeyMaterialCompletedHandler(object sender, DTLSServerAsyncCompletedEventArgs e);
        public delegate void OnExternalSignHandler(object sender, DTLSServerExternalSignEventArgs e);
        public delegate void OnNotificationHandler(object sender, DTLSServerNotificationEventArgs e);
        public delegate void OnPlainDataHandler(object sender, DTLSServerPlainDataEventArgs e);
        public delegate void OnProcessPlainDataCompletedHandler(object sender, DTLSServerAsyncCompletedEventArgs e);
        public delegate void OnSendDataCompletedHandler(object sender, DTLSServerAsyncCompletedEventArgs e);
        public delegate void OnSendPlainDataCompletedHandler(object sender, DTLSServerAsyncCompletedEventArgs e);
        public delegate void OnSendTextCompletedHandler(object sender, DTLSServerAsyncCompletedEventArgs e);
        public delegate void OnStartCompletedHandler(object sender, DTLSServerAsyncCompletedEventArgs e);
        public delegate void OnStopCompletedHandler(object sender, DTLSServerAsyncCompletedEventArgs e);
        public delegate void OnSupercoreInterceptHandler(object sender, DTLSServerSupercoreInterceptEventArgs e);
        public delegate void OnTLSCertValidateHandler(object sender, DTLSServerTLSCertValidateEventArgs e);
        public delegate void OnTLSEstablishedHandler(object sender, DTLSServerTLSEstablishedEventArgs e);
        public delegate void OnTLSHandshakeHandler(object sender, DTLSServerTLSHandshakeEventArgs e);
        public delegate void OnTLSPSKHandler(object sender, DTLSServerTLSPSKEventArgs e);
        public delegate void OnTLSShutdownHandler(object sender, DTLSServerTLSShutdownEventArgs e);

    }

#if DTLSSERVER_ARGS_2 // the component's event args as _DTLSServer.cs has them, in full (this copy's ExternalSign args derive from an absent base)
    /// <summary>
    /// The event args classes have internal fields, filled only by the Fire* methods of this
    /// assembly. Handlers can change only the members with a public setter, and only those changes
    /// travel back to the core.
    /// </summary>
    public class DTLSServerAcceptEventArgs : EventArgs {
        public string Charset;

        /// <summary>
        ///   The IP address of the remote peer.
        /// </summary>
        public string RemoteAddress { get { return _RemoteAddress; } }
        internal string _RemoteAddress;

        /// <summary>
        ///   The port of the remote peer.
        /// </summary>
        public int RemotePort { get { return _RemotePort; } }
        internal int _RemotePort;

        /// <summary>
        ///   Indicates whether the connection should be accepted.
        /// </summary>
        public bool Accept { get { return _Accept; } set { _Accept = value; }}
        /// <summary>
        /// Starts as the core's proposed decision. Its final value is copied back through the
        /// accept slot after the handler returns.
        /// </summary>
        internal bool _Accept;

        public DTLSServerAcceptEventArgs() {}
    }

    public class DTLSServerConnectEventArgs : EventArgs {
        public string Charset;

        /// <summary>
        ///   The unique ID assigned to this connection.
        /// </summary>
        public long ConnectionID { get { return _ConnectionID; } }
        internal long _ConnectionID;

        /// <summary>
        ///   The IP address of the remote peer.
        /// </summary>
        public string RemoteAddress { get { return _RemoteAddress; } }
        internal string _RemoteAddress;

        /// <summary>
        ///   The port of the remote peer.
        /// </summary>
        public int RemotePort { get { return _RemotePort; } }
        internal int _RemotePort;

        public DTLSServerConnectEventArgs() {}
    }

    public class DTLSServerDataEventArgs : EventArgs {
        public string Charset;

        /// <summary>
        ///   The unique ID assigned to this connection.
        /// </summary>
        public long ConnectionID { get { return _ConnectionID; } }
        internal long _ConnectionID;

        /// <summary>
        ///   The raw data received.
        /// </summary>
        public byte[] Buffer { get { return _Buffer; } }
        internal byte[] _Buffer;

        public DTLSServerDataEventArgs() {}
    }

    public class DTLSServerDisconnectEventArgs : EventArgs {
        public string Charset;

        /// <summary>
        ///   The unique ID assigned to this connection.
        /// </summary>
        public long ConnectionID { get { return _ConnectionID; } }
        internal long _ConnectionID;

        public DTLSServerDisconnectEventArgs() {}
    }

    /// <summary>
    /// When raised by a failing user handler, only ErrorCode (-1) and Description are set.
    /// ConnectionID is 0, and Fatal and Remote are false.
    /// </summary>
    public class DTLSServerErrorEventArgs : EventArgs {
        public string Charset;

        /// <summary>
        ///   The unique ID assigned to this connection.
        /// </summary>
        public long ConnectionID { get { return _ConnectionID; } }
        internal long _ConnectionID;
        public int ErrorCode { get { return _ErrorCode; } }
        internal int _ErrorCode;
        public bool Fatal { get { return _Fatal; } }
        internal bool _Fatal;
        public bool Remote { get { return _Remote; } }
        internal bool _Remote;

        /// <summary>
        ///   Human-readable cause of the error when available.
        /// </summary>
        public string Description { get { return _Description; } }
        internal string _Description;

        public DTLSServerErrorEventArgs() {}
    }

    public class DTLSServerExternalSignEventArgs : ExternalSignEventArgs {
        public string Charset;

        /// <summary>
        ///   The unique ID assigned to this connection.
        /// </summary>
        public long ConnectionID { get { return _ConnectionID; } }
        internal long _ConnectionID;

        public DTLSServerExternalSignEventArgs() {}
    }

    public class DTLSServerNotificationEventArgs : EventArgs {
        public string Charset;

        /// <summary>
        ///   The ID of this control flow event.
        /// </summary>
        public string EventID { get { return _EventID; } }
        internal string _EventID;

        /// <summary>
        ///   The parameter of this control flow event.
        /// </summary>
        public string EventParam { get { return _EventParam; } }
        internal string _EventParam;

        public DTLSServerNotificationEventArgs() {}
    }

    public class DTLSServerPlainDataEventArgs : EventArgs {
        public string Charset;

        /// <summary>
        ///   The unique ID assigned to this connection.
        /// </summary>
        public long ConnectionID { get { return _ConnectionID; } }
        internal long _ConnectionID;

        /// <summary>
        ///   The raw plaintext received.
        /// </summary>
        public byte[] Buffer { get { return _Buffer; } }
        internal byte[] _Buffer;

        public DTLSServerPlainDataEventArgs() {}
    }

    public class DTLSServerTLSCertValidateEventArgs : EventArgs {
        public string Charset;

        /// <summary>
        ///   The unique ID assigned to this connection.
        /// </summary>
        public long ConnectionID { get { return _ConnectionID; } }
        internal long _ConnectionID;

        /// <summary>
        ///   Set to True if the client certificate is acceptable, or False if not.
        /// </summary>
        public bool Accept { get { return _Accept; } set { _Accept = value; }}
        /// <summary>
        /// The value left here after the handler returns decides acceptance, because it is copied
        /// back into the core's accept slot.
        /// </summary>
        internal bool _Accept;

        public DTLSServerTLSCertValidateEventArgs() {}
    }

    public class DTLSServerTLSEstablishedEventArgs : EventArgs {
        public string Charset;

        /// <summary>
        ///   The unique ID assigned to this connection.
        /// </summary>
        public long ConnectionID { get { return _ConnectionID; } }
        internal long _ConnectionID;

        public DTLSServerTLSEstablishedEventArgs() {}
    }

    public class DTLSServerTLSHandshakeEventArgs : EventArgs {
        public string Charset;

        /// <summary>
        ///   The unique ID assigned to this connection.
        /// </summary>
        public long ConnectionID { get { return _ConnectionID; } }
        internal long _ConnectionID;

        /// <summary>
        ///   The client-specified ServerName TLS extension for virtual hosting.
        /// </summary>
        public string ServerName { get { return _ServerName; } }
        internal string _ServerName;

        /// <summary>
        ///   Set to True to cancel the handshake.
        /// </summary>
        public bool Abort { get { return _Abort; } set { _Abort = value; }}
        /// <summary>
        /// Copied back to the core after the handler returns, so setting it to true is how a
        /// handler cancels the handshake.
        /// </summary>
        internal bool _Abort;

        public DTLSServerTLSHandshakeEventArgs() {}
    }

    public class DTLSServerTLSPSKEventArgs : EventArgs {
        public string Charset;

        /// <summary>
        ///   The unique ID assigned to this connection.
        /// </summary>
        public long ConnectionID { get { return _ConnectionID; } }
        internal long _ConnectionID;

        /// <summary>
        ///   The PSK identity sent by the client.
        /// </summary>
        public string Identity { get { return _Identity; } }
        internal string _Identity;

        /// <summary>
        ///   The pre-shared key.
        /// </summary>
        public string PSK { get { return _PSK; } set { _PSK = value; }}
        /// <summary>
        /// PSK and Ciphersuite are both copied back after the handler returns. Leaving one
        /// unchanged returns the core's original value.
        /// </summary>
        internal string _PSK;

        /// <summary>
        ///   The negotiated symmetric ciphersuite of the connection.
        /// </summary>
        public string Ciphersuite { get { return _Ciphersuite; } set { _Ciphersuite = value; }}
        internal string _Ciphersuite;

        public DTLSServerTLSPSKEventArgs() {}
    }

    public class DTLSServerTLSShutdownEventArgs : EventArgs {
        public string Charset;

        /// <summary>
        ///   The unique ID assigned to this connection.
        /// </summary>
        public long ConnectionID { get { return _ConnectionID; } }
        internal long _ConnectionID;

        public DTLSServerTLSShutdownEventArgs() {}
    }

    /// <summary>
    /// ErrorCode 0 with a null Description means the async operation succeeded. Otherwise both come
    /// from the core error that ended it.
    /// </summary>
    public class DTLSServerAsyncCompletedEventArgs : EventArgs {
        public int ErrorCode { get { return _ErrorCode; } }
        internal int _ErrorCode;
        public string Description { get { return _Description; } }
        internal string _Description;
        public DTLSServerAsyncCompletedEventArgs() {}
    }

    /// <summary>
    /// Carries the operation ID, the location and the object from the core's intercept callback,
    /// passed through without change.
    /// </summary>
    public class DTLSServerSupercoreInterceptEventArgs : EventArgs
    {

        public string Charset;

        /**
         * SBB operation ID, use this for further reference.
         *
         */
        public int OperationId { get { return _opId; } }
        internal int _opId;

        /**
         * SBB operation location.
         *
         */
        public string Id { get { return _id; } }
        internal string _id;

        /**
         * SBB operation object.
         *
         */
        public object Obj { get { return _obj; } }
        internal object _obj;

        public DTLSServerSupercoreInterceptEventArgs() {}
    }
#endif
}
