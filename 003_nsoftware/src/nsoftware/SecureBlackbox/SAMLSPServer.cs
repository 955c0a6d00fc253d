/*
 * Wraps a SAML service-provider server host, Core.SamlSpServerHost, as a .NET component. The
 * constructor connects the outer-layer endpoint, builds the host with this instance and a lock
 * object, applies default settings and settles licensing. Properties and operation methods forward
 * to the host and turn Core.SecureBlackboxException2 into component exceptions; each operation
 * method first passes a license gate remembered in rtk_pass. The host reports activity through the
 * Fire methods, which fill an args object, run the matching handler and copy edited values back
 * through one-element arrays. The Async methods run host calls on a Task and share one in-flight
 * guard, asyncMethodName.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace nsoftware.SecureBlackbox
{
    /// <summary>
    /// The class passes itself to the host as the implementer of Core.ISamlSessionEvents and
    /// Core.ISupercoreEvents, so the same instance is both the public facade and the callback
    /// target. Disposal reaches the host through Dispose and MyDispose.
    /// </summary>
    public class SAMLSPServer : Core.ISamlSessionEvents, IDisposable, Core.ISupercoreEvents
    {
        private static readonly object licenseManagerLock = new object();

        /// <summary>
        /// The host that holds all server state; every property and operation method reads or
        /// writes through it, and no setting is mirrored in a local field. It is assigned only in
        /// the constructor, so if the host constructor itself throws the exception type caught
        /// there, obj stays null and later member access dereferences null.
        /// </summary>
        private Core.SamlSpServerHost obj;
        /// <summary>
        /// Lock object created in the constructor and handed to the host. This class never locks on
        /// it itself, and SyncRoot reads and writes the host's context instead of returning this
        /// field.
        /// </summary>
        private object syncObj;
        private System.ComponentModel.License lob;
        /// <summary>
        /// Holds the key given to the constructor, assigned through the RuntimeLicense setter, or
        /// fetched by its getter. Null means no key is known yet. The license gate in every
        /// operation method validates whatever this field holds when the gate runs.
        /// </summary>
        private string rtk;
        /// <summary>
        /// Once true, the license gate in each operation method is skipped for the rest of the
        /// instance's life. It becomes true in the constructor when LicenseChecker.IsSupported()
        /// holds or a non-null rtk validates; otherwise it becomes true after the first gate whose
        /// ValidateLicense call returns without throwing.
        /// </summary>
        private bool rtk_pass;
        private static object httpCtx = null;
        private static object GetHttpContextBase()
        {
            return null;
        }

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

        #region Constructors

        /// <summary>
        /// Standard constructor
        /// </summary>
        public SAMLSPServer()
        : this((IContainer)null, null)
        {
        }

        /// <summary>
        /// Constructor with runtime key
        /// </summary>
        public SAMLSPServer(String rtk)
        : this((IContainer)null, rtk)
        {
        }

        /// <summary>
        /// Constructor with container
        /// </summary>
        public SAMLSPServer(System.ComponentModel.IContainer container)
        : this(container, null)
        {
        }

        /// <summary>
        /// Name of the Async method now running, or empty when none is. All five Async methods read
        /// and write this one field, so StartAsync called while AddSPServiceAsync runs throws
        /// InvalidOperationException with the message "The previous call to 'AddSPServiceAsync' has
        /// not yet completed." The synchronous methods never read it.
        /// </summary>
        private string asyncMethodName = "";
        /// <summary>
        /// Constructor with container and runtime key
        /// </summary>
        public SAMLSPServer(System.ComponentModel.IContainer container, String rtk)
        {
            // A handle for the instance is added to the container before the host object exists;
            // disposing the container disposes this instance.
            if (container != null) container.Add(new ContainerHandle(this));

            // Runs on every construction, before the host exists and outside the try below, so any
            // exception it raises goes straight to the caller rather than being swallowed by the
            // catch that guards the host setup.
            Neo.NeoOuterLayerEndpoint.ConnectToSupercore();

            try
            {
                // The lock object must exist before the host is built because the host constructor
                // takes it; the host also receives this instance, which is the object whose Fire
                // methods raise the public events.
                this.syncObj = new object();
                this.obj = new Core.SamlSpServerHost(this, this.syncObj);

                // Each setter here applies the same default that the matching property's
                // DefaultValue attribute declares (the trailing comment names the property).
                // Designers use DefaultValue to decide reset and serialization, so changing a
                // value here without changing the attribute, or the reverse, makes the designer
                // treat a real initial value as non-default.
                this.obj.SetBasePath(""); // BaseDir
                this.obj.SetDirty(false); // FIPSMode
                // 20000 milliseconds, that is 20 seconds, matching the DefaultValue(20000) on
                // HandshakeTimeout.
                this.obj.SetHandshakeTimeout(20000); // HandshakeTimeout
                this.obj.SetHost(""); // Host
                this.obj.SetIssuer(""); // Issuer
                this.obj.SetLogoutPage("/sp/logout"); // LogoutPage
                this.obj.SetMetadataUrl("/sp/metadata"); // MetadataURL
                // OfflineMode is the only boolean in this block that starts true; the property
                // reads it back through the host's GetBaseDirectoryFlag.
                this.obj.SetBaseDirectoryFlag(true); // OfflineMode
                this.obj.SetPort(80); // Port
                this.obj.SetProtectedResources(""); // ProtectedResources
                this.obj.SetRedirectOnLogoutPage("https://vendor.example"); // RedirectOnLogoutPage
                this.obj.SetUrl(""); // URL
            }
            catch (Core.SecureBlackboxException2)
            {
            }

            // A SecureBlackboxException2 raised while the defaults are applied is caught just
            // above and construction continues with whatever the host already holds. Licensing
            // comes next: when LicenseChecker.IsSupported() is true the gate is opened and the
            // constructor returns at once, so an rtk argument on this path is neither stored in
            // the rtk field nor sent to the endpoint.
            if (Core.LicenseChecker.IsSupported())
            {
                rtk_pass = true;
                return;
            }

            // With a non-null rtk the key is stored, validated and pushed to the endpoint; if
            // ValidateLicense throws, the exception leaves the constructor after the host has
            // already been created. With null, rtk_pass stays false and validation waits for the
            // first operation method, which uses whatever RuntimeLicense has put into rtk by then.
            if (rtk != null)
            {
                this.rtk = rtk;
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
                Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
            }
        }

        /// <summary>
        /// Releases lob when it is set and clears that field, then disposes the host. The obj field
        /// keeps its reference afterwards, so any later property or method call still reaches the
        /// disposed host object.
        /// </summary>
        private void MyDispose()
        {
            if (lob != null)
            {
                lob.Dispose();
                lob = null;
            }
            if (this.obj != null)
                this.obj.Dispose();
        }

        /// <summary>
        /// Hidden from the property grid by Browsable(false) yet marked for content serialization.
        /// Neither accessor touches rtk_pass, so changing the key after a gate has passed does not
        /// trigger a new validation.
        /// </summary>
        [DefaultValue("")]
        [Description("Runtime license key (derived automatically from the development license).")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("SAMLSPServer")]
        public string RuntimeLicense
        {
            get
            {
                // A cached non-empty key short-circuits both the store lookup and the endpoint
                // update below, so the store is asked at most until it returns a non-empty key.
                if (rtk != null && rtk.Length > 0)
                {
                    return rtk;
                }
                // Any exception from the store is swallowed here. The assignment to rtk happens
                // only after the call returns, so on failure rtk keeps its previous null or empty
                // value and the getter ends by returning the empty string instead of throwing.
                try
                {
                    // wc starts at 0 and is passed by reference as the store's signature requires;
                    // its value after the call is not used anywhere in this getter.
                    int wc = 0;
                    rtk = Core.RuntimeLicenseStore.GetRuntimeLicense(802, typeof(SAMLSPServer), ref wc);
                }
                catch (System.Exception)
                {
                }
                // Only a non-empty fetched key is forwarded to the endpoint. Because it is also
                // cached in rtk, the next read takes the early return above and does not call the
                // store again.
                if ((!String.IsNullOrEmpty(rtk)))
                {
                    Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
                }
                // The getter never returns null: with no cached key and nothing from the store,
                // rtk is null and the caller receives the empty string.
                return rtk != null ? rtk : "";
            }
            set
            {
                // The string "-" acts as a sentinel that clears the key both here and in the
                // endpoint, so the next read goes back to RuntimeLicenseStore. Null or empty
                // values are ignored and leave the current key in place; any other string replaces
                // the key and is pushed to the endpoint at once.
                if (((value == "-")))
                {
                    rtk = null;
                    Neo.NeoOuterLayerEndpoint.SetRtk("");
                }
                else if (((value != null) && (value.Length > 0)))
                {
                    rtk = value;
                    Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
                }
            }
        }

        #endregion

        #region IDisposable
        /// <summary>
        /// With disposing false nothing is released, so the host is freed only on the explicit
        /// Dispose path. A subclass that overrides this method has to call the base implementation
        /// for MyDispose to run.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                MyDispose();
            }
        }

        /// <summary>
        /// Dispose the component.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Suppresses finalization for this instance after the managed release above has run.
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Events

        /// <summary>
        /// Raised only by FireSupercoreIntercept, which passes an operation id, an id string and
        /// the underlying object to the handler as received and reads nothing back.
        /// </summary>
        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;

        /// <summary>
        /// A handler can refuse an incoming connection: the Accept value it leaves in the args is
        /// copied back to the host by FireAccept, before any connection id exists.
        /// </summary>
        [Description("Reports an incoming connection.")]
        public event OnAcceptHandler OnAccept;
        [Description("The server fires this event upon receiving an Artifact message from the other side.")]
        public event OnArtifactReceivedHandler OnArtifactReceived;
        [Description("This event is fired when a new artifact resolution request message has been prepared by the component.")]
        public event OnArtifactResolveRequestPreparedHandler OnArtifactResolveRequestPrepared;
        [Description("Reports receipt of ArtifactResolveRequest message.")]
        public event OnArtifactResolveRequestReceivedHandler OnArtifactResolveRequestReceived;
        [Description("This event is fired when an assertion is received from the IdP.")]
        public event OnAssertionReceivedHandler OnAssertionReceived;
        [Description("Notifies the application of the preparation of an AttributeQuery.")]
        public event OnAttributeQueryPreparedHandler OnAttributeQueryPrepared;
        [Description("This event is fired when a new authentication request message has been prepared.")]
        public event OnAuthnRequestPreparedHandler OnAuthnRequestPrepared;
        [Description("Reports an accepted connection.")]
        public event OnConnectHandler OnConnect;
        [Description("Fires to report a disconnected client.")]
        public event OnDisconnectHandler OnDisconnect;
        [Description("Notifies the application that the assertion is encrypted and provides recipient certificate details.")]
        public event OnEncryptedHandler OnEncrypted;
        /// <summary>
        /// Raised two ways: by FireError with the host's full error data, and by every other Fire
        /// method when that method's own handler throws, in which case only ErrorCode and
        /// Description are set and the connection and session fields stay at their defaults.
        /// </summary>
        [Description("Information about errors during data delivery.")]
        public event OnErrorHandler OnError;
        /// <summary>
        /// The handler carries out the signing step itself; FireExternalSign returns the SignedData
        /// it leaves in the args to the host.
        /// </summary>
        [Description("Handles remote or external signing initiated by the server protocol.")]
        public event OnExternalSignHandler OnExternalSign;
        [Description("This event is fired when a new logout request has been prepared.")]
        public event OnLogoutRequestPreparedHandler OnLogoutRequestPrepared;
        [Description("The component uses this event to notify the application about an incoming SAML Logout Request message.")]
        public event OnLogoutRequestReceivedHandler OnLogoutRequestReceived;
        [Description("The component uses this event to notify the application about the Logout Response message being ready to be sent.")]
        public event OnLogoutResponsePreparedHandler OnLogoutResponsePrepared;
        [Description("The component uses this event to notify the application about an incoming SAML LogoutResponse message.")]
        public event OnLogoutResponseReceivedHandler OnLogoutResponseReceived;
        [Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;
        [Description("This event notifies the application of the completion of request or response processing.")]
        public event OnProcessingCompletedHandler OnProcessingCompleted;
        [Description("Requests content identified by an artifact from the application.")]
        public event OnReadArtifactHandler OnReadArtifact;
        [Description("Tells the application that it can close the opened resource.")]
        public event OnResourceCloseHandler OnResourceClose;
        [Description("Requests the application to open the requested resource.")]
        public event OnResourceOpenHandler OnResourceOpen;
        [Description("Requests the application to read from an opened resource.")]
        public event OnResourceReadHandler OnResourceRead;
        [Description("Notifies the application that a server resource is requested.")]
        public event OnResourceRequestHandler OnResourceRequest;
        [Description("Requests the application to write to an opened resource.")]
        public event OnResourceWriteHandler OnResourceWrite;
        [Description("This event is fired when a SAML message has been prepared and is ready to be dispatched.")]
        public event OnSAMLMessagePreparedHandler OnSAMLMessagePrepared;
        [Description("The server fires this event for every SAML message it receives.")]
        public event OnSAMLMessageReceivedHandler OnSAMLMessageReceived;
        [Description("This event is fired when a new session has been established.")]
        public event OnSessionCreatedHandler OnSessionCreated;
        [Description("This event is fired when the SP server has closed a session.")]
        public event OnSessionDestroyedHandler OnSessionDestroyed;
        [Description("Notifies the application about SAML session events.")]
        public event OnSessionEventHandler OnSessionEvent;
        /// <summary>
        /// The session id the handler leaves in the args replaces the host's value through
        /// FireSessionInfoNeeded; with no handler attached the host keeps its own id.
        /// </summary>
        [Description("This event is fired in OfflineMode to request the session ID for the current flow.")]
        public event OnSessionInfoNeededHandler OnSessionInfoNeeded;
        /// <summary>
        /// FireSessionStateRetrieve copies the SessionState the handler supplies back to the host,
        /// while FireSessionStateSave only hands a state string out; an application that keeps
        /// state outside the host needs both handlers.
        /// </summary>
        [Description("This event fires to retrieve session state information from the application.")]
        public event OnSessionStateRetrieveHandler OnSessionStateRetrieve;
        [Description("This event passes a session state object to the application for safekeeping.")]
        public event OnSessionStateSaveHandler OnSessionStateSave;
        /// <summary>
        /// FireSignatureFound writes the handler's Validate value back to the host, so this event
        /// can change whether the signature it reports goes on to validation.
        /// </summary>
        [Description("Signifies the start of signature validation.")]
        public event OnSignatureFoundHandler OnSignatureFound;
        [Description("Reports the signature validation result.")]
        public event OnSignatureValidatedHandler OnSignatureValidated;
        [Description("Fires when a client certificate needs to be validated.")]
        public event OnTLSCertValidateHandler OnTLSCertValidate;
        [Description("Reports the setup of a TLS session.")]
        public event OnTLSEstablishedHandler OnTLSEstablished;
        [Description("Fires when a newly established client connection initiates a TLS handshake.")]
        public event OnTLSHandshakeHandler OnTLSHandshake;
        [Description("Requests a pre-shared key for TLS-PSK.")]
        public event OnTLSPSKHandler OnTLSPSK;
        [Description("Reports closure of a TLS session.")]
        public event OnTLSShutdownHandler OnTLSShutdown;
        [Description("Notifies the application about the success of user authentication flow.")]
        public event OnUserAuthCompletedHandler OnUserAuthCompleted;
        [Description("Notifies the application about failure of user authentication flow.")]
        public event OnUserAuthFailedHandler OnUserAuthFailed;
        [Description("Notifies the application about the start of user authentication flow.")]
        public event OnUserAuthStartHandler OnUserAuthStart;
        [Description("Notifies the application about the completion of user logout flow.")]
        public event OnUserLogoutCompletedHandler OnUserLogoutCompleted;
        [Description("Notifies the application about the start of user logout flow.")]
        public event OnUserLogoutStartHandler OnUserLogoutStart;
        /// <summary>
        /// These five completion events carry no Description attribute and are raised only from the
        /// finally block of the matching Async method, on the Task's thread, after asyncMethodName
        /// has been cleared. An exception thrown by one of their handlers ends the returned Task as
        /// faulted.
        /// </summary>
        public event OnAddIdPServiceCompletedHandler AddIdPServiceCompleted;
        public event OnAddSPServiceCompletedHandler AddSPServiceCompleted;
        public event OnCleanupCompletedHandler CleanupCompleted;
        public event OnStartCompletedHandler StartCompleted;
        public event OnStopCompletedHandler StopCompleted;

        #endregion

#region Properties

        /// <summary>
        /// Unlike the common SyncRoot pattern this one is settable. Both accessors go to the host's
        /// context storage; neither touches syncObj nor takes any lock, so callers who want mutual
        /// exclusion must lock on the returned object themselves.
        /// </summary>
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SyncRoot
        {
            get { return this.obj.GetContext(); }
            set { this.obj.SetContext(value); }
        }

        #region MethodInvokers

        /// <summary>
        /// Every Fire method has one shape: nothing happens unless a handler is attached; a fresh
        /// args object is built whose Charset comes from the host's GetName; the handler runs; and
        /// any exception is wrapped as SecureBlackboxException2 with code -1, reported through
        /// OnError and stored on the host with SetError. If the OnError handler itself throws
        /// inside that catch, the exception leaves the Fire method and SetError is not reached.
        /// This method returns nothing to the host.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, object sbbObj)
        {
            if (this.OnSupercoreIntercept != null)
            {
                SAMLSPServerSupercoreInterceptEventArgs e = new SAMLSPServerSupercoreInterceptEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._opId = opId;
                e._id = id;
                e._obj = sbbObj;
                try
                {
                    this.OnSupercoreIntercept(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
            }
        }
        /// <summary>
        /// accept is a one-element in/out array: accept[0] seeds e._Accept and receives it back
        /// after the handler, even when the handler threw. Example: the host passes {true}, the
        /// handler sets Accept to false, and the host then reads false. With no handler the array
        /// is never read; with a handler, a null or empty array throws before the handler runs,
        /// outside the try.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireAccept(string remoteAddress, int remotePort, bool[] accept)
        {
            if (this.OnAccept != null)
            {
                SAMLSPServerAcceptEventArgs e = new SAMLSPServerAcceptEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._RemoteAddress = remoteAddress;
                e._RemotePort = remotePort;
                e._Accept = accept[0];

                try
                {
                    this.OnAccept(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Accept event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
                accept[0] = e._Accept;
            }
        }
        /// <summary>
        /// action[0] round-trips through e._Action, so the handler's choice replaces the host's
        /// preset. Example: the host passes {0}, the handler sets Action to 1, and action[0] reads
        /// 1 afterwards. The connection id and the four strings are input only; nothing the handler
        /// does to them reaches the host.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireArtifactReceived(long connectionID, string sessionID, string requestID, string issuer, string artifact, int[] action)
        {
            if (this.OnArtifactReceived != null)
            {
                SAMLSPServerArtifactReceivedEventArgs e = new SAMLSPServerArtifactReceivedEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._RequestID = requestID;
                e._Issuer = issuer;
                e._Artifact = artifact;
                e._Action = action[0];

                try
                {
                    this.OnArtifactReceived(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ArtifactReceived event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
                action[0] = e._Action;
            }
        }
        /// <summary>
        /// Informational only: the destination and artifact of the prepared resolve request go to
        /// the handler, and nothing is read back from the args afterwards, so the request cannot be
        /// changed through this call.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireArtifactResolveRequestPrepared(long connectionID, string sessionID, string requestID, string destination, string artifact)
        {
            if (this.OnArtifactResolveRequestPrepared != null)
            {
                SAMLSPServerArtifactResolveRequestPreparedEventArgs e = new SAMLSPServerArtifactResolveRequestPreparedEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._RequestID = requestID;
                e._Destination = destination;
                e._Artifact = artifact;

                try
                {
                    this.OnArtifactResolveRequestPrepared(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ArtifactResolveRequestPrepared event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
            }
        }
        /// <summary>
        /// Reports the same data as FireArtifactReceived plus the isEncrypted and isSigned flags.
        /// As there, only Action returns to the host: action[0] seeds the args before the handler
        /// and is overwritten with e._Action after it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireArtifactResolveRequestReceived(long connectionID, string sessionID, string requestID, string issuer, bool isEncrypted, bool isSigned, string artifact, int[] action)
        {
            if (this.OnArtifactResolveRequestReceived != null)
            {
                SAMLSPServerArtifactResolveRequestReceivedEventArgs e = new SAMLSPServerArtifactResolveRequestReceivedEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._RequestID = requestID;
                e._Issuer = issuer;
                e._IsEncrypted = isEncrypted;
                e._IsSigned = isSigned;
                e._Artifact = artifact;
                e._Action = action[0];

                try
                {
                    this.OnArtifactResolveRequestReceived(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ArtifactResolveRequestReceived event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
                action[0] = e._Action;
            }
        }
        /// <summary>
        /// Carries the largest input set: assertion body, encryption and signing flags, auth,
        /// nameID and nameIDFormat, sessionIndex, attributes, the validity window as strings and
        /// relayState. Only action[0] goes back. The write-back sits after the catch, so an Action
        /// set before a handler throws still reaches the host: Action set to 2 and then an
        /// exception gives action[0] == 2 plus an OnError report.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireAssertionReceived(long connectionID, string sessionID, string requestID, string issuer, string body, bool isEncrypted, bool isSigned, string auth, string nameID, string nameIDFormat, string sessionIndex, string attributes, string validFrom, string validTo, string relayState, int[] action)
        {
            if (this.OnAssertionReceived != null)
            {
                SAMLSPServerAssertionReceivedEventArgs e = new SAMLSPServerAssertionReceivedEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._RequestID = requestID;
                e._Issuer = issuer;
                e._Body = body;
                e._IsEncrypted = isEncrypted;
                e._IsSigned = isSigned;
                e._Auth = auth;
                e._NameID = nameID;
                e._NameIDFormat = nameIDFormat;
                e._SessionIndex = sessionIndex;
                e._Attributes = attributes;
                e._ValidFrom = validFrom;
                e._ValidTo = validTo;
                e._RelayState = relayState;
                e._Action = action[0];

                try
                {
                    this.OnAssertionReceived(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the AssertionReceived event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
                action[0] = e._Action;
            }
        }
        /// <summary>
        /// Notification only: the destination, nameID, nameIDFormat and attribute list of the
        /// prepared query go to the handler, and no field of the args is copied back to the host.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireAttributeQueryPrepared(long connectionID, string sessionID, string requestID, string destination, string nameID, string nameIDFormat, string attributes)
        {
            if (this.OnAttributeQueryPrepared != null)
            {
                SAMLSPServerAttributeQueryPreparedEventArgs e = new SAMLSPServerAttributeQueryPreparedEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._RequestID = requestID;
                e._Destination = destination;
                e._NameID = nameID;
                e._NameIDFormat = nameIDFormat;
                e._Attributes = attributes;

                try
                {
                    this.OnAttributeQueryPrepared(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the AttributeQueryPrepared event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
            }
        }
        /// <summary>
        /// relayState is the only in/out value here. Example: the host passes {"a"}, the handler
        /// sets RelayState to "b", and relayState[0] is "b" when the host resumes. forceAuthn and
        /// nonInteractive are reported to the handler but nothing the handler does to them is
        /// returned.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireAuthnRequestPrepared(long connectionID, string sessionID, string requestID, string destination, string nameIDFormat, bool forceAuthn, bool nonInteractive, string[] relayState)
        {
            if (this.OnAuthnRequestPrepared != null)
            {
                SAMLSPServerAuthnRequestPreparedEventArgs e = new SAMLSPServerAuthnRequestPreparedEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._RequestID = requestID;
                e._Destination = destination;
                e._NameIDFormat = nameIDFormat;
                e._ForceAuthn = forceAuthn;
                e._NonInteractive = nonInteractive;
                e._RelayState = relayState[0];

                try
                {
                    this.OnAuthnRequestPrepared(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the AuthnRequestPrepared event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
                relayState[0] = e._RelayState;
            }
        }
        /// <summary>
        /// FireAccept runs with address and port only and can return a verdict; this method carries
        /// a connectionId as well but returns nothing, so the handler here observes an accepted
        /// connection rather than deciding on it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireConnect(long connectionId, string remoteAddress, int remotePort)
        {
            if (this.OnConnect != null)
            {
                SAMLSPServerConnectEventArgs e = new SAMLSPServerConnectEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionId = connectionId;
                e._RemoteAddress = remoteAddress;
                e._RemotePort = remotePort;

                try
                {
                    this.OnConnect(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Connect event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
            }
        }
        /// <summary>
        /// Carries only the connection id and returns nothing to the host; a handler exception is
        /// still reported through OnError and stored with SetError like everywhere else.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireDisconnect(long connectionID)
        {
            if (this.OnDisconnect != null)
            {
                SAMLSPServerDisconnectEventArgs e = new SAMLSPServerDisconnectEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;

                try
                {
                    this.OnDisconnect(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Disconnect event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
            }
        }
        /// <summary>
        /// Passes the recipient certificate identity (issuer RDN, serial number and subject key id)
        /// and needCredential. The byte array fields hold the same array instances the host passed,
        /// since they are assigned by reference. skipThis[0] is the only value returned, written
        /// from e._SkipThis after the handler.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireEncrypted(long connectionID, string sessionID, string requestID, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool needCredential, bool[] skipThis)
        {
            if (this.OnEncrypted != null)
            {
                SAMLSPServerEncryptedEventArgs e = new SAMLSPServerEncryptedEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._RequestID = requestID;
                e._IssuerRDN = issuerRDN;
                e._SerialNumber = serialNumber;
                e._SubjectKeyID = subjectKeyID;
                e._NeedCredential = needCredential;
                e._SkipThis = skipThis[0];

                try
                {
                    this.OnEncrypted(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Encrypted event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
                skipThis[0] = e._SkipThis;
            }
        }
        /// <summary>
        /// Host-reported errors arrive here with connection and session ids and the fatal and
        /// remote flags filled in, whereas the errors other Fire methods build from handler
        /// exceptions leave those fields at their defaults and set only ErrorCode and Description.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(long connectionID, string sessionID, int errorCode, bool fatal, bool remote, string description)
        {
            if (this.OnError != null)
            {
                SAMLSPServerErrorEventArgs e = new SAMLSPServerErrorEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._ErrorCode = errorCode;
                e._Fatal = fatal;
                e._Remote = remote;
                e._Description = description;

                try
                {
                    this.OnError(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                    // do not route event exceptions back to Error event
                    this.obj.SetError(err);
                }
            }
        }
        /// <summary>
        /// The handler receives the operation id, hash algorithm, parameters and data as strings
        /// and leaves its result in SignedData, which is copied into signedData[0]. With no handler
        /// attached, signedData[0] keeps whatever the host placed there before the call.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
        {
            if (this.OnExternalSign != null)
            {
                SAMLSPServerExternalSignEventArgs e = new SAMLSPServerExternalSignEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._OperationId = operationId;
                e._HashAlgorithm = hashAlgorithm;
                e._Pars = pars;
                e._Data = data;
                e._SignedData = signedData[0];

                try
                {
                    this.OnExternalSign(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
                signedData[0] = e._SignedData;
            }
        }
        /// <summary>
        /// Same relay-state round trip as FireAuthnRequestPrepared: relayState[0] goes in,
        /// e._RelayState comes back out. destination, nameID, nameIDFormat and sessionIndex are
        /// input only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireLogoutRequestPrepared(long connectionID, string sessionID, string requestID, string destination, string nameID, string nameIDFormat, string sessionIndex, string[] relayState)
        {
            if (this.OnLogoutRequestPrepared != null)
            {
                SAMLSPServerLogoutRequestPreparedEventArgs e = new SAMLSPServerLogoutRequestPreparedEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._RequestID = requestID;
                e._Destination = destination;
                e._NameID = nameID;
                e._NameIDFormat = nameIDFormat;
                e._SessionIndex = sessionIndex;
                e._RelayState = relayState[0];

                try
                {
                    this.OnLogoutRequestPrepared(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the LogoutRequestPrepared event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
                relayState[0] = e._RelayState;
            }
        }
        /// <summary>
        /// Reports an incoming logout request with its issuer, encryption and signing flags and the
        /// nameID, format and sessionIndex it names; only action[0] is written back from e._Action.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireLogoutRequestReceived(long connectionID, string sessionID, string requestID, string issuer, bool isEncrypted, bool isSigned, string nameID, string nameIDFormat, string sessionIndex, int[] action)
        {
            if (this.OnLogoutRequestReceived != null)
            {
                SAMLSPServerLogoutRequestReceivedEventArgs e = new SAMLSPServerLogoutRequestReceivedEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._RequestID = requestID;
                e._Issuer = issuer;
                e._IsEncrypted = isEncrypted;
                e._IsSigned = isSigned;
                e._NameID = nameID;
                e._NameIDFormat = nameIDFormat;
                e._SessionIndex = sessionIndex;
                e._Action = action[0];

                try
                {
                    this.OnLogoutRequestReceived(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the LogoutRequestReceived event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
                action[0] = e._Action;
            }
        }
        /// <summary>
        /// Hands the prepared response body to the handler with the destination and session
        /// identifiers; nothing is read back from the args, so the body cannot be altered through
        /// this call.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireLogoutResponsePrepared(long connectionID, string sessionID, string requestID, string destination, string body, string nameID, string nameIDFormat, string sessionIndex)
        {
            if (this.OnLogoutResponsePrepared != null)
            {
                SAMLSPServerLogoutResponsePreparedEventArgs e = new SAMLSPServerLogoutResponsePreparedEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._RequestID = requestID;
                e._Destination = destination;
                e._Body = body;
                e._NameID = nameID;
                e._NameIDFormat = nameIDFormat;
                e._SessionIndex = sessionIndex;

                try
                {
                    this.OnLogoutResponsePrepared(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the LogoutResponsePrepared event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
            }
        }
        /// <summary>
        /// relayState here is a plain string and input only, unlike the prepared-request events
        /// where it is a one-element in/out array. Only action[0] is returned to the host.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireLogoutResponseReceived(long connectionID, string sessionID, string requestID, string issuer, bool isEncrypted, bool isSigned, string nameID, string nameIDFormat, string sessionIndex, string relayState, int[] action)
        {
            if (this.OnLogoutResponseReceived != null)
            {
                SAMLSPServerLogoutResponseReceivedEventArgs e = new SAMLSPServerLogoutResponseReceivedEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._RequestID = requestID;
                e._Issuer = issuer;
                e._IsEncrypted = isEncrypted;
                e._IsSigned = isSigned;
                e._NameID = nameID;
                e._NameIDFormat = nameIDFormat;
                e._SessionIndex = sessionIndex;
                e._RelayState = relayState;
                e._Action = action[0];

                try
                {
                    this.OnLogoutResponseReceived(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the LogoutResponseReceived event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
                action[0] = e._Action;
            }
        }
        /// <summary>
        /// Carries no connection or session id, only an event id and a parameter string, and
        /// returns nothing; handler exceptions go through OnError like the rest.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(string eventID, string eventParam)
        {
            if (this.OnNotification != null)
            {
                SAMLSPServerNotificationEventArgs e = new SAMLSPServerNotificationEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._EventID = eventID;
                e._EventParam = eventParam;

                try
                {
                    this.OnNotification(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
            }
        }
        /// <summary>
        /// processingResult, response, redirect and tag are all input only, so the handler can
        /// observe the outcome and the response text but not replace them through this call.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireProcessingCompleted(long connectionID, string sessionID, string tag, int processingResult, string response, bool redirect)
        {
            if (this.OnProcessingCompleted != null)
            {
                SAMLSPServerProcessingCompletedEventArgs e = new SAMLSPServerProcessingCompletedEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._Tag = tag;
                e._ProcessingResult = processingResult;
                e._Response = response;
                e._Redirect = redirect;

                try
                {
                    this.OnProcessingCompleted(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ProcessingCompleted event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
            }
        }
        /// <summary>
        /// Two values round-trip: value[0] and skip[0], both written back after the handler even if
        /// it threw. Example: the host passes {null} and {false}, the handler sets Value to "x" and
        /// leaves Skip alone, and the host reads "x" and false. Both arrays must hold at least one
        /// element whenever a handler is attached.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireReadArtifact(long connectionID, string sessionID, string requestID, string issuer, string artifact, string[] value, bool[] skip)
        {
            if (this.OnReadArtifact != null)
            {
                SAMLSPServerReadArtifactEventArgs e = new SAMLSPServerReadArtifactEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._RequestID = requestID;
                e._Issuer = issuer;
                e._Artifact = artifact;
                e._Value = value[0];
                e._Skip = skip[0];

                try
                {
                    this.OnReadArtifact(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ReadArtifact event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
                value[0] = e._Value;
                skip[0] = e._Skip;
            }
        }
        /// <summary>
        /// Receives the handle string with connection and session ids and returns nothing to the
        /// host.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireResourceClose(long connectionID, string sessionID, string handle)
        {
            if (this.OnResourceClose != null)
            {
                SAMLSPServerResourceCloseEventArgs e = new SAMLSPServerResourceCloseEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._Handle = handle;

                try
                {
                    this.OnResourceClose(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ResourceClose event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
            }
        }
        /// <summary>
        /// Two out-values: operationStatus[0] and handle[0], both seeded from the host and copied
        /// back after the handler. Example: the host passes {null} for handle, the handler sets
        /// Handle to "h1", and handle[0] is "h1" when the host resumes. URL and httpMethod are
        /// input only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireResourceOpen(long connectionID, string sessionID, string URL, string httpMethod, int[] operationStatus, string[] handle)
        {
            if (this.OnResourceOpen != null)
            {
                SAMLSPServerResourceOpenEventArgs e = new SAMLSPServerResourceOpenEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._URL = URL;
                e._HttpMethod = httpMethod;
                e._OperationStatus = operationStatus[0];
                e._Handle = handle[0];

                try
                {
                    this.OnResourceOpen(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ResourceOpen event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
                operationStatus[0] = e._OperationStatus;
                handle[0] = e._Handle;
            }
        }
        /// <summary>
        /// size is input only; the handler's answer returns solely through operationStatus[0]. No
        /// buffer is among this method's arguments.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireResourceRead(long connectionID, string sessionID, string handle, int size, int[] operationStatus)
        {
            if (this.OnResourceRead != null)
            {
                SAMLSPServerResourceReadEventArgs e = new SAMLSPServerResourceReadEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._Handle = handle;
                e._Size = size;
                e._OperationStatus = operationStatus[0];

                try
                {
                    this.OnResourceRead(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ResourceRead event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
                operationStatus[0] = e._OperationStatus;
            }
        }
        /// <summary>
        /// The widest write-back: resProtected, resSpecial, allowWriting and action are each
        /// one-element arrays read before the handler and overwritten after it. Setting
        /// ResProtected to true in the handler makes resProtected[0] true for the host. All four
        /// arrays must be non-null and non-empty whenever a handler is attached, or the read before
        /// the try throws.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireResourceRequest(long connectionID, string sessionID, string URL, string httpMethod, bool[] resProtected, bool[] resSpecial, bool[] allowWriting, int[] action)
        {
            if (this.OnResourceRequest != null)
            {
                SAMLSPServerResourceRequestEventArgs e = new SAMLSPServerResourceRequestEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._URL = URL;
                e._HttpMethod = httpMethod;
                e._ResProtected = resProtected[0];
                e._ResSpecial = resSpecial[0];
                e._AllowWriting = allowWriting[0];
                e._Action = action[0];

                try
                {
                    this.OnResourceRequest(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ResourceRequest event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
                resProtected[0] = e._ResProtected;
                resSpecial[0] = e._ResSpecial;
                allowWriting[0] = e._AllowWriting;
                action[0] = e._Action;
            }
        }
        /// <summary>
        /// Like FireResourceRead without a size argument; only operationStatus[0] returns to the
        /// host.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireResourceWrite(long connectionID, string sessionID, string handle, int[] operationStatus)
        {
            if (this.OnResourceWrite != null)
            {
                SAMLSPServerResourceWriteEventArgs e = new SAMLSPServerResourceWriteEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._Handle = handle;
                e._OperationStatus = operationStatus[0];

                try
                {
                    this.OnResourceWrite(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ResourceWrite event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
                operationStatus[0] = e._OperationStatus;
            }
        }
        /// <summary>
        /// Three in/out values: messageBody, relayState and success, so a handler may rewrite the
        /// outgoing body. Example: the host passes success {true}, the handler sets Success to
        /// false, and success[0] is false afterwards. The messageID, destination, timestamps,
        /// request body and message type are input only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSAMLMessagePrepared(long connectionID, string sessionID, string messageID, string destination, string issueInstant, string inResponseTo, string requestBody, string messageType, string[] messageBody, string[] relayState, bool[] success)
        {
            if (this.OnSAMLMessagePrepared != null)
            {
                SAMLSPServerSAMLMessagePreparedEventArgs e = new SAMLSPServerSAMLMessagePreparedEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._MessageID = messageID;
                e._Destination = destination;
                e._IssueInstant = issueInstant;
                e._InResponseTo = inResponseTo;
                e._RequestBody = requestBody;
                e._MessageType = messageType;
                e._MessageBody = messageBody[0];
                e._RelayState = relayState[0];
                e._Success = success[0];

                try
                {
                    this.OnSAMLMessagePrepared(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the SAMLMessagePrepared event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
                messageBody[0] = e._MessageBody;
                relayState[0] = e._RelayState;
                success[0] = e._Success;
            }
        }
        /// <summary>
        /// Each received message is reported with its body, signing flag and relayState; only
        /// action[0] is written back from e._Action.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSAMLMessageReceived(long connectionID, string sessionID, string messageID, string issuer, string issueInstant, string inResponseTo, string requestBody, string messageType, string messageBody, bool isSigned, string relayState, int[] action)
        {
            if (this.OnSAMLMessageReceived != null)
            {
                SAMLSPServerSAMLMessageReceivedEventArgs e = new SAMLSPServerSAMLMessageReceivedEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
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
                e._RelayState = relayState;
                e._Action = action[0];

                try
                {
                    this.OnSAMLMessageReceived(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the SAMLMessageReceived event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
                action[0] = e._Action;
            }
        }
        /// <summary>
        /// Reports the connection and session ids of a new session; nothing returns to the host.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSessionCreated(long connectionID, string sessionID)
        {
            if (this.OnSessionCreated != null)
            {
                SAMLSPServerSessionCreatedEventArgs e = new SAMLSPServerSessionCreatedEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;

                try
                {
                    this.OnSessionCreated(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the SessionCreated event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
            }
        }
        /// <summary>
        /// Counterpart of FireSessionCreated with the same two ids; nothing returns to the host.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSessionDestroyed(long connectionID, string sessionID)
        {
            if (this.OnSessionDestroyed != null)
            {
                SAMLSPServerSessionDestroyedEventArgs e = new SAMLSPServerSessionDestroyedEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;

                try
                {
                    this.OnSessionDestroyed(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the SessionDestroyed event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
            }
        }
        /// <summary>
        /// eventText is passed as given, with no parsing here, and nothing returns to the host.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSessionEvent(long connectionID, string sessionID, string eventText)
        {
            if (this.OnSessionEvent != null)
            {
                SAMLSPServerSessionEventEventArgs e = new SAMLSPServerSessionEventEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._EventText = eventText;

                try
                {
                    this.OnSessionEvent(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the SessionEvent event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
            }
        }
        /// <summary>
        /// The handler supplies a session id through sessionID[0]. The host's own value seeds
        /// e._SessionID, so a handler that leaves it unchanged hands the same id back, and with no
        /// handler the array is not touched at all.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSessionInfoNeeded(long connectionID, string[] sessionID)
        {
            if (this.OnSessionInfoNeeded != null)
            {
                SAMLSPServerSessionInfoNeededEventArgs e = new SAMLSPServerSessionInfoNeededEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID[0];

                try
                {
                    this.OnSessionInfoNeeded(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the SessionInfoNeeded event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
                sessionID[0] = e._SessionID;
            }
        }
        /// <summary>
        /// sessionState[0] seeds SessionState and receives the handler's value. Example: the host
        /// passes {null} for session "s1", the handler sets the state it kept earlier, and that
        /// string is what the host reads from sessionState[0].
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSessionStateRetrieve(long connectionID, string sessionID, string[] sessionState)
        {
            if (this.OnSessionStateRetrieve != null)
            {
                SAMLSPServerSessionStateRetrieveEventArgs e = new SAMLSPServerSessionStateRetrieveEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._SessionState = sessionState[0];

                try
                {
                    this.OnSessionStateRetrieve(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the SessionStateRetrieve event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
                sessionState[0] = e._SessionState;
            }
        }
        /// <summary>
        /// The state string is handed out only; keeping it is up to the handler, and no value is
        /// read back from the args.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSessionStateSave(long connectionID, string sessionID, string sessionState)
        {
            if (this.OnSessionStateSave != null)
            {
                SAMLSPServerSessionStateSaveEventArgs e = new SAMLSPServerSessionStateSaveEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._SessionState = sessionState;

                try
                {
                    this.OnSessionStateSave(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the SessionStateSave event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
            }
        }
        /// <summary>
        /// Scope, signer, target, certificate identity, algorithms and certFound go to the handler;
        /// validate[0] is the single value returned, taken from e._Validate after the handler.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSignatureFound(long connectionID, string sessionID, int scope, string signer, string targetID, string targetType, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string sigMethod, string digestMethod, bool certFound, bool[] validate)
        {
            if (this.OnSignatureFound != null)
            {
                SAMLSPServerSignatureFoundEventArgs e = new SAMLSPServerSignatureFoundEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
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
                e._Validate = validate[0];

                try
                {
                    this.OnSignatureFound(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the SignatureFound event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
                validate[0] = e._Validate;
            }
        }
        /// <summary>
        /// Same inputs as FireSignatureFound except certFound. validationResult[0] round-trips, so
        /// a handler can replace the host's result: the host passes {1}, the handler sets
        /// ValidationResult to 0, and the host reads 0.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSignatureValidated(long connectionID, string sessionID, int scope, string signer, string targetID, string targetType, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string sigMethod, string digestMethod, int[] validationResult)
        {
            if (this.OnSignatureValidated != null)
            {
                SAMLSPServerSignatureValidatedEventArgs e = new SAMLSPServerSignatureValidatedEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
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

                try
                {
                    this.OnSignatureValidated(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the SignatureValidated event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
                validationResult[0] = e._ValidationResult;
            }
        }
        /// <summary>
        /// As in FireAccept, accept[0] round-trips; a handler that throws after changing Accept
        /// still has that value written back after the catch.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSCertValidate(long connectionID, bool[] accept)
        {
            if (this.OnTLSCertValidate != null)
            {
                SAMLSPServerTLSCertValidateEventArgs e = new SAMLSPServerTLSCertValidateEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._Accept = accept[0];

                try
                {
                    this.OnTLSCertValidate(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
                accept[0] = e._Accept;
            }
        }
        /// <summary>
        /// Carries only the connection id and returns nothing to the host.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSEstablished(long connectionID)
        {
            if (this.OnTLSEstablished != null)
            {
                SAMLSPServerTLSEstablishedEventArgs e = new SAMLSPServerTLSEstablishedEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;

                try
                {
                    this.OnTLSEstablished(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
            }
        }
        /// <summary>
        /// abort[0] round-trips through e._Abort; serverName is input only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSHandshake(long connectionID, string serverName, bool[] abort)
        {
            if (this.OnTLSHandshake != null)
            {
                SAMLSPServerTLSHandshakeEventArgs e = new SAMLSPServerTLSHandshakeEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._ServerName = serverName;
                e._Abort = abort[0];

                try
                {
                    this.OnTLSHandshake(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
                abort[0] = e._Abort;
            }
        }
        /// <summary>
        /// Both PSK[0] and ciphersuite[0] are seeded from the host and overwritten with the
        /// handler's values after it runs; identity is input only. Both arrays must be non-empty
        /// whenever a handler is attached.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite)
        {
            if (this.OnTLSPSK != null)
            {
                SAMLSPServerTLSPSKEventArgs e = new SAMLSPServerTLSPSKEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._Identity = identity;
                e._PSK = PSK[0];
                e._Ciphersuite = ciphersuite[0];

                try
                {
                    this.OnTLSPSK(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
                PSK[0] = e._PSK;
                ciphersuite[0] = e._Ciphersuite;
            }
        }
        /// <summary>
        /// Carries only the connection id and returns nothing to the host.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSShutdown(long connectionID)
        {
            if (this.OnTLSShutdown != null)
            {
                SAMLSPServerTLSShutdownEventArgs e = new SAMLSPServerTLSShutdownEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;

                try
                {
                    this.OnTLSShutdown(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
            }
        }
        /// <summary>
        /// Reports the assertion body with the same auth, nameID, format, sessionIndex, validity
        /// and relayState strings as FireAssertionReceived, but takes no action array, so nothing
        /// the handler does is returned to the host.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireUserAuthCompleted(long connectionID, string sessionID, string assertionBody, string auth, string nameID, string nameIDFormat, string sessionIndex, string validFrom, string validTo, string relayState)
        {
            if (this.OnUserAuthCompleted != null)
            {
                SAMLSPServerUserAuthCompletedEventArgs e = new SAMLSPServerUserAuthCompletedEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._AssertionBody = assertionBody;
                e._Auth = auth;
                e._NameID = nameID;
                e._NameIDFormat = nameIDFormat;
                e._SessionIndex = sessionIndex;
                e._ValidFrom = validFrom;
                e._ValidTo = validTo;
                e._RelayState = relayState;

                try
                {
                    this.OnUserAuthCompleted(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the UserAuthCompleted event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
            }
        }
        /// <summary>
        /// Reports only the connection id, session id and relayState; nothing returns to the host.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireUserAuthFailed(long connectionID, string sessionID, string relayState)
        {
            if (this.OnUserAuthFailed != null)
            {
                SAMLSPServerUserAuthFailedEventArgs e = new SAMLSPServerUserAuthFailedEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._RelayState = relayState;

                try
                {
                    this.OnUserAuthFailed(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the UserAuthFailed event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
            }
        }
        /// <summary>
        /// idPServiceIndex is input only; relayState[0] round-trips through e._RelayState.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireUserAuthStart(long connectionID, string sessionID, int idPServiceIndex, string[] relayState)
        {
            if (this.OnUserAuthStart != null)
            {
                SAMLSPServerUserAuthStartEventArgs e = new SAMLSPServerUserAuthStartEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._IdPServiceIndex = idPServiceIndex;
                e._RelayState = relayState[0];

                try
                {
                    this.OnUserAuthStart(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the UserAuthStart event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
                relayState[0] = e._RelayState;
            }
        }
        /// <summary>
        /// Reports nameID, sessionIndex and relayState with the ids; nothing returns to the host.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireUserLogoutCompleted(long connectionID, string sessionID, string nameID, string sessionIndex, string relayState)
        {
            if (this.OnUserLogoutCompleted != null)
            {
                SAMLSPServerUserLogoutCompletedEventArgs e = new SAMLSPServerUserLogoutCompletedEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._NameID = nameID;
                e._SessionIndex = sessionIndex;
                e._RelayState = relayState;

                try
                {
                    this.OnUserLogoutCompleted(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the UserLogoutCompleted event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
            }
        }
        /// <summary>
        /// idPServiceIndex, nameID, sessionIndex and the secondary flag are input only;
        /// relayState[0] round-trips through e._RelayState.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireUserLogoutStart(long connectionID, string sessionID, int idPServiceIndex, string nameID, string sessionIndex, bool secondary, string[] relayState)
        {
            if (this.OnUserLogoutStart != null)
            {
                SAMLSPServerUserLogoutStartEventArgs e = new SAMLSPServerUserLogoutStartEventArgs();
                e.Charset = this.obj.GetName(); //'Charset = Charset
                e._ConnectionID = connectionID;
                e._SessionID = sessionID;
                e._IdPServiceIndex = idPServiceIndex;
                e._NameID = nameID;
                e._SessionIndex = sessionIndex;
                e._Secondary = secondary;
                e._RelayState = relayState[0];

                try
                {
                    this.OnUserLogoutStart(this, e);
                }
                catch (System.Exception ex)
                {
                    Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the UserLogoutStart event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        SAMLSPServerErrorEventArgs args = new SAMLSPServerErrorEventArgs();
                        args._ErrorCode = err.GetErrorCode();
                        args._Description = err.GetDescription();
                        OnError(this, args);
                    }
                    this.obj.SetError(err);
                }
                relayState[0] = e._RelayState;
            }
        }
        #endregion
        /// <summary>
        /// Backed by the host's GetSigningKey and SetSigningKey. The getter wraps the key in a new
        /// CryptoKey on every read, so two reads return distinct wrapper objects; null from the
        /// host stays null. The setter unwraps the value or passes null through, and host errors
        /// surface as SecureBlackboxSAMLSPServerException.
        /// </summary>
        [Description("Contains a private key to sign the redirect binding requests.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("SAMLSPServer")]
        public CryptoKey BindingKey
        {
            get
            {
                try
                {
                    Core.CryptoKey2 key = this.obj.GetSigningKey();
                    return key == null ? null : new CryptoKey(key);

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
            set
            {
                try
                {
                    this.obj.SetSigningKey((value == null) ? null : value.Unwrap());
                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
        }


        /// <summary>
        /// Designers call this to decide whether to write the property out. It reads BindingKey,
        /// which goes to the host, so a host error raised during serialization arrives as
        /// SecureBlackboxSAMLSPServerException.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeBindingKey()
        {
            return BindingKey != null;
        }
        /// <summary>
        /// Backed by the host's GetEncryptionCertificate and SetEncryptionCertificate; each read
        /// builds a new Certificate wrapper, and null passes through in both directions.
        /// </summary>
        [Description("The certificate to be used to decrypt assertions.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("SAMLSPServer")]
        public Certificate DecryptionCertificate
        {
            get
            {
                try
                {
                    Core.CertificateEntry cert = this.obj.GetEncryptionCertificate();
                    return cert == null ? null : new Certificate(cert);

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
            set
            {
                try
                {
                    this.obj.SetEncryptionCertificate((value == null) ? null : value.Unwrap());
                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
        }


        /// <summary>
        /// Non-null means the designer writes the property out; the check itself calls the host
        /// through the getter.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeDecryptionCertificate()
        {
            return DecryptionCertificate != null;
        }
        /// <summary>
        /// Has no setter, so these settings can be changed from outside only through the members of
        /// the returned object; a null from the host yields null.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(true)]
        [ReadOnly(true)]
        [Category("SAMLSPServer")]
        [Description("Provides access to external signing and DC parameters.")]
        public ExternalCrypto ExternalCrypto
        {
            get
            {
                try
                {
                    Core.ExternalCryptoSettings settings = this.obj.GetDetails();
                    return settings == null ? null : new ExternalCrypto(settings);

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
        }


        /// <summary>
        /// Returns false unconditionally, so designers never write the property value itself.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeExternalCrypto()
        {
            return false;
        }
        /// <summary>
        /// Getter only. Like every list property in this class, it reports host errors as the base
        /// SecureBlackboxException rather than SecureBlackboxSAMLSPServerException, so a catch of
        /// the narrower type does not see them. Getter-only lists build their wrapper with true as
        /// the second argument; lists with setters pass false.
        /// </summary>
        [Description("Populates a list of services supported by the IdP.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("SAMLSPServer")]
        public SAMLServiceInfoList IdPServices
        {
            get
            {
                try
                {
                    Core.SamlServiceInfoCollection services = this.obj.GetIdpServices();
                    return services == null ? null : new SAMLServiceInfoList(services, true, 0);

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxException(err);
                }
            }
        }


        /// <summary>
        /// Read-only view built from the host's GetLocalEntity; a new SAMLEntity wrapper is created
        /// on each read.
        /// </summary>
        [Description("Populates a list of SAML IdP entity settings.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        [Category("SAMLSPServer")]
        public SAMLEntity IdPSettings
        {
            get
            {
                try
                {
                    Core.SamlEntityData entity = this.obj.GetLocalEntity();
                    return entity == null ? null : new SAMLEntity(entity);

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
        }


        /// <summary>
        /// Returns false unconditionally, so designers never write IdPSettings out.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeIdPSettings()
        {
            return false;
        }
        /// <summary>
        /// The setter hands the host the underlying object of the given list after casting it to
        /// Core.CertificateList2. A list whose underlying object is another type fails that cast
        /// with InvalidCastException, which is not a SecureBlackboxException2 and so is not
        /// wrapped. Null is passed to the host as null.
        /// </summary>
        [Description("Additional certificates for chain validation.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("SAMLSPServer")]
        public CertificateList KnownCertificates
        {
            get
            {
                try
                {
                    Core.CertificateList2 certs = this.obj.GetCertificatesLink();
                    return certs == null ? null : new CertificateList(certs, false, 0);

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxException(err);
                }
            }
            set
            {
                try
                {
                    this.obj.SetCertificatesLink(value == null ? null : ((Core.CertificateList2)value.GetUnderlyingObject()));

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxException(err);
                }
            }
        }


        /// <summary>
        /// Same scheme as KnownCertificates with Core.CryptoKeyCollection as the cast target; the
        /// getter wraps the host's GetKeysLink result with false as the second argument.
        /// </summary>
        [Description("Public keys for low-level signature validation.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("SAMLSPServer")]
        public CryptoKeyList KnownKeys
        {
            get
            {
                try
                {
                    Core.CryptoKeyCollection keys = this.obj.GetKeysLink();
                    return keys == null ? null : new CryptoKeyList(keys, false, 0);

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxException(err);
                }
            }
            set
            {
                try
                {
                    this.obj.SetKeysLink(value == null ? null : ((Core.CryptoKeyCollection)value.GetUnderlyingObject()));

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxException(err);
                }
            }
        }


        /// <summary>
        /// Backed by the host's GetMetaSigningCertificate and SetMetaSigningCertificate; each read
        /// builds a new Certificate wrapper.
        /// </summary>
        [Description("Specifies the metadata signing certificate.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("SAMLSPServer")]
        public Certificate MetaSigningCertificate
        {
            get
            {
                try
                {
                    Core.CertificateEntry cert = this.obj.GetMetaSigningCertificate();
                    return cert == null ? null : new Certificate(cert);

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
            set
            {
                try
                {
                    this.obj.SetMetaSigningCertificate((value == null) ? null : value.Unwrap());
                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
        }


        /// <summary>
        /// Non-null means the designer writes the property out; the check goes through the getter
        /// and so through the host.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeMetaSigningCertificate()
        {
            return MetaSigningCertificate != null;
        }
        /// <summary>
        /// Read-only view of the host's GetCurrentConnection. PinClient is the method in this class
        /// that calls the host's LoadConnectionInfo with a connection id.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        [Category("SAMLSPServer")]
        [Description("Populates the pinned client details.")]
        public TLSConnectionInfo PinnedClient
        {
            get
            {
                try
                {
                    Core.ConnectionInfoCore info = this.obj.GetCurrentConnection();
                    return info == null ? null : new TLSConnectionInfo(info);

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
        }


        /// <summary>
        /// Returns false unconditionally, so the pinned connection is never serialized.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializePinnedClient()
        {
            return false;
        }
        /// <summary>
        /// Read from the host's GetConnectionCertificates on every access; getter only, so the
        /// wrapper is built with true.
        /// </summary>
        [Description("Contains the certificate chain of the pinned client.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("SAMLSPServer")]
        public CertificateList PinnedClientChain
        {
            get
            {
                try
                {
                    Core.CertificateList2 certs = this.obj.GetConnectionCertificates();
                    return certs == null ? null : new CertificateList(certs, true, 0);

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxException(err);
                }
            }
        }


        /// <summary>
        /// Read-only wrapper over the host's GetArtifacts result, rebuilt on every read.
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("SAMLSPServer")]
        [Description("Provides access to the SAML security properties.")]
        public SAMLSecuritySettings Security
        {
            get
            {
                try
                {
                    Core.SettingsData settings = this.obj.GetArtifacts();
                    return settings == null ? null : new SAMLSecuritySettings(settings);

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
        }


        /// <summary>
        /// Returns false unconditionally.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSecurity()
        {
            return false;
        }
        /// <summary>
        /// Built from the host's GetTrustedStore on each read; getter only, and host errors arrive
        /// as SecureBlackboxException.
        /// </summary>
        [Description("Contains the certificate chain of the message sender.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("SAMLSPServer")]
        public CertificateList SenderChain
        {
            get
            {
                try
                {
                    Core.CertificateList2 certs = this.obj.GetTrustedStore();
                    return certs == null ? null : new CertificateList(certs, true, 0);

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxException(err);
                }
            }
        }

        /// <summary>
        /// Backed by the host's GetSigningCertificate and SetSigningCertificate, separate from the
        /// key behind BindingKey; each read builds a new Certificate wrapper.
        /// </summary>
        [Description("The certificate for signing the SP requests.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("SAMLSPServer")]
        public Certificate SigningCertificate
        {
            get
            {
                try
                {
                    Core.CertificateEntry cert = this.obj.GetSigningCertificate();
                    return cert == null ? null : new Certificate(cert);

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
            set
            {
                try
                {
                    this.obj.SetSigningCertificate((value == null) ? null : value.Unwrap());
                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
        }


        /// <summary>
        /// Non-null means the designer writes the property out; the check calls the host through
        /// the getter.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSigningCertificate()
        {
            return SigningCertificate != null;
        }
        /// <summary>
        /// The setter casts the list's underlying object to Core.CertificateList2 and hands it to
        /// the host's SetSigningCertStore; a list of another underlying type fails the cast with an
        /// unwrapped InvalidCastException.
        /// </summary>
        [Description("The signing certificate chain.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("SAMLSPServer")]
        public CertificateList SigningChain
        {
            get
            {
                try
                {
                    Core.CertificateList2 certs = this.obj.GetSigningCertStore();
                    return certs == null ? null : new CertificateList(certs, false, 0);

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxException(err);
                }
            }
            set
            {
                try
                {
                    this.obj.SetSigningCertStore(value == null ? null : ((Core.CertificateList2)value.GetUnderlyingObject()));

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxException(err);
                }
            }
        }


        /// <summary>
        /// Browsable but read-only; the getter wraps the host's GetServerOptions result in a new
        /// SocketSettings on each read.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(true)]
        [Category("SAMLSPServer")]
        [Description("Manages network connection settings.")]
        [ReadOnly(true)]
        public SocketSettings SocketSettings
        {
            get
            {
                try
                {
                    Core.SocketSettingsStore settings = this.obj.GetServerOptions();
                    return settings == null ? null : new SocketSettings(settings);

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
        }


        /// <summary>
        /// Returns false unconditionally.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSocketSettings()
        {
            return false;
        }
        /// <summary>
        /// Getter only, built from the host's GetSpServices with true as the second argument; host
        /// errors arrive as SecureBlackboxException.
        /// </summary>
        [Description("Populates a list of services supported by the SP.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("SAMLSPServer")]
        public SAMLServiceInfoList SPServices
        {
            get
            {
                try
                {
                    Core.SamlServiceInfoCollection services = this.obj.GetSpServices();
                    return services == null ? null : new SAMLServiceInfoList(services, true, 0);

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxException(err);
                }
            }
        }

        /// <summary>
        /// Read-only wrapper over the host's GetMetadataSource result, rebuilt on each read.
        /// </summary>
        [Description("Populates a list of SAML SP entity settings.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        [Category("SAMLSPServer")]
        public SAMLEntity SPSettings
        {
            get
            {
                try
                {
                    Core.SamlEntityData entity = this.obj.GetMetadataSource();
                    return entity == null ? null : new SAMLEntity(entity);

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
        }


        /// <summary>
        /// Returns false unconditionally.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSPSettings()
        {
            return false;
        }
        /// <summary>
        /// The setter casts the list's underlying object to Core.CertificateList2 for the host's
        /// SetServerCertStore; null passes through, and a mismatched type fails the cast unwrapped.
        /// </summary>
        [Description("The server's TLS certificates.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("SAMLSPServer")]
        public CertificateList TLSServerChain
        {
            get
            {
                try
                {
                    Core.CertificateList2 certs = this.obj.GetServerCertStore();
                    return certs == null ? null : new CertificateList(certs, false, 0);

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxException(err);
                }
            }
            set
            {
                try
                {
                    this.obj.SetServerCertStore(value == null ? null : ((Core.CertificateList2)value.GetUnderlyingObject()));

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxException(err);
                }
            }
        }


        /// <summary>
        /// Browsable but read-only; wraps the host's GetServerProfile result in a new TLSSettings
        /// on each read.
        /// </summary>
        [Browsable(true)]
        [Category("SAMLSPServer")]
        [Description("Manages TLS layer settings.")]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TLSSettings TLSSettings
        {
            get
            {
                try
                {
                    Core.TlsSettingsData settings = this.obj.GetServerProfile();
                    return settings == null ? null : new TLSSettings(settings);

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
        }


        /// <summary>
        /// Returns false unconditionally.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeTLSSettings()
        {
            return false;
        }
        /// <summary>
        /// Read from the host's IsServerActive on every access; this class keeps no flag of its own
        /// for server state.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        [Description("Tells whether the server is active and ready to process requests.")]
        [DefaultValue(false)]
        [Category("SAMLSPServer")]
        public bool Active
        {
            get
            {
                try
                {
                    return this.obj.IsServerActive();

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
        }


        /// <summary>
        /// Like every scalar property below, the value lives only in the host: no local field
        /// mirrors it, no range or format check happens here, and property access does not run the
        /// license gate that operation methods run.
        /// </summary>
        [Description("Base directory on the server.")]
        [Browsable(true)]
        [Category("SAMLSPServer")]
        [DefaultValue("")]
        public string BaseDir
        {
            get
            {
                try
                {
                    return this.obj.GetBasePath();

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
            set
            {
                try
                {
                    this.obj.SetBasePath(value);
                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
        }


        /// <summary>
        /// Stored through the host's GetDirty and SetDirty; the constructor starts it at false,
        /// matching the DefaultValue.
        /// </summary>
        [Category("SAMLSPServer")]
        [DefaultValue(false)]
        [Browsable(true)]
        [Description("Reserved.")]
        public bool FIPSMode
        {
            get
            {
                try
                {
                    return this.obj.GetDirty();

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
            set
            {
                try
                {
                    this.obj.SetDirty(value);
                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
        }


        /// <summary>
        /// No range check is made here; the value goes to the host unchanged. The default 20000
        /// equals 20 seconds.
        /// </summary>
        [DefaultValue(20000)]
        [Browsable(true)]
        [Description("Specifies the handshake timeout in milliseconds.")]
        [Category("SAMLSPServer")]
        public int HandshakeTimeout
        {
            get
            {
                try
                {
                    return this.obj.GetHandshakeTimeout();

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
            set
            {
                try
                {
                    this.obj.SetHandshakeTimeout(value);
                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
        }


        /// <summary>
        /// Passed to and read from the host's Host accessors unchanged; the constructor starts it
        /// as the empty string.
        /// </summary>
        [Browsable(true)]
        [Description("Specifies the host address of the SP server.")]
        [DefaultValue("")]
        [Category("SAMLSPServer")]
        public string Host
        {
            get
            {
                try
                {
                    return this.obj.GetHost();

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
            set
            {
                try
                {
                    this.obj.SetHost(value);
                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
        }


        /// <summary>
        /// Passed to and read from the host's Issuer accessors unchanged; the constructor starts it
        /// as the empty string.
        /// </summary>
        [DefaultValue("")]
        [Browsable(true)]
        [Description("Name identifier of the issuer of the SP's requests.")]
        [Category("SAMLSPServer")]
        public string Issuer
        {
            get
            {
                try
                {
                    return this.obj.GetIssuer();

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
            set
            {
                try
                {
                    this.obj.SetIssuer(value);
                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
        }


        /// <summary>
        /// The constructor sets "/sp/logout", the same value the DefaultValue attribute declares;
        /// both must change together.
        /// </summary>
        [Description("Specifies the location of the logout page.")]
        [DefaultValue("/sp/logout")]
        [Browsable(true)]
        [Category("SAMLSPServer")]
        public string LogoutPage
        {
            get
            {
                try
                {
                    return this.obj.GetLogoutPage();

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
            set
            {
                try
                {
                    this.obj.SetLogoutPage(value);
                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
        }


        /// <summary>
        /// The constructor sets "/sp/metadata", the same value the DefaultValue attribute declares;
        /// both must change together.
        /// </summary>
        [DefaultValue("/sp/metadata")]
        [Description("The SP's metadata location.")]
        [Category("SAMLSPServer")]
        [Browsable(true)]
        public string MetadataURL
        {
            get
            {
                try
                {
                    return this.obj.GetMetadataUrl();

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
            set
            {
                try
                {
                    this.obj.SetMetadataUrl(value);
                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
        }

        /// <summary>
        /// Stored through the host's GetBaseDirectoryFlag and SetBaseDirectoryFlag; the constructor
        /// starts it true. The OnSessionInfoNeeded description ties that event to this mode.
        /// </summary>
        [Description("Enables the Offline mode.")]
        [DefaultValue(true)]
        [Category("SAMLSPServer")]
        [Browsable(true)]
        public bool OfflineMode
        {
            get
            {
                try
                {
                    return this.obj.GetBaseDirectoryFlag();

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
            set
            {
                try
                {
                    this.obj.SetBaseDirectoryFlag(value);
                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
        }


        /// <summary>
        /// No range check happens here; the constructor starts it at 80, matching the DefaultValue
        /// attribute.
        /// </summary>
        [Browsable(true)]
        [Description("Specifies the listening port number.")]
        [DefaultValue(80)]
        [Category("SAMLSPServer")]
        public int Port
        {
            get
            {
                try
                {
                    return this.obj.GetPort();

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
            set
            {
                try
                {
                    this.obj.SetPort(value);
                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
        }


        /// <summary>
        /// The string is passed to the host as is; no splitting or parsing happens in this class.
        /// </summary>
        [Browsable(true)]
        [Description("Specifies the list of protected resources.")]
        [DefaultValue("")]
        [Category("SAMLSPServer")]
        public string ProtectedResources
        {
            get
            {
                try
                {
                    return this.obj.GetProtectedResources();

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
            set
            {
                try
                {
                    this.obj.SetProtectedResources(value);
                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
        }


        /// <summary>
        /// The constructor sets the same value the DefaultValue attribute declares; both must
        /// change together.
        /// </summary>
        [Browsable(true)]
        [Description("Specifies the location to redirect the user on logout.")]
        [Category("SAMLSPServer")]
        [DefaultValue("https://vendor.example")]
        public string RedirectOnLogoutPage
        {
            get
            {
                try
                {
                    return this.obj.GetRedirectOnLogoutPage();

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
            set
            {
                try
                {
                    this.obj.SetRedirectOnLogoutPage(value);
                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
        }


        /// <summary>
        /// Passed to and read from the host's Url accessors unchanged; the constructor starts it as
        /// the empty string.
        /// </summary>
        [Browsable(true)]
        [Description("Specifies the base URL of this SP server.")]
        [Category("SAMLSPServer")]
        [DefaultValue("")]
        public string URL
        {
            get
            {
                try
                {
                    return this.obj.GetUrl();

                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
            set
            {
                try
                {
                    this.obj.SetUrl(value);
                }
                catch (Core.SecureBlackboxException2 err)
                {
                    throw new SecureBlackboxSAMLSPServerException(err);
                }
            }
        }


        #endregion

        #region Methods
        /// <summary>
        /// Every operation method opens with this license gate: while rtk_pass is false it
        /// validates the current rtk and opens the gate on success. If ValidateLicense throws, the
        /// exception reaches the caller, rtk_pass stays false and the next call validates again.
        /// This one then forwards all five arguments to the host's AddIdpService without checking
        /// them.
        /// </summary>
        public void AddIdPService(int service, int bindingType, string location, int priority, int index)
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                this.obj.AddIdpService(service, bindingType, location, priority, index);

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }

        public System.Threading.Tasks.Task AddIdPServiceAsync(int service, int bindingType, string location, int priority, int index)
        {
        if (!rtk_pass)
        {
            { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
            rtk_pass = true;
        }
            // The license gate runs before this guard, so a validation failure throws
            // synchronously without claiming asyncMethodName. A second Async call made before this
            // one finishes throws InvalidOperationException here and never reaches the host.
            if (!String.IsNullOrEmpty(this.asyncMethodName))
                throw new System.InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");

            this.asyncMethodName = "AddIdPServiceAsync";
            // The work runs on the default task scheduler. Its outcome is reported through
            // AddIdPServiceCompleted; with no handler attached, a host error faults the Task.
            return Task.Factory.StartNew(() =>
                {
                    Core.SecureBlackboxException2 error = null;
                    try
                    {
            this.obj.AddIdpService(service, bindingType, location, priority, index);

                    }
                    catch (Core.SecureBlackboxException2 _ex)
                    {
                        // Only host exceptions are captured here and turned into error fields on
                        // the completion event, or rethrown when no handler is attached. Any other
                        // exception faults the Task, and the finally block still runs.
                        error = _ex;
                        if (AddIdPServiceCompleted == null) throw new SecureBlackboxSAMLSPServerException(_ex);
                    }
                    finally
                    {
                        // Cleared before the completion event is raised, so a handler can start
                        // the next Async call from inside the event without hitting the guard.
                        this.asyncMethodName = "";
                        if (AddIdPServiceCompleted != null)
                        {
                            SAMLSPServerAsyncCompletedEventArgs args = new SAMLSPServerAsyncCompletedEventArgs();
                            // On success ErrorCode and Description keep the args' defaults; only a
                            // captured host error fills them.
                            if (error != null)
                            {
                                args._ErrorCode = error.GetErrorCode();
                                args._Description = error.GetDescription();
                            }
                            AddIdPServiceCompleted(this, args);
                        }
                    }
                }
            );
        }
        /// <summary>
        /// Forwards the same five arguments, in order, to the host's AddEndpoint; nothing is
        /// validated here.
        /// </summary>
        public void AddSPService(int service, int bindingType, string location, int priority, int index)
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                this.obj.AddEndpoint(service, bindingType, location, priority, index);

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }

        public System.Threading.Tasks.Task AddSPServiceAsync(int service, int bindingType, string location, int priority, int index)
        {
        if (!rtk_pass)
        {
            { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
            rtk_pass = true;
        }
            if (!String.IsNullOrEmpty(this.asyncMethodName))
                throw new System.InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");

            this.asyncMethodName = "AddSPServiceAsync";
            // Same shape as AddIdPServiceAsync. When AddSPServiceCompleted has a handler, the
            // returned Task completes normally even if AddEndpoint failed, so awaiting the Task
            // alone does not reveal the failure; the args do.
            return Task.Factory.StartNew(() =>
                {
                    Core.SecureBlackboxException2 error = null;
                    try
                    {
            this.obj.AddEndpoint(service, bindingType, location, priority, index);

                    }
                    catch (Core.SecureBlackboxException2 _ex)
                    {
                        error = _ex;
                        // The handler is checked here and again in finally. If the completion
                        // handler throws from the finally block, that exception ends the Task as
                        // faulted.
                        if (AddSPServiceCompleted == null) throw new SecureBlackboxSAMLSPServerException(_ex);
                    }
                    finally
                    {
                        this.asyncMethodName = "";
                        if (AddSPServiceCompleted != null)
                        {
                            SAMLSPServerAsyncCompletedEventArgs args = new SAMLSPServerAsyncCompletedEventArgs();
                            if (error != null)
                            {
                                args._ErrorCode = error.GetErrorCode();
                                args._Description = error.GetDescription();
                            }
                            AddSPServiceCompleted(this, args);
                        }
                    }
                }
            );
        }
        /// <summary>
        /// Forwards to the host's OnSaving; nothing else in this class changes.
        /// </summary>
        public void Cleanup()
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                this.obj.OnSaving();

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }

        public System.Threading.Tasks.Task CleanupAsync()
        {
        if (!rtk_pass)
        {
            { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
            rtk_pass = true;
        }
            // If another Async method is running, this throws before the Task is created and
            // OnSaving is never called; the message names the method still running.
            if (!String.IsNullOrEmpty(this.asyncMethodName))
                throw new System.InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");

            this.asyncMethodName = "CleanupAsync";
            // The host's OnSaving runs on the Task; CleanupCompleted, when attached, reports the
            // outcome after asyncMethodName is reset.
            return Task.Factory.StartNew(() =>
                {
                    Core.SecureBlackboxException2 error = null;
                    try
                    {
            this.obj.OnSaving();

                    }
                    catch (Core.SecureBlackboxException2 _ex)
                    {
                        error = _ex;
                        if (CleanupCompleted == null) throw new SecureBlackboxSAMLSPServerException(_ex);
                    }
                    finally
                    {
                        this.asyncMethodName = "";
                        if (CleanupCompleted != null)
                        {
                            SAMLSPServerAsyncCompletedEventArgs args = new SAMLSPServerAsyncCompletedEventArgs();
                            if (error != null)
                            {
                                args._ErrorCode = error.GetErrorCode();
                                args._Description = error.GetDescription();
                            }
                            CleanupCompleted(this, args);
                        }
                    }
                }
            );
        }
        /// <summary>
        /// Returns a string from the host's HandleConfig, or one special case handled locally.
        /// </summary>
        public string Config(string configurationString)
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            // An exact, case-sensitive match on "NodeID" is answered by
            // NodeInfo.NodeIdentityProvider and never reaches the host; "nodeid" or "NodeID=x" go
            // to HandleConfig like any other string.
            if (configurationString == "NodeID") return NodeInfo.NodeIdentityProvider.GetNodeId();
            try
            {
                return this.obj.HandleConfig(configurationString);

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }
        /// <summary>
        /// Both strings go to the host's DoAction and its result is returned unchanged.
        /// </summary>
        public string DoAction(string actionID, string actionParams)
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                return this.obj.DoAction(actionID, actionParams);

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }
        /// <summary>
        /// Passes the connection id and the forced flag to the host's DisconnectClient; whether the
        /// id is known is decided by the host.
        /// </summary>
        public void DropClient(long connectionId, bool forced)
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                this.obj.DisconnectClient(connectionId, forced);

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }
        /// <summary>
        /// Returns the host's SaveMetadata result; the SP flag is passed through unchanged.
        /// </summary>
        public string ExportSettings(bool SP)
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                return this.obj.SaveMetadata(SP);

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }
        /// <summary>
        /// Returns the byte array from the host's GetSessionState for the given connection and
        /// handle; SetClientBuffer sends bytes to the host's SaveSessionState with the same pair of
        /// arguments.
        /// </summary>
        public byte[] GetClientBuffer(long connectionID, string handle)
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                return this.obj.GetSessionState(connectionID, handle);

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }
        /// <summary>
        /// Reads a named value through the host's GetContactOrganizationValue; SetProviderProperty
        /// writes through the matching setter.
        /// </summary>
        public string GetProviderProperty(string name)
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                return this.obj.GetContactOrganizationValue(name);

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }
        /// <summary>
        /// Returns the bytes from the host's LoadSessionState; requestFilter is passed as given.
        /// </summary>
        public byte[] GetRequestBytes(long connectionID, string requestFilter)
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                return this.obj.LoadSessionState(connectionID, requestFilter);

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }
        /// <summary>
        /// Returns the host's value for the header on that connection; no lookup happens in this
        /// class.
        /// </summary>
        public string GetRequestHeader(long connectionId, string headerName)
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                return this.obj.GetRequestHeader(connectionId, headerName);

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }
        /// <summary>
        /// Reads a response header back from the host; SetResponseHeader writes one through the
        /// host's SetResponseHeader.
        /// </summary>
        public string GetResponseHeader(long connectionId, string headerName)
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                return this.obj.GetResponseHeader(connectionId, headerName);

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }
        /// <summary>
        /// Reads a named value for a session from the host's GetSessionValue; SetSessionProperty
        /// writes through SetSessionValue.
        /// </summary>
        public string GetSessionProperty(string sessionID, string name)
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                return this.obj.GetSessionValue(sessionID, name);

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }
        /// <summary>
        /// Hands the metadata string and the SP flag to the host's LoadMetadata; parsing and any
        /// error come from the host.
        /// </summary>
        public void ImportSettings(string metadata, bool SP)
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                this.obj.LoadMetadata(metadata, SP);

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }
        /// <summary>
        /// Forwards to the host's OnAuthStart with the same arguments in the same order and returns
        /// its int unchanged.
        /// </summary>
        public int InitiateArtifactResolve(long connectionID, string sessionID, int idPServiceIndex, string artifact, string tag)
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                return this.obj.OnAuthStart(connectionID, sessionID, idPServiceIndex, artifact, tag);

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }
        /// <summary>
        /// Forwards all nine arguments, in order, to the host's OnAuthCompleted and returns its int
        /// unchanged; the attribute, name-format and friendly-name strings are passed without
        /// parsing.
        /// </summary>
        public int InitiateAttributeQuery(long connectionID, string sessionID, int idPServiceIndex, string nameID, string nameIDFormat, string attributes, string attrNameFormats, string attrFriendlyNames, string tag)
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                return this.obj.OnAuthCompleted(connectionID, sessionID, idPServiceIndex, nameID, nameIDFormat, attributes, attrNameFormats, attrFriendlyNames, tag);

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }
        /// <summary>
        /// Forwards to the host's InitiateAuth and returns its int; relayState and tag are passed
        /// as given.
        /// </summary>
        public int InitiateAuth(long connectionID, string sessionID, int idPServiceIndex, string nameIDFormat, string relayState, string tag)
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                return this.obj.InitiateAuth(connectionID, sessionID, idPServiceIndex, nameIDFormat, relayState, tag);

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }
        /// <summary>
        /// Forwards to the host's InitiateLogout with the same seven arguments and returns its int.
        /// </summary>
        public int InitiateLogout(long connectionID, string sessionID, int idPServiceIndex, string nameID, string sessionIndex, string relayState, string tag)
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                return this.obj.InitiateLogout(connectionID, sessionID, idPServiceIndex, nameID, sessionIndex, relayState, tag);

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }
        /// <summary>
        /// Returns the host's ListClients string; no parsing happens here.
        /// </summary>
        public string ListClients()
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                return this.obj.ListClients();

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }
        /// <summary>
        /// Calls the host's LoadConnectionInfo for the id; PinnedClient and PinnedClientChain read
        /// connection data back from the host.
        /// </summary>
        public void PinClient(long connectionId)
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                this.obj.LoadConnectionInfo(connectionId);

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }
        /// <summary>
        /// Forwards to the host's OnLogoutStart with the same four arguments and returns its int
        /// unchanged.
        /// </summary>
        public int ProcessArtifact(long connectionID, string sessionID, string request, string tag)
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                return this.obj.OnLogoutStart(connectionID, sessionID, request, tag);

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }
        /// <summary>
        /// Forwards to the host's OnLogoutCompleted2 with the same four arguments and returns its
        /// int unchanged.
        /// </summary>
        public int ProcessArtifactResolveRequest(long connectionID, string sessionID, string request, string tag)
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                return this.obj.OnLogoutCompleted2(connectionID, sessionID, request, tag);

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }
        /// <summary>
        /// Forwards to the host's ProcessAssertion and returns its int unchanged.
        /// </summary>
        public int ProcessAssertion(long connectionID, string sessionID, string request, string tag)
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                return this.obj.ProcessAssertion(connectionID, sessionID, request, tag);

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }
        /// <summary>
        /// Passes the request bytes to the host's ProcessGenericRequest and returns the byte array
        /// it produces.
        /// </summary>
        public byte[] ProcessGenericRequest(long connectionID, byte[] request)
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                return this.obj.ProcessGenericRequest(connectionID, request);

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }
        /// <summary>
        /// Forwards to the host's ProcessLogoutRequest and returns its int unchanged.
        /// </summary>
        public int ProcessLogoutRequest(long connectionID, string sessionID, string request, string tag)
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                return this.obj.ProcessLogoutRequest(connectionID, sessionID, request, tag);

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }
        /// <summary>
        /// Calls only the host's Reset; asyncMethodName, rtk and rtk_pass in this class are left as
        /// they were.
        /// </summary>
        public void Reset()
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                this.obj.Reset();

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }
        /// <summary>
        /// Sends the bytes to the host's SaveSessionState keyed by connection id and handle.
        /// </summary>
        public void SetClientBuffer(long connectionID, string handle, byte[] value)
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                this.obj.SaveSessionState(connectionID, handle, value);

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }
        /// <summary>
        /// Writes the named value through the host's SetContactOrganizationValue.
        /// </summary>
        public void SetProviderProperty(string name, string value)
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                this.obj.SetContactOrganizationValue(name, value);

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }
        /// <summary>
        /// Passes header name and value to the host for that connection.
        /// </summary>
        public void SetResponseHeader(long connectionId, string headerName, string value)
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                this.obj.SetResponseHeader(connectionId, headerName, value);

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }
        /// <summary>
        /// Writes the named value for the session through the host's SetSessionValue.
        /// </summary>
        public void SetSessionProperty(string sessionID, string name, string value)
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                this.obj.SetSessionValue(sessionID, name, value);

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }
        /// <summary>
        /// Calls the host's StartServer directly. It does not consult asyncMethodName, so it can
        /// run while StartAsync or StopAsync is still in flight.
        /// </summary>
        public void Start()
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                this.obj.StartServer();

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }

        public System.Threading.Tasks.Task StartAsync()
        {
        if (!rtk_pass)
        {
            { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
            rtk_pass = true;
        }
            // Example: calling StartAsync twice in a row makes the second call throw "The previous
            // call to 'StartAsync' has not yet completed." until the first Task's finally block
            // has run.
            if (!String.IsNullOrEmpty(this.asyncMethodName))
                throw new System.InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");

            this.asyncMethodName = "StartAsync";
            // StartServer runs on the Task. With StartCompleted attached, a host error shows only
            // in the args and the Task itself completes normally.
            return Task.Factory.StartNew(() =>
                {
                    Core.SecureBlackboxException2 error = null;
                    try
                    {
            this.obj.StartServer();

                    }
                    catch (Core.SecureBlackboxException2 _ex)
                    {
                        error = _ex;
                        if (StartCompleted == null) throw new SecureBlackboxSAMLSPServerException(_ex);
                    }
                    finally
                    {
                        this.asyncMethodName = "";
                        if (StartCompleted != null)
                        {
                            SAMLSPServerAsyncCompletedEventArgs args = new SAMLSPServerAsyncCompletedEventArgs();
                            if (error != null)
                            {
                                args._ErrorCode = error.GetErrorCode();
                                args._Description = error.GetDescription();
                            }
                            StartCompleted(this, args);
                        }
                    }
                }
            );
        }
        /// <summary>
        /// Calls the host's StopServer directly, without the asyncMethodName guard.
        /// </summary>
        public void Stop()
        {
            if (!rtk_pass)
            {
                { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
                rtk_pass = true;
            }
            try
            {
                this.obj.StopServer();

            }
            catch (Core.SecureBlackboxException2 err)
            {
                throw new SecureBlackboxSAMLSPServerException(err);
            }
        }

        /// <summary>
        /// Shares the single-flight guard with the other *Async methods. Errors are reported
        /// through StopCompleted, or fault the Task when no handler is attached.
        /// </summary>
        public System.Threading.Tasks.Task StopAsync()
        {
        if (!rtk_pass)
        {
            { Core.RuntimeLicenseStore.ValidateLicense(802, typeof(SAMLSPServer), rtk); }
            rtk_pass = true;
        }
            // While StartAsync is still running this throws, and StopServer is not called; the
            // caller has to wait for StartCompleted or the Task first.
            if (!String.IsNullOrEmpty(this.asyncMethodName))
                throw new System.InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");

            this.asyncMethodName = "StopAsync";
            return Task.Factory.StartNew(() =>
                {
                    Core.SecureBlackboxException2 error = null;
                    try
                    {
            this.obj.StopServer();

                    }
                    catch (Core.SecureBlackboxException2 _ex)
                    {
                        error = _ex;
                        if (StopCompleted == null) throw new SecureBlackboxSAMLSPServerException(_ex);
                    }
                    finally
                    {
                        // Reset before StopCompleted runs, so inside that handler asyncMethodName
                        // is already empty.
                        this.asyncMethodName = "";
                        if (StopCompleted != null)
                        {
                            SAMLSPServerAsyncCompletedEventArgs args = new SAMLSPServerAsyncCompletedEventArgs();
                            if (error != null)
                            {
                                args._ErrorCode = error.GetErrorCode();
                                args._Description = error.GetDescription();
                            }
                            StopCompleted(this, args);
                        }
                    }
                }
            );
        }

        #endregion

        #region Delegates

        /// <summary>
        /// Each delegate takes the sender, which the Fire and Async code always passes as this
        /// component, plus a type-specific args object; the five completion delegates share
        /// SAMLSPServerAsyncCompletedEventArgs.
        /// </summary>
        public delegate void OnAcceptHandler(object sender, SAMLSPServerAcceptEventArgs e);
        public delegate void OnAddIdPServiceCompletedHandler(object sender, SAMLSPServerAsyncCompletedEventArgs e);
        public delegate void OnAddSPServiceCompletedHandler(object sender, SAMLSPServerAsyncCompletedEventArgs e);
        public delegate void OnArtifactReceivedHandler(object sender, SAMLSPServerArtifactReceivedEventArgs e);
        public delegate void OnArtifactResolveRequestPreparedHandler(object sender, SAMLSPServerArtifactResolveRequestPreparedEventArgs e);
        public delegate void OnArtifactResolveRequestReceivedHandler(object sender, SAMLSPServerArtifactResolveRequestReceivedEventArgs e);
        public delegate void OnAssertionReceivedHandler(object sender, SAMLSPServerAssertionReceivedEventArgs e);
        public delegate void OnAttributeQueryPreparedHandler(object sender, SAMLSPServerAttributeQueryPreparedEventArgs e);
        public delegate void OnAuthnRequestPreparedHandler(object sender, SAMLSPServerAuthnRequestPreparedEventArgs e);
        public delegate void OnCleanupCompletedHandler(object sender, SAMLSPServerAsyncCompletedEventArgs e);
        public delegate void OnConnectHandler(object sender, SAMLSPServerConnectEventArgs e);
        public delegate void OnDisconnectHandler(object sender, SAMLSPServerDisconnectEventArgs e);
        public delegate void OnEncryptedHandler(object sender, SAMLSPServerEncryptedEventArgs e);
        public delegate void OnErrorHandler(object sender, SAMLSPServerErrorEventArgs e);
        public delegate void OnExternalSignHandler(object sender, SAMLSPServerExternalSignEventArgs e);
        public delegate void OnLogoutRequestPreparedHandler(object sender, SAMLSPServerLogoutRequestPreparedEventArgs e);
        public delegate void OnLogoutRequestReceivedHandler(object sender, SAMLSPServerLogoutRequestReceivedEventArgs e);
        public delegate void OnLogoutResponsePreparedHandler(object sender, SAMLSPServerLogoutResponsePreparedEventArgs e);
        public delegate void OnLogoutResponseReceivedHandler(object sender, SAMLSPServerLogoutResponseReceivedEventArgs e);
        public delegate void OnNotificationHandler(object sender, SAMLSPServerNotificationEventArgs e);
        public delegate void OnProcessingCompletedHandler(object sender, SAMLSPServerProcessingCompletedEventArgs e);
        public delegate void OnReadArtifactHandler(object sender, SAMLSPServerReadArtifactEventArgs e);
        public delegate void OnResourceCloseHandler(object sender, SAMLSPServerResourceCloseEventArgs e);
        public delegate void OnResourceOpenHandler(object sender, SAMLSPServerResourceOpenEventArgs e);
        public delegate void OnResourceReadHandler(object sender, SAMLSPServerResourceReadEventArgs e);
        public delegate void OnResourceRequestHandler(object sender, SAMLSPServerResourceRequestEventArgs e);
        public delegate void OnResourceWriteHandler(object sender, SAMLSPServerResourceWriteEventArgs e);
        public delegate void OnSAMLMessagePreparedHandler(object sender, SAMLSPServerSAMLMessagePreparedEventArgs e);
        public delegate void OnSAMLMessageReceivedHandler(object sender, SAMLSPServerSAMLMessageReceivedEventArgs e);
        public delegate void OnSessionCreatedHandler(object sender, SAMLSPServerSessionCreatedEventArgs e);
        public delegate void OnSessionDestroyedHandler(object sender, SAMLSPServerSessionDestroyedEventArgs e);
        public delegate void OnSessionEventHandler(object sender, SAMLSPServerSessionEventEventArgs e);
        public delegate void OnSessionInfoNeededHandler(object sender, SAMLSPServerSessionInfoNeededEventArgs e);
        public delegate void OnSessionStateRetrieveHandler(object sender, SAMLSPServerSessionStateRetrieveEventArgs e);
        public delegate void OnSessionStateSaveHandler(object sender, SAMLSPServerSessionStateSaveEventArgs e);
        public delegate void OnSignatureFoundHandler(object sender, SAMLSPServerSignatureFoundEventArgs e);
        public delegate void OnSignatureValidatedHandler(object sender, SAMLSPServerSignatureValidatedEventArgs e);
        public delegate void OnStartCompletedHandler(object sender, SAMLSPServerAsyncCompletedEventArgs e);
        public delegate void OnStopCompletedHandler(object sender, SAMLSPServerAsyncCompletedEventArgs e);
        public delegate void OnSupercoreInterceptHandler(object sender, SAMLSPServerSupercoreInterceptEventArgs e);
        public delegate void OnTLSCertValidateHandler(object sender, SAMLSPServerTLSCertValidateEventArgs e);
        public delegate void OnTLSEstablishedHandler(object sender, SAMLSPServerTLSEstablishedEventArgs e);
        public delegate void OnTLSHandshakeHandler(object sender, SAMLSPServerTLSHandshakeEventArgs e);
        public delegate void OnTLSPSKHandler(object sender, SAMLSPServerTLSPSKEventArgs e);
        public delegate void OnTLSShutdownHandler(object sender, SAMLSPServerTLSShutdownEventArgs e);
        public delegate void OnUserAuthCompletedHandler(object sender, SAMLSPServerUserAuthCompletedEventArgs e);
        public delegate void OnUserAuthFailedHandler(object sender, SAMLSPServerUserAuthFailedEventArgs e);
        public delegate void OnUserAuthStartHandler(object sender, SAMLSPServerUserAuthStartEventArgs e);
        public delegate void OnUserLogoutCompletedHandler(object sender, SAMLSPServerUserLogoutCompletedEventArgs e);
        public delegate void OnUserLogoutStartHandler(object sender, SAMLSPServerUserLogoutStartEventArgs e);

        #endregion
    }
}
