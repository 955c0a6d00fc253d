/*
 * Runs a SAML identity provider around a TElSimpleSAMLIdPServer. ResetServer builds the server
 * over in-memory session, credential and artifact stores and subscribes the Handle* methods, which
 * forward each server event to the IvZ eventSink and copy the sink's answers back through arrays.
 * Setters and name/value accessors collect configuration, and BE pushes it onto the server (TLS
 * and signing stores, certificates, endpoints, users) before activating it, while BV deactivates
 * it and clears the stores. Resource requests are served from disk through fileSystem or, when a
 * thread sets CustomResponse, through the sink and resourceBuffers. Metadata can be imported for
 * the provider itself or for service providers, and exported with Bh.
 */
namespace talvilin
{
	using System;
	using System.Collections;

    /// <summary>
    /// The handlers share one pattern. Connection id and session id come from the sender when it is
    /// a session thread of the expected type, and default to -1 and an empty string otherwise. The
    /// sink call is skipped when eventSink is null. IdP-specific details such as entity id, login
    /// and session index are read from the thread's IdentityProvider and its CurrentSession or
    /// CurrentSP, each behind a null check, so a missing session leaves those values empty.
    /// </summary>
    public class IuN : Ixa
    {
        /// <summary>
        /// Assigned only in the constructor, and only when the owner object is an IvZ. With any
        /// other owner it stays null for the object's whole life, and every handler that checks it
        /// then skips the sink and leaves its ref parameters as the server passed them.
        /// </summary>
        protected IvZ eventSink;
        // file system
        protected SBDiskFSAdapter.TElDiskFileSystemAdapter fileSystem;

        // file buffer
        protected ON resourceBuffers;

        /// <summary>
        /// Recreated by ResetServer on every reset, and only a server built there has the handlers
        /// attached. The getters and setters below read and write its properties directly, so they
        /// need the constructor to have run ResetServer first.
        /// </summary>
        protected SBSAMLIdentityProvider.TElSimpleSAMLIdPServer server;

        protected SBXMLSAMLCommon.TElCustomSessionManager sessionManager;

        /// <summary>
        /// Created as a password memory source whose OnValidateCredential is routed to
        /// HandleValidateCredential. ApplyServiceSettings fills it with each user's login and BN()
        /// value, plus an email identifier when one exists. ResetServer clears it before the new
        /// server receives it.
        /// </summary>
        protected SBSAMLIdentityProvider.TElSAMLIDPCustomAuthSource authSource;

        /// <summary>
        /// In-memory artifact store shared with every server that ResetServer creates and cleared
        /// at each reset, so no artifact survives a reset.
        /// </summary>
        protected SBXMLSAMLCommon.TElCustomArtifactStorage artifactStorage;

        /// <summary>
        /// Owned list that g(INj) fills from the caller's list. BE copies it into tlsCertStorage
        /// with IIb.R only when U() reports more than zero entries, so an empty list leaves
        /// server.CertStorage untouched.
        /// </summary>
        protected INj tlsCertificates;

        /// <summary>
        /// Either null or the same object as tlsCertificates. V() returns this field, so callers
        /// see null until g has accepted a list, and again after g or ResetServer clears it.
        /// </summary>
        protected INj tlsCertificatesRef;

        /// <summary>
        /// The storage BE actually hands to the server as CertStorage. BV clears it after stopping
        /// and ResetServer clears it as well.
        /// </summary>
        protected SBCustomCertStorage.TElMemoryCertStorage tlsCertStorage;

        /// <summary>
        /// Owned signing chain filled by x(INj). BE copies it into signingChainStorage when it is
        /// non-empty, and HandleSignatureHandlerPrepared attaches signingChainStorage to outgoing
        /// signatures when Bt() reports entries.
        /// </summary>
        protected INj signingChain;
        /// <summary>
        /// Null or the same object as signingChain; f() and Bt() return it.
        /// </summary>
        protected INj signingChainRef;
        /// <summary>
        /// Filled from signingChain in BE and set as server.SigningCertStorage; cleared by BV and
        /// ResetServer.
        /// </summary>
        protected SBCustomCertStorage.TElMemoryCertStorage signingChainStorage;

        /// <summary>
        /// Each certificate is held as an owned INu plus a Ref field that is either null or that
        /// same INu. The setters pass incoming values to the owned object's Dv instead of keeping
        /// the caller's instance. ApplyCertificates pushes a certificate to the server only when
        /// its Ref is non-null.
        /// </summary>
        protected INu signingCertificate;
        /// <summary>
        /// Returned by BP(); null means no signing certificate is set.
        /// </summary>
        protected INu signingCertificateRef;
        /// <summary>
        /// Encryption certificate pair. It is set by Z and read by BB(), and ReadIdPSettings also
        /// fills it from the server after own metadata is loaded.
        /// </summary>
        protected INu encryptionCertificate;
        protected INu encryptionCertificateRef;
        /// <summary>
        /// Metadata signing certificate pair. eO also turns server.SignMetadata on or off according
        /// to whether this Ref is set.
        /// </summary>
        protected INu metaSigningCertificate;
        protected INu metaSigningCertificateRef;
        /// <summary>
        /// Confirmation certificate pair, set only through ep and applied as
        /// server.ConfirmationCertificate.
        /// </summary>
        protected INu confirmationCertificate;
        protected INu confirmationCertificateRef;


        /// <summary>
        /// User list. HandleValidateCredential checks logins against it, and ApplyServiceSettings
        /// copies every entry into authSource.
        /// </summary>
        protected IhQ users;

        /// <summary>
        /// Service provider registrations kept alongside the server's own provider list. V requires
        /// both to hold the same count, and h, V and Bm add to both together.
        /// </summary>
        protected Ixv serviceProviders;

        /// <summary>
        /// When true, BE neither requires a base path nor activates the server, and BD, BY and GG
        /// do not insist on an active server.
        /// </summary>
        protected bool offlineMode;

        /// <summary>
        /// Reachable only through the TempPath name in Dk and I; ResetServer empties it.
        /// </summary>
        protected string tempPath;

        /// <summary>
        /// Copied to server.SocketSettings.DualStack by BE; ResetServer sets it back to false.
        /// </summary>
        protected bool dualStack;

        /// <summary>
        /// Mapped by BE: 0 disables client authentication, 1 enables it with alRequestCert, and
        /// every other value enables it with alRequireCert.
        /// </summary>
        protected int clientAuthMode;

        /// <summary>
        /// ResetServer resets it with BP(), and BE reads BY() from it for server.UseIPv6. BR
        /// returns this same object, which is reset in place rather than replaced.
        /// </summary>
        protected yI socketSettings;

        /// <summary>
        /// BE calls d(server) on it before setting any other server property; Bk exposes it typed
        /// as sO.
        /// </summary>
        protected Zb tlsSettings;

        /// <summary>
        /// Reset with P() by ResetServer and exposed through Bc.
        /// </summary>
        protected IIN additionalSettings;

        /// <summary>
        /// The organization fields are written into published metadata by HandleMetadataPrepared.
        /// Nothing is emitted unless organizationName is non-empty, and every element added carries
        /// organizationLang as its language.
        /// </summary>
        protected string organizationName;

        protected string organizationDisplayName;

        protected string organizationURL;

        protected string organizationLang;

        /// <summary>
        /// Text that HandleMetadataPrepared splits with ';' as the separator argument and reads as
        /// key=value parts to build one ContactPerson element. An empty value adds no contact.
        /// </summary>
        protected string contactPerson;

        /// <summary>
        /// Information about the last connection passed to eR. It is replaced on each eR call and
        /// set to null by ResetServer.
        /// </summary>
        protected Zk connectionInfo;
        /// <summary>
        /// Client certificate chain of the last connection passed to eR, rebuilt there in the order
        /// the server's storage lists the certificates.
        /// </summary>
        protected INj clientChain;

        /// <summary>
        /// Owned key object, set by eM through Dv. signingKeyRef is null or this object, and
        /// ApplyCertificates uses it only when its d_ is a TElPublicKeyMaterial.
        /// </summary>
        protected fa signingKey;
        protected fa signingKeyRef;

        /// <summary>
        /// Returns the object to a fresh state. Stores and lists are cleared, and the certificate
        /// and key setters are called with null; only then is the previous server released and a
        /// new one built and wired. Each setter returns early when its argument equals the current
        /// Ref, so these calls do nothing when nothing was set. On the constructor's first call all
        /// Refs are null, so eO never reaches server.SignMetadata while server is still null.
        /// </summary>
        private void ResetServer()
        {
            sessionManager.Clear();
            authSource.Clear();
            artifactStorage.Clear();
            resourceBuffers.h();
            // The owned certificate lists are emptied in place and their Ref fields set to null,
            // so V() and f() report nothing set afterwards.
            this.tlsCertificates.Clear();
            tlsCertificatesRef = null;
            tlsCertStorage.Clear();
            signingChain.Clear();
            signingChainRef = null;
            signingChainStorage.Clear();
            // These setter calls only act when the matching Ref is currently set, because each
            // setter returns when its value equals the Ref.
            j((INu) null);
            Z((INu) null);
            eO(null);
            ep(null);
            eM(null);
            // Users, service provider registrations and the client chain are cleared. The new
            // server below also starts with no service providers.
            users.Clear();
            serviceProviders.Clear();
            clientChain.Clear();
            connectionInfo = null;
            // Skipped on the constructor's call, which sets server to null first. On later resets
            // the old server goes to Ol.f before the replacement is assigned.
            if (server != null) {
                object oldServer = server;
                Ol.f(ref oldServer);
                server = (SBSAMLIdentityProvider.TElSimpleSAMLIdPServer) oldServer;
            }
            // The new server gets the same sessionManager, authSource and artifactStorage objects
            // that were cleared above, so no session, credential or artifact from before the reset
            // reaches it.
            server = new SBSAMLIdentityProvider.TElSimpleSAMLIdPServer();
            server.SessionManager = sessionManager;
            server.AuthSource = authSource;
            server.ArtifactStorage = artifactStorage;
            // Every server event is routed to a Handle* method of this object. A new subscription
            // needs a handler whose signature matches the delegate exactly.
            server.OnAccept += new SBTCPServer.TSBTCPServerAcceptEvent(HandleAccept);
            server.OnConnect += new SBTCPServer.TSBTCPServerConnectEvent(HandleConnect);
            server.OnDisconnect += new SBTCPServer.TSBTCPServerDisconnectEvent(HandleDisconnect);
            server.OnSSLError += new SBUtils.TSBErrorEvent(HandleSSLError);
            // OnSessionCreate and OnSessionDestroy share one handler, which picks the sink call
            // from the session's Stage.
            server.OnSessionCreate += new SBXMLSAMLCommon.TSBSAMLSessionEvent(HandleSessionCreateDestroy);
            server.OnSessionDestroy += new SBXMLSAMLCommon.TSBSAMLSessionEvent(HandleSessionCreateDestroy);
            server.OnMetadataPrepared += new SBXMLSAMLCommon.TSBSAMLMetadataPreparedEvent(HandleMetadataPrepared);
            server.OnBindingXMLPrepared += new SBXMLSAMLBind.TSBSAMLBindingXMLPreparedEvent(HandleBindingXMLPrepared);
            server.OnBindingXMLReceived += new SBXMLSAMLBind.TSBSAMLBindingXMLReceivedEvent(HandleBindingXMLReceived);
            server.OnVerifyCredentials += new SBXMLSAMLCommon.TSBSAMLVerifyCredentialsEvent(HandleVerifyCredentials);
            server.OnListeningStarted += new SBTCPServer.TSBTCPServerListeningStartedEvent(HandleListeningStarted);
            server.OnListeningStopped += new SBTCPServer.TSBTCPServerListeningStoppedEvent(HandleListeningStopped);
            server.OnException += new SBTCPServer.TSBTCPServerInternalExceptionEvent(HandleServerException);
            server.OnSAMLMessageReceived += new SBXMLSAMLCommon.TSBSAMLMessageReceivedEvent(HandleSAMLMessageReceived);
            server.OnSAMLMessagePrepared += new SBXMLSAMLCommon.TSBSAMLMessagePreparedEvent(HandleSAMLMessagePrepared);
            server.OnSessionInfoNeeded += new SBXMLSAMLCommon.TSBSAMLSessionInfoNeededEvent(HandleSessionInfoNeeded);
            server.OnSaveSessionState += new SBXMLSAMLCommon.TSBSAMLSaveSessionStateEvent(HandleSaveSessionState);
            server.OnRetrieveSessionState += new SBXMLSAMLCommon.TSBSAMLRetrieveSessionStateEvent(HandleRetrieveSessionState);
            server.OnChangeSessionStage += new SBSAMLIdentityProvider.TSBSAMLChangeIDPSessionStageEvent(HandleChangeSessionStage);
            server.OnLoginFormPrepared += new SBSAMLIdentityProvider.TSBSAMLIdPLoginFormPreparedEvent(HandleLoginFormPrepared);
            server.OnAssertionPrepared += new SBSAMLIdentityProvider.TSBSAMLIdPAssertionPreparedEvent(HandleAssertionPrepared);
            server.OnAuthnRequestReceived += new SBSAMLIdentityProvider.TSBSAMLIdPAuthnRequestReceivedEvent(HandleAuthnRequestReceived);
            server.OnLoginFormReceived += new SBSAMLIdentityProvider.TSBSAMLIdPLoginFormReceivedEvent(HandleLoginFormReceived);
            server.OnChooseAuthnContext += new SBSAMLIdentityProvider.TSBSAMLChooseAuthnContextEvent(HandleChooseAuthnContext);
            server.OnAuthnContextAttemptFailed += new SBSAMLIdentityProvider.TSBSAMLAuthnContextAttemptFailedEvent(HandleAuthnContextAttemptFailed);
            server.OnAuthnContextAttemptSucceeded += new SBSAMLIdentityProvider.TSBSAMLAuthnContextAttemptSucceededEvent(HandleAuthnContextAttemptSucceeded);
            server.OnLogoutRequestReceived += new SBSAMLIdentityProvider.TSBSAMLIdPLogoutRequestReceivedEvent(HandleLogoutRequestReceived);
            server.OnLogoutResponsePrepared += new SBSAMLIdentityProvider.TSBSAMLIdPLogoutResponsePreparedEvent(HandleLogoutResponsePrepared);
            server.OnLogoutCompleted += new SBSAMLIdentityProvider.TSBSAMLIdPLogoutCompletedEvent(HandleLogoutCompleted);
            // Only the preparation of signature handlers is subscribed here. The per-handler
            // events for found, validated and completed signatures and for prepared signers are
            // attached to each handler object inside HandleSignatureHandlerPrepared.
            server.OnSignatureHandlerPrepared += new SBXMLSAMLCommon.TSBSAMLSignatureHandlerPreparedEvent(HandleSignatureHandlerPrepared);
            server.OnRedirectSignatureFound += new SBXMLSAMLCommon.TSBSAMLRedirectSignatureFoundEvent(HandleRedirectSignatureFound);
            server.OnRedirectSignatureValidated += new SBXMLSAMLCommon.TSBSAMLRedirectSignatureValidatedEvent(HandleRedirectSignatureValidated);
            // The resource events form an open, read, write, close cycle around the handle object
            // that HandleResourceOpen returns. Each later handler branches on whether that handle
            // is an Ixx.
            server.OnResourceRequested += new SBXMLSAMLCommon.TSBSAMLResourceRequestedEvent(HandleResourceRequested);
            server.OnResourceOpen += new SBXMLSAMLCommon.TSBSAMLResourceOpenEvent(HandleResourceOpen);
            server.OnResourceRead += new SBXMLSAMLCommon.TSBSAMLResourceReadEvent(HandleResourceRead);
            server.OnResourceWrite += new SBXMLSAMLCommon.TSBSAMLResourceWriteEvent(HandleResourceWrite);
            server.OnResourceClose += new SBXMLSAMLCommon.TSBSAMLResourceCloseEvent(HandleResourceClose);
            server.OnServiceProviderInfoUpdate += new SBSAMLIdentityProvider.TSBSAMLIdPServiceProviderInfoUpdateEvent(HandleServiceProviderInfoUpdate);
            server.OnError += new SBXMLSAMLCommon.TSBSAMLErrorEvent(HandleError);
            // The settings objects are reset in place, so references returned earlier by BR, Bk
            // and Bc still point at the objects in use.
            socketSettings.BP();
            tlsSettings.gi();
            additionalSettings.P();
            offlineMode = false;
            tempPath = "";
            dualStack = false;
        }

        /// <summary>
        /// The sink sees the remote address and port and can veto the connection. accept goes out
        /// in a bool array, and the value read back replaces it. With no sink, accept stays as the
        /// server set it.
        /// </summary>
        protected void HandleAccept(object sender, SBSocket.TElSocket socket, ref bool accept)
        {
            if (eventSink != null)
            {
                bool[] acceptRef = Ol.Ia(accept);
                eventSink.FireAccept(socket.RemoteIPAddress, socket.Port, acceptRef);
                accept = Ol.IC(acceptRef);
            }
        }

        /// <summary>
        /// Connect carries its connection id directly, so no sender check is needed here.
        /// </summary>
        protected void HandleConnect(object sender, long connectionId, SBSocket.TElSocket socket)
        {
            if (eventSink != null)
                eventSink.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
        }

        /// <summary>
        /// Disconnect supplies only the sender. An IdP session thread yields its ConnectionId, and
        /// anything else is reported as -1.
        /// </summary>
        protected void HandleDisconnect(object sender)
        {
            if (eventSink != null)
            {
                long connectionId;
                if (sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread)
                    connectionId = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).ConnectionId;
                else
                    connectionId = -1L;
                eventSink.FireDisconnect(connectionId);
            }
        }

        /// <summary>
        /// Asks the sink whether and how to serve a URL. Any SAML session thread supplies the
        /// connection id, and GetSessionId adds the session id only for an IdP thread with a
        /// current session. The method goes out as its HTTP string. handled, allowed,
        /// customResponse and responseCode travel through arrays, and whatever the sink leaves in
        /// them is copied back in the same order for the server to act on.
        /// </summary>
        protected void HandleResourceRequested(object sender, string url, SBHTTPSCommon.TSBHTTPMethod method, ref bool handled, ref bool allowed, ref bool customResponse, ref int responseCode)
        {
            if (eventSink != null)
            {
                long connectionId;
                string sessionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    connectionId = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender).ConnectionId;
                    sessionId = GetSessionId((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender);
                }
                else
                {
                    connectionId = -1L;
                    sessionId = "";
                }
                bool[] handledRef = Ol.Ia(handled);
                bool[] allowedRef = Ol.Ia(allowed);
                bool[] customResponseRef = Ol.Ia(customResponse);
                int[] responseCodeRef = Ol.IN(responseCode);
                eventSink.FireResourceRequest(connectionId, sessionId, url, SBHTTPSCommon.__Global.GetHTTPMethodString(method), handledRef, allowedRef, customResponseRef, responseCodeRef);
                handled = Ol.IC(handledRef);
                allowed = Ol.IC(allowedRef);
                customResponse = Ol.IC(customResponseRef);
                responseCode = Ol.II(responseCodeRef);
            }
        }

        /// <summary>
        /// Produces the handle that the read, write and close handlers later receive. With
        /// CustomResponse on the thread, the sink decides. operation starts at 1, and if
        /// FireResourceOpen leaves it at 1, an Ixx is built from the url, session id, method, a
        /// false M and the resource id the sink returned; any other value gives a null handle.
        /// Otherwise the file at url is opened on disk. With no sink or a non-IdP sender, handle
        /// keeps the value the server passed in.
        /// </summary>
        protected void HandleResourceOpen(object sender, string url, SBHTTPSCommon.TSBHTTPMethod method, ref object handle)
        {
            object fileHandle = null;
            if (eventSink != null && sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread)
            {
                long connectionId = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).ConnectionId;
                string sessionId = GetSessionId((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender);
                if (((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).CustomResponse)
                {
                    // A sink that leaves operation untouched still gets an Ixx handle, because 1
                    // is both the starting value and the accepted one.
                    int[] operation = Ol.IN(1);
                    string[] resourceIdRef = Ol.Ib("");
                    eventSink.FireResourceOpen(connectionId, sessionId, url, SBHTTPSCommon.__Global.GetHTTPMethodString(method), operation, resourceIdRef);
                    if (Ol.II(operation) == 1)
                    {
                        string resourceId = Ol.Iv(resourceIdRef);
                        Ixx resource = new Ixx();
                        resource.B = url;
                        resource.i = sessionId;
                        resource.c = method;
                        resource.M = false;
                        resource.U = resourceId;
                        handle = resource;
                    }
                    else
                        handle = null;
                }
                else
                {
                    int openMode;
                    // Method values 1 and 6 open the file with mode 23 when the provider's
                    // AllowWriting is set; every other case opens with mode 1. A non-zero FileOpen
                    // result gives a null handle rather than an exception.
                    if (((int) method == 1 || (int) method == 6) && ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.AllowWriting)
                        openMode = 23;
                    else
                        openMode = 1;
                    int error = fileSystem.FileOpen(url, (uint) openMode, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref fileHandle);
                    if (error != 0)
                        handle = null;
                    else
                        handle = fileHandle;
                }
            }
        }

        /// <summary>
        /// Fills buffer and sets count to the number of bytes delivered, where 0 means no more
        /// data. For an Ixx handle, bytes kept in resource.u by an earlier call are served first.
        /// Only when none remain is the sink asked for more, and once the sink yields no data,
        /// resource.M is set so later calls return 0 at once. File handles are read through
        /// fileSystem. With no sink or a non-IdP sender, count and buffer are left as passed.
        /// </summary>
        protected void HandleResourceRead(object sender, object handle, ref byte[] buffer, ref int count)
        {
            int error = 0;
            if (eventSink != null && sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread)
            {
                long connectionId = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).ConnectionId;
                string sessionId = GetSessionId((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender);
                if (((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).CustomResponse && handle is Ixx)
                {
                    Ixx resource = (Ixx) handle;
                    byte[] pending = resource.u;
                    int pendingLength;
                    if (pending != null)
                        pendingLength = pending.Length;
                    else
                    {
                        pendingLength = 0;
                    }
                    int chunk;
                    if (pendingLength > 0)
                    {
                        byte[] pendingData = resource.u;
                        int pendingSize;
                        if (pendingData != null)
                            pendingSize = pendingData.Length;
                        else
                        {
                            pendingSize = 0;
                        }
                        // Worked case: 10 pending bytes with count 4 give chunk 4, so count
                        // becomes 4 and resource.u is rebuilt from offset 4 with length 10 - 4 =
                        // 6. A later call with count 16 gives chunk 6 and a remainder of length 0,
                        // so the call after that goes to the sink.
                        chunk = (int) SBUtils.__Global.Min((long) pendingSize, (long) count);
                        count = chunk;
                        Ol.I(resource.u, 0, buffer, 0, chunk);
                        Ixx target = resource;
                        byte[] source = resource.u;
                        int offset = chunk;
                        byte[] sourceData = resource.u;
                        int sourceLength;
                        if (sourceData != null)
                            sourceLength = sourceData.Length;
                        else
                        {
                            sourceLength = 0;
                        }
                        target.u = Ol.i(source, offset, sourceLength - chunk);
                    }
                    else
                    {
                        // A set M means the sink has already signalled the end, so it is not asked
                        // again for this handle.
                        if (resource.M)
                            count = 0;
                        else
                        {
                            // The finally makes resourceBuffers.B run for this connection and
                            // resource id whether the sink returns data, refuses, or throws.
                            try
                            {
                                int[] operation = Ol.IN(1);
                                eventSink.FireResourceRead(connectionId, sessionId, resource.U, count, operation);
                                // Only operation 1 fetches data through resourceBuffers.K for this
                                // connection and resource. Any other value reports count 0 without
                                // setting M, so the next read asks the sink again.
                                if (Ol.II(operation) == 1)
                                {
                                    byte[] data = resourceBuffers.K(connectionId, resource.U);
                                    byte[] dataRef = data;
                                    int dataLength;
                                    if (data != null)
                                        dataLength = dataRef.Length;
                                    else
                                    {
                                        dataLength = 0;
                                    }
                                    // Null or empty data ends the stream: M becomes true and count
                                    // becomes 0.
                                    if (dataLength == 0)
                                    {
                                        resource.M = true;
                                        count = 0;
                                    }
                                    else
                                    {
                                        byte[] dataCopy = data;
                                        int dataSize;
                                        if (data != null)
                                            dataSize = dataCopy.Length;
                                        else
                                        {
                                            dataSize = 0;
                                        }
                                        // Same split as the pending branch. At most count bytes
                                        // are moved into buffer with SBMove, and the rest of data
                                        // goes into resource.u, so a sink may supply more than one
                                        // read's worth at a time. For 3000 bytes and count 1024,
                                        // this call delivers 1024 and the next two calls deliver
                                        // 1024 and 952 from resource.u.
                                        chunk = (int) SBUtils.__Global.Min((long) dataSize, (long) count);
                                        count = chunk;
                                        SBBufferUtils.__Global.SBMove(data, 0, buffer, 0, chunk);
                                        Ixx target = resource;
                                        byte[] source = data;
                                        int offset = chunk;
                                        byte[] sourceData = data;
                                        int sourceLength;
                                        if (data != null)
                                            sourceLength = sourceData.Length;
                                        else
                                        {
                                            sourceLength = 0;
                                        }
                                        target.u = Ol.i(source, offset, sourceLength - chunk);
                                    }
                                }
                                else
                                    count = 0;
                            }
                            finally
                            {
                                resourceBuffers.B(connectionId, resource.U);
                            }
                        }
                    }
                }
                else
                {
                    object fileHandle = handle;
                    // FileRead returns the byte count and reports failure through error; a
                    // non-zero error replaces the count with 0.
                    count = fileSystem.FileRead(fileHandle, buffer, 0, count, ref error);
                    if (error != 0)
                        count = 0;
                }
            }
        }

        /// <summary>
        /// For an Ixx handle, the data is passed to resourceBuffers.d under the connection and
        /// resource id. FireResourceWrite then gives the sink that resource id, and
        /// resourceBuffers.B runs on the same pair in finally. For a file handle, the data is
        /// appended at the end of the file and the position is moved back to the start. With no
        /// sink or a non-IdP sender, nothing is written.
        /// </summary>
        protected void HandleResourceWrite(object sender, object handle, byte[] data)
        {
            int written = 0;
            if (eventSink != null && sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread)
            {
                long connectionId = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).ConnectionId;
                string sessionId = GetSessionId((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender);
                if (((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).CustomResponse && handle is Ixx)
                {
                    Ixx resource = (Ixx) handle;
                    resourceBuffers.d(connectionId, resource.U, data);
                    try
                    {
                        int[] operation = Ol.IN(1);
                        eventSink.FireResourceWrite(connectionId, sessionId, resource.U, operation);
                    }
                    finally
                    {
                        resourceBuffers.B(connectionId, resource.U);
                    }
                }
                else
                {
                    object fileHandle = handle;
                    // Seeking to the end first makes every write an append, whatever was read
                    // before. Seeking back to the start afterwards leaves the handle at offset 0
                    // for the next read.
                    fileSystem.FileSeek(fileHandle, 0L, SBCustomFSAdapter.TSBFileSeekOrigin.sfsoEnd);
                    SBDiskFSAdapter.TElDiskFileSystemAdapter adapter = fileSystem;
                    object target = fileHandle;
                    byte[] source = data;
                    int offset = 0;
                    byte[] sourceData = data;
                    int dataLength;
                    // A null data array is written as zero bytes.
                    if (data != null)
                        dataLength = sourceData.Length;
                    else
                    {
                        dataLength = 0;
                    }
                    adapter.FileWrite(target, source, offset, dataLength, ref written);
                    fileSystem.FileSeek(fileHandle, 0L, SBCustomFSAdapter.TSBFileSeekOrigin.sfsoBegin);
                }
            }
        }

        /// <summary>
        /// Ends the cycle for whichever handle kind HandleResourceOpen produced. An Ixx is reported
        /// to the sink by its resource id and then passed to Ol.f; any other handle is closed
        /// through fileSystem. Nothing happens without a sink or with a non-IdP sender, matching
        /// HandleResourceOpen, which opens nothing in those cases.
        /// </summary>
        protected void HandleResourceClose(object sender, object handle)
        {
            if (eventSink != null && sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread)
            {
                long connectionId = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).ConnectionId;
                string sessionId = GetSessionId((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender);
                if (((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).CustomResponse && handle is Ixx)
                {
                    Ixx resource = (Ixx) handle;
                    eventSink.FireResourceClose(connectionId, sessionId, resource.U);
                    object disposed = resource;
                    Ol.f(ref disposed);
                    resource = (Ixx) disposed;
                    resource = null;
                }
                else
                    fileSystem.FileClose(handle);
            }
        }

        /// <summary>
        /// Fills in a missing encryption certificate while the server updates an SP's info. It
        /// takes the first entry of BX() whose Gs() equals info.EntityID. If that entry's Gq() is
        /// non-empty, gex is scanned for the first item whose mD() equals it, and that item's mI()
        /// becomes the encryption certificate. An info that already has an encryption certificate
        /// is not touched.
        /// </summary>
        protected void HandleServiceProviderInfoUpdate(object sender, SBSAMLIdentityProvider.TElSAMLServiceProviderInfo info)
        {
            if (info.EncryptionCertificate == null)
            {
                // The index loops in this file share one shape. last starts at Count - 1, and the
                // body is skipped when Count is 0 because 0 <= -1 fails. last is then raised by
                // one, so the do/while visits 0 through Count - 1: for Count 3 it runs with 0, 1
                // and 2 and stops when the index reaches 3.
                int lastProvider = BX().get_Count() - 1;
                int providerIndex = 0;
                if (providerIndex <= lastProvider)
                {
                    lastProvider++;
                    do
                    {
                        if (Ol.E(BX().B(providerIndex).Gs(), info.EntityID))
                        {
                            string certificateId = BX().B(providerIndex).Gq();
                            int certificateIdLength;
                            if (certificateId != null)
                                certificateIdLength = certificateId.Length;
                            else
                            {
                                certificateIdLength = 0;
                            }
                            if (certificateIdLength > 0)
                            {
                                int lastCertificate = gex.get_Count() - 1;
                                int certificateIndex = 0;
                                if (certificateIndex <= lastCertificate)
                                {
                                    lastCertificate++;
                                    do
                                    {
                                        if (Ol.E(gex.Y(certificateIndex).mD(), BX().B(providerIndex).Gq()))
                                        {
                                            info.EncryptionCertificate = gex.Y(certificateIndex).mI();
                                            break;
                                        }
                                        certificateIndex++;
                                    }
                                    while ( certificateIndex != lastCertificate );
                                }
                            }
                            // This break leaves the provider loop after the first matching entity,
                            // whether or not a certificate was found for it.
                            break;
                        }
                        providerIndex++;
                    }
                    while ( providerIndex != lastProvider );
                }
            }
        }

        /// <summary>
        /// Reported through the same FireError as HandleError, with an empty description; fatal and
        /// remote pass through unchanged.
        /// </summary>
        protected void HandleSSLError(object sender, int errorCode, bool fatal, bool remote)
        {
            if (eventSink != null)
            {
                long connectionId;
                string sessionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    connectionId = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender).ConnectionId;
                    sessionId = GetSessionId((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender);
                }
                else
                {
                    connectionId = -1L;
                    sessionId = "";
                }
                eventSink.FireError(connectionId, sessionId, errorCode, fatal, remote, "");
            }
        }

        /// <summary>
        /// The session id is added only for an IdP thread with a current session. Errors raised
        /// outside a session thread arrive with -1 and an empty session id.
        /// </summary>
        protected void HandleError(object sender, int errorCode, string description, bool fatal, bool remote)
        {
            if (eventSink != null)
            {
                long connectionId;
                string sessionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    connectionId = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender).ConnectionId;
                    sessionId = GetSessionId((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender);
                }
                else
                {
                    connectionId = -1L;
                    sessionId = "";
                }
                eventSink.FireError(connectionId, sessionId, errorCode, fatal, remote, description);
            }
        }

        /// <summary>
        /// Handles both session creation and destruction. Stage 0 gives FireSessionCreated, Stage
        /// 13 gives FireSessionDestroyed, and any other stage makes no call. Sessions that are not
        /// TElSAMLIDPSession are ignored. The sender is used only for its connection id, with -1
        /// when it is not a session thread.
        /// </summary>
        protected void HandleSessionCreateDestroy(object sender, SBXMLSAMLCommon.TElSAMLSession session)
        {
            SBSAMLIdentityProvider.TElSAMLIDPSession idpSession = session as SBSAMLIdentityProvider.TElSAMLIDPSession;
            SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread thread = sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread;
            if (eventSink == null || idpSession == null)
                return;
            long connectionId = thread != null ? thread.ConnectionId : -1L;
            if ((int) idpSession.Stage == 0)
                eventSink.FireSessionCreated(connectionId, idpSession.Session);
            else if ((int) idpSession.Stage == 13)
                eventSink.FireSessionDestroyed(connectionId, idpSession.Session);
        }

        /// <summary>
        /// Adjusts metadata the server is about to publish, in three steps. Organization and
        /// contact data go into the EntityDescriptor root, and signature settings from
        /// ((Ixa)this).q() go into a signature handler if one is present. Then the serialized XML
        /// is shown to the sink, which may replace it. A root of any other type returns at once
        /// with useOriginal untouched; without a sink, the first two steps still run.
        /// </summary>
        protected void HandleMetadataPrepared(object sender, SBXMLSAMLMetadata.TElSAMLMetadata metadata, ref bool useOriginal)
        {
            if (!(metadata.RootElement is SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement))
                return;
            SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement descriptor = (SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement) metadata.RootElement;
            string orgName = organizationName;
            int orgNameLength;
            if (orgName != null)
                orgNameLength = orgName.Length;
            else
            {
                orgNameLength = 0;
            }
            // The whole organization block depends on organizationName. A display name or URL
            // without a name is never published.
            if (orgNameLength > 0)
            {
                // A new Organization element is assigned, replacing whatever the descriptor
                // already had.
                descriptor.Organization = new SBXMLSAMLMetadata.TElSAMLOrganizationElement();
                SBXMLSAMLMetadata.TElSAMLOrganizationNameElement nameElement = new SBXMLSAMLMetadata.TElSAMLOrganizationNameElement();
                nameElement.Value = organizationName;
                nameElement.Lang = organizationLang;
                descriptor.Organization.OrganizationNames.Add((object) nameElement);
                string displayName = organizationDisplayName;
                int displayNameLength;
                if (displayName != null)
                    displayNameLength = displayName.Length;
                else
                {
                    displayNameLength = 0;
                }
                if (displayNameLength > 0)
                {
                    SBXMLSAMLMetadata.TElSAMLOrganizationDisplayNameElement displayNameElement = new SBXMLSAMLMetadata.TElSAMLOrganizationDisplayNameElement();
                    displayNameElement.Value = organizationDisplayName;
                    displayNameElement.Lang = organizationLang;
                    descriptor.Organization.OrganizationDisplayNames.Add((object) displayNameElement);
                }
                string orgUrl = organizationURL;
                int orgUrlLength;
                if (orgUrl != null)
                    orgUrlLength = orgUrl.Length;
                else
                {
                    orgUrlLength = 0;
                }
                if (orgUrlLength > 0)
                {
                    SBXMLSAMLMetadata.TElSAMLOrganizationURLElement urlElement = new SBXMLSAMLMetadata.TElSAMLOrganizationURLElement();
                    urlElement.Value = organizationURL;
                    urlElement.Lang = organizationLang;
                    descriptor.Organization.OrganizationURLs.Add((object) urlElement);
                }
            }
            // The contact block is independent of the organization block; contactPerson alone
            // decides whether one ContactPerson element is added. For instance, parts with the
            // keys type, company and telephone set the contact type, set Company and add a
            // telephone number.
            string contact = contactPerson;
            int contactLength;
            if (contact != null)
                contactLength = contact.Length;
            else
            {
                contactLength = 0;
            }
            if (contactLength > 0)
            {
                // ContactType starts as sctOther, so a contact with no type part, or whose type
                // values are all unrecognised, is published as other.
                SBXMLSAMLMetadata.TElSAMLContactPersonElement person = new SBXMLSAMLMetadata.TElSAMLContactPersonElement();
                person.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctOther;
                string[] parts = Ol.K(contactPerson, ';', true);
                string[] partsRef = parts;
                int partCount;
                if (parts != null)
                    partCount = partsRef.Length;
                else
                {
                    partCount = 0;
                }
                int lastPart = partCount - 1;
                int partIndex = 0;
                if (partIndex <= lastPart)
                {
                    lastPart++;
                    do
                    {
                        string part = parts[partIndex];
                        int partLength;
                        if (part != null)
                            partLength = part.Length;
                        else
                        {
                            partLength = 0;
                        }
                        // Empty parts are skipped without affecting the contact.
                        if (partLength == 0)
                        {
                        }
                        else
                        {
                            // separator comes from Ol.s with "=". key is built from the part
                            // before separator and value from separator + 1 onward, and the key is
                            // compared, after Ol.Im, with lowercase literals.
                            int separator = Ol.s(parts[partIndex], "=");
                            string key = Ol.T(Ol.h(parts[partIndex], Ol.K(), separator - Ol.B() - 1));
                            string lowerKey = Ol.Im(key);
                            string value = Ol.Z(parts[partIndex], separator + 1);
                            // company, givenname and surname overwrite, so the last occurrence
                            // wins, while each email or telephone part adds another entry. A type
                            // part whose value matches none of the five names leaves ContactType
                            // as it was.
                            if (SBStrUtils.__Global.StringEquals(lowerKey, "type"))
                            {
                                value = Ol.T(Ol.Im(value));
                                if (SBStrUtils.__Global.StringEquals(value, "technical"))
                                    person.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctTechnical;
                                else if (SBStrUtils.__Global.StringEquals(value, "support"))
                                    person.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctSupport;
                                else if (SBStrUtils.__Global.StringEquals(value, "administrative"))
                                    person.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctAdministrative;
                                else if (SBStrUtils.__Global.StringEquals(value, "billing"))
                                    person.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctBilling;
                                else if (SBStrUtils.__Global.StringEquals(value, "other"))
                                    person.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctOther;
                            }
                            else if (SBStrUtils.__Global.StringEquals(lowerKey, "company"))
                                person.Company = value;
                            else if (SBStrUtils.__Global.StringEquals(lowerKey, "email"))
                                person.EmailAddresses.Add(value);
                            else if (SBStrUtils.__Global.StringEquals(lowerKey, "telephone"))
                                person.TelephoneNumbers.Add(value);
                            else if (SBStrUtils.__Global.StringEquals(lowerKey, "givenname"))
                                person.GivenName = value;
                            else if (SBStrUtils.__Global.StringEquals(lowerKey, "surname"))
                                person.SurName = value;
                            else
                            {
                                // Any other key becomes an extension element. A key starting with
                                // "extension." (checked on lowerKey) is cut from Ol.K() + 10, ten
                                // being the length of that prefix. What remains is split at its
                                // last dot: "urn:x.Tag" gives namespace "urn:x" and tag name
                                // "Tag", and a key with no dot gives an empty namespace with the
                                // whole key as tag name. The names come from key, not lowerKey, so
                                // their case is kept.
                                if (SBStrUtils.__Global.StringStartsWith(lowerKey, "extension."))
                                    key = Ol.Z(key, Ol.K() + 10);
                                separator = SBStrUtils.__Global.StringLastIndexOf(key, '.');
                                string tagNamespace, tagName;
                                if (!(separator < 0))
                                {
                                    tagNamespace = SBStrUtils.__Global.StringSubstring(key, 0, separator);
                                    tagName = SBStrUtils.__Global.StringSubstring(key, separator + 1);
                                }
                                else
                                {
                                    tagNamespace = "";
                                    tagName = key;
                                }
                                SBXMLSAMLCore.TElSAMLElement extension = new SBXMLSAMLCore.TElSAMLSimpleValueElement();
                                ((SBXMLSAMLCore.TElSAMLSimpleValueElement) extension).TagName = tagName;
                                ((SBXMLSAMLCore.TElSAMLSimpleValueElement) extension).TagContent = value;
                                ((SBXMLSAMLCore.TElSAMLSimpleValueElement) extension).TagNamespace = tagNamespace;
                                person.Extensions.Add((object) extension);
                            }
                        }
                        partIndex++;
                    }
                    while ( partIndex != lastPart );
                }
                descriptor.ContactPersons.Add((object) person);
            }
            // Signature settings apply only when the metadata has a TElSAMLSignatureHandler. The
            // canonicalization, signature and digest URIs from ((Ixa)this).q() are converted only
            // when non-empty, so empty ones leave the handler's values as they were. Bit 1 of l()
            // sets SignatureAfterIssuer and bit 2 sets SignatureBeforeDescriptor: a value of 3
            // sets both and 0 clears both.
            if (metadata.Handler is SBXMLSAMLCore.TElSAMLSignatureHandler)
            {
                string canonicalization = ((Ixa) this).q().P();
                int canonicalizationLength;
                if (canonicalization != null)
                    canonicalizationLength = canonicalization.Length;
                else
                {
                    canonicalizationLength = 0;
                }
                if (canonicalizationLength > 0)
                    ((SBXMLSAMLCore.TElSAMLSignatureHandler) metadata.Handler).CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(((Ixa) this).q().P());
                ((SBXMLSAMLCore.TElSAMLSignatureHandler) metadata.Handler).SignatureAfterIssuer = (((Ixa) this).q().l() & 1) > 0;
                ((SBXMLSAMLCore.TElSAMLSignatureHandler) metadata.Handler).SignatureBeforeDescriptor = (((Ixa) this).q().l() & 2) > 0;
                string signatureMethod = ((Ixa) this).q().Y();
                int signatureMethodLength;
                if (signatureMethod != null)
                    signatureMethodLength = signatureMethod.Length;
                else
                {
                    signatureMethodLength = 0;
                }
                if (signatureMethodLength > 0)
                    ((SBXMLSAMLCore.TElSAMLSignatureHandler) metadata.Handler).SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(((Ixa) this).q().Y());
                string digestMethod = ((Ixa) this).q().B();
                int digestMethodLength;
                if (digestMethod != null)
                    digestMethodLength = digestMethod.Length;
                else
                {
                    digestMethodLength = 0;
                }
                if (digestMethodLength > 0)
                    ((SBXMLSAMLCore.TElSAMLSignatureHandler) metadata.Handler).DigestMethod = SBXMLSec.__Global.URIToDigestMethod(((Ixa) this).q().B());
            }
            // The metadata is saved to a stream and read back as bytes, with a copy kept as
            // original. The UTF-8 text is then sent with message type "EntityDescriptor", empty
            // ids, and a send flag that starts true; the sink may rewrite both the text and the
            // flag.
            if (eventSink != null)
            {
                System.IO.MemoryStream stream = new System.IO.MemoryStream();
                byte[] content;
                object disposed;
                try
                {
                    metadata.SaveToStream(stream);
                    content = SBStreams.__Global.StreamReadAll(stream);
                }
                finally
                {
                    disposed = stream;
                    Ol.f(ref disposed);
                    stream = (System.IO.MemoryStream) disposed;
                }
                long connectionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                    connectionId = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender).ConnectionId;
                else
                    connectionId = -1L;
                byte[] original = SBBufferUtils.__Global.CloneArray(content);
                string[] contentRef = Ol.Ib(SBStrUtils.__Global.UTF8ToStr(content));
                bool[] sendRef = Ol.Ia(true);
                eventSink.FireSAMLMessagePrepared(connectionId, "", "", "", "", "", "", "EntityDescriptor", contentRef, sendRef);
                content = SBStrUtils.__Global.StrToUTF8(Ol.Iv(contentRef));
                byte[] contentData = content;
                int contentLength;
                if (content != null)
                    contentLength = contentData.Length;
                else
                {
                    contentLength = 0;
                }
                // Empty text from the sink or a cleared send flag sets useOriginal to true.
                // Identical bytes leave useOriginal unchanged. Different bytes are loaded into
                // metadata and set useOriginal to false, unless loading throws, in which case it
                // is set to true and the exception is not passed on.
                if (contentLength > 0 && Ol.IC(sendRef))
                {
                    if (!SBBufferUtils.__Global.CompareContent(content, original))
                    {
                        stream = new System.IO.MemoryStream();
                        try
                        {
                            try
                            {
                                SBStreams.__Global.StreamWrite((System.IO.Stream) stream, content);
                                SBStreams.__Global.SetStreamPosition(stream, 0L);
                                metadata.LoadFromStream(stream);
                                useOriginal = false;
                            }
                            catch (System.Exception)
                            {
                                useOriginal = true;
                            }
                        }
                        finally
                        {
                            disposed = stream;
                            Ol.f(ref disposed);
                            stream = (System.IO.MemoryStream) disposed;
                        }
                    }
                }
                else
                    useOriginal = true;
            }
        }

        /// <summary>
        /// Subscribed with an empty body, so prepared binding XML reaches the server unchanged.
        /// </summary>
        protected void HandleBindingXMLPrepared(object sender, bool isRequest, string relayState, ref string xml)
        {
        }

        /// <summary>
        /// Received binding XML likewise passes through unchanged.
        /// </summary>
        protected void HandleBindingXMLReceived(object sender, bool isRequest, ref string xml)
        {
        }

        /// <summary>
        /// Lets the sink judge a login. valid and identifier go out in arrays, and whatever comes
        /// back becomes the server's answer. The authn context and, when the thread has one, the
        /// current SP's entity id are passed along. Without a sink, both stay as the server passed
        /// them.
        /// </summary>
        protected void HandleVerifyCredentials(object sender, string login, string password, string authnContext, ref bool valid, ref string identifier)
        {
            if (eventSink != null)
            {
                string entityId = "";
                long connectionId;
                string sessionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    connectionId = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender).ConnectionId;
                    sessionId = GetSessionId((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender);
                    if (sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread && ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider != null && ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSP != null)
                        entityId = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSP.EntityID;
                }
                else
                {
                    connectionId = -1L;
                    sessionId = "";
                }
                bool[] validRef = Ol.Ia(valid);
                string[] identifierRef = Ol.Ib(identifier);
                eventSink.FireUserAuthVerifyCredentials(connectionId, sessionId, entityId, login, password, authnContext, validRef, identifierRef);
                valid = Ol.IC(validRef);
                identifier = Ol.Iv(identifierRef);
            }
        }

        /// <summary>
        /// The notification text is the host and port joined with ':', the port going through
        /// Ol.ID.
        /// </summary>
        protected void HandleListeningStarted(object sender, string host, int port)
        {
            if (eventSink != null)
                eventSink.FireNotification("ListeningStarted", host + ":" + Ol.ID(port));
        }

        protected void HandleListeningStopped(object sender, string host, int port)
        {
            if (eventSink != null)
                eventSink.FireNotification("ListeningStopped", host + ":" + Ol.ID(port));
        }

        /// <summary>
        /// The sink receives the code from an EElTCPServerError or ESecureBlackboxError, or
        /// 425721857 for any other exception, marked as non-fatal and remote, with the exception's
        /// message. yW.O is then called with the exception and 425721857 whether or not a sink
        /// exists.
        /// </summary>
        protected void HandleServerException(object sender, Exception error)
        {
            if (eventSink != null)
            {
                long connectionId;
                string sessionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    connectionId = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender).ConnectionId;
                    sessionId = GetSessionId((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender);
                }
                else
                {
                    connectionId = -1L;
                    sessionId = "";
                }
                int errorCode;
                if (error is SBTCPServer.EElTCPServerError)
                    errorCode = ((SBTCPServer.EElTCPServerError) error).ErrorCode;
                else if (error is SBBaseClasses.ESecureBlackboxError)
                    errorCode = ((SBBaseClasses.ESecureBlackboxError) error).ErrorCode;
                else
                    errorCode = 425721857;
                eventSink.FireError(connectionId, sessionId, errorCode, false, true, error.Message);
            }
            yW.O(error, 425721857, "Server listener error");
        }

        /// <summary>
        /// A request is preferred when both a request and a response are given, and only the
        /// response branch fills inResponseTo. With neither, the type, id, issuer and instant stay
        /// empty. The raw xml goes along, and the action the sink returns replaces the server's.
        /// </summary>
        protected void HandleSAMLMessageReceived(object sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType request, SBXMLSAMLProtocol.TElSAMLStatusResponseType response, string xml, ref int action)
        {
            if (eventSink != null)
            {
                long connectionId;
                string sessionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    connectionId = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender).ConnectionId;
                    sessionId = GetSessionId((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender);
                }
                else
                {
                    connectionId = -1L;
                    sessionId = "";
                }
                string messageType = "";
                string messageId = "";
                string issuer = "";
                string issueInstant = "";
                string inResponseTo = "";
                if (request != null)
                {
                    messageType = request.ElementName;
                    messageId = request.ID;
                    if (request.Issuer != null)
                        issuer = request.Issuer.Value;
                    issueInstant = Ol.x(request.IssueInstant);
                }
                else if (response != null)
                {
                    messageType = response.ElementName;
                    messageId = response.ID;
                    if (response.Issuer != null)
                        issuer = response.Issuer.Value;
                    issueInstant = Ol.x(response.IssueInstant);
                    inResponseTo = response.InResponseTo;
                }
                int[] actionRef = Ol.IN(action);
                eventSink.FireSAMLMessageReceived(connectionId, sessionId, messageId, issuer, issueInstant, inResponseTo, "", messageType, xml, false, actionRef);
                action = Ol.II(actionRef);
            }
        }

        /// <summary>
        /// Tells the sink about an outgoing message and lets it rewrite the XML or the send flag.
        /// When a request prompted the message, a canonical copy of that request is included: it is
        /// saved into a fresh DOM document and its outer XML is taken in canonical form. Any
        /// exception there gives an empty requestBody instead of aborting.
        /// </summary>
        protected void HandleSAMLMessagePrepared(object sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType request, SBXMLSAMLCore.TElSAMLElement message, ref string xml, ref bool send)
        {
            if (eventSink != null)
            {
                long connectionId;
                string sessionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    connectionId = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender).ConnectionId;
                    sessionId = GetSessionId((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender);
                }
                else
                {
                    connectionId = -1L;
                    sessionId = "";
                }
                string messageId = "";
                string destination = "";
                string issueInstant = "";
                string requestId;
                SBXMLCore.TElXMLDOMDocument document;
                SBXMLCore.TElXMLDOMElement element;
                string requestBody;
                object disposed;
                if (request != null)
                {
                    requestId = request.ID;
                    try
                    {
                        document = new SBXMLCore.TElXMLDOMDocument();
                        try
                        {
                            element = request.SaveCopyToXML(document, null);
                            document.AppendChild((SBXMLCore.TElXMLDOMNode) element);
                            requestBody = document.DocumentElement.GetOuterXMLCanonical((short) 1);
                        }
                        finally
                        {
                            // The temporary document goes to Ol.f in finally, so this happens on
                            // both the success and the failure path.
                            disposed = document;
                            Ol.f(ref disposed);
                            document = (SBXMLCore.TElXMLDOMDocument) disposed;
                        }
                    }
                    catch (System.Exception)
                    {
                        requestBody = "";
                    }
                }
                else
                {
                    requestId = "";
                    requestBody = "";
                }
                string inResponseTo, messageType;
                // Status responses and requests are read through their own types. Any other
                // element leaves id, destination, issue instant, in-response-to and type empty.
                if (message is SBXMLSAMLProtocol.TElSAMLStatusResponseType)
                {
                    inResponseTo = ((SBXMLSAMLProtocol.TElSAMLStatusResponseType) message).InResponseTo;
                    messageType = ((SBXMLSAMLProtocol.TElSAMLStatusResponseType) message).ElementName;
                    messageId = ((SBXMLSAMLProtocol.TElSAMLStatusResponseType) message).ID;
                    destination = ((SBXMLSAMLProtocol.TElSAMLStatusResponseType) message).Destination;
                    issueInstant = Ol.x(((SBXMLSAMLProtocol.TElSAMLStatusResponseType) message).IssueInstant);
                }
                else if (message is SBXMLSAMLProtocol.TElSAMLRequestAbstractType)
                {
                    inResponseTo = "";
                    messageType = ((SBXMLSAMLProtocol.TElSAMLRequestAbstractType) message).ElementName;
                    messageId = ((SBXMLSAMLProtocol.TElSAMLRequestAbstractType) message).ID;
                    destination = ((SBXMLSAMLProtocol.TElSAMLRequestAbstractType) message).Destination;
                    issueInstant = Ol.x(((SBXMLSAMLProtocol.TElSAMLRequestAbstractType) message).IssueInstant);
                }
                else
                {
                    inResponseTo = "";
                    messageType = "";
                }
                string[] xmlRef = Ol.Ib(xml);
                bool[] sendRef = Ol.Ia(send);
                // The xml and send values the sink leaves behind are the ones handed back to the
                // server.
                eventSink.FireSAMLMessagePrepared(connectionId, sessionId, messageId, destination, issueInstant, inResponseTo, requestBody, messageType, xmlRef, sendRef);
                send = Ol.IC(sendRef);
                xml = Ol.Iv(xmlRef);
            }
        }

        /// <summary>
        /// The sink may supply or change the session info text through the array; without a sink,
        /// the server's value is kept.
        /// </summary>
        protected void HandleSessionInfoNeeded(object sender, ref string sessionInfo)
        {
            if (eventSink != null)
            {
                long connectionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                    connectionId = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender).ConnectionId;
                else
                    connectionId = -1L;
                string[] sessionInfoRef = Ol.Ib(sessionInfo);
                eventSink.FireSessionInfoNeeded(connectionId, sessionInfoRef);
                sessionInfo = Ol.Iv(sessionInfoRef);
            }
        }

        /// <summary>
        /// The session's Save() text goes to the sink under session.Session.
        /// HandleRetrieveSessionState turns text of this kind back into a session when the server
        /// asks for one.
        /// </summary>
        protected void HandleSaveSessionState(object sender, SBXMLSAMLCommon.TElSAMLSession session)
        {
            if (eventSink != null)
            {
                long connectionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                    connectionId = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender).ConnectionId;
                else
                    connectionId = -1L;
                string state = session.Save();
                eventSink.FireSessionStateSave(connectionId, session.Session, state);
            }
        }

        /// <summary>
        /// Rebuilds a session from text the sink returns. Non-empty text is loaded into a new
        /// TElSAMLIDPSession. If Load throws, the new session goes to Ol.f and session takes
        /// whatever Ol.f leaves in the reference. Empty text sets session to null, and without a
        /// sink session is left as the server passed it.
        /// </summary>
        protected void HandleRetrieveSessionState(object sender, string sessionId, ref SBXMLSAMLCommon.TElSAMLSession session)
        {
            if (eventSink != null)
            {
                long connectionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                    connectionId = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender).ConnectionId;
                else
                    connectionId = -1L;
                string[] stateRef = Ol.Ib("");
                eventSink.FireSessionStateRetrieve(connectionId, sessionId, stateRef);
                string state = Ol.Iv(stateRef);
                string stateData = state;
                int stateLength;
                if (state != null)
                    stateLength = stateData.Length;
                else
                {
                    stateLength = 0;
                }
                if (stateLength > 0)
                {
                    session = new SBSAMLIdentityProvider.TElSAMLIDPSession();
                    try
                    {
                        session.Load(state);
                    }
                    catch (System.Exception)
                    {
                        object failed = session;
                        Ol.f(ref failed);
                        session = (SBXMLSAMLCommon.TElSAMLSession) failed;
                    }
                }
                else
                    session = null;
            }
        }

        /// <summary>
        /// Stage is converted by IxI.n before the sink sees it. session must not be null, because
        /// its Session is read without a check.
        /// </summary>
        protected void HandleChangeSessionStage(object sender, SBSAMLIdentityProvider.TElSAMLIDPSession session, SBSAMLIdentityProvider.TSBSAMLIDPStage stage)
        {
            SBSAMLIdentityProvider.TElSAMLIDPSession idpSession = session;
            if (eventSink != null)
            {
                long connectionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                    connectionId = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender).ConnectionId;
                else
                    connectionId = -1L;
                eventSink.FireSessionEvent(connectionId, idpSession.Session, IxI.n(stage));
            }
        }

        /// <summary>
        /// Shows the login form template to the sink, with the current session's request and
        /// session ids and the current SP's entity id when available. The template and send flag
        /// that come back become the server's.
        /// </summary>
        protected void HandleLoginFormPrepared(object sender, ref string template, ref bool send)
        {
            if (eventSink != null)
            {
                long connectionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                    connectionId = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender).ConnectionId;
                else
                    connectionId = -1L;
                string requestId = "";
                string sessionId = "";
                string entityId = "";
                if (sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread && ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider != null)
                {
                    if (((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession != null)
                    {
                        requestId = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession.AuthnRequestID;
                        sessionId = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession.Session;
                    }
                    if (((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSP != null)
                        entityId = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSP.EntityID;
                }
                string[] templateRef = Ol.Ib(template);
                bool[] sendRef = Ol.Ia(send);
                eventSink.FireSignOnPagePrepared(connectionId, sessionId, requestId, entityId, "", templateRef, sendRef);
                template = Ol.Iv(templateRef);
                send = Ol.IC(sendRef);
            }
        }

        /// <summary>
        /// Summarizes an assertion for the sink as text. For each authn statement, its session
        /// index, authn instant, SessionNotOnOrAfter and context class ref are added to four
        /// strings, each new entry separated from existing text by CRLF. Each attribute of each
        /// attribute statement becomes one line of the form name=values, ending in CRLF. With no
        /// current session, entityId stays null.
        /// </summary>
        protected void HandleAssertionPrepared(object sender, SBXMLSAMLCore.TElSAMLAssertionElement assertion)
        {
            string entityId = null;
            if (eventSink != null)
            {
                long connectionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                    connectionId = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender).ConnectionId;
                else
                    connectionId = -1L;
                string requestId = "";
                string sessionId = "";
                if (sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread && ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider != null && ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession != null)
                {
                    requestId = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession.AuthnRequestID;
                    sessionId = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession.Session;
                    if (((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession.LastSP != null)
                        entityId = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession.LastSP.EntityID;
                    else
                        entityId = "";
                }
                string sessionIndexes = "";
                string authnInstants = "";
                string sessionNotOnOrAfter = "";
                string authnContexts = "";
                string attributes = "";
                int lastStatement = assertion.StatementCount - 1;
                int statementIndex = 0;
                if (statementIndex <= lastStatement)
                {
                    lastStatement++;
                    do
                    {
                        if (assertion[statementIndex] is SBXMLSAMLCore.TElSAMLAuthnStatementElement)
                        {
                            string current = sessionIndexes;
                            int currentLength;
                            if (current != null)
                                currentLength = current.Length;
                            else
                            {
                                currentLength = 0;
                            }
                            if (currentLength > 0)
                                sessionIndexes = sessionIndexes + "\r\n";
                            sessionIndexes = sessionIndexes + ((SBXMLSAMLCore.TElSAMLAuthnStatementElement) assertion[statementIndex]).SessionIndex;
                            current = authnInstants;
                            if (current != null)
                                currentLength = current.Length;
                            else
                            {
                                currentLength = 0;
                            }
                            if (currentLength > 0)
                                authnInstants = authnInstants + "\r\n";
                            authnInstants = authnInstants + Ol.x(((SBXMLSAMLCore.TElSAMLAuthnStatementElement) assertion[statementIndex]).AuthnInstant);
                            current = sessionNotOnOrAfter;
                            if (current != null)
                                currentLength = current.Length;
                            else
                            {
                                currentLength = 0;
                            }
                            if (currentLength > 0)
                                sessionNotOnOrAfter = sessionNotOnOrAfter + "\r\n";
                            sessionNotOnOrAfter = sessionNotOnOrAfter + Ol.x(((SBXMLSAMLCore.TElSAMLAuthnStatementElement) assertion[statementIndex]).SessionNotOnOrAfter);
                            current = authnContexts;
                            if (current != null)
                                currentLength = current.Length;
                            else
                            {
                                currentLength = 0;
                            }
                            if (currentLength > 0)
                                authnContexts = authnContexts + "\r\n";
                            // A statement without an AuthnContext adds a single space. That keeps
                            // the string non-empty, so the next statement's context still gets its
                            // CRLF separator.
                            if (((SBXMLSAMLCore.TElSAMLAuthnStatementElement) assertion[statementIndex]).AuthnContext != null)
                                authnContexts = authnContexts + ((SBXMLSAMLCore.TElSAMLAuthnStatementElement) assertion[statementIndex]).AuthnContext.AuthnContextClassRef;
                            else
                                authnContexts = authnContexts + " ";
                        }
                        else if (assertion[statementIndex] is SBXMLSAMLCore.TElSAMLAttributeStatementElement)
                        {
                            int lastAttribute = ((SBXMLSAMLCore.TElSAMLAttributeStatementElement) assertion[statementIndex]).AttributeCount - 1;
                            int attributeIndex = 0;
                            if (attributeIndex <= lastAttribute)
                            {
                                lastAttribute++;
                                do
                                {
                                    if (((SBXMLSAMLCore.TElSAMLAttributeStatementElement) assertion[statementIndex])[attributeIndex] is SBXMLSAMLCore.TElSAMLAttributeElement)
                                    {
                                        SBXMLSAMLCore.TElSAMLAttributeElement attribute = (SBXMLSAMLCore.TElSAMLAttributeElement) ((SBXMLSAMLCore.TElSAMLAttributeStatementElement) assertion[statementIndex])[attributeIndex];
                                        string values = "";
                                        int lastValue = attribute.ValueCount - 1;
                                        int valueIndex = 0;
                                        if (valueIndex <= lastValue)
                                        {
                                            lastValue++;
                                            do
                                            {
                                                // A ';' follows every value except the last. An
                                                // attribute "role" with values "admin" and "user"
                                                // gives "role=admin;user" plus CRLF, and an
                                                // attribute with no values gives "role=" plus CRLF.
                                                values = values + attribute[valueIndex].Value;
                                                if (valueIndex < attribute.ValueCount - 1)
                                                    values = values + ";";
                                                valueIndex++;
                                            }
                                            while ( valueIndex != lastValue );
                                        }
                                        attributes = attributes + attribute.Name + "=" + values + "\r\n";
                                    }
                                    attributeIndex++;
                                }
                                while ( attributeIndex != lastAttribute );
                            }
                        }
                        statementIndex++;
                    }
                    while ( statementIndex != lastStatement );
                }
                // The name id value and format come from the subject's ID cast to
                // TElSAMLNameIDElement.
                eventSink.FireAssertionPrepared(connectionId, sessionId, requestId, entityId, "", authnContexts, ((SBXMLSAMLCore.TElSAMLNameIDElement) assertion.Subject.ID).Value, ((SBXMLSAMLCore.TElSAMLNameIDElement) assertion.Subject.ID).Format, sessionIndexes, attributes, authnInstants, sessionNotOnOrAfter);
            }
        }

        /// <summary>
        /// Reports an incoming authentication request. The NameIDPolicy format is sent when the
        /// request has a policy, and an empty string otherwise. forceAuthn, nonInteractive,
        /// allowCreate and action come back with whatever the sink left in them.
        /// </summary>
        protected void HandleAuthnRequestReceived(object sender, SBXMLSAMLProtocol.TElSAMLAuthnRequestElement request, ref bool forceAuthn, ref bool nonInteractive, ref bool allowCreate, ref int action)
        {
            if (eventSink != null)
            {
                long connectionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                    connectionId = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender).ConnectionId;
                else
                    connectionId = -1L;
                string requestId = "";
                string sessionId = "";
                string entityId = "";
                if (sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread && ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider != null)
                {
                    if (((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession != null)
                    {
                        requestId = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession.AuthnRequestID;
                        sessionId = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession.Session;
                    }
                    if (((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSP != null)
                        entityId = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSP.EntityID;
                }
                string[] nameIdFormatRef;
                if (request.NameIDPolicy != null)
                    nameIdFormatRef = Ol.Ib(request.NameIDPolicy.Format);
                else
                    nameIdFormatRef = Ol.Ib("");
                bool[] forceAuthnRef = Ol.Ia(forceAuthn);
                bool[] nonInteractiveRef = Ol.Ia(nonInteractive);
                bool[] allowCreateRef = Ol.Ia(allowCreate);
                int[] actionRef = Ol.IN(action);
                eventSink.FireAuthnRequestReceived(connectionId, sessionId, request.ID, entityId, false, false, nameIdFormatRef, forceAuthnRef, nonInteractiveRef, allowCreateRef, actionRef);
                forceAuthn = Ol.IC(forceAuthnRef);
                nonInteractive = Ol.IC(nonInteractiveRef);
                allowCreate = Ol.IC(allowCreateRef);
                action = Ol.II(actionRef);
            }
        }

        /// <summary>
        /// Passes the submitted form data and action to the sink with the current request and
        /// session ids; both come back and replace the server's values.
        /// </summary>
        protected void HandleLoginFormReceived(object sender, ref string formData, ref int action)
        {
            if (eventSink != null)
            {
                long connectionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                    connectionId = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender).ConnectionId;
                else
                    connectionId = -1L;
                string requestId = "";
                string sessionId = "";
                if (sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread && ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider != null && ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession != null)
                {
                    requestId = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession.AuthnRequestID;
                    sessionId = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession.Session;
                }
                string[] formDataRef = Ol.Ib(formData);
                int[] actionRef = Ol.IN(action);
                eventSink.FireSignOnResponseReceived(connectionId, sessionId, requestId, formDataRef, actionRef);
                formData = Ol.Iv(formDataRef);
                action = Ol.II(actionRef);
            }
        }

        /// <summary>
        /// Asks the sink which authentication context to use. The action starts at 2 when the
        /// current session already has CustomAuthFlow set, and at 1 otherwise. Afterwards,
        /// CustomAuthFlow becomes true exactly when the action is 2, and action 3 replaces the
        /// chosen context with "unsupported". Worked case: a session without the flag and a sink
        /// returning 2 ends with the flag true and the sink's context chosen.
        /// </summary>
        protected void HandleChooseAuthnContext(object sender, SBXMLSAMLProtocol.TElSAMLAuthnRequestElement request, SBStringList.TElStringList contexts, ref string chosenContext)
        {
            if (eventSink != null)
            {
                string entityId = "";
                bool customAuthFlow = false;
                SBSAMLIdentityProvider.TElSAMLIDPSession session = null;
                long connectionId;
                string sessionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    connectionId = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender).ConnectionId;
                    sessionId = GetSessionId((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender);
                    if (sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread)
                        if (((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider != null && ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession != null)
                        {
                            session = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession;
                            if (session.LastSP != null)
                                entityId = session.LastSP.EntityID;
                            customAuthFlow = session.CustomAuthFlow;
                        }
                }
                else
                {
                    connectionId = -1L;
                    sessionId = "";
                }
                string[] chosenContextRef = Ol.Ib(chosenContext);
                int[] actionRef;
                if (customAuthFlow)
                    actionRef = Ol.IN(2);
                else
                    actionRef = Ol.IN(1);
                // The available contexts go out as the list's Text, and chosenContext makes the
                // round trip through an array.
                eventSink.FireUserAuthStart(connectionId, sessionId, entityId, contexts.Text, chosenContextRef, actionRef);
                int action = Ol.II(actionRef);
                chosenContext = Ol.Iv(chosenContextRef);
                if (session != null)
                    session.CustomAuthFlow = action == 2;
                if (action == 3)
                    chosenContext = "unsupported";
            }
        }

        /// <summary>
        /// Tells the sink that a context attempt failed, with the session's login and last SP, and
        /// lets it set retry. lastAttempt is passed on as received.
        /// </summary>
        protected void HandleAuthnContextAttemptFailed(object sender, string authnContext, bool lastAttempt, ref bool retry)
        {
            if (eventSink != null)
            {
                string entityId = "";
                string login = "";
                long connectionId;
                string sessionId;
                SBSAMLIdentityProvider.TElSAMLIDPSession session;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    connectionId = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender).ConnectionId;
                    sessionId = GetSessionId((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender);
                    if (sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread)
                        if (((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider != null && ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession != null)
                        {
                            session = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession;
                            if (session.LastSP != null)
                                entityId = session.LastSP.EntityID;
                            login = session.Login;
                        }
                }
                else
                {
                    connectionId = -1L;
                    sessionId = "";
                }
                bool[] retryRef = Ol.Ia(retry);
                eventSink.FireUserAuthFailed(connectionId, sessionId, entityId, authnContext, login, lastAttempt, retryRef);
                retry = Ol.IC(retryRef);
            }
        }

        /// <summary>
        /// Lets the sink finish a successful login. Before the call, an empty nameId from the
        /// server is replaced by the session's NameID value when that is a TElSAMLNameIDElement.
        /// Afterwards nameId and attributes return to the server. When a session was found, its
        /// SessionIndex and the provider's AssertionsTTL take the sink's values; without a session,
        /// those two answers are dropped.
        /// </summary>
        protected void HandleAuthnContextAttemptSucceeded(object sender, string authnContext, string login, ref string nameId, ref string attributes)
        {
            if (eventSink != null)
            {
                string entityId = "";
                string userNameId = nameId;
                string sessionIndex = "";
                SBSAMLIdentityProvider.TElSAMLIDPSession session = null;
                int assertionsTTL = 0;
                long connectionId;
                string sessionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    connectionId = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender).ConnectionId;
                    sessionId = GetSessionId((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender);
                    if (sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread)
                        if (((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider != null && ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession != null)
                        {
                            session = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession;
                            if (session.LastSP != null)
                                entityId = session.LastSP.EntityID;
                            string currentNameId = userNameId;
                            int nameIdLength;
                            if (currentNameId != null)
                                nameIdLength = currentNameId.Length;
                            else
                            {
                                nameIdLength = 0;
                            }
                            if (nameIdLength == 0 && session.NameID is SBXMLSAMLCore.TElSAMLNameIDElement)
                                userNameId = ((SBXMLSAMLCore.TElSAMLNameIDElement) session.NameID).Value;
                            sessionIndex = session.SessionIndex;
                            assertionsTTL = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.AssertionsTTL;
                        }
                }
                else
                {
                    connectionId = -1L;
                    sessionId = "";
                }
                string[] nameIdRef = Ol.Ib(userNameId);
                string[] attributesRef = Ol.Ib(attributes);
                string[] sessionIndexRef = Ol.Ib(sessionIndex);
                int[] assertionsTTLRef = Ol.IN(assertionsTTL);
                eventSink.FireUserAuthCompleted(connectionId, sessionId, entityId, authnContext, login, nameIdRef, attributesRef, sessionIndexRef, assertionsTTLRef);
                nameId = Ol.Iv(nameIdRef);
                attributes = Ol.Iv(attributesRef);
                sessionIndex = Ol.Iv(sessionIndexRef);
                assertionsTTL = Ol.II(assertionsTTLRef);
                if (session != null)
                {
                    session.SessionIndex = sessionIndex;
                    ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.AssertionsTTL = assertionsTTL;
                }
            }
        }

        /// <summary>
        /// Makes up to two sink calls. FireLogoutRequestReceived comes first; only if it leaves
        /// action at 1 does FireUserLogoutStart follow with the same ids, and its action becomes
        /// final. sessionIndex stays null when there is no current session. request must not be
        /// null, because its ID is read first.
        /// </summary>
        protected void HandleLogoutRequestReceived(object sender, SBXMLSAMLProtocol.TElSAMLLogoutRequestElement request, string nameId, string reason, ref int action)
        {
            string sessionIndex = null;
            if (eventSink != null)
            {
                long connectionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                    connectionId = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender).ConnectionId;
                else
                    connectionId = -1L;
                string requestId = request.ID;
                string sessionId = "";
                string entityId = "";
                string login = "";
                if (sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread && ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider != null && ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession != null)
                {
                    sessionId = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession.Session;
                    // The entity id stays empty when the session has no last SP.
                    if (((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession.LastSP != null)
                        entityId = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession.LastSP.EntityID;
                    login = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession.Login;
                    sessionIndex = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession.SessionIndex;
                }
                int[] actionRef = Ol.IN(action);
                eventSink.FireLogoutRequestReceived(connectionId, sessionId, requestId, entityId, false, false, nameId, reason, sessionIndex, actionRef);
                action = Ol.II(actionRef);
                if (action == 1)
                {
                    actionRef = Ol.IN(action);
                    eventSink.FireUserLogoutStart(connectionId, sessionId, entityId, login, nameId, sessionIndex, false, actionRef);
                    action = Ol.II(actionRef);
                }
            }
        }

        /// <summary>
        /// Reports a prepared logout response with the current session's ids, name id value and
        /// format, and session index. The name id fields stay empty when the session's NameID is
        /// not a TElSAMLNameIDElement.
        /// </summary>
        protected void HandleLogoutResponsePrepared(object sender, SBXMLSAMLProtocol.TElSAMLLogoutResponseElement response)
        {
            if (eventSink != null)
            {
                long connectionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                    connectionId = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender).ConnectionId;
                else
                    connectionId = -1L;
                string requestId = "";
                string sessionId = "";
                string nameId = "";
                string nameIdFormat = "";
                string entityId = "";
                string sessionIndex = "";
                if (sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread && ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider != null)
                {
                    if (((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession != null)
                    {
                        requestId = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession.AuthnRequestID;
                        sessionId = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession.Session;
                        if (((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession.NameID is SBXMLSAMLCore.TElSAMLNameIDElement)
                        {
                            nameId = ((SBXMLSAMLCore.TElSAMLNameIDElement) ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession.NameID).Value;
                            nameIdFormat = ((SBXMLSAMLCore.TElSAMLNameIDElement) ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession.NameID).Format;
                        }
                        sessionIndex = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession.SessionIndex;
                    }
                    if (((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSP != null)
                        entityId = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSP.EntityID;
                }
                eventSink.FireLogoutResponsePrepared(connectionId, sessionId, requestId, entityId, "", nameId, nameIdFormat, sessionIndex);
            }
        }

        /// <summary>
        /// The entity id argument is always empty here. Login and session index come from the
        /// current session when one exists.
        /// </summary>
        protected void HandleLogoutCompleted(object sender, string nameId, bool success)
        {
            if (eventSink != null)
            {
                long connectionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                    connectionId = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender).ConnectionId;
                else
                    connectionId = -1L;
                string sessionId = "";
                string login = "";
                string sessionIndex = "";
                if (sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread && ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider != null && ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession != null)
                {
                    sessionId = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession.Session;
                    login = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession.Login;
                    sessionIndex = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) sender).IdentityProvider.CurrentSession.SessionIndex;
                }
                eventSink.FireUserLogoutCompleted(connectionId, sessionId, "", login, nameId, sessionIndex, success);
            }
        }

        /// <summary>
        /// Configures each signature handler before use, whether or not a sink exists. An Ixk built
        /// from the connection and session ids and gey is stored in handler.Tag. The signature
        /// events read those ids back from it, and HandleWorkCompleted, attached on both paths,
        /// removes and releases it.
        /// </summary>
        protected void HandleSignatureHandlerPrepared(object sender, SBXMLSAMLCore.TElSAMLSignatureHandler handler, bool verifying)
        {
            long connectionId;
            string sessionId;
            if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
            {
                connectionId = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender).ConnectionId;
                sessionId = GetSessionId((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender);
            }
            else
            {
                connectionId = -1L;
                sessionId = "";
            }
            Ixk context = new Ixk();
            context.O(connectionId, sessionId, gey);
            handler.Tag = context;
            // Verification: references are validated but the certificate is not, failures do not
            // throw, offline mode is on, and known certificates come from the Ixk's M.
            // HandleSignatureFound additionally forces validateChain to false.
            if (verifying)
            {
                handler.ValidateReferences = true;
                handler.ValidateCertificate = false;
                handler.ThrowExceptionOnFailure = false;
                handler.OfflineMode = true;
                handler.KnownCertStorage = context.M;
                handler.OnSignatureFound += new SBXMLSAMLCore.TSBSAMLXMLSignatureFoundEvent(HandleSignatureFound);
                handler.OnSignatureValidated += new SBXMLSAMLCore.TSBSAMLXMLSignatureValidatedEvent(HandleSignatureValidated);
                handler.OnWorkCompleted += new SBXMLSAMLCore.TSBSAMLSecurityHandlerWorkCompletedEvent(HandleWorkCompleted);
            }
            else
            {
                // Signing: the certificate and optional chain come from this object, and the
                // algorithms and placement from ger. A digest value that does not start with
                // "http" is converted with IxI.K and written back through ger.M before use, so ger
                // keeps the converted value.
                handler.OnSignerPrepared += new SBXMLSAMLCore.TSBSAMLXMLSignerPreparedEvent(HandleSignerPrepared);
                handler.OnWorkCompleted += new SBXMLSAMLCore.TSBSAMLSecurityHandlerWorkCompletedEvent(HandleWorkCompleted);
                if (signingCertificate != null)
                    handler.Certificate = signingCertificate.mI();
                else
                    handler.Certificate = null;
                // A signing chain is attached only when one is set, and signingChainStorage is
                // what gets attached.
                if (Bt() != null && Bt().get_Count() > 0)
                    handler.CertStorage = signingChainStorage;
                else
                    handler.CertStorage = null;
                string canonicalization = ger.s();
                int canonicalizationLength;
                if (canonicalization != null)
                    canonicalizationLength = canonicalization.Length;
                else
                {
                    canonicalizationLength = 0;
                }
                if (canonicalizationLength > 0)
                    handler.CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(ger.s());
                string signatureMethod = ger.E();
                int signatureMethodLength;
                if (signatureMethod != null)
                    signatureMethodLength = signatureMethod.Length;
                else
                {
                    signatureMethodLength = 0;
                }
                if (signatureMethodLength > 0)
                    handler.SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(ger.E());
                string digestMethod = ger.A();
                int digestMethodLength;
                if (digestMethod != null)
                    digestMethodLength = digestMethod.Length;
                else
                {
                    digestMethodLength = 0;
                }
                if (digestMethodLength > 0)
                {
                    if (!SBStrUtils.__Global.StringStartsWith(ger.A(), "http", true))
                        ger.M(IxI.K(ger.A(), true));
                    handler.DigestMethod = SBXMLSec.__Global.URIToDigestMethod(ger.A());
                }
                // Bit 1 of ger.V() sets SignatureAfterIssuer and bit 2 sets
                // SignatureBeforeDescriptor; V() = 2 sets only the latter.
                handler.SignatureAfterIssuer = (ger.V() & 1) == 1;
                handler.SignatureBeforeDescriptor = (ger.V() & 2) == 2;
            }
        }

        /// <summary>
        /// Chooses which X.509 data goes into the signature's key info. IncludeDataParams starts at
        /// 0, and each set bit among 4, 8, 16, 32 and 64 of ((Ixa)this).q().V() adds 1, 2, 4, 8 or
        /// 16 respectively. Worked case: V() = 20 has bits 16 and 4 set, giving 4 | 1 = 5. Key data
        /// of any other type is left alone.
        /// </summary>
        protected void HandleSignerPrepared(object sender, ref SBXMLSig.TElXMLSigner signer)
        {
            if (signer.KeyData is SBXMLSec.TElXMLKeyInfoX509Data)
            {
                ((SBXMLSec.TElXMLKeyInfoX509Data) signer.KeyData).IncludeDataParams = 0;
                if ((((Ixa) this).q().V() & 4) == 4)
                    ((SBXMLSec.TElXMLKeyInfoX509Data) signer.KeyData).IncludeDataParams = (short) (((SBXMLSec.TElXMLKeyInfoX509Data) signer.KeyData).IncludeDataParams | 1);
                if ((((Ixa) this).q().V() & 8) == 8)
                    ((SBXMLSec.TElXMLKeyInfoX509Data) signer.KeyData).IncludeDataParams = (short) (((SBXMLSec.TElXMLKeyInfoX509Data) signer.KeyData).IncludeDataParams | 2);
                if ((((Ixa) this).q().V() & 16) == 16)
                    ((SBXMLSec.TElXMLKeyInfoX509Data) signer.KeyData).IncludeDataParams = (short) (((SBXMLSec.TElXMLKeyInfoX509Data) signer.KeyData).IncludeDataParams | 4);
                if ((((Ixa) this).q().V() & 32) == 32)
                    ((SBXMLSec.TElXMLKeyInfoX509Data) signer.KeyData).IncludeDataParams = (short) (((SBXMLSec.TElXMLKeyInfoX509Data) signer.KeyData).IncludeDataParams | 8);
                if ((((Ixa) this).q().V() & 64) == 64)
                    ((SBXMLSec.TElXMLKeyInfoX509Data) signer.KeyData).IncludeDataParams = (short) (((SBXMLSec.TElXMLKeyInfoX509Data) signer.KeyData).IncludeDataParams | 16);
            }
        }

        /// <summary>
        /// Reports a signature found while verifying. The ids come from the Ixk in the handler's
        /// Tag, or are -1 and empty without one. Between gfc.WaitToWrite and gfc.Done, which runs
        /// in finally, J is cleared and then filled through IIb.G from the handler's certificate
        /// when there is one. The sink may change validateSignature. Scope -1 and empty reference
        /// and element ids are sent.
        /// </summary>
        protected void HandleSignatureFound(object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyId, bool certFound, ref bool validateSignature, ref bool validateChain)
        {
            if (!(sender is SBXMLSAMLCore.TElSAMLSignatureHandler))
                return;
            string signatureMethod = SBXMLSec.__Global.SignatureMethodToURI(((SBXMLSAMLCore.TElSAMLSignatureHandler) sender).SignatureMethod);
            string digestMethod = SBXMLSec.__Global.DigestMethodToURI(((SBXMLSAMLCore.TElSAMLSignatureHandler) sender).DigestMethod);
            long connectionId;
            string sessionId;
            if (((SBXMLSAMLCore.TElSAMLSignatureHandler) sender).Tag is Ixk)
            {
                connectionId = ((Ixk) ((SBXMLSAMLCore.TElSAMLSignatureHandler) sender).Tag).P;
                sessionId = ((Ixk) ((SBXMLSAMLCore.TElSAMLSignatureHandler) sender).Tag).gfk;
            }
            else
            {
                connectionId = -1L;
                sessionId = "";
            }
            if (eventSink != null)
            {
                int scope = -1;
                string elementId = "";
                string referenceUri = "";
                gfc.WaitToWrite();
                try
                {
                    J.Clear();
                    if (((SBXMLSAMLCore.TElSAMLSignatureHandler) sender).Certificate != null)
                        IIb.G(((SBXMLSAMLCore.TElSAMLSignatureHandler) sender).Certificate, J, false, false, true);
                    bool[] validateRef = Ol.Ia(validateSignature);
                    eventSink.FireSignatureFound(connectionId, sessionId, scope, "", referenceUri, elementId, issuerRDN, serialNumber, subjectKeyId, signatureMethod, digestMethod, certFound, validateRef);
                    validateSignature = Ol.IC(validateRef);
                    // When the message's certificate was not found, every gex certificate not
                    // already in the Ixk's M is added there. IndexOf keeps out duplicates, and M
                    // is the known-certificate storage set in HandleSignatureHandlerPrepared.
                    if (!certFound && ((SBXMLSAMLCore.TElSAMLSignatureHandler) sender).Tag is Ixk)
                    {
                        int lastCertificate = gex.get_Count() - 1;
                        int certificateIndex = 0;
                        if (certificateIndex <= lastCertificate)
                        {
                            lastCertificate++;
                            do
                            {
                                if (((Ixk) ((SBXMLSAMLCore.TElSAMLSignatureHandler) sender).Tag).M.IndexOf(gex.Y(certificateIndex).mI()) < 0)
                                    ((Ixk) ((SBXMLSAMLCore.TElSAMLSignatureHandler) sender).Tag).M.Add((SBX509.TElX509Certificate) gex.Y(certificateIndex).mI(), false);
                                certificateIndex++;
                            }
                            while ( certificateIndex != lastCertificate );
                        }
                    }
                }
                finally
                {
                    gfc.Done();
                }
            }
            // Chain validation is turned off on every path that gets this far, with or without a
            // sink.
            validateChain = false;
        }

        /// <summary>
        /// Same id lookup and gfc bracketing as HandleSignatureFound. validity is converted to an
        /// int by IxI.Ou for the sink and back by IxI.OO, so the sink's answer becomes the
        /// handler's verdict.
        /// </summary>
        protected void HandleSignatureValidated(object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyId, ref SBXMLSAMLCore.TSBSAMLXMLSignatureValidity validity)
        {
            if (!(sender is SBXMLSAMLCore.TElSAMLSignatureHandler))
                return;
            string signatureMethod = SBXMLSec.__Global.SignatureMethodToURI(((SBXMLSAMLCore.TElSAMLSignatureHandler) sender).SignatureMethod);
            string digestMethod = SBXMLSec.__Global.DigestMethodToURI(((SBXMLSAMLCore.TElSAMLSignatureHandler) sender).DigestMethod);
            long connectionId;
            string sessionId;
            if (((SBXMLSAMLCore.TElSAMLSignatureHandler) sender).Tag is Ixk)
            {
                connectionId = ((Ixk) ((SBXMLSAMLCore.TElSAMLSignatureHandler) sender).Tag).P;
                sessionId = ((Ixk) ((SBXMLSAMLCore.TElSAMLSignatureHandler) sender).Tag).gfk;
            }
            else
            {
                connectionId = -1L;
                sessionId = "";
            }
            if (eventSink != null)
            {
                int scope = -1;
                string elementId = "";
                string referenceUri = "";
                gfc.WaitToWrite();
                try
                {
                    J.Clear();
                    if (((SBXMLSAMLCore.TElSAMLSignatureHandler) sender).Certificate != null)
                        IIb.G(((SBXMLSAMLCore.TElSAMLSignatureHandler) sender).Certificate, J, false, false, true);
                    int[] validityRef = Ol.IN(IxI.Ou(validity));
                    eventSink.FireSignatureValidated(connectionId, sessionId, scope, "", referenceUri, elementId, issuerRDN, serialNumber, subjectKeyId, signatureMethod, digestMethod, validityRef);
                    validity = IxI.OO(Ol.II(validityRef));
                }
                finally
                {
                    gfc.Done();
                }
            }
        }

        /// <summary>
        /// Tag is cleared before the Ixk is released, so a second completion on the same handler
        /// finds nothing and does nothing. W is called on the Ixk before it goes to Ol.f.
        /// </summary>
        protected void HandleWorkCompleted(object sender, bool success)
        {
            if (sender is SBXMLSAMLCore.TElSAMLSecurityHandler && ((SBXMLSAMLCore.TElSAMLSecurityHandler) sender).Tag is Ixk)
            {
                Ixk context = (Ixk) ((SBXMLSAMLCore.TElSAMLSecurityHandler) sender).Tag;
                ((SBXMLSAMLCore.TElSAMLSecurityHandler) sender).Tag = null;
                context.W();
                object disposed = context;
                Ol.f(ref disposed);
                context = (Ixk) disposed;
            }
        }

        /// <summary>
        /// Handles a signature found on a redirect binding. If either conversion of SignatureAlg
        /// throws, the digest URI is sent empty. validate starts false only when ger.f() is 3, and
        /// the sink, called with scope 3, may change it. If validation is then wanted and the
        /// binding has no key material, the material comes from the first service provider whose
        /// Gs() equals the issuer and whose non-empty Gy() gives non-null material through x.
        /// </summary>
        protected void HandleRedirectSignatureFound(object sender, string issuer, SBXMLSAMLBind.TElSAMLRedirectBinding binding, ref bool validate)
        {
            string signatureAlgorithm = binding.SignatureAlg;
            short signatureMethod;
            string digestMethod;
            try
            {
                signatureMethod = SBXMLSec.__Global.URIToSignatureMethod(signatureAlgorithm);
                digestMethod = SBXMLSec.__Global.DigestMethodToURI(SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(signatureMethod));
            }
            catch (System.Exception)
            {
                digestMethod = "";
            }
            long connectionId;
            string sessionId;
            if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
            {
                connectionId = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender).ConnectionId;
                sessionId = GetSessionId((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender);
            }
            else
            {
                connectionId = -1L;
                sessionId = "";
            }
            validate = !(ger.f() == 3);
            if (eventSink != null)
            {
                bool[] validateRef = Ol.Ia(validate);
                eventSink.FireSignatureFound(connectionId, sessionId, 3, issuer, "", "", "", Ol.V(), Ol.V(), signatureAlgorithm, digestMethod, !(binding.KeyMaterial == null), validateRef);
                validate = Ol.IC(validateRef);
                if (validate && binding.KeyMaterial == null)
                {
                    SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial = null;
                    int lastProvider = serviceProviders.get_Count() - 1;
                    int providerIndex = 0;
                    if (providerIndex <= lastProvider)
                    {
                        lastProvider++;
                        do
                        {
                            bool hasCertificate;
                            if (Ol.E(serviceProviders.B(providerIndex).Gs(), issuer))
                            {
                                string certificateData = serviceProviders.B(providerIndex).Gy();
                                int certificateDataLength;
                                if (certificateData != null)
                                    certificateDataLength = certificateData.Length;
                                else
                                {
                                    certificateDataLength = 0;
                                }
                                hasCertificate = certificateDataLength > 0;
                            }
                            else
                                hasCertificate = false;
                            if (hasCertificate)
                            {
                                keyMaterial = x(serviceProviders.B(providerIndex).Gy());
                                if (keyMaterial != null)
                                {
                                    break;
                                }
                            }
                            providerIndex++;
                        }
                        while ( providerIndex != lastProvider );
                    }
                    if (keyMaterial != null)
                        binding.KeyMaterial = keyMaterial;
                }
            }
        }

        /// <summary>
        /// Counterpart for the validation result. On a session thread, BindingKey is cleared; the
        /// result goes to the sink as an int from IIh.BR and comes back through IIh.Bk.
        /// </summary>
        protected void HandleRedirectSignatureValidated(object sender, string issuer, SBXMLSAMLBind.TElSAMLRedirectBinding binding, SBPublicKeyCrypto.TElPublicKeyCrypto crypto, ref SBPublicKeyCrypto.TSBPublicKeyVerificationResult result)
        {
            string signatureAlgorithm = binding.SignatureAlg;
            short signatureMethod;
            string digestMethod;
            try
            {
                signatureMethod = SBXMLSec.__Global.URIToSignatureMethod(signatureAlgorithm);
                digestMethod = SBXMLSec.__Global.DigestMethodToURI(SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(signatureMethod));
            }
            catch (System.Exception)
            {
                digestMethod = "";
            }
            long connectionId;
            string sessionId;
            if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
            {
                connectionId = ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender).ConnectionId;
                sessionId = GetSessionId((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender);
                ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) sender).BindingKey = null;
            }
            else
            {
                connectionId = -1L;
                sessionId = "";
            }
            if (eventSink != null)
            {
                int[] resultRef = Ol.IN(IIh.BR(result));
                eventSink.FireSignatureValidated(connectionId, sessionId, 3, "", "", "", "", Ol.V(), Ol.V(), signatureAlgorithm, digestMethod, resultRef);
                result = IIh.Bk(Ol.II(resultRef));
            }
        }

        /// <summary>
        /// Wired to authSource. The first user whose Bh() equals the login decides valid through
        /// OK(password); if no user matches, valid keeps the value the auth source passed in.
        /// </summary>
        protected void HandleValidateCredential(object sender, string login, string password, ref bool valid)
        {
            int lastUser = users.get_Count() - 1;
            int userIndex = 0;
            if (userIndex <= lastUser)
            {
                lastUser++;
                do
                {
                    if (Ol.E(users.s(userIndex).Bh(), login))
                    {
                        valid = users.s(userIndex).OK(password);
                        break;
                    }
                    userIndex++;
                }
                while ( userIndex != lastUser );
            }
        }

        /// <summary>
        /// Pushes only the certificates whose Ref is set; a cleared one leaves the server's
        /// property as it was. The signing key is set only when its d_ is TElPublicKeyMaterial.
        /// </summary>
        protected void ApplyCertificates()
        {
            if (signingCertificateRef != null)
                server.SigningCertificate = signingCertificate.mI();
            if (encryptionCertificateRef != null)
                server.EncryptionCertificate = encryptionCertificate.mI();
            if (metaSigningCertificateRef != null)
                server.MetaSigningCertificate = metaSigningCertificate.mI();
            if (confirmationCertificateRef != null)
                server.ConfirmationCertificate = confirmationCertificate.mI();
            if (signingKeyRef != null && signingKeyRef.d_ is SBPublicKeyCrypto.TElPublicKeyMaterial)
                server.SigningKey = (SBPublicKeyCrypto.TElPublicKeyMaterial) signingKeyRef.d_;
        }

        /// <summary>
        /// Copies the configured endpoints and users onto the server in two phases. First, the
        /// endpoint entries of G are grouped by entity id into TElSAMLServiceProviderInfo objects,
        /// each endpoint added by its GM() kind. Then, per provider, the highest-priority endpoint
        /// of each kind is marked default and the provider is added to the server. After that, the
        /// IdP's own endpoints from gep, the signing flags and the users are applied.
        /// </summary>
        protected void ApplyServiceSettings()
        {
            SBXMLSAMLMetadata.TElSAMLEndpoint endpoint = null;
            // Fallback bindings, used when no provider supplies a default endpoint. Each
            // provider's chosen logout and sign-on endpoints overwrite them, and they are written
            // to the server after every provider. The last provider's values therefore win, and a
            // provider without such endpoints inherits the previous provider's.
            short signOnBinding = 16;
            short logoutBinding = 8;
            ArrayList providers = new ArrayList();
            int last, index;
            Ixu endpointInfo;
            SBSAMLIdentityProvider.TElSAMLServiceProviderInfo provider;
            int innerLast, innerIndex;
            object disposed;
            try
            {
                last = G.get_Count() - 1;
                index = 0;
                if (index <= last)
                {
                    last++;
                    do
                    {
                        endpointInfo = G.B(index);
                        provider = null;
                        innerLast = providers.Count - 1;
                        innerIndex = 0;
                        if (innerIndex <= innerLast)
                        {
                            innerLast++;
                            do
                            {
                                // Providers are matched by exact entity id, so endpoints listed
                                // for the same entity in any order end up on one provider object.
                                if (Ol.E(((SBSAMLIdentityProvider.TElSAMLServiceProviderInfo) providers[innerIndex]).EntityID, endpointInfo.GG()))
                                {
                                    provider = (SBSAMLIdentityProvider.TElSAMLServiceProviderInfo) providers[innerIndex];
                                    break;
                                }
                                innerIndex++;
                            }
                            while ( innerIndex != innerLast );
                        }
                        if (provider == null)
                        {
                            provider = new SBSAMLIdentityProvider.TElSAMLServiceProviderInfo();
                            provider.EntityID = endpointInfo.GG();
                            providers.Add(provider);
                        }
                        endpoint = new SBXMLSAMLMetadata.TElSAMLEndpoint();
                        endpoint.Location = endpointInfo.W();
                        endpoint.Binding = IxI.B(endpointInfo.f());
                        endpoint._Index = endpointInfo.V();
                        endpoint.IsDefault = false;
                        endpoint.Priority = endpointInfo.x();
                        try
                        {
                            // Kind 1 is an assertion consumer, 2 a single logout and 3 an artifact
                            // resolution endpoint. Any other kind raises 30408716, and the
                            // endpoint goes to Ol.f before the exception is rethrown.
                            innerLast = endpointInfo.GM();
                            switch (innerLast)
                            {
                                case 2:
                                    provider.AddSingleLogoutService(endpoint);
                                    break;
                                case 3:
                                    provider.AddArtifactResolutionService(endpoint);
                                    break;
                                case 1:
                                    provider.AddAssertionConsumerService(endpoint);
                                    break;
                                default:
                                    Ol.C(30408716, "SP endpoint of unsupported type encountered (" + Ol.ID(endpointInfo.GM()) + ")");
                                    break;
                            }
                        }
                        catch (System.Exception)
                        {
                            disposed = endpoint;
                            Ol.f(ref disposed);
                            endpoint = (SBXMLSAMLMetadata.TElSAMLEndpoint) disposed;
                            throw;
                        }
                        index++;
                    }
                    while ( index != last );
                }
                last = providers.Count - 1;
                index = 0;
                if (index <= last)
                {
                    last++;
                    do
                    {
                        provider = (SBSAMLIdentityProvider.TElSAMLServiceProviderInfo) providers[index];
                        // Priority selection uses strictly-greater-than with a start of -1. Among
                        // priorities 5, 9, 9 the first 9 (index 1) becomes default, and endpoints
                        // with a negative priority are never chosen.
                        int bestPriority = -1;
                        int bestIndex = -1;
                        innerLast = provider.SingleLogoutServiceCount - 1;
                        innerIndex = 0;
                        if (innerIndex <= innerLast)
                        {
                            innerLast++;
                            do
                            {
                                if (provider.get_SingleLogoutServices(innerIndex).Priority > bestPriority)
                                {
                                    bestPriority = provider.get_SingleLogoutServices(innerIndex).Priority;
                                    bestIndex = innerIndex;
                                }
                                innerIndex++;
                            }
                            while ( innerIndex != innerLast );
                        }
                        if (bestIndex >= 0)
                        {
                            provider.get_SingleLogoutServices(bestIndex).IsDefault = true;
                            logoutBinding = provider.get_SingleLogoutServices(bestIndex).Binding;
                        }
                        bestPriority = -1;
                        bestIndex = -1;
                        innerLast = provider.ArtifactResolutionServiceCount - 1;
                        innerIndex = 0;
                        if (innerIndex <= innerLast)
                        {
                            innerLast++;
                            do
                            {
                                if (provider.get_ArtifactResolutionServices(innerIndex).Priority > bestPriority)
                                {
                                    bestPriority = provider.get_ArtifactResolutionServices(innerIndex).Priority;
                                    bestIndex = innerIndex;
                                }
                                innerIndex++;
                            }
                            while ( innerIndex != innerLast );
                        }
                        if (bestIndex >= 0)
                            provider.get_ArtifactResolutionServices(bestIndex).IsDefault = true;
                        bestPriority = -1;
                        bestIndex = -1;
                        innerLast = provider.AssertionConsumerServiceCount - 1;
                        innerIndex = 0;
                        if (innerIndex <= innerLast)
                        {
                            innerLast++;
                            do
                            {
                                if (provider[innerIndex].Priority > bestPriority)
                                {
                                    bestPriority = provider[innerIndex].Priority;
                                    bestIndex = innerIndex;
                                }
                                innerIndex++;
                            }
                            while ( innerIndex != innerLast );
                        }
                        if (bestIndex >= 0)
                        {
                            provider[bestIndex].IsDefault = true;
                            signOnBinding = provider[bestIndex].Binding;
                        }
                        // Providers are added to the server one at a time, and the preferred
                        // response bindings are written after each one.
                        server.AddServiceProvider((SBSAMLIdentityProvider.TElSAMLServiceProviderInfo) providers[index]);
                        server.PreferredSingleSignOnResponseBinding = signOnBinding;
                        server.PreferredSingleLogoutResponseBinding = logoutBinding;
                        index++;
                    }
                    while ( index != last );
                }
            }
            finally
            {
                // The ArrayList goes to Ol.f in finally, whether the loops finished or threw.
                disposed = providers;
                Ol.f(ref disposed);
                providers = (ArrayList) disposed;
            }
            // Second phase: the IdP's own service URLs are emptied and their binding sums zeroed
            // before gep is read, so each run starts from nothing.
            server.SingleSignOnService = "";
            server.SingleLogoutService = "";
            server.ArtifactResolutionService = "";
            server.AttributeQueryService = "";
            server.SingleSignOnServiceBindings = 0;
            server.SingleLogoutServiceBindings = 0;
            last = gep.get_Count() - 1;
            index = 0;
            if (index <= last)
            {
                last++;
                do
                {
                    endpointInfo = gep.B(index);
                    string url;
                    if (!(SBStrUtils.__Global.StringStartsWith(endpointInfo.Z(), "http://") || SBStrUtils.__Global.StringStartsWith(endpointInfo.Z(), "https://")))
                    {
                        url = A();
                        if (SBStrUtils.__Global.StringEndsWith(url, "/"))
                            url = Ol.h(url, Ol.K(), url.Length - 1);
                        if (!SBStrUtils.__Global.StringStartsWith(endpointInfo.Z(), "/"))
                            url = url + "/";
                        url = url + endpointInfo.Z();
                    }
                    else
                        url = endpointInfo.Z();
                    try
                    {
                        innerLast = endpointInfo.GM();
                        // Each kind may have only one URL: a second entry of kind 2, 3, 4 or 5
                        // with a different URL raises 30408717, while repeats with the same URL
                        // are accepted. Logout and sign-on entries add their converted binding to
                        // the server's bindings sum. Artifact resolution raises 30408706 unless
                        // its binding is 1, and attribute query records only its URL. Other kinds
                        // raise 30408716.
                        switch (innerLast)
                        {
                            case 2:
                                string logoutService = server.SingleLogoutService;
                                int logoutServiceLength;
                                if (logoutService != null)
                                    logoutServiceLength = logoutService.Length;
                                else
                                {
                                    logoutServiceLength = 0;
                                }
                                if (logoutServiceLength > 0 && !Ol.E(server.SingleLogoutService, url))
                                    Ol.C(30408717, "Multiple endpoints of the same kind are not supported");
                                server.SingleLogoutService = url;
                                server.SingleLogoutServiceBindings = (short) (server.SingleLogoutServiceBindings + IxI.B(endpointInfo.f()));
                                break;
                            case 3:
                                string artifactService = server.ArtifactResolutionService;
                                int artifactServiceLength;
                                if (artifactService != null)
                                    artifactServiceLength = artifactService.Length;
                                else
                                {
                                    artifactServiceLength = 0;
                                }
                                if (artifactServiceLength > 0 && !Ol.E(server.ArtifactResolutionService, url))
                                    Ol.C(30408717, "Multiple endpoints of the same kind are not supported");
                                if (endpointInfo.f() != 1)
                                    Ol.C(30408706, "Only SOAP bindings are supported for ArtifactResolutionService endpoints");
                                server.ArtifactResolutionService = url;
                                break;
                            case 4:
                                string attributeService = server.AttributeQueryService;
                                int attributeServiceLength;
                                if (attributeService != null)
                                    attributeServiceLength = attributeService.Length;
                                else
                                {
                                    attributeServiceLength = 0;
                                }
                                if (attributeServiceLength > 0 && !Ol.E(server.AttributeQueryService, url))
                                    Ol.C(30408717, "Multiple endpoints of the same kind are not supported");
                                server.AttributeQueryService = url;
                                break;
                            case 5:
                                string signOnService = server.SingleSignOnService;
                                int signOnServiceLength;
                                if (signOnService != null)
                                    signOnServiceLength = signOnService.Length;
                                else
                                {
                                    signOnServiceLength = 0;
                                }
                                if (signOnServiceLength > 0 && !Ol.E(server.SingleSignOnService, url))
                                    Ol.C(30408717, "Multiple endpoints of the same kind are not supported");
                                server.SingleSignOnService = url;
                                server.SingleSignOnServiceBindings = (short) (server.SingleSignOnServiceBindings + IxI.B(endpointInfo.f()));
                                break;
                            default:
                                Ol.C(30408716, "SP endpoint of unsupported type encountered (" + Ol.ID(endpointInfo.GM()) + ")");
                                break;
                        }
                    }
                    catch (System.Exception)
                    {
                        disposed = endpoint;
                        Ol.f(ref disposed);
                        endpoint = (SBXMLSAMLMetadata.TElSAMLEndpoint) disposed;
                        throw;
                    }
                    index++;
                }
                while ( index != last );
            }
            // Bits 524288, 1048576 and 2097152 of ((Ixa)this).q().V() set SignAssertions,
            // SignResponse and EncryptAssertions. ReadIdPSettings adds the first two back when
            // metadata is loaded.
            server.SignAssertions = (((Ixa) this).q().V() & 524288) == 524288;
            server.SignResponse = (((Ixa) this).q().V() & 1048576) == 1048576;
            server.EncryptAssertions = (((Ixa) this).q().V() & 2097152) == 2097152;
            server.MetadataURL = Bh();
            server.SignatureValidationPolicy = IxI.OK(((Ixa) this).q().q());
            // Every user goes into authSource with its Bh() login and BN() value. A non-empty h()
            // is also registered as an identifier with the SAML 2.0 email name id format.
            last = users.get_Count() - 1;
            index = 0;
            if (index <= last)
            {
                last++;
                do
                {
                    authSource.Add(users.s(index).Bh(), users.s(index).BN());
                    string email = users.s(index).h();
                    int emailLength;
                    if (email != null)
                        emailLength = email.Length;
                    else
                    {
                        emailLength = 0;
                    }
                    if (emailLength > 0)
                        authSource.SetIdentifier(users.s(index).Bh(), "urn:oasis:names:tc:SAML:2.0:nameid-format:email", users.s(index).h(), true);
                    index++;
                }
                while ( index != last );
            }
        }

        /// <summary>
        /// Copies settings from the server back into this object after LoadIdPMetadata. gep and geq
        /// are reset and three certificates cleared. Endpoints are then re-added through M from the
        /// server's service URLs and binding masks, certificates are copied out of the server, and
        /// the sign flags and metadata URL are updated.
        /// </summary>
        protected void ReadIdPSettings()
        {
            gep.Clear();
            geq.M();
            j((INu) null);
            Z((INu) null);
            eO(null);
            string baseUrl = server.URL;
            string signOnService = server.SingleSignOnService;
            int signOnServiceLength;
            if (signOnService != null)
                signOnServiceLength = signOnService.Length;
            else
            {
                signOnServiceLength = 0;
            }
            string url;
            if (signOnServiceLength > 0)
            {
                url = SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, server.SingleSignOnService);
                // Each set bit among 8, 16 and 32 of the bindings mask adds one entry, with second
                // argument 3, 4 or 5 respectively. A mask of 24 adds two entries, with 3 and 4.
                // URLs come from ComposeEndpointURL on the server URL.
                if ((8 & server.SingleSignOnServiceBindings) == 8)
                    M(5, 3, url, -1, -1);
                if ((16 & server.SingleSignOnServiceBindings) == 16)
                    M(5, 4, url, -1, -1);
                if ((32 & server.SingleSignOnServiceBindings) == 32)
                    M(5, 5, url, -1, -1);
            }
            string logoutService = server.SingleLogoutService;
            int logoutServiceLength;
            if (logoutService != null)
                logoutServiceLength = logoutService.Length;
            else
            {
                logoutServiceLength = 0;
            }
            if (logoutServiceLength > 0)
            {
                url = SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, server.SingleLogoutService);
                if ((8 & server.SingleLogoutServiceBindings) == 8)
                    M(2, 3, url, -1, -1);
                if ((16 & server.SingleLogoutServiceBindings) == 16)
                    M(2, 4, url, -1, -1);
                if ((32 & server.SingleLogoutServiceBindings) == 32)
                    M(2, 5, url, -1, -1);
            }
            string attributeService = server.AttributeQueryService;
            int attributeServiceLength;
            if (attributeService != null)
                attributeServiceLength = attributeService.Length;
            else
            {
                attributeServiceLength = 0;
            }
            if (attributeServiceLength > 0)
            {
                url = SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, server.AttributeQueryService);
                // Attribute query always adds one entry with second argument 1. Artifact
                // resolution below adds one only when bit 2 of its bindings is set.
                M(4, 1, url, -1, -1);
            }
            string artifactService = server.ArtifactResolutionService;
            int artifactServiceLength;
            if (artifactService != null)
                artifactServiceLength = artifactService.Length;
            else
            {
                artifactServiceLength = 0;
            }
            if (artifactServiceLength > 0)
            {
                url = SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, server.ArtifactResolutionService);
                if ((2 & server.ArtifactResolutionServiceBindings) == 2)
                    M(3, 1, url, -1, -1);
            }
            byte[] certificateData;
            INu certificate;
            object disposed;
            // Each server certificate is copied into a byte array and wrapped in a temporary INu.
            // The matching setter passes it to Dv on the owned object, and the temporary then goes
            // to Ol.f in finally.
            if (server.EncryptionCertificate != null)
            {
                certificateData = SBBufferUtils.__Global.CloneArrayPtr(server.EncryptionCertificate.CertificateBinary, 0, server.EncryptionCertificate.CertificateSize);
                int certificateLength;
                if (certificateData != null)
                    certificateLength = certificateData.Length;
                else
                {
                    certificateLength = 0;
                }
                certificate = new INu(certificateData, 0, certificateLength);
                try
                {
                    Z(certificate);
                }
                finally
                {
                    disposed = certificate;
                    Ol.f(ref disposed);
                    certificate = (INu) disposed;
                }
            }
            if (server.SigningCertificate != null)
            {
                certificateData = SBBufferUtils.__Global.CloneArrayPtr(server.SigningCertificate.CertificateBinary, 0, server.SigningCertificate.CertificateSize);
                int certificateLength;
                if (certificateData != null)
                    certificateLength = certificateData.Length;
                else
                {
                    certificateLength = 0;
                }
                certificate = new INu(certificateData, 0, certificateLength);
                try
                {
                    j(certificate);
                }
                finally
                {
                    disposed = certificate;
                    Ol.f(ref disposed);
                    certificate = (INu) disposed;
                }
            }
            if (server.MetaSigningCertificate != null)
            {
                certificateData = SBBufferUtils.__Global.CloneArrayPtr(server.MetaSigningCertificate.CertificateBinary, 0, server.MetaSigningCertificate.CertificateSize);
                int certificateLength;
                if (certificateData != null)
                    certificateLength = certificateData.Length;
                else
                {
                    certificateLength = 0;
                }
                certificate = new INu(certificateData, 0, certificateLength);
                try
                {
                    eO(certificate);
                }
                finally
                {
                    disposed = certificate;
                    Ol.f(ref disposed);
                    certificate = (INu) disposed;
                }
            }
            ((Ixa) this).l().Ou(0);
            // Sign flags are only ever added here; a false server flag leaves the bit as it was.
            if (server.SignAssertions)
                ((Ixa) this).q().T(((Ixa) this).q().V() | 524288);
            if (server.SignResponse)
                ((Ixa) this).q().T(((Ixa) this).q().V() | 1048576);
            // The metadata URL is rebuilt with ComposeEndpointURL from the server URL and the
            // server's MetadataURL, then stored back through ee, which writes server.MetadataURL.
            ee(SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, server.MetadataURL));
        }

        /// <summary>
        /// Gives the current session's Session value for an IdP thread whose IdentityProvider and
        /// CurrentSession are both set, and an empty string in every other case.
        /// </summary>
        protected string GetSessionId(SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread thread)
        {
            string sessionId = "";
            if ((object) thread is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread && ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) (object) thread).IdentityProvider != null && ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) (object) thread).IdentityProvider.CurrentSession != null)
                sessionId = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) (object) thread).IdentityProvider.CurrentSession.Session;
            return sessionId;
        }

        /// <summary>
        /// Reports server.Active. Bh(bool, int) uses it to decide whether to apply settings before
        /// exporting.
        /// </summary>
        public bool l()
        {
            return server.Active;
        }

        /// <summary>
        /// Base directory for file resources. BE refuses to start with it empty unless offlineMode
        /// is set.
        /// </summary>
        public string q()
        {
            return fileSystem.BasePath;
        }

        public void f(string value)
        {
            fileSystem.BasePath = value;
        }

        public string s()
        {
            return server.Host;
        }

        public void A(string value)
        {
            server.Host = value;
        }

        /// <summary>
        /// The server URL, which is also the base ApplyServiceSettings joins relative endpoint
        /// locations to.
        /// </summary>
        public string A()
        {
            return server.URL;
        }

        public void M(string value)
        {
            server.URL = value;
        }

        public int j()
        {
            return server.Port;
        }

        public void h(int value)
        {
            server.Port = value;
        }

        public bool E()
        {
            return offlineMode;
        }

        public void W(bool value)
        {
            offlineMode = value;
        }

        public INj V()
        {
            return tlsCertificatesRef;
        }

        /// <summary>
        /// Assigning the list already held, or the owned list itself, does nothing. Otherwise yW.Oi
        /// decides. If it passes, the contents go into the owned list through DI and the Ref points
        /// at it; if not, the owned list is cleared and the Ref becomes null.
        /// </summary>
        public void g(INj value)
        {
            if (value != tlsCertificatesRef && value != this.tlsCertificates)
                if (yW.Oi(value))
                {
                    this.tlsCertificates.DI((OW) value);
                    tlsCertificatesRef = this.tlsCertificates;
                }
                else
                {
                    this.tlsCertificates.Clear();
                    tlsCertificatesRef = null;
                }
        }

        public INj f()
        {
            return signingChainRef;
        }

        /// <summary>
        /// Same rules as g, applied to the signing chain.
        /// </summary>
        public void x(INj value)
        {
            if (value != signingChainRef && value != signingChain)
                if (yW.Oi(value))
                {
                    signingChain.DI((OW) value);
                    signingChainRef = signingChain;
                }
                else
                {
                    signingChain.Clear();
                    signingChainRef = null;
                }
        }

        public INu BP()
        {
            return signingCertificateRef;
        }

        /// <summary>
        /// Single-certificate form of the same pattern, with Dv instead of DI. A value equal to the
        /// current Ref is ignored. When yW.Oi rejects the value, the owned certificate's mI()
        /// object is invalidated if there is one and the Ref becomes null, while the INu itself
        /// stays the owned object.
        /// </summary>
        public void j(INu value)
        {
            if (value != signingCertificateRef)
                if (yW.Oi(value))
                {
                    signingCertificate.Dv((OT) value);
                    signingCertificateRef = signingCertificate;
                }
                else
                {
                    if (signingCertificate.mI() != null)
                        signingCertificate.mI().Invalidate();
                    signingCertificateRef = null;
                }
        }

        public INu BB()
        {
            return encryptionCertificateRef;
        }

        /// <summary>
        /// Encryption certificate setter with the same rules as j. ReadIdPSettings also calls it
        /// with a copy of the server's encryption certificate.
        /// </summary>
        public void Z(INu value)
        {
            if (value != encryptionCertificateRef)
                if (yW.Oi(value))
                {
                    encryptionCertificate.Dv((OT) value);
                    encryptionCertificateRef = encryptionCertificate;
                }
                else
                {
                    if (encryptionCertificate.mI() != null)
                        encryptionCertificate.mI().Invalidate();
                    encryptionCertificateRef = null;
                }
        }

        public INu Bm()
        {
            return metaSigningCertificateRef;
        }

        /// <summary>
        /// Same rules as j, and server.SignMetadata is also set to whether a metadata signing
        /// certificate is now held. This sits inside the change check, so assigning the current
        /// value does not touch the server.
        /// </summary>
        public void eO(INu value)
        {
            if (value != metaSigningCertificateRef)
            {
                if (yW.Oi(value))
                {
                    metaSigningCertificate.Dv((OT) value);
                    metaSigningCertificateRef = metaSigningCertificate;
                }
                else
                {
                    if (metaSigningCertificate.mI() != null)
                        metaSigningCertificate.mI().Invalidate();
                    metaSigningCertificateRef = null;
                }
                server.SignMetadata = !(metaSigningCertificateRef == null);
            }
        }

        public string Bh()
        {
            return server.MetadataURL;
        }

        public void ee(string value)
        {
            server.MetadataURL = value;
        }

        /// <summary>
        /// Same rules as j, for the confirmation certificate.
        /// </summary>
        public void ep(INu value)
        {
            if (value != confirmationCertificateRef)
                if (yW.Oi(value))
                {
                    confirmationCertificate.Dv((OT) value);
                    confirmationCertificateRef = confirmationCertificate;
                }
                else
                {
                    if (confirmationCertificate.mI() != null)
                        confirmationCertificate.mI().Invalidate();
                    confirmationCertificateRef = null;
                }
        }

        public bool BN()
        {
            return server.AllowIDPSSO;
        }

        public void eQ(bool value)
        {
            server.AllowIDPSSO = value;
        }

        public string BD()
        {
            return server.IDPSSOPage;
        }

        public void eY(string value)
        {
            server.IDPSSOPage = value;
        }

        public string BY()
        {
            return server.AuthFormTemplate;
        }

        public void ec(string value)
        {
            server.AuthFormTemplate = value;
        }

        public int Bl()
        {
            return server.LoginAttemptsLimit;
        }

        public void eU(int value)
        {
            server.LoginAttemptsLimit = value;
        }

        public string Bq()
        {
            return server.IDPSSOPageContent;
        }

        public void ef(string value)
        {
            server.IDPSSOPageContent = value;
        }

        public yI BR()
        {
            return socketSettings;
        }

        public sO Bk()
        {
            return tlsSettings;
        }

        public IIN Bc()
        {
            return additionalSettings;
        }

        public IhQ Bs()
        {
            return users;
        }

        /// <summary>
        /// Unlike the other setters, this one clears the user list before yW.Oi is checked, so a
        /// rejected value leaves no users rather than the old ones. Passing the list returned by Bs
        /// does nothing.
        /// </summary>
        public void eN(IhQ value)
        {
            if (value != users)
            {
                users.Clear();
                if (yW.Oi(value))
                    users.DI((OW) value);
            }
        }

        public int BO()
        {
            return server.HandshakeTimeout;
        }

        public void eA(int value)
        {
            server.HandshakeTimeout = value;
        }

        public Zk BA()
        {
            return connectionInfo;
        }

        public INj BI()
        {
            return clientChain;
        }

        public fa Bj()
        {
            return signingKeyRef;
        }

        /// <summary>
        /// Key setter with the same rules as j; on clearing, it invalidates signingKey.d_ if
        /// present.
        /// </summary>
        public void eM(fa value)
        {
            if (value != signingKeyRef)
                if (yW.Oi(value))
                {
                    signingKey.Dv((OT) value);
                    signingKeyRef = signingKey;
                }
                else
                {
                    if (signingKey.d_ != null)
                        signingKey.d_.Invalidate();
                    signingKeyRef = null;
                }
        }

        public Ixv BX()
        {
            return serviceProviders;
        }

        /// <summary>
        /// Forwards a processing result to the sink. h, q and Y call it with the URL the server
        /// settled on and the decoded response.
        /// </summary>
        public void m(long connectionId, string url, string requestId, int result, string response, bool redirect)
        {
            if (eventSink != null)
                eventSink.FireProcessingCompleted(connectionId, url, requestId, result, response, redirect);
        }

        /// <summary>
        /// Throws 1048579 when the server is inactive; eR and BN call it first.
        /// </summary>
        public void Bw()
        {
            if (!server.Active)
                Ol.C(1048579, "The server is not active");
        }

        /// <summary>
        /// Reads a named setting by exact name match through Ol.E and formats the value with
        /// am().aX; names not listed go to base.Dk. Most values come from server properties, a few
        /// from this object's fields, and two from sessionManager cast to TElMemorySessionManager.
        /// </summary>
        protected override string Dk(string name)
        {
            if (Ol.E(name, "AssertionsOneTimeUse"))
                return am().aX(server.AssertionsOneTimeUse);
            else if (Ol.E(name, "ServerName"))
                return am().aX(server.ServerName);
            else if (Ol.E(name, "MaxIssueInstantTimeDiff"))
                return am().aX((long) server.MaxIssueInstantTimeDiff);
            else if (Ol.E(name, "AssertionsTTL"))
                return am().aX((long) server.AssertionsTTL);
            else if (Ol.E(name, "DefaultPassiveAuthnContextClassRef"))
                return am().aX(server.DefaultPassiveAuthnContextClassRef);
            else if (Ol.E(name, "SubjectConfirmationMethod"))
                return am().aX(server.SubjectConfirmationMethod);
            else if (Ol.E(name, "DefaultNameIDPolicyFormat"))
                return am().aX(server.DefaultNameIDPolicyFormat);
            else if (Ol.E(name, "NotBeforeTimeout"))
                return am().aX((long) server.NotBeforeTimeout);
            else if (Ol.E(name, "PortRangeFrom"))
                return am().aX((long) server.PortRangeFrom);
            else if (Ol.E(name, "PortRangeTo"))
                return am().aX((long) server.PortRangeTo);
            else if (Ol.E(name, "BoundPort"))
                return am().aX((long) server.BoundPort);
            else if (Ol.E(name, "SessionTTL"))
                return am().aX((long) server.SessionTTL);
            else if (Ol.E(name, "SessionTimeout"))
                return am().aX((long) server.SessionTimeout);
            else if (Ol.E(name, "HandshakeTimeout"))
                return am().aX((long) server.HandshakeTimeout);
            else if (Ol.E(name, "TempPath"))
                return am().aX(tempPath);
            else if (Ol.E(name, "DualStack"))
                return am().aX(dualStack);
            else if (Ol.E(name, "OrganizationName"))
                return am().aX(organizationName);
            else if (Ol.E(name, "OrganizationDisplayName"))
                return am().aX(organizationDisplayName);
            else if (Ol.E(name, "OrganizationURL"))
                return am().aX(organizationURL);
            else if (Ol.E(name, "OrganizationLang"))
                return am().aX(organizationLang);
            else if (Ol.E(name, "ContactPerson"))
                return am().aX(contactPerson);
            else if (Ol.E(name, "SessionStickAroundTime"))
                return am().aX((long) ((SBXMLSAMLCommon.TElMemorySessionManager) sessionManager).DisposedStickAroundTime);
            else if (Ol.E(name, "IgnoreSessionRefCountsWhenDisposing"))
                return am().aX(((SBXMLSAMLCommon.TElMemorySessionManager) sessionManager).IgnoreRefCountsWhenDisposing);
            else
                return base.Dk(name);
        }

        /// <summary>
        /// Writes a named setting, parsing the text with am().aw, aJ or aF according to the target
        /// type; unknown names go to base.I. BoundPort has no case here, so it can be read through
        /// Dk, but a write falls through to the base class.
        /// </summary>
        protected override void I(string name, string value)
        {
            if (Ol.E(name, "AssertionsOneTimeUse"))
                server.AssertionsOneTimeUse = am().aw(value);
            else if (Ol.E(name, "ServerName"))
                server.ServerName = am().aJ(value);
            else if (Ol.E(name, "MaxIssueInstantTimeDiff"))
                server.MaxIssueInstantTimeDiff = am().aF(value);
            else if (Ol.E(name, "AssertionsTTL"))
                server.AssertionsTTL = am().aF(value);
            else if (Ol.E(name, "DefaultPassiveAuthnContextClassRef"))
                server.DefaultPassiveAuthnContextClassRef = am().aJ(value);
            else if (Ol.E(name, "SubjectConfirmationMethod"))
                server.SubjectConfirmationMethod = am().aJ(value);
            else if (Ol.E(name, "DefaultNameIDPolicyFormat"))
                server.DefaultNameIDPolicyFormat = am().aJ(value);
            else if (Ol.E(name, "NotBeforeTimeout"))
                server.NotBeforeTimeout = am().aF(value);
            else if (Ol.E(name, "PortRangeFrom"))
                server.PortRangeFrom = am().aF(value);
            else if (Ol.E(name, "PortRangeTo"))
                server.PortRangeTo = am().aF(value);
            else if (Ol.E(name, "SessionTTL"))
                server.SessionTTL = am().aF(value);
            else if (Ol.E(name, "SessionTimeout"))
                server.SessionTimeout = am().aF(value);
            else if (Ol.E(name, "HandshakeTimeout"))
                server.HandshakeTimeout = am().aF(value);
            else if (Ol.E(name, "TempPath"))
                tempPath = am().aJ(value);
            else if (Ol.E(name, "DualStack"))
                dualStack = am().aw(value);
            else if (Ol.E(name, "OrganizationName"))
                organizationName = am().aJ(value);
            else if (Ol.E(name, "OrganizationDisplayName"))
                organizationDisplayName = am().aJ(value);
            else if (Ol.E(name, "OrganizationURL"))
                organizationURL = am().aJ(value);
            else if (Ol.E(name, "OrganizationLang"))
                organizationLang = am().aJ(value);
            else if (Ol.E(name, "ContactPerson"))
                contactPerson = am().aJ(value);
            else if (Ol.E(name, "SessionStickAroundTime"))
                ((SBXMLSAMLCommon.TElMemorySessionManager) sessionManager).DisposedStickAroundTime = am().aF(value);
            else if (Ol.E(name, "IgnoreSessionRefCountsWhenDisposing"))
                ((SBXMLSAMLCommon.TElMemorySessionManager) sessionManager).IgnoreRefCountsWhenDisposing = am().aw(value);
            else
                base.I(name, value);
        }

        /// <summary>
        /// The base class resets first, then ResetServer replaces the server and clears all state.
        /// </summary>
        protected override void aO()
        {
            base.aO();
            ResetServer();
        }

        /// <summary>
        /// All owned objects are created before ResetServer runs, because it clears them and hands
        /// sessionManager, authSource and artifactStorage to the new server. server is set to null
        /// first, so ResetServer has no previous server to release. SBXMLSAMLCore is initialized
        /// before any SAML object is created, and the owner becomes the sink only when it is an
        /// IvZ.
        /// </summary>
        public IuN(object owner, object context) : base(owner, context)
        {
            if (owner is IvZ)
                eventSink = (IvZ) owner;
            SBXMLSAMLCore.__Global.Initialize();
            sessionManager = new SBXMLSAMLCommon.TElMemorySessionManager();
            authSource = new SBSAMLIdentityProvider.TElSAMLIDPPasswordMemoryAuthSource();
            authSource.OnValidateCredential += new SBSAMLIdentityProvider.TSBSAMLAuthSourceValidateCredentialEvent(HandleValidateCredential);
            artifactStorage = new SBXMLSAMLCommon.TElMemoryArtifactStorage();
            fileSystem = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
            resourceBuffers = new ON();
            this.tlsCertificates = new INj();
            tlsCertificatesRef = null;
            tlsCertStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase) null);
            signingChain = new INj();
            signingChainRef = null;
            signingChainStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase) null);
            signingCertificate = new INu();
            signingCertificateRef = null;
            encryptionCertificate = new INu();
            encryptionCertificateRef = null;
            metaSigningCertificate = new INu();
            metaSigningCertificateRef = null;
            confirmationCertificate = new INu();
            confirmationCertificateRef = null;
            users = new IhQ();
            serviceProviders = new Ixv();
            clientChain = new INj();
            connectionInfo = null;
            signingKey = new fa();
            signingKeyRef = null;
            server = null;
            socketSettings = new yI();
            tlsSettings = new Zb();
            additionalSettings = new IIN();
            ResetServer();
            INZ.pN().Lz();
        }

        /// <summary>
        /// Passes every owned object to Ol.f: the server first, then the stores, certificates,
        /// adapters, settings and lists. base.av runs last.
        /// </summary>
        public override void av()
        {
            object disposed = server;
            Ol.f(ref disposed);
            server = (SBSAMLIdentityProvider.TElSimpleSAMLIdPServer) disposed;
            disposed = sessionManager;
            Ol.f(ref disposed);
            sessionManager = (SBXMLSAMLCommon.TElCustomSessionManager) disposed;
            disposed = artifactStorage;
            Ol.f(ref disposed);
            artifactStorage = (SBXMLSAMLCommon.TElCustomArtifactStorage) disposed;
            disposed = tlsCertStorage;
            Ol.f(ref disposed);
            tlsCertStorage = (SBCustomCertStorage.TElMemoryCertStorage) disposed;
            disposed = this.tlsCertificates;
            Ol.f(ref disposed);
            this.tlsCertificates = (INj) disposed;
            disposed = signingChainStorage;
            Ol.f(ref disposed);
            signingChainStorage = (SBCustomCertStorage.TElMemoryCertStorage) disposed;
            disposed = signingChain;
            Ol.f(ref disposed);
            signingChain = (INj) disposed;
            disposed = signingCertificate;
            Ol.f(ref disposed);
            signingCertificate = (INu) disposed;
            disposed = encryptionCertificate;
            Ol.f(ref disposed);
            encryptionCertificate = (INu) disposed;
            disposed = metaSigningCertificate;
            Ol.f(ref disposed);
            metaSigningCertificate = (INu) disposed;
            disposed = confirmationCertificate;
            Ol.f(ref disposed);
            confirmationCertificate = (INu) disposed;
            disposed = fileSystem;
            Ol.f(ref disposed);
            fileSystem = (SBDiskFSAdapter.TElDiskFileSystemAdapter) disposed;
            disposed = resourceBuffers;
            Ol.f(ref disposed);
            resourceBuffers = (ON) disposed;
            disposed = authSource;
            Ol.f(ref disposed);
            authSource = (SBSAMLIdentityProvider.TElSAMLIDPCustomAuthSource) disposed;
            disposed = socketSettings;
            Ol.f(ref disposed);
            socketSettings = (yI) disposed;
            disposed = tlsSettings;
            Ol.f(ref disposed);
            tlsSettings = (Zb) disposed;
            disposed = additionalSettings;
            Ol.f(ref disposed);
            additionalSettings = (IIN) disposed;
            disposed = users;
            Ol.f(ref disposed);
            users = (IhQ) disposed;
            disposed = serviceProviders;
            Ol.f(ref disposed);
            serviceProviders = (Ixv) disposed;
            disposed = connectionInfo;
            Ol.f(ref disposed);
            connectionInfo = (Zk) disposed;
            disposed = clientChain;
            Ol.f(ref disposed);
            clientChain = (INj) disposed;
            disposed = signingKey;
            Ol.f(ref disposed);
            signingKey = (fa) disposed;
            base.av();
        }

        /// <summary>
        /// Registers one endpoint for a service provider. An existing registration is found by W()
        /// in serviceProviders, and its provider is looked up on the server by EntityID, raising
        /// 30408716 if the server lacks it. An unknown entity gets a new Ixb and provider added to
        /// both lists. The endpoint is then added by kind (1 assertion consumer, 2 single logout, 3
        /// artifact resolution) and recorded in G as an Ixu holding every argument, which
        /// ApplyServiceSettings reads later.
        /// </summary>
        public void h(int endpointType, int binding, string location, int priority, int index, string entityId)
        {
            SBSAMLIdentityProvider.TElSAMLServiceProviderInfo provider = null;
            SBXMLSAMLMetadata.TElSAMLEndpoint endpoint = null;
            int registrationIndex = -1;
            int last = serviceProviders.get_Count() - 1;
            int current = 0;
            if (current <= last)
            {
                last++;
                do
                {
                    if (Ol.E(serviceProviders.B(current).W(), entityId))
                    {
                        registrationIndex = current;
                        break;
                    }
                    current++;
                }
                while ( current != last );
            }
            Ixb registration;
            if (registrationIndex >= 0)
            {
                last = server.ServiceProviderCount - 1;
                current = 0;
                if (current <= last)
                {
                    last++;
                    do
                    {
                        if (Ol.E(server[current].EntityID, entityId))
                        {
                            provider = server[current];
                            break;
                        }
                        current++;
                    }
                    while ( current != last );
                }
                if (provider == null)
                    Ol.C(30408716, "The entity registration could not be found in the provider");
            }
            else
            {
                registration = new Ixb();
                serviceProviders.f(registration);
                provider = new SBSAMLIdentityProvider.TElSAMLServiceProviderInfo();
                provider.EntityID = entityId;
                registration.n(provider);
                server.AddServiceProvider(provider);
            }
            endpoint = new SBXMLSAMLMetadata.TElSAMLEndpoint();
            endpoint.Location = location;
            endpoint.Binding = IxI.B(binding);
            endpoint._Index = index;
            endpoint.IsDefault = false;
            endpoint.Priority = priority;
            object disposed;
            try
            {
                last = endpointType;
                switch (last)
                {
                    case 2:
                        provider.AddSingleLogoutService(endpoint);
                        break;
                    case 3:
                        provider.AddArtifactResolutionService(endpoint);
                        break;
                    case 1:
                        provider.AddAssertionConsumerService(endpoint);
                        break;
                    // An unsupported kind raises 30408716. The catch passes the endpoint to Ol.f
                    // and rethrows, so nothing is recorded in G.
                    default:
                        Ol.C(30408716, "SP endpoint of unsupported type encountered (" + Ol.ID(endpointType) + ")");
                        break;
                }
            }
            catch (System.Exception)
            {
                disposed = endpoint;
                Ol.f(ref disposed);
                endpoint = (SBXMLSAMLMetadata.TElSAMLEndpoint) disposed;
                throw;
            }
            Ixu endpointInfo = new Ixu();
            endpointInfo.Y(endpoint);
            endpointInfo.eO(endpointType);
            endpointInfo.g(binding);
            endpointInfo.Z(location);
            endpointInfo.j(priority);
            endpointInfo.x(index);
            endpointInfo.ee(entityId);
            G.f(endpointInfo);
        }

        /// <summary>
        /// Adds an empty provider for entityId. It first requires serviceProviders and the server
        /// to hold the same count, raising 1048579 otherwise, and rejects an EntityID the server
        /// already has with 1048577. If adding throws, the provider goes to Ol.f and the exception
        /// is not passed on.
        /// </summary>
        public void V(string entityId, string options)
        {
            if (serviceProviders.get_Count() != server.ServiceProviderCount)
                Ol.C(1048579, "Internal error: inconsistent service state");
            int last = server.ServiceProviderCount - 1;
            int index = 0;
            if (index <= last)
            {
                last++;
                do
                {
                    if (Ol.E(entityId, server[index].EntityID))
                        Ol.C(1048577, "A service provider with this EntityID is already registered");
                    index++;
                }
                while ( index != last );
            }
            SBSAMLIdentityProvider.TElSAMLServiceProviderInfo provider = new SBSAMLIdentityProvider.TElSAMLServiceProviderInfo();
            try
            {
                provider.EntityID = entityId;
                server.AddServiceProvider(provider);
                Ixb registration = new Ixb();
                registration.n(provider);
                serviceProviders.f(registration);
            }
            catch (System.Exception)
            {
                object disposed = provider;
                Ol.f(ref disposed);
                provider = (SBSAMLIdentityProvider.TElSAMLServiceProviderInfo) disposed;
            }
        }

        /// <summary>
        /// Removes a provider by position from the server's service provider list.
        /// </summary>
        public void eb(int index)
        {
            server.RemoveServiceProvider(index);
        }

        /// <summary>
        /// Reads an organization or contact field by case-insensitive name; any other name gives an
        /// empty string.
        /// </summary>
        public string eh(string name)
        {
            if (SBStrUtils.__Global.StringEquals(name, "ContactPerson", true))
                return contactPerson;
            else if (SBStrUtils.__Global.StringEquals(name, "OrganizationName", true))
                return organizationName;
            else if (SBStrUtils.__Global.StringEquals(name, "OrganizationDisplayName", true))
                return organizationDisplayName;
            else if (SBStrUtils.__Global.StringEquals(name, "OrganizationURL", true))
                return organizationURL;
            else if (SBStrUtils.__Global.StringEquals(name, "OrganizationLang", true))
                return organizationLang;
            else
                return "";
        }

        /// <summary>
        /// Writes the same fields by case-insensitive name; other names are ignored without an
        /// error.
        /// </summary>
        public void f(string name, string value)
        {
            if (SBStrUtils.__Global.StringEquals(name, "ContactPerson", true))
                contactPerson = value;
            else if (SBStrUtils.__Global.StringEquals(name, "OrganizationName", true))
                organizationName = value;
            else if (SBStrUtils.__Global.StringEquals(name, "OrganizationDisplayName", true))
                organizationDisplayName = value;
            else if (SBStrUtils.__Global.StringEquals(name, "OrganizationURL", true))
                organizationURL = value;
            else if (SBStrUtils.__Global.StringEquals(name, "OrganizationLang", true))
                organizationLang = value;
        }

        /// <summary>
        /// Reads one property of a session by case-insensitive name, formatting it with am().aX.
        /// Whenever FindSession returns a session, it is released in finally, even when it is not
        /// an IdP session and error 30408719 is raised. Unknown names give an empty string.
        /// </summary>
        public string BP(string sessionId, string name)
        {
            byte[] buffer = null;
            SBXMLSAMLCommon.TElSAMLSession session = server.FindSession(sessionId);
            SBSAMLIdentityProvider.TElSAMLIDPSession idpSession;
            string result = default(string);
            try
            {
                if (session is SBSAMLIdentityProvider.TElSAMLIDPSession)
                {
                    idpSession = (SBSAMLIdentityProvider.TElSAMLIDPSession) session;
                    if (SBStrUtils.__Global.StringEquals(name, "LoggedIn", true))
                        result = am().aX(idpSession.LoggedIn);
                    else if (SBStrUtils.__Global.StringEquals(name, "Stage", true))
                        result = am().aX(SBSAMLIdentityProvider.__Global.IdPSessionStageEnumToStr(idpSession.Stage));
                    else if (SBStrUtils.__Global.StringEquals(name, "Login", true))
                        result = am().aX(idpSession.Login);
                    else if (SBStrUtils.__Global.StringEquals(name, "Certificate", true))
                    {
                        // SaveToBuffer runs twice with Ol.T(buffer, size) in between: the first
                        // call reports the size and the second fills the buffer. The first size
                        // bytes then go through Ol.V.
                        if (idpSession.Certificate != null)
                        {
                            int size = 0;
                            idpSession.Certificate.SaveToBuffer(ref buffer, ref size);
                            buffer = Ol.T(buffer, size);
                            idpSession.Certificate.SaveToBuffer(ref buffer, ref size);
                            result = am().aX(Ol.V(buffer, 0, size));
                        }
                        else
                            result = "";
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "NameID", true))
                    {
                        if (idpSession.NameID != null)
                        {
                            if (idpSession.NameID is SBXMLSAMLCore.TElSAMLNameIDElement)
                                result = am().aX(((SBXMLSAMLCore.TElSAMLNameIDElement) idpSession.NameID).Value);
                            else
                                result = "";
                        }
                        else
                            result = "";
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "NameIDFormat", true))
                    {
                        if (idpSession.NameID != null)
                        {
                            if (idpSession.NameID is SBXMLSAMLCore.TElSAMLNameIDElement)
                                result = am().aX(((SBXMLSAMLCore.TElSAMLNameIDElement) idpSession.NameID).Format);
                            else
                                result = "";
                        }
                        else
                            result = "";
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "FormattedNameID", true))
                    {
                        // FormattedNameID combines the value, format, name qualifier, SP name
                        // qualifier and SP provided id through IuZ.d, with an empty second
                        // argument.
                        if (idpSession.NameID != null)
                        {
                            if (idpSession.NameID is SBXMLSAMLCore.TElSAMLNameIDElement)
                                result = am().aX(IuZ.d(((SBXMLSAMLCore.TElSAMLNameIDElement) idpSession.NameID).Value, "", ((SBXMLSAMLCore.TElSAMLNameIDElement) idpSession.NameID).Format, ((SBXMLSAMLCore.TElSAMLNameIDElement) idpSession.NameID).NameQualifier, ((SBXMLSAMLCore.TElSAMLNameIDElement) idpSession.NameID).SPNameQualifier, ((SBXMLSAMLCore.TElSAMLNameIDElement) idpSession.NameID).SPProvidedID));
                            else
                                result = "";
                        }
                        else
                            result = "";
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "LoginAttempts", true))
                        result = am().aX((long) idpSession.LoginAttempts);
                    else if (SBStrUtils.__Global.StringEquals(name, "Binding", true))
                        result = am().aX(IxI.K(idpSession.Binding));
                    else if (SBStrUtils.__Global.StringEquals(name, "ResponseLocation", true))
                        result = am().aX(idpSession.ResponseLocation);
                    else if (SBStrUtils.__Global.StringEquals(name, "AuthnContextClassRef", true))
                        result = am().aX(idpSession.AuthnContextClassRef);
                    else if (SBStrUtils.__Global.StringEquals(name, "NameIDPolicyFormat", true))
                        result = am().aX(idpSession.NameIDPolicyFormat);
                    else if (SBStrUtils.__Global.StringEquals(name, "NameIDPolicyIdentifier", true))
                        result = am().aX(idpSession.NameIDPolicyIdentifier);
                    else if (SBStrUtils.__Global.StringEquals(name, "SessionIndex", true))
                        result = am().aX(idpSession.SessionIndex);
                    else if (SBStrUtils.__Global.StringEquals(name, "IdPSSO", true))
                        result = am().aX(idpSession.IdPSSO);
                    else if (SBStrUtils.__Global.StringEquals(name, "AuthnRequestID", true))
                        result = am().aX(idpSession.AuthnRequestID);
                    else if (SBStrUtils.__Global.StringEquals(name, "LogoutRequestID", true))
                        result = am().aX(idpSession.LogoutRequestID);
                    else if (SBStrUtils.__Global.StringEquals(name, "CustomAuthFlow", true))
                        result = am().aX(idpSession.CustomAuthFlow);
                    else if (SBStrUtils.__Global.StringEquals(name, "URL", true))
                        result = am().aX(idpSession.URL);
                    else if (SBStrUtils.__Global.StringEquals(name, "Session", true))
                        result = am().aX(idpSession.Session);
                    else if (SBStrUtils.__Global.StringEquals(name, "RelayState", true))
                        result = am().aX(idpSession.RelayState);
                    else if (SBStrUtils.__Global.StringEquals(name, "Expires", true))
                        result = am().aX(Ol.x(idpSession.Expires));
                    else if (SBStrUtils.__Global.StringEquals(name, "UserData", true))
                        result = am().aX(idpSession.UserData);
                    else if (SBStrUtils.__Global.StringEquals(name, "SP", true))
                    {
                        if (idpSession.LastSP != null)
                            result = am().aX(idpSession.LastSP.EntityID);
                        else
                            result = "";
                    }
                    else
                        result = "";
                }
                else
                    Ol.C(30408719, "Session not found (" + sessionId + ")");
            }
            finally
            {
                if (session != null)
                    server.ReleaseSession(session);
            }
            return result;
        }

        /// <summary>
        /// Sets one session property by case-insensitive name. Stage, LoggedIn, Binding, Expires,
        /// SP, NameIDFormat and FormattedNameID can be read by BP but have no case here. Any
        /// recognised name counts as a change, including NameID when the session has none. A change
        /// sends the session's Save() text to the sink with connection id -1, and the session is
        /// released in finally.
        /// </summary>
        public void GM(string sessionId, string name, string value)
        {
            SBXMLSAMLCommon.TElSAMLSession session = server.FindSession(sessionId);
            try
            {
                if (session is SBSAMLIdentityProvider.TElSAMLIDPSession)
                {
                    bool changed = true;
                    SBSAMLIdentityProvider.TElSAMLIDPSession idpSession = (SBSAMLIdentityProvider.TElSAMLIDPSession) session;
                    if (SBStrUtils.__Global.StringEquals(name, "Login", true))
                        idpSession.Login = am().aJ(value);
                    else if (SBStrUtils.__Global.StringEquals(name, "Certificate", true))
                    {
                        // The certificate text is parsed with aJ, turned into bytes by Ol.Is and
                        // loaded with an empty password. A non-zero load result raises 30408708,
                        // and any exception sends the new certificate to Ol.f and is rethrown.
                        byte[] certificateData = Ol.Is(am().aJ(value));
                        SBX509.TElX509Certificate certificate = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase) null);
                        try
                        {
                            int certificateLength;
                            if (certificateData != null)
                                certificateLength = certificateData.Length;
                            else
                            {
                                certificateLength = 0;
                            }
                            int loadResult = certificate.LoadFromBufferAuto(certificateData, 0, certificateLength, "");
                            if (loadResult == 0)
                                idpSession.Certificate = certificate;
                            else
                                Ol.C(30408708, "Failed to load certificate, error " + Ol.ID(loadResult));
                        }
                        catch (System.Exception)
                        {
                            object disposed = certificate;
                            Ol.f(ref disposed);
                            certificate = (SBX509.TElX509Certificate) disposed;
                            throw;
                        }
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "NameID", true))
                    {
                        if (idpSession.NameID != null)
                            idpSession.NameID.TextValue = am().aJ(value);
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "LoginAttempts", true))
                        idpSession.LoginAttempts = am().aF(value);
                    else if (SBStrUtils.__Global.StringEquals(name, "ResponseLocation", true))
                        idpSession.ResponseLocation = am().aJ(value);
                    else if (SBStrUtils.__Global.StringEquals(name, "AuthnContextClassRef", true))
                        idpSession.AuthnContextClassRef = am().aJ(value);
                    else if (SBStrUtils.__Global.StringEquals(name, "NameIDPolicyFormat", true))
                        idpSession.NameIDPolicyFormat = am().aJ(value);
                    else if (SBStrUtils.__Global.StringEquals(name, "NameIDPolicyIdentifier", true))
                        idpSession.NameIDPolicyIdentifier = am().aJ(value);
                    else if (SBStrUtils.__Global.StringEquals(name, "SessionIndex", true))
                        idpSession.SessionIndex = am().aJ(value);
                    else if (SBStrUtils.__Global.StringEquals(name, "IdPSSO", true))
                        idpSession.IdPSSO = am().aw(value);
                    else if (SBStrUtils.__Global.StringEquals(name, "AuthnRequestID", true))
                        idpSession.AuthnRequestID = am().aJ(value);
                    else if (SBStrUtils.__Global.StringEquals(name, "LogoutRequestID", true))
                        idpSession.LogoutRequestID = am().aJ(value);
                    else if (SBStrUtils.__Global.StringEquals(name, "CustomAuthFlow", true))
                        idpSession.CustomAuthFlow = am().aw(value);
                    else if (SBStrUtils.__Global.StringEquals(name, "URL", true))
                        idpSession.URL = am().aJ(value);
                    else if (SBStrUtils.__Global.StringEquals(name, "Session", true))
                        idpSession.Session = am().aJ(value);
                    else if (SBStrUtils.__Global.StringEquals(name, "RelayState", true))
                        idpSession.RelayState = am().aJ(value);
                    else if (SBStrUtils.__Global.StringEquals(name, "UserData", true))
                        idpSession.UserData = am().aJ(value);
                    else
                        changed = false;
                    if (changed && eventSink != null)
                    {
                        string state = idpSession.Save();
                        eventSink.FireSessionStateSave(-1L, sessionId, state);
                    }
                }
                else
                    Ol.C(30408719, "Session not found (" + sessionId + ")");
            }
            finally
            {
                if (session != null)
                    server.ReleaseSession(session);
            }
        }

        /// <summary>
        /// Hands a raw request straight to the server's generic processing and returns its response
        /// bytes.
        /// </summary>
        public byte[] BB(long connectionId, byte[] request)
        {
            return server.ProcessGenericRequest(connectionId, request);
        }

        /// <summary>
        /// Imports metadata text as UTF-8 through a memory stream rewound to 0. Own metadata
        /// replaces the server's IdP settings; sessionManager is then assigned again, and
        /// ReadIdPSettings copies endpoints and certificates back here. SP metadata creates a
        /// provider that is added to the server and to serviceProviders; if loading or adding
        /// throws, the provider goes to Ol.f and the exception is not passed on. The stream is
        /// released in finally.
        /// </summary>
        public void Bm(string metadata, bool ownMetadata)
        {
            byte[] data = SBStrUtils.__Global.StrToUTF8(metadata);
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            SBSAMLIdentityProvider.TElSAMLServiceProviderInfo provider;
            Ixb registration;
            object disposed;
            try
            {
                int dataLength;
                if (data != null)
                    dataLength = data.Length;
                else
                {
                    dataLength = 0;
                }
                stream.Write(data, 0, dataLength);
                stream.Position = 0L;
                if (ownMetadata)
                {
                    server.LoadIdPMetadata(stream);
                    server.SessionManager = sessionManager;
                    ReadIdPSettings();
                }
                else
                {
                    provider = new SBSAMLIdentityProvider.TElSAMLServiceProviderInfo();
                    try
                    {
                        provider.LoadMetadata((System.IO.Stream) stream);
                        server.AddServiceProvider(provider);
                        registration = new Ixb();
                        registration.n(provider);
                        serviceProviders.f(registration);
                    }
                    catch (System.Exception)
                    {
                        disposed = provider;
                        Ol.f(ref disposed);
                        provider = (SBSAMLIdentityProvider.TElSAMLServiceProviderInfo) disposed;
                    }
                }
            }
            finally
            {
                disposed = stream;
                Ol.f(ref disposed);
                stream = (System.IO.MemoryStream) disposed;
            }
        }

        /// <summary>
        /// Exports metadata as text. On an inactive server, the certificates, and for own metadata
        /// the service settings, are applied first so the output matches the current configuration;
        /// an active server already received them in BE. Own metadata is saved through the server;
        /// otherwise Ol.l is called. The stream is rewound, read in full into a buffer of its
        /// length and decoded as UTF-8.
        /// </summary>
        public string Bh(bool ownMetadata, int options)
        {
            byte[] data = null;
            if (!l())
            {
                ApplyCertificates();
                if (ownMetadata)
                    ApplyServiceSettings();
            }
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            try
            {
                if (ownMetadata)
                    server.SaveMetadata((System.IO.Stream) stream);
                else
                    Ol.l();
                stream.Position = 0L;
                data = Ol.T(data, (int) stream.Length);
                int dataLength;
                if (data != null)
                    dataLength = data.Length;
                else
                {
                    dataLength = 0;
                }
                stream.Read(data, 0, dataLength);
                return SBStrUtils.__Global.UTF8ToStr(data);
            }
            finally
            {
                object disposed = stream;
                Ol.f(ref disposed);
                stream = (System.IO.MemoryStream) disposed;
            }
        }

        /// <summary>
        /// Starts the server. Both checks come before anything is changed: an empty base path while
        /// online raises 30408707, and an already active server raises 1048579. Then the TLS
        /// settings, IPv6 and dual stack are applied, the TLS and signing stores are filled when
        /// their lists are non-empty, certificates and service settings are pushed, and client
        /// authentication is set from clientAuthMode. M is called with the server under the name
        /// "SAMLIdPServer.BeforeStartServer.SAMLIdPServer", and finally the server is activated
        /// unless offlineMode is set.
        /// </summary>
        public void BE()
        {
            string basePath = fileSystem.BasePath;
            int basePathLength;
            if (basePath != null)
                basePathLength = basePath.Length;
            else
            {
                basePathLength = 0;
            }
            if (basePathLength == 0 && !offlineMode)
                Ol.C(30408707, "Base directory not set");
            if (server.Active)
                Ol.C(1048579, "The server is already in active state");
            tlsSettings.d(server);
            server.UseIPv6 = socketSettings.BY();
            server.SocketSettings.DualStack = dualStack;
            // An empty certificate list leaves server.CertStorage as it was; the signing store
            // below follows the same rule.
            if (this.tlsCertificates != null && this.tlsCertificates.U() > 0)
            {
                IIb.R(this.tlsCertificates, tlsCertStorage, true);
                server.CertStorage = tlsCertStorage;
            }
            if (signingChain != null && signingChain.U() > 0)
            {
                IIb.R(signingChain, signingChainStorage, true);
                server.SigningCertStorage = signingChainStorage;
            }
            ApplyCertificates();
            ApplyServiceSettings();
            if (clientAuthMode == 0)
                server.ClientAuthentication = false;
            else
            {
                server.ClientAuthentication = true;
                if (clientAuthMode == 1)
                    server.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequestCert;
                else
                    server.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequireCert;
            }
            M(0, "SAMLIdPServer.BeforeStartServer.SAMLIdPServer", (object) server);
            if (!offlineMode)
            {
                // Activation errors are passed to yW.i with a message instead of escaping
                // unchanged; the settings applied above stay on the server either way.
                try
                {
                    server.Active = true;
                }
                catch (System.Exception error)
                {
                    yW.i(error, "Failed to start the server");
                }
            }
        }

        /// <summary>
        /// Stops the server if it is active, with errors going to yW.i. The TLS and signing stores
        /// are cleared in finally whether stopping succeeded, failed or was not needed.
        /// </summary>
        public void BV()
        {
            try
            {
                if (server.Active)
                {
                    try
                    {
                        server.Active = false;
                    }
                    catch (System.Exception error)
                    {
                        yW.i(error, "Failed to stop the server");
                    }
                }
            }
            finally
            {
                tlsCertStorage.Clear();
                signingChainStorage.Clear();
            }
        }

        /// <summary>
        /// Requires an active server. Connection data and client certificates are fetched into
        /// temporaries. connectionInfo is then replaced by a new Zk for this id, and clientChain is
        /// refilled with one INu per certificate saved to a buffer. Both temporaries go to Ol.f in
        /// finally, and the id is cast to int for the server calls.
        /// </summary>
        public void eR(long connectionId)
        {
            Bw();
            SBSSLServer.TElSimpleSSLServerConnectionInfo info = new SBSSLServer.TElSimpleSSLServerConnectionInfo();
            SBCustomCertStorage.TElMemoryCertStorage certificates = new SBCustomCertStorage.TElMemoryCertStorage();
            object disposed;
            try
            {
                server.GetConnectionInfo((int) connectionId, info, certificates);
                if (connectionInfo != null)
                {
                    disposed = connectionInfo;
                    Ol.f(ref disposed);
                    connectionInfo = (Zk) disposed;
                }
                connectionInfo = new Zk(connectionId, info.Address, info.Port);
                connectionInfo.OB(info.ConnectionInfo);
                clientChain.Clear();
                int last = certificates.Count - 1;
                int index = 0;
                if (index <= last)
                {
                    last++;
                    do
                    {
                        SBX509.TElX509Certificate certificate = certificates[index];
                        byte[] data = certificate.SaveToBuffer("", 1);
                        int dataLength;
                        if (data != null)
                            dataLength = data.Length;
                        else
                        {
                            dataLength = 0;
                        }
                        INu wrapped = new INu(data, 0, dataLength);
                        clientChain.f(wrapped);
                        index++;
                    }
                    while ( index != last );
                }
            }
            finally
            {
                disposed = certificates;
                Ol.f(ref disposed);
                certificates = (SBCustomCertStorage.TElMemoryCertStorage) disposed;
                disposed = info;
                Ol.f(ref disposed);
                info = (SBSSLServer.TElSimpleSSLServerConnectionInfo) disposed;
            }
        }

        /// <summary>
        /// Each entry from ListClients is followed by CRLF: two clients "a" and "b" give
        /// "a\r\nb\r\n", and no clients give an empty string.
        /// </summary>
        public string Bu()
        {
            string result = "";
            SBStringList.TElStringList clients = new SBStringList.TElStringList();
            try
            {
                server.ListClients(clients);
                int last = clients.Count - 1;
                int index = 0;
                if (index <= last)
                {
                    last++;
                    do
                    {
                        result = result + clients[index] + "\r\n";
                        index++;
                    }
                    while ( index != last );
                }
            }
            finally
            {
                object disposed = clients;
                Ol.f(ref disposed);
                clients = (SBStringList.TElStringList) disposed;
            }
            return result;
        }

        /// <summary>
        /// Requires an active server. An exception from CloseClient sets the result to false and
        /// goes to yW.i, so false is returned unless yW.i throws.
        /// </summary>
        public bool BN(long connectionId, bool forced)
        {
            Bw();
            bool result;
            try
            {
                result = server.CloseClient((int) connectionId, forced);
            }
            catch (System.Exception error)
            {
                result = false;
                yW.i(error, "Disconnect failed");
            }
            return result;
        }

        /// <summary>
        /// Returns 6 and uses none of its arguments, as do d, R, k, W, x and the four-argument V
        /// that follow.
        /// </summary>
        public int m(long connectionId, string url, int binding, string data)
        {
            return 6;
        }

        public int d(long connectionId, string url, int binding, string data)
        {
            return 6;
        }

        public int R(long connectionId, string url, int binding, string data, string relayState)
        {
            return 6;
        }

        public int k(long connectionId, string url, int binding, string data, string relayState)
        {
            return 6;
        }

        public int W(long connectionId, string url, string data, string requestId)
        {
            return 6;
        }

        public int x(long connectionId, string url, string data, string requestId)
        {
            return 6;
        }

        public int V(long connectionId, string url, string data, string requestId)
        {
            return 6;
        }

        /// <summary>
        /// Processes a sign-out request. responseUrl starts as url and may be changed by the
        /// server. The final URL, the result converted by q, the response decoded as UTF-8 and the
        /// redirect flag are reported through m before the result is returned.
        /// </summary>
        public int h(long connectionId, string url, string data, string requestId)
        {
            byte[] response = null;
            string responseUrl = url;
            bool redirect = false;
            SBXMLSAMLCommon.TSBSAMLRequestProcessingResult processingResult = server.ProcessSignOutRequest(connectionId, ref responseUrl, SBStrUtils.__Global.StrToUTF8(data), ref response, ref redirect);
            int result = q(processingResult);
            m(connectionId, responseUrl, requestId, result, SBStrUtils.__Global.UTF8ToStr(response), redirect);
            return result;
        }

        /// <summary>
        /// Same flow as h, for a sign-on request.
        /// </summary>
        public int q(long connectionId, string url, string data, string requestId)
        {
            byte[] response = null;
            string responseUrl = url;
            bool redirect = false;
            SBXMLSAMLCommon.TSBSAMLRequestProcessingResult processingResult = server.ProcessSignOnRequest(connectionId, ref responseUrl, SBStrUtils.__Global.StrToUTF8(data), ref response, ref redirect);
            int result = q(processingResult);
            m(connectionId, responseUrl, requestId, result, SBStrUtils.__Global.UTF8ToStr(response), redirect);
            return result;
        }

        /// <summary>
        /// Same flow as h, for a submitted login form.
        /// </summary>
        public int Y(long connectionId, string url, string data, string requestId)
        {
            byte[] response = null;
            string responseUrl = url;
            bool redirect = false;
            SBXMLSAMLCommon.TSBSAMLRequestProcessingResult processingResult = server.ProcessLoginForm(connectionId, ref responseUrl, SBStrUtils.__Global.StrToUTF8(data), ref response, ref redirect);
            int result = q(processingResult);
            m(connectionId, responseUrl, requestId, result, SBStrUtils.__Global.UTF8ToStr(response), redirect);
            return result;
        }

        /// <summary>
        /// Reads a header of a connection's current request. Custom headers are scanned first for a
        /// line where Ol.s places "name: " at Ol.K(), and the value is taken from after that
        /// prefix; for a name "X-Trace" the prefix "X-Trace: " is 9 characters long. If no line
        /// matches, an empty name returns the raw headers, known names are matched to request
        /// properties after Ol.Im, and any other name goes to GetHeaderByName. Exceptions go to
        /// yW.i.
        /// </summary>
        public string BD(long connectionId, string headerName)
        {
            if (!server.Active && !offlineMode)
                Ol.C(1048579, "The server is not active");
            string result = "";
            try
            {
                SBTCPServer.TElTCPServerClientThread thread = server.GetClientThreadByID((int) connectionId);
                if (thread is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread && ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) thread).IdentityProvider.CurrentRequest != null)
                {
                    SBHTTPSServer.TElHTTPServerRequestParams request = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) thread).IdentityProvider.CurrentRequest;
                    SBStringList.TElStringList headers = request.CustomHeaders;
                    bool found = false;
                    int last = headers.Count - 1;
                    int index = 0;
                    if (index <= last)
                    {
                        last++;
                        do
                        {
                            if (Ol.s(headers[index], headerName + ": ") == Ol.K())
                            {
                                string prefix = headerName + ": ";
                                int prefixLength;
                                if (prefix != null)
                                    prefixLength = prefix.Length;
                                else
                                {
                                    prefixLength = 0;
                                }
                                result = Ol.Z(headers[index], prefixLength + Ol.K());
                                found = true;
                                break;
                            }
                            index++;
                        }
                        while ( index != last );
                    }
                    if (!found)
                    {
                        // Date headers are rendered with DateTimeToUTCTime, and the length and
                        // range values are formatted with Ol.IR. "cookie" and "cookies" both
                        // return the cookie list text.
                        string lowerName = Ol.Im(headerName);
                        if (SBStrUtils.__Global.StringIsEmpty(headerName))
                            result = request.RawHeaders;
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "content-length"))
                            result = Ol.IR(request.ContentLength);
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "content-range-start"))
                            result = Ol.IR(request.ContentRangeStart);
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "content-range-end"))
                            result = Ol.IR(request.ContentRangeEnd);
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "content-range-fullsize"))
                            result = Ol.IR(request.ContentRangeFullSize);
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "content-type"))
                            result = request.ContentType;
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "custom"))
                            result = request.CustomHeaders.Text;
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "cookies") || SBStrUtils.__Global.StringEquals(lowerName, "cookie"))
                            result = request.Cookies.Text;
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "date"))
                            result = SBDateUtils.__Global.DateTimeToUTCTime(request.Date, true);
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "accept"))
                            result = request.Accept;
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "accept-charset"))
                            result = request.AcceptCharset;
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "accept-language"))
                            result = request.AcceptLanguage;
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "authorization"))
                            result = request.Authorization;
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "connection"))
                            result = request.Connection;
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "if-match"))
                            result = request.IfMatch;
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "if-modified-since"))
                            result = SBDateUtils.__Global.DateTimeToUTCTime(request.IfModifiedSince, true);
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "if-none-match"))
                            result = request.IfNoneMatch;
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "if-unmodified-since"))
                            result = SBDateUtils.__Global.DateTimeToUTCTime(request.IfUnmodifiedSince, true);
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "from"))
                            result = request.From;
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "referer"))
                            result = request.Referer;
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "user-agent"))
                            result = request.UserAgent;
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "host"))
                            result = request.Host;
                        else
                            result = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(request.CustomHeaders, headerName);
                    }
                }
            }
            catch (System.Exception error)
            {
                yW.i(error, "Failed to read the response data");
            }
            return result;
        }

        /// <summary>
        /// Reads a header already set on the current response. Only the custom headers are
        /// searched, and a missing header gives an empty string.
        /// </summary>
        public string BY(long connectionId, string headerName)
        {
            if (!server.Active && !offlineMode)
                Ol.C(1048579, "The server is not active");
            string result = "";
            try
            {
                SBTCPServer.TElTCPServerClientThread thread = server.GetClientThreadByID((int) connectionId);
                if (thread is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread && ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) thread).IdentityProvider.CurrentResponse != null)
                {
                    SBStringList.TElStringList headers = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) thread).IdentityProvider.CurrentResponse.CustomHeaders;
                    int last = headers.Count - 1;
                    int index = 0;
                    if (index <= last)
                    {
                        last++;
                        do
                        {
                            if (Ol.s(headers[index], headerName + ": ") == Ol.K())
                            {
                                string prefix = headerName + ": ";
                                int prefixLength;
                                if (prefix != null)
                                    prefixLength = prefix.Length;
                                else
                                {
                                    prefixLength = 0;
                                }
                                result = Ol.Z(headers[index], prefixLength + Ol.K());
                                break;
                            }
                            index++;
                        }
                        while ( index != last );
                    }
                }
            }
            catch (System.Exception error)
            {
                yW.i(error, "Failed to read the response data");
            }
            return result;
        }

        /// <summary>
        /// Sets a response header. The first custom header line starting with "name: " is replaced
        /// by "name: value"; if none exists, the line is appended. An active server is required
        /// unless offlineMode is set, and errors go to yW.i.
        /// </summary>
        public void GG(long connectionId, string headerName, string headerValue)
        {
            if (!server.Active && !offlineMode)
                Ol.C(1048579, "The server is not active");
            try
            {
                SBTCPServer.TElTCPServerClientThread thread = server.GetClientThreadByID((int) connectionId);
                if (thread is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread && ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) thread).IdentityProvider.CurrentResponse != null)
                {
                    SBStringList.TElStringList headers = ((SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) thread).IdentityProvider.CurrentResponse.CustomHeaders;
                    bool found = false;
                    int last = headers.Count - 1;
                    int index = 0;
                    if (index <= last)
                    {
                        last++;
                        do
                        {
                            if (Ol.s(headers[index], headerName + ": ") == Ol.K())
                            {
                                headers[index] = headerName + ": " + headerValue;
                                found = true;
                                break;
                            }
                            index++;
                        }
                        while ( index != last );
                    }
                    if (!found)
                        headers.Add(headerName + ": " + headerValue);
                }
            }
            catch (System.Exception error)
            {
                yW.i(error, "Failed to write the response data");
            }
        }

        public byte[] Bl(long connectionId, string resourceId)
        {
            return resourceBuffers.K(connectionId, "");
        }

        /// <summary>
        /// Passes data to resourceBuffers.d under the connection and resource id, the same call
        /// HandleResourceWrite makes before notifying the sink.
        /// </summary>
        public void GN(long connectionId, string resourceId, byte[] data)
        {
            resourceBuffers.d(connectionId, resourceId, data);
        }

        /// <summary>
        /// Returns resourceBuffers.K for the connection and resource id, the same lookup
        /// HandleResourceRead makes after the sink's read callback.
        /// </summary>
        public byte[] Bq(long connectionId, string resourceId)
        {
            return resourceBuffers.K(connectionId, resourceId);
        }

        /// <summary>
        /// Returns the signing chain through f(), which is null until a chain has been set.
        /// HandleSignatureHandlerPrepared checks it before attaching signingChainStorage.
        /// </summary>
        public INj Bt()
        {
            return f();
        }

        /// <summary>
        /// Returns the single hV instance created by hV's static constructor; Dk, I, BP and GM
        /// format and parse values through it.
        /// </summary>
        public override Of.BM am()
        {
            return hV.f;
        }

        /// <summary>
        /// Factory for IuN: az reports the type, y builds an instance for a given owner and
        /// context, and f holds the one shared instance.
        /// </summary>
        public class hV : Ixa.ha
        {
            internal static readonly IuN.hV f;

            public hV()
            {
            }

            public override System.Type az()
            {
                return typeof(IuN);
            }

            static hV()
            {
                f = new IuN.hV();
            }

            public override object y(object owner, object context)
            {
                return new IuN(owner, context);
            }

            /// <summary>
            /// LN and LD only call the base versions.
            /// </summary>
            public override void LN()
            {
                base.LN();
            }

            public override void LD()
            {
                base.LD();
            }
        }
    }
}
