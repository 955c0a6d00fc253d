/*
 * Runs a SAML service-provider web server and forwards the server's events to a host object. The
 * constructor builds the server, a memory session manager, a one-time-use assertion cache, a disk
 * file adapter and the certificate holders, then subscribes its own handler methods to the
 * server's events. Each handler passes the event on to `Handler`, wrapping by-ref values in
 * one-element arrays so the host's edits come back. `NotifyOnOperations` picks between dedicated
 * `Fire*` calls that carry a connection id and generic `FireNotification` calls. In notification
 * mode the host answers by writing shared fields through `WriteSetting` while `FEventLock` is
 * held. `StartServer` copies certificates, registers IdP endpoints and fills the
 * protected-resource list before it activates the server, and `StopServer` clears the copied
 * certificates.
 */
using System;
using System.IO;
using SBUtils;
using SBBaseClasses;
using SBTCPServer;
using SBCustomCertStorage;
using SBSSLServer;
using SBXMLSAMLCommon;
using SBXMLSAMLCore;
using SBXMLSAMLProtocol;
using SBSAMLServiceProvider;
using SBXMLSAMLBind;
using SBHTTPSServer;
using SBXMLSAMLMetadata;
using SBSocket;
using SBDiskFSAdapter;
using SBSharedResource;
using SBCustomFSAdapter;

namespace App.Events
{
    /// <summary>
    /// Public settings come as Get/Set method pairs that read or write either `FServer` properties
    /// or local fields, and the public properties further down only call those methods.
    /// `ReadSetting` and `WriteSetting` also reach most string, number and flag settings by name.
    /// Settings held in local fields reach the server only at fixed points: `StartServer`, the
    /// metadata-prepared callback, or the certificate apply step.
    /// </summary>
    public class SamlServiceProvider : ComponentBase
    {
        /// <summary>
        /// Used both as the component factory and as the conversion context that
        /// `GetConversionContext` returns, so every named setting is formatted and parsed through
        /// this type's single static instance.
        /// </summary>
        public class ProviderFactory : ComponentBase.ComponentFactoryBase
        {
            /// <summary>
            /// Shared singleton used by `RegisterComponent`, `UnregisterComponent` and
            /// `GetConversionContext`; no other instance is created in this file.
            /// </summary>
            public static readonly SamlServiceProvider.ProviderFactory Instance = new SamlServiceProvider.ProviderFactory();
            protected internal ProviderFactory() : base() { }
            public override Type GetProviderType()
            {
                return typeof(SamlServiceProvider);
            }
            /// <summary>
            /// The owner passed here becomes `Handler` in the constructor when it implements
            /// `IConnectionEvents2`; otherwise the provider runs with no event sink.
            /// </summary>
            public override object CreateProvider(object owner, object context)
            {
                return (new SamlServiceProvider(owner, context));
            }
            public override void Register()
            {
                // Calls the outer static `RegisterFactory`, which calls `Registry.Register`
                // without using the factory argument.
                SamlServiceProvider.RegisterFactory(this);
            }
            public override void Unregister()
            {
                SamlServiceProvider.UnregisterFactory(this);
            }
        }
        /// <summary>
        /// Event sink for the host. It stays null when the owner does not implement the interface.
        /// Every handler checks it, so events are then dropped, and resource open, read and close
        /// fall back to the disk adapter.
        /// </summary>
        protected internal IConnectionEvents2 Handler;
        /// <summary>
        /// Serves resource files from its `BasePath` when the host does not supply the content
        /// itself. `StartServer` refuses to run while `BasePath` is empty.
        /// </summary>
        protected internal TElDiskFileSystemAdapter FDiskAdapter;
        /// <summary>
        /// Per-connection byte buffers keyed by connection id and an empty name. The host fills a
        /// buffer through `SetClientBuffer` while `FireResourceRead` runs, and `OnResourceRead`
        /// clears it after every read.
        /// </summary>
        protected internal ClientBufferStore BufferStore;
        /// <summary>
        /// When true, `StartServer` does all of its setup and raises its internal events but leaves
        /// `FServer` inactive.
        /// </summary>
        protected internal bool SuppressStart;
        /// <summary>
        /// The wrapped SAML SP server. Its properties back most getters and setters, and it raises
        /// every event handled below.
        /// </summary>
        protected internal TElSimpleSAMLSPServer FServer;
        protected internal TElCustomSessionManager FSessionMgr;
        protected internal TElSAMLCustomOneTimeUseCache FAssertionsOneTimeUseCache;
        /// <summary>
        /// Owned server certificate store, created once in the constructor. Setters copy into it
        /// with `Assign` and never replace it.
        /// </summary>
        protected internal CertificateStore ServerCertStore;
        /// <summary>
        /// What `ServerCertificates` returns: either `ServerCertStore` or null after a null
        /// assignment.
        /// </summary>
        protected internal CertificateStore ServerCertSelection;
        /// <summary>
        /// Native storage that `StartServer` fills from `ServerCertStore` and assigns to
        /// `FServer.CertStorage`; `StopServer` empties it.
        /// </summary>
        protected internal TElMemoryCertStorage FNativeServerCertificates;
        /// <summary>
        /// Owned signing certificate store, handled the same way as `ServerCertStore`.
        /// </summary>
        protected internal CertificateStore SigningCertStore;
        /// <summary>
        /// Returned by `SigningCertificates`: either `SigningCertStore` or null.
        /// </summary>
        protected internal CertificateStore SigningCertSelection;
        /// <summary>
        /// Native storage filled from `SigningCertStore` in `StartServer` and given to
        /// `FServer.SigningCertStorage`; cleared in `StopServer`.
        /// </summary>
        protected internal TElMemoryCertStorage FNativeSigningCertificates;
        /// <summary>
        /// Owned holder for the SP signing certificate. `ApplyCertificates` reads its
        /// `NativeCertificate`.
        /// </summary>
        protected internal CallbackList SpSigningCert;
        /// <summary>
        /// Returned by `SpSigningCertificate`: either the owned holder or null after a null
        /// assignment.
        /// </summary>
        protected internal CallbackList SpSigningCertSelection;
        /// <summary>
        /// Owned holder for the encryption certificate, paired with `EncryptionCertSelection` in
        /// the same way as the signing holder.
        /// </summary>
        protected internal CallbackList EncryptionCert;
        protected internal CallbackList EncryptionCertSelection;
        /// <summary>
        /// Owned holder for the metadata signing certificate, paired with
        /// `MetaSigningCertSelection`.
        /// </summary>
        protected internal CallbackList MetaSigningCert;
        protected internal CallbackList MetaSigningCertSelection;
        /// <summary>
        /// Set by `OnSslError` to 1 when the error came from the remote side and to 0 for a local
        /// one. Exposed publicly as `ClientCertFlag`.
        /// </summary>
        protected internal int SslErrorFlag;
        /// <summary>
        /// Set by `OnSslError` to 2 for a fatal error and to 1 otherwise; starts at 1. Exposed as
        /// `AuthLevelCode`.
        /// </summary>
        protected internal int AuthLevelValue;
        /// <summary>
        /// Kept only as a named setting; nothing in this file reads it beyond `ReadSetting`.
        /// </summary>
        protected internal string TempPath;
        /// <summary>
        /// Source of the IPv6 switch that `StartServer` copies to `FServer.UseIPv6`.
        /// </summary>
        protected internal BindingOptions BindingOpts;
        /// <summary>
        /// Applies its stored configuration to `FServer` at the start of `StartServer`.
        /// </summary>
        protected internal SettingsApplier Applier;
        protected internal MetadataSettings MetadataConfig;
        /// <summary>
        /// Copied into `FServer.SocketSettings.DualStack` on each `StartServer`; changing it later
        /// has no effect until the next start.
        /// </summary>
        protected internal bool DualStack;
        /// <summary>
        /// When empty, the metadata gets no Organization element, and `OrganizationDisplayName` and
        /// `OrganizationUrl` are then ignored too.
        /// </summary>
        protected internal string OrganizationName;
        protected internal string OrganizationDisplayName;
        protected internal string OrganizationUrl;
        /// <summary>
        /// Language shared by the organization name, display name and URL elements in the metadata.
        /// </summary>
        protected internal string OrganizationLang;
        /// <summary>
        /// Semicolon-separated `key=value` list that the metadata callback turns into one
        /// ContactPerson element. Empty means no contact person.
        /// </summary>
        protected internal string ContactPersonSpec;
        /// <summary>
        /// Semicolon-separated `key=value` list that the metadata callback turns into an
        /// AttributeConsumingService on the first SP SSO descriptor. Empty means none.
        /// </summary>
        protected internal string AttributeConsumingSpec;
        /// <summary>
        /// URI text mapped onto the metadata signature handler. An empty string leaves the
        /// handler's own canonicalization choice untouched.
        /// </summary>
        protected internal string SigCanonicalizationText;
        /// <summary>
        /// Always copied to the metadata signature handler, unlike the three URI settings, which
        /// are skipped when empty. Defaults to true.
        /// </summary>
        protected internal bool SigAfterIssuer;
        protected internal bool SigBeforeDescriptor;
        /// <summary>
        /// Signature method URI for metadata; empty keeps the handler default.
        /// </summary>
        protected internal string SigMethodText;
        /// <summary>
        /// Digest method URI for metadata; empty keeps the handler default.
        /// </summary>
        protected internal string SigDigestText;
        /// <summary>
        /// IdP single sign-on endpoint, written either as `binding|location` or as a bare location.
        /// `RegisterIdpEndpoints` turns it into a server endpoint; empty skips it.
        /// </summary>
        protected internal string IdpSsoUrl;
        protected internal string IdpSlsUrl;
        protected internal string IdpArsUrl;
        protected internal string IdpAqsUrl;
        /// <summary>
        /// Shared answer field for notification mode. Handlers seed it, the host overwrites it
        /// through `WriteSetting("SAMLAction")` during `FireNotification`, and the handler reads it
        /// back. The values checked are `accept`, `reject` and `override`, compared
        /// case-insensitively.
        /// </summary>
        protected internal string SamlAction;
        /// <summary>
        /// Exchange fields for the `SAMLResourceRequested` notification, seeded with the server's
        /// flags and read back after the host call.
        /// </summary>
        protected internal bool ResourceProtected;
        protected internal bool ResourceSpecial;
        /// <summary>
        /// Exchange buffer for `SAMLResourceRead` notifications. The host fills it as hex through
        /// `SAMLBuffer` or as UTF-8 text through `SAMLString`.
        /// </summary>
        protected internal byte[] SamlBuffer;
        /// <summary>
        /// Serializes notification exchanges. The exchange fields are single instance fields shared
        /// by all connections, so each seed, fire and read-back sequence holds the write lock,
        /// released in a `finally` block.
        /// </summary>
        protected internal TElSharedResource FEventLock;
        /// <summary>
        /// Mode switch read by almost every handler. True routes events through `FireNotification`
        /// and the shared exchange fields; false uses the dedicated `Fire*` methods with connection
        /// ids and by-ref arrays.
        /// </summary>
        protected internal bool NotifyOnOperations;
        /// <summary>
        /// `StartServer` maps 0 to no client authentication, 1 to requesting a certificate, and any
        /// other value to requiring one.
        /// </summary>
        protected internal int ClientAuthMode;
        /// <summary>
        /// Lets the host veto an incoming socket. `Accept` goes out as a one-element array and
        /// comes back from it, so the host's change takes effect. With no `Handler` the server's
        /// own value stands.
        /// </summary>
        protected internal void tsbtcpServerAcceptEventCallback(object Sender, TElSocket NewSocket, ref bool Accept)
        {
            if (Handler != null)
            {
                bool[] acceptRef = BindingHelper.ToBoolRef(Accept);
                Handler.FireAccept(NewSocket.RemoteIPAddress, NewSocket.Port, acceptRef);
                Accept = BindingHelper.FromBoolRef(acceptRef);
            }
        }
        /// <summary>
        /// Reports a new connection with its id, remote address and port. Later events use this id
        /// to tie back to the same client.
        /// </summary>
        protected internal void tsbtcpServerConnectEventCallback(object Sender, long ConnectionId, TElSocket NewSocket)
        {
            if (Handler != null)
            {
                Handler.FireConnect(ConnectionId, NewSocket.RemoteIPAddress, NewSocket.Port);
            }
        }
        /// <summary>
        /// The id is taken from the session thread when the sender is one; any other sender is
        /// reported with id -1.
        /// </summary>
        protected internal void OnServerDisconnect(object sender)
        {
            if (Handler != null)
            {
                long connectionId;
                if (sender is TElSimpleSAMLSPServerSessionThread)
                {
                    connectionId = (sender as TElSimpleSAMLSPServerSessionThread).ConnectionId;
                }
                else
                {
                    connectionId = -1L;
                }
                Handler.FireDisconnect(connectionId);
            }
        }
        /// <summary>
        /// Decides whether a URL needs SAML login (`isProtected`) or gets special handling
        /// (`isSpecial`). In notification mode only those two flags round-trip, and `resultCode` is
        /// left as the server set it. In direct mode all three values go to the host as by-ref
        /// arrays together with the connection id.
        /// </summary>
        protected internal void OnResourceRequested(object sender, string url, ref bool isProtected, ref bool isSpecial, ref int resultCode)
        {
            if (Handler != null)
            {
                if (NotifyOnOperations)
                {
                    // The lock covers seeding, firing and reading back together, so another
                    // connection's notification cannot overwrite the shared flags between those
                    // steps.
                    FEventLock.WaitToWrite();
                    try
                    {
                        // Seeding with the server's values lets the host read the current state
                        // through `ReadSetting`, and leaves the flags unchanged if the host writes
                        // nothing.
                        ResourceProtected = isProtected;
                        ResourceSpecial = isSpecial;
                        Handler.FireNotification("SAMLResourceRequested", url);
                        isProtected = ResourceProtected;
                        isSpecial = ResourceSpecial;
                    }
                    finally
                    {
                        FEventLock.Done();
                    }
                }
                else
                {
                    long connectionId;
                    // The connection id comes from `TElSimpleSAMLServerSessionThread` senders;
                    // anything else is reported as -1.
                    if (sender is TElSimpleSAMLServerSessionThread)
                    {
                        connectionId = (sender as TElSimpleSAMLServerSessionThread).ConnectionId;
                    }
                    else
                    {
                        connectionId = -1L;
                    }
                    // Each by-ref value is boxed in a one-element array so the host can change it,
                    // then unboxed back into the ref parameter.
                    bool[] protectedRef = BindingHelper.ToBoolRef(isProtected);
                    bool[] specialRef = BindingHelper.ToBoolRef(isSpecial);
                    int[] resultRef = BindingHelper.ToIntRef(resultCode);
                    Handler.FireResourceRequest(connectionId, url, protectedRef, specialRef, resultRef);
                    isProtected = BindingHelper.FromBoolRef(protectedRef);
                    isSpecial = BindingHelper.FromBoolRef(specialRef);
                    resultCode = BindingHelper.FromIntRef(resultRef);
                }
            }
        }
        /// <summary>
        /// Produces one of three handle kinds, and `OnResourceRead` and `OnResourceClose` dispatch
        /// on that kind: null for refused or failed opens, a `ResourceHandle` for content the host
        /// streams through notifications, or a disk adapter file handle. Direct-mode custom
        /// responses instead get a placeholder object and return early.
        /// </summary>
        protected internal void OnResourceOpen(object sender, string url, ref object handle)
        {
            object fileHandle = null;
            int errorCode;
            // Defaults to `auto`. Only notification mode can change it, so direct mode without
            // `CustomResponse` always ends in the disk branch.
            string action = "auto";
            ResourceHandle resource;
            if (Handler != null)
            {
                if (NotifyOnOperations)
                {
                    FEventLock.WaitToWrite();
                    try
                    {
                        // Seeded so that if the host leaves `SAMLAction` alone, the open proceeds
                        // as `auto` from disk.
                        SamlAction = action;
                        Handler.FireNotification("SAMLResourceOpen", url);
                        action = SamlAction;
                    }
                    finally
                    {
                        FEventLock.Done();
                    }
                }
                else if (sender is TElSimpleSAMLSPServerSessionThread)
                {
                    long connectionId = (sender as TElSimpleSAMLSPServerSessionThread).ConnectionId;
                    // When the session thread asks for a custom response, the host decides through
                    // `FireResourceOpen`. A result of 1, which is also the seeded default, yields
                    // a placeholder handle; any other value yields null. The early return skips
                    // the disk fallback.
                    if ((sender as TElSimpleSAMLSPServerSessionThread).CustomResponse)
                    {
                        int[] resultRef = BindingHelper.ToIntRef(1);
                        Handler.FireResourceOpen(connectionId, url, resultRef);
                        if (BindingHelper.FromIntRef(resultRef) == 1)
                        {
                            handle = new object();
                        }
                        else
                        {
                            handle = null;
                        }
                        return;
                    }
                }
            }
            // A `reject` answer from the host produces a null handle for this URL.
            if (string.Equals(action, "reject", StringComparison.OrdinalIgnoreCase))
            {
                handle = null;
            }
            else if (string.Equals(action, "override", StringComparison.OrdinalIgnoreCase))
            {
                // An `override` answer creates a handle with no data and `Finished` false, so the
                // first read asks the host for content through `SAMLResourceRead`. `Path` keeps
                // the URL for that notification and for close.
                resource = new ResourceHandle();
                resource.Path = url;
                resource.Finished = false;
                handle = resource;
            }
            else
            {
                // Any other action, including `auto` and unknown values, opens the URL through the
                // disk adapter relative to its base path. A nonzero error code gives a null
                // handle.
                errorCode = FDiskAdapter.FileOpen(url, 1, TSBFileShareMode.ssmDenyWrite, ref fileHandle);
                if (errorCode != 0)
                {
                    handle = null;
                }
                else
                {
                    handle = fileHandle;
                }
            }
        }
        /// <summary>
        /// On entry `count` is the capacity of `buffer`; on return it is the number of bytes
        /// written, and 0 ends the resource. Direct-mode custom responses pull bytes from
        /// `BufferStore`. Notification-mode `ResourceHandle` reads pull from the host in chunks.
        /// Everything else reads from disk.
        /// </summary>
        protected internal void OnResourceRead(object sender, object handle, ref byte[] buffer, ref int count)
        {
            object fileHandle;
            int errorCode = 0;
            ResourceHandle resource;
            int copied;
            // Direct-mode custom path, which pairs with the placeholder handle that
            // `OnResourceOpen` returned for `CustomResponse` threads.
            if (!NotifyOnOperations && Handler != null && sender is TElSimpleSAMLSPServerSessionThread)
            {
                long connectionId = (sender as TElSimpleSAMLSPServerSessionThread).ConnectionId;
                if ((sender as TElSimpleSAMLSPServerSessionThread).CustomResponse)
                {
                    try
                    {
                        byte[] data;
                        int[] resultRef = BindingHelper.ToIntRef(1);
                        // The host learns how many bytes fit in this read. It supplies them
                        // through `SetClientBuffer` and leaves the result at 1 to send data; any
                        // other result ends the resource with count 0.
                        Handler.FireResourceRead(connectionId, count, resultRef);
                        if (BindingHelper.FromIntRef(resultRef) == 1)
                        {
                            // The host puts the response bytes into the per-connection buffer
                            // while FireResourceRead runs. The buffer length, capped at the
                            // requested count, is reported as the byte count.
                            data = BufferStore.GetBuffer(connectionId, "");
                            ref int countRef = ref count;
                            byte[] dataCopy = data;
                            int dataLength;
                            if (data != null)
                            {
                                dataLength = dataCopy.Length;
                            }
                            else
                            {
                                dataLength = 0;
                            }
                            // Clamps `count` to the supplied length. For example, 300 buffered
                            // bytes with capacity 1024 give 300; a missing buffer gives 0.
                            countRef = (int)SBUtils.__Global.Min(dataLength, count);
                            // Copies using the already clamped `count`, so no more than the
                            // supplied bytes are moved.
                            SBBufferUtils.__Global.SBMove(data, 0, buffer, 0, count);
                        }
                        else
                        {
                            count = 0;
                        }
                    }
                    finally
                    {
                        // The buffer is cleared after every read, even when the host call throws.
                        // Each `FireResourceRead` call must therefore supply a fresh chunk of at
                        // most `count` bytes, because nothing is kept for the next read.
                        BufferStore.ClearBuffer(connectionId, "");
                    }
                    return;
                }
            }
            // Host-streamed content from an `override` open. `resource.Data` holds bytes left over
            // from the previous host chunk that did not fit into the caller's buffer.
            if (NotifyOnOperations && handle is ResourceHandle)
            {
                resource = handle as ResourceHandle;
                byte[] pending = resource.Data;
                int pendingLength;
                if (pending != null)
                {
                    pendingLength = pending.Length;
                }
                else
                {
                    pendingLength = 0;
                }
                // Leftover bytes are served before the host is asked again, which keeps the output
                // in order.
                if (pendingLength > 0)
                {
                    byte[] pendingData = resource.Data;
                    int available;
                    if (pendingData != null)
                    {
                        available = pendingData.Length;
                    }
                    else
                    {
                        available = 0;
                    }
                    // Hands out up to `count` bytes and keeps the rest. For example, 5000 pending
                    // bytes with capacity 4096 copy 4096 now and leave 904 in `Data` for the next
                    // call.
                    copied = (int)SBUtils.__Global.Min(available, count);
                    count = copied;
                    BindingHelper.CopyBytes(resource.Data, 0, buffer, 0, copied);
                    ResourceHandle target = resource;
                    byte[] source = resource.Data;
                    int offset = copied;
                    byte[] rest = resource.Data;
                    int restLength;
                    if (rest != null)
                    {
                        restLength = rest.Length;
                    }
                    else
                    {
                        restLength = 0;
                    }
                    // Replaces `Data` with the unsent tail, from offset `copied` with length total
                    // minus `copied`; that is 904 bytes in the example above.
                    target.Data = BindingHelper.SubArray(source, offset, restLength - copied);
                }
                else if (resource.Finished)
                {
                    // Set once the host has returned an empty chunk; every later read reports 0
                    // without calling the host again.
                    count = 0;
                }
                else
                {
                    // The lock keeps `SamlBuffer` private to this exchange while the host fills
                    // it.
                    FEventLock.WaitToWrite();
                    try
                    {
                        // Clearing the buffer first means a host that writes nothing signals end
                        // of data rather than replaying the previous chunk.
                        SamlBuffer = BindingHelper.EmptyBytes();
                        Handler.FireNotification("SAMLResourceRead", (handle as ResourceHandle).Path);
                        byte[] received = SamlBuffer;
                        int receivedLength;
                        if (received != null)
                        {
                            receivedLength = received.Length;
                        }
                        else
                        {
                            receivedLength = 0;
                        }
                        // An empty answer marks the handle finished and ends this read with 0
                        // bytes.
                        if (receivedLength == 0)
                        {
                            resource.Finished = true;
                            count = 0;
                        }
                        else
                        {
                            byte[] receivedData = SamlBuffer;
                            int receivedAvailable;
                            if (receivedData != null)
                            {
                                receivedAvailable = receivedData.Length;
                            }
                            else
                            {
                                receivedAvailable = 0;
                            }
                            // Same split as for leftover data: up to `count` bytes go out now and
                            // the remainder is stored in `resource.Data`.
                            copied = (int)SBUtils.__Global.Min(receivedAvailable, count);
                            count = copied;
                            BindingHelper.CopyBytes(SamlBuffer, 0, buffer, 0, copied);
                            ResourceHandle receivedTarget = resource;
                            byte[] receivedSource = SamlBuffer;
                            int receivedOffset = copied;
                            byte[] receivedRest = SamlBuffer;
                            int receivedRestLength;
                            if (receivedRest != null)
                            {
                                receivedRestLength = receivedRest.Length;
                            }
                            else
                            {
                                receivedRestLength = 0;
                            }
                            receivedTarget.Data = BindingHelper.SubArray(receivedSource, receivedOffset, receivedRestLength - copied);
                        }
                    }
                    finally
                    {
                        FEventLock.Done();
                    }
                }
            }
            else
            {
                // Disk path, also reached for a `ResourceHandle` when notification mode is off.
                // `FileRead` returns the byte count, and any error code turns it into 0, which
                // ends the transfer.
                fileHandle = handle;
                count = FDiskAdapter.FileRead(fileHandle, buffer, 0, count, ref errorCode);
                if (errorCode != 0)
                {
                    count = 0;
                }
            }
        }
        /// <summary>
        /// Mirrors `OnResourceOpen`. Custom direct-mode responses notify the host through
        /// `FireResourceClose`. Host-streamed handles send a `SAMLResourceClose` notification and
        /// are then freed. Everything else is closed through the disk adapter.
        /// </summary>
        protected internal void OnResourceClose(object sender, object handle)
        {
            ResourceHandle resource;
            if (!NotifyOnOperations && Handler != null && sender is TElSimpleSAMLSPServerSessionThread)
            {
                long connectionId = (sender as TElSimpleSAMLSPServerSessionThread).ConnectionId;
                if ((sender as TElSimpleSAMLSPServerSessionThread).CustomResponse)
                {
                    Handler.FireResourceClose(connectionId);
                    return;
                }
            }
            if (NotifyOnOperations && handle is ResourceHandle)
            {
                resource = handle as ResourceHandle;
                // The handle is freed even with no `Handler`; only the notification depends on it.
                if (Handler != null)
                {
                    FEventLock.WaitToWrite();
                    try
                    {
                        Handler.FireNotification("SAMLResourceClose", resource.Path);
                    }
                    finally
                    {
                        FEventLock.Done();
                    }
                }
                // `FreeAndNil` takes an `object` by reference, so the handle passes through a
                // temporary of that type and is cast back.
                object resourceObject = resource;
                BindingHelper.FreeAndNil(ref resourceObject);
                resource = (ResourceHandle)resourceObject;
            }
            else
            {
                FDiskAdapter.FileClose(handle);
            }
        }
        /// <summary>
        /// Records severity and origin before `FireError`, so the host can read `AuthLevelCode` and
        /// `ClientCertFlag` while it handles the error. The error text passed is always empty.
        /// </summary>
        protected internal void OnSslError(object sender, int errorCode, bool fatal, bool remote)
        {
            if (fatal)
            {
                AuthLevelValue = 2;
            }
            else
            {
                AuthLevelValue = 1;
            }
            if (remote)
            {
                SslErrorFlag = 1;
            }
            else
            {
                SslErrorFlag = 0;
            }
            if (Handler != null)
            {
                Handler.FireError(errorCode, "");
            }
        }
        /// <summary>
        /// Bound to both `OnSessionCreate` and `OnSessionDestroy`, and tells them apart by the SP
        /// session stage. `spsStart` reports an established session with its id, `spsFinish`
        /// reports a closed one, and any other stage fires nothing.
        /// </summary>
        protected internal void tsbsamlSessionEventCallback(object Sender, TElSAMLSession Session)
        {
            if (Handler == null)
            {
                return;
            }
            TElSAMLSPSession spSession = Session as TElSAMLSPSession;
            TElSimpleSAMLServerSessionThread thread = Sender as TElSimpleSAMLServerSessionThread;
            if (spSession.Stage == TSBSAMLSPStage.spsStart)
            {
                Handler.FireSessionEstablished(thread.ConnectionId, spSession.Session);
            }
            else if (spSession.Stage == TSBSAMLSPStage.spsFinish)
            {
                Handler.FireSessionClosed(thread.ConnectionId);
            }
        }
        /// <summary>
        /// Adds organization, attribute consuming service, contact person and signature options to
        /// the SP metadata before it is used. It then lets the host see and edit the full XML and
        /// reloads the edited text. A root that is not an entity descriptor returns at once, with
        /// no changes and no host call.
        /// </summary>
        protected internal void tsbsamlMetadataPreparedEventCallback(object Sender, TElSAMLMetadata Metadata, ref bool Abort)
        {
            if (!(Metadata.RootElement is TElSAMLEntityDescriptorElement))
            {
                return;
            }
            TElSAMLEntityDescriptorElement entity = Metadata.RootElement as TElSAMLEntityDescriptorElement;
            string orgName = OrganizationName;
            int orgNameLength;
            if (orgName != null)
            {
                orgNameLength = orgName.Length;
            }
            else
            {
                orgNameLength = 0;
            }
            TElSAMLOrganizationNameElement nameElement;
            TElSAMLOrganizationDisplayNameElement displayNameElement;
            TElSAMLOrganizationURLElement urlElement;
            // Display name and URL are added only inside this block, so they appear only when an
            // organization name is set. All three elements share `OrganizationLang`.
            if (orgNameLength > 0)
            {
                entity.Organization = new TElSAMLOrganizationElement();
                nameElement = new TElSAMLOrganizationNameElement();
                nameElement.Value = OrganizationName;
                nameElement.Lang = OrganizationLang;
                entity.Organization.OrganizationNames.Add(nameElement);
                string displayName = OrganizationDisplayName;
                int displayNameLength;
                if (displayName != null)
                {
                    displayNameLength = displayName.Length;
                }
                else
                {
                    displayNameLength = 0;
                }
                if (displayNameLength > 0)
                {
                    displayNameElement = new TElSAMLOrganizationDisplayNameElement();
                    displayNameElement.Value = OrganizationDisplayName;
                    displayNameElement.Lang = OrganizationLang;
                    entity.Organization.OrganizationDisplayNames.Add(displayNameElement);
                }
                string orgUrl = OrganizationUrl;
                int orgUrlLength;
                if (orgUrl != null)
                {
                    orgUrlLength = orgUrl.Length;
                }
                else
                {
                    orgUrlLength = 0;
                }
                if (orgUrlLength > 0)
                {
                    urlElement = new TElSAMLOrganizationURLElement();
                    urlElement.Value = OrganizationUrl;
                    urlElement.Lang = OrganizationLang;
                    entity.Organization.OrganizationURLs.Add(urlElement);
                }
            }
            string attrSpec = AttributeConsumingSpec;
            int attrSpecLength;
            if (attrSpec != null)
            {
                attrSpecLength = attrSpec.Length;
            }
            else
            {
                attrSpecLength = 0;
            }
            TElSAMLContactPersonElement contact;
            TElSAMLAttributeConsumingServiceElement service;
            TElSAMLElement extension;
            string[] parts,
            attrParts;
            string key,
            value,
            rawKey,
            tagName,
            tagNamespace;
            TElSAMLLocalizedNameType serviceName,
            serviceDescription;
            TElSAMLRequestedAttributeElement requested;
            int index,
            position;
            // Needs both a spec and at least one descriptor. The service is built in any case but
            // attached only when the first descriptor is an SP SSO descriptor.
            if (attrSpecLength > 0 && entity.Descriptors.Count > 0)
            {
                service = new TElSAMLAttributeConsumingServiceElement();
                serviceName = new TElSAMLLocalizedNameType();
                serviceName.ElementName = "ServiceName";
                serviceDescription = new TElSAMLLocalizedNameType();
                serviceDescription.ElementName = "ServiceDescription";
                // Entries are separated by `;`. Empty entries are skipped below, and keys other
                // than `name`, `desc`, `lang` and `attr` are ignored.
                parts = BindingHelper.SplitString(AttributeConsumingSpec, ';', true);
                if (parts != null)
                {
                    for (index = 0; index < parts.Length; index++)
                    {
                        string part = parts[index];
                        int partLength;
                        if (part != null)
                        {
                            partLength = part.Length;
                        }
                        else
                        {
                            partLength = 0;
                        }
                        if (partLength == 0)
                        {
                            continue;
                        }
                        // Each entry is split at its first `=`. The key is the trimmed, lowercased
                        // text before it; the value is the rest, and the value is not trimmed. For
                        // example, `Name=Portal` gives key `name` and value `Portal`.
                        position = BindingHelper.IndexOf(parts[index], new string('=', 1));
                        rawKey = BindingHelper.Trim(BindingHelper.Substring(parts[index], BindingHelper.FirstCharIndex(), position - BindingHelper.IndexBase() - 1));
                        key = BindingHelper.ToLower(rawKey);
                        value = BindingHelper.SubstringFrom(parts[index], position + 1);
                        if (SBStrUtils.__Global.StringEquals(key, "name"))
                        {
                            serviceName.Value = value;
                        }
                        else if (SBStrUtils.__Global.StringEquals(key, "desc"))
                        {
                            serviceDescription.Value = value;
                        }
                        else if (SBStrUtils.__Global.StringEquals(key, "lang"))
                        {
                            // One `lang` entry sets the language of both the service name and the
                            // description.
                            serviceName.Lang = value;
                            serviceDescription.Lang = value;
                        }
                        else if (SBStrUtils.__Global.StringEquals(key, "attr"))
                        {
                            // Each `attr` entry adds one requested attribute, written as
                            // `Name|NameFormat|FriendlyName` with trailing parts optional. For
                            // example, `mail|fmt|Email` sets all three, while `mail` alone sets
                            // only the name. `isRequired` is not emitted.
                            requested = new TElSAMLRequestedAttributeElement();
                            requested.UseIsRequired = false;
                            // The whole value is the fallback name, replaced by the first `|` part
                            // whenever the split returns any parts.
                            requested.Name = value;
                            attrParts = BindingHelper.SplitString(value, '|', false);
                            string[] nameParts = attrParts;
                            int namePartCount;
                            if (attrParts != null)
                            {
                                namePartCount = nameParts.Length;
                            }
                            else
                            {
                                namePartCount = 0;
                            }
                            if (namePartCount > 0)
                            {
                                requested.Name = attrParts[0];
                            }
                            string[] formatParts = attrParts;
                            int formatPartCount;
                            if (attrParts != null)
                            {
                                formatPartCount = formatParts.Length;
                            }
                            else
                            {
                                formatPartCount = 0;
                            }
                            if (formatPartCount > 1)
                            {
                                requested.NameFormat = attrParts[1];
                            }
                            string[] friendlyParts = attrParts;
                            int friendlyPartCount;
                            if (attrParts != null)
                            {
                                friendlyPartCount = friendlyParts.Length;
                            }
                            else
                            {
                                friendlyPartCount = 0;
                            }
                            if (friendlyPartCount > 2)
                            {
                                requested.FriendlyName = attrParts[2];
                            }
                            service.RequestedAttributes.Add(requested);
                        }
                    }
                }
                string serviceNameValue = serviceName.Value;
                int serviceNameLength;
                if (serviceNameValue != null)
                {
                    serviceNameLength = serviceNameValue.Length;
                }
                else
                {
                    serviceNameLength = 0;
                }
                // Name and description elements are added only when their values are non-empty, so
                // a spec with only `attr` entries produces a service with no names.
                if (serviceNameLength > 0)
                {
                    service.ServiceNames.Add(serviceName);
                }
                string serviceDescriptionValue = serviceDescription.Value;
                int serviceDescriptionLength;
                if (serviceDescriptionValue != null)
                {
                    serviceDescriptionLength = serviceDescriptionValue.Length;
                }
                else
                {
                    serviceDescriptionLength = 0;
                }
                if (serviceDescriptionLength > 0)
                {
                    service.ServiceDescriptions.Add(serviceDescription);
                }
                // The service is always given index 0, so at most one is meaningful per
                // descriptor.
                service.Index = 0;
                if (entity.Descriptors[0] is TElSAMLSPSSODescriptorElement)
                {
                    (entity.Descriptors[0] as TElSAMLSPSSODescriptorElement).AttributeConsumingServices.Add(service);
                }
            }
            string contactSpec = ContactPersonSpec;
            int contactSpecLength;
            if (contactSpec != null)
            {
                contactSpecLength = contactSpec.Length;
            }
            else
            {
                contactSpecLength = 0;
            }
            if (contactSpecLength > 0)
            {
                // The type starts as `other`. A `type` entry with an unknown value keeps the
                // previous type, and a later `type` entry overrides an earlier one.
                contact = new TElSAMLContactPersonElement();
                contact.ContactType = TSBSAMLContactType.sctOther;
                parts = BindingHelper.SplitString(ContactPersonSpec, ';', true);
                if (parts != null)
                {
                    for (index = 0; index < parts.Length; index++)
                    {
                        string part = parts[index];
                        int partLength;
                        if (part != null)
                        {
                            partLength = part.Length;
                        }
                        else
                        {
                            partLength = 0;
                        }
                        if (partLength == 0)
                        {
                            continue;
                        }
                        position = BindingHelper.IndexOf(parts[index], new string('=', 1));
                        rawKey = BindingHelper.Trim(BindingHelper.Substring(parts[index], BindingHelper.FirstCharIndex(), position - BindingHelper.IndexBase() - 1));
                        key = BindingHelper.ToLower(rawKey);
                        value = BindingHelper.SubstringFrom(parts[index], position + 1);
                        if (SBStrUtils.__Global.StringEquals(key, "type"))
                        {
                            // The type value is trimmed and lowercased, so ` Technical ` matches
                            // `technical`.
                            value = BindingHelper.Trim(BindingHelper.ToLower(value));
                            if (SBStrUtils.__Global.StringEquals(value, "technical"))
                            {
                                contact.ContactType = TSBSAMLContactType.sctTechnical;
                            }
                            else if (SBStrUtils.__Global.StringEquals(value, "support"))
                            {
                                contact.ContactType = TSBSAMLContactType.sctSupport;
                            }
                            else if (SBStrUtils.__Global.StringEquals(value, "administrative"))
                            {
                                contact.ContactType = TSBSAMLContactType.sctAdministrative;
                            }
                            else if (SBStrUtils.__Global.StringEquals(value, "billing"))
                            {
                                contact.ContactType = TSBSAMLContactType.sctBilling;
                            }
                            else if (SBStrUtils.__Global.StringEquals(value, "other"))
                            {
                                contact.ContactType = TSBSAMLContactType.sctOther;
                            }
                        }
                        else if (SBStrUtils.__Global.StringEquals(key, "company"))
                        {
                            contact.Company = value;
                        }
                        else if (SBStrUtils.__Global.StringEquals(key, "email"))
                        {
                            // `email` and `telephone` entries accumulate, so several entries give
                            // several addresses or numbers. `company`, `givenname` and `surname`
                            // keep the last value given.
                            contact.EmailAddresses.Add(value);
                        }
                        else if (SBStrUtils.__Global.StringEquals(key, "telephone"))
                        {
                            contact.TelephoneNumbers.Add(value);
                        }
                        else if (SBStrUtils.__Global.StringEquals(key, "givenname"))
                        {
                            contact.GivenName = value;
                        }
                        else if (SBStrUtils.__Global.StringEquals(key, "surname"))
                        {
                            contact.SurName = value;
                        }
                        else
                        {
                            // Any other key becomes an extension element. The check runs on the
                            // lowercased key, but the 10-character `extension.` prefix is removed
                            // from the original-case key.
                            if (SBStrUtils.__Global.StringStartsWith(key, "extension."))
                            {
                                rawKey = BindingHelper.SubstringFrom(rawKey, BindingHelper.FirstCharIndex() + 10);
                            }
                            // The last dot splits namespace from tag name. For example,
                            // `extension.urn:x.Dept=Sales` gives namespace `urn:x`, tag `Dept` and
                            // content `Sales`; a key with no dot gives an empty namespace.
                            position = SBStrUtils.__Global.StringLastIndexOf(rawKey, '.');
                            if (position >= 0)
                            {
                                tagNamespace = SBStrUtils.__Global.StringSubstring(rawKey, 0, position);
                                tagName = SBStrUtils.__Global.StringSubstring(rawKey, position + 1);
                            }
                            else
                            {
                                tagNamespace = "";
                                tagName = rawKey;
                            }
                            extension = new TElSAMLSimpleValueElement();
                            (extension as TElSAMLSimpleValueElement).TagName = tagName;
                            (extension as TElSAMLSimpleValueElement).TagContent = value;
                            (extension as TElSAMLSimpleValueElement).TagNamespace = tagNamespace;
                            contact.Extensions.Add(extension);
                        }
                    }
                }
                entity.ContactPersons.Add(contact);
            }
            // Applied only when the metadata carries a signature handler. The three URI settings
            // are skipped when empty, but both placement flags are always copied.
            if (Metadata.Handler is TElSAMLSignatureHandler)
            {
                string canonText = SigCanonicalizationText;
                int canonLength;
                if (canonText != null)
                {
                    canonLength = canonText.Length;
                }
                else
                {
                    canonLength = 0;
                }
                if (canonLength > 0)
                {
                    (Metadata.Handler as TElSAMLSignatureHandler).CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(SigCanonicalizationText);
                }
                (Metadata.Handler as TElSAMLSignatureHandler).SignatureAfterIssuer = SigAfterIssuer;
                (Metadata.Handler as TElSAMLSignatureHandler).SignatureBeforeDescriptor = SigBeforeDescriptor;
                string sigText = SigMethodText;
                int sigLength;
                if (sigText != null)
                {
                    sigLength = sigText.Length;
                }
                else
                {
                    sigLength = 0;
                }
                if (sigLength > 0)
                {
                    (Metadata.Handler as TElSAMLSignatureHandler).SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(SigMethodText);
                }
                string digestText = SigDigestText;
                int digestLength;
                if (digestText != null)
                {
                    digestLength = digestText.Length;
                }
                else
                {
                    digestLength = 0;
                }
                if (digestLength > 0)
                {
                    (Metadata.Handler as TElSAMLSignatureHandler).DigestMethod = SBXMLSec.__Global.URIToDigestMethod(SigDigestText);
                }
            }
            // Runs in both modes. The metadata is serialized, decoded as UTF-8 and passed to the
            // host as an editable string through `FireMetadataRequest`, then re-encoded. A
            // non-empty result is loaded back into `Metadata`. An empty result, or XML that fails
            // to load, sets `Abort` to true.
            if (Handler != null)
            {
                MemoryStream stream = new MemoryStream();
                byte[] data;
                string[] lines;
                long connectionId;
                object streamObject;
                try
                {
                    // The memory stream is freed in the `finally` block whether or not saving
                    // succeeds.
                    Metadata.SaveToStream(stream);
                    data = SBStreams.__Global.StreamReadAll(stream);
                }
                finally
                {
                    streamObject = stream;
                    BindingHelper.FreeAndNil(ref streamObject);
                    stream = (MemoryStream)streamObject;
                }
                if (Sender is TElSimpleSAMLServerSessionThread)
                {
                    connectionId = (Sender as TElSimpleSAMLServerSessionThread).ConnectionId;
                }
                else
                {
                    connectionId = -1L;
                }
                lines = BindingHelper.ToStringRef(SBStrUtils.__Global.UTF8ToStr(data));
                Handler.FireMetadataRequest(connectionId, lines);
                data = SBStrUtils.__Global.StrToUTF8(BindingHelper.FromStringRef(lines));
                byte[] result = data;
                int resultLength;
                if (data != null)
                {
                    resultLength = result.Length;
                }
                else
                {
                    resultLength = 0;
                }
                if (resultLength > 0)
                {
                    stream = new MemoryStream();
                    try
                    {
                        try
                        {
                            SBStreams.__Global.StreamWrite(stream, data);
                            SBStreams.__Global.SetStreamPosition(stream, 0L);
                            // The stream is rewound first so that loading starts at the first byte
                            // just written.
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
                        streamObject = stream;
                        BindingHelper.FreeAndNil(ref streamObject);
                        stream = (MemoryStream)streamObject;
                    }
                }
                else
                {
                    Abort = true;
                }
            }
        }
        /// <summary>
        /// Fires in both modes: first the dedicated stage event with the stage as text, then a
        /// notification whose payload reads `Session=&lt;id&gt;;Stage=&lt;stage&gt;`.
        /// </summary>
        protected internal void tsbsamlChangeSPSessionStageEventCallback(object Sender, TElSAMLSPSession Session, TSBSAMLSPStage Stage)
        {
            TElSAMLSPSession spSession = Session;
            if (Handler != null)
            {
                long connectionId;
                if (Sender is TElSimpleSAMLServerSessionThread)
                {
                    connectionId = (Sender as TElSimpleSAMLServerSessionThread).ConnectionId;
                }
                else
                {
                    connectionId = -1L;
                }
                Handler.FireSessionStageChanged(connectionId, spSession.Session, SamlBindingConverter.SPSessionStageEnumToStr(Stage));
                Handler.FireNotification("SAMLSessionStageChanged", "Session=" + spSession.Session + ";Stage=" + SamlBindingConverter.SPSessionStageEnumToStr(Stage));
            }
        }
        /// <summary>
        /// Notification only. `StatusCode` and `RedirectLocation` are reported in the payload, but
        /// this handler never changes them.
        /// </summary>
        protected internal void tsbsamlResponderErrorEventCallback(object Sender, TElSAMLStatusElement Status, ref int StatusCode, ref string RedirectLocation)
        {
            if (Handler != null)
            {
                Handler.FireNotification("SAMLResponderError", "Status=" + Status.TextValue + ";StatusCode=" + BindingHelper.IntToStr(StatusCode) + ";RedirectLocation=" + RedirectLocation);
            }
        }
        /// <summary>
        /// Only notifies the host of the logged-out session id; `ResponseParams` is not touched.
        /// </summary>
        protected internal void tsbsamlLogoutEventCallback(object Sender, TElSAMLSession Session, TElHTTPServerResponseParams ResponseParams)
        {
            TElSAMLSPSession spSession = Session as TElSAMLSPSession;
            if (Handler != null)
            {
                Handler.FireNotification("SAMLSessionLogout", "Session=" + spSession.Session);
            }
        }
        /// <summary>
        /// Does nothing; the `SAMLRequestPrepared` notification is raised from
        /// `OnBindingXmlPrepared` instead.
        /// </summary>
        protected internal void tsbsamlRequestPreparedEventCallback(object Sender, TElSAMLRequestAbstractType Request)
        {
        }
        /// <summary>
        /// Notification mode only. The host sees the request XML, or an empty string when there is
        /// none. Setting `SAMLAction` to `accept` or `reject` forces `Accept`; leaving it at the
        /// seeded `auto`, or writing any other value, keeps the server's decision.
        /// </summary>
        protected internal void tsbsamlRequestReceivedEventCallback(object Sender, TElSAMLRequestAbstractType Request, ref bool Accept)
        {
            if (NotifyOnOperations && !(Handler == null))
            {
                string xml;
                if (Request != null && !(Request.XMLElement == null))
                {
                    xml = Request.XMLElement.OuterXML;
                }
                else
                {
                    xml = "";
                }
                FEventLock.WaitToWrite();
                try
                {
                    // Re-seeding `auto` on every call stops an earlier answer from carrying over
                    // to this request.
                    SamlAction = "auto";
                    Handler.FireNotification("SAMLRequestReceived", xml);
                    if (string.Equals(SamlAction, "accept", StringComparison.OrdinalIgnoreCase))
                    {
                        Accept = true;
                    }
                    else if (string.Equals(SamlAction, "reject", StringComparison.OrdinalIgnoreCase))
                    {
                        Accept = false;
                    }
                }
                finally
                {
                    FEventLock.Done();
                }
            }
        }
        /// <summary>
        /// Same accept and reject exchange as for requests, applied to incoming status responses.
        /// </summary>
        protected internal void tsbsamlResponseReceivedEventCallback(object Sender, TElSAMLStatusResponseType Response, ref bool Accept)
        {
            if (NotifyOnOperations && !(Handler == null))
            {
                string xml;
                if (Response != null && !(Response.XMLElement == null))
                {
                    xml = Response.XMLElement.OuterXML;
                }
                else
                {
                    xml = "";
                }
                FEventLock.WaitToWrite();
                try
                {
                    SamlAction = "auto";
                    Handler.FireNotification("SAMLResponseReceived", xml);
                    if (string.Equals(SamlAction, "accept", StringComparison.OrdinalIgnoreCase))
                    {
                        Accept = true;
                    }
                    else if (string.Equals(SamlAction, "reject", StringComparison.OrdinalIgnoreCase))
                    {
                        Accept = false;
                    }
                }
                finally
                {
                    FEventLock.Done();
                }
            }
        }
        /// <summary>
        /// Notification mode only; the response goes out as its text value and cannot be changed
        /// here.
        /// </summary>
        protected internal void tsbsamlResponsePreparedEventCallback(object Sender, TElSAMLStatusResponseType Response)
        {
            if (NotifyOnOperations && !(Handler == null))
            {
                Handler.FireNotification("SAMLResponsePrepared", Response.TextValue);
            }
        }
        /// <summary>
        /// In notification mode only outgoing requests are reported, as `SAMLRequestPrepared`, and
        /// the XML is read-only. In direct mode both kinds go to `FireAssertionCreated` with kind 1
        /// for a request and 2 for a response, and the host may rewrite the XML before it is sent.
        /// </summary>
        protected internal void OnBindingXmlPrepared(object sender, bool isRequest, string messageName, ref string xml)
        {
            if (Handler != null)
            {
                if (NotifyOnOperations)
                {
                    if (isRequest)
                    {
                        Handler.FireNotification("SAMLRequestPrepared", xml);
                    }
                }
                else
                {
                    long connectionId;
                    if (sender is TElSimpleSAMLServerSessionThread)
                    {
                        connectionId = (sender as TElSimpleSAMLServerSessionThread).ConnectionId;
                    }
                    else
                    {
                        connectionId = -1L;
                    }
                    int kind;
                    if (isRequest)
                    {
                        kind = 1;
                    }
                    else
                    {
                        kind = 2;
                    }
                    string[] xmlRef = BindingHelper.ToStringRef(xml);
                    Handler.FireAssertionCreated(connectionId, kind, messageName, xmlRef);
                    xml = BindingHelper.FromStringRef(xmlRef);
                }
            }
        }
        /// <summary>
        /// Direct mode only. Incoming XML goes to the host with kind 1 for a request or 2 for a
        /// response, and the host's edited text replaces `xml` before the server processes it.
        /// </summary>
        protected internal void OnBindingXmlReceived(object sender, bool isRequest, ref string xml)
        {
            if (Handler != null && !NotifyOnOperations)
            {
                long connectionId;
                if (sender is TElSimpleSAMLServerSessionThread)
                {
                    connectionId = (sender as TElSimpleSAMLServerSessionThread).ConnectionId;
                }
                else
                {
                    connectionId = -1L;
                }
                int kind;
                if (isRequest)
                {
                    kind = 1;
                }
                else
                {
                    kind = 2;
                }
                string[] xmlRef = BindingHelper.ToStringRef(xml);
                Handler.FireAssertionReceived(connectionId, kind, xmlRef);
                xml = BindingHelper.FromStringRef(xmlRef);
            }
        }
        /// <summary>
        /// Does nothing; the binding is used as the server set it up.
        /// </summary>
        protected internal void tsbsamlBeforeBindingUseEventCallback(object Sender, TElSAMLBinding Binding, TSBSAMLBindingMode BindingMode)
        {
        }
        /// <summary>
        /// Does nothing, so `statusCode`, `statusText` and `handled` keep the server's values.
        /// </summary>
        protected internal void OnResponseStatusCode(object sender, ref int statusCode, ref string statusText, ref bool handled)
        {
        }
        protected internal void OnListeningStarted(object sender, string address, int port)
        {
            if (Handler != null)
            {
                Handler.FireNotification("ListeningStarted", address + ":" + BindingHelper.IntToStr(port));
            }
        }
        protected internal void OnListeningStopped(object sender, string address, int port)
        {
            if (Handler != null)
            {
                Handler.FireNotification("ListeningStopped", address + ":" + BindingHelper.IntToStr(port));
            }
        }
        /// <summary>
        /// Uses the error code carried by either known exception type and a fixed fallback code for
        /// any other exception. The error is logged with that fallback code whether or not a
        /// `Handler` is attached.
        /// </summary>
        protected internal void OnServerException(object sender, Exception error)
        {
            if (Handler != null)
            {
                int errorCode;
                if (error is EElTCPServerError)
                {
                    errorCode = (error as EElTCPServerError).ErrorCode;
                }
                else if (error is ESecureBlackboxError)
                {
                    errorCode = (error as ESecureBlackboxError).ErrorCode;
                }
                else
                {
                    errorCode = 425721857;
                }
                Handler.FireError(errorCode, error.Message);
            }
            ErrorLogger.LogError(error, 425721857, "Server listener error");
        }
        /// <summary>
        /// Copies the owned holders' native certificates into `FServer`; it reads the holders, not
        /// the `*Selection` fields. `StartServer` and both `SaveMetadata` methods call it first, so
        /// served and saved metadata use the current certificates.
        /// </summary>
        protected internal void ApplyCertificates()
        {
            if (SpSigningCert != null)
            {
                FServer.SigningCertificate = SpSigningCert.NativeCertificate;
            }
            if (EncryptionCert != null)
            {
                FServer.EncryptionCertificate = EncryptionCert.NativeCertificate;
            }
            if (MetaSigningCert != null)
            {
                FServer.MetaSigningCertificate = MetaSigningCert.NativeCertificate;
            }
        }
        /// <summary>
        /// Registers one IdP endpoint per non-empty URL setting: sign-on, logout, artifact
        /// resolution and attribute query. `ResolveEndpoint` resets `holder.Binding` on every call,
        /// so reusing one holder cannot carry a binding over from the previous URL.
        /// </summary>
        protected internal void RegisterIdpEndpoints()
        {
            SamlServiceProvider.BindingHolder holder;
            TElSAMLEndpoint endpoint;
            string location;
            SamlServiceProvider.BindingHolder emptyHolder;
            emptyHolder = default(SamlServiceProvider.BindingHolder);
            holder = emptyHolder;
            string ssoUrl = IdpSsoUrl;
            int ssoUrlLength;
            if (ssoUrl != null)
            {
                ssoUrlLength = ssoUrl.Length;
            }
            else
            {
                ssoUrlLength = 0;
            }
            if (ssoUrlLength > 0)
            {
                location = ResolveEndpoint(ref holder, IdpSsoUrl);
                endpoint = new TElSAMLEndpoint();
                endpoint.Location = location;
                // The binding flag is stored as a `short` on the endpoint.
                endpoint.Binding = (short)holder.Binding;
                FServer.AddIDPSingleSignOnService(endpoint);
            }
            string slsUrl = IdpSlsUrl;
            int slsUrlLength;
            if (slsUrl != null)
            {
                slsUrlLength = slsUrl.Length;
            }
            else
            {
                slsUrlLength = 0;
            }
            if (slsUrlLength > 0)
            {
                location = ResolveEndpoint(ref holder, IdpSlsUrl);
                endpoint = new TElSAMLEndpoint();
                endpoint.Location = location;
                endpoint.Binding = (short)holder.Binding;
                FServer.AddIDPSingleLogoutService(endpoint);
            }
            string arsUrl = IdpArsUrl;
            int arsUrlLength;
            if (arsUrl != null)
            {
                arsUrlLength = arsUrl.Length;
            }
            else
            {
                arsUrlLength = 0;
            }
            if (arsUrlLength > 0)
            {
                location = ResolveEndpoint(ref holder, IdpArsUrl);
                endpoint = new TElSAMLEndpoint();
                endpoint.Location = location;
                endpoint.Binding = (short)holder.Binding;
                FServer.AddIDPArtifactResolutionService(endpoint);
            }
            string aqsUrl = IdpAqsUrl;
            int aqsUrlLength;
            if (aqsUrl != null)
            {
                aqsUrlLength = aqsUrl.Length;
            }
            else
            {
                aqsUrlLength = 0;
            }
            if (aqsUrlLength > 0)
            {
                location = ResolveEndpoint(ref holder, IdpAqsUrl);
                endpoint = new TElSAMLEndpoint();
                endpoint.Location = location;
                endpoint.Binding = (short)holder.Binding;
                FServer.AddIDPAttributeQueryService(endpoint);
            }
        }
        /// <summary>
        /// Carries the binding flag out of `ResolveEndpoint` by reference, next to the returned
        /// location.
        /// </summary>
        internal struct BindingHolder
        {
            public int Binding;
        }
        public bool IsServerActive()
        {
            bool result = FServer.Active;
            return result;
        }
        public string GetDiskBasePath()
        {
            string result = FDiskAdapter.BasePath;
            return result;
        }
        public void SetDiskBasePath(string value)
        {
            FDiskAdapter.BasePath = value;
        }
        public string GetHost()
        {
            string result = FServer.Host;
            return result;
        }
        public void SetHost(string value)
        {
            FServer.Host = value;
        }
        public string GetUrl()
        {
            string result = FServer.URL;
            return result;
        }
        public void SetUrl(string value)
        {
            FServer.URL = value;
        }
        /// <summary>
        /// Joins the resources with ListDelimiter, then removes the trailing delimiter. An
        /// empty list gives an empty string.
        /// </summary>
        public string GetProtectedResources()
        {
            int index;
            string result = "";
            // Every entry, the last one included, is followed by `ListDelimiter`; the trailing
            // delimiter is removed after the loop.
            int lastIndex = FServer.ProtectedResources.Count - 1;
            for (index = 0; index <= lastIndex; index++)
            {
                result = result + FServer.ProtectedResources[index] + ListDelimiter;
            }
            string source = result;
            string lengthSource = result;
            int length;
            if (result != null)
            {
                length = lengthSource.Length;
            }
            else
            {
                length = 0;
            }
            if (length == 0)
            {
                return result;
            }
            // Keeps all text before the final delimiter. For example, `/a` and `/b` with delimiter
            // CRLF build `/a\r\n/b\r\n`, which is 8 characters; cutting from index 6 leaves
            // `/a\r\n/b`.
            result = SBStrUtils.__Global.StringRemove(source, length - (ListDelimiter != null ? ListDelimiter.Length : 0));
            return result;
        }
        /// <summary>
        /// Replaces the whole list. When the delimiter is `;`, commas are accepted too, so
        /// `/a,/b;/c` yields three entries. Any other delimiter, such as the default CRLF, is
        /// matched as a whole string.
        /// </summary>
        public void SetProtectedResources(string value)
        {
            string normalized;
            string[] items;
            if (ListDelimiter == new string(';', 1))
            {
                normalized = SBStrUtils.__Global.StringReplace(value, new string(',', 1), new string(';', 1));
                items = SBStrUtils.__Global.StringSplit(normalized, ';', true);
            }
            else
            {
                items = BindingHelper.SplitByString(value, ListDelimiter, true);
            }
            // The list is cleared before the split results are added, so an input that yields no
            // items leaves the server with no protected resources. `StartServer` then fills the
            // list from the base directory.
            FServer.ProtectedResources.Clear();
            if (items != null)
            {
                for (int index = 0; index < items.Length; index++)
                {
                    FServer.ProtectedResources.Add(items[index]);
                }
            }
        }
        public int GetPort()
        {
            int result = FServer.Port;
            return result;
        }
        public void SetPort(int value)
        {
            FServer.Port = value;
        }
        public bool GetSuppressStart()
        {
            bool result = SuppressStart;
            return result;
        }
        public void SetSuppressStart(bool value)
        {
            SuppressStart = value;
        }
        public CertificateStore GetServerCerts()
        {
            CertificateStore result = ServerCertSelection;
            return result;
        }
        public void SetServerCerts(CertificateStore value)
        {
            // The value is copied into the owned store, never adopted, so later changes to the
            // caller's object have no effect. Passing back the getter's result does nothing. Null
            // empties the owned store and makes the getter return null until a non-null value is
            // set again.
            if (value != ServerCertSelection && value != ServerCertStore)
            {
                if (value != null)
                {
                    ServerCertStore.Assign((CertificateEntry)value);
                    ServerCertSelection = ServerCertStore;
                }
                else
                {
                    ServerCertStore.Clear();
                    ServerCertSelection = null;
                }
            }
        }
        public CertificateStore GetSigningCerts()
        {
            CertificateStore result = SigningCertSelection;
            return result;
        }
        public void SetSigningCerts(CertificateStore value)
        {
            // Same copy-into-owned-store rule as `SetServerCerts`, applied to the signing
            // certificates.
            if (value != SigningCertSelection && value != SigningCertStore)
            {
                if (value != null)
                {
                    SigningCertStore.Assign((CertificateEntry)value);
                    SigningCertSelection = SigningCertStore;
                }
                else
                {
                    SigningCertStore.Clear();
                    SigningCertSelection = null;
                }
            }
        }
        public CallbackList GetSpSigningCert()
        {
            CallbackList result = SpSigningCertSelection;
            return result;
        }
        public void SetSpSigningCert(CallbackList value)
        {
            // A non-null value is copied into the owned holder. Null invalidates the holder's
            // native certificate instead of removing the holder, and the getter then returns null.
            if (value != SpSigningCertSelection)
            {
                if (value != null)
                {
                    SpSigningCert.Assign((CertificateHolderBase)value);
                    SpSigningCertSelection = SpSigningCert;
                }
                else
                {
                    if (SpSigningCert.NativeCertificate != null)
                    {
                        SpSigningCert.NativeCertificate.Invalidate();
                    }
                    SpSigningCertSelection = null;
                }
            }
        }
        public CallbackList GetEncryptionCert()
        {
            CallbackList result = EncryptionCertSelection;
            return result;
        }
        public void SetEncryptionCert(CallbackList value)
        {
            // Same rules as `SetSpSigningCert`, for the encryption certificate.
            if (value != EncryptionCertSelection)
            {
                if (value != null)
                {
                    EncryptionCert.Assign((CertificateHolderBase)value);
                    EncryptionCertSelection = EncryptionCert;
                }
                else
                {
                    if (EncryptionCert.NativeCertificate != null)
                    {
                        EncryptionCert.NativeCertificate.Invalidate();
                    }
                    EncryptionCertSelection = null;
                }
            }
        }
        public CallbackList GetMetaSigningCert()
        {
            CallbackList result = MetaSigningCertSelection;
            return result;
        }
        public void SetMetaSigningCert(CallbackList value)
        {
            // Same rules as `SetSpSigningCert`, for the metadata signing certificate.
            if (value != MetaSigningCertSelection)
            {
                if (value != null)
                {
                    MetaSigningCert.Assign((CertificateHolderBase)value);
                    MetaSigningCertSelection = MetaSigningCert;
                }
                else
                {
                    if (MetaSigningCert.NativeCertificate != null)
                    {
                        MetaSigningCert.NativeCertificate.Invalidate();
                    }
                    MetaSigningCertSelection = null;
                }
            }
        }
        public string GetMetadataUrl()
        {
            string result = FServer.MetadataURL;
            return result;
        }
        public void SetMetadataUrl(string value)
        {
            FServer.MetadataURL = value;
        }
        public bool GetSignMetadata()
        {
            bool result = FServer.SignMetadata;
            return result;
        }
        public void SetSignMetadata(bool value)
        {
            FServer.SignMetadata = value;
        }
        public string GetAssertionConsumerService()
        {
            string result = FServer.AssertionConsumerService;
            return result;
        }
        public void SetAssertionConsumerService(string value)
        {
            FServer.AssertionConsumerService = value;
        }
        public string GetSingleLogoutService()
        {
            string result = FServer.SingleLogoutService;
            return result;
        }
        public void SetSingleLogoutService(string value)
        {
            FServer.SingleLogoutService = value;
        }
        public string GetArtifactResolutionService()
        {
            string result = FServer.ArtifactResolutionService;
            return result;
        }
        public void SetArtifactResolutionService(string value)
        {
            FServer.ArtifactResolutionService = value;
        }
        public string GetLogoutPage()
        {
            string result = FServer.LogoutPage;
            return result;
        }
        public void SetLogoutPage(string value)
        {
            FServer.LogoutPage = value;
        }
        public string GetIssuer()
        {
            string result = FServer.Issuer;
            return result;
        }
        public void SetIssuer(string value)
        {
            FServer.Issuer = value;
        }
        public bool GetSignAuthnRequests()
        {
            bool result = FServer.SignAuthnRequests;
            return result;
        }
        public void SetSignAuthnRequests(bool value)
        {
            FServer.SignAuthnRequests = value;
        }
        public bool GetSignLogoutRequests()
        {
            bool result = FServer.SignLogoutRequests;
            return result;
        }
        public void SetSignLogoutRequests(bool value)
        {
            FServer.SignLogoutRequests = value;
        }
        public bool GetSignArtifactResolveRequests()
        {
            bool result = FServer.SignArtifactResolveRequests;
            return result;
        }
        public void SetSignArtifactResolveRequests(bool value)
        {
            FServer.SignArtifactResolveRequests = value;
        }
        public string GetRedirectOnLogoutPage()
        {
            string result = FServer.RedirectOnLogoutPage;
            return result;
        }
        public void SetRedirectOnLogoutPage(string value)
        {
            FServer.RedirectOnLogoutPage = value;
        }
        /// <summary>
        /// The server stores a binding flag, and `SamlBindingConverter` maps between that flag and
        /// the public integer index in both directions.
        /// </summary>
        public int GetSpToIdpBinding()
        {
            int result = SamlBindingConverter.BindingFlagToIndex(FServer.SPToIDPBinding);
            return result;
        }
        public void SetSpToIdpBinding(int value)
        {
            FServer.SPToIDPBinding = SamlBindingConverter.IndexToBindingFlag(value);
        }
        public int GetPreferredIdpToSpBinding()
        {
            int result = SamlBindingConverter.BindingFlagToIndex(FServer.PreferredIDPToSPBinding);
            return result;
        }
        public void SetPreferredIdpToSpBinding(int value)
        {
            FServer.PreferredIDPToSPBinding = SamlBindingConverter.IndexToBindingFlag(value);
        }
        /// <summary>
        /// The bindings are kept as a flag set on the server and exposed as text through the
        /// converter's format and parse pair.
        /// </summary>
        public string GetSingleLogoutServiceBindings()
        {
            string result = SamlBindingConverter.FormatBindingFlags(FServer.SingleLogoutServiceBindings);
            return result;
        }
        public void SetSingleLogoutServiceBindings(string value)
        {
            FServer.SingleLogoutServiceBindings = SamlBindingConverter.ParseBindingFlags(value);
        }
        public string GetAssertionConsumerServiceBindings()
        {
            string result = SamlBindingConverter.FormatBindingFlags(FServer.AssertionConsumerServiceBindings);
            return result;
        }
        public void SetAssertionConsumerServiceBindings(string value)
        {
            FServer.AssertionConsumerServiceBindings = SamlBindingConverter.ParseBindingFlags(value);
        }
        /// <summary>
        /// Backs the public `ClientCertFlag` property; `OnSslError` overwrites it on each SSL
        /// error.
        /// </summary>
        public int GetSslErrorFlag()
        {
            int result = SslErrorFlag;
            return result;
        }
        public void SetSslErrorFlag(int value)
        {
            SslErrorFlag = value;
        }
        public int GetAuthLevelCode()
        {
            int result = AuthLevelValue;
            return result;
        }
        public void SetAuthLevelCode(int value)
        {
            AuthLevelValue = value;
        }
        public BindingOptions GetBindingOptions()
        {
            BindingOptions result = BindingOpts;
            return result;
        }
        public ConfigBlock GetSettingsApplier()
        {
            ConfigBlock result = Applier;
            return result;
        }
        public MetadataSettings GetMetadataSettings()
        {
            MetadataSettings result = MetadataConfig;
            return result;
        }
        public int GetClientAuthMode()
        {
            int result = ClientAuthMode;
            return result;
        }
        public void SetClientAuthMode(int value)
        {
            ClientAuthMode = value;
        }
        public string GetSigCanonicalizationMethod()
        {
            string result = SigCanonicalizationText;
            return result;
        }
        public void SetSigCanonicalizationMethod(string value)
        {
            SigCanonicalizationText = value;
        }
        public string GetSigDigestMethod()
        {
            string result = SigDigestText;
            return result;
        }
        public void SetSigDigestMethod(string value)
        {
            SigDigestText = value;
        }
        public string GetSigMethod()
        {
            string result = SigMethodText;
            return result;
        }
        public void SetSigMethod(string value)
        {
            SigMethodText = value;
        }
        /// <summary>
        /// Names are matched case-insensitively through `SameText`, and values are formatted by the
        /// factory's conversion context. Unknown names go to the base class. Several of these
        /// settings, such as the organization and signature fields, live only here and reach the
        /// server through the metadata callback.
        /// </summary>
        protected internal override string ReadSetting(string name)
        {
            string result;
            if (BindingHelper.SameText(name, "SendBufferSize"))
            {
                result = GetConversionContext().FormatInt(FServer.SendBufferSize);
            }
            else if (BindingHelper.SameText(name, "ServerName"))
            {
                result = GetConversionContext().FormatString(FServer.ServerName);
            }
            else if (BindingHelper.SameText(name, "MaxIssueInstantTimeDiff"))
            {
                result = GetConversionContext().FormatInt(FServer.MaxIssueInstantTimeDiff);
            }
            else if (BindingHelper.SameText(name, "PortRangeFrom"))
            {
                result = GetConversionContext().FormatInt(FServer.PortRangeFrom);
            }
            else if (BindingHelper.SameText(name, "PortRangeTo"))
            {
                result = GetConversionContext().FormatInt(FServer.PortRangeTo);
            }
            else if (BindingHelper.SameText(name, "BoundPort"))
            {
                // `BoundPort` has no matching branch in `WriteSetting`, so writing it falls
                // through to the base class.
                result = GetConversionContext().FormatInt(FServer.BoundPort);
            }
            else if (BindingHelper.SameText(name, "SessionTTL"))
            {
                result = GetConversionContext().FormatInt(FServer.SessionTTL);
            }
            else if (BindingHelper.SameText(name, "SessionTimeout"))
            {
                result = GetConversionContext().FormatInt(FServer.SessionTimeout);
            }
            else if (BindingHelper.SameText(name, "HandshakeTimeout"))
            {
                result = GetConversionContext().FormatInt(FServer.HandshakeTimeout);
            }
            else if (BindingHelper.SameText(name, "TempPath"))
            {
                result = GetConversionContext().FormatString(TempPath);
            }
            else if (BindingHelper.SameText(name, "DualStack"))
            {
                result = GetConversionContext().FormatBool(DualStack);
            }
            else if (BindingHelper.SameText(name, "OrganizationName"))
            {
                result = GetConversionContext().FormatString(OrganizationName);
            }
            else if (BindingHelper.SameText(name, "OrganizationDisplayName"))
            {
                result = GetConversionContext().FormatString(OrganizationDisplayName);
            }
            else if (BindingHelper.SameText(name, "OrganizationURL"))
            {
                result = GetConversionContext().FormatString(OrganizationUrl);
            }
            else if (BindingHelper.SameText(name, "OrganizationLang"))
            {
                result = GetConversionContext().FormatString(OrganizationLang);
            }
            else if (BindingHelper.SameText(name, "UseZeroIndexForDefaultServices"))
            {
                result = GetConversionContext().FormatBool(FServer.UseZeroIndexForDefaultServices);
            }
            else if (BindingHelper.SameText(name, "ContactPerson"))
            {
                result = GetConversionContext().FormatString(ContactPersonSpec);
            }
            else if (BindingHelper.SameText(name, "AttributeConsumingService"))
            {
                result = GetConversionContext().FormatString(AttributeConsumingSpec);
            }
            else if (BindingHelper.SameText(name, "SigCanonicalizationMethod"))
            {
                result = GetConversionContext().FormatString(SigCanonicalizationText);
            }
            else if (BindingHelper.SameText(name, "SigAfterIssuer"))
            {
                result = GetConversionContext().FormatBool(SigAfterIssuer);
            }
            else if (BindingHelper.SameText(name, "SigBeforeDescriptor"))
            {
                result = GetConversionContext().FormatBool(SigBeforeDescriptor);
            }
            else if (BindingHelper.SameText(name, "SigMethod"))
            {
                result = GetConversionContext().FormatString(SigMethodText);
            }
            else if (BindingHelper.SameText(name, "SigDigestMethod"))
            {
                result = GetConversionContext().FormatString(SigDigestText);
            }
            else if (BindingHelper.SameText(name, "WantAssertionsSigned"))
            {
                result = GetConversionContext().FormatBool(FServer.WantAssertionsSigned);
            }
            else if (BindingHelper.SameText(name, "SignatureAlgorithm"))
            {
                result = GetConversionContext().FormatString(FServer.SignatureAlgorithm);
            }
            else if (BindingHelper.SameText(name, "IDPSSO"))
            {
                result = GetConversionContext().FormatString(IdpSsoUrl);
            }
            else if (BindingHelper.SameText(name, "IDPSLS"))
            {
                result = GetConversionContext().FormatString(IdpSlsUrl);
            }
            else if (BindingHelper.SameText(name, "IDPARS"))
            {
                result = GetConversionContext().FormatString(IdpArsUrl);
            }
            else if (BindingHelper.SameText(name, "IDPAQS"))
            {
                result = GetConversionContext().FormatString(IdpAqsUrl);
            }
            else if (BindingHelper.SameText(name, "SAMLAction"))
            {
                result = GetConversionContext().FormatString(SamlAction);
            }
            else if (BindingHelper.SameText(name, "SAMLResourceProtected"))
            {
                result = GetConversionContext().FormatBool(ResourceProtected);
            }
            else if (BindingHelper.SameText(name, "SAMLResourceSpecial"))
            {
                result = GetConversionContext().FormatBool(ResourceSpecial);
            }
            else if (BindingHelper.SameText(name, "SAMLBuffer"))
            {
                // `SAMLBuffer` returns the whole exchange buffer as hex, two digits per byte; an
                // empty or null buffer gives an empty string.
                ConversionHelpers.ConversionContext context = GetConversionContext();
                byte[] bufferData = SamlBuffer;
                int start = 0;
                byte[] bufferCopy = SamlBuffer;
                int bufferLength;
                if (bufferCopy != null)
                {
                    bufferLength = bufferCopy.Length;
                }
                else
                {
                    bufferLength = 0;
                }
                result = context.FormatString(BindingHelper.BinaryToHex(bufferData, start, bufferLength));
            }
            else if (BindingHelper.SameText(name, "SAMLString"))
            {
                // `SAMLString` is the same buffer decoded as UTF-8 text.
                result = GetConversionContext().FormatString(SBStrUtils.__Global.UTF8ToStr(SamlBuffer));
            }
            else if (BindingHelper.SameText(name, "NotifyOnOperations"))
            {
                result = GetConversionContext().FormatBool(NotifyOnOperations);
            }
            else
            {
                result = base.ReadSetting(name);
            }
            return result;
        }
        /// <summary>
        /// The host calls this during notifications to answer through the exchange fields
        /// `SAMLAction`, `SAMLResourceProtected`, `SAMLResourceSpecial`, `SAMLBuffer` and
        /// `SAMLString`. Names are matched case-insensitively, and unknown names go to the base
        /// class.
        /// </summary>
        protected internal override void WriteSetting(string name, string value)
        {
            if (BindingHelper.SameText(name, "SendBufferSize"))
            {
                FServer.SendBufferSize = GetConversionContext().ParseInt(value);
            }
            else if (BindingHelper.SameText(name, "ServerName"))
            {
                FServer.ServerName = GetConversionContext().ParseString(value);
            }
            else if (BindingHelper.SameText(name, "MaxIssueInstantTimeDiff"))
            {
                FServer.MaxIssueInstantTimeDiff = GetConversionContext().ParseInt(value);
            }
            else if (BindingHelper.SameText(name, "PortRangeFrom"))
            {
                FServer.PortRangeFrom = GetConversionContext().ParseInt(value);
            }
            else if (BindingHelper.SameText(name, "PortRangeTo"))
            {
                FServer.PortRangeTo = GetConversionContext().ParseInt(value);
            }
            else if (BindingHelper.SameText(name, "SessionTTL"))
            {
                FServer.SessionTTL = GetConversionContext().ParseInt(value);
            }
            else if (BindingHelper.SameText(name, "SessionTimeout"))
            {
                FServer.SessionTimeout = GetConversionContext().ParseInt(value);
            }
            else if (BindingHelper.SameText(name, "HandshakeTimeout"))
            {
                FServer.HandshakeTimeout = GetConversionContext().ParseInt(value);
            }
            else if (BindingHelper.SameText(name, "TempPath"))
            {
                TempPath = GetConversionContext().ParseString(value);
            }
            else if (BindingHelper.SameText(name, "DualStack"))
            {
                DualStack = GetConversionContext().ParseBool(value);
            }
            else if (BindingHelper.SameText(name, "OrganizationName"))
            {
                OrganizationName = GetConversionContext().ParseString(value);
            }
            else if (BindingHelper.SameText(name, "OrganizationDisplayName"))
            {
                OrganizationDisplayName = GetConversionContext().ParseString(value);
            }
            else if (BindingHelper.SameText(name, "OrganizationURL"))
            {
                OrganizationUrl = GetConversionContext().ParseString(value);
            }
            else if (BindingHelper.SameText(name, "OrganizationLang"))
            {
                OrganizationLang = GetConversionContext().ParseString(value);
            }
            else if (BindingHelper.SameText(name, "UseZeroIndexForDefaultServices"))
            {
                FServer.UseZeroIndexForDefaultServices = GetConversionContext().ParseBool(value);
            }
            else if (BindingHelper.SameText(name, "ContactPerson"))
            {
                ContactPersonSpec = GetConversionContext().ParseString(value);
            }
            else if (BindingHelper.SameText(name, "AttributeConsumingService"))
            {
                AttributeConsumingSpec = GetConversionContext().ParseString(value);
            }
            else if (BindingHelper.SameText(name, "SigCanonicalizationMethod"))
            {
                SigCanonicalizationText = GetConversionContext().ParseString(value);
            }
            else if (BindingHelper.SameText(name, "SigAfterIssuer"))
            {
                SigAfterIssuer = GetConversionContext().ParseBool(value);
            }
            else if (BindingHelper.SameText(name, "SigBeforeDescriptor"))
            {
                SigBeforeDescriptor = GetConversionContext().ParseBool(value);
            }
            else if (BindingHelper.SameText(name, "SigMethod"))
            {
                SigMethodText = GetConversionContext().ParseString(value);
            }
            else if (BindingHelper.SameText(name, "SigDigestMethod"))
            {
                SigDigestText = GetConversionContext().ParseString(value);
            }
            else if (BindingHelper.SameText(name, "WantAssertionsSigned"))
            {
                FServer.WantAssertionsSigned = GetConversionContext().ParseBool(value);
            }
            else if (BindingHelper.SameText(name, "SignatureAlgorithm"))
            {
                FServer.SignatureAlgorithm = GetConversionContext().ParseString(value);
            }
            else if (BindingHelper.SameText(name, "IDPSSO"))
            {
                IdpSsoUrl = GetConversionContext().ParseString(value);
            }
            else if (BindingHelper.SameText(name, "IDPSLS"))
            {
                IdpSlsUrl = GetConversionContext().ParseString(value);
            }
            else if (BindingHelper.SameText(name, "IDPARS"))
            {
                IdpArsUrl = GetConversionContext().ParseString(value);
            }
            else if (BindingHelper.SameText(name, "IDPAQS"))
            {
                IdpAqsUrl = GetConversionContext().ParseString(value);
            }
            else if (BindingHelper.SameText(name, "SAMLAction"))
            {
                SamlAction = GetConversionContext().ParseString(value);
            }
            else if (BindingHelper.SameText(name, "SAMLResourceProtected"))
            {
                ResourceProtected = GetConversionContext().ParseBool(value);
            }
            else if (BindingHelper.SameText(name, "SAMLResourceSpecial"))
            {
                ResourceSpecial = GetConversionContext().ParseBool(value);
            }
            else if (BindingHelper.SameText(name, "SAMLBuffer"))
            {
                // Either form replaces `SamlBuffer` entirely: `SAMLBuffer` takes hex, `SAMLString`
                // takes text stored as UTF-8 bytes. `OnResourceRead` reads the buffer after the
                // notification returns.
                SamlBuffer = BindingHelper.HexToBinary(GetConversionContext().ParseString(value));
            }
            else if (BindingHelper.SameText(name, "SAMLString"))
            {
                SamlBuffer = SBStrUtils.__Global.StrToUTF8(GetConversionContext().ParseString(value));
            }
            else if (BindingHelper.SameText(name, "NotifyOnOperations"))
            {
                // Takes effect on the next event; handlers read the flag on every call.
                NotifyOnOperations = GetConversionContext().ParseBool(value);
            }
            else
            {
                base.WriteSetting(name, value);
            }
        }
        /// <summary>
        /// Builds the collaborators before wiring the events, so no handler can run against an
        /// unset field. Each `*Selection` field starts pointing at its owned store or holder.
        /// `FServer` receives the session manager and the one-time-use cache.
        /// </summary>
        public SamlServiceProvider(object owner, object context) : base(owner, context)
        {
            if (owner is IConnectionEvents2)
            {
                Handler = (IConnectionEvents2)owner;
            }
            // Initializes the SAML core before any SAML object is created below.
            SBXMLSAMLCore.__Global.Initialize();
            SuppressStart = false;
            TempPath = "";
            DualStack = false;
            AuthLevelValue = 1;
            FSessionMgr = new TElMemorySessionManager();
            FAssertionsOneTimeUseCache = new TElSAMLMemoryOneTimeUseCache();
            FDiskAdapter = new TElDiskFileSystemAdapter();
            BufferStore = new ClientBufferStore();
            ServerCertStore = new CertificateStore();
            ServerCertSelection = ServerCertStore;
            FNativeServerCertificates = new TElMemoryCertStorage();
            SigningCertStore = new CertificateStore();
            SigningCertSelection = SigningCertStore;
            FNativeSigningCertificates = new TElMemoryCertStorage();
            FServer = new TElSimpleSAMLSPServer();
            FServer.SessionManager = FSessionMgr;
            FServer.AssertionsOneTimeUseCache = FAssertionsOneTimeUseCache;
            SpSigningCert = new CallbackList();
            SpSigningCertSelection = SpSigningCert;
            MetaSigningCert = new CallbackList();
            MetaSigningCertSelection = MetaSigningCert;
            EncryptionCert = new CallbackList();
            EncryptionCertSelection = EncryptionCert;
            FServer.OnAccept += new TSBTCPServerAcceptEvent(tsbtcpServerAcceptEventCallback);
            FServer.OnConnect += new TSBTCPServerConnectEvent(tsbtcpServerConnectEventCallback);
            FServer.OnDisconnect += new TSBTCPServerDisconnectEvent(OnServerDisconnect);
            FServer.OnResourceRequested += new TSBSAMLResourceRequestedEvent(OnResourceRequested);
            FServer.OnResourceOpen += new TSBSAMLResourceOpenEvent(OnResourceOpen);
            FServer.OnResourceRead += new TSBSAMLResourceReadEvent(OnResourceRead);
            FServer.OnResourceClose += new TSBSAMLResourceCloseEvent(OnResourceClose);
            FServer.OnSSLError += new TSBErrorEvent(OnSslError);
            // The same method handles both creation and destruction; it tells them apart by
            // session stage.
            FServer.OnSessionCreate += new TSBSAMLSessionEvent(tsbsamlSessionEventCallback);
            FServer.OnSessionDestroy += new TSBSAMLSessionEvent(tsbsamlSessionEventCallback);
            FServer.OnMetadataPrepared += new TSBSAMLMetadataPreparedEvent(tsbsamlMetadataPreparedEventCallback);
            FServer.OnChangeSessionStage += new TSBSAMLChangeSPSessionStageEvent(tsbsamlChangeSPSessionStageEventCallback);
            FServer.OnResponderError += new TSBSAMLResponderErrorEvent(tsbsamlResponderErrorEventCallback);
            FServer.OnLogout += new TSBSAMLLogoutEvent(tsbsamlLogoutEventCallback);
            FServer.OnRequestPrepared += new TSBSAMLRequestPreparedEvent(tsbsamlRequestPreparedEventCallback);
            FServer.OnRequestReceived += new TSBSAMLRequestReceivedEvent(tsbsamlRequestReceivedEventCallback);
            FServer.OnResponseReceived += new TSBSAMLResponseReceivedEvent(tsbsamlResponseReceivedEventCallback);
            FServer.OnResponsePrepared += new TSBSAMLResponsePreparedEvent(tsbsamlResponsePreparedEventCallback);
            FServer.OnBindingXMLPrepared += new TSBSAMLBindingXMLPreparedEvent(OnBindingXmlPrepared);
            FServer.OnBindingXMLReceived += new TSBSAMLBindingXMLReceivedEvent(OnBindingXmlReceived);
            FServer.OnBeforeBindingUse += new TSBSAMLBeforeBindingUseEvent(tsbsamlBeforeBindingUseEventCallback);
            FServer.OnResponseStatusCode += new TSBSAMLResponseStatusCodeEvent(OnResponseStatusCode);
            FServer.OnListeningStarted += new TSBTCPServerListeningStartedEvent(OnListeningStarted);
            FServer.OnListeningStopped += new TSBTCPServerListeningStoppedEvent(OnListeningStopped);
            FServer.OnException += new TSBTCPServerInternalExceptionEvent(OnServerException);
            BindingOpts = new BindingOptions();
            Applier = new SettingsApplier();
            MetadataConfig = new MetadataSettings();
            SigCanonicalizationText = "";
            SigAfterIssuer = true;
            SigBeforeDescriptor = false;
            SigMethodText = "";
            SigDigestText = "";
            FEventLock = new TElSharedResource();
            NotifyOnOperations = false;
            IdpSsoUrl = "";
            IdpSlsUrl = "";
            IdpArsUrl = "";
            IdpAqsUrl = "";
            SamlAction = "";
            ResourceProtected = false;
            ResourceSpecial = false;
            // Starts as an empty array rather than null, so the first read of `SAMLBuffer` or
            // `SAMLString` works.
            SamlBuffer = BindingHelper.EmptyBytes();
            // CRLF is the default, so `ProtectedResources` reads and writes one path per line.
            ListDelimiter = "\r\n";
            RuntimeInitializer.GetInstance().Initialize();
        }
        /// <summary>
        /// Frees `FServer` before the session manager and cache it refers to, then the stores,
        /// holders, adapter and helpers. Every field is left null, so this object must not be used
        /// afterwards. The base class is released last.
        /// </summary>
        public override void ReleaseResources()
        {
            object obj;
            obj = FServer;
            BindingHelper.FreeAndNil(ref obj);
            FServer = (TElSimpleSAMLSPServer)obj;
            obj = FSessionMgr;
            BindingHelper.FreeAndNil(ref obj);
            FSessionMgr = (TElCustomSessionManager)obj;
            obj = FAssertionsOneTimeUseCache;
            BindingHelper.FreeAndNil(ref obj);
            FAssertionsOneTimeUseCache = (TElSAMLCustomOneTimeUseCache)obj;
            obj = FNativeServerCertificates;
            BindingHelper.FreeAndNil(ref obj);
            FNativeServerCertificates = (TElMemoryCertStorage)obj;
            obj = ServerCertStore;
            BindingHelper.FreeAndNil(ref obj);
            ServerCertStore = (CertificateStore)obj;
            obj = FNativeSigningCertificates;
            BindingHelper.FreeAndNil(ref obj);
            FNativeSigningCertificates = (TElMemoryCertStorage)obj;
            obj = SigningCertStore;
            BindingHelper.FreeAndNil(ref obj);
            SigningCertStore = (CertificateStore)obj;
            obj = SpSigningCert;
            BindingHelper.FreeAndNil(ref obj);
            SpSigningCert = (CallbackList)obj;
            obj = EncryptionCert;
            BindingHelper.FreeAndNil(ref obj);
            EncryptionCert = (CallbackList)obj;
            obj = MetaSigningCert;
            BindingHelper.FreeAndNil(ref obj);
            MetaSigningCert = (CallbackList)obj;
            obj = FDiskAdapter;
            BindingHelper.FreeAndNil(ref obj);
            FDiskAdapter = (TElDiskFileSystemAdapter)obj;
            obj = BufferStore;
            BindingHelper.FreeAndNil(ref obj);
            BufferStore = (ClientBufferStore)obj;
            obj = BindingOpts;
            BindingHelper.FreeAndNil(ref obj);
            BindingOpts = (BindingOptions)obj;
            obj = Applier;
            BindingHelper.FreeAndNil(ref obj);
            Applier = (SettingsApplier)obj;
            obj = MetadataConfig;
            BindingHelper.FreeAndNil(ref obj);
            MetadataConfig = (MetadataSettings)obj;
            obj = FEventLock;
            BindingHelper.FreeAndNil(ref obj);
            FEventLock = (TElSharedResource)obj;
            base.ReleaseResources();
        }
        /// <summary>
        /// Registers the shared factory instance through `RegisterFactory`.
        /// </summary>
        public static void RegisterComponent()
        {
            RegisterFactory(SamlServiceProvider.ProviderFactory.Instance);
        }
        public static void UnregisterComponent()
        {
            UnregisterFactory(SamlServiceProvider.ProviderFactory.Instance);
        }
        /// <summary>
        /// Pushes the current certificates to the server before saving. Any failure is rethrown
        /// wrapped, with a message added, through `ErrorLogger`.
        /// </summary>
        public void SaveMetadataToFile(string fileName)
        {
            SamlServiceProvider self = this;
            try
            {
                self.ApplyCertificates();
                FServer.SaveMetadata(fileName);
            }
            catch (Exception ex)
            {
                ErrorLogger.RaiseWrapped(ex, "Failed to save the SAMP SP metadata to a file");
            }
        }
        /// <summary>
        /// Loads the IdP's metadata into the server. Failures are rethrown wrapped with a message.
        /// </summary>
        public void LoadIdpMetadataFromFile(string fileName)
        {
            try
            {
                FServer.LoadIDPMetadata(fileName);
            }
            catch (Exception ex)
            {
                ErrorLogger.RaiseWrapped(ex, "Failed to load the SAMP IdP metadata from a file");
            }
        }
        /// <summary>
        /// Stream variant of `SaveMetadataToFile`, with the same certificate step and error
        /// wrapping.
        /// </summary>
        public void SaveMetadataToStream(Stream stream)
        {
            SamlServiceProvider self = this;
            try
            {
                self.ApplyCertificates();
                FServer.SaveMetadata(stream);
            }
            catch (Exception ex)
            {
                ErrorLogger.RaiseWrapped(ex, "Failed to save the SAMP SP metadata to a file");
            }
        }
        /// <summary>
        /// Stream variant of `LoadIdpMetadataFromFile`.
        /// </summary>
        public void LoadIdpMetadataFromStream(Stream stream)
        {
            try
            {
                FServer.LoadIDPMetadata(stream);
            }
            catch (Exception ex)
            {
                ErrorLogger.RaiseWrapped(ex, "Failed to load the SAMP IdP metadata from a file");
            }
        }
        /// <summary>
        /// Name-based access to the contact and organization fields that the metadata callback
        /// uses. Any other name returns an empty string.
        /// </summary>
        public string GetContactOrOrgSetting(string name)
        {
            string result;
            if (SBStrUtils.__Global.StringEquals(name, "ContactPerson", true))
            {
                result = ContactPersonSpec;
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
        /// Unknown names are ignored without an error.
        /// </summary>
        public void SetContactOrOrgSetting(string name, string value)
        {
            if (SBStrUtils.__Global.StringEquals(name, "ContactPerson", true))
            {
                ContactPersonSpec = value;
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
        /// Runs one request through the server outside its listener and returns the result of
        /// `CloneBytes` on the server's response.
        /// </summary>
        public byte[] ProcessGenericRequest(byte[] request)
        {
            byte[] response = null;
            FServer.ProcessGenericRequest(request, ref response);
            byte[] result = BindingHelper.CloneBytes(response);
            return result;
        }
        /// <summary>
        /// Remote-callable access to a connection's buffer in `BufferStore`, the same buffer
        /// `OnResourceRead` consumes and clears.
        /// </summary>
        [RemoteMethod("GetClientBuffer")]
        public byte[] GetClientBuffer(long connectionId)
        {
            byte[] result = BufferStore.GetBuffer(connectionId, "");
            return result;
        }
        /// <summary>
        /// The host calls this while handling `FireResourceRead` to supply the next chunk for that
        /// connection.
        /// </summary>
        [RemoteMethod("SetClientBuffer")]
        public void SetClientBuffer(long connectionId, byte[] value)
        {
            BufferStore.SetBuffer(connectionId, "", value);
        }
        /// <summary>
        /// Requires a non-empty disk base path and an inactive server; otherwise it raises an error
        /// before changing anything. It then resets cached metadata and applies settings,
        /// certificates and IdP endpoints. Next it fills the protected resources when none are set
        /// and configures client authentication. Last, it activates the server unless
        /// `SuppressStart` is set.
        /// </summary>
        public void StartServer()
        {
            SamlServiceProvider self = this;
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
            if (basePathLength == 0)
            {
                BindingHelper.RaiseError(30408707, "Base directory property is not set");
            }
            if (FServer.Active)
            {
                BindingHelper.RaiseError(1048579, "The server is already in active state");
            }
            // Clears cached metadata while holding the session manager lock, so sessions cannot
            // read it halfway through the reset. The lock is released in `finally`.
            FSessionMgr.Lock();
            try
            {
                FSessionMgr.ResetCachedMetadata();
            }
            finally
            {
                FSessionMgr.Unlock();
            }
            Applier.ApplyForServer(FServer);
            FServer.UseIPv6 = BindingOpts.UseIPv6;
            FServer.SocketSettings.DualStack = DualStack;
            // Certificates are copied into the native storage and assigned only when the store is
            // non-empty; with an empty store, `CertStorage` keeps whatever was assigned before.
            if (ServerCertStore != null && ServerCertStore.GetCount() > 0)
            {
                CertificateCopier.CopyCertificates(ServerCertStore, (TElCustomCertStorage)FNativeServerCertificates, true);
                FServer.CertStorage = FNativeServerCertificates;
            }
            if (SigningCertStore != null && SigningCertStore.GetCount() > 0)
            {
                CertificateCopier.CopyCertificates(SigningCertStore, (TElCustomCertStorage)FNativeSigningCertificates, true);
                FServer.SigningCertStorage = FNativeSigningCertificates;
            }
            self.ApplyCertificates();
            // Registered on every start from the current IdP URL settings.
            self.RegisterIdpEndpoints();
            // Gives other components a chance to adjust the disk adapter before the base directory
            // is listed.
            self.RaiseInternalEvent(0, "SAMLSPServer.BeforeDiskAdapterUse.DiskAdapter", FDiskAdapter);
            // With no protected resources configured, every plain file under the base directory
            // becomes protected and directories are skipped. A listing error aborts the start.
            if (FServer.ProtectedResources.Count == 0)
            {
                TElVFSEntryInformationList entries;
                TElVFSEntryInformation entry;
                int listResult = FDiskAdapter.EnumDirectoryEntries(new string('/', 1), "*.*", true, out entries);
                if (listResult != 0)
                {
                    BindingHelper.RaiseError(listResult, "Failed to list the base directory");
                }
                int index;
                string path;
                int lastIndex = entries.Count - 1;
                for (index = 0; index <= lastIndex; index++)
                {
                    entry = entries[index];
                    if (entry.FileType == TSBFileType.sftFile)
                    {
                        // Paths are normalized to forward slashes with a leading slash; for
                        // example, `docs\a.txt` becomes `/docs/a.txt`.
                        path = SBStrUtils.__Global.StringReplace(entry.FullName, new string('\\', 1), new string('/', 1));
                        if (!SBStrUtils.__Global.StringStartsWith(path, new string('/', 1)))
                        {
                            path = "/" + path;
                        }
                        FServer.ProtectedResources.Add(path);
                    }
                }
            }
            if (ClientAuthMode == 0)
            {
                FServer.ClientAuthentication = false;
            }
            else
            {
                FServer.ClientAuthentication = true;
                if (ClientAuthMode == 1)
                {
                    FServer.AuthenticationLevel = TSBAuthenticationLevel.alRequestCert;
                }
                else
                {
                    FServer.AuthenticationLevel = TSBAuthenticationLevel.alRequireCert;
                }
            }
            // Last hook before activation, where other components can still adjust the configured
            // server.
            self.RaiseInternalEvent(0, "SAMLSPServer.BeforeStartServer.SAMLSPServer", FServer);
            if (!SuppressStart)
            {
                try
                {
                    // Activation failures are rethrown wrapped with a message. The setup done
                    // above, such as the native certificates, stays in place until `StopServer`.
                    FServer.Active = true;
                }
                catch (Exception ex)
                {
                    ErrorLogger.RaiseWrapped(ex, "Failed to start the server");
                }
            }
        }
        /// <summary>
        /// Deactivates the server only if it is active. The `finally` block empties both native
        /// certificate storages even when deactivation fails or the server was not running, and the
        /// next `StartServer` refills them.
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
                    catch (Exception ex)
                    {
                        ErrorLogger.RaiseWrapped(ex, "Failed to stop the server");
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
        /// The public properties below each call their Get/Set method and add no logic of their
        /// own.
        /// </summary>
        public bool IsActive
        {
            get
            {
                SamlServiceProvider self = this;
                return self.IsServerActive();
            }
        }
        public string DiskBasePath
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetDiskBasePath();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetDiskBasePath(value);
            }
        }
        public string ProtectedResources
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetProtectedResources();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetProtectedResources(value);
            }
        }
        public string Url
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetUrl();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetUrl(value);
            }
        }
        public string Host
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetHost();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetHost(value);
            }
        }
        public int Port
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetPort();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetPort(value);
            }
        }
        public string MetadataUrl
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetMetadataUrl();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetMetadataUrl(value);
            }
        }
        public bool SignMetadata
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetSignMetadata();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetSignMetadata(value);
            }
        }
        public string AssertionConsumerService
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetAssertionConsumerService();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetAssertionConsumerService(value);
            }
        }
        public string SingleLogoutService
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetSingleLogoutService();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetSingleLogoutService(value);
            }
        }
        public string ArtifactResolutionService
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetArtifactResolutionService();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetArtifactResolutionService(value);
            }
        }
        public string LogoutPage
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetLogoutPage();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetLogoutPage(value);
            }
        }
        public string Issuer
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetIssuer();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetIssuer(value);
            }
        }
        public string RedirectOnLogoutPage
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetRedirectOnLogoutPage();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetRedirectOnLogoutPage(value);
            }
        }
        public bool SignAuthnRequests
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetSignAuthnRequests();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetSignAuthnRequests(value);
            }
        }
        public bool SignLogoutRequests
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetSignLogoutRequests();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetSignLogoutRequests(value);
            }
        }
        public bool SignArtifactResolveRequests
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetSignArtifactResolveRequests();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetSignArtifactResolveRequests(value);
            }
        }
        public int SpToIdpBinding
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetSpToIdpBinding();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetSpToIdpBinding(value);
            }
        }
        public int PreferredIdpToSpBinding
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetPreferredIdpToSpBinding();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetPreferredIdpToSpBinding(value);
            }
        }
        public string SingleLogoutServiceBindings
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetSingleLogoutServiceBindings();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetSingleLogoutServiceBindings(value);
            }
        }
        public string AssertionConsumerServiceBindings
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetAssertionConsumerServiceBindings();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetAssertionConsumerServiceBindings(value);
            }
        }
        public CertificateStore ServerCertificates
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetServerCerts();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetServerCerts(value);
            }
        }
        public CertificateStore SigningCertificates
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetSigningCerts();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetSigningCerts(value);
            }
        }
        public CallbackList SpSigningCertificate
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetSpSigningCert();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetSpSigningCert(value);
            }
        }
        public CallbackList EncryptionCertificate
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetEncryptionCert();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetEncryptionCert(value);
            }
        }
        public CallbackList MetaSigningCertificate
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetMetaSigningCert();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetMetaSigningCert(value);
            }
        }
        /// <summary>
        /// Exposes `SslErrorFlag`, which `OnSslError` sets to 1 for remote errors and 0 for local
        /// ones.
        /// </summary>
        public int ClientCertFlag
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetSslErrorFlag();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetSslErrorFlag(value);
            }
        }
        /// <summary>
        /// Exposes `AuthLevelValue`, which `OnSslError` sets to 2 for fatal errors and 1 otherwise.
        /// </summary>
        public int AuthLevelCode
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetAuthLevelCode();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetAuthLevelCode(value);
            }
        }
        public BindingOptions BindingOptions
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetBindingOptions();
            }
        }
        public ConfigBlock SettingsApplier
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetSettingsApplier();
            }
        }
        public MetadataSettings MetadataSettings
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetMetadataSettings();
            }
        }
        public string SigCanonicalizationMethod
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetSigCanonicalizationMethod();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetSigCanonicalizationMethod(value);
            }
        }
        public string SigDigestMethod
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetSigDigestMethod();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetSigDigestMethod(value);
            }
        }
        public string SigMethod
        {
            get
            {
                SamlServiceProvider self = this;
                return self.GetSigMethod();
            }
            set
            {
                SamlServiceProvider self = this;
                self.SetSigMethod(value);
            }
        }
        /// <summary>
        /// Returns the factory singleton, so `ReadSetting` and `WriteSetting` format and parse
        /// through it.
        /// </summary>
        public override ConversionHelpers.ConversionContext GetConversionContext()
        {
            return SamlServiceProvider.ProviderFactory.Instance;
        }
        /// <summary>
        /// Calls `Registry.Register` and does not use the passed factory.
        /// </summary>
        public static void RegisterFactory(ConversionHelpers.ConversionContext factory)
        {
            ComponentBase.ComponentFactoryBase.Registry.Register();
        }
        public static void UnregisterFactory(ConversionHelpers.ConversionContext factory)
        {
            ComponentBase.ComponentFactoryBase.Registry.Unregister();
        }
        /// <summary>
        /// Splits `binding|location` at the first pipe. With no pipe, the whole spec is the
        /// location and the binding stays at the default flag 8. If `BindingNameToFlag` throws for
        /// the name, the default binding is kept and the whole spec, name included, is returned as
        /// the location.
        /// </summary>
        internal static string ResolveEndpoint(ref SamlServiceProvider.BindingHolder holder, string spec)
        {
            // Reset on every call, which is what makes it safe for `RegisterIdpEndpoints` to reuse
            // one holder.
            holder.Binding = 8;
            int position;
            string bindingName,
            location;
            string result = spec;
            position = SBStrUtils.__Global.StringIndexOf(spec, '|');
            if (position >= 0)
            {
                bindingName = SBStrUtils.__Global.StringSubstring(spec, 0, position);
                location = SBStrUtils.__Global.StringSubstring(spec, position + 1);
                try
                {
                    holder.Binding = SamlBindingConverter.BindingNameToFlag(bindingName);
                    result = location;
                }
                catch (Exception)
                {
                }
            }
            return result;
        }
    }
}
