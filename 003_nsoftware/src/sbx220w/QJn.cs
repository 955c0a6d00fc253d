/*
 * Runs a SAML service-provider web server and connects it to an owner object. The constructor
 * builds the server with a memory session manager, a one-time-use cache, a disk adapter and
 * certificate holders, then subscribes handlers to every server event. QD checks its
 * preconditions, pushes certificates, IdP endpoints, TLS and socket settings and the
 * protected-resource list into the server, and activates it unless offline mode is on; Qz stops it
 * and clears the certificate storages. The handlers turn server events into owner calls in one of
 * two modes chosen by notifyOnOperations: typed Fire methods that carry a connection id, or named
 * notifications that exchange values with the owner through shared fields held under
 * notificationLock. Resource content comes from the disk adapter, from owner-filled per-connection
 * buffers or from owner notifications, and the handle chosen at open decides how reads and closes
 * proceed.
 */
using System;

namespace sbx220w
{
    /// <summary>
    /// Extends QyD. km and z add named properties ahead of the base ones, Lu releases the helpers
    /// made in the constructor before the base cleanup, and Ly returns the nested rE singleton used
    /// for value conversion.
    /// </summary>
    public class QJn : QyD
    {
        /// <summary>
        /// Set only when the constructor's ownerObject is a QJQ. Every handler checks it for null
        /// and skips the owner calls when it is missing, leaving only the local fallback logic,
        /// such as disk access.
        /// </summary>
        protected QJQ owner;

        /// <summary>
        /// Serves files under its BasePath when no owner override applies. QD refuses to start
        /// while BasePath is empty, and it enumerates this adapter to fill ProtectedResources when
        /// that list is empty.
        /// </summary>
        protected SBDiskFSAdapter.TElDiskFileSystemAdapter diskAdapter;

        /// <summary>
        /// Per-connection byte buffers keyed by connection id. Qz(long) and U(long, byte[]) read
        /// and write them, and HandleResourceRead copies from them for custom responses.
        /// </summary>
        protected Qyz clientBuffers;

        /// <summary>
        /// When true, QD configures the server fully but does not set it active.
        /// </summary>
        protected bool offlineMode;

        protected SBSAMLServiceProvider.TElSimpleSAMLSPServer server;

        protected SBXMLSAMLCommon.TElCustomSessionManager sessionManager;

        protected SBSAMLServiceProvider.TElSAMLCustomOneTimeUseCache oneTimeUseCache;

        /// <summary>
        /// Each certificate setting is a pair. The Owned field is created once in the constructor
        /// and receives copies, while the plain field points at that same object, or is null after
        /// a null was assigned. QD and ApplyCertificates read only the Owned fields.
        /// </summary>
        protected QnT tlsCertificatesOwned;

        protected QnT tlsCertificates;

        /// <summary>
        /// Filled from tlsCertificatesOwned by each QD that finds certificates there, and cleared
        /// by Qz.
        /// </summary>
        protected SBCustomCertStorage.TElMemoryCertStorage tlsCertStorage;

        protected QnT signingCertListOwned;

        protected QnT signingCertList;

        protected SBCustomCertStorage.TElMemoryCertStorage signingCertStorage;

        protected Qnc signingCertOwned;

        protected Qnc signingCert;

        protected Qnc encryptionCertOwned;

        protected Qnc encryptionCert;

        protected Qnc metaSigningCertOwned;

        protected Qnc metaSigningCert;

        /// <summary>
        /// errorOrigin and errorSeverity are written by HandleSslError before it calls FireError,
        /// so an owner handler can read them while handling that error. Qv and Qa can also set them
        /// directly.
        /// </summary>
        protected int errorOrigin;

        protected int errorSeverity;

        protected string tempPath;

        protected Db socketSettings;

        protected Dx tlsSettings;

        protected QOQ additionalSettings;

        protected bool dualStack;

        /// <summary>
        /// The organization and contact texts feed HandleMetadataPrepared. They are set through z,
        /// or by name through b, and organizationLang is applied to every organization element
        /// built from them.
        /// </summary>
        protected string organizationName;

        protected string organizationDisplayName;

        protected string organizationUrl;

        protected string organizationLang;

        protected string contactPerson;

        /// <summary>
        /// Holds a ';'-separated list of key=value parts, parsed each time metadata is prepared.
        /// contactPerson uses the same format.
        /// </summary>
        protected string attributeConsumingService;

        /// <summary>
        /// Signature options copied to the metadata signature handler in HandleMetadataPrepared.
        /// The three method strings are URIs and are applied only when non-empty.
        /// </summary>
        protected string sigCanonicalizationMethod;

        protected bool sigAfterIssuer;

        protected bool sigBeforeDescriptor;

        protected string sigMethod;

        protected string sigDigestMethod;

        /// <summary>
        /// IdP endpoint strings in the form binding|location, or a bare location. AddIdpServices
        /// turns each non-empty one into an endpoint when the server starts.
        /// </summary>
        protected string idpSsoService;

        protected string idpSlsService;

        protected string idpArsService;

        protected string idpAqsService;

        /// <summary>
        /// samlAction, samlResourceProtected, samlResourceSpecial and samlBuffer carry values in
        /// notification mode. A handler stores a value here, raises FireNotification, then reads
        /// the field back. In between, the owner reads or replaces the value through the named
        /// properties in km and z.
        /// </summary>
        protected string samlAction;

        protected bool samlResourceProtected;

        protected bool samlResourceSpecial;

        protected byte[] samlBuffer;

        /// <summary>
        /// Entered with WaitToWrite and left with Done around each exchange through the shared
        /// fields above, so the store, notify and read-back steps of one exchange run under the
        /// same lock.
        /// </summary>
        protected SBSharedResource.TElSharedResource notificationLock;

        /// <summary>
        /// Chooses how events are reported. True routes them as named FireNotification calls that
        /// exchange values through the shared fields. False routes them to typed Fire methods
        /// carrying the connection id.
        /// </summary>
        protected bool notifyOnOperations;

        /// <summary>
        /// 0 turns TLS client authentication off, 1 requests a client certificate, and any other
        /// value requires one. QD applies this.
        /// </summary>
        protected int tlsClientAuth;

        protected void HandleAccept(object sender, SBSocket.TElSocket socket, ref bool accept)
        {
            if (owner != null)
            {
                // accept goes to the owner inside a bool array and is read back afterwards, so the
                // owner's handler can overrule the server's decision for this socket.
                bool[] acceptRef = zE.GP(accept);
                owner.FireAccept(socket.RemoteIPAddress, socket.Port, acceptRef);
                accept = zE.GQ(acceptRef);
            }
        }

        protected void HandleConnect(object sender, long connectionId, SBSocket.TElSocket socket)
        {
            if (owner != null)
                owner.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
        }

        protected void HandleDisconnect(object sender)
        {
            if (owner != null)
            {
                long connectionId;
                // Only session threads carry a connection id. Any other sender reports -1, so the
                // owner still hears of the disconnect. Most handlers below use the same fallback.
                if (sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread)
                    connectionId = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ConnectionId;
                else
                    connectionId = -1L;
                owner.FireDisconnect(connectionId);
            }
        }

        protected void HandleResourceRequested(object sender, string url, ref bool isProtected, ref bool isSpecial, ref int action)
        {
            if (owner != null)
                if (notifyOnOperations)
                {
                    // Notification mode puts the current flags into the shared fields. While
                    // handling the notification, the owner may change them through
                    // SAMLResourceProtected and SAMLResourceSpecial, and the results flow back
                    // into the ref parameters. action is left unchanged on this path.
                    notificationLock.WaitToWrite();
                    try
                    {
                        samlResourceProtected = isProtected;
                        samlResourceSpecial = isSpecial;
                        owner.FireNotification("SAMLResourceRequested", url);
                        isProtected = samlResourceProtected;
                        isSpecial = samlResourceSpecial;
                    }
                    finally
                    {
                        notificationLock.Done();
                    }
                }
                else
                {
                    long connectionId;
                    if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                        connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                    else
                        connectionId = -1L;
                    // Typed mode passes the three ref values in arrays, so FireResourceRequest can
                    // change whether the url is protected, whether it is special and which action
                    // applies.
                    bool[] protectedRef = zE.GP(isProtected);
                    bool[] specialRef = zE.GP(isSpecial);
                    int[] actionRef = zE.GG(action);
                    owner.FireResourceRequest(connectionId, url, protectedRef, specialRef, actionRef);
                    isProtected = zE.GQ(protectedRef);
                    isSpecial = zE.GQ(specialRef);
                    action = zE.Gl(actionRef);
                }
        }

        protected void HandleResourceOpen(object sender, string url, ref object data)
        {
            // data becomes the handle later given to HandleResourceRead and HandleResourceClose.
            // It is null for a refusal, a QJy for owner-supplied content, a plain placeholder
            // object for custom responses, or a disk file handle.
            object fileHandle = null;
            // Starts as auto. Unless the owner changes it in notification mode, this falls through
            // to opening the file from disk, which is also what typed mode does without a custom
            // response.
            string action = "auto";
            if (owner != null)
                if (notifyOnOperations)
                {
                    notificationLock.WaitToWrite();
                    try
                    {
                        // While handling SAMLResourceOpen, the owner can set SAMLAction to reject
                        // or override. Both are compared below without regard to case.
                        samlAction = action;
                        owner.FireNotification("SAMLResourceOpen", url);
                        action = samlAction;
                    }
                    finally
                    {
                        notificationLock.Done();
                    }
                }
                else if (sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread)
                {
                    long connectionId = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ConnectionId;
                    if ((sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).CustomResponse)
                    {
                        // For custom responses the owner's result starts at 1. Leaving it at 1
                        // yields a placeholder object and anything else yields null, and the
                        // method returns before any disk access.
                        int[] resultRef = zE.GG(1);
                        owner.FireResourceOpen(connectionId, url, resultRef);
                        if (zE.Gl(resultRef) == 1)
                            data = new object();
                        else
                            data = null;
                        return;
                    }
                }
            // Example: an owner that sets SAMLAction to Override gets a QJy holding the url with
            // its end flag cleared, so HandleResourceRead asks the owner for the bytes instead of
            // reading the disk.
            if (SBStrUtils.__Global.StringEqualsIgnoreCase(action, "reject"))
                data = null;
            else
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(action, "override"))
            {
                QJy resource = new QJy();
                resource.y = url;
                resource.fha = false;
                data = resource;
            }
            else
            {
                // Opens the file with mode 1u and write sharing denied. Any non-zero result counts
                // as failure and leaves data null, so the server gets no handle.
                int result = diskAdapter.FileOpen(url, 1u, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref fileHandle);
                if (result != 0)
                    data = null;
                else
                    data = fileHandle;
            }
        }

        protected void HandleResourceRead(object sender, object data, ref byte[] buffer, ref int count)
        {
            // Three paths are tried in order: owner-supplied custom responses, QJy resources fed
            // through notifications, and disk reads for everything else. Each path sets count to
            // the number of bytes placed in buffer, and 0 means no more data.
            int errorCode = 0;
            if ((!notifyOnOperations) && (owner != null) && (sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread))
            {
                long connectionId = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ConnectionId;
                if ((sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).CustomResponse)
                {
                    try
                    {
                        // The owner is told how many bytes fit. It answers 1 after filling this
                        // connection's client buffer through U(long, byte[]), and any other answer
                        // ends the response with count 0.
                        int[] resultRef = zE.GG(1);
                        owner.FireResourceRead(connectionId, count, resultRef);
                        if (zE.Gl(resultRef) == 1)
                        {
                            // count is overwritten with the stored buffer's length, limited by
                            // the requested count; a null buffer yields zero bytes.
                            byte[] clientData = clientBuffers.l(connectionId, "");
                            count = (int)SBUtils.__Global.Min((clientData != null) ? clientData.Length : 0, count);
                            SBBufferUtils.__Global.SBMove(clientData, 0, buffer, 0, count);
                        }
                        else
                            count = 0;
                    }
                    finally
                    {
                        // Runs in finally, so clientBuffers.Q is applied to this connection's
                        // entry whether the copy succeeds or throws, before the next read.
                        clientBuffers.Q(connectionId, "");
                    }
                    return;
                }
            }
            // Bytes left over from an earlier call are served before the owner is asked again.
            // Example: with 10 pending bytes and count 4, 4 bytes are copied and the other 6 are
            // kept for the next read.
            if ((notifyOnOperations) && data is QJy)
            {
                QJy resource = data as QJy;
                byte[] pending = resource.B;
                int pendingLength = (pending != null) ? pending.Length : 0;
                if (pendingLength > 0)
                {
                    byte[] source = resource.B;
                    int sourceLength = (source != null) ? source.Length : 0;
                    int chunk = (int)SBUtils.__Global.Min(sourceLength, count);
                    count = chunk;
                    zE.f(resource.B, 0, buffer, 0, chunk);
                    QJy target = resource;
                    byte[] rest = resource.B;
                    int offset = chunk;
                    byte[] whole = resource.B;
                    int wholeLength = (whole != null) ? whole.Length : 0;
                    target.B = zE.U(rest, offset, wholeLength - chunk);
                }
                else
                    if (resource.fha)
                    count = 0;
                else
                {
                    // Nothing is pending and the end flag is clear, so the owner is asked for the
                    // next chunk. samlBuffer is replaced before the notification and read back
                    // afterwards. A reply of zero length sets the end flag, so later reads return
                    // 0 without notifying again.
                    notificationLock.WaitToWrite();
                    try
                    {
                        samlBuffer = zE.d();
                        owner.FireNotification("SAMLResourceRead", (data as QJy).y);
                        byte[] received = samlBuffer;
                        int receivedLength = (received != null) ? received.Length : 0;
                        if (receivedLength == 0)
                        {
                            resource.fha = true;
                            count = 0;
                        }
                        else
                        {
                            // A reply longer than count is split. Example: a 9000-byte reply with
                            // count 4096 copies 4096 bytes and leaves 4904 pending; the next two
                            // calls serve 4096 and 808 bytes from the resource without notifying.
                            byte[] source = samlBuffer;
                            int sourceLength = (source != null) ? source.Length : 0;
                            int chunk = (int)SBUtils.__Global.Min(sourceLength, count);
                            count = chunk;
                            zE.f(samlBuffer, 0, buffer, 0, chunk);
                            QJy target = resource;
                            byte[] rest = samlBuffer;
                            int offset = chunk;
                            byte[] whole = samlBuffer;
                            int wholeLength = (whole != null) ? whole.Length : 0;
                            target.B = zE.U(rest, offset, wholeLength - chunk);
                        }
                    }
                    finally
                    {
                        notificationLock.Done();
                    }
                }
            }
            else
            {
                object handle = data;
                // FileRead returns the byte count. A non-zero errorCode discards it and reports 0,
                // which ends the response.
                count = diskAdapter.FileRead(handle, buffer, 0, count, ref errorCode);
                if (errorCode != 0)
                    count = 0;
            }
        }

        protected void HandleResourceClose(object sender, object data)
        {
            // Routes the same way as HandleResourceRead, so each handle is closed by the path that
            // produced it: owner custom responses, QJy notification resources, or disk handles.
            if ((!notifyOnOperations) && (owner != null) && (sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread))
            {
                long connectionId = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ConnectionId;
                if ((sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).CustomResponse)
                {
                    owner.FireResourceClose(connectionId);
                    return;
                }
            }
            if ((notifyOnOperations) && data is QJy)
            {
                QJy resource = data as QJy;
                if (owner != null)
                {
                    // The owner is told the url stored on the resource at open time, under the
                    // same lock used for the read exchanges.
                    notificationLock.WaitToWrite();
                    try
                    {
                        owner.FireNotification("SAMLResourceClose", resource.y);
                    }
                    finally
                    {
                        notificationLock.Done();
                    }
                }
                object obj = resource;
                zE.J(ref obj);
                resource = (QJy)obj;
                resource = null;
            }
            else
                diskAdapter.FileClose(data);
        }

        protected void HandleSslError(object sender, int errorCode, bool fatal, bool remote)
        {
            // Example: a fatal error reported by the peer gives severity 2 and origin 1, and a
            // local non-fatal one gives severity 1 and origin 0.
            if (fatal)
                errorSeverity = 2;
            else
                errorSeverity = 1;
            if (remote)
                errorOrigin = 1;
            else
                errorOrigin = 0;
            // FireError gets an empty message. Severity and origin reach the owner only through
            // the fields set just above.
            if (owner != null)
                owner.FireError(errorCode, "");
        }

        protected void HandleSessionEvent(object sender, SBXMLSAMLCommon.TElSAMLSession session)
        {
            if (owner == null)
                return;
            SBSAMLServiceProvider.TElSAMLSPSession spSession = session as SBSAMLServiceProvider.TElSAMLSPSession;
            SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread thread = sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread;
            // OnSessionCreate and OnSessionDestroy share this handler, and the session's Stage
            // tells the two apart. Any other stage raises nothing.
            if (spSession.Stage == SBSAMLServiceProvider.TSBSAMLSPStage.ssStageStart)
                owner.FireSessionEstablished(thread.ConnectionId, spSession.Session);
            else
                if (spSession.Stage == SBSAMLServiceProvider.TSBSAMLSPStage.ssStageDestroyed)
                owner.FireSessionClosed(thread.ConnectionId);
        }

        protected void HandleMetadataPrepared(object sender, SBXMLSAMLMetadata.TElSAMLMetadata metadata, ref bool cancel)
        {
            // Only entity-descriptor metadata is extended; anything else returns with cancel
            // untouched. The steps below add organization, attribute-consuming-service and contact
            // data, adjust the signature handler, and then let the owner replace the whole
            // document.
            if (!(metadata.RootElement is SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement))
                return;
            SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement entity = metadata.RootElement as SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement;
            string orgName = organizationName;
            int orgNameLength = (orgName != null) ? orgName.Length : 0;
            // Organization data requires a name. The display name and URL are added only together
            // with it, and all three use organizationLang.
            if (orgNameLength > 0)
            {
                entity.Organization = new SBXMLSAMLMetadata.TElSAMLOrganizationElement();
                SBXMLSAMLMetadata.TElSAMLOrganizationNameElement nameElement = new SBXMLSAMLMetadata.TElSAMLOrganizationNameElement();
                nameElement.Value = organizationName;
                nameElement.Lang = organizationLang;
                entity.Organization.OrganizationNames.Add(nameElement);
                string displayName = organizationDisplayName;
                int displayNameLength = (displayName != null) ? displayName.Length : 0;
                if (displayNameLength > 0)
                {
                    SBXMLSAMLMetadata.TElSAMLOrganizationDisplayNameElement displayElement = new SBXMLSAMLMetadata.TElSAMLOrganizationDisplayNameElement();
                    displayElement.Value = organizationDisplayName;
                    displayElement.Lang = organizationLang;
                    entity.Organization.OrganizationDisplayNames.Add(displayElement);
                }
                string orgUrl = organizationUrl;
                int orgUrlLength = (orgUrl != null) ? orgUrl.Length : 0;
                if (orgUrlLength > 0)
                {
                    SBXMLSAMLMetadata.TElSAMLOrganizationURLElement urlElement = new SBXMLSAMLMetadata.TElSAMLOrganizationURLElement();
                    urlElement.Value = organizationUrl;
                    urlElement.Lang = organizationLang;
                    entity.Organization.OrganizationURLs.Add(urlElement);
                }
            }
            string acs = attributeConsumingService;
            int acsLength = (acs != null) ? acs.Length : 0;
            // Keys name, desc and lang fill the service name, description and language, and each
            // attr key adds one requested attribute. Unknown keys are ignored. The element is
            // attached only when the first descriptor is an SP SSO descriptor.
            if ((acsLength > 0) && (entity.Descriptors.Count > 0))
            {
                SBXMLSAMLMetadata.TElSAMLAttributeConsumingServiceElement consumingService = new SBXMLSAMLMetadata.TElSAMLAttributeConsumingServiceElement();
                SBXMLSAMLMetadata.TElSAMLLocalizedNameType serviceName = new SBXMLSAMLMetadata.TElSAMLLocalizedNameType();
                serviceName.ElementName = "ServiceName";
                SBXMLSAMLMetadata.TElSAMLLocalizedNameType serviceDescription = new SBXMLSAMLMetadata.TElSAMLLocalizedNameType();
                serviceDescription.ElementName = "ServiceDescription";
                string[] parts = zE.o(attributeConsumingService, ';', true);
                string[] partsRef = parts;
                int partCount = (parts != null) ? partsRef.Length : 0;
                int last = partCount - 1;
                for (int i = 0; i <= last; i++)
                {
                    string part = parts[i];
                    int partLength = (part != null) ? part.Length : 0;
                    if (partLength == 0)
                        continue;
                    // The key, taken before the '=' position, is compared in its keyLower form
                    // against lowercase literals. The value is everything after that position.
                    int eqPos = zE.E(parts[i], "=");
                    string key = zE.M(parts[i], zE.S(), eqPos - zE.a() - 1);
                    key = zE.Y(key);
                    string keyLower = zE.Gr(key);
                    string value = zE.O(parts[i], eqPos + 1);
                    if (SBStrUtils.__Global.StringEquals(keyLower, "name"))
                        serviceName.Value = value;
                    else
                        if (SBStrUtils.__Global.StringEquals(keyLower, "desc"))
                        serviceDescription.Value = value;
                    else
                        if (SBStrUtils.__Global.StringEquals(keyLower, "lang"))
                    {
                        serviceName.Lang = value;
                        serviceDescription.Lang = value;
                    }
                    else
                        if (SBStrUtils.__Global.StringEquals(keyLower, "attr"))
                    {
                        SBXMLSAMLMetadata.TElSAMLRequestedAttributeElement requestedAttribute = new SBXMLSAMLMetadata.TElSAMLRequestedAttributeElement();
                        requestedAttribute.UseIsRequired = false;
                        requestedAttribute.Name = value;
                        // An attr value may carry up to three '|'-separated fields. Example:
                        // attr=mail|fmt|E-mail gives Name mail, NameFormat fmt and FriendlyName
                        // E-mail. A value without '|' stays the Name alone.
                        string[] attrParts = zE.o(value, '|', false);
                        string[] attrParts1 = attrParts;
                        int attrCount1 = (attrParts != null) ? attrParts1.Length : 0;
                        if (attrCount1 > 0)
                            requestedAttribute.Name = attrParts[0];
                        string[] attrParts2 = attrParts;
                        int attrCount2 = (attrParts != null) ? attrParts2.Length : 0;
                        if (attrCount2 > 1)
                            requestedAttribute.NameFormat = attrParts[1];
                        string[] attrParts3 = attrParts;
                        int attrCount3 = (attrParts != null) ? attrParts3.Length : 0;
                        if (attrCount3 > 2)
                            requestedAttribute.FriendlyName = attrParts[2];
                        consumingService.RequestedAttributes.Add(requestedAttribute);
                    }
                }
                // A name or description with no value is left out, so no empty element is added to
                // the service.
                string nameValue = serviceName.Value;
                int nameValueLength = (nameValue != null) ? nameValue.Length : 0;
                if (nameValueLength > 0)
                    consumingService.ServiceNames.Add(serviceName);
                string descValue = serviceDescription.Value;
                int descValueLength = (descValue != null) ? descValue.Length : 0;
                if (descValueLength > 0)
                    consumingService.ServiceDescriptions.Add(serviceDescription);
                // The service is always given index 0, so a second call would add another service
                // with the same index.
                consumingService.Index = 0;
                if (entity.Descriptors[0] is SBXMLSAMLMetadata.TElSAMLSPSSODescriptorElement)
                    (entity.Descriptors[0] as SBXMLSAMLMetadata.TElSAMLSPSSODescriptorElement).AttributeConsumingServices.Add(consumingService);
            }
            string contact = contactPerson;
            int contactLength = (contact != null) ? contact.Length : 0;
            // type picks technical, support, administrative, billing or other, and an unknown type
            // keeps the earlier choice, which starts as sctOther. email and telephone may repeat,
            // each adding an entry, while company, givenname and surname overwrite earlier values.
            if (contactLength > 0)
            {
                SBXMLSAMLMetadata.TElSAMLContactPersonElement contactElement = new SBXMLSAMLMetadata.TElSAMLContactPersonElement();
                contactElement.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctOther;
                string[] parts = zE.o(contactPerson, ';', true);
                string[] partsRef = parts;
                int partCount = (parts != null) ? partsRef.Length : 0;
                int last = partCount - 1;
                for (int i = 0; i <= last; i++)
                {
                    string part = parts[i];
                    int partLength = (part != null) ? part.Length : 0;
                    if (partLength == 0)
                        continue;
                    int eqPos = zE.E(parts[i], "=");
                    string key = zE.M(parts[i], zE.S(), eqPos - zE.a() - 1);
                    key = zE.Y(key);
                    string keyLower = zE.Gr(key);
                    string value = zE.O(parts[i], eqPos + 1);
                    if (SBStrUtils.__Global.StringEquals(keyLower, "type"))
                    {
                        value = zE.Y(zE.Gr(value));
                        if (SBStrUtils.__Global.StringEquals(value, "technical"))
                            contactElement.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctTechnical;
                        else
                            if (SBStrUtils.__Global.StringEquals(value, "support"))
                            contactElement.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctSupport;
                        else
                            if (SBStrUtils.__Global.StringEquals(value, "administrative"))
                            contactElement.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctAdministrative;
                        else
                            if (SBStrUtils.__Global.StringEquals(value, "billing"))
                            contactElement.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctBilling;
                        else
                            if (SBStrUtils.__Global.StringEquals(value, "other"))
                            contactElement.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctOther;
                    }
                    else
                        if (SBStrUtils.__Global.StringEquals(keyLower, "company"))
                        contactElement.Company = value;
                    else
                        if (SBStrUtils.__Global.StringEquals(keyLower, "email"))
                        contactElement.EmailAddresses.Add(value);
                    else
                        if (SBStrUtils.__Global.StringEquals(keyLower, "telephone"))
                        contactElement.TelephoneNumbers.Add(value);
                    else
                        if (SBStrUtils.__Global.StringEquals(keyLower, "givenname"))
                        contactElement.GivenName = value;
                    else
                        if (SBStrUtils.__Global.StringEquals(keyLower, "surname"))
                        contactElement.SurName = value;
                    else
                    {
                        // Any other key becomes an extension element. An optional extension.
                        // prefix is dropped, and the last '.' divides the namespace from the tag
                        // name. Example: extension.urn:x.Dept=Sales yields namespace urn:x, tag
                        // Dept and content Sales, and a key with no '.' gets an empty namespace.
                        if (SBStrUtils.__Global.StringStartsWith(keyLower, "extension."))
                            key = zE.O(key, zE.S() + 10);
                        eqPos = SBStrUtils.__Global.StringLastIndexOf(key, '.');
                        string tagNamespace;
                        string tagName;
                        if (eqPos >= 0)
                        {
                            tagNamespace = SBStrUtils.__Global.StringSubstring(key, 0, eqPos);
                            tagName = SBStrUtils.__Global.StringSubstring(key, eqPos + 1);
                        }
                        else
                        {
                            tagNamespace = "";
                            tagName = key;
                        }
                        SBXMLSAMLCore.TElSAMLElement extension = new SBXMLSAMLCore.TElSAMLSimpleValueElement();
                        (extension as SBXMLSAMLCore.TElSAMLSimpleValueElement).TagName = tagName;
                        (extension as SBXMLSAMLCore.TElSAMLSimpleValueElement).TagContent = value;
                        (extension as SBXMLSAMLCore.TElSAMLSimpleValueElement).TagNamespace = tagNamespace;
                        contactElement.Extensions.Add(extension);
                    }
                }
                entity.ContactPersons.Add(contactElement);
            }
            // Applies only when the metadata is signed through a signature handler. The
            // canonicalization, signature and digest methods are converted from URIs only when
            // set, so empty strings keep the handler's own values; the two placement flags are
            // always copied.
            if (metadata.Handler is SBXMLSAMLCore.TElSAMLSignatureHandler)
            {
                string canonMethod = this.sigCanonicalizationMethod;
                int canonMethodLength = (canonMethod != null) ? canonMethod.Length : 0;
                if (canonMethodLength > 0)
                    (metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(this.sigCanonicalizationMethod);
                (metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureAfterIssuer = sigAfterIssuer;
                (metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureBeforeDescriptor = sigBeforeDescriptor;
                string signatureMethod = sigMethod;
                int signatureMethodLength = (signatureMethod != null) ? signatureMethod.Length : 0;
                if (signatureMethodLength > 0)
                    (metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(sigMethod);
                string digestMethod = sigDigestMethod;
                int digestMethodLength = (digestMethod != null) ? digestMethod.Length : 0;
                if (digestMethodLength > 0)
                    (metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).DigestMethod = SBXMLSec.__Global.URIToDigestMethod(sigDigestMethod);
            }
            if (owner != null)
            {
                // The owner sees the metadata as UTF-8 text and may rewrite it. A non-empty result
                // is loaded back into the metadata object and clears cancel. An empty result, or
                // one that fails to load, sets cancel. Without an owner, cancel is not touched.
                System.IO.MemoryStream stream = new System.IO.MemoryStream();
                byte[] data;
                try
                {
                    metadata.SaveToStream(stream);
                    data = SBStreams.__Global.StreamReadAll(stream);
                }
                finally
                {
                    object obj = stream;
                    zE.J(ref obj);
                    stream = (System.IO.MemoryStream)obj;
                }
                long connectionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                    connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                else
                    connectionId = -1L;
                string[] metadataRef = zE.Gc(SBStrUtils.__Global.UTF8ToStr(data));
                owner.FireMetadataRequest(connectionId, metadataRef);
                data = SBStrUtils.__Global.StrToUTF8(zE.GA(metadataRef));
                byte[] dataRef = data;
                int dataLength = (data != null) ? dataRef.Length : 0;
                if (dataLength > 0)
                {
                    stream = new System.IO.MemoryStream();
                    try
                    {
                        // The inner catch turns any load failure into cancel = true; the outer
                        // finally passes the stream to zE.J either way.
                        try
                        {
                            SBStreams.__Global.StreamWrite(stream, data);
                            SBStreams.__Global.SetStreamPosition(stream, 0L);
                            metadata.LoadFromStream(stream);
                            cancel = false;
                        }
                        catch (System.Exception)
                        {
                            cancel = true;
                        }
                    }
                    finally
                    {
                        object obj = stream;
                        zE.J(ref obj);
                        stream = (System.IO.MemoryStream)obj;
                    }
                }
                else
                    cancel = true;
            }
        }

        protected void HandleChangeSessionStage(object sender, SBSAMLServiceProvider.TElSAMLSPSession session, SBSAMLServiceProvider.TSBSAMLSPStage stage)
        {
            SBSAMLServiceProvider.TElSAMLSPSession spSession = session;
            if (owner != null)
            {
                long connectionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                    connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                else
                    connectionId = -1L;
                // Each stage change is reported twice: once as a typed event and once as a
                // SAMLSessionStageChanged notification with the text Session=<id>;Stage=<value>.
                // Both use the stage as converted by Qar.Iq.
                owner.FireSessionStageChanged(connectionId, spSession.Session, Qar.Iq(stage));
                owner.FireNotification("SAMLSessionStageChanged", "Session=" + spSession.Session + ";Stage=" + Qar.Iq(stage));
            }
        }

        protected void HandleResponderError(object sender, SBXMLSAMLProtocol.TElSAMLStatusElement status, ref int statusCode, ref string redirectLocation)
        {
            // Reports the error as text only. statusCode and redirectLocation are passed by
            // reference but left unchanged here.
            if (owner != null)
                owner.FireNotification("SAMLResponderError", "Status=" + status.TextValue + ";StatusCode=" + zE.Gi(statusCode) + ";RedirectLocation=" + redirectLocation);
        }

        protected void HandleLogout(object sender, SBXMLSAMLCommon.TElSAMLSession session, SBHTTPSServer.TElHTTPServerResponseParams responseParams)
        {
            SBSAMLServiceProvider.TElSAMLSPSession spSession = session as SBSAMLServiceProvider.TElSAMLSPSession;
            if (owner != null)
                owner.FireNotification("SAMLSessionLogout", "Session=" + spSession.Session);
        }

        protected void HandleRequestPrepared(object sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType request)
        {
        }

        protected void HandleRequestReceived(object sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType request, ref bool accept)
        {
            // samlAction is reset to auto before notifying, so only an explicit accept or reject
            // from the owner, in any letter case, changes accept; any other reply keeps the
            // server's value. The request is sent as its outer XML, or as an empty string when it
            // has no XML element.
            if ((notifyOnOperations) && (owner != null))
            {
                string xml;
                if ((request != null) && (request.XMLElement != null))
                    xml = request.XMLElement.OuterXML;
                else
                    xml = "";
                notificationLock.WaitToWrite();
                try
                {
                    samlAction = "auto";
                    owner.FireNotification("SAMLRequestReceived", xml);
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(samlAction, "accept"))
                        accept = true;
                    else
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(samlAction, "reject"))
                        accept = false;
                }
                finally
                {
                    notificationLock.Done();
                }
            }
        }

        protected void HandleResponseReceived(object sender, SBXMLSAMLProtocol.TElSAMLStatusResponseType response, ref bool accept)
        {
            // Same exchange as HandleRequestReceived, applied to incoming responses.
            if ((notifyOnOperations) && (owner != null))
            {
                string xml;
                if ((response != null) && (response.XMLElement != null))
                    xml = response.XMLElement.OuterXML;
                else
                    xml = "";
                notificationLock.WaitToWrite();
                try
                {
                    samlAction = "auto";
                    owner.FireNotification("SAMLResponseReceived", xml);
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(samlAction, "accept"))
                        accept = true;
                    else
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(samlAction, "reject"))
                        accept = false;
                }
                finally
                {
                    notificationLock.Done();
                }
            }
        }

        protected void HandleResponsePrepared(object sender, SBXMLSAMLProtocol.TElSAMLStatusResponseType response)
        {
            // Prepared responses are reported only in notification mode, as their text value.
            if ((notifyOnOperations) && (owner != null))
                owner.FireNotification("SAMLResponsePrepared", response.TextValue);
        }

        protected void HandleBindingXmlPrepared(object sender, bool isRequest, string bindingInfo, ref string xml)
        {
            // In notification mode only outgoing requests are reported, and xml is not changed. In
            // typed mode both kinds go to FireAssertionCreated, with kind 1 for a request and 2
            // for a response, and the text the owner returns replaces xml.
            if (owner != null)
                if (notifyOnOperations)
                {
                    if (isRequest)
                        owner.FireNotification("SAMLRequestPrepared", xml);
                }
                else
                {
                    long connectionId;
                    if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                        connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                    else
                        connectionId = -1L;
                    int kind;
                    if (isRequest)
                        kind = 1;
                    else
                        kind = 2;
                    string[] xmlRef = zE.Gc(xml);
                    owner.FireAssertionCreated(connectionId, kind, bindingInfo, xmlRef);
                    xml = zE.GA(xmlRef);
                }
        }

        protected void HandleBindingXmlReceived(object sender, bool isRequest, ref string xml)
        {
            // Typed mode only: the owner gets the incoming XML with the same kind codes as
            // FireAssertionCreated, and the text it returns replaces xml.
            if ((owner != null) && (!notifyOnOperations))
            {
                long connectionId;
                if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
                    connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
                else
                    connectionId = -1L;
                int kind;
                if (isRequest)
                    kind = 1;
                else
                    kind = 2;
                string[] xmlRef = zE.Gc(xml);
                owner.FireAssertionReceived(connectionId, kind, xmlRef);
                xml = zE.GA(xmlRef);
            }
        }

        protected void HandleBeforeBindingUse(object sender, SBXMLSAMLBind.TElSAMLBinding binding, SBXMLSAMLCommon.TSBSAMLBindingMode mode)
        {
        }

        protected void HandleResponseStatusCode(object sender, ref int statusCode, ref string statusText, ref bool handled)
        {
        }

        protected void HandleListeningStarted(object sender, string host, int port)
        {
            // Host and port are joined as host:port for the notification text, and
            // HandleListeningStopped uses the same form.
            if (owner != null)
                owner.FireNotification("ListeningStarted", host + ":" + zE.Gi(port));
        }

        protected void HandleListeningStopped(object sender, string host, int port)
        {
            if (owner != null)
                owner.FireNotification("ListeningStopped", host + ":" + zE.Gi(port));
        }

        protected void HandleServerException(object sender, System.Exception error)
        {
            if (owner != null)
            {
                int errorCode;
                // The code comes from the library exception types that carry one. Any other
                // exception uses the fixed code 425721857, the same value later passed to Qys.V.
                if (error is SBTCPServer.EElTCPServerError)
                    errorCode = (error as SBTCPServer.EElTCPServerError).ErrorCode;
                else
                    if (error is SBBaseClasses.ESecureBlackboxError)
                    errorCode = (error as SBBaseClasses.ESecureBlackboxError).ErrorCode;
                else
                    errorCode = 425721857;
                owner.FireError(errorCode, error.Message);
            }
            // Runs whether or not an owner exists.
            Qys.V(error, 425721857, "Server listener error");
        }

        protected void ApplyCertificates()
        {
            // Reads the Owned holders rather than the public references, so a holder whose public
            // field was set to null is still passed to the server. QE, QL and QD call this, so
            // saved metadata and the running server see the current certificates.
            if (signingCertOwned != null)
                server.SigningCertificate = signingCertOwned.A;
            if (encryptionCertOwned != null)
                server.EncryptionCertificate = encryptionCertOwned.A;
            if (metaSigningCertOwned != null)
                server.MetaSigningCertificate = metaSigningCertOwned.A;
        }

        protected void AddIdpServices()
        {
            QJn self = this;
            // SplitBindingAndLocation resets binding on every call, so sharing the variable across
            // the four services carries nothing over.
            int binding = 0;
            string sso = idpSsoService;
            int ssoLength = (sso != null) ? sso.Length : 0;
            // Each non-empty IdP string becomes one endpoint added to the server, and empty ones
            // are skipped.
            if (ssoLength > 0)
            {
                string location = self.SplitBindingAndLocation(idpSsoService, ref binding);
                SBXMLSAMLMetadata.TElSAMLEndpoint endpoint = new SBXMLSAMLMetadata.TElSAMLEndpoint();
                endpoint.Location = location;
                endpoint.Binding = (short)binding;
                server.AddIDPSingleSignOnService(endpoint);
            }
            string sls = idpSlsService;
            int slsLength = (sls != null) ? sls.Length : 0;
            if (slsLength > 0)
            {
                string location = self.SplitBindingAndLocation(idpSlsService, ref binding);
                SBXMLSAMLMetadata.TElSAMLEndpoint endpoint = new SBXMLSAMLMetadata.TElSAMLEndpoint();
                endpoint.Location = location;
                endpoint.Binding = (short)binding;
                server.AddIDPSingleLogoutService(endpoint);
            }
            string ars = idpArsService;
            int arsLength = (ars != null) ? ars.Length : 0;
            if (arsLength > 0)
            {
                string location = self.SplitBindingAndLocation(idpArsService, ref binding);
                SBXMLSAMLMetadata.TElSAMLEndpoint endpoint = new SBXMLSAMLMetadata.TElSAMLEndpoint();
                endpoint.Location = location;
                endpoint.Binding = (short)binding;
                server.AddIDPArtifactResolutionService(endpoint);
            }
            string aqs = idpAqsService;
            int aqsLength = (aqs != null) ? aqs.Length : 0;
            if (aqsLength > 0)
            {
                string location = self.SplitBindingAndLocation(idpAqsService, ref binding);
                SBXMLSAMLMetadata.TElSAMLEndpoint endpoint = new SBXMLSAMLMetadata.TElSAMLEndpoint();
                endpoint.Location = location;
                endpoint.Binding = (short)binding;
                server.AddIDPAttributeQueryService(endpoint);
            }
        }

        public bool O()
        {
            // The accessors below read and write the server, the disk adapter or local fields
            // directly, so changes to the server's own properties apply to the live object
            // immediately.
            return server.Active;
        }

        public string f()
        {
            return diskAdapter.BasePath;
        }

        public void n(string value)
        {
            diskAdapter.BasePath = value;
        }

        public string U()
        {
            return server.Host;
        }

        public void O(string value)
        {
            server.Host = value;
        }

        public string K()
        {
            return server.URL;
        }

        public void f(string value)
        {
            server.URL = value;
        }

        /// <summary>
        /// Joins entries with the separator edj and removes the trailing separator; an empty list
        /// stays empty.
        /// </summary>
        public string J()
        {
            // Example: entries /a and /b with the default separator \r\n build /a\r\n/b\r\n, and
            // cutting off the final separator's length leaves /a\r\n/b.
            string result = "";
            int last = server.ProtectedResources.Count - 1;
            for (int i = 0; i <= last; i++)
                result = result + server.ProtectedResources[i] + edj;
            string source = result;
            string lengthSource = result;
            int length = (result != null) ? lengthSource.Length : 0;
            if (length == 0)
                return source;
            return SBStrUtils.__Global.StringRemove(source, length - (edj != null ? edj.Length : 0));
        }

        public void U(string value)
        {
            string normalized;
            string[] items;
            // With a ';' separator, commas are accepted as well by turning them into semicolons
            // first; for example, /a,/b;/c becomes three entries. Any other separator, including
            // the constructor's \r\n default, splits on the separator alone.
            if (edj == ";")
            {
                normalized = SBStrUtils.__Global.StringReplace(value, ",", ";");
                items = SBStrUtils.__Global.StringSplit(normalized, ';', true);
            }
            else
                items = zE.a(value, edj, true);
            // The list is cleared first, so the new value replaces the protected resources instead
            // of adding to them.
            server.ProtectedResources.Clear();
            string[] itemsRef = items;
            int count = (items != null) ? itemsRef.Length : 0;
            int last = count - 1;
            for (int i = 0; i <= last; i++)
                server.ProtectedResources.Add(items[i]);
        }

        public int a()
        {
            return server.Port;
        }

        public void K(int value)
        {
            server.Port = value;
        }

        public bool H()
        {
            return offlineMode;
        }

        public void J(bool value)
        {
            offlineMode = value;
        }

        public QnT p()
        {
            return tlsCertificates;
        }

        public void a(QnT value)
        {
            // Assigning the current public list, or the owned list itself, does nothing. Any other
            // list is passed to the owned list's ku and the public reference then points at the
            // owned list. null clears the owned list and leaves the public reference null.
            if ((value != tlsCertificates) && (value != tlsCertificatesOwned))
                if (value != null)
                {
                    tlsCertificatesOwned.ku(value);
                    tlsCertificates = tlsCertificatesOwned;
                }
                else
                {
                    tlsCertificatesOwned.Clear();
                    tlsCertificates = null;
                }
        }

        public QnT E()
        {
            return signingCertList;
        }

        public void H(QnT value)
        {
            // Same rules as the TLS list setter, applied to the signing list.
            if ((value != signingCertList) && (value != signingCertListOwned))
                if (value != null)
                {
                    signingCertListOwned.ku(value);
                    signingCertList = signingCertListOwned;
                }
                else
                {
                    signingCertListOwned.Clear();
                    signingCertList = null;
                }
        }

        public Qnc b()
        {
            return signingCert;
        }

        public void p(Qnc value)
        {
            // Only the current public reference is compared. A non-null value goes into the owned
            // holder through ko. null calls Invalidate on the holder's A when present and nulls
            // the public reference, while the holder stays for ApplyCertificates.
            if (value != signingCert)
                if (value != null)
                {
                    signingCertOwned.ko(value);
                    signingCert = signingCertOwned;
                }
                else
                {
                    if (signingCertOwned.A != null)
                        signingCertOwned.A.Invalidate();
                    signingCert = null;
                }
        }

        public Qnc i()
        {
            return encryptionCert;
        }

        public void E(Qnc value)
        {
            // Same pattern as the signing certificate setter, for the encryption certificate.
            if (value != encryptionCert)
                if (value != null)
                {
                    encryptionCertOwned.ko(value);
                    encryptionCert = encryptionCertOwned;
                }
                else
                {
                    if (encryptionCertOwned.A != null)
                        encryptionCertOwned.A.Invalidate();
                    encryptionCert = null;
                }
        }

        public Qnc x()
        {
            return metaSigningCert;
        }

        public void b(Qnc value)
        {
            // Same pattern as the signing certificate setter, for the metadata signing
            // certificate.
            if (value != metaSigningCert)
                if (value != null)
                {
                    metaSigningCertOwned.ko(value);
                    metaSigningCert = metaSigningCertOwned;
                }
                else
                {
                    if (metaSigningCertOwned.A != null)
                        metaSigningCertOwned.A.Invalidate();
                    metaSigningCert = null;
                }
        }

        public string Qy()
        {
            return server.MetadataURL;
        }

        public void i(string value)
        {
            server.MetadataURL = value;
        }

        public bool QQ()
        {
            return server.SignMetadata;
        }

        public void x(bool value)
        {
            server.SignMetadata = value;
        }

        public string Qn()
        {
            return server.AssertionConsumerService;
        }

        public void Qy(string value)
        {
            server.AssertionConsumerService = value;
        }

        public string QO()
        {
            return server.SingleLogoutService;
        }

        public void QQ(string value)
        {
            server.SingleLogoutService = value;
        }

        public string QG()
        {
            return server.ArtifactResolutionService;
        }

        public void Qn(string value)
        {
            server.ArtifactResolutionService = value;
        }

        public string Qw()
        {
            return server.LogoutPage;
        }

        public void QO(string value)
        {
            server.LogoutPage = value;
        }

        public string Qr()
        {
            return server.Issuer;
        }

        public void QG(string value)
        {
            server.Issuer = value;
        }

        public bool Qf()
        {
            return server.SignAuthnRequests;
        }

        public void Qw(bool value)
        {
            server.SignAuthnRequests = value;
        }

        public bool QU()
        {
            return server.SignLogoutRequests;
        }

        public void Qr(bool value)
        {
            server.SignLogoutRequests = value;
        }

        public bool QK()
        {
            return server.SignArtifactResolveRequests;
        }

        public void Qf(bool value)
        {
            server.SignArtifactResolveRequests = value;
        }

        public string Qc()
        {
            return server.RedirectOnLogoutPage;
        }

        public void QU(string value)
        {
            server.RedirectOnLogoutPage = value;
        }

        public int QT()
        {
            // Binding values cross this API as integers or strings, and Qar converts them to and
            // from the server's types in both directions.
            return Qar.IP(server.SPToIDPBinding);
        }

        public void QK(int value)
        {
            server.SPToIDPBinding = Qar.Ie(value);
        }

        public int QJ()
        {
            return Qar.IP(server.PreferredIDPToSPBinding);
        }

        public void Qc(int value)
        {
            server.PreferredIDPToSPBinding = Qar.Ie(value);
        }

        public string Qv()
        {
            return Qar.Is(server.SingleLogoutServiceBindings);
        }

        public void QT(string value)
        {
            server.SingleLogoutServiceBindings = Qar.Ih(value);
        }

        public string Qa()
        {
            return Qar.Is(server.AssertionConsumerServiceBindings);
        }

        public void QJ(string value)
        {
            server.AssertionConsumerServiceBindings = Qar.Ih(value);
        }

        public int QH()
        {
            return errorOrigin;
        }

        public void Qv(int value)
        {
            errorOrigin = value;
        }

        public int Qp()
        {
            return errorSeverity;
        }

        public void Qa(int value)
        {
            errorSeverity = value;
        }

        public Db Qs()
        {
            return socketSettings;
        }

        public zQ Qm()
        {
            return tlsSettings;
        }

        public QOQ QE()
        {
            return additionalSettings;
        }

        public int Qb()
        {
            return tlsClientAuth;
        }

        public void QH(int value)
        {
            tlsClientAuth = value;
        }

        public string QL()
        {
            return this.sigCanonicalizationMethod;
        }

        public void Qp(string value)
        {
            this.sigCanonicalizationMethod = value;
        }

        public string Qi()
        {
            return sigDigestMethod;
        }

        public void Qs(string value)
        {
            sigDigestMethod = value;
        }

        public string Qx()
        {
            return sigMethod;
        }

        public void Qm(string value)
        {
            sigMethod = value;
        }

        protected override string km(string name)
        {
            // Named getters are checked in order before falling back to QyD, and each result is
            // formatted through Ly(). BoundPort can only be read, because z has no entry for it.
            if (zE.K(name, "SendBufferSize"))
                return Ly().LB((long)server.SendBufferSize);
            else
                if (zE.K(name, "ServerName"))
                return Ly().LB(server.ServerName);
            else
                    if (zE.K(name, "MaxIssueInstantTimeDiff"))
                return Ly().LB((long)server.MaxIssueInstantTimeDiff);
            else
                        if (zE.K(name, "PortRangeFrom"))
                return Ly().LB((long)server.PortRangeFrom);
            else
                            if (zE.K(name, "PortRangeTo"))
                return Ly().LB((long)server.PortRangeTo);
            else
                                if (zE.K(name, "BoundPort"))
                return Ly().LB((long)server.BoundPort);
            else
                                    if (zE.K(name, "SessionTTL"))
                return Ly().LB((long)server.SessionTTL);
            else
                                        if (zE.K(name, "SessionTimeout"))
                return Ly().LB((long)server.SessionTimeout);
            else
                                            if (zE.K(name, "HandshakeTimeout"))
                return Ly().LB((long)server.HandshakeTimeout);
            else
                                                if (zE.K(name, "TempPath"))
                return Ly().LB(tempPath);
            else
                                                    if (zE.K(name, "DualStack"))
                return Ly().LB(dualStack);
            else
                                                        if (zE.K(name, "OrganizationName"))
                return Ly().LB(organizationName);
            else
                                                            if (zE.K(name, "OrganizationDisplayName"))
                return Ly().LB(organizationDisplayName);
            else
                                                                if (zE.K(name, "OrganizationURL"))
                return Ly().LB(organizationUrl);
            else
                                                                    if (zE.K(name, "OrganizationLang"))
                return Ly().LB(organizationLang);
            else
                                                                        if (zE.K(name, "UseZeroIndexForDefaultServices"))
                return Ly().LB(server.UseZeroIndexForDefaultServices);
            else
                                                                            if (zE.K(name, "ContactPerson"))
                return Ly().LB(contactPerson);
            else
                                                                                if (zE.K(name, "AttributeConsumingService"))
                return Ly().LB(attributeConsumingService);
            else
                                                                                    if (zE.K(name, "SigCanonicalizationMethod"))
                return Ly().LB(this.sigCanonicalizationMethod);
            else
                                                                                        if (zE.K(name, "SigAfterIssuer"))
                return Ly().LB(sigAfterIssuer);
            else
                                                                                            if (zE.K(name, "SigBeforeDescriptor"))
                return Ly().LB(sigBeforeDescriptor);
            else
                                                                                                if (zE.K(name, "SigMethod"))
                return Ly().LB(sigMethod);
            else
                                                                                                    if (zE.K(name, "SigDigestMethod"))
                return Ly().LB(sigDigestMethod);
            else
                                                                                                        if (zE.K(name, "WantAssertionsSigned"))
                return Ly().LB(server.WantAssertionsSigned);
            else
                                                                                                            if (zE.K(name, "SignatureAlgorithm"))
                return Ly().LB(server.SignatureAlgorithm);
            else
                                                                                                                if (zE.K(name, "IDPSSO"))
                return Ly().LB(idpSsoService);
            else
                                                                                                                    if (zE.K(name, "IDPSLS"))
                return Ly().LB(idpSlsService);
            else
                                                                                                                        if (zE.K(name, "IDPARS"))
                return Ly().LB(idpArsService);
            else
                                                                                                                            if (zE.K(name, "IDPAQS"))
                return Ly().LB(idpAqsService);
            else
                                                                                                                                if (zE.K(name, "SAMLAction"))
                return Ly().LB(samlAction);
            else
                                                                                                                                    if (zE.K(name, "SAMLResourceProtected"))
                return Ly().LB(samlResourceProtected);
            else
                                                                                                                                        if (zE.K(name, "SAMLResourceSpecial"))
                return Ly().LB(samlResourceSpecial);
            else
                                                                                                                                            if (zE.K(name, "SAMLBuffer"))
            {
                // SAMLBuffer returns the whole shared buffer, from offset 0 to its length, and
                // SAMLString returns the same bytes read as UTF-8.
                zp.GL formatter = Ly();
                byte[] bufferData = samlBuffer;
                int start = 0;
                byte[] lengthSource = samlBuffer;
                int length = (lengthSource != null) ? lengthSource.Length : 0;
                return formatter.LB(zE.H(bufferData, start, length));
            }
            else
                                                                                                                                                if (zE.K(name, "SAMLString"))
                return Ly().LB(SBStrUtils.__Global.UTF8ToStr(samlBuffer));
            else
                                                                                                                                                    if (zE.K(name, "NotifyOnOperations"))
                return Ly().LB(notifyOnOperations);
            else
                                                                                                                                                        return base.km(name);
        }

        protected override void z(string name, string value)
        {
            // Named setters matching km. From its notification handlers, the owner answers the
            // exchanges above through SAMLAction, SAMLResourceProtected, SAMLResourceSpecial,
            // SAMLBuffer and SAMLString. The last two both replace samlBuffer, one from its
            // encoded text and one as UTF-8. Unknown names go to QyD.
            if (zE.K(name, "SendBufferSize"))
                server.SendBufferSize = Ly().M(value);
            else
                if (zE.K(name, "ServerName"))
                server.ServerName = Ly().R(value);
            else
                    if (zE.K(name, "MaxIssueInstantTimeDiff"))
                server.MaxIssueInstantTimeDiff = Ly().M(value);
            else
                        if (zE.K(name, "PortRangeFrom"))
                server.PortRangeFrom = Ly().M(value);
            else
                            if (zE.K(name, "PortRangeTo"))
                server.PortRangeTo = Ly().M(value);
            else
                                if (zE.K(name, "SessionTTL"))
                server.SessionTTL = Ly().M(value);
            else
                                    if (zE.K(name, "SessionTimeout"))
                server.SessionTimeout = Ly().M(value);
            else
                                        if (zE.K(name, "HandshakeTimeout"))
                server.HandshakeTimeout = Ly().M(value);
            else
                                            if (zE.K(name, "TempPath"))
                tempPath = Ly().R(value);
            else
                                                if (zE.K(name, "DualStack"))
                dualStack = Ly().S(value);
            else
                                                    if (zE.K(name, "OrganizationName"))
                organizationName = Ly().R(value);
            else
                                                        if (zE.K(name, "OrganizationDisplayName"))
                organizationDisplayName = Ly().R(value);
            else
                                                            if (zE.K(name, "OrganizationURL"))
                organizationUrl = Ly().R(value);
            else
                                                                if (zE.K(name, "OrganizationLang"))
                organizationLang = Ly().R(value);
            else
                                                                    if (zE.K(name, "UseZeroIndexForDefaultServices"))
                server.UseZeroIndexForDefaultServices = Ly().S(value);
            else
                                                                        if (zE.K(name, "ContactPerson"))
                contactPerson = Ly().R(value);
            else
                                                                            if (zE.K(name, "AttributeConsumingService"))
                attributeConsumingService = Ly().R(value);
            else
                                                                                if (zE.K(name, "SigCanonicalizationMethod"))
                this.sigCanonicalizationMethod = Ly().R(value);
            else
                                                                                    if (zE.K(name, "SigAfterIssuer"))
                sigAfterIssuer = Ly().S(value);
            else
                                                                                        if (zE.K(name, "SigBeforeDescriptor"))
                sigBeforeDescriptor = Ly().S(value);
            else
                                                                                            if (zE.K(name, "SigMethod"))
                sigMethod = Ly().R(value);
            else
                                                                                                if (zE.K(name, "SigDigestMethod"))
                sigDigestMethod = Ly().R(value);
            else
                                                                                                    if (zE.K(name, "WantAssertionsSigned"))
                server.WantAssertionsSigned = Ly().S(value);
            else
                                                                                                        if (zE.K(name, "SignatureAlgorithm"))
                server.SignatureAlgorithm = Ly().R(value);
            else
                                                                                                            if (zE.K(name, "IDPSSO"))
                idpSsoService = Ly().R(value);
            else
                                                                                                                if (zE.K(name, "IDPSLS"))
                idpSlsService = Ly().R(value);
            else
                                                                                                                    if (zE.K(name, "IDPARS"))
                idpArsService = Ly().R(value);
            else
                                                                                                                        if (zE.K(name, "IDPAQS"))
                idpAqsService = Ly().R(value);
            else
                                                                                                                            if (zE.K(name, "SAMLAction"))
                samlAction = Ly().R(value);
            else
                                                                                                                                if (zE.K(name, "SAMLResourceProtected"))
                samlResourceProtected = Ly().S(value);
            else
                                                                                                                                    if (zE.K(name, "SAMLResourceSpecial"))
                samlResourceSpecial = Ly().S(value);
            else
                                                                                                                                        if (zE.K(name, "SAMLBuffer"))
                samlBuffer = zE.Gd(Ly().R(value));
            else
                                                                                                                                            if (zE.K(name, "SAMLString"))
                samlBuffer = SBStrUtils.__Global.StrToUTF8(Ly().R(value));
            else
                                                                                                                                                if (zE.K(name, "NotifyOnOperations"))
                notifyOnOperations = Ly().S(value);
            else
                                                                                                                                                    base.z(name, value);
        }

        public QJn(object ownerObject, object context) : base(ownerObject, context)
        {
            // A QJQ owner is optional. With any other object the instance still works but raises
            // no owner events.
            if (ownerObject is QJQ)
                owner = (QJQ)ownerObject;
            // The SAML core is initialized before any SAML object below is created.
            SBXMLSAMLCore.__Global.Initialize();
            offlineMode = false;
            tempPath = "";
            dualStack = false;
            errorSeverity = 1;
            sessionManager = new SBXMLSAMLCommon.TElMemorySessionManager();
            oneTimeUseCache = new SBSAMLServiceProvider.TElSAMLMemoryOneTimeUseCache();
            diskAdapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
            clientBuffers = new Qyz();
            // Each public certificate reference starts out pointing at its owned holder, so a
            // fresh instance has empty but usable lists and certificates.
            tlsCertificatesOwned = new QnT();
            tlsCertificates = tlsCertificatesOwned;
            tlsCertStorage = new SBCustomCertStorage.TElMemoryCertStorage();
            signingCertListOwned = new QnT();
            signingCertList = signingCertListOwned;
            signingCertStorage = new SBCustomCertStorage.TElMemoryCertStorage();
            // The server is given the memory session manager and the one-time-use cache created
            // just above.
            server = new SBSAMLServiceProvider.TElSimpleSAMLSPServer();
            server.SessionManager = sessionManager;
            server.AssertionsOneTimeUseCache = oneTimeUseCache;
            signingCertOwned = new Qnc();
            signingCert = signingCertOwned;
            metaSigningCertOwned = new Qnc();
            metaSigningCert = metaSigningCertOwned;
            encryptionCertOwned = new Qnc();
            encryptionCert = encryptionCertOwned;
            // Every server event is routed to a handler of this class, and the handlers reach the
            // owner only through the owner field.
            server.OnAccept += new SBTCPServer.TSBTCPServerAcceptEvent(this.HandleAccept);
            server.OnConnect += new SBTCPServer.TSBTCPServerConnectEvent(HandleConnect);
            server.OnDisconnect += new SBTCPServer.TSBTCPServerDisconnectEvent(HandleDisconnect);
            server.OnResourceRequested += new SBXMLSAMLCommon.TSBSAMLResourceRequestedEvent(HandleResourceRequested);
            server.OnResourceOpen += new SBXMLSAMLCommon.TSBSAMLResourceOpenEvent(this.HandleResourceOpen);
            server.OnResourceRead += new SBXMLSAMLCommon.TSBSAMLResourceReadEvent(this.HandleResourceRead);
            server.OnResourceClose += new SBXMLSAMLCommon.TSBSAMLResourceCloseEvent(this.HandleResourceClose);
            server.OnSSLError += new SBUtils.TSBErrorEvent(HandleSslError);
            server.OnSessionCreate += new SBXMLSAMLCommon.TSBSAMLSessionEvent(HandleSessionEvent);
            server.OnSessionDestroy += new SBXMLSAMLCommon.TSBSAMLSessionEvent(HandleSessionEvent);
            server.OnMetadataPrepared += new SBXMLSAMLCommon.TSBSAMLMetadataPreparedEvent(HandleMetadataPrepared);
            server.OnChangeSessionStage += new SBSAMLServiceProvider.TSBSAMLChangeSPSessionStageEvent(HandleChangeSessionStage);
            server.OnResponderError += new SBXMLSAMLCommon.TSBSAMLResponderErrorEvent(HandleResponderError);
            server.OnLogout += new SBXMLSAMLCommon.TSBSAMLLogoutEvent(HandleLogout);
            server.OnRequestPrepared += new SBXMLSAMLCommon.TSBSAMLRequestPreparedEvent(HandleRequestPrepared);
            server.OnRequestReceived += new SBXMLSAMLCommon.TSBSAMLRequestReceivedEvent(HandleRequestReceived);
            server.OnResponseReceived += new SBXMLSAMLCommon.TSBSAMLResponseReceivedEvent(HandleResponseReceived);
            server.OnResponsePrepared += new SBXMLSAMLCommon.TSBSAMLResponsePreparedEvent(this.HandleResponsePrepared);
            server.OnBindingXMLPrepared += new SBXMLSAMLBind.TSBSAMLBindingXMLPreparedEvent(this.HandleBindingXmlPrepared);
            server.OnBindingXMLReceived += new SBXMLSAMLBind.TSBSAMLBindingXMLReceivedEvent(HandleBindingXmlReceived);
            server.OnBeforeBindingUse += new SBXMLSAMLCommon.TSBSAMLBeforeBindingUseEvent(HandleBeforeBindingUse);
            server.OnResponseStatusCode += new SBXMLSAMLCommon.TSBSAMLResponseStatusCodeEvent(HandleResponseStatusCode);
            server.OnListeningStarted += new SBTCPServer.TSBTCPServerListeningStartedEvent(HandleListeningStarted);
            server.OnListeningStopped += new SBTCPServer.TSBTCPServerListeningStoppedEvent(HandleListeningStopped);
            server.OnException += new SBTCPServer.TSBTCPServerInternalExceptionEvent(HandleServerException);
            socketSettings = new Db();
            tlsSettings = new Dx();
            additionalSettings = new QOQ();
            this.sigCanonicalizationMethod = "";
            sigAfterIssuer = true;
            sigBeforeDescriptor = false;
            sigMethod = "";
            sigDigestMethod = "";
            notificationLock = new SBSharedResource.TElSharedResource();
            notifyOnOperations = false;
            idpSsoService = "";
            idpSlsService = "";
            idpArsService = "";
            idpAqsService = "";
            samlAction = "";
            samlResourceProtected = false;
            samlResourceSpecial = false;
            samlBuffer = zE.d();
            // Default separator for the protected-resources text used by J and U.
            edj = "\r\n";
            QOy.f().Q();
        }

        public override void Lu()
        {
            // Each helper created in the constructor is passed to zE.J by reference and the result
            // is stored back into its field, the server first; base.Lu runs last.
            object obj = server;
            zE.J(ref obj);
            server = (SBSAMLServiceProvider.TElSimpleSAMLSPServer)obj;
            obj = sessionManager;
            zE.J(ref obj);
            sessionManager = (SBXMLSAMLCommon.TElCustomSessionManager)obj;
            obj = oneTimeUseCache;
            zE.J(ref obj);
            oneTimeUseCache = (SBSAMLServiceProvider.TElSAMLCustomOneTimeUseCache)obj;
            obj = tlsCertStorage;
            zE.J(ref obj);
            tlsCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)obj;
            obj = tlsCertificatesOwned;
            zE.J(ref obj);
            tlsCertificatesOwned = (QnT)obj;
            obj = signingCertStorage;
            zE.J(ref obj);
            signingCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)obj;
            obj = signingCertListOwned;
            zE.J(ref obj);
            signingCertListOwned = (QnT)obj;
            obj = signingCertOwned;
            zE.J(ref obj);
            signingCertOwned = (Qnc)obj;
            obj = encryptionCertOwned;
            zE.J(ref obj);
            encryptionCertOwned = (Qnc)obj;
            obj = metaSigningCertOwned;
            zE.J(ref obj);
            metaSigningCertOwned = (Qnc)obj;
            obj = diskAdapter;
            zE.J(ref obj);
            diskAdapter = (SBDiskFSAdapter.TElDiskFileSystemAdapter)obj;
            obj = clientBuffers;
            zE.J(ref obj);
            clientBuffers = (Qyz)obj;
            obj = socketSettings;
            zE.J(ref obj);
            socketSettings = (Db)obj;
            obj = tlsSettings;
            zE.J(ref obj);
            tlsSettings = (Dx)obj;
            obj = additionalSettings;
            zE.J(ref obj);
            additionalSettings = (QOQ)obj;
            obj = notificationLock;
            zE.J(ref obj);
            notificationLock = (SBSharedResource.TElSharedResource)obj;
            base.Lu();
        }

        public void QE(string fileName)
        {
            // ApplyCertificates runs first so the saved metadata reflects the current certificate
            // holders. Any failure is passed to Qys.H with a message.
            QJn self = this;
            try
            {
                self.ApplyCertificates();
                server.SaveMetadata(fileName);
            }
            catch (System.Exception ex)
            {
                Qys.H(ex, "Failed to save the SAMP SP metadata to a file");
            }
        }

        public void Qb(string fileName)
        {
            // Loads the IdP metadata from a file into the server. A failure is passed to Qys.H.
            try
            {
                server.LoadIDPMetadata(fileName);
            }
            catch (System.Exception ex)
            {
                Qys.H(ex, "Failed to load the SAMP IdP metadata from a file");
            }
        }

        public void QL(System.IO.Stream stream)
        {
            // Stream form of QE, with the same certificate step and error handling.
            QJn self = this;
            try
            {
                try
                {
                    self.ApplyCertificates();
                    server.SaveMetadata(stream);
                }
                catch (System.Exception ex)
                {
                    Qys.H(ex, "Failed to save the SAMP SP metadata to a file");
                }
            }
            finally
            {
            }
        }

        public void Qi(System.IO.Stream stream)
        {
            // Stream form of Qb, with the same error handling.
            try
            {
                try
                {
                    server.LoadIDPMetadata(stream);
                }
                catch (System.Exception ex)
                {
                    Qys.H(ex, "Failed to load the SAMP IdP metadata from a file");
                }
            }
            finally
            {
            }
        }

        public string Qx(string name)
        {
            // Reads one of five organization or contact strings by name. Any other name gives an
            // empty string, and the matching setter b ignores unknown names.
            if (SBStrUtils.__Global.StringEquals(name, "ContactPerson", true))
                return contactPerson;
            else
                if (SBStrUtils.__Global.StringEquals(name, "OrganizationName", true))
                return organizationName;
            else
                    if (SBStrUtils.__Global.StringEquals(name, "OrganizationDisplayName", true))
                return organizationDisplayName;
            else
                        if (SBStrUtils.__Global.StringEquals(name, "OrganizationURL", true))
                return organizationUrl;
            else
                            if (SBStrUtils.__Global.StringEquals(name, "OrganizationLang", true))
                return organizationLang;
            else
                return "";
        }

        public void b(string name, string value)
        {
            if (SBStrUtils.__Global.StringEquals(name, "ContactPerson", true))
                contactPerson = value;
            else
                if (SBStrUtils.__Global.StringEquals(name, "OrganizationName", true))
                organizationName = value;
            else
                    if (SBStrUtils.__Global.StringEquals(name, "OrganizationDisplayName", true))
                organizationDisplayName = value;
            else
                        if (SBStrUtils.__Global.StringEquals(name, "OrganizationURL", true))
                organizationUrl = value;
            else
                            if (SBStrUtils.__Global.StringEquals(name, "OrganizationLang", true))
                organizationLang = value;
        }

        public byte[] QD(byte[] request)
        {
            // Passes a raw request to the server's generic processing, then returns its response
            // through zE.GT. This works whether or not the server is listening.
            byte[] response = null;
            server.ProcessGenericRequest(request, ref response);
            return zE.GT(response);
        }

        /// <summary>
        /// The owner fills the matching buffer while handling FireResourceRead, and
        /// HandleResourceRead copies at most the requested count from it.
        /// </summary>
        [zf("GetClientBuffer")]
        public byte[] Qz(long connectionId)
        {
            byte[] data = clientBuffers.l(connectionId, "");
            return data;
        }

        [zf("SetClientBuffer")]
        public void U(long connectionId, byte[] data)
        {
            clientBuffers.G(connectionId, "", data);
        }

        public void QD()
        {
            QJn self = this;
            // The checks come before any change. An empty base path and an already active server
            // are each reported through zE.R, each with its own code.
            string basePath = diskAdapter.BasePath;
            int basePathLength = (basePath != null) ? basePath.Length : 0;
            if (basePathLength == 0)
                zE.R(30408707, "Base directory property is not set");
            if (server.Active)
                zE.R(1048579, "The server is already in active state");
            // The reset runs between Lock and Unlock, and the finally makes sure Unlock runs even
            // if the reset throws.
            sessionManager.Lock();
            try
            {
                sessionManager.ResetCachedMetadata();
            }
            finally
            {
                sessionManager.Unlock();
            }
            tlsSettings.V(server);
            server.UseIPv6 = socketSettings.GQ();
            server.SocketSettings.DualStack = dualStack;
            // Certificates are moved into the memory storages only when K() on the owned list is
            // positive. Otherwise the server's storages are not assigned here.
            if ((tlsCertificatesOwned != null) && (tlsCertificatesOwned.K() > 0))
            {
                QOf.R(tlsCertificatesOwned, tlsCertStorage, true);
                server.CertStorage = tlsCertStorage;
            }
            if ((signingCertListOwned != null) && (signingCertListOwned.K() > 0))
            {
                QOf.R(signingCertListOwned, signingCertStorage, true);
                server.SigningCertStorage = signingCertStorage;
            }
            // Certificates and IdP endpoints are pushed into the server after the TLS and socket
            // settings and before the disk adapter hook.
            self.ApplyCertificates();
            self.AddIdpServices();
            self.l(0, "SAMLSPServer.BeforeDiskAdapterUse.DiskAdapter", diskAdapter);
            // With no protected resources configured, every file found under the base directory
            // becomes one. Example: an entry docs\index.html is stored as /docs/index.html. A
            // failed listing goes to zE.R with the adapter's own code.
            if (server.ProtectedResources.Count == 0)
            {
                SBCustomFSAdapter.TElVFSEntryInformationList entries;
                int result = diskAdapter.EnumDirectoryEntries("/", "*.*", true, out entries);
                if (result != 0)
                    zE.R(result, "Failed to list the base directory");
                int last = entries.Count - 1;
                for (int i = 0; i <= last; i++)
                {
                    SBCustomFSAdapter.TElVFSEntryInformation entry = entries[i];
                    if (entry.FileType == SBCustomFSAdapter.TSBVFSEntryType.etFile)
                    {
                        string path = SBStrUtils.__Global.StringReplace(entry.FullName, "\\", "/");
                        if (!SBStrUtils.__Global.StringStartsWith(path, "/"))
                            path = "/" + path;
                        server.ProtectedResources.Add(path);
                    }
                }
            }
            // Example: tlsClientAuth 1 enables client authentication with a requested certificate,
            // and 2, like any other non-zero value, requires one.
            if (tlsClientAuth == 0)
                server.ClientAuthentication = false;
            else
            {
                server.ClientAuthentication = true;
                if (tlsClientAuth == 1)
                    server.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequestCert;
                else
                    server.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequireCert;
            }
            self.l(0, "SAMLSPServer.BeforeStartServer.SAMLSPServer", server);
            // In offline mode everything above is configured but the server is not made active. An
            // activation failure is passed to Qys.H.
            if (!offlineMode)
            {
                try
                {
                    server.Active = true;
                }
                catch (System.Exception ex)
                {
                    Qys.H(ex, "Failed to start the server");
                }
            }
        }

        public void Qz()
        {
            // Deactivates only when active. The finally empties both certificate storages even if
            // stopping fails, and QD refills them on the next start when the owned lists have
            // entries.
            try
            {
                if (server.Active)
                {
                    try
                    {
                        server.Active = false;
                    }
                    catch (System.Exception ex)
                    {
                        Qys.H(ex, "Failed to stop the server");
                    }
                }
            }
            finally
            {
                tlsCertStorage.Clear();
                signingCertStorage.Clear();
            }
        }

        public override zp.GL Ly()
        {
            // Returns the shared rE instance that km and z use to convert property values.
            return QJn.rE.Instance;
        }

        private string SplitBindingAndLocation(string value, ref int binding)
        {
            // Splits binding|location at the first '|'. binding starts at 8 and location at the
            // whole value, and both change only when Qar.Iw accepts the part before '|'. Example:
            // X|/sso gives Qar.Iw("X") and /sso when X is accepted, or binding 8 with location
            // X|/sso when Qar.Iw throws.
            binding = 8;
            string location = value;
            int separatorPos = SBStrUtils.__Global.StringIndexOf(value, '|');
            if (separatorPos >= 0)
            {
                string bindingName = SBStrUtils.__Global.StringSubstring(value, 0, separatorPos - 0);
                string rest = SBStrUtils.__Global.StringSubstring(value, separatorPos + 1);
                try
                {
                    binding = Qar.Iw(bindingName);
                    location = rest;
                }
                catch (System.Exception)
                {
                }
            }
            return location;
        }

        /// <summary>
        /// Factory for QJn: Lr reports the type, kF builds an instance from owner and context, and
        /// Lz and IF pass through to the base.
        /// </summary>
        public class rE : QyD.Gi
        {
            /// <summary>
            /// Single shared instance, returned by Ly.
            /// </summary>
            internal static readonly QJn.rE Instance = new QJn.rE();

            public rE() : base()
            {
            }

            public override System.Type Lr()
            {
                return typeof(QJn);
            }

            public override object kF(object ownerObject, object context)
            {
                return new QJn(ownerObject, context);
            }

            public override void Lz()
            {
                base.Lz();
            }

            public override void IF()
            {
                base.IF();
            }
        }
    }
}
