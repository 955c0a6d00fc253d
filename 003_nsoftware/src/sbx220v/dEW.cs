/*
 * Runs a SAML service provider web server on top of TElSimpleSAMLSPServer and passes its events on
 * to the owning component. The constructor builds the server together with an in-memory session
 * manager, a one-time-use cache, a disk file adapter and certificate holders, then subscribes the
 * Handle* methods to the server's events. Getter/setter pairs and the named settings in Cw and z
 * fill fields that rF pushes into the server before activating it; rN deactivates it and empties
 * the certificate storages. When notifyOnOperations is set, several handlers use FireNotification
 * instead of their dedicated Fire* events, and the host answers by writing samlAction,
 * resourceProtected, resourceSpecial or samlBuffer through z while notificationLock is held.
 */
using System;
using SBUtils;
using SBCustomCertStorage;
using SBStrUtils;
using SBXMLSec;
using SBBufferUtils;
using SBSocket;
using SBStreams;
using SBSAMLServiceProvider;
using SBXMLSAMLMetadata;
using SBXMLSAMLCommon;
using SBXMLSAMLBind;
using SBXMLSAMLCore;
using SBXMLSAMLProtocol;
using SBHTTPSServer;
using SBDiskFSAdapter;
using SBCustomFSAdapter;
using SBTCPServer;
using SBSharedResource;
using SBBaseClasses;
using SBSSLServer;

namespace sbx220v
{
    /// <summary>
    /// Handlers check component before raising host events; the constructor sets it only when the
    /// owner is a dEu. With any other owner the server still runs and serves files from disk, but
    /// raises no events. Some settings live in this class's fields and others directly on server,
    /// so a getter may read either place, and only the fields need rF to take effect.
    /// </summary>
    public class dEW : dyM
    {
        /// <summary>
        /// Factory for dEW: sn reports typeof(dEW), Cq builds a new instance from an owner and a
        /// context, and the single instance Y is what si() returns to Cw and z, which use it to
        /// convert setting values to and from strings.
        /// </summary>
        public class Fu : dyM.LZ
        {
            /// <summary>
            /// Created once by the static constructor and shared by every dEW through si().
            /// </summary>
            internal static readonly dEW.Fu Y;

            public Fu()
            {
            }

            public override Type sn()
            {
                return typeof(dEW);
            }
            static Fu()
            {
                dEW.Fu.Y = new dEW.Fu();
            }

            /// <summary>
            /// The owner given here becomes component only when it is a dEu; see the constructor.
            /// </summary>
            public override object Cq(object owner, object context)
            {
                return new dEW(owner, context);
            }

            public override void sz()
            {
                base.sz();
            }

            public override void rq()
            {
                base.rq();
            }

        }

        /// <summary>
        /// Null unless the owner passed to the constructor is a dEu; every Fire* call below is
        /// reached only after a null check on this field or on a handle that is created only when
        /// it is set.
        /// </summary>
        protected dEu component;
        protected TElDiskFileSystemAdapter fileSystemAdapter;
        protected dyo clientBuffers;
        /// <summary>
        /// When true, rF does all of its setup but never sets server.Active, so no listener is
        /// started.
        /// </summary>
        protected bool offlineMode;
        protected TElSimpleSAMLSPServer server;
        protected TElCustomSessionManager sessionManager;
        protected TElSAMLCustomOneTimeUseCache oneTimeUseCache;
        /// <summary>
        /// serverCerts is either this same owned list or null; ra copies into the owned list, and
        /// rF reads the list, not serverCerts.
        /// </summary>
        protected dVF serverCertList;
        protected dVF serverCerts;
        protected TElMemoryCertStorage serverCertStorage;
        protected dVF signingCertList;
        protected dVF signingCerts;
        protected TElMemoryCertStorage signingCertStorage;
        /// <summary>
        /// Each certificate slot has an owned object (signingCert, encryptionCert, metaSigningCert)
        /// that is never replaced, and a Ref that points at it or is null. The getters return the
        /// Ref, while ApplyCertificates reads the owned object's J.
        /// </summary>
        protected dVk signingCert;
        protected dVk signingCertRef;
        protected dVk encryptionCert;
        protected dVk encryptionCertRef;
        protected dVk metaSigningCert;
        protected dVk metaSigningCertRef;
        /// <summary>
        /// Written by HandleSSLError before FireError runs, so the host can read them through gC
        /// and ga while handling the error: origin 1 for remote and 0 for local, severity 2 for
        /// fatal and 1 otherwise.
        /// </summary>
        protected int sslErrorOrigin;
        protected int sslErrorSeverity;
        protected string tempPath;
        protected RX socketOptions;
        protected RQ tlsOptions;
        protected dVu extraOptions;
        protected bool dualStack;
        /// <summary>
        /// Organization, contact and attribute-service texts read only by HandleMetadataPrepared,
        /// so a change shows up the next time metadata is prepared.
        /// </summary>
        protected string organizationName;
        protected string organizationDisplayName;
        protected string organizationUrl;
        protected string organizationLang;
        protected string contactPerson;
        protected string attributeConsumingService;
        /// <summary>
        /// Applied to the metadata signature handler in HandleMetadataPrepared; an empty string
        /// leaves the handler's own value in place.
        /// </summary>
        protected string sigCanonicalizationMethod;
        protected bool sigAfterIssuer;
        protected bool sigBeforeDescriptor;
        protected string sigMethod;
        protected string sigDigestMethod;
        /// <summary>
        /// IdP endpoint texts in the form binding|location, read only by AddIdpServices during rF,
        /// so changing them while the server runs has no effect until the next start.
        /// </summary>
        protected string idpSsoService;
        protected string idpSlsService;
        protected string idpArsService;
        protected string idpAqsService;
        /// <summary>
        /// Reply slot for notifications: set to "auto" before SAMLResourceOpen, SAMLRequestReceived
        /// and SAMLResponseReceived, and compared case-insensitively with "reject", "override" or
        /// "accept" afterwards.
        /// </summary>
        protected string samlAction;
        protected bool resourceProtected;
        protected bool resourceSpecial;
        /// <summary>
        /// Reply slot for SAMLResourceRead: assigned ZS.A() before the notification and filled by
        /// the host through the SAMLBuffer or SAMLString settings in z while it runs.
        /// </summary>
        protected byte[] samlBuffer;
        /// <summary>
        /// Held for writing from before a notification is raised until its reply fields are read
        /// back, so concurrent session threads cannot mix their samlAction, resource flags or
        /// samlBuffer.
        /// </summary>
        protected SBSharedResource.TElSharedResource notificationLock;
        /// <summary>
        /// Selects notification mode: when true, the resource, request and response handlers go
        /// through FireNotification and the shared reply fields instead of the connection-based
        /// Fire* events.
        /// </summary>
        protected bool notifyOnOperations;
        /// <summary>
        /// Read by rF: 0 turns client authentication off, 1 asks for a client certificate, and any
        /// other value requires one.
        /// </summary>
        protected int clientAuthMode;

        /// <summary>
        /// The server's accept flag is passed to FireAccept through a bool array and read back from
        /// it afterwards, so whatever the host leaves there replaces the server's choice.
        /// </summary>
        protected void HandleAccept(Object sender, TElSocket socket, ref bool accept)
        {
            if (this.component != null)
            {
                bool[] acceptRef = ZS.rq(accept);
                this.component.FireAccept(socket.RemoteIPAddress, socket.Port, acceptRef);
                accept = ZS.rC(acceptRef);
            }
        }

        protected void HandleConnect(Object sender, long connectionId, TElSocket socket)
        {
            if (this.component != null)
            {
                this.component.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
            }
        }

        /// <summary>
        /// The connection id comes from the session thread that raised the event; any other sender
        /// is reported with -1.
        /// </summary>
        protected void HandleDisconnect(Object sender)
        {
            if (this.component != null)
            {
                long connectionId;
                if (sender is TElSimpleSAMLSPServerSessionThread)
                    connectionId = (sender as TElSimpleSAMLSPServerSessionThread).ConnectionId;
                else
                    connectionId = -1;
                this.component.FireDisconnect(connectionId);
            }
        }

        /// <summary>
        /// Two modes. In notification mode the flags are copied into resourceProtected and
        /// resourceSpecial, the host may change them through z during SAMLResourceRequested, and
        /// they are copied back; responseCode is left untouched. Otherwise the host gets the
        /// connection id and all three values through arrays and can change each of them.
        /// </summary>
        protected void HandleResourceRequested(Object sender, string url, ref bool isProtected, ref bool isSpecial, ref int responseCode)
        {
            if (this.component != null)
            {
                if (notifyOnOperations)
                {
                    // The lock spans the copy-in, the notification and the copy-back, so another
                    // thread cannot overwrite the shared flags in between.
                    notificationLock.WaitToWrite();
                    try
                    {
                        resourceProtected = isProtected;
                        resourceSpecial = isSpecial;
                        this.component.FireNotification("SAMLResourceRequested", url);
                        isProtected = resourceProtected;
                        isSpecial = resourceSpecial;
                    }
                    finally
                    {
                        notificationLock.Done();
                    }
                }
                else
                {
                    long connectionId;
                    if (sender is TElSimpleSAMLServerSessionThread)
                        connectionId = (sender as TElSimpleSAMLServerSessionThread).ConnectionId;
                    else
                        connectionId = -1;
                    bool[] protectedRef = ZS.rq(isProtected);
                    bool[] specialRef = ZS.rq(isSpecial);
                    int[] responseCodeRef = ZS.sp(responseCode);
                    this.component.FireResourceRequest(connectionId, url, protectedRef, specialRef, responseCodeRef);
                    isProtected = ZS.rC(protectedRef);
                    isSpecial = ZS.rC(specialRef);
                    responseCode = ZS.sl(responseCodeRef);
                }
            }
        }

        /// <summary>
        /// Chooses the handle that the read and close handlers later branch on: null rejects the
        /// resource, a dEB marks content the host supplies through notifications, a bare Object
        /// marks a custom response, and anything else is a file handle from the disk adapter.
        /// action starts as "auto", so without a host answer the file is opened from disk.
        /// </summary>
        protected void HandleResourceOpen(Object sender, string url, ref Object handle)
        {
            Object fileHandle = null;
            string action = "auto";
            if (this.component != null)
            {
                // In notification mode the host answers SAMLResourceOpen by setting SAMLAction;
                // for example "Override" in any case gives a dEB, "reject" gives null, and "auto"
                // or any other text falls through to the file open below.
                if (notifyOnOperations)
                {
                    notificationLock.WaitToWrite();
                    try
                    {
                        this.samlAction = action;
                        this.component.FireNotification("SAMLResourceOpen", url);
                        action = this.samlAction;
                    }
                    finally
                    {
                        notificationLock.Done();
                    }
                }
                else
                    if (sender is TElSimpleSAMLSPServerSessionThread)
                    {
                        long connectionId = (sender as TElSimpleSAMLSPServerSessionThread).ConnectionId;
                        // Custom-response sessions ask the host directly: a result of 1 (the value
                        // it starts with) gives a placeholder object, anything else gives null.
                        // The early return skips the disk open.
                        if ((sender as TElSimpleSAMLSPServerSessionThread).CustomResponse)
                        {
                            int[] resultRef = ZS.sp(1);
                            this.component.FireResourceOpen(connectionId, url, resultRef);
                            if (ZS.sl(resultRef) == 1)
                                handle = new Object();
                            else
                                handle = null;
                            return;
                        }
                    }
            }
            if (SBStrUtils.__Global.StringEqualsIgnoreCase(action, "reject"))
            {
                handle = null;
            }
            else
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(action, "override"))
                {
                    // b keeps the URL for the later SAMLResourceRead and SAMLResourceClose
                    // notifications; fla false means the host has not yet signalled the end of the
                    // content.
                    dEB overrideHandle = new dEB();
                    overrideHandle.b = url;
                    overrideHandle.fla = false;
                    handle = overrideHandle;
                }
                else
                {
                    // Any non-zero result from FileOpen becomes a null handle.
                    int result = fileSystemAdapter.FileOpen(url, 1, TSBFileShareMode.ssmDenyWrite, ref fileHandle);
                    if (result != 0)
                        handle = null;
                    else
                        handle = fileHandle;
                }
        }

        /// <summary>
        /// Fills buffer with at most count bytes and sets count to the number written, 0 meaning no
        /// more data. The custom-response, notification-override and disk paths match the handle
        /// kinds chosen in HandleResourceOpen, and each path checks the same conditions that chose
        /// that kind.
        /// </summary>
        protected void HandleResourceRead(Object sender, Object handle, ref byte[] buffer, ref int count)
        {
            int error = 0;
            if (!notifyOnOperations && this.component != null && sender is TElSimpleSAMLSPServerSessionThread)
            {
                long connectionId = (sender as TElSimpleSAMLSPServerSessionThread).ConnectionId;
                if ((sender as TElSimpleSAMLSPServerSessionThread).CustomResponse)
                {
                    try
                    {
                        int[] resultRef = ZS.sp(1);
                        // The host is asked for data; with a result of 1 the bytes come from the
                        // client buffer it stored for this connection through SetClientBuffer,
                        // otherwise nothing is returned.
                        this.component.FireResourceRead(connectionId, count, resultRef);
                        if (ZS.sl(resultRef) == 1)
                        {
                            byte[] data = this.clientBuffers.W(connectionId, "");
                            // Data longer than the count it was given is cut at that count; the
                            // rest is dropped with the buffer.
                            count = (int)SBUtils.__Global.Min(data == null ? 0 : data.Length, count);
                            SBBufferUtils.__Global.SBMove(data, 0, buffer, 0, count);
                        }
                        else
                            count = 0;
                    }
                    finally
                    {
                        this.clientBuffers.I(connectionId, "");
                    }
                    return;
                }
            }
            // X holds bytes from an earlier host answer that did not fit into count. They are
            // served first, and the host is asked again only when X is empty and fla is still
            // false.
            if (notifyOnOperations && handle is dEB)
            {
                dEB overrideHandle = handle as dEB;
                int pending = overrideHandle.X == null ? 0 : overrideHandle.X.Length;
                if (pending > 0)
                {
                    // Example: with 5904 bytes left in X and count 4096, chunk is 4096, ZS.k gets
                    // X, buffer and 4096, and ZS.H gets offset 4096 and length 1808 to build the
                    // new X.
                    int chunk = (int) SBUtils.__Global.Min((long) overrideHandle.X.Length, (long) count);
                    count = chunk;
                    ZS.k(overrideHandle.X, 0, buffer, 0, chunk);
                    int total;
                    if (overrideHandle.X == null)
                        total = 0;
                    else
                        total = overrideHandle.X.Length;
                    overrideHandle.X = ZS.H(overrideHandle.X, chunk, total - chunk);
                }
                else
                    if (overrideHandle.fla)
                    {
                        // Once the host has answered with nothing, fla stays true and every later
                        // read returns 0 without raising the notification again.
                        count = 0;
                    }
                    else
                    {
                        notificationLock.WaitToWrite();
                        try
                        {
                            samlBuffer = ZS.A();
                            this.component.FireNotification("SAMLResourceRead", overrideHandle.b);
                            int received;
                            if (samlBuffer == null)
                                received = 0;
                            else
                                received = samlBuffer.Length;
                            // An empty answer from the host ends the content: fla is set and count
                            // becomes 0.
                            if (received == 0)
                            {
                                overrideHandle.fla = true;
                                count = 0;
                            }
                            else
                            {
                                // Example: a 10000-byte answer with count 4096 copies 4096 bytes
                                // and passes offset 4096 and length 5904 to ZS.H for X, so the
                                // next two reads take 4096 and 1808 bytes from X before the host
                                // is notified again.
                                int chunk = (int) SBUtils.__Global.Min((long) received, (long) count);
                                count = chunk;
                                ZS.k(samlBuffer, 0, buffer, 0, chunk);
                                overrideHandle.X = ZS.H(samlBuffer, chunk, received - chunk);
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
                Object fileHandle = handle;
                // FileRead gives the byte count; any error reported through error forces count to
                // 0 so the server does not use a partly read buffer.
                count = fileSystemAdapter.FileRead(fileHandle, buffer, 0, count, ref error);
                if (error != 0)
                    count = 0;
            }
        }

        /// <summary>
        /// Ends a resource in the same three ways as the read handler: a custom response tells the
        /// host through FireResourceClose and returns, an override handle raises SAMLResourceClose
        /// with its URL and then goes to ZS.sh, and any other handle goes to the disk adapter's
        /// FileClose.
        /// </summary>
        protected void HandleResourceClose(Object sender, Object handle)
        {
            if (!notifyOnOperations && this.component != null && sender is TElSimpleSAMLSPServerSessionThread)
            {
                long connectionId = (sender as TElSimpleSAMLSPServerSessionThread).ConnectionId;
                if ((sender as TElSimpleSAMLSPServerSessionThread).CustomResponse)
                {
                    this.component.FireResourceClose(connectionId);
                    return;
                }
            }
            if (notifyOnOperations && handle is dEB)
            {
                dEB overrideHandle = handle as dEB;
                if (this.component != null)
                {
                    notificationLock.WaitToWrite();
                    try
                    {
                        this.component.FireNotification("SAMLResourceClose", overrideHandle.b);
                    }
                    finally
                    {
                        notificationLock.Done();
                    }
                }
                Object freed = overrideHandle;
                ZS.sh(ref freed);
            }
            else
                fileSystemAdapter.FileClose(handle);
        }

        /// <summary>
        /// The origin and severity fields are set before FireError so the host can query them
        /// through gC and ga from inside the error event; the message passed is empty.
        /// </summary>
        protected void HandleSSLError(Object sender, int errorCode, bool fatal, bool remote)
        {
            if (fatal)
                sslErrorSeverity = 2;
            else
                sslErrorSeverity = 1;
            if (remote)
                sslErrorOrigin = 1;
            else
                sslErrorOrigin = 0;
            if (this.component != null)
                this.component.FireError(errorCode, "");
        }

        /// <summary>
        /// Subscribed to both OnSessionCreate and OnSessionDestroy, so the session stage tells the
        /// two apart: spsNew raises FireSessionEstablished, spsFinished raises FireSessionClosed,
        /// and any other stage raises nothing.
        /// </summary>
        protected void HandleSessionChange(Object sender, TElSAMLSession session)
        {
            if (this.component == null)
                return;
            TElSAMLSPSession spSession = session as TElSAMLSPSession;
            TElSimpleSAMLServerSessionThread thread = sender as TElSimpleSAMLServerSessionThread;
            if (spSession.Stage == TSBSAMLSPStage.spsNew)
                this.component.FireSessionEstablished(thread.ConnectionId, spSession.Session);
            else
                if (spSession.Stage == TSBSAMLSPStage.spsFinished)
                    this.component.FireSessionClosed(thread.ConnectionId);
        }

        /// <summary>
        /// Adds organization, attribute-consuming-service and contact-person elements and signature
        /// settings to the prepared metadata, then lets the host replace the whole XML. Nothing is
        /// done unless the root is an entity descriptor. result is set only when component exists:
        /// false after the host's text is loaded back, true when the host returns nothing or
        /// loading throws.
        /// </summary>
        protected void HandleMetadataPrepared(Object sender, TElSAMLMetadata metadata, ref bool result)
        {
            if (!(metadata.RootElement is TElSAMLEntityDescriptorElement))
                return;
            TElSAMLEntityDescriptorElement descriptor = metadata.RootElement as TElSAMLEntityDescriptorElement;
            int nameLength;
            if (organizationName == null)
                nameLength = 0;
            else
                nameLength = organizationName.Length;
            // The Organization element is created only when organizationName is non-empty, and the
            // display name and URL are added only inside it, so a URL without a name is dropped.
            // All three elements share organizationLang.
            if (nameLength > 0)
            {
                descriptor.Organization = new TElSAMLOrganizationElement();
                TElSAMLOrganizationNameElement nameElement = new TElSAMLOrganizationNameElement();
                nameElement.Value = organizationName;
                nameElement.Lang = organizationLang;
                descriptor.Organization.OrganizationNames.Add(nameElement);
                int displayNameLength;
                if (organizationDisplayName == null)
                    displayNameLength = 0;
                else
                    displayNameLength = organizationDisplayName.Length;
                if (displayNameLength > 0)
                {
                    TElSAMLOrganizationDisplayNameElement displayNameElement = new TElSAMLOrganizationDisplayNameElement();
                    displayNameElement.Value = organizationDisplayName;
                    displayNameElement.Lang = organizationLang;
                    descriptor.Organization.OrganizationDisplayNames.Add(displayNameElement);
                }
                int urlLength;
                if (organizationUrl == null)
                    urlLength = 0;
                else
                    urlLength = organizationUrl.Length;
                if (urlLength > 0)
                {
                    TElSAMLOrganizationURLElement urlElement = new TElSAMLOrganizationURLElement();
                    urlElement.Value = organizationUrl;
                    urlElement.Lang = organizationLang;
                    descriptor.Organization.OrganizationURLs.Add(urlElement);
                }
            }
            int serviceLength;
            if (attributeConsumingService == null)
                serviceLength = 0;
            else
                serviceLength = attributeConsumingService.Length;
            // attributeConsumingService is only used when the descriptor already has a child
            // descriptor. Entries are key=value items split at ';'; recognised keys are name,
            // desc, lang and attr, empty entries are skipped and any other key is ignored. For
            // name, desc and lang a later entry overwrites an earlier one; each attr entry adds
            // one requested attribute.
            if (serviceLength > 0 && descriptor.Descriptors.Count > 0)
            {
                TElSAMLAttributeConsumingServiceElement service = new TElSAMLAttributeConsumingServiceElement();
                TElSAMLLocalizedNameType serviceName = new TElSAMLLocalizedNameType();
                serviceName.ElementName = "ServiceName";
                TElSAMLLocalizedNameType serviceDescription = new TElSAMLLocalizedNameType();
                serviceDescription.ElementName = "ServiceDescription";
                string[] entries = ZS.m(attributeConsumingService, ';', true);
                int entryCount;
                if (entries == null)
                    entryCount = 0;
                else
                    entryCount = entries.Length;
                int lastEntry = entryCount - 1;
                for (int index = 0; index <= lastEntry; index = index + 1)
                {
                    int entryLength;
                    if (entries[index] == null)
                        entryLength = 0;
                    else
                        entryLength = entries[index].Length;
                    if (entryLength == 0)
                        continue;
                    int separator = ZS.e(entries[index], "=");
                    string key = ZS.sx(ZS.n(entries[index], ZS.m(), separator - ZS.j() - 1));
                    string lowerKey = ZS.rw(key);
                    string value = ZS.g(entries[index], separator + 1);
                    if (SBStrUtils.__Global.StringEquals(lowerKey, "name"))
                        serviceName.Value = value;
                    else
                        if (SBStrUtils.__Global.StringEquals(lowerKey, "desc"))
                            serviceDescription.Value = value;
                        else
                            if (SBStrUtils.__Global.StringEquals(lowerKey, "lang"))
                            {
                                // lang applies to both the service name and the service
                                // description.
                                serviceName.Lang = value;
                                serviceDescription.Lang = value;
                            }
                            else
                                if (SBStrUtils.__Global.StringEquals(lowerKey, "attr"))
                                {
                                    TElSAMLRequestedAttributeElement attribute = new TElSAMLRequestedAttributeElement();
                                    attribute.UseIsRequired = false;
                                    attribute.Name = value;
                                    // An attr value such as uid|format|User ID sets Name,
                                    // NameFormat and FriendlyName in that order; a value without
                                    // '|' keeps the whole value as Name, and parts past the third
                                    // are ignored.
                                    string[] parts = ZS.m(value, '|', false);
                                    int partCount;
                                    if (parts == null)
                                        partCount = 0;
                                    else
                                        partCount = parts.Length;
                                    if (partCount > 0)
                                        attribute.Name = parts[0];
                                    if (partCount > 1)
                                        attribute.NameFormat = parts[1];
                                    if (partCount > 2)
                                        attribute.FriendlyName = parts[2];
                                    service.RequestedAttributes.Add(attribute);
                                }
                }
                int serviceNameLength;
                if (serviceName.Value == null)
                    serviceNameLength = 0;
                else
                    serviceNameLength = serviceName.Value.Length;
                // The name and description are added only when they got a non-empty value, so a
                // service with only attr entries carries no ServiceName.
                if (serviceNameLength > 0)
                    service.ServiceNames.Add(serviceName);
                int serviceDescriptionLength;
                if (serviceDescription.Value == null)
                    serviceDescriptionLength = 0;
                else
                    serviceDescriptionLength = serviceDescription.Value.Length;
                if (serviceDescriptionLength > 0)
                    service.ServiceDescriptions.Add(serviceDescription);
                service.Index = 0;
                // The service gets index 0 and is attached only when the first descriptor is an SP
                // SSO descriptor; in any other case it is built and then dropped.
                if (descriptor.Descriptors[0] is TElSAMLSPSSODescriptorElement)
                    (descriptor.Descriptors[0] as TElSAMLSPSSODescriptorElement).AttributeConsumingServices.Add(service);
            }
            int contactLength;
            if (contactPerson == null)
                contactLength = 0;
            else
                contactLength = contactPerson.Length;
            // contactPerson uses the same ';'-separated key=value entries and yields exactly one
            // contact. Its type starts as sctOther; the keys type, company, email, telephone,
            // givenname and surname fill the standard fields, with email and telephone adding one
            // item per entry, and any other key becomes an extension element.
            if (contactLength > 0)
            {
                TElSAMLContactPersonElement contact = new TElSAMLContactPersonElement();
                contact.ContactType = TSBSAMLContactType.sctOther;
                string[] entries = ZS.m(contactPerson, ';', true);
                int entryCount;
                if (entries == null)
                    entryCount = 0;
                else
                    entryCount = entries.Length;
                int lastEntry = entryCount - 1;
                for (int index = 0; index <= lastEntry; index = index + 1)
                {
                    int entryLength;
                    if (entries[index] == null)
                        entryLength = 0;
                    else
                        entryLength = entries[index].Length;
                    if (entryLength == 0)
                        continue;
                    int separator = ZS.e(entries[index], "=");
                    string key = ZS.sx(ZS.n(entries[index], ZS.m(), separator - ZS.j() - 1));
                    string lowerKey = ZS.rw(key);
                    string value = ZS.g(entries[index], separator + 1);
                    if (SBStrUtils.__Global.StringEquals(lowerKey, "type"))
                    {
                        // An unrecognised type value leaves the contact type as it was, which is
                        // sctOther unless an earlier type entry changed it.
                        value = ZS.sx(ZS.rw(value));
                        if (SBStrUtils.__Global.StringEquals(value, "technical"))
                            contact.ContactType = TSBSAMLContactType.sctTechnical;
                        else
                            if (SBStrUtils.__Global.StringEquals(value, "support"))
                                contact.ContactType = TSBSAMLContactType.sctSupport;
                            else
                                if (SBStrUtils.__Global.StringEquals(value, "administrative"))
                                    contact.ContactType = TSBSAMLContactType.sctAdministrative;
                                else
                                    if (SBStrUtils.__Global.StringEquals(value, "billing"))
                                        contact.ContactType = TSBSAMLContactType.sctBilling;
                                    else
                                        if (SBStrUtils.__Global.StringEquals(value, "other"))
                                            contact.ContactType = TSBSAMLContactType.sctOther;
                    }
                    else
                        if (SBStrUtils.__Global.StringEquals(lowerKey, "company"))
                            contact.Company = value;
                        else
                            if (SBStrUtils.__Global.StringEquals(lowerKey, "email"))
                                contact.EmailAddresses.Add(value);
                            else
                                if (SBStrUtils.__Global.StringEquals(lowerKey, "telephone"))
                                    contact.TelephoneNumbers.Add(value);
                                else
                                    if (SBStrUtils.__Global.StringEquals(lowerKey, "givenname"))
                                        contact.GivenName = value;
                                    else
                                        if (SBStrUtils.__Global.StringEquals(lowerKey, "surname"))
                                            contact.SurName = value;
                                        else
                                        {
                                            // Extension keys keep their original case because key,
                                            // not lowerKey, is used. Example:
                                            // "extension.myns.Dept=Sales" drops the 10 characters
                                            // of the prefix, and the last '.' then splits
                                            // namespace myns from tag Dept; "Dept=Sales" gets an
                                            // empty namespace.
                                            if (SBStrUtils.__Global.StringStartsWith(lowerKey, "extension."))
                                                key = ZS.g(key, ZS.m() + 10);
                                            int dot = SBStrUtils.__Global.StringLastIndexOf(key, '.');
                                            string tagNamespace;
                                            string tagName;
                                            if (dot >= 0)
                                            {
                                                tagNamespace = SBStrUtils.__Global.StringSubstring(key, 0, dot);
                                                tagName = SBStrUtils.__Global.StringSubstring(key, dot + 1);
                                            }
                                            else
                                            {
                                                tagNamespace = "";
                                                tagName = key;
                                            }
                                            TElSAMLElement extension = new TElSAMLSimpleValueElement();
                                            (extension as TElSAMLSimpleValueElement).TagName = tagName;
                                            (extension as TElSAMLSimpleValueElement).TagContent = value;
                                            (extension as TElSAMLSimpleValueElement).TagNamespace = tagNamespace;
                                            contact.Extensions.Add(extension);
                                        }
                }
                descriptor.ContactPersons.Add(contact);
            }
            // Only a signature handler takes these settings; the two position flags are always
            // copied, while the method, digest and canonicalization URIs are applied only when
            // non-empty.
            if (metadata.Handler is TElSAMLSignatureHandler)
            {
                int canonicalizationLength;
                if (sigCanonicalizationMethod == null)
                    canonicalizationLength = 0;
                else
                    canonicalizationLength = sigCanonicalizationMethod.Length;
                if (canonicalizationLength > 0)
                    (metadata.Handler as TElSAMLSignatureHandler).CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(sigCanonicalizationMethod);
                (metadata.Handler as TElSAMLSignatureHandler).SignatureAfterIssuer = this.sigAfterIssuer;
                (metadata.Handler as TElSAMLSignatureHandler).SignatureBeforeDescriptor = this.sigBeforeDescriptor;
                int methodLength;
                if (sigMethod == null)
                    methodLength = 0;
                else
                    methodLength = sigMethod.Length;
                if (methodLength > 0)
                    (metadata.Handler as TElSAMLSignatureHandler).SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(sigMethod);
                int digestLength;
                if (sigDigestMethod == null)
                    digestLength = 0;
                else
                    digestLength = sigDigestMethod.Length;
                if (digestLength > 0)
                    (metadata.Handler as TElSAMLSignatureHandler).DigestMethod = SBXMLSec.__Global.URIToDigestMethod(sigDigestMethod);
            }
            // The host receives the metadata as UTF-8 text that already includes the elements
            // added above, and may rewrite it through the array. The returned text is loaded back
            // into the same metadata object, so if the host leaves the text alone the same XML is
            // loaded again and result becomes false.
            if (this.component != null)
            {
                System.IO.MemoryStream stream = new System.IO.MemoryStream();
                byte[] data;
                try
                {
                    metadata.SaveToStream(stream);
                    data = SBStreams.__Global.StreamReadAll(stream);
                }
                finally
                {
                    // ZS.sh gets the stream by reference and its result is stored back in stream
                    // before the variable is used again below.
                    Object freed = stream;
                    ZS.sh(ref freed);
                    stream = (System.IO.MemoryStream) (freed);
                }
                long connectionId;
                if (sender is TElSimpleSAMLServerSessionThread)
                    connectionId = (sender as TElSimpleSAMLServerSessionThread).ConnectionId;
                else
                    connectionId = -1;
                string[] metadataRef = ZS.rs(SBStrUtils.__Global.UTF8ToStr(data));
                this.component.FireMetadataRequest(connectionId, metadataRef);
                data = SBStrUtils.__Global.StrToUTF8(ZS.rr(metadataRef));
                int dataLength;
                if (data == null)
                    dataLength = 0;
                else
                    dataLength = data.Length;
                // An empty string from the host leaves the metadata object without a reload and
                // sets result to true, the same value as a failed reload.
                if (dataLength > 0)
                {
                    stream = new System.IO.MemoryStream();
                    try
                    {
                        try
                        {
                            SBStreams.__Global.StreamWrite(stream, data);
                            SBStreams.__Global.SetStreamPosition(stream, 0);
                            metadata.LoadFromStream(stream);
                            result = false;
                        }
                        catch (Exception)
                        {
                            result = true;
                        }
                    }
                    finally
                    {
                        Object freed = stream;
                        ZS.sh(ref freed);
                        stream = (System.IO.MemoryStream) (freed);
                    }
                }
                else
                    result = true;
            }
        }

        /// <summary>
        /// Raises both the dedicated stage event and a notification whose text reads
        /// Session=&lt;id&gt;;Stage=&lt;stage&gt;, both holding the stage converted by dSd.gF.
        /// </summary>
        protected void HandleChangeSessionStage(Object sender, TElSAMLSPSession session, TSBSAMLSPStage stage)
        {
            TElSAMLSPSession spSession = session;
            if (this.component != null)
            {
                long connectionId;
                if (sender is TElSimpleSAMLServerSessionThread)
                    connectionId = (sender as TElSimpleSAMLServerSessionThread).ConnectionId;
                else
                    connectionId = -1;
                this.component.FireSessionStageChanged(connectionId, spSession.Session, dSd.gF(stage));
                this.component.FireNotification("SAMLSessionStageChanged", "Session=" + spSession.Session + ";Stage=" + dSd.gF(stage));
            }
        }

        /// <summary>
        /// Notification only: statusCode and redirectLocation are reported in the text but not
        /// changed here.
        /// </summary>
        protected void HandleResponderError(Object sender, TElSAMLStatusElement status, ref int statusCode, ref string redirectLocation)
        {
            if (this.component != null)
                this.component.FireNotification("SAMLResponderError", "Status=" + status.TextValue + ";StatusCode=" + ZS.rt(statusCode) + ";RedirectLocation=" + redirectLocation);
        }

        protected void HandleLogout(Object sender, TElSAMLSession session, TElHTTPServerResponseParams responseParams)
        {
            TElSAMLSPSession spSession = session as TElSAMLSPSession;
            if (this.component != null)
                this.component.FireNotification("SAMLSessionLogout", "Session=" + spSession.Session);
        }

        protected void HandleRequestPrepared(Object sender, TElSAMLRequestAbstractType request)
        {
        }

        /// <summary>
        /// In notification mode the host sees the request's outer XML, or an empty string when
        /// there is none, and can set SAMLAction to "accept" or "reject"; samlAction is reset to
        /// "auto" first, so any other answer leaves the server's accept value as it was.
        /// </summary>
        protected void HandleRequestReceived(Object sender, TElSAMLRequestAbstractType request, ref bool accept)
        {
            if (notifyOnOperations && !(this.component == null))
            {
                string xml;
                if (request != null && !(request.XMLElement == null))
                    xml = request.XMLElement.OuterXML;
                else
                    xml = "";
                notificationLock.WaitToWrite();
                try
                {
                    this.samlAction = "auto";
                    this.component.FireNotification("SAMLRequestReceived", xml);
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(this.samlAction, "accept"))
                        accept = true;
                    else
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(this.samlAction, "reject"))
                            accept = false;
                }
                finally
                {
                    notificationLock.Done();
                }
            }
        }

        /// <summary>
        /// Same decision flow as HandleRequestReceived, applied to incoming status responses.
        /// </summary>
        protected void HandleResponseReceived(Object sender, TElSAMLStatusResponseType response, ref bool accept)
        {
            if (notifyOnOperations && !(this.component == null))
            {
                string xml;
                if (response != null && !(response.XMLElement == null))
                    xml = response.XMLElement.OuterXML;
                else
                    xml = "";
                notificationLock.WaitToWrite();
                try
                {
                    this.samlAction = "auto";
                    this.component.FireNotification("SAMLResponseReceived", xml);
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(this.samlAction, "accept"))
                        accept = true;
                    else
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(this.samlAction, "reject"))
                            accept = false;
                }
                finally
                {
                    notificationLock.Done();
                }
            }
        }

        protected void HandleResponsePrepared(Object sender, TElSAMLStatusResponseType response)
        {
            if (notifyOnOperations && !(this.component == null))
                this.component.FireNotification("SAMLResponsePrepared", response.TextValue);
        }

        /// <summary>
        /// In notification mode only requests are reported, as SAMLRequestPrepared, and the XML
        /// cannot be changed. Otherwise FireAssertionCreated gets kind 1 for a request or 2 for a
        /// response plus the context string, and whatever XML the host leaves in the array replaces
        /// the prepared XML.
        /// </summary>
        protected void HandleBindingXMLPrepared(Object sender, bool isRequest, string context, ref string xml)
        {
            if (this.component != null)
                if (notifyOnOperations)
                {
                    if (isRequest)
                        this.component.FireNotification("SAMLRequestPrepared", xml);
                }
                else
                {
                    long connectionId;
                    if (sender is TElSimpleSAMLServerSessionThread)
                        connectionId = (sender as TElSimpleSAMLServerSessionThread).ConnectionId;
                    else
                        connectionId = -1;
                    int kind;
                    if (isRequest)
                        kind = 1;
                    else
                        kind = 2;
                    string[] xmlRef = ZS.rs(xml);
                    this.component.FireAssertionCreated(connectionId, kind, context, xmlRef);
                    xml = ZS.rr(xmlRef);
                }
        }

        /// <summary>
        /// Event mode only: there is no notification counterpart, so with notifyOnOperations set
        /// the received XML is never shown to the host. Kind is 1 for requests and 2 for responses,
        /// and the host can replace the XML.
        /// </summary>
        protected void HandleBindingXMLReceived(Object sender, bool isRequest, ref string xml)
        {
            if (this.component != null && !notifyOnOperations)
            {
                long connectionId;
                if (sender is TElSimpleSAMLServerSessionThread)
                    connectionId = (sender as TElSimpleSAMLServerSessionThread).ConnectionId;
                else
                    connectionId = -1;
                int kind;
                if (isRequest)
                    kind = 1;
                else
                    kind = 2;
                string[] xmlRef = ZS.rs(xml);
                this.component.FireAssertionReceived(connectionId, kind, xmlRef);
                xml = ZS.rr(xmlRef);
            }
        }

        protected void HandleBeforeBindingUse(Object sender, TElSAMLBinding binding, TSBSAMLBindingMode mode)
        {
        }

        protected void HandleResponseStatusCode(Object sender, ref int code, ref string text, ref bool handled)
        {
        }

        /// <summary>
        /// The text has the form host:port.
        /// </summary>
        protected void HandleListeningStarted(Object sender, string host, int port)
        {
            if (this.component != null)
                this.component.FireNotification("ListeningStarted", host + ":" + ZS.rt(port));
        }

        protected void HandleListeningStopped(Object sender, string host, int port)
        {
            if (this.component != null)
                this.component.FireNotification("ListeningStopped", host + ":" + ZS.rt(port));
        }

        /// <summary>
        /// Takes the error code from a TCP server error or another ESecureBlackboxError and uses
        /// 425721857 for any other exception. dyH.K is called after FireError with that same code
        /// whether or not a component exists.
        /// </summary>
        protected void HandleException(Object sender, Exception error)
        {
            if (this.component != null)
            {
                int errorCode;
                if (error is EElTCPServerError)
                    errorCode = (error as EElTCPServerError).ErrorCode;
                else
                    if (error is ESecureBlackboxError)
                        errorCode = (error as ESecureBlackboxError).ErrorCode;
                    else
                        errorCode = 425721857;
                this.component.FireError(errorCode, error.Message);
            }
            dyH.K(error, 425721857, "Server listener error");
        }

        /// <summary>
        /// A slot with a non-null owned object is copied to the server. Ja and Jk call this before
        /// saving metadata and rF calls it before starting, so both use the current certificates.
        /// </summary>
        protected void ApplyCertificates()
        {
            if (signingCert != null)
                server.SigningCertificate = signingCert.J;
            if (encryptionCert != null)
                server.EncryptionCertificate = encryptionCert.J;
            if (metaSigningCert != null)
                server.MetaSigningCertificate = metaSigningCert.J;
        }

        /// <summary>
        /// Registers one IdP endpoint for each non-empty service text. binding is shared across the
        /// four blocks, but ParseEndpoint sets it to 8 at the start of each call, so one endpoint's
        /// binding never carries into the next.
        /// </summary>
        protected void AddIdpServices()
        {
            int binding = 0;
            string location;
            TElSAMLEndpoint endpoint;
            int ssoLength;
            if (idpSsoService == null)
                ssoLength = 0;
            else
                ssoLength = idpSsoService.Length;
            if (ssoLength > 0)
            {
                location = ParseEndpoint(idpSsoService, ref binding);
                endpoint = new TElSAMLEndpoint();
                endpoint.Location = location;
                endpoint.Binding = (short) binding;
                server.AddIDPSingleSignOnService(endpoint);
            }
            int slsLength;
            if (idpSlsService == null)
                slsLength = 0;
            else
                slsLength = idpSlsService.Length;
            if (slsLength > 0)
            {
                location = ParseEndpoint(idpSlsService, ref binding);
                endpoint = new TElSAMLEndpoint();
                endpoint.Location = location;
                endpoint.Binding = (short) binding;
                server.AddIDPSingleLogoutService(endpoint);
            }
            int arsLength;
            if (idpArsService == null)
                arsLength = 0;
            else
                arsLength = idpArsService.Length;
            if (arsLength > 0)
            {
                location = ParseEndpoint(idpArsService, ref binding);
                endpoint = new TElSAMLEndpoint();
                endpoint.Location = location;
                endpoint.Binding = (short) binding;
                server.AddIDPArtifactResolutionService(endpoint);
            }
            int aqsLength;
            if (this.idpAqsService == null)
                aqsLength = 0;
            else
                aqsLength = this.idpAqsService.Length;
            if (aqsLength > 0)
            {
                location = ParseEndpoint(this.idpAqsService, ref binding);
                endpoint = new TElSAMLEndpoint();
                endpoint.Location = location;
                endpoint.Binding = (short) binding;
                server.AddIDPAttributeQueryService(endpoint);
            }
        }

        public bool F()
        {
            return server.Active;
        }

        public string N()
        {
            return fileSystemAdapter.BasePath;
        }

        public void ru(string value)
        {
            fileSystemAdapter.BasePath = value;
        }

        public string U()
        {
            return server.Host;
        }

        public void rY(string value)
        {
            server.Host = value;
        }

        public string K()
        {
            return server.URL;
        }

        public void rE(string value)
        {
            server.URL = value;
        }

        /// <summary>
        /// Joins the protected resources with the current separator, then removes the trailing
        /// separator; an empty list stays empty.
        /// </summary>
        public string d()
        {
            // Example: resources /a and /b with the default "\r\n" separator build "/a\r\n/b\r\n",
            // and the removal at length minus 2 leaves "/a\r\n/b".
            string list = "";
            int last = server.ProtectedResources.Count - 1;
            for (int index = 0; index <= last; index = index + 1)
            {
                list = list + server.ProtectedResources[index] + eha;
            }
            string result = list;
            int length;
            if (list == null)
                length = 0;
            else
                length = list.Length;
            if (length == 0)
                return result;
            return SBStrUtils.__Global.StringRemove(result, length - (eha != null ? eha.Length : 0));
        }

        /// <summary>
        /// Replaces the whole protected-resource list. With ";" as separator, commas count as
        /// separators too, so "/a,/b;/c" gives three resources; with any other separator the text
        /// is split by ZS.y on that separator alone.
        /// </summary>
        public void rt(string value)
        {
            string normalized;
            string[] resources;
            if (eha == ";")
            {
                normalized = SBStrUtils.__Global.StringReplace(value, ",", ";");
                resources = SBStrUtils.__Global.StringSplit(normalized, ';', true);
            }
            else
                resources = ZS.y(value, eha, true);
            server.ProtectedResources.Clear();
            int count;
            if (resources == null)
                count = 0;
            else
                count = resources.Length;
            int last = count - 1;
            for (int index = 0; index <= last; index = index + 1)
            {
                server.ProtectedResources.Add(resources[index]);
            }
        }

        public int O()
        {
            return server.Port;
        }

        public void rf(int value)
        {
            server.Port = value;
        }

        public bool V()
        {
            return offlineMode;
        }

        public void rb(bool value)
        {
            offlineMode = value;
        }

        public dVF Z()
        {
            return serverCerts;
        }

        /// <summary>
        /// Passing the list this object already holds is ignored. Any other list goes to
        /// serverCertList.CG, and serverCerts then points at the owned list rather than the
        /// caller's object. null clears the owned list and makes the getter return null, while rF
        /// still finds the empty owned list and skips it.
        /// </summary>
        public void ra(dVF value)
        {
            if (value != serverCerts && value != serverCertList)
            {
                if (value != null)
                {
                    serverCertList.CG(value);
                    serverCerts = serverCertList;
                }
                else
                {
                    serverCertList.Clear();
                    serverCerts = null;
                }
            }
        }

        public dVF gX()
        {
            return signingCerts;
        }

        public void rD(dVF value)
        {
            if (value != signingCerts && value != signingCertList)
            {
                if (value != null)
                {
                    signingCertList.CG(value);
                    signingCerts = signingCertList;
                }
                else
                {
                    signingCertList.Clear();
                    signingCerts = null;
                }
            }
        }

        public dVk gg()
        {
            return signingCertRef;
        }

        /// <summary>
        /// A non-null value goes into the owned signingCert through CM, and signingCertRef points
        /// back at it. null calls Invalidate on the owned certificate's J, when it has one, and
        /// sets the Ref to null. rh and rx follow the same pattern for the encryption and
        /// metadata-signing slots.
        /// </summary>
        public void rk(dVk value)
        {
            if (value != signingCertRef)
            {
                if (value != null)
                {
                    signingCert.CM(value);
                    signingCertRef = signingCert;
                }
                else
                {
                    if (signingCert.J != null)
                        signingCert.J.Invalidate();
                    signingCertRef = null;
                }
            }
        }

        public dVk gr()
        {
            return encryptionCertRef;
        }

        public void rh(dVk value)
        {
            if (value != encryptionCertRef)
            {
                if (value != null)
                {
                    encryptionCert.CM(value);
                    encryptionCertRef = encryptionCert;
                }
                else
                {
                    if (encryptionCert.J != null)
                        encryptionCert.J.Invalidate();
                    encryptionCertRef = null;
                }
            }
        }

        public dVk gh()
        {
            return metaSigningCertRef;
        }

        public void rx(dVk value)
        {
            if (value != metaSigningCertRef)
            {
                if (value != null)
                {
                    metaSigningCert.CM(value);
                    metaSigningCertRef = metaSigningCert;
                }
                else
                {
                    if (metaSigningCert.J != null)
                        metaSigningCert.J.Invalidate();
                    metaSigningCertRef = null;
                }
            }
        }

        public string gF()
        {
            return server.MetadataURL;
        }

        public void rw(string value)
        {
            server.MetadataURL = value;
        }

        public bool gp()
        {
            return server.SignMetadata;
        }

        public void rM(bool value)
        {
            server.SignMetadata = value;
        }

        public string gN()
        {
            return server.AssertionConsumerService;
        }

        public void rG(string value)
        {
            server.AssertionConsumerService = value;
        }

        public string gb()
        {
            return server.SingleLogoutService;
        }

        public void ri(string value)
        {
            server.SingleLogoutService = value;
        }

        public string gt()
        {
            return server.ArtifactResolutionService;
        }

        public void rn(string value)
        {
            server.ArtifactResolutionService = value;
        }

        public string gM()
        {
            return server.LogoutPage;
        }

        public void rp(string value)
        {
            server.LogoutPage = value;
        }

        public string gl()
        {
            return server.Issuer;
        }

        public void rl(string value)
        {
            server.Issuer = value;
        }

        public bool gq()
        {
            return server.SignAuthnRequests;
        }

        public void rv(bool value)
        {
            server.SignAuthnRequests = value;
        }

        public bool gU()
        {
            return server.SignLogoutRequests;
        }

        public void rz(bool value)
        {
            server.SignLogoutRequests = value;
        }

        public bool gK()
        {
            return server.SignArtifactResolveRequests;
        }

        public void Jq(bool value)
        {
            server.SignArtifactResolveRequests = value;
        }

        public string gi()
        {
            return server.RedirectOnLogoutPage;
        }

        public void JC(string value)
        {
            server.RedirectOnLogoutPage = value;
        }

        /// <summary>
        /// Bindings are stored on the server in its own enumeration and converted to and from
        /// integers by dSd.
        /// </summary>
        public int gw()
        {
            return dSd.U(server.SPToIDPBinding);
        }

        public void Js(int value)
        {
            server.SPToIDPBinding = dSd.N(value);
        }

        public int gd()
        {
            return dSd.U(server.PreferredIDPToSPBinding);
        }

        public void Jr(int value)
        {
            server.PreferredIDPToSPBinding = dSd.N(value);
        }

        /// <summary>
        /// The binding sets for single logout and assertion consumer services are exposed as
        /// strings, converted by dSd in both directions.
        /// </summary>
        public string gE()
        {
            return dSd.g(server.SingleLogoutServiceBindings);
        }

        public void JJ(string value)
        {
            server.SingleLogoutServiceBindings = dSd.X(value);
        }

        public string gO()
        {
            return dSd.g(server.AssertionConsumerServiceBindings);
        }

        public void Jo(string value)
        {
            server.AssertionConsumerServiceBindings = dSd.X(value);
        }

        /// <summary>
        /// Normally written by HandleSSLError; these setters let the host overwrite them.
        /// </summary>
        public int gC()
        {
            return sslErrorOrigin;
        }

        public void Ju(int value)
        {
            sslErrorOrigin = value;
        }

        public int ga()
        {
            return sslErrorSeverity;
        }

        public void JY(int value)
        {
            sslErrorSeverity = value;
        }

        public RX gs()
        {
            return socketOptions;
        }

        public Ru gV()
        {
            return tlsOptions;
        }

        public dVu gJ()
        {
            return extraOptions;
        }

        public int gY()
        {
            return clientAuthMode;
        }

        public void JE(int value)
        {
            clientAuthMode = value;
        }

        public string gZ()
        {
            return sigCanonicalizationMethod;
        }

        public void Jt(string value)
        {
            sigCanonicalizationMethod = value;
        }

        public string rX()
        {
            return sigDigestMethod;
        }

        public void Jf(string value)
        {
            sigDigestMethod = value;
        }

        public string rg()
        {
            return sigMethod;
        }

        public void Jb(string value)
        {
            sigMethod = value;
        }

        /// <summary>
        /// Returns a named setting as a string, formatted through the factory from si(). Names it
        /// does not know go to the base class. BoundPort can be read here but not set in z.
        /// SAMLBuffer and SAMLString both read samlBuffer, the second decoded from UTF-8, which is
        /// how the host sees data during a notification.
        /// </summary>
        protected override string Cw(string name)
        {
            if (ZS.H(name, "SendBufferSize"))
                return si().so(server.SendBufferSize);
            else if (ZS.H(name, "ServerName"))
                return si().so(server.ServerName);
            else if (ZS.H(name, "MaxIssueInstantTimeDiff"))
                return si().so(server.MaxIssueInstantTimeDiff);
            else if (ZS.H(name, "PortRangeFrom"))
                return si().so(server.PortRangeFrom);
            else if (ZS.H(name, "PortRangeTo"))
                return si().so(server.PortRangeTo);
            else if (ZS.H(name, "BoundPort"))
                return si().so(server.BoundPort);
            else if (ZS.H(name, "SessionTTL"))
                return si().so(server.SessionTTL);
            else if (ZS.H(name, "SessionTimeout"))
                return si().so(server.SessionTimeout);
            else if (ZS.H(name, "HandshakeTimeout"))
                return si().so(server.HandshakeTimeout);
            else if (ZS.H(name, "TempPath"))
                return si().so(tempPath);
            else if (ZS.H(name, "DualStack"))
                return si().so(dualStack);
            else if (ZS.H(name, "OrganizationName"))
                return si().so(organizationName);
            else if (ZS.H(name, "OrganizationDisplayName"))
                return si().so(organizationDisplayName);
            else if (ZS.H(name, "OrganizationURL"))
                return si().so(organizationUrl);
            else if (ZS.H(name, "OrganizationLang"))
                return si().so(organizationLang);
            else if (ZS.H(name, "UseZeroIndexForDefaultServices"))
                return si().so(server.UseZeroIndexForDefaultServices);
            else if (ZS.H(name, "ContactPerson"))
                return si().so(contactPerson);
            else if (ZS.H(name, "AttributeConsumingService"))
                return si().so(attributeConsumingService);
            else if (ZS.H(name, "SigCanonicalizationMethod"))
                return si().so(sigCanonicalizationMethod);
            else if (ZS.H(name, "SigAfterIssuer"))
                return si().so(sigAfterIssuer);
            else if (ZS.H(name, "SigBeforeDescriptor"))
                return si().so(sigBeforeDescriptor);
            else if (ZS.H(name, "SigMethod"))
                return si().so(sigMethod);
            else if (ZS.H(name, "SigDigestMethod"))
                return si().so(sigDigestMethod);
            else if (ZS.H(name, "WantAssertionsSigned"))
                return si().so(server.WantAssertionsSigned);
            else if (ZS.H(name, "SignatureAlgorithm"))
                return si().so(server.SignatureAlgorithm);
            else if (ZS.H(name, "IDPSSO"))
                return si().so(idpSsoService);
            else if (ZS.H(name, "IDPSLS"))
                return si().so(idpSlsService);
            else if (ZS.H(name, "IDPARS"))
                return si().so(idpArsService);
            else if (ZS.H(name, "IDPAQS"))
                return si().so(idpAqsService);
            else if (ZS.H(name, "SAMLAction"))
                return si().so(samlAction);
            else if (ZS.H(name, "SAMLResourceProtected"))
                return si().so(resourceProtected);
            else if (ZS.H(name, "SAMLResourceSpecial"))
                return si().so(resourceSpecial);
            else if (ZS.H(name, "SAMLBuffer"))
                return si().so(ZS.c(samlBuffer, 0, samlBuffer == null ? 0 : samlBuffer.Length));
            else if (ZS.H(name, "SAMLString"))
                return si().so(SBStrUtils.__Global.UTF8ToStr(samlBuffer));
            else if (ZS.H(name, "NotifyOnOperations"))
                return si().so(notifyOnOperations);
            else
                return base.Cw(name);
        }

        /// <summary>
        /// Sets a named setting from a string parsed through the factory from si(); unknown names
        /// go to the base class. SAMLAction, SAMLResourceProtected, SAMLResourceSpecial, SAMLBuffer
        /// and SAMLString are the channel for answering notifications; SAMLBuffer goes through
        /// ZS.rM and SAMLString through UTF-8 encoding, and both replace samlBuffer.
        /// </summary>
        protected override void z(string name, string value)
        {
            if (ZS.H(name, "SendBufferSize"))
                server.SendBufferSize = si().K(value);
            else if (ZS.H(name, "ServerName"))
                server.ServerName = si().X(value);
            else if (ZS.H(name, "MaxIssueInstantTimeDiff"))
                server.MaxIssueInstantTimeDiff = si().K(value);
            else if (ZS.H(name, "PortRangeFrom"))
                server.PortRangeFrom = si().K(value);
            else if (ZS.H(name, "PortRangeTo"))
                server.PortRangeTo = si().K(value);
            else if (ZS.H(name, "SessionTTL"))
                server.SessionTTL = si().K(value);
            else if (ZS.H(name, "SessionTimeout"))
                server.SessionTimeout = si().K(value);
            else if (ZS.H(name, "HandshakeTimeout"))
                server.HandshakeTimeout = si().K(value);
            else if (ZS.H(name, "TempPath"))
                tempPath = si().X(value);
            else if (ZS.H(name, "DualStack"))
                dualStack = si().g(value);
            else if (ZS.H(name, "OrganizationName"))
                organizationName = si().X(value);
            else if (ZS.H(name, "OrganizationDisplayName"))
                organizationDisplayName = si().X(value);
            else if (ZS.H(name, "OrganizationURL"))
                organizationUrl = si().X(value);
            else if (ZS.H(name, "OrganizationLang"))
                organizationLang = si().X(value);
            else if (ZS.H(name, "UseZeroIndexForDefaultServices"))
                server.UseZeroIndexForDefaultServices = si().g(value);
            else if (ZS.H(name, "ContactPerson"))
                contactPerson = si().X(value);
            else if (ZS.H(name, "AttributeConsumingService"))
                attributeConsumingService = si().X(value);
            else if (ZS.H(name, "SigCanonicalizationMethod"))
                sigCanonicalizationMethod = si().X(value);
            else if (ZS.H(name, "SigAfterIssuer"))
                sigAfterIssuer = si().g(value);
            else if (ZS.H(name, "SigBeforeDescriptor"))
                sigBeforeDescriptor = si().g(value);
            else if (ZS.H(name, "SigMethod"))
                sigMethod = si().X(value);
            else if (ZS.H(name, "SigDigestMethod"))
                sigDigestMethod = si().X(value);
            else if (ZS.H(name, "WantAssertionsSigned"))
                server.WantAssertionsSigned = si().g(value);
            else if (ZS.H(name, "SignatureAlgorithm"))
                server.SignatureAlgorithm = si().X(value);
            else if (ZS.H(name, "IDPSSO"))
                idpSsoService = si().X(value);
            else if (ZS.H(name, "IDPSLS"))
                idpSlsService = si().X(value);
            else if (ZS.H(name, "IDPARS"))
                idpArsService = si().X(value);
            else if (ZS.H(name, "IDPAQS"))
                idpAqsService = si().X(value);
            else if (ZS.H(name, "SAMLAction"))
                samlAction = si().X(value);
            else if (ZS.H(name, "SAMLResourceProtected"))
                resourceProtected = si().g(value);
            else if (ZS.H(name, "SAMLResourceSpecial"))
                resourceSpecial = si().g(value);
            else if (ZS.H(name, "SAMLBuffer"))
                samlBuffer = ZS.rM(si().X(value));
            else if (ZS.H(name, "SAMLString"))
                samlBuffer = SBStrUtils.__Global.StrToUTF8(si().X(value));
            else if (ZS.H(name, "NotifyOnOperations"))
                notifyOnOperations = si().g(value);
            else
                base.z(name, value);
        }

        /// <summary>
        /// Builds the session manager and one-time-use cache before the server so they can be
        /// attached to it at once. Each certificate slot's Ref starts pointing at its owned object,
        /// both certificate lists start attached, and the protected-resource separator is "\r\n".
        /// Handlers are subscribed last; session creation and destruction share
        /// HandleSessionChange.
        /// </summary>
        public dEW(Object owner, Object context) : base(owner, context)
        {
            if (owner is dEu)
                this.component = (dEu) (owner);
            SBXMLSAMLCore.__Global.Initialize();
            offlineMode = false;
            tempPath = "";
            dualStack = false;
            sslErrorSeverity = 1;
            this.sessionManager = new TElMemorySessionManager();
            oneTimeUseCache = new TElSAMLMemoryOneTimeUseCache();
            fileSystemAdapter = new TElDiskFileSystemAdapter();
            this.clientBuffers = new dyo();
            serverCertList = new dVF();
            serverCerts = serverCertList;
            serverCertStorage = new TElMemoryCertStorage();
            signingCertList = new dVF();
            signingCerts = signingCertList;
            signingCertStorage = new TElMemoryCertStorage();
            server = new TElSimpleSAMLSPServer();
            server.SessionManager = this.sessionManager;
            server.AssertionsOneTimeUseCache = oneTimeUseCache;
            signingCert = new dVk();
            signingCertRef = signingCert;
            metaSigningCert = new dVk();
            metaSigningCertRef = metaSigningCert;
            encryptionCert = new dVk();
            encryptionCertRef = encryptionCert;
            server.OnAccept += HandleAccept;
            server.OnConnect += HandleConnect;
            server.OnDisconnect += HandleDisconnect;
            server.OnResourceRequested += this.HandleResourceRequested;
            server.OnResourceOpen += this.HandleResourceOpen;
            server.OnResourceRead += this.HandleResourceRead;
            server.OnResourceClose += HandleResourceClose;
            server.OnSSLError += HandleSSLError;
            server.OnSessionCreate += HandleSessionChange;
            server.OnSessionDestroy += HandleSessionChange;
            server.OnMetadataPrepared += HandleMetadataPrepared;
            server.OnChangeSessionStage += HandleChangeSessionStage;
            server.OnResponderError += HandleResponderError;
            server.OnLogout += this.HandleLogout;
            server.OnRequestPrepared += HandleRequestPrepared;
            server.OnRequestReceived += HandleRequestReceived;
            server.OnResponseReceived += HandleResponseReceived;
            server.OnResponsePrepared += this.HandleResponsePrepared;
            server.OnBindingXMLPrepared += HandleBindingXMLPrepared;
            server.OnBindingXMLReceived += HandleBindingXMLReceived;
            server.OnBeforeBindingUse += HandleBeforeBindingUse;
            server.OnResponseStatusCode += HandleResponseStatusCode;
            server.OnListeningStarted += HandleListeningStarted;
            server.OnListeningStopped += HandleListeningStopped;
            server.OnException += HandleException;
            socketOptions = new RX();
            tlsOptions = new RQ();
            extraOptions = new dVu();
            sigCanonicalizationMethod = "";
            this.sigAfterIssuer = true;
            this.sigBeforeDescriptor = false;
            sigMethod = "";
            sigDigestMethod = "";
            notificationLock = new SBSharedResource.TElSharedResource();
            notifyOnOperations = false;
            idpSsoService = "";
            idpSlsService = "";
            idpArsService = "";
            idpAqsService = "";
            samlAction = "";
            resourceProtected = false;
            resourceSpecial = false;
            samlBuffer = ZS.A();
            eha = "\r\n";
            dVB.Js().JC();
        }

        /// <summary>
        /// Passes each owned object to ZS.sh by reference and stores back the result. The server
        /// goes first, before the session manager and cache it was given, and base.sG runs last.
        /// </summary>
        public override void sG()
        {
            Object freed = server;
            ZS.sh(ref freed);
            server = (TElSimpleSAMLSPServer) (freed);
            freed = this.sessionManager;
            ZS.sh(ref freed);
            this.sessionManager = (TElCustomSessionManager) (freed);
            freed = oneTimeUseCache;
            ZS.sh(ref freed);
            oneTimeUseCache = (TElSAMLCustomOneTimeUseCache) (freed);
            freed = serverCertStorage;
            ZS.sh(ref freed);
            serverCertStorage = (TElMemoryCertStorage) (freed);
            freed = serverCertList;
            ZS.sh(ref freed);
            serverCertList = (dVF) (freed);
            freed = signingCertStorage;
            ZS.sh(ref freed);
            signingCertStorage = (TElMemoryCertStorage) (freed);
            freed = signingCertList;
            ZS.sh(ref freed);
            signingCertList = (dVF) (freed);
            freed = signingCert;
            ZS.sh(ref freed);
            signingCert = (dVk) (freed);
            freed = encryptionCert;
            ZS.sh(ref freed);
            encryptionCert = (dVk) (freed);
            freed = metaSigningCert;
            ZS.sh(ref freed);
            metaSigningCert = (dVk) (freed);
            freed = fileSystemAdapter;
            ZS.sh(ref freed);
            fileSystemAdapter = (TElDiskFileSystemAdapter) (freed);
            freed = this.clientBuffers;
            ZS.sh(ref freed);
            this.clientBuffers = (dyo) (freed);
            freed = socketOptions;
            ZS.sh(ref freed);
            socketOptions = (RX) (freed);
            freed = tlsOptions;
            ZS.sh(ref freed);
            tlsOptions = (RQ) (freed);
            freed = extraOptions;
            ZS.sh(ref freed);
            extraOptions = (dVu) (freed);
            freed = notificationLock;
            ZS.sh(ref freed);
            notificationLock = (SBSharedResource.TElSharedResource) (freed);
            base.sG();
        }

        /// <summary>
        /// ApplyCertificates runs first so the saved SP metadata carries the current signing,
        /// encryption and metadata-signing certificates; any failure is passed to dyH.T with a
        /// message. Jk does the same for a stream.
        /// </summary>
        public void Ja(string fileName)
        {
            try
            {
                this.ApplyCertificates();
                server.SaveMetadata(fileName);
            }
            catch (Exception error)
            {
                dyH.T(error, "Failed to save the SAMP SP metadata to a file");
            }
        }

        /// <summary>
        /// Loads IdP metadata into the server; any failure is passed to dyH.T with a message. Jh
        /// does the same for a stream.
        /// </summary>
        public void JD(string fileName)
        {
            try
            {
                server.LoadIDPMetadata(fileName);
            }
            catch (Exception error)
            {
                dyH.T(error, "Failed to load the SAMP IdP metadata from a file");
            }
        }

        public void Jk(System.IO.Stream stream)
        {
            try
            {
                this.ApplyCertificates();
                server.SaveMetadata(stream);
            }
            catch (Exception error)
            {
                dyH.T(error, "Failed to save the SAMP SP metadata to a file");
            }
        }

        public void Jh(System.IO.Stream stream)
        {
            try
            {
                server.LoadIDPMetadata(stream);
            }
            catch (Exception error)
            {
                dyH.T(error, "Failed to load the SAMP IdP metadata from a file");
            }
        }

        /// <summary>
        /// Reads the same five metadata fields that Cw and z expose under the same names; any other
        /// name gives an empty string, and m ignores unknown names.
        /// </summary>
        public string Jx(string name)
        {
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

        public void m(string name, string value)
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

        /// <summary>
        /// Hands a raw request to the server's generic processing and returns the response it
        /// produced, which starts out null, after passing it through ZS.rG.
        /// </summary>
        public byte[] Jw(byte[] request)
        {
            byte[] response = null;
            server.ProcessGenericRequest(request, ref response);
            return ZS.rG(response);
        }

        [ZV("GetClientBuffer")]
        public byte[] JM(long connectionId)
        {
            return this.clientBuffers.W(connectionId, "");
        }

        [ZV("SetClientBuffer")]
        public void d(long connectionId, byte[] data)
        {
            this.clientBuffers.m(connectionId, "", data);
        }

        /// <summary>
        /// Starts the server after checks and setup in a fixed order: base path and inactive state
        /// are checked, cached metadata is reset under the session manager lock, TLS, socket and
        /// certificate settings are pushed, IdP endpoints are added, protected resources are
        /// filled, client authentication is set, and only then is Active set unless offlineMode is
        /// on.
        /// </summary>
        public void rF()
        {
            string basePath = fileSystemAdapter.BasePath;
            int basePathLength;
            if (basePath == null)
                basePathLength = 0;
            else
                basePathLength = basePath.Length;
            if (basePathLength == 0)
                ZS.j(30408707, "Base directory property is not set");
            if (server.Active)
                ZS.j(1048579, "The server is already in active state");
            // Lock and Unlock surround the reset, and the finally block releases the lock even if
            // the reset throws.
            this.sessionManager.Lock();
            try
            {
                this.sessionManager.ResetCachedMetadata();
            }
            finally
            {
                this.sessionManager.Unlock();
            }
            tlsOptions.m(server);
            server.UseIPv6 = socketOptions.gb();
            server.SocketSettings.DualStack = dualStack;
            // Certificate lists are copied into their storages only when they hold certificates,
            // so an empty list leaves the server's storage property unchanged. rN empties these
            // storages again on stop.
            if (serverCertList != null && serverCertList.X() > 0)
            {
                dnV.e(serverCertList, serverCertStorage, true);
                server.CertStorage = serverCertStorage;
            }
            if (signingCertList != null && signingCertList.X() > 0)
            {
                dnV.e(signingCertList, signingCertStorage, true);
                server.SigningCertStorage = signingCertStorage;
            }
            this.ApplyCertificates();
            this.AddIdpServices();
            this.W(0, "SAMLSPServer.BeforeDiskAdapterUse.DiskAdapter", fileSystemAdapter);
            // With no protected resources configured, each file entry the adapter lists from the
            // base directory is protected; directories are skipped. The list is then non-empty, so
            // a later start does not enumerate again unless rt clears it.
            if (server.ProtectedResources.Count == 0)
            {
                TElVFSEntryInformationList entries;
                int result = fileSystemAdapter.EnumDirectoryEntries("/", "*.*", true, out entries);
                if (result != 0)
                    ZS.j(result, "Failed to list the base directory");
                int last = entries.Count - 1;
                for (int index = 0; index <= last; index = index + 1)
                {
                    TElVFSEntryInformation entry = entries[index];
                    if (entry.FileType == TSBFileType.ftFile)
                    {
                        // Paths are made URL-style: "docs\\a.html" becomes "/docs/a.html".
                        string path = SBStrUtils.__Global.StringReplace(entry.FullName, "\\", "/");
                        if (!SBStrUtils.__Global.StringStartsWith(path, "/"))
                            path = "/" + path;
                        server.ProtectedResources.Add(path);
                    }
                }
            }
            if (clientAuthMode == 0)
                server.ClientAuthentication = false;
            else
            {
                server.ClientAuthentication = true;
                if (clientAuthMode == 1)
                    server.AuthenticationLevel = TSBAuthenticationLevel.alRequestCert;
                else
                    server.AuthenticationLevel = TSBAuthenticationLevel.alRequireCert;
            }
            // The second W call passes the fully configured server, after every setting above is
            // in place and before it is activated.
            this.W(0, "SAMLSPServer.BeforeStartServer.SAMLSPServer", server);
            if (!offlineMode)
            {
                try
                {
                    server.Active = true;
                }
                catch (Exception error)
                {
                    dyH.T(error, "Failed to start the server");
                }
            }
        }

        /// <summary>
        /// The server is stopped only when active, and any failure is passed to dyH.T. The
        /// certificate storages are emptied in the finally block in every case, so the next rF
        /// refills them from the lists.
        /// </summary>
        public void rN()
        {
            try
            {
                if (server.Active)
                {
                    try
                    {
                        server.Active = false;
                    }
                    catch (Exception error)
                    {
                        dyH.T(error, "Failed to stop the server");
                    }
                }
            }
            finally
            {
                serverCertStorage.Clear();
                signingCertStorage.Clear();
            }
        }

        /// <summary>
        /// Cw and z use this shared factory to convert each setting value.
        /// </summary>
        public override ZE.LR si()
        {
            return dEW.Fu.Y;
        }

        /// <summary>
        /// Splits "name|location" at the first '|': binding comes from dSd.F(name) and the rest,
        /// including any further '|', is the location. Without '|' the whole value is the location
        /// and binding stays 8. If dSd.F throws, the error is swallowed, binding stays 8 and the
        /// location keeps the name prefix.
        /// </summary>
        private string ParseEndpoint(string value, ref int binding)
        {
            binding = 8;
            string location = value;
            int separator = SBStrUtils.__Global.StringIndexOf(value, '|');
            if (separator >= 0)
            {
                string bindingName = SBStrUtils.__Global.StringSubstring(value, 0, separator - 0);
                string address = SBStrUtils.__Global.StringSubstring(value, separator + 1);
                try
                {
                    binding = dSd.F(bindingName);
                    location = address;
                }
                catch (Exception)
                {
                }
            }
            return location;
        }
    }
}
