/*
 * Wraps a SamlIdPServerHost behind a designer-friendly component. The constructor builds the host,
 * seeds its default settings and settles the runtime license key. From then on, each public
 * property and method forwards to the host and rethrows SecureBlackboxErrorBase as the component's
 * own exception types. Events run the other way, through public Fire methods: each copies its
 * arguments into an event-args object, runs the subscribed handler, and writes the handler's
 * changes back through one-element arrays that act as by-reference parameters. An exception from
 * such a handler is not rethrown; it is wrapped with code -1, offered to OnError and stored on the
 * host with SetError. Each operation method registers the runtime key on first use, tracked by
 * rtk_pass, and the Async methods share one busy slot, so only one of them can be outstanding at a
 * time.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Collections.Concurrent;

using Neo;
using Core;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// The IdP-side SAML server.
    /// </summary>
    public class SAMLIdPServer : IDisposable, ISamlServerEvents, ISupercoreEvents {
        /// <summary>
        /// Static lock object, so a single instance is shared by every SAMLIdPServer; anything
        /// locking on it is serialized across all servers in the process, not per server.
        /// </summary>
        private static readonly object licenseManagerLock = new object();
        /// <summary>
        /// The host that holds all server state. Every property getter and setter and every
        /// operation method reads or writes through it, and each Fire method calls its GetName and
        /// SetError. Created once in the constructor and disposed in MyDispose.
        /// </summary>
        private SamlIdPServerHost obj;
        /// <summary>
        /// Lock object handed to the host together with this instance; it is created before the
        /// host because the host's constructor takes it as an argument.
        /// </summary>
        private object syncObj;
        /// <summary>
        /// License object released and then set to null in MyDispose, so a second dispose skips it.
        /// </summary>
        private System.ComponentModel.License lob;
        /// <summary>
        /// Static, so its value is shared by all instances. GetHttpContext returns it when set and
        /// falls back to GetHttpContextBase otherwise.
        /// </summary>
        private static object httpCtx = null;

        /// <summary>
        /// Always yields null, so GetHttpContext returns null whenever httpCtx has not been set.
        /// </summary>
        private static object GetHttpContextBase() {
            return null;
        }

        /// <summary>
        /// Returns httpCtx if it is set, else the base lookup. Any exception during either step is
        /// swallowed and turned into null, so a caller must be ready for a null context in every
        /// case.
        /// </summary>
        private static object GetHttpContext() {
            try {
                // The null test runs before the fallback, so a set httpCtx wins and
                // GetHttpContextBase is not called.
                return (httpCtx != null) ? httpCtx : GetHttpContextBase();
            } catch {
                return null;
            }
        }

        /// <summary>
        /// Passes neither container nor key. The license is then settled by FeatureFlags or,
        /// failing that, by the lazy registration in the first operation method called.
        /// </summary>
        public SAMLIdPServer()
            : this(null, null) {
        }

        /// <summary>
        /// Takes a runtime key but no container. The key is stored and registered during
        /// construction only when FeatureFlags.IsSupported() is false; when it is true, the key is
        /// ignored.
        /// </summary>
        public SAMLIdPServer(String rtk)
            : this(null, rtk) {
        }
        /// <summary>
        /// Designer constructor: the component joins the container, but no runtime key is passed.
        /// </summary>
        public SAMLIdPServer(System.ComponentModel.IContainer container)
            : this(container, null) {
        }
        /// <summary>
        /// Name of the Async method whose task is still running, or empty when none is. Every Async
        /// method refuses to start while it is non-empty, and each task clears it in its finally
        /// block. This makes all Async methods mutually exclusive with one another, not just with
        /// themselves: a running StartAsync also blocks StopAsync.
        /// </summary>
        private string asyncMethodName = "";
        /// <summary>
        /// Full constructor that the other three chain into. The order of steps matters: container
        /// registration first, then the outer endpoint connection, then host creation and defaults,
        /// and the license decision last.
        /// </summary>
        public SAMLIdPServer(System.ComponentModel.IContainer container, String rtk) {
            // A null container simply skips this. Otherwise a ContainerHandle wrapping this
            // instance is added, rather than the component itself.
            if (container != null)
                container.Add(new ContainerHandle(this));

            // The static endpoint is connected before the host exists. The SetRtk calls later in
            // this constructor and in RuntimeLicense go to the same static NeoOuterLayerEndpoint.
            NeoOuterLayerEndpoint.ConnectToSupercore();
            // A SecureBlackboxErrorBase from any call in this block is swallowed. The setters
            // after the failing one are then skipped, yet construction still succeeds. Other
            // exception types propagate out of the constructor.
            try {
                syncObj = new object();
                // The host receives this instance, which implements ISamlServerEvents and
                // ISupercoreEvents, together with syncObj.
                obj = new SamlIdPServerHost(this, syncObj);
                // These values match the DefaultValue attributes on the properties: false, empty
                // strings, 20000 ms, 3 attempts, /idpsso, /idp/metadata, port 80 and offline mode
                // on. The designer treats a property equal to its DefaultValue as unchanged and
                // does not persist it, so a change here must be matched on the attribute, and the
                // other way round.
                obj.SetAllowIdPSso(false);
                obj.SetBasePath("");
                // SetDirty backs the FIPSMode property, so this seeds FIPSMode to false.
                obj.SetDirty(false);
                // Handshake timeout in milliseconds: 20000 ms is 20 seconds, matching
                // DefaultValue(20000) on HandshakeTimeout.
                obj.SetHandshakeTimeout(20000);
                obj.SetHost("");
                obj.SetIdPSsoPage("/idpsso");
                obj.SetIdPSsoPageContent("");
                obj.SetLoginAttemptsLimit(3);
                obj.SetMetadataUrl("/idp/metadata");
                // SetDeferredStart backs OfflineMode, so this true is why OfflineMode starts out
                // true.
                obj.SetDeferredStart(true);
                obj.SetPort(80);
                obj.SetAuthFormTemplate("");
                obj.SetUrl("");
                // initialize default property values
            } catch (SecureBlackboxErrorBase) {
            }
            // When the feature check passes, no key is stored or registered. rtk_pass is set
            // anyway, so the operation methods never register a key.
            if (FeatureFlags.IsSupported()) {
                rtk_pass = true;
            }
            else if (rtk != null) {
                this.rtk = rtk;
                // 803 is the id passed to every RegisterRuntimeKey and LoadRuntimeKey call in this
                // class. Changing it in only some places would make the getter look up a different
                // entry from the one registered.
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;

                // The key is also pushed to the outer endpoint, as the RuntimeLicense getter and
                // setter do.
                NeoOuterLayerEndpoint.SetRtk(rtk);
            }
        }

        /// <summary>
        /// Releases the license object first, then the host. Called only through Dispose(true).
        /// </summary>
        private void MyDispose() {
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }

            // The host is disposed but the field keeps its reference.
            if (obj != null) {
                obj.Dispose();
            }
        }

        /// <summary>
        /// Cached runtime key. Null means none has been supplied or loaded yet, and in that case
        /// each read of RuntimeLicense consults the key store again.
        /// </summary>
        private String rtk;
        /// <summary>
        /// Becomes true once the license question is settled: by FeatureFlags, by a key given to
        /// the constructor, or by the first operation method. No code path resets it to false, so
        /// after that the operation methods skip registration.
        /// </summary>
        private bool rtk_pass = false;

        /// <summary>
        /// Runtime license key (derived automatically from the development license).
        /// </summary>
        [Browsable(false)]
        [Description("Runtime license key (derived automatically from the development license).")]
        [DefaultValue("")]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
        [Category("SAMLIdPServer")]
        public String RuntimeLicense {
            // A cached non-empty key is returned at once, without touching the key store.
            // Otherwise LoadRuntimeKey is tried, and any exception it throws is swallowed, leaving
            // rtk as it was. Example: with rtk null and no stored key, the lookup yields null or
            // throws, SetRtk is skipped, and the getter returns an empty string.
            get {
                if (rtk != null && rtk.Length > 0)
                    return rtk;
                try {
                    int ln = 0;
                    // The store lookup uses the same id 803 and the class type as the registration
                    // calls, so it finds only keys registered under that pair.
                    rtk = RuntimeKeyStore.LoadRuntimeKey(803, typeof(SAMLIdPServer), ref ln);
                } catch (Exception) {
                }

                // Only a non-empty loaded key is pushed to the endpoint, so a failed lookup leaves
                // the endpoint's current key in place.
                if (!string.IsNullOrEmpty(rtk))
                {
                    NeoOuterLayerEndpoint.SetRtk(rtk);
                }

                // Null becomes an empty string, so callers and the designer never receive null
                // from this property.
                if (rtk != null) {
                    return rtk;
                }
                return "";
            }
            // Three cases: "-" clears the key; null or empty is ignored and the current key stays;
            // anything else replaces it. None of these touches rtk_pass or calls
            // RegisterRuntimeKey, so a key set here after registration has happened only reaches
            // the endpoint.
            set {
                // The literal "-" resets the key: rtk becomes null, so the next getter read falls
                // back to the key store, and the endpoint is sent an empty key.
                if (value == "-")
                {
                    rtk = null;
                    NeoOuterLayerEndpoint.SetRtk("");
                    return;
                }
                // Empty input is skipped rather than stored. An empty string therefore cannot
                // clear the key; only "-" can.
                if (value != null && value.Length > 0) {
                    rtk = value;

                    NeoOuterLayerEndpoint.SetRtk(rtk);
                }
            }
        }

        /// <summary>
        /// Standard dispose pattern: only the disposing path releases anything. Called with false,
        /// this method frees nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                MyDispose();
            }
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        public void Dispose() {
            // Runs the managed cleanup, then tells the runtime not to finalize this object.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Allows to work with underlying SBB component.
        /// </summary>
        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;
        /// <summary>
        /// Handler signature for OnSupercoreIntercept. The args carry an operation id, a string id
        /// and the raw object given to FireSupercoreIntercept.
        /// </summary>
        public delegate void OnSupercoreInterceptHandler(object sender, SAMLIdPServerSupercoreInterceptEventArgs e);

        /// <summary>
        /// Raises OnSupercoreIntercept; with no subscriber the call does nothing. Values are copied
        /// into the args before the handler runs and nothing is copied back, so changes the handler
        /// makes to the args never reach the caller.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, String id, object sbbObj) {
            if (OnSupercoreIntercept != null) {
                SAMLIdPServerSupercoreInterceptEventArgs e = new SAMLIdPServerSupercoreInterceptEventArgs();
                // Every Fire method sets the args' Charset from the host's GetName first, whether
                // or not the handler reads it.
                e.Charset = this.obj.GetName();
                e._opId = opId;
                e._id = id;
                e._obj = sbbObj;
                try {
                    // A multicast delegate invokes its subscribers in order. An exception from one
                    // of them skips the remaining ones and lands in the catch below.
                    OnSupercoreIntercept(this, e);
                }
                catch (Exception ex) {
                    // The handler's exception is wrapped with error code -1 and a message naming
                    // the event, so the source of the failure can be identified in OnError and in
                    // the error stored on the host.
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
                    // OnError is offered the failure only when it has a subscriber. The args get
                    // just ErrorCode and Description; ConnectionID, SessionID, Fatal and Remote
                    // keep their defaults. If OnError itself throws, that exception propagates out
                    // of this method and SetError is not reached.
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    // Records the wrapped error on the host. This happens whether or not OnError
                    // is subscribed, so the host learns of the failure in both cases.
                    this.obj.SetError(err);
                }
            }
        }

        /// <summary>
        /// Reports an incoming connection.
        /// </summary>
        [Description("Reports an incoming connection.")]
        public event OnAcceptHandler OnAccept;
        public delegate void OnAcceptHandler(object sender, SAMLIdPServerAcceptEventArgs e);

        /// <summary>
        /// accept is a one-element array used as an in/out flag: its current value seeds e.Accept,
        /// and the handler's final value is written back. Example: the caller passes {true}, the
        /// handler sets e.Accept = false, and accept[0] is false after the call. With no subscriber
        /// the array is left untouched.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireAccept(String remoteAddress, int remotePort, bool[] accept) {
            if (OnAccept != null) {
                SAMLIdPServerAcceptEventArgs e = new SAMLIdPServerAcceptEventArgs();
                e.Charset = this.obj.GetName();
                e._RemoteAddress = remoteAddress;
                e._RemotePort = remotePort;
                // Reading accept[0] needs a non-null array of length at least one. The same holds
                // for every array parameter of every Fire method; otherwise the copy-in throws
                // before the handler runs.
                e._Accept = accept[0];
                try {
                    OnAccept(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Accept event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                // The write-back follows the try/catch, so it runs even when the handler threw.
                // Whatever the handler assigned before throwing is returned to the caller.
                accept[0] = e._Accept;
            }
        }

        /// <summary>
        /// Raised by the task of AddIdPServiceAsync after both success and SecureBlackboxErrorBase
        /// failure. Whether it has a subscriber also decides whether such a failure faults the
        /// returned Task.
        /// </summary>
        public event OnAddIdPServiceCompletedHandler AddIdPServiceCompleted;
        public delegate void OnAddIdPServiceCompletedHandler(object sender, SAMLIdPServerAsyncCompletedEventArgs e);

        /// <summary>
        /// Completion event for AddSPAsync, with the same rules as AddIdPServiceCompleted: raised
        /// on the worker thread, and its presence turns failures into event data instead of a
        /// faulted Task.
        /// </summary>
        public event OnAddSPCompletedHandler AddSPCompleted;
        public delegate void OnAddSPCompletedHandler(object sender, SAMLIdPServerAsyncCompletedEventArgs e);

        /// <summary>
        /// Completion event for AddSPServiceAsync. Its args carry ErrorCode and Description only
        /// when the host call failed.
        /// </summary>
        public event OnAddSPServiceCompletedHandler AddSPServiceCompleted;
        public delegate void OnAddSPServiceCompletedHandler(object sender, SAMLIdPServerAsyncCompletedEventArgs e);

        /// <summary>
        /// The server fires this event upon receiving an Artifact message from the other side.
        /// </summary>
        [Description("The server fires this event upon receiving an Artifact message from the other side.")]
        public event OnArtifactReceivedHandler OnArtifactReceived;
        public delegate void OnArtifactReceivedHandler(object sender, SAMLIdPServerArtifactReceivedEventArgs e);

        /// <summary>
        /// action is the only in/out parameter: action[0] seeds e.Action and the handler's choice
        /// is written back. The ids, the SP name and the artifact text are inputs only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireArtifactReceived(long connectionID, String sessionID, String requestID, String SP, String artifact, int[] action) {
            if (OnArtifactReceived != null) {
                SAMLIdPServerArtifactReceivedEventArgs e = new SAMLIdPServerArtifactReceivedEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._RequestID = requestID;
                e._SP = SP;
                e._Artifact = artifact;
                // The action value is copied in before the handler runs, so a handler that does
                // not touch e.Action returns the caller's value unchanged.
                e._Action = action[0];
                try {
                    OnArtifactReceived(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ArtifactReceived event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                // Copied back after the handler and after any error reporting, so a handler that
                // set e.Action and then threw still passes its choice back.
                action[0] = e._Action;
            }
        }

        /// <summary>
        /// This event is fired when a new artifact resolution request message has been prepared by the component.
        /// </summary>
        [Description("This event is fired when a new artifact resolution request message has been prepared by the component.")]
        public event OnArtifactResolveRequestPreparedHandler OnArtifactResolveRequestPrepared;
        public delegate void OnArtifactResolveRequestPreparedHandler(object sender, SAMLIdPServerArtifactResolveRequestPreparedEventArgs e);

        /// <summary>
        /// Pure notification: all five values are inputs and no array is passed, so nothing the
        /// handler does to the args returns to the caller.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireArtifactResolveRequestPrepared(long connectionID, String sessionID, String requestID, String SP, String artifact) {
            if (OnArtifactResolveRequestPrepared != null) {
                SAMLIdPServerArtifactResolveRequestPreparedEventArgs e = new SAMLIdPServerArtifactResolveRequestPreparedEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._RequestID = requestID;
                e._SP = SP;
                e._Artifact = artifact;
                try {
                    OnArtifactResolveRequestPrepared(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ArtifactResolveRequestPrepared event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
            }
        }

        /// <summary>
        /// Reports receipt of ArtifactResolveRequest message.
        /// </summary>
        [Description("Reports receipt of ArtifactResolveRequest message.")]
        public event OnArtifactResolveRequestReceivedHandler OnArtifactResolveRequestReceived;
        public delegate void OnArtifactResolveRequestReceivedHandler(object sender, SAMLIdPServerArtifactResolveRequestReceivedEventArgs e);

        /// <summary>
        /// isEncrypted and isSigned describe the incoming message and are read-only for the
        /// handler; only action comes back. Example: action {0} in, a handler that sets e.Action =
        /// 1, action[0] is 1 afterwards.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireArtifactResolveRequestReceived(long connectionID, String sessionID, String requestID, String SP, bool isEncrypted, bool isSigned, String artifact, int[] action) {
            if (OnArtifactResolveRequestReceived != null) {
                SAMLIdPServerArtifactResolveRequestReceivedEventArgs e = new SAMLIdPServerArtifactResolveRequestReceivedEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._RequestID = requestID;
                e._SP = SP;
                e._IsEncrypted = isEncrypted;
                e._IsSigned = isSigned;
                e._Artifact = artifact;
                e._Action = action[0];
                try {
                    OnArtifactResolveRequestReceived(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ArtifactResolveRequestReceived event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                // The caller reads action[0] after this method returns; without a subscriber it
                // keeps the value the caller put there.
                action[0] = e._Action;
            }
        }

        /// <summary>
        /// This event fires when a new assertion has been prepared by the IdP server.
        /// </summary>
        [Description("This event fires when a new assertion has been prepared by the IdP server.")]
        public event OnAssertionPreparedHandler OnAssertionPrepared;
        public delegate void OnAssertionPreparedHandler(object sender, SAMLIdPServerAssertionPreparedEventArgs e);

        /// <summary>
        /// Twelve inputs and nothing returned. The assertion body, subject fields, attributes and
        /// validity bounds are passed as the strings the caller supplied, so the handler can
        /// inspect them but not change them.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireAssertionPrepared(long connectionID, String sessionID, String requestID, String SP, String body, String auth, String nameID, String nameIDFormat, String sessionIndex, String attributes, String validFrom, String validTo) {
            if (OnAssertionPrepared != null) {
                SAMLIdPServerAssertionPreparedEventArgs e = new SAMLIdPServerAssertionPreparedEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._RequestID = requestID;
                e._SP = SP;
                e._Body = body;
                e._Auth = auth;
                e._NameID = nameID;
                e._NameIDFormat = nameIDFormat;
                e._SessionIndex = sessionIndex;
                e._Attributes = attributes;
                e._ValidFrom = validFrom;
                e._ValidTo = validTo;
                try {
                    OnAssertionPrepared(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AssertionPrepared event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
            }
        }

        /// <summary>
        /// Notifies the application about receipt of an AttributeQuery.
        /// </summary>
        [Description("Notifies the application about receipt of an AttributeQuery.")]
        public event OnAttributeQueryReceivedHandler OnAttributeQueryReceived;
        public delegate void OnAttributeQueryReceivedHandler(object sender, SAMLIdPServerAttributeQueryReceivedEventArgs e);

        /// <summary>
        /// attributes arrives as one string rather than a collection. The handler can influence
        /// what happens next only through action.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireAttributeQueryReceived(long connectionID, String sessionID, String requestID, String SP, bool isEncrypted, bool isSigned, String nameID, String nameIDFormat, String attributes, int[] action) {
            if (OnAttributeQueryReceived != null) {
                SAMLIdPServerAttributeQueryReceivedEventArgs e = new SAMLIdPServerAttributeQueryReceivedEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._RequestID = requestID;
                e._SP = SP;
                e._IsEncrypted = isEncrypted;
                e._IsSigned = isSigned;
                e._NameID = nameID;
                e._NameIDFormat = nameIDFormat;
                e._Attributes = attributes;
                e._Action = action[0];
                try {
                    OnAttributeQueryReceived(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AttributeQueryReceived event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                action[0] = e._Action;
            }
        }

        /// <summary>
        /// The server fires this event upon receiving an AuthnRequest message from the other side.
        /// </summary>
        [Description("The server fires this event upon receiving an AuthnRequest message from the other side.")]
        public event OnAuthnRequestReceivedHandler OnAuthnRequestReceived;
        public delegate void OnAuthnRequestReceivedHandler(object sender, SAMLIdPServerAuthnRequestReceivedEventArgs e);

        /// <summary>
        /// Five in/out parameters: nameIDFormat, forceAuthn, nonInteractive, authenticated and
        /// action. Example: authenticated {false} and action {0} in; a handler that sets
        /// e.Authenticated = true and leaves Action alone returns authenticated[0] true and
        /// action[0] 0.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireAuthnRequestReceived(long connectionID, String sessionID, String requestID, String SP, bool isEncrypted, bool isSigned, String[] nameIDFormat, bool[] forceAuthn, bool[] nonInteractive, bool[] authenticated, int[] action) {
            if (OnAuthnRequestReceived != null) {
                SAMLIdPServerAuthnRequestReceivedEventArgs e = new SAMLIdPServerAuthnRequestReceivedEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._RequestID = requestID;
                e._SP = SP;
                e._IsEncrypted = isEncrypted;
                e._IsSigned = isSigned;
                // Each array is read at index 0 only; any further elements are ignored and left as
                // they were.
                e._NameIDFormat = nameIDFormat[0];
                e._ForceAuthn = forceAuthn[0];
                e._NonInteractive = nonInteractive[0];
                e._Authenticated = authenticated[0];
                e._Action = action[0];
                try {
                    OnAuthnRequestReceived(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AuthnRequestReceived event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                // All five values are copied back unconditionally. Values the handler did not
                // touch pass through unchanged, and nothing is skipped when the handler threw.
                nameIDFormat[0] = e._NameIDFormat;
                forceAuthn[0] = e._ForceAuthn;
                nonInteractive[0] = e._NonInteractive;
                authenticated[0] = e._Authenticated;
                action[0] = e._Action;
            }
        }

        /// <summary>
        /// Completion event for CleanupAsync. Without a subscriber, a failure in the host's
        /// OnSaving faults the returned Task instead.
        /// </summary>
        public event OnCleanupCompletedHandler CleanupCompleted;
        public delegate void OnCleanupCompletedHandler(object sender, SAMLIdPServerAsyncCompletedEventArgs e);

        /// <summary>
        /// Reports an accepted connection.
        /// </summary>
        [Description("Reports an accepted connection.")]
        public event OnConnectHandler OnConnect;
        public delegate void OnConnectHandler(object sender, SAMLIdPServerConnectEventArgs e);

        /// <summary>
        /// Input-only notification of an accepted connection: the id, remote address and remote
        /// port. Unlike FireAccept, no value flows back to the caller.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireConnect(long connectionId, String remoteAddress, int remotePort) {
            if (OnConnect != null) {
                SAMLIdPServerConnectEventArgs e = new SAMLIdPServerConnectEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionId = connectionId;
                e._RemoteAddress = remoteAddress;
                e._RemotePort = remotePort;
                try {
                    OnConnect(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Connect event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
            }
        }

        /// <summary>
        /// Fires to report a disconnected client.
        /// </summary>
        [Description("Fires to report a disconnected client.")]
        public event OnDisconnectHandler OnDisconnect;
        public delegate void OnDisconnectHandler(object sender, SAMLIdPServerDisconnectEventArgs e);

        /// <summary>
        /// Only the connection id is passed, so the handler has no session id here.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireDisconnect(long connectionID) {
            if (OnDisconnect != null) {
                SAMLIdPServerDisconnectEventArgs e = new SAMLIdPServerDisconnectEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                try {
                    OnDisconnect(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Disconnect event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
            }
        }

        /// <summary>
        /// Information about errors during data delivery.
        /// </summary>
        [Description("Information about errors during data delivery.")]
        public event OnErrorHandler OnError;
        public delegate void OnErrorHandler(object sender, SAMLIdPServerErrorEventArgs e);

        /// <summary>
        /// Raises OnError with the full field set: connection, session, code, fatal and remote
        /// flags, and description. The error args built in the other Fire methods' catch blocks
        /// carry only code and description.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(long connectionID, String sessionID, int errorCode, bool fatal, bool remote, String description) {
            if (OnError != null) {
                SAMLIdPServerErrorEventArgs e = new SAMLIdPServerErrorEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._ErrorCode = errorCode;
                e._Fatal = fatal;
                e._Remote = remote;
                e._Description = description;
                try {
                    OnError(this, e);
                }
                catch (Exception ex) {
                    // A throwing OnError handler is not routed back to OnError, which would
                    // re-enter the very handler that just failed. The wrapped error is recorded
                    // only on the host.
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                    this.obj.SetError(err);
                }
            }
        }

        /// <summary>
        /// Handles remote or external signing initiated by the server protocol.
        /// </summary>
        [Description("Handles remote or external signing initiated by the server protocol.")]
        public event OnExternalSignHandler OnExternalSign;
        public delegate void OnExternalSignHandler(object sender, SAMLIdPServerExternalSignEventArgs e);

        /// <summary>
        /// signedData is the result channel: it seeds e.SignedData and receives whatever the
        /// handler leaves there. A handler that stores the signature in e.SignedData returns it in
        /// signedData[0]; one that never sets it returns the seed value unchanged. operationId,
        /// hashAlgorithm, pars and data are inputs.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireExternalSign(long connectionID, String operationId, String hashAlgorithm, String pars, String data, String[] signedData) {
            if (OnExternalSign != null) {
                SAMLIdPServerExternalSignEventArgs e = new SAMLIdPServerExternalSignEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._OperationId = operationId;
                e._HashAlgorithm = hashAlgorithm;
                e._Pars = pars;
                e._Data = data;
                e._SignedData = signedData[0];
                try {
                    OnExternalSign(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                // Written back even after a handler exception, so a caller that needs a fresh
                // value has to check the error it receives by other means as well.
                signedData[0] = e._SignedData;
            }
        }

        /// <summary>
        /// This event is fired when a new logout request has been prepared.
        /// </summary>
        [Description("This event is fired when a new logout request has been prepared.")]
        public event OnLogoutRequestPreparedHandler OnLogoutRequestPrepared;
        public delegate void OnLogoutRequestPreparedHandler(object sender, SAMLIdPServerLogoutRequestPreparedEventArgs e);

        /// <summary>
        /// relayState is the one value the handler can replace; the ids, name id, name format and
        /// session index are inputs only. Example: relayState {"r1"} in, e.RelayState = "r2" in the
        /// handler, relayState[0] is "r2" afterwards.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireLogoutRequestPrepared(long connectionID, String sessionID, String requestID, String SP, String nameID, String nameIDFormat, String sessionIndex, String[] relayState) {
            if (OnLogoutRequestPrepared != null) {
                SAMLIdPServerLogoutRequestPreparedEventArgs e = new SAMLIdPServerLogoutRequestPreparedEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._RequestID = requestID;
                e._SP = SP;
                e._NameID = nameID;
                e._NameIDFormat = nameIDFormat;
                e._SessionIndex = sessionIndex;
                e._RelayState = relayState[0];
                try {
                    OnLogoutRequestPrepared(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the LogoutRequestPrepared event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                // Copied back after the handler has finished or failed; with no subscriber the
                // caller's relay state is kept as is.
                relayState[0] = e._RelayState;
            }
        }

        /// <summary>
        /// The component uses this event to notify the application about an incoming SAML Logout Request message.
        /// </summary>
        [Description("The component uses this event to notify the application about an incoming SAML Logout Request message.")]
        public event OnLogoutRequestReceivedHandler OnLogoutRequestReceived;
        public delegate void OnLogoutRequestReceivedHandler(object sender, SAMLIdPServerLogoutRequestReceivedEventArgs e);

        /// <summary>
        /// Reports an incoming logout request with its encryption and signature flags and subject
        /// details. action is the single value written back.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireLogoutRequestReceived(long connectionID, String sessionID, String requestID, String SP, bool isEncrypted, bool isSigned, String nameID, String nameIDFormat, String sessionIndex, int[] action) {
            if (OnLogoutRequestReceived != null) {
                SAMLIdPServerLogoutRequestReceivedEventArgs e = new SAMLIdPServerLogoutRequestReceivedEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._RequestID = requestID;
                e._SP = SP;
                e._IsEncrypted = isEncrypted;
                e._IsSigned = isSigned;
                e._NameID = nameID;
                e._NameIDFormat = nameIDFormat;
                e._SessionIndex = sessionIndex;
                e._Action = action[0];
                try {
                    OnLogoutRequestReceived(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the LogoutRequestReceived event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                action[0] = e._Action;
            }
        }

        /// <summary>
        /// The component uses this event to notify the application about the Logout Response message being ready to be sent.
        /// </summary>
        [Description("The component uses this event to notify the application about the Logout Response message being ready to be sent.")]
        public event OnLogoutResponsePreparedHandler OnLogoutResponsePrepared;
        public delegate void OnLogoutResponsePreparedHandler(object sender, SAMLIdPServerLogoutResponsePreparedEventArgs e);

        /// <summary>
        /// Notification that a logout response is ready. body and the subject values are inputs
        /// only, so the handler cannot alter the response through this call.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireLogoutResponsePrepared(long connectionID, String sessionID, String requestID, String SP, String body, String nameID, String nameIDFormat, String sessionIndex) {
            if (OnLogoutResponsePrepared != null) {
                SAMLIdPServerLogoutResponsePreparedEventArgs e = new SAMLIdPServerLogoutResponsePreparedEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._RequestID = requestID;
                e._SP = SP;
                e._Body = body;
                e._NameID = nameID;
                e._NameIDFormat = nameIDFormat;
                e._SessionIndex = sessionIndex;
                try {
                    OnLogoutResponsePrepared(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the LogoutResponsePrepared event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
            }
        }

        /// <summary>
        /// The component uses this event to notify the application about an incoming SAML LogoutResponse message.
        /// </summary>
        [Description("The component uses this event to notify the application about an incoming SAML LogoutResponse message.")]
        public event OnLogoutResponseReceivedHandler OnLogoutResponseReceived;
        public delegate void OnLogoutResponseReceivedHandler(object sender, SAMLIdPServerLogoutResponseReceivedEventArgs e);

        /// <summary>
        /// relayState is a plain input string here, unlike in FireLogoutRequestPrepared where it is
        /// in/out. Only action returns.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireLogoutResponseReceived(long connectionID, String sessionID, String requestID, String SP, bool isEncrypted, bool isSigned, String nameID, String nameIDFormat, String sessionIndex, String relayState, int[] action) {
            if (OnLogoutResponseReceived != null) {
                SAMLIdPServerLogoutResponseReceivedEventArgs e = new SAMLIdPServerLogoutResponseReceivedEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._RequestID = requestID;
                e._SP = SP;
                e._IsEncrypted = isEncrypted;
                e._IsSigned = isSigned;
                e._NameID = nameID;
                e._NameIDFormat = nameIDFormat;
                e._SessionIndex = sessionIndex;
                e._RelayState = relayState;
                e._Action = action[0];
                try {
                    OnLogoutResponseReceived(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the LogoutResponseReceived event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                action[0] = e._Action;
            }
        }

        /// <summary>
        /// This event reports a new assertion initiated by the IdP server.
        /// </summary>
        [Description("This event reports a new assertion initiated by the IdP server.")]
        public event OnNewAssertionHandler OnNewAssertion;
        public delegate void OnNewAssertionHandler(object sender, SAMLIdPServerNewAssertionEventArgs e);

        /// <summary>
        /// The widest exchange in the class. reason and the ids are inputs; ten arrays (auth
        /// instant and context, name id and its format, session index, attributes, validity bounds,
        /// and the sign and encrypt flags) are seeded into the args and written back. Example: sign
        /// {true} and encrypt {false} in; a handler that sets e.Encrypt = true returns sign[0] true
        /// and encrypt[0] true.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNewAssertion(long connectionID, String sessionID, String requestID, String SP, int reason, String[] authInstant, String[] authContext, String[] nameID, String[] nameIDFormat, String[] sessionIndex, String[] attributes, String[] validFrom, String[] validTo, bool[] sign, bool[] encrypt) {
            if (OnNewAssertion != null) {
                SAMLIdPServerNewAssertionEventArgs e = new SAMLIdPServerNewAssertionEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._RequestID = requestID;
                e._SP = SP;
                e._Reason = reason;
                // All ten arrays are read before the handler runs, so a null or empty one throws
                // here and the handler is never called.
                e._AuthInstant = authInstant[0];
                e._AuthContext = authContext[0];
                e._NameID = nameID[0];
                e._NameIDFormat = nameIDFormat[0];
                e._SessionIndex = sessionIndex[0];
                e._Attributes = attributes[0];
                e._ValidFrom = validFrom[0];
                e._ValidTo = validTo[0];
                e._Sign = sign[0];
                e._Encrypt = encrypt[0];
                try {
                    OnNewAssertion(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the NewAssertion event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                // The write-back follows the seeding order. Each value the handler did not change
                // returns as it came in.
                authInstant[0] = e._AuthInstant;
                authContext[0] = e._AuthContext;
                nameID[0] = e._NameID;
                nameIDFormat[0] = e._NameIDFormat;
                sessionIndex[0] = e._SessionIndex;
                attributes[0] = e._Attributes;
                validFrom[0] = e._ValidFrom;
                validTo[0] = e._ValidTo;
                sign[0] = e._Sign;
                encrypt[0] = e._Encrypt;
            }
        }

        /// <summary>
        /// This event notifies the application about an underlying control flow event.
        /// </summary>
        [Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;
        public delegate void OnNotificationHandler(object sender, SAMLIdPServerNotificationEventArgs e);

        /// <summary>
        /// Carries only an event id and a parameter string, with no connection or session id;
        /// nothing flows back.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(String eventID, String eventParam) {
            if (OnNotification != null) {
                SAMLIdPServerNotificationEventArgs e = new SAMLIdPServerNotificationEventArgs();
                e.Charset = this.obj.GetName();
                e._EventID = eventID;
                e._EventParam = eventParam;
                try {
                    OnNotification(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
            }
        }

        /// <summary>
        /// This event notifies the application of the completion of request or response processing.
        /// </summary>
        [Description("This event notifies the application of the completion of request or response processing.")]
        public event OnProcessingCompletedHandler OnProcessingCompleted;
        public delegate void OnProcessingCompletedHandler(object sender, SAMLIdPServerProcessingCompletedEventArgs e);

        /// <summary>
        /// Input-only report of a finished request or response. The tag, result code, response text
        /// and redirect flag are for the handler to read; no value comes back.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireProcessingCompleted(long connectionID, String sessionID, String tag, int processingResult, String response, bool redirect) {
            if (OnProcessingCompleted != null) {
                SAMLIdPServerProcessingCompletedEventArgs e = new SAMLIdPServerProcessingCompletedEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._Tag = tag;
                e._ProcessingResult = processingResult;
                e._Response = response;
                e._Redirect = redirect;
                try {
                    OnProcessingCompleted(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ProcessingCompleted event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
            }
        }

        /// <summary>
        /// Requests content identified by an artifact from the application.
        /// </summary>
        [Description("Requests content identified by an artifact from the application.")]
        public event OnReadArtifactHandler OnReadArtifact;
        public delegate void OnReadArtifactHandler(object sender, SAMLIdPServerReadArtifactEventArgs e);

        /// <summary>
        /// value and skip are both in/out: the handler either supplies the artifact content in
        /// e.Value or sets e.Skip. Both are copied back whatever the handler did, so a handler that
        /// does neither returns the caller's seed values.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireReadArtifact(long connectionID, String sessionID, String requestID, String SP, String artifact, String[] value, bool[] skip) {
            if (OnReadArtifact != null) {
                SAMLIdPServerReadArtifactEventArgs e = new SAMLIdPServerReadArtifactEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._RequestID = requestID;
                e._SP = SP;
                e._Artifact = artifact;
                e._Value = value[0];
                e._Skip = skip[0];
                try {
                    OnReadArtifact(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ReadArtifact event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                // Both values return even when the handler threw, so the caller gets what the
                // handler set before the failure.
                value[0] = e._Value;
                skip[0] = e._Skip;
            }
        }

        /// <summary>
        /// Requests an attribute from the application.
        /// </summary>
        [Description("Requests an attribute from the application.")]
        public event OnReadAttributeHandler OnReadAttribute;
        public delegate void OnReadAttributeHandler(object sender, SAMLIdPServerReadAttributeEventArgs e);

        /// <summary>
        /// Name, name format, friendly name, value and skip all return, so a handler can rename the
        /// attribute as well as supply its value. Example: attrName {"a"} in; a handler that sets
        /// e.AttrName = "b" and e.Value = "1" leaves attrName[0] "b" and value[0] "1". nameID and
        /// nameIDFormat are inputs.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireReadAttribute(long connectionID, String sessionID, String requestID, String SP, String nameID, String nameIDFormat, String[] attrName, String[] attrNameFormat, String[] attrFriendlyName, String[] value, bool[] skip) {
            if (OnReadAttribute != null) {
                SAMLIdPServerReadAttributeEventArgs e = new SAMLIdPServerReadAttributeEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._RequestID = requestID;
                e._SP = SP;
                e._NameID = nameID;
                e._NameIDFormat = nameIDFormat;
                e._AttrName = attrName[0];
                e._AttrNameFormat = attrNameFormat[0];
                e._AttrFriendlyName = attrFriendlyName[0];
                e._Value = value[0];
                e._Skip = skip[0];
                try {
                    OnReadAttribute(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ReadAttribute event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                // Five write-backs in seeding order. A handler that only sets Skip returns the
                // other four exactly as they came in.
                attrName[0] = e._AttrName;
                attrNameFormat[0] = e._AttrNameFormat;
                attrFriendlyName[0] = e._AttrFriendlyName;
                value[0] = e._Value;
                skip[0] = e._Skip;
            }
        }

        /// <summary>
        /// Tells the application that it can close the opened resource.
        /// </summary>
        [Description("Tells the application that it can close the opened resource.")]
        public event OnResourceCloseHandler OnResourceClose;
        public delegate void OnResourceCloseHandler(object sender, SAMLIdPServerResourceCloseEventArgs e);

        /// <summary>
        /// Input-only: the connection, the session and the handle string to be closed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireResourceClose(long connectionID, String sessionID, String handle) {
            if (OnResourceClose != null) {
                SAMLIdPServerResourceCloseEventArgs e = new SAMLIdPServerResourceCloseEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._Handle = handle;
                try {
                    OnResourceClose(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ResourceClose event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
            }
        }

        /// <summary>
        /// Requests the application to open the requested resource.
        /// </summary>
        [Description("Requests the application to open the requested resource.")]
        public event OnResourceOpenHandler OnResourceOpen;
        public delegate void OnResourceOpenHandler(object sender, SAMLIdPServerResourceOpenEventArgs e);

        /// <summary>
        /// operationStatus and handle are both in/out, so the handler can return a status and a
        /// handle string of its own. URL and httpMethod are inputs.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireResourceOpen(long connectionID, String sessionID, String URL, String httpMethod, int[] operationStatus, String[] handle) {
            if (OnResourceOpen != null) {
                SAMLIdPServerResourceOpenEventArgs e = new SAMLIdPServerResourceOpenEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._URL = URL;
                e._HttpMethod = httpMethod;
                e._OperationStatus = operationStatus[0];
                e._Handle = handle[0];
                try {
                    OnResourceOpen(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ResourceOpen event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                // The handle the handler assigned is copied back here; with no subscriber the
                // caller keeps its seed handle.
                operationStatus[0] = e._OperationStatus;
                handle[0] = e._Handle;
            }
        }

        /// <summary>
        /// Requests the application to read from an opened resource.
        /// </summary>
        [Description("Requests the application to read from an opened resource.")]
        public event OnResourceReadHandler OnResourceRead;
        public delegate void OnResourceReadHandler(object sender, SAMLIdPServerResourceReadEventArgs e);

        /// <summary>
        /// size is an input; only operationStatus returns, and no data buffer travels through this
        /// call. The public GetClientBuffer and SetClientBuffer take the same connection id and
        /// handle pair.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireResourceRead(long connectionID, String sessionID, String handle, int size, int[] operationStatus) {
            if (OnResourceRead != null) {
                SAMLIdPServerResourceReadEventArgs e = new SAMLIdPServerResourceReadEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._Handle = handle;
                e._Size = size;
                e._OperationStatus = operationStatus[0];
                try {
                    OnResourceRead(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ResourceRead event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                operationStatus[0] = e._OperationStatus;
            }
        }

        /// <summary>
        /// Notifies the application that a server resource is requested.
        /// </summary>
        [Description("Notifies the application that a server resource is requested.")]
        public event OnResourceRequestHandler OnResourceRequest;
        public delegate void OnResourceRequestHandler(object sender, SAMLIdPServerResourceRequestEventArgs e);

        /// <summary>
        /// Four in/out values: the protected and special flags, allowWriting and action. URL and
        /// httpMethod are inputs. Example: resProtected {false} in, e.ResProtected = true in the
        /// handler, resProtected[0] true afterwards.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireResourceRequest(long connectionID, String sessionID, String URL, String httpMethod, bool[] resProtected, bool[] resSpecial, bool[] allowWriting, int[] action) {
            if (OnResourceRequest != null) {
                SAMLIdPServerResourceRequestEventArgs e = new SAMLIdPServerResourceRequestEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._URL = URL;
                e._HttpMethod = httpMethod;
                e._ResProtected = resProtected[0];
                e._ResSpecial = resSpecial[0];
                e._AllowWriting = allowWriting[0];
                e._Action = action[0];
                try {
                    OnResourceRequest(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ResourceRequest event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                // All four are copied back unconditionally, including those the handler left
                // alone.
                resProtected[0] = e._ResProtected;
                resSpecial[0] = e._ResSpecial;
                allowWriting[0] = e._AllowWriting;
                action[0] = e._Action;
            }
        }

        /// <summary>
        /// Requests the application to write to an opened resource.
        /// </summary>
        [Description("Requests the application to write to an opened resource.")]
        public event OnResourceWriteHandler OnResourceWrite;
        public delegate void OnResourceWriteHandler(object sender, SAMLIdPServerResourceWriteEventArgs e);

        /// <summary>
        /// Only operationStatus returns. The handle identifies the resource, and no data buffer is
        /// passed in this call.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireResourceWrite(long connectionID, String sessionID, String handle, int[] operationStatus) {
            if (OnResourceWrite != null) {
                SAMLIdPServerResourceWriteEventArgs e = new SAMLIdPServerResourceWriteEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._Handle = handle;
                e._OperationStatus = operationStatus[0];
                try {
                    OnResourceWrite(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ResourceWrite event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                operationStatus[0] = e._OperationStatus;
            }
        }

        /// <summary>
        /// This event is fired when a SAML message has been prepared and is ready to be dispatched.
        /// </summary>
        [Description("This event is fired when a SAML message has been prepared and is ready to be dispatched.")]
        public event OnSAMLMessagePreparedHandler OnSAMLMessagePrepared;
        public delegate void OnSAMLMessagePreparedHandler(object sender, SAMLIdPServerSAMLMessagePreparedEventArgs e);

        /// <summary>
        /// messageBody and success are in/out, so a handler can replace the prepared message text
        /// or change success. The id, destination, timestamps, request body and message type are
        /// inputs.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSAMLMessagePrepared(long connectionID, String sessionID, String messageID, String destination, String issueInstant, String inResponseTo, String requestBody, String messageType, String[] messageBody, bool[] success) {
            if (OnSAMLMessagePrepared != null) {
                SAMLIdPServerSAMLMessagePreparedEventArgs e = new SAMLIdPServerSAMLMessagePreparedEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._MessageID = messageID;
                e._Destination = destination;
                e._IssueInstant = issueInstant;
                e._InResponseTo = inResponseTo;
                e._RequestBody = requestBody;
                e._MessageType = messageType;
                e._MessageBody = messageBody[0];
                e._Success = success[0];
                try {
                    OnSAMLMessagePrepared(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SAMLMessagePrepared event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                // The message body the caller sees after the call is whatever the handler left in
                // e.MessageBody, or the seed value when there is no subscriber.
                messageBody[0] = e._MessageBody;
                success[0] = e._Success;
            }
        }

        /// <summary>
        /// The server fires this event for every SAML message it receives.
        /// </summary>
        [Description("The server fires this event for every SAML message it receives.")]
        public event OnSAMLMessageReceivedHandler OnSAMLMessageReceived;
        public delegate void OnSAMLMessageReceivedHandler(object sender, SAMLIdPServerSAMLMessageReceivedEventArgs e);

        /// <summary>
        /// messageBody is input-only here, unlike in FireSAMLMessagePrepared. isSigned is
        /// informational, and action is the only value returned.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSAMLMessageReceived(long connectionID, String sessionID, String messageID, String issuer, String issueInstant, String inResponseTo, String requestBody, String messageType, String messageBody, bool isSigned, int[] action) {
            if (OnSAMLMessageReceived != null) {
                SAMLIdPServerSAMLMessageReceivedEventArgs e = new SAMLIdPServerSAMLMessageReceivedEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._MessageID = messageID;
                e._Issuer = issuer;
                e._IssueInstant = issueInstant;
                e._InResponseTo = inResponseTo;
                e._RequestBody = requestBody;
                e._MessageType = messageType;
                e._MessageBody = messageBody;
                e._IsSigned = isSigned;
                e._Action = action[0];
                try {
                    OnSAMLMessageReceived(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SAMLMessageReceived event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                action[0] = e._Action;
            }
        }

        /// <summary>
        /// This event is fired when a new session has been established.
        /// </summary>
        [Description("This event is fired when a new session has been established.")]
        public event OnSessionCreatedHandler OnSessionCreated;
        public delegate void OnSessionCreatedHandler(object sender, SAMLIdPServerSessionCreatedEventArgs e);

        /// <summary>
        /// Input-only notification carrying the connection id and the new session id.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSessionCreated(long connectionID, String sessionID) {
            if (OnSessionCreated != null) {
                SAMLIdPServerSessionCreatedEventArgs e = new SAMLIdPServerSessionCreatedEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                try {
                    OnSessionCreated(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SessionCreated event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
            }
        }

        /// <summary>
        /// This event is fired when the IdP server has closed a session.
        /// </summary>
        [Description("This event is fired when the IdP server has closed a session.")]
        public event OnSessionDestroyedHandler OnSessionDestroyed;
        public delegate void OnSessionDestroyedHandler(object sender, SAMLIdPServerSessionDestroyedEventArgs e);

        /// <summary>
        /// Input-only notification of a closed session; the handler cannot keep the session through
        /// this call.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSessionDestroyed(long connectionID, String sessionID) {
            if (OnSessionDestroyed != null) {
                SAMLIdPServerSessionDestroyedEventArgs e = new SAMLIdPServerSessionDestroyedEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                try {
                    OnSessionDestroyed(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SessionDestroyed event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
            }
        }

        /// <summary>
        /// Notifies the application about SAML session events.
        /// </summary>
        [Description("Notifies the application about SAML session events.")]
        public event OnSessionEventHandler OnSessionEvent;
        public delegate void OnSessionEventHandler(object sender, SAMLIdPServerSessionEventEventArgs e);

        /// <summary>
        /// Passes a free-form event text along with the connection and session ids; nothing flows
        /// back.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSessionEvent(long connectionID, String sessionID, String eventText) {
            if (OnSessionEvent != null) {
                SAMLIdPServerSessionEventEventArgs e = new SAMLIdPServerSessionEventEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._EventText = eventText;
                try {
                    OnSessionEvent(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SessionEvent event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
            }
        }

        /// <summary>
        /// This event is fired in OfflineMode to request the session ID for the current flow.
        /// </summary>
        [Description("This event is fired in OfflineMode to request the session ID for the current flow.")]
        public event OnSessionInfoNeededHandler OnSessionInfoNeeded;
        public delegate void OnSessionInfoNeededHandler(object sender, SAMLIdPServerSessionInfoNeededEventArgs e);

        /// <summary>
        /// sessionID is in/out: the handler supplies the session id through e.SessionID. If the
        /// handler leaves it alone, the seed value comes back unchanged.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSessionInfoNeeded(long connectionID, String[] sessionID) {
            if (OnSessionInfoNeeded != null) {
                SAMLIdPServerSessionInfoNeededEventArgs e = new SAMLIdPServerSessionInfoNeededEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID[0];
                try {
                    OnSessionInfoNeeded(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SessionInfoNeeded event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                // Copied back after the handler and any error reporting, so a handler that throws
                // before assigning returns the seed.
                sessionID[0] = e._SessionID;
            }
        }

        /// <summary>
        /// This event fires to retrieve session state information from the application.
        /// </summary>
        [Description("This event fires to retrieve session state information from the application.")]
        public event OnSessionStateRetrieveHandler OnSessionStateRetrieve;
        public delegate void OnSessionStateRetrieveHandler(object sender, SAMLIdPServerSessionStateRetrieveEventArgs e);

        /// <summary>
        /// sessionID is input only; sessionState is in/out and carries the state the handler
        /// returns. With no subscriber, sessionState[0] keeps its seed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSessionStateRetrieve(long connectionID, String sessionID, String[] sessionState) {
            if (OnSessionStateRetrieve != null) {
                SAMLIdPServerSessionStateRetrieveEventArgs e = new SAMLIdPServerSessionStateRetrieveEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._SessionState = sessionState[0];
                try {
                    OnSessionStateRetrieve(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SessionStateRetrieve event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                sessionState[0] = e._SessionState;
            }
        }

        /// <summary>
        /// This event passes a session state object to the application for safekeeping.
        /// </summary>
        [Description("This event passes a session state object to the application for safekeeping.")]
        public event OnSessionStateSaveHandler OnSessionStateSave;
        public delegate void OnSessionStateSaveHandler(object sender, SAMLIdPServerSessionStateSaveEventArgs e);

        /// <summary>
        /// sessionState is a plain string, so nothing the handler does changes it for the caller.
        /// Keeping it somewhere is up to the handler.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSessionStateSave(long connectionID, String sessionID, String sessionState) {
            if (OnSessionStateSave != null) {
                SAMLIdPServerSessionStateSaveEventArgs e = new SAMLIdPServerSessionStateSaveEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._SessionState = sessionState;
                try {
                    OnSessionStateSave(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SessionStateSave event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
            }
        }

        /// <summary>
        /// Notifies the application about the start of signature validation.
        /// </summary>
        [Description("Notifies the application about the start of signature validation.")]
        public event OnSignatureFoundHandler OnSignatureFound;
        public delegate void OnSignatureFoundHandler(object sender, SAMLIdPServerSignatureFoundEventArgs e);

        /// <summary>
        /// Reports a signature before validation. The signer identity, target, issuer RDN, serial
        /// number, key id, algorithms and certFound are inputs; validate is the one value written
        /// back.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSignatureFound(long connectionID, String sessionID, int scope, String signer, String targetID, String targetType, String issuerRDN, byte[] serialNumber, byte[] subjectKeyID, String sigMethod, String digestMethod, bool certFound, bool[] validate) {
            if (OnSignatureFound != null) {
                SAMLIdPServerSignatureFoundEventArgs e = new SAMLIdPServerSignatureFoundEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._Scope = scope;
                e._Signer = signer;
                e._TargetID = targetID;
                e._TargetType = targetType;
                e._IssuerRDN = issuerRDN;
                e._SerialNumber = serialNumber;
                e._SubjectKeyID = subjectKeyID;
                e._SigMethod = sigMethod;
                e._DigestMethod = digestMethod;
                e._CertFound = certFound;
                // validate is seeded from the caller, so without a subscriber the caller's own
                // default decides whether validation goes ahead.
                e._Validate = validate[0];
                try {
                    OnSignatureFound(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SignatureFound event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                validate[0] = e._Validate;
            }
        }

        /// <summary>
        /// Reports the signature validation result.
        /// </summary>
        [Description("Reports the signature validation result.")]
        public event OnSignatureValidatedHandler OnSignatureValidated;
        public delegate void OnSignatureValidatedHandler(object sender, SAMLIdPServerSignatureValidatedEventArgs e);

        /// <summary>
        /// validationResult is in/out, so a handler can replace the reported result, and the caller
        /// sees the replaced value in validationResult[0].
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSignatureValidated(long connectionID, String sessionID, int scope, String signer, String targetID, String targetType, String issuerRDN, byte[] serialNumber, byte[] subjectKeyID, String sigMethod, String digestMethod, int[] validationResult) {
            if (OnSignatureValidated != null) {
                SAMLIdPServerSignatureValidatedEventArgs e = new SAMLIdPServerSignatureValidatedEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._Scope = scope;
                e._Signer = signer;
                e._TargetID = targetID;
                e._TargetType = targetType;
                e._IssuerRDN = issuerRDN;
                e._SerialNumber = serialNumber;
                e._SubjectKeyID = subjectKeyID;
                e._SigMethod = sigMethod;
                e._DigestMethod = digestMethod;
                e._ValidationResult = validationResult[0];
                try {
                    OnSignatureValidated(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SignatureValidated event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                validationResult[0] = e._ValidationResult;
            }
        }

        /// <summary>
        /// The server fires this event upon preparing the sign-on page.
        /// </summary>
        [Description("The server fires this event upon preparing the sign-on page.")]
        public event OnSignOnPagePreparedHandler OnSignOnPagePrepared;
        public delegate void OnSignOnPagePreparedHandler(object sender, SAMLIdPServerSignOnPagePreparedEventArgs e);

        /// <summary>
        /// pageData and redirect are in/out, letting the handler replace the page content or change
        /// the redirect flag before the caller uses them. request is input only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSignOnPagePrepared(long connectionID, String sessionID, String requestID, String SP, String request, String[] pageData, bool[] redirect) {
            if (OnSignOnPagePrepared != null) {
                SAMLIdPServerSignOnPagePreparedEventArgs e = new SAMLIdPServerSignOnPagePreparedEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._RequestID = requestID;
                e._SP = SP;
                e._Request = request;
                e._PageData = pageData[0];
                e._Redirect = redirect[0];
                try {
                    OnSignOnPagePrepared(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SignOnPagePrepared event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                pageData[0] = e._PageData;
                redirect[0] = e._Redirect;
            }
        }

        /// <summary>
        /// Notifies the application about the received response to the sign-on page.
        /// </summary>
        [Description("Notifies the application about the received response to the sign-on page.")]
        public event OnSignOnResponseReceivedHandler OnSignOnResponseReceived;
        public delegate void OnSignOnResponseReceivedHandler(object sender, SAMLIdPServerSignOnResponseReceivedEventArgs e);

        /// <summary>
        /// responseData and action both return, so a handler can rewrite the received sign-on
        /// response as well as choose the action.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSignOnResponseReceived(long connectionID, String sessionID, String requestID, String[] responseData, int[] action) {
            if (OnSignOnResponseReceived != null) {
                SAMLIdPServerSignOnResponseReceivedEventArgs e = new SAMLIdPServerSignOnResponseReceivedEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._RequestID = requestID;
                e._ResponseData = responseData[0];
                e._Action = action[0];
                try {
                    OnSignOnResponseReceived(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SignOnResponseReceived event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                responseData[0] = e._ResponseData;
                action[0] = e._Action;
            }
        }

        /// <summary>
        /// Completion event for StartAsync, raised on the worker thread after the host's
        /// StartServer returns or fails.
        /// </summary>
        public event OnStartCompletedHandler StartCompleted;
        public delegate void OnStartCompletedHandler(object sender, SAMLIdPServerAsyncCompletedEventArgs e);

        /// <summary>
        /// Completion event for StopAsync; without a subscriber, a StopServer failure faults the
        /// returned Task instead.
        /// </summary>
        public event OnStopCompletedHandler StopCompleted;
        public delegate void OnStopCompletedHandler(object sender, SAMLIdPServerAsyncCompletedEventArgs e);

        /// <summary>
        /// Fires when a client certificate needs to be validated.
        /// </summary>
        [Description("Fires when a client certificate needs to be validated.")]
        public event OnTLSCertValidateHandler OnTLSCertValidate;
        public delegate void OnTLSCertValidateHandler(object sender, SAMLIdPServerTLSCertValidateEventArgs e);

        /// <summary>
        /// accept is in/out. With no subscriber the array keeps its seed, so the caller's default
        /// decides whether the client certificate is accepted.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSCertValidate(long connectionID, bool[] accept) {
            if (OnTLSCertValidate != null) {
                SAMLIdPServerTLSCertValidateEventArgs e = new SAMLIdPServerTLSCertValidateEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._Accept = accept[0];
                try {
                    OnTLSCertValidate(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                accept[0] = e._Accept;
            }
        }

        /// <summary>
        /// Reports the setup of a TLS session.
        /// </summary>
        [Description("Reports the setup of a TLS session.")]
        public event OnTLSEstablishedHandler OnTLSEstablished;
        public delegate void OnTLSEstablishedHandler(object sender, SAMLIdPServerTLSEstablishedEventArgs e);

        /// <summary>
        /// Input-only notification carrying just the connection id.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSEstablished(long connectionID) {
            if (OnTLSEstablished != null) {
                SAMLIdPServerTLSEstablishedEventArgs e = new SAMLIdPServerTLSEstablishedEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                try {
                    OnTLSEstablished(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
            }
        }

        /// <summary>
        /// Fires when a newly established client connection initiates a TLS handshake.
        /// </summary>
        [Description("Fires when a newly established client connection initiates a TLS handshake.")]
        public event OnTLSHandshakeHandler OnTLSHandshake;
        public delegate void OnTLSHandshakeHandler(object sender, SAMLIdPServerTLSHandshakeEventArgs e);

        /// <summary>
        /// serverName is an input; abort is in/out. Example: abort {false} in, e.Abort = true in
        /// the handler, abort[0] true afterwards.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSHandshake(long connectionID, String serverName, bool[] abort) {
            if (OnTLSHandshake != null) {
                SAMLIdPServerTLSHandshakeEventArgs e = new SAMLIdPServerTLSHandshakeEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._ServerName = serverName;
                e._Abort = abort[0];
                try {
                    OnTLSHandshake(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                abort[0] = e._Abort;
            }
        }

        /// <summary>
        /// Requests a pre-shared key for TLS-PSK.
        /// </summary>
        [Description("Requests a pre-shared key for TLS-PSK.")]
        public event OnTLSPSKHandler OnTLSPSK;
        public delegate void OnTLSPSKHandler(object sender, SAMLIdPServerTLSPSKEventArgs e);

        /// <summary>
        /// identity is an input; PSK and ciphersuite are in/out, so the handler supplies the key
        /// and may pick the cipher suite. Both are copied back even if the handler threw.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSPSK(long connectionID, String identity, String[] PSK, String[] ciphersuite) {
            if (OnTLSPSK != null) {
                SAMLIdPServerTLSPSKEventArgs e = new SAMLIdPServerTLSPSKEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._Identity = identity;
                e._PSK = PSK[0];
                e._Ciphersuite = ciphersuite[0];
                try {
                    OnTLSPSK(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                PSK[0] = e._PSK;
                ciphersuite[0] = e._Ciphersuite;
            }
        }

        /// <summary>
        /// Reports closure of a TLS session.
        /// </summary>
        [Description("Reports closure of a TLS session.")]
        public event OnTLSShutdownHandler OnTLSShutdown;
        public delegate void OnTLSShutdownHandler(object sender, SAMLIdPServerTLSShutdownEventArgs e);

        /// <summary>
        /// Input-only notification carrying just the connection id.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSShutdown(long connectionID) {
            if (OnTLSShutdown != null) {
                SAMLIdPServerTLSShutdownEventArgs e = new SAMLIdPServerTLSShutdownEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                try {
                    OnTLSShutdown(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
            }
        }

        /// <summary>
        /// Notifies the application about the success of user authentication flow.
        /// </summary>
        [Description("Notifies the application about the success of user authentication flow.")]
        public event OnUserAuthCompletedHandler OnUserAuthCompleted;
        public delegate void OnUserAuthCompletedHandler(object sender, SAMLIdPServerUserAuthCompletedEventArgs e);

        /// <summary>
        /// auth and username are inputs; name id, its format, session index and assertionTTL are
        /// in/out. Example: assertionTTL {x} in; a handler that sets e.AssertionTTL = y returns
        /// assertionTTL[0] = y.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireUserAuthCompleted(long connectionID, String sessionID, String SP, String auth, String username, String[] nameID, String[] nameIDFormat, String[] sessionIndex, int[] assertionTTL) {
            if (OnUserAuthCompleted != null) {
                SAMLIdPServerUserAuthCompletedEventArgs e = new SAMLIdPServerUserAuthCompletedEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._SP = SP;
                e._Auth = auth;
                e._Username = username;
                e._NameID = nameID[0];
                e._NameIDFormat = nameIDFormat[0];
                e._SessionIndex = sessionIndex[0];
                e._AssertionTTL = assertionTTL[0];
                try {
                    OnUserAuthCompleted(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the UserAuthCompleted event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                // Four write-backs in seeding order; untouched values return unchanged.
                nameID[0] = e._NameID;
                nameIDFormat[0] = e._NameIDFormat;
                sessionIndex[0] = e._SessionIndex;
                assertionTTL[0] = e._AssertionTTL;
            }
        }

        /// <summary>
        /// Notifies the application about failure of user authentication flow.
        /// </summary>
        [Description("Notifies the application about failure of user authentication flow.")]
        public event OnUserAuthFailedHandler OnUserAuthFailed;
        public delegate void OnUserAuthFailedHandler(object sender, SAMLIdPServerUserAuthFailedEventArgs e);

        /// <summary>
        /// canRetry is an input describing the situation; tryAgain is the handler's answer and the
        /// only value written back.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireUserAuthFailed(long connectionID, String sessionID, String SP, String auth, String username, bool canRetry, bool[] tryAgain) {
            if (OnUserAuthFailed != null) {
                SAMLIdPServerUserAuthFailedEventArgs e = new SAMLIdPServerUserAuthFailedEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._SP = SP;
                e._Auth = auth;
                e._Username = username;
                e._CanRetry = canRetry;
                e._TryAgain = tryAgain[0];
                try {
                    OnUserAuthFailed(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the UserAuthFailed event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                tryAgain[0] = e._TryAgain;
            }
        }

        /// <summary>
        /// Notifies the application about the start of user authentication flow.
        /// </summary>
        [Description("Notifies the application about the start of user authentication flow.")]
        public event OnUserAuthStartHandler OnUserAuthStart;
        public delegate void OnUserAuthStartHandler(object sender, SAMLIdPServerUserAuthStartEventArgs e);

        /// <summary>
        /// supportedAuths is an input string; selectedAuth and action are in/out, so the handler
        /// picks the method and the next step.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireUserAuthStart(long connectionID, String sessionID, String SP, String supportedAuths, String[] selectedAuth, int[] action) {
            if (OnUserAuthStart != null) {
                SAMLIdPServerUserAuthStartEventArgs e = new SAMLIdPServerUserAuthStartEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._SP = SP;
                e._SupportedAuths = supportedAuths;
                e._SelectedAuth = selectedAuth[0];
                e._Action = action[0];
                try {
                    OnUserAuthStart(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the UserAuthStart event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                selectedAuth[0] = e._SelectedAuth;
                action[0] = e._Action;
            }
        }

        /// <summary>
        /// Passes user credentials to the application for verification.
        /// </summary>
        [Description("Passes user credentials to the application for verification.")]
        public event OnUserAuthVerifyCredentialsHandler OnUserAuthVerifyCredentials;
        public delegate void OnUserAuthVerifyCredentialsHandler(object sender, SAMLIdPServerUserAuthVerifyCredentialsEventArgs e);

        /// <summary>
        /// The claimed username, password and body are inputs. accept and username return, so the
        /// handler decides acceptance and may substitute the final username.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireUserAuthVerifyCredentials(long connectionID, String sessionID, String SP, String claimedUsername, String claimedPassword, String claimedBody, bool[] accept, String[] username) {
            if (OnUserAuthVerifyCredentials != null) {
                SAMLIdPServerUserAuthVerifyCredentialsEventArgs e = new SAMLIdPServerUserAuthVerifyCredentialsEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._SP = SP;
                e._ClaimedUsername = claimedUsername;
                e._ClaimedPassword = claimedPassword;
                e._ClaimedBody = claimedBody;
                e._Accept = accept[0];
                e._Username = username[0];
                try {
                    OnUserAuthVerifyCredentials(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the UserAuthVerifyCredentials event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                // Both values are copied back even when the handler threw, so acceptance set
                // before a failure still reaches the caller.
                accept[0] = e._Accept;
                username[0] = e._Username;
            }
        }

        /// <summary>
        /// Notifies the application about the completion of user logout flow.
        /// </summary>
        [Description("Notifies the application about the completion of user logout flow.")]
        public event OnUserLogoutCompletedHandler OnUserLogoutCompleted;
        public delegate void OnUserLogoutCompletedHandler(object sender, SAMLIdPServerUserLogoutCompletedEventArgs e);

        /// <summary>
        /// Input-only report of a finished logout; partial is passed to the handler as is.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireUserLogoutCompleted(long connectionID, String sessionID, String SP, String username, String nameID, String sessionIndex, bool partial) {
            if (OnUserLogoutCompleted != null) {
                SAMLIdPServerUserLogoutCompletedEventArgs e = new SAMLIdPServerUserLogoutCompletedEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._SP = SP;
                e._Username = username;
                e._NameID = nameID;
                e._SessionIndex = sessionIndex;
                e._Partial = partial;
                try {
                    OnUserLogoutCompleted(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the UserLogoutCompleted event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
            }
        }

        /// <summary>
        /// Notifies the application about the start of user logout flow.
        /// </summary>
        [Description("Notifies the application about the start of user logout flow.")]
        public event OnUserLogoutStartHandler OnUserLogoutStart;
        public delegate void OnUserLogoutStartHandler(object sender, SAMLIdPServerUserLogoutStartEventArgs e);

        /// <summary>
        /// secondary is an input flag; action is the only value the handler can return.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireUserLogoutStart(long connectionID, String sessionID, String SP, String username, String nameID, String sessionIndex, bool secondary, int[] action) {
            if (OnUserLogoutStart != null) {
                SAMLIdPServerUserLogoutStartEventArgs e = new SAMLIdPServerUserLogoutStartEventArgs();
                e.Charset = this.obj.GetName();
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._SP = SP;
                e._Username = username;
                e._NameID = nameID;
                e._SessionIndex = sessionIndex;
                e._Secondary = secondary;
                e._Action = action[0];
                try {
                    OnUserLogoutStart(this, e);
                }
                catch (Exception ex) {
                    SecureBlackboxErrorBase err = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the UserLogoutStart event handler: " + ex.Message);
                    if (OnError != null) {
                        SAMLIdPServerErrorEventArgs e1 = new SAMLIdPServerErrorEventArgs();
                        e1._ErrorCode = err.GetErrorCode();
                        e1._Description = err.GetDescription();
                        OnError(this, e1);
                    }
                    this.obj.SetError(err);
                }
                action[0] = e._Action;
            }
        }

        /// <summary>
        /// The synchronization object.
        /// </summary>
        [Browsable(false)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SyncRoot {
            // Both accessors go straight to the host's context object and, unlike the other
            // properties, do not catch or rethrow host errors.
            get { return obj.GetContext(); }
            set { obj.SetContext(value); }
        }

        /// <summary>
        /// Contains a private key to sign the redirect binding requests.
        /// </summary>
        [Category("SAMLIdPServer")]
        [Browsable(false)]
        [Description("Contains a private key to sign the redirect binding requests.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CryptoKey BindingKey {
            // Backed by the host's GetSigningKey. Each read wraps the result in a new CryptoKey,
            // so two reads return different wrapper objects; a null from the host yields null.
            get {
                try {
                    CryptoKey2 item = obj.GetSigningKey();
                    return (item != null) ? new CryptoKey(item) : null;
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }

            set {
                try {
                    // Passing null clears the key on the host; otherwise the wrapper's Unwrap
                    // result is stored.
                    obj.SetSigningKey((value != null) ? value.Unwrap() : null);
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }
        }

        /// <summary>
        /// Designer hook found by naming convention: true only when a key is set. It reads the
        /// property, so a host error surfaces here as SecureBlackboxSAMLIdPServerException.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeBindingKey() { return (BindingKey != null); }

        /// <summary>
        /// The certificate used to encrypt the assertions.
        /// </summary>
        [Description("The certificate used to encrypt the assertions.")]
        [Category("SAMLIdPServer")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Certificate EncryptionCertificate {
            // Each read wraps the host's CertificateEntry in a new Certificate; null passes
            // through as null.
            get {
                try {
                    CertificateEntry item = obj.GetEncryptionCertificate();
                    return (item != null) ? new Certificate(item) : null;
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }

            set {
                try {
                    // Null clears the encryption certificate; otherwise the unwrapped entry goes
                    // to the host.
                    obj.SetEncryptionCertificate((value != null) ? value.Unwrap() : null);
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }
        }

        /// <summary>
        /// The designer persists this certificate only when the host reports one.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeEncryptionCertificate() { return (EncryptionCertificate != null); }

        /// <summary>
        /// Provides access to external signing and DC parameters.
        /// </summary>
        [Description("Provides access to external signing and DC parameters.")]
        [Category("SAMLIdPServer")]
        [Browsable(true)]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ExternalCrypto ExternalCrypto {
            // Get-only; a new ExternalCrypto wrapper is built on each read from the host's
            // GetRuntimeState.
            get {
                try {
                    ExternalCryptoSettings item = obj.GetRuntimeState();
                    return (item != null) ? new ExternalCrypto(item) : null;
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }
        }

        /// <summary>
        /// Always false, so the designer has nothing of its own to persist for this property,
        /// despite its Content serialization attribute.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeExternalCrypto() { return false; }

        /// <summary>
        /// Populates a list of services supported by the IdP.
        /// </summary>
        [Category("SAMLIdPServer")]
        [Browsable(false)]
        [Description("Populates a list of services supported by the IdP.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public SAMLServiceInfoList IdPServices {
            // Get-only list wrapper built with true as its second argument, while the settable
            // lists pass false. Errors here are rethrown as the general SecureBlackboxException,
            // not the component-specific type.
            get {
                try {
                    SamlServiceInfoCollection item = obj.GetIdpServices();
                    return (item != null) ? new SAMLServiceInfoList(item, true, 0) : null;
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Populates a list of SAML IdP entity settings.
        /// </summary>
        [Category("SAMLIdPServer")]
        [Browsable(false)]
        [Description("Populates a list of SAML IdP entity settings.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        public SAMLEntity IdPSettings {
            // Read-only entity wrapper built from the host's GetLocalEntity on each read.
            get {
                try {
                    SamlEntityData item = obj.GetLocalEntity();
                    return (item != null) ? new SAMLEntity(item) : null;
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }
        }

        /// <summary>
        /// Always false: IdPSettings is never written by the designer.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeIdPSettings() { return false; }

        /// <summary>
        /// Additional certificates for chain validation.
        /// </summary>
        [Description("Additional certificates for chain validation.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("SAMLIdPServer")]
        public CertificateList KnownCertificates {
            // Wraps the host's certificate list with false as second argument, the same as the
            // other lists that have setters.
            get {
                try {
                    CertificateList2 item = obj.GetCertificatesLink();
                    return (item != null) ? new CertificateList(item, false, 0) : null;
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxException(ex);
                }
            }

            set {
                try {
                    // The cast requires the underlying object to be a CertificateList2. Anything
                    // else throws InvalidCastException, which the SecureBlackboxErrorBase catch
                    // does not handle.
                    obj.SetCertificatesLink((value != null) ? (CertificateList2)value.GetUnderlyingObject() : null);
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Public keys for low-level signature validation.
        /// </summary>
        [Description("Public keys for low-level signature validation.")]
        [Category("SAMLIdPServer")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CryptoKeyList KnownKeys {
            // Settable key list built from GetKeysLink; null from the host gives null.
            get {
                try {
                    CryptoKeyCollection item = obj.GetKeysLink();
                    return (item != null) ? new CryptoKeyList(item, false, 0) : null;
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxException(ex);
                }
            }

            set {
                try {
                    // Null clears the link; a non-null list must wrap a CryptoKeyCollection or the
                    // cast throws InvalidCastException.
                    obj.SetKeysLink((value != null) ? (CryptoKeyCollection)value.GetUnderlyingObject() : null);
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Specifies the metadata signing certificate.
        /// </summary>
        [Category("SAMLIdPServer")]
        [Browsable(false)]
        [Description("Specifies the metadata signing certificate.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Certificate MetaSigningCertificate {
            // Each read builds a new Certificate around the host's metadata signing entry.
            get {
                try {
                    CertificateEntry item = obj.GetMetaSigningCertificate();
                    return (item != null) ? new Certificate(item) : null;
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }

            set {
                try {
                    // Null clears the metadata signing certificate on the host.
                    obj.SetMetaSigningCertificate((value != null) ? value.Unwrap() : null);
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }
        }

        /// <summary>
        /// Persisted by the designer only when a metadata signing certificate is present.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeMetaSigningCertificate() { return (MetaSigningCertificate != null); }

        /// <summary>
        /// Populates the pinned client details.
        /// </summary>
        [Description("Populates the pinned client details.")]
        [Browsable(false)]
        [Category("SAMLIdPServer")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        public TLSConnectionInfo PinnedClient {
            // Read from the host's GetCurrentConnection. PinClient is the method that loads
            // connection info into the host, via LoadConnectionInfo.
            get {
                try {
                    ConnectionInfoCore item = obj.GetCurrentConnection();
                    return (item != null) ? new TLSConnectionInfo(item) : null;
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }
        }

        /// <summary>
        /// Always false: runtime connection details are never persisted.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializePinnedClient() { return false; }

        /// <summary>
        /// Contains the certificate chain of the pinned client.
        /// </summary>
        [Category("SAMLIdPServer")]
        [Browsable(false)]
        [Description("Contains the certificate chain of the pinned client.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public CertificateList PinnedClientChain {
            // Get-only chain built with true as second argument; errors become
            // SecureBlackboxException.
            get {
                try {
                    CertificateList2 item = obj.GetConnectionCertificates();
                    return (item != null) ? new CertificateList(item, true, 0) : null;
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Provides access to the SAML security properties.
        /// </summary>
        [Category("SAMLIdPServer")]
        [Browsable(false)]
        [Description("Provides access to the SAML security properties.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        public SAMLSecuritySettings Security {
            // Backed by the host's GetArtifacts and wrapped as SAMLSecuritySettings on each read.
            get {
                try {
                    SettingsData item = obj.GetArtifacts();
                    return (item != null) ? new SAMLSecuritySettings(item) : null;
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }
        }

        /// <summary>
        /// Always false, so the designer never writes Security.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSecurity() { return false; }

        /// <summary>
        /// Contains the certificate chain of the message sender.
        /// </summary>
        [Description("Contains the certificate chain of the message sender.")]
        [Category("SAMLIdPServer")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public CertificateList SenderChain {
            // Backed by the host's GetTrustedStore. There is no setter, and the list is built with
            // true like the other get-only lists.
            get {
                try {
                    CertificateList2 item = obj.GetTrustedStore();
                    return (item != null) ? new CertificateList(item, true, 0) : null;
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// The certificate to be used by the IdP's for signing.
        /// </summary>
        [Description("The certificate to be used by the IdP's for signing.")]
        [Category("SAMLIdPServer")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Certificate SigningCertificate {
            // Each read wraps the host's signing certificate in a new Certificate; null passes
            // through.
            get {
                try {
                    CertificateEntry item = obj.GetSigningCertificate();
                    return (item != null) ? new Certificate(item) : null;
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }

            set {
                try {
                    // Null clears the signing certificate; otherwise the unwrapped entry is
                    // stored.
                    obj.SetSigningCertificate((value != null) ? value.Unwrap() : null);
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }
        }

        /// <summary>
        /// Designer persistence only when a signing certificate is set; the read may throw the
        /// component exception.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSigningCertificate() { return (SigningCertificate != null); }

        /// <summary>
        /// The signing certificate chain.
        /// </summary>
        [Description("The signing certificate chain.")]
        [Category("SAMLIdPServer")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CertificateList SigningChain {
            // Settable chain built from GetSigningCertificates with false as second argument.
            get {
                try {
                    CertificateList2 item = obj.GetSigningCertificates();
                    return (item != null) ? new CertificateList(item, false, 0) : null;
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxException(ex);
                }
            }

            set {
                try {
                    // A non-null value must wrap a CertificateList2, or the cast fails before the
                    // host is called.
                    obj.SetSigningCertificates((value != null) ? (CertificateList2)value.GetUnderlyingObject() : null);
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Populates a list of services supported by the SP.
        /// </summary>
        [Category("SAMLIdPServer")]
        [Browsable(false)]
        [Description("Populates a list of services supported by the SP.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public SAMLServiceInfoList SPServices {
            // Get-only list of SP services from GetSpServices; errors become
            // SecureBlackboxException.
            get {
                try {
                    SamlServiceInfoCollection item = obj.GetSpServices();
                    return (item != null) ? new SAMLServiceInfoList(item, true, 0) : null;
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Populates a list of SAML SP entity settings.
        /// </summary>
        [Category("SAMLIdPServer")]
        [Browsable(false)]
        [Description("Populates a list of SAML SP entity settings.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public SAMLEntityList SPSettings {
            // Entity list from GetServiceProviders, built with false as second argument even
            // though this property has no setter.
            get {
                try {
                    EntityCollection item = obj.GetServiceProviders();
                    return (item != null) ? new SAMLEntityList(item, false, 0) : null;
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// The server's TLS certificates.
        /// </summary>
        [Category("SAMLIdPServer")]
        [Browsable(false)]
        [Description("The server's TLS certificates.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CertificateList TLSServerChain {
            // Settable TLS server chain from GetServerCertificates.
            get {
                try {
                    CertificateList2 item = obj.GetServerCertificates();
                    return (item != null) ? new CertificateList(item, false, 0) : null;
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxException(ex);
                }
            }

            set {
                try {
                    // Null clears the server certificates; a non-null value must wrap a
                    // CertificateList2.
                    obj.SetServerCertificates((value != null) ? (CertificateList2)value.GetUnderlyingObject() : null);
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Manages TLS layer settings.
        /// </summary>
        [Description("Manages TLS layer settings.")]
        [Category("SAMLIdPServer")]
        [Browsable(true)]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TLSSettings TLSSettings {
            // Get-only; a new TLSSettings wrapper is built on each read from the host's
            // GetServerOptions.
            get {
                try {
                    TlsSettingsData item = obj.GetServerOptions();
                    return (item != null) ? new TLSSettings(item) : null;
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }
        }

        /// <summary>
        /// Always false, so TLS settings are not persisted by the designer.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeTLSSettings() { return false; }

        /// <summary>
        /// Manages network connection settings.
        /// </summary>
        [Description("Manages network connection settings.")]
        [Category("SAMLIdPServer")]
        [Browsable(true)]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public SocketSettings SocketSettings {
            // Get-only; wraps the host's GetNetworkOptions result.
            get {
                try {
                    SocketSettingsStore item = obj.GetNetworkOptions();
                    return (item != null) ? new SocketSettings(item) : null;
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }
        }

        /// <summary>
        /// Always false, so socket settings are not persisted by the designer.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSocketSettings() { return false; }

        /// <summary>
        /// A collection of known users.
        /// </summary>
        [Category("SAMLIdPServer")]
        [Browsable(false)]
        [Description("A collection of known users.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public UserAccountList Users {
            // Settable user list from GetAuthSources.
            get {
                try {
                    UserCollection item = obj.GetAuthSources();
                    return (item != null) ? new UserAccountList(item, false, 0) : null;
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxException(ex);
                }
            }

            set {
                try {
                    // A non-null value must wrap a UserCollection; null clears the host's user
                    // source.
                    obj.SetAuthSources((value != null) ? (UserCollection)value.GetUnderlyingObject() : null);
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Tells whether the server is active and ready to process requests.
        /// </summary>
        [Description("Tells whether the server is active and ready to process requests.")]
        [Browsable(false)]
        [Category("SAMLIdPServer")]
        [DefaultValue(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        public bool Active {
            // Asks the host on every read. DefaultValue(false) holds because the constructor never
            // starts the server.
            get {
                try {
                    return obj.IsServerActive();
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }
        }

        /// <summary>
        /// Specifies if IdP-initiated Single Sign-On (SSO) is allowed.
        /// </summary>
        [Category("SAMLIdPServer")]
        [Browsable(true)]
        [DefaultValue(false)]
        [Description("Specifies if IdP-initiated Single Sign-On (SSO) is allowed.")]
        public bool AllowIDPSSO {
            // Backed by GetAllowIdPSso; the constructor seeds it to false.
            get {
                try {
                    return obj.GetAllowIdPSso();
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }

            set {
                try {
                    // Passed to the host unchanged; a rejected value surfaces as
                    // SecureBlackboxSAMLIdPServerException.
                    obj.SetAllowIdPSso(value);
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }
        }

        /// <summary>
        /// Base directory on the server.
        /// </summary>
        [Description("Base directory on the server.")]
        [DefaultValue("")]
        [Category("SAMLIdPServer")]
        [Browsable(true)]
        public string BaseDir {
            // Backed by the host's GetBasePath; starts as an empty string.
            get {
                try {
                    return obj.GetBasePath();
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }

            set {
                try {
                    // Forwarded to the host unchanged; any check on the path is left to the host.
                    obj.SetBasePath(value);
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }
        }

        /// <summary>
        /// Reserved.
        /// </summary>
        [Browsable(true)]
        [Category("SAMLIdPServer")]
        [DefaultValue(false)]
        [Description("Reserved.")]
        public bool FIPSMode {
            // Backed by the host's GetDirty and SetDirty; the constructor seeds it to false,
            // matching DefaultValue(false).
            get {
                try {
                    return obj.GetDirty();
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }

            set {
                try {
                    obj.SetDirty(value);
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }
        }

        /// <summary>
        /// Specifies the handshake timeout in milliseconds.
        /// </summary>
        [Description("Specifies the handshake timeout in milliseconds.")]
        [Browsable(true)]
        [DefaultValue(20000)]
        [Category("SAMLIdPServer")]
        public int HandshakeTimeout {
            // Milliseconds: the default 20000 is 20 seconds. There is no range check here, so zero
            // or negative values reach the host unchanged.
            get {
                try {
                    return obj.GetHandshakeTimeout();
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }

            set {
                try {
                    // No range check in the setter; the host decides what to do with out-of-range
                    // values.
                    obj.SetHandshakeTimeout(value);
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }
        }

        /// <summary>
        /// Specifies the host address of the IdP server.
        /// </summary>
        [Category("SAMLIdPServer")]
        [Browsable(true)]
        [DefaultValue("")]
        [Description("Specifies the host address of the IdP server.")]
        public string Host {
            // Host address, empty by default.
            get {
                try {
                    return obj.GetHost();
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }

            set {
                try {
                    // Forwarded without validation.
                    obj.SetHost(value);
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }
        }

        /// <summary>
        /// Specifies the relative URL of the IdP-initiated SSO page.
        /// </summary>
        [Browsable(true)]
        [Category("SAMLIdPServer")]
        [Description("Specifies the relative URL of the IdP-initiated SSO page.")]
        [DefaultValue("/idpsso")]
        public string IdPSSOPage {
            // Relative page path, /idpsso by default.
            get {
                try {
                    return obj.GetIdPSsoPage();
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }

            set {
                try {
                    // Forwarded unchanged; any leading-slash convention is left to the host.
                    obj.SetIdPSsoPage(value);
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }
        }

        /// <summary>
        /// The content of the IdP-initiated SSO page.
        /// </summary>
        [Description("The content of the IdP-initiated SSO page.")]
        [DefaultValue("")]
        [Browsable(true)]
        [Category("SAMLIdPServer")]
        public string IdPSSOPageTemplate {
            // Page content, empty by default, backed by GetIdPSsoPageContent.
            get {
                try {
                    return obj.GetIdPSsoPageContent();
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }

            set {
                try {
                    // Forwarded unchanged to the host.
                    obj.SetIdPSsoPageContent(value);
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }
        }

        /// <summary>
        /// The maximum number of login attempts.
        /// </summary>
        [Description("The maximum number of login attempts.")]
        [Category("SAMLIdPServer")]
        [Browsable(true)]
        [DefaultValue(3)]
        public int LoginAttemptsLimit {
            // Default 3, matching DefaultValue(3).
            get {
                try {
                    return obj.GetLoginAttemptsLimit();
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }

            set {
                try {
                    // Passed to the host unchecked, so zero or negative values reach it as given.
                    obj.SetLoginAttemptsLimit(value);
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }
        }

        /// <summary>
        /// The IdP's metadata location.
        /// </summary>
        [Browsable(true)]
        [DefaultValue("/idp/metadata")]
        [Description("The IdP's metadata location.")]
        [Category("SAMLIdPServer")]
        public string MetadataURL {
            // Relative metadata path, /idp/metadata by default.
            get {
                try {
                    return obj.GetMetadataUrl();
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }

            set {
                try {
                    // Forwarded unchanged.
                    obj.SetMetadataUrl(value);
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }
        }

        /// <summary>
        /// Enables the Offline mode.
        /// </summary>
        [Description("Enables the Offline mode.")]
        [Category("SAMLIdPServer")]
        [Browsable(true)]
        [DefaultValue(true)]
        public bool OfflineMode {
            // Backed by the host's GetDeferredStart; true by default, set in the constructor.
            get {
                try {
                    return obj.GetDeferredStart();
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }

            set {
                try {
                    // Forwarded to SetDeferredStart.
                    obj.SetDeferredStart(value);
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }
        }

        /// <summary>
        /// The listening port number.
        /// </summary>
        [Description("The listening port number.")]
        [Category("SAMLIdPServer")]
        [Browsable(true)]
        [DefaultValue(80)]
        public int Port {
            // Default 80, matching DefaultValue(80).
            get {
                try {
                    return obj.GetPort();
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }

            set {
                try {
                    // No range check here; values outside 0 to 65535 reach the host as given.
                    obj.SetPort(value);
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }
        }

        /// <summary>
        /// Defines the default authentication template (login page).
        /// </summary>
        [Description("Defines the default authentication template (login page).")]
        [DefaultValue("")]
        [Category("SAMLIdPServer")]
        [Browsable(true)]
        public string SignOnPageTemplate {
            // Backed by the host's GetAuthFormTemplate; empty by default.
            get {
                try {
                    return obj.GetAuthFormTemplate();
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }

            set {
                try {
                    // Forwarded unchanged.
                    obj.SetAuthFormTemplate(value);
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }
        }   

        /// <summary>
        /// Specifies the base URL of this IdP server.
        /// </summary>
        [Browsable(true)]
        [Description("Specifies the base URL of this IdP server.")]
        [Category("SAMLIdPServer")]
        [DefaultValue("")]
        public string URL {
            // Base URL, empty by default.
            get {
                try {
                    return obj.GetUrl();
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }

            set {
                try {
                    // Forwarded without validation.
                    obj.SetUrl(value);
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxSAMLIdPServerException(ex);
                }
            }
        }

        /// <summary>
        /// Synchronous form: registers the key if still needed, then forwards all five values to
        /// the host, rethrowing host errors as SecureBlackboxSAMLIdPServerException.
        /// </summary>
        public void AddIdPService(int service, int bindingType, String location, int priority, int index) {
            // Lazy registration, repeated at the top of every operation method. The first call
            // made with rtk_pass false registers rtk, which is still null if no key was ever
            // given, then sets the flag so later calls skip this.
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                obj.AddIdpService(service, bindingType, location, priority, index);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Runs AddIdpService on a thread-pool task and reports the outcome through
        /// AddIdPServiceCompleted when it has a subscriber, or through the Task otherwise.
        /// </summary>
        public Task AddIdPServiceAsync(int service, int bindingType, String location, int priority, int index) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            // Any Async method still running makes this throw InvalidOperationException naming
            // that method. The check runs before the task is created, so the caller gets a
            // synchronous throw rather than a faulted Task.
            if (!string.IsNullOrEmpty(asyncMethodName))
            {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }

            // The busy mark is set before the task starts; the task's finally block clears it.
            asyncMethodName = "AddIdPServiceAsync";

            // StartNew runs the work on a thread-pool thread, so the Completed handler also runs
            // there and not on the caller's thread.
            return System.Threading.Tasks.Task.Factory.StartNew(() => {
                SecureBlackboxErrorBase ex = null;

                // Only SecureBlackboxErrorBase is caught and turned into event arguments; with no
                // AddIdPServiceCompleted handler it is rethrown and faults the returned Task. Any
                // other exception escapes into the returned Task, after the finally block has run.
                try {
                    obj.AddIdpService(service, bindingType, location, priority, index);
                    // A return inside try still runs finally, which is where success is reported.
                    return;
                } catch (SecureBlackboxErrorBase _ex) {
                    ex = _ex;
                    // With a subscriber, the error is kept for the event and not rethrown, and the
                    // Task then completes normally.
                    if (AddIdPServiceCompleted == null) throw new SecureBlackboxSAMLIdPServerException(_ex);
                }
                finally {
                    // Cleared before the Completed event runs, so a handler may start another
                    // Async call from inside the event.
                    asyncMethodName = "";
                    if (AddIdPServiceCompleted != null) {
                        SAMLIdPServerAsyncCompletedEventArgs e = new SAMLIdPServerAsyncCompletedEventArgs();
                        // On success ex is null and the args keep their default error fields, so
                        // handlers tell success from failure by those fields.
                        if(ex != null)
                        {
                            e._ErrorCode = ex.GetErrorCode();
                            e._Description = ex.GetDescription();
                        }

                        AddIdPServiceCompleted(this, e);
                    }
                }
            });
        }

        /// <summary>
        /// Registers an SP by entity id and SSO link through the host's RegisterServiceProvider.
        /// </summary>
        public void AddSP(String entityID, String idPSSOLink) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                obj.RegisterServiceProvider(entityID, idPSSOLink);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Same busy-slot and completion pattern as AddIdPServiceAsync, around
        /// RegisterServiceProvider.
        /// </summary>
        public Task AddSPAsync(String entityID, String idPSSOLink) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            // Also refuses while an unrelated Async method such as StartAsync is still running.
            if (!string.IsNullOrEmpty(asyncMethodName))
            {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }

            asyncMethodName = "AddSPAsync";

            return System.Threading.Tasks.Task.Factory.StartNew(() => {
                SecureBlackboxErrorBase ex = null;

                try {
                    obj.RegisterServiceProvider(entityID, idPSSOLink);
                    return;
                } catch (SecureBlackboxErrorBase _ex) {
                    ex = _ex;
                    // Rethrown only when AddSPCompleted has no subscriber; a subscriber receives
                    // code and description instead.
                    if (AddSPCompleted == null) throw new SecureBlackboxSAMLIdPServerException(_ex);
                }
                finally {
                    // Reset in finally, so the slot frees up whether the host call succeeded or
                    // threw.
                    asyncMethodName = "";
                    if (AddSPCompleted != null) {
                        SAMLIdPServerAsyncCompletedEventArgs e = new SAMLIdPServerAsyncCompletedEventArgs();
                        if(ex != null)
                        {
                            e._ErrorCode = ex.GetErrorCode();
                            e._Description = ex.GetDescription();
                        }

                        AddSPCompleted(this, e);
                    }
                }
            });
        }

        /// <summary>
        /// Adds an endpoint for the SP named by entityID. The service, binding, location, priority
        /// and index are passed to the host as given.
        /// </summary>
        public void AddSPService(int service, int bindingType, String location, int priority, int index, String entityID) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                obj.AddServiceProviderEndpoint(service, bindingType, location, priority, index, entityID);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Async form of AddSPService with the shared busy slot.
        /// </summary>
        public Task AddSPServiceAsync(int service, int bindingType, String location, int priority, int index, String entityID) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            // Throws with the name of whichever Async call still holds the slot.
            if (!string.IsNullOrEmpty(asyncMethodName))
            {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }

            asyncMethodName = "AddSPServiceAsync";

            return System.Threading.Tasks.Task.Factory.StartNew(() => {
                SecureBlackboxErrorBase ex = null;

                try {
                    obj.AddServiceProviderEndpoint(service, bindingType, location, priority, index, entityID);
                    return;
                } catch (SecureBlackboxErrorBase _ex) {
                    ex = _ex;
                    // With no subscriber the wrapped error faults the Task; the finally block
                    // still runs first.
                    if (AddSPServiceCompleted == null) throw new SecureBlackboxSAMLIdPServerException(_ex);
                }
                finally {
                    // Freed before AddSPServiceCompleted is raised.
                    asyncMethodName = "";
                    if (AddSPServiceCompleted != null) {
                        SAMLIdPServerAsyncCompletedEventArgs e = new SAMLIdPServerAsyncCompletedEventArgs();
                        if(ex != null)
                        {
                            e._ErrorCode = ex.GetErrorCode();
                            e._Description = ex.GetDescription();
                        }

                        AddSPServiceCompleted(this, e);
                    }
                }
            });
        }

        /// <summary>
        /// Calls the host's OnSaving and rethrows its errors as the component exception.
        /// </summary>
        public void Cleanup() {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                obj.OnSaving();
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Async form of Cleanup. Completion and failure go to CleanupCompleted when it has a
        /// subscriber, or to the Task otherwise.
        /// </summary>
        public Task CleanupAsync() {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            // Shares the single busy slot with every other Async method.
            if (!string.IsNullOrEmpty(asyncMethodName))
            {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }

            asyncMethodName = "CleanupAsync";

            return System.Threading.Tasks.Task.Factory.StartNew(() => {
                SecureBlackboxErrorBase ex = null;

                try {
                    obj.OnSaving();
                    return;
                } catch (SecureBlackboxErrorBase _ex) {
                    ex = _ex;
                    // Without a subscriber the OnSaving failure faults the returned Task.
                    if (CleanupCompleted == null) throw new SecureBlackboxSAMLIdPServerException(_ex);
                }
                finally {
                    // Cleared before the event, whatever the outcome.
                    asyncMethodName = "";
                    if (CleanupCompleted != null) {
                        SAMLIdPServerAsyncCompletedEventArgs e = new SAMLIdPServerAsyncCompletedEventArgs();
                        if(ex != null)
                        {
                            e._ErrorCode = ex.GetErrorCode();
                            e._Description = ex.GetDescription();
                        }

                        CleanupCompleted(this, e);
                    }
                }
            });
        }

        /// <summary>
        /// Forwards connection id, session id, SP service index, relay state and tag to the host's
        /// HandlePlaceholder4 and returns its int unchanged.
        /// </summary>
        public int CompleteAuth(long connectionID, String sessionID, int SPServiceIndex, String relayState, String tag) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                return obj.HandlePlaceholder4(connectionID, sessionID, SPServiceIndex, relayState, tag);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Performs advanced configuration tasks.
        /// </summary>
        /// <param name="configurationString">The configuration command.</param>
        public string Config(String configurationString) {
            // Registration runs even for the NodeID query below, which never touches the host.
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            // Exact, case-sensitive match. Only "NodeID" is answered from NodeInfo without the
            // host; any other string, such as "nodeid", goes to HandleConfig.
            if (configurationString == "NodeID")
            {
              return NodeInfo.NodeIdentity.GetNodeId();
            }

            try {
                return obj.HandleConfig(configurationString);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Passes the action id and parameter string to the host and returns its string result
        /// unchanged.
        /// </summary>
        public string DoAction(String actionID, String actionParams) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                return obj.DoAction(actionID, actionParams);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Forwards the connection id and the forced flag to the host's DisconnectClient.
        /// </summary>
        public void DropClient(long connectionId, bool forced) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                obj.DisconnectClient(connectionId, forced);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Passes idP and index to the host's GetMetadataText and returns the text. ImportSettings
        /// is the reverse direction.
        /// </summary>
        public String ExportSettings(bool idP, int index) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                return obj.GetMetadataText(idP, index);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Returns the bytes the host's ReadResourceDataByName finds for this connection and
        /// handle.
        /// </summary>
        public byte[] GetClientBuffer(long connectionID, String handle) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                return obj.ReadResourceDataByName(connectionID, handle);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Backed by the host's GetContactDetail; the name is passed unchanged.
        /// </summary>
        public String GetProviderProperty(String name) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                return obj.GetContactDetail(name);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Returns request bytes for the connection, filtered by requestFilter in the host's
        /// ReadResourceData.
        /// </summary>
        public byte[] GetRequestBytes(long connectionID, String requestFilter) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                return obj.ReadResourceData(connectionID, requestFilter);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Looks up one header of the connection's request by name.
        /// </summary>
        public String GetRequestHeader(long connectionId, String headerName) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                return obj.GetRequestHeader(connectionId, headerName);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Reads back a response header for the connection, the counterpart of SetResponseHeader.
        /// </summary>
        public String GetResponseHeader(long connectionId, String headerName) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                return obj.GetResponseHeader(connectionId, headerName);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Reads a named property of a session; SetSessionProperty writes the same pair.
        /// </summary>
        public String GetSessionProperty(String sessionID, String name) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                return obj.GetSessionProperty(sessionID, name);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Loads metadata text into the host; idP is passed through to LoadMetadataFromText.
        /// </summary>
        public void ImportSettings(String metadata, bool idP) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                obj.LoadMetadataFromText(metadata, idP);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Forwards to HandlePlaceholder3 and returns its int result; the artifact and tag are
        /// passed unchanged.
        /// </summary>
        public int InitiateArtifactResolve(long connectionID, String sessionID, int SPServiceIndex, String artifact, String tag) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                return obj.HandlePlaceholder3(connectionID, sessionID, SPServiceIndex, artifact, tag);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Forwards to HandlePlaceholder1 with connection, session, SP service index and tag.
        /// </summary>
        public int InitiateAuth(long connectionID, String sessionID, int SPServiceIndex, String tag) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                return obj.HandlePlaceholder1(connectionID, sessionID, SPServiceIndex, tag);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Forwards to HandlePlaceholder2; same parameters as InitiateAuth, result returned as is.
        /// </summary>
        public int InitiateLogout(long connectionID, String sessionID, int SPServiceIndex, String tag) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                return obj.HandlePlaceholder2(connectionID, sessionID, SPServiceIndex, tag);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Returns the host's text listing of clients.
        /// </summary>
        public String ListClients() {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                return obj.ListClientsText();
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Loads the connection's info into the host; PinnedClient and PinnedClientChain read from
        /// the host afterwards.
        /// </summary>
        public void PinClient(long connectionId) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                obj.LoadConnectionInfo(connectionId);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Forwards the request text and tag to HandlePlaceholder5 and returns its int.
        /// </summary>
        public int ProcessArtifact(long connectionID, String sessionID, String request, String tag) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                return obj.HandlePlaceholder5(connectionID, sessionID, request, tag);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Forwards to HandlePlaceholder6 with the same four arguments as ProcessArtifact.
        /// </summary>
        public int ProcessArtifactResolveRequest(long connectionID, String sessionID, String request, String tag) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                return obj.HandlePlaceholder6(connectionID, sessionID, request, tag);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Forwards to HandlePlaceholder7 and returns its int.
        /// </summary>
        public int ProcessAttributeQuery(long connectionID, String sessionID, String request, String tag) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                return obj.HandlePlaceholder7(connectionID, sessionID, request, tag);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Byte-in, byte-out call for a connection; returns the host's response bytes unchanged.
        /// </summary>
        public byte[] ProcessGenericRequest(long connectionID, byte[] request) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                return obj.ProcessGenericRequest(connectionID, request);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Backed by the host's ProcessSignOutRequest.
        /// </summary>
        public int ProcessLogoutRequest(long connectionID, String sessionID, String request, String tag) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                return obj.ProcessSignOutRequest(connectionID, sessionID, request, tag);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Backed by the host's ProcessSignOnRequest; its int result is returned unchanged.
        /// </summary>
        public int ProcessSignOnRequest(long connectionID, String sessionID, String request, String tag) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                return obj.ProcessSignOnRequest(connectionID, sessionID, request, tag);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Backed by the host's ProcessLoginForm; the response text is passed as given.
        /// </summary>
        public int ProcessSignOnResponse(long connectionID, String sessionID, String response, String tag) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                return obj.ProcessLoginForm(connectionID, sessionID, response, tag);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Removes the SP at the given index. The bounds check is left to the host, and its error
        /// surfaces as the component exception.
        /// </summary>
        public void RemoveSP(int index) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                obj.RemoveServiceProvider(index);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Calls the host's Reset and rethrows its errors as the component exception.
        /// </summary>
        public void Reset() {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                obj.Reset();
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Writes bytes for a connection and handle through WriteResourceData, the reverse of
        /// GetClientBuffer.
        /// </summary>
        public void SetClientBuffer(long connectionID, String handle, byte[] value) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                obj.WriteResourceData(connectionID, handle, value);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Counterpart of GetProviderProperty, through the host's SetContactDetail.
        /// </summary>
        public void SetProviderProperty(String name, String value) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                obj.SetContactDetail(name, value);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Sets a response header for the connection; GetResponseHeader reads it back.
        /// </summary>
        public void SetResponseHeader(long connectionId, String headerName, String value) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                obj.SetResponseHeader(connectionId, headerName, value);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Writes a named session property; GetSessionProperty reads the same pair.
        /// </summary>
        public void SetSessionProperty(String sessionID, String name, String value) {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                obj.SetSessionProperty(sessionID, name, value);
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Synchronous start through the host's StartServer; Active reflects the result.
        /// </summary>
        public void Start() {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                obj.StartServer();
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Async start. Because of the shared busy slot, StopAsync cannot begin until this task's
        /// finally block has run.
        /// </summary>
        public Task StartAsync() {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            // Also throws while any other Async method is still running.
            if (!string.IsNullOrEmpty(asyncMethodName))
            {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }

            asyncMethodName = "StartAsync";

            return System.Threading.Tasks.Task.Factory.StartNew(() => {
                SecureBlackboxErrorBase ex = null;

                try {
                    obj.StartServer();
                    return;
                } catch (SecureBlackboxErrorBase _ex) {
                    ex = _ex;
                    // With no StartCompleted subscriber, a start failure faults the returned Task.
                    if (StartCompleted == null) throw new SecureBlackboxSAMLIdPServerException(_ex);
                }
                finally {
                    // The slot is freed before StartCompleted is raised.
                    asyncMethodName = "";
                    if (StartCompleted != null) {
                        SAMLIdPServerAsyncCompletedEventArgs e = new SAMLIdPServerAsyncCompletedEventArgs();
                        if(ex != null)
                        {
                            e._ErrorCode = ex.GetErrorCode();
                            e._Description = ex.GetDescription();
                        }

                        StartCompleted(this, e);
                    }
                }
            });
        }

        /// <summary>
        /// Synchronous stop through the host's StopServer.
        /// </summary>
        public void Stop() {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            try {
                obj.StopServer();
            }
            catch (SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxSAMLIdPServerException(ex);
            }
        }

        /// <summary>
        /// Async stop, using the same slot and event pattern as StartAsync.
        /// </summary>
        public Task StopAsync() {
            if (!rtk_pass) {
                RuntimeKeyStore.RegisterRuntimeKey(803, typeof(SAMLIdPServer), rtk);
                rtk_pass = true;
            }

            // A running StartAsync or any other Async method makes this throw at once.
            if (!string.IsNullOrEmpty(asyncMethodName))
            {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }

            asyncMethodName = "StopAsync";

            return System.Threading.Tasks.Task.Factory.StartNew(() => {
                SecureBlackboxErrorBase ex = null;

                try {
                    obj.StopServer();
                    return;
                } catch (SecureBlackboxErrorBase _ex) {
                    ex = _ex;
                    // Rethrown only when StopCompleted has no subscriber.
                    if (StopCompleted == null) throw new SecureBlackboxSAMLIdPServerException(_ex);
                }
                finally {
                    // Cleared in finally, so a failed stop does not leave the slot busy.
                    asyncMethodName = "";
                    if (StopCompleted != null) {
                        SAMLIdPServerAsyncCompletedEventArgs e = new SAMLIdPServerAsyncCompletedEventArgs();
                        if(ex != null)
                        {
                            e._ErrorCode = ex.GetErrorCode();
                            e._Description = ex.GetDescription();
                        }

                        StopCompleted(this, e);
                    }
                }
            });
        }
    }
}
