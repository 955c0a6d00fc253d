/*
 * Runs a SAML identity provider on top of an SBSAMLIdentityProvider.TElSimpleSAMLIdPServer. Host
 * configuration (certificates, users, service providers, endpoints, organization and contact
 * strings) is kept in fields and collections and is mostly pushed into the server by
 * ApplyCertificates and ApplyEndpoints, which sd calls before starting and z calls before
 * exporting metadata from an inactive server. Reset builds a fresh server and binds its callbacks
 * to the handlers here. Most handlers take a connection id and session id from the sender thread
 * (or -1 and an empty string), call the matching Fire method on the sink, and copy values the sink
 * changed back out of arrays. HTTP resources come either from the disk adapter or, for custom
 * responses, from the sink through resourceBuffers, and incoming XML signatures carry a JNe
 * context in the handler Tag until OnSecurityHandlerWorkCompleted removes it.
 */
using System;
using System.IO;
using System.Security;
using System.Windows.Forms;

#nullable disable
namespace velsaNo {
    /// <summary>
    /// Server-side SAML identity provider component. It owns an SBSAMLIdentityProvider server, its
    /// session manager, auth source and artifact storage, and relays each server callback to the
    /// host's ISAMLIdPServerEvents events object. Nearly every handler returns early when events is null, so without
    /// an event sink the server runs on its own defaults.
    /// </summary>
    public class JrU : JPX {
        /// <summary>
        /// Set only in the constructor. OnMetadataPrepared, OnServiceProviderInfoUpdate,
        /// OnSignatureHandlerPrepared and OnValidateCredential do some or all of their work without
        /// a sink, and OnRedirectSignatureFound sets its default validate flag before it tests this
        /// field.
        /// </summary>
        protected ISAMLIdPServerEvents events;
        /// <summary>
        /// Serves every resource that is not a custom response. Its BasePath is read and written
        /// through U and o, and sd stops with code 30408707 when BasePath is empty and offlineMode
        /// is false.
        /// </summary>
        protected SBDiskFSAdapter.TElDiskFileSystemAdapter fileSystem;
        /// <summary>
        /// Per-connection byte store keyed by connection id and a key string. OnResourceWrite puts
        /// the body here before FireResourceWrite and OnResourceRead fetches from here after
        /// FireResourceRead; both then call o on the same pair in a finally block. The host reaches
        /// the same store through EA and Je.
        /// </summary>
        protected zz resourceBuffers;
        /// <summary>
        /// Replaced on each Reset. The session manager, auth source and artifact storage below
        /// outlive it and are attached to each new instance.
        /// </summary>
        protected SBSAMLIdentityProvider.TElSimpleSAMLIdPServer server;
        /// <summary>
        /// The constructor creates this as a TElMemorySessionManager, which EQ and S rely on when
        /// they cast it for SessionStickAroundTime and IgnoreSessionRefCountsWhenDisposing.
        /// </summary>
        protected SBXMLSAMLCommon.TElCustomSessionManager sessionManager;
        /// <summary>
        /// Created with OnValidateCredential already bound, so credential checks against users keep
        /// working after Reset swaps the server. ApplyEndpoints fills it from users on each start
        /// or metadata export.
        /// </summary>
        protected SBSAMLIdentityProvider.TElSAMLIDPCustomAuthSource authSource;
        protected SBXMLSAMLCommon.TElCustomArtifactStorage artifactStorage;
        /// <summary>
        /// The owned list. serverCertificates is either null or this same list, because setter w
        /// copies the caller's entries into it rather than keeping the caller's object. sd loads a
        /// non-empty list into serverCertStorage before the server starts.
        /// </summary>
        protected JJN serverCertificateList;
        /// <summary>
        /// Public view of the server certificates returned by X(). Passing this same object back to
        /// w does nothing, which keeps the list from being cleared or copied onto itself.
        /// </summary>
        protected JJN serverCertificates;
        /// <summary>
        /// Filled by sd from serverCertificateList and assigned to server.CertStorage. It is
        /// cleared again by se and by Reset, so it has contents only while the server is started.
        /// </summary>
        protected SBCustomCertStorage.TElMemoryCertStorage serverCertStorage;
        /// <summary>
        /// Owned list for signing certificates, managed by setter v in the same way as
        /// serverCertificateList is managed by w. sd loads it into signingCertStorage and assigns
        /// that storage as the server's SigningCertStorage.
        /// </summary>
        protected JJN signingCertificateList;
        protected JJN signingCertificates;
        protected SBCustomCertStorage.TElMemoryCertStorage signingCertStorage;
        /// <summary>
        /// Each certificate comes as a pair: the holder is created once in the constructor and
        /// reused, while the public field is either null or that same holder. Setters n, L, h and s
        /// copy into the holder with ES. ApplyCertificates tests the public field and then reads
        /// the certificate from the holder.
        /// </summary>
        protected JJP signingCertificateHolder;
        protected JJP signingCertificate;
        protected JJP encryptionCertificateHolder;
        protected JJP encryptionCertificate;
        protected JJP metaSigningCertificateHolder;
        protected JJP metaSigningCertificate;
        protected JJP confirmationCertificateHolder;
        protected JJP confirmationCertificate;
        /// <summary>
        /// Local user accounts. OnValidateCredential checks passwords against them, and
        /// ApplyEndpoints registers them in authSource. The setter be replaces the contents and
        /// keeps this object.
        /// </summary>
        protected Jdk users;
        /// <summary>
        /// Registered service providers, kept next to server.ServiceProviderCount. Y raises an
        /// error when the two counts differ, so additions through Y, r and a(metadata, false)
        /// update both sides.
        /// </summary>
        protected JNU serviceProviders;
        /// <summary>
        /// When true, sd prepares everything but returns before server.Active is set. The base-path
        /// check in sd and the active-server checks in JJ, Jf and EO are then skipped.
        /// </summary>
        protected bool offlineMode;
        protected string tempPath;
        protected bool dualStack;
        /// <summary>
        /// Read by sd: 0 turns client authentication off, 1 requests a client certificate, and any
        /// other value requires one.
        /// </summary>
        protected int clientAuthMode;
        /// <summary>
        /// Restored by Reset through ki. sd reads the IPv6 choice from it with uk before starting.
        /// </summary>
        protected Xq socketSettings;
        /// <summary>
        /// Applied to the server by sd through f(server). Reset restores it with ki.
        /// </summary>
        protected Xl tlsSettings;
        protected Jfe securitySettings;
        /// <summary>
        /// The organization and contact strings are used only when OnMetadataPrepared builds
        /// metadata. They can be read and written by name through EQ and S, and through bK and G.
        /// </summary>
        protected string organizationName;
        protected string organizationDisplayName;
        protected string organizationUrl;
        protected string organizationLang;
        protected string contactPerson;
        /// <summary>
        /// Built by bw for one connection at a time. The previous object goes through aT.j before
        /// it is replaced.
        /// </summary>
        protected JUH clientInfo;
        /// <summary>
        /// Filled by bw with the certificates the server reports for that connection, stored as JJP
        /// entries.
        /// </summary>
        protected JJN clientCertificates;
        /// <summary>
        /// Same holder pattern as the certificates: bi copies into signingKeyHolder, and signingKey
        /// is null or that holder. ApplyCertificates passes its L to the server only when it is a
        /// TElPublicKeyMaterial.
        /// </summary>
        protected Tr signingKeyHolder;
        protected Tr signingKey;

        /// <summary>
        /// Puts the component back to defaults while keeping the long-lived objects: stores and
        /// lists are cleared in place, the old server goes through aT.j, and a new server is built
        /// and wired. The constructor calls it last, once every field exists, and xN calls it after
        /// base.xN.
        /// </summary>
        private void Reset() {
            JrU self = this;
            // These three are cleared rather than recreated because they are reattached to the new
            // server just below. Recreating them would break the OnValidateCredential binding on
            // authSource made in the constructor.
            sessionManager.Clear();
            authSource.Clear();
            artifactStorage.Clear();
            resourceBuffers.R();
            serverCertificateList.Clear();
            // Only the public reference is dropped; serverCertificateList stays allocated so w can
            // copy into it later.
            serverCertificates = null;
            serverCertStorage.Clear();
            signingCertificateList.Clear();
            signingCertificates = null;
            signingCertStorage.Clear();
            // Signing, encryption, meta-signing and confirmation certificates and the signing key
            // are cleared through their setters, so the holder objects stay in place for the next
            // assignment. A setter returns at once when its field is already null, as on the first
            // Reset from the constructor.
            self.n((JJP) null);
            self.L((JJP) null);
            self.h((JJP) null);
            self.s((JJP) null);
            self.bi((Tr) null);
            // Removing users and service providers here leaves nothing for ApplyEndpoints to push
            // into the new server until the host adds entries again.
            users.Clear();
            serviceProviders.Clear();
            clientCertificates.Clear();
            // Only the reference is dropped. bw passes the old clientInfo to aT.j before it builds
            // a new one.
            clientInfo = (JUH) null;
            // The constructor sets server to null before the first Reset, so this block only runs
            // on later resets. The old instance goes through aT.j and the result is stored back
            // before a new one replaces it.
            if (server != null) {
                object oldServer = server;
                aT.j(ref oldServer);
                server = (SBSAMLIdentityProvider.TElSimpleSAMLIdPServer) oldServer;
            }
            // A fresh server has no endpoints, service providers or certificates. sd and z refill
            // it through ApplyCertificates and ApplyEndpoints, and a(metadata, true) refills it
            // from loaded metadata.
            server = new SBSAMLIdentityProvider.TElSimpleSAMLIdPServer();
            // The shared session manager, auth source and artifact storage are assigned before any
            // event is bound, so the new server works with state that survived the reset.
            server.SessionManager = sessionManager;
            server.AuthSource = authSource;
            server.ArtifactStorage = artifactStorage;
            // Each server callback is bound to a handler on this object. Handlers find the
            // connection by casting sender to a session thread, so a server-level call (any other
            // sender) gets connection id -1.
            server.OnAccept += new SBTCPServer.TSBTCPServerAcceptEvent(self.OnAccept);
            server.OnConnect += new SBTCPServer.TSBTCPServerConnectEvent(self.OnConnect);
            server.OnDisconnect += new SBTCPServer.TSBTCPServerDisconnectEvent(self.OnDisconnect);
            server.OnSSLError += new SBUtils.TSBErrorEvent(self.OnSSLError);
            // Creation and destruction share one handler. OnSessionEvent tells them apart by the
            // session's Stage instead of by which event fired.
            server.OnSessionCreate += new SBXMLSAMLCommon.TSBSAMLSessionEvent(self.OnSessionEvent);
            server.OnSessionDestroy += new SBXMLSAMLCommon.TSBSAMLSessionEvent(self.OnSessionEvent);
            server.OnMetadataPrepared += new SBXMLSAMLCommon.TSBSAMLMetadataPreparedEvent(self.OnMetadataPrepared);
            server.OnBindingXMLPrepared += new SBXMLSAMLBind.TSBSAMLBindingXMLPreparedEvent(self.OnBindingXMLPrepared);
            server.OnBindingXMLReceived += new SBXMLSAMLBind.TSBSAMLBindingXMLReceivedEvent(self.OnBindingXMLReceived);
            server.OnVerifyCredentials += new SBXMLSAMLCommon.TSBSAMLVerifyCredentialsEvent(self.OnVerifyCredentials);
            server.OnListeningStarted += new SBTCPServer.TSBTCPServerListeningStartedEvent(self.OnListeningStarted);
            server.OnListeningStopped += new SBTCPServer.TSBTCPServerListeningStoppedEvent(self.OnListeningStopped);
            server.OnException += new SBTCPServer.TSBTCPServerInternalExceptionEvent(self.OnServerException);
            server.OnSAMLMessageReceived += new SBXMLSAMLCommon.TSBSAMLMessageReceivedEvent(self.OnSAMLMessageReceived);
            server.OnSAMLMessagePrepared += new SBXMLSAMLCommon.TSBSAMLMessagePreparedEvent(self.OnSAMLMessagePrepared);
            server.OnSessionInfoNeeded += new SBXMLSAMLCommon.TSBSAMLSessionInfoNeededEvent(self.OnSessionInfoNeeded);
            server.OnSaveSessionState += new SBXMLSAMLCommon.TSBSAMLSaveSessionStateEvent(self.OnSaveSessionState);
            server.OnRetrieveSessionState += new SBXMLSAMLCommon.TSBSAMLRetrieveSessionStateEvent(self.OnRetrieveSessionState);
            server.OnChangeSessionStage += new SBSAMLIdentityProvider.TSBSAMLChangeIDPSessionStageEvent(self.OnChangeSessionStage);
            server.OnLoginFormPrepared += new SBSAMLIdentityProvider.TSBSAMLIdPLoginFormPreparedEvent(self.OnLoginFormPrepared);
            server.OnAssertionPrepared += new SBSAMLIdentityProvider.TSBSAMLIdPAssertionPreparedEvent(self.OnAssertionPrepared);
            server.OnAuthnRequestReceived += new SBSAMLIdentityProvider.TSBSAMLIdPAuthnRequestReceivedEvent(self.OnAuthnRequestReceived);
            server.OnLoginFormReceived += new SBSAMLIdentityProvider.TSBSAMLIdPLoginFormReceivedEvent(self.OnLoginFormReceived);
            server.OnChooseAuthnContext += new SBSAMLIdentityProvider.TSBSAMLChooseAuthnContextEvent(self.OnChooseAuthnContext);
            server.OnAuthnContextAttemptFailed += new SBSAMLIdentityProvider.TSBSAMLAuthnContextAttemptFailedEvent(self.OnAuthnContextAttemptFailed);
            server.OnAuthnContextAttemptSucceeded += new SBSAMLIdentityProvider.TSBSAMLAuthnContextAttemptSucceededEvent(self.OnAuthnContextAttemptSucceeded);
            server.OnLogoutRequestReceived += new SBSAMLIdentityProvider.TSBSAMLIdPLogoutRequestReceivedEvent(self.OnLogoutRequestReceived);
            server.OnLogoutResponsePrepared += new SBSAMLIdentityProvider.TSBSAMLIdPLogoutResponsePreparedEvent(self.OnLogoutResponsePrepared);
            server.OnLogoutCompleted += new SBSAMLIdentityProvider.TSBSAMLIdPLogoutCompletedEvent(self.OnLogoutCompleted);
            // OnSignatureHandlerPrepared fills each new XML signature handler's Tag with a JNe
            // context. Its own OnWorkCompleted binding removes the context again.
            server.OnSignatureHandlerPrepared += new SBXMLSAMLCommon.TSBSAMLSignatureHandlerPreparedEvent(self.OnSignatureHandlerPrepared);
            server.OnRedirectSignatureFound += new SBXMLSAMLCommon.TSBSAMLRedirectSignatureFoundEvent(self.OnRedirectSignatureFound);
            server.OnRedirectSignatureValidated += new SBXMLSAMLCommon.TSBSAMLRedirectSignatureValidatedEvent(self.OnRedirectSignatureValidated);
            server.OnResourceRequested += new SBXMLSAMLCommon.TSBSAMLResourceRequestedEvent(self.OnResourceRequested);
            server.OnResourceOpen += new SBXMLSAMLCommon.TSBSAMLResourceOpenEvent(self.OnResourceOpen);
            server.OnResourceRead += new SBXMLSAMLCommon.TSBSAMLResourceReadEvent(self.OnResourceRead);
            server.OnResourceWrite += new SBXMLSAMLCommon.TSBSAMLResourceWriteEvent(self.OnResourceWrite);
            server.OnResourceClose += new SBXMLSAMLCommon.TSBSAMLResourceCloseEvent(self.OnResourceClose);
            server.OnServiceProviderInfoUpdate += new SBSAMLIdentityProvider.TSBSAMLIdPServiceProviderInfoUpdateEvent(self.OnServiceProviderInfoUpdate);
            server.OnError += new SBXMLSAMLCommon.TSBSAMLErrorEvent(self.OnError);
            // Socket, TLS and security settings are restored through their own methods rather than
            // recreated, so references handed out by kc, kL and kX stay valid across Reset.
            socketSettings.ki();
            tlsSettings.ki();
            securitySettings.I();
            // The same defaults are used for offlineMode, tempPath and dualStack; S can change
            // tempPath and dualStack by name later.
            offlineMode = false;
            tempPath = "";
            dualStack = false;
        }

        /// <summary>
        /// Lets the sink reject a connection by remote address and port. accept is passed to the
        /// sink in an array and the array's value replaces it afterwards; with no sink the server's
        /// own value stands.
        /// </summary>
        protected void OnAccept(object sender, SBSocket.TElSocket socket, ref bool accept) {
            if (events == null)
                return;
            bool[] acceptRef = aT.qg(accept);
            events.FireAccept(socket.RemoteIPAddress, socket.Port, acceptRef);
            accept = aT.qm(acceptRef);
        }

        /// <summary>
        /// Reports a new connection with its id, remote address and port. The sender is ignored
        /// because the id comes as a parameter.
        /// </summary>
        protected void OnConnect(object sender, long connectionId, SBSocket.TElSocket socket) {
            if (events == null)
                return;
            events.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
        }

        /// <summary>
        /// Only an IdP session thread carries a connection id here. Any other sender is reported
        /// with -1.
        /// </summary>
        protected void OnDisconnect(object sender) {
            if (events == null)
                return;
            long connectionId;
            // A plain TElSimpleSAMLServerSessionThread is not enough here, unlike most other
            // handlers, which accept the base session-thread type.
            connectionId = sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread ? (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).ConnectionId : -1L;
            events.FireDisconnect(connectionId);
        }

        /// <summary>
        /// Lets the sink decide, per URL and HTTP method, whether to accept the request, whether it
        /// will supply the body itself, whether to keep the connection and which status code to
        /// send. The session thread's CustomResponse flag, which the resource handlers below test,
        /// decides between sink-backed and file-backed resources.
        /// </summary>
        protected void OnResourceRequested(
          object sender,
          string url,
          SBHTTPSCommon.TSBHTTPMethod method,
          ref bool accept,
          ref bool customResponse,
          ref bool keepConnection,
          ref int statusCode) {
            JrU self = this;
            if (events == null)
                return;
            long connectionId;
            string sessionId;
            // A session thread gives the connection id and, through GetSessionId, the IdP session
            // id. Any other sender gives -1 and an empty session id.
            if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) {
                connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                sessionId = self.GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
            } else {
                connectionId = -1L;
                sessionId = "";
            }
            // Each ref parameter is passed to the sink in an array, and the values in the arrays
            // after the call replace the originals.
            bool[] acceptRef = aT.qg(accept);
            bool[] customResponseRef = aT.qg(customResponse);
            bool[] keepConnectionRef = aT.qg(keepConnection);
            int[] statusCodeRef = aT.z(statusCode);
            // The method enum is turned into its HTTP name with GetHTTPMethodString, so the sink
            // sees text rather than the enum value.
            events.FireResourceRequest(connectionId, sessionId, url,
                                       SBHTTPSCommon.__Global.GetHTTPMethodString(method), acceptRef,
                                       customResponseRef, keepConnectionRef, statusCodeRef);
            accept = aT.qm(acceptRef);
            customResponse = aT.qm(customResponseRef);
            keepConnection = aT.qm(keepConnectionRef);
            statusCode = aT.qa(statusCodeRef);
        }

        /// <summary>
        /// Opens a resource for an IdP session thread, either as a JNd record for a sink-supplied
        /// body or as a disk file handle. Without a sink, or with any other sender, resource is
        /// left as the server passed it.
        /// </summary>
        protected void OnResourceOpen(object sender, string url, SBHTTPSCommon.TSBHTTPMethod method, ref object resource) {
            JrU self = this;
            object fileHandle = (object) null;
            if (events != null && sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread) {
                long connectionId = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).ConnectionId;
                string sessionId = self.GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
                // Custom-response branch: the sink gets the URL and method, with operationStatus
                // starting at 1, and may set dataKey, the key the later read, write and close
                // calls use.
                if ((sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).CustomResponse) {
                    int[] operationStatus = aT.z(1);
                    string[] dataKey = aT.qF("");
                    events.FireResourceOpen(connectionId, sessionId, url,
                                            SBHTTPSCommon.__Global.GetHTTPMethodString(method), operationStatus,
                                            dataKey);
                    // Only a status still equal to 1 after the call creates a record. Any other
                    // value sets resource to null. The record keeps the URL, session id, method,
                    // the key in y, and U=false, the end-of-data flag OnResourceRead sets.
                    if (aT.qa(operationStatus) == 1) {
                        string key = aT.qR(dataKey);
                        JNd customResource = new JNd() {
                            a = url,
                            q = sessionId,
                            K = method,
                            U = false,
                            y = key
                        };
                        resource = customResource;
                    } else
                        resource = null;
                } else {
                    // File branch: mode 23 is used when the method value is 1 or 6 and the
                    // identity provider allows writing, otherwise mode 1. For example, method 1
                    // with AllowWriting false opens with mode 1.
                    int openMode = ((int) method == 1 || (int) method == 6) &&
                                   (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread)
                                   .IdentityProvider.AllowWriting
                                       ? 23
                                       : 1;
                    // FileOpen reports success with 0. Any other return sets resource to null, and
                    // on success the handle goes back through resource for the read, write and
                    // close calls below. ssmDenyWrite is passed as the share mode.
                    if (fileSystem.FileOpen(url, (uint) openMode,
                                            SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite,
                                            ref fileHandle) != 0)
                        resource = null;
                    else
                        resource = fileHandle;
                }
            }
        }

        /// <summary>
        /// Fills buffer with up to size bytes and sets size to the count written; 0 tells the
        /// server there is nothing more. Sink-backed records use a three-step order: bytes left
        /// from an earlier call, then the end flag, then a new request to the sink.
        /// </summary>
        protected void OnResourceRead(object sender, object resource, ref byte[] buffer, ref int size) {
            JrU self = this;
            int error = 0;
            if (events == null || !(sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread))
                return;
            long connectionId = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).ConnectionId;
            string sessionId = self.GetSessionId((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread));
            // The custom path needs both the thread's CustomResponse flag and a JNd record. Any
            // other case falls to the file adapter, including a null resource left by a failed
            // open.
            if ((sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).CustomResponse && resource is JNd) {
                JNd customResource = resource as JNd;
                byte[] pending = customResource.J;
                int pendingLength = pending != null ? pending.Length : 0;
                int count;
                // Bytes kept in J from an earlier oversized block are served first, without
                // calling the sink. For example, 10 pending bytes with size 4 copy 4, set size to
                // 4, and J becomes aT.Q applied with offset 4 and length 6.
                if (pendingLength > 0) {
                    count = (int) SBUtils.__Global.Min((long) pendingLength, (long) size);
                    size = count;
                    aT.f(customResource.J, 0, buffer, 0, count);
                    customResource.J = aT.Q(customResource.J, count, pendingLength - count);
                } else if (customResource.U)
                    size = 0;
                else {
                    // With nothing pending and U unset, the sink gets a chance to supply the next
                    // block under the record's key. Status 1 means data was placed in
                    // resourceBuffers for this connection and key.
                    try {
                        int[] operationStatus = aT.z(1);
                        events.FireResourceRead(connectionId, sessionId, customResource.y, size, operationStatus);
                        if (aT.qa(operationStatus) == 1) {
                            byte[] data = resourceBuffers.e(connectionId, customResource.y);
                            int dataLength = data != null ? data.Length : 0;
                            // An empty block ends the stream: U is set so every later call returns
                            // size 0 without asking the sink again.
                            if (dataLength == 0) {
                                customResource.U = true;
                                size = 0;
                            } else {
                                // A block larger than the buffer is split. For example, 1000 bytes
                                // with size 512 copy 512 now and keep 488 in J, which the next
                                // call serves from the pending branch.
                                count = (int) SBUtils.__Global.Min((long) dataLength, (long) size);
                                size = count;
                                SBBufferUtils.__Global.SBMove(data, 0, buffer, 0, count);
                                customResource.J = aT.Q(data, count, dataLength - count);
                            }
                        } else
                            size = 0;
                    } finally {
                        // Runs even when the sink throws, so the buffer for this connection and
                        // key goes through o after every sink read.
                        resourceBuffers.o(connectionId, customResource.y);
                    }
                }
            } else {
                // FileRead returns the count read. A nonzero error code turns that into 0, which
                // the server sees as end of data.
                size = fileSystem.FileRead(resource, buffer, 0, size, ref error);
                if (error != 0)
                    size = 0;
            }
        }

        /// <summary>
        /// Delivers a request body chunk. Sink-backed records hand the data to the sink through
        /// resourceBuffers, and file handles get the data appended.
        /// </summary>
        protected void OnResourceWrite(object sender, object resource, byte[] data) {
            JrU self = this;
            int written = 0;
            if (events == null || !(sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread))
                return;
            long connectionId = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).ConnectionId;
            string sessionId = self.GetSessionId((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread));
            if ((sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).CustomResponse && resource is JNd) {
                JNd customResource = resource as JNd;
                // The data is stored under this connection and key before the sink is told, so the
                // sink can fetch it during FireResourceWrite (Je reads the same store).
                resourceBuffers.U(connectionId, customResource.y, data);
                try {
                    int[] operationStatus = aT.z(1);
                    events.FireResourceWrite(connectionId, sessionId, customResource.y, operationStatus);
                } finally {
                    // In finally, so o is called on this connection and key even when the sink
                    // throws.
                    resourceBuffers.o(connectionId, customResource.y);
                }
            } else {
                // Seeks to the end before writing so each chunk is appended after earlier ones,
                // then seeks back to the start so a later FileRead on the same handle begins at
                // the first byte. A null data array writes 0 bytes.
                fileSystem.FileSeek(resource, 0L, SBCustomFSAdapter.TSBFileSeekOrigin.sfsoEnd);
                fileSystem.FileWrite(resource, data, 0, data != null ? data.Length : 0, ref written);
                fileSystem.FileSeek(resource, 0L, SBCustomFSAdapter.TSBFileSeekOrigin.sfsoBegin);
            }
        }

        /// <summary>
        /// Finishes a resource. A JNd record on a custom-response thread triggers FireResourceClose
        /// with its key and is then passed to aT.j; anything else goes to FileClose. The guard
        /// matches OnResourceOpen, which opens nothing without a sink and an IdP session thread.
        /// </summary>
        protected void OnResourceClose(object sender, object resource) {
            JrU self = this;
            if (events == null || !(sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread))
                return;
            long connectionId = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).ConnectionId;
            string sessionId = self.GetSessionId((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread));
            if ((sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).CustomResponse && resource is JNd) {
                JNd customResource = resource as JNd;
                events.FireResourceClose(connectionId, sessionId, customResource.y);
                object disposed = customResource;
                aT.j(ref disposed);
            } else
                fileSystem.FileClose(resource);
        }

        /// <summary>
        /// Supplies a missing encryption certificate for a service provider from local
        /// configuration. Entries from sr() are matched by uZ against the EntityID, then that
        /// entry's certificate name (uB) is looked up among the ggr entries by sO. It runs with or
        /// without a sink.
        /// </summary>
        protected void OnServiceProviderInfoUpdate(
          object sender,
          SBSAMLIdentityProvider.TElSAMLServiceProviderInfo info) {
            JrU self = this;
            // An encryption certificate already present in the info, for example from loaded
            // metadata, is kept as it is.
            if (info.EncryptionCertificate != null)
                return;
            int lastIndex = self.sr().get_Count() - 1;
            for (int index = 0; index <= lastIndex; ++index) {
                if (aT.EW(self.sr().f(index).uZ(), info.EntityID)) {
                    string certificateName = self.sr().f(index).uB();
                    // A matching provider with an empty certificate name leaves the info
                    // unchanged.
                    if ((certificateName != null ? certificateName.Length : 0) > 0) {
                        int lastCertIndex = ggr.get_Count() - 1;
                        for (int certIndex = 0; certIndex <= lastCertIndex; ++certIndex) {
                            if (aT.EW(ggr.Y(certIndex).sO(), self.sr().f(index).uB())) {
                                info.EncryptionCertificate = ggr.Y(certIndex).sT();
                                break;
                            }
                        }
                    }
                    // The search stops at the first provider with a matching EntityID, whether or
                    // not a certificate was found for it, so later duplicates are never consulted.
                    break;
                }
            }
        }

        /// <summary>
        /// TLS errors reach the sink through the same FireError used by OnError, with an empty
        /// description because this callback has none.
        /// </summary>
        protected void OnSSLError(
          object sender,
          int errorCode,
          bool fatal,
          bool remote) {
            JrU self = this;
            if (events == null)
                return;
            long connectionId;
            string sessionId;
            if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) {
                connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                sessionId = self.GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
            } else {
                connectionId = -1L;
                sessionId = "";
            }

            events.FireError(connectionId, sessionId, errorCode, fatal, remote, "");
        }

        /// <summary>
        /// Forwards a SAML-level error with its code, description and fatal and remote flags; the
        /// connection and session are taken from the sender in the usual way.
        /// </summary>
        protected void OnError(object sender, int errorCode, string description, bool fatal, bool remote) {
            JrU self = this;
            if (events == null)
                return;
            long connectionId;
            string sessionId;
            if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) {
                connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                sessionId = self.GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
            } else {
                connectionId = -1L;
                sessionId = "";
            }

            events.FireError(connectionId, sessionId, errorCode, fatal, remote, description);
        }

        /// <summary>
        /// Shared by OnSessionCreate and OnSessionDestroy. Stage 0 is reported as
        /// FireSessionCreated and stage 13 as FireSessionDestroyed; any other stage fires nothing.
        /// </summary>
        protected void OnSessionEvent(object sender, SBXMLSAMLCommon.TElSAMLSession session) {
            // The session is cast to the IdP session type to read Stage, and the sender is cast to
            // a session thread to read ConnectionId.
            SBSAMLIdentityProvider.TElSAMLIDPSession idpSession = (object) session as SBSAMLIdentityProvider.TElSAMLIDPSession;
            SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread thread = sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread;
            if (events == null)
                return;
            if ((int) idpSession.Stage == 0)
                events.FireSessionCreated(thread.ConnectionId, idpSession.Session);
            else {
                if ((int) idpSession.Stage != 13)
                    return;
                events.FireSessionDestroyed(thread.ConnectionId, idpSession.Session);
            }
        }

        /// <summary>
        /// Adds organization and contact elements and the configured signature settings to the IdP
        /// metadata before it is written, then lets the sink inspect or rewrite the XML. Only
        /// metadata whose root is an EntityDescriptor is touched; any other root returns at once
        /// and skip is left as it was.
        /// </summary>
        protected void OnMetadataPrepared(
            object sender,
            SBXMLSAMLMetadata.TElSAMLMetadata metadata,
            ref bool skip) {
            JrU self = this;
            if (!((object) metadata.RootElement is SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement))
                return;
            SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement entityDescriptor =
                (object) metadata.RootElement as SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement;
            // The organization element is added only when organizationName is non-empty. Display
            // name and URL are added inside it only if set, and all three take organizationLang as
            // their language.
            if ((organizationName != null ? organizationName.Length : 0) > 0) {
                entityDescriptor.Organization = new SBXMLSAMLMetadata.TElSAMLOrganizationElement();
                SBXMLSAMLMetadata.TElSAMLOrganizationNameElement organizationNameElement =
                    new SBXMLSAMLMetadata.TElSAMLOrganizationNameElement();
                organizationNameElement.Value = organizationName;
                organizationNameElement.Lang = organizationLang;
                entityDescriptor.Organization.OrganizationNames.Add((object) organizationNameElement);
                if ((organizationDisplayName != null ? organizationDisplayName.Length : 0) > 0) {
                    SBXMLSAMLMetadata.TElSAMLOrganizationDisplayNameElement organizationDisplayNameElement =
                        new SBXMLSAMLMetadata.TElSAMLOrganizationDisplayNameElement();
                    organizationDisplayNameElement.Value = organizationDisplayName;
                    organizationDisplayNameElement.Lang = organizationLang;
                    entityDescriptor.Organization.OrganizationDisplayNames.Add((object) organizationDisplayNameElement);
                }

                if ((organizationUrl != null ? organizationUrl.Length : 0) > 0) {
                    SBXMLSAMLMetadata.TElSAMLOrganizationURLElement organizationUrlElement =
                        new SBXMLSAMLMetadata.TElSAMLOrganizationURLElement();
                    organizationUrlElement.Value = organizationUrl;
                    organizationUrlElement.Lang = organizationLang;
                    entityDescriptor.Organization.OrganizationURLs.Add((object) organizationUrlElement);
                }
            }

            // contactPerson is a ';'-separated list of name=value pairs producing one
            // ContactPerson element. For example, "type=support;telephone=123" sets ContactType to
            // support and adds one telephone number.
            if ((contactPerson != null ? contactPerson.Length : 0) > 0) {
                SBXMLSAMLMetadata.TElSAMLContactPersonElement contactPersonElement =
                    new SBXMLSAMLMetadata.TElSAMLContactPersonElement();
                // Stays the contact type when the string has no "type" pair or its value matches
                // none of the five known names.
                contactPersonElement.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctOther;
                string[] parts = aT.H(contactPerson, ';', true);
                int lastPart = (parts != null ? parts.Length : 0) - 1;
                for (int index = 0; index <= lastPart; ++index) {
                    string part = parts[index];
                    // Empty parts, such as those left by a trailing ';', are skipped.
                    if ((part != null ? part.Length : 0) == 0)
                        continue;
                    // The name is the text before '=' after aT.p and aT.b, then aT.qh. The value
                    // is everything after the '=', so it may itself contain '=' characters.
                    int separator = aT.EZ(parts[index], "=");
                    string rawName = aT.b(aT.p(parts[index], aT.f(), separator - aT.s() - 1));
                    string name = aT.qh(rawName);
                    string value = aT.xJ(parts[index], separator + 1);
                    // Type values go through the same aT.qh and aT.b as names before comparison.
                    // Company, given name and surname keep the last pair seen, while email and
                    // telephone pairs each add another entry.
                    if (SBStrUtils.__Global.StringEquals(name, "type")) {
                        value = aT.b(aT.qh(value));
                        if (SBStrUtils.__Global.StringEquals(value, "technical"))
                            contactPersonElement.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctTechnical;
                        else if (SBStrUtils.__Global.StringEquals(value, "support"))
                            contactPersonElement.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctSupport;
                        else if (SBStrUtils.__Global.StringEquals(value, "administrative"))
                            contactPersonElement.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctAdministrative;
                        else if (SBStrUtils.__Global.StringEquals(value, "billing"))
                            contactPersonElement.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctBilling;
                        else if (SBStrUtils.__Global.StringEquals(value, "other"))
                            contactPersonElement.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctOther;
                    } else if (SBStrUtils.__Global.StringEquals(name, "company"))
                        contactPersonElement.Company = value;
                    else if (SBStrUtils.__Global.StringEquals(name, "email"))
                        contactPersonElement.EmailAddresses.Add((object) value);
                    else if (SBStrUtils.__Global.StringEquals(name, "telephone"))
                        contactPersonElement.TelephoneNumbers.Add((object) value);
                    else if (SBStrUtils.__Global.StringEquals(name, "givenname"))
                        contactPersonElement.GivenName = value;
                    else if (SBStrUtils.__Global.StringEquals(name, "surname"))
                        contactPersonElement.SurName = value;
                    else {
                        // Any other name becomes an extension element. A leading "extension." is
                        // cut from rawName (10 characters, the length of that prefix), so
                        // "extension.ns.Tag=v" and "ns.Tag=v" both produce tag "Tag" in namespace
                        // "ns" with content "v".
                        if (SBStrUtils.__Global.StringStartsWith(name, "extension."))
                            rawName = aT.xJ(rawName, aT.f() + 10);
                        // The split uses the last dot, so "a.b.Tag" gives namespace "a.b". A name
                        // without a dot gets an empty namespace.
                        separator = SBStrUtils.__Global.StringLastIndexOf(rawName, '.');
                        string tagNamespace;
                        string tagName;
                        if (separator >= 0) {
                            // StringSubstring is given the separator index as its length, so the
                            // namespace is everything before the dot.
                            tagNamespace = SBStrUtils.__Global.StringSubstring(rawName, 0, separator);
                            tagName = SBStrUtils.__Global.StringSubstring(rawName, separator + 1);
                        } else {
                            tagNamespace = "";
                            tagName = rawName;
                        }

                        SBXMLSAMLCore.TElSAMLElement extensionElement = new SBXMLSAMLCore.TElSAMLSimpleValueElement();
                        ((object) extensionElement as SBXMLSAMLCore.TElSAMLSimpleValueElement).TagName = tagName;
                        ((object) extensionElement as SBXMLSAMLCore.TElSAMLSimpleValueElement).TagContent = value;
                        ((object) extensionElement as SBXMLSAMLCore.TElSAMLSimpleValueElement).TagNamespace = tagNamespace;
                        contactPersonElement.Extensions.Add((object) extensionElement);
                    }
                }

                // One contact element is added per call. OnMetadataPrepared runs each time
                // metadata is prepared, and the element is built anew from the current string each
                // time.
                entityDescriptor.ContactPersons.Add((object) contactPersonElement);
            }

            // Signature settings come from the base object's e(). An empty canonicalization,
            // signature or digest URI leaves the handler's own value. Bit 1 of e().e() sets
            // SignatureAfterIssuer and bit 2 sets SignatureBeforeDescriptor, so a value of 3 sets
            // both.
            if ((object) metadata.Handler is SBXMLSAMLCore.TElSAMLSignatureHandler) {
                string canonicalizationUri = ((JPX) self).e().R();
                if ((canonicalizationUri != null ? canonicalizationUri.Length : 0) > 0)
                    ((object) metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).CanonicalizationMethod =
                        SBXMLUtils.__Global.URIToCanonicalizationMethod(((JPX) self).e().R());
                ((object) metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureAfterIssuer =
                    (((JPX) self).e().e() & 1) > 0;
                ((object) metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureBeforeDescriptor =
                    (((JPX) self).e().e() & 2) > 0;
                string signatureUri = ((JPX) self).e().P();
                if ((signatureUri != null ? signatureUri.Length : 0) > 0)
                    ((object) metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureMethod =
                        SBXMLSec.__Global.URIToSignatureMethod(((JPX) self).e().P());
                string digestUri = ((JPX) self).e().Y();
                if ((digestUri != null ? digestUri.Length : 0) > 0)
                    ((object) metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).DigestMethod =
                        SBXMLSec.__Global.URIToDigestMethod(((JPX) self).e().Y());
            }

            // Everything above runs without a sink. Only the XML round trip below needs one.
            if (events == null)
                return;
            // The metadata is serialized to bytes through a memory stream, which goes through aT.j
            // in finally, and the bytes are kept for comparison.
            MemoryStream memoryStream = new MemoryStream();
            byte[] content;
            object disposed;
            try {
                metadata.SaveToStream((Stream) memoryStream);
                content = SBStreams.__Global.StreamReadAll((Stream) memoryStream);
            } finally {
                disposed = memoryStream;
                aT.j(ref disposed);
                memoryStream = (MemoryStream) disposed;
            }

            long connectionId;
            if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
            else
                connectionId = -1L;
            // The copy of the serialized bytes is compared with the sink's reply below to see
            // whether the text really changed.
            byte[] originalContent = SBBufferUtils.__Global.CloneArray(content);
            string[] message = aT.qF(SBStrUtils.__Global.UTF8ToStr(content));
            // modified starts true. The sink gets the XML as message type "EntityDescriptor" with
            // empty id, destination, instant and session fields.
            bool[] modified = aT.qg(true);
            events.FireSAMLMessagePrepared(connectionId, "", "", "", "", "", "",
                                           "EntityDescriptor", message, modified);
            content = SBStrUtils.__Global.StrToUTF8(aT.qR(message));
            // A non-empty reply with modified still true and content that differs from the
            // original is loaded back into the metadata, and skip is set to false. A parse failure
            // sets skip to true instead. An unchanged reply leaves skip as it was.
            if ((content != null ? content.Length : 0) > 0 && aT.qm(modified)) {
                if (!SBBufferUtils.__Global.CompareContent(content, originalContent)) {
                    memoryStream = new MemoryStream();
                    try {
                        try {
                            SBStreams.__Global.StreamWrite((Stream) memoryStream, content);
                            SBStreams.__Global.SetStreamPosition(memoryStream, 0L);
                            metadata.LoadFromStream((Stream) memoryStream);
                            skip = false;
                        } catch (Exception) {
                            skip = true;
                        }
                    } finally {
                        disposed = memoryStream;
                        aT.j(ref disposed);
                        memoryStream = (MemoryStream) disposed;
                    }
                }
            } else
                skip = true;
        }

        /// <summary>
        /// Has no body, so the server's XML passes through unchanged.
        /// </summary>
        protected void OnBindingXMLPrepared(object sender, bool outgoing, string binding, ref string xml) {
        }

        /// <summary>
        /// Has no body either; received binding XML is not forwarded to the sink.
        /// </summary>
        protected void OnBindingXMLReceived(object sender, bool incoming, ref string xml) {
        }

        /// <summary>
        /// Asks the sink to check a user name and password for an authentication context. valid and
        /// userData are passed to it and read back.
        /// </summary>
        protected void OnVerifyCredentials(
          object sender,
          string userName,
          string password,
          string authContext,
          ref bool valid,
          ref string userData) {
            JrU self = this;
            if (events == null)
                return;
            long connectionId;
            string sessionId;
            string spEntityId;
            if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) {
                connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                sessionId = self.GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
                // The service provider id comes from the identity provider's CurrentSP. A thread
                // without an identity provider or current SP gives an empty id.
                spEntityId = sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread &&
                             (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider != null &&
                             (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSP != null
                                 ? (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSP.EntityID
                                 : "";
            } else {
                connectionId = -1L;
                sessionId = "";
                spEntityId = "";
            }

            bool[] validRef = aT.qg(valid);
            string[] userDataRef = aT.qF(userData);
            events.FireUserAuthVerifyCredentials(connectionId, sessionId, spEntityId, userName, password, authContext, validRef,
                                                 userDataRef);
            valid = aT.qm(validRef);
            userData = aT.qR(userDataRef);
        }

        /// <summary>
        /// The notification text is the address, a colon and the port number.
        /// </summary>
        protected void OnListeningStarted(object sender, string address, int port) {
            if (events == null)
                return;
            events.FireNotification("ListeningStarted",
                                    address + ":" + aT.qC(port));
        }

        /// <summary>
        /// Same format as ListeningStarted, with the "ListeningStopped" event name.
        /// </summary>
        protected void OnListeningStopped(object sender, string address, int port) {
            if (events == null)
                return;
            events.FireNotification("ListeningStopped",
                                    address + ":" + aT.qC(port));
        }

        /// <summary>
        /// Reports an internal server exception to the sink, then passes it to zq.f whether or not
        /// a sink exists.
        /// </summary>
        protected void OnServerException(object sender, Exception error) {
            JrU self = this;
            if (events != null) {
                long connectionId;
                string sessionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) {
                    connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                    sessionId = self.GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
                } else {
                    connectionId = -1L;
                    sessionId = "";
                }

                int errorCode;
                // The code comes from a TCP server error or a SecureBlackbox error. Any other
                // exception type falls back to 425721857, the same code given to zq.f below.
                if ((object) error is SBTCPServer.EElTCPServerError)
                    errorCode = ((object) error as SBTCPServer.EElTCPServerError).ErrorCode;
                else if ((object) error is SBBaseClasses.ESecureBlackboxError)
                    errorCode = ((object) error as SBBaseClasses.ESecureBlackboxError).ErrorCode;
                else
                    errorCode = 425721857;
                // Sent as not fatal and remote, with the exception's message as the description.
                events.FireError(connectionId, sessionId, errorCode, false, true, error.Message);
            }

            // Runs after the sink call and also when no sink is set.
            zq.f(error, 425721857, "Server listener error");
        }

        /// <summary>
        /// Describes an incoming request or response to the sink and lets it change the action the
        /// server takes. A non-null request wins over the response, and InResponseTo can only come
        /// from a response.
        /// </summary>
        protected void OnSAMLMessageReceived(
          object sender,
          SBXMLSAMLProtocol.TElSAMLRequestAbstractType request,
          SBXMLSAMLProtocol.TElSAMLStatusResponseType response,
          string xml,
          ref int action) {
            JrU self = this;
            if (events == null)
                return;
            long connectionId;
            string sessionId;
            if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) {
                connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                sessionId = self.GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
            } else {
                connectionId = -1L;
                sessionId = "";
            }

            string messageType = "";
            string messageId = "";
            string issuer = "";
            string issueInstant = "";
            string inResponseTo = "";
            if (request != null) {
                messageType = request.ElementName;
                messageId = request.ID;
                issuer = request.Issuer != null ? request.Issuer.Value : "";
                // IssueInstant is turned into text by aT.U so the sink gets a string. An absent
                // request and response leave all fields empty.
                issueInstant = aT.U(request.IssueInstant);
            } else if (response != null) {
                messageType = response.ElementName;
                messageId = response.ID;
                issuer = response.Issuer != null ? response.Issuer.Value : "";
                issueInstant = aT.U(response.IssueInstant);
                inResponseTo = response.InResponseTo;
            }

            // action goes to the sink in an array and comes back from it. The "" and false
            // arguments are fixed values.
            int[] actionRef = aT.z(action);
            events.FireSAMLMessageReceived(connectionId, sessionId, messageId, issuer, issueInstant, inResponseTo, "",
                                           messageType, xml, false, actionRef);
            action = aT.qa(actionRef);
        }

        /// <summary>
        /// Lets the sink see and rewrite outgoing XML. The sink also gets the canonical XML of the
        /// request this message answers, when there is one.
        /// </summary>
        protected void OnSAMLMessagePrepared(
          object sender,
          SBXMLSAMLProtocol.TElSAMLRequestAbstractType request,
          SBXMLSAMLCore.TElSAMLElement message,
          ref string xml,
          ref bool modified) {
            JrU self = this;
            if (events == null)
                return;
            long connectionId;
            string sessionId;
            if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) {
                connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                sessionId = self.GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
            } else {
                connectionId = -1L;
                sessionId = "";
            }

            string messageId = "";
            string destination = "";
            string issueInstant = "";
            string requestXml;
            if (request != null) {
                // The request is copied into a temporary document so its canonical outer XML can
                // be produced without touching the original. The document goes through aT.j in
                // finally, and any failure gives an empty requestXml instead of stopping the
                // message.
                try {
                    SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();
                    try {
                        SBXMLCore.TElXMLDOMElement requestElement = request.SaveCopyToXML(document, (SBXMLCore.TElXMLDOMElement) null);
                        document.AppendChild((SBXMLCore.TElXMLDOMNode) requestElement);
                        requestXml = document.DocumentElement.GetOuterXMLCanonical((short) 1);
                    } finally {
                        object disposed = document;
                        aT.j(ref disposed);
                        document = (SBXMLCore.TElXMLDOMDocument) disposed;
                    }
                } catch (Exception) {
                    requestXml = "";
                }
            } else {
                requestXml = "";
            }

            string inResponseTo;
            string messageType;
            // Responses supply InResponseTo, and requests leave it empty. For any other element
            // the type, id, destination and instant stay empty.
            if ((object) message is SBXMLSAMLProtocol.TElSAMLStatusResponseType) {
                inResponseTo = ((object) message as SBXMLSAMLProtocol.TElSAMLStatusResponseType).InResponseTo;
                messageType = ((object) message as SBXMLSAMLProtocol.TElSAMLStatusResponseType).ElementName;
                messageId = ((object) message as SBXMLSAMLProtocol.TElSAMLStatusResponseType).ID;
                destination = ((object) message as SBXMLSAMLProtocol.TElSAMLStatusResponseType).Destination;
                issueInstant = aT.U(((object) message as SBXMLSAMLProtocol.TElSAMLStatusResponseType).IssueInstant);
            } else if ((object) message is SBXMLSAMLProtocol.TElSAMLRequestAbstractType) {
                inResponseTo = "";
                messageType = ((object) message as SBXMLSAMLProtocol.TElSAMLRequestAbstractType).ElementName;
                messageId = ((object) message as SBXMLSAMLProtocol.TElSAMLRequestAbstractType).ID;
                destination = ((object) message as SBXMLSAMLProtocol.TElSAMLRequestAbstractType).Destination;
                issueInstant = aT.U(((object) message as SBXMLSAMLProtocol.TElSAMLRequestAbstractType).IssueInstant);
            } else {
                inResponseTo = "";
                messageType = "";
            }

            // xml and modified go to the sink in arrays and are read back. The server decides from
            // modified whether to use the new xml.
            string[] xmlRef = aT.qF(xml);
            bool[] modifiedRef = aT.qg(modified);
            events.FireSAMLMessagePrepared(connectionId, sessionId, messageId, destination, issueInstant, inResponseTo, requestXml,
                                           messageType, xmlRef, modifiedRef);
            modified = aT.qm(modifiedRef);
            xml = aT.qR(xmlRef);
        }

        /// <summary>
        /// The sink may fill sessionInfo, which starts as the server's value and is read back from
        /// the array.
        /// </summary>
        protected void OnSessionInfoNeeded(object sender, ref string sessionInfo) {
            if (events == null)
                return;
            long connectionId;
            if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
            else
                connectionId = -1L;
            string[] sessionInfoRef = aT.qF(sessionInfo);
            events.FireSessionInfoNeeded(connectionId, sessionInfoRef);
            sessionInfo = aT.qR(sessionInfoRef);
        }

        /// <summary>
        /// The session is serialized with Save and handed to the sink with its session id, so the
        /// sink can persist it and return it later through OnRetrieveSessionState.
        /// </summary>
        protected void OnSaveSessionState(
          object sender,
          SBXMLSAMLCommon.TElSAMLSession session) {
            if (events == null)
                return;
            long connectionId;
            if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
            else
                connectionId = -1L;
            string state = session.Save();
            events.FireSessionStateSave(connectionId, session.Session, state);
        }

        /// <summary>
        /// Rebuilds a session from the state text the sink returns. Without a sink, session is left
        /// untouched.
        /// </summary>
        protected void OnRetrieveSessionState(
          object sender,
          string sessionId,
          ref SBXMLSAMLCommon.TElSAMLSession session) {
            if (events == null)
                return;
            long connectionId;
            if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
            else
                connectionId = -1L;
            string[] stateRef = aT.qF("");
            events.FireSessionStateRetrieve(connectionId, sessionId, stateRef);
            string state = aT.qR(stateRef);
            // Non-empty state creates a new IdP session and loads it. If Load throws, the object
            // goes through aT.j and what comes back replaces session, and no exception reaches the
            // server.
            if ((state != null ? state.Length : 0) > 0) {
                session = new SBSAMLIdentityProvider.TElSAMLIDPSession();
                try {
                    session.Load(state);
                } catch (Exception) {
                    object disposed = session;
                    aT.j(ref disposed);
                    session = (SBXMLSAMLCommon.TElSAMLSession) disposed;
                }
            } else
                session = null;
        }

        /// <summary>
        /// Reports a stage change. JPl.q turns the stage enum into the value the sink expects.
        /// </summary>
        protected void OnChangeSessionStage(object sender, SBSAMLIdentityProvider.TElSAMLIDPSession session, SBSAMLIdentityProvider.TSBSAMLIDPStage stage) {
            SBSAMLIdentityProvider.TElSAMLIDPSession idpSession = session;
            if (events == null)
                return;
            long connectionId;
            if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
            else
                connectionId = -1L;
            events.FireSessionEvent(connectionId, idpSession.Session, JPl.q(stage));
        }

        /// <summary>
        /// Offers the login form to the sink, which may replace content and set handled. The
        /// session and authn request ids come from CurrentSession, and the SP comes from CurrentSP.
        /// </summary>
        protected void OnLoginFormPrepared(
          object sender,
          ref string content,
          ref bool handled) {
            if (events == null)
                return;
            long connectionId;
            if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
            else
                connectionId = -1L;
            string authnRequestId = "";
            string sessionId = "";
            string spEntityId = "";
            if (sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread &&
                (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider != null) {
                if ((sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession != null) {
                    authnRequestId = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.AuthnRequestID;
                    sessionId = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.Session;
                }

                if ((sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSP != null)
                    spEntityId = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSP.EntityID;
            }

            string[] contentRef = aT.qF(content);
            bool[] handledRef = aT.qg(handled);
            events.FireSignOnPagePrepared(connectionId, sessionId, authnRequestId, spEntityId, "", contentRef, handledRef);
            content = aT.qR(contentRef);
            handled = aT.qm(handledRef);
        }

        /// <summary>
        /// Flattens an assertion into text fields for FireAssertionPrepared. Here the SP comes from
        /// the current session's LastSP, while several other handlers read CurrentSP.
        /// </summary>
        protected void OnAssertionPrepared(object sender, SBXMLSAMLCore.TElSAMLAssertionElement assertion) {
            string spEntityId = null;
            if (events == null)
                return;
            long connectionId;
            if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
            else
                connectionId = -1L;
            string authnRequestId = string.Empty;
            string sessionId = string.Empty;
            if (sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread &&
                (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider != null &&
                (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession != null) {
                authnRequestId = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.AuthnRequestID;
                sessionId = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.Session;
                spEntityId = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.LastSP != null
                                 ? (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.LastSP.EntityID
                                 : "";
            }

            string sessionIndexes = string.Empty;
            string authnInstants = string.Empty;
            string sessionNotOnOrAfters = string.Empty;
            string authnContextClassRefs = string.Empty;
            string attributes = string.Empty;
            // Each authn statement adds one line to each of four CRLF-joined lists, so line n of
            // every list belongs to the same statement. A statement without AuthnContext adds " "
            // to keep the context list aligned; for example, two statements where the second has
            // no context give "ref1\r\n ".
            int lastStatement = assertion.StatementCount - 1;
            for (int index = 0; index <= lastStatement; ++index) {
                if ((object) assertion[index] is SBXMLSAMLCore.TElSAMLAuthnStatementElement) {
                    SBXMLSAMLCore.TElSAMLAuthnStatementElement statement =
                        (object) assertion[index] as SBXMLSAMLCore.TElSAMLAuthnStatementElement;
                    if ((sessionIndexes != null ? sessionIndexes.Length : 0) > 0)
                        sessionIndexes += "\r\n";
                    sessionIndexes += statement.SessionIndex;
                    if ((authnInstants != null ? authnInstants.Length : 0) > 0)
                        authnInstants += "\r\n";
                    authnInstants += aT.U(statement.AuthnInstant);
                    if ((sessionNotOnOrAfters != null ? sessionNotOnOrAfters.Length : 0) > 0)
                        sessionNotOnOrAfters += "\r\n";
                    sessionNotOnOrAfters += aT.U(statement.SessionNotOnOrAfter);
                    if ((authnContextClassRefs != null ? authnContextClassRefs.Length : 0) > 0)
                        authnContextClassRefs += "\r\n";
                    if (statement.AuthnContext != null)
                        authnContextClassRefs += statement.AuthnContext.AuthnContextClassRef;
                    else
                        authnContextClassRefs += " ";
                } else if ((object) assertion[index] is SBXMLSAMLCore.TElSAMLAttributeStatementElement) {
                    // Each attribute becomes one "Name=v1;v2" line ending with CRLF; an attribute
                    // with no values gives "Name=". Lines from all attribute statements are
                    // collected in order.
                    SBXMLSAMLCore.TElSAMLAttributeStatementElement statement =
                        (object) assertion[index] as SBXMLSAMLCore.TElSAMLAttributeStatementElement;
                    int lastAttribute = statement.AttributeCount - 1;
                    for (int attributeIndex = 0; attributeIndex <= lastAttribute; ++attributeIndex) {
                        if ((object) statement[attributeIndex] is SBXMLSAMLCore.TElSAMLAttributeElement) {
                            SBXMLSAMLCore.TElSAMLAttributeElement attribute =
                                (object) statement[attributeIndex] as SBXMLSAMLCore.TElSAMLAttributeElement;
                            string values = "";
                            int lastValue = attribute.ValueCount - 1;
                            for (int valueIndex = 0; valueIndex <= lastValue; ++valueIndex) {
                                values += attribute[valueIndex].Value;
                                if (valueIndex < attribute.ValueCount - 1)
                                    values += ";";
                            }

                            attributes = string.Concat(new string[] { attributes, attribute.Name, "=", values, "\r\n" });
                        }
                    }
                }
            }

            // The subject's ID is read as a TElSAMLNameIDElement for the name id value and format.
            events.FireAssertionPrepared(connectionId, sessionId, authnRequestId,
                                         spEntityId, "",
                                         authnContextClassRefs,
                                         ((object) assertion.Subject.ID as SBXMLSAMLCore.TElSAMLNameIDElement).Value,
                                         ((object) assertion.Subject.ID as SBXMLSAMLCore.TElSAMLNameIDElement).Format,
                                         sessionIndexes, attributes, authnInstants,
                                         sessionNotOnOrAfters);
        }

        /// <summary>
        /// Lets the sink inspect an AuthnRequest and change ForceAuthn, IsPassive, rejection and
        /// the authn context count. The requested NameID format goes in an array, but only the four
        /// flags and the count are read back.
        /// </summary>
        protected void OnAuthnRequestReceived(
          object sender,
          SBXMLSAMLProtocol.TElSAMLAuthnRequestElement request,
          ref bool forceAuthn,
          ref bool isPassive,
          ref bool reject,
          ref int authnContextCount) {
            if (events == null)
                return;
            long connectionId;
            if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
            else
                connectionId = -1L;
            string authnRequestId = "";
            string sessionId = "";
            string spEntityId = "";
            if (sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread &&
                (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider != null) {
                if ((sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession != null) {
                    authnRequestId = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.AuthnRequestID;
                    sessionId = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.Session;
                }

                if ((sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSP != null)
                    spEntityId = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSP.EntityID;
            }

            string[] nameIdFormat;
            // A request without NameIDPolicy gives an empty format.
            if (request.NameIDPolicy != null)
                nameIdFormat = aT.qF(request.NameIDPolicy.Format);
            else
                nameIdFormat = aT.qF("");
            bool[] forceAuthnRef = aT.qg(forceAuthn);
            bool[] isPassiveRef = aT.qg(isPassive);
            bool[] rejectRef = aT.qg(reject);
            int[] authnContextCountRef = aT.z(authnContextCount);
            events.FireAuthnRequestReceived(connectionId, sessionId, request.ID, spEntityId, false, false,
                                            nameIdFormat, forceAuthnRef, isPassiveRef, rejectRef,
                                            authnContextCountRef);
            forceAuthn = aT.qm(forceAuthnRef);
            isPassive = aT.qm(isPassiveRef);
            reject = aT.qm(rejectRef);
            authnContextCount = aT.qa(authnContextCountRef);
        }

        /// <summary>
        /// Passes the posted login form content and the current auth result to the sink. Both are
        /// read back, so the sink can decide the result itself.
        /// </summary>
        protected void OnLoginFormReceived(object sender, ref string content, ref int authResult) {
            if (events == null)
                return;
            long connectionId;
            if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
            else
                connectionId = -1L;
            string authnRequestId = "";
            string sessionId = "";
            if (sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread &&
                (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider != null &&
                (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession != null) {
                authnRequestId = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.AuthnRequestID;
                sessionId = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.Session;
            }

            string[] contentRef = aT.qF(content);
            int[] authResultRef = aT.z(authResult);
            events.FireSignOnResponseReceived(connectionId, sessionId, authnRequestId, contentRef, authResultRef);
            content = aT.qR(contentRef);
            authResult = aT.qa(authResultRef);
        }

        /// <summary>
        /// Asks the sink which authn context to use and whether to use a custom flow. The starting
        /// decision is 2 when the session already uses a custom flow, otherwise 1.
        /// </summary>
        protected void OnChooseAuthnContext(
          object sender,
          SBXMLSAMLProtocol.TElSAMLAuthnRequestElement request,
          SBStringList.TElStringList contexts,
          ref string chosenContext) {
            JrU self = this;
            if (events == null)
                return;
            string spEntityId = "";
            bool customAuthFlow = false;
            SBSAMLIdentityProvider.TElSAMLIDPSession session = null;
            long connectionId;
            string sessionId;
            if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) {
                connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                sessionId = self.GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
                if (sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread &&
                    (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider != null &&
                    (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession != null) {
                    session = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession;
                    spEntityId = session.LastSP != null ? session.LastSP.EntityID : "";
                    customAuthFlow = session.CustomAuthFlow;
                }
            } else {
                connectionId = -1L;
                sessionId = "";
            }

            string[] chosenContextRef = aT.qF(chosenContext);
            int[] authDecision;
            if (customAuthFlow)
                authDecision = aT.z(2);
            else
                authDecision = aT.z(1);
            // The offered contexts reach the sink as the list's Text, and chosenContext goes to it
            // in an array.
            events.FireUserAuthStart(connectionId, sessionId, spEntityId, contexts.Text, chosenContextRef,
                                     authDecision);
            int decision = aT.qa(authDecision);
            chosenContext = aT.qR(chosenContextRef);
            // The returned decision is stored back into the session: 2 turns CustomAuthFlow on and
            // any other value turns it off. With no current session nothing is stored.
            if (session != null)
                session.CustomAuthFlow = decision == 2;
            // Decision 3 overrides whatever context the sink chose with the fixed value
            // "unsupported". For example, the sink returning 3 with chosenContext "x" still leaves
            // "unsupported".
            if (decision != 3)
                return;
            chosenContext = "unsupported";
        }

        /// <summary>
        /// Reports a failed attempt for a context, with the session's login and whether it was the
        /// last attempt. retry is read back from the sink.
        /// </summary>
        protected void OnAuthnContextAttemptFailed(
          object sender,
          string contextClassRef,
          bool lastAttempt,
          ref bool retry) {
            JrU self = this;
            if (events == null)
                return;
            string spEntityId = "";
            string login = "";
            long connectionId;
            string sessionId;
            SBSAMLIdentityProvider.TElSAMLIDPSession session;
            if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) {
                connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                sessionId = self.GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
                if (sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread &&
                    (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider != null &&
                    (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession != null) {
                    session = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession;
                    spEntityId = session.LastSP != null ? session.LastSP.EntityID : "";
                    login = session.Login;
                }
            } else {
                connectionId = -1L;
                sessionId = "";
            }

            bool[] retryRef = aT.qg(retry);
            events.FireUserAuthFailed(connectionId, sessionId, spEntityId, contextClassRef, login, lastAttempt, retryRef);
            retry = aT.qm(retryRef);
        }

        /// <summary>
        /// Reports a successful login and lets the sink change the NameID, attributes, session
        /// index and assertion lifetime.
        /// </summary>
        protected void OnAuthnContextAttemptSucceeded(
          object sender,
          string contextClassRef,
          string login,
          ref string nameId,
          ref string attributes) {
            JrU self = this;
            if (events == null)
                return;
            string spEntityId = "";
            string nameIdValue = nameId;
            string sessionIndex = string.Empty;
            SBSAMLIdentityProvider.TElSAMLIDPSession session =
                (SBSAMLIdentityProvider.TElSAMLIDPSession) null;
            int assertionsTtl = 0;
            long connectionId;
            string sessionId;
            if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) {
                connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                sessionId = self.GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
                if (sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread &&
                    (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider != null) {
                    session = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession;
                    if (session != null) {
                        spEntityId = session.LastSP != null ? session.LastSP.EntityID : "";
                        // An empty nameId from the server is replaced by the session's NameID
                        // value when the session holds a TElSAMLNameIDElement, so the sink sees
                        // the identifier that will be used.
                        if ((nameIdValue != null ? nameIdValue.Length : 0) == 0 &&
                            (object) session.NameID is SBXMLSAMLCore.TElSAMLNameIDElement)
                            nameIdValue = ((object) session.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).Value;
                        sessionIndex = session.SessionIndex;
                        // Starts from the identity provider's current AssertionsTTL so that a sink
                        // leaving it alone writes back the same value.
                        assertionsTtl = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.AssertionsTTL;
                    }
                }
            } else {
                connectionId = -1L;
                sessionId = "";
            }

            string[] nameIdRef = aT.qF(nameIdValue);
            string[] attributesRef = aT.qF(attributes);
            string[] sessionIndexRef = aT.qF(sessionIndex);
            int[] assertionsTtlRef = aT.z(assertionsTtl);
            events.FireUserAuthCompleted(connectionId, sessionId, spEntityId, contextClassRef, login, nameIdRef,
                                         attributesRef, sessionIndexRef,
                                         assertionsTtlRef);
            // nameId and attributes are written back whether or not a session was found.
            nameId = aT.qR(nameIdRef);
            attributes = aT.qR(attributesRef);
            sessionIndex = aT.qR(sessionIndexRef);
            assertionsTtl = aT.qa(assertionsTtlRef);

            // Session index and TTL are stored only when a current session exists. The sender is
            // then an IdP session thread, because session is only set on that path.
            if (session == null)
                return;
            session.SessionIndex = sessionIndex;
            (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.AssertionsTTL =
                assertionsTtl;
        }

        /// <summary>
        /// Runs a logout request through two sink calls. The first decides what to do with the
        /// request; only when it returns 1 is the user logout started with a second call, whose
        /// result becomes the final decision.
        /// </summary>
        protected void OnLogoutRequestReceived(
          object sender,
          SBXMLSAMLProtocol.TElSAMLLogoutRequestElement request,
          string nameId,
          string nameIdFormat,
          ref int decision) {
            // Stays null when there is no current session, so FireLogoutRequestReceived and
            // FireUserLogoutStart may get a null session index.
            string sessionIndex = null;
            if (events == null)
                return;
            long connectionId;
            if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
            else
                connectionId = -1L;
            string requestId = request.ID;
            string sessionId = "";
            string spEntityId = "";
            string login = "";
            if (sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread &&
                (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider != null &&
                (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession != null) {
                sessionId = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.Session;
                spEntityId = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.LastSP != null
                                 ? (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.LastSP.EntityID
                                 : "";
                login = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.Login;
                sessionIndex = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.SessionIndex;
            }

            int[] logoutGoalDecision = aT.z(decision);
            events.FireLogoutRequestReceived(connectionId, sessionId, requestId, spEntityId, false, false, nameId,
                                             nameIdFormat, sessionIndex, logoutGoalDecision);
            decision = aT.qa(logoutGoalDecision);
            if (decision != 1)
                return;
            // The second call starts from decision 1, the value that allowed it to run.
            logoutGoalDecision = aT.z(decision);
            events.FireUserLogoutStart(connectionId, sessionId, spEntityId, login, nameId, sessionIndex, false,
                                       logoutGoalDecision);
            decision = aT.qa(logoutGoalDecision);
        }

        /// <summary>
        /// Reports the logout response. Session data comes from CurrentSession, and the SP comes
        /// from CurrentSP.
        /// </summary>
        protected void OnLogoutResponsePrepared(
          object sender,
          SBXMLSAMLProtocol.TElSAMLLogoutResponseElement response) {
            if (events == null)
                return;
            long connectionId;
            if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
            else
                connectionId = -1L;
            string authnRequestId = "";
            string sessionId = "";
            string nameId = "";
            string nameIdFormat = "";
            string spEntityId = "";
            string sessionIndex = "";
            if (sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread &&
                (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider != null) {
                if ((sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession != null) {
                    authnRequestId = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.AuthnRequestID;
                    sessionId = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.Session;
                    // NameID value and format are filled only when the session's NameID is a
                    // TElSAMLNameIDElement; otherwise both stay empty.
                    if ((object) (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.NameID is
                        SBXMLSAMLCore.TElSAMLNameIDElement) {
                        nameId = ((object) (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread)
                                      .IdentityProvider.CurrentSession.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).Value;
                        nameIdFormat = ((object) (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread)
                                            .IdentityProvider.CurrentSession.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).Format;
                    }

                    sessionIndex = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.SessionIndex;
                }

                if ((sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSP != null)
                    spEntityId = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSP.EntityID;
            }

            events.FireLogoutResponsePrepared(connectionId, sessionId, authnRequestId, spEntityId, "", nameId,
                                              nameIdFormat, sessionIndex);
        }

        /// <summary>
        /// Reports the end of a logout with its success flag. The SP argument is passed as an empty
        /// string.
        /// </summary>
        protected void OnLogoutCompleted(
          object sender,
          string nameId,
          bool success) {
            if (events == null)
                return;
            long connectionId;
            if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
            else
                connectionId = -1L;
            string sessionId = "";
            string login = "";
            string sessionIndex = "";
            if (sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread &&
                (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider != null &&
                (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession != null) {
                sessionId = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.Session;
                login = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.Login;
                sessionIndex = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.SessionIndex;
            }

            events.FireUserLogoutCompleted(connectionId, sessionId, "", login, nameId, sessionIndex, success);
        }

        /// <summary>
        /// Prepares each XML signature handler the server creates. It runs whether or not a sink
        /// exists, since the handler needs its settings either way.
        /// </summary>
        protected void OnSignatureHandlerPrepared(
          object sender,
          SBXMLSAMLCore.TElSAMLSignatureHandler handler,
          bool incoming) {
            JrU self = this;
            long connectionId;
            string sessionId;
            if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) {
                connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                sessionId = self.GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
            } else {
                connectionId = -1L;
                sessionId = "";
            }

            // The JNe context keeps the connection id and session id for later signature
            // callbacks, which read them back from Tag because they get only the handler as
            // sender.
            JNe handlerContext = new JNe();
            handlerContext.R(connectionId, sessionId, ggs);
            handler.Tag = handlerContext;
            // Incoming handlers check references but not the certificate, do not throw on failure,
            // and use the context's A storage as known certificates. OnSignatureFound can add
            // certificates to that storage while verification is running.
            if (incoming) {
                handler.ValidateReferences = true;
                handler.ValidateCertificate = false;
                handler.ThrowExceptionOnFailure = false;
                handler.OfflineMode = true;
                handler.KnownCertStorage = handlerContext.A;
                handler.OnSignatureFound += new SBXMLSAMLCore.TSBSAMLXMLSignatureFoundEvent(self.OnSignatureFound);
                handler.OnSignatureValidated += new SBXMLSAMLCore.TSBSAMLXMLSignatureValidatedEvent(self.OnSignatureValidated);
                handler.OnWorkCompleted += new SBXMLSAMLCore.TSBSAMLSecurityHandlerWorkCompletedEvent(self.OnSecurityHandlerWorkCompleted);
            } else {
                // Outgoing handlers sign with the certificate held in signingCertificateHolder.
                handler.OnSignerPrepared += new SBXMLSAMLCore.TSBSAMLXMLSignerPreparedEvent(self.OnSignerPrepared);
                handler.OnWorkCompleted += new SBXMLSAMLCore.TSBSAMLSecurityHandlerWorkCompletedEvent(self.OnSecurityHandlerWorkCompleted);
                handler.Certificate = signingCertificateHolder == null ? (SBX509.TElX509Certificate) null : signingCertificateHolder.sT();
                // A cert storage is attached only when signing certificates are configured. It is
                // signingCertStorage, which is filled from the signing list.
                handler.CertStorage = self.sW() == null || self.sW().get_Count() <= 0 ?
                                          (SBCustomCertStorage.TElCustomCertStorage) null :
                                          (SBCustomCertStorage.TElCustomCertStorage) signingCertStorage;
                // Canonicalization, signature and digest come from ggm, and an empty URI keeps the
                // handler's default.
                string canonicalizationUri = ggm.M();
                if ((canonicalizationUri != null ? canonicalizationUri.Length : 0) > 0)
                    handler.CanonicalizationMethod =
                        SBXMLUtils.__Global.URIToCanonicalizationMethod(ggm.M());
                string signatureUri = ggm.VS();
                if ((signatureUri != null ? signatureUri.Length : 0) > 0)
                    handler.SignatureMethod =
                        SBXMLSec.__Global.URIToSignatureMethod(ggm.VS());
                string digestUri = ggm.w();
                if ((digestUri != null ? digestUri.Length : 0) > 0) {
                    // A digest value not starting with "http" is converted by JPl.R and written
                    // back into ggm with j before use, so later calls see the converted value.
                    if (!SBStrUtils.__Global.StringStartsWith(ggm.w(), "http", true))
                        ggm.j(JPl.R(ggm.w(), true));
                    handler.DigestMethod =
                        SBXMLSec.__Global.URIToDigestMethod(ggm.w());
                }

                // Bit 1 of ggm.VV() sets SignatureAfterIssuer and bit 2 sets
                // SignatureBeforeDescriptor.
                handler.SignatureAfterIssuer = ((int) ggm.VV() & 1) == 1;
                handler.SignatureBeforeDescriptor = ((int) ggm.VV() & 2) == 2;
            }
        }

        /// <summary>
        /// Chooses what certificate data goes into KeyInfo. Only X509 key data is changed, and its
        /// IncludeDataParams starts from 0, so unset bits clear what the signer had.
        /// </summary>
        protected void OnSignerPrepared(
          object sender,
          ref SBXMLSig.TElXMLSigner signer) {
            JrU self = this;
            if (!((object) signer.KeyData is SBXMLSec.TElXMLKeyInfoX509Data))
                return;
            ((object) signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data).IncludeDataParams = 0;
            // Bits 4, 8, 16, 32 and 64 of e().VV() map to IncludeDataParams bits 1, 2, 4, 8 and
            // 16. For example, VV 36 (4 + 32) gives 1 | 8 = 9.
            if ((((JPX) self).e().VV() & 4) == 4)
                ((object) signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data)
                    .IncludeDataParams = (short) (((object) signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data)
                                                  .IncludeDataParams | 1);
            if ((((JPX) self).e().VV() & 8) == 8)
                ((object) signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data)
                    .IncludeDataParams = (short) (((object) signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data)
                                                  .IncludeDataParams | 2);
            if ((((JPX) self).e().VV() & 16) == 16)
                ((object) signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data)
                    .IncludeDataParams = (short) (((object) signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data)
                                                  .IncludeDataParams | 4);
            if ((((JPX) self).e().VV() & 32) == 32)
                ((object) signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data)
                    .IncludeDataParams = (short) (((object) signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data)
                                                  .IncludeDataParams | 8);
            if ((((JPX) self).e().VV() & 64) != 64)
                return;
            ((object) signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data)
                .IncludeDataParams = (short) (((object) signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data)
                                              .IncludeDataParams | 16);
        }

        /// <summary>
        /// Reports a found signature and lets the sink decide whether to validate it. The sender
        /// must be the signature handler; the connection id and session id come from the JNe in its
        /// Tag, or -1 and empty without one.
        /// </summary>
        protected void OnSignatureFound(
          object sender,
          string issuerRDN,
          byte[] serialNumber,
          byte[] subjectKeyID,
          bool certFound,
          ref bool validateSignature,
          ref bool validateReferences) {
            if (!(sender is SBXMLSAMLCore.TElSAMLSignatureHandler))
                return;
            string signatureUri = SBXMLSec.__Global.SignatureMethodToURI((sender as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureMethod);
            string digestUri = SBXMLSec.__Global.DigestMethodToURI((sender as SBXMLSAMLCore.TElSAMLSignatureHandler).DigestMethod);
            long connectionId;
            string sessionId;
            if ((sender as SBXMLSAMLCore.TElSAMLSignatureHandler).Tag is JNe) {
                connectionId = ((sender as SBXMLSAMLCore.TElSAMLSignatureHandler).Tag as JNe).y;
                sessionId = ((sender as SBXMLSAMLCore.TElSAMLSignatureHandler).Tag as JNe).C;
            } else {
                connectionId = -1L;
                sessionId = "";
            }

            if (events != null) {
                int scope = -1;
                string blobType = "";
                string blobId = "";
                // Everything between ggx.WaitToWrite and ggx.Done uses the shared ggw, which is
                // cleared and then filled from the handler's certificate.
                ggx.WaitToWrite();
                try {
                    ggw.Clear();
                    if ((sender as SBXMLSAMLCore.TElSAMLSignatureHandler).Certificate != null)
                        JfM.U((sender as SBXMLSAMLCore.TElSAMLSignatureHandler).Certificate,
                              ggw, false, false, true);
                    // Only validateSignature is read back from the sink; validateReferences stays
                    // as the server passed it. The scope is -1 and the blob fields are empty.
                    bool[] validateSignatureRef = aT.qg(validateSignature);
                    events.FireSignatureFound(connectionId, sessionId, scope, "", blobId,
                                              blobType, issuerRDN, serialNumber, subjectKeyID, signatureUri, digestUri, certFound,
                                              validateSignatureRef);
                    validateSignature = aT.qm(validateSignatureRef);
                    // When the signer's certificate was not found, every ggr certificate not yet
                    // in the context's A storage is added, so the handler has them as known
                    // certificates for the validation that follows. The IndexOf check keeps a
                    // certificate from being added twice.
                    if (!certFound && (sender as SBXMLSAMLCore.TElSAMLSignatureHandler).Tag is JNe) {
                        JNe handlerContext = (sender as SBXMLSAMLCore.TElSAMLSignatureHandler).Tag as JNe;
                        int lastIndex = ggr.get_Count() - 1;
                        for (int index = 0; index <= lastIndex; ++index) {
                            if (handlerContext.A.IndexOf(ggr.Y(index).sT()) < 0)
                                handlerContext.A.Add((SBX509.TElX509Certificate) ggr.Y(index).sT(), false);
                        }
                    }
                } finally {
                    ggx.Done();
                }
            }
        }

        /// <summary>
        /// Reports a signature's validation result and lets the sink replace it. JPl.v and JPl.OL
        /// convert between the validity enum and the integer the sink uses, under the same ggx
        /// guard and ggw refill as OnSignatureFound.
        /// </summary>
        protected void OnSignatureValidated(
          object sender,
          string issuerRDN,
          byte[] serialNumber,
          byte[] subjectKeyID,
          ref SBXMLSAMLCore.TSBSAMLXMLSignatureValidity validity) {
            if (!(sender is SBXMLSAMLCore.TElSAMLSignatureHandler))
                return;
            string signatureUri = SBXMLSec.__Global.SignatureMethodToURI((sender as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureMethod);
            string digestUri = SBXMLSec.__Global.DigestMethodToURI((sender as SBXMLSAMLCore.TElSAMLSignatureHandler).DigestMethod);
            long connectionId;
            string sessionId;
            if ((sender as SBXMLSAMLCore.TElSAMLSignatureHandler).Tag is JNe) {
                connectionId = ((sender as SBXMLSAMLCore.TElSAMLSignatureHandler).Tag as JNe).y;
                sessionId = ((sender as SBXMLSAMLCore.TElSAMLSignatureHandler).Tag as JNe).C;
            } else {
                connectionId = -1L;
                sessionId = "";
            }

            if (events != null) {
                int scope = -1;
                string blobType = string.Empty;
                string blobId = string.Empty;
                ggx.WaitToWrite();
                try {
                    ggw.Clear();
                    if ((sender as SBXMLSAMLCore.TElSAMLSignatureHandler).Certificate != null)
                        JfM.U((sender as SBXMLSAMLCore.TElSAMLSignatureHandler).Certificate,
                              ggw, false, false, true);
                    int[] validityRef = aT.z(JPl.v(validity));
                    events.FireSignatureValidated(connectionId, sessionId, scope, "", blobId,
                                                  blobType, issuerRDN, serialNumber, subjectKeyID, signatureUri,
                                                  digestUri, validityRef);
                    validity = JPl.OL(aT.qa(validityRef));
                } finally {
                    ggx.Done();
                }
            }
        }

        /// <summary>
        /// Ends the life of a handler's JNe context. Tag is cleared first so no later callback on
        /// this handler finds the context, then the context's L runs and it goes through aT.j.
        /// </summary>
        protected void OnSecurityHandlerWorkCompleted(
          object sender,
          bool success) {
            if (!(sender is SBXMLSAMLCore.TElSAMLSecurityHandler) ||
                !((sender as SBXMLSAMLCore.TElSAMLSecurityHandler).Tag is JNe))
                return;
            JNe handlerContext = (sender as SBXMLSAMLCore.TElSAMLSecurityHandler).Tag as JNe;
            (sender as SBXMLSAMLCore.TElSAMLSecurityHandler).Tag = null;
            handlerContext.L();
            object disposed = handlerContext;
            aT.j(ref disposed);
        }

        /// <summary>
        /// Handles a signature on a redirect-binding message. The sink decides whether to validate,
        /// and a verification key is found when the binding has none.
        /// </summary>
        protected void OnRedirectSignatureFound(
          object sender,
          string entityId,
          SBXMLSAMLBind.TElSAMLRedirectBinding binding,
          ref bool validate) {
            JrU self = this;
            string signatureUri = binding.SignatureAlg;
            string digestUri;
            // The digest URI is derived from the signature algorithm. An unknown algorithm makes
            // the conversion throw, and the digest is then reported as empty instead of stopping
            // the message.
            try {
                short signatureMethod = SBXMLSec.__Global.URIToSignatureMethod(signatureUri);
                digestUri = SBXMLSec.__Global.DigestMethodToURI(
                    SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(signatureMethod));
            } catch (Exception) {
                digestUri = "";
            }

            long connectionId;
            string sessionId;
            if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) {
                connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                sessionId = self.GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
            } else {
                connectionId = -1L;
                sessionId = "";
            }

            // The default comes from ggm.Vx(): any value other than 3 means validate. It is set
            // before the sink check, so it also applies when no sink exists.
            validate = ggm.Vx() != 3;
            if (events == null)
                return;
            bool[] validateRef = aT.qg(validate);
            // The sink gets scope 3, the entity id, and whether the binding already has key
            // material; the id and certificate fields are empty.
            events.FireSignatureFound(connectionId, sessionId, 3, entityId, "", "", "",
                                      aT.P(), aT.P(), signatureUri, digestUri,
                                      binding.KeyMaterial != null, validateRef);
            validate = aT.qm(validateRef);
            // A key is looked up only when validation is wanted and the binding has none. Service
            // providers whose uZ matches entityId and whose ru is non-empty are tried in order,
            // and the first non-null result of L on ru becomes the binding's key.
            if (!validate || binding.KeyMaterial != null)
                return;
            SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial) null;
            int lastIndex = serviceProviders.get_Count() - 1;
            for (int index = 0; index <= lastIndex; ++index) {
                bool hasKeyUrl;
                if (aT.EW(serviceProviders.f(index).uZ(), entityId)) {
                    string keyUrl = serviceProviders.f(index).ru();
                    hasKeyUrl = (keyUrl != null ? keyUrl.Length : 0) > 0;
                } else
                    hasKeyUrl = false;
                if (hasKeyUrl) {
                    keyMaterial = self.L(serviceProviders.f(index).ru());
                    if (keyMaterial != null)
                        break;
                }
            }

            if (keyMaterial == null)
                return;
            binding.KeyMaterial = keyMaterial;
        }

        /// <summary>
        /// Reports the redirect signature's verification result and lets the sink replace it. The
        /// thread's BindingKey is cleared even with no sink, and JfV.kM and JfV.kE convert the
        /// result to and from the sink's integer.
        /// </summary>
        protected void OnRedirectSignatureValidated(object sender, string entityId, SBXMLSAMLBind.TElSAMLRedirectBinding binding, SBPublicKeyCrypto.TElPublicKeyCrypto crypto, ref SBPublicKeyCrypto.TSBPublicKeyVerificationResult result) {
            JrU self = this;
            string signatureUri = binding.SignatureAlg;
            string digestUri;
            try {
                short signatureMethod = SBXMLSec.__Global.URIToSignatureMethod(signatureUri);
                digestUri = SBXMLSec.__Global.DigestMethodToURI(
                    SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(signatureMethod));
            } catch (Exception) {
                digestUri = "";
            }

            long connectionId;
            string sessionId;
            if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) {
                connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                sessionId = self.GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
                (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).BindingKey = null;
            } else {
                connectionId = -1L;
                sessionId = "";
            }

            if (events == null)
                return;
            int[] resultRef = aT.z(JfV.kM(result));
            events.FireSignatureValidated(connectionId, sessionId, 3, "", "", "", "",
                                          aT.P(), aT.P(), signatureUri, digestUri, resultRef);
            result = JfV.kE(aT.qa(resultRef));
        }

        /// <summary>
        /// Bound to authSource in the constructor. The first user whose ka matches login decides
        /// the result through VL(password). With no match, valid keeps the value the auth source
        /// passed in.
        /// </summary>
        protected void OnValidateCredential(object sender, string login, string password, ref bool valid) {
            int lastIndex = users.get_Count() - 1;
            for (int index = 0; index <= lastIndex; ++index) {
                if (aT.EW(users.P(index).ka(), login)) {
                    valid = users.P(index).VL(password);
                    break;
                }
            }
        }

        /// <summary>
        /// Copies the configured certificates and signing key into the server. A certificate that
        /// is not set leaves the server's current value, so clearing one here does not remove it
        /// from a running server.
        /// </summary>
        protected void ApplyCertificates() {
            if (signingCertificate != null)
                server.SigningCertificate = signingCertificateHolder.sT();
            if (encryptionCertificate != null)
                server.EncryptionCertificate = encryptionCertificateHolder.sT();
            if (metaSigningCertificate != null)
                server.MetaSigningCertificate = metaSigningCertificateHolder.sT();
            if (confirmationCertificate != null)
                server.ConfirmationCertificate = confirmationCertificateHolder.sT();
            // The signing key goes to the server only when the held object is public key material.
            if (signingKey == null ||
                !((object) signingKey.L is SBPublicKeyCrypto.TElPublicKeyMaterial))
                return;
            server.SigningKey = (object) signingKey.L as SBPublicKeyCrypto.TElPublicKeyMaterial;
        }

        /// <summary>
        /// Builds service provider records from the ggk endpoint entries, marks the default
        /// endpoints, and sets the IdP's own service URLs from ggj. It also copies the sign and
        /// encrypt flags and the local users into the server. sd calls it before starting, and z
        /// calls it before exporting own metadata.
        /// </summary>
        protected void ApplyEndpoints() {
            JrU self = this;
            SBXMLSAMLMetadata.TElSAMLEndpoint endpoint = null;
            // Defaults used when no service provider has a default endpoint of the matching kind;
            // the numbers are binding values as the server stores them.
            short preferredSsoBinding = 16;
            short preferredSloBinding = 8;
            System.Collections.ArrayList providers = new System.Collections.ArrayList();
            int lastIndex;
            JNJ endpointInfo;
            SBSAMLIdentityProvider.TElSAMLServiceProviderInfo providerInfo;
            object disposed;
            try {
                lastIndex = ggk.get_Count() - 1;
                // ggk entries are grouped by entity id (up): the first entry for an id creates a
                // new TElSAMLServiceProviderInfo, and later ones reuse it. Type 1 adds an
                // assertion consumer service, 2 a single logout service and 3 an artifact
                // resolution service.
                for (int index = 0; index <= lastIndex; ++index) {
                    endpointInfo = ggk.kg(index);
                    providerInfo = null;
                    int lastProvider = providers.Count - 1;
                    for (int providerIndex = 0; providerIndex <= lastProvider; ++providerIndex) {
                        if (aT.EW((providers[providerIndex] as SBSAMLIdentityProvider.TElSAMLServiceProviderInfo).EntityID, endpointInfo.up())) {
                            providerInfo = providers[providerIndex] as SBSAMLIdentityProvider.TElSAMLServiceProviderInfo;
                            break;
                        }
                    }

                    if (providerInfo == null) {
                        providerInfo = new SBSAMLIdentityProvider.TElSAMLServiceProviderInfo();
                        providerInfo.EntityID = endpointInfo.up();
                        providers.Add((object) providerInfo);
                    }

                    endpoint = new SBXMLSAMLMetadata.TElSAMLEndpoint();
                    endpoint.Location = endpointInfo.uy();
                    endpoint.Binding = JPl.P(endpointInfo.uN());
                    endpoint._Index = endpointInfo.uT();
                    endpoint.IsDefault = false;
                    endpoint.Priority = endpointInfo.uH();
                    try {
                        switch (endpointInfo.uS()) {
                            case 1:
                                providerInfo.AddAssertionConsumerService(endpoint);
                                break;
                            case 2:
                                providerInfo.AddSingleLogoutService(endpoint);
                                break;
                            case 3:
                                providerInfo.AddArtifactResolutionService(endpoint);
                                break;
                            // Any other type goes to aT.Ed with code 30408716 and the type number
                            // in the message.
                            default:
                                aT.Ed(30408716,
                                    "SP endpoint of unsupported type encountered (" +
                                    aT.qC(endpointInfo.uS()) + ")");
                                break;
                        }
                    } catch (Exception) {
                        disposed = endpoint;
                        aT.j(ref disposed);
                        endpoint = (SBXMLSAMLMetadata.TElSAMLEndpoint) disposed;
                        throw;
                    }
                }

                lastIndex = providers.Count - 1;
                for (int index = 0; index <= lastIndex; ++index) {
                    providerInfo = providers[index] as SBSAMLIdentityProvider.TElSAMLServiceProviderInfo;
                    // Starting from -1 with a strict '>' picks the first endpoint with the highest
                    // priority, and endpoints with priority -1 or lower are never made default.
                    // For example, priorities 0, 5, 5 make index 1 the default.
                    int bestPriority = -1;
                    int bestIndex = -1;
                    int lastService = providerInfo.SingleLogoutServiceCount - 1;
                    for (int serviceIndex = 0; serviceIndex <= lastService; ++serviceIndex) {
                        if (providerInfo.get_SingleLogoutServices(serviceIndex).Priority > bestPriority) {
                            bestPriority = providerInfo.get_SingleLogoutServices(serviceIndex).Priority;
                            bestIndex = serviceIndex;
                        }
                    }

                    if (bestIndex >= 0) {
                        providerInfo.get_SingleLogoutServices(bestIndex).IsDefault = true;
                        // The preferred logout and sign-on bindings follow the default endpoint of
                        // each provider in turn and are written after every AddServiceProvider, so
                        // the last provider that has a default decides them.
                        preferredSloBinding = providerInfo.get_SingleLogoutServices(bestIndex).Binding;
                    }

                    bestPriority = -1;
                    bestIndex = -1;
                    lastService = providerInfo.ArtifactResolutionServiceCount - 1;
                    for (int serviceIndex = 0; serviceIndex <= lastService; ++serviceIndex) {
                        if (providerInfo.get_ArtifactResolutionServices(serviceIndex).Priority > bestPriority) {
                            bestPriority = providerInfo.get_ArtifactResolutionServices(serviceIndex).Priority;
                            bestIndex = serviceIndex;
                        }
                    }

                    if (bestIndex >= 0)
                        providerInfo.get_ArtifactResolutionServices(bestIndex).IsDefault = true;
                    bestPriority = -1;
                    bestIndex = -1;
                    lastService = providerInfo.AssertionConsumerServiceCount - 1;
                    for (int serviceIndex = 0; serviceIndex <= lastService; ++serviceIndex) {
                        if (providerInfo[serviceIndex].Priority > bestPriority) {
                            bestPriority = providerInfo[serviceIndex].Priority;
                            bestIndex = serviceIndex;
                        }
                    }

                    if (bestIndex >= 0) {
                        providerInfo[bestIndex].IsDefault = true;
                        preferredSsoBinding = providerInfo[bestIndex].Binding;
                    }

                    // Each grouped provider is added to the server as a new object, next to any
                    // records already there.
                    server.AddServiceProvider(providers[index] as SBSAMLIdentityProvider.TElSAMLServiceProviderInfo);
                    server.PreferredSingleSignOnResponseBinding = preferredSsoBinding;
                    server.PreferredSingleLogoutResponseBinding = preferredSloBinding;
                }
            } finally {
                // The ArrayList used for grouping goes through aT.j in finally whether or not
                // grouping succeeded.
                disposed = providers;
                aT.j(ref disposed);
                providers = (System.Collections.ArrayList) disposed;
            }

            // The IdP's own endpoints are cleared first and binding masks start at zero, so each
            // run of this method rebuilds them only from the current ggj entries.
            server.SingleSignOnService = "";
            server.SingleLogoutService = "";
            server.ArtifactResolutionService = "";
            server.AttributeQueryService = "";
            server.SingleSignOnServiceBindings = (short) 0;
            server.SingleLogoutServiceBindings = (short) 0;
            lastIndex = ggj.get_Count() - 1;
            for (int index = 0; index <= lastIndex; ++index) {
                endpointInfo = ggj.kg(index);
                string location;
                if (!SBStrUtils.__Global.StringStartsWith(endpointInfo.ud(), "http://") && !SBStrUtils.__Global.StringStartsWith(endpointInfo.ud(), "https://")) {
                    location = self.M();
                    if (SBStrUtils.__Global.StringEndsWith(location, "/"))
                        location = aT.p(location, aT.f(), (location != null ? location.Length : 0) - 1);
                    if (!SBStrUtils.__Global.StringStartsWith(endpointInfo.ud(), "/"))
                        location += "/";
                    location += endpointInfo.ud();
                } else
                    location = endpointInfo.ud();
                try {
                    // Type 2 sets single logout, 3 artifact resolution, 4 attribute query and 5
                    // single sign-on. A second entry of the same type is accepted only with the
                    // same location; a different one goes to aT.Ed with code 30408717.
                    switch (endpointInfo.uS()) {
                        case 2:
                            string singleLogoutService = server.SingleLogoutService;
                            if ((singleLogoutService != null ? singleLogoutService.Length : 0) > 0 && !aT.EW(server.SingleLogoutService, location))
                                aT.Ed(30408717,
                                    "Multiple endpoints of the same kind are not supported");
                            server.SingleLogoutService = location;
                            // Repeated entries for one location add their binding values together.
                            // For example, two entries with bindings mapping to 8 and 16 give 24.
                            server.SingleLogoutServiceBindings =
                                (short) ((int) server.SingleLogoutServiceBindings +
                                         JPl.P(endpointInfo.uN()));
                            break;
                        case 3:
                            string artifactResolutionService = server.ArtifactResolutionService;
                            if ((artifactResolutionService != null ? artifactResolutionService.Length : 0) > 0 && !aT.EW(server.ArtifactResolutionService, location))
                                aT.Ed(30408717,
                                    "Multiple endpoints of the same kind are not supported");
                            // An artifact resolution entry whose uN is not 1 goes to aT.Ed with
                            // code 30408706.
                            if (endpointInfo.uN() != 1)
                                aT.Ed(30408706,
                                    "Only SOAP bindings are supported for ArtifactResolutionService endpoints");
                            server.ArtifactResolutionService = location;
                            break;
                        case 4:
                            string attributeQueryService = server.AttributeQueryService;
                            if ((attributeQueryService != null ? attributeQueryService.Length : 0) > 0 && !aT.EW(server.AttributeQueryService, location))
                                aT.Ed(30408717,
                                    "Multiple endpoints of the same kind are not supported");
                            server.AttributeQueryService = location;
                            break;
                        case 5:
                            string singleSignOnService = server.SingleSignOnService;
                            if ((singleSignOnService != null ? singleSignOnService.Length : 0) > 0 && !aT.EW(server.SingleSignOnService, location))
                                aT.Ed(30408717,
                                    "Multiple endpoints of the same kind are not supported");
                            server.SingleSignOnService = location;
                            server.SingleSignOnServiceBindings =
                                (short) ((int) server.SingleSignOnServiceBindings +
                                         JPl.P(endpointInfo.uN()));
                            break;
                        default:
                            aT.Ed(30408716,
                                "SP endpoint of unsupported type encountered (" +
                                aT.qC(endpointInfo.uS()) + ")");
                            break;
                    }
                } catch (Exception) {
                    disposed = endpoint;
                    aT.j(ref disposed);
                    endpoint = (SBXMLSAMLMetadata.TElSAMLEndpoint) disposed;
                    throw;
                }
            }

            // Bits 524288, 1048576 and 2097152 of e().VV() turn on signing of assertions, signing
            // of responses and encryption of assertions; LoadEndpointsFromServer sets the first
            // two back from loaded metadata.
            server.SignAssertions = (((JPX) self).e().VV() & 524288) == 524288;
            server.SignResponse = (((JPX) self).e().VV() & 1048576) == 1048576;
            server.EncryptAssertions = (((JPX) self).e().VV() & 2097152) == 2097152;
            server.MetadataURL = self.ke();
            server.SignatureValidationPolicy = JPl.OO(((JPX) self).e().f());
            // Each user is added under its login (ka) with kX. A non-empty X is also registered as
            // the user's identifier in the email NameID format.
            lastIndex = users.get_Count() - 1;
            for (int index = 0; index <= lastIndex; ++index) {
                authSource.Add(users.P(index).ka(), users.P(index).kX());
                string email = users.P(index).X();
                if ((email != null ? email.Length : 0) > 0)
                    authSource.SetIdentifier(users.P(index).ka(),
                                             "urn:oasis:names:tc:SAML:2.0:nameid-format:email",
                                             users.P(index).X(), true);
            }
        }

        /// <summary>
        /// Rebuilds ggj, the signing, encryption and meta-signing certificates, and a few flags
        /// from the server after IdP metadata was loaded into it. a(metadata, true) calls it, so
        /// the component's settings match what the metadata defined.
        /// </summary>
        protected void LoadEndpointsFromServer() {
            JrU self = this;
            // Both collections and the three certificates are cleared first, so nothing from
            // earlier settings survives if the metadata lacks it. The confirmation certificate is
            // not changed here.
            ggj.Clear();
            ggl.uO();
            self.n((JJP) null);
            self.L((JJP) null);
            self.h((JJP) null);
            string baseUrl = server.URL;
            string singleSignOnService = server.SingleSignOnService;
            string location;
            if ((singleSignOnService != null ? singleSignOnService.Length : 0) > 0) {
                location = SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, server.SingleSignOnService);
                // Each binding bit on the server becomes its own f entry for the endpoint kind:
                // bit 8 maps to binding 3, 16 to 4 and 32 to 5. Priority and index are passed as
                // -1.
                if ((8 & (int) server.SingleSignOnServiceBindings) == 8)
                    self.f(5, 3, location, -1, -1);
                if ((16 & (int) server.SingleSignOnServiceBindings) == 16)
                    self.f(5, 4, location, -1, -1);
                if ((32 & (int) server.SingleSignOnServiceBindings) == 32)
                    self.f(5, 5, location, -1, -1);
            }

            string singleLogoutService = server.SingleLogoutService;
            if ((singleLogoutService != null ? singleLogoutService.Length : 0) > 0) {
                location = SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, server.SingleLogoutService);
                if ((8 & (int) server.SingleLogoutServiceBindings) == 8)
                    self.f(2, 3, location, -1, -1);
                if ((16 & (int) server.SingleLogoutServiceBindings) == 16)
                    self.f(2, 4, location, -1, -1);
                if ((32 & (int) server.SingleLogoutServiceBindings) == 32)
                    self.f(2, 5, location, -1, -1);
            }

            string attributeQueryService = server.AttributeQueryService;
            if ((attributeQueryService != null ? attributeQueryService.Length : 0) > 0) {
                location = SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, server.AttributeQueryService);
                // Attribute query gets a single entry with binding 1, whatever the server's masks
                // are.
                self.f(4, 1, location, -1, -1);
            }

            string artifactResolutionService = server.ArtifactResolutionService;
            if ((artifactResolutionService != null ? artifactResolutionService.Length : 0) > 0) {
                location = SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, server.ArtifactResolutionService);
                // Artifact resolution is added with binding 1 only when bit 2 is set in its
                // binding mask.
                if ((2 & (int) server.ArtifactResolutionServiceBindings) == 2)
                    self.f(3, 1, location, -1, -1);
            }

            byte[] certificateData;
            JJP certificate;
            object disposed;
            if (server.EncryptionCertificate != null) {
                // Each server certificate is copied into a new JJP from its binary form and passed
                // to the matching setter, which copies it into its holder. The temporary JJP then
                // goes through aT.j in finally.
                certificateData = SBBufferUtils.__Global.CloneArrayPtr(server.EncryptionCertificate.CertificateBinary, 0, server.EncryptionCertificate.CertificateSize);
                certificate = new JJP(certificateData, 0, certificateData != null ? certificateData.Length : 0);
                try {
                    self.L(certificate);
                } finally {
                    disposed = certificate;
                    aT.j(ref disposed);
                    certificate = (JJP) disposed;
                }
            }

            if (server.SigningCertificate != null) {
                certificateData = SBBufferUtils.__Global.CloneArrayPtr(server.SigningCertificate.CertificateBinary, 0, server.SigningCertificate.CertificateSize);
                certificate = new JJP(certificateData, 0, certificateData != null ? certificateData.Length : 0);
                try {
                    self.n(certificate);
                } finally {
                    disposed = certificate;
                    aT.j(ref disposed);
                    certificate = (JJP) disposed;
                }
            }

            if (server.MetaSigningCertificate != null) {
                certificateData = SBBufferUtils.__Global.CloneArrayPtr(server.MetaSigningCertificate.CertificateBinary, 0, server.MetaSigningCertificate.CertificateSize);
                certificate = new JJP(certificateData, 0, certificateData != null ? certificateData.Length : 0);
                try {
                    // Setting a meta-signing certificate through h also turns server.SignMetadata
                    // on.
                    self.h(certificate);
                } finally {
                    disposed = certificate;
                    aT.j(ref disposed);
                    certificate = (JJP) disposed;
                }
            }

            self.o().v(0);
            // These bits are only ever added here, so a flag already set in e() stays set even
            // when the loaded server has it off.
            if (server.SignAssertions)
                ((JPX) self).e().Y(((JPX) self).e().VV() | 524288);
            if (server.SignResponse)
                ((JPX) self).e().Y(((JPX) self).e().VV() | 1048576);
            // The metadata URL is composed against the server URL and written back to
            // server.MetadataURL through a(string).
            self.a(SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl,
                server.MetadataURL));
        }

        /// <summary>
        /// Returns the IdP session id of the thread's current session. Any missing link (wrong
        /// thread type, no identity provider, no current session) gives an empty string.
        /// </summary>
        protected string GetSessionId(
          SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread thread) {
            string sessionId = "";
            if ((object) thread is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread &&
                ((object) thread as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider != null &&
                ((object) thread as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession != null)
                sessionId = ((object) thread as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.Session;
            return sessionId;
        }

        public bool a() {
            return server.Active;
        }

        public string U() {
            return fileSystem.BasePath;
        }

        public void o(string value) {
            fileSystem.BasePath = value;
        }

        public string j() {
            return server.Host;
        }

        public void e(string value) {
            server.Host = value;
        }

        public string M() {
            return server.URL;
        }

        public void X(string value) {
            server.URL = value;
        }

        public int c() {
            return server.Port;
        }

        public void G(int value) {
            server.Port = value;
        }

        public bool L() {
            return offlineMode;
        }

        public void K(bool value) {
            offlineMode = value;
        }

        public JJN X() {
            return serverCertificates;
        }

        /// <summary>
        /// Copies a new server certificate list into the owned list. The same object as the current
        /// value or the owned list is ignored, so no list is cleared or copied onto itself. When
        /// zq.ka rejects the value, the owned list is cleared and the public reference set to null.
        /// </summary>
        public void w(JJN value) {
            if (value != serverCertificates && value != serverCertificateList) {
                if (zq.ka((object) value)) {
                    serverCertificateList.Ep((ac) value);
                    serverCertificates = serverCertificateList;
                } else {
                    serverCertificateList.Clear();
                    serverCertificates = (JJN) null;
                }
            }
        }

        public JJN h() {
            return signingCertificates;
        }

        /// <summary>
        /// Same copy-into-owned-list rule as w, applied to the signing certificates.
        /// </summary>
        public void v(JJN value) {
            if (value != signingCertificates && value != signingCertificateList) {
                if (zq.ka((object) value)) {
                    signingCertificateList.Ep((ac) value);
                    signingCertificates = signingCertificateList;
                } else {
                    signingCertificateList.Clear();
                    signingCertificates = (JJN) null;
                }
            }
        }

        public JJP v() {
            return signingCertificate;
        }

        /// <summary>
        /// Copies a certificate into signingCertificateHolder with ES instead of keeping the
        /// caller's object. On the rejected path the held certificate is invalidated and the holder
        /// object is kept for reuse.
        /// </summary>
        public void n(JJP value) {
            if (value == signingCertificate)
                return;
            if (zq.ka((object) value)) {
                signingCertificateHolder.ES((aw) value);
                signingCertificate = signingCertificateHolder;
            } else {
                if (signingCertificateHolder.sT() != null)
                    signingCertificateHolder.sT().Invalidate();
                signingCertificate = (JJP) null;
            }
        }

        public JJP kf() {
            return encryptionCertificate;
        }

        /// <summary>
        /// Same holder rule as n, for the encryption certificate.
        /// </summary>
        public void L(JJP value) {
            if (value == encryptionCertificate)
                return;
            if (zq.ka((object) value)) {
                encryptionCertificateHolder.ES((aw) value);
                encryptionCertificate = encryptionCertificateHolder;
            } else {
                if (encryptionCertificateHolder.sT() != null)
                    encryptionCertificateHolder.sT().Invalidate();
                encryptionCertificate = (JJP) null;
            }
        }

        public JJP ks() {
            return metaSigningCertificate;
        }

        /// <summary>
        /// Same holder rule as n, for the meta-signing certificate.
        /// </summary>
        public void h(JJP value) {
            if (value == metaSigningCertificate)
                return;
            if (zq.ka((object) value)) {
                metaSigningCertificateHolder.ES((aw) value);
                metaSigningCertificate = metaSigningCertificateHolder;
            } else {
                if (metaSigningCertificateHolder.sT() != null)
                    metaSigningCertificateHolder.sT().Invalidate();
                metaSigningCertificate = (JJP) null;
            }

            // Metadata signing follows the presence of a meta-signing certificate, so clearing the
            // certificate also turns signing of metadata off.
            server.SignMetadata = metaSigningCertificate != null;
        }

        public string ke() {
            return server.MetadataURL;
        }

        public void a(string value) {
            server.MetadataURL = value;
        }

        /// <summary>
        /// Same holder rule as n, for the confirmation certificate. No getter for it is defined
        /// here.
        /// </summary>
        public void s(JJP value) {
            if (value == confirmationCertificate)
                return;
            if (zq.ka((object) value)) {
                confirmationCertificateHolder.ES((aw) value);
                confirmationCertificate = confirmationCertificateHolder;
            } else {
                if (confirmationCertificateHolder.sT() != null)
                    confirmationCertificateHolder.sT().Invalidate();
                confirmationCertificate = (JJP) null;
            }
        }

        public bool kP() {
            return server.AllowIDPSSO;
        }

        public void bc(bool value) {
            server.AllowIDPSSO = value;
        }

        public string ka() {
            return server.IDPSSOPage;
        }

        public void bb(string value) {
            server.IDPSSOPage = value;
        }

        public string kU() {
            return server.AuthFormTemplate;
        }

        public void bo(string value) {
            server.AuthFormTemplate = value;
        }

        public int kj() {
            return server.LoginAttemptsLimit;
        }

        public void bm(int value) {
            server.LoginAttemptsLimit = value;
        }

        public string kM() {
            return server.IDPSSOPageContent;
        }

        public void bu(string value) {
            server.IDPSSOPageContent = value;
        }

        public Xq kc() {
            return socketSettings;
        }

        public Xa kL() {
            return tlsSettings;
        }

        public Jfe kX() {
            return securitySettings;
        }

        public Jdk kh() {
            return users;
        }

        /// <summary>
        /// Clears users first and then copies the new entries in with Ep, so the object returned by
        /// kh stays the same and passing that same object does nothing. A value rejected by zq.ka
        /// leaves the list empty.
        /// </summary>
        public void be(Jdk value) {
            if (value == users)
                return;
            users.Clear();
            if (!zq.ka((object) value))
                return;
            users.Ep((ac) value);
        }

        public int kv() {
            return server.HandshakeTimeout;
        }

        public void bX(int value) {
            server.HandshakeTimeout = value;
        }

        public JUH sf() {
            return clientInfo;
        }

        public JJN sk() {
            return clientCertificates;
        }

        public Tr ss() {
            return signingKey;
        }

        /// <summary>
        /// Same holder rule as the certificate setters. The rejected path invalidates the held key
        /// in L instead of a certificate.
        /// </summary>
        public void bi(Tr value) {
            if (value == signingKey)
                return;
            if (zq.ka((object) value)) {
                signingKeyHolder.ES((aw) value);
                signingKey = signingKeyHolder;
            } else {
                if (signingKeyHolder.L != null)
                    signingKeyHolder.L.Invalidate();
                signingKey = (Tr) null;
            }
        }

        public JNU sr() {
            return serviceProviders;
        }

        /// <summary>
        /// The single place that raises FireProcessingCompleted; h, s and z call it with the
        /// outcome of each processed request. It does nothing when no sink is set.
        /// </summary>
        public void s(
          long connectionId,
          string url,
          string requestId,
          int result,
          string response,
          bool needAuthn) {
            if (events == null)
                return;
            events.FireProcessingCompleted(connectionId, url, requestId, result, response, needAuthn);
        }

        /// <summary>
        /// Raises code 1048579 through aT.Ed when the server is not active. bw and JU call it
        /// before touching connections.
        /// </summary>
        public void sN() {
            if (server.Active)
                return;
            aT.Ed(1048579, "The server is not active");
        }

        /// <summary>
        /// Reads a named setting as a string through the converter from xT. Most names read server
        /// properties directly, some read fields of this object, and the two session names read the
        /// memory session manager. Unknown names go to base.EQ.
        /// </summary>
        protected override string EQ(string name) {
            aN.sd converter = xT();
            if (aT.EW(name, "AssertionsOneTimeUse"))
                return converter.xA(server.AssertionsOneTimeUse);
            if (aT.EW(name, "ServerName"))
                return converter.xA(server.ServerName);
            if (aT.EW(name, "MaxIssueInstantTimeDiff"))
                return converter.xA((long) server.MaxIssueInstantTimeDiff);
            if (aT.EW(name, "AssertionsTTL"))
                return converter.xA((long) server.AssertionsTTL);
            if (aT.EW(name, "DefaultPassiveAuthnContextClassRef"))
                return converter.xA(server.DefaultPassiveAuthnContextClassRef);
            if (aT.EW(name, "SubjectConfirmationMethod"))
                return converter.xA(server.SubjectConfirmationMethod);
            if (aT.EW(name, "DefaultNameIDPolicyFormat"))
                return converter.xA(server.DefaultNameIDPolicyFormat);
            if (aT.EW(name, "NotBeforeTimeout"))
                return converter.xA((long) server.NotBeforeTimeout);
            if (aT.EW(name, "PortRangeFrom"))
                return converter.xA((long) server.PortRangeFrom);
            if (aT.EW(name, "PortRangeTo"))
                return converter.xA((long) server.PortRangeTo);
            if (aT.EW(name, "BoundPort"))
                return converter.xA((long) server.BoundPort);
            if (aT.EW(name, "SessionTTL"))
                return converter.xA((long) server.SessionTTL);
            if (aT.EW(name, "SessionTimeout"))
                return converter.xA((long) server.SessionTimeout);
            if (aT.EW(name, "HandshakeTimeout"))
                return converter.xA((long) server.HandshakeTimeout);
            if (aT.EW(name, "TempPath"))
                return converter.xA(tempPath);
            if (aT.EW(name, "DualStack"))
                return converter.xA(dualStack);
            if (aT.EW(name, "OrganizationName"))
                return converter.xA(organizationName);
            if (aT.EW(name, "OrganizationDisplayName"))
                return converter.xA(organizationDisplayName);
            if (aT.EW(name, "OrganizationURL"))
                return converter.xA(organizationUrl);
            if (aT.EW(name, "OrganizationLang"))
                return converter.xA(organizationLang);
            if (aT.EW(name, "ContactPerson"))
                return converter.xA(contactPerson);
            if (aT.EW(name, "SessionStickAroundTime"))
                return converter.xA((long) ((object) sessionManager as SBXMLSAMLCommon.TElMemorySessionManager).DisposedStickAroundTime);
            return aT.EW(name, "IgnoreSessionRefCountsWhenDisposing") ? converter.xA(((object) sessionManager as
                SBXMLSAMLCommon.TElMemorySessionManager).IgnoreRefCountsWhenDisposing) : base.EQ(name);
        }

        /// <summary>
        /// Writes a named setting. It mirrors EQ, except that BoundPort has no entry and so goes to
        /// base.S. Server properties change at once, while the organization and contact fields take
        /// effect the next time metadata is prepared.
        /// </summary>
        protected override void S(string name, string value) {
            aN.sd converter = xT();
            if (aT.EW(name, "AssertionsOneTimeUse"))
                server.AssertionsOneTimeUse = converter.q(value);
            else if (aT.EW(name, "ServerName"))
                server.ServerName = converter.L(value);
            else if (aT.EW(name, "MaxIssueInstantTimeDiff"))
                server.MaxIssueInstantTimeDiff = converter.K(value);
            else if (aT.EW(name, "AssertionsTTL"))
                server.AssertionsTTL = converter.K(value);
            else if (aT.EW(name, "DefaultPassiveAuthnContextClassRef"))
                server.DefaultPassiveAuthnContextClassRef = converter.L(value);
            else if (aT.EW(name, "SubjectConfirmationMethod"))
                server.SubjectConfirmationMethod = converter.L(value);
            else if (aT.EW(name, "DefaultNameIDPolicyFormat"))
                server.DefaultNameIDPolicyFormat = converter.L(value);
            else if (aT.EW(name, "NotBeforeTimeout"))
                server.NotBeforeTimeout = converter.K(value);
            else if (aT.EW(name, "PortRangeFrom"))
                server.PortRangeFrom = converter.K(value);
            else if (aT.EW(name, "PortRangeTo"))
                server.PortRangeTo = converter.K(value);
            else if (aT.EW(name, "SessionTTL"))
                server.SessionTTL = converter.K(value);
            else if (aT.EW(name, "SessionTimeout"))
                server.SessionTimeout = converter.K(value);
            else if (aT.EW(name, "HandshakeTimeout"))
                server.HandshakeTimeout = converter.K(value);
            else if (aT.EW(name, "TempPath"))
                tempPath = converter.L(value);
            else if (aT.EW(name, "DualStack"))
                dualStack = converter.q(value);
            else if (aT.EW(name, "OrganizationName"))
                organizationName = converter.L(value);
            else if (aT.EW(name, "OrganizationDisplayName"))
                organizationDisplayName = converter.L(value);
            else if (aT.EW(name, "OrganizationURL"))
                organizationUrl = converter.L(value);
            else if (aT.EW(name, "OrganizationLang"))
                organizationLang = converter.L(value);
            else if (aT.EW(name, "ContactPerson"))
                contactPerson = converter.L(value);
            else if (aT.EW(name, "SessionStickAroundTime"))
                ((object) sessionManager as SBXMLSAMLCommon.TElMemorySessionManager).DisposedStickAroundTime =
                    converter.K(value);
            else if (aT.EW(name, "IgnoreSessionRefCountsWhenDisposing"))
                ((object) sessionManager as SBXMLSAMLCommon.TElMemorySessionManager).IgnoreRefCountsWhenDisposing =
                    converter.q(value);
            else
                base.S(name, value);
        }

        /// <summary>
        /// The base reset runs first, then this object's Reset, which rebuilds the server and
        /// clears all collected configuration.
        /// </summary>
        protected override void xN() {
            JrU self = this;
            base.xN();
            self.Reset();
        }

        /// <summary>
        /// If the owner implements ISAMLIdPServerEvents, it becomes the event sink. Otherwise no events are raised.
        /// SAML core is initialized before any SAML object is created. Every field must exist
        /// before Reset, because Reset clears and reuses them.
        /// </summary>
        public JrU(object owner, object context)
            : base(owner, context) {
            JrU self = this;
            if (owner is ISAMLIdPServerEvents)
                events = (ISAMLIdPServerEvents) owner;
            SBXMLSAMLCore.__Global.Initialize();
            sessionManager = new SBXMLSAMLCommon.TElMemorySessionManager();
            authSource = new SBSAMLIdentityProvider.TElSAMLIDPPasswordMemoryAuthSource();
            // Bound once here rather than in Reset because authSource itself survives Reset, so
            // its binding survives too.
            authSource.OnValidateCredential += new SBSAMLIdentityProvider.TSBSAMLAuthSourceValidateCredentialEvent(self.OnValidateCredential);
            artifactStorage = new SBXMLSAMLCommon.TElMemoryArtifactStorage();
            fileSystem = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
            resourceBuffers = new zz();
            serverCertificateList = new JJN();
            serverCertificates = (JJN) null;
            serverCertStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase) null);
            signingCertificateList = new JJN();
            signingCertificates = (JJN) null;
            signingCertStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase) null);
            signingCertificateHolder = new JJP();
            signingCertificate = (JJP) null;
            encryptionCertificateHolder = new JJP();
            encryptionCertificate = (JJP) null;
            metaSigningCertificateHolder = new JJP();
            metaSigningCertificate = (JJP) null;
            confirmationCertificateHolder = new JJP();
            confirmationCertificate = (JJP) null;
            users = new Jdk();
            serviceProviders = new JNU();
            clientCertificates = new JJN();
            clientInfo = (JUH) null;
            signingKeyHolder = new Tr();
            signingKey = (Tr) null;
            // Null before the first Reset, so Reset's disposal block is skipped and only a new
            // server is created.
            server = (SBSAMLIdentityProvider.TElSimpleSAMLIdPServer) null;
            socketSettings = new Xq();
            tlsSettings = new Xl();
            securitySettings = new Jfe();
            // Called after every field above exists, because Reset clears, reuses and reattaches
            // them.
            self.Reset();
            Jfd.e().X();
        }

        /// <summary>
        /// Passes each owned object through aT.j, the server first and then the shared stores it
        /// used, and stores what comes back. base.xC runs last.
        /// </summary>
        public override void xC() {
            object disposed = server;
            aT.j(ref disposed);
            server = (SBSAMLIdentityProvider.TElSimpleSAMLIdPServer) disposed;
            disposed = sessionManager;
            aT.j(ref disposed);
            sessionManager = (SBXMLSAMLCommon.TElCustomSessionManager) disposed;
            disposed = artifactStorage;
            aT.j(ref disposed);
            artifactStorage = (SBXMLSAMLCommon.TElCustomArtifactStorage) disposed;
            disposed = serverCertStorage;
            aT.j(ref disposed);
            serverCertStorage = (SBCustomCertStorage.TElMemoryCertStorage) disposed;
            disposed = serverCertificateList;
            aT.j(ref disposed);
            serverCertificateList = (JJN) disposed;
            disposed = signingCertStorage;
            aT.j(ref disposed);
            signingCertStorage = (SBCustomCertStorage.TElMemoryCertStorage) disposed;
            disposed = signingCertificateList;
            aT.j(ref disposed);
            signingCertificateList = (JJN) disposed;
            disposed = signingCertificateHolder;
            aT.j(ref disposed);
            signingCertificateHolder = (JJP) disposed;
            disposed = encryptionCertificateHolder;
            aT.j(ref disposed);
            encryptionCertificateHolder = (JJP) disposed;
            disposed = metaSigningCertificateHolder;
            aT.j(ref disposed);
            metaSigningCertificateHolder = (JJP) disposed;
            disposed = confirmationCertificateHolder;
            aT.j(ref disposed);
            confirmationCertificateHolder = (JJP) disposed;
            disposed = fileSystem;
            aT.j(ref disposed);
            fileSystem = (SBDiskFSAdapter.TElDiskFileSystemAdapter) disposed;
            disposed = resourceBuffers;
            aT.j(ref disposed);
            resourceBuffers = (zz) disposed;
            disposed = authSource;
            aT.j(ref disposed);
            authSource = (SBSAMLIdentityProvider.TElSAMLIDPCustomAuthSource) disposed;
            disposed = socketSettings;
            aT.j(ref disposed);
            socketSettings = (Xq) disposed;
            disposed = tlsSettings;
            aT.j(ref disposed);
            tlsSettings = (Xl) disposed;
            disposed = securitySettings;
            aT.j(ref disposed);
            securitySettings = (Jfe) disposed;
            disposed = users;
            aT.j(ref disposed);
            users = (Jdk) disposed;
            disposed = serviceProviders;
            aT.j(ref disposed);
            serviceProviders = (JNU) disposed;
            disposed = clientInfo;
            aT.j(ref disposed);
            clientInfo = (JUH) disposed;
            disposed = clientCertificates;
            aT.j(ref disposed);
            clientCertificates = (JJN) disposed;
            disposed = signingKeyHolder;
            aT.j(ref disposed);
            signingKeyHolder = (Tr) disposed;
            base.xC();
        }

        /// <summary>
        /// Adds one endpoint for a service provider. A provider already in serviceProviders
        /// (matched by uy) is looked up in the server by EntityID; otherwise a new provider record
        /// is added to both lists. The endpoint is added to the server's record at once and also
        /// recorded in ggk.
        /// </summary>
        public void r(
          int endpointType,
          int binding,
          string location,
          int priority,
          int endpointIndex,
          string entityId) {
            SBSAMLIdentityProvider.TElSAMLServiceProviderInfo info = null;
            SBXMLSAMLMetadata.TElSAMLEndpoint endpoint = null;
            int foundIndex = -1;
            int lastIndex = serviceProviders.get_Count() - 1;
            for (int index = 0; index <= lastIndex; ++index) {
                if (aT.EW(serviceProviders.f(index).uy(), entityId)) {
                    foundIndex = index;
                    break;
                }
            }

            if (foundIndex >= 0) {
                int lastProvider = server.ServiceProviderCount - 1;
                for (int index = 0; index <= lastProvider; ++index) {
                    if (aT.EW(server[index].EntityID, entityId)) {
                        info = server[index];
                        break;
                    }
                }

                // A provider known locally but missing from the server goes to aT.Ed with code
                // 30408716.
                if (info == null)
                    aT.Ed(30408716, "The entity registration could not be found in the provider");
            } else {
                JPz providerEntry = new JPz();
                serviceProviders.h(providerEntry);
                info = new SBSAMLIdentityProvider.TElSAMLServiceProviderInfo();
                info.EntityID = entityId;
                providerEntry.q(info);
                server.AddServiceProvider(info);
            }

            endpoint = new SBXMLSAMLMetadata.TElSAMLEndpoint();
            endpoint.Location = location;
            endpoint.Binding = JPl.P(binding);
            endpoint._Index = endpointIndex;
            endpoint.IsDefault = false;
            endpoint.Priority = priority;
            // Types 1 to 3 follow the same mapping as in ApplyEndpoints. Any other type goes to
            // aT.Ed, and on failure the endpoint goes through aT.j before the exception is
            // rethrown.
            try {
                switch (endpointType) {
                    case 1:
                        info.AddAssertionConsumerService(endpoint);
                        break;
                    case 2:
                        info.AddSingleLogoutService(endpoint);
                        break;
                    case 3:
                        info.AddArtifactResolutionService(endpoint);
                        break;
                    default:
                        aT.Ed(30408716,
                            "SP endpoint of unsupported type encountered (" +
                            aT.qC(endpointType) + ")");
                        break;
                }
            } catch (Exception) {
                object disposed = endpoint;
                aT.j(ref disposed);
                endpoint = (SBXMLSAMLMetadata.TElSAMLEndpoint) disposed;
                throw;
            }

            // The endpoint is recorded in ggk with all of its parameters, the list ApplyEndpoints
            // reads on the next start or metadata export.
            JNJ endpointInfo = new JNJ();
            endpointInfo.e(endpoint);
            endpointInfo.w(endpointType);
            endpointInfo.G(binding);
            endpointInfo.R(location);
            endpointInfo.X(priority);
            endpointInfo.a(endpointIndex);
            endpointInfo.b(entityId);
            ggk.h(endpointInfo);
        }

        /// <summary>
        /// Registers a service provider by EntityID alone. The server's list and serviceProviders
        /// must have the same count, and an EntityID already in the server goes to aT.Ed with code
        /// 1048577.
        /// </summary>
        public void Y(string entityId, string metadataUrl) {
            if (serviceProviders.get_Count() != server.ServiceProviderCount)
                aT.Ed(1048579, "Internal error: inconsistent service state");
            int lastIndex = server.ServiceProviderCount - 1;
            for (int index = 0; index <= lastIndex; ++index) {
                if (aT.EW(entityId, server[index].EntityID))
                    aT.Ed(1048577,
                        "A service provider with this EntityID is already registered");
            }

            SBSAMLIdentityProvider.TElSAMLServiceProviderInfo providerInfo =
                new SBSAMLIdentityProvider.TElSAMLServiceProviderInfo();
            // The record is added to the server before serviceProviders. If anything in the block
            // throws, the record goes through aT.j and the exception does not reach the caller.
            try {
                providerInfo.EntityID = entityId;
                server.AddServiceProvider(providerInfo);
                JPz providerEntry = new JPz();
                providerEntry.q(providerInfo);
                serviceProviders.h(providerEntry);
            } catch (Exception) {
                object disposed = providerInfo;
                aT.j(ref disposed);
                providerInfo = (SBSAMLIdentityProvider.TElSAMLServiceProviderInfo) disposed;
            }
        }

        /// <summary>
        /// Removes a service provider from the server's list by index; serviceProviders is not
        /// touched here.
        /// </summary>
        public void bG(int index) {
            server.RemoveServiceProvider(index);
        }

        /// <summary>
        /// Returns one of the five organization or contact strings by name. Any other name returns
        /// an empty string.
        /// </summary>
        public string bK(string name) {
            if (SBStrUtils.__Global.StringEquals(name, "ContactPerson", true))
                return contactPerson;
            if (SBStrUtils.__Global.StringEquals(name, "OrganizationName", true))
                return organizationName;
            if (SBStrUtils.__Global.StringEquals(name, "OrganizationDisplayName", true))
                return organizationDisplayName;
            return SBStrUtils.__Global.StringEquals(name, "OrganizationURL", true) ? organizationUrl :
                       (SBStrUtils.__Global.StringEquals(name, "OrganizationLang", true) ? organizationLang : "");
        }

        /// <summary>
        /// Sets one of the same five strings by name. Any other name is ignored, and the new values
        /// are used the next time metadata is prepared.
        /// </summary>
        public void G(string name, string value) {
            if (SBStrUtils.__Global.StringEquals(name, "ContactPerson", true))
                contactPerson = value;
            else if (SBStrUtils.__Global.StringEquals(name, "OrganizationName", true))
                organizationName = value;
            else if (SBStrUtils.__Global.StringEquals(name, "OrganizationDisplayName", true))
                organizationDisplayName = value;
            else if (SBStrUtils.__Global.StringEquals(name, "OrganizationURL", true))
                organizationUrl = value;
            else if (SBStrUtils.__Global.StringEquals(name, "OrganizationLang", true))
                organizationLang = value;
        }

        /// <summary>
        /// Reads one property of a stored IdP session by name, formatted through the converter from
        /// xT. Unknown names give an empty string, and a session that is not an IdP session goes to
        /// aT.Ed with code 30408719.
        /// </summary>
        public string o(string sessionId, string name) {
            byte[] buffer = (byte[]) null;
            SBXMLSAMLCommon.TElSAMLSession session = server.FindSession(sessionId);
            string result = null;
            try {
                if ((object) session is SBSAMLIdentityProvider.TElSAMLIDPSession) {
                    SBSAMLIdentityProvider.TElSAMLIDPSession idpSession =
                        (object) session as SBSAMLIdentityProvider.TElSAMLIDPSession;
                    if (SBStrUtils.__Global.StringEquals(name, "LoggedIn", true))
                        result = xT().xA(idpSession.LoggedIn);
                    else if (SBStrUtils.__Global.StringEquals(name, "Stage", true))
                        result = xT().xA(SBSAMLIdentityProvider.__Global.IdPSessionStageEnumToStr(idpSession.Stage));
                    else if (SBStrUtils.__Global.StringEquals(name, "Login", true))
                        result = xT().xA(idpSession.Login);
                    else if (SBStrUtils.__Global.StringEquals(name, "Certificate", true)) {
                        // The certificate is saved twice: the first call with a null buffer gives
                        // the size, aT.El makes a buffer of that size, and the second call fills
                        // it before aT.W turns it into text.
                        if (idpSession.Certificate != null) {
                            int size = 0;
                            idpSession.Certificate.SaveToBuffer(ref buffer, ref size);
                            buffer = aT.El(buffer, size);
                            idpSession.Certificate.SaveToBuffer(ref buffer, ref size);
                            result = xT().xA(aT.W(buffer, 0, size));
                        } else
                            result = "";
                    } else if (SBStrUtils.__Global.StringEquals(name, "NameID", true))
                        result = idpSession.NameID == null ? "" : (!((object) idpSession.NameID is SBXMLSAMLCore.TElSAMLNameIDElement) ? "" : xT().xA(((object) idpSession.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).Value));
                    else if (SBStrUtils.__Global.StringEquals(name, "NameIDFormat", true))
                        result = idpSession.NameID == null ? "" : (!((object) idpSession.NameID is SBXMLSAMLCore.TElSAMLNameIDElement) ? "" : xT().xA(((object) idpSession.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).Format));
                    else if (SBStrUtils.__Global.StringEquals(name, "FormattedNameID", true))
                        result = idpSession.NameID == null ? "" : (!((object) idpSession.NameID is SBXMLSAMLCore.TElSAMLNameIDElement) ? "" : xT().xA(JrN.b(((object) idpSession.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).Value, "", ((object) idpSession.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).Format, ((object) idpSession.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).NameQualifier, ((object) idpSession.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).SPNameQualifier, ((object) idpSession.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).SPProvidedID)));
                    else if (SBStrUtils.__Global.StringEquals(name, "LoginAttempts", true))
                        result = xT().xA((long) idpSession.LoginAttempts);
                    else if (SBStrUtils.__Global.StringEquals(name, "Binding", true))
                        result = xT().xA(JPl.L(idpSession.Binding));
                    else if (SBStrUtils.__Global.StringEquals(name, "ResponseLocation", true))
                        result = xT().xA(idpSession.ResponseLocation);
                    else if (SBStrUtils.__Global.StringEquals(name, "AuthnContextClassRef", true))
                        result = xT().xA(idpSession.AuthnContextClassRef);
                    else if (SBStrUtils.__Global.StringEquals(name, "NameIDPolicyFormat", true))
                        result = xT().xA(idpSession.NameIDPolicyFormat);
                    else if (SBStrUtils.__Global.StringEquals(name, "NameIDPolicyIdentifier", true))
                        result = xT().xA(idpSession.NameIDPolicyIdentifier);
                    else if (SBStrUtils.__Global.StringEquals(name, "SessionIndex", true))
                        result = xT().xA(idpSession.SessionIndex);
                    else if (SBStrUtils.__Global.StringEquals(name, "IdPSSO", true))
                        result = xT().xA(idpSession.IdPSSO);
                    else if (SBStrUtils.__Global.StringEquals(name, "AuthnRequestID", true))
                        result = xT().xA(idpSession.AuthnRequestID);
                    else if (SBStrUtils.__Global.StringEquals(name, "LogoutRequestID", true))
                        result = xT().xA(idpSession.LogoutRequestID);
                    else if (SBStrUtils.__Global.StringEquals(name, "CustomAuthFlow", true))
                        result = xT().xA(idpSession.CustomAuthFlow);
                    else if (SBStrUtils.__Global.StringEquals(name, "URL", true))
                        result = xT().xA(idpSession.URL);
                    else if (SBStrUtils.__Global.StringEquals(name, "Session", true))
                        result = xT().xA(idpSession.Session);
                    else if (SBStrUtils.__Global.StringEquals(name, "RelayState", true))
                        result = xT().xA(idpSession.RelayState);
                    else if (SBStrUtils.__Global.StringEquals(name, "Expires", true))
                        result = xT().xA(aT.U(idpSession.Expires));
                    else if (SBStrUtils.__Global.StringEquals(name, "UserData", true))
                        result = xT().xA(idpSession.UserData);
                    else if (SBStrUtils.__Global.StringEquals(name, "SP", true))
                        result = idpSession.LastSP == null ? "" : xT().xA(idpSession.LastSP.EntityID);
                    else
                        result = "";
                } else
                    aT.Ed(30408719, "Session not found (" + sessionId + ")");
            } finally {
                // A session returned by FindSession is passed to ReleaseSession in every case,
                // including when reading fails or the session has the wrong type.
                if (session != null)
                    server.ReleaseSession(session);
            }

            return result;
        }

        /// <summary>
        /// Writes one property of a stored IdP session by name. Names that are read-only here, such
        /// as LoggedIn, Stage, Expires or SP, change nothing. The session goes to ReleaseSession in
        /// finally, as in o.
        /// </summary>
        public void Er(string sessionId, string name, string value) {
            SBXMLSAMLCommon.TElSAMLSession session = server.FindSession(sessionId);
            try {
                if ((object) session is SBSAMLIdentityProvider.TElSAMLIDPSession) {
                    bool changed = true;
                    SBSAMLIdentityProvider.TElSAMLIDPSession idpSession =
                        (object) session as SBSAMLIdentityProvider.TElSAMLIDPSession;
                    if (SBStrUtils.__Global.StringEquals(name, "Login", true))
                        idpSession.Login = xT().L(value);
                    else if (SBStrUtils.__Global.StringEquals(name, "Certificate", true)) {
                        // The text goes through aT.qs and is loaded with LoadFromBufferAuto. A
                        // nonzero error goes to aT.Ed with code 30408708, and on any exception the
                        // new certificate goes through aT.j and the exception is rethrown.
                        byte[] certificateData = aT.qs(xT().L(value));
                        SBX509.TElX509Certificate certificate = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase) null);
                        try {
                            int errorCode = certificate.LoadFromBufferAuto(certificateData, 0, certificateData != null ? certificateData.Length : 0, "");
                            if (errorCode == 0)
                                idpSession.Certificate = certificate;
                            else
                                aT.Ed(30408708, "Failed to load certificate, error " + aT.qC(errorCode));
                        } catch (Exception) {
                            object disposed = certificate;
                            aT.j(ref disposed);
                            certificate = (SBX509.TElX509Certificate) disposed;
                            throw;
                        }
                    } else if (SBStrUtils.__Global.StringEquals(name, "NameID", true)) {
                        // Only the text of an existing NameID is replaced; a session without a
                        // NameID is left unchanged.
                        if (idpSession.NameID != null)
                            idpSession.NameID.TextValue = xT().L(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "LoginAttempts", true))
                        idpSession.LoginAttempts = xT().K(value);
                    else if (SBStrUtils.__Global.StringEquals(name, "ResponseLocation", true))
                        idpSession.ResponseLocation = xT().L(value);
                    else if (SBStrUtils.__Global.StringEquals(name, "AuthnContextClassRef", true))
                        idpSession.AuthnContextClassRef = xT().L(value);
                    else if (SBStrUtils.__Global.StringEquals(name, "NameIDPolicyFormat", true))
                        idpSession.NameIDPolicyFormat = xT().L(value);
                    else if (SBStrUtils.__Global.StringEquals(name, "NameIDPolicyIdentifier", true))
                        idpSession.NameIDPolicyIdentifier = xT().L(value);
                    else if (SBStrUtils.__Global.StringEquals(name, "SessionIndex", true))
                        idpSession.SessionIndex = xT().L(value);
                    else if (SBStrUtils.__Global.StringEquals(name, "IdPSSO", true))
                        idpSession.IdPSSO = xT().q(value);
                    else if (SBStrUtils.__Global.StringEquals(name, "AuthnRequestID", true))
                        idpSession.AuthnRequestID = xT().L(value);
                    else if (SBStrUtils.__Global.StringEquals(name, "LogoutRequestID", true))
                        idpSession.LogoutRequestID = xT().L(value);
                    else if (SBStrUtils.__Global.StringEquals(name, "CustomAuthFlow", true))
                        idpSession.CustomAuthFlow = xT().q(value);
                    else if (SBStrUtils.__Global.StringEquals(name, "URL", true))
                        idpSession.URL = xT().L(value);
                    else if (SBStrUtils.__Global.StringEquals(name, "Session", true))
                        idpSession.Session = xT().L(value);
                    else if (SBStrUtils.__Global.StringEquals(name, "RelayState", true))
                        idpSession.RelayState = xT().L(value);
                    else if (SBStrUtils.__Global.StringEquals(name, "UserData", true))
                        idpSession.UserData = xT().L(value);
                    else
                        changed = false;
                    // A changed session is serialized and sent to the sink as a state save with
                    // connection id -1, so persisted state keeps up with changes made outside a
                    // request.
                    if (changed && events != null) {
                        string state = idpSession.Save();
                        events.FireSessionStateSave(-1L, sessionId, state);
                    }
                } else
                    aT.Ed(30408719, "Session not found (" + sessionId + ")");
            } finally {
                if (session != null)
                    server.ReleaseSession(session);
            }
        }

        /// <summary>
        /// Passes a raw request for the given connection straight to the server and returns its
        /// response bytes.
        /// </summary>
        public byte[] X(long connectionId, byte[] request) {
            return server.ProcessGenericRequest(connectionId, request);
        }

        /// <summary>
        /// Loads metadata text as UTF-8. With ownMetadata it becomes the IdP's own configuration;
        /// otherwise it registers one service provider.
        /// </summary>
        public void a(string metadata, bool ownMetadata) {
            JrU self = this;
            byte[] data = SBStrUtils.__Global.StrToUTF8(metadata);
            MemoryStream memoryStream = new MemoryStream();
            object disposed;
            try {
                memoryStream.Write(data, 0, data != null ? data.Length : 0);
                memoryStream.Position = 0L;
                if (ownMetadata) {
                    // Loading IdP metadata may replace server settings, so the shared session
                    // manager is assigned again and LoadEndpointsFromServer copies the loaded
                    // endpoints and certificates back into this component.
                    server.LoadIdPMetadata((Stream) memoryStream);
                    server.SessionManager = sessionManager;
                    self.LoadEndpointsFromServer();
                } else {
                    SBSAMLIdentityProvider.TElSAMLServiceProviderInfo info = new SBSAMLIdentityProvider.TElSAMLServiceProviderInfo();
                    try {
                        // The provider is added to the server and to serviceProviders only after
                        // its metadata loads. On failure the record goes through aT.j and the
                        // error does not reach the caller.
                        info.LoadMetadata((Stream) memoryStream);
                        server.AddServiceProvider(info);
                        JPz providerEntry = new JPz();
                        providerEntry.q(info);
                        serviceProviders.h(providerEntry);
                    } catch (Exception) {
                        disposed = info;
                        aT.j(ref disposed);
                        info = (SBSAMLIdentityProvider.TElSAMLServiceProviderInfo) disposed;
                    }
                }
            } finally {
                disposed = memoryStream;
                aT.j(ref disposed);
                memoryStream = (MemoryStream) disposed;
            }
        }

        /// <summary>
        /// Exports metadata as text. An inactive server first gets the current certificates and,
        /// for own metadata, the current endpoints; a running server already got both in sd.
        /// </summary>
        public string z(bool ownMetadata, int format) {
            JrU self = this;
            byte[] buffer = (byte[]) null;
            if (!self.a()) {
                self.ApplyCertificates();
                if (ownMetadata)
                    self.ApplyEndpoints();
            }

            MemoryStream memoryStream = new MemoryStream();
            try {
                // Only own metadata is written here. With ownMetadata false, aT.j() is called and
                // nothing goes into the stream, so the text comes from an empty stream.
                if (ownMetadata)
                    server.SaveMetadata((Stream) memoryStream);
                else
                    aT.j();
                memoryStream.Position = 0L;
                // The whole stream is read back from position 0 into a buffer of its length and
                // decoded as UTF-8.
                buffer = aT.El(buffer, (int) memoryStream.Length);
                memoryStream.Read(buffer, 0, buffer != null ? buffer.Length : 0);
                return SBStrUtils.__Global.UTF8ToStr(buffer);
            } finally {
                object disposed = memoryStream;
                aT.j(ref disposed);
                memoryStream = (MemoryStream) disposed;
            }
        }

        /// <summary>
        /// Starts the server after configuring it. The checks come first, then TLS and socket
        /// settings, certificate storages, certificates, endpoints and client authentication, then
        /// the hook call, and only then activation.
        /// </summary>
        public void sd() {
            JrU self = this;
            string basePath = fileSystem.BasePath;
            if ((basePath != null ? basePath.Length : 0) == 0 && !offlineMode)
                aT.Ed(30408707, "Base directory not set");
            if (server.Active)
                aT.Ed(1048579, "The server is already in active state");
            tlsSettings.f(server);
            server.UseIPv6 = socketSettings.uk();
            server.SocketSettings.DualStack = dualStack;
            // Storages are filled and assigned only for non-empty lists, so an empty list leaves
            // the server's earlier storage in place.
            if (serverCertificateList != null && serverCertificateList.M() > 0) {
                JfM.f(serverCertificateList, (SBCustomCertStorage.TElCustomCertStorage) serverCertStorage, true);
                server.CertStorage = (SBCustomCertStorage.TElCustomCertStorage) serverCertStorage;
            }

            if (signingCertificateList != null && signingCertificateList.M() > 0) {
                JfM.f(signingCertificateList, (SBCustomCertStorage.TElCustomCertStorage) signingCertStorage, true);
                server.SigningCertStorage = (SBCustomCertStorage.TElCustomCertStorage) signingCertStorage;
            }

            self.ApplyCertificates();
            self.ApplyEndpoints();
            if (clientAuthMode == 0)
                server.ClientAuthentication = false;
            else {
                server.ClientAuthentication = true;
                if (clientAuthMode == 1)
                    server.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequestCert;
                else
                    server.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequireCert;
            }

            // The running server object is passed to the hook under the
            // "SAMLIdPServer.BeforeStartServer.SAMLIdPServer" name before activation, so the hook
            // can still change it.
            self.U(0, "SAMLIdPServer.BeforeStartServer.SAMLIdPServer", (object) server);
            // In offline mode the server is fully configured but never set active; requests then
            // go through methods such as X, h, s and z.
            if (offlineMode)
                return;
            try {
                server.Active = true;
            } catch (Exception ex) {
                // An exception from activation goes to zq.Ep together with the message "Failed to
                // start the server".
                zq.Ep(ex, "Failed to start the server");
            }
        }

        /// <summary>
        /// Stops the server if it is running. The certificate storages filled by sd are cleared in
        /// finally, even when deactivation throws.
        /// </summary>
        public void se() {
            try {
                if (server.Active) {
                    try {
                        server.Active = false;
                    } catch (Exception ex) {
                        zq.Ep(ex, "Failed to stop the server");
                    }
                }
            } finally {
                serverCertStorage.Clear();
                signingCertStorage.Clear();
            }
        }

        /// <summary>
        /// Collects address, port, TLS details and client certificates for one connection into
        /// clientInfo and clientCertificates. An inactive server goes to aT.Ed through sN first.
        /// </summary>
        public void bw(long connectionId) {
            JrU self = this;
            self.sN();
            SBSSLServer.TElSimpleSSLServerConnectionInfo connectionInfo =
                new SBSSLServer.TElSimpleSSLServerConnectionInfo();
            SBCustomCertStorage.TElMemoryCertStorage certStorage =
                new SBCustomCertStorage.TElMemoryCertStorage();
            object disposed;
            try {
                server.GetConnectionInfo((int) connectionId, connectionInfo, certStorage);
                if (clientInfo != null) {
                    disposed = clientInfo;
                    aT.j(ref disposed);
                    clientInfo = (JUH) disposed;
                }

                // Each call replaces clientInfo and clears clientCertificates, so both describe
                // only the last connection asked about.
                clientInfo = new JUH(connectionId, connectionInfo.Address,
                                     connectionInfo.Port);
                clientInfo.kN(connectionInfo.ConnectionInfo);
                clientCertificates.Clear();
                int lastIndex = certStorage.Count - 1;
                for (int index = 0; index <= lastIndex; ++index) {
                    SBX509.TElX509Certificate certificate = certStorage[index];
                    // Each certificate is saved with SaveToBuffer using an empty password and
                    // format 1 and stored as a new JJP entry.
                    byte[] certificateData = certificate.SaveToBuffer("", 1);
                    JJP certificateEntry = new JJP(certificateData, 0,
                                                   certificateData != null ? certificateData.Length : 0);
                    clientCertificates.h(certificateEntry);
                }
            } finally {
                // The temporary storage and connection info go through aT.j whether or not the
                // lookup succeeded.
                disposed = certStorage;
                aT.j(ref disposed);
                certStorage = (SBCustomCertStorage.TElMemoryCertStorage) disposed;
                disposed = connectionInfo;
                aT.j(ref disposed);
                connectionInfo = (SBSSLServer.TElSimpleSSLServerConnectionInfo) disposed;
            }
        }

        /// <summary>
        /// Lists connected clients with one entry per line, each followed by CRLF. No clients gives
        /// an empty string.
        /// </summary>
        public string sy() {
            string clients = "";
            SBStringList.TElStringList clientList = new SBStringList.TElStringList();
            try {
                server.ListClients(clientList);
                int lastIndex = clientList.Count - 1;
                for (int index = 0; index <= lastIndex; ++index)
                    clients = clients + clientList[index] + "\r\n";
            } finally {
                object disposed = clientList;
                aT.j(ref disposed);
                clientList = (SBStringList.TElStringList) disposed;
            }

            return clients;
        }

        /// <summary>
        /// Closes one client connection. An exception goes to zq.Ep, and the result is then false.
        /// </summary>
        public bool JU(long connectionId, bool forced) {
            JrU self = this;
            self.sN();
            bool closed;
            try {
                closed = server.CloseClient((int) connectionId, forced);
            } catch (Exception ex) {
                closed = false;
                zq.Ep(ex, "Disconnect failed");
            }

            return closed;
        }

        /// <summary>
        /// These seven overloads return 6 without touching the server or the sink.
        /// </summary>
        public int j(long connectionId, string url, int binding, string data) => 6;

        public int b(long connectionId, string url, int binding, string data) => 6;

        public int W(long connectionId, string url, int binding, string data, string extra) => 6;

        public int Q(long connectionId, string url, int binding, string data, string extra) => 6;

        public int I(long connectionId, string url, string data, string requestId) => 6;

        public int P(long connectionId, string url, string data, string requestId) => 6;

        public int X(long connectionId, string url, string data, string requestId) => 6;

        /// <summary>
        /// Processes a sign-out request for a connection. The server may change the destination
        /// URL, and it fills the response and the needAuthn flag. Y converts the processing result
        /// to the integer that is both returned and reported through FireProcessingCompleted with
        /// the UTF-8 text of the response.
        /// </summary>
        public int h(long connectionId, string url, string data, string requestId) {
            JrU self = this;
            byte[] response = (byte[]) null;
            string destinationUrl = url;
            bool needAuthn = false;
            SBXMLSAMLCommon.TSBSAMLRequestProcessingResult requestProcessingResult =
                server.ProcessSignOutRequest(connectionId, ref destinationUrl,
                                             SBStrUtils.__Global.StrToUTF8(data),
                                             ref response, ref needAuthn);
            int result = self.Y(requestProcessingResult);
            self.s(connectionId, destinationUrl, requestId, result,
                   SBStrUtils.__Global.UTF8ToStr(response), needAuthn);
            return result;
        }

        /// <summary>
        /// Same flow as h for a sign-on request.
        /// </summary>
        public int s(long connectionId, string url, string data, string requestId) {
            JrU self = this;
            byte[] response = (byte[]) null;
            string destinationUrl = url;
            bool needAuthn = false;
            SBXMLSAMLCommon.TSBSAMLRequestProcessingResult requestProcessingResult =
                server.ProcessSignOnRequest(connectionId, ref destinationUrl,
                                            SBStrUtils.__Global.StrToUTF8(data),
                                            ref response, ref needAuthn);
            int result = self.Y(requestProcessingResult);
            self.s(connectionId, destinationUrl, requestId, result,
                   SBStrUtils.__Global.UTF8ToStr(response), needAuthn);
            return result;
        }

        /// <summary>
        /// Same flow as h for a posted login form.
        /// </summary>
        public int z(long connectionId, string url, string data, string requestId) {
            JrU self = this;
            byte[] response = (byte[]) null;
            string destinationUrl = url;
            bool needAuthn = false;
            SBXMLSAMLCommon.TSBSAMLRequestProcessingResult requestProcessingResult =
                server.ProcessLoginForm(connectionId, ref destinationUrl,
                                        SBStrUtils.__Global.StrToUTF8(data),
                                        ref response, ref needAuthn);
            int result = self.Y(requestProcessingResult);
            self.s(connectionId, destinationUrl, requestId, result,
                   SBStrUtils.__Global.UTF8ToStr(response), needAuthn);
            return result;
        }

        /// <summary>
        /// Reads a header of the connection's current HTTP request. Custom headers are searched
        /// first; if none matches, well-known names are mapped to request properties, and anything
        /// else falls back to GetHeaderByName. A connection without a current request gives an
        /// empty string.
        /// </summary>
        public string JJ(long connectionId, string headerName) {
            if (!server.Active && !offlineMode)
                aT.Ed(1048579, "The server is not active");
            string result = "";
            try {
                SBTCPServer.TElTCPServerClientThread clientThread = server.GetClientThreadByID((int) connectionId);
                if ((object) clientThread is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread && ((object) clientThread as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentRequest != null) {
                    SBHTTPSServer.TElHTTPServerRequestParams currentRequest = ((object) clientThread as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentRequest;
                    SBStringList.TElStringList customHeaders = currentRequest.CustomHeaders;
                    bool found = false;
                    int lastIndex = customHeaders.Count - 1;
                    for (int index = 0; index <= lastIndex; ++index) {
                        // An entry matches when aT.EZ of it and headerName + ": " equals aT.f().
                        // The value is taken with aT.xJ starting after that prefix, offset by
                        // aT.f().
                        if (aT.EZ(customHeaders[index], headerName + ": ") == aT.f()) {
                            string prefix = headerName + ": ";
                            result = aT.xJ(customHeaders[index], (prefix != null ? prefix.Length : 0) + aT.f());
                            found = true;
                            break;
                        }
                    }

                    if (!found) {
                        // The fallback compares the name after aT.qh. An empty name returns the
                        // raw header block, and the date headers are returned as text through
                        // DateTimeToUTCTime.
                        string name = aT.qh(headerName);
                        if (SBStrUtils.__Global.StringIsEmpty(headerName))
                            result = currentRequest.RawHeaders;
                        else if (SBStrUtils.__Global.StringEquals(name, "content-length"))
                            result = aT.qj(currentRequest.ContentLength);
                        else if (SBStrUtils.__Global.StringEquals(name, "content-range-start"))
                            result = aT.qj(currentRequest.ContentRangeStart);
                        else if (SBStrUtils.__Global.StringEquals(name, "content-range-end"))
                            result = aT.qj(currentRequest.ContentRangeEnd);
                        else if (SBStrUtils.__Global.StringEquals(name, "content-range-fullsize"))
                            result = aT.qj(currentRequest.ContentRangeFullSize);
                        else if (SBStrUtils.__Global.StringEquals(name, "content-type"))
                            result = currentRequest.ContentType;
                        else if (SBStrUtils.__Global.StringEquals(name, "custom"))
                            result = currentRequest.CustomHeaders.Text;
                        else if (SBStrUtils.__Global.StringEquals(name, "cookies") || SBStrUtils.__Global.StringEquals(name, "cookie"))
                            result = currentRequest.Cookies.Text;
                        else if (SBStrUtils.__Global.StringEquals(name, "date"))
                            result = SBDateUtils.__Global.DateTimeToUTCTime(currentRequest.Date, true);
                        else if (SBStrUtils.__Global.StringEquals(name, "accept"))
                            result = currentRequest.Accept;
                        else if (SBStrUtils.__Global.StringEquals(name, "accept-charset"))
                            result = currentRequest.AcceptCharset;
                        else if (SBStrUtils.__Global.StringEquals(name, "accept-language"))
                            result = currentRequest.AcceptLanguage;
                        else if (SBStrUtils.__Global.StringEquals(name, "authorization"))
                            result = currentRequest.Authorization;
                        else if (SBStrUtils.__Global.StringEquals(name, "connection"))
                            result = currentRequest.Connection;
                        else if (SBStrUtils.__Global.StringEquals(name, "if-match"))
                            result = currentRequest.IfMatch;
                        else if (SBStrUtils.__Global.StringEquals(name, "if-modified-since"))
                            result = SBDateUtils.__Global.DateTimeToUTCTime(currentRequest.IfModifiedSince, true);
                        else if (SBStrUtils.__Global.StringEquals(name, "if-none-match"))
                            result = currentRequest.IfNoneMatch;
                        else if (SBStrUtils.__Global.StringEquals(name, "if-unmodified-since"))
                            result = SBDateUtils.__Global.DateTimeToUTCTime(currentRequest.IfUnmodifiedSince, true);
                        else if (SBStrUtils.__Global.StringEquals(name, "from"))
                            result = currentRequest.From;
                        else if (SBStrUtils.__Global.StringEquals(name, "referer"))
                            result = currentRequest.Referer;
                        else if (SBStrUtils.__Global.StringEquals(name, "user-agent"))
                            result = currentRequest.UserAgent;
                        else if (SBStrUtils.__Global.StringEquals(name, "host"))
                            result = currentRequest.Host;
                        else
                            result = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(currentRequest.CustomHeaders, headerName);
                    }
                }
            } catch (Exception ex) {
                // Any exception, such as from a connection id with no client thread, goes to zq.Ep
                // together with its message.
                zq.Ep(ex, "Failed to read the response data");
            }
            return result;
        }

        /// <summary>
        /// Reads a header already set on the connection's current response, matching custom headers
        /// in the same way as JJ, with no fallbacks.
        /// </summary>
        public string Jf(long connectionId, string headerName) {
            if (!server.Active && !offlineMode)
                aT.Ed(1048579, "The server is not active");
            string result = "";
            try {
                SBTCPServer.TElTCPServerClientThread clientThread = server.GetClientThreadByID((int) connectionId);
                if ((object) clientThread is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread && ((object) clientThread as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentResponse != null) {
                    SBStringList.TElStringList customHeaders = ((object) clientThread as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentResponse.CustomHeaders;
                    int lastIndex = customHeaders.Count - 1;
                    for (int index = 0; index <= lastIndex; ++index) {
                        if (aT.EZ(customHeaders[index], headerName + ": ") == aT.f()) {
                            string prefix = headerName + ": ";
                            result = aT.xJ(customHeaders[index], (prefix != null ? prefix.Length : 0) + aT.f());
                            break;
                        }
                    }
                }
            } catch (Exception ex) {
                zq.Ep(ex, "Failed to read the response data");
            }
            return result;
        }

        /// <summary>
        /// Replaces the first custom response header that matches the name in the same way as JJ,
        /// or appends "Name: value" when none does.
        /// </summary>
        public void EO(long connectionId, string headerName, string value) {
            if (!server.Active && !offlineMode)
                aT.Ed(1048579, "The server is not active");
            try {
                SBTCPServer.TElTCPServerClientThread clientThread = server.GetClientThreadByID((int) connectionId);
                if ((object) clientThread is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread && ((object) clientThread as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentResponse != null) {
                    SBStringList.TElStringList customHeaders = ((object) clientThread as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentResponse.CustomHeaders;
                    bool found = false;
                    int lastIndex = customHeaders.Count - 1;
                    for (int index = 0; index <= lastIndex; ++index) {
                        if (aT.EZ(customHeaders[index], headerName + ": ") == aT.f()) {
                            customHeaders[index] = headerName + ": " + value;
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                        customHeaders.Add(headerName + ": " + value);
                }
            } catch (Exception ex) {
                zq.Ep(ex, "Failed to write the response data");
            }
        }

        public byte[] Jd(long connectionId, string key) => resourceBuffers.e(connectionId, "");

        /// <summary>
        /// Writes the same store that OnResourceRead reads after FireResourceRead, so a sink
        /// answering that event can put the data here under the connection id and the key it was
        /// given.
        /// </summary>
        public void EA(long connectionId, string key, byte[] data) => resourceBuffers.U(connectionId, key, data);

        /// <summary>
        /// Reads the store OnResourceWrite fills just before FireResourceWrite, so the sink can
        /// fetch the body for the connection and key it was given.
        /// </summary>
        public byte[] Je(long connectionId, string key) => resourceBuffers.e(connectionId, key);

        [System.Runtime.CompilerServices.SpecialName]
        public JJN sW() {
            JrU self = this;
            return self.h();
        }

        /// <summary>
        /// Every instance shares the single Hb converter created in Hb's static constructor.
        /// </summary>
        public override aN.sd xT() => JrU.Hb.Instance;

        /// <summary>
        /// Factory and type information for JrU: p builds a new JrU for an owner and context, and
        /// xH reports the JrU type.
        /// </summary>
        public class Hb : JPX.VP {
            internal static readonly JrU.Hb Instance;

            public Hb() {
            }

            public override System.Type xH() => typeof(JrU);

            /// <summary>
            /// The shared instance is created once, when the Hb type is first used, before xT can
            /// return it.
            /// </summary>
            static Hb() {
                JrU.Hb.Instance = new JrU.Hb();
            }

            public override object p(object owner, object context) => (object) new JrU(owner, context);

            public override void xd() => base.xd();

            public override void xS() => base.xS();
        }
    }
}
