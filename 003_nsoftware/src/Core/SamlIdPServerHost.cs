/*
 * Hosts a SAML identity provider on top of TElSimpleSAMLIdPServer. It keeps host-side
 * configuration (certificates, signing key, service-provider entities, users, organization and
 * contact details), pushes it into the server before start or metadata export, and pulls endpoints
 * and certificates back after the IdP's own metadata is loaded. ResetServer builds a fresh server
 * and wires its events to handlers here. Each handler works out a connection ID and session ID
 * from the sending session thread (or -1 and an empty string), passes by-reference values to the
 * ISamlServerEvents sink as boxes, and copies the sink's answers back. Resources are served from
 * disk through a file-system adapter or, for custom responses, through an ArrayCache the sink
 * fills during callbacks.
 */
namespace Core {
  using SBBaseClasses;
  using SBBufferUtils;
  using SBCustomCertStorage;
  using SBCustomFSAdapter;
  using SBDateUtils;
  using SBDiskFSAdapter;
  using SBHTTPSCommon;
  using SBHTTPSServer;
  using SBLists;
  using System;
  using SBPublicKeyCrypto;
  using SBSAMLIdentityProvider;
  using SBSocket;
  using SBSSLServer;
  using SBStreams;
  using SBStrUtils;
  using SBStringList;
  using SBTCPServer;
  using SBUtils;
  using SBX509;
  using SBXMLCore;
  using SBXMLSAMLBind;
  using SBXMLSAMLCommon;
  using SBXMLSAMLCore;
  using SBXMLSAMLMetadata;
  using SBXMLSAMLProtocol;
  using SBXMLSec;
  using SBXMLUtils;
  using SBXMLSig;
  using System.IO;

  /// <summary>
  /// The owner passed to the constructor doubles as the event sink when it implements
  /// ISamlServerEvents. Most handlers below skip their work when no sink is set and leave the
  /// server's by-reference values as they came in.
  /// </summary>
  public class SamlIdPServerHost : SamlServiceSettings {
    /// <summary>
    /// Null when the owner does not implement ISamlServerEvents; every Fire call below is guarded
    /// by a null check on this field.
    /// </summary>
    protected internal ISamlServerEvents EventSink;
    /// <summary>
    /// Serves resource requests that are not custom responses; its BasePath is the site root, and
    /// StartServer refuses an empty path unless the start is deferred.
    /// </summary>
    protected internal TElDiskFileSystemAdapter FDiskAdapter;
    /// <summary>
    /// Byte arrays keyed by connection ID and resource name, exchanged with the sink during custom
    /// resource reads and writes. Entries only live for one callback, because the read and write
    /// handlers remove them in finally blocks.
    /// </summary>
    protected internal ArrayCache ResourceBuffers;
    /// <summary>
    /// Re-created by every ResetServer call; the public getters and setters below read and write
    /// straight through to whichever instance is current.
    /// </summary>
    protected internal TElSimpleSAMLIdPServer FServer;
    /// <summary>
    /// The session manager, auth source and artifact storage are created once in the constructor
    /// and attached to each new FServer, so ResetServer empties them instead of replacing them.
    /// </summary>
    protected internal TElCustomSessionManager FSessionMgr;
    protected internal TElSAMLIDPCustomAuthSource FAuthSource;
    protected internal TElCustomArtifactStorage FArtifactStorage;
    /// <summary>
    /// ServerCertStore is the owned list. ServerCertificatesSlot is either null or points at
    /// ServerCertStore, so the getter returns null until a non-null list has been assigned.
    /// </summary>
    protected internal CertificateList2 ServerCertStore;
    protected internal CertificateList2 ServerCertificatesSlot;
    /// <summary>
    /// Native copy of ServerCertStore, filled in StartServer and handed to the server as its
    /// certificate storage, then emptied by StopServer.
    /// </summary>
    protected internal TElMemoryCertStorage FNativeServerCertificates;
    /// <summary>
    /// Same owned-list and slot pairing as the server certificates; the native copy is also used as
    /// the signing handler's CertStorage when the list is non-empty.
    /// </summary>
    protected internal CertificateList2 SigningCertStore;
    protected internal CertificateList2 SigningCertificatesSlot;
    protected internal TElMemoryCertStorage FNativeSigningCertificates;
    /// <summary>
    /// Each Holder is an owned object allocated once in the constructor; the matching Slot is null
    /// or the Holder. Setters copy incoming entries into the Holder, so callers keep ownership of
    /// what they pass in.
    /// </summary>
    protected internal CertificateEntry SigningCertHolder;
    protected internal CertificateEntry SigningCertificateSlot;
    protected internal CertificateEntry EncryptionCertHolder;
    protected internal CertificateEntry EncryptionCertificateSlot;
    protected internal CertificateEntry MetaSigningCertHolder;
    protected internal CertificateEntry MetaSigningCertificateSlot;
    protected internal CertificateEntry ConfirmationCertHolder;
    protected internal CertificateEntry ConfirmationCertificateSlot;
    /// <summary>
    /// Users copied into FAuthSource by ApplyEndpointSettings, and searched by
    /// HandleCredentialValidation when the auth source asks for a password check.
    /// </summary>
    protected internal UserCollection AuthSourceStore;
    /// <summary>
    /// Host-side list of service-provider entities; the server keeps its own list of provider
    /// infos, and several methods below add to both.
    /// </summary>
    protected internal EntityCollection ServiceProviderStore;
    /// <summary>
    /// When true, StartServer configures the server but does not activate it, and the header
    /// accessors accept calls while the server is inactive.
    /// </summary>
    protected internal bool DeferredStart;
    protected internal string TempPath;
    protected internal bool DualStack;
    /// <summary>
    /// Read only by StartServer: 0 turns client authentication off, 1 requests a client
    /// certificate, and any other value requires one.
    /// </summary>
    protected internal int ClientAuthLevel;
    protected internal SocketSettingsStore NetworkSettings;
    protected internal ServerConfigurator ServerSettings;
    protected internal ExternalCryptoSettings RuntimeContextStore;
    /// <summary>
    /// The organization fields are written into outgoing IdP metadata by the metadata-prepared
    /// handler; OrganizationLang is applied to the name, display name and URL alike.
    /// </summary>
    protected internal string OrganizationName;
    protected internal string OrganizationDisplayName;
    protected internal string OrganizationUrl;
    protected internal string OrganizationLang;
    /// <summary>
    /// Semicolon-separated key=value pairs parsed into one ContactPerson element each time metadata
    /// is prepared.
    /// </summary>
    protected internal string ContactPersonText;
    /// <summary>
    /// Replaced by LoadConnectionInfo with details for the requested connection;
    /// ConnectionCertStore is rebuilt at the same time from that connection's certificates.
    /// </summary>
    protected internal ConnectionInfoCore CurrentConnectionSlot;
    protected internal CertificateList2 ConnectionCertStore;
    /// <summary>
    /// Same holder-and-slot pairing as the certificates; ApplyCertificatesToServer passes the key
    /// to the server only when its native key is public key material.
    /// </summary>
    protected internal CryptoKey2 SigningKeyHolder;
    protected internal CryptoKey2 SigningKeySlot;


    /// <summary>
    /// Brings the host back to an empty state and builds a new server instance. Stores are emptied,
    /// certificate and key slots are cleared through their setters, the old server is disposed, and
    /// a new one is created and wired to the shared session manager, auth source, artifact storage
    /// and to every event handler in this class. The constructor calls this once the stores exist,
    /// and ClearState calls it again.
    /// </summary>
    internal void ResetServer() {
      // The stores are emptied rather than replaced because the new FServer below is attached to
      // these same instances.
      FSessionMgr.Clear();
      FAuthSource.Clear();
      FArtifactStorage.Clear();
      ResourceBuffers.ClearEntries();
      ServerCertStore.Clear();
      ServerCertificatesSlot = null;
      FNativeServerCertificates.Clear();
      SigningCertStore.Clear();
      SigningCertificatesSlot = null;
      FNativeSigningCertificates.Clear();
      // Passing null through each setter invalidates the holder's native certificate or key and
      // nulls the slot, while the holder objects stay allocated for reuse.
      SetSigningCertificate(null);
      SetEncryptionCertificate(null);
      SetMetaSigningCertificate(null);
      SetConfirmationCertificate(null);
      SetSigningKey(null);
      AuthSourceStore.Clear();
      ServiceProviderStore.Clear();
      ConnectionCertStore.Clear();
      CurrentConnectionSlot = null;
      // The old server is disposed through a local object reference, then written back, so FServer
      // holds whatever DisposeAndNull leaves before it is overwritten.
      if (FServer != null) {
        object server = FServer;
        ValueUtilities.DisposeAndNull(ref server);
        FServer = (TElSimpleSAMLIdPServer)server;
      }
      // The shared stores are attached before any handler is subscribed, so every event the new
      // server raises already runs against them.
      FServer = new TElSimpleSAMLIdPServer();
      FServer.SessionManager = FSessionMgr;
      FServer.AuthSource = FAuthSource;
      FServer.ArtifactStorage = FArtifactStorage;
      // Each server event is routed to one handler below; subscribing to a freshly created
      // instance means handlers never run twice for one event.
      FServer.OnAccept += new TSBTCPServerAcceptEvent(tsbtcpServerAcceptEventCallback);
      FServer.OnConnect += new TSBTCPServerConnectEvent(tsbtcpServerConnectEventCallback);
      FServer.OnDisconnect += new TSBTCPServerDisconnectEvent(HandleServerDisconnect);
      FServer.OnSSLError += new TSBErrorEvent(HandleSslError);
      // Session creation and destruction share one handler, which tells them apart by the IdP
      // session's stage rather than by which event fired.
      FServer.OnSessionCreate += new TSBSAMLSessionEvent(tsbsamlSessionEventCallback);
      FServer.OnSessionDestroy += new TSBSAMLSessionEvent(tsbsamlSessionEventCallback);
      FServer.OnMetadataPrepared += new TSBSAMLMetadataPreparedEvent(tsbsamlMetadataPreparedEventCallback);
      FServer.OnBindingXMLPrepared += new TSBSAMLBindingXMLPreparedEvent(HandleBindingXmlPrepared);
      FServer.OnBindingXMLReceived += new TSBSAMLBindingXMLReceivedEvent(HandleBindingXmlReceived);
      FServer.OnVerifyCredentials += new TSBSAMLVerifyCredentialsEvent(HandleVerifyCredentials);
      FServer.OnListeningStarted += new TSBTCPServerListeningStartedEvent(HandleListeningStarted);
      FServer.OnListeningStopped += new TSBTCPServerListeningStoppedEvent(HandleListeningStopped);
      FServer.OnException += new TSBTCPServerInternalExceptionEvent(HandleServerException);
      FServer.OnSAMLMessageReceived += new TSBSAMLMessageReceivedEvent(tsbsamlMessageReceivedEventCallback);
      FServer.OnSAMLMessagePrepared += new TSBSAMLMessagePreparedEvent(tsbsamlMessagePreparedEventCallback);
      FServer.OnSessionInfoNeeded += new TSBSAMLSessionInfoNeededEvent(HandleSessionInfoNeeded);
      FServer.OnSaveSessionState += new TSBSAMLSaveSessionStateEvent(tsbsamlSaveSessionStateEventCallback);
      FServer.OnRetrieveSessionState += new TSBSAMLRetrieveSessionStateEvent(tsbsamlRetrieveSessionStateEventCallback);
      FServer.OnChangeSessionStage += new TSBSAMLChangeIDPSessionStageEvent(tsbsamlChangeIdPSessionStageEventCallback);
      FServer.OnLoginFormPrepared += new TSBSAMLIdPLoginFormPreparedEvent(HandleLoginFormPrepared);
      FServer.OnAssertionPrepared += new TSBSAMLIdPAssertionPreparedEvent(tsbsamlIdPAssertionPreparedEventCallback);
      FServer.OnAuthnRequestReceived += new TSBSAMLIdPAuthnRequestReceivedEvent(tsbsamlIdPAuthnRequestReceivedEventCallback);
      FServer.OnLoginFormReceived += new TSBSAMLIdPLoginFormReceivedEvent(HandleLoginFormReceived);
      FServer.OnChooseAuthnContext += new TSBSAMLChooseAuthnContextEvent(tsbsamlChooseAuthnContextEventCallback);
      FServer.OnAuthnContextAttemptFailed += new TSBSAMLAuthnContextAttemptFailedEvent(HandleAuthnAttemptFailed);
      FServer.OnAuthnContextAttemptSucceeded += new TSBSAMLAuthnContextAttemptSucceededEvent(HandleAuthnAttemptSucceeded);
      FServer.OnLogoutRequestReceived += new TSBSAMLIdPLogoutRequestReceivedEvent(tsbsamlIdPLogoutRequestReceivedEventCallback);
      FServer.OnLogoutResponsePrepared += new TSBSAMLIdPLogoutResponsePreparedEvent(tsbsamlIdPLogoutResponsePreparedEventCallback);
      FServer.OnLogoutCompleted += new TSBSAMLIdPLogoutCompletedEvent(HandleLogoutCompleted);
      FServer.OnSignatureHandlerPrepared += new TSBSAMLSignatureHandlerPreparedEvent(tsbsamlSignatureHandlerPreparedEventCallback);
      FServer.OnRedirectSignatureFound += new TSBSAMLRedirectSignatureFoundEvent(tsbsamlRedirectSignatureFoundEventCallback);
      FServer.OnRedirectSignatureValidated += new TSBSAMLRedirectSignatureValidatedEvent(tsbsamlRedirectSignatureValidatedEventCallback);
      FServer.OnResourceRequested += new TSBSAMLResourceRequestedEvent(tsbsamlResourceRequestedEventCallback);
      FServer.OnResourceOpen += new TSBSAMLResourceOpenEvent(tsbsamlResourceOpenEventCallback);
      FServer.OnResourceRead += new TSBSAMLResourceReadEvent(HandleResourceRead);
      FServer.OnResourceWrite += new TSBSAMLResourceWriteEvent(HandleResourceWrite);
      FServer.OnResourceClose += new TSBSAMLResourceCloseEvent(HandleResourceClose);
      FServer.OnServiceProviderInfoUpdate += new TSBSAMLIdPServiceProviderInfoUpdateEvent(tsbsamlIdPServiceProviderInfoUpdateEventCallback);
      FServer.OnError += new TSBSAMLErrorEvent(HandleSamlError);
      // The option objects return to defaults last; NetworkSettings and ServerSettings are applied
      // to FServer only in StartServer.
      NetworkSettings.ResetDefaults();
      ServerSettings.ResetToDefaults();
      RuntimeContextStore.ResetDefaults();
      DeferredStart = false;
      TempPath = "";
      DualStack = false;
    }


    /// <summary>
    /// Lets the sink refuse an incoming socket. Accept is boxed with its current value, so the sink
    /// sees the server's default and may flip it; without a sink the default stands.
    /// </summary>
    protected internal void tsbtcpServerAcceptEventCallback(Object Sender, TElSocket NewSocket, ref Boolean Accept) {
      if (EventSink != null) {
        bool[] acceptBox;
        acceptBox = ValueUtilities.PackBool(Accept);
        EventSink.FireAccept(NewSocket.RemoteIPAddress, NewSocket.Port, acceptBox);
        Accept = ValueUtilities.UnpackBool(acceptBox);
      }
    }

    /// <summary>
    /// Reports a new connection with its ID and the remote address and port taken from the accepted
    /// socket.
    /// </summary>
    protected internal void tsbtcpServerConnectEventCallback(Object Sender, Int64 ConnectionId, TElSocket NewSocket) {
      if (EventSink != null) {
        EventSink.FireConnect(ConnectionId, NewSocket.RemoteIPAddress, NewSocket.Port);
      }
    }

    /// <summary>
    /// Only an IdP session thread supplies a connection ID; any other sender is reported with -1 so
    /// the sink still hears of the disconnect.
    /// </summary>
    protected internal void HandleServerDisconnect(Object sender) {
      if (EventSink != null) {
        long connectionId;
        if (sender is TElSimpleSAMLIdPServerSessionThread) {
          connectionId = (sender as TElSimpleSAMLIdPServerSessionThread).ConnectionId;
        }
        else {
          connectionId = -(1);
        }
        EventSink.FireDisconnect(connectionId);
      }
    }

    /// <summary>
    /// Lets the sink classify a requested URL. The three flags and the action code are boxed, the
    /// method enum is turned into its string form, and whatever the sink leaves in the boxes is
    /// written back to the server's by-reference arguments.
    /// </summary>
    protected internal void tsbsamlResourceRequestedEventCallback(Object Sender, String URL, TSBHTTPMethod HttpMethod, ref Boolean ResourceProtected, ref Boolean ResourceSpecial, ref Boolean AllowWriting, ref Int32 Action) {
      if (EventSink != null) {
        long connectionId;
        bool[] protectedBox; bool[] specialBox; bool[] writingBox;
        int[] actionBox;

        String sessionId;
        // This check accepts any SAML server session thread, not only IdP ones; other senders are
        // reported with -1 and an empty session ID.
        if (Sender is TElSimpleSAMLServerSessionThread) {
          connectionId = (Sender as TElSimpleSAMLServerSessionThread).ConnectionId;
          sessionId = GetSessionIDFromThread(Sender as TElSimpleSAMLServerSessionThread);
        }
        else {
          connectionId = -(1);
          sessionId = "";
        }
        protectedBox = ValueUtilities.PackBool(ResourceProtected);
        specialBox = ValueUtilities.PackBool(ResourceSpecial);
        writingBox = ValueUtilities.PackBool(AllowWriting);
        actionBox = ValueUtilities.PackInt(Action);
        EventSink.FireResourceRequest(connectionId, sessionId, URL, SBHTTPSCommon.__Global.GetHTTPMethodString(HttpMethod), protectedBox, specialBox, writingBox, actionBox);
        ResourceProtected = ValueUtilities.UnpackBool(protectedBox);
        ResourceSpecial = ValueUtilities.UnpackBool(specialBox);
        AllowWriting = ValueUtilities.UnpackBool(writingBox);
        Action = ValueUtilities.UnpackInt(actionBox);
      }
    }

    /// <summary>
    /// Produces the handle that the read, write and close callbacks later receive back. Without a
    /// sink, or when the sender is not an IdP session thread, Handle is left exactly as the server
    /// passed it in.
    /// </summary>
    protected internal void tsbsamlResourceOpenEventCallback(Object Sender, String URL, TSBHTTPMethod HttpMethod, ref Object Handle) {
      object fileHandle = null;
      if (EventSink != null && Sender is TElSimpleSAMLIdPServerSessionThread) {
        int openResult;
        String sessionId, resourceName;
        CustomResponseHandle resource;
        long connectionId = (Sender as TElSimpleSAMLIdPServerSessionThread).ConnectionId;
        sessionId = GetSessionIDFromThread(Sender as TElSimpleSAMLServerSessionThread);
        // For custom responses the sink decides: it is asked with result 1 preset and an empty
        // resource name, and may set a name that later serves as the ArrayCache key.
        if ((Sender as TElSimpleSAMLIdPServerSessionThread).CustomResponse) {
          int[] resultBox = ValueUtilities.PackInt(1);
          String[] nameBox = ValueUtilities.PackString("");
          EventSink.FireResourceOpen(connectionId, sessionId, URL, SBHTTPSCommon.__Global.GetHTTPMethodString(HttpMethod), resultBox, nameBox);
          // Any result other than 1 yields a null handle, which is how the sink declines the
          // resource.
          if (ValueUtilities.UnpackInt(resultBox) == 1) {
            resourceName = ValueUtilities.UnpackString(nameBox);
            // The handle starts unfinished with no pending data, so the first read asks the sink
            // for content.
            resource = new CustomResponseHandle();
            resource.Url = URL;
            resource.SessionId = sessionId;
            resource.HttpMethod = HttpMethod;
            resource.Finished = false;
            resource.ResourceName = resourceName;
            Handle = resource;
          }
          else {
            Handle = null;
          }
        }
        else {
          // Disk access uses the write-capable open mode only for POST or PUT and only when the
          // identity provider permits writing; every other request uses the read mode.
          int openMode;
          if ((HttpMethod == TSBHTTPMethod.hmPost || HttpMethod == TSBHTTPMethod.hmPut) && (Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.AllowWriting) {
            openMode = 23;
          }
          else {
            openMode = 1;
          }
          // A non-zero result from FileOpen means the open failed, and the handle then becomes
          // null.
          openResult = FDiskAdapter.FileOpen(URL, (UInt32)openMode, TSBFileShareMode.ssmDenyWrite, ref fileHandle);
          if (openResult != 0) {
            Handle = null;
          }
          else {
            Handle = fileHandle;
          }
        }
      }
    }

    /// <summary>
    /// Fills the server's buffer for one read and reports the byte count through count; 0 ends the
    /// stream. Custom resources are pulled from the sink chunk by chunk, disk resources are read
    /// through the adapter.
    /// </summary>
    protected internal void HandleResourceRead(Object sender, Object handle, ref Byte[] buffer, ref Int32 count) {
      object fileHandle;
      int errorCode = 0;
      if (EventSink != null && sender is TElSimpleSAMLIdPServerSessionThread) {
        CustomResponseHandle resource;
        int chunk;
        long connectionId = (sender as TElSimpleSAMLIdPServerSessionThread).ConnectionId;
        byte[] data;
        int[] resultBox;
        String sessionId = GetSessionIDFromThread(sender as TElSimpleSAMLIdPServerSessionThread);
        // The handle type is checked as well, so a disk handle on a custom-response thread still
        // goes down the disk branch.
        if ((sender as TElSimpleSAMLIdPServerSessionThread).CustomResponse && handle is CustomResponseHandle) {
          resource = handle as CustomResponseHandle;
          int pendingLength;
          if (resource.PendingData != null) {
            pendingLength = resource.PendingData.Length;
          }
          else {
            pendingLength = 0;
          }
          // Bytes left over from an earlier sink answer are drained first, before the sink is
          // asked again.
          if (pendingLength > 0) {
            int available;
            if (resource.PendingData != null) {
              available = resource.PendingData.Length;
            }
            else {
              available = 0;
            }
            // The chunk is the smaller of what is buffered and what the server asked for.
            chunk = (int)Math.Min(available, count);
            count = chunk;
            ValueUtilities.CopyBytes(resource.PendingData, 0, buffer, 0, chunk);
            // The unread tail becomes the new pending buffer. Example: sink data of 10000 bytes
            // with count 4096 leaves 5904 pending; the next two reads leave 1808 and then 0.
            resource.PendingData = ValueUtilities.CopyBytesRange(resource.PendingData, chunk, resource.PendingData.Length - chunk);
          }
          else if (resource.Finished) {
            count = 0;
          }
          else {
            // With nothing pending, the sink is asked for up to count bytes, with result 1 preset.
            try {
              resultBox = ValueUtilities.PackInt(1);
              EventSink.FireResourceRead(connectionId, sessionId, resource.ResourceName, count, resultBox);
              if (ValueUtilities.UnpackInt(resultBox) == 1) {
                // The sink is expected to store the data with WriteResourceData for this
                // connection and resource name while handling FireResourceRead. A missing or empty
                // array marks the resource finished and returns 0, so the end is reached only by a
                // read on which the sink supplies nothing.
                data = ResourceBuffers.GetArray(connectionId, resource.ResourceName);
                if (data == null || data.Length == 0) {
                  resource.Finished = true;
                  count = 0;
                }
                else {
                  // As in the pending branch, only count bytes are copied now and the rest is kept
                  // on the handle for later reads.
                  chunk = (int)Math.Min(data.Length, count);
                  count = chunk;
                  SBBufferUtils.__Global.SBMove(data, 0, buffer, 0, chunk);
                  resource.PendingData = ValueUtilities.CopyBytesRange(data, chunk, data.Length - chunk);
                }
              }
              else {
                // A result other than 1 returns 0 for this read but does not set Finished, so the
                // next read asks the sink again.
                count = 0;
              }
            }
            finally {
              // The cache entry is removed after every sink round trip; leftovers survive only in
              // PendingData, and the sink must store fresh data for each read.
              ResourceBuffers.RemoveEntries(connectionId, resource.ResourceName);
            }
          }
        }
        else {
          // On a disk read error the byte count is forced to 0, which the server treats as the end
          // of data.
          fileHandle = handle;
          count = FDiskAdapter.FileRead(fileHandle, buffer, 0, count, ref errorCode);
          if (errorCode != 0) {
            count = 0;
          }
        }
      }
    }

    /// <summary>
    /// Delivers request body bytes either to the sink or to the open disk file.
    /// </summary>
    protected internal void HandleResourceWrite(Object sender, Object handle, byte[] data) {
      object fileHandle;
      int written = 0;
      if (EventSink != null && sender is TElSimpleSAMLIdPServerSessionThread) {
        CustomResponseHandle resource;
        long connectionId = (sender as TElSimpleSAMLIdPServerSessionThread).ConnectionId;
        int[] resultBox;
        String sessionId = GetSessionIDFromThread(sender as TElSimpleSAMLIdPServerSessionThread);
        if ((sender as TElSimpleSAMLIdPServerSessionThread).CustomResponse && handle is CustomResponseHandle) {
          resource = handle as CustomResponseHandle;
          // The bytes are put in the cache before the event so the sink can fetch them with
          // ReadResourceData or ReadResourceDataByName while handling FireResourceWrite; the
          // finally block drops them afterwards whether or not they were read.
          ResourceBuffers.StoreArray(connectionId, resource.ResourceName, data);
          try {
            resultBox = ValueUtilities.PackInt(1);
            EventSink.FireResourceWrite(connectionId, sessionId, resource.ResourceName, resultBox);
          }
          finally {
            ResourceBuffers.RemoveEntries(connectionId, resource.ResourceName);
          }
        }
        else {
          fileHandle = handle;
          // Each write is appended at the end of the file, and the position is moved back to the
          // start afterwards; a null array writes zero bytes.
          FDiskAdapter.FileSeek(fileHandle, 0, TSBFileSeekOrigin.sfsoEnd);
          FDiskAdapter.FileWrite(fileHandle, data, 0, data != null ? data.Length : 0, ref written);
          FDiskAdapter.FileSeek(fileHandle, 0, TSBFileSeekOrigin.sfsoBegin);
        }
      }
    }

    /// <summary>
    /// Ends the life of a handle produced by the open callback: custom handles are reported to the
    /// sink and disposed, disk handles are closed through the adapter.
    /// </summary>
    protected internal void HandleResourceClose(Object sender, Object handle) {
      if (EventSink != null && sender is TElSimpleSAMLIdPServerSessionThread) {
        CustomResponseHandle resource;
        long connectionId = (sender as TElSimpleSAMLIdPServerSessionThread).ConnectionId;
        String sessionId = GetSessionIDFromThread(sender as TElSimpleSAMLIdPServerSessionThread);
        if ((sender as TElSimpleSAMLIdPServerSessionThread).CustomResponse && handle is CustomResponseHandle) {
          resource = handle as CustomResponseHandle;
          EventSink.FireResourceClose(connectionId, sessionId, resource.ResourceName);
          // The handle is disposed through a local reference; the server's own reference to it is
          // not changed here.
          object obj = resource;
          ValueUtilities.DisposeAndNull(ref obj);
          resource = (CustomResponseHandle)obj;
          resource = null;
        }
        else {
          FDiskAdapter.FileClose(handle);
        }
      }
    }

    /// <summary>
    /// When the server lacks an encryption certificate for a provider, looks up the host entity
    /// with the same EntityID (compared ignoring case) and, if that entity names an encryption key,
    /// uses the first certificate whose SHA-1 thumbprint matches that key.
    /// </summary>
    protected internal void tsbsamlIdPServiceProviderInfoUpdateEventCallback(Object Sender, TElSAMLServiceProviderInfo ProvInfo) {
      if (ProvInfo.EncryptionCertificate == null) {
        int spIndex, certIndex;
        int spBound = GetServiceProviders().Count - 1;
        spIndex = 0;
        // The bound is raised by one so the do-while visits 0 through Count-1 and stops when the
        // index equals Count; the enclosing if skips the loop on an empty list.
        if (spIndex <= spBound) {
          spBound++;
          do {
            // The first matching entity ends the search at the break below, whether or not a
            // certificate was found for it.
            if (ValueUtilities.EqualsIgnoreCase(GetServiceProviders().GetEntityAt(spIndex).EntityId, ProvInfo.EntityID)) {
              String encryptionKey = GetServiceProviders().GetEntityAt(spIndex).EncryptionKey;
              int keyLength;
              if (encryptionKey != null) {
                keyLength = encryptionKey.Length;
              }
              else {
                keyLength = 0;
              }
              // An empty or null EncryptionKey leaves the provider without an encryption
              // certificate.
              if (keyLength > 0) {
                int certBound = Certificates.Count - 1;
                certIndex = 0;
                if (certIndex <= certBound) {
                  certBound++;
                  do {
                    // Thumbprint and key are compared ignoring case, so upper- and lower-case hex
                    // forms of the same thumbprint match.
                    if (ValueUtilities.EqualsIgnoreCase(Certificates[certIndex].ThumbprintSha1, GetServiceProviders().GetEntityAt(spIndex).EncryptionKey)) {
                      ProvInfo.EncryptionCertificate = Certificates[certIndex].NativeCertificate;
                      break;
                    }
                    certIndex++;
                  }
                  while (certIndex != certBound);
                }
              }
              break;
            }
            spIndex++;
          }
          while (spIndex != spBound);
        }
      }
    }

    /// <summary>
    /// TLS errors reach the sink through the same FireError call as SAML errors, with an empty
    /// message text.
    /// </summary>
    protected internal void HandleSslError(Object sender, Int32 errorCode, Boolean fatal, Boolean remote) {
      if (EventSink != null) {
        long connectionId;
        String sessionId;
        if (sender is TElSimpleSAMLServerSessionThread) {
          connectionId = (sender as TElSimpleSAMLServerSessionThread).ConnectionId;
          sessionId = GetSessionIDFromThread(sender as TElSimpleSAMLServerSessionThread);
        }
        else {
          connectionId = -(1);
          sessionId = "";
        }
        EventSink.FireError(connectionId, sessionId, errorCode, fatal, remote, "");
      }
    }

    /// <summary>
    /// Forwards the library's error code, message and fatal and remote flags unchanged.
    /// </summary>
    protected internal void HandleSamlError(Object sender, Int32 errorCode, String message, Boolean fatal, Boolean remote) {
      if (EventSink != null) {
        Int64 connectionId;
        String sessionId;
        if (sender is TElSimpleSAMLServerSessionThread) {
          connectionId = (sender as TElSimpleSAMLServerSessionThread).ConnectionId;
          sessionId = GetSessionIDFromThread(sender as TElSimpleSAMLServerSessionThread);
        }
        else {
          connectionId = -(1);
          sessionId = "";
        }
        EventSink.FireError(connectionId, sessionId, errorCode, fatal, remote, message);
      }
    }

    /// <summary>
    /// Fires created or destroyed by the session's stage: idpsStart counts as creation and
    /// idpsFinish as destruction; sessions in any other stage, non-IdP sessions and senders that
    /// are not session threads are ignored.
    /// </summary>
    protected internal void tsbsamlSessionEventCallback(Object Sender, TElSAMLSession Session) {
      TElSAMLIDPSession idpSession = Session as TElSAMLIDPSession;
      TElSimpleSAMLServerSessionThread thread = Sender as TElSimpleSAMLServerSessionThread;
      if (EventSink == null || idpSession == null || thread == null) {
        return;
      }
      if(idpSession.Stage == TSBSAMLIDPStage.idpsStart) {
        EventSink.FireSessionCreated(thread.ConnectionId, idpSession.Session);
      }
      else if(idpSession.Stage == TSBSAMLIDPStage.idpsFinish) {
        EventSink.FireSessionDestroyed(thread.ConnectionId, idpSession.Session);
      }
    }

    /// <summary>
    /// Edits outgoing IdP metadata before it is sent. It adds organization and contact elements
    /// from the host's text settings, applies signature options from the artifacts settings, then
    /// lets the sink inspect or replace the whole XML, reloading the metadata when the text comes
    /// back changed.
    /// </summary>
    protected internal void tsbsamlMetadataPreparedEventCallback(Object Sender, TElSAMLMetadata Metadata, ref Boolean Abort) {
      // Only EntityDescriptor roots are touched; any other root leaves the metadata and Abort
      // unchanged.
      if (!(Metadata.RootElement is TElSAMLEntityDescriptorElement)) {
        return;
      }
      TElSAMLEntityDescriptorElement descriptor = Metadata.RootElement as TElSAMLEntityDescriptorElement;
      // Display name and URL are added only when an organization name is set, because they hang
      // off the same Organization element created here.
      if (!String.IsNullOrEmpty(OrganizationName)) {
        descriptor.Organization = new TElSAMLOrganizationElement();
        TElSAMLOrganizationNameElement nameElement = new TElSAMLOrganizationNameElement();
        nameElement.Value = OrganizationName;
        nameElement.Lang = OrganizationLang;
        descriptor.Organization.OrganizationNames.Add(nameElement);
        if (!String.IsNullOrEmpty(OrganizationDisplayName)) {
          TElSAMLOrganizationDisplayNameElement displayNameElement = new TElSAMLOrganizationDisplayNameElement();
          displayNameElement.Value = OrganizationDisplayName;
          displayNameElement.Lang = OrganizationLang;
          descriptor.Organization.OrganizationDisplayNames.Add(displayNameElement);
        }
        if (!String.IsNullOrEmpty(OrganizationUrl)) {
          TElSAMLOrganizationURLElement urlElement = new TElSAMLOrganizationURLElement();
          urlElement.Value = OrganizationUrl;
          urlElement.Lang = OrganizationLang;
          descriptor.Organization.OrganizationURLs.Add(urlElement);
        }
      }
      // Example text: "type=technical;company=X;telephone=123;extension.urn:ns.Tag=v". It yields a
      // technical contact with company X, one telephone number, and an extension element Tag in
      // namespace urn:ns with content v.
      if (!String.IsNullOrEmpty(ContactPersonText)) {
        String key, value, tagNamespace, tagName, rawKey;
        TElSAMLContactPersonElement contact = new TElSAMLContactPersonElement();
        contact.ContactType = TSBSAMLContactType.sctOther;
        TElSAMLElement extension;
        // Empty entries, such as those produced by a trailing ';', are skipped by the check below.
        string[] entries = ValueUtilities.SplitByChar(ContactPersonText, ';', true);
        if (entries != null) {
          foreach (string entry in entries) {
            if (String.IsNullOrEmpty(entry)) {
              continue;
            }
            int separator = ValueUtilities.IndexOfOrdinal(entry, new String('=', 1));
            // The key is trimmed and lower-cased for matching, while rawKey keeps its case for
            // extension tag names; the value is not trimmed.
            rawKey = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringSafe(entry, ValueUtilities.Zero(), separator - ValueUtilities.Zero()));
            key = ValueUtilities.ToLowerSafe(rawKey);
            value = ValueUtilities.SubstringFrom(entry, separator + 1);
            // Type values are trimmed and lower-cased; an unrecognized type leaves the contact
            // type as it was, sctOther by default.
            if (SBStrUtils.__Global.StringEquals(key, "type")) {
              value = ValueUtilities.TrimOrEmpty(ValueUtilities.ToLowerSafe(value));
              if (SBStrUtils.__Global.StringEquals(value, "technical")) {
                contact.ContactType = TSBSAMLContactType.sctTechnical;
              }
              else if (SBStrUtils.__Global.StringEquals(value, "support")) {
                contact.ContactType = TSBSAMLContactType.sctSupport;
              }
              else if (SBStrUtils.__Global.StringEquals(value, "administrative")) {
                contact.ContactType = TSBSAMLContactType.sctAdministrative;
              }
              else if (SBStrUtils.__Global.StringEquals(value, "billing")) {
                contact.ContactType = TSBSAMLContactType.sctBilling;
              }
              else if (SBStrUtils.__Global.StringEquals(value, "other")) {
                contact.ContactType = TSBSAMLContactType.sctOther;
              }
            }
            else if (SBStrUtils.__Global.StringEquals(key, "company")) {
              // Company, given name and surname keep the last value seen, while each email or
              // telephone entry adds another item.
              contact.Company = value;
            }
            else if (SBStrUtils.__Global.StringEquals(key, "email")) {
              contact.EmailAddresses.Add(value);
            }
            else if (SBStrUtils.__Global.StringEquals(key, "telephone")) {
              contact.TelephoneNumbers.Add(value);
            }
            else if (SBStrUtils.__Global.StringEquals(key, "givenname")) {
              contact.GivenName = value;
            }
            else if (SBStrUtils.__Global.StringEquals(key, "surname")) {
              contact.SurName = value;
            }
            else {
              // The "extension." test runs on the lower-cased key, but the 10-character prefix is
              // stripped from rawKey so the tag keeps its case.
              if (SBStrUtils.__Global.StringStartsWith(key, "extension.")) {
                rawKey = ValueUtilities.SubstringFrom(rawKey, ValueUtilities.Zero() + 10);
              }
              // The last dot separates namespace from tag: "urn:a.b.Tag" gives namespace "urn:a.b"
              // and tag "Tag"; a key with no dot gives an empty namespace.
              separator = SBStrUtils.__Global.StringLastIndexOf(rawKey, '.');
              if (separator >= 0) {
                tagNamespace = SBStrUtils.__Global.StringSubstring(rawKey, 0, separator);
                tagName = SBStrUtils.__Global.StringSubstring(rawKey, separator + 1);
              }
              else {
                tagNamespace = "";
                tagName = rawKey;
              }
              // Any key not recognized above becomes an extension element, so a misspelled key
              // such as "emial" ends up as an extension rather than being dropped.
              extension = new TElSAMLSimpleValueElement();
              ((extension as TElSAMLSimpleValueElement).TagName) = tagName;
              ((extension as TElSAMLSimpleValueElement).TagContent) = value;
              ((extension as TElSAMLSimpleValueElement).TagNamespace) = tagNamespace;
              contact.Extensions.Add(extension);
            }
          }
        }
        descriptor.ContactPersons.Add(contact);
      }
      // A signature handler is present only when the metadata will be signed; its settings come
      // from the host's artifacts settings.
      if (Metadata.Handler is TElSAMLSignatureHandler) {
        // Canonicalization, signature and digest methods are overridden only by non-empty URIs.
        // The two placement switches are always set, from the flag values 1 and 2.
        if (!String.IsNullOrEmpty(GetArtifacts().GetCanonicalizationMethod())) {
          (Metadata.Handler as TElSAMLSignatureHandler).CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(GetArtifacts().GetCanonicalizationMethod());
        }
        (Metadata.Handler as TElSAMLSignatureHandler).SignatureAfterIssuer = (GetArtifacts().GetFlags() & 1) > 0;
        (Metadata.Handler as TElSAMLSignatureHandler).SignatureBeforeDescriptor = (GetArtifacts().GetFlags() & 2) > 0;
        if (!String.IsNullOrEmpty(GetArtifacts().GetSigMethod())) {
          (Metadata.Handler as TElSAMLSignatureHandler).SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(GetArtifacts().GetSigMethod());
        }
        if (!String.IsNullOrEmpty(GetArtifacts().GetDigestMethod())) {
          (Metadata.Handler as TElSAMLSignatureHandler).DigestMethod = SBXMLSec.__Global.URIToDigestMethod(GetArtifacts().GetDigestMethod());
        }
      }
      // The sink sees metadata through the same message-prepared event as protocol messages, with
      // element name EntityDescriptor and empty IDs.
      if (EventSink != null) {
        MemoryStream stream = new MemoryStream();
        byte[] content, original;
        string[] textBox;
        long connectionId;
        bool[] acceptBox;
        object obj;
        // The stream is disposed in finally whether or not saving succeeds.
        try {
          Metadata.SaveToStream(stream);
          content = SBStreams.__Global.StreamReadAll(stream);
        }
        finally {
          obj = stream;
          ValueUtilities.DisposeAndNull(ref obj);
          stream = (MemoryStream)obj;
        }
        if (Sender is TElSimpleSAMLServerSessionThread) {
          connectionId = (Sender as TElSimpleSAMLServerSessionThread).ConnectionId;
        }
        else {
          connectionId = -(1);
        }
        // The original bytes are kept so the later comparison can tell whether the sink changed
        // the text.
        original = SBBufferUtils.__Global.CloneArray(content);
        textBox = ValueUtilities.PackString(SBStrUtils.__Global.UTF8ToStr(content));
        acceptBox = ValueUtilities.PackBool(true);
        EventSink.FireSAMLMessagePrepared(connectionId, "", "", "", "", "", "", "EntityDescriptor", textBox, acceptBox);
        content = SBStrUtils.__Global.StrToUTF8(ValueUtilities.UnpackString(textBox));
        // If the sink returns non-empty text and keeps accept set, changed text is reloaded and
        // unchanged text is left alone; empty text or a cleared accept aborts the send.
        if (content != null && content.Length > 0 && ValueUtilities.UnpackBool(acceptBox)) {
          // Unchanged content skips the reload, and in that case Abort keeps the value the server
          // passed in.
          if (!SBBufferUtils.__Global.CompareContent(content, original)) {
            stream = new MemoryStream();
            try {
              try {
                SBStreams.__Global.StreamWrite(stream, content);
                SBStreams.__Global.SetStreamPosition(stream, 0L);
                // The edited text replaces the metadata object's content; it must parse as
                // metadata or the catch below aborts the send.
                Metadata.LoadFromStream(stream);
                Abort = false;
              }
              catch (Exception) {
                Abort = true;
              }
            }
            finally {
              obj = stream;
              ValueUtilities.DisposeAndNull(ref obj);
              stream = (MemoryStream)obj;
            }
          }
        }
        else {
          Abort = true;
        }
      }
    }

    /// <summary>
    /// Prepared binding XML is passed through unchanged.
    /// </summary>
    protected internal void HandleBindingXmlPrepared(Object sender, Boolean outgoing, String binding, ref String xml) {
    }

    /// <summary>
    /// Received binding XML is passed through unchanged.
    /// </summary>
    protected internal void HandleBindingXmlReceived(Object sender, Boolean incoming, ref String xml) {
    }

    /// <summary>
    /// Lets the sink check a login and password; it may set valid and return user data, both read
    /// back after the call.
    /// </summary>
    protected internal void HandleVerifyCredentials(Object sender, String login, String password, String context, ref Boolean valid, ref String userData) {
      if (EventSink != null) {
        long connectionId;
        String sessionId;
        bool[] validBox;

        String[] userDataBox;
        String spEntityId = "";
        if (sender is TElSimpleSAMLServerSessionThread) {
          connectionId = (sender as TElSimpleSAMLServerSessionThread).ConnectionId;
          sessionId = GetSessionIDFromThread(sender as TElSimpleSAMLServerSessionThread);
          // The service provider's EntityID is included only when the thread is an IdP session
          // thread with a current service provider; otherwise it stays empty.
          if (sender is TElSimpleSAMLIdPServerSessionThread && (sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider != null && (sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSP != null) {
            spEntityId = (sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSP.EntityID;

          }
        }
        else {
          connectionId = -(1);
          sessionId = "";
        }
        validBox = ValueUtilities.PackBool(valid);
        userDataBox = ValueUtilities.PackString(userData);
        EventSink.FireUserAuthVerifyCredentials(connectionId, sessionId, spEntityId, login, password, context, validBox, userDataBox);
        valid = ValueUtilities.UnpackBool(validBox);
        userData = ValueUtilities.UnpackString(userDataBox);
      }
    }

    /// <summary>
    /// Notifications carry the endpoint as host, a colon and the port, for example "host:8080".
    /// </summary>
    protected internal void HandleListeningStarted(Object sender, String host, Int32 port) {
      if (EventSink != null) {
        EventSink.FireNotification("ListeningStarted", host + ":" + ValueUtilities.IntToString(port));
      }
    }

    protected internal void HandleListeningStopped(Object sender, String host, Int32 port) {
      if (EventSink != null) {
        EventSink.FireNotification("ListeningStopped", host + ":" + ValueUtilities.IntToString(port));
      }
    }

    /// <summary>
    /// Reports an unhandled server exception to the sink as a non-fatal remote error, then hands it
    /// to StreamUtils.ThrowWithCode whether or not a sink is set.
    /// </summary>
    protected internal void HandleServerException(Object sender, Exception error) {
      if (EventSink != null) {
        int errorCode;
        long connectionId;
        String sessionId;
        if (sender is TElSimpleSAMLServerSessionThread) {
          connectionId = (sender as TElSimpleSAMLServerSessionThread).ConnectionId;
          sessionId = GetSessionIDFromThread(sender as TElSimpleSAMLServerSessionThread);
        }
        else {
          connectionId = -(1);
          sessionId = "";
        }
        // Library exception types supply their own error code; any other exception is reported
        // with the fixed fallback code also passed to ThrowWithCode below.
        if (error is EElTCPServerError) {
          errorCode = (error as EElTCPServerError).ErrorCode;
        }
        else if (error is ESecureBlackboxError) {
          errorCode = (error as ESecureBlackboxError).ErrorCode;
        }
        else {
          errorCode = 425721857;
        }
        EventSink.FireError(connectionId, sessionId, errorCode, false, true, error.Message);
      }
      StreamUtils.ThrowWithCode(error, 425721857, "Server listener error");
    }

    /// <summary>
    /// Describes a received request or response to the sink and lets it change the processing
    /// action.
    /// </summary>
    protected internal void tsbsamlMessageReceivedEventCallback(Object Sender, TElSAMLRequestAbstractType Request, TElSAMLStatusResponseType Response, String Body, ref Int32 Action) {
      if (EventSink != null) {
        long connectionId;
        int[] actionBox;

        String sessionId;
        if (Sender is TElSimpleSAMLServerSessionThread) {
          connectionId = (Sender as TElSimpleSAMLServerSessionThread).ConnectionId;
          sessionId = GetSessionIDFromThread(Sender as TElSimpleSAMLServerSessionThread);
        }
        else {
          connectionId = -(1);
          sessionId = "";
        }
        string elementName, issuer, issueInstant, messageId, inResponseTo;
        elementName = "";
        issuer = "";
        issueInstant = "";
        messageId = "";
        inResponseTo = "";
        // A request takes precedence over a response; InResponseTo can only come from a response.
        if (Request != null) {
          elementName = Request.ElementName;
          messageId = Request.ID;
          if (Request.Issuer != null) {
            issuer = Request.Issuer.Value;
          }
          issueInstant = ValueUtilities.FormatDateTime(Request.IssueInstant);
        }
        else if (Response != null) {
          elementName = Response.ElementName;
          messageId = Response.ID;
          if (Response.Issuer != null) {
            issuer = Response.Issuer.Value;
          }
          issueInstant = ValueUtilities.FormatDateTime(Response.IssueInstant);
          inResponseTo = Response.InResponseTo;
        }
        actionBox = ValueUtilities.PackInt(Action);
        // The raw body goes to the sink as received; only the action is read back.
        EventSink.FireSAMLMessageReceived(connectionId, sessionId, messageId, issuer, issueInstant, inResponseTo, "", elementName, Body, false, actionBox);
        Action = ValueUtilities.UnpackInt(actionBox);
      }
    }

    /// <summary>
    /// Describes an outgoing message to the sink, which may rewrite the serialized response or
    /// clear Success.
    /// </summary>
    protected internal void tsbsamlMessagePreparedEventCallback(Object Sender, TElSAMLRequestAbstractType PriorRequest, TElSAMLElement SAMLMessage, ref string Response, ref bool Success) {
      if (EventSink != null) {
        long connectionId;
        string[] responseBox;
        string priorRequestId, priorRequestXml, sessionId;
        if (Sender is TElSimpleSAMLServerSessionThread) {
          connectionId = (Sender as TElSimpleSAMLServerSessionThread).ConnectionId;
          sessionId = GetSessionIDFromThread(Sender as TElSimpleSAMLServerSessionThread);
        }
        else {
          connectionId = -(1);
          sessionId = "";
        }
        bool[] successBox;

        TElXMLDOMDocument document;
        TElXMLDOMElement element;
        string inResponseTo, elementName, messageId, destination, issueInstant;
        issueInstant = "";
        destination = "";
        messageId = "";
        // The prior request is re-serialized into a throwaway DOM document to get canonical XML;
        // the document is disposed even when that fails.
        if (PriorRequest != null) {
          priorRequestId = PriorRequest.ID;
          try {
            document = new TElXMLDOMDocument();
            try {
              element = PriorRequest.SaveCopyToXML(document, null);
              document.AppendChild(element);
              priorRequestXml = document.DocumentElement.GetOuterXMLCanonical((short)1);
            }
            finally {
              object obj;
              obj = document;
              ValueUtilities.DisposeAndNull(ref obj);
              document = (TElXMLDOMDocument)obj;
            }
          }
          catch (Exception) {
            priorRequestXml = "";
          }
        }
        else {
          priorRequestId = "";
          priorRequestXml = "";
        }
        // ID, destination, issue instant and element name come from whichever message type this
        // is; only status responses carry InResponseTo.
        if (SAMLMessage is TElSAMLStatusResponseType) {
          inResponseTo = (SAMLMessage as TElSAMLStatusResponseType).InResponseTo;
          elementName = (SAMLMessage as TElSAMLStatusResponseType).ElementName;
          messageId = (SAMLMessage as TElSAMLStatusResponseType).ID;
          destination = (SAMLMessage as TElSAMLStatusResponseType).Destination;
          issueInstant = ValueUtilities.FormatDateTime((SAMLMessage as TElSAMLStatusResponseType).IssueInstant);
        }
        else if (SAMLMessage is TElSAMLRequestAbstractType) {
          inResponseTo = "";
          elementName = (SAMLMessage as TElSAMLRequestAbstractType).ElementName;
          messageId = (SAMLMessage as TElSAMLRequestAbstractType).ID;
          destination = (SAMLMessage as TElSAMLRequestAbstractType).Destination;
          issueInstant = ValueUtilities.FormatDateTime((SAMLMessage as TElSAMLRequestAbstractType).IssueInstant);
        }
        else {
          inResponseTo = "";
          elementName = "";
        }
        responseBox = ValueUtilities.PackString(Response);
        successBox = ValueUtilities.PackBool(Success);
        EventSink.FireSAMLMessagePrepared(connectionId, sessionId, messageId, destination, issueInstant, inResponseTo, priorRequestXml, elementName, responseBox, successBox);
        Success = ValueUtilities.UnpackBool(successBox);
        Response = ValueUtilities.UnpackString(responseBox);
      }
    }

    /// <summary>
    /// Lets the sink supply or change the session information string requested by the server.
    /// </summary>
    protected internal void HandleSessionInfoNeeded(Object sender, ref String sessionInfo) {
      if (EventSink != null) {
        long connectionId;
        if (sender is TElSimpleSAMLServerSessionThread) {
          connectionId = (sender as TElSimpleSAMLServerSessionThread).ConnectionId;
        }
        else {
          connectionId = -(1);
        }
        string[] infoBox = ValueUtilities.PackString(sessionInfo);
        EventSink.FireSessionInfoNeeded(connectionId, infoBox);
        sessionInfo = ValueUtilities.UnpackString(infoBox);
      }
    }

    /// <summary>
    /// Passes the serialized session to the sink for storage, keyed by the session's identifier.
    /// </summary>
    protected internal void tsbsamlSaveSessionStateEventCallback(Object Sender, TElSAMLSession Session) {
      if (EventSink != null) {
        long connectionId;
        if (Sender is TElSimpleSAMLServerSessionThread) {
          connectionId = (Sender as TElSimpleSAMLServerSessionThread).ConnectionId;
        }
        else {
          connectionId = -(1);
        }
        String state = Session.Save();
        EventSink.FireSessionStateSave(connectionId, Session.Session, state);
      }
    }

    /// <summary>
    /// Asks the sink for stored session state under the given ID and rebuilds an IdP session from
    /// it.
    /// </summary>
    protected internal void tsbsamlRetrieveSessionStateEventCallback(Object Sender, string SessionID, ref TElSAMLSession Session) {
      if (EventSink != null) {
        long connectionId;
        if (Sender is TElSimpleSAMLServerSessionThread) {
          connectionId = (Sender as TElSimpleSAMLServerSessionThread).ConnectionId;
        }
        else {
          connectionId = -(1);
        }
        string[] stateBox = ValueUtilities.PackString("");
        EventSink.FireSessionStateRetrieve(connectionId, SessionID, stateBox);
        string state = ValueUtilities.UnpackString(stateBox);
        // Empty state means the sink has nothing stored, and Session becomes null.
        if (!String.IsNullOrEmpty(state)) {
          Session = new TElSAMLIDPSession();
          try {
            Session.Load(state);
          }
          catch (Exception) {
            object obj = Session;
            ValueUtilities.DisposeAndNull(ref obj);
            Session = (TElSAMLSession)obj;
          }
        }
        else {
          Session = null;
        }
      }
    }

    /// <summary>
    /// Reports each stage change with the stage turned into its text form; the session is used
    /// without a null check.
    /// </summary>
    protected internal void tsbsamlChangeIdPSessionStageEventCallback(Object Sender, TElSAMLIDPSession Session, TSBSAMLIDPStage Stage) {
      TElSAMLIDPSession idpSession = Session;
      if (EventSink != null) {
        long connectionId;
        if (Sender is TElSimpleSAMLServerSessionThread) {
          connectionId = (Sender as TElSimpleSAMLServerSessionThread).ConnectionId;
        }
        else {
          connectionId = -(1);
        }
        EventSink.FireSessionEvent(connectionId, idpSession.Session, SamlBindingConverters.IdPSessionStageEnumToStr(Stage));
      }
    }

    /// <summary>
    /// Lets the sink edit the generated login form or reject it through accept.
    /// </summary>
    protected internal void HandleLoginFormPrepared(Object sender, ref String form, ref Boolean accept) {
      if (EventSink != null) {
        long connectionId;
        if (sender is TElSimpleSAMLServerSessionThread) {
          connectionId = (sender as TElSimpleSAMLServerSessionThread).ConnectionId;
        }
        else {
          connectionId = -(1);
        }
        string authnRequestId = "";
        string sessionId = "";
        String[] formBox;
        bool[] acceptBox;

        string spEntityId = "";
        // Request ID and session come from the IdP's current session, and the EntityID from its
        // current service provider; each is checked for null separately.
        if (sender is TElSimpleSAMLIdPServerSessionThread && (sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider != null) {
          if ((sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession != null) {
            authnRequestId = (sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.AuthnRequestID;
            sessionId = (sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.Session;
          }
          if ((sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSP != null) {
            spEntityId = (sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSP.EntityID;

          }
        }
        formBox = ValueUtilities.PackString(form);
        acceptBox = ValueUtilities.PackBool(accept);
        EventSink.FireSignOnPagePrepared(connectionId, sessionId, authnRequestId, spEntityId, "", formBox, acceptBox);
        form = ValueUtilities.UnpackString(formBox);
        accept = ValueUtilities.UnpackBool(acceptBox);
      }
    }

    /// <summary>
    /// Summarizes the prepared assertion for the sink without letting it change anything.
    /// </summary>
    protected internal void tsbsamlIdPAssertionPreparedEventCallback(Object Sender, TElSAMLAssertionElement Assertion) {
      long connectionId;

      String authnRequestId, sessionId;
      string spEntityId = null;
      if (EventSink != null) {
        if (Sender is TElSimpleSAMLServerSessionThread) {
          connectionId = (Sender as TElSimpleSAMLServerSessionThread).ConnectionId;
        }
        else {
          connectionId = -(1);
        }
        authnRequestId = "";
        sessionId = "";
        if (Sender is TElSimpleSAMLIdPServerSessionThread && (Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider != null && (Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession != null) {
          authnRequestId = (Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.AuthnRequestID;
          sessionId = (Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.Session;
          // The EntityID comes from the session's last service provider here, not from the IdP's
          // current one.
          if ((Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.LastSP != null) {
            spEntityId = (Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.LastSP.EntityID;
          }
          else {
            spEntityId = "";
          }
        }
        string attributes, values;
        int statementIndex, attributeIndex, valueIndex;
        string sessionIndexes = "";
        string authnInstants = "";
        string sessionExpirations = "";
        string contextClassRefs = "";
        attributes = "";
        TElSAMLAttributeElement attribute;
        // Authentication statements are collected into four CRLF-joined lists whose line N all
        // belongs to the Nth authentication statement; attribute statements are flattened into
        // name=values lines.
        for (statementIndex = 0; statementIndex < Assertion.StatementCount; statementIndex++) {
          if (Assertion[statementIndex] is TElSAMLAuthnStatementElement) {
            if (sessionIndexes.Length > 0) {
              sessionIndexes += "\r\n";
            }
            sessionIndexes += (Assertion[statementIndex] as TElSAMLAuthnStatementElement).SessionIndex;
            if (authnInstants.Length > 0) {
              authnInstants += "\r\n";
            }
            authnInstants += ValueUtilities.FormatDateTime((Assertion[statementIndex] as TElSAMLAuthnStatementElement).AuthnInstant);
            if (sessionExpirations.Length > 0) {
              sessionExpirations += "\r\n";
            }
            sessionExpirations += ValueUtilities.FormatDateTime((Assertion[statementIndex] as TElSAMLAuthnStatementElement).SessionNotOnOrAfter);
            if (contextClassRefs.Length > 0) {
              contextClassRefs += "\r\n";
            }
            // A missing AuthnContext adds a single space, so the context list keeps one line per
            // statement.
            if ((Assertion[statementIndex] as TElSAMLAuthnStatementElement).AuthnContext != null) {
              contextClassRefs += (Assertion[statementIndex] as TElSAMLAuthnStatementElement).AuthnContext.AuthnContextClassRef;
            }
            else {
              contextClassRefs += " ";
            }
          }
          else if (Assertion[statementIndex] is TElSAMLAttributeStatementElement) {
            // Each attribute becomes "Name=v1;v2" followed by CRLF; values are joined with ';'
            // with no separator after the last one.
            for (attributeIndex = 0; attributeIndex < (Assertion[statementIndex] as TElSAMLAttributeStatementElement).AttributeCount; attributeIndex++) {
              if ((Assertion[statementIndex] as TElSAMLAttributeStatementElement)[attributeIndex] is TElSAMLAttributeElement) {
                attribute = (Assertion[statementIndex] as TElSAMLAttributeStatementElement)[attributeIndex] as TElSAMLAttributeElement;
                values = "";
                for (valueIndex = 0; valueIndex < attribute.ValueCount; valueIndex++) {
                  values += attribute[valueIndex].Value;
                  if (valueIndex < attribute.ValueCount - 1) {
                    values += ";";
                  }
                }
                attributes = attributes + attribute.Name + "=" + values + "\r\n";
              }
            }
          }
        }
        // The subject ID is cast to a NameID element without a null check.
        EventSink.FireAssertionPrepared(connectionId, sessionId, authnRequestId, spEntityId, "", contextClassRefs, ((Assertion.Subject.ID as TElSAMLNameIDElement)).Value, ((Assertion.Subject.ID as TElSAMLNameIDElement)).Format, sessionIndexes, attributes, authnInstants, sessionExpirations);
      }
    }

    /// <summary>
    /// Lets the sink adjust how an authentication request is handled: force authentication, passive
    /// mode, logged-in state and the action code.
    /// </summary>
    protected internal void tsbsamlIdPAuthnRequestReceivedEventCallback(Object Sender, TElSAMLAuthnRequestElement Request, ref Boolean ForceAuthn, ref Boolean IsPassive, ref Boolean LoggedIn, ref Int32 Action) {
      if (EventSink != null) {
        long connectionId;
        if (Sender is TElSimpleSAMLServerSessionThread) {
          connectionId = (Sender as TElSimpleSAMLServerSessionThread).ConnectionId;
        }
        else {
          connectionId = -(1);
        }
        string authnRequestId = "";
        string sessionId = "";
        string spEntityId = "";
        if (Sender is TElSimpleSAMLIdPServerSessionThread && (Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider != null) {
          if ((Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession != null) {
            authnRequestId = (Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.AuthnRequestID;
            sessionId = (Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.Session;
          }
          if ((Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSP != null) {
            spEntityId = (Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSP.EntityID;

          }
        }
        bool[] forceAuthnBox;

        bool[] isPassiveBox;

        bool[] loggedInBox;
        int[] actionBox;
        string[] nameIdFormatBox;
        // The requested NameID format is passed when the request has a NameIDPolicy, otherwise an
        // empty string.
        if (Request.NameIDPolicy != null) {
          nameIdFormatBox = ValueUtilities.PackString(Request.NameIDPolicy.Format);
        }
        else {
          nameIdFormatBox = ValueUtilities.PackString("");
        }
        forceAuthnBox = ValueUtilities.PackBool(ForceAuthn);
        isPassiveBox = ValueUtilities.PackBool(IsPassive);
        loggedInBox = ValueUtilities.PackBool(LoggedIn);
        actionBox = ValueUtilities.PackInt(Action);
        EventSink.FireAuthnRequestReceived(connectionId, sessionId, Request.ID, spEntityId, false, false, nameIdFormatBox, forceAuthnBox, isPassiveBox, loggedInBox, actionBox);
        ForceAuthn = ValueUtilities.UnpackBool(forceAuthnBox);
        IsPassive = ValueUtilities.UnpackBool(isPassiveBox);
        LoggedIn = ValueUtilities.UnpackBool(loggedInBox);
        Action = ValueUtilities.UnpackInt(actionBox);
      }
    }

    /// <summary>
    /// Lets the sink read and rewrite the submitted login form and change the action code.
    /// </summary>
    protected internal void HandleLoginFormReceived(Object sender, ref String form, ref Int32 action) {
      if (EventSink != null) {
        long connectionId;
        if (sender is TElSimpleSAMLServerSessionThread) {
          connectionId = (sender as TElSimpleSAMLServerSessionThread).ConnectionId;
        }
        else {
          connectionId = -(1);
        }
        string authnRequestId = "";
        string sessionId = "";
        if (sender is TElSimpleSAMLIdPServerSessionThread && (sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider != null && (sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession != null) {
          authnRequestId = (sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.AuthnRequestID;
          sessionId = (sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.Session;
        }
        string[] formBox = ValueUtilities.PackString(form);
        int[] actionBox = ValueUtilities.PackInt(action);
        EventSink.FireSignOnResponseReceived(connectionId, sessionId, authnRequestId, formBox, actionBox);
        form = ValueUtilities.UnpackString(formBox);
        action = ValueUtilities.UnpackInt(actionBox);
      }
    }

    /// <summary>
    /// Lets the sink choose the authentication context and whether the custom flow is used. The
    /// offered contexts go over as the list's text. The preset action is 2 when the session is
    /// already in the custom flow and 1 otherwise.
    /// </summary>
    protected internal void tsbsamlChooseAuthnContextEventCallback(Object Sender, TElSAMLAuthnRequestElement Request, TElStringList AuthList, ref String AuthnContextClassRef) {
      if (EventSink != null) {
        long connectionId;
        string sessionId;
        string spEntityId = "";
        string[] contextBox;
        int[] actionBox;
        int action;
        bool customFlow = false;
        TElSAMLIDPSession session = null;
        if (Sender is TElSimpleSAMLServerSessionThread) {
          connectionId = (Sender as TElSimpleSAMLServerSessionThread).ConnectionId;
          sessionId = GetSessionIDFromThread(Sender as TElSimpleSAMLServerSessionThread);
          if (Sender is TElSimpleSAMLIdPServerSessionThread) {
            if ((Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider != null && (Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession != null) {
              session = (Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession;
              if (session.LastSP != null) {
                spEntityId = session.LastSP.EntityID;
              }
              customFlow = session.CustomAuthFlow;
            }
          }
        }
        else {
          connectionId = -(1);
          sessionId = "";
        }
        contextBox = ValueUtilities.PackString(AuthnContextClassRef);
        if (customFlow) {
          actionBox = ValueUtilities.PackInt(2);
        }
        else {
          actionBox = ValueUtilities.PackInt(1);
        }
        EventSink.FireUserAuthStart(connectionId, sessionId, spEntityId, AuthList.Text, contextBox, actionBox);
        action = ValueUtilities.UnpackInt(actionBox);
        AuthnContextClassRef = ValueUtilities.UnpackString(contextBox);
        // The session's custom-flow flag follows the sink's answer: action 2 turns it on, any
        // other action turns it off.
        if (session != null) {
          session.CustomAuthFlow = (action == 2);
        }
        // Action 3 replaces the chosen context with the literal "unsupported".
        if (action == 3) {
          AuthnContextClassRef = "unsupported";
        }
      }
    }

    /// <summary>
    /// Reports a failed attempt along with the session's login, and lets the sink decide whether to
    /// retry.
    /// </summary>
    protected internal void HandleAuthnAttemptFailed(Object sender, string authnContextClassRef, bool finalAttempt, ref bool retry) {
      if (EventSink != null) {
        long connectionId;
        string sessionId;
        string spEntityId = "";
        string login = "";
        TElSAMLIDPSession session;
        if (sender is TElSimpleSAMLServerSessionThread) {
          connectionId = (sender as TElSimpleSAMLServerSessionThread).ConnectionId;
          sessionId = GetSessionIDFromThread(sender as TElSimpleSAMLServerSessionThread);
          if (sender is TElSimpleSAMLIdPServerSessionThread) {
            if ((sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider != null && (sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession != null) {
              session = (sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession;
              if (session.LastSP != null) {
                spEntityId = session.LastSP.EntityID;
              }
              login = session.Login;
            }
          }
        }
        else {
          connectionId = -(1);
          sessionId = "";
        }
        bool[] retryBox = ValueUtilities.PackBool(retry);
        EventSink.FireUserAuthFailed(connectionId, sessionId, spEntityId, authnContextClassRef, login, finalAttempt, retryBox);
        retry = ValueUtilities.UnpackBool(retryBox);
      }
    }

    /// <summary>
    /// Reports a successful login and lets the sink change the NameID, attributes, session index
    /// and assertion lifetime.
    /// </summary>
    protected internal void HandleAuthnAttemptSucceeded(Object sender, string authnContextClassRef, string login, ref string nameId, ref string attributes) {
      if (EventSink != null) {
        long connectionId;
        string sessionId;
        string spEntityId = "";
        string effectiveNameId = nameId;
        string sessionIndex = "";
        TElSAMLIDPSession session = null;
        string[] nameIdBox, attributesBox, sessionIndexBox;
        int[] ttlBox;
        int assertionsTtl = 0;
        if (sender is TElSimpleSAMLServerSessionThread) {
          connectionId = (sender as TElSimpleSAMLServerSessionThread).ConnectionId;
          sessionId = GetSessionIDFromThread(sender as TElSimpleSAMLServerSessionThread);
          if (sender is TElSimpleSAMLIdPServerSessionThread) {
            if ((sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider != null && (sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession != null) {
              session = (sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession;
              if (session.LastSP != null) {
                spEntityId = session.LastSP.EntityID;
              }
              // An empty NameID is filled from the session's NameID element when it has one, so
              // the sink sees the effective identifier.
              if (String.IsNullOrEmpty(effectiveNameId) && session.NameID is TElSAMLNameIDElement) {
                effectiveNameId = (session.NameID as TElSAMLNameIDElement).Value;
              }
              sessionIndex = session.SessionIndex;
              // The current assertion lifetime is offered to the sink so it can be changed per
              // login.
              assertionsTtl = (sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.AssertionsTTL;
            }
          }
        }
        else {
          connectionId = -(1);
          sessionId = "";
        }
        nameIdBox = ValueUtilities.PackString(effectiveNameId);
        attributesBox = ValueUtilities.PackString(attributes);
        sessionIndexBox = ValueUtilities.PackString(sessionIndex);
        ttlBox = ValueUtilities.PackInt(assertionsTtl);
        EventSink.FireUserAuthCompleted(connectionId, sessionId, spEntityId, authnContextClassRef, login, nameIdBox, attributesBox, sessionIndexBox, ttlBox);
        nameId = ValueUtilities.UnpackString(nameIdBox);
        attributes = ValueUtilities.UnpackString(attributesBox);
        sessionIndex = ValueUtilities.UnpackString(sessionIndexBox);
        assertionsTtl = ValueUtilities.UnpackInt(ttlBox);
        // Session index and lifetime are written back only when an IdP session was found; NameID
        // and attributes are returned to the server in every case.
        if (session != null) {
          session.SessionIndex = sessionIndex;
          (sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.AssertionsTTL = assertionsTtl;
        }
      }
    }

    /// <summary>
    /// Asks the sink about a logout request in two steps: first the request itself, then, when the
    /// first answer is action 1, the start of the user logout, whose answer becomes the final
    /// action.
    /// </summary>
    protected internal void tsbsamlIdPLogoutRequestReceivedEventCallback(Object Sender, TElSAMLLogoutRequestElement Request, String NameID, String NameIDFormat, ref Int32 Action) {
      long connectionId;

      string requestId, sessionId, spEntityId, login;
      string sessionIndex = null;
      if (EventSink != null) {
        if (Sender is TElSimpleSAMLServerSessionThread) {
          connectionId = (Sender as TElSimpleSAMLServerSessionThread).ConnectionId;
        }
        else {
          connectionId = -(1);
        }
        requestId = Request.ID;
        sessionId = "";
        spEntityId = "";
        login = "";
        if (Sender is TElSimpleSAMLIdPServerSessionThread && (Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider != null && (Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession != null) {
          sessionId = (Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.Session;
          if ((Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.LastSP != null) {
            spEntityId = (Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.LastSP.EntityID;
          }
          login = (Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.Login;
          // The session index stays null when there is no current IdP session, while the other
          // strings default to empty.
          sessionIndex = (Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.SessionIndex;
        }
        int[] actionBox = ValueUtilities.PackInt(Action);
        EventSink.FireLogoutRequestReceived(connectionId, sessionId, requestId, spEntityId, false, false, NameID, NameIDFormat, sessionIndex, actionBox);
        Action = ValueUtilities.UnpackInt(actionBox);
        // The second event runs only for action 1, with that 1 preset in its box.
        if (Action == 1) {
          actionBox = ValueUtilities.PackInt(Action);
          EventSink.FireUserLogoutStart(connectionId, sessionId, spEntityId, login, NameID, sessionIndex, false, actionBox);
          Action = ValueUtilities.UnpackInt(actionBox);
        }
      }
    }

    /// <summary>
    /// Reports a prepared logout response together with the NameID and session index of the current
    /// session.
    /// </summary>
    protected internal void tsbsamlIdPLogoutResponsePreparedEventCallback(Object Sender, TElSAMLLogoutResponseElement Response) {
      if (EventSink != null) {
        long connectionId;
        if (Sender is TElSimpleSAMLServerSessionThread) {
          connectionId = (Sender as TElSimpleSAMLServerSessionThread).ConnectionId;
        }
        else {
          connectionId = -(1);
        }
        string authnRequestId = "";
        string sessionId = "";
        string nameId = "";
        string nameIdFormat = "";
        string spEntityId = "";
        string sessionIndex = "";
        if (Sender is TElSimpleSAMLIdPServerSessionThread && (Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider != null) {
          if ((Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession != null) {
            authnRequestId = (Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.AuthnRequestID;
            sessionId = (Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.Session;
            // NameID and format are reported only when the session's NameID is a NameID element;
            // otherwise they stay empty.
            if ((Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.NameID is TElSAMLNameIDElement) {
              nameId = ((Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.NameID as TElSAMLNameIDElement).Value;
              nameIdFormat = ((Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.NameID as TElSAMLNameIDElement).Format;
            }
            sessionIndex = (Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.SessionIndex;
          }
          if ((Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSP != null) {
            spEntityId = (Sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSP.EntityID;

          }
        }
        EventSink.FireLogoutResponsePrepared(connectionId, sessionId, authnRequestId, spEntityId, "", nameId, nameIdFormat, sessionIndex);
      }
    }

    /// <summary>
    /// Reports the end of a logout for one entity, with the current session's login and index when
    /// available.
    /// </summary>
    protected internal void HandleLogoutCompleted(Object sender, String entityId, Boolean success) {
      if (EventSink != null) {
        long connectionId;
        if (sender is TElSimpleSAMLServerSessionThread) {
          connectionId = (sender as TElSimpleSAMLServerSessionThread).ConnectionId;
        }
        else {
          connectionId = -(1);
        }
        string sessionId = "";
        string login = "";
        string sessionIndex = "";
        if (sender is TElSimpleSAMLIdPServerSessionThread && (sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider != null && (sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession != null) {
          sessionId = (sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.Session;
          login = (sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.Login;
          sessionIndex = (sender as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.SessionIndex;
        }
        EventSink.FireUserLogoutCompleted(connectionId, sessionId, "", login, entityId, sessionIndex, success);
      }
    }

    /// <summary>
    /// Sets up every signature handler the server creates. A SignatureContext carrying connection,
    /// session and certificates is stored in the handler's Tag for the later signature callbacks
    /// and released when the handler's work is done.
    /// </summary>
    protected internal void tsbsamlSignatureHandlerPreparedEventCallback(Object Sender, TElSAMLSignatureHandler Handler, Boolean VerifyingHandler) {
      SignatureContext context;
      long connectionId;
      string sessionId;
      if (Sender is TElSimpleSAMLServerSessionThread) {
        connectionId = (Sender as TElSimpleSAMLServerSessionThread).ConnectionId;
        sessionId = GetSessionIDFromThread(Sender as TElSimpleSAMLServerSessionThread);
      }
      else {
        connectionId = -(1);
        sessionId = "";
      }
      context = new SignatureContext();
      context.Init(connectionId, sessionId, CertificatesLink);
      Handler.Tag = context;
      // Verifying handlers check references but not certificate chains and work offline without
      // throwing on failure; the context's KnownCerts serve as the certificates the verifier can
      // find.
      if (VerifyingHandler) {
        Handler.ValidateReferences = true;
        Handler.ValidateCertificate = false;
        Handler.ThrowExceptionOnFailure = false;
        Handler.OfflineMode = true;
        Handler.KnownCertStorage = context.KnownCerts;
        Handler.OnSignatureFound += new TSBSAMLXMLSignatureFoundEvent(HandleSignatureFound);
        Handler.OnSignatureValidated += new TSBSAMLXMLSignatureValidatedEvent(tsbsamlxmlSignatureValidatedEventCallback);
        Handler.OnWorkCompleted += new TSBSAMLSecurityHandlerWorkCompletedEvent(HandleSecurityWorkCompleted);
      }
      else {
        // Signing handlers take the host's signing certificate and, when signing certificates are
        // set, the native store filled in StartServer.
        Handler.OnSignerPrepared += new TSBSAMLXMLSignerPreparedEvent(tsbsamlxmlSignerPreparedEventCallback);
        Handler.OnWorkCompleted += new TSBSAMLSecurityHandlerWorkCompletedEvent(HandleSecurityWorkCompleted);
        if (SigningCertHolder != null) {
          Handler.Certificate = SigningCertHolder.NativeCertificate;
        }
        else {
          Handler.Certificate = null;
        }
        // The check is on the public list, yet the native store is filled only in StartServer, so
        // before a start it may still be empty.
        if (SigningCertificates != null && SigningCertificates.Count > 0) {
          Handler.CertStorage = FNativeSigningCertificates;
        }
        else {
          Handler.CertStorage = null;
        }
        // Algorithm URIs from the artifacts settings override the handler defaults only when
        // non-empty.
        if (!String.IsNullOrEmpty(Artifacts.CanonicalizationMethod)) {
          Handler.CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(Artifacts.CanonicalizationMethod);
        }
        if (!String.IsNullOrEmpty(Artifacts.SigMethod)) {
          Handler.SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(Artifacts.SigMethod);
        }
        if (!String.IsNullOrEmpty(Artifacts.DigestMethod)) {
          // A digest name not starting with "http" (ignoring case) is turned into a URI and stored
          // back into Artifacts, so later handlers see the converted value.
          if (!SBStrUtils.__Global.StringStartsWith(Artifacts.DigestMethod, "http", true)) {
            Artifacts.DigestMethod = SamlBindingConverters.DigestAlgorithmUri(Artifacts.DigestMethod, true);
          }
          Handler.DigestMethod = SBXMLSec.__Global.URIToDigestMethod(Artifacts.DigestMethod);
        }
        // The same flag values 1 and 2 as in the metadata handler control where the signature is
        // placed.
        Handler.SignatureAfterIssuer = (Artifacts.Flags & 1) == 1;
        Handler.SignatureBeforeDescriptor = (Artifacts.Flags & 2) == 2;
      }
    }

    /// <summary>
    /// Chooses which X.509 details go into KeyInfo. Artifacts flag values 4, 8, 16, 32 and 64 map
    /// to IncludeDataParams bits 1, 2, 4, 8 and 16; for example flags 20 (4 and 16) give 1 or 4,
    /// that is 5.
    /// </summary>
    protected internal void tsbsamlxmlSignerPreparedEventCallback(Object Sender, ref TElXMLSigner Signer) {
      if (Signer.KeyData is TElXMLKeyInfoX509Data) {
        ((Signer.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams) = 0;
        if ((GetArtifacts().Flags & 4) == 4) {
          (Signer.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams = (Int16)((Signer.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams | 1);
        }
        if ((GetArtifacts().Flags & 8) == 8) {
          (Signer.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams = (Int16)((Signer.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams | 2);
        }
        if ((GetArtifacts().Flags & 16) == 16) {
          (Signer.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams = (Int16)((Signer.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams | 4);
        }
        if ((GetArtifacts().Flags & 32) == 32) {
          (Signer.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams = (Int16)((Signer.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams | 8);
        }
        if ((GetArtifacts().Flags & 64) == 64) {
          (Signer.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams = (Int16)((Signer.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams | 16);
        }
      }
    }

    /// <summary>
    /// Reports a signature found in an XML message and lets the sink decide whether to validate it.
    /// Chain validation is always turned off, whatever the sink does.
    /// </summary>
    protected internal void HandleSignatureFound(Object sender, String issuerRDN, Byte[] serialNumber, Byte[] subjectKeyID, Boolean certFound, ref Boolean validateSignature, ref Boolean validateChain) {
      if (!(sender is TElSAMLSignatureHandler)) {
        return;
      }
      bool[] validateBox;
      int targetType;

      string signatureMethod = SBXMLSec.__Global.SignatureMethodToURI((sender as TElSAMLSignatureHandler).SignatureMethod);
      string digestMethod = SBXMLSec.__Global.DigestMethodToURI((sender as TElSAMLSignatureHandler).DigestMethod);
      long connectionId;

      String sessionId;
      // Connection and session come from the context attached by the handler-prepared callback, so
      // they stay known even though the sender here is the handler, not a thread.
      if ((sender as TElSAMLSignatureHandler).Tag is SignatureContext) {
        connectionId = ((sender as TElSAMLSignatureHandler).Tag as SignatureContext).ConnectionId;
        sessionId = ((sender as TElSAMLSignatureHandler).Tag as SignatureContext).SessionId;
      }
      else {
        connectionId = -(1);
        sessionId = "";
      }
      if (EventSink != null) {
        targetType = -(1);

        String referenceUri;
        string signatureId = "";
        referenceUri = "";
        // TrustedStore is shared by all connections, so it is cleared and refilled under the write
        // lock and released in finally.
        FSharedResource.WaitToWrite();
        try {
          // The store is left holding only the handler's certificate, if it has one, while the
          // sink runs.
          TrustedStore.Clear();
          if ((sender as TElSAMLSignatureHandler).Certificate != null) {
            StorageCopier.CopyCertificate((sender as TElSAMLSignatureHandler).Certificate, TrustedStore, false, false, true);
          }
          validateBox = ValueUtilities.PackBool(validateSignature);
          EventSink.FireSignatureFound(connectionId, sessionId, targetType, "", referenceUri, signatureId, issuerRDN, serialNumber, subjectKeyID, signatureMethod, digestMethod, certFound, validateBox);
          validateSignature = ValueUtilities.UnpackBool(validateBox);
          // When the signer's certificate was not found, the host's configured certificates are
          // added to the context's KnownCerts, skipping those already present, so verification can
          // locate it.
          if (!certFound && (sender as TElSAMLSignatureHandler).Tag is SignatureContext) {
            int index;
            for (index = 0; index < Certificates.Count; index++) {
              if (((sender as TElSAMLSignatureHandler).Tag as SignatureContext).KnownCerts.IndexOf(Certificates[index].NativeCertificate) < 0) {
                ((sender as TElSAMLSignatureHandler).Tag as SignatureContext).KnownCerts.Add((TElX509Certificate)Certificates[index].NativeCertificate, false);
              }
            }
          }
        }
        finally {
          FSharedResource.Done();
        }
      }
      validateChain = false;
    }

    /// <summary>
    /// Reports the validation result for an XML signature and lets the sink override it; the result
    /// is converted to an integer code and back.
    /// </summary>
    protected internal void tsbsamlxmlSignatureValidatedEventCallback(Object Sender, String IssuerRDN, Byte[] SerialNumber, Byte[] SubjectKeyID, ref TSBSAMLXMLSignatureValidity ValidationResult) {
      if (!(Sender is TElSAMLSignatureHandler)) {
        return;
      }
      int targetType;

      string signatureMethod = SBXMLSec.__Global.SignatureMethodToURI((Sender as TElSAMLSignatureHandler).SignatureMethod);
      string digestMethod = SBXMLSec.__Global.DigestMethodToURI((Sender as TElSAMLSignatureHandler).DigestMethod);
      long connectionId;

      String sessionId;
      if ((Sender as TElSAMLSignatureHandler).Tag is SignatureContext) {
        connectionId = ((Sender as TElSAMLSignatureHandler).Tag as SignatureContext).ConnectionId;
        sessionId = ((Sender as TElSAMLSignatureHandler).Tag as SignatureContext).SessionId;
      }
      else {
        connectionId = -(1);
        sessionId = "";
      }
      if (EventSink != null) {
        targetType = -(1);

        String referenceUri;
        string signatureId = "";
        referenceUri = "";
        FSharedResource.WaitToWrite();
        try {
          // As in the signature-found handler, TrustedStore holds only the handler's certificate
          // during the sink call and is guarded by the same lock.
          TrustedStore.Clear();
          if ((Sender as TElSAMLSignatureHandler).Certificate != null) {
            StorageCopier.CopyCertificate((Sender as TElSAMLSignatureHandler).Certificate, TrustedStore, false, false, true);
          }
          int[] validityBox = ValueUtilities.PackInt(SamlBindingConverters.ConvertSignatureValidity(ValidationResult));
          EventSink.FireSignatureValidated(connectionId, sessionId, targetType, "", referenceUri, signatureId, IssuerRDN, SerialNumber, SubjectKeyID, signatureMethod, digestMethod, validityBox);
          ValidationResult = SamlBindingConverters.ConvertSignatureValidityBack(ValueUtilities.UnpackInt(validityBox));
        }
        finally {
          FSharedResource.Done();
        }
      }
    }

    /// <summary>
    /// Tag is cleared before the context is released and disposed, so later callbacks on this
    /// handler cannot reach a disposed context.
    /// </summary>
    protected internal void HandleSecurityWorkCompleted(Object sender, Boolean success) {
      if ((sender is TElSAMLSecurityHandler) && ((sender as TElSAMLSecurityHandler).Tag is SignatureContext)) {
        SignatureContext context = (sender as TElSAMLSecurityHandler).Tag as SignatureContext;
        (sender as TElSAMLSecurityHandler).Tag = null;
        context.Release();
        object obj = context;
        ValueUtilities.DisposeAndNull(ref obj);
        context = (SignatureContext)obj;
      }
    }

    /// <summary>
    /// Handles a signature carried in a redirect-binding query string. The sink is told about it as
    /// target type 3; if it lets processing continue and the binding has no key, the signing key of
    /// a registered service provider whose EntityID matches the issuer is used.
    /// </summary>
    protected internal void tsbsamlRedirectSignatureFoundEventCallback(Object Sender, String Issuer, TElSAMLRedirectBinding Binding, ref Boolean GoAhead) {
      string signatureAlgorithm = Binding.SignatureAlg;
      string digestMethod;
      try {
        // The digest method is derived from the signature algorithm URI; an unknown or empty URI
        // leaves it empty instead of failing.
        short signatureMethod = SBXMLSec.__Global.URIToSignatureMethod(signatureAlgorithm);
        digestMethod = SBXMLSec.__Global.DigestMethodToURI(SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(signatureMethod));
      }
      catch (Exception) {
        digestMethod = "";
      }
      long connectionId;

      String sessionId;
      if (Sender is TElSimpleSAMLServerSessionThread) {
        connectionId = (Sender as TElSimpleSAMLServerSessionThread).ConnectionId;
        sessionId = GetSessionIDFromThread(Sender as TElSimpleSAMLServerSessionThread);
      }
      else {
        connectionId = -(1);
        sessionId = "";
      }
      // The default answer is to go ahead unless the signature policy value is 3; without a sink
      // that default is final.
      GoAhead = !(Artifacts.SignaturePolicy == 3);
      if (EventSink != null) {
        bool[] goAheadBox;

        goAheadBox = ValueUtilities.PackBool(GoAhead);
        // certFound tells the sink whether the binding already has key material.
        EventSink.FireSignatureFound(connectionId, sessionId, 3, Issuer, "", "", "", ValueUtilities.EmptyBytes(), ValueUtilities.EmptyBytes(), signatureAlgorithm, digestMethod, !(Binding.KeyMaterial == null), goAheadBox);
        GoAhead = ValueUtilities.UnpackBool(goAheadBox);
        if (GoAhead && Binding.KeyMaterial == null) {
          int index;
          TElPublicKeyMaterial keyMaterial = null;
          for (index = 0; index < ServiceProviderStore.Count; index++) {
            if (ValueUtilities.EqualsIgnoreCase(ServiceProviderStore.GetEntityAt(index).EntityId, Issuer) && !String.IsNullOrEmpty(ServiceProviderStore.GetEntityAt(index).SigningKey)) {
              // The first matching provider whose signing key yields key material wins; entities
              // with an empty signing key are skipped.
              keyMaterial = TryExtractKeyMaterial(ServiceProviderStore.GetEntityAt(index).SigningKey);
              if (keyMaterial != null) {
                break;
              }
            }
          }
          if (keyMaterial != null) {
            Binding.KeyMaterial = keyMaterial;
          }
        }
      }
    }

    /// <summary>
    /// Reports the redirect signature check result to the sink and lets it override it through an
    /// integer round trip.
    /// </summary>
    protected internal void tsbsamlRedirectSignatureValidatedEventCallback(Object Sender, String Issuer, TElSAMLRedirectBinding Binding, TElPublicKeyCrypto Crypto, ref TSBPublicKeyVerificationResult ValidationResult) {
      string signatureAlgorithm = Binding.SignatureAlg;
      string digestMethod;
      try {
        short signatureMethod = SBXMLSec.__Global.URIToSignatureMethod(signatureAlgorithm);
        digestMethod = SBXMLSec.__Global.DigestMethodToURI(SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(signatureMethod));
      }
      catch (Exception) {
        digestMethod = "";
      }
      long connectionId;

      String sessionId;
      // The thread's binding key is cleared here, once the redirect signature has been checked.
      if (Sender is TElSimpleSAMLServerSessionThread) {
        connectionId = (Sender as TElSimpleSAMLServerSessionThread).ConnectionId;
        sessionId = GetSessionIDFromThread(Sender as TElSimpleSAMLServerSessionThread);
        (Sender as TElSimpleSAMLServerSessionThread).BindingKey = null;
      }
      else {
        connectionId = -(1);
        sessionId = "";
      }
      if (EventSink != null) {
        int[] resultBox = ValueUtilities.PackInt(CryptoHelpers.ConvertPublicKeyVerificationResult(ValidationResult));
        EventSink.FireSignatureValidated(connectionId, sessionId, 3, "", "", "", "", ValueUtilities.EmptyBytes(), ValueUtilities.EmptyBytes(), signatureAlgorithm, digestMethod, resultBox);
        ValidationResult = CryptoHelpers.ConvertPublicKeyVerificationResultBack(ValueUtilities.UnpackInt(resultBox));
      }
    }

    /// <summary>
    /// Password check for the memory auth source: the first user whose name matches the login
    /// ignoring case decides; with no match, valid is left as it came in.
    /// </summary>
    protected internal void HandleCredentialValidation(Object sender, String login, String password, ref Boolean valid) {
      int index;
      for (index = 0; index < AuthSourceStore.Count; index++) {
        if (ValueUtilities.EqualsIgnoreCase(AuthSourceStore[index].GetName(), login)) {
          valid = AuthSourceStore[index].ValidatePassword(password);
          break;
        }
      }
    }

    /// <summary>
    /// Empty handler for events that need a subscriber but no action.
    /// </summary>
    protected internal void HandleIgnoredEvent(Object sender) {
    }


    /// <summary>
    /// Copies only the slots that are set into the server; a cleared slot does not clear the value
    /// the server already holds.
    /// </summary>
    protected internal void ApplyCertificatesToServer() {
      if (SigningCertificateSlot != null) {
        FServer.SigningCertificate = SigningCertHolder.NativeCertificate;
      }
      if (EncryptionCertificateSlot != null) {
        FServer.EncryptionCertificate = EncryptionCertHolder.NativeCertificate;
      }
      if (MetaSigningCertificateSlot != null) {
        FServer.MetaSigningCertificate = MetaSigningCertHolder.NativeCertificate;
      }
      if (ConfirmationCertificateSlot != null) {
        FServer.ConfirmationCertificate = ConfirmationCertHolder.NativeCertificate;
      }
      // The signing key goes over only when its native key is public key material.
      if (SigningKeySlot != null && SigningKeySlot.NativeKey is TElPublicKeyMaterial) {
        FServer.SigningKey = (SigningKeySlot.NativeKey as TElPublicKeyMaterial);
      }
    }

    /// <summary>
    /// Pushes host configuration into the server. Service-provider endpoints are grouped by
    /// EntityID into provider infos with default endpoints chosen, the IdP's own endpoints are
    /// rebuilt from IdpServices, then signing and encryption flags, the metadata URL, the signature
    /// policy and the user list are applied. Called by StartServer and, for own metadata, by
    /// GetMetadataText while inactive.
    /// </summary>
    protected internal void ApplyEndpointSettings() {
      TElSAMLEndpoint endpoint;
      endpoint = null;
      string location;
      SamlServiceCore service;
      TElSAMLServiceProviderInfo providerInfo;
      ArrayList providers;
      int bestPriority, bestIndex;
      // Preferred response bindings start with flag values 16 for sign-on and 8 for logout, and
      // keep them when no provider has an endpoint of that kind.
      short ssoResponseBinding = 16;
      short sloResponseBinding = 8;
      providers = new ArrayList();
      int i, j;
      object obj;
      try {
        for (i = 0; i < SpServices.Count; i++) {
          service = SpServices.GetServiceInfo(i);
          providerInfo = null;
          // Endpoints whose EntityIDs match ignoring case are collected under one provider info.
          for (j = 0; j < providers.Count; j++) {
            if (ValueUtilities.EqualsIgnoreCase((providers[j] as TElSAMLServiceProviderInfo).EntityID, service.EntityId)) {
              providerInfo = providers[j] as TElSAMLServiceProviderInfo;
              break;
            }
          }
          if (providerInfo == null) {
            providerInfo = new TElSAMLServiceProviderInfo();
            providerInfo.EntityID = service.EntityId;
            providers.Add(providerInfo);
          }
          endpoint = new TElSAMLEndpoint();
          endpoint.Location = service.GetLocation();
          // The host's binding index is turned into the library's binding flag value.
          endpoint.Binding = SamlBindingConverters.BindingIndexToFlag(service.Binding);
          endpoint._Index = service.Index;
          endpoint.IsDefault = false;
          endpoint.Priority = service.Priority;
          try {
            // Kind 1 goes to assertion consumer, 2 to single logout and 3 to artifact resolution
            // endpoints; any other kind is rejected with an error.
            switch (service.Service) {
              case 2:
                providerInfo.AddSingleLogoutService(endpoint);
                break;
              case 3:
                providerInfo.AddArtifactResolutionService(endpoint);
                break;
              case 1:
                providerInfo.AddAssertionConsumerService(endpoint);
                break;
              default:
                ValueUtilities.ThrowWithCode(30408716, "SP endpoint of unsupported type encountered (" + ValueUtilities.IntToString(service.Service) + ")");
                break;
            }
          }
          catch (Exception) {
            obj = endpoint;
            ValueUtilities.DisposeAndNull(ref obj);
            endpoint = (TElSAMLEndpoint)obj;
            throw;
          }
        }
        for (i = 0; i < providers.Count; i++) {
          providerInfo = providers[i] as TElSAMLServiceProviderInfo;
          bestPriority = -(1);
          bestIndex = -(1);
          // Only a strictly higher priority replaces the current choice, so ties keep the earliest
          // endpoint and negative priorities are never chosen: priorities 5, 10, 10 pick index 1,
          // and all -1 leave no default.
          for (j = 0; j < providerInfo.SingleLogoutServiceCount; j++) {
            if (providerInfo.get_SingleLogoutServices(j).Priority > bestPriority) {
              bestPriority = providerInfo.get_SingleLogoutServices(j).Priority;
              bestIndex = j;
            }
          }
          if (bestIndex >= 0) {
            providerInfo.get_SingleLogoutServices(bestIndex).IsDefault = true;
            sloResponseBinding = providerInfo.get_SingleLogoutServices(bestIndex).Binding;
          }
          bestPriority = -(1);
          bestIndex = -(1);
          for (j = 0; j < providerInfo.ArtifactResolutionServiceCount; j++) {
            if (providerInfo.get_ArtifactResolutionServices(j).Priority > bestPriority) {
              bestPriority = providerInfo.get_ArtifactResolutionServices(j).Priority;
              bestIndex = j;
            }
          }
          if (bestIndex >= 0) {
            providerInfo.get_ArtifactResolutionServices(bestIndex).IsDefault = true;
          }
          bestPriority = -(1);
          bestIndex = -(1);
          for (j = 0; j < providerInfo.AssertionConsumerServiceCount; j++) {
            if (providerInfo[j].Priority > bestPriority) {
              bestPriority = providerInfo[j].Priority;
              bestIndex = j;
            }
          }
          if (bestIndex >= 0) {
            providerInfo[bestIndex].IsDefault = true;
            ssoResponseBinding = providerInfo[bestIndex].Binding;
          }
          // Preferred bindings are set once per provider, so the values left after the loop come
          // from the last provider, and a provider with no endpoint of a kind keeps the previous
          // provider's binding.
          FServer.AddServiceProvider(providers[i] as TElSAMLServiceProviderInfo);
          FServer.PreferredSingleSignOnResponseBinding = ssoResponseBinding;
          FServer.PreferredSingleLogoutResponseBinding = sloResponseBinding;
        }
      }
      finally {
        // Only the temporary list is disposed; the provider infos have been handed to the server.
        obj = providers;
        ValueUtilities.DisposeAndNull(ref obj);
        providers = (ArrayList)obj;
      }
      // IdP endpoints are cleared first so the duplicate checks below only see services added in
      // this pass.
      FServer.SingleSignOnService = "";
      FServer.SingleLogoutService = "";
      FServer.ArtifactResolutionService = "";
      FServer.AttributeQueryService = "";
      FServer.SingleSignOnServiceBindings = (Int16)0;
      FServer.SingleLogoutServiceBindings = (Int16)0;
      for (i = 0; i < IdpServices.Count; i++) {
        service = IdpServices.GetServiceInfo(i);
        if (!SBStrUtils.__Global.StringStartsWith(service.Location, "http://") && !SBStrUtils.__Global.StringStartsWith(service.Location, "https://")) {
          location = GetUrl();
          if (SBStrUtils.__Global.StringEndsWith(location, new String('/', 1))) {
            location = ValueUtilities.SubstringSafe(location, ValueUtilities.Zero(), (location != null ? location.Length : 0) - 1);
          }
          if (!SBStrUtils.__Global.StringStartsWith(service.Location, new String('/', 1))) {
            location = location + "/";
          }
          location = location + service.Location;
        }
        else {
          location = service.Location;
        }
        try {
          // Kinds 2, 3, 4 and 5 set single logout, artifact resolution, attribute query and single
          // sign-on; a second location for the same kind is rejected unless it matches the first
          // ignoring case.
          switch (service.Service) {
            case 2:
              if (FServer.SingleLogoutService.Length > 0 && !ValueUtilities.EqualsIgnoreCase(FServer.SingleLogoutService, location)) {
                ValueUtilities.ThrowWithCode(30408717, "Multiple endpoints of the same kind are not supported");
              }
              FServer.SingleLogoutService = location;
              // Several bindings on one location are accumulated by adding each binding's flag
              // value to the server's binding set.
              FServer.SingleLogoutServiceBindings = (short)((FServer.SingleLogoutServiceBindings) + SamlBindingConverters.BindingIndexToFlag(service.Binding));
              break;
            case 3:
              if (FServer.ArtifactResolutionService.Length > 0 && !ValueUtilities.EqualsIgnoreCase(FServer.ArtifactResolutionService, location)) {
                ValueUtilities.ThrowWithCode(30408717, "Multiple endpoints of the same kind are not supported");
              }
              // Artifact resolution accepts only binding index 1.
              if (service.Binding != 1) {
                ValueUtilities.ThrowWithCode(30408706, "Only SOAP bindings are supported for ArtifactResolutionService endpoints");
              }
              FServer.ArtifactResolutionService = location;
              break;
            case 4:
              if (FServer.AttributeQueryService.Length > 0 && !ValueUtilities.EqualsIgnoreCase(FServer.AttributeQueryService, location)) {
                ValueUtilities.ThrowWithCode(30408717, "Multiple endpoints of the same kind are not supported");
              }
              FServer.AttributeQueryService = location;
              break;
            case 5:
              if (FServer.SingleSignOnService.Length > 0 && !ValueUtilities.EqualsIgnoreCase(FServer.SingleSignOnService, location)) {
                ValueUtilities.ThrowWithCode(30408717, "Multiple endpoints of the same kind are not supported");
              }
              FServer.SingleSignOnService = location;
              FServer.SingleSignOnServiceBindings = (short)((FServer.SingleSignOnServiceBindings) + SamlBindingConverters.BindingIndexToFlag(service.Binding));
              break;
            default:
              ValueUtilities.ThrowWithCode(30408716, "SP endpoint of unsupported type encountered (" + ValueUtilities.IntToString(service.Service) + ")");
              break;
          }
        }
        catch (Exception) {
          obj = endpoint;
          ValueUtilities.DisposeAndNull(ref obj);
          endpoint = (TElSAMLEndpoint)obj;
          throw;
        }
      }
      // Flag values 524288, 1048576 and 2097152 in the artifacts settings switch assertion
      // signing, response signing and assertion encryption.
      FServer.SignAssertions = (GetArtifacts().Flags & 524288) == 524288;
      FServer.SignResponse = (GetArtifacts().Flags & 1048576) == 1048576;
      FServer.EncryptAssertions = (GetArtifacts().Flags & 2097152) == 2097152;
      FServer.MetadataURL = GetMetadataUrl();
      FServer.SignatureValidationPolicy = SamlBindingConverters.ConvertSignaturePolicyBack(GetArtifacts().GetSignaturePolicy());
      // Users are added to the auth source on each call; a user with an email also gets it
      // registered as an email-format identifier.
      for (i = 0; i < AuthSourceStore.Count; i++) {
        FAuthSource.Add(AuthSourceStore[i].GetName(), AuthSourceStore[i].Password);
        if (!String.IsNullOrEmpty(AuthSourceStore[i].GetEmail())) {
          FAuthSource.SetIdentifier(AuthSourceStore[i].GetName(), "urn:oasis:names:tc:SAML:2.0:nameid-format:email", AuthSourceStore[i].GetEmail(), true);
        }
      }
    }

    /// <summary>
    /// Rebuilds host settings from the server after the IdP's own metadata has been loaded:
    /// endpoints become IdpServices entries with absolute URLs, certificates are copied into the
    /// holders, and the sign flags and metadata URL are written back.
    /// </summary>
    protected internal void SyncEndpointsFromServer() {
      IdpServices.Clear();
      LocalEntity.Reset();
      SetSigningCertificate(null);
      SetEncryptionCertificate(null);
      SetMetaSigningCertificate(null);
      string serverUrl = FServer.URL;
      if (FServer.SingleSignOnService.Length > 0) {
        string ssoUrl;
        ssoUrl = SBXMLSAMLCommon.__Global.ComposeEndpointURL(serverUrl, FServer.SingleSignOnService);
        // Server binding flags 8, 16 and 32 map back to host binding indexes 3, 4 and 5; a
        // location with several flags yields one service entry per binding.
        if ((8 & FServer.SingleSignOnServiceBindings) == 8) {
          AddIdpService(5, 3, ssoUrl, -(1), -(1));
        }
        if ((16 & FServer.SingleSignOnServiceBindings) == 16) {
          AddIdpService(5, 4, ssoUrl, -(1), -(1));
        }
        if ((32 & FServer.SingleSignOnServiceBindings) == 32) {
          AddIdpService(5, 5, ssoUrl, -(1), -(1));
        }
      }
      if (FServer.SingleLogoutService.Length > 0) {
        string sloUrl = SBXMLSAMLCommon.__Global.ComposeEndpointURL(serverUrl, FServer.SingleLogoutService);
        if ((8 & FServer.SingleLogoutServiceBindings) == 8) {
          AddIdpService(2, 3, sloUrl, -(1), -(1));
        }
        if ((16 & FServer.SingleLogoutServiceBindings) == 16) {
          AddIdpService(2, 4, sloUrl, -(1), -(1));
        }
        if ((32 & FServer.SingleLogoutServiceBindings) == 32) {
          AddIdpService(2, 5, sloUrl, -(1), -(1));
        }
      }
      // Attribute query is always recorded with binding index 1.
      if (FServer.AttributeQueryService.Length > 0) {
        string attributeQueryUrl = SBXMLSAMLCommon.__Global.ComposeEndpointURL(serverUrl, FServer.AttributeQueryService);
        AddIdpService(4, 1, attributeQueryUrl, -(1), -(1));
      }
      // Artifact resolution is recorded only when flag value 2 is present in its bindings.
      if (FServer.ArtifactResolutionService.Length > 0) {
        string artifactUrl = SBXMLSAMLCommon.__Global.ComposeEndpointURL(serverUrl, FServer.ArtifactResolutionService);
        if ((2 & FServer.ArtifactResolutionServiceBindings) == 2) {
          AddIdpService(3, 1, artifactUrl, -(1), -(1));
        }
      }
      // Each certificate is cloned from the server's binary into a temporary entry, copied into
      // the holder by the setter, and the temporary entry is then disposed.
      if (FServer.EncryptionCertificate != null) {
        Byte[] encryptionData = SBBufferUtils.__Global.CloneArrayPtr(FServer.EncryptionCertificate.CertificateBinary, 0, FServer.EncryptionCertificate.CertificateSize);
        CertificateEntry encryptionEntry = new CertificateEntry(encryptionData, 0, encryptionData != null ? encryptionData.Length : 0);

        try {
          SetEncryptionCertificate(encryptionEntry);
        }
        finally {
          object obj = encryptionEntry;
          ValueUtilities.DisposeAndNull(ref obj);
          encryptionEntry = (CertificateEntry)obj;
        }
      }
      if (FServer.SigningCertificate != null) {
        Byte[] signingData = SBBufferUtils.__Global.CloneArrayPtr(FServer.SigningCertificate.CertificateBinary, 0, FServer.SigningCertificate.CertificateSize);
        CertificateEntry signingEntry = new CertificateEntry(signingData, 0, signingData != null ? signingData.Length : 0);

        try {
          SetSigningCertificate(signingEntry);
        }
        finally {
          object obj = signingEntry;
          ValueUtilities.DisposeAndNull(ref obj);
          signingEntry = (CertificateEntry)obj;
        }
      }
      if (FServer.MetaSigningCertificate != null) {
        Byte[] metaSigningData = SBBufferUtils.__Global.CloneArrayPtr(FServer.MetaSigningCertificate.CertificateBinary, 0, FServer.MetaSigningCertificate.CertificateSize);
        CertificateEntry metaSigningEntry = new CertificateEntry(metaSigningData, 0, metaSigningData != null ? metaSigningData.Length : 0);

        try {
          SetMetaSigningCertificate(metaSigningEntry);
        }
        finally {
          object obj = metaSigningEntry;
          ValueUtilities.DisposeAndNull(ref obj);
          metaSigningEntry = (CertificateEntry)obj;
        }
      }
      // Sign flags are only added here; bits already set in the artifacts flags are not cleared by
      // this method.
      GetLocalEntity().Flags = 0;
      if (FServer.SignAssertions) {
        GetArtifacts().Flags = GetArtifacts().Flags | 524288;
      }
      if (FServer.SignResponse) {
        GetArtifacts().Flags = GetArtifacts().Flags | 1048576;

      }
      SetMetadataUrl(SBXMLSAMLCommon.__Global.ComposeEndpointURL(serverUrl, FServer.MetadataURL));
    }

    /// <summary>
    /// Returns the current IdP session's identifier, or an empty string for non-IdP threads or when
    /// no session is active yet.
    /// </summary>
    protected internal String GetSessionIDFromThread(TElSimpleSAMLServerSessionThread Thr) {
      string sessionId = "";
      if (Thr is TElSimpleSAMLIdPServerSessionThread && (Thr as TElSimpleSAMLIdPServerSessionThread).IdentityProvider != null && (Thr as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession != null) {
        sessionId = (Thr as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.Session;
      }
      return sessionId;
    }

    public Boolean IsServerActive() {
      Boolean result = FServer.Active;
      return result;
    }

    public String GetBasePath() {
      string result = FDiskAdapter.BasePath;
      return result;
    }

    /// <summary>
    /// The base path is the root directory for disk-served resources.
    /// </summary>
    public void SetBasePath(String value) {
      FDiskAdapter.BasePath = value;
    }

    public String GetHost() {
      string result = FServer.Host;
      return result;
    }

    public void SetHost(String value) {
      FServer.Host = value;
    }

    public String GetUrl() {
      string result = FServer.URL;
      return result;
    }

    public void SetUrl(String value) {
      FServer.URL = value;
    }

    public Int32 GetPort() {
      int result = FServer.Port;
      return result;
    }

    public void SetPort(Int32 value) {
      FServer.Port = value;
    }

    public Boolean GetDeferredStart() {
      bool result = DeferredStart;
      return result;
    }

    public void SetDeferredStart(Boolean value) {
      DeferredStart = value;
    }

    public CertificateList2 GetServerCertificates() {
      CertificateList2 result = ServerCertificatesSlot;
      return result;
    }

    /// <summary>
    /// The incoming list is copied into the owned store, so later changes to the caller's list have
    /// no effect; assigning the store itself or the current slot does nothing, and null empties the
    /// store.
    /// </summary>
    public void SetServerCertificates(CertificateList2 value) {
      if ((value != ServerCertificatesSlot && value != ServerCertStore)) {
        if (StreamUtils.IsNotNull(value)) {
          ServerCertStore.CopyFrom((ObjectCollection)value);
          ServerCertificatesSlot = ServerCertStore;
        }
        else {
          ServerCertStore.Clear();
          ServerCertificatesSlot = null;
        }
      }
    }

    public CertificateList2 GetSigningCertificates() {
      CertificateList2 result = SigningCertificatesSlot;
      return result;
    }

    /// <summary>
    /// Same copy-into-owned-store rule as the server certificates; the native copy used by the
    /// server is filled only at StartServer.
    /// </summary>
    public void SetSigningCertificates(CertificateList2 value) {
      if ((value != SigningCertificatesSlot && value != SigningCertStore)) {
        if (StreamUtils.IsNotNull(value)) {
          SigningCertStore.CopyFrom((ObjectCollection)value);
          SigningCertificatesSlot = SigningCertStore;
        }
        else {
          SigningCertStore.Clear();
          SigningCertificatesSlot = null;
        }
      }
    }

    public CertificateEntry GetSigningCertificate() {
      CertificateEntry result = SigningCertificateSlot;
      return result;
    }

    /// <summary>
    /// The entry is copied into the holder, so the caller keeps its own object; null invalidates
    /// the holder's native certificate and clears the slot, and reassigning the current slot does
    /// nothing.
    /// </summary>
    public void SetSigningCertificate(CertificateEntry value) {
      if ((value != SigningCertificateSlot)) {
        if (StreamUtils.IsNotNull(value)) {
          SigningCertHolder.CopyFrom((CloneableItem)value);
          SigningCertificateSlot = SigningCertHolder;
        }
        else {
          if (SigningCertHolder.NativeCertificate != null) {
            SigningCertHolder.NativeCertificate.Invalidate();
          }
          SigningCertificateSlot = null;
        }
      }
    }

    public CertificateEntry GetEncryptionCertificate() {
      CertificateEntry result = EncryptionCertificateSlot;
      return result;
    }

    public void SetEncryptionCertificate(CertificateEntry value) {
      if ((value != EncryptionCertificateSlot)) {
        if (StreamUtils.IsNotNull(value)) {
          EncryptionCertHolder.CopyFrom((CloneableItem)value);
          EncryptionCertificateSlot = EncryptionCertHolder;
        }
        else {
          if (EncryptionCertHolder.NativeCertificate != null) {
            EncryptionCertHolder.NativeCertificate.Invalidate();
          }
          EncryptionCertificateSlot = null;
        }
      }
    }

    public CertificateEntry GetMetaSigningCertificate() {
      CertificateEntry result = MetaSigningCertificateSlot;
      return result;
    }

    /// <summary>
    /// Besides the copy rule shared with the other certificate setters, metadata signing is
    /// switched on when a certificate is set and off when it is cleared, overriding an earlier
    /// SetSignMetadata call.
    /// </summary>
    public void SetMetaSigningCertificate(CertificateEntry value) {
      if ((value != MetaSigningCertificateSlot)) {
        if (StreamUtils.IsNotNull(value)) {
          MetaSigningCertHolder.CopyFrom((CloneableItem)value);
          MetaSigningCertificateSlot = MetaSigningCertHolder;
        }
        else {
          if (MetaSigningCertHolder.NativeCertificate != null) {
            MetaSigningCertHolder.NativeCertificate.Invalidate();
          }
          MetaSigningCertificateSlot = null;
        }
        FServer.SignMetadata = !(MetaSigningCertificateSlot == null);
      }
    }

    public String GetMetadataUrl() {
      string result = FServer.MetadataURL;
      return result;
    }

    public void SetMetadataUrl(String value) {
      FServer.MetadataURL = value;
    }

    public Boolean GetSignMetadata() {
      bool result = FServer.SignMetadata;
      return result;
    }

    public void SetSignMetadata(Boolean value) {
      FServer.SignMetadata = value;
    }

    public CertificateEntry GetConfirmationCertificate() {
      CertificateEntry result = ConfirmationCertificateSlot;
      return result;
    }

    /// <summary>
    /// Copy rule as for the other certificate setters; the certificate reaches the server only
    /// through ApplyCertificatesToServer.
    /// </summary>
    public void SetConfirmationCertificate(CertificateEntry value) {
      if ((value != ConfirmationCertificateSlot)) {
        if (StreamUtils.IsNotNull(value)) {
          ConfirmationCertHolder.CopyFrom((CloneableItem)value);
          ConfirmationCertificateSlot = ConfirmationCertHolder;
        }
        else {
          if (ConfirmationCertHolder.NativeCertificate != null) {
            ConfirmationCertHolder.NativeCertificate.Invalidate();
          }
          ConfirmationCertificateSlot = null;
        }
      }
    }

    public Boolean GetWantAuthnRequestsSigned() {
      bool result = FServer.WantAuthnRequestsSigned;
      return result;
    }

    public void SetWantAuthnRequestsSigned(Boolean value) {
      FServer.WantAuthnRequestsSigned = value;
    }

    public String GetSingleSignOnService() {
      string result = FServer.SingleSignOnService;
      return result;
    }

    public void SetSingleSignOnService(String value) {
      FServer.SingleSignOnService = value;
    }

    public String GetSingleLogoutService() {
      string result = FServer.SingleLogoutService;
      return result;
    }

    public void SetSingleLogoutService(String value) {
      FServer.SingleLogoutService = value;
    }

    public String GetArtifactResolutionService() {
      string result = FServer.ArtifactResolutionService;
      return result;
    }

    public void SetArtifactResolutionService(String value) {
      FServer.ArtifactResolutionService = value;
    }

    public String GetAttributeQueryService() {
      string result = FServer.AttributeQueryService;
      return result;
    }

    public void SetAttributeQueryService(String value) {
      FServer.AttributeQueryService = value;
    }

    public Boolean GetAllowIdPSso() {
      bool result = FServer.AllowIDPSSO;
      return result;
    }

    public void SetAllowIdPSso(Boolean value) {
      FServer.AllowIDPSSO = value;
    }

    /// <summary>
    /// Binding sets are exchanged as text through the converters in both directions.
    /// </summary>
    public String GetSingleLogoutBindings() {
      string result = SamlBindingConverters.FormatBindingNames(FServer.SingleLogoutServiceBindings);
      return result;
    }

    public void SetSingleLogoutBindings(String value) {
      FServer.SingleLogoutServiceBindings = SamlBindingConverters.ParseBindingNames(value);
    }

    public String GetSingleSignOnBindings() {
      string result = SamlBindingConverters.FormatBindingNames(FServer.SingleSignOnServiceBindings);
      return result;
    }

    public void SetSingleSignOnBindings(String value) {
      FServer.SingleSignOnServiceBindings = SamlBindingConverters.ParseBindingNames(value);
    }

    public String GetIdPSsoPage() {
      string result = FServer.IDPSSOPage;
      return result;
    }

    public void SetIdPSsoPage(String value) {
      FServer.IDPSSOPage = value;
    }

    public String GetAuthFormTemplate() {
      string result = FServer.AuthFormTemplate;
      return result;
    }

    public void SetAuthFormTemplate(String value) {
      FServer.AuthFormTemplate = value;
    }

    public Int32 GetLoginAttemptsLimit() {
      int result = FServer.LoginAttemptsLimit;
      return result;
    }

    public void SetLoginAttemptsLimit(Int32 value) {
      FServer.LoginAttemptsLimit = value;
    }

    /// <summary>
    /// See the field: 0 off, 1 request, anything else require, applied at StartServer.
    /// </summary>
    public Int32 GetClientAuthLevel() {
      int result = ClientAuthLevel;
      return result;
    }

    public void SetClientAuthLevel(Int32 value) {
      ClientAuthLevel = value;
    }

    public String GetIdPSsoPageContent() {
      string result = FServer.IDPSSOPageContent;
      return result;
    }

    public void SetIdPSsoPageContent(String value) {
      FServer.IDPSSOPageContent = value;
    }

    public SocketSettingsStore GetNetworkOptions() {
      SocketSettingsStore result = NetworkSettings;
      return result;
    }

    public TlsSettingsData GetServerOptions() {
      TlsSettingsData result = ServerSettings;
      return result;
    }

    public ExternalCryptoSettings GetRuntimeState() {
      ExternalCryptoSettings result = RuntimeContextStore;
      return result;
    }

    public UserCollection GetAuthSources() {
      UserCollection result = AuthSourceStore;
      return result;
    }

    /// <summary>
    /// Replaces the user list with a copy of value; null leaves it empty, and assigning the store
    /// itself does nothing. The auth source sees the change only at ApplyEndpointSettings.
    /// </summary>
    public void SetAuthSources(UserCollection value) {
      if ((value != AuthSourceStore)) {
        AuthSourceStore.Clear();
        if (StreamUtils.IsNotNull(value)) {
          AuthSourceStore.CopyFrom((ObjectCollection)value);
        }
      }
    }

    public Int32 GetHandshakeTimeout() {
      int result = FServer.HandshakeTimeout;
      return result;
    }

    public void SetHandshakeTimeout(Int32 value) {
      FServer.HandshakeTimeout = value;
    }

    public ConnectionInfoCore GetCurrentConnection() {
      ConnectionInfoCore result = CurrentConnectionSlot;
      return result;
    }

    public CertificateList2 GetConnectionCertificates() {
      CertificateList2 result = ConnectionCertStore;
      return result;
    }

    public CryptoKey2 GetSigningKey() {
      CryptoKey2 result = SigningKeySlot;
      return result;
    }

    /// <summary>
    /// Key counterpart of the certificate setters: a copy into the holder, or invalidation of the
    /// native key on null.
    /// </summary>
    public void SetSigningKey(CryptoKey2 value) {
      if ((value != SigningKeySlot)) {
        if (StreamUtils.IsNotNull(value)) {
          SigningKeyHolder.CopyFrom((CloneableItem)value);
          SigningKeySlot = SigningKeyHolder;
        }
        else {
          if (SigningKeyHolder.NativeKey != null) {
            SigningKeyHolder.NativeKey.Invalidate();
          }
          SigningKeySlot = null;
        }
      }
    }

    public EntityCollection GetServiceProviders() {
      EntityCollection result = ServiceProviderStore;
      return result;
    }

    /// <summary>
    /// Raised by the Process... methods below once the server has produced a response for the
    /// request.
    /// </summary>
    public void RaiseProcessingCompleted(Int64 connectionId, String url, String context, Int32 result, String response, Boolean closeConnection) {
      if (EventSink != null) {
        EventSink.FireProcessingCompleted(connectionId, url, context, result, response, closeConnection);
      }
    }

    /// <summary>
    /// Guard used by methods that need live connections.
    /// </summary>
    public void EnsureActive() {
      if (!FServer.Active) {
        ValueUtilities.ThrowWithCode(1048579, "The server is not active");
      }
    }

    /// <summary>
    /// Extra configuration names are matched ignoring case and read from the server, the session
    /// manager or host fields; unknown names go to the base class.
    /// </summary>
    protected internal override String GetConfig(String name) {
      string result;
      if (ValueUtilities.EqualsIgnoreCase(name, "AssertionsOneTimeUse")) {
        result = GetConverter().FormatBool(FServer.AssertionsOneTimeUse);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "ServerName")) {
        result = GetConverter().FormatString(FServer.ServerName);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "MaxIssueInstantTimeDiff")) {
        result = GetConverter().FormatLong(FServer.MaxIssueInstantTimeDiff);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "AssertionsTTL")) {
        result = GetConverter().FormatLong(FServer.AssertionsTTL);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "DefaultPassiveAuthnContextClassRef")) {
        result = GetConverter().FormatString(FServer.DefaultPassiveAuthnContextClassRef);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "SubjectConfirmationMethod")) {
        result = GetConverter().FormatString(FServer.SubjectConfirmationMethod);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "DefaultNameIDPolicyFormat")) {
        result = GetConverter().FormatString(FServer.DefaultNameIDPolicyFormat);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "NotBeforeTimeout")) {
        result = GetConverter().FormatLong(FServer.NotBeforeTimeout);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "PortRangeFrom")) {
        result = GetConverter().FormatLong(FServer.PortRangeFrom);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "PortRangeTo")) {
        result = GetConverter().FormatLong(FServer.PortRangeTo);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "BoundPort")) {
        result = GetConverter().FormatLong(FServer.BoundPort);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "SessionTTL")) {
        result = GetConverter().FormatLong(FServer.SessionTTL);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "SessionTimeout")) {
        result = GetConverter().FormatLong(FServer.SessionTimeout);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "HandshakeTimeout")) {
        result = GetConverter().FormatLong(FServer.HandshakeTimeout);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath")) {
        result = GetConverter().FormatString(TempPath);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "DualStack")) {
        result = GetConverter().FormatBool(DualStack);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "OrganizationName")) {
        result = GetConverter().FormatString(OrganizationName);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "OrganizationDisplayName")) {
        result = GetConverter().FormatString(OrganizationDisplayName);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "OrganizationURL")) {
        result = GetConverter().FormatString(OrganizationUrl);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "OrganizationLang")) {
        result = GetConverter().FormatString(OrganizationLang);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "ContactPerson")) {
        result = GetConverter().FormatString(ContactPersonText);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "SessionStickAroundTime")) {
        // The cast relies on the session manager created in the constructor being a memory session
        // manager.
        result = GetConverter().FormatLong(((TElMemorySessionManager)FSessionMgr).DisposedStickAroundTime);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreSessionRefCountsWhenDisposing")) {
        result = GetConverter().FormatBool(((TElMemorySessionManager)FSessionMgr).IgnoreRefCountsWhenDisposing);
      }
      else {
        result = base.GetConfig(name);
      }
      return result;
    }

    /// <summary>
    /// Mirror of GetConfig: text values are stored raw and numbers and booleans are parsed by the
    /// converter.
    /// </summary>
    protected internal override void SetConfig(String name, String value) {
      if (ValueUtilities.EqualsIgnoreCase(name, "AssertionsOneTimeUse")) {
        FServer.AssertionsOneTimeUse = GetConverter().ParseBoolValue(value);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "ServerName")) {
        FServer.ServerName = GetConverter().FormatRaw(value);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "MaxIssueInstantTimeDiff")) {
        FServer.MaxIssueInstantTimeDiff = GetConverter().ParseIntValue(value);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "AssertionsTTL")) {
        FServer.AssertionsTTL = GetConverter().ParseIntValue(value);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "DefaultPassiveAuthnContextClassRef")) {
        FServer.DefaultPassiveAuthnContextClassRef = GetConverter().FormatRaw(value);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "SubjectConfirmationMethod")) {
        FServer.SubjectConfirmationMethod = GetConverter().FormatRaw(value);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "DefaultNameIDPolicyFormat")) {
        FServer.DefaultNameIDPolicyFormat = GetConverter().FormatRaw(value);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "NotBeforeTimeout")) {
        FServer.NotBeforeTimeout = GetConverter().ParseIntValue(value);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "PortRangeFrom")) {
        FServer.PortRangeFrom = GetConverter().ParseIntValue(value);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "PortRangeTo")) {
        FServer.PortRangeTo = GetConverter().ParseIntValue(value);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "SessionTTL")) {
        FServer.SessionTTL = GetConverter().ParseIntValue(value);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "SessionTimeout")) {
        FServer.SessionTimeout = GetConverter().ParseIntValue(value);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "HandshakeTimeout")) {
        FServer.HandshakeTimeout = GetConverter().ParseIntValue(value);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath")) {
        TempPath = GetConverter().FormatRaw(value);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "DualStack")) {
        DualStack = GetConverter().ParseBoolValue(value);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "OrganizationName")) {
        OrganizationName = GetConverter().FormatRaw(value);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "OrganizationDisplayName")) {
        OrganizationDisplayName = GetConverter().FormatRaw(value);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "OrganizationURL")) {
        OrganizationUrl = GetConverter().FormatRaw(value);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "OrganizationLang")) {
        OrganizationLang = GetConverter().FormatRaw(value);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "ContactPerson")) {
        ContactPersonText = GetConverter().FormatRaw(value);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "SessionStickAroundTime")) {
        ((TElMemorySessionManager)FSessionMgr).DisposedStickAroundTime = GetConverter().ParseIntValue(value);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreSessionRefCountsWhenDisposing")) {
        ((TElMemorySessionManager)FSessionMgr).IgnoreRefCountsWhenDisposing = GetConverter().ParseBoolValue(value);
      }
      else {
        base.SetConfig(name, value);
      }
    }

    /// <summary>
    /// The base state is cleared first, then the server and all host stores are rebuilt.
    /// </summary>
    protected internal override void ClearState() {
      base.ClearState();
      ResetServer();
    }

    /// <summary>
    /// Creates every owned store and holder before ResetServer runs, because ResetServer empties
    /// them and attaches them to the new server.
    /// </summary>
    public SamlIdPServerHost(Object owner, Object context) : base(owner, context) {
      if (owner is ISamlServerEvents) {
        EventSink = (ISamlServerEvents)owner;
      }
      SBXMLSAMLCore.__Global.Initialize();
      FSessionMgr = new TElMemorySessionManager();
      FAuthSource = new TElSAMLIDPPasswordMemoryAuthSource();
      // The memory auth source delegates password checks to HandleCredentialValidation, which
      // searches AuthSourceStore.
      FAuthSource.OnValidateCredential += new TSBSAMLAuthSourceValidateCredentialEvent(HandleCredentialValidation);
      FArtifactStorage = new TElMemoryArtifactStorage();
      FDiskAdapter = new TElDiskFileSystemAdapter();
      ResourceBuffers = new ArrayCache();
      ServerCertStore = new CertificateList2();
      ServerCertificatesSlot = null;
      FNativeServerCertificates = new TElMemoryCertStorage((TSBComponentBase)null);
      SigningCertStore = new CertificateList2();
      SigningCertificatesSlot = null;
      FNativeSigningCertificates = new TElMemoryCertStorage((TSBComponentBase)null);
      SigningCertHolder = new CertificateEntry();
      SigningCertificateSlot = null;
      EncryptionCertHolder = new CertificateEntry();
      EncryptionCertificateSlot = null;
      MetaSigningCertHolder = new CertificateEntry();
      MetaSigningCertificateSlot = null;
      ConfirmationCertHolder = new CertificateEntry();
      ConfirmationCertificateSlot = null;
      AuthSourceStore = new UserCollection();
      ServiceProviderStore = new EntityCollection();
      ConnectionCertStore = new CertificateList2();
      CurrentConnectionSlot = null;
      SigningKeyHolder = new CryptoKey2();
      SigningKeySlot = null;
      // FServer starts null so ResetServer has no old server to dispose on the first call.
      FServer = null;
      NetworkSettings = new SocketSettingsStore();
      ServerSettings = new ServerConfigurator();
      RuntimeContextStore = new ExternalCryptoSettings();
      // ResetServer also resets the option objects created just above.
      ResetServer();
      RetrieverRegistrar.GetInstance().EnsureInitialized();
    }

    /// <summary>
    /// Disposes the server first, then the stores it was using, then host-side collections; each
    /// reference is disposed through a local and written back. The base cleanup runs last.
    /// </summary>
    public override void DisposeManaged() {
      object obj;
      obj = FServer;
      ValueUtilities.DisposeAndNull(ref obj);
      FServer = (TElSimpleSAMLIdPServer)obj;
      obj = FSessionMgr;
      ValueUtilities.DisposeAndNull(ref obj);
      FSessionMgr = (TElCustomSessionManager)obj;
      obj = FArtifactStorage;
      ValueUtilities.DisposeAndNull(ref obj);
      FArtifactStorage = (TElCustomArtifactStorage)obj;
      obj = FNativeServerCertificates;
      ValueUtilities.DisposeAndNull(ref obj);
      FNativeServerCertificates = (TElMemoryCertStorage)obj;
      obj = ServerCertStore;
      ValueUtilities.DisposeAndNull(ref obj);
      ServerCertStore = (CertificateList2)obj;
      obj = FNativeSigningCertificates;
      ValueUtilities.DisposeAndNull(ref obj);
      FNativeSigningCertificates = (TElMemoryCertStorage)obj;
      obj = SigningCertStore;
      ValueUtilities.DisposeAndNull(ref obj);
      SigningCertStore = (CertificateList2)obj;
      obj = SigningCertHolder;
      ValueUtilities.DisposeAndNull(ref obj);
      SigningCertHolder = (CertificateEntry)obj;
      obj = EncryptionCertHolder;
      ValueUtilities.DisposeAndNull(ref obj);
      EncryptionCertHolder = (CertificateEntry)obj;
      obj = MetaSigningCertHolder;
      ValueUtilities.DisposeAndNull(ref obj);
      MetaSigningCertHolder = (CertificateEntry)obj;
      obj = ConfirmationCertHolder;
      ValueUtilities.DisposeAndNull(ref obj);
      ConfirmationCertHolder = (CertificateEntry)obj;
      obj = FDiskAdapter;
      ValueUtilities.DisposeAndNull(ref obj);
      FDiskAdapter = (TElDiskFileSystemAdapter)obj;
      obj = ResourceBuffers;
      ValueUtilities.DisposeAndNull(ref obj);
      ResourceBuffers = (ArrayCache)obj;
      obj = FAuthSource;
      ValueUtilities.DisposeAndNull(ref obj);
      FAuthSource = (TElSAMLIDPCustomAuthSource)obj;
      obj = NetworkSettings;
      ValueUtilities.DisposeAndNull(ref obj);
      NetworkSettings = (SocketSettingsStore)obj;
      obj = ServerSettings;
      ValueUtilities.DisposeAndNull(ref obj);
      ServerSettings = (ServerConfigurator)obj;
      obj = RuntimeContextStore;
      ValueUtilities.DisposeAndNull(ref obj);
      RuntimeContextStore = (ExternalCryptoSettings)obj;
      obj = AuthSourceStore;
      ValueUtilities.DisposeAndNull(ref obj);
      AuthSourceStore = (UserCollection)obj;
      obj = ServiceProviderStore;
      ValueUtilities.DisposeAndNull(ref obj);
      ServiceProviderStore = (EntityCollection)obj;
      obj = CurrentConnectionSlot;
      ValueUtilities.DisposeAndNull(ref obj);
      CurrentConnectionSlot = (ConnectionInfoCore)obj;
      obj = ConnectionCertStore;
      ValueUtilities.DisposeAndNull(ref obj);
      ConnectionCertStore = (CertificateList2)obj;
      obj = SigningKeyHolder;
      ValueUtilities.DisposeAndNull(ref obj);
      SigningKeyHolder = (CryptoKey2)obj;
      base.DisposeManaged();
    }


    /// <summary>
    /// Both static helpers go through the descriptor singleton.
    /// </summary>
    public static void LoadSettings() {
      LoadSettingsFrom(SamlIdPServerHost.SettingsDescriptor.Instance23);
    }

    public static void SaveSettings() {
      SaveSettingsTo(SamlIdPServerHost.SettingsDescriptor.Instance23);
    }
    

    /// <summary>
    /// Factory and value converter for this component; one shared instance serves as the converter
    /// for every host.
    /// </summary>
    public class SettingsDescriptor : SamlServiceSettings.ComponentFactory {
      public static readonly SamlIdPServerHost.SettingsDescriptor Instance23;
      protected internal SettingsDescriptor() {
      }

      /// <summary>
      /// The singleton is created by the static constructor.
      /// </summary>
      static SettingsDescriptor() {
        Instance23 = new SamlIdPServerHost.SettingsDescriptor();
      }

      public override Type GetComponentType() {
        return typeof(SamlIdPServerHost);
      }

      /// <summary>
      /// Creates a host whose owner becomes its event sink when it implements ISamlServerEvents.
      /// </summary>
      public override Object CreateComponent(Object owner, Object context) {
        return new SamlIdPServerHost(owner, context);
      }

      /// <summary>
      /// Open2 and Close2 route to the static load and save helpers.
      /// </summary>
      public override void Open2() {
        LoadSettingsFrom(this);
      }

      public override void Close2() {
        SaveSettingsTo(this);
      }
    }

    /// <summary>
    /// All configuration values are formatted and parsed by the shared descriptor instance.
    /// </summary>
    public override ComponentBase.ValueConverter GetConverter() {
      return SamlIdPServerHost.SettingsDescriptor.Instance23;
    }

    /// <summary>
    /// The converter argument is not used; loading is delegated to the base factory's shared
    /// instance.
    /// </summary>
    public static void LoadSettingsFrom(ComponentBase.ValueConverter converter) {
      SamlServiceSettings.ComponentFactory.Instance22.Open2();
    }

    public static void SaveSettingsTo(ComponentBase.ValueConverter converter) {
      SamlServiceSettings.ComponentFactory.Instance22.Close2();
    }

    /// <summary>
    /// Adds one endpoint for a service provider, registering the provider first when the host does
    /// not know its EntityID. The endpoint goes to the server's provider info and a matching
    /// service record is appended to SpServices.
    /// </summary>
    public void AddServiceProviderEndpoint(int serviceKind, int binding, String location, Int32 priority, Int32 index, String entityId) {
      SamlServiceCore service;
      int i, found;
      SamlEntityData entity;
      TElSAMLEndpoint endpoint;
      TElSAMLServiceProviderInfo providerInfo = null;
      endpoint = null;
      found = -1;
      // The host store is searched first; a known entity must also be registered with the server
      // or the call fails.
      for (i = 0; i < ServiceProviderStore.Count; i++) {
        if (ValueUtilities.EqualsIgnoreCase(ServiceProviderStore.GetEntityAt(i).GetEntityId(), entityId)) {
          found = i;
          break;
        }
      }
      if (found >= 0) {
        for (i = 0; i < FServer.ServiceProviderCount; i++) {
          if (ValueUtilities.EqualsIgnoreCase(FServer[i].EntityID, entityId)) {
            providerInfo = FServer[i];
            break;
          }
        }
        if (providerInfo == null) {
          ValueUtilities.ThrowWithCode(30408716, "The entity registration could not be found in the provider");
        }
      }
      else {
        // New entities go into the host store and the server together, using the same provider
        // info object.
        entity = new SamlEntityData();
        ServiceProviderStore.AppendReference(entity);
        providerInfo = new TElSAMLServiceProviderInfo();
        providerInfo.EntityID = entityId;
        entity.InitForSPEntry(providerInfo);
        FServer.AddServiceProvider(providerInfo);
      }
      // Endpoint fields are set from the arguments; IsDefault stays false here, and defaults are
      // chosen later by ApplyEndpointSettings.
      endpoint = new TElSAMLEndpoint();
      endpoint.Location = location;
      endpoint.Binding = SamlBindingConverters.BindingIndexToFlag(binding);
      endpoint._Index = index;
      endpoint.IsDefault = false;
      endpoint.Priority = priority;
      try {
        switch (serviceKind) {
          case 2:
            providerInfo.AddSingleLogoutService(endpoint);
            break;
          case 3:
            providerInfo.AddArtifactResolutionService(endpoint);
            break;
          case 1:
            providerInfo.AddAssertionConsumerService(endpoint);
            break;
          default:
            ValueUtilities.ThrowWithCode(30408716, "SP endpoint of unsupported type encountered (" + ValueUtilities.IntToString(serviceKind) + ")");
            break;
        }
      }
      catch (Exception) {
        object obj = endpoint;
        ValueUtilities.DisposeAndNull(ref obj);
        endpoint = (TElSAMLEndpoint)obj;
        throw;
      }
      // The service record mirrors the endpoint so later rebuilds from SpServices include it.
      service = new SamlServiceCore();
      service.Init(endpoint);
      service.Service = serviceKind;
      service.Binding = binding;
      service.Location = location;
      service.Priority = priority;
      service.Index = index;
      service.EntityId = entityId;
      SpServices.AppendReference(service);
    }

    /// <summary>
    /// Certificates are pushed to the server first so the exported metadata carries the current
    /// ones; failures are rethrown with a message.
    /// </summary>
    public void SaveMetadataFile(String fileName) {
      try {
        ApplyCertificatesToServer();
        FServer.SaveMetadata(fileName);
      }
      catch (Exception error) {
        StreamUtils.ThrowWithMessage(error, "Failed to save the SAMP SP metadata to a file");
      }
    }

    /// <summary>
    /// Loads provider metadata from a file and returns the index the server assigns. No
    /// SamlEntityData is appended to ServiceProviderStore here; the provider info is disposed when
    /// loading or adding fails.
    /// </summary>
    public int LoadServiceProviderMetadata(String fileName) {
      TElSAMLServiceProviderInfo providerInfo = new TElSAMLServiceProviderInfo();
      try {
        providerInfo.LoadMetadata(fileName);
        return FServer.AddServiceProvider(providerInfo);
      }
      catch (Exception) {
        object obj = providerInfo;
        ValueUtilities.DisposeAndNull(ref obj);
        providerInfo = (TElSAMLServiceProviderInfo)obj;
        throw;
      }
    }

    /// <summary>
    /// Stream counterpart of SaveMetadataFile with the same certificate step.
    /// </summary>
    public void SaveMetadataToStream(Stream stream) {
      try {
        ApplyCertificatesToServer();
        FServer.SaveMetadata(stream);
      }
      catch (Exception error) {
        StreamUtils.ThrowWithMessage(error, "Failed to save the SAMP SP metadata to a file");
      }
    }

    /// <summary>
    /// Registers an empty provider under a new EntityID. The host store and the server list must
    /// have the same count, and an EntityID already registered (compared ignoring case) is
    /// rejected.
    /// </summary>
    public void RegisterServiceProvider(String entityId, String description) {
      if (ServiceProviderStore.Count != FServer.ServiceProviderCount) {
        ValueUtilities.ThrowWithCode(1048579, "Internal error: inconsistent service state");
      }
      int index;
      for (index = 0; index < FServer.ServiceProviderCount; index++) {
        if (ValueUtilities.EqualsIgnoreCase(entityId, FServer[index].EntityID)) {
          ValueUtilities.ThrowWithCode(1048577, "A service provider with this EntityID is already registered");
        }
      }
      TElSAMLServiceProviderInfo providerInfo = new TElSAMLServiceProviderInfo();
      try {
        providerInfo.EntityID = entityId;
        FServer.AddServiceProvider(providerInfo);
        SamlEntityData entity = new SamlEntityData();
        entity.InitForSPEntry(providerInfo);
        ServiceProviderStore.AppendReference(entity);
      }
      catch (Exception) {
        object obj = providerInfo;
        ValueUtilities.DisposeAndNull(ref obj);
        providerInfo = (TElSAMLServiceProviderInfo)obj;
        throw;
      }
    }

    /// <summary>
    /// Removes the provider by index from the server's list only.
    /// </summary>
    public void RemoveServiceProvider(int index) {
      FServer.RemoveServiceProvider(index);
    }

    /// <summary>
    /// Adds a link for IdP-initiated sign-on to the provider at spIndex and returns the server's
    /// index for it; the link is disposed if adding fails.
    /// </summary>
    public int AddIdPSsoLink(int spIndex, String url, String relayState) {
      TElSAMLIdPSSOLink link = new TElSAMLIdPSSOLink();
      try {
        link.URL = url;
        link.RelayState = relayState;
        link.SPIndex = spIndex;
        return FServer.AddIdPSSOLink(link);
      }
      catch (Exception) {
        object obj = link;
        ValueUtilities.DisposeAndNull(ref obj);
        link = (TElSAMLIdPSSOLink)obj;
        throw;
      }
    }

    public void RemoveIdPSsoLink(int index) {
      FServer.RemoveIdPSSOLink(index);
    }

    /// <summary>
    /// Shorthand for adding a user with no email.
    /// </summary>
    public void AddAuthCredential(String login, String password) {
      AddAuthCredentialWithEmail(login, "", password);
    }

    /// <summary>
    /// Users added here go straight into the auth source, not into AuthSourceStore; a non-empty
    /// email is registered as an email-format identifier.
    /// </summary>
    public void AddAuthCredentialWithEmail(String login, String email, String password) {
      FAuthSource.Add(login, password);
      if (!String.IsNullOrEmpty(email)) {
        FAuthSource.SetIdentifier(login, "urn:oasis:names:tc:SAML:2.0:nameid-format:email", email, true);
      }
    }

    public void RemoveAuthCredential(String login) {
      FAuthSource.Remove(login);
    }

    public void ClearAuthCredentials() {
      FAuthSource.Clear();
    }

    /// <summary>
    /// Names are matched ignoring case; unknown names return an empty string.
    /// </summary>
    public string GetContactDetail(string name) {
      string result;
      if (SBStrUtils.__Global.StringEquals(name, "ContactPerson", true)) {
        result = ContactPersonText;
      }
      else if (SBStrUtils.__Global.StringEquals(name, "OrganizationName", true)) {
        result = OrganizationName;
      }
      else if (SBStrUtils.__Global.StringEquals(name, "OrganizationDisplayName", true)) {
        result = OrganizationDisplayName;
      }
      else if (SBStrUtils.__Global.StringEquals(name, "OrganizationURL", true)) {
        result = OrganizationUrl;
      }
      else if (SBStrUtils.__Global.StringEquals(name, "OrganizationLang", true)) {
        result = OrganizationLang;
      }
      else {
        result = "";
      }
      return result;
    }

    /// <summary>
    /// Unknown names are ignored.
    /// </summary>
    public void SetContactDetail(string name, string value) {
      if (SBStrUtils.__Global.StringEquals(name, "ContactPerson", true)) {
        ContactPersonText = value;
      }
      else if (SBStrUtils.__Global.StringEquals(name, "OrganizationName", true)) {
        OrganizationName = value;
      }
      else if (SBStrUtils.__Global.StringEquals(name, "OrganizationDisplayName", true)) {
        OrganizationDisplayName = value;
      }
      else if (SBStrUtils.__Global.StringEquals(name, "OrganizationURL", true)) {
        OrganizationUrl = value;
      }
      else if (SBStrUtils.__Global.StringEquals(name, "OrganizationLang", true)) {
        OrganizationLang = value;
      }
    }

    /// <summary>
    /// Reads one property of a stored IdP session by name, ignoring case. Unknown names give an
    /// empty string, a missing or non-IdP session raises an error, and any session found is
    /// released in finally.
    /// </summary>
    public string GetSessionProperty(string sessionId, string name) {
      TElSAMLSession session;
      TElSAMLIDPSession idpSession;
      Byte[] certificateData = null;
      session = FServer.FindSession(sessionId);
      int certificateSize;
      String result = null;
      try {
        if (session is TElSAMLIDPSession) {
          idpSession = session as TElSAMLIDPSession;
          if (SBStrUtils.__Global.StringEquals(name, "LoggedIn", true)) {
            result = GetConverter().FormatBool(idpSession.LoggedIn);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "Stage", true)) {
            result = GetConverter().FormatString(SBSAMLIdentityProvider.__Global.IdPSessionStageEnumToStr(idpSession.Stage));
          }
          else if (SBStrUtils.__Global.StringEquals(name, "Login", true)) {
            result = GetConverter().FormatString(idpSession.Login);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "Certificate", true)) {
            // The certificate is saved twice: the first call with an empty buffer reports the
            // size, the buffer is resized, and the second call fills it; the bytes are returned as
            // hex.
            if (idpSession.Certificate != null) {
              certificateSize = 0;
              idpSession.Certificate.SaveToBuffer(ref certificateData, ref certificateSize);
              certificateData = ValueUtilities.ResizeBytes(certificateData, certificateSize);
              idpSession.Certificate.SaveToBuffer(ref certificateData, ref certificateSize);
              result = GetConverter().FormatString(ValueUtilities.BytesToHex(certificateData, 0, certificateSize));
            }
            else {
              result = "";
            }
          }
          else if (SBStrUtils.__Global.StringEquals(name, "NameID", true)) {
            if (idpSession.NameID != null) {
              if (idpSession.NameID is TElSAMLNameIDElement) {
                result = GetConverter().FormatString((idpSession.NameID as TElSAMLNameIDElement).Value);
              }
              else {
                result = "";
              }
            }
            else {
              result = "";
            }
          }
          else if (SBStrUtils.__Global.StringEquals(name, "NameIDFormat", true)) {
            if (idpSession.NameID != null) {
              if (idpSession.NameID is TElSAMLNameIDElement) {
                result = GetConverter().FormatString((idpSession.NameID as TElSAMLNameIDElement).Format);
              }
              else {
                result = "";
              }
            }
            else {
              result = "";
            }
          }
          else if (SBStrUtils.__Global.StringEquals(name, "FormattedNameID", true)) {
            // The formatted form is built from the NameID's value, format, qualifiers and
            // SP-provided ID.
            if (idpSession.NameID != null) {
              if (idpSession.NameID is TElSAMLNameIDElement) {
                result = GetConverter().FormatString(IdentifierElement.Create((idpSession.NameID as TElSAMLNameIDElement).Value, "", (idpSession.NameID as TElSAMLNameIDElement).Format, (idpSession.NameID as TElSAMLNameIDElement).NameQualifier, (idpSession.NameID as TElSAMLNameIDElement).SPNameQualifier, (idpSession.NameID as TElSAMLNameIDElement).SPProvidedID));
              }
              else {
                result = "";
              }
            }
            else {
              result = "";
            }
          }
          else if (SBStrUtils.__Global.StringEquals(name, "LoginAttempts", true)) {
            result = GetConverter().FormatLong(idpSession.LoginAttempts);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "Binding", true)) {
            result = GetConverter().FormatString(SamlBindingConverters.FormatBindingNames(idpSession.Binding));
          }
          else if (SBStrUtils.__Global.StringEquals(name, "ResponseLocation", true)) {
            result = GetConverter().FormatString(idpSession.ResponseLocation);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "AuthnContextClassRef", true)) {
            result = GetConverter().FormatString(idpSession.AuthnContextClassRef);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "NameIDPolicyFormat", true)) {
            result = GetConverter().FormatString(idpSession.NameIDPolicyFormat);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "NameIDPolicyIdentifier", true)) {
            result = GetConverter().FormatString(idpSession.NameIDPolicyIdentifier);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "SessionIndex", true)) {
            result = GetConverter().FormatString(idpSession.SessionIndex);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "IdPSSO", true)) {
            result = GetConverter().FormatBool(idpSession.IdPSSO);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "AuthnRequestID", true)) {
            result = GetConverter().FormatString(idpSession.AuthnRequestID);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "LogoutRequestID", true)) {
            result = GetConverter().FormatString(idpSession.LogoutRequestID);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "CustomAuthFlow", true)) {
            result = GetConverter().FormatBool(idpSession.CustomAuthFlow);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "URL", true)) {
            result = GetConverter().FormatString(idpSession.URL);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "Session", true)) {
            result = GetConverter().FormatString(idpSession.Session);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "RelayState", true)) {
            result = GetConverter().FormatString(idpSession.RelayState);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "Expires", true)) {
            result = GetConverter().FormatString(ValueUtilities.FormatDateTime(idpSession.Expires));
          }
          else if (SBStrUtils.__Global.StringEquals(name, "UserData", true)) {
            result = GetConverter().FormatString(idpSession.UserData);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "SP", true)) {
            if (idpSession.LastSP != null) {
              result = GetConverter().FormatString(idpSession.LastSP.EntityID);
            }
            else {
              result = "";
            }
          }
          else {
            result = "";
          }
        }
        else {
          // A session that exists but is not an IdP session is reported as not found too.
          ValueUtilities.ThrowWithCode(30408719, "Session not found (" + sessionId + ")");
        }
      }
      finally {
        if (session != null) {
          FServer.ReleaseSession(session);
        }
      }
      return result;
    }

    /// <summary>
    /// Writes one IdP session property by name, ignoring case; a recognized change is saved and
    /// passed to the sink for storage with connection ID -1.
    /// </summary>
    public void SetSessionProperty(string sessionId, string name, string value) {
      TElSAMLSession session = FServer.FindSession(sessionId);
      try {
        if (session is TElSAMLIDPSession) {
          TElSAMLIDPSession idpSession;
          Byte[] certificateData;
          int loadResult;
          TElX509Certificate certificate;
          bool changed = true;
          idpSession = session as TElSAMLIDPSession;
          string state;
          if (SBStrUtils.__Global.StringEquals(name, "Login", true)) {
            idpSession.Login = GetConverter().FormatRaw(value);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "Certificate", true)) {
            // The value is hex; the certificate is loaded from the decoded bytes, a non-zero load
            // result raises an error, and the unused certificate is disposed on failure.
            certificateData = ValueUtilities.HexToBytes(GetConverter().FormatRaw(value));
            certificate = new TElX509Certificate((TSBComponentBase)null);
            try {
              loadResult = certificate.LoadFromBufferAuto(certificateData, 0, certificateData != null ? certificateData.Length : 0, "");
              if (loadResult == 0) {
                idpSession.Certificate = certificate;
              }
              else {
                ValueUtilities.ThrowWithCode(30408708, "Failed to load certificate, error " + ValueUtilities.IntToString(loadResult));
              }
            }
            catch (Exception) {
              object obj = certificate;
              ValueUtilities.DisposeAndNull(ref obj);
              certificate = (TElX509Certificate)obj;
              throw;
            }
          }
          else if (SBStrUtils.__Global.StringEquals(name, "NameID", true)) {
            // NameID text can be changed only when the session already has a NameID; otherwise the
            // call does nothing but is still treated as a change.
            if (idpSession.NameID != null) {
              idpSession.NameID.TextValue = GetConverter().FormatRaw(value);
            }
          }
          else if (SBStrUtils.__Global.StringEquals(name, "LoginAttempts", true)) {
            idpSession.LoginAttempts = GetConverter().ParseIntValue(value);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "ResponseLocation", true)) {
            idpSession.ResponseLocation = GetConverter().FormatRaw(value);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "AuthnContextClassRef", true)) {
            idpSession.AuthnContextClassRef = GetConverter().FormatRaw(value);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "NameIDPolicyFormat", true)) {
            idpSession.NameIDPolicyFormat = GetConverter().FormatRaw(value);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "NameIDPolicyIdentifier", true)) {
            idpSession.NameIDPolicyIdentifier = GetConverter().FormatRaw(value);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "SessionIndex", true)) {
            idpSession.SessionIndex = GetConverter().FormatRaw(value);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "IdPSSO", true)) {
            idpSession.IdPSSO = GetConverter().ParseBoolValue(value);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "AuthnRequestID", true)) {
            idpSession.AuthnRequestID = GetConverter().FormatRaw(value);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "LogoutRequestID", true)) {
            idpSession.LogoutRequestID = GetConverter().FormatRaw(value);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "CustomAuthFlow", true)) {
            idpSession.CustomAuthFlow = GetConverter().ParseBoolValue(value);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "URL", true)) {
            idpSession.URL = GetConverter().FormatRaw(value);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "Session", true)) {
            idpSession.Session = GetConverter().FormatRaw(value);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "RelayState", true)) {
            idpSession.RelayState = GetConverter().FormatRaw(value);
          }
          else if (SBStrUtils.__Global.StringEquals(name, "UserData", true)) {
            idpSession.UserData = GetConverter().FormatRaw(value);
          }
          else {
            // Unknown names leave the session untouched and skip the save event.
            changed = false;
          }
          if (changed && EventSink != null) {
            state = idpSession.Save();
            EventSink.FireSessionStateSave(-(1), sessionId, state);
          }
        }
        else {
          ValueUtilities.ThrowWithCode(30408719, "Session not found (" + sessionId + ")");
        }
      }
      finally {
        if (session != null) {
          FServer.ReleaseSession(session);
        }
      }
    }

    /// <summary>
    /// Hands raw request bytes to the server for the given connection and returns its response
    /// bytes.
    /// </summary>
    public byte[] ProcessGenericRequest(long connectionId, byte[] request) {
      byte[] response = FServer.ProcessGenericRequest(connectionId, request);
      return response;
    }

    /// <summary>
    /// Loads metadata text. Own metadata replaces the IdP configuration inside the server and is
    /// synced back into host settings; other metadata is registered as a service provider in both
    /// the server and the host store.
    /// </summary>
    public void LoadMetadataFromText(string metadata, bool ownMetadata) {
      MemoryStream stream;
      byte[] data = SBStrUtils.__Global.StrToUTF8(metadata);
      stream = new MemoryStream();
      TElSAMLServiceProviderInfo providerInfo;
      SamlEntityData entity;
      object obj;
      try {
        stream.Write(data, 0, data != null ? data.Length : 0);
        stream.Position = 0;
        if (ownMetadata) {
          // The session manager is reattached after the load so the server keeps using the shared
          // FSessionMgr.
          FServer.LoadIdPMetadata(stream);
          FServer.SessionManager = FSessionMgr;
          SyncEndpointsFromServer();
        }
        else {
          providerInfo = new TElSAMLServiceProviderInfo();
          try {
            providerInfo.LoadMetadata(stream);
            FServer.AddServiceProvider(providerInfo);
            entity = new SamlEntityData();
            entity.InitForSPEntry(providerInfo);
            ServiceProviderStore.AppendReference(entity);
          }
          catch (Exception) {
            obj = providerInfo;
            ValueUtilities.DisposeAndNull(ref obj);
            providerInfo = (TElSAMLServiceProviderInfo)obj;
            throw;
          }
        }
      }
      finally {
        obj = stream;
        ValueUtilities.DisposeAndNull(ref obj);
        stream = (MemoryStream)obj;
      }
    }

    /// <summary>
    /// Returns the IdP's own metadata as text; while the server is inactive the host's certificates
    /// and endpoints are applied first so the output is current. Metadata of other entities is not
    /// produced.
    /// </summary>
    public string GetMetadataText(bool ownMetadata, int options) {
      MemoryStream stream;
      Byte[] data = null;
      if (!IsServerActive()) {
        ApplyCertificatesToServer();
        if (ownMetadata) {
          ApplyEndpointSettings();
        }
      }
      stream = new MemoryStream();
      try {
        if (ownMetadata) {
          FServer.SaveMetadata(stream);
        }
        else {
          ValueUtilities.ThrowNotImplemented();
        }
        stream.Position = 0;
        // The buffer is sized to the stream length and filled in one read before decoding as
        // UTF-8.
        data = ValueUtilities.ResizeBytes(data, (int)stream.Length);
        stream.Read(data, 0, data != null ? data.Length : 0);
        return SBStrUtils.__Global.UTF8ToStr(data);
      }
      finally {
        object obj = stream;
        ValueUtilities.DisposeAndNull(ref obj);
        stream = (MemoryStream)obj;
      }
    }

    /// <summary>
    /// Prepares and starts the server. It checks the base path and that the server is not running,
    /// applies TLS and network options, fills the native certificate stores, applies certificates
    /// and endpoints, sets client authentication, raises the pre-start intercept, and activates
    /// unless the start is deferred.
    /// </summary>
    public void StartServer() {
      if (String.IsNullOrEmpty(FDiskAdapter.BasePath) && !DeferredStart) {
        ValueUtilities.ThrowWithCode(30408707, "Base directory not set");
      }
      if (FServer.Active) {
        ValueUtilities.ThrowWithCode(1048579, "The server is already in active state");
      }
      ServerSettings.ApplyForServer(FServer);
      FServer.UseIPv6 = NetworkSettings.UseIPv6;
      FServer.SocketSettings.DualStack = DualStack;
      // The native stores are refilled from the host lists at each start and emptied again by
      // StopServer.
      if (ServerCertStore != null && ServerCertStore.GetCount() > 0) {
        StorageCopier.CopyCertificates(ServerCertStore, FNativeServerCertificates, true);
        FServer.CertStorage = FNativeServerCertificates;
      }
      if (SigningCertStore != null && SigningCertStore.GetCount() > 0) {
        StorageCopier.CopyCertificates(SigningCertStore, FNativeSigningCertificates, true);
        FServer.SigningCertStorage = FNativeSigningCertificates;
      }
      ApplyCertificatesToServer();
      ApplyEndpointSettings();
      if (ClientAuthLevel == 0) {
        FServer.ClientAuthentication = false;
      }
      else {
        FServer.ClientAuthentication = true;
        if (ClientAuthLevel == 1) {
          FServer.AuthenticationLevel = TSBAuthenticationLevel.alRequestCert;
        }
        else {
          FServer.AuthenticationLevel = TSBAuthenticationLevel.alRequireCert;
        }
      }
      // The intercept sees the fully configured server before activation, even for a deferred
      // start.
      RaiseIntercept(0, "SAMLIdPServer.BeforeStartServer.SAMLIdPServer", FServer);
      if (!DeferredStart) {
        try {
          FServer.Active = true;
        }
        catch (Exception error) {
          StreamUtils.ThrowWithMessage(error, "Failed to start the server");
        }
      }
    }

    /// <summary>
    /// The native certificate stores are emptied in finally, so they are cleared even when stopping
    /// fails or the server was not running.
    /// </summary>
    public void StopServer() {
      try {
        if (FServer.Active) {
          try {
            FServer.Active = false;
          }
          catch (Exception error) {
            StreamUtils.ThrowWithMessage(error, "Failed to stop the server");
          }
        }
      }
      finally {
        FNativeServerCertificates.Clear();
        FNativeSigningCertificates.Clear();
      }
    }

    /// <summary>
    /// Loads TLS details and client certificates for one connection into CurrentConnection and
    /// ConnectionCertificates. The previous connection info is disposed first, and the temporary
    /// library objects are disposed in finally.
    /// </summary>
    public void LoadConnectionInfo(long connectionId) {
      EnsureActive();
      SBSSLServer.TElSimpleSSLServerConnectionInfo connectionInfo = new SBSSLServer.TElSimpleSSLServerConnectionInfo();
      SBCustomCertStorage.TElMemoryCertStorage certificates = new SBCustomCertStorage.TElMemoryCertStorage();
      TElX509Certificate certificate;
      CertificateEntry entry;
      byte[] certificateData;
      int index;
      object obj;
      try {
        FServer.GetConnectionInfo((int)connectionId, connectionInfo, certificates);
        if (CurrentConnectionSlot != null) {
          obj = CurrentConnectionSlot;
          ValueUtilities.DisposeAndNull(ref obj);
          CurrentConnectionSlot = (ConnectionInfoCore)obj;
        }
        CurrentConnectionSlot = new ConnectionInfoCore(connectionId, connectionInfo.Address, connectionInfo.Port);
        CurrentConnectionSlot.Load(connectionInfo.ConnectionInfo);
        ConnectionCertStore.Clear();
        for (index = 0; index < certificates.Count; index++) {
          certificate = certificates[index];
          // Each certificate is saved to a byte buffer and wrapped in a new entry owned by
          // ConnectionCertStore.
          certificateData = certificate.SaveToBuffer("", 1);
          entry = new CertificateEntry(certificateData, 0, certificateData != null ? certificateData.Length : 0);
          ConnectionCertStore.AppendReference(entry);
        }
      }
      finally {
        obj = certificates;
        ValueUtilities.DisposeAndNull(ref obj);
        certificates = (SBCustomCertStorage.TElMemoryCertStorage)obj;
        obj = connectionInfo;
        ValueUtilities.DisposeAndNull(ref obj);
        connectionInfo = (SBSSLServer.TElSimpleSSLServerConnectionInfo)obj;
      }
    }

    /// <summary>
    /// Each client line from the server is followed by CRLF, including the last one; no clients
    /// gives an empty string.
    /// </summary>
    public string ListClientsText() {
      SBStringList.TElStringList clients;
      int index;
      string result = "";
      clients = new SBStringList.TElStringList();
      try {
        FServer.ListClients(clients);
        for (index = 0; index < clients.Count; index++) {
          result = result + clients[index] + "\r\n";
        }
      }
      finally {
        object obj = clients;
        ValueUtilities.DisposeAndNull(ref obj);
        clients = (SBStringList.TElStringList)obj;
      }
      return result;
    }

    /// <summary>
    /// Asks the server to close one client, optionally forced; failures are rethrown with a
    /// message.
    /// </summary>
    public bool DisconnectClient(long connectionId, bool forced) {
      EnsureActive();
      bool result;
      try {
        result = FServer.CloseClient((int)connectionId, forced);
      }
      catch (Exception error) {
        result = false;
        StreamUtils.ThrowWithMessage(error, "Disconnect failed");
      }
      return result;
    }

    /// <summary>
    /// Each of these handlers returns the fixed result 6 without touching its arguments.
    /// </summary>
    public int HandlePlaceholder1(long connectionId, string sessionId, int kind, string data) {
      int result = 6;
      return result;
    }

    public int HandlePlaceholder2(long connectionId, string sessionId, int kind, string data) {
      int result = 6;
      return result;
    }

    public int HandlePlaceholder3(long connectionId, string sessionId, int kind, string data, string extra) {
      int result = 6;
      return result;
    }

    public Int32 HandlePlaceholder4(Int64 connectionId, String sessionId, Int32 kind, String data, String extra) {
      Int32 result = 6;
      return result;
    }

    public int HandlePlaceholder5(long connectionId, string url, string data, string context) {
      int result = 6;
      return result;
    }

    public int HandlePlaceholder6(long connectionId, string url, string data, string context) {
      int result = 6;
      return result;
    }

    public int HandlePlaceholder7(long connectionId, string url, string data, string context) {
      int result = 6;
      return result;
    }

    /// <summary>
    /// Runs a sign-out request through the server. The request is UTF-8 encoded, the server may
    /// change the response URL and ask to close the connection, and the converted result goes both
    /// to the sink through RaiseProcessingCompleted and to the caller.
    /// </summary>
    public int ProcessSignOutRequest(long connectionId, string url, string request, string context) {
      Byte[] response = null;
      TSBSAMLRequestProcessingResult processingResult;
      bool closeConnection;
      string responseUrl;
      responseUrl = url;
      closeConnection = false;
      processingResult = FServer.ProcessSignOutRequest(connectionId, ref responseUrl, SBStrUtils.__Global.StrToUTF8(request), ref response, ref closeConnection);
      int result = ConvertProcessingResult(processingResult);
      RaiseProcessingCompleted(connectionId, responseUrl, context, result, SBStrUtils.__Global.UTF8ToStr(response), closeConnection);
      return result;
    }

    /// <summary>
    /// Same flow as sign-out, for sign-on requests.
    /// </summary>
    public int ProcessSignOnRequest(long connectionId, string url, string request, string context) {
      Byte[] response = null;
      TSBSAMLRequestProcessingResult processingResult;
      bool closeConnection;
      string responseUrl;
      responseUrl = url;
      closeConnection = false;
      processingResult = FServer.ProcessSignOnRequest(connectionId, ref responseUrl, SBStrUtils.__Global.StrToUTF8(request), ref response, ref closeConnection);
      int result = ConvertProcessingResult(processingResult);
      RaiseProcessingCompleted(connectionId, responseUrl, context, result, SBStrUtils.__Global.UTF8ToStr(response), closeConnection);
      return result;
    }

    /// <summary>
    /// Same flow as sign-out, for a submitted login form.
    /// </summary>
    public int ProcessLoginForm(long connectionId, string url, string request, string context) {
      Byte[] response = null;
      TSBSAMLRequestProcessingResult processingResult;
      bool closeConnection;
      string responseUrl;
      responseUrl = url;
      closeConnection = false;
      processingResult = FServer.ProcessLoginForm(connectionId, ref responseUrl, SBStrUtils.__Global.StrToUTF8(request), ref response, ref closeConnection);
      int result = ConvertProcessingResult(processingResult);
      RaiseProcessingCompleted(connectionId, responseUrl, context, result, SBStrUtils.__Global.UTF8ToStr(response), closeConnection);
      return result;
    }

    /// <summary>
    /// Looks up a header of the connection's current request. Custom headers are searched first for
    /// an entry starting with "Name: " (for "X-Id" and "X-Id: 42" the result is "42"); otherwise
    /// well-known names are read from parsed fields, ignoring case. An empty name returns the raw
    /// headers, and a connection without a current request returns an empty string.
    /// </summary>
    public string GetRequestHeader(long connectionId, string name) {
      if (!FServer.Active && !DeferredStart) {
        ValueUtilities.ThrowWithCode(1048579, "The server is not active");
      }
      TElTCPServerClientThread thread;
      SBStringList.TElStringList headers;
      int index;
      bool found;
      string lowerName;
      SBHTTPSServer.TElHTTPServerRequestParams request;
      String result = "";
      try {
        thread = FServer.GetClientThreadByID((int)connectionId);
        if (thread is TElSimpleSAMLIdPServerSessionThread && (thread as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentRequest != null) {
          request = (thread as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentRequest;
          headers = request.CustomHeaders;
          found = false;
          for (index = 0; index < headers.Count; index++) {
            if (ValueUtilities.IndexOfOrdinal(headers[index], name + ": ") == ValueUtilities.Zero()) {
              result = ValueUtilities.SubstringFrom(headers[index], (name + ": ").Length + ValueUtilities.Zero());
              found = true;
              break;
            }
          }
          if (!found) {
            lowerName = ValueUtilities.ToLowerSafe(name);
            // The emptiness test is on the original name; the other comparisons use its
            // lower-cased form.
            if (SBStrUtils.__Global.StringIsEmpty(name)) {
              result = request.RawHeaders;
            }
            else if (SBStrUtils.__Global.StringEquals(lowerName, "content-length")) {
              result = ValueUtilities.LongToString(request.ContentLength);
            }
            else if (SBStrUtils.__Global.StringEquals(lowerName, "content-range-start")) {
              result = ValueUtilities.LongToString(request.ContentRangeStart);
            }
            else if (SBStrUtils.__Global.StringEquals(lowerName, "content-range-end")) {
              result = ValueUtilities.LongToString(request.ContentRangeEnd);
            }
            else if (SBStrUtils.__Global.StringEquals(lowerName, "content-range-fullsize")) {
              result = ValueUtilities.LongToString(request.ContentRangeFullSize);
            }
            else if (SBStrUtils.__Global.StringEquals(lowerName, "content-type")) {
              result = request.ContentType;
            }
            else if (SBStrUtils.__Global.StringEquals(lowerName, "custom")) {
              result = request.CustomHeaders.Text;
            }
            else if (SBStrUtils.__Global.StringEquals(lowerName, "cookies") || SBStrUtils.__Global.StringEquals(lowerName, "cookie")) {
              result = request.Cookies.Text;
            }
            else if (SBStrUtils.__Global.StringEquals(lowerName, "date")) {
              // Date headers are returned in UTC text form.
              result = SBDateUtils.__Global.DateTimeToUTCTime(request.Date, true);
            }
            else if (SBStrUtils.__Global.StringEquals(lowerName, "accept")) {
              result = request.Accept;
            }
            else if (SBStrUtils.__Global.StringEquals(lowerName, "accept-charset")) {
              result = request.AcceptCharset;
            }
            else if (SBStrUtils.__Global.StringEquals(lowerName, "accept-language")) {
              result = request.AcceptLanguage;
            }
            else if (SBStrUtils.__Global.StringEquals(lowerName, "authorization")) {
              result = request.Authorization;
            }
            else if (SBStrUtils.__Global.StringEquals(lowerName, "connection")) {
              result = request.Connection;
            }
            else if (SBStrUtils.__Global.StringEquals(lowerName, "if-match")) {
              result = request.IfMatch;
            }
            else if (SBStrUtils.__Global.StringEquals(lowerName, "if-modified-since")) {
              result = SBDateUtils.__Global.DateTimeToUTCTime(request.IfModifiedSince, true);
            }
            else if (SBStrUtils.__Global.StringEquals(lowerName, "if-none-match")) {
              result = request.IfNoneMatch;
            }
            else if (SBStrUtils.__Global.StringEquals(lowerName, "if-unmodified-since")) {
              result = SBDateUtils.__Global.DateTimeToUTCTime(request.IfUnmodifiedSince, true);
            }
            else if (SBStrUtils.__Global.StringEquals(lowerName, "from")) {
              result = request.From;
            }
            else if (SBStrUtils.__Global.StringEquals(lowerName, "referer")) {
              result = request.Referer;
            }
            else if (SBStrUtils.__Global.StringEquals(lowerName, "user-agent")) {
              result = request.UserAgent;
            }
            else if (SBStrUtils.__Global.StringEquals(lowerName, "host")) {
              result = request.Host;
            }
            else {
              // Names not listed above fall back to a by-name search of the custom headers.
              result = TElHTTPUtils.GetHeaderByName(request.CustomHeaders, name);
            }
          }
        }
      }
      catch (Exception error) {
        StreamUtils.ThrowWithMessage(error, "Failed to read the response data");
      }
      return result;
    }

    /// <summary>
    /// Reads a header already set on the connection's current response by prefix match on "Name: ";
    /// an unknown header or a missing response gives an empty string.
    /// </summary>
    public string GetResponseHeader(long connectionId, string name) {
      if (!FServer.Active && !DeferredStart) {
        ValueUtilities.ThrowWithCode(1048579, "The server is not active");
      }
      TElTCPServerClientThread thread;
      SBStringList.TElStringList headers;
      int index;
      String result = "";
      try {
        thread = FServer.GetClientThreadByID((int)connectionId);
        if (thread is TElSimpleSAMLIdPServerSessionThread && (thread as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentResponse != null) {
          headers = (thread as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentResponse.CustomHeaders;
          for (index = 0; index < headers.Count; index++) {
            if (ValueUtilities.IndexOfOrdinal(headers[index], name + ": ") == ValueUtilities.Zero()) {
              result = ValueUtilities.SubstringFrom(headers[index], (name + ": ").Length + ValueUtilities.Zero());
              break;
            }
          }
        }
      }
      catch (Exception error) {
        StreamUtils.ThrowWithMessage(error, "Failed to read the response data");
      }
      return result;
    }

    /// <summary>
    /// Replaces the first response header whose text starts with "Name: ", or appends a new one
    /// when none matches.
    /// </summary>
    public void SetResponseHeader(long connectionId, string name, string value) {
      if (!FServer.Active && !DeferredStart) {
        ValueUtilities.ThrowWithCode(1048579, "The server is not active");
      }
      try {
        TElTCPServerClientThread thread = FServer.GetClientThreadByID((int)connectionId);
        if (thread is TElSimpleSAMLIdPServerSessionThread && (thread as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentResponse != null) {
          SBStringList.TElStringList headers = (thread as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentResponse.CustomHeaders;
          int index;
          bool found = false;
          for (index = 0; index < headers.Count; index++) {
            if (ValueUtilities.IndexOfOrdinal(headers[index], name + ": ") == ValueUtilities.Zero()) {
              headers[index] = name + ": " + value;
              found = true;
              break;
            }
          }
          if (!found) {
            headers.Add(name + ": " + value);
          }
        }
      }
      catch (Exception error) {
        StreamUtils.ThrowWithMessage(error, "Failed to write the response data");
      }
    }

    /// <summary>
    /// Used by the sink while handling resource write events to fetch the bytes the server just
    /// received.
    /// </summary>
    public byte[] ReadResourceData(long connectionId, string resourceName) {
      byte[] data = ResourceBuffers.GetArray(connectionId, resourceName);
      return data;
    }

    /// <summary>
    /// Used by the sink while handling resource read events to supply content; the read handler
    /// removes the entry after the event.
    /// </summary>
    public void WriteResourceData(long connectionId, string resourceName, byte[] data) {
      ResourceBuffers.StoreArray(connectionId, resourceName, data);
    }

    /// <summary>
    /// Same lookup as ReadResourceData.
    /// </summary>
    public byte[] ReadResourceDataByName(long connectionId, string resourceName) {
      byte[] data = ResourceBuffers.GetArray(connectionId, resourceName);
      return data;
    }

    /// <summary>
    /// The properties below wrap the getters and setters above.
    /// </summary>
    public Boolean IsActive {
      get {
        return IsServerActive();
      }
    }

    public String Url {
      get {
        return GetUrl();
      }
      set {
        SetUrl(value);
      }
    }

    /// <summary>
    /// Maps to the server's Host setting.
    /// </summary>
    public String Host3 {
      get {
        return GetHost();
      }
      set {
        SetHost(value);
      }
    }

    public Int32 Port {
      get {
        return GetPort();
      }
      set {
        SetPort(value);
      }
    }

    public String MetadataUrl {
      get {
        return GetMetadataUrl();
      }
      set {
        SetMetadataUrl(value);
      }
    }

    public Boolean SignMetadata {
      get {
        return GetSignMetadata();
      }
      set {
        SetSignMetadata(value);
      }
    }

    public String SingleSignOnService {
      get {
        return GetSingleSignOnService();
      }
      set {
        SetSingleSignOnService(value);
      }
    }

    public String SingleLogoutService {
      get {
        return GetSingleLogoutService();
      }
      set {
        SetSingleLogoutService(value);
      }
    }

    public String ArtifactResolutionService {
      get {
        return GetArtifactResolutionService();
      }
      set {
        SetArtifactResolutionService(value);
      }
    }

    public String AttributeQueryService {
      get {
        return GetAttributeQueryService();
      }
      set {
        SetAttributeQueryService(value);
      }
    }

    public String SingleLogoutBindings {
      get {
        return GetSingleLogoutBindings();
      }
      set {
        SetSingleLogoutBindings(value);
      }
    }

    public String SingleSignOnBindings {
      get {
        return GetSingleSignOnBindings();
      }
      set {
        SetSingleSignOnBindings(value);
      }
    }

    public Boolean AllowIdPSso {
      get {
        return GetAllowIdPSso();
      }
      set {
        SetAllowIdPSso(value);
      }
    }

    public String IdPSsoPage {
      get {
        return GetIdPSsoPage();
      }
      set {
        SetIdPSsoPage(value);
      }
    }

    public String IdPSsoPageContent {
      get {
        return GetIdPSsoPageContent();
      }
      set {
        SetIdPSsoPageContent(value);
      }
    }

    public String AuthFormTemplate {
      get {
        return GetAuthFormTemplate();
      }
      set {
        SetAuthFormTemplate(value);
      }
    }

    public Int32 LoginAttemptsLimit {
      get {
        return GetLoginAttemptsLimit();
      }
      set {
        SetLoginAttemptsLimit(value);
      }
    }

    /// <summary>
    /// Assigning copies into the owned list; reading returns null until a list has been assigned.
    /// </summary>
    public CertificateList2 ServerCertificates {
      get {
        return GetServerCertificates();
      }
      set {
        SetServerCertificates(value);
      }
    }

    public CertificateList2 SigningCertificates {
      get {
        return GetSigningCertificates();
      }
      set {
        SetSigningCertificates(value);
      }
    }

    public ConnectionInfoCore CurrentConnection {
      get {
        return GetCurrentConnection();
      }
    }

    public CertificateList2 ConnectionCertificates {
      get {
        return GetConnectionCertificates();
      }
    }

    /// <summary>
    /// Assigning copies the entry into the owned holder, so the caller keeps its own object.
    /// </summary>
    public CertificateEntry SigningCertificate {
      get {
        return GetSigningCertificate();
      }
      set {
        SetSigningCertificate(value);
      }
    }

    public CertificateEntry EncryptionCertificate {
      get {
        return GetEncryptionCertificate();
      }
      set {
        SetEncryptionCertificate(value);
      }
    }

    public CertificateEntry MetaSigningCertificate {
      get {
        return GetMetaSigningCertificate();
      }
      set {
        SetMetaSigningCertificate(value);
      }
    }

    public CertificateEntry ConfirmationCertificate {
      get {
        return GetConfirmationCertificate();
      }
      set {
        SetConfirmationCertificate(value);
      }
    }

    public SocketSettingsStore NetworkOptions {
      get {
        return GetNetworkOptions();
      }
    }

    public TlsSettingsData ServerOptions {
      get {
        return GetServerOptions();
      }
    }

    public ExternalCryptoSettings RuntimeState {
      get {
        return GetRuntimeState();
      }
    }

    /// <summary>
    /// Assigning copies the list, and the auth source sees it at the next ApplyEndpointSettings.
    /// </summary>
    public UserCollection AuthSources {
      get {
        return GetAuthSources();
      }
      set {
        SetAuthSources(value);
      }
    }
  }
}
