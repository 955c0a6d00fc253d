using System;

namespace Core
{
    /// <summary>
    /// Members used below but not declared here, such as IdpServices, SpServices, Artifacts,
    /// LocalEntity, ListDelimiterValue, SpChanged, Certificates, TrustedStore, FSharedResource and
    /// the GetConfig/SetConfig fallbacks, come from the SamlServiceSettings base chain, since the
    /// class is not partial.
    /// </summary>
    public class SamlSpServerHost : SamlServiceSettings
    {
        /// <summary>
        /// Receives every outgoing notification. It is set only in the constructor, and only when
        /// the owner implements ISamlSessionEvents. While it is null, nearly every handler returns
        /// without touching its ref arguments, so the library's own defaults stand. The resource
        /// callbacks then also skip the disk adapter and leave the handle or count as the library
        /// passed it.
        /// </summary>
        protected internal ISamlSessionEvents EventSink;
        /// <summary>
        /// Serves non-custom resource bodies from disk. Its BasePath is the base directory exposed
        /// through DiskBasePath. StartServer checks that path and lists it to build a default
        /// protected-resource list when none is configured.
        /// </summary>
        protected internal SBDiskFSAdapter.TElDiskFileSystemAdapter FDiskAdapter;
        /// <summary>
        /// Holds byte arrays keyed by connection id plus name. For custom responses it is the
        /// hand-off area between the library callbacks and the sink: data is stored just before or
        /// during a sink event and removed in a finally block right after. SaveSessionState,
        /// LoadSessionState and GetSessionState give the sink direct access to the same store.
        /// </summary>
        protected internal ArrayCache SessionDataStore;
        /// <summary>
        /// Exposed publicly as the base-directory flag. When it is true, StartServer skips the
        /// missing-base-path check and prepares everything without activating FServer, and the
        /// header accessors accept the flag in place of an active server.
        /// </summary>
        protected internal bool IsInitialized;
        /// <summary>
        /// The library server. Every ResetServer creates it anew and re-attaches all event
        /// handlers. Most getters and setters forward straight to it, so they fail on a null
        /// reference if called before the constructor's ResetServer has run.
        /// </summary>
        protected internal SBSAMLServiceProvider.TElSimpleSAMLSPServer FServer;
        /// <summary>
        /// The constructor creates this as a TElMemorySessionManager, and the
        /// SessionStickAroundTime and IgnoreSessionRefCountsWhenDisposing options cast it back to
        /// that type. It outlives ResetServer, which only clears it, and is assigned to each new
        /// FServer.
        /// </summary>
        protected internal SBXMLSAMLCommon.TElCustomSessionManager FSessionMgr;
        /// <summary>
        /// Like the session manager, it is created once, cleared on each reset and handed to every
        /// new FServer instance, so replay data does not carry over a reset.
        /// </summary>
        protected internal SBSAMLServiceProvider.TElSAMLCustomOneTimeUseCache FAssertionsOneTimeUseCache;
        /// <summary>
        /// The owned list of server certificates. SetServerCertStore copies callers' lists into it
        /// rather than keeping their reference, and StartServer copies it into
        /// FNativeServerCertificates.
        /// </summary>
        protected internal CertificateList2 LocalServerCerts;
        /// <summary>
        /// Either the same object as LocalServerCerts or null after a null assignment. It never
        /// refers to a caller's list.
        /// </summary>
        protected internal CertificateList2 ServerCertStore;
        /// <summary>
        /// Native storage filled from LocalServerCerts only at StartServer and handed to
        /// FServer.CertStorage. StopServer and ResetServer empty it.
        /// </summary>
        protected internal SBCustomCertStorage.TElMemoryCertStorage FNativeServerCertificates;
        /// <summary>
        /// The owned signing certificate list, filled by SetSigningCertStore and copied into
        /// FNativeSigningCertificates at StartServer.
        /// </summary>
        protected internal CertificateList2 SigningCertsLocal;
        /// <summary>
        /// Aliases SigningCertsLocal or is null. The signing handler attaches the native signing
        /// storage only while this store has entries.
        /// </summary>
        protected internal CertificateList2 SigningCertStore;
        /// <summary>
        /// Native signing storage given to FServer.SigningCertStorage at StartServer and to each
        /// signing handler. StopServer and ResetServer clear it.
        /// </summary>
        protected internal SBCustomCertStorage.TElMemoryCertStorage FNativeSigningCertificates;
        /// <summary>
        /// The owned holder object for the signing certificate. SetSigningCertificate copies into
        /// it, and the signing handler takes Handler.Certificate from it, so it always carries the
        /// signing certificate's data, never a separate server certificate.
        /// </summary>
        protected internal CertificateEntry ServerCertificate;
        /// <summary>
        /// Points at ServerCertificate while a signing certificate is set and is null otherwise.
        /// ApplyCertificates reads this reference, not the holder.
        /// </summary>
        protected internal CertificateEntry SigningCertificate;
        /// <summary>
        /// The owned holder for the encryption certificate. SetEncryptionCertificate copies into it
        /// and invalidates its native certificate on null.
        /// </summary>
        protected internal CertificateEntry EncryptionCertificate;
        /// <summary>
        /// Points at EncryptionCertificate when one is set, otherwise null. This is the value
        /// GetEncryptionCertificate returns and ApplyCertificates applies.
        /// </summary>
        protected internal CertificateEntry EncryptionCertificateRef;
        /// <summary>
        /// The owned holder for the metadata-signing certificate, filled and invalidated by
        /// SetMetaSigningCertificate.
        /// </summary>
        protected internal CertificateEntry MetaSigningCertificateHolder;
        /// <summary>
        /// Points at MetaSigningCertificateHolder or is null. Whether it is set also decides
        /// FServer.SignMetadata.
        /// </summary>
        protected internal CertificateEntry MetaSigningCertificate;
        /// <summary>
        /// The owned holder for the signing key. SetSigningKey copies into it and invalidates its
        /// native key on null.
        /// </summary>
        protected internal CryptoKey2 SigningKeyHolder;
        /// <summary>
        /// Points at SigningKeyHolder or is null. ApplyCertificates passes the native key to
        /// FServer only when it is public-key material.
        /// </summary>
        protected internal CryptoKey2 SigningKeyRef;
        /// <summary>
        /// Stored for the TempPath config option. ResetServer sets it back to an empty string.
        /// </summary>
        protected internal string TempPathValue;
        /// <summary>
        /// Socket settings. StartServer reads UseIPv6 from here. ResetServer resets the object in
        /// place, so references returned by OptionsProp stay valid.
        /// </summary>
        protected internal SocketSettingsStore ServerSettings;
        /// <summary>
        /// TLS profile applied to FServer at StartServer through ApplyForServer. It is returned as
        /// TlsSettingsData by ProfileProp.
        /// </summary>
        protected internal ServerConfigurator ServerProfileRef;
        protected internal ExternalCryptoSettings DetailsRef;
        /// <summary>
        /// Copied into FServer.SocketSettings.DualStack at StartServer, so changes made while the
        /// server runs take effect only on the next start.
        /// </summary>
        protected internal bool DualStackEnabled;
        /// <summary>
        /// Organization name written into prepared metadata. An organization element is produced
        /// only while it is non-empty. RebuildEndpoints overwrites it with the metadata source's
        /// value when that value is non-empty.
        /// </summary>
        protected internal string OrganizationName;
        /// <summary>
        /// Display name, added to metadata only inside an organization element, so it is ignored
        /// while OrganizationName is empty.
        /// </summary>
        protected internal string OrganizationDisplayName;
        /// <summary>
        /// Organization URL, added under the same condition as the display name.
        /// </summary>
        protected internal string OrganizationUrl;
        /// <summary>
        /// Language put on every organization name, display name and URL element created in
        /// metadata.
        /// </summary>
        protected internal string OrganizationLang;
        /// <summary>
        /// Semicolon-separated key=value pairs read when metadata is prepared. The keys type,
        /// company, email, telephone, givenname and surname fill the contact person, and any other
        /// key becomes an extension element.
        /// </summary>
        protected internal string ContactPersonSetting;
        /// <summary>
        /// Semicolon-separated key=value pairs read when metadata is prepared: name, desc, lang and
        /// repeatable attr entries of the form Name|NameFormat|FriendlyName.
        /// </summary>
        protected internal string AttributeConsumingSetting;
        /// <summary>
        /// IDPSSO config value. This class only stores and returns it, and ResetServer empties it,
        /// as it does the three fields below.
        /// </summary>
        protected internal string IdpSsoSetting;
        protected internal string IdpSlsSetting;
        protected internal string IdpArsSetting;
        protected internal string IdpAqsSetting;
        /// <summary>
        /// SAMLAction config value, stored and returned as text and emptied by ResetServer.
        /// </summary>
        protected internal string SamlActionSetting;
        /// <summary>
        /// Stored for the SAMLResourceProtected and SAMLResourceSpecial config options and reset to
        /// false by ResetServer.
        /// </summary>
        protected internal bool SamlResourceProtected;
        protected internal bool SamlResourceSpecial;
        /// <summary>
        /// One byte buffer behind two config options. SAMLBuffer reads and writes it through
        /// ValueUtilities' binary/string conversion, and SAMLString reads and writes it as UTF-8
        /// text, so writing one changes what the other returns.
        /// </summary>
        protected internal byte[] SamlBuffer;
        protected internal SBSharedResource.TElSharedResource FEventLock;
        /// <summary>
        /// Read at StartServer: 0 turns TLS client authentication off, 1 requests a client
        /// certificate, and any other value requires one.
        /// </summary>
        protected internal int ClientAuthLevel;
        /// <summary>
        /// Snapshot of one connection filled by LoadConnectionInfo. Each call disposes the previous
        /// object, as does ResetServer, so callers should not keep an old reference.
        /// </summary>
        protected internal ConnectionInfoCore CurrentConnection;
        /// <summary>
        /// Certificates of the connection loaded by LoadConnectionInfo. The list object is kept and
        /// only cleared between loads.
        /// </summary>
        protected internal CertificateList2 ConnectionCertificates;
        /// <summary>
        /// Entity data whose Changed event sets SpChanged. RebuildEndpoints takes the metadata URL
        /// from its entity id and the organization and contact values from it whenever they are
        /// non-empty.
        /// </summary>
        protected internal SamlEntityData MetadataSourceRef;

        /// <summary>
        /// Returns the host to its initial state. It clears caches and certificate storages,
        /// replaces FServer with a fresh instance wired to every handler below, drops the
        /// certificates and key, disposes the connection snapshot and resets the settings objects
        /// in place. The session manager and the one-time-use cache are cleared and reused, not
        /// recreated. The constructor depends on this method to create the first FServer.
        /// </summary>
        internal void ResetServer()
        {
            SamlSpServerHost self = this;
            // The caches are cleared before the old server is disposed. The same manager and cache
            // objects are attached to the new server further down, so they must not be disposed
            // here.
            SessionDataStore.ClearEntries();
            LocalServerCerts.Clear();
            FNativeServerCertificates.Clear();
            SigningCertsLocal.Clear();
            FNativeSigningCertificates.Clear();
            FSessionMgr.Clear();
            FAssertionsOneTimeUseCache.Clear();
            object disposable;
            // DisposeAndNull takes an object ref, so the field goes through a local and the result
            // is cast back. FServer is null until the next line creates its replacement.
            if (FServer != null)
            {
                disposable = FServer;
                ValueUtilities.DisposeAndNull(ref disposable);
                FServer = (SBSAMLServiceProvider.TElSimpleSAMLSPServer)disposable;
            }
            // A new server instance carries no subscriptions from the old one. Every event in the
            // block below must be attached here, or that event is silently dropped after a reset.
            FServer = new SBSAMLServiceProvider.TElSimpleSAMLSPServer();
            // The shared session manager and one-time-use cache must be attached before any
            // listening starts, or the new server would not see sessions and replay records held
            // by this host.
            FServer.SessionManager = FSessionMgr;
            FServer.AssertionsOneTimeUseCache = FAssertionsOneTimeUseCache;
            FServer.OnAccept += new SBTCPServer.TSBTCPServerAcceptEvent(tsbtcpServerAcceptEventCallback);
            FServer.OnConnect += new SBTCPServer.TSBTCPServerConnectEvent(tsbtcpServerConnectEventCallback);
            FServer.OnDisconnect += new SBTCPServer.TSBTCPServerDisconnectEvent(OnTcpDisconnect);
            FServer.OnResourceRequested += new SBXMLSAMLCommon.TSBSAMLResourceRequestedEvent(tsbsamlResourceRequestedEventCallback);
            FServer.OnResourceOpen += new SBXMLSAMLCommon.TSBSAMLResourceOpenEvent(tsbsamlResourceOpenEventCallback);
            FServer.OnResourceRead += new SBXMLSAMLCommon.TSBSAMLResourceReadEvent(OnResourceRead);
            FServer.OnResourceWrite += new SBXMLSAMLCommon.TSBSAMLResourceWriteEvent(OnResourceWrite);
            FServer.OnResourceClose += new SBXMLSAMLCommon.TSBSAMLResourceCloseEvent(OnResourceClose);
            FServer.OnSSLError += new SBUtils.TSBErrorEvent(OnSslError);
            // Session creation and destruction share one handler, which picks the sink event from
            // the session's stage rather than from which library event fired.
            FServer.OnSessionCreate += new SBXMLSAMLCommon.TSBSAMLSessionEvent(tsbsamlSessionEventCallback);
            FServer.OnSessionDestroy += new SBXMLSAMLCommon.TSBSAMLSessionEvent(tsbsamlSessionEventCallback);
            FServer.OnMetadataPrepared += new SBXMLSAMLCommon.TSBSAMLMetadataPreparedEvent(tsbsamlMetadataPreparedEventCallback);
            FServer.OnChangeSessionStage += new SBSAMLServiceProvider.TSBSAMLChangeSPSessionStageEvent(tsbsamlChangeSPSessionStageEventCallback);
            FServer.OnResponderError += new SBXMLSAMLCommon.TSBSAMLResponderErrorEvent(tsbsamlResponderErrorEventCallback);
            FServer.OnLogout += new SBXMLSAMLCommon.TSBSAMLLogoutEvent(tsbsamlLogoutEventCallback);
            FServer.OnRequestPrepared += new SBXMLSAMLCommon.TSBSAMLRequestPreparedEvent(tsbsamlRequestPreparedEventCallback);
            FServer.OnRequestReceived += new SBXMLSAMLCommon.TSBSAMLRequestReceivedEvent(tsbsamlRequestReceivedEventCallback);
            FServer.OnResponseReceived += new SBXMLSAMLCommon.TSBSAMLResponseReceivedEvent(tsbsamlResponseReceivedEventCallback);
            FServer.OnResponsePrepared += new SBXMLSAMLCommon.TSBSAMLResponsePreparedEvent(tsbsamlResponsePreparedEventCallback);
            FServer.OnBindingXMLPrepared += new SBXMLSAMLBind.TSBSAMLBindingXMLPreparedEvent(OnBindingXmlPrepared);
            FServer.OnBindingXMLReceived += new SBXMLSAMLBind.TSBSAMLBindingXMLReceivedEvent(OnBindingXmlReceived);
            FServer.OnBeforeBindingUse += new SBXMLSAMLCommon.TSBSAMLBeforeBindingUseEvent(tsbsamlBeforeBindingUseEventCallback);
            FServer.OnResponseStatusCode += new SBXMLSAMLCommon.TSBSAMLResponseStatusCodeEvent(OnResponseStatusCode);
            FServer.OnListeningStarted += new SBTCPServer.TSBTCPServerListeningStartedEvent(OnListeningStarted);
            FServer.OnListeningStopped += new SBTCPServer.TSBTCPServerListeningStoppedEvent(OnListeningStopped);
            FServer.OnException += new SBTCPServer.TSBTCPServerInternalExceptionEvent(OnServerException);
            FServer.OnSessionInfoNeeded += new SBXMLSAMLCommon.TSBSAMLSessionInfoNeededEvent(OnSessionInfoNeeded);
            FServer.OnSaveSessionState += new SBXMLSAMLCommon.TSBSAMLSaveSessionStateEvent(tsbsamlSaveSessionStateEventCallback);
            FServer.OnRetrieveSessionState += new SBXMLSAMLCommon.TSBSAMLRetrieveSessionStateEvent(tsbsamlRetrieveSessionStateEventCallback);
            FServer.OnAuthnRequestPrepared += new SBSAMLServiceProvider.TSBSAMLSPAuthnRequestPreparedEvent(tsbsamlspAuthnRequestPreparedEventCallback);
            FServer.OnLogoutRequestPrepared += new SBSAMLServiceProvider.TSBSAMLSPLogoutRequestPreparedEvent(tsbsamlspLogoutRequestPreparedEventCallback);
            FServer.OnLogoutCompleted += new SBSAMLServiceProvider.TSBSAMLSPLogoutCompletedEvent(OnLogoutCompleted);
            FServer.OnLogoutResponseReceived += new SBSAMLServiceProvider.TSBSAMLSPLogoutResponseReceivedEvent(tsbsamlspLogoutResponseReceivedEventCallback);
            FServer.OnAssertionReceived += new SBSAMLServiceProvider.TSBSAMLSPAssertionReceivedEvent(tsbsamlspAssertionReceivedEventCallback);
            FServer.OnSAMLMessageReceived += new SBXMLSAMLCommon.TSBSAMLMessageReceivedEvent(tsbsamlMessageReceivedEventCallback);
            FServer.OnSAMLMessagePrepared += new SBXMLSAMLCommon.TSBSAMLMessagePreparedEvent(tsbsamlMessagePreparedEventCallback);
            FServer.OnSignatureHandlerPrepared += new SBXMLSAMLCommon.TSBSAMLSignatureHandlerPreparedEvent(tsbsamlSignatureHandlerPreparedEventCallback);
            FServer.OnRedirectSignatureFound += new SBXMLSAMLCommon.TSBSAMLRedirectSignatureFoundEvent(tsbsamlRedirectSignatureFoundEventCallback);
            FServer.OnRedirectSignatureValidated += new SBXMLSAMLCommon.TSBSAMLRedirectSignatureValidatedEvent(tsbsamlRedirectSignatureValidatedEventCallback);
            FServer.OnError += new SBXMLSAMLCommon.TSBSAMLErrorEvent(OnServerError);
            // Each setter compares with its current value first. On the first reset, when
            // everything is already null, these calls do nothing; on later resets they invalidate
            // the held native objects. SetMetaSigningCertificate also writes FServer.SignMetadata,
            // so this block must come after the new FServer exists.
            self.SetSigningCertificate(null);
            self.SetMetaSigningCertificate(null);
            self.SetEncryptionCertificate(null);
            self.SetSigningKey(null);
            // The certificates of the last inspected connection are cleared together with the
            // snapshot below, so both always describe the same connection or none.
            ConnectionCertificates.Clear();
            if (CurrentConnection != null)
            {
                disposable = CurrentConnection;
                ValueUtilities.DisposeAndNull(ref disposable);
                CurrentConnection = (ConnectionInfoCore)disposable;
            }
            CurrentConnection = null;
            // The settings objects are reset in place, not replaced, so references handed out
            // through OptionsProp, ProfileProp, DetailsProp and GetMetadataSource still point at
            // live objects.
            ServerSettings.ResetDefaults();
            ServerProfileRef.ResetToDefaults();
            DetailsRef.ResetDefaults();
            MetadataSourceRef.Reset();
            IsInitialized = false;
            TempPathValue = "";
            DualStackEnabled = false;
            IdpSsoSetting = "";
            IdpSlsSetting = "";
            IdpArsSetting = "";
            IdpAqsSetting = "";
            SamlActionSetting = "";
            SamlResourceProtected = false;
            SamlResourceSpecial = false;
            SamlBuffer = ValueUtilities.EmptyBytes();
            // The delimiter used by the protected-resource list and the SessionIndex session value
            // goes back to CRLF.
            ListDelimiterValue = "\r\n";
        }

        /// <summary>
        /// Lets the sink veto an incoming socket. The current Accept value goes in through a
        /// one-element array, and whatever the sink leaves there becomes the library's answer.
        /// Without a sink the library's value stands. Every handler that takes values back from the
        /// sink uses the same Pack/Unpack array pattern.
        /// </summary>
        protected internal void tsbtcpServerAcceptEventCallback(object Sender, SBSocket.TElSocket NewSocket, ref bool Accept)
        {
            if (EventSink != null)
            {
                bool[] acceptRef = ValueUtilities.PackBool(Accept);
                EventSink.FireAccept(NewSocket.RemoteIPAddress, NewSocket.Port, acceptRef);
                Accept = ValueUtilities.UnpackBool(acceptRef);
            }
        }

        /// <summary>
        /// Reports a new connection with its id and the remote IP address and port taken from the
        /// socket.
        /// </summary>
        protected internal void tsbtcpServerConnectEventCallback(object Sender, long ConnectionId, SBSocket.TElSocket NewSocket)
        {
            if (EventSink != null)
            {
                EventSink.FireConnect(ConnectionId, NewSocket.RemoteIPAddress, NewSocket.Port);
            }
        }

        /// <summary>
        /// Only the SP session thread type is checked here, so any other sender reports connection
        /// id -1 to the sink.
        /// </summary>
        protected internal void OnTcpDisconnect(object sender)
        {
            if (EventSink != null)
            {
                long connectionId;
                if (sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread)
                {
                    connectionId = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ConnectionId;
                }
                else
                {
                    connectionId = -1L;
                }
                EventSink.FireDisconnect(connectionId);
            }
        }

        /// <summary>
        /// Offers the sink the four per-URL decisions: protected, special, writable and action.
        /// Each current value is sent in and replaced by whatever the sink leaves in its slot. The
        /// HTTP method goes out as its string name, and the session id comes from the sender
        /// thread.
        /// </summary>
        protected internal void tsbsamlResourceRequestedEventCallback(object Sender, string URL, SBHTTPSCommon.TSBHTTPMethod HttpMethod, ref bool ResourceProtected, ref bool ResourceSpecial, ref bool AllowWriting, ref int Action)
        {
            SamlSpServerHost self = this;
            if (EventSink != null)
            {
                long connectionId;
                if (Sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    connectionId = (Sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                }
                else
                {
                    connectionId = -1L;
                }
                // A sender that is not a session thread is allowed here: the as-cast yields null,
                // and GetSessionIDFromThread then returns an empty string.
                string sessionId = self.GetSessionIDFromThread(Sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
                bool[] protectedRef = ValueUtilities.PackBool(ResourceProtected);
                bool[] specialRef = ValueUtilities.PackBool(ResourceSpecial);
                bool[] writingRef = ValueUtilities.PackBool(AllowWriting);
                int[] actionRef = ValueUtilities.PackInt(Action);
                EventSink.FireResourceRequest(connectionId, sessionId, URL, SBHTTPSCommon.__Global.GetHTTPMethodString(HttpMethod), protectedRef, specialRef, writingRef, actionRef);
                ResourceProtected = ValueUtilities.UnpackBool(protectedRef);
                ResourceSpecial = ValueUtilities.UnpackBool(specialRef);
                AllowWriting = ValueUtilities.UnpackBool(writingRef);
                Action = ValueUtilities.UnpackInt(actionRef);
            }
        }

        /// <summary>
        /// Picks the source of a resource body. For custom-response threads the sink decides: if it
        /// leaves the operation at 1, a CustomResponseHandle holding URL, session, method and the
        /// sink's resource name becomes the handle; any other value yields a null handle. Other SP
        /// threads open the URL through the disk adapter. Without a sink or an SP thread, Handle
        /// keeps the value passed in.
        /// </summary>
        protected internal void tsbsamlResourceOpenEventCallback(object Sender, string URL, SBHTTPSCommon.TSBHTTPMethod HttpMethod, ref object Handle)
        {
            SamlSpServerHost self = this;
            object fileHandle = null;
            if (EventSink != null && Sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread)
            {
                int result;
                long connectionId = (Sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ConnectionId;
                string sessionId = self.GetSessionIDFromThread(Sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
                if ((Sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).CustomResponse)
                {
                    // The operation starts at 1 and the resource name as empty, so a sink that
                    // ignores the event still produces a custom handle, one whose resource name is
                    // empty.
                    int[] operationRef = ValueUtilities.PackInt(1);
                    string[] resourceNameRef = ValueUtilities.PackString("");
                    EventSink.FireResourceOpen(connectionId, sessionId, URL, SBHTTPSCommon.__Global.GetHTTPMethodString(HttpMethod), operationRef, resourceNameRef);
                    if (ValueUtilities.UnpackInt(operationRef) == 1)
                    {
                        string resourceName = ValueUtilities.UnpackString(resourceNameRef);
                        CustomResponseHandle responseHandle = new CustomResponseHandle();
                        responseHandle.Url = URL;
                        responseHandle.SessionId = sessionId;
                        responseHandle.HttpMethod = HttpMethod;
                        responseHandle.Finished = false;
                        responseHandle.ResourceName = resourceName;
                        Handle = responseHandle;
                    }
                    else
                    {
                        Handle = null;
                    }
                }
                else
                {
                    int openMode;
                    // Write access is used only for POST or PUT and only when the service provider
                    // allows writing. Open mode 23 is used then and 1 otherwise, and the share
                    // mode denies other writers in both cases.
                    if ((HttpMethod == SBHTTPSCommon.TSBHTTPMethod.hmPost || HttpMethod == SBHTTPSCommon.TSBHTTPMethod.hmPut) && (Sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.AllowWriting)
                    {
                        openMode = 23;
                    }
                    else
                    {
                        openMode = 1;
                    }
                    result = FDiskAdapter.FileOpen(URL, (uint)openMode, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref fileHandle);
                    // Any non-zero adapter result turns into a null handle rather than an
                    // exception, so the library sees the resource as not opened.
                    if (result != 0)
                    {
                        Handle = null;
                    }
                    else
                    {
                        Handle = fileHandle;
                    }
                }
            }
        }

        /// <summary>
        /// Fills buffer with up to count bytes and sets count to the number delivered; a count of 0
        /// ends the body. Custom handles first drain PendingData left from an earlier call and then
        /// ask the sink for the next piece. Disk handles read straight from the file. Without a
        /// sink or an SP thread, count is left as passed.
        /// </summary>
        protected internal void OnResourceRead(object sender, object handle, ref byte[] buffer, ref int count)
        {
            SamlSpServerHost self = this;
            object fileHandle;
            int errorCode = 0;
            if (EventSink != null && sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread)
            {
                int toCopy;
                long connectionId = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ConnectionId;
                string sessionId = self.GetSessionIDFromThread(sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread);
                if ((sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).CustomResponse && handle is CustomResponseHandle)
                {
                    CustomResponseHandle responseHandle = handle as CustomResponseHandle;
                    int pendingLength;
                    if (responseHandle.PendingData != null)
                    {
                        pendingLength = responseHandle.PendingData.Length;
                    }
                    else
                    {
                        pendingLength = 0;
                    }
                    if (pendingLength > 0)
                    {
                        // Pending bytes are served without asking the sink. For example, with
                        // 10000 bytes pending and count 4096, this copies 4096 and leaves 5904.
                        // The next two calls deliver 4096 and then 1808 before the sink is asked
                        // again.
                        toCopy = (int)SBUtils.__Global.Min((long)pendingLength, (long)count);
                        count = toCopy;
                        ValueUtilities.CopyBytes(responseHandle.PendingData, 0, buffer, 0, toCopy);
                        responseHandle.PendingData = ValueUtilities.CopyBytesRange(responseHandle.PendingData, toCopy, pendingLength - toCopy);
                    }
                    else if (responseHandle.Finished)
                    {
                        count = 0;
                    }
                    else
                    {
                        try
                        {
                            // During FireResourceRead the sink is expected to store the next chunk
                            // under this connection id and resource name, for example through
                            // SaveSessionState. The chunk is read back right after the event
                            // returns.
                            int[] operationRef = ValueUtilities.PackInt(1);
                            EventSink.FireResourceRead(connectionId, sessionId, responseHandle.ResourceName, count, operationRef);
                            if (ValueUtilities.UnpackInt(operationRef) == 1)
                            {
                                byte[] data = SessionDataStore.GetArray(connectionId, responseHandle.ResourceName);
                                int dataLength;
                                if (data != null)
                                {
                                    dataLength = data.Length;
                                }
                                else
                                {
                                    dataLength = 0;
                                }
                                // Missing or empty data marks the end of the body, so the sink
                                // signals the end simply by storing nothing.
                                if (dataLength == 0)
                                {
                                    responseHandle.Finished = true;
                                    count = 0;
                                }
                                else
                                {
                                    // Whatever does not fit in count is kept in PendingData, and
                                    // the following calls serve it before the sink is asked again.
                                    toCopy = (int)SBUtils.__Global.Min((long)dataLength, (long)count);
                                    count = toCopy;
                                    SBBufferUtils.__Global.SBMove(data, 0, buffer, 0, toCopy);
                                    responseHandle.PendingData = ValueUtilities.CopyBytesRange(data, toCopy, dataLength - toCopy);
                                }
                            }
                            else
                            {
                                // An operation other than 1 returns 0 bytes without setting
                                // Finished, so the next read asks the sink again.
                                count = 0;
                            }
                        }
                        finally
                        {
                            // The stored chunk is removed on every path, including failure, so
                            // each chunk the sink stores is served once and cannot leak into the
                            // next request on the same connection.
                            SessionDataStore.RemoveEntries(connectionId, responseHandle.ResourceName);
                        }
                    }
                }
                else
                {
                    fileHandle = handle;
                    count = FDiskAdapter.FileRead(fileHandle, buffer, 0, count, ref errorCode);
                    // A disk read error is reported to the library as end of data, not as an
                    // exception.
                    if (errorCode != 0)
                    {
                        count = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Delivers an uploaded chunk. For custom handles the bytes are placed in SessionDataStore
        /// so the sink can fetch them during FireResourceWrite, for example through
        /// LoadSessionState, and they are removed afterward. Disk handles append the chunk to the
        /// opened file.
        /// </summary>
        protected internal void OnResourceWrite(object sender, object handle, byte[] data)
        {
            SamlSpServerHost self = this;
            object fileHandle;
            int errorCode = 0;
            if (EventSink != null && sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread)
            {
                long connectionId = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ConnectionId;
                string sessionId = self.GetSessionIDFromThread(sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread);
                if ((sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).CustomResponse && handle is CustomResponseHandle)
                {
                    CustomResponseHandle responseHandle = handle as CustomResponseHandle;
                    SessionDataStore.StoreArray(connectionId, responseHandle.ResourceName, data);
                    try
                    {
                        int[] operationRef = ValueUtilities.PackInt(1);
                        EventSink.FireResourceWrite(connectionId, sessionId, responseHandle.ResourceName, operationRef);
                    }
                    finally
                    {
                        // The chunk is removed even if the sink throws, so each upload chunk is
                        // visible to the sink only during its own event.
                        SessionDataStore.RemoveEntries(connectionId, responseHandle.ResourceName);
                    }
                }
                else
                {
                    fileHandle = handle;
                    // Seeking to the end before each write turns every chunk into an append,
                    // whatever reads happened before. Seeking back to the start afterward leaves
                    // the handle at position 0.
                    FDiskAdapter.FileSeek(fileHandle, 0L, SBCustomFSAdapter.TSBFileSeekOrigin.sfsoEnd);
                    int dataLength;
                    // A null chunk writes 0 bytes instead of failing on its length.
                    if (data != null)
                    {
                        dataLength = data.Length;
                    }
                    else
                    {
                        dataLength = 0;
                    }
                    FDiskAdapter.FileWrite(fileHandle, data, 0, dataLength, ref errorCode);
                    FDiskAdapter.FileSeek(fileHandle, 0L, SBCustomFSAdapter.TSBFileSeekOrigin.sfsoBegin);
                }
            }
        }

        /// <summary>
        /// Ends a resource. Custom handles notify the sink with the resource name and are then
        /// disposed, so the library must not use the handle after close. Disk handles are closed
        /// through the adapter.
        /// </summary>
        protected internal void OnResourceClose(object sender, object handle)
        {
            SamlSpServerHost self = this;
            if (EventSink != null && sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread)
            {
                long connectionId = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ConnectionId;
                string sessionId = self.GetSessionIDFromThread(sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread);
                if ((sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).CustomResponse && handle is CustomResponseHandle)
                {
                    CustomResponseHandle responseHandle = handle as CustomResponseHandle;
                    EventSink.FireResourceClose(connectionId, sessionId, responseHandle.ResourceName);
                    object disposable = responseHandle;
                    ValueUtilities.DisposeAndNull(ref disposable);
                    responseHandle = null;
                }
                else
                {
                    FDiskAdapter.FileClose(handle);
                }
            }
        }

        /// <summary>
        /// Forwards TLS errors to the sink's error event with the library's error code and flags
        /// and an empty description. The session id is empty when the sender is not an SP session
        /// thread.
        /// </summary>
        protected internal void OnSslError(object sender, int errorCode, bool fatal, bool remote)
        {
            SamlSpServerHost self = this;
            if (EventSink != null)
            {
                long connectionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                }
                else
                {
                    connectionId = -1L;
                }
                string sessionId = self.GetSessionIDFromThread(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
                EventSink.FireError(connectionId, sessionId, errorCode, fatal, remote, "");
            }
        }

        /// <summary>
        /// Turns session creation and destruction into sink events according to the session's
        /// stage: spsStart fires SessionCreated and spsFinish fires SessionDestroyed, and other
        /// stages fire nothing. The connection id comes from the sender thread.
        /// </summary>
        protected internal void tsbsamlSessionEventCallback(object Sender, SBXMLSAMLCommon.TElSAMLSession Session)
        {
            SBSAMLServiceProvider.TElSAMLSPSession spSession = Session as SBSAMLServiceProvider.TElSAMLSPSession;
            SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread thread = Sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread;
            if (EventSink == null)
                return;
            if (spSession.Stage == SBSAMLServiceProvider.TSBSAMLSPStage.spsStart)
            {
                EventSink.FireSessionCreated(thread.ConnectionId, spSession.Session);
            }
            else if (spSession.Stage == SBSAMLServiceProvider.TSBSAMLSPStage.spsFinish)
            {
                EventSink.FireSessionDestroyed(thread.ConnectionId, spSession.Session);
            }
        }

        /// <summary>
        /// Extends the generated SP metadata before it is served. It adds organization,
        /// attribute-consuming-service and contact-person elements from the settings strings,
        /// applies signing options from the artifacts, and then lets the sink inspect or replace
        /// the serialized XML. Metadata whose root is not an EntityDescriptor element is left
        /// untouched and not offered to the sink.
        /// </summary>
        protected internal void tsbsamlMetadataPreparedEventCallback(object Sender, SBXMLSAMLMetadata.TElSAMLMetadata Metadata, ref bool Abort)
        {
            SamlSpServerHost self = this;
            if (!(Metadata.RootElement is SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement))
                return;
            SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement descriptor = Metadata.RootElement as SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement;
            int nameLength;
            if (OrganizationName != null)
            {
                nameLength = OrganizationName.Length;
            }
            else
            {
                nameLength = 0;
            }
            // The organization element is created only when a name is set. Display name and URL
            // are added only inside that branch, so without a name they never appear.
            if (nameLength > 0)
            {
                descriptor.Organization = new SBXMLSAMLMetadata.TElSAMLOrganizationElement();
                SBXMLSAMLMetadata.TElSAMLOrganizationNameElement orgName = new SBXMLSAMLMetadata.TElSAMLOrganizationNameElement();
                orgName.Value = OrganizationName;
                orgName.Lang = OrganizationLang;
                descriptor.Organization.OrganizationNames.Add(orgName);
                int displayNameLength;
                if (OrganizationDisplayName != null)
                {
                    displayNameLength = OrganizationDisplayName.Length;
                }
                else
                {
                    displayNameLength = 0;
                }
                if (displayNameLength > 0)
                {
                    SBXMLSAMLMetadata.TElSAMLOrganizationDisplayNameElement displayName = new SBXMLSAMLMetadata.TElSAMLOrganizationDisplayNameElement();
                    displayName.Value = OrganizationDisplayName;
                    displayName.Lang = OrganizationLang;
                    descriptor.Organization.OrganizationDisplayNames.Add(displayName);
                }
                int urlLength;
                if (OrganizationUrl != null)
                {
                    urlLength = OrganizationUrl.Length;
                }
                else
                {
                    urlLength = 0;
                }
                if (urlLength > 0)
                {
                    SBXMLSAMLMetadata.TElSAMLOrganizationURLElement orgUrl = new SBXMLSAMLMetadata.TElSAMLOrganizationURLElement();
                    orgUrl.Value = OrganizationUrl;
                    orgUrl.Lang = OrganizationLang;
                    descriptor.Organization.OrganizationURLs.Add(orgUrl);
                }
            }
            int serviceSettingLength;
            if (AttributeConsumingSetting != null)
            {
                serviceSettingLength = AttributeConsumingSetting.Length;
            }
            else
            {
                serviceSettingLength = 0;
            }
            // Both a non-empty setting and at least one role descriptor are required. The finished
            // service is attached only when the first descriptor is an SP SSO descriptor;
            // otherwise nothing is attached.
            if (serviceSettingLength > 0 && descriptor.Descriptors.Count > 0)
            {
                SBXMLSAMLMetadata.TElSAMLAttributeConsumingServiceElement service = new SBXMLSAMLMetadata.TElSAMLAttributeConsumingServiceElement();
                SBXMLSAMLMetadata.TElSAMLLocalizedNameType serviceName = new SBXMLSAMLMetadata.TElSAMLLocalizedNameType();
                serviceName.ElementName = "ServiceName";
                SBXMLSAMLMetadata.TElSAMLLocalizedNameType serviceDescription = new SBXMLSAMLMetadata.TElSAMLLocalizedNameType();
                serviceDescription.ElementName = "ServiceDescription";
                // For example, 'name=Portal;lang=en;attr=mail|basic|Mail;attr=uid' gives
                // ServiceName Portal, language en on name and description, and two requested
                // attributes. The first has Name mail, NameFormat basic and FriendlyName Mail; the
                // second has only Name uid.
                string[] parts = ValueUtilities.SplitByChar(AttributeConsumingSetting, ';', true);
                if (parts != null)
                {
                    for (int index = 0; index < parts.Length; index++)
                    {
                        int partLength;
                        if (parts[index] != null)
                        {
                            partLength = parts[index].Length;
                        }
                        else
                        {
                            partLength = 0;
                        }
                        if (partLength == 0)
                            continue;
                        // The key is the trimmed, lower-cased text before the first '='. The value
                        // is everything after it, untrimmed, so further '=' signs stay in the
                        // value and keys match case-insensitively.
                        int separator = ValueUtilities.IndexOfOrdinal(parts[index], new string('=', 1));
                        string key = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringSafe(parts[index], ValueUtilities.Zero(), separator - ValueUtilities.Zero()));
                        string lowerKey = ValueUtilities.ToLowerSafe(key);
                        string value = ValueUtilities.SubstringFrom(parts[index], separator + 1);
                        if (SBStrUtils.__Global.StringEquals(lowerKey, "name"))
                        {
                            serviceName.Value = value;
                        }
                        else if (SBStrUtils.__Global.StringEquals(lowerKey, "desc"))
                        {
                            serviceDescription.Value = value;
                        }
                        else if (SBStrUtils.__Global.StringEquals(lowerKey, "lang"))
                        {
                            // A single lang entry sets the language of both the service name and
                            // the description, whichever order the entries come in.
                            serviceName.Lang = value;
                            serviceDescription.Lang = value;
                        }
                        else if (SBStrUtils.__Global.StringEquals(lowerKey, "attr"))
                        {
                            SBXMLSAMLMetadata.TElSAMLRequestedAttributeElement attribute = new SBXMLSAMLMetadata.TElSAMLRequestedAttributeElement();
                            // Each attr entry adds one requested attribute with UseIsRequired off.
                            // Name is first set to the whole value and then replaced by the first
                            // '|' part when splitting yields any parts.
                            attribute.UseIsRequired = false;
                            attribute.Name = value;
                            string[] attributeParts = ValueUtilities.SplitByChar(value, '|', false);
                            int attributePartCount;
                            if (attributeParts != null)
                            {
                                attributePartCount = attributeParts.Length;
                            }
                            else
                            {
                                attributePartCount = 0;
                            }
                            if (attributePartCount > 0)
                            {
                                attribute.Name = attributeParts[0];
                            }
                            if (attributePartCount > 1)
                            {
                                attribute.NameFormat = attributeParts[1];
                            }
                            if (attributePartCount > 2)
                            {
                                attribute.FriendlyName = attributeParts[2];
                            }
                            service.RequestedAttributes.Add(attribute);
                        }
                    }
                }
                int serviceNameLength;
                if (serviceName.Value != null)
                {
                    serviceNameLength = serviceName.Value.Length;
                }
                else
                {
                    serviceNameLength = 0;
                }
                // Name and description are added only when a non-empty value was supplied, so a
                // setting made only of attr entries produces a service without either element.
                if (serviceNameLength > 0)
                {
                    service.ServiceNames.Add(serviceName);
                }
                int serviceDescriptionLength;
                if (serviceDescription.Value != null)
                {
                    serviceDescriptionLength = serviceDescription.Value.Length;
                }
                else
                {
                    serviceDescriptionLength = 0;
                }
                if (serviceDescriptionLength > 0)
                {
                    service.ServiceDescriptions.Add(serviceDescription);
                }
                // The service always gets index 0, so only one attribute consuming service is
                // described per metadata document.
                service.Index = 0;
                if (descriptor.Descriptors[0] is SBXMLSAMLMetadata.TElSAMLSPSSODescriptorElement)
                {
                    (descriptor.Descriptors[0] as SBXMLSAMLMetadata.TElSAMLSPSSODescriptorElement).AttributeConsumingServices.Add(service);
                }
            }
            int contactSettingLength;
            if (ContactPersonSetting != null)
            {
                contactSettingLength = ContactPersonSetting.Length;
            }
            else
            {
                contactSettingLength = 0;
            }
            // One contact person is built from the whole setting. Every pair refines that single
            // element; the setting cannot describe several contacts.
            if (contactSettingLength > 0)
            {
                SBXMLSAMLMetadata.TElSAMLContactPersonElement contact = new SBXMLSAMLMetadata.TElSAMLContactPersonElement();
                // The type starts as sctOther, so a missing or unrecognized type value leaves the
                // contact as Other.
                contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctOther;
                string[] parts = ValueUtilities.SplitByChar(ContactPersonSetting, ';', true);
                if (parts != null)
                {
                    for (int index = 0; index < parts.Length; index++)
                    {
                        int partLength;
                        if (parts[index] != null)
                        {
                            partLength = parts[index].Length;
                        }
                        else
                        {
                            partLength = 0;
                        }
                        if (partLength == 0)
                            continue;
                        int separator = ValueUtilities.IndexOfOrdinal(parts[index], new string('=', 1));
                        string key = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringSafe(parts[index], ValueUtilities.Zero(), separator - ValueUtilities.Zero()));
                        string lowerKey = ValueUtilities.ToLowerSafe(key);
                        string value = ValueUtilities.SubstringFrom(parts[index], separator + 1);
                        if (SBStrUtils.__Global.StringEquals(lowerKey, "type"))
                        {
                            // Type values are trimmed and compared in lower case against the five
                            // known words. An unknown word keeps whatever type was set earlier in
                            // the string.
                            value = ValueUtilities.TrimOrEmpty(ValueUtilities.ToLowerSafe(value));
                            if (SBStrUtils.__Global.StringEquals(value, "technical"))
                            {
                                contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctTechnical;
                            }
                            else if (SBStrUtils.__Global.StringEquals(value, "support"))
                            {
                                contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctSupport;
                            }
                            else if (SBStrUtils.__Global.StringEquals(value, "administrative"))
                            {
                                contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctAdministrative;
                            }
                            else if (SBStrUtils.__Global.StringEquals(value, "billing"))
                            {
                                contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctBilling;
                            }
                            else if (SBStrUtils.__Global.StringEquals(value, "other"))
                            {
                                contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctOther;
                            }
                        }
                        else if (SBStrUtils.__Global.StringEquals(lowerKey, "company"))
                        {
                            contact.Company = value;
                        }
                        else if (SBStrUtils.__Global.StringEquals(lowerKey, "email"))
                        {
                            // Repeated email or telephone keys add further entries, while repeated
                            // company, givenname or surname keys overwrite the earlier value.
                            contact.EmailAddresses.Add(value);
                        }
                        else if (SBStrUtils.__Global.StringEquals(lowerKey, "telephone"))
                        {
                            contact.TelephoneNumbers.Add(value);
                        }
                        else if (SBStrUtils.__Global.StringEquals(lowerKey, "givenname"))
                        {
                            contact.GivenName = value;
                        }
                        else if (SBStrUtils.__Global.StringEquals(lowerKey, "surname"))
                        {
                            contact.SurName = value;
                        }
                        else
                        {
                            // Any other key becomes an extension element. An optional 'extension.'
                            // prefix (10 characters, tested on the lower-cased key) is cut from
                            // the original-case key. The text after the last dot is the tag name
                            // and the text before it the namespace. For example,
                            // 'extension.ns.tag=x' gives namespace ns, tag tag and content x,
                            // while 'note=x' gives an empty namespace and tag note.
                            if (SBStrUtils.__Global.StringStartsWith(lowerKey, "extension."))
                                key = ValueUtilities.SubstringFrom(key, ValueUtilities.Zero() + 10);
                            separator = SBStrUtils.__Global.StringLastIndexOf(key, '.');
                            string tagNamespace;
                            string tagName;
                            if (separator >= 0)
                            {
                                tagNamespace = SBStrUtils.__Global.StringSubstring(key, 0, separator);
                                tagName = SBStrUtils.__Global.StringSubstring(key, separator + 1);
                            }
                            else
                            {
                                tagNamespace = "";
                                tagName = key;
                            }
                            SBXMLSAMLCore.TElSAMLSimpleValueElement extension = new SBXMLSAMLCore.TElSAMLSimpleValueElement();
                            extension.TagName = tagName;
                            extension.TagContent = value;
                            extension.TagNamespace = tagNamespace;
                            contact.Extensions.Add(extension);
                        }
                    }
                }
                descriptor.ContactPersons.Add(contact);
            }
            // Signing options apply only when the metadata carries a signature handler.
            // Canonicalization, signature and digest methods are set only when the artifact
            // strings are non-empty; flag bit 1 sets SignatureAfterIssuer and bit 2 sets
            // SignatureBeforeDescriptor. For example, flags 3 sets both, and flags 2 sets only the
            // second.
            if (Metadata.Handler is SBXMLSAMLCore.TElSAMLSignatureHandler)
            {
                string canonicalization = self.GetArtifacts().GetCanonicalizationMethod();
                int canonicalizationLength;
                if (canonicalization != null)
                {
                    canonicalizationLength = canonicalization.Length;
                }
                else
                {
                    canonicalizationLength = 0;
                }
                if (canonicalizationLength > 0)
                {
                    (Metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(self.GetArtifacts().GetCanonicalizationMethod());
                }
                (Metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureAfterIssuer = (self.GetArtifacts().GetFlags() & 1) > 0;
                (Metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureBeforeDescriptor = (self.GetArtifacts().GetFlags() & 2) > 0;
                string signatureMethod = self.GetArtifacts().GetSigMethod();
                int signatureMethodLength;
                if (signatureMethod != null)
                {
                    signatureMethodLength = signatureMethod.Length;
                }
                else
                {
                    signatureMethodLength = 0;
                }
                if (signatureMethodLength > 0)
                {
                    (Metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(self.GetArtifacts().GetSigMethod());
                }
                string digestMethod = self.GetArtifacts().GetDigestMethod();
                int digestMethodLength;
                if (digestMethod != null)
                {
                    digestMethodLength = digestMethod.Length;
                }
                else
                {
                    digestMethodLength = 0;
                }
                if (digestMethodLength > 0)
                {
                    (Metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).DigestMethod = SBXMLSec.__Global.URIToDigestMethod(self.GetArtifacts().GetDigestMethod());
                }
            }
            // The serialized metadata is offered to the sink as a message of type EntityDescriptor
            // with empty id, destination and instant fields, and the sink may replace the text.
            if (EventSink != null)
            {
                System.IO.MemoryStream stream;
                byte[] content;
                object disposable;
                try
                {
                    stream = new System.IO.MemoryStream();
                    try
                    {
                        Metadata.SaveToStream(stream);
                        content = SBStreams.__Global.StreamReadAll(stream);
                    }
                    finally
                    {
                        disposable = stream;
                        ValueUtilities.DisposeAndNull(ref disposable);
                    }
                }
                catch (Exception)
                {
                    // If serialization fails, an empty message is sent. Unless the sink fills the
                    // text in, that empty text makes the code below set Abort.
                    content = SBUtils.__Global.EmptyArray();
                }
                long connectionId;
                if (Sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    connectionId = (Sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                }
                else
                {
                    connectionId = -1L;
                }
                // A copy of the original bytes lets the code tell whether the sink changed the
                // XML. Unchanged output skips reparsing and leaves Abort as the library set it.
                byte[] original = SBBufferUtils.__Global.CloneArray(content);
                string[] messageRef = ValueUtilities.PackString(SBStrUtils.__Global.UTF8ToStr(content));
                bool[] successRef = ValueUtilities.PackBool(true);
                string[] errorRef = ValueUtilities.PackString("");
                EventSink.FireSAMLMessagePrepared(connectionId, "", "", "", "", "", "", "EntityDescriptor", messageRef, errorRef, successRef);
                content = SBStrUtils.__Global.StrToUTF8(ValueUtilities.UnpackString(messageRef));
                // Empty text back from the sink, or success set to false, aborts the metadata.
                // Changed text is parsed back into Metadata, and Abort then reflects whether that
                // parse succeeded.
                if (content != null && content.Length > 0 && ValueUtilities.UnpackBool(successRef))
                {
                    if (!SBBufferUtils.__Global.CompareContent(content, original))
                    {
                        stream = new System.IO.MemoryStream();
                        try
                        {
                            try
                            {
                                SBStreams.__Global.StreamWrite(stream, content);
                                SBStreams.__Global.SetStreamPosition(stream, 0L);
                                Metadata.LoadFromStream(stream);
                                Abort = false;
                            }
                            catch (Exception)
                            {
                                Abort = true;
                            }
                        }
                        finally
                        {
                            disposable = stream;
                            ValueUtilities.DisposeAndNull(ref disposable);
                        }
                    }
                }
                else
                {
                    Abort = true;
                }
            }
        }

        /// <summary>
        /// Reports every SP session stage change to the sink as a session event. The stage goes out
        /// as its string form from SamlBindingConverters, and the connection id is -1 for
        /// non-thread senders.
        /// </summary>
        protected internal void tsbsamlChangeSPSessionStageEventCallback(object Sender, SBSAMLServiceProvider.TElSAMLSPSession Session, SBSAMLServiceProvider.TSBSAMLSPStage Stage)
        {
            SBSAMLServiceProvider.TElSAMLSPSession spSession = Session;
            if (EventSink != null)
            {
                long connectionId;
                if (Sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    connectionId = (Sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                }
                else
                {
                    connectionId = -1L;
                }
                EventSink.FireSessionEvent(connectionId, spSession.Session, SamlBindingConverters.SPSessionStageEnumToStr(Stage));
            }
        }

        /// <summary>
        /// Reports a responder error as a notification whose text joins the status text, status
        /// code and redirect location, as in 'Status=...;StatusCode=...;RedirectLocation=...'. The
        /// ref arguments are passed on unchanged.
        /// </summary>
        protected internal void tsbsamlResponderErrorEventCallback(object Sender, SBXMLSAMLProtocol.TElSAMLStatusElement Status, ref int StatusCode, ref string RedirectLocation)
        {
            if (EventSink != null)
            {
                EventSink.FireNotification("SAMLResponderError", "Status=" + Status.TextValue + ";StatusCode=" + ValueUtilities.IntToString(StatusCode) + ";RedirectLocation=" + RedirectLocation);
            }
        }

        /// <summary>
        /// On logout, first a SAMLSessionLogout notification naming the session is sent, then
        /// UserLogoutCompleted with the NameID value, the session indexes as text and the relay
        /// state. The NameID is empty when the session holds no NameID element.
        /// </summary>
        protected internal void tsbsamlLogoutEventCallback(object Sender, SBXMLSAMLCommon.TElSAMLSession Session, SBHTTPSServer.TElHTTPServerResponseParams ResponseParams, string RelayState)
        {
            SBSAMLServiceProvider.TElSAMLSPSession spSession = Session as SBSAMLServiceProvider.TElSAMLSPSession;
            if (EventSink != null)
            {
                EventSink.FireNotification("SAMLSessionLogout", "Session=" + spSession.Session);
                long connectionId;
                if (Sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    connectionId = (Sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                }
                else
                {
                    connectionId = -1L;
                }
                string nameId;
                if (spSession.NameID is SBXMLSAMLCore.TElSAMLNameIDElement)
                {
                    nameId = (spSession.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).Value;
                }
                else
                {
                    nameId = "";
                }
                EventSink.FireUserLogoutCompleted(connectionId, spSession.Session, nameId, spSession.SessionIndexes.Text, RelayState);
            }
        }

        protected internal void tsbsamlRequestPreparedEventCallback(object Sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType Request)
        {
        }

        protected internal void tsbsamlRequestReceivedEventCallback(object Sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType Request, ref bool Accept)
        {
        }

        protected internal void tsbsamlResponseReceivedEventCallback(object Sender, SBXMLSAMLProtocol.TElSAMLStatusResponseType Response, ref bool Accept)
        {
        }

        protected internal void tsbsamlResponsePreparedEventCallback(object Sender, SBXMLSAMLProtocol.TElSAMLStatusResponseType Response)
        {
        }

        protected internal void OnBindingXmlPrepared(object sender, bool isRequest, string xml, ref string updatedXml)
        {
        }

        protected internal void OnBindingXmlReceived(object sender, bool isRequest, ref string xml)
        {
        }

        protected internal void tsbsamlBeforeBindingUseEventCallback(object Sender, SBXMLSAMLBind.TElSAMLBinding Binding, SBXMLSAMLCommon.TSBSAMLBindingMode BindingMode)
        {
        }

        protected internal void OnResponseStatusCode(object sender, ref int statusCode, ref string statusText, ref bool handled)
        {
        }

        /// <summary>
        /// Reports the bound address and port as one 'address:port' string in a ListeningStarted
        /// notification; the stop handler below does the same with ListeningStopped.
        /// </summary>
        protected internal void OnListeningStarted(object sender, string address, int port)
        {
            if (EventSink != null)
            {
                EventSink.FireNotification("ListeningStarted", address + ":" + ValueUtilities.IntToString(port));
            }
        }

        protected internal void OnListeningStopped(object sender, string address, int port)
        {
            if (EventSink != null)
            {
                EventSink.FireNotification("ListeningStopped", address + ":" + ValueUtilities.IntToString(port));
            }
        }

        /// <summary>
        /// Reports an internal server exception to the sink and then raises it again with code
        /// 425721857 and a listener-error message on every path, with or without a sink. The
        /// reported code is the exception's own code for TCP server and SecureBlackbox errors and
        /// 425721857 otherwise. The report is marked non-fatal and remote and carries the exception
        /// message.
        /// </summary>
        protected internal void OnServerException(object sender, Exception error)
        {
            SamlSpServerHost self = this;
            if (EventSink != null)
            {
                int errorCode;
                if (error is SBTCPServer.EElTCPServerError)
                {
                    errorCode = (error as SBTCPServer.EElTCPServerError).ErrorCode;
                }
                else if (error is SBBaseClasses.ESecureBlackboxError)
                {
                    errorCode = (error as SBBaseClasses.ESecureBlackboxError).ErrorCode;
                }
                else
                {
                    errorCode = 425721857;
                }
                long connectionId;
                string sessionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                    sessionId = self.GetSessionIDFromThread(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
                }
                else
                {
                    connectionId = -1L;
                    sessionId = "";
                }
                EventSink.FireError(connectionId, sessionId, errorCode, false, true, error.Message);
            }
            StreamUtils.ThrowWithCode(error, 425721857, "Server listener error");
        }

        /// <summary>
        /// Lets the sink supply or rewrite the session info text for the connection. The current
        /// value goes in and the sink's value replaces it.
        /// </summary>
        protected internal void OnSessionInfoNeeded(object sender, ref string info)
        {
            if (EventSink != null)
            {
                long connectionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                }
                else
                {
                    connectionId = -1L;
                }
                string[] infoRef = ValueUtilities.PackString(info);
                EventSink.FireSessionInfoNeeded(connectionId, infoRef);
                info = ValueUtilities.UnpackString(infoRef);
            }
        }

        /// <summary>
        /// Serializes the session with Save and hands the text to the sink together with the
        /// session id, so the sink can store it and return it later through the retrieve event.
        /// </summary>
        protected internal void tsbsamlSaveSessionStateEventCallback(object Sender, SBXMLSAMLCommon.TElSAMLSession Session)
        {
            if (EventSink != null)
            {
                long connectionId;
                if (Sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    connectionId = (Sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                }
                else
                {
                    connectionId = -1L;
                }
                string state = Session.Save();
                EventSink.FireSessionStateSave(connectionId, Session.Session, state);
            }
        }

        /// <summary>
        /// Asks the sink for saved state text for SessionID and rebuilds an SP session from it.
        /// Empty text gives a null Session. If loading fails, the new session is disposed and
        /// Session becomes null, not a half-loaded object. Without a sink, Session is left as
        /// passed.
        /// </summary>
        protected internal void tsbsamlRetrieveSessionStateEventCallback(object Sender, string SessionID, ref SBXMLSAMLCommon.TElSAMLSession Session)
        {
            if (EventSink != null)
            {
                long connectionId;
                if (Sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    connectionId = (Sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                }
                else
                {
                    connectionId = -1L;
                }
                string[] stateRef = ValueUtilities.PackString("");
                EventSink.FireSessionStateRetrieve(connectionId, SessionID, stateRef);
                string state = ValueUtilities.UnpackString(stateRef);
                int stateLength;
                if (state != null)
                {
                    stateLength = state.Length;
                }
                else
                {
                    stateLength = 0;
                }
                if (stateLength > 0)
                {
                    Session = new SBSAMLServiceProvider.TElSAMLSPSession();
                    try
                    {
                        Session.Load(state);
                    }
                    catch (Exception)
                    {
                        object disposable = Session;
                        ValueUtilities.DisposeAndNull(ref disposable);
                        Session = (SBXMLSAMLCommon.TElSAMLSession)disposable;
                    }
                }
                else
                {
                    Session = null;
                }
            }
        }

        /// <summary>
        /// Flattens an incoming assertion for the sink: the issuer, the full XML, the NameID value
        /// and format, CRLF-joined lists built from the AuthnStatements, and one 'Name=v1;v2' line
        /// per attribute. The sink may change Action. Any value other than 3 is followed by
        /// UserAuthCompleted with the same data.
        /// </summary>
        protected internal void tsbsamlspAssertionReceivedEventCallback(object Sender, bool Encrypted, bool Signed, SBXMLSAMLCore.TElSAMLAssertionElement Assertion, string RelayState, ref int Action)
        {
            if (EventSink != null)
            {
                long connectionId;
                if (Sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    connectionId = (Sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                }
                else
                {
                    connectionId = -1L;
                }
                string requestId = "";
                string sessionId = "";
                // The session id is taken only from an SP session thread with a provider and a
                // current session; otherwise it stays empty.
                if (Sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && (Sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider != null && (Sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession != null)
                {
                    requestId = (Sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession.AuthnRequestID;
                    sessionId = (Sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession.Session;
                }
                string assertionXml;
                string sessionIndexes = "";
                string authnInstants = "";
                string sessionNotOnOrAfter = "";
                string authnContexts = "";
                string issuer = "";
                string attributes = "";
                if (Assertion.Issuer != null)
                {
                    issuer = Assertion.Issuer.Value;
                }
                for (int statementIndex = 0; statementIndex < Assertion.StatementCount; statementIndex++)
                {
                    if (Assertion[statementIndex] is SBXMLSAMLCore.TElSAMLAuthnStatementElement)
                    {
                        SBXMLSAMLCore.TElSAMLAuthnStatementElement statement = Assertion[statementIndex] as SBXMLSAMLCore.TElSAMLAuthnStatementElement;
                        // Each of the four lists gets one line per AuthnStatement, so line n of
                        // each list belongs to the same statement. The CRLF separator is added
                        // before every entry after the first.
                        if (sessionIndexes.Length > 0)
                        {
                            sessionIndexes += "\r\n";
                        }
                        sessionIndexes += statement.SessionIndex;
                        if (authnInstants.Length > 0)
                        {
                            authnInstants += "\r\n";
                        }
                        authnInstants += ValueUtilities.FormatDateTime(statement.AuthnInstant);
                        if (sessionNotOnOrAfter.Length > 0)
                        {
                            sessionNotOnOrAfter += "\r\n";
                        }
                        sessionNotOnOrAfter += ValueUtilities.FormatDateTime(statement.SessionNotOnOrAfter);
                        if (authnContexts.Length > 0)
                        {
                            authnContexts += "\r\n";
                        }
                        if (statement.AuthnContext != null)
                        {
                            authnContexts += statement.AuthnContext.AuthnContextClassRef;
                        }
                        else
                        {
                            // A statement without an AuthnContext contributes a single space,
                            // keeping the lines aligned. For example, two statements where only
                            // the first has context ctxA give authnContexts 'ctxA', CRLF, ' '.
                            authnContexts += " ";
                        }
                    }
                    else if (Assertion[statementIndex] is SBXMLSAMLCore.TElSAMLAttributeStatementElement)
                    {
                        SBXMLSAMLCore.TElSAMLAttributeStatementElement statement = Assertion[statementIndex] as SBXMLSAMLCore.TElSAMLAttributeStatementElement;
                        for (int attributeIndex = 0; attributeIndex < statement.AttributeCount; attributeIndex++)
                        {
                            if (statement[attributeIndex] is SBXMLSAMLCore.TElSAMLAttributeElement)
                            {
                                SBXMLSAMLCore.TElSAMLAttributeElement attribute = statement[attributeIndex] as SBXMLSAMLCore.TElSAMLAttributeElement;
                                string values = "";
                                for (int valueIndex = 0; valueIndex < attribute.ValueCount; valueIndex++)
                                {
                                    // Values are joined with ';', and every attribute line ends
                                    // with CRLF, the last one too. For example, attribute role
                                    // with values a and b adds 'role=a;b' plus CRLF.
                                    values += attribute[valueIndex].Value;
                                    if (valueIndex < attribute.ValueCount - 1)
                                    {
                                        values += ";";
                                    }
                                }
                                attributes = attributes + attribute.Name + "=" + values + "\r\n";
                            }
                        }
                    }
                }
                System.IO.MemoryStream stream = new System.IO.MemoryStream();
                try
                {
                    // The XML is produced with SaveCopyToStream and read back from position 0 as
                    // UTF-8. The stream is disposed in finally, even when saving fails.
                    Assertion.SaveCopyToStream(stream);
                    stream.Position = 0L;
                    assertionXml = SBXMLSAMLCore.__Global.StreamToStrUTF8(stream);
                }
                finally
                {
                    object disposable = stream;
                    ValueUtilities.DisposeAndNull(ref disposable);
                }
                // Without a NameID subject, the value and format are empty.
                SBXMLSAMLCore.TElSAMLNameIDElement nameIdElement = Assertion.Subject != null ? Assertion.Subject.ID as SBXMLSAMLCore.TElSAMLNameIDElement : null;
                string nameIdValue = nameIdElement != null ? nameIdElement.Value : "", nameIdFormat = nameIdElement != null ? nameIdElement.Format : "";
                int[] actionRef = ValueUtilities.PackInt(Action);
                EventSink.FireAssertionReceived(connectionId, sessionId, Assertion.ID, issuer, assertionXml, Encrypted, Signed, authnContexts, nameIdValue, nameIdFormat, sessionIndexes, attributes, authnInstants, sessionNotOnOrAfter, RelayState, actionRef);
                Action = ValueUtilities.UnpackInt(actionRef);
                // Action 3 suppresses the completion event. The value the sink left is also what
                // the library receives back.
                if (Action != 3)
                {
                    EventSink.FireUserAuthCompleted(connectionId, sessionId, assertionXml, authnContexts, nameIdValue, nameIdFormat, sessionIndexes, authnInstants, sessionNotOnOrAfter, RelayState);
                }
            }
        }

        /// <summary>
        /// Fires UserAuthStart and then AuthnRequestPrepared, sharing one relay-state slot, so a
        /// change made in the first event is what the second sees; the final value goes back into
        /// RelayState. The IdP index sent is the position of the matching SSO entry (kind 5) in
        /// IdpServices, or -1. The NameID format is empty when the request has no NameIDPolicy.
        /// </summary>
        protected internal void tsbsamlspAuthnRequestPreparedEventCallback(object Sender, SBXMLSAMLProtocol.TElSAMLAuthnRequestElement Request, SBXMLSAMLMetadata.TElSAMLEndpoint Endpoint, ref string RelayState)
        {
            SamlSpServerHost self = this;
            if (EventSink != null)
            {
                long connectionId;
                if (Sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    connectionId = (Sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                }
                else
                {
                    connectionId = -1L;
                }
                string sessionId = "";
                string nameIdFormat = "";
                if (Sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && (Sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider != null && (Sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession != null)
                {
                    sessionId = (Sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession.Session;
                }
                if (Request.NameIDPolicy != null)
                {
                    nameIdFormat = Request.NameIDPolicy.Format;
                }
                int serviceIndex = self.GetOuterIdPServiceIndex(5, Endpoint);
                string[] relayStateRef = ValueUtilities.PackString(RelayState);
                EventSink.FireUserAuthStart(connectionId, sessionId, serviceIndex, relayStateRef);
                EventSink.FireAuthnRequestPrepared(connectionId, sessionId, Request.ID, Request.Destination, nameIdFormat, Request.ForceAuthn, Request.IsPassive, relayStateRef);
                RelayState = ValueUtilities.UnpackString(relayStateRef);
            }
        }

        /// <summary>
        /// Fires UserLogoutStart and then LogoutRequestPrepared, sharing one relay-state slot as
        /// the authn-request handler does. The IdP index is looked up among single-logout entries
        /// (kind 2). NameID value and format come from the request, and session indexes come from
        /// the current session when one exists.
        /// </summary>
        protected internal void tsbsamlspLogoutRequestPreparedEventCallback(object Sender, SBXMLSAMLProtocol.TElSAMLLogoutRequestElement Request, SBXMLSAMLMetadata.TElSAMLEndpoint Endpoint, ref string RelayState)
        {
            SamlSpServerHost self = this;
            if (EventSink != null)
            {
                long connectionId;
                if (Sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    connectionId = (Sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                }
                else
                {
                    connectionId = -1L;
                }
                string sessionId = "";
                string nameId, nameIdFormat;
                string sessionIndexes = "";
                nameId = "";
                nameIdFormat = "";
                if (Sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && (Sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider != null && (Sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession != null)
                {
                    sessionId = (Sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession.Session;
                    sessionIndexes = (Sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession.SessionIndexes.Text;
                }
                if (Request.NameID is SBXMLSAMLCore.TElSAMLNameIDElement)
                {
                    nameId = (Request.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).Value;
                    nameIdFormat = (Request.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).Format;
                }
                int serviceIndex = self.GetOuterIdPServiceIndex(2, Endpoint);
                string[] relayStateRef = ValueUtilities.PackString(RelayState);
                EventSink.FireUserLogoutStart(connectionId, sessionId, serviceIndex, nameId, sessionIndexes, false, relayStateRef);
                EventSink.FireLogoutRequestPrepared(connectionId, sessionId, Request.ID, Request.Destination, nameId, nameIdFormat, sessionIndexes, relayStateRef);
                RelayState = ValueUtilities.UnpackString(relayStateRef);
            }
        }

        /// <summary>
        /// Passes a received logout response to the sink with the response id, its issuer and, when
        /// a current session exists, that session's id and NameID. The Action the sink leaves goes
        /// back to the library.
        /// </summary>
        protected internal void tsbsamlspLogoutResponseReceivedEventCallback(object Sender, SBXMLSAMLProtocol.TElSAMLLogoutResponseElement Response, string RelayState, ref int Action)
        {
            if (EventSink != null)
            {
                long connectionId;
                if (Sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    connectionId = (Sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                }
                else
                {
                    connectionId = -1L;
                }
                string sessionId = "";
                string nameId, nameIdFormat;
                string sessionIndexes = null;
                nameId = "";
                nameIdFormat = "";
                if (Sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && (Sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider != null && (Sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession != null)
                {
                    sessionId = (Sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession.Session;
                    if ((Sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession.NameID is SBXMLSAMLCore.TElSAMLNameIDElement)
                    {
                        nameId = ((Sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).Value;
                        nameIdFormat = ((Sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).Format;
                    }
                }
                string issuer = "";
                if (Response.Issuer != null)
                {
                    issuer = Response.Issuer.Value;
                }
                int[] actionRef = ValueUtilities.PackInt(Action);
                EventSink.FireLogoutResponseReceived(connectionId, sessionId, Response.ID, issuer, false, false, nameId, nameIdFormat, sessionIndexes, RelayState, actionRef);
                Action = ValueUtilities.UnpackInt(actionRef);
            }
        }

        /// <summary>
        /// Reports a completed logout. The session id and index text come from the SP thread's
        /// current session; without one, the index text is null and the session id empty.
        /// </summary>
        protected internal void OnLogoutCompleted(object sender, string nameId, string relayState)
        {
            long connectionId;
            if (EventSink != null)
            {
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                }
                else
                {
                    connectionId = -1L;
                }
                string sessionId = "";
                string sessionIndexes;
                if (sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider != null && (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession != null)
                {
                    sessionId = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession.Session;
                    sessionIndexes = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession.SessionIndexes.Text;
                }
                else
                {
                    sessionIndexes = null;
                }
                EventSink.FireUserLogoutCompleted(connectionId, sessionId, nameId, sessionIndexes, relayState);
            }
        }

        /// <summary>
        /// Describes a received SAML message to the sink. Type, id, issuer and issue instant come
        /// from the request if there is one, otherwise from the response, and stay empty when both
        /// are null. The raw body is passed as well, and the sink's Action goes back to the
        /// library.
        /// </summary>
        protected internal void tsbsamlMessageReceivedEventCallback(object Sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType Request, SBXMLSAMLProtocol.TElSAMLStatusResponseType Response, string Body, ref int Action)
        {
            SamlSpServerHost self = this;
            if (EventSink != null)
            {
                long connectionId;
                if (Sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    connectionId = (Sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                }
                else
                {
                    connectionId = -1L;
                }
                string sessionId = self.GetSessionIDFromThread(Sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
                string messageType = "";
                string messageId = "";
                string issuer = "";
                string issueInstant = "";
                if (Request != null)
                {
                    messageType = Request.ElementName;
                    messageId = Request.ID;
                    if (Request.Issuer != null) issuer = Request.Issuer.Value;
                    issueInstant = ValueUtilities.FormatDateTime(Request.IssueInstant);
                }
                else if (Response != null)
                {
                    messageType = Response.ElementName;
                    messageId = Response.ID;
                    if (Response.Issuer != null) issuer = Response.Issuer.Value;
                    issueInstant = ValueUtilities.FormatDateTime(Response.IssueInstant);
                }
                int[] actionRef = ValueUtilities.PackInt(Action);
                EventSink.FireSAMLMessageReceived(connectionId, sessionId, messageId, issuer, issueInstant, "", "", messageType, Body, false, "", actionRef);
                Action = ValueUtilities.UnpackInt(actionRef);
            }
        }

        /// <summary>
        /// Describes an outgoing message to the sink, which may replace the serialized Response
        /// text or change Success. The prior request, when present, is passed as canonical XML.
        /// Status responses supply InResponseTo, while requests and other elements leave it empty.
        /// </summary>
        protected internal void tsbsamlMessagePreparedEventCallback(object Sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType PriorRequest, SBXMLSAMLCore.TElSAMLElement SAMLMessage, ref string Response, ref bool Success)
        {
            SamlSpServerHost self = this;
            if (EventSink != null)
            {
                long connectionId;
                if (Sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                {
                    connectionId = (Sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                }
                else
                {
                    connectionId = -1L;
                }
                string sessionId = self.GetSessionIDFromThread(Sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
                string priorRequestId, priorRequestXml;
                if (PriorRequest != null)
                {
                    priorRequestId = PriorRequest.ID;
                    // The prior request's element is appended as the root of a temporary document
                    // so DocumentElement can produce its canonical text. The document is disposed
                    // in finally.
                    SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();
                    try
                    {
                        SBXMLCore.TElXMLDOMElement element = PriorRequest.SaveToXML(document);
                        document.AppendChild(element);
                        priorRequestXml = document.DocumentElement.GetOuterXMLCanonical((short)1);
                    }
                    finally
                    {
                        object disposable = document;
                        ValueUtilities.DisposeAndNull(ref disposable);
                    }
                }
                else
                {
                    priorRequestId = "";
                    priorRequestXml = "";
                }
                string inResponseTo, destination, messageId, issueInstant, messageType;
                if (SAMLMessage is SBXMLSAMLProtocol.TElSAMLStatusResponseType)
                {
                    inResponseTo = (SAMLMessage as SBXMLSAMLProtocol.TElSAMLStatusResponseType).InResponseTo;
                    messageType = (SAMLMessage as SBXMLSAMLProtocol.TElSAMLStatusResponseType).ElementName;
                    destination = (SAMLMessage as SBXMLSAMLProtocol.TElSAMLStatusResponseType).Destination;
                    messageId = (SAMLMessage as SBXMLSAMLProtocol.TElSAMLStatusResponseType).ID;
                    issueInstant = ValueUtilities.FormatDateTime((SAMLMessage as SBXMLSAMLProtocol.TElSAMLStatusResponseType).IssueInstant);
                }
                else if (SAMLMessage is SBXMLSAMLProtocol.TElSAMLRequestAbstractType)
                {
                    inResponseTo = "";
                    messageType = (SAMLMessage as SBXMLSAMLProtocol.TElSAMLRequestAbstractType).ElementName;
                    destination = (SAMLMessage as SBXMLSAMLProtocol.TElSAMLRequestAbstractType).Destination;
                    messageId = (SAMLMessage as SBXMLSAMLProtocol.TElSAMLRequestAbstractType).ID;
                    issueInstant = ValueUtilities.FormatDateTime((SAMLMessage as SBXMLSAMLProtocol.TElSAMLRequestAbstractType).IssueInstant);
                }
                else
                {
                    inResponseTo = "";
                    messageType = "";
                    destination = "";
                    messageId = "";
                    issueInstant = "";
                }
                string[] responseRef = ValueUtilities.PackString(Response);
                bool[] successRef = ValueUtilities.PackBool(Success);
                string[] errorRef = ValueUtilities.PackString("");
                EventSink.FireSAMLMessagePrepared(connectionId, sessionId, messageId, destination, issueInstant, inResponseTo, priorRequestXml, messageType, responseRef, errorRef, successRef);
                Success = ValueUtilities.UnpackBool(successRef);
                Response = ValueUtilities.UnpackString(responseRef);
            }
        }

        /// <summary>
        /// Attaches a SignatureContext holding the connection id, session id and certificate link
        /// to every signature handler the library prepares, and configures the handler for
        /// verifying or signing. Both kinds get OnSignatureWorkCompleted, which disposes the
        /// context once the handler finishes.
        /// </summary>
        protected internal void tsbsamlSignatureHandlerPreparedEventCallback(object Sender, SBXMLSAMLCore.TElSAMLSignatureHandler Handler, bool VerifyingHandler)
        {
            SamlSpServerHost self = this;
            SignatureContext context;
            long connectionId;
            string sessionId;
            if (Sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
            {
                connectionId = (Sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                sessionId = self.GetSessionIDFromThread(Sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
            }
            else
            {
                connectionId = -1L;
                sessionId = "";
            }
            context = new SignatureContext();
            context.Init(connectionId, sessionId, CertificatesLink);
            Handler.Tag = context;
            if (VerifyingHandler)
            {
                // Verifying handlers check references but not the certificate itself, report
                // failure instead of throwing, run offline, and look up certificates in the
                // context's KnownCerts, which OnSignatureFound may extend.
                Handler.ValidateReferences = true;
                Handler.ValidateCertificate = false;
                Handler.ThrowExceptionOnFailure = false;
                Handler.OfflineMode = true;
                Handler.KnownCertStorage = context.KnownCerts;
                Handler.OnSignatureFound += new SBXMLSAMLCore.TSBSAMLXMLSignatureFoundEvent(OnSignatureFound);
                Handler.OnSignatureValidated += new SBXMLSAMLCore.TSBSAMLXMLSignatureValidatedEvent(tsbsamlxmlSignatureValidatedEventCallback);
                Handler.OnWorkCompleted += new SBXMLSAMLCore.TSBSAMLSecurityHandlerWorkCompletedEvent(OnSignatureWorkCompleted);
            }
            else
            {
                Handler.OnSignerPrepared += new SBXMLSAMLCore.TSBSAMLXMLSignerPreparedEvent(tsbsamlxmlSignerPreparedEventCallback);
                Handler.OnWorkCompleted += new SBXMLSAMLCore.TSBSAMLSecurityHandlerWorkCompletedEvent(OnSignatureWorkCompleted);
                // Signing uses the certificate in ServerCertificate, which is the holder
                // SetSigningCertificate fills. When no signing certificate is set, the handler
                // gets null.
                if (ServerCertificate != null)
                {
                    Handler.Certificate = ServerCertificate.NativeCertificate;
                }
                else
                {
                    Handler.Certificate = null;
                }
                // The signing certificate storage is attached only when a signing store with
                // entries is configured. With none, the handler signs using its certificate alone.
                if (self.SigningCertStoreProp != null && self.SigningCertStoreProp.Count > 0)
                {
                    Handler.CertStorage = FNativeSigningCertificates;
                }
                else
                {
                    Handler.CertStorage = null;
                }
                int canonicalizationLength;
                if (Artifacts.CanonicalizationMethod != null)
                {
                    canonicalizationLength = Artifacts.CanonicalizationMethod.Length;
                }
                else
                {
                    canonicalizationLength = 0;
                }
                // Canonicalization, signature and digest methods are applied only when the
                // artifact strings are non-empty; otherwise the handler keeps its defaults.
                if (canonicalizationLength > 0)
                {
                    Handler.CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(Artifacts.CanonicalizationMethod);
                }
                int signatureMethodLength;
                if (Artifacts.sigMethod != null)
                {
                    signatureMethodLength = Artifacts.sigMethod.Length;
                }
                else
                {
                    signatureMethodLength = 0;
                }
                if (signatureMethodLength > 0)
                {
                    Handler.SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(Artifacts.sigMethod);
                }
                int digestMethodLength;
                if (Artifacts.DigestMethod != null)
                {
                    digestMethodLength = Artifacts.DigestMethod.Length;
                }
                else
                {
                    digestMethodLength = 0;
                }
                if (digestMethodLength > 0)
                {
                    // A digest given as a short name instead of a URI is converted to its URI and
                    // written back into Artifacts. Later handlers and metadata therefore see the
                    // URI form, and the conversion is not repeated.
                    if (!SBStrUtils.__Global.StringStartsWith(Artifacts.DigestMethod, "http", true))
                    {
                        Artifacts.DigestMethod = SamlBindingConverters.DigestAlgorithmUri(Artifacts.DigestMethod, true);
                    }
                    Handler.DigestMethod = SBXMLSec.__Global.URIToDigestMethod(Artifacts.DigestMethod);
                }
                // Flag bit 1 places the signature after the issuer and bit 2 before the
                // descriptor, the same mapping the metadata handler uses.
                Handler.SignatureAfterIssuer = (Artifacts.flags & 1) == 1;
                Handler.SignatureBeforeDescriptor = (Artifacts.flags & 2) == 2;
            }
        }

        /// <summary>
        /// Rebuilds the X.509 KeyInfo content mask from the artifact flags. The mask starts at 0,
        /// and flag bits 4, 8, 16, 32 and 64 add mask bits 1, 2, 4, 8 and 16. For example, flags 20
        /// (4 + 16) gives IncludeDataParams 5. Key data of any other type is left unchanged.
        /// </summary>
        protected internal void tsbsamlxmlSignerPreparedEventCallback(object Sender, ref SBXMLSig.TElXMLSigner Signer)
        {
            SamlSpServerHost self = this;
            if (Signer.KeyData is SBXMLSec.TElXMLKeyInfoX509Data)
            {
                (Signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data).IncludeDataParams = 0;
                if ((self.GetArtifacts().flags & 4) == 4)
                {
                    (Signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data).IncludeDataParams = (short)((Signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data).IncludeDataParams | 1);
                }
                if ((self.GetArtifacts().flags & 8) == 8)
                {
                    (Signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data).IncludeDataParams = (short)((Signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data).IncludeDataParams | 2);
                }
                if ((self.GetArtifacts().flags & 16) == 16)
                {
                    (Signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data).IncludeDataParams = (short)((Signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data).IncludeDataParams | 4);
                }
                if ((self.GetArtifacts().flags & 32) == 32)
                {
                    (Signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data).IncludeDataParams = (short)((Signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data).IncludeDataParams | 8);
                }
                if ((self.GetArtifacts().flags & 64) == 64)
                {
                    (Signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data).IncludeDataParams = (short)((Signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data).IncludeDataParams | 16);
                }
            }
        }

        /// <summary>
        /// Reports a signature found in an XML message. The connection and session come from the
        /// handler's SignatureContext, or -1 and empty once the context has been released. The sink
        /// may turn validation off, and the signature type is reported as -1.
        /// </summary>
        protected internal void OnSignatureFound(object sender, string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, bool certificateFound, ref bool validateSignature, ref bool validateChain)
        {
            if (!(sender is SBXMLSAMLCore.TElSAMLSignatureHandler))
                return;
            string signatureMethod = SBXMLSec.__Global.SignatureMethodToURI((sender as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureMethod);
            string digestMethod = SBXMLSec.__Global.DigestMethodToURI((sender as SBXMLSAMLCore.TElSAMLSignatureHandler).DigestMethod);
            long connectionId;
            string sessionId;
            if ((sender as SBXMLSAMLCore.TElSAMLSignatureHandler).Tag is SignatureContext)
            {
                connectionId = ((sender as SBXMLSAMLCore.TElSAMLSignatureHandler).Tag as SignatureContext).ConnectionId;
                sessionId = ((sender as SBXMLSAMLCore.TElSAMLSignatureHandler).Tag as SignatureContext).SessionId;
            }
            else
            {
                connectionId = -1L;
                sessionId = "";
            }
            if (EventSink != null)
            {
                int signatureType;
                signatureType = -1;
                string targetId;
                string targetName;
                targetId = "";
                targetName = "";
                // TrustedStore is shared by all handlers, so clearing it, loading the signer's
                // certificate and firing the event all happen under FSharedResource's write lock,
                // released in finally.
                FSharedResource.WaitToWrite();
                try
                {
                    TrustedStore.Clear();
                    if ((sender as SBXMLSAMLCore.TElSAMLSignatureHandler).Certificate != null)
                    {
                        StorageCopier.CopyCertificate((sender as SBXMLSAMLCore.TElSAMLSignatureHandler).Certificate, TrustedStore, false, false, true);
                    }
                    bool[] validateRef = ValueUtilities.PackBool(validateSignature);
                    EventSink.FireSignatureFound(connectionId, sessionId, signatureType, "", targetId, targetName, issuerRdn, serialNumber, subjectKeyId, signatureMethod, digestMethod, certificateFound, validateRef);
                    validateSignature = ValueUtilities.UnpackBool(validateRef);
                    // When the signer's certificate was not found, every entry of the Certificates
                    // list not yet in the context's KnownCerts is added, so the verifying handler,
                    // whose known storage is that list, can find a match.
                    if (!certificateFound && (sender as SBXMLSAMLCore.TElSAMLSignatureHandler).Tag is SignatureContext)
                    {
                        for (int index = 0; index < Certificates.Count; index++)
                        {
                            if (((sender as SBXMLSAMLCore.TElSAMLSignatureHandler).Tag as SignatureContext).KnownCerts.IndexOf(Certificates[index].NativeCertificate) < 0)
                            {
                                ((sender as SBXMLSAMLCore.TElSAMLSignatureHandler).Tag as SignatureContext).KnownCerts.Add((SBX509.TElX509Certificate)Certificates[index].NativeCertificate, false);
                            }
                        }
                    }
                }
                finally
                {
                    FSharedResource.Done();
                }
            }
            // Chain validation is turned off whenever the sender is a signature handler, with or
            // without a sink.
            validateChain = false;
        }

        /// <summary>
        /// Reports a validation result to the sink and lets it be overridden. The library enum is
        /// converted to an int for the sink and converted back afterward, under the same write lock
        /// and TrustedStore refresh as the found event.
        /// </summary>
        protected internal void tsbsamlxmlSignatureValidatedEventCallback(object Sender, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, ref SBXMLSAMLCore.TSBSAMLXMLSignatureValidity ValidationResult)
        {
            if (!(Sender is SBXMLSAMLCore.TElSAMLSignatureHandler))
                return;
            int signatureType;
            string signatureMethod = SBXMLSec.__Global.SignatureMethodToURI((Sender as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureMethod);
            string digestMethod = SBXMLSec.__Global.DigestMethodToURI((Sender as SBXMLSAMLCore.TElSAMLSignatureHandler).DigestMethod);
            long connectionId;
            string sessionId;
            if ((Sender as SBXMLSAMLCore.TElSAMLSignatureHandler).Tag is SignatureContext)
            {
                connectionId = ((Sender as SBXMLSAMLCore.TElSAMLSignatureHandler).Tag as SignatureContext).ConnectionId;
                sessionId = ((Sender as SBXMLSAMLCore.TElSAMLSignatureHandler).Tag as SignatureContext).SessionId;
            }
            else
            {
                connectionId = -1L;
                sessionId = "";
            }
            if (EventSink != null)
            {
                signatureType = -1;
                string targetId;
                string targetName;
                targetId = "";
                targetName = "";
                FSharedResource.WaitToWrite();
                try
                {
                    TrustedStore.Clear();
                    if ((Sender as SBXMLSAMLCore.TElSAMLSignatureHandler).Certificate != null)
                    {
                        StorageCopier.CopyCertificate((Sender as SBXMLSAMLCore.TElSAMLSignatureHandler).Certificate, TrustedStore, false, false, true);
                    }
                    int[] validityRef = ValueUtilities.PackInt(SamlBindingConverters.ConvertSignatureValidity(ValidationResult));
                    EventSink.FireSignatureValidated(connectionId, sessionId, signatureType, "", targetId, targetName, IssuerRDN, SerialNumber, SubjectKeyID, signatureMethod, digestMethod, validityRef);
                    ValidationResult = SamlBindingConverters.ConvertSignatureValidityBack(ValueUtilities.UnpackInt(validityRef));
                }
                finally
                {
                    FSharedResource.Done();
                }
            }
        }

        /// <summary>
        /// Releases the per-handler SignatureContext. Tag is cleared before Cleanup, so any later
        /// event from the same handler finds no context and reports -1 and an empty session.
        /// </summary>
        protected internal void OnSignatureWorkCompleted(object sender, bool success)
        {
            if ((sender is SBXMLSAMLCore.TElSAMLSecurityHandler) && (sender as SBXMLSAMLCore.TElSAMLSecurityHandler).Tag is SignatureContext)
            {
                SignatureContext context = (sender as SBXMLSAMLCore.TElSAMLSecurityHandler).Tag as SignatureContext;
                (sender as SBXMLSAMLCore.TElSAMLSecurityHandler).Tag = null;
                context.Cleanup();
                object disposable = context;
                ValueUtilities.DisposeAndNull(ref disposable);
            }
        }

        /// <summary>
        /// Raised by the metadata source's Changed event; it only marks the SP settings as changed.
        /// </summary>
        protected internal void OnSettingsChanged(object sender)
        {
            SpChanged = true;
        }

        /// <summary>
        /// Handles a redirect-binding signature. The digest URI is derived from the signature
        /// algorithm URI and is empty when the algorithm is not recognized. GoAhead starts as true
        /// unless the signature policy is 3. The sink sees the signature as type 3 and may change
        /// GoAhead.
        /// </summary>
        protected internal void tsbsamlRedirectSignatureFoundEventCallback(object Sender, string Issuer, SBXMLSAMLBind.TElSAMLRedirectBinding Binding, ref bool GoAhead)
        {
            SamlSpServerHost self = this;
            string signatureAlgorithm = Binding.SignatureAlg;
            string digestMethod;
            try
            {
                short signatureMethod = SBXMLSec.__Global.URIToSignatureMethod(signatureAlgorithm);
                digestMethod = SBXMLSec.__Global.DigestMethodToURI(SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(signatureMethod));
            }
            catch (Exception)
            {
                digestMethod = "";
            }
            long connectionId;
            string sessionId;
            if (Sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
            {
                connectionId = (Sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                sessionId = self.GetSessionIDFromThread(Sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
            }
            else
            {
                connectionId = -1L;
                sessionId = "";
            }
            GoAhead = Artifacts.signaturePolicy != 3;
            if (EventSink != null)
            {
                bool[] goAheadRef = ValueUtilities.PackBool(GoAhead);
                EventSink.FireSignatureFound(connectionId, sessionId, 3, "", "", "", Issuer, ValueUtilities.EmptyBytes(), ValueUtilities.EmptyBytes(), signatureAlgorithm, digestMethod, Binding.KeyMaterial != null, goAheadRef);
                GoAhead = ValueUtilities.UnpackBool(goAheadRef);
                // When validation goes ahead but the binding carries no key, the local entity's
                // signing key is tried. It is attached only when it is set and
                // TryExtractKeyMaterial returns material.
                if (GoAhead && Binding.KeyMaterial == null)
                {
                    string signingKey = LocalEntity.SigningKey;
                    int signingKeyLength;
                    if (signingKey != null)
                    {
                        signingKeyLength = signingKey.Length;
                    }
                    else
                    {
                        signingKeyLength = 0;
                    }
                    if (signingKeyLength > 0)
                    {
                        SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial = self.TryExtractKeyMaterial(LocalEntity.SigningKey);
                        if (keyMaterial != null)
                        {
                            Binding.KeyMaterial = keyMaterial;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports a redirect-binding signature check to the sink and lets it override the verdict.
        /// The thread's BindingKey is cleared here for session-thread senders, whether or not a
        /// sink exists.
        /// </summary>
        protected internal void tsbsamlRedirectSignatureValidatedEventCallback(object Sender, string Issuer, SBXMLSAMLBind.TElSAMLRedirectBinding Binding, SBPublicKeyCrypto.TElPublicKeyCrypto Crypto, ref SBPublicKeyCrypto.TSBPublicKeyVerificationResult ValidationResult)
        {
            SamlSpServerHost self = this;
            string signatureAlgorithm = Binding.SignatureAlg;
            string digestMethod;
            try
            {
                short signatureMethod = SBXMLSec.__Global.URIToSignatureMethod(signatureAlgorithm);
                digestMethod = SBXMLSec.__Global.DigestMethodToURI(SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(signatureMethod));
            }
            catch (Exception)
            {
                digestMethod = "";
            }
            long connectionId;
            string sessionId;
            if (Sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
            {
                connectionId = (Sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                sessionId = self.GetSessionIDFromThread(Sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
                (Sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).BindingKey = null;
            }
            else
            {
                connectionId = -1L;
                sessionId = "";
            }
            if (EventSink != null)
            {
                // The verification result is converted to an int for the sink and converted back
                // with the matching Back helper, so any code the sink sets must be one the helper
                // understands.
                int[] resultRef = ValueUtilities.PackInt(CryptoHelpers.ConvertPublicKeyVerificationResult(ValidationResult));
                EventSink.FireSignatureValidated(connectionId, sessionId, 3, "", "", "", Issuer, ValueUtilities.EmptyBytes(), ValueUtilities.EmptyBytes(), signatureAlgorithm, digestMethod, resultRef);
                ValidationResult = CryptoHelpers.ConvertPublicKeyVerificationResultBack(ValueUtilities.UnpackInt(resultRef));
            }
        }

        /// <summary>
        /// Forwards a protocol error to the sink with its code, description and fatal/remote flags.
        /// The connection and session come from the sender thread or default to -1 and empty.
        /// </summary>
        protected internal void OnServerError(object sender, int errorCode, string description, bool fatal, bool remote)
        {
            SamlSpServerHost self = this;
            long connectionId;
            string sessionId;
            if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
            {
                connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                sessionId = self.GetSessionIDFromThread(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
            }
            else
            {
                connectionId = -1L;
                sessionId = "";
            }
            if (EventSink != null)
            {
                EventSink.FireError(connectionId, sessionId, errorCode, fatal, remote, description);
            }
        }

        /// <summary>
        /// Pushes the stored signing, encryption and metadata-signing certificates and the signing
        /// key onto FServer. A null field leaves the server's current value in place rather than
        /// clearing it. The key is applied only when its native object is public-key material.
        /// </summary>
        protected internal void ApplyCertificates()
        {
            if (SigningCertificate != null)
            {
                FServer.SigningCertificate = SigningCertificate.NativeCertificate;
            }
            if (EncryptionCertificateRef != null)
            {
                FServer.EncryptionCertificate = EncryptionCertificateRef.NativeCertificate;
            }
            if (MetaSigningCertificate != null)
            {
                FServer.MetaSigningCertificate = MetaSigningCertificate.NativeCertificate;
            }
            if (SigningKeyRef != null && SigningKeyRef.NativeKey is SBPublicKeyCrypto.TElPublicKeyMaterial)
            {
                FServer.SigningKey = SigningKeyRef.NativeKey as SBPublicKeyCrypto.TElPublicKeyMaterial;
            }
        }

        /// <summary>
        /// Rebuilds FServer's endpoint configuration from the settings lists. All IdP endpoint
        /// lists are emptied and refilled from IdpServices. The SP's single-location endpoints and
        /// binding masks are recomputed from SpServices, request signing comes from artifact flags,
        /// and the metadata URL plus organization and contact values come from MetadataSourceRef.
        /// Unknown kinds, conflicting SP locations and non-SOAP artifact resolution throw.
        /// StartServer calls it, and so does SaveMetadata while the server is inactive.
        /// </summary>
        protected internal void RebuildEndpoints()
        {
            SamlSpServerHost self = this;
            SBXMLSAMLMetadata.TElSAMLEndpoint endpoint = null;
            object disposable;
            // Index 0 is removed until the count reaches zero, because indexes shift after every
            // removal.
            while (FServer.IDPSingleSignOnServiceCount > 0)
            {
                FServer.RemoveIDPSingleSignOnService(0);
            }
            while (FServer.IDPSingleLogoutServiceCount > 0)
            {
                FServer.RemoveIDPSingleLogoutService(0);
            }
            while (FServer.IDPArtifactResolutionServiceCount > 0)
            {
                FServer.RemoveIDPArtifactResolutionService(0);
            }
            while (FServer.IDPAttributeQueryServiceCount > 0)
            {
                FServer.RemoveIDPAttributeQueryService(0);
            }
            int index;
            int last = IdpServices.Count - 1;
            for (index = 0; index <= last; index++)
            {
                SamlServiceCore service = IdpServices.GetServiceInfo(index);
                endpoint = new SBXMLSAMLMetadata.TElSAMLEndpoint();
                endpoint.Location = service.GetLocation();
                endpoint.Binding = SamlBindingConverters.BindingIndexToFlag(service.Binding);
                endpoint._Index = service.Index;
                endpoint.Priority = service.Priority;
                // A non-negative priority makes the new endpoint a default candidate, and -1 does
                // not. Defaults at the same location are then resolved below.
                endpoint.IsDefault = endpoint.Priority >= 0;
                try
                {
                    int kind = service.Service;
                    // Kind 2 goes to the IdP single-logout list, 3 to artifact resolution, 4 to
                    // attribute query and 5 to single sign-on. Each branch adds the endpoint and
                    // skips the unsupported-type throw.
                    if (kind == 2)
                    {
                        int upper = FServer.IDPSingleLogoutServiceCount - 1;
                        for (int existing = 0; existing <= upper; existing++)
                        {
                            // Among default endpoints of one kind at the same location, only the
                            // higher priority stays default; on equal priority the earlier one
                            // keeps it. For example, an existing default at priority 5 and a new
                            // one at 10 leave only the new one default. With the new one at 3,
                            // only the existing one stays default.
                            if (FServer.get_IDPSingleLogoutServices(existing).Location == endpoint.Location && FServer.get_IDPSingleLogoutServices(existing).IsDefault)
                            {
                                if (FServer.get_IDPSingleLogoutServices(existing).Priority < endpoint.Priority)
                                {
                                    FServer.get_IDPSingleLogoutServices(existing).IsDefault = false;
                                }
                                else
                                {
                                    endpoint.IsDefault = false;
                                }
                            }
                        }
                        FServer.AddIDPSingleLogoutService(endpoint);
                        continue;
                    }
                    if (kind == 3)
                    {
                        int upper = FServer.IDPArtifactResolutionServiceCount - 1;
                        for (int existing = 0; existing <= upper; existing++)
                        {
                            if (FServer.get_IDPArtifactResolutionServices(existing).Location == endpoint.Location && FServer.get_IDPArtifactResolutionServices(existing).IsDefault)
                            {
                                if (FServer.get_IDPArtifactResolutionServices(existing).Priority < endpoint.Priority)
                                {
                                    FServer.get_IDPArtifactResolutionServices(existing).IsDefault = false;
                                }
                                else
                                {
                                    endpoint.IsDefault = false;
                                }
                            }
                        }
                        FServer.AddIDPArtifactResolutionService(endpoint);
                        continue;
                    }
                    if (kind == 4)
                    {
                        int upper = FServer.IDPAttributeQueryServiceCount - 1;
                        for (int existing = 0; existing <= upper; existing++)
                        {
                            if (FServer.get_IDPAttributeQueryServices(existing).Location == endpoint.Location && FServer.get_IDPAttributeQueryServices(existing).IsDefault)
                            {
                                if (FServer.get_IDPAttributeQueryServices(existing).Priority < endpoint.Priority)
                                {
                                    FServer.get_IDPAttributeQueryServices(existing).IsDefault = false;
                                }
                                else
                                {
                                    endpoint.IsDefault = false;
                                }
                            }
                        }
                        FServer.AddIDPAttributeQueryService(endpoint);
                        continue;
                    }
                    if (kind == 5)
                    {
                        int upper = FServer.IDPSingleSignOnServiceCount - 1;
                        for (int existing = 0; existing <= upper; existing++)
                        {
                            if (FServer[existing].Location == endpoint.Location && FServer[existing].IsDefault)
                            {
                                if (FServer[existing].Priority < endpoint.Priority)
                                {
                                    FServer[existing].IsDefault = false;
                                }
                                else
                                {
                                    endpoint.IsDefault = false;
                                }
                            }
                        }
                        FServer.AddIDPSingleSignOnService(endpoint);
                        continue;
                    }
                    ValueUtilities.ThrowWithCode(30408716, "IdP endpoint of unsupported type encountered (" + ValueUtilities.IntToString(service.Service) + ")");
                }
                catch (Exception)
                {
                    // The endpoint built in this iteration is disposed before the exception
                    // propagates, so a failed rebuild does not leak it.
                    disposable = endpoint;
                    ValueUtilities.DisposeAndNull(ref disposable);
                    endpoint = (SBXMLSAMLMetadata.TElSAMLEndpoint)disposable;
                    throw;
                }
            }
            endpoint = null;
            // The preferred IdP-to-SP binding starts at flag 16. It changes only when an assertion
            // consumer entry with a priority other than -1 is found below.
            FServer.PreferredIDPToSPBinding = 16;
            int bestPriority = -1;
            FServer.AssertionConsumerService = "";
            FServer.SingleLogoutService = "";
            FServer.ArtifactResolutionService = "";
            FServer.AssertionConsumerServiceBindings = 0;
            FServer.SingleLogoutServiceBindings = 0;
            last = SpServices.Count - 1;
            for (index = 0; index <= last; index++)
            {
                SamlServiceCore service = SpServices.GetServiceInfo(index);
                string location;
                // Locations that are not absolute http or https URLs are joined to the server URL
                // with exactly one slash between them. For example, server URL 'base/' with
                // location 'acs' and server URL 'base' with location '/acs' both give 'base/acs'.
                if (!SBStrUtils.__Global.StringStartsWith(service.Location, "http://") && !SBStrUtils.__Global.StringStartsWith(service.Location, "https://"))
                {
                    location = self.GetUrl();
                    if (SBStrUtils.__Global.StringEndsWith(location, new string('/', 1)))
                    {
                        int locationLength;
                        if (location != null)
                        {
                            locationLength = location.Length;
                        }
                        else
                        {
                            locationLength = 0;
                        }
                        location = ValueUtilities.SubstringSafe(location, ValueUtilities.Zero(), locationLength - 1);
                    }
                    if (!SBStrUtils.__Global.StringStartsWith(service.Location, new string('/', 1)))
                    {
                        location = location + "/";
                    }
                    location = location + service.Location;
                }
                else
                {
                    location = service.Location;
                }
                try
                {
                    int kind = service.Service;
                    if (kind == 2)
                    {
                        string current = FServer.SingleLogoutService;
                        int currentLength;
                        if (current != null)
                        {
                            currentLength = current.Length;
                        }
                        else
                        {
                            currentLength = 0;
                        }
                        // Each SP kind may have one location. Further entries must repeat it
                        // (compared case-insensitively) and only add their binding flag to the
                        // mask; a different location throws 30408717.
                        if (currentLength > 0 && !ValueUtilities.EqualsIgnoreCase(FServer.SingleLogoutService, location))
                        {
                            ValueUtilities.ThrowWithCode(30408717, "Multiple endpoints of the same kind are not supported");
                        }
                        FServer.SingleLogoutService = location;
                        // Binding flags are summed, so each binding is expected once per kind. Two
                        // entries with different bindings at one location give a mask holding both
                        // flags.
                        FServer.SingleLogoutServiceBindings = (short)(FServer.SingleLogoutServiceBindings + SamlBindingConverters.BindingIndexToFlag(service.Binding));
                        continue;
                    }
                    if (kind == 3)
                    {
                        string current = FServer.ArtifactResolutionService;
                        int currentLength;
                        if (current != null)
                        {
                            currentLength = current.Length;
                        }
                        else
                        {
                            currentLength = 0;
                        }
                        if (currentLength > 0 && !ValueUtilities.EqualsIgnoreCase(FServer.ArtifactResolutionService, location))
                        {
                            ValueUtilities.ThrowWithCode(30408717, "Multiple endpoints of the same kind are not supported");
                        }
                        // Artifact resolution accepts only binding index 1, the SOAP binding
                        // according to the error text. Its bindings mask is not set in this
                        // method.
                        if (service.Binding != 1)
                        {
                            ValueUtilities.ThrowWithCode(30408706, "Only SOAP bindings are supported for ArtifactResolutionService endpoints");
                        }
                        FServer.ArtifactResolutionService = location;
                        continue;
                    }
                    if (kind == 1)
                    {
                        string current = FServer.AssertionConsumerService;
                        int currentLength;
                        if (current != null)
                        {
                            currentLength = current.Length;
                        }
                        else
                        {
                            currentLength = 0;
                        }
                        if (currentLength > 0 && !ValueUtilities.EqualsIgnoreCase(FServer.AssertionConsumerService, location))
                        {
                            ValueUtilities.ThrowWithCode(30408717, "Multiple endpoints of the same kind are not supported");
                        }
                        FServer.AssertionConsumerService = location;
                        FServer.AssertionConsumerServiceBindings = (short)(FServer.AssertionConsumerServiceBindings + SamlBindingConverters.BindingIndexToFlag(service.Binding));
                        // The assertion consumer entry with the highest priority other than -1
                        // chooses the preferred binding, and ties keep the first entry. For
                        // example, entries with priority 0 and binding A and priority 5 and
                        // binding B pick B.
                        if (service.Priority != -1 && service.Priority > bestPriority)
                        {
                            bestPriority = service.Priority;
                            FServer.PreferredIDPToSPBinding = SamlBindingConverters.BindingIndexToFlag(service.Binding);
                        }
                        continue;
                    }
                    ValueUtilities.ThrowWithCode(30408716, "SP endpoint of unsupported type encountered (" + ValueUtilities.IntToString(service.Service) + ")");
                }
                catch (Exception)
                {
                    disposable = endpoint;
                    ValueUtilities.DisposeAndNull(ref disposable);
                    endpoint = (SBXMLSAMLMetadata.TElSAMLEndpoint)disposable;
                    throw;
                }
            }
            // Flag bit 65536 turns on signing of authn requests, 262144 of logout requests and
            // 131072 of artifact resolve requests. ReloadEndpoints sets the same bits from the
            // server.
            FServer.SignAuthnRequests = (self.GetArtifacts().flags & 65536) == 65536;
            FServer.SignLogoutRequests = (self.GetArtifacts().flags & 262144) == 262144;
            FServer.SignArtifactResolveRequests = (self.GetArtifacts().flags & 131072) == 131072;
            int entityIdLength;
            if (MetadataSourceRef.EntityId != null)
            {
                entityIdLength = MetadataSourceRef.EntityId.Length;
            }
            else
            {
                entityIdLength = 0;
            }
            // A non-empty entity id from the metadata source becomes the metadata URL. Otherwise
            // the server's current metadata URL is assigned back unchanged.
            if (entityIdLength > 0)
            {
                FServer.MetadataURL = MetadataSourceRef.EntityId;
            }
            else
            {
                FServer.MetadataURL = self.GetMetadataUrl();
            }
            int orgNameLength;
            if (MetadataSourceRef.OrganizationName != null)
            {
                orgNameLength = MetadataSourceRef.OrganizationName.Length;
            }
            else
            {
                orgNameLength = 0;
            }
            // Each organization and contact value is overwritten only when the metadata source
            // holds a non-empty value, so values set through config survive an empty source.
            if (orgNameLength > 0)
            {
                OrganizationName = MetadataSourceRef.OrganizationName;
            }
            int orgDisplayNameLength;
            if (MetadataSourceRef.OrganizationDisplayName != null)
            {
                orgDisplayNameLength = MetadataSourceRef.OrganizationDisplayName.Length;
            }
            else
            {
                orgDisplayNameLength = 0;
            }
            if (orgDisplayNameLength > 0)
            {
                OrganizationDisplayName = MetadataSourceRef.OrganizationDisplayName;
            }
            int orgUrlLength;
            if (MetadataSourceRef.OrganizationUrl != null)
            {
                orgUrlLength = MetadataSourceRef.OrganizationUrl.Length;
            }
            else
            {
                orgUrlLength = 0;
            }
            if (orgUrlLength > 0)
            {
                OrganizationUrl = MetadataSourceRef.OrganizationUrl;
            }
            int orgLangLength;
            if (MetadataSourceRef.OrganizationLang != null)
            {
                orgLangLength = MetadataSourceRef.OrganizationLang.Length;
            }
            else
            {
                orgLangLength = 0;
            }
            if (orgLangLength > 0)
            {
                OrganizationLang = MetadataSourceRef.OrganizationLang;
            }
            int contactLength;
            if (MetadataSourceRef.ContactPerson != null)
            {
                contactLength = MetadataSourceRef.ContactPerson.Length;
            }
            else
            {
                contactLength = 0;
            }
            if (contactLength > 0)
            {
                ContactPersonSetting = MetadataSourceRef.ContactPerson;
            }
        }

        /// <summary>
        /// Copies FServer's configuration back into the settings after metadata was loaded.
        /// reloadIdp rebuilds IdpServices from the server's IdP endpoint lists and resets the local
        /// entity. reloadSp rebuilds SpServices, certificates, issuer, request-signing flags and
        /// metadata URL. The affected lists are cleared first, so the server's state replaces the
        /// earlier settings instead of merging with them.
        /// </summary>
        protected internal void ReloadEndpoints(bool reloadSp, bool reloadIdp)
        {
            SamlSpServerHost self = this;
            if (reloadIdp)
            {
                IdpServices.Clear();
                LocalEntity.Reset();
            }
            if (reloadSp)
            {
                SpServices.Clear();
                MetadataSourceRef.Reset();
                self.SetSigningCertificate(null);
                self.SetEncryptionCertificate(null);
                self.SetMetaSigningCertificate(null);
            }
            int index, priority;
            string baseUrl = FServer.URL;
            if (reloadIdp)
            {
                int last = FServer.IDPSingleSignOnServiceCount - 1;
                for (index = 0; index <= last; index++)
                {
                    if (FServer[index].IsDefault)
                    {
                        // Default endpoints come back with priority 10 and the others with -1. A
                        // later RebuildEndpoints maps these to the same default flags, since it
                        // treats any non-negative priority as a default candidate.
                        priority = 10;
                    }
                    else
                    {
                        priority = -1;
                    }
                    // Each endpoint location is combined with the server URL through
                    // ComposeEndpointURL. The kind, binding index and the endpoint's own index are
                    // kept.
                    self.AddIdpService(5, SamlBindingConverters.BindingFlagToIndex(FServer[index].Binding), SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, FServer[index].Location), priority, FServer[index]._Index);
                }
                last = FServer.IDPSingleLogoutServiceCount - 1;
                for (index = 0; index <= last; index++)
                {
                    if (FServer.get_IDPSingleLogoutServices(index).IsDefault)
                    {
                        priority = 10;
                    }
                    else
                    {
                        priority = -1;
                    }
                    self.AddIdpService(2, SamlBindingConverters.BindingFlagToIndex(FServer.get_IDPSingleLogoutServices(index).Binding), SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, FServer.get_IDPSingleLogoutServices(index).Location), priority, FServer.get_IDPSingleLogoutServices(index)._Index);
                }
                last = FServer.IDPArtifactResolutionServiceCount - 1;
                for (index = 0; index <= last; index++)
                {
                    if (FServer.get_IDPArtifactResolutionServices(index).IsDefault)
                    {
                        priority = 10;
                    }
                    else
                    {
                        priority = -1;
                    }
                    self.AddIdpService(3, SamlBindingConverters.BindingFlagToIndex(FServer.get_IDPArtifactResolutionServices(index).Binding), SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, FServer.get_IDPArtifactResolutionServices(index).Location), priority, FServer.get_IDPArtifactResolutionServices(index)._Index);
                }
                last = FServer.IDPAttributeQueryServiceCount - 1;
                for (index = 0; index <= last; index++)
                {
                    if (FServer.get_IDPAttributeQueryServices(index).IsDefault)
                    {
                        priority = 10;
                    }
                    else
                    {
                        priority = -1;
                    }
                    self.AddIdpService(4, SamlBindingConverters.BindingFlagToIndex(FServer.get_IDPAttributeQueryServices(index).Binding), SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, FServer.get_IDPAttributeQueryServices(index).Location), priority, FServer.get_IDPAttributeQueryServices(index)._Index);
                }
            }
            if (reloadSp)
            {
                string endpointUrl;
                int length;
                if (FServer.AssertionConsumerService != null)
                {
                    length = FServer.AssertionConsumerService.Length;
                }
                else
                {
                    length = 0;
                }
                if (length > 0)
                {
                    endpointUrl = SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, FServer.AssertionConsumerService);
                    // Binding flags 8, 16 and 32 in the server's mask become separate SP entries
                    // with binding indexes 3, 4 and 5, each with priority and index -1. For
                    // example, a mask of 24 yields two assertion consumer entries, with indexes 3
                    // and 4.
                    if ((8 & FServer.AssertionConsumerServiceBindings) == 8)
                    {
                        self.AddEndpoint(1, 3, endpointUrl, -1, -1);
                    }
                    if ((16 & FServer.AssertionConsumerServiceBindings) == 16)
                    {
                        self.AddEndpoint(1, 4, endpointUrl, -1, -1);
                    }
                    if ((32 & FServer.AssertionConsumerServiceBindings) == 32)
                    {
                        self.AddEndpoint(1, 5, endpointUrl, -1, -1);
                    }
                }
                if (FServer.SingleLogoutService != null)
                {
                    length = FServer.SingleLogoutService.Length;
                }
                else
                {
                    length = 0;
                }
                if (length > 0)
                {
                    endpointUrl = SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, FServer.SingleLogoutService);
                    if ((8 & FServer.SingleLogoutServiceBindings) == 8)
                    {
                        self.AddEndpoint(2, 3, endpointUrl, -1, -1);
                    }
                    if ((16 & FServer.SingleLogoutServiceBindings) == 16)
                    {
                        self.AddEndpoint(2, 4, endpointUrl, -1, -1);
                    }
                    if ((32 & FServer.SingleLogoutServiceBindings) == 32)
                    {
                        self.AddEndpoint(2, 5, endpointUrl, -1, -1);
                    }
                }
                if (FServer.ArtifactResolutionService != null)
                {
                    length = FServer.ArtifactResolutionService.Length;
                }
                else
                {
                    length = 0;
                }
                if (length > 0)
                {
                    endpointUrl = SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, FServer.ArtifactResolutionService);
                    // For artifact resolution only binding flag 2 is checked, and it becomes one
                    // entry with binding index 1.
                    if ((2 & FServer.ArtifactResolutionServiceBindings) == 2)
                    {
                        self.AddEndpoint(3, 1, endpointUrl, -1, -1);
                    }
                }
                object disposable;
                byte[] certificateData;
                int certificateLength;
                CertificateEntry certificate;
                if (FServer.EncryptionCertificate != null)
                {
                    // The server's certificate bytes are copied into a temporary CertificateEntry.
                    // The setter copies that entry into the host's holder, so the temporary is
                    // disposed in finally.
                    certificateData = SBBufferUtils.__Global.CloneArrayPtr(FServer.EncryptionCertificate.CertificateBinary, 0, FServer.EncryptionCertificate.CertificateSize);
                    if (certificateData != null)
                    {
                        certificateLength = certificateData.Length;
                    }
                    else
                    {
                        certificateLength = 0;
                    }
                    certificate = new CertificateEntry(certificateData, 0, certificateLength);
                    try
                    {
                        self.SetEncryptionCertificate(certificate);
                    }
                    finally
                    {
                        disposable = certificate;
                        ValueUtilities.DisposeAndNull(ref disposable);
                    }
                }
                if (FServer.SigningCertificate != null)
                {
                    certificateData = SBBufferUtils.__Global.CloneArrayPtr(FServer.SigningCertificate.CertificateBinary, 0, FServer.SigningCertificate.CertificateSize);
                    if (certificateData != null)
                    {
                        certificateLength = certificateData.Length;
                    }
                    else
                    {
                        certificateLength = 0;
                    }
                    certificate = new CertificateEntry(certificateData, 0, certificateLength);
                    try
                    {
                        self.SetSigningCertificate(certificate);
                    }
                    finally
                    {
                        disposable = certificate;
                        ValueUtilities.DisposeAndNull(ref disposable);
                    }
                }
                if (FServer.MetaSigningCertificate != null)
                {
                    certificateData = SBBufferUtils.__Global.CloneArrayPtr(FServer.MetaSigningCertificate.CertificateBinary, 0, FServer.MetaSigningCertificate.CertificateSize);
                    if (certificateData != null)
                    {
                        certificateLength = certificateData.Length;
                    }
                    else
                    {
                        certificateLength = 0;
                    }
                    certificate = new CertificateEntry(certificateData, 0, certificateLength);
                    try
                    {
                        self.SetMetaSigningCertificate(certificate);
                    }
                    finally
                    {
                        disposable = certificate;
                        ValueUtilities.DisposeAndNull(ref disposable);
                    }
                }
                self.SetIssuer(FServer.Issuer);
                if (FServer.SignAuthnRequests)
                {
                    // Flags are only ever set here, never cleared, so a bit already present in the
                    // artifacts stays set even when the loaded server has that switch off.
                    self.GetArtifacts().flags = self.GetArtifacts().flags | 65536;
                }
                if (FServer.SignLogoutRequests)
                {
                    self.GetArtifacts().flags = self.GetArtifacts().flags | 262144;
                }
                if (FServer.SignArtifactResolveRequests)
                {
                    self.GetArtifacts().flags = self.GetArtifacts().flags | 131072;
                }
                self.SetMetadataUrl(SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, FServer.MetadataURL));
            }
        }

        /// <summary>
        /// Returns the current SP session's id for an SP session thread. It returns an empty string
        /// when the thread is null, of another type, or has no service provider or current session.
        /// </summary>
        protected internal string GetSessionIDFromThread(SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread Thr)
        {
            string sessionId = "";
            if (Thr is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && (Thr as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider != null && (Thr as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession != null)
            {
                sessionId = (Thr as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession.Session;
            }
            return sessionId;
        }

        /// <summary>
        /// Guards calls that need a running listener, throwing code 1048579 when FServer is not
        /// active.
        /// </summary>
        protected internal void EnsureActive()
        {
            if (!FServer.Active)
            {
                ValueUtilities.ThrowWithCode(1048579, "The server is not active");
            }
        }

        /// <summary>
        /// Maps a library endpoint to its position in IdpServices. It returns the first entry with
        /// the same service kind, a case-insensitively equal location and the same binding (after
        /// flag-to-index conversion), or -1 when none matches.
        /// </summary>
        protected internal int GetOuterIdPServiceIndex(int Service, SBXMLSAMLMetadata.TElSAMLEndpoint Endpoint)
        {
            int index;
            int result = -1;
            int last = IdpServices.Count - 1;
            for (index = 0; index <= last; index++)
            {
                if (IdpServices[index].Service == Service && ValueUtilities.EqualsIgnoreCase(IdpServices[index].Location, Endpoint.Location) && IdpServices[index].Binding == SamlBindingConverters.BindingFlagToIndex(Endpoint.Binding))
                {
                    result = index;
                    break;
                }
            }
            return result;
        }

        public bool IsServerActive()
        {
            bool active = FServer.Active;
            return active;
        }

        public string GetBasePath()
        {
            string basePath = FDiskAdapter.BasePath;
            return basePath;
        }

        public void SetBasePath(string basePath)
        {
            FDiskAdapter.BasePath = basePath;
        }

        public string GetHost()
        {
            string host = FServer.Host;
            return host;
        }

        public void SetHost(string host)
        {
            FServer.Host = host;
        }

        public string GetUrl()
        {
            string url = FServer.URL;
            return url;
        }

        public void SetUrl(string url)
        {
            FServer.URL = url;
        }

        /// <summary>
        /// Joins the server's protected resources, following each with the list delimiter, and then
        /// removes the trailing delimiter. For example, with a CRLF delimiter and resources /a and
        /// /b the loop builds '/a' CRLF '/b' CRLF, which is 10 characters, and the remove call gets
        /// index 8, where the last delimiter starts.
        /// </summary>
        public string GetProtectedResources()
        {
            int index;
            string result = "";
            int last = FServer.ProtectedResources.Count - 1;
            for (index = 0; index <= last; index++)
            {
                result = result + FServer.ProtectedResources[index] + ListDelimiterValue;
            }
            int resultLength;
            if (result != null)
            {
                resultLength = result.Length;
            }
            else
            {
                resultLength = 0;
            }
            result = SBStrUtils.__Global.StringRemove(result, resultLength - (last >= 0 ? ListDelimiterValue.Length : 1));
            return result;
        }

        /// <summary>
        /// Replaces the server's protected-resource list with the split input. When the delimiter
        /// is ';', commas are accepted as well and turned into ';' before splitting; any other
        /// delimiter is matched as a whole string. For example, with ';' as delimiter, '/a,/b;/c'
        /// gives three entries.
        /// </summary>
        public void SetProtectedResources(string resources)
        {
            string normalized;
            string[] parts;
            if (ListDelimiterValue == new string(';', 1))
            {
                normalized = SBStrUtils.__Global.StringReplace(resources, new string(',', 1), new string(';', 1));
                parts = SBStrUtils.__Global.StringSplit(normalized, ';', true);
            }
            else
            {
                parts = ValueUtilities.SplitByString(resources, ListDelimiterValue, true);
            }
            FServer.ProtectedResources.Clear();
            if (parts != null)
            {
                for (int index = 0; index < parts.Length; index++)
                {
                    FServer.ProtectedResources.Add(parts[index]);
                }
            }
        }

        public int GetPort()
        {
            int port = FServer.Port;
            return port;
        }

        public void SetPort(int port)
        {
            FServer.Port = port;
        }

        /// <summary>
        /// The base-directory flag is the IsInitialized field. Setting it changes how StartServer
        /// and the header accessors behave, as described at that field.
        /// </summary>
        public bool GetBaseDirectoryFlag()
        {
            bool flag = IsInitialized;
            return flag;
        }

        public void SetBaseDirectoryFlag(bool flag)
        {
            IsInitialized = flag;
        }

        public SamlEntityData GetMetadataSource()
        {
            SamlEntityData source = MetadataSourceRef;
            return source;
        }

        public CertificateList2 GetServerCertStore()
        {
            CertificateList2 store = ServerCertStore;
            return store;
        }

        /// <summary>
        /// Passing the current store or the owned list does nothing. A non-null list is copied into
        /// the owned list, which becomes the store, so later edits to the caller's list are not
        /// seen. Null empties the owned list and sets the store to null. StartServer reads only the
        /// owned list.
        /// </summary>
        public void SetServerCertStore(CertificateList2 store)
        {
            if (store != ServerCertStore && store != LocalServerCerts)
            {
                if (StreamUtils.IsNotNull(store))
                {
                    LocalServerCerts.CopyFrom((ObjectCollection)store);
                    ServerCertStore = LocalServerCerts;
                    return;
                }
                LocalServerCerts.Clear();
                ServerCertStore = null;
            }
        }

        public CertificateList2 GetSigningCertStore()
        {
            CertificateList2 store = SigningCertStore;
            return store;
        }

        /// <summary>
        /// Same copy-in rules as SetServerCertStore, applied to the signing list. An empty or null
        /// store also keeps signing handlers from getting the native signing storage.
        /// </summary>
        public void SetSigningCertStore(CertificateList2 store)
        {
            if (store != SigningCertStore && store != SigningCertsLocal)
            {
                if (StreamUtils.IsNotNull(store))
                {
                    SigningCertsLocal.CopyFrom((ObjectCollection)store);
                    SigningCertStore = SigningCertsLocal;
                    return;
                }
                SigningCertsLocal.Clear();
                SigningCertStore = null;
            }
        }

        public CertificateEntry GetSigningCertificate()
        {
            CertificateEntry certificate = SigningCertificate;
            return certificate;
        }

        /// <summary>
        /// Copies the given certificate into the ServerCertificate holder and points
        /// SigningCertificate at it. Null invalidates the holder's native certificate and clears
        /// the reference. The comparison is by reference, so passing back the object
        /// GetSigningCertificate returned is a no-op.
        /// </summary>
        public void SetSigningCertificate(CertificateEntry certificate)
        {
            if (certificate != SigningCertificate)
            {
                if (StreamUtils.IsNotNull(certificate))
                {
                    ServerCertificate.CopyFrom((CloneableItem)certificate);
                    SigningCertificate = ServerCertificate;
                    return;
                }
                if (ServerCertificate.NativeCertificate != null)
                {
                    ServerCertificate.NativeCertificate.Invalidate();
                }
                SigningCertificate = null;
            }
        }

        public CertificateEntry GetEncryptionCertificate()
        {
            CertificateEntry certificate = EncryptionCertificateRef;
            return certificate;
        }

        /// <summary>
        /// Same holder pattern as SetSigningCertificate, using the EncryptionCertificate holder and
        /// the EncryptionCertificateRef reference.
        /// </summary>
        public void SetEncryptionCertificate(CertificateEntry certificate)
        {
            if (certificate != EncryptionCertificateRef)
            {
                if (StreamUtils.IsNotNull(certificate))
                {
                    EncryptionCertificate.CopyFrom((CloneableItem)certificate);
                    EncryptionCertificateRef = EncryptionCertificate;
                    return;
                }
                if (EncryptionCertificate.NativeCertificate != null)
                {
                    EncryptionCertificate.NativeCertificate.Invalidate();
                }
                EncryptionCertificateRef = null;
            }
        }

        public CertificateEntry GetMetaSigningCertificate()
        {
            CertificateEntry certificate = MetaSigningCertificate;
            return certificate;
        }

        /// <summary>
        /// Same holder pattern for the metadata-signing certificate. Unlike the other setters it
        /// also switches FServer.SignMetadata on whenever a certificate is set and off when it is
        /// cleared.
        /// </summary>
        public void SetMetaSigningCertificate(CertificateEntry certificate)
        {
            if (certificate != MetaSigningCertificate)
            {
                if (StreamUtils.IsNotNull(certificate))
                {
                    MetaSigningCertificateHolder.CopyFrom((CloneableItem)certificate);
                    MetaSigningCertificate = MetaSigningCertificateHolder;
                }
                else
                {
                    if (MetaSigningCertificateHolder.NativeCertificate != null)
                    {
                        MetaSigningCertificateHolder.NativeCertificate.Invalidate();
                    }
                    MetaSigningCertificate = null;
                }
                FServer.SignMetadata = MetaSigningCertificate != null;
            }
        }

        public string GetMetadataUrl()
        {
            string url = FServer.MetadataURL;
            return url;
        }

        public void SetMetadataUrl(string url)
        {
            FServer.MetadataURL = url;
        }

        public string GetLogoutPage()
        {
            string page = FServer.LogoutPage;
            return page;
        }

        public void SetLogoutPage(string page)
        {
            FServer.LogoutPage = page;
        }

        public string GetIssuer()
        {
            string issuer = FServer.Issuer;
            return issuer;
        }

        public void SetIssuer(string issuer)
        {
            FServer.Issuer = issuer;
        }

        public string GetRedirectOnLogoutPage()
        {
            string page = FServer.RedirectOnLogoutPage;
            return page;
        }

        public void SetRedirectOnLogoutPage(string page)
        {
            FServer.RedirectOnLogoutPage = page;
        }

        /// <summary>
        /// The binding mask is shown and accepted as names by SamlBindingConverters, so these
        /// strings and the numeric masks used by RebuildEndpoints describe the same server fields.
        /// </summary>
        public string GetSingleLogoutBindings()
        {
            string bindings = SamlBindingConverters.FormatBindingNames(FServer.SingleLogoutServiceBindings);
            return bindings;
        }

        public void SetSingleLogoutBindings(string bindings)
        {
            FServer.SingleLogoutServiceBindings = SamlBindingConverters.ParseBindingNames(bindings);
        }

        public string GetAssertionConsumerBindings()
        {
            string bindings = SamlBindingConverters.FormatBindingNames(FServer.AssertionConsumerServiceBindings);
            return bindings;
        }

        public void SetAssertionConsumerBindings(string bindings)
        {
            FServer.AssertionConsumerServiceBindings = SamlBindingConverters.ParseBindingNames(bindings);
        }

        public SocketSettingsStore GetServerOptions()
        {
            SocketSettingsStore settings = ServerSettings;
            return settings;
        }

        public TlsSettingsData GetServerProfile()
        {
            TlsSettingsData profile = ServerProfileRef;
            return profile;
        }

        public ExternalCryptoSettings GetDetails()
        {
            ExternalCryptoSettings details = DetailsRef;
            return details;
        }

        public int GetClientAuthLevel()
        {
            int level = ClientAuthLevel;
            return level;
        }

        public void SetClientAuthLevel(int level)
        {
            ClientAuthLevel = level;
        }

        public int GetHandshakeTimeout()
        {
            int timeout = FServer.HandshakeTimeout;
            return timeout;
        }

        public void SetHandshakeTimeout(int timeout)
        {
            FServer.HandshakeTimeout = timeout;
        }

        public ConnectionInfoCore GetCurrentConnection()
        {
            ConnectionInfoCore connection = CurrentConnection;
            return connection;
        }

        public CertificateList2 GetConnectionCertificates()
        {
            CertificateList2 certificates = ConnectionCertificates;
            return certificates;
        }

        public CryptoKey2 GetSigningKey()
        {
            CryptoKey2 key = SigningKeyRef;
            return key;
        }

        /// <summary>
        /// Same holder pattern for the signing key. Null invalidates the held native key and clears
        /// SigningKeyRef.
        /// </summary>
        public void SetSigningKey(CryptoKey2 key)
        {
            if (key != SigningKeyRef)
            {
                if (StreamUtils.IsNotNull(key))
                {
                    SigningKeyHolder.CopyFrom((CloneableItem)key);
                    SigningKeyRef = SigningKeyHolder;
                    return;
                }
                if (SigningKeyHolder.NativeKey != null)
                {
                    SigningKeyHolder.NativeKey.Invalidate();
                }
                SigningKeyRef = null;
            }
        }

        /// <summary>
        /// Used by the Initiate and Process methods to report their outcome. Without a sink the
        /// result is only returned to the caller.
        /// </summary>
        public void FireProcessingCompleted(long connectionId, string sessionId, string tag, int result, string response, bool redirect)
        {
            if (EventSink != null)
            {
                EventSink.FireProcessingCompleted(connectionId, sessionId, tag, result, response, redirect);
            }
        }

        /// <summary>
        /// Case-insensitive lookup of extra settings. Values come from FServer, from this class's
        /// fields or from the memory session manager, and are formatted by the converter from
        /// GetConverter. Unknown names fall through to the base class.
        /// </summary>
        protected internal override string GetConfig(string name)
        {
            string result;
            if (ValueUtilities.EqualsIgnoreCase(name, "SendBufferSize"))
            {
                result = GetConverter().FormatLong(FServer.SendBufferSize);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "ServerName"))
            {
                result = GetConverter().FormatString(FServer.ServerName);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "MaxIssueInstantTimeDiff"))
            {
                result = GetConverter().FormatLong(FServer.MaxIssueInstantTimeDiff);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "PortRangeFrom"))
            {
                result = GetConverter().FormatLong(FServer.PortRangeFrom);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "PortRangeTo"))
            {
                result = GetConverter().FormatLong(FServer.PortRangeTo);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "BoundPort"))
            {
                // BoundPort is read from the server here but has no branch in SetConfig, so a set
                // request for it reaches the base class.
                result = GetConverter().FormatLong(FServer.BoundPort);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "SessionTTL"))
            {
                result = GetConverter().FormatLong(FServer.SessionTTL);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "SessionTimeout"))
            {
                result = GetConverter().FormatLong(FServer.SessionTimeout);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "HandshakeTimeout"))
            {
                result = GetConverter().FormatLong(FServer.HandshakeTimeout);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
            {
                result = GetConverter().FormatString(TempPathValue);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "DualStack"))
            {
                result = GetConverter().FormatBool(DualStackEnabled);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "OrganizationName"))
            {
                result = GetConverter().FormatString(OrganizationName);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "OrganizationDisplayName"))
            {
                result = GetConverter().FormatString(OrganizationDisplayName);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "OrganizationURL"))
            {
                result = GetConverter().FormatString(OrganizationUrl);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "OrganizationLang"))
            {
                result = GetConverter().FormatString(OrganizationLang);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "UseZeroIndexForDefaultServices"))
            {
                result = GetConverter().FormatBool(FServer.UseZeroIndexForDefaultServices);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "ContactPerson"))
            {
                result = GetConverter().FormatString(ContactPersonSetting);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "AttributeConsumingService"))
            {
                result = GetConverter().FormatString(AttributeConsumingSetting);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "WantAssertionsSigned"))
            {
                result = GetConverter().FormatBool(FServer.WantAssertionsSigned);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureAlgorithm"))
            {
                result = GetConverter().FormatString(FServer.SignatureAlgorithm);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "IDPSSO"))
            {
                result = GetConverter().FormatString(IdpSsoSetting);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "IDPSLS"))
            {
                result = GetConverter().FormatString(IdpSlsSetting);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "IDPARS"))
            {
                result = GetConverter().FormatString(IdpArsSetting);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "IDPAQS"))
            {
                result = GetConverter().FormatString(IdpAqsSetting);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "SAMLAction"))
            {
                result = GetConverter().FormatString(SamlActionSetting);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "SAMLResourceProtected"))
            {
                result = GetConverter().FormatBool(SamlResourceProtected);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "SAMLResourceSpecial"))
            {
                result = GetConverter().FormatBool(SamlResourceSpecial);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "SAMLBuffer"))
            {
                // The buffer is turned into text with ValueUtilities' binary conversion; a null
                // buffer counts as length 0.
                ComponentBase.ValueConverter converter = GetConverter();
                byte[] data = SamlBuffer;
                int offset = 0;
                int length;
                if (SamlBuffer != null)
                {
                    length = SamlBuffer.Length;
                }
                else
                {
                    length = 0;
                }
                result = converter.FormatString(ValueUtilities.BinaryToString(data, offset, length));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "SAMLString"))
            {
                result = GetConverter().FormatString(SBStrUtils.__Global.UTF8ToStr(SamlBuffer));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "SessionStickAroundTime"))
            {
                // The cast relies on the constructor having created a TElMemorySessionManager; the
                // two session options below both depend on that.
                SBXMLSAMLCommon.TElMemorySessionManager memoryManager = FSessionMgr as SBXMLSAMLCommon.TElMemorySessionManager;
                result = GetConverter().FormatLong(memoryManager.DisposedStickAroundTime);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreSessionRefCountsWhenDisposing"))
            {
                SBXMLSAMLCommon.TElMemorySessionManager memoryManager = FSessionMgr as SBXMLSAMLCommon.TElMemorySessionManager;
                result = GetConverter().FormatBool(memoryManager.IgnoreRefCountsWhenDisposing);
            }
            else
            {
                result = base.GetConfig(name);
            }
            return result;
        }

        /// <summary>
        /// Counterpart to GetConfig. Integers go through ParseIntValue, booleans through
        /// ParseBoolValue and strings through FormatRaw. Values written to host fields affect the
        /// server only when StartServer or a metadata handler reads them. Unknown names go to the
        /// base class.
        /// </summary>
        protected internal override void SetConfig(string name, string value)
        {
            if (ValueUtilities.EqualsIgnoreCase(name, "SendBufferSize"))
            {
                FServer.SendBufferSize = GetConverter().ParseIntValue(value);
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "ServerName"))
            {
                FServer.ServerName = GetConverter().FormatRaw(value);
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "MaxIssueInstantTimeDiff"))
            {
                FServer.MaxIssueInstantTimeDiff = GetConverter().ParseIntValue(value);
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "PortRangeFrom"))
            {
                FServer.PortRangeFrom = GetConverter().ParseIntValue(value);
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "PortRangeTo"))
            {
                FServer.PortRangeTo = GetConverter().ParseIntValue(value);
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "SessionTTL"))
            {
                FServer.SessionTTL = GetConverter().ParseIntValue(value);
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "SessionTimeout"))
            {
                FServer.SessionTimeout = GetConverter().ParseIntValue(value);
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "HandshakeTimeout"))
            {
                FServer.HandshakeTimeout = GetConverter().ParseIntValue(value);
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
            {
                TempPathValue = GetConverter().FormatRaw(value);
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "DualStack"))
            {
                DualStackEnabled = GetConverter().ParseBoolValue(value);
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "OrganizationName"))
            {
                OrganizationName = GetConverter().FormatRaw(value);
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "OrganizationDisplayName"))
            {
                OrganizationDisplayName = GetConverter().FormatRaw(value);
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "OrganizationURL"))
            {
                OrganizationUrl = GetConverter().FormatRaw(value);
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "OrganizationLang"))
            {
                OrganizationLang = GetConverter().FormatRaw(value);
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "UseZeroIndexForDefaultServices"))
            {
                FServer.UseZeroIndexForDefaultServices = GetConverter().ParseBoolValue(value);
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "ContactPerson"))
            {
                ContactPersonSetting = GetConverter().FormatRaw(value);
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "AttributeConsumingService"))
            {
                AttributeConsumingSetting = GetConverter().FormatRaw(value);
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "WantAssertionsSigned"))
            {
                FServer.WantAssertionsSigned = GetConverter().ParseBoolValue(value);
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "SignatureAlgorithm"))
            {
                FServer.SignatureAlgorithm = GetConverter().FormatRaw(value);
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "IDPSSO"))
            {
                IdpSsoSetting = GetConverter().FormatRaw(value);
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "IDPSLS"))
            {
                IdpSlsSetting = GetConverter().FormatRaw(value);
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "IDPARS"))
            {
                IdpArsSetting = GetConverter().FormatRaw(value);
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "IDPAQS"))
            {
                IdpAqsSetting = GetConverter().FormatRaw(value);
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "SAMLAction"))
            {
                SamlActionSetting = GetConverter().FormatRaw(value);
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "SAMLResourceProtected"))
            {
                SamlResourceProtected = GetConverter().ParseBoolValue(value);
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "SAMLResourceSpecial"))
            {
                SamlResourceSpecial = GetConverter().ParseBoolValue(value);
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "SAMLBuffer"))
            {
                // SAMLBuffer and SAMLString write the same buffer, so whichever is set last wins.
                SamlBuffer = ValueUtilities.StringToBinary(GetConverter().FormatRaw(value));
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "SAMLString"))
            {
                SamlBuffer = SBStrUtils.__Global.StrToUTF8(GetConverter().FormatRaw(value));
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "SessionStickAroundTime"))
            {
                SBXMLSAMLCommon.TElMemorySessionManager memoryManager = FSessionMgr as SBXMLSAMLCommon.TElMemorySessionManager;
                memoryManager.DisposedStickAroundTime = GetConverter().ParseIntValue(value);
                return;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreSessionRefCountsWhenDisposing"))
            {
                SBXMLSAMLCommon.TElMemorySessionManager memoryManager = FSessionMgr as SBXMLSAMLCommon.TElMemorySessionManager;
                memoryManager.IgnoreRefCountsWhenDisposing = GetConverter().ParseBoolValue(value);
                return;
            }
            base.SetConfig(name, value);
        }

        /// <summary>
        /// The base state is cleared before ResetServer rebuilds the server, so the reset sees
        /// already-cleared inherited settings.
        /// </summary>
        protected internal override void ClearState()
        {
            SamlSpServerHost self = this;
            base.ClearState();
            self.ResetServer();
        }

        /// <summary>
        /// Creates the long-lived collaborators before calling ResetServer, which uses them: the
        /// session manager, cache, adapters, certificate lists, holders and settings objects must
        /// exist by then. FServer starts null and ResetServer creates it. The two store references
        /// start out pointing at the owned lists.
        /// </summary>
        public SamlSpServerHost(object owner, object parent) : base(owner, parent)
        {
            SamlSpServerHost self = this;
            if (owner is ISamlSessionEvents)
            {
                // The owner doubles as the event sink only when it implements the interface;
                // otherwise EventSink stays null and all events are dropped.
                EventSink = (ISamlSessionEvents)owner;
            }
            SBXMLSAMLCore.__Global.Initialize();
            FSessionMgr = new SBXMLSAMLCommon.TElMemorySessionManager();
            FAssertionsOneTimeUseCache = new SBSAMLServiceProvider.TElSAMLMemoryOneTimeUseCache();
            FDiskAdapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
            SessionDataStore = new ArrayCache();
            LocalServerCerts = new CertificateList2();
            ServerCertStore = LocalServerCerts;
            FNativeServerCertificates = new SBCustomCertStorage.TElMemoryCertStorage();
            SigningCertsLocal = new CertificateList2();
            SigningCertStore = SigningCertsLocal;
            FNativeSigningCertificates = new SBCustomCertStorage.TElMemoryCertStorage();
            FServer = null;
            ServerCertificate = new CertificateEntry();
            SigningCertificate = null;
            MetaSigningCertificateHolder = new CertificateEntry();
            MetaSigningCertificate = null;
            EncryptionCertificate = new CertificateEntry();
            EncryptionCertificateRef = null;
            ConnectionCertificates = new CertificateList2();
            CurrentConnection = null;
            SigningKeyHolder = new CryptoKey2();
            SigningKeyRef = null;
            ServerSettings = new SocketSettingsStore();
            ServerProfileRef = new ServerConfigurator();
            DetailsRef = new ExternalCryptoSettings();
            MetadataSourceRef = new SamlEntityData();
            // Changes to the metadata source mark the SP settings as changed through
            // OnSettingsChanged.
            MetadataSourceRef.Changed += new SimpleEventHandler2(OnSettingsChanged);
            self.ResetServer();
            RetrieverRegistrar.GetInstance().EnsureInitialized();
        }

        /// <summary>
        /// Disposes every object the host owns, each through a local ref with the field set to
        /// null. ServerCertStore, SigningCertStore, SigningCertificate, EncryptionCertificateRef,
        /// MetaSigningCertificate and SigningKeyRef alias objects disposed here, so they are not
        /// disposed on their own.
        /// </summary>
        public override void DisposeManaged()
        {
            object disposable = MetadataSourceRef;
            ValueUtilities.DisposeAndNull(ref disposable);
            MetadataSourceRef = (SamlEntityData)disposable;
            disposable = FServer;
            ValueUtilities.DisposeAndNull(ref disposable);
            FServer = (SBSAMLServiceProvider.TElSimpleSAMLSPServer)disposable;
            disposable = FSessionMgr;
            ValueUtilities.DisposeAndNull(ref disposable);
            FSessionMgr = (SBXMLSAMLCommon.TElCustomSessionManager)disposable;
            disposable = FAssertionsOneTimeUseCache;
            ValueUtilities.DisposeAndNull(ref disposable);
            FAssertionsOneTimeUseCache = (SBSAMLServiceProvider.TElSAMLCustomOneTimeUseCache)disposable;
            disposable = FNativeServerCertificates;
            ValueUtilities.DisposeAndNull(ref disposable);
            FNativeServerCertificates = (SBCustomCertStorage.TElMemoryCertStorage)disposable;
            disposable = LocalServerCerts;
            ValueUtilities.DisposeAndNull(ref disposable);
            LocalServerCerts = (CertificateList2)disposable;
            disposable = FNativeSigningCertificates;
            ValueUtilities.DisposeAndNull(ref disposable);
            FNativeSigningCertificates = (SBCustomCertStorage.TElMemoryCertStorage)disposable;
            disposable = SigningCertsLocal;
            ValueUtilities.DisposeAndNull(ref disposable);
            SigningCertsLocal = (CertificateList2)disposable;
            disposable = ServerCertificate;
            ValueUtilities.DisposeAndNull(ref disposable);
            ServerCertificate = (CertificateEntry)disposable;
            disposable = EncryptionCertificate;
            ValueUtilities.DisposeAndNull(ref disposable);
            EncryptionCertificate = (CertificateEntry)disposable;
            disposable = MetaSigningCertificateHolder;
            ValueUtilities.DisposeAndNull(ref disposable);
            MetaSigningCertificateHolder = (CertificateEntry)disposable;
            disposable = FDiskAdapter;
            ValueUtilities.DisposeAndNull(ref disposable);
            FDiskAdapter = (SBDiskFSAdapter.TElDiskFileSystemAdapter)disposable;
            disposable = SessionDataStore;
            ValueUtilities.DisposeAndNull(ref disposable);
            SessionDataStore = (ArrayCache)disposable;
            disposable = ServerSettings;
            ValueUtilities.DisposeAndNull(ref disposable);
            ServerSettings = (SocketSettingsStore)disposable;
            disposable = ServerProfileRef;
            ValueUtilities.DisposeAndNull(ref disposable);
            ServerProfileRef = (ServerConfigurator)disposable;
            disposable = DetailsRef;
            ValueUtilities.DisposeAndNull(ref disposable);
            DetailsRef = (ExternalCryptoSettings)disposable;
            disposable = FEventLock;
            ValueUtilities.DisposeAndNull(ref disposable);
            FEventLock = (SBSharedResource.TElSharedResource)disposable;
            disposable = CurrentConnection;
            ValueUtilities.DisposeAndNull(ref disposable);
            CurrentConnection = (ConnectionInfoCore)disposable;
            disposable = ConnectionCertificates;
            ValueUtilities.DisposeAndNull(ref disposable);
            ConnectionCertificates = (CertificateList2)disposable;
            disposable = SigningKeyHolder;
            ValueUtilities.DisposeAndNull(ref disposable);
            SigningKeyHolder = (CryptoKey2)disposable;
            base.DisposeManaged();
        }

        /// <summary>
        /// AcquireHost and ReleaseHost both route to the shared factory calls below, using this
        /// type's converter instance.
        /// </summary>
        public static void AcquireHost()
        {
            SamlSpServerHost.AcquireShared(SamlSpServerHost.HostFactory.Instance91);
        }

        public static void ReleaseHost()
        {
            SamlSpServerHost.ReleaseShared(SamlSpServerHost.HostFactory.Instance91);
        }

        /// <summary>
        /// Appends an SP endpoint with an empty entity id and marks the SP settings changed. It
        /// takes effect on FServer at the next RebuildEndpoints.
        /// </summary>
        public void AddEndpoint(int service, int binding, string location, int priority, int index)
        {
            SamlServiceCore endpoint = new SamlServiceCore();
            endpoint.Service = service;
            endpoint.Binding = binding;
            endpoint.Location = location;
            endpoint.Priority = priority;
            endpoint.Index = index;
            endpoint.EntityId = "";
            SpServices.Add(endpoint);
            SpChanged = true;
        }

        /// <summary>
        /// Case-insensitive read of the contact and organization settings by name. Unknown names
        /// return an empty string.
        /// </summary>
        public string GetContactOrganizationValue(string name)
        {
            string result;
            if (SBStrUtils.__Global.StringEquals(name, "ContactPerson", true))
            {
                result = ContactPersonSetting;
            }
            else if (SBStrUtils.__Global.StringEquals(name, "OrganizationName", true))
            {
                result = OrganizationName;
            }
            else if (SBStrUtils.__Global.StringEquals(name, "OrganizationDisplayName", true))
            {
                result = OrganizationDisplayName;
            }
            else if (SBStrUtils.__Global.StringEquals(name, "OrganizationURL", true))
            {
                result = OrganizationUrl;
            }
            else if (SBStrUtils.__Global.StringEquals(name, "OrganizationLang", true))
            {
                result = OrganizationLang;
            }
            else
            {
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Case-insensitive write of the same settings. Unknown names are ignored.
        /// </summary>
        public void SetContactOrganizationValue(string name, string value)
        {
            if (SBStrUtils.__Global.StringEquals(name, "ContactPerson", true))
            {
                ContactPersonSetting = value;
            }
            else if (SBStrUtils.__Global.StringEquals(name, "OrganizationName", true))
            {
                OrganizationName = value;
            }
            else if (SBStrUtils.__Global.StringEquals(name, "OrganizationDisplayName", true))
            {
                OrganizationDisplayName = value;
            }
            else if (SBStrUtils.__Global.StringEquals(name, "OrganizationURL", true))
            {
                OrganizationUrl = value;
            }
            else if (SBStrUtils.__Global.StringEquals(name, "OrganizationLang", true))
            {
                OrganizationLang = value;
            }
        }

        /// <summary>
        /// Looks up a session by id and returns one named property as text. Whenever a session was
        /// found, FindSession is paired with ReleaseSession in finally, including when it is not an
        /// SP session and code 30408719 is thrown. Unknown names return an empty string.
        /// </summary>
        public string GetSessionValue(string sessionId, string name)
        {
            SBXMLSAMLCommon.TElSAMLSession found = FServer.FindSession(sessionId);
            string result = null;
            try
            {
                if (found is SBSAMLServiceProvider.TElSAMLSPSession)
                {
                    SBSAMLServiceProvider.TElSAMLSPSession session = found as SBSAMLServiceProvider.TElSAMLSPSession;
                    if (SBStrUtils.__Global.StringEquals(name, "Stage", true))
                    {
                        result = GetConverter().FormatString(SBSAMLServiceProvider.__Global.SPSessionStageEnumToStr(session.Stage));
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "Authenticated"))
                    {
                        result = GetConverter().FormatBool(session.Stage == SBSAMLServiceProvider.TSBSAMLSPStage.spsResourceSupplied);
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "SAMLSession", true))
                    {
                        result = GetConverter().FormatString(session.SAMLSession);
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "NameID", true))
                    {
                        if (session.NameID is SBXMLSAMLCore.TElSAMLNameIDElement)
                        {
                            result = GetConverter().FormatString((session.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).Value);
                        }
                        else
                        {
                            result = "";
                        }
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "NameIDFormat", true))
                    {
                        if (session.NameID is SBXMLSAMLCore.TElSAMLNameIDElement)
                        {
                            result = GetConverter().FormatString((session.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).Format);
                        }
                        else
                        {
                            result = "";
                        }
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "FormattedNameID", true))
                    {
                        if (session.NameID is SBXMLSAMLCore.TElSAMLNameIDElement)
                        {
                            SBXMLSAMLCore.TElSAMLNameIDElement nameId = session.NameID as SBXMLSAMLCore.TElSAMLNameIDElement;
                            // FormattedNameID combines the NameID's value, format, qualifiers and
                            // SP-provided id into one string through IdentifierElement.Create.
                            result = GetConverter().FormatString(IdentifierElement.Create(nameId.Value, "", nameId.Format, nameId.NameQualifier, nameId.SPNameQualifier, nameId.SPProvidedID));
                        }
                        else
                        {
                            result = "";
                        }
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "SessionIndex", true))
                    {
                        // SessionIndex joins the indexes with the list delimiter and adds none
                        // after the last. For example, indexes i1 and i2 with a CRLF delimiter
                        // give 'i1' CRLF 'i2'.
                        string indexes = "";
                        for (int index = 0; index < session.SessionIndexes.Count; index++)
                        {
                            indexes += session.SessionIndexes[index];
                            if (index != session.SessionIndexes.Count - 1)
                            {
                                indexes += ListDelimiterValue;
                            }
                        }
                        result = GetConverter().FormatString(indexes);
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "Redirected", true))
                    {
                        result = GetConverter().FormatBool(session.Redirected);
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "AuthnRequestID", true))
                    {
                        result = GetConverter().FormatString(session.AuthnRequestID);
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "LogoutRequestID", true))
                    {
                        result = GetConverter().FormatString(session.LogoutRequestID);
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "URL", true))
                    {
                        result = GetConverter().FormatString(session.URL);
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "Session", true))
                    {
                        result = GetConverter().FormatString(session.Session);
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "RelayState", true))
                    {
                        result = GetConverter().FormatString(session.RelayState);
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "Expires", true))
                    {
                        result = GetConverter().FormatString(ValueUtilities.FormatDateTime(session.Expires));
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "UserData", true))
                    {
                        result = GetConverter().FormatString(session.UserData);
                    }
                    else
                    {
                        result = "";
                    }
                }
                else
                {
                    ValueUtilities.ThrowWithCode(30408719, "Session not found (" + sessionId + ")");
                }
            }
            finally
            {
                if (found != null)
                {
                    FServer.ReleaseSession(found);
                }
            }
            return result;
        }

        /// <summary>
        /// Writes one named property of an SP session. When the name is recognized, the changed
        /// session is saved and handed to the sink with connection id -1. Unknown names change
        /// nothing and fire nothing. The find/release pairing matches GetSessionValue.
        /// </summary>
        public void SetSessionValue(string sessionId, string name, string value)
        {
            SBXMLSAMLCommon.TElSAMLSession found = FServer.FindSession(sessionId);
            try
            {
                if (found is SBSAMLServiceProvider.TElSAMLSPSession)
                {
                    SBSAMLServiceProvider.TElSAMLSPSession session = found as SBSAMLServiceProvider.TElSAMLSPSession;
                    bool changed = true;
                    if (SBStrUtils.__Global.StringEquals(name, "SAMLSession", true))
                    {
                        session.SAMLSession = GetConverter().FormatRaw(value);
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "NameID", true))
                    {
                        // NameID text changes only when the session already has a NameID.
                        // Otherwise the value is dropped, but the session is still saved and
                        // reported below.
                        if (session.NameID != null)
                        {
                            session.NameID.TextValue = GetConverter().FormatRaw(value);
                        }
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "SessionIndex", true))
                    {
                        session.SessionIndexes.Text = GetConverter().FormatRaw(value);
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "Redirected", true))
                    {
                        session.Redirected = GetConverter().ParseBoolValue(value);
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "AuthnRequestID", true))
                    {
                        session.AuthnRequestID = GetConverter().FormatRaw(value);
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "LogoutRequestID", true))
                    {
                        session.LogoutRequestID = GetConverter().FormatRaw(value);
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "URL", true))
                    {
                        session.URL = GetConverter().FormatRaw(value);
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "Session", true))
                    {
                        session.Session = GetConverter().FormatRaw(value);
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "Expires", true))
                    {
                        session.Expires = ValueUtilities.ParseDateTime(GetConverter().FormatRaw(value));
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "RelayState", true))
                    {
                        session.RelayState = GetConverter().FormatRaw(value);
                    }
                    else if (SBStrUtils.__Global.StringEquals(name, "UserData", true))
                    {
                        session.UserData = GetConverter().FormatRaw(value);
                    }
                    else
                    {
                        changed = false;
                    }
                    if (changed && EventSink != null)
                    {
                        string state = session.Save();
                        EventSink.FireSessionStateSave(-1L, sessionId, state);
                    }
                }
                else
                {
                    ValueUtilities.ThrowWithCode(30408719, "Session not found (" + sessionId + ")");
                }
            }
            finally
            {
                if (found != null)
                {
                    FServer.ReleaseSession(found);
                }
            }
        }

        /// <summary>
        /// Hands a raw request to the server for the given connection and returns the server's
        /// response bytes.
        /// </summary>
        public byte[] ProcessGenericRequest(long connectionId, byte[] request)
        {
            byte[] response = FServer.ProcessGenericRequest(connectionId, request);
            return response;
        }

        /// <summary>
        /// Parses metadata text as UTF-8 and loads it as the SP's own metadata or as IdP metadata,
        /// then copies the result into the settings with ReloadEndpoints, refreshing only the side
        /// that was loaded. The session manager is assigned again after the load so the server
        /// keeps using this host's manager.
        /// </summary>
        public void LoadMetadata(string metadata, bool ownMetadata)
        {
            SamlSpServerHost self = this;
            byte[] data = SBStrUtils.__Global.StrToUTF8(metadata);
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            try
            {
                int dataLength;
                if (data != null)
                {
                    dataLength = data.Length;
                }
                else
                {
                    dataLength = 0;
                }
                stream.Write(data, 0, dataLength);
                stream.Position = 0L;
                if (ownMetadata)
                {
                    FServer.LoadSPMetadata(stream);
                }
                else
                {
                    FServer.LoadIDPMetadata(stream);
                }
                FServer.SessionManager = FSessionMgr;
                self.ReloadEndpoints(ownMetadata, !ownMetadata);
            }
            finally
            {
                object disposable = stream;
                ValueUtilities.DisposeAndNull(ref disposable);
            }
        }

        /// <summary>
        /// Returns the SP's own metadata as UTF-8 text. While the server is inactive, certificates
        /// and endpoints are pushed first so the output matches current settings; a running server
        /// already got them in StartServer. Only own metadata is supported. The stream is read back
        /// into a byte array of its exact length.
        /// </summary>
        public string SaveMetadata(bool ownMetadata)
        {
            SamlSpServerHost self = this;
            byte[] data = null;
            if (!self.IsServerActive())
            {
                self.ApplyCertificates();
                self.RebuildEndpoints();
            }
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            try
            {
                if (ownMetadata)
                {
                    FServer.SaveMetadata(stream);
                }
                else
                {
                    ValueUtilities.ThrowNotImplemented();
                }
                stream.Position = 0L;
                data = ValueUtilities.ResizeBytes(data, (int)stream.Length);
                int dataLength;
                if (data != null)
                {
                    dataLength = data.Length;
                }
                else
                {
                    dataLength = 0;
                }
                stream.Read(data, 0, dataLength);
                return SBStrUtils.__Global.UTF8ToStr(data);
            }
            finally
            {
                object disposable = stream;
                ValueUtilities.DisposeAndNull(ref disposable);
            }
        }

        /// <summary>
        /// Returns the bytes stored under a connection id and name, such as an upload chunk parked
        /// by OnResourceWrite.
        /// </summary>
        public byte[] LoadSessionState(long connectionId, string name)
        {
            byte[] state = SessionDataStore.GetArray(connectionId, name);
            return state;
        }

        /// <summary>
        /// Stores bytes under a connection id and name. A sink uses this during FireResourceRead to
        /// supply the next custom-response chunk.
        /// </summary>
        public void SaveSessionState(long connectionId, string name, byte[] state)
        {
            SessionDataStore.StoreArray(connectionId, name, state);
        }

        public byte[] GetSessionState(long connectionId, string name)
        {
            byte[] state = SessionDataStore.GetArray(connectionId, name);
            return state;
        }

        /// <summary>
        /// Prepares and starts the server. It checks the preconditions, resets cached metadata,
        /// applies TLS and socket settings and certificate storages, pushes certificates and
        /// endpoints, fills a default protected-resource list, sets client authentication and then
        /// activates the listener unless the base-directory flag is set. Errors during activation
        /// are rethrown with a failure message.
        /// </summary>
        public void StartServer()
        {
            SamlSpServerHost self = this;
            string basePath = FDiskAdapter.BasePath;
            int basePathLength;
            if (basePath != null)
            {
                basePathLength = basePath.Length;
            }
            else
            {
                basePathLength = 0;
            }
            // Either a base directory or the base-directory flag must be set, and an already
            // active server throws code 1048579.
            if (basePathLength == 0 && !IsInitialized)
            {
                ValueUtilities.ThrowWithCode(30408707, "Base directory not set");
            }
            if (FServer.Active)
            {
                ValueUtilities.ThrowWithCode(1048579, "The server is already in active state");
            }
            // Cached metadata is reset under the session manager's lock, released in finally, so
            // no session thread works with a half-reset cache.
            FSessionMgr.Lock();
            try
            {
                FSessionMgr.ResetCachedMetadata();
            }
            finally
            {
                FSessionMgr.Unlock();
            }
            ServerProfileRef.ApplyForServer(FServer);
            FServer.UseIPv6 = ServerSettings.UseIPv6;
            FServer.SocketSettings.DualStack = DualStackEnabled;
            // Certificates are copied into the native storages only when the owned lists have
            // entries. Otherwise FServer keeps whatever storage it had.
            if (LocalServerCerts != null && LocalServerCerts.GetCount() > 0)
            {
                StorageCopier.CopyCertificates(LocalServerCerts, (SBCustomCertStorage.TElCustomCertStorage)FNativeServerCertificates, true);
                FServer.CertStorage = FNativeServerCertificates;
            }
            if (SigningCertsLocal != null && SigningCertsLocal.GetCount() > 0)
            {
                StorageCopier.CopyCertificates(SigningCertsLocal, (SBCustomCertStorage.TElCustomCertStorage)FNativeSigningCertificates, true);
                FServer.SigningCertStorage = FNativeSigningCertificates;
            }
            self.ApplyCertificates();
            self.RebuildEndpoints();
            // RaiseIntercept hands the disk adapter, and later the server, to interception code
            // under fixed names before they are used, so such code can adjust them.
            self.RaiseIntercept(0, "SAMLSPServer.BeforeDiskAdapterUse.DiskAdapter", FDiskAdapter);
            bool listBaseDirectory;
            // With no configured protected resources and a non-empty base path, each file entry
            // the adapter lists from '/' with pattern '*.*' is added as a protected resource.
            // Paths get forward slashes and a leading '/'; for example, 'docs\a.html' becomes
            // '/docs/a.html'. A listing failure throws with the adapter's code.
            if (FServer.ProtectedResources.Count == 0)
            {
                string currentBasePath = FDiskAdapter.BasePath;
                int currentBasePathLength;
                if (currentBasePath != null)
                {
                    currentBasePathLength = currentBasePath.Length;
                }
                else
                {
                    currentBasePathLength = 0;
                }
                listBaseDirectory = currentBasePathLength > 0;
            }
            else
            {
                listBaseDirectory = false;
            }
            if (listBaseDirectory)
            {
                SBCustomFSAdapter.TElVFSEntryInformationList entries;
                int result = FDiskAdapter.EnumDirectoryEntries(new string('/', 1), "*.*", true, out entries);
                if (result != 0)
                {
                    ValueUtilities.ThrowWithCode(result, "Failed to list the base directory");
                }
                for (int index = 0; index < entries.Count; index++)
                {
                    SBCustomFSAdapter.TElVFSEntryInformation entry = entries[index];
                    if (entry.FileType == SBCustomFSAdapter.TSBFileType.sftFile)
                    {
                        string path = SBStrUtils.__Global.StringReplace(entry.FullName, new string('\\', 1), new string('/', 1));
                        if (!SBStrUtils.__Global.StringStartsWith(path, new string('/', 1)))
                        {
                            path = "/" + path;
                        }
                        FServer.ProtectedResources.Add(path);
                    }
                }
            }
            // Level 0 turns client authentication off, 1 requests a certificate, and any other
            // value requires one.
            if (ClientAuthLevel == 0)
            {
                FServer.ClientAuthentication = false;
            }
            else
            {
                FServer.ClientAuthentication = true;
                if (ClientAuthLevel == 1)
                {
                    FServer.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequestCert;
                }
                else
                {
                    FServer.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequireCert;
                }
            }
            self.RaiseIntercept(0, "SAMLSPServer.BeforeStartServer.SAMLSPServer", FServer);
            // With the base-directory flag set, everything is prepared but the listener is not
            // activated.
            if (!IsInitialized)
            {
                try
                {
                    FServer.Active = true;
                }
                catch (Exception error)
                {
                    StreamUtils.ThrowWithMessage(error, "Failed to start the server");
                }
            }
        }

        /// <summary>
        /// Deactivates the server if it is running and empties both native certificate storages in
        /// every case, so the next StartServer copies certificates again.
        /// </summary>
        public void StopServer()
        {
            try
            {
                if (FServer.Active)
                {
                    try
                    {
                        FServer.Active = false;
                    }
                    catch (Exception error)
                    {
                        StreamUtils.ThrowWithMessage(error, "Failed to stop the server");
                    }
                }
            }
            finally
            {
                FNativeServerCertificates.Clear();
                FNativeSigningCertificates.Clear();
            }
        }

        /// <summary>
        /// Starts SSO toward the IdP at idpIndex, which GetIdpServiceIndex maps to an SSO service
        /// (kind 5); no match throws 30408716. The server may assign or change the session id, and
        /// that updated id is what ProcessingCompleted reports along with the converted result, the
        /// UTF-8 response text and the redirect flag.
        /// </summary>
        public int InitiateAuth(long connectionId, string sessionId, int idpIndex, string relayState, string options, string tag)
        {
            SamlSpServerHost self = this;
            byte[] response = null;
            int serviceIndex = self.GetIdpServiceIndex(5, idpIndex);
            if (serviceIndex < 0)
            {
                ValueUtilities.ThrowWithCode(30408716, "Could not find appropriate IdP SSO service in the list");
            }
            bool redirect = false;
            string session = sessionId;
            SBXMLSAMLCommon.TSBSAMLRequestProcessingResult processingResult = FServer.InitiateAuth(connectionId, ref session, serviceIndex, relayState, options, ref response, ref redirect);
            int result = self.ConvertProcessingResult(processingResult);
            self.FireProcessingCompleted(connectionId, session, tag, result, SBStrUtils.__Global.UTF8ToStr(response), redirect);
            return result;
        }

        /// <summary>
        /// Starts logout through the single-logout service (kind 2) matching idpIndex. Only the
        /// Value property of the NameID string is passed on. The outcome is reported and returned
        /// in the same way as InitiateAuth.
        /// </summary>
        public int InitiateLogout(long connectionId, string sessionId, int idpIndex, string nameId, string sessionIndex, string relayState, string tag)
        {
            SamlSpServerHost self = this;
            byte[] response = null;
            int serviceIndex = self.GetIdpServiceIndex(2, idpIndex);
            if (serviceIndex < 0)
            {
                ValueUtilities.ThrowWithCode(30408716, "Could not find appropriate IdP SLO service in the list");
            }
            string nameIdValue = IdentifierElement.GetPropertyFromString(nameId, "Value");
            bool redirect = false;
            string session = sessionId;
            SBXMLSAMLCommon.TSBSAMLRequestProcessingResult processingResult = FServer.InitiateLogout(connectionId, ref session, serviceIndex, relayState, nameIdValue, sessionIndex, ref response, ref redirect);
            int result = self.ConvertProcessingResult(processingResult);
            self.FireProcessingCompleted(connectionId, session, tag, result, SBStrUtils.__Global.UTF8ToStr(response), redirect);
            return result;
        }

        /// <summary>
        /// This method and the three below return 6 without using their arguments.
        /// </summary>
        public int OnAuthStart(long connectionId, string sessionId, int idpIndex, string nameId, string relayState)
        {
            int result = 6;
            return result;
        }

        public int OnAuthCompleted(long connectionId, string sessionId, int idpIndex, string assertion, string authnContext, string nameId, string nameIdFormat, string sessionIndex, string relayState)
        {
            int result = 6;
            return result;
        }

        public int OnLogoutStart(long connectionId, string sessionId, string nameId, string relayState)
        {
            int result = 6;
            return result;
        }

        public int OnLogoutCompleted2(long connectionId, string sessionId, string nameId, string relayState)
        {
            int result = 6;
            return result;
        }

        /// <summary>
        /// Processes an assertion given as text, encoding it as UTF-8 before handing it to the
        /// server. The outcome is reported through ProcessingCompleted with the session id the
        /// server leaves and is also returned.
        /// </summary>
        public int ProcessAssertion(long connectionId, string sessionId, string assertion, string tag)
        {
            SamlSpServerHost self = this;
            byte[] response = null;
            bool redirect = false;
            string session = sessionId;
            SBXMLSAMLCommon.TSBSAMLRequestProcessingResult processingResult = FServer.ProcessAssertion(connectionId, ref session, SBStrUtils.__Global.StrToUTF8(assertion), ref response, ref redirect);
            int result = self.ConvertProcessingResult(processingResult);
            self.FireProcessingCompleted(connectionId, session, tag, result, SBStrUtils.__Global.UTF8ToStr(response), redirect);
            return result;
        }

        /// <summary>
        /// Same flow as ProcessAssertion for an incoming logout request.
        /// </summary>
        public int ProcessLogoutRequest(long connectionId, string sessionId, string request, string tag)
        {
            SamlSpServerHost self = this;
            byte[] response = null;
            bool redirect = false;
            string session = sessionId;
            SBXMLSAMLCommon.TSBSAMLRequestProcessingResult processingResult = FServer.ProcessLogoutRequest(connectionId, ref session, SBStrUtils.__Global.StrToUTF8(request), ref response, ref redirect);
            int result = self.ConvertProcessingResult(processingResult);
            self.FireProcessingCompleted(connectionId, session, tag, result, SBStrUtils.__Global.UTF8ToStr(response), redirect);
            return result;
        }

        /// <summary>
        /// Loads details and certificates of one connection into CurrentConnection and
        /// ConnectionCertificates. The server must be active, and the connection id is narrowed to
        /// int for the library call. The previous snapshot is disposed first, and the temporary
        /// info and storage objects are disposed in finally.
        /// </summary>
        public void LoadConnectionInfo(long connectionId)
        {
            SamlSpServerHost self = this;
            self.EnsureActive();
            SBSSLServer.TElSimpleSSLServerConnectionInfo info = new SBSSLServer.TElSimpleSSLServerConnectionInfo();
            SBCustomCertStorage.TElMemoryCertStorage certificates = new SBCustomCertStorage.TElMemoryCertStorage();
            object disposable;
            try
            {
                FServer.GetConnectionInfo((int)connectionId, info, certificates);
                if (CurrentConnection != null)
                {
                    disposable = CurrentConnection;
                    ValueUtilities.DisposeAndNull(ref disposable);
                    CurrentConnection = (ConnectionInfoCore)disposable;
                }
                CurrentConnection = new ConnectionInfoCore(connectionId, info.Address, info.Port);
                CurrentConnection.Load(info.ConnectionInfo);
                ConnectionCertificates.Clear();
                for (int index = 0; index < certificates.Count; index++)
                {
                    SBX509.TElX509Certificate certificate = certificates[index];
                    // Each certificate is exported with SaveToBuffer, wrapped in a new
                    // CertificateEntry and appended to ConnectionCertificates by reference.
                    byte[] data = certificate.SaveToBuffer("", 1);
                    int dataLength;
                    if (data != null)
                    {
                        dataLength = data.Length;
                    }
                    else
                    {
                        dataLength = 0;
                    }
                    CertificateEntry entry = new CertificateEntry(data, 0, dataLength);
                    ConnectionCertificates.AppendReference(entry);
                }
            }
            finally
            {
                disposable = certificates;
                ValueUtilities.DisposeAndNull(ref disposable);
                disposable = info;
                ValueUtilities.DisposeAndNull(ref disposable);
            }
        }

        /// <summary>
        /// Returns the server's client list with each entry followed by CRLF, the last one
        /// included. The temporary string list is disposed in finally.
        /// </summary>
        public string ListClients()
        {
            string result = "";
            SBStringList.TElStringList clients = new SBStringList.TElStringList();
            try
            {
                FServer.ListClients(clients);
                for (int index = 0; index < clients.Count; index++)
                {
                    result = result + clients[index] + "\r\n";
                }
            }
            finally
            {
                object disposable = clients;
                ValueUtilities.DisposeAndNull(ref disposable);
            }
            return result;
        }

        /// <summary>
        /// Closes a client connection, forced or not. It requires an active server, and a library
        /// failure is rethrown with a 'Disconnect failed' message.
        /// </summary>
        public bool DisconnectClient(long connectionId, bool forced)
        {
            SamlSpServerHost self = this;
            self.EnsureActive();
            bool result;
            try
            {
                result = FServer.CloseClient((int)connectionId, forced);
            }
            catch (Exception error)
            {
                result = false;
                StreamUtils.ThrowWithMessage(error, "Disconnect failed");
            }
            return result;
        }

        /// <summary>
        /// Returns a header of the current request on the given connection. Custom headers are
        /// searched first, then known names map to parsed request fields, and any other name falls
        /// back to a lookup by name. An empty string comes back when the thread is not an SP thread
        /// or has no current request.
        /// </summary>
        public string GetRequestHeader(long connectionId, string name)
        {
            if (!FServer.Active && !IsInitialized)
            {
                ValueUtilities.ThrowWithCode(1048579, "The server is not active");
            }
            string result = "";
            try
            {
                SBTCPServer.TElTCPServerClientThread thread = FServer.GetClientThreadByID((int)connectionId);
                if (thread is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && (thread as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentRequest != null)
                {
                    SBHTTPSServer.TElHTTPServerRequestParams request = (thread as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentRequest;
                    SBStringList.TElStringList headers = request.CustomHeaders;
                    bool found = false;
                    string prefix = name + ": ";
                    for (int index = 0; index < headers.Count; index++)
                    {
                        // The custom-header search uses an ordinal 'Name: ' prefix at position 0,
                        // so case and the single space matter. For example, name 'X-Id' matches
                        // 'X-Id: 7' and returns '7'.
                        if (ValueUtilities.IndexOfOrdinal(headers[index], prefix) == ValueUtilities.Zero())
                        {
                            int prefixLength;
                            if (prefix != null)
                            {
                                prefixLength = prefix.Length;
                            }
                            else
                            {
                                prefixLength = 0;
                            }
                            result = ValueUtilities.SubstringFrom(headers[index], prefixLength + ValueUtilities.Zero());
                            found = true;
                            break;
                        }
                    }
                    // If no prefix matched, an empty name returns the raw headers. Known names are
                    // compared in lower case and mapped to request fields, with dates formatted as
                    // UTC and lengths and ranges as numbers.
                    if (!found)
                    {
                        string lowerName = ValueUtilities.ToLowerSafe(name);
                        if (SBStrUtils.__Global.StringIsEmpty(name))
                        {
                            result = request.RawHeaders;
                        }
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "content-length"))
                        {
                            result = ValueUtilities.LongToString(request.ContentLength);
                        }
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "content-range-start"))
                        {
                            result = ValueUtilities.LongToString(request.ContentRangeStart);
                        }
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "content-range-end"))
                        {
                            result = ValueUtilities.LongToString(request.ContentRangeEnd);
                        }
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "content-range-fullsize"))
                        {
                            result = ValueUtilities.LongToString(request.ContentRangeFullSize);
                        }
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "content-type"))
                        {
                            result = request.ContentType;
                        }
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "custom"))
                        {
                            result = request.CustomHeaders.Text;
                        }
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "cookies") || SBStrUtils.__Global.StringEquals(lowerName, "cookie"))
                        {
                            result = request.Cookies.Text;
                        }
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "date"))
                        {
                            result = SBDateUtils.__Global.DateTimeToUTCTime(request.Date, true);
                        }
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "accept"))
                        {
                            result = request.Accept;
                        }
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "accept-charset"))
                        {
                            result = request.AcceptCharset;
                        }
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "accept-language"))
                        {
                            result = request.AcceptLanguage;
                        }
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "authorization"))
                        {
                            result = request.Authorization;
                        }
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "connection"))
                        {
                            result = request.Connection;
                        }
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "if-match"))
                        {
                            result = request.IfMatch;
                        }
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "if-modified-since"))
                        {
                            result = SBDateUtils.__Global.DateTimeToUTCTime(request.IfModifiedSince, true);
                        }
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "if-none-match"))
                        {
                            result = request.IfNoneMatch;
                        }
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "if-unmodified-since"))
                        {
                            result = SBDateUtils.__Global.DateTimeToUTCTime(request.IfUnmodifiedSince, true);
                        }
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "from"))
                        {
                            result = request.From;
                        }
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "referer"))
                        {
                            result = request.Referer;
                        }
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "user-agent"))
                        {
                            result = request.UserAgent;
                        }
                        else if (SBStrUtils.__Global.StringEquals(lowerName, "host"))
                        {
                            result = request.Host;
                        }
                        else
                        {
                            result = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(request.CustomHeaders, name);
                        }
                    }
                }
            }
            catch (Exception error)
            {
                // Any failure, including an unknown connection id, is rethrown with a read-failure
                // message.
                StreamUtils.ThrowWithMessage(error, "Failed to read the response data");
            }
            return result;
        }

        /// <summary>
        /// Returns the first response custom header whose text starts with 'Name: ' (ordinal,
        /// case-sensitive), or an empty string when none matches or there is no current response.
        /// </summary>
        public string GetResponseHeader(long connectionId, string name)
        {
            if (!FServer.Active && !IsInitialized)
            {
                ValueUtilities.ThrowWithCode(1048579, "The server is not active");
            }
            string result = "";
            try
            {
                SBTCPServer.TElTCPServerClientThread thread = FServer.GetClientThreadByID((int)connectionId);
                if (thread is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && (thread as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentResponse != null)
                {
                    SBStringList.TElStringList headers = (thread as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentResponse.CustomHeaders;
                    string prefix = name + ": ";
                    for (int index = 0; index < headers.Count; index++)
                    {
                        if (ValueUtilities.IndexOfOrdinal(headers[index], prefix) == ValueUtilities.Zero())
                        {
                            int prefixLength;
                            if (prefix != null)
                            {
                                prefixLength = prefix.Length;
                            }
                            else
                            {
                                prefixLength = 0;
                            }
                            result = ValueUtilities.SubstringFrom(headers[index], prefixLength + ValueUtilities.Zero());
                            break;
                        }
                    }
                }
            }
            catch (Exception error)
            {
                StreamUtils.ThrowWithMessage(error, "Failed to read the response data");
            }
            return result;
        }

        /// <summary>
        /// Replaces the first response custom header with the same 'Name: ' prefix, or appends a
        /// new one, so one name never gains a second line through this method.
        /// </summary>
        public void SetResponseHeader(long connectionId, string name, string value)
        {
            if (!FServer.Active && !IsInitialized)
            {
                ValueUtilities.ThrowWithCode(1048579, "The server is not active");
            }
            try
            {
                SBTCPServer.TElTCPServerClientThread thread = FServer.GetClientThreadByID((int)connectionId);
                if (thread is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && (thread as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentResponse != null)
                {
                    SBStringList.TElStringList headers = (thread as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentResponse.CustomHeaders;
                    bool replaced = false;
                    for (int index = 0; index < headers.Count; index++)
                    {
                        if (ValueUtilities.IndexOfOrdinal(headers[index], name + ": ") == ValueUtilities.Zero())
                        {
                            headers[index] = name + ": " + value;
                            replaced = true;
                            break;
                        }
                    }
                    if (!replaced)
                    {
                        headers.Add(name + ": " + value);
                    }
                }
            }
            catch (Exception error)
            {
                StreamUtils.ThrowWithMessage(error, "Failed to write the response data");
            }
        }

        /// <summary>
        /// The properties below are thin wrappers over the Get and Set methods above, with the same
        /// copy and reference rules.
        /// </summary>
        public bool IsActive
        {
            get { return this.IsServerActive(); }
        }

        public string DiskBasePath
        {
            get { return this.GetBasePath(); }
            set { this.SetBasePath(value); }
        }

        public string ProtectedResourceList
        {
            get { return this.GetProtectedResources(); }
            set { this.SetProtectedResources(value); }
        }

        public string ServerUrl
        {
            get { return this.GetUrl(); }
            set { this.SetUrl(value); }
        }

        public string ServerHost
        {
            get { return this.GetHost(); }
            set { this.SetHost(value); }
        }

        public int ServerPort
        {
            get { return this.GetPort(); }
            set { this.SetPort(value); }
        }

        public string MetadataUrlProp
        {
            get { return this.GetMetadataUrl(); }
            set { this.SetMetadataUrl(value); }
        }

        public string LogoutPageProp
        {
            get { return this.GetLogoutPage(); }
            set { this.SetLogoutPage(value); }
        }

        public string IssuerProp
        {
            get { return this.GetIssuer(); }
            set { this.SetIssuer(value); }
        }

        public string RedirectOnLogoutPageProp
        {
            get { return this.GetRedirectOnLogoutPage(); }
            set { this.SetRedirectOnLogoutPage(value); }
        }

        public string SingleLogoutBindingsProp
        {
            get { return this.GetSingleLogoutBindings(); }
            set { this.SetSingleLogoutBindings(value); }
        }

        public string AssertionConsumerBindingsProp
        {
            get { return this.GetAssertionConsumerBindings(); }
            set { this.SetAssertionConsumerBindings(value); }
        }

        public CertificateList2 ServerCertStoreProp
        {
            get { return this.GetServerCertStore(); }
            set { this.SetServerCertStore(value); }
        }

        public CertificateList2 SigningCertStoreProp
        {
            get { return this.GetSigningCertStore(); }
            set { this.SetSigningCertStore(value); }
        }

        public CertificateEntry SigningCertificateProp
        {
            get { return this.GetSigningCertificate(); }
            set { this.SetSigningCertificate(value); }
        }

        public CertificateEntry EncryptionCertificateProp
        {
            get { return this.GetEncryptionCertificate(); }
            set { this.SetEncryptionCertificate(value); }
        }

        public CertificateEntry MetaSigningCertificateProp
        {
            get { return this.GetMetaSigningCertificate(); }
            set { this.SetMetaSigningCertificate(value); }
        }

        public SocketSettingsStore OptionsProp
        {
            get { return this.GetServerOptions(); }
        }

        public TlsSettingsData ProfileProp
        {
            get { return this.GetServerProfile(); }
        }

        public ExternalCryptoSettings DetailsProp
        {
            get { return this.GetDetails(); }
        }

        public ConnectionInfoCore CurrentConnectionProp
        {
            get { return this.GetCurrentConnection(); }
        }

        public CertificateList2 ConnectionCertificatesProp
        {
            get { return this.GetConnectionCertificates(); }
        }

        /// <summary>
        /// Every host shares the single HostFactory instance as its value converter for config and
        /// session values.
        /// </summary>
        public override ComponentBase.ValueConverter GetConverter()
        {
            return SamlSpServerHost.HostFactory.Instance91;
        }

        /// <summary>
        /// Both shared calls ignore the converter argument and open or close the base factory's
        /// Instance22.
        /// </summary>
        public static void AcquireShared(ComponentBase.ValueConverter converter)
        {
            SamlServiceSettings.ComponentFactory.Instance22.Open2();
        }

        public static void ReleaseShared(ComponentBase.ValueConverter converter)
        {
            SamlServiceSettings.ComponentFactory.Instance22.Close2();
        }

        /// <summary>
        /// Factory that creates SamlSpServerHost components and supplies the shared converter
        /// instance.
        /// </summary>
        public class HostFactory : SamlServiceSettings.ComponentFactory
        {
            /// <summary>
            /// Singleton created once by the static constructor and used both as converter and as
            /// factory.
            /// </summary>
            public static readonly SamlSpServerHost.HostFactory Instance91;

            protected internal HostFactory()
            {
            }

            static HostFactory()
            {
                Instance91 = new SamlSpServerHost.HostFactory();
            }

            public override System.Type GetComponentType()
            {
                return typeof(SamlSpServerHost);
            }

            public override object CreateComponent(object owner, object parent)
            {
                return new SamlSpServerHost(owner, parent);
            }

            /// <summary>
            /// Open2 and Close2 route through AcquireShared and ReleaseShared, which act on the
            /// base factory's Instance22, not on this instance.
            /// </summary>
            public override void Open2()
            {
                SamlSpServerHost.AcquireShared(this);
            }

            public override void Close2()
            {
                SamlSpServerHost.ReleaseShared(this);
            }
        }
    }
}
